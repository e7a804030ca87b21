using System.Net.Sockets;
using SelvaDex;
using Xunit;

namespace BeltaRex.Tests
{
    public partial class DriverTests
    {
        [Fact]
        public void GroupFrameCarriesHeaderWithSpecRevisionAndCountAndKeepsPowerRole()
        {
            TcpListener listener;
            using (TcpClient client = ConnectToListener(out listener))
            {
                FwMsgCfg msg = new FwMsgCfg(true, true) { TxTimer = 300 };
                msg.UpdateHeader(0x11A, 2, 1);
                FwMsgGrp grp = new FwMsgGrp();
                grp.msgList.Add(msg);
                Assert.True(new PD_Controller().ConfigGroupMsgs(grp));
                Assert.Equal(new byte[] { 0x57, 0xD5, 0x00, 0x71, (byte)FwMsgGroupCategory.Default, (byte)FwMsgCfgType.TX, 1,
                                          3, (byte)SOP_TYPE.SOP, 0x2C, 0x01, 0, 0, 2, 0x9A, 0x11 }, ReadFrame(client));
            }
            listener.Stop();
        }
    }
}
