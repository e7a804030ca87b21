/*
 * Runs two USB PD protocol compliance tests against the connected DUT, with the tester acting as
 * its port partner. The discovery test negotiates a contract with the tester as source and sends
 * Discover ID requests as a message group. It then walks the captured CC line traffic through
 * Discover ID, Discover SVIDs, Discover Modes and Enter Mode, filling numbered PDTestResult
 * entries. The power role swap test negotiates a contract with the tester as sink, as source, or
 * both, depending on the DUT type, and passes each live contract to a per-role evaluation routine.
 * Both tests check vendor info first and share DevPdCtrl, objHelper and the capture list
 * m_msgList, which GetUpdatedMsgs refreshes.
 */
using System;
using System.Collections.Generic;

using TestCaseHelper;

using SelvaDex;
using AppFrameWork;

using BeltaRex;

namespace USB_PDModule
{
    /// <summary>
    /// Responsibility of this class is to Simulate the respective USB PD 2.0 Compliance tester
    /// and Interact with connected DUT to get the test passed.
    /// </summary>
    public partial class PD2_CTS_Factory_C2
    {

        /// <summary>
        /// 
        /// PT_13_12_8_BMC_PROT_DISCOV
        /// </summary>
        /// <param name="testInfo"></param>
        /// <returns></returns>
        public bool ProtocolTest_PT_13_12_8_BMC_PROT_DISCOV(TestCaseDetails testInfo)
        {

            // retStatus only reports whether the run completed. A Fail verdict recorded in
            // testInfo still returns true, while the early exits and the exception path return
            // false.
            bool retStatus = true;
            try
            {
                // Message revision and GoodCRC spec revision are both set to 1 before any contract
                // is negotiated.
                DevPdCtrl.SetTesterMsgRevNum(1, true);
                DevPdCtrl.Configure_GoodCRC_SpecRev(1);

                // Both VIF elements are read from the same CTS component model as nullable Status
                // values.
                Status? isSOPCapable = ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS(false).GetStaticPortElement(USB_PD_Module_C2_Enums.SOP_Capable);
                Status? isSOPPPrimeSupport = ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS(false).GetStaticPortElement(USB_PD_Module_C2_Enums.SOPPPrime_Support);


                // The helper decides whether each nullable holds a usable value. Only then is
                // Value read; otherwise the local stays NotTested, which the next check reports as
                // vendor info not imported.
                bool isValBool_SOPCap = ModuleHelper.TryGetVIFElementStatus_New(isSOPCapable);
                bool isValBool_SOPPPcap = ModuleHelper.TryGetVIFElementStatus_New(isSOPPPrimeSupport);

                Status valSOPCap = Status.NotTested;
                Status valSOPPPcap = Status.NotTested;

                if (isValBool_SOPCap)
                    valSOPCap = isSOPCapable.Value;

                if (isValBool_SOPPPcap)
                    valSOPPPcap = isSOPPPrimeSupport.Value;


                // This exit returns false without calling Stop_Service.
                if (valSOPCap == Status.NotTested || valSOPPPcap == Status.NotTested)
                {
                    testInfo.TestResultObject.UpdateTestResult(TestResult.NotApplicable);
                    testInfo.TestResultObject.UpdateTestDesc("Vendor Info is not imported");
                    return false;
                }



                // One secondary checker is shared by all the ACK content checks below.
                var secondaryCheck = new ProtSecondaryChecks();

                // Soft reset is turned off, and PR, DR and VCONN swap are each set to DISABLE,
                // before any contract exists.
                DevPdCtrl.SetControllerConfiguration(ControllerConfigEnum.PDModeSoftRstDisable);

                DevPdCtrl.SendPRSwap(PR_SWAP_ENUM.DISABLE, false);
                DevPdCtrl.SendDRSwap(DR_SWAP_ENUM.DISABLE);
                DevPdCtrl.SendVCONNSwap(VCONN_SWAP_ENUM.DISABLE, false);


                // The tester defaults to source master. DRP and Sink DUTs return inside the branch
                // below, so the contract is negotiated with this value.
                var initConfig = ControllerConfigEnum.PDModeInitialSourceMaster;
                // For DRP and Sink DUTs the tester is still switched to external contract with DR
                // swap POWER_ROLE_SINK. The test is then reported not applicable and returns false
                // without Stop_Service.
                if (DUTType == USBPDDeviceType.PD_DRP || DUTType == USBPDDeviceType.PD_Sink)
                {
                        
                    // let's negotiate explicit contract,
                    initConfig = ControllerConfigEnum.PDModeInitialSinkMaster;

                    DevPdCtrl.SetControllerConfiguration(ControllerConfigEnum.PDModeExternalContract);
                    DevPdCtrl.SendDRSwap(DR_SWAP_ENUM.POWER_ROLE_SINK);

                    testInfo.TestResultObject.UpdateTestResult(TestResult.NotApplicable);
                    testInfo.TestResultObject.UpdateTestDesc("This test is not applicable for the given DUT category");
                    return false;
                }


                // Soft reset is disabled again immediately before the contract negotiation.
                DevPdCtrl.SetControllerConfiguration(ControllerConfigEnum.PDModeSoftRstDisable);

                // negotiate initial contract
                var conReq = new Configure_PDC(1, 0.1, 0.1, 5);


                // The contract is negotiated with the tester Rp value m_testerRpval and the
                // Configure_PDC request built above.
                var res = objHelper.SimulatePDContract(initConfig, m_testerRpval, null, conReq, testInfo.DisplayName);

                // On failure the service is stopped here and false is returned, so the final
                // Stop_Service at the end is skipped.
                if (!res.Status)
                {
                    testInfo.TestResultObject.UpdateTestResult(TestResult.Fail);
                    testInfo.TestResultObject.UpdateTestDesc("PD Contract is not negotiated");

                    objHelper.Stop_Service(testInfo.DisplayName, true, testInfo);
                    return res.Status;
                }
                else
                {
                    // The overall Pass set here can later be replaced by Fail, NotApplicable or
                    // NotTested. Per-step outcomes go into the sub-results instead.
                    testInfo.TestResultObject.UpdateTestResult( TestResult.Pass);

                    // +++  System Assumption +++++
                    ValidateDFP_UFP(objHelper.m_StrmSrv.GetCCLineMsg, testInfo.TestResultObject);
                }

                //--------------- End of Initialization --------------
                DevPdCtrl.SetVDMRevNum(0, true);
                // Both Discover ID requests go into one response-validation group. They share the
                // same header arguments and differ only in payload.
                var tetserMsg = new FwMsgGrp();
                tetserMsg.cfgType = FwMsgCfgType.Group_ResponseValidationCfg;

                // clearning previous messages...
                objHelper.GetMsgCount(1);

                var discoverID_Msg1 = new FwMsgCfg(true, true, SOP_TYPE.SOP, false);
                discoverID_Msg1.UpdateHeader(4175,1,1);
                discoverID_Msg1.UpdatePayload(new List<uint>() { 4278222849 });

                tetserMsg.msgList.Add(discoverID_Msg1);

                var discoverID_Msg2 = new FwMsgCfg(true, true, SOP_TYPE.SOP, false);
                discoverID_Msg2.UpdateHeader(4175,1,1);
                discoverID_Msg2.UpdatePayload(new List<uint>() { 4278222850 });

                tetserMsg.msgList.Add(discoverID_Msg2);


                // The group is registered under NoReplyMessages first, and only then does
                // PDModeSendDataMessages start transmission, so the tester sends the configured
                // messages.
                objHelper.objTester.ConfigGroupMsgs(tetserMsg, FwMsgGroupCategory.NoReplyMessages);
                objHelper.objTester.SetControllerConfiguration(ControllerConfigEnum.PDModeSendDataMessages);

                // The wait is the group's computed transmit and receive time plus a 5000 ms
                // margin, so a 1200 ms group waits 6200 ms. GetUpdatedMsgs then reloads m_msgList
                // from the capture.
                objHelper.WaitFor(tetserMsg.GetTotalTime_TxRx() + 5000);
                GetUpdatedMsgs();

                // An empty capture is treated as a setup problem and marked NotTested, not Fail.
                if (m_msgList.Count == 0)
                {
                    testInfo.TestResultObject.UpdateTestDesc(
                        "Could not capture the CCline messages. Please verify the test setup and re-run");
                    testInfo.TestResultObject.UpdateTestResult(TestResult.NotTested);
                    retStatus = false;
                }
                else
                {
                    // Discover ID

                    var result1 = new PDTestResult(testInfo.TestCaseEnum.DeclaredName() +"_1", 1);
                    // Sub-results carry the test case name with a numeric suffix and index; for
                    // example, result3 is named with _3 and covers the SVID step.
                    var result2 = new PDTestResult(testInfo.TestCaseEnum.DeclaredName() + "_2", 2);
                    var result3 = new PDTestResult(testInfo.TestCaseEnum.DeclaredName() + "_3", 3);
                    var result5 = new PDTestResult(testInfo.TestCaseEnum.DeclaredName() + "_5", 5);
                    var result7 = new PDTestResult(testInfo.TestCaseEnum.DeclaredName() + "_7", 7);



                    // The Discover ID request is matched as an INIT at sequence index 0 on SOP,
                    // and the ACK matcher is paired against it.
                    var inpFirstMgs = new ValidateMsgSeq(VDM_CMD.Discover_ID, VDM_CMD_Type.INIT, true, 
                        
                                                            0,SOP_TYPE.SOP);


                    var outPut = new ValidateMsgSeq(VDM_CMD.Discover_ID, VDM_CMD_Type.ACK);


                    // This first confirms the tester's own request appears in the capture. If it
                    // does not, the final else marks the run NotTested.
                    var respInitMsg = objHelper.objHelper.Get_VDM_Message(m_msgList, inpFirstMgs);

                    if (respInitMsg != null)
                    {
                        // This looks for an ACK answering that request on SOP. Without one, the
                        // verdict comes from the VIF in the else branch below.
                        var SOP_ResMsg = objHelper.objHelper.Get_VDM_Message(m_msgList, outPut, SOP_TYPE.SOP, inpFirstMgs);

                        if (SOP_ResMsg != null)
                        {

                            // The sequence check writes into result1. Response time and the
                            // secondary ACK content check run only when the sequence validates.
                            if (objHelper.objHelper.ValidatePDmsg_VDMmsgSeq(result1, m_msgList, inpFirstMgs, outPut))
                            {
                                // The Discover ID response time is checked against a 15 ms maximum
                                // and recorded in result2.
                                objHelper.objHelper.ValidateResponseTime_VDMmsg(
                                            result2, m_msgList, inpFirstMgs, outPut, maxTime_ms: 15, minTime_ms: -1);


                                // The secondary check starts as Information. Any outcome other
                                // than Pass marks result1 Fail and copies the check's description
                                // into it.
                                var sopMsg1 = new PDSecTest("PROT_MSG_DATA_VDM_ID_ACK", "", TestResult.Information);
                                secondaryCheck.Verify_SecondayMsgCheck(sopMsg1, m_msgList, MsgType.Data, false, SOP_TYPE.SOP, VDM_CMD.Discover_ID, VDM_CMD_Type.ACK);

                                result1.AddSecTest(sopMsg1);

                                if (sopMsg1.GetTestResult() != TestResult.Pass)
                                {
                                    result1.UpdateTestResult(TestResult.Fail);
                                    result1.UpdateTestDesc(sopMsg1.GetTestDesc());
                                }


                            }


                            // addding test for laster phase
                            testInfo.TestResultObject.AddTest(result1);

                            // SVID check ...

                            inpFirstMgs = new ValidateMsgSeq(VDM_CMD.Discover_SVIDs, VDM_CMD_Type.INIT, true,
                                                            0, SOP_TYPE.SOP);


                            // The SVID request and ACK matchers replace the Discover ID ones,
                            // using the same index 0 on SOP.
                            outPut = new ValidateMsgSeq(VDM_CMD.Discover_SVIDs, VDM_CMD_Type.ACK);


                            // Unlike the Discover ID step, this call passes four extra boolean
                            // arguments. The response time check, the secondary check and the
                            // whole Discover Modes phase run only when it succeeds; otherwise only
                            // result3 is added.
                            if (objHelper.objHelper.ValidatePDmsg_VDMmsgSeq(result3, m_msgList, inpFirstMgs, outPut, true, true, true, false))
                            {
                                // Both the SVID sequence verdict and its 15 ms response time check
                                // go into result3.
                                objHelper.objHelper.ValidateResponseTime_VDMmsg(
                                            result3, m_msgList, inpFirstMgs, outPut, maxTime_ms: 15, minTime_ms: -1);



                                var sopMsg1 = new PDSecTest("PROT_MSG_DATA_VDM_SVID_ACK", "", TestResult.Information);
                                secondaryCheck.Verify_SecondayMsgCheck(sopMsg1, m_msgList, MsgType.Data, false, SOP_TYPE.SOP, VDM_CMD.Discover_SVIDs, VDM_CMD_Type.ACK);

                                result3.AddSecTest(sopMsg1);

                                if (sopMsg1.GetTestResult() != TestResult.Pass)
                                {
                                    result3.UpdateTestResult(TestResult.Fail);
                                    result3.UpdateTestDesc(sopMsg1.GetTestDesc());
                                }




                                // SVID value            
                                var modeOutPutMsg = objHelper.objHelper.Get_VDM_Message(m_msgList, outPut, SOP_TYPE.SOP, inpFirstMgs);


                                // The SVID list is parsed from the ACK matched to the SVID
                                // request. Its count sets how many Discover Modes requests are
                                // configured and how many indexes the loop below validates.
                                var listOfSVID = GetSVIDList(modeOutPutMsg);


                                // configure to sending Discover_Modes
                                objHelper.GetMsgCount(1);

                                // Configure_Mode builds the Discover Modes group from the SVID
                                // list on SOP. Its cfgType is then set to response validation like
                                // the first group.
                                tetserMsg = Configure_Mode(listOfSVID, SOP_TYPE.SOP);



                                tetserMsg.cfgType = FwMsgCfgType.Group_ResponseValidationCfg;
                                // As with the first group, the group is configured before
                                // PDModeSendDataMessages starts sending.
                                DevPdCtrl.ConfigGroupMsgs(tetserMsg, FwMsgGroupCategory.NoReplyMessages);
                                objHelper.objTester.SetControllerConfiguration(ControllerConfigEnum.PDModeSendDataMessages);

                                // This phase uses a 3000 ms margin; a group total of 800 ms gives
                                // a 3800 ms wait before m_msgList is reloaded.
                                objHelper.WaitFor(tetserMsg.GetTotalTime_TxRx() + 3000);
                                GetUpdatedMsgs();


                                // validation 

                                bool isVDO = false;

                                // Index i ties the i-th Discover Modes request to its ACK and to
                                // the Enter Mode exchange for the same mode index. With an empty
                                // SVID list the loop does not run, isVDO stays false and result7
                                // is not reported.
                                for (int i = 0; i < listOfSVID.Count; i++)
                                {

                                    inpFirstMgs = new ValidateMsgSeq(VDM_CMD.Discover_Modes, VDM_CMD_Type.INIT, true,
                                                            i, SOP_TYPE.SOP);


                                    // The ACK matcher is the i-th Discover Modes ACK. Its third
                                    // argument is false, unlike the INIT matcher.
                                    outPut = new ValidateMsgSeq(VDM_CMD.Discover_Modes, VDM_CMD_Type.ACK,
                                                             false, i);



                                    // result5 collects the outcome for every SVID index, so a
                                    // failure at any index stays in the single Discover Modes
                                    // result.
                                    if (objHelper.objHelper.ValidatePDmsg_VDMmsgSeq(result5, m_msgList, inpFirstMgs, outPut))
                                    {
                                        var modesResMsg = objHelper.objHelper.Get_VDM_Message(m_msgList, outPut, SOP_TYPE.SOP, inpFirstMgs);

                                        if (modesResMsg != null)
                                        {
                                            objHelper.objHelper.ValidateResponseTime_VDMmsg(
                                                result5, m_msgList, inpFirstMgs, outPut, maxTime_ms: 15, minTime_ms: -1);

                                            // sopMsg1 is reused for a new secondary check of the
                                            // Discover Modes ACK, each index adding its own check
                                            // to result5.
                                            sopMsg1 = new PDSecTest("PROT_MSG_DATA_VDM_MODES_ACK", "", TestResult.Information);
                                            secondaryCheck.Verify_SecondayMsgCheck(sopMsg1, m_msgList, MsgType.Data, false, SOP_TYPE.SOP, VDM_CMD.Discover_Modes, VDM_CMD_Type.ACK);

                                            result5.AddSecTest(sopMsg1);

                                            if (sopMsg1.GetTestResult() != TestResult.Pass)
                                            {
                                                result5.UpdateTestResult(TestResult.Fail);
                                                result5.UpdateTestDesc(sopMsg1.GetTestDesc());
                                            }



                                            // Enter Mode 
                                            // sending Enter_Mode

                                            var enterModeInp = new ValidateMsgSeq(VDM_CMD.Enter_Mode, VDM_CMD_Type.INIT, true,
                                                                                    i, SOP_TYPE.SOP);


                                            // The Enter Mode request and ACK are matched by mode
                                            // index i through srcModeSeqIndex.
                                            var enterModeOp = new ValidateMsgSeq(VDM_CMD.Enter_Mode, VDM_CMD_Type.ACK,
                                                                                                  srcModeSeqIndex:i);

                                            // isVDO becomes true once any index has a matched
                                            // Discover Modes ACK. It alone decides whether result7
                                            // is reported.
                                            isVDO = true;



                                            // Enter Mode may be answered with either ACK or NAK.
                                            // ACK is tried first into a result of its own; if it
                                            // does not match, a NAK sequence is checked in result7.
                                            if (objHelper.objHelper.ValidatePDmsg_VDMmsgSeq(new PDTestResult(), m_msgList, enterModeInp, enterModeOp))
                                            {
                                                // After the ACK matched in a scratch result, the
                                                // response time is recorded in result7. The sequence
                                                // is then validated again into result7 with newly
                                                // built matchers.
                                                objHelper.objHelper.ValidateResponseTime_VDMmsg(
                                                                                result7, m_msgList, enterModeInp, enterModeOp, maxTime_ms: 15, minTime_ms: -1);

                                                enterModeInp = new ValidateMsgSeq(VDM_CMD.Enter_Mode, VDM_CMD_Type.INIT, true,
                                                                                        i, SOP_TYPE.SOP);


                                                enterModeOp = new ValidateMsgSeq(VDM_CMD.Enter_Mode, VDM_CMD_Type.ACK,
                                                                                                      srcModeSeqIndex: i);


                                                objHelper.objHelper.ValidatePDmsg_VDMmsgSeq(result7, m_msgList, enterModeInp, enterModeOp);
                                            }
                                            else
                                            {
                                                // The failed ACK attempt went to its own result, so
                                                // it does not count against a DUT that correctly sent
                                                // NAK, and the earlier SVIDs' results stay in result7.
                                                enterModeInp = new ValidateMsgSeq(VDM_CMD.Enter_Mode, VDM_CMD_Type.INIT, true,
                                                                                    i, SOP_TYPE.SOP);


                                                // The fallback matcher expects a NAK for the same
                                                // mode index.
                                                enterModeOp = new ValidateMsgSeq(VDM_CMD.Enter_Mode, VDM_CMD_Type.NAK,
                                                                                                  srcModeSeqIndex: i);


                                                objHelper.objHelper.ValidatePDmsg_VDMmsgSeq(result7, m_msgList, enterModeInp, enterModeOp);
                                            }
                                        }

                                    }


                                    
                                }

                                // addding test for laster phase
                                testInfo.TestResultObject.AddTest(result3);
                                // result3 and result5 are added after the loop, so they hold the
                                // results of every index.
                                testInfo.TestResultObject.AddTest(result5);

                                if (isVDO)
                                    testInfo.TestResultObject.AddTest(result7);
           
                            }
                            else
                            {
                                // addding test for laster phase
                                testInfo.TestResultObject.AddTest(result3);
                            }

                        }
                        else
                        {
                            // Without a Discover ID ACK, the verdict depends on the VIF. With the
                            // source-master configuration, SOPPPrime_Support is read again; No
                            // gives NotApplicable and any other resolved value gives Fail.
                            if (initConfig == ControllerConfigEnum.PDModeInitialSourceMaster)
                            {

                                Status? resRes = ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS(false).GetStaticPortElement(USB_PD_Module_C2_Enums.SOPPPrime_Support);

                                bool isVal = ModuleHelper.TryGetVIFElementStatus_New(resRes);

                                if (isVal)
                                {
                                    // The nullable is compared with Status.No; a null value
                                    // compares unequal and would take the Fail branch, but isVal
                                    // has already excluded that case.
                                    if (resRes == Status.No)
                                    {
                                        testInfo.TestResultObject.UpdateTestResult(TestResult.NotApplicable);
                                        testInfo.TestResultObject.UpdateTestDesc(
                                            "DUT doesn't responded with Ack for Discover-ID initiator Message.");
                                    }
                                    else
                                    {
                                        testInfo.TestResultObject.UpdateTestResult(TestResult.Fail);
                                         testInfo.TestResultObject.UpdateTestDesc(
                                            "DUT Not responded for Discover-ID Message,but in VIF Responds_To_Discov_SOP_UFP is YES.");
                                    }
                                }

                            }
                            else
                            {
                                // With the sink-master configuration, SOP_Capable is read instead,
                                // using the same No versus other rule.
                                Status? resRes = ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS(false).GetStaticPortElement(USB_PD_Module_C2_Enums.SOP_Capable);

                                bool isVal = ModuleHelper.TryGetVIFElementStatus_New(resRes);

                                if (isVal)
                                {
                                    if (resRes == Status.No)
                                    {
                                        testInfo.TestResultObject.UpdateTestResult(TestResult.NotApplicable);
                                        testInfo.TestResultObject.UpdateTestDesc(
                                            "DUT doesn't responded with Ack for Discover-ID initiator Message.");
                                    }
                                    else
                                    {
                                        testInfo.TestResultObject.UpdateTestResult(TestResult.Fail);
                                        testInfo.TestResultObject.UpdateTestDesc(
                                           "DUT Not responded for Discover-ID Message,but in VIF Responds_To_Discov_SOP_DFP is YES.");
                                    }
                                }
                            }
                        }
                    }
                    else
                    {
                        // The tester's own Discover ID request was not found in the capture, so
                        // the DUT is not judged.
                        testInfo.TestResultObject.UpdateTestResult(TestResult.NotTested);
                        testInfo.TestResultObject.UpdateTestDesc("Tester Could not Initiate Discover-ID Message, verify setup and re-run again.");
                    }
                }


                 
            }
            catch (Exception e)
            {
                // Any exception gives a false return and is logged with full debug information.
                // Execution then continues to Stop_Service below.
                retStatus = false;
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.ErrorFullDebugInfo,
                  "ComplianceTest : ProtocolTest_PT_13_12_7_BMC_PROT_SEQ_VCSWAP() -> ", e);
            }

            // This Stop_Service runs after normal completion and after exceptions, but not after
            // the early returns above.
            objHelper.Stop_Service(testInfo.DisplayName, true, testInfo);
            return retStatus;
        }




        /// <summary>
        /// PT_13_12_9_BMC_PROT_SEQ_PRSWAP
        /// </summary>
        /// <param name="testInfo"></param>
        /// <returns></returns>
        public bool ProtocolTest_PT_13_12_9_BMC_PROT_SEQ_PRSWAP(TestCaseDetails testInfo)
        {

            // As in the discovery test, true only means the run completed; verdicts are carried in
            // the result objects.
            bool retStatus = true;
            try
            {

                // External contract mode, PR swap DISABLE, DR swap POWER_ROLE_SINK and VCONN swap
                // REJECT are all set before either evaluation block.
                DevPdCtrl.SetControllerConfiguration(ControllerConfigEnum.PDModeExternalContract);

                DevPdCtrl.SendPRSwap(PR_SWAP_ENUM.DISABLE, false);
                DevPdCtrl.SendDRSwap(DR_SWAP_ENUM.POWER_ROLE_SINK);
                DevPdCtrl.SendVCONNSwap(VCONN_SWAP_ENUM.REJECT, false);


                // Leftover source profiles are cleared, when the list exists, before any contract
                // is negotiated.
                if (objHelper.Src_PDOs != null)
                    objHelper.Src_PDOs.Clear();
              
                // The field m_viSopCap is checked here rather than reading the VIF. If it is
                // NotTested, the test is not applicable and returns false without Stop_Service.
                if (m_viSopCap == Status.NotTested)
                {
                    testInfo.TestResultObject.UpdateTestResult(TestResult.NotApplicable);
                    testInfo.TestResultObject.UpdateTestDesc("Vendor Info is not imported");
                    return false;
                }



                // Cable_Plug matches both this block and the next one, so a cable plug DUT runs
                // both evaluations and gets two result entries added.
                if (DUTType == USBPDDeviceType.PD_Cable_Plug || DUTType == USBPDDeviceType.PD_Sink
                     || DUTType == USBPDDeviceType.PD_DRP)
                {

                    #region PC_Eval

                    // The tester takes the sink role for this block.
                    var result1 = new PDTestResult("BMC_PROT_SEQ_SWAP_REJ_1", 1);
                    // ETP is Sink
                    var initCfg = ControllerConfigEnum.PDModeInitialSinkMaster;

                   

                    var srcPDOs = new List<PowerProfile>();

                    // A single 5 V profile is built and given to the tester as its sink
                    // capabilities.
                    var src5V = new PowerProfile(

                                               5,//maxVoltage
                                                  0.1,
                                                  true,
                                                  0,
                                                  0
                                                  );
                    srcPDOs.Add(src5V);

                    DevPdCtrl.SetSinkCapabilities(srcPDOs);

                    // isCustomConfigRequired is false only while SimulatePDContract runs and is
                    // set back to true right after it returns.
                    objHelper.isCustomConfigRequired = false;

                    var conReq = new Configure_PDC(1, 0.1, 0.1, 5);


                    var res = objHelper.SimulatePDContract(initCfg, m_testerRpval, null, conReq, testInfo.DisplayName);


                    objHelper.isCustomConfigRequired = true;

                    // A failed contract is recorded in result1 and added, the service is stopped,
                    // and false is returned. For a cable plug, this also skips the source-role
                    // block.
                    if (!res.Status)
                    {
                        result1.UpdateTestResult(TestResult.Fail);
                        result1.UpdateTestDesc("PD Contract is not negotiated");

                        objHelper.Stop_Service(testInfo.DisplayName, true, testInfo);
                        testInfo.TestResultObject.AddTest(result1);

                        return res.Status;
                    }
                    else
                    {
                        // +++  system assumption ++++
                        ProtocolTest_PT_13_12_9_BMC_PROT_SEQ_PRSWAP_PC(result1);
                    }

                    // result1 is added after the evaluation routine has filled it, whatever its
                    // verdict.
                    testInfo.TestResultObject.AddTest(result1);

                    #endregion
                }

                if (DUTType == USBPDDeviceType.PUT || DUTType == USBPDDeviceType.PD_Source_one
                    || DUTType == USBPDDeviceType.PD_Cable_Plug)
                {

                    #region CP_Eval

                    // The tester takes the source role for this block, and its result gets its own
                    // name with index 1.
                    var result1 = new PDTestResult("BMC_PROT_SEQ_SWAP_REJ_3", 1);
                    var initCfg = ControllerConfigEnum.PDModeInitialSourceMaster;

                    // checkcv is passed as the last argument to SimulatePDContract and is false
                    // only for Cable_Plug DUTs.
                    bool checkcv = true;

                    if (DUTType == USBPDDeviceType.PD_Cable_Plug)
                        checkcv = false;

                    var srcPDOs = new List<PowerProfile>();

                    var src5V = new PowerProfile(

                                               5,//maxVoltage
                                                  0.1,
                                                  true,
                                                  0,
                                                  0
                                                  );
                    srcPDOs.Add(src5V);

                    // The same single 5 V profile is advertised as the tester's source
                    // capabilities. It is also copied into Src_PDOs so objHelper holds the list
                    // being advertised.
                    DevPdCtrl.SetSourceCapabilities(srcPDOs, 5, 0.1);

                    objHelper.Src_PDOs.Clear();
                    objHelper.Src_PDOs.AddRange(srcPDOs);

                    objHelper.isCustomConfigRequired = false;

                    var conReq = new Configure_PDC(1, 0.1, 0.1, 5);


                    // Unlike the sink-role call, this passes three more arguments, ending with
                    // checkcv.
                    var res = objHelper.SimulatePDContract(initCfg, m_testerRpval, null, conReq, testInfo.DisplayName, false, null, checkcv);


                    objHelper.isCustomConfigRequired = true;

                    if (!res.Status)
                    {
                        result1.UpdateTestResult(TestResult.Fail);
                        result1.UpdateTestDesc("PD Contract is not negotiated");

                        objHelper.Stop_Service(testInfo.DisplayName, true, testInfo);
                        testInfo.TestResultObject.AddTest(result1);

                        // As in the sink block, a failed contract stops the service, adds result1
                        // and returns false.
                        return res.Status;
                    }
                    else
                    {
                        // +++  system assumption ++++
                        ProtocolTest_PT_13_12_9_BMC_PROT_SEQ_PRSWAP_CP(result1);
                    }

                    // The source-role result is added after
                    // ProtocolTest_PT_13_12_9_BMC_PROT_SEQ_PRSWAP_CP has filled it.
                    testInfo.TestResultObject.AddTest(result1);

                    #endregion

                }

            }
            catch (Exception e)
            {
                retStatus = false;
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.ErrorFullDebugInfo,
                  "ComplianceTest : ProtocolTest_PT_13_12_5_BMC_PROT_SEQ_NOMRK_CP_ACC() -> ", e);
            }

            // This Stop_Service covers normal completion and exceptions; the early returns above
            // either stop the service themselves or never reach a contract.
            objHelper.Stop_Service(testInfo.DisplayName, true, testInfo);

            return retStatus;
        }
    }
}
