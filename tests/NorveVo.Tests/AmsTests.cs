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

        // The tester as source offers 5 V 3 A, the DUT requests it, the tester accepts and turns the supply on.
        [Fact]
        public void SourceCapNegotiationRecordsTheDutAsSink()
        {
            TestHost.Init();
            List<PDMessageStSpCwInd> records = DecodeTests.Stream();
            records.Add(CcLineEncoder.Record(true, 5, CcLineEncoder.Header(3, true, 1, 0)));
            records.Add(CcLineEncoder.Record(false, 6, CcLineEncoder.Header(1, false, 1, 0)));
            records.Add(CcLineEncoder.Record(true, 7, CcLineEncoder.Header(6, true, 2, 0)));
            records.Add(CcLineEncoder.Record(false, 8, CcLineEncoder.Header(1, false, 2, 0)));
            PDmessageDecodeEngine engine = new PDmessageDecodeEngine(1);
            foreach (PDMessageStSpCwInd record in records)
                engine.DecodeCClineInfo(record, out bool _);
            AMSGenerator generator = new AMSGenerator();
            generator.GenerateAMSList(engine.m_TotalMessageList);

            PowerDataRoles role = Assert.Single(generator.objStateMachine.DUTState.GetDUTDetails).Value;
            Assert.Equal(Port_Power_Role.PWR_SINK, role.PowerRole_DUT);
            Assert.Equal(PD_PORT_Type.UFP, role.DataRole_DUT);
        }
    }
}
