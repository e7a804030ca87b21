using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

using BeltaRex;
using SelvaDex;
using TestCaseHelper;
using AppFrameWork;

#pragma warning disable

namespace USB_PDModule
{
    public partial class DeterministicTestEngine
    {

        /// <summary>
        /// Testcase:TD.PD.PHY.E9 Configure_PHY
        /// </summary>
        public FwMsgGrp Config_PHY_TestE9(SOP_TYPE soptype)
        {
            // Builds one message group for the E9 exchange, loads it, waits for the whole group to
            // play out, and returns the group, or null if any step throws. IsTesterCommEn is held
            // false while the group is assembled and set true just before ConfigGroupMsgs. The
            // catch block and the line after the try/catch set it true again, so the flag is on
            // when the method returns. Entry count: 2 leading packets + 9 repeats + 20 × (1
            // altered frame + 10 valid packets) = 231.
            objTester.IsTesterCommEn = false;
            FwMsgGrp testerGrp = null;
            try
            {
                testerGrp = new FwMsgGrp();
                testerGrp.cfgType = FwMsgCfgType.TOTAL_MSGS;
                //--First valid packet with SOP'
                FwMsgCfg testerCfg = new FwMsgCfg(true, false, soptype, false);
                //--Pkt:BIST-CarrierMode-2'
                List<uint> payl = new List<uint> { 2147483648U, 2, 3, 4, 5, 6, 7 };
                // The header length comes from payl.Count, so the seven-entry payload list yields
                // a seven-object BIST header.
                testerCfg.UpdateHeader(MsgType.BIST, m_iSpecRev, payl.Count, false);
                testerCfg.UpdatePayload(payl);
                testerCfg.TxTimer = 5; //setting a small timer so that each packet is sent out separately
                testerGrp.msgList.Add(testerCfg);
                // A second BIST on soptype with TxTimer 60 instead of 5, which leaves a longer gap
                // before the run of repeats that follows.
                FwMsgCfg testerRespCfg = new FwMsgCfg(true, false, soptype, false);
                testerRespCfg.UpdateHeader(MsgType.BIST, m_iSpecRev, payl.Count, false);
                testerRespCfg.UpdatePayload(payl);
                testerRespCfg.TxTimer = 60;
                testerGrp.msgList.Add(testerRespCfg);
                // The repeats are built on plain SOP whatever soptype is.
                // Validate_TD_PD_PHY_E9_Valid_SOP_Framing searches for SOP BIST packets after the
                // first GoodCRC, so these are the packets it counts.
                testerRespCfg = new FwMsgCfg(true, false, SOP_TYPE.SOP, false);
                testerRespCfg.UpdateHeader(MsgType.BIST, m_iSpecRev, payl.Count, false);
                testerRespCfg.UpdatePayload(payl);
                testerRespCfg.TxTimer = 5; //setting a small timer so that each packet is sent out separately

                for (int iRep = 0; iRep < 9; iRep++)
                {
                    testerGrp.msgList.Add(testerRespCfg);
                }

                //--Pkt:BIST-EyeMode-Invalid-Frame with distributed Bad combination of 8 bits
                long initialSOPval = 0x8E318;
                // iRemainder is the bit position to flip and rises by one per pass. The 20 altered
                // frames therefore flip bits 0 through 19 of initialSOPval in turn: i = 0 XORs
                // with 1, i = 3 XORs with 8, and i = 19 XORs with 524288.
                int iRemainder = 0;
                for (int i = 0; i < 20; i++)
                {
                    // The shift is done in int and then widened for the XOR; positions 0–19 stay
                    // well inside int range.
                    long val = initialSOPval ^ (1 << iRemainder);
                    FwMsgCfg testerCfg1 = new FwMsgCfg(false, false, soptype, true);
                    // Configure_SOP(false, val) prepares m_databuffer_PDC for this altered value.
                    // Its contents are copied into the raw config straight away because the next
                    // pass configures a different value.
                    objTester.Configure_SOP(false, val);
                    testerCfg1.MsgHdrPld.AddRange(objTester.m_databuffer_PDC.ToList());
                    // A new valid BIST config is built each pass and added ten times after the
                    // altered frame, so every bad frame is followed by ten good packets.
                    testerRespCfg = new FwMsgCfg(true, false, soptype, false);
                    testerRespCfg.UpdateHeader(MsgType.BIST, m_iSpecRev, payl.Count, false);
                    testerRespCfg.UpdatePayload(payl);
                    testerGrp.msgList.Add(testerCfg1);
                    iRemainder++;
                    //this loop is added to ensure valid packets after the invalid packet
                    for (int j = 0; j < 10; j++)
                    {
                        testerGrp.msgList.Add(testerRespCfg);
                    }
                }
                objTester.IsTesterCommEn = true;
                // The group is loaded and the controller configuration is set before waiting.
                // GetTotalTime_TxRx gives the group's combined TX/RX time, so the message-count
                // check runs only after all entries have been scheduled.
                objTester.ConfigGroupMsgs(testerGrp);
                objTester.SetControllerConfiguration(ControllerConfigEnum.CC_CapMismatch_CapMismatchReject_di_DataResetIDRst);
                objTstrComm.WaitFor(testerGrp.GetTotalTime_TxRx());

                objTstrComm.VerifyChangeInMsgCount(3, TIMEOUT_TYPE.No_Timeout, 2);
            }
            catch (Exception ex)
            {
                objTester.IsTesterCommEn = true;
                // A failure returns null and only logs the exception. The test methods in this
                // file do not use the returned group; grading depends only on the traffic captured
                // on the CC line.
                testerGrp = null;
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.ERROR, "DeterministicTestEngine->Config_PHY_TestE9() " + ex, DebLogIdentifier.None);
            }

            objTester.IsTesterCommEn = true;
            return testerGrp;
        }

        /// <summary>
        /// Testcase:TD.PD.PHY.E9 Validate_PHY
        /// </summary>
        public void Validate_TD_PD_PHY_E9_Valid_SOP_Framing(PDTestResult testObj, SOP_TYPE soptype, int iPrevInd)
        {
            // Grades the E9 exchange from the captured CC line messages, searching only from index
            // iPrevInd onward. It finds the first BIST on soptype, then the DUT's GoodCRC for it,
            // then ten BIST packets on SOP. For a non-host DUT each of the ten must also have a
            // GoodCRC. A missing tester packet gives Incomplete; a missing DUT reply gives Failed;
            // Passed needs all ten rounds counted. Exceptions are only logged, so testObj keeps
            // whatever it held at that point.
            try
            {
                List<PDMessage> pdMsgList = objTstrComm.m_StrmSrv.GetCCLineMsg;
                ValidateMsgSeq vMsgSeq = new ValidateMsgSeq(MsgType.BIST, true, 0, soptype, 0);
                PDMessage pdmsg_temp = null;
                PDMessage pdmsg = objHelperclass.GetPDMsgFromList(pdMsgList, vMsgSeq, iPrevInd);
                if (pdmsg != null)
                {
                    testObj.MapPacketDetails(pdmsg);
                    // The search start moves to the matched BIST, so the GoodCRC lookup begins
                    // there and not at the snapshot index.
                    iPrevInd = pdmsg.MsgInd;
                    // Check for GoodCRC
                    pdmsg_temp = objHelperclass.VerifyGoodCRCresponse(testObj, pdMsgList, MsgType.BIST, soptype, 0, true, iStartInd: iPrevInd);
                    if (pdmsg_temp != null)
                    {
                        //Get the goodCRC for received packet with SOP'
                        testObj.MapPacketDetails(pdmsg_temp);
                        // The sequence object is built once with the index at this moment. Within
                        // the loop, progress comes from the iPrevInd value passed to
                        // GetPDMsgFromList on each round.
                        vMsgSeq = new ValidateMsgSeq(MsgType.BIST, true, 0, SOP_TYPE.SOP, iPrevInd);
                        int iReptCnt = 0;
                        PDMessage rptPkt = null;
                        List<PDMessage> rptMsgList = objTstrComm.m_StrmSrv.GetCCLineMsg;
                        // Ten rounds, matching the ten BIST packets this check expects. A missing
                        // packet breaks out with Incomplete. iReptCnt is then below 10, so the
                        // count check after the loop also calls UpdateTestResult(Failed) with the
                        // GoodCRC text.
                        for (int i = 0; i < 10; i++)
                        {
                            rptPkt = objHelperclass.GetPDMsgFromList(rptMsgList, vMsgSeq, iPrevInd);
                            if (rptPkt == null)
                            {
                                testObj.UpdateTestResult(TestResult.Incomplete);
                                testObj.UpdateTestDesc("Tester failed to send BIST with SOP'");
                                break;
                            }
                            testObj.MapPacketDetails(rptPkt);
                            // For a non-host DUT, a round counts only when a GoodCRC is found, and
                            // iPrevInd then moves to that GoodCRC so the next round searches after
                            // it. For example, GoodCRCs for 8 of the 10 packets leave iReptCnt at
                            // 8, which gives Failed.
                            if (UUTtype != USBPDDeviceType.HostMode)
                            {
                                //--DUT wont transmit a goodCRC for all the 10 packets sent  --Hence changing the implementation to filter and particularly check a valid goodCRCResp is sent by DUT
                                pdmsg_temp = objHelperclass.VerifyGoodCRCresponse(testObj, pdMsgList, MsgType.BIST, soptype, 0, true, iStartInd: iPrevInd);
                                if (pdmsg_temp != null)
                                {
                                    testObj.MapPacketDetails(pdmsg_temp);
                                    iReptCnt++;
                                    iPrevInd = pdmsg_temp.MsgInd;
                                }
                            }
                            else
                            {
                                //---Check if DFP responds with goodCRC  ----is not a behavior that is known
                                iPrevInd = rptPkt.MsgInd + 1;
                                iReptCnt++;
                            }
                        }
                        if (iReptCnt == 10)
                            testObj.UpdateTestResult(TestResult.Passed);
                        else
                        {
                            testObj.UpdateTestResult(TestResult.Failed);
                            testObj.UpdateTestDesc("No goodCRC for BIST packets");
                        }
                    }
                    else
                    {
                        testObj.UpdateTestResult(TestResult.Failed);
                        testObj.UpdateTestDesc("DUT failed to send GoodCRC for BIST with SOP'");
                    }
                }
                else
                {
                    testObj.UpdateTestResult(TestResult.Incomplete);
                    testObj.UpdateTestDesc("Tester failed to send BIST with SOP'");
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.ERROR, "DeterministicTestEngine->TD_PD_PHY_E9_Valid_SOP_Framing() " + ex, DebLogIdentifier.None);
            }
        }

        /// <summary>
        /// Top-level E9 run. For non-host DUTs it simulates a contract, runs the UFP pass on SOP,
        /// and for DRDUFP only, simulates a second contract with the all-reject configuration and
        /// records that pass as the _DFP result. For HostMode it attaches in cable tester mode and
        /// runs one SOP' pass into testObj.TestResultObject. Configure_SOP(true) and Stop_Service
        /// run after the try/catch, so they run even when an exception was logged.
        /// </summary>
        public bool TD_PD_PHY_E9_Valid_SOP_Framing(TestCaseDetails testObj)
        {
            bool TDres = false;
            ReturnStatus retVal = null;

            // SOPP is kept only on the HostMode path; the non-host branch switches to SOP.
            SOP_TYPE dfp_soptype = SOP_TYPE.SOPP;

            PDTestResult testObjUFP = null;
            PDTestResult testObjDFP = null;
            try
            {
                testObjUFP = new PDTestResult((testObj.DisplayName + "_UFP"), (int)PDTestCategory.PHY_TEST);
                testObjDFP = new PDTestResult((testObj.DisplayName + "_DFP"), (int)PDTestCategory.PHY_TEST);

                int iNumMsgPreSimulation = 0;
                int iNumMsgPostSimulation = 0;

                int iDelaytime = iPDCDelay;
                if (UUTtype != USBPDDeviceType.HostMode)
                {
                    // An estimate of eight messages is passed to SimulatePDContract as iEstMsgCnt
                    // for the first contract.
                    iNumMsgPostSimulation = 8;
                    dfp_soptype = SOP_TYPE.SOP;

                    ControllerConfigEnum ctrlConf = ControllerConfigEnum.CC_NoResp_AllRejs;
                    // UFP, DRDUFP and DRP DUTs get the no-response, no-reject controller
                    // configuration; any other non-host type keeps the all-reject one.
                    if ((UUTtype == USBPDDeviceType.UFP) || (UUTtype == USBPDDeviceType.DRDUFP) || (UUTtype == USBPDDeviceType.DRP))
                        ctrlConf = ControllerConfigEnum.CC_NoResp_NoRejs;
                    retVal = objTstrComm.SimulatePDContract(
                                         ctrlConf, m_RpValue,
                                         msgCfgGrp: null,
                                        cfgPDC: new Configure_PDC(MsgType.BIST_Test_Data),
                                        Testname: testObj.DisplayName,
                                        ADCcnlList: null,
                                        iEstTestTimeSecs: iDelaytime,
                                        iEstMsgCnt: iNumMsgPostSimulation,
                                        IsStreamerServiceStart: false);
                    if (retVal.Status == true)
                    {
                        //--TEST Case flow
                        //--Filter messages received prior validation. Pkts received post config, goodcrc...etc are validated in the current TS
                        iNumMsgPreSimulation = objTstrComm.m_StrmSrv.GetCCLineMsg.Count;
                        //--At end of simulatePDcontract DUT is in sink standby state so sending of packet to reverse port protocol layer can fail
                        Config_PHY_TestE9(dfp_soptype); //--SOP case: packets send to the reverse port of the DUT ie DFP when DUT is UFP
                        Validate_TD_PD_PHY_E9_Valid_SOP_Framing(testObjUFP, dfp_soptype, iNumMsgPreSimulation);

                        //--dual role port boundary condition: UFP tx SOP packets
                        objTester.IsTesterCommEn = true;
                        // The SOP configuration left by the altered-frame loop is restored before
                        // the UFP result is recorded and before any second contract.
                        objTester.Configure_SOP(true);

                        // The UFP result is added here on success. If the contract fails, the else
                        // branch adds it with the contract's own result and error text.
                        testObj.TestResultObject.AddTest(testObjUFP);
                        if (UUTtype == USBPDDeviceType.DRDUFP)
                        {
                            ctrlConf = ControllerConfigEnum.CC_NoResp_AllRejs;
                            iNumMsgPreSimulation = objTstrComm.m_StrmSrv.GetCCLineMsg.Count;

                            // The estimate is set relative to what has already been captured: with
                            // 40 messages captured, iEstMsgCnt becomes 48.
                            iNumMsgPostSimulation = iNumMsgPreSimulation + 8;
                            retVal = objTstrComm.SimulatePDContract(
                                                          ctrlConf, m_RpValue,
                                                          msgCfgGrp: null,
                                                         cfgPDC: new Configure_PDC(MsgType.BIST_Test_Data),
                                                         Testname: testObj.DisplayName,
                                                         ADCcnlList: null,
                                                         iEstTestTimeSecs: iDelaytime,
                                                         iEstMsgCnt: iNumMsgPostSimulation,
                                                         IsStreamerServiceStart: false);

                            if (retVal.Status == true)
                            {
                                iNumMsgPreSimulation = objTstrComm.m_StrmSrv.GetCCLineMsg.Count;
                                Config_PHY_TestE9(dfp_soptype);
                                Validate_TD_PD_PHY_E9_Valid_SOP_Framing(testObjDFP, dfp_soptype, iNumMsgPreSimulation);
                            }
                            else
                            {
                                // If the second contract fails, the DFP result takes the
                                // contract's result and error text and is still added to the
                                // report below.
                                testObjDFP.UpdateTestResult(retVal.PDCtestRes);
                                testObjDFP.UpdateTestDesc(retVal.GetError());
                            }

                            testObj.TestResultObject.AddTest(testObjDFP);
                        }
                    }
                    else
                    {
                        testObjUFP.UpdateTestResult(retVal.PDCtestRes);
                        testObjUFP.UpdateTestDesc(retVal.GetError());

                        testObj.TestResultObject.AddTest(testObjUFP);
                    }
                }
                else
                {
                    //start cable Attach procedure for reverse plug orientation
                    objTester.PrepareCableTesterMode(m_dVConn);
                    // The service is started here with the cable ADC channel list because no
                    // contract simulation has started it.
                    objTstrComm.Start_Service(testObj.DisplayName, lsadcChCable, false, false, false);
                    Config_Cable_PreRequisites();
                    retVal = new ReturnStatus(true);
                    retVal.Status = true;
                    dfp_soptype = SOP_TYPE.SOPP;
                    Config_PHY_TestE9(dfp_soptype);  //--SOP'case
                    // iNumMsgPreSimulation is still 0 on this path, so validation scans the
                    // captured list from its beginning.
                    Validate_TD_PD_PHY_E9_Valid_SOP_Framing(testObj.TestResultObject, dfp_soptype, iNumMsgPreSimulation);
                }
            }
            catch (Exception ex)
            {
                TDres = false;
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.ERROR, "DeterministicTestEngine->TD_PD_PHY_E9_Valid_SOP_Framing() " + ex, DebLogIdentifier.None);
            }

            // Ensure NCV configuration cleared
            objTester.Configure_SOP(true);

            // Build Test Report
            objTstrComm.Stop_Service(testObj.DisplayName, true, testObj, false);
            return TDres;
        }

        /// <summary>
        /// Testcase:TD.PD.PHY.E10 Configure_PHY
        /// </summary>
        public FwMsgGrp Config_PHY_TestE10(SOP_TYPE soptype)
        {
            // Builds the E10 group: one valid BIST on soptype, then six altered-SOP frames, each
            // followed by ten valid-response entries. The first altered frame uses initialSOPval
            // and the other five use the sopFlipped constants, giving 1 + 6 × 11 = 67 entries.
            // Altered frames use 200 for TxTimer and RxExpTimer; the other entries use 300. The
            // tester communication flag and the null-on-failure handling follow the E9 Config
            // method.
            objTester.IsTesterCommEn = false;
            FwMsgGrp testerGrp = null;
            try
            {
                testerGrp = new FwMsgGrp();
                testerGrp.cfgType = FwMsgCfgType.TOTAL_MSGS;

                //--First valid packet with SOP'
                FwMsgCfg testerCfg = new FwMsgCfg(true, false, soptype, false);
                //--Pkt: BIST-Test-Data-Mode'
                List<uint> payl = new List<uint> { 2147483648, 2, 3, 4, 5, 6, 7 };
                testerCfg.UpdateHeader(MsgType.BIST, m_iSpecRev, payl.Count, false);
                testerCfg.UpdatePayload(payl);
                testerCfg.TxTimer = 300;
                testerCfg.RxExpTimer = 300;// sent out separately
                testerGrp.msgList.Add(testerCfg);

                //--Pkt: GoodCRC
                FwMsgCfg testerRespCfg = new FwMsgCfg(false, false, SOP_TYPE.SOP, false);
                testerRespCfg.UpdateHeader(MsgType.BIST, m_iSpecRev, payl.Count, false);
                testerRespCfg.TxTimer = 300;
                testerRespCfg.RxExpTimer = 300;// sent out separately
                testerRespCfg.UpdatePayload(payl);

                //--tester expects SOP valid packet with GoodCRC and then followed by invalid packets
                //--Goodcrc response for 2 set of packets

                //--Invalid Packet case with SOP'
                FwMsgCfg tester_invSOPCfg = new FwMsgCfg(false, false, soptype, true);
                long initialSOPval = 0x8E210;
                // As in E9, Configure_SOP prepares m_databuffer_PDC for the altered value, and the
                // buffer is copied into the raw config right after.
                objTester.Configure_SOP(false, initialSOPval);
                tester_invSOPCfg.TxTimer = 200;
                tester_invSOPCfg.RxExpTimer = 200;
                tester_invSOPCfg.MsgHdrPld.AddRange(objTester.m_databuffer_PDC.ToList());
                testerGrp.msgList.Add(tester_invSOPCfg);

                for (int iRep = 0; iRep < 10; iRep++)
                {
                    testerGrp.msgList.Add(testerRespCfg);
                }

                // Five fixed values, each producing one more altered frame with its own ten
                // trailing responses.
                long[] sopFlipped = { 0b10000110001000010001, 0b10000110001100010000, 0b11000100001000010001, 0b11000100001100010000, 0b11000110001000010000 };
                //Add invalid configs with different values ---SOP' combinations
                for (int i = 0; i < sopFlipped.Length; i++)
                {
                    tester_invSOPCfg = new FwMsgCfg(false, false, soptype, true);
                    objTester.Configure_SOP(false, sopFlipped[i]);
                    tester_invSOPCfg.MsgHdrPld.AddRange(objTester.m_databuffer_PDC.ToList());
                    testerGrp.msgList.Add(tester_invSOPCfg);
                    // The timers are set after the config is added to the list; the entry added is
                    // this same config with these values.
                    tester_invSOPCfg.TxTimer = 200;
                    tester_invSOPCfg.RxExpTimer = 200;

                    for (int iRep = 0; iRep < 10; iRep++)
                    {
                        testerGrp.msgList.Add(testerRespCfg);
                    }
                }

                objTester.IsTesterCommEn = true;
                objTester.ConfigGroupMsgs(testerGrp);
                objTester.SetControllerConfiguration(ControllerConfigEnum.CC_CapMismatch_CapMismatchReject_di_DataResetIDRst);
                objTstrComm.WaitFor(testerGrp.GetTotalTime_TxRx());
                objTstrComm.VerifyChangeInMsgCount(2, TIMEOUT_TYPE.No_Timeout, 1);
            }
            catch (Exception ex)
            {
                objTester.IsTesterCommEn = true;
                testerGrp = null;
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.ERROR, "DeterministicTestEngine->Config_PHY_TestE10() " + ex, DebLogIdentifier.None);
            }

            objTester.IsTesterCommEn = true;
            return testerGrp;
        }

        /// <summary>
        /// Testcase:TD.PD.PHY.E10  Validate_PHY
        /// </summary>
        public void Validate_TD_PD_PHY_E10_Invalid_SOP_Framing(PDTestResult testObj, SOP_TYPE soptype, int iPrevInd)
        {
            // Grades E10 by checking that valid packets still get through after frames with
            // altered SOP values. It needs the first BIST on soptype and the DUT's GoodCRC; a
            // missing GoodCRC gives Failed. It then counts BIST_Test_Data messages from that
            // BIST's index to the end of the captured list. A count of at least 60 minus
            // m_IBISTPktTolerance passes and a lower count gives Incomplete: with a tolerance of
            // 2, 58 passes and 57 does not.
            try
            {
                List<PDMessage> pdMsgList = objTstrComm.m_StrmSrv.GetCCLineMsg;
                ValidateMsgSeq vMsgSeq = new ValidateMsgSeq(MsgType.BIST, true, 0, soptype, 0);
                PDMessage pdmsg = objHelperclass.GetPDMsgFromList(pdMsgList, vMsgSeq, iPrevInd);
                if (pdmsg != null)
                {
                    testObj.MapPacketDetails(pdmsg);
                    iPrevInd = pdmsg.MsgInd;
                    PDMessage pdmsg_temp = objHelperclass.VerifyGoodCRCresponse(testObj, pdMsgList, MsgType.BIST, soptype, 0, true, iStartInd: iPrevInd);
                    if (pdmsg_temp != null)
                    {
                        //Get the goodCRC for received packet with SOPp
                        testObj.MapPacketDetails(pdmsg_temp);
                        int iPDCount = 0;
                        // The count runs over the list as read at the start of this method,
                        // beginning at the first matched BIST.
                        for (int i = iPrevInd; i < pdMsgList.Count; i++)
                        {
                            if (pdMsgList[i].msgType == MsgType.BIST_Test_Data)
                                iPDCount++;
                        }
                        FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.DEBUG, string.Format("#BIST count validation change - {0} - BIST:{1}", testObj.TestName, iPDCount));
                        int numPackets = 60;
                        if (iPDCount >= (numPackets - m_IBISTPktTolerance))
                            testObj.UpdateTestResult(TestResult.Passed);
                        else
                        {
                            testObj.UpdateTestResult(TestResult.Incomplete);
                            testObj.UpdateTestDesc("Number of BIST packets with SOP flip is less than 60");
                        }
                    }
                    else
                    {
                        testObj.UpdateTestResult(TestResult.Failed);
                        testObj.UpdateTestDesc("DUT failed to send GoodCRC for DUT");
                    }
                }
                else
                {
                    testObj.UpdateTestResult(TestResult.Incomplete);
                    testObj.UpdateTestDesc("Tester failed to send BIST with SOP'");
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.ERROR, "DeterministicTestEngine->Validate_TD_PD_PHY_E10_Invalid_SOP_Framing()" + ex, DebLogIdentifier.None);
            }
        }

        /// <summary>
        /// Top-level E10 run, shaped like the E9 one with these differences.
        /// Initiaite_BIST_Test_Phy_Test_Prerequisite runs before each Config call, the contract
        /// estimate is fixed at 10 messages, and the DRDUFP second contract gets 5 seconds. At the
        /// end, Stop_Service runs before the communication flag and SOP configuration are restored,
        /// and then a 1000 wait follows.
        /// </summary>
        public bool TD_PD_PHY_E10_Invalid_SOP_Framing(TestCaseDetails testObj)
        {
            bool TDres = false;
            SOP_TYPE dfp_soptype = SOP_TYPE.SOPP;
            ReturnStatus retVal = null;

            int iNumMsgBefore = 0;
            int iDelaytime = iPDCDelay;

            PDTestResult testObjUFP = null;
            PDTestResult testObjDFP = null;
            try
            {
                testObjUFP = new PDTestResult((testObj.DisplayName + "_UFP"), (int)PDTestCategory.INVALID_PKT_FR_TEST);
                testObjDFP = new PDTestResult((testObj.DisplayName + "_DFP"), (int)PDTestCategory.INVALID_PKT_FR_TEST);

                if (UUTtype != USBPDDeviceType.HostMode)
                {
                    dfp_soptype = SOP_TYPE.SOP;
                    ControllerConfigEnum ctrlConf = ControllerConfigEnum.CC_NoResp_AllRejs;
                    if ((UUTtype == USBPDDeviceType.UFP) || (UUTtype == USBPDDeviceType.DRDUFP) || (UUTtype == USBPDDeviceType.DRP))
                        ctrlConf = ControllerConfigEnum.CC_NoResp_NoRejs;

                    retVal = objTstrComm.SimulatePDContract(
                                      ctrlConf, m_RpValue,
                                      msgCfgGrp: null,
                                      cfgPDC: new Configure_PDC(MsgType.BIST_Test_Data),
                                      Testname: testObj.DisplayName,
                                      ADCcnlList: null,
                                      iEstTestTimeSecs: iDelaytime,
                                      iEstMsgCnt: 10,
                                      IsStreamerServiceStart: false);

                    if (retVal.Status == true)
                    {
                        //--Start BIST Test--Config phy test prerequisite i.e setting the ctrlinfo of the sent packets based on the spec addendm
                        Initiaite_BIST_Test_Phy_Test_Prerequisite(dfp_soptype, objTester.IsTesterCommEn);
                        iNumMsgBefore = objTstrComm.m_StrmSrv.GetCCLineMsg.Count;
                        Config_PHY_TestE10(dfp_soptype); //SOP' case:tester is DFP ,DUT is UFP
                        Validate_TD_PD_PHY_E10_Invalid_SOP_Framing(testObjUFP, dfp_soptype, iNumMsgBefore);
                        //--dual role port boundary condition: UFP tx SOP packets
                        objTester.IsTesterCommEn = true;
                        objTester.Configure_SOP(true);
                        testObj.TestResultObject.AddTest(testObjUFP);
                        if (UUTtype == USBPDDeviceType.DRDUFP)
                        {
                            ctrlConf = ControllerConfigEnum.CC_NoResp_AllRejs;
                            // The second contract passes a fixed 5 as iEstTestTimeSecs instead of
                            // iDelaytime.
                            retVal = objTstrComm.SimulatePDContract(
                            ctrlConf, m_RpValue,
                            msgCfgGrp: null,
                            cfgPDC: new Configure_PDC(MsgType.BIST_Test_Data),
                            Testname: testObj.DisplayName,
                            ADCcnlList: null,
                            iEstTestTimeSecs: 5,
                            iEstMsgCnt: 10,
                            IsStreamerServiceStart: false);
                            if (retVal.Status == true)
                            {
                                Initiaite_BIST_Test_Phy_Test_Prerequisite(dfp_soptype, objTester.IsTesterCommEn);
                                iNumMsgBefore = objTstrComm.m_StrmSrv.GetCCLineMsg.Count;
                                Config_PHY_TestE10(dfp_soptype);
                                Validate_TD_PD_PHY_E10_Invalid_SOP_Framing(testObjDFP, dfp_soptype, iNumMsgBefore);
                            }
                            else
                            {
                                testObjDFP.UpdateTestResult(retVal.PDCtestRes);
                                testObjDFP.UpdateTestDesc(retVal.GetError());
                            }
                            testObj.TestResultObject.AddTest(testObjDFP);
                        }
                    }
                    else
                    {
                        testObjUFP.UpdateTestResult(retVal.PDCtestRes);
                        testObjUFP.UpdateTestDesc(retVal.GetError());

                        testObj.TestResultObject.AddTest(testObjUFP);
                    }
                }
                else
                {
                    //start cable Attach procedure for revf plug orientation
                    objTester.PrepareCableTesterMode(m_dVConn);
                    objTstrComm.Start_Service(testObj.DisplayName, lsadcChCable, false, false, false);
                    Config_Cable_PreRequisites();
                    retVal = new ReturnStatus(true);
                    retVal.Status = true;
                    dfp_soptype = SOP_TYPE.SOPP;
                    // On the HostMode path iNumMsgBefore is still 0, so validation scans
                    // everything captured since the service started.
                    Initiaite_BIST_Test_Phy_Test_Prerequisite(dfp_soptype, objTester.IsTesterCommEn);
                    Config_PHY_TestE10(dfp_soptype);  //-->In ctstxcvr observed that cstxcvr capture the DUT resp
                    Validate_TD_PD_PHY_E10_Invalid_SOP_Framing(testObj.TestResultObject, dfp_soptype, iNumMsgBefore);
                }
            }
            catch (Exception ex)
            {
                TDres = false;
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.ERROR, "DeterministicTestEngine->TD_PD_PHY_E10_Invalid_SOP_Framing() " + ex, DebLogIdentifier.None);
            }

            // The report is produced before the communication flag and SOP configuration are
            // reset.
            objTstrComm.Stop_Service(testObj.DisplayName, true, testObj, false);
            objTester.IsTesterCommEn = true;
            // Ensure NCV configuration cleared
            objTester.Configure_SOP(true);
            // May occur due to aborts in code
            objTstrComm.WaitFor(1000);
            return TDres;
        }

        /// <summary>
        /// TD.PD.PHY.E11 Invalid SOP Framing and stimulate message loss by sending 20 messages with different single bit flips in contiguous combination.
        /// </summary>
        public FwMsgGrp Config_PHY_TestE11(SOP_TYPE soptype, out int iMessageCount)
        {
            // Runs E11 in two phases on one group object. Phase one loads an E9-style opening: one
            // BIST on soptype, then one SOPP BIST and nine more SOPP repeats. It stores the
            // captured-message count in iMessageCount so the caller can separate phase-two
            // traffic. Phase two clears the list and loads 20 altered SOP' frames, each followed
            // by ten SOPP BIST entries, giving 220 entries. iMessageCount stays 0 if an exception
            // occurs before phase one finishes. After the try/catch, an empty group is loaded and
            // the controller configuration is applied again, whatever the outcome.
            objTester.IsTesterCommEn = false;
            FwMsgGrp testerGrp = null;
            iMessageCount = 0;
            try
            {
                testerGrp = new FwMsgGrp();
                testerGrp.cfgType = FwMsgCfgType.TOTAL_MSGS;

                //--First valid packet with SOP'
                FwMsgCfg testerCfg = new FwMsgCfg(true, false, soptype, false);
                //--Pkt:BIST-CarrierMode-2'
                List<uint> payl = new List<uint> { 2147483648U, 2, 3, 4, 5, 6, 7 };
                testerCfg.UpdateHeader(MsgType.BIST, m_iSpecRev, payl.Count, false);
                testerCfg.UpdatePayload(payl);
                testerCfg.RxExpTimer = 3;
                testerCfg.TxTimer = 5; //setting a small timer so that each packet is sent out separately
                testerGrp.msgList.Add(testerCfg);

                // Unlike E9, the packets after the first one are always on SOP', whatever soptype
                // is.
                FwMsgCfg testerRespCfg = new FwMsgCfg(true, false, SOP_TYPE.SOPP, false);
                testerRespCfg.UpdateHeader(MsgType.BIST, m_iSpecRev, payl.Count, false);
                testerRespCfg.UpdatePayload(payl);
                testerRespCfg.TxTimer = 50;
                testerRespCfg.RxExpTimer = 50;
                testerGrp.msgList.Add(testerRespCfg);

                testerRespCfg = new FwMsgCfg(true, false, SOP_TYPE.SOPP, false);
                testerRespCfg.UpdateHeader(MsgType.BIST, m_iSpecRev, payl.Count, false);
                testerRespCfg.UpdatePayload(payl);
                testerRespCfg.TxTimer = 5; //setting a small timer so that each packet is sent out separately
                testerRespCfg.RxExpTimer = 5;

                for (int iRep = 0; iRep < 9; iRep++)
                {
                    testerGrp.msgList.Add(testerRespCfg);
                }

                objTester.IsTesterCommEn = true;
                objTester.ConfigGroupMsgs(testerGrp);
                objTester.SetControllerConfiguration(ControllerConfigEnum.CC_CapMismatch_CapMismatchReject_di_DataResetIDRst);
                objTstrComm.WaitFor(testerGrp.GetTotalTime_TxRx());
                //--ensure connection established by validating BIST message exchanged a max of 3 times
                objTstrComm.VerifyChangeInMsgCount(3, TIMEOUT_TYPE.No_Timeout, 2);

                // The snapshot is taken after phase one has played out and been checked, and
                // before any phase-two entries are queued.
                iMessageCount = objTstrComm.m_StrmSrv.GetCCLineMsg.Count;
                // Communication is turned off again while phase two is assembled, matching the
                // build step of phase one.
                objTester.IsTesterCommEn = false;

                // The same group object is cleared and refilled, so the returned group holds only
                // phase-two entries.
                testerGrp.msgList.Clear();
                long initialSOPval = 0x31B18;
                //Single bits are flipped one position after another to create errors
                int iRemainder = 0;
                //----Create pckets with SOP' and introduce error by flipping bits
                for (int i = 0; i < 20; i++)
                {
                    // The same bit walk as in E9: iRemainder starts at 0 and rises once per pass
                    // after the inner loop, so bits 0 through 19 of initialSOPval are flipped one
                    // per frame.
                    long val = initialSOPval ^ (1 << iRemainder);
                    FwMsgCfg testerCfg1 = new FwMsgCfg(false, false, SOP_TYPE.SOPP, true);
                    objTester.Configure_SOP(false, val);
                    testerCfg1.RxExpTimer = 3;
                    testerCfg1.TxTimer = 3;
                    testerCfg1.MsgHdrPld.AddRange(objTester.m_databuffer_PDC.ToList());
                    testerGrp.msgList.Add(testerCfg1);
                    //this loop is added to ensure responds are received for the corrupted bits packets
                    for (int j = 0; j < 10; j++)
                    {
                        // testerRespCfg here is the last SOPP config built in phase one (timers
                        // 5). It is the entry added ten times after every altered frame.
                        testerGrp.msgList.Add(testerRespCfg);
                    }
                    iRemainder++;
                }

                objTester.IsTesterCommEn = true;
                objTester.ConfigGroupMsgs(testerGrp);
                objTester.SetControllerConfiguration(ControllerConfigEnum.CC_CapMismatch_CapMismatchReject_di_DataResetIDRst);
                objTstrComm.WaitFor(testerGrp.GetTotalTime_TxRx());
                objTstrComm.VerifyChangeInMsgCount(3, TIMEOUT_TYPE.No_Timeout, 0);
            }
            catch (Exception ex)
            {
                objTester.IsTesterCommEn = true;
                testerGrp = null;
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.ERROR, "DeterministicTestEngine->Config_PHY_TestE9() " + ex, DebLogIdentifier.None);
            }
            objTester.IsTesterCommEn = true;
            objTester.ConfigGroupMsgs(new FwMsgGrp() { cfgType = FwMsgCfgType.TOTAL_MSGS }); //IF this config is not done, then the FW is performing a double check for the folowing packet, unlike all the other BIST packets sent previosuly
            // The controller configuration is applied again after the empty group is loaded, as in
            // each earlier load in this file.
            objTester.SetControllerConfiguration(ControllerConfigEnum.CC_CapMismatch_CapMismatchReject_di_DataResetIDRst);
            return testerGrp;
        }
    }
}
