/*
 * A web API that drives a protocol tester through its controller object. It stores and applies a
 * port, Rp level, cable-emulation and mode configuration, starts and stops signal captures, and
 * hands back the resulting trace file. It also sends runtime protocol messages, reads and writes
 * raw register bytes, and runs a VCONN self-calibration whose result goes to FRAM. The endpoints
 * depend on shared static state, so calls must come in order. PutC2Configuration sets
 * ModuleHelper.appMode, which start and stop capture branch on. Start capture names the capture in
 * static fields that stop capture reuses. Stop capture records the trace path that GetCaptureFile
 * streams.
 */
using AppFrameWork;
using C2BrowserApp.Helpers;
using C2BrowserApp.Models;
using NorveVo;
using SelvaDex;
using BeltaRex;
using Microsoft.AspNetCore.Cors;
using Microsoft.AspNetCore.Mvc;
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;
using AppFrameWork.WebAppModels;
using USB_PDModule;

namespace C2BrowserApp.Controllers
{
    /// <summary>
    /// The "[controller]" token in the route makes every endpoint below live under
    /// api/ConfigControl, and CORS follows the named "MyPolicy" policy.
    /// </summary>
    [EnableCors("MyPolicy")]
    [Route("api/[controller]")]
    [ApiController]
    public class ConfigControlController : ControllerBase
    {
        #region Fields

        /// <summary>
        /// Although this is an instance field, it is initialised from ControllerHelper's shared
        /// bag, so every controller instance reads and writes the same configuration store.
        /// </summary>
        private readonly PropertyBag _propertyBag = ControllerHelper.PropertyBag;
        /// <summary>
        /// Static so that the capture name chosen by the start-capture request is still available
        /// to the separate stop-capture request, which gets a new controller instance.
        /// </summary>
        public static string strConfigCntrlCapName = "";
        /// <summary>
        /// Also static; it holds the timestamp suffix of the most recent capture name so it
        /// outlives the request that created it.
        /// </summary>
        public static string strTimeStamp = "";

        #endregion

        public ConfigControlController() {
        }

        #region Methods

        // GET api/<ConfigControlController>/GetC2Configuration
        [HttpGet("GetC2Configuration")]
        public C2ConfigurationModel GetC2Configuration() {
            // Start/Stop debug-log pairs like this one bracket most endpoints;
            // MethodBase.GetCurrentMethod().Name inserts the endpoint's own name, so no string
            // literal has to be kept in step with a rename.
            FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Normal, System.Reflection.MethodBase.GetCurrentMethod().Name + " - Start", DebLogIdentifier.DyamicHtml);
            // Returns whatever the last PutC2Configuration stored under COMMONCONFIG; nothing is
            // read back from the hardware here.
            C2ConfigurationModel propertyItem = _propertyBag
                .GetPropertyValue(PropertyItem.COMMONCONFIG);
            FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Normal, System.Reflection.MethodBase.GetCurrentMethod().Name + " - Stop", DebLogIdentifier.DyamicHtml);
            return propertyItem;
        }

        /// <summary>
        /// Stores the configuration first and then pushes it to the tester, so a later
        /// GetC2Configuration returns the stored values even if pushing them to the hardware
        /// failed.
        /// </summary>
        [HttpPut("PutC2Configuration")]
        public void PutC2Configuration([FromBody] C2ConfigurationModel C2Config) {
            FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Normal, System.Reflection.MethodBase.GetCurrentMethod().Name + " - Start", DebLogIdentifier.DyamicHtml);
            _propertyBag.UpdateProperty(PropertyItem.COMMONCONFIG, C2Config);
            // AppMode 0 selects CTS_Mode and 1 selects DP_Aux_Read; every other value, including
            // negatives, falls through to C2Sniffer.
            if (C2Config.AppMode == 0) {
                ModuleHelper.appMode = TestCaseHelper.ComplianceTestEnum.CTS_Mode;
            } else if (C2Config.AppMode == 1) {
                ModuleHelper.appMode = TestCaseHelper.ComplianceTestEnum.DP_Aux_Read;
            } else {
                ModuleHelper.appMode = TestCaseHelper.ComplianceTestEnum.C2Sniffer;
            }

            // This must come after appMode is set, because ConfigureC2ModeOfOPeration branches on
            // ModuleHelper.appMode rather than on C2Config.AppMode.
            ConfigureC2ModeOfOPeration(C2Config);

            FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Normal, System.Reflection.MethodBase.GetCurrentMethod().Name + " - Stop", DebLogIdentifier.DyamicHtml);
        }

        /// <summary>
        /// Starts a capture under the mode chosen by the last PutC2Configuration. configChannels
        /// picks which analog channels are sampled alongside the protocol traffic. Every failure is
        /// caught and logged, and nothing is reported back to the caller.
        /// </summary>
        [HttpPut("PutConfigControllerStartCapture")]
        public void PutConfigControllerStartCapture(ConfigChannelsModel configChannels) {
            try {
                List<LSADC_Channel> CapTlv = new List<LSADC_Channel>();
                // Outside multi-controller mode, any sniffer read and real-time signal stream
                // still running is stopped first, so the new capture does not overlap a previous
                // one.
                if (!FWAppObj.FWHost.IsMultiControllerMode) {
                    if (ModuleHelper.GRLplot != null) {
                        ModuleHelper.GRLplot.StopActiveSniffer_SignalRead(false);
                    }
                    FWAppObj.FWHost.RTDataManager.SignalControl(false);
                }

                // Previous signal data is deleted and the folder backed up before the new capture
                // writes its own files.
                ModuleHelper.DeleteAppSignalFile(true);
                ControllerHelper.isTraceLoad = false;   // the loaded trace's signal files are gone: the plot and counts are live again
                ModuleHelper.BackUpFolder(true);
                // The status query result is discarded here; the call is issued only for its
                // effect on the tester before the capture starts.
                ControllerHelper.C2Engine.objtesterComm.objTester.GetApplicationStatus();

                // DateTime.Now.ToString() follows the current culture, so the date and time
                // separators vary. Every '-', ':', ' ' and '/' becomes '_', which makes the text
                // usable in a file name. For example, a pattern such as d/M/yyyy h:mm:ss turns
                // into d_M_yyyy_h_mm_ss.
                strTimeStamp = DateTime.Now.ToString().Replace('-', '_').Replace(':', '_').Replace(' ', '_').Replace('/', '_');
                // CTS and DP Aux modes clear the test ID and create a fresh TestCaseDetails record
                // under the capture name, which the stop endpoint later fills and reports on.
                if (ModuleHelper.appMode == TestCaseHelper.ComplianceTestEnum.CTS_Mode) {
                    strConfigCntrlCapName = "CTS_Mode_capture" + strTimeStamp;
                    ControllerHelper.C2Engine.objtesterComm.m_testID = "";
                    ModuleHelper.TestResultDPAux = new TestCaseHelper.TestCaseDetails(TestCaseHelper.ComplianceTestEnum.CTS_Mode, "CTS Mode", TestCaseHelper.TestGroup.DP, new TestCaseHelper.SupportedDevice(), strConfigCntrlCapName, false);
                } else if (ModuleHelper.appMode == TestCaseHelper.ComplianceTestEnum.DP_Aux_Read) {
                    strConfigCntrlCapName = "DP_Aux_Read" + strTimeStamp;
                    FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Normal, System.Reflection.MethodBase.GetCurrentMethod().Name + " - Start", DebLogIdentifier.DyamicHtml);
                    ControllerHelper.C2Engine.objtesterComm.m_testID = "";
                    ModuleHelper.TestResultDPAux = new TestCaseHelper.TestCaseDetails(TestCaseHelper.ComplianceTestEnum.DP_Aux_Read, "DP Aux Read", TestCaseHelper.TestGroup.DP, new TestCaseHelper.SupportedDevice(), strConfigCntrlCapName, false);
                } else if (ModuleHelper.appMode == TestCaseHelper.ComplianceTestEnum.C2Sniffer) {
                    // Sniffer mode only gets a name; TestResultDPAux keeps whatever record it
                    // already held, and the stop endpoint works on that record.
                    strConfigCntrlCapName = "C2_Sniffer_capture_" + strTimeStamp;
                }
                // The host stays in this state until GetConfigControllerStopCapture sets it back
                // to Normal in its finally block.
                FWAppObj.FWHost.HostState = HostState.C2SnifferMode;

                // When the communication port is Port_C, the capture runs in LSADC mode and
                // IsGetCap is raised. The stop endpoint clears IsGetCap again.
                bool isLSADCMode = false;
                if (PD_Controller.CommPORT == CommunicationPORT.Port_C) {
                    isLSADCMode = true;
                    PD_Controller.IsGetCap = true;
                }

                // With no channel model, CapTlv stays empty and LSADC_FPGA_SUB_SAMPLE keeps its
                // previous value.
                if (configChannels != null) {
                    if (!isLSADCMode) {
                        // VBUS sense takes precedence over plain VBUS through the else-if, so at
                        // most one VBUS channel is added in this mode even when both boxes are
                        // checked.
                        if (configChannels.IsCheckedVbusSense) {
                            CapTlv.Add(LSADC_Channel.VBus_Sense_0_21V);
                        } else if (configChannels.ISCheckedVbus) {
                            CapTlv.Add(LSADC_Channel.VBUS_Voltage);
                        }
                        if (configChannels.IsCheckedCc1)
                            CapTlv.Add(LSADC_Channel.CC1_Voltage);
                        if (configChannels.IsCheckedCc2)
                            CapTlv.Add(LSADC_Channel.CC2_Voltage);
                        if (configChannels.IsCheckedDPlus)
                            CapTlv.Add(LSADC_Channel.DP);
                        if (configChannels.IsCheckedDMinus)
                            CapTlv.Add(LSADC_Channel.DM);
                    } else {
                        // In LSADC mode each checked VBUS or CC box adds both the Port A channel
                        // and its PortB counterpart, while IsCheckedVbusSense is not consulted at
                        // all. For example, checking VBUS and CC1 gives four channels:
                        // VBUS_Voltage, PortB_VBUS_Voltage, CC1_Voltage and PortB_CC1_Voltage.
                        if (configChannels.ISCheckedVbus) {
                            CapTlv.Add(LSADC_Channel.VBUS_Voltage);
                            CapTlv.Add(LSADC_Channel.PortB_VBUS_Voltage);
                        }
                        if (configChannels.IsCheckedCc1) {
                            CapTlv.Add(LSADC_Channel.CC1_Voltage);
                            CapTlv.Add(LSADC_Channel.PortB_CC1_Voltage);
                        }
                        if (configChannels.IsCheckedCc2) {
                            CapTlv.Add(LSADC_Channel.CC2_Voltage);
                            CapTlv.Add(LSADC_Channel.PortB_CC2_Voltage);
                        }
                        if (configChannels.IsCheckedDPlus) {
                            CapTlv.Add(LSADC_Channel.DP);
                        }
                        if (configChannels.IsCheckedDMinus) {
                            CapTlv.Add(LSADC_Channel.DM);
                        }
                    }
                    // uint.TryParse writes 0 into the field when samplingRatio is null or not a
                    // non-negative integer, so bad input quietly sets the sub-sample value to 0
                    // rather than keeping the old one.
                    uint.TryParse(configChannels.samplingRatio, out ControllerHelper.C2Engine.objtesterComm.LSADC_FPGA_SUB_SAMPLE);
                }

                // The sniffer is initialised and the decoder synchronised with the connected
                // controller before streaming starts, so that decoding of the first packets uses
                // the current settings.
                ModuleHelper.GRLplot.ObjSniffer.Initialize();
                ModuleHelper.SyncVDPWRDecoderFRAMWithConnectedController(System.Reflection.MethodBase.GetCurrentMethod().Name);
                // isConfigRead stays true for the whole capture and is cleared in the stop
                // endpoint's finally block.
                PD_Controller.EthernetCommunication.isConfigRead = true;
                ControllerHelper.C2Engine.objtesterComm.DebugLogging(strConfigCntrlCapName, true, "", ModuleHelper.TestResultDPAux, false);
                // Debug logging is opened under the capture name before Start_Service starts
                // streaming the chosen channels. The stop endpoint closes both in the reverse
                // order, using the same static name.
                ControllerHelper.C2Engine.objtesterComm.Start_Service(strConfigCntrlCapName, CapTlv, false, false, isLSADCMode);
                // Adds a timestamp marker to the assertion message list at the start of the
                // capture; GetTryCableFlip issues the same call.
                ControllerHelper.C2Engine.objtesterComm.objTester.InsertAssertionMessageListTimestamp(1, 1);
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Normal, System.Reflection.MethodBase.GetCurrentMethod().Name + " - Stop", DebLogIdentifier.DyamicHtml);
            } catch (Exception ex) {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, $"{System.Reflection.MethodBase.GetCurrentMethod().Name} --> {ex}");
            }
        }

        // GET api/<ConfigControlController>/GetConfigControllerStopCapture
        [HttpGet("GetConfigControllerStopCapture")]
        public string GetConfigControllerStopCapture() {
            // Stays empty unless a branch reaches its path assignment, so the caller gets an empty
            // string when the stop fails early.
            string Destdirpath = "";
            FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Normal, System.Reflection.MethodBase.GetCurrentMethod().Name + " - Start", DebLogIdentifier.DyamicHtml);
            // Holds the validated DP Aux record; the finally block swaps it into TestResultDPAux
            // only when validation produced one.
            TestCaseHelper.TestCaseDetails DPCuftomSavedData = null;
            try {
                // This relies on the record set up by the start endpoint. If TestResultDPAux is
                // still null here, the exception goes to the catch below.
                ModuleHelper.TestResultDPAux.IsSelected = true;
                ModuleHelper.Current_MOIFolder = "";
                if (ModuleHelper.appMode == TestCaseHelper.ComplianceTestEnum.DP_Aux_Read) {
                    // The DP Aux messages are validated against the complete Port A decoded
                    // message list before the service is stopped and the report is written.
                    DPCuftomSavedData = ModuleHelper.ValidateDPAUXCapture(ControllerHelper.C2Engine.objtesterComm.m_StrmSrv.ObjCClinestreamer_PortA.objpdDecode.m_TotalMessageList);
                    // The report folder is named "DP_Aux_" plus a culture-independent
                    // yyyy_MM_dd-HH_mm_ss stamp, inside the host's temporary report directory.
                    string reportpath = Path.Combine(FWAppObj.FWHost.DirTempreport,
                        "DP_Aux_" + DateTime.Now.ToString("yyyy_MM_dd-HH_mm_ss"));
                    ControllerHelper.C2Engine.Generate_GetCaps_ConfigController_Report(1,
                        ModuleHelper.TestResultDPAux, reportpath, "DP_Aux_Read");
                    // This branch passes null instead of the test record to Stop_Service; the CTS
                    // branch passes the record.
                    ControllerHelper.C2Engine.objtesterComm.Stop_Service(strConfigCntrlCapName, true, null, false);
                    ControllerHelper.C2Engine.objtesterComm.DebugLogging(strConfigCntrlCapName, false, "", ModuleHelper.TestResultDPAux, false);
                    // Path.Combine with a single element returns it unchanged, so the path is
                    // simply the report folder plus a backslash and the trace file name.
                    Destdirpath = Path.Combine(new[] { reportpath + "\\DP_Aux_Read.grltrace" });
                } else {
                    // Every mode except DP Aux, including C2Sniffer, takes this branch and is
                    // reported as a CTS-mode capture.
                    ModuleHelper.TestResultDPAux.TestResultObject.TestResult = TestResult.Done;
                    string reportpath = Path.Combine(FWAppObj.FWHost.DirTempreport,
                        "CTS_Mode" + DateTime.Now.ToString("yyyy_MM_dd-HH_mm_ss"));
                    // Unlike the DP Aux branch, which always passes 1, this one passes the current
                    // communication port as an integer.
                    ControllerHelper.C2Engine.Generate_GetCaps_ConfigController_Report((int)PD_Controller.CommPORT,
                        ModuleHelper.TestResultDPAux, reportpath, "CTS_Mode_Read");
                    ControllerHelper.C2Engine.objtesterComm.Stop_Service(strConfigCntrlCapName, true, ModuleHelper.TestResultDPAux, false);
                    ControllerHelper.C2Engine.objtesterComm.DebugLogging(strConfigCntrlCapName, false, "", ModuleHelper.TestResultDPAux, false);
                    // The CTS-mode bookkeeping is updated only after the service has stopped and
                    // logging has closed.
                    ModuleHelper.UpdateCTSModeCapture(ModuleHelper.TestResultDPAux);
                    Destdirpath = Path.Combine(new[] { reportpath + "\\CTS_Mode.grltrace" });
                }
                // System.IO.File is written out in full because, inside a ControllerBase, the bare
                // name File refers to the File(...) result helper. File.Copy does not overwrite,
                // so an existing destination raises an exception, which the catch logs.
                System.IO.File.Copy(ModuleHelper.TestResultDPAux.BRIVATRAPlotTraceLoc, Destdirpath);
                // Because Destdirpath is set before the copy, a failed copy still returns that
                // path, while configControllerDestPath keeps its previous value.
                ModuleHelper.configControllerDestPath = Destdirpath;
            } catch (Exception ex) {
                // Errors are only logged; the finally block still restores the host state, so a
                // failed stop does not leave the tester in sniffer mode.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Normal, "GetConfigControllerStopCapture -> " + ex.ToString());
            } finally {
                // In DP Aux mode, a result still at NIT after validation becomes TestAssumption.
                // Every other mode is always forced to Done here, even after an exception.
                if (ModuleHelper.appMode == TestCaseHelper.ComplianceTestEnum.DP_Aux_Read) {
                    if (DPCuftomSavedData != null)
                        ModuleHelper.TestResultDPAux = DPCuftomSavedData;
                    if (ModuleHelper.TestResultDPAux.TestResultObject.TestResult == TestResult.NIT)
                        ModuleHelper.TestResultDPAux.TestResultObject.TestResult = TestResult.TestAssumption;
                } else {
                    ModuleHelper.TestResultDPAux.TestResultObject.TestResult = TestResult.Done;
                }
                // These three resets undo the flags set by the start endpoint: HostState, IsGetCap
                // and isConfigRead.
                FWAppObj.FWHost.HostState = HostState.Normal;
                PD_Controller.IsGetCap = false;
                PD_Controller.EthernetCommunication.isConfigRead = false;
            }
            FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Normal, System.Reflection.MethodBase.GetCurrentMethod().Name + " - Stop", DebLogIdentifier.DyamicHtml);
            return Destdirpath;
        }
       
        /// <summary>
        /// Streams the trace copied by the last successful stop-capture call. FileStreamResult
        /// disposes of the stream once the response has been written.
        /// </summary>
        [HttpGet("GetCaptureFile")]
        public IActionResult GetCaptureFile() {
            try {
                // An empty path means no stop-capture has recorded a trace yet, and this case
                // returns the same message as an open failure.
                if (!string.IsNullOrEmpty(ModuleHelper.configControllerDestPath)) {
                    // FileMode.Open throws if the file has been removed since the stop call; the
                    // catch turns that into a BadRequest.
                    FileStream fs = new FileStream(ModuleHelper.configControllerDestPath, FileMode.Open);
                    return File(fs, "application/octet-stream", Path.GetFileName(ModuleHelper.configControllerDestPath));
                } else
                    return BadRequest("Please run custom case before downloading report");
            } catch (Exception ex) {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, $"{System.Reflection.MethodBase.GetCurrentMethod().Name} - {ex}");
                return BadRequest("Please run custom case before downloading report");
            }
        }
        /// <summary>
        /// Turns tester communication on and inserts the same timestamp marker used at capture
        /// start. The route name suggests a cable flip, but the code only does these two things.
        /// </summary>
        [HttpGet("GetTryCableFlip")]
        public void GetTryCableFlip() {
            try {
                // The flag is set before the marker is inserted, so the marker is recorded with
                // communication already enabled.
                ControllerHelper.C2Engine.objtesterComm.objTester.IsTesterCommEn = true;
                ControllerHelper.C2Engine.objtesterComm.objTester.InsertAssertionMessageListTimestamp(1, 1);
            } catch (Exception ex) {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Normal, "GetTryCableFlip -> " + ex.ToString());
            }
        }

        /// <summary>
        /// The route segment binds to a bool: true sends the attach event and false sends the
        /// detach event.
        /// </summary>
        [HttpPut("PutSimulateAttachDetach/{SelectedType}")]
        public void PutSimulateAttachDetach(bool SelectedType) {
            FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Normal, System.Reflection.MethodBase.GetCurrentMethod().Name + " - Start", DebLogIdentifier.DyamicHtml);
            SimulateAttachDetach(SelectedType);
            FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Normal, System.Reflection.MethodBase.GetCurrentMethod().Name + " - Stop", DebLogIdentifier.DyamicHtml);
        }

        /// <summary>
        /// Returns the last stored SENDMESSAGE settings; it does not reflect what the tester
        /// actually sent.
        /// </summary>
        [HttpGet("GetConfigSendMessage")]
        public SendMessageModal GetConfigSendMessage() {
            FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Normal, System.Reflection.MethodBase.GetCurrentMethod().Name + " - Start", DebLogIdentifier.DyamicHtml);
            SendMessageModal propertyItem = _propertyBag
                .GetPropertyValue(PropertyItem.SENDMESSAGE);
            FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Normal, System.Reflection.MethodBase.GetCurrentMethod().Name + " - Stop", DebLogIdentifier.DyamicHtml);
            return propertyItem;
        }

        [HttpPut("PutConfigSendMessage")]
        public void PutConfigSendMessage([FromBody] SendMessageModal SendMessage) {
            FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Normal, System.Reflection.MethodBase.GetCurrentMethod().Name + " - Start", DebLogIdentifier.DyamicHtml);
            _propertyBag.UpdateProperty(PropertyItem.SENDMESSAGE, SendMessage);
            // The message is sent right after it is stored, so every PUT causes one transmission,
            // even when the settings are unchanged.
            SendRuntimeMessage(SendMessage);
            FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Normal, System.Reflection.MethodBase.GetCurrentMethod().Name + " - Stop", DebLogIdentifier.DyamicHtml);
        }

        /// <summary>
        /// Only stores the request settings; this endpoint sends nothing to the tester.
        /// </summary>
        [HttpPut("PutConfigRequestMessage")]
        public void PutConfigRequestMessage([FromBody] RequestMessageModal RequestMessage) {
            FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Normal, System.Reflection.MethodBase.GetCurrentMethod().Name + " - Start", DebLogIdentifier.DyamicHtml);
            _propertyBag.UpdateProperty(PropertyItem.REQUESTMESSAGE, RequestMessage);
            FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Normal, System.Reflection.MethodBase.GetCurrentMethod().Name + " - Stop", DebLogIdentifier.DyamicHtml);
        }
        /// <summary>
        /// Calibrates the VCONN load on the selected port and CC line. It steps the tester's
        /// configured value until the measured power lands in a narrow window, then writes the
        /// value found, times 20, to a port- and line-specific FRAM address. The outcome is shown
        /// in a message box, and the return value is true whether or not calibration succeeded.
        /// </summary>
        [HttpPut("putTbtSelfCalibrationData")]
        public bool SetTBTSelfCalibration(AppFrameWork.WebAppModels.Thunderbolt.TBTSelfCalibrationData selfCalibrationData) {
            // IsPortA chooses the Port A branch; otherwise the Port B branch runs on Port_C.
            bool IsUpdated = selfCalibrationData.IsPortA;
            // Both flags read IsCC1. IsATThistleTBT steers the Port A branch and IsTBTUpdated
            // steers the Port B branch, so CC1 versus CC2 is picked from the same input on either
            // port.
            bool IsATThistleTBT = selfCalibrationData.IsCC1;
            Boolean IsTBTUpdated = selfCalibrationData.IsCC1;
            bool IscalibrationStatus = false;
            uint TBTRegAddress = 0;

            try {
                // Calibration offsets are refreshed first, because the power calculation below
                // adds TesterEloadInfo offsets to every reading.
                ModuleHelper.UpdateOffsetValueForTBTCalibration();
                // Both ports start from cable emulation off and CC2 open. Port_C is reset first
                // and Port_A second, so CommPORT is Port_A when the branch below starts.
                PD_Controller.CommPORT = CommunicationPORT.Port_C;
                ControllerHelper.C2Engine.objtesterComm.objTester.Config_CableEmulation(false, false);
                ControllerHelper.C2Engine.objtesterComm.objTester.SetControllerConfiguration(ControllerConfigEnum.Config_CC2Open);
                PD_Controller.CommPORT = CommunicationPORT.Port_A;
                ControllerHelper.C2Engine.objtesterComm.objTester.Config_CableEmulation(false, false);
                ControllerHelper.C2Engine.objtesterComm.objTester.SetControllerConfiguration(ControllerConfigEnum.Config_CC2Open);
                // Each port and CC line has its own register address, and a different one on Gen2
                // hardware. For example, Port A with CC1 on Gen2 uses 0x969.
                if (IsUpdated)
                {
                    if (IsATThistleTBT)
                    {
                        if (FWAppObj.FWHost.ApplicationType == AppType.Gen2)
                        {
                            TBTRegAddress = 0x969;
                        }
                        else
                        {
                            TBTRegAddress = 0x37A;
                        }

                        ControllerHelper.C2Engine.objtesterComm.objTester.SetControllerConfiguration(ControllerConfigEnum.Config_PortA_Thistle_CableEmulation);
                    }
                    else
                    {
                        if (FWAppObj.FWHost.ApplicationType == AppType.Gen2)
                        {
                            TBTRegAddress = 0x96B;
                        }
                        else
                        {
                            TBTRegAddress = 0x37C;
                        }
                        ControllerHelper.C2Engine.objtesterComm.objTester.SetControllerConfiguration(ControllerConfigEnum.Config_PortA_TestUUT_CableEmulation);
                    }
                }
                else
                {
                    // The Port B calibration drives the tester over Port_C, so the port is
                    // switched before the cable configuration is sent.
                    PD_Controller.CommPORT = CommunicationPORT.Port_C;
                    if (IsTBTUpdated)
                    {
                        if (FWAppObj.FWHost.ApplicationType == AppType.Gen2)
                        {
                            TBTRegAddress = 0x96D;
                        }
                        else
                        {
                            TBTRegAddress = 0x37B;
                        }
                        ControllerHelper.C2Engine.objtesterComm.objTester.SetControllerConfiguration(ControllerConfigEnum.Config_PortA_Thistle_CableEmulation);
                    }
                    else
                    {
                        if (FWAppObj.FWHost.ApplicationType == AppType.Gen2)
                        {
                            TBTRegAddress = 0x96F;
                        }
                        else
                        {
                            TBTRegAddress = 0x37D;
                        }
                        ControllerHelper.C2Engine.objtesterComm.objTester.SetControllerConfiguration(ControllerConfigEnum.Config_PortA_TestUUT_CableEmulation);
                    }
                }
                // The attach event is sent after the emulation choice, so the load readings below
                // come from an attached port.
                ControllerHelper.C2Engine.objtesterComm.objTester.SetControllerConfiguration(ControllerConfigEnum.Event_AttachToC2Port);
                // The Port A readings enable LSADC0, while the Port B branch enables LSADC1.
                // ReadADCData may enable more ADCs on Gen2 if the channels map to them.
                if (IsUpdated)
                {
                    // Defaults to CC2 voltage and current and is replaced by the CC1 pair when CC1
                    // is selected. The two lists stay consistent with the GetDataFromLst lookups
                    // below.
                    List<LSADC_Channel> CapTlv_Channels = new List<LSADC_Channel>()
                        {LSADC_Channel.CC2_Voltage, LSADC_Channel.CC2_Current_PortA};
                    if (IsATThistleTBT)
                    {
                        CapTlv_Channels = new List<LSADC_Channel>()
                            {LSADC_Channel.CC1_Voltage, LSADC_Channel.CC1_Current_PortA};
                    }

                    ReadADCData(CapTlv_Channels, true, false, false);
                    // TesterVconn starts at 1.4 and moves by 0.02 per pass. Over at most 20 passes
                    // it can range from about 1.0 up to about 1.8.
                    double TesterVconn = 1.4, step = 0.02, vconMeasuredPower = 0, TBT_Value_ToUpdate = 0;
                    // Each pass applies the setting, waits 300 ms, reads the ADCs and waits 100 ms
                    // more, so a calibration that never converges takes at least about 8 seconds
                    // per port.
                    for (int i = 0; i < 20; i++) {
                        FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, $"PortA: VCONN configured power: {TesterVconn}");
                        ControllerHelper.C2Engine.objtesterComm.objTester.EloadConfiguration_PortA(true, 1, true, false, TesterVconn, IsATThistleTBT, true);
                        System.Threading.Thread.Sleep(300);
                        var values = ControllerHelper.C2Engine.objtesterComm.objTester.ReadLSADCregisters(CapTlv_Channels);
                        System.Threading.Thread.Sleep(100);
                        LSADC_DataRead portbVolt;
                        LSADC_DataRead portbCurrnt;
                        if (IsATThistleTBT) {
                            portbVolt = GetDataFromLst(values, LSADC_Channel.CC1_Voltage);
                            portbCurrnt = GetDataFromLst(values, LSADC_Channel.CC1_Current_PortA);
                        } else {
                            portbVolt = GetDataFromLst(values, LSADC_Channel.CC2_Voltage);
                            portbCurrnt = GetDataFromLst(values, LSADC_Channel.CC2_Current_PortA);
                        }
                        // Power is (voltage + offset) × (current + offset). The CC2 offsets of
                        // this port are applied whichever CC line was read. A missing channel
                        // makes GetDataFromLst return null, and the resulting exception ends the
                        // calibration through the catch.
                        vconMeasuredPower = (portbVolt.dValue + ModuleHelper.TesterEloadInfo[FWAppObj.FWHost.Controller_Index].CC2Volt_PortA) * (portbCurrnt.dValue + ModuleHelper.TesterEloadInfo[FWAppObj.FWHost.Controller_Index].CC2Crnt_PortA);
                        FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, $"Measured VCONN Power: {vconMeasuredPower}");
                        FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, $"Voltage ADC:{portbVolt.uiRawVal}, Voltage Value:{portbVolt.dValue}, Offset vale:{ModuleHelper.TesterEloadInfo[FWAppObj.FWHost.Controller_Index].CC2Volt_PortA}");
                        FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, $"Current ADC:{portbCurrnt.uiRawVal}, Current Value:{portbCurrnt.dValue}, Offset vale:{ModuleHelper.TesterEloadInfo[FWAppObj.FWHost.Controller_Index].CC2Crnt_PortA}");
                        // The Port A window is exclusive on both ends. A reading of exactly 1.47
                        // or 1.52 matches no branch, so the setting stays the same and the next
                        // pass measures it again.
                        if (vconMeasuredPower > 1.47 && vconMeasuredPower < 1.52) {
                            // The cast truncates. For example, a setting of 1.46 gives 29.2, which
                            // is stored as 29.
                            TBT_Value_ToUpdate = (uint)(TesterVconn * 20);
                            // Gen2 writes the value as two bytes and other hardware as one,
                            // matching the register addresses chosen above.
                            if (FWAppObj.FWHost.ApplicationType == AppType.Gen2) {
                                WriteToFRAM(TBTRegAddress, (uint)TBT_Value_ToUpdate, 2);
                            } else {
                                WriteToFRAM(TBTRegAddress, (uint)TBT_Value_ToUpdate, 1);
                            }
                            IscalibrationStatus = true;
                            break;
                        } else {
                            // A reading below the window raises the setting by one step and a
                            // reading above lowers it. For example, 1.44 at a setting of 1.40
                            // moves the setting to 1.42.
                            if (vconMeasuredPower < 1.47)
                                TesterVconn += step;
                            else if (vconMeasuredPower > 1.52)
                                TesterVconn -= step;
                        }
                    }
                    FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, $"PortA-Final VCONN Power: {TesterVconn}");
                    // After the loop, the last setting is applied again with the second argument
                    // set to 0, whether or not a match was found.
                    ControllerHelper.C2Engine.objtesterComm.objTester.EloadConfiguration_PortA(true, 0, true, false, TesterVconn, IsATThistleTBT, true);
                } else {
                    // This branch mirrors the Port A branch using PortB channels and offsets. Its
                    // lower bound is 1.48 instead of 1.47.
                    List<LSADC_Channel> CapTlv_Channels = new List<LSADC_Channel>()
                        {LSADC_Channel.PortB_CC2_Voltage, LSADC_Channel.PortB_CC2};
                    if (IsTBTUpdated)
                    {
                        CapTlv_Channels = new List<LSADC_Channel>()
                            {LSADC_Channel.PortB_CC1_Voltage, LSADC_Channel.PortB_CC1};
                    }

                    // Only LSADC1 is requested here, the ADC the Port B channels are read from.
                    ReadADCData(CapTlv_Channels, false, true, false);
                    double TesterVconn = 1.4, step = 0.02, vconMeasuredPower = 0, TBT_Value_ToUpdate = 0;
                    for (int i = 0; i < 20; i++)
                    {
                        FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, $"PortB: VCONN configured power: {TesterVconn}");
                        ControllerHelper.C2Engine.objtesterComm.objTester.EloadConfiguration_PortB(true, 1, true, false, TesterVconn, IsTBTUpdated);
                        System.Threading.Thread.Sleep(300);
                        var values = ControllerHelper.C2Engine.objtesterComm.objTester.ReadLSADCregisters(CapTlv_Channels);
                        System.Threading.Thread.Sleep(100);
                        LSADC_DataRead portbVolt;
                        LSADC_DataRead portbCurrnt;
                        if (IsTBTUpdated)
                        {
                            portbVolt = GetDataFromLst(values, LSADC_Channel.PortB_CC1_Voltage);
                            portbCurrnt = GetDataFromLst(values, LSADC_Channel.PortB_CC1);
                        }
                        else
                        {
                            portbVolt = GetDataFromLst(values, LSADC_Channel.PortB_CC2_Voltage);
                            portbCurrnt = GetDataFromLst(values, LSADC_Channel.PortB_CC2);
                        }
                        vconMeasuredPower = (portbVolt.dValue + ModuleHelper.TesterEloadInfo[FWAppObj.FWHost.Controller_Index].CC2Volt_PortB) * (portbCurrnt.dValue + ModuleHelper.TesterEloadInfo[FWAppObj.FWHost.Controller_Index].CC2Crnt_PortB);
                        FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, $"Measured VCONN Power: {vconMeasuredPower}");
                        FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, $"Voltage ADC:{portbVolt.uiRawVal}, Voltage Value:{portbVolt.dValue}, Offset vale:{ModuleHelper.TesterEloadInfo[FWAppObj.FWHost.Controller_Index].CC2Volt_PortB}");
                        FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, $"Current ADC:{portbCurrnt.uiRawVal}, Current Value:{portbCurrnt.dValue}, Offset vale:{ModuleHelper.TesterEloadInfo[FWAppObj.FWHost.Controller_Index].CC2Crnt_PortB}");
                        // Exclusive bounds again: a reading of exactly 1.48 or 1.52 leaves the
                        // setting unchanged for that pass.
                        if (vconMeasuredPower > 1.48 && vconMeasuredPower < 1.52)
                        {
                            TBT_Value_ToUpdate = (uint)(TesterVconn * 20);
                            if (FWAppObj.FWHost.ApplicationType == AppType.Gen2)
                            {
                                WriteToFRAM(TBTRegAddress, (uint)TBT_Value_ToUpdate, 2);
                            }
                            else
                            {
                                WriteToFRAM(TBTRegAddress, (uint)TBT_Value_ToUpdate, 1);
                            }
                            IscalibrationStatus = true;
                            break;
                        }
                        else
                        {
                            if (vconMeasuredPower < 1.48)
                                TesterVconn += step;
                            else if (vconMeasuredPower > 1.52)
                                TesterVconn -= step;
                        }
                    }
                    FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, $"PortB-Final VCONN Power: {TesterVconn}");
                    // As on Port A, the final setting is applied again with 0 as the second
                    // argument after the loop ends.
                    ControllerHelper.C2Engine.objtesterComm.objTester.EloadConfiguration_PortB(true, 0, true, false, TesterVconn, IsTBTUpdated);
                }
                // Success is shown only when a FRAM write was attempted. WriteToFRAM logs its own
                // failures, so a failed write still shows the success message.
                if (IscalibrationStatus)
                {
                    FWAppObj.FWHost.ShowMessage("TBT self-calibration done succesfully");
                }
                else
                {
                    FWAppObj.FWHost.ShowMessage("TBT self-calibration failed");
                }
                // The finally block still runs after this return, so the hardware is reset on the
                // success path as well.
                return true;
            } catch (Exception ex) {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, System.Reflection.MethodBase.GetCurrentMethod().Name + ex);
            } finally {
                // Gen2 turns off the load on each port by switching CommPORT between them. Other
                // hardware turns off both port loads directly, without changing ports.
                if (FWAppObj.FWHost.ApplicationType == AppType.Gen2)
                {
                    PD_Controller.CommPORT = CommunicationPORT.Port_A;
                    ControllerHelper.C2Engine.objtesterComm.objTester.ConfigEload(false, null);
                    PD_Controller.CommPORT = CommunicationPORT.Port_C;
                    ControllerHelper.C2Engine.objtesterComm.objTester.ConfigEload(false, null);
                }
                else
                {
                    ControllerHelper.C2Engine.objtesterComm.objTester.EloadConfiguration_PortA(false, 0, false, false, 0, IsATThistleTBT, true);
                    ControllerHelper.C2Engine.objtesterComm.objTester.EloadConfiguration_PortB(false, 0, false, false, 0, IsTBTUpdated);
                }
                // These calls act on whichever port is current: Port_C after the Gen2 path, or the
                // calibrated port otherwise. Port_A is then reset too, and CommPORT is left at
                // Port_A.
                ControllerHelper.C2Engine.objtesterComm.objTester.Config_CableEmulation(false, false);
                ControllerHelper.C2Engine.objtesterComm.objTester.SetControllerConfiguration(ControllerConfigEnum.Config_CC2Open);
                PD_Controller.CommPORT = CommunicationPORT.Port_A;
                ControllerHelper.C2Engine.objtesterComm.objTester.Config_CableEmulation(false, false);
                ControllerHelper.C2Engine.objtesterComm.objTester.SetControllerConfiguration(ControllerConfigEnum.Config_CC2Open);
            }

            // Reached only after an exception; both paths return true.
            return true;
        }

        /// <summary>
        /// Parses each string as one hex byte and writes them all in one register write. The result
        /// text echoes the strings as they were sent.
        /// </summary>
        [HttpPut("PutConfigWriteRegData")]
        public string WriteDataToController([FromBody] List<string> lsStrData) {
            bool isWritten = false;
            string result = "Write Fail";
            string strSentData = "";
            try {
                // Fixed I2C address used for every raw write in this controller, the same one
                // WriteToFRAM uses.
                byte i2cPortAddress = 0xD5;
                // A null or empty list skips the write and returns "Write Fail".
                if (lsStrData != null && lsStrData.Count > 0) {
                    byte[] cmdData = new byte[lsStrData.Count];
                    for (int i = 0; i < lsStrData.Count; i++) {
                        // A "0x" prefix is removed before parsing, so "0x1A" and "1A" both give
                        // 26. A value above FF, or text that is not hex, throws, and the method
                        // returns "Write Fail".
                        if (lsStrData[i].Contains("0x"))
                            cmdData[i] = Convert.ToByte(lsStrData[i].Replace("0x", "").Trim(), 16);
                        else
                            cmdData[i] = Convert.ToByte(lsStrData[i].Trim(), 16);
                        // Each original string is appended after a space, so ["0x1A","2B"] is
                        // echoed as " 0x1A 2B".
                        strSentData = strSentData + " " + lsStrData[i];
                    }
                    // All bytes go in one write starting at sub-address 0x00. The result changes
                    // from "Write Fail" only if WriteReg reports success.
                    isWritten = ControllerHelper.C2Engine.objtesterComm.objTester.WriteReg(i2cPortAddress, 0x00, cmdData, cmdData.Length, "WriteToFRAM");
                    if (isWritten) {
                        result = "Write Sucess - " + strSentData + " ";
                    }
                }
            } catch (Exception ex) {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, $"{System.Reflection.MethodBase.GetCurrentMethod().Name} - {ex}");
            }
            return result;
        }

        /// <summary>
        /// Parses the hex strings into a buffer, passes it by reference to ReadReg, and reports the
        /// buffer contents afterwards.
        /// </summary>
        [HttpPut("PutConfigReadRegData")]
        public string ReadDataToController([FromBody] List<string> lsStrData) {
            bool isRead = false;
            string result = "Read Fail";
            try {
                byte i2cPortAddress = 0xD5;
                if (lsStrData != null && lsStrData.Count > 0) {
                    // The parsed bytes serve both as the request and as the buffer ReadReg fills,
                    // so the list length sets how many bytes are returned.
                    byte[] readData = new byte[lsStrData.Count];
                    string strSentData = "";
                    for (int i = 0; i < lsStrData.Count; i++) {
                        if (lsStrData[i].Contains("0x"))
                            readData[i] = Convert.ToByte(lsStrData[i].Replace("0x", "").Trim(), 16);
                        else
                            readData[i] = Convert.ToByte(lsStrData[i].Trim(), 16);
                        strSentData = strSentData + " " + lsStrData[i];
                    }
                    // The 100 ms pause is taken after the read, before the result is formatted.
                    isRead = ControllerHelper.C2Engine.objtesterComm.objTester.ReadReg(ref readData, "ReadFromFRAM", false);
                    System.Threading.Thread.Sleep(100);
                    if (isRead) {
                        // BitConverter gives "1A-2B"; replacing the hyphens gives "1A 2B". The
                        // reply lists the sent strings, a colon, and then whatever ReadReg left in
                        // the buffer.
                        result = "Read Sucess - " + strSentData + " : " + BitConverter.ToString(readData).Replace('-', ' ') + " ";
                    }
                }
            } catch (Exception ex) {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, $"{System.Reflection.MethodBase.GetCurrentMethod().Name} - {ex}");
            }
            return result;
        }
        #endregion

        #region Private Methods
        /// <summary>
        /// Applies the common port, Rp and cable settings for every mode, then the CTS or DP Aux
        /// extras. C2Sniffer gets only the common part. An exception from any step is logged and
        /// skips the remaining steps.
        /// </summary>
        private void ConfigureC2ModeOfOPeration(C2ConfigurationModel cfg) {
            try {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Normal, System.Reflection.MethodBase.GetCurrentMethod().Name + " - Start", DebLogIdentifier.DyamicHtml);
                // The common configuration runs first so the mode-specific calls act on the port
                // selected there.
                CommonConfiguration(cfg);
                if (ModuleHelper.appMode == TestCaseHelper.ComplianceTestEnum.CTS_Mode) {
                    CTSModeCfg(cfg);
                } else if (ModuleHelper.appMode == TestCaseHelper.ComplianceTestEnum.DP_Aux_Read) {
                    DPAuxModeCfg(cfg);
                }
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Normal, System.Reflection.MethodBase.GetCurrentMethod().Name + " - Stop", DebLogIdentifier.DyamicHtml);
            } catch (Exception ex) {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Normal, System.Reflection.MethodBase.GetCurrentMethod().Name + " - " + ex.ToString(), DebLogIdentifier.DyamicHtml);
            }
        }

        /// <summary>
        /// Configures CTS mode: aux mode off, Rp behaviour from ControllerMode, an eload chosen by
        /// cable type and emulation, the message revision from PDSpecType, then the EPR mode call.
        /// </summary>
        private void CTSModeCfg(C2ConfigurationModel cfg) {
            try {
                ControllerHelper.C2Engine.objtesterComm.objTester.SetAuxMode(false, false, false, false, false);

                // When ControllerMode is outside 0–3, this stays at the enum's default value, and
                // that value is still sent on the next line.
                ControllerConfigEnum configEnum = default;
                if (cfg.ControllerMode == 0)
                    configEnum = ControllerConfigEnum.Config_DynamicRpMode;
                else if (cfg.ControllerMode == 1)
                    configEnum = ControllerConfigEnum.Config_FixedRpDefault;
                else if (cfg.ControllerMode == 2)
                    configEnum = ControllerConfigEnum.Config_FixedRp1_5;
                else if (cfg.ControllerMode == 3)
                    configEnum = ControllerConfigEnum.Config_FixedRp3;

                ControllerHelper.C2Engine.objtesterComm.objTester.SetControllerConfiguration(configEnum);

                // The Port A eload is turned on only when CableType is 0 and emulation is 1. Any
                // non-zero CableType turns on Port B. When CableType is 0 with any other
                // emulation, neither eload is turned on.
                if (cfg.CableType == 0 && cfg.CableEmulation == 1)
                    ControllerHelper.C2Engine.objtesterComm.objTester.SetControllerConfiguration(ControllerConfigEnum.Eload_PortA_On);
                else if (cfg.CableType != 0)
                    ControllerHelper.C2Engine.objtesterComm.objTester.SetControllerConfiguration(ControllerConfigEnum.Eload_PortB_On);

                // PDSpecType 0 sets revision 1 and 1 sets revision 2; any other value leaves the
                // revision unchanged.
                if (cfg.PDSpecType == 0)
                    ControllerHelper.C2Engine.objtesterComm.objTester.SetTesterMsgRevNum(1, true);
                else if (cfg.PDSpecType == 1)
                    ControllerHelper.C2Engine.objtesterComm.objTester.SetTesterMsgRevNum(2, true);
                ControllerHelper.C2Engine.objtesterComm.objTester.SendEPRMode(true, false);
            } catch (Exception ex) {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Normal, System.Reflection.MethodBase.GetCurrentMethod().Name + " - " + ex.ToString(), DebLogIdentifier.DyamicHtml);
            }
        }
        /// <summary>
        /// Has no try/catch of its own, so an exception here ends ConfigureC2ModeOfOPeration before
        /// any mode-specific setup runs.
        /// </summary>
        private void CommonConfiguration(C2ConfigurationModel cfg) {

            // Port_A is the default; only PortType 1 selects Port_C, and every other value keeps
            // Port_A.
            PD_Controller.CommPORT = CommunicationPORT.Port_A;
            if (cfg.PortType == 1)
                PD_Controller.CommPORT = CommunicationPORT.Port_C;

            // Event_SoftReset is used only as a "nothing selected" marker. This method never sends
            // it, so an RpLevel outside 0–2 changes nothing.
            ControllerConfigEnum configEnum = ControllerConfigEnum.Event_SoftReset;
            if (cfg.RpLevel == 0)
                configEnum = ControllerConfigEnum.Config_RpLevel_Dynamic;
            else if (cfg.RpLevel == 1)
                configEnum = ControllerConfigEnum.Config_RpLevel_Default;
            else if (cfg.RpLevel == 2)
                configEnum = ControllerConfigEnum.Config_RpLevel_3A;

            if (configEnum != ControllerConfigEnum.Event_SoftReset)
                ControllerHelper.C2Engine.objtesterComm.objTester.SetControllerConfiguration(configEnum);
            // The marker is reset so the cable-emulation choice is tested on its own, independent
            // of the Rp choice.
            configEnum = ControllerConfigEnum.Event_SoftReset;
            // Values 0–2 pick an emulation config. Value 3 turns cable emulation off directly and
            // leaves the marker, which skips the cable block below. Any other value does nothing.
            if (cfg.CableEmulation == 0)
                configEnum = ControllerConfigEnum.Config_PortA_Thistle_CableEmulation;
            else if (cfg.CableEmulation == 1)
                configEnum = ControllerConfigEnum.Config_PortA_TestUUT_CableEmulation;
            else if (cfg.CableEmulation == 2)
                configEnum = ControllerConfigEnum.Config_BothEload_On;
            else if (cfg.CableEmulation == 3)
                ControllerHelper.C2Engine.objtesterComm.objTester.Config_CableEmulation(false, false);

            // For an emulation choice, a passive-cable identity is built and given to the tester
            // before the emulation config is sent. The cable described is therefore in place when
            // emulation starts.
            if (configEnum != ControllerConfigEnum.Event_SoftReset) {
                // The message is built from a structured VDM header followed by ID header, cert
                // stat, product and passive cable VDOs, in that order, using the fixed field
                // values below.
                VendorDefinedMessage tc = new VendorDefinedMessage();
                tc.AddStructuredVDMHeader(1, 0, 0, 1, 0xFF01, 1);
                tc.AddID_HeaderVDO(0, 0, 3, false, true, false);
                tc.AddCertStatVDO(0);
                tc.AddProductVDO(0, 3);
                byte CableLatency = 2;
                byte DbusSupport = 2;
                byte Speed = 3;
                byte VbusCurrentHandling = 0;
                byte VbusThroughCable = 1;
                byte SblTypeC = 2;
                byte CableType = 0;
                byte EprCapable = 0;
                byte UsbVersion = 0;
                byte EPRCableCurrent = 1;
                tc.Passive_Cable_VDO(CableLatency, DbusSupport, Speed, VbusCurrentHandling, VbusThroughCable,
                    SblTypeC, CableType, EprCapable, UsbVersion, EPRCableCurrent);

                // UseTesterCable receives the message before SetControllerConfiguration, so the
                // emulated cable answers with this identity.
                ControllerHelper.C2PythonController.UseTesterCable(tc);
                ControllerHelper.C2Engine.objtesterComm.objTester.SetControllerConfiguration(configEnum);
            }
        }

        /// <summary>
        /// Shared by the attach/detach endpoint: true sends the attach event and false sends the
        /// detach event.
        /// </summary>
        private void SimulateAttachDetach(bool isAtt) {
            if (isAtt) {
                ControllerHelper.C2Engine.objtesterComm.objTester.SetControllerConfiguration(ControllerConfigEnum.Event_AttachToC2Port);
            } else
                ControllerHelper.C2Engine.objtesterComm.objTester.SetControllerConfiguration(ControllerConfigEnum.Event_DetachFromC2Port);
        }

        /// <summary>
        /// Maps the numeric SOP and message selections to the tester's enums and sends one command.
        /// </summary>
        private void SendRuntimeMessage(SendMessageModal msgCfg) {

            // SOPType 1 and 2 pick SOP1 and SOP2; every other value stays on SOP.
            SOP_TYPE sopType = SOP_TYPE.SOP;
            if (msgCfg.SOPType == 1)
                sopType = SOP_TYPE.SOP1;
            if (msgCfg.SOPType == 2)
                sopType = SOP_TYPE.SOP2;

            MsgType msgType = MsgType.Discover_ID;
            bool isVDM = false;
            VDM_CMD VDMCmdType = VDM_CMD.Discover_ID;
            // MessageType 0–4 are VDM commands sent as VendorDefined with isVDM true. For example,
            // 3 becomes Enter_Mode.
            if (msgCfg.MessageType >= 0 && msgCfg.MessageType <= 4) {
                isVDM = true;
                msgType = MsgType.VendorDefined;
                if (msgCfg.MessageType == 0)
                    VDMCmdType = VDM_CMD.Discover_ID;
                else if (msgCfg.MessageType == 1)
                    VDMCmdType = VDM_CMD.Discover_SVIDs;
                else if (msgCfg.MessageType == 2)
                    VDMCmdType = VDM_CMD.Discover_MODES;
                else if (msgCfg.MessageType == 3)
                    VDMCmdType = VDM_CMD.Enter_Mode;
                else if (msgCfg.MessageType == 4)
                    VDMCmdType = VDM_CMD.Exit_Mode;
            } else {
                // Values 5–19 are sent as non-VDM message types. Value 11 maps to Discover_ID as a
                // plain message, unlike 0. Negative values and values above 19 keep the
                // Discover_ID defaults with isVDM false.
                if (msgCfg.MessageType == 5)
                    msgType = MsgType.Accept;
                else if (msgCfg.MessageType == 6)
                    msgType = MsgType.Reject;
                else if (msgCfg.MessageType == 7)
                    msgType = MsgType.PS_RDY;
                else if (msgCfg.MessageType == 8)
                    msgType = MsgType.Not_Supported;
                else if (msgCfg.MessageType == 9)
                    msgType = MsgType.Get_Source_Cap;
                else if (msgCfg.MessageType == 10)
                    msgType = MsgType.DR_Swap;
                else if (msgCfg.MessageType == 11)
                    msgType = MsgType.Discover_ID;
                else if (msgCfg.MessageType == 12)
                    msgType = MsgType.Discover_SVIDs;
                else if (msgCfg.MessageType == 13)
                    msgType = MsgType.Discover_MODES;
                else if (msgCfg.MessageType == 14)
                    msgType = MsgType.Get_Sink_Cap;
                else if (msgCfg.MessageType == 15)
                    msgType = MsgType.Enter_EPR_Mode;
                else if (msgCfg.MessageType == 16)
                    msgType = MsgType.EPR_Mode_Ack;
                else if (msgCfg.MessageType == 17)
                    msgType = MsgType.EPR_Mode_Success;
                else if (msgCfg.MessageType == 18)
                    msgType = MsgType.SrcCap_Ext;
                else if (msgCfg.MessageType == 19) {
                    msgType = MsgType.EPR_KeepAlive;
                }
            }
            // The enums are cast to int for SendCommands, and the SVID is passed as given for VDM
            // and non-VDM messages alike.
            ControllerHelper.C2Engine.objtesterComm.objTester.SendCommands(msgCfg.SVID, (int)sopType, (int)msgType, (int)VDMCmdType, isVDM);
        }

        /// <summary>
        /// Configures DP Aux mode: cable emulation off, then aux mode enabled, with derating chosen
        /// by the fixture.
        /// </summary>
        private void DPAuxModeCfg(C2ConfigurationModel cfg) {
            try {
                ControllerHelper.C2Engine.objtesterComm.objTester.Config_CableEmulation(false, false);

                bool IsDerated = false;
                // Only FixtureSelection 0 sets derating; every other value leaves it off.
                if (cfg.FixtureSelection == 0)
                    IsDerated = true;

                ControllerHelper.C2Engine.objtesterComm.objTester.SetAuxMode(false, false, false, true, IsDerated);
            } catch (Exception ex) {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Normal, System.Reflection.MethodBase.GetCurrentMethod().Name + " - " + ex.ToString(), DebLogIdentifier.DyamicHtml);
            }
        }

        /// <summary>
        /// Configures and starts LSADC sampling for the given channels so ReadLSADCregisters can
        /// return values. The enable flags say which ADCs to start.
        /// </summary>
        private void ReadADCData(List<LSADC_Channel> channelist, bool LSADC0En, bool LSADC1En, bool LSADC2En) {
            // Gen2 converts the channels to its own per-ADC lists and configures the three ADCs
            // individually. Other hardware assigns the whole list to a single channel group.
            if (FWAppObj.FWHost.ApplicationType == AppType.Gen2) {
                int samplerate = 100;
                LSADC_Configuration config = new LSADC_Configuration();
                // The Gen2 channel lists of ir_config are appended to config, so the count checks
                // below see every converted channel.
                config.AddChannelConfiguration(channelist);

                LSADC_Configuration ir_config = new LSADC_Configuration();
                List<C2Gen2_LSADC_Channel> c2gen2channels = FWAppObj.FWHost.RTDataManager.Convert_LSADC_Channels_To_C2Gen2_LSADC_Channels(config);

                ir_config.AddGen2ChannelConfiguration(c2gen2channels.ToArray());
                config.Gen2_ADC0_Channels.AddRange(ir_config.Gen2_ADC0_Channels);
                config.Gen2_ADC1_Channels.AddRange(ir_config.Gen2_ADC1_Channels);
                config.Gen2_ADC2_Channels.AddRange(ir_config.Gen2_ADC2_Channels);

                // These checks only switch flags on: an ADC with converted channels is enabled
                // even when the caller passed false, and a true from the caller is never cleared.
                if (config.Gen2_ADC0_Channels.Count > 0) {
                    LSADC0En = true;
                }

                if (config.Gen2_ADC1_Channels.Count > 0) {
                    LSADC1En = true;
                }

                if (config.Gen2_ADC2_Channels.Count > 0) {
                    LSADC2En = true;
                }

                // Streaming is stopped, the LSADCs are switched by the first-argument call and the
                // timer is reset, and this block is issued twice before the DMA buffers are
                // cleared.
                ControllerHelper.C2Engine.objtesterComm.objTester.CableIrDropConfiguration(true, config, IrDropCableTypes.Ir_None, TestCable.None, ControllerPort.PortA);
                ControllerHelper.C2Engine.objtesterComm.objTester.ConfigCClinePktStreaming_TimeStartStop(false, 1);
                ControllerHelper.C2Engine.objtesterComm.objTester.ConfigCClinePktStreamMsg_StartStop(false, 1);
                ControllerHelper.C2Engine.objtesterComm.objTester.EnableLSADCs(true, false, false, false);
                ControllerHelper.C2Engine.objtesterComm.objTester.CClinePktStreaming_TimerReset();

                ControllerHelper.C2Engine.objtesterComm.objTester.ConfigCClinePktStreaming_TimeStartStop(false, 1);
                ControllerHelper.C2Engine.objtesterComm.objTester.ConfigCClinePktStreamMsg_StartStop(false, 1);
                ControllerHelper.C2Engine.objtesterComm.objTester.EnableLSADCs(true, false, false, false);
                ControllerHelper.C2Engine.objtesterComm.objTester.CClinePktStreaming_TimerReset();

                // All four DMA transfers are reset, so samples from an earlier run are not read as
                // new data.
                ControllerHelper.C2Engine.objtesterComm.objTester.ResetDMAData(DMAList.C2HostCommandMessageTransfer);
                ControllerHelper.C2Engine.objtesterComm.objTester.ResetDMAData(DMAList.C2ModeMessageTransfer);
                ControllerHelper.C2Engine.objtesterComm.objTester.ResetDMAData(DMAList.LSADCMessageTransfer);
                ControllerHelper.C2Engine.objtesterComm.objTester.ResetDMAData(DMAList.MessageModeBroadCastTransfer);

                List<C2Gen2_LSADC_Channel> converted_channels = ir_config.GetAllGen2Channels();
                // Each ADC gets only its own channels from the converted list, and all three use
                // the same SPI clock.
                ControllerHelper.C2Engine.objtesterComm.objTesterGen2.ConfigureLSADC(FWAppObj.FWHost.RTDataManager.Get_C2Gen2_LSADC0_Channels(converted_channels), LSADC_SPI_CLOCK.Spi_Clk_153_6M, 0);
                ControllerHelper.C2Engine.objtesterComm.objTesterGen2.ConfigureLSADC(FWAppObj.FWHost.RTDataManager.Get_C2Gen2_LSADC1_Channels(converted_channels), LSADC_SPI_CLOCK.Spi_Clk_153_6M, 1);
                ControllerHelper.C2Engine.objtesterComm.objTesterGen2.ConfigureLSADC(FWAppObj.FWHost.RTDataManager.Get_C2Gen2_LSADC2_Channels(converted_channels), LSADC_SPI_CLOCK.Spi_Clk_153_6M, 2);
                // The byte string is written through SendCommand, which waits 500 ms after the
                // write.
                SendCommand("0xFE, 0x81, 0x02, 0x1C, 0x02, 0x00, 0x00, 0xFF, 0xFF");
                // All three ADCs sample at the local rate of 100.
                ControllerHelper.C2Engine.objtesterComm.objTesterGen2.ConfigureSampleRate(0, samplerate);
                ControllerHelper.C2Engine.objtesterComm.objTesterGen2.ConfigureSampleRate(1, samplerate);
                ControllerHelper.C2Engine.objtesterComm.objTesterGen2.ConfigureSampleRate(2, samplerate);

                ControllerHelper.C2Engine.objtesterComm.objTesterGen2.EnableSubSamplerForLSADCs(config.GetAllGen2Channels());

                // Sampling starts only after configuration is complete, with streaming restarted
                // last.
                ControllerHelper.C2Engine.objtesterComm.objTester.EnableLSADCs(false, LSADC0En, LSADC1En, LSADC2En);
                ControllerHelper.C2Engine.objtesterComm.objTester.ConfigCClinePktStreaming_TimeStartStop(true, 1);
                ControllerHelper.C2Engine.objtesterComm.objTester.ConfigCClinePktStreamMsg_StartStop(true, 1);
            } else {
                // The caller's list is copied, so later changes to config do not modify it.
                List<LSADC_Channel> lstChannels = new List<LSADC_Channel>();
                lstChannels.AddRange(channelist);

                LSADC_Configuration config = new LSADC_Configuration();
                // The group is chosen from the first channel alone and depends on the numeric
                // order of LSADC_Channel values. An empty list throws here, and the exception
                // reaches the caller.
                if (channelist[0] <= LSADC_Channel.CC1_Voltage)
                    config.PortA_Channels.AddRange(lstChannels);
                else if (channelist[0] <= LSADC_Channel.DM)
                    config.Dp_Dm_Channels.AddRange(lstChannels);
                else
                    config.PortB_Channels.AddRange(lstChannels);

                ControllerHelper.C2Engine.objtesterComm.objTester.CableIrDropConfiguration(true, config, IrDropCableTypes.Ir_None, TestCable.Default, ControllerPort.PortA);
                ControllerHelper.C2Engine.objtesterComm.objTester.ConfigCClinePktStreaming_TimeStartStop(false, 1);
                ControllerHelper.C2Engine.objtesterComm.objTester.ConfigCClinePktStreamMsg_StartStop(false, 1);
                ControllerHelper.C2Engine.objtesterComm.objTester.EnableLSADCs(true, false, false, false);
                ControllerHelper.C2Engine.objtesterComm.objTester.CClinePktStreaming_TimerReset();

                ControllerHelper.C2Engine.objtesterComm.objTester.ConfigCClinePktStreaming_TimeStartStop(false, 1);
                ControllerHelper.C2Engine.objtesterComm.objTester.ConfigCClinePktStreamMsg_StartStop(false, 1);
                ControllerHelper.C2Engine.objtesterComm.objTester.EnableLSADCs(true, false, false, false);
                ControllerHelper.C2Engine.objtesterComm.objTester.CClinePktStreaming_TimerReset();

                ControllerHelper.C2Engine.objtesterComm.objTester.ResetDMAData(DMAList.C2HostCommandMessageTransfer);
                ControllerHelper.C2Engine.objtesterComm.objTester.ResetDMAData(DMAList.C2ModeMessageTransfer);
                ControllerHelper.C2Engine.objtesterComm.objTester.ResetDMAData(DMAList.LSADCMessageTransfer);
                ControllerHelper.C2Engine.objtesterComm.objTester.ResetDMAData(DMAList.MessageModeBroadCastTransfer);

                // All three ADC setups receive the same config; each reads its own group of
                // channels.
                ControllerHelper.C2Engine.objtesterComm.objTester.ConfigurePortA_LSADC0(config, LSADC_SPI_CLOCK.Spi_Clk_153_6M);
                ControllerHelper.C2Engine.objtesterComm.objTester.ConfigurePortB_LSADC1(config, LSADC_SPI_CLOCK.Spi_Clk_153_6M);
                ControllerHelper.C2Engine.objtesterComm.objTester.ConfigurePortA_LSADC2(config, LSADC_SPI_CLOCK.Spi_Clk_153_6M);
                SendCommand("0xFE, 0x81, 0x02, 0x1C, 0x02, 0x00, 0x00, 0xFF, 0xFF");
                // Every sub-sampling rate is set to 0 on this hardware path.
                ControllerHelper.C2Engine.objtesterComm.objTester.SetLsadcSubsamplingRate(0, 0, 0, 0, 0, 0, 0, 0);

                ControllerHelper.C2Engine.objtesterComm.objTester.EnableLSADCs(false, LSADC0En, LSADC1En, LSADC2En);
                ControllerHelper.C2Engine.objtesterComm.objTester.ConfigCClinePktStreaming_TimeStartStop(true, 1);
                ControllerHelper.C2Engine.objtesterComm.objTester.ConfigCClinePktStreamMsg_StartStop(true, 1);
            }
        }
        /// <summary>
        /// Parses a comma-separated string of hex bytes and writes it to PD_Controller.DEST_CONFIG
        /// at sub-address 0x00. Returns false on a parse error or a failed write.
        /// </summary>
        private bool SendCommand(string cmd) {
            bool result = false;
            try {
                // Each piece is trimmed and parsed in base 16, where Convert.ToByte accepts the
                // "0x" prefix, so "0xFE" gives 254.
                string[] data = cmd.Split(',');

                byte[] cmdData = new byte[data.Length];
                for (int i = 0; i < data.Length; i++)
                    cmdData[i] = Convert.ToByte(data[i].Trim(), 16);

                result = ControllerHelper.C2Engine.objtesterComm.objTester.WriteReg(PD_Controller.DEST_CONFIG, 0x00, cmdData, cmdData.Length, "");
                // The 500 ms pause after every write gives the tester time to apply the command
                // before the next call.
                System.Threading.Thread.Sleep(500);
            } catch (Exception ex) {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, System.Reflection.MethodBase.GetCurrentMethod().Name + ex.ToString());
            }
            return result;
        }

        /// <summary>
        /// Linear search that returns the first reading for the channel. It returns null when none
        /// matches, and also when the list is null, since that exception is caught.
        /// </summary>
        private LSADC_DataRead GetDataFromLst(List<LSADC_DataRead> mlLst, LSADC_Channel mChnl) {
            LSADC_DataRead rightafter = null;
            try {
                for (int i = 0; i < mlLst.Count; i++) {
                    if (mlLst[i].m_Channel == mChnl) {
                        rightafter = mlLst[i];
                        break;
                    }
                }
            } catch (Exception ex) {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, System.Reflection.MethodBase.GetCurrentMethod().Name + ex.ToString());
            }
            return rightafter;
        }
        /// <summary>
        /// Builds a ten-byte command holding the register address and the data, then writes it
        /// through the same I2C address as the raw write endpoint. It sleeps 100 ms afterwards, and
        /// only logs failures.
        /// </summary>
        private void WriteToFRAM(uint address, uint udata, int Noofbytes) {
            try {
                byte i2cPortAddress = 0xD5;
                // Bytes 4 and 5 hold the address high byte, then the low byte. For example, 0x969
                // becomes 0x09, 0x69.
                byte[] expWrBf = new byte[] { 0x6B, 0x01, 0x50, 0x06, (byte)((address >> 8) & 0xFF), (byte)(address & 0xFF), 0, 0, 0, 0 };
                // Gen2 uses a different value in byte 2; the rest of the layout is the same.
                if (FWAppObj.FWHost.ApplicationType == AppType.Gen2) {
                    expWrBf[2] = 0x56;
                }
                // For two bytes the data is written low byte first, then the pair is repeated. For
                // example, 30 (0x1E) fills bytes 6–9 with 1E 00 1E 00.
                if (Noofbytes == 2) {
                    expWrBf[3] = 0x04;
                    expWrBf[6] = (byte)(udata & 0xFF);
                    expWrBf[7] = (byte)((udata >> 8) & 0xFF);
                    expWrBf[8] = (byte)(udata & 0xFF);
                    expWrBf[9] = (byte)((udata >> 8) & 0xFF);
                }
                // For one byte the low byte goes in bytes 6 and 7, and bytes 8–9 stay 0. Any
                // Noofbytes other than 1 or 2 sends byte 3 unchanged with all-zero data.
                if (Noofbytes == 1) {
                    expWrBf[3] = 0x03;
                    expWrBf[6] = (byte)(udata & 0xFF);
                    expWrBf[7] = (byte)(udata & 0xFF);
                }
                ControllerHelper.C2Engine.objtesterComm.objTester.WriteReg(i2cPortAddress, 0x00, expWrBf, expWrBf.Length, "WriteToFRAM");
                System.Threading.Thread.Sleep(100);
            } catch (Exception ex) {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, System.Reflection.MethodBase.GetCurrentMethod().Name + ex.ToString());
            }
        }
        /// <summary>
        /// Works only on Gen2 hardware: it generates and reads TBT resistance data, then updates
        /// it. The reboot prompt appears only when the update reports success. Other hardware and a
        /// failed update give no message.
        /// </summary>
        [HttpPut("PutTBTSelfTest")]
        public void TBTSelfTest() {
            try {
                if (FWAppObj.FWHost.ApplicationType == AppType.Gen2)
                {
                    ControllerHelper.C2Engine.GenerateAndReadTBTResistanceData();
                    bool isUpdated = ControllerHelper.C2Engine.UpdateTBTResistance();

                    if (isUpdated)
                    {
                        FWAppObj.FWHost.ShowMessage("TBT Self Test is done. Please reboot the C2-EPR controller", "", "TBT Self Test",
                        MessageBoxButtons.OK, MessageBoxIcon.Information, MessageBoxDefaultButton.Button1);
                    }
                }
            } catch (Exception ex) {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, System.Reflection.MethodBase.GetCurrentMethod().Name + ex.ToString());
            }
        }

        /// <summary>
        /// The route bool and the body are passed directly to the VBUS eload simulation.
        /// </summary>
        [HttpPut("PutEnableDisableVbusEload/{selectedType}")]
        public void PutEnableDisableVbusEload(bool selectedType, [FromBody] EloadConfigModel eloadConfig)
        {
            FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Normal, System.Reflection.MethodBase.GetCurrentMethod().Name + " - Start", DebLogIdentifier.DyamicHtml);
            ControllerHelper.C2Controller.SimulateEloadVBUS(selectedType, eloadConfig);
            FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Normal, System.Reflection.MethodBase.GetCurrentMethod().Name + " - Stop", DebLogIdentifier.DyamicHtml);
        }

        /// <summary>
        /// Same pattern for the VCONN eload: the route bool switches it, and the body carries its
        /// settings.
        /// </summary>
        [HttpPut("PutEnableDisableVconnEload/{selectedType}")]
        public void PutEnableDisableVconnEload(bool selectedType, [FromBody] EloadConfigModel eloadConfig)
        {
            FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Normal, System.Reflection.MethodBase.GetCurrentMethod().Name + " - Start", DebLogIdentifier.DyamicHtml);
            ControllerHelper.C2Controller.SimulateEloadVconn(selectedType, eloadConfig);
            FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Normal, System.Reflection.MethodBase.GetCurrentMethod().Name + " - Stop", DebLogIdentifier.DyamicHtml);
        }

        /// <summary>
        /// Same pattern again, for the automatic eload mode.
        /// </summary>
        [HttpPut("PutEnableDisableAutoEload/{selectedType}")]
        public void PutEnableDisableAutoEload(bool selectedType, [FromBody] EloadConfigModel eloadConfig)
        {
            FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Normal, System.Reflection.MethodBase.GetCurrentMethod().Name + " - Start", DebLogIdentifier.DyamicHtml);
            ControllerHelper.C2Controller.SimulateAutoEload(selectedType, eloadConfig);
            FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Normal, System.Reflection.MethodBase.GetCurrentMethod().Name + " - Stop", DebLogIdentifier.DyamicHtml);
        }

        [HttpPut("PutGetCapabilities")]
        public void PutGetCapabilities()
        {
            FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Normal, System.Reflection.MethodBase.GetCurrentMethod().Name + " - Start", DebLogIdentifier.DyamicHtml);
            // Sends Discover_SVIDs on Port A through the C2PythonController path; any reply is
            // handled outside this controller.
            ControllerHelper.C2PythonController.SendControlMessage(MsgType.Discover_SVIDs, ControllerPort.PortA);
            FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Normal, System.Reflection.MethodBase.GetCurrentMethod().Name + " - Stop", DebLogIdentifier.DyamicHtml);
        }
        #endregion
    }
}
