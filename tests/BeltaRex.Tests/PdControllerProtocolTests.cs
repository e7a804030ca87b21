using System.Linq;
using System.Net.Sockets;
using Xunit;

namespace BeltaRex.Tests
{
    public class PdControllerProtocolTests
    {
        [Fact]
        public void RequestSettingGoesToItsRegisterCodeWithTheRequestDataObject()
        {
            TcpListener listener;
            using (TcpClient client = DriverTests.ConnectToListener(out listener))
            {
                Assert.True(new PD_Controller().RequestPacketSetting(USbRegCode.REQ_PKT1, 2, 3.0, 1.5, freq: true, reqType: Request_Cfg_Type.PDO));
                // object position 2, GiveBack, operating 1.5 A (150), maximum 3 A (300): 0x2802592C
                byte[] rdo = { 0x2C, 0x59, 0x02, 0x28 };
                Assert.Equal(new byte[] { 0x57, (byte)USbRegCode.REQ_PKT1, 0x00 }.Concat(rdo).Concat(new byte[] { (byte)Request_Cfg_Type.PDO, 0, 0, 0 }), DriverTests.ReadFrame(client));
            }
            listener.Stop();
        }

        [Fact]
        public void DpStatusAnswerBuiltIntoTheMessageGroupBuffer()
        {
            PD_Controller controller = new PD_Controller { IsTesterCommEn = false };
            // UFP_D connected (1), enabled, HPD high: VDO 0x89
            Assert.True(controller.ConfigureDpAltModeStatus_Response_UFP(0xFF01, 1, 0, 1, 0, 0, 0, 1, 0));
            Assert.Equal(new byte[] { 0xD5, 0x00, 0xB1, 0x08, 0x01, 0xFF, 0x89, 0x00, 0x00, 0x00 }, controller.m_databuffer_PDC);
        }
    }
}
