using System.Collections.Generic;
using System.Linq;
using SelvaDex;
using Xunit;

namespace NorveVo.Tests
{
    public class DecodeTests
    {
        internal const uint FixedPdo5V3A = 0x0001912C;
        internal const uint RequestPdo = 0x1304B12C;

        // Tester as source offers 5 V 3 A, the DUT requests it; each message is answered with GoodCRC.
        internal static List<PDMessageStSpCwInd> Stream()
        {
            return new List<PDMessageStSpCwInd>
            {
                CcLineEncoder.Record(true, 1, CcLineEncoder.Header(1, true, 0, 1), FixedPdo5V3A),
                CcLineEncoder.Record(false, 2, CcLineEncoder.Header(1, false, 0, 0)),
                CcLineEncoder.Record(false, 3, CcLineEncoder.Header(2, false, 0, 1), RequestPdo),
                CcLineEncoder.Record(true, 4, CcLineEncoder.Header(1, true, 0, 0)),
            };
        }

        [Fact]
        public void CcLineStreamDecodesIntoPdMessages()
        {
            TestHost.Init();
            PDmessageDecodeEngine engine = new PDmessageDecodeEngine(1);
            foreach (PDMessageStSpCwInd record in Stream())
                engine.DecodeCClineInfo(record, out bool _);

            List<PDMessage> msgs = engine.m_MsgList;
            Assert.Equal(new List<MsgType> { MsgType.SourceCap, MsgType.GoodCRC, MsgType.Request, MsgType.GoodCRC }, msgs.Select(m => m.msgType).ToList());
            Assert.Equal(new[] { true, false, false, true }, msgs.Select(m => m.IsTesterMsg));
            Assert.Equal(new List<uint> { FixedPdo5V3A }, msgs[0].PayloadList);
            Assert.Equal(new List<uint> { RequestPdo }, msgs[2].PayloadList);
            Assert.All(msgs, m => Assert.Empty(m.msgErrorLst));
        }

        /// <summary>The peak-current names the callers give a fixed PDO are the spec's levels: no overload (00) and 130% (01).</summary>
        [Fact]
        public void FixedSupplyPeakCurrentNamesGiveTheirLevels()
        {
            SourceCapability caps = new SourceCapability();
            caps.AddFixedSupply(100, 300, peakCurrent: PeakCurrentCapability.NoOverload);
            caps.AddFixedSupply(100, 300, peakCurrent: PeakCurrentCapability.Peak1);
            Assert.Equal(new List<uint> { FixedPdo5V3A, FixedPdo5V3A | (1u << 20) }, caps.GetByteData());
        }

        /// <summary>A give-back request holds the minimum in bits 9:0 and the operating value in bits 19:10.</summary>
        [Fact]
        public void GiveBackRequestsHoldTheMinimumInTheLowField()
        {
            RequestMessage request = new RequestMessage();
            request.AddBatteryRequestDataObjwithGivebackSup(40, 60, 1, GiveBack_Flag: true);
            Assert.Equal(new List<uint> { 40u | (60u << 10) | (1u << 27) | (1u << 28) }, request.GetByteData());
            request.AddFixedVariableRequestDataObjwithGivebackSup(100, 300, 1, GiveBack_Flag: true);
            Assert.Equal(new List<uint> { 100u | (300u << 10) | (1u << 27) | (1u << 28) }, request.GetByteData());
        }

        [Fact]
        public void CorruptedCrcIsFlagged()
        {
            TestHost.Init();
            List<UsbPdBit> bits = CcLineEncoder.PacketBits(0x10, CcLineEncoder.Header(1, true, 0, 1), FixedPdo5V3A)
                .Select(b => new UsbPdBit((short)b, 0, 0)).ToList();
            PDMessage msg = new PDMessage();
            PDClassFactory factory = new PDClassFactory();
            factory.Init(false);
            factory.DecodePD_Message(bits, ref msg);

            Assert.Equal(MsgType.SourceCap, msg.msgType);
            Assert.Contains(msg.msgErrorLst, e => e.PDErrType == PDErrorType.CRC_ERROR);
        }
    }
}
