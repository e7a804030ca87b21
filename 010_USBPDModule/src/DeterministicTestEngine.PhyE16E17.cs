/*
 * Runs two USB PD physical-layer hard-reset tests against a device under test. One uses a valid
 * hard-reset frame and the other uses a hard reset sent with a corrupted start-of-packet code. For
 * each test, a Config method builds raw message groups and sends them through objTester. A
 * Validate method then searches the captured CC-line messages from a start index for the expected
 * packets. A TD_ entry method first sets up a PD contract, or cable mode for a cable, and records
 * the capture count as that start index. It then runs Config and Validate in that order and files
 * the results. While IsTesterCommEn is false, each SendCommand, SendHardReset or Configure_SOP
 * call is followed by copying objTester.m_databuffer_PDC into a raw message body. The flag is set
 * back to true before every group is handed to the tester.
 */
#region "importsNMspaces"
using System;
using System.Collections.Generic;
using System.Linq;
using AppFrameWork;
using DPAuxDecoder;
using SelvaDex;
using BeltaRex;
using NorveVo;
using System.Windows.Forms;
using TestCaseHelper;
#endregion

namespace USB_PDModule
{
    public partial class DeterministicTestEngine
    {
        #region "Member_FNs"
        /// <summary>
		/// Prepares Fw message Grp to configure PHY to Event 16
		/// </summary>
        public FwMsgGrp Config_PHY_TestE16()
        {
            // Kept false while frame bytes are gathered from m_databuffer_PDC. It is set true
            // before each transmit, in the exception handler and again just before returning.
            objTester.IsTesterCommEn = false;
            FwMsgGrp lvFwMsgBkb = null;
            // Seven 32-bit words form the BIST payload, so UpdateHeader receives a data-object
            // count of 7.
            List<uint> lvDataBlock1 = new List<uint>() { 0x80000000, 0x02, 0x03, 0x04, 0x05, 0x06, 0x07 };
            try
            {
                lvFwMsgBkb = new FwMsgGrp();
                lvFwMsgBkb.cfgType = FwMsgCfgType.TX_RAW_BLOCKING;

                SOP_TYPE msgType = SOP_TYPE.SOP;

                // A cable is addressed with SOP_PRIME for the BIST messages and the trailing cable
                // message; every other device type uses SOP.
                if(UUTtype == USBPDDeviceType.USBPD_CABLE)
                {
                    msgType = SOP_TYPE.SOP_PRIME;
                }

                FwMsgCfg lvFwMsg = new FwMsgCfg(false, true, msgType, false);
                lvFwMsg.UpdateHeader(MsgType.BIST, m_iSpecRev, lvDataBlock1.Count);
                lvFwMsg.UpdatePayload(lvDataBlock1);
                // The same BIST message object is added twice, which puts two BIST entries in the
                // group. The validator's two-pass loop looks for two BIST messages, each with its
                // GoodCRC.
                lvFwMsgBkb.msgList.Add(lvFwMsg);

                lvFwMsgBkb.msgList.Add(lvFwMsg);

                // The third entry is a hard-reset frame. SendCommand encodes HARD_RESET into
                // m_databuffer_PDC, and those bytes become the raw body of this message.
                lvFwMsg = new FwMsgCfg(true, true, msgType, true);
                objTester.SendCommand(new PDCommandParameter(MsgType.HARD_RESET, SOP_TYPE.SOP, VDM_CMD.INVALID_CMD, 0));
                lvFwMsg.MsgHdrPld.AddRange(objTester.m_databuffer_PDC);
                lvFwMsgBkb.msgList.Add(lvFwMsg);

                // Only for a cable, a message with TxTimer 1500 and a fixed header and payload is
                // appended. The cable branch of the validator afterwards looks for a Discover
                // Identity request and its response.
                if (UUTtype == USBPDDeviceType.USBPD_CABLE)
                {
                    FwMsgCfg lvFwMsgSoft = new FwMsgCfg(true, true, msgType, false);
                    lvFwMsgSoft.TxTimer = 1500;
                    lvFwMsgSoft.UpdateHeader(0x104F, 0x01, 0x01);
                    lvFwMsgSoft.UpdatePayload(new List<uint> { 0xFF008001 });
                    lvFwMsgBkb.msgList.Add(lvFwMsgSoft);
                }
                objTester.IsTesterCommEn = true;
                // The group must be loaded before the controller is switched to TX_MSG_GROUP. The
                // wait uses the group's own total transmit/receive time before the message count
                // is checked.
                objTester.ConfigGroupMsgs(lvFwMsgBkb);
                objTester.SetControllerConfiguration(ControllerConfigEnum.TX_MSG_GROUP);
                objTstrComm.WaitFor(lvFwMsgBkb.GetTotalTime_TxRx());
                objTstrComm.VerifyChangeInMsgCount(2, 30, 1);

                objTester.IsTesterCommEn = false;
                // Clearing the list lets the same group object carry the corrupted-SOP passes that
                // follow.
                lvFwMsgBkb.msgList.Clear();
                // The 20 single-bit-flip passes run only for devices that are not cables.
                if (UUTtype != USBPDDeviceType.USBPD_CABLE)
                {
                    // This is the base value for Configure_SOP(false, value), and each pass XORs
                    // one bit into it. Pass 0 gives 826599 ^ 1 = 826598 and pass 1 gives 826599 ^
                    // 2 = 826597.
                    long lvTestBitFlip = 826599;
                    FwMsgCfg lvFWmsgSrcCp = null;
                    int lvloopcounter = 0;
                    for (int i = 0; i < 20; i++)
                    {
                        // lvloopcounter is incremented on each pass, so each of the 20 passes flips
                        // a different bit. The value shifted by 1 is an int, which limits the
                        // shift to below 31.
                        long lvtempLong = lvTestBitFlip ^ (1 << lvloopcounter);
                        lvloopcounter++;

                        // Each pass builds three SOP_DBG1 raw frames in this order: the SOP set
                        // with the flipped value, a hard reset, and the buffer produced by
                        // Configure_SOP(true, 0).
                        lvFWmsgSrcCp = new FwMsgCfg(false, false, SOP_TYPE.SOP_DBG1, true);

                        objTester.Configure_SOP(false, lvtempLong);
                        lvFWmsgSrcCp.MsgHdrPld.AddRange(objTester.m_databuffer_PDC);
                        lvFwMsgBkb.msgList.Add(lvFWmsgSrcCp);

                        lvFWmsgSrcCp = new FwMsgCfg(false, false, SOP_TYPE.SOP_DBG1, true);
                        objTester.SendCommand(new PDCommandParameter(MsgType.HARD_RESET, SOP_TYPE.SOP, VDM_CMD.INVALID_CMD, 0));
                        lvFWmsgSrcCp.MsgHdrPld.AddRange(objTester.m_databuffer_PDC);
                        lvFwMsgBkb.msgList.Add(lvFWmsgSrcCp);

                        lvFWmsgSrcCp = new FwMsgCfg(false, false, SOP_TYPE.SOP_DBG1, true);
                        objTester.Configure_SOP(true, 0);
                        lvFWmsgSrcCp.MsgHdrPld.AddRange(objTester.m_databuffer_PDC);
                        lvFwMsgBkb.msgList.Add(lvFWmsgSrcCp);

                        // Each pass is sent as its own group and waited on. It is checked with
                        // VerifyChangeInMsgCount(2, 30, 0) and then cleared, so the next pass
                        // starts from an empty list.
                        objTester.IsTesterCommEn = true;
                        objTester.ConfigGroupMsgs(lvFwMsgBkb);
                        objTester.SetControllerConfiguration(ControllerConfigEnum.TX_MSG_GROUP);
                        objTstrComm.WaitFor(lvFwMsgBkb.GetTotalTime_TxRx());
                        objTstrComm.VerifyChangeInMsgCount(2, 30, 0);

                        objTester.IsTesterCommEn = false;
                        lvFwMsgBkb.msgList.Clear();
                    }
                }
            }
            catch (Exception e)
            {
                // On any exception the group is discarded and null is returned after logging. The
                // callers in this file do not read the returned group.
                objTester.IsTesterCommEn = true;
                lvFwMsgBkb = null;
                FWAppObj.FWHost.WriteToDebugLogger(AppFrameWork.DebugModeType.ERROR_FW, "DeterministicTestEngine->Config_PHY_TestE10() " + e.ToString(), DebLogIdentifier.INTERNAL);
            }
            // This line runs on both the normal and the exception path, so the tester always
            // leaves this method with communication enabled.
            objTester.IsTesterCommEn = true;
            return lvFwMsgBkb;
        }

        /// <summary>
		/// Validates messages with respect to Event 16
		/// </summary>
        public void Validate_TD_PD_PHY_E16_Valid_Hard_Reset_Framing(PDTestResult testObj, int iPrevInd, SOP_TYPE soptype, ControllerConfigEnum testerMode)
        {
            try
            {
                // All lookups search this capture list starting at iPrevInd. The caller passes the
                // message count taken before Config ran, so only traffic produced by this test is
                // matched.
                List<PDMessage> lvCurrentlenpldcapture = objTstrComm.m_StrmSrv.GetCCLineMsg;
                PDMessage lvDutCapSrc = null, lvDutCapSrcgoodCRC = null, objPartnerRDO = null, lvCapResponse = null;
                ValidateMsgSeq lvMsgVerParam = null;
                int goodCRCCnt = 0;
                bool bReset = false;
                // There are two passes, one per BIST entry sent. Each pass moves iPrevInd past the
                // BIST it found and then past its GoodCRC, so the second pass finds the second
                // BIST. If nothing is found, iPrevInd stays put and the pass records ERROR.
                for (int i = 0; i < 2; i++)
                {
                    // soptype comes from the caller: SOP for a device that is not a cable, and
                    // SOP_PRIME for a cable.
                    lvMsgVerParam = new ValidateMsgSeq(MsgType.BIST, true, 0, soptype, 0, MsgTypeSec.SRC_REQUEST);
                    lvDutCapSrc = objHelperclass.GetPDMsgFromList(lvCurrentlenpldcapture, lvMsgVerParam, iPrevInd, false);
                    if (lvDutCapSrc != null)
                    {
                        testObj.MapPacketDetails(lvDutCapSrc, testObj);
                        iPrevInd = lvDutCapSrc.MsgInd;
                        // The GoodCRC is searched relative to the BIST's own index and sender. The
                        // goodCRCCnt and bReset outputs are not used afterwards.
                        lvDutCapSrcgoodCRC = objHelperclass.VerifyGoodCRCresponse(lvCurrentlenpldcapture, lvDutCapSrc.msgType, lvDutCapSrc.MsgInd, lvDutCapSrc.IsTesterMsg, out goodCRCCnt, out bReset);
                        if (lvDutCapSrcgoodCRC != null)
                        {
                            testObj.MapPacketDetails(lvDutCapSrcgoodCRC, testObj);
                            iPrevInd = lvDutCapSrcgoodCRC.MsgInd;
                            testObj.UpdateTestResult(TestResult.DONE);
                        }
                        else
                        {
                            testObj.UpdateTestResult(TestResult.FAIL);
                            testObj.UpdateTestDesc("DUT failed to send goodCRC for BIST");
                        }
                    }
                    else
                    {
                        testObj.UpdateTestResult(TestResult.ERROR);
                        testObj.UpdateTestDesc("Tester failed to send BIST packet");
                    }
                }

                // After the loop, lvMsgVerParam still holds the BIST criteria. This extra lookup's
                // packet is added to the report, and iPrevInd is then advanced by one.
                lvDutCapSrc = objHelperclass.GetPDMsgFromList(lvCurrentlenpldcapture, lvMsgVerParam, iPrevInd, false);
                testObj.MapPacketDetails(lvDutCapSrc, testObj);
                iPrevInd++;

                if (UUTtype != USBPDDeviceType.USBPD_CABLE)
                {
                    // The role to verify is the opposite of the tester's mode. For example, a
                    // tester set to DFP for NB2, NB3 or DRP leaves UFP here, so the code expects
                    // Source_Capabilities from the tester and then a Request from the DUT.
                    ControllerConfigEnum lvTstrModeVerification = ControllerConfigEnum.UFP;
                    if (testerMode == ControllerConfigEnum.UFP)
                    {
                        lvTstrModeVerification = ControllerConfigEnum.DFP;
                    }
                    // The hard reset is expected on SOP_DBG1, and this lookup also passes iPrevInd
                    // into the match criteria.
                    lvMsgVerParam = new ValidateMsgSeq(MsgType.HARD_RESET, true, 0, SOP_TYPE.SOP_DBG1, iPrevInd, MsgTypeSec.SRC_REQUEST);
                    lvCapResponse = objHelperclass.GetPDMsgFromList(lvCurrentlenpldcapture, lvMsgVerParam, iPrevInd, false);
                    if (lvCapResponse != null)
                    {
                        testObj.MapPacketDetails(lvCapResponse, testObj);
                        iPrevInd = lvCapResponse.MsgInd;
                        // The variable is reset so the result of the next lookup is not mistaken
                        // for the hard reset just found.
                        lvCapResponse = null;
                        if (lvTstrModeVerification == ControllerConfigEnum.UFP)
                        {
                            // Going by the error texts, the second argument true selects a
                            // tester-sent message and false a DUT-sent one. Here the tester's
                            // Source_Capabilities after the reset is expected first.
                            lvMsgVerParam = new ValidateMsgSeq(MsgType.SRC_CAP, true, 0, SOP_TYPE.SOP, 0, MsgTypeSec.SRC_REQUEST);
                            lvCapResponse = objHelperclass.GetPDMsgFromList(lvCurrentlenpldcapture, lvMsgVerParam, iPrevInd, false);
                            if (lvCapResponse != null)
                            {
                                testObj.MapPacketDetails(lvCapResponse, testObj);
                                iPrevInd = lvCapResponse.MsgInd;
                                // The DUT's Request is searched only after the tester's
                                // Source_Capabilities index, so a Request from before the reset
                                // cannot match.
                                lvMsgVerParam = new ValidateMsgSeq(MsgType.REQUEST, false, 0, SOP_TYPE.SOP, 0, MsgTypeSec.SRC_REQUEST);
                                lvCapResponse = objHelperclass.GetPDMsgFromList(lvCurrentlenpldcapture, lvMsgVerParam, iPrevInd, false);
                                if (lvCapResponse != null)
                                {
                                    testObj.MapPacketDetails(lvCapResponse, testObj);
                                    testObj.UpdateTestResult(TestResult.DONE);
                                }
                                else
                                {
                                    testObj.UpdateTestResult(TestResult.FAIL);
                                    testObj.UpdateTestDesc("DUT failed to send request");
                                }
                            }
                            else
                            {
                                testObj.UpdateTestResult(TestResult.ERROR);
                                testObj.UpdateTestDesc("Tester failed to send Source cap after hard reset");
                            }
                        }
                        else if (lvTstrModeVerification == ControllerConfigEnum.DFP)
                        {
                            // When the tester acted as UFP, the DUT itself is expected to send
                            // Source_Capabilities after the hard reset.
                            lvMsgVerParam = new ValidateMsgSeq(MsgType.SRC_CAP, false, 0, SOP_TYPE.SOP, 0, MsgTypeSec.SRC_REQUEST);
                            lvCapResponse = objHelperclass.GetPDMsgFromList(lvCurrentlenpldcapture, lvMsgVerParam, iPrevInd, false);
                            if (lvCapResponse != null)
                            {
                                testObj.MapPacketDetails(lvCapResponse, testObj);
                                testObj.UpdateTestResult(TestResult.DONE);
                            }
                            else
                            {
                                testObj.UpdateTestResult(TestResult.FAIL);
                                testObj.UpdateTestDesc("DUT failed to response");
                            }
                        }
                    }
                    else
                    {
                        testObj.UpdateTestResult(TestResult.ERROR);
                        testObj.UpdateTestDesc("Tester failed to send Hard Reset");
                    }
                }
                else
                {
                    // For a cable, the code expects a Discover Identity VDM initiated by the
                    // tester on soptype rather than a contract renegotiation.
                    lvMsgVerParam = new ValidateMsgSeq(VDM_CMD.VD_DISCOVERY_ID, VDM_CMD_Type.INITIATOR, true, 0, soptype, 0);
                    lvDutCapSrc = objHelperclass.Get_VDM_Message(lvCurrentlenpldcapture, lvMsgVerParam, soptype, null, iPrevInd);
                    if (lvDutCapSrc != null)
                    {
                        testObj.MapPacketDetails(lvDutCapSrc, testObj);
                        // The response search starts one index after the request, so the request
                        // itself cannot be taken as its own response.
                        objPartnerRDO = objHelperclass.GetPDMsgResponseFromList(lvCurrentlenpldcapture, lvDutCapSrc.MsgInd + 1, lvMsgVerParam, out goodCRCCnt);
                        if (objPartnerRDO != null)
                        {
                            testObj.MapPacketDetails(objPartnerRDO, testObj);
                            testObj.UpdateTestResult(TestResult.DONE);
                        }
                        else
                        {
                            testObj.UpdateTestResult(TestResult.FAIL);
                            testObj.UpdateTestDesc("DUT failed to respond for Discover ID");
                        }
                    }
                    else
                    {
                        testObj.UpdateTestResult(TestResult.ERROR);
                        testObj.UpdateTestDesc("Tester failed to send Discover ID");
                    }
                }
            }
            catch (Exception e)
            {
                // Exceptions are only logged. testObj keeps whatever result and description were
                // set before the failure.
                FWAppObj.FWHost.WriteToDebugLogger(AppFrameWork.DebugModeType.ERROR_FW, "DeterministicTestEngine->Validate_TD_PD_PHY_E16_Valid_Hard_Reset_Framing() " + e.ToString(), DebLogIdentifier.INTERNAL);
            }
        }

        /// <summary>
		/// Sends event 16 on bus
		/// Verifies Event16 and its response
		/// </summary>
        public bool TD_PD_PHY_E16_Valid_Hard_Reset_Framing(TestCaseDetails testObj)
        {
            bool lvReturnvalue = false;
            ReturnStatus lvReturnStatus = null;
            // SOP_PRIME is the cable default and is replaced with SOP for every other device type.
            SOP_TYPE lvSopType = SOP_TYPE.SOP_PRIME;
            int reportIndex = 0;
            int lvITimeout = iPDCDelay;
            PDTestResult lvTestResultufp = null;
            PDTestResult lvTestResultdfp = null;
            // The swap requests are issued before the try block, so an exception from them is not
            // caught by this method's handler.
            objTester.SendPRSwap(PR_SWAP_ENUM.SEND_PR_SWAP);
            objTester.SendDRSwap(DR_SWAP_ENUM.SEND_DR_SWAP);

            try
            {
                // In the non-cable path the _UFP result object is added in both branches. The _DFP
                // object is added only for a DRP, and the cable path reports into
                // testObj.TestResultObject directly.
                lvTestResultufp = new PDTestResult(testObj.DisplayName + "_UFP", 1);
                lvTestResultdfp = new PDTestResult(testObj.DisplayName + "_DFP", 1);
                if (UUTtype != USBPDDeviceType.USBPD_CABLE)
                {
                    lvSopType = SOP_TYPE.SOP;
                    ControllerConfigEnum lvTstrMode = ControllerConfigEnum.UFP;
                    // NB2, NB3 and DRP devices are tested with the tester as DFP. Other device
                    // types that are not cables keep the tester as UFP.
                    if (UUTtype == USBPDDeviceType.USBPD_NB2 || UUTtype == USBPDDeviceType.USBPD_NB3 || UUTtype == USBPDDeviceType.USBPD_DRP)
                    {
                        lvTstrMode = ControllerConfigEnum.DFP;
                    }
                    lvReturnStatus = objTstrComm.SimulatePDContract(lvTstrMode, m_RpValue, null, new Configure_PDC(MsgType.INVALID), 
                        testObj.DisplayName, false, null, true, lvITimeout, 10);
                    if (lvReturnStatus.Status)
                    {
                        // Taken after the contract is set up and before Config_PHY_TestE16 runs,
                        // so validation skips the contract traffic.
                        reportIndex = objTstrComm.m_StrmSrv.GetCCLineMsg.Count;
                        Config_PHY_TestE16();
                        Validate_TD_PD_PHY_E16_Valid_Hard_Reset_Framing(lvTestResultufp, reportIndex, lvSopType, lvTstrMode);
                        // Communication and SOP configuration are restored before the result is
                        // filed and before a DRP gets its second contract.
                        objTester.IsTesterCommEn = true;
                        objTester.Configure_SOP(true);
                        testObj.TestResultObject.AddTest(lvTestResultufp);
                        // For a DRP the test is repeated with the tester as UFP. That run's
                        // results go into the object whose name ends in _DFP, and its contract
                        // call passes false where the first passed true.
                        if (UUTtype == USBPDDeviceType.USBPD_DRP)
                        {
                            lvTstrMode = ControllerConfigEnum.UFP;
                            lvReturnStatus = objTstrComm.SimulatePDContract(lvTstrMode, m_RpValue, null, 
                                new Configure_PDC(MsgType.INVALID), lvTestResultdfp.TestName, false, 
                                null, false, lvITimeout, 10);
                            if (lvReturnStatus.Status)
                            {
                                reportIndex = objTstrComm.m_StrmSrv.GetCCLineMsg.Count;
                                Config_PHY_TestE16();
                                Validate_TD_PD_PHY_E16_Valid_Hard_Reset_Framing(lvTestResultdfp, reportIndex, lvSopType, lvTstrMode);
                            }
                            else
                            {
                                // If the contract fails, the contract's own result and error text
                                // are recorded instead of running the test.
                                lvTestResultdfp.UpdateTestResult(lvReturnStatus.PDCtestRes);
                                lvTestResultdfp.UpdateTestDesc(lvReturnStatus.GetError());
                            }
                            testObj.TestResultObject.AddTest(lvTestResultdfp);
                        }
                    }
                    else
                    {
                        lvTestResultufp.UpdateTestResult(lvReturnStatus.PDCtestRes);
                        lvTestResultufp.UpdateTestDesc(lvReturnStatus.GetError());
                        testObj.TestResultObject.AddTest(lvTestResultufp);
                    }
                }
                else
                {
                    // The cable path starts its own service and prerequisites instead of a PD
                    // contract. reportIndex stays 0, so validation searches the capture from its
                    // first message.
                    objTester.PrepareCableTesterMode(m_dVConn, false, true, true);
                    objTstrComm.Start_Service(testObj.DisplayName, lsadcChCable, false, false, false);
                    Config_Cable_PreRequisites();
                    lvReturnStatus = new ReturnStatus(true);
                    lvReturnStatus.Status = true;
                    lvSopType = SOP_TYPE.SOP_PRIME;
                    Config_PHY_TestE16();
                    Validate_TD_PD_PHY_E16_Valid_Hard_Reset_Framing(testObj.TestResultObject, reportIndex, lvSopType, ControllerConfigEnum.DFP_CABLE);
                }
               
            }
            catch (Exception e)
            {
				lvReturnvalue = false;
                FWAppObj.FWHost.WriteToDebugLogger(AppFrameWork.DebugModeType.ERROR_FW, "DeterministicTestEngine->TD_PD_PHY_E16_Valid_Hard_Reset_Framing() " + e.ToString(), DebLogIdentifier.INTERNAL);
            }
            // Cleanup runs after both success and exception: communication is re-enabled, SOP is
            // reset and the named service is stopped.
            objTester.IsTesterCommEn = true;
            objTester.Configure_SOP(true);
            objTstrComm.Stop_Service(testObj.DisplayName, true, testObj);

            return lvReturnvalue;
        }

        /// <summary>
		/// Prepares Fw message Grp to configure PHY to Event 17
		/// </summary>
        public FwMsgGrp Config_PHY_TestE17(int iFlipIndex, ControllerConfigEnum testerMode)
        {
            FwMsgGrp lvFwMsgBkb = null;
            try
            {
                FwMsgCfg lvFWmsgSopFrame = null;
                lvFwMsgBkb = new FwMsgGrp();
                lvFwMsgBkb.cfgType = FwMsgCfgType.TX_RAW_BLOCKING;

                // Disabled while the first BIST group is built, and re-enabled only to send that
                // group.
                objTester.IsTesterCommEn = false;
                SOP_TYPE msgType = SOP_TYPE.SOP;

                if (UUTtype == USBPDDeviceType.USBPD_CABLE)
                {
                    msgType = SOP_TYPE.SOP_PRIME;
                }

                List<uint> lvDataBlock1 = new List<uint>() { 0x80000000, 0x02, 0x03, 0x04, 0x05, 0x06, 0x07 };

                // These are six SOP values selected by iFlipIndex, so the valid range is 0 to 5.
                // Any other index throws here and is handled by the catch below.
                long[] lvtestSetKCode = { 0xC9EF7, 0xCDCF7, 0xD9CF7, 0xCDEE7, 0xD9EE7, 0xDDCE7 };

                FwMsgCfg lvFwMsgAccept = new FwMsgCfg(false, true, msgType, false);
                lvFwMsgAccept.UpdateHeader(MsgType.BIST, m_iSpecRev, lvDataBlock1.Count);
                lvFwMsgAccept.UpdatePayload(lvDataBlock1);
                lvFwMsgBkb.msgList.Add(lvFwMsgAccept);

                // As in the valid-framing test, the same BIST object is added twice so the
                // validator can find two BIST/GoodCRC pairs.
                lvFwMsgBkb.msgList.Add(lvFwMsgAccept);
                objTester.IsTesterCommEn = true;
                objTester.ConfigGroupMsgs(lvFwMsgBkb);
                objTester.SetControllerConfiguration(ControllerConfigEnum.TX_MSG_GROUP);
                objTstrComm.WaitFor(lvFwMsgBkb.GetTotalTime_TxRx());
                // The BIST group is sent and its count checked before the corrupted-SOP group is
                // built, so the two groups go out separately.
                objTstrComm.VerifyChangeInMsgCount(2, 30, 1);

                objTester.IsTesterCommEn = false;
                lvFwMsgBkb.msgList.Clear();

                // Set to true on port A's decoder only for the span in which the corrupted-SOP
                // group is sent. It is turned back off after that group's count check.
                objTstrComm.m_StrmSrv.ObjCClinestreamer_PortA.objpdDecode.m_pdClassFact.enSOPErrDecodeMode = true;

                // The group is built in this order: a SOP_DBG1 frame from Configure_SOP with the
                // selected value, a SOP_DBG1 hard reset from SendHardReset(true), then a SOP frame
                // from Configure_SOP(true, 0).
                FwMsgCfg lvFwMsgInvalidSOP = new FwMsgCfg(false, false, SOP_TYPE.SOP_DBG1, true);
                objTester.Configure_SOP(false, lvtestSetKCode[iFlipIndex]);
                lvFwMsgInvalidSOP.MsgHdrPld.AddRange(objTester.m_databuffer_PDC);
                lvFwMsgBkb.msgList.Add(lvFwMsgInvalidSOP);

                lvFwMsgInvalidSOP = new FwMsgCfg(false, false, SOP_TYPE.SOP_DBG1, true);
                objTester.SendHardReset(true);
                lvFwMsgInvalidSOP.MsgHdrPld.AddRange(objTester.m_databuffer_PDC);
                lvFwMsgBkb.msgList.Add(lvFwMsgInvalidSOP);

                lvFWmsgSopFrame = new FwMsgCfg(false, false, SOP_TYPE.SOP, true);
                objTester.Configure_SOP(true, 0);
                lvFWmsgSopFrame.MsgHdrPld.AddRange(objTester.m_databuffer_PDC);
                lvFwMsgBkb.msgList.Add(lvFWmsgSopFrame);

                // Only when the tester is DFP, the PING_HARD_RESET configuration is applied and
                // checked with VerifyChangeInMsgCount(4, 30, 0) before the group is loaded.
                if (testerMode == ControllerConfigEnum.DFP)
                {
                    objTester.IsTesterCommEn = true;
                    objTester.SetControllerConfiguration(ControllerConfigEnum.PING_HARD_RESET);
                    objTstrComm.VerifyChangeInMsgCount(4, 30, 0);
                }

                // For a cable a trailing SOP_PRIME message is appended with TxTimer 200, shorter
                // than the 1500 used in the valid-framing test.
                if (UUTtype == USBPDDeviceType.USBPD_CABLE)
                {
                    FwMsgCfg lvFwMsgSoft = new FwMsgCfg(true, true, SOP_TYPE.SOP_PRIME, false);
                    lvFwMsgSoft.TxTimer = 200;
                    lvFwMsgSoft.UpdateHeader(0x104F, 0x01, 0x01);
                    lvFwMsgSoft.UpdatePayload(new List<uint> { 0xFF008001 });
                    lvFwMsgBkb.msgList.Add(lvFwMsgSoft);
                }

                objTester.IsTesterCommEn = true;
                objTester.ConfigGroupMsgs(lvFwMsgBkb);
                objTester.SetControllerConfiguration(ControllerConfigEnum.TX_MSG_GROUP);
                objTstrComm.WaitFor(lvFwMsgBkb.GetTotalTime_TxRx());
                // This check's third argument is 2, where the earlier checks in this file use 0 or
                // 1.
                objTstrComm.VerifyChangeInMsgCount(2, 30, 2);
                objTstrComm.m_StrmSrv.ObjCClinestreamer_PortA.objpdDecode.m_pdClassFact.enSOPErrDecodeMode = false;
            }
            catch (Exception e)
            {
                objTester.IsTesterCommEn = true;
                // On exception null is returned and communication is re-enabled; no caller here
                // reads the return value.
                lvFwMsgBkb = null;
                FWAppObj.FWHost.WriteToDebugLogger(AppFrameWork.DebugModeType.ERROR_FW, "DeterministicTestEngine->Config_PHY_TestE10() " + e.ToString(), DebLogIdentifier.INTERNAL);
            }
            objTester.IsTesterCommEn = true;
            return lvFwMsgBkb;
        }

        /// <summary>
		/// Validates messages with respect to Event 17
		/// </summary>
        public void Validate_TD_PD_PHY_E17_Invalid_Hard_Reset_Framing(PDTestResult testObj, int iPrevInd, SOP_TYPE soptype, ControllerConfigEnum testermode)
        {
            try
            {
                // Only the two BIST/GoodCRC pairs are checked here. The corrupted-SOP hard reset
                // and any traffic after it are not searched.
                List<PDMessage> lvCurrentlenpldcapture = objTstrComm.m_StrmSrv.GetCCLineMsg;
                PDMessage lvDutCapSrc = null, lvDutCapSrcgoodCRC = null;
                ValidateMsgSeq lvMsgVerParam = null;
                int goodCRCCnt = 0;
                bool bReset = false;
                // The pass logic matches the valid-framing validator: each pass advances iPrevInd
                // past the found BIST and then past its GoodCRC.
                for (int i = 0; i < 2; i++)
                {
                    lvMsgVerParam = new ValidateMsgSeq(MsgType.BIST, true, 0, soptype, 0, MsgTypeSec.SRC_REQUEST);
                    lvDutCapSrc = objHelperclass.GetPDMsgFromList(lvCurrentlenpldcapture, lvMsgVerParam, iPrevInd, false);
                    if (lvDutCapSrc != null)
                    {
                        testObj.MapPacketDetails(lvDutCapSrc, testObj);
                        iPrevInd = lvDutCapSrc.MsgInd;
                        lvDutCapSrcgoodCRC = objHelperclass.VerifyGoodCRCresponse(lvCurrentlenpldcapture, lvDutCapSrc.msgType, lvDutCapSrc.MsgInd, lvDutCapSrc.IsTesterMsg, out goodCRCCnt, out bReset);
                        if (lvDutCapSrcgoodCRC != null)
                        {
                            testObj.MapPacketDetails(lvDutCapSrcgoodCRC, testObj);
                            iPrevInd = lvDutCapSrcgoodCRC.MsgInd;
                            testObj.UpdateTestResult(TestResult.DONE);
                        }
                        else
                        {
                            testObj.UpdateTestResult(TestResult.FAIL);
                            testObj.UpdateTestDesc("DUT failed to send goodCRC for BIST");
                        }
                    }
                    else
                    {
                        testObj.UpdateTestResult(TestResult.ERROR);
                        testObj.UpdateTestDesc("Tester failed to send BIST packet");
                    }
                }
            }
            catch (Exception e)
            {
                FWAppObj.FWHost.WriteToDebugLogger(AppFrameWork.DebugModeType.ERROR_FW, "DeterministicTestEngine->Validate_TD_PD_PHY_E17_Invalid_Hard_Reset_Framing() " + e.ToString(), DebLogIdentifier.INTERNAL);
            }
        }

        /// <summary>
		/// Sends event 17 on bus
		/// Verifies Event17 and its response
		/// </summary>
        public bool TD_PD_PHY_E17_Invalid_Hard_Reset_Framing(TestCaseDetails testObj)
        {
            bool lvReturnvalue = false;
            ReturnStatus lvReturnStatus = null;
            SOP_TYPE lvSopType = SOP_TYPE.SOP_PRIME;
            int reportIndex = 0;
            objTester.SendPRSwap(PR_SWAP_ENUM.SEND_PR_SWAP);
            objTester.SendDRSwap(DR_SWAP_ENUM.SEND_DR_SWAP);
            int lvITimeout = iPDCDelay;
            PDTestResult lvTestResultufp = null;
            PDTestResult lvTestResultdfp = null;
            try
            {
                lvTestResultufp = new PDTestResult(testObj.DisplayName + "_UFP", 1);
                lvTestResultdfp = new PDTestResult(testObj.DisplayName + "_DFP", 1);
                // Declared outside the branch because the cable path also passes it, still UFP, to
                // the validator, while Config gets DFP_CABLE.
                ControllerConfigEnum lvTstrMode = ControllerConfigEnum.UFP;
                if (UUTtype != USBPDDeviceType.USBPD_CABLE)
                {
                    lvSopType = SOP_TYPE.SOP;
                    // As in the valid-framing test, NB2, NB3 and DRP are tested with the tester as
                    // DFP.
                    if (UUTtype == USBPDDeviceType.USBPD_NB2 || UUTtype == USBPDDeviceType.USBPD_NB3 || UUTtype == USBPDDeviceType.USBPD_DRP)
                    {
                        lvTstrMode = ControllerConfigEnum.DFP;
                    }
                    lvReturnStatus = objTstrComm.SimulatePDContract(lvTstrMode, m_RpValue, null, new Configure_PDC(MsgType.INVALID), 
                        testObj.DisplayName, false, null, true, lvITimeout, 10);
                    if (lvReturnStatus.Status)
                    {
                        reportIndex = objTstrComm.m_StrmSrv.GetCCLineMsg.Count;
                        // This loop runs once with i = 0, so a device that is not a cable is
                        // tested only with the first of the six SOP values.
                        for (int i = 0; i < 1; i++)
                        {
                            // Recounted inside the loop so each pass validates only the messages
                            // produced after it starts.
                            reportIndex = objTstrComm.m_StrmSrv.GetCCLineMsg.Count;
                            Config_PHY_TestE17(i, lvTstrMode);
                            Validate_TD_PD_PHY_E17_Invalid_Hard_Reset_Framing(lvTestResultufp, reportIndex, lvSopType, lvTstrMode);
                        }
                        objTester.IsTesterCommEn = true;
                        objTester.Configure_SOP(true);
                        testObj.TestResultObject.AddTest(lvTestResultufp);
                        if (UUTtype == USBPDDeviceType.USBPD_DRP)
                        {
                            // In the DRP second run the count is taken once before the loop. Its
                            // results go to the object whose name ends in _DFP, and the contract
                            // call passes false where the first passed true.
                            lvTstrMode = ControllerConfigEnum.UFP;
                            lvReturnStatus = objTstrComm.SimulatePDContract(lvTstrMode, m_RpValue, null, 
                                new Configure_PDC(MsgType.INVALID), testObj.DisplayName, false, 
                                null, false, lvITimeout, 10);
                            if (lvReturnStatus.Status)
                            {
                                reportIndex = objTstrComm.m_StrmSrv.GetCCLineMsg.Count;
                                for (int i = 0; i < 1; i++)
                                {
                                    Config_PHY_TestE17(i, lvTstrMode);
                                    Validate_TD_PD_PHY_E17_Invalid_Hard_Reset_Framing(lvTestResultdfp, reportIndex, lvSopType, lvTstrMode);
                                }
                            }
                            else
                            {
                                // A failed contract leaves the second run unrun and files the
                                // contract's result and error text.
                                lvTestResultdfp.UpdateTestResult(lvReturnStatus.PDCtestRes);
                                lvTestResultdfp.UpdateTestDesc(lvReturnStatus.GetError());
                            }
                            testObj.TestResultObject.AddTest(lvTestResultdfp);
                        }
                    }
                    else
                    {
                        lvTestResultufp.UpdateTestResult(lvReturnStatus.PDCtestRes);
                        lvTestResultufp.UpdateTestDesc(lvReturnStatus.GetError());
                        testObj.TestResultObject.AddTest(lvTestResultufp);
                    }
                }
                else
                {
                    // As in the valid-framing test, a cable uses its own service setup instead of
                    // a PD contract.
                    objTester.PrepareCableTesterMode(m_dVConn, false, true, true);
                    objTstrComm.Start_Service(testObj.DisplayName, lsadcChCable, false, false, false);
                    Config_Cable_PreRequisites();
                    lvReturnStatus = new ReturnStatus(true);
                    lvReturnStatus.Status = true;
                    lvSopType = SOP_TYPE.SOP_PRIME;
                    // A cable is tested with all six corrupted codes. Every pass validates from
                    // the message count taken before that pass, into the same result object.
                    for (int i = 0; i < 6; i++)
                    {
                        reportIndex = objTstrComm.m_StrmSrv.GetCCLineMsg.Count;
                        ControllerConfigEnum lvTstrModeVerification = ControllerConfigEnum.DFP_CABLE;
                        Config_PHY_TestE17(i, lvTstrModeVerification);
                        Validate_TD_PD_PHY_E17_Invalid_Hard_Reset_Framing(testObj.TestResultObject, reportIndex, lvSopType, lvTstrMode);
                    }
                }
            }
            catch (Exception e)
            {
                lvReturnvalue = false;
                FWAppObj.FWHost.WriteToDebugLogger(AppFrameWork.DebugModeType.ERROR_FW, "DeterministicTestEngine->TD_PD_PHY_E16_Valid_Hard_Reset_Framing() " + e.ToString(), DebLogIdentifier.INTERNAL);
            }
            // After success or exception, SOP configuration is reset and the service is stopped.
            // IsTesterCommEn is not set here but by Config_PHY_TestE17 itself.
            objTester.Configure_SOP(true);
            objTstrComm.Stop_Service(testObj.DisplayName, true, testObj);

            return lvReturnvalue;
        }
        #endregion
    }
}
