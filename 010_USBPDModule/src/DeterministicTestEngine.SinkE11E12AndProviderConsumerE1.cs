/*
 * Runs three USB Power Delivery compliance procedures against a device under test (DUT), plus a
 * dispatcher for the provider-consumer group. E11 checks that a sink follows changes in the source
 * capabilities the tester offers. E12 checks that a sink negotiates with a revision-2 source.
 * PC_E1 checks that VBUS holds after a power role swap. Each procedure first establishes a
 * contract through objTstrComm.SimulatePDContract, with the shared Src_PDOs list filled only for
 * that call. It then searches the captured CC-line message list for the expected exchange and
 * records the verdict in testObj.TestResultObject. Stop_Service runs after the try/catch, so it
 * runs whether the body completes or throws.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AppFrameWork;
using SelvaDex;
using BeltaRex;

namespace USB_PDModule
{
    public partial class DeterministicTestEngine
    {
        #region Compliance test case - New
        /// <summary>
        /// Verifies that the UUT follows changes in the source capabilities offered by the tester
        /// </summary>
        public bool TD_PD_SNK_E11_PDO_Transition(TestCaseHelper.TestCaseDetails testObj)
        {
            bool retVal = false;
            string sTestCase = testObj.DisplayName;
            try
            {
                // The single 5 V / 0.1 A fixed PDO sits in the shared Src_PDOs list only around
                // the SimulatePDContract call below. It is cleared straight after, so later steps
                // and later test cases start with an empty list.
                Src_PDOs.Add(new PowerProfile(5, 0.100, true, PowerSupplyType.FIXED_SUPPLY, 0, ProgrammablePowerSupplyType.NONE, 0));

                int iCCLineMsgCount = iPDCDelay;
                List<LSADC_Channel> eSampchnlLst = new List<LSADC_Channel>();
                // No ADC channels are listed for sampling here, unlike PC_E1, which adds VBUS. If
                // the returned status is false, every DUT check is skipped and the failure details
                // from this call become the test result.
                TestCaseHelper.ReturnStatus objRetSts = objTstrComm.SimulatePDContract(ControllerConfigEnum.NONE, m_RpValue, null, new Configure_PDC(MsgType.DISCOVER_IDENTITY), sTestCase, false, eSampchnlLst, true, iPDCDelay, 10, false, false, true, false, false, true, true);

                Src_PDOs.Clear();

                #region DUT Negotiation Response
                if (objRetSts.Status)
                {
                    // This is the message count captured before any further traffic. It is taken
                    // again before each capabilities change so each Request lookup starts there.
                    int iClMsgInd = objTstrComm.m_StrmSrv.GetCCLineMsg.Count;
                    List<PDMessage> objmsgLst = objTstrComm.m_StrmSrv.GetCCLineMsg;

                    // The boolean marks the sender, as the PR_Swap lookups in PC_E1 show: true for
                    // the tester's Source_Capabilities, false for the DUT's Request. The pair
                    // describes "tester offers, DUT requests".
                    ValidateMsgSeq objLookForMsg_1 = new ValidateMsgSeq(MsgType.Source_Capabilities, true, 0, SOP_TYPE.SOP_PACKET, 0, MsgTypeSec.REQUEST_TYPE_DUT);
                    ValidateMsgSeq objLookForMsg_2 = new ValidateMsgSeq(MsgType.Request, false, 0, SOP_TYPE.SOP_PACKET, 0, MsgTypeSec.REQUEST_TYPE_DUT);

                    // If this first Source_Capabilities-then-Request sequence is not found, no
                    // branch below runs and this method writes no result of its own.
                    if (objHelperclass.ValidatePDmsg_VDMmsgSeq(testObj.TestResultObject, objmsgLst, objLookForMsg_1, objLookForMsg_2, false, false, false, false))
                    {
                        // This first lookup passes 0 rather than iClMsgInd, so it takes the
                        // Request from the initial contract.
                        PDMessage objTstrPdMsg = objHelperclass.Get_PDMessage(objmsgLst, objLookForMsg_2, SOP_TYPE.SOP_PACKET, null, 0);
                        if (objTstrPdMsg != null)
                        {
                            testObj.TestResultObject.MapPacketDetails(objTstrPdMsg, testObj.TestResultObject, null, false);
                            PDOElement objpdElem = null;
                            // OBJECT_POSITION is the 1-based index of the offered PDO that the DUT
                            // requested. With only the 5 V / 0.1 A PDO offered, the expected value
                            // is 1.
                            UsbPDHelper.TryGetPayloadMsgElement(objTstrPdMsg.PdoList, PDOEnum.OBJECT_POSITION, out objpdElem);
                            if (objpdElem.ParamValue == 1)
                            {
                                // Moving the start index to the current end of the list makes the
                                // next GetPDMsgFromList ignore the Request already checked. It can
                                // then only match a Request sent after the capabilities change.
                                iClMsgInd = objmsgLst.Count;
                                // The tester is switched to LPS_5V while the new capability list
                                // is loaded, then back to Contract_5V. The one-second sleep leaves
                                // time for the resulting exchange before the list is searched.
                                objTester.SetControllerConfiguration(ControllerConfigEnum.LPS_5V);
                                List<PowerProfile> SrcPDOs = new List<PowerProfile>();
                                SrcPDOs.Add(new PowerProfile(5, 0.00, true, PowerSupplyType.FIXED_SUPPLY, 0, ProgrammablePowerSupplyType.NONE, 0));
                                SrcPDOs.Add(new PowerProfile(5, 5.00, true, PowerSupplyType.FIXED_SUPPLY, 0, ProgrammablePowerSupplyType.NONE, 0));
                                objTester.SetSourceCapabilities(SrcPDOs);

                                objTester.SetControllerConfiguration(ControllerConfigEnum.Contract_5V);
                                System.Threading.Thread.Sleep(1000);
                                

                                //Verify that UUT consumes the 5v@5A which was offered
                                objTstrComm.VerifyChangeInMsgCount(2, 30, 2);
                                objLookForMsg_1 = new ValidateMsgSeq(MsgType.Source_Capabilities, true, 0, SOP_TYPE.SOP_PACKET, 0, MsgTypeSec.REQUEST_TYPE_DUT);
                                objLookForMsg_2 = new ValidateMsgSeq(MsgType.Request, false, 0, SOP_TYPE.SOP_PACKET, 0, MsgTypeSec.REQUEST_TYPE_DUT);

                                // This sequence check scans the whole list and could still match
                                // the first exchange. The index-bounded GetPDMsgFromList below is
                                // what ties the Request to the new capabilities.
                                if (objHelperclass.ValidatePDmsg_VDMmsgSeq(testObj.TestResultObject, objmsgLst, objLookForMsg_1, objLookForMsg_2, false, false, false, false))
                                {
                                    objTstrPdMsg = objHelperclass.GetPDMsgFromList(objmsgLst, objLookForMsg_2, iClMsgInd, false);
                                    if (objTstrPdMsg != null)
                                    {
                                        testObj.TestResultObject.MapPacketDetails(objTstrPdMsg, testObj.TestResultObject, null, false);
                                        objpdElem = null;
                                        UsbPDHelper.TryGetPayloadMsgElement(objTstrPdMsg.PdoList, PDOEnum.OBJECT_POSITION, out objpdElem);
                                        if (objpdElem.ParamValue == 2)
                                        {
                                            iClMsgInd = objmsgLst.Count;
                                            objTester.SetControllerConfiguration(ControllerConfigEnum.LPS_5V);
                                            SrcPDOs = new List<PowerProfile>();
                                            SrcPDOs.Add(new PowerProfile(5, 0.00, true, PowerSupplyType.FIXED_SUPPLY, 0, ProgrammablePowerSupplyType.NONE, 0));
                                            objTester.SetSourceCapabilities(SrcPDOs);

                                            objTester.SetControllerConfiguration(ControllerConfigEnum.Contract_5V);

                                            System.Threading.Thread.Sleep(1000);

                                            objLookForMsg_1 = new ValidateMsgSeq(MsgType.Source_Capabilities, true, 0, SOP_TYPE.SOP_PACKET, 0, MsgTypeSec.REQUEST_TYPE_DUT);
                                            objLookForMsg_2 = new ValidateMsgSeq(MsgType.Request, false, 0, SOP_TYPE.SOP_PACKET, 0, MsgTypeSec.REQUEST_TYPE_DUT);

                                            // As in the second round, a missing sequence here
                                            // leaves the result untouched. The branches inside
                                            // report a wrong position or a missing Request.
                                            if (objHelperclass.ValidatePDmsg_VDMmsgSeq(testObj.TestResultObject, objmsgLst, objLookForMsg_1, objLookForMsg_2, false, false, false, false))
                                            {
                                                objTstrPdMsg = objHelperclass.GetPDMsgFromList(objmsgLst, objLookForMsg_2, iClMsgInd, false);
                                                if (objTstrPdMsg != null)
                                                {
                                                    testObj.TestResultObject.MapPacketDetails(objTstrPdMsg, testObj.TestResultObject, null, false);
                                                    objpdElem = null;
                                                    UsbPDHelper.TryGetPayloadMsgElement(objTstrPdMsg.PdoList, PDOEnum.OBJECT_POSITION, out objpdElem);
                                                    if (objpdElem.ParamValue == 1)
                                                    {
                                                        testObj.TestResultObject.UpdateTestResult(TestResult.PASS);
                                                    }
                                                    else
                                                    {
                                                        testObj.TestResultObject.UpdateTestResult(TestResult.FAIL);
                                                        testObj.TestResultObject.UpdateTestDesc("DUT failed to Request PDO# [5V@0A]", -1, false);
                                                    }
                                                }
                                                else
                                                {
                                                    testObj.TestResultObject.UpdateTestResult(TestResult.FAIL);
                                                    testObj.TestResultObject.UpdateTestDesc("DUT failed to send Request message", -1, false);
                                                }
                                            }
                                        }
                                        else
                                        {
                                            testObj.TestResultObject.UpdateTestResult(TestResult.FAIL);
                                            testObj.TestResultObject.UpdateTestDesc("DUT failed to Request [5V@5A]", -1, false);
                                        }
                                    }
                                    else
                                    {
                                        testObj.TestResultObject.UpdateTestResult(TestResult.FAIL);
                                        testObj.TestResultObject.UpdateTestDesc("DUT failed to send Request message", -1, false);
                                    }
                                }
                            }
                            else
                            {
                                testObj.TestResultObject.UpdateTestResult(TestResult.FAIL);
                                testObj.TestResultObject.UpdateTestDesc("DUT failed to Request PDO#1 [5V@0.1A]", -1, false);
                            }
                        }
                        else
                        {
                            testObj.TestResultObject.UpdateTestResult(TestResult.FAIL);
                            testObj.TestResultObject.UpdateTestDesc("DUT failed to send Request message", -1, false);
                        }
                    }
                }
                else
                {
                    // The contract-setup failure is reported with the result and error text
                    // supplied by SimulatePDContract.
                    testObj.TestResultObject.UpdateTestResult(objRetSts.PDCtestRes);
                    testObj.TestResultObject.UpdateTestDesc(objRetSts.GetError());
                }
                #endregion
            }
            catch (Exception ex)
            {
                // Exceptions are only logged here. Whatever result was set before the throw stays
                // in TestResultObject.
                retVal = false;
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.ERROR_LOG_ON, "DeterministicTestEngine->TD_PD_SNK_E11_PDO_Transition() " + ex);
            }
            #region Halt the Tasks and Dispose the threads
           
            // Placed after the catch, so the stream service is stopped on both the normal and the
            // exception path.
            objTstrComm.Stop_Service(testObj.DisplayName, true, testObj, false, null);
            #endregion
            return retVal;
        }

        /// <summary>
        /// This test case is to verify that a UUT can correctly negotiate PD contract with a tester using an incoming Source_
        /// Capabilities Message sent by the tester with message revision 2.
        /// </summary>
        public bool TD_PD_SNK_E12_Compatibility_with_PD3_Source(TestCaseHelper.TestCaseDetails testObj)
        {
            bool retVal = false;
            string sTestCase = testObj.DisplayName;
            PDMessage objSendMessage = null;
            PDMessage objReceiveMessage = null;
            ValidateMsgSeq objMsgSeq = null;

            
            try
            {
                // Same temporary single-PDO list as in E11, used only for the initial contract and
                // cleared right after.
                Src_PDOs.Add(new PowerProfile(5, 0.100, true, PowerSupplyType.FIXED_SUPPLY, 0, ProgrammablePowerSupplyType.NONE, 0));

                int iCCLineMsgCount = iPDCDelay;
                // Receives the out count from GetPDMsgResponseFromList. The value is not read
                // afterwards.
                int cntr = 0;

                List<LSADC_Channel> eSampchnlLst = new List<LSADC_Channel>();
                TestCaseHelper.ReturnStatus objRetSts = objTstrComm.SimulatePDContract(ControllerConfigEnum.NONE, m_RpValue, null, new Configure_PDC(MsgType.DISCOVER_IDENTITY), sTestCase, false, eSampchnlLst, true, iPDCDelay, 10, false, false, true, false, false, true, true);

                Src_PDOs.Clear();

                #region DUT Response
                if (objRetSts.Status)
                {
                    // Tester communication is enabled before the new capabilities are sent, and
                    // set again in the cleanup block after the catch.
                    objTester.IsTesterCommEn = true;
                    //Get the current message index to start looking for incoming pd messages
                    int iClMsgInd = objTstrComm.m_StrmSrv.GetCCLineMsg.Count;

                    List<PowerProfile> SrcPDOs = new List<PowerProfile>();
                    SrcPDOs.Add(new PowerProfile(5, 3, true, PowerSupplyType.FIXED_SUPPLY, 0, ProgrammablePowerSupplyType.NONE, 0));
                    SrcPDOs.Add(new PowerProfile(9, 3, true, PowerSupplyType.FIXED_SUPPLY, 0, ProgrammablePowerSupplyType.NONE, 0));
                    // MinVoltage is set after construction, so this variable PDO spans from 5 V up
                    // to the 5.9 V passed to the constructor. The 9 to 11 V entry is built the
                    // same way.
                    PowerProfile objPowerProsfile = new PowerProfile(5.9, 3, true, PowerSupplyType.VARIABLE_SUPPLY, 0, ProgrammablePowerSupplyType.NONE, 0);
                    objPowerProsfile.MinVoltage = 5;
                    SrcPDOs.Add(objPowerProsfile);
                    objPowerProsfile = new PowerProfile(11, 3, true, PowerSupplyType.VARIABLE_SUPPLY, 0, ProgrammablePowerSupplyType.NONE, 0);
                    objPowerProsfile.MinVoltage = 9;
                    SrcPDOs.Add(objPowerProsfile);

                    objTester.SetSourceCapabilities(SrcPDOs);

                    //Set the Tester message revision to Rev2
                    objTester.SetTesterMsgRevNum(2, false);
                    // Cycling LPS_5V, a one-second pause, then Contract_5V, with the capabilities
                    // and message revision already set. The tester then sends the revision-2
                    // Source_Capabilities that the checks below look for.
                    objTester.SetControllerConfiguration(ControllerConfigEnum.LPS_5V);
                    System.Threading.Thread.Sleep(1000);
                    objTester.SetControllerConfiguration(ControllerConfigEnum.Contract_5V);

                    objTstrComm.VerifyChangeInMsgCount(1, 30, 1);
                    List<PDMessage> objmsgLst = objTstrComm.m_StrmSrv.GetCCLineMsg;
                    
                    //Get the SOURCE CAP message from the list
                    objMsgSeq = new ValidateMsgSeq(MsgType.Source_Capabilities, true, 0, SOP_TYPE.SOP_PACKET, 0, MsgTypeSec.REQUEST_TYPE_DUT);
                    // Searches from iClMsgInd for the tester's own Source_Capabilities. If it is
                    // absent, the outcome is UNCERTAIN rather than FAIL, since the tester did not
                    // send its part.
                    objSendMessage = objHelperclass.GetPDMsgFromList(objmsgLst, objMsgSeq, iClMsgInd, false);
                    if (objSendMessage != null)
                    {
                        testObj.TestResultObject.MapPacketDetails(objSendMessage, testObj.TestResultObject, null, false);
                        // The reply search starts at the message right after the
                        // Source_Capabilities, so the first DUT response found is treated as the
                        // answer to it.
                        objReceiveMessage = objHelperclass.GetPDMsgResponseFromList(objmsgLst, objSendMessage.MsgInd + 1, objMsgSeq, out cntr, true, true);
                        if (objReceiveMessage != null)
                        {
                            testObj.TestResultObject.MapPacketDetails(objReceiveMessage, testObj.TestResultObject, null, false);
                            // Any other message type as the reply fails the test, and its declared
                            // name goes into the description.
                            if (objReceiveMessage.msgType == MsgType.Request)
                            {
                                PDOElement objpdElem = null;
                                // In the PD message header, the Specification Revision field value
                                // 1 means Revision 2.0. A DUT answering a revision-2 source must
                                // reply at 2.0; any other value gives a WARNING, not a FAIL.
                                PDOData objHeaderDet = UsbPDHelper.GetHeaderDetails(objReceiveMessage.Header, objReceiveMessage.sopType, objReceiveMessage.msgType);
                                UsbPDHelper.TryGetHeaderMsgElement(objHeaderDet, PDOEnum.MSG_SPEC_REV, out objpdElem);
                                if (objpdElem.ParamValue == 1)
                                {
                                    objpdElem = null;
                                    UsbPDHelper.TryGetPayloadMsgElement(objReceiveMessage.PdoList, PDOEnum.OBJECT_POSITION, out objpdElem);

                                    // Object positions 1 and 2 are the fixed 5 V and 9 V PDOs. For
                                    // example, a request for position 3 (the 5 to 5.9 V variable
                                    // PDO) fails, and the description reports "Obtained = 3".
                                    if (objpdElem.ParamValue == 1 || objpdElem.ParamValue == 2)
                                        testObj.TestResultObject.UpdateTestResult(TestResult.PASS);
                                    else{
                                        testObj.TestResultObject.UpdateTestResult(TestResult.FAIL);
                                        testObj.TestResultObject.UpdateTestDesc("DUT requested with unexpected object position. Expected = 1 or 2, Obtained = " + objpdElem.ParamValue.ToString());
                                    }
                                }
                                else
                                {
                                    testObj.TestResultObject.UpdateTestResult(TestResult.WARNING);
                                    testObj.TestResultObject.UpdateTestDesc("Spec Revision is not equal to 2.0");
                                }
                            }
                            else
                            {
                                testObj.TestResultObject.UpdateTestResult(TestResult.FAIL);
                                testObj.TestResultObject.UpdateTestDesc("DUT sent " + objReceiveMessage.msgType.DeclaredName() + " instead of Request");
                            }
                        }
                        else
                        {
                            testObj.TestResultObject.UpdateTestResult(TestResult.FAIL);
                            testObj.TestResultObject.UpdateTestDesc("DUT doesnt reply for Source Cap message");
                        }
                    }
                    else
                    {
                        // UNCERTAIN marks that the tester side did not produce the expected
                        // Source_Capabilities, so nothing can be said about the DUT.
                        testObj.TestResultObject.UpdateTestResult(TestResult.UNCERTAIN);
                        testObj.TestResultObject.UpdateTestDesc("Tester failed to send Source cap");
                    }
                }
                else
                {
                    testObj.TestResultObject.UpdateTestResult(objRetSts.PDCtestRes);
                    testObj.TestResultObject.UpdateTestDesc(objRetSts.GetError());
                }
                #endregion
            }
            catch (Exception ex)
            {
                retVal = false;
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.ERROR_LOG_ON, "DeterministicTestEngine->TD_PD_SNK_E12_Compatibility_with_PD3_Source() " + ex);
            }
            #region Halt the Tasks and Dispose the threads
            // Runs after the catch on every path. Tester communication is re-enabled and the
            // message revision goes back to m_iPDRevNumber, so the revision 2 set above does not
            // carry into later test cases.
            objTester.IsTesterCommEn = true;
            objTester.SetTesterMsgRevNum(m_iPDRevNumber, false);
            objTstrComm.Stop_Service(testObj.DisplayName, true, testObj, false, null);
            #endregion
            return retVal;
        }
        #endregion

        /// <summary>
        /// TD.PD_PC_E1. tSrcTransition Check. Verify that the DUT waits for VBUS is stabilized before ending the contrac.
        /// 1. Setup the controller to have the tester act as Sink3A
        /// 2. DUT Assumed to be a SOURCE:
        /// 3. Setup controller to be DRP source initatiate a PRSwap
        /// 4. DUT accept PRS swap            
        /// 5. Determine by how long VBus takes to stabilize
        /// 6. Verify that for V(4.5A) example using 4A for more than 26ms. (Checked 26ms after both PS_RDY messages)
        /// </summary>
        public bool TD_PD_PC_E1_tSrcTransition_Check(TestCaseHelper.TestCaseDetails testObj)
        {
            bool bReturn = false;
            int iDataRoleVal = 0;
            PDMessage objTstrPdMsg = null;
            PDMessage objtargetmsg = null;
            bool bMsgValid = false;
            ValidateMsgSeq objPacketDetails = null;
            try
            {
                //Set up tester as Sink
                objTester.SendPRSwap(BeltaRex.PR_SWAP_ENUM.REQUEST_AS_SINK, false, false);
                objTester.SendDRSwap(DR_SWAP_ENUM.SEND_SWAP_REQUEST);
                objTester.SendVCONNSwap(VCONN_SWAP_ENUM.REQUEST_AS_SINK, false, false);

                int iCCLineMsgCount = iPDCDelay;
                List<LSADC_Channel> eSampchnlLst = new List<LSADC_Channel>();
                // VBUS is sampled during the contract because the pass/fail decision reads VBUS
                // values at fixed offsets from message timestamps.
                eSampchnlLst.Add(LSADC_Channel.VBUS_CH);

                TestCaseHelper.ReturnStatus objRetSts = objTstrComm.SimulatePDContract(
                    default(ControllerConfigEnum), m_RpValue, null, new Configure_PDC(MsgType.DISCOVER_IDENTITY), testObj.DisplayName, false, eSampchnlLst, true, iPDCDelay, 10, false, false, true, false, false, true, true);

                if (objRetSts.Status)
                {
                    List<PDMessage> objmsgLst = objTstrComm.m_StrmSrv.GetCCLineMsg;

                    // Stays false when the DUT sent the PR_Swap itself, and becomes true when the
                    // tester had to send it. Validate_PR_Swap_Wait_Response also receives it by
                    // ref and may change it. It selects which message's stop time anchors the VBUS
                    // samples.
                    bool bDUT_Role_Before_PR_Swap = false;

                    #region Verify for PR_SWAP Request
                    objPacketDetails = new ValidateMsgSeq(MsgType.PR_Swap, false, 0, SOP_TYPE.SOP_PACKET, 0, MsgTypeSec.REQUEST_TYPE_DUT);
                    // First looks for a PR_Swap sent by the DUT (sender flag false) from
                    // m_iCurrentMsgListIndex onward. Only if none is found does the tester send
                    // its own.
                    objTstrPdMsg = objHelperclass.GetPDMsgFromList(objmsgLst, objPacketDetails, m_iCurrentMsgListIndex, false);
                    if (objTstrPdMsg == null)
                    {
                        //Send the PR_Swap msg from the tester
                        objTester.SendCommand(new NorveVo.PDCommandParameter(MsgType.PR_Swap, SOP_TYPE.SOP_PACKET, VDM_CMD.INVALID, 0));

                        //Wait for the message to come
                        objTstrComm.VerifyChangeInMsgCount(2, 40, 1);

                        // After the tester's PR_Swap, the same start index is searched again, this
                        // time for a tester-sent PR_Swap (sender flag true).
                        objPacketDetails = new ValidateMsgSeq(MsgType.PR_Swap, true, 0, SOP_TYPE.SOP_PACKET, 0, MsgTypeSec.REQUEST_TYPE_DUT);
                        objTstrPdMsg = objHelperclass.GetPDMsgFromList(objmsgLst, objPacketDetails, m_iCurrentMsgListIndex, false);
                        if (objTstrPdMsg != null)
                        {
                            testObj.TestResultObject.MapPacketDetails(objTstrPdMsg, testObj.TestResultObject, null, false);
                            bDUT_Role_Before_PR_Swap = true;
                        }
                        else
                        {
                            // Execution still continues into the response check below even when
                            // the tester's PR_Swap is not found.
                            testObj.TestResultObject.UpdateTestResult(TestResult.UNCERTAIN);
                            testObj.TestResultObject.UpdateTestDesc("Tester failed to initiate PR_Swap");
                        }
                    }
                    #endregion

                    bool bPR_Swap_WaitStatus = false;
                    // Reports through bPR_Swap_WaitStatus whether a usable swap response was seen.
                    // It returns the message used as the timing reference, and the GoodCRC check
                    // below is made against that message.
                    objtargetmsg = Validate_PR_Swap_Wait_Response(0, testObj, ref bDUT_Role_Before_PR_Swap, ref bPR_Swap_WaitStatus);

                    if (bPR_Swap_WaitStatus)
                    {
                        int iClMsgInd = 0;
                        bool bBadCrc = false;
                        // The GoodCRC that acknowledges the target message is located. Its index
                        // and bad-CRC outputs are not used further.
                        PDMessage objRespMessage = objHelperclass.VerifyGoodCRCresponse(objmsgLst, objtargetmsg.msgType,
                            objtargetmsg.MsgInd, objtargetmsg.IsTesterMsg, out iClMsgInd, out bBadCrc, true);
               
                        if (objRespMessage != null)
                        {
                            testObj.TestResultObject.MapPacketDetails(objRespMessage, testObj.TestResultObject, null, false);
                            //After assuming that the DUT is the fist sender. Shuffuled the operation.
                            //  Verify that for V(4.5A) example using 4A for more than 26ms. (Checked 26ms after both PS_RDY messages
                            double dVBus_26ms = 0;
                            double dVBus_36ms = 0;
                            // When the tester initiated the swap, the samples are timed from the
                            // target message's stop time; otherwise from the GoodCRC response's
                            // stop time. For example, a stop time of 1000 gives VBUS readings at
                            // 1026 and 1036.
                            if (bDUT_Role_Before_PR_Swap)
                            {
                                dVBus_26ms = FWAppObj.FWHost.RTDataManager.GetValueAtTime((int)LSADC_Channel.VBUS_CH, objtargetmsg.dStopTime + 26);
                                dVBus_36ms = FWAppObj.FWHost.RTDataManager.GetValueAtTime((int)LSADC_Channel.VBUS_CH, objtargetmsg.dStopTime + 36);
                            }
                            else
                            {
                                dVBus_26ms = FWAppObj.FWHost.RTDataManager.GetValueAtTime((int)LSADC_Channel.VBUS_CH, objRespMessage.dStopTime + 26);
                                dVBus_36ms = FWAppObj.FWHost.RTDataManager.GetValueAtTime((int)LSADC_Channel.VBUS_CH, objRespMessage.dStopTime + 36);
                            }
                            // Both samples must exceed 4.5 V. For readings of 4.8 V and 4.4 V the
                            // test fails, and the description shows only the 26 ms value, "VBus
                            // range is 4.8v".
                            if (dVBus_26ms > 4.5 && dVBus_36ms > 4.5)
                                testObj.TestResultObject.UpdateTestResult(TestResult.PASS);
                            else {
                                testObj.TestResultObject.UpdateTestResult(TestResult.FAIL);
                                testObj.TestResultObject.UpdateTestDesc("VBus range is " + dVBus_26ms.ToString() + "v");
                            }
                        }
                        else
                        {
                            testObj.TestResultObject.UpdateTestResult(TestResult.FAIL);
                            // A missing GoodCRC after the swap response fails the test, since
                            // there is no timestamp to measure VBUS from.
                            testObj.TestResultObject.UpdateTestDesc("No goodcrc after Accept");
                        }
                    }
                    else
                    {
                        // Without a PR_Swap response the swap never happened, so the VBUS timing
                        // cannot be judged and the result is UNCERTAIN.
                        testObj.TestResultObject.UpdateTestResult(TestResult.UNCERTAIN);
                        testObj.TestResultObject.UpdateTestDesc("No response for PR_Swap");
                    }
                }
                else
                {
                    testObj.TestResultObject.UpdateTestResult(objRetSts.PDCtestRes);
                    testObj.TestResultObject.UpdateTestDesc(objRetSts.GetError());
                }
            }
            catch (Exception ex)
            {
                bReturn = false;
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.ERROR_LOG_ON, "DeterministicTestEngine->TD_PD_PC_E1_tSrcTransition_Check() " + ex);
            }
            objTstrComm.Stop_Service(testObj.DisplayName, true, testObj, false, null);
            return bReturn;
        }

        /// <summary>
        /// This function is to perfom the checks for the selected PDCT and Deterministic providerconsumer tests
        /// </summary>
        public bool ExecuteProvider_ConsumerTests()
        {
            bool bSuccess = false;
            try{
                List<ConfigTestSelection> slctlstObj;
                // Only the emptiness of the returned list is used. The cases themselves are picked
                // by walking ModuleHelper.TestCaseList below.
                Get_Deterministic_Provider_ConsumerTestcasesCount(out slctlstObj);
                if (slctlstObj.Count > 0)
                {
                    // The controller is put into LPR_5V_5A_3A once before the loop, and again
                    // before each case.
                    objTester.SetControllerConfiguration(ControllerConfigEnum.LPR_5V_5A_3A);

                    #region Deterministic Consumer Test Case
                    // Cases run in the order of ModuleHelper.TestCaseList, not in E1 to E7 order.
                    // Each item's enum can equal at most one of the values below, so each selected
                    // case runs once per pass.
                    for (int i = 0;i < ModuleHelper.TestCaseList.Count;i++)
                    {
                        TestCaseHelper.TestCaseDetails objTestcse = ModuleHelper.TestCaseList[i];

                        if (objTestcse.IsSelected)
                        {
                            // Both sides are cast to int, so the match is by numeric enum value.
                            if ((int)objTestcse.TestCaseEnum  == (int)TestCaseHelper.ComplianceTestEnum.TD_PD_PC_E1_tSrcTransition_Check)
                            {
                                // DebugLogging is called with true before and false after each
                                // case, bracketing that case's log output.
                                objTstrComm.DebugLogging(objTestcse.DisplayName, true, DateTime.Now.ToLongTimeString(), objTestcse);
                                // Reapplying LPR_5V_5A_3A and waiting 3000 before every case gives
                                // each one the same controller starting state, whatever the
                                // previous case's Stop_Service left behind.
                                objTester.SetControllerConfiguration(ControllerConfigEnum.LPR_5V_5A_3A);
                                objTstrComm.WaitFor(3000);
                                TD_PD_PC_E1_tSrcTransition_Check(objTestcse);
                                objTstrComm.DebugLogging(objTestcse.DisplayName, false, System.DateTime.Now.ToLongTimeString(), objTestcse);
                            }

                            if ((int)objTestcse.TestCaseEnum  == (int)TestCaseHelper.ComplianceTestEnum.TD_PD_PC_E2_PS_RDY_Sent_Timely)
                            {
                                objTstrComm.DebugLogging(objTestcse.DisplayName, true, DateTime.Now.ToLongTimeString(), objTestcse);
                                objTester.SetControllerConfiguration(ControllerConfigEnum.LPR_5V_5A_3A);
                                objTstrComm.WaitFor(3000);
                                TD_PD_PC_E2_PS_RDY_Sent_Timely(objTestcse);
                                objTstrComm.DebugLogging(objTestcse.DisplayName, false, System.DateTime.Now.ToLongTimeString(), objTestcse);
                            }
                          
                            if ((int)objTestcse.TestCaseEnum  == (int)TestCaseHelper.ComplianceTestEnum.TD_PD_PC_E3_PSSourceOnTimer_Deadline)
                            {
                                objTstrComm.DebugLogging(objTestcse.DisplayName, true, DateTime.Now.ToLongTimeString(), objTestcse);
                                objTester.SetControllerConfiguration(ControllerConfigEnum.LPR_5V_5A_3A);
                                objTstrComm.WaitFor(3000);
                                TD_PD_PC_E3_PSSourceOnTimer_Deadline(objTestcse);
                                objTstrComm.DebugLogging(objTestcse.DisplayName, false, System.DateTime.Now.ToLongTimeString(), objTestcse);
                            }

                            if ((int)objTestcse.TestCaseEnum  == (int)TestCaseHelper.ComplianceTestEnum.TD_PD_PC_E4_PSSourceOnTimer_Timeout)
                            {
                                objTstrComm.DebugLogging(objTestcse.DisplayName, true, DateTime.Now.ToLongTimeString(), objTestcse);
                                objTester.SetControllerConfiguration(ControllerConfigEnum.LPR_5V_5A_3A);
                                objTstrComm.WaitFor(3000);
                                TD_PD_PC_E4_PSSourceOnTimer_Timeout(objTestcse);
                                objTstrComm.DebugLogging(objTestcse.DisplayName, false, System.DateTime.Now.ToLongTimeString(), objTestcse);
                            }

                            if ((int)objTestcse.TestCaseEnum  == (int)TestCaseHelper.ComplianceTestEnum.TD_PD_PC_E5_tSwapSinkReady_Check)
                            {
                                objTstrComm.DebugLogging(objTestcse.DisplayName, true, DateTime.Now.ToLongTimeString(), objTestcse);
                                objTester.SetControllerConfiguration(ControllerConfigEnum.LPR_5V_5A_3A);
                                objTstrComm.WaitFor(3000);
                                TD_PD_PC_E5_tSwapSinkReady_Check(objTestcse);
                                objTstrComm.DebugLogging(objTestcse.DisplayName, false, System.DateTime.Now.ToLongTimeString(), objTestcse);
                            }

                            if ((int)objTestcse.TestCaseEnum  == (int)TestCaseHelper.ComplianceTestEnum.TD_PD_PC_E6_Externally_Powered_Bit_Usage)
                            {
                                objTstrComm.DebugLogging(objTestcse.DisplayName, true, DateTime.Now.ToLongTimeString(), objTestcse);
                                objTester.SetControllerConfiguration(ControllerConfigEnum.LPR_5V_5A_3A);
                                objTstrComm.WaitFor(3000);
                                TD_PD_PC_E6_Externally_Powered_Bit_Usage(objTestcse);
                                objTstrComm.DebugLogging(objTestcse.DisplayName, false, System.DateTime.Now.ToLongTimeString(), objTestcse);
                            }

                            if ((int)objTestcse.TestCaseEnum  == (int)TestCaseHelper.ComplianceTestEnum.TD_PD_PC_E7_PDO_Transition_After_PR_Swap)
                            {
                                objTstrComm.DebugLogging(objTestcse.DisplayName, true, DateTime.Now.ToLongTimeString(), objTestcse);
                                objTester.SetControllerConfiguration(ControllerConfigEnum.LPR_5V_5A_3A);
                                objTstrComm.WaitFor(3000);
                                TD_PD_PC_E7_PDO_Transition_After_PR_Swap(objTestcse);
                                objTstrComm.DebugLogging(objTestcse.DisplayName, false, System.DateTime.Now.ToLongTimeString(), objTestcse);
                            }
                        }
                    }
                    #endregion
                }
            }
            catch(Exception ex){
                // Exceptions from any case that escape its own handler end the whole loop here,
                // and the remaining selected cases are not run.
                bSuccess = false;
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.ERROR_LOG_ON, "DeterministicTestEngine->ExecuteProvider_ConsumerTests() " + ex);
            }
            return bSuccess;
        }
      
        /// <summary>
        /// To get the selected Provider, Consumer Deterministic Test cases
        /// </summary>
        public void Get_Deterministic_Provider_ConsumerTestcasesCount(out List<ConfigTestSelection> bSlctlst)
        {
            // The out list is created before the try, so the caller receives a non-null list even
            // when the scan throws.
            bSlctlst = new List<ConfigTestSelection>();
            try
            {
                List<TestCaseHelper.TestCaseDetails> lst_TestCaselist = ModuleHelper.TestCaseList;
                ConfigTestSelection objSelection = null;
                for (int i = 0; i < lst_TestCaselist.Count; i++)
                {
                    // Only selected items are considered, and each is compared against the seven
                    // provider-consumer enum values E1 to E7.
                    if (lst_TestCaselist[i].IsSelected)
                    {
                        if ((int)lst_TestCaselist[i].TestCaseEnum  == (int)TestCaseHelper.ComplianceTestEnum.TD_PD_PC_E1_tSrcTransition_Check)
                            objSelection = new ConfigTestSelection(TestCaseHelper.ComplianceTestEnum.TD_PD_PC_E1_tSrcTransition_Check, true);
                        if ((int)lst_TestCaselist[i].TestCaseEnum  == (int)TestCaseHelper.ComplianceTestEnum.TD_PD_PC_E2_PS_RDY_Sent_Timely)
                            objSelection = new ConfigTestSelection(TestCaseHelper.ComplianceTestEnum.TD_PD_PC_E2_PS_RDY_Sent_Timely, true);
                        if ((int)lst_TestCaselist[i].TestCaseEnum  == (int)TestCaseHelper.ComplianceTestEnum.TD_PD_PC_E3_PSSourceOnTimer_Deadline)
                            objSelection = new ConfigTestSelection(TestCaseHelper.ComplianceTestEnum.TD_PD_PC_E3_PSSourceOnTimer_Deadline, true);
                        if ((int)lst_TestCaselist[i].TestCaseEnum  == (int)TestCaseHelper.ComplianceTestEnum.TD_PD_PC_E4_PSSourceOnTimer_Timeout)
                            objSelection = new ConfigTestSelection(TestCaseHelper.ComplianceTestEnum.TD_PD_PC_E4_PSSourceOnTimer_Timeout, true);
                        if ((int)lst_TestCaselist[i].TestCaseEnum  == (int)TestCaseHelper.ComplianceTestEnum.TD_PD_PC_E5_tSwapSinkReady_Check)
                            objSelection = new ConfigTestSelection(TestCaseHelper.ComplianceTestEnum.TD_PD_PC_E5_tSwapSinkReady_Check, true);
                        if ((int)lst_TestCaselist[i].TestCaseEnum  == (int)TestCaseHelper.ComplianceTestEnum.TD_PD_PC_E6_Externally_Powered_Bit_Usage)
                            objSelection = new ConfigTestSelection(TestCaseHelper.ComplianceTestEnum.TD_PD_PC_E6_Externally_Powered_Bit_Usage, true);
                        if ((int)lst_TestCaselist[i].TestCaseEnum  == (int)TestCaseHelper.ComplianceTestEnum.TD_PD_PC_E7_PDO_Transition_After_PR_Swap)
                            objSelection = new ConfigTestSelection(TestCaseHelper.ComplianceTestEnum.TD_PD_PC_E7_PDO_Transition_After_PR_Swap, true);
                   
                        // An entry is added only when objSelection has been assigned. Before the
                        // first provider-consumer match it is null and nothing is added.
                        if (objSelection != null)
                            bSlctlst.Add(objSelection);
                    }
                }

            }
            catch (System.Exception ex)
            {
                // Errors are only logged. The caller then gets the entries collected up to the
                // failure.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.ERROR_LOG_ON, "ComplianceFactoryRev3-> Get_Deterministic_Provider_ConsumerTestcasesCount()" + ex);
            }
        }
        public void Validate_TD_PD_PC_E1_tSrcTransition_Check(int iPR_Swap_Resp)
        {
            try
            {
            }
            catch (System.Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.ERROR_LOG_ON, "DeterministicTestEngine->Validate_TD_PD_PC_E1_tSrcTransition_Check() " + ex);
            }
        }

    }
}
