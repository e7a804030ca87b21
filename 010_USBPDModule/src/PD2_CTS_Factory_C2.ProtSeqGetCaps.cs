/*
 * Two USB PD compliance protocol tests on the shared tester controller (DevPdCtrl) and helper
 * (objHelper). The Get-caps test negotiates a contract with a tester role chosen by DUTType,
 * transmits a GetSourceCap/GetSinkCap message group, refreshes m_msgList from the capture, then
 * pairs each request with the DUT's reply to fill named sub-test results. The cable test
 * negotiates with IsVDM3AConfig set, then checks the streamer's CC-line messages for a cable
 * Discover Identity VDM and for source PDOs above 3 A or 20 V. Both report verdicts through
 * testInfo.TestResultObject and call Stop_Service on each exit. Each returns false only when
 * contract negotiation fails (Get-caps test only) or an exception is caught.
 */
using AppFrameWork;
using SelvaDex;
using BeltaRex;
using System;
using System.Collections.Generic;
using System.Linq;
using TestCaseHelper;

namespace USB_PDModule
{
    public partial class PD2_CTS_Factory_C2
    {
        /// <summary>
        /// Runs the Get-caps sequence for the DUT types it handles: LegacyAdapter and PowerBank run
        /// only the first block, ChargingAdapter and BasicHost only the second, and HostSink runs
        /// both in turn. Other types get only the initial contract. Verdicts are added to
        /// testInfo.TestResultObject. The bool result is not a pass/fail verdict: it is false only
        /// when a contract is not negotiated or an exception reaches the catch.
        /// </summary>
        public bool ProtocolTest_PT_13_12_1_BMC_PROT_SEQ_GETCAPS(TestCaseDetails testInfo)
        {
            // Stays true unless the catch runs; check failures never change it.
            bool flag = true;
            try
            {
                // Starts from a dual-role 5 V configuration and turns off power-role, data-role
                // and VCONN swaps before any contract is negotiated.
                DevPdCtrl.SetControllerConfiguration(ControllerConfigEnum.Tester_Provider_ConsumerReq_DRPORT_ConsumerOrProvider_With_Vline_05V);
                DevPdCtrl.SendPRSwap(PR_SWAP_ENUM.DISABLE);
                DevPdCtrl.SendDRSwap(DR_SWAP_ENUM.disable);
                DevPdCtrl.SendVCONNSwap(VCONN_SWAP_ENUM.disabled);
                // opType is the tester's role passed to SimulatePDContract, and opType2 is the
                // DUT's role used only in result names. LegacyAdapter, PowerBank and HostSink keep
                // tester-as-Provider. Every other type flips both, e.g. a ChargingAdapter DUT
                // gives opType Tester_Consumer and opType2 Tester_Provider.
                ControllerConfigEnum opType = ControllerConfigEnum.Tester_Provider;
                ControllerConfigEnum opType2 = ControllerConfigEnum.Tester_Consumer;
                if (DUTType != USBPDDeviceType.LegacyAdapter && DUTType != USBPDDeviceType.PowerBank && DUTType != USBPDDeviceType.HostSink)
                {
                    opType = ControllerConfigEnum.Tester_Consumer;
                    opType2 = ControllerConfigEnum.Tester_Provider;
                }
                // Starts the streamer service (IsStreamerServiceStart true). The HostSink
                // renegotiation further down passes false and keeps using this service.
                ReturnStatus returnStatus = objHelper.SimulatePDContract(opType, m_testerRpval, null, new Configure_PDC(1u, 0.1, 0.1, 5.0), testInfo.DisplayName, IsPD3Validate: false, null, IsStreamerServiceStart: true, 2, 8, EnableQD: false);
                // A failed contract marks the whole test FAIL and stops the service with its
                // packet list added. It then returns false without running any message checks.
                if (!returnStatus.Status)
                {
                    testInfo.TestResultObject.UpdateTestResult(TestResult.FAIL);
                    testInfo.TestResultObject.UpdateTestDesc("PD Contract is not negotiated");
                    objHelper.Stop_Service(testInfo.DisplayName, IsAddPktList: true, testInfo);
                    return returnStatus.Status;
                }
                // This group is never sent: each block below builds its own group before
                // configuring the controller.
                FwMsgGrp fwMsgGrp = new FwMsgGrp();
                fwMsgGrp.cfgType = FwMsgCfgType.NoCfg;
                // First block, where the tester is the Provider and the DUT answers as a sink-side
                // device. HostSink enters both this block and the second one.
                if (DUTType == USBPDDeviceType.LegacyAdapter || DUTType == USBPDDeviceType.PowerBank || DUTType == USBPDDeviceType.HostSink)
                {
                    // Result names embed opType2's declared name, i.e. the DUT's role.
                    PDTestResult pdTestResult = new PDTestResult("" + testInfo.DisplayName + "_GetSourceCap_UUT_Type-(" + opType2.DeclaredName() + ")");
                    PDTestResult pdTestResult2 = new PDTestResult("" + testInfo.DisplayName + "_GetSinkCap_UUT-Type-(" + opType2.DeclaredName() + ")");
                    // Called with 1 before each message group is configured, here and in the
                    // second block.
                    objHelper.GetMsgCount(1);
                    fwMsgGrp = new FwMsgGrp();
                    fwMsgGrp.cfgType = FwMsgCfgType.NoCfg;
                    // Two transmit-only SOP messages are queued in order: GetSourceCap, then
                    // GetSinkCap, each with header argument 1. Nothing is expected on receive in
                    // the group itself.
                    FwMsgCfg fwMsgCfg = new FwMsgCfg(txEn: true, rxEn: false, SOP_TYPE.SOP);
                    fwMsgCfg.UpdateHeader(MsgType.GetSourceCap, 1);
                    fwMsgGrp.msgList.Add(fwMsgCfg);
                    fwMsgCfg = new FwMsgCfg(txEn: true, rxEn: false, SOP_TYPE.SOP);
                    fwMsgCfg.UpdateHeader(MsgType.GetSinkCap, 1);
                    fwMsgGrp.msgList.Add(fwMsgCfg);
                    // The order matters: enable tester communication, load the group, then switch
                    // to Tester_Consumer_RP5V. The wait is the group's total Tx/Rx time plus a
                    // 5100 margin. Only after it does GetUpdatedMsgs(0) refresh m_msgList, which
                    // every lookup below searches.
                    DevPdCtrl.IsTesterCommEn = true;
                    DevPdCtrl.ConfigGroupMsgs(fwMsgGrp);
                    DevPdCtrl.SetControllerConfiguration(ControllerConfigEnum.Tester_Consumer_RP5V);
                    objHelper.WaitFor(fwMsgGrp.GetTotalTime_TxRx() + 5100);
                    GetUpdatedMsgs(0);
                    // msgSecToMatch finds the tester-sent GetSourceCap (isSOP true). msgToVerify
                    // looks for the DUT's Source_Capabilities, with the request passed as the
                    // anchor of that search.
                    ValidateMsgSeq msgSecToMatch = new ValidateMsgSeq(MsgType.GetSourceCap, isSOP: true, 0, SOP_TYPE.SOP);
                    ValidateMsgSeq msgToVerify = new ValidateMsgSeq(MsgType.SourceCapabilities, isSOP: false, 0, SOP_TYPE.SOP);
                    PDMessage pDMessage = objHelper.objHelper.Get_PDMessage(m_msgList, msgSecToMatch);
                    PDMessage pDMessage2 = objHelper.objHelper.Get_PDMessage(m_msgList, msgToVerify, SOP_TYPE.SOP, msgSecToMatch);
                    PDSecTest pDSecTest = new PDSecTest(pdTestResult.TestName + "_(1)");
                    PDSecTest pDSecTest2 = new PDSecTest(pdTestResult.TestName + "_(2)");
                    // text collects sub-test 1's description and is applied once after the
                    // branches.
                    string text = "";
                    // Sub-test 1 verdicts: both messages found gives PASS; the request found
                    // without a reply gives FAIL; the request itself missing gives UNEXPECTED. In
                    // both found cases the description ends with the request's capture index. For
                    // example, ProtCapStartInd 100 and ActualGlobalIndex 7 give "Protocol Index
                    // #107".
                    if (pDMessage != null)
                    {
                        if (pDMessage2 != null)
                        {
                            pDSecTest.UpdateTestResult(TestResult.PASS);
                        }
                        else
                        {
                            pDSecTest.UpdateTestResult(TestResult.FAIL);
                            text = "DUT failed to send Source Capability message - ";
                        }
                        text = text + "Protocol Index #" + (objHelper.ProtCapStartInd + pDMessage.ActualGlobalIndex);
                        pDSecTest.ProtCaptureIndex = objHelper.ProtCapStartInd + pDMessage.ActualGlobalIndex;
                        pDSecTest.StartTime = pDMessage.dStartTime;
                        pDSecTest.StopTime = pDMessage.dStopTime;
                    }
                    else
                    {
                        pDSecTest.UpdateTestResult(TestResult.UNEXPECTED);
                        text = "Could not find Expected messages, verify protocol capture and re-run if required";
                    }
                    pDSecTest.UpdateTestDesc(text);
                    // Sub-test 2 copies its verdict and description from Validate_PDC_Tester, run
                    // over the whole of m_msgList (from 0 to Count) with the tester role opType.
                    PDTestResult pDTestResult = new PDTestResult();
                    objHelper.objHelper.Validate_PDC_Tester(pDTestResult, m_msgList, opType, 0, m_msgList.Count, false);
                    pDSecTest2.UpdateTestResult(pDTestResult.TestResult);
                    pDSecTest2.UpdateTestDesc(pDTestResult.TestDesc);
                    pdTestResult.AddSecTest(pDSecTest);
                    pdTestResult.AddSecTest(pDSecTest2);
                    // The parent description collects each non-PASS sub-test description, sub-test
                    // 1 first, so UNEXPECTED results are included here.
                    if (pDSecTest.GetTestResult() != TestResult.PASS)
                    {
                        pdTestResult.UpdateTestDesc(pDSecTest.GetTestDesc());
                    }
                    if (pDSecTest2.GetTestResult() != TestResult.PASS)
                    {
                        pdTestResult.UpdateTestDesc(pDSecTest2.GetTestDesc());
                    }
                    testInfo.TestResultObject.AddTest(pdTestResult);
                    // Sink-cap sub-tests continue the numbering as _(3) and _(4) under the second
                    // result name.
                    PDSecTest pDSecTest3 = new PDSecTest(pdTestResult2.TestName + "_(3)");
                    PDSecTest pDSecTest4 = new PDSecTest(pdTestResult2.TestName + "_(4)");
                    // Reuses the same lookup variables, now anchored on the tester's GetSinkCap
                    // and looking for a GiveSinkCap reply.
                    msgSecToMatch = new ValidateMsgSeq(MsgType.GetSinkCap, isSOP: true, 0, SOP_TYPE.SOP);
                    msgToVerify = new ValidateMsgSeq(MsgType.GiveSinkCap, isSOP: false, 0, SOP_TYPE.SOP);
                    PDMessage pDMessage3 = objHelper.objHelper.Get_PDMessage(m_msgList, msgSecToMatch);
                    PDMessage pDMessage4 = objHelper.objHelper.Get_PDMessage(m_msgList, msgToVerify, SOP_TYPE.SOP, msgSecToMatch);
                    // text2 and text3 hold the descriptions of sub-tests 3 and 4. Paths that never
                    // assign them leave them empty.
                    string text2 = "";
                    string text3 = "";
                    if (pDMessage3 != null)
                    {
                        // For LegacyAdapter a sink-capabilities reply first marks both sub-tests
                        // FAIL. The Reject lookup below runs regardless. A found Reject then
                        // overwrites both verdicts with PASS and replaces text2 and the capture
                        // index and times.
                        if (DUTType == USBPDDeviceType.LegacyAdapter)
                        {
                            if (pDMessage4 != null)
                            {
                                pDSecTest3.UpdateTestResult(TestResult.FAIL);
                                pDSecTest4.UpdateTestResult(TestResult.FAIL);
                                text2 = "DUT responded for Get_sink cap for UUT type: provider_only at protocol index #" + (objHelper.ProtCapStartInd + pDMessage4.ActualGlobalIndex);
                                pDSecTest3.ProtCaptureIndex = objHelper.ProtCapStartInd + pDMessage4.ActualGlobalIndex;
                                pDSecTest3.StartTime = pDMessage4.dStartTime;
                                pDSecTest3.StopTime = pDMessage4.dStopTime;
                            }
                            // Reject is searched with the same GetSinkCap anchor.
                            msgToVerify = new ValidateMsgSeq(MsgType.Reject, isSOP: false, 0, SOP_TYPE.SOP);
                            pDMessage4 = objHelper.objHelper.Get_PDMessage(m_msgList, msgToVerify, SOP_TYPE.SOP, msgSecToMatch);
                            if (pDMessage4 != null)
                            {
                                pDSecTest3.UpdateTestResult(TestResult.PASS);
                                pDSecTest4.UpdateTestResult(TestResult.PASS);
                                text2 = "DUT responded with reject message at protocol index #" + (objHelper.ProtCapStartInd + pDMessage4.ActualGlobalIndex);
                                pDSecTest3.ProtCaptureIndex = objHelper.ProtCapStartInd + pDMessage4.ActualGlobalIndex;
                                pDSecTest3.StartTime = pDMessage4.dStartTime;
                                pDSecTest3.StopTime = pDMessage4.dStopTime;
                            }
                            else
                            {
                                // With no Reject, both sub-tests FAIL and point at the GetSinkCap
                                // request's index and times. This replaces any earlier sink-reply
                                // details in sub-test 3.
                                pDSecTest3.UpdateTestResult(TestResult.FAIL);
                                text2 = "DUT not responded for Get_sink cap for UUT type: provider_only. Get_Sink_cap protocol index #" + (objHelper.ProtCapStartInd + pDMessage3.ActualGlobalIndex);
                                pDSecTest3.ProtCaptureIndex = objHelper.ProtCapStartInd + pDMessage3.ActualGlobalIndex;
                                pDSecTest3.StartTime = pDMessage3.dStartTime;
                                pDSecTest3.StopTime = pDMessage3.dStopTime;
                                pDSecTest4.UpdateTestResult(TestResult.FAIL);
                                text3 = "DUT failed to respond reject message for Get_sink cap for UUT type: provider_only.  Get_Sink_cap protocol index #" + (objHelper.ProtCapStartInd + pDMessage3.ActualGlobalIndex);
                                pDSecTest4.ProtCaptureIndex = objHelper.ProtCapStartInd + pDMessage3.ActualGlobalIndex;
                                pDSecTest4.StartTime = pDMessage3.dStartTime;
                                pDSecTest4.StopTime = pDMessage3.dStopTime;
                            }
                        }
                        else
                        {
                            // For PowerBank and HostSink, sub-test 3 passes as soon as the request
                            // is found. Sub-test 4 alone depends on the sink-capabilities reply.
                            pDSecTest3.UpdateTestResult(TestResult.PASS);
                            if (pDMessage4 != null)
                            {
                                pDSecTest4.UpdateTestResult(TestResult.PASS);
                                text3 = "DUT responded with sink capability message at protocol index #" + (objHelper.ProtCapStartInd + pDMessage4.ActualGlobalIndex);
                                pDSecTest4.ProtCaptureIndex = objHelper.ProtCapStartInd + pDMessage4.ActualGlobalIndex;
                                pDSecTest4.StartTime = pDMessage4.dStartTime;
                                pDSecTest4.StopTime = pDMessage4.dStopTime;
                            }
                            else
                            {
                                // With no reply, sub-test 4 records the request's capture index
                                // and times instead.
                                pDSecTest4.UpdateTestResult(TestResult.FAIL);
                                text3 = "DUT failed to send Sink capabilities message for Get_Sink_Caps at protocol index #" + (objHelper.ProtCapStartInd + pDMessage3.ActualGlobalIndex);
                                pDSecTest4.ProtCaptureIndex = objHelper.ProtCapStartInd + pDMessage3.ActualGlobalIndex;
                                pDSecTest4.StartTime = pDMessage3.dStartTime;
                                pDSecTest4.StopTime = pDMessage3.dStopTime;
                            }
                        }
                    }
                    else
                    {
                        // A missing request leaves sub-test 4 with no verdict set here.
                        pDSecTest3.UpdateTestResult(TestResult.UNEXPECTED);
                        pDSecTest3.UpdateTestDesc("Could not find Expected messages, verify protocol capture and re-run if required.");
                    }
                    // Descriptions are applied after all branches, from text2 and text3.
                    pDSecTest3.UpdateTestDesc(text2);
                    pDSecTest4.UpdateTestDesc(text3);
                    pdTestResult2.AddSecTest(pDSecTest3);
                    pdTestResult2.AddSecTest(pDSecTest4);
                    // Unlike the source-cap result, only FAIL sub-tests feed the parent
                    // description here; UNEXPECTED does not.
                    if (pDSecTest3.GetTestResult() == TestResult.FAIL)
                    {
                        pdTestResult2.UpdateTestDesc(pDSecTest3.GetTestDesc());
                    }
                    if (pDSecTest4.GetTestResult() == TestResult.FAIL)
                    {
                        pdTestResult2.UpdateTestDesc(pDSecTest4.GetTestDesc());
                    }
                    testInfo.TestResultObject.AddTest(pdTestResult2);
                }
                // Second block, where the tester acts as consumer and the DUT as a source. opType2
                // is forced to Tester_Provider so the names read the DUT role as provider, even
                // for HostSink.
                if (DUTType == USBPDDeviceType.ChargingAdapter || DUTType == USBPDDeviceType.BasicHost || DUTType == USBPDDeviceType.HostSink)
                {
                    opType2 = ControllerConfigEnum.Tester_Provider;
                    PDTestResult pDTestResult2 = new PDTestResult("" + testInfo.DisplayName + "_GetSourceCap_UUT-Type-(" + opType2.DeclaredName() + ")");
                    PDTestResult pDTestResult3 = new PDTestResult("" + testInfo.DisplayName + "_GetSinkCap_UUT-Type_(" + opType2.DeclaredName() + ")");
                    // HostSink already ran the first block under a tester-Provider contract. It
                    // renegotiates here with the tester as Consumer and reuses the running
                    // streamer. Failure handling matches the first contract.
                    if (DUTType == USBPDDeviceType.HostSink)
                    {
                        opType = ControllerConfigEnum.Tester_Consumer;
                        returnStatus = objHelper.SimulatePDContract(opType, m_testerRpval, null, new Configure_PDC(1u, 0.1, 0.1, 5.0), testInfo.DisplayName, IsPD3Validate: false, null, IsStreamerServiceStart: false, 2, 8, EnableQD: false);
                        if (!returnStatus.Status)
                        {
                            testInfo.TestResultObject.UpdateTestResult(TestResult.FAIL);
                            testInfo.TestResultObject.UpdateTestDesc("PD Contract is not negotiated");
                            objHelper.Stop_Service(testInfo.DisplayName, IsAddPktList: true, testInfo);
                            return returnStatus.Status;
                        }
                    }
                    // Builds the same two-message group as the first block, with the same
                    // configure-then-switch order. Here the wait margin is 5000.
                    objHelper.GetMsgCount(1);
                    fwMsgGrp = new FwMsgGrp();
                    fwMsgGrp.cfgType = FwMsgCfgType.NoCfg;
                    FwMsgCfg fwMsgCfg2 = new FwMsgCfg(txEn: true, rxEn: false, SOP_TYPE.SOP);
                    fwMsgCfg2.UpdateHeader(MsgType.GetSourceCap, 1);
                    fwMsgGrp.msgList.Add(fwMsgCfg2);
                    fwMsgCfg2 = new FwMsgCfg(txEn: true, rxEn: false, SOP_TYPE.SOP);
                    fwMsgCfg2.UpdateHeader(MsgType.GetSinkCap, 1);
                    fwMsgGrp.msgList.Add(fwMsgCfg2);
                    DevPdCtrl.IsTesterCommEn = true;
                    DevPdCtrl.ConfigGroupMsgs(fwMsgGrp);
                    DevPdCtrl.SetControllerConfiguration(ControllerConfigEnum.Tester_Consumer_RP5V);
                    objHelper.WaitFor(fwMsgGrp.GetTotalTime_TxRx() + 5000);
                    GetUpdatedMsgs(0);
                    PDSecTest pDSecTest5 = new PDSecTest(pDTestResult2.TestName + "_(1)");
                    PDSecTest pDSecTest6 = new PDSecTest(pDTestResult2.TestName + "_(2)");
                    // text4 and text5 are the pending descriptions of sub-tests 5 and 6.
                    string text4 = "";
                    string text5 = "";
                    // Same GetSourceCap → Source_Capabilities search as before, run on the freshly
                    // refreshed m_msgList.
                    ValidateMsgSeq msgSecToMatch2 = new ValidateMsgSeq(MsgType.GetSourceCap, isSOP: true, 0, SOP_TYPE.SOP);
                    ValidateMsgSeq msgToVerify2 = new ValidateMsgSeq(MsgType.SourceCapabilities, isSOP: false, 0, SOP_TYPE.SOP);
                    PDMessage pDMessage5 = objHelper.objHelper.Get_PDMessage(m_msgList, msgSecToMatch2);
                    PDMessage pDMessage6 = objHelper.objHelper.Get_PDMessage(m_msgList, msgToVerify2, SOP_TYPE.SOP, msgSecToMatch2);
                    if (pDMessage5 != null)
                    {
                        // ChargingAdapter is expected to refuse a source-cap request. A
                        // Source_Capabilities reply first fails both sub-tests, then the Reject
                        // lookup runs. A found Reject overwrites both with PASS and names the
                        // reply's declared message type in both texts.
                        if (DUTType == USBPDDeviceType.ChargingAdapter)
                        {
                            if (pDMessage6 != null)
                            {
                                pDSecTest5.UpdateTestResult(TestResult.FAIL);
                                pDSecTest6.UpdateTestResult(TestResult.FAIL);
                                text4 = "DUT responded for Get_Source cap for UUT type: Consumer Only at protocol index #" + (objHelper.ProtCapStartInd + pDMessage6.ActualGlobalIndex);
                                pDSecTest5.ProtCaptureIndex = objHelper.ProtCapStartInd + pDMessage6.ActualGlobalIndex;
                                pDSecTest5.StartTime = pDMessage6.dStartTime;
                                pDSecTest5.StopTime = pDMessage6.dStopTime;
                            }
                            msgToVerify2 = new ValidateMsgSeq(MsgType.Reject, isSOP: false, 0, SOP_TYPE.SOP);
                            pDMessage6 = objHelper.objHelper.Get_PDMessage(m_msgList, msgToVerify2, SOP_TYPE.SOP, msgSecToMatch2);
                            if (pDMessage6 != null)
                            {
                                pDSecTest5.UpdateTestResult(TestResult.PASS);
                                text4 = "DUT responded with " + pDMessage6.msgType.DeclaredName() + " message at protocol index #" + (objHelper.ProtCapStartInd + pDMessage6.ActualGlobalIndex);
                                pDSecTest5.ProtCaptureIndex = objHelper.ProtCapStartInd + pDMessage6.ActualGlobalIndex;
                                pDSecTest5.StartTime = pDMessage6.dStartTime;
                                pDSecTest5.StopTime = pDMessage6.dStopTime;
                                pDSecTest6.UpdateTestResult(TestResult.PASS);
                                text5 = "DUT responded with " + pDMessage6.msgType.DeclaredName() + " message at protocol index #" + (objHelper.ProtCapStartInd + pDMessage6.ActualGlobalIndex);
                                pDSecTest6.ProtCaptureIndex = objHelper.ProtCapStartInd + pDMessage6.ActualGlobalIndex;
                                pDSecTest6.StartTime = pDMessage6.dStartTime;
                                pDSecTest6.StopTime = pDMessage6.dStopTime;
                            }
                            else
                            {
                                // With no Reject, both FAIL at the request's index and times.
                                // Sub-test 6's description is set directly here, because text5
                                // stays empty and is applied afterwards.
                                pDSecTest5.UpdateTestResult(TestResult.FAIL);
                                text4 = "DUT not responded for Get_Source cap for UUT type: Consumer_only at protocol index #" + (objHelper.ProtCapStartInd + pDMessage5.ActualGlobalIndex);
                                pDSecTest5.ProtCaptureIndex = objHelper.ProtCapStartInd + pDMessage5.ActualGlobalIndex;
                                pDSecTest5.StartTime = pDMessage5.dStartTime;
                                pDSecTest5.StopTime = pDMessage5.dStopTime;
                                pDSecTest6.UpdateTestResult(TestResult.FAIL);
                                pDSecTest6.UpdateTestDesc("DUT failed to send reject message for Get_Source cap for UUT type: Consumer_only at protocol index #" + (objHelper.ProtCapStartInd + pDMessage5.ActualGlobalIndex));
                                pDSecTest6.ProtCaptureIndex = objHelper.ProtCapStartInd + pDMessage5.ActualGlobalIndex;
                                pDSecTest6.StartTime = pDMessage5.dStartTime;
                                pDSecTest6.StopTime = pDMessage5.dStopTime;
                            }
                        }
                        else
                        {
                            // For BasicHost and HostSink, sub-test 5 passes once the request is
                            // found. Sub-test 6 needs the Source_Capabilities reply.
                            pDSecTest5.UpdateTestResult(TestResult.PASS);
                            if (pDMessage6 != null)
                            {
                                pDSecTest6.UpdateTestResult(TestResult.PASS);
                                text5 = "DUT responded with " + pDMessage6.msgType.DeclaredName() + " message at protocol index #" + (objHelper.ProtCapStartInd + pDMessage6.ActualGlobalIndex);
                                pDSecTest6.ProtCaptureIndex = objHelper.ProtCapStartInd + pDMessage6.ActualGlobalIndex;
                                pDSecTest6.StartTime = pDMessage6.dStartTime;
                                pDSecTest6.StopTime = pDMessage6.dStopTime;
                            }
                            else
                            {
                                pDSecTest6.UpdateTestResult(TestResult.FAIL);
                                pDSecTest6.UpdateTestDesc("DUT failed to sent Sink capabilities message for Get_Sink_Caps");
                            }
                        }
                    }
                    else
                    {
                        // A missing request marks sub-test 5 UNEXPECTED and leaves sub-test 6
                        // unset.
                        pDSecTest5.UpdateTestResult(TestResult.UNEXPECTED);
                        pDSecTest5.UpdateTestDesc("Could not find Expected messages, verify protocol capture and re-run if required.");
                    }
                    // text4 and text5 are applied only after the branches.
                    pDSecTest5.UpdateTestDesc(text4);
                    pDSecTest6.UpdateTestDesc(text5);
                    pDTestResult2.AddSecTest(pDSecTest5);
                    pDTestResult2.AddSecTest(pDSecTest6);
                    // Only FAIL sub-tests are copied into the parent description, as in the first
                    // block's sink-cap result.
                    if (pDSecTest5.GetTestResult() == TestResult.FAIL)
                    {
                        pDTestResult2.UpdateTestDesc(pDSecTest5.GetTestDesc());
                    }
                    if (pDSecTest6.GetTestResult() == TestResult.FAIL)
                    {
                        pDTestResult2.UpdateTestDesc(pDSecTest6.GetTestDesc());
                    }
                    testInfo.TestResultObject.AddTest(pDTestResult2);
                    // Sink-cap check for the second block, under pDTestResult3 with sub-tests
                    // numbered _(3) and _(4).
                    msgSecToMatch2 = new ValidateMsgSeq(MsgType.GetSinkCap, isSOP: true, 0, SOP_TYPE.SOP);
                    msgToVerify2 = new ValidateMsgSeq(MsgType.GiveSinkCap, isSOP: false, 0, SOP_TYPE.SOP);
                    PDMessage pDMessage7 = objHelper.objHelper.Get_PDMessage(m_msgList, msgSecToMatch2);
                    PDMessage pDMessage8 = objHelper.objHelper.Get_PDMessage(m_msgList, msgToVerify2, SOP_TYPE.SOP, msgSecToMatch2);
                    PDSecTest pDSecTest7 = new PDSecTest(pDTestResult3.TestName + "_(3)");
                    PDSecTest pDSecTest8 = new PDSecTest(pDTestResult3.TestName + "_(4)");
                    string text6 = "";
                    string text7 = "";
                    // Here sub-tests 7 and 8 always share a verdict. Both PASS when a GiveSinkCap
                    // reply follows the request, and both FAIL, pointing at the request's capture
                    // index, when it does not.
                    if (pDMessage7 != null)
                    {
                        if (pDMessage8 != null)
                        {
                            pDSecTest7.UpdateTestResult(TestResult.PASS);
                            text6 = "DUT responded with sink_cap message at protocol index #" + (objHelper.ProtCapStartInd + pDMessage8.ActualGlobalIndex);
                            pDSecTest7.ProtCaptureIndex = objHelper.ProtCapStartInd + pDMessage8.ActualGlobalIndex;
                            pDSecTest7.StartTime = pDMessage8.dStartTime;
                            pDSecTest7.StopTime = pDMessage8.dStopTime;
                            pDSecTest8.UpdateTestResult(TestResult.PASS);
                        }
                        else
                        {
                            pDSecTest7.UpdateTestResult(TestResult.FAIL);
                            text6 = "DUT failed to sent sink capabilities message for Get_Sink_Caps at protocol index #" + (pDMessage7.ActualGlobalIndex + objHelper.ProtCapStartInd);
                            pDSecTest7.ProtCaptureIndex = pDMessage7.ActualGlobalIndex + objHelper.ProtCapStartInd;
                            pDSecTest7.StartTime = pDMessage7.dStartTime;
                            pDSecTest7.StopTime = pDMessage7.dStopTime;
                            pDSecTest8.UpdateTestResult(TestResult.FAIL);
                            text7 = "DUT failed to sent sink capabilities message for Get_Sink_Caps. Get_Sink_Caps protocol index #" + (pDMessage7.ActualGlobalIndex + objHelper.ProtCapStartInd);
                            pDSecTest8.ProtCaptureIndex = pDMessage7.ActualGlobalIndex + objHelper.ProtCapStartInd;
                            pDSecTest8.StartTime = pDMessage7.dStartTime;
                            pDSecTest8.StopTime = pDMessage7.dStopTime;
                        }
                    }
                    else
                    {
                        // A missing request marks sub-test 7 UNEXPECTED and leaves sub-test 8
                        // unset.
                        pDSecTest7.UpdateTestResult(TestResult.UNEXPECTED);
                        pDSecTest7.UpdateTestDesc("Could not find Expected messages, verify protocol capture and re-run if required.");
                    }
                    pDSecTest7.UpdateTestDesc(text6);
                    pDSecTest8.UpdateTestDesc(text7);
                    pDTestResult3.AddSecTest(pDSecTest7);
                    pDTestResult3.AddSecTest(pDSecTest8);
                    // Any non-PASS verdict, including UNEXPECTED, feeds the parent description
                    // here.
                    if (pDSecTest7.GetTestResult() != TestResult.PASS)
                    {
                        pDTestResult3.UpdateTestDesc(pDSecTest7.GetTestDesc());
                    }
                    if (pDSecTest8.GetTestResult() != TestResult.PASS)
                    {
                        pDTestResult3.UpdateTestDesc(pDSecTest8.GetTestDesc());
                    }
                    testInfo.TestResultObject.AddTest(pDTestResult3);
                }
            }
            catch (Exception ex)
            {
                // An exception skips all remaining checks and sets the return value to false. It
                // is logged with the method name, and control falls through to Stop_Service.
                flag = false;
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.LogFileMsg, "ComplianceTest : ProtocolTest_PT_13_12_1_BMC_PROT_SEQ_GETCAPS() -> ", ex);
            }
            // Reached after normal completion or a caught exception; the early returns call
            // Stop_Service themselves.
            objHelper.Stop_Service(testInfo.DisplayName, IsAddPktList: true, testInfo);
            return flag;
        }

        /// <summary>
        /// Checks cable handling through a contract negotiated with objHelper.IsVDM3AConfig set. It
        /// expects the DUT to send a cable Discover Identity VDM and to offer no source PDO above 3
        /// A or 20 V. ChargingAdapter and BasicHost DUTs, and runs on the FlippedCableTestFixtureC
        /// fixture, are reported NOT_EXECUTED. Returns false only on a failed contract or a caught
        /// exception.
        /// </summary>
        public bool ProtocolTest_PT_13_12_2_BMC_PROT_SEQ_CHKCAB_P_PC(TestCaseDetails testInfo)
        {
            bool flag = true;
            try
            {
                // The test runs only when all three conditions hold: the DUT is not a
                // ChargingAdapter, not a BasicHost, and port 1 does not use
                // FlippedCableTestFixtureC.
                if (DUTType != USBPDDeviceType.ChargingAdapter && DUTType != USBPDDeviceType.BasicHost && !(ModuleHelper.TestCable_P1 == TestCable.FlippedCableTestFixtureC))
                {
                    // Configures the tester controller as a consumer requesting 5 V on a dual-role
                    // port, with all three swap types disabled before negotiation. opType set
                    // below is what SimulatePDContract receives.
                    DevPdCtrl.SetControllerConfiguration(ControllerConfigEnum.Tester_Consumer_Request5V_DRPORT_ConsumerOrProvider_With_Vline_05V);
                    DevPdCtrl.SendPRSwap(PR_SWAP_ENUM.DISABLE);
                    DevPdCtrl.SendDRSwap(DR_SWAP_ENUM.disable);
                    DevPdCtrl.SendVCONNSwap(VCONN_SWAP_ENUM.disabled);
                    string displayName = testInfo.DisplayName;
                    ControllerConfigEnum opType = ControllerConfigEnum.Tester_Provider;
                    // Both result names are fixed strings, each created with a second argument of
                    // 1.
                    PDTestResult pDTestResult = new PDTestResult("BMC_PROT_SEQ_CHKCAB_P_PC_1_DISC_SOP1", 1);
                    PDTestResult pDTestResult2 = new PDTestResult("BMC_PROT_SEQ_CHKCAB_ P_PC _2_(>3A)", 1);
                    // Set before the contract and cleared on both exits: the early return and the
                    // common exit at the end.
                    objHelper.IsVDM3AConfig = true;
                    ReturnStatus returnStatus = objHelper.SimulatePDContract(opType, m_testerRpval, null, new Configure_PDC(1u, 0.1, 0.1, 5.0), displayName, IsPD3Validate: false, null, IsStreamerServiceStart: true, 2, 8, EnableQD: false);
                    // A failed contract clears IsVDM3AConfig before returning false, because this
                    // exit skips the common cleanup at the end.
                    if (!returnStatus.Status)
                    {
                        testInfo.TestResultObject.UpdateTestResult(TestResult.FAIL);
                        testInfo.TestResultObject.UpdateTestDesc("PD Contract is not negotiated");
                        objHelper.Stop_Service(testInfo.DisplayName, IsAddPktList: true, testInfo);
                        objHelper.IsVDM3AConfig = false;
                        return returnStatus.Status;
                    }
                    // Scans every CC-line message the streamer captured. The first VDM that is
                    // either a DISCOVER_ID_INITIATOR command or sent on SOP' marks the discovery
                    // result PASS, and the scan stops there.
                    for (int i = 0; i < objHelper.m_StrmSrv.GetCCLineMsg.Count; i++)
                    {
                        if (objHelper.m_StrmSrv.GetCCLineMsg[i].msgType == MsgType.VDM && (objHelper.m_StrmSrv.GetCCLineMsg[i].vdmCmd == VDM_CMD.DISCOVER_ID_INITIATOR || objHelper.m_StrmSrv.GetCCLineMsg[i].sopType == SOP_TYPE.SOPPrime))
                        {
                            pDTestResult.UpdateTestResult(TestResult.PASS);
                            break;
                        }
                    }
                    // No matching VDM leaves the result non-PASS, so it is forced to FAIL with a
                    // description.
                    if (pDTestResult.TestResult != TestResult.PASS)
                    {
                        pDTestResult.TestResult = TestResult.FAIL;
                        pDTestResult.UpdateTestDesc("DUT failed to send DISCOVER-ID-INITIATER to cable");
                    }
                    testInfo.TestResultObject.AddTest(pDTestResult);
                    // The PDO list comes from the source-capability packets among the same CC-line
                    // messages.
                    List<PsTestSelection> pDOList_SrcPkt = objHelper.objHelper.GetPDOList_SrcPkt(objHelper.m_StrmSrv.GetCCLineMsg);
                    bool pdoOverLimit = false;
                    // A non-PPS PDO is over the limit when its current exceeds 3.0 or its voltage
                    // exceeds 20.0. A PPS PDO is over when its current exceeds 3.0 or getProgVolt
                    // of its voltage exceeds 20. The first over-limit PDO ends the scan. For
                    // example, a fixed PDO of 20 V at 5 A sets the flag, while one of 9 V at 3 A
                    // continues.
                    for (int j = 0; j < pDOList_SrcPkt.Count; j++)
                    {
                        if (pDOList_SrcPkt[j].supplytype != PowerSupplyType.PPS)
                        {
                            if (!(pDOList_SrcPkt[j].Current > 3.0) && !(pDOList_SrcPkt[j].Voltage > 20.0))
                            {
                                continue;
                            }
                            pdoOverLimit = true;
                        }
                        else if (!(pDOList_SrcPkt[j].Current > 3.0) && ModuleHelper.getProgVolt(pDOList_SrcPkt[j].Voltage) <= 20)
                        {
                            continue;
                        }
                        pdoOverLimit = true;
                        break;
                    }
                    // An empty PDO list never sets the flag, so this result passes.
                    if (!pdoOverLimit)
                    {
                        pDTestResult2.TestResult = TestResult.PASS;
                    }
                    else
                    {
                        pDTestResult2.TestResult = TestResult.FAIL;
                        pDTestResult2.UpdateTestDesc("DUT Sent capabilities more then 3A/20V with Unmarked cables.");
                    }
                    testInfo.TestResultObject.AddTest(pDTestResult2);
                }
                else
                {
                    // In the not-applicable case the whole test is NOT_EXECUTED. The captive-cable
                    // reason takes precedence whenever the flipped-cable fixture is in use, even
                    // for ChargingAdapter or BasicHost DUTs.
                    testInfo.TestResultObject.UpdateTestResult(TestResult.NOT_EXECUTED);
                    if (!(ModuleHelper.TestCable_P1 == TestCable.FlippedCableTestFixtureC))
                    {
                        testInfo.TestResultObject.UpdateTestDesc("Test is not applicable to " + DUTType.DeclaredName() + " DUT's.");
                    }
                    else
                    {
                        testInfo.TestResultObject.UpdateTestDesc("Test is not applicable for DUT's with captive cable.");
                    }
                }
            }
            catch (Exception ex)
            {
                // Logs the exception and returns false after the common cleanup below.
                flag = false;
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.LogFileMsg, "ComplianceTest : ProtocolTest_PT_13_12_2_BMC_PROT_SEQ_CHKCAP_P_PC() -> ", ex);
            }
            // Clears the 3 A VDM configuration before stopping the service, on normal, skipped and
            // exception paths alike.
            objHelper.IsVDM3AConfig = false;
            objHelper.Stop_Service(testInfo.DisplayName, IsAddPktList: true, testInfo);
            return flag;
        }
    }
}
