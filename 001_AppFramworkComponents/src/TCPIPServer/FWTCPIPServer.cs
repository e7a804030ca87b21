/*
 * Runs a TCP command server: a listener accepts connections, reads one request from each, decodes
 * it into a TCPIPCommand, routes it by its first command element to a handler's SendCommand, sends
 * the string result back as UTF-8 and then disconnects. FWTCPIPServer works in two layers. The
 * outer instance's RunServerThread starts a worker thread that runs StartServer. StartServer
 * builds an inner instance that owns the listener and the asynchronous accept/receive callbacks.
 * CloseServerThread stops that inner instance. FWTempTCPIPServer is a blocking variant on port
 * 5011 that serves one connection at a time and restarts its listener after each reply.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.IO;
using System.Threading;
using System.Windows.Forms;
using System.Net.Sockets;

using System.Net;
using System.Linq;

using System.Runtime.Serialization.Json;
using AppFrameWork;
using AppFrameWork.TCPIPServer;
using AppFramworkComponents.DebugConsole;
using AppFramworkComponents.TestEquipmentObj;
using AppFramworkComponents.ReportModuleObj;

namespace AppFramworkComponents.TCPIPServer
{
    /// <summary>
    /// An instance has one of two roles. The outer instance, built with a string address, holds the
    /// worker thread and the settings. The inner instance, built with an IPAddress or endpoint,
    /// owns the TcpListener and runs the accept and receive callbacks.
    /// </summary>
    public class FWTCPIPServer
    {
        /// <summary>
        /// Worker thread running StartServer; each RunServerThread call aborts it and replaces it.
        /// </summary>
        private Thread RunThread = null;
        public string strIPAddress = "0.0.0.0";
        public int iPortNo = 53355;
        /// <summary>
        /// Set by the string constructor; when true, StartServer uses iPortNo as given instead of
        /// looking for a PORTNO entry in AppConfig.cfg.
        /// </summary>
        public bool OverideIP = false;
        private Mutex ThreadMux = new Mutex();
        /// <summary>
        /// Inner server created by StartServer on the worker thread; CloseServerThread flags it and
        /// stops it through this reference.
        /// </summary>
        private FWTCPIPServer oServer = null;
        /// <summary>
        /// Starts true, so AcceptSocketCallback returns early on any completion until StartServer
        /// clears the flag after Start. CloseServerThread sets it back to true before calling Stop.
        /// </summary>
        private bool Disposed = true;
        /// <summary>
        /// Sockets accepted by AcceptSocketCallback that have not yet been answered;
        /// ReceiveCompleted removes each one after sending its reply.
        /// </summary>
        private List<Socket> lSocket = new List<Socket>();
        /// <summary>
        /// ReceiveCompleted declares a local of the same name, so the reply text is never stored in
        /// this field.
        /// </summary>
        private string strData = "";

        /// <summary>
        /// Does not chain to the parameterless constructor, so Encoding, clients and SocketClients
        /// stay null on this instance; only the inner server created in StartServer gets them.
        /// </summary>
        public FWTCPIPServer(string localaddr, int port)
        {
            OverideIP = true;
            strIPAddress = localaddr;
            iPortNo = port;
        }
        /// <summary>
        /// Any exception from taking the mutex, aborting the old thread or starting the new one is
        /// shown to the user in a message box and rethrown as AppFrameworkException.
        /// </summary>
        public void RunServerThread()
        {
            try
            {
                ThreadMux.WaitOne();
                if (RunThread != null)
                {
                    RunThread.Abort();
                }
                RunThread = new Thread(StartServer);
                RunThread.Start();
            }
            catch (Exception)
            {
                FWAppObj.FWHost.ShowMessage("Error in opening TCPIP Port. You can only run one instance of BRIVATRA Test Application at a time.", "Error", "OK", MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Asterisk, MessageBoxDefaultButton.Button1);
                throw new AppFrameworkException("Error in loading TCPIP Port.");
            }
            
        }
        /// <summary>
        /// Runs on the worker thread. An unparsable address, a bad PORTNO value or a listener that
        /// fails to start all land in the inner catch, which only shows a message, so the thread
        /// ends with no server running.
        /// </summary>
        public void StartServer()
        {
            try
            {
                try
                {
                    IPAddress iPAddress = IPAddress.Parse(strIPAddress);

                    int portnum = iPortNo;

                    // Scans the config file line by line and stops at the first line that splits
                    // on '=' into exactly two parts whose name contains PORTNO,
                    // case-insensitively. For example, "PortNo = 6000" gives portnum 6000. A line
                    // with two '=' signs splits into three parts and is skipped.
                    if (!OverideIP)
                    {
                        if (File.Exists(AppFrameWorkHelper.GetBRIVATRAFrameworkPath() + @"\BRIVATRAFramework\bin\AppConfig.cfg"))
                        {
                            StreamReader sr = new StreamReader(AppFrameWorkHelper.GetBRIVATRAFrameworkPath() + @"\BRIVATRAFramework\bin\AppConfig.cfg");

                            while (sr.Peek() != -1)
                            {
                                string str = sr.ReadLine();
                                string[] separate = str.Split(new char[] { '=' });
                                if (separate.Length == 2)
                                {
                                    string name = separate[0];
                                    string value = separate[1];
                                    if (name.Trim().ToUpper().Contains("PORTNO"))
                                    {
                                        portnum = int.Parse(value.Trim());
                                        break;
                                    }

                                }
                            }
                        }
                    }

                    // Start begins listening and posts the first accept. Disposed is cleared only
                    // afterwards, and from then on AcceptSocketCallback processes connections.
                    oServer = new FWTCPIPServer(iPAddress, portnum);
                    oServer.Start();
                    oServer.Disposed = false;
                }
                catch (Exception)
                {
                    FWAppObj.FWHost.ShowMessage("Error: Unable to open port", "Open Server", "OK", MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Asterisk, MessageBoxDefaultButton.Button1);

                }
            }
            catch (Exception)
            {
            }
        }
        /// <summary>
        /// If the server was never started, oServer is null and the resulting exception is
        /// swallowed. Setting Disposed before Stop makes an accept completion raised by stopping
        /// the listener return early.
        /// </summary>
        public void CloseServerThread()
        {
            try
            {
                oServer.Disposed = true;
                oServer.Stop();
                RunThread = null;
            }
            catch (Exception)
            {
            }
        }
        /// <summary>
        /// Created by the IPAddress or endpoint constructor and started by Start; Stop stops it.
        /// </summary>
        private System.Net.Sockets.TcpListener tcpListener;
        /// <summary>
        /// TcpClient connections tracked by the AcceptTcpClientCallback path; the Write overloads
        /// without a client argument send to every entry.
        /// </summary>
        private List<Client> clients;
        /// <summary>
        /// Sockets closed and cleared by Stop.
        /// </summary>
        private List<System.Net.Sockets.Socket> SocketClients;
        /// <summary>
        /// Static, so one flag is shared by every instance: Start sets it and Stop clears it.
        /// </summary>
        public static bool ServerStarted;
        /// <summary>
        /// Only creates the listener and does not start it; chaining to this() supplies Encoding
        /// and the client lists first.
        /// </summary>
        public FWTCPIPServer(IPAddress localaddr, int port)
            : this()
        {
            try
            {
                this.tcpListener = new TcpListener(localaddr, port);
            }
            catch (Exception)
            {
                FWAppObj.FWHost.ShowMessage("Error in opening TCPIP Listener", "TCP/IP Server", "OK", MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Asterisk, MessageBoxDefaultButton.Button1);

            }
        }
        /// <summary>
        /// Same as the address/port constructor but takes a ready endpoint; a failure leaves
        /// tcpListener null without any message.
        /// </summary>
        public FWTCPIPServer(IPEndPoint localEP)
            : this()
        {
            try
            {
                this.tcpListener = new TcpListener(localEP);
            }
            catch (Exception)
            {

            }
        }

        /// <summary>
        /// Encoding.Default is used only by the Write(string) overloads; received socket data is
        /// decoded separately in ReceiveCompleted.
        /// </summary>
        public FWTCPIPServer()
        {
            try
            {
                this.Encoding = Encoding.Default;
                this.clients = new List<Client>();
                this.SocketClients = new List<Socket>();
            }
            catch (Exception)
            {

            }
        }

        public Encoding Encoding { get; set; }
        /// <summary>
        /// Lazily yields each tracked client's TcpClient. The enumeration reads clients as it goes,
        /// so the list's contents at the moment of iteration decide what is returned.
        /// </summary>
        public IEnumerable<TcpClient> TcpClients
        {
            get
            {
                foreach (Client client in this.clients)
                    yield return client.TcpClient;
            }
        }
        /// <summary>
        /// Only one BeginAcceptSocket is posted here; each AcceptSocketCallback posts the next,
        /// which keeps the accept chain running. Exceptions propagate to StartServer.
        /// </summary>
        public void Start()
        {
            try
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.NormalLog, "TCP/IP Server Start");
                this.tcpListener.Start();
                this.tcpListener.BeginAcceptSocket(this.AcceptSocketCallback, tcpListener);
                ServerStarted = true;
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.NormalLog, "TCP/IP Server Start-Exit");
            }
            catch (Exception)
            {
                throw;
            }
        }
        /// <summary>
        /// Stopping the listener ends the pending accept. The socket list is closed while holding
        /// the lock on clients, which is the same lock object used when the client list is changed.
        /// Any exception is logged, and the exit line is logged in every case.
        /// </summary>
        public void Stop()
        {
            FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.NormalLog, "TCP/IP Server Stop");
            try
            {
                this.tcpListener.Stop();
                lock (this.clients)
                {
                    foreach (Socket tcpClient in this.SocketClients)
                    {
                        tcpClient.Close();
                    }
                    SocketClients.Clear();
                    
                }
                oServer = null;
                ServerStarted = false;
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.NormalLog, "TCP/IP Server Stop- Exception",ex);
            }
            FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.NormalLog, "TCP/IP Server Exit");
        }
        /// <summary>
        /// Converts the text with the Encoding property, then sends it through the asynchronous
        /// byte overload.
        /// </summary>
        public void Write(System.Net.Sockets.TcpClient tcpClient, string data)
        {
            try
            {
                byte[] bytes = this.Encoding.GetBytes(data);
                this.Write(tcpClient, bytes);
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.NormalLog, "TCP/IP Server Write ",ex);
            }
        }

        /// <summary>
        /// Sends the same text to every entry in clients, in list order. A failure on one client is
        /// caught inside the per-client overload, so the loop carries on to the rest.
        /// </summary>
        public void Write(string data)
        {
            try
            {
                foreach (Client client in this.clients)
                    this.Write(client.TcpClient, data);
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.NormalLog, "TCP/IP Server Write ", ex);
            }
        }
        public void Write(byte[] bytes)
        {
            try
            {
                foreach (Client client in this.clients)
                    this.Write(client.TcpClient, bytes);
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.NormalLog, "TCP/IP Server Write", ex);
            }
        }

        /// <summary>
        /// Passes tcpClient as the async state so that WriteCallback can find the same stream and
        /// call EndWrite on it.
        /// </summary>
        public void Write(System.Net.Sockets.TcpClient tcpClient, byte[] bytes)
        {
            try
            {
                System.Net.Sockets.NetworkStream networkStream = tcpClient.GetStream();
                networkStream.BeginWrite(bytes, 0, bytes.Length, this.WriteCallback, tcpClient);
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.NormalLog, "TCP/IP Server Write", ex);
            }
        }
        #region Private Methods
        /// <summary>
        /// Completes the write begun in Write; errors such as a closed connection are printed and
        /// logged rather than thrown.
        /// </summary>
        private void WriteCallback(IAsyncResult result)
        {
            try
            {
                System.Net.Sockets.TcpClient tcpClient = result.AsyncState as System.Net.Sockets.TcpClient;
                System.Net.Sockets.NetworkStream networkStream = tcpClient.GetStream();
                networkStream.EndWrite(result);
            }
            catch (Exception ex)
            {
                FWDebug.Print("WriteCallback\n");
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.NormalLog, "TCP/IP Server WriteCallBack",ex);
            }
        }
        /// <summary>
        /// Ends an accept of a TcpClient and gives the client a buffer sized to its
        /// ReceiveBufferSize. It adds the client to clients under the lock, starts that client's
        /// read loop through ReadCallback, then posts the next accept.
        /// </summary>
        private void AcceptTcpClientCallback(IAsyncResult result)
        {
            try
            {
                if (result.AsyncState == null)
                {
                    return;
                } // don't start a new async accept if we are stopping
                var tcpClient = this.tcpListener.EndAcceptTcpClient(result);
                var buffer = new byte[tcpClient.ReceiveBufferSize];
                var client = new Client(tcpClient, buffer);
                lock (this.clients)
                {
                    this.clients.Add(client);
                }
                var networkStream = client.NetworkStream;
                networkStream.BeginRead(client.Buffer, 0, client.Buffer.Length, this.ReadCallback, client);
                this.tcpListener.BeginAcceptTcpClient(this.AcceptTcpClientCallback, null);

            }
            catch (Exception ex)
            {
                FWDebug.Print("AcceptTcpClientCallback\n");
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.NormalLog, "TCP/IP Server AcceptTcpClientCallback",ex);
            }
        }
        /// <summary>
        /// Handles each accepted connection. The next accept is posted in the finally block, so the
        /// listener keeps accepting even if ending this accept throws. The new socket then gets one
        /// receive with a 64 KiB buffer.
        /// </summary>
        private void AcceptSocketCallback(IAsyncResult result)
        {
            try
            {
                if (Disposed)
                {
                    return;
                }
                Socket s;
                
                try
                {
                    s = tcpListener.EndAcceptSocket(result);
                    s.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReuseAddress, true);
                    if (!lSocket.Contains(s))
                    {
                        lSocket.Add(s);
                    }
                }
                finally
                {
                    tcpListener.BeginAcceptSocket(AcceptSocketCallback, tcpListener);
                    // Sets ReuseAddress on the listening socket itself after each accept is
                    // re-posted.
                    tcpListener.Server.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReuseAddress, true);
                }
                SocketAsyncEventArgs oResponse = new SocketAsyncEventArgs();
                oResponse.Completed += ReceiveCompleted;
                oResponse.SetBuffer(new byte[65536], 0, 65536);
                // ReceiveAsync returning false means the receive finished synchronously and
                // Completed will not fire, so the handler is called directly.
                if (!s.ReceiveAsync(oResponse))
                    ReceiveCompleted(s, oResponse);
            }
            catch (Exception ex)
            {
                FWDebug.Print("Error in Socket Call back\n");
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.NormalLog, "TCP/IP Server AcceptTcpClientCallback",ex);
            }
        }
        /// <summary>
        /// Processes one received chunk as a complete request. The reply is built in the local
        /// strData and sent from the finally block, after which the socket is disconnected and
        /// closed. A request is therefore expected to arrive in a single receive of at most 65536
        /// bytes.
        /// </summary>
        private void ReceiveCompleted(object sender, SocketAsyncEventArgs e)
        {
            Socket s = (Socket)sender;
            string strData = "";
            int controlresult = e.BytesTransferred;
            // Zero bytes means the peer closed its side; the method returns before the try, so
            // nothing is sent.
            if (controlresult == 0)
            {
                return;
            }
            try
            {
                try
                {
                    // Copies only the bytes actually received, before the same event args are
                    // reused for the next receive and their buffer is overwritten.
                    byte[] controldata = new byte[controlresult];
                    Array.Copy(e.Buffer, controldata, controlresult);
                    // Posts another receive on the same args before handling this request. A
                    // synchronous completion recurses immediately with the next chunk, and each
                    // invocation sends its own reply and closes the socket.
                    if (!s.ReceiveAsync(e))
                        ReceiveCompleted(s, e);
                    // Decoded with Encoding.Default, while the reply below is encoded as UTF-8.
                    string buf = System.Text.Encoding.Default.GetString(controldata);

                    TCPIPCommand tcpip = TCPIPCommand.Deserialize(buf);

                    // An empty Command list skips dispatch, so the reply becomes VoidDataType.
                    if (tcpip.Command.Count > 0)
                    {
                        // The first element picks the handler. For example, "Equipment" goes to
                        // Equipment.SendCommand and "ClientConnect" answers "True" without calling
                        // any handler.
                        switch (tcpip.Command[0].ToString())
                        {
                            case "ClientConnect":
                                strData = "True";
                                break;
                            case "FWAppObj":
                                // After the error is printed, the exception is rethrown to the
                                // catch below. strData stays empty, so the client receives
                                // VoidDataType.
                                try
                                {
                                    strData = AppFrameWorkHelper.SendCommand(tcpip);
                                }
                                catch (Exception)
                                {
                                    FWDebug.Print("Error in FWAppObj." + tcpip.Command[1]?.ToString());
                                    throw;
                                }
                                break;
                            case "FWAppControl":
                                strData = FWAppControl.SendCommand(tcpip);
                                break;
                            case "ResultReport":
                                strData = AppFramworkComponents.ReportModuleObj.ResultReport.SendCommand(tcpip);
                                break;
                            case "Equipment":
                                strData = AppFramworkComponents.TestEquipmentObj.Equipment.SendCommand(tcpip);
                                break;
                            default:
                                // The name is upper-cased and split on backslashes. For example,
                                // "Host\Main\GetStatus" becomes HOST, MAIN, GETSTATUS; with
                                // exactly three parts, the third part selects a built-in status or
                                // error query.
                                if (tcpip.Command[0].ToString().ToUpper().StartsWith("HOST"))
                                {
                                    bool blHandled = false;
                                    string[] strHost = tcpip.Command[0].ToString().ToUpper().Split(new char[] { '\\' });

                                    if ((strHost.Length == 3))
                                    {
                                        if (strHost[2].Contains("GETSTATUS"))
                                        {
                                            blHandled = true;
                                            // Reports RemoteAPIStatus unless it is READY, in which
                                            // case the host's own HostState is reported instead.
                                            HostState remoteAPIStatus = FWAppObj.FWHost.RemoteAPIStatus;
                                            if (FWAppObj.FWHost.RemoteAPIStatus == HostState.READY)
                                                remoteAPIStatus = FWAppObj.FWHost.HostState;

                                            strData = remoteAPIStatus.DeclaredName();
                                        }
                                        else if (strHost[2].ToUpper().Contains("GETERROR"))
                                        {
                                            blHandled = true;
                                            strData = FWAppObj.FWHost.RemoteErrDescription;

                                        }
                                    }
                                    // Runs when no built-in query matched, and also after a
                                    // matched query whenever the command has more than one
                                    // element. Each returned line gets a trailing newline, so the
                                    // results A and B become "A\nB\n", replacing any status text.
                                    if (!blHandled || tcpip.Command.Count > 1)
                                    {
                                        List<string> oRes = AppFrameWorkHelper.DetegateRemoteCommand((tcpip));
                                        strData = "";
                                        foreach (string str in oRes)
                                            strData += str + "\n";
                                    }
                                }
                                else
                                {
                                    // Reflection fallback. "Lib.Sub.Meter" searches assemblies
                                    // whose full name contains "Lib" for types whose name contains
                                    // "Meter" and that have a public static
                                    // SendCommand(TCPIPCommand). Every matching type is invoked,
                                    // and the last one invoked sets the reply. A name without a
                                    // dot serves as both the assembly filter and the type filter.
                                    System.Reflection.Assembly[] asmArr = AppDomain.CurrentDomain.GetAssemblies();
                                    string strNameSpace = tcpip.Command[0].ToString().Split('.')[0];

                                    for (int i = 0; i < asmArr.Length; i++)
                                    {
                                        if (asmArr[i].FullName.Contains(strNameSpace))
                                        {
                                            string strClass = tcpip.Command[0].ToString().Split('.')[tcpip.Command[0].ToString().Split('.').Length - 1];
                                            Type[] oTypeArr = asmArr[i].GetTypes();
                                            if (oTypeArr != null)
                                            {
                                                for (int j = 0; j < oTypeArr.Length; j++)
                                                {
                                                    if (oTypeArr[j].Name.Contains(strClass))
                                                    {
                                                        System.Reflection.MethodInfo mt = oTypeArr[j].GetMethod("SendCommand", System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.ExactBinding, null, new Type[] { typeof(TCPIPCommand) }, null);
                                                        if (mt != null)
                                                        {
                                                            strData = (string)mt.Invoke(null, new object[] { tcpip });
                                                        }
                                                    }
                                                }
                                            }
                                        }
                                    }

                                }
                                break;
                        }
                    }
                }
                catch (Exception exx)
                {
                    FWDebug.Print(exx.Message);
                    FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.NormalLog, "TCP/IP Server AcceptTcpClientCallback",exx);
                }
            }
            finally
            {
                // Always answers the request, using VoidDataType when no handler produced text.
                // The socket is then disconnected and closed, so each connection carries exactly
                // one request and one reply.
                UTF8Encoding encoder = new UTF8Encoding();
                Console.WriteLine("\nSending Acknowledgement.\n");
                if (strData == "")
                {
                    strData = "VoidDataType";
                }
                encoder = new UTF8Encoding();
                byte[] sendBytes = encoder.GetBytes(strData);
                try
                {
                    s.Send(sendBytes, sendBytes.Length, 0);
                    s.Disconnect(true);
                    s.Close();
                }
                catch (ObjectDisposedException)
                {
                    // Socket was already answered and closed by a nested receive
                }
                // Removes the answered socket from the pending list, whether or not the send
                // succeeded.
                if (lSocket.Contains(s))
                {
                    lSocket.Remove(s);
                }
            }
        }
        /// <summary>
        /// Only casts the sender to a Socket; no other work is done.
        /// </summary>
        private void SendSync_Completed(object sender, SocketAsyncEventArgs e)
        {
            Socket s = (Socket)sender;
        }

        /// <summary>
        /// Keeps a tracked client's read loop running. The bytes read are left in the client's
        /// buffer and are not parsed here. A zero-byte read means the peer closed, so the client is
        /// removed under the lock and no further read is posted.
        /// </summary>
        private void ReadCallback(IAsyncResult result)
        {
            try
            {
                var client = result.AsyncState as Client;
                if (client == null) return;
                System.Net.Sockets.NetworkStream networkStream = client.NetworkStream;
                int bytes = networkStream.EndRead(result);
                if (bytes == 0)
                {
                    lock (this.clients)
                    {
                        this.clients.Remove(client);
                    }
                    return;
                }
                networkStream.BeginRead(client.Buffer, 0, client.Buffer.Length, this.ReadCallback, client);
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.NormalLog, "TCP/IP Server ReadCallBAck",ex);
            }
        }

        /// <summary>
        /// Pairs a TcpClient with the buffer its reads fill. A null argument throws inside the
        /// constructor's own try, so it is only logged and the matching property stays null.
        /// </summary>
        internal class Client
        {
            public Client(TcpClient tcpClient, byte[] buffer)
            {
                try
                {
                    if (tcpClient == null) throw new ArgumentNullException("tcpClient");
                    if (buffer == null) throw new ArgumentNullException("buffer");
                    this.TcpClient = tcpClient;
                    this.Buffer = buffer;
                }
                catch (Exception ex)
                {
                    FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.NormalLog, "TCP/IP Client Initialize",ex);
                }
            }
            public TcpClient TcpClient { get; private set; }
            public byte[] Buffer { get; private set; }
            /// <summary>
            /// Fetches the stream from the TcpClient on every access rather than storing it.
            /// </summary>
            public NetworkStream NetworkStream
            {
                get
                {
                    return this.TcpClient.GetStream();
                }
            }
        }
        /// <summary>
        /// Holds a single socket and exposes nothing.
        /// </summary>
        internal class SocketClient
        {
            Socket TCPSocket = null;
            public SocketClient(Socket s)
            {
                TCPSocket = s;
            }
        }
        #endregion
    }

    /// <summary>
    /// Blocking single-connection server on a fixed port. Each pass of StartServer's loop starts
    /// the listener, accepts one socket, collects a request, dispatches it, replies, then closes
    /// the socket and stops the listener.
    /// </summary>
    public class FWTempTCPIPServer
    {
        /// <summary>
        /// Static, so every instance shares the same worker thread reference.
        /// </summary>
        private static Thread RunThread;
        private Mutex ThreadMux = new Mutex();
        private Socket s;
        private System.Net.Sockets.TcpListener listClient = null;
        /// <summary>
        /// Native console allocation entry point, declared for this class.
        /// </summary>
        [System.Runtime.InteropServices.DllImport("kernel32.dll",
      EntryPoint = "AllocConsole",
      CharSet = System.Runtime.InteropServices.CharSet.Auto,
      SetLastError = true,
      CallingConvention = System.Runtime.InteropServices.CallingConvention.StdCall)]
        private static extern int AllocConsole();
        /// <summary>
        /// Unlike FWTCPIPServer, takes no mutex here; StartServer takes ThreadMux on the worker
        /// thread.
        /// </summary>
        public void RunServerThread()
        {
            if (RunThread != null)
            {
                RunThread.Abort();
            }
            RunThread = new Thread(StartServer);
            RunThread.Start();
        }
        /// <summary>
        /// Stopping the listener makes a blocked AcceptSocket in StartServer throw. The loop ends
        /// there when the exception message contains CANCEL.
        /// </summary>
        public void CloseServerThread()
        {
            if (listClient != null)
            {
                listClient.Stop();
            }
            RunThread = null;
        }

        /// <summary>
        /// An AbandonedMutexException still leaves the mutex acquired by this thread, so it is
        /// ignored and the server continues.
        /// </summary>
        public void StartServer()
        {
            try
            {
                ThreadMux.WaitOne();
            }
            catch (AbandonedMutexException)
            {
            }
            try
            {
                bool isCancelled = false;
                IPAddress iPAddress = IPAddress.Parse("0.0.0.0");
                listClient = new TcpListener(iPAddress, 5011);
                s = null;
                while (true)
                {
                    try
                    {
                        listClient.Start();
                        s = listClient.AcceptSocket();
                        System.Console.WriteLine("The server is running at port .." + 4000.ToString());
                        System.Console.WriteLine("The local End point is  :" + listClient.LocalEndpoint);
                        System.Console.WriteLine("Waiting for a connection.....");
                        System.Console.WriteLine("Connection accepted from " + s.RemoteEndPoint);
                        Thread.Sleep(10);
                        // A socket that is no longer connected leaves the outer loop, which leads
                        // to the final close and stop below.
                        if (s!=null)
                        {
                            if (!s.Connected)
                            {
                                break;
                            }
                        }

                        // Reads in chunks of 100 bytes into lByte. Reading stops after a chunk
                        // shorter than 100 bytes, or after a 10 ms pause with no bytes available.
                        // A 250-byte request, for example, arrives as 100, 100 and then 50 bytes,
                        // and the short chunk ends the loop.
                        int ByteSize = 100;
                        byte[] buf = new byte[ByteSize];
                        List<byte> lByte = new List<byte>();
                        bool renewSocket = false;
                        while (true)
                        {
                            int i = 0;
                            // After an error or zero-byte read, the old socket is already closed
                            // and a fresh connection is accepted here. Bytes collected from the
                            // earlier connection remain in lByte.
                            if (renewSocket)
                            {
                                System.Console.WriteLine("Waiting for new connection.....");
                                s = listClient.AcceptSocket();
                                System.Console.WriteLine("Connection accepted from " + s.RemoteEndPoint);
                                renewSocket = false;
                            }
                            try
                            {
                                i = s.Receive(buf);
                            }
                            catch (Exception Ex)
                            {
                                System.Console.WriteLine("Error:" + Ex.Message);
                                renewSocket = true;
                                s.Close();
                                continue;
                            }
                            if (i == 0)
                            {
                                renewSocket = true;
                               System.Console.WriteLine("Error: Receiving 0 byte");
                               s.Close();
                            }
                            else
                            {
                                if (buf == null)
                                {
                                    break;
                                }
                                if (i != 0)
                                {
                                    // Keeps the first i bytes of the buffer. For example, i = 40
                                    // reverses the 100 bytes, skips the trailing 60 and reverses
                                    // again, leaving bytes 0 to 39 in order.
                                    lByte.AddRange(Enumerable.Reverse(buf).Skip(ByteSize - i).Reverse());
                                }
                                if (i < ByteSize)
                                {
                                    break;
                                }
                                Thread.Sleep(10);
                                if (s.Available == 0)
                                {
                                    break;
                                }
                            }

                        }

                        // Echoes each received byte to the console as a character before decoding.
                        int num = lByte.Count;
                        System.Console.WriteLine("Recieved...");
                        for (int j = 0; j < num; j++)
                        {
                            System.Console.Write(Convert.ToChar(lByte[j]));
                        }

                        // Decodes with Encoding.Default and dispatches only FWAppObj, ResultReport
                        // and Equipment. Any other command leaves rStr empty, and a zero-length
                        // reply is sent.
                        String strData = System.Text.Encoding.Default.GetString(lByte.ToArray());
                        TCPIPCommand tcpip = TCPIPCommand.Deserialize(strData);
                        string rStr = "";
                        if (tcpip.Command.Count > 0)
                        {
                            switch (tcpip.Command[0] as string)
                            {
                                case "FWAppObj":
                                    rStr = AppFrameWorkHelper.SendCommand(tcpip);
                                    break;
                                case "ResultReport":
                                    rStr = AppFramworkComponents.ReportModuleObj.ResultReport.SendCommand(tcpip);
                                    break;
                                case "Equipment":
                                    rStr = AppFramworkComponents.TestEquipmentObj.Equipment.SendCommand(tcpip);
                                    break;
                            }
                        }

                        UTF8Encoding encoder = new UTF8Encoding();
                        System.Console.WriteLine("\nSending Acknowledgement.\n");
                        encoder = new UTF8Encoding();
                        byte[] sendBytes = encoder.GetBytes(rStr);
                        System.Console.WriteLine("Transmitting Command:" + rStr);

                        s.Send(sendBytes, sendBytes.Length, 0);
                    }
                    catch (System.ObjectDisposedException)
                    {
                        // At the time of shutdown writing closed objects...
                        // Ignore error
                    }
                    catch (Exception ex)
                    {
                        // A message containing CANCEL comes from the listener being stopped while
                        // blocked in an accept. The method returns at once, and the close in
                        // finally is skipped because isCancelled is set.
                        if (ex.Message.ToUpper().Contains("CANCEL"))
                        {
                            isCancelled = true;
                            return;
                        }
                        // Any other failure is shown in a message box, and the loop continues with
                        // a fresh listener start.
                        MessageBox.Show("Error Observed here " + ex.Message);
                    }
                    finally
                    {
                        // Ends each served connection by closing the socket and stopping the
                        // listener; the next pass calls Start again before accepting.
                        if (!isCancelled)
                        {
                            // Close to client
                            s.Close();
                            listClient.Stop();
                        }
                    }
                    if (isCancelled)
                    {
                        break;
                    }
                }
                // Reached only through the break taken for a disconnected socket.
                s.Close();
                listClient.Stop();
            }
            catch (Exception)
            {
                MessageBox.Show("Error: Unable to establish a server");
            }
            // Releases the mutex taken at the start so that a later StartServer run can acquire
            // it.
            ThreadMux.ReleaseMutex();
        }
    }
}
