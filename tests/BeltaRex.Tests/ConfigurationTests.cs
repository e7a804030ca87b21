using System.Net.Sockets;
using SelvaDex;
using Xunit;

namespace BeltaRex.Tests
{
    public partial class DriverTests
    {
        [Fact]
        public void ModeChangeAndStreamerBufferSizeGoOutAsConfigurationWrites()
        {
            TcpListener listener;
            using (TcpClient client = ConnectToListener(out listener))
            {
                PD_Controller controller = new PD_Controller();
                Assert.True(controller.SetControllerConfiguration(ControllerConfigEnum.RUN_PD3_MODE));
                Assert.Equal(new byte[] { 0x57, 0xD5, 0x00, 0x11 }, ReadFrame(client));
                Assert.True(controller.SetStreamerBufferSize(STREAMER_BUFFER_SIZE.DMA_Mem_Size8k));
                Assert.Equal(new byte[] { 0x57, 0xD5, 0x00, 0xFE, 0x01, 0x00, 0x05, 0x01 }, ReadFrame(client));
                Assert.Equal(8192u, PD_Controller.EthernetCommunication.m_databuffersize);
            }
            listener.Stop();
        }
    }
}
