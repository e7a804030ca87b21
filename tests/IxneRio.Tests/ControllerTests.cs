using AppFrameWork;
using BeltaRex;
using C2Tester;
using Xunit;

namespace IxneRio.Tests
{
    public class ControllerTests
    {
        [Fact]
        public void InitializeConnectsToTheTesterAndReadsItsSerialNumber()
        {
            TesterState state = new TesterState();
            TesterServer server = new TesterServer(state, 0);
            server.Start();
            BrivatraEthernetLink_C2.m_TesterPort = server.Port;

            BrivatraC2Controller c2 = new BrivatraC2Controller(true);

            Assert.Equal(0, c2.Initialize("127.0.0.1"));
            Assert.Equal(state.SerialNumber, c2.m_C2SerialNumber);
        }
    }
}
