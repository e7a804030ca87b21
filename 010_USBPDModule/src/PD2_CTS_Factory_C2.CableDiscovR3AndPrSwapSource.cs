/*
 * Runs a cable-SOP discovery and Manufacturer Info compliance test and provides helpers that scan
 * captured PD message lists for expected sequences. CABR3_CAB_PROT_DISCOV_R3 reads VIF entries to
 * decide whether the test applies, starts the capture service, simulates a cable attach, and sends
 * message groups to the controller through DevPdCtrl. It then checks the CC-line capture in
 * objHelper.m_StrmSrv and records results in testObj.TestResultObject. GetDUTRequestPacket walks a
 * message list as an ordered chain of stages around a chosen Source_Capabilities message and
 * returns a ReturnStatus. The two ValidatePRSwap methods measure how far a PR_Swap, Accept,
 * PS_RDY, PS_RDY sequence got and map that stage to a result and description.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SelvaDex;
using TestCaseHelper;

namespace USB_PDModule
{
    public partial class PD2_CTS_Factory_C2
    {
        /// <summary>
        /// Reports only through testObj.TestResultObject and returns nothing. Several checks on one
        /// path can each call UpdateTestResult, and they run in the order written. Any exception is
        /// logged and swallowed, and the finally block still runs.
        /// </summary>
        private void CABR3_CAB_PROT_DISCOV_R3(TestCaseDetails testObj)
        {
            // Tells the finally block whether a detach and a service stop are owed. It becomes
            // true only after Start_Service returns, so skip paths and an exception thrown before
            // the start leave it false.
            bool bServiceStarted = false;
            try
            {
                // Stays 0 when the VIF lookup fails. Since 0 is neither 1 nor 2, that case is
                // skipped later by the "!= 2" check instead of the "== 1" check.
                int CableProtStatus = 0;
                // Reads a nullable spec revision from the static port section of the VIF model. A
                // missing entry leaves it null, and Value is read only after the lookup below
                // succeeds.
                SelvaDex.SpecRevision? cableProtRevision = ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS(false).GetStaticPortElement(SelvaDex.USB_PD_Module_C2_Enums.UX_GUI_PROT_DISCOV_CBL_201);
                bool Cable201Stat = ModuleHelper.TryGetVIFElementStatus_New(cableProtRevision, testObj.TestResultObject, SelvaDex.USB_PD_Module_C2_Enums.UX_GUI_PROT_DISCOV_CBL_201, true);
                // The cast runs only when the status lookup succeeded. On a failed lookup, Value
                // is never touched.
                if (Cable201Stat)
                    CableProtStatus = (int)cableProtRevision.Value;

                // Three cases come out of this and the later check: 1 is skipped here, 2 runs the
                // test, and any other value, including 0 from a failed lookup, is skipped at the
                // "!= 2" check.
                if (CableProtStatus == 1)
                {
                    testObj.TestResultObject.UpdateTestResult(AppFrameWork.TestResult.Result_Skip);
                    testObj.TestResultObject.UpdateTestDesc("This test is Not applicable to Rev 2.0 DUT's");
                    return;
                }
                else
                {
                    // Tester message revision 2 and GoodCRC spec revision 0 are set before any
                    // message group is built. They stay in effect for every transmission this
                    // method makes.
                    DevPdCtrl.SetTesterMsgRevNum(2, saverefernce: true);
                    DevPdCtrl.Configure_GoodCRC_SpecRev(0);
                    // Reset is called before any result is recorded, so later results start from a
                    // reset test object.
                    testObj.Reset();
                    SelvaDex.Status? mnfctrSupportStatus = ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS(false).GetStaticPortElement(
                        SelvaDex.USB_PD_Module_C2_Enums.UX_GUI_REQUIRE_VID);
                    // This overload gets no result object, so a failed lookup does not report
                    // through testObj itself.
                    bool bIsSupportMnfctr = ModuleHelper.TryGetVIFElementStatus_New(mnfctrSupportStatus);
                    // The test is skipped only when the lookup succeeded and the field holds
                    // NOT_DEFINED. A failed lookup falls through and the test continues.
                    if (bIsSupportMnfctr && mnfctrSupportStatus == SelvaDex.Status.NOT_DEFINED)
                    {
                        testObj.TestResultObject.UpdateTestResult(AppFrameWork.TestResult.Result_Skip);
                        testObj.TestResultObject.UpdateTestDesc("Could not find Manufacturer info Support Field in Vendor-info File, please load Latest Vendorinfo file and try");
                        return;
                    }
                    else
                    {
                        // Only a cable protocol revision value of exactly 2 reaches the
                        // transmission and capture steps below.
                        if (CableProtStatus != 2)
                        {
                            testObj.TestResultObject.UpdateTestResult(AppFrameWork.TestResult.Result_Skip);
                            testObj.TestResultObject.UpdateTestDesc("This test is not applicable for Rev2.0 DUT's");
                            return;
                        }
                        else
                        {
                            // The flag is set right after the start so the finally block pairs
                            // this start with exactly one detach and one stop.
                            objHelper.Start_Service(testObj.DisplayName);
                            bServiceStarted = true;
                            CableTesterModeSimulate_Attach();
                            // A 100 ms pause after the simulated attach, before the first message
                            // group is configured.
                            System.Threading.Thread.Sleep(100);
                            // The first group holds four messages in this order: two cable-SOP
                            // messages with fixed headers and single-word payloads, a SOP message
                            // copied from the tester buffer, and a GET_MANUF_INFO on cable SOP.
                            // All four go out together as one NORM_TX group.
                            BeltaRex.FwMsgGrp MsgGrp = new BeltaRex.FwMsgGrp();
                            BeltaRex.FwMsgCfg fwCfg = new BeltaRex.FwMsgCfg(true, true, SelvaDex.SOP_TYPE.CABLE_SOP);
                            fwCfg.UpdateHeader(4239, 2, 1, false);
                            fwCfg.UpdatePayload(new List<uint> { 0xFF00A001 });
                            MsgGrp.msgList.Add(fwCfg);
                            BeltaRex.FwMsgCfg fwCfg1 = new BeltaRex.FwMsgCfg(true, true, SelvaDex.SOP_TYPE.CABLE_SOP);
                            fwCfg1.UpdateHeader(4239, 2, 1, false);
                            fwCfg1.UpdatePayload(new List<uint> { 0xFF00A002 });
                            MsgGrp.msgList.Add(fwCfg1);
                            int messageHeaderRevision = 2;

                            // Unlike the cable messages, this configuration is SOP type with the
                            // first two flags false and a fourth argument of true. Its header and
                            // payload come from the tester buffer, not from UpdateHeader and
                            // UpdatePayload.
                            BeltaRex.FwMsgCfg fWDiscoverIDCfg_UPDM = new BeltaRex.FwMsgCfg(false, false, SelvaDex.SOP_TYPE.TYPE_SOP, true);
                            // The revision is set on objTester before its buffer is copied on the
                            // next line.
                            objHelper.objTester.SetTesterMsgRevNum(messageHeaderRevision, saverefernce: true);
                            // Copies whatever m_databuffer_PDC holds at this moment into the
                            // message's header and payload list.
                            fWDiscoverIDCfg_UPDM.MsgHdrPld.AddRange(objHelper.objTester.m_databuffer_PDC);
                            MsgGrp.msgList.Add(fWDiscoverIDCfg_UPDM);
                            BeltaRex.FwMsgCfg fwCfgAttention = new BeltaRex.FwMsgCfg(true, true, SelvaDex.SOP_TYPE.CABLE_SOP);
                            // The last UpdateHeader argument is true here, while the other cable
                            // messages in this method pass false.
                            fwCfgAttention.UpdateHeader(SelvaDex.MsgType.GET_MANUF_INFO, 2, 1, true);
                            fwCfgAttention.UpdatePayload(new List<uint> { 0x8002 });
                            MsgGrp.msgList.Add(fwCfgAttention);
                            MsgGrp.cfgType = BeltaRex.FwMsgCfgType.NORM_TX;
                            // The group is loaded first and the controller configuration is
                            // applied after it. Both calls come before the wait.
                            DevPdCtrl.ConfigGroupMsgs(MsgGrp);
                            DevPdCtrl.SetControllerConfiguration(SelvaDex.ControllerConfigEnum.TYPEC_MSG_CFG_1);
                            // Waits for the group's computed total transmit and receive time plus
                            // a fixed 8000 margin, in WaitFor's units.
                            objHelper.WaitFor((MsgGrp.GetTotalTime_TxRx() + 8000));
                            // When the capture is empty, the whole VDM section is skipped and
                            // control goes straight to the Manufacturer Info check below, which
                            // then searches an empty list.
                            if (objHelper.m_StrmSrv.GetCCLineMsg.Count > 0)
                            {
                                // This pair expects the first (occurrence 0) tester-sent Discover
                                // Identity request on cable SOP and the first Discover Identity
                                // ACK from the other side.
                                ValidateMsgSeq MC0VDMReq = new ValidateMsgSeq(SelvaDex.VDM_CMD.DISCOVER_IDENTITY, SelvaDex.VDM_CMD_Type.INIT, true, 0, SelvaDex.SOP_TYPE.CABLE_SOP, 0, SelvaDex.MsgType.VDM);
                                ValidateMsgSeq MC0VDMRes = new ValidateMsgSeq(SelvaDex.VDM_CMD.DISCOVER_IDENTITY, SelvaDex.VDM_CMD_Type.ACK, false, 0, SelvaDex.SOP_TYPE.CABLE_SOP, 0, SelvaDex.MsgType.VDM);
                                if (objHelper.objHelper.ValidatePDmsg_VDMmsgSeq(testObj.TestResultObject, objHelper.m_StrmSrv.GetCCLineMsg, MC0VDMReq, MC0VDMRes))
                                {
                                    // The 15 limit applies to the Discover Identity response. The
                                    // helper records any timing result itself, and its return
                                    // value is not used.
                                    objHelper.objHelper.ValidateResponseTime_VDMmsg(testObj.TestResultObject, objHelper.m_StrmSrv.GetCCLineMsg, MC0VDMReq, MC0VDMRes, 15, -1);
                                    // Fetches the matched Discover Identity ACK so its
                                    // modal-operation field can be read.
                                    SelvaDex.PDMessage pdMessage = objHelper.objHelper.Get_VDM_Message(objHelper.m_StrmSrv.GetCCLineMsg, MC0VDMRes, SelvaDex.SOP_TYPE.CABLE_SOP, MC0VDMReq);
                                    if (pdMessage != null)
                                    {
                                        // Check for Modal Operation SUpported
                                        SelvaDex.PDOElement modalOperationSup = null;
                                        // The TryGet return value is ignored. The element is read
                                        // below in both the SVID ACK branch and the SVID NAK
                                        // branch.
                                        SelvaDex.UsbPDHelper.TryGetPayloadMsgElement(pdMessage.PdoList, SelvaDex.PDOEnum.MODE_MODEL_V, out modalOperationSup);
                                        // The same two variables are reused for the Discover SVID
                                        // request and ACK pair. The SVID ACK lookup further down
                                        // reuses them too.
                                        MC0VDMReq = new ValidateMsgSeq(SelvaDex.VDM_CMD.SVID, SelvaDex.VDM_CMD_Type.INIT, true, 0, SelvaDex.SOP_TYPE.CABLE_SOP, 0, SelvaDex.MsgType.VDM);
                                        MC0VDMRes = new ValidateMsgSeq(SelvaDex.VDM_CMD.SVID, SelvaDex.VDM_CMD_Type.ACK, false, 0, SelvaDex.SOP_TYPE.CABLE_SOP, 0, SelvaDex.MsgType.VDM);
                                        if (objHelper.objHelper.ValidatePDmsg_VDMmsgSeq(testObj.TestResultObject, objHelper.m_StrmSrv.GetCCLineMsg, MC0VDMReq, MC0VDMRes))
                                        {
                                            objHelper.objHelper.ValidateResponseTime_VDMmsg(testObj.TestResultObject, objHelper.m_StrmSrv.GetCCLineMsg, MC0VDMReq, MC0VDMRes, 15, -1);
                                            // A Discover SVID ACK combined with modal operation 0
                                            // in Discover Identity is an inconsistency, so the
                                            // result is Fail and the Manufacturer Info check is
                                            // skipped.
                                            if (modalOperationSup.ParamValue == 0x0)
                                            {
                                                testObj.TestResultObject.UpdateTestResult(AppFrameWork.TestResult.Result_Fail);
                                                testObj.TestResultObject.UpdateTestDesc("DUT responded with Discover SVID ACk, but in Discover-ID ACK DUT responded with modal opertaion not supported");
                                                return;
                                            }
                                            else
                                            {
                                                // Modal operation is supported, proceed with other modal operations.
                                                int iOccurance = 0;
                                                // Fetches the SVID ACK whose payload lists the SVIDs
                                                // to probe.
                                                PDMessage modalAckMsg = objHelper.objHelper.Get_VDM_Message(objHelper.m_StrmSrv.GetCCLineMsg, MC0VDMRes, SelvaDex.SOP_TYPE.CABLE_SOP, MC0VDMReq);
                                                //Modal Operation Supported
                                                if (modalAckMsg == null)
                                                {
                                                    testObj.TestResultObject.UpdateTestResult(AppFrameWork.TestResult.Result_Fail);
                                                    testObj.TestResultObject.UpdateTestDesc("DUT responded with Discover SVID ACk");
                                                    return;
                                                }
                                                List<PD_VI_SVIDInfo> SVIDModeSupInfo = null;
                                                // The loop starts at index 1, so PdoList[0] is never
                                                // scanned for SVIDs. With a single PDO the SVID list
                                                // stays empty, and the group built below has no
                                                // messages.
                                                if (modalAckMsg.PdoList.Count > 0)
                                                {
                                                    List<uint> SVIDS = new List<uint>();
                                                    SVIDModeSupInfo = new List<PD_VI_SVIDInfo>();
                                                    for (int PayloadCount = 1; PayloadCount < modalAckMsg.PdoList.Count; PayloadCount++)
                                                    {
                                                        for (int PayloadElemtCount = 0; PayloadElemtCount < modalAckMsg.PdoList[PayloadCount].ElementList.Count; PayloadElemtCount++)
                                                        {
                                                            // Every element of every PDO from index 1 on is
                                                            // treated as a candidate SVID, not only a fixed
                                                            // number per PDO.
                                                            uint SVID = modalAckMsg.PdoList[PayloadCount].ElementList[PayloadElemtCount].ParamValue;
                                                            // Zero entries are dropped. Duplicates are kept, so
                                                            // a repeated SVID produces its three messages twice.
                                                            if (!(SVID == 0x0))
                                                            {
                                                                SVIDS.Add(SVID);
                                                            }
                                                        }
                                                    }
                                                    // A new group replaces the first one, so only the
                                                    // per-SVID messages go out in this round.
                                                    MsgGrp = new BeltaRex.FwMsgGrp();
                                                    BeltaRex.FwMsgCfg fCfg = null;
                                                    for (int cnt = 0; cnt < SVIDS.Count; cnt++)
                                                    {
                                                        fCfg = new BeltaRex.FwMsgCfg(true, true, SelvaDex.SOP_TYPE.CABLE_SOP);
                                                        fCfg.UpdateHeader(4239, 2, 1, false);
                                                        // The SVID fills the upper 16 bits and a fixed low
                                                        // half is ORed in. Example: SVID 0x1234 becomes
                                                        // 0x12340000 | 0xA003 = 0x1234A003, and the next two
                                                        // messages carry 0x1234A104 and 0x1234A105. Bits
                                                        // above 16 in the SVID are shifted out of the uint.
                                                        uint value = (SVIDS[cnt] << 16) | 0xa003;
                                                        fCfg.UpdatePayload(new List<uint> { value });
                                                        MsgGrp.msgList.Add(fCfg);
                                                        fCfg = new BeltaRex.FwMsgCfg(true, true, SelvaDex.SOP_TYPE.CABLE_SOP);
                                                        fCfg.UpdateHeader(4239, 2, 1, false);
                                                        uint value1 = (SVIDS[cnt] << 16) | 0xa104;
                                                        fCfg.UpdatePayload(new List<uint> { value1 });
                                                        MsgGrp.msgList.Add(fCfg);
                                                        fCfg = new BeltaRex.FwMsgCfg(true, true, SelvaDex.SOP_TYPE.CABLE_SOP);
                                                        fCfg.UpdateHeader(4239, 2, 1, false);
                                                        uint value2 = (SVIDS[cnt] << 16) | 0xa105;
                                                        fCfg.UpdatePayload(new List<uint> { value2 });
                                                        MsgGrp.msgList.Add(fCfg);
                                                    }
                                                    MsgGrp.cfgType = BeltaRex.FwMsgCfgType.NORM_TX;
                                                    DevPdCtrl.ConfigGroupMsgs(MsgGrp);
                                                    DevPdCtrl.SetControllerConfiguration(SelvaDex.ControllerConfigEnum.TYPEC_MSG_CFG_1);
                                                    // Waits for this group's own transmit and receive
                                                    // time plus the same 8000 margin.
                                                    objHelper.WaitFor((MsgGrp.GetTotalTime_TxRx() + 8000));
                                                    // iOccurance counts the tester-sent Discover Modes
                                                    // messages seen so far. The n-th one found (counting
                                                    // from 0) is validated against the n-th request and
                                                    // ACK pair.
                                                    iOccurance = 0;
                                                    for (int index = 0; index < objHelper.m_StrmSrv.GetCCLineMsg.Count; index++)
                                                    {
                                                        // Only tester-sent Discover Modes entries in the
                                                        // capture drive the checks. Each one advances
                                                        // iOccurance whether or not its validation passes.
                                                        if (objHelper.m_StrmSrv.GetCCLineMsg[index].vdmCmd == SelvaDex.VDM_CMD.DISCOVER_MODES && objHelper.m_StrmSrv.GetCCLineMsg[index].IsTesterMsg)
                                                        {
                                                            MC0VDMReq = new ValidateMsgSeq(SelvaDex.VDM_CMD.DISCOVER_MODES, SelvaDex.VDM_CMD_Type.INIT, true, iOccurance, SelvaDex.SOP_TYPE.CABLE_SOP, 0, SelvaDex.MsgType.VDM);
                                                            MC0VDMRes = new ValidateMsgSeq(SelvaDex.VDM_CMD.DISCOVER_MODES, SelvaDex.VDM_CMD_Type.ACK, false, iOccurance, SelvaDex.SOP_TYPE.CABLE_SOP, 0, SelvaDex.MsgType.VDM);
                                                            if (objHelper.objHelper.ValidatePDmsg_VDMmsgSeq(testObj.TestResultObject, objHelper.m_StrmSrv.GetCCLineMsg, MC0VDMReq, MC0VDMRes))
                                                            {
                                                                objHelper.objHelper.ValidateResponseTime_VDMmsg(testObj.TestResultObject, objHelper.m_StrmSrv.GetCCLineMsg, MC0VDMReq, MC0VDMRes, 15, -1);
                                                                // Enter Mode is matched with the same occurrence
                                                                // index as the Discover Modes pair being checked. It
                                                                // is looked at only when that Discover Modes pair
                                                                // validated.
                                                                ValidateMsgSeq RequestMsg = new ValidateMsgSeq(SelvaDex.VDM_CMD.ENTER_MODE, SelvaDex.VDM_CMD_Type.INIT, true, iOccurance, SelvaDex.SOP_TYPE.CABLE_SOP, 0, SelvaDex.MsgType.VDM);
                                                                ValidateMsgSeq ResponseMsg = new ValidateMsgSeq(SelvaDex.VDM_CMD.ENTER_MODE, SelvaDex.VDM_CMD_Type.ACK, false, iOccurance, SelvaDex.SOP_TYPE.CABLE_SOP, 0, SelvaDex.MsgType.VDM);
                                                                if (objHelper.objHelper.ValidatePDmsg_VDMmsgSeq(testObj.TestResultObject, objHelper.m_StrmSrv.GetCCLineMsg, RequestMsg, ResponseMsg))
                                                                {
                                                                    // The Enter Mode response is checked against 25,
                                                                    // while every other response in this method is
                                                                    // checked against 15.
                                                                    objHelper.objHelper.ValidateResponseTime_VDMmsg(testObj.TestResultObject, objHelper.m_StrmSrv.GetCCLineMsg, RequestMsg, ResponseMsg, 25, -1);
                                                                }
                                                            }
                                                            iOccurance++;
                                                        }
                                                    }
                                                }
                                            }
                                        }
                                        else
                                        {
                                            // Verify why DUT responded with Discover SVIDNACk
                                            if (modalOperationSup.ParamValue == 0x1)
                                            {
                                                // This is the NAK branch: modal operation 1 in
                                                // Discover Identity contradicts the Discover SVID
                                                // NAK, so the result is Fail and the Manufacturer
                                                // Info check is skipped.
                                                testObj.TestResultObject.UpdateTestResult(AppFrameWork.TestResult.Result_Fail);
                                                testObj.TestResultObject.UpdateTestDesc("DUT responded with Discover SVID NACk, but in Discover-ID ACK DUT responded with modal opertaion supported");
                                                return;
                                            }
                                            else
                                            {
                                                // A NAK that agrees with the modal field resets the
                                                // test object and records Pass. The return then
                                                // skips the Manufacturer Info check.
                                                testObj.Reset();
                                                testObj.TestResultObject.UpdateTestResult(AppFrameWork.TestResult.Result_Pass);
                                                return;
                                            }
                                        }
                                    }
                                    else
                                    {
                                        // No return follows this Error, so control still reaches
                                        // the Manufacturer Info check below. The same holds for
                                        // the Error branch after it.
                                        testObj.TestResultObject.UpdateTestResult(AppFrameWork.TestResult.Result_Error);
                                        testObj.TestResultObject.UpdateTestDesc("Could not find DIscover-ID message,please verify setup and re-run");
                                    }
                                }
                                else
                                {
                                    testObj.TestResultObject.UpdateTestResult(AppFrameWork.TestResult.Result_Error);
                                    testObj.TestResultObject.UpdateTestDesc("Could not find messages,please verify setup and re-run");
                                }
                            }
                            // The request is matched by primary type GET_MANUF_INFO and the reply
                            // by MANUF_INFO, both on cable SOP at occurrence 0 and with the
                            // MANUFACTURER_INFO secondary type. The four trailing flags passed to
                            // the sequence check are not used by the VDM checks above.
                            ValidateMsgSeq getPDArgs = new ValidateMsgSeq(SelvaDex.MsgType.GET_MANUF_INFO, true, 0, SelvaDex.SOP_TYPE.CABLE_SOP, 0, SelvaDex.MsgTypeSec.MANUFACTURER_INFO);
                            ValidateMsgSeq resPDArgs = new ValidateMsgSeq(SelvaDex.MsgType.MANUF_INFO, false, 0, SelvaDex.SOP_TYPE.CABLE_SOP, 0, SelvaDex.MsgTypeSec.MANUFACTURER_INFO);
                            if (objHelper.objHelper.ValidatePDmsg_VDMmsgSeq(testObj.TestResultObject, objHelper.m_StrmSrv.GetCCLineMsg, getPDArgs, resPDArgs, false, true, true, true))
                            {
                                // The reply timing is checked with ValidateResponseTime_Msgpck,
                                // not the VDM variant, and with the same 15 limit.
                                objHelper.objHelper.ValidateResponseTime_Msgpck(testObj.TestResultObject, objHelper.m_StrmSrv.GetCCLineMsg, getPDArgs, resPDArgs, 15, -1);
                                // The reply is looked up with CABLE_SOP, the same as the sequence
                                // above was matched with.
                                PDMessage prMessage = objHelper.objHelper.Get_PDMessage(objHelper.m_StrmSrv.GetCCLineMsg, resPDArgs, SelvaDex.SOP_TYPE.CABLE_SOP);
                                if (prMessage != null)
                                {
                                    // When the reply has 4 bytes or fewer, nothing is recorded
                                    // here and the result keeps whatever earlier checks set.
                                    if (prMessage.PdoByteList.Count > 4)
                                    {
                                        // The bytes are combined little-endian. Example: byte 2 =
                                        // 0x34 and byte 3 = 0x12 give 0x1234. The PID is built the
                                        // same way from bytes 4 and 5.
                                        uint iMnfgVid = (uint)((prMessage.PdoByteList[3] << 8) | prMessage.PdoByteList[2]);
                                        uint iMnfgPid = (uint)((prMessage.PdoByteList[5] << 8) | prMessage.PdoByteList[4]);
                                        // Both expected values stay 0 when their VIF lookup fails,
                                        // so a reported 0 then matches.
                                        uint spec_vid = 0x0;
                                        uint spec_pid = 0x0;
                                        SelvaDex.VIFElementClass static_MNFGINFO_DSC_VID = ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS(false).GetStaticPortElement(SelvaDex.USB_PD_Module_C2_Enums.MANUFACTURER_INFO_VID);
                                        SelvaDex.VIFElementClass static_MNFGINFO_DSC_PID = ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS(false).GetStaticPortElement(SelvaDex.USB_PD_Module_C2_Enums.MANUFACTURER_INFO_PID);
                                        bool resVID = ModuleHelper.TryGetVIFElementStatus_New(static_MNFGINFO_DSC_VID, testObj.TestResultObject, SelvaDex.USB_PD_Module_C2_Enums.MANUFACTURER_INFO_VID, true);
                                        bool resPID = ModuleHelper.TryGetVIFElementStatus_New(static_MNFGINFO_DSC_PID, testObj.TestResultObject, SelvaDex.USB_PD_Module_C2_Enums.MANUFACTURER_INFO_PID, true);
                                        if (resVID)
                                            spec_vid = static_MNFGINFO_DSC_VID.SpecVal;
                                        if (resPID)
                                            spec_pid = static_MNFGINFO_DSC_PID.SpecVal;
                                        // Both comparisons always run, VID first and then PID, and
                                        // each records its own Fail or Pass through
                                        // UpdateTestResult.
                                        if (iMnfgVid != spec_vid)
                                        {
                                            testObj.TestResultObject.UpdateTestResult(AppFrameWork.TestResult.Result_Fail);
                                            testObj.TestResultObject.UpdateTestDesc("DUT Manufacture info VID value mismatching with VI file MANUFACTURER_INFO_VID field");
                                        }
                                        else
                                        {
                                            testObj.TestResultObject.UpdateTestResult(AppFrameWork.TestResult.Result_Pass);
                                        }
                                        if (iMnfgPid != spec_pid)
                                        {
                                            testObj.TestResultObject.UpdateTestResult(AppFrameWork.TestResult.Result_Fail);
                                            testObj.TestResultObject.UpdateTestDesc("DUT Manufacture info PID value mismatching with VI file MANUFACTURER_INFO_PID field");
                                        }
                                        else
                                        {
                                            testObj.TestResultObject.UpdateTestResult(AppFrameWork.TestResult.Result_Pass);
                                        }
                                    }
                                }
                                else
                                {
                                    // Skip is recorded only when the sequence check above passed
                                    // but the reply could not be fetched. When the sequence check
                                    // fails, that helper is the only thing that reports.
                                    testObj.TestResultObject.UpdateTestResult(AppFrameWork.TestResult.Result_Skip);
                                    testObj.TestResultObject.UpdateTestDesc("DUT not responded Get Manufacturer Info message");
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception objEx)
            {
                // The catch block only logs and does not set a test result.
                AppFrameWork.FWAppObj.FWHost.WriteToDebugLogger(AppFrameWork.DebugModeType.Error, "ComplianceFactoryRev3 : CABR3_CAB_PROT_DISCOV_R3() -> " + objEx);
            }
            finally
            {
                // Runs after normal completion, early returns and a caught exception. It restores
                // revision 1 and GoodCRC spec revision 1. The cable is detached and the service
                // stopped once, and only on paths that started the service.
                DevPdCtrl.SetTesterMsgRevNum(1, saverefernce: true);
                DevPdCtrl.Configure_GoodCRC_SpecRev(1);
                if (bServiceStarted)
                {
                    CableTesterModeSimulate_Detach();
                    objHelper.Stop_Service(testObj.TestResultObject.TestName, true, testObj);
                }
            }
        }

        /// <summary>
        /// Finds a DUT-sent Source_Capabilities whose VOLTAGE_50MV element equals PDOInd and whose
        /// current element is at most Crnt, skipping the first iOccurance matches. It then
        /// requires, in order, a tester GoodCRC, tester Accept, DUT GoodCRC, tester PS_RDY and DUT
        /// GoodCRC. Reqmsg receives the matched Source_Capabilities, Acceptmsg the Accept, and
        /// PSRdymsg the PS_RDY.
        /// </summary>
        public ReturnStatus GetDUTRequestPacket(List<PDMessage> MsgList, 
            int PDOInd, double Crnt, double voltage, out PDMessage Reqmsg, out PDMessage Acceptmsg, 
            out PDMessage PSRdymsg, int iOccurance, SelvaDex.PowerSupplyType supptype = SelvaDex.PowerSupplyType.AC)
        {
            // The status starts as false. The out messages start as new empty PDMessage objects,
            // so a caller gets a non-null object even when nothing matched.
            ReturnStatus objstatus = new ReturnStatus(false);
            Reqmsg = new PDMessage();
            Acceptmsg = new PDMessage();
            PSRdymsg = new PDMessage();
            try
            {
                bool bAcceptmsg = false;
                bool bPSRdymsg = false;
                bool bSourceGoodCrcmsg = false;
                bool bTesterGoodCRCmsg = false;
                bool bTesterGoodCRCmsg1 = false;
                bool bMsgFound = false;
                int iOccuranceFound = 0;
                // Once a match is found, each later message must satisfy the current stage. A
                // message that fits no stage breaks the loop, except for the specific repeats each
                // stage allows.
                for (int index = 0; index < MsgList.Count; index++)
                {
                    PDMessage msg = MsgList[index];
                    if (!bMsgFound)
                    {
                        if (msg.msgType == SelvaDex.MsgType.SRC_CAPABILITIES && !msg.IsTesterMsg)
                        {
                            // A DUT Source_Capabilities in the last list slot has no follow-up
                            // messages, so the scan stops there.
                            if (index + 1 >= MsgList.Count)
                            {
                                break;
                            }

                            PDMessage nextMsg = MsgList[index + 1];
                            // In a run of back-to-back DUT Source_Capabilities only the last one
                            // is evaluated. Example: caps at indices 4, 5 and 6 followed by a
                            // GoodCRC at 7 skip 4 and 5 and test 6.
                            if (nextMsg.msgType == SelvaDex.MsgType.SRC_CAPABILITIES && !nextMsg.IsTesterMsg)
                                continue;
                            
                            PDOElement _Current = null;
                            PDOElement _Voltage = null;
                            PDOElement _RevNumb = null;
                            // The TryGet return values are ignored. The current element depends on
                            // supptype: AC reads MaximumCurrent and any other supply type reads
                            // MaximumCurrent_PPS.
                            UsbPDHelper.TryGetPayloadMsgElement(msg.PdoList, SelvaDex.PDOEnum.VOLTAGE_50MV, out _Voltage);
                            if (supptype == SelvaDex.PowerSupplyType.AC)
                                UsbPDHelper.TryGetPayloadMsgElement(msg.PdoList, SelvaDex.PDOEnum.MaximumCurrent, out _Current);
                            else
                                UsbPDHelper.TryGetPayloadMsgElement(msg.PdoList, SelvaDex.PDOEnum.MaximumCurrent_PPS, out _Current);
                            UsbPDHelper.TryGetPayloadMsgElement(msg.PdoList, SelvaDex.PDOEnum.RevisionNumber, out _RevNumb);
                            if (_Voltage.DecValue == PDOInd)
                            {
                                if (_Current.DecValue <= Crnt)
                                {
                                    // Each matching Source_Capabilities below the requested
                                    // occurrence is counted and passed over. Example: iOccurance 2
                                    // skips the first two matches and selects the third.
                                    if (iOccuranceFound < iOccurance)
                                    {
                                        iOccuranceFound++;
                                        continue;
                                    }
                                    if (voltage != 0)
                                    {
                                        Reqmsg = msg;
                                        bMsgFound = true;
                                    }
                                    else
                                    {
                                        Reqmsg = msg;
                                        bMsgFound = true;
                                    }
                                }

                            }
                        }
                    }

                    // In the iteration that sets bMsgFound, the same Source_Capabilities message
                    // also reaches this chain. It takes the SRC_CAPABILITIES continue branch, so
                    // the tester GoodCRC is sought from the next message on.
                    if (bMsgFound && !bTesterGoodCRCmsg)
                    {
                        if (msg.msgType == SelvaDex.MsgType.GOODCRC && msg.IsTesterMsg)
                        {
                            bTesterGoodCRCmsg = true;
                        }
                        else if (msg.msgType == SelvaDex.MsgType.SRC_CAPABILITIES && !msg.IsTesterMsg)
                        {
                            // Further DUT Source_Capabilities before the tester GoodCRC are
                            // tolerated. Any other message ends the scan with this stage unmet.
                            continue;
                        }
                        else
                        {
                            break;
                        }
                    }
                    else if (bMsgFound && !bAcceptmsg)
                    {
                        // The message right after the tester GoodCRC must be a tester Accept, or
                        // the scan ends.
                        if (msg.msgType == SelvaDex.MsgType.ACCEPT && msg.IsTesterMsg)
                        {
                            Acceptmsg = msg;
                            bAcceptmsg = true;
                        }
                        else
                        {
                            break;
                        }
                    }
                    else if (bMsgFound && !bSourceGoodCrcmsg)
                    {
                        if (msg.msgType == SelvaDex.MsgType.GOODCRC && !msg.IsTesterMsg)
                        {
                            bSourceGoodCrcmsg = true;
                        }
                        else if (msg.msgType == SelvaDex.MsgType.ACCEPT && msg.IsTesterMsg)
                        {
                            continue;
                        }
                        else
                        {
                            break;
                        }
                    }
                    else if (bMsgFound && !bPSRdymsg)
                    {
                        // The message after the DUT GoodCRC must be a tester PS_RDY, or the scan
                        // ends.
                        if (msg.msgType == SelvaDex.MsgType.PS_READY && msg.IsTesterMsg)
                        {
                            PSRdymsg = msg;
                            bPSRdymsg = true;
                        }
                        else
                        {
                            break;
                        }
                    }
                    else if (bMsgFound && !bTesterGoodCRCmsg1)
                    {
                        // A DUT GoodCRC after the PS_RDY completes the chain and ends the scan. A
                        // repeated tester PS_RDY before it is tolerated.
                        if (msg.msgType == SelvaDex.MsgType.GOODCRC && !msg.IsTesterMsg)
                        {
                            bTesterGoodCRCmsg1 = true;
                            break;
                        }
                        else if (msg.msgType == SelvaDex.MsgType.PS_READY && msg.IsTesterMsg)
                        {
                            continue;
                        }
                        else
                        {
                            break;
                        }
                    }
                }
                // Each flag can only be set after the stage before it, so all three GoodCRC flags
                // being true means every stage from the match to the final GoodCRC was seen.
                if (bTesterGoodCRCmsg && bSourceGoodCrcmsg && bTesterGoodCRCmsg1)
                {
                    if (Acceptmsg == null || PSRdymsg == null)
                    {
                        objstatus.PDCtestRes = AppFrameWork.TestResult.Result_Error;
                        objstatus.Status = false;
                        objstatus.UpdateError("Tester message response missing. Verify protocol capture and confirm the failure");
                        return objstatus;
                    }
                    else
                    {
                        objstatus.PDCtestRes = AppFrameWork.TestResult.Result_Pass;
                        objstatus.Status = true;
                        return objstatus;
                    }
                }
                else
                {
                    // Fail covers both no matching Source_Capabilities at all and a chain that
                    // broke at any stage.
                    objstatus.PDCtestRes = AppFrameWork.TestResult.Result_Fail;
                    objstatus.Status = false;
                    objstatus.UpdateError("DUT message response missing. Verify protocol capture and confirm the failure");
                    return objstatus;
                }
            }
            catch (Exception ex)
            {
                // PDCtestRes is not set in this path. The out messages keep whatever had been
                // assigned before the exception.
                objstatus.Status = false;
                objstatus.UpdateError("Unknwon error occured. Verify protocol capture and confirm the failure");
                AppFrameWork.FWAppObj.FWHost.WriteToDebugLogger(AppFrameWork.DebugModeType.Error, "PD2_CTS_Factory_C1-> GetRequestSequenceMsgs()" + ex);
                return objstatus;
            }
           
        }

        
        /// <summary>
        /// msgV acts as a stage marker, with VDM meaning no PR_Swap seen yet. The stage advances
        /// through PR_SWAP, ACCEPT and a first PS_READY to a second PS_READY. Messages that do not
        /// fit the current stage are ignored instead of ending the scan, and the sender is never
        /// checked. The final stage is mapped to a result on testObj.
        /// </summary>
        public void ValidatePRSwap_DUTSource_DUTInit(List<PDMessage> MsgList, PDTestResult testObj)
        {
            try
            {
                SelvaDex.MsgType msgV = SelvaDex.MsgType.VDM;
                bool PSRdyfound = false;
                for (int index = 0; index < MsgList.Count; index++)
                {
                    PDMessage msg = MsgList[index];
                    if (msgV == SelvaDex.MsgType.VDM)
                    {
                        if (msg.msgType == SelvaDex.MsgType.PR_SWAP)
                            msgV = SelvaDex.MsgType.PR_SWAP;
                    }
                    else if (msgV == SelvaDex.MsgType.PR_SWAP)
                    {
                        if (msg.msgType == SelvaDex.MsgType.ACCEPT)
                            msgV = SelvaDex.MsgType.ACCEPT;
                    }
                    else if (msgV == SelvaDex.MsgType.ACCEPT)
                    {
                        if (msg.msgType == SelvaDex.MsgType.PS_READY)
                            msgV = SelvaDex.MsgType.PS_READY;
                    }
                    else if (msgV == SelvaDex.MsgType.PS_READY)
                    {
                        // Two PS_READY messages after the Accept are needed, and the scan stops at
                        // the second one.
                        if (msg.msgType == SelvaDex.MsgType.PS_READY)
                        {
                            msgV = SelvaDex.MsgType.PS_READY;
                            PSRdyfound = true;
                            break;
                        }
                    }
                }
                // Error is the default. Only a stalled Accept stage yields Fail, and only a second
                // PS_READY yields Pass. No PR_Swap, a stalled PR_Swap and a single PS_READY all
                // stay Error, each with its own description.
                AppFrameWork.TestResult Res = AppFrameWork.TestResult.Result_Error;
                if (msgV == SelvaDex.MsgType.PS_READY)
                {
                    if (PSRdyfound)
                        Res = AppFrameWork.TestResult.Result_Pass;
                    else
                        testObj.TestDesc = "Could not complete Power Role Swap";
                }
                else if (msgV == SelvaDex.MsgType.VDM)
                {
                    testObj.TestDesc = "DUT could not initiate Power Role Swap";
                }
                else if (msgV == SelvaDex.MsgType.ACCEPT)
                {
                    // An Accept without any following PS_READY is recorded as Fail, not Error.
                    Res = AppFrameWork.TestResult.Result_Fail;
                    testObj.TestDesc = "DUT failed to send PS_RDY";
                }
                else if (msgV == SelvaDex.MsgType.PR_SWAP)
                {
                    testObj.TestDesc = "Could not complete Power Role Swap";
                }
                // The result is recorded once, after the description is chosen.
                testObj.UpdateTestResult(Res);
            }
            catch (Exception ex)
            {
                // An exception is logged only, and no test result is recorded.
                AppFrameWork.FWAppObj.FWHost.WriteToDebugLogger(AppFrameWork.DebugModeType.Error, "ComplianceTest : ValidatePRSwap_DUTSource_DUTInit() -> ", ex);
                return;
            }
        }
        /// <summary>
        /// Uses the same stage scan as ValidatePRSwap_DUTSource_DUTInit but maps the final stage
        /// differently. A PR_Swap that never gets an Accept is Fail here, where the DUT-initiated
        /// variant leaves it as Error. Messages that do not fit the current stage are ignored and
        /// the sender is never checked.
        /// </summary>
        public void ValidatePRSwap_DUTSource_TesterInit(List<PDMessage> MsgList, PDTestResult testObj)
        {
            try
            {
                SelvaDex.MsgType msgV = SelvaDex.MsgType.VDM;
                bool PSRdyfound = false;
                for (int index = 0; index < MsgList.Count; index++)
                {
                    PDMessage msg = MsgList[index];
                    if (msgV == SelvaDex.MsgType.VDM)
                    {
                        if (msg.msgType == SelvaDex.MsgType.PR_SWAP)
                            msgV = SelvaDex.MsgType.PR_SWAP;
                    }
                    else if (msgV == SelvaDex.MsgType.PR_SWAP)
                    {
                        if (msg.msgType == SelvaDex.MsgType.ACCEPT)
                            msgV = SelvaDex.MsgType.ACCEPT;
                    }
                    else if (msgV == SelvaDex.MsgType.ACCEPT)
                    {
                        if (msg.msgType == SelvaDex.MsgType.PS_READY)
                            msgV = SelvaDex.MsgType.PS_READY;
                    }
                    else if (msgV == SelvaDex.MsgType.PS_READY)
                    {
                        // Two PS_READY messages after the Accept are needed, and the scan stops at
                        // the second one.
                        if (msg.msgType == SelvaDex.MsgType.PS_READY)
                        {
                            msgV = SelvaDex.MsgType.PS_READY;
                            PSRdyfound = true;
                            break;
                        }
                    }
                }
                // Error is the default. It stays Error when no PR_Swap is seen or when only one
                // PS_READY follows the Accept.
                AppFrameWork.TestResult Res = AppFrameWork.TestResult.Result_Error;
                if (msgV == SelvaDex.MsgType.VDM)
                    testObj.TestDesc = "Tester could not initiate Power Role Swap";
                else if (msgV == SelvaDex.MsgType.ACCEPT)
                {
                    // An Accept without any following PS_READY is recorded as Fail.
                    Res = AppFrameWork.TestResult.Result_Fail;
                    testObj.TestDesc = "DUT failed to send PS_RDY";
                }
                else if (msgV == SelvaDex.MsgType.PR_SWAP)
                {
                    // A PR_Swap with no later Accept is a Fail.
                    Res = AppFrameWork.TestResult.Result_Fail;
                    testObj.TestDesc = "DUT failed to accept Power Role Swap";
                }
                else if (msgV == SelvaDex.MsgType.PS_READY)
                {
                    // Pass needs the second PS_READY. A single PS_READY leaves the result as Error
                    // with a description.
                    if (PSRdyfound)
                        Res = AppFrameWork.TestResult.Result_Pass;
                    else
                        testObj.TestDesc = "Could not complete Power Role Swap";
                }
                testObj.UpdateTestResult(Res);
            }
            catch (Exception ex)
            {
                // An exception is logged only, and no test result is recorded.
                AppFrameWork.FWAppObj.FWHost.WriteToDebugLogger(AppFrameWork.DebugModeType.Error, "ComplianceTest : ValidatePRSwap_DUTSource_TesterInit() -> ", ex);
                return;
            }
        }
    }
}
