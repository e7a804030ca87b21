/*
 * Drives two USB PD vendor-defined-message test cases and one extra message setup. It does this by
 * queuing message groups on the tester and then checking the CC-line messages that the streamer
 * service captured. Each test entry first sets up either a PD contract on SOP or cable tester mode
 * on SOP Prime. It then runs ten rounds, and each round notes the current capture length, queues
 * the tester messages, waits, and passes that length to the validator as its search start. The
 * validators walk the captured list forward, moving an index past each request and reply so later
 * searches find later messages. Outcomes are written through UpdateTestResult and UpdateTestDesc
 * on the result object.
 */
using AppFrameWork;
using CalibLibrary;
using Flir.Atlas.Image;
using SelvaDex;
using BeltaRex;
using Microsoft.Win32;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.IO.Compression;
using System.Linq;
using System.Windows.Forms;
using TestCaseHelper;
using USB_PDModule.Properties;

namespace USB_PDModule
{
    public partial class DeterministicTestEngine
    {
        /// <summary>
        /// Checks one round of the Discover Modes case in capture order: Discover Identity, then
        /// Discover SVID, then one Discover Mode exchange per SVID. iPrevInd starts as the capture
        /// length noted before the round and moves to each found message's MsgInd, so every search
        /// begins at or after the last match. Only a missing Discover SVID request or reply skips
        /// the Discover Mode phase; other misses record a result and carry on. An exception is
        /// logged and ends the round.
        /// </summary>
        public void Validate_TD_PD_VDMU_E8_tVDMReceiverResponse_Discover_Modes(PDTestResult testObj, SOP_TYPE sopType, int iPrevInd)
        {
            try
            {
                ValidateMsgSeq objSeq = null;
                PDMessage objMsgDisValiResp = null;
                // Every search below reads lstCCMsgs, which is taken once from the streamer
                // service at the start of the round.
                List<PDMessage> lstCCMsgs = objTstrComm.m_StrmSrv.GetCCLineMsg;
                bool isAllSuccess = true;
                // isDiscovSVIDSucess gates the Discover Mode phase. It is cleared only inside the
                // Discover SVID block, so a round that skips that block still runs the mode phase.
                bool isDiscovSVIDSucess = true;

                //validate Discover ID Received
                objSeq = new ValidateMsgSeq(VDM_CMD.DISCOVER_ID, VDM_CMD_Type.INITIATOR, true, 0, sopType, 0, MsgType.VENDOR_DEFINED_MESSAGE);
                // iPrevInd is the capture length the caller read before queuing this round, so the
                // search begins at this round's messages.
                objMsgDisValiResp = objHelperclass.Get_VDM_Message(lstCCMsgs, objSeq, sopType, iStartIndex: iPrevInd);
                if (objMsgDisValiResp != null)
                {
                    //Display the packet details
                    testObj.MapPacketDetails(objMsgDisValiResp, testObj, null, false, "");

                    int iResult = 0;
                    // Moving iPrevInd to the request lets the reply search start one message later
                    // and lets the Discover SVID search start after this request.
                    iPrevInd = objMsgDisValiResp.MsgInd;

                    //Retrive the GoodCRC packet from Dut
                    objMsgDisValiResp = objHelperclass.GetPDMsgResponseFromList(lstCCMsgs, iPrevInd + 1, objSeq, out iResult);
                    if (objMsgDisValiResp != null)
                    {
                        //Display the packet details
                        testObj.MapPacketDetails(objMsgDisValiResp, testObj, null, false, "");
                        testObj.UpdateTestResult(TestResult.SUCCESS);
                    }
                    else
                    {
                        // An iResult of -1 from GetPDMsgResponseFromList is reported as a missing
                        // GoodCRC and a FAIL. Any other value with no message is only a WARNING.
                        if (iResult == -1)
                        {
                            testObj.UpdateTestResult(TestResult.FAIL);
                            testObj.UpdateTestDesc("DUT didnot respond with goodCRC for VDM");
                        }
                        else
                        {
                            testObj.UpdateTestResult(TestResult.WARNING);
                            testObj.UpdateTestDesc("No response for Discover ID");
                        }
                        // Clearing isAllSuccess skips the Discover SVID block, while
                        // isDiscovSVIDSucess stays true, so the Discover Mode phase still runs
                        // later.
                        isAllSuccess = false;
                    }
                }
                else
                {
                    // A missing tester request leaves isAllSuccess true, so the Discover SVID
                    // check still runs, searching from the unchanged iPrevInd.
                    testObj.UpdateTestResult(TestResult.NOT_DONE);
                    testObj.UpdateTestDesc("Tester failed to send Discover ID");
                }

                //validate Discover SVID Received
                if (isAllSuccess)
                {
                    objSeq = new ValidateMsgSeq(VDM_CMD.DISCOVER_SVID, VDM_CMD_Type.INITIATOR, true, 0, sopType, 0, MsgType.VENDOR_DEFINED_MESSAGE);
                    objMsgDisValiResp = objHelperclass.Get_VDM_Message(lstCCMsgs, objSeq, sopType, iStartIndex: iPrevInd);
                    if (objMsgDisValiResp != null)
                    {
                        //Display the packet details
                        testObj.MapPacketDetails(objMsgDisValiResp, testObj, null, false, "");

                        int iResult = 0;
                        iPrevInd = objMsgDisValiResp.MsgInd;

                        //Retrive the GoodCRC packet from Dut
                        objMsgDisValiResp = objHelperclass.GetPDMsgResponseFromList(lstCCMsgs, iPrevInd + 1, objSeq, out iResult);
                        if (objMsgDisValiResp != null)
                        {
                            //Display the packet details
                            testObj.MapPacketDetails(objMsgDisValiResp, testObj, null, false, "");
                            testObj.UpdateTestResult(TestResult.SUCCESS);
                        }
                        else
                        {
                            // A missing reply here is only a WARNING, but it also clears
                            // isDiscovSVIDSucess, which skips the whole Discover Mode phase below.
                            testObj.UpdateTestResult(TestResult.WARNING);
                            testObj.UpdateTestDesc("No response for Discover SVID");
                            isDiscovSVIDSucess = false;
                        }
                    }
                    else
                    {
                        // Without a tester Discover SVID request the Discover Mode phase is
                        // skipped as well.
                        testObj.UpdateTestResult(TestResult.NOT_DONE);
                        testObj.UpdateTestDesc("Tester failed to send Discover SVID");
                        isDiscovSVIDSucess = false;
                    }
                }

                // isPD3 decides the expected Discover Mode reply type: false expects NAK and true
                // expects ACK.
                bool isPD3 = false;
                objSeq = new ValidateMsgSeq(VDM_CMD.DISCOVER_ID, VDM_CMD_Type.ACK, false, 0, sopType, 0, MsgType.VENDOR_DEFINED_MESSAGE);
                // This search starts at index 0, so it can match a Discover Identity ACK from an
                // earlier round or from before the rounds, not only from this round.
                PDMessage objMsgDisSVIDResp = objHelperclass.Get_VDM_Message(lstCCMsgs, objSeq, sopType, iStartIndex: 0);
                if (objMsgDisSVIDResp != null)
                {
                     testObj.MapPacketDetails(objMsgDisSVIDResp, testObj, null, false, "");
                    PDOElement objFrstElem = null;
                    // The ACK's payload element VDO_2_UFP_USB_VENDOR_ID is looked up. Only a
                    // ParamValue of exactly 0x1 sets isPD3, and a missing element leaves it false.
                    UsbPDHelper.TryGetPayloadMsgElement(objMsgDisSVIDResp.PdoList, PDOEnum.VDO_2_UFP_USB_VENDOR_ID, out objFrstElem);
                    if (objFrstElem != null)
                    {
                        if (objFrstElem.ParamValue == 0x1)
                            isPD3 = true;
                    }
                }

                //get svid information
                objSeq = new ValidateMsgSeq(VDM_CMD.DISCOVER_SVID, VDM_CMD_Type.ACK, false, 0, sopType, 0, MsgType.VENDOR_DEFINED_MESSAGE);
                // iPrevInd now holds the Discover SVID request's index, or the caller's start
                // index when no request was found, so the ACK is sought from there on.
                objMsgDisSVIDResp = objHelperclass.Get_VDM_Message(lstCCMsgs, objSeq, sopType, iStartIndex: iPrevInd);
                List<uint> lstSvid = new List<uint>();
                if (objMsgDisSVIDResp != null)
                {
                    //Display the packet details
                    testObj.MapPacketDetails(objMsgDisSVIDResp, testObj, null, false, "");
                    // GetSVIDList turns the ACK into the values that drive the per-SVID loop. With
                    // no ACK found, the list stays empty.
                    lstSvid = GetSVIDList(objMsgDisSVIDResp);
                }

                //Add dummy element if nothing is found.
                if (lstSvid.Count == 0)
                    lstSvid.Add(0xFF00);

                // With the 0xFF00 entry added above, lstSvid holds at least one value, so the loop
                // below runs at least once whenever this phase runs.
                if (isDiscovSVIDSucess)
                {
                    //Config Discover mode message
                   
                        FwMsgGrp msgTemp = Configure_Mode(lstSvid, sopType, VDMVersion: 1, isInValidCase: false, isFullMessageCount: false, isInValidPacket: true);
                        objTester.IsTesterCommEn = true;
                        objTester.ConfigGroupMsgs(msgTemp, FwMsgGroupCategory.Group);
                        objTester.SetControllerConfiguration(ControllerConfigEnum.COMM_AND_PD_DRIVEN_MSG_PASS);

                        //Wait
                        objTstrComm.WaitFor(msgTemp.GetTotalTime_TxRx());

                        //Check the contract message count
                        objTstrComm.VerifyChangeInMsgCount(1, 10, 1);
                    

                    // Each pass looks for the next Discover Mode request from iPrevInd. On a
                    // match, iPrevInd moves on to the reply, so the second pass finds the second
                    // request. A pass that finds no request leaves iPrevInd unchanged, and later
                    // passes search the same range again.
                    for (int i = 0; i < lstSvid.Count; i++)
                    {
                        //validate Discover Mode Received
                        objSeq = new ValidateMsgSeq(VDM_CMD.DISCOVER_MODE, VDM_CMD_Type.INITIATOR, true, 0, sopType, 0, MsgType.VENDOR_DEFINED_MESSAGE);
                        objMsgDisValiResp = objHelperclass.Get_VDM_Message(lstCCMsgs, objSeq, sopType, iStartIndex: iPrevInd);
                        if (objMsgDisValiResp != null)
                        {
                            //Display the packet details
                            testObj.MapPacketDetails(objMsgDisValiResp, testObj, null, false, "");

                            int iResult = 0;
                            iPrevInd = objMsgDisValiResp.MsgInd;

                            //Retrive the GoodCRC packet from Dut
                            objMsgDisValiResp = objHelperclass.GetPDMsgResponseFromList(lstCCMsgs, iPrevInd + 1, objSeq, out iResult);
                            // When no response follows a Discover Mode initiator, a failure is
                            // recorded for that SVID.
                            if (objMsgDisValiResp != null)
                            {
                                //Display the packet details
                                testObj.MapPacketDetails(objMsgDisValiResp, testObj, null, false, "");
                                // Moving to the reply's index is what lets the next SVID's search
                                // skip past this exchange.
                                iPrevInd = objMsgDisValiResp.MsgInd;

                                //Check the response type
                                VDM_CMD_Type objCmdType = VDM_CMD_Type.NAK;
                                if (isPD3)
                                    objCmdType = VDM_CMD_Type.ACK;

                                // A reply fails if it is not Discover Mode or its type differs
                                // from the expected one. For example, with isPD3 false a Discover
                                // Mode ACK fails and a Discover Mode NAK passes; with isPD3 true
                                // it is the other way round.
                                if (objMsgDisValiResp.vdmCmd != VDM_CMD.DISCOVER_MODE || objMsgDisValiResp.vdmCmdType != objCmdType)
                                {
                                    testObj.UpdateTestResult(TestResult.FAIL);
                                    testObj.UpdateTestDesc("Unexpected response for Discover mode");
                                }
                                else
                                    testObj.UpdateTestResult(TestResult.SUCCESS);
                            }
                            else
                            {
                                testObj.UpdateTestResult(TestResult.FAIL);
                                testObj.UpdateTestDesc("DUT failed to respond for Discover mode");
                            }
                        }
                        else
                        {
                            testObj.UpdateTestResult(TestResult.NOT_DONE);
                            testObj.UpdateTestDesc("Tester failed to send Discover Mode");
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // The exception ends the round after logging. Results already written to testObj
                // remain as they were.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.ALL, ("DeterministicTestEngine->Validate_TD_PD_VDMU_E8_tVDMReceiverResponse_Discover_Modes() " + ex), 0);
            }
        }

        /// <summary>
        /// Queues a group of two tester messages on sopType, each with a TxTimer of 200 and
        /// identical header arguments, differing only in their payload word. It enables tester
        /// communication and switches the controller to the comm-and-PD-driven pass mode, then
        /// waits for the group's total Tx/Rx time before the count check. The caller reads the
        /// capture length before this call so the validator can search only what this group
        /// produces.
        /// </summary>
        public void Config_TD_PD_VDMU_E8_tVDMReceiverResponse_Discover_Modes(SOP_TYPE sopType)
        {
            try
            {
                FwMsgGrp msg = new FwMsgGrp();
                msg.cfgType = FwMsgCfgType.MESSAGE;

                FwMsgCfg fw1 = new FwMsgCfg(txEn: true, rxEn: true, sop: sopType);
                fw1.TxTimer = 200;
                fw1.UpdateHeader(4175, 1, 1);
                fw1.UpdatePayload(new List<uint>() { 0xFF008001U });
                msg.msgList.Add(fw1);

                FwMsgCfg fw2 = new FwMsgCfg(txEn: true, rxEn: true, sop: sopType);
                fw2.TxTimer = 200;
                fw2.UpdateHeader(4175, 1, 1);
                fw2.UpdatePayload(new List<uint>() { 0xFF008002U });
                msg.msgList.Add(fw2);

                // Tester communication is enabled before the group is configured and the
                // controller mode is set. Every message setup in this file uses this same order.
                objTester.IsTesterCommEn = true;
                objTester.ConfigGroupMsgs(msg, FwMsgGroupCategory.Group);
                objTester.SetControllerConfiguration(ControllerConfigEnum.COMM_AND_PD_DRIVEN_MSG_PASS);

                //Wait
                objTstrComm.WaitFor(msg.GetTotalTime_TxRx());

                //Check the contract message count
                objTstrComm.VerifyChangeInMsgCount(2, 250, 1);
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.ALL, ("DeterministicTestEngine->Config_TD_PD_VDMU_E8_tVDMReceiverResponse_Discover_Modes() " + ex), 0);
            }
        }

        /// <summary>
        /// Runs the Discover Modes case: it sets up the link, then runs ten rounds of setup plus
        /// validation, all writing into the single testObj.TestResultObject. It stops the streamer
        /// service afterwards, even when an exception was logged.
        /// </summary>
        public bool TD_PD_VDMU_E8_tVDMReceiverResponse_Discover_Modes(TestCaseDetails testObj)
        {
            bool btestStatus = false;
            try
            {
                int MsgCount = 0;
                int iDelayAfter = iPDCDelay;
                // SOP_CABLE1_CABLE2 is only the starting value; both branches below replace it.
                SOP_TYPE sopType = SOP_TYPE.SOP_CABLE1_CABLE2;
                ReturnStatus objStatus = null;
                List<LSADC_Channel> lstLsadcCh = new List<LSADC_Channel>();

                // A non-cable unit gets a simulated PD contract on SOP. The returned ReturnStatus
                // decides whether rounds run, and the empty lstLsadcCh is passed as its ADC
                // channel list.
                if (UUTtype != USBPDDeviceType.CABLE)
                {
                    sopType = SOP_TYPE.SOP;
                    objStatus = objTstrComm.SimulatePDContract(ControllerConfigEnum.PD_DRIVEN_MSG_PASS, m_RpValue, null,
                                    new Configure_PDC(MsgType.CONTROL_MESSAGE), testObj.DisplayName, false, ADCcnlList: lstLsadcCh, IsStreamerServiceStart: true, iEstTestTimeSecs: iDelayAfter);
                }
                else
                {
                    // A cable unit is driven on SOP Prime. The tester is put into cable mode with
                    // m_dVConn, the streamer starts with the cable ADC channels, and cable
                    // prerequisites are configured. The status is then forced to true, so rounds
                    // always run for cables.
                    sopType = SOP_TYPE.SOP_PRIME;
                    objTester.PrepareCableTesterMode(m_dVConn, false, true, true);
                    objTstrComm.Start_Service(testObj.DisplayName, ADCcnlList: lsadcChCable);
                    Config_Cable_PreRequisites();
                    objStatus = new ReturnStatus(true);
                    objStatus.Status = true;
                }

                if (objStatus.Status)
                {
                    // Each round reads the capture count before queuing its messages and passes it
                    // as iPrevInd. For example, if 40 messages were captured before round 3, that
                    // round's validation starts its search at index 40.
                    for (int i = 0; i < 10; i++)
                    {
                        MsgCount = objTstrComm.m_StrmSrv.GetCCLineMsg.Count;
                        Config_TD_PD_VDMU_E8_tVDMReceiverResponse_Discover_Modes(sopType);
                        Validate_TD_PD_VDMU_E8_tVDMReceiverResponse_Discover_Modes(testObj.TestResultObject, sopType, MsgCount);
                    }
                }
                else
                {
                    // When setup fails, the status's own result and error text are reported and no
                    // rounds run.
                    testObj.TestResultObject.UpdateTestResult(objStatus.PDCtestRes);
                    testObj.TestResultObject.UpdateTestDesc(objStatus.GetError());
                }
            }
            catch (Exception ex)
            {
                btestStatus = false;
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.ALL, ("DeterministicTestEngine->TD_PD_VDMU_E8_tVDMReceiverResponse_Discover_Modes() " + ex), 0);
            }
            // Stop_Service sits outside the try, so it runs both after a normal finish and after a
            // logged exception.
            objTstrComm.Stop_Service(testObj.DisplayName, testObj: testObj);

            return btestStatus;
        }

        /// <summary>
        /// Builds the same two-message group as the Discover Modes setup, but each message has a
        /// TxTimer and RxExpTimer of 80, and the count check after the wait is given different
        /// values.
        /// </summary>
        public void Config_TD_PD_VDMU_E9_tVDMReceiverResponse_Enter_and_Exit_Mode(SOP_TYPE sopType)
        {
            try
            {
                FwMsgGrp msg = new FwMsgGrp();
                msg.cfgType = FwMsgCfgType.MESSAGE;

                FwMsgCfg fw1 = new FwMsgCfg(txEn: true, rxEn: true, sop: sopType);
                fw1.TxTimer = 80;
                fw1.RxExpTimer = 80;
                fw1.UpdateHeader(4175, 1, 1);
                fw1.UpdatePayload(new List<uint>() { 0xFF008001 });
                msg.msgList.Add(fw1);

                FwMsgCfg fw2 = new FwMsgCfg(txEn: true, rxEn: true, sop: sopType);
                fw2.TxTimer = 80;
                fw2.RxExpTimer = 80;
                fw2.UpdateHeader(4175, 1, 1);
                fw2.UpdatePayload(new List<uint>() { 0xFF008002 });
                msg.msgList.Add(fw2);

                objTester.IsTesterCommEn = true;
                objTester.ConfigGroupMsgs(msg, FwMsgGroupCategory.Group);
                objTester.SetControllerConfiguration(ControllerConfigEnum.COMM_AND_PD_DRIVEN_MSG_PASS);

                //Wait
                objTstrComm.WaitFor(msg.GetTotalTime_TxRx());

                //Check the contract message count
                objTstrComm.VerifyChangeInMsgCount(0, 250, 1);
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.ALL, ("DeterministicTestEngine->Config_TD_PD_VDMU_E9_tVDMReceiverResponse_Enter_and_Exit_Mode() " + ex), 0);
            }
        }

        /// <summary>
        /// Checks one round of Enter and Exit Mode. It runs Discover Identity and Discover SVID as
        /// the Discover Modes check does, then sends one tester group per SVID, then reads up to
        /// six Enter/Exit pairs per SVID from the capture. Unlike that check, a missing Discover
        /// Identity reply returns at once, and a missing Discover SVID reply also clears
        /// isAllSuccess, skipping everything after it.
        /// </summary>
        public void Validate_TD_PD_VDMU_E9_tVDMReceiverResponse_Enter_and_Exit_Mode(PDTestResult testObj, 
            SOP_TYPE sopType, int iPrevInd, int iItr)
        {
            try
            {
                ValidateMsgSeq objSeq = null;
                PDMessage objMsgDisValiResp = null;
                PDMessage objMsgResp = null;
                List<PDMessage> lstCCMsgs = objTstrComm.m_StrmSrv.GetCCLineMsg;
                bool isAllSuccess = true;
                bool isDiscovSVIDSucess = true;

                //validate Discover ID Received
                objSeq = new ValidateMsgSeq(VDM_CMD.DISCOVER_ID, VDM_CMD_Type.INITIATOR, true, 0, sopType, 0, MsgType.VENDOR_DEFINED_MESSAGE);
                objMsgDisValiResp = objHelperclass.Get_VDM_Message(lstCCMsgs, objSeq, sopType, iStartIndex: iPrevInd);
                if (objMsgDisValiResp != null)
                {
                    //Display the packet details
                    testObj.MapPacketDetails(objMsgDisValiResp, testObj, null, false, "");

                    int iResult = 0;
                    iPrevInd = objMsgDisValiResp.MsgInd;

                    //Retrive the GoodCRC packet from Dut
                    objMsgDisValiResp = objHelperclass.GetPDMsgResponseFromList(lstCCMsgs, iPrevInd + 1, objSeq, out iResult);
                    if (objMsgDisValiResp != null)
                    {
                        //Display the packet details
                        testObj.MapPacketDetails(objMsgDisValiResp, testObj, null, false, "");
                        testObj.UpdateTestResult(TestResult.SUCCESS);
                    }
                    else
                    {
                        if (iResult == -1)
                        {
                            testObj.UpdateTestResult(TestResult.FAIL);
                            testObj.UpdateTestDesc("DUT didnot respond with goodCRC for VDM");
                        }
                        else
                        {
                            testObj.UpdateTestResult(TestResult.WARNING);
                            testObj.UpdateTestDesc("No response for Discover ID");
                        }
                        // Returning here leaves this branch's result as the round's outcome; no
                        // later step runs.
                        return;
                    }
                }
                else
                {
                    // A missing tester Discover ID still lets the Discover SVID check run, from
                    // the unchanged iPrevInd.
                    testObj.UpdateTestResult(TestResult.NOT_DONE);
                    testObj.UpdateTestDesc("Tester failed to send Discover ID");
                }

                if (isAllSuccess)
                {
                    //validate Discover SVID Received
                    objSeq = new ValidateMsgSeq(VDM_CMD.DISCOVER_SVID, VDM_CMD_Type.INITIATOR, true, 0, sopType, 0, MsgType.VENDOR_DEFINED_MESSAGE);
                    // Searches from the Discover ID request's index, or from the caller's start
                    // index when no request was found.
                    objMsgDisValiResp = objHelperclass.Get_VDM_Message(lstCCMsgs, objSeq, sopType, iStartIndex: iPrevInd);
                    if (objMsgDisValiResp != null)
                    {
                        //Display the packet details
                        testObj.MapPacketDetails(objMsgDisValiResp, testObj, null, false, "");

                        int iResult = 0;
                        iPrevInd = objMsgDisValiResp.MsgInd;

                        //Retrive the GoodCRC packet from Dut
                        objMsgDisValiResp = objHelperclass.GetPDMsgResponseFromList(lstCCMsgs, iPrevInd + 1, objSeq, out iResult);
                        if (objMsgDisValiResp != null)
                        {
                            //Display the packet details
                            testObj.MapPacketDetails(objMsgDisValiResp, testObj, null, false, "");
                            testObj.UpdateTestResult(TestResult.SUCCESS);
                        }
                        else
                        {
                            testObj.UpdateTestResult(TestResult.WARNING);
                            testObj.UpdateTestDesc("No response for Discover SVID");
                            // Clearing isAllSuccess skips the SVID lookup and both mode phases
                            // below.
                            isAllSuccess = false;
                            isDiscovSVIDSucess = false;
                        }
                    }
                    else
                    {
                        // A missing tester Discover SVID request leaves both flags true, so the
                        // SVID ACK search and the mode phases still run.
                        testObj.UpdateTestResult(TestResult.NOT_DONE);
                        testObj.UpdateTestDesc("Tester failed to send Discover SVID");
                    }
                }

                if (isAllSuccess)
                {
                    //get svid information
                    objSeq = new ValidateMsgSeq(VDM_CMD.DISCOVER_SVID, VDM_CMD_Type.ACK, false, 0, sopType, 0, MsgType.VENDOR_DEFINED_MESSAGE);
                    // The search starts at the Discover SVID request's index. With no ACK found,
                    // lstSvid stays empty until the 0xFF00 entry is added.
                    PDMessage objMsgDisSVIDResp = objHelperclass.Get_VDM_Message(lstCCMsgs, objSeq, sopType, iStartIndex: iPrevInd);
                    List<uint> lstSvid = new List<uint>();
                    if (objMsgDisSVIDResp != null)
                    {
                        //Display the packet details
                        testObj.MapPacketDetails(objMsgDisSVIDResp, testObj, null, false, "");

                        lstSvid = GetSVIDList(objMsgDisSVIDResp);
                    }

                    //Add dummy element if nothing is found.
                    if (lstSvid.Count == 0)
                        lstSvid.Add(0xFF00);

                    if (isDiscovSVIDSucess)
                    {
                        //Config enter exit MODE message

                        for (int i = 0; i < lstSvid.Count; i++)
                        {
                            // Each SVID gets its own group from Configure_Enter_Exit_Mode with
                            // that SVID as an argument. Each group is queued, waited for and
                            // count-checked before the next SVID's group, so the groups go out one
                            // after another in list order.
                            FwMsgGrp msgTemp = Configure_Enter_Exit_Mode(7, lstSvid[i], VDMVersion: 1, isForInit: true, isFullMessageCount: false, iResponseType: -1, isInValidPacket: true);
                            objTester.IsTesterCommEn = true;
                            objTester.ConfigGroupMsgs(msgTemp, FwMsgGroupCategory.Group);
                            objTester.SetControllerConfiguration(ControllerConfigEnum.COMM_AND_PD_DRIVEN_MSG_PASS);

                            //Wait
                            objTstrComm.WaitFor(msgTemp.GetTotalTime_TxRx());

                            //Check the contract message count
                            objTstrComm.VerifyChangeInMsgCount(1, LSADC_FPGA_QUATI_CURRENT, 1);

                        }


                        //validate Enter and Exit Mode Received
                        for (int i = 0; i < lstSvid.Count; i++)
                        {
                            // For each SVID, up to six Enter/Exit pairs are read in turn, with
                            // iMode 0 to 5. Any break leaves only this inner loop, so the next
                            // SVID is still checked, starting from the index the failed pair
                            // reached.
                            for (int iMode = 0; iMode < 6; iMode++)
                            {
                                // isWaitEx is reset for every pair, so only this pair's Enter Mode
                                // reply decides the Exit Mode expectation.
                                bool isWaitEx = false;
                                objSeq = new ValidateMsgSeq(VDM_CMD.ENTER_MODE, VDM_CMD_Type.INITIATOR, true, 0, sopType, iPrevInd, MsgType.VENDOR_DEFINED_MESSAGE);
                                objMsgDisValiResp = objHelperclass.Get_VDM_Message(lstCCMsgs, objSeq, sopType, iStartIndex: iPrevInd);

                                if (objMsgDisValiResp != null)
                                {
                                    //Display the packet details
                                    testObj.MapPacketDetails(objMsgDisValiResp, testObj, null, false, "");

                                    int iResult = 0;
                                    // iPrevInd moves to the request and then to the reply, so each
                                    // search begins after the previous exchange.
                                    iPrevInd = objMsgDisValiResp.MsgInd;

                                    //Retrive the GoodCRC packet from Dut
                                    objMsgResp = objHelperclass.GetPDMsgResponseFromList(lstCCMsgs, iPrevInd + 1, objSeq, out iResult);
                                    if (objMsgResp != null)
                                    {
                                        //Display the packet details
                                        testObj.MapPacketDetails(objMsgResp, testObj, null, false, "");
                                        iPrevInd = objMsgResp.MsgInd;

                                        //Check the response type
                                        if (iMode == 7)
                                        {
                                            if (objMsgResp.vdmCmd != VDM_CMD.ENTER_MODE || objMsgResp.vdmCmdType != VDM_CMD_Type.NAK)
                                            {
                                                testObj.UpdateTestResult(TestResult.FAIL);
                                                testObj.UpdateTestDesc("Unexpected response for Enter mode. DUT should send NAK for mode 7. Start time of Enter mode init packet is " + objMsgResp.dStartTime.ToString("0#.####") + "s");
                                                break;
                                            }
                                            else
                                                testObj.UpdateTestResult(TestResult.SUCCESS);
                                        }
                                        else
                                        {
                                            // For these modes an Enter Mode reply passes if it is
                                            // ACK or NAK. Any other command or type fails and ends
                                            // this SVID's pairs.
                                            if (objMsgResp.vdmCmd != VDM_CMD.ENTER_MODE || !(objMsgResp.vdmCmdType == VDM_CMD_Type.ACK || objMsgResp.vdmCmdType == VDM_CMD_Type.NAK))
                                            {
                                                testObj.UpdateTestResult(TestResult.FAIL);
                                                testObj.UpdateTestDesc("Unexpected response for Enter mode. Start time of Enter mode init packet is " + objMsgResp.dStartTime.ToString("0#.####") + "s");
                                                break;
                                            }
                                            else
                                            {
                                                // An ACK sets isWaitEx, which makes ACK the expected
                                                // Exit Mode reply; after a NAK the Exit Mode reply
                                                // must be NAK.
                                                if (objMsgResp.vdmCmdType == VDM_CMD_Type.ACK)
                                                    isWaitEx = true;
                                                testObj.UpdateTestResult(TestResult.SUCCESS);
                                            }
                                        }
                                    }
                                    else
                                    {
                                        testObj.UpdateTestResult(TestResult.FAIL);
                                        // The time is formatted with "0#.####", giving at least
                                        // two integer digits and up to four decimals, so 1.5
                                        // becomes "01.5".
                                        testObj.UpdateTestDesc("DUT failed to respond for Enter mode. Start time of Enter mode init packet is " + objMsgDisValiResp.dStartTime.ToString("0#.####") +"s");
                                        break;
                                    }
                                }
                                else
                                {
                                    // No Enter Mode request ends the pairs for this SVID; the next
                                    // SVID then searches from the same iPrevInd.
                                    testObj.UpdateTestResult(TestResult.NOT_DONE);
                                    testObj.UpdateTestDesc("Tester failed to send Enter mode");
                                    break;
                                }
                                // The Exit Mode request is sought from the index of the Enter Mode
                                // reply just read.
                                objSeq = new ValidateMsgSeq(VDM_CMD.EXIT_MODE, VDM_CMD_Type.INITIATOR, true, 0, sopType, iPrevInd, MsgType.VENDOR_DEFINED_MESSAGE);
                                objMsgDisValiResp = objHelperclass.Get_VDM_Message(lstCCMsgs, objSeq, sopType, iStartIndex: iPrevInd);

                                if (objMsgDisValiResp != null)
                                {
                                    //Display the packet details
                                    testObj.MapPacketDetails(objMsgDisValiResp, testObj, null, false, "");

                                    int iResult = 0;
                                    iPrevInd = objMsgDisValiResp.MsgInd;

                                    //Retrive the GoodCRC packet from Dut
                                    objMsgResp = objHelperclass.GetPDMsgResponseFromList(lstCCMsgs, iPrevInd + 1, objSeq, out iResult);
                                    if (objMsgResp != null)
                                    {
                                        //Display the packet details
                                        testObj.MapPacketDetails(objMsgResp, testObj, null, false, "");
                                        // Moving past the Exit Mode reply sets the start point for
                                        // the next pair's Enter Mode search.
                                        iPrevInd = objMsgResp.MsgInd;

                                        //Check the response type
                                        if (iMode == 7)
                                        {
                                            if (objMsgResp.vdmCmd != VDM_CMD.EXIT_MODE || !(objMsgResp.vdmCmdType == VDM_CMD_Type.ACK || objMsgResp.vdmCmdType == VDM_CMD_Type.NAK))
                                            {
                                                testObj.UpdateTestResult(TestResult.FAIL);
                                                testObj.UpdateTestDesc("Unexpected response for Exit mode. DUT should send NAK for mode 7. Start time of Exit mode init packet is " + objMsgResp.dStartTime.ToString("0#.####") + "s");
                                                break;
                                            }
                                            else
                                                testObj.UpdateTestResult(TestResult.SUCCESS);
                                        }
                                        else
                                        {
                                            // For example, an Enter Mode ACK in this pair makes an
                                            // Exit Mode NAK fail, and an Enter Mode NAK makes an
                                            // Exit Mode ACK fail.
                                            VDM_CMD_Type objCmdType = VDM_CMD_Type.NAK;
                                            if (isWaitEx)
                                                objCmdType = VDM_CMD_Type.ACK;

                                            if (objMsgResp.vdmCmd != VDM_CMD.EXIT_MODE || objMsgResp.vdmCmdType != objCmdType)
                                            {
                                                testObj.UpdateTestResult(TestResult.FAIL);
                                                testObj.UpdateTestDesc("Unexpected response for Exit mode. Start time of Exit mode init packet is " + objMsgResp.dStartTime.ToString("0#.####") + "s");
                                                break;
                                            }
                                            else
                                                testObj.UpdateTestResult(TestResult.SUCCESS);
                                        }
                                    }
                                    else
                                    {
                                        testObj.UpdateTestResult(TestResult.FAIL);
                                        testObj.UpdateTestDesc("DUT failed to respond for Exit mode. Start time of Exit mode init packet is " + objMsgDisValiResp.dStartTime.ToString("0#.####") + "s");
                                        break;
                                    }
                                }
                                else
                                {
                                    testObj.UpdateTestResult(TestResult.NOT_DONE);
                                    testObj.UpdateTestDesc("Tester failed to send Exit mode");
                                    // This break ends only the pair loop for the current SVID; the
                                    // outer loop carries on with the next SVID.
                                    break;
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // The exception ends the round after logging, and results already written stay on
                // testObj.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.ALL, ("DeterministicTestEngine->Validate_TD_PD_VDMU_E9_tVDMReceiverResponse_Enter_and_Exit_Mode() " + ex), 0);
            }
        }

        /// <summary>
        /// Uses the same link setup and ten rounds as the Discover Modes entry, but each round's
        /// validation writes into its own PDTestResult named with the round number. That result is
        /// then added to testObj.TestResultObject. For example, round index 0 of a case displayed
        /// as "E9" is recorded as "E9 - Itr 1".
        /// </summary>
        public bool TD_PD_VDMU_E9_tVDMReceiverResponse_Enter_and_Exit_Mode(TestCaseDetails testObj)
        {
            bool btestStatus = false;
            try
            {
                int MsgCount = 0;
                int iDelayAfter = iPDCDelay;
                SOP_TYPE sopType = SOP_TYPE.SOP_CABLE1_CABLE2;
                ReturnStatus objStatus = null;
                List<LSADC_Channel> lstLsadcCh = new List<LSADC_Channel>();

                if (UUTtype != USBPDDeviceType.CABLE)
                {
                    sopType = SOP_TYPE.SOP;
                    objStatus = objTstrComm.SimulatePDContract(ControllerConfigEnum.PD_DRIVEN_MSG_PASS, m_RpValue, null,
                                    new Configure_PDC(MsgType.CONTROL_MESSAGE), testObj.DisplayName, false, ADCcnlList: lstLsadcCh, IsStreamerServiceStart: true, iEstTestTimeSecs: iDelayAfter);
                }
                else
                {
                    sopType = SOP_TYPE.SOP_PRIME;
                    objTester.PrepareCableTesterMode(m_dVConn, false, true, true);
                    objTstrComm.Start_Service(testObj.DisplayName, ADCcnlList: lsadcChCable);
                    Config_Cable_PreRequisites();
                    objStatus = new ReturnStatus(true);
                    objStatus.Status = true;
                }

                // Rounds run only when the status is true, and the cable branch always sets it
                // true.
                if (objStatus.Status)
                {
                    for (int i = 0; i < 10; i++)
                    {
                        // The count is read before this round's setup, so validation covers only
                        // messages captured from then on.
                        MsgCount = objTstrComm.m_StrmSrv.GetCCLineMsg.Count;
                        Config_TD_PD_VDMU_E9_tVDMReceiverResponse_Enter_and_Exit_Mode(sopType);

                        PDTestResult objResult = new PDTestResult(string.Format("{0} - Itr {1}", testObj.DisplayName, i+1), "");
                        Validate_TD_PD_VDMU_E9_tVDMReceiverResponse_Enter_and_Exit_Mode(objResult, sopType, MsgCount, i);
                        testObj.TestResultObject.AddTest(objResult);
                    }
                    
                }
                else
                {
                    testObj.TestResultObject.UpdateTestResult(objStatus.PDCtestRes);
                    testObj.TestResultObject.UpdateTestDesc(objStatus.GetError());
                }
            }
            catch (Exception ex)
            {
                btestStatus = false;
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.ALL, ("DeterministicTestEngine->TD_PD_VDMU_E9_tVDMReceiverResponse_Enter_and_Exit_Mode() " + ex), 0);
            }
            objTstrComm.Stop_Service(testObj.DisplayName, testObj: testObj);

            return btestStatus;
        }

        /// <summary>
        /// Sends one tester message on soptype with the same header arguments as the other setups
        /// and no TxTimer set. It then waits for the group's Tx/Rx time and checks the message
        /// count.
        /// </summary>
        public void Config_VDM_UFP_E10(SOP_TYPE soptype)
        {
            // Tester communication stays off while the group is being built and is turned on just
            // before the group is configured.
            objTester.IsTesterCommEn = false;
            try
            {
                FwMsgGrp msg = new FwMsgGrp();
                msg.cfgType = FwMsgCfgType.MESSAGE;
                FwMsgCfg fw = new FwMsgCfg(txEn: true, rxEn: true, sop: soptype);
                fw.UpdateHeader(4175, 1, 1);
                fw.UpdatePayload(new List<uint>() { 0xEEEE8001 });
                msg.msgList.Add(fw);
                objTester.IsTesterCommEn = true;
                objTester.ConfigGroupMsgs(msg, FwMsgGroupCategory.Group);
                objTester.SetControllerConfiguration(ControllerConfigEnum.COMM_AND_PD_DRIVEN_MSG_PASS);

                //Wait
                objTstrComm.WaitFor(msg.GetTotalTime_TxRx());

                //Check the contract message count
                objTstrComm.VerifyChangeInMsgCount(1, 20, 1);
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.ALL, ("DeterministicTestEngine->Config_VDM_UFP_E10_E14() " + ex), 0);
            }
            // Set again outside the try, so tester communication ends up enabled even when an
            // exception skipped the assignment inside it.
            objTester.IsTesterCommEn = true;


        }


    }

}
