using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using AppFrameWork;
using BeltaRex;
using BeltaRex.SysData.Data;
using C2Tester;
using SelvaDex;
using Xunit;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace BeltaRex.Tests
{
    public partial class DriverTests
    {
        static DriverTests()
        {
            Environment.SetEnvironmentVariable("HOMEDRIVE", "./");
            if (FWAppObj.FWHost == null)
                FWAppObj.FWHost = new Host();
            FWAppObj.FWHost.ApplicationType = AppType.C2;
        }

        /// <summary>Points the shared link at a listener of the test and returns the accepted connection.</summary>
        internal static TcpClient ConnectToListener(out TcpListener listener)
        {
            listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            BrivatraEthernetLink_C2.m_ipAddress = "127.0.0.1";
            BrivatraEthernetLink_C2.m_TesterPort = ((IPEndPoint)listener.LocalEndpoint).Port;
            PD_Controller.ControllerComm = ControllerCommSelect.Ethernet;
            Assert.True(PD_Controller.EthernetCommunication.InitilizePort());
            return listener.AcceptTcpClient();
        }

        internal static byte[] ReadFrame(TcpClient client)
        {
            NetworkStream s = client.GetStream();
            byte[] head = new byte[2];
            s.Read(head, 0, 2);
            byte[] body = new byte[head[0] | (head[1] << 8)];
            for (int got = 0; got < body.Length;)
                got += s.Read(body, got, body.Length - got);
            return body;
        }

        static TesterServer StartStandIn()
        {
            TesterServer server = new TesterServer(new TesterState(), 0);
            server.Start();
            BrivatraEthernetLink_C2.m_ipAddress = "127.0.0.1";
            BrivatraEthernetLink_C2.m_TesterPort = server.Port;
            PD_Controller.ControllerComm = ControllerCommSelect.Ethernet;
            Assert.True(PD_Controller.EthernetCommunication.InitilizePort());
            return server;
        }

        [Fact]
        public void FramReadRequestCarriesLengthAndAddressHighByteFirst()
        {
            TcpListener listener;
            using (TcpClient client = ConnectToListener(out listener))
            {
                new FramData().Read(0x0123, 8);
                byte[] request = ReadFrame(client);
                Assert.Equal(new byte[] { 0x57, 0x6C, 0x01, 0x00, 0x08, 0x02, 0x01, 0x23 }, request.Take(8).ToArray());
                Assert.Equal(1025, request.Length);
                Assert.Equal(new byte[] { 0x52, 0xFC, 0x00, 0xE8 }, ReadFrame(client).Take(4).ToArray());
            }
            listener.Stop();
        }

        [Fact]
        public void IdentityReadAsTheConnectPathReadsIt()
        {
            TesterServer server = StartStandIn();
            PD_Controller controller = new PD_Controller();
            Assert.True(controller.ReadControllerVersion());
            Assert.Equal("C2-FW 4.2.0 (stand-in)", PD_Controller.FwVersion);
            Assert.Equal("1234", controller.GetControllerSerialNo());
            Assert.Equal("1234", controller.GetSerialNumber());
            Assert.Equal("EL-2.1.0", controller.ReadEloadVersion());
            Assert.True(controller.GetApplicationStatus());
            Assert.True(controller.Detect_Noise_Eload().NoiseBoard);
            server.Stop();
        }

        [Fact]
        public void FramBlockWrittenThroughTheDriverReadsBack()
        {
            TesterServer server = StartStandIn();
            List<byte> block = Enumerable.Range(1, 40).Select(i => (byte)i).ToList();
            FramData fram = new FramData();
            Assert.True(fram.Write(block, block.Count, 2000));
            fram.Read(2000, block.Count);
            Assert.Equal(block, fram.RawData);
            server.Stop();
        }

        [Fact]
        public void FramImageWithBadHeaderIsNotRead()
        {
            TesterState state = new TesterState();
            state.Fram[0] = 0x0B;
            TesterServer server = new TesterServer(state, 0);
            server.Start();
            BrivatraEthernetLink_C2.m_TesterPort = server.Port;
            Assert.True(PD_Controller.EthernetCommunication.InitilizePort());
            List<byte> image = new FramData().GetFRAMdata();
            Assert.Equal(4, image.Count);
            server.Stop();
        }
    }
}
