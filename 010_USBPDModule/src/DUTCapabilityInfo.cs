/*
 * Runs a capability-discovery session against a USB Power Delivery device or cable through a
 * tester controller, and turns the captured CC-line traffic into VIF capability fields.
 * InitCapabilities picks the port, the device type and the VIFInfo object that is shared through
 * ModuleHelper. ReadCapabilitiesFromUUT then configures the tester, runs role swaps, grouped
 * message sends and VDM discovery, and gathers packets with GetStreamerPackets, CaptureVDM_Packets
 * and InitSOP_GetCaps. validateDUTrev, VerifyPDsupport, ValidateSOP and Validate_chunking_SOP
 * judge the gathered packets, while the UpdateProductCap... helpers decode single messages into
 * VIFInfo_GetCaps or into the UpdateDeviceCapabilities model. pdCtrl, objComm, iDUTrev and
 * SVIDInfolist are shared state, so InitCapabilities must run before ReadCapabilitiesFromUUT, and
 * most steps catch exceptions and only log them.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Windows.Forms;
using SelvaDex;
using BeltaRex;
using NorveVo;
using TestCaseHelper;
using AppFrameWork;
namespace USB_PDModule
{
    /// <summary>
    /// One instance serves one port's discovery run, and its fields are filled in two stages.
    /// InitCapabilities sets the port, the device type and the VIF target. ReadCapabilitiesFromUUT
    /// sets the communication objects. The helpers read both without checking, so they should only
    /// be called after both stages have run.
    /// </summary>
    class DUTCapabilityInfo
    {
        /// <summary>
        /// Set at the start of every ReadCapabilitiesFromUUT call. The capture helpers read the
        /// port message lists and objComm.m_PrevMsgind through it.
        /// </summary>
        PD_TesterCommCfg objComm;
        /// <summary>
        /// The tester controller taken from objComm.objTester. Configuration changes, single
        /// commands and grouped sends in this class go through this object, which some calls reach
        /// directly as objComm.objTester.
        /// </summary>
        PD_Controller pdCtrl;
        /// <summary>
        /// Packet-search helper taken from objComm.objHelper. Validate_chunking_SOP and ValidateSOP
        /// use this field, while other methods reach the same object as objComm.objHelper.
        /// </summary>
        Rev3Helper objHelperclass;
        /// <summary>
        /// Public status flag. It is cleared when the first capture of a device run returns
        /// nothing, and set true again after the revision step. The cable branch leaves it
        /// untouched.
        /// </summary>
        public bool isDUTconnected = true;
        /// <summary>
        /// Selects the stream list: 1 reads GetCCLineMsg and 2 reads GetCCLineMsg_PortB. With any
        /// other value, GetStreamerPackets returns an empty list and the DR_Swap lookups stay null.
        /// InitSOP_GetCaps, ValidateSOP and ConfigureTestCableSelection treat any value other than
        /// 2 as the first port.
        /// </summary>
        int PortIndex = 1;
        /// <summary>
        /// Chooses the discovery path in ReadCapabilitiesFromUUT. UFP_DEVICE also gets the provider
        /// sequence, and CBL_SILKWORM takes the cable path. The remaining types decide the tester's
        /// source or sink role and which swap and fast-role-swap steps run.
        /// </summary>
        USBPDDeviceType m_DevType = USBPDDeviceType.UFP_DEVICE;

        /// <summary>
        /// Target of most decoded fields. It stays null until InitCapabilities runs with port 1 or
        /// 2. The same instance is published through ModuleHelper, so readers elsewhere see the
        /// values written here.
        /// </summary>
        public VIFInfo VIFInfo_GetCaps = null;
        /// <summary>
        /// By default, USB-PD Spec revision is 1, updated once the capabilities are captured
        /// </summary>
        int iDUTrev = 1;

        /// <summary>
        /// Built by CaptureVDM_Packets when a DISCOVER_SVID ACK with PDOs is captured, with one
        /// entry for each SVID that answered DISCOVER_MODES. GetSVIDInfoCnt and
        /// UpdateProductCapSVIDFromFW read its Count, so they rely on that capture having happened.
        /// </summary>
        List<PD_VI_SVIDInfo> SVIDInfolist = null;

        /// <summary>
        /// Comparison model, replaced at the start of each ReadCapabilitiesFromUUT call.
        /// validateDUTrev, VerifyPDsupport, Validate_chunking_SOP and Update_PD_Spec_Rev_Cable_UUT
        /// push status and enum elements into it. At the end of a run it receives the whole port
        /// message list.
        /// </summary>
        UpdateDeviceCapabilities objUpdDevCapsModel = null;

        /// <summary>
        /// Leaves every field at its initializer; InitCapabilities has to be called before any
        /// capture.
        /// </summary>
        public DUTCapabilityInfo()
        {
        }

        /// <summary>
        /// Call this function before invoking GetCaps.. functions, to initialize the required variables.
        /// </summary>
        /// <param name="portSelected"></param>
        public void InitCapabilities(int portSelected)
        {
            // Stored first, so every later port-specific read uses the caller's port.
            PortIndex = portSelected;
            // Port 1 keeps this device type; port 2 replaces it with the second port's type
            // further down.
            m_DevType = ModuleHelper.DUTType;
            // A port other than 1 or 2 only updates PortIndex and m_DevType. VIFInfo_GetCaps is
            // left as it was, which is null on a fresh instance.
            if (portSelected == 1)
            {
                VIFInfo_GetCaps = new VIFInfo();
                // A new VIFInfo is created on every call, so capabilities from an earlier run on
                // this port are dropped. ModuleHelper is pointed at the same object the update
                // helpers write into.
                ModuleHelper.VIFInfo_GetCaps_Port1 = VIFInfo_GetCaps;
            }
            else if (portSelected == 2)
            {
                VIFInfo_GetCaps = new VIFInfo();
                ModuleHelper.VIFInfo_GetCaps_Port2 = VIFInfo_GetCaps;
                m_DevType = ModuleHelper.DUTType_P2;
            }
        }

        /// <summary>
        /// Sends four extended messages as one group. Each has a single payload word and 2000 ms
        /// transmit and expected-receive timers, and the third header argument alternates between 1
        /// and 0. After loading the group it waits 5 s and reads all packets. It is only reached
        /// from PD3 branches, and exceptions are logged, not rethrown, so the caller carries on
        /// with whatever was captured.
        /// </summary>
        private void EPRSRC_SNK_Cap_Grup_Cmd_Seq(PD_TesterCommCfg objCom)
        {
            try
            {
                FWAppObj.FWHost.WriteToDebugLogger(AppFrameWork.DebugModeType.Developement, "EPR Get SRC and SNK Grup Cmd Initiation");
                // Messages are added to msgList in the order they are built here, and the whole
                // list travels together into ConfigGroupMsgs.
                FwMsgGrp msgGrp = new FwMsgGrp();
                msgGrp.cfgType = FwMsgCfgType.TX;
                FwMsgCfg msg = new FwMsgCfg(true, true);
                msg.UpdateHeader(MsgType.Extended, 2, 1, true);
                msg.UpdatePayload(new List<uint> { 0x18002 });
                msg.RxExpTimer = 2000;
                msg.TxTimer = 2000;
                msgGrp.msgList.Add(msg);
                msg = new FwMsgCfg(true, true);
                msg.UpdateHeader(MsgType.Extended, 2, 0, true);
                msg.UpdatePayload(new List<uint> { 0x10002 });
                msg.RxExpTimer = 2000;
                msg.TxTimer = 2000;
                msgGrp.msgList.Add(msg);
                msg = new FwMsgCfg(true, true);
                msg.UpdateHeader(MsgType.Extended, 2, 1, true);
                msg.UpdatePayload(new List<uint> { 0x28002 });
                msg.RxExpTimer = 2000;
                msg.TxTimer = 2000;
                msgGrp.msgList.Add(msg);
                msg = new FwMsgCfg(true, true);
                msg.UpdateHeader(MsgType.Extended, 2, 0, true);
                msg.UpdatePayload(new List<uint> { 0x20002 });
                msg.RxExpTimer = 2000;
                msg.TxTimer = 2000;
                msgGrp.msgList.Add(msg);

                // Every grouped send in this class loads the group with ConfigGroupMsgs and then
                // sets SendHardResetOnError straight after; keep that pairing and order when
                // adding a new group.
                pdCtrl.ConfigGroupMsgs(msgGrp, FwMsgGroupCategory.Normal);
                pdCtrl.SetControllerConfiguration(ControllerConfigEnum.SendHardResetOnError);
                //variable wait
                objCom.WaitFor(5000);
                //get response packets
                objCom.Read_All_Packets_Dynamic_Delay(360, 30);
            }
            catch (Exception ex)
            {
                // Only logged; the caller learns of the failure only through the packets it
                // captures later.
                FWAppObj.FWHost.WriteToDebugLogger(AppFrameWork.DebugModeType.Developement, "EPRSRC_SNK_Cap_Grup_Cmd_Seq()" + ex);
            }
        }

        /// <summary>
        /// Sends the provider capability request sequence to the UUT.
        /// </summary>
        /// <param name="objCom"></param>
        private void ReadProviderCapabilitiesFromUUT(PD_TesterCommCfg objCom)
        {
            // Tester communication is enabled while the three mode switches run, disabled while
            // the group is built from SendCommand buffers, and enabled again just before the group
            // is loaded. With three 5 s waits, this preamble alone takes 15 s.
            pdCtrl.IsTesterCommEn = true;
            pdCtrl.SetControllerConfiguration(ControllerConfigEnum.SendProviderRDO);
            objCom.WaitFor(5000);
            ControllerConfigEnum modeToSet = ControllerConfigEnum.SinkMode;
            pdCtrl.SetControllerConfiguration(modeToSet);
            objCom.WaitFor(5000);
            pdCtrl.SetControllerConfiguration(ControllerConfigEnum.LoopbackMode);
            objCom.WaitFor(5000);
            pdCtrl.IsTesterCommEn = false;
            try
            {
                FWAppObj.FWHost.WriteToDebugLogger(AppFrameWork.DebugModeType.Developement, "Read Provider Capabilities Group Command Initiation");
                FwMsgGrp msgGrp = new FwMsgGrp();

                msgGrp.cfgType = FwMsgCfgType.TX;
                FwMsgCfg messageBlock = new FwMsgCfg(true, true, SOP_TYPE.SOP, true);

                pdCtrl.SendCommand(new PDCommandParameter(MsgType.Vendor_Define_Extended, SOP_TYPE.SOP, VDM_CMD.INITIATOR));
                // SendCommand fills pdCtrl.m_databuffer_PDC. Each copy is taken right after its
                // own SendCommand so the copied bytes belong to that command; moving a copy below
                // the next SendCommand would change what the group carries.
                messageBlock.MsgHdrPld.AddRange(pdCtrl.m_databuffer_PDC);
                messageBlock.TxTimer = 500;
                msgGrp.msgList.Add(messageBlock);
                messageBlock = new FwMsgCfg(true, true, SOP_TYPE.SOP, true);
                pdCtrl.SendCommand(new PDCommandParameter(MsgType.Control, SOP_TYPE.SOP, VDM_CMD.INITIATOR, 0));
                messageBlock.MsgHdrPld.AddRange(pdCtrl.m_databuffer_PDC);
                messageBlock.TxTimer = 500;
                msgGrp.msgList.Add(messageBlock);
                messageBlock = new FwMsgCfg(true, true, SOP_TYPE.SOP, true);
                pdCtrl.SendCommand(new PDCommandParameter(MsgType.Get_PPS_Status_Response, SOP_TYPE.SOP, VDM_CMD.INITIATOR, 0));
                messageBlock.MsgHdrPld.AddRange(pdCtrl.m_databuffer_PDC);
                messageBlock.TxTimer = 500;
                msgGrp.msgList.Add(messageBlock);
                messageBlock = new FwMsgCfg(true, true, SOP_TYPE.SOP, true);
                pdCtrl.SendCommand(new PDCommandParameter(MsgType.Battery_Status_Response, SOP_TYPE.SOP, VDM_CMD.INITIATOR, 0));
                messageBlock.MsgHdrPld.AddRange(pdCtrl.m_databuffer_PDC);
                messageBlock.TxTimer = 500;
                msgGrp.msgList.Add(messageBlock);
                // From here on, messages are built from header arguments alone, without payload.
                // The first two pass fixed values where the later ones pass iDUTrev. This sequence
                // runs before validateDUTrev within a ReadCapabilitiesFromUUT call, so iDUTrev
                // here still holds 1 or the value from an earlier run.
                messageBlock = new FwMsgCfg(true, true);
                messageBlock.UpdateHeader(MsgType.DR_Swap, 1, 0, false);
                msgGrp.msgList.Add(messageBlock);
                messageBlock = new FwMsgCfg(true, true);
                messageBlock.UpdateHeader(MsgType.PPS_Status, 2, 0, false);
                msgGrp.msgList.Add(messageBlock);
                messageBlock = new FwMsgCfg(true, true);
                messageBlock.UpdateHeader(MsgType.Get_Sink_Cap_Extended, iDUTrev, 0, false);
                messageBlock.TxTimer = 500;
                msgGrp.msgList.Add(messageBlock);
                messageBlock = new FwMsgCfg(true, true);
                messageBlock.UpdateHeader(MsgType.Source_Cap_Extended, iDUTrev, 0, false);
                messageBlock.TxTimer = 500;
                msgGrp.msgList.Add(messageBlock);
                messageBlock = new FwMsgCfg(true, true);
                messageBlock.UpdateHeader(MsgType.VCONN_Swap, iDUTrev, 0, false);
                messageBlock.TxTimer = 500;
                msgGrp.msgList.Add(messageBlock);
                messageBlock = new FwMsgCfg(true, true);
                messageBlock.UpdateHeader(MsgType.Get_Battery_Status, iDUTrev, 1, true);
                messageBlock.TxTimer = 500;
                msgGrp.msgList.Add(messageBlock);
                messageBlock = new FwMsgCfg(true, true);
                messageBlock.UpdateHeader(MsgType.Battery_Status, iDUTrev, 1, true);
                messageBlock.TxTimer = 500;
                msgGrp.msgList.Add(messageBlock);
                messageBlock = new FwMsgCfg(true, true);
                messageBlock.UpdateHeader(MsgType.Manufacturer_Info_Get, iDUTrev, 1, true);
                messageBlock.TxTimer = 500;
                msgGrp.msgList.Add(messageBlock);
                pdCtrl.IsTesterCommEn = true;

                // Twelve messages are loaded here. The read that follows passes (600, 40), larger
                // than the (360, 30) used after the smaller exchanges elsewhere in this class.
                pdCtrl.ConfigGroupMsgs(msgGrp, FwMsgGroupCategory.Normal);
                pdCtrl.SetControllerConfiguration(ControllerConfigEnum.SendHardResetOnError);
                //variable wait
                objCom.WaitFor(5000);
                //get response packets
                objCom.Read_All_Packets_Dynamic_Delay(600, 40);
            }
            catch (Exception ex)
            {
                // Covers only group building and sending. The mode switches at the top of the
                // method run before this try, so their exceptions reach ReadCapabilitiesFromUUT's
                // own handler.
                FWAppObj.FWHost.WriteToDebugLogger(AppFrameWork.DebugModeType.Developement, "ReadProviderCapabilitiesFromUUT()" + ex);
            }
        }

        /// <summary>
        /// Reads the Provider/Consumer capabilities at controller port
        /// </summary>
        /// <param name="objCom"></param>
        /// <param name="iPortInd"></param>
        /// <param name="strFilesaveDesc"> description is addend to existing file names, if provided </param>
        /// <returns></returns>
        public bool ReadCapabilitiesFromUUT(PD_TesterCommCfg objCom, int iPortInd, TestCaseDetails objtestCaseDetail, string strFilesaveDesc = "")
        {

            // Starts true and is cleared only when no packets are captured. Exceptions later in
            // the run are logged but still return true; stop requests return false directly.
            bool bRetval = true; //by default, valid response
            // Created before the try, so the model exists even if the configuration below throws.
            // It uses the caller's iPortInd, which can differ from the PortIndex set by
            // InitCapabilities.
            objUpdDevCapsModel = new UpdateDeviceCapabilities(iPortInd);
            try
            {
                #region configure the base configuration
                // These three assignments give every later helper its tester and packet-search
                // objects, so they must stay ahead of any capture call.
                objComm = objCom;
                pdCtrl = objComm.objTester;
                objHelperclass = objComm.objHelper;
                // Until the device's revision is known, the tester uses a fixed message revision
                // and a fixed GoodCRC setting. The device branch replaces both after
                // validateDUTrev; the cable branch keeps these.
                pdCtrl.SetTesterMsgRevNum(2, false);
                pdCtrl.SetControllerConfiguration(ControllerConfigEnum.SOP_Retain_CC_State);
                pdCtrl.Configure_GoodCRC_SpecRev(0);
                // Collects every packet slice read during this run. The revision, PD-support and
                // chunking checks look at this list, while the final model update reads the stream
                // server's whole port list instead.
                List<PDMessage> lsPDPackets = new List<PDMessage>();
                if (m_DevType == USBPDDeviceType.UFP_DEVICE)
                {
                    ReadProviderCapabilitiesFromUUT(objCom);
                }
                #endregion
                // CBL_SILKWORM skips role setup and goes to the cable branch, which runs discovery
                // on SOP' rather than SOP.
                if (m_DevType != USBPDDeviceType.CBL_SILKWORM)
                {
                    #region Set local caps, swap roles and capture the device's messages
                    pdCtrl.SetTesterUnChkExdMsgSupport(0, false, true);
                    pdCtrl.SetControllerConfiguration(ControllerConfigEnum.SendProviderRDO);
                    // The tester takes the sink role by default and becomes the source for the
                    // four listed types. That choice later decides how validateDUTrev searches for
                    // the Source_Cap/Request pair.
                    ControllerConfigEnum modeToSet = ControllerConfigEnum.SinkMode;
                    if (m_DevType == USBPDDeviceType.Consumer_Only
                        || m_DevType == USBPDDeviceType.PWR_DFP
                        || m_DevType == USBPDDeviceType.PWR_DRP
                        || m_DevType == USBPDDeviceType.USB3_2_DEVICE)
                    {
                        modeToSet = ControllerConfigEnum.SourceMode;
                    }
                    // Each StopRunSequence check returns false at once. This skips the
                    // RxBeforeSending and SetPDMMode(false, false) calls after the catch block, so
                    // the tester stays in whatever mode it had reached.
                    if (FWAppObj.FWHost.StopRunSequence) return false;

                    List<PowerProfile> profiles = new List<PowerProfile>();
                    // Before any contract, the tester advertises a single Fixed profile built from
                    // 5 and 0.1; the source and sink capability calls that follow pass further
                    // fixed numbers.
                    profiles.Add(new PowerProfile(5,
                        0.1,
                        true,
                        PowerSupplyType.Fixed,
                        0,
                        ProgrammablePowerSupplyType.None,
                        0));
                    pdCtrl.SetSourceCapabilities(profiles, 5, 0.1, 5, 2, 5, 3);
                    pdCtrl.SetSinkCapabilities(1, 5, 0.1, 0, 0, 0, 0);

                    pdCtrl.SetControllerConfiguration(ControllerConfigEnum.SOP_RETAIN);
                    // Acceptance of power-role, VCONN and data-role swaps is configured before the
                    // mode switch, so these responses are already in place when the device starts
                    // negotiating.
                    pdCtrl.SendPRSwap(PR_SWAP_ENUM.ACCEPT, false, false);

                    pdCtrl.SendVCONNSwap(VCONN_SWAP_ENUM.ACCEPT, false, false);
                    objCom.WaitFor(50);
                    if (modeToSet == ControllerConfigEnum.SourceMode)
                        pdCtrl.SendDRSwap(DR_SWAP_ENUM.ACCEPT);
                    else
                        pdCtrl.SendDRSwap(DR_SWAP_ENUM.ACCEPT);
                    pdCtrl.SetControllerConfiguration(modeToSet);
                    objCom.WaitFor(50);
                    // Passes 1 regardless of PortIndex, as do the other GetMsgCount calls in this
                    // class except the one in InitSOP_GetCaps. The slices later taken by
                    // GetStreamerPackets start at objComm.m_PrevMsgind.
                    objComm.GetMsgCount(1);
                    if (FWAppObj.FWHost.StopRunSequence) return false;
                    // Decides, from the per-port Ra setting, whether the tester presents a cable
                    // on its receive side before loopback starts.
                    ConfigureTestCableSelection();
                    // PDM mode is enabled only for PD3 applications; the closing call after the
                    // catch block turns it off again on normal completion.
                    if (FWAppObj.FWHost.ApplicationType == AppType.PD3)
                    {
                        pdCtrl.SetPDMMode(true, true);
                        objCom.WaitFor(2000);
                    }
                    // Loopback mode plus a 3 s wait comes before the first capture, which asks
                    // GetStreamerPackets for at least 8 packets.
                    pdCtrl.SetControllerConfiguration(ControllerConfigEnum.LoopbackMode);
                    objCom.WaitFor(3000);
                    if (FWAppObj.FWHost.StopRunSequence) return false;
                    lsPDPackets.AddRange(GetStreamerPackets(8));

                    // Waits in 500 ms steps, at most five times, while the first capture is empty,
                    // which adds up to 2.5 s.
                    int wcount = 0;
                    while (lsPDPackets.Count == 0 && wcount < 5)
                    {
                        objComm.WaitFor(500);
                        wcount++;
                    }
                    // The result row is named from the DeclaredName of the tester origin and of
                    // the chosen mode, so sink-mode and source-mode runs produce differently named
                    // rows.
                    PDTestResult PDtstresult = new PDTestResult
                        ($"{OriginType.Tester.DeclaredName()} as {modeToSet.DeclaredName()}", "");


                    // Runs before the empty-list check, so the PdSupport status is recorded, and
                    // the support prompt may be shown, even when nothing was captured.
                    VerifyPDsupport(lsPDPackets);
                    // With no packets the run ends here. It shows a prompt, marks the device
                    // disconnected, adds an Incomplete row and returns false, again without the
                    // closing controller calls.
                    if (lsPDPackets.Count <= 0)
                    {
                        string strMsg = "Could not capture the PD protocol transactions, verify the test setup and retry.";
                        FWAppObj.FWHost.ShowMessage(strMsg, ModuleHelper.AppName,
                            MessageBoxButtons.OK, MessageBoxIcon.Asterisk, MessageBoxDefaultButton.Button1,
                            MessageBoxOptions.DefaultDesktopOnly, false);
                        isDUTconnected = false;
                        bRetval = false;
                        PDtstresult.UpdateTestResult(TestResult.Incomplete);
                        PDtstresult.UpdateTestDesc(strMsg);
                        objtestCaseDetail.TestResultObject.AddTest(PDtstresult);
                        return bRetval;
                    }
                    string strSpecRevDesc = "";
                    // validateDUTrev returns 1 when no matching Source_Cap/Request is found. A
                    // device that never negotiated is therefore treated as revision 1 in every
                    // later header built from iDUTrev.
                    iDUTrev = validateDUTrev(lsPDPackets, modeToSet, out strSpecRevDesc);
                    PDtstresult.UpdateTestResult(TestResult.NA);
                    PDtstresult.UpdateTestDesc($"Detected {OriginType.Device.DeclaredName()}'s PD specification version :{strSpecRevDesc}\n");
                    objtestCaseDetail.TestResultObject.AddTest(PDtstresult);

                    isDUTconnected = true;
                    // Only now does the tester switch its message revision to the device's. The
                    // Enter_Mode response setting follows before any VDM traffic.
                    pdCtrl.SetTesterMsgRevNum(iDUTrev, true);
                    pdCtrl.Configure_GoodCRC_SpecRev(1);
                    pdCtrl.ConfigureDpAltModeVDM_Enter_Mode_Resp(0xFF01, false);
                    // Types other than UFP_DEVICE and USB2_0_DEVICE take this path:
                    // Get_Sink_Cap_Extended, the PD3 EPR group, VDM discovery, then the DR_Swap
                    // checks. The else branch serves UFP_DEVICE and USB2_0_DEVICE in a different
                    // order.
                    if (m_DevType != USBPDDeviceType.UFP_DEVICE && m_DevType != USBPDDeviceType.USB2_0_DEVICE)
                    {
                        pdCtrl.SendCommand(new PDCommandParameter(MsgType.Vendor_Define_Extended, SOP_TYPE.SOP, VDM_CMD.INITIATOR, 0));
                        objComm.GetMsgCount(1);
                        FwMsgGrp msggrp = new FwMsgGrp();
                        msggrp.cfgType = FwMsgCfgType.TX;
                        FwMsgCfg msg = new FwMsgCfg(true, true);
                        // A one-message group that passes iDUTrev, so its header follows the
                        // revision just detected.
                        msg.UpdateHeader(MsgType.Get_Sink_Cap_Extended, iDUTrev, 0, false);
                        msggrp.msgList.Add(msg);
                        pdCtrl.ConfigGroupMsgs(msggrp);
                        pdCtrl.SetControllerConfiguration(ControllerConfigEnum.SendHardResetOnError);
                        lsPDPackets.AddRange(GetStreamerPackets(2));
                        objComm.GetMsgCount(1);
                        if (FWAppObj.FWHost.StopRunSequence) return false;

                        if (FWAppObj.FWHost.ApplicationType == AppType.PD3)
                        {
                            // PD3 only. Here the EPR requests follow the sink-extended request; in
                            // the other branch they are the first thing sent.
                            EPRSRC_SNK_Cap_Grup_Cmd_Seq(objCom);
                        }

                        // Discovery runs on SOP with the detected revision and refills
                        // SVIDInfolist when SVIDs answer.
                        lsPDPackets.AddRange(CaptureVDM_Packets());

                        // Searches the port's full CC list for a DR_Swap that matches respEx. If
                        // none is found, the tester sends its own DR_Swap and bExVdmBussyExp
                        // becomes true, which inverts the boolean given to the two patterns built
                        // next.
                        ValidateMsgSeq respEx = new ValidateMsgSeq(MsgType.DR_Swap, true, 0, SOP_TYPE.SOP);
                        PDMessage EnterResp = null;
                        if (PortIndex == 1)
                            EnterResp = objComm.objHelper.Get_PDMessage(objComm.m_StrmSrv.GetCCLineMsg, respEx);
                        else if (PortIndex == 2)
                            EnterResp = objComm.objHelper.Get_PDMessage(objComm.m_StrmSrv.GetCCLineMsg_PortB, respEx);
                        bool bExVdmBussyExp = false;
                        if (EnterResp == null)
                        {
                            bExVdmBussyExp = true;
                            FwMsgGrp msggrp1 = new FwMsgGrp();
                            msggrp1.cfgType = FwMsgCfgType.TX;
                            FwMsgCfg msg1 = new FwMsgCfg(true, true);
                            msg1.UpdateHeader(MsgType.DR_Swap, iDUTrev, 0, false);
                            msggrp1.msgList.Add(msg1);
                            pdCtrl.ConfigGroupMsgs(msggrp1);
                            pdCtrl.SetControllerConfiguration(ControllerConfigEnum.SendHardResetOnError);
                            if (FWAppObj.FWHost.StopRunSequence) return false;
                            objCom.WaitFor(2000);
                            lsPDPackets.AddRange(GetStreamerPackets(2));
                        }
                        // With the flag set, the DR_Swap and Accept patterns swap their boolean
                        // arguments, and the Accept is searched for after the DR_Swap. Example: no
                        // DR_Swap found earlier gives respEx(true) and vdmresex(false).
                        respEx = new ValidateMsgSeq(MsgType.DR_Swap, bExVdmBussyExp, 0, SOP_TYPE.SOP);
                        ValidateMsgSeq vdmresex = new ValidateMsgSeq(MsgType.Accept, !bExVdmBussyExp, 0, SOP_TYPE.SOP);
                        PDMessage vdmresp = null;
                        if (PortIndex == 1)
                            vdmresp = objComm.objHelper.Get_PDMessage(objComm.m_StrmSrv.GetCCLineMsg, vdmresex, SOP_TYPE.SOP, respEx);
                        else if (PortIndex == 2)
                            vdmresp = objComm.objHelper.Get_PDMessage(objComm.m_StrmSrv.GetCCLineMsg_PortB, vdmresex, SOP_TYPE.SOP, respEx);
                        // A matching Accept makes the tester send one more DR_Swap and capture
                        // again, so up to two tester DR_Swaps can go out in this branch.
                        if (vdmresp != null)
                        {
                            FwMsgGrp msggrp1 = new FwMsgGrp();
                            msggrp1.cfgType = FwMsgCfgType.TX;
                            FwMsgCfg msg1 = new FwMsgCfg(true, true);
                            msg1.UpdateHeader(MsgType.DR_Swap, iDUTrev, 0, false);
                            msggrp1.msgList.Add(msg1);
                            pdCtrl.ConfigGroupMsgs(msggrp1);
                            pdCtrl.SetControllerConfiguration(ControllerConfigEnum.SendHardResetOnError);
                            if (FWAppObj.FWHost.StopRunSequence) return false;
                            objCom.WaitFor(2000);
                            lsPDPackets.AddRange(GetStreamerPackets(2));
                        }
                        // When iDUTrev is 2, the chunking probe runs: a group from
                        // Config_Chunking_Implemented_SOP, a fixed 6 s sleep, then
                        // Validate_chunking_SOP over everything collected so far.
                        if (iDUTrev == 2)
                        {
                            objComm.GetMsgCount(1);
                            FwMsgGrp grp = Config_Chunking_Implemented_SOP(modeToSet, SOP_TYPE.SOP);
                            grp.cfgType = FwMsgCfgType.TX;
                            pdCtrl.ConfigGroupMsgs(grp);
                            pdCtrl.SetControllerConfiguration(ControllerConfigEnum.SendHardResetOnError);
                            System.Threading.Thread.Sleep(6000);
                            lsPDPackets.AddRange(GetStreamerPackets(4));
                            Validate_chunking_SOP(lsPDPackets);
                            objComm.GetMsgCount(1);
                            // The test configuration is reset before the port-level
                            // Battery_Status_Response command. The manufacturer-info group, with
                            // the security request appended, follows it.
                            pdCtrl.SetControllerConfiguration(ControllerConfigEnum.ResetTestConfig);
                            System.Threading.Thread.Sleep(500);
                            //do port level chunking sends SOP.:
                            pdCtrl.SendCommand(new PDCommandParameter(MsgType.Battery_Status_Response, SOP_TYPE.SOP, VDM_CMD.INITIATOR));
                            lsPDPackets.AddRange(GetStreamerPackets(4));
                            objComm.GetMsgCount(1);
                            // SendManufacturerInfo's two requests and SendSecurityMessage's
                            // request travel as one group of three messages.
                            FwMsgGrp grp1 = SendManufacturerInfo();
                            grp1.msgList.Add(SendSecurityMessage());
                            grp1.cfgType = FwMsgCfgType.TX;
                            pdCtrl.ConfigGroupMsgs(grp1);
                            pdCtrl.SetControllerConfiguration(ControllerConfigEnum.SendHardResetOnError);
                            lsPDPackets.AddRange(GetStreamerPackets(2));
                        }
                        //if device is PWR_DRP -> Make the device to "source" using PR_Swap
                        if (m_DevType == USBPDDeviceType.PWR_DRP)
                        {
                            objComm.GetMsgCount(1);
                            // PS_RDY is configured for both the normal and the hard-reset case
                            // before any swap. The tester then sets PR_Swap rejection, initiates a
                            // PR_Swap itself, and sleeps 2 s before capturing.
                            pdCtrl.Config_PS_RDY(PS_RDY_Type.Normal, true, true, 100, true, true);
                            pdCtrl.Config_PS_RDY(PS_RDY_Type.Hard_Reset, true, true, 100, true, true);
                            pdCtrl.SendPRSwap(PR_SWAP_ENUM.REJECT, false, false);
                            pdCtrl.SendPRSwap(PR_SWAP_ENUM.INITIATOR, false, false);
                            if (FWAppObj.FWHost.StopRunSequence) return false;

                            System.Threading.Thread.Sleep(2000);

                            lsPDPackets.AddRange(GetStreamerPackets(2));
                        }
                    }
                    else
                    {
                        // UFP_DEVICE and USB2_0_DEVICE path. On PD3 the EPR group goes first, then
                        // a VDM command; USB2_0_DEVICE alone also gets a Get_Sink_Cap_Extended
                        // command.
                        if (FWAppObj.FWHost.ApplicationType == AppType.PD3)
                        {
                            EPRSRC_SNK_Cap_Grup_Cmd_Seq(objCom);
                        }
                        objComm.GetMsgCount(1);
                        pdCtrl.SendCommand(new PDCommandParameter(MsgType.Vendor_Define_Extended, SOP_TYPE.SOP, VDM_CMD.INITIATOR));
                        if (m_DevType == USBPDDeviceType.USB2_0_DEVICE)
                            pdCtrl.SendCommand(new PDCommandParameter(MsgType.Get_Sink_Cap_Extended, SOP_TYPE.SOP, VDM_CMD.INITIATOR));
                        if (FWAppObj.FWHost.StopRunSequence) return false;
                        lsPDPackets.AddRange(GetStreamerPackets(2));
                        ValidateMsgSeq respEx = new ValidateMsgSeq(MsgType.DR_Swap, true, 0, SOP_TYPE.SOP);
                        PDMessage EnterResp = null;
                        if (PortIndex == 1)
                            EnterResp = objComm.objHelper.Get_PDMessage(objComm.m_StrmSrv.GetCCLineMsg, respEx);
                        else if (PortIndex == 2)
                            EnterResp = objComm.objHelper.Get_PDMessage(objComm.m_StrmSrv.GetCCLineMsg_PortB, respEx);
                        bool bExVdmBussyExp = false;
                        if (EnterResp == null)
                        {
                            bExVdmBussyExp = true;

                            FwMsgGrp msggrp = new FwMsgGrp();
                            msggrp.cfgType = FwMsgCfgType.TX;
                            FwMsgCfg msg = new FwMsgCfg(true, true);
                            msg.UpdateHeader(MsgType.DR_Swap, iDUTrev, 0, false);
                            msggrp.msgList.Add(msg);
                            pdCtrl.ConfigGroupMsgs(msggrp);
                            pdCtrl.SetControllerConfiguration(ControllerConfigEnum.SendHardResetOnError);
                            if (FWAppObj.FWHost.StopRunSequence) return false;
                            System.Threading.Thread.Sleep(2000);
                            lsPDPackets.AddRange(GetStreamerPackets(2));
                        }
                        respEx = new ValidateMsgSeq(MsgType.DR_Swap, bExVdmBussyExp, 0, SOP_TYPE.SOP);
                        ValidateMsgSeq vdmresex = new ValidateMsgSeq(MsgType.Accept, !bExVdmBussyExp, 0, SOP_TYPE.SOP);
                        PDMessage vdmresp = null;
                        if (PortIndex == 1)
                            vdmresp = objComm.objHelper.Get_PDMessage(objComm.m_StrmSrv.GetCCLineMsg, vdmresex, SOP_TYPE.SOP, respEx);
                        else if (PortIndex == 2)
                            vdmresp = objComm.objHelper.Get_PDMessage(objComm.m_StrmSrv.GetCCLineMsg_PortB, vdmresex, SOP_TYPE.SOP, respEx);
                        // In this branch VDM discovery runs only after a matching Accept, whereas
                        // the other branch runs it before the DR_Swap checks without condition.
                        if (vdmresp != null)
                        {
                            lsPDPackets.AddRange(CaptureVDM_Packets());
                            FwMsgGrp msggrp = new FwMsgGrp();
                            msggrp.cfgType = FwMsgCfgType.TX;
                            FwMsgCfg msg = new FwMsgCfg(true, true);
                            msg.UpdateHeader(MsgType.DR_Swap, iDUTrev, 0, false);
                            msggrp.msgList.Add(msg);
                            pdCtrl.ConfigGroupMsgs(msggrp);
                            pdCtrl.SetControllerConfiguration(ControllerConfigEnum.SendHardResetOnError);
                            if (FWAppObj.FWHost.StopRunSequence) return false;
                            System.Threading.Thread.Sleep(2000);
                            lsPDPackets.AddRange(GetStreamerPackets(2));
                        }
                        // Probes Get_Source_Cap on all five SOP types and keeps the packets;
                        // ValidateSOP is not run on this path.
                        lsPDPackets.AddRange(InitSOP_GetCaps());
                        pdCtrl.SendCommand(new PDCommandParameter(MsgType.Get_Sink_Cap, SOP_TYPE.SOP, VDM_CMD.INITIATOR));
                        objComm.WaitFor(2000);
                        // The same revision-2 step as the other branch but without the chunking
                        // group, with a 500 ms wait after the reset.
                        if (iDUTrev == 2)
                        {
                            pdCtrl.SetControllerConfiguration(ControllerConfigEnum.ResetTestConfig);
                            objComm.WaitFor(500);
                            //do port level chunking sends SOP.:
                            pdCtrl.SendCommand(new PDCommandParameter(MsgType.Battery_Status_Response, SOP_TYPE.SOP, VDM_CMD.INITIATOR));
                            lsPDPackets.AddRange(GetStreamerPackets(4));
                            objComm.GetMsgCount(1);
                            FwMsgGrp grp1 = SendManufacturerInfo();
                            grp1.msgList.Add(SendSecurityMessage());
                            grp1.cfgType = FwMsgCfgType.TX;
                            pdCtrl.ConfigGroupMsgs(grp1);
                            pdCtrl.SetControllerConfiguration(ControllerConfigEnum.SendHardResetOnError);
                            lsPDPackets.AddRange(GetStreamerPackets(4));
                        }

                    }
                    //1. Transmit FR_Swap signal
                    //& Rx corresponing messages for 15secs
                    if (m_DevType == USBPDDeviceType.USB2_0_DEVICE
                        || m_DevType == USBPDDeviceType.USB3_2_DEVICE
                        || m_DevType == USBPDDeviceType.PWR_DRP)
                    {
                        // Together with GetStreamerPackets' own waits, the 15 s wait makes this
                        // the longest single step of a device run. The PR_Swap that follows is
                        // initiated by the tester.
                        pdCtrl.FRS_Signal_Init();
                        objComm.WaitFor(15000);
                        lsPDPackets.AddRange(GetStreamerPackets(4));
                        //1. request provider to be source.
                        pdCtrl.SendPRSwap(PR_SWAP_ENUM.INITIATOR, false, false);
                        objComm.WaitFor(1500);
                        lsPDPackets.AddRange(GetStreamerPackets(4));
                    }

                    // USB3_2 devices get a second pass with the tester as sink. Swaps are
                    // re-armed, DR_Swap is rejected, the cable is configured again and loopback is
                    // restarted, so the device's behaviour in the other role is captured too.
                    if (m_DevType == USBPDDeviceType.USB3_2_DEVICE)
                    {
                        objComm.GetMsgCount(1);
                        pdCtrl.SetControllerConfiguration(ControllerConfigEnum.SendProviderRDO);
                        modeToSet = ControllerConfigEnum.SinkMode;
                        pdCtrl.SendPRSwap(PR_SWAP_ENUM.ACCEPT, false, false);
                        pdCtrl.SendVCONNSwap(VCONN_SWAP_ENUM.ACCEPT, false, false);
                        if (FWAppObj.FWHost.StopRunSequence) return false;
                        objComm.WaitFor(1000);
                        pdCtrl.SendDRSwap(DR_SWAP_ENUM.REJECT);
                        pdCtrl.SetControllerConfiguration(modeToSet);
                        if (FWAppObj.FWHost.StopRunSequence) return false;
                        objComm.WaitFor(1000);

                        ConfigureTestCableSelection();
                        pdCtrl.SetControllerConfiguration(ControllerConfigEnum.LoopbackMode);
                        if (FWAppObj.FWHost.StopRunSequence) return false;
                        objComm.WaitFor(1000);
                        // This slice is also kept separately in msglist. Only its count decides
                        // whether the second result row gets the revision check or is marked
                        // Failed.
                        List<PDMessage> msglist = GetStreamerPackets(8);
                        lsPDPackets.AddRange(msglist);
                        pdCtrl.SendDRSwap(DR_SWAP_ENUM.INITIATOR);

                        objComm.WaitFor(2000);
                        // Checks the cable settings of both ports regardless of PortIndex. Any of
                        // the four listed cables on either port triggers the extra Get_Source_Cap
                        // probe and a Get_Sink_Cap.
                        if (ModuleHelper.TestCable_P1 == TestCable.PWRC_SSTX_DUMB ||
                            ModuleHelper.TestCable_P1 == TestCable.PWRC_USB_SOP ||
                            ModuleHelper.TestCable_P1 == TestCable.PWR_CBL_SK_NOSRSPT ||
                            ModuleHelper.TestCable_P1 == TestCable.PWR_CBL_VPD_DUMB ||
                            ModuleHelper.TestCable_P2 == TestCable.PWRC_SSTX_DUMB ||
                            ModuleHelper.TestCable_P2 == TestCable.PWRC_USB_SOP ||
                            ModuleHelper.TestCable_P2 == TestCable.PWR_CBL_SK_NOSRSPT ||
                            ModuleHelper.TestCable_P2 == TestCable.PWR_CBL_VPD_DUMB)
                        {
                            lsPDPackets.AddRange(InitSOP_GetCaps());
                            pdCtrl.SendCommand(new PDCommandParameter(MsgType.Get_Sink_Cap, SOP_TYPE.SOP, VDM_CMD.INITIATOR));
                            objComm.WaitFor(2000);
                        }
                        //1.request DUT to be sink.
                        pdCtrl.SendPRSwap(PR_SWAP_ENUM.INITIATOR, false, false);
                        objComm.WaitFor(1500);
                        lsPDPackets.AddRange(GetStreamerPackets(6));
                        PDTestResult PDtstresult1 = new PDTestResult(
    $"{OriginType.Tester.DeclaredName()} as {modeToSet.DeclaredName()}", "");

                        if (msglist.Count > 0)
                        {
                            // The return value is discarded, so iDUTrev keeps the first pass's
                            // value. strSpecRevDesc is overwritten by a search over lsPDPackets,
                            // which still begins with the first pass's packets.
                            validateDUTrev(lsPDPackets, modeToSet, out strSpecRevDesc);
                            PDtstresult1.UpdateTestResult(TestResult.NA);
                            PDtstresult1.UpdateTestDesc($"Detected {OriginType.Device.DeclaredName()}'s PD specification version :{strSpecRevDesc}\n");
                        }
                        else
                        {
                            PDtstresult1.UpdateTestResult(TestResult.Failed);
                            PDtstresult1.UpdateTestDesc("Error detected in captured protocol transaction, verify the setup and re-run");
                        }

                        objtestCaseDetail.TestResultObject.AddTest(PDtstresult1);
                    }
                    if (FWAppObj.FWHost.StopRunSequence) return false;
                    #endregion

                    #region 4. Update values to Capabilities object
                    // Passes the method itself, so the model reads the SVID count when it needs it
                    // rather than now.
                    objUpdDevCapsModel.GetSVIDInfoCnt = GetSVIDInfoCnt;
                    // The model is fed the stream server's whole message list for the port chosen
                    // by iPortInd (2 for port B, anything else port A), not lsPDPackets.
                    objCom.Read_All_Packets_Dynamic_Delay(360, 30); //variable wait according to the gap between messages.
                    var gMessages = objCom.m_StrmSrv.TotalPDMessages_PortA;
                    if (iPortInd == 2)
                        gMessages = objCom.m_StrmSrv.TotalPDMessages_PortB;
                    objUpdDevCapsModel.UpdateFWMsgIntoGetproductCapsObject(objCom, gMessages, SOP_TYPE.SOP);
                    #endregion
                }
                else
                {
                    #region Cable's product capabilities
                    // Cable path: the tester is set up in two source configurations and put in
                    // cable-tester mode before VDM discovery runs on SOP'.
                    pdCtrl.SetControllerConfiguration(ControllerConfigEnum.TestSourceConfigA);
                    pdCtrl.SetControllerConfiguration(ControllerConfigEnum.TestSourceConfigB);
                    System.Threading.Thread.Sleep(2000);
                    pdCtrl.PrepareCableTesterMode(5, false, true, false);
                    if (FWAppObj.FWHost.StopRunSequence) return false;
                    System.Threading.Thread.Sleep(3000);
                    lsPDPackets.AddRange(CaptureVDM_Packets(SOP_TYPE.SOP1));
                    int wcount = 0;
                    while (lsPDPackets.Count == 0 && wcount < 5)
                    {
                        objComm.WaitFor(500);
                        wcount++;
                    }
                    // As in the device path, PdSupport is recorded before the empty check. Here an
                    // empty capture returns false with no result row and no prompt beyond
                    // VerifyPDsupport's own.
                    VerifyPDsupport(lsPDPackets);
                    if (lsPDPackets.Count <= 0)
                    {
                        bRetval = false;
                        return bRetval;
                    }
                    // After discovery the tester sends a VDM on SOP', enables SOP' reception and
                    // DFP mode, and sends Get_Battery_Cap on five SOP types 500 ms apart. It ends
                    // with an 8 s wait and then resets the test configuration.
                    pdCtrl.SendCommand(new PDCommandParameter(MsgType.Vendor_Define_Extended, SOP_TYPE.SOP1, VDM_CMD.INITIATOR));
                    objComm.WaitFor(500);
                    objComm.objTester.SetControllerConfiguration(ControllerConfigEnum.SOP_P_RX_ENABLE);
                    objComm.objTester.SetControllerConfiguration(ControllerConfigEnum.DFP_MODE);
                    pdCtrl.SendCommand(new PDCommandParameter(MsgType.Get_Battery_Cap, SOP_TYPE.SOP, VDM_CMD.INITIATOR));
                    objComm.WaitFor(500);
                    pdCtrl.SendCommand(new PDCommandParameter(MsgType.Get_Battery_Cap, SOP_TYPE.SOP1, VDM_CMD.INITIATOR));
                    objComm.WaitFor(500);
                    pdCtrl.SendCommand(new PDCommandParameter(MsgType.Get_Battery_Cap, SOP_TYPE.SOP2, VDM_CMD.INITIATOR));
                    objComm.WaitFor(500);
                    pdCtrl.SendCommand(new PDCommandParameter(MsgType.Get_Battery_Cap, SOP_TYPE.SOP_DEBUG_1, VDM_CMD.INITIATOR));
                    objComm.WaitFor(500);
                    pdCtrl.SendCommand(new PDCommandParameter(MsgType.Get_Battery_Cap, SOP_TYPE.SOP_DEBUG_2, VDM_CMD.INITIATOR));
                    objComm.WaitFor(8000);
                    objComm.objTester.SetControllerConfiguration(ControllerConfigEnum.ResetTestConfig);
                    // ValidateSOP scans the whole port list for GoodCRC replies to Get_Source_Cap
                    // on each SOP type, and for device messages on SOP' and SOP''.
                    ValidateSOP(VIFInfo_GetCaps);
                    if (FWAppObj.FWHost.StopRunSequence) return false;
                    objUpdDevCapsModel.GetSVIDInfoCnt = GetSVIDInfoCnt;
                    objCom.Read_All_Packets_Dynamic_Delay(360, 30); //variable wait according to the gap between messages.
                    // Unlike the device path, this reads the GetCCLineMsg lists, chosen by
                    // iPortInd.
                    var gMessages = objCom.m_StrmSrv.GetCCLineMsg;
                    if (iPortInd == 2)
                        gMessages = objCom.m_StrmSrv.GetCCLineMsg_PortB;
                    // The cable's spec revision is pushed into the model before the SOP' message
                    // update.
                    Update_PD_Spec_Rev_Cable_UUT(objCom, gMessages);
                    objUpdDevCapsModel.UpdateFWMsgIntoGetproductCapsObject(objCom, gMessages, SOP_TYPE.SOP1); //update the received messages into VIFinfo objects
                    if (lsPDPackets.Count > 0)
                    {
                        PDTestResult PDtstresult = new PDTestResult("Test Results detected", "");
                        PDtstresult.UpdateTestResult(TestResult.NA);
                        PDtstresult.UpdateTestDesc("Test Results detected");
                        objtestCaseDetail.TestResultObject.AddTest(PDtstresult);
                    }
                    #endregion
                }
                // Reached only when no early return and no exception happened earlier in the try.
                objUpdDevCapsModel.UpdateGetCapFromUserInput();

            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Developement,
                    "USBPD_ProductCapabilities : UpdateProdcapabilitites() -> ",
                    ex);
            }
            // These closing calls run after normal completion and after logged exceptions, but not
            // after any of the early returns above.
            objComm.objTester.SetControllerConfiguration(ControllerConfigEnum.RxBeforeSending);
            pdCtrl.SetPDMMode(false, false);
            return bRetval;
        }

        /// <summary>
        /// Returns the selected port's messages from objComm.m_PrevMsgind to the end of the list.
        /// It waits 1 s and slices; if fewer than Expectpacketcount are there, it waits 1 s more
        /// and slices once more, then waits a final 500 ms. The count is a hint, not a guarantee,
        /// and each call takes 1.5 to 2.5 s. Example: with m_PrevMsgind 10 and 14 messages, it
        /// returns messages 10 to 13, and asking for 8 triggers the single retry.
        /// </summary>
        private List<PDMessage> GetStreamerPackets(int Expectpacketcount)
        {
            List<PDMessage> MsgList = null;
            try
            {
                // Starts as an empty list, so an unknown PortIndex, or a first slice that throws,
                // returns an empty list rather than null.
                MsgList = new List<PDMessage>();
                objComm.WaitFor(1000);
                if (PortIndex == 1)
                    MsgList = objComm.m_StrmSrv.GetCCLineMsg.GetRange(objComm.m_PrevMsgind,
                    objComm.m_StrmSrv.GetCCLineMsg.Count - objComm.m_PrevMsgind);
                else if (PortIndex == 2)
                    MsgList = objComm.m_StrmSrv.GetCCLineMsg_PortB.GetRange(objComm.m_PrevMsgind,
               objComm.m_StrmSrv.GetCCLineMsg_PortB.Count - objComm.m_PrevMsgind);
                if (MsgList.Count < Expectpacketcount)
                {
                    objComm.WaitFor(1000);
                    if (PortIndex == 1)
                    {
                        MsgList = objComm.m_StrmSrv.GetCCLineMsg.GetRange(objComm.m_PrevMsgind,
                        objComm.m_StrmSrv.GetCCLineMsg.Count - objComm.m_PrevMsgind);
                    }
                    else if (PortIndex == 2)
                    {
                        MsgList = objComm.m_StrmSrv.GetCCLineMsg_PortB.GetRange(objComm.m_PrevMsgind,
                        objComm.m_StrmSrv.GetCCLineMsg_PortB.Count - objComm.m_PrevMsgind);
                    }
                }
                objComm.WaitFor(500);
            }
            catch (Exception x)
            {
                AppFrameWork.FWAppObj.FWHost.WriteToDebugLogger(AppFrameWork.DebugModeType.Developement,
                    "pnlproperties:GetBulkLoopPackets" + x);
            }
            return MsgList;
        }

        /// <summary>
        /// Port 2 reads Enable_Ra_Port2; any other port reads Enable_Ra.
        /// </summary>
        private void ConfigureTestCableSelection()
        {
            bool bEnable_Ra = ModuleHelper.Enable_Ra;
            if (PortIndex == 2)
                bEnable_Ra = (ModuleHelper.Enable_Ra_Port2);
            // With Ra enabled, the tester presents a cable and pre-loads the SOP' Discover
            // Identity reply; otherwise cable emulation is switched off.
            if (bEnable_Ra)
            {
                pdCtrl.SetControllerConfiguration(ControllerConfigEnum.CableAtRX);
                Config_VDM_PriorTo_PDC();
            }
            else
            {
                pdCtrl.SetControllerConfiguration(ControllerConfigEnum.CableNotAtRX);
                pdCtrl.Config_CableEmulation(false, false);
            }
        }

        /// <summary>
        ///  Configures the discover_id response for SOP' before the PD contract.
        /// </summary>
        public void Config_VDM_PriorTo_PDC()
        {
            // Puts the tester in SOP-retain and DFP mode with tester communication enabled, and
            // leaves communication enabled afterwards.
            try
            {
                pdCtrl.SetControllerConfiguration(ControllerConfigEnum.SOP_RETAIN);
                pdCtrl.SetControllerConfiguration(ControllerConfigEnum.DFP_MODE);
                pdCtrl.IsTesterCommEn = true;

                // The five words are passed unchanged, in list order, as the SOP' Discover
                // Identity response payload.
                List<uint> DP_CFG = new List<uint>();
                DP_CFG.Add(0xFF008041);
                DP_CFG.Add(0x58000000);
                DP_CFG.Add(0x00000000);
                DP_CFG.Add(0x00030000);
                DP_CFG.Add(0x00082E42);
                pdCtrl.ConfigureDpAltModeVDM_DiscoverID_Response(SOP_TYPE.SOP1, DP_CFG);
            }
            catch (Exception e)
            {
                AppFrameWork.FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Developement, "PDProductCapsControl-> Config_VDM_PDC()" + e);
            }
        }
        /// <summary>
        /// updates FW msg into vifInfo_Getcaps Object
        /// </summary>
        /// <param name="MsgList"></param>
        /// <param name="devSopType"></param>
        private bool UpdateFWMsgIntoVIFObj(List<PDMessage> MsgList, SOP_TYPE devSopType)
        {
            // Set only when a device Source_Cap on devSopType is processed; no other message type
            // changes it.
            bool capUpdated = false;
            try
            {
                #region track spec revision
                // Four zero entries seed the revision list that UpdateProductCapHeaderFromFW later
                // scans by index.
                List<int> listrev = new List<int>();
                listrev.Add(0);
                listrev.Add(0);
                listrev.Add(0);
                listrev.Add(0);
                #endregion
                for (int i = 0; i < MsgList.Count; i++)
                {
                    // Messages on other SOP types are skipped here, though UpdateDataRoleswap
                    // below still sees the whole list.
                    if (MsgList[i].sopType == devSopType)
                    {
                        if (!MsgList[i].IsTesterMsg)
                        {
                            #region Update device messages.
                            // The type is rebuilt from the raw header (type field, object count,
                            // revision and section) through GetPD_MsgType, so the switch acts on
                            // the decoded header rather than on msgType.
                            PDOData hdrData = UsbPDHelper.GetHeaderDetails(MsgList[i].Header, MsgList[i].sopType, MsgList[i].msgType);
                            PDOElement numDataObj = new PDOElement(); PDOElement sopType = new PDOElement(); PDOElement pdRev = new PDOElement();
                            UsbPDHelper.TryGetHeaderMsgElement(hdrData, PDOEnum.NumberOfDataObj, out numDataObj);
                            UsbPDHelper.TryGetHeaderMsgElement(hdrData, PDOEnum.MsgType, out sopType);
                            UsbPDHelper.TryGetHeaderMsgElement(hdrData, PDOEnum.SpecRevision, out pdRev);
                            PDOElement msgsec = hdrData.GetPDOElement(PDOEnum.MessageTypeSections);
                            MsgType type = UsbPDHelper.GetPD_MsgType(sopType.ParamValue, numDataObj.ParamValue, pdRev.ParamValue, msgsec.ParamValue);
                            //Set the spec rev the DUT is supporting
                            int iDUTPDSpecRev = (int)pdRev.ParamValue;
                            if (iDUTPDSpecRev > 0 && iDUTPDSpecRev <= 3)
                                if (listrev.Count < 3)
                                    listrev.Add(iDUTPDSpecRev);
                            switch (type)
                            {
                                // Request, Source_Cap, Sink_Cap and Vendor_Define share one block
                                // that passes the PDO list to the matching helper. Battery_Cap,
                                // Manufacturer_Info and Security_Message pass the whole message.
                                case MsgType.Request:
                                case MsgType.Source_Cap:
                                case MsgType.Sink_Cap:
                                case MsgType.Vendor_Define:
                                    {
                                        List<PDOData> list = MsgList[i].PdoList;
                                        if (type == MsgType.Request)
                                        {
                                            this.UpdateProductCapRequestFromFW(list, this.VIFInfo_GetCaps);
                                        }
                                        else if (type == MsgType.Source_Cap)
                                        {
                                            capUpdated = true;
                                            this.UpdateProductCapSrcInfoFromFW(list, this.VIFInfo_GetCaps);
                                            if (type == MsgType.DR_Swap &&
                                                ( MsgList[i].msgDataRole == PD_PORT_Type.DFP ))
                                            {
                                                if (MsgList[i + 2].msgType == MsgType.Accept)
                                                {
                                                    this.VIFInfo_GetCaps.AddVIFElement_SelectStatus(
                                                        PDVendorInfoFields.DR_SWAP_TO_UFP_SUPPORTED,
                                                        "YES");
                                                }
                                            }
                                        }
                                        else if (type == MsgType.Sink_Cap)
                                        {
                                            this.UpdateProductCapSnkInfoFromFW(list, this.VIFInfo_GetCaps);
                                        }
                                        else if (type == MsgType.Vendor_Define)
                                        {
                                            // The element read for ProdTypeDFPBDO is cast to
                                            // VDM_CMD, and the one read for ProdTypeUFPBDO to
                                            // VDM_CMD_Type; both must be present. A
                                            // DISCOVER_IDENTITY ACK goes to
                                            // UpdateProductCapVdmFromFW and a DISCOVER_SVID ACK to
                                            // UpdateProductCapSVIDFromFW.
                                            PDOElement eProdTypeUfpBDO = new PDOElement();
                                            PDOElement eProdTypeDfpBDO = new PDOElement();
                                            if (UsbPDHelper.TryGetPayloadMsgElement(list, PDOEnum.ProdTypeDFPBDO, out eProdTypeUfpBDO))
                                            {
                                                if (UsbPDHelper.TryGetPayloadMsgElement(list, PDOEnum.ProdTypeUFPBDO, out eProdTypeDfpBDO))
                                                {
                                                    var USBPDTPM2_vdmCmd = (VDM_CMD)(int)eProdTypeUfpBDO.ParamValue;
                                                    var USBPDTPM2_vdmCmdType = (VDM_CMD_Type)(int)eProdTypeDfpBDO.ParamValue;
                                                    if (USBPDTPM2_vdmCmd == VDM_CMD.DISCOVER_IDENTITY && USBPDTPM2_vdmCmdType == VDM_CMD_Type.ACK)
                                                    {
                                                        UpdateProductCapVdmFromFW(list, this.VIFInfo_GetCaps);
                                                    }
                                                    if (USBPDTPM2_vdmCmd == VDM_CMD.DISCOVER_SVID && USBPDTPM2_vdmCmdType == VDM_CMD_Type.ACK)
                                                    {
                                                        UpdateProductCapSVIDFromFW(list);
                                                    }
                                                }
                                            }
                                        }

                                        break;
                                    }
                                case MsgType.Battery_Cap:
                                case MsgType.Manufacturer_Info:
                                case MsgType.Security_Message:
                                    {
                                        UpdateProductCapExtendedMessages(MsgList[i], this.VIFInfo_GetCaps);
                                        break;
                                    }
                            }
                            #endregion
                        }
                        else if (MsgList[i].IsTesterMsg)
                        {
                            #region Extended messages will be validated in the next packet.
                            // Tester messages are decoded the same way. For Manufacturer_Info_Get
                            // and Security_Request, the device's answer is looked for two
                            // positions later in the list.
                            PDOData hdrData = UsbPDHelper.GetHeaderDetails(MsgList[i].Header, MsgList[i].sopType, MsgList[i].msgType);
                            PDOElement numDataObj = new PDOElement(); PDOElement sopType = new PDOElement(); PDOElement pdRev = new PDOElement();
                            UsbPDHelper.TryGetHeaderMsgElement(hdrData, PDOEnum.NumberOfDataObj, out numDataObj);
                            UsbPDHelper.TryGetHeaderMsgElement(hdrData, PDOEnum.MsgType, out sopType);
                            UsbPDHelper.TryGetHeaderMsgElement(hdrData, PDOEnum.SpecRevision, out pdRev);
                            PDOElement msgsec = hdrData.GetPDOElement(PDOEnum.MessageTypeSections);
                            MsgType type = UsbPDHelper.GetPD_MsgType(sopType.ParamValue, numDataObj.ParamValue, pdRev.ParamValue, msgsec.ParamValue);
                            if ((type == MsgType.Manufacturer_Info_Get || type == MsgType.Security_Request)
                                )
                            {
                                if (type == MsgType.Manufacturer_Info_Get)
                                {
                                    // If the message two places on is not Manufacturer_Info,
                                    // support is recorded as NO with zero PID and VID. Otherwise
                                    // support is YES and this tester message is handed to
                                    // UpdateProductCapExtendedMessages.
                                    MsgType nextType = MsgList[i + 2].msgType;
                                    if (nextType != MsgType.Manufacturer_Info)
                                    {
                                        VIFInfo_GetCaps.AddVIFElement_SelectStatus(PDVendorInfoFields.MANUFACTURER_INFO_SUPPORTED, "NO");
                                        VIFInfo_GetCaps.AddVIFElement_DecimalValue(PDVendorInfoFields.MANUFACTURER_INFO_PID, 0, "0");
                                        VIFInfo_GetCaps.AddVIFElement_DecimalValue(PDVendorInfoFields.MANUFACTURER_INFO_VID, 0, "0");
                                    }
                                    else
                                    {
                                        VIFInfo_GetCaps.AddVIFElement_SelectStatus(PDVendorInfoFields.MANUFACTURER_INFO_SUPPORTED, "YES");
                                        UpdateProductCapExtendedMessages(MsgList[i], this.VIFInfo_GetCaps);
                                    }
                                }
                                if (type == MsgType.Security_Request)
                                {
                                    MsgType nextType = MsgList[i + 2].msgType;
                                    if (nextType != MsgType.Security_Message)
                                    {
                                        VIFInfo_GetCaps.AddVIFElement_SelectStatus(
                                            PDVendorInfoFields.SECURITY_MSGS_SUPPORTED, "NO");
                                    }
                                    else if (nextType == MsgType.Security_Message)
                                    {
                                        VIFInfo_GetCaps.AddVIFElement_SelectStatus(
                                            PDVendorInfoFields.SECURITY_MSGS_SUPPORTED, "YES");
                                        UpdateProductCapExtendedMessages(MsgList[i], this.VIFInfo_GetCaps);
                                    }
                                }
                            }
                            #endregion
                        }
                    }
                }

                // dataRoleSwap
                UpdateDataRoleswap(MsgList);
                // Runs once after the loop with the revision list accumulated above.
                UpdateProductCapHeaderFromFW(listrev);
            }
            catch (Exception ex)
            {
                AppFrameWork.FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Developement,
                    "USBPD : UpdateFWMsgIntoProdCapObj() -> ",
                    ex);
            }
            return capUpdated;
        }
        /// <summary>
        /// Finds one negotiation message and reads the spec revision from its header. It records
        /// the revision in VIFInfo_GetCaps and in the model, writes a readable line to strDesc and
        /// returns the revision as an int. If nothing matches, or any step throws before the final
        /// assignment, it returns 1.
        /// </summary>
        public int validateDUTrev(List<PDMessage> msglist, ControllerConfigEnum testerMode,
            out string strDesc)
        {
            int retval = 1;
            strDesc = "";
            try
            {
                //get rev-2 or 3 specification
                ValidateMsgSeq msgexp = new ValidateMsgSeq(MsgType.Source_Cap, false);
                ValidateMsgSeq msgexp1 = new ValidateMsgSeq(MsgType.Request, true);
                // With the tester as sink, the first message that matches Source_Cap with flag
                // false is used.
                var objMsg = objComm.objHelper.Get_PDMessage(
                                msglist, msgexp, SOP_TYPE.SOP, msgexp);
                // With the tester as source, the search is for a Request (flag false) that follows
                // a Source_Cap (flag true).
                if (testerMode == ControllerConfigEnum.SourceMode)
                {
                    msgexp = new ValidateMsgSeq(MsgType.Source_Cap, true);
                    msgexp1 = new ValidateMsgSeq(MsgType.Request, false);
                    objMsg = objComm.objHelper.Get_PDMessage(
                        msglist, msgexp1, SOP_TYPE.SOP, msgexp);
                }
                if ((objMsg) != null)
                {
                    PDOElement data = null;
                    PDOData hdrData = UsbPDHelper.GetHeaderDetails(
                        objMsg.Header,
                        objMsg.sopType,
                        objMsg.msgType);
                    UsbPDHelper.TryGetHeaderMsgElement(hdrData, PDOEnum.SpecRevision, out data);
                    if (data != null)
                    {
                        // Normalises the two short descriptions; any other description passes
                        // through unchanged.
                        if (data.Desc.Equals("Revision 2"))
                            data.Desc = "Revision 2.0";
                        else if (data.Desc.Equals("Revision 3"))
                            data.Desc = "Revision 3.0";
                        objUpdDevCapsModel.AddVIFElementTypeToCompModel_Enum(data, USB_PD_Module_C2_Enums.SpecRevision);
                    }
                    // Example: a header whose SpecRevision decodes to DecValue 2 with description
                    // "Revision 2" gives VIFSpecValue 2, the strDesc "Specification revision : 2
                    // [Revision 2.0]", and a return value of 2.
                    VIFElement element = new VIFElement(PDVendorInfoFields.PD_SPECIFICATION_REVISION);
                    element.VIFSpecValue = (int)data.DecValue;
                    element.VIFSpecValueDesc = data.DecValue.ToString();
                    strDesc += $"Specification revision : {element.VIFSpecValueDesc} [{data.Desc}]";
                    VIFInfo_GetCaps.AddVIFElement(element);

                    PDOElement numOfPdosElement = null;
                    UsbPDHelper.TryGetPayloadMsgElement(objMsg.PdoList, PDOEnum.NumOfPDOs, out numOfPdosElement);
                    // The PDO count is stored in the model's NumSrcPDOs entry as YES when
                    // positive, NO otherwise.
                    numOfPdosElement.Desc = GetPassFailCapDesc((int)numOfPdosElement.ParamValue);
                    objUpdDevCapsModel.AddVIFElementTypeToCompModel_Status(numOfPdosElement,
                        USB_PD_Module_C2_Enums.NumSrcPDOs);
                    retval = (int)data.DecValue;
                }
            }
            catch (Exception ex)
            {
                AppFrameWork.FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Developement,
                    "USBPD_ProductCapabilities : validateDUTrev() -> ",
                    ex);
            }
            return retval;
        }
        /// <summary>
        /// Sends Get_Source_Cap on SOP, SOP', SOP'', and both debug SOP types in one group, all
        /// with the same header and payload. It waits the group's total Tx/Rx time plus 5 s, then
        /// returns the selected port's messages captured since m_PrevMsgind.
        /// </summary>
        List<PDMessage> InitSOP_GetCaps()
        {
            try
            {
                // The only GetMsgCount call in this class that passes PortIndex instead of 1.
                objComm.GetMsgCount(PortIndex);
                FwMsgGrp msgGrp = new FwMsgGrp();
                // Built with (true, false), where most other groups in this class pass (true,
                // true).
                FwMsgCfg msg = new FwMsgCfg(true, false);
                msg.UpdateHeader(MsgType.Get_Source_Cap, 1, 1, false);
                msg.UpdatePayload(new List<uint> { 0x80000000 });
                msgGrp.msgList.Add(msg);

                msg = new FwMsgCfg(true, false, SOP_TYPE.SOP1);
                msg.UpdateHeader(MsgType.Get_Source_Cap, 1, 1, false);
                msg.UpdatePayload(new List<uint> { 0x80000000 });
                msgGrp.msgList.Add(msg);

                msg = new FwMsgCfg(true, false, SOP_TYPE.SOP2);
                msg.UpdateHeader(MsgType.Get_Source_Cap, 1, 1, false);
                msg.UpdatePayload(new List<uint> { 0x80000000 });
                msgGrp.msgList.Add(msg);

                msg = new FwMsgCfg(true, false, SOP_TYPE.SOP_DEBUG_1);
                msg.UpdateHeader(MsgType.Get_Source_Cap, 1, 1, false);
                msg.UpdatePayload(new List<uint> { 0x80000000 });
                msgGrp.msgList.Add(msg);

                msg = new FwMsgCfg(true, false, SOP_TYPE.SOP_DEBUG_2);
                msg.UpdateHeader(MsgType.Get_Source_Cap, 1, 1, false);
                msg.UpdatePayload(new List<uint> { 0x80000000 });
                msgGrp.msgList.Add(msg);
                // Tester communication and DFP mode are set before the group is loaded, so all
                // five SOP types go out in DFP mode.
                pdCtrl.IsTesterCommEn = true;
                pdCtrl.SetControllerConfiguration(ControllerConfigEnum.DFP_MODE);
                msgGrp.cfgType = FwMsgCfgType.TX;
                pdCtrl.ConfigGroupMsgs(msgGrp);
                pdCtrl.SetControllerConfiguration(ControllerConfigEnum.SendHardResetOnError);
                // The wait follows the group: its reported Tx/Rx total plus 5000 ms. Example: a
                // reported 2500 ms gives a 7500 ms wait.
                objComm.WaitFor(msgGrp.GetTotalTime_TxRx() + 5000);
            }
            catch (Exception ex)
            {
                AppFrameWork.FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Developement,
                    "USB-PD : pnlProductCap : ValidateSOP_GetCaps() -> ",
                    ex);
            }
            // The slice is taken outside the try. If m_PrevMsgind is larger than the list count,
            // GetRange throws ArgumentOutOfRangeException to the caller.
            List<PDMessage> ccMsgs = objComm.m_StrmSrv.GetCCLineMsg;
            if (PortIndex == 2)
                ccMsgs = objComm.m_StrmSrv.GetCCLineMsg_PortB;
            return ccMsgs.GetRange(objComm.m_PrevMsgind,
                ccMsgs.Count - objComm.m_PrevMsgind);
        }
        /// <summary>
        /// Capture vdm packets 
        /// </summary>
        public List<PDMessage> CaptureVDM_Packets(SOP_TYPE soptype = SOP_TYPE.SOP)
        {
            // Holds only the slices read in this call. Early stop returns hand back whatever was
            // gathered so far.
            List<PDMessage> lstPDPackets = new List<PDMessage>();
            try
            {
                if (FWAppObj.FWHost.StopRunSequence) return lstPDPackets;
                objComm.GetMsgCount(1);
                pdCtrl.SetControllerConfiguration(ControllerConfigEnum.SOP_RETAIN);
                FwMsgGrp msggrp = new FwMsgGrp();

                msggrp.cfgType = FwMsgCfgType.TX;
                // The header type and the two payload words depend on iDUTrev: 2 selects the
                // alternative set, any other value keeps the defaults. Both messages go out on
                // soptype with the same header.
                uint data_type = 0x104F;
                uint flow_discoverid = 0xFF008001;
                uint flow_discoversvid = 0xFF008002;
                if (iDUTrev == 2)
                {
                    data_type = 0x108F;//PD_rev 2.0
                    flow_discoverid = 0xFF00A001;
                    flow_discoversvid = 0xFF00A002;
                }
                FwMsgCfg msg = new FwMsgCfg(true, true, soptype);
                msg.UpdateHeader(data_type, iDUTrev, 1, false);
                msg.UpdatePayload(new List<uint> { flow_discoverid });
                msggrp.msgList.Add(msg);
                FwMsgCfg msg1 = new FwMsgCfg(true, true, soptype);
                msg1.UpdateHeader(data_type, iDUTrev, 1, false);
                msg1.UpdatePayload(new List<uint> { flow_discoversvid });
                msggrp.msgList.Add(msg1);
                pdCtrl.ConfigGroupMsgs(msggrp);
                pdCtrl.SetControllerConfiguration(ControllerConfigEnum.SendHardResetOnError);
                if (FWAppObj.FWHost.StopRunSequence) return lstPDPackets;
                // A fixed 1 s sleep before reading, on top of GetStreamerPackets' own waits.
                System.Threading.Thread.Sleep(1000);
                /* PD_rev 2.0
                01.	Send DISCOVER_IDENTITY
                    Response CRC
                    ACT: if DISCOVER_IDENTITY is supported returns Discover Id          
                */
                #region validations...

                lstPDPackets.AddRange(GetStreamerPackets(2));

                // Looks for the DISCOVER_IDENTITY request on soptype, then searches for its
                // response starting after MsgInd + 1.
                ValidateMsgSeq vdmexp = new ValidateMsgSeq(VDM_CMD.DISCOVER_IDENTITY, VDM_CMD_Type.REQ, true, 0,
                    soptype, 0, MsgType.Vendor_Define_Structured);
                var vdmresp = objComm.objHelper.Get_VDM_Message(lstPDPackets,
                                           vdmexp,
                                           soptype, null);

                int FirstIndex = 0;
                if (vdmresp != null)
                {
                    objComm.objHelper.GetPDMsgResponseFromList(lstPDPackets, vdmresp.MsgInd + 1,
                                vdmexp,
                                out FirstIndex,
                                true, true);
                }
                #endregion
                #region
                /* PD_rev 2.0
                02.	Send DISCOVER_SVID
                Response CRC
                    ACT: if DISCOVER_SVID is supported returns SVID                 
                */
                var vdmexp1 = new ValidateMsgSeq(VDM_CMD.DISCOVER_SVID, VDM_CMD_Type.ACK, false, 0,
                    soptype, 0, MsgType.Vendor_Define_Structured);
                // The SVID list comes from the first DISCOVER_SVID ACK found on soptype in the
                // captured slice.
                var vdm_cableresp = objComm.objHelper.Get_VDM_Message(lstPDPackets,
                                 vdmexp1,
                                 soptype, null);
                //Validate SVIDs and capture all the SVID based info.                
                if (vdm_cableresp != null)
                {
                    if (vdm_cableresp.PdoList.Count > 0)
                    {
                        List<uint> list_SVID_UVDM = new List<uint>();
                        // SVIDInfolist is replaced here, so a run that captures an SVID ACK
                        // discards earlier entries, while a run without one keeps the old list.
                        SVIDInfolist = new List<PD_VI_SVIDInfo>();
                        PD_VI_SVIDInfo objSVID = null;
                        #region Extract all SVIDs From Msg
                        // Starts at PDO 1, skipping PDO 0, and takes every nonzero element of each
                        // later PDO as an SVID. Example: elements 0x1234 and 0 in PDO 1 yield the
                        // single SVID 0x1234.
                        for (int ipdobj = 1; ipdobj < vdm_cableresp.PdoList.Count; ipdobj++)
                        {
                            for (int elmind = 0; elmind < vdm_cableresp.PdoList[ipdobj].ElementList.Count; elmind++)
                            {
                                //this indicates the vendor defined svids [16bit])
                                uint param_val = vdm_cableresp.PdoList[ipdobj].ElementList[elmind].ParamValue;
                                if (param_val != 0)
                                {
                                    list_SVID_UVDM.Add(param_val);
                                }
                            }
                        }
                        #endregion
                        #region get SVID details                        
                        for (int ind = 0; ind < list_SVID_UVDM.Count; ind++)
                        {
                            // Each SVID goes out as an uppercase hex string with no prefix; for
                            // example 4660 becomes "1234". The other arguments are fixed.
                            pdCtrl.SendCommands(list_SVID_UVDM[ind].ToString("X"), 
                                (int)soptype, 0, 3,true);
                            if (FWAppObj.FWHost.StopRunSequence) return lstPDPackets;
                            System.Threading.Thread.Sleep(1000);

                            lstPDPackets.AddRange(GetStreamerPackets(2));
                            // The DISCOVER_MODES ACK is searched across everything gathered in
                            // this call, which includes responses to earlier SVIDs.
                            vdmexp = new ValidateMsgSeq(VDM_CMD.DISCOVER_MODES, VDM_CMD_Type.ACK, false, 0,
                                   soptype, 0, MsgType.Vendor_Define_Structured);
                            var attenmsg = objComm.objHelper.Get_VDM_Message(lstPDPackets, vdmexp, soptype, null);
                            //Validate discover_modes_svid and capture all the modes supported in this svid
                            if (attenmsg != null)
                            {
                                // iModeMax is the number of PDOs after the first. Example: an ACK
                                // with 3 PDOs gives modes 1 to 2 and IsModeFixed YES, while an ACK
                                // with a single PDO gives iModeMax 0 and NO.
                                objSVID = new PD_VI_SVIDInfo()
                                {
                                    iModeMax = attenmsg.PdoList.Count - 1,
                                    iModeMin = 1
                                };
                                if (attenmsg.PdoList.Count > 1)
                                {
                                    objSVID.IsModeFixed = SelectStatus.YES;
                                }
                                else
                                {
                                    objSVID.IsModeFixed = SelectStatus.NO;
                                }
                                objSVID.SVIDValue = (int)list_SVID_UVDM[ind];
                                PD_VI_SVIDModeInfo objmode = new PD_VI_SVIDModeInfo()
                                {
                                    IsEnterEnabled = Status.NO
                                };
                                List<uint> list_Mode_UVDM = new List<uint>();
                                if (attenmsg.PdoList.Count > 1)
                                {
                                    for (int indpdo = 1; indpdo < attenmsg.PdoList.Count; indpdo++)
                                    {
                                        // Each mode PDO contributes 1 when it has more than two
                                        // elements, otherwise its raw data masked to the low three
                                        // bits. One Enter/Exit pair is sent per entry of this
                                        // list.
                                        if (attenmsg.PdoList[indpdo].ElementList.Count > 2)//more than 2 words?
                                            list_Mode_UVDM.Add(1);
                                        else
                                            list_Mode_UVDM.Add(attenmsg.PdoList[indpdo].PdoRawData & 0x07);
                                    }
                                    for (int indpdo = 0; indpdo < list_Mode_UVDM.Count; indpdo++)
                                    {
                                        objmode = new PD_VI_SVIDModeInfo()
                                        {
                                            IsEnterEnabled = Status.NO
                                        };
                                        // Byte 4 combines 0x80 with the 1-based mode position, and
                                        // bytes 5 and 6 carry the SVID low byte first. Example:
                                        // SVID 0x1234 at position 0 gives 0x81, 0x34, 0x12.
                                        byte byt1 = (byte)(0x80 | (byte)(indpdo + 1));
                                        byte[] mode_entry = new byte[7] {
                                    0x00,
                                    0x4F,
                                    0x10,   //Mode_ID Header
                                    0x04,   //Enter_Mode command
                                    0x81,
                                    0x01,
                                    byte.MaxValue };
                                        mode_entry[4] = byt1;
                                        mode_entry[5] = (byte)(list_SVID_UVDM[ind] & byte.MaxValue);
                                        mode_entry[6] = (byte)((list_SVID_UVDM[ind] >> 8) & byte.MaxValue);
                                        pdCtrl.SendRuntimeCommand(VDM_CMD.INITIATOR, mode_entry, soptype);
                                        if (FWAppObj.FWHost.StopRunSequence) return lstPDPackets;
                                        System.Threading.Thread.Sleep(500);

                                        lstPDPackets.AddRange(GetStreamerPackets(2));
                                        vdmexp = new ValidateMsgSeq(VDM_CMD.ENTER_MODE, VDM_CMD_Type.ACK, false, 0,
                                               soptype, 0, MsgType.Vendor_Define_Structured);
                                        // A mode is marked enterable when any ENTER_MODE ACK is
                                        // present in the collected list. The Exit_Mode command
                                        // follows without a wait or a check.
                                        if (objComm.objHelper.Get_VDM_Message(lstPDPackets, vdmexp, soptype, null) != null)
                                        {
                                            objmode.IsEnterEnabled = Status.YES;
                                        }
                                        objSVID.ModeList.Add(objmode);

                                        mode_entry = new byte[7] {
                                    0x00,
                                    0x4F,
                                    0x10,   //Mode_ID Header
                                    0x05,   //Exit_Mode command
                                    0x81,
                                    0x01,
                                    byte.MaxValue };
                                        mode_entry[4] = byt1;
                                        mode_entry[5] = (byte)(list_SVID_UVDM[ind] & byte.MaxValue);
                                        mode_entry[6] = (byte)((list_SVID_UVDM[ind] >> 8) & byte.MaxValue);
                                        pdCtrl.SendRuntimeCommand(VDM_CMD.INITIATOR, mode_entry, soptype);
                                    }
                                }
                                SVIDInfolist.Add(objSVID);
                                // The model is updated after each SVID with the whole growing
                                // list, not just the new entry.
                                objUpdDevCapsModel.UpdateSVIDInfo(SVIDInfolist);
                            }
                        }
                        #endregion
                    }
                }
                #endregion
                // Get_Sink_Cap on SOP and a 2 s sleep close every call that is not stopped or
                // interrupted by an exception.
                pdCtrl.SendCommand(new PDCommandParameter(MsgType.Get_Sink_Cap, SOP_TYPE.SOP, VDM_CMD.INITIATOR, 0));
                System.Threading.Thread.Sleep(2000);
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Developement,
                    "USBPD_ProductCapabilities : CaptureVDM_Packets() -> ",
                    ex);
            }
            return lstPDPackets;
        }
        /// <summary>
        /// Return configuration manually
        /// </summary>
        /// <param name="testermode"></param>
        /// <param name="soptype"></param>
        /// <returns></returns>
        private FwMsgGrp Config_Chunking_Implemented_SOP(ControllerConfigEnum testermode,
            SOP_TYPE soptype)
        {
            // Builds the chunking probe: an optional header-only message, then one message
            // carrying the start of a long extended payload. The full payload goes to the tester
            // separately. The group returned is empty if anything throws.
            FwMsgGrp msggrp = new FwMsgGrp();
            try
            {
                // Only source-mode runs start the group with a header-only message that has no
                // payload.
                if (testermode == ControllerConfigEnum.SourceMode)
                {
                    FwMsgCfg msg = new FwMsgCfg(false, false, soptype, true);
                    msg.UpdateHeader(282, 0, 0, false);
                    msggrp.msgList.Add(msg);
                }

                // A 264-byte extended payload: four header bytes, with byte 1 chosen by mode (0xF0
                // for sink, 0xF1 otherwise), followed by 260 counting bytes.
                byte[] data = new byte[264];
                {
                    data[0] = 0x00;
                    data[0] = 0x9F;

                    data[1] = 0xF1;
                    if (testermode == ControllerConfigEnum.SinkMode)
                        data[1] = 0xF0;

                    data[2] = 0x04;
                    data[3] = 0x81;
                    byte inc = 0;
                    // The counter is a byte, so it wraps: data[4] to data[259] hold 0 to 255, then
                    // data[260] to data[263] hold 0 to 3.
                    for (int i = 0; i < 256 + 4; i++)
                    {
                        data[i + 4] = inc;
                        inc += 1;
                    }
                }
                //need all constructed data to be sent even if SOP is specified.
                pdCtrl.ConfigExdMsgSettings(31u, data, true);
                // The tester receives all 264 bytes through ConfigExdMsgSettings, while the group
                // message carries only the first 30 bytes: 4 header bytes plus 26 data bytes.
                byte[] altData = new byte[26 + 4];
                for (int i = 0; i < 30; i++)
                {
                    altData[i] = data[i];
                }
                FwMsgCfg msg2 = new FwMsgCfg(true, true, soptype);
                msg2.MsgHdrPld.AddRange(altData);
                msggrp.msgList.Add(msg2);
            }
            catch (Exception e)
            {
                // On failure the group is replaced by an empty one; tester communication ends up
                // enabled in both outcomes.
                pdCtrl.IsTesterCommEn = true;
                msggrp = new FwMsgGrp();
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Developement,
                    "PD3_CTS_Factory-> Config_VNDI_Tests5()" + e);
            }
            pdCtrl.IsTesterCommEn = true;
            return msggrp;
        }
        /// <summary>
        /// Validate_chunking_SOP
        /// </summary>
        /// <param name="msglist"></param>
        private void Validate_chunking_SOP(List<PDMessage> msglist)
        {
            try
            {
                // Looks for a Chunk_Request on SOP. Example: a Chunk_Request answered by
                // Not_Supported gives NO; one followed by anything else, or by nothing, gives YES;
                // no Chunk_Request at all gives NO.
                ValidateMsgSeq msgseqin = new ValidateMsgSeq(MsgType.Chunk_Request, true,
                    0, SOP_TYPE.SOP, 0, MsgTypeSec.UnKnown);
                var retmsg = objHelperclass.GetPDMsgFromList(msglist, msgseqin);
                int retindex = 0;
                PDOElement data = new PDOElement();
                if (retmsg != null)
                {
                    int NotSupportedInd = retmsg.MsgInd + 1;
                    var spec4_8msg = objHelperclass.GetPDMsgResponseFromList(msglist, NotSupportedInd, msgseqin,
                        out retindex,
                        true, true);
                    if ((spec4_8msg != null) && (spec4_8msg.msgType == MsgType.Not_Supported))
                    {
                        data.Desc = "NO";
                        data.DecValue = 0;
                        data.ParamValue = 0;
                    }
                    else
                    {
                        data.Desc = "YES";
                        data.DecValue = 1;
                        data.ParamValue = 1;
                    }
                }
                else
                {
                    data.Desc = "NO";
                    data.DecValue = 0;
                    data.ParamValue = 0;
                }
                // Recorded in the model's TpGrpChunkEnabled entry, with Desc, DecValue and
                // ParamValue kept in step.
                objUpdDevCapsModel.AddVIFElementTypeToCompModel_Status(data, USB_PD_Module_C2_Enums.TpGrpChunkEnabled);
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Developement,
                    "PD3_CTS_Factory-> Validate_chunking_SOP()" + ex);
            }

        }
        /// <summary>
        /// Send_Manufacturer_Info
        /// </summary>
        private FwMsgGrp SendManufacturerInfo()
        {
            // Two Manufacturer_Info_Get messages with identical headers and different one-word
            // payloads. Exceptions are swallowed silently, and whatever was added so far is
            // returned.
            FwMsgGrp msggrp = new FwMsgGrp();
            try
            {
                FwMsgCfg msg0 = new FwMsgCfg(true, true);
                msg0.UpdateHeader(MsgType.Manufacturer_Info_Get, 2, 1, true);
                uint HeaderVal = 0x8002;
                msg0.UpdatePayload(new List<uint> { HeaderVal });
                msggrp.msgList.Add(msg0);
                msg0 = new FwMsgCfg(true, true);
                msg0.UpdateHeader(MsgType.Manufacturer_Info_Get, 2, 1, true);
                HeaderVal = 0x0002;
                msg0.UpdatePayload(new List<uint> { HeaderVal });
                msggrp.msgList.Add(msg0);
            }
            catch (Exception)
            {
            }
            return msggrp;
        }
        /// <summary>
        /// SEND_SECURITY_RESPONSE
        /// </summary>
        /// <returns></returns>
        private FwMsgCfg SendSecurityMessage()
        {
            // Builds one Security_Request with two header bytes ahead of its payload word; returns
            // null if construction throws.
            FwMsgCfg msg = null;
            try
            {
                msg = new FwMsgCfg(true, true);
                msg.UpdateHeader(MsgType.Security_Request, 2, 2, true);
                uint Headerval1 = 0x8004;
                uint payload = 0x01810000;
                // The 16-bit value is split low byte first, so 0x8004 adds 0x04 and then 0x80,
                // before UpdatePayload is called.
                msg.MsgHdrPld.Add((byte)(Headerval1 & 0xff));
                msg.MsgHdrPld.Add((byte)((Headerval1 >> 8) & 0xff));
                msg.UpdatePayload(new List<uint> { payload });
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Developement,
                    "USBPD_ProductCapabilities : UpdateProdcapabilitites() -> ",
                    ex);
            }
            return msg;
        }
        /// <summary>
        /// Reads the sop responses for GetCaps..
        /// </summary>
        /// <param name="vifobj"></param>        
        public void ValidateSOP(VIFInfo vifobj)
        {
            try
            {
                // SOPP_flag_indui and SOPPP_flag_indui record a YES that came from GoodCRC;
                // SOP_Pflag and SOPppflag record a YES found only from device traffic.
                bool SOP_Pflag = false;
                bool SOPppflag = false;
                bool SOPP_flag_indui = false;
                bool SOPPP_flag_indui = false;
                // Reads the port B list when PortIndex is 2, and the port A list otherwise.
                List<PDMessage> msgs = objComm.m_StrmSrv.GetCCLineMsg;
                if (PortIndex == 2)
                    msgs = objComm.m_StrmSrv.GetCCLineMsg_PortB;
                // SOP_CAPABLE is YES for every device type except CBL_SILKWORM.
                if (m_DevType != USBPDDeviceType.CBL_SILKWORM)
                {
                    VIFElement element = new VIFElement(PDVendorInfoFields.SOP_CAPABLE);
                    element.VIFSpecValue = 1;
                    element.VIFSpecValueDesc = GetPassFailCapDesc(1);
                    vifobj.AddVIFElement(element);
                }
                else
                {
                    VIFElement element = new VIFElement(PDVendorInfoFields.SOP_CAPABLE);
                    element.VIFSpecValue = 0;
                    element.VIFSpecValueDesc = GetPassFailCapDesc(0);
                    vifobj.AddVIFElement(element);
                }
                // SOP' and SOP'' capability first come from a GoodCRC reply to Get_Source_Cap on
                // SOP1 or SOP2. A missing reply writes NO, which the scan below may follow with
                // YES.
                if (objHelperclass.VerifyGoodCRCresponse(new PDTestResult(TestValidationPriority.Normal), msgs, MsgType.Get_Source_Cap, SOP_TYPE.SOP1) != null)
                {
                    VIFElement element = new VIFElement(PDVendorInfoFields.SOP_P_CAPABLE);
                    element.VIFSpecValue = 1;
                    element.VIFSpecValueDesc = GetPassFailCapDesc(1);
                    vifobj.AddVIFElement(element);
                    SOPP_flag_indui = true;
                }
                else if (objHelperclass.VerifyGoodCRCresponse(new PDTestResult(TestValidationPriority.Normal), msgs, MsgType.Get_Source_Cap, SOP_TYPE.SOP1) == null)
                {
                    VIFElement element = new VIFElement(PDVendorInfoFields.SOP_P_CAPABLE);
                    element.VIFSpecValue = 0;
                    element.VIFSpecValueDesc = GetPassFailCapDesc(0);
                    vifobj.AddVIFElement(element);
                }
                if (objHelperclass.VerifyGoodCRCresponse(new PDTestResult(TestValidationPriority.Normal), msgs, MsgType.Get_Source_Cap, SOP_TYPE.SOP2) != null)
                {
                    VIFElement element = new VIFElement(PDVendorInfoFields.SOP_PP_CAPABLE);
                    element.VIFSpecValue = 1;
                    element.VIFSpecValueDesc = GetPassFailCapDesc(1);
                    vifobj.AddVIFElement(element);
                    SOPPP_flag_indui = true;
                }
                else if (objHelperclass.VerifyGoodCRCresponse(new PDTestResult(TestValidationPriority.Normal), msgs, MsgType.Get_Source_Cap, SOP_TYPE.SOP2) == null)
                {
                    VIFElement element = new VIFElement(PDVendorInfoFields.SOP_PP_CAPABLE);
                    element.VIFSpecValue = 0;
                    element.VIFSpecValueDesc = GetPassFailCapDesc(0);
                    vifobj.AddVIFElement(element);
                }
                // Without a GoodCRC-based YES, each non-tester message seen on SOP1 or SOP2 adds a
                // YES element, once per such message.
                for (int i = 0; i < msgs.Count; i++)
                {
                    if (!msgs[i].IsTesterMsg)
                    {
                        if (SOPP_flag_indui == false)
                        {
                            #region Update device messages.
                            if (msgs[i].sopType == SOP_TYPE.SOP1)
                            {
                                VIFElement element = new VIFElement(PDVendorInfoFields.SOP_P_CAPABLE);
                                element.VIFSpecValue = 1;
                                element.VIFSpecValueDesc = GetPassFailCapDesc(1);
                                vifobj.AddVIFElement(element);
                                SOP_Pflag = true;
                            }
                            #endregion
                        }
                        if (SOPPP_flag_indui == false)
                        {
                            #region Update device messages.
                            if (msgs[i].sopType == SOP_TYPE.SOP2)
                            {
                                VIFElement element = new VIFElement(PDVendorInfoFields.SOP_PP_CAPABLE);
                                element.VIFSpecValue = 1;
                                element.VIFSpecValueDesc = GetPassFailCapDesc(1);
                                vifobj.AddVIFElement(element);
                                SOPppflag = true;
                            }
                            #endregion
                        }
                    }
                }
                // NO is written again only when neither GoodCRC nor device traffic gave YES.
                if (!SOP_Pflag && (SOPP_flag_indui == false))
                {
                    VIFElement element = new VIFElement(PDVendorInfoFields.SOP_P_CAPABLE);
                    element.VIFSpecValue = 0;
                    element.VIFSpecValueDesc = GetPassFailCapDesc(0);
                    vifobj.AddVIFElement(element);
                }
                if (!SOPppflag && (SOPPP_flag_indui == false))
                {
                    VIFElement element = new VIFElement(PDVendorInfoFields.SOP_PP_CAPABLE);
                    element.VIFSpecValue = 0;
                    element.VIFSpecValueDesc = GetPassFailCapDesc(0);
                    vifobj.AddVIFElement(element);
                }
                // The debug SOP types rely on the GoodCRC check alone.
                if (objHelperclass.VerifyGoodCRCresponse(new PDTestResult(TestValidationPriority.Normal), msgs, MsgType.Get_Source_Cap, SOP_TYPE.SOP_DEBUG_1) != null)
                {
                    VIFElement element = new VIFElement(PDVendorInfoFields.SOP_P_DEBUG_CAPABLE);
                    element.VIFSpecValue = 1;
                    element.VIFSpecValueDesc = GetPassFailCapDesc(1);
                    vifobj.AddVIFElement(element);
                }
                else if (objHelperclass.VerifyGoodCRCresponse(new PDTestResult(TestValidationPriority.Normal), msgs, MsgType.Get_Source_Cap, SOP_TYPE.SOP_DEBUG_1) == null)
                {
                    VIFElement element = new VIFElement(PDVendorInfoFields.SOP_P_DEBUG_CAPABLE);
                    element.VIFSpecValue = 0;
                    element.VIFSpecValueDesc = GetPassFailCapDesc(0);
                    vifobj.AddVIFElement(element);
                }
                if (objHelperclass.VerifyGoodCRCresponse(new PDTestResult(TestValidationPriority.Normal), msgs, MsgType.Get_Source_Cap, SOP_TYPE.SOP_DEBUG_2) != null)
                {
                    VIFElement element = new VIFElement(PDVendorInfoFields.SOP_PP_DEBUG_CAPABLE);
                    element.VIFSpecValue = 1;
                    element.VIFSpecValueDesc = GetPassFailCapDesc(1);
                    vifobj.AddVIFElement(element);
                }
                else if (objHelperclass.VerifyGoodCRCresponse(new PDTestResult(TestValidationPriority.Normal), msgs, MsgType.Get_Source_Cap, SOP_TYPE.SOP_DEBUG_2) == null)
                {
                    VIFElement element = new VIFElement(PDVendorInfoFields.SOP_PP_DEBUG_CAPABLE);
                    element.VIFSpecValue = 0;
                    element.VIFSpecValueDesc = GetPassFailCapDesc(0);
                    vifobj.AddVIFElement(element);
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Developement,
                    "USBPD_ProductCapabilities : ValidateSOP() -> ",
                    ex);
            }
        }
        /// <summary>
        /// Updates Vdm informaion received from FW
        /// <param name="list"> list of PD data objects</param>
        /// <param name="Vifobj"> list object for vendorinformation </param>
        /// </summary>
        public void UpdateProductCapVdmFromFW(List<PDOData> list, VIFInfo Vifobj)
        {
            try
            {
                #region get PD parameters
                // Each element starts as a new PDOElement and is overwritten through the out
                // argument of TryGetPayloadMsgElement for its field.
                PDOElement eTypeId = new PDOElement();
                UsbPDHelper.TryGetPayloadMsgElement(
                    list,
                    PDOEnum.TypeID,
                    out eTypeId);
                PDOElement eVendorid = new PDOElement();
                UsbPDHelper.TryGetPayloadMsgElement(
    list,
    PDOEnum.USBVID,
    out eVendorid);
                PDOElement eUsbHost = new PDOElement();
                UsbPDHelper.TryGetPayloadMsgElement(
    list,
    PDOEnum.DeviceCapUSBHost,
    out eUsbHost);
                PDOElement eUsbDevice = new PDOElement();
                UsbPDHelper.TryGetPayloadMsgElement(
    list,
    PDOEnum.DeviceCapUSBDevice,
    out eUsbDevice);
                PDOElement eModalOper = new PDOElement();
                UsbPDHelper.TryGetPayloadMsgElement(
    list,
    PDOEnum.ModalOperation,
    out eModalOper);
                PDOElement eXid = new PDOElement();
                UsbPDHelper.TryGetPayloadMsgElement(
    list,
    PDOEnum.XID,
    out eXid);
                PDOElement ePid = new PDOElement();
                UsbPDHelper.TryGetPayloadMsgElement(
    list,
    PDOEnum.PID,
    out ePid);
                PDOElement eBcdDevice = new PDOElement();
                UsbPDHelper.TryGetPayloadMsgElement(
    list,
    PDOEnum.bcdDevice,
    out eBcdDevice);
                PDOElement eTID = new PDOElement();
                UsbPDHelper.TryGetPayloadMsgElement(
list,
PDOEnum.TID,
out eTID);
                #endregion
                #region update capabilities object
                VIFElement vifEl = new VIFElement(PDVendorInfoFields.TID);
                uint tidVal = eTID.ParamValue;
                vifEl.VIFSpecValue = (int)tidVal;
                vifEl.VIFSpecValueDesc = tidVal.ToString();
                Vifobj.AddVIFElement(vifEl);

                // VID, PID and bcdDevice are stored as 4-digit hex strings from GetHexString; TID
                // and XID are stored as decimal strings.
                vifEl = new VIFElement(PDVendorInfoFields.USB_VID);
                vifEl.VIFEnum = PDVendorInfoFields.USB_VID;
                uint vendorID = eVendorid.ParamValue;
                vifEl.VIFSpecValueDesc = UsbPDHelper.GetHexString(vendorID, 4);
                vifEl.VIFDecodeValueDesc = UsbPDHelper.GetHexString(vendorID, 4);
                Vifobj.AddVIFElement(vifEl);

                // The vendor name is looked up from the VID through GetVendorInfo.
                var vendorname = UsbPDHelper.GetVendorInfo((int)eVendorid.ParamValue);
                vifEl = new VIFElement(PDVendorInfoFields.VENDOR_NAME);
                vifEl.VIFSpecValueDesc = vendorname;
                Vifobj.AddVIFElement(vifEl);

                // The host, device and modal flags become YES when their value is positive.
                vifEl = new VIFElement(PDVendorInfoFields.DATA_CAPABLE_AS_USB_HOST);
                vifEl.VIFSpecValueDesc = GetPassFailCapDesc((int)(eUsbHost.ParamValue));
                Vifobj.AddVIFElement(vifEl);

                vifEl = new VIFElement(PDVendorInfoFields.DATA_CAPABLE_AS_USB_DEVICE);
                vifEl.VIFSpecValueDesc = GetPassFailCapDesc((int)(eUsbDevice.ParamValue));
                Vifobj.AddVIFElement(vifEl);

                vifEl = new VIFElement(PDVendorInfoFields.MODAL_OPERATION_SUPPORTED);
                vifEl.VIFSpecValueDesc = GetPassFailCapDesc((int)(eModalOper.ParamValue));
                vifEl.VIFSpecValue = (int)(eModalOper.ParamValue);
                Vifobj.AddVIFElement(vifEl);

                vifEl = new VIFElement(PDVendorInfoFields.XID);
                vifEl.VIFEnum = PDVendorInfoFields.XID;
                uint xidVal = eXid.ParamValue;
                vifEl.VIFSpecValueDesc = xidVal.ToString();
                vifEl.VIFSpecValue = (int)xidVal;
                vifEl.VIFDecodeValueDesc = xidVal.ToString();
                Vifobj.AddVIFElement(vifEl);

                vifEl = new VIFElement(PDVendorInfoFields.PID);
                vifEl.VIFEnum = PDVendorInfoFields.PID;
                uint pid = ePid.ParamValue;
                vifEl.VIFSpecValueDesc = UsbPDHelper.GetHexString(pid, 4);
                vifEl.VIFDecodeValueDesc = UsbPDHelper.GetHexString(pid, 4);
                Vifobj.AddVIFElement(vifEl);

                vifEl = new VIFElement(PDVendorInfoFields.BCDDEVICE);
                vifEl.VIFEnum = PDVendorInfoFields.BCDDEVICE;
                uint bcdDevice = eBcdDevice.ParamValue;
                vifEl.VIFSpecValueDesc = UsbPDHelper.GetHexString(bcdDevice, 4);
                vifEl.VIFDecodeValueDesc = UsbPDHelper.GetHexString(bcdDevice, 4);
                Vifobj.AddVIFElement(vifEl);
                #endregion
                // Type ID 3 or 4 takes the cable fields and type ID 5 the AMA fields; any other
                // type stops after the common fields. These fields go into VIFInfo_GetCaps
                // whatever Vifobj was passed.
                if (eTypeId.ParamValue == 3 || eTypeId.ParamValue == 4)
                {
                    #region get the cable message content
                    PDOElement eCblHW = new PDOElement();
                    UsbPDHelper.TryGetPayloadMsgElement(
list,
PDOEnum.CBL_HW_VERS,
out eCblHW);
                    PDOElement eCblFW = new PDOElement();
                    UsbPDHelper.TryGetPayloadMsgElement(
list,
PDOEnum.CBL_FW_VERS,
out eCblFW);
                    PDOElement eCblType = new PDOElement();
                    UsbPDHelper.TryGetPayloadMsgElement(
list,
PDOEnum.CBL_TYPEC_A,
out eCblType);
                    PDOElement eCblPlug = new PDOElement();
                    UsbPDHelper.TryGetPayloadMsgElement(
list,
PDOEnum.CBL_TYPEC_TYP,
out eCblPlug);
                    PDOElement eCblLat = new PDOElement();
                    UsbPDHelper.TryGetPayloadMsgElement(
list,
PDOEnum.CBL_LATENCY,
out eCblLat);
                    PDOElement eCblTermin = new PDOElement();
                    UsbPDHelper.TryGetPayloadMsgElement(
list,
PDOEnum.CBL_TERMINATION_TYP,
out eCblTermin);
                    PDOElement eCblCurr = new PDOElement();
                    UsbPDHelper.TryGetPayloadMsgElement(
list,
PDOEnum.CBL_VBUS_CURR,
out eCblCurr);
                    PDOElement eCblcnt = new PDOElement();
                    UsbPDHelper.TryGetPayloadMsgElement(
list,
PDOEnum.SOP_PP_CTRL,
out eCblcnt);
                    PDOElement eCblSuprSpd = new PDOElement();
                    UsbPDHelper.TryGetPayloadMsgElement(
list,
PDOEnum.CBL_SUPR_SPD,
out eCblSuprSpd);
                    #endregion
                    // Versions are written as "0x" plus uppercase hex; for example ParamValue 10
                    // becomes "0xA".
                    var hwCblVal = "0x" + eCblHW.ParamValue.ToString("X");
                    var fwCblVal = "0x" + eCblFW.ParamValue.ToString("X");
                    VIFInfo_GetCaps.AddVIFElement_DecimalValue
                        (PDVendorInfoFields.CABLE_HW_VERS, 0, hwCblVal);
                    VIFInfo_GetCaps.AddVIFElement_DecimalValue
                        (PDVendorInfoFields.CABLE_FW_VERS, 0, fwCblVal);
                    VIFInfo_GetCaps.AddVIFElement_DecimalValue
                        (PDVendorInfoFields.TYPE_C_TO_TYPE_A_B_C,
                        (int)eCblType.ParamValue,
                        UsbPDHelper.GetCableTypeCtoTypeABC((int)eCblType.ParamValue));
                    VIFInfo_GetCaps.AddVIFElement_DecimalValue
                        (PDVendorInfoFields.TYPE_C_TO_PLUG_RECEPTACLE,
                        (int)eCblPlug.ParamValue,
                        UsbPDHelper.GetCableTypeCtoPlugRecep((int)eCblPlug.ParamValue));
                    VIFInfo_GetCaps.AddVIFElement_DecimalValue
                        (PDVendorInfoFields.CABLE_LATENCY,
                        (int)eCblLat.ParamValue,
                        UsbPDHelper.GetCableLatency((int)eCblLat.ParamValue));
                    VIFInfo_GetCaps.AddVIFElement_DecimalValue
                        (PDVendorInfoFields.CABLE_TERMINATION_TYPE,
                        (int)eCblTermin.ParamValue,
                        UsbPDHelper.GetCableTerminationType((int)eCblTermin.ParamValue));
                    VIFInfo_GetCaps.AddVIFElement_DecimalValue
                        (PDVendorInfoFields.CABLE_VBUS_CURRENT,
                        (int)eCblCurr.ParamValue,
                        UsbPDHelper.GetCableVbusCurrentHandlingCap((int)eCblCurr.ParamValue));
                    // VBUS_THROUGH_CABLE is YES only for current codes 1 and 2.
                    if (eCblCurr.ParamValue == 1 || eCblCurr.ParamValue == 2)//3A or 5A
                    {
                        VIFInfo_GetCaps.AddVIFElement_SelectStatus
                            (PDVendorInfoFields.VBUS_THROUGH_CABLE,
                            GetPassFailCapDesc(1));
                    }
                    else
                    {
                        VIFInfo_GetCaps.AddVIFElement_SelectStatus
                            (PDVendorInfoFields.VBUS_THROUGH_CABLE,
                            GetPassFailCapDesc(0));
                    }
                    VIFInfo_GetCaps.AddVIFElement_SelectStatus
                        (PDVendorInfoFields.CABLE_SOP_PP_CONTROLLER,
                        GetPassFailCapDesc((int)eCblcnt.ParamValue));
                    VIFInfo_GetCaps.AddVIFElement_DecimalValue
                        (PDVendorInfoFields.CABLE_SUPERSPEED_SUPPORT,
                        (int)eCblSuprSpd.ParamValue,
                        UsbPDHelper.GetCableSuperSpeedSupported((int)eCblSuprSpd.ParamValue));
                }
                else if (eTypeId.ParamValue == 5)// AMA
                {
                    #region get the cable message content
                    PDOElement eAMAHW = new PDOElement();
                    UsbPDHelper.TryGetPayloadMsgElement(
list,
PDOEnum.CBL_HW_VERS,
out eAMAHW);
                    PDOElement eAMAFW = new PDOElement();
                    UsbPDHelper.TryGetPayloadMsgElement(
list,
PDOEnum.CBL_FW_VERS,
out eAMAFW);
                    PDOElement eVconn = new PDOElement();
                    UsbPDHelper.TryGetPayloadMsgElement(
list,
PDOEnum.VCONN_REQD,
out eVconn);
                    PDOElement eVbus = new PDOElement();
                    UsbPDHelper.TryGetPayloadMsgElement(
list,
PDOEnum.VBUS_REQD,
out eVbus);
                    PDOElement eSuperSpd = new PDOElement();
                    UsbPDHelper.TryGetPayloadMsgElement(
list,
PDOEnum.CBL_SUPR_SPD,
out eSuperSpd);
                    PDOElement eVconnPwr = new PDOElement();
                    UsbPDHelper.TryGetPayloadMsgElement(
list,
PDOEnum.AMA_VCONN_POWER,
out eVconnPwr);
                    #endregion
                    var hwAmaVal = "0x" + eAMAHW.ParamValue.ToString("X");
                    var fwAmaVal = "0x" + eAMAFW.ParamValue.ToString("X");
                    VIFInfo_GetCaps.AddVIFElement_DecimalValue
                        (PDVendorInfoFields.AMA_HW_VERS,
                        0,
                        hwAmaVal);
                    VIFInfo_GetCaps.AddVIFElement_DecimalValue
                        (PDVendorInfoFields.AMA_FW_VERS,
                        0,
                        fwAmaVal);
                    VIFInfo_GetCaps.AddVIFElement_SelectStatus
                        (PDVendorInfoFields.AMA_VCONN_REQD,
                        GetPassFailCapDesc((int)eVconn.ParamValue));
                    VIFInfo_GetCaps.AddVIFElement_SelectStatus
                        (PDVendorInfoFields.AMA_VBUS_REQD,
                        GetPassFailCapDesc((int)eVbus.ParamValue));
                    VIFInfo_GetCaps.AddVIFElement_DecimalValue
                        (PDVendorInfoFields.AMA_SUPERSPEED_SUPPORT,
                        (int)eSuperSpd.ParamValue,
                        UsbPDHelper.GetAMA_SuperSpeedSupported((int)eSuperSpd.ParamValue));
                    VIFInfo_GetCaps.AddVIFElement_DecimalValue
                        (PDVendorInfoFields.AMA_VCONN_POWER,
                        (int)eVconnPwr.ParamValue,
                        UsbPDHelper.GetAMA_VCONN_Power((int)eVconnPwr.ParamValue));
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Developement,
                    "USBPD : UpdateVdmFromFW() -> ",
                    ex);
            }
        }

        /// <summary>
        /// Updates Snk Caps received from FW
        /// </summary>
        /// <param name="list"> list of PD data objects</param>
        /// <param name="vifobj"> list object for vendorinformation </param>
        public void UpdateProductCapSnkInfoFromFW(List<PDOData> list, VIFInfo vifobj)
        {
            try
            {
                int get_mvolt_factor = 1;
                double maxPower = 0;
                // The sink list is emptied before the loop, so it ends holding exactly this
                // message's PDOs.
                if (vifobj.ListSinkPDO.Count > 0)
                    vifobj.ListSinkPDO.Clear();
                vifobj.ListSinkPDO.Clear();
                for (int i = 0; i < list.Count; i++)
                {
                    // Each PDO is wrapped in a one-item list so the element lookups read only that
                    // PDO; PDO_Index is 1-based.
                    SINK_PDO powerProfile = new SINK_PDO();
                    var templist = new List<PDOData>();
                    templist.Add(list[i]);

                    powerProfile.PDO_Index = i + 1;
                    PDOElement supType = new PDOElement();
                    UsbPDHelper.TryGetPayloadMsgElement(
                            templist,
                            PDOEnum.PowerSupplyType,
                            out supType);
                    // The supply type picks one of four decoding blocks. A type matching none of
                    // them still adds an entry, with only its index set.
                    var type_of_pdf = (PowerSupplyType)((int)supType.ParamValue);
                    if (type_of_pdf == PowerSupplyType.Fixed)
                    {
                        powerProfile.Supply_Type = PowerSupplyType.Fixed;
                        PDOElement volt = new PDOElement();
                        UsbPDHelper.TryGetPayloadMsgElement(
                            templist,
                            PDOEnum.FixedVoltage,
                            out volt);
                        PDOElement curr = new PDOElement();
                        UsbPDHelper.TryGetPayloadMsgElement(
                            templist,
                            PDOEnum.FixedCurrent,
                            out curr);
                        // Fixed PDOs contribute voltage times current, passed through GetMaxPDO;
                        // the largest result across all PDOs becomes the sink power.
                        var sentMaxVal = volt.DecValue * curr.DecValue;
                        sentMaxVal = ModuleHelper.GetMaxPDO(sentMaxVal);
                        maxPower = Math.Max(sentMaxVal, maxPower);
                        powerProfile.Voltage.SpecStrValue =
                            (volt.ParamValue * get_mvolt_factor).ToString();
                        powerProfile.Voltage.DecStrValue =
                            (volt.DecValue * get_mvolt_factor).ToString();
                        powerProfile.OpCurrent.SpecStrValue = curr.ParamValue.ToString();
                        powerProfile.OpCurrent.DecStrValue = curr.DecValue.ToString();

                        // HIGHER_CAPABILITY_SET is read only from the first PDO, and only when
                        // that PDO is Fixed.
                        if (i == 0)
                        {
                            PDOElement eHigCap = new PDOElement();
                            if (UsbPDHelper.TryGetPayloadMsgElement(
                                templist,
                                PDOEnum.HigCap,
                                out eHigCap))
                            {
                                vifobj.AddVIFElement_SelectStatus(
                                    PDVendorInfoFields.HIGHER_CAPABILITY_SET,
                                    GetPassFailCapDesc((int)eHigCap.ParamValue));
                            }
                        }
                        //DUT's Fr Swap support according to Port initial type and RP
                        PDOElement evFRSwap = new PDOElement();
                        if (UsbPDHelper.TryGetPayloadMsgElement(
                            templist,
                            PDOEnum.FRSwapTypeCurr,
                            out evFRSwap))
                        {
                            var DutFrSwapElm = new VIFElement(
                                PDVendorInfoFields.FR_SWAP_REQD_TYPE_C_CURRENT_AS_INITIAL_SOURCE);
                            DutFrSwapElm.VIFSpecValueDesc = evFRSwap.ParamValue.ToString();
                            DutFrSwapElm.VIFDecodeValueDesc = "FR_Swap not supported";
                            // Codes 1 to 3 get readable descriptions, and any other value keeps
                            // the not-supported text; for example 2 gives "1.5A @ 5V".
                            if (evFRSwap.ParamValue == 1)
                                DutFrSwapElm.VIFDecodeValueDesc = "Default USB Power";
                            else if (evFRSwap.ParamValue == 2)
                                DutFrSwapElm.VIFDecodeValueDesc = "1.5A @ 5V";
                            else if (evFRSwap.ParamValue == 3)
                                DutFrSwapElm.VIFDecodeValueDesc = "3.0A @ 5V";
                            VIFInfo_GetCaps.AddVIFElement(DutFrSwapElm);
                        }

                    }
                    if (type_of_pdf == PowerSupplyType.Variable)
                    {
                        powerProfile.Supply_Type = PowerSupplyType.Variable;
                        PDOElement volt = new PDOElement();
                        UsbPDHelper.TryGetPayloadMsgElement(
                            templist,
                            PDOEnum.MaxVoltage,
                            out volt);
                        PDOElement volt2 = new PDOElement();
                        UsbPDHelper.TryGetPayloadMsgElement(
                            templist,
                            PDOEnum.MinVoltage,
                            out volt2);
                        PDOElement power = new PDOElement();
                        UsbPDHelper.TryGetPayloadMsgElement(
                            templist,
                            PDOEnum.Power4VoltSink,
                            out power);
                        // For Variable PDOs, voltage times (power / voltage) gives back the power
                        // field itself; for example 20 and 45 give 45 before GetMaxPDO.
                        var power1 = (volt.DecValue * (power.DecValue / volt.DecValue));
                        power1 = ModuleHelper.GetMaxPDO(power1);
                        maxPower = Math.Max(power1, maxPower);
                        powerProfile.MaxVoltage.SpecStrValue =
                            (volt.ParamValue * get_mvolt_factor).ToString();
                        powerProfile.MaxVoltage.DecStrValue =
                            (volt.DecValue * get_mvolt_factor).ToString();
                        powerProfile.MinVoltage.SpecStrValue =
                            (volt2.ParamValue * get_mvolt_factor).ToString();
                        powerProfile.MinVoltage.DecStrValue =
                            (volt2.DecValue * get_mvolt_factor).ToString();
                        powerProfile.OpPower.SpecStrValue =
                            (power.ParamValue * get_mvolt_factor).ToString();
                        powerProfile.OpPower.DecStrValue =
                            (power.DecValue * get_mvolt_factor).ToString();
                    }
                    if (type_of_pdf == PowerSupplyType.Battery)
                    {
                        powerProfile.Supply_Type = PowerSupplyType.Battery;
                        PDOElement volt = new PDOElement();
                        UsbPDHelper.TryGetPayloadMsgElement(
                            templist,
                            PDOEnum.MaxVoltage,
                            out volt);
                        PDOElement volt2 = new PDOElement();
                        UsbPDHelper.TryGetPayloadMsgElement(
                            templist,
                            PDOEnum.MinVoltage,
                            out volt2);
                        PDOElement curr = new PDOElement();
                        UsbPDHelper.TryGetPayloadMsgElement(
                            templist,
                            PDOEnum.FixedCurrent,
                            out curr);
                        // Battery and Programmable PDOs use the MaxVoltage and FixedCurrent
                        // elements for their power product.
                        var power1 = volt.DecValue * curr.DecValue;
                        power1 = ModuleHelper.GetMaxPDO(power1);
                        maxPower = Math.Max(power1, maxPower);
                        powerProfile.MaxVoltage.SpecStrValue =
                            (volt.ParamValue * get_mvolt_factor).ToString();
                        powerProfile.MaxVoltage.DecStrValue =
                            (volt.DecValue * get_mvolt_factor).ToString();
                        powerProfile.MinVoltage.SpecStrValue =
                            (volt2.ParamValue * get_mvolt_factor).ToString();
                        powerProfile.MinVoltage.DecStrValue =
                            (volt2.DecValue * get_mvolt_factor).ToString();
                        powerProfile.OpCurrent.SpecStrValue =
                            (curr.ParamValue * get_mvolt_factor).ToString();
                        powerProfile.OpCurrent.DecStrValue =
                            (curr.DecValue * get_mvolt_factor).ToString();
                    }
                    if (type_of_pdf == PowerSupplyType.Programmable)
                    {
                        powerProfile.Supply_Type = PowerSupplyType.Programmable;
                        PDOElement volt = new PDOElement();
                        UsbPDHelper.TryGetPayloadMsgElement(
                            templist,
                            PDOEnum.MaxVoltage,
                            out volt);
                        PDOElement volt2 = new PDOElement();
                        UsbPDHelper.TryGetPayloadMsgElement(
                            templist,
                            PDOEnum.MinVoltage,
                            out volt2);
                        PDOElement curr = new PDOElement();
                        UsbPDHelper.TryGetPayloadMsgElement(
                            templist,
                            PDOEnum.FixedCurrent,
                            out curr);
                        var power1 = volt.DecValue * curr.DecValue;
                        power1 = ModuleHelper.GetMaxPDO(power1);
                        maxPower = Math.Max(power1, maxPower);
                        powerProfile.MaxVoltage.SpecStrValue =
                            (volt.ParamValue * get_mvolt_factor).ToString();
                        powerProfile.MaxVoltage.DecStrValue =
                            (volt.DecValue * get_mvolt_factor).ToString();
                        powerProfile.MinVoltage.SpecStrValue =
                            (volt2.ParamValue * get_mvolt_factor).ToString();
                        powerProfile.MinVoltage.DecStrValue =
                            (volt2.DecValue * get_mvolt_factor).ToString();
                        powerProfile.OpCurrent.SpecStrValue =
                            (curr.ParamValue * get_mvolt_factor).ToString();
                        powerProfile.OpCurrent.DecStrValue =
                            (curr.DecValue * get_mvolt_factor).ToString();
                    }
                    vifobj.ListSinkPDO.Add(powerProfile);
                }
                VIFElement element = new VIFElement(PDVendorInfoFields.PD_POWER_AS_SINK);
                // The largest value is scaled by 1000 and truncated to Int32; for example a
                // GetMaxPDO result of 45 gives 45000. This field and NUM_SNK_PDOS go to
                // VIFInfo_GetCaps rather than vifobj.
                maxPower *= 1000.0;
                element.VIFSpecValue = (Int32)maxPower;
                element.VIFSpecValueDesc = ((Int32)maxPower).ToString();
                element.VIFDecodeValue = (Int32)maxPower;
                VIFInfo_GetCaps.AddVIFElement(element);

                element = new VIFElement(PDVendorInfoFields.NUM_SNK_PDOS);
                element.VIFSpecValue = list.Count;
                element.VIFSpecValueDesc = list.Count.ToString();
                VIFInfo_GetCaps.AddVIFElement(element);
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Developement,
                    "USBPD : UpdateSnkCapFromFW() -> ",
                    ex);
            }
        }
        /// <summary>
        /// Updates SVID Info received from FW
        /// </summary>
        /// <param name="list"> list of PD data objects</param>
        public void UpdateProductCapSVIDFromFW(List<PDOData> list)
        {
            try
            {
                // SVID_FIXED and the minimum count are fixed values. The maximum count and the
                // SVID list come from SVIDInfolist, built by CaptureVDM_Packets.
                VIFInfo_GetCaps.AddVIFElement_DecimalValue
                    (PDVendorInfoFields.SVID_FIXED, 0, "-");
                VIFElement element = new VIFElement(PDVendorInfoFields.NUM_SVIDS_MIN);
                int _indupnummsg = 1;
                element.VIFSpecValue = _indupnummsg;
                element.VIFSpecValueDesc = _indupnummsg.ToString();
                VIFInfo_GetCaps.AddVIFElement(element);
                int tivi = SVIDInfolist.Count;
                element = new VIFElement(PDVendorInfoFields.NUM_SVIDS_MAX);
                element.VIFSpecValue = tivi;
                element.VIFSpecValueDesc = tivi.ToString();
                VIFInfo_GetCaps.AddVIFElement(element);
                // The VIF SVID list is cleared and refilled, so it mirrors SVIDInfolist as it is
                // at the time of the call.
                VIFInfo_GetCaps.SVIDList.Clear();
                VIFInfo_GetCaps.SVIDList.AddRange(SVIDInfolist);
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Developement,
                    "USBPD : UpdateSVIDFromFW() -> ",
                    ex);
            }
        }
        /// <summary>
        /// Updates Extended messages received from FW
        /// </summary>
        /// <param name="pdmsg"> received message</param>
        /// <param name="vifobj"> list object for vendorinformation </param>
        private void UpdateProductCapExtendedMessages(PDMessage pdmsg, VIFInfo vifobj)
        {
            try
            {
                if (pdmsg.msgType == MsgType.Battery_Cap)
                {
                    // Battery_Cap reads BatInstCount from the second PDO and the battery-powered
                    // flag from byte 22 of the raw byte list. Both count fields below take the
                    // same BatInstCount value.
                    PDOData data = pdmsg.PdoList[1];
                    PDOElement eBatInstCnt = data.GetPDOElement(PDOEnum.BatInstCount);
                    if (pdmsg.PdoByteList[22] != 0)
                    {
                        VIFInfo_GetCaps.AddVIFElement_SelectStatus(
                            PDVendorInfoFields.PORT_BATTERY_POWERED,
                            "YES");
                    }
                    else
                    {
                        VIFInfo_GetCaps.AddVIFElement_SelectStatus(
                            PDVendorInfoFields.PORT_BATTERY_POWERED,
                            "NO");
                    }
                    VIFElement element = new VIFElement(PDVendorInfoFields.NUM_FIXED_BATTERIES);
                    element.VIFEnum = PDVendorInfoFields.NUM_FIXED_BATTERIES;
                    element.VIFSpecValueDesc = eBatInstCnt.ParamValue.ToString();
                    element.VIFDecodeValueDesc = eBatInstCnt.ParamValue.ToString();
                    vifobj.AddVIFElement(element);

                    element = new VIFElement(PDVendorInfoFields.NUM_SWAPPABLE_BATTERY_SLOTS);
                    element.VIFEnum = PDVendorInfoFields.NUM_SWAPPABLE_BATTERY_SLOTS;
                    element.VIFSpecValueDesc = eBatInstCnt.ParamValue.ToString();
                    element.VIFDecodeValueDesc = eBatInstCnt.ParamValue.ToString();
                    vifobj.AddVIFElement(element);
                }
                else if (pdmsg.msgType == MsgType.Manufacturer_Info)
                {
                    if (pdmsg != null)
                    {
                        UInt32 mivid = 0, mipid = 0;
                        if (pdmsg.PdoByteList.Count > 3)
                        {
                            // VID and PID are little-endian 16-bit values from bytes 2-3 and 4-5;
                            // for example bytes 0x34, 0x12 give VID 0x1234. With fewer than six
                            // bytes the PID stays 0, and with three or fewer nothing is written.
                            mivid = (UInt32)((pdmsg.PdoByteList[3]) << 8
                                  | (pdmsg.PdoByteList[2]));
                            if (pdmsg.PdoByteList.Count > 5)
                                mipid = (UInt32)((pdmsg.PdoByteList[5]) << 8
                                       | (pdmsg.PdoByteList[4]));

                            var mfrender = UsbPDHelper.GetVendorInfo((int)mivid);
                            VIFInfo_GetCaps.AddVIFElement_DecimalValue
                                (PDVendorInfoFields.VENDOR_NAME, 0,
                                mfrender);
                            var manidstr = UsbPDHelper.GetHexString(mivid, 4);
                            var manid = UsbPDHelper.GetHexString(mipid, 4);
                            VIFElement element = new VIFElement(PDVendorInfoFields.MANUFACTURER_INFO_PID);
                            element.VIFEnum = PDVendorInfoFields.MANUFACTURER_INFO_PID;
                            element.VIFSpecValueDesc = manid;
                            element.VIFDecodeValueDesc = manid;
                            vifobj.AddVIFElement(element);
                            element = new VIFElement(PDVendorInfoFields.MANUFACTURER_INFO_VID);
                            element.VIFEnum = PDVendorInfoFields.MANUFACTURER_INFO_VID;
                            element.VIFSpecValueDesc = manidstr;
                            element.VIFDecodeValueDesc = manidstr;
                            vifobj.AddVIFElement(element);
                        }
                    }
                }
                else if (pdmsg.msgType == MsgType.Security_Message)
                {
                    // Security_Message only marks support as 1.
                    VIFInfo_GetCaps.AddVIFElement_DecimalValue
                        (PDVendorInfoFields.SECURITY_MSGS_SUPPORTED, 1, "1");
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Developement,
                    "USBPD : UpdateExtendedMessages() -> ",
                    ex);
            }
        }

        private void UpdateDataRoleswap(List<PDMessage> MsgList)
        {
            // Both directions start as NO. A DR_Swap counts only when the message two places on is
            // a device Accept. A tester DR_Swap with role UFP, or a device DR_Swap with role DFP,
            // sets TO_DFP; the other two combinations set TO_UFP. Example: a tester DR_Swap marked
            // UFP with a device Accept two places later sets DR_SWAP_TO_DFP_SUPPORTED to YES.
            VIFInfo_GetCaps.AddVIFElement_SelectStatus
                    (PDVendorInfoFields.DR_SWAP_TO_DFP_SUPPORTED, "NO");
            VIFInfo_GetCaps.AddVIFElement_SelectStatus
                (PDVendorInfoFields.DR_SWAP_TO_UFP_SUPPORTED, "NO");
            #region update data swap messages
            //DR_Swap followed by Accept is formulated as DR Swap Supported

            for (int i = 0; i < MsgList.Count; i++)
            {
                //if DR_Swap
                if (MsgList[i].msgType == MsgType.DR_Swap)
                {
                    //if the next message is a Accept; 
                    if (MsgList.Count > i + 2)
                    {
                        // The Count check keeps i + 2 inside the list, so a DR_Swap in the last
                        // two positions is ignored.
                        if (MsgList[i + 2].msgType == MsgType.Accept && !MsgList[i + 2].IsTesterMsg)
                        {
                            if (MsgList[i].IsTesterMsg && MsgList[i].msgDataRole == PD_PORT_Type.UFP)
                                VIFInfo_GetCaps.AddVIFElement_SelectStatus
                                    (PDVendorInfoFields.DR_SWAP_TO_DFP_SUPPORTED, "YES");
                            else if (!MsgList[i].IsTesterMsg && MsgList[i].msgDataRole == PD_PORT_Type.UFP)
                                VIFInfo_GetCaps.AddVIFElement_SelectStatus
                                    (PDVendorInfoFields.DR_SWAP_TO_UFP_SUPPORTED, "YES");
                            else if (MsgList[i].IsTesterMsg && MsgList[i].msgDataRole == PD_PORT_Type.DFP)
                                VIFInfo_GetCaps.AddVIFElement_SelectStatus
                                    (PDVendorInfoFields.DR_SWAP_TO_UFP_SUPPORTED, "YES");
                            else if (!MsgList[i].IsTesterMsg && MsgList[i].msgDataRole == PD_PORT_Type.DFP)
                                VIFInfo_GetCaps.AddVIFElement_SelectStatus
                                    (PDVendorInfoFields.DR_SWAP_TO_DFP_SUPPORTED, "YES");
                        }
                    }
                }
            }
            #endregion
        }
        /// <summary>
        /// Updates Header message received from FW
        /// </summary>
        public void UpdateProductCapHeaderFromFW(List<int> listrev)
        {
            int ienumms = -1;
            try
            {
                #region update  Spec Revision
                PDOElement ePdRev = new PDOElement();
                PDOData data = new PDOData("");
                UsbPDHelper.TryGetHeaderMsgElement(data, PDOEnum.SpecRevision, out ePdRev);
                ienumms = (int)ePdRev.ParamValue;
                int rev_count = 0;
                int rev_val = 0;
                //Spec Rev can be 1.0 or 2.0 or 3.0
                for (int indspec = 0; indspec < listrev.Count; indspec++)
                {
                    // Each positive entry's index is taken as the revision, not the entry's value.
                    // Example: listrev [0, 0, 5, 0] gives rev_count 1 and rev_val 2.
                    if (listrev[indspec] > 0)
                    {
                        rev_count++;
                        rev_val = indspec;
                    }
                }
                string ssrev = "";
                string ssrev1 = "";
                // With one revision, ssrev1 holds the index text and ssrev the GetSpecRevision
                // name. With several, ssrev joins the indices with "/" and ssrev1 joins the names.
                // Example: positives at indices 2 and 3 give ssrev "2/3".
                if (rev_count == 1)
                {
                    ssrev1 = rev_val.ToString();
                    ssrev = UsbPDHelper.GetSpecRevision(rev_val);
                }
                else if (rev_count > 1)
                {
                    //more than one rev of specs are used by the deivce
                    bool bsetfr = false;
                    for (int indspec = 0; indspec < listrev.Count; indspec++)
                    {
                        if (listrev[indspec] > 0)
                        {
                            if (bsetfr == false)
                            {
                                bsetfr = true;
                                ssrev = indspec.ToString();
                                ssrev1 = UsbPDHelper.GetSpecRevision(indspec);
                            }
                            else
                            {
                                ssrev = ssrev + "/" + indspec.ToString();
                                ssrev1 = ssrev1 + "/" + UsbPDHelper.GetSpecRevision(indspec);
                            }
                        }
                    }
                }
                // ssrev1 becomes the description of a PD_SPECIFICATION_REVISION element built
                // here.
                VIFElement objVifele = new VIFElement();
                objVifele.VIFEnum = PDVendorInfoFields.PD_SPECIFICATION_REVISION;
                objVifele.VIFSpecValueDesc = ssrev1;
                #endregion
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Developement,
                    "USBPD : UpdateHeaderFromFW() -> ",
                    ex);
            }
        }
        /// <summary>
        /// Updates Rdo received from FW
        /// </summary>
        public void UpdateProductCapRequestFromFW(List<PDOData> list, VIFInfo vifobj)
        {
            // Has no try block, so exceptions reach the caller; in this class that caller is
            // UpdateFWMsgIntoVIFObj's handler. Each RDO is looked up on its own.
            for (int i = 0; i < list.Count; i++)
            {
                List<PDOData> templist = new List<PDOData>();
                templist.Add(list[i]);
                PDOElement empcap = new PDOElement();
                PDOElement eUSBNoSupend = new PDOElement();
                if (UsbPDHelper.TryGetPayloadMsgElement(
                            templist,
                            PDOEnum.MayGiveBack,
                            out empcap))
                {
                    // The GiveBack and No-USB-Suspend flags map their DecValue through
                    // GetPassFailCapDesc.
                    vifobj.AddVIFElement_SelectStatus(
                        PDVendorInfoFields.GIVEBACK_MAY_BE_SET,
                        GetPassFailCapDesc((int)empcap.DecValue));
                }
                if (UsbPDHelper.TryGetPayloadMsgElement(
                            templist,
                            PDOEnum.USBSupendShouldbeMaintained,
                            out eUSBNoSupend))
                {
                    VIFElement eleResult = new VIFElement(
                         PDVendorInfoFields.NO_USB_SUSPEND_MAY_BE_SET);
                    eleResult.VIFSpecValueDesc =
                        GetPassFailCapDesc((int)eUSBNoSupend.DecValue);
                    vifobj.AddVIFElement(eleResult);
                }
            }
        }
        /// <summary>
        /// Any positive value gives "YES", and zero or a negative value gives "NO"; for example 2
        /// gives "YES", while 0 and -1 give "NO".
        /// </summary>
        public string GetPassFailCapDesc(int ind)
        {
            string strcapsel = "NO";
            if (ind > 0)
            {
                strcapsel = "YES";
            }
            return strcapsel;
        }
        /// <summary>
        /// Updates Src Caps received from FW
        /// </summary>
        /// <param name="list"> list of PD data objects</param>
        /// <param name="vifobj"> list object for vendorinformation </param>
        public void UpdateProductCapSrcInfoFromFW(List<PDOData> list, VIFInfo vifobj)
        {
            try
            {
                int get_mvolt_factor = 1;
                // The source list is emptied so it holds only this message's PDOs, numbered from
                // 1.
                if (vifobj.ListSourcePDO.Count > 0)
                    vifobj.ListSourcePDO.Clear();

                // Lets only the first Fixed PDO set the suspend, unconstrained-power and USB-comms
                // fields.
                bool IsOC_validate = true;
                double maxPower = 0;
                for (int i = 0; i < list.Count; i++)
                {
                    SOURCE_PDO powerProfile = new SOURCE_PDO();
                    var templist = new List<PDOData>();
                    templist.Add(list[i]);
                    PDOElement eSupplyType = new PDOElement();
                    UsbPDHelper.TryGetPayloadMsgElement(
                            templist,
                            PDOEnum.PowerSupplyType,
                            out eSupplyType);
                    powerProfile.PDO_Index = i + 1;
                    if (eSupplyType.ParamValue == (uint)PowerSupplyType.Fixed)
                    {
                        powerProfile.Supply_Type = PowerSupplyType.Fixed;

                        PDOElement eVolt = new PDOElement();
                        UsbPDHelper.TryGetPayloadMsgElement(
                            templist,
                            PDOEnum.FixedVoltage,
                            out eVolt);
                        PDOElement eCurr = new PDOElement();
                        UsbPDHelper.TryGetPayloadMsgElement(
                            templist,
                            PDOEnum.MaxCurrent,
                            out eCurr);
                        PDOElement ePkCurr = new PDOElement();
                        UsbPDHelper.TryGetPayloadMsgElement(
                            templist,
                            PDOEnum.PeakCurrent,
                            out ePkCurr);
                        // Fixed PDOs use voltage times MaxCurrent, passed through GetMaxPDO.
                        var sentMaxVal = eVolt.DecValue * eCurr.DecValue;
                        sentMaxVal = ModuleHelper.GetMaxPDO(sentMaxVal);
                        maxPower = Math.Max(sentMaxVal, maxPower);
                        // Peak-current code 0, or any value not listed, reads "100%_IOC"; 1 reads
                        // "150%_IOC"; 2 and 3 read "200%_IOC".
                        var decval = "100%_IOC";
                        if (ePkCurr.ParamValue == 1)
                            decval = "150%_IOC";
                        else if (ePkCurr.ParamValue == 2)
                            decval = "200%_IOC";
                        else if (ePkCurr.ParamValue == 3)
                            decval = "200%_IOC";
                        powerProfile.PeakCurrent.SpecStrValue =
                            ePkCurr.ParamValue.ToString();
                        powerProfile.PeakCurrent.DecStrValue =
                            decval;
                        powerProfile.Voltage.SpecStrValue =
                            (eVolt.ParamValue * get_mvolt_factor).ToString();
                        powerProfile.Voltage.DecStrValue =
                            (eVolt.DecValue * get_mvolt_factor).ToString();
                        powerProfile.MaxCurrent.SpecStrValue =
                            (eCurr.ParamValue * get_mvolt_factor).ToString();                        
                        powerProfile.MaxCurrent.DecStrValue =
                            (eCurr.DecValue * get_mvolt_factor).ToString();
                        if (IsOC_validate == true)
                        {
                            IsOC_validate = false;
                            PDOElement eDrpDB = new PDOElement();
                            if (UsbPDHelper.TryGetPayloadMsgElement(
                                templist,
                                PDOEnum.DRPDB,
                                out eDrpDB))
                            {
                                // The suspend field is the inverse of DRPDB: DecValue 0 gives YES,
                                // anything else gives NO.
                                if (eDrpDB.DecValue == 0)
                                    VIFInfo_GetCaps.AddVIFElement_SelectStatus(
                                        PDVendorInfoFields.USB_SUSPEND_MAY_BE_CLEARED,
                                        GetPassFailCapDesc(1));
                                else
                                    VIFInfo_GetCaps.AddVIFElement_SelectStatus(
                                        PDVendorInfoFields.USB_SUSPEND_MAY_BE_CLEARED,
                                        GetPassFailCapDesc(0));
                            }
                            PDOElement eDrpEATT = new PDOElement();
                            if (UsbPDHelper.TryGetPayloadMsgElement(
                                templist,
                                PDOEnum.DRPEATT,
                                out eDrpEATT))
                            {
                                VIFInfo_GetCaps.AddVIFElement_SelectStatus(
                                    PDVendorInfoFields.UNCONSTRAINED_POWER,
                                    GetPassFailCapDesc((int)eDrpEATT.DecValue));
                            }
                            PDOElement eUSBCAP = new PDOElement();
                            if (UsbPDHelper.TryGetPayloadMsgElement(
                                templist,
                                PDOEnum.DRD,
                                out eUSBCAP))
                            {
                                VIFInfo_GetCaps.AddVIFElement_SelectStatus(
                                    PDVendorInfoFields.USB_COMMS_CAPABLE,
                                    GetPassFailCapDesc((int)eUSBCAP.DecValue));
                            }
                        }
                    }
                    else if (eSupplyType.ParamValue == (uint)PowerSupplyType.Variable)
                    {
                        powerProfile.Supply_Type = PowerSupplyType.Variable;
                        PDOElement eMaxVoltage = new PDOElement();
                        UsbPDHelper.TryGetPayloadMsgElement(
                            templist,
                            PDOEnum.MaxVoltage,
                            out eMaxVoltage);
                        PDOElement eMinVoltage = new PDOElement();
                        UsbPDHelper.TryGetPayloadMsgElement(
                            templist,
                            PDOEnum.MinVoltage,
                            out eMinVoltage);
                        PDOElement eMaxPower = new PDOElement();
                        UsbPDHelper.TryGetPayloadMsgElement(
                            templist,
                            PDOEnum.MaxCurrent,
                            out eMaxPower);
                        maxPower = Math.Max(maxPower, eMaxPower.DecValue);
                        powerProfile.MaxVoltage.SpecStrValue =
                                (eMaxVoltage.ParamValue * get_mvolt_factor).ToString();
                        powerProfile.MaxVoltage.DecStrValue =
                            (eMaxVoltage.ParamValue * get_mvolt_factor).ToString();
                        powerProfile.MinVoltage.SpecStrValue =
                                (eMinVoltage.ParamValue * get_mvolt_factor).ToString();
                        powerProfile.MinVoltage.DecStrValue =
                            (eMinVoltage.DecValue * get_mvolt_factor).ToString();
                        powerProfile.MaxPower.SpecStrValue =
                                (eMaxPower.ParamValue * get_mvolt_factor).ToString();
                        powerProfile.MaxPower.DecStrValue =
                            eMaxPower.DecValue.ToString();
                    }
                    else if (eSupplyType.ParamValue == (uint)PowerSupplyType.Battery)
                    {
                        powerProfile.Supply_Type = PowerSupplyType.Battery;
                        PDOElement eMaxVoltage = new PDOElement();
                        UsbPDHelper.TryGetPayloadMsgElement(
                            templist,
                            PDOEnum.MaxVoltage,
                            out eMaxVoltage);
                        PDOElement eMinVoltage = new PDOElement();
                        UsbPDHelper.TryGetPayloadMsgElement(
                            templist,
                            PDOEnum.MinVoltage,
                            out eMinVoltage);
                        PDOElement eMaxCurrent = new PDOElement();
                        UsbPDHelper.TryGetPayloadMsgElement(
                            templist,
                            PDOEnum.MaxCurrent,
                            out eMaxCurrent);
                        var val = eMaxVoltage.DecValue * eMaxCurrent.DecValue;
                        val = ModuleHelper.GetMaxPDO(val);
                        maxPower = Math.Max(val, maxPower);
                        powerProfile.MaxVoltage.SpecStrValue =
                            (eMaxVoltage.ParamValue * get_mvolt_factor).ToString();
                        powerProfile.MaxVoltage.DecStrValue =
                            (eMaxVoltage.ParamValue * get_mvolt_factor).ToString();
                        powerProfile.MinVoltage.SpecStrValue =
                                (eMinVoltage.ParamValue * get_mvolt_factor).ToString();
                        powerProfile.MinVoltage.DecStrValue =
                            (eMinVoltage.DecValue * get_mvolt_factor).ToString();
                        powerProfile.MaxCurrent.SpecStrValue =
                                (eMaxCurrent.ParamValue * get_mvolt_factor).ToString();
                        powerProfile.MaxCurrent.DecStrValue =
                            (eMaxCurrent.DecValue * get_mvolt_factor).ToString();
                    }
                    else if (eSupplyType.ParamValue == (uint)PowerSupplyType.Programmable)
                    {
                        powerProfile.Supply_Type = PowerSupplyType.Programmable;
                        PDOElement eMaxVoltage = new PDOElement();
                        UsbPDHelper.TryGetPayloadMsgElement(
                            templist,
                            PDOEnum.MaxVoltage,
                            out eMaxVoltage);
                        PDOElement eMinVoltage = new PDOElement();
                        UsbPDHelper.TryGetPayloadMsgElement(
                            templist,
                            PDOEnum.MinVoltage,
                            out eMinVoltage);
                        PDOElement eMaxLimitVoltage = new PDOElement();
                        UsbPDHelper.TryGetPayloadMsgElement(
                            templist,
                            PDOEnum.MaxCurrent,
                            out eMaxLimitVoltage);
                        // Programmable PDOs multiply the MaxCurrent element by getProgVolt of the
                        // maximum voltage before GetMaxPDO.
                        var val = eMaxLimitVoltage.DecValue * ModuleHelper.getProgVolt(eMaxVoltage.DecValue);
                        val = ModuleHelper.GetMaxPDO(val);
                        maxPower = Math.Max(val, maxPower);
                        powerProfile.MaxVoltage.SpecStrValue =
                        (eMaxVoltage.ParamValue * get_mvolt_factor).ToString();
                        powerProfile.MaxVoltage.DecStrValue =
                            (eMaxVoltage.DecValue * get_mvolt_factor).ToString();
                        powerProfile.MinVoltage.SpecStrValue =
                            (eMinVoltage.ParamValue * get_mvolt_factor).ToString();
                        powerProfile.MinVoltage.DecStrValue =
                            (eMinVoltage.DecValue * get_mvolt_factor).ToString();
                        powerProfile.MaxCurrent.SpecStrValue =
                                (eMaxLimitVoltage.ParamValue * get_mvolt_factor).ToString();
                        powerProfile.MaxCurrent.DecStrValue =
                            (eMaxLimitVoltage.DecValue * get_mvolt_factor).ToString();
                    }
                    vifobj.ListSourcePDO.Add(powerProfile);
                }
                VIFElement objVifel = new VIFElement(PDVendorInfoFields.PD_POWER_AS_SOURCE);
                // Scaled by 1000 and truncated as on the sink side; for example a GetMaxPDO result
                // of 60 gives PD_POWER_AS_SOURCE 60000.
                maxPower *= 1000.0;
                objVifel.VIFSpecValue = (Int32)maxPower;
                objVifel.VIFSpecValueDesc = ((Int32)maxPower).ToString();
                objVifel.VIFDecodeValue = (Int32)maxPower;
                VIFInfo_GetCaps.AddVIFElement(objVifel);
                objVifel = new VIFElement(PDVendorInfoFields.NUM_SRC_PDOS);
                objVifel.VIFSpecValue = list.Count;
                objVifel.VIFSpecValueDesc = list.Count.ToString();
                VIFInfo_GetCaps.AddVIFElement(objVifel);
                // SENDS_PINGS is written as NO for every Source_Cap processed here.
                VIFInfo_GetCaps.AddVIFElement_SelectStatus(
                    PDVendorInfoFields.SENDS_PINGS, GetPassFailCapDesc(0));
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Developement,
                    "USBPD : UpdateSrcCapFromFW() -> ",
                    ex);
            }
        }
        /// <summary>
        /// Any GoodCRC control message from the device counts as PD support; nothing else in the
        /// packets is checked.
        /// </summary>
        private void VerifyPDsupport(List<PDMessage> PDpackets)
        {
            #region check pass if the sent messages are recognized
            PDMessage TMessage = PDpackets.Find(
                x => x.IsTesterMsg == false &&
                x.m_MsgCategory == MsgCatagory.Control &&
                x.msgType == MsgType.Good_CRC
                );
            PDOElement passFailStat = new PDOElement();
            if (TMessage != null)
            {
                passFailStat.DecValue = 1;
                passFailStat.Desc = GetPassFailCapDesc(1);
                passFailStat.ParamValue = 1;
            }
            else
            {
                // Without such a message, the retry prompt is shown before NO is recorded in the
                // model.
                FWAppObj.FWHost.ShowMessage(
                        "\"USB_PD_SUPPORT\" field value is updated based on PD message response. If DUT supports PD(Power Delivery), then power reset the DUT and C2 Controller and retry Get Capabilities.",
                        null,
                        MessageBoxButtons.OK, MessageBoxIcon.Asterisk, MessageBoxDefaultButton.Button1,
                        MessageBoxOptions.DefaultDesktopOnly, true);
                passFailStat.DecValue = 0;
                passFailStat.Desc = GetPassFailCapDesc(0);
                passFailStat.ParamValue = 0;
            }
            objUpdDevCapsModel.AddVIFElementTypeToCompModel_Status(passFailStat, USB_PD_Module_C2_Enums.PdSupport);
            #endregion
        }
        /// <summary>
        /// Handed to the model as a delegate; it reads SVIDInfolist.Count at call time, so the list
        /// must have been built by then.
        /// </summary>
        private int GetSVIDInfoCnt()
        {
            return SVIDInfolist.Count;
        }
        /// <summary>
        /// Updates the cable's spec revision from the captured messages.
        /// </summary>
        /// <param name="objCom"></param>
        /// <param name="ccPdMsgLst"></param>
        private void Update_PD_Spec_Rev_Cable_UUT(PD_TesterCommCfg objCom, List<PDMessage> ccPdMsgLst)
        {
            try
            {
                PDOElement cblspecvalue = null;
                // Looks for a DISCOVER_IDENTITY ACK from the cable on SOP', falls back to a NAK,
                // and reads the spec revision from the header of whichever is found.
                ValidateMsgSeq msgseq = new ValidateMsgSeq(VDM_CMD.DISCOVER_IDENTITY, VDM_CMD_Type.ACK,
                false, 0, SOP_TYPE.SOP1, 0, MsgType.Vendor_Define);
                var objpdmsg1 = objCom.objHelper.GetPDMsgFromList(ccPdMsgLst,
                    msgseq, msgseq.iPktIndex, true);
                if (objpdmsg1 == null)
                {
                    msgseq = new ValidateMsgSeq(VDM_CMD.DISCOVER_IDENTITY, VDM_CMD_Type.NAK, false, 0, SOP_TYPE.SOP1, 0, MsgType.Vendor_Define);
                    objpdmsg1 = objCom.objHelper.GetPDMsgFromList(ccPdMsgLst,
                        msgseq, msgseq.iPktIndex, true);
                }
                if (objpdmsg1 != null)
                {
                    PDOData hdrData = UsbPDHelper.GetHeaderDetails(objpdmsg1.Header, objpdmsg1.sopType, objpdmsg1.msgType);
                    UsbPDHelper.TryGetHeaderMsgElement(hdrData, PDOEnum.SpecRevision, out cblspecvalue);
                }
                // Convert.ToInt32 rounds DecValue to the nearest integer before GetSpecRevision
                // turns it into the description.
                if (cblspecvalue != null)
                {
                    int ind = System.Convert.ToInt32(cblspecvalue.DecValue);
                    cblspecvalue.Desc = UsbPDHelper.GetSpecRevision(ind);
                }
                else
                {
                    // When neither reply is found, a fixed fallback element is built, so the model
                    // receives a SpecRevision entry unless an exception occurs.
                    uint pdrev = 0x4;
                    cblspecvalue = new PDOElement(PDOEnum.SpecRevision, pdrev, 0, "", "");
                    cblspecvalue.Desc = UsbPDHelper.GetSpecRevision((int)pdrev);
                }
                objUpdDevCapsModel.AddVIFElementTypeToCompModel_Enum(cblspecvalue,
                    USB_PD_Module_C2_Enums.SpecRevision);
            }
            catch (Exception e)
            {
                // Logged in Caught mode with the method name and stack trace, unlike the
                // Developement-mode logging used elsewhere in this class.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Caught,
                    MethodBase.GetCurrentMethod().Name + e.StackTrace,
                    DebLogIdentifier.MajDevDbg);
            }
        }
    }
}
