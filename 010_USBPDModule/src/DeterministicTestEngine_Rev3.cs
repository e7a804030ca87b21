/*
 * Runs the Rev 3 VDM field-check test cases for Discover SVIDs, Discover Modes and Enter Mode,
 * plus the configuration step for Exit Mode, against a device under test that is either a port or
 * a cable. Each test entry method makes the tester source and DFP with role swaps. It then brings
 * up a PD contract on SOP, or for a cable prepares cable tester mode on SOP'. It records the
 * current count of captured CC-line messages, runs a Config step that programs and transmits a
 * repeating message group, and then runs a validation step. Validation walks the shared captured
 * list objTstrComm.m_StrmSrv.GetCCLineMsg from that recorded index: first Discover Identity
 * support, then each request and the reply after it. It writes Pass, Fail, NA or Error with a
 * description into the PDTestResult, and Stop_Service runs after every test entry method.
 */
using System;
using System.Collections.Generic;


using AppFrameWork;
using BeltaRex;
using SelvaDex;
using TestCaseHelper;
using static AppFrameWork.TestResult;

namespace USB_PDModule
{
    public partial class DeterministicTestEngine
    {
        #region  Rev 3 Testcase implementations
        #region TD.PD.VDMU.E2 Fields Checks - Discover SVID's

        /// <summary>
        /// Judges the Discover SVIDs reply captured after iPrevInd. Discover Identity support must
        /// be confirmed first. Then the Discover SVID request is located, and the reply after it
        /// must be an ACK whose VDM header passes Validate_VDMHeader_Rev2 and whose last data
        /// object ends the SVID list as the count requires. An exception is only logged, so any
        /// verdict already written before it stays.
        /// </summary>
        public void Val_TD_PD_VDMU_E2_Fields_Checks_Discover_SVIDs(PDTestResult testObj, SOP_TYPE sopType, int iPrevInd)
        {
            try
            {
                
                ValidateMsgSeq defMsgSeq = null;
                PDMessage txPDpacket = null;
                PDMessage rxPDpacket = null;
                List<PDMessage> msgList = objTstrComm.m_StrmSrv.GetCCLineMsg;
                int repeat = 0;
                bool support_disc_id_status = false;

                // Val_Disc_ID sets support_disc_id_status and can move iPrevInd through the ref
                // parameters, so the Discover SVID search below starts from wherever the Discover
                // Identity check left it.
                Val_Disc_ID(ref testObj, ref support_disc_id_status, msgList,ref iPrevInd, sopType);
                // A cable without Discover Identity support ends here as NA; a non-cable device
                // with the same outcome reaches the NA branch at the end, with a different
                // description.
                if (UUTtype == USBPDDeviceType.Cable)
                {
                    if (!support_disc_id_status)
                    {
                        testObj.UpdateTestResult(TestResult.NA);
                        testObj.UpdateTestDesc("Cable doesnot supports modal operation");
                        return;
                    }
                }
                if (support_disc_id_status)
                {
                    defMsgSeq = new ValidateMsgSeq(VDM_CMD.DISCOVER_SVID, VDM_CMD_Type.I_REQ, true, 0, sopType, iPrevInd, MsgType.VENDOR_DEFINED);
                    // Searches the captured list from iPrevInd for the Discover SVID request
                    // (I_REQ) on sopType; null means the tester's own request never appeared,
                    // which is reported as a tester Error rather than a DUT failure.
                    txPDpacket = objHelperclass.Get_VDM_Message(msgList, defMsgSeq, sopType, null, iPrevInd);
                    if (txPDpacket != null)
                    {
                        testObj.MapPacketDetails(txPDpacket, testObj);
                        // The baseline moves to the request's index, and the reply is sought from
                        // the message right after it.
                        iPrevInd = txPDpacket.MsgInd;
                        rxPDpacket = objHelperclass.GetPDMsgResponseFromList(msgList, txPDpacket.MsgInd + 1, defMsgSeq, out repeat);
                        if (rxPDpacket != null)
                        {
                            testObj.MapPacketDetails(rxPDpacket, testObj);
                            // Only an ACK to DISCOVER_SVID goes on to the field checks; any other
                            // command or command type is a Fail.
                            if (rxPDpacket.vdmCmd == VDM_CMD.DISCOVER_SVID && rxPDpacket.vdmCmdType == VDM_CMD_Type.R_ACK)
                            {
                                UInt32 uint_Disc_SVID = 0x0000FF00;
                                // prev_ver is 1 only for a non-cable DUT whose m_DUT_PDRevType is
                                // 2, and 0 otherwise, including for every cable; the device type
                                // here is read from ModuleHelper.DUTType.
                                UInt32 prev_ver = (ModuleHelper.DUTType != SelvaDex.USBPDDeviceType.Cable && objTstrComm.m_DUT_PDRevType == 2) ? (UInt32)1 : (UInt32)0;
                                // The header check runs on every ACK before the list-termination
                                // check, and both write into the same testObj.
                                objHelperclass.Validate_VDMHeader_Rev2(testObj, rxPDpacket, uint_Disc_SVID, 1, prev_ver, 0);
                                // An ACK that carries no data objects is reported as NA, not Fail.
                                if (rxPDpacket.PdoList.Count > 0)
                                {
                                    List<UInt32> SVID = new List<uint>();
                                    SVID = GetSVIDList(rxPDpacket);
                                    PDOData temppdolast = rxPDpacket.PdoList[rxPDpacket.PdoList.Count - 1];
                                    // The last data object holds two 16-bit SVIDs: svid1 from the
                                    // upper half and svid2 from the lower half. For example, raw
                                    // 0x12340000 gives svid1 = 0x1234 and svid2 = 0. Shift binds
                                    // tighter than &, so svid1 is (raw >> 16) & 0xFFFF.
                                    UInt32 svid2 = (temppdolast.PdoRawData & 0xffff);
                                    UInt32 svid1 = (temppdolast.PdoRawData >> 16 & 0xFFFF);
                                    // With an even SVID count from GetSVIDList, the last object
                                    // must be all zero; with an odd count, its upper SVID must be
                                    // nonzero and its lower one zero. So a count of 3 with last
                                    // raw 0x12340000 passes, while a count of 2 with that same raw
                                    // value fails.
                                    if (SVID.Count % 2 == 0)
                                    {
                                        if (svid2 == 0 && svid1 == 0)
                                            testObj.UpdateTestResult(TestResult.Pass);
                                        else
                                        {
                                            testObj.UpdateTestResult(TestResult.Fail);
                                            testObj.UpdateTestDesc("Even number of SVID's, but last two SVID's are not as expected");
                                        }
                                    }
                                    else
                                    {
                                        if (svid2 == 0 && svid1 != 0)
                                            testObj.UpdateTestResult(TestResult.Pass);
                                        else
                                        {
                                            testObj.UpdateTestResult(TestResult.Fail);
                                            testObj.UpdateTestDesc("Odd number of SVID's, but last two SVID's are not as expected");
                                        }
                                    }
                                }
                                else
                                {
                                    testObj.UpdateTestResult(TestResult.NA);
                                    testObj.UpdateTestDesc("No PDO's for Discover SVID");
                                }
                            }
                            else
                            {
                                testObj.UpdateTestResult(TestResult.Fail);
                                testObj.UpdateTestDesc("Unexpected response for Discover SVID");
                            }
                        }
                        else
                        {
                            testObj.UpdateTestResult(TestResult.Fail);
                            testObj.UpdateTestDesc("No response for Discover SVID");
                        }
                    }
                    else
                    {
                        testObj.UpdateTestResult(TestResult.Error);
                        testObj.UpdateTestDesc("Tester failed to send Discover SVID message");
                    }
                }
                else
                {
                    testObj.UpdateTestResult(TestResult.NA);
                    testObj.UpdateTestDesc("DUT doesnt support Modal operation");
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "DeterministicTestEngine->Val_TD_PD_VDMU_E2_Fields_Checks_Discover_SVIDs() " + ex);
            }
        }
        /// <summary>
        /// Runs the Discover SVIDs field check end to end: role swaps, contract or cable setup, the
        /// Config step, then validation from the message count taken before Config. The verdict is
        /// written into testObj.TestResultObject, either by validation or from retStatus.
        /// </summary>
        public bool TD_PD_VDMU_E2_Fields_Checks_Discover_SVIDs(TestCaseDetails testObj)
        {
            bool result = false;

            try
            {
                // Both swaps run before any contract, so the tester acts as source and as DFP for
                // all the messages that follow.
                objTester.SendPRSwap(PR_SWAP_ENUM.TESTER_SRC, false, false);
                objTester.SendDRSwap(DR_SWAP_ENUM.TESTER_DFP);
                SOP_TYPE sopType = SOP_TYPE.SOP;
                int iPrevInd = 0;
                // iPDCDelay goes to SimulatePDContract in the initDelay position, followed by 8;
                // the Discover Modes and Enter Mode tests pass 10 in that following position.
                int initDelay = iPDCDelay;
                List<PDMessage> msgList = objTstrComm.m_StrmSrv.GetCCLineMsg;
                ReturnStatus retStatus = null;
                List<LSADC_Channel> lsadcChList = new List<LSADC_Channel>();
                if (UUTtype != USBPDDeviceType.Cable)
                {
                    sopType = SOP_TYPE.SOP;                   
                    retStatus = objTstrComm.SimulatePDContract(ControllerConfigEnum.ENABLE_CC_THRU_VCONN, m_RpValue, null, new Configure_PDC(MsgType.GET_SINK_CAP), testObj.DisplayName, false, lsadcChList, true, initDelay,8,false,false,true,false,false,true,true);
                }
                else
                {
                    // A cable is addressed on SOP' and needs no contract. Cable tester mode is
                    // prepared with m_dVConn, capture starts with the cable channel list, and a
                    // successful ReturnStatus is built so the shared check below proceeds.
                    sopType = SOP_TYPE.SOPPrime;
                    objTester.PrepareCableTesterMode(m_dVConn, false);
                    objTstrComm.Start_Service(testObj.DisplayName, lsadcChCable);
                    Config_Cable_PreRequisites();
                    retStatus = new ReturnStatus(true);
                    retStatus.Status = true;
                }
                if (retStatus.Status)
                {
                    // The baseline is the message count before Config runs, so the messages Config
                    // puts on the line fall inside the range that validation searches.
                    iPrevInd = objTstrComm.m_StrmSrv.GetCCLineMsg.Count;
                    Config_TD_PD_VDMU_E2_Fields_Checks_Discover_SVIDs(sopType);
                    Val_TD_PD_VDMU_E2_Fields_Checks_Discover_SVIDs(testObj.TestResultObject, sopType, iPrevInd);
                }
                else
                {
                    // When contract setup fails, the verdict and its text come from retStatus and
                    // no validation runs.
                    testObj.TestResultObject.UpdateTestResult(retStatus.PDCtestRes);
                    testObj.TestResultObject.UpdateTestDesc(retStatus.GetError());
                }
            }
            catch (Exception ex)
            {
                result = false;
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "DeterministicTestEngine->TD_PD_VDMU_E2_Fields_Checks_Discover_SVIDs() " + ex);
            }
            // Placed after the try/catch, so the capture service is stopped even when setup or
            // validation threw.
            objTstrComm.Stop_Service(testObj.DisplayName, true, testObj);
            return result;
        }
        #endregion
        #region TD.PD.VDMU.E3 Fields Checks - Discover Modes
        /// <summary>
        /// Programs a repeating group of two VDM messages on sopType, each with a TxTimer of 200,
        /// and has the tester transmit it on the CC line. IsTesterCommEn is false while the group
        /// is built and true before it is configured and sent.
        /// </summary>
        public void Config_TD_PD_VDMU_E3_Fields_Checks_Discover_Modes(SOP_TYPE sopType)
        {
            objTester.IsTesterCommEn = false;
            try
            {
                FwMsgGrp msgGrp = new FwMsgGrp();
                msgGrp.cfgType = FwMsgCfgType.FW_MSG_CFG_TYPE_REPEAT;
                FwMsgCfg msgCfg = new FwMsgCfg(true, true, sopType);
                msgCfg.TxTimer = 200;
                msgCfg.UpdateHeader(0x104F, 1, 1);//VDM,mult=1,specrev=3.0
                msgCfg.UpdatePayload(new List<uint> { 0xFF008001 });//VDM Header
                msgGrp.msgList.Add(msgCfg);
                FwMsgCfg msgCfg2 = new FwMsgCfg(true, true, sopType);
                msgCfg2.TxTimer = 200;
                msgCfg2.UpdateHeader(0x104F, 1, 1);//VDM,mult=1,specrev=3.0
                msgCfg2.UpdatePayload(new List<uint> { 0xFF008002 });//VDM Header
                msgGrp.msgList.Add(msgCfg2);
                objTester.IsTesterCommEn = true;
                objTester.ConfigGroupMsgs(msgGrp);
                objTester.SetControllerConfiguration(ControllerConfigEnum.CC_LINE_TX);
                // Waiting the group's total Tx/Rx time comes before the count check, so replies
                // have had time to be captured before VerifyChangeInMsgCount(2, 250) runs.
                objTstrComm.WaitFor(msgGrp.GetTotalTime_TxRx());
                objTstrComm.VerifyChangeInMsgCount(2,250);
            }
            catch (Exception ex)
            {
                // The log text joins the class name directly to the exception, without the method
                // name that the other handlers include.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "DeterministicTestEngine->" + this.GetType().Name + ex);
            }
            // Set again after the catch, so an exception during setup cannot leave tester
            // communication disabled.
            objTester.IsTesterCommEn = true;
        }

        /// <summary>
        /// Checks Discover Modes. After Discover Identity support and an ACKed Discover SVIDs
        /// reply, it sends Discover Mode requests built from that reply's SVID list, then validates
        /// one reply per SVID through Val_Disc_Mode.
        /// </summary>
        public void Validate_TD_PD_VDMU_E3_Fields_Checks_Discover_Modes(PDTestResult testObj,  SOP_TYPE sopType,int iPrevInd)
        {
            try
            {
                bool support_disc_id_status = false;
                List<PDMessage> msgList = objTstrComm.m_StrmSrv.GetCCLineMsg;
                ValidateMsgSeq defMsgSeq = null;
                int repeat = 0;
                PDMessage txPDpacket = null, rxPDpacket = null;

                Val_Disc_ID(ref testObj, ref support_disc_id_status, msgList,ref iPrevInd, sopType);
                if (UUTtype == USBPDDeviceType.Cable)
                {
                    if (!support_disc_id_status)
                    {
                        testObj.UpdateTestResult(TestResult.NA);
                        testObj.UpdateTestDesc("Cable doesnot supports modal operation");
                        return;
                    }
                }
                if (support_disc_id_status)
                {
                    defMsgSeq = new ValidateMsgSeq(VDM_CMD.DISCOVER_SVID, VDM_CMD_Type.I_REQ, true, 0, sopType, iPrevInd, MsgType.VENDOR_DEFINED);
                    txPDpacket = objHelperclass.Get_VDM_Message(msgList, defMsgSeq, sopType, null, iPrevInd);
                    if (txPDpacket != null)
                    {
                        testObj.MapPacketDetails(txPDpacket, testObj);
                        iPrevInd = txPDpacket.MsgInd;
                        rxPDpacket = objHelperclass.GetPDMsgResponseFromList(msgList, txPDpacket.MsgInd + 1, defMsgSeq, out repeat);
                        if (rxPDpacket != null)
                        {
                            testObj.MapPacketDetails(rxPDpacket, testObj);
                            if (rxPDpacket.vdmCmd == VDM_CMD.DISCOVER_SVID && rxPDpacket.vdmCmdType == VDM_CMD_Type.R_ACK)
                            {
                                List<UInt32> SVID = new List<uint>();
                                if (rxPDpacket != null)
                                    SVID = GetSVIDList(rxPDpacket);
                                // An ACK that lists no SVIDs still produces one Discover Mode
                                // request, for the fallback SVID.
                                if (SVID.Count == 0)
                                    SVID.Add(0xFF00);//Adding UVDM SVID to test DISCOVER_MODE    
                                // Configure_Mode receives the whole SVID list and sopType. The
                                // group is sent and waited for as in the Config step, then
                                // VerifyChangeInMsgCount is called with 1, 250 and 2.
                                FwMsgGrp msgGrp = Configure_Mode(SVID, sopType, 1, false, false, true);
                                objTester.ConfigGroupMsgs(msgGrp);
                                objTester.SetControllerConfiguration(ControllerConfigEnum.CC_LINE_TX);
                                objTstrComm.WaitFor(msgGrp.GetTotalTime_TxRx());
                                objTstrComm.VerifyChangeInMsgCount(1, 250, 2);
                                // iPrevInd is passed by ref, so each Val_Disc_Mode call can
                                // continue its search after the messages the previous SVID used;
                                // all calls record into the same testObj.
                                for (int idx = 0; idx < SVID.Count; idx++)
                                    Val_Disc_Mode(ref testObj,ref iPrevInd, msgList, sopType, SVID[idx]);
                            }
                            else
                            {
                                testObj.UpdateTestResult(TestResult.Fail);
                                testObj.UpdateTestDesc("Unexpected response for Discover SVID");
                            }
                        }
                        else
                        {
                            testObj.UpdateTestResult(TestResult.Fail);
                            testObj.UpdateTestDesc("DUT failed to respond for Discover SVID");
                        }
                    }
                    else
                    {
                        testObj.UpdateTestResult(TestResult.Error);
                        testObj.UpdateTestDesc("Tester failed to initiate Discover SVID");
                    }
                }
                else
                {
                    testObj.UpdateTestResult(TestResult.NA);
                    testObj.UpdateTestDesc("DUT doesnt support modal operation");
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "DeterministicTestEngine->Validate_Config_TD_PD_VDMU_E3_Fields_Checks_Discover_Modes() " + ex);
            }
        }
        /// <summary>
        /// Same flow as the Discover SVIDs test entry, with minExpMsgCnt_1 holding iPDCDelay and 10
        /// passed as the following count argument.
        /// </summary>
        public bool TD_PD_VDMU_E3_Fields_Checks_Discover_Modes(TestCaseHelper.TestCaseDetails testObj)
        {
            bool result = false;
            // SOPStar is only an initial value; both setup branches replace it before it is used.
            SOP_TYPE sopType = SOP_TYPE.SOPStar;
            try
            {
                List<PDMessage> msgList = objTstrComm.m_StrmSrv.GetCCLineMsg;
                objTester.SendPRSwap(PR_SWAP_ENUM.TESTER_SRC, false, false);
                objTester.SendDRSwap(DR_SWAP_ENUM.TESTER_DFP);
                int iPrevInd = 0;
                int minExpMsgCnt_1 = iPDCDelay;
                ReturnStatus retStatus = null;
                List<LSADC_Channel> lsadcChList = new List<LSADC_Channel>();
                if (UUTtype != USBPDDeviceType.Cable)
                {
                    sopType = SOP_TYPE.SOP;
                    retStatus = objTstrComm.SimulatePDContract(ControllerConfigEnum.ENABLE_CC_THRU_VCONN, m_RpValue, null, new Configure_PDC(MsgType.GET_SINK_CAP), testObj.DisplayName,false,lsadcChList, true, minExpMsgCnt_1, 10, false, false, true, false, false, true, true);
                }
                else
                { 
                    sopType = SOP_TYPE.SOPPrime;
                    objTester.PrepareCableTesterMode(m_dVConn, false);
                    objTstrComm.Start_Service(testObj.DisplayName, lsadcChCable);
                    Config_Cable_PreRequisites();
                    retStatus = new ReturnStatus(true);
                    retStatus.Status = true;
                }
                if (retStatus.Status)
                {
                    // The baseline is taken before the Config step so that its transmitted
                    // messages lie within the validation search range.
                    iPrevInd = objTstrComm.m_StrmSrv.GetCCLineMsg.Count;
                    Config_TD_PD_VDMU_E3_Fields_Checks_Discover_Modes(sopType);
                    Validate_TD_PD_VDMU_E3_Fields_Checks_Discover_Modes(testObj.TestResultObject,sopType,iPrevInd);
                }
                else
                {
                    testObj.TestResultObject.UpdateTestResult(retStatus.PDCtestRes);
                    testObj.TestResultObject.UpdateTestDesc(retStatus.GetError());
                }
            }
            catch (Exception ex)
            {
                result = false;
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "DeterministicTestEngine->TD_PD_VDMU_E3_Fields_Checks_Discover_Modes() " + ex);
            }
            objTstrComm.Stop_Service(testObj.DisplayName, true, testObj);
            return result;
        }
        #endregion
        #region TD.PD.VDMU.E4 Fields Checks - Enter Mode

        /// <summary>
        /// Identical to the Discover Modes Config step: the same two-message repeating group,
        /// transmit, wait, VerifyChangeInMsgCount(2, 250), and the same IsTesterCommEn handling.
        /// </summary>
        public void Config_TD_PD_VDMU_E4_Fields_Checks_Enter_Mode(SOP_TYPE sopType)
        {
            objTester.IsTesterCommEn = false;
            try
            {
                FwMsgGrp msgGrp = new FwMsgGrp();
                msgGrp.cfgType = FwMsgCfgType.FW_MSG_CFG_TYPE_REPEAT;
                FwMsgCfg msgCfg = new FwMsgCfg(true, true, sopType);
                msgCfg.TxTimer = 200;
                msgCfg.UpdateHeader(0x104F, 1, 1);//VDM,mult=1,specrev=3.0
                msgCfg.UpdatePayload(new List<uint> { 0xFF008001 });//VDM Header
                msgGrp.msgList.Add(msgCfg);
                FwMsgCfg msgCfg2 = new FwMsgCfg(true, true, sopType);
                msgCfg2.TxTimer = 200;
                msgCfg2.UpdateHeader(0x104F, 1, 1);//VDM,mult=1,specrev=3.0
                msgCfg2.UpdatePayload(new List<uint> { 0xFF008002 });//VDM Header
                msgGrp.msgList.Add(msgCfg2);
                objTester.IsTesterCommEn = true;
                objTester.ConfigGroupMsgs(msgGrp);
                objTester.SetControllerConfiguration(ControllerConfigEnum.CC_LINE_TX);
                objTstrComm.WaitFor(msgGrp.GetTotalTime_TxRx());
                objTstrComm.VerifyChangeInMsgCount(2, 250);
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "DeterministicTestEngine->" + this.GetType().Name + ex);
            }
            objTester.IsTesterCommEn = true;
        }

        /// <summary>
        /// Checks the Enter Mode reply. After Discover Identity and Discover SVIDs, it sends Enter
        /// Mode for the first SVID and locates that request from iPrevInd. The reply must be an
        /// ENTER_MODE ACK or NAK before its VDM header is checked against SVID[0].
        /// </summary>
        public void Validate_TD_PD_VDMU_E4_Fields_Checks_Enter_Mode(PDTestResult testObj, SOP_TYPE sopType, int iPrevInd)
        {
            try
            {
                bool support_disc_id_status = false;
                List<PDMessage> msgList = objTstrComm.m_StrmSrv.GetCCLineMsg;
                ValidateMsgSeq defMsgSeq = null;
                PDMessage txPDpacket = null, rxPDpacket = null;
                Val_Disc_ID(ref testObj, ref support_disc_id_status, msgList,ref iPrevInd, sopType);
                if (UUTtype == USBPDDeviceType.Cable)
                {
                    if (!support_disc_id_status)
                    {
                        testObj.UpdateTestResult(TestResult.NA);
                        testObj.UpdateTestDesc("Cable doesnot supports modal operation");
                        return;
                    }
                }
                if (support_disc_id_status)
                {
                    // The Discover SVIDs reply decides which SVID Enter Mode targets. If there is
                    // no reply or it lists no SVIDs, the request falls back to 0xFF00, so SVID[0] always exists.
                    rxPDpacket = Val_Disc_SVID(ref testObj, ref support_disc_id_status, msgList,ref iPrevInd, sopType);
                    List<UInt32> SVID = new List<uint>();
                    if (rxPDpacket != null)
                        SVID = GetSVIDList(rxPDpacket);
                    if (SVID.Count == 0)
                        SVID.Add(0xFF00);//Adding UVDM SVID to test DISCOVER_MODE 

                    // Only SVID[0] is used; the tester's error text below describes this request
                    // as the first SVID's mode 1.
                    FwMsgGrp msgGrp = Configure_Enter_Exit_Mode(1, SVID[0], 1, true, false);
                    objTester.IsTesterCommEn = true;
                    objTester.ConfigGroupMsgs(msgGrp);
                    objTester.SetControllerConfiguration(ControllerConfigEnum.CC_LINE_TX);
                    objTstrComm.WaitFor(msgGrp.GetTotalTime_TxRx());
                    objTstrComm.VerifyChangeInMsgCount(1, 250);
                    // Unlike the Discover SVID lookups, the sequence descriptor is built with 0 in
                    // the index position, while the lookup itself still starts from iPrevInd.
                    defMsgSeq = new ValidateMsgSeq(VDM_CMD.ENTER_MODE, VDM_CMD_Type.I_REQ, true, 0, sopType, 0, MsgType.VENDOR_DEFINED);
                    txPDpacket = objHelperclass.Get_VDM_Message(msgList, defMsgSeq, sopType, null, iPrevInd);
                    if (txPDpacket != null)
                    {
                        testObj.MapPacketDetails(txPDpacket, testObj);
                        int repeat = 0;
                        rxPDpacket = objHelperclass.GetPDMsgResponseFromList(msgList, txPDpacket.MsgInd + 1, defMsgSeq, out repeat);
                        if (rxPDpacket != null)
                        {
                            testObj.MapPacketDetails(rxPDpacket, testObj);
                            // Either ACK or NAK counts as a valid reply here; any other command or
                            // command type is a Fail.
                            if (rxPDpacket.vdmCmd == VDM_CMD.ENTER_MODE && (rxPDpacket.vdmCmdType == VDM_CMD_Type.R_ACK || rxPDpacket.vdmCmdType == VDM_CMD_Type.R_NAK))
                            {   
                                UInt32 prev_ver = (ModuleHelper.DUTType != SelvaDex.USBPDDeviceType.Cable && objTstrComm.m_DUT_PDRevType == 2) ? (UInt32)1 : (UInt32)0;
                                // The header check uses SVID[0] as the expected SVID and 1 as the
                                // last argument, where the Discover SVIDs check passes 0; prev_ver
                                // follows the same rule as there.
                                objHelperclass.Validate_VDMHeader_Rev2(testObj, rxPDpacket, SVID[0], 1, prev_ver, 1);
                            }
                            else
                            {
                                testObj.UpdateTestResult(TestResult.Fail);
                                testObj.UpdateTestDesc("Unexpected response for Enter mode");
                            }
                        }
                        else
                        {
                            testObj.UpdateTestResult(TestResult.Fail);
                            testObj.UpdateTestDesc("DUT failed to respond for Enter mode");
                        }
                    }
                    else
                    {
                        testObj.UpdateTestResult(TestResult.Error);
                        testObj.UpdateTestDesc("Tester failed to initiate Enter mode for first SVID's mode 1");
                    }                    
                }
                else
                {
                    testObj.UpdateTestResult(TestResult.NA);
                    testObj.UpdateTestDesc("DUT doesnt support modal operation");
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "DeterministicTestEngine->Validate_TD_PD_VDMU_E4_Fields_Checks_Enter_Mode() " + ex);
            }
        }
        /// <summary>
        /// Runs the Enter Mode check end to end. minExpMsgCnt_1 is 1 and sits where the other tests
        /// pass iPDCDelay.
        /// </summary>
        public bool TD_PD_VDMU_E4_Fields_Checks_Enter_Mode(TestCaseHelper.TestCaseDetails testObj)
        {
            bool result = false;
            SOP_TYPE sopType = SOP_TYPE.SOPStar;
            try
            { 
                ReturnStatus retStatus = null;
                int minExpMsgCnt_1 = 1;
                int initDelay = iPDCDelay;
                List<LSADC_Channel> lsadcChList = new List<LSADC_Channel>();
                if (UUTtype != USBPDDeviceType.Cable)
                {
                    sopType = SOP_TYPE.SOP;
                    retStatus = objTstrComm.SimulatePDContract(ControllerConfigEnum.ENABLE_CC_THRU_VCONN, m_RpValue, null, new Configure_PDC(MsgType.GET_SINK_CAP), testObj.DisplayName, false, lsadcChList, true, minExpMsgCnt_1, 10, false, false, true, false, false, true, true);
                }
                else
                {
                    sopType = SOP_TYPE.SOPPrime;
                    objTester.PrepareCableTesterMode(m_dVConn, false);
                    objTstrComm.Start_Service(testObj.DisplayName, lsadcChCable);
                    Config_Cable_PreRequisites();
                    retStatus = new ReturnStatus(true);
                    retStatus.Status = true;
                }
                if (retStatus.Status)
                {
                    // initDelay is reused here to hold the captured message count taken before
                    // Config, which becomes the validation baseline.
                    initDelay = objTstrComm.m_StrmSrv.GetCCLineMsg.Count;
                    Config_TD_PD_VDMU_E4_Fields_Checks_Enter_Mode(sopType);
                    Validate_TD_PD_VDMU_E4_Fields_Checks_Enter_Mode(testObj.TestResultObject,sopType, initDelay);
                }
                else
                {
                    testObj.TestResultObject.UpdateTestResult(retStatus.PDCtestRes);
                    testObj.TestResultObject.UpdateTestDesc(retStatus.GetError());
                }
            }
            catch (Exception ex)
            {
                result = false;
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "DeterministicTestEngine->TD_PD_VDMU_E4_Fields_Checks_Enter_Mode() " + ex);
            }
            objTstrComm.Stop_Service(testObj.DisplayName, true, testObj);
            return result;
        }
        #endregion
        #region TD.PD.VDMU.E5 Fields Checks - Exit Mode
        /// <summary>
        /// Builds and sends the same two-message repeating group as the Discover Modes and Enter
        /// Mode Config steps. Instead of a fixed wait and a message-count check, it calls
        /// Read_All_Packets_Dynamic_Delay with 360 and 30, and it handles IsTesterCommEn the same
        /// way.
        /// </summary>
        public void Config_TD_PD_VDMU_E5_Fields_Checks_Exit_Mode(SOP_TYPE sopType)
        {
            objTester.IsTesterCommEn = false;
            try
            {
                FwMsgGrp msgGrp = new FwMsgGrp();
                msgGrp.cfgType = FwMsgCfgType.FW_MSG_CFG_TYPE_REPEAT;
                FwMsgCfg msgCfg = new FwMsgCfg(true, true, sopType);
                msgCfg.TxTimer = 200;
                msgCfg.UpdateHeader(0x104F, 1, 1);//VDM,mult=1,specrev=3.0
                msgCfg.UpdatePayload(new List<uint> { 0xFF008001 });//VDM Header
                msgGrp.msgList.Add(msgCfg);
                FwMsgCfg msgCfg2 = new FwMsgCfg(true, true, sopType);
                msgCfg2.TxTimer = 200;
                msgCfg2.UpdateHeader(0x104F, 1, 1);//VDM,mult=1,specrev=3.0
                msgCfg2.UpdatePayload(new List<uint> { 0xFF008002 });//VDM Header
                msgGrp.msgList.Add(msgCfg2);
                objTester.IsTesterCommEn = true;
                objTester.ConfigGroupMsgs(msgGrp);
                objTester.SetControllerConfiguration(ControllerConfigEnum.CC_LINE_TX);
                Read_All_Packets_Dynamic_Delay(360, 30);
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "DeterministicTestEngine->" + this.GetType().Name + ex);
            }
            objTester.IsTesterCommEn = true;
        }
        #endregion
    #endregion Rev3 implementations
    }
}
