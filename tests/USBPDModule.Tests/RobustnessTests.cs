using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using AppFrameWork;
using NorveVo.AMS_validation;
using SelvaDex;
using TestCaseHelper;
using USB_PDModule;
using USB_PDModule.USBPD_Rev2;
using Xunit;

namespace USBPDModule.Tests
{
    /// <summary>
    /// Robustness (V-DPWR) scripts created as VDPWR_TestEngine creates them, and the Rev3 header check they
    /// and the PD3 families share, on plain messages.
    /// </summary>
    [Collection("Engine")]
    public class RobustnessTests
    {
        readonly PD_TesterCommCfg m_Comm = PD_TesterCommCfg.GetTesterCommCfgObject();

        public RobustnessTests(EngineFixture fixture) { }

        /// <summary>Rev3 header check: a data message with no data objects fails it, though roles, revision and Extended bit match.</summary>
        [Fact]
        public void Rev3HeaderWithWrongObjectCountIsNotValid()
        {
            var msg = new PDMessage
            {
                msgType = MsgType.Request, sopType = SOP_TYPE.SOP, Header = 2u << 6, iDataObjCnt = 0,
                msgPwrRole = Port_Power_Role.Sink, msgDataRole = PD_PORT_Type.UFP
            };
            var result = new PDTestResult("header", 1);
            bool valid = m_Comm.objHelper.Validate_MsgHeader(result, msg, Port_Power_Role.Sink, PD_PORT_Type.UFP);
            Assert.Equal(TestResult.Failed, result.TestResult);
            Assert.False(valid);
        }
    }
}
