// Stands in for the C2 tester's FTP service (firmware files uploaded by BrivatraC2Controller.UploadFile):
// USER, PASS, EPSV, STOR and QUIT on 127.0.0.1; each stored file is kept in Files by its remote path.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;

namespace C2Tester
{
    public class FtpServer
    {
        readonly TcpListener m_Listener;
        /// <summary>Uploaded files by the path given to STOR.</summary>
        public readonly Dictionary<string, byte[]> Files = new Dictionary<string, byte[]>();

        public FtpServer(int port)
        {
            m_Listener = new TcpListener(IPAddress.Loopback, port);
        }

        public int Port { get { return ((IPEndPoint)m_Listener.LocalEndpoint).Port; } }

        public void Start()
        {
            m_Listener.Start();
            new Thread(() =>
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
            }) { IsBackground = true }.Start();
        }

        public void Stop()
        {
            m_Listener.Stop();
        }

        void Serve(TcpClient client)
        {
            TcpListener data = null;
            using (client)
            using (NetworkStream stream = client.GetStream())
            using (StreamReader reader = new StreamReader(stream))
            using (StreamWriter writer = new StreamWriter(stream) { AutoFlush = true, NewLine = "\r\n" })
            {
                try
                {
                    writer.WriteLine("220 C2 stand-in FTP");
                    string line;
                    while ((line = reader.ReadLine()) != null)
                    {
                        string verb = line.Split(' ')[0].ToUpperInvariant();
                        string arg = line.Length > verb.Length ? line.Substring(verb.Length + 1) : "";
                        if (verb == "USER") writer.WriteLine("331 password please");
                        else if (verb == "PASS") writer.WriteLine("230 logged in");
                        else if (verb == "EPSV")
                        {
                            data = new TcpListener(IPAddress.Loopback, 0);
                            data.Start();
                            writer.WriteLine("229 Entering Extended Passive Mode (|||" + ((IPEndPoint)data.LocalEndpoint).Port + "|)");
                        }
                        else if (verb == "STOR" && data != null)
                        {
                            using (TcpClient dc = data.AcceptTcpClient())
                            using (MemoryStream file = new MemoryStream())
                            {
                                writer.WriteLine("150 opening data connection");
                                dc.GetStream().CopyTo(file);
                                lock (Files)
                                    Files[arg] = file.ToArray();
                            }
                            data.Stop();
                            data = null;
                            writer.WriteLine("226 transfer complete");
                        }
                        else if (verb == "QUIT") { writer.WriteLine("221 bye"); break; }
                        else writer.WriteLine("502 not implemented");
                    }
                }
                catch (IOException) { }
                finally { if (data != null) data.Stop(); }
            }
        }
    }
}
