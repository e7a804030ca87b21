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
        Assert.Equal("True", Ask(null, "ClientConnect"));
    }

    [Fact]
    public void HostGetStatusReportsTheHostStateWhileNoRemoteCallRuns()
    {
        Assert.Equal("Executing", Ask(AppFrameWork.HostState.Executing, "HOST\\C2\\GETSTATUS"));
    }

    // Sends one command to a server on a free loopback port and returns its answer.
    private static string Ask(AppFrameWork.HostState? hostState, params object[] command)
    {
        // The server only logs through the host; a host without its start-up configuration will do.
        AppFrameWork.Host host = AppFrameWork.FWAppObj.FWHost;
        AppFrameWork.FWAppObj.FWHost = (AppFrameWork.Host)System.Runtime.Serialization.FormatterServices.GetUninitializedObject(typeof(AppFrameWork.Host));
        if (hostState.HasValue)
            AppFrameWork.FWAppObj.FWHost.HostState = hostState.Value;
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
                byte[] request = Encoding.UTF8.GetBytes(TCPIPCommand.SerializeCommand(new TCPIPCommand { Command = new System.Collections.Generic.List<object>(command) }));
                stream.Write(request, 0, request.Length);
                byte[] buffer = new byte[256];
                int read = stream.Read(buffer, 0, buffer.Length);
                return Encoding.UTF8.GetString(buffer, 0, read);
            }
        }
        finally
        {
            server.CloseServerThread();
            AppFrameWork.FWAppObj.FWHost = host;
        }
    }
}
