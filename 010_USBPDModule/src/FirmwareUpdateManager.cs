/*
 * Updates firmware on a tester controller in three ways: copying boot files to a removable drive
 * the controller exposes, flashing two e-load ports with an external command-line tool over
 * serial, and streaming a hex text file to a boot loader in 256-byte chunks through a
 * PD_Controller. The drive route sets the controller configuration before and after a polling
 * drive search, and on success it unloads and resets the controller. The e-load route finds a COM
 * port by its USB vendor and product IDs, or by asking the user, then flashes port 1 and flashes
 * port 2 only if port 1 worked. The chunked route starts at Update, which reads the file, calls
 * Initialize to put the side into boot mode and erase it, calls DataUpdate, and then returns the
 * side to program mode. The static byte counters report progress during a transfer.
 */
using AppFrameWork;
using SelvaDex;
using BeltaRex;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.IO.Ports;
using System.Linq;
using System.Management;
using System.Reflection;
using System.Windows.Forms;

namespace USB_PDModule
{
    public class FirmwareUpdateManager
    {

        #region Member Variables
        /// <summary>
        /// Checked before each chunk in DataUpdate; when it is true, the loop clears it and stops
        /// with failure. DataUpdate sets it to false on entry, so a stop only takes effect if it is
        /// requested while a transfer is running.
        /// </summary>
        bool StopFWUpdate;
        /// <summary>
        /// When true, Update skips Initialize and the mode switching after the transfer, and it
        /// reports success whatever DataUpdate returns.
        /// </summary>
        public bool IsOfflineMode { get; set; }
        /// <summary>
        /// Static, so every instance shares it. It counts the bytes the controller accepted in the
        /// current DataUpdate call, and it is zeroed both at the start of that call and at its end.
        /// </summary>
        public static double DataSentBytes { get; private set; }
        /// <summary>
        /// Size of the data handed to the latest DataUpdate call. Unlike DataSentBytes, it keeps
        /// its value after the transfer ends.
        /// </summary>
        public static int TotalBytes { get; private set; }

        #endregion
        #region Private variable
        PD_Controller _pdController = null;
        /// <summary>
        /// COM port name shared by the e-load steps. GetC2Comport fills it and EraseSAM opens it.
        /// GetComportPort2 empties it when the port does not come back, and UpdateEloadFw reads an
        /// empty value as failure.
        /// </summary>
        string _strEloadcomport = "";
        /// <summary>
        /// Set to true only after both e-load ports have flashed with exit code 0.
        /// </summary>
        bool _isEloadFWupdating = false;
        #endregion

        /// <summary>
        /// Each manager owns its own PD_Controller, and every controller command in this class goes
        /// through it.
        /// </summary>
        public FirmwareUpdateManager()
        {
            _pdController = new PD_Controller();
        }
        #region public methods
        /// <summary>
        /// Returns true only when all three boot files were copied. The order matters: the
        /// controller is told its device path is valid before the drive search and invalid after
        /// it. On success the controller is then unloaded and reset, and the user is told to wait
        /// for the reboot.
        /// </summary>
        public bool UpdatedFWtoSDcard()
        {
            bool retVal = false;
            try
            {
                // Device Detection
                DriveInfo[] drivInfos = DriveInfo.GetDrives();
                // Picks the first removable drive that is present but not yet ready. Its Name is
                // the key that DetectSDCard_CopyFilesToSDCard later waits on.
                DriveInfo drivinfo_Rem = drivInfos.FirstOrDefault(x => x.DriveType == DriveType.Removable && x.IsReady == false);
                // Only the two GTL app types stop here with a message when no such drive exists.
                // The two messages differ only in the controller they name.
                if (drivinfo_Rem == null && FWAppObj.FWHost.ApplicationType == AppType.GTL_App)
                {
                    FWAppObj.FWHost.ShowMessage("Unable to access the C2 controller. Please ensure that the USB cable for firmware update is connected and power cycle the C2 controller and retry.", null, buttons: MessageBoxButtons.OK, icon: MessageBoxIcon.Asterisk, defaultButton: MessageBoxDefaultButton.Button1);
                    return false;
                }
                else if (drivinfo_Rem == null && FWAppObj.FWHost.ApplicationType == AppType.GTL_EPR_App)
                {
                    FWAppObj.FWHost.ShowMessage("Unable to access the C2-EPR controller. Please ensure that the USB cable for firmware update is connected and power cycle the C2-EPR controller and retry.", null, buttons: MessageBoxButtons.OK, icon: MessageBoxIcon.Asterisk);
                    return false;
                }

                // The controller is told the device path is valid before the 5 s wait and the
                // drive search that follows.
                _pdController.SetControllerConfiguration(ControllerConfigEnum.DEVPATH_VALID);
                // CentOS may take a while to recognize the device
                ModuleHelper.WaitFor(5000/*ms*/);
                retVal = DetectSDCard_CopyFilesToSDCard(drivinfo_Rem);
                // Marks the device path invalid whether or not the copy worked; both branches
                // below send the same command again.
                _pdController.SetControllerConfiguration(ControllerConfigEnum.DEVPATH_INVALID);
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, ex.ToString());
                FWAppObj.FWHost.ShowMessage("Firmware update failed. Please update the firmware manually.\n" + PD_Helper.ManualFWUpdateDesc, null, buttons: MessageBoxButtons.OK, icon: MessageBoxIcon.Asterisk);
            }
            // The success path spaces its steps with fixed waits: 3 s after invalidating the path,
            // 2 s after unloading and 5 s after the reset. That is about 10 s in all before the
            // message.
            if (retVal)
            {
                _pdController.SetControllerConfiguration(ControllerConfigEnum.DEVPATH_INVALID);
                //CentOS may take a while to de-initialize the related device
                ModuleHelper.WaitFor(3000/*ms*/);
                _pdController.SetControllerConfiguration(ControllerConfigEnum.UNLOAD_MODULETO_CENT_OS_USERSPACE);
                ModuleHelper.WaitFor(2000);
                _pdController.Reset_Controller();
                // Raised right after the reset, on the static Ethernet link reached through
                // PD_Controller, while the controller restarts.
                PD_Controller.EthernetCommunication.IsCommErrorOccured = true;
                ModuleHelper.WaitFor(5000/*ms*/);
                FWAppObj.FWHost.ShowMessage("Firmware updated successfully. Please wait until the tester has rebooted to power the controller", null, buttons: MessageBoxButtons.OK, icon: MessageBoxIcon.Asterisk);
            }
            else
                _pdController.SetControllerConfiguration(ControllerConfigEnum.DEVPATH_INVALID);
            return retVal;
        }

        /// <summary>
        /// Waits for the drive named by drivinfo_Rem to become ready, then copies BOOT.BIN,
        /// image.ub and start.sh from the firmware folder into the drive root. Returns false when
        /// the drive never becomes ready or when any step throws. If one copy throws, the files
        /// copied before it stay on the drive.
        /// </summary>
        bool DetectSDCard_CopyFilesToSDCard(DriveInfo drivinfo_Rem)
        {
            bool bRetVal = false;
            bool drivFound = false;

            try
            {
                //CentOS may take a while to recognize the device
                int attempts = 30;
                int attemps_cnt = 0;
                DriveInfo[] drivInfos = null;
                DriveInfo drivinfo_Rem1 = null;
                // Polls up to 30 times. Each miss waits 800 ms, and iterations 0, 5, 10, 15, 20
                // and 25 also resend DEVPATH_VALID and wait a further 200 ms. A drive that never
                // appears therefore costs 30 × 800 + 6 × 200 = 25,200 ms of waiting.
                while (attemps_cnt < attempts)
                {
                    drivInfos = DriveInfo.GetDrives();

                    // Matches the drive found earlier by its Name, and now also requires IsReady.
                    drivinfo_Rem1 = drivInfos.FirstOrDefault(x => x.DriveType == DriveType.Removable && x.Name == drivinfo_Rem.Name && x.IsReady == true);

                    if (drivinfo_Rem1 != null)
                    {
                        drivFound = true;
                        //Selected drive detected
                        // break the loop and update the drive in sepearate loop
                        break;

                    }
                    ModuleHelper.WaitFor(800);

                    //C2 could sit and wait for more SD cards to be connected
                    //we shouldn't allow that, so app sends SD Card config every 5th iteration (4 sec delay)
                    //App shouldn't configure C2 when SD card is detected
                    if (attemps_cnt % 5 == 0)
                    {
                        _pdController.SetControllerConfiguration(ControllerConfigEnum.DEVPATH_VALID);
                        ModuleHelper.WaitFor(200);
                    }

                    attemps_cnt++;
                }
                if (drivFound)
                {
                    // FW_Location is joined directly to the file name, so its value has to end in
                    // a path separator.
                    string selectedFilePath = ModuleHelper.FW_Location() + @"BOOT.BIN";
                    string destPath = drivinfo_Rem1.Name + @"\BOOT.BIN";
                    // The third argument overwrites a file of the same name on the drive. Each
                    // copy is followed by a 500 ms pause.
                    File.Copy(selectedFilePath, destPath, true);
                    ModuleHelper.WaitFor(500);
                    selectedFilePath = ModuleHelper.FW_Location() + @"image.ub";
                    destPath = drivinfo_Rem1.Name + @"\image.ub";
                    File.Copy(selectedFilePath, destPath, true);
                    ModuleHelper.WaitFor(500);
                    selectedFilePath = ModuleHelper.FW_Location() + @"start.sh";
                    destPath = drivinfo_Rem1.Name + @"\start.sh";
                    File.Copy(selectedFilePath, destPath, true);
                    ModuleHelper.WaitFor(500);
                    bRetVal = true;
                }
                else
                {
                    // Logs the name, type and readiness of every drive seen in the last poll, to
                    // show why no drive matched.
                    for (int drivInfoInd = 0; drivInfoInd < drivInfos.Length; drivInfoInd++)
                    {
                        FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, drivInfos[drivInfoInd].Name + " " + drivInfos[drivInfoInd].DriveType.ToString() + " " + drivInfos[drivInfoInd].IsReady.ToString());
                    }
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Information, "DetectSDCard_CopyFilesToSDCard()=>" + ex);
            }
            return bRetVal;
        }
        /// <summary>
        /// Flashes the two e-load ports, each with the same sequence: select the port on the
        /// controller, do the 1200-baud open and close in EraseSAM, wait 2 s, then run the flashing
        /// tool to completion. Port 2 runs only when the tool exited with 0 for port 1 and the same
        /// COM name reappears after switching. Every non-exception failure ends in the same error
        /// message; exceptions are only logged.
        /// </summary>
        public void UpdateEloadFw()
        {
            try
            {
                //Get The COM Port for C2
                _strEloadcomport = GetC2Comport();
                // An empty name means neither automatic detection nor the user supplied a port.
                if (_strEloadcomport != "")
                {
                    //Write the data into the ELoad Controller
                    //Select the Com port-1
                    _pdController.SelectEloadComPort_Port1();
                    //Erase the data in sam and flash the Eload Controller port-1
                    EraseSAM();
                    ModuleHelper.WaitFor(2000);
                    //Update the Eload Firmware
                    //Create the process
                    var proc = new System.Diagnostics.Process();
                    //Create the startinfo for process
                    var ProcessInfo = new System.Diagnostics.ProcessStartInfo();
                    //Hide the black window
                    ProcessInfo.CreateNoWindow = true;
                    ProcessInfo.WindowStyle = System.Diagnostics.ProcessWindowStyle.Hidden;
                    ProcessInfo.UseShellExecute = false;
                    ProcessInfo.RedirectStandardInput = false;
                    ProcessInfo.RedirectStandardOutput = true;
                    // The tool and both firmware images are expected under EloadFWupdate in the
                    // app data folder.
                    ProcessInfo.FileName = FWAppObj.FWHost.AppDataFolder + @"EloadFWupdate\bossac.exe";
                    //Command
                    ProcessInfo.Arguments = "-i -d --port=" + _strEloadcomport +
                                            " -U false -e -w -b \"" + FWAppObj.FWHost.AppDataFolder + @"EloadFWupdate\" + "ELOADFW_PORT1.cpp.bin\" -R ";
                    proc.StartInfo = ProcessInfo;
                    proc.Start();

                    //Result
                    string strResult = "Port-1 ELoad Fw update Status : " + Environment.NewLine;
                    strResult += Environment.NewLine;
                    strResult += Environment.NewLine;
                    // All standard output is read before WaitForExit. Waiting first could block
                    // once the redirected output buffer fills, because the tool would stall
                    // writing to it.
                    strResult += proc.StandardOutput.ReadToEnd();
                    proc.WaitForExit();
                    ModuleHelper.WaitFor(5000);
                    // Success is judged only by the tool's exit code; the output text is only
                    // logged.
                    bool retVal = proc.ExitCode == 0;
                    FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "Console output_Port1: -> " + strResult);
                    //updating the second port 
                    //Achive the port 2
                    _pdController.SelectEloadComPort_Port2();
                    ModuleHelper.WaitFor(5000);
                    //validate whether port 2 got initialize
                    GetComportPort2();
                    if (retVal && _strEloadcomport != "")
                    {
                        //Erase the SAM
                        EraseSAM();
                        ModuleHelper.WaitFor(2000);
                        //Start updating Port2

                        //Create the process
                        proc = new System.Diagnostics.Process();
                        //Create the startinfo for process
                        ProcessInfo = new System.Diagnostics.ProcessStartInfo();
                        //Hide the Black windows
                        ProcessInfo.CreateNoWindow = true;
                        ProcessInfo.WindowStyle = System.Diagnostics.ProcessWindowStyle.Hidden;
                        ProcessInfo.UseShellExecute = false;
                        ProcessInfo.RedirectStandardInput = false;
                        ProcessInfo.RedirectStandardOutput = true;
                        ProcessInfo.FileName = FWAppObj.FWHost.AppDataFolder + @"EloadFWupdate\bossac.exe";
                        //Command
                        ProcessInfo.Arguments = "-i -d --port=" + _strEloadcomport +
                                                " -U false -e -w -b \"" + FWAppObj.FWHost.AppDataFolder + @"EloadFWupdate\" + "ELOADFW_PORT2.cpp.bin\" -R ";
                        proc.StartInfo = ProcessInfo;
                        proc.Start();

                        //Result
                        strResult = "Port-2 ELoad Fw update Status : " + Environment.NewLine;
                        strResult += Environment.NewLine;
                        strResult += Environment.NewLine;
                        strResult += proc.StandardOutput.ReadToEnd();
                        proc.WaitForExit();
                        ModuleHelper.WaitFor(5000);
                        retVal = proc.ExitCode == 0;
                        FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "Console output _Port2: -> " + strResult);
                        if (!retVal)
                        {
                            FWAppObj.FWHost.ShowMessage("Eload firmware update failed, Please verify the USB connection and setup and try again.", "Eload Firmware Update Failed", buttons: MessageBoxButtons.OK, icon: MessageBoxIcon.Error);
                            return;
                        }
                        _isEloadFWupdating = true;
                        // Font size is 13 when Controller_Index is 1 and 9 otherwise. Only the
                        // second, status-style message uses it.
                        int messageFontSize = FWAppObj.FWHost.Controller_Index == 1 ? 13 : 9;
                        FWAppObj.FWHost.ShowMessage("Eload firmware completed. Please power cycle the controller and start using it", "Eload Firmware Updated", MessageBoxButtons.OK, icon: MessageBoxIcon.Asterisk, timerDelay: 15);
                        FWAppObj.FWHost.ShowMessage("", "", "", MessageBoxButtons.OK, MessageBoxIcon.Asterisk, MessageBoxDefaultButton.Button1, false, ResponseButton.LEFT, 400, messageFontSize, "Successfully Updated");

                    }
                    else
                    {
                        FWAppObj.FWHost.ShowMessage("Eload firmware update failed, Please verify the USB connection and setup and try again.", "Eload Firmware Update Failed", buttons: MessageBoxButtons.OK, icon: MessageBoxIcon.Error);
                    }
                }
                else
                {
                    FWAppObj.FWHost.ShowMessage("Eload firmware update failed, Please verify the USB connection and setup and try again.", "Eload Firmware Update Failed", buttons: MessageBoxButtons.OK, icon: MessageBoxIcon.Error);
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Information, "btnEloadfwupdate_Click()=>" + ex);
            }
        }
        //To Achive the application port
        void EraseSAM()
        {
            // Opens the e-load COM port at 1200 baud, holds it open for 1 s and closes it, sending
            // nothing. Any exception, such as a missing or busy port, is swallowed, so the caller
            // carries on and the flashing tool's exit code shows the failure.
            try
            {//Create new sereal port with baud rate 1200
                SerialPort myport = new SerialPort(_strEloadcomport, 1200);
                //open port
                myport.Open();
                ModuleHelper.WaitFor(1000);
                //close port
                myport.Close();
                //Now controller show as another port
            }
            catch (Exception)
            {
            }
        }
        //To get application port
        void GetComportPort2()
        {
            //10 Times we will wait for comport
            int attempts = 10;
            // Checks the system's port list up to 10 times, 1 s apart, and returns as soon as
            // _strEloadcomport appears. The comparison is an exact, case-sensitive string match.
            while (attempts > 0)
            {
                //get all com ports
                string[] com = SerialPort.GetPortNames();
                for (int i = 0; i < com.Length; i++)
                {
                    //compare with device com port
                    if (com[i] == _strEloadcomport)
                        //stop reading
                        return;
                }
                //wait for 1 second
                ModuleHelper.WaitFor(1000);
                //one atempts is completed
                attempts--;
            }
            // Reached only after all 10 checks miss. The empty name tells UpdateEloadFw to skip
            // port 2.
            _strEloadcomport = "";
        }
        //To fill the values to the combobox
        private List<string> GetComports()
        {
            // Names come from SerialPort.GetPortNames, in the order it reports them.
            return SerialPort.GetPortNames().ToList();
        }
        //Get application Port
        string GetC2Comport()
        {
            string strPort = "";
            string[] arrayports = SerialPort.GetPortNames();
            string dataReceived = "";
            // Automatic detection by USB IDs comes first; the user is asked only when it fails.
            if (GetComportfromVID(out dataReceived))
            {
                return strPort = dataReceived;
            }
            else
            {
                // The user is first told to unplug the other USB cables. Then either a message
                // says no ports exist, or a list of ports is shown to pick from.
                FWAppObj.FWHost.ShowMessage("Software could not detected eload COM port,\nplease remove all USB cables except the one which is connected to the e-load update port of C2.", ModuleHelper.AppName, buttons: MessageBoxButtons.OK, icon: MessageBoxIcon.Asterisk, defaultButton: MessageBoxDefaultButton.Button1);
                string msg = "Please select eload's COM port in drop down menu and then click OK \nClick Cancel to stop e-load FW update.";
                List<string> comlists = GetComports();
                if (comlists.Count == 0)
                {
                    msg = "Software could not detect eload COM port. \nPlease verify the connection and try again.";
                    DialogResult dialogRes = FWAppObj.FWHost.ShowMessage(msg, buttons: MessageBoxButtons.OK, icon: MessageBoxIcon.Asterisk, defaultButton: MessageBoxDefaultButton.Button1);
                    strPort = "";
                }
                else
                {
                    DialogResult dialogRes = FWAppObj.FWHost.ShowMessage(msg, "Select C2's eload COM Port", buttons: MessageBoxButtons.OKCancel, icon: MessageBoxIcon.Asterisk, defaultButton: MessageBoxDefaultButton.Button1, comboItems: comlists);
                    // OK returns the port picked in the combo box. Cancel or any other result
                    // returns an empty name, which stops the update.
                    if (dialogRes == DialogResult.OK)
                        strPort = FWAppObj.FWHost.UIMessageResponse.SelectedComboBoxValue;
                    else
                        strPort = "";
                }
                return strPort;
            }
        }

        /// <summary>
        /// Searches WMI for a serial device whose USB vendor and product IDs equal the fixed pair
        /// below. It looks first in Win32_PnPEntity and then in Win32_SerialPort, and each search
        /// stops at its first match.
        /// </summary>
        bool GetComportfromVID(out string strdata)
        {
            strdata = "";
            bool retVal = false;
            ManagementObjectSearcher searcher = null;
            try
            {
                searcher = new ManagementObjectSearcher("root\\CIMV2", "SELECT * FROM Win32_PnPEntity");
                if (searcher != null)
                {
                    foreach (ManagementObject queryObj in searcher.Get())
                    {
                        if (queryObj != null)
                        {
                            // Only entries whose caption names a COM port are examined. A null
                            // Caption throws, which ends the whole search; the catch below
                            // swallows the exception.
                            if (queryObj["Caption"].ToString().Contains("(COM"))
                            {
                                string caption = queryObj["Caption"].ToString();
                                string deviceid = queryObj["deviceid"].ToString();
                                // get if its GTL device
                                if (deviceid.Contains("VID_"))
                                {
                                    // Reads the four characters after VID_, and those after PID_,
                                    // as hex. For a deviceid such as USB\VID_1234&PID_ABCD\5,
                                    // these give 0x1234 and 0xABCD.
                                    int indexVid = deviceid.IndexOf("VID_");
                                    string tempVid = deviceid.Substring(indexVid + 4);
                                    string strVid = tempVid.Substring(0, 4);
                                    int intVid = int.Parse(strVid, System.Globalization.NumberStyles.HexNumber);
                                    int indexPid = deviceid.IndexOf("PID_");
                                    string tempPid = deviceid.Substring(indexPid + 4);
                                    string strPid = tempPid.Substring(0, 4);
                                    int intPid = int.Parse(strPid, System.Globalization.NumberStyles.HexNumber);
                                    if ((intVid == 0x2341) && (intPid == 0x003D))
                                    {
                                        // Cuts the caption from "(COM" onward and removes the
                                        // parentheses, so "Serial Device (COM7)" becomes "COM7".
                                        indexVid = caption.IndexOf("(COM");
                                        tempVid = caption.Substring(indexVid);
                                        tempVid = tempVid.Replace("(", "");
                                        tempVid = tempVid.Replace(")", "");
                                        strdata = tempVid;
                                        retVal = true;
                                        break;
                                    }
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception) { }
            // The second search runs only when the first found nothing, including when the first
            // one threw.
            try
            {
                if (!retVal)
                {
                    searcher = new ManagementObjectSearcher("root\\CIMV2", "SELECT * FROM WIN32_SerialPort");
                    foreach (ManagementObject queryObj in searcher.Get())
                    {
                        if (queryObj != null)
                        {
                            if (queryObj["Caption"].ToString().Contains("(COM"))
                            {
                                string deviceid = queryObj["deviceid"].ToString();
                                if (deviceid.Contains("VID_"))
                                {
                                    int indexVid = deviceid.IndexOf("VID_");
                                    string tempVid = deviceid.Substring(indexVid + 4);
                                    string strVid = tempVid.Substring(0, 4);
                                    int intVid = int.Parse(strVid, System.Globalization.NumberStyles.HexNumber);
                                    int indexPid = deviceid.IndexOf("PID_");
                                    string tempPid = deviceid.Substring(indexPid + 4);
                                    string strPid = tempPid.Substring(0, 4);
                                    int intPid = int.Parse(strPid, System.Globalization.NumberStyles.HexNumber);
                                    if ((intVid == 0x2341) && (intPid == 0x003D))
                                    {
                                        retVal = true;
                                        break;
                                    }
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception) { }
            return retVal;
        }
        //To Get values From the file
        List<byte> GetDataFromFile(string filePath)
        {
            // Parses the file as hex byte tokens separated by spaces. For "0A FF\r\n10", CR and LF
            // turn into spaces, giving the tokens 0A, FF, two empty tokens and 10. The empty ones
            // are skipped, which leaves the bytes 10, 255 and 16.
            List<byte> data = new List<byte>();
            try
            {
                using (StreamReader sr = new StreamReader(filePath))
                {
                    string[] lines = sr.ReadToEnd().Replace('\r', ' ').Replace('\n', ' ').Split(' ');
                    foreach (string line in lines)
                    {
                        if (line != "")
                        {
                            // A token that is not hex, or is above FF, throws. The catch then
                            // empties the list, so one bad token yields no data at all, and Update
                            // treats that as a read failure.
                            data.Add(Convert.ToByte(line, 16));
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Information, "GetDataFromFile() -->>" + ex);
                data.Clear();
            }
            return data;
        }
        //To Initialize the Application 
        bool Initialize(Firmware_Selection firmware_Selection)
        {
            // Puts the selected side into boot mode with its flash erased, and returns true only
            // then. From program mode it requests boot mode, resets, waits 2 s, erases, waits 2 s
            // and reads the mode again, and it succeeds only if the mode now reads boot/legacy.
            // From boot/legacy it only resets, waits 1 s, erases and waits 2 s. Any other mode, a
            // failed step or an exception gives false.
            try
            {
                Get_Program_Mode mode;
                //method to get the current  firmware Selection
                if (firmware_Selection == Firmware_Selection.USB_SIDE_FIRMWARE)
                {
                    mode = _pdController.Get_SSBL_Program_Mode(Check_Program_Mode.USB_SIDE);
                    FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Information, string.Format("Firmware_Selection : {0} - {1}", Check_Program_Mode.USB_SIDE, mode.DeclaredName()));
                }
                else if (firmware_Selection == Firmware_Selection.DPAUX_SIDE_FIRMWARE)
                {
                    mode = _pdController.Get_SSBL_Program_Mode(Check_Program_Mode.DPAUX_SIDE);
                    FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Information, string.Format("Firmware_Selection :{0} - {1}", Check_Program_Mode.USB_SIDE, mode.DeclaredName()));
                }
                else if (EloadPpsSide(firmware_Selection) != null)
                {
                    // The e-load and PPS firmware have boot loader sides of their own (Check_Program_Mode).
                    mode = _pdController.Get_SSBL_Program_Mode(EloadPpsSide(firmware_Selection).Value);
                }
                else
                {
                    FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Information, "Firmware_Selection Error Case");
                    return false;
                }

                if (mode == Get_Program_Mode.PROGRAM_MODE)
                {
                    //Program Mode
                    FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Information, mode.DeclaredName() + " Mode");

                    //method to select the program mode
                    if (_pdController.Firmware_Program_Selection(firmware_Selection, Program_Mode_Selection.BOOT_MODE))
                    {
                        //method to reset 
                        if (_pdController.Firmware_Update_Reset(firmware_Selection))
                        {
                            ModuleHelper.WaitFor(2000);
                            //to erase the firmware 
                            if (_pdController.Firmware_Flash_Erase(firmware_Selection))
                            {
                                ModuleHelper.WaitFor(2000);
                                //to check whether the Firmware selected or not
                                if (firmware_Selection == Firmware_Selection.DPAUX_SIDE_FIRMWARE)
                                {
                                    mode = _pdController.Get_SSBL_Program_Mode(Check_Program_Mode.DPAUX_SIDE);
                                    FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Information, "Value we are getting for " + Check_Program_Mode.DPAUX_SIDE.ToString() + " -  " + mode.DeclaredName());
                                }
                                else if (firmware_Selection == Firmware_Selection.USB_SIDE_FIRMWARE)
                                {
                                    mode = _pdController.Get_SSBL_Program_Mode(Check_Program_Mode.USB_SIDE);
                                    FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Information, "Value we are getting for " + Check_Program_Mode.USB_SIDE.ToString() + " - " + mode.DeclaredName());
                                }
                                else
                                    mode = _pdController.Get_SSBL_Program_Mode(EloadPpsSide(firmware_Selection).Value);
                                if (mode == Get_Program_Mode.BOOT_OR_LEGACY_MODE)
                                {
                                    //Came to Boot Mode
                                    return true;
                                }
                                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Information, "FW:Tester failed to change mode (Boot to Program");
                                return false;
                            }
                        }
                        else
                        {
                            FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Information, "Reset failed");
                            return false;
                        }
                    }
                    else
                    {
                        return false;
                    }
                }
                else
                {
                    if (mode == Get_Program_Mode.BOOT_OR_LEGACY_MODE)
                    {
                        //Boot Mode
                        FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Information, string.Format("{0} Mode", Get_Program_Mode.BOOT_OR_LEGACY_MODE.DeclaredName()));
                        if (_pdController.Firmware_Update_Reset(firmware_Selection))
                        {
                            ModuleHelper.WaitFor(1000);
                            //to erase the firmware
                            if (_pdController.Firmware_Flash_Erase(firmware_Selection))
                            {
                                ModuleHelper.WaitFor(2000);
                                return true;
                            }
                            return false;
                        }
                        FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Information, "Reset failed");
                        return false;
                    }
                    return false;
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, MethodBase.GetCurrentMethod().Name + ex);
            }
            return false;
        }

        /// <summary>Boot loader side of an e-load or PPS firmware selection; null for the others.</summary>
        static Check_Program_Mode? EloadPpsSide(Firmware_Selection firmware_Selection)
        {
            // Only these two selections map to a side. Initialize calls this after ruling out USB
            // and DPAUX, so null here means the selection is not supported.
            switch (firmware_Selection)
            {
                case Firmware_Selection.Eload: return Check_Program_Mode.ELoad;
                case Firmware_Selection.PPS: return Check_Program_Mode.PPS;
                default: return null;
            }
        }

        /// <summary>
        /// Passes straight through to the controller's status query for the given selection.
        /// </summary>
        public SSBLWriteStatus Get_PPS_Eload_Update_Status(Firmware_Selection FWSelection)
        {
            return _pdController.Get_PPS_Eload_Update_Status(FWSelection);
        }
        //To  Update the Data in boot mode
        bool DataUpdate(List<byte> data, AppFrameWork.Firmware_Selection firmware_Selection)
        {
            // Sends the data in 256-byte chunks through Firmware_Update, then sends the remaining
            // bytes (at most 256) while retVal is still true. It returns the result of the last
            // send. The caller's list is consumed, because each sent chunk is removed from it.
            // With 600 bytes, the chunks leave 344 and then 88; the loop ends because 88 is not
            // above 256, and the 88 bytes go out last. With exactly 512 bytes, one loop chunk
            // leaves 256, which goes out last.
            DataSentBytes = 0;
            uint SSBL_Data_Max_Size_Per_Chunk = 256;
            bool retVal = false;
            StopFWUpdate = false;
            try
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Information, string.Format("DataSentBytes {0},TotalBytes {1}, data {2}", DataSentBytes, TotalBytes, data.Count()));
                TotalBytes = data.Count();
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Information, string.Format("TotalBytes {0}", TotalBytes));
                if (data.Count > SSBL_Data_Max_Size_Per_Chunk)
                {
                    do
                    {
                        // Checked before each chunk, so a stop takes effect between chunks and
                        // never during a send.
                        if (StopFWUpdate)
                        {
                            StopFWUpdate = false;
                            retVal = false;
                            break;
                        }
                        //it will take 256 bytes and add these values to the list
                        List<byte> sendData = new List<byte>();
                        // Always takes the first 256 entries, because each sent chunk is removed
                        // from the front further down.
                        for (int i = 0; i < SSBL_Data_Max_Size_Per_Chunk; i++)
                        {
                            sendData.Add(data[i]);
                        }
                        //this method will update the Firmware
                        retVal = _pdController.Firmware_Update(sendData, firmware_Selection);
                        // The percentage is computed before this chunk is counted, so it shows
                        // progress up to the previous chunk. DataSentBytes is a double, so the
                        // division is floating-point: on the third chunk of 1,000 bytes it gives
                        // 512 / 1000, which is 51%.
                        FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Information, string.Format("data  {0} % - retVal {1}",(int)((DataSentBytes / TotalBytes) * 100), retVal));
                        FWAppObj.FWHost.ShowMessage("", "", "", MessageBoxButtons.OK, MessageBoxIcon.Asterisk, MessageBoxDefaultButton.Button1, false, ResponseButton.LEFT, 400, 9, 
                            string.Format("{0} ", firmware_Selection.DeclaredName()) +
                            string.Format("update is in progress. Please wait for few minutes - {0}%", (int)((DataSentBytes / TotalBytes) * 100)));
                        // Only logs the counters when the percentage goes above 100; the transfer
                        // itself is not changed.
                        if ((int)((DataSentBytes / TotalBytes) * 100) > 100)
                        {
                            FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Information, string.Format("DataSentBytes {0},TotalBytes {1}", DataSentBytes, TotalBytes));

                        }
                        // A 25,600-byte file sends 99 loop chunks, and the 100th goes out after
                        // the loop. That adds about 9.9 s of these pauses, plus 0.5 s after the
                        // last send.
                        ModuleHelper.WaitFor(100);
                        //Removing the sent values (256 bytes)
                        data.RemoveRange(0, (int)SSBL_Data_Max_Size_Per_Chunk);
                        FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Information, string.Format("Remaining data - {0}", data.Count));
                        if (retVal)
                        {
                            //check the send data is succeess or not
                            DataSentBytes += SSBL_Data_Max_Size_Per_Chunk;
                        }
                        else
                        {
                            break;
                        }
                    } while (data.Count() > SSBL_Data_Max_Size_Per_Chunk); //read 256 bytes at at time, so reading loop as well
                }
                //Final data should sent - Remaining List(<256)
                if (data.Count > 0 & retVal)
                {
                    retVal = _pdController.Firmware_Update(data, firmware_Selection);
                    ModuleHelper.WaitFor(500);
                    //check the updating is success or not
                    if (retVal)
                        DataSentBytes += (uint)data.Count();
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Information, "DataUpdate() ->" + ex);
            }
            // Zeroed on every exit, including after a caught exception, so readers see 0 once no
            // transfer is running.
            DataSentBytes = 0;
            return retVal;
        }
        //reading the data from file
        public bool Update(string filePath, Firmware_Selection firmware_Selection)
        {
            // Reads the hex file, prepares the side with Initialize and streams the data with
            // DataUpdate. It then queries the boot loader version twice, 1 s apart, and selects
            // program mode; this closing sequence runs whether the transfer succeeded or failed.
            // Returns false when the file gives no bytes, Initialize fails, the transfer fails or
            // anything throws.
            bool retVal = true;
            try
            {
                List<byte> data = GetDataFromFile(filePath);
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Information, string.Format("firmware_Selection {0} file path {1} and data count {2}", firmware_Selection.DeclaredName(), filePath, data.Count));
                if (data.Count < 1)
                {
                    FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Information, "Data read from file " + filePath + " is incorrect");
                    return false;
                }


                // Offline mode skips Initialize and the closing mode sequence.
                if (!IsOfflineMode)
                {
                    //Check whether Initialize the application 
                    if (Initialize(firmware_Selection))
                    {
                        FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Information, "Enter inside the Initialize");
                        //if not updated the Data send the error message
                        if (!DataUpdate(data, firmware_Selection))
                        {
                            FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Information, "Enter inside the DataUpdate == false");

                            ModuleHelper.WaitFor(100);
                            _pdController.Firmware_SSBL_Version(firmware_Selection);
                            ModuleHelper.WaitFor(1000);
                            _pdController.Firmware_SSBL_Version(firmware_Selection);
                            ModuleHelper.WaitFor(1000);
                            _pdController.Firmware_Program_Selection(firmware_Selection, Program_Mode_Selection.PROGRAM_MODE);
                            ModuleHelper.WaitFor(1000);
                            return false;
                        }
                        ModuleHelper.WaitFor(1000);
                        // Adding for ping pong FW update
                        _pdController.Firmware_SSBL_Version(firmware_Selection);
                        ModuleHelper.WaitFor(1000);
                        _pdController.Firmware_SSBL_Version(firmware_Selection);
                        ModuleHelper.WaitFor(1000);
                        _pdController.Firmware_Program_Selection(firmware_Selection, Program_Mode_Selection.PROGRAM_MODE);
                    }
                    else
                        retVal = false;
                }
                else
                {
                    // The result is not checked, so an offline Update returns true after any
                    // transfer that does not throw.
                    DataUpdate(data, firmware_Selection);
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Information, "Update() -->>" + ex);
                retVal = false;
            }
            return retVal;
        }
        #endregion



    }
}
