using System;
using System.Collections.Generic;
using System.Linq;
using AppFrameWork;
using NorveVo;
using AMS_validation = NorveVo.AMS_validation;
using SelvaDex;
using TestCaseHelper;
using USB_PDModule;
using USB_PDModule.USBPD_Rev2;
using Xunit;

// The engine, its checks and the module helper are shared by the whole program: the tests take turns.

namespace USBPDModule.Tests
{
    /// <summary>
    /// The USB-PD Rev 2/3 family (USB_2_0_Engine) validating a capture offline, as the program's offline
    /// validation runs it after the licence check: PD messages are decoded from CC-line records into the
    /// port A streamer, then one protocol test and the common checks run over them.
    /// </summary>
    [Collection("Engine")]
    public class Rev2FamilyTests
    {
        // The program's start (host, settings, module helper) is the one engine all test classes share:
        // a second engine would start a second host writing the same debug log.
        public Rev2FamilyTests(EngineFixture fixture) { }

        static readonly object s_Lock = new object();

        #region CC-line records (BMC half-bits of one SOP packet, then the codeword; bytes bit-reversed)
        static readonly uint[] Sym = { 0x1E, 0x09, 0x14, 0x15, 0x0A, 0x0B, 0x0E, 0x0F, 0x12, 0x13, 0x16, 0x17, 0x1A, 0x1B, 0x1C, 0x1D };

        static void Add(List<int> bits, uint sym) { for (int i = 0; i < 5; i++) bits.Add((int)(sym >> i) & 1); }

        static byte Rev(byte b) { byte r = 0; for (int i = 0; i < 8; i++) r |= (byte)(((b >> i) & 1) << (7 - i)); return r; }

        /// <summary>Tester is the source (spec revision 3.0); type, message ID and data objects as given.</summary>
        static PDMessageStSpCwInd Record(bool tester, byte time, uint type, uint id, params uint[] data) =>
            Record(new uint[] { 0x18, 0x18, 0x18, 0x11 }, tester, time, type, id, data);

        /// <summary>As above, on the ordered set given (K-codes; SOP' is 0x18, 0x18, 0x06, 0x06).</summary>
        static PDMessageStSpCwInd Record(uint[] orderedSet, bool tester, byte time, uint type, uint id, params uint[] data)
        {
            uint header = type | (tester ? 0x120u : 0) | (2u << 6) | (id << 9) | ((uint)data.Length << 12);
            List<int> bits = Enumerable.Range(0, 64).Select(i => i % 2).ToList();
            foreach (uint k in orderedSet) Add(bits, k);
            List<byte> bytes = new List<byte> { (byte)header, (byte)(header >> 8) };
            foreach (uint d in data) bytes.AddRange(BitConverter.GetBytes(d));
            uint crc = 0xFFFFFFFF;
            foreach (byte b in bytes) { crc ^= b; for (int i = 0; i < 8; i++) crc = (crc & 1) != 0 ? (crc >> 1) ^ 0xEDB88320 : crc >> 1; }
            foreach (byte b in bytes.Concat(BitConverter.GetBytes(~crc))) { Add(bits, Sym[b & 0xF]); Add(bits, Sym[b >> 4]); }
            Add(bits, 0x0D);
            List<int> half = new List<int> { 0 };
            int level = 0;
            foreach (int b in bits) { level ^= 1; half.Add(level); level ^= b; half.Add(level); }
            while (half.Count % 8 != 0 || half.Count < bits.Count * 2 + 16) half.Add(0);
            List<byte> view = new List<byte>();
            for (int i = 0; i < half.Count; i += 8) view.Add((byte)half.Skip(i).Take(8).Aggregate(0, (a, h) => (a << 1) | h));
            PDMessageStSpCwInd record = new PDMessageStSpCwInd(view.Count);
            byte[] tail = new byte[31];
            tail[0] = (byte)((tester ? 1 : 0) << 1);
            tail[1] = tail[2] = 0xFF;
            tail[9] = tail[10] = tail[17] = tail[18] = Rev(time);
            record.Rawdatalst.AddRange(view.Concat(tail).Select(Rev));
            return record;
        }
        #endregion

        /// <summary>Runs one Rev2 test case offline over the given records and returns its details.</summary>
        static TestCaseDetails RunOffline(ComplianceTestEnum test, params PDMessageStSpCwInd[] records)
        {
            lock (s_Lock)
            {
                Type engineType = typeof(USB_PD_Engine).Assembly.GetType("USB_PDModule.USBPD_Rev2.USB_2_0_Engine");
                object engine = Activator.CreateInstance(engineType);
                object val = engineType.GetField("m_objValidationhelper").GetValue(engine);
                ModuleHelper.TestCaseList.Clear();
                object checks = engineType.GetField("ObjCCEngine").GetValue(null);
                checks.GetType().GetMethod("InstantiateAllChecks").Invoke(checks, null);
                foreach (string parse in new[] { "PDMBUJsonParser", "PDMBUJsonParserNew", "PDMBUJsonParserNew_AllTestCase" })
                    val.GetType().GetMethod(parse, Type.EmptyTypes).Invoke(val, null);
                PDmessageDecodeEngine decode = new PDmessageDecodeEngine(1);
                foreach (PDMessageStSpCwInd r in records)
                    decode.DecodeCClineInfo(r, out bool _);
                USBPDConfigHelper.GetPDConfigHelper.StrmServ.ObjCClinestreamer_PortA.objpdDecode = decode;

                var cfg = new ConfiguredPacketDetails();
                cfg.AddElementToDictionary(new PDModeDetails { rev = PD_Spec_Revision.R3_0, GlobalStInd_CfgAsserMsg = 0, FirstAMSInd_CurrentMode = 0 });
                TestCaseDetails details = new TestCaseDetails(test, test.DeclaredName(), TestGroup.O_GeneralChecksGroup, null, test.DeclaredName(), false);
                // as the offline validation: a test the firmware implements runs by its bring-up and test-condition data
                // (the data files beside the program), any other by the capture's mode details alone
                bool fw = (bool)engineType.GetMethod("FWImplementedTestCases").Invoke(engine, new object[] { test });
                PDValidationHelper.IsNewImp = fw;
                bool fixture = ModuleHelper.isEPRFixtureConnected;
                engineType.GetMethod(fw ? "ExecuteTestCasesOffline_New" : "ExecuteTestCasesOffline").Invoke(engine, new object[] { cfg, details, false, "" });
                ModuleHelper.isEPRFixtureConnected = fixture;   // the offline run marks the EPR fixture connected
                engineType.GetMethod("UpdateCommonChkProcTstRes").Invoke(null, null);
                return details;
            }
        }

        /// <summary>The tester offers 5 V 3 A, the device requests it, the tester accepts and is ready; each message gets its GoodCRC.</summary>
        static List<PDMessageStSpCwInd> Contract() => new List<PDMessageStSpCwInd>
        {
            Record(true, 1, 1, 0, 0x0001912C), Record(false, 2, 1, 0),
            Record(false, 3, 2, 0, 0x1304B12C), Record(true, 4, 1, 0),
            Record(true, 5, 3, 1), Record(false, 6, 1, 1),
            Record(true, 7, 6, 2), Record(false, 8, 1, 2),
        };

        static PDTestResult Find(PDTestResult r, string id) =>
            r.TestAssertionDesc == id ? r : r.TestList.Select(c => Find(c, id)).FirstOrDefault(c => c != null);

        /// <summary>The common check results as the report lists them (the COMMON_CHK entry of the test list).</summary>
        static PDTestResult CommonChecks() =>
            ModuleHelper.TestCaseList.Single(t => t.TestCaseEnum == ComplianceTestEnum.COMMON_CHK_S2_2_0).TestResultObject;

        [Fact]
        public void ProtocolTestAndCommonChecksOfAContractReachTheReport()
        {
            TestCaseDetails test = RunOffline(ComplianceTestEnum.TEST_PD_PROT_SNK_14_ValidUseof_GoodCRC_on_Powerup, Contract().ToArray());

            // the tester steps the test configured are not marked in this capture: the test is not complete
            Assert.Equal(TestResult.Fail, test.TestResultObject.TestResult);
            Assert.Contains("Few test steps were not executed", test.TestResultObject.TestDesc);
            Assert.Equal(TestResult.Pass, Find(CommonChecks(), "COMMON.CHECK.PD.5#1").TestResult);
            Assert.Equal(TestResult.Pass, Find(CommonChecks(), "COMMON.CHECK.PD.6#1").TestResult);
            // the GoodCRC common check marks a header fault as a warning; with none it stays not tested
            Assert.Equal(TestResult.NT, Find(CommonChecks(), "COMMON.CHECK.PD.3#2").TestResult);
        }

        /// <summary>
        /// A case the engine finds by its enum name (FR_Swap without the Fast Role Swap signal) run over a contract
        /// whose last GoodCRC from the device names another message ID than the PS_RDY it answers.
        /// </summary>
        [Fact]
        public void FrSwapCaseRunsAndTheGoodCrcCheckCatchesAWrongMessageId()
        {
            List<PDMessageStSpCwInd> capture = Contract();
            capture[7] = Record(false, 8, 1, 3);
            TestCaseDetails test = RunOffline(ComplianceTestEnum.TEST_PD_PROT_SRC3_12_FR_Swap_Without_Signaling, capture.ToArray());

            Assert.Equal(TestResult.Fail, test.TestResultObject.TestResult);
            Assert.Contains("Few test steps were not executed", test.TestResultObject.TestDesc);
            PDTestResult goodCrc = Find(CommonChecks(), "COMMON.CHECK.PD.3#2");
            Assert.Equal(TestResult.WA, goodCrc.TestResult);
            Assert.Contains("Message ID.  Refer packet index : 7", goodCrc.TestDesc);
        }

        [Fact]
        public void SoftResetTheDeviceSendsUnaskedFailsCommonCheck5()
        {
            List<PDMessageStSpCwInd> capture = Contract();
            capture.Add(Record(false, 9, 0x0D, 3));
            capture.Add(Record(true, 10, 1, 3));
            RunOffline(ComplianceTestEnum.TEST_PD_PROT_SNK_14_ValidUseof_GoodCRC_on_Powerup, capture.ToArray());

            PDTestResult softReset = Find(CommonChecks(), "COMMON.CHECK.PD.5#1");
            Assert.Equal(TestResult.Fail, softReset.TestResult);
            Assert.Contains("Refer packet index : 8", softReset.TestDesc);
            Assert.Equal(TestResult.Pass, Find(CommonChecks(), "COMMON.CHECK.PD.6#1").TestResult);
        }

        /// <summary>
        /// The BU.6 bring-up validation, run through ValidateBUProcHelper as the program runs it, over a capture with no Rd
        /// detection and no complete AMS: the tester's AMS and then the device's are tried, each fails step 1,
        /// and the search moves past them, so the validation ends.
        /// </summary>
        [Fact]
        public void Bu6BringUpWithoutRdTriesEachAmsOnceAndEnds()
        {
            lock (s_Lock)
            {
                USBPDConfigHelper config = USBPDConfigHelper.GetPDConfigHelper;
                config.StrmServ.ObjCClinestreamer_PortA.objpdDecode = new PDmessageDecodeEngine(1);
                var amsList = new List<AMS_validation.AtomicMessageSequence>();
                foreach (bool tester in new[] { true, false })
                {
                    var ams = new AMS_validation.AtomicMessageSequence(amsList.Count, amsList.Count);
                    ams.UpdateAMSIndex(amsList.Count);
                    ams.UpdateAMSInitiator(tester);
                    ams.UpdateSOPType(SOP_TYPE.SOP);
                    ams.UpdateAMSStatus(AMS_validation.AMSStatus.SUCCESS1);
                    ams.ExpAMS.AddElement(new AMS_validation.AMSElement(MsgType.Source_Capabilities, tester));
                    amsList.Add(ams);
                }
                config.StrmServ.GetAMSList_PortA = amsList;
                var helper = new PDValidationHelper(config);
                helper.m_SupportedPDModes_Details.AddElementToDictionary(new PDModeDetails { rev = PD_Spec_Revision.R3_0,
                    BuProc = AMS_validation.BringUpProcedure.COMMON_PROC_BU_6_Bring_up_Sink_UUT_for_Captive_Cable_Test,
                    GlobalStInd_CfgAsserMsg = 0, FirstAMSInd_CurrentMode = 0, GlobalAMSSpInd_CurrentMode = 1 });
                var bringUp = new Bring_Up_Procedures(helper) { BringUp_ForValidation = AMS_validation.BringUpProcedure.BU6 };
                var result = new PDTestResult("Bring up", "");

                var run = new System.Threading.Thread(() => bringUp.ValidateBUProcHelper(result, ComplianceTestEnum.Test_681)) { IsBackground = true };
                run.Start();
                Assert.True(run.Join(TimeSpan.FromSeconds(30)), "the BU.6 validation does not end");
                PDTestResult step1 = result.TestList.Single().TestList.First();
                Assert.EndsWith("COMMON.PROC.BU.6#1", step1.TestName);
                Assert.Equal(TestResult.FAIL, step1.TestResult);
            }
        }

        /// <summary>
        /// EPR SNK3.3, the script created as the engine creates it, over a contract capture in which the device
        /// never sends an EPR_KeepAlive: its EPR_Mode(Enter) check fails and the Soft Reset check is skipped.
        /// </summary>
        [Fact]
        public void EprSnkEnterCheckWithoutKeepAliveFails()
        {
            lock (s_Lock)
            {
                Type engineType = typeof(USB_PD_Engine).Assembly.GetType("USB_PDModule.USBPD_Rev2.USB_2_0_Engine");
                object engine = Activator.CreateInstance(engineType);
                PDmessageDecodeEngine decode = new PDmessageDecodeEngine(1);
                foreach (PDMessageStSpCwInd r in Contract())
                    decode.DecodeCClineInfo(r, out bool _);
                USBPDConfigHelper.GetPDConfigHelper.StrmServ.ObjCClinestreamer_PortA.objpdDecode = decode;

                ComplianceTestEnum test = ComplianceTestEnum.TEST_PD_EPR_SNK3_3_EPR_Fail_by_EPR_Enter_Failed_Message;
                TestCaseDetails details = new TestCaseDetails(test, test.DeclaredName(), TestGroup.O_GeneralChecksGroup, null, test.DeclaredName(), false);
                Type script = typeof(USB_PD_Engine).Assembly.GetTypes().First(t => t.Name == test.DeclaredName());
                object testCase = Activator.CreateInstance(script, details, engineType.GetField("m_ObjCommhelper").GetValue(engine),
                    engineType.GetField("m_objValidationhelper").GetValue(engine));
                var enter = new PDTestResult("EPR Mode Enter from UUT", "TEST.PD.EPR.SNK3.3#2");
                var softReset = new PDTestResult("SoftReset Check", "TEST.PD.EPR.SNK3.3#3");
                int count = decode.m_TotalMessageList.Count;
                script.GetMethod("EPR_Mode_Check").Invoke(testCase, new object[] { enter, softReset, 0, 0, count, 0, count });

                Assert.Equal(TestResult.Fail, enter.TestResult);
                Assert.Equal(TestResult.Skip, softReset.TestResult);
            }
        }

        /// <summary>
        /// EPR SRC3.8, the script created as the engine creates it: the device's Hard_Reset is timed from the end of its
        /// Soft_Reset (stop times in seconds) against tProtErrHardReset (15 ms), so one 5 ms later passes and one 90 ms
        /// later fails.
        /// </summary>
        [Fact]
        public void EprSrc38HardResetLaterThanTProtErrHardResetFails()
        {
            lock (s_Lock)
            {
                Type engineType = typeof(USB_PD_Engine).Assembly.GetType("USB_PDModule.USBPD_Rev2.USB_2_0_Engine");
                object engine = Activator.CreateInstance(engineType);
                USBPDConfigHelper config = USBPDConfigHelper.GetPDConfigHelper;
                ComplianceTestEnum test = ComplianceTestEnum.TEST_PD_EPR_SRC3_8_EPR_mode_Request_message_response;
                TestCaseDetails details = new TestCaseDetails(test, test.DeclaredName(), TestGroup.O_GeneralChecksGroup, null, test.DeclaredName(), false);
                Type script = typeof(USB_PD_Engine).Assembly.GetTypes().First(t => t.Name == test.DeclaredName());
                object testCase = Activator.CreateInstance(script, details, engineType.GetField("m_ObjCommhelper").GetValue(engine),
                    engineType.GetField("m_objValidationhelper").GetValue(engine));
                PDMessage Msg(MsgType type, bool tester, SOP_TYPE sop, double stop) =>
                    new PDMessage { msgType = type, sopType = sop, IsTesterMsg = tester, dStartTime = stop - 0.001, dStopTime = stop };
                var verdicts = new List<TestResult>();
                foreach (double hardResetStop in new[] { 0.015, 0.100 })
                {
                    // the tester's EPR_Request, then the device's Soft_Reset ending at 10 ms and its Hard_Reset
                    PDmessageDecodeEngine decode = new PDmessageDecodeEngine(1);
                    decode.m_TotalMessageList.AddRange(new[] { Msg(MsgType.EPR_Request, true, SOP_TYPE.SOP, 0.001), Msg(MsgType.GoodCRC, false, SOP_TYPE.SOP, 0.002),
                        Msg(MsgType.Soft_Reset, false, SOP_TYPE.SOP, 0.010), Msg(MsgType.GoodCRC, true, SOP_TYPE.SOP, 0.011),
                        Msg(MsgType.Hard_Reset, false, SOP_TYPE.Hard_Reset, hardResetStop) });
                    for (int i = 0; i < decode.m_TotalMessageList.Count; i++) decode.m_TotalMessageList[i].ActualGlobalIndex = i;
                    config.StrmServ.ObjCClinestreamer_PortA.objpdDecode = decode;
                    var ams = new AMS_validation.AtomicMessageSequence(4, 4) { m_AMSName = AMS_validation.AMSName.RequestHardReset };
                    ams.UpdateAMSInitiator(false);
                    ams.UpdateSOPType(SOP_TYPE.Hard_Reset);
                    ams.UpdateAMSStatus(AMS_validation.AMSStatus.Success);
                    var hardReset = new AMS_validation.AMSElement(MsgType.Hard_Reset, false);
                    hardReset.UpdatePDMessageIndex(4);
                    hardReset.UpdateFirstPDMessageIndex(4);
                    ams.ExpAMS.AddElement(hardReset);
                    config.StrmServ.GetAMSList_PortA = new List<AMS_validation.AtomicMessageSequence> { ams };
                    var result = new PDTestResult("EPR_Request message response", "TEST.PD.EPR.SRC3.8#7");
                    object[] args = { 0, 0, result, null, null, 0, decode.m_TotalMessageList[0] };
                    script.GetMethod("ValidateHardResetMessage", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).Invoke(testCase, args);
                    verdicts.Add(result.TestResult);
                }
                Assert.Equal(new[] { TestResult.Pass, TestResult.Fail }, verdicts.ToArray());
            }
        }

        /// <summary>
        /// SRC3.12 without firmware steps: the tester sends FR_Swap, the device acknowledges it with GoodCRC and answers
        /// Not_Supported, which the response search finds, so the FR_Swap response check passes.
        /// </summary>
        [Fact]
        public void FrSwapAnsweredWithNotSupportedIsFoundAndPasses()
        {
            lock (s_Lock)
            {
                Type engineType = typeof(USB_PD_Engine).Assembly.GetType("USB_PDModule.USBPD_Rev2.USB_2_0_Engine");
                object engine = Activator.CreateInstance(engineType);
                List<PDMessageStSpCwInd> capture = Contract();
                capture.Add(Record(true, 9, 0x13, 3));
                capture.Add(Record(false, 10, 1, 3));
                capture.Add(Record(false, 11, 0x10, 3));
                capture.Add(Record(true, 12, 1, 3));
                PDmessageDecodeEngine decode = new PDmessageDecodeEngine(1);
                foreach (PDMessageStSpCwInd r in capture)
                    decode.DecodeCClineInfo(r, out bool _);
                USBPDConfigHelper.GetPDConfigHelper.StrmServ.ObjCClinestreamer_PortA.objpdDecode = decode;

                ComplianceTestEnum test = ComplianceTestEnum.TEST_PD_PROT_SRC3_12_FR_Swap_Without_Signaling;
                TestCaseDetails details = new TestCaseDetails(test, test.DeclaredName(), TestGroup.O_GeneralChecksGroup, null, test.DeclaredName(), false);
                Type script = typeof(USB_PD_Engine).Assembly.GetTypes().First(t => t.Name == test.DeclaredName());
                object testCase = Activator.CreateInstance(script, details, engineType.GetField("m_ObjCommhelper").GetValue(engine),
                    engineType.GetField("m_objValidationhelper").GetValue(engine));
                var result = new PDTestResult("Validate FR Swap without signaling", "");
                script.GetMethod("ValidateFRSwap", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).Invoke(testCase, new object[] { result });

                PDTestResult response = result.TestList.Single();
                Assert.Equal(TestResult.Pass, response.TestResult);
                Assert.Contains("DUT respond", response.TestDesc);
            }
        }

        /// <summary>
        /// The device answers the tester's Attention 10 ms after its GoodCRC, inside tCTSSenderResponse max, while the VIF
        /// says structured VDMs are supported: the Attention response check passes.
        /// </summary>
        [Fact]
        public void AttentionAnsweredWithinSenderResponseMaxPasses()
        {
            lock (s_Lock)
            {
                USBPDConfigHelper config = USBPDConfigHelper.GetPDConfigHelper;
                List<PDMessageStSpCwInd> capture = Contract();
                capture.Add(Record(true, 9, 0x0F, 3, 0xFF018106));
                capture.Add(Record(false, 10, 1, 3));
                capture.Add(Record(false, 11, 0x10, 3));
                capture.Add(Record(true, 12, 1, 3));
                PDmessageDecodeEngine decode = new PDmessageDecodeEngine(1);
                foreach (PDMessageStSpCwInd r in capture)
                    decode.DecodeCClineInfo(r, out bool _);
                config.StrmServ.ObjCClinestreamer_PortA.objpdDecode = decode;
                List<PDMessage> msgs = config.StrmServ.ObjCClinestreamer_PortA.TotalmsgList;
                msgs[9].dStopTime = 1.0;
                msgs[10].dStartTime = 1.010;

                var ams = new AMS_validation.AtomicMessageSequence(0, 0);
                var attention = new AMS_validation.AMSElement(MsgType.VDM, true);
                attention.UpdatePDMessageIndex(8);
                var reply = new AMS_validation.AMSElement(MsgType.Not_Supported, false);
                reply.UpdatePDMessageIndex(10);
                ams.ExpAMS.AddElement(attention);
                ams.ExpAMS.AddElement(reply);
                var helper = new PDValidationHelper(config);
                var result = new PDTestResult("Attention response", "");
                typeof(PDValidationHelper).GetMethod("ValidateAttentionResponsesMessage", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic)
                    .Invoke(helper, new object[] { result, msgs, msgs[8], ams, (Status?)Status.Supported });

                Assert.Equal(TestResult.passed, result.TestResult);
                Assert.Contains("Detected response message", result.TestDesc);
            }
        }

        /// <summary>
        /// TEST.PD.PHY.PORT.1 step 1 for a flipped cable, the script created as the engine creates it: the tester's
        /// BIST Carrier Mode goes out on SOP' and the cable acknowledges it on SOP', so the step finds that GoodCRC
        /// and does not report it missing.
        /// </summary>
        [Fact]
        public void InvalidResetSignalsFindsTheCablesGoodCrcForBistOnSopPrime()
        {
            lock (s_Lock)
            {
                Type engineType = typeof(USB_PD_Engine).Assembly.GetType("USB_PDModule.USBPD_Rev2.USB_2_0_Engine");
                object engine = Activator.CreateInstance(engineType);
                uint[] sopPrime = { 0x18, 0x18, 0x06, 0x06 };
                PDmessageDecodeEngine decode = new PDmessageDecodeEngine(1);
                decode.DecodeCClineInfo(Record(sopPrime, true, 1, 3, 0, 0x50000000), out bool _);
                decode.DecodeCClineInfo(Record(sopPrime, false, 2, 1, 0), out bool _);
                USBPDConfigHelper.GetPDConfigHelper.StrmServ.ObjCClinestreamer_PortA.objpdDecode = decode;

                ComplianceTestEnum test = ComplianceTestEnum.TEST_PD_PHY_PORT_1_Invalid_Reset_Signals;
                TestCaseDetails details = new TestCaseDetails(test, test.DeclaredName(), TestGroup.O_GeneralChecksGroup, null, test.DeclaredName(), false);
                Type script = typeof(USB_PD_Engine).Assembly.GetTypes().First(t => t.Name == test.DeclaredName());
                object testCase = Activator.CreateInstance(script, details, engineType.GetField("m_ObjCommhelper").GetValue(engine),
                    engineType.GetField("m_objValidationhelper").GetValue(engine));
                var result = new PDTestResult("Rev3ChkdSrc", "");
                SelvaDex.USBPDDeviceType dutType = ModuleHelper.DUTType;
                ModuleHelper.DUTType = SelvaDex.USBPDDeviceType.CableFlip;
                try
                {
                    script.GetMethod("Validate_Invalid_Reset_Signal").Invoke(testCase, new object[] { result, 0, 0, 0, 1 });
                }
                finally
                {
                    ModuleHelper.DUTType = dutType;
                }

                PDTestResult step1 = result.TestList.First();
                Assert.EndsWith("TEST.PD.PHY.PORT.1#1", step1.TestName);
                Assert.DoesNotContain("GoodCRC", step1.TestDesc);
            }
        }

        /// <summary>
        /// FR_Swap without the Fast Role Swap signal under the legacy mode setting, where the analyser validates the capture:
        /// the device rejects the tester's FR_Swap instead of answering Not_Supported, and the FR_Swap response check fails.
        /// </summary>
        [Fact]
        public void FrSwapRejectedInLegacyModeFailsTheResponseCheck()
        {
            List<PDMessageStSpCwInd> capture = Contract();
            capture.Add(Record(true, 9, 0x13, 3));
            capture.Add(Record(false, 10, 1, 3));
            capture.Add(Record(false, 11, 0x04, 1));
            capture.Add(Record(true, 12, 1, 1));
            bool fwConfig = ModuleHelper.PDMFWImpleConfig;
            ModuleHelper.PDMFWImpleConfig = false;
            TestCaseDetails test;
            try { test = RunOffline(ComplianceTestEnum.TEST_PD_PROT_SRC3_12_FR_Swap_Without_Signaling, capture.ToArray()); }
            finally { ModuleHelper.PDMFWImpleConfig = fwConfig; }

            PDTestResult response = test.TestResultObject.TestList.SingleOrDefault(r => r.TestAssertionDesc.EndsWith("TEST.PD.PROT.SRC3.12#1"));
            Assert.NotNull(response);
            Assert.Equal(TestResult.Fail, response.TestResult);
            Assert.Contains("DUT failed to send Not_Supported message", response.TestDesc);
        }

        /// <summary>
        /// SNK3.4's Soft_Reset check, run as the script's firmware validation runs it, over a contract capture in which the
        /// device acknowledges the tester's Get_Sink_Cap but never answers it: the check fails.
        /// </summary>
        [Fact]
        public void SoftResetCheckFailsWhenTheDeviceNeverAnswersGetSinkCap()
        {
            lock (s_Lock)
            {
                Type engineType = typeof(USB_PD_Engine).Assembly.GetType("USB_PDModule.USBPD_Rev2.USB_2_0_Engine");
                object engine = Activator.CreateInstance(engineType);
                List<PDMessageStSpCwInd> capture = Contract();
                capture.Add(Record(true, 9, 0x08, 3));
                capture.Add(Record(false, 10, 1, 3));
                PDmessageDecodeEngine decode = new PDmessageDecodeEngine(1);
                foreach (PDMessageStSpCwInd r in capture)
                    decode.DecodeCClineInfo(r, out bool _);
                USBPDConfigHelper.GetPDConfigHelper.StrmServ.ObjCClinestreamer_PortA.objpdDecode = decode;

                ComplianceTestEnum test = ComplianceTestEnum.TEST_PD_PROT_SNK3_4_Soft_Reset_Sent_Regardless_of_Rp_Value;
                TestCaseDetails details = new TestCaseDetails(test, test.DeclaredName(), TestGroup.O_GeneralChecksGroup, null, test.DeclaredName(), false);
                Type script = typeof(USB_PD_Engine).Assembly.GetTypes().First(t => t.Name == test.DeclaredName());
                object testCase = Activator.CreateInstance(script, details, engineType.GetField("m_ObjCommhelper").GetValue(engine),
                    engineType.GetField("m_objValidationhelper").GetValue(engine));
                var softReset = new PDTestResult("Soft_Reset timing check", "[TEST.PD.PROT.SNK3.4#1]");
                script.GetMethod("ValidateGetSinkCapResponse").Invoke(testCase, new object[] { decode.m_TotalMessageList, 0, softReset });

                Assert.Equal(TestResult.Fail, softReset.TestResult);
                Assert.Contains("DUT failed to send SinkCapabilities", softReset.TestDesc);
            }
        }

        /// <summary>
        /// VDM SNK.4 validated as a software run (the firmware does not implement it) over a contract capture in
        /// one PD3 mode: the capture holds no Discover Identity, and the mode's checks reach the result.
        /// </summary>
        [Fact]
        public void VdmSnk4SoftwareRunReportsItsChecks()
        {
            lock (s_Lock)
            {
                Type engineType = typeof(USB_PD_Engine).Assembly.GetType("USB_PDModule.USBPD_Rev2.USB_2_0_Engine");
                object engine = Activator.CreateInstance(engineType);
                PDmessageDecodeEngine decode = new PDmessageDecodeEngine(1);
                foreach (PDMessageStSpCwInd r in Contract())
                    decode.DecodeCClineInfo(r, out bool _);
                USBPDConfigHelper.GetPDConfigHelper.StrmServ.ObjCClinestreamer_PortA.objpdDecode = decode;

                ComplianceTestEnum test = ComplianceTestEnum.TEST_PD_VDM_SNK_4_Interruption_by_VDM_Message;
                TestCaseDetails details = new TestCaseDetails(test, test.DeclaredName(), TestGroup.O_GeneralChecksGroup, null, test.DeclaredName(), false);
                PDValidationHelper val = (PDValidationHelper)engineType.GetField("m_objValidationhelper").GetValue(engine);
                val.m_SupportedPDModes_Details = new ConfiguredPacketDetails();
                val.m_SupportedPDModes_Details.AddElementToDictionary(new PDModeDetails { rev = PD_Spec_Revision.R3_0, GlobalStInd_CfgAsserMsg = 0, FirstAMSInd_CurrentMode = 0 });
                bool fwImpl = FWAppObj.FWHost.PDMCurrentTestFWImpl;
                FWAppObj.FWHost.PDMCurrentTestFWImpl = false;
                Type script = typeof(USB_PD_Engine).Assembly.GetTypes().First(t => t.Name == test.DeclaredName());
                TestCase testCase = (TestCase)Activator.CreateInstance(script, details, engineType.GetField("m_ObjCommhelper").GetValue(engine), val);
                FWAppObj.FWHost.PDMCurrentTestFWImpl = fwImpl;
                PDTestResult result = testCase.Validate();

                PDTestResult mode = Assert.Single(result.TestList);
                Assert.Equal(TestResult.NotRun, mode.TestList[0].TestResult);
                Assert.Contains("Discover_Identity AMS", mode.TestList[0].TestDesc);
                Assert.StartsWith("Discover SVID ACK", mode.TestList[1].TestName);
            }
        }

        /// <summary>
        /// The device acknowledges the tester's Accept and PS_RDY with GoodCRCs that start about 0.65 ms after them,
        /// later than tTransmit (195 us): the GoodCRC check's response time assertion names both.
        /// </summary>
        [Fact]
        public void GoodCrcCheckFlagsAGoodCrcSentLaterThanTTransmit()
        {
            RunOffline(ComplianceTestEnum.TEST_PD_PROT_SNK_14_ValidUseof_GoodCRC_on_Powerup, Contract().ToArray());

            PDTestResult responseTime = Find(CommonChecks(), "COMMON.CHECK.PD.3#1");
            Assert.Equal(TestResult.WA, responseTime.TestResult);
            Assert.Contains("Timer Validation.  Refer packet index : 5, 7", responseTime.TestDesc);
        }

        /// <summary>
        /// The device is the sink and UFP of the contract: its Request carries Port Data Role 0 (UFP), which the message
        /// header check accepts.
        /// </summary>
        [Fact]
        public void MessageHeaderCheckAcceptsTheDataRoleOfAUfpDevice()
        {
            RunOffline(ComplianceTestEnum.TEST_PD_PROT_SNK_14_ValidUseof_GoodCRC_on_Powerup, Contract().ToArray());

            PDTestResult header = Find(CommonChecks(), "COMMON.CHECK.PD.2#1");
            Assert.DoesNotContain("Refer packet index", header.TestDesc);
        }

        /// <summary>
        /// A PPS run with the VIF loaded, on the stand-in tester, over a selected test whose enum name names no test class:
        /// the run reaches the not-found branch and ends the test instead of stopping at the class lookup.
        /// </summary>
        [Fact]
        public void PpsRunEndsATestWhoseNameNamesNoClass()
        {
            lock (s_Lock)
            {
                var server = new C2Tester.TesterServer(new C2Tester.TesterState(), 0);
                server.Start();
                ModuleHelper.InitHWCommunication(BeltaRex.ControllerCommSelect.Ethernet, "127.0.0.1");
                BeltaRex.BrivatraEthernetLink_C2.m_TesterPort = server.Port;
                BeltaRex.PD_Controller.EthernetCommunication.InitilizePort();
                var test = new TestCaseDetails(ComplianceTestEnum.SPT_TEST_6, "SPT_TEST_6", TestGroup.NONE, new SupportedDevice(), "1") { IsSelected = true };
                ModuleHelper.TestCaseList = new List<TestCaseDetails> { test };
                bool vif = ModuleHelper.IsVIFLoaded;
                ModuleHelper.IsVIFLoaded = true;
                try { new USB_PDModule.SourcePowerTests.PD3_PPS_Factory(PD_TesterCommCfg.GetTesterCommCfgObject(true)).ExecuteComplianceTest(); }
                finally { ModuleHelper.IsVIFLoaded = vif; }

                Assert.Equal(TestRunningStatus.Completed, test.TestExecutionStatus);
            }
        }

        /// <summary>
        /// The UUT EPR source capabilities procedure over a capture in which the tester's EPR entry AMS (with the device's
        /// EPR_Source_Capabilities) and then the device's own EPR_Source_Capabilities come before any EPR_Mode entry: the
        /// procedure goes on past the entry AMS and marks the later capabilities as sent in SPR mode.
        /// </summary>
        [Fact]
        public void EprSourceCapsBeforeAnyEprModeEntryAreMarkedAsSprMode()
        {
            lock (s_Lock)
            {
                USBPDConfigHelper config = USBPDConfigHelper.GetPDConfigHelper;
                PDmessageDecodeEngine decode = new PDmessageDecodeEngine(1);
                foreach (bool tester in new[] { true, false, false })
                    decode.m_TotalMessageList.Add(new PDMessage { msgType = tester ? MsgType.EPR_Mode : MsgType.EPR_Source_Capabilities, IsTesterMsg = tester,
                        sopType = SOP_TYPE.SOP, vdmCmd = VDM_CMD.None, vdmCmdType = VDM_CMD_Type.None, msgTypeSec = MsgTypeSec.None, ActualGlobalIndex = decode.m_TotalMessageList.Count });
                decode.m_MsgList.AddRange(decode.m_TotalMessageList);
                config.StrmServ.ObjCClinestreamer_PortA.objpdDecode = decode;
                var amsList = new List<AMS_validation.AtomicMessageSequence>();
                foreach (var (name, tester, msgs) in new[] { (AMS_validation.AMSName.NONE, true, new[] { 0 }),
                    (AMS_validation.AMSName.EPR_Entry, true, new[] { 0, 1 }), (AMS_validation.AMSName.EPR_Src_Cap, false, new[] { 2 }) })
                {
                    var ams = new AMS_validation.AtomicMessageSequence(msgs[0], msgs[0]) { m_AMSName = name };
                    ams.UpdateAMSIndex(amsList.Count);
                    ams.UpdateAMSInitiator(tester);
                    foreach (int m in msgs)
                    {
                        var element = new AMS_validation.AMSElement(decode.m_TotalMessageList[m].msgType, decode.m_TotalMessageList[m].IsTesterMsg);
                        element.UpdatePDMessageIndex(m);
                        ams.ExpAMS.AddElement(element);
                    }
                    amsList.Add(ams);
                }
                config.StrmServ.GetAMSList_PortA = amsList;
                var helper = new PDValidationHelper(config);
                helper.m_SupportedPDModes_Details.AddElementToDictionary(new PDModeDetails { rev = PD_Spec_Revision.R3_0, GlobalStInd_CfgAsserMsg = 0, FirstAMSInd_CurrentMode = 0 });
                Type procType = typeof(USB_PD_Engine).Assembly.GetType("USB_PDModule.USBPD_Rev2.Common_procedure.COMMON_PROC_PD3_2_UUT_Sent_EPR_Source_Cap_message");
                var proc = (USB_PDModule.USBPD_Rev2.Common_procedure.CommonProcedure)Activator.CreateInstance(procType, config, helper);
                proc.InitTestRes();
                proc.Validate();

                var sprMode = (PD_Error_Element)procType.GetField("IsSPRMode", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).GetValue(proc);
                Assert.Equal(new[] { 2 }, sprMode.MsgInd.ToArray());
            }
        }

        /// <summary>
        /// The UUT Get_Sink_Cap procedure's port type check, given the device's Get_Sink_Cap AMS and the port type as the
        /// procedure reads it from the loaded VIF: a consumer-only device (PD_Port_Type 0) is flagged, a DRP (4) is not.
        /// </summary>
        [Fact]
        public void GetSinkCapFromAConsumerOnlyDeviceFailsThePortTypeCheck()
        {
            lock (s_Lock)
            {
                USBPDConfigHelper config = USBPDConfigHelper.GetPDConfigHelper;
                var ams = new AMS_validation.AtomicMessageSequence(0, 0) { m_AMSName = AMS_validation.AMSName.Get_Sink_Cap };
                ams.UpdateAMSInitiator(false);
                var getSinkCap = new AMS_validation.AMSElement(MsgType.Get_Sink_Cap, false);
                getSinkCap.UpdatePDMessageIndex(3);
                ams.ExpAMS.AddElement(getSinkCap);
                var amsList = new List<AMS_validation.AtomicMessageSequence> { ams };
                Type procType = typeof(USB_PD_Engine).Assembly.GetType("USB_PDModule.USBPD_Rev2.Common_procedure.COMMON_PROC_PD_3_UUT_Sent_Get_Sink_Cap");
                const System.Reflection.BindingFlags priv = System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic;
                VIFInfoModelNew vif = ModuleHelper.GetVIFNewModel_P1;
                var flagged = new List<int[]>();
                try
                {
                    foreach (string portType in new[] { "0", "4" })
                    {
                        var component = new VIFComponentModel();
                        component.AddStaticPortElements(new VIFElementType { Enum = USB_PD_Module_C2_Enums.PD_Port_Type, SpecValue = portType, DecodedValue = portType });
                        ModuleHelper.GetVIFNewModel_P1 = new VIFInfoModelNew();
                        ModuleHelper.GetVIFNewModel_P1.VifComponents.Add(component);
                        var proc = (USB_PDModule.USBPD_Rev2.Common_procedure.CommonProcedure)Activator.CreateInstance(procType, config, new PDValidationHelper(config));
                        proc.InitTestRes();
                        USBPDDeviceType? devType = ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS().GetStaticPortElement(USB_PD_Module_C2_Enums.USBPD_PORT_TYPE);
                        procType.GetMethod("Step1Validation", priv).Invoke(proc, new object[] { devType, amsList, 0, ams, 0, new PDModeDetails() });
                        flagged.Add(((PD_Error_Element)procType.GetField("PDPortTypeValidation", priv).GetValue(proc)).MsgInd.ToArray());
                    }
                }
                finally { ModuleHelper.GetVIFNewModel_P1 = vif; }

                Assert.Equal(new[] { 3 }, flagged[0]);
                Assert.Empty(flagged[1]);
            }
        }

        /// <summary>
        /// SNK.3 of the power tests builds its Request ramp for a fixed (5 V, 3 A, object position 1) and a variable
        /// supply profile (9 V, 2 A, position 2): each Request carries a request data object for its profile's position
        /// with that profile's maximum.
        /// </summary>
        [Fact]
        public void MultipleRequestRampRequestsFixedAndVariableProfiles()
        {
            lock (s_Lock)
            {
                Type engineType = typeof(USB_PD_Engine).Assembly.GetType("USB_PDModule.USBPD_Rev2.USB_2_0_Engine");
                object engine = Activator.CreateInstance(engineType);
                ComplianceTestEnum test = ComplianceTestEnum.TEST_PD_PS_SNK_3_Multiple_Request_Load_Test_Post_PRSwap;
                TestCaseDetails details = new TestCaseDetails(test, test.DeclaredName(), TestGroup.O_GeneralChecksGroup, null, test.DeclaredName(), false);
                Type script = typeof(USB_PD_Engine).Assembly.GetTypes().First(t => t.Name == test.DeclaredName());
                USBPDConfigHelper config = (USBPDConfigHelper)engineType.GetField("m_ObjCommhelper").GetValue(engine);
                object testCase = Activator.CreateInstance(script, details, config, engineType.GetField("m_objValidationhelper").GetValue(engine));
                config.MessageGroup_AfterPDC = new BeltaRex.FwMsgGrp();
                var profiles = new List<PowerProfile> { new PowerProfile(5.0, 3.0, true, PowerSupplyType.Fixed, 1), new PowerProfile(9.0, 2.0, true, PowerSupplyType.Variable, 2) };
                script.GetMethod("Send_All_Request", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).Invoke(testCase, new object[] { profiles });

                // the zero-load message, then per step the load, the response setting and the Request
                List<BeltaRex.FwMsgCfg> requests = config.MessageGroup_AfterPDC.msgList.Skip(3).Where((m, i) => i % 3 == 0).ToList();
                Assert.Equal(18, requests.Count);
                for (int i = 0; i < requests.Count; i++)
                {
                    uint rdo = BitConverter.ToUInt32(requests[i].MsgHdrPld.ToArray(), 2);
                    Assert.Equal(i < 9 ? 1u : 2u, rdo >> 28 & 7);
                    Assert.Equal(i < 9 ? 300u : 200u, rdo & 0x3FF);
                }
            }
        }

        /// <summary>
        /// The VDM interrupt check over a contract capture in which the tester's Discover Identity is acknowledged
        /// but no interrupting VDM follows: the step is Undefined for the tester, and finding no ACK to the first
        /// request afterwards does not turn it into a Pass.
        /// </summary>
        [Fact]
        public void VdmInterruptWithoutTheInterruptingMessageStaysUndefined()
        {
            lock (s_Lock)
            {
                USBPDConfigHelper config = USBPDConfigHelper.GetPDConfigHelper;
                List<PDMessageStSpCwInd> capture = Contract();
                capture.Add(Record(true, 9, 0x0F, 3, 0xFF00A001));
                capture.Add(Record(false, 10, 1, 3));
                PDmessageDecodeEngine decode = new PDmessageDecodeEngine(1);
                foreach (PDMessageStSpCwInd r in capture)
                    decode.DecodeCClineInfo(r, out bool _);
                decode.m_MsgList.AddRange(decode.m_TotalMessageList);
                decode.m_MsgList[8].vdmCmd = VDM_CMD.DISCOVER_IDENTITY;   // the command and its type as the VDM decoding marks them
                decode.m_MsgList[8].vdmCmdType = VDM_CMD_Type.REQ;
                config.StrmServ.ObjCClinestreamer_PortA.objpdDecode = decode;
                var result = new PDTestResult("VDM interrupt", "");
                new PDValidationHelper(config).Validate_VDM_Interrupt(result, 0, VDM_CMD.DISCOVER_IDENTITY, VDM_CMD.DISCOVER_SVIDS, SOP_TYPE.SOP);

                Assert.Equal(TestResult.Undefined, result.TestResult);
                Assert.Contains("Tester failed to initiate", result.TestDesc);
            }
        }

        /// <summary>
        /// EPR SNK3.11 assertion #4 for a captive-cable device: inside the EPR entry's Enter Mode child sequence on SOP'
        /// the tester sends Discover Identity and the device acknowledges it: the tester's request is the one expected,
        /// and the check passes.
        /// </summary>
        [Fact]
        public void EprSnkPrSwapCaptiveCableFindsTheDiscoverIdentityResponse()
        {
            lock (s_Lock)
            {
                Type engineType = typeof(USB_PD_Engine).Assembly.GetType("USB_PDModule.USBPD_Rev2.USB_2_0_Engine");
                object engine = Activator.CreateInstance(engineType);
                uint[] sopPrime = { 0x18, 0x18, 0x06, 0x06 };
                List<PDMessageStSpCwInd> capture = Contract();
                capture.Add(Record(sopPrime, true, 9, 0x0F, 0, 0xFF00A001));
                capture.Add(Record(sopPrime, false, 10, 1, 0));
                capture.Add(Record(sopPrime, false, 11, 0x0F, 0, 0xFF00A041, 0x1C400000, 0, 0, 0));
                capture.Add(Record(sopPrime, true, 12, 1, 0));
                PDmessageDecodeEngine decode = new PDmessageDecodeEngine(1);
                foreach (PDMessageStSpCwInd r in capture)
                    decode.DecodeCClineInfo(r, out bool _);
                foreach (int i in new[] { 8, 10 })   // the command and its type as the VDM decoding marks them
                {
                    decode.m_TotalMessageList[i].vdmCmd = VDM_CMD.DISCOVER_IDENTITY;
                    decode.m_TotalMessageList[i].vdmCmdType = i == 8 ? VDM_CMD_Type.REQ : VDM_CMD_Type.ACK;
                }
                USBPDConfigHelper.GetPDConfigHelper.StrmServ.ObjCClinestreamer_PortA.objpdDecode = decode;

                // SNK3.11 has no test number of its own (SNK3.12 creates it); it runs under SNK3.10's details here
                ComplianceTestEnum test = ComplianceTestEnum.TEST_PD_EPR_SNK3_10_EPR_Exit_fail_due_to_SinkWaitCapTimer_timeout;
                TestCaseDetails details = new TestCaseDetails(test, test.DeclaredName(), TestGroup.O_GeneralChecksGroup, null, test.DeclaredName(), false);
                Type script = typeof(USB_PD_Engine).Assembly.GetTypes().First(t => t.Name == "TEST_PD_EPR_SNK3_11_PR_Swap_for_the_UUT_as_the_EPR_Sink");
                object testCase = Activator.CreateInstance(script, details, engineType.GetField("m_ObjCommhelper").GetValue(engine),
                    engineType.GetField("m_objValidationhelper").GetValue(engine));
                script.GetField("isCaptive").SetValue(testCase, (Status?)Status.ENABLE);
                var enterMode = new AMS_validation.AtomicMessageSequence(8, 8) { m_AMSName = AMS_validation.AMSName.VDMC_Enter_Mode };
                enterMode.UpdateAMSInitiator(true);
                enterMode.UpdateSOPType(SOP_TYPE.SOP_prime);
                var discoverId = new AMS_validation.AMSElement(MsgType.VENDOR_DEFINED, true);
                discoverId.UpdatePDMessageIndex(8);
                enterMode.ExpAMS.AddElement(discoverId);
                var eprEntry = new AMS_validation.AtomicMessageSequence(0, 0);
                eprEntry.ChildAMSLst.Add(enterMode);
                var iteration = new CurrentIterationDetails(decode.m_TotalMessageList, 0, decode.m_TotalMessageList.Count, new List<AMS_validation.AtomicMessageSequence>(), 0, 0);
                var result = new PDTestResult("VDM capability", "TEST.PD.EPR.SNK3.11#4");
                script.GetMethod("ValidateVDMCapability_Assertion4").Invoke(testCase, new object[] { result, iteration, eprEntry });

                Assert.Equal(TestResult.Pass, result.TestResult);
                Assert.Contains("UUT responded with the Discover_Identity ACK", result.TestDesc);
            }
        }
    }
}
