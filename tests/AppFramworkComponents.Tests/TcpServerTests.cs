using System.Net;
using System.Net.Sockets;
using System.Text;
using AppFramworkComponents.TCPIPServer;
using TCPIPCommand = AppFrameWork.TCPIPServer.TCPIPCommand;
using Xunit;

public class TcpServerTests
{
    [Fact]
    public void ServerAnswersClientConnectOnLoopback()
    {
        // The server only logs through the host; a host without its start-up configuration will do.
        AppFrameWork.Host host = AppFrameWork.FWAppObj.FWHost;
        AppFrameWork.FWAppObj.FWHost = (AppFrameWork.Host)System.Runtime.Serialization.FormatterServices.GetUninitializedObject(typeof(AppFrameWork.Host));
        TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
        probe.Start();
        int port = ((IPEndPoint)probe.LocalEndpoint).Port;
        probe.Stop();

        FWTCPIPServer server = new FWTCPIPServer("127.0.0.1", port);
        server.RunServerThread();
        for (int i = 0; i < 100 && !FWTCPIPServer.ServerStarted; i++)
            System.Threading.Thread.Sleep(50);
        try
        {
            using (TcpClient client = new TcpClient("127.0.0.1", port))
            {
                NetworkStream stream = client.GetStream();
                byte[] request = Encoding.UTF8.GetBytes(TCPIPCommand.SerializeCommand(new TCPIPCommand { Command = new System.Collections.Generic.List<object> { "ClientConnect" } }));
                stream.Write(request, 0, request.Length);
                byte[] buffer = new byte[256];
                int read = stream.Read(buffer, 0, buffer.Length);
                Assert.Equal("True", Encoding.UTF8.GetString(buffer, 0, read));
            }
        }
        finally
        {
            server.CloseServerThread();
            AppFrameWork.FWAppObj.FWHost = host;
        }
    }
}
