using AppFrameWork;
using BeltaRex;
using SelvaDex;
using NorveVo;
using System;
using System.Windows;
using System.Linq;
using System.Collections.Generic;
using System.Windows.Controls;
using System.Management;
using System.Security.Principal;
using System.Windows.Interop;
using System.Security.Cryptography;
using MigraDocCore.DocumentObjectModel.Shapes.Charts;
using MigraDocCore.DocumentObjectModel.Tables;
using TestCaseHelper;
using MigraDocCore.DocumentObjectModel.Visitors;
using Newtonsoft.Json;

namespace USB_PDModule
{
    public partial class PD3_CTS_Factory
    {
        /// <summary>
        /// Tester controller taken from the communication config in the constructor; every hardware
        /// command in this class goes through it.
        /// </summary>
        BeltaRex.PD_Controller objTester = null;
        /// <summary>
        /// Helper that validates captured message sequences, headers, extended headers and response
        /// times, writing failures into the result object it is given.
        /// </summary>
        Rev3Helper objHelper = null;
        /// <summary>
        /// Shared communication config: controller mode, CC line, CC-line capture stream
        /// (m_StrmSrv), stop flag, contract simulation and start/stop debug logging all come from
        /// it.
        /// </summary>
        PD_TesterCommCfg ObjCommunication = null;
        /// <summary>
        /// Overwritten in the constructor from ModuleHelper.DUTType. It decides which test groups
        /// ExecuteComplianceTest runs and which power role and port type the chunk test expects in
        /// DUT headers.
        /// </summary>
        public USBPDDeviceType DUTType = USBPDDeviceType.PD3_CABLE;
        double RpValu3A = 1.4;
        /// <summary>
        /// Set by GetSelectedComplianceTestCount at the start of each run; a value of 0 skips every
        /// test group, but the finally block still restores the tester.
        /// </summary>
        int m_iTestCntTotal = 0;
        List<PsTestSelection> PDOList = null;
        List<PowerProfile> Src_PDOs = null;
        /// <summary>
        /// Milliseconds passed to WaitFor after a message group is started, so the CC-line capture
        /// runs this long before message counts are checked.
        /// </summary>
        int m_captureDelay = 2000;
        bool IscableVCONN3v = false;

        public PD3_CTS_Factory(PD_TesterCommCfg objComm)
        {
            try
            {
                // The tester and helper are read from objComm once here, so later changes to
                // objComm.objTester are not picked up by this object.
                ObjCommunication = objComm;
                objTester = ObjCommunication.objTester;
                objHelper = ObjCommunication.objHelper;
                PDOList = new List<PsTestSelection>();
                Src_PDOs = new List<PowerProfile>();
                DUTType = ModuleHelper.DUTType;
                // Message, GoodCRC and VDM revision values are set before any controller
                // configuration change. ExecuteComplianceTest sets the message revision again
                // (with false) and the GoodCRC revision again before testing starts.
                objTester.SetTesterMsgRevNum(2, true);
                objTester.Configure_GoodCRC_SpecRev(0);
                objTester.SetVDMRevNum(1, true);

                // Only sink-brick and sink-host DUTs force the TesterPDC mode; other DUT types
                // keep the ControllerMode the config already holds.
                if (DUTType == USBPDDeviceType.PD3_SNK_BRICK || DUTType == USBPDDeviceType.PD3_SNK_HOST)
                    ObjCommunication.ControllerMode = ControllerConfigEnum.TesterPDC;

                // The configuration passes through Test_Debug, with a 500 ms wait after each
                // change, before the chosen ControllerMode is applied.
                objTester.SetControllerConfiguration(ControllerConfigEnum.Test_Debug);
                ObjCommunication.WaitFor(500);
                objTester.SetControllerConfiguration(ObjCommunication.ControllerMode);
                ObjCommunication.WaitFor(500);

                #region cc attach to detach
                // DRP_Try_SRC with a 1000 ms wait runs before the active CC line is read, so the
                // read happens after this attach attempt.
                objTester.SetControllerConfiguration(ControllerConfigEnum.DRP_Try_SRC);
                ObjCommunication.WaitFor(1000); 
                #endregion

                //Caluculate cc line using read register.
                var ActiveCCLine = objTester.GetCCLineActive();
                // Only a reported value of 2 switches CclinePDC to CC2; any other value leaves the
                // config's existing CC line setting unchanged.
                if (ActiveCCLine == 2)
                    ObjCommunication.CclinePDC = LSADC_Channel.CC2;
            }
            catch (Exception ex)
            {
                // Failures are logged and swallowed, so the object is still constructed even when
                // tester setup threw. Later calls then run on whichever fields were set before the
                // exception.
                FWAppObj.FWHost.WriteToDebugLogger(
                    DebugModeType.DEBUG_MODE_ERROR, "PD3_CTS_Factory-> " + "PD3_CTS_Factory()" + ex,
                    DebLogIdentifier.DEB_LOG_DEFAULT);
            }
        }

        /// <summary>
        /// Update count of selected Tests 
        /// </summary>
        /// <returns></returns>
        private int GetSelectedComplianceTestCount()
        {
            // Counts the selected tests and resets each one as it is counted, so results from an
            // earlier run are cleared before this run. If reading the list throws, the count
            // reached so far is returned after logging.
            var TotalCount = 0;

            try
            {
                List<TestCaseDetails> tempTestList = ModuleHelper.TestCaseList;

                for (int i = 0; i < tempTestList.Count; i++)
                {
                    if (tempTestList[i].IsSelected)
                    {
                        // Only selected tests are reset; unselected tests keep whatever results
                        // they already held.
                        tempTestList[i].Reset();
                        TotalCount++;
                    }
                }

            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(
                    DebugModeType.DEBUG_MODE_ERROR, "ComplianceFactoryRev3 : GetSelectedComplianceTestCount() -> ", ex);
            }

            return TotalCount;
        }

        /// <summary>
        /// Main Function for CTS (PD3)
        /// </summary>
        /// <returns></returns>
        public bool ExecuteComplianceTest()
        {
            // Holds the return value of the last group that assigned it, not a combined verdict.
            // For example, if SourceTestCases returns false and VDMTestCases later returns true,
            // the method returns true.
            bool result = false;
            // Gates the finally block; it is cleared only when prevalidation fails, so a run that
            // never started leaves the tester configuration untouched.
            bool restoreTester = true;

            try
            {
                //VALIDATE PRE-REQUIREMENTS FOR TEST RUN
                var isValid = ModuleHelper.PreValidation(PDAppMode.COMPLIANCE_TEST);

                // The return still passes through finally, but with restoreTester false nothing is
                // reset there.
                if (!isValid)
                {
                    restoreTester = false;
                    return result;
                }

                // Message revision, GoodCRC delay and GoodCRC revision are set before the test
                // count is taken, so they apply even when no test is selected.
                objTester.SetTesterMsgRevNum(2, false);
                objTester.ResetAllGcrcDelay_DisbleFeature();
                objTester.Configure_GoodCRC_SpecRev(0);

                //GET TOTAL COUNT FOR SELECTED TESTS
                m_iTestCntTotal = GetSelectedComplianceTestCount();

                // With zero selected tests no group runs, result stays false, and the finally
                // block still restores the tester.
                if (m_iTestCntTotal > 0)
                {
                    // The retry count is lowered to 3 for the run; the finally block sets it back
                    // to 30.
                    FWAppObj.FWHost.RTDataManager.m_retryCount = 3;

                    // Flag stays true for the whole run and is cleared in finally, including after
                    // a user stop or an exception.
                    ObjCommunication.IsPD3CTSrunning = true;

                    //SET TESTER TO DEFATUL STATE BEFORE RUNNING TEST
                    Configure_Tester_Default();
                    ObjCommunication.Devtype = DUTType;
                    // Sink capabilities are configured once, before the link-layer group, so every
                    // later group starts with the same sink capability setting.
                    objTester.SetSinkCapabilities(3, 5, 3, 12, 3, 20, 3);
                    //LINKLAYER TEST CASES
                    LinkLayerTestCases();

                    // Link-layer tests have already run for every DUT type; from here, cable DUTs
                    // take the else path and all others take the port path.
                    if (DUTType != USBPDDeviceType.PD3_CABLE)
                    {
                        //SRC TEST CASES
                        if (DUTType != USBPDDeviceType.PD3_SNK_BRICK && DUTType != USBPDDeviceType.PD3_SNK_HOST)
                        {
                            // For non-sink DUTs the swaps are set to idle before the source tests,
                            // which replaces the DR_SWAP_REJECT that Configure_Tester_Default
                            // applied.
                            objTester.SendPRSwap(PR_SWAP_ENUM.PR_SWAP_NONE_IDLE, false, false);
                            objTester.SendDRSwap(DR_SWAP_ENUM.DR_SWAP_NONE_IDLE);
                            objTester.SendVCONNSwap(VCONN_SWAP_ENUM.VCONN_SWAP_NONE_IDLE, false, false);
                            result = SourceTestCases();
                        }

                        // A user stop returns false straight away; the finally block still runs
                        // and restores the tester.
                        if (ObjCommunication.IsuserStopped())
                            return false;

                        //SNK TEST CASES
                        if (DUTType != USBPDDeviceType.PD3_SRC_BRICK && DUTType != USBPDDeviceType.PD3_SRC_HOST)
                        {
                            // Sink tests are skipped only for source-brick and source-host DUTs,
                            // so host-capable and HAB DUTs run both the source and the sink
                            // groups.
                            result = SinkTestCases();
                        }

                        if (DUTType == USBPDDeviceType.PD3_SNK_HOST || DUTType == USBPDDeviceType.PD3_HAB)
                        {
                            // PR_Swap tests run only for sink-host and HAB DUTs, after the sink
                            // group.
                            result = PR_Swap_test_cases();
                        }

                        if (ObjCommunication.IsuserStopped())
                            return false;
                        result = VDMTestCases();

                        // FR_Swap_Tests is called without storing its return, so after this point
                        // result comes from ConsistancyTestCases.
                        if (ObjCommunication.IsuserStopped())
                            return false;
                        //FRS
                        FR_Swap_Tests();

                        //CONSISTENCY
                        result = ConsistancyTestCases();

                        if (ObjCommunication.IsuserStopped())
                            return false;
                    }
                    else
                    {
                        //CABLE TEST CASES
                        result = CableTestCases();
                        // The cable path runs cable, VDM and consistency groups, with a stop check
                        // after each one.
                        if (ObjCommunication.IsuserStopped())
                            return false;
                        result = VDMTestCases();
                        if (ObjCommunication.IsuserStopped())
                            return false;
                        //CONSISTENCY
                        result = ConsistancyTestCases();

                        if (ObjCommunication.IsuserStopped())
                            return false;
                    }
                }

            }
            catch (Exception ex)
            {
                // An exception ends the run early; result keeps its last assigned value and the
                // finally block still restores the tester.
                FWAppObj.FWHost.WriteToDebugLogger(
                    DebugModeType.DEBUG_MODE_ERROR, "ComplianceFactoryRev3-> " + "ExecuteComplianceTest()" + ex,
                    DebLogIdentifier.DEB_LOG_DEFAULT);
            }
            
            finally
            {
                if (restoreTester)
                {
                    // Restores the retry count lowered at the start, returns the controller to
                    // Test_Debug, and resets unchunked extended-message support with the same
                    // arguments the chunk test uses on exit.
                    FWAppObj.FWHost.RTDataManager.m_retryCount = 30;
                    objTester.SetControllerConfiguration(ControllerConfigEnum.Test_Debug);
                    objTester.SetTesterUnChkExdMsgSupport(0, true, false);
                    ObjCommunication.IsPD3CTSrunning = false;
                }
            }
            return result;
        }

        /// <summary>
        /// this method is used to update PDC Error if Validate failed
        /// </summary>
        /// <param name="testEnum"></param>
        public void UpdatePDC_Fail(TestCaseHelper.ComplianceTestEnum testEnum, TestCaseHelper.ReturnStatus stat, bool UpdateStDebugLog = true, bool UpdateSpDebugLog = true)
        {
            try
            {
                // Writes the status into the first selected test whose enum matches, then stops.
                // If no selected test matches, nothing is written.
                for (int j = 0; j < ModuleHelper.TestCaseList.Count; j++)
                {
                    TestCaseHelper.TestCaseDetails obj = ModuleHelper.TestCaseList[j];

                    if (obj.IsSelected)
                    {
                        if (obj.TestCaseEnum == testEnum)
                        {
                            // The same flag, UpdateStDebugLog, gates both the start and the end
                            // log entries around the result update.
                            if (UpdateStDebugLog)
                            {
                                ObjCommunication.DebugLogging(obj.DisplayName, true,
                                                             DateTime.Now.ToLongTimeString(), obj, false);
                            }
                            // The verdict comes from stat.PDCtestRes and the description from
                            // stat.GetError(), so the test shows the contract failure reason.
                            obj.TestResultObject.UpdateTestResult(stat.PDCtestRes);
                            obj.TestResultObject.UpdateTestDesc(stat.GetError());
                            if (UpdateStDebugLog)
                            {
                                ObjCommunication.DebugLogging(obj.DisplayName, false,
                                                             DateTime.Now.ToLongTimeString(), obj, false);
                            }

                            break;
                        }
                    }
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        ///  Defautl tester configuration
        /// </summary>
        public void Configure_Tester_Default()
        {
            try
            {
                // Default state: back-to-back 20 V source/sink configuration, PR and VCONN swaps
                // idle, and DR swap set to reject. ExecuteComplianceTest calls it before the
                // link-layer group.
                objTester.SetControllerConfiguration(ControllerConfigEnum.Tester_SRC_20V_SNK_Back2Back);
                objTester.SendPRSwap(PR_SWAP_ENUM.PR_SWAP_NONE_IDLE, false, false);
                objTester.SendDRSwap(DR_SWAP_ENUM.DR_SWAP_REJECT);
                objTester.SendVCONNSwap(VCONN_SWAP_ENUM.VCONN_SWAP_NONE_IDLE, false, false);
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(
                    DebugModeType.DEBUG_MODE_ERROR, "PD3_CTS_Factory-> " + "Configure_Tester_Default()" + ex,
                    DebLogIdentifier.DEB_LOG_DEFAULT);
            }
        }

        /// <summary>
        /// Receiving chunked messages rev3 test cases
        /// </summary>
        /// <param name="testermode">PDC or PDP</param>
        /// <param name="soptyp">start of packet</param>
        /// <returns></returns>
        private FwMsgGrp Config_Receiver_Chunking(ControllerConfigEnum testermode, SOP_TYPE soptyp)
        {
            // Returns a group with one tester message; on an exception an empty group is returned
            // instead.
            FwMsgGrp rxlocalmsgGrp = new FwMsgGrp();
            try
            {
                FwMsgCfg item = new FwMsgCfg(true, true, soptyp, false);
                //@note: After physical communication is demonstrated, we want Tester to send Header, but not extended header
                byte[] extenchunktxdata = new byte[264];
                // The first four bytes are the header bytes of the extended message. The low five
                // bits of 0x9F are 0x1F, which matches the 31u passed below and the Header & 0x1F
                // check applied to the capture.
                extenchunktxdata[0] = 0x9F;
                extenchunktxdata[1] = 0xF1;
                // Only byte 1 depends on the tester mode: 0xF1 by default, 0xF0 when the tester
                // runs as TesterPDP.
                if (testermode == ControllerConfigEnum.TesterPDP)
                    extenchunktxdata[1] = 0xF0;
                extenchunktxdata[2] = 0x04;
                extenchunktxdata[3] = 0x81;
                int value = 0;
                // Fills the 260 payload bytes with a counter that wraps at 256. Traced: index 4
                // holds 0, index 259 holds 255, index 260 holds 0, and index 263 holds 3.
                for (int i = 0; i < 260; i++)
                {
                    extenchunktxdata[i + 4] = ((byte)value);
                    value = value + 1;
                    if (value == 256)
                        value = 0;
                }

                // The full 264-byte buffer is handed to the tester under message type 31, while
                // only its first part goes into the group message.
                objTester.ConfigExdMsgSettings(31u, extenchunktxdata, true);

                // 30 bytes are the four header bytes plus the first 26 payload bytes (0 to 25).
                byte[] txMsgData = new byte[30];
                for (int j = 0; j < 30; j++)
                {
                    txMsgData[j] = extenchunktxdata[j];
                }
                item.MsgHdrPld.AddRange(txMsgData);
                rxlocalmsgGrp.msgList.Add(item);
            }
            catch (Exception ex)
            {
                // On failure, tester communication is re-enabled and an empty group replaces the
                // partly built one.
                objTester.IsTesterCommEn = true;
                rxlocalmsgGrp = new FwMsgGrp();
                FWAppObj.FWHost.WriteToDebugLogger(
                    DebugModeType.DEBUG_MODE_ERROR, "PD3_CTS_Factory-> " + "Config_Receiver_Chunking()" + ex,
                    DebLogIdentifier.DEB_LOG_DEFAULT);
            }

            // IsTesterCommEn is set true on every exit path of this method.
            objTester.IsTesterCommEn = true;
            return rxlocalmsgGrp;
        }
        
        /// <summary>
        /// Chunked Messages Test Case
        /// </summary>
        /// <param name="testObj"></param>
        /// <returns></returns>
        public bool Receiving_chunked_extended_message(TestCaseDetails testObj, ControllerConfigEnum testermode, SOP_TYPE soptyp = SOP_TYPE.SOP_TYPE_SOP)
        {
            // The test verdict is written into testObj.TestResultObject; the returned bool is
            // separate from that verdict.
            bool result = false;
            try
            {
                //CONFIGURE PDCONTROLLER
                objTester.SetTesterUnChkExdMsgSupport(0, false, true);
                // Unchunked extended-message support is turned off before the group is built. It
                // is set back with (0, true, false) after the checks, in the catch, and before the
                // final stop.
                FwMsgGrp localmsgGrp = Config_Receiver_Chunking(testermode, soptyp);


                bool Extntxfound = false;
                PDMessage ExtnextendedData = null;
                int startextnchunkposition = 0;

                // Non-cable DUTs get a simulated contract; cable DUTs take the attach path in the
                // else branch.
                if (DUTType != USBPDDeviceType.PD3_CABLE)
                {
                    #region SIMULATE PD CONTRACT AND VERIFY PRE-REQUISITES
                    // m_databuffer_PDC is read right after Enable_Disable_SinkTxOK, so the bytes
                    // added are whatever that call left in the buffer.
                    var localmsg = new FwMsgCfg(false, true, SOP_TYPE.SOP_TYPE_SOP, true);
                    objTester.Enable_Disable_SinkTxOK(true);
                    localmsg.MsgHdrPld.AddRange(objTester.m_databuffer_PDC);
                    localmsgGrp.msgList.Add(localmsg);

                    var Spec_profile = new Configure_PDC(1, 0.5, 0.5, 5);
                    // The contract profile disables unchunked extended support, so the DUT is
                    // expected to handle the tester's message in chunks.
                    Spec_profile.SetUnchunkedExtnSupp = false;
                    var stat = ObjCommunication.SimulatePDContract(testermode, RpValue.RpValue56, localmsgGrp, Spec_profile,
                                              testObj.DisplayName, true);


                    // On contract failure the status is copied into the test, the capture is
                    // stopped with the packet list added, and the method returns at once.
                    if (!(stat.Status))
                    {
                        testObj.TestResultObject.UpdateTestResult(stat.PDCtestRes);
                        testObj.TestResultObject.UpdateTestDesc(stat.GetError());
                        ObjCommunication.Stop_Service(testObj.DisplayName, true, testObj);
                        return false;
                    }
                    #endregion
                }
                else
                {
                    // Cable path: attach, start the capture stream, load the group as test
                    // messages, switch to TesterVconnReceiverPDP, wait m_captureDelay, then check
                    // message counts. InitGrpmsgs uses the same sequence.
                    CableTesterModeSimulate_Attach();
                    ObjCommunication.Start_Service(testObj.DisplayName, null);
                    localmsgGrp.cfgType = FwMsgCfgType.MsgType_Test;
                    objTester.ConfigGroupMsgs(localmsgGrp, FwMsgGroupCategory.LEGACY_OTHERS);
                    objTester.SetControllerConfiguration(ControllerConfigEnum.TesterVconnReceiverPDP);
                    ObjCommunication.WaitFor(m_captureDelay);
                    ObjCommunication.VerifyChangeInMsgCount(2, 4, 2);
                    }

                #region VERIFY DUT RESPONSES FROM CC LINE CAPTURE
                // Finds a tester-sent extended message with type bits 0x1F. When a GoodCRC and
                // then a further message follow it, that message is taken as the DUT's reply and
                // the scan stops. Example: [tester extended, GoodCRC, Chunk_Request] gives a
                // Chunk_Request reply with start position 0. Without a GoodCRC the scan moves on,
                // and Extntxfound stays true.
                for (int i = 0; i < ObjCommunication.m_StrmSrv.GetCCLineMsg.Count; i++)
                {
                    if (ObjCommunication.m_StrmSrv.GetCCLineMsg[i].msgType == MsgType.Extended &&
                        ObjCommunication.m_StrmSrv.GetCCLineMsg[i].IsTesterMsg == true &&
                        (ObjCommunication.m_StrmSrv.GetCCLineMsg[i].Header & 0x1F) == 0x1F)
                    {
                        Extntxfound = true;
                        startextnchunkposition = i;
                        int nextposition = i + 1;
                        if (nextposition < ObjCommunication.m_StrmSrv.GetCCLineMsg.Count)
                        {
                            // Next should be the GoodCRC
                            // And the Message Chunk follows that onwards if supported by DUT
                            if (ObjCommunication.m_StrmSrv.GetCCLineMsg[nextposition].msgType == MsgType.GoodCRC)
                            {
                                nextposition = nextposition + 1;
                                if (nextposition < ObjCommunication.m_StrmSrv.GetCCLineMsg.Count)
                                {
                                    ExtnextendedData = ObjCommunication.m_StrmSrv.GetCCLineMsg[nextposition];
                                    break;
                                }
                            }
                        }
                    }
                }

                // Expected tester message: extended, sent by the tester, chunk number 0, with the
                // given SOP type.
                ValidateMsgSeq extnvalidmsgseq = new ValidateMsgSeq(MsgType.Extended, true, 0,
                                                                    soptyp, 0, MsgTypeSec.Extended_Message_Chunking_Support);

                if (ExtnextendedData != null)
                {
                    // Only an Extended or Chunk_Request reply is accepted; any other type fails
                    // with its declared name.
                    if (ExtnextendedData.msgType == MsgType.Extended ||
                        ExtnextendedData.msgType == MsgType.Chunk_Request)
                    {
                        ValidateMsgSeq localextnvalidmsg = new ValidateMsgSeq(ExtnextendedData.msgType,
                                                         false, 0, soptyp, 0,
                                                         MsgTypeSec.Extended_Message_Chunking_Support);
                        // The message sequence is validated first, and timing or chunk checks run
                        // only when it passes.
                        if (objHelper.ValidatePDmsg_VDMmsgSeq(
                            testObj.TestResultObject, ObjCommunication.m_StrmSrv.GetCCLineMsg,
                            extnvalidmsgseq, localextnvalidmsg, false, false, false, false))
                        {
                            // A Chunk_Request reply gets a single response-time check, measured
                            // from the tester message found at startextnchunkposition.
                            if (ExtnextendedData.msgType == MsgType.Chunk_Request)
                            {
                                objHelper.ValidateResponseTime_Msgpck(testObj.TestResultObject,
                                                                     ObjCommunication.m_StrmSrv.GetCCLineMsg,
                                                                     extnvalidmsgseq, localextnvalidmsg, -1, 40, false, startextnchunkposition);
                            }
                            else
                            {
                                // Here the DUT requested chunked messages, so every chunk request sent by the DUT is verified

                                int receivechunkcount = 0;

                                // Every DUT-sent extended message with type bits 0x1F in the
                                // capture counts as one chunk, in capture order.
                                for (int i = 0; i < ObjCommunication.m_StrmSrv.GetCCLineMsg.Count; i++)
                                {
                                    if (ObjCommunication.m_StrmSrv.GetCCLineMsg[i].msgType == MsgType.Extended &&
                                        ObjCommunication.m_StrmSrv.GetCCLineMsg[i].IsTesterMsg == false &&
                                        (ObjCommunication.m_StrmSrv.GetCCLineMsg[i].Header & 0x1F) == 0x1F)
                                    {
                                        // The expected DUT message carries the current count as
                                        // its chunk number. After each match, the count rises and
                                        // the expected tester message moves to that chunk number.
                                        // Traced: the first DUT chunk is 0 with header check 1,
                                        // the second is 1 with check 2.
                                        var localextnvalidmsg2 =
                                            new ValidateMsgSeq(ExtnextendedData.msgType, false, receivechunkcount, soptyp, 0,
                                                               MsgTypeSec.Extended_Message_Chunking_Support);

                                        var localdata = ObjCommunication.m_StrmSrv.GetCCLineMsg[i];
                                        // localdata is read from the same list entry that just
                                        // matched, so this branch runs only if the list holds a
                                        // null entry.
                                        if (localdata != null)
                                        {
                                            if (objHelper.ValidateResponseTime_Msgpck(testObj.TestResultObject,
                                                                     ObjCommunication.m_StrmSrv.GetCCLineMsg,
                                                                     extnvalidmsgseq, localextnvalidmsg2, 15, -1, false, startextnchunkposition))
                                            {
                                                // Expected header roles: SINK/UFP by default,
                                                // SOURCE/DFP when the tester runs as TesterPDP, and
                                                // CABLE_PLUG for a cable DUT, which overrides both.
                                                Port_Power_Role powerRole = Port_Power_Role.SINK;
                                                PD_PORT_Type portType = PD_PORT_Type.UFP;
                                                if (testermode == ControllerConfigEnum.TesterPDP)
                                                {
                                                    powerRole = Port_Power_Role.SOURCE;
                                                    portType = PD_PORT_Type.DFP;
                                                }
                                                if (DUTType == USBPDDeviceType.PD3_CABLE)
                                                {
                                                    powerRole = Port_Power_Role.CABLE_PLUG;
                                                    portType = PD_PORT_Type.CABLE_PLUG;
                                                }

                                                objHelper.Validate_MsgHeader(testObj.TestResultObject, localdata,
                                                                             powerRole, portType, true, false, true);

                                                objHelper.Validate_ExtendedHeader(testObj.TestResultObject, localdata, 1,
                                                                                  Request_chk.Request_Chunk,
                                                                                  receivechunkcount + 1, 0, true,
                                                                                  ObjCommunication.IsDUTUnChunked, -1);
                                            }
                                        }
                                        else
                                        {
                                            testObj.TestResultObject.UpdateTestResult(TestResult.Fail);
                                            testObj.TestResultObject.UpdateTestDesc("DUT missed Chunk No. " + (receivechunkcount+1) + " out of 10 Chunks"); 
                                        }
                                        receivechunkcount++;
                                        extnvalidmsgseq = new ValidateMsgSeq(MsgType.Extended, true, receivechunkcount, soptyp, 0,
                                                                    MsgTypeSec.Extended_Message_Chunking_Support);
                                    }
                                 }

                                // Fewer than 9 counted chunks fails the test; 9 or more pass this
                                // check. For example, 8 counted gives a Fail with "8" in the
                                // description.
                                if (receivechunkcount < 9)
                                {
                                    testObj.TestResultObject.UpdateTestResult(TestResult.Fail);
                                    testObj.TestResultObject.UpdateTestDesc("No.of Chunks Dut Requested :" + receivechunkcount +
                                                                            " ,but expected to request 10 Chunks");
                                }
                            }
                        }
                    }
                    else
                    {
                        testObj.TestResultObject.UpdateTestResult(TestResult.Fail);
                        testObj.TestResultObject.UpdateTestDesc("DUT Sent invalid message " + ExtnextendedData.msgType.DeclaredName());
                    }
                }
                else
                {
                    // No reply was found. If no tester message was found either, the capture
                    // itself failed and the result is Incomplete. A cable DUT gets a Warning or a
                    // Fail, and any other DUT fails.
                    if (!Extntxfound)
                    {
                        testObj.TestResultObject.UpdateTestResult(TestResult.Incomplete);
                        testObj.TestResultObject.UpdateTestDesc(
                            "Could not able to capture the signal, please verify setup and try again");
                    }
                    else if (DUTType == USBPDDeviceType.PD3_CABLE)
                    {
                        // The Warning set here is rewritten by the dutMsgFound check below.
                        testObj.TestResultObject.UpdateTestResult(TestResult.Warning);
                        testObj.TestResultObject.UpdateTestDesc("DUT not responded for Chunk msg");

                        bool dutMsgFound = false;
                        // Any message not sent by the tester counts, whatever its type, including
                        // a GoodCRC.
                        for (int i = 0; i < ObjCommunication.m_StrmSrv.GetCCLineMsg.Count; i++)
                        {
                            if (!ObjCommunication.m_StrmSrv.GetCCLineMsg[i].IsTesterMsg)
                                dutMsgFound = true;
                        }

                        if (dutMsgFound)
                        {
                            testObj.TestResultObject.UpdateTestResult(TestResult.Warning);
                            testObj.TestResultObject.UpdateTestDesc("DUT not responded for Chunk msg");
                        }
                        else
                        {
                            testObj.TestResultObject.UpdateTestResult(TestResult.Fail);
                            testObj.TestResultObject.UpdateTestDesc("No GoodCRC message received from DUT");
                        }
                    }
                    else
                    {
                        testObj.TestResultObject.UpdateTestResult(TestResult.Fail);
                        testObj.TestResultObject.UpdateTestDesc("DUT not responded for Chunk msg");
                    }
                }

                #endregion
                objTester.SetTesterUnChkExdMsgSupport(0, true, false);
            }
            catch (Exception ex)
            {
                // After an exception the support setting is restored here and again below, and the
                // final Stop_Service still runs.
                objTester.SetTesterUnChkExdMsgSupport(0, true, false);
                result = false;
                FWAppObj.FWHost.WriteToDebugLogger(
                    DebugModeType.DEBUG_MODE_ERROR,
                    "ComplianceFactoryRev3-> " + "SRC3_E25_Receiving_chunked_extended_message()" + ex,
                    DebLogIdentifier.DEB_LOG_DEFAULT);
            }
            objTester.SetTesterUnChkExdMsgSupport(0, true, false);
            // Stops the capture for this test with the packet list added to the results.
            ObjCommunication.Stop_Service(testObj.DisplayName, true, testObj);
            return result;
        }
        
        public int GetProtCaptureIndex()
        {
            // Returns the current row count of the PacketList results table, or -1 if the table
            // cannot be read.
            int index = -1;
            try
            {
                index = (int)FWAppObj.FWHost.ResultsKeeper.GetTable("PacketList").GetTotalRows();
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(
                    DebugModeType.DEBUG_MODE_ERROR, "ComplianceTest : UpdateProtCaptureIndexIntoTest() -> ", ex);
            }
            return index;
        }
        
        /// <summary>
        /// Sinking Port Attach
        /// </summary>
        /// <returns></returns>
        private FwMsgCfg ConfigureAttach()
        {
            // Builds one SOP message with the two bytes shown and a 1000 ms receive-expect timer.
            // Returns null if construction throws.
            FwMsgCfg localcfgMsg = null;
            try
            {
                localcfgMsg = new FwMsgCfg(false, false, SOP_TYPE.SOP_TYPE_SOP, true);
                localcfgMsg.RxExpTimer = 1000;
                byte[] msgHdrPld = new byte[] { 0x18, 0x01 };
                localcfgMsg.MsgHdrPld.AddRange(msgHdrPld);
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(
                    DebugModeType.DEBUG_MODE_ERROR,
                    "PD3_CTS_Factory-> " + "ConfigureAttach()" + ex, DebLogIdentifier.DEB_LOG_DEFAULT);
            }
            return localcfgMsg;
        }

        private FwMsgCfg ConfigureDetach()
        {
            // Same two-byte message as ConfigureAttach but with second byte 0x00, and a 1000 ms
            // transmit timer instead of a receive timer.
            FwMsgCfg localcfgMsg = null;
            try
            {
                localcfgMsg = new FwMsgCfg(false, false, SOP_TYPE.SOP_TYPE_SOP, true);
                byte[] msgHdrPld = new byte[] { 0x18, 0x00 };

                localcfgMsg.TxTimer = 1000;
                localcfgMsg.MsgHdrPld.AddRange(msgHdrPld);
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(
                    DebugModeType.DEBUG_MODE_ERROR, "PD3_CTS_Factory-> " + "ConfigureDetach()" + ex,
                    DebLogIdentifier.DEB_LOG_DEFAULT);
            }
            return localcfgMsg;
        }

        private FwMsgCfg ConfigureLSADCStop()
        {
            FwMsgCfg localcfgMsg = null;
            try
            {
                // Tester communication is off while ConfigLSADC_StartStop runs, and the bytes left
                // in m_databuffer_PDC become this message's payload. Communication is turned back
                // on on every path.
                objTester.IsTesterCommEn = false;
                localcfgMsg = new FwMsgCfg(false, false, SOP_TYPE.SOP_TYPE_SOP, true);
                objTester.ConfigLSADC_StartStop(false, false, false);
                // AddRange copies the buffer's current elements into the message, so later writes
                // to m_databuffer_PDC do not change this message.
                byte[] msgHdrPld = objTester.m_databuffer_PDC;
                localcfgMsg.TxTimer = (10);
                localcfgMsg.MsgHdrPld.AddRange(msgHdrPld);
                objTester.IsTesterCommEn = true;
            }
            catch (Exception ex)
            {
                objTester.IsTesterCommEn = true;
                FWAppObj.FWHost.WriteToDebugLogger(
                    DebugModeType.DEBUG_MODE_ERROR, "PD3_CTS_Factory-> " + "ConfigureLSADCStop()" + ex,
                    DebLogIdentifier.DEB_LOG_DEFAULT);
            }
            objTester.IsTesterCommEn = true;
            return localcfgMsg;
        }

        public bool SimulatePDContractandInitMsgs(TestCaseDetails testObj, ControllerConfigEnum testermode, bool IsunChunked, bool IsStreamerstart)
        {
            // Returns true only when the contract simulation reports success. On failure the
            // status is copied into the test and the capture is stopped.
            bool result = false;
            try
            {
                #region SIMULATE PD CONTRACT AND VERIFY PRE-REQUISITES
                // No extra message group is passed; the profile is built from IsunChunked, and the
                // test is named by its enum's declared name rather than its display name.
                var stat = ObjCommunication.SimulatePDContract(testermode, RpValue.RpValue56, null, new Configure_PDC(IsunChunked),
                                          testObj.TestCaseEnum.DeclaredName(), true, null, IsStreamerstart);
          
                if (stat.Status)
                {
                    result = true;
                }
                else
                {
                      testObj.TestResultObject.UpdateTestResult(stat.PDCtestRes);
                      testObj.TestResultObject.UpdateTestDesc(stat.GetError());
                    // With a null group, InitGrpmsgs configures nothing and only stops the
                    // capture, if the CC-line thread exists.
                    InitGrpmsgs(null, testObj, true);
                }
                #endregion
            }
            catch (Exception ex)
            {
                result = false;
                FWAppObj.FWHost.WriteToDebugLogger(
                    DebugModeType.DEBUG_MODE_ERROR, "PD3_CTS_Factory-> " + "SimulatePDContractandInitMsgs()" + ex,
                    DebLogIdentifier.DEB_LOG_DEFAULT);
            }
            return result;
        }
        public bool InitGrpmsgs(FwMsgGrp msggrp, TestCaseDetails testObj, bool IsaddpktList = true, bool isStreamerstop = true)
        {
            bool result = false;
            try
            {
                // A null group skips all tester configuration.
                if ((msggrp) != null)
                {
                    // The message count is read before the group is loaded, and
                    // VerifyChangeInMsgCount checks it after m_captureDelay has passed.
                    ObjCommunication.GetMsgCount(1);
                    msggrp.cfgType = FwMsgCfgType.MsgType_Test;
                    objTester.ConfigGroupMsgs(msggrp, FwMsgGroupCategory.LEGACY_OTHERS);
                    objTester.SetControllerConfiguration(ControllerConfigEnum.TesterVconnReceiverPDP);
                    ObjCommunication.WaitFor(m_captureDelay);

                    ObjCommunication.VerifyChangeInMsgCount(3, 4, 2);
                }
                else
                    result = false;
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(
                    DebugModeType.DEBUG_MODE_ERROR, "PD3_CTS_Factory-> " + "InitGrpmsgs()" + ex,
                    DebLogIdentifier.DEB_LOG_DEFAULT);
                result = false;
            }
            // The result is true only when this stop branch runs, whether or not a group was
            // configured. The non-short-circuit & evaluates both operands.
            if ((isStreamerstop) & (ObjCommunication.m_StrmSrv.m_CClinethread != null))
            {
                ObjCommunication.Stop_Service(testObj.DisplayName, IsaddpktList, testObj);
                result = true;
            }

            return result;
        }

    

        /// <summary>
        /// Verify PR_SWAP response from DUT
        /// </summary>
        /// <returns></returns>
        public PDMessage Verify_PR_Swap_Response(List<PDMessage> MsgList)
        {
            // Returns the DUT's reply to the tester's PR_Swap, or null if none is found. The loop
            // runs to the end of the list, so the last matching reply wins.
            PDMessage localdata = null;
            try
            {
                for (int i = 0; i < MsgList.Count; i++)
                {
                    // Look for PR_Swap sent by the tester
                    if (MsgList[i].msgType == MsgType.PR_Swap && 
                        MsgList[i].IsTesterMsg == true && 
                        MsgList[i].sopType == SOP_TYPE.SOP_TYPE_SOP)
                    {
                        int responseIndex = i + 1;
                        if (responseIndex < MsgList.Count)
                        {
                            // When the next message is another PR_Swap on SOP, from either side,
                            // this PR_Swap is skipped.
                            if (MsgList[responseIndex].msgType == MsgType.PR_Swap && 
                                MsgList[responseIndex].sopType == SOP_TYPE.SOP_TYPE_SOP)
                                continue;

                            if (MsgList[responseIndex].msgType == MsgType.GoodCRC && 
                                MsgList[responseIndex].sopType == SOP_TYPE.SOP_TYPE_SOP)
                            {
                                responseIndex = responseIndex + 1;
                                if (responseIndex < MsgList.Count)
                                {
                                    // A Wait response is skipped, the search continues after it
                                    if (MsgList[responseIndex].msgType == MsgType.Wait &&
                                        MsgList[responseIndex].sopType == SOP_TYPE.SOP_TYPE_SOP)
                                    {
                                        // Setting i to the Wait's index makes the loop resume
                                        // right after it. Traced: [PR_Swap(t), GoodCRC, Wait,
                                        // PR_Swap(t), GoodCRC, Accept] jumps to 2, then finds
                                        // Accept at index 5.
                                        i = responseIndex;
                                    }
                                    else if (!MsgList[responseIndex].IsTesterMsg)
                                    {
                                        // A tester-sent message after the GoodCRC is not taken as
                                        // a response.
                                        localdata = MsgList[responseIndex];
                                    }
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(
                    DebugModeType.DEBUG_MODE_ERROR,
                    "PD3_CTS_Factory-> " + "Verify_PR_Swap_Response()" + ex,
                    DebLogIdentifier.DEB_LOG_DEFAULT);
            }
            return localdata;
        }
                
        #region LINK LAYER TEST CASES

        public bool LinkLayerTestCases()
        {
            // Returns true after a full pass even when tests fail, because verdicts live in each
            // test's result object. It returns false on a user stop or an exception.
            bool result = false;
            try
            {
                for (int i = 0; i < ModuleHelper.TestCaseList.Count; i++)
                {
                    TestCaseDetails TestObj = ModuleHelper.TestCaseList[i];
                    if (TestObj.IsSelected)
                    {
                        // Every selected test in the full list goes through the VIF check, not
                        // only link-layer tests; a failed check skips that test.
                        var VIFCheck = PD3_VIF_Check(TestObj.TestResultObject);
                        if (!VIFCheck)
                        {
                            continue;
                        }

                        // The stop check runs before each selected test, after its VIF check.
                        if (ObjCommunication.IsuserStopped())
                            return false;
                        // Each matching test runs between a start and an end debug log entry. A
                        // test's enum matches at most one of these checks.
                        if (TestObj.TestCaseEnum == ComplianceTestEnum.LL3_E1_GoodCRC_Spec_Rev_compat)
                        {
                            ObjCommunication.DebugLogging(TestObj.DisplayName, true,
                                                 DateTime.Now.ToLongTimeString(), TestObj, false);
                            LL3_E1_GoodCRC_Specification_Revision_compatibility(TestObj);
                            ObjCommunication.DebugLogging(TestObj.DisplayName, false,
                                                 DateTime.Now.ToLongTimeString(), TestObj, false);
                        }
                        if (TestObj.TestCaseEnum == ComplianceTestEnum.LL3_E2_Retransmission)
                        {
                            ObjCommunication.DebugLogging(TestObj.DisplayName, true,
                                                 DateTime.Now.ToLongTimeString(), TestObj, false);
                            LL3_E2_Retransmission(TestObj);
                            ObjCommunication.DebugLogging(TestObj.DisplayName, false,
                                                 DateTime.Now.ToLongTimeString(), TestObj, false);
                        }
                        if (TestObj.TestCaseEnum == ComplianceTestEnum.LL3_E3_GoodCRC_Compatibility_with_PD2)
                        {
                            ObjCommunication.DebugLogging(TestObj.DisplayName, true,
                                                 DateTime.Now.ToLongTimeString(), TestObj, false);
                            LL3_E3_GoodCRC_Compatibility_with_PD2(TestObj);
                            ObjCommunication.DebugLogging(TestObj.DisplayName, false,
                                                 DateTime.Now.ToLongTimeString(), TestObj, false);
                        }
                       
                    }
                }
                result = true;
            }
            catch (Exception ex)
            {
                result = false;
                FWAppObj.FWHost.WriteToDebugLogger(
                    DebugModeType.DEBUG_MODE_ERROR,
                    "PD3_CTS_Factory-> " + "LinkLayerTestCases()" + ex,
                    DebLogIdentifier.DEB_LOG_DEFAULT);
            }
            return result;
        }

        #endregion
    }
}
