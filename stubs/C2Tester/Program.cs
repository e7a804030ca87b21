// Stands in for the C2 USB-PD tester hardware: a console program that listens on 127.0.0.1 and
// answers the frames BeltaRex's BrivatraEthernetLink_C2 sends, from its own state (TesterState).
// Usage: C2Tester [--port N] [--ftp-port M] [--dut provider|consumer:V/A[,V/A...]]   (default 5002, the link's "C2TesterPort" default;
// M: the "C2FtpPort" setting, FtpServer.cs; the DUT on the CC line: TesterState.Dut.cs)
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;

namespace C2Tester
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            int port = 5002;
            TesterState state = new TesterState();
            for (int i = 0; i + 1 < args.Length; i++)
                if (args[i] == "--port")
                    port = int.Parse(args[i + 1]);
                else if (args[i] == "--dut")
                    state.Dut = Dut.Parse(args[i + 1]);
            TesterServer server = new TesterServer(state, port);
            server.Start();
            Console.WriteLine("C2 tester stand-in listening on 127.0.0.1:" + server.Port);
            for (int i = 0; i + 1 < args.Length; i++)
                if (args[i] == "--ftp-port")
                    new FtpServer(int.Parse(args[i + 1])).Start();
            Thread.Sleep(Timeout.Infinite);
            return 0;
        }
    }

    /// <summary>Accepts link connections and serves each on its own thread.</summary>
    public class TesterServer
    {
        readonly TesterState m_State;
        readonly TcpListener m_Listener;

        public TesterServer(TesterState state, int port)
        {
            m_State = state;
            m_Listener = new TcpListener(IPAddress.Loopback, port);
        }

        public int Port { get { return ((IPEndPoint)m_Listener.LocalEndpoint).Port; } }

        public void Start()
        {
            m_Listener.Start();
            new Thread(AcceptLoop) { IsBackground = true }.Start();
        }

        public void Stop()
        {
            m_Listener.Stop();
        }

        void AcceptLoop()
        {
            try
            {
                while (true)
                {
                    TcpClient client = m_Listener.AcceptTcpClient();
                    new Thread(() => Serve(client)) { IsBackground = true }.Start();
                }
            }
            catch (SocketException) { }
            catch (ObjectDisposedException) { }
        }

        void Serve(TcpClient client)
        {
            using (client)
            using (NetworkStream stream = client.GetStream())
            {
                try
                {
                    while (true)
                    {
                        byte[] head = ReadExact(stream, 3);
                        int n = head[0] | (head[1] << 8);
                        byte[] payload = ReadExact(stream, n - 1);
                        byte[] answer;
                        lock (m_State)
                            answer = m_State.Handle(head[2], payload);
                        if (answer != null)
                        {
                            byte[] frame = new byte[answer.Length + 3];
                            frame[0] = (byte)(answer.Length + 1);
                            frame[1] = (byte)((answer.Length + 1) >> 8);
                            frame[2] = TesterState.FRAME_ANSWER;
                            Array.Copy(answer, 0, frame, 3, answer.Length);
                            stream.Write(frame, 0, frame.Length);
                        }
                    }
                }
                catch (IOException) { }
            }
        }

        static byte[] ReadExact(Stream s, int count)
        {
            byte[] b = new byte[count];
            int got = 0;
            while (got < count)
            {
                int r = s.Read(b, got, count - got);
                if (r <= 0)
                    throw new IOException("closed");
                got += r;
            }
            return b;
        }
    }
}
