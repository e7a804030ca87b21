/*
 * Runs three USB PD physical-layer BIST framing tests (E13, E14, E15) against a device under test
 * or, in cable-tester mode, against a cable. Each TD_ entry method first picks a controller role
 * from UUTtype and simulates a PD contract that ends in BIST. It then records how many CC-line
 * messages have been captured so far, calls a Config_ method that builds and sends a message
 * group, and calls the matching Validate_ method, which scans the capture from that recorded index
 * and grades the result. For ClientTempDetectDev a second pass runs in the provider role and is
 * graded separately. All methods share objTester, objTstrComm and its capture list, so
 * IsTesterCommEn and the SOP configuration are restored after each pass and at the end of every
 * entry method.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AppFrameWork;
using SelvaDex;
using BeltaRex;
using TestCaseHelper;

namespace USB_PDModule {
public partial class DeterministicTestEngine {

        /// <summary>
        /// E13 entry point. Verdicts are written into PDTestResult objects that are added to
        /// testObj.TestResultObject. The returned bTestResult is only ever assigned false in this
        /// method, so callers read the outcome from the result object, not from the return value.
        /// </summary>
        public bool TD_PD_PHY_E13_Valid_SOP_PP_Framing(TestCaseDetails testObj) {
            var bTestResult = false;
            ReturnStatus returnStatus = null;
            // SOP_P stays in effect only on the cable-tester path; for every other device type it
            // is replaced with SOP before any message is configured.
            var sSopType = SOP_TYPE.SOP_P;
            var iGCNLstCount = 0;
            int iPrevIndex;
            var iDelay = iPDCDelay;
            PDTestResult resUFP = null, resDFP = null;
            try {
                // The UFP result is always created, but it is only added to testObj on the device
                // path. The DFP result is added only when UUTtype is ClientTempDetectDev. The
                // cable path writes straight into testObj.TestResultObject and uses neither
                // object.
                resUFP = new PDTestResult(testObj.DisplayName + "_UFP", TestPriority.EssentialForLabelling);
                resDFP = new PDTestResult(testObj.DisplayName + "_DFP", TestPriority.Phase2);
                if (UUTtype != USBPDDeviceType.USBCableTester) {
                    sSopType = SOP_TYPE.SOP;
                    var controllerConfigEnum = ControllerConfigEnum.ProviderSinkTest;
                    // Role selection: USBC1Port, USBOtherPort and ClientTempDetectDev are driven
                    // with ConsumerSourceTest; every other non-cable type uses ProviderSinkTest. A
                    // ClientTempDetectDev therefore gets ConsumerSourceTest here and
                    // ProviderSinkTest in its second pass.
                    if (UUTtype == USBPDDeviceType.USBC1Port || UUTtype == USBPDDeviceType.USBOtherPort ||
                        UUTtype == USBPDDeviceType.ClientTempDetectDev) controllerConfigEnum = ControllerConfigEnum.ConsumerSourceTest;

                    // The contract is negotiated with a Configure_PDC for MsgType.BIST. The
                    // boolean just before iDelay is true here and false in the second pass.
                    returnStatus = objTstrComm.SimulatePDContract(controllerConfigEnum, m_RpValue, null,
                        new Configure_PDC(MsgType.BIST), testObj.DisplayName, false, null, true, iDelay);
                    if (returnStatus.Status) {
                        //BIST for UFP, SOP 
                        iGCNLstCount = objTstrComm.m_StrmSrv.GetCCLineMsg.Count;
                        // Config_PHY_TestE13 reports through iPrevIndex where the validator should
                        // start. That value is passed in alongside the snapshot count.
                        Config_PHY_TestE13(sSopType, out iPrevIndex);
                        Validate_TD_PD_PHY_E13_Valid_SOP_PP_Framing(resUFP, iGCNLstCount, sSopType, iPrevIndex);
                        // Tester communication and the SOP setting are restored after the UFP pass
                        // is graded and before any DFP contract is simulated, so the second pass
                        // starts from the tester's normal state.
                        objTester.IsTesterCommEn = true;
                        objTester.Configure_SOP(true);
                        testObj.TestResultObject.AddTest(resUFP);
                        // Only ClientTempDetectDev gets the second pass. A fresh contract is
                        // negotiated and a fresh capture snapshot taken, so the DFP result counts
                        // only its own traffic.
                        if (UUTtype == USBPDDeviceType.ClientTempDetectDev) {
                            controllerConfigEnum = ControllerConfigEnum.ProviderSinkTest;
                            returnStatus = objTstrComm.SimulatePDContract(controllerConfigEnum, m_RpValue, null,
                                new Configure_PDC(MsgType.BIST), testObj.DisplayName, false, null, false,
                                iDelay);
                            if (returnStatus.Status) {
                                //BIST for DFP, SOP
                                iGCNLstCount = objTstrComm.m_StrmSrv.GetCCLineMsg.Count;
                                Config_PHY_TestE13(sSopType, out iPrevIndex);
                                Validate_TD_PD_PHY_E13_Valid_SOP_PP_Framing(resDFP, iGCNLstCount, sSopType, iPrevIndex);
                            }
                            else {
                                // When the contract fails, the controller's PDC result and error
                                // text become the verdict and no test group is sent. The result is
                                // still added so the failure is reported.
                                resDFP.UpdateTestResult(returnStatus.PDCtestRes);
                                resDFP.UpdateTestDesc(returnStatus.GetError(), -1, false);
                            }

                            testObj.TestResultObject.AddTest(resDFP);
                        }
                    }
                    else {
                        resUFP.UpdateTestResult(returnStatus.PDCtestRes);
                        resUFP.UpdateTestDesc(returnStatus.GetError(), -1, false);
                        testObj.TestResultObject.AddTest(resUFP);
                    }
                }
                else {
                    //BIST ON SOP'.
                    objTester.PrepareCableTesterMode(m_dVConn, false, true, true);
                    objTstrComm.Start_Service(testObj.DisplayName, lsadcChCable);
                    Config_Cable_PreRequisites();
                    // No contract is simulated on this path; returnStatus is only set to success
                    // and is not read again.
                    returnStatus = new ReturnStatus(true);
                    returnStatus.Status = true;
                    sSopType = SOP_TYPE.SOP_P;
                    Config_PHY_TestE13(sSopType, out iPrevIndex);
                    Validate_TD_PD_PHY_E13_Valid_SOP_PP_Framing(testObj.TestResultObject, iGCNLstCount, sSopType,
                        iPrevIndex);
                }
            }
            catch (Exception ex) {
                // An exception ends the test but not the cleanup below. Any result already added
                // to testObj stays there.
                bTestResult = false;
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error,
                    "DeterministicTestEngine->TD_PD_PHY_E9_Valid_SOP_Framing() " + ex);
            }

            // Cleanup runs on every path, including after an exception. The SOP configuration is
            // reset first and the capture service is then stopped.
            objTester.Configure_SOP();

            objTstrComm.Stop_Service(testObj.DisplayName, true, testObj);

            return bTestResult;
        }

        /// <summary>
        /// Assembles and sends the E14 group. The order is one DataSoftReset on sopType, then six
        /// blocks, each made of one BIST frame followed by ten DataSoftReset messages on SOP_PP.
        /// That gives 1 + 6 × 11 = 67 entries, 60 of them SOP_PP DataSoftReset copies. Returns the
        /// group, or null if an exception occurred; the callers in this file ignore it.
        /// </summary>
        public FwMsgGrp Config_PHY_TestE14(SOP_TYPE sopType) {
            // Tester communication is off while the group is assembled and is switched back on
            // before the group is loaded, as well as in the catch and on exit.
            objTester.IsTesterCommEn = false;
            FwMsgGrp grp = null;
            try {
                grp = new FwMsgGrp();
                grp.cfgType = FwMsgCfgType.InfoGroup;

                var m = new FwMsgCfg(true, false, sopType);
                // One seven-word payload is shared by the lead message and the SOP_PP messages, so
                // all DataSoftReset messages in the group carry the same data objects.
                var lstInfo = new List<uint>(new uint[] { (1u << 31)/*0x80000000*/, 0x2, 0x3, 0x4, 0x5, 0x6, 0x7 });
                m.UpdateHeader(MsgType.DataSoftReset, m_iSpecRev, lstInfo.Count);
                m.UpdatePayload(lstInfo);
                grp.msgList.Add(m);

                // The same gcCfg instance is added repeatedly, so all repeated SOP_PP entries
                // reference one object; changing it after it is added changes every one of them.
                var gcCfg = new FwMsgCfg(false, false, SOP_TYPE.SOP_PP);
                gcCfg.UpdateHeader(MsgType.DataSoftReset, m_iSpecRev, lstInfo.Count);
                gcCfg.UpdatePayload(lstInfo);

                long errorBits = 540870;
                var bistCfg = new FwMsgCfg(false, false, SOP_TYPE.SOP_PP, true);
                // Configure_SOP(false, bits) fills objTester.m_databuffer_PDC, and its contents
                // are copied into a BIST-flagged FwMsgCfg as raw header and payload.
                objTester.Configure_SOP(false, errorBits);
                // ToArray copies the buffer at this moment, so each BIST frame keeps its own bytes
                // even though the next Configure_SOP call refills the same buffer.
                bistCfg.MsgHdrPld.AddRange(objTester.m_databuffer_PDC.ToArray());
                grp.msgList.Add(bistCfg);

                for (var i = 0; i < 10; i++) grp.msgList.Add(gcCfg);

                // Five more error-bit values, each producing one more BIST frame followed by its
                // own block of ten SOP_PP messages.
                long[] arCERR = {
                    548934,
                    549058,
                    802897,
                    803586,
                    811074
                };
                for (var i = 0; i < arCERR.Length; i++) {
                    bistCfg = new FwMsgCfg(false, false, SOP_TYPE.SOP_PP, true);
                    objTester.Configure_SOP(false, arCERR[i]);
                    bistCfg.MsgHdrPld.AddRange(objTester.m_databuffer_PDC.ToArray());
                    grp.msgList.Add(bistCfg);
                    for (var j = 0; j < 10; j++) grp.msgList.Add(gcCfg);
                }

                objTester.IsTesterCommEn = true;
                // The group is loaded before the controller is switched to packet-monitor mode.
                // The wait that follows uses the group's own total transmit and receive time, so a
                // longer group waits longer automatically.
                objTester.ConfigGroupMsgs(grp, FwMsgGroupCategory.LoadPayload);
                objTester.SetControllerConfiguration(ControllerConfigEnum.ConsumerSinkPacketMonitorTest);

                //api_wait to add delay to make sure proper number of msgs are captured before verifying it. 
                objTstrComm.WaitFor(grp.GetTotalTime_TxRx());

                // Runs only after the full group time has elapsed.
                objTstrComm.VerifyChangeInMsgCount(3);
            }
            catch (Exception ex) {
                // On an exception, communication is re-enabled at once and null is returned. The
                // lines after the catch run anyway.
                objTester.IsTesterCommEn = true;
                grp = null;
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error,
                    "DeterministicTestEngine->Config_PHY_TestE10() " + ex);
            }

            objTester.IsTesterCommEn = true;
            return grp;
        }

        /// <summary>
        /// Grades E14 from the capture. It looks for the first DataSoftReset on soptype at or after
        /// iPrevInd, then the GoodCRC that answers it, then counts every BIST or DataSoftReset
        /// message after that GoodCRC up to the end of the capture. No lead message gives Fail, and
        /// a missing GoodCRC gives Error. Exceptions are only logged and leave the result as it
        /// was.
        /// </summary>
        public void Validate_TD_PD_PHY_E14_Invalid_SOP_PP_Framing(PDTestResult testObj, int iPrevInd,
            SOP_TYPE soptype) {
            try {
                var capMsgList = objTstrComm.m_StrmSrv.GetCCLineMsg;
                var seqValid = new ValidateMsgSeq(MsgType.DataSoftReset, true, 0, soptype);

                // The helper is given the start index so messages from before the group are
                // skipped. A null result means no matching DataSoftReset was found.
                var corruptMsg = objHelperclass.GetPDMsgFromList(capMsgList, seqValid, iPrevInd);
                if (corruptMsg != null) {
                    testObj.MapPacketDetails(corruptMsg, testObj);
                    // The index moves to the matched message so the GoodCRC search starts there
                    // rather than at the original snapshot.
                    iPrevInd = corruptMsg.MsgInd;

                    var goodCRCmsg = objHelperclass.VerifyGoodCRCresponse(testObj,
                        objTstrComm.m_StrmSrv.GetCCLineMsg,
                        MsgType.DataSoftReset, soptype, 0, true, true, iPrevInd);

                    if (goodCRCmsg != null) {
                        testObj.MapPacketDetails(goodCRCmsg, testObj);

                        iPrevInd = goodCRCmsg.MsgInd;
                        // Counting starts one past the GoodCRC so neither the lead message nor its
                        // reply is counted.
                        iPrevInd = iPrevInd + 1;

                        var iCount = 0;
                        // Both BIST and DataSoftReset types are counted, and each counted message
                        // is also mapped into the result's packet details.
                        for (var i = iPrevInd; i < capMsgList.Count; i++) {
                            if (capMsgList[i].msgType == MsgType.BIST ||
                                capMsgList[i].msgType == MsgType.DataSoftReset) {
                                testObj.MapPacketDetails(capMsgList[i], testObj);
                                iCount++;
                            }
                        }

                        FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Debug,
                            string.Format("#BIST count validation change - {0} - BIST:{1}", testObj.TestName,
                                iCount));

                        // 60 matches the number of SOP_PP DataSoftReset copies queued by
                        // Config_PHY_TestE14 (six blocks of ten). With m_IBISTPktTolerance at 5,
                        // for example, 55 or more counted messages pass and 54 fails.
                        var iExpCount = 60;
                        if (iCount >= iExpCount - m_IBISTPktTolerance) {
                            testObj.UpdateTestResult(TestResult.Pass);
                        }
                        else {
                            testObj.UpdateTestResult(TestResult.Fail);
                            testObj.UpdateTestDesc("Number of BIST packets with SOP flip is less than 60");
                        }
                    }
                    else {
                        testObj.UpdateTestResult(TestResult.Error);
                        testObj.UpdateTestDesc("DUT failed to send GoodCRC for BIST with SOP'");
                    }
                }
                else {
                    testObj.UpdateTestResult(TestResult.Fail);
                    testObj.UpdateTestDesc("Tester failed to send BIST with SOP'");
                }
            }
            catch (Exception ex) {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error,
                    "DeterministicTestEngine->Validate_TD_PD_PHY_E14_Invalid_SOP_PP_Framing() " + ex);
            }
        }

        /// <summary>
        /// E14 entry point, with the same flow as E13 except that it uses Config_PHY_TestE14 and
        /// its validator. Here the DFP result also has EssentialForLabelling priority.
        /// </summary>
        public bool TD_PD_PHY_E14_Invalid_SOP_PP_Framing(TestCaseDetails testObj) {
            var bTestResult = false;
            var sopType = SOP_TYPE.SOP_P;
            ReturnStatus returnStatus = null;
            var iGCNLstCount = 0;
            var iDelay = iPDCDelay;
            PDTestResult resUFP = null, resDFP = null;
            try {
                resUFP = new PDTestResult(testObj.DisplayName + "_UFP", TestPriority.EssentialForLabelling);
                resDFP = new PDTestResult(testObj.DisplayName + "_DFP", TestPriority.EssentialForLabelling);
                if (UUTtype != USBPDDeviceType.USBCableTester) {
                    sopType = SOP_TYPE.SOP;
                    var controllerConfigEnum = ControllerConfigEnum.ProviderSinkTest;
                    if (UUTtype == USBPDDeviceType.USBC1Port || UUTtype == USBPDDeviceType.USBOtherPort ||
                        UUTtype == USBPDDeviceType.ClientTempDetectDev) controllerConfigEnum = ControllerConfigEnum.ConsumerSourceTest;
                    returnStatus = objTstrComm.SimulatePDContract(controllerConfigEnum, m_RpValue, null,
                        new Configure_PDC(MsgType.BIST), testObj.DisplayName, false, null, true, iDelay);

                    if (returnStatus.Status) {
                        // Snapshot taken before Config_PHY_TestE14 sends the group; the validator
                        // starts its search from this index.
                        iGCNLstCount = objTstrComm.m_StrmSrv.GetCCLineMsg.Count;
                        //BIST for UFP, SOP
                        Config_PHY_TestE14(sopType);
                        Validate_TD_PD_PHY_E14_Invalid_SOP_PP_Framing(resUFP, iGCNLstCount, sopType);

                        objTester.IsTesterCommEn = true;
                        objTester.Configure_SOP(true);
                        testObj.TestResultObject.AddTest(resUFP);

                        if (UUTtype == USBPDDeviceType.ClientTempDetectDev) {
                            controllerConfigEnum = ControllerConfigEnum.ProviderSinkTest;
                            returnStatus = objTstrComm.SimulatePDContract(controllerConfigEnum, m_RpValue, null,
                                new Configure_PDC(MsgType.BIST), testObj.DisplayName, false, null, false,
                                iDelay);
                            if (returnStatus.Status) {
                                //BIST for DFP, SOP
                                iGCNLstCount = objTstrComm.m_StrmSrv.GetCCLineMsg.Count;
                                Config_PHY_TestE14(sopType);
                                Validate_TD_PD_PHY_E14_Invalid_SOP_PP_Framing(resDFP, iGCNLstCount, sopType);
                            }
                            else {
                                resDFP.UpdateTestResult(returnStatus.PDCtestRes);
                                resDFP.UpdateTestDesc(returnStatus.GetError(), -1, false);
                            }

                            testObj.TestResultObject.AddTest(resDFP);
                        }
                    }
                    else {
                        resUFP.UpdateTestResult(returnStatus.PDCtestRes);
                        resUFP.UpdateTestDesc(returnStatus.GetError(), -1, false);
                        testObj.TestResultObject.AddTest(resUFP);
                    }
                }
                else {
                    //BIST ON SOP'.
                    objTester.PrepareCableTesterMode(m_dVConn, false, true, true);
                    // Cable path: the service is started directly and iGCNLstCount stays 0, so the
                    // validator searches from the start of the capture.
                    objTstrComm.Start_Service(testObj.DisplayName, lsadcChCable);
                    Config_Cable_PreRequisites();
                    returnStatus = new ReturnStatus(true);
                    returnStatus.Status = true;
                    sopType = SOP_TYPE.SOP_P;
                    Config_PHY_TestE14(sopType);
                    Validate_TD_PD_PHY_E14_Invalid_SOP_PP_Framing(testObj.TestResultObject, iGCNLstCount, sopType);
                }
            }
            catch (Exception ex) {
                bTestResult = false;
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error,
                    "DeterministicTestEngine->TD_PD_PHY_E10_Invalid_SOP_Framing() " + ex);
            }

            // Cleanup here stops the service before resetting SOP, the reverse of the E13 order.
            // It runs on every path.
            objTstrComm.Stop_Service(testObj.DisplayName, true, testObj);

            objTester.Configure_SOP();
            return bTestResult;
        }

        /// <summary>
        /// Assembles and sends the E15 group using the debug SOP types. It contains one
        /// DataSoftReset on soptype, ten on SOP_P_DEBUG, twenty BIST frames each followed by ten
        /// SOP_P_DEBUG messages, then ten SOP_PP_DEBUG messages and twenty BIST frames each
        /// followed by ten SOP_PP_DEBUG messages. That is 461 entries, 420 of them debug
        /// DataSoftReset copies.
        /// </summary>
        public FwMsgGrp Config_PHY_TestE15(SOP_TYPE soptype) {
            objTester.IsTesterCommEn = true;
            // The controller is switched to OnDebugAccProductsModeTest while communication is
            // still enabled. Only after that is communication disabled for assembly.
            objTester.SetControllerConfiguration(ControllerConfigEnum.OnDebugAccProductsModeTest);

            objTester.IsTesterCommEn = false;
            FwMsgGrp grp = null;
            var lstInfo = new List<uint>(new uint[] { (1u << 31), 0x2, 0x3, 0x4, 0x5, 0x6, 0x7 });
            try {
                grp = new FwMsgGrp();
                grp.cfgType = FwMsgCfgType.InfoGroup;

                var m = new FwMsgCfg(false, false, soptype);
                m.UpdateHeader(MsgType.DataSoftReset, m_iSpecRev, lstInfo.Count);
                m.UpdatePayload(lstInfo);
                grp.msgList.Add(m);

                var gcCfg = new FwMsgCfg(false, false, SOP_TYPE.SOP_P_DEBUG);
                gcCfg.UpdateHeader(MsgType.DataSoftReset, m_iSpecRev, lstInfo.Count);
                // Both timers are set to 120 on every debug DataSoftReset and BIST entry.
                gcCfg.RxExpTimer = 120;
                gcCfg.TxTimer = 120;
                gcCfg.UpdatePayload(lstInfo);
                for (var i = 0; i < 10; i++) grp.msgList.Add(gcCfg);

                long errorBits = 812838;
                var bitNo = 1;
                var bistCfg = new FwMsgCfg(false, false, SOP_TYPE.SOP_P_DEBUG, true);
                for (var i = 0; i < 20; i++) {
                    bistCfg = new FwMsgCfg(false, false, SOP_TYPE.SOP_P_DEBUG, true);
                    // bitNo runs from 1 to 20, so each BIST frame flips one different bit of
                    // errorBits. The first uses errorBits ^ 2 and the last errorBits ^ (1 << 20),
                    // which is errorBits ^ 1048576.
                    var val = errorBits ^ (1 << bitNo);
                    objTester.Configure_SOP(false, val);
                    bistCfg.MsgHdrPld.AddRange(objTester.m_databuffer_PDC.ToArray());
                    bistCfg.TxTimer = 120;
                    bistCfg.RxExpTimer = 120;
                    grp.msgList.Add(bistCfg);
                    bitNo++;
                    for (var j = 0; j < 10; j++) grp.msgList.Add(gcCfg);
                }

                // gcCfg is replaced with a new SOP_PP_DEBUG object. Entries already added keep
                // referencing the earlier SOP_P_DEBUG instance.
                gcCfg = new FwMsgCfg(false, false, SOP_TYPE.SOP_PP_DEBUG);
                gcCfg.UpdateHeader(MsgType.DataSoftReset, m_iSpecRev, lstInfo.Count);
                gcCfg.TxTimer = 120;
                gcCfg.RxExpTimer = 120;
                gcCfg.UpdatePayload(lstInfo);
                for (var i = 0; i < 10; i++) grp.msgList.Add(gcCfg);

                long errorBits2 = 812241;
                // bitNo is reset so the second series flips the same bit positions, from 1 to 20,
                // but in errorBits2.
                bitNo = 1;
                bistCfg = new FwMsgCfg(false, false, SOP_TYPE.SOP_PP_DEBUG, true);
                for (var i = 0; i < 20; i++) {
                    bistCfg = new FwMsgCfg(false, false, SOP_TYPE.SOP_PP_DEBUG, true);
                    var val = errorBits2 ^ (1 << bitNo);
                    objTester.Configure_SOP(false, val);
                    bistCfg.MsgHdrPld.AddRange(objTester.m_databuffer_PDC.ToArray());
                    bistCfg.TxTimer = 120;
                    bistCfg.RxExpTimer = 120;
                    grp.msgList.Add(bistCfg);
                    bitNo++;
                    for (var j = 0; j < 10; j++) grp.msgList.Add(gcCfg);
                }

                objTester.IsTesterCommEn = true;
                objTester.ConfigGroupMsgs(grp, FwMsgGroupCategory.LoadPayload);
                // As in E14, the group is loaded before packet-monitor mode is selected. Here the
                // wait that follows is a dynamic read plus a fixed wait rather than the group's
                // computed time.
                objTester.SetControllerConfiguration(ControllerConfigEnum.ConsumerSinkPacketMonitorTest);

                //30 bist messages can come within this time range.
                Read_All_Packets_Dynamic_Delay(360 /*wait tym*/, 30 /*pkt cnt*/);

                //Additional wait for 10s if needed
                objTstrComm.WaitFor(10000);

                // On success, Configure_SOP is called here and again after the catch, so it runs
                // twice.
                objTester.Configure_SOP();
            }
            catch (Exception ex) {
                // On an exception the group is discarded and null returned. Communication is
                // re-enabled and SOP reset after the catch.
                grp = null;
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error,
                    "DeterministicTestEngine->Config_PHY_TestE10() " + ex);
            }

            objTester.IsTesterCommEn = true;
            objTester.Configure_SOP();
            return grp;
        }

        /// <summary>
        /// Grades E15. It finds the first DataSoftReset on soptype from iPrevInd, finds its GoodCRC
        /// through the overload that takes the message's index and tester flag, then counts BIST
        /// and DataSoftReset messages after the GoodCRC. Pass requires at least 420 minus
        /// m_IBISTPktTolerance.
        /// </summary>
        public void Validate_TD_PD_PHY_E15_SOP_P_Debug_SOP_PP_Debug_Framing(PDTestResult testObj, int iPrevInd,
            SOP_TYPE soptype) {
            try {
                var count = 0;
                int iRetryCount = 0;
                bool bDiscardMatch = false;
                var capMsgList = objTstrComm.m_StrmSrv.GetCCLineMsg;
                PDMessage _msg = null;
                var seqValid = new ValidateMsgSeq(MsgType.DataSoftReset, true, 0, soptype);

                // The trailing true selects a different GetPDMsgFromList overload from the one
                // used in the E14 validator.
                _msg = objHelperclass.GetPDMsgFromList(capMsgList, seqValid, iPrevInd, true);
                if (_msg != null) {
                    testObj.MapPacketDetails(_msg, testObj);
                    // The index moves one past the lead message here; it is moved again past the
                    // GoodCRC before counting starts.
                    iPrevInd = _msg.MsgInd + 1;

                    var goodCRCmsg = objHelperclass.VerifyGoodCRCresponse(capMsgList, _msg.msgType, _msg.MsgInd,
                        _msg.IsTesterMsg, out iRetryCount, out bDiscardMatch);
                    if (goodCRCmsg != null) {
                        testObj.MapPacketDetails(goodCRCmsg, testObj);
                        iPrevInd = goodCRCmsg.MsgInd + 1;

                        for (var i = iPrevInd; i < capMsgList.Count; i++)
                            if (capMsgList[i].msgType == MsgType.BIST ||
                                capMsgList[i].msgType == MsgType.DataSoftReset) {
                                testObj.MapPacketDetails(capMsgList[i], testObj);
                                count++;
                            }

                        // 420 matches the debug DataSoftReset copies queued by Config_PHY_TestE15
                        // (10 + 200 + 10 + 200). With a tolerance of 20, for example, at least 400
                        // are needed.
                        var iExpCount = 420;
                        if (count >= iExpCount - m_IBISTPktTolerance) {
                            testObj.UpdateTestResult(TestResult.Pass);
                        }
                        else {
                            testObj.UpdateTestResult(TestResult.Fail);
                            testObj.UpdateTestDesc(
                                "Number of BIST packets with SOP flip is less than expected. Expected: " + iExpCount +
                                ", Obtained: " + count);
                        }
                    }
                    else {
                        testObj.UpdateTestResult(TestResult.Error);
                        testObj.UpdateTestDesc("DUT failed to respond with goodCRC for BIST test data with sop*");
                        // When GoodCRC is missing, the protocol-capture index is pointed at the
                        // unanswered lead message by adding the capture start offset to that
                        // message's global index.
                        testObj.ProtCaptureIndex = _msg.ActualGlobalIndex + objTstrComm.ProtCapStartInd;
                    }
                }
                else {
                    testObj.UpdateTestResult(TestResult.Fail);
                    testObj.UpdateTestDesc("Tester failed to send first BIST packet");
                }
            }
            catch (Exception ex) {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error,
                    "DeterministicTestEngine->Validate_TD_PD_PHY_E15_SOP_P_Debug_SOP_PP_Debug_Framing() " + ex);
            }
        }

        /// <summary>
        /// E15 entry point, with the same role selection, contract, snapshot and optional DFP pass
        /// as E13 and E14, using Config_PHY_TestE15 and its validator.
        /// </summary>
        public bool TD_PD_PHY_E15_SOP_P_Debug_SOP_PP_Debug_Framing(TestCaseDetails testObj) {
            var bTestResult = false;
            ReturnStatus returnStatus = null;
            var iGCNLstCount = 0;
            var iDelay = iPDCDelay;
            SOP_TYPE sopType = SOP_TYPE.SOP_P;
            PDTestResult resUFP = null, resDFP = null;
            try {
                resUFP = new PDTestResult(testObj.DisplayName + "_UFP", TestPriority.EssentialForLabelling);
                resDFP = new PDTestResult(testObj.DisplayName + "_DFP", TestPriority.EssentialForLabelling);
                if (UUTtype != USBPDDeviceType.USBCableTester) {
                    sopType = SOP_TYPE.SOP;
                    var controllerConfigEnum = ControllerConfigEnum.ProviderSinkTest;
                    if (UUTtype == USBPDDeviceType.USBC1Port || UUTtype == USBPDDeviceType.USBOtherPort ||
                        UUTtype == USBPDDeviceType.ClientTempDetectDev) controllerConfigEnum = ControllerConfigEnum.ConsumerSourceTest;
                    returnStatus = objTstrComm.SimulatePDContract(controllerConfigEnum, m_RpValue, null,
                        new Configure_PDC(MsgType.BIST), testObj.DisplayName, false, null, true, iDelay);
                    if (returnStatus.Status) {
                        //BIST for UFP, SOP
                        iGCNLstCount = objTstrComm.m_StrmSrv.GetCCLineMsg.Count;
                        // Config_PHY_TestE15 sends its lead message on sopType (SOP on this path),
                        // but all repeated messages use the fixed SOP_P_DEBUG and SOP_PP_DEBUG
                        // types.
                        Config_PHY_TestE15(sopType);
                        Validate_TD_PD_PHY_E15_SOP_P_Debug_SOP_PP_Debug_Framing(resUFP, iGCNLstCount, sopType);

                        objTester.IsTesterCommEn = true;
                        objTester.Configure_SOP(true);
                        testObj.TestResultObject.AddTest(resUFP);
                        if (UUTtype == USBPDDeviceType.ClientTempDetectDev) {
                            controllerConfigEnum = ControllerConfigEnum.ProviderSinkTest;
                            returnStatus = objTstrComm.SimulatePDContract(controllerConfigEnum, m_RpValue, null,
                                new Configure_PDC(MsgType.BIST), testObj.DisplayName, false, null, false,
                                iDelay);
                            if (returnStatus.Status) {
                                //BIST for DFP, SOP
                                iGCNLstCount = objTstrComm.m_StrmSrv.GetCCLineMsg.Count;
                                Config_PHY_TestE15(sopType);
                                Validate_TD_PD_PHY_E15_SOP_P_Debug_SOP_PP_Debug_Framing(resDFP, iGCNLstCount,
                                    sopType);
                            }
                            else {
                                resDFP.UpdateTestResult(returnStatus.PDCtestRes);
                                resDFP.UpdateTestDesc(returnStatus.GetError(), -1, false);
                            }

                            testObj.TestResultObject.AddTest(resDFP);
                        }
                    }
                    else {
                        resUFP.UpdateTestResult(returnStatus.PDCtestRes);
                        resUFP.UpdateTestDesc(returnStatus.GetError(), -1, false);
                        testObj.TestResultObject.AddTest(resUFP);
                    }
                }
                else {
                    //BIST ON SOP'.
                    objTester.PrepareCableTesterMode(m_dVConn, false, true, true);
                    // Cable path: as in the other tests, the start index stays 0 and the verdict
                    // goes straight into testObj.TestResultObject.
                    objTstrComm.Start_Service(testObj.DisplayName, lsadcChCable);
                    Config_Cable_PreRequisites();
                    returnStatus = new ReturnStatus(true);
                    returnStatus.Status = true;
                    sopType = SOP_TYPE.SOP_P;
                    Config_PHY_TestE15(sopType);
                    Validate_TD_PD_PHY_E15_SOP_P_Debug_SOP_PP_Debug_Framing(testObj.TestResultObject, iGCNLstCount,
                        sopType);
                }
            }
            catch (Exception ex) {
                bTestResult = false;
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error,
                    "DeterministicTestEngine->TD_PD_PHY_E15_SOP_P_Debug_SOP_PP_Debug_Framing() " + ex);
            }

            // Final cleanup on every path: communication is enabled, SOP is reset and then the
            // capture service is stopped.
            objTester.IsTesterCommEn = true;
            objTester.Configure_SOP();

            objTstrComm.Stop_Service(testObj.DisplayName, true, testObj);

            return bTestResult;
        }
    }
}
