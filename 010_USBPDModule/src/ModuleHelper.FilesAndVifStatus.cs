/*
 * Static helpers for a USB PD test module. They copy debug-logging switches from the host property
 * bag into shared flags, clear temporary signal, app-data, report and backup folders, and convert
 * test groups, voltages, timestamps and QC test ids. DeleteAppTempFiles and ClearAppData give
 * individual deletes their own try, so one failing entry is logged and the sweep continues. The
 * smaller folder helpers put one try around a whole loop instead. GetDiret passes its result
 * through the shared PresentDiretory and PreviousDiretory fields, which DeleteAppTempFiles reads
 * right after each call, so those calls and reads must stay together. The VIF helpers treat a null
 * dynamic value as missing: one maps it to Status.I, the other can mark a supplied test result
 * Fail.
 */
using System;
using System.Linq;
using System.Runtime.InteropServices;
using System.Reflection;
using TestCaseHelper;
using NorveVo;
using BeltaRex;
using System.IO;
using System.Windows.Forms;
using System.Windows;
using System.Windows.Controls;
using SelvaDex;
using AppFrameWork;
namespace USB_PDModule
{
    public static partial class ModuleHelper
    {
        #region Methods

        /// <summary>
        /// Copies debug-logging switches from the host property bag into static flags read
        /// elsewhere. The BMC-decoded flag goes to PDmessageDecodeEngine and the three raw DMA save
        /// flags go to DataStreamService. It then logs the raw-save settings and sets fixed
        /// Ethernet read and write delays when a connection object exists. Any exception is logged
        /// as an error and false is returned.
        /// </summary>
        public static bool LogDebugData()
        {
            bool retVal = false;
            try
            {
                AppFrameWork.PropertyBag PDcurrentPropBag = AppFrameWork.FWAppObj.FWHost.PropertyBag;
                bool bRes = false;
              
                bool bSaveRawData = false, bSaveRawLSADC = false, bSaveRawHSADC = false, bSaveRawCCLine = false;
                bool bSaveBMCDecd = false;
                bool bSaveRXFilterData = false;
                bSaveBMCDecd = PDcurrentPropBag.GetPropertyValue(AppFrameWork.PropertyItem.LogBMCDecoded);
                PDmessageDecodeEngine.m_LogBMCDecoded = bSaveBMCDecd;
                bSaveRXFilterData = PDcurrentPropBag.GetPropertyValue(AppFrameWork.PropertyItem.DebEnableRxFilter);
                DataStreamService.m_SaveRawLSADCToFile = PDcurrentPropBag.GetPropertyValue(AppFrameWork.PropertyItem.SaveRawLSADCToFile);
                DataStreamService.m_SaveRawHSADCToFile = PDcurrentPropBag.GetPropertyValue(AppFrameWork.PropertyItem.SaveRawHSADCToFile);
                DataStreamService.m_SaveRawCCLineToFile = PDcurrentPropBag.GetPropertyValue(AppFrameWork.PropertyItem.SaveRawCCLineToFile);

                AppFrameWork.FWAppObj.FWHost.WriteToDebugLogger(AppFrameWork.DebugModeType.Info,
                    String.Format("Save raw DMA data into file - LSADC: {0}, HSADC: {1}, CCLine: {2}", DataStreamService.m_SaveRawLSADCToFile, DataStreamService.m_SaveRawHSADCToFile, DataStreamService.m_SaveRawCCLineToFile));

                // Both delays are fixed at 14 whatever the property bag holds, and they overwrite
                // the values already on the Ethernet object.
                int iWriteTrouthputDelay = 14;
                int iReadTrouthputDelay = 14;

                // Without an Ethernet connection object the delays are left untouched and the
                // method carries on to its result.
                if (PD_Controller.EthernetCommunication != null)
                {
                    PD_Controller.EthernetCommunication.iWritetimeDelay = iWriteTrouthputDelay;
                    PD_Controller.EthernetCommunication.iReadtimeDelay = iReadTrouthputDelay;
                }
                // Of these four locals only bSaveBMCDecd is assigned from the property bag, so the
                // result is true exactly when LogBMCDecoded is on. The three raw DMA flags set
                // above don't affect it.
                retVal = (bSaveRawData || bSaveRawLSADC || bSaveRawHSADC || bSaveBMCDecd);
            }
            catch (Exception ex)
            {
                AppFrameWork.FWAppObj.FWHost.WriteToDebugLogger(AppFrameWork.DebugModeType.Error, MethodBase.GetCurrentMethod().Name + " - " + ex.ToString());
            }
            return retVal;
        }


        /// <summary>
        /// Maps a TestGroup value to its display label through a chain of equality checks. Any
        /// value not listed, including enum members added later, yields "Invalid test group" rather
        /// than an exception.
        /// </summary>
        public static string TestGroupDescription_PD3(TestGroup tstGroup)
        {

            string retVal = "";
            try
            {
                if (tstGroup == (TestGroup.Cable))
                    retVal = "Cable Tests";
                else if (tstGroup == TestGroup.Cons)
                    retVal = "Consistency Tests";
                else if (tstGroup == TestGroup.LL)
                    retVal = "Link Layer Tests";
                else if (tstGroup == TestGroup.Sink)
                    retVal = "Sink Tests";
                else if (tstGroup == TestGroup.Source)
                    retVal = "Sourcec Tests";
                else if (tstGroup == TestGroup.VDM)
                    retVal = "VDM Tests";
                else if (tstGroup == TestGroup.CableAdd)
                    retVal = "Cable Additional Tests";
                else if (tstGroup == TestGroup.SourcePowerTstCases)
                    retVal = "Source Power Test Cases";

                else
                    retVal = "Invalid test group";

            }
            catch (Exception)
            {
            }
            return retVal;
        }

        /// <summary>
        /// Looks one level into FolderLoaction and records the first subdirectory returned in
        /// PresentDiretory, with the folder itself in PreviousDiretory; the loop breaks after the
        /// first entry. With no subdirectories both fields keep their earlier values, yet true is
        /// still returned. A missing folder throws to the caller, since there is no catch here.
        /// </summary>
        public static bool GetDiret(string FolderLoaction)
        {
            bool Isfile = false;
            string[] fileArray = Directory.GetDirectories(FolderLoaction);
            if (fileArray != null)
            {
                Isfile = true;
                for (int i = 0; i < fileArray.Length; i++)
                {
                    PresentDiretory = fileArray[i];
                    PreviousDiretory = FolderLoaction;
                    break;
                }
            }
            return Isfile;
        }
        /// <summary>
        /// Clears the module's temporary signal files, app-data files and report folders under the
        /// active module's AppDataFolder. IstempFilesDelete governs the signal and app-data part
        /// and IstempReportDelete the report part. Individual delete failures are logged at Info
        /// level and skipped. The result becomes false only when an exception escapes the first
        /// main try block.
        /// </summary>
        public static bool DeleteAppTempFiles(bool IstempReportDelete = true, bool IstempFilesDelete = true)
        {
            bool bRetVal = true;
            string dirTempSignalFolder = m_Host.ModuleManager.ActiveModule.AppDataFolder + "SignalFiles\\";
            // TempReportPath is appended as-is, so it must be relative to the module folder and
            // carry its own separators.
            string dirTempReportFolder = m_Host.ModuleManager.ActiveModule.AppDataFolder + AppFrameWork.FWAppObj.FWHost.TempReportPath;
            string RetPathAppdata = m_Host.ModuleManager.ActiveModule.AppDataFolder + @"AppData\";
            // Any file whose full path contains this name, compared in upper case, is spared in
            // both the signal and the app-data sweeps.
            string AppPropertyName = "PropertyFile.ini";
            // Creating the report folder first lets the report listing below succeed on a first
            // run.
            if (!Directory.Exists(dirTempReportFolder))
                Directory.CreateDirectory(dirTempReportFolder);

            // These four listings run outside any try, so a missing SignalFiles or AppData folder
            // throws straight out of the method. They are snapshots: later steps use the entries
            // present at this moment, not what remains after earlier deletes.
            string[] filePath = Directory.GetFiles(dirTempSignalFolder);
            string[] AppdataFiles = Directory.GetFiles(RetPathAppdata);

            string[] dirPath = Directory.GetDirectories(dirTempSignalFolder);
            string[] dirPathReport = Directory.GetDirectories(dirTempReportFolder);


            try
            {
                if (IstempFilesDelete == true)
                {
                    for (int i = 0; i < filePath.Length; i++)
                    {
                        // Example: a path ending in SignalFiles\propertyfile.ini upper-cases to
                        // one containing PROPERTYFILE.INI and is kept, while
                        // SignalFiles\capture.bin is deleted.
                        if (!(filePath[i].ToUpper().Contains(AppPropertyName.ToUpper())))
                        {
                            try
                            {
                                File.Delete(filePath[i]);
                            }
                            catch (Exception ex)
                            {
                                m_Host.WriteToDebugLogger(AppFrameWork.DebugModeType.Info,
                              "AppModule : USBPDModule : DeleteAppTempFiles() - SignalFiles:\n", ex);
                            }
                        }
                        else
                        {

                        }
                    }

                    // Same property-file filter applied to the AppData folder's top-level files.
                    // Its subfolders are not touched here.
                    for (int i = 0; i < AppdataFiles.Length; i++)
                    {
                        if (!(AppdataFiles[i].ToUpper().Contains(AppPropertyName.ToUpper())))
                        {
                            try
                            {
                                File.Delete(AppdataFiles[i]);
                            }
                            catch (Exception ex)
                            {
                                m_Host.WriteToDebugLogger(AppFrameWork.DebugModeType.Info,
                              "AppModule : USBPDModule : DeleteAppTempFiles() - App data files:\n", ex);
                            }
                        }
                    }

                    // For each subfolder of SignalFiles, its files are deleted and then the folder
                    // itself, using a non-recursive Directory.Delete. That delete throws if the
                    // folder still holds subfolders; the failure is logged and the folder is left
                    // for the nested step below.
                    for (int i = 0; i < dirPath.Length; i++)
                    {
                        try
                        {
                            filePath = Directory.GetFiles(dirPath[i]);
                            for (int j = 0; j < filePath.Length; j++)
                            {
                                try
                                {
                                    File.Delete(filePath[j]);
                                }
                                catch (Exception ex)
                                {

                                    m_Host.WriteToDebugLogger(AppFrameWork.DebugModeType.Info,
                                  "AppModule : USBPDModule : DeleteAppTempFiles() - Signal FOlder Files:\n", ex);
                                }

                            }
                            Directory.Delete(dirPath[i]);
                        }
                        catch (Exception ex)
                        {
                            m_Host.WriteToDebugLogger(AppFrameWork.DebugModeType.Info,
                          "AppModule : USBPDModule : DeleteAppTempFolders() - Signal FOlder :\n", ex);
                        }
                    }
                    // Handles folders left by the previous loop, one nesting level deeper.
                    // GetDiret on SignalFiles points PresentDiretory at the first remaining
                    // subfolder A. Inside the loop, GetDiret(PresentDiretory) moves
                    // PresentDiretory to A's first child B and PreviousDiretory to A. B's files
                    // are then deleted, followed by B and A, both with non-recursive deletes.
                    // Exceptions here are not caught locally: they reach the outer catch, set the
                    // result to false and skip this block's report cleanup.
                    bool fileExist = false;
                    bool gotFile = GetDiret(dirTempSignalFolder);
                    // The loop runs once per entry of this listing, while its body works from the
                    // shared fields rather than from dirPathSignal[i].
                    string[] dirPathSignal = Directory.GetDirectories(dirTempSignalFolder);
                    for (int i = 0; i < dirPathSignal.Length; i++)
                    {
                        if (gotFile == true)
                        {
                            fileExist = GetDiret(PresentDiretory);
                            if (fileExist == true)
                            {
                                string[] fileArray = Directory.GetFiles(PresentDiretory);
                                if (fileArray != null)
                                {
                                    for (int files = 0; files < fileArray.Length; files++)
                                    {
                                        File.Delete(fileArray[files]);
                                    }
                                }
                                else
                                {

                                }
                                Directory.Delete(PresentDiretory);
                                Directory.Delete(PreviousDiretory);
                            }
                            else
                            {

                            }
                        }
                        else
                        {


                        }
                    }
                }
                // Report cleanup, one top-level report folder R at a time. For each child C and
                // grandchild G, G's files and subfolders are deleted item by item, then G and C
                // recursively, and finally R's own files and R itself. A failure in R's walk that
                // isn't caught per item abandons R and moves on to the next one.
                if (IstempReportDelete == true)
                {
                    for (int k = 0; k < dirPathReport.Length; k++)
                    {
                        try
                        {
                            // R's file list is taken before its children are removed and is used
                            // after them.
                            filePath = Directory.GetFiles(dirPathReport[k]);
                            dirPath = Directory.GetDirectories(dirPathReport[k]);
                            for (int i = 0; i < dirPath.Length; i++)
                            {
                                string[] files = Directory.GetDirectories(dirPath[i]);
                                for (int j = 0; j < files.Length; j++)
                                {
                                    string[] filePath1 = Directory.GetFiles(files[j]);
                                    for (int f = 0; f < filePath1.Length; f++)
                                    {
                                        try
                                        {
                                            File.Delete(filePath1[f]);
                                        }
                                        catch (Exception ex)
                                        {
                                            m_Host.WriteToDebugLogger(AppFrameWork.DebugModeType.Info,
                                          "AppModule : USBPDModule : DeleteAppTempFiles() - Signal FOlder Files:\n", ex);
                                        }
                                    }
                                    filePath1 = Directory.GetDirectories(files[j]);
                                    for (int d = 0; d < filePath1.Length; d++)
                                    {
                                        try
                                        {
                                            Directory.Delete(filePath1[d], true);
                                        }
                                        catch (Exception ex)
                                        {
                                            m_Host.WriteToDebugLogger(AppFrameWork.DebugModeType.Info,
                                          "AppModule : USBPDModule : DeleteAppTempFiles() - Signal FOlder Files:\n", ex);
                                        }
                                    }
                                    // The recursive delete also removes anything the per-item
                                    // loops above could not.
                                    Directory.Delete(files[j], true);
                                }
                                Directory.Delete(dirPath[i], true);
                            }

                            for (int i = 0; i < filePath.Length; i++)
                            {
                                try
                                {
                                    File.Delete(filePath[i]);
                                }
                                catch (Exception ex)
                                {

                                    m_Host.WriteToDebugLogger(AppFrameWork.DebugModeType.Info,
                                  "AppModule : USBPDModule : DeleteAppTempFiles() - Signal FOlder Files:\n", ex);
                                }
                            }
                            Directory.Delete(dirPathReport[k], true);
                        }
                        catch (Exception ex)
                        {
                            m_Host.WriteToDebugLogger(AppFrameWork.DebugModeType.Info,
                          "AppModule : USBPDModule : DeleteAppTempFolders() - Signal FOlder :\n", ex);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                bRetVal = false;
                m_Host.WriteToDebugLogger(AppFrameWork.DebugModeType.Info,
                "AppModule : USBPDModule : DeleteAppTempFiles() "
                    , ex);
            }



            try
            {
                // Second pass over the signal files. It runs even when the first block failed, so
                // top-level signal files other than the property file are attempted when
                // IstempFilesDelete is true.
                dirTempSignalFolder = m_Host.ModuleManager.ActiveModule.AppDataFolder + "SignalFiles\\";

                //Delete the signal files
                filePath = Directory.GetFiles(dirTempSignalFolder);
                // IstempFilesDelete sits in the loop condition, so when it is false the listing is
                // still taken, and can throw into the catch below, but nothing is deleted.
                for (int i = 0; IstempFilesDelete && i < filePath.Length; i++)
                {
                    try
                    {
                        if (!(filePath[i].ToUpper().Contains(AppPropertyName.ToUpper())))
                            File.Delete(filePath[i]);
                    }
                    catch (Exception ex)
                    {
                        m_Host.WriteToDebugLogger(AppFrameWork.DebugModeType.Info,
                      "AppModule : USBPDModule : DeleteAppTempFiles() - Signal files:\n", ex);
                    }
                }
            }
            catch (Exception ex)
            {
                m_Host.WriteToDebugLogger(AppFrameWork.DebugModeType.Info,
                "AppModule : USBPDModule : DeleteAppTempFiles() -> signal files ", ex);
            }
            // Repeats the report cleanup outside the main try, over the report listing taken at
            // the start, so it still runs when the first block failed. A report folder already
            // removed by the first pass makes GetFiles throw; each such entry is logged by the
            // per-entry catch and skipped.
            if (IstempReportDelete == true)
            {
                //Delete the temp Report folder and files
                for (int k = 0; k < dirPathReport.Length; k++)
                {
                    try
                    {
                        filePath = Directory.GetFiles(dirPathReport[k]);
                        dirPath = Directory.GetDirectories(dirPathReport[k]);
                        for (int i = 0; i < dirPath.Length; i++)
                        {
                            string[] files = Directory.GetDirectories(dirPath[i]);
                            for (int j = 0; j < files.Length; j++)
                            {
                                string[] filePath1 = Directory.GetFiles(files[j]);
                                for (int f = 0; f < filePath1.Length; f++)
                                {
                                    try
                                    {
                                        File.Delete(filePath1[f]);
                                    }
                                    catch (Exception ex)
                                    {
                                        m_Host.WriteToDebugLogger(AppFrameWork.DebugModeType.Info,
                                      "AppModule : USBPDModule : DeleteAppTempFiles() - Signal FOlder Files:\n", ex);
                                    }
                                }
                                filePath1 = Directory.GetDirectories(files[j]);
                                for (int d = 0; d < filePath1.Length; d++)
                                {
                                    try
                                    {
                                        Directory.Delete(filePath1[d], true);
                                    }
                                    catch (Exception ex)
                                    {
                                        m_Host.WriteToDebugLogger(AppFrameWork.DebugModeType.Info,
                                      "AppModule : USBPDModule : DeleteAppTempFiles() - Signal FOlder Files:\n", ex);
                                    }
                                }
                                Directory.Delete(files[j], true);
                            }
                            Directory.Delete(dirPath[i], true);
                        }

                        for (int i = 0; i < filePath.Length; i++)
                        {
                            try
                            {
                                File.Delete(filePath[i]);
                            }
                            catch (Exception ex)
                            {
                                m_Host.WriteToDebugLogger(AppFrameWork.DebugModeType.Info,
                                  "AppModule : USBPDModule : DeleteAppTempFiles() - Signal FOlder Files:\n", ex);
                            }
                        }
                        Directory.Delete(dirPathReport[k], true);
                    }
                    catch (Exception ex)
                    {
                        m_Host.WriteToDebugLogger(AppFrameWork.DebugModeType.Info,
                                "AppModule : USBPDModule : DeleteAppTempFolders() - Signal FOlder :\n", ex);
                    }
                }
            }
            // Failures in the second pass are only logged and never change this result.
            return bRetVal;
        }

        /// <summary>
        /// Deletes only the top-level files of CurrentReportFolder; subfolders and their contents
        /// stay. If the folder is missing it is created instead. The file loop sits inside the
        /// single try, so the first file that can't be deleted stops the rest and is logged.
        /// </summary>
        public static void HTMLReportClear_CurrentReportFolder()
        {
            try
            {
                if (Directory.Exists(CurrentReportFolder))
                {
                    DirectoryInfo dir = new DirectoryInfo(CurrentReportFolder);
                    foreach (FileInfo fi in dir.GetFiles()) fi.Delete();
                }
                else
                {
                    Directory.CreateDirectory(CurrentReportFolder);
                }
            }
            catch (Exception ex)
            {
                AppFrameWork.FWAppObj.FWHost.WriteToDebugLogger(AppFrameWork.DebugModeType.Info, "HTMLReportClear_CurrentReportFolder -->>" + ex, AppFrameWork.DebLogIdentifier.Undefined);
            }
        }

        /// <summary>
        /// Returns the local time as yyyyMMdd_HHmmss and also stores the date as yyyy-MM-dd in
        /// Present_Date and the time as HH:mm:ss in Present_Time. Each part is padded to two digits
        /// and Hour is the 24-hour value. For example, 9:05:07 gives 090507 after the underscore
        /// and 09:05:07 in Present_Time.
        /// </summary>
        public static string GetCurrentDateAndTime()
        {
            string ddTime = "";
            string yearString = DateTime.Now.Year.ToString();
            string dateValue1 = DateTime.Now.Month.ToString().PadLeft(2, '0');
            string dateValue2 = DateTime.Now.Day.ToString().PadLeft(2, '0');
            string dateValue3 = DateTime.Now.Hour.ToString().PadLeft(2, '0');
            string dateValue4 = DateTime.Now.Minute.ToString().PadLeft(2, '0');
            string dateValue5 = DateTime.Now.Second.ToString().PadLeft(2, '0');
            ddTime = yearString + dateValue1 + dateValue2 + "_" + dateValue3 + dateValue4 + dateValue5;
            Present_Date = yearString + "-" + dateValue1 + "-" + dateValue2;
            Present_Time = dateValue3 + ":" + dateValue4 + ":" + dateValue5;
            return ddTime;
        }
        /// <summary>
        /// Keeps only ASCII digits, ASCII letters, '.' and '_', in their original order. Everything
        /// else, including spaces, '-' and non-ASCII letters, is dropped: "Test 1-a.csv" becomes
        /// "Test1a.csv". Input with no allowed characters returns an empty string. A null input
        /// throws on str.Length, since there is no guard.
        /// </summary>
        public static string RemoveSpecialCharacters(string str)
        {
            string RetString = "";
            for (int index = 0; index < str.Length; index++)
            {
                if ((str[index] >= '0' && str[index] <= '9') || ((str[index] >= 'A' && str[index] <= 'Z') || (str[index] >= 'a' && str[index] <= 'z') || (str[index] == '.' || str[index] == '_')))
                {
                    RetString += str[index].ToString();
                }
            }
            if (RetString == null)
                return str = "";
            return RetString.ToString();
        }

        /// <summary>
        /// Maps a maximum voltage to one of the levels 5, 9, 15 or 20 by band. Up to 5.9 gives 5,
        /// including negatives; above 5.9 to 11 gives 9; above 11 to 16 gives 15; above 16 to 21
        /// gives 20. Anything above 21 returns 0, and so does NaN, because every comparison on it
        /// fails. Examples: 6.0 gives 9, 12.0 gives 15, 21.5 gives 0.
        /// </summary>
        public static int getProgVolt(double maxvolt)
        {
            int progvolt = 0;


            if (maxvolt <= 5.9)
            {
                progvolt = 5;
            }
            else if ((maxvolt > 5.9) && (maxvolt <= 11))
            {
                progvolt = 9;
            }
            else if ((maxvolt > 11) && (maxvolt <= 16))
            {
                progvolt = 15;
            }
            else if ((maxvolt > 16) && (maxvolt <= 21))
            {
                progvolt = 20;
            }
            return progvolt;
        }

        /// <summary>
        /// Busy-waits on the calling thread until at least waitTimeMilli milliseconds of
        /// DateTime.Now time have passed. It neither sleeps nor yields, so a core stays busy, and
        /// on a UI thread the window can't process messages meanwhile. Zero or negative values are
        /// raised to 1 ms. Elapsed time is the tick difference (100 ns per tick) turned into a
        /// TimeSpan, so a request for 50 returns once TotalMilliseconds reaches 50 or more, limited
        /// by the resolution of DateTime.Now.
        /// </summary>
        public static void WaitFor(int waitTimeMilli)
        {
            try
            {
                if (waitTimeMilli <= 0)
                    waitTimeMilli = 1;

                long T0 = DateTime.Now.Ticks;
                long ticks1 = T0;
                long diff = ticks1 - T0;
                int i = 0;
                while (true)
                {
                    i++;
                    ticks1 = DateTime.Now.Ticks;
                    diff = ticks1 - T0;
                    TimeSpan span = new TimeSpan(diff);
                    if (span.TotalMilliseconds >= waitTimeMilli)
                        break;
                    i = 0;
                }
            }
            catch (Exception ex)
            {
                AppFrameWork.FWAppObj.FWHost.WriteToDebugLogger(AppFrameWork.DebugModeType.Info,
                 "ModuleHelper.cs-> WaitFor()" + ex, AppFrameWork.DebLogIdentifier.Undefined);
            }
        }

        /// <summary>
        /// Converts a ComplianceTestEnum value to a QC test id by subtracting 411 and remapping the
        /// resulting index. Indices 1 to 12 pass through unchanged; 13, 14, 16 and 40 become 44,
        /// 45, 46 and 47; 15 becomes 13; 17 to 39 shift down by 3; 41 to 47 shift down by 4.
        /// Indices 1 to 47 therefore map one-to-one onto ids 1 to 47. Example: value 430 gives
        /// index 19 and id 16, while value 451 gives index 40 and id 47. Any other index returns
        /// -1.
        /// </summary>
        public static int getQCTestID(ComplianceTestEnum testCase_Enum)
        {
            int retVal = -1;

            try
            {
                int m_testCaseEnum = 411;
                int testCaseIndex = (int)testCase_Enum - m_testCaseEnum;
                if (testCaseIndex >= 1 && testCaseIndex <= 12)
                    return testCaseIndex;
                else if (testCaseIndex == 13)
                    retVal = 44;
                else if (testCaseIndex == 14)
                    retVal = 45;
                else if (testCaseIndex == 15)
                    retVal = 13;
                else if (testCaseIndex == 16)
                    retVal = 46;
                else if (testCaseIndex == 40)
                    retVal = 47;
                else if (testCaseIndex > 16 && testCaseIndex <= 39)
                    retVal = testCaseIndex - 3;
                else if (testCaseIndex > 39 && testCaseIndex <= 47 && testCaseIndex != 40)
                    retVal = testCaseIndex - 4;
            }
            catch (Exception ex)
            {
                AppFrameWork.FWAppObj.FWHost.WriteToDebugLogger(AppFrameWork.DebugModeType.Info,
                  "PD: ModuleHelper : getQCTestID", ex);
            }
            return retVal;
        }
        /// <summary>
        /// Empties DirSignalFolder: its top-level files first, then every subfolder, keeping one
        /// named Backup when clearData is false. With clearData true the Backup folder goes too,
        /// and ClearAppData then empties the AppData folder. ClearAppData runs even when the signal
        /// folder doesn't exist.
        /// </summary>
        public static void DeleteAppSignalFile(bool clearData = true)
        {
            try
            {
                DirectoryInfo dirInfo = new DirectoryInfo(DirSignalFolder);
                if (dirInfo.Exists)
                {
                    deleteFiles(dirInfo);
                    deleteFolder(clearData, dirInfo);
                }
                if (clearData)
                    ClearAppData();
            }
            catch (Exception ex)
            {
                AppFrameWork.FWAppObj.FWHost.WriteToDebugLogger(AppFrameWork.DebugModeType.Error, "ModuleHelper --> DeleteAppSignalFile", ex);
            }
        }

        /// <summary>
        /// Deletes the files and subfolders of AppData under the host's AppDataFolder, keeping
        /// AppProperty.json, matched by exact file name ignoring case. Each file and folder has its
        /// own try, so one failure is logged with its name and the sweep continues. A missing
        /// AppData folder simply leaves nothing to do.
        /// </summary>
        private static void ClearAppData()
        {
            try
            {
                DirectoryInfo dirInfo;
                string dirPath = AppFrameWork.FWAppObj.FWHost.AppDataFolder + "AppData\\";
                dirInfo = new DirectoryInfo(dirPath);
                if (dirInfo.Exists)
                {
                    foreach (FileInfo fileInfo in dirInfo.GetFiles())
                    {
                        if (fileInfo.Exists && !fileInfo.Name.Equals("AppProperty.json", StringComparison.OrdinalIgnoreCase))
                        {
                            try
                            {
                                fileInfo.Delete();
                            }
                            catch (Exception ex)
                            {
                                AppFrameWork.FWAppObj.FWHost.WriteToDebugLogger(AppFrameWork.DebugModeType.Error,
                                    "ClearAppData - unable to delete " + fileInfo.Name + ": " + ex.Message);
                            }
                        }
                    }
                    foreach (DirectoryInfo subDir in dirInfo.GetDirectories())
                    {
                        try
                        {
                            subDir.Delete(true);
                        }
                        catch (Exception ex)
                        {
                            AppFrameWork.FWAppObj.FWHost.WriteToDebugLogger(AppFrameWork.DebugModeType.Error,
                                "ClearAppData - unable to delete dir " + subDir.Name + ": " + ex.Message);
                        }
                    }
                }
            }
            catch (Exception ec)
            {
                AppFrameWork.FWAppObj.FWHost.WriteToDebugLogger(AppFrameWork.DebugModeType.Info,
                    "clearAppData:" + ec.ToString());
            }
        }

        /// <summary>
        /// Deletes every subfolder of di recursively, except one named exactly Backup, a
        /// case-sensitive match, when clearBackupFolder is false. The loop sits inside a single
        /// try, so the first folder that fails to delete stops the rest.
        /// </summary>
        private static void deleteFolder(bool clearBackupFolder, DirectoryInfo di)
        {
            try
            {
                foreach (var item in di.GetDirectories())
                {
                    if (!clearBackupFolder && item.Name == "Backup")
                    {
                        continue;
                    }

                    item.Delete(true);
                }
            }
            catch (Exception ex)
            {
                AppFrameWork.FWAppObj.FWHost.WriteToDebugLogger(AppFrameWork.DebugModeType.Error, "ModuleHelper --> deleteFolder", ex);
            }
        }

        /// <summary>
        /// Deletes the top-level files of di; subfolders are left to deleteFolder. One try covers
        /// the whole loop, so a locked file ends the sweep and the later files remain.
        /// </summary>
        private static void deleteFiles(DirectoryInfo di)
        {
            try
            {

                foreach (var item in di.GetFiles())
                    item.Delete();
            }
            catch (Exception ex)
            {
                AppFrameWork.FWAppObj.FWHost.WriteToDebugLogger(AppFrameWork.DebugModeType.Error, "ModuleHelper --> deleteFiles", ex);
            }
        }
        /// <summary>
        /// Ensures the backup folder exists, and when it already exists and clearData is true,
        /// empties it while keeping the folder itself. The path is a plain string concatenation of
        /// DirSignalFolder and DirSignalPathBackup, so the separator between them must come from
        /// those values. A newly created folder is already empty, which is why clearData plays no
        /// part in that branch.
        /// </summary>
        public static void BackUpFolder(bool clearData)
        {
            try
            {
                string path = DirSignalFolder + DirSignalPathBackup;
                DirectoryInfo di = new DirectoryInfo(path);

                if (Directory.Exists(path))
                {
                    if (clearData)
                    {
                        ClearDir(di);
                    }
                }
                else
                {
                    if (!Directory.Exists(path))
                        Directory.CreateDirectory(path);
                }
            }
            catch (Exception ex)
            {
                AppFrameWork.FWAppObj.FWHost.WriteToDebugLogger(AppFrameWork.DebugModeType.Error, "ModuleHelper --> BackUpFolder", ex);
            }

        }

        /// <summary>
        /// Removes all files, then all subfolders recursively, from backupData without deleting
        /// backupData itself. A single try covers both loops, so the first failure leaves the
        /// remaining entries in place.
        /// </summary>
        private static void ClearDir(DirectoryInfo backupData)
        {
            try
            {
                foreach (var file in backupData.GetFiles())
                {
                    if (file.Exists)
                    {
                        file.Delete();
                    }
                }

                foreach (DirectoryInfo dir in backupData.GetDirectories())
                    dir.Delete(true);
            }
            catch (Exception ex)
            {
                AppFrameWork.FWAppObj.FWHost.WriteToDebugLogger(AppFrameWork.DebugModeType.Error, "ModuleHelper --> ClearDir", ex);
            }

        }
        
        /// <summary>
        /// Turns a dynamic VIF field into a Status: null gives Status.I, and anything else is
        /// converted at run time by the explicit cast. A value that can't be converted throws to
        /// the caller, as there is no catch.
        /// </summary>
        public static Status GetVIFSelectStatus(dynamic ob)
        {
            if (ob == null)
            {
                return Status.I;
            }
            return (Status)ob;
        }

        /// <summary>
        /// Checks only that a VIF value is present, so any non-null value, including false or 0,
        /// returns true. When it is null and tstObj is given, the test is marked Fail and its
        /// description names the missing field through en, so en should match the field being
        /// checked. With no tstObj it just returns false.
        /// </summary>
        public static bool GetVIFElementStatus(dynamic obj, PDTestResult tstObj = null, USB_PD_Module_C2_Enums en = default(USB_PD_Module_C2_Enums))
        {
            if (obj == null)
            {
                if (tstObj != null)
                {
                    tstObj.UpdateTestResult(AppFrameWork.TestResult.Fail);
                    tstObj.UpdateTestDesc("VIF value for " + en.DeclaredName() + " is missing. Please load the VIF and try again", -1);
                }
                return false;
            }
            else
            {
                return true;
            }
        }


        /// <summary>
        /// Turns an Error result into Fail with a fixed description asking the user to check the
        /// signal capture and PD messages; any other result is left as it is. retVal is never
        /// changed, so false is returned on every path. A null tst or result object throws inside
        /// the try, and only a generic error line is logged, without the exception.
        /// </summary>
        public static bool UpdateTestResultToIncomplete(TestCaseDetails tst)
        {
            bool retVal = false;
            try
            {
                if (tst.TestResultObject.TestResult == AppFrameWork.TestResult.Error)
                {
                    tst.TestResultObject.TestResult = AppFrameWork.TestResult.Fail;
                    tst.TestResultObject.UpdateTestDesc("Error occured while executing test case. Please verify the signal capture and PD messages");                    
                }
            }
            catch (Exception )
            {
                AppFrameWork.FWAppObj.FWHost.WriteToDebugLogger(AppFrameWork.DebugModeType.Error, "Modulehelper -> UpdateTestResultToIncomplete");
            }

            return retVal;
        }

        #endregion
    }
}
