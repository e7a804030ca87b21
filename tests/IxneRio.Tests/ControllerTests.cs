using System.Linq;
using BeltaRex;
using C2Tester;
using Xunit;

// Both test classes set up the one Host of the process.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace IxneRio.Tests
{
    public class ControllerTests
    {
        /// <summary>Starts the C2 tester stand-in on a free loopback port and initializes a controller on it.</summary>
        static BrivatraC2Controller InitializedController(TesterState state, out int status)
        {
            TesterServer server = new TesterServer(state, 0);
            server.Start();
            BrivatraEthernetLink_C2.m_TesterPort = server.Port;
            BrivatraC2Controller c2 = new BrivatraC2Controller(true);
            status = c2.Initialize("127.0.0.1");
            return c2;
        }

        [Fact]
        public void InitializeConnectsToTheTesterAndReadsItsSerialNumber()
        {
            TesterState state = new TesterState();
            int status;
            BrivatraC2Controller c2 = InitializedController(state, out status);

            Assert.Equal(0, status);
            Assert.Equal(state.SerialNumber, c2.m_C2SerialNumber);
        }

        [Fact]
        public void InitializeReportsTheIpErrorWhenTheVersionReadFails()
        {
            TesterState state = new TesterState { FirmwareVersion = "" };
            int status;
            InitializedController(state, out status);

            Assert.Equal((int)SelvaDex.Error.IP_Address, status);
        }

        [Fact]
        public void AVconnSwapRejectResponseConfiguresTheTesterToReject()
        {
            TesterState state = new TesterState();
            int status;
            BrivatraC2Controller c2 = InitializedController(state, out status);

            c2.ConfigureControlMessageResponse(SelvaDex.MsgType.VCONN_SWAP, SelvaDex.ResponderMessageType.REJECT);

            // the command is written without waiting for an answer, so the stand-in may take it a moment later
            byte[] reject = { 0xD5, 0x00, 0xB0, 0x03, (byte)VCONN_SWAP_ENUM.REJ_VCONN_SWAP, 0, 0 };
            for (int i = 0; i < 50 && !state.Commands.ToArray().Any(c => c.SequenceEqual(reject)); i++)
                System.Threading.Thread.Sleep(100);
            Assert.Contains(state.Commands.ToArray(), c => c.SequenceEqual(reject));
        }

        [Fact]
        public void EprModeIsRefusedWhenTheTesterHoldsNoLicence()
        {
            int status;
            BrivatraC2Controller c2 = InitializedController(new TesterState(), out status);

            BrivatraLicenseException ex = Assert.Throws<BrivatraLicenseException>(() => c2.SetEPRMode(true));
            Assert.Equal(LicenseRefusalReason.Unlicensed, ex.Reason);
        }

        [Fact]
        public void AnExtendedMessageThatFailsToBuildLeavesTesterCommunicationOn()
        {
            int status;
            BrivatraC2Controller c2 = InitializedController(new TesterState(), out status);

            // A chunk with a custom payload but none given: building it throws.
            c2.SendExtendedMessage(SelvaDex.MsgType.CHUNK, false);

            Assert.True(c2.C2_API_Controller.IsTesterCommEn);
        }
    }
}
