/*
 * Keeps one C2SnifferNew per handler and wraps its calls for capture reset, trace saving,
 * reloading, plotting and stopping. A reset clears capture files from the application's
 * SignalFiles folder before resetting the host's real-time data manager sniffer. Saving may first
 * write raw board calibration bytes to Framdata.bin, then asks the sniffer to save its trace.
 * Waiting polls the host's ADC data store once a second until it stops growing and the sniffer's
 * signal counter catches up. Each public method other than the constructor catches exceptions and
 * writes them to the host debug logger instead of throwing.
 */
using AppFrameWork;
using NorveVo;
using static BeltaRex.PD_Helper;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

namespace USB_PDModule
{
    public class BRIVATRAPlotHandler
    {
        /// <summary>
        /// Created and initialised by the constructor; the other members check it for null before
        /// use, except WaitForSignalPlotData and ShowPlot.
        /// </summary>
        public C2SnifferNew ObjSniffer;

        public BRIVATRAPlotHandler()
        {
            // Initialize runs synchronously here, so constructing the handler blocks until the
            // sniffer is set up; ShowPlot repeats it later on a background thread.
            ObjSniffer = new C2SnifferNew();
            ObjSniffer.Initialize();
        }

        //Reset RTDataManager Active Controller Sniffer
        public void ResetActiveController_Sniffer()
        {
            try
            {
                if (ObjSniffer != null)
                {
                    string signalFilesTempLoc = FWAppObj.FWHost.AppDataFolder + "\\SignalFiles\\Temp";
                    string signalFilesLoc = FWAppObj.FWHost.AppDataFolder + "\\SignalFiles";
                    // Files are removed before the sniffer reset; DeleteFiles logs its own
                    // failures, so the reset still runs if a deletion throws.
                    DeleteFiles(signalFilesTempLoc, signalFilesLoc);
                    FWAppObj.FWHost.RTDataManager.ResetSniffer();
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, MethodBase.GetCurrentMethod().Name + ex.ToString());
            }
        }

        /// <summary>
        /// A failure on any file is logged as a warning and ends the method, which leaves later
        /// files, and possibly the whole Temp folder, undeleted.
        /// </summary>
        private void DeleteFiles(string signalFilesTempLoc, string signalFilesLoc)
        {
            try
            {
                if (Directory.Exists(signalFilesLoc))
                {
                    var filesInDtLog = Directory.EnumerateFiles(signalFilesLoc).ToList<string>() ?? new List<string>();
                    for (int i = 0; i < filesInDtLog.Count; i++)
                    {
                        if (File.Exists(filesInDtLog[i]))
                        {
                            // A file is deleted when its extension is exactly .bin, .gdat or
                            // .gpkt, or when its full path matches SignalFiles\signalfile.grltrace
                            // ignoring case. The extension test is case-sensitive. For example,
                            // SignalFiles\Framdata.bin is deleted, while SignalFiles\notes.txt and
                            // SignalFiles\X.BIN are kept.
                            if (!((!Path.GetExtension(filesInDtLog[i]).Equals(".bin")) &&
                                (!Path.GetExtension(filesInDtLog[i]).Equals(".gdat")) &&
                                (!Path.GetExtension(filesInDtLog[i]).Equals(".gpkt"))) ||
                                (filesInDtLog[i].ToLower().Equals(signalFilesLoc.ToLower() + "\\signalfile.grltrace")))
                            {
                                File.Delete(filesInDtLog[i]);
                            }
                        }
                    }
                }
                // Temp is emptied regardless of extension; only files are deleted, and subfolders
                // are left alone.
                if (Directory.Exists(signalFilesTempLoc))
                {
                    var filesInDtLog = Directory.EnumerateFiles(signalFilesTempLoc).ToList<string>() ?? new List<string>();
                    for (int i = 0; i < filesInDtLog.Count; i++)
                    {
                        if (File.Exists(filesInDtLog[i]))
                        {
                            File.Delete(filesInDtLog[i]);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Warning, MethodBase.GetCurrentMethod().Name + ex.ToString());
            }
        }

        /// <summary>
        /// The nested try lets a failure writing Framdata.bin be logged by the inner catch while
        /// the sniffer's SaveTrace still runs.
        /// </summary>
        public void SaveTrace(string dirName, string fileName)
        {
            try {
                try
                {
                // Only in Recent read mode is Framdata.bin replaced by the current
                // BoardCaliData._Rawdata bytes; an empty list produces an empty file.
                if (FWAppObj.FWHost.AppReadmode == AppRegReadMode.Recent)
                {
                    string filePath = Path.Combine(FWAppObj.FWHost.AppDataFolder, "SignalFiles", "Framdata.bin");
                    if (File.Exists(filePath))
                    {
                        File.Delete(filePath);
                    }
                    List<byte> _data = BoardCaliData._Rawdata;
                    using (var fs = new FileStream(filePath, FileMode.Create, FileAccess.Write))
                    {
                        fs.Write(_data.ToArray(), 0, _data.Count);
                    }
                }
                }
                catch (Exception ex)
                {
                    FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, MethodBase.GetCurrentMethod().Name + ex.ToString());
                }
                if (ObjSniffer != null)
                {
                    ObjSniffer.SaveTrace(dirName, fileName);
                }
            }catch(Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, MethodBase.GetCurrentMethod().Name + ex.ToString());
            }
        }

        public void ReloadSavedTrace(string fileName)
        {
            try
            {
                if (ObjSniffer != null)
                    ObjSniffer.ReloadSavedTrace(fileName);
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, MethodBase.GetCurrentMethod().Name + ex.ToString());
            }
        }

        public void WaitForSignalPlotData(int timeDelayInSecs = 30)
        {
            try {
                // Both counts start at the store's current size; the first loop compares each new
                // reading with the reading from the previous second.
                int countBeforeWait = FWAppObj.FWHost.RTDataManager.AdcDataStore.Count;
                int countAfterSecondWait = FWAppObj.FWHost.RTDataManager.AdcDataStore.Count;
                int procTime = 0;
                int counter = 0;

                while (true)
                {
                    ModuleHelper.WaitFor(1 * 1000);
                    countAfterSecondWait = FWAppObj.FWHost.RTDataManager.AdcDataStore.Count;
                    // A second with growth adds to procTime and resets the idle streak, a second
                    // with no change extends the streak, and a drop does neither. For example,
                    // counts 10, 25, 25, 25, 25 give procTime 1 and then idle 1, 2 and 3, so the
                    // loop ends after four seconds.
                    if (countBeforeWait < countAfterSecondWait) { procTime++; counter = 0; }
                    else if (countBeforeWait == countAfterSecondWait) { counter++; }
                    // Stops after three idle seconds in a row, or once timeDelayInSecs seconds of
                    // growth have been counted; idle or shrinking seconds do not count toward that
                    // limit.
                    if (counter >= 3) { break; }
                    else if (procTime >= timeDelayInSecs) { break; }
                    else { countBeforeWait = countAfterSecondWait; }
                }
                procTime = 0;
                counter = 0;
                // The second phase compares the sniffer's signal counter with the store size,
                // waiting for the sniffer to catch up with the stored ADC data.
                int bufLen = ObjSniffer._signalCounter;
                while (true)
                {
                    ModuleHelper.WaitFor(1 * 1000);
                    countAfterSecondWait = FWAppObj.FWHost.RTDataManager.AdcDataStore.Count;
                    // While the store is ahead of the counter, the second counts toward the
                    // timeout. When the two are equal the idle streak grows, and three equal
                    // seconds in a row (counter > 2) end the wait.
                    if (bufLen < countAfterSecondWait) { procTime++; counter = 0; }
                    else if (bufLen == countAfterSecondWait) { counter++; }
                    if (counter > 2) { break; }
                    else if (procTime >= timeDelayInSecs) { break; }
                    else { bufLen = ObjSniffer._signalCounter; }
                }

                // After both waits, this sniffer's signal update timer is switched off if the
                // timer on ModuleHelper.GRLplot's sniffer is running.
                if (ModuleHelper.GRLplot.ObjSniffer.SignalUpdateTimer.Enabled)
                    ObjSniffer.Control_SignalUpdateTimer(false);
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, MethodBase.GetCurrentMethod().Name + ex.ToString());
            }
        }

        /// <summary>
        /// Shows the plot (as GRLplotHandler.ShowPlot does): the sniffer is initialised again on
        /// its own thread so the call returns at once. The channel list and name are the
        /// caller's; this handler's sniffer plots the channels it was set up with.
        /// </summary>
        public int ShowPlot(List<AppFrameWork.LSADC_Channel> channelList = null, string name = "", bool plotvisibility = true)
        {
            int retval = 0;
            try
            {
                // The catch only sees failures to create or start the thread; exceptions inside
                // Initialize on the new thread are not caught here, and E_NO_ERROR is returned
                // before initialisation finishes.
                new System.Threading.Thread(new System.Threading.ThreadStart(ObjSniffer.Initialize)).Start();
                retval = (int)ExecutionStatus.E_NO_ERROR;
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, MethodBase.GetCurrentMethod().Name + ex.ToString());
                retval = (int)ExecutionStatus.E_EXECUTION_FAILED;
            }
            return retval;
        }

        public void StopActiveSniffer_SignalRead(bool isStop = true)
        {
            try
            {
                if (ObjSniffer != null)
                {
                    // Only sets the sniffer's ForceStop flag; calling with false clears it again.
                    ObjSniffer.ForceStop = isStop;
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, MethodBase.GetCurrentMethod().Name + ex.ToString());
            }
        }
    }
}
