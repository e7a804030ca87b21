using System.Collections.Generic;
using System.Linq;
using NorveVo.AMS_validation;
using SelvaDex;
using Xunit;

namespace NorveVo.Tests
{
    public class AmsTests
    {
        // The tester (source) asks for the sink capabilities; the DUT answers with them.
        static List<PDMessage> Decode(bool withReply)
        {
            List<PDMessageStSpCwInd> records = new List<PDMessageStSpCwInd>
            {
                CcLineEncoder.Record(true, 1, CcLineEncoder.Header(8, true, 0, 0)),
                CcLineEncoder.Record(false, 2, CcLineEncoder.Header(1, false, 0, 0)),
            };
            if (withReply)
            {
                records.Add(CcLineEncoder.Record(false, 3, CcLineEncoder.Header(4, false, 0, 1), DecodeTests.FixedPdo5V3A));
                records.Add(CcLineEncoder.Record(true, 4, CcLineEncoder.Header(1, true, 0, 0)));
            }
            PDmessageDecodeEngine engine = new PDmessageDecodeEngine(1);
            foreach (PDMessageStSpCwInd record in records)
                engine.DecodeCClineInfo(record, out bool _);
            return engine.m_TotalMessageList;
        }

        [Fact]
        public void CompleteSequencePasses()
        {
            TestHost.Init();
            AtomicMessageSequence ams = new AMSGenerator().GenerateAMSList(Decode(true)).First();
            Assert.Equal(AMSStatus.COMPLETE, ams.AMSCompletionStatus);
        }

        [Fact]
        public void MissingReplyIsFlagged()
        {
            TestHost.Init();
            AtomicMessageSequence ams = new AMSGenerator().GenerateAMSList(Decode(false)).First();
            Assert.Equal(AMSStatus.PARTIAL_DUT_PACKET_MISSING, ams.AMSCompletionStatus);
        }
    }
}
