using System;
using System.Configuration;
using System.Net.Sockets;

namespace BeltaRex
{
    /// <summary>
    /// TCP link to the C2 tester at m_ipAddress, port m_TesterPort (setting "C2TesterPort").
    ///
    /// Frame on the wire, both directions:
    ///   byte 0-1  N, the count of bytes that follow, little-endian
    ///   byte 2    kind: 0x57 'W' command, 0x52 'R' read request, 0x53 'S' streamer read,
    ///             0x41 'A' answer (tester to host only)
    ///   byte 3..  payload, N - 1 bytes
    /// A 'W' frame carries one command and gets no answer. Register writes are
    /// [dest][sub_dest][data...]: dest 0xD5 configuration, 0xDC runtime, or a USbRegCode; other
    /// commands go raw: FRAM write 6B 01 [50|56] [n+2] [addrHi] [addrLo] data, FRAM read request
    /// 6C 01 [50|56|00] n 02 [addrHi] [addrLo], attach 18 01, detach 18 00. Identity queries are
    /// runtime writes DC 00 [query] (PD_Controller.QueryCode).
    /// An 'R' frame carries the caller's read buffer; the tester answers with one 'A' frame holding
    /// the result of the last command that produced one (FRAM bytes, identity text, status).
    /// An 'S' frame asks for the next CC-line streamer buffer; the 'A' answer holds it as
    /// CClineStreamerData expects: a 4-byte header starting with the raw byte count (2 bytes LE),
    /// an 8-byte timestamp, then that many raw CC-line bytes. An 'S' frame with payload 01 asks for the
    /// LSADC streamer's buffer, as GRLRTDataManager decodes it: the same 12-byte header, then 16-bit
    /// words (channel << 12 | value; channel 15: four words of timestamp).
    ///
    /// Tester-side test support (PD_Controller.Tester.cs, PD_Controller_C2Gen2) uses command
    /// families: configuration writes D5 00 [family] [item] [arguments], arguments bool/byte/enum
    /// 1 byte, int 2 bytes LE, uint 4 bytes LE, mV/mA/ms unless named otherwise:
    ///   A0 charger tests: 01 QC legacy test ID, 02 QC3+ test ID, 03 rated current [mA] [V], 04 QC legacy
    ///      mode, 05 QC source start/stop/reset, 06 QC DUT type, 07/08 clear QC3/QC3+ test ID, 09 QC3+ start,
    ///      0A QC test list [n] [IDs], 0B QC3 rated current, 0C BC 1.2 mode, 0D BC 1.2 test ID, 0E country info
    ///   A1 data lines: 01 float D+ and D-, 02 float D+ or D-, 03 float line, 04 D+/D- level, 05 step line
    ///      voltage, 06 pulse widths, 07 D+/D- off, 08 high-speed line path, 09 LSADC ch 8 path
    ///   A2 e-loads: 01 index to firmware, 02 load up to current foldback, 03 CR mode, 04 stop CR load,
    ///      05 base current, 06 external e-load, 07 e-load COM port, 08 over-current protection, 09 resistors
    ///   A3 supply and CC: 01 VCONN voltage, 02 Gen2 VCONN voltage, 03 tester VCONN, 04 VCONN during PD
    ///      contract, 05 dual-role power, 06 Rd, 07 PDC voltage, 08 CC resistor, 09 CC swing level,
    ///      0A CC orientation, 0B Type-C state, 0C VBUS to LSADC0/2, 0D report active CC line
    ///   A4 noise: 01 group Gen1, 02 group Gen2, 03 bus idle, 04 DAC data, 05 variable resistor,
    ///      06 group off, 07 bus idle off, 08 Gen2 receive noise, 09 Gen2 off, 0A group selection
    ///   A5 protocol: 01 PS_RDY, 02 response delay, 03/04 initiate DR/PR swap, 05 timestamp insertion,
    ///      06 tDebounce, 07 preamble, 08 bit-rate difference, 09 error masking, 0A GoodCRC delays off,
    ///      0B SinkTxOK, 0C VBUS drop interrupt, 0D VBUS drop assertion, 0E Get_Source_Cap answer,
    ///      0F Get_Sink_Cap answer, 10 protocol reset
    ///   A6 ADCs: 01 HSADC window, 02 HSADC count, 03 HSADC off, 04 LSADC start/stop, 05 HSADC capture
    ///      start [count LE32], 06 HSADC capture stop, 07 clear QD channels, 08 add QD channel [channel] [level LE32],
    ///      09/0A/0B LSADC 0/1/2 channels [SPI clock] [count] [channels]
    ///   A7 test execution: 01 functional test [request], 02 resume after data validation, 03 end
    ///      functional test, 04/05 RCTS configuration, 06 robustness test, 07 DP alt mode test,
    ///      08 PDM test start, 09 controller reset, 0A check-ID / test start-stop marker
    ///   A8 firmware update: 01 boot/program mode [firmware] [mode], 02 update reset, 03 flash erase,
    ///      04 data chunk [firmware] [n LE16] [data], 05 pcX controller update
    ///   A9 Gen2: 01 CC cap load, 02 DP application active, 03 MFi channel, 04 MFi step, 05 MFi run,
    ///      06 EPR exit, 07 EPR configuration, 08 firmware streamer off, 09/0A VBUS/VCONN e-load limits,
    ///      0B temperature reporting, 0C/0D VCONN sense/power switch, 0E EPR_Request, 0F interference
    ///      rejection shortened, 10 EPR mode, 11/12 EPR source/sink capabilities, 13 EPR_Request configuration,
    ///      14 Gen2 LSADC channels [ADC] [clock] [count] [channels], 15 LSADC sample rate [ADC] [LE32], 16 sub-sampled channels
    ///   AA VIF data: 01 DP alt mode, 02 source PDOs, 03 sink PDOs, 04/05 PDM source/sink PDOs
    /// Runtime queries DC 00 [code] [arguments], one answer each: 20 active CC line, 21 functional
    /// test status, 22 LSADC values with time, 23 foldback result, 24 boot loader mode [side], 25
    /// firmware write status [firmware], 26 ping, 27 temperature [port], 28 PDM test status, 29 DP
    /// configuration VDO, 2A boot loader version [firmware], 2B HSADC samples, 2C pcX update status.
    /// </summary>
    public class BrivatraEthernetLink_C2 : IDisposable
    {
        public const byte FRAME_COMMAND = 0x57;
        public const byte FRAME_READ = 0x52;
        public const byte FRAME_STREAM = 0x53;
        public const byte FRAME_ANSWER = 0x41;

        /// <summary>Tester address; set from the connection settings (PD_Helper.SetHardwareInfo, UpdateBRIVATRAControllerConfig).</summary>
        public static string m_ipAddress = "127.0.0.1";
        /// <summary>Tester TCP port, from the "C2TesterPort" setting.</summary>
        public static int m_TesterPort = ReadPortSetting();
        /// <summary>Answer wait in milliseconds.</summary>
        public static int m_ReadTimeout = 2000;

        /// <summary>Streamer DMA buffer size in bytes (SetStreamerBufferSize).</summary>
        public uint m_databuffersize = 1024;
        /// <summary>Port of the open connection.</summary>
        public int m_ReadPort = 0;
        /// <summary>Set when a write or read failed (the link is closed then) and by callers that know the tester restarts; cleared on connect.</summary>
        public bool IsCommErrorOccured = false;
        /// <summary>While set, streamer reads return nothing so reader threads end.</summary>
        public bool IsThreadForceStopped = false;
        /// <summary>Least time in ms between two command writes (throughput setting).</summary>
        public int iWritetimeDelay = 0;
        /// <summary>Least time in ms between two streamer reads (throughput setting).</summary>
        public int iReadtimeDelay = 0;
        /// <summary>When set, every command written goes to the debug log as hex.</summary>
        public bool m_DebugWrite = false;
        /// <summary>When set, every answer read goes to the debug log as hex.</summary>
        public bool m_DebugRead = false;
        /// <summary>Set while the configuration controller page runs its capture.</summary>
        public bool isConfigRead = false;
        DateTime m_LastWrite = DateTime.MinValue;
        DateTime m_LastStreamRead = DateTime.MinValue;

        private static DebugLogger m_DebugLog = new DebugLogger();
        // The shared link (no fixed address) holds one connection per controller index (FWHost.Controller_Index):
        // callers select a tester by the index, then Dispose / InitilizePort / Write / Read on this one object.
        private readonly System.Collections.Generic.Dictionary<int, TcpClient> m_Clients = new System.Collections.Generic.Dictionary<int, TcpClient>();
        private readonly System.Collections.Generic.Dictionary<int, NetworkStream> m_Streams = new System.Collections.Generic.Dictionary<int, NetworkStream>();
        [ThreadStatic] private static int? m_PinnedIndex;
        private int Index { get { return m_PinnedIndex ?? (m_FixedAddress == null && AppFrameWork.FWAppObj.FWHost != null ? AppFrameWork.FWAppObj.FWHost.Controller_Index : 0); } }
        private TcpClient m_Client { get { TcpClient c; m_Clients.TryGetValue(Index, out c); return c; } set { m_Clients[Index] = value; } }
        private NetworkStream m_Stream { get { NetworkStream s; m_Streams.TryGetValue(Index, out s); return s; } set { m_Streams[Index] = value; } }
        private readonly object m_Lock = new object();
        private readonly string m_FixedAddress = null;

        public BrivatraEthernetLink_C2()
        {
        }

        /// <summary>A link to one given address, for multi-controller use.</summary>
        public BrivatraEthernetLink_C2(string ipAddress)
        {
            m_FixedAddress = ipAddress;
        }

        /// <summary>True while connected; setting false closes the connection.</summary>
        public bool IsPortOpen
        {
            get { return m_Client != null && m_Client.Connected; }
            set { if (!value) Dispose(); }
        }

        static int ReadPortSetting()
        {
            int port;
            string value = ConfigurationManager.AppSettings["C2TesterPort"];
            return int.TryParse(value, out port) ? port : 5002;
        }

        /// <summary>Connects to the tester; false when nothing answers.</summary>
        public bool InitilizePort()
        {
            lock (m_Lock)
            {
                try
                {
                    Close();
                    m_Client = new TcpClient();
                    IAsyncResult ar = m_Client.BeginConnect(m_FixedAddress ?? m_ipAddress, m_TesterPort, null, null);
                    if (!ar.AsyncWaitHandle.WaitOne(m_ReadTimeout) || !m_Client.Connected)
                    {
                        Close();
                        return false;
                    }
                    m_Client.EndConnect(ar);
                    m_Client.NoDelay = true;
                    m_Stream = m_Client.GetStream();
                    m_Stream.ReadTimeout = m_ReadTimeout;
                    m_ReadPort = m_TesterPort;
                    IsCommErrorOccured = false;
                    return true;
                }
                catch (Exception ex)
                {
                    m_DebugLog.WriteToDebugLogger(DebugType.Exception, "BrivatraEthernetLink_C2 : InitilizePort() " + ex.Message);
                    Close();
                    return false;
                }
            }
        }

        public bool Write(byte[] buffer, string desc)
        {
            Pace(ref m_LastWrite, iWritetimeDelay);
            return Send(FRAME_COMMAND, buffer, desc);
        }

        /// <summary>Waits until delay ms have passed since last, then sets last to now.</summary>
        static void Pace(ref DateTime last, int delay)
        {
            double wait = delay - (DateTime.Now - last).TotalMilliseconds;
            if (wait > 0)
                System.Threading.Thread.Sleep((int)wait);
            last = DateTime.Now;
        }

        /// <summary>Sends buffer as a read request and fills it from the start with the answer.</summary>
        public bool Read(ref byte[] buffer, string desc)
        {
            return SendReceive(FRAME_READ, buffer, buffer, desc);
        }

        /// <summary>Request and answer on the connection of one controller index, though another thread selects another meanwhile.</summary>
        private bool SendReceive(byte kind, byte[] payload, byte[] buffer, string desc)
        {
            lock (m_Lock)
            {
                m_PinnedIndex = Index;
                try { return Send(kind, payload, desc) && Receive(buffer, desc); }
                finally { m_PinnedIndex = null; }
            }
        }

        /// <summary>Reads the next streamer buffer into buffer: CC-line, or with lsadc the LSADC streamer's.</summary>
        public bool ReadDataStreamer(ref byte[] buffer, string desc, bool lsadc = false)
        {
            if (IsThreadForceStopped)
                return false;
            Pace(ref m_LastStreamRead, iReadtimeDelay);
            return SendReceive(FRAME_STREAM, lsadc ? new byte[] { 1 } : new byte[0], buffer, desc);
        }

        private bool Send(byte kind, byte[] payload, string desc)
        {
            lock (m_Lock)
            {
                try
                {
                    if (!IsPortOpen)
                        return false;
                    int n = payload.Length + 1;
                    byte[] frame = new byte[n + 2];
                    frame[0] = (byte)n;
                    frame[1] = (byte)(n >> 8);
                    frame[2] = kind;
                    Array.Copy(payload, 0, frame, 3, payload.Length);
                    m_Stream.Write(frame, 0, frame.Length);
                    if (m_DebugWrite && kind == FRAME_COMMAND)
                        m_DebugLog.WriteToDebugLogger(DebugType.DEBUG, "Write " + desc + " : " + BitConverter.ToString(payload));
                    return true;
                }
                catch (Exception ex)
                {
                    m_DebugLog.WriteToDebugLogger(DebugType.Exception, "BrivatraEthernetLink_C2 : Write " + desc + " " + ex.Message);
                    IsCommErrorOccured = true;
                    Close();
                    return false;
                }
            }
        }

        private bool Receive(byte[] buffer, string desc)
        {
            lock (m_Lock)
            {
                try
                {
                    byte[] head = new byte[3];
                    ReadExact(head, 3);
                    int n = head[0] | (head[1] << 8);
                    byte[] payload = new byte[n - 1];
                    ReadExact(payload, payload.Length);
                    if (head[2] != FRAME_ANSWER)
                        return false;
                    Array.Copy(payload, 0, buffer, 0, Math.Min(payload.Length, buffer.Length));
                    if (m_DebugRead)
                        m_DebugLog.WriteToDebugLogger(DebugType.DEBUG, "Read " + desc + " : " + BitConverter.ToString(payload));
                    return payload.Length > 0;
                }
                catch (Exception ex)
                {
                    m_DebugLog.WriteToDebugLogger(DebugType.Exception, "BrivatraEthernetLink_C2 : Read " + desc + " " + ex.Message);
                    IsCommErrorOccured = true;
                    Close();
                    return false;
                }
            }
        }

        private void ReadExact(byte[] buffer, int count)
        {
            int got = 0;
            while (got < count)
            {
                int r = m_Stream.Read(buffer, got, count - got);
                if (r <= 0)
                    throw new System.IO.IOException("connection closed by the tester");
                got += r;
            }
        }

        private void Close()
        {
            m_Stream?.Dispose();
            m_Client?.Close();
            m_Stream = null;
            m_Client = null;
        }

        public void Dispose()
        {
            lock (m_Lock)
            {
                Close();
            }
        }
    }
}
