/*
 * Runs a TCP command server for the application. A controller instance is built with an address
 * and port, or configured from AppConfig.cfg, and starts StartServer on its own thread.
 * StartServer creates and starts a second, inner instance that owns the TcpListener. The inner
 * instance accepts raw sockets and turns each received request into a TCPIPCommand. It answers
 * from fixed cases, from the host's remote API or from a static SendCommand method found by
 * reflection, then sends the reply and closes the socket. A separate TcpClient-based path keeps a
 * list of Client objects that the broadcast Write overloads send to.
 */
using System;
using System.Threading;
using System.Net;
using System.Net.Sockets;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Windows.Forms;
using System.Reflection;
using Brivatra.Core.FilesManager;
namespace AppFrameWork.TCPIPServer
{
    public class FWTCPIPServer
    {
        /// <summary>
        /// Created by the IPAddress and IPEndPoint constructors; the string constructor leaves it
        /// unset, so only the inner instance made in StartServer owns a listener.
        /// </summary>
        private TcpListener tcpListener;
        /// <summary>
        /// Clients accepted through AcceptTcpClientCallback; it is locked when accept, end-of-read
        /// and Stop change or walk it, and the broadcast Write overloads iterate it.
        /// </summary>
        private List<Client> clients;
        /// <summary>
        /// Sockets that Stop closes and clears while holding the lock on clients.
        /// </summary>
        private List<Socket> SocketClients;
        /// <summary>
        /// Static, so shared by every instance: set by Start once the first accept is posted and
        /// cleared by Stop.
        /// </summary>
        public static bool ServerStarted= false;

        /// <summary>
        /// Takes ThreadMux, aborts any server thread already running, and starts a new thread on
        /// StartServer, so the listener setup and its logging run off the caller's thread. If this
        /// fails, it shows a message box about the port and throws AppFrameworkException.
        /// </summary>
        public void RunServerThread()
        {
            try
            {
                ThreadMux.WaitOne();
                if(RunThread!=null)
                {
                    RunThread.Abort();
                }
                RunThread = new Thread(new ThreadStart(StartServer));
                RunThread.Start();
            }
            catch(Exception)
            {
                FWAppObj.FWHost.ShowMessage("Error in opening TCP-IP port. You can only run one instance of BRIVATRA Test Application at a time.",
                                                "Error", MessageBoxButtons.OK, MessageBoxIcon.Asterisk, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly);
                throw new AppFrameworkException("Error in loading TCPIP Port.");
            }
        }

        /// <summary>
        /// Thread running StartServer; CloseServerThread only clears this reference.
        /// </summary>
        private Thread RunThread=null;
        /// <summary>
        /// Defaults read by StartServer; the string constructor overwrites them and sets OverideIP
        /// so that AppConfig.cfg is not consulted.
        /// </summary>
        public string strIPAddress = "0.0.0.0";
        public int iPortNo = 53355;
        public bool OverideIP = false;
        /// <summary>
        /// Waited on by RunServerThread before it replaces RunThread.
        /// </summary>
        private Mutex ThreadMux = new Mutex();
        /// <summary>
        /// Inner instance that owns the listener, created by StartServer and stopped by
        /// CloseServerThread.
        /// </summary>
        private FWTCPIPServer oServer=null;
        /// <summary>
        /// Starts true, so a fresh instance ignores accepts; StartServer clears it on the inner
        /// instance after Start, and CloseServerThread sets it again before Stop.
        /// </summary>
        private bool Disposed = true;
        /// <summary>
        /// Sockets accepted by AcceptSocketCallback and not yet answered; ReceiveCompleted removes
        /// each one after closing it.
        /// </summary>
        List<Socket> lSocket= new List<Socket>();
        private string strData="";
        /// <summary>
        /// Builds the listening server from strIPAddress and iPortNo, letting AppConfig.cfg
        /// override the port unless OverideIP is set. A bad address, an unparsable port or a port
        /// already in use is logged rather than thrown.
        /// </summary>
        public void StartServer()
        {
            try
            {
                try
                {
                    IPAddress LocalAddr = IPAddress.Parse(strIPAddress);
                    int port=iPortNo;
                    if(OverideIP==false)
                    {
                        // Reads until the first line that splits on '=' into exactly two parts
                        // with a key containing PORTNO in any case; e.g. 'PortNo = 6000' gives
                        // port 6000. Lines with no '=' or with more than one are skipped.
                        if (File.Exists(FWAppObj.FWHost.SystemDrive + "\\BRIVATRA\\BRIVATRAFramework\\bin\\AppConfig.cfg") == true)
                        {
                            StreamReader reader = new StreamReader(FWAppObj.FWHost.SystemDrive + "\\BRIVATRA\\BRIVATRAFramework\\bin\\AppConfig.cfg");
                            while (reader.Peek() != -1)
                            {
                                string strLine = reader.ReadLine();
                                string[] lines = strLine.Split(new char[] { '=' });
                                if(lines.Length==2)
                                {
                                    string strKey = lines[0];
                                    string strValue = lines[1];
                                    if (strKey.Trim().ToUpper().Contains("PORTNO")==true)
                                    {
                                        port = int.Parse(strValue.Trim());
                                        break;
                                    }

                                }
                            }
                        }
                    }
                    // The listener lives on this new instance, not on the controller, and Disposed
                    // is cleared only after Start so that its accept callbacks proceed.
                    oServer = new FWTCPIPServer(LocalAddr, port);
                    oServer.Start();
                    oServer.Disposed = false;
                }
                catch (Exception e)
                {
                    FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.DEBUG, "FWTCPIPAsyncServer: StartServer -> Error: Unable to open port", e);
                }
            }
            catch (Exception)
            {

            }
        }
        /// <summary>
        /// Stops the inner server, setting Disposed first so the accept callback that completes
        /// when the listener stops returns instead of posting another accept. Any error, such as no
        /// server having been started, is swallowed.
        /// </summary>
        public void CloseServerThread()
        {
            try
            {
                oServer.Disposed=true;
                oServer.Stop();
                RunThread = null;
            }
            catch (Exception)
            {

            }
        }
        /// <summary>
        /// Controller constructor: stores the address and port and sets OverideIP so StartServer
        /// uses them as given. It does not chain to the parameterless constructor, so Encoding and
        /// the client lists stay unset on this instance.
        /// </summary>
        public FWTCPIPServer(string localaddr, int port)
        {
            OverideIP = true;
            strIPAddress = localaddr;
            iPortNo = port;
        }
        /// <summary>
        /// Creates, but does not start, a listener on the address and port. A failure here is
        /// logged and leaves tcpListener null, which makes a later Start throw.
        /// </summary>
        public FWTCPIPServer(IPAddress localaddr, int port) : this()
        {
            try
            {
                 tcpListener = new TcpListener(localaddr, port);
            }
            catch(Exception e)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.DEBUG, "FWTCPIPAsyncServer: FWTCPIPServer -> Error in opening TCPIP Listener", e);
            }
        }

        /// <summary>
        /// Same as the address-and-port constructor, but a failure to create the listener is
        /// swallowed without logging.
        /// </summary>
        public FWTCPIPServer(IPEndPoint localEP) : this()
        {
            try
            {
                tcpListener = new TcpListener(localEP);
            }
            catch(Exception)
            {

            }
        }
        /// <summary>
        /// Sets the text encoding used by Write(TcpClient, string) and creates both client lists.
        /// </summary>
        public FWTCPIPServer()
        {
            try
            {
                this.Encoding = Encoding.Default;
                clients = new List<Client>();
                SocketClients = new List<Socket>();
            }
            catch(Exception)
            {
            }
        }

        public Encoding Encoding
        {
            get;
            set;
        }

        /// <summary>
        /// Lazily yields the TcpClient of each tracked Client at the time of enumeration.
        /// </summary>
        public IEnumerable<TcpClient> TcpClients
        {
            get
            {
                foreach(Client client in clients)
                {
                    yield return client.TcpClient;
                }
            }
        }

        /// <summary>
        /// Starts listening and posts the first socket accept; AcceptSocketCallback posts each
        /// later one. Exceptions go to the caller, which in StartServer logs them.
        /// </summary>
        public void Start()
        {
            try
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.STATUS, "TCP/IP Server Start"); 
                tcpListener.Start();
                tcpListener.BeginAcceptSocket(new AsyncCallback(AcceptSocketCallback), tcpListener);
                ServerStarted = true;
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.STATUS, "TCP/IP Server Start-Exit"); 
            }
            catch(Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Stops the listener, closes and clears every socket in SocketClients under the clients
        /// lock, and clears ServerStarted. An exception is logged, and the exit message is written
        /// either way.
        /// </summary>
        public void Stop()
        {
            FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.STATUS, "TCP/IP Server Stop"); 
            try
            {
                tcpListener.Stop();
                lock (clients)
                {
                
                        foreach (Socket tcpClient in SocketClients)
                        {
                            tcpClient.Close();
                        }
                     SocketClients.Clear();
                
                }
                oServer = null;
                ServerStarted = false;
            }
            catch (Exception x)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.STATUS, "TCP/IP Server Stop- Exception", x); 
            }
            FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.STATUS, "TCP/IP Server Exit"); 
        }

        /// <summary>
        /// Encodes the text with the Encoding property and hands the bytes to the byte overload; an
        /// encoding failure is logged, not thrown.
        /// </summary>
        public void Write(TcpClient tcpClient, string data)
        {
            try
            {
                byte[] bytes = this.Encoding.GetBytes(data);
                this.Write(tcpClient, bytes);
            }
            catch(Exception e)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.STATUS, "TCP/IP Server Write ", e); 
            }
        }

        /// <summary>
        /// Broadcasts the text to each tracked Client, each one getting its own asynchronous write.
        /// </summary>
        public void Write(string data)
        {
            try
            {
                foreach (Client client in clients)
                {
                    this.Write(client.TcpClient, data);
                }
            }
            catch (Exception e)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.STATUS, "TCP/IP Server Write ", e); 
            }
        }

        public void Write(byte[] bytes)
        {
            try
            {
                foreach (Client client in clients)
                {
                    this.Write(client.TcpClient, bytes);
                }
            }
            catch (Exception e)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.STATUS, "TCP/IP Server Write", e); 
            }
        }

        /// <summary>
        /// Starts an asynchronous write and returns without waiting; WriteCallback completes it. An
        /// error while starting the write is logged, not thrown.
        /// </summary>
        public void Write(TcpClient tcpClient, byte[] bytes)
        {
            try
            {
                NetworkStream networkStream = tcpClient.GetStream();
                networkStream.BeginWrite(bytes, 0, bytes.Length, new AsyncCallback(WriteCallback), tcpClient);
            }
            catch(Exception e)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.STATUS, "TCP/IP Server Write", e); 
            }
        }

        /// <summary>
        /// Recovers the TcpClient passed as state and ends the write on its stream, so a failed
        /// write surfaces here and is logged.
        /// </summary>
        private void WriteCallback(IAsyncResult result)
        {
            try
            {
                TcpClient tcpClient = result.AsyncState as TcpClient;

                NetworkStream networkStream = tcpClient.GetStream();
                networkStream.EndWrite(result);
            }
            catch(Exception e)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.STATUS, "TCP/IP Server WriteCallBack", e); 
            }
        }

        /// <summary>
        /// Ends a BeginAcceptTcpClient accept, wraps the client with a buffer sized to its
        /// ReceiveBufferSize, records it under the lock and starts its read loop before posting the
        /// next accept.
        /// </summary>
        private void AcceptTcpClientCallback(IAsyncResult result)
        {
            try
            {
                if (result.AsyncState == null)
                {
                    return;
                }
                TcpClient tcpClient = tcpListener.EndAcceptTcpClient(result);
                byte[] buffer = new byte[tcpClient.ReceiveBufferSize];
                Client client = new Client(tcpClient, buffer);

                lock (clients)
                {
                    clients.Add(client);
                }
                

                NetworkStream networkStream = client.NetworkStream;
                networkStream.BeginRead(client.Buffer, 0, client.Buffer.Length, new AsyncCallback(ReadCallback), client);

                tcpListener.BeginAcceptTcpClient(new AsyncCallback(AcceptTcpClientCallback), null);
            }
            catch(Exception e)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.STATUS, "TCP/IP Server AcceptTcpClientCallback", e); 
            }
        }

        /// <summary>
        /// Holds one Socket in a private field and exposes nothing else.
        /// </summary>
        internal class SocketClient
        {
            System.Net.Sockets.Socket TCPSocket = null;
            public SocketClient(Socket s)
            {
                TCPSocket = s;
            }
        }

        /// <summary>
        /// Completes one socket accept and starts receiving on it. The finally block posts the next
        /// accept even when ending this one throws, so one failed connection does not stop the
        /// listener; that exception then reaches the outer catch and is logged.
        /// </summary>
        private void AcceptSocketCallback(IAsyncResult result)
        {
            try
            {
                // CloseServerThread sets this before Stop, so the callback fired by stopping the
                // listener ends here without calling EndAcceptSocket or posting another accept.
                if (Disposed == true)
                {
                    return;
                }
                Socket tcpClient=null;
                try
                {
                    tcpClient = tcpListener.EndAcceptSocket(result);
                    tcpClient.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReuseAddress, true);
                    if (lSocket.Contains(tcpClient) == false)
                        lSocket.Add(tcpClient);
                }
                
                finally
                {
                    tcpListener.BeginAcceptSocket(new AsyncCallback(AcceptSocketCallback), tcpListener);
                    tcpListener.Server.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReuseAddress, true);
                }

                // Each connection gets its own 65536-byte buffer, so one receive delivers at most
                // 65536 bytes.
                SocketAsyncEventArgs readEventArgs = new SocketAsyncEventArgs();
                readEventArgs.Completed += new EventHandler<SocketAsyncEventArgs>(ReceiveCompleted);
                readEventArgs.SetBuffer(new byte[65536], 0, 65536);

                // ReceiveAsync returns false when it finished synchronously, and then Completed is
                // not raised. So the handler is called directly, with the socket as sender to
                // match the cast in ReceiveCompleted.
                if (tcpClient.ReceiveAsync(readEventArgs) == false)
                {
                    ReceiveCompleted(tcpClient, readEventArgs);
                }
            }

            catch (Exception e)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.STATUS, "TCP/IP Server AcceptTcpClientCallback", e);
            }
        }
        /// <summary>
        /// Turns one received chunk into a TCPIPCommand, works out a reply string, and in the
        /// finally block sends the reply and closes the connection, so each connection is answered
        /// once. Zero bytes means nothing arrived or the peer closed, and the method returns
        /// without replying or closing.
        /// </summary>
        private void ReceiveCompleted(object sender, SocketAsyncEventArgs e)
        {
            Socket tcpClient = (Socket)sender;
            string strResponse = "";

            int iBytes = e.BytesTransferred;
            if (iBytes == 0)
            {
                // no bytes sent
                return;
            }
            try
            {
                // The bytes are copied out before the next ReceiveAsync reuses the same buffer
                // held by e.
                byte[] arrTrans = new byte[iBytes];

                Array.Copy(e.Buffer, arrTrans, iBytes);

                if (tcpClient.ReceiveAsync(e) == false)
                {
                    ReceiveCompleted(tcpClient, e);
                }

                // Decodes with Encoding.Default, not with the Encoding property.
                string strData = System.Text.Encoding.Default.GetString(arrTrans);
                TCPIPCommand objRecv = TCPIPCommand.Deserialize(strData);

                // Only the first command entry picks the branch; e.g. ClientConnect answers True,
                // while FWAppObj, FWAppControl, ResultReport and Equipment leave the reply empty,
                // which the finally block sends as VoidDataType.
                if (objRecv.Command.Count != 0)
                {
                    switch (objRecv.Command[0].ToString())
                    {
                        case "ClientConnect":
                            strResponse = "True";
                            break;
                        case "FWAppObj":
                            strResponse = "";
                            break;
                        case "FWAppControl":
                            break;
                        case "ResultReport":
                            break;
                        case "Equipment":
                            break;
                        default:
                            // HOST commands are uppercased and split on backslashes; e.g.
                            // Host\Device\GetStatus gives three parts with GETSTATUS in the third,
                            // so it is answered locally.
                            if (objRecv.Command[0].ToString().ToUpper().StartsWith("HOST"))
                            {
                                string[] args = objRecv.Command[0].ToString().ToUpper().Split('\\');

                                bool bPopulateResponse = false;
                                if (args.Length == 3)
                                {
                                    if (args[2].Contains("GETSTATUS") == true)
                                    {
                                        bPopulateResponse = true;
                                        HostState hostState = FWAppObj.FWHost.RemoteAPIStatus;
                                        // RemoteAPIStatus is reported unless it is READY, in which
                                        // case the general HostState is reported instead; the
                                        // reply is the state's declared name.
                                        if (FWAppObj.FWHost.RemoteAPIStatus == HostState.READY)
                                            hostState = FWAppObj.FWHost.HostState;
                                        strResponse = hostState.DeclaredName();
                                    }
                                    else if (args[2].ToUpper().Contains("GETERROR") == true)
                                    {
                                        bPopulateResponse = true;
                                        strResponse = FWAppObj.FWHost.RemoteErrDescription;
                                    }
                                }

                                // HOST commands not answered locally, and any command with more
                                // than one entry even if answered locally, go to the host. Its
                                // replies are joined with a newline after each, replacing any
                                // local answer; e.g. A and B give A\nB\n.
                                if ((bPopulateResponse == false) || (objRecv.Command.Count > 1))
                                {
                                    List<string> lstResponses = FWAppObj.FWHost.DetegateRemoteCommand(objRecv);
                                    strResponse = "";
                                    foreach (string strTemp in lstResponses)
                                        strResponse = strResponse + strTemp + "\n";
                                    {
                                        HostState hostState = FWAppObj.FWHost.RemoteAPIStatus;
                                        if (FWAppObj.FWHost.RemoteAPIStatus == HostState.READY)
                                            hostState = FWAppObj.FWHost.HostState;
                                    }
                                }
                            }
                            else
                            {
                                // Other commands are dispatched by reflection, matching by
                                // substring. The text before the first dot filters loaded
                                // assemblies by full name, and the text after the last dot filters
                                // type names. E.g. Tools.Runner.Meter searches assemblies
                                // containing Tools for types whose names contain Meter and calls
                                // their public static SendCommand(TCPIPCommand); with several
                                // matches the last call's string wins.
                                Assembly[] allAssemblies = System.AppDomain.CurrentDomain.GetAssemblies();
                                string strAssemblyName = objRecv.Command[0].ToString().Split('.')[0];
                                for (int index = 0; index < allAssemblies.Length; index++)
                                {
                                    if (allAssemblies[index].FullName.Contains(strAssemblyName))
                                    {
                                        string strMethodName = objRecv.Command[0].ToString().Split('.')[objRecv.Command[0].ToString().Split('.').Length - 1];
                                        Type[] allTypes = allAssemblies[index].GetTypes();
                                        if (allTypes != null)
                                        {
                                            for (int index1 = 0; index1 < allTypes.Length; index1++)
                                            {
                                                if (allTypes[index1].Name.Contains(strMethodName))
                                                {
                                                    MethodInfo invokedMethod = allTypes[index1].GetMethod("SendCommand", BindingFlags.Public | BindingFlags.Static | BindingFlags.ExactBinding, null, new Type[] { typeof(TCPIPCommand) }, null);
                                                    if (invokedMethod != null)
                                                    {
                                                        strResponse = (string)invokedMethod.Invoke(null, new object[] { objRecv });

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
            catch (Exception l)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.STATUS, "TCP/IP Server AcceptTcpClientCallback", l);
            }
            finally
            {
                // Runs whether or not handling threw; an empty reply is sent as VoidDataType, and
                // the reply is always encoded as UTF-8.
                UTF8Encoding u = new UTF8Encoding(); //to convert String to byte[]
                Console.WriteLine("\nSending Acknowledgement.\n");
                if (strResponse == "")
                {
                    strResponse = "VoidDataType";
                }
                u = new UTF8Encoding();
                byte[] responseBytes = u.GetBytes(strResponse);
                try
                {
                    // Sends the reply synchronously, then disconnects; a send failure is logged,
                    // but the socket is still closed and dropped from lSocket.
                    tcpClient.Send(responseBytes, responseBytes.Length, SocketFlags.None);
                    tcpClient.Disconnect(true);
                }
                catch (Exception x)
                {
                    FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.STATUS, "TCP/IP Server AcceptTcpClientCallback", x);
                }
                tcpClient.Close();
                if (lSocket.Contains(tcpClient) == true)
                    lSocket.Remove(tcpClient);
            }
        }

        /// <summary>
        /// Casts the sender to a Socket and does nothing further.
        /// </summary>
        private void SendSync_Completed(object sender, SocketAsyncEventArgs e)
        {
            Socket tcpClient = (Socket)sender;
            if (tcpClient != null)
            {

            }
        }
        /// <summary>
        /// Keeps a Client's read loop going: ends the read and, unless the peer has closed, posts
        /// the next read into the same buffer, overwriting the earlier bytes.
        /// </summary>
        private void ReadCallback(IAsyncResult result)
        {
            try
            {
                Client client = result.AsyncState as Client;

                if (client == null)
                    return;
                NetworkStream networkStream = client.NetworkStream;
                int read = networkStream.EndRead(result);

                

                // A zero-byte read means the peer closed, so the client is removed from clients
                // under the lock and no further read is posted.
                if (read == 0)
                {
                    lock (clients)
                    {
                        clients.Remove(client);
                        return;
                    }
                }

                networkStream.BeginRead(client.Buffer, 0, client.Buffer.Length, new AsyncCallback(ReadCallback), client);
            }
            catch(Exception e)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.STATUS, "TCP/IP Server ReadCallBAck", e); 
            }
        }

                /// <summary>
                /// Pairs a TcpClient with the buffer its reads fill.
                /// </summary>
                internal class Client
        {
            /// <summary>
            /// A null argument raises ArgumentNullException, but it is caught and logged here, so
            /// the object is still created with its properties unset.
            /// </summary>
            public Client(TcpClient tcpClient, byte[] buffer)
            {
                try
                {
                    if (tcpClient == null)
                        throw new ArgumentNullException("tcpClient");

                    if (buffer == null)
                        throw new ArgumentNullException("buffer");

                    this.TcpClient = tcpClient;
                    this.Buffer = buffer;
                }
                catch(Exception e)
                {
                    FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.STATUS, "TCP/IP Client Initialize", e); 
                }
            }

            public TcpClient TcpClient
            {
                get;
                private set;
            }

            public byte[] Buffer
            {
                get;
                private set;
            }

            /// <summary>
            /// Fetches the stream from the TcpClient on every access.
            /// </summary>
            public NetworkStream NetworkStream
            {
                get
                {
                    return this.TcpClient.GetStream();
                }
            }
        }
    }
}
