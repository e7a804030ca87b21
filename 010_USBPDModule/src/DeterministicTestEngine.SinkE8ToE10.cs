/*
 * Runs three sink-side USB Power Delivery timing checks, E8, E9 and E10, each as a pair of
 * methods. A Config_SNK3_* method builds a timed firmware message group on the tester, starts it
 * and waits. A TD_PD_SNK_* method first sets up a contract with SimulatePDContract, then calls its
 * config method, then walks the captured CC-line message list to judge the DUT's reaction. The
 * config methods share tester state through objTester: each configuration call fills
 * m_databuffer_PDC, which is read right after into the next FwMsgCfg, so the call order matters.
 * Each test writes its verdict into testObj.TestResultObject and returns retStaus, which is false
 * on every path.
 */
using System.Collections.Generic;
using AppFrameWork;
using BeltaRex;
using SelvaDex;
using Brivatra.Core;
using TestCaseHelper;

namespace USB_PDModule
{
    public partial class DeterministicTestEngine
    {
        /// <summary>
        /// Builds and runs a four-entry group: a non-PD controller setting with 500, two PD message
        /// buffers produced by the PS_RDY suppression calls, and a return to CONFIG_SNK3_DEFAULT
        /// with 500. It blocks for the group's total TxRx time plus 4000 more, then checks message
        /// counts and clears the Sink_Capabilities suppression settings. On any exception it logs
        /// and returns a new, empty FwMsgGrp in place of the partly filled one.
        /// </summary>
        public FwMsgGrp Config_SNK3_E8()
        {
            var _FwMsgGrp = new FwMsgGrp();
            try
            {
                // Tester communication stays off while the group is assembled and is turned back
                // on just before ConfigGroupMsgs hands the group over.
                objTester.IsTesterCommEn = false;
                _FwMsgGrp.cfgType = FwMsgCfgType.FWMSG_TIME_BASED_PER_TXRX_SEQ;
                _FwMsgGrp.msgList.Add(Get_Non_Pd_MsgCfg_Buffer(ControllerConfigEnum.CONFIG_SNK3_PS_RDY_MSG_DEFAULT_FROST_PERIOD, 500));
                // This call must come before the AddRange below, because m_databuffer_PDC is read
                // right after it; msg gets whatever this call left in the buffer.
                objTester.ConfigNotToSendPkt(true, MsgType.PS_RDY, VDM_CMD.Unstructured_VDMS, true);
                var msg = new FwMsgCfg(false, false, SOP_TYPE.SOP, true);
                msg.MsgHdrPld.AddRange(objTester.m_databuffer_PDC);
                _FwMsgGrp.msgList.Add(msg);

                // The second entry repeats the pattern with a count of 3, and the buffer is read
                // again only after CfgCnt_Not_To_Send_Packet, so msg2 takes the buffer contents
                // left by that call rather than by the first one.
                var msg2 = new FwMsgCfg(false, false, SOP_TYPE.SOP, true);
                objTester.CfgCnt_Not_To_Send_Packet(3, MsgType.PS_RDY, VDM_CMD.Unstructured_VDMS, true
                        );
                msg2.MsgHdrPld.AddRange(objTester.m_databuffer_PDC);
                _FwMsgGrp.msgList.Add(msg2);
                _FwMsgGrp.msgList.Add(Get_Non_Pd_MsgCfg_Buffer(ControllerConfigEnum.CONFIG_SNK3_DEFAULT, 500));
                objTester.IsTesterCommEn = true;
                // The finished group is handed to ConfigGroupMsgs first, and only then is
                // CONFIGURE_START_FW_MSG_GRP issued to start it.
                objTester.ConfigGroupMsgs(_FwMsgGrp);
                objTester.SetControllerConfiguration(ControllerConfigEnum.CONFIGURE_START_FW_MSG_GRP);
                // Waits the time the group reports for its whole transmit and receive sequence,
                // then 4000 more, so the DUT's reaction is in the capture before the message
                // counts are checked.
                objTstrComm.WaitFor(_FwMsgGrp.GetTotalTime_TxRx());
                objTstrComm.WaitFor(4000);
                objTstrComm.VerifyChangeInMsgCount();
                // On the normal path the method ends with Sink_Capabilities suppression switched
                // off and its count set to 0; the catch path skips these two calls.
                objTester.ConfigNotToSendPkt(false, MsgType.Sink_Capabilities, VDM_CMD.Unstructured_VDMS, true);

                objTester.CfgCnt_Not_To_Send_Packet(0, MsgType.Sink_Capabilities, VDM_CMD.Unstructured_VDMS, true);
            }
            catch (System.Exception ex)
            {
                // On failure the flag is restored and an empty group is returned, so the caller
                // gets no partly configured message list.
                objTester.IsTesterCommEn = true;
                _FwMsgGrp = new FwMsgGrp();
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.ERROR, "DeterministicTestEngine->Config_E8() " + ex);
            }
            // Set again after the try/catch so the flag is true on both paths before returning.
            objTester.IsTesterCommEn = true;
            return _FwMsgGrp;
        }

        /// <summary>
        /// Checks that the DUT sends Hard_Reset in answer to an Accept that is not followed by
        /// PS_RDY. The expected order is Source_Cap, then Accept, then Hard_Reset as the next
        /// response after the Accept. A missing Source_Cap or Accept gives INCOMPLETE, because
        /// those are the tester's side. A missing response, a response other than Hard_Reset, or a
        /// gap outside the window gives FAIL.
        /// </summary>
        public bool TD_PD_SNK_E8_PSTransitionTimer_Timeout(TestCaseDetails testObj)
        {
            bool retStaus = false;
            var displayname = testObj.DisplayName;
            try
            {


                var PDCDelay = iPDCDelay;
                var arrEmpty = new List<LSADC_Channel>();
                // When the contract fails, its own result and error text are copied into the test
                // result and none of the message checks run.
                var retStatus = objTstrComm.SimulatePDContract(ControllerConfigEnum.CONFIGURE_STARTuPDC, m_RpValue, null
                    , new Configure_PDC(MsgType.Sink_Capabilities), displayname, false
                    , arrEmpty, true, PDCDelay, 10, false, false,
                    true);
                if (retStatus.Status)
                {
                    // The count is taken before Config_SNK3_E8 runs, so every search starts at the
                    // first message captured after the contract and ignores the contract's own
                    // traffic.
                    int startindex = objTstrComm.m_StrmSrv.GetCCLineMsg.Count;
                    var uqObj = Config_SNK3_E8();
                    // Read after the config call returns, so the list already holds everything
                    // logged while the group ran and during the 4000 wait.
                    var PDMsgList = objTstrComm.m_StrmSrv.GetCCLineMsg;
                    ValidateMsgSeq msgIDs;
                    msgIDs = new ValidateMsgSeq(MsgType.Source_Cap);
                    var pdmsg = objHelperclass.GetPDMsgFromList(PDMsgList, msgIDs, startindex, false);
                    if (pdmsg == null)
                    {
                        testObj.TestResultObject.UpdateTestResult(TestResult.INCOMPLETE);
                        testObj.TestResultObject.UpdateTestDesc("Tester failed to initiate sourcecap");
                    }
                    else
                    {
                        testObj.TestResultObject.MapPacketDetails(pdmsg, testObj.TestResultObject);
                        // The Accept search starts at the Source_Cap's index, which keeps the
                        // required order of Source_Cap first, then Accept.
                        startindex = pdmsg.MsgInd;
                        msgIDs = new ValidateMsgSeq(MsgType.Accept);
                        var pdmsgResp = objHelperclass.GetPDMsgFromList(PDMsgList, msgIDs, startindex, false);
                        if (pdmsgResp != null)
                        {
                            testObj.TestResultObject.MapPacketDetails(pdmsgResp, testObj.TestResultObject);
                            /*Now find a response next to that message with in defined timout*/
                            int respInd;
                            // The response search starts one past the Accept so the Accept is not
                            // taken as its own reply; msgIDs still holds the Accept selector built
                            // above.
                            var pdmsgResponse = objHelperclass.GetPDMsgResponseFromList(PDMsgList, pdmsgResp.MsgInd + 1,
                                msgIDs, out respInd, true, true);
                            if (pdmsgResponse != null)
                            {
                                testObj.TestResultObject.MapPacketDetails(pdmsgResponse, testObj.TestResultObject);
                                if (pdmsgResponse.msgType == MsgType.Hard_Reset)
                                {
                                    // Message times are in seconds, and multiplying by 1000 gives
                                    // milliseconds. The window is open at 450 and closed at 550:
                                    // for example, an Accept ending at 2.1 s and a Hard_Reset
                                    // starting at 2.6 s give 500 ms and INFO. A gap of exactly 450
                                    // ms fails because the lower bound is excluded, while exactly
                                    // 550 ms still passes.
                                    double diffTime = (pdmsgResponse.dStartTime - pdmsgResp.dStopTime) * 1000;
                                    if (diffTime <= 450 || diffTime > 550)
                                    {
                                        testObj.TestResultObject.UpdateTestResult(TestResult.FAIL);
                                        // The gap is divided back by 1000 because FormatTime is
                                        // given seconds here, not milliseconds.
                                        testObj.TestResultObject.UpdateTestDesc("DUT initiated Hardreset ["
                                            + ModuleHelper.FormatTime(diffTime / 1000) + "], " +
                                            "Limit[450ms~550ms].", -1);
                                    }
                                    else
                                        testObj.TestResultObject.UpdateTestResult(TestResult.INFO); 
                                       
                                }
                                else
                                {
                                    testObj.TestResultObject.UpdateTestResult(TestResult.FAIL);
                                    testObj.TestResultObject.UpdateTestDesc("DUT did not send hard reset");
                                }

                            }
                            else 
                            {
                                testObj.TestResultObject.UpdateTestResult(TestResult.FAIL);
                                testObj.TestResultObject.UpdateTestDesc("No response seen from the DUT, " +
                                    "verify the capture and confirm the failure");
                            }
                        }
                        else
                        {
                            testObj.TestResultObject.UpdateTestResult(TestResult.INCOMPLETE);
                            testObj.TestResultObject.UpdateTestDesc("Tester did not initiate accept message");
                        }
                    }
                }
                else
                {
                    testObj.TestResultObject.UpdateTestResult(retStatus.PDCtestRes);
                    testObj.TestResultObject.UpdateTestDesc(retStatus.GetError());
                }

            }
            catch (System.Exception ex)
            {
                // The exception is only logged; whatever result was written before the throw stays
                // in place, and Stop_Service below still runs.
                retStaus = false;
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.ERROR,
                    "DeterministicTestEngine->TD_PD_SNK_E8_PSTransitionTimer_Timeout() " + ex);
            }
            // Placed after the try/catch so the stream service is stopped whether the checks
            // finished or threw.
            objTstrComm.Stop_Service(testObj.DisplayName, true, testObj);
            return retStaus;
        }


        /// <summary>
        /// Builds the same four-entry layout as E8, but the first entry uses 100 and the last uses
        /// 1000. The first PD entry comes from a replacement that puts Get_Sink_Cap where Accept
        /// would go, with a TxTimer of 50, and the second uses a replace count of 3. Unlike E8 and
        /// E10, IsTesterCommEn is cleared before the try. After the run, the replacement is set
        /// back to Accept-for-Accept, and counts are verified with arguments 1 and 30.
        /// </summary>
        public FwMsgGrp Config_SNK3_E9()
        {
            objTester.IsTesterCommEn = false;
            var _FwMsgGrp = new FwMsgGrp();
            try
            {
                _FwMsgGrp.cfgType = FwMsgCfgType.FWMSG_TIME_BASED_PER_TXRX_SEQ;
                _FwMsgGrp.msgList.Add(Get_Non_Pd_MsgCfg_Buffer(ControllerConfigEnum.CONFIG_SNK3_PS_RDY_MSG_DEFAULT_FROST_PERIOD, 100));
                var msg = new FwMsgCfg(false, false, SOP_TYPE.SOP, true);
                // Named arguments map replyType Accept to replacemsg Get_Sink_Cap with Action
                // false; m_databuffer_PDC is read right after, so msg carries the result of this
                // call.
                objTester.Config_Replace_Msgs(Action: false,
                                              replyType: MsgType.Accept,
                                              replacemsg: MsgType.Get_Sink_Cap,
                                              replyTypeVar: Type_of_Msg.Sink_Cap,
                                              replcMsgTypeVar: Type_of_Msg.Sink_Cap);
                msg.MsgHdrPld.AddRange(objTester.m_databuffer_PDC);
                // TxTimer is set only on this entry; msg2 and the non-PD entries keep whatever the
                // constructor or Get_Non_Pd_MsgCfg_Buffer set.
                msg.TxTimer = 50;
                _FwMsgGrp.msgList.Add(msg);

                /*Below msg is a standard message. So nothing much to update over this. 
                 * Just to override the count and frost period if any need later.*/
                var msg2 = new FwMsgCfg(true, false, SOP_TYPE.SOP, true);
                // The count of 3 is set before the buffer is read, so msg2 takes the buffer
                // contents left by this call rather than by the replacement call above.
                objTester.Config_Count_Replace_Msg(3);
                msg2.MsgHdrPld.AddRange(objTester.m_databuffer_PDC);
                _FwMsgGrp.msgList.Add(msg2);
                _FwMsgGrp.msgList.Add(Get_Non_Pd_MsgCfg_Buffer(ControllerConfigEnum.CONFIG_SNK3_DEFAULT, 1000));
                objTester.IsTesterCommEn = true;
                objTester.ConfigGroupMsgs(_FwMsgGrp);
                objTester.SetControllerConfiguration(ControllerConfigEnum.CONFIGURE_START_FW_MSG_GRP);
                objTstrComm.WaitFor(_FwMsgGrp.GetTotalTime_TxRx());
                objTstrComm.WaitFor(4000);
                // After the run, the replacement is issued again with Accept mapped to Accept and
                // Action true, unlike the Accept-to-Get_Sink_Cap mapping with Action false used
                // while the group ran.
                objTester.Config_Replace_Msgs(true
                                               , MsgType.Accept
                                               , MsgType.Accept
                                               , Type_of_Msg.Sink_Cap
                                               , Type_of_Msg.Sink_Cap);
                // VerifyChangeInMsgCount is given 1 and 30 here, whereas the E8 and E10 config
                // methods call it with no arguments.
                objTstrComm.VerifyChangeInMsgCount(1, 30);
            }
            catch (System.Exception ex)
            {
                objTester.IsTesterCommEn = true;
                _FwMsgGrp = new FwMsgGrp();
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.ERROR, "DeterministicTestEngine->Config_E9() " + ex);
            }
            objTester.IsTesterCommEn = true;
            return _FwMsgGrp;
        }

        /// <summary>
        /// Checks that the DUT resets when the tester answers its Request with Get_Sink_Cap, then
        /// recovers with a new Request. Expected order: Source_Cap, DUT Request, tester
        /// Get_Sink_Cap, then a Soft_Reset or Hard_Reset within 15 ms. After that come the tester's
        /// Source_Cap, a GoodCRC for it, and a Request within 30 ms. Tester-side gaps give
        /// INCOMPLETE and DUT-side gaps or late replies give FAIL. A passing run gives INFO, or
        /// WARNING when the reset was a Hard_Reset.
        /// </summary>
        public bool TD_PD_SNK_E9_GetSinkCap_in_Place_of_Accept(TestCaseDetails testObj)
        {
            bool retStaus = false;
            var displayname = testObj.DisplayName;

            try
            {
                // The two variables walk forward through the capture: each response found becomes
                // lastmsgSent, and the next search starts one past its index.
                PDMessage lastmsgSent = null, pdmsgResp = null;
                ValidateMsgSeq msgIDs = null;
                var tmpPDCDelay = iPDCDelay;
                int iLastMsgInd = 0;
                bool isErrResppFnd = false;
                var arrEmpty = new List<LSADC_Channel>();
                var retStatus = objTstrComm.SimulatePDContract(ControllerConfigEnum.CONFIGURE_STARTuPDC, m_RpValue, null
                            , new Configure_PDC(MsgType.Sink_Capabilities), displayname, false
                            , arrEmpty, true, tmpPDCDelay, 10, false, false, true);

                if (retStatus.Status)
                {
                    // Counted before Config_SNK3_E9 runs so the searches skip the traffic from the
                    // contract set-up.
                    int startindex = objTstrComm.m_StrmSrv.GetCCLineMsg.Count;
                    var uqObj = Config_SNK3_E9();
                    var PDMsgList = objTstrComm.m_StrmSrv.GetCCLineMsg;
                    msgIDs = new ValidateMsgSeq(MsgType.Source_Cap);

                    // Only the first Source_Cap at or after startindex is used; msgIDs is then
                    // reused unchanged for the response search below.
                    lastmsgSent = objHelperclass.GetPDMsgFromList(PDMsgList, msgIDs, startindex, false);
                    if (lastmsgSent != null)
                    {
                        testObj.TestResultObject.MapPacketDetails(lastmsgSent, testObj.TestResultObject);
                        pdmsgResp = objHelperclass.GetPDMsgResponseFromList(PDMsgList, lastmsgSent.MsgInd + 1,
                                msgIDs, out iLastMsgInd, true, true);

                        if (pdmsgResp != null)
                        {
                            testObj.TestResultObject.MapPacketDetails(pdmsgResp, testObj.TestResultObject);
                            // Anything other than Request here is a FAIL whose text names the
                            // message type the DUT sent.
                            if (pdmsgResp.msgType == MsgType.Request)
                            {
                                // The selector is rebuilt from the Request's own type and
                                // IsTesterMsg, so the next search looks for the reply to that
                                // message.
                                msgIDs = new ValidateMsgSeq(pdmsgResp.msgType, pdmsgResp.IsTesterMsg);
                                lastmsgSent = pdmsgResp;
                                pdmsgResp = objHelperclass.GetPDMsgResponseFromList(PDMsgList, lastmsgSent.MsgInd + 1,
                                                                                    msgIDs, out iLastMsgInd, true, true);
                                if (pdmsgResp != null)
                                {
                                    testObj.TestResultObject.MapPacketDetails(pdmsgResp, testObj.TestResultObject);
                                    // Get_Sink_Cap here is the tester's substituted reply; if the
                                    // tester sent something else, the run is INCOMPLETE, not FAIL.
                                    if (pdmsgResp.msgType == MsgType.Get_Sink_Cap)
                                    {

                                        msgIDs = new ValidateMsgSeq(pdmsgResp.msgType, pdmsgResp.IsTesterMsg);
                                        lastmsgSent = pdmsgResp;
                                        pdmsgResp = objHelperclass.GetPDMsgResponseFromList(PDMsgList, lastmsgSent.MsgInd + 1,
                                                                                                    msgIDs, out iLastMsgInd, true, true);
                                        if (pdmsgResp != null)
                                        {
                                            testObj.TestResultObject.MapPacketDetails(pdmsgResp, testObj.TestResultObject);
                                            // Both reset kinds continue the check; Hard_Reset is
                                            // remembered only to downgrade the final pass to
                                            // WARNING.
                                            if (pdmsgResp.msgType == MsgType.Soft_Reset || pdmsgResp.msgType == MsgType.Hard_Reset)
                                            {
                                                bool bHRExpected = false;
                                                if (pdmsgResp.msgType == MsgType.Hard_Reset)
                                                    bHRExpected = true;

                                                double dRespTime = 0.0;
                                                dRespTime = pdmsgResp.dStartTime - lastmsgSent.dStopTime;
                                                // The 15 ms limit is in seconds. For example,
                                                // Get_Sink_Cap ending at 3.000 s and Soft_Reset
                                                // starting at 3.012 s give 0.012 and the check
                                                // continues, while a start at 3.020 s gives about 20
                                                // ms and FAIL.
                                                if (dRespTime <= 0.015)
                                                {
                                                    msgIDs = new ValidateMsgSeq(MsgType.Source_Cap);
                                                    // The search for the tester's Source_Cap starts at
                                                    // the reset's own index, not one past it; the last
                                                    // argument is false here as in the first Source_Cap
                                                    // search.
                                                    lastmsgSent = objHelperclass.GetPDMsgFromList(PDMsgList, msgIDs, pdmsgResp.MsgInd, false);
                                                    if (lastmsgSent != null)
                                                    {
                                                        testObj.TestResultObject.MapPacketDetails(lastmsgSent, testObj.TestResultObject);
                                                        // A non-null GoodCRC result is required before the
                                                        // Request search; iLastMsgInd and isErrResppFnd are
                                                        // written by this call.
                                                        var GoodCRCResult = objHelperclass.VerifyGoodCRCresponse(PDMsgList
                                                                                                                 , lastmsgSent.msgType
                                                                                                                 , lastmsgSent.MsgInd
                                                                                                                 , lastmsgSent.IsTesterMsg
                                                                                                                 , out iLastMsgInd
                                                                                                                 , out isErrResppFnd, true);
                                                        if (GoodCRCResult != null)
                                                        {
                                                            testObj.TestResultObject.MapPacketDetails(GoodCRCResult, testObj.TestResultObject);
                                                            // msgIDs still holds the Source_Cap selector set
                                                            // above, so this finds the DUT's response to the
                                                            // tester's Source_Cap.
                                                            pdmsgResp = objHelperclass.GetPDMsgResponseFromList(PDMsgList, lastmsgSent.MsgInd + 1
                                                                                                                , msgIDs, out iLastMsgInd, true, true);
                                                            if (pdmsgResp != null)
                                                            {
                                                                testObj.TestResultObject.MapPacketDetails(pdmsgResp, testObj.TestResultObject);
                                                                if (pdmsgResp.msgType == MsgType.Request)
                                                                {
                                                                    dRespTime = pdmsgResp.dStartTime - lastmsgSent.dStopTime;
                                                                    // The 30 ms limit is also in seconds. For example, a
                                                                    // gap of 0.025 passes, while 0.040 fails and is
                                                                    // reported as about 40 ms.
                                                                    if (dRespTime <= 0.030)
                                                                    {
                                                                        if (bHRExpected)
                                                                            testObj.TestResultObject.UpdateTestResult(TestResult.WARNING);
                                                                        else
                                                                            testObj.TestResultObject.UpdateTestResult(TestResult.INFO);
                                                                    }
                                                                    else
                                                                    {
                                                                        testObj.TestResultObject.UpdateTestResult(TestResult.FAIL);
                                                                        testObj.TestResultObject.UpdateTestDesc("Request received at " + (dRespTime * 1000).ToString()
                                                                                                               + "ms .But Expected within 30ms");
                                                                    }
                                                                }
                                                                else
                                                                {
                                                                    testObj.TestResultObject.UpdateTestResult(TestResult.FAIL);
                                                                    testObj.TestResultObject.UpdateTestDesc("DUT sent " + pdmsgResp.msgType.DeclaredName() + " instead of request message");
                                                                }
                                                            }
                                                            else
                                                            {
                                                                testObj.TestResultObject.UpdateTestResult(TestResult.FAIL);
                                                                testObj.TestResultObject.UpdateTestDesc("DUT failed to send Request for Sourcce cap");
                                                            }
                                                        }
                                                        else
                                                        {
                                                            testObj.TestResultObject.UpdateTestResult(TestResult.FAIL);
                                                            testObj.TestResultObject.UpdateTestDesc("DUT failed to send GoodCRC for Source cap");
                                                        }
                                                    }
                                                    else
                                                    {
                                                        testObj.TestResultObject.UpdateTestResult(TestResult.INCOMPLETE);
                                                        testObj.TestResultObject.UpdateTestDesc("Tester failed to send Source cap");
                                                    }
                                                }
                                                else
                                                {
                                                    testObj.TestResultObject.UpdateTestResult(TestResult.FAIL);
                                                    testObj.TestResultObject.UpdateTestDesc("DUT sent SoftReset at " + (dRespTime * 1000).ToString() + "ms");
                                                }
                                            }
                                            else
                                            {
                                                testObj.TestResultObject.UpdateTestResult(TestResult.FAIL);
                                                testObj.TestResultObject.UpdateTestDesc("DUT sent " + pdmsgResp.msgType.DeclaredName() + " instead of SoftReset");
                                            }
                                        }
                                        else
                                        {
                                            testObj.TestResultObject.UpdateTestResult(TestResult.FAIL);
                                            testObj.TestResultObject.UpdateTestDesc("DUT faield to send SoftReset");
                                        }
                                    }
                                    else
                                    {
                                        testObj.TestResultObject.UpdateTestResult(TestResult.INCOMPLETE);
                                        testObj.TestResultObject.UpdateTestDesc("Tester sent " + pdmsgResp.msgType.DeclaredName() + " instead of Get_Sink_Cap");
                                    }
                                }
                                else
                                {
                                    testObj.TestResultObject.UpdateTestResult(TestResult.INCOMPLETE);
                                    testObj.TestResultObject.UpdateTestDesc("Tester failed to send Get_Sink_Cap");
                                }
                            }
                            else
                            {
                                testObj.TestResultObject.UpdateTestResult(TestResult.FAIL);
                                testObj.TestResultObject.UpdateTestDesc("DUT sent " + pdmsgResp.msgType.DeclaredName());
                            }
                        }
                        else
                        {
                            testObj.TestResultObject.UpdateTestResult(TestResult.FAIL);
                            testObj.TestResultObject.UpdateTestDesc("DUT failed to send Request message");
                        }
                    }
                    else
                    {
                        testObj.TestResultObject.UpdateTestResult(TestResult.INCOMPLETE);
                        testObj.TestResultObject.UpdateTestDesc("Tester failed to send source cap");
                    }
                }
                else
                {
                    testObj.TestResultObject.UpdateTestResult(retStatus.PDCtestRes);
                    testObj.TestResultObject.UpdateTestDesc(retStatus.GetError());
                }

            }
            catch (System.Exception ex)
            {
                retStaus = false;
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.ERROR,
                    "DeterministicTestEngine->TD_PD_SNK_E9_GetSinkCap_in_Place_of_Accept() " + ex);
            }
            // The stream service is stopped after the try/catch, so it runs on every path.
            objTstrComm.Stop_Service(testObj.DisplayName, true, testObj);

            // Resets the replace count set to 3 in Config_SNK3_E9; it runs after Stop_Service, and
            // also after an exception.
            objTester.Config_Count_Replace_Msg(0);
            return retStaus;
        }

        /// <summary>
        /// Same layout as Config_SNK3_E9, but here PS_RDY is the message replaced by Get_Sink_Cap,
        /// both non-PD entries use 500, and no TxTimer is set. After the run, counts are checked
        /// with no arguments, and the replacement is set to PS_RDY-for-PS_RDY with Action false.
        /// TD_PD_SNK_E10_GetSinkCap_in_Place_of_PS_RDY later issues the same mapping with Action
        /// true.
        /// </summary>
        public FwMsgGrp Config_SNK3_E10()
        {
            var _FwMsgGrp = new FwMsgGrp();
            try
            {
                objTester.IsTesterCommEn = false;
                _FwMsgGrp.cfgType = FwMsgCfgType.FWMSG_TIME_BASED_PER_TXRX_SEQ;
                _FwMsgGrp.msgList.Add(Get_Non_Pd_MsgCfg_Buffer(ControllerConfigEnum.CONFIG_SNK3_PS_RDY_MSG_DEFAULT_FROST_PERIOD, 500));
                var msg = new FwMsgCfg(false, false, SOP_TYPE.SOP, true);
                // Named arguments map replyType PS_RDY to replacemsg Get_Sink_Cap with Action
                // false; msg reads m_databuffer_PDC right after this call.
                objTester.Config_Replace_Msgs(Action: false,
                                              replyType: MsgType.PS_RDY,
                                              replacemsg: MsgType.Get_Sink_Cap,
                                              replyTypeVar: Type_of_Msg.Sink_Cap,
                                              replcMsgTypeVar: Type_of_Msg.Sink_Cap);
                msg.MsgHdrPld.AddRange(objTester.m_databuffer_PDC);
                _FwMsgGrp.msgList.Add(msg);

                /*Below msg is a standard message. So nothing much to update over this. 
                 * Just to override the count and frost period if any need later.*/
                var msg2 = new FwMsgCfg(true, false, SOP_TYPE.SOP, true);
                // The count of 3 is set before msg2 reads the buffer, as in E9.
                objTester.Config_Count_Replace_Msg(3);
                msg2.MsgHdrPld.AddRange(objTester.m_databuffer_PDC);
                _FwMsgGrp.msgList.Add(msg2);
                _FwMsgGrp.msgList.Add(Get_Non_Pd_MsgCfg_Buffer(ControllerConfigEnum.CONFIG_SNK3_DEFAULT, 500));
                objTester.IsTesterCommEn = true;
                objTester.ConfigGroupMsgs(_FwMsgGrp);
                objTester.SetControllerConfiguration(ControllerConfigEnum.CONFIGURE_START_FW_MSG_GRP);
                objTstrComm.WaitFor(_FwMsgGrp.GetTotalTime_TxRx());
                objTstrComm.WaitFor(4000);
                objTstrComm.VerifyChangeInMsgCount();
                // Action stays false here; the calling test is the one that issues the PS_RDY
                // mapping with Action true.
                objTester.Config_Replace_Msgs(Action: false,
                                              replyType: MsgType.PS_RDY,
                                              replacemsg: MsgType.PS_RDY,
                                              replyTypeVar: Type_of_Msg.Sink_Cap,
                                              replcMsgTypeVar: Type_of_Msg.Sink_Cap);
            }
            catch (System.Exception ex)
            {
                objTester.IsTesterCommEn = true;
                _FwMsgGrp = new FwMsgGrp();
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.ERROR, "DeterministicTestEngine->Config_E9() " + ex);
            }
            objTester.IsTesterCommEn = true;
            return _FwMsgGrp;
        }

        /// <summary>
        /// Checks that the DUT sends Hard_Reset within 15 ms after the tester's Get_Sink_Cap, which
        /// arrives where PS_RDY was expected. If no Get_Sink_Cap is found after startindex, the run
        /// is INCOMPLETE. A missing Hard_Reset, or one later than 15 ms, gives FAIL. On every path,
        /// the PS_RDY replacement is issued with Action true and the replace count is set to 0
        /// before the stream service is stopped.
        /// </summary>
        public bool TD_PD_SNK_E10_GetSinkCap_in_Place_of_PS_RDY(TestCaseDetails testObj)
        {
            bool retStaus = false;
            var displayname = testObj.DisplayName;
            try
            {
                PDMessage lastmsgSent = null;
                ValidateMsgSeq msgIDs = null;
                var tmpPDCDelay = iPDCDelay;

                var arrEmpty = new List<LSADC_Channel>();
                var retStatus = objTstrComm.SimulatePDContract(ControllerConfigEnum.CONFIGURE_STARTuPDC, m_RpValue, null
                            , new Configure_PDC(MsgType.Sink_Capabilities), displayname, false
                            , arrEmpty, true, tmpPDCDelay, 10, false, false, true);

                if (retStatus.Status)
                {
                    // Counted before Config_SNK3_E10 runs so only messages after the contract are
                    // searched.
                    int startindex = objTstrComm.m_StrmSrv.GetCCLineMsg.Count;
                    var uqObj = Config_SNK3_E10();
                    var pdmsglist = objTstrComm.m_StrmSrv.GetCCLineMsg;
                    msgIDs = new ValidateMsgSeq(MsgType.Get_Sink_Cap);
                    lastmsgSent = objHelperclass.GetPDMsgFromList(pdmsglist, msgIDs, startindex, false);

                    if (lastmsgSent != null)
                    {
                        testObj.TestResultObject.MapPacketDetails(lastmsgSent, testObj.TestResultObject);
                        // The Hard_Reset selector is built with false as its second argument, and
                        // this search passes true as its last argument, unlike the false used for
                        // the Get_Sink_Cap search.
                        msgIDs = new ValidateMsgSeq(MsgType.Hard_Reset, false);
                        startindex = lastmsgSent.MsgInd;
                        var pdresp = objHelperclass.GetPDMsgFromList(pdmsglist, msgIDs, startindex, true);
                        if (pdresp != null)
                        {
                            testObj.TestResultObject.MapPacketDetails(pdresp, testObj.TestResultObject);
                            // The gap is in seconds. For example, Get_Sink_Cap ending at 1.000 s
                            // and Hard_Reset starting at 1.010 s give 0.010 and INFO, while a
                            // start at 1.018 s gives 0.018 and FAIL.
                            double dRespTime = pdresp.dStartTime - lastmsgSent.dStopTime;
                            if (dRespTime <= 0.015)
                                testObj.TestResultObject.UpdateTestResult(TestResult.INFO);
                            else
                            {
                                testObj.TestResultObject.UpdateTestResult(TestResult.FAIL);
                                testObj.TestResultObject.UpdateTestDesc("DUT initiated Hard reset message at " + (dRespTime * 1000).ToString()
                                                                       + "ms .But Expected within 15ms to 30ms");
                            }
                        }
                        else
                        {
                            testObj.TestResultObject.UpdateTestResult(TestResult.FAIL);
                            testObj.TestResultObject.UpdateTestDesc("DUT failed to initiate Hard reset message");
                        }
                    }
                    else
                    {
                        testObj.TestResultObject.UpdateTestResult(TestResult.INCOMPLETE);
                        testObj.TestResultObject.UpdateTestDesc("Could not find expected messages, verify setup and re-run.");
                    }
                }
                else
                {
                    testObj.TestResultObject.UpdateTestResult(retStatus.PDCtestRes);
                    testObj.TestResultObject.UpdateTestDesc(retStatus.GetError());
                }


            }
            catch (System.Exception ex)
            {
                // On an exception this call runs here and again after the catch, so it is made
                // twice with the same arguments.
                objTester.Config_Replace_Msgs(Action: true,
                                             replyType: MsgType.PS_RDY,
                                             replacemsg: MsgType.PS_RDY,
                                             replyTypeVar: Type_of_Msg.Sink_Cap,
                                             replcMsgTypeVar: Type_of_Msg.Sink_Cap);
                retStaus = false;
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.ERROR,
                    "DeterministicTestEngine->TD_PD_SNK_E10_GetSinkCap_in_Place_of_PS_RDY() " + ex);
            }
            // After the try/catch, so the PS_RDY replacement with Action true is issued on every
            // path, including after a failed contract.
            objTester.Config_Replace_Msgs(Action: true,
                                         replyType: MsgType.PS_RDY,
                                         replacemsg: MsgType.PS_RDY,
                                         replyTypeVar: Type_of_Msg.Sink_Cap,
                                         replcMsgTypeVar: Type_of_Msg.Sink_Cap);

            // Clears the replace count of 3 set in Config_SNK3_E10; here both resets come before
            // Stop_Service, whereas E9 stops the service first.
            objTester.Config_Count_Replace_Msg(0);
            objTstrComm.Stop_Service(testObj.DisplayName, true, testObj);
            return retStaus;
        }



    }
}
