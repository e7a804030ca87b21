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
    /// an 8-byte timestamp, then that many raw CC-line bytes.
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

        private static DebugLogger m_DebugLog = new DebugLogger();
        private TcpClient m_Client = null;
        private NetworkStream m_Stream = null;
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

        public bool IsPortOpen { get { return m_Client != null && m_Client.Connected; } }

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
            return Send(FRAME_COMMAND, buffer, desc);
        }

        /// <summary>Sends buffer as a read request and fills it from the start with the answer.</summary>
        public bool Read(ref byte[] buffer, string desc)
        {
            return Send(FRAME_READ, buffer, desc) && Receive(buffer, desc);
        }

        /// <summary>Reads the next streamer buffer into buffer.</summary>
        public bool ReadDataStreamer(ref byte[] buffer, string desc)
        {
            return Send(FRAME_STREAM, new byte[0], desc) && Receive(buffer, desc);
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
                    return true;
                }
                catch (Exception ex)
                {
                    m_DebugLog.WriteToDebugLogger(DebugType.Exception, "BrivatraEthernetLink_C2 : Write " + desc + " " + ex.Message);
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
                    return payload.Length > 0;
                }
                catch (Exception ex)
                {
                    m_DebugLog.WriteToDebugLogger(DebugType.Exception, "BrivatraEthernetLink_C2 : Read " + desc + " " + ex.Message);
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
