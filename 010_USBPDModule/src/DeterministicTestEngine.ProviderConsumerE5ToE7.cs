/*
 * Runs three USB PD provider/consumer checks against a device, each following the same path:
 * configure how the tester handles PR, DR and VCONN swaps, simulate a PD contract through
 * objTstrComm, then search the captured CC-line message list for an expected chain of messages.
 * m_iCurrentMsgListIndex is the shared search cursor: each method resets it to 0 and moves it
 * forward to each packet it finds, and the helper searches read it. Every packet found is copied
 * into testObj.TestResultObject, and missing steps set Fail, Warning or Info with a description.
 * Each method calls objTstrComm.Stop_Service before it returns, whether it finishes normally or
 * through its catch block.
 */
using AppFrameWork;
using SelvaDex;
using BeltaRex;
using NorveVo;
using System;
using System.Collections.Generic;
using TestCaseHelper;

namespace USB_PDModule
{
    public partial class DeterministicTestEngine
    {
        /// <summary>
        /// Checks the swap sequence after a contract: an optional DISCOVER_IDENTITY step, then the
        /// PR swap response, its GoodCRC, the next message and its GoodCRC, PS_RDY, and finally
        /// Source_Capabilities with its GoodCRC. Pass is recorded only when every link is found.
        /// The verdict is carried by TestResultObject; bRetVal is only ever assigned false in this
        /// method.
        /// </summary>
        public bool TD_PD_PC_E5_tSwapSinkReady_Check(TestCaseDetails testObj)
        {
            // Resetting the cursor makes the first searches start from the beginning of the
            // capture for this test.
            m_iCurrentMsgListIndex = 0;
            bool bRetVal = false;
            PDMessage objRespPdMsg = null;
            PDMessage objNxtPdMsgfromDut = null;
            ValidateMsgSeq objValidateMsg = null;
            int iPDOInd = 0;
            bool bVerified = false;

            try
            {
                // Swap handling is set on the tester before SimulatePDContract is called: PR and
                // DR swaps use EXEC_TST_EVENT and no VCONN swap is sent.
                objTester.SendPRSwap(PR_SWAP_ENUM.EXEC_TST_EVENT, false, false);
                objTester.SendDRSwap(DR_SWAP_ENUM.EXEC_TST_EVENT);
                objTester.SendVCONNSwap(VCONN_SWAP_ENUM.DONT_SEND, false, false);

                objTester.Config_PS_RDY(PS_RDY_Type.InitialPowerup, true, true, 50, true, true);//DR Acc with no PSRDY - start this before the 5sec timer expires on port. 
                // PS_RDY is configured twice with the same arguments, once for the InitialPowerup
                // case and once for the SupplyRequired case.
                objTester.Config_PS_RDY(PS_RDY_Type.SupplyRequired, true, true, 50, true, true);
                FwMsgGrp fwMsgGrp = Config_E5_test();
                // Copies the instance delay into a local and passes it to SimulatePDContract; E6
                // does the same, while E7 passes 0 instead.
                int iPDCDelay = this.iPDCDelay;
                List<LSADC_Channel> lstChannelToSample = new List<LSADC_Channel>();
                // The contract is simulated with NORMAL controller config, the instance Rp value,
                // a Legacy_STF_SRC_CAP configuration and an empty ADC channel list; E6 and E7 pass
                // the same trailing flags.
                ReturnStatus objReturnStatus = objTstrComm.SimulatePDContract(ControllerConfigEnum.NORMAL, m_RpValue, null, new Configure_PDC(MsgType.Legacy_STF_SRC_CAP),testObj.DisplayName, false, lstChannelToSample, true, iPDCDelay, 10, false, false, true, false, false, true, true);
               // If the contract fails, its own result and error text go into the result object
               // and the service is stopped here, so no message check runs.
               if (!objReturnStatus.Status)
                {
                    testObj.TestResultObject.UpdateTestResult(objReturnStatus.PDCtestRes);
                    testObj.TestResultObject.UpdateTestDesc(objReturnStatus.GetError());
                    objTstrComm.Stop_Service(testObj.DisplayName, true, testObj);
                    return false;
                }
                // This single list reference is searched again after later tester commands,
                // following the waits on VerifyChangeInMsgCount.
                List<PDMessage> lstPDMsgs = objTstrComm.m_StrmSrv.GetCCLineMsg;
                objValidateMsg = new ValidateMsgSeq(MsgType.VDM, false, 0, SOP_TYPE.SOP, 0, 0xC2);
                objRespPdMsg = objHelperclass.GetPDMsgFromList(lstPDMsgs, objValidateMsg, m_iCurrentMsgListIndex, false);
                // bCheck is fixed at true, so the DISCOVER_IDENTITY step below runs on every pass.
                bool bCheck = true;

                if (bCheck)
                {
                    // The tester sends a DISCOVER_IDENTITY VDM on SOP, and VerifyChangeInMsgCount
                    // waits for the message count to change before the VDM is searched with the
                    // validator flag set to true.
                    objTester.SendCommand(new PDCommandParameter(MsgType.VDM, SOP_TYPE.SOP, VDM_CMD.DISCOVER_IDENTITY, 0));
                    objTstrComm.VerifyChangeInMsgCount(2, 50, 2);
                    objValidateMsg = new ValidateMsgSeq(MsgType.VDM, true, 0, SOP_TYPE.SOP, 0, 0xC2);
                    objRespPdMsg = objHelperclass.GetPDMsgFromList(lstPDMsgs, objValidateMsg, m_iCurrentMsgListIndex, false);
                    // A found VDM sets bVerified to true and moves the cursor to it, and bVerified
                    // is then passed by ref into Validate_PR_Swap_Wait_Response.
                    if (objRespPdMsg != null)
                    {
                        testObj.TestResultObject.MapPacketDetails(objRespPdMsg, testObj.TestResultObject);
                        bVerified = true;
                        m_iCurrentMsgListIndex = objRespPdMsg.MsgInd;
                    }
                }

                int count = 0;
                bool bPrSwapRespAvailable = false;
                // Starts the PR swap wait at index 0. The returned message is the point the rest
                // of the chain continues from, and bPrSwapRespAvailable gates all later steps.
                // When that flag is false this method records no result of its own.
                objNxtPdMsgfromDut = Validate_PR_Swap_Wait_Response(0, testObj, ref bVerified, ref bPrSwapRespAvailable);


                // Each step below runs only if the previous one was found. A missing DUT message
                // is recorded as Fail and a missing tester message as Warning, each with its own
                // description.
                if (bPrSwapRespAvailable)
                {
                    // bVerified is read here, before the VerifyGoodCRCresponse call below
                    // overwrites it through its out parameter, so the validator's flag reflects
                    // the value left by Validate_PR_Swap_Wait_Response.
                    objValidateMsg = new ValidateMsgSeq(MsgType.GoodCRC, !bVerified, 0, SOP_TYPE.SOP, 0, 0xC2);
                    objRespPdMsg = objNxtPdMsgfromDut;
                    // Looks for the GoodCRC that answers the swap response, keyed on that
                    // message's index and its IsTesterMsg flag.
                    PDMessage goodCrc = objHelperclass.VerifyGoodCRCresponse(lstPDMsgs, MsgType.GoodCRC, objRespPdMsg.MsgInd, objRespPdMsg.IsTesterMsg, out iPDOInd, out bVerified, true);

                    if (goodCrc != null)
                    {
                        testObj.TestResultObject.MapPacketDetails(goodCrc, testObj.TestResultObject);
                        // The search starts at the message after the swap response (MsgInd + 1).
                        // When it returns null, the Fail branch below records that PS_Ready did
                        // not follow the Accept.
                        objNxtPdMsgfromDut = objHelperclass.GetPDMsgResponseFromList(lstPDMsgs, objRespPdMsg.MsgInd + 1, objValidateMsg, out iPDOInd, false, true); 
                        if (objNxtPdMsgfromDut != null)
                        {
                            testObj.TestResultObject.MapPacketDetails(objNxtPdMsgfromDut, testObj.TestResultObject);
                            m_iCurrentMsgListIndex = objNxtPdMsgfromDut.MsgInd;

                            // The GoodCRC for this message is matched using the message's own
                            // msgType, not a fixed type.
                            goodCrc = objHelperclass.VerifyGoodCRCresponse(lstPDMsgs, objNxtPdMsgfromDut.msgType, objNxtPdMsgfromDut.MsgInd, objNxtPdMsgfromDut.IsTesterMsg, out iPDOInd, out bVerified, true);

                            if (goodCrc != null)
                            {
                                testObj.TestResultObject.MapPacketDetails(goodCrc, testObj.TestResultObject);
                                // The PS_RDY search starts at the GoodCRC's index rather than at
                                // the cursor; if nothing is found, the result is a Warning.
                                objValidateMsg = new ValidateMsgSeq(MsgType.PS_RDY, true, 0, SOP_TYPE.SOP, 0, 0xC2);
                                objRespPdMsg = objHelperclass.GetPDMsgFromList(lstPDMsgs, objValidateMsg, goodCrc.MsgInd);
                                if (objRespPdMsg != null)
                                {
                                    testObj.TestResultObject.MapPacketDetails(objRespPdMsg, testObj.TestResultObject);
                                    m_iCurrentMsgListIndex = objRespPdMsg.MsgInd;
                                    // Source_Capabilities is searched from the PS_RDY index, using
                                    // the validator's flag and a trailing true argument.
                                    objValidateMsg = new ValidateMsgSeq(MsgType.Source_Capabilities, true, 0, SOP_TYPE.SOP, 0, 0xC2);//Source should send source cap.(PD3.0)
                                    objNxtPdMsgfromDut = objHelperclass.GetPDMsgFromList(lstPDMsgs, objValidateMsg, objRespPdMsg.MsgInd, true);
                                    if (objNxtPdMsgfromDut != null)
                                    {
                                        testObj.TestResultObject.MapPacketDetails(objNxtPdMsgfromDut, testObj.TestResultObject);
                                        // The returned message's type is checked again, and a
                                        // mismatch is recorded as a Fail with a different text
                                        // from the not-found case.
                                        if (objNxtPdMsgfromDut.msgType == MsgType.Source_Capabilities)
                                        {
                                            goodCrc = objHelperclass.VerifyGoodCRCresponse(lstPDMsgs, objNxtPdMsgfromDut.msgType, objNxtPdMsgfromDut.MsgInd, objNxtPdMsgfromDut.IsTesterMsg, out iPDOInd, out bVerified, true);
                                            if (goodCrc != null)
                                            {
                                                testObj.TestResultObject.MapPacketDetails(goodCrc, testObj.TestResultObject);
                                                // In this method, Pass is set only here, once
                                                // Source_Capabilities and its GoodCRC have both been
                                                // found.
                                                testObj.TestResultObject.UpdateTestResult(TestResult.Pass);
                                            }
                                            else
                                            {
                                                testObj.TestResultObject.UpdateTestResult(TestResult.Fail);
                                                testObj.TestResultObject.UpdateTestDesc("DUT failed to send GoodCRC for Source cap");
                                            }
                                        }
                                        else
                                        {
                                            testObj.TestResultObject.UpdateTestResult(TestResult.Fail);
                                            testObj.TestResultObject.UpdateTestDesc("Tester Failed to send SourceCap after PR_swap");
                                        }
                                    }
                                    else
                                    {
                                        testObj.TestResultObject.UpdateTestResult(TestResult.Fail);
                                        testObj.TestResultObject.UpdateTestDesc("No Source cap after PS_Ready");
                                    }
                                }
                                else
                                {
                                    testObj.TestResultObject.UpdateTestResult(TestResult.Warning);
                                    testObj.TestResultObject.UpdateTestDesc("Tester failed to send PS_Ready");
                                }
                            }
                            else
                            {
                                testObj.TestResultObject.UpdateTestDesc("Tester failed to send GoodCRC for PS_Ready");
                                testObj.TestResultObject.UpdateTestResult(TestResult.Warning);
                            }
                        }
                        else
                        {
                            testObj.TestResultObject.UpdateTestResult(TestResult.Fail);
                            testObj.TestResultObject.UpdateTestDesc("DUT failed to send PS_Ready after PR_Swap's accept");
                        }
                    }
                    else
                    {
                        testObj.TestResultObject.UpdateTestResult(TestResult.Warning);
                        testObj.TestResultObject.UpdateTestDesc("Tester failed to send GoodCRC for Accept");
                    }
                }

            }
            catch (Exception ex)
            {
                bRetVal = false;
                // Exceptions are logged with the method name and full exception text, and
                // execution then continues to the Stop_Service call below.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "DeterministicTestEngine->TD_PD_PC_E5_tSwapSinkReady_Check() " + ex.ToString(), DebLogIdentifier.Standard);
            }

            // This Stop_Service call covers both normal completion and the catch path; the early
            // contract-failure return makes its own call.
            objTstrComm.Stop_Service(testObj.DisplayName, true, testObj);
            return bRetVal;
        }        

        /// <summary>
        /// Creates a new FwMsgGrp and returns it. IsTesterCommEn is true when the method returns on
        /// every path, including when an exception is caught.
        /// </summary>
        private FwMsgGrp Config_E6_test()
        {
            FwMsgGrp fwMsgGrp = null;
            try
            {
                fwMsgGrp = new FwMsgGrp();
                objTester.IsTesterCommEn = false;//To disable the good CRC responses.
                objTester.IsTesterCommEn = true;
            }
            catch (Exception ex)
            {
                objTester.IsTesterCommEn = true;
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "ComplianceFactoryRev3-> Config_E6_test()" + ex.ToString(), DebLogIdentifier.Standard);
            }
            objTester.IsTesterCommEn = true;
            return fwMsgGrp;
        }

        /// <summary>
        /// Checks how the externally powered bit is used in the captured messages. It reads the bit
        /// in Source_Capabilities, stopping early with Info if it is 0, then reads the bit in the
        /// DUT's Sink_Capabilities reply to Get_Sink_Cap. Finally, if no VDM has been captured yet,
        /// it triggers one with DISCOVER_IDENTITY. The shared cursor decides where each search
        /// starts, and iPrevInd is not read.
        /// </summary>
        public void Validate_TD_PD_PC_E6_Externally_Powered_Bit_Usage(TestCaseDetails testObj, int iPrevInd)
        {
            try
            {
                List<PDMessage> lstActualMsgs = objTstrComm.m_StrmSrv.GetCCLineMsg;
                PDMessage objRxMsgFrmDut = null;
                PDMessage objCurrentMsg = null;
                ValidateMsgSeq objValidateMsg = null;
                ValidateMsgSeq objValidateMsgChargingCapable = null;
                PDOElement element = null;
                // The Source_Capabilities search starts at the shared cursor with the validator
                // flag set to false. If nothing is found, this block records nothing and the
                // sink-cap step still runs.
                objValidateMsg = new ValidateMsgSeq(MsgType.Source_Capabilities, false, 0, SOP_TYPE.SOP, 0, 0xC2);
                objCurrentMsg = objHelperclass.GetPDMsgFromList(lstActualMsgs, objValidateMsg, m_iCurrentMsgListIndex);
                if (objCurrentMsg != null)
                {
                    testObj.TestResultObject.MapPacketDetails(objCurrentMsg, testObj.TestResultObject);
                    m_iCurrentMsgListIndex = objCurrentMsg.MsgInd;
                    PDOElement payloadMsgElement = null;
                    // The Required_doDeviceExtrnPwrd element is taken from the message's PDO list,
                    // and its ParamValue decides between Info and Pass.
                    UsbPDHelper.TryGetPayloadMsgElement(objCurrentMsg.PdoList, PDOEnum.Required_doDeviceExtrnPwrd, out payloadMsgElement);
                    // A value of 0 ends the check with Info, so the sink-cap and VDM steps are
                    // skipped. The calling method still calls Stop_Service again after this
                    // returns.
                    if (payloadMsgElement.ParamValue == 0)
                    {
                        testObj.TestResultObject.UpdateTestResult(TestResult.Info);
                        testObj.TestResultObject.UpdateTestDesc("DUT sent External powered bit as Not-Supported.");
                        objTstrComm.Stop_Service(testObj.DisplayName, true, testObj);

                        return;
                    }
                    else
                    {
                        // Later steps may call UpdateTestResult again with Warning after this Pass
                        // is set.
                        testObj.TestResultObject.UpdateTestResult(TestResult.Pass);
                    }
                }

                int iSNKPDOInd = 0;
                objValidateMsg = new ValidateMsgSeq(MsgType.Get_Sink_Cap, false, 0, SOP_TYPE.SOP, 0, 0xC2);
                objCurrentMsg = objHelperclass.GetPDMsgFromList(lstActualMsgs, objValidateMsg, m_iCurrentMsgListIndex);
                if (objCurrentMsg != null)
                {
                    testObj.TestResultObject.MapPacketDetails(objCurrentMsg, testObj.TestResultObject);

                    // The cursor moves to the Get_Sink_Cap message, and its response is then
                    // searched from the following index (MsgInd + 1).
                    m_iCurrentMsgListIndex = objCurrentMsg.MsgInd;
                    objRxMsgFrmDut = objHelperclass.GetPDMsgResponseFromList(lstActualMsgs, objCurrentMsg.MsgInd + 1, objValidateMsg, out iSNKPDOInd, true, true);
                    if (objRxMsgFrmDut != null)
                    {
                        testObj.TestResultObject.MapPacketDetails(objRxMsgFrmDut, testObj.TestResultObject);
                        m_iCurrentMsgListIndex = objRxMsgFrmDut.MsgInd;
                        // Only a Sink_Capabilities reply is inspected; any other reply type leaves
                        // the result unchanged.
                        if (objRxMsgFrmDut.msgType == MsgType.Sink_Capabilities)
                        {

                            UsbPDHelper.TryGetPayloadMsgElement(objRxMsgFrmDut.PdoList, PDOEnum.Required_doDeviceExtrnPwrd, out element);
                            // On the sink side the bit is read through DecValue. A value of 1
                            // gives a Warning, and any other value leaves the earlier result in
                            // place.
                            if (element.DecValue == 1)
                            {
                                testObj.TestResultObject.UpdateTestResult(TestResult.Warning);
                                testObj.TestResultObject.UpdateTestDesc("Externally bit in sink capabilities packet is set to 1");
                            }
                        }
                    }
                }

                bool bVerified = false;
                // First looks for any VDM from the cursor with the flag false; if one is already
                // there, nothing further is sent.
                objValidateMsgChargingCapable = new ValidateMsgSeq(MsgType.VDM, bVerified, 0, SOP_TYPE.SOP, 0, 0xC2);
                objCurrentMsg = objHelperclass.GetPDMsgFromList(lstActualMsgs, objValidateMsgChargingCapable, m_iCurrentMsgListIndex);

                if (objCurrentMsg == null)
                {
                    // Moving the cursor to the current capture count means the next search only
                    // sees messages captured after the DISCOVER_IDENTITY command sent below.
                    m_iCurrentMsgListIndex = objTstrComm.m_StrmSrv.GetCCLineMsg.Count;
                    objTester.SendCommand(new PDCommandParameter(MsgType.VDM, SOP_TYPE.SOP, VDM_CMD.DISCOVER_IDENTITY, 0));
                    // A fixed 2000 wait comes before VerifyChangeInMsgCount, and only then is the
                    // VDM searched with the flag true.
                    objTstrComm.WaitFor(2000);
                    objTstrComm.VerifyChangeInMsgCount(2, 15, 2);
                    objValidateMsgChargingCapable = new ValidateMsgSeq(MsgType.VDM, true, 0, SOP_TYPE.SOP, 0, 0xC2);
                    objCurrentMsg = objHelperclass.GetPDMsgFromList(lstActualMsgs, objValidateMsgChargingCapable, m_iCurrentMsgListIndex);
                    if (objCurrentMsg != null)
                    {
                        testObj.TestResultObject.MapPacketDetails(objCurrentMsg, testObj.TestResultObject);
                        m_iCurrentMsgListIndex = objCurrentMsg.MsgInd;
                        bVerified = true;
                        // Once the VDM is found, a second DISCOVER_IDENTITY is sent and a 5000
                        // wait runs before returning, with no further check of the capture.
                        objTester.SendCommand(new PDCommandParameter(MsgType.VDM, SOP_TYPE.SOP, VDM_CMD.DISCOVER_IDENTITY, 0));
                        objTstrComm.WaitFor(5000);
                        return;
                    }
                    else
                    {
                        // If no VDM arrives after the command, a Warning is recorded and the
                        // method falls through to its end.
                        testObj.TestResultObject.UpdateTestResult(TestResult.Warning);
                        testObj.TestResultObject.UpdateTestDesc("Tester failed to send PR_swap");
                    }
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "DeterministicTestEngine->TD_PD_PC_E6_Externally_Powered_Bit_Usage() " + ex.ToString(), DebLogIdentifier.Standard);
            }

            return;
        }

        /// <summary>
        /// Runs the externally powered bit check. The tester is set to always request a PR swap and
        /// is given a single fixed-supply sink profile. A contract is then simulated with
        /// isExterpoweredbit cleared, and the captured messages are handed to
        /// Validate_TD_PD_PC_E6_Externally_Powered_Bit_Usage.
        /// </summary>
        public bool TD_PD_PC_E6_Externally_Powered_Bit_Usage(TestCaseDetails testObj)
        {
            m_iCurrentMsgListIndex = 0;
            bool bRetVal = false;
            try
            {
                objTester.SendPRSwap(PR_SWAP_ENUM.REQUEST_ALWAYS, false, false);
                objTester.SendDRSwap(DR_SWAP_ENUM.EXEC_TST_EVENT);
                objTester.SendVCONNSwap(VCONN_SWAP_ENUM.DONT_SEND, false, false);
                List<PowerProfile> sinkProfiles = new List<PowerProfile>();
                sinkProfiles.Add(new PowerProfile(5, 0.1, false, PowerSupplyType.OperationalPowerRange, 0, ProgrammablePowerSupplyType.FIXED_SUPPLY, 0));
                // Sink capabilities are loaded before the contract is simulated, so they are in
                // place when it runs.
                objTester.SetSinkCapabilities(sinkProfiles);
                FwMsgGrp fwMsgGrp = Config_E6_test();
                int iPDCDelay = this.iPDCDelay;
                List<LSADC_Channel> lstChannelToSample = new List<LSADC_Channel>();
                // isExterpoweredbit is false only while SimulatePDContract runs. It is set back to
                // true straight after the call and again before the final Stop_Service, so it is
                // true on every exit, including the early return and the catch path.
                objTstrComm.isExterpoweredbit = false;
                ReturnStatus objReturnStatus = objTstrComm.SimulatePDContract(ControllerConfigEnum.NORMAL, m_RpValue, null, new Configure_PDC(MsgType.Legacy_STF_SRC_CAP),testObj.DisplayName, false, lstChannelToSample, true, iPDCDelay, 10, false, false, true, false, false, true, true);
                objTstrComm.isExterpoweredbit = true;               //After Simulate PD contract. DPM sends source_cap.
                if (!objReturnStatus.Status)
                {
                    testObj.TestResultObject.UpdateTestResult(objReturnStatus.PDCtestRes);
                    testObj.TestResultObject.UpdateTestDesc(objReturnStatus.GetError());
                    objTstrComm.Stop_Service(testObj.DisplayName, true, testObj);
                    return false;
                }
                // The validator reads m_iCurrentMsgListIndex, which this method reset to 0, so 0
                // passed as iPrevInd has no effect on where it searches.
                Validate_TD_PD_PC_E6_Externally_Powered_Bit_Usage(testObj, 0);
            }
            catch (Exception ex)
            {
                bRetVal = false;
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "DeterministicTestEngine->TD_PD_PC_E6_Externally_Powered_Bit_Usage() " + ex.ToString(), DebLogIdentifier.Standard);
            }
            objTstrComm.isExterpoweredbit = true;
            objTstrComm.Stop_Service(testObj.DisplayName, true, testObj);
            return bRetVal;           
        }
        /// <summary>
        /// Checks the transition after a PR swap with PR and DR swaps both set to REQUEST_ALWAYS
        /// and no contract delay. It follows the PR swap through GoodCRC, the next message and its
        /// GoodCRC, then PS_RDY. After PS_RDY it looks for Get_Sink_Cap and the DUT's
        /// Sink_Capabilities, rebuilds the tester's source capabilities from the sink's
        /// Fixed_Voltage element, and looks for the Request that follows. It then reloads a
        /// single-profile capability and looks for the next Request.
        /// </summary>
        public bool TD_PD_PC_E7_PDO_Transition_After_PR_Swap(TestCaseDetails testObj)
        {
            m_iCurrentMsgListIndex = 0;
            bool bRetVal = false;
            PDMessage objRespPdMsg = null;
            PDMessage objNxtPdMsgfromDut = null;
            ValidateMsgSeq objValidateMsg = null;
            int iPDOInd = 0;
            bool bVerified = false;

            try
            {
                objTester.SendPRSwap(PR_SWAP_ENUM.REQUEST_ALWAYS, false, false);
                objTester.SendDRSwap(DR_SWAP_ENUM.REQUEST_ALWAYS);
                objTester.SendVCONNSwap(VCONN_SWAP_ENUM.DONT_SEND, false, false);

                // A delay of 0 is passed here, where E5 and E6 pass the instance iPDCDelay.
                int iPDCDelay = 0;
                List<LSADC_Channel> lstChannelToSample = new List<LSADC_Channel>();
                ReturnStatus objReturnStatus = objTstrComm.SimulatePDContract(ControllerConfigEnum.NORMAL, m_RpValue, null, new Configure_PDC(MsgType.Legacy_STF_SRC_CAP), testObj.DisplayName, false, lstChannelToSample, true, iPDCDelay, 10, false, false, true, false, false, true, true);
                if (!objReturnStatus.Status)
                {
                    testObj.TestResultObject.UpdateTestResult(objReturnStatus.PDCtestRes);
                    testObj.TestResultObject.UpdateTestDesc(objReturnStatus.GetError());
                    objTstrComm.Stop_Service(testObj.DisplayName, true, testObj);
                    return false;
                }
                List<PDMessage> lstPDMsgs = objTstrComm.m_StrmSrv.GetCCLineMsg;
                bool bCheck = false;
                // bCheck starts false, and the first VDM search uses that flag. If a VDM is
                // already captured, bCheck stays false and is passed into the PR swap wait
                // unchanged.
                ValidateMsgSeq objValidateMsgChargingCapable = new ValidateMsgSeq(MsgType.VDM, bCheck, 0, SOP_TYPE.SOP, 0, 0xC2);
                PDMessage objPDMsgvdm = objHelperclass.GetPDMsgFromList(lstPDMsgs, objValidateMsgChargingCapable, m_iCurrentMsgListIndex);
                // When no VDM is captured, DISCOVER_IDENTITY is sent and a fixed 5000 wait runs
                // before searching again with the flag true. Finding it sets bCheck to true, while
                // a miss records a Warning but does not stop the test.
                if (objPDMsgvdm == null)
                {
                    objTester.SendCommand(new PDCommandParameter(MsgType.VDM, SOP_TYPE.SOP, VDM_CMD.DISCOVER_IDENTITY, 0));
                    objTstrComm.WaitFor(5000);
                    objValidateMsgChargingCapable = new ValidateMsgSeq(MsgType.VDM, true, 0, SOP_TYPE.SOP, 0, 0xC2);
                    objPDMsgvdm = objHelperclass.GetPDMsgFromList(lstPDMsgs, objValidateMsgChargingCapable, m_iCurrentMsgListIndex);
                    if (objPDMsgvdm != null)
                    {
                        testObj.TestResultObject.MapPacketDetails(objPDMsgvdm, testObj.TestResultObject);
                        m_iCurrentMsgListIndex = objPDMsgvdm.MsgInd;
                        bCheck = true;
                    }
                    else
                    {
                        testObj.TestResultObject.UpdateTestResult(TestResult.Warning);
                        testObj.TestResultObject.UpdateTestDesc("Tester failed to send PR_Swap");
                    }
                }

                int count = 0;
                bool bPrSwapRespAvailable = false;
                int iStartIndex = 0;
                // Validate_PR_Swap_Wait_Response may update bCheck through ref. Its return value
                // is the message the chain continues from, and bPrSwapRespAvailable gates every
                // step below.
                objRespPdMsg = Validate_PR_Swap_Wait_Response(0, testObj, ref bCheck, ref bPrSwapRespAvailable);

                if (bPrSwapRespAvailable)
                {
                    // Unlike E5, the flag negated here is not overwritten by
                    // VerifyGoodCRCresponse, which writes to bVerified instead. So the same
                    // !bCheck value is used again in the response search that follows.
                    objValidateMsg = new ValidateMsgSeq(MsgType.GoodCRC, !bCheck, 0, SOP_TYPE.SOP, 0, 0xC2);
                    objNxtPdMsgfromDut = objRespPdMsg;
                    PDMessage goodCrc = objHelperclass.VerifyGoodCRCresponse(lstPDMsgs, MsgType.GoodCRC, objNxtPdMsgfromDut.MsgInd, objNxtPdMsgfromDut.IsTesterMsg, out iPDOInd, out bVerified, true);
                    if (goodCrc != null)
                    {
                        testObj.TestResultObject.MapPacketDetails(goodCrc, testObj.TestResultObject);
                        // The cursor moves to the GoodCRC before the next message is searched from
                        // the swap response's index plus one.
                        m_iCurrentMsgListIndex = goodCrc.MsgInd;
                        objNxtPdMsgfromDut = objHelperclass.GetPDMsgResponseFromList(lstPDMsgs, objNxtPdMsgfromDut.MsgInd + 1, objValidateMsg, out iPDOInd, !bCheck, true);
                        if (objNxtPdMsgfromDut != null)
                        {
                            testObj.TestResultObject.MapPacketDetails(objNxtPdMsgfromDut, testObj.TestResultObject);
                            m_iCurrentMsgListIndex = objNxtPdMsgfromDut.MsgInd;
                            // Here the GoodCRC lookup passes MsgType.PS_RDY as the type, where E5
                            // passes the found message's own msgType.
                            goodCrc = objHelperclass.VerifyGoodCRCresponse(lstPDMsgs, MsgType.PS_RDY, objNxtPdMsgfromDut.MsgInd, objNxtPdMsgfromDut.IsTesterMsg, out iPDOInd, out bVerified, true);
                            if (goodCrc != null)
                            {
                                testObj.TestResultObject.MapPacketDetails(goodCrc, testObj.TestResultObject);
                                m_iCurrentMsgListIndex = goodCrc.MsgInd;
                                objValidateMsg = new ValidateMsgSeq(MsgType.PS_RDY, true, 0, SOP_TYPE.SOP, 0, 0xC2);
                                // The PS_RDY search starts at the cursor, which now sits on the
                                // preceding GoodCRC.
                                objNxtPdMsgfromDut = objHelperclass.GetPDMsgFromList(lstPDMsgs, objValidateMsg, m_iCurrentMsgListIndex);
                                if (objNxtPdMsgfromDut != null)
                                {
                                    testObj.TestResultObject.MapPacketDetails(objNxtPdMsgfromDut, testObj.TestResultObject);
                                    m_iCurrentMsgListIndex = objNxtPdMsgfromDut.MsgInd;
                                    objValidateMsg = new ValidateMsgSeq(MsgType.Get_Sink_Cap, true, 0, SOP_TYPE.SOP, 0, 0xC2);
                                    // The Get_Sink_Cap search does not move the cursor, which
                                    // stays on PS_RDY, so the later Request search also starts
                                    // from PS_RDY.
                                    objRespPdMsg = objHelperclass.GetPDMsgFromList(lstPDMsgs, objValidateMsg, m_iCurrentMsgListIndex);
                                    if (objRespPdMsg != null)
                                    {
                                        testObj.TestResultObject.MapPacketDetails(objRespPdMsg, testObj.TestResultObject);
                                        // The DUT's reply is searched from the message after
                                        // Get_Sink_Cap, with the trailing flags both true.
                                        objNxtPdMsgfromDut = objHelperclass.GetPDMsgResponseFromList(lstPDMsgs, objRespPdMsg.MsgInd + 1, objValidateMsg, out iPDOInd, true, true);
                                        if (objNxtPdMsgfromDut != null)
                                        {
                                            testObj.TestResultObject.MapPacketDetails(objNxtPdMsgfromDut, testObj.TestResultObject);
                                            // The tester's capabilities are only rebuilt when the
                                            // reply is Sink_Capabilities. Any other reply ends the
                                            // chain without recording a result.
                                            if (objNxtPdMsgfromDut.msgType == MsgType.Sink_Capabilities)
                                            {
                                                objTester.SetControllerConfiguration(ControllerConfigEnum.NORMAL_PPS); //change TPC to output PPS.
                                                
                                                PDOElement element = null;
                                                // The sink's Fixed_Voltage element decides whether
                                                // the tester advertises one profile or two.
                                                UsbPDHelper.TryGetPayloadMsgElement(objNxtPdMsgfromDut.PdoList, PDOEnum.Fixed_Voltage, out element);
                                                List<PowerProfile> sinkProfiles = new List<PowerProfile>();
                                                // A ParamValue of 5 gives one profile (5, 5). Any
                                                // other value gives two profiles, (5, 0) followed by
                                                // (ParamValue, 5); for example, ParamValue 9 yields
                                                // profiles (5, 0) and (9, 5).
                                                if (element.ParamValue == 5)
                                                {
                                                    sinkProfiles.Add(new PowerProfile(5, 5, true, PowerSupplyType.OperationalPowerRange, 0, ProgrammablePowerSupplyType.FIXED_SUPPLY, 0));
                                                }
                                                else
                                                {
                                                    sinkProfiles.Add(new PowerProfile(5, 0, true, PowerSupplyType.OperationalPowerRange, 0, ProgrammablePowerSupplyType.FIXED_SUPPLY, 0));
                                                    sinkProfiles.Add(new PowerProfile(element.ParamValue, 5, true, PowerSupplyType.OperationalPowerRange, 0, ProgrammablePowerSupplyType.FIXED_SUPPLY, 0));
                                                }
                                                // The profile list is passed in as source
                                                // capabilities, and it is loaded before
                                                // MODIFY_SOURCE_CAP is issued so the modified
                                                // configuration uses it.
                                                objTester.SetSourceCapabilities(sinkProfiles, 5, 0.1, 5, 2, 5, 3); // for UI
                                                objTester.SetControllerConfiguration(ControllerConfigEnum.MODIFY_SOURCE_CAP);
                                                // The Request is searched with the flag false,
                                                // starting from the cursor, which still points at
                                                // PS_RDY.
                                                objValidateMsg = new ValidateMsgSeq(MsgType.Request, false, 0, SOP_TYPE.SOP, 0, 0xC2);
                                                objRespPdMsg = objHelperclass.GetPDMsgFromList(lstPDMsgs, objValidateMsg, m_iCurrentMsgListIndex);
                                                if (objRespPdMsg != null)
                                                {
                                                    testObj.TestResultObject.MapPacketDetails(objRespPdMsg, testObj.TestResultObject);
                                                    PDOElement payloadMsgElement = null;
                                                    UsbPDHelper.TryGetPayloadMsgElement(objRespPdMsg.PdoList, PDOEnum.RDO_ObjectPosition, out payloadMsgElement);
                                                    uint iResultPower = payloadMsgElement.ParamValue * 10;

                                                    // re-config with 5V fixed only tester. 
                                                    List<PowerProfile> sinkProfilesFinal = new List<PowerProfile>();
                                                    sinkProfilesFinal.Add(new PowerProfile(5, 0, true, PowerSupplyType.OperationalPowerRange, 0, ProgrammablePowerSupplyType.FIXED_SUPPLY, 0));
                                                    // The same three-step order as above is repeated:
                                                    // NORMAL_PPS, then the single (5, 0) profile, then
                                                    // MODIFY_SOURCE_CAP.
                                                    objTester.SetControllerConfiguration(ControllerConfigEnum.NORMAL_PPS);// TPC o/p as PPS
                                                    objTester.SetSourceCapabilities(sinkProfilesFinal, 5, 0.1, 5, 2, 5, 3);// for UI
                                                    objTester.SetControllerConfiguration(ControllerConfigEnum.MODIFY_SOURCE_CAP); //modify DPM in TPC.
                                                    // The index is advanced past the first Request, so
                                                    // this search with the same Request validator finds
                                                    // the Request that follows it.
                                                    m_iCurrentMsgListIndex = objRespPdMsg.MsgInd + 1;
                                                    objRespPdMsg = objHelperclass.GetPDMsgFromList(lstPDMsgs, objValidateMsg, m_iCurrentMsgListIndex);
                                                    if (objRespPdMsg != null)
                                                    {
                                                        // For the second Request, only its packet details
                                                        // and its RDO_ObjectPosition element are read, and
                                                        // no result is set from them.
                                                        testObj.TestResultObject.MapPacketDetails(objRespPdMsg, testObj.TestResultObject);
                                                        payloadMsgElement = null;
                                                        UsbPDHelper.TryGetPayloadMsgElement(objRespPdMsg.PdoList, PDOEnum.RDO_ObjectPosition, out payloadMsgElement);
                                                    }
                                                }
                                            }
                                        }
                                        else
                                        {
                                            // A missing reply to Get_Sink_Cap is recorded as Fail,
                                            // because the DUT is expected to send that message.
                                            testObj.TestResultObject.UpdateTestResult(TestResult.Fail);
                                            testObj.TestResultObject.UpdateTestDesc("DUT failed to respond for Get_sink_Cap");
                                        }
                                    }
                                    else
                                    {
                                        testObj.TestResultObject.UpdateTestResult(TestResult.Warning);
                                        testObj.TestResultObject.UpdateTestDesc("Tester failed to send Get_Sink_Cap");
                                    }
                                }
                                else
                                {
                                    testObj.TestResultObject.UpdateTestDesc("Tester failed to send PS_Ready");
                                    testObj.TestResultObject.UpdateTestResult(TestResult.Warning);
                                }
                            }
                            else
                            {
                                testObj.TestResultObject.UpdateTestDesc("Tester failed to send GoodCRC for PS_Ready");
                                testObj.TestResultObject.UpdateTestResult(TestResult.Warning);
                            }
                        }
                        else
                        {
                            testObj.TestResultObject.UpdateTestResult(TestResult.Fail);
                            testObj.TestResultObject.UpdateTestDesc("DUT failed to send PS_Ready");
                        }
                    }
                    else
                    {
                        testObj.TestResultObject.UpdateTestResult(TestResult.Warning);
                        testObj.TestResultObject.UpdateTestDesc("Tester failed to send Good CRC for Accept");
                    }
                }
                else
                {
                    // Unlike E5, this method records a Warning when the PR swap wait reports no
                    // response.
                    testObj.TestResultObject.UpdateTestDesc("No response for PR_swap");
                    testObj.TestResultObject.UpdateTestResult(TestResult.Warning);
                }
            }
            catch (Exception ex)
            {
                bRetVal = false;
                // Exceptions are logged with the method name, and the service is then stopped
                // below as on the normal path.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "DeterministicTestEngine->TD_PD_PC_E7_PDO_Transition_After_PR_Swap() " + ex.ToString(), DebLogIdentifier.Standard);
            }
            objTstrComm.Stop_Service(testObj.DisplayName, true, testObj);
            return bRetVal;
        }
    }
}
