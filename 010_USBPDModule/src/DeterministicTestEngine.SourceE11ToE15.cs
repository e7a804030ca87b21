/*
 * Runs USB PD source compliance checks E11 through E15 against the device under test. Each public
 * TD_ method follows one pattern: it stores a protocol capture index on the result and brings up a
 * contract through SimulatePDContract with a PDC_GatherMegaCap configuration. Only if the returned
 * status succeeds does it drive a tester stimulus and search the captured CC-line messages for the
 * expected reply. Searches start from a message count taken before the stimulus, so earlier
 * contract traffic is skipped. The Config_ helpers set shared tester state (IsTesterCommEn,
 * replacement rules, m_databuffer_PDC), and the Val/Validate helpers turn found messages, timings
 * and header fields into Pass, Fail or Inconclusive on the result object. The returned bool stays
 * false on every path, so the verdict is read from the result object; exceptions are logged and
 * Stop_Service is still called afterwards.
 */
using System;
using System.Collections.Generic;
using AppFrameWork;
using TestCaseHelper;
using BeltaRex;
using PelvoTec;
using SelvaDex;

namespace USB_PDModule
{
    public partial class DeterministicTestEngine
    {
        #region Public Member Functions
        /// <summary>
        /// Compliance Test specification: E11_Accept_Requests_can_be_met
        /// Test Description          : To verify that the USB_PD source sends an Accept message when the Request messages that it receives can be met.
        /// </summary>
        /// <param name="testObj"></param>
        /// <returns>Success / Failure</returns>
        public bool TD_PD_SRC_E11_Accept_Requests_can_be_met(TestCaseHelper.TestCaseDetails testObj)
        {
            // The flag is never set to true below; callers must read the verdict from
            // testObj.TestResultObject.
            bool bRetVal = false;
            // The capture index is attached to the result before any traffic starts, so it is set
            // even when the contract fails or an exception is thrown.
            int Index = ModuleHelper.GetProtCaptureIndexFromResultTable();
            testObj.TestResultObject.ProtCaptureIndex = Index;
            try
            {
                // This test passes LSADC channel 3, while E12, E13 and E15 pass an empty channel
                // list.
                List<LSADC_Channel> lstChnl = new List<LSADC_Channel>() { LSADC_Channel.LSADC_Ch3 };
                int delay = iPDCDelay;
                // The contract uses the PDC_GatherMegaCap configuration and the shared iPDCDelay;
                // the trailing positional flags are the same in every test in this file.
                TestCaseHelper.ReturnStatus status = this.objTstrComm.SimulatePDContract(ControllerConfigEnum.LSADC_Ch3, m_RpValue, null, new Configure_PDC(MsgType.PDC_GatherMegaCap), testObj.DisplayName, false, 
                    lstChnl, true, delay, 10, false, false, true, false, false, true, true);
                if (status.Status)
                {
                    int resCountLookup = 0;
                    #region var_declaration
                    ValidateMsgSeq valSeq = null;
                    PDMessage srcCapMsg = null;
                    #endregion var_declaration

                    // The search starts at index 0, so the first Source_Capabilities on SOP in the
                    // capture supplies the PDOs.
                    valSeq = new ValidateMsgSeq(MsgType.Source_Capabilities, false, 0, SOP_TYPE.SOP, 0, MsgTypeSec.RxPacket);
                    srcCapMsg = this.objHelperclass.GetPDMsgFromList(this.objTstrComm.m_StrmSrv.GetCCLineMsg, valSeq, 0);
                    // The PDO list decides the path: one entry ends the test early, and with more
                    // entries each one gets a request stimulus.
                    List<PsTestSelection> lstPDO = ModuleHelper.GetOnlyPDOs(srcCapMsg, true);
                    // With a single PDO the test passes on the source capabilities alone. It then
                    // waits through WaitFor(2000), stops the service itself and returns, so the
                    // Stop_Service after the catch block is not reached on this path.
                    if (lstPDO.Count==1)
                    {
                        testObj.TestResultObject.MapPacketDetails(srcCapMsg, testObj.TestResultObject);
                        testObj.TestResultObject.UpdateTestResult(TestResult.Pass);
                        objTstrComm.WaitFor(2000);
                        objTstrComm.Stop_Service(testObj.DisplayName, true, testObj);
                        return bRetVal;
                    }
                    else
                    {
                        // The message count before the per-PDO stimuli is handed to
                        // Validate_PDO_Transition together with a start index of 0.
                        resCountLookup = this.objTstrComm.m_StrmSrv.GetCCLineMsg.Count;
                        // All stimuli are configured before any validation runs. For three PDOs
                        // this calls Configure_Accept_E11_E12 with indices 0, 1 and 2, each with
                        // LSADC_FPGA_SUB_SAMPLE where E12 passes 200.
                        for (int i = 0; i < lstPDO.Count; i++)
                        {
                            Configure_Accept_E11_E12(i, LSADC_FPGA_SUB_SAMPLE, lstPDO[i]);
                        }
                        int prevInd = 0;
                        // prevInd stays 0 here; one call receives the whole capture list and the
                        // whole PDO list.
                        Validate_PDO_Transition(testObj.TestResultObject, prevInd, this.objTstrComm.m_StrmSrv.GetCCLineMsg, lstPDO, resCountLookup);
                    }
                }
                else
                {
                    //test result, Msg handshake missing  (500E)
                    testObj.TestResultObject.UpdateTestResult(status.PDCtestRes);
                    // On contract failure the status supplies both the result and the error text,
                    // and no message search is done.
                    testObj.TestResultObject.UpdateTestDesc(status.GetError());
                }
            }
            catch (Exception ex)
            {
                bRetVal = false;
                // Only logging happens here; any result set before the exception is left as it
                // was.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "DeterministicTestEngine->TD_PD_SRC_E11_Accept_Requests_can_be_met() " + ex.ToString(), DebLogIdentifier.DebGeneric);
            }
            // This runs after success, contract failure and exceptions alike; only the single-PDO
            // path stops the service earlier and returns.
            objTstrComm.Stop_Service(testObj.DisplayName, true, testObj);
            return bRetVal;
        }

        /// <summary>
        /// For one PDO, looks for a Request whose first data object carries a current field equal
        /// to twice that PDO's CurrentAmp, and checks that the DUT answers it with Reject. The
        /// search start iPrevMsgInd is not advanced inside the loop, so each pass repeats the same
        /// lookup. The loop ends early only at a Reject or a missing reply, and the verdict after
        /// the loop depends on bRejectFound.
        /// </summary>
        private void Val_SRC_E12(PDTestResult testObj, int iPrevMsgInd, PsTestSelection pdo)
        {
            try
            {
                #region var_declaration
                ValidateMsgSeq valSeq = null;
                PDMessage reqMsg = null;
                PDMessage repMsg = null;
                PDOElement reqObjPos = null;
                PDOElement reqCurAmp = null;
                int resCountLookup = 0;
                #endregion var_declaration

                // The live capture list is read once and used for every lookup in the loop.
                List<PDMessage> lstTesterMsgs = this.objTstrComm.m_StrmSrv.GetCCLineMsg;
                // This stays false unless a Reject answers the doubled-current request; the check
                // after the loop turns that into Fail.
                bool bRejectFound = false;
                for (int i = 0; i < lstTesterMsgs.Count; i++)
                {
                    // Searches for Request messages on SOP starting from iPrevMsgInd, which the
                    // caller sets to the capture count taken just before configuring this PDO.
                    valSeq = new ValidateMsgSeq(MsgType.Request, true, 0, SOP_TYPE.SOP, iPrevMsgInd, MsgTypeSec.RxPacket);
                    reqMsg = this.objHelperclass.GetPDMsgFromList(lstTesterMsgs, valSeq, iPrevMsgInd);
                    if (reqMsg != null)
                    {
                        //Display the result msg
                        testObj.MapPacketDetails(reqMsg, testObj);

                        //Check the request message current amp, if it is 200% I am going to reject the message
                        UsbPDHelper.TryGetPayloadMsgElement(reqMsg.PdoList.GetRange(0, 1), PDOEnum.ObjPos, out reqObjPos);
                        // GetRange(0, 1) limits both reads to the first data object of the
                        // request, so only its object position and current are inspected.
                        UsbPDHelper.TryGetPayloadMsgElement(reqMsg.PdoList.GetRange(0, 1), PDOEnum.CurAmp, out reqCurAmp);
                        // Only an exact match counts: a PDO with CurrentAmp 150 needs a request
                        // DecValue of 300, and 299 or 301 takes the Inconclusive branch.
                        if (pdo.CurrentAmp * 2 == reqCurAmp.DecValue)
                        {
                            // The reply is searched starting right after the request, at
                            // reqMsg.MsgInd + 1.
                            repMsg = this.objHelperclass.GetPDMsgResponseFromList(lstTesterMsgs, reqMsg.MsgInd + 1, valSeq, out resCountLookup);
                            if (repMsg != null)
                            {
                                testObj.MapPacketDetails(repMsg, testObj);
                                // A reply of any other type sets no result here, and the loop goes
                                // on.
                                if (repMsg.msgType == MsgType.Reject)
                                {
                                    bRejectFound = true;
                                    testObj.UpdateTestResult(TestResult.Pass);
                                    break;
                                }
                                   
                            }
                            else
                            {
                                //Failed to get response, even timeout is not seen
                                testObj.UpdateTestResult(TestResult.Fail);
                                // The description is written only when empty, so the first
                                // recorded reason survives later updates.
                                if (testObj.TestDesc == "")
                                    testObj.UpdateTestDesc("DUT failed to respond for request message");
                                // A missing reply ends the loop; with bRejectFound still false,
                                // the check below then reports Fail.
                                break;
                            }
                        }
                        else
                        {
                            // This marks Inconclusive but does not leave the loop.
                            testObj.UpdateTestResult(TestResult.Inconclusive);
                            if (testObj.TestDesc == "")
                                testObj.UpdateTestDesc("Request message failed to send PDO with 200% current");
                        }
                    }
                    else
                    {
                        // A missing Request is Inconclusive, and the loop keeps running with the
                        // same search start.
                        testObj.UpdateTestResult(TestResult.Inconclusive);
                        if (testObj.TestDesc == "")
                            testObj.UpdateTestDesc("Tester failed to send request message");                      
                    }
                }
                //check for reject
                if (!bRejectFound)
                {
                    // Reached whenever no Reject was found, including after the Inconclusive or
                    // missing-reply outcomes above, and reports Fail.
                    testObj.UpdateTestResult(TestResult.Fail);
                    if (testObj.TestDesc == "")
                        testObj.UpdateTestDesc("DUT failed to send Reject message");   
                }
            }
            catch (Exception ex)
            {
                // Only logging happens here; the result keeps whatever the loop set before the
                // exception.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "DeterministicTestEngine -> Val_SRC_E12() " + ex.ToString(), DebLogIdentifier.DebGeneric);
            }
        }

        /// <summary>
        /// if 200% current means(if two times of max current of product) Reject messages. Transition to PDO must not occur,
        /// Compliance Test specification: E12_Reject_Requests_cannot_be_met
        /// Test Description          : To verify that the USB_PD source sends a Reject message when the Request message it receives is valid, 
        ///                             but cannot be met, and does not transition to a new PDO.
        /// </summary>
        /// <param name="testObj"></param>
        /// <returns>Success / Failure</returns>
        public bool TD_PD_SRC_E12_Reject_Requests_cannot_be_met(TestCaseHelper.TestCaseDetails testObj)
        {
            // As in E11, the returned flag never becomes true; the verdict is on TestResultObject.
            bool bRetVal = false;
            int Index = ModuleHelper.GetProtCaptureIndexFromResultTable();
            testObj.TestResultObject.ProtCaptureIndex = Index;
            try
            {
                // An empty channel list is passed here, unlike E11, which passes LSADC channel 3.
                List<LSADC_Channel> lstChnl = new List<LSADC_Channel>();
                int delay = iPDCDelay;
                TestCaseHelper.ReturnStatus status = this.objTstrComm.SimulatePDContract(ControllerConfigEnum.LSADC_Ch3, m_RpValue, null, new Configure_PDC(MsgType.PDC_GatherMegaCap), testObj.DisplayName, false, 
                    lstChnl, true, delay, 10, false, false, true, false, false, true, true);

                if (status.Status)
                {
                    #region var_declaration
                    ValidateMsgSeq valSeq = null;
                    int resCountLookup = 0;
                    #endregion var_declaration

                    // The first Source_Capabilities in the capture supplies the PDOs to test.
                    valSeq = new ValidateMsgSeq(MsgType.Source_Capabilities, false, 0, SOP_TYPE.SOP, 0, MsgTypeSec.RxPacket);
                    PDMessage srcCapMsg = this.objHelperclass.GetPDMsgFromList(this.objTstrComm.m_StrmSrv.GetCCLineMsg, valSeq, 0);
                    List<PsTestSelection> lstPDO = ModuleHelper.GetOnlyPDOs(srcCapMsg, true);
                    // The source capabilities are shown in the result only when at least one PDO
                    // was extracted; with none, the loop below does nothing and no result is set
                    // on the success path.
                    if (lstPDO.Count>0)
                    {
                        testObj.TestResultObject.MapPacketDetails(srcCapMsg, testObj.TestResultObject);
                    }
                    // Each PDO gets its own snapshot, stimulus and validation in turn. All of them
                    // write to the same result object, so later PDOs update the outcome recorded
                    // for earlier ones.
                    for (int i = 0; i < lstPDO.Count; i++)
                    {
                        // The snapshot is taken per PDO, before its stimulus, so Val_SRC_E12 skips
                        // traffic from earlier PDOs.
                        resCountLookup = this.objTstrComm.m_StrmSrv.GetCCLineMsg.Count;

                        // Passes 200 as the second argument where E11 passes
                        // LSADC_FPGA_SUB_SAMPLE; Val_SRC_E12 then expects the request current to
                        // be twice the PDO's CurrentAmp.
                        Configure_Accept_E11_E12(i, 200, lstPDO[i]);

                        // This must follow the configure call, since the validation searches
                        // messages captured from the snapshot onwards.
                        Val_SRC_E12(testObj.TestResultObject, resCountLookup, lstPDO[i]);
                    }
                }
                else
                {
                    //test result, Msg handshake missing  (500E)
                    testObj.TestResultObject.UpdateTestResult(status.PDCtestRes);
                    // Contract failure copies the status result and error text, and no PDO is
                    // tested.
                    testObj.TestResultObject.UpdateTestDesc(status.GetError());
                }
            }
            catch (Exception ex)
            {
                bRetVal = false;
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "DeterministicTestEngine->TD_PD_SRC_E12_Reject_Requests_cannot_be_met() " + ex.ToString(), DebLogIdentifier.DebGeneric);
            }
            // Stop_Service runs on every path of this test.
            objTstrComm.Stop_Service(testObj.DisplayName, true, testObj);
            return bRetVal;
        }

        /// <summary>
        /// Makes the tester request an object position one past the PDO list, runs a contract with
        /// that request, and waits on the message count. Tester communication is enabled at entry
        /// and again at exit, including after an exception, and the method always returns null.
        /// </summary>
        FwMsgGrp Config_TD_SRC_E13()
        {
            this.objTester.IsTesterCommEn = true;
            try
            {
                // With 4 entries in PDOList the request uses position 5; with exactly 7 entries
                // the position stays 0.
                uint tempObjPos = 0;//Tester has to request with a higher object position than the DUT supports (DUT supports at max 7 objects -> 7+1 object position can be sent by tester)
                if (objTstrComm.PDOList.Count != 7)
                    tempObjPos = (uint)(objTstrComm.PDOList.Count+1);
                // This Configure_PDC overload takes the object position instead of a message type.
                Configure_PDC pdcCfg = new Configure_PDC(tempObjPos);
                // The status of this contract call is not checked; the caller judges the outcome
                // from the captured messages.
                objTstrComm.SimulatePDContract(ControllerConfigEnum.LSADC_Ch3, m_RpValue, null, pdcCfg, "");
                // Its return value is not used.
                objTstrComm.VerifyChangeInMsgCount(1, 25);
            }
            catch (Exception ex)
            {
                // The log text names Config_TD_SRC_E14, so failures of this method appear under
                // that name in the debug log.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "DeterministicTestEngine->Config_TD_SRC_E14() " + ex.ToString(), DebLogIdentifier.DebGeneric);
            }
            this.objTester.IsTesterCommEn = true;
            // Callers discard this return value.
            return null;
        }

        /// <summary>
        /// Compliance Test specification: E13_Reject_Request_Invalid_Object_Position
        /// Test Description          : To verify that the USB_PD source sends a Reject message when the Request message it receives has an invalid object
        ///                              position, then USB_PD shall send a Reject message.
        /// </summary>
        /// <param name="testObj"></param>
        /// <returns>Success / Failure</returns>
        public bool TD_PD_SRC_E13_Reject_Request_Invalid_Object_Position(TestCaseHelper.TestCaseDetails testObj)
        {
            bool bRetVal = false;
            int Index = ModuleHelper.GetProtCaptureIndexFromResultTable();
            testObj.TestResultObject.ProtCaptureIndex = Index;
            try
            {
                #region var_declaration
                ValidateMsgSeq valSeq = null;
                PDMessage reqMsg = null;
                PDMessage repMsg = null;
                List<LSADC_Channel> lstChnl = new List<LSADC_Channel>();
                int delay = iPDCDelay;
                int resCountLookup = 0;
                #endregion var_declaration

                TestCaseHelper.ReturnStatus status = this.objTstrComm.SimulatePDContract(ControllerConfigEnum.LSADC_Ch3, m_RpValue, null, new Configure_PDC(MsgType.PDC_GatherMegaCap), testObj.DisplayName, false, 
                    lstChnl, true, delay, 10, false, false, true, false, false, true, true);

                if (status.Status)
                {
                    // The count is taken before the stimulus, and the Request search starts here
                    // so that Requests from the earlier contract are not matched.
                    int prevCount = this.objTstrComm.m_StrmSrv.GetCCLineMsg.Count;
                    // The returned group is always null and is ignored.
                    Config_TD_SRC_E13();

                    List<PDMessage> lstTesterMsgs = this.objTstrComm.m_StrmSrv.GetCCLineMsg; 
                    // The sequence's own index field is 0 here; the search start comes from the
                    // prevCount argument on the next line.
                    valSeq = new ValidateMsgSeq(MsgType.Request, true, 0, SOP_TYPE.SOP, 0, MsgTypeSec.RxPacket);
                    reqMsg = this.objHelperclass.GetPDMsgFromList(lstTesterMsgs, valSeq, prevCount);
                    if (reqMsg != null)
                    {
                        //Display the result msg
                        testObj.TestResultObject.MapPacketDetails(reqMsg, testObj.TestResultObject);
                        // The reply is searched from the message after the request.
                        repMsg = this.objHelperclass.GetPDMsgResponseFromList(lstTesterMsgs, reqMsg.MsgInd + 1, valSeq, out resCountLookup);
                        if (repMsg != null)
                        {
                            testObj.TestResultObject.MapPacketDetails(repMsg, testObj.TestResultObject);
                            // A Reject passes; any other reply type fails, with its declared name
                            // in the description.
                            if (repMsg.msgType == MsgType.Reject)
                                testObj.TestResultObject.UpdateTestResult(TestResult.Pass);
                            else
                            {
                                testObj.TestResultObject.UpdateTestDesc("DUT sent " + repMsg.msgType.DeclaredName() + " instead of reject message");
                                testObj.TestResultObject.UpdateTestResult(TestResult.Fail);
                            }
                        }
                        else
                        {
                            // With no reply only the description is set; the result is not updated
                            // on this path.
                            testObj.TestResultObject.UpdateTestDesc("DUT failed to respond for request " );
                        }
                    }
                    else
                    {
                        // If no Request appears after the snapshot, the stimulus is counted as a
                        // tester failure and the test is Inconclusive.
                        testObj.TestResultObject.UpdateTestDesc("Tester failed to send request");
                        testObj.TestResultObject.UpdateTestResult(TestResult.Inconclusive);
                    }
                }
                else
                {
                    // On contract failure the status result and error text are copied, and no
                    // stimulus is sent.
                    testObj.TestResultObject.UpdateTestResult(status.PDCtestRes);
                    testObj.TestResultObject.UpdateTestDesc(status.GetError());
                }
            }
            catch (Exception ex)
            {
                bRetVal = false;
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "DeterministicTestEngine->TD_PD_SRC_E13_Reject_Request_Invalid_Object_Position() " + ex.ToString(), DebLogIdentifier.DebGeneric);
            }
            // Stop_Service runs on every path of this test.
            objTstrComm.Stop_Service(testObj.DisplayName, true, testObj);
            return bRetVal;
        }

        /// <summary>
        /// Builds a one-message tester group of type Slave_GrpFWMsgTx_responsefor_DUT_ReqMsg whose
        /// header is Verify_Accept, then loads it and switches the controller to PDC_GatherMegaCap.
        /// It then waits for the group's TX/RX time and for a message count change. Tester
        /// communication is disabled while the group is built and enabled just before it is loaded,
        /// so an exception before that point leaves it disabled and returns null.
        /// </summary>
        FwMsgGrp Config_TD_SRC_E15()
        {
            this.objTester.IsTesterCommEn = false;
            FwMsgGrp testerMsgGrp = null;
            try
            {
                testerMsgGrp = new FwMsgGrp();
                testerMsgGrp.cfgType = FwMsgCfgType.Slave_GrpFWMsgTx_responsefor_DUT_ReqMsg;
                FwMsgCfg respMsgCfg = new FwMsgCfg(true, true, SOP_TYPE.SOP, false);
                respMsgCfg.UpdateHeader(MsgType.Verify_Accept, 1, 0);

                testerMsgGrp.msgList.Add(respMsgCfg);
                this.objTester.IsTesterCommEn = true;
                this.objTester.ConfigGroupMsgs(testerMsgGrp);
                objTester.SetControllerConfiguration(ControllerConfigEnum.PDC_GatherMegaCap);
                // Waits for the group's total TX/RX time before the message count check.
                this.objTstrComm.WaitFor(testerMsgGrp.GetTotalTime_TxRx());
                objTstrComm.VerifyChangeInMsgCount(1, 20);
            }
            catch (Exception ex)
            {
                testerMsgGrp = null;
                // The log text names Config_TD_SRC_E14, so failures here appear under that name in
                // the debug log.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "DeterministicTestEngine->Config_TD_SRC_E14() " + ex.ToString(), DebLogIdentifier.DebGeneric);
            }
            // Returns the group, or null after an exception; E15 ignores the return value.
            return testerMsgGrp;
        }

        /// <summary>
        /// Compliance Test specification: E15_Give_Source_Cap
        /// Test Description          : To verify that the USB_PD source sends source capabilities on request and within the specified time
        /// </summary>
        /// <param name="testObj"></param>
        /// <returns>Success / Failure</returns>
        public bool TD_PD_SRC_E15_Give_Source_Cap(TestCaseHelper.TestCaseDetails testObj)
        {
            bool bRetVal = false;
            int Index = ModuleHelper.GetProtCaptureIndexFromResultTable();
            testObj.TestResultObject.ProtCaptureIndex = Index;
            try
            {
                #region var_declaration
                ValidateMsgSeq valSeq = null;
                PDMessage reqMsg = null, repMsg = null;
                List<LSADC_Channel> lstChnl = new List<LSADC_Channel>();
                int delay = iPDCDelay;
                int resCountLookup = 0;
                // cpyMsgs is only an out target of VerifyGoodCRCresponse and is not read
                // afterwards.
                bool cpyMsgs = false;
                #endregion var_declaration

                TestCaseHelper.ReturnStatus status = this.objTstrComm.SimulatePDContract(ControllerConfigEnum.LSADC_Ch3, m_RpValue, null, new Configure_PDC(MsgType.PDC_GatherMegaCap), testObj.DisplayName, false,
                    lstChnl, true, delay, 10, false, false, true, false, false, true, true);
                if (status.Status)
                {
                    // The snapshot is taken before the stimulus, and the search starts here so
                    // only messages after the contract are considered.
                    int prevCount = this.objTstrComm.m_StrmSrv.GetCCLineMsg.Count;
                    Config_TD_SRC_E15();

                    List<PDMessage> lstTesterMsgs = this.objTstrComm.m_StrmSrv.GetCCLineMsg;
                    // The stimulus is searched as Verify_Accept, the header type configured in
                    // Config_TD_SRC_E15.
                    valSeq = new ValidateMsgSeq(MsgType.Verify_Accept, true, 0, SOP_TYPE.SOP, 0, MsgTypeSec.RxPacket);
                    reqMsg = this.objHelperclass.GetPDMsgFromList(lstTesterMsgs, valSeq, prevCount);
                    if (reqMsg != null)
                    {
                        //Display the result msg
                        testObj.TestResultObject.MapPacketDetails(reqMsg, testObj.TestResultObject);
                        // A GoodCRC for the stimulus is required; its stop time is the reference
                        // point for the timing check below.
                        PDMessage goodcrcRes = this.objHelperclass.VerifyGoodCRCresponse(lstTesterMsgs, reqMsg.msgType, reqMsg.MsgInd, reqMsg.IsTesterMsg, out resCountLookup, out cpyMsgs);
                        if (goodcrcRes != null)
                        {
                            testObj.TestResultObject.MapPacketDetails(goodcrcRes, testObj.TestResultObject);

                            // The reply is searched after the stimulus, at reqMsg.MsgInd + 1, not
                            // after the GoodCRC.
                            repMsg = this.objHelperclass.GetPDMsgResponseFromList(lstTesterMsgs, reqMsg.MsgInd + 1, valSeq, out resCountLookup);
                            if (repMsg != null)
                            {
                                testObj.TestResultObject.MapPacketDetails(repMsg, testObj.TestResultObject);
                                if (repMsg.msgType == MsgType.Source_Capabilities)
                                {
                                    double tDelta = 0;
                                    // Times are in seconds. A source capabilities start at 1.030
                                    // after a GoodCRC stop at 1.010 gives 0.020, which passes; a
                                    // gap of 0.030 fails and is reported as 30 ms.
                                    tDelta = repMsg.dStartTime - goodcrcRes.dStopTime;
                                    // The 24 ms limit is inclusive, so exactly 0.024 passes.
                                    if(tDelta <= 0.024)
                                        testObj.TestResultObject.UpdateTestResult(TestResult.Pass);
                                    else
                                    {
                                        testObj.TestResultObject.UpdateTestResult(TestResult.Fail);
                                        // The delta is multiplied by 1000 only for the
                                        // description.
                                        testObj.TestResultObject.UpdateTestDesc("DUT sent source cap at " + (tDelta * 1000).ToString() + "ms");
                                    }
                                }
                                else
                                {
                                    testObj.TestResultObject.UpdateTestResult(TestResult.Fail);
                                    testObj.TestResultObject.UpdateTestDesc("DUT sent " + repMsg.msgType.DeclaredName() + " instead of source cap message");
                                }
                            }
                            else
                            {
                                testObj.TestResultObject.UpdateTestResult(TestResult.Fail);
                                testObj.TestResultObject.UpdateTestDesc("DUT failed to send source cap");
                            }
                        }
                        else
                        {
                            testObj.TestResultObject.UpdateTestResult(TestResult.Fail);
                            testObj.TestResultObject.UpdateTestDesc("DUT failed to send good crc for source cap");
                        }
                    }
                    else
                    {
                        // A missing stimulus counts as Inconclusive, while a missing GoodCRC or
                        // reply from the DUT counts as Fail.
                        testObj.TestResultObject.UpdateTestResult(TestResult.Inconclusive);
                        testObj.TestResultObject.UpdateTestDesc("Tester failed to send source cap" );
                    }
                }
                else
                {
                    testObj.TestResultObject.UpdateTestResult(status.PDCtestRes);
                    testObj.TestResultObject.UpdateTestDesc(status.GetError());
                }
            }
            catch (Exception ex)
            {
                bRetVal = false;
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "DeterministicTestEngine->TD_PD_SRC_E15_Give_Source_Cap() " + ex.ToString(), DebLogIdentifier.DebGeneric);
            }
            // Stop_Service runs on every path of this test.
            objTstrComm.Stop_Service(testObj.DisplayName, true, testObj);
            return bRetVal;
        }

        /// <summary>
        /// Builds a four-entry tester group: a non-PD buffer for UMCP_Ch13, a programmable response
        /// message, a transmit message, and a non-PD buffer for UMCP_Ch14, in that order. It loads
        /// the group, waits, and then resets the message replacement. The method always returns
        /// null.
        /// </summary>
        FwMsgGrp Config_TD_SRC_E14()
        {
            this.objTester.IsTesterCommEn = false;
            try
            {
                // The order of msgList entries is the order in which they are added, which differs
                // from the order in which the FwMsgCfg objects are created.
                FwMsgGrp testerMsgGrp = new FwMsgGrp();
                testerMsgGrp.cfgType = FwMsgCfgType.Slave_GrpFWMsgTx_responsefor_DUT_ReqMsg;
                FwMsgCfg nonPdRespMsg = new FwMsgCfg(false,true, SOP_TYPE.SOP, true);
                // This is the first entry of the group, ahead of nonPdRespMsg even though that
                // object is created on the line above.
                testerMsgGrp.msgList.Add(Get_Non_Pd_MsgCfg_Buffer(ControllerConfigEnum.UMCP_Ch13, 1000));//Switch Tester_PE_SNK to SSTxD mode to trigger softreset

                //Setup the tester to replace the request with get sink cap
                objTester.Config_Replace_Msgs(false, MsgType.Request, MsgType.Get_Sink_Cap, Type_of_Msg.Prog_DataMsg, Type_of_Msg.Prog_CtrlMsg);
                //Set the message type as Programmable message
                nonPdRespMsg.MsgHdrPld.AddRange(objTester.m_databuffer_PDC);
                // The payload copied into nonPdRespMsg just before this comes from
                // m_databuffer_PDC as left by the Config_Replace_Msgs call, so that call must come
                // before the AddRange.
                testerMsgGrp.msgList.Add(nonPdRespMsg);

                // This entry's first two constructor arguments are true, false, the reverse of
                // nonPdRespMsg.
                FwMsgCfg txMsg = new FwMsgCfg(true, false, SOP_TYPE.SOP, true);
                // Config_Count_Replace_Msg(3) runs before m_databuffer_PDC is read again, so txMsg
                // gets the buffer contents this call leaves, not those copied into nonPdRespMsg.
                objTester.Config_Count_Replace_Msg(3);
                txMsg.MsgHdrPld.AddRange(objTester.m_databuffer_PDC);
                testerMsgGrp.msgList.Add(txMsg);

                // This is the last entry, after the transmit message.
                testerMsgGrp.msgList.Add(Get_Non_Pd_MsgCfg_Buffer(ControllerConfigEnum.UMCP_Ch14, 1000));//Set back the pe sstxd mode

                // Tester communication is off while the group is assembled and is turned on just
                // before the group is loaded.
                this.objTester.IsTesterCommEn = true;
                this.objTester.ConfigGroupMsgs(testerMsgGrp);
                objTester.SetControllerConfiguration(ControllerConfigEnum.PDC_GatherMegaCap);
                this.objTstrComm.WaitFor(testerMsgGrp.GetTotalTime_TxRx());
                // The wait for the group's TX/RX time and the message count check both happen
                // before the replacement is reset.
                objTstrComm.VerifyChangeInMsgCount(1, 20);

                // Sets the replacement back to Request for Request with data-message types. It
                // sits inside the try, so an exception earlier in the block skips it.
                objTester.Config_Replace_Msgs(false, MsgType.Request, MsgType.Request, Type_of_Msg.Prog_DataMsg, Type_of_Msg.Prog_DataMsg);
            }
            catch (Exception ex)
            {
                // Only logging happens here; the method returns null as on the normal path.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "DeterministicTestEngine->Config_TD_SRC_E14() " + ex.ToString(), DebLogIdentifier.DebGeneric);
            }
            return null;
        }

        /// <summary>
        /// Validates the soft reset sent by the DUT after get sink cap and the source capabilities that follow it
        /// </summary>
        /// <param name="testObj"></param>
        /// <param name="iPrevInd"></param>
        public void Validate_TD_PD_SRC_E14(PDTestResult testObj, int iPrevInd)
        {
            // Checks, from iPrevInd onward, for Source_Capabilities, then Get_Sink_Cap followed by
            // a Soft_Reset within tSoftReset_Max. It then expects DR_Swap with a GoodCRC, followed
            // by Source_Capabilities with message ID 0 within tSourceCap_After_SoftReset. Several
            // nested checks have no else branch, and when one of them does not hold, the result is
            // left unchanged.
            try
            {
                #region var_declaration
                ValidateMsgSeq valSeq = null;
                PDMessage srcCap = null;
                PDMessage getSnkCap = null;
                PDMessage softReset = null;
                #endregion var_declaration

                List<PDMessage> lstTesterMsgs = this.objTstrComm.m_StrmSrv.GetCCLineMsg;

                int resCountLookup = 0;
                bool cpyMsgs = false;

                // iPrevInd serves as both the sequence index and the search start.
                valSeq = new ValidateMsgSeq(MsgType.Source_Capabilities, false, 0, SOP_TYPE.SOP, iPrevInd, MsgTypeSec.RxPacket);
                srcCap = this.objHelperclass.GetPDMsgFromList(lstTesterMsgs, valSeq, iPrevInd);
                if (srcCap != null)
                {
                    // Both lookups start right after the source capabilities and differ only in
                    // the trailing false argument; the first is expected to be Get_Sink_Cap and
                    // the second Soft_Reset.
                    getSnkCap = this.objHelperclass.GetPDMsgResponseFromList(lstTesterMsgs, srcCap.MsgInd + 1, valSeq, out resCountLookup);
                    softReset = this.objHelperclass.GetPDMsgResponseFromList(lstTesterMsgs, srcCap.MsgInd + 1, valSeq, out resCountLookup, false);
                    if (getSnkCap != null)
                    {
                        if (getSnkCap.msgType == MsgType.Get_Sink_Cap)
                        {
                            if (softReset != null)
                            {
                                if (softReset.msgType == MsgType.Soft_Reset)
                                {
                                    double tDelta = 0;
                                    // Seconds are converted to ms: a soft reset starting 0.012 s
                                    // after the Get_Sink_Cap ends gives 12, which is compared
                                    // inclusively with PDSpecLimits.tSoftReset_Max.
                                    tDelta = softReset.dStartTime - getSnkCap.dStopTime;
                                    tDelta *= 1000;
                                    if (tDelta <= PDSpecLimits.tSoftReset_Max)
                                    {
                                        // The second pass reuses the same variables. From here,
                                        // getSnkCap holds the first response found after the Soft_Reset
                                        // and softReset holds the message found with the final
                                        // flag false. The branches below expect these to be
                                        // DR_Swap and Source_Capabilities.
                                        srcCap = softReset;
                                        getSnkCap = this.objHelperclass.GetPDMsgResponseFromList(lstTesterMsgs, srcCap.MsgInd + 1, valSeq, out resCountLookup);
                                        softReset = this.objHelperclass.GetPDMsgResponseFromList(lstTesterMsgs, srcCap.MsgInd + 1, valSeq, out resCountLookup, false);
                                        if (getSnkCap != null)
                                        {
                                            if (getSnkCap.msgType == MsgType.DR_Swap)
                                            {
                                                // This GoodCRC for the DR_Swap supplies the stop
                                                // time used as the reference for the source
                                                // capabilities timing.
                                                PDMessage goodcrcRes = this.objHelperclass.VerifyGoodCRCresponse(lstTesterMsgs, getSnkCap.msgType, getSnkCap.MsgInd, getSnkCap.IsTesterMsg, out resCountLookup, out cpyMsgs);
                                                if (goodcrcRes != null)
                                                {
                                                    if (softReset != null)
                                                    {
                                                        if (softReset.msgType == MsgType.Source_Capabilities)
                                                        {
                                                            //If DUT sends the source cap with ID 1, handle it
                                                            PDOData sopHdr = UsbPDHelper.GetHeaderDetails(softReset.Header, softReset.sopType, softReset.msgType);
                                                            PDOElement msgIDVal = null;
                                                            // The message ID is read from the decoded header of
                                                            // the source capabilities.
                                                            UsbPDHelper.TryGetHeaderMsgElement(sopHdr, PDOEnum.MsgID, out msgIDVal);
                                                            // Any non-zero message ID fails the test, regardless
                                                            // of timing.
                                                            if (msgIDVal.ParamValue != 0)
                                                            {
                                                                testObj.UpdateTestDesc("DUT sent Source cap with " + msgIDVal.ParamValue.ToString()+ " as message ID");
                                                                testObj.UpdateTestResult(TestResult.Fail);
                                                            }
                                                            else
                                                            {
                                                                // Milliseconds from the end of the DR_Swap GoodCRC
                                                                // to the start of the source capabilities, compared
                                                                // inclusively with
                                                                // PDSpecLimits.tSourceCap_After_SoftReset.
                                                                tDelta = 0;
                                                                tDelta = softReset.dStartTime - goodcrcRes.dStopTime;
                                                                tDelta *= 1000;
                                                                //Validate the test spec limit for E14_Normal_Sequence
                                                                if (tDelta <= PDSpecLimits.tSourceCap_After_SoftReset)
                                                                    testObj.UpdateTestResult(TestResult.Pass);
                                                                else
                                                                {
                                                                    testObj.UpdateTestResult(TestResult.Fail);
                                                                    testObj.UpdateTestDesc("DUT sent Source cap at " + tDelta.ToString() + "ms. Expected within 310ms");
                                                                }
                                                            }
                                                        }
                                                    }
                                                    else
                                                    {
                                                        // Reached only when the DR_Swap and its GoodCRC were
                                                        // found but no second message followed.
                                                        testObj.UpdateTestResult(TestResult.Fail);
                                                        testObj.UpdateTestDesc("DUT failed to send source cap after softreset");
                                                    }
                                                }
                                            }
                                        }
                                        else
                                        {
                                            // Finding nothing after the soft reset counts as a
                                            // tester failure, giving Inconclusive.
                                            testObj.UpdateTestDesc("Tester failed to respond for DUT sSoft Reset");
                                            testObj.UpdateTestResult(TestResult.Inconclusive);
                                        }
                                    }
                                    else
                                    {
                                        // A soft reset later than the limit fails, with the
                                        // measured delay in ms in the description.
                                        testObj.UpdateTestResult(TestResult.Fail);
                                        testObj.UpdateTestDesc("DUT sent softreset at " + tDelta.ToString() + "ms. Exptected Limit is <15 milli seconds");
                                    }
                                }
                            }
                        }
                    }
                    else
                    {
                        // No message after the source capabilities gives Inconclusive.
                        testObj.UpdateTestResult(TestResult.Inconclusive);
                        testObj.UpdateTestDesc("Tester failed to send get Sink cap");
                    }
                }
                else
                {
                    // No source capabilities from iPrevInd onward fails the test.
                    testObj.UpdateTestResult(TestResult.Fail);
                    testObj.UpdateTestDesc("DUT failed to send Source Cap");
                }
            }
            catch (Exception ex)
            {
                // Only logging happens here; the result keeps whatever was set before the
                // exception.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "DeterministicTestEngine->Validate_TD_PD_SRC_E14() " + ex.ToString(), DebLogIdentifier.DebGeneric);
            }
        }
        #endregion Public member functions
    }
}
