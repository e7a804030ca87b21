using BeltaRex.SysData.Data;
using Xunit;

namespace BeltaRex.Tests
{
    public partial class DriverTests
    {
        [Fact]
        public void FramValueWrittenAsTwoBytesIsStoredLowByteFirst()
        {
            C2Tester.TesterServer server = StartStandIn();
            FramData fram = new FramData();
            Assert.True(fram.Write(0x1234, FramByte.TWO, 3000));
            fram.Read(3000, 2);
            Assert.Equal(new byte[] { 0x34, 0x12 }, fram.RawData);
            server.Stop();
        }
    }
}
