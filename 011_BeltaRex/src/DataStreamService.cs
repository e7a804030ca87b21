using System;
using System.Collections.Generic;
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
    /// PD messages. One service per controller index.
    /// </summary>
    public class DataStreamService
    {
        static readonly Dictionary<int, DataStreamService> m_Services = new Dictionary<int, DataStreamService>();
        readonly Dictionary<int, CCStreamerStore> m_Stores = new Dictionary<int, CCStreamerStore>();
        readonly PD_Controller m_Controller = new PD_Controller();
        Thread m_CClinethread = null;
        volatile bool m_Run = false;

        /// <summary>Set by a detach request; the reader stops once the stream runs dry.</summary>
        public bool isDetachreq = false;
        /// <summary>Streamer read interval in milliseconds.</summary>
        public int m_iDMAReadFreq = 10;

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

        public List<PDMessage> GetCCLineMsg { get { return ObjCClinestreamer_PortA.objpdDecode.m_MsgList; } }
        public List<PDMessage> GetCCLineMsg_PortB { get { return ObjCClinestreamer_PortB.objpdDecode.m_MsgList; } }
        public List<PDMessage> GetAssertionMsgs { get { return ObjCClinestreamer_PortA.objpdDecode.m_AssertionMsgs; } }
        public List<PDMessage> GetAssertionMsgs_PortB { get { return ObjCClinestreamer_PortB.objpdDecode.m_AssertionMsgs; } }
        public List<PDMessage> TotalPDMessages_PortA { get { return ObjCClinestreamer_PortA.TotalmsgList; } }
        public List<PDMessage> TotalPDMessages_PortB { get { return ObjCClinestreamer_PortB.TotalmsgList; } }
        public List<AtomicMessageSequence> GetAMSList_PortA { get { return ObjCClinestreamer_PortA.objpdDecode.m_AMSSeqLst; } }

        /// <summary>
        /// Starts a capture: clears the ports' messages, turns CC-line streaming on at the tester
        /// (port 1, and port 2 when portB) and starts the reader thread.
        /// </summary>
        public bool StartStreamer(string captureName, List<LSADC_Channel> channels, int subSamplingRatio = 1, bool enableQD = false,
                                  bool enableHSADC = false, bool portB = false, bool cableIRDropCompensation = false,
                                  bool enableLSADC = true, bool enableCCLine = true)
        {
            StopStreamer(1000, false);
            ClearCClineMessage_PortA();
            ClearCClineMessage_PortB();
            isDetachreq = false;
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
            m_CClinethread = new Thread(ReadLoop) { IsBackground = true, Name = "CC-line streamer" };
            m_CClinethread.Start();
        }

        void ReadLoop()
        {
            while (m_Run)
            {
                byte[] buffer = m_Controller.ReadStreamerBuffer();
                bool gotData = buffer != null && (buffer[0] | (buffer[1] << 8)) > 0;
                if (gotData)
                {
                    ObjCClinestreamer_PortA.AddCClineRawData(buffer);
                    ObjCClinestreamer_PortA.DecodeCClineData();
                }
                else if (isDetachreq || buffer == null)
                    break;
                Thread.Sleep(m_iDMAReadFreq);
            }
        }

        /// <summary>Turns streaming off and waits up to timeout ms for the reader to take the rest.</summary>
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
            return stopped;
        }

        public void SafeAbortAllThreads()
        {
            m_Run = false;
            m_CClinethread?.Join(1000);
            m_CClinethread = null;
        }

        public void ClearCClineMessage_PortA()
        {
            ActiveStore.SetActivePortStreamer(0, new CClineStreamerData(0));
        }

        public void ClearCClineMessage_PortB()
        {
            ActiveStore.SetActivePortStreamer(1, new CClineStreamerData(1));
        }
    }
}
