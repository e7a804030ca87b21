using System;
using System.Collections.Generic;
using System.Net.Sockets;
using System.Text;

namespace AppFramworkComponents.RemoteClients.Setup
{
    /// <summary>
    /// Another test application this one hands remote commands on to: its name, address and port, and
    /// whether (and with which script in which folder) messages are redirected to it.
    /// </summary>
    [Serializable]
    public class Client
    {
        public string Name = "";
        public string IPAddress = "127.0.0.1";
        public string PortNo = "53355";
        public bool RedirectMessage = false;
        public string WorkingDir = "";
        public string RedirectScriptName = "";

        public Client()
        {
        }

        public Client(string name, string ipAddress, string portNo)
        {
            Name = name;
            IPAddress = ipAddress;
            PortNo = portNo;
        }

        /// <summary>Sends one command text to the client's TCP server and returns its answer.</summary>
        public string Send(string command, int timeoutMilliSec = 10000)
        {
            using (TcpClient tcp = new TcpClient())
            {
                tcp.SendTimeout = tcp.ReceiveTimeout = timeoutMilliSec;
                tcp.Connect(IPAddress, int.Parse(PortNo));
                NetworkStream stream = tcp.GetStream();
                byte[] data = Encoding.UTF8.GetBytes(command);
                stream.Write(data, 0, data.Length);
                StringBuilder answer = new StringBuilder();
                byte[] buffer = new byte[65536];
                int read;
                while ((read = stream.Read(buffer, 0, buffer.Length)) > 0)
                    answer.Append(Encoding.UTF8.GetString(buffer, 0, read));
                return answer.ToString();
            }
        }

        public override string ToString()
        {
            return Name;
        }
    }

    /// <summary>The remote clients of the application (saved to RemoteClientList.xml).</summary>
    [Serializable]
    public class RemoteClients
    {
        public List<Client> Clients = new List<Client>();
    }
}
