using System.Net.Sockets;
using Xunit;

namespace BeltaRex.Tests
{
    public class PdControllerApiTests
    {
        [Fact]
        public void CapabilitiesReadAsTheLengthTheTesterAnswers()
        {
            TcpListener listener;
            using (TcpClient client = DriverTests.ConnectToListener(out listener))
            {
                // 'A' answer: length 6, header 0x61A1, one fixed PDO 5 V 3 A (0x0001912C)
                byte[] answer = { 0x09, 0x00, 0x41, 0x06, 0x00, 0xA1, 0x61, 0x2C, 0x91, 0x01, 0x00 };
                client.GetStream().Write(answer, 0, answer.Length);
                byte[] caps;
                Assert.True(new PD_Controller().ReadCapabilities(true, out caps));
                Assert.Equal(new byte[] { 0xA1, 0x61, 0x2C, 0x91, 0x01, 0x00 }, caps);
                Assert.Equal(new byte[] { 0x57, 0xDC, 0x00, 0xB2, 0x42, 0x01 }, DriverTests.ReadFrame(client));
            }
            listener.Stop();
        }
    }
}
