/*
 * Exposes HTTP endpoints that read and store C2 configuration, start and stop a DP Aux capture,
 * send PD messages, simulate attach and detach, write and read raw controller register bytes, and
 * run two calibration routines. Configuration and send-message requests are saved in the shared
 * property bag and then applied to the tester through
 * ControllerHelper.C2Engine.objtesterComm.objTester. The static PD_Controller.CommPORT is switched
 * to choose which port later tester calls reach. Capture state lives in static fields and
 * ModuleHelper. The start action fixes the capture name and result object, the stop action
 * validates, reports and copies the trace, and GetCaptureFile streams the copy, so they must run
 * in that order. Many actions catch and log exceptions, so callers often see a default return
 * value rather than an HTTP error.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AppFrameWork;
using AppFrameWork.WebAppModels;
using AppFrameWork.WebAppModels.Thunderbolt;
using C2BrowserApp.Models;
using TestCaseHelper;
using System.Reflection;
using Microsoft.AspNetCore.Mvc;
using BeltaRex;
using C2BrowserApp.Helpers;
using USB_PDModule;
using System.IO;
using SelvaDex;
using System.Threading;
using System.Windows.Forms;
using C2BrowserApp.ControlLib;
using Microsoft.AspNetCore.Cors;

namespace C2BrowserApp.Controllers
{
    /// <summary>
    /// Routes resolve to api/ConfigControl/ followed by each action's path, and the MyPolicy CORS
    /// policy applies to every action. The controller keeps no per-request state of its own. It
    /// works through static members of ControllerHelper, ModuleHelper, PD_Controller and FWAppObj,
    /// so concurrent requests act on the same tester and the same capture.
    /// </summary>
    [Route("api/[controller]")]
    [ApiController]
    [EnableCors("MyPolicy")]
    public class ConfigControlController : ControllerBase
    {
        /// <summary>
        /// Taken from ControllerHelper rather than created here, so values stored by one request
        /// are visible to later requests. This matters because ASP.NET Core builds a new controller
        /// instance for each request.
        /// </summary>
        private readonly PropertyBag _propertyBag = ControllerHelper.PropertyBag;
        /// <summary>
        /// Static so the capture name chosen by PutConfigControllerStartCapture survives until
        /// GetConfigControllerStopCapture, which runs in a different controller instance. It is
        /// passed to Start_Service, Stop_Service and both DebugLogging calls, so all of them refer
        /// to the same capture.
        /// </summary>
        public static string strConfigCntrlCapName = "";
        /// <summary>
        /// Timestamp suffix of the current capture name. It is rewritten on every start, so a
        /// second start before a stop replaces the name the stop action will use.
        /// </summary>
        public static string strTimeStamp = "";
        /// <summary>
        /// This web API is used for getting the C2 Controller disable and enable the port modes.
        /// </summary>
        /// <returns></returns>
        [HttpGet("GetC2Configuration")]
        public C2ConfigurationModel GetC2Configuration()
        {
            FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Info, MethodBase.GetCurrentMethod().Name + " - Start", DebLogIdentifier.WebUI);
            // Returns whatever model was last stored under ConfigC2, for example by
            // PutC2Configuration; the cast requires that entry to hold a C2ConfigurationModel.
            C2ConfigurationModel cfg = (C2ConfigurationModel)_propertyBag.GetPropertyValue(PropertyItem.ConfigC2);
            FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Info, MethodBase.GetCurrentMethod().Name + " - Stop", DebLogIdentifier.WebUI);
            return cfg;
        }

        /// <summary>
        /// This web API is used for updating the C2 configuration.
        /// </summary>
        /// <param name="C2Config"></param>
        [HttpPut("PutC2Configuration")]
        public void PutC2Configuration([FromBody] C2ConfigurationModel C2Config)
        {
            FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Info, MethodBase.GetCurrentMethod().Name + " - Start", DebLogIdentifier.WebUI);
            // Stored before the hardware is configured, so the saved configuration is kept even if
            // configuring fails. ConfigureC2ModeOfOPeration logs its own exceptions, so this
            // action returns normally either way.
            _propertyBag.UpdateProperty(PropertyItem.ConfigC2, C2Config);
            ConfigureC2ModeOfOPeration(C2Config);
            FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Info, MethodBase.GetCurrentMethod().Name + " - Stop", DebLogIdentifier.WebUI);
        }

        /// <summary>
        /// This web API is used for starting the C2 capture.
        /// </summary>
        /// <param name="configChannels"></param>
        [HttpPut("PutConfigControllerStartCapture")]
        public void PutConfigControllerStartCapture(ConfigChannelsModel configChannels)
        {
            // Every step sits in one try block. An exception at any point is logged and the
            // request still completes without an error status. Steps already run stay in effect;
            // for example, HostState stays Running if the failure comes after it is set.
            try
            {
                ModuleHelper.DeleteAppSignalFile(true);
                ModuleHelper.BackUpFolder(true);

                // DateTime.Now.ToString() follows the current culture's format. Each '-', ':',
                // space and '/' in it is replaced with '_' so the result can sit inside a file
                // name; the exact layout still varies with culture.
                strTimeStamp = DateTime.Now.ToString().Replace('-', '_').Replace(':', '_').Replace(' ', '_').Replace('/', '_');
                // This name is shared by DebugLogging, Start_Service and the TestCaseDetails
                // created below, tying the log, the capture and the result object together.
                strConfigCntrlCapName = "C2_Sniffer_capture_" + strTimeStamp;

                // The tester's application status is queried before any capture state is reset.
                ControllerHelper.C2Engine.objtesterComm.objTester.GetApplicationStatus();

                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Info, MethodBase.GetCurrentMethod().Name + " - Start", DebLogIdentifier.WebUI);
                // Clears the test ID left from any earlier run before this capture starts.
                ControllerHelper.C2Engine.objtesterComm.m_testID = "";
                // A fresh result object replaces ModuleHelper.TestResultDPAux.
                // GetConfigControllerStopCapture later reads and updates this same object, so it
                // must exist before the stop action is called.
                ModuleHelper.TestResultDPAux = new TestCaseDetails(ComplianceTestEnum.DP_Aux_R, "DP Aux Read", TestGroup.DPAuxrd, new SupportedDevice(), strConfigCntrlCapName, false);
                // Set to Running here; it returns to Idle only in the finally block of the stop
                // action.
                FWAppObj.FWHost.HostState = HostState.Running;

                // HDRA communication changes the channel set below: VBUS, CC1 and CC2 are each
                // added together with their _C2DP counterpart.
                bool IscommHDRA = false;
                if (PD_Controller.CommPORT == CommunicationPORT.PORT_HDRA)
                {
                    IscommHDRA = true;
                }

                // Worked example: with VBUS and CC1 checked, a non-HDRA port gives [PORTA_VBUS,
                // PORTA_CC1], while HDRA gives [PORTA_VBUS, PORTA_VBUS_C2DP, PORTA_CC1,
                // PORTA_CC1_C2DP]. D+ and D- add one channel each in both cases. A null model
                // leaves the list empty and the sampling field untouched.
                List<LSADC_Channel> lstadcenabled = new List<LSADC_Channel>();
                if (configChannels != null)
                {
                    if (!IscommHDRA)
                    {
                        if (configChannels.ISCheckedVbus)
                        {
                            lstadcenabled.Add(LSADC_Channel.PORTA_VBUS);
                        }
                        if (configChannels.IsCheckedCc1)
                        {
                            lstadcenabled.Add(LSADC_Channel.PORTA_CC1);
                        }
                        if (configChannels.IsCheckedCc2)
                        {
                            lstadcenabled.Add(LSADC_Channel.PORTA_CC2);
                        }
                        if (configChannels.IsCheckedDPlus)
                        {
                            lstadcenabled.Add(LSADC_Channel.Dp);
                        }
                        if (configChannels.IsCheckedDMinus)
                        {
                            lstadcenabled.Add(LSADC_Channel.Dm);
                        }
                    } else
                    {
                        if (configChannels.ISCheckedVbus)
                        {
                            lstadcenabled.Add(LSADC_Channel.PORTA_VBUS);
                            lstadcenabled.Add(LSADC_Channel.PORTA_VBUS_C2DP);
                        }
                        if (configChannels.IsCheckedCc1)
                        {
                            lstadcenabled.Add(LSADC_Channel.PORTA_CC1);
                            lstadcenabled.Add(LSADC_Channel.PORTA_CC1_C2DP);
                        }
                        if (configChannels.IsCheckedCc2)
                        {
                            lstadcenabled.Add(LSADC_Channel.PORTA_CC2);
                            lstadcenabled.Add(LSADC_Channel.PORTA_CC2_C2DP);
                        }
                        if (configChannels.IsCheckedDPlus)
                        {
                            lstadcenabled.Add(LSADC_Channel.Dp);
                        }
                        if (configChannels.IsCheckedDMinus)
                        {
                            lstadcenabled.Add(LSADC_Channel.Dm);
                        }
                    }
                    // TryParse writes straight into the shared engine field. A string that is not
                    // an unsigned integer, or a null string, sets that field to 0 rather than
                    // keeping its previous value.
                    UInt32.TryParse(configChannels.samplingRatio, out ControllerHelper.C2Engine.objtesterComm.LSADC_FPGA_SUB_SAMPLE);
                }

                ModuleHelper.GRLplot.ShowPlot(null);

                // Logging is opened with true before Start_Service, so it covers the capture from
                // its first step. The stop action closes it with false after Stop_Service.
                ControllerHelper.C2Engine.objtesterComm.DebugLogging(strConfigCntrlCapName, true, "", ModuleHelper.TestResultDPAux);
                // Starts the capture with the channel list built above, passed through even when
                // empty, together with the HDRA flag computed earlier.
                ControllerHelper.C2Engine.objtesterComm.Start_Service(strConfigCntrlCapName, lstadcenabled, false, false, IscommHDRA);
                // Stamps the tester's assertion message list once the service has started;
                // GetTryCableFlip makes the same call.
                ControllerHelper.C2Engine.objtesterComm.objTester.InsertAssertionMessageListTimestamp();
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Info, MethodBase.GetCurrentMethod().Name + " - Stop", DebLogIdentifier.WebUI);
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, string.Format("{0} --> {1}", MethodBase.GetCurrentMethod().Name, ex), DebLogIdentifier.Script);
            }
        } 

        /// <summary>
        /// This web API is used for stopping the C2 capture. 
        /// </summary>
        /// <returns></returns>
        [HttpGet("GetConfigControllerStopCapture")]
        public string GetConfigControllerStopCapture()
        {
            // Stays empty unless every step up to the trace copy succeeds, so an empty string
            // tells the caller that no trace file was produced.
            string filePath = "";
            FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Info, MethodBase.GetCurrentMethod().Name + " - Start", DebLogIdentifier.WebUI);
            TestCaseDetails tmpRes = null;
            try
            {
                // Validation uses the message list decoded on port A's stream. Its result is held
                // in tmpRes and swapped into ModuleHelper.TestResultDPAux only in the finally
                // block. Until then, the report and trace steps below use the object created at
                // start.
                tmpRes = ModuleHelper.ValidateDPAUXCapture(ControllerHelper.C2Engine.objtesterComm.m_StrmSrv.m_objCClinestreamer_PortA.objpdDecode.m_TotalMessageList);

                // A new folder name with one-second resolution on each stop. File.Copy below does
                // not overwrite, so a destination that already holds DP_Aux.grltrace would throw
                // into the catch.
                string reportfolderpath = System.IO.Path.Combine(FWAppObj.FWHost.DirTempreport, "DP_Aux_" + DateTime.Now.ToString("yyyy_MM_dd-HH_mm_ss"));
                ControllerHelper.C2Engine.Generate_GetCaps_ConfigController_Report(1, ModuleHelper.TestResultDPAux, reportfolderpath, "DP_Aux_Read");
                // The report is generated before the service stops. The trace is copied only after
                // DebugLogging closes, so BRIVATRAPlotTraceLoc refers to the finished capture.
                ControllerHelper.C2Engine.objtesterComm.Stop_Service(strConfigCntrlCapName);
                // Updates the shared result object and ModuleHelper state once the service has
                // stopped.
                ModuleHelper.TestResultDPAux.IsSelected = true;
                ModuleHelper.Current_MOIFolder = "";

                ControllerHelper.C2Engine.objtesterComm.DebugLogging(strConfigCntrlCapName, false, "", ModuleHelper.TestResultDPAux);
                // Path.Combine with a single element returns it unchanged, so the path is just the
                // report folder, a backslash and DP_Aux.grltrace.
                filePath = Path.Combine(new string[] { reportfolderpath + "\\" + "DP_Aux.grltrace" });
                // Copies the trace named by the result object into the report folder.
                // configControllerDestPath is set only after the copy returns, so a failed copy
                // leaves the previous path in place for GetCaptureFile.
                System.IO.File.Copy(ModuleHelper.TestResultDPAux.BRIVATRAPlotTraceLoc, filePath);
                ModuleHelper.configControllerDestPath = filePath;
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Info, "GetConfigControllerStopCapture -> " + ex.ToString(), DebLogIdentifier.Script);
            }
            finally
            {
                // Runs even after an exception: when validation got that far, its result replaces
                // the shared result object.
                if(tmpRes != null)
                {
                    ModuleHelper.TestResultDPAux = tmpRes;
                }

                // A result still marked Running is shown as Pass; any other outcome set during
                // validation is left unchanged.
                if (ModuleHelper.TestResultDPAux.TestResultObject.TestResult == TestResult.Running)
                {
                    ModuleHelper.TestResultDPAux.TestResultObject.TestResult = TestResult.Pass; //Set this to show in UI.
                }
                
                // Always returns the host to Idle, ending the Running state set at start.
                FWAppObj.FWHost.HostState = HostState.Idle;
            }

            FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Info, MethodBase.GetCurrentMethod().Name + " - Stop", DebLogIdentifier.WebUI);
            return filePath;
        }

        /// <summary>
        /// This web API is used for downloading the C2 capture.
        /// </summary>
        /// <returns></returns>
        [HttpGet("GetCaptureFile")]
        public IActionResult GetCaptureFile()
        {
            try
            {
                // The path is set only by a stop action that reached the copy step; until then the
                // request gets a 400 with a message.
                if (!String.IsNullOrEmpty(ModuleHelper.configControllerDestPath))
                {
                    // FileMode.Open throws if the file has been removed, which leads to the catch
                    // and the same 400. The stream is handed to the File result, and the download
                    // name is the file's own name, DP_Aux.grltrace for files written by the stop
                    // action.
                    var memory = new FileStream(ModuleHelper.configControllerDestPath, FileMode.Open);
                    return File(memory, "application/octet-stream", Path.GetFileName(ModuleHelper.configControllerDestPath));
                }
                else
                {
                    return BadRequest("Please run custom case before downloading report");
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, string.Format("{0} - {1}", MethodBase.GetCurrentMethod().Name, ex), DebLogIdentifier.Script);
                return BadRequest("Please run custom case before downloading report");
            }
        }

        /// <summary>
        /// This web API is used for triggering the cable flip to the endpoint C2.
        /// </summary>
        [HttpGet("GetTryCableFlip")]
        public void GetTryCableFlip()
        {
            try
            {
                // This action itself only sets IsTesterCommEn and stamps the assertion message
                // list. Errors are logged and the request still completes normally.
                ControllerHelper.C2Engine.objtesterComm.objTester.IsTesterCommEn = true;
                ControllerHelper.C2Engine.objtesterComm.objTester.InsertAssertionMessageListTimestamp();
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Info,"GetTryCableFlip -> " + ex.ToString(), DebLogIdentifier.Script);
            }
        }

        /// <summary>
        /// This web API is used for simulation the attach and detach of the device.
        /// </summary>
        /// <param name="SelectedType"></param>
        [HttpPut("PutSimulateAttachDetach/{SelectedType}")]
        public void PutSimulateAttachDetach(bool SelectedType)
        {
            // The route segment is bound to a bool, so the URL ends in true or false; true sends
            // ATTACH and false sends DETACH. Nothing is caught here, so a tester exception
            // propagates to the framework.
            FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Info, MethodBase.GetCurrentMethod().Name + " - Start", DebLogIdentifier.WebUI);
            SimulateAttachDetach(SelectedType);
            FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Info, MethodBase.GetCurrentMethod().Name + " - Stop", DebLogIdentifier.WebUI);
        }

        /// <summary>
        /// This web API is used for getting the payload bytes to send the PD messages.
        /// </summary>
        /// <returns></returns>
        [HttpGet("GetConfigSendMessage")]
        public SendMessageModal GetConfigSendMessage()
        {
            FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Info, MethodBase.GetCurrentMethod().Name + " - Start", DebLogIdentifier.WebUI);
            // Returns the model last stored by PutConfigSendMessage; the cast expects a
            // SendMessageModal under that key.
            SendMessageModal cfg = (SendMessageModal)_propertyBag.GetPropertyValue(PropertyItem.SendMessage);
            FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Info, MethodBase.GetCurrentMethod().Name + " - Stop", DebLogIdentifier.WebUI);
            return cfg;
        }

        /// <summary>
        /// This web API is used for updating the payload bytes of the PD message.
        /// </summary>
        /// <param name="SendMessage"></param>
        [HttpPut("PutConfigSendMessage")]
        public void PutConfigSendMessage([FromBody] SendMessageModal SendMessage)
        {
            FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Info, MethodBase.GetCurrentMethod().Name + " - Start", DebLogIdentifier.WebUI);
            // Saved before sending. SendRuntimeMessage has no try block, so if sending throws, the
            // stored model remains and the exception propagates to the framework.
            _propertyBag.UpdateProperty(PropertyItem.SendMessage, SendMessage);            
            SendRuntimeMessage(SendMessage);
            FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Info, MethodBase.GetCurrentMethod().Name + " - Stop", DebLogIdentifier.WebUI);
        }

        /// <summary>
        /// This web API is used for updating some properties that are required while request the message to the end point C2.
        /// </summary>
        /// <param name="RequestMessage"></param>
        [HttpPut("PutConfigRequestMessage")]
        public void PutConfigRequestMessage([FromBody] RequestMessageModal RequestMessage)
        {
            FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Info, MethodBase.GetCurrentMethod().Name + " - Start", DebLogIdentifier.WebUI);
            // Only stores the model; this action sends nothing to the tester.
            _propertyBag.UpdateProperty(PropertyItem.RequestMessage, RequestMessage);

            FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Info, MethodBase.GetCurrentMethod().Name + " - Stop", DebLogIdentifier.WebUI);
        }

        /// <summary>
        /// Calibrates VCONN power on one port and CC line. Both ports are reset to DRP Type-C, the
        /// chosen port is connected to CC1 or CC2 and attached, then an e-load setting is stepped
        /// until measured power falls inside a narrow window. The accepted setting times 20 is
        /// written through WriteToFRAM to a fixed address. The outcome is shown only as a message,
        /// the method returns true in every case, and the finally block resets the e-loads and both
        /// ports even after an exception.
        /// </summary>
        [HttpPut("putTbtSelfCalibrationData")]
        public bool SetTBTSelfCalibration(TBTSelfCalibrationData selfCalibrationData)
        {
            bool isPortA = selfCalibrationData.IsPortA;
            bool iscc1 = selfCalibrationData.IsCC1;
            bool isCCEnabled = selfCalibrationData.IsCC1;
            // Becomes true only when a reading lands inside the power window and WriteToFRAM has
            // been called.
            bool isSucceed = false;
            // Set below from the port, CC line and application type: four decimal constants for
            // Gen2 and four hex constants otherwise.
            UInt32 fixedaddr = 0x0;

            try
            {
                ControllerHelper.C2Engine.objtesterComm.objTester.UpdateOffsetValueForTBTCalibration();
                // The same reset (cable emulation off, then DRP_TYPEC) is sent twice, first with
                // CommPORT at HDRA and then at C2, so both ports start from the same state.
                // CommPORT is left at C2, which is where the port A commands below go.
                PD_Controller.CommPORT = CommunicationPORT.PORT_HDRA;
                ControllerHelper.C2Engine.objtesterComm.objTester.Config_CableEmulation(false, false);
                ControllerHelper.C2Engine.objtesterComm.objTester.SetControllerConfiguration(ControllerConfigEnum.DRP_TYPEC);
                PD_Controller.CommPORT = CommunicationPORT.PORT_C2;
                ControllerHelper.C2Engine.objtesterComm.objTester.Config_CableEmulation(false, false);
                ControllerHelper.C2Engine.objtesterComm.objTester.SetControllerConfiguration(ControllerConfigEnum.DRP_TYPEC);
                

                // Port A keeps CommPORT at C2; port B switches it to HDRA before sending its
                // connection commands.
                if (isPortA)
                {
                    if (isCCEnabled)
                    {
                        // Example: port A on CC1 under Gen2 gives fixedaddr 2409, and the same
                        // choice under another application type gives 0x37A. Gen2 values are later
                        // written with two data bytes, others with one.
                        if (FWAppObj.FWHost.ApplicationType == AppType.Gen2)
                        {
                            fixedaddr = 2409;
                        }
                        else
                        {
                            fixedaddr = 0x37A;
                        }
                        ControllerHelper.C2Engine.objtesterComm.objTester.SetControllerConfiguration(ControllerConfigEnum.TYPEC_A_CONNECT_TO_CC1point5A);
                    }
                    else
                    {
                        if (FWAppObj.FWHost.ApplicationType == AppType.Gen2)
                        {
                            fixedaddr = 2411;
                        }
                        else
                        {
                            fixedaddr = 0x37C;
                        }
                        ControllerHelper.C2Engine.objtesterComm.objTester.SetControllerConfiguration(ControllerConfigEnum.TYPEC_A_CONNECT_TO_CC2point5A);
                    }

                }
                else
                {
                    PD_Controller.CommPORT = CommunicationPORT.PORT_HDRA;
                    if (isCCEnabled)
                    {
                        if (FWAppObj.FWHost.ApplicationType == AppType.Gen2)
                        {
                            fixedaddr = 2413;
                        }
                        else
                        {
                            fixedaddr = 0x37B;
                        }
                        ControllerHelper.C2Engine.objtesterComm.objTester.SetControllerConfiguration(ControllerConfigEnum.TYPEC_A_CONNECT_TO_CC1point5A);
                    }
                    else
                    {
                        if (FWAppObj.FWHost.ApplicationType == AppType.Gen2)
                        {
                            fixedaddr = 2415;
                        }
                        else
                        {
                            fixedaddr = 0x37D;
                        }
                        ControllerHelper.C2Engine.objtesterComm.objTester.SetControllerConfiguration(ControllerConfigEnum.TYPEC_A_CONNECT_TO_CC2point5A);
                    }
                }
                // ATTACH is sent after the CC connection is chosen, on whichever port CommPORT now
                // selects.
                ControllerHelper.C2Engine.objtesterComm.objTester.SetControllerConfiguration(ControllerConfigEnum.ATTACH);
                if (isPortA)
                {
                    // Defaults to the CC2 voltage and current channels and is replaced by the CC1
                    // pair when CC1 is selected. Only these two channels are read in each pass of
                    // the loop.
                    List<LSADC_Channel> lsadc0CC = new List<LSADC_Channel>() { LSADC_Channel.PORTA_CC2, LSADC_Channel.PORTA_CC2_CURRENT };

                    if (isCCEnabled)
                        lsadc0CC = new List<LSADC_Channel>() { LSADC_Channel.PORTA_CC1, LSADC_Channel.PORTA_CC1_CURRENT };
                    // Configures and enables the ADCs for just these channels, requesting ADC0 for
                    // port A, whereas port B requests ADC1. On Gen2, ReadADCData may switch on
                    // more ADCs from its channel mapping.
                    ReadADCData(lsadc0CC, true, false, false);

                    // The search starts at 1.4 and moves by 0.02 per pass for at most 20 passes,
                    // so the settings tried stay between 1.02 and 1.78. After a twentieth step,
                    // the value left for the closing e-load call can reach 1.0 or 1.8.
                    double voltvalue = 1.4;
                    double voltIncrement = 0.02;
                    double ccTotalPwr = 0;
                    UInt32 ccData = 0;
                    for (int iter = 0; iter < 20; iter++)
                    {
                        FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, String.Format("PortA: VCONN configured power: {0}", voltvalue), DebLogIdentifier.Script);
                        // Each pass applies the current setting, waits 300 ms before reading the
                        // ADCs and 100 ms after. One pass therefore takes at least 400 ms, and a
                        // full unsuccessful search at least 8 s.
                        ControllerHelper.C2Engine.objtesterComm.objTester.EloadConfiguration_PortA(true, 1, true, false, voltvalue, isCCEnabled);
                        System.Threading.Thread.Sleep(300);
                        List<LSADC_DataRead> lssadcRead = ControllerHelper.C2Engine.objtesterComm.objTester.ReadLSADCregisters(lsadc0CC);
                        System.Threading.Thread.Sleep(100);

                        LSADC_DataRead vdmVoltlsadc, cdmVoltlsadc;
                        if (!isCCEnabled)
                        {
                            vdmVoltlsadc = GetDataFromLst(lssadcRead, LSADC_Channel.PORTA_CC2);
                            cdmVoltlsadc = GetDataFromLst(lssadcRead, LSADC_Channel.PORTA_CC2_CURRENT);
                        }
                        else
                        {
                            vdmVoltlsadc = GetDataFromLst(lssadcRead, LSADC_Channel.PORTA_CC1);
                            cdmVoltlsadc = GetDataFromLst(lssadcRead, LSADC_Channel.PORTA_CC1_CURRENT);
                        }
                        // Power is (voltage + voltage offset) × (current + current offset), using
                        // the tester's port A offsets. Example: 1.2 V and 1.25 A after offsets
                        // give 1.5, inside the window. If GetDataFromLst finds no entry for a
                        // channel it returns null, and this line then throws into the catch below.
                        ccTotalPwr = (vdmVoltlsadc.dValue + ControllerHelper.C2Engine.objtesterComm.objTester.CC2Volt_PortA) * (cdmVoltlsadc.dValue + ControllerHelper.C2Engine.objtesterComm.objTester.CC2Crnt_PortA);
                        FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, String.Format("Measured VCONN Power: {0}", ccTotalPwr), DebLogIdentifier.Script);
                        FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, String.Format("Voltage ADC:{0}, Voltage Value:{1}, Offset vale:{2}", vdmVoltlsadc.uiRawVal, vdmVoltlsadc.dValue, ControllerHelper.C2Engine.objtesterComm.objTester.CC2Volt_PortA), DebLogIdentifier.Script);
                        FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, String.Format("Current ADC:{0}, Current Value:{1}, Offset vale:{2}", cdmVoltlsadc.uiRawVal, cdmVoltlsadc.dValue, ControllerHelper.C2Engine.objtesterComm.objTester.CC2Crnt_PortA), DebLogIdentifier.Script);

                        // Accepted only strictly between 1.47 and 1.52; otherwise the setting
                        // moves toward the window. A reading of exactly 1.47 or 1.52 matches
                        // neither adjustment branch, so the same setting is tried again on the
                        // next pass.
                        if (ccTotalPwr > 1.47 && ccTotalPwr < 1.52)
                        {
                            // The cast truncates toward zero: a setting of 1.46 gives 29.2, stored
                            // as 29. Gen2 writes this value as two bytes, other application types
                            // as one.
                            ccData = (uint)(voltvalue * 20);
                            if (FWAppObj.FWHost.ApplicationType == AppType.Gen2)
                            {
                                WriteToFRAM(fixedaddr, ccData, 2);   
                            }
                            else
                            {
                                WriteToFRAM(fixedaddr, ccData, 1);
                            }
                                
                            isSucceed = true;
                            break;
                        }
                        else
                        {
                            if (ccTotalPwr < 1.47)
                                voltvalue += voltIncrement;
                            else if (ccTotalPwr > 1.52)
                                voltvalue -= voltIncrement;
                        }
                    }
                    // Applies the last setting again with the second argument 0 instead of 1. On
                    // success this is the accepted value; otherwise it is the value after the
                    // twentieth step.
                    FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, String.Format("PortA-Final VCONN Power: {0}", voltvalue), DebLogIdentifier.Script);
                    ControllerHelper.C2Engine.objtesterComm.objTester.EloadConfiguration_PortA(true, 0, true, false, voltvalue, isCCEnabled);
                }
                else
                {
                    // Port B reads a C2DP voltage channel paired with a port B current channel.
                    // The CC2 pair is the default, and iscc1 switches to the CC1 pair.
                    List<LSADC_Channel> lsadc0CC = new List<LSADC_Channel>() { LSADC_Channel.PORTA_CC2_C2DP, LSADC_Channel.PORTB_CC2_CURRENT };

                    if (iscc1)
                        lsadc0CC = new List<LSADC_Channel>() { LSADC_Channel.PORTA_CC1_C2DP, LSADC_Channel.PORTB_CC1_CURRENT };

                    // Same setup as port A but with ADC1 requested instead of ADC0.
                    ReadADCData(lsadc0CC, false, true, false);

                    double voltvalue = 1.4;
                    double voltIncrement = 0.02;
                    UInt32 ccData = 0;
                    double ccTotalPwr = 0;
                    for (int iter = 0; iter < 20; iter++)
                    {
                        FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, String.Format("PortB: VCONN configured power: {0}", voltvalue), DebLogIdentifier.Script);
                        ControllerHelper.C2Engine.objtesterComm.objTester.EloadConfiguration_PortB(true, 1, true, false, voltvalue, isCCEnabled);
                        System.Threading.Thread.Sleep(300);
                        List<LSADC_DataRead> lssadcRead = ControllerHelper.C2Engine.objtesterComm.objTester.ReadLSADCregisters(lsadc0CC);
                        System.Threading.Thread.Sleep(100);

                        LSADC_DataRead vdmVoltlsadc, cdmVoltlsadc;
                        if (!isCCEnabled)
                        {
                            vdmVoltlsadc = GetDataFromLst(lssadcRead, LSADC_Channel.PORTA_CC2_C2DP);
                            cdmVoltlsadc = GetDataFromLst(lssadcRead, LSADC_Channel.PORTB_CC2_CURRENT);
                        }
                        else
                        {
                            vdmVoltlsadc = GetDataFromLst(lssadcRead, LSADC_Channel.PORTA_CC1_C2DP);
                            cdmVoltlsadc = GetDataFromLst(lssadcRead, LSADC_Channel.PORTB_CC1_CURRENT);
                        }
                        // Same power formula as port A, using the tester's port B offsets.
                        ccTotalPwr = (vdmVoltlsadc.dValue + ControllerHelper.C2Engine.objtesterComm.objTester.CC2Volt_PortB) * (cdmVoltlsadc.dValue + ControllerHelper.C2Engine.objtesterComm.objTester.CC2Crnt_PortB);
                        FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, String.Format("Measured VCONN Power: {0}", ccTotalPwr), DebLogIdentifier.Script);
                        FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, String.Format("Voltage ADC:{0}, Voltage Value:{1}, Offset vale:{2}", vdmVoltlsadc.uiRawVal, vdmVoltlsadc.dValue, ControllerHelper.C2Engine.objtesterComm.objTester.CC2Volt_PortB), DebLogIdentifier.Script);
                        FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, String.Format("Current ADC:{0}, Current Value:{1}, Offset vale:{2}", cdmVoltlsadc.uiRawVal, cdmVoltlsadc.dValue, ControllerHelper.C2Engine.objtesterComm.objTester.CC2Crnt_PortB), DebLogIdentifier.Script);

                        // Port B's window starts at 1.48 rather than port A's 1.47. The upper
                        // bound and the step are the same, and a reading exactly on a boundary
                        // again leaves the setting unchanged.
                        if (ccTotalPwr > 1.48 && ccTotalPwr < 1.52)
                        {
                            ccData = (uint)(voltvalue * 20);
                            if (FWAppObj.FWHost.ApplicationType == AppType.Gen2)
                            {
                                WriteToFRAM(fixedaddr, ccData, 2);
                            }
                            else
                            {
                                WriteToFRAM(fixedaddr, ccData, 1);
                            }
                            isSucceed = true;
                            break;
                        }
                        else
                        {
                            if (ccTotalPwr < 1.48)
                                voltvalue += voltIncrement;
                            else if (ccTotalPwr > 1.52)
                                voltvalue -= voltIncrement;
                        }
                    }
                    FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, String.Format("PortB-Final VCONN Power: {0}", voltvalue), DebLogIdentifier.Script);
                    ControllerHelper.C2Engine.objtesterComm.objTester.EloadConfiguration_PortB(true, 0, true, false, voltvalue, isCCEnabled);
                }
                // The outcome reaches the user only through this message; the return value below
                // does not reflect it.
                if (isSucceed)
                {
                    FWAppObj.FWHost.ShowMessage("TBT self-calibration done succesfully");
                }
                else
                {
                    FWAppObj.FWHost.ShowMessage("TBT self-calibration failed");
                }
                
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, MethodBase.GetCurrentMethod().Name + ex, DebLogIdentifier.Script);
            }
            finally
            {
                // Cleanup runs after success, failure or exception. Gen2 turns off the e-load on
                // C2 and then on HDRA by switching CommPORT. Other application types disable both
                // port e-loads directly, using isCCEnabled and iscc1 for the CC arguments.
                if(FWAppObj.FWHost.ApplicationType==AppType.Gen2)
                {
                    PD_Controller.CommPORT = CommunicationPORT.PORT_C2;
                    ControllerHelper.C2Engine.objtesterComm.objTester.ConfigEload(false);
                    PD_Controller.CommPORT = CommunicationPORT.PORT_HDRA;
                    ControllerHelper.C2Engine.objtesterComm.objTester.ConfigEload(false);
                }
                else
                {
                    ControllerHelper.C2Engine.objtesterComm.objTester.EloadConfiguration_PortA(false, 0, false, false, 0, isCCEnabled);
                    ControllerHelper.C2Engine.objtesterComm.objTester.EloadConfiguration_PortB(false, 0, false, false, 0, iscc1);

                }
                // The first reset goes to whatever port CommPORT holds at this point: HDRA after
                // Gen2 cleanup, otherwise the port last selected in the try block. The second
                // reset always goes to C2, so CommPORT is left at PORT_C2 when the method returns.
                ControllerHelper.C2Engine.objtesterComm.objTester.Config_CableEmulation(false, false);
                ControllerHelper.C2Engine.objtesterComm.objTester.SetControllerConfiguration(ControllerConfigEnum.DRP_TYPEC);
                PD_Controller.CommPORT = CommunicationPORT.PORT_C2;
                ControllerHelper.C2Engine.objtesterComm.objTester.Config_CableEmulation(false, false);
                ControllerHelper.C2Engine.objtesterComm.objTester.SetControllerConfiguration(ControllerConfigEnum.DRP_TYPEC);

            }
            return true;
        }

        /// <summary>
        /// This web API is used for writing raw bytes to the controller register.
        /// </summary>
        /// <param name="lsStrData"></param>
        /// <returns></returns>
        [HttpPut("PutConfigWriteRegData")]
        public string WriteDataToController([FromBody] List<string> lsStrData)
        {
            // Returns "Write Fail" unless the register write reports success. A null or empty list
            // writes nothing, and a string that is not hex throws into the catch, which also
            // yields "Write Fail".
            bool isWritten = false;
            string strResult = "Write Fail";
            string strBytes = "";
            try
            {
                // Same register and label that WriteToFRAM uses for its frames.
                byte regAddress = 0xD5;
                if (lsStrData != null && lsStrData.Count > 0)
                {
                    byte[] writeData = new byte[lsStrData.Count];
                    for (int index = 0; index < lsStrData.Count; index++)
                    {
                        // Each entry has "0x" removed and is parsed as base 16. Example: ["0x6B",
                        // "01"] gives bytes 0x6B, 0x01 and the echo text " 0x6B 01". A value above
                        // FF throws OverflowException, which is caught below.
                        writeData[index] = Convert.ToByte(lsStrData[index].Replace("0x", "").Trim(), 16);
                        strBytes = strBytes + " " + lsStrData[index];
                    }
                    // All bytes go out in one WriteReg call whose length equals the list count.
                    isWritten = ControllerHelper.C2Engine.objtesterComm.objTester.WriteReg(regAddress, 0, writeData, writeData.Length, "WriteToFRAM");
                    if (isWritten)
                    {
                        strResult = "Write Sucess - " + strBytes + " ";
                    }
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, string.Format("{0} - {1}", MethodBase.GetCurrentMethod().Name, ex), DebLogIdentifier.Script);
            }
            return strResult;
        }

        /// <summary>
        /// This web API is used for reading the controller register.
        /// </summary>
        /// <param name="lsStrData"></param>
        /// <returns></returns>
        [HttpPut("PutConfigReadRegData")]
        public string ReadDataToController([FromBody] List<string> lsStrData)
        {
            bool isRead = false;
            string strResult = "Read Fail";
            try
            {
                // The request strings are parsed into the buffer passed by ref to ReadReg. The
                // returned text echoes the request strings, not the buffer's contents after the
                // read.
                if (lsStrData != null && lsStrData.Count > 0)
                {
                    byte[] readData = new byte[lsStrData.Count];
                    string strBytes = "";
                    for (int index = 0; index < lsStrData.Count; index++)
                    {
                        readData[index] = Convert.ToByte(lsStrData[index].Replace("0x", "").Trim(), 16);
                        strBytes = strBytes + " " + lsStrData[index];
                    }
                    isRead = ControllerHelper.C2Engine.objtesterComm.objTester.ReadReg(ref readData, "ReadFromFRAM", false);
                    // Waits 100 ms after the read whether or not it succeeded.
                    System.Threading.Thread.Sleep(100);
                    if (isRead)
                    {
                        strResult = "Read Sucess - " + strBytes + " ";
                    }
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, string.Format("{0} - {1}", MethodBase.GetCurrentMethod().Name, ex), DebLogIdentifier.Script);
            }
            return strResult;
        }

        /// <summary>
        /// Applies the CTS-mode part of a configuration: aux mode off, controller role, end-marker
        /// choice from CableType, and message revision from PDSpecType. Each setting is one tester
        /// call; an exception stops the remaining calls and is logged.
        /// </summary>
        private void CTSModeCfg(C2ConfigurationModel cfg)
        {
            try
            {
                ControllerHelper.C2Engine.objtesterComm.objTester.SetAuxMode(false, false, false, false, false);
                // ControllerMode maps 0 to DRP_DFP, 1 to DRP_UFP, 2 to DFP and 3 to UFP. Any other
                // value keeps the enum's zero value, which is still passed to
                // SetControllerConfiguration.
                ControllerConfigEnum cntrlcfg = 0;
                if (cfg.ControllerMode == 0)
                    cntrlcfg = ControllerConfigEnum.DRP_DFP;
                else if (cfg.ControllerMode == 1)
                    cntrlcfg = ControllerConfigEnum.DRP_UFP;
                else if (cfg.ControllerMode == 2)
                    cntrlcfg = ControllerConfigEnum.DFP;
                else if (cfg.ControllerMode == 3)
                    cntrlcfg = ControllerConfigEnum.UFP;

                ControllerHelper.C2Engine.objtesterComm.objTester.SetControllerConfiguration(cntrlcfg);
                // CableType 0 includes the end marker; every other value excludes it.
                if (cfg.CableType == 0)
                    ControllerHelper.C2Engine.objtesterComm.objTester.SetControllerConfiguration(ControllerConfigEnum.END_MARKER_INCLUDED);
                else
                    ControllerHelper.C2Engine.objtesterComm.objTester.SetControllerConfiguration(ControllerConfigEnum.END_MARKER_EXCLUDED);
                // PDSpecType 0 sets revision number 1 and 1 sets 2; other values send no revision
                // change.
                if (cfg.PDSpecType == 0)
                    ControllerHelper.C2Engine.objtesterComm.objTester.SetTesterMsgRevNum(1);
                else if (cfg.PDSpecType == 1)
                    ControllerHelper.C2Engine.objtesterComm.objTester.SetTesterMsgRevNum(2);
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Info, MethodBase.GetCurrentMethod().Name + " - " + ex.ToString(), DebLogIdentifier.WebUI);
            }

        }

        /// <summary>
        /// Selects the port, then sends the Rp level and cable emulation on it. PortType 1 picks
        /// HDRA and any other value keeps C2. Values outside the mapped ranges send nothing for
        /// that setting.
        /// </summary>
        private void CommonConfiguration(C2ConfigurationModel cfg)
        {
            PD_Controller.CommPORT = CommunicationPORT.PORT_C2;
            if (cfg.PortType == 1)
                PD_Controller.CommPORT = CommunicationPORT.PORT_HDRA;

            // Unknown marks "no mapped value", so only mapped RpLevel values 0 to 2 produce a
            // tester call.
            ControllerConfigEnum rplevel = ControllerConfigEnum.Unknown;
            if (cfg.RpLevel == 0)
                rplevel = ControllerConfigEnum.ESTABLISH_RP_USBC_CURRENT;
            else if (cfg.RpLevel == 1)
                rplevel = ControllerConfigEnum.ESTABLISH_RP_USBC_CURRENT_SECOND_LEVEL;
            else if (cfg.RpLevel == 2)
                rplevel = ControllerConfigEnum.ESTABLISH_RP_USBC_CURRENT_THIRD_LEVEL;

            if(rplevel != ControllerConfigEnum.Unknown)
                ControllerHelper.C2Engine.objtesterComm.objTester.SetControllerConfiguration(rplevel);

            
            // The same variable is reused for the cable emulation choice, so it is reset here.
            // Without the reset, an unmapped CableEmulation value would send the Rp setting a
            // second time.
            rplevel = ControllerConfigEnum.Unknown;
           
            // Values 0 to 2 choose a connection setting that is sent below. Value 3 turns cable
            // emulation off directly and leaves the variable Unknown, so nothing more is sent.
            if (cfg.CableEmulation == 0)
                rplevel = ControllerConfigEnum.TYPEC_A_CONNECT_TO_CC1point5A;
            else if (cfg.CableEmulation == 1)
                rplevel = ControllerConfigEnum.TYPEC_A_CONNECT_TO_CC2point5A;
            else if (cfg.CableEmulation == 2)
                rplevel = ControllerConfigEnum.TYPEC_B_CONNECT_TO_RP_BY_RD;
            else if (cfg.CableEmulation == 3)
                ControllerHelper.C2Engine.objtesterComm.objTester.Config_CableEmulation(false, false);

            if (rplevel != ControllerConfigEnum.Unknown)
                ControllerHelper.C2Engine.objtesterComm.objTester.SetControllerConfiguration(rplevel);
        }

        /// <summary>
        /// Runs CommonConfiguration first, so CommPORT, Rp level and cable emulation are set before
        /// the mode-specific calls go out. AppMode 0 adds the CTS settings, 1 adds the DP Aux
        /// settings, and any other value stops after the common part. Exceptions are logged, not
        /// rethrown.
        /// </summary>
        public void ConfigureC2ModeOfOPeration(C2ConfigurationModel cfg)
        {
            try
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Info, MethodBase.GetCurrentMethod().Name + " - Start", DebLogIdentifier.WebUI);
                CommonConfiguration(cfg);
                if (cfg.AppMode == 0)
                    CTSModeCfg(cfg);
                else if (cfg.AppMode == 1)
                    DPAuxModeCfg(cfg);

                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Info, MethodBase.GetCurrentMethod().Name + " - Stop", DebLogIdentifier.WebUI);
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Info,MethodBase.GetCurrentMethod().Name + " - " + ex.ToString(), DebLogIdentifier.WebUI);
            }
        }

        /// <summary>
        /// Sends ATTACH or DETACH on the port currently selected by PD_Controller.CommPORT;
        /// exceptions are not caught here.
        /// </summary>
        public void SimulateAttachDetach(bool isAtt)
        {
            if (isAtt)
                ControllerHelper.C2Engine.objtesterComm.objTester.SetControllerConfiguration(ControllerConfigEnum.ATTACH);
            else
                ControllerHelper.C2Engine.objtesterComm.objTester.SetControllerConfiguration(ControllerConfigEnum.DETACH);
        }

        /// <summary>
        /// Maps the model's numeric fields onto tester enums and sends one command. SOPType 1 gives
        /// SOP_PRIME, 2 gives SOP_DOUBLE_PRIME, and anything else gives plain SOP.
        /// </summary>
        public void SendRuntimeMessage(SendMessageModal msgCfg)
        {
            SOP_TYPE sopType = SOP_TYPE.SOP;
            if (msgCfg.SOPType == 1)
                sopType = SOP_TYPE.SOP_PRIME;
            if (msgCfg.SOPType == 2)
                sopType = SOP_TYPE.SOP_DOUBLE_PRIME;

            MsgType msgType = MsgType.GET_SOURCE_CAP;
            bool isVdm = false;
            VDM_CMD vdmCmd = VDM_CMD.DISCOVER_IDENTITY;
            // MessageType 0 to 4 are VDM commands sent as MsgType.VDM with isVdm true, and 5 to 19
            // are plain messages. Example: 3 gives VDM with ENTER_MODE, and 7 gives PR_SWAP with
            // isVdm false. Values outside 0 to 19 fall back to GET_SOURCE_CAP, the same as 11.
            if (msgCfg.MessageType >= 0 && msgCfg.MessageType <= 4)
            {
                isVdm = true;
                msgType = MsgType.VDM;
                if (msgCfg.MessageType == 0)
                    vdmCmd = VDM_CMD.DISCOVER_IDENTITY;
                else if (msgCfg.MessageType == 1)
                    vdmCmd = VDM_CMD.DISCOVER_SVID;
                else if (msgCfg.MessageType == 2)
                    vdmCmd = VDM_CMD.DISCOVER_MODES;
                else if (msgCfg.MessageType == 3)
                    vdmCmd = VDM_CMD.ENTER_MODE;
                else if (msgCfg.MessageType == 4)
                    vdmCmd = VDM_CMD.EXIT_MODE;
            }
            else
            {
                if (msgCfg.MessageType == 5)
                    msgType = MsgType.GET_SINK_CAP;
                else if (msgCfg.MessageType == 6)
                    msgType = MsgType.DR_SWAP;
                else if (msgCfg.MessageType == 7)
                    msgType = MsgType.PR_SWAP;
                else if (msgCfg.MessageType == 8)
                    msgType = MsgType.GET_STATUS;
                else if (msgCfg.MessageType == 9)
                    msgType = MsgType.FR_SWAP;
                else if (msgCfg.MessageType == 10)
                    msgType = MsgType.WAIT;
                else if (msgCfg.MessageType == 11)
                    msgType = MsgType.GET_SOURCE_CAP;
                else if (msgCfg.MessageType == 12)
                    msgType = MsgType.PS_RDY;
                else if (msgCfg.MessageType == 13)
                    msgType = MsgType.VCONN_SWAP;
                else if (msgCfg.MessageType == 14)
                    msgType = MsgType.REJECT;
                else if (msgCfg.MessageType == 15)
                    msgType = MsgType.GET_PPS_STATUS;
                else if (msgCfg.MessageType == 16)
                    msgType = MsgType.GET_COUNTRY_CODES;
                else if (msgCfg.MessageType == 17)
                    msgType = MsgType.GET_SINK_CAP_EXTENDED;
                else if (msgCfg.MessageType == 18)
                    msgType = MsgType.GET_REVISION;
                else if (msgCfg.MessageType == 19)
                    msgType = MsgType.GET_BATTERY_STATUS;
            }
            // SVID and the VDM command are passed in every case, alongside the isVdm flag.
            ControllerHelper.C2Engine.objtesterComm.objTester.SendCommands(msgCfg.SVID, (int)sopType, (int)msgType, (int)vdmCmd, isVdm);
        }

        /// <summary>
        /// Turns cable emulation off, then sets aux mode with the fourth flag true.
        /// FixtureSelection 0 passes true as the last flag; any other value passes false.
        /// </summary>
        private void DPAuxModeCfg(C2ConfigurationModel cfg)
        {
            try
            {
                ControllerHelper.C2Engine.objtesterComm.objTester.Config_CableEmulation(false, false);
                bool isFixtureSelected = false;
                if (cfg.FixtureSelection == 0)
                    isFixtureSelected = true;
                ControllerHelper.C2Engine.objtesterComm.objTester.SetAuxMode(false, false, false, true, isFixtureSelected);
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Info, MethodBase.GetCurrentMethod().Name + " - " + ex.ToString(), DebLogIdentifier.WebUI);
            }
        }

        /// <summary>
        /// Reconfigures LSADC capture for the given channels and restarts streaming. Both paths run
        /// the same sequence: stop streaming, disable and reset, clear DMA 0 to 3, configure the
        /// ADCs, send a fixed byte sequence through SendCommand, set sample rates, enable the
        /// chosen ADCs, and restart streaming. The three bool arguments choose which ADCs are
        /// enabled at the end.
        /// </summary>
        public void ReadADCData(List<LSADC_Channel> channelist, bool LSADC0En, bool LSADC1En, bool LSADC2En)
        {
            var tester = ControllerHelper.C2Engine.objtesterComm.objTester;
            if (FWAppObj.FWHost.ApplicationType == AppType.Gen2)
            {
                // Gen2 uses a sample rate of 100 for all three ADC groups.
                int sampleRate = 100;
                LSADC_Configuration lsadcConfig = new LSADC_Configuration();
                lsadcConfig.AddChannelConfiguration(channelist);
                LSADC_Configuration gen2Config = new LSADC_Configuration();
                // The generic channel list is converted to Gen2 channels. The resulting per-ADC
                // lists are appended onto lsadcConfig, so the IR-drop configuration and
                // sub-sampler calls below see them.
                List<C2Gen2_LSADC_Channel> gen2Channels = FWAppObj.FWHost.RTDataManager.Convert_LSADC_Channels_To_C2Gen2_LSADC_Channels(lsadcConfig);
                gen2Config.AddGen2ChannelConfiguration(gen2Channels.ToArray());
                lsadcConfig.Gen2_ADC0_Channels.AddRange(gen2Config.Gen2_ADC0_Channels);
                lsadcConfig.Gen2_ADC1_Channels.AddRange(gen2Config.Gen2_ADC1_Channels);
                lsadcConfig.Gen2_ADC2_Channels.AddRange(gen2Config.Gen2_ADC2_Channels);
                // Any ADC group that received a channel is switched on even if the caller passed
                // false. A caller's true is never turned off here.
                if (lsadcConfig.Gen2_ADC0_Channels.Count > 0)
                    LSADC0En = true;
                if (lsadcConfig.Gen2_ADC1_Channels.Count > 0)
                    LSADC1En = true;
                if (lsadcConfig.Gen2_ADC2_Channels.Count > 0)
                    LSADC2En = true;

                tester.CableIrDropConfiguration(true, lsadcConfig, IrDropCableTypes.None, TestCable.None, ControllerPort.PortA);
                // The stop, enable and timer-reset sequence is issued twice before the DMA buffers
                // are reset.
                tester.ConfigCClinePktStreaming_TimeStartStop(false, 1);
                tester.ConfigCClinePktStreamMsg_StartStop(false, 1);
                tester.EnableLSADCs(true, false, false, false);
                tester.CClinePktStreaming_TimerReset();
                tester.ConfigCClinePktStreaming_TimeStartStop(false, 1);
                tester.ConfigCClinePktStreamMsg_StartStop(false, 1);
                tester.EnableLSADCs(true, false, false, false);
                tester.CClinePktStreaming_TimerReset();
                tester.ResetDMAData(DMAList.DMA_0);
                tester.ResetDMAData(DMAList.DMA_1);
                tester.ResetDMAData(DMAList.DMA_2);
                tester.ResetDMAData(DMAList.DMA_3);

                var testerGen2 = ControllerHelper.C2Engine.objtesterComm.objTesterGen2;
                List<C2Gen2_LSADC_Channel> allGen2Channels = gen2Config.GetAllGen2Channels();
                // Each of the three Gen2 ADCs is configured with its own subset, picked from the
                // same full channel list.
                testerGen2.ConfigureLSADC(FWAppObj.FWHost.RTDataManager.Get_C2Gen2_LSADC0_Channels(allGen2Channels), LSADC_SPI_CLOCK.CLK_1, 0);
                testerGen2.ConfigureLSADC(FWAppObj.FWHost.RTDataManager.Get_C2Gen2_LSADC1_Channels(allGen2Channels), LSADC_SPI_CLOCK.CLK_1, 1);
                testerGen2.ConfigureLSADC(FWAppObj.FWHost.RTDataManager.Get_C2Gen2_LSADC2_Channels(allGen2Channels), LSADC_SPI_CLOCK.CLK_1, 2);
                SendCommand("0xFE, 0x81, 0x02, 0x1C, 0x02, 0x00, 0x00, 0xFF, 0xFF");
                testerGen2.ConfigureSampleRate(0, sampleRate);
                testerGen2.ConfigureSampleRate(1, sampleRate);
                testerGen2.ConfigureSampleRate(2, sampleRate);
                testerGen2.EnableSubSamplerForLSADCs(lsadcConfig.GetAllGen2Channels());
                // Enables the selected ADCs, then restarts streaming with the time and message
                // start calls that mirror the stop calls above.
                tester.EnableLSADCs(false, LSADC0En, LSADC1En, LSADC2En);
                tester.ConfigCClinePktStreaming_TimeStartStop(true, 1);
                tester.ConfigCClinePktStreamMsg_StartStop(true, 1);
            }
            else
            {
                List<LSADC_Channel> channels = new List<LSADC_Channel>();
                channels.AddRange(channelist);
                LSADC_Configuration lsadcConfig = new LSADC_Configuration();
                // Non-Gen2 puts the whole list into one group, chosen only by the first channel's
                // enum order. Channels up to PORTA_CC1 go into PortA_Channels, up to Dm into
                // Dp_Dm_Channels, and anything later into PortB_Channels. An empty list throws
                // here, before any tester call.
                if (channelist[0] <= LSADC_Channel.PORTA_CC1)
                    lsadcConfig.PortA_Channels.AddRange(channels);
                else if (channelist[0] <= LSADC_Channel.Dm)
                    lsadcConfig.Dp_Dm_Channels.AddRange(channels);
                else
                    lsadcConfig.PortB_Channels.AddRange(channels);

                tester.CableIrDropConfiguration(true, lsadcConfig, IrDropCableTypes.None, TestCable.None, ControllerPort.PortA);
                tester.ConfigCClinePktStreaming_TimeStartStop(false, 1);
                tester.ConfigCClinePktStreamMsg_StartStop(false, 1);
                tester.EnableLSADCs(true, false, false, false);
                tester.CClinePktStreaming_TimerReset();
                tester.ConfigCClinePktStreaming_TimeStartStop(false, 1);
                tester.ConfigCClinePktStreamMsg_StartStop(false, 1);
                tester.EnableLSADCs(true, false, false, false);
                tester.CClinePktStreaming_TimerReset();
                tester.ResetDMAData(DMAList.DMA_0);
                tester.ResetDMAData(DMAList.DMA_1);
                tester.ResetDMAData(DMAList.DMA_2);
                tester.ResetDMAData(DMAList.DMA_3);
                // All three ADC configuration calls receive the same lsadcConfig.
                tester.ConfigurePortA_LSADC0(lsadcConfig, LSADC_SPI_CLOCK.CLK_1);
                tester.ConfigurePortB_LSADC1(lsadcConfig, LSADC_SPI_CLOCK.CLK_1);
                tester.ConfigurePortA_LSADC2(lsadcConfig, LSADC_SPI_CLOCK.CLK_1);
                SendCommand("0xFE, 0x81, 0x02, 0x1C, 0x02, 0x00, 0x00, 0xFF, 0xFF");
                // Subsampling rates are all set to 0 on this path, whereas Gen2 uses
                // ConfigureSampleRate.
                tester.SetLsadcSubsamplingRate(0, 0, 0, 0, 0, 0, 0, 0);
                tester.EnableLSADCs(false, LSADC0En, LSADC1En, LSADC2En);
                tester.ConfigCClinePktStreaming_TimeStartStop(true, 1);
                tester.ConfigCClinePktStreamMsg_StartStop(true, 1);
            }
        }

        /// <summary>
        /// Parses a comma-separated hex string into bytes, writes them to
        /// PD_Controller.DEST_CONFIG, then waits 500 ms. Convert.ToByte with base 16 accepts a 0x
        /// prefix, so "0x01, 0xFF" gives {0x01, 0xFF}. A token that is not hex or exceeds FF is
        /// caught and logged, and false is returned without writing.
        /// </summary>
        public bool SendCommand(string cmd)
        {
            bool isSent = false;
            try
            {
                string[] strBytes = cmd.Split(',');
                byte[] cmdBytes = new byte[strBytes.Length];
                for (int index = 0; index < strBytes.Length; index++)
                    cmdBytes[index] = Convert.ToByte(strBytes[index].Trim(), 16);
                isSent = ControllerHelper.C2Engine.objtesterComm.objTester.WriteReg(PD_Controller.DEST_CONFIG, 0, cmdBytes, cmdBytes.Length, "");
                System.Threading.Thread.Sleep(500);
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, MethodBase.GetCurrentMethod().Name + ex, DebLogIdentifier.Script);
            }
            return isSent;
        }

        /// <summary>
        /// Returns the first reading whose channel matches, or null when none does. A null list
        /// throws inside the try, is logged, and also yields null. The calibration loops use the
        /// result without a null check.
        /// </summary>
        private LSADC_DataRead GetDataFromLst(List<LSADC_DataRead> mlLst, LSADC_Channel mChnl)
        {
            LSADC_DataRead dataRead = null;
            try
            {
                for (int index = 0; index < mlLst.Count; index++)
                {
                    if (mlLst[index].m_Channel == mChnl)
                    {
                        dataRead = mlLst[index];
                        break;
                    }
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, MethodBase.GetCurrentMethod().Name + ex, DebLogIdentifier.Script);
            }
            return dataRead;
        }

        /// <summary>
        /// Builds a fixed 10-byte frame, writes it to register 0xD5, then waits 100 ms. Bytes 4 and
        /// 5 carry the address high byte then low byte, and Gen2 changes byte 2. For 2 data bytes,
        /// byte 3 becomes 4 and the value is written twice, low byte first, in bytes 6 to 9. For 1
        /// byte, byte 3 becomes 3 and the low byte goes into bytes 6 and 7, leaving 8 and 9 zero.
        /// Any other count sends the template with zero data.
        /// </summary>
        public void WriteToFRAM(uint address, uint udata, int Noofbytes)
        {
            try
            {
                byte regAddress = 0xD5;
                // Example: address 2409 (0x0969) with value 30 (0x1E) and two bytes ends in 0x09,
                // 0x69, 0x1E, 0x00, 0x1E, 0x00. Bits above 16 in the address and value are
                // dropped.
                byte[] framData = new byte[] { 0x6B, 0x01, 0x50, 0x06, (byte)((address >> 8) & 0xFF), (byte)(address & 0xFF), 0, 0, 0, 0 };
                if (FWAppObj.FWHost.ApplicationType == AppType.Gen2)
                {
                    framData[2] = 0x56;
                }
                if (Noofbytes == 2)
                {
                    framData[3] = 4;
                    framData[6] = (byte)(udata & 0xFF);
                    framData[7] = (byte)((udata >> 8) & 0xFF);
                    framData[8] = (byte)(udata & 0xFF);
                    framData[9] = (byte)((udata >> 8) & 0xFF);
                }
                if (Noofbytes == 1)
                {
                    framData[3] = 3;
                    framData[6] = (byte)(udata & 0xFF);
                    framData[7] = (byte)(udata & 0xFF);
                }
                ControllerHelper.C2Engine.objtesterComm.objTester.WriteReg(regAddress, 0, framData, framData.Length, "WriteToFRAM");
                System.Threading.Thread.Sleep(100);
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, MethodBase.GetCurrentMethod().Name + ex, DebLogIdentifier.Script);
            }
        }

        /// <summary>
        /// This web API is used for calibrating the power of the controller ports.
        /// </summary>
        /// <returns></returns>
        [HttpPut("putPortPowerCalibration")]
        public bool PortPowerCalibration()
        {
            // Stays false when the user cancels, when calibration fails, or when an exception
            // occurs. It is true only after PerformAdditional_IRDropCalibration reports success.
            bool isCalibrated = false;
            try
            {
                // Waits for the reply to an OK/Cancel prompt. Only OK runs the calibration; Cancel
                // skips it without any further message.
                WebUIMessageReply reply = FWAppObj.FWHost.ShowMessage("Please connect two port UUT to controller P1 and P2. Click OK if it is connected, or Click cancel to skip the calibration", "portcalibration.jpg", "Port Calibration", MessageBoxButtons.OKCancel, MessageBoxIcon.Asterisk, MessageBoxDefaultButton.Button1, false, ResponseButton.Cancel, 400, 0, "", false, null, false, null);
                if (reply.ResponseButton == ResponseButton.OK)
                {
                    isCalibrated = ControllerHelper.C2Engine.PerformAdditional_IRDropCalibration();
                    if (isCalibrated)
                    {
                        FWAppObj.FWHost.ShowMessage("Port Calibration done successfully", null, MessageBoxButtons.OK, MessageBoxIcon.Asterisk, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly, true, null, true, ResponseButton.None, 10);
                    }
                    else
                    {
                        FWAppObj.FWHost.ShowMessage("Calibration failed", null, MessageBoxButtons.OK, MessageBoxIcon.Asterisk, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly, true, null, true, ResponseButton.None, 10);
                    }
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, MethodBase.GetCurrentMethod().Name + ex, DebLogIdentifier.Script);
            }
            return isCalibrated;
        }
    }
}
