using System.Collections.Generic;
using System.Linq;
using SelvaDex;
using Xunit;

namespace NorveVo.Tests
{
    public class CaptureFileTests
    {
        [Fact]
        public void CaptureFileWrittenAndReadBack()
        {
            TestHost.Init();
            WritePacketDatatoFile_UT writer = new WritePacketDatatoFile_UT();
            writer.Resetpreviousdata();
            foreach (PDMessageStSpCwInd record in DecodeTests.Stream())
                writer.CClineFiledata.Add(record);
            PDMessageStSpCwInd idle = new PDMessageStSpCwInd(0);
            idle.Rawdatalst.AddRange(new byte[64]);
            writer.CClineFiledata.Add(idle);
            writer.WriteEnddatatoFile();

            ReadPacketDatafromFile reader = new ReadPacketDatafromFile();
            reader.ReadFile(0);

            Assert.Equal(new List<MsgType> { MsgType.SourceCap, MsgType.GoodCRC, MsgType.Request, MsgType.GoodCRC },
                reader.DecodeEngine.m_MsgList.Select(m => m.msgType).ToList());
            Assert.Equal(5, reader.CClineMsglistCount);
        }
    }
}
