/*
 * Holds cable and resistance helpers for the engine. VBUS impedance is computed for each
 * customized-cable calibration entry from ADC slopes. IR-drop calibration runs with operator
 * prompts and a timestamped log stream, and run folders, directory copies and a serial switch
 * request are handled here. TBT resistance tables are loaded from a JSON file or built-in defaults
 * into a per-controller slot. State is shared through FWAppObj.FWHost, PD_Helper.BoardCaliData and
 * ModuleHelper. UpdateSaveCSVProperty must run before InitiateFileHelper, and InitiateFileHelper
 * before CreateFileForLSADC.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BeltaRex;
using AppFrameWork;
using AppFrameWork.WebAppModels;
using USB_PDModule.IRDrop;
using System.Windows.Forms;
using SelvaDex;
using System.IO;
using System.IO.Ports;
using System.Threading;
using USB_PDModule.USBPD_Rev2;
using CalibLibrary;
using Brivatra.Core.FilesManager;
using BeltaRex.SysData;
using System.Xml.Serialization;
using Newtonsoft.Json;
using USB_PDModule;
using BeltaRex.SysData.C2SysData;
using CalibLibrary.SysData.C2EPR.Baseboard.Model;
using TBT_IRDRP_Cabel = SelvaDex.TBT_IRDRP_Cabel;
using CableType = SelvaDex.CableType;
using IrDropCableLocation = SelvaDex.IrDropCableLocation;
using AppType = AppFrameWork.AppType;

namespace USB_PDModule
{
    public partial class USB_PD_Engine
    {
        /// <summary>
        /// Writes a VBUS impedance into every customized-cable calibration entry, then returns the
        /// one whose UI cable type equals ModuleHelper.TestCable_P1. It returns 0 when no entry
        /// matches, and also when anything throws, because the exception is only logged.
        /// </summary>
        private int CalculateImpedenceValue_Cable()
        {
            int result = 0;
            try
            {
                // Both slopes start at 0 and are filled by ref in the next call; the same pair is
                // then applied to every cable entry below.
                double VSlope = 0;
                double ISlope = 0;
                // The slopes come from the local load channel, measured with the VBUS
                // divided-by-100 ADC channel and the live VBUS ADC channel.
                objInitIRDrop.Calculate_VSlope_ISlope(EloadChannel.LocalLoad, ref VSlope, ref ISlope,
                       LSADC_Channel.VBUS_DIV_100, LSADC_Channel.VBUS_Live);

                foreach (KeyValuePair<IrDropCableLocation, CustomizedCableIRDrop> customizedCableData in PD_Helper.BoardCaliData.CustomizedCableIRDrop_CalData)
                {
                    IrDropCableLocation key = customizedCableData.Key;
                    double impedanceValue = 0;
                    // The divisor scale depends on the application type: 2^16 (65536) for _GRLPD,
                    // 2^12 (4096) otherwise. Example with resistance 100, VSlope 0.5 and ISlope 2:
                    // 100*500/(2*65536) ≈ 0.38 stores 0, while 100*500/(2*4096) ≈ 6.1 stores 6.
                    if (FWAppObj.FWHost.ApplicationType == AppType._GRLPD)
                    {
                        impedanceValue = (customizedCableData.Value.VBUSresistancePA * (VSlope * 1000) /
                            (ISlope * Math.Pow(2, 16)));
                    }
                    else
                    {
                        impedanceValue = (customizedCableData.Value.VBUSresistancePA * (VSlope * 1000) /
                            (ISlope * Math.Pow(2, 12)));
                    }
                    // The int cast truncates toward zero, dropping the fraction. The value is
                    // written back into the shared calibration entry, so any later reader of
                    // BoardCaliData sees it.
                    customizedCableData.Value.VbusImpedance = (int)impedanceValue;
                }

                // This second pass runs only after every entry has been updated.
                foreach (KeyValuePair<IrDropCableLocation, CustomizedCableIRDrop> customizedCableData in PD_Helper.BoardCaliData.CustomizedCableIRDrop_CalData)
                {
                    CustomizedCableIRDrop customizedCableIRDrop = customizedCableData.Value;
                    // Because of the break, the first match in dictionary enumeration order is
                    // returned.
                    if (customizedCableIRDrop.CableType_UI == ModuleHelper.TestCable_P1)
                    {
                        result = customizedCableData.Value.VbusImpedance;
                        break;
                    }
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.ErrorLogInFile, "CalculateImpedenceValue_Cable -->>" + ex.ToString());
            }
            return result;
        }

        /// <summary>
        /// Builds a path named "&lt;mode&gt;_Run&lt;count&gt;" under the temp report folder. If
        /// that folder exists, it bumps the shared ModuleHelper.RunCount and recurses until a free
        /// name is found. Example: with PD3_Run1 and PD3_Run2 present and RunCount 1, it returns
        /// the PD3_Run3 path and leaves RunCount at 3. The directory itself is not created here.
        /// </summary>
        string Create_Dir()
        {
            string dirpath = "";
            try
            {
                dirpath = FWAppObj.FWHost.DirTempreport + "\\" + GetAppMode() + "_Run" + ModuleHelper.RunCount.ToString();
                if (System.IO.Directory.Exists(dirpath))
                {
                    // The increment persists in ModuleHelper, so later calls start from the last
                    // free number instead of rescanning from the old count.
                    ModuleHelper.RunCount++;
                    dirpath = Create_Dir();
                }
            }
            catch (Exception e)
            {

                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.ErrorLogInFile, "USB-PD : pnlResult : Create_Dir() - ", e);

            }
            return dirpath;
        }

        /// <summary>
        /// Maps the host's PD application mode to the short tag used in run folder names. Any mode
        /// not listed falls back to "PD3", the same tag ENUM_PD_MODE gets.
        /// </summary>
        public string GetAppMode()
        {
            string appMode = "PD3";
            if (FWAppObj.FWHost.AppdModePD == PDAppMode.ENUM_CE_MODE)
                appMode = "CE";
            else if (FWAppObj.FWHost.AppdModePD == PDAppMode.ENUM_PD_MODE)
                appMode = "PD3";
            else if (FWAppObj.FWHost.AppdModePD == PDAppMode.ENUM_DET_MODE)
                appMode = "DET";
            else if (FWAppObj.FWHost.AppdModePD == PDAppMode.ENUM_DP_MODE)
                appMode = "DP";
            else if (FWAppObj.FWHost.AppdModePD == PDAppMode.ENUM_5FUNC_MODE)
                appMode = "FUN";
            else if (FWAppObj.FWHost.AppdModePD == PDAppMode.ENUM_APPMODEQCLEGACY)
                appMode = "QCLeg";
            else if (FWAppObj.FWHost.AppdModePD == PDAppMode.ENUM_APPMODEQC4)
                appMode = "QC4";
            else if (FWAppObj.FWHost.AppdModePD == PDAppMode.ENUM_TBT_MODE)
                appMode = "TBT";
            else if (FWAppObj.FWHost.AppdModePD == PDAppMode.ENUM_SPT_MODE)
                appMode = "SPT";
            else if (FWAppObj.FWHost.AppdModePD == PDAppMode.ENUM_C2_A_CABLE_BRIDGE)
                appMode = "CB";
            else if (FWAppObj.FWHost.AppdModePD == PDAppMode.ENUM_QC3PLUS_MODE)
                appMode = "QC3Plus";
            else if (FWAppObj.FWHost.AppdModePD == PDAppMode.ENUM_CUSTOM_OEM_MODE)
                appMode = "Custom_OEM";
            else if (FWAppObj.FWHost.AppdModePD == PDAppMode.ENUM_PDM_MODE)
                appMode = "PDM";

            return appMode;
        }
        /// <summary>
        /// Copies the files of the source directory into the destination, creating the destination
        /// if needed, and recurses into subdirectories when copySubDirs is true. Every failure is
        /// caught and logged inside this method, so the caller never sees an exception.
        /// </summary>
        internal static void DirectoryCopy(string sourceDirName, string destDirName, bool copySubDirs)
        {
            try
            {
                DirectoryInfo dir = new DirectoryInfo(sourceDirName); 
                if (!dir.Exists) 
                {
                    FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.ErrorLogInFile, 
                        "pnlReport -- >>DirectoryCopy -->>  dir.Exists :: ?? ");
                    // The exception is caught by this method's own catch below, so a missing
                    // source ends up only as two log entries.
                    throw new DirectoryNotFoundException("Source directory does not exist or could not be found: " + sourceDirName); 
                } 
  
                // The subdirectory list is read before any copying but is used only when
                // copySubDirs is set.
                DirectoryInfo[] dirs = dir.GetDirectories(); 
                // If the destination directory doesn't exist, create it. 
                if (!Directory.Exists(destDirName)) 
                { 
                    Directory.CreateDirectory(destDirName);
                    FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.ErrorLogInFile, 
                        "pnlReport -- >>DirectoryCopy() -- >> CreateDirectory -->>  " + destDirName);

                } 
  
                // Get the files in the directory and copy them to the new location. 
                FileInfo[] files = dir.GetFiles(); 
                foreach (FileInfo file in files) 
                { 
                    string temppath = Path.Combine(destDirName, file.Name); 
                    // With overwrite false, CopyTo throws if the file already exists at the
                    // destination; the catch below then stops copying at this level.
                    file.CopyTo(temppath, false);
                } 
  
                // If copying subdirectories, copy them and their contents to new location. 
                if (copySubDirs) 
                { 
                    foreach (DirectoryInfo subdir in dirs) 
                    { 
                        string temppath = Path.Combine(destDirName, subdir.Name); 
                        // Each recursive call has its own try/catch, so a failure inside one
                        // subdirectory is logged there and this loop moves on to the next
                        // subdirectory.
                        DirectoryCopy(subdir.FullName, temppath, copySubDirs); 
                    }
                    FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.ErrorLogInFile, 
                        "SubDir -->> Copied");
                } 
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.ErrorLogInFile, "pnlReport -->>DirectoryCopy() -->> " + ex.ToString());
            }
        }

        /// <summary>
        /// Converts PortNumber into the text "PORT1" to "PORT5", the form ConnectToSeraiPort writes
        /// and expects back in the "&lt;port&gt; ON" reply. Any other value yields an empty string.
        /// </summary>
        public string SerialWriteData(FivePortTestingConfigModel currCfg, PortNumber str5Port)
        {
            string port = "";
            if (str5Port== PortNumber.PORT1)
            {
                port = "PORT1";
            }
            else if (str5Port == PortNumber.PORT2)
            {
                port = "PORT2";
            }
            else if (str5Port == PortNumber.PORT3)
            {
                port = "PORT3";
            }
            else if (str5Port == PortNumber.PORT4)
            {
                port = "PORT4";
            }
            else if (str5Port == PortNumber.PORT5)
            {
                port = "PORT5";
            }
            return port;
        }
        /// <summary>
        /// Opens the COM port at 9600 baud and writes the port text up to five times until the
        /// reply contains "&lt;fivePort&gt; ON". isConnected is set inside the loop before each
        /// write, so it becomes true once the first write on an open port is attempted. A failure
        /// to open the port is logged and returns false.
        /// </summary>
        public bool ConnectToSeraiPort(string strCOMPort, string fivePort)
        {
            bool isConnected = false;
            try
            {
                // Spaces are removed, so an entry such as "COM 3" is opened as "COM3".
                strCOMPort = strCOMPort.Replace(" ", "");
                SerialPort _port = new SerialPort(strCOMPort, 9600);
                if (_port != null)
                {
                    // The 100 ms timeouts bound each read or write call, not the retry loop.
                    _port.ReadTimeout = 100;
                    _port.WriteTimeout = 100;
                    _port.Open();
                    if (_port.IsOpen)
                    {
                        string dataResponse = "";
                        int i = 0;
                        // In the worst case the loop runs five times with a 2000 ms sleep each,
                        // blocking the calling thread for about 10 s.
                        while (!dataResponse.Contains(fivePort + " ON") && i < 5)
                        {
                            isConnected = true;
                            _port.Write(fivePort);
                            Thread.Sleep(2000);
                            // ReadExisting returns only what is already buffered and does not
                            // wait, so the preceding sleep is what gives the device time to
                            // answer.
                            dataResponse = _port.ReadExisting();
                            FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.DeveloperMode, "5-port data : " + dataResponse, DebLogIdentifier.None);
                            i++;
                        }
                    }
                    else
                    {
                        isConnected = false;
                    }
                    _port.Close();
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.DeveloperMode, $"C2WebApp.Controllers.TestConfigurationController -> ConnectToSeraiPort {ex}");
            }
            return isConnected;
        }
        /// <summary>
        /// Runs one IR-drop calibration and returns "Success", "Calibration fails", or, if
        /// non-empty, the status text produced by Initiate, which the finally block puts in place
        /// of either.
        /// </summary>
        public string PerformIrDRopCalibration(IRDropCalibrationModel irDrop)
        {
            string isSuccess = "Calibration fails";
            string strResult = "IR Drop Calibration Status";
            string updateStatus = "";
            try
            {
                SharedIRDropHelper _harIRDropHelper = new SharedIRDropHelper();
                // The UI passes a test-cable value; it is converted to CableType and written back
                // into the model, so every comparison below uses the enum value.
                CableType cableType = _harIRDropHelper.GetCableTypeFromTestCableValue(irDrop.cableType);
                irDrop.cableType = (int)cableType;
                DialogResult _result = DialogResult.None;
                // The first group of cable types gets a prompt about which way the plug faces in
                // Port1 and Port2.
                if (irDrop.cableType == (int)CableType.TestCable_StaticSVIDType_1 ||
                irDrop.cableType == (int)CableType.TestCable_MuxStaticSVID_Vol ||
                irDrop.cableType == (int)CableType.CableType_StaticSVIDType_1 ||
                irDrop.cableType == (int)CableType.TestCable_No_SVIDType)
                {
                    _result = FWAppObj.FWHost.ShowMessage("Contoso Logo on the cable plug of the test cable should be facing upwards in Port1 and Port2",
                        "Cable Orientation", MessageBoxButtons.OK,
                         MessageBoxIcon.Information, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly);
                }
                // The else belongs only to this second check. For any cable outside this group,
                // _result is set to OK here, whatever the first prompt returned.
                if (irDrop.cableType == (int)CableType.TestCable_StaticDPSVIDType ||
                    irDrop.cableType == (int)CableType.C2_Cable_TBT ||
                    irDrop.cableType == (int)CableType.DP_4_Cable_Diff_6_end_Diff ||
                    irDrop.cableType == (int)CableType.UHBR_Cable
                    || irDrop.cableType == (int)CableType.DP2_1_UHBR10_Cable_No_BER_Detection)
                {
                    _result = FWAppObj.FWHost.ShowMessage("Please ensure that Cable Orientation is same in Port1 and Port2",
                        "Cable Orientation", MessageBoxButtons.OK,
                       MessageBoxIcon.Information, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly);
                }
                else
                    _result = DialogResult.OK;

                // Calibration goes ahead only on OK. Otherwise nothing runs and the method returns
                // "Calibration fails", because updateStatus is still empty.
                if (_result == DialogResult.OK)
                {
                    // This overload shows a waiting text; the call in finally with an empty text
                    // uses the same overload to clear it.
                    FWAppObj.FWHost.ShowMessage("", "", "", MessageBoxButtons.OK, MessageBoxIcon.Information,
                                        MessageBoxDefaultButton.Button1, false, ResponseButton.NONE, 400, 8, "IR drop calibration is in progress. Please wait for few minutes");

                    // Slashes, colons and spaces in the current-culture date string are replaced
                    // with underscores so that it can form part of a folder or file name.
                    string date = DateTime.Now.ToString().Replace("/", "_").Replace(":", "_").Replace(" ", "_");
                    #region Get Path in String
                    string runTimeDataRoot = FWAppObj.FWHost.CableIRDrop;
                    string FilePath = runTimeDataRoot + "CableCompensation_" + date;
                    #endregion

                    // If the log stream cannot be created, calibration is skipped without any
                    // message and the failure result stands.
                    bool isCreated = objInitIRDrop.InitializeStreamWrite("IRDrop_Log", FilePath);


                    if (isCreated)
                    {
                        
                        // The measurement location is derived from the cable type, so the location
                        // and cable type passed to Initiate always come from the same enum value.
                        int determine_IR_Drop_Location = _harIRDropHelper.DecideIR_Drop_Location((CableType)irDrop.cableType);
                        // Initiate returns its status text through updateStatus; the finally block
                        // returns that text when it is non-empty.
                        bool isSuceess = objInitIRDrop.Initiate((CableType)irDrop.cableType, out updateStatus, (IrDropCableLocation)determine_IR_Drop_Location,
                            irDrop.cableName);
                        objtesterComm.objReport.DataInMainFolder(FilePath, true, false, false);

                        // The log stream is closed on both the success and failure outcomes,
                        // before the result message is shown.
                        objInitIRDrop.CloseStream();

                        if (isSuceess)
                        {
                            
                            FWAppObj.FWHost.ShowMessage(string.Format("IR drop Values are updated.\n Please restart the {0} if you are done with cable {1}"
                           , FWAppObj.FWHost.ApplicationType.DeclaredName(), strResult), null, MessageBoxButtons.OK, MessageBoxIcon.Information,
                           MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly);
                            isSuccess = "Success";
                        }
                        else
                        {
                            // strResult is appended to the failure text, just as it is inserted
                            // into the success text.
                            FWAppObj.FWHost.ShowMessage("IR drop Calibration Failed, Please flip the cable in Port2 end and try again " + strResult, null, MessageBoxButtons.OK, MessageBoxIcon.Information,
                            MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.DeveloperMode, $"PerformIrDRopCalibration -> {ex}");
            }
            finally
            {
                // Runs on every path, including after an exception, so the progress text from the
                // start is always cleared. It also logs objInitIRDrop.UpdateStatus.
                FWAppObj.FWHost.ShowMessage("", "", "", MessageBoxButtons.OK, MessageBoxIcon.Information,
                        MessageBoxDefaultButton.Button1, false, ResponseButton.NONE, 400, 8, "");
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.ErrorLogInFile, objInitIRDrop.UpdateStatus);
                if (!String.IsNullOrEmpty(updateStatus))
                    isSuccess = updateStatus;
            }
            return isSuccess;
        }

        /// <summary>
        /// Records the host software version in trace metadata and copies the gen2
        /// default-grade-offset flag from the property bag to the host. An exception, such as a
        /// failed bool cast, is logged by PDValidationHelper.
        /// </summary>
        public void UpdatePDModuleVersion()
        {
            try
            {
                var version = (FWAppObj.FWHost != null) ? FWAppObj.FWHost.SWVersion : string.Empty;
                FWAppObj.FWHost.TraceMetaDat.AddMetaData(MetaDataTyp.AppVersion, version);

                // The (bool) cast throws if the property value is not a boxed bool; the catch
                // below handles it, and the flag keeps its previous value.
                FWAppObj.FWHost.IsGen2DefGradOffVal = (bool)FWAppObj.FWHost.PropertyBag.GetPropertyValue(PropertyItem.IS_GEN2_DEF_GRAD_OFF_VAL);
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.DeveloperMode, string.Format("IsGen2DefGradOffVal set to {0}", FWAppObj.FWHost.IsGen2DefGradOffVal));//2022.01.31
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
        }
        /// <summary>
        /// Builds a CSV name from the current MOI folder, "_ADC" and the current timestamp, then
        /// asks the shared FileHelper to save the CuttentMoi file type under that name.
        /// </summary>
        void SaveLSADCInFile(FileType fileType)
        {
            var timeStamp = ModuleHelper.GetCurrentDateAndTime();
            var fileName = ModuleHelper.Current_MOIFolder + "_ADC" + timeStamp + ".csv";
            FWAppObj.FWHost.FileHelperObj.SaveFile(FileType.CuttentMoi, fileName);
        }
        /// <summary>
        /// Loads the save-CSV flag from the property bag into the host. InitiateFileHelper and
        /// CreateFileForLSADC both branch on this flag, so this must run before them.
        /// </summary>
        void UpdateSaveCSVProperty()
        {
            FWAppObj.FWHost.IsSaveCSVFile = (bool)FWAppObj.FWHost.PropertyBag.GetPropertyValue(PropertyItem.IS_SAVE_CSV_FILE);
            FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.DeveloperMode, $"Save CSV file: {FWAppObj.FWHost.IsSaveCSVFile}");
        }
        /// <summary>
        /// Creates the shared FileHelper only when CSV saving is on, and only once; later calls
        /// reuse the existing instance.
        /// </summary>
        void InitiateFileHelper()
        {
            if (FWAppObj.FWHost.IsSaveCSVFile)
            {
                if (FWAppObj.FWHost.FileHelperObj == null)
                {
                    FWAppObj.FWHost.FileHelperObj = new FileHelper();
                }
            }
        }
        /// <summary>
        /// Dereferences FileHelperObj without a null check, so InitiateFileHelper must already have
        /// run while the flag was on.
        /// </summary>
        void CreateFileForLSADC()
        {
            if (FWAppObj.FWHost.IsSaveCSVFile)
            {
                FWAppObj.FWHost.FileHelperObj.CreateFile(FileType.CuttentMoi);
            }
        }
        #region TBT
        /// <summary>
        /// Fills ModuleHelper.TBTResistanceData for the current controller index. If TBTData.json
        /// is missing, the defaults are written to it and used regardless of the property. Once the
        /// file exists, it is read only when the take-from-JSON property is true; otherwise the
        /// defaults are used again.
        /// </summary>
        public void GenerateAndReadTBTResistanceData()
        {
            try
            {
                List<TBT_Resistance> tbt_Resistances = null;
                // The property is read before the file check, so a missing or non-bool value
                // throws here and leaves the controller's slot unchanged.
                bool IsDataTakenFromTBTData_JSON_File = (bool)FWAppObj.FWHost.PropertyBag.GetPropertyValue(PropertyItem.IS_TAKE_TBT_RESISTANCE_DATA_FROM_JSON);
                string filePath = FWAppObj.FWHost.AppDataFolder + "TBTData.json";
                if (!File.Exists(filePath))
                {
                    FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.ErrorLogInFile, "TBTData JSON file created newly");
                    tbt_Resistances = GetDefaultTBTResistanceData();

                    var jsonSerializer = new JsonSerializer();
                    // Null members are left out of the written JSON.
                    jsonSerializer.NullValueHandling = NullValueHandling.Ignore;

                    using (StreamWriter streamWriter = new StreamWriter(filePath))
                    {
                        using (JsonWriter writer = new JsonTextWriter(streamWriter))
                        {
                            // The writers are disposed in reverse order by the using blocks, so
                            // the file is flushed and closed before the data is stored below.
                            jsonSerializer.Serialize(writer, tbt_Resistances);
                        }
                    }
                }
                else
                {
                    if (IsDataTakenFromTBTData_JSON_File)
                    {
                        FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.ErrorLogInFile, "Taking TBT Resistance data from TBTData JSON file");
                        using (StreamReader r = new StreamReader(filePath))
                        {
                            string json = r.ReadToEnd();
                            // Malformed JSON throws and is logged, and JSON text "null"
                            // deserializes to null; in both cases the existing slot contents are
                            // kept.
                            tbt_Resistances = JsonConvert.DeserializeObject<List<TBT_Resistance>>(json);
                        }
                    }
                    else
                    {
                        FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.ErrorLogInFile, "Taking default TBT Resistance data from object");
                        tbt_Resistances = GetDefaultTBTResistanceData();
                    }
                }

                // A null list never overwrites the slot, so a failed default build or read keeps
                // whatever was stored before.
                if (tbt_Resistances != null)
                {
                    ModuleHelper.TBTResistanceData[FWAppObj.FWHost.Controller_Index] = tbt_Resistances;
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.DeveloperMode, ex.ToString());
            }
        }

        /// <summary>
        /// Builds entries for cable ONE and cable TWO, each filled with channels in the order
        /// CHANNEL1, CLOSE_ALL, CHANNEL2 from the built-in table. On an exception it returns the
        /// list built so far, which is null only if creating the list itself failed.
        /// </summary>
        private List<TBT_Resistance> GetDefaultTBTResistanceData()
        {
            List<TBT_Resistance> tbt_Resistances = null;
            try
            {
                tbt_Resistances = new List<TBT_Resistance>();

                TBT_Resistance resistanceForCable1 = new TBT_Resistance();
                resistanceForCable1.CableNumber = TBT_IRDRP_Cabel.ONE;
                TBT_RESISTANCE_CHANNEL currentChannel = TBT_RESISTANCE_CHANNEL.CHANNEL1;
                GetDefaultValue(resistanceForCable1, currentChannel);

                currentChannel = TBT_RESISTANCE_CHANNEL.CLOSE_ALL;
                GetDefaultValue(resistanceForCable1, currentChannel);

                currentChannel = TBT_RESISTANCE_CHANNEL.CHANNEL2;
                GetDefaultValue(resistanceForCable1, currentChannel);

                // Each cable is added to the list only after all three of its channels are filled.
                tbt_Resistances.Add(resistanceForCable1);

                //Cable2
                TBT_Resistance resistanceForCable2 = new TBT_Resistance();
                resistanceForCable2.CableNumber = TBT_IRDRP_Cabel.TWO;
                currentChannel = TBT_RESISTANCE_CHANNEL.CHANNEL1;
                GetDefaultValue(resistanceForCable2, currentChannel);

                currentChannel = TBT_RESISTANCE_CHANNEL.CLOSE_ALL;
                GetDefaultValue(resistanceForCable2, currentChannel);

                currentChannel = TBT_RESISTANCE_CHANNEL.CHANNEL2;
                GetDefaultValue(resistanceForCable2, currentChannel);

                tbt_Resistances.Add(resistanceForCable2);
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.DeveloperMode, ex.ToString());
            }

            return tbt_Resistances;
        }
        /// <summary>
        /// Creates one channel record, fills its defaults by the cable's number, and adds it to
        /// that cable's ChannelData keyed by the record's channel. Errors are logged and the record
        /// is not added.
        /// </summary>
        private void GetDefaultValue(TBT_Resistance resistanceForCable1, TBT_RESISTANCE_CHANNEL currentChannel)
        {
            try
            {
                TBT_Resistance_Data resistance = new TBT_Resistance_Data();
                resistance.Channel = currentChannel;
                // The cable number must already be set on the cable object, because it selects the
                // default row.
                SetChannelResistanceDefaultData(resistanceForCable1.CableNumber, ref resistance);
                resistanceForCable1.ChannelData.Add(resistance.Channel, resistance);
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.DeveloperMode, ex.ToString());
            }
        }
        /// <summary>
        /// Sets the six resistance fields from a fixed table chosen by cable number and channel. In
        /// every row the CC1 and CC2 values are equal. A cable or channel not in the table leaves
        /// the record as constructed.
        /// </summary>
        private void SetChannelResistanceDefaultData(TBT_IRDRP_Cabel cableNumber, ref TBT_Resistance_Data resistance)
        {
            try
            {
                switch (cableNumber)
                {
                    case TBT_IRDRP_Cabel.ONE:
                        #region Cable 1
                        switch (resistance.Channel)
                        {
                            case TBT_RESISTANCE_CHANNEL.CHANNEL1:
                                resistance.PA_VBUS_RESISTANCE = 380;
                                resistance.PA_CC2_RESISTANCE = 228;
                                resistance.PA_CC1_RESISTANCE = 228;
                                resistance.PB_VBUS_RESISTANCE = 61;
                                resistance.PB_CC2_RESISTANCE = 108;
                                resistance.PB_CC1_RESISTANCE = 108;
                                break;
                            case TBT_RESISTANCE_CHANNEL.CHANNEL2:
                                resistance.PA_VBUS_RESISTANCE = 1210;
                                resistance.PA_CC2_RESISTANCE = 18100;
                                resistance.PA_CC1_RESISTANCE = 18100;
                                resistance.PB_VBUS_RESISTANCE = 538;
                                resistance.PB_CC2_RESISTANCE = 1350;
                                resistance.PB_CC1_RESISTANCE = 1350;
                                break;
                            case TBT_RESISTANCE_CHANNEL.CLOSE_ALL:
                                resistance.PA_VBUS_RESISTANCE = 991;
                                resistance.PA_CC2_RESISTANCE = 13468;
                                resistance.PA_CC1_RESISTANCE = 13468;
                                resistance.PB_VBUS_RESISTANCE = 598;
                                resistance.PB_CC2_RESISTANCE = 605;
                                resistance.PB_CC1_RESISTANCE = 605;
                                break;
                            default:
                                break;
                        }
                        #endregion
                        break;
                    case TBT_IRDRP_Cabel.TWO:
                        #region Cable 2
                        switch (resistance.Channel)
                        {
                            case TBT_RESISTANCE_CHANNEL.CHANNEL1:
                                resistance.PA_VBUS_RESISTANCE = 106;
                                resistance.PA_CC2_RESISTANCE = 194;
                                resistance.PA_CC1_RESISTANCE = 194;
                                resistance.PB_VBUS_RESISTANCE = 442;
                                resistance.PB_CC2_RESISTANCE = 675;
                                resistance.PB_CC1_RESISTANCE = 675;
                                break;
                            case TBT_RESISTANCE_CHANNEL.CHANNEL2:
                                resistance.PA_VBUS_RESISTANCE = 565;
                                resistance.PA_CC2_RESISTANCE = 320;
                                resistance.PA_CC1_RESISTANCE = 320;
                                resistance.PB_VBUS_RESISTANCE = 1488;
                                resistance.PB_CC2_RESISTANCE = 18210;
                                resistance.PB_CC1_RESISTANCE = 18210;
                                break;
                            case TBT_RESISTANCE_CHANNEL.CLOSE_ALL:
                                resistance.PA_VBUS_RESISTANCE = 480;
                                resistance.PA_CC2_RESISTANCE = 190;
                                resistance.PA_CC1_RESISTANCE = 190;
                                resistance.PB_VBUS_RESISTANCE = 1350;
                                resistance.PB_CC2_RESISTANCE = 18710;
                                resistance.PB_CC1_RESISTANCE = 18710;
                                break;
                            default:
                                break;
                        }
                        #endregion
                        break;
                    default:
                        break;
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.DeveloperMode, ex.ToString());
            }
        }

        /// <summary>
        /// Returns false if any CHANNEL1 record of cable ONE or TWO in the board calibration data
        /// has a PA VBUS resistance that is not above zero. An empty collection returns true, and
        /// other channels and fields are not checked. If an exception occurs, it is logged and the
        /// result found so far is returned.
        /// </summary>
        public bool IsTBTResistanceHavingValue()
        {
            // Starts as true and is only ever cleared, so a single bad record makes the whole
            // check fail.
            bool isValid = true;
            try
            {
                if (PD_Helper.BoardCaliData.TBT_IR_Drop_Resistance.Count > 0)
                {
                    for (int i = 0; i < PD_Helper.BoardCaliData.TBT_IR_Drop_Resistance.Count; i++)
                    {
                        // Items are fetched by position with ElementAt over the dictionary's
                        // enumeration.
                        var item = PD_Helper.BoardCaliData.TBT_IR_Drop_Resistance.ElementAt(i);
                        for (int j = 0; j < item.Value.ChannelData.Count; j++)
                        {
                            var channelEntry = item.Value.ChannelData.ElementAt(j);
                            TBT_Resistance_Data region = channelEntry.Value;
                            // The cable key comes from the outer dictionary entry and the channel
                            // from the inner record, so both must match for the check to apply.
                            if (region.Channel == TBT_RESISTANCE_CHANNEL.CHANNEL1 && (item.Key == TBT_IRDRP_Cabel.ONE || item.Key == TBT_IRDRP_Cabel.TWO))
                            {
                                // Written as a negated greater-than, so both zero and negative
                                // values count as missing.
                                if (!(region.PA_VBUS_RESISTANCE > 0))
                                {
                                    isValid = false;
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.DeveloperMode, ex.ToString());
            }
            return isValid;
        }
        #endregion
    }
}
