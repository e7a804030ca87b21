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

        /// <summary>TC 10 in charging mode: tester Source_Capabilities without the 20 V / 5 A PDO, then Request, Accept, PS_RDY: the contract assertion is an Error.</summary>
        [Fact]
        public void BatteryChargeContractWithoutSprPdoIsAnError()
        {
            const string name = "TC_10_Battery_Charge_and_Discharge_Test_Exit_Criteria_Validation";
            var details = new TestCaseDetails(ComplianceTestEnum.OTHERS, name, TestGroup.NONE, new SupportedDevice(), name);
            USBPDConfigHelper config = USBPDConfigHelper.GetPDConfigHelper;
            Type type = typeof(USB_PD_Engine).Assembly.GetTypes().First(t => t.Name == name);
            object script = Activator.CreateInstance(type, details, config, new PDValidationHelper(config));
            NorveVo.PDmessageDecodeEngine decode = config.StrmServ.ObjCClinestreamer_PortA.objpdDecode;
            try
            {
                var line = new NorveVo.PDmessageDecodeEngine(1);
                config.StrmServ.ObjCClinestreamer_PortA.objpdDecode = line;
                var msgs = new List<PDMessage>
                {
                    new PDMessage { msgType = MsgType.Source_Capabilities, IsTesterMsg = true,
                        PdoList = new List<PDOData> { new PDOData() } },
                    new PDMessage { msgType = MsgType.Request },
                    new PDMessage { msgType = MsgType.Accept, IsTesterMsg = true },
                    new PDMessage { msgType = MsgType.PS_RDY, IsTesterMsg = true }
                };
                var powerUp = new AtomicMessageSequence(0, 3) { m_AMSName = AMSName.InitialPowerUpSourceToSink };
                for (int i = 0; i < msgs.Count; i++)
                {
                    msgs[i].sopType = SOP_TYPE.SOP;
                    msgs[i].ActualGlobalIndex = i;
                    var element = new AMSElement(msgs[i].msgType, msgs[i].IsTesterMsg);
                    element.UpdateFirstPDMessageIndex(i);
                    powerUp.ExpAMS.AddElement(element);
                }
                powerUp.UpdateAMSInitiator(true);
                powerUp.UpdateAMSStatus(AMSStatus.SUCCESS1);
                powerUp.UpdateSOPType(SOP_TYPE.SOP);
                line.m_AMSSeqLst.Add(powerUp);

                // as Validate sets it up before the contract check
                var contract = new PDTestResult("PD Contract Establishment Verification", "TC_10#1");
                contract.UpdateTestResult(TestResult.Pass);
                type.GetField("valAssertion1", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(script, contract);
                var args = new object[] { new CurrentIterationDetails(msgs, 0, 3, line.m_AMSSeqLst, 0, 0), contract,
                    new PDTestResult("current", 2), new PDTestResult("stable", 3), true, null, null };
                type.GetMethod("ValidatePDContract", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(script, args);
                Assert.Same(msgs[1], args[5]);
                Assert.Equal(TestResult.Error, contract.TestResult);
            }
            finally { config.StrmServ.ObjCClinestreamer_PortA.objpdDecode = decode; }
        }
    }
}
