/*
 * Runs two deterministic source tests against the device under test (DUT) and dispatches the sink
 * tests, recording verdicts in each test case's result object rather than in the returned Boolean.
 * The Atomic Message Sequence test sets up a contract, then walks the captured CC-line messages in
 * order, expecting Source_Capabilities, GoodCRC, Get_Sink_Cap, Soft_Reset, Accept and a second
 * Source_Capabilities. The PDO Transition test reads the advertised PDOs, has
 * Configure_RequestMsgs turn them into a Request group, loads that group into objTester and
 * validates the new capture. Both request builders read each encoded object from
 * objTester.m_databuffer_PDC right after the packet-setting call.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using AppFrameWork;
using BeltaRex;
using SelvaDex;
using TestCaseHelper;

namespace USB_PDModule
{
    public partial class DeterministicTestEngine
    {
        #region Private Function for DTS Sink

        /// <summary>
        /// This function will execute PD_TD.3.1.1.1 Source_Atomic_Message_Sequence test case
        /// </summary>
        /// <param name="testObj"></param>
        /// <returns></returns>
        public Boolean TD_PD_SRC_E14_Atomic_Message_Sequence(TestCaseHelper.TestCaseDetails testObj)
        {
            //Test case variable declaration
            bool bResult = false;
            //Get the protocl index for result table
            int iProtCapIndex = ModuleHelper.GetProtCaptureIndexFromResultTable();
            // Stored before the try block, so the result row keeps its capture index even if a
            // later step throws.
            testObj.TestResultObject.ProtCaptureIndex = iProtCapIndex;
            try
            {
                // Tester delay comes from the shared iPDCDelay field and is passed to
                // SimulatePDContract along with the retry-like count 10.
                int iTstrDelay = iPDCDelay;

                #region test variable declaration
                // Left empty here, while the PDO Transition test passes VBUS; this test inspects
                // only CC-line messages.
                List<LSADC_Channel> StreamChannel = new List<LSADC_Channel>();

                // Describes the next message to look for: its type, whether the tester sent it,
                // its SOP type and its device role. It is rebuilt from each message as that
                // message is found, so every lookup is made relative to the previous match.
                ValidateMsgSeq MsgToValidate = null;

                // At each step srtMsg holds the message being judged and endMsg the one before it;
                // each search starts at endMsg.MsgInd + 1.
                PDMessage srtMsg = null;
                PDMessage endMsg = null;

                int iStop = 0;
                bool bTimeOut = false;
                TestCaseHelper.ReturnStatus TestStatus = null;
                Configure_PDC _configPDC = new Configure_PDC(MsgType.NONE);
                #endregion

                //For starting a pd controller in invalid sink and initiate valid contract 
                TestStatus = objTstrComm.SimulatePDContract(ControllerConfigEnum.VSafe5V, m_RpValue, null, _configPDC, testObj.DisplayName, false, StreamChannel, true, iTstrDelay, 10);
                // If the contract setup fails, the final else branch copies the status's verdict
                // and error text, and no message is checked.
                if (TestStatus.Status == true)
                {
                    //Collect cclines msg count
                    int iSrcCapMsgStart = objTstrComm.m_StrmSrv.GetCCLineMsg.Count;

                    // The CC-line count is taken before Config_TD_SRC_E14 runs, so any traffic
                    // that follows it falls inside the range searched below.
                    Config_TD_SRC_E14();

                    List<PDMessage> MsgList = objTstrComm.m_StrmSrv.GetCCLineMsg;

                    //Update Src cap message 
                    MsgToValidate = new ValidateMsgSeq(SelvaDex.MsgType.SRC_CAP, false, 0, SOP_TYPE.SOP, 0, MsgTypeSec.DEVICE_TYPE);
                    // Searches from the snapshot index for a Source_Capabilities with IsTesterMsg
                    // false, so the DUT must be the sender; if none is found, the test fails at
                    // the bottom of the chain.
                    srtMsg = objHelperclass.GetPDMsgFromList(MsgList, MsgToValidate, iSrcCapMsgStart, false);
                    if (srtMsg != null)
                    {
                        // Each matched message is mapped into the result object, so the report
                        // lists the packets on which the verdict rests.
                        testObj.TestResultObject.MapPacketDetails(srtMsg, testObj.TestResultObject);
                        // Looks for the GoodCRC that answers the Source_Capabilities at
                        // srtMsg.MsgInd; if it is missing, the text blames the tester and the
                        // result is a Warning.
                        endMsg = objHelperclass.VerifyGoodCRCresponse(MsgList, srtMsg.msgType, srtMsg.MsgInd, srtMsg.IsTesterMsg, out iStop, out bTimeOut, true);
                        if (endMsg != null)
                        {
                            testObj.TestResultObject.MapPacketDetails(endMsg, testObj.TestResultObject);

                            // Still uses the Source_Capabilities descriptor but starts one past
                            // its index, to fetch the message that answers it. That message must
                            // be the tester's Get_Sink_Cap.
                            srtMsg = objHelperclass.GetPDMsgResponseFromList(MsgList, srtMsg.MsgInd + 1, MsgToValidate, out iStop, true);

                            if (srtMsg != null)
                            {
                                testObj.TestResultObject.MapPacketDetails(srtMsg, testObj.TestResultObject);
                                // A wrong or missing message from the tester gives Warning, and a
                                // wrong or missing message from the DUT gives Failed; this holds
                                // at every level of the chain below.
                                if (srtMsg.msgType == SelvaDex.MsgType.GET_SINK_CAP)
                                {
                                    // The descriptor now names the Get_Sink_Cap just found and its
                                    // sender, and endMsg keeps it, so the next search begins right
                                    // after it.
                                    MsgToValidate = new ValidateMsgSeq(srtMsg.msgType, srtMsg.IsTesterMsg, 0, SOP_TYPE.SOP, 0, MsgTypeSec.DEVICE_TYPE);
                                    endMsg = srtMsg;
                                    srtMsg = objHelperclass.GetPDMsgResponseFromList(MsgList, endMsg.MsgInd + 1, MsgToValidate, out iStop, true);
                                    if (srtMsg != null)
                                    {
                                        testObj.TestResultObject.MapPacketDetails(srtMsg, testObj.TestResultObject);

                                        // Only Soft_Reset is accepted as the DUT's reply to
                                        // Get_Sink_Cap; any other type fails with that type's
                                        // declared name in the description.
                                        if (srtMsg.msgType == SelvaDex.MsgType.SOFT_RESET)
                                        {
                                            MsgToValidate = new ValidateMsgSeq(srtMsg.msgType, srtMsg.IsTesterMsg, 0, SOP_TYPE.SOP, 0, MsgTypeSec.DEVICE_TYPE);
                                            endMsg = srtMsg;
                                            srtMsg = objHelperclass.GetPDMsgResponseFromList(MsgList, endMsg.MsgInd + 1, MsgToValidate, out iStop, true);

                                            if (srtMsg != null)
                                            {
                                                testObj.TestResultObject.MapPacketDetails(srtMsg, testObj.TestResultObject);
                                                // The reply to the DUT's Soft_Reset must be Accept
                                                // from the tester; after it, the DUT is expected to
                                                // send its capabilities again.
                                                if (srtMsg.msgType == MsgType.ACCEPT)
                                                {
                                                    MsgToValidate = new ValidateMsgSeq(srtMsg.msgType, srtMsg.IsTesterMsg, 0, SOP_TYPE.SOP, 0, MsgTypeSec.DEVICE_TYPE);
                                                    endMsg = srtMsg;
                                                    srtMsg = objHelperclass.GetPDMsgResponseFromList(MsgList, endMsg.MsgInd + 1, MsgToValidate, out iStop, true);

                                                    if (srtMsg != null)
                                                    {
                                                        testObj.TestResultObject.MapPacketDetails(srtMsg, testObj.TestResultObject);
                                                        // The second Source_Capabilities is graded only on
                                                        // the MessageID field of its header; a different
                                                        // message type fails with its name.
                                                        if (srtMsg.msgType == MsgType.SRC_CAP)
                                                        {

                                                            #region msg header
                                                            //MessageID
                                                            PDOData hdr = SelvaDex.UsbPDHelper.GetHeaderDetails(srtMsg.Header, srtMsg.sopType,
                                                            srtMsg.msgType);

                                                            // The header is decoded using the message's SOP type
                                                            // and message type, and the MessageId element is
                                                            // then taken from the decoded fields.
                                                            PDOElement MsgIdEle = null;

                                                            //Get element of MessageID
                                                            SelvaDex.UsbPDHelper.TryGetHeaderMsgElement(hdr, PDOEnum.MessageId, out MsgIdEle);

                                                            // Any value below 1 fails and puts the value in the
                                                            // description. For example, ParamValue 0 gives "DUT
                                                            // sent Source cap with 0 as message ID", while 1 or
                                                            // higher passes.
                                                            if (MsgIdEle.ParamValue < 1)
                                                            {
                                                                testObj.TestResultObject.UpdateTestDesc("DUT sent Source cap with " + MsgIdEle.ParamValue + " as message ID", -1);
                                                                testObj.TestResultObject.UpdateTestResult(AppFrameWork.TestResult.Failed);
                                                            }
                                                            else
                                                            {
                                                                testObj.TestResultObject.UpdateTestResult(AppFrameWork.TestResult.Passed);
                                                            }
                                                            #endregion

                                                        }
                                                        else
                                                        {
                                                            testObj.TestResultObject.UpdateTestResult(AppFrameWork.TestResult.Failed);
                                                            testObj.TestResultObject.UpdateTestDesc("DUT sent " + srtMsg.msgType.DeclaredName() + " instead of Source cap", -1);
                                                        }
                                                    }
                                                    else
                                                    {
                                                        testObj.TestResultObject.UpdateTestResult(AppFrameWork.TestResult.Failed);
                                                        testObj.TestResultObject.UpdateTestDesc("DUT failed to send Source cap after soft reset", -1);
                                                    }
                                                }
                                                else
                                                {
                                                    // The Accept is the tester's message, so a different
                                                    // type is reported as a Warning, not a DUT failure.
                                                    testObj.TestResultObject.UpdateTestResult(AppFrameWork.TestResult.Warning);
                                                    testObj.TestResultObject.UpdateTestDesc("Tester sent " + srtMsg.msgType.DeclaredName() + " instead of Accept", -1);
                                                }
                                            }
                                            else
                                            {
                                                // No reply at all to the DUT's Soft_Reset is also
                                                // charged to the tester, giving a Warning.
                                                testObj.TestResultObject.UpdateTestResult(AppFrameWork.TestResult.Warning);
                                                testObj.TestResultObject.UpdateTestDesc("Tester failed to respond for soft Reset", -1);
                                            }
                                        }
                                        else
                                        {
                                            testObj.TestResultObject.UpdateTestResult(AppFrameWork.TestResult.Failed);
                                            testObj.TestResultObject.UpdateTestDesc("DUT sent " + srtMsg.msgType.DeclaredName() + " instead of soft_reset message", -1);
                                        }
                                    }
                                    else
                                    {
                                        testObj.TestResultObject.UpdateTestResult(AppFrameWork.TestResult.Failed);
                                        testObj.TestResultObject.UpdateTestDesc("DUT failed to respond for Get_Sink_Cap", -1);
                                    }

                                }
                                else
                                {
                                    testObj.TestResultObject.UpdateTestResult(AppFrameWork.TestResult.Warning);
                                    testObj.TestResultObject.UpdateTestDesc("Tester sent " + srtMsg.msgType.DeclaredName() + " instead of Get_Sink_Cap", -1);
                                }


                            }
                            else
                            {
                                // No message after the first Source_Capabilities means the tester
                                // never sent Get_Sink_Cap, giving a Warning.
                                testObj.TestResultObject.UpdateTestResult(AppFrameWork.TestResult.Warning);
                                testObj.TestResultObject.UpdateTestDesc("Tester failed to respond for sourcecap", -1);
                            }

                        }
                        else
                        {
                            testObj.TestResultObject.UpdateTestResult(AppFrameWork.TestResult.Warning);
                            testObj.TestResultObject.UpdateTestDesc("Tester failed to send GoodCRC for Source cap", -1);
                        }
                    }
                    else
                    {
                        // No DUT Source_Capabilities after the snapshot means the sequence never
                        // started, which counts as a DUT failure.
                        testObj.TestResultObject.UpdateTestResult(AppFrameWork.TestResult.Failed);
                        testObj.TestResultObject.UpdateTestDesc("DUT failed to send source cap message", -1);
                    }
                }
                else
                {
                    // Contract setup failed: the verdict and text come from the ReturnStatus, so
                    // the report shows why no messages were checked.
                    testObj.TestResultObject.UpdateTestResult(TestStatus.PDCtestRes);
                    testObj.TestResultObject.UpdateTestDesc(TestStatus.GetError());
                }
            }
            catch (Exception exp)
            {
                bResult = false;
                // The exception is only logged. Any result recorded before the throw stays in
                // place, and the cleanup below still runs.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Exception, "DeterministicTestEngine->TD_PD_SRC_E14_Atomic_Message_Sequence() " + exp);

            }

            // Runs after the try/catch on every path, stopping the capture service for this test.
            objTstrComm.Stop_Service(testObj.DisplayName, true, testObj, false);
            // Sets the tester's replace-message count back to 0 before the next test runs.
            objTester.Config_Count_Replace_Msg(0);
            // bResult is never set to true in this method; callers read testObj.TestResultObject
            // for the outcome.
            return bResult;
        }



        /// <summary>
        /// Configure the message setting to send request for capability selected in test config file
        /// </summary>
        /// <param name="pdTransactions"></param>
        /// <returns></returns>
        FwMsgGrp Configure_PDOTranseE16(List<PsTestSelection> pdTransactions)
        {
            // Tester communication is turned off while the requests are encoded and turned back on
            // at the end, on the exception path too.
            objTester.IsTesterCommEn = false;
            FwMsgGrp fwMsgGrp = new FwMsgGrp();
            // The group is marked Protocol_Er before any message is added.
            fwMsgGrp.cfgType = FwMsgCfgType.Protocol_Er;

            try
            {
                // Builds one Request per selection, in list order; an empty list returns an empty
                // group.
                for (int i = 0; i < pdTransactions.Count; i++)
                {
                    FwMsgCfg replaceReq = new FwMsgCfg(true, true);
                    replaceReq.UpdateHeader(MsgType.REQUEST, 1, 1);
                    // Encodes a fixed-supply request into objTester's buffer. The index passed is
                    // PsIndex + 1, so a selection with PsIndex 0 goes out as 1, and Current is
                    // passed for both current arguments.
                    objTester.RequestPacketSetting(USbRegCode.ContainingPortFixedSupplyFwMsg, (uint)pdTransactions[i].PsIndex + 1, pdTransactions[i].Current,
                                                  pdTransactions[i].Current, false, false, false, false, Request_Cfg_Type.None, true, false, false, false);
                    // The buffer is tester state filled by the call above; it is read at once,
                    // inside the same iteration, before the next selection is encoded.
                    Byte[] buff_req = objTester.m_databuffer_PDC;
                    // The last four bytes are assembled little-endian, with buff[len-4] as the low
                    // byte and buff[len-1] as the high byte. For example, trailing bytes 0x11,
                    // 0x22, 0x33, 0x44 give 0x44332211.
                    uint reqData = ((uint)buff_req[buff_req.Length - 1] << 24) | ((uint)buff_req[buff_req.Length - 2] << 16) | ((uint)buff_req[buff_req.Length - 3] << 8) | buff_req[buff_req.Length - 4];
                    // The transmit timer here is 200, while Configure_RequestMsgs uses 300.
                    replaceReq.TxTimer = 200;
                    List<uint> replaceReqObjects = new List<uint>() { reqData };
                    replaceReq.UpdatePayload(replaceReqObjects);

                    fwMsgGrp.msgList.Add(replaceReq);

                }
            }
            catch (Exception exp)
            {
                // On an exception, the group built so far is returned with the messages added
                // before the failure. Configure_RequestMsgs returns an empty group instead.
                objTester.IsTesterCommEn = true;
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Exception, "DeterministicTestEngine->Configure_Reject_ReqE12E13E15() " + exp);
            }
            objTester.IsTesterCommEn = true;
            return fwMsgGrp;
        }


        /// <summary>
        /// Configure message setting to send PDO's the test is Reject_Request test
        /// </summary>
        /// <param name="PDOlst"></param>
        /// <returns></returns>
        FwMsgGrp Configure_RequestMsgs(List<TestCaseHelper.PsTestSelection> PDOlst)
        {
            // The caller receives this group and can set its cfgType after the call, as the PDO
            // Transition test does.
            FwMsgGrp FwGrpMsg = new FwMsgGrp();
            try
            {
                // Turned off before the loop and turned back on both in the catch and after it, so
                // it ends enabled on every path that returns.
                objTester.IsTesterCommEn = false;
                for (int iReqIndex = 0; iReqIndex < PDOlst.Count; iReqIndex++)
                {
                    FwMsgCfg SndReq = new FwMsgCfg(true, true);
                    SndReq.UpdateHeader(MsgType.REQUEST, 1, 1);
                    // Each Request carries a transmit timer of 300.
                    SndReq.TxTimer = 300;

                    // Every supply type except EPR_PPS_ADJUSTABLE_SUPPLY goes through
                    // RequestPacketSetting. EPR PPS adjustable selections go through
                    // RequestPacketSetting_PPS with their Voltage and Current.
                    if (PDOlst[iReqIndex].supplytype != PowerSupplyType.EPR_PPS_ADJUSTABLE_SUPPLY)
                    {
                        bool isWatt= false;
                        // Starts as the selection's current. For EPR_AVS it is replaced by
                        // OpPower_Watt and isWatt is set, so an AVS selection with OpPower_Watt
                        // 140 passes 140 with isWatt true.
                        Double MaxPwrOrMaxCurr = PDOlst[iReqIndex].Current;

                        if (PDOlst[iReqIndex].supplytype == PowerSupplyType.EPR_AVS)
                        {
                            MaxPwrOrMaxCurr = PDOlst[iReqIndex].OpPower_Watt;
                            isWatt = true;
                        }


                        // Uses USbRegCode.ContainingPortRequestMsg with the seventh argument true,
                        // where Configure_PDOTranseE16 uses the fixed-supply code with false. The
                        // index is again PsIndex + 1.
                        objTester.RequestPacketSetting(USbRegCode.ContainingPortRequestMsg, (uint)PDOlst[iReqIndex].PsIndex + 1, MaxPwrOrMaxCurr,
                                                       MaxPwrOrMaxCurr, false, false, true, false, Request_Cfg_Type.None, true, false, isWatt, false); 
                    }
                    else
                    {
                        objTester.RequestPacketSetting_PPS(USbRegCode.ContainingPortRequestMsg, (uint)PDOlst[iReqIndex].PsIndex + 1, PDOlst[iReqIndex].Voltage, PDOlst[iReqIndex].Current, false, true, Request_Cfg_Type.None, true);
                    }



                    // The request object is extracted little-endian from the last four buffer
                    // bytes, the same way as in Configure_PDOTranseE16.
                    Byte[] buff = objTester.m_databuffer_PDC;
                    uint SourceObject = ((uint)buff[buff.Length - 1] << 24) | ((uint)buff[buff.Length - 2] << 16)
                    | ((uint)buff[buff.Length - 3] << 8) | buff[buff.Length - 4];

                    List<uint> objList = new List<uint>() { SourceObject };
                    SndReq.UpdatePayload(objList);


                    FwGrpMsg.msgList.Add(SndReq);

                }
            }
            catch (Exception exp)
            {
                objTester.IsTesterCommEn = true;
                // A failure part way through discards the requests built so far, so the caller
                // receives an empty group rather than a partial sequence.
                FwGrpMsg = new FwMsgGrp();
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Exception, "ComplianceTest : Configure_RequestMsgs() -> ", exp);
            }

            objTester.IsTesterCommEn = true;
            return FwGrpMsg;
        }

        /// <summary>
        /// The function evealuvate the PD protocl check point based on previous voltage,present voltage and count
        /// </summary>
        /// <param name="msgList"></param>
        /// <param name="testObj"></param>
        /// <param name="IsTesterReq"></param>
        /// <param name="dPreviousReqVolt"></param>
        /// <param name="dPresentReqVolt"></param>
        /// <param name="count"></param>
        public void PROT_PROC_REQ_TSTR(List<SelvaDex.PDMessage> msgList, 
            TestCaseHelper.PDTestResult testObj, bool IsTesterReq, double dPreviousReqVolt, double dPresentReqVolt, int count = 0)
        {
            try
            {
                // Used as a percentage of the expected voltage in all three VBUS checks below.
                int tolerance = LSADC_FPGA_QUATI_CURRENT;

                // The four sub-tests start as NotExecuted and are added to testObj only when both
                // message pairs validate; otherwise none of them appears in the result.
                PDSecTest prevVoltageStatus = new PDSecTest("PROT_PROC_REQ_TSTR_4", "", TestResult.NotExecuted);
                PDSecTest accpStatus = new PDSecTest("PROT_PROC_REQ_TSTR_5", "", TestResult.NotExecuted);
                PDSecTest ReqMsgSlew = new PDSecTest("PROT_PROC_REQ_TSTR_6", "", TestResult.NotExecuted);
                PDSecTest nxtVoltageStatus = new PDSecTest("PROT_PROC_REQ_TSTR_9", "", TestResult.NotExecuted);

                // The first pair is a Request from the side chosen by IsTesterReq, followed by an
                // Accept from the other side; count is passed to each descriptor.
                ValidateMsgSeq req1 = new ValidateMsgSeq(MsgType.REQUEST, IsTesterReq, count);
                ValidateMsgSeq GoodCRC1 = new ValidateMsgSeq(MsgType.ACCEPT, !IsTesterReq, count);

                if (objTstrComm.objHelper.ValidatePDmsg_VDMmsgSeq(testObj, msgList, req1, GoodCRC1, false, false, false, false))
                {
                    // The Request's start time anchors the first VBUS window and the slew
                    // measurement. The Accept's MsgDesc labels the slew-rate text.
                    PDMessage reqMsgTime = objTstrComm.objHelper.Get_PDMessage(msgList, req1);
                    PDMessage gdCRCphyTimePrl = objTstrComm.objHelper.Get_PDMessage(msgList, GoodCRC1);
                    // The Request-to-Accept response time is checked against 15; the
                    // Accept-to-PS_RDY check below uses 550.
                    objTstrComm.objHelper.ValidateResponseTime_Msgpck(testObj, msgList, req1, GoodCRC1, 15);


                    // Shifts the pair forward: req1 now describes the Accept with its sender, and
                    // GoodCRC1 describes a PS_RDY from the same side as the Accept.
                    req1 = new ValidateMsgSeq(GoodCRC1.msgType, GoodCRC1.IsTesterMsg, count);
                    GoodCRC1 = new ValidateMsgSeq(MsgType.PS_RDY, !IsTesterReq, count);
                    
                    if (objTstrComm.objHelper.ValidatePDmsg_VDMmsgSeq(testObj, msgList, req1, GoodCRC1, false, false, false, false))
                    {
                        objTstrComm.objHelper.ValidateResponseTime_Msgpck(testObj, msgList, req1, GoodCRC1, 550);
                        PDMessage endMgs = objTstrComm.objHelper.Get_PDMessage(msgList, GoodCRC1);
                        // The start time of the message returned for the Accept's GoodCRC anchors
                        // the second VBUS window.
                        PDMessage accptID_GoodCRC = objTstrComm.objHelper.VerifyGoodCRCresponse(testObj, msgList, SelvaDex.MsgType.ACCEPT, SOP_TYPE.SOP, count);

                        #region timebased analysis parameter
                        double maxVolt = 0, minVolt = 0, avgPrevVolt = 0;
                        #endregion

                        //1)verify the Vbus gets to previous selection PDO (Current) 
                        avgPrevVolt = FWAppObj.FWHost.RTDataManager.GetAverageValue((int)LSADC_Channel.VBUS,reqMsgTime.dStartTime- .010 , 0.010, out minVolt, out maxVolt, true);
                        // The deviation is a percentage of the expected voltage, averaged from
                        // 0.010 before the Request's start over 0.010. For example, expected 9 V
                        // and measured 9.45 V give |0.45| / 9 * 100 = 5; this fails only if
                        // tolerance is below 5, since equality passes.
                        if (Math.Abs(avgPrevVolt - dPreviousReqVolt) / dPreviousReqVolt * 100 > tolerance)
                        {
                            prevVoltageStatus.UpdateTestResult(TestResult.Failed);
                            prevVoltageStatus.UpdateTestDesc("VBUS was not in valid range at request message");
                            
                        }
                        else
                            prevVoltageStatus.UpdateTestResult(TestResult.Passed);

                        // Failure text is also appended to the main test description, and the
                        // sub-test is added either way.
                        if(prevVoltageStatus.GetTestResult()==TestResult.Failed)
                        testObj.UpdateTestDesc(prevVoltageStatus.GetTestDesc(), -1);

                        testObj.AddSecTest(prevVoltageStatus, true);

                        //2) verify the Vbus is in prev PDO at accept. 
                        avgPrevVolt = FWAppObj.FWHost.RTDataManager.GetAverageValue((int)LSADC_Channel.VBUS, accptID_GoodCRC.dStartTime, 0.008, out minVolt, out maxVolt, true);
                        // The window starts at the Accept GoodCRC message and spans 0.008. It is
                        // still compared with dPreviousReqVolt, so VBUS must be unchanged at the
                        // Accept.
                        if (Math.Abs(avgPrevVolt - dPreviousReqVolt) / dPreviousReqVolt * 100 > tolerance)
                        {
                            accpStatus.UpdateTestResult(TestResult.Failed);
                            accpStatus.UpdateTestDesc("VBUS was not in valid range at Accept message");
                        }
                        else
                            accpStatus.UpdateTestResult(TestResult.Passed);

                        if (accpStatus.GetTestResult() == TestResult.Failed)
                            testObj.UpdateTestDesc(accpStatus.GetTestDesc(), -1);

                        testObj.AddSecTest(accpStatus, true);


                        //3)verify the slew rate is within 30mv/us for rising edge
                        
                        double TimeStmp1 = 0;
                        double TimeStmp2 = 0;
                        // TimeStmp1 and TimeStmp2 are passed by ref and receive timestamps from
                        // the slew calculation. detectTime stays 0 and is passed by value.
                        double detectTime = 0;

                        // Slew rate is measured on VBUS between the Request and the PS_RDY
                        // message.
                        double MaxSlewRate = ModuleHelper.Get_Avg_SlewRate(LSADC_Channel.VBUS, reqMsgTime, endMgs, detectTime, ref TimeStmp2, ref TimeStmp1);

                        // A rate of zero or less is not graded; it is marked Manual and no
                        // pass/fail is given.
                        if (MaxSlewRate <= 0)
                        {
                            ReqMsgSlew.UpdateTestResult(TestResult.Manual);
                            ReqMsgSlew.UpdateTestDesc("Validate the slew rate manually");
                        }
                        else
                        {
                            // The limit is 30 (mV/µs per the description text): 32.5 fails, while
                            // exactly 30 passes.
                            if (MaxSlewRate > 30)
                            {
                                ReqMsgSlew.UpdateTestResult(TestResult.Failed);
                            }
                            else
                            {
                                ReqMsgSlew.UpdateTestResult(TestResult.Passed);
                            }
                            // The "##.##" format drops trailing zeros, so 32.50 prints as "32.5"
                            // and 0.5 as ".5".
                            ReqMsgSlew.UpdateTestDesc("Vbus max measured slew rate for " + gdCRCphyTimePrl.MsgDesc + " is " + MaxSlewRate.ToString("##.##") + "mv/μs expected to be < 30 mv/μs");
                        }

                        testObj.AddSecTest(ReqMsgSlew, true);

                        if (ReqMsgSlew.GetTestResult() == TestResult.Failed)
                            testObj.UpdateTestDesc(ReqMsgSlew.GetTestDesc(), -1);


                        //4)Verify the Vbus is in present PDO at PS ready
                        avgPrevVolt = FWAppObj.FWHost.RTDataManager.GetAverageValue((int)LSADC_Channel.VBUS, endMgs.dStopTime+ 0.005, 0.010, out minVolt, out maxVolt, true);
                        // Averaged from 0.005 after PS_RDY ends over 0.010, and compared with
                        // dPresentReqVolt, so VBUS must have reached the newly requested level by
                        // then.
                        if (Math.Abs(avgPrevVolt - dPresentReqVolt) / dPresentReqVolt * 100 > tolerance)
                        {
                            nxtVoltageStatus.UpdateTestResult(TestResult.Failed);
                            nxtVoltageStatus.UpdateTestDesc("VBUS was not in valid range at PS-RDY message");
                        }
                        else
                            nxtVoltageStatus.UpdateTestResult(TestResult.Passed);

                        testObj.AddSecTest(nxtVoltageStatus, true);

                        if (nxtVoltageStatus.GetTestResult() == TestResult.Failed)
                            testObj.UpdateTestDesc(nxtVoltageStatus.GetTestDesc(), -1);
                       
                    }
                }
            }
            catch (Exception exp)
            {
                // Sub-tests added before an exception stay in testObj; the rest are never added.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Exception, "ComplianceTest : PROT_PROC_REQ_TSTR() -> ", exp);
            }


        }

        /// <summary>
        /// This function will execute PD_TD.3.1.1.9 Source_PDO_Transition test case
        /// </summary>
        /// <param name="testObj"></param>
        /// <returns></returns>
        public Boolean TD_PD_SRC_E16_PDO_Transition(TestCaseHelper.TestCaseDetails testObj)
        {
            //Test case variable declaration
            bool bResult = false;
            // Unlike the Atomic Message Sequence test, the capture index is set inside the try
            // block here.
            try
            {
                //Get the protocl index for result table
                testObj.TestResultObject.ProtCaptureIndex = ModuleHelper.GetProtCaptureIndexFromResultTable();

                int iTstrDelay = iPDCDelay;

                // Only these three device types run the test; any other type gets a Warning with
                // the type's name, not NotApplicable.
                if ((UUTtype == USBPDDeviceType.HostType_C || UUTtype == USBPDDeviceType.DeviceType_C) || UUTtype == USBPDDeviceType.UfpType_C)
                {
                    #region test variable declaration
                    // VBUS is listed for streaming here, unlike the empty list in the Atomic
                    // Message Sequence test.
                    List<LSADC_Channel> StreamChannel = new List<LSADC_Channel>() { LSADC_Channel.VBUS };
                    #endregion
                    //For starting a pd controller in invalid sink and initiate valid contract 
                    TestCaseHelper.ReturnStatus TestStatus = objTstrComm.SimulatePDContract(ControllerConfigEnum.VSafe5V, m_RpValue, null, new Configure_PDC(MsgType.NONE), testObj.DisplayName, false, StreamChannel, true, iTstrDelay, 8, true);

                    if (TestStatus.Status == true)
                    {
                        //Get PDO form result table
                        ValidateMsgSeq MsgToValidate = new ValidateMsgSeq(MsgType.SRC_CAP, false, 0, SOP_TYPE.SOP, 0, MsgTypeSec.DEVICE_TYPE);
                        // PDOs are taken from a DUT-sent Source_Capabilities in the captured
                        // CC-line list.
                        List<TestCaseHelper.PsTestSelection> tempList = ModuleHelper.GetOnlyPDOs(objTstrComm.objHelper.Get_PDMessage(objTstrComm.m_StrmSrv.GetCCLineMsg, MsgToValidate), true,false);

                        // An empty PDO list ends the test as NotApplicable. Because it returns
                        // before the shared cleanup at the end, Stop_Service is called here
                        // directly.
                        if (tempList.Count == 0)
                        {
                            testObj.TestResultObject.UpdateTestResult(AppFrameWork.TestResult.NotApplicable);
                            testObj.TestResultObject.UpdateTestDesc("DUT advertised only PDO");
                            objTstrComm.Stop_Service(testObj.DisplayName, true, testObj, false);
                            return false;
                        }
                        //Get the pdos with accendning order
                        List<TestCaseHelper.PsTestSelection> PDOlst = objTstrComm.objHelper.GetPDO_TransSequnce(tempList);

                        // If GetPDO_TransSequnce yields nothing, the test fails, and the
                        // description shows the count as "{ 0 }".
                        if (PDOlst.Count > 0)
                        {
                            int iStart = 0;

                            // The snapshot is taken before the group is loaded, so validation
                            // looks only at traffic from the request group onward.
                            int iCCLineStart = objTstrComm.m_StrmSrv.GetCCLineMsg.Count;

                            FwMsgGrp fwMsgGrp = Configure_RequestMsgs(PDOlst);
                            // The cfgType is set again here before the group is handed to the
                            // tester.
                            fwMsgGrp.cfgType = FwMsgCfgType.Protocol_Er;
                            objTester.ConfigGroupMsgs(fwMsgGrp);

                            // The controller is switched to PDC_REQ_MSGS only after
                            // ConfigGroupMsgs, so the group is in place before the requests start.
                            objTester.SetControllerConfiguration(ControllerConfigEnum.PDC_REQ_MSGS);
                            // The wait is the group's total Tx/Rx time plus 5000; a group
                            // reporting 3000 gives 8000, which GetBaseValue converts with
                            // Units.US_uSEC before VerifyChangeInMsgCount.
                            int iWait = fwMsgGrp.GetTotalTime_TxRx() + 5000;

                            objTstrComm.VerifyChangeInMsgCount((int)PDSpecLimits.GetBaseValue(iWait, Units.US_uSEC), 30, 2);

                            // A fixed WaitFor(10000) follows the message-count check, before the
                            // capture is validated.
                            objTstrComm.WaitFor(10000);

                            // Validation starts at offset 0 in PDOlst and at iCCLineStart in the
                            // CC-line list.
                            Validate_PDO_Transition(testObj.TestResultObject, iStart, objTstrComm.m_StrmSrv.GetCCLineMsg, PDOlst, iCCLineStart);
                        }
                        else
                        {
                            testObj.TestResultObject.UpdateTestResult(AppFrameWork.TestResult.Failed);
                            testObj.TestResultObject.UpdateTestDesc("DUT sent Invalid no. of PDO's { " + (PDOlst.Count).ToString() + " }");
                        }
                    }
                    else
                    {
                        testObj.TestResultObject.UpdateTestResult(TestStatus.PDCtestRes);
                        testObj.TestResultObject.UpdateTestDesc(TestStatus.GetError());
                    }
                }
                else
                {
                    testObj.TestResultObject.UpdateTestResult(AppFrameWork.TestResult.Warning);
                    testObj.TestResultObject.UpdateTestDesc("Test is not applicable for " + UUTtype.DeclaredName() + " DUT's");
                }
            }
            catch (Exception exp)
            {
                bResult = false;
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Exception, "PD2_CTS_Factory_C1-> POWER_SOURCE_POW_SRC_TRANS_P_PC()" + exp);
            }
            // Shared cleanup for every path except the early NotApplicable return, which stops the
            // service itself.
            objTstrComm.Stop_Service(testObj.DisplayName, true, testObj, false);
            return bResult;
        }

        #endregion

        #region Sink Function

        /// <summary>
        /// This function will execute all the DTS sink test cases 
        /// </summary>
        /// <returns></returns>
        public Boolean ExecuteSinkTests()
        {
            bool bResult = false;
            try
            {
                //Update test case status 
                List<ConfigTestSelection> TestlList = null;
                // Fills TestlList with the counted sink tests; only its Count is used here.
                Get_Deterministic_SinkTestcasesCount(out TestlList);


                // When at least one sink test is counted, the controller is set to
                // SinkDalay_3A_RDO once, before any test runs.
                if (TestlList.Count > 0)
                {
                    objTester.SetControllerConfiguration(ControllerConfigEnum.SinkDalay_3A_RDO);
                    // Iterates the whole ModuleHelper.TestCaseList, not TestlList, so IsSelected
                    // and the test enum decide what runs, in list order.
                    for (int i = 0; i < ModuleHelper.TestCaseList.Count; i++)
                    {
                        //test case 
                        TestCaseHelper.TestCaseDetails testObj = ModuleHelper.TestCaseList[i];

                        if (testObj.IsSelected)
                        {
                            // The checks are separate ifs, but each enum value matches at most one
                            // of the twelve handled cases; a selected case with any other enum
                            // value is skipped.
                            if (testObj.TestCaseEnum == DEV_MESSAGE_TYPECEs.TSTCASE_PD_SNK_SinkWaitCapTimer_Deadline)
                            {
                                // Each test call is bracketed by DebugLogging, with true and a
                                // wall-clock time before it and false and a time after it.
                                objTstrComm.DebugLogging(testObj.DisplayName, true, DateTime.Now.ToLongTimeString(), testObj);
                                TD_PD_SNK_E1_SinkWaitCapTimer_Deadline(testObj);
                                objTstrComm.DebugLogging(testObj.DisplayName, false, DateTime.Now.ToLongTimeString(), testObj);
                            }
                            if (testObj.TestCaseEnum == DEV_MESSAGE_TYPECEs.TSTCASE_PD_SNK_SinkWaitCapTimer_Timeout)
                            {
                                objTstrComm.DebugLogging(testObj.DisplayName, true, DateTime.Now.ToLongTimeString(), testObj);
                                TD_PD_SNK_E2_SinkWaitCapTimer_Timeout(testObj);
                                objTstrComm.DebugLogging(testObj.DisplayName, false, DateTime.Now.ToLongTimeString(), testObj);
                            }
                            if (testObj.TestCaseEnum == DEV_MESSAGE_TYPECEs.TSTCASE_PD_SNK_Request_Sent_Timely)
                            {
                                objTstrComm.DebugLogging(testObj.DisplayName, true, DateTime.Now.ToLongTimeString(), testObj);
                                TD_PD_SNK_E3_Request_Sent_Timely(testObj);
                                objTstrComm.DebugLogging(testObj.DisplayName, false, DateTime.Now.ToLongTimeString(), testObj);
                            }
                            if (testObj.TestCaseEnum == DEV_MESSAGE_TYPECEs.TSTCASE_PD_SNK_Request_Fields_Checks)
                            {
                                objTstrComm.DebugLogging(testObj.DisplayName, true, DateTime.Now.ToLongTimeString(), testObj);
                                TD_PD_SNK_E4_Request_Fields_Checks(testObj);
                                objTstrComm.DebugLogging(testObj.DisplayName, false, DateTime.Now.ToLongTimeString(), testObj);
                            }
                            if (testObj.TestCaseEnum == DEV_MESSAGE_TYPECEs.TSTCASE_PD_SNK_SenderResponseTimer_Deadline_Accept)
                            {
                                objTstrComm.DebugLogging(testObj.DisplayName, true, DateTime.Now.ToLongTimeString(), testObj);
                                TD_PD_SNK_E5_SenderResponseTimer_Deadline_Accept(testObj);
                                objTstrComm.DebugLogging(testObj.DisplayName, false, DateTime.Now.ToLongTimeString(), testObj);
                            }
                            if (testObj.TestCaseEnum == DEV_MESSAGE_TYPECEs.TSTCASE_PD_SNK_SenderResponseTimer_Timeout_Accept)
                            {
                                objTstrComm.DebugLogging(testObj.DisplayName, true, DateTime.Now.ToLongTimeString(), testObj);
                                TD_PD_SNK_E6_SenderResponseTimer_Timeout_Accept(testObj);
                                objTstrComm.DebugLogging(testObj.DisplayName, false, DateTime.Now.ToLongTimeString(), testObj);
                            }
                            if (testObj.TestCaseEnum == DEV_MESSAGE_TYPECEs.TSTCASE_PD_SNK_PSTransitionTimer_Deadline)
                            {
                                objTstrComm.DebugLogging(testObj.DisplayName, true, DateTime.Now.ToLongTimeString(), testObj);
                                TD_PD_SNK_E7_PSTransitionTimer_Deadline(testObj);
                                objTstrComm.DebugLogging(testObj.DisplayName, false, DateTime.Now.ToLongTimeString(), testObj);
                            }
                            if (testObj.TestCaseEnum == DEV_MESSAGE_TYPECEs.TSTCASE_PD_SNK_PSTransitionTimer_Timeout)
                            {
                                objTstrComm.DebugLogging(testObj.DisplayName, true, DateTime.Now.ToLongTimeString(), testObj);
                                TD_PD_SNK_E8_PSTransitionTimer_Timeout(testObj);
                                objTstrComm.DebugLogging(testObj.DisplayName, false, DateTime.Now.ToLongTimeString(), testObj);
                            }
                            if (testObj.TestCaseEnum == DEV_MESSAGE_TYPECEs.TSTCASE_PD_SNK_GetSinkCap_in_Place_of_Accept)
                            {
                                objTstrComm.DebugLogging(testObj.DisplayName, true, DateTime.Now.ToLongTimeString(), testObj);
                                TD_PD_SNK_E9_GetSinkCap_in_Place_of_Accept(testObj);
                                objTstrComm.DebugLogging(testObj.DisplayName, false, DateTime.Now.ToLongTimeString(), testObj);
                            }
                            if (testObj.TestCaseEnum == DEV_MESSAGE_TYPECEs.TSTCASE_PD_SNK_GetSinkCap_in_Place_of_PS_RDY)
                            {
                                objTstrComm.DebugLogging(testObj.DisplayName, true, DateTime.Now.ToLongTimeString(), testObj);
                                TD_PD_SNK_E10_GetSinkCap_in_Place_of_PS_RDY(testObj);
                                objTstrComm.DebugLogging(testObj.DisplayName, false, DateTime.Now.ToLongTimeString(), testObj);
                            }
                            if (testObj.TestCaseEnum == DEV_MESSAGE_TYPECEs.TSTCASE_PD_SNK_PDO_Transition)
                            {
                                objTstrComm.DebugLogging(testObj.DisplayName, true, DateTime.Now.ToLongTimeString(), testObj);
                                TD_PD_SNK_E11_PDO_Transition(testObj);
                                objTstrComm.DebugLogging(testObj.DisplayName, false, DateTime.Now.ToLongTimeString(), testObj);
                            }
                            if (testObj.TestCaseEnum == DEV_MESSAGE_TYPECEs.TSTCASE_PD_SNK_Compatibility_with_PD3_Source)
                            {
                                objTstrComm.DebugLogging(testObj.DisplayName, true, DateTime.Now.ToLongTimeString(), testObj);
                                TD_PD_SNK_E12_Compatibility_with_PD3_Source(testObj);
                                objTstrComm.DebugLogging(testObj.DisplayName, false, DateTime.Now.ToLongTimeString(), testObj);
                            }
                        }
                    }
                }

            }
            catch (Exception exp)
            {
                bResult = false;
                // An exception escaping a test method ends the loop, so the remaining selected
                // tests are not run.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Exception, "DeterministicTestEngine->ExecuteSinkTests() " + exp);
            }
            // bResult is never set to true here; results live in each test case's result object.
            return bResult;
        }
    }


    #endregion

}
