/*
 * Runs three USB PD link-layer compliance checks on the device under test (DUT): how it reacts to
 * GoodCRC replies with changed spec revisions, how many times it retransmits an unanswered
 * message, and which spec revision it writes into its own GoodCRC replies. Each test follows the
 * same order: configure the shared objTester, establish a contract or cable attach through
 * ObjCommunication, and wait for traffic. It then scans the CC-line messages that
 * ObjCommunication.m_StrmSrv has captured and writes Pass, Fail or Review into
 * testObj.TestResultObject. Code placed after each try/catch restores tester settings and calls
 * Stop_Service on every path, including after a logged exception, so the next test starts from
 * default revisions.
 */
using System;
using System.IO.Ports;
using System.Collections.Generic;
using System.Windows.Forms;
using BeltaRex;
using AppFrameWork;
using System.Threading;
using TestCaseHelper;
using SelvaDex;

namespace USB_PDModule
{
    public partial class PD3_CTS_Factory
    {
        #region Test Case Compliance Tests

        /// <summary>
        /// Raises the spec revision in the tester's GoodCRC replies in two steps, first to 1 and
        /// then to 2. It then checks whether the DUT still resends its message after each GoodCRC.
        /// VerifyGoodCRCresponse is called up to three times, and each call starts one past the
        /// position the previous call returned. A repeat of the same message type right after a
        /// matched GoodCRC is a Fail, a different next message is a Pass, and a missing match or
        /// missing next message is a Review. The verdict goes to the test result object, not the
        /// return value.
        /// </summary>
        public bool LL3_E1_GoodCRC_Specification_Revision_compatibility(TestCaseDetails testObj)
        {
            bool bRetVal = false;
            try
            {
                string sTestDesc = "";
                // Cable DUTs skip the whole check and leave the result untouched, but the restore
                // steps after the catch still run for them.
                if (DUTType != USBPDDeviceType.USB_DEVICE_TYPEC_CABLE)
                {
                    // Only host and device Type-C DUTs switch to HOST_MODE. Every other non-cable
                    // type keeps NOT_SET, and the same condition later picks the message type to
                    // look for.
                    ControllerConfigEnum cablePowerMode = ControllerConfigEnum.NOT_SET;
                    if (DUTType == USBPDDeviceType.USB_HOST_TYPEC || DUTType == USBPDDeviceType.USB_DEVICE_TYPEC)
                        cablePowerMode = ControllerConfigEnum.HOST_MODE;

                    // The mode is stored on the communication object and the same value is also
                    // passed straight into SimulatePDContract below.
                    ObjCommunication.ControllerMode = cablePowerMode;//Set Controller configuration
                    // The test starts from revision 0. The later steps raise it to 1 and then 2,
                    // it is set back to 0 right after the capture wait, and the code after the
                    // catch sets 0 again so an exception cannot leave a raised value behind.
                    objTester.Configure_GoodCRC_SpecRev(0);//Set the GoodCrc MessageWithVersion number to PD2

                    #region Send DR Swap
                    objTester.SendDRSwap(DR_SWAP_ENUM.SEND_DR_SWAP);
                    #endregion Send DR Swap

                    // The contract is simulated with a ChunkVdm configuration. If Status comes
                    // back false, nothing below runs, and the else branch copies the contract's
                    // own result and error text into the test result.
                    ReturnStatus retVal = ObjCommunication.SimulatePDContract(cablePowerMode, RpValue.Rp_1_5A, null,
                                                            new Configure_PDC(MsgType.ChunkVdm), testObj.DisplayName, true, null, true, 2, 8, false);
                    if (retVal.Status)
                    {
                        // Tester communication is turned on for the reconfiguration steps, whereas
                        // the retransmission test turns it off while it builds its message group.
                        objTester.IsTesterCommEn = true;
                        // Fixed 2000 ms sleeps separate each step, so this block holds the thread
                        // for about eight seconds before the capture wait starts.
                        Thread.Sleep(2000);
                        // Each revision change uses the same three steps: switch the tester to
                        // accept PD messages, change the GoodCRC spec revision, then switch it to
                        // send GoodCRC. This is done once for revision 1 and once for revision 2.
                        objTester.SetControllerConfiguration(ControllerConfigEnum.TESTER_CAN_ACCEPT_PDMSGS);
                        objTester.Configure_GoodCRC_SpecRev(1);
                        Thread.Sleep(2000);
                        objTester.SetControllerConfiguration(ControllerConfigEnum.TESTER_SENDS_GOODCRC_FORPDMSGS);

                        Thread.Sleep(2000);
                        objTester.SetControllerConfiguration(ControllerConfigEnum.TESTER_CAN_ACCEPT_PDMSGS);
                        objTester.Configure_GoodCRC_SpecRev(2);
                        Thread.Sleep(2000);
                        objTester.SetControllerConfiguration(ControllerConfigEnum.TESTER_SENDS_GOODCRC_FORPDMSGS);
                        ObjCommunication.WaitFor(m_captureDelay);//It actively waits for dCaptureTime seconds
                        #region Wait Until messages are received for CTS_RETRY_SENDING_COUNTER*tRetry+tTimeout
                        // This runs after the fixed capture wait, so the captured list read below
                        // already holds the traffic from both revision changes.
                        ObjCommunication.VerifyChangeInMsgCount(4, 24, 1);
                        #endregion Wait Until messages are received
                        // The GoodCRC revision is reset before analysis, because the checks below
                        // only read the captured list and no longer need the raised setting.
                        objTester.Configure_GoodCRC_SpecRev(0);

                        // This is the DUT message expected after each GoodCRC. It is DC_Supply for
                        // host and device Type-C DUTs and Dummy_3 otherwise, decided by the same
                        // condition as the controller mode.
                        MsgType msgType = MsgType.Dummy_3;
                        if (DUTType == USBPDDeviceType.USB_HOST_TYPEC || DUTType == USBPDDeviceType.USB_DEVICE_TYPEC)
                        {
                            msgType = MsgType.DC_Supply;
                        }
                        #region Verify retry from initiator.
                        //DUT initiated message will be retried with PDR2 specrev.
                        int index = 0;
                        bool newSpecrev = false;
                        // Searches the captured CC list from position 0 for the tester GoodCRC
                        // that follows msgType. It returns the found position in index and reports
                        // through newSpecrev whether the revision criterion was met; only a true
                        // flag leads on to the retry check.
                        PDMessage tPDMsg = objHelper.VerifyGoodCRCresponse(ObjCommunication.m_StrmSrv.GetCCLineMsg, msgType, 0, true, out index,
                                                                                                out newSpecrev, true);
                        if (newSpecrev)
                        {
                            // The bounds check guards the read at index + 1. When the matched
                            // message is the last one captured, the test is set to Review instead
                            // of reading past the list.
                            if (index + 1 < ObjCommunication.m_StrmSrv.GetCCLineMsg.Count)
                            {
                                //Should initiate retransmission count 2 min
                                if (ObjCommunication.m_StrmSrv.GetCCLineMsg[index + 1].msgType == msgType)
                                {
                                    // The first attempt records a Fail with three separate calls.
                                    // The second and third attempts use MapPacketDetail_PD3, which
                                    // takes the packet, description and verdict in one call.
                                    testObj.TestResultObject.UpdateTestResult(TestResult.Fail);
                                    testObj.TestResultObject.UpdateTestDesc("DUT ignores tester GoodCRC and retrying message{" + msgType.DeclaredName() + "} ");
                                    PDMessage nextMsg = ObjCommunication.m_StrmSrv.GetCCLineMsg[index + 1];
                                    testObj.TestResultObject.MapPacketDetails(nextMsg, testObj.TestResultObject);
                                }
                                else
                                    testObj.TestResultObject.UpdateTestResult(TestResult.Pass);

                                #region Check sec attempt
                                // The search restarts one past the previous match so the same
                                // GoodCRC is not found again, and index is overwritten through the
                                // out parameter. For example, a first match at 5 makes this call
                                // start at 6, and if it matches at 9 the third call starts at 10.
                                tPDMsg = objHelper.VerifyGoodCRCresponse(ObjCommunication.m_StrmSrv.GetCCLineMsg, msgType, index + 1,
                                                                            true, out index, out newSpecrev, true);
                                if (newSpecrev)
                                {
                                    if (index + 1 < ObjCommunication.m_StrmSrv.GetCCLineMsg.Count)
                                    {
                                        //Should initiate retransmission count 3
                                        if (ObjCommunication.m_StrmSrv.GetCCLineMsg[index + 1].msgType == msgType)
                                        {
                                            sTestDesc = "DUT ignores tester GoodCRC and retrying message{" + msgType.DeclaredName() + "} ";
                                            PDMessage nextMsg = ObjCommunication.m_StrmSrv.GetCCLineMsg[index + 1];
                                            testObj.TestResultObject.MapPacketDetail_PD3(nextMsg, sTestDesc, TestResult.Fail);
                                        }
                                        else
                                            testObj.TestResultObject.UpdateTestResult(TestResult.Pass);
                                        #region Check third attempt
                                        // This is the third and last attempt. Its start also comes
                                        // from the index returned by the second call.
                                        tPDMsg = objHelper.VerifyGoodCRCresponse(ObjCommunication.m_StrmSrv.GetCCLineMsg, msgType, index + 1,
                                                                                    true, out index, out newSpecrev, true);
                                        if (newSpecrev)
                                        {
                                            if (index + 1 < ObjCommunication.m_StrmSrv.GetCCLineMsg.Count)
                                            {
                                                //Should initiate retransmission count 4
                                                if (ObjCommunication.m_StrmSrv.GetCCLineMsg[index + 1].msgType == msgType)
                                                {
                                                    sTestDesc = "DUT ignores tester GoodCRC and retrying message{" + msgType.DeclaredName() + "} ";
                                                    PDMessage nextMsg = ObjCommunication.m_StrmSrv.GetCCLineMsg[index + 1];
                                                    testObj.TestResultObject.MapPacketDetail_PD3(nextMsg, sTestDesc, TestResult.Fail);
                                                }
                                                else
                                                    testObj.TestResultObject.UpdateTestResult(TestResult.Pass);
                                            }
                                        }
                                        else
                                        {
                                            // A failed revision match at any of the three
                                            // attempts, or a missing next message, gives Review
                                            // with the same wording, so the operator is sent to
                                            // the protocol capture.
                                            testObj.TestResultObject.UpdateTestResult(TestResult.Review);
                                            testObj.TestResultObject.UpdateTestDesc("Could not find expected messages, check protocol capture and re-run if required");
                                        }
                                        #endregion Check third attempt
                                    }
                                    else
                                    {
                                        testObj.TestResultObject.UpdateTestResult(TestResult.Review);
                                        testObj.TestResultObject.UpdateTestDesc("Could not find expected messages, check protocol capture and re-run if required");
                                    }
                                }
                                else
                                {
                                    testObj.TestResultObject.UpdateTestResult(TestResult.Review);
                                    testObj.TestResultObject.UpdateTestDesc("Could not find expected messages, check protocol capture and re-run if required");
                                }
                                #endregion Check sec attempt
                            }
                            else
                            {
                                testObj.TestResultObject.UpdateTestResult(TestResult.Review);
                                testObj.TestResultObject.UpdateTestDesc("Could not find expected messages, check protocol capture and re-run if required");
                            }
                        }
                        else
                        {
                            testObj.TestResultObject.UpdateTestResult(TestResult.Review);
                            testObj.TestResultObject.UpdateTestDesc("Could not find expected messages, check protocol capture and re-run if required");
                        }
                        #endregion Verify retry from initiator
                    }
                    else
                    {
                        // When the contract fails, its own verdict and error text are reported
                        // unchanged.
                        testObj.TestResultObject.UpdateTestResult(retVal.PDCtestRes);
                        testObj.TestResultObject.UpdateTestDesc(retVal.GetError());
                    }
                }
            }
            catch (Exception e)
            {
                // Exceptions are logged and not rethrown. The restore steps below still run
                // afterwards.
                bRetVal = false;
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.BothPCSide, "PD3_CTS_Factory-> LinkLayerTestCases()" + e, DebLogIdentifier.FileAndConsole);
            }
            //Return AS SPEC to continue remaining PD3 tests
            objTester.SetTesterMsgRevNum(2, true);
            objTester.Configure_GoodCRC_SpecRev(0);
            ObjCommunication.Stop_Service(testObj.DisplayName, true, testObj);
            return bRetVal;
        }
        /// <summary>
        /// Makes the tester hold back its GoodCRC for the DUT's reply to a tester-sent Request,
        /// then counts how many times the DUT retransmits that reply. The run of identical DUT
        /// messages after the reply must match PDSpecLimits.nRetryCount_3_0 exactly. Unlike the
        /// GoodCRC revision test, there is no cable-DUT guard, so cable DUTs run with NOT_SET.
        /// </summary>
        public bool LL3_E2_Retransmission(TestCaseDetails testObj)
        {
            bool bRetVal = false;
            try
            {
                string sTestDesc = "";
                ControllerConfigEnum cablePowerMode = ControllerConfigEnum.NOT_SET;
                if (DUTType == USBPDDeviceType.USB_HOST_TYPEC || DUTType == USBPDDeviceType.USB_DEVICE_TYPEC)
                {
                    cablePowerMode = ControllerConfigEnum.HOST_MODE;
                }
                ObjCommunication.ControllerMode = cablePowerMode;//Set Controller configuration
                ReturnStatus retVal = ObjCommunication.SimulatePDContract(cablePowerMode, RpValue.Rp_1_5A, null,
                                                            new Configure_PDC(MsgType.ChunkVdm), testObj.DisplayName, true, null, true, 2, 8, false);
                if (retVal.Status)
                {
                    // Tester communication stays off while the message group is built and is
                    // turned back on just before the group is handed over.
                    objTester.IsTesterCommEn = false;
                    #region Sending Rx Expect message config.
                    //Group 1st Msg - ChangeToPD2(Configure tester)
                    //2nd Msg - Assertion /Capture packet based on 
                    objTester.EnableDisable_TimeStampAssertionPacket(true);
                    // The group holds four entries in send order. Each of the first three copies
                    // m_databuffer_PDC as it stands after the tester call placed just before it,
                    // so moving a call below its AddRange changes what that entry holds.
                    FwMsgGrp grpn = new FwMsgGrp();
                    grpn.cfgType = FwMsgCfgType.RESPONSE_OBJECT;
                    FwMsgCfg data2 = new FwMsgCfg(false, false, SOP_TYPE.SOP, true);
                    data2.MsgHdrPld.AddRange(objTester.m_databuffer_PDC);
                    data2.RxExpTimer = 1;
                    data2.TxTimer = 1;
                    grpn.msgList.Add(data2);
                    // Reassigning data2 only changes the local reference. The entry already added
                    // to msgList keeps its contents, so every entry needs its own new FwMsgCfg.
                    data2 = new FwMsgCfg(false, false, SOP_TYPE.SOP, true);
                    // This call comes before the second entry copies the buffer, and its GoodCRC
                    // setting for Request is what the retry count below depends on.
                    objTester.DisableGoodCRC_IndivdualPDMessage(MsgType.Request, false, 0, false, true, false);// Not Sending GoodCRC for the message
                    data2.MsgHdrPld.AddRange(objTester.m_databuffer_PDC);
                    grpn.msgList.Add(data2);
                    data2 = new FwMsgCfg(false, false, SOP_TYPE.SOP, true);//Sending GoodCrC , it maps caputure -> capture time for PD3
                    data2.TxTimer = 1;
                    data2.RxExpTimer = 1;
                    // The controller configuration is set between creating the third entry and
                    // copying the buffer into it, so this entry takes the buffer after that call.
                    objTester.SetControllerConfiguration(ControllerConfigEnum.TESTER_PD2_COMPATIBLE_AND_RX_EXPECT_CAPTURE);
                    data2.MsgHdrPld.AddRange(objTester.m_databuffer_PDC);
                    grpn.msgList.Add(data2);
                    // The last entry is built differently. It uses other constructor flags and
                    // gets its header from UpdateHeader with MsgType.Request instead of a copy of
                    // the tester buffer.
                    data2 = new FwMsgCfg(true, true, SOP_TYPE.SOP, false);//Sending GoodCrC , it maps caputure -> capture time for PD3
                    data2.TxTimer = 1;
                    data2.RxExpTimer = 1;
                    data2.UpdateHeader(MsgType.Request, 2, 0);
                    grpn.msgList.Add(data2);

                    objTester.IsTesterCommEn = true;
                    objTester.ConfigGroupMsgs(grpn, FwMsgGroupCategory.GROUP_NOT_AVAILABLE);
                    //To Send the above message
                    #region Getting total msg Count before Config
                    FWAppObj.FWHost.WriteToDebugLogger(
                            DebugModeType.BothPCSide, string.Format("{0} before Initiation Total Message List count after config: {1}",
                            DateTime.Now, ObjCommunication.m_StrmSrv.GetCCLineMsg.Count + ObjCommunication.m_StrmSrv.GetAssertionMsgs.Count),
                                             DebLogIdentifier.FileAndConsole);
                    #endregion Getting total msg Count before Config
                    // This configuration starts sending the group. The fixed 10000 ms wait plus
                    // m_captureDelay means at least ten seconds pass before the message count is
                    // checked.
                    objTester.SetControllerConfiguration(ControllerConfigEnum.PD2_COMP_SENDING_RXEXP_AND_REQUESTREMOTECAP_MSGS);
                    ObjCommunication.WaitFor(10000);
                    #region Wait Until messages are received
                    ObjCommunication.WaitFor(m_captureDelay);
                    ObjCommunication.VerifyChangeInMsgCount(2, 100, 2);
                    FWAppObj.FWHost.WriteToDebugLogger(
                       DebugModeType.BothPCSide, "Added Dyamic delay",
                                        DebLogIdentifier.FileAndConsole);
                    #endregion Wait Until messages are received

                    #region Verify retry from initiator.
                    #region 2 Min
                    //Total no of RequestMessages should be max of nRetryCount
                    ValidateMsgSeq fnsn = new ValidateMsgSeq(MsgType.Request, true, 0, SOP_TYPE.SOP, 0, MsgTypeSec.DC_Supply);
                    PDMessage tPDMsgTester = null;
                    PDMessage tPDMsgDut = null;
                    int tOutIndex = 0;
                    FWAppObj.FWHost.WriteToDebugLogger(
                       DebugModeType.BothPCSide, string.Format("{0} after Initiation Total Message List count after config: {1}",
                       DateTime.Now, ObjCommunication.m_StrmSrv.GetCCLineMsg.Count + ObjCommunication.m_StrmSrv.GetAssertionMsgs.Count),
                                        DebLogIdentifier.FileAndConsole);
                    // These criteria find a Request in the captured CC list. The type and sender
                    // are checked again below before the result is trusted.
                    ValidateMsgSeq tReqRetVal = new ValidateMsgSeq(MsgType.Request, true, 0, SOP_TYPE.SOP, 0, MsgTypeSec.DC_Supply);
                    tPDMsgTester = ObjCommunication.objHelper.GetPDMsgFromList(ObjCommunication.m_StrmSrv.GetCCLineMsg, tReqRetVal);
                    if (tPDMsgTester != null)
                    {
                        // If the Request is missing or was not sent by the tester, the test gives
                        // Review rather than Fail, because the DUT was never properly asked.
                        if (tPDMsgTester.msgType == MsgType.Request && tPDMsgTester.IsTesterMsg)
                        {
                            // The DUT reply is searched for in the order DC_Supply, then Accept,
                            // then SoftReset. Each lookup is given the Request's MsgInd, and the
                            // next type is tried only when the previous lookup returned null.
                            ValidateMsgSeq tReqResponseRetVal = new ValidateMsgSeq(MsgType.DC_Supply, false, 0, SOP_TYPE.SOP, 0, MsgTypeSec.DC_Supply);
                            tPDMsgDut = ObjCommunication.objHelper.GetPDMsgFromList(ObjCommunication.m_StrmSrv.GetCCLineMsg, tReqResponseRetVal, tPDMsgTester.MsgInd);
                            if (tPDMsgDut == null)
                            {
                                tReqResponseRetVal = new ValidateMsgSeq(MsgType.Accept, false, 0, SOP_TYPE.SOP, 0, MsgTypeSec.DC_Supply);
                                tPDMsgDut = ObjCommunication.objHelper.GetPDMsgFromList(ObjCommunication.m_StrmSrv.GetCCLineMsg, tReqResponseRetVal, tPDMsgTester.MsgInd);
                                if (tPDMsgDut == null)
                                {
                                    tReqResponseRetVal = new ValidateMsgSeq(MsgType.SoftReset, false, 0, SOP_TYPE.SOP, 0, MsgTypeSec.DC_Supply);
                                    tPDMsgDut = ObjCommunication.objHelper.GetPDMsgFromList(ObjCommunication.m_StrmSrv.GetCCLineMsg, tReqResponseRetVal, tPDMsgTester.MsgInd);
                                }
                            }
                            // If none of the three reply types is found, the test fails because
                            // the DUT ignored the Request.
                            if (tPDMsgDut != null)
                            {
                                bool bResultOk = true;
                                // The count starts at -1, so the first matching entry counts as
                                // zero and tOutIndex counts only the copies after it. For example,
                                // an original reply followed by three repeats ends at 3.
                                tOutIndex = -1;
                                // The && binds tighter than the ||, so a DC_Supply qualifies
                                // whoever sent it, while Accept and SoftReset qualify only when
                                // sent by the DUT. If no branch qualifies, the loop is skipped and
                                // the count stays at -1, which reaches the Fail branch.
                                if (tPDMsgDut.msgType == MsgType.DC_Supply
                                    || (tPDMsgDut.msgType == MsgType.Accept || tPDMsgDut.msgType == MsgType.SoftReset) && !tPDMsgDut.IsTesterMsg)
                                {
                                    // The run is counted from the reply's MsgInd onward. DUT
                                    // copies of the same type add to the count, a GoodCRC marks
                                    // the result Review but does not stop the loop, and any other
                                    // message ends the run.
                                    for (int i = tPDMsgDut.MsgInd; i < ObjCommunication.m_StrmSrv.GetCCLineMsg.Count; i++)
                                    {
                                        if (ObjCommunication.m_StrmSrv.GetCCLineMsg[i].msgType == tPDMsgDut.msgType
                                                                    && !ObjCommunication.m_StrmSrv.GetCCLineMsg[i].IsTesterMsg)
                                            tOutIndex++;
                                        else if (ObjCommunication.m_StrmSrv.GetCCLineMsg[i].msgType == MsgType.GoodCrc)
                                        {
                                            //If Dut sends GoodCrc to tester initiated message - PD3 PE DUT keeps retrying
                                            testObj.TestResultObject.UpdateTestResult(TestResult.Review);
                                            testObj.TestResultObject.UpdateTestDesc(string.Format("Tester responded with {0} for UUT response", MsgType.GoodCrc.DeclaredName()));
                                            bResultOk = false;
                                        }
                                        else break;
                                    }
                                }
                                //nRetryCount 2 min.
                                if (bResultOk)
                                {
                                    // Only an exact match counts as Pass, so both too few and too
                                    // many retries fail. The description reports the counted
                                    // number.
                                    if (tOutIndex == PDSpecLimits.nRetryCount_3_0)
                                        testObj.TestResultObject.UpdateTestResult(TestResult.Pass);
                                    else
                                    {
                                        testObj.TestResultObject.UpdateTestResult(TestResult.Fail);
                                        testObj.TestResultObject.UpdateTestDesc("DUT Failed to initiate nRetryCount times, Dut retries {" + tOutIndex.ToString() + " times }");
                                    }
                                }
                            }
                            else
                            {
                                testObj.TestResultObject.UpdateTestResult(TestResult.Fail);
                                testObj.TestResultObject.UpdateTestDesc(string.Format("DUT ignored {0} message initiated by Tester",
                                                                    MsgType.Request.DeclaredName()));
                            }
                        }
                        else
                        {
                            testObj.TestResultObject.UpdateTestResult(TestResult.Review);
                            testObj.TestResultObject.UpdateTestDesc(string.Format("Tester failed to initiate {0} message.",
                                                                   MsgType.Request.DeclaredName()));
                        }
                    }
                    else
                    {
                        testObj.TestResultObject.UpdateTestResult(TestResult.Review);
                        testObj.TestResultObject.UpdateTestDesc(string.Format("Tester failed to initiate {0} message.",
                                                                   MsgType.Request.DeclaredName()));
                    }
                    #endregion 2 Min
                    #endregion Verify retry from initiator.
                    #endregion Sending Rx Expect message config.
                }
                else
                {
                    // When the contract fails, its own verdict and error text are reported
                    // unchanged.
                    testObj.TestResultObject.UpdateTestResult(retVal.PDCtestRes);
                    testObj.TestResultObject.UpdateTestDesc(retVal.GetError());
                }
            }
            catch (Exception e)
            {
                bRetVal = false;
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.BothPCSide, "PD3_CTS_Factory-> LL3_E2_Retransmission()" + e, DebLogIdentifier.FileAndConsole);
            }
            // These restore steps run on every path. They change the per-message GoodCRC setting,
            // wait 500 ms, return to the capture configuration, and turn off the timestamp
            // assertion packets that were enabled at the start before stopping the service.
            objTester.DisableGoodCRC_IndivdualPDMessage(MsgType.LowDutyCycleCableReset, false, 0, true, false, false);
            ObjCommunication.WaitFor(500);
            objTester.SetControllerConfiguration(ControllerConfigEnum.PD3_CAP_MSG_CONFIG);//Setting Back to CaptureMsgconfiguration
            objTester.EnableDisable_TimeStampAssertionPacket(false);
            ObjCommunication.Stop_Service(testObj.DisplayName, true, testObj);
            return bRetVal;
        }
        /// <summary>
        /// Sets both the tester message revision and the GoodCRC revision to 1, then checks that
        /// the first GoodCRC sent by the DUT carries a SpecRevision field of 1. Non-cable DUTs are
        /// checked after a simulated contract, using the first DUT GoodCRC after the first
        /// DC_Supply on port A. Cable DUTs are attached in cable mode and sent one SOP' message,
        /// and the first DUT GoodCRC in the CC list is checked once a Discover_Ident initiator VDM
        /// is found.
        /// </summary>
        public bool LL3_E3_GoodCRC_Compatibility_with_PD2(TestCaseDetails testObj)
        {
            bool bRetVal = false;
            try
            {
                string sTestDesc = "";
                objTester.SetTesterMsgRevNum(1, true);
                objTester.Configure_GoodCRC_SpecRev(1);
                // The helper is only used on the non-cable path to confirm the DUT is attached.
                MultiPortHelper multiPortHelper = new MultiPortHelper(DUTType, ObjCommunication);

                if (DUTType != USBPDDeviceType.USB_DEVICE_TYPEC_CABLE)
                {
                    ControllerConfigEnum cablePowerMode = ControllerConfigEnum.NOT_SET;
                    // The port type and power role defaults are overwritten for Type-C hosts and
                    // devices, but only attached is passed on, to the attach validation.
                    PD_PORT_Type portType = PD_PORT_Type.PORT_DFP;
                    Port_Power_Role portrole = Port_Power_Role.Sink;
                    Boolean attached = false;
                    if (DUTType == USBPDDeviceType.USB_HOST_TYPEC || DUTType == USBPDDeviceType.USB_DEVICE_TYPEC)
                    {
                        cablePowerMode = ControllerConfigEnum.HOST_MODE;
                        attached = true;
                        portType = PD_PORT_Type.PORT_UFP;
                        portrole = Port_Power_Role.Source;
                    }

                    if (DUTType == USBPDDeviceType.USB_DEVICE_TYPEC_CABLE)
                    {
                        portType = PD_PORT_Type.PORT_ACTING_DFP_UFP;
                        portrole = Port_Power_Role.DRD;
                    }

                    // The PD3 revision number is lowered only around the contract and set back to
                    // 2 right after it. The catch also sets it back, in case SimulatePDContract
                    // throws.
                    ObjCommunication.m_iPDRevNumber_PD3 = 1;//To make tester simulate the PDrev1 DC_supply msgs. 2 PDR2 spec
                    ReturnStatus retVal = ObjCommunication.SimulatePDContract(cablePowerMode, RpValue.Rp_1_5A, null,
                                                                            new Configure_PDC(MsgType.ChunkVdm), testObj.DisplayName, true, null, true, 2, 8, false);
                    ObjCommunication.m_iPDRevNumber_PD3 = 2;
                    // The path is chosen by the attach validation, not by retVal.Status. A failed
                    // validation reports the contract's verdict and error text instead.
                    bool bDutValidated = multiPortHelper.Validate_DUT_Attach(testObj.TestResultObject, 1, attached);
                    if (bDutValidated)
                    {
                        // The results are reset before the GoodCRC check, so the verdict written
                        // below starts from that reset state.
                        testObj.TestResultObject.ResetTestResults();
                        #region Verification for 0x232 or 0x11
                        bool srcFount = false;
                        int index = 0;
                        // Finds the first DC_Supply in port A's full message list and keeps its
                        // ActualGlobalIndex rather than the loop position i.
                        for (int i = 0; i < ObjCommunication.m_StrmSrv.ObjCClinestreamer_PortA.TotalmsgList.Count; i++)
                        {
                            if (ObjCommunication.m_StrmSrv.ObjCClinestreamer_PortA.TotalmsgList[i].msgType == MsgType.DC_Supply)
                            {
                                srcFount = true;
                                index = ObjCommunication.m_StrmSrv.ObjCClinestreamer_PortA.TotalmsgList[i].ActualGlobalIndex;
                                break;
                            }
                        }
                        // Without a DC_Supply there is no point to start the GoodCRC search from,
                        // so the test fails and points to the trace.
                        if (!srcFount)
                        {
                            //Src cap not found.
                            testObj.TestResultObject.UpdateTestResult(TestResult.Fail);
                            testObj.TestResultObject.UpdateTestDesc("Check the Source Capability message in the protocol trace");
                        }
                        else
                        {
                            // The search resumes one past the stored ActualGlobalIndex in the same
                            // list. Only the first DUT GoodCRC is judged, because both outcomes
                            // break out of the loop. If no DUT GoodCRC appears, this block writes
                            // no verdict.
                            for (int i = index + 1; i < ObjCommunication.m_StrmSrv.ObjCClinestreamer_PortA.TotalmsgList.Count; i++)
                            {
                                //To check in the IsDutMsgList
                                if (ObjCommunication.m_StrmSrv.ObjCClinestreamer_PortA.TotalmsgList[i].msgType == MsgType.GoodCrc
                                    && !ObjCommunication.m_StrmSrv.ObjCClinestreamer_PortA.TotalmsgList[i].IsTesterMsg)
                                {
                                    
                                    // The header is decoded into named fields so that SpecRevision
                                    // can be read by enum instead of by bit position.
                                    PDOData GoodCrcHdrList = UsbPDHelper.GetHeaderDetails(ObjCommunication.m_StrmSrv.ObjCClinestreamer_PortA.TotalmsgList[i].Header, ObjCommunication.m_StrmSrv.ObjCClinestreamer_PortA.TotalmsgList[i].sopType,ObjCommunication.m_StrmSrv.ObjCClinestreamer_PortA.TotalmsgList[i].msgType);
                                    PDOElement GoodCrcHdrVal=null;
                                    UsbPDHelper.TryGetHeaderMsgElement(GoodCrcHdrList, PDOEnum.SpecRevision, out GoodCrcHdrVal);
                                    PDMessage pdMsg = ObjCommunication.m_StrmSrv.ObjCClinestreamer_PortA.TotalmsgList[i];
                                    // The value must equal 1, the revision the tester was set to
                                    // at the start of this test. A 1 gives Pass, and a 2 gives
                                    // Fail with the packet's start and stop times attached.
                                    if (GoodCrcHdrVal.ParamValue != 1)
                                    {
                                        sTestDesc = "DUT not updated PD2 spec Revision.";
                                        testObj.TestResultObject.UpdateTestResult(TestResult.Fail);
                                        testObj.TestResultObject.UpdateTestDesc(sTestDesc);
                                        testObj.TestResultObject.MapPacketDetails(pdMsg.dStartTime, pdMsg.dStopTime);
                                        break;
                                    }
                                    else
                                        testObj.TestResultObject.UpdateTestResult(TestResult.Pass);
                                    break;
                                }
                                else
                                    continue;
                            }
                        }
                        #endregion Verification for 0x232 or 0x11
                    }
                    else
                    {
                        testObj.TestResultObject.UpdateTestResult(retVal.PDCtestRes);
                        testObj.TestResultObject.UpdateTestDesc(retVal.GetError());
                    }
                }
                else
                {
                    //Cableproductmode;
                    objTester.SetControllerConfiguration(ControllerConfigEnum.HOST_MODE);
                    // This branch does not call SimulatePDContract. It attaches through the cable
                    // simulation and starts the service itself.
                    CableTesterModeSimulate_Attach();
                    ObjCommunication.Start_Service(testObj.DisplayName, null);
                    #region Configure Discover Id Tester Msg
                    FwMsgGrp grpn = new FwMsgGrp();
                    grpn.cfgType = FwMsgCfgType.RESPONSE_OBJECT;
                    // The group holds a single message on SOP', built from a fixed header and
                    // payload instead of a copy of the tester buffer.
                    FwMsgCfg config = new FwMsgCfg(true, true, SOP_TYPE.SOP_P, false);
                    config.UpdateHeader(0x104F, 1, 1);
                    config.UpdatePayload(new List<uint> { 0xFF008001 });
                    grpn.msgList.Add(config);
                    //Sending VDM Msg
                    grpn.cfgType = FwMsgCfgType.RESPONSE_OBJECT;
                    // The group is loaded first, and the configuration call below then starts
                    // sending it.
                    objTester.ConfigGroupMsgs(grpn, FwMsgGroupCategory.GROUP_NOT_AVAILABLE);
                    //Sending Discover ID messages from Rp as host.
                    objTester.SetControllerConfiguration(ControllerConfigEnum.PD2_COMP_SENDING_RXEXP_AND_REQUESTREMOTECAP_MSGS);
                    //Wait for the vendor Info in DUT
                    ObjCommunication.VerifyChangeInMsgCount(2, 4, 1);
                    #region Validate VDM Resp
                    // A Discover_Ident initiator VDM on SOP' must be present before any GoodCRC is
                    // judged. If it is missing, this branch writes no verdict.
                    ValidateMsgSeq vdmParams = new ValidateMsgSeq(VDM_CMD.Discover_Ident, VDM_CMD_Type.INITIATOR, true, 0, SOP_TYPE.SOP_P, 0, MsgType.ChunkVdm);
                    PDMessage tPDMsg = objHelper.Get_VDM_Message(ObjCommunication.m_StrmSrv.GetCCLineMsg, vdmParams, SOP_TYPE.SOP_P);
                    if (tPDMsg != null)
                    {
                        // This scan covers the whole CC list from position 0, not from the VDM's
                        // position, and breaks after the first DUT GoodCRC.
                        for (int i = 0; i < ObjCommunication.m_StrmSrv.GetCCLineMsg.Count; i++)
                        {
                            //To check in the IsDutMsgList
                            if (ObjCommunication.m_StrmSrv.GetCCLineMsg[i].msgType == MsgType.GoodCrc
                                && !ObjCommunication.m_StrmSrv.GetCCLineMsg[i].IsTesterMsg)
                            {
                                PDOData GoodCrcHdrList = UsbPDHelper.GetHeaderDetails(ObjCommunication.m_StrmSrv.GetCCLineMsg[i].Header, ObjCommunication.m_StrmSrv.GetCCLineMsg[i].sopType, ObjCommunication.m_StrmSrv.GetCCLineMsg[i].msgType);
                                PDOElement GoodCrcHdrVal = null;
                                UsbPDHelper.TryGetHeaderMsgElement(GoodCrcHdrList, PDOEnum.SpecRevision, out GoodCrcHdrVal);
                                PDMessage pdMsg = ObjCommunication.m_StrmSrv.GetCCLineMsg[i];
                                // This is the same revision check as on the non-cable path, but a
                                // Fail here is recorded through MapPacketDetail_PD3 with the
                                // packet itself.
                                if (GoodCrcHdrVal.ParamValue != 1)
                                {
                                    sTestDesc = "DUT not updated PD2 spec Revision.";
                                    testObj.TestResultObject.MapPacketDetail_PD3(pdMsg, sTestDesc, TestResult.Fail);
                                }
                                else
                                    testObj.TestResultObject.UpdateTestResult(TestResult.Pass);
                                break;
                            }
                        }
                    }
                    #endregion Validate VDM Resp
                    // The cable detach is paired with the attach at the top of this branch.
                    CableTesterModeSimulate_Detach();
                    #endregion Configure Discover Id Tester Msg
                }
            }
            catch (Exception e)
            {
                // The exception is logged and not rethrown. Only the PD3 revision number is reset
                // here; the other settings are restored below.
                bRetVal = false;
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.BothPCSide, "PD3_CTS_Factory-> LL3_E3_GoodCRC_Compatibility_with_PD2()" + e, DebLogIdentifier.FileAndConsole);
                //To avoid Affecting next Spec tests
                ObjCommunication.m_iPDRevNumber_PD3 = 2;
            }
            // This runs on every path. It stops the service and then undoes both revision settings
            // made at the start, putting GoodCRC back to 0 and the message revision back to 2.
            ObjCommunication.Stop_Service(testObj.DisplayName, true, testObj);
            objTester.Configure_GoodCRC_SpecRev(0);
            objTester.SetTesterMsgRevNum(2, true);
            return bRetVal;
        }
        #endregion Test Case Compliance Tests
    }
}
