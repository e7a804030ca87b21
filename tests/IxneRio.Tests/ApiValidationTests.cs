using System.Collections.Generic;
using System.Linq;
using AppFrameWork;
using Brivatra.APIValidation;
using SelvaDex;
using USB_PDModule;
using Xunit;

namespace IxneRio.Tests
{
    public class ApiValidationTests
    {
        static ApiValidationTests()
        {
            if (FWAppObj.FWHost == null)
                FWAppObj.FWHost = new Host("", false);
        }

        static PDMessage Msg(MsgType type, bool fromTester, double stopTime)
        {
            return new PDMessage { msgType = type, IsTesterMsg = fromTester, sopType = SOP_TYPE.SOP, dStopTime = stopTime, m_MsgCategory = MsgCatagory.MSG_PD };
        }

        /// <summary>Tester Get_Source_Cap, UUT GoodCRC, UUT Source_Cap after the given delay, tester GoodCRC.</summary>
        static TestResult Judge(APIValidationHelper helper, double replyAfterSec)
        {
            List<PDMessage> capture = new List<PDMessage>
            {
                Msg(MsgType.Get_Source_Cap, true, 0.100),
                Msg(MsgType.GoodCRC, false, 0.101),
                Msg(MsgType.SourceCap, false, 0.101 + replyAfterSec),
                Msg(MsgType.GoodCRC, true, 0.102 + replyAfterSec),
            };
            helper.ValidatePDMessageResponse(capture, MsgType.Get_Source_Cap, MsgType.SourceCap, true, testCaseName: "Get_Source_Cap");
            return ModuleHelper.ComplTestList.Last().SecTestList.Single().GetTestResult();
        }

        [Fact]
        public void ReplyWithinSenderResponseTimePassesAndLateReplyFails()
        {
            APIValidationHelper helper = new APIValidationHelper();
            Assert.Equal(TestResult.TR_PASS, Judge(helper, 0.010));
            Assert.Equal(TestResult.TR_FAIL, Judge(helper, 0.040));
            Assert.Equal(2, ModuleHelper.ComplTestList.Count);
        }

        [Fact]
        public void PassingSecondaryCheckMakesSecondaryResultPass()
        {
            TestCaseHelper.PDTestResult result = new TestCaseHelper.PDTestResult("Vbus recovery");
            result.AddSecTest(new TestCaseHelper.PDSecTest("Vbus Range check", "", TestResult.Pass), true);
            Assert.Equal(TestResult.Pass, result.SecTestResult);
        }
    }
}
