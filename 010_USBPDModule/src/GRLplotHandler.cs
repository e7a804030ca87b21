using System;
using System.Collections.Generic;
using System.Linq;
using System.Management;
using System.Threading;
using System.Timers;
using System.Windows;
using AppFrameWork;
using SelvaDex;
using NorveVo;

namespace USB_PDModule
{
    public class GRLplotHandler
    {
        public C2SnifferNew m_objSniffer = null;
        List<AppFrameWork.LSADC_Channel> m_PlotDisplayChannel;
        Thread m_ThreadPlot = null;
        TimeSpan tStartTime = DateTime.Now.TimeOfDay;
        private bool m_plotvisibility = true;

        /// <summary>
        /// The sniffer starts with an empty channel list; the real channels are supplied later
        /// through ResetPlot on the sniffer.
        /// </summary>
        public GRLplotHandler()
        {

            m_PlotDisplayChannel = new List<AppFrameWork.LSADC_Channel>();
            m_objSniffer = new C2SnifferNew(ConvertchannelsEnum((m_PlotDisplayChannel)));

        }

        /// <summary>
        /// This method is used to get the 
        ///  signal list available in the plot.
        /// </summary>
        public List<MeasurementChannel> GetSignalList
        {
            get 
            { 
                return m_objSniffer._measurementChannels; 
            }
        }

        /// <summary>
        /// THis method used show the plot based on the user selected
        /// Channels and dragables..
        /// </summary>
        /// <param name="channelList">Channel that need to show in the Plot</param>
        /// <param name="name">Name of the feature for which plot should create</param>
        /// <param name="plotvisibility">Plot visibility in user interface</param>
        /// <returns></returns>
        public int ShowPlot(List<AppFrameWork.LSADC_Channel> channelList = null, string name = "", bool plotvisibility = true)
        {
            int retval = 0;
            try
            {
                bool boolRetVal = true;
                if (boolRetVal)
                {
                    // With no list given, the previous selection is reused. If there is none, the
                    // plot defaults to CC1 and FW_USB_EMARKER.
                    if (channelList == null)
                    {
                        if (m_PlotDisplayChannel == null || m_PlotDisplayChannel.Count == 0)
                        {
                            channelList = new List<LSADC_Channel>();
                            channelList.Add(AppFrameWork.LSADC_Channel.CC1);
                            channelList.Add(AppFrameWork.LSADC_Channel.FW_USB_EMARKER);
                        }
                        else
                        {
                            // The previous selection is copied, so the stored list is never the
                            // same object as a caller's list.
                            channelList = new List<LSADC_Channel>();
                            channelList.AddRange(m_PlotDisplayChannel);
                        }
                    }
                    m_PlotDisplayChannel = channelList;
                    m_plotvisibility = plotvisibility;
                    InitializePlotThread();
                }
                retval = (int)ExecutionStatus.E_NO_ERROR;
            }
            catch (Exception ex)
            {
                // Any failure is logged and reported as E_EXECUTION_FAILED instead of being thrown
                // to the caller.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Debugging, "pnlproperties : buttonX3_Click() - " + ex.ToString());
                retval = (int)ExecutionStatus.E_EXECUTION_FAILED;
            }
            return retval;
        }
        /// <summary>
        /// To initialize and create plot object
        /// </summary>
        private void InitializePlotThread()
        {
            ClosePlotThread();
            int iseriesport = 5;
            int i = 0;
            // ClosePlotThread only schedules the abort, and the abort clears m_ThreadPlot two
            // seconds later on a timer thread. This polls once a second for up to six seconds,
            // then starts the new thread whether or not the old one has been cleared.
            while (m_ThreadPlot != null)
            {
                UsbPDHelper.TimerDelay(1000);
                i++;
                if (i > iseriesport)
                {
                    break;
                }
            }
            // Initialize runs on its own thread so that ShowPlot returns without waiting for the
            // capture.
            m_ThreadPlot = new Thread(new ThreadStart(CreateNewSnifferObject));
            m_ThreadPlot.Start();
        }
        /// <summary>
        /// To make call to create a Sniffer Object
        /// </summary>
        private void CreateNewSnifferObject()
        {
            m_objSniffer.Initialize();//new plot
        }
        /// <summary>
        /// This will close the plot thread.
        /// </summary>
        public void ClosePlotThread()
        {
            // ForceStop asks the running sniffer to end on its own before the forced abort below.
            if (m_objSniffer != null)
            {
                m_objSniffer.ForceStop = true;
            }
            if (m_ThreadPlot != null)
            {
                // This is a one-shot timer because AutoReset is false. After 2000 ms it aborts the
                // plot thread it was scheduled for and clears m_ThreadPlot if the field still holds
                // that thread, and that cleared field is what the wait loop in InitializePlotThread checks.
                Thread threadToAbort = m_ThreadPlot;
                System.Timers.Timer t = new System.Timers.Timer();
                t.Interval = 2000;
                t.Elapsed += (s, ev) =>
                {
                    threadToAbort.Abort();
                    Interlocked.CompareExchange(ref m_ThreadPlot, null, threadToAbort);
                };
                t.Enabled = true;
                t.AutoReset = false;
            }
        }
        private void AbortSnifferThread(object sender,ElapsedEventArgs e)
        {
            if (m_ThreadPlot != null)
                m_ThreadPlot.Abort();
            m_ThreadPlot = null;
        }
        /// <summary>
        /// This method will used to convert a AppFrameWork.LSADC_Channel
        /// List to SelvaDex.MeasurementChannel List.
        /// </summary>
        /// <param name="adcchnllist">List of AppFrameWork.LSADC_Channel</param>
        /// <returns></returns>
        private List<MeasurementChannel> ConvertchannelsEnum(List<AppFrameWork.LSADC_Channel> adcchnllist)
        {
            List<MeasurementChannel> listmeasuremntchannel = new List<MeasurementChannel>();
            for (int i = 0; i < adcchnllist.Count; i++)
            {
                MeasurementChannel result = MeasurementChannel.NONE;
                // Channels are matched by their upper-cased enum name. Names with no matching
                // MeasurementChannel are dropped without notice, and an empty input gives an empty
                // list.
                if (Enum.TryParse(adcchnllist[i].DeclaredName().ToUpper(), out result))
                    listmeasuremntchannel.Add(result);
            }
            return listmeasuremntchannel;
        }
        private void TimerDelay(int DelayInMilliSec)
        {
            // This spins on the CPU until the wall-clock time passes the end point.
            tStartTime = DateTime.Now.TimeOfDay;
            TimeSpan endTime = tStartTime.Add(new TimeSpan(0, 0, 0, 0, DelayInMilliSec));
            while (true)
            {
                if (DateTime.Now.TimeOfDay > endTime)
                    return;
            }

        }
        /// <summary>
        /// This will used to Reset the plot with changes in channel and dragable.
        /// </summary>
        /// <param name="channelList">Selected channel</param>
        public void ResetPlot(List<AppFrameWork.LSADC_Channel> channelList)
        {
            try
            {
                if (m_objSniffer != null)
                {
                    string signalFilesTempLoc = (FWAppObj.FWHost.AppDataFolder + @"\SignalFiles\Temp");
                    string signalFilesLoc = (FWAppObj.FWHost.AppDataFolder + @"\SignalFiles");
                    // The old signal files are removed before the sniffer resets, so the new plot
                    // does not pick up stale data.
                    DeleteFiles(signalFilesTempLoc, signalFilesLoc);
                    m_objSniffer.ResetPlot(ConvertchannelsEnum(channelList));
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Debugging, "GRLplotHandler-> ResetPlot()" + ex);
            }
        }
        /// <summary>
        /// Delete files in the SignalFile Folder
        /// </summary>
        /// <param name="SignalFilesTempLoc"></param>
        /// <param name="SignalFilesLoc"></param>
        private static void DeleteFiles(string SignalFilesTempLoc, string SignalFilesLoc)
        {
            try
            {
                if (System.IO.Directory.Exists(SignalFilesLoc))
                {
                    List<string> getFiles = System.IO.Directory.EnumerateFiles(SignalFilesLoc).ToList<string>() ?? new List<string>();
                    for (int i = 0; i < getFiles.Count; i++)
                    {
                        if (System.IO.File.Exists(getFiles[i]))
                        {
                            // In the main folder, only .bin, .gdat and .gpkt files and
                            // signalfile.grltrace are deleted. The extension check is
                            // case-sensitive, and other files are kept.
                            if (System.IO.Path.GetExtension(getFiles[i]).Equals(".bin") || System.IO.Path.GetExtension(getFiles[i]).Equals(".gdat") ||
                                System.IO.Path.GetExtension(getFiles[i]).Equals(".gpkt") || getFiles[i].ToLower().Equals(SignalFilesLoc.ToLower() + @"\signalfile.grltrace"))
                            {
                                System.IO.File.Delete(getFiles[i]);
                            }
                        }
                    }
                }
                // Every file in the Temp folder is deleted, whatever its type.
                if (System.IO.Directory.Exists(SignalFilesTempLoc))
                {
                    List<string> getFilesTemp = System.IO.Directory.EnumerateFiles(SignalFilesTempLoc).ToList<string>() ?? new List<string>();
                    for (int i = 0; i < getFilesTemp.Count; i++)
                    {
                        if (System.IO.File.Exists(getFilesTemp[i]))
                        {
                            System.IO.File.Delete(getFilesTemp[i]);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Debugging, "GRLplotHandler-> DeleteFiles()" + ex);
            }
        }
        /// <summary>
        /// To save the trace to the given folder and file.
        /// </summary>
        /// <param name="strDir"></param>
        /// <param name="strflename"></param>
        public void SaveTrace(string strDir, string strflename)
        {
            try
            {
                if (m_objSniffer != null)
                {
                    m_objSniffer.SaveTrace(strDir, strflename);
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Debugging, "GRLplotHandler-> SaveTrace()" + ex);
            }
        }
        /// <summary>
        /// To Reload the Trace from the give path or file.
        /// </summary>
        /// <param name="strflename"></param>
        public void reloadSavedTrace(string strflename)
        {
            try
            {
                if (m_objSniffer != null)
                {
                    m_objSniffer.ReloadSavedTrace(strflename);
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Debugging, "GRLplotHandler-> reloadSavedTrace()" + ex);
            }
        }
        /// <summary>
        /// Currenlty not used...
        /// </summary>
        /// <param name="iMarkerIndex"></param>
        /// <param name="dCustomTimestamp"></param>
        public void UpdatedCustomeMarkerposition(int iMarkerIndex, double dCustomTimestamp)
        {
           
        }
        /// <summary>
        /// To Wait for some time while signal or plot is creating.
        /// </summary>
        /// <param name="timeDelayInSecs">Timeout in seconds</param>
        public void WaitForSignalPlotData(int timeDelayInSecs = 30)
        {
            // The first phase waits until the real-time data store stops growing. It ends after
            // three one-second checks in a row with no change, or after timeDelayInSecs checks in
            // which the count grew. A shrinking count advances neither counter.
            int checkLower = FWAppObj.FWHost.RTDataManager.RTDataStore.Count;
            int checkLatest = FWAppObj.FWHost.RTDataManager.RTDataStore.Count;
            int Timeout = 0;
            int checkLatestCount = 0;

            while (true)
            {
                ModuleHelper.WaitFor(1000);
                checkLatest = FWAppObj.FWHost.RTDataManager.RTDataStore.Count;
                if (checkLower < checkLatest)
                {
                    // Timeout counts only the seconds in which the count grew, so a long idle
                    // stretch never reaches the timeout. Idle checks end the loop instead.
                    Timeout = Timeout + 1;
                    checkLatestCount = 0;
                }
                else if (checkLower == checkLatest)
                {
                    checkLatestCount = checkLatestCount + 1;
                }
                if (checkLatestCount >= 3)
                {
                    break;
                }
                if (Timeout >= timeDelayInSecs)
                    break;
                checkLower = checkLatest;
            }

            // The second phase compares the sniffer's signal counter with the store count. It ends
            // after three checks in which the counter is not behind the store count, or after
            // timeDelayInSecs checks in which it was behind.
            Timeout = 0;
            checkLatestCount = 0;
            int lastValue = m_objSniffer._signalCounter;
            while (true)
            {
                ModuleHelper.WaitFor(1000);
                checkLatest = FWAppObj.FWHost.RTDataManager.RTDataStore.Count;
                if (lastValue < checkLatest)
                {
                    Timeout = Timeout + 1;
                    checkLatestCount = 0;
                }
                else
                {
                    checkLatestCount = checkLatestCount + 1;
                }
                if (checkLatestCount > 2)
                { break; }
                if (Timeout >= timeDelayInSecs)
                    break;
                lastValue = m_objSniffer._signalCounter;
            }
            // The sniffer's update timer is stopped once the data has settled, so no further plot
            // updates run after the wait.
            if (m_objSniffer.SignalUpdateTimer.Enabled)
                m_objSniffer.SignalUpdateTimer.Enabled = false;
        }
    }
}
