/*
 * Exposes the HTTP endpoints a browser front end calls to read and change the host's state,
 * exchange message-box prompts and answers, run a controller self test and drive firmware updates.
 * Most actions read or write static state on FWAppObj.FWHost, ModuleHelper, ControllerHelper and
 * PD_Helper rather than instance fields, so a value set by one request is seen by later requests.
 * Prompts go out through FWHost.ShowMessage into UIMessage, which the client polls with
 * GetMessageBox, and answers come back through PutMessageBoxResponse, which fills
 * UIMessageResponse and invalidates the pending message. The system firmware endpoints show a
 * progress message, then take either the V_DPWR path (baseboard, then pcX) or the PPS, Eload,
 * baseboard sequence, with UpdatePopDesc gating each step, and finish with an empty-text message
 * on the same spinner id. The indexed endpoints select the controller with Set_ControllerIndex and
 * SetHardwareInfo before they do anything else.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Web;
using System.Windows.Forms;
using AppFrameWork;
using C2BrowserApp.Helpers;
using BeltaRex;
using Microsoft.AspNetCore.Cors;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Win32;
using Newtonsoft.Json;
using USB_PDModule;
using C2BrowserApp.Helpers.Controller_Self_Test;
using System.Reflection;

namespace C2BrowserApp.Controllers
{
    /// <summary>
    /// By the ASP.NET Core route convention, [controller] resolves to the class name without the
    /// Controller suffix, so every route below sits under api/App. The CORS policy named here must
    /// be registered at startup under the same name.
    /// </summary>
    [EnableCors("MyPolicy")]
    [Route("api/[controller]")]
    [ApiController]
    public class AppController : ControllerBase
    {
        
      
        #region Private Members

        /// <summary>
        ///     Stores Model Handler
        /// </summary>
        private readonly PropertyBag _propertyBag = ControllerHelper.PropertyBag;

        #endregion

        /// <summary>
        ///  Triggers from web API controller to get application state
        /// </summary>
        /// <returns></returns>
        [HttpGet("GetAppState")]
        public Models.StatusModel GetAppState()
        {
            
                // Builds a fresh model on every call from the host's current state and Ethernet
                // status, so each poll sees the live values and nothing is cached here.
                return new Models.StatusModel(FWAppObj.FWHost.HostState, FWAppObj.FWHost.EthernetConnectionStatus);

           
        }

        /// <summary>
        /// Triggers from Web API controller to get application mode
        /// </summary>
        /// <returns></returns>
        [HttpGet("GetAppMode")]
        public void GetAppMode()
        {
           
                // Despite the GET verb and the name, this writes rather than reads: every call
                // clears Host_APIState, which turns API mode off for later GetMessageBox polls,
                // and nothing is returned.
                FWAppObj.FWHost.Host_APIState = false;
          

        }

        /// <summary>
        /// Triggers from Web API controller to put application mode
        /// </summary>
        /// <param name="isAppModeCts"></param>
        /// <returns></returns>
        [HttpPut("PutAppMode/{isAppModeCts}")]
        public void PutAppMode(bool isAppModeCts)
        {

               // The route segment is bound to a bool, so the client sends "true" or "false" in
               // the path, and the value is stored as the shared API-mode flag.
               FWAppObj.FWHost.Host_APIState = isAppModeCts;
            // Blocks the request thread for two seconds after the flag is stored, so the client's
            // PUT completes no sooner than two seconds after the change.
            System.Threading.Thread.Sleep(2000);

        }

        /// <summary>
        ///  Get Messages from Host to Web Application
        /// </summary>
        /// <returns></returns>
        [HttpGet("GetMessageBox")]
        public WebUIMessage GetMessageBox()
        {
          

                // Stamps the pending message with the current API mode and host state before the
                // validity check, so even a message created earlier reports live values when it is
                // handed out.
                if (FWAppObj.FWHost.UIMessage != null)
                {
                    FWAppObj.FWHost.UIMessage.IsAppModeAPI = FWAppObj.FWHost.Host_APIState;
                    FWAppObj.FWHost.UIMessage.AppState = FWAppObj.FWHost.HostState;
                }
                
                // A null message, or one marked invalid by PutMessageBoxResponse, falls through to
                // a blank reply; for example, after the user answers a prompt, every later poll
                // gets the blank message until the host posts a new one.
                if ((FWAppObj.FWHost.UIMessage?.IsValid ?? false)) return FWAppObj.FWHost.UIMessage;

                    // The blank reply keeps WebUIMessage's default values and carries only the
                    // API-mode flag, so the client can tell that no prompt is pending while it
                    // still tracks the mode.
                    var m = new WebUIMessage();

                    if (FWAppObj.FWHost.Host_APIState) m.IsAppModeAPI = true;

                        return m;
          

        }

        /// <summary>
        /// The route segment chooses which setup image is shown and is also stored in
        /// ModuleHelper.EnableControllerSelfTestPopUp for other code to read; the test then runs
        /// once per RepeatNum, all on the request thread.
        /// </summary>
        [HttpGet("GetControllerSelfTest/{VerifyExternalTestSysCheckBox}")]
        public void GetControllerSelfTest(bool VerifyExternalTestSysCheckBox)
        {
            try
            {
                // Any application type other than C2_EPR returns at once, with no message shown
                // and no test run.
                if (FWAppObj.FWHost.ApplicationType != AppType.C2_EPR) return;

                ModuleHelper.EnableControllerSelfTestPopUp = VerifyExternalTestSysCheckBox;
                // The image shown defaults to the without-fixture picture and switches to the
                // with-fixture picture only when the checkbox value is true.
                string strImgName = "ImgControllerSelfTestWithoutFixture.jpg";
                if (ModuleHelper.EnableControllerSelfTestPopUp)
                {
                    strImgName = "ImgControllerSelfTestWithFixture.jpg";
                }


                FWAppObj.FWHost.ShowMessage("Controller Self Test setup info",
                                            strImgName, "", MessageBoxButtons.OK, MessageBoxIcon.Asterisk,
                                            MessageBoxDefaultButton.Button1, false, ResponseButton.No);

                int count = 1;

                // RepeatNum is read from the shared property bag and cast to int; a value that
                // fails the cast throws, and the catch below logs it without running any test.
                var valRepeatNum = FWAppObj.FWHost.PropertyBag.GetPropertyValue(PropertyItem.RepeatNum);
                // Values of 1 or less, including 0 and negatives, give one run; for example,
                // RepeatNum 3 sets count to 3 and the loop below runs the self test three times.
                if ((int)valRepeatNum > 1)
                {
                    count = (int)valRepeatNum;

                }
                else
                {
                    count = 1;
                }

                for (int i = 0; i < count; i++)
                {
                    // Each pass builds a new engine and runs the whole case list, so repeated runs
                    // share no engine state.
                    ControllerSelfTestExecution();

                }

            }
            catch (Exception ex)
            {
                // Exceptions are logged and not rethrown, so the HTTP caller still gets an empty
                // success response when setup or a run fails.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Debug, string.Format("{0} - {1}", MethodBase.GetCurrentMethod().Name, ex), (DebLogIdentifier.None));

            }
        }

        /// <summary>
        /// Runs one self-test pass between two progress messages on spinner id 11, holds the done
        /// text for three seconds and then clears it with an empty-text message on the same id.
        /// </summary>
        private static void ControllerSelfTestExecution()
        {
            try
            {

                FWAppObj.FWHost.ShowMessage("", "", "", MessageBoxButtons.OK, MessageBoxIcon.Asterisk, MessageBoxDefaultButton.Button1, false, ResponseButton.No, 400, 11, "Controller Self Test in progress. Please wait for few minutes");
                ControllerSelfTestEngine Engine = new ControllerSelfTestEngine();
                List<Models.ControllerSelfTestModel> lststattests = new List<Models.ControllerSelfTestModel>();
                // The engine runs synchronously, so this request, and the caller's loop above,
                // waits until every test case has finished.
                lststattests = Engine.ControllerSelfTestCaseExecution();
                FWAppObj.FWHost.ShowMessage("", "", "", MessageBoxButtons.OK, MessageBoxIcon.Asterisk, MessageBoxDefaultButton.Button1, false, ResponseButton.No, 400, 11, "Controller Self Test done");
                // Keeps "done" on screen for three seconds before the empty-text message replaces
                // it; without the pause the message would clear almost at once.
                Thread.Sleep(3000);
                FWAppObj.FWHost.ShowMessage("", "", "", MessageBoxButtons.OK, MessageBoxIcon.Asterisk, MessageBoxDefaultButton.Button1, false, ResponseButton.No, 400, 11, "");

            }
            catch (Exception ex)
            {
                // A failure inside one pass is logged here and swallowed, so the caller's loop
                // still goes on to the next repetition.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Debug, string.Format("{0} - {1}", MethodBase.GetCurrentMethod().Name, ex), (DebLogIdentifier.None));

            }
        }
        /// <summary>
        /// Returns true when an update should go ahead: at once when the expected and obtained
        /// versions differ, or when they match and the user answers Yes to the reupdate prompt; a
        /// No answer or any exception gives false.
        /// </summary>
        private bool UpdatePopDesc(ControllerFW CurrentFWName, bool IsVDPWRFwUpdate = false)
        {
            try
            {
                // The expected version comes from ModuleHelper's bundled firmware version fields,
                // and the obtained version from what ModuleHelper holds as read from the device.
                string expectedVersion = GetExpectedVersion(CurrentFWName);
                string obtainedVersion = GetObtainedVersion(CurrentFWName);

                return CheckAndUpdateFirmware(CurrentFWName, expectedVersion, obtainedVersion);
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Debug, string.Format("{0} - {1}", MethodBase.GetCurrentMethod().Name, ex), (DebLogIdentifier.None));
                return false;
            }
        }
        /// <summary>
        /// Picks the expected firmware version for a component; BaseBoard and BaseBoardVDPWR share
        /// FWversion, and PPS plus any value not listed falls through to PPSFWVersion.
        /// </summary>
        private string GetExpectedVersion(ControllerFW currentFWName)
        {
            switch (currentFWName)
            {
                case ControllerFW.Eload:
                    return ModuleHelper.EloadFWVersion;
                case ControllerFW.BaseBoard:
                case ControllerFW.BaseBoardVDPWR:
                    return ModuleHelper.FWversion;
                case ControllerFW.pcX:
                    return ModuleHelper.pcXFWVersion;
                default:
                    return ModuleHelper.PPSFWVersion;
            }
        }

        /// <summary>
        /// Keeps only the text before the first '/' and trims it; for example "2.3.1 / 0.9" becomes
        /// "2.3.1", and a string with no '/' is trimmed whole. A null version string throws here,
        /// and UpdatePopDesc turns that into false.
        /// </summary>
        private string GetObtainedVersion(ControllerFW currentFWName)
        {
            switch (currentFWName)
            {
                case ControllerFW.Eload:
                    return ModuleHelper.EloadversionObt.Split('/')[0].Trim();
                case ControllerFW.BaseBoard:
                case ControllerFW.BaseBoardVDPWR:
                    return ModuleHelper.FWversionObt.Split('/')[0].Trim();
                case ControllerFW.pcX:
                    return ModuleHelper.pcXFWVersionObt.Split('/')[0].Trim();
                default:
                    return ModuleHelper.PPSFWVersionObt.Split('/')[0].Trim();
            }
        }

        /// <summary>
        /// The comparison is an exact, case-sensitive string match, so "1.2" against "1.20" counts
        /// as different and the update goes ahead with no prompt; only an exact match asks the
        /// user.
        /// </summary>
        private bool CheckAndUpdateFirmware(ControllerFW currentFWName, string expectedVersion, string obtainedVersion)
        {
            if (expectedVersion == obtainedVersion)
            {
                string message = $"This controller test equipment is updated with the compatible {currentFWName.DeclaredName()} firmware version {obtainedVersion}, Click Yes to reupdate the firmware version {expectedVersion}.";
                // Sends a Yes/No prompt through the host and uses the reply's ResponseButton as
                // the decision.
                WebUIMessageReply reply = FWAppObj.FWHost.ShowMessage(message, "", $"{currentFWName.DeclaredName()} update", MessageBoxButtons.YesNo, MessageBoxIcon.Asterisk);

                // Logs whether the user chose to reupdate before the result is returned.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Debug, $"V-DPWR-EPR: Update Firmware {reply.ResponseButton == ResponseButton.Yes}", DebLogIdentifier.None);

                return reply.ResponseButton == ResponseButton.Yes;
            }
            // A version mismatch always means update, with no question asked.
            return true;
        }

        /// <summary>
        ///     Update FW trigger from Web API controller
        /// </summary>
        [HttpGet("GetUpdateSystemFirmware")]
        public void GetUpdateSystemFirmware()
        {
            try
            {

                // Show update firmware message
                FWAppObj.FWHost.ShowMessage("", "", "", MessageBoxButtons.OK, MessageBoxIcon.Asterisk, MessageBoxDefaultButton.Button1, false, ResponseButton.No, 400, 9, "System firmware update is in progress. Please wait for few minutes");

                // This overload has no controller index and always uses spinner id 9.
                int SpinnerID = 9;

                // Verify update fw query
                SystemUpdateHelper sysUpdateHelper = new SystemUpdateHelper();



                // In V_DPWR read mode the baseboard and pcX path runs instead and this method
                // returns at once; HandleVdpwrFirmwareUpdate sends its own closing message, so the
                // one at the end of this method isn't reached.
                if (FWAppObj.FWHost.AppReadmode == AppRegReadMode.V_DPWR)
                {
                    HandleVdpwrFirmwareUpdate(sysUpdateHelper, SpinnerID);
                    return;
                }


                // All three flags are true, so every branch below runs, in the fixed order PPS,
                // Eload, then baseboard.
                bool BaseboardClicked = true, EloadClicked = true, PPSClicked = true;
                // Both statuses start true, so a component the user declines still counts as true
                // when its status is passed to the baseboard update.
                bool c2G2EloadUpdateStatus = true, c2G2PPSUpdateStatus = true;
                if (PPSClicked)
                {
                    // Asks about PPS first; its update result is kept for the baseboard step.
                    bool isYesBtnResponsePPS = UpdatePopDesc(ControllerFW.PPS, false);
                    if (isYesBtnResponsePPS)
                    {
                        c2G2PPSUpdateStatus = sysUpdateHelper.UpdatePPSFW();
                    }
                    else { }
                }

                if (EloadClicked)
                {
                    // Eload is asked whatever happened with PPS, and its result is kept for the
                    // baseboard step.
                    bool isYesBtnResponseEload = UpdatePopDesc(ControllerFW.Eload, false);
                    if (isYesBtnResponseEload)
                    {
                        c2G2EloadUpdateStatus = sysUpdateHelper.UpdateEloadFW();
                    }
                    else { }
                }

                if (BaseboardClicked)
                {
                    bool isYesBtnResponseBaseboard = UpdatePopDesc(ControllerFW.BaseBoard, false);
                    if (isYesBtnResponseBaseboard)
                    {
                        // The baseboard update receives both earlier results, so PPS and Eload
                        // must be handled before it.
                        sysUpdateHelper.UpdateBaseBoardFW(c2G2EloadUpdateStatus, c2G2PPSUpdateStatus);
                    }
                    else { }
                }

                // Close update fw message
                FWAppObj.FWHost.ShowMessage("", "", "", MessageBoxButtons.OK, MessageBoxIcon.Asterisk, MessageBoxDefaultButton.Button1, false, ResponseButton.No, 400, 9, "");
            }

            catch (Exception ex)
            {
                // Any exception ends the sequence, leaving the closing message unsent, and is
                // logged at Error level; the HTTP caller still gets an empty success response.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, $"{MethodBase.GetCurrentMethod().Name} --> {ex}", DebLogIdentifier.None);
            }
        }


        /// <summary>
        /// Same sequence as the parameterless overload, but for a chosen controller; controller
        /// index 1 uses spinner id 13 and any other index uses 9.
        /// </summary>
        [HttpGet("GetUpdateSystemFirmware/{controllerIndex}")]
        public void GetUpdateSystemFirmware(int controllerIndex)
        {
            try
            {
                // The controller index and hardware info must be set first, because the version
                // reads and updates below act on whichever controller is selected.
                ControllerHelper.C2Controller.Set_ControllerIndex(controllerIndex);
            PD_Helper.SetHardwareInfo(controllerIndex);
                int SpinnerID = controllerIndex == 1 ? 13 : 9;

            // Show update firmware message
            FWAppObj.FWHost.ShowMessage("", "", "", MessageBoxButtons.OK, MessageBoxIcon.Asterisk, MessageBoxDefaultButton.Button1, false, ResponseButton.No, 400, SpinnerID, "System firmware update is in progress. Please wait for few minutes");

            

            // Verify update fw query
            bool BaseboardClicked = true, EloadClicked = true, PPSClicked = true;
            bool c2G2EloadUpdateStatus = true, c2G2PPSUpdateStatus = true;
            SystemUpdateHelper sysUpdateHelper = new SystemUpdateHelper();

                // The V_DPWR branch is checked after the progress message is shown, so that
                // message is already on screen when the V_DPWR handler takes over.
                if (FWAppObj.FWHost.AppReadmode == AppRegReadMode.V_DPWR)
                {
                    HandleVdpwrFirmwareUpdate(sysUpdateHelper, SpinnerID);
                    return;
                }
                // Same PPS, Eload, baseboard order as the other overload, with the same
                // default-true statuses passed on to the baseboard step.
                if (PPSClicked)
            {
                bool isYesBtnResponsePPS = UpdatePopDesc(ControllerFW.PPS, false);
                if (isYesBtnResponsePPS)
                {
                    c2G2PPSUpdateStatus = sysUpdateHelper.UpdatePPSFW();
                }
                else { }
            }

            if (EloadClicked)
            {
                bool isYesBtnResponseEload = UpdatePopDesc(ControllerFW.Eload, false);
                if (isYesBtnResponseEload)
                {
                    c2G2EloadUpdateStatus = sysUpdateHelper.UpdateEloadFW();
                }
                else { }
            }

            if (BaseboardClicked)
            {
                bool isYesBtnResponseBaseboard = UpdatePopDesc(ControllerFW.BaseBoard, false);
                if (isYesBtnResponseBaseboard)
                {
                    // The baseboard step receives the PPS and Eload results gathered above.
                    sysUpdateHelper.UpdateBaseBoardFW(c2G2EloadUpdateStatus, c2G2PPSUpdateStatus);
                }
                else { }
            }


            // Close update fw message
            FWAppObj.FWHost.ShowMessage("", "", "", MessageBoxButtons.OK, MessageBoxIcon.Asterisk, MessageBoxDefaultButton.Button1, false, ResponseButton.No, 400, SpinnerID, "");

            }

            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, $"{MethodBase.GetCurrentMethod().Name} --> {ex}", DebLogIdentifier.None);
            }
        }

        /// <summary>
        /// Writes baseboard firmware to the SD card; on failure it shows manual-update instructions
        /// and resets the controller if either the PPS or the Eload status is true, and on success
        /// it shows a success text on spinner id 9.
        /// </summary>
        private static void UpdateBaseBoardFW(bool c2G2EloadUpdateStatus, bool c2G2PPSUpdateStatus)
        {
            try
            {
                bool c2FwUpdateRes = false;
                #region BaseboardFW
                // Show update firmware message
                FWAppObj.FWHost.ShowMessage("", "", "", MessageBoxButtons.OK, MessageBoxIcon.Asterisk, MessageBoxDefaultButton.Button1, false, ResponseButton.No, 400, 9, "Firmware update is in progress. Please wait for few minutes");


                // The SD-card write decides which message is shown below.
                c2FwUpdateRes = ControllerHelper.FirmwareUpdateManager.UpdatedFWtoSDcard();

                // Verify fw udpate is successfully completed or not
                if (!c2FwUpdateRes)
                {
                    // The failure text has PD_Helper.ManualFWUpdateDesc appended, so that shared
                    // text must already describe the manual steps.
                    FWAppObj.FWHost.ShowMessage("Firmware update failed. Please update the firmware manually." + PD_Helper.ManualFWUpdateDesc,
                                                "C2FWUpdate.png", "Update " + FWAppObj.FWHost.StrApplicationName + " Firmware", MessageBoxButtons.OK,
                                                MessageBoxIcon.Asterisk, MessageBoxDefaultButton.Button1, false, ResponseButton.No);

                    // Reset happens when at least one status is true; for example PPS true and
                    // Eload false resets, while both false skips the reset.
                    if (c2G2PPSUpdateStatus || c2G2EloadUpdateStatus)
                    {
                        ControllerHelper.C2Controller.Reset_Controller();
                    }

                }
                else
                {
                    FWAppObj.FWHost.ShowMessage("", "", "", MessageBoxButtons.OK, MessageBoxIcon.Asterisk, MessageBoxDefaultButton.Button1, false, ResponseButton.No, 400, 9, "Successfully Updated");
                }
                #endregion
            }
            catch (Exception ex)
            {
                // Exceptions are logged and swallowed, so the caller gets no sign of failure from
                // this method.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, $"UpdateBaseBoardFW- {ex}", DebLogIdentifier.None);
            }

        }

        /// <summary>
        /// Updates Eload firmware only when the Eload SSBL version string passes CheckSSBLVersion;
        /// the returned value comes from the Update call alone, and the status query afterwards
        /// only adds a message and a log line.
        /// </summary>
        private static bool UpdateEloadFW(bool retryUpdate = true)
        {
            bool c2G2EloadUpdateRes;
            try
            {
                bool isSSBLVersion = false;
                // The SSBL version is read from the currently selected controller.
                string strEloadSSBL_Ver = ControllerHelper.C2Controller.Get_Eload_SSBL_Version();

                isSSBLVersion = CheckSSBLVersion(strEloadSSBL_Ver);

                if (isSSBLVersion == true)
                {


                    #region Eload

                    // Show update firmware message
                    FWAppObj.FWHost.ShowMessage("", "", "", MessageBoxButtons.OK, MessageBoxIcon.Asterisk, MessageBoxDefaultButton.Button1, false, ResponseButton.No, 400, 9, "Eload-Firmware update is in progress. Please wait for few minutes");

                    // The path is joined by plain concatenation, so AppDataFolder must end with a
                    // path separator for the file to be found.
                    string eloadTextFile = FWAppObj.FWHost.AppDataFolder + @"C2EPR_FWupdate\_Eload.txt";

                    // A missing file gives false and a failure message without any update attempt.
                    if (System.IO.File.Exists(eloadTextFile))
                    {
                        // The update result sets the return value and chooses between the success
                        // and failure messages below.
                        c2G2EloadUpdateRes = ControllerHelper.FirmwareUpdateManager.Update(eloadTextFile, Firmware_Selection.Eloadfw);

                        // Verify fw udpate is successfully completed or not
                        if (c2G2EloadUpdateRes)
                        {
                            FWAppObj.FWHost.ShowMessage("", "", "", MessageBoxButtons.OK, MessageBoxIcon.Asterisk, MessageBoxDefaultButton.Button1, false, ResponseButton.No, 400, 9, "Eload-Firmware Successfully Updated");

                        }
                        else
                        {

                            FWAppObj.FWHost.ShowMessage("Eload firmware update failed, Please verify the setup and try again.",
                                                        "Eload Firmware Update Failed", MessageBoxButtons.OK, MessageBoxIcon.Error,
                                                        MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly, true);
                        }

                        // Waits two seconds before asking the device for its write status.
                        ModuleHelper.WaitFor(2000);

                        // The status query runs after both success and failure; any value other
                        // than Success shows a file-related failure message.
                        SSBLWriteStatus eloadStatus = ControllerHelper.FirmwareUpdateManager.Get_PPS_Eload_Update_Status(Firmware_Selection.Eloadfw);
                        // The status is logged at Error level whatever its value.
                        FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "Get_PPS_Eload_Update_Status - Eload - " + eloadStatus.ToString(), DebLogIdentifier.None);

                        if (eloadStatus != SSBLWriteStatus.Success)
                        {
                            FWAppObj.FWHost.ShowMessage("Eload firmware update failed, Please verify the Eload File.",
                                                        "Eload Firmware Update Failed", MessageBoxButtons.OK, MessageBoxIcon.Error,
                                                        MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly, true);
                            if (retryUpdate)
                            {
                            }
                        }
                        else
                        {
                            // Reached only when the device reports Success.
                            FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "Retry UpdateEloadFW not required", DebLogIdentifier.None);
                        }


                    }
                    else
                    {
                        c2G2EloadUpdateRes = false;
                        FWAppObj.FWHost.ShowMessage("Eload firmware update failed, Please verify the Eload File.",
                                                    "Eload Firmware Update Failed", MessageBoxButtons.OK, MessageBoxIcon.Error,
                                                    MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly, true);
                    }
                    #endregion
                }
                else
                {
                    // A missing or malformed SSBL version ends the attempt with a setup-failure
                    // message and no update.
                    FWAppObj.FWHost.ShowMessage("Eload firmware update failed, Please verify the setup and try again.",
                                                "Eload Firmware Update Failed", MessageBoxButtons.OK, MessageBoxIcon.Error,
                                                MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly, true);
                    c2G2EloadUpdateRes = false;
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, $"UpdateEloadFW - {ex}", DebLogIdentifier.None);
                // Any exception makes the result false after it is logged.
                c2G2EloadUpdateRes = false;
            }
            return c2G2EloadUpdateRes;
        }

        /// <summary>
        /// Mirrors the Eload update for PPS: SSBL version check, file check, Update call, a
        /// two-second wait and a status query; the returned value comes from the Update call alone.
        /// </summary>
        private static bool UpdatePPSFW(bool retryUpdate = true)
        {
            bool c2G2PPSUpdateRes;
            try
            {
                bool isSSBLVersion = false;
                // The PPS SSBL version is read from the currently selected controller.
                string strPPSSSBL_Ver = ControllerHelper.C2Controller.Get_PPS_SSBL_Version();

                isSSBLVersion = CheckSSBLVersion(strPPSSSBL_Ver);

                if (isSSBLVersion == true)
                {
                    #region PPS
                    // Show update firmware message
                    FWAppObj.FWHost.ShowMessage("", "", "", MessageBoxButtons.OK, MessageBoxIcon.Asterisk, MessageBoxDefaultButton.Button1, false, ResponseButton.No, 400, 9, "PPS-Firmware update is in progress. Please wait for few minutes");

                    // Joined by plain concatenation, so AppDataFolder must end with a path
                    // separator.
                    string ppsTextFile = FWAppObj.FWHost.AppDataFolder + @"C2EPR_FWupdate\_PPS.txt";

                    // A missing PPS file gives false and a file-related failure message.
                    if (System.IO.File.Exists(ppsTextFile))
                    {
                        c2G2PPSUpdateRes = ControllerHelper.FirmwareUpdateManager.Update(ppsTextFile, Firmware_Selection.PPSfw);

                        // Verify fw udpate is successfully completed or not
                        if (c2G2PPSUpdateRes)
                        {
                            FWAppObj.FWHost.ShowMessage("", "", "", MessageBoxButtons.OK, MessageBoxIcon.Asterisk, MessageBoxDefaultButton.Button1, false, ResponseButton.No, 400, 9, "PPS-Firmware Successfully Updated");
                        }
                        else
                        {
                            FWAppObj.FWHost.ShowMessage("PPS firmware update failed, Please verify the  setup and try again.",
                                        "PPS Firmware Update Failed", MessageBoxButtons.OK, MessageBoxIcon.Error,
                                        MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly, true);

                        }

                        // Waits two seconds before asking for the PPS write status.
                        ModuleHelper.WaitFor(2000);

                        // A status other than Success shows a failure message even if Update
                        // returned true, while the returned value stays unchanged.
                        SSBLWriteStatus ppsStatus = ControllerHelper.FirmwareUpdateManager.Get_PPS_Eload_Update_Status(Firmware_Selection.PPSfw);
                        FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "Get_PPS_Eload_Update_Status - PPS - " + ppsStatus.ToString(), DebLogIdentifier.None);

                        if (ppsStatus != SSBLWriteStatus.Success)
                        {
                            FWAppObj.FWHost.ShowMessage("PPS firmware update failed, Please verify the PPS File.",
                                                        "PPS Firmware Update Failed", MessageBoxButtons.OK, MessageBoxIcon.Error,
                                                        MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly, true);
                            if (retryUpdate)
                            {
                            }
                        }
                        else
                        {
                            FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "Retry UpdatePPSFW not required", DebLogIdentifier.None);
                        }


                    }
                    else
                    {
                        c2G2PPSUpdateRes = false;
                        FWAppObj.FWHost.ShowMessage("PPS firmware update failed, Please verify the PPS File.",
                                                    "PPS Firmware Update Failed", MessageBoxButtons.OK, MessageBoxIcon.Error,
                                                    MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly, true);
                    }
                    #endregion

                }
                else
                {
                    // A failed SSBL check gives false and the setup-failure message with no update
                    // attempt.
                    c2G2PPSUpdateRes = false;
                    FWAppObj.FWHost.ShowMessage("PPS firmware update failed, Please verify the  setup and try again.",
                                                "PPS Firmware Update Failed", MessageBoxButtons.OK, MessageBoxIcon.Error,
                                                MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly, true);

                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, $"UpdatePPSFW - {ex}", DebLogIdentifier.None);
                // Any exception makes the result false after it is logged.
                c2G2PPSUpdateRes = false;
            }
            return c2G2PPSUpdateRes;
        }

        /// <summary>
        /// A version passes only when it contains an underscore and, once every underscore is
        /// removed, parses to a number above zero; for example "1_05" becomes "105" and passes,
        /// "105" fails for lack of an underscore, and "0_0" gives 0 and fails.
        /// </summary>
        private static bool CheckSSBLVersion(string SSBLVersion)
        {
            bool isSSBLVersion = false;
            try
            {
                if (!string.IsNullOrWhiteSpace(SSBLVersion))
                {

                    if (SSBLVersion.Contains("_"))
                    {
                        // Removes every underscore, not only the first, so "1_0_2" becomes "102".
                        SSBLVersion = SSBLVersion.Replace("_", "");
                        double PPSSSBL_Ver = 0;
                        // A failed parse leaves 0, which the check below rejects; double.TryParse
                        // without a culture argument uses the current culture's number format.
                        double.TryParse(SSBLVersion, out PPSSSBL_Ver);

                        if (PPSSSBL_Ver > 0.0)
                        {
                            isSSBLVersion = true;
                        }
                        else
                        {
                            isSSBLVersion = false;
                        }
                    }
                    else
                    {
                        isSSBLVersion = false;
                    }


                }
                else
                {
                    isSSBLVersion = false;
                }

            }
            catch (Exception ex)
            {
                // Any exception is logged, and the value set so far, false at that point, is
                // returned.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, $"{MethodBase.GetCurrentMethod().Name} -- {ex}", DebLogIdentifier.None);
            }
            return isSSBLVersion;
        }

        /// <summary>
        /// Selects the controller and then takes one of two Eload paths: for C2_EPR, the update
        /// file under C2EPR_EloadFWUpdate is pushed directly; for other types, the user is asked to
        /// connect the Eload USB port first.
        /// </summary>
        [HttpGet("GetUpdateEloadFirmware/{controllerIndex}")]
        public void GetUpdateEloadFirmware(int controllerIndex)
        {
            ControllerHelper.C2Controller.Set_ControllerIndex(controllerIndex);
            PD_Helper.SetHardwareInfo(controllerIndex);
            // Controller index 1 uses spinner id 13, and any other index uses 9.
            int SpinnerID =
            controllerIndex == 1 ? 13 : 9;

            // Show update firmware message
            FWAppObj.FWHost.ShowMessage("", "", "", MessageBoxButtons.OK, MessageBoxIcon.Asterisk, MessageBoxDefaultButton.Button1, false, ResponseButton.No, 400, SpinnerID, "Eload-Firmware update is in progress. Please wait for few minutes");

            if (FWAppObj.FWHost.ApplicationType == AppType.C2_EPR)
            {
                string eCARDText = FWAppObj.FWHost.AppDataFolder + @"C2EPR_EloadFWUpdate\_ELOAD.txt";
                bool eCARDRes = true;
                // Starts from true, but the Update result always replaces it and decides which
                // message follows.
                eCARDRes = ControllerHelper.FirmwareUpdateManager.Update(eCARDText, Firmware_Selection.Eloadfw);

                if (eCARDRes)
                {
                    // On success the user is told to power-cycle the controller, and then the
                    // spinner shows the success text.
                    FWAppObj.FWHost.ShowMessage("Eload firmware completed. Please power cycle the controller and start using it",
                                                "Eload Firmware Updated", MessageBoxButtons.OK, MessageBoxIcon.Asterisk,
                                                 MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly, true);
                    FWAppObj.FWHost.ShowMessage("", "", "", MessageBoxButtons.OK, MessageBoxIcon.Asterisk, MessageBoxDefaultButton.Button1, false, ResponseButton.No, 400, SpinnerID, "Successfully Updated");
                }
                else
                {
                    FWAppObj.FWHost.ShowMessage("Eload firmware update failed, Please verify the  setup and try again.",
                                                "Eload Firmware Update Failed", MessageBoxButtons.OK, MessageBoxIcon.Error,
                                     MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly, true);
                }

            }

            else
            {
                // Only this branch writes function start and stop entries to the debug log.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.FuncStart, MethodBase.GetCurrentMethod().Name + " - Start", (DebLogIdentifier.FunctionStartEnd));

                // The setup image prompt is OK/Cancel; the reply decides whether the Eload update
                // runs.
                WebUIMessageReply status = FWAppObj.FWHost.ShowMessage("Please refer above setup image and connect e-load firmware update USB port of C2 to the test PC using USB Mini-B cable where C2 Browser Application is running",
                                                              "EloadFWUpdate.png", "Update Eload Firmware", MessageBoxButtons.OKCancel,
                                                              MessageBoxIcon.Asterisk);

                // Cancel or any other reply skips the update, but the stop log entry and the
                // closing message still run.
                if (status.ResponseButton == ResponseButton.OK)
                {
                    ControllerHelper.FirmwareUpdateManager.UpdateEloadFw();
                }

                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.FuncStop, MethodBase.GetCurrentMethod().Name + " - Stop", (DebLogIdentifier.FunctionStartEnd));

                // Close update fw message
                FWAppObj.FWHost.ShowMessage("", "", "", MessageBoxButtons.OK, MessageBoxIcon.Asterisk, MessageBoxDefaultButton.Button1, false, ResponseButton.No, 400, SpinnerID);

            }
        }


        /// <summary>
        /// Selects the controller, asks the user to connect the firmware USB port, and on OK writes
        /// firmware to the SD card, subject to a rework check for C2 boards.
        /// </summary>
        [HttpGet("GetUpdateFirmware/{controllerIndex}")]
        public void GetUpdateFirmware(int controllerIndex)
        {
            ControllerHelper.C2Controller.Set_ControllerIndex(controllerIndex);
            PD_Helper.SetHardwareInfo(controllerIndex);
            FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.FuncStart, MethodBase.GetCurrentMethod().Name + " - Start", (DebLogIdentifier.FunctionStartEnd));
            // Show update firmware message
            int SpinnerID = controllerIndex == 1 ? 13 : 9;

            FWAppObj.FWHost.ShowMessage("", "", "", MessageBoxButtons.OK, MessageBoxIcon.Asterisk, MessageBoxDefaultButton.Button1, false, ResponseButton.No, 400, SpinnerID, "Firmware update is in progress. Please wait for few minutes");

            // OK/Cancel prompt with a setup image; only OK goes on to the update.
            var dialogRes = FWAppObj.FWHost.ShowMessage("Please refer above setup image and connect firmware update USB port of C2 to the test PC using standard USB Type-B cable where C2 Browser Application is running",
                                      "C2FWUpdate.png", "Update C2 Firmware", MessageBoxButtons.OKCancel,
                                      MessageBoxIcon.Asterisk);

            if (dialogRes.ResponseButton == ResponseButton.OK)
            {
                bool c2FwUpdateRes = false;


                // For AppType.C2 the write runs only when FRAMRev is at least 3 and bit 7 of
                // Base_Board_Rework4 is set; every other application type always attempts it.
                if ((FWAppObj.FWHost.ApplicationType == AppType.C2))
                {
                    if (PD_Helper.BoardCaliData.FRAMRev >= 3)
                    {
                        // Bit 7 is shifted down and masked; for example a Rework4 of 0x80 gives 1
                        // and the write runs, while 0x7F gives 0, the result stays false and the
                        // manual-update message appears.
                        if (((PD_Helper.BoardCaliData.C2ReworkInformation.Base_Board_Rework4 >> 7) & 0x01) == 1)
                            c2FwUpdateRes = ControllerHelper.FirmwareUpdateManager.UpdatedFWtoSDcard();
                    }
                }
                else
                    c2FwUpdateRes = ControllerHelper.FirmwareUpdateManager.UpdatedFWtoSDcard();


                // A skipped write counts the same as a failed one, since c2FwUpdateRes keeps its
                // initial false.
                if (!c2FwUpdateRes)
                {
                    // The replacement is stored back into the shared PD_Helper.ManualFWUpdateDesc,
                    // so every later reader of that text sees the changed wording.
                    PD_Helper.ManualFWUpdateDesc = PD_Helper.ManualFWUpdateDesc.Replace("C2-EPR", "C2");
                    FWAppObj.FWHost.ShowMessage("Firmware update failed. Please update the firmware manually." + PD_Helper.ManualFWUpdateDesc,
                                                "C2FWUpdate.png", "Update C2 Firmware", MessageBoxButtons.OK,
                                                MessageBoxIcon.Asterisk, MessageBoxDefaultButton.Button1);

                }
                else
                {
                    FWAppObj.FWHost.ShowMessage("", "", "", MessageBoxButtons.OK, MessageBoxIcon.Asterisk, MessageBoxDefaultButton.Button1, false, ResponseButton.No, 400, SpinnerID, "Successfully Updated");
                }
            }

           
            // Sent on every path, OK or Cancel, success or failure, to close the progress display.
            FWAppObj.FWHost.ShowMessage("", "", "", MessageBoxButtons.OK, MessageBoxIcon.Asterisk, MessageBoxDefaultButton.Button1, false, ResponseButton.No, 400, SpinnerID, "");


            FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.FuncStop, MethodBase.GetCurrentMethod().Name + " - Stop", (DebLogIdentifier.FunctionStartEnd));
        }
        /// <summary>
        ///     Put MessageBox Response from User
        /// </summary>
        [HttpPut("PutMessageBoxResponse")]
        public void PutMessageBoxResponse([FromBody] WebUIMessageReply reply)
        {

            // Records the user's answer to the pending prompt; once UIMessage is marked invalid,
            // GetMessageBox stops returning it and hands out blank messages instead.
            FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.FuncStart, MethodBase.GetCurrentMethod().Name + " - Start", (DebLogIdentifier.FunctionStartEnd));

            if (FWAppObj.FWHost.UIMessage != null)
            {
                FWAppObj.FWHost.UIMessage.IsValid = false;
            }

            FWAppObj.FWHost.UIMessageResponse.UserTextBoxInput = reply.UserTextBoxInput;
            FWAppObj.FWHost.UIMessageResponse.SelectedComboBoxValue = reply.SelectedComboBoxValue;
            FWAppObj.FWHost.UIMessageResponse.requiredInputsObj = reply.requiredInputsObj;
            // The button is converted through its declared name; if parsing fails, Enum.TryParse
            // leaves the default ResponseButton value.
            Enum.TryParse(reply.ResponseButton.DeclaredName(), out ResponseButton parsedResponseButton);
            FWAppObj.FWHost.UIMessageResponse.ResponseButton = parsedResponseButton;
            // Set only after every reply field has been copied, so whatever checks HasResponse
            // finds the answer already filled in.
            FWAppObj.FWHost.UIMessageResponse.HasResponse = true;

            FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.FuncStop, MethodBase.GetCurrentMethod().Name + " - Stop", (DebLogIdentifier.FunctionStartEnd));
        }

        /// <summary>
        ///  Get software version name
        /// </summary>
        /// <returns></returns>
        [HttpGet("GetSoftwareVersion")]
        public string GetSwVersion()
        {
            FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.FuncStart, MethodBase.GetCurrentMethod().Name + " - Start", (DebLogIdentifier.FunctionStartEnd));
            // The version string comes from ModuleHelper; the start and stop log lines around it
            // only trace the call.
            string SWVersion = ModuleHelper.GetSWVersion();

            FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.FuncStop, MethodBase.GetCurrentMethod().Name + " - Stop", (DebLogIdentifier.FunctionStartEnd));
            return SWVersion;
        }


        [HttpGet("GetDisablePopUpStatus")]
        public bool GetDisablePopUpStatus()
        {
            // Returns the shared flag that PutDisablePopUpStatus sets.
            return FWAppObj.FWHost.IsPopUpDisabled;
        }

        [HttpPut("PutDisablePopUpStatus/{disableStatus}")]
        public void PutDisablePopUpStatus(bool disableStatus)
        {
            try
            {
                // Stores the flag on the host, where GetDisablePopUpStatus reads it back for every
                // client.
                FWAppObj.FWHost.IsPopUpDisabled = disableStatus;
            }
            catch (Exception ex)
            {
                // Only the exception message is logged, without its stack trace.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Debug, ex.Message);
            }

        }



        [HttpGet("GetUpdatePdApiHandlers")]
        public void GetUpdatePdApiHandlers()
        {
        }

        /// <summary>
        /// Builds a JSON object that maps each PDAppMode description to its declared name; on any
        /// exception it logs the error and returns an empty string.
        /// </summary>
        [HttpGet("GetMoiFields")]
        public string GetMoiFields()
        {
            Dictionary<string, string> keyValuePairs = new Dictionary<string, string>();
            string strResult = "";

            try
            {
                // Enum.GetValues lists members in order of their underlying values, so that order
                // decides which entry wins below.
                foreach (PDAppMode item in Enum.GetValues(typeof(PDAppMode)))
                {
                    // Descriptions that repeat keep the first member only; for example, two modes
                    // sharing one description yield a single key that maps to the earlier member's
                    // name.
                    if (!keyValuePairs.ContainsKey(EnumHelper.GetEnumDescription(item)))
                    {
                        keyValuePairs.Add(EnumHelper.GetEnumDescription(item), item.DeclaredName());
                    }


                }
                // Indented formatting only adds whitespace; the client receives the mapping as a
                // JSON string.
                strResult = JsonConvert.SerializeObject(keyValuePairs, Formatting.Indented);

            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, $"GetMoiFields() -->>{ex}");
            }

            return strResult;
        }

        [HttpPut("PutProjectFolderName/{PutProjectFolderName}")]
        public void PutProjectFolderName(string PutProjectFolderName)
        {
            FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.FuncStart, MethodBase.GetCurrentMethod().Name + " - Start", (DebLogIdentifier.FunctionStartEnd));
            // ModuleHelper applies the name first, and the property bag then stores
            // ModuleHelper.TestProjectName rather than the raw route value, so the two stay in
            // step.
            ModuleHelper.UpdateProjectFolderName(PutProjectFolderName);
            FWAppObj.FWHost.PropertyBag.UpdateProperty(PropertyItem.ProjectName, ModuleHelper.TestProjectName);
            FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.FuncStop, MethodBase.GetCurrentMethod().Name + " - Stop", (DebLogIdentifier.FunctionStartEnd));

        }

        /// <summary>
        /// Registered for HTTP PUT although its name says Get, so clients must send a PUT to this
        /// route.
        /// </summary>
        [HttpPut("GetProjectFolderName")]
        public string GetProjectFolderName()
        {
            FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.FuncStart, MethodBase.GetCurrentMethod().Name + " - Start", (DebLogIdentifier.FunctionStartEnd));
            string r = "New Project";
            // The "New Project" default is always replaced by the property-bag value.
            r = _propertyBag.GetPropertyValue(PropertyItem.ProjectName);
            // Reading the name also pushes it back into ModuleHelper, so a GET-style call resyncs
            // the project folder with the stored name.
            ModuleHelper.UpdateProjectFolderName(r);
            FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.FuncStop, MethodBase.GetCurrentMethod().Name + " - Stop", (DebLogIdentifier.FunctionStartEnd));
            return r;

        }

        [HttpGet("GetDebugLogs")]
        public async Task<ActionResult> GetDebugLogs()
        {
            FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.FuncStart, MethodBase.GetCurrentMethod().Name + " - Start", (DebLogIdentifier.FunctionStartEnd));

            // When the log file doesn't exist, the method returns null and writes no stop entry to
            // the log.
            if (System.IO.File.Exists(FWAppObj.FWHost.DebugFileName))
            {

                var memStream = new System.IO.MemoryStream();

                // The whole file is copied into memory and the file stream is disposed before the
                // response is built, so the file isn't held open while the download streams.
                using (var stream = new System.IO.FileStream(FWAppObj.FWHost.DebugFileName, System.IO.FileMode.Open))
                {
                    await stream.CopyToAsync(memStream);
                }

                // Rewinds the copy to its start; without this the stream would sit at its end and
                // the download would be empty.
                memStream.Seek(0, System.IO.SeekOrigin.Begin);

                // Sent as a generic binary download under the log file's own name.
                FileStreamResult streamret = File(memStream, "application/octet-stream", System.IO.Path.GetFileName(FWAppObj.FWHost.DebugFileName));
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.FuncStop, MethodBase.GetCurrentMethod().Name + " - Stop", (DebLogIdentifier.FunctionStartEnd));
                return streamret;
            }

            return null;
        }

        [HttpGet("GetURLVersionExtension")]
        public string GetURLVersionExtension()
        {
            // Prefixes the UI version with "v"; for example UIVersion "3.2" gives "v3.2".
            string strFinalHoststate = "v" + FWAppObj.FWHost.UIVersion;

            return strFinalHoststate;
        }

        [HttpGet("GetAppStatusMode")]
        public AppState GetAppStatusMode()
        {
            // Defaults to Cablesetup and switches to Cts only when the IsAppModeCTS property is
            // true.
            AppState appState = AppState.Cablesetup;

            bool isAppmodeCTS = FWAppObj.FWHost.PropertyBag.GetPropertyValue(PropertyItem.IsAppModeCTS);

            if (isAppmodeCTS) appState = AppState.Cts;
            return appState;
        }

        [HttpGet("GetPdModeStatus")]
        public PdState GetPdModeStatus()
        {

            // Returns the PdState currently stored in the shared property bag.
            return FWAppObj.FWHost.PropertyBag.GetPropertyValue(PropertyItem.PdState);

        }

        /// <summary>
        /// Connects the engine to the tester at the given address and answers the connection status,
        /// the identity the engine stored for this controller (firmware / e-load version, serial) and
        /// the board's calibration status and dates the connect decoded from its FRAM.
        /// </summary>
        [HttpPut("PutC2Connection")]
        public Models.ConnectionSetupInfo PutC2Connection([FromBody] Models.C2AddressModel address)
        {
            // The status is read after this call, so it reflects whatever the initialisation
            // stored in the property bag.
            ControllerHelper.C2Engine.InitializeC2HWComm(address.IPAddress);
            // Both calibration dates start at DateTime.MinValue and keep it unless the connected
            // branch below fills them.
            Models.ConnectionSetupInfo info = new Models.ConnectionSetupInfo(DateTime.MinValue, DateTime.MinValue) { TesterIpAddress = address.IPAddress };
            C2HWConnStatus status = _propertyBag.GetPropertyValue(PropertyItem.C2HWConnStatus);
            info.TesterStatus = status.ToString();
            TesterConnectionSetupInfo tester;
            // Needs both a Connected status and a stored entry for the host's current controller
            // index; without an entry, TesterStatus can say Connected while the version, serial
            // and calibration fields stay unset.
            if (status == C2HWConnStatus.Connected && ModuleHelper.TstConnectionSetupInfostore.TryGetValue(FWAppObj.FWHost.Controller_Index, out tester))
            {
                info.FirmwareVersion = tester.FirmwareVersion;
                info.SerialNumber = tester.SerialNumber;
                info.Calibration_St_Date = PD_Helper.BoardCaliData.Systemdata.Calibration_Date;
                info.Calibration_Sp_Date = PD_Helper.BoardCaliData.Systemdata.Calibration_Due;
                info.BoardCalibration = EnumHelper.GetEnumDescription(PD_Helper.BoardCaliData.Systemdata.calibStatus);
            }
            return info;
        }

        /// <summary>
        /// Runs the V_DPWR update in two gated steps, baseboard then pcX, resets the controller
        /// after a successful pcX update or after a baseboard-only success, and closes the spinner
        /// given by the caller.
        /// </summary>
        private void HandleVdpwrFirmwareUpdate(SystemUpdateHelper helper, int spinnerId)
        {

            // Passes true for the second parameter, but UpdatePopDesc's decision depends only on
            // the BaseBoard version comparison and the user's answer.
            bool Res = UpdatePopDesc(ControllerFW.BaseBoard, true);
            bool c2VDpwrBaseFwUpdateRes = false;
            if (Res)
            {
                c2VDpwrBaseFwUpdateRes = helper.UpdateBaseboardFwVDPWR();

                if (c2VDpwrBaseFwUpdateRes)
                {
                    // Waits two seconds after a successful baseboard update before showing the
                    // success text.
                    FWAppObj.FWHost.WaitFor(2000);
                    FWAppObj.FWHost.ShowMessage("", "", "", MessageBoxButtons.OK, MessageBoxIcon.Asterisk, MessageBoxDefaultButton.Button1, false, ResponseButton.No, 400, spinnerId, "Successfully Updated");

                }
                else
                {
                    FWAppObj.FWHost.ShowMessage("Firmware update failed. Please verify the setup and try again.", "", "Update " + FWAppObj.FWHost.StrApplicationName + " Firmware", MessageBoxButtons.OK,
                                                    MessageBoxIcon.Asterisk, MessageBoxDefaultButton.Button1, false, ResponseButton.No);


                }
            }
            // The pcX prompt runs whether or not the baseboard step succeeded or was declined.
            bool Res1 = UpdatePopDesc(ControllerFW.pcX, true);

            bool c2VDpwrPCXFwUpdateRes = false;
            if (Res1)
            {

                c2VDpwrPCXFwUpdateRes = helper.UpdatePCXFirmwareVDPWR();

                if (c2VDpwrPCXFwUpdateRes)
                {
                    // A successful pcX update resets the controller before showing its success
                    // text.
                    ControllerHelper.C2Controller.Reset_Controller();
                    FWAppObj.FWHost.ShowMessage("", "", "", MessageBoxButtons.OK, MessageBoxIcon.Asterisk, MessageBoxDefaultButton.Button1, false, ResponseButton.No, 400, spinnerId, "pcX Firmware Successfully Updated");
                }
                else
                {
                    FWAppObj.FWHost.ShowMessage("pcX firmware update failed. Please verify the setup and try again.",
                                                              "", "Update " + FWAppObj.FWHost.StrApplicationName + " Firmware", MessageBoxButtons.OK,
                                                               MessageBoxIcon.Asterisk, MessageBoxDefaultButton.Button1, false, ResponseButton.No);

                }
            }
            // Covers a baseboard success without a pcX success; for example, baseboard succeeds
            // and pcX is declined or fails gives the reboot message and a reset, both succeeding
            // relies on the pcX reset above, and a failed baseboard adds no reset here.
            if (!c2VDpwrPCXFwUpdateRes && c2VDpwrBaseFwUpdateRes)
            {

                FWAppObj.FWHost.ShowMessage("Firmware updated successfully. Please wait until the tester has rebooted to power the controller.", null, MessageBoxButtons.OK, MessageBoxIcon.Asterisk,
                                            MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly, true);
                ControllerHelper.C2Controller.Reset_Controller();
            }
            // Closes the progress display on every path through this method, using the spinner id
            // passed in by the caller.
            FWAppObj.FWHost.ShowMessage("", "", "", MessageBoxButtons.OK, MessageBoxIcon.Asterisk, MessageBoxDefaultButton.Button1, false, ResponseButton.No, 400, spinnerId, "");

        }
    }
}
