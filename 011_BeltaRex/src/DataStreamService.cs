using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using AppFrameWork;
using BeltaRex.HelperDataModels;
using NorveVo.AMS_validation;
using SelvaDex;

namespace BeltaRex
{
    /// <summary>
    /// Capture service: while a capture runs, a reader thread takes the tester's CC-line streamer
    /// buffers and hands them to the port's CClineStreamerData, which splits and decodes them into
    /// PD messages, and (while the host's ADC read is on) the LSADC streamer buffers to the host's
    /// real-time data manager, whose decode timer it starts; in a single-tester capture it also
    /// starts the plot's signal update (the multi-controller scripts switch it themselves), and on
    /// stop it writes the listed messages to the packet files a saved trace holds. It reads the
    /// selected controller's tester; each controller index has its own message stores.
    /// </summary>
    public class DataStreamService
    {
        static readonly Dictionary<int, DataStreamService> m_Services = new Dictionary<int, DataStreamService>();
        readonly Dictionary<int, CCStreamerStore> m_Stores = new Dictionary<int, CCStreamerStore>();
        readonly PD_Controller m_Controller = new PD_Controller();
        /// <summary>CC-line reader thread; null while no capture runs.</summary>
        public Thread m_CClinethread = null;
        /// <summary>LSADC reader thread: the CC-line reader reads the LSADC streamer too, so none runs.</summary>
        public Thread m_LSADCthread = null;
        volatile bool m_Run = false;
        bool m_HsadcRunning = false;
        FileStream m_RawCCLineFile = null;

        /// <summary>When false the reader takes buffers off the tester but does not decode them (other sniffing paused).</summary>
        public static bool enSniffer = true;
        /// <summary>Keep the raw streamer buffers in files under the data folder (settings SaveRaw*ToFile).</summary>
        public static bool m_SaveRawLSADCToFile = false;
        public static bool m_SaveRawHSADCToFile = false;
        public static bool m_SaveRawCCLineToFile = false;
        /// <summary>Waveforms saved by this service, by channel number (LSADC_Channel / USB_PD_Module_C2_Enums value).</summary>
        public Dictionary<int, BRIVATRAWfm> dictBrivatraWmfSignalData = new Dictionary<int, BRIVATRAWfm>();
        /// <summary>Test cables of port 1 and 2 for this capture (cable IR-drop compensation).</summary>
        public TestCable TestCable_P1 = TestCable.TYPE_C_1_1;
        public TestCable TestCable_P2 = TestCable.TYPE_C_1_1;
        public bool IsEnableIRDropAPI = false;
        public bool IsNoiseGroup_DRP_DutExecuted = false;
        /// <summary>HSADC input the capture uses.</summary>
        public VDPWR_HSADC_Channel HSADC_Channel;
        /// <summary>LSADC quantisation step of the FPGA in volts (full-scale / counts).</summary>
        public uint LSADC_FPGA_QUATI_VOLT = 31;

        /// <summary>Set by a detach request; the reader stops once the stream runs dry.</summary>
        public bool isDetachreq = false;
        /// <summary>Streamer read interval in milliseconds.</summary>
        public int m_iDMAReadFreq = 10;
        /// <summary>The reader decodes CC-line buffers only while set (StartStreamer sets it from enableCCLine).</summary>
        public bool EnableCCStreaming = true;
        /// <summary>The reader reads LSADC buffers only while set (StartStreamer sets it from enableLSADC).</summary>
        public bool EnableLSADC = true;
        int m_TimerResetContrIndex = 0;

        /// <summary>Setting it restarts the tester's streamer timestamp counter for that controller index.</summary>
        public int TimerResetContrIndex
        {
            get { return m_TimerResetContrIndex; }
            set
            {
                m_TimerResetContrIndex = value;
                m_Controller.CClinePktStreaming_TimerReset();
            }
        }

        /// <summary>A streamer store (both ports) for a controller index, for AddActiveController_CCStreamer.</summary>
        public CCStreamerStore CreateStreamerStore()
        {
            return new CCStreamerStore();
        }

        /// <summary>The service of the active controller index; newService replaces it with a fresh one.</summary>
        public static DataStreamService getDatastreamerServiceObj(bool newService = false)
        {
            int index = FWAppObj.FWHost.Controller_Index;
            lock (m_Services)
            {
                if (newService || !m_Services.ContainsKey(index))
                    m_Services[index] = new DataStreamService();
                return m_Services[index];
            }
        }

        public void AddActiveController_CCStreamer(int controllerIndex, CCStreamerStore store)
        {
            m_Stores[controllerIndex] = store;
        }

        CCStreamerStore ActiveStore
        {
            get
            {
                CCStreamerStore store;
                int index = FWAppObj.FWHost.Controller_Index;
                if (!m_Stores.TryGetValue(index, out store))
                    m_Stores[index] = store = new CCStreamerStore();
                return store;
            }
        }

        public CClineStreamerData ObjCClinestreamer_PortA { get { return ActiveStore.GetActivePortStreamer(0); } }
        public CClineStreamerData ObjCClinestreamer_PortB { get { return ActiveStore.GetActivePortStreamer(1); } }
        public CClineStreamerData m_objCClinestreamer_PortA { get { return ObjCClinestreamer_PortA; } }

        static System.Threading.ThreadState StateOf(Thread t)
        {
            return t == null ? System.Threading.ThreadState.Stopped : t.ThreadState;
        }

        public System.Threading.ThreadState CCLineADCState { get { return StateOf(m_CClinethread); } }
        public System.Threading.ThreadState LSADCState { get { return StateOf(m_LSADCthread); } }
        public System.Threading.ThreadState HSADCState { get { return m_HsadcRunning ? System.Threading.ThreadState.Running : System.Threading.ThreadState.Stopped; } }
        /// <summary>QD data comes with the LSADC reads.</summary>
        public System.Threading.ThreadState QDDataState { get { return LSADCState; } }

        /// <summary>Port B for the names of the second port, else port A.</summary>
        static bool IsPortB(CommunicationPORT port)
        {
            string name = port.ToString();
            return name.EndsWith("B") || name == "PORT2" || name == "Port2" || name == "Port_2" || name == "CHIP_2" || name == "PORT_SECOND";
        }

        CClineStreamerData Streamer(CommunicationPORT port)
        {
            return IsPortB(port) ? ObjCClinestreamer_PortB : ObjCClinestreamer_PortA;
        }

        /// <summary>Message categories GetNextPacket / GetPreviousPacket give on a port; null turns the filter off.</summary>
        public void ConfigureMessageFilter(List<MsgCatagory> filterData, CommunicationPORT port = CommunicationPORT.PortA)
        {
            Streamer(port).ConfigureMessageFilter(filterData);
        }

        /// <summary>Next captured packet of the filtered categories from startIndex (-1: after the last one given).</summary>
        public PDMessage GetNextPacket(int startIndex = -1, CommunicationPORT port = CommunicationPORT.PortA)
        {
            return Streamer(port).GetNextPacket(startIndex);
        }

        public PDMessage GetPreviousPacket(int startIndex = -1, CommunicationPORT port = CommunicationPORT.PortA)
        {
            return Streamer(port).GetPreviousPacket(startIndex);
        }

        /// <summary>Clears the captured CC-line messages of both ports and the saved waveforms.</summary>
        public void ResetLSADC_CCLine_Data()
        {
            ClearCClineMessage_PortA();
            ClearCClineMessage_PortB();
            dictBrivatraWmfSignalData.Clear();
        }

        /// <summary>Clears the QD channel settings at the tester.</summary>
        public void ClearQDConfiguation()
        {
            m_Controller.ClearQDConfiguration();
        }

        /// <summary>Adds a QD channel at the tester, at the level the configuration holds in raw counts.</summary>
        public void AddQDConfiguation(Qd_Channels_Config config)
        {
            m_Controller.AddQDConfiguration(config.m_Channel, config.uiRawVal);
        }

        /// <summary>Starts an HSADC capture of sampleCount samples at the tester.</summary>
        public bool StartHsadcRead(int sampleCount)
        {
            m_HsadcRunning = m_Controller.StartHsadcCapture((uint)sampleCount);
            return m_HsadcRunning;
        }

        /// <summary>
        /// Stops the HSADC capture; with saveToFile the samples are read from the tester into
        /// fileName (under the data folder) and kept in dictBrivatraWmfSignalData under the channel.
        /// </summary>
        public bool StopHsadcRead(bool saveToFile, string fileName = "", LSADC_Channel channel = default(LSADC_Channel))
        {
            bool stopped = m_Controller.StopHsadcCapture();
            m_HsadcRunning = false;
            if (!saveToFile || !stopped)
                return stopped;
            ushort[] samples = m_Controller.ReadHsadcSamples();
            if (samples == null)
                return false;
            string path = Path.Combine(FWAppObj.FWHost.TempFilePath ?? "", fileName + ".grlwfm");
            BRIVATRAWfm wfm = new BRIVATRAWfm(path, true, BRIVATRAWfmType.AdcWaveForm);
            wfm.SetStreamProperties((int)channel, 0, 1, 0, 16, 0, 0, false, false, (int)channel);
            wfm.WriteData(samples, 0, samples.Length, 0);
            wfm.m_StopTickIndex = samples.Length;
            wfm.CloseWriteFile();
            dictBrivatraWmfSignalData[(int)channel] = wfm;
            return true;
        }

        public void StopHSADCThread()
        {
            StopHsadcRead(false);
        }

        public List<PDMessage> GetCCLineMsg { get { return ObjCClinestreamer_PortA.objpdDecode.m_MsgList; } }
        public List<PDMessage> GetCCLineMsg_PortB { get { return ObjCClinestreamer_PortB.objpdDecode.m_MsgList; } }
        public List<PDMessage> GetAssertionMsgs { get { return ObjCClinestreamer_PortA.objpdDecode.m_AssertionMsgs; } }
        public List<PDMessage> GetAssertionMsgs_PortB { get { return ObjCClinestreamer_PortB.objpdDecode.m_AssertionMsgs; } }
        public List<PDMessage> TotalPDMessages_PortA { get { return ObjCClinestreamer_PortA.TotalmsgList; } }
        public List<PDMessage> TotalPDMessages_PortB { get { return ObjCClinestreamer_PortB.TotalmsgList; } }
        public List<AtomicMessageSequence> GetAMSList_PortA { get { return ObjCClinestreamer_PortA.objpdDecode.m_AMSSeqLst; } set { ObjCClinestreamer_PortA.objpdDecode.m_AMSSeqLst = value; } }

        /// <summary>StartStreamer with the channels of an LSADC configuration.</summary>
        public bool StartStreamer(string captureName, LSADC_Configuration lsadcConfig, int subSamplingRatio = 1, bool enableQD = false,
                                  bool enableHSADC = false, bool portB = false, bool cableIRDropCompensation = false,
                                  bool enableLSADC = true, bool enableCCLine = true)
        {
            return StartStreamer(captureName, lsadcConfig.GetAllChannels(), subSamplingRatio, enableQD, enableHSADC, portB, cableIRDropCompensation, enableLSADC, enableCCLine);
        }

        /// <summary>
        /// Starts a capture: clears the ports' messages, sets the tester's LSADCs to the channels
        /// (with enableLSADC), turns CC-line streaming on at the tester (port 1, and port 2 when
        /// portB) and starts the reader thread.
        /// </summary>
        public bool StartStreamer(string captureName, List<LSADC_Channel> channels, int subSamplingRatio = 1, bool enableQD = false,
                                  bool enableHSADC = false, bool portB = false, bool cableIRDropCompensation = false,
                                  bool enableLSADC = true, bool enableCCLine = true)
        {
            StopStreamer(1000, false);
            ClearCClineMessage_PortA();
            ClearCClineMessage_PortB();
            isDetachreq = false;
            EnableCCStreaming = enableCCLine;
            EnableLSADC = enableLSADC;
            if (enableLSADC && channels != null && channels.Count > 0)
            {
                LSADC_Configuration lsadc = new LSADC_Configuration();
                lsadc.AddChannelConfiguration(channels);
                m_Controller.ConfigurePortA_LSADC0(lsadc, LSADC_SPI_CLOCK.Spi_Clk_153_6M);
                m_Controller.ConfigurePortB_LSADC1(lsadc, LSADC_SPI_CLOCK.Spi_Clk_153_6M);
                m_Controller.ConfigurePortA_LSADC2(lsadc, LSADC_SPI_CLOCK.Spi_Clk_153_6M);
                m_Controller.EnableLSADCs(false, lsadc.PortA_Channels.Count > 0, lsadc.PortB_Channels.Count > 0, lsadc.Dp_Dm_Channels.Count > 0);
            }
            if (enableCCLine)
            {
                m_Controller.ConfigCClinePktStreaming_TimeStartStop(true, 1);
                m_Controller.ConfigCClinePktStreamMsg_StartStop(true, 1);
                if (portB)
                    m_Controller.ConfigCClinePktStreamMsg_StartStop(true, 2);
            }
            StartDataRead();
            return true;
        }

        /// <summary>Starts the reader thread if it is not running.</summary>
        public void StartDataRead()
        {
            if (m_CClinethread != null && m_CClinethread.IsAlive)
                return;
            m_Run = true;
            FWAppObj.FWHost.RTDataManager?.Control_ADCTimer(true);
            if (!FWAppObj.FWHost.IsMultiControllerMode)
                FWAppObj.FWHost.RTDataManager?.SignalControl?.Invoke(true);
            m_CClinethread = new Thread(ReadLoop) { IsBackground = true, Name = "CC-line streamer" };
            m_CClinethread.Start();
        }

        /// <summary>
        /// Held while the reader takes a buffer from the selected controller's tester and decodes it into
        /// that controller's stores, and while the selection changes (PD_Controller.Set_ControllerIndex):
        /// both go by the selected index, so a buffer lands in the stores of the tester it came from.
        /// </summary>
        public static readonly object SelectionLock = new object();

        void ReadLoop()
        {
            while (m_Run)
            {
                lock (SelectionLock)
                {
                    if (EnableLSADC && FWAppObj.FWHost.RTDataManager != null && FWAppObj.FWHost.RTDataManager.IsEnabled_ADC_Read)
                    {
                        byte[] adc = m_Controller.ReadStreamerBuffer(true);
                        if (adc != null && (adc[0] | (adc[1] << 8)) > 0)
                            FWAppObj.FWHost.RTDataManager.AddRawADCData(12 + (adc[0] | (adc[1] << 8)), adc);
                    }
                    byte[] buffer = m_Controller.ReadStreamerBuffer();
                    bool gotData = buffer != null && (buffer[0] | (buffer[1] << 8)) > 0;
                    if (gotData && m_SaveRawCCLineToFile)
                        SaveRaw(buffer);
                    if (gotData && enSniffer && EnableCCStreaming)
                    {
                        ObjCClinestreamer_PortA.AddCClineRawData(buffer);
                        ObjCClinestreamer_PortA.DecodeCClineData();
                    }
                    else if (isDetachreq || buffer == null)
                        break;
                }
                Thread.Sleep(m_iDMAReadFreq);
            }
        }

        void SaveRaw(byte[] buffer)
        {
            try
            {
                if (m_RawCCLineFile == null)
                    m_RawCCLineFile = File.Create(Path.Combine(FWAppObj.FWHost.TempFilePath ?? "", "RawCCLine_" + DateTime.Now.ToString("yyyyMMdd_HHmmss") + ".bin"));
                m_RawCCLineFile.Write(buffer, 0, 12 + (buffer[0] | (buffer[1] << 8)));
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "DataStreamService : SaveRaw() " + ex.Message);
            }
        }

        /// <summary>
        /// Turns streaming off, waits up to timeout ms for the reader to take the rest and writes the
        /// ports' packet files.
        /// </summary>
        public bool StopStreamer(int timeout, bool portB)
        {
            if (m_CClinethread == null)
                return true;
            m_Controller.ConfigCClinePktStreamMsg_StartStop(false, portB ? 2 : 1);
            isDetachreq = true;
            bool stopped = m_CClinethread.Join(timeout);
            m_Run = false;
            stopped = stopped || m_CClinethread.Join(m_iDMAReadFreq * 10);
            m_CClinethread = null;
            m_RawCCLineFile?.Dispose();
            m_RawCCLineFile = null;
            Update_CCRawData();
            return stopped;
        }

        public void SafeAbortAllThreads()
        {
            m_Run = false;
            m_CClinethread?.Join(1000);
            m_CClinethread = null;
        }

        /// <summary>Clears port A's captured messages: all of them, or the first msgCount.</summary>
        public void ClearCClineMessage_PortA(int msgCount = 0)
        {
            ClearMessages(0, msgCount);
        }

        public void ClearCClineMessage_PortB(int msgCount = 0)
        {
            ClearMessages(1, msgCount);
        }

        void ClearMessages(int port, int msgCount)
        {
            if (msgCount <= 0)
            {
                ActiveStore.SetActivePortStreamer(port, new CClineStreamerData(port));
                return;
            }
            List<PDMessage> messages = ActiveStore.GetActivePortStreamer(port).objpdDecode.m_MsgList;
            messages.RemoveRange(0, Math.Min(msgCount, messages.Count));
        }

        /// <summary>Writes the rest of both ports' decoded CC-line data to their capture files.</summary>
        public void Update_CCRawData()
        {
            ObjCClinestreamer_PortA.WriteRawBytesToFile();
            ObjCClinestreamer_PortB.WriteRawBytesToFile();
        }
    }
}
