/*
 * Checks a device's VDM Discover SVID, Discover Mode and Enter Mode exchanges against the loaded
 * VIF. There is one path for a cable with an attached device and another for other devices.
 * TD_PD_VNDI_E3_VDM_Modes sets up the link and sends the identity group through
 * Config_TD_PD_VNDI_E3_VDM_Identity, using a simulated PD contract or cable tester mode. For
 * cables it then hands off to Validate_TD_PD_VNDI_E3_VDM_Modes_Cable. Both validators run the same
 * chain over the captured CC-line message list: find the tester's Discover SVID and its reply,
 * send Discover Mode for the returned SVIDs, then send the enter/exit group for each SVID's modes
 * and judge each reply. Every search starts from an index that moves past each matched message, so
 * requests and replies are paired by their order in the log. Config_Consistency_Tests4 only builds
 * a five-message group and returns it to its caller.
 */
using System;
using System.Collections.Generic;
using System.Management;
using System.Windows;
using System.Windows.Forms;
using Flir.Atlas.Image;
using Flir.Atlas.Live.Device;
using Flir.Atlas.Live.Discovery;
using AppFrameWork;
using NorveVo;

namespace USB_PDModule
{
    public partial class DeterministicTestEngine
    {
        #region Validations
        /// <summary>
        /// Checks the cable's Discover SVID, Discover Mode and Enter Mode exchanges in the CC-line
        /// log, starting the first search at iPrevInd, and records every verdict on testObj rather
        /// than returning one. It sends the Discover Mode and enter/exit groups itself, so it must
        /// run after the Discover SVID traffic has been sent and captured. Any exception is logged
        /// and swallowed, and testObj keeps whatever result it held at that point.
        /// </summary>
        public void Validate_TD_PD_VNDI_E3_VDM_Modes_Cable(TestCaseHelper.PDTestResult testObj, int iPrevInd)
        {
            try
            {
                // The branch below always overwrites this value. soptype is used only for the
                // Discover Mode group, while every message search in this method looks on
                // NPRIME_SOP.
                SelvaDex.SOP_TYPE soptype = SelvaDex.SOP_TYPE.NPRIME_SOP;
                // Without a loaded VIF there are no mode limits to compare against, so the check
                // stops with TC_ERROR before any message is read.
                if (!ModuleHelper.IsVIFLoaded)
                {
                    testObj.UpdateTestResult(AppFrameWork.TestResult.TC_ERROR);
                    testObj.UpdateTestDesc("Could not find Vendor Info file, please load Vendor info file and try again");
                    return;
                }
                if (UUTtype == SelvaDex.USBPDDeviceType.EMCABLE_WITH_ATTACHED_DEVICE)
                    soptype = SelvaDex.SOP_TYPE.NPRIME_SOP;
                else soptype = SelvaDex.SOP_TYPE.SOP_PACKET;

                // Every search below reads lstPDMsgs, including the searches for messages that the
                // tester sends only after this line.
                List<SelvaDex.PDMessage> lstPDMsgs = objTstrComm.m_StrmSrv.GetCCLineMsg;
                ValidateMsgSeq vldtMsgSeq = null;
                SelvaDex.PDMessage discvMode = null;
                SelvaDex.PDMessage vdmResp = null;

                int iIndex = 0;

                vldtMsgSeq = new ValidateMsgSeq(SelvaDex.VDM_CMD.VDM_DISCOVER_SVID,SelvaDex.VDM_CMD_Type.INITIATOR, 
                                                true, 0, SelvaDex.SOP_TYPE.NPRIME_SOP, 0);
                // Searches from iPrevInd for the tester's own Discover SVID. A null result means
                // the tester's message was not found, which is reported as TC_ERROR rather than as
                // a DUT failure.
                discvMode = objHelperclass.Get_VDM_Message(lstPDMsgs, vldtMsgSeq, SelvaDex.SOP_TYPE.NPRIME_SOP,
                                                                null, iPrevInd);
                if(discvMode != null)
                {
                    testObj.MapPacketDetails(discvMode, testObj);
                    // The reply search starts at MsgInd + 1, so it cannot match the request
                    // itself.
                    iPrevInd = discvMode.MsgInd;
                    vdmResp = objHelperclass.GetPDMsgResponseFromList(lstPDMsgs, discvMode.MsgInd + 1, vldtMsgSeq, out iIndex);
                    // A missing reply to Discover SVID is charged to the DUT as TC_FAIL.
                    if(vdmResp != null)
                    {
                        testObj.MapPacketDetails(vdmResp, testObj);
                        // iPrevInd jumps to the current log length before the Discover Mode group
                        // is sent, so the SVID loop skips every message captured so far. Example:
                        // with 40 messages logged, the Discover Mode searches begin at index 40.
                        iPrevInd = objTstrComm.m_StrmSrv.GetCCLineMsg.Count;
                        // Only an ACK leads to the mode checks. A NAK is judged against the VIF
                        // further down, and any other reply type leaves the result unchanged.
                        if(vdmResp.vdmCmd == SelvaDex.VDM_CMD.VDM_DISCOVER_SVID &&
                           vdmResp.vdmCmdType == SelvaDex.VDM_CMD_Type.RESPONDER_ACK)
                        {
                            // A null SVID list becomes empty, so the Discover Mode group is still
                            // built and sent but the SVID loop does not run.
                            List<uint> lstOfSVIDs = GetSVIDList(vdmResp);
                            if (lstOfSVIDs == null)
                                lstOfSVIDs = new List<uint>();
                            // Builds Discover Mode requests for the returned SVIDs. The group is
                            // loaded, the controller is switched to run it, and the call waits the
                            // group's full transmit/receive time before it checks that the message
                            // count changed.
                            BeltaRex.FwMsgGrp discMode = Configure_Mode(lstOfSVIDs, soptype, 1);
                            objTester.ConfigGroupMsgs(discMode);
                            objTester.SetControllerConfiguration(SelvaDex.ControllerConfigEnum.CONFIGDATA_PRTCED_MSGS_GROUP);
                            objTstrComm.WaitFor(discMode.GetTotalTime_TxRx());
                            objTstrComm.VerifyChangeInMsgCount(1, 50, 2);

                            // dmIndex starts at the same point as iPrevInd but follows the Enter
                            // Mode traffic on its own. It is not reset per SVID, so each SVID's
                            // Enter Mode search continues after the last reply matched for the
                            // previous SVID.
                            int dmIndex = iPrevInd;
                            for (int i = 0; i < lstOfSVIDs.Count; i++)
                            {
                                vldtMsgSeq = new ValidateMsgSeq(SelvaDex.VDM_CMD.VDM_DISCOVER_MODE,SelvaDex.VDM_CMD_Type.INITIATOR,
                                                                                true, 0, SelvaDex.SOP_TYPE.NPRIME_SOP, 0);
                                // The i-th Discover Mode request found after iPrevInd is taken to
                                // belong to lstOfSVIDs[i]. The pairing rests purely on the order
                                // of the messages.
                                discvMode = objHelperclass.Get_VDM_Message(lstPDMsgs, vldtMsgSeq, SelvaDex.SOP_TYPE.NPRIME_SOP, null, iPrevInd);
                                if (discvMode != null)
                                {
                                    testObj.MapPacketDetails(discvMode, testObj);
                                    iPrevInd = discvMode.MsgInd;
                                    vdmResp = objHelperclass.GetPDMsgResponseFromList(lstPDMsgs, discvMode.MsgInd + 1, vldtMsgSeq, out iIndex);
                                    if (vdmResp != null)
                                    {

                                        testObj.MapPacketDetails(vdmResp, testObj);
                                        iPrevInd = vdmResp.MsgInd;
                       
                                        // The first PdoList entry is not counted as a mode; all
                                        // later entries are. Example: a reply with 3 entries gives
                                        // modeCnt 2, and the Enter Mode loop then runs for j = 0
                                        // and j = 1.
                                        int modeCnt = vdmResp.PdoList.Count - 1;
                                        // This reply is kept because vdmResp is reused for the
                                        // Enter Mode replies, and the non-fixed branch still needs
                                        // this Discover Mode reply's mode entries.
                                        SelvaDex.PDMessage modeRes = vdmResp;

                                        //Validate Discover mode response supports the mode of operation
                                        List<PD_VI_SVIDInfo> lstSVIDVIF = ModuleHelper.GetSvidList_VIFNew_P1;
                                        // The VIF SVID list is indexed by i. This relies on its
                                        // entries being in the same order as the SVIDs in the
                                        // DUT's response. An SVID with no VIF entry is marked as
                                        // a failure and its modes are not checked.
                                        if (i >= lstSVIDVIF.Count)
                                        {
                                            testObj.UpdateTestResult(AppFrameWork.TestResult.TC_FAIL);
                                            testObj.UpdateTestDesc("No VIF entry for SVID: " + lstOfSVIDs[i].ToString());
                                            continue;
                                        }
                                        // The VIF entry at index i gives the allowed mode count,
                                        // inclusive at both ends.
                                        int maxModes = lstSVIDVIF[i].iModeMax;
                                        int minModes = lstSVIDVIF[i].iModeMin;

                                        // A count outside the range is recorded as a failure, but
                                        // the Enter Mode steps still run with the DUT's own count.
                                        if (modeCnt > maxModes || modeCnt < minModes)
                                        {
                                            testObj.UpdateTestResult(AppFrameWork.TestResult.TC_FAIL);
                                            testObj.UpdateTestDesc("Number of modes: " + modeCnt.ToString() + ",is not in range " +
                                                        "between Number of modes[MIN: " + minModes.ToString() + "] and Number of modes " +
                                                        "[MAX: " + maxModes.ToString() + "] for SVID: " + lstOfSVIDs[i].ToString());

                                        }
                                        // Requests enter/exit for modeCnt modes of this SVID. As
                                        // with Discover Mode, the group is loaded, run and waited
                                        // on for its full time before the message count is
                                        // checked.
                                        discMode = Configure_Enter_Exit_Mode(modeCnt, lstOfSVIDs[i], 1, true, false);
                                        objTester.ConfigGroupMsgs(discMode);
                                        objTester.SetControllerConfiguration(SelvaDex.ControllerConfigEnum.CONFIGDATA_PRTCED_MSGS_GROUP);
                                        objTstrComm.WaitFor(discMode.GetTotalTime_TxRx());
                                        objTstrComm.VerifyChangeInMsgCount(1, 30, 2);
                                        // One Enter Mode request/reply pair is looked up per
                                        // reported mode, and VIF mode j is compared with the j-th
                                        // pair. The VIF mode list must therefore hold at least
                                        // modeCnt entries in the DUT's order, or the indexer
                                        // throws and the outer catch ends the whole check.
                                        for (int j = 0; j < modeCnt; j++)
                                        {
                                            vldtMsgSeq = new ValidateMsgSeq(SelvaDex.VDM_CMD.VDM_ENTER_MODE, SelvaDex.VDM_CMD_Type.INITIATOR,
                                                                                                    true, 0, SelvaDex.SOP_TYPE.NPRIME_SOP, 0);
                                            // Searches from dmIndex. The index then moves to the
                                            // matched request and its reply, so the next j finds
                                            // the next pair.
                                            discvMode = objHelperclass.Get_VDM_Message(lstPDMsgs, vldtMsgSeq, SelvaDex.SOP_TYPE.NPRIME_SOP, null, dmIndex);
                                            if (discvMode != null)
                                            {
                                                testObj.MapPacketDetails(discvMode, testObj);
                                                dmIndex = discvMode.MsgInd;
                                                vdmResp = objHelperclass.GetPDMsgResponseFromList(lstPDMsgs, discvMode.MsgInd + 1, vldtMsgSeq, out iIndex);
                                                if (vdmResp != null)
                                                {
                                                    testObj.MapPacketDetails(vdmResp, testObj);
                                                    dmIndex = vdmResp.MsgInd;
                                                    // With fixed modes, only the modes the VIF marks as
                                                    // enterable are judged, and they must be ACKed. For
                                                    // other modes the reply is read but no verdict is
                                                    // set.
                                                    if (lstSVIDVIF[i].IsModeFixed == SelectStatus.MODE_FIXED) //Select STatus MODE_FIXED
                                                    {
                                                        if (lstSVIDVIF[i].ModeList[j].IsEnterEnabled == SelvaDex.Status.BIT_EN)
                                                        {
                                                            if (vdmResp.vdmCmd == SelvaDex.VDM_CMD.VDM_ENTER_MODE &&
                                                                vdmResp.vdmCmdType == SelvaDex.VDM_CMD_Type.RESPONDER_ACK)
                                                                testObj.UpdateTestResult(AppFrameWork.TestResult.TC_PASS);
                                                            else
                                                            {
                                                                testObj.UpdateTestResult(AppFrameWork.TestResult.TC_FAIL);
                                                                testObj.UpdateTestDesc("DUT should respond with ACK for Enter mode");
                                                            }
                                                        }
                                                    }
                                                    else
                                                    {
                                                        // For non-fixed modes the Enter Mode reply type is
                                                        // not checked. Instead, the saved Discover Mode
                                                        // reply is scanned for a mode entry that matches VIF
                                                        // mode j under its mask.
                                                        SelvaDex.PDOEnum modeVdoEnum = SelvaDex.PDOEnum.DiscoverMode_ModeVDO;
                                                        // k starts at 1 to skip the uncounted first entry.
                                                        // modeVdoEnum advances once per k, so entry k is
                                                        // read through DiscoverMode_ModeVDO plus (k - 1).
                                                        for (int k = 1; k < modeRes.PdoList.Count; k++)
                                                        {
                                                            SelvaDex.PDOElement modeVal = modeRes.PdoList[k].GetPDOElement(modeVdoEnum, "");
                                                            // Example: ParamValue 0x1A5 with uiModeMask 0xFF and
                                                            // uiModeValue 0xA5 gives 0x1A5 & 0xFF = 0xA5, which
                                                            // is a match. If no entry matches, this branch sets
                                                            // nothing for mode j.
                                                            if ((modeVal.ParamValue & lstSVIDVIF[i].ModeList[j].uiModeMask) == lstSVIDVIF[i].ModeList[j].uiModeValue)
                                                            {
                                                                testObj.UpdateTestResult(AppFrameWork.TestResult.TC_PASS);
                                                                //to get the mode and add this in TestSummary
                                                                testObj.UpdateTestDesc($"Mode {modeVal.ParamValue}, Mode mask {lstSVIDVIF[i].ModeList[j].uiModeMask}" +
                                                                                        $"and mode value {lstSVIDVIF[i].ModeList[j].uiModeValue}");
                                                                // The first matching entry ends the scan, so later
                                                                // entries are not compared for this mode.
                                                                break;
                                                            }
                                                            modeVdoEnum++;
                                                        }
                                                    }
                                                }
                                                else
                                                {
                                                    // A missing Enter Mode reply counts against the DUT,
                                                    // while a missing Enter Mode request below is a
                                                    // tester error.
                                                    testObj.UpdateTestResult(AppFrameWork.TestResult.TC_FAIL);
                                                    testObj.UpdateTestDesc("No reponse from DUT for enter mode");
                                                }
                                            }
                                            else
                                            {
                                                testObj.UpdateTestResult(AppFrameWork.TestResult.TC_ERROR);
                                                testObj.UpdateTestDesc("Tester failed to initiate enter mode");
                                            }
                                        }
                                        // The result is shared by all SVIDs, so this fires only
                                        // while nothing so far, for this SVID or earlier ones, has
                                        // moved it off TC_CHECK. Example: a first SVID with
                                        // modeCnt 0 and a VIF minimum of 0 sets no verdict and
                                        // ends here as a failure.
                                        if (testObj.TestResult == AppFrameWork.TestResult.TC_CHECK)
                                        {
                                            testObj.UpdateTestResult(AppFrameWork.TestResult.TC_FAIL);
                                            testObj.UpdateTestDesc("Mismatch in discover mode response");
                                        }
                                    }
                                    else
                                    {
                                        testObj.UpdateTestResult(AppFrameWork.TestResult.TC_FAIL);
                                        testObj.UpdateTestDesc("DUT failed to respond for Discover mode");
                                    }
                                }
                                else
                                {
                                    testObj.UpdateTestResult(AppFrameWork.TestResult.TC_ERROR);
                                    testObj.UpdateTestDesc("Tester failed to initiate Discover mode");
                                }
                            }
                        }
                        else if (vdmResp.vdmCmd == SelvaDex.VDM_CMD.VDM_DISCOVER_SVID &&
                           vdmResp.vdmCmdType == SelvaDex.VDM_CMD_Type.RESPONDER_NAK)
                        {
                            // A NAK to Discover SVID passes only when the VIF says modal operation
                            // is not supported. A missing VIF value is a failure of its own.
                            SelvaDex.Status? vdi = ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS().GetStaticPortElement(
                                SelvaDex.USB_PD_Module_C2_Enums.Modal_Operation_Supported);
                            if (vdi == null)
                            {
                                testObj.UpdateTestResult(AppFrameWork.TestResult.TC_FAIL);
                                testObj.UpdateTestDesc("value for VIF field Modal_Operation_Supported is not updated");
                            }
                            else
                            {
                                if (vdi == SelvaDex.Status.BIT_NO)
                                    testObj.UpdateTestResult(AppFrameWork.TestResult.TC_PASS);
                                else
                                {
                                    testObj.UpdateTestResult(AppFrameWork.TestResult.TC_FAIL);
                                    testObj.UpdateTestDesc("DUT sent NAK for Discover SVID");
                                }
                            }

                        }
                    }
                    else
                    {
                        testObj.UpdateTestResult(AppFrameWork.TestResult.TC_FAIL);
                        testObj.UpdateTestDesc("DUT failed to respond for Discover SVID");
                    }

                }
                else
                {
                    // The tester's own Discover SVID was not found after iPrevInd, so no DUT reply
                    // is examined.
                    testObj.UpdateTestResult(AppFrameWork.TestResult.TC_ERROR);
                    testObj.UpdateTestDesc("Tester failed to send Discover SVID");
                }

            }
            catch (Exception ex)
            {
                // Exceptions, including index errors from VIF lists shorter than the DUT's
                // replies, are only logged, and the result already on testObj stands.
                AppFrameWork.FWAppObj.FWHost.WriteToDebugLogger(
                        AppFrameWork.DebugModeType.CATCH,
                        "DeterministicTestEngine->Validate_TD_PD_VNDI_E3_VDM_Modes_Cable() " + ex,
                        AppFrameWork.DebLogIdentifier.DEFAULT);
            }
        }
        #endregion

        /// <summary>
        /// Builds a two-message group on soptype, sends it through the tester, and waits for it to
        /// complete; the group is not returned. The two messages share constructor flags, header
        /// arguments and TxTimer, and differ only in their single payload word.
        /// </summary>
        public bool Config_TD_PD_VNDI_E3_VDM_Identity(SelvaDex.SOP_TYPE soptype)
        {
            bool retStatus = false;
            // Tester communication is held off while the group is assembled. It is turned back on
            // only just before the group is handed to the tester.
            objTester.IsTesterCommEn = false;
            BeltaRex.FwMsgGrp fwGrpMsg = null;
            try
            {
                fwGrpMsg = new BeltaRex.FwMsgGrp();
                fwGrpMsg.cfgType = BeltaRex.FwMsgCfgType.CONFIG_WRITE_READ;

                BeltaRex.FwMsgCfg txMsgCfg = new BeltaRex.FwMsgCfg(true, true,
                                                                                                                             soptype, false);
                txMsgCfg.TxTimer = 200;
                txMsgCfg.UpdateHeader(4175, 1, 1, false);
                txMsgCfg.UpdatePayload(new List<uint>() { 0xFF008001 });
                fwGrpMsg.msgList.Add(txMsgCfg);

                //2. Discover SVID Message
                //Message# 2
                txMsgCfg = new BeltaRex.FwMsgCfg(true, true, soptype, false);
                txMsgCfg.TxTimer = 200;
                txMsgCfg.UpdateHeader(4175, 1, 1, false);
                txMsgCfg.UpdatePayload(new List<uint>() { 0xFF008002 });
                fwGrpMsg.msgList.Add(txMsgCfg);
                // The order matters: communication is re-enabled, the group is loaded, the
                // controller is switched to run it, and then the wait uses the group's total
                // transmit/receive time before the message count change is verified.
                objTester.IsTesterCommEn = true;
                objTester.ConfigGroupMsgs(fwGrpMsg);
                objTester.SetControllerConfiguration(SelvaDex.ControllerConfigEnum.CONFIGDATA_PRTCED_MSGS_GROUP);
                objTstrComm.WaitFor(fwGrpMsg.GetTotalTime_TxRx());
                objTstrComm.VerifyChangeInMsgCount(1, 30, 2);

            }
            catch (Exception ex)
            {
                retStatus = false;
                AppFrameWork.FWAppObj.FWHost.WriteToDebugLogger(
                    AppFrameWork.DebugModeType.CATCH,
                    "DeterministicTestEngine->TD_PD_VNDI_E1_VDM_Identity() " + ex,
                    AppFrameWork.DebLogIdentifier.DEFAULT);
            }
            return retStatus;
        }

        /// <summary>
        /// Function to validate VDM mode request
        /// </summary>
        /// <param name="testObj"></param>
        /// <returns> Test result status must be Pass for a test case</returns>
        public bool TD_PD_VNDI_E3_VDM_Modes(TestCaseHelper.TestCaseDetails testObj)
        {
            // Sets up the link, hands cable devices to the cable validator, and for other devices
            // checks the Discover SVID, Discover Mode and Enter Mode replies against the VIF.
            // Verdicts go into testObj.TestResultObject. The service is stopped on every path,
            // either just before an early return or after the catch.
            bool retStatus = false;
            try
            {
                // Cables with an attached device are addressed on NPRIME_SOP and all others on
                // SOP_PACKET. This value is passed to each Config_TD_PD_VNDI_E3_VDM_Identity call.
                SelvaDex.SOP_TYPE soptype = SelvaDex.SOP_TYPE.SOP_PACKET;
                if (UUTtype == SelvaDex.USBPDDeviceType.EMCABLE_WITH_ATTACHED_DEVICE)
                    soptype = SelvaDex.SOP_TYPE.NPRIME_SOP;
                // This is the baseline index into the CC-line log. It is taken again just before
                // each identity group is sent, so the searches skip all earlier traffic.
                int iPrevInd = objTstrComm.m_StrmSrv.GetCCLineMsg.Count;
                TestCaseHelper.ReturnStatus retStatres = null;
                int modeDelay = 0;
                List<AppFrameWork.LSADC_Channel> lsadcChannels = null;
                List<uint> lstOfSVIDs = null;

                #region DUT Simulation
                            // Non-cable devices get a simulated PD contract with a Request
                            // message, and its status decides whether the checks run. For cables
                            // the set-up result is built here with its status forced to true.
                            if (UUTtype != SelvaDex.USBPDDeviceType.EMCABLE_WITH_ATTACHED_DEVICE)
                {
                    retStatres = objTstrComm.SimulatePDContract(SelvaDex.ControllerConfigEnum.SIMULATION, m_RpValue, null,
                                                                                    new Configure_PDC(SelvaDex.MsgType.MSG_REQUEST), testObj.DisplayName,
                                                                                    false, lsadcChannels, true, modeDelay);

                }
                else
                {
                    // On the cable path, tester mode, service start and cable prerequisites all
                    // come before the identity group, and the log index is taken right before that
                    // group is sent.
                    objTester.PrepareCableTesterMode(m_dVConn, false);
                    objTstrComm.Start_Service(testObj.DisplayName, lsadcChCable);
                    Config_Cable_PreRequisites();
                    retStatres = new TestCaseHelper.ReturnStatus(true);
                    retStatres.Status = true;

                    iPrevInd = objTstrComm.m_StrmSrv.GetCCLineMsg.Count;
                    Config_TD_PD_VNDI_E3_VDM_Identity(soptype);
                }
                #endregion
                if (retStatres.Status)
                {
                    if (UUTtype == SelvaDex.USBPDDeviceType.EMCABLE_WITH_ATTACHED_DEVICE)
                    {
                        // The cable validator records its own verdicts. The service is stopped
                        // here because this return skips the Stop_Service call at the end.
                        Validate_TD_PD_VNDI_E3_VDM_Modes_Cable(testObj.TestResultObject, iPrevInd);
                        objTstrComm.Stop_Service(testObj.DisplayName, true, testObj);
                        return retStatus;
                    }

                    // For non-cable devices the identity group is sent only now, after the
                    // contract is simulated. iPrevInd is taken just before it, so the Discover
                    // SVID search starts at this group.
                    iPrevInd = objTstrComm.m_StrmSrv.GetCCLineMsg.Count;
                    Config_TD_PD_VNDI_E3_VDM_Identity(soptype);

                    // The cable case has already returned, so the branch below leaves
                    // soptypeTarget as SOP_PACKET for every later search.
                    SelvaDex.SOP_TYPE soptypeTarget = SelvaDex.SOP_TYPE.NPRIME_SOP;
                    // Unlike the cable validator, this VIF check comes after the identity group is
                    // sent, so that traffic is produced even when the test then ends with
                    // TC_ERROR.
                    if (!ModuleHelper.IsVIFLoaded)
                    {
                        testObj.TestResultObject.UpdateTestResult(AppFrameWork.TestResult.TC_ERROR);
                        testObj.TestResultObject.UpdateTestDesc("Could not find Vendor Info file, please load Vendor info file and try again");
                        objTstrComm.Stop_Service(testObj.DisplayName, true, testObj);
                        return false;
                    }
                    if (UUTtype == SelvaDex.USBPDDeviceType.EMCABLE_WITH_ATTACHED_DEVICE)
                        soptypeTarget = SelvaDex.SOP_TYPE.NPRIME_SOP;
                    else soptypeTarget = SelvaDex.SOP_TYPE.SOP_PACKET;


                    // Responds_To_Discov_SOP_UFP decides whether the test applies. NO marks it not
                    // applicable and stops it, while a missing value records a failure but the
                    // checks still run.
                    SelvaDex.Status? scVIF = ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS().GetStaticPortElement(
                                        SelvaDex.USB_PD_Module_C2_Enums.Responds_To_Discov_SOP_UFP);
                    if (scVIF == null)
                    {
                        testObj.TestResultObject.UpdateTestResult(AppFrameWork.TestResult.TC_FAIL);
                        testObj.TestResultObject.UpdateTestDesc("Value for VIF field Responds_To_Discov_SOP is not updated");
                    }
                    else if (scVIF == SelvaDex.Status.BIT_NO)
                    {
                        testObj.TestResultObject.UpdateTestResult(AppFrameWork.TestResult.TC_NA);
                        testObj.TestResultObject.UpdateTestDesc("Responds_To_Discov_SOP is set to NO");
                        objTstrComm.Stop_Service(testObj.DisplayName, true, testObj);
                        return true;
                    }
                    List<SelvaDex.PDMessage> lstPDMsgs = objTstrComm.m_StrmSrv.GetCCLineMsg;

                    ValidateMsgSeq vldtMsgSeq = null;
                    SelvaDex.PDMessage discvMode = null;
                    SelvaDex.PDMessage vdmResp = null;
                    int iIndex = 0;

                    vldtMsgSeq = new ValidateMsgSeq(SelvaDex.VDM_CMD.VDM_DISCOVER_SVID, SelvaDex.VDM_CMD_Type.INITIATOR,
                                                                                        true, 0, soptypeTarget, 0);
                    // Finds the tester's Discover SVID after iPrevInd. The reply is then searched
                    // from the message after that request.
                    discvMode = objHelperclass.Get_VDM_Message(lstPDMsgs, vldtMsgSeq, soptypeTarget, null, iPrevInd);
                    if (discvMode != null)
                    {
                        testObj.TestResultObject.MapPacketDetails(discvMode, testObj.TestResultObject);
                        iPrevInd = discvMode.MsgInd;
                        vdmResp = objHelperclass.GetPDMsgResponseFromList(lstPDMsgs, discvMode.MsgInd + 1, vldtMsgSeq, out iIndex);
                        if (vdmResp != null)
                        {
                            testObj.TestResultObject.MapPacketDetails(vdmResp, testObj.TestResultObject);
                            iPrevInd = vdmResp.MsgInd;
                            if (vdmResp.vdmCmd == SelvaDex.VDM_CMD.VDM_DISCOVER_SVID &&
                                vdmResp.vdmCmdType == SelvaDex.VDM_CMD_Type.RESPONDER_ACK)
                            {
                                // As in the cable validator, iPrevInd moves to the end of the log
                                // before the Discover Mode group is sent, so the SVID loop
                                // searches only the new traffic.
                                iPrevInd = objTstrComm.m_StrmSrv.GetCCLineMsg.Count;
                                lstOfSVIDs = GetSVIDList(vdmResp);
                                if (lstOfSVIDs == null)
                                    lstOfSVIDs = new List<uint>();
                                BeltaRex.FwMsgGrp discMode = Configure_Mode(lstOfSVIDs, soptypeTarget, 1);
                                objTester.ConfigGroupMsgs(discMode);
                                objTester.SetControllerConfiguration(SelvaDex.ControllerConfigEnum.CONFIGDATA_PRTCED_MSGS_GROUP);
                                // Unlike the cable path, no WaitFor comes before this check, and
                                // VerifyChangeInMsgCount gets (3, 50, 0) here instead of (1, 50,
                                // 2).
                                objTstrComm.VerifyChangeInMsgCount(3, 50, 0);

                                // dmIndex begins where the Discover Mode traffic starts and is
                                // shared across SVIDs, so each SVID's Enter Mode pairs are
                                // expected right after those of the SVID before it.
                                int dmIndex = iPrevInd;

                                int dutSvidCount = lstOfSVIDs.Count;
                                int vifSvidCount = ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS().SVIDs.Count;
                                // The DUT must report as many SVIDs as the VIF component model
                                // lists. On a mismatch the failure is recorded and no Discover
                                // Mode or Enter Mode reply is checked, although the Discover Mode
                                // group has already been sent.
                                if (vifSvidCount != dutSvidCount)
                                {
                                    testObj.TestResultObject.UpdateTestResult(AppFrameWork.TestResult.TC_FAIL);
                                    testObj.TestResultObject.UpdateTestDesc($"SVID count VIF :" +
                                        $" {vifSvidCount} and PD packet : {dutSvidCount}");
                                }
                                else
                                {
                                    //Validate Discover mode response supports the mode of operation
                                    List<PD_VI_SVIDInfo> lstSVIDVIF = ModuleHelper.GetSvidList_VIFNew_P1;

                                    // lstSVIDVIF is indexed by i without a bounds check, so it
                                    // must list SVIDs in the DUT's order and hold at least as many
                                    // entries. The count check above reads
                                    // GetVIFComponentModel_CTS().SVIDs, not this list.
                                    for (int i = 0; i < lstOfSVIDs.Count; i++)
                                    {
                                        vldtMsgSeq = new ValidateMsgSeq(SelvaDex.VDM_CMD.VDM_DISCOVER_MODE,SelvaDex.VDM_CMD_Type.INITIATOR,
                                                                        true, 0, soptypeTarget, 0);
                                        // The i-th Discover Mode request found is paired with
                                        // lstOfSVIDs[i]. Unlike the cable path, matched packets
                                        // are not mapped into the result here.
                                        discvMode = objHelperclass.Get_VDM_Message(lstPDMsgs, vldtMsgSeq, soptypeTarget, null, iPrevInd);
                                        if (discvMode != null)
                                        {
                                            iPrevInd = discvMode.MsgInd;
                                            vdmResp = objHelperclass.GetPDMsgResponseFromList(lstPDMsgs, discvMode.MsgInd + 1, vldtMsgSeq, out iIndex);
                                            if (vdmResp != null)
                                            {
                                                iPrevInd = vdmResp.MsgInd;
                                                // As in the cable path, the first PdoList entry is
                                                // left out of the mode count. Example: 4 entries
                                                // give 3 modes and three Enter Mode lookups.
                                                int modeCnt = vdmResp.PdoList.Count - 1;
                                                int maxModes = lstSVIDVIF[i].iModeMax;
                                                int minModes = lstSVIDVIF[i].iModeMin;

                                                // An out-of-range mode count is a failure, but
                                                // enter/exit is still sent for the DUT's own count.
                                                if (modeCnt > maxModes || modeCnt < minModes)
                                                {
                                                    testObj.TestResultObject.UpdateTestResult(AppFrameWork.TestResult.TC_FAIL);
                                                    testObj.TestResultObject.UpdateTestDesc("Number of modes: " + modeCnt.ToString() + ",is not in range " +
                                                                "between Number of modes[MIN: " + minModes.ToString() + "] and Number of modes " +
                                                                "[MAX: " + maxModes.ToString() + "] for SVID: " + lstOfSVIDs[i].ToString());

                                                }
                                                discMode = Configure_Enter_Exit_Mode(modeCnt, lstOfSVIDs[i], 1, true, false);
                                                objTester.ConfigGroupMsgs(discMode);
                                                objTester.SetControllerConfiguration(SelvaDex.ControllerConfigEnum.CONFIGDATA_PRTCED_MSGS_GROUP);

                                                objTstrComm.VerifyChangeInMsgCount(3, 30, 0);
                                                for (int j = 0; j < modeCnt; j++)
                                                {
                                                    vldtMsgSeq = new ValidateMsgSeq(SelvaDex.VDM_CMD.VDM_ENTER_MODE, SelvaDex.VDM_CMD_Type.INITIATOR,
                                                                                                        true, 0, soptypeTarget, 0);
                                                    // Each lookup starts at dmIndex, which then moves to
                                                    // the matched request and its reply, so mode j + 1
                                                    // is read from the pair that follows.
                                                    discvMode = objHelperclass.Get_VDM_Message(lstPDMsgs, vldtMsgSeq, soptypeTarget, null, dmIndex);
                                                    if (discvMode != null)
                                                    {
                                                        dmIndex = discvMode.MsgInd;
                                                        vdmResp = objHelperclass.GetPDMsgResponseFromList(lstPDMsgs, discvMode.MsgInd + 1, vldtMsgSeq, out iIndex);
                                                        if (vdmResp != null)
                                                        {
                                                            dmIndex = vdmResp.MsgInd;
                                                            // Fixed modes that the VIF marks as enterable must
                                                            // be ACKed. Modes not marked enterable set no
                                                            // verdict in either branch.
                                                            if (lstSVIDVIF[i].IsModeFixed == SelectStatus.MODE_FIXED) //Select STatus MODE_FIXED
                                                            {
                                                                if (lstSVIDVIF[i].ModeList[j].IsEnterEnabled == SelvaDex.Status.BIT_EN)
                                                                {
                                                                    if (vdmResp.vdmCmd == SelvaDex.VDM_CMD.VDM_ENTER_MODE &&
                                                                        vdmResp.vdmCmdType == SelvaDex.VDM_CMD_Type.RESPONDER_ACK)
                                                                        testObj.TestResultObject.UpdateTestResult(AppFrameWork.TestResult.TC_PASS);
                                                                    else
                                                                    {
                                                                        testObj.TestResultObject.UpdateTestResult(AppFrameWork.TestResult.TC_FAIL);
                                                                        testObj.TestResultObject.UpdateTestDesc("DUT should respond with ACK for Enter mode");
                                                                    }
                                                                }
                                                            }
                                                            else
                                                            {
                                                                // For non-fixed modes the expectation is reversed:
                                                                // an enterable mode must be NAKed. The cable path
                                                                // instead matches mode values under the VIF mask.
                                                                if (lstSVIDVIF[i].ModeList[j].IsEnterEnabled == SelvaDex.Status.BIT_EN)
                                                                {
                                                                    if (vdmResp.vdmCmd == SelvaDex.VDM_CMD.VDM_ENTER_MODE &&
                                                                        vdmResp.vdmCmdType == SelvaDex.VDM_CMD_Type.RESPONDER_NAK)
                                                                        testObj.TestResultObject.UpdateTestResult(AppFrameWork.TestResult.TC_PASS);
                                                                    else
                                                                    {
                                                                        testObj.TestResultObject.UpdateTestResult(AppFrameWork.TestResult.TC_FAIL);
                                                                        testObj.TestResultObject.UpdateTestDesc("DUT should respond with NAK for Enter mode");
                                                                    }
                                                                }
                                                            }

                                                        }
                                                        else
                                                        {
                                                            testObj.TestResultObject.UpdateTestResult(AppFrameWork.TestResult.TC_FAIL);
                                                            testObj.TestResultObject.UpdateTestDesc("No reponse from DUT for enter mode");
                                                        }
                                                    }
                                                    else
                                                    {
                                                        // The tester's Enter Mode request was not found
                                                        // after dmIndex, so this is a tester error, not a
                                                        // DUT failure.
                                                        testObj.TestResultObject.UpdateTestResult(AppFrameWork.TestResult.TC_ERROR);
                                                        testObj.TestResultObject.UpdateTestDesc("Tester failed to send enter mode");
                                                    }
                                                }
                                            }
                                            else
                                            {
                                                testObj.TestResultObject.UpdateTestResult(AppFrameWork.TestResult.TC_FAIL);
                                                testObj.TestResultObject.UpdateTestDesc("DUT failed to respond for Discover mode");
                                            }
                                        }
                                        else
                                        {
                                            testObj.TestResultObject.UpdateTestResult(AppFrameWork.TestResult.TC_ERROR);
                                            testObj.TestResultObject.UpdateTestDesc("Tester failed to initiate Discover mode");
                                        }
                                    }
                                }
                            }
                            else if (vdmResp.vdmCmd == SelvaDex.VDM_CMD.VDM_DISCOVER_SVID &&
                               vdmResp.vdmCmdType == SelvaDex.VDM_CMD_Type.RESPONDER_NAK)
                            {
                                // Here Supported_VDM_Versions decides a NAK's verdict, whereas the
                                // cable path reads Modal_Operation_Supported.
                                SelvaDex.Status? vdi = ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS().GetStaticPortElement(
                                    SelvaDex.USB_PD_Module_C2_Enums.Supported_VDM_Versions);
                                // A missing value is treated as NO before
                                // TryGetVIFElementStatus_New is called, so the null case is judged
                                // through that call rather than failing outright.
                                if (vdi == null)
                                    vdi = SelvaDex.Status.BIT_NO;
                                if (ModuleHelper.TryGetVIFElementStatus_New(vdi, testObj.TestResultObject,
                                    SelvaDex.USB_PD_Module_C2_Enums.Supported_VDM_Versions))
                                {
                                    // A NAK passes only when the value is NO, which includes the
                                    // defaulted null case.
                                    if (vdi == SelvaDex.Status.BIT_NO)
                                        testObj.TestResultObject.UpdateTestResult(AppFrameWork.TestResult.TC_PASS);
                                    else
                                    {
                                        testObj.TestResultObject.UpdateTestResult(AppFrameWork.TestResult.TC_FAIL);
                                        testObj.TestResultObject.UpdateTestDesc("DUT sent NAK for Discover SVID");
                                    }
                                }
                                else
                                {
                                    testObj.TestResultObject.UpdateTestResult(AppFrameWork.TestResult.TC_FAIL);
                                    testObj.TestResultObject.UpdateTestDesc($"Expected VIF field " +
                                        $"{SelvaDex.USB_PD_Module_C2_Enums.Supported_VDM_Versions.DeclaredName()} is missing");
                                }
                            }
                            // to check if VDM discover SVID is not supported by DUT
                            else if (vdmResp.msgType == SelvaDex.MsgType.MSG_Not_Supported)
                            {
                                // Not_Supported makes the case not applicable instead of failed.
                                // Any other reply type falls to the next branch and fails.
                                testObj.TestResultObject.UpdateTestResult(AppFrameWork.TestResult.TC_NA);
                                testObj.TestResultObject.UpdateTestDesc("DUT sent Not supported for discover SVID");
                            }
                            else
                            {
                                testObj.TestResultObject.UpdateTestResult(AppFrameWork.TestResult.TC_FAIL);
                                testObj.TestResultObject.UpdateTestDesc("Unexpected response from DUT for Discover SVID");
                            }
                        }
                        else
                        {
                            testObj.TestResultObject.UpdateTestResult(AppFrameWork.TestResult.TC_FAIL);
                            testObj.TestResultObject.UpdateTestDesc("DUT failed to respond for Discover SVID");
                        }
                    }
                    else
                    {
                        testObj.TestResultObject.UpdateTestResult(AppFrameWork.TestResult.TC_ERROR);
                        testObj.TestResultObject.UpdateTestDesc("Tester failed to send Discover SVID");
                    }
                }
                else
                {
                    // When set-up failed, its own result and error text become the test's verdict,
                    // and no message is examined.
                    testObj.TestResultObject.UpdateTestResult(retStatres.PDCtestRes);
                    testObj.TestResultObject.UpdateTestDesc(retStatres.GetError());
                }
            }
            catch (Exception ex)
            {
                // Exceptions are logged and swallowed. Execution continues to Stop_Service below,
                // so the service is stopped after a failure as well.
                AppFrameWork.FWAppObj.FWHost.WriteToDebugLogger(
                        AppFrameWork.DebugModeType.CATCH,
                        "DeterministicTestEngine-> Exe_TD_Consistancy_Tests1_3()" + ex,
                        AppFrameWork.DebLogIdentifier.DEFAULT);
            }
            objTstrComm.Stop_Service(testObj.DisplayName, true, testObj);
            return retStatus;
        }
        /// <summary>
        /// Builds, but does not send, a group of five messages for the caller to load and run. The
        /// messages share one header and payload word, and each goes on a different SOP type, from
        /// SOP_PACKET through SOP_DPRIME_DB_PACKET. Tester communication is off from the start
        /// until the group is complete.
        /// </summary>
        public BeltaRex.FwMsgGrp Config_Consistency_Tests4()
        {
            objTester.IsTesterCommEn = false;
            BeltaRex.FwMsgGrp fwGrpMsg = null;
            BeltaRex.FwMsgCfg txMsgCfg = null;
            try
            {
                fwGrpMsg = new BeltaRex.FwMsgGrp();
                fwGrpMsg.cfgType = BeltaRex.FwMsgCfgType.CONFIG_WRITE_READ;


                //1. VDM Request Message
                //Message# 1	

                txMsgCfg = new BeltaRex.FwMsgCfg(true, false, SelvaDex.SOP_TYPE.SOP_PACKET, false);
                // Each message uses the same header arguments and payload word as the identity
                // group's first message. The second constructor flag is false and no TxTimer is
                // set, unlike in Config_TD_PD_VNDI_E3_VDM_Identity.
                txMsgCfg.UpdateHeader(4175, 1, 1, false);
                txMsgCfg.UpdatePayload(new List<uint>() { 0xFF008001 });
                fwGrpMsg.msgList.Add(txMsgCfg);

                txMsgCfg = new BeltaRex.FwMsgCfg(true, false, SelvaDex.SOP_TYPE.NPRIME_SOP, false);
                txMsgCfg.UpdateHeader(4175, 1, 1, false);
                txMsgCfg.UpdatePayload(new List<uint>() { 0xFF008001 });
                fwGrpMsg.msgList.Add(txMsgCfg);

                txMsgCfg = new BeltaRex.FwMsgCfg(true, false, SelvaDex.SOP_TYPE.SOP_DPRIME_PACKET, false);
                txMsgCfg.UpdateHeader(4175, 1, 1, false);
                txMsgCfg.UpdatePayload(new List<uint>() { 0xFF008001 });
                fwGrpMsg.msgList.Add(txMsgCfg);

                txMsgCfg = new BeltaRex.FwMsgCfg(true, false, SelvaDex.SOP_TYPE.SOP_DB_PACKET, false);
                txMsgCfg.UpdateHeader(4175, 1, 1, false);
                txMsgCfg.UpdatePayload(new List<uint>() { 0xFF008001 });
                fwGrpMsg.msgList.Add(txMsgCfg);

                txMsgCfg = new BeltaRex.FwMsgCfg(true, false, SelvaDex.SOP_TYPE.SOP_DPRIME_DB_PACKET, false);
                txMsgCfg.UpdateHeader(4175, 1, 1, false);
                txMsgCfg.UpdatePayload(new List<uint>() { 0xFF008001 });
                fwGrpMsg.msgList.Add(txMsgCfg);
                objTester.IsTesterCommEn = true;
            }
            catch (Exception ex)
            {
                // A failure while building returns null, so callers must check the result before
                // loading it into the tester.
                fwGrpMsg = null;
                AppFrameWork.FWAppObj.FWHost.WriteToDebugLogger(
                    AppFrameWork.DebugModeType.CATCH,
                    "DeterministicTestEngine->Config_Consistancy_Tests4() " + ex,
                    AppFrameWork.DebLogIdentifier.DEFAULT);
            }
            return fwGrpMsg;
        }
    }
}
