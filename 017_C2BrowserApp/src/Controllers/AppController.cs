/*
 * Exposes the host application's state, message-box exchange, firmware updates, controller self
 * test and project settings as HTTP endpoints under api/App. Most actions work on the shared
 * FWAppObj.FWHost object: they read or set its state, and long operations report progress to the
 * browser through ShowMessage. The browser fetches the pending message through GetMessageBox, and
 * its replies reach the host's UIMessageResponse through PutMessageBoxResponse. The system update
 * path runs PPS, then Eload, then base board firmware. UpdatePopDesc gates each of these stages
 * and asks the user before reflashing a version that already matches. Many actions catch their own
 * exceptions and write them to the debug logger instead of returning an error to the caller.
 */
using AppFrameWork;
using C2BrowserApp.Helpers;
using C2BrowserApp.Helpers.Controller_Self_Test;
using C2BrowserApp.Models;
using Microsoft.AspNetCore.Cors;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using USB_PDModule;



namespace C2BrowserApp.Controllers
{
    [EnableCors("MyPolicy")]
    [Route("api/[controller]")]
    [ApiController]
    public class AppController : ControllerBase
    {
        /// <summary>
        /// Taken from ControllerHelper each time the framework builds a controller instance. Only
        /// GetProjectFolderName reads through this field; the other actions use
        /// FWAppObj.FWHost.PropertyBag directly.
        /// </summary>
        private readonly PropertyBag _propertyBag = ControllerHelper.PropertyBag;

        /// <summary>
        /// Get the status of the C2 software
        /// </summary>
        /// <returns></returns>
        [HttpGet("GetAppState")]
        public StatusModel GetAppState()
        {
            // Builds a fresh StatusModel from the host state and Ethernet connection status on
            // every call, so the result always reflects the current values.
            return new StatusModel(FWAppObj.FWHost.HostState, FWAppObj.FWHost.EthernetConnectionStatus);
        }

        /// <summary>
        /// Get Application mode CTS/API (CTS - false, API - true)
        /// </summary>
        [HttpGet("GetAppMode")]
        public void GetAppMode()
        {
            FWAppObj.FWHost.Host_APIState = false;
        }
        /// <summary>
        /// Set Application mode CTS/API (CTS - false, API - true)
        /// </summary>
        /// <param name="isAppModeCts"></param>
        [HttpPut("PutAppMode/{isAppModeCts}")]
        public void PutAppMode(bool isAppModeCts)
        {
            // The route value is stored directly as Host_APIState, where true means API mode per
            // the summary. The reply is then held back for two seconds, and the request thread is
            // blocked for that time.
            FWAppObj.FWHost.Host_APIState = isAppModeCts;
            Thread.Sleep(2000);
        }
        /// <summary>
        /// Get the messagebox if any
        /// </summary>
        /// <returns></returns>
        [HttpGet("GetMessageBox")]
        public WebUIMessage GetMessageBox()
        {
            // Stamps the current API mode and host state onto the pending message before its
            // validity is checked, so the message carries them even when it is not returned.
            if (FWAppObj.FWHost.UIMessage != null)
            {
                FWAppObj.FWHost.UIMessage.IsAppModeAPI = FWAppObj.FWHost.Host_APIState;
                FWAppObj.FWHost.UIMessage.AppState = FWAppObj.FWHost.HostState;
            }
            // A message is returned only while IsValid is true. PutMessageBoxResponse clears that
            // flag, so after a reply the browser gets an empty placeholder instead of the same
            // prompt again.
            if (FWAppObj.FWHost.UIMessage?.IsValid == true)
                return FWAppObj.FWHost.UIMessage;
            else
            {
                // The placeholder carries only the API-mode flag, so the browser can still tell
                // the mode when no message is pending.
                var msgObj = new WebUIMessage();
                if (FWAppObj.FWHost.Host_APIState == true)
                    msgObj.IsAppModeAPI = Convert.ToBoolean(true);
                return msgObj;
            }
        }
        //bug 61555 
        [HttpGet("GetControllerSelfTest/{VerifyExternalTestSysCheckBox}")]
        public void GetControllerSelfTest(bool VerifyExternalTestSysCheckBox)
        {
            try
            {
                // Self test runs only for the eController application type. Any other type returns
                // at once without showing anything.
                if (FWAppObj.FWHost.ApplicationType != AppType.eController)
                {
                    return;
                }
                // The checkbox value is kept on ModuleHelper for other code to read, and it also
                // picks which setup image the info box shows: with fixture or without.
                ModuleHelper.EnableControllerSelfTestPopUp = VerifyExternalTestSysCheckBox;
                string ImgName = "ImgControllerSelfTestWithoutFixture.jpg";
                if (ModuleHelper.EnableControllerSelfTestPopUp)
                {
                    ImgName = "ImgControllerSelfTestWithFixture.jpg";
                }
                var ConfirmationSetupimage = FWAppObj.FWHost.ShowMessage("Controller Self Test setup info", ImgName, "",
                              MessageBoxButtons.OK, MessageBoxIcon.Asterisk, MessageBoxDefaultButton.Button1, false,
                              ResponseButton.No, 400, 0);
                int PopuptimeVal_INT = 01;
                dynamic PopuptimeVal;
                // UIPopUpCountSet sets how many times the self test repeats, and any value of 1 or
                // less, zero and negatives included, becomes a single run. Example: a stored 3
                // gives three runs, a stored 0 gives one. A stored value that is not an int makes
                // the cast throw, which the catch below logs, and then no test runs.
                PopuptimeVal = FWAppObj.FWHost.PropertyBag.GetPropertyValue(PropertyItem.UIPopUpCountSet);
                if ((int)PopuptimeVal > 1)
                {
                    PopuptimeVal_INT = ((int)PopuptimeVal);
                }
                else
                {
                    PopuptimeVal_INT = 1;
                }
                // Runs happen one after another. Each run posts its own progress messages and
                // catches its own exceptions, so a failing run does not stop the next one.
                for (int i = 0; i < PopuptimeVal_INT; i++)
                {
                    ControllerSelfTestExecution();//26016
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, $"{MethodBase.GetCurrentMethod().Name} - {ex}");
            }
        }
        //26016 
        private static void ControllerSelfTestExecution()
        {
            try
            {
                // Three ShowMessage calls in this method differ only in their text: a progress
                // text, a done text, then an empty text.
                FWAppObj.FWHost.ShowMessage("", "", "", MessageBoxButtons.OK, MessageBoxIcon.Asterisk, MessageBoxDefaultButton.Button1, false,
                                  ResponseButton.No, 400,11, "Controller Self Test in progress. Please wait for few minutes");
                // A new engine is created for each run, so no engine state carries over between
                // repeated runs.
                ControllerSelfTestEngine ControllerSelfTestEngineObj = new ControllerSelfTestEngine();
                var ControllerSelfTestObj = ControllerSelfTestEngineObj.ControllerSelfTestCaseExecution();
                FWAppObj.FWHost.ShowMessage("", "", "", MessageBoxButtons.OK, MessageBoxIcon.Asterisk, MessageBoxDefaultButton.Button1, false,
                                  ResponseButton.No, 400, 11, "Controller Self Test done");
                // Holds the done text for three seconds before the empty-text call that follows.
                Thread.Sleep(3000);
                FWAppObj.FWHost.ShowMessage("", "", "", MessageBoxButtons.OK, MessageBoxIcon.Asterisk, MessageBoxDefaultButton.Button1, false,
                                  ResponseButton.No, 400, 11, "");
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, $"{MethodBase.GetCurrentMethod().Name} - {ex}");
            }
        }

        /// <summary>
        /// Ask whether to update the given firmware when it is already at the compatible version
        /// </summary>
        private bool UpdatePopDesc(ControllerFW CurrentFWName)
        {
            // Starts as false, so an exception while reading versions or showing the prompt makes
            // the caller skip that stage.
            bool UpdateStatus = false;
            try
            {
                // The PPS versions are the fallback: any ControllerFW value other than Eload or
                // C2Controller is compared using them.
                string ExpectedVersion = ModuleHelper.PPSFWVersion;
                string ObtainedVersion = ModuleHelper.PPSFWVersionObt;
                if (CurrentFWName == ControllerFW.Eload)
                {
                    ExpectedVersion = ModuleHelper.EloadFWVersion;
                    ObtainedVersion = ModuleHelper.EloadversionObt;
                }
                else if (CurrentFWName == ControllerFW.C2Controller)
                {
                    ExpectedVersion = ModuleHelper.FWversion;
                    // The obtained controller version is cut at the first slash and trimmed before
                    // comparing. Example: "1.2.3 / 4" becomes "1.2.3". A null FWversionObt throws
                    // here and leaves the result false.
                    ObtainedVersion = ModuleHelper.FWversionObt.Split('/')[0].Trim();
                }
                // String equality is exact and case-sensitive, so the same version written
                // differently counts as a mismatch and updates without asking.
                if (ExpectedVersion == ObtainedVersion)
                {
                    string PopupMessage = $"This controller test equipment is updated with the compatible {CurrentFWName} firmware version {ObtainedVersion}, Click Yes to reupdate the firmware version {ObtainedVersion}.";
                    var UpdateMessageBox = FWAppObj.FWHost.ShowMessage(PopupMessage, "", $"{CurrentFWName} update",
                                       MessageBoxButtons.YesNo, MessageBoxIcon.Asterisk, MessageBoxDefaultButton.Button1,
                                       false, ResponseButton.No, 400, 0);
                    // Only an explicit Yes reflashes; No or any other response skips this stage.
                    if (UpdateMessageBox.ResponseButton == ResponseButton.Yes)
                    {
                        UpdateStatus = true;
                    }
                    else
                    {
                        UpdateStatus = false;
                    }
                }
                else
                {
                    // A version that differs from the expected one updates without prompting.
                    UpdateStatus = true;
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, $"{MethodBase.GetCurrentMethod().Name} - {ex}");
            }
            return UpdateStatus;
        }

        /// <summary>
         /// Update controller operating sytem
         /// </summary>
        //bug 12467
        [HttpGet("GetUpdateSystemFirmware")]
        public void GetUpdateSystemFirmware()
        {
            try
            {
                // Posts the progress text first. The empty-text call at the end of the try block
                // follows it, and an exception skips that call.
                FWAppObj.FWHost.ShowMessage("", "", "", MessageBoxButtons.OK, MessageBoxIcon.Asterisk,
                                   MessageBoxDefaultButton.Button1, false, ResponseButton.No, 400, 9,
                                   "System firmware update is in progress. Please wait for few minutes");

                //bug 18213 - Controller base board firmware update from UI
                bool C2G2BaseboardUpdate = true;
                // The three stage flags are always true here, so every stage is offered. The
                // status flags start true, so a PPS or Eload stage the user declines is passed on
                // to the base board stage as success.
                bool C2G2PPSUpdate = true;
                bool C2G2EloadUpdate = true;
                bool C2G2PPSUpdateStatus = true;
                bool C2G2EloadUpdateStatus = true;
                SystemUpdateHelper SystemUpdateHelperObj = new SystemUpdateHelper();

                // The order matters: PPS and Eload run first because their outcomes are handed to
                // the base board stage.
                if (C2G2PPSUpdate)
                {
                    bool UpdatePopupStatus = UpdatePopDesc(ControllerFW.PPS);
                    if (UpdatePopupStatus)
                    {
                        C2G2PPSUpdateStatus = SystemUpdateHelperObj.UpdatePPSFW(true);
                    }
                }
                if (C2G2EloadUpdate)
                {
                    bool UpdatePopupStatus = UpdatePopDesc(ControllerFW.Eload);
                    if (UpdatePopupStatus)
                    {
                        C2G2EloadUpdateStatus = SystemUpdateHelperObj.UpdateEloadFW(true);
                    }
                }
                if (C2G2BaseboardUpdate)
                {
                    bool UpdatePopupStatus = UpdatePopDesc(ControllerFW.C2Controller);
                    if (UpdatePopupStatus)
                    {
                        // The base board stage runs whatever PPS and Eload returned, and receives
                        // both outcomes as arguments.
                        SystemUpdateHelperObj.UpdateBaseBoardFW(C2G2EloadUpdateStatus, C2G2PPSUpdateStatus);
                    }
                }
                FWAppObj.FWHost.ShowMessage("", "", "", MessageBoxButtons.OK, MessageBoxIcon.Asterisk,
                                 MessageBoxDefaultButton.Button1, false, ResponseButton.No, 400, 9, "");
            }
            catch (Exception ex)
            {
                // Exceptions are logged at Primary level, unlike the Error level used by the
                // self-test actions.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Primary,
                  $"{MethodBase.GetCurrentMethod().Name} --> {ex}");
            }
        }
        //bug 18213 - Controller base board firmware update from UI
        private static void UpdateBaseBoardFW(bool C2G2EloadUpdateStatus, bool C2G2PPSUpdateStatus)
        {
            try
            {
                bool status = false;
                FWAppObj.FWHost.ShowMessage("", "", "", MessageBoxButtons.OK, MessageBoxIcon.Asterisk,
                                   MessageBoxDefaultButton.Button1, false, ResponseButton.No, 400, 9,
                                   "Firmware update is in progress. Please wait for few minutes");
                // Copying the firmware to the SD card returns false on failure, and that false
                // leads to the manual-update instructions below.
                status = ControllerHelper.FirmwareUpdateManager.UpdatedFWtoSDcard();
                if (status == false)
                {
                    FWAppObj.FWHost.ShowMessage("Firmware update failed. Please update the firmware manually." +
                                BeltaRex.PD_Helper.ManualFWUpdateDesc,
                                    "C2FWUpdate.png", "Update " + FWAppObj.FWHost.StrApplicationName + " Firmware",
                                    MessageBoxButtons.OK, MessageBoxIcon.Asterisk, MessageBoxDefaultButton.Button1,
                                    false, ResponseButton.No, 400, 0);

                    // reset controller if error check
                    if (C2G2PPSUpdateStatus | C2G2EloadUpdateStatus)
                    {
                        // Reached only when the SD card copy failed and at least one of the PPS or
                        // Eload flags is true. The non-short-circuit | evaluates both flags, which
                        // has no side effect here.
                        C2BrowserApp.Helpers.ControllerHelper.C2Controller.Reset_Controller();
                    }
                }
                else
                {
                    // The success text is shown only on the SD card success path.
                    FWAppObj.FWHost.ShowMessage("", "", "", MessageBoxButtons.OK, MessageBoxIcon.Asterisk,
                                   MessageBoxDefaultButton.Button1, false, ResponseButton.No, 400, 9,
                                   "Successfully Updated");
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Primary,
                        $"UpdateBaseBoardFW- {ex}");
            }
        }
        //bug 18213 - Eload update from UI
        private static bool UpdateEloadFW(bool retryUpdate = true)
        {
            bool status;
            try
            {
                bool SSBLStatus = false;
                // The Eload SSBL version is read first, and CheckSSBLVersion must accept it before
                // any file is sent. Otherwise a setup error is shown and false is returned.
                string SSBLVersion = C2BrowserApp.Helpers.ControllerHelper.C2Controller.Get_Eload_SSBL_Version();
                SSBLStatus = CheckSSBLVersion(SSBLVersion);
                if (SSBLStatus)
                {
                    FWAppObj.FWHost.ShowMessage("", "", "", MessageBoxButtons.OK, MessageBoxIcon.Asterisk,
                                         MessageBoxDefaultButton.Button1, false, ResponseButton.No, 400, 9,
                                         "Eload-Firmware update is in progress. Please wait for few minutes");
                    // The path is built by plain concatenation, so AppDataFolder must end with its
                    // own separator for the file to sit inside it.
                    var filePath = FWAppObj.FWHost.AppDataFolder + @"C2EPR_FWupdate\_Eload.txt";
                    if (System.IO.File.Exists(filePath))
                    {
                        // The returned value comes from this transfer result alone. The
                        // installation check below only adds a message and a log line.
                        status = ControllerHelper.FirmwareUpdateManager.Update(filePath, 
                                                                                        Firmware_Selection.C2Eload);
                        if (status)
                        {
                            FWAppObj.FWHost.ShowMessage("", "", "", MessageBoxButtons.OK, MessageBoxIcon.Asterisk,
                                                           MessageBoxDefaultButton.Button1, false, ResponseButton.No,
                                                                                                   400, 9, "Eload-Firmware Successfully Updated");
                        }
                        else
                        {
                            FWAppObj.FWHost.ShowMessage("Eload firmware update failed, Please verify the setup and try again.",
                                             "Eload Firmware Update Failed", MessageBoxButtons.OK, MessageBoxIcon.Error,
                                             MessageBoxDefaultButton.Button1,
                                             MessageBoxOptions.DefaultDesktopOnly,
                                             true, null, false, ResponseButton.No,
                                             15, false, false);

                        }
                        //waiting for ssbl reset after transfer the fw
                        ModuleHelper.WaitFor(2000);

                        // to know eload ssbl installation status
                        var status1 = ControllerHelper.FirmwareUpdateManager.Get_PPS_Eload_Update_Status
                                                                                (Firmware_Selection.C2Eload);
                        FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Primary, "Get_PPS_Eload_Update_Status - Eload - " + status1.ToString());
                        // Any install status other than SSBLInstSuccess shows a file error, even
                        // after a transfer that returned true, so one run can show both a success
                        // and a failure message.
                        if (status1 !=BeltaRex.SSBLWriteStatus.SSBLInstSuccess)
                        {
                            FWAppObj.FWHost.ShowMessage("Eload firmware update failed, Please verify the Eload File.",
                                            "Eload Firmware Update Failed", MessageBoxButtons.OK, MessageBoxIcon.Error,
                                            MessageBoxDefaultButton.Button1,
                                            MessageBoxOptions.DefaultDesktopOnly,
                                            true, null, false, ResponseButton.No,
                                            15, false, false);
                        }
                        else
                        {
                            FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Primary, "Retry UpdateEloadFW not required");
                        }
                    }
                    else
                    {
                        // A missing file fails without any transfer attempt.
                        status = false;
                        FWAppObj.FWHost.ShowMessage("Eload firmware update failed, Please verify the Eload File.",
                                                "Eload Firmware Update Failed", MessageBoxButtons.OK, MessageBoxIcon.Error,
                                                MessageBoxDefaultButton.Button1,
                                                MessageBoxOptions.DefaultDesktopOnly,
                                                true, null, false, ResponseButton.No,
                                                15, false, false);
                    }
                }
                else
                {
                    FWAppObj.FWHost.ShowMessage("Eload firmware update failed, Please verify the setup and try again.",
                                            "Eload Firmware Update Failed", MessageBoxButtons.OK, MessageBoxIcon.Error,
                                            MessageBoxDefaultButton.Button1,
                                            MessageBoxOptions.DefaultDesktopOnly,
                                            true, null, false, ResponseButton.No,
                                            15, false, false);
                    status = false;
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Primary, $"UpdateEloadFW - {ex}");
                // Any exception ends the update as failed.
                status = false;
            }
            return status;
        }
        //bug 18213
        private static bool UpdatePPSFW(bool retryUpdate = true)
        {
            bool status;
            try
            {
                bool SSBLStatus = false;
                // Follows UpdateEloadFW step for step, using the PPS SSBL version, the _PPS.txt
                // file and the C2PPS selection instead.
                string SSBLVersion = C2BrowserApp.Helpers.ControllerHelper.C2Controller.Get_PPS_SSBL_Version();
                SSBLStatus = CheckSSBLVersion(SSBLVersion);
                if (SSBLStatus)
                {
                    FWAppObj.FWHost.ShowMessage("", "", "", MessageBoxButtons.OK, MessageBoxIcon.Asterisk,
                                   MessageBoxDefaultButton.Button1, false, ResponseButton.No, 400, 9,
                                   "PPS-Firmware update is in progress. Please wait for few minutes");

                    var filePath = FWAppObj.FWHost.AppDataFolder + @"C2EPR_FWupdate\_PPS.txt";
                    if (System.IO.File.Exists(filePath))
                    {
                        status = ControllerHelper.FirmwareUpdateManager.Update(filePath, 
                                                                                    Firmware_Selection.C2PPS);
                        if (status)
                        {
                            FWAppObj.FWHost.ShowMessage("", "", "", MessageBoxButtons.OK, MessageBoxIcon.Asterisk,
                                                           MessageBoxDefaultButton.Button1, false, ResponseButton.No,
                                                                                                   400, 9, "PPS-Firmware Successfully Updated");
                        }
                        else
                        {
                            FWAppObj.FWHost.ShowMessage("PPS firmware update failed, Please verify the  setup and try again.",
                                             "PPS Firmware Update Failed", MessageBoxButtons.OK, MessageBoxIcon.Error,
                                             MessageBoxDefaultButton.Button1,
                                             MessageBoxOptions.DefaultDesktopOnly,
                                             true, null, false, ResponseButton.No,
                                             15, false, false);
                        }
                        // Same two-second pause as the Eload path, placed before the PPS
                        // installation status is read.
                        ModuleHelper.WaitFor(2000);
                        // to know pps ssbl installation
                        var status1 = ControllerHelper.FirmwareUpdateManager.Get_PPS_Eload_Update_Status
                                                                                    (Firmware_Selection.C2PPS);

                        FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Primary, "Get_PPS_Eload_Update_Status - PPS - " + status1.ToString());
                        // As with Eload, this check only shows a message. The transfer result in
                        // status is still what gets returned.
                        if (status1 != BeltaRex.SSBLWriteStatus.SSBLInstSuccess)
                        {
                            FWAppObj.FWHost.ShowMessage("PPS firmware update failed, Please verify the PPS File.",
                                           "PPS Firmware Update Failed", MessageBoxButtons.OK, MessageBoxIcon.Error,
                                           MessageBoxDefaultButton.Button1,
                                           MessageBoxOptions.DefaultDesktopOnly,
                                           true, null, false, ResponseButton.No,
                                           15, false, false);
                        }
                        else
                        {
                            FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Primary, "Retry UpdatePPSFW not required");
                        }
                    }
                    else
                    {
                        status = false;
                        FWAppObj.FWHost.ShowMessage("PPS firmware update failed, Please verify the PPS File.",
                                               "PPS Firmware Update Failed", MessageBoxButtons.OK, MessageBoxIcon.Error,
                                               MessageBoxDefaultButton.Button1,
                                               MessageBoxOptions.DefaultDesktopOnly,
                                               true, null, false, ResponseButton.No,
                                               15, false, false);
                    }                    
                }
                else
                {
                    status = false;
                    FWAppObj.FWHost.ShowMessage("PPS firmware update failed, Please verify the  setup and try again.",
                                            "PPS Firmware Update Failed", MessageBoxButtons.OK, MessageBoxIcon.Error,
                                            MessageBoxDefaultButton.Button1,
                                            MessageBoxOptions.DefaultDesktopOnly,
                                            true, null, false, ResponseButton.No,
                                            15, false, false);
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Primary, $"UpdatePPSFW - {ex}");
                // Any exception ends the update as failed.
                status = false;
            }
            return status;
        }
        /// <summary>
        /// Accepts a version only if it contains an underscore and, once all underscores are
        /// removed, parses as a number above zero. Example: "1_05" becomes "105" and passes; "0_0"
        /// becomes "00", parses to 0 and fails. Text without an underscore fails, and so does null,
        /// empty or blank input.
        /// </summary>
        private static bool CheckSSBLVersion(string SSBLVersion)
        {
            var status = false;

            try
            {
                if (string.IsNullOrWhiteSpace(SSBLVersion) == false)
                {
                    if (SSBLVersion.Contains("_"))
                    {
                        SSBLVersion = SSBLVersion.Replace("_","");
                        double slot = 0;
                        // Parsing uses the current culture, so how a decimal point in the string
                        // is read depends on the machine. On failure TryParse leaves slot at 0,
                        // which then fails the check below.
                        double.TryParse(SSBLVersion, out slot);
                        if (slot > 0)
                        {
                            status = true;
                        }
                        else
                        {
                            status = false;
                        }
                    }
                    else
                    {
                        status = false;
                    }
                }
                else
                {
                    status = false;
                }
            }
            catch (Exception ex)
            {
                // On an exception the status stays false.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Primary, $"{MethodBase.GetCurrentMethod().Name} -- {ex}");
            }
            return status;
        }
        /// <summary>
        /// Update Eload firmware
        /// </summary>
        [HttpGet("GetUpdateEloadFirmware")]
        public void GetUpdateEloadFirmware()
        {
            FWAppObj.FWHost.ShowMessage("", "", "", MessageBoxButtons.OK, MessageBoxIcon.Asterisk,
                                                MessageBoxDefaultButton.Button1, false, ResponseButton.No, 400, 9,
                                                "Eload-Firmware update is in progress. Please wait for few minutes");
            // For eController, the Eload file comes from a separate C2EPR_EloadFWUpdate folder
            // with an upper-case name. It is sent without an existence check or a prompt. Other
            // application types first ask the user to connect the USB Mini-B cable, and only on OK
            // hand off to UpdateEloadFw.
            if (FWAppObj.FWHost.ApplicationType == AppType.eController)
            {
                //Refer SW000003299-109 for GUI changes
                string strPath = FWAppObj.FWHost.AppDataFolder + @"C2EPR_EloadFWUpdate\_ELOAD.txt";
                bool ReturnStatus = true;
                ReturnStatus = ControllerHelper.FirmwareUpdateManager.Update(strPath, Firmware_Selection.C2Eload);
                if (ReturnStatus)
                {
                    // On success two messages follow: a power-cycle notice, then the success text.
                    FWAppObj.FWHost.ShowMessage("Eload firmware completed. Please power cycle the controller and start using it",
                                                  "Eload Firmware Updated", MessageBoxButtons.OK, MessageBoxIcon.Asterisk,
                                                      MessageBoxDefaultButton.Button1,
                                                      MessageBoxOptions.DefaultDesktopOnly,
                                                      true, null, false, ResponseButton.No,
                                                      15, false, false);
                    FWAppObj.FWHost.ShowMessage("", "", "", MessageBoxButtons.OK, MessageBoxIcon.Asterisk,
                           MessageBoxDefaultButton.Button1, false, ResponseButton.No, 400, 9,
                           "Successfully Updated");
                }
                else
                {
                    FWAppObj.FWHost.ShowMessage("Eload firmware update failed, Please verify the  setup and try again.",
                                        "Eload Firmware Update Failed", MessageBoxButtons.OK, MessageBoxIcon.Error,
                                        MessageBoxDefaultButton.Button1,
                                        MessageBoxOptions.DefaultDesktopOnly,
                                        true, null, false, ResponseButton.No,
                                        15, false, false);
                }
            }
            else
            {
                // Start and Stop entries are written at Error level with the C2FETFW tag, which
                // serves as entry and exit tracing for this and several later actions.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, $"{MethodBase.GetCurrentMethod().Name} - Start", DebLogIdentifier.C2FETFW);
                //Refer SW000003299-109 for GUI changes
                var eloadUpdatemessageBox = FWAppObj.FWHost.ShowMessage("Please refer above setup image and connect e-load firmware update USB port of C2 to the test PC using USB Mini-B cable where C2 Browser Application is running",
                                                               "EloadFWUpdate.png", "Update Eload Firmware", MessageBoxButtons.OKCancel, MessageBoxIcon.Asterisk,
                                                               MessageBoxDefaultButton.Button1, false, ResponseButton.No, 400, 0);
                // Cancel or any response other than OK skips the update, but the Stop log entry
                // and the closing empty-text call still run.
                if (eloadUpdatemessageBox.ResponseButton == ResponseButton.OK)
                {
                    C2BrowserApp.Helpers.ControllerHelper.FirmwareUpdateManager.UpdateEloadFw();
                }
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, $"{MethodBase.GetCurrentMethod().Name} - Stop", DebLogIdentifier.C2FETFW);

                FWAppObj.FWHost.ShowMessage("", "", "", MessageBoxButtons.OK, MessageBoxIcon.Asterisk,
                                                MessageBoxDefaultButton.Button1, false, ResponseButton.No, 400, 9,
                                                "");
            }
        }

        /// <summary>
        /// Update C2 firmware
        /// </summary>
        [HttpGet("GetUpdateFirmware")]
        public void GetUpdateFirmware()
        {
            FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, $"{MethodBase.GetCurrentMethod().Name} - Start", DebLogIdentifier.C2FETFW);
            //Refer SW000003299 - 109 for GUI changes
            FWAppObj.FWHost.ShowMessage("", "", "", MessageBoxButtons.OK, MessageBoxIcon.Asterisk,
                                                MessageBoxDefaultButton.Button1, false, ResponseButton.No, 400, 7,
                                                "Firmware update is in progress. Please wait for few minutes");
            
            var updatemessageBox = FWAppObj.FWHost.ShowMessage("Please refer above setup image and connect firmware update USB port of C2 to the test PC using standard USB Type-B cable where C2 Browser Application is running",
                                                               "C2FWUpdate.png", "Update C2 Firmware", MessageBoxButtons.OKCancel, MessageBoxIcon.Asterisk,
                                                               MessageBoxDefaultButton.Button1, false, ResponseButton.No, 400, 0);
            if (updatemessageBox.ResponseButton == ResponseButton.OK)
            {
                bool status = false;
                // On C2G2, the SD card update runs only when FRAMRev is at least 3 and bit 7 of
                // Base_Board_Rework4 is set. Otherwise status stays false and the manual-update
                // message appears. Example: 0x80 gives (0x80 >> 7) & 1 = 1 and updates, while 0x7F
                // gives 0 and does not.
                if (FWAppObj.FWHost.ApplicationType == AppType.C2G2)
                {
                    if (BeltaRex.PD_Helper.BoardCaliData.FRAMRev >= 3)
                    {
                        if (((BeltaRex.PD_Helper.BoardCaliData.C2ReworkInformation.Base_Board_Rework4 >> 7) & 0x01) == 1)
                        {
                            status = ControllerHelper.FirmwareUpdateManager.UpdatedFWtoSDcard();
                        }
                    }
                }
                else
                {
                    // Other application types update without the board check.
                    status = ControllerHelper.FirmwareUpdateManager.UpdatedFWtoSDcard();
                }

                if (status == false)
                {
                    FWAppObj.FWHost.ShowMessage("Firmware update failed. Please update the firmware manually." +
                                BeltaRex.PD_Helper.ManualFWUpdateDesc,
                                    "C2FWUpdate.png", "Update C2 Firmware", MessageBoxButtons.OK, MessageBoxIcon.Asterisk, MessageBoxDefaultButton.Button1,
                                    false, ResponseButton.No, 400, 0);

                }
                else
                {
                    FWAppObj.FWHost.ShowMessage("", "", "", MessageBoxButtons.OK, MessageBoxIcon.Asterisk, MessageBoxDefaultButton.Button1,
                                           false, ResponseButton.No, 400, 7, "Successfully Updated");
                }
            }
            // Runs whether or not the user pressed OK.
            FWAppObj.FWHost.ShowMessage("", "", "", MessageBoxButtons.OK, MessageBoxIcon.Asterisk, 
                                                MessageBoxDefaultButton.Button1, false, ResponseButton.No, 400, 7,
                                                "");
            FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, $"{MethodBase.GetCurrentMethod().Name} - Stop", DebLogIdentifier.C2FETFW);
           
        }

        /// <summary>
        /// Set result of the Msgbox to host GUI
        /// </summary>
        [HttpPut("PutMessageBoxResponse")]
        public void PutMessageBoxResponse([FromBody] WebUIMessageReply reply)
        {
            FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, $"{MethodBase.GetCurrentMethod().Name} - Start", DebLogIdentifier.C2FETFW);
            if (FWAppObj.FWHost.UIMessage != null)
            {
                // Invalidating the pending message first makes GetMessageBox return the empty
                // placeholder from now on.
                FWAppObj.FWHost.UIMessage.IsValid = false;
            }
            FWAppObj.FWHost.UIMessageResponse.UserTextBoxInput = reply.UserTextBoxInput;
            FWAppObj.FWHost.UIMessageResponse.SelectedComboBoxValue = reply.SelectedComboBoxValue;
            FWAppObj.FWHost.UIMessageResponse.requiredInputsObj = reply.requiredInputsObj;
            // The reply's button is matched by name to the host's ResponseButton type. If no name
            // matches, TryParse writes the enum's default value into the field.
            Enum.TryParse(reply.ResponseButton.ToString(), out FWAppObj.FWHost.UIMessageResponse.ResponseButton);
            // HasResponse is set only after all reply fields are copied, so code that checks it
            // finds the reply already filled in.
            FWAppObj.FWHost.UIMessageResponse.HasResponse = true;

            FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, $"{MethodBase.GetCurrentMethod().Name} - Stop", DebLogIdentifier.C2FETFW);
        }

        /// <summary>
        /// Get software version
        /// </summary>
        [HttpGet("GetSoftwareVersion")]
        public string GetSwVersion()
        {

            FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, $"{MethodBase.GetCurrentMethod().Name} - Start", DebLogIdentifier.C2FETFW);
            // Reads the version from ModuleHelper; the two log calls around it only trace entry
            // and exit.
            string strValue = USB_PDModule.ModuleHelper.GetSWVersion();
            FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, $"{MethodBase.GetCurrentMethod().Name} - Stop", DebLogIdentifier.C2FETFW);

            return strValue;
        }

        /// <summary>
        /// Gets the PopUp Disable Status
        /// </summary>
        [HttpGet("GetDisablePopUpStatus")]
        public bool GetDisablePopUpStatus()
        {
            return FWAppObj.FWHost.IsPopUpDisabled;
        }

        /// <summary>
        /// Sets the PopUp Disable Status
        /// </summary>
        [HttpPut("PutDisablePopUpStatus/{disableStatus}")]
        public void PutDisablePopUpStatus(bool disableStatus)
        {
            try
            {
                // The flag is stored on the host, where GetDisablePopUpStatus reads it back.
                FWAppObj.FWHost.IsPopUpDisabled = disableStatus;
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, ex.Message);
            }
        }

        /// <summary>
        /// Update the PDAppHandlers Dictionary both in DesktopHost and WebHost
        /// This API should be removed once there are no more users of this.
        /// </summary>
        [HttpGet("GetUpdatePdApiHandlers")]
        public void GetUpdatePdApiHandlers()
        {
        }

        /// <summary>
        /// Get Mode of Instruction dictionary - displayName and Descriptions
        /// </summary>
        [HttpGet("GetMoiFields")]
        public string GetMoiFields()
        {
            Dictionary<string, string> MoiFieldValues = new Dictionary<string, string>();
            string ReturnString = "";
            try
            {
                // Builds a map from each PDAppMode description to its enum name. When several
                // values share a description, the first one returned by Enum.GetValues, in
                // ascending value order, is kept and later ones are skipped, which keeps Add from
                // throwing on a duplicate key.
                foreach (var enumValue in Enum.GetValues(typeof(PDAppMode)))
                {
                    if (!MoiFieldValues.ContainsKey(((PDAppMode)enumValue).GetEnumDescription()))
                    {
                        MoiFieldValues.Add(((PDAppMode)enumValue).GetEnumDescription(), enumValue.ToString());
                    }
                }
                // Returns indented JSON; after an exception the empty string is returned instead.
                ReturnString = JsonConvert.SerializeObject(MoiFieldValues, Newtonsoft.Json.Formatting.Indented);
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Primary, $"GetMoiFields() -->>" + ex);
            }
            return ReturnString;
        }

        /// <summary>
        /// Project Folder (optional)
        /// </summary>
        [HttpPut("PutProjectFolderName/{PutProjectFolderName}")]
        public void PutProjectFolderName(string PutProjectFolderName)
        {
            FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, $"{MethodBase.GetCurrentMethod().Name} - Start", DebLogIdentifier.C2FETFW);
            // The name goes through ModuleHelper first. The property bag then stores
            // ModuleHelper.TestProjectName rather than the raw route value, so whatever
            // UpdateProjectFolderName leaves there is what persists.
            ModuleHelper.UpdateProjectFolderName(PutProjectFolderName);
            FWAppObj.FWHost.PropertyBag.UpdateProperty(PropertyItem.C2PDTestProjectName, ModuleHelper.TestProjectName);
            FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, $"{MethodBase.GetCurrentMethod().Name} - Stop", DebLogIdentifier.C2FETFW);
        }

        [HttpPut("GetProjectFolderName")]
        public string GetProjectFolderName()
        {
            FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, $"{MethodBase.GetCurrentMethod().Name} - Start", DebLogIdentifier.C2FETFW);
            string strReturn = "New Project";
            dynamic Value;            
            // The "New Project" default is replaced by whatever the property bag returns. That
            // value is then pushed back through UpdateProjectFolderName, so ModuleHelper's folder
            // name follows the stored property.
            Value = _propertyBag.GetPropertyValue(PropertyItem.C2PDTestProjectName);
            strReturn = Value;
            ModuleHelper.UpdateProjectFolderName(strReturn);
            FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, $"{MethodBase.GetCurrentMethod().Name} - Stop", DebLogIdentifier.C2FETFW);

            return strReturn;
        }

        /// <summary>
        /// Get Debug Logs
        /// </summary>
        [HttpGet("GetDebugLogs")]
        public async Task<ActionResult> GetDebugLogs()
        {
            FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, $"{MethodBase.GetCurrentMethod().Name} - Start", DebLogIdentifier.C2FETFW);
            if (System.IO.File.Exists(FWAppObj.FWHost.DebugFileName))
            {
                var memStream = new MemoryStream();
                // The whole log is copied into memory and the file stream is closed before the
                // response is built, so the file is not held open while the client downloads.
                using (var stream = new FileStream(FWAppObj.FWHost.DebugFileName, FileMode.Open))
                    await stream.CopyToAsync(memStream);
                // Rewinds the copy to its start; otherwise the response would begin at the end of
                // the data and send nothing.
                memStream.Seek(0, SeekOrigin.Begin);
                var streamret = File(memStream, "application/octet-stream", Path.GetFileName(FWAppObj.FWHost.DebugFileName));
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, $"{MethodBase.GetCurrentMethod().Name} - Stop", DebLogIdentifier.C2FETFW);
                return streamret;
            }
            // When the log file is missing, null is returned, and the Stop entry is written only
            // on the path where the file exists.
            return null;
        }

        /// <summary>
        /// Get application version
        /// </summary>
        [HttpGet("GetURLVersionExtension")]
        public string GetURLVersionExtension()
        {
            Assembly assemblys = Assembly.Load("USB_PDModuleC2");
            var fileVersion = FileVersionInfo.GetVersionInfo(assemblys.Location);
            return "v" + fileVersion.FileVersion.Substring(2);
        }
        [HttpGet("GetAppStatusMode")]
        public AppState GetAppStatusMode()
        {
            AppState IsAppBrowserMode = AppState.Service;

            // True maps to Browser; false leaves the Service default.
            bool IsAppMode = FWAppObj.FWHost.PropertyBag.GetPropertyValue(PropertyItem.IsBrowserMode);
            if (IsAppMode) IsAppBrowserMode = AppState.Browser;

            return IsAppBrowserMode;
        }
        /// <summary>
        /// This property indicates the last set PDMode in Host UI Control (eg. Union_Tester or PDE_QC)
        /// Can be used in both Standalone & Gamut modes
        /// </summary>
        [HttpGet("GetPdModeStatus")]
        public PdState GetPdModeStatus()
        {
            // The last stored PD mode is returned as read from the property bag, with no fallback
            // value.
            PdState pdState = FWAppObj.FWHost.PropertyBag.GetPropertyValue(PropertyItem.LastSetPDAppMode);

            return pdState;
        }

    }
}
