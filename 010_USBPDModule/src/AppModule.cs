/*
 * Implements the lifecycle hooks that a host framework calls on the USB-PD module. Initiaize
 * stores the Host that later methods use for logging, for the application data folder and for the
 * results store, so it must run before them. Before a run, PrepareExecute and WorkerMethod clear
 * temporary files through ModuleHelper and reset shared run state. Forcestop walks the engine's
 * tester communication objects to stop streaming and reset the test case now executing. Most
 * methods report success as a bool that turns false only when an exception is caught.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using AppFrameWork;
using TestCaseHelper;
using SelvaDex;
using System.Drawing;
namespace USB_PDModule
{
    /// <summary>
    /// Methods here that read HostRef throw a NullReferenceException if Initiaize has not stored a
    /// host first; PrepareExecute catches it and returns false.
    /// </summary>
    public class AppModule
    {
        /// <summary>
        /// Engine whose tester communication streamer Forcestop stops; every use is guarded by a
        /// null check, so a null engine makes Forcestop do nothing and return true.
        /// </summary>
        USB_PD_Engine objPDEng = null;
        #region Methods
        public AppModule()
        {
        }
        public void GenerateModuleDocks()
        {
            try
            { 


            }
            catch (Exception ex) { }
        }
        /// <summary>
        /// Set only by Initiaize; read for AppDataFolder paths, ResultsKeeper and debug logging.
        /// </summary>
        private Host HostRef = null; 
        /// <summary>
        /// The only work is storing the host reference, and its failure handler logs through
        /// FWAppObj.FWHost, because HostRef may not be usable yet.
        /// </summary>
        public bool Initiaize(Host host)
        {
            bool retCode = true;
            try
            {
                HostRef = host; 
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.File, "USB-PD : AppModule : initialize() ", ex);
                retCode = false;
            }
            return retCode;
        }
        public bool CheckLicense()
        {
            bool retCode = true;
            try
            {
            }
            catch (Exception ex)
            {
                retCode = false;
            }
            return retCode;
        }
        /// <summary>
        /// Returns one colour per CommandSubType value from 0 to 22 in enum order, so the colour at
        /// index p belongs to subtype p. If GetColor throws partway, the colours gathered so far
        /// are returned.
        /// </summary>
        public List<Color> UpdateBusdiagramColor()
        {
            List<Color> ColorList = new List<Color>();
            try
            {
                for (int p = 0; p < 23; p++)
                {
                    ColorList.Add(ModuleHelper.GetColor((CommandSubType)p));
                }
            }
            catch (Exception ex)
            {
                HostRef.WriteToDebugLogger(DebugModeType.File, "AppModule (USB_PD): UpdateBusdiagramColor() ", ex);
            }
            return ColorList;
        }
        /// <summary>
        /// Removes temporary content under HostRef.AppDataFolder. Each file delete has its own try,
        /// so one locked file is logged and skipped without stopping the rest. The return value is
        /// false only when the outer setup or loops throw. The final SignalFiles pass runs even
        /// then.
        /// </summary>
        private bool DeleteAppTempFiles(bool IstempReportDelete=true)
        {
            #region Method_Desc
            /*
             * Deleting Temp Files
             */
            #endregion
            bool retCode = true;
            try
            {
                string appTempFolder = HostRef.AppDataFolder + "SignalFiles\\";
                string appTempReportFolder = HostRef.AppDataFolder + FWAppObj.FWHost.TempReportPath;
                string appDataFolder = HostRef.AppDataFolder + "AppData\\";
                string propFileName = "PropertyFile.ini";
                // The report folder is created first, so the GetDirectories call on it does not
                // throw on a first run when it is missing.
                if (!System.IO.Directory.Exists(appTempReportFolder)) System.IO.Directory.CreateDirectory(appTempReportFolder);
                // If SignalFiles or AppData is missing, this enumeration throws, the outer catch
                // sets retCode false, and every delete in this block is skipped.
                string[] tempFiles = System.IO.Directory.GetFiles(appTempFolder);

                string[] appTmpFiles = System.IO.Directory.GetFiles(appDataFolder);
                string[] SignalFolder;
                SignalFolder = System.IO.Directory.GetDirectories(appTempFolder);
                string[] tmpReportFolder;
                tmpReportFolder = System.IO.Directory.GetDirectories(appTempReportFolder);

                #region Delete Signal files
                for (int i = 0; i < tempFiles.Length; i++)
                {
                    // The match is a case-insensitive substring test on the full path. For
                    // example, ...\SignalFiles\propertyfile.INI is kept, and so is any other file
                    // whose path contains that name.
                    if (!tempFiles[i].ToUpper().Contains(propFileName.ToUpper()))
                    {
                        try { System.IO.File.Delete(tempFiles[i]); }
                        catch (Exception ex) { HostRef.WriteToDebugLogger(DebugModeType.File, "AppModule : USBPDModule : DeleteAppTempFiles() - SignalFiles:\n", ex); }
                    }
                }
                #endregion

                #region Delete App files
                for (int i = 0; i < appTmpFiles.Length; i++)
                {
                    if (!appTmpFiles[i].ToUpper().Contains(propFileName.ToUpper()))
                    {
                        try { System.IO.File.Delete(appTmpFiles[i]); }
                        catch (Exception ex) { HostRef.WriteToDebugLogger(DebugModeType.File, "AppModule : USBPDModule : DeleteAppTempFiles() - App data files:\n", ex); }
                    }
                }

                #endregion

                #region Delete Signal file folders
                // Each direct subfolder of SignalFiles is emptied of files and then removed.
                // Directory.Delete without the recursive flag needs an empty folder, so a nested
                // subfolder or an undeleted file makes it throw. The error is logged and the loop
                // moves on to the next folder.
                for (int i = 0; i < SignalFolder.Length; i++)
                {
                    try
                    {
                        tempFiles = System.IO.Directory.GetFiles(SignalFolder[i]);
                        for (int j = 0; j < tempFiles.Length; j++)
                        {
                            try { System.IO.File.Delete(tempFiles[j]); }
                            catch (Exception ex) { HostRef.WriteToDebugLogger(DebugModeType.File, "AppModule : USBPDModule : DeleteAppTempFiles() - Signal FOlder Files:\n", ex); }
                        }
                        System.IO.Directory.Delete(SignalFolder[i]);
                    }
                    catch (Exception ex) { HostRef.WriteToDebugLogger(DebugModeType.File, "AppModule : USBPDModule : DeleteAppTempFolders() - Signal FOlder :\n", ex); }
                }
                #endregion
                // With the default true, report folders are also cleared; pass false to keep
                // generated reports.
                if (IstempReportDelete)
                {
                    #region Delete Temp Report folders
                    for (int i = 0; i < tmpReportFolder.Length; i++)
                    {
                        try
                        {
                            // The report folder's own files are listed before its subfolders are
                            // removed and deleted after them. The layout handled is report folder,
                            // subfolder, sub-subfolder, files. Anything nested deeper stays
                            // behind, so the non-recursive Directory.Delete calls throw and that
                            // report folder is logged and left.
                            tempFiles = System.IO.Directory.GetFiles(tmpReportFolder[i]);
                            SignalFolder = System.IO.Directory.GetDirectories(tmpReportFolder[i]);
                            for (int SignalFolderCount = 0; SignalFolderCount < SignalFolder.Length; SignalFolderCount++)
                            {
                                string[] TinynErrDoc = System.IO.Directory.GetDirectories(SignalFolder[SignalFolderCount]);
                                for (int TinynErrCount = 0; TinynErrCount < TinynErrDoc.Length; TinynErrCount++)
                                {
                                    string[] TinynErrFiles = System.IO.Directory.GetFiles(TinynErrDoc[TinynErrCount]);
                                    for (int j = 0; j < TinynErrFiles.Length; j++)
                                    {
                                        try { System.IO.File.Delete(TinynErrFiles[j]); }
                                        catch (Exception ex) { HostRef.WriteToDebugLogger(DebugModeType.File, "AppModule : USBPDModule : DeleteAppTempFiles() - Signal FOlder Files:\n", ex); }
                                    }
                                    System.IO.Directory.Delete(TinynErrDoc[TinynErrCount]);
                                }

                                System.IO.Directory.Delete(SignalFolder[SignalFolderCount]);

                            }
                            for (int j = 0; j < tempFiles.Length; j++)
                            {
                                try { System.IO.File.Delete(tempFiles[j]); }
                                catch (Exception ex) { HostRef.WriteToDebugLogger(DebugModeType.File, "AppModule : USBPDModule : DeleteAppTempFiles() - Signal FOlder Files:\n", ex); }
                            }
                            // The report folder is removed only after its files and two subfolder
                            // levels are gone; any earlier throw skips it through the catch below.
                            System.IO.Directory.Delete(tmpReportFolder[i]);
                        }
                        catch (Exception ex) { HostRef.WriteToDebugLogger(DebugModeType.File, "AppModule : USBPDModule : DeleteAppTempFolders() - Signal FOlder :\n", ex); }
                    }
                    #endregion
                }

            }
            catch (Exception ex)
            {
                retCode = false;
                HostRef.WriteToDebugLogger(DebugModeType.File, "AppModule : USBPDModule : DeleteAppTempFiles() ", ex);
            }
            #region Delete Signal Data Files in signal folders

            // Runs after the main block whatever its outcome, deleting every file directly in
            // SignalFiles. Unlike the first pass, no file name is excluded here.
            try
            {
                string SignalFilePath = HostRef.AppDataFolder + "SignalFiles\\";
                string[] SignalFiles = System.IO.Directory.GetFiles(SignalFilePath);
                for (int i = 0; i < SignalFiles.Length; i++)
                {
                    try { System.IO.File.Delete(SignalFiles[i]); }
                    catch (Exception ex) { HostRef.WriteToDebugLogger(DebugModeType.File, "AppModule : USBPDModule : DeleteAppTempFiles() - Signal files:\n", ex); }
                }
            }
            catch (Exception ex) { HostRef.WriteToDebugLogger(DebugModeType.File, "AppModule : USBPDModule : DeleteAppTempFiles() -> signal files ", ex); }
            #endregion
            return retCode;
        }
        private bool LoadProperties(string absPath)
        {
            bool retCode = true;
            try
            {
                AppProperty aProperty = new AppProperty();
            }
            catch (Exception ex)
            {
                retCode = false;
            }
            return retCode;
        }
        public bool LoadProperties()
        {
            bool retCode = true;
            try
            {
            }
            catch (Exception ex)
            {
                retCode = false;
            }
            return retCode;
        }
        /// <summary>
        /// The steps run in order: clear temporary files, update properties, clear stored results,
        /// then create the packet detail table. An exception at any step skips the steps after it
        /// and returns false.
        /// </summary>
        public bool PrepareExecute()
        {
            bool retCode = true;

            try
            {
                ModuleHelper.DeleteAppTempFiles(false, true);
                UpdateProperties();
                HostRef.ResultsKeeper.ClearResults();
                ModuleHelper.CreatePacketDetailTable();
            }
            catch (Exception ex)
            {
                HostRef.WriteToDebugLogger(DebugModeType.File, "PrepareExecute() : ", ex);
                retCode = false;
            }
            return retCode;
        }




        public void OnExecutionCompleted()
        {
        }

        public bool SaveProperty(string absPath)
        {
            bool retCode = true;
            try
            {
            }
            catch (Exception ex)
            {
                retCode = false;
            }
            return retCode;
        }
        public bool UnLoadProperties()
        {
            var retCode = true;
            try
            {
            }
            catch (Exception ex)
            {
            }
            return retCode;
        }

        /// <summary>
        /// Prepares shared state at the start of a run and records memory usage with a run label.
        /// </summary>
        public bool WorkerMethod()
        {
            bool retCode = true;
            try
            {
                // The debug log is cleared only when the framework host exists, so a missing host
                // does not throw here.
                if (FWAppObj.FWHost != null) FWAppObj.FWHost.ClearDebugLogFile(true);
                ModuleHelper.DeleteAppTempFiles(false, true);
                // RunType is a local fixed at 0, so RunTest stays "ProtDecode" and that label is
                // what gets logged.
                int RunType = 0;
                string RunTest = "ProtDecode";
                if (RunType == 1) RunTest = "Compliance";
                if (RunType == 2) RunTest = "QuadraMax";
                if (RunType == 3) RunTest = "Miscellaneous";
                ModuleHelper.MemoryUsageInfo("Run Started : " + RunTest);
                // Start and stop stamps both take the current time as culture-formatted strings,
                // so they hold the same moment until something else updates them.
                ModuleHelper.strTestGrpExec_St = DateTime.Now.ToString();
                ModuleHelper.strTestGrpExec_Sp = DateTime.Now.ToString();
            }
            catch (Exception ex)
            {
                retCode = false;
            }
            return retCode;
        }
        #endregion Workers
        /// <summary>
        /// Stops an ongoing run without throwing to the caller; any exception is logged through
        /// FWAppObj.FWHost and returned as false.
        /// </summary>
        public bool Forcestop()
        {
            // Starts true and is set false only if the stop throws.
            bool retCode = true;
            try
            {
                #region "Gracefull Exit handler"
                if ((objPDEng!= null))
                {

                    if((objPDEng.objtesterComm != null))
                    {
                        // Each link in the engine-to-thread chain is checked for null before use,
                        // and StopStreamer is called only while the streaming thread is still
                        // alive.
                        if (objPDEng.objtesterComm.m_StrmSrv != null)
                            if (objPDEng.objtesterComm.m_StrmSrv.m_LSADCthread != null)
                            {
                                 if (objPDEng.objtesterComm.m_StrmSrv.m_LSADCthread.IsAlive)
                           objPDEng.objtesterComm.m_StrmSrv.StopStreamer(3, false);
                            }
                    // This loop and the report flag below run only when objtesterComm is not null.
                    // Every entry whose enum equals PresentExecuTestEnum is reset, not just the
                    // first match.
                    for (int CaseCount =0;CaseCount < ModuleHelper.TestCaseList.Count;CaseCount++ )
                    {
                        if (ModuleHelper.TestCaseList[CaseCount].TestCaseEnum == ModuleHelper.PresentExecuTestEnum)
                        {
                            ModuleHelper.TestCaseList[CaseCount].Reset();
                        }
                    }
                    // Set after the reset so that shared state records a report save for the
                    // stopped run.
                    ModuleHelper.IsReportSave = true;
                }
                }
                #endregion
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.File, "USBPDC2 : AppModule : ForceStop() -> ", ex);
                retCode = false;
            }
            return retCode;
        }
        public bool UpdateProperties()
        {
            return true;
        }
        public bool UpdateUI()
        {
            return true;
        }
    }
}
