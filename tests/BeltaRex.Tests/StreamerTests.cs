using System.Collections.Generic;
using BeltaRex;
using C2Tester;
using Xunit;

namespace BeltaRex.Tests
{
    public partial class DriverTests
    {
        [Fact]
        public void StreamerSplitsBufferAtEachMessageEnd()
        {
            byte[] first = PdMessage.StreamRecord(true, PdMessage.Header(3, 1, true, 0), new uint[0], 0, 500);
            byte[] second = PdMessage.StreamRecord(false, PdMessage.Header(1, 1, false, 0), new uint[0], 700, 1200);
            int count = first.Length + second.Length;
            List<byte> buffer = new List<byte> { (byte)count, (byte)(count >> 8), 1, 0 };
            buffer.AddRange(new byte[8]);
            buffer.AddRange(first);
            buffer.AddRange(second);
            PD_Controller.EthernetCommunication.m_databuffersize = 1024;
            CClineStreamerData streamer = new CClineStreamerData();
            Assert.True(streamer.AddCClineRawData(buffer.ToArray()));
            Assert.Equal(count, streamer.m_RawDataList.Count);
            streamer.DecodeCClineData();
            Assert.Equal(count, streamer.m_iChunkStInd);
        }

        [Fact]
        public void PreviousPacketAfterTheLastNextPacketIsTheLastMessage()
        {
            CClineStreamerData streamer = new CClineStreamerData();
            streamer.TotalmsgList.Add(new SelvaDex.PDMessage { m_MsgCategory = SelvaDex.MsgCatagory.PDMessage });
            streamer.TotalmsgList.Add(new SelvaDex.PDMessage { m_MsgCategory = SelvaDex.MsgCatagory.PDMessage });
            streamer.ConfigureMessageFilter(new List<SelvaDex.MsgCatagory> { SelvaDex.MsgCatagory.PDMessage });
            Assert.Same(streamer.TotalmsgList[1], streamer.GetNextPacket(1));
            Assert.Same(streamer.TotalmsgList[1], streamer.GetPreviousPacket());
        }
    }
}
