/*
 * Copies new data from the real-time data manager's shared stores into a private DataStore on a
 * one-shot timer. Each tick stops the timer, runs ADC_Chunk and CC_Chunk, and re-arms the timer in
 * its finally block once both are done. _signalCounter and _packetCounter record how far into the
 * shared ADC and CC line packet lists have been read. A reset sets both counters back to zero, and
 * reading CC line data from file resets the packet counter. forceStop halts the copy loops, and
 * SaveTrace sets it after waiting for a running tick, so the store stops changing while it is
 * written.
 */
using AppFrameWork;
using AppFrameWork.RealTimeDataModule;
using PelvoTec;
using SelvaDex;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using System.Timers;

namespace NorveVo
{
    public class C2SnifferNew
    {
        #region Public variables
        /// <summary>
        /// Buffers ADC chunks across ticks until their time stamps span enough for them to be
        /// flushed into the store.
        /// </summary>
        private List<RTDataChunk> _dataChunks;
        /// <summary>
        /// Index into the manager's AdcDataStore of the first chunk not yet read.
        /// </summary>
        public int _signalCounter;
        /// <summary>
        /// Index into the manager's CCLinePktStore of the first packet not yet read.
        /// </summary>
        private int _packetCounter;

        public bool ForceStop { get => forceStop; set => forceStop = value; }
        #endregion
        public DataStore GetDataStoreHandle { get => _dataStore; }

        #region '.' Timer variables
        public System.Timers.Timer SignalUpdateTimer;
        #endregion

        #region Private variables       
        DataStore _dataStore = null;
        private bool forceStop = false;
        /// <summary>
        /// True while a tick is copying data; SaveTrace polls it before saving.
        /// </summary>
        private bool waitForSafeSaver = false;
        /// <summary>
        /// Scratch list of the packets taken in the current tick; it is cleared at the start of
        /// each tick.
        /// </summary>
        private List<CClinePktData> cclinePackets = new List<CClinePktData>();
        public ReadPacketDatafromFile CClinePktRead = null;
        #endregion

        /// <summary>
        /// Channels the plot shows.
        /// </summary>
        public List<MeasurementChannel> _measurementChannels = new List<MeasurementChannel>();

        /// <summary>
        /// Chains to the parameterless constructor first, so the store, timer and event handlers
        /// are set up before the channels are assigned.
        /// </summary>
        public C2SnifferNew(List<MeasurementChannel> measurementChannels) : this()
        {
            _measurementChannels = measurementChannels;
        }

        /// <summary>
        /// Shows the given channels from a fresh start: the stores are cleared as on a sniffer reset.
        /// </summary>
        public void ResetPlot(List<MeasurementChannel> measurementChannels)
        {
            _measurementChannels = measurementChannels;
            GRLRTDataManager_ResetSniffer();
        }

        public C2SnifferNew()
        {
            Initialize();

            // Each instance subscribes to ResetSniffer. SignalControl is hooked only when it has
            // no handler yet, so an instance created while another handler is attached gets no
            // start and stop calls through it.
            FWAppObj.FWHost.RTDataManager.ResetSniffer += new GRLRTDataManager.ResetSnifferDelegate(GRLRTDataManager_ResetSniffer);

            if (FWAppObj.FWHost.RTDataManager.SignalControl == null)
            {
                FWAppObj.FWHost.RTDataManager.SignalControl += new GRLRTDataManager.SignalUpdateDelegate(Control_SignalUpdate);
            }
        }

        private void Control_SignalUpdate(bool isEnable)
        {
            try
            {
                Control_SignalUpdateTimer(isEnable);

            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Message, MethodBase.GetCurrentMethod().Name + ex, DebLogIdentifier.Verbose);
            }
        }

        #region '.' Private variables

        
        /// <summary>
        /// Initializes the sniffer data
        /// </summary>
        public void Initialize()
        {
            forceStop = false;
            _dataStore = new DataStore();
            _dataChunks = new List<RTDataChunk>();                        
            CClinePktRead = new ReadPacketDatafromFile();
          
            // The timer is created once per instance and kept across later Initialize calls, so
            // its Elapsed handler is not attached twice.
            if (SignalUpdateTimer == null)
            {

                /*  Sign Update Timer Declaration
                 * SignalUpdateTimer : It is used to move the new data into the data store
                 */
                SignalUpdateTimer = new System.Timers.Timer();
                SignalUpdateTimer.Elapsed += new System.Timers.ElapsedEventHandler(SignalUpdate_Timer_Tick);
                // With AutoReset off, each start fires a single Elapsed and the tick handler
                // re-enables the timer itself. This gives a 16 ms pause after each tick ends
                // rather than a fixed rate.
                SignalUpdateTimer.AutoReset = false;
                SignalUpdateTimer.Interval = 16;
            }
            PlotHelper.UpdateTraceFileCompatibility();
        }
        #endregion

        #region '.' External Events Handlers

        /// <summary>
        /// Resets the sniffer by removing all cached data
        /// </summary>
        private void GRLRTDataManager_ResetSniffer()
        {
            try
            {
                // The timer is stopped but not restarted here, so copying resumes only when
                // something enables it again, such as a SignalControl call with true. The counters
                // go back to zero because the new store and buffer hold nothing yet.
                if (SignalUpdateTimer != null)
                {
                    _signalCounter = 0;
                    _packetCounter = 0;
                    Control_SignalUpdateTimer(false);
                    forceStop = false;
                    _dataStore = new DataStore();
                    _dataChunks = new List<RTDataChunk>();
                    CClinePktRead = new ReadPacketDatafromFile();
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Detailed, "C2SnifferNew - GRLRTDataManager_ResetSniffer(): " + ex, DebLogIdentifier.Verbose);
            }
        }

        /// <summary>
        /// Signal update timer handler
        /// </summary>
        /// <param name="sender">Timer</param>
        /// <param name="e">Elaped event params</param>
        private async void SignalUpdate_Timer_Tick(object sender, ElapsedEventArgs e)
        {
            try
            {
                // The return still runs the finally block, so while forceStop is set the timer
                // keeps re-arming and each tick exits at once.
                if (forceStop)
                    return;
                
                Control_SignalUpdateTimer(false);               
                // Raised before the chunk methods run, so a concurrent SaveTrace waits until this
                // tick's copying is done.
                waitForSafeSaver = true;
                cclinePackets.Clear();

                // Neither method awaits anything, so each runs to completion when called.
                // ADC_Chunk finishes before CC_Chunk starts, and WhenAll receives tasks that are
                // already finished.
                Task adcTask = ADC_Chunk();
                Task ccTask = CC_Chunk();

                await Task.WhenAll(new Task[] { adcTask, ccTask });
                
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Message, MethodBase.GetCurrentMethod().Name + ex, DebLogIdentifier.Verbose);
            }
            finally
            {
                waitForSafeSaver = false;
                Control_SignalUpdateTimer(true);
            }
        }

        /// <summary>
        /// Chunk "CC line packet" data and add them to the data store
        /// </summary>
        /// <returns></returns>
        private async Task CC_Chunk()
        {
            try
            {
                List<CClinePktData> packetStoreTemp = FWAppObj.FWHost.RTDataManager.CCLinePktStore;

                if (packetStoreTemp != null)
                {
                    // The count is read once, so packets appended while the loop runs are left for
                    // the next tick.
                    int packetCount = packetStoreTemp.Count;
                    for (int i = _packetCounter; i < packetCount; i++)
                    {
                        if (forceStop)
                        {
                            break;
                        }
                        cclinePackets.Add(packetStoreTemp[i]);
                    }
                    if (cclinePackets != null || cclinePackets.Any())
                    {
                        for (int i = 0; i < cclinePackets.Count; i++)
                        {
                            if (forceStop)
                            {
                                break;
                            }
                            if (cclinePackets[i] != null)
                            {
                                // Packets are keyed by Index, and one whose Index is already
                                // stored is skipped, so the first packet kept for an Index stays.
                                if (!_dataStore.PacketData.ContainsKey(cclinePackets[i].Index))
                                {
                                    _dataStore.PacketData.Add(cclinePackets[i].Index, cclinePackets[i]);
                                }
                            }
                        }
                    }
                    // The counter moves to the count read above, also when forceStop cut the copy
                    // short.
                    _packetCounter = packetCount;
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Message, MethodBase.GetCurrentMethod().Name, ex);
            }
        }

        /// <summary>
        /// Chunk real-time data and add them to the data store
        /// </summary>
        /// <returns></returns>
        private async Task ADC_Chunk()
        {
            try
            {
                List<RTDataChunk> objList = FWAppObj.FWHost.RTDataManager.AdcDataStore;
                #region Data Store chunk for Yellow 

                if (objList != null)
                {
                    int count = objList.Count;

                    // Only chunks from _signalCounter on are new; null entries are passed over but
                    // still counted as read once the counter is updated.
                    for (int i = _signalCounter; i < count; i++)
                    {
                        if (forceStop)
                        {
                            break;
                        }
                        if (objList[i] != null)
                            _dataChunks.Add(objList[i]);

                        else
                        {
                            // Do Nothing
                        }
                    }

                    if (_dataChunks.Count > 0)
                    {
                        long minTimeStamp = _dataChunks[0].TimeStamp;
                        long maxStamp = _dataChunks[_dataChunks.Count - 1].TimeStamp;

                        // Time stamps are long, so this holds once the last buffered chunk is at
                        // least one unit later than the first. A single chunk, or chunks with
                        // equal stamps, stay buffered for a later tick.
                        if ((maxStamp - minTimeStamp) > 0.1)
                        {
                            foreach (RTDataChunk rtDataChunk in _dataChunks)
                            {
                                foreach (KeyValuePair<int, RTChannelData> channelInfo in rtDataChunk.ChannelInfo)
                                {
                                    if (forceStop)
                                    {
                                        break;
                                    }
                                    // Each channel of each chunk is added with that chunk's own
                                    // time stamp and ticks per sample.
                                    _dataStore.AddRawData(channelInfo.Key, channelInfo.Value.OriginalChannelId, channelInfo.Value.Data, rtDataChunk.TimeStamp, rtDataChunk.TicksPerSample);
                                }

                            }
                            _dataChunks.Clear();
                        }                        
                    }
                    _signalCounter = count;
                }
                #endregion
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Message, MethodBase.GetCurrentMethod().Name, ex);
            }
        }

        /// <summary>        
        /// CClineDatafrom file
        /// </summary>
        /// <param name="iMsgInd"></param>
        public void ReadCClineData_FromFile(int iMsgInd)
        {
            // The shared packet store is emptied and refilled from file, so reading must restart
            // at index 0.
            _packetCounter = 0;
            FWAppObj.FWHost.RTDataManager.CCLinePktStore.Clear();
            CClinePktRead.ReadFile(iMsgInd);
            // Decoding runs after the file read, on the packets it just placed in the store.
            FWAppObj.FWHost.RTDataManager.CC_TraceFile_Decode();
        }
        #endregion

        #region Common methods

        /// <summary>
        /// Controls Signal Update Timer
        /// </summary>
        /// <param name="enable">true/false</param>
        public void Control_SignalUpdateTimer(bool enable)
        {
            try
            {
                if (SignalUpdateTimer != null)
                {

                    // Setting Enabled to true starts the timer and false stops it; with AutoReset
                    // off, one Elapsed follows each start.
                    SignalUpdateTimer.Enabled = enable;
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Message, ex.ToString(), DebLogIdentifier.Verbose);
            }
        }

        public bool SaveTrace(String strDir, string strFilename)
        {
            int maxCnt = 5;
            int iCntr = 0;

            // Waits while a tick is copying, for at most six TimerDelay(1000) calls, then saves
            // regardless.
            while (waitForSafeSaver)
            {
                SelvaDex.UsbPDHelper.TimerDelay(1000);
                iCntr++;
                if (iCntr > maxCnt)
                {
                    break;
                }
            }

            // forceStop stays set after the save, so later ticks copy nothing until Initialize or
            // a reset clears it.
            forceStop = true;

            bool bOk;
            if (_dataStore != null)
                bOk = _dataStore.SaveTrace(strDir, strFilename);
            else
                bOk = false;
            return bOk;
        }

        public void ReloadSavedTrace(string strfilename)
        {
            string strTraceInfo;
            bool bValidInfo;
            // The trace is loaded into the current store first, then CC line packets are read and
            // decoded again. Afterwards a store still marked DataLoading is marked Loaded.
            _dataStore.LoadTrace(strfilename, out strTraceInfo, out bValidInfo);
            ReadCClineData_FromFile(1000000);                          
            if (_dataStore.CClinePktLoadstate == HostState.DataLoading)
                _dataStore.CClinePktLoadstate = HostState.Loaded;
        }

        #endregion
    }

}
