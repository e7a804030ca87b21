/*
 * Runs controller firmware updates for the desktop app and reports each result through host
 * message boxes and the debug log. The PPS and Eload paths read that module's SSBL version from
 * the controller and pass it through CheckSSBLVersion, which lets a fixed set of controller IDs
 * skip the version test. They then push a firmware file from the app-data folder and, when the
 * SSBL version is 30 or more, read back a write status. Other methods copy baseboard firmware to
 * an SD card, upload the files named in a JSON resource over the controller's network link, poll a
 * pcX update until it ends or ten minutes pass, and dump saved FRAM bytes to a text file. Each
 * public method catches and logs exceptions instead of letting them reach the caller.
 */
using C2BrowserApp.Helpers;
using AppFrameWork;
using SelvaDex;
using BeltaRex;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using USB_PDModule;

namespace C2BrowserApp.Helpers
{
    /// <summary>
    /// Holds no fields of its own. Every call reads controller and host state through static
    /// helpers, so any instance behaves the same as any other.
    /// </summary>
    public class SystemUpdateHelper
    {
        /// <summary>
        /// Controller index passed to the "in progress" messages. It is 13 when the host's
        /// Controller_Index is 1 and 9 for any other index. The success messages and the pcX
        /// progress message pass 9 directly and do not use this value.
        /// </summary>
        private int SpinnerId
        {
            get
            {
                return (FWAppObj.FWHost.Controller_Index == 1) ? 13 : 9;
            }
        }
        #region Constructor
        public SystemUpdateHelper() { }
        #endregion
        /// <summary>
        /// Returns true only when the property bag's Controller_ID exactly matches one of the
        /// twenty IDs below. List.Contains uses default string equality, so the match is
        /// case-sensitive. A null ID gives false. A non-string value makes the cast throw, and the
        /// catch logs it and returns false.
        /// </summary>
        private bool skipSSBLVersionCheck_Controller()
        {
            bool skipSSbl = false;
            List<string> UTCLIst = new List<string>();
            try
            {
                UTCLIst.Add("BRIVATRA-C2-EPR-2021005");
                UTCLIst.Add("BRIVATRA-C2-EPR-2021010");
                UTCLIst.Add("BRIVATRA-C2-EPR-2021012");
                UTCLIst.Add("BRIVATRA-C2-EPR-2021014");
                UTCLIst.Add("BRIVATRA-C2-EPR-2021015");
                UTCLIst.Add("BRIVATRA-C2-EPR-2021018");
                UTCLIst.Add("BRIVATRA-C2-EPR-2021020");
                UTCLIst.Add("BRIVATRA-C2-EPR-2021022");
                UTCLIst.Add("BRIVATRA-C2-EPR-2021023");
                UTCLIst.Add("BRIVATRA-C2-EPR-2021024");
                UTCLIst.Add("BRIVATRA-C2-EPR-2021025");
                UTCLIst.Add("BRIVATRA-C2-EPR-2021004");
                UTCLIst.Add("BRIVATRA-C2-EPR-2021008");
                UTCLIst.Add("BRIVATRA-C2-EPR-2021009");
                UTCLIst.Add("BRIVATRA-C2-EPR-2021011");
                UTCLIst.Add("BRIVATRA-C2-EPR-2021013");
                UTCLIst.Add("BRIVATRA-C2-EPR-2021017");
                UTCLIst.Add("BRIVATRA-C2-EPR-2021021");
                UTCLIst.Add("BRIVATRA-C2-EPR-2021003");
                UTCLIst.Add("BRIVATRA-C2-EPR-2021019");

                // The ID is read from the property bag on every call and is not cached, so a
                // change in the bag takes effect on the next check.
                object pbCaliData = FWAppObj.FWHost.PropertyBag.GetPropertyValue(PropertyItem.Controller_ID);

                if (pbCaliData != null)
                {
                    {
                        {
                            if (UTCLIst.Contains(((string)pbCaliData)))
                            {
                                skipSSbl = true;
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, string.Format("{0} - {1}", MethodBase.GetCurrentMethod().Name, ex), DebLogIdentifier.BrowserApp);
            }
            return skipSSbl;
        }

        /// <summary>
        /// The version string must contain an underscore. All underscores are removed and the rest
        /// is parsed as a double, and any positive result passes. With checkVersionGreaterThan3 the
        /// value must also be at least 30. Examples: "3_0" becomes 30.0 and passes both checks;
        /// "2_9" becomes 29 and passes only the basic check; "1_2_3" becomes 123; "3.1" has no
        /// underscore and fails.
        /// </summary>
        public bool SSBLVersionCheck(string SSBLVersion, bool checkVersionGreaterThan3)
        {
            bool canDoUpdate = false;
            try
            {
                if (!string.IsNullOrWhiteSpace(SSBLVersion))
                {
                    if (SSBLVersion.Contains("_"))
                    {
                        {
                            SSBLVersion = SSBLVersion.Replace("_", "");
                            double dSSBlVer = 0;
                            // The TryParse result is ignored. A failed parse leaves the value at
                            // 0, which falls through to the false branch below. The parse uses the
                            // current culture's number format.
                            double.TryParse(SSBLVersion, out dSSBlVer);
                            if (dSSBlVer > 0)
                            {
                                canDoUpdate = true;
                                if (checkVersionGreaterThan3)
                                {
                                    if (dSSBlVer >= 30.0)
                                    {
                                        canDoUpdate = true;
                                    }
                                    else
                                    {
                                        canDoUpdate = false;
                                    }
                                }
                            }
                            else
                            {
                                canDoUpdate = false;
                            }
                        }
                    }
                    else
                    {
                        canDoUpdate = false;
                    }
                }
                else
                {
                    canDoUpdate = false;
                }
            }
            catch (System.Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, string.Format("{0} - {1}", MethodBase.GetCurrentMethod().Name, ex), DebLogIdentifier.BrowserApp);
            }
            return canDoUpdate;
        }
        /// <summary>
        /// Gate used by both module updates. A listed controller ID passes no matter what the
        /// version is, even when it is null or empty. Any other controller gets the basic
        /// positive-number check, without the 30 threshold.
        /// </summary>
        public bool CheckSSBLVersion(string SSBLVersion)
        {
            bool canDoUpdate = false;
            try
            {
                {
                    bool skipSSbl = skipSSBLVersionCheck_Controller();
                    if (skipSSbl)
                    {
                        // The assignment and the return happen together, so the version string is
                        // not examined at all for listed controllers.
                        return canDoUpdate = true;
                    }
                    {
                        canDoUpdate = SSBLVersionCheck(SSBLVersion, false);
                    }
                }
            }
            catch (System.Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, string.Format("{0} -- {1}", MethodBase.GetCurrentMethod().Name, ex), DebLogIdentifier.BrowserApp);
            }
            return canDoUpdate;
        }
        /// <summary>
        /// Flow: read the PPS SSBL version, gate it, show a progress message, flash _PPS.txt
        /// through FirmwareUpdateManager.Update, report the result, wait, then for SSBL 30 or
        /// higher read the write status back. The return value is the Update result. It is false
        /// when the gate fails, the file is missing or an exception occurs.
        /// </summary>
        public bool UpdatePPSFW(bool retryUpdate = true)
        {
            bool status = false;
            try
            {
                {
                    bool canDoUpdate = false;
                    // The version is read once, before flashing, and reused below. The
                    // 30-or-higher readback decision is therefore based on the SSBL version from
                    // before the update.
                    string SSBLVersion = ControllerHelper.C2Controller.Get_PPS_SSBL_Version();
                    canDoUpdate = CheckSSBLVersion(SSBLVersion);
                    if (canDoUpdate)
                    {
                        FWAppObj.FWHost.ShowMessage(InfoTitle: "", InfoDescription: "", InfoImageName: "", InfoButtons: MessageBoxButtons.OK, InfoIcon: MessageBoxIcon.Asterisk,
                                    InfoDefaultButton: MessageBoxDefaultButton.Button1, InfoRight2Left: false,
                                    ButtonVisiblity: ResponseButton.Cancel, BoxWidth: 400, ControllerIndex: SpinnerId, showConfirmation: false,
                                    Message: "PPS-Firmware update is in progress. Please wait for few minutes");
                        // Plain string concatenation, so AppDataFolder must already end with a
                        // path separator for the file to sit inside that folder.
                        string pFw_loc = FWAppObj.FWHost.AppDataFolder + "C2EPR_FWupdate\\_PPS.txt";
                        if (File.Exists(pFw_loc))
                        {
                            // This call's boolean is what the method returns. Only Update decides
                            // it; the readback further down does not change it.
                            status = ControllerHelper.FirmwareUpdateManager.Update(pFw_loc, Firmware_Selection.PPS);
                            if (status)
                            {
                                FWAppObj.FWHost.ShowMessage(InfoTitle: "", InfoDescription: "", InfoImageName: "", InfoButtons: MessageBoxButtons.OK, InfoIcon: MessageBoxIcon.Asterisk,
                                 InfoDefaultButton: MessageBoxDefaultButton.Button1, InfoRight2Left: false,
                                 ButtonVisiblity: ResponseButton.Cancel, BoxWidth: 400, ControllerIndex: 9, showConfirmation: false,
                                 Message: "PPS-Firmware Successfully Updated");
                            }
                            else
                            {
                                FWAppObj.FWHost.ShowMessage("PPS firmware update failed, Please verify the  setup and try again.","PPS Firmware Update Failed", MessageBoxButtons.OK, MessageBoxIcon.Error, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly, true);
                            }
                            // The two-second pause runs after both the success and the failure
                            // message, before the controller is asked for its write status.
                            ModuleHelper.WaitFor(2000);
                            // The readback only happens when the pre-update version parses to 30
                            // or more. A listed controller that passed the gate with a null or
                            // underscore-free version skips the readback, because this stricter
                            // check returns false for it.
                            if (SSBLVersionCheck(SSBLVersion, true))
                            {
                                {
                                    SSBLWriteStatus pFw_Update_Status = ControllerHelper.FirmwareUpdateManager.Get_PPS_Eload_Update_Status(Firmware_Selection.PPS);
                                    FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "Get_PPS_Eload_Update_Status - PPS - " + pFw_Update_Status.ToString(), DebLogIdentifier.BrowserApp);
                                    // A status other than SSBLWriteSuccess only shows a message.
                                    // It leaves the status value returned by this method
                                    // unchanged.
                                    if (pFw_Update_Status != SSBLWriteStatus.SSBLWriteSuccess)
                                    {
                                        FWAppObj.FWHost.ShowMessage("PPS firmware update failed, Please verify the PPS File.", "PPS Firmware Update Failed", MessageBoxButtons.OK, MessageBoxIcon.Error, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly, true);
                                    }
                                    else
                                    {
                                        FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "Retry UpdatePPSFW not required", DebLogIdentifier.BrowserApp);
                                    }
                                }
                            }
                        }
                        else
                        {
                            status = false;
                            FWAppObj.FWHost.ShowMessage("PPS firmware update failed, Please verify the PPS File.", "PPS Firmware Update Failed", MessageBoxButtons.OK, MessageBoxIcon.Error, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly, rigthToLeft: true);
                        }
                    }
                    else
                    {
                        {
                            status = false;
                            FWAppObj.FWHost.ShowMessage("PPS firmware update failed, Please verify the  setup and try again.","PPS Firmware Update Failed", MessageBoxButtons.OK, MessageBoxIcon.Error, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly, rigthToLeft: true);

                        }
                    }
                }
            }
            catch (System.Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, string.Format("UpdatePPSFW - {0}", ex), DebLogIdentifier.BrowserApp);
                status = false;
            }
            return status;
        }
        /// <summary>
        /// Same sequence as UpdatePPSFW, but using the Eload SSBL version, the _Eload.txt file and
        /// Firmware_Selection.Eload. Status has no initial value, but every branch and the catch
        /// assign it before the return.
        /// </summary>
        public bool UpdateEloadFW(bool retryUpdate = true)
        {
            bool status;
            try
            {
                {
                    bool canDoUpdate = false;
                    // Read before flashing, like the PPS path, so the readback decision below
                    // reflects the old SSBL version.
                    string SSBLVersion = ControllerHelper.C2Controller.Get_Eload_SSBL_Version();
                    canDoUpdate = CheckSSBLVersion(SSBLVersion);
                    if (canDoUpdate)
                    {
                        FWAppObj.FWHost.ShowMessage(InfoTitle: "", InfoDescription: "", InfoImageName: "", InfoButtons: MessageBoxButtons.OK, InfoIcon: MessageBoxIcon.Asterisk,
                                    InfoDefaultButton: MessageBoxDefaultButton.Button1, InfoRight2Left: false,
                                    ButtonVisiblity: ResponseButton.Cancel, BoxWidth: 400, ControllerIndex: SpinnerId, showConfirmation: false,
                                    Message: "Eload-Firmware update is in progress. Please wait for few minutes");

                        // Depends on AppDataFolder ending with a separator, as in the PPS path.
                        string EloadFw_loc = FWAppObj.FWHost.AppDataFolder + "C2EPR_FWupdate\\_Eload.txt";
                        if (File.Exists(EloadFw_loc))
                        {
                            status = ControllerHelper.FirmwareUpdateManager.Update(EloadFw_loc, Firmware_Selection.Eload);
                            if (status)
                            {
                                FWAppObj.FWHost.ShowMessage(InfoTitle: "", InfoDescription: "", InfoImageName: "", InfoButtons: MessageBoxButtons.OK, InfoIcon: MessageBoxIcon.Asterisk,
                                    InfoDefaultButton: MessageBoxDefaultButton.Button1, InfoRight2Left: false,
                                    ButtonVisiblity: ResponseButton.Cancel, BoxWidth: 400, ControllerIndex: 9, showConfirmation: false,
                                    Message: "Eload-Firmware Successfully Updated");
                            }
                            else
                            {
                                FWAppObj.FWHost.ShowMessage("Eload firmware update failed, Please verify the setup and try again.","Eload Firmware Update Failed", MessageBoxButtons.OK, MessageBoxIcon.Error, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly, true);

                            }
                            // Runs after either outcome of Update, before the Eload write status
                            // is queried.
                            ModuleHelper.WaitFor(2000);
                            // An SSBL version of 30 or more (after underscores are removed) is
                            // required before Get_PPS_Eload_Update_Status is asked about the Eload
                            // module.
                            if (SSBLVersionCheck(SSBLVersion, true))
                            {
                                SSBLWriteStatus pFw_Update_Status = ControllerHelper.FirmwareUpdateManager.Get_PPS_Eload_Update_Status(Firmware_Selection.Eload);
                                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "Get_PPS_Eload_Update_Status - Eload - " + pFw_Update_Status.ToString(), DebLogIdentifier.BrowserApp);
                                if (pFw_Update_Status != SSBLWriteStatus.SSBLWriteSuccess)
                                {
                                    FWAppObj.FWHost.ShowMessage("Eload firmware update failed, Please verify the Eload File.", "Eload Firmware Update Failed", MessageBoxButtons.OK, MessageBoxIcon.Error, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly, true);
                                }
                                else
                                {
                                    FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "Retry UpdateEloadFW not required", DebLogIdentifier.BrowserApp);
                                }
                            }
                        }
                        else
                        {
                            status = false;
                            FWAppObj.FWHost.ShowMessage("Eload firmware update failed, Please verify the Eload File.","Eload Firmware Update Failed", MessageBoxButtons.OK, MessageBoxIcon.Error, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly, rigthToLeft: true);
                        }
                    }
                    else
                    {
                        FWAppObj.FWHost.ShowMessage("Eload firmware update failed, Please verify the setup and try again.","Eload Firmware Update Failed", MessageBoxButtons.OK, MessageBoxIcon.Error, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly, rigthToLeft: true);
                        status = false;
                    }
                }
            }
            catch (System.Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, string.Format("UpdateEloadFW - {0}", ex), DebLogIdentifier.BrowserApp);
                status = false;
            }
            return status;
        }
        /// <summary>
        /// Shows a progress message, then asks FirmwareUpdateManager to copy firmware to the SD
        /// card. Success is only reported to the user; nothing is returned. On failure the user
        /// gets manual-update instructions with an image, and the controller may be reset.
        /// </summary>
        public void UpdateBaseBoardFW(bool c2G2EloadUpdateStatus = true, bool c2G2PPSUpdateStatus = true)
        {
            try
            {
                {
                    bool status = false;
                    FWAppObj.FWHost.ShowMessage(InfoTitle: "", InfoDescription: "", InfoImageName: "", InfoButtons: MessageBoxButtons.OK, InfoIcon: MessageBoxIcon.Asterisk,
                                    InfoDefaultButton: MessageBoxDefaultButton.Button1, InfoRight2Left: false,
                                    ButtonVisiblity: ResponseButton.Cancel, BoxWidth: 400, ControllerIndex: SpinnerId, showConfirmation: false,
                                    Message: "Firmware update is in progress. Please wait for few minutes");
                    // This single boolean decides which branch runs.
                    status = ControllerHelper.FirmwareUpdateManager.UpdatedFWtoSDcard();
                    if (!status)
                    {
                        // Text from PD_Helper.ManualFWUpdateDesc is appended to the failure text,
                        // and the title includes the host application name.
                        FWAppObj.FWHost.ShowMessage(InfoDescription: "Firmware update failed. Please update the firmware manually." + PD_Helper.ManualFWUpdateDesc, InfoImageName: "C2FWUpdate.png",
                                InfoTitle: "Update " +  FWAppObj.FWHost.StrApplicationName + " Firmware", InfoButtons: MessageBoxButtons.OK,
                                InfoIcon: MessageBoxIcon.Information, InfoDefaultButton: MessageBoxDefaultButton.Button1);
                        // Both flags default to true, so the reset happens unless the caller
                        // passes false for both.
                        if (c2G2PPSUpdateStatus || c2G2EloadUpdateStatus)
                        {
                            ControllerHelper.C2Controller.Reset_Controller();
                        }
                    }
                    else
                    {
                        {
                            {
                                {
                                    FWAppObj.FWHost.ShowMessage(InfoTitle: "", InfoDescription: "", InfoImageName: "", InfoButtons: MessageBoxButtons.OK, InfoIcon: MessageBoxIcon.Asterisk,
                                                        InfoDefaultButton: MessageBoxDefaultButton.Button1, InfoRight2Left: false,
                                                        ButtonVisiblity: ResponseButton.Cancel, BoxWidth: 400, ControllerIndex: 9, showConfirmation: false,
                                                        Message: "Successfully Updated");
                                }
                            }
                        }
                    }
                }
            }
            catch (System.Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, string.Format("UpdateBaseBoardFW- {0}", ex), DebLogIdentifier.BrowserApp);
            }
        }
        /// <summary>
        /// Deserializes a JSON file at CaptureLocation into a list of bytes. When the list has
        /// entries, it is decoded into the board calibration data. The bytes are then written out
        /// one per line to the host's SysFRAMFileName with ".txt" appended.
        /// </summary>
        public void DeserializeSystemFRAMData(string CaptureLocation)
        {
            try
            {
                {
                    object FramData = JSONSerializer.DeserializeData(CaptureLocation, typeof(List<byte>));
                    // If the deserializer returns anything other than a List<byte>, the cast
                    // throws and the catch logs the error.
                    List<byte> Fram_Result = (List<byte>)FramData;

                    if (Fram_Result != null)
                    {
                        {
                            // An empty list skips the decode but still reaches the writer below,
                            // which then creates an empty file.
                            if (Fram_Result.Count > 0)
                            {
                                {
                                    PD_Helper.BoardCaliData.Decode_Fram_From_File_Offline_Debug(Fram_Result);
                                }
                            }
                        }
                    }

                    string SystemFram_path = FWAppObj.FWHost.SysFRAMFileName + ".txt";
                    // StreamWriter opened on a path replaces any existing file, so each call
                    // overwrites the previous dump rather than appending.
                    using (StreamWriter writer = new StreamWriter(SystemFram_path))
                    {
                        foreach (var item in Fram_Result)
                        {
                            // Each byte is written as its decimal value, from 0 to 255, for
                            // example 10 for 0x0A.
                            writer.WriteLine(item.ToString());
                        }
                    }
                }

            }
            catch (System.Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, string.Format("{0} - {1}", MethodBase.GetCurrentMethod().Name.ToString(), ex), DebLogIdentifier.BrowserApp);
            }
        }

        /// <summary>
        /// Shows a progress message, then reads FWUpdateFields.json for username, password,
        /// destPath and a fileNames array. It checks that every listed file exists in the firmware
        /// folder and then uploads each one to the controller's IP address. It returns true only
        /// when the folder exists and every upload reports success. Any missing input, missing file
        /// or failed transfer is logged and returns false.
        /// </summary>
        public bool UpdateBaseboardFwVDPWR()
        {
            bool FWStatus = false;
            try
            {
                FWAppObj.FWHost.ShowMessage("", "", "", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Asterisk,
                                    System.Windows.Forms.MessageBoxDefaultButton.Button1, false,
                                    ResponseButton.Cancel, 400, SpinnerId, "Firmware update is in progress. Please wait for few minutes", false);

                // Built from the process's current working directory, not the executable's folder.
                // Changing the working directory changes which JSON file is found.
                string jsonfie = Directory.GetCurrentDirectory() + "\\" + "Resource\\VDPWR Resource\\FWUpdateFields.json";

                if (!File.Exists(jsonfie))
                {
                   FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "FWUpdateFields Json file is missing "+jsonfie, DebLogIdentifier.BrowserApp);
                   return FWStatus;
                }
                string jsonContent = File.ReadAllText(jsonfie);

                // The whole file is parsed as one JSON object. Content that is not an object makes
                // the parse throw, and the catch returns false.
                var data = JsonConvert.DeserializeObject<Newtonsoft.Json.Linq.JObject>(jsonContent);
                if (data == null)
                {
                    FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "FWUpdateFields Json Data is missing " + jsonfie, DebLogIdentifier.BrowserApp);
                    return FWStatus;
                }


                // A missing key makes the JObject indexer return null, so ToString throws. The
                // catch then returns false before any upload.
                var username = data["username"].ToString();
                var password = data["password"].ToString();
                var destPath = data["destPath"].ToString();

                var srcFile = ModuleHelper.FW_Location();

                // Read from a static field at the moment of the call. Whatever address that field
                // holds is the upload target.
                string _strIPAdress = BrivatraEthernetLink_C2.m_ipAddress;

               Newtonsoft.Json.Linq.JToken fileNamesToken = data["fileNames"];
               List<string> PythonScriptData = new List<string>();
               // When fileNames is absent or not an array, the list stays empty. Both loops then
               // do nothing, and the method returns true when the folder exists, without uploading
               // any file.
               if (fileNamesToken != null && fileNamesToken.Type == Newtonsoft.Json.Linq.JTokenType.Array)
               {
                    PythonScriptData = fileNamesToken.ToObject<List<string>>();
               }

               if (Directory.Exists(srcFile)) 
                {

                    // Only bare file names from the top level of the folder are collected. The
                    // Contains check below is therefore an exact, case-sensitive name match with
                    // no subfolders.
                    List<string> files = Directory.GetFiles(srcFile).Select(Path.GetFileName).ToList();

                    // Every name is checked before anything is transferred. One missing file
                    // aborts the whole batch, so no upload happens at all.
                    foreach (var scriptName in PythonScriptData)
                    {
                        if (!files.Contains(scriptName))
                        {
                            FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "fileNames node is missing or invalid in the JSON data.", DebLogIdentifier.BrowserApp);
                            FWStatus = false;
                            return FWStatus;
                        }

                    }

                    // Backslashes become forward slashes and a trailing slash is added, so
                    // Path.Combine joins cleanly. For example, source "C:\FW" becomes "C:/FW/",
                    // and with "a.py" gives "C:/FW/a.py"; destination "fw\bin" becomes
                    // "fw/bin/a.py".
                    srcFile = srcFile.Replace("\\", "/");
                    destPath = destPath.Replace("\\", "/");

                    if (!srcFile.EndsWith("/")) srcFile += "/";  
                    if (!destPath.EndsWith("/")) destPath += "/";

                    foreach (var scriptName in PythonScriptData)
                    {
                        string sourceFile = Path.Combine(srcFile , scriptName);
                        string destinationFile = Path.Combine(destPath , scriptName);

                        bool status = false;
                        // The status flag is passed by reference. Only its value after the call
                        // decides success.
                        ControllerHelper.C2PythonController.UploadFile(_strIPAdress, username, password, destinationFile, sourceFile, ref status);
                        // The loop stops at the first failed transfer. Files uploaded earlier in
                        // the list stay on the target.
                        if (!status)
                        {
                            FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "File transfer failed for " + scriptName, DebLogIdentifier.BrowserApp);
                            FWStatus = false;
                            return FWStatus;
                        }
                    }
                    FWStatus = true;
                }
                else 
                {
                    FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "Firmware folder is missing "+ srcFile, DebLogIdentifier.BrowserApp);
                    FWStatus = false;

                }
            }
            catch (System.Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, string.Format("{0} - {1}", MethodBase.GetCurrentMethod().Name.ToString(), ex), DebLogIdentifier.BrowserApp);
                FWStatus = false;
            }
            return FWStatus;
        }
        /// <summary>
        /// Starts the pcX update and then polls its status about once a second, showing the
        /// percentage each time. It returns true for Success at 100%, or for FolderNotExist,
        /// NoPcXController and Skipped. It returns false for Fail, for Success below 100%, for a
        /// timeout after more than ten minutes, or for an exception.
        /// </summary>
        public bool UpdatePCXFirmwareVDPWR()
        {
            bool updateResult = false;
            // The clock starts before Update_PCX_Firmware is called, so the ten-minute limit
            // includes the time that call itself takes.
            DateTime startTime = System.DateTime.Now;
            try
            {
                {
                    ControllerHelper.C2Controller.Update_PCX_Firmware();
                    while (true)
                    {
                        {
                            // Checked at the top of each pass, so at least one status poll always
                            // happens. A strict greater-than means polling continues at exactly
                            // ten minutes. On timeout the result is false, because only the ending
                            // states below ever set it to true.
                            if ((DateTime.Now - startTime).TotalMinutes > 10)
                            {
                                FWAppObj.FWHost.ShowMessage(InfoDescription: "pcX firmware update timed out. Please try again.", InfoImageName: "",
                                                    InfoTitle: "Update " + FWAppObj.FWHost.StrApplicationName + " Firmware", InfoButtons: MessageBoxButtons.OK,
                                                    InfoIcon: MessageBoxIcon.Information, InfoDefaultButton: MessageBoxDefaultButton.Button1);
                                break;
                            }
                            PCxUpdateStatus updateStatus = ControllerHelper.C2Controller.Get_PCX_Update_Status();
                            Int32 updatePercentage = updateStatus.PCxUpdatePercent;
                            PCxUpdateState updatestate = updateStatus.PCxState;

                            // The progress message is shown again on every poll with the latest
                            // percentage, for example "pcX Firmware update in progress... 45%".
                            FWAppObj.FWHost.ShowMessage(InfoTitle: "", InfoDescription: "", InfoImageName: "", InfoButtons: MessageBoxButtons.OK, InfoIcon: MessageBoxIcon.Asterisk,
                                       InfoDefaultButton: MessageBoxDefaultButton.Button1, InfoRight2Left: false,
                                       ButtonVisiblity: ResponseButton.Cancel, BoxWidth: 400, ControllerIndex: 9, showConfirmation: false,
                                       Message: string.Format("pcX Firmware update in progress... {0}%", updatePercentage));
                            switch (updatestate)
                            {
                                case PCxUpdateState.Success:
                                    {
                                        // A Success state reporting less than 100% counts as a
                                        // failure, for example Success with 95%.
                                        if (updatePercentage == 100)
                                        {
                                            updateResult = true;
                                        }
                                        else
                                        {
                                            updateResult = false;
                                            FWAppObj.FWHost.ShowMessage(InfoDescription: "Unexpected pcX firmware update state. Please verify the setup and try again.", InfoImageName: "",
                                                                InfoTitle: "Update " + FWAppObj.FWHost.StrApplicationName + " Firmware", InfoButtons: MessageBoxButtons.OK,
                                                                InfoIcon: MessageBoxIcon.Error, InfoDefaultButton: MessageBoxDefaultButton.Button1);
                                        }

                                        break;
                                    }
                                case PCxUpdateState.FolderNotExist:
                                case PCxUpdateState.NoPcXController:
                                // These three states mean nothing was updated, and they still
                                // count as a successful result.
                                case PCxUpdateState.Skipped:
                                    {
                                        updateResult = true;
                                        break;
                                    }
                                case PCxUpdateState.Fail:
                                    {
                                        updateResult = false;
                                        FWAppObj.FWHost.ShowMessage(InfoDescription: "pcX firmware update failed. Please verify the setup and try again.", InfoImageName: "",
                                                            InfoTitle: "Update " + FWAppObj.FWHost.StrApplicationName + " Firmware", InfoButtons: MessageBoxButtons.OK,
                                                            InfoIcon: MessageBoxIcon.Error, InfoDefaultButton: MessageBoxDefaultButton.Button1);
                                        break;
                                    }
                                default:
                                    {
                                        updateResult = false;
                                        FWAppObj.FWHost.ShowMessage(InfoDescription: "Unexpected pcX firmware update state. Please verify the setup and try again.", InfoImageName: "",
                                                            InfoTitle: "Update " + FWAppObj.FWHost.StrApplicationName + " Firmware", InfoButtons: MessageBoxButtons.OK,
                                                            InfoIcon: MessageBoxIcon.Error, InfoDefaultButton: MessageBoxDefaultButton.Button1);
                                        break;
                                    }
                            }

                            // Success, Fail, FolderNotExist, NoPcXController and Skipped end polling.
                            // Every other state waits one second and polls again, until the timeout.
                            if (updatestate == PCxUpdateState.Success || updatestate == PCxUpdateState.Fail || updatestate == PCxUpdateState.FolderNotExist
                                || updatestate == PCxUpdateState.NoPcXController || updatestate == PCxUpdateState.Skipped)
                            {
                                break;
                            }

                            // With the one-second pause and the ten-minute limit, there are
                            // roughly 600 polls at most, fewer when each status call takes
                            // noticeable time.
                            FWAppObj.FWHost.WaitFor(1000);
                        }
                    }
                }
            }
            catch (System.Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, string.Format("{0} - {1}", MethodBase.GetCurrentMethod().Name, ex), DebLogIdentifier.BrowserApp);
            }
            return updateResult;
        }
    }
}
