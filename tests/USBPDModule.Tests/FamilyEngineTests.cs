using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using AppFrameWork;
using SelvaDex;
using TestCaseHelper;
using USB_PDModule;
using USB_PDModule.USBPD_Rev2;
using Xunit;

// The engine's start sets process-wide state (host, property bag, test lists): test classes run one after another.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace USBPDModule.Tests
{
    /// <summary>
    /// One check per test family, behind the family's licence check: a test case script created
    /// as its engine creates it (from the enum name, with details, comm config and family helper),
    /// or the family's rule that turns measurements or messages into the verdict.
    /// </summary>
    [Collection("Engine")]
    public class FamilyEngineTests
    {
        static readonly Assembly Module = typeof(USB_PD_Engine).Assembly;
        readonly PD_TesterCommCfg m_Comm = PD_TesterCommCfg.GetTesterCommCfgObject();

        public FamilyEngineTests(EngineFixture fixture) { }

        static object New(string typeName, params object[] args)
        {
            Type type = Module.GetTypes().First(t => t.Name.ToUpper() == typeName.ToUpper());
            return Activator.CreateInstance(type, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, args, null);
        }

        /// <summary>Creates the script of a test case as the family engine does and returns it with its details.</summary>
        TestCase Script(ComplianceTestEnum id, string helper, out TestCaseDetails details)
        {
            details = ModuleHelper.PDMerged_TestCaseDetails(id);
            return (TestCase)New(id.DeclaredName(), details, m_Comm, New(helper, m_Comm));
        }

        /// <summary>A message as the CC-line decoder leaves it: header and payload decoded.</summary>
        static PDMessage Msg(MsgType type, bool tester, uint header, params uint[] objects)
        {
            var msg = new PDMessage { msgType = type, sopType = SOP_TYPE.SOP, IsTesterMsg = tester, Header = header };
            msg.PdoByteList = objects.SelectMany(BitConverter.GetBytes).ToList();
            msg.PayloadList = objects.ToList();
            msg.PdoList = UsbPDHelper.GetPdoDataListRev3(UsbPDHelper.GetHeaderDetails(header, SOP_TYPE.SOP, type), SOP_TYPE.SOP, msg.PdoByteList, type, tester, msg);
            return msg;
        }

        /// <summary>SOP header: type, spec revision, source power role, object count.</summary>
        static uint Header(uint type, uint rev, bool source, int objects) =>
            type | (rev << 6) | (source ? 1u << 8 : 0) | ((uint)objects << 12);

        static T Call<T>(object target, string method, params object[] args) =>
            (T)target.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).Invoke(target, args);

        /// <summary>CB_TID_12: the two Source_Capabilities of the run must hold the same PDOs.</summary>
        [Fact]
        public void CbSourceCapsConsistencyFailsOnAChangedPdo()
        {
            const uint fixed5V3A = (1u << 26) | (100u << 10) | 300u, fixed9V3A = (180u << 10) | 300u, fixed9V2A = (180u << 10) | 200u;
            object helper = New("CBHelper", m_Comm);
            var verdicts = new List<TestResult>();
            foreach (uint second in new[] { fixed9V3A, fixed9V2A })
            {
                var result = new PDTestResult("Source power consistency", 1);
                Call<object>(helper, "Validate_Source_Caps", Msg(MsgType.SourceCap, false, Header(1, 2, true, 2), fixed5V3A, fixed9V3A),
                    Msg(MsgType.SourceCap, false, Header(1, 2, true, 2), fixed5V3A, second), result);
                verdicts.Add(result.TestResult);
            }
            Assert.Equal(new[] { TestResult.Passed, TestResult.Failed }, verdicts.ToArray());
        }

        /// <summary>CB_TID_10 loads the highest-voltage PDO: fixed 20 V, not a later PPS APDO of 16 V.</summary>
        [Fact]
        public void CbMaxVoltagePdoIsTheHighestNotTheLastRise()
        {
            object helper = New("CBHelper", m_Comm);
            var pdos = new[] { 5.0, 9, 15, 20, 11, 16 }.Select((v, i) => new PsTestSelection(i + 1) { Voltage = v, Current = 3 }).ToList();
            Assert.Equal(3, Call<int>(helper, "ReturnMaxVolt_PDO", pdos));
        }

        /// <summary>BC 1.2 initial power-up, validated as BC_1_2_TestEngine does: no VBUS assertion from the tester leaves step 1 incomplete, not failed.</summary>
        [Fact]
        public void Bc12PowerUpWithoutTesterAssertionIsIncomplete()
        {
            m_Comm.m_StrmSrv.GetAssertionMsgs.Clear();
            TestCaseDetails details;
            Script(ComplianceTestEnum.QC_BC_SNK_1_Initial_Power_up_Test, "BC_1_2_Helper", out details).Validate();
            Assert.Equal(TestResult.Incomplete, details.TestResultObject.TestList[0].TestResult);
        }

        /// <summary>BC 1.2 DCP detection without the tester's 200R event: the later steps are still reported, as failed.</summary>
        [Fact]
        public void Bc12DcpDetectionWithout200REventReportsTheLastStepFailed()
        {
            m_Comm.m_StrmSrv.GetAssertionMsgs.Clear();
            TestCaseDetails details;
            Script(ComplianceTestEnum.QC_BC_Snk_2_Dcp_Detection_Test, "BC_1_2_Helper", out details).Validate();
            PDTestResult step15 = details.TestResultObject.TestList.FirstOrDefault(t => t.TestName.StartsWith("Step 15"));
            Assert.NotNull(step15);
            Assert.Equal(TestResult.Failed, step15.TestResult);
        }

        /// <summary>Functional TD 4.7.6 on an empty capture for a PUT_C (no VIF, the EMCA plug cable on port 1): the steps are still reported.</summary>
        [Fact]
        public void FunctionalTrySnkToSnkasReportsItsStepsForAPutC()
        {
            TestCable cable = ModuleHelper.TestCable_P1;
            ModuleHelper.TestCable_P1 = TestCable.UpTo5A_Cable_With_BRIVATRA_EMCAPlug1;
            try
            {
                TestCaseDetails details;
                Script(ComplianceTestEnum.TD_4_7_6_Try_SNK_DRP_Connect_SNKAS_Test, "FunctionalHelper", out details).Validate();
                Assert.Contains(details.TestResultObject.TestList, t => t.TestName.Contains("FSM transition from disabled"));
            }
            finally { ModuleHelper.TestCable_P1 = cable; }
        }

        /// <summary>Functional TD 4.3.5 on a capture holding a Source_Capabilities but no PD contract: the VDM step is still reported.</summary>
        [Fact]
        public void FunctionalSinkToSnkasReportsTheVdmStepWithoutAContract()
        {
            m_Comm.m_StrmSrv.GetCCLineMsg.Add(Msg(MsgType.SourceCap, false, Header(1, 2, true, 1), (1u << 26) | (100u << 10) | 300u));
            try
            {
                TestCaseDetails details;
                Script(ComplianceTestEnum.TD_4_3_5_Sink_Connect_SNKAS_Test, "FunctionalHelper", out details).Validate();
                Assert.Contains(details.TestResultObject.TestList, t => t.TestName.Contains("VDM validation"));
            }
            finally { m_Comm.m_StrmSrv.GetCCLineMsg.Clear(); }
        }

        /// <summary>Validates a functional case on a capture of FSM transitions, offline (no ADC samples); returns its details.</summary>
        TestCaseDetails ValidateFunctional(ComplianceTestEnum id, params PDMessage[] capture)
        {
            NorveVo.PDmessageDecodeEngine decode = m_Comm.m_StrmSrv.ObjCClinestreamer_PortA.objpdDecode;
            var line = new NorveVo.PDmessageDecodeEngine(1);
            m_Comm.m_StrmSrv.ObjCClinestreamer_PortA.objpdDecode = line;
            m_Comm.m_StrmSrv.ConfigureMessageFilter(new List<MsgCatagory> { MsgCatagory.PDMessage });
            FWAppObj.FWHost.RTDataManager.IsOfflineVal = true;
            try
            {
                for (int i = 0; i < capture.Length; i++)
                {
                    capture[i].m_MsgCategory = MsgCatagory.PDMessage;
                    capture[i].ActualGlobalIndex = i;
                    capture[i].dStartTime = 1 + 0.05 * i;
                }
                line.m_TotalMessageList.AddRange(capture);
                TestCaseDetails details;
                Script(id, "FunctionalHelper", out details).Validate();
                return details;
            }
            finally
            {
                FWAppObj.FWHost.RTDataManager.IsOfflineVal = false;
                m_Comm.m_StrmSrv.ConfigureMessageFilter(null);
                m_Comm.m_StrmSrv.ObjCClinestreamer_PortA.objpdDecode = decode;
            }
        }

        static PDMessage Fsm(MsgType type, MsgTypeSec previous, MsgTypeSec present) =>
            new PDMessage { msgType = type, fsmState_Previous = previous, fsmState_Present = present };

        static string SecTestDesc(TestCaseDetails details, string step) =>
            details.TestResultObject.TestList.SelectMany(t => t.SecTestList).First(s => s.TestName.StartsWith(step)).TestDesc;

        /// <summary>Functional TD 4.5.5 with its step-1, step-3 and step-4 transitions captured: the PUT sources VBUS check reads VBUS.</summary>
        [Fact]
        public void FunctionalTrySrcVbusCheckReadsVbus()
        {
            TestCaseDetails details = ValidateFunctional(ComplianceTestEnum.TD_4_5_5_DRP_Connect_Try_SRC_DRP_Test, Fsm(MsgType.EOP, MsgTypeSec.CC1, MsgTypeSec.CC2),
                Fsm(MsgType.EOP, MsgTypeSec.CC2, MsgTypeSec.DATA_BIT_00), Fsm(MsgType.EOP, MsgTypeSec.DATA_BIT_00, MsgTypeSec.DATA_BIT_08));
            Assert.Contains(LSADC_Channel.VBUS.DeclaredName(), SecTestDesc(details, "Step - 2C"));
        }

        /// <summary>Functional TD 4.5.3 with its step-15 transition and the bus going off captured: the step-16 bus check reads VBUS.</summary>
        [Fact]
        public void FunctionalDrpToSourceBusOffCheckReadsVbus()
        {
            TestCaseDetails details = ValidateFunctional(ComplianceTestEnum.TD_4_5_3_DRP_Connect_Source_Test, Fsm(MsgType.EOP, MsgTypeSec.DATA_BIT_09, MsgTypeSec.CC1),
                Fsm(MsgType.OFF, MsgTypeSec.NOT_APPLICABLE, MsgTypeSec.NOT_APPLICABLE));
            Assert.Contains(LSADC_Channel.VBUS.DeclaredName(), SecTestDesc(details, "Step - 16B"));
        }

        /// <summary>IEC group result: the sub-test results folded into the group, a failing sub-test fails it.</summary>
        [Fact]
        public void IecGroupResultFollowsItsSubTests()
        {
            object helper = New("IEC_Helper", m_Comm, null);
            var verdicts = new List<TestResult>();
            foreach (TestResult sub in new[] { TestResult.PASS, TestResult.FAIL })
            {
                TestCaseDetails group = ModuleHelper.PDMerged_TestCaseDetails(ComplianceTestEnum.Message_Insertion);
                ModuleHelper.TestCaseList_IEC = new[] { TestResult.PASS, sub }.Select(r =>
                {
                    TestCaseDetails t = ModuleHelper.PDMerged_TestCaseDetails(ComplianceTestEnum.PD_ReceiverTestID72_VerifyTolerance_Zero_Crossings);
                    t.TestResultObject.UpdateTestResult(r);
                    return t;
                }).ToList();
                Call<object>(helper, "UpdateMainTestResult", group);
                verdicts.Add(group.TestResultObject.TestResult);
            }
            Assert.Equal(new[] { TestResult.PASS, TestResult.FAIL }, verdicts.ToArray());
        }

        /// <summary>QC legacy time check: an interval within the limit plus 10 % is only reported, a longer one fails.</summary>
        [Fact]
        public void QcLegacyTimeIntervalFailsPastTheToleratedLimit()
        {
            var factory = new QC_Legacy_Factory(USBPDDeviceType.DUT, m_Comm);
            var verdicts = new List<TestResult>();
            foreach (double stop in new[] { 1.105, 1.2 })
            {
                var result = new PDTestResult("tGlitch", 1);
                Call<bool>(factory, "ValidateTimeInterval", result, 0.1, 1.0, stop, true);
                verdicts.Add(result.TestResult);
            }
            Assert.Equal(new[] { TestResult.Info, TestResult.Fail }, verdicts.ToArray());
        }

        /// <summary>QC 4.0 IOP PPS monotonicity: a higher request must read higher.</summary>
        [Fact]
        public void Qc4MonotonicityFailsWhenVbusDoesNotRise()
        {
            object helper = New("QC4_IOP_Helper", m_Comm);
            var verdicts = new List<TestResult>();
            foreach (double read in new[] { 9.1, 8.95 })
            {
                var result = new PDTestResult("PPS step", 1);
                Call<object>(helper, "MonotonictyCheck", 9.1, read, 9.0, 9.1, 9.0, result);
                verdicts.Add(result.TestResult);
            }
            Assert.Equal(new[] { TestResult.Pass, TestResult.Fail }, verdicts.ToArray());
        }

        /// <summary>QC 4.0 IOP VDM temperature without load, chamber at 25: a spread of 10 between the lowest and highest reading fails.</summary>
        [Fact]
        public void Qc4TemperatureSpreadWithoutLoadFailsPastThreeDegrees()
        {
            object helper = New("QC4_IOP_Helper", m_Comm);
            PropertyBag bag = FWAppObj.FWHost.PropertyBag;
            object chamber = bag.GetPropertyValue(PropertyItem.PID_QC3_0_Chmb_Temp);
            bag.UpdateProperty(PropertyItem.PID_QC3_0_Chmb_Temp, "25");
            try
            {
                var verdicts = new List<TestResult>();
                foreach (double max in new[] { 26.0, 35.0 })
                {
                    var result = new PDTestResult("Without load", 1);
                    Call<PDTestResult>(helper, "ValidateVDM_TempWithOutLoad", 25.0, max, 26.0, result, true);
                    verdicts.Add(result.TestResult);
                }
                Assert.Equal(new[] { TestResult.Pass, TestResult.Fail }, verdicts.ToArray());
            }
            finally { bag.UpdateProperty(PropertyItem.PID_QC3_0_Chmb_Temp, chamber); }
        }

        /// <summary>QC3+ measured value check: in range passes, out of range is incomplete when asked so.</summary>
        [Fact]
        public void Qc3PlusValueOutOfRangeIsNotPassed()
        {
            object helper = New("Qc3Plus_Helper", m_Comm);
            var verdicts = new List<TestResult>();
            foreach (double volt in new[] { 3.62, 3.9 })
            {
                var result = new PDTestResult("VBUS", 1);
                Assert.True(Call<bool>(helper, "ValidateValues", result, 3.5, 3.7, volt, "V", true));
                verdicts.Add(result.TestResult);
            }
            Assert.Equal(new[] { TestResult.Pass, TestResult.incomplete }, verdicts.ToArray());
        }

        /// <summary>DP 10.2.1 on DisplayportTestEngine, as DPAltModeFactory runs it: an Enter Mode ACK starting over 25 ms after the request fails.</summary>
        [Fact]
        public void DpEnterModeAckLaterThan25MsFails()
        {
            object engine = New("DisplayportTestEngine");
            PDMessage Vdm(bool tester, VDM_CMD_Type type, uint vdmHeader, double start)
            {
                PDMessage msg = Msg(MsgType.VDM, tester, Header(15, 2, tester, 1), vdmHeader);
                msg.vdmCmd = VDM_CMD.Enter_Mode;
                msg.vdmCmdType = type;
                msg.dStartTime = start;
                msg.dStopTime = start + 0.001;
                return msg;
            }
            PDMessage GoodCrc(bool tester, double start) =>
                new PDMessage { msgType = MsgType.GoodCRC, sopType = SOP_TYPE.SOP, IsTesterMsg = tester, dStartTime = start, dStopTime = start + 0.0001 };
            var verdicts = new List<TestResult>();
            foreach (double ackStart in new[] { 0.011, 0.040 })
            {
                // DP SVID, object position 1, Enter Mode: request then ACK
                var msgs = new List<PDMessage> { Vdm(true, VDM_CMD_Type.REQ, 0xFF018104, 0.0), GoodCrc(false, 0.0011),
                    Vdm(false, VDM_CMD_Type.ACK, 0xFF018144, ackStart), GoodCrc(true, ackStart + 0.0011) };
                var result = new PDTestResult("Enter Mode ACK", 1);
                Call<object>(engine, "TC_10_2_1_Enter_Modes_ACK_Response", result, msgs);
                verdicts.Add(result.TestResult);
            }
            Assert.Equal(new[] { TestResult.Pass, TestResult.Fail }, verdicts.ToArray());
        }

        /// <summary>PD2 Get_Source_Cap reaction: after a retried Get_Source_Cap the DUT's Hard Reset 30 ms after its GoodCRC is still judged.</summary>
        [Fact]
        public void Pd2GetSourceCapRetryIsStillJudged()
        {
            var factory = new PD2_CTS_Factory_C2(m_Comm);
            var msgs = new List<PDMessage>
            {
                Msg(MsgType.Get_Source_Cap, true, Header(7, 1, false, 0)),
                Msg(MsgType.Get_Source_Cap, true, Header(7, 1, false, 0)),
                Msg(MsgType.GoodCRC, false, Header(1, 1, true, 0)),
                Msg(MsgType.Source_Cap, false, Header(1, 1, true, 1), (1u << 26) | (100u << 10) | 300u),
                Msg(MsgType.GoodCRC, true, Header(1, 1, false, 0)),
                new PDMessage { msgType = MsgType.Hard_Reset, sopType = SOP_TYPE.SOP, IsTesterMsg = false }
            };
            msgs[2].dStopTime = 0.010;
            msgs[5].dStartTime = 0.040;
            var result = new PDTestResult("Get_Source_Cap reaction", 1);
            factory.ValidateGetSrcCaps_ProtGscRec(result, msgs);
            Assert.Equal(TestResult.Pass, result.TestResult);
        }

        /// <summary>PD response time on the comm config's Rev3Helper: a DUT Accept captured before the tester's Request is not its reply, so the Accept 30 ms after the Request fails the 15 ms limit.</summary>
        [Fact]
        public void ResponseTimeIsNotTakenFromAReplyCapturedBeforeTheRequest()
        {
            PDMessage At(MsgType type, bool tester, double startUs, double stopUs) => new PDMessage
            {
                msgType = type, sopType = SOP_TYPE.SOP, IsTesterMsg = tester, dSampleInt = 1e-6,
                dStartIndex = startUs, dStopIndex = stopUs, dStartTime = startUs * 1e-6, dStopTime = stopUs * 1e-6
            };
            var msgs = new List<PDMessage>
            {
                At(MsgType.Accept, false, 0, 500), At(MsgType.GoodCRC, true, 600, 700),
                At(MsgType.Request, true, 10000, 11000), At(MsgType.GoodCRC, false, 11100, 11200),
                At(MsgType.Accept, false, 41000, 41500), At(MsgType.GoodCRC, true, 41600, 41700)
            };
            var result = new PDTestResult("Request to Accept", 1);
            m_Comm.objHelper.ValidateResponseTime_Msgpck(result, msgs, new ValidateMsgSeq(MsgType.Request, true), new ValidateMsgSeq(MsgType.Accept, false), 15, -1);
            Assert.Equal(TestResult.Fail, result.TestResult);
        }

        /// <summary>PD3 SNK3 E1 request fields: a request for 1.5 A of its 3 A maximum operating current is no protocol error, a request above it is.</summary>
        [Fact]
        public void Pd3SinkRequestBelowItsMaxOperatingCurrentIsNoError()
        {
            PDMessage WithFields(PDMessage msg, params PDOElement[] fields)
            {
                var pdo = new PDOData();
                pdo.ElementList.AddRange(fields);
                msg.PdoList = new List<PDOData> { pdo };
                return msg;
            }
            var errors = new List<bool>();
            foreach (uint operating in new uint[] { 150, 350 })
            {
                var msgs = new List<PDMessage>
                {
                    WithFields(Msg(MsgType.SourceCap, true, Header(1, 2, true, 1), (1u << 26) | (100u << 10) | 300u),
                        new PDOElement(PDOEnum.Fixed_Operating_Curr, 300)),
                    Msg(MsgType.GoodCRC, false, Header(1, 2, false, 0)),
                    WithFields(Msg(MsgType.Request, false, Header(2, 2, false, 1), (1u << 28) | (operating << 10) | 300u),
                        new PDOElement(PDOEnum.Obj_Pos, 1), new PDOElement(PDOEnum.Fixed_Max_Operating_Curr, 300),
                        new PDOElement(PDOEnum.Fixed_Operating_Curr, operating), new PDOElement(PDOEnum.Fixed_Cap_MisMatch, 0),
                        new PDOElement(PDOEnum.Fixed_USB_Comm_Cap, 1)),
                    Msg(MsgType.GoodCRC, true, Header(1, 2, true, 0)),
                };
                var result = new PDTestResult("Request fields", 1);
                new SinkTestsRev3().SNK3_E1_Request_Fields_Checks(result, msgs);
                errors.Add(result.TestList.Any(t => t.TestName.Contains("higher Current than Max operating current")));
            }
            Assert.Equal(new[] { false, true }, errors.ToArray());
        }

        /// <summary>PD3 PROT SNK3.1: the DUT's Source_Capabilities_Extended answer to Get_Source_Cap_Extended passes; an Accept fails.</summary>
        [Fact]
        public void Pd3GetSourceCapExtendedPassesOnSourceCapExtendedNotAccept()
        {
            const string name = "TEST_PD_PROT_SNK3_1_Get_Source_Cap_Extended";
            var details = new TestCaseDetails(ComplianceTestEnum.TEST_PD_PROT_SNK3_1_Get_Source_Cap_Extended, name, TestGroup.NONE, new SupportedDevice(), name);
            USBPDConfigHelper config = USBPDConfigHelper.GetPDConfigHelper;
            object script = New(name, details, config, new PDValidationHelper(config));
            var verdicts = new List<TestResult>();
            foreach (MsgType reply in new[] { MsgType.SourceCapExtended, MsgType.Accept })
            {
                var msgs = new[] { Msg(MsgType.GetSourceCapExtended, true, Header(0x11, 2, false, 0)), Msg(MsgType.GoodCRC, false, Header(1, 2, true, 0)),
                    new PDMessage { msgType = reply, sopType = SOP_TYPE.SOP }, Msg(MsgType.GoodCRC, true, Header(1, 2, false, 0)) }.ToList();
                for (int i = 0; i < msgs.Count; i++)
                    msgs[i].ActualGlobalIndex = i;
                verdicts.Add(Call<PDTestResult>(script, "validate_getSrcCapExtended", msgs, 0, 0).TestResult);
            }
            Assert.Equal(new[] { TestResult.Passed, TestResult.Failed }, verdicts.ToArray());
        }

        /// <summary>VDM CBL 1 VPD VDO: Max VBUS Voltage is compared with the VIF's VPD Max VBUS Voltage (20 V here), so 20 V passes and 50 V fails.</summary>
        [Fact]
        public void VpdMaxVbusVoltageIsCheckedAgainstItsVifField()
        {
            // its constructor lengthens the shared packet wait; the field checks read none of its state
            object script = System.Runtime.Serialization.FormatterServices.GetUninitializedObject(Module.GetTypes().First(t => t.Name == "TEST_PD_VDM_CBL_1_Discovery_Process_and_Enter_Mode"));
            VIFInfoModelNew vif = ModuleHelper.GetVIFNewModel_P1;
            var verdicts = new List<TestResult>();
            try
            {
                var component = new VIFComponentModel();
                component.AddStaticPortElements(new VIFElementType { Enum = USB_PD_Module_C2_Enums.VPD_Max_VBUS_Voltage, SpecValue = "0", DecodedValue = "0" });
                ModuleHelper.GetVIFNewModel_P1 = new VIFInfoModelNew();
                ModuleHelper.GetVIFNewModel_P1.VifComponents.Add(component);
                foreach (uint maxVbus in new uint[] { 0, 3 })
                {
                    var vdo = new PDOData();
                    vdo.ElementList.Add(new PDOElement(PDOEnum.VPD_Max_VBUS_Voltage, maxVbus));
                    var result = new PDTestResult("VPD VDO", 1);
                    Call<object>(script, "ValidateVPD_Max_VBUS_Voltage", vdo, result);
                    verdicts.Add(result.TestResult);
                }
            }
            finally { ModuleHelper.GetVIFNewModel_P1 = vif; }
            Assert.Equal(new[] { TestResult.NotDecided, TestResult.Fail }, verdicts.ToArray());
        }

        /// <summary>PD3 PROT SRC3.11: an evaluated sequence the DUT left incomplete fails the GoodCRC revision check instead of leaving it undecided.</summary>
        [Fact]
        public void Pd3GoodCrcRevisionCheckOnAnIncompleteSequenceFails()
        {
            const string name = "TEST_PD_PROT_SRC3_11_GoodCRC_Specification_Revision_Compatibility";
            var details = new TestCaseDetails(ComplianceTestEnum.TEST_PD_PROT_SRC3_11_GoodCRC_Specification_Revision_Compatibility, name, TestGroup.NONE, new SupportedDevice(), name);
            USBPDConfigHelper config = USBPDConfigHelper.GetPDConfigHelper;
            object script = New(name, details, config, new PDValidationHelper(config));
            var ams = new NorveVo.AMS_validation.AtomicMessageSequence(0, 1) { m_AMSName = NorveVo.AMS_validation.AMSName.EvaluateMessage };
            ams.UpdateAMSStatus(NorveVo.AMS_validation.AMSStatus.INCOMPLETE_DUT_TIMEOUT);
            var result = new PDTestResult("GoodCRC Specification Revision", 1);
            Call<object>(script, "ValidateGoodCRC", ams, result, new List<PDMessage>());
            Assert.Equal(TestResult.FAIL, result.TestResult);
        }

        /// <summary>Robustness TC 10 SoC rule, on the script created as VDPWR_TestEngine does: no SoC limit is an error.</summary>
        [Fact]
        public void RobustnessSocWithoutLimitIsAnError()
        {
            const string name = "TC_10_Battery_Charge_and_Discharge_Test_Exit_Criteria_Validation";
            var details = new TestCaseDetails(ComplianceTestEnum.OTHERS, name, TestGroup.NONE, new SupportedDevice(), name);
            USBPDConfigHelper config = USBPDConfigHelper.GetPDConfigHelper;
            object script = New(name, details, config, new PDValidationHelper(config));
            var msgs = new List<PDMessage> { Msg(MsgType.Get_Battery_Status, true, Header(3, 2, true, 0)) };
            PDTestResult status = new PDTestResult("status", 1), soc = new PDTestResult("soc", 2), done = new PDTestResult("done", 3);
            Call<object>(script, "ValidateSoc", new CurrentIterationDetails(msgs, 0, 1, null, 0, 0), status, soc, done, null, true);
            Assert.Equal(TestResult.Error, soc.TestResult);
        }

        /// <summary>Robustness TC 4 on a normal run: the tester's Get_Source_Cap sequence answered by the UUT, then the UUT's Hard Reset, is found and passes.</summary>
        [Fact]
        public void RobustnessNoRequestFindsTheTestersGetSourceCapSequence()
        {
            const string name = "TC_4_Verifying_response_of_No_request_and_Stability_check";
            var details = new TestCaseDetails(ComplianceTestEnum.OTHERS, name, TestGroup.NONE, new SupportedDevice(), name);
            USBPDConfigHelper config = USBPDConfigHelper.GetPDConfigHelper;
            object script = New(name, details, config, new PDValidationHelper(config));
            NorveVo.PDmessageDecodeEngine decode = config.StrmServ.ObjCClinestreamer_PortA.objpdDecode;
            try
            {
                var line = new NorveVo.PDmessageDecodeEngine(1);
                config.StrmServ.ObjCClinestreamer_PortA.objpdDecode = line;
                // check assertion 1, Get_Source_Cap / GoodCRC / Source_Capabilities / GoodCRC, then Hard Reset and the new capabilities
                var msgs = line.m_TotalMessageList;
                msgs.Add(new PDMessage { msgType = MsgType.MsgType_GroupCmd, msgTypeSec = MsgTypeSec.CHECK_ASSERTION, msgID = 1 });
                msgs.Add(Msg(MsgType.Get_Source_Cap, true, Header(7, 2, false, 0)));
                msgs.Add(Msg(MsgType.GoodCRC, false, Header(1, 2, true, 0)));
                msgs.Add(Msg(MsgType.SourceCap, false, Header(1, 2, true, 1), (1u << 26) | (100u << 10) | 300u));
                msgs.Add(Msg(MsgType.GoodCRC, true, Header(1, 2, false, 0)));
                msgs.Add(new PDMessage { msgType = MsgType.Hard_Reset, sopType = SOP_TYPE.SOP, IsTesterMsg = false });
                msgs.Add(Msg(MsgType.SourceCap, false, Header(1, 2, true, 1), (1u << 26) | (100u << 10) | 300u));
                msgs.Add(Msg(MsgType.GoodCRC, true, Header(1, 2, false, 0)));
                for (int i = 0; i < msgs.Count; i++)
                {
                    msgs[i].ActualGlobalIndex = i;
                    if (i > 0) msgs[i].m_MsgCategory = MsgCatagory.CONTROLLER;
                }
                var getSrcCap = new NorveVo.AMS_validation.AtomicMessageSequence(1, 4) { m_AMSName = NorveVo.AMS_validation.AMSName.PORTA_TX_GET_SRCCAP };
                foreach (int i in new[] { 1, 3 })
                {
                    var element = new NorveVo.AMS_validation.AMSElement(msgs[i].msgType, msgs[i].IsTesterMsg);
                    element.UpdatePDMessageIndex(i);
                    getSrcCap.ExpAMS.AddElement(element);
                }
                var hardReset = new NorveVo.AMS_validation.AtomicMessageSequence(5, 7) { m_AMSName = NorveVo.AMS_validation.AMSName.Native_HardReset };
                line.m_AMSSeqLst.AddRange(new[] { getSrcCap, hardReset });

                PDTestResult iteration = new PDTestResult("iteration", 1), assertion1 = new PDTestResult("Get_Source_Cap", 2);
                var reply = Call<PDMessage>(script, "ValidateGetSrcCapMessage", iteration, assertion1,
                    new CurrentIterationDetails(msgs, 0, msgs.Count - 1, line.m_AMSSeqLst, 0, 1));
                Assert.Same(msgs[3], reply);
                Assert.Equal(TestResult.Pass, assertion1.TestResult);
            }
            finally { config.StrmServ.ObjCClinestreamer_PortA.objpdDecode = decode; }
        }

        /// <summary>SPT 5 over-current drop timing: ADC ticks that cannot be read fail vSafe5V and vSafe0V instead of leaving them passed.</summary>
        [Fact]
        public void SptOverCurrentDropTimingThatCannotBeReadIsNotPassed()
        {
            var details = new TestCaseDetails(ComplianceTestEnum.OTHERS, "SPT 5", TestGroup.NONE, new SupportedDevice(), "SPT 5");
            object test = New("SPT_5_Over_Current_Test_Bck", details, m_Comm);
            PDTestResult vSafe5V = new PDTestResult("vSafe5V Test", 0), vSafe0V = new PDTestResult("vSafe0V Test", 0);
            // as Configure sets them before the sweep
            vSafe5V.UpdateTestResult(TestResult.Passed);
            vSafe0V.UpdateTestResult(TestResult.Passed);
            var data = FWAppObj.FWHost.RTDataManager;
            FWAppObj.FWHost.RTDataManager = null;   // no ADC data to read
            try { Call<object>(test, "ValidateVbusDropTiming_Check", vSafe5V, vSafe0V, 12.4); }
            finally { FWAppObj.FWHost.RTDataManager = data; }
            Assert.Equal(new[] { TestResult.Failed, TestResult.Failed }, new[] { vSafe5V.TestResult, vSafe0V.TestResult });
        }

        /// <summary>Deterministic PHY BIST test data: two of three requested packets sent, both acknowledged, is incomplete, not a DUT failure.</summary>
        [Fact]
        public void DeterministicBistDataShortOfPacketsIsIncomplete()
        {
            var engine = new DeterministicTestEngine(USBPDDeviceType.DRP, m_Comm);
            List<PDMessage> line = m_Comm.m_StrmSrv.GetCCLineMsg;
            line.Clear();
            for (int i = 0; i < 2; i++)
            {
                line.Add(new PDMessage { msgType = MsgType.BIST, sopType = SOP_TYPE.SOP, IsTesterMsg = true });
                line.Add(new PDMessage { msgType = MsgType.GoodCRC, sopType = SOP_TYPE.SOP, IsTesterMsg = false, m_MsgCategory = MsgCatagory.Control });
            }
            var result = new PDTestResult("BIST test data", 1);
            engine.Validate_BIST_Test_Data(0, 3, result, SOP_TYPE.SOP);
            Assert.Equal(TestResult.TestIncomplete, result.TestResult);
        }

        /// <summary>Deterministic PHY E14: the sixty SOP'' messages sent after the acknowledged lead-in are counted, so all sixty pass.</summary>
        [Fact]
        public void DeterministicInvalidSopPPFramingCountsTheSentMessages()
        {
            var engine = new DeterministicTestEngine(USBPDDeviceType.DRP, m_Comm);
            List<PDMessage> line = m_Comm.m_StrmSrv.GetCCLineMsg;
            line.Clear();
            line.Add(new PDMessage { msgType = MsgType.DataSoftReset, sopType = SOP_TYPE.SOP, IsTesterMsg = true });
            line.Add(new PDMessage { msgType = MsgType.GoodCRC, sopType = SOP_TYPE.SOP, IsTesterMsg = false });
            for (int i = 0; i < 60; i++)
                line.Add(new PDMessage { msgType = MsgType.DataSoftReset, sopType = SOP_TYPE.SOP_PP, IsTesterMsg = true });
            var result = new PDTestResult("Invalid SOP'' framing", 1);
            engine.Validate_TD_PD_PHY_E14_Invalid_SOP_PP_Framing(result, 0, SOP_TYPE.SOP);
            Assert.Equal(TestResult.Pass, result.TestResult);
        }

        /// <summary>Deterministic PHY E9 and E10: the tester's BIST packets, each acknowledged by the DUT's GoodCRC, pass both framing checks.</summary>
        [Fact]
        public void DeterministicSopFramingFindsTheGoodCrcOfTheTestersBist()
        {
            var engine = new DeterministicTestEngine(USBPDDeviceType.DRP, m_Comm);
            List<PDMessage> line = m_Comm.m_StrmSrv.GetCCLineMsg;
            line.Clear();
            for (int i = 0; i < 11; i++)
            {
                line.Add(new PDMessage { msgType = MsgType.BIST, sopType = SOP_TYPE.SOP, IsTesterMsg = true });
                line.Add(new PDMessage { msgType = MsgType.GoodCRC, sopType = SOP_TYPE.SOP, IsTesterMsg = false });
            }
            for (int i = 0; i < 60; i++)
                line.Add(new PDMessage { msgType = MsgType.BIST_Test_Data, sopType = SOP_TYPE.SOP, IsTesterMsg = true });
            PDTestResult valid = new PDTestResult("Valid SOP framing", 1), invalid = new PDTestResult("Invalid SOP framing", 2);
            engine.Validate_TD_PD_PHY_E9_Valid_SOP_Framing(valid, SOP_TYPE.SOP, 0);
            engine.Validate_TD_PD_PHY_E10_Invalid_SOP_Framing(invalid, SOP_TYPE.SOP, 0);
            Assert.Equal(new[] { TestResult.Passed, TestResult.Passed }, new[] { valid.TestResult, invalid.TestResult });
        }

        /// <summary>Deterministic sink run: each selected sink test the engine runs (here E1 and E3) is counted, so the run takes place.</summary>
        [Fact]
        public void DeterministicSinkCountHoldsTheSelectedSinkTests()
        {
            var engine = new DeterministicTestEngine(USBPDDeviceType.DRP, m_Comm);
            List<TestCaseDetails> list = ModuleHelper.TestCaseList;
            ModuleHelper.TestCaseList = new[] { ComplianceTestEnum.TD_PD_SNK_E1_SinkWaitCapTimer_Deadline, ComplianceTestEnum.TD_PD_SNK_E3_Request_Sent_Timely }
                .Select(id => new TestCaseDetails(id, id.DeclaredName(), TestGroup.NONE, new SupportedDevice(), "1") { IsSelected = true }).ToList();
            try
            {
                List<ConfigTestSelection> counted;
                engine.Get_Deterministic_SinkTestcasesCount(out counted);
                Assert.Equal(new[] { ComplianceTestEnum.TD_PD_SNK_E1_SinkWaitCapTimer_Deadline, ComplianceTestEnum.TD_PD_SNK_E3_Request_Sent_Timely }, counted.Select(c => c.Comp_Pdtestslc).ToArray());
            }
            finally { ModuleHelper.TestCaseList = list; }
        }

        /// <summary>Deterministic VDMD E4: a tester Discover Identity the DUT never acknowledges with GoodCRC fails.</summary>
        [Fact]
        public void DeterministicVdmApplicabilityWithoutGoodCrcFails()
        {
            var engine = new DeterministicTestEngine(USBPDDeviceType.DRP, m_Comm);
            List<PDMessage> line = m_Comm.m_StrmSrv.GetCCLineMsg;
            line.Clear();
            line.Add(new PDMessage { msgType = MsgType.DISCOVER_IDENTITY, sopType = SOP_TYPE.SOP, IsTesterMsg = true, vdmCmd = VDM_CMD.DISCOVER_IDENTITY, vdmCmdType = VDM_CMD_Type.InitiatorCmd });
            var result = new PDTestResult(VDM_CMD.DISCOVER_IDENTITY.DeclaredName(), 0);
            engine.Validate_TD_PD_VDMD_E4_Applicability(result, VDM_CMD_Type.InitiatorCmd, VDM_CMD.DISCOVER_IDENTITY);
            Assert.Equal(TestResult.FAIL, result.TestResult);
        }

        /// <summary>The deterministic detach message carries the detach command, not the command the tester built before.</summary>
        [Fact]
        public void DeterministicDetachMessageCarriesTheDetachCommand()
        {
            var engine = new DeterministicTestEngine(USBPDDeviceType.DRP, m_Comm);
            BeltaRex.PD_Controller tester = m_Comm.objTester;
            tester.IsTesterCommEn = false;
            tester.SetControllerConfiguration(ControllerConfigEnum.Detach);
            byte[] detach = tester.m_databuffer_PDC;
            tester.SetControllerConfiguration(ControllerConfigEnum.PC_BLOCK_MODE);
            tester.IsTesterCommEn = true;

            var message = Call<BeltaRex.FwMsgCfg>(engine, "ConfigureDetach");
            Assert.Equal(detach, message.MsgHdrPld.ToArray());
        }

        /// <summary>A capture ending on a tester Get_Status still gets the updates after the message scan.</summary>
        [Fact]
        public void DeviceCapsAreCompletedWhenTheCaptureEndsOnATesterGetStatus()
        {
            ModuleHelper.DUTType = USBPDDeviceType.Unknown;
            var caps = new UpdateDeviceCapabilities(1);

            caps.UpdateFWMsgIntoGetproductCapsObject(m_Comm, new List<PDMessage> { Msg(MsgType.Get_Status, true, Header(0x12, 2, false, 0)) }, SOP_TYPE.SOP);

            Assert.Contains(caps.VifModelNew.VifComponents[0].StaticPortElements, e => e.Enum == USB_PD_Module_C2_Enums.Attempts_Discov_SOP);
        }
    }
}
