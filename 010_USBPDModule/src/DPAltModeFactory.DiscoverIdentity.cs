/*
 * Drives and checks a USB PD DisplayPort alternate-mode session between a tester and the device
 * under test, working from the CC-line message capture in objTestComm.m_StrmSrv.GetCCLineMsg.
 * Simulate_PDC_Attach configures the tester, waits, and validates the power contract.
 * ConfigureDiscID_Init_msgs builds the request chain Discover Identity, Discover SVIDs, Discover
 * Modes and Enter Mode, with a DR_Swap first when the tester is attached but not DFP. The
 * Validate_DiscIDMsgs methods walk that chain in the capture for either direction and record
 * results on a PDTestResult. Execute_DFP_Bringup_With_Pin_Assignments_12 configures the tester's
 * replies, then detaches, attaches and checks fields on the captured slice.
 */
using AppFrameWork;
using CalibLibrary.Helper;
using SelvaDex;
using BeltaRex;
using System;
using System.Collections.Generic;
using System.Linq;
using TestCaseHelper;
using USB_PDModule;
using USB_PDModule.DisplayPortTests;

namespace USB_PDModule
{
    public partial class DPAltModeFactory
    {
        #region Attach /Detach
        /// <summary>
        /// Returns the contract validation status stored on testObj, or false if any step throws.
        /// Callers read the capture afterwards, so the tester must be configured (for example its
        /// VDM replies) before this is called.
        /// </summary>
        public bool Simulate_PDC_Attach(PDTestResult testObj, ControllerConfigEnum testermode = ControllerConfigEnum.PortConfig_Adv_DP_DFP_Attached)
        {

            bool status = false;
            try
            {
                // Captured before the tester is reconfigured, so that validation only looks at
                // messages from this attach onward and not at earlier traffic in the same capture.
                int msgIndex = objTestComm.GetMsgCount(1);
                objTestComm.Config_VDM_PriorTo_PDC();
                objTester.SetControllerConfiguration(testermode);
                // Applied after testermode, so both configurations are in place before the wait.
                objTester.SetControllerConfiguration(ControllerConfigEnum.PortConfig_Two_Second_Comm_Wait);

                // 10 * 1000 is passed to the same WaitFor used elsewhere with 1000; this gives the
                // link time to finish negotiation before the capture is read.
                objTestComm.WaitFor(10 * 1000);
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, DateTime.Now.ToString() + "-PDM#Val");
                // Checks the messages from msgIndex up to the current end of the capture against
                // the chosen tester mode; the outcome is written into testObj.RetStatus, which the
                // next line reads.
                objTestComm.objHelper.Validate_PDC_Tester(testObj, objTestComm.m_StrmSrv.GetCCLineMsg, testermode, msgIndex,
                    objTestComm.m_StrmSrv.GetCCLineMsg.Count);
                status = testObj.RetStatus.Status;
            }
            catch (Exception ex)
            {
                // Swallowing the exception leaves status false, so a failed attach and a thrown
                // error look the same to the caller.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "DPAltModeFactory-> Simulate_PDC_Attach()" + ex);
            }
            return (status);
        }
        #endregion

        /// <summary>
        /// Returns a transmit group whose message order is the order the tester sends them. If an
        /// exception is thrown part way, the group is returned with only the messages added so far.
        /// </summary>
        public FwMsgGrp ConfigureDiscID_Init_msgs(SOP_TYPE soptyp = SOP_TYPE.SOP)
        {
            // Reset on every call so the flag reports only whether this call queued a DR_Swap.
            m_IsDataRoleSawpInitiated = false;
            FwMsgGrp fwMsgGrp = new FwMsgGrp();
            try
            {
                fwMsgGrp.cfgType = FwMsgCfgType.Transmitted;
                ControllerStatus status = objTester.ReadControllerStatus();

                // A DR_Swap is queued only when the tester is connected, attached and not DFP; in
                // any other state the group starts directly with Discover Identity.
                if (status.IsTesterConnected && status.IsAttach && !status.IsDFP)
                {
                    m_IsDataRoleSawpInitiated = true;
                    //DR-Swap logic
                    FwMsgCfg fwHeaderBasedCfg = new FwMsgCfg(true, true, SOP_TYPE.SOP0, false);
                    // A header-only control message with no payload, always on SOP0 whatever
                    // soptyp is, while the four VDM requests below use soptyp.
                    fwHeaderBasedCfg.UpdateHeader(MsgType.DR_Swap, 1, 0, false);
                    fwMsgGrp.msgList.Add(fwHeaderBasedCfg);
                }
                // All four VDM requests share header 0x104F and one payload word each; they differ
                // only in that word.
                FwMsgCfg Discover_ID_init = new FwMsgCfg(true, true, soptyp, false);
                // Only this first request sets TxTimer; the later three keep whatever default
                // FwMsgCfg gives them.
                Discover_ID_init.TxTimer = 5000;
                Discover_ID_init.UpdateHeader(0x104F, 1, 1, false);
                // The payload word is 0xFF00u << 16 | 0x8001 = 0xFF008001: the upper 16 bits hold
                // 0xFF00 and the lower 16 bits 0x8001. The unsigned literal keeps the shift from
                // going negative.
                List<uint> Discover_ID_init_payLoad = new List<uint>() { 0xFF00u << 16 | 0x8001 };
                Discover_ID_init.UpdatePayload(Discover_ID_init_payLoad);
                fwMsgGrp.msgList.Add(Discover_ID_init);


                FwMsgCfg Discover_SVID_init = new FwMsgCfg(true, true, soptyp, false);
                Discover_SVID_init.UpdateHeader(0x104F, 1, 1, false);
                // 0xFF008002: same upper half as Discover Identity, low command value 2 instead of
                // 1.
                List<uint> Discover_SVID_init_payLoad = new List<uint>() { 0xFF00u << 16 | 0x8002 };
                Discover_SVID_init.UpdatePayload(Discover_SVID_init_payLoad);
                fwMsgGrp.msgList.Add(Discover_SVID_init);

                FwMsgCfg Discover_Mode_init = new FwMsgCfg(true, true, soptyp, false);
                Discover_Mode_init.UpdateHeader(0x104F, 1, 1, false);
                // 0xFF018003: the upper half switches to 0xFF01, the SVID that
                // Validate_DiscIDMsgs_TesterInit later requires in the Discover SVIDs ACK.
                List<uint> Discover_Mode_init_payLoad = new List<uint>() { 0xFF01u << 16 | 0x8003 };
                Discover_Mode_init.UpdatePayload(Discover_Mode_init_payLoad);
                fwMsgGrp.msgList.Add(Discover_Mode_init);

                FwMsgCfg Enter_Mode_init = new FwMsgCfg(true, true, soptyp, false);
                Enter_Mode_init.UpdateHeader(0x104F, 1, 1, false);
                // 0xFF018104: like Discover Modes but with low value 4 and the extra 0x100 bit
                // set, which in the PD structured VDM header layout lies in the object-position
                // field.
                List<uint> Enter_Mode_init_payLoad = new List<uint>() { 0xFF01u << 16 | 0x8104 };
                Enter_Mode_init.UpdatePayload(Enter_Mode_init_payLoad);
                fwMsgGrp.msgList.Add(Enter_Mode_init);
            }
            catch (Exception ex)

            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "DPAltModeFactory-> ConfigureDiscID_Init_msgs()" + ex);
            }
            return (fwMsgGrp);
        }

        /// <summary>
        /// Measures the gap between each device GoodCRC and the packet just before it in MsgList,
        /// judging it only when that packet is a Discover Identity, Discover SVIDs or Discover
        /// Modes INIT. Each matching pair calls UpdateTestResult, so one call can report several
        /// results.
        /// </summary>
        public bool PROT_GCRC_UUT(List<PDMessage> MsgList, PDTestResult testobj)
        {
            bool status = true;

            try
            {
                for (int iterPktNum = 0; iterPktNum < MsgList.Count; iterPktNum++)
                {
                    PDMessage objpdmsg = MsgList[iterPktNum];
                    if (objpdmsg.IsTesterMsg == false)
                    {
                        // Only GoodCRCs sent by the device are timed; tester GoodCRCs are skipped.
                        if (objpdmsg.msgType == MsgType.GoodCRC && objpdmsg.IsTesterMsg == false)
                        {
                            // The first packet has no predecessor, so a GoodCRC at index 0 is
                            // never judged.
                            if (iterPktNum > 0)
                            {
                                PDMessage prevPkt = MsgList[iterPktNum - 1];

                                // Times are in seconds: a previous stop at 0.000100 s and a
                                // GoodCRC start at 0.000180 s give timeDiff = 80e-6, i.e. 80 us.
                                double timeDiff = objpdmsg.dStartTime - prevPkt.dStopTime;

                                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "PktPrev - "
                                              + prevPkt.vdmCmd.DeclaredName() + " Pkt -" + objpdmsg.msgType.DeclaredName() + "PktPrev Stop Time - " + prevPkt.dStopTime.ToString() +
                                              "Pkt Start Time -" + objpdmsg.dStartTime.ToString() + "Differe - " + timeDiff.ToString());
                                // Enter Mode INITs are not in this list, so GoodCRCs following
                                // them are logged but not judged.
                                if ((prevPkt.vdmCmd == VDM_CMD.DiscoverIdentity || prevPkt.vdmCmd == VDM_CMD.DiscoverSVIDs ||
                                    prevPkt.vdmCmd == VDM_CMD.DiscoverModes) && prevPkt.vdmCmdType == VDM_CMD_Type.INIT)
                                {
                                    testobj.MapPacketDetails(objpdmsg, testobj, null);
                                    // Both limits are exclusive: 80 us passes, while exactly 25 us
                                    // or exactly 195 us fails.
                                    if (timeDiff > 25e-6 && timeDiff < 195e-6)
                                        testobj.UpdateTestResult(TestResult.Passed);
                                    else
                                    {
                                        // Formats the seconds value for the failure text, so
                                        // 0.0002 s appears as a readable time against the
                                        // 25us-195us limit.
                                        string strDiffTime = ModuleHelper.FormatTime(timeDiff, Units.S);
                                        testobj.UpdateTestResult(TestResult.Failed);
                                        testobj.UpdateTestDesc("GoodCRC timing error. Measured=" + strDiffTime + " (Limit:25us-195us)");
                                        FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, 
                                            "GoodCRC timing error. Measured=" + strDiffTime + " (Limit:25us-195us):: GoodCRC Index :: " + iterPktNum.ToString() + 
                                            "Previous Packet Index :: " + (iterPktNum - 1).ToString());
                                    }
                                }
                            }


                        }
                    }
                }

            }
            catch (Exception ex)
            {
                // The return value reflects only whether an exception occurred; timing passes and
                // failures are reported through testobj, not through status.
                status = false;
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "ComplianceTest : ProtocolTest_12_10_21_PROT_GCRC_DUT() -> ", ex);
            }

            return status;
        }

        /// <summary>
        /// Walks the capture for a tester-initiated chain: Discover Identity, Discover SVIDs,
        /// Discover Modes, Enter Mode, each INIT followed by a device reply. Returns true only when
        /// the Enter Mode ACK is found; every other path returns false. A missing tester INIT is a
        /// MeasurementError, while a device NAK, BUSY or silence is Failed. updateNAforNAK changes
        /// only the Enter Mode NAK result to NotSupported.
        /// </summary>
        public bool Validate_DiscIDMsgs_TesterInit(PDTestResult testobj, bool updateNAforNAK = false)
        {
            bool status = false;
            try
            {
                List<PDMessage> lpdmsg = objTestComm.m_StrmSrv.GetCCLineMsg;
                // The INIT is built with the flag true and the reply with false;
                // Validate_DiscIDMsgs_TesterResp uses the reverse pairing.
                ValidateMsgSeq ValidateMsgSeq1 = new ValidateMsgSeq(VDM_CMD.DiscoverIdentity, VDM_CMD_Type.INIT, true);
                ValidateMsgSeq ValidateMsgSeq2 = new ValidateMsgSeq(VDM_CMD.DiscoverIdentity, VDM_CMD_Type.ACK, false);
                
                PDMessage DiscvrIDInit = objTestComm.objHelper.Get_VDM_Message(objTestComm.m_StrmSrv.GetCCLineMsg, ValidateMsgSeq1);

                if (DiscvrIDInit != null)
                {

                    // This lookup passes SOP0, the INIT sequence and 0, tying the reply to the
                    // INIT found above rather than to any ACK in the capture; the same pattern is
                    // used for every reply below.
                    PDMessage DiscvrIDAck = objTestComm.objHelper.Get_VDM_Message(objTestComm.m_StrmSrv.GetCCLineMsg, ValidateMsgSeq2, SOP_TYPE.SOP0, ValidateMsgSeq1, 0);

                    if (DiscvrIDAck != null)
                    {
                        ValidateMsgSeq1 = new ValidateMsgSeq(VDM_CMD.DiscoverSVIDs, VDM_CMD_Type.INIT, true);
                        ValidateMsgSeq2 = new ValidateMsgSeq(VDM_CMD.DiscoverSVIDs, VDM_CMD_Type.ACK, false);

                        DiscvrIDInit = objTestComm.objHelper.Get_VDM_Message(objTestComm.m_StrmSrv.GetCCLineMsg, ValidateMsgSeq1);


                        // This INIT and ACK lookup is not tied together; the ACK found here is
                        // used only to read the SVID list, and the tied lookup is repeated further
                        // down.
                        PDMessage DiscvrSVIDInit = objTestComm.objHelper.Get_VDM_Message(objTestComm.m_StrmSrv.GetCCLineMsg, ValidateMsgSeq1);
                        PDMessage DiscvrSVIDAck = objTestComm.objHelper.Get_VDM_Message(objTestComm.m_StrmSrv.GetCCLineMsg, ValidateMsgSeq2);

                        if (DiscvrSVIDInit != null)
                        {
                            testobj.MapPacketDetails(DiscvrSVIDInit, testobj, null);
                             // Passed is recorded here as soon as 0xFF01 is listed, before the
                             // SVID ACK, Discover Modes and Enter Mode steps are checked.
                             List<uint> SVIDList = GetSVIDList(DiscvrSVIDAck);
                            if (SVIDList.Contains(0xFF01) == true)
                                testobj.UpdateTestResult(TestResult.Passed);
                            else
                            {
                                // A device that does not list 0xFF01 is reported NotSupported and
                                // the walk stops, since there is no mode to discover or enter.
                                testobj.UpdateTestResult(TestResult.NotSupported);
                                testobj.UpdateTestDesc("DUT failed to set SVID as 0xFF01 in Discover-Mode Message");
                                return false;
                            }

                            // Second, tied lookup of the Discover SVIDs ACK; if it is missing the
                            // walk falls through to the NAK check below.
                            DiscvrSVIDAck = objTestComm.objHelper.Get_VDM_Message(objTestComm.m_StrmSrv.GetCCLineMsg, ValidateMsgSeq2, SOP_TYPE.SOP0, ValidateMsgSeq1, 0);
                            if (DiscvrSVIDAck != null)
                            {
                                testobj.MapPacketDetails(DiscvrSVIDAck, testobj, null);

                                // Reusing the two sequence variables keeps each tied lookup
                                // anchored to the INIT of the current step.
                                ValidateMsgSeq1 = new ValidateMsgSeq(VDM_CMD.DiscoverModes, VDM_CMD_Type.INIT, true);
                                ValidateMsgSeq2 = new ValidateMsgSeq(VDM_CMD.DiscoverModes, VDM_CMD_Type.ACK, false);
                                DiscvrIDInit = objTestComm.objHelper.Get_VDM_Message(objTestComm.m_StrmSrv.GetCCLineMsg, ValidateMsgSeq1);
                                if (DiscvrIDInit != null)
                                {
                                    testobj.MapPacketDetails(DiscvrIDInit, testobj, null);
                                    DiscvrIDAck = objTestComm.objHelper.Get_VDM_Message(objTestComm.m_StrmSrv.GetCCLineMsg, ValidateMsgSeq2, SOP_TYPE.SOP0, ValidateMsgSeq1, 0);
                                    if (DiscvrIDAck != null)
                                    {
                                        ValidateMsgSeq1 = new ValidateMsgSeq(VDM_CMD.EnterMode, VDM_CMD_Type.INIT, true);
                                        ValidateMsgSeq2 = new ValidateMsgSeq(VDM_CMD.EnterMode, VDM_CMD_Type.ACK, false);
                                        DiscvrIDInit = objTestComm.objHelper.Get_VDM_Message(objTestComm.m_StrmSrv.GetCCLineMsg, ValidateMsgSeq1);
                                        if (DiscvrIDInit != null)
                                        {
                                            testobj.MapPacketDetails(DiscvrIDInit, testobj, null);
                                            DiscvrIDAck = objTestComm.objHelper.Get_VDM_Message(objTestComm.m_StrmSrv.GetCCLineMsg, ValidateMsgSeq2, SOP_TYPE.SOP0, ValidateMsgSeq1, 0);
                                            if (DiscvrIDAck != null)
                                            {
                                                // Only this branch sets status to true; it needs
                                                // every INIT and every ACK of the chain.
                                                testobj.MapPacketDetails(DiscvrIDAck, testobj, null);
                                                testobj.UpdateTestResult(TestResult.Passed);
                                                status = true;
                                            }
                                            else
                                            {
                                                // With no ACK, a NAK is looked for first, then BUSY,
                                                // and only if neither is found is the device treated
                                                // as silent.
                                                ValidateMsgSeq2 = new ValidateMsgSeq(VDM_CMD.EnterMode, VDM_CMD_Type.NAK, false);
                                                DiscvrIDAck = objTestComm.objHelper.Get_VDM_Message(objTestComm.m_StrmSrv.GetCCLineMsg, ValidateMsgSeq2, SOP_TYPE.SOP0, ValidateMsgSeq1, 0);
                                                if (DiscvrIDAck != null)
                                                {
                                                    testobj.MapPacketDetails(DiscvrIDAck, testobj, null);
                                                    // The default treats an Enter Mode NAK as a failure;
                                                    // callers pass true when a refusal should count as
                                                    // not supported.
                                                    if (!updateNAforNAK)
                                                    {
                                                        testobj.UpdateTestResult(TestResult.Failed);
                                                    }
                                                    else
                                                    {
                                                        testobj.UpdateTestResult(TestResult.NotSupported);
                                                    }
                                                    testobj.UpdateTestDesc("DUT sent NAK message for Enter-Mode Message");
                                                    return false;
                                                }
                                                // BUSY is always Failed, unlike NAK, which
                                                // updateNAforNAK can turn into NotSupported.
                                                ValidateMsgSeq2 = new ValidateMsgSeq(VDM_CMD.EnterMode, VDM_CMD_Type.BUSY, false);
                                                DiscvrIDAck = objTestComm.objHelper.Get_VDM_Message(objTestComm.m_StrmSrv.GetCCLineMsg, ValidateMsgSeq2, SOP_TYPE.SOP0, ValidateMsgSeq1, 0);
                                                if (DiscvrIDAck != null)
                                                {
                                                    testobj.MapPacketDetails(DiscvrIDAck, testobj, null);
                                                    testobj.UpdateTestResult(TestResult.Failed);
                                                    testobj.UpdateTestDesc("DUT sent BUSY message for Enter-Mode Message");
                                                    return false;
                                                }

                                                // None of ACK, NAK or BUSY came back, so the device
                                                // is reported silent.
                                                testobj.UpdateTestResult(TestResult.Failed);
                                                testobj.UpdateTestDesc("DUT failed to respond for Enter-Mode message.");
                                                return false;
                                            }
                                        }
                                        else
                                        {
                                            // A missing tester INIT points at the capture or the
                                            // tester, not at the device, hence MeasurementError
                                            // instead of Failed.
                                            testobj.UpdateTestResult(TestResult.MeasurementError);
                                            testobj.UpdateTestDesc("Tester could not Initiated Enter-Mode message, Verify Capture and retry again.");
                                        }
                                    }
                                    else
                                    {
                                        // For Discover Modes only ACK and NAK are checked; BUSY is
                                        // not looked for here and ends up as no response.
                                        ValidateMsgSeq2 = new ValidateMsgSeq(VDM_CMD.DiscoverModes, VDM_CMD_Type.NAK, false);
                                        DiscvrIDAck = objTestComm.objHelper.Get_VDM_Message(objTestComm.m_StrmSrv.GetCCLineMsg, ValidateMsgSeq2, SOP_TYPE.SOP0, ValidateMsgSeq1, 0);

                                        if (DiscvrIDAck != null)
                                        {
                                            testobj.MapPacketDetails(DiscvrIDAck, testobj, null);
                                            testobj.UpdateTestResult(TestResult.Failed);
                                            testobj.UpdateTestDesc("DUT sent NAK message for Discover-Mode Message");
                                        }
                                        else
                                        {
                                            testobj.UpdateTestResult(TestResult.Failed);
                                            testobj.UpdateTestDesc("DUT failed to respond for Discover-Mode message.");
                                        }
                                    }
                                }
                                else
                                {
                                    testobj.UpdateTestResult(TestResult.MeasurementError);
                                    testobj.UpdateTestDesc("Tester could not Initiated Discover-Mode message, Verify Capture and retry again.");
                                }
                            }
                            else
                            {
                                // A missing Discover SVIDs ACK after 0xFF01 was already seen: a
                                // NAK gives Failed with the NAK text, otherwise Failed for no
                                // response.
                                ValidateMsgSeq2 = new ValidateMsgSeq(VDM_CMD.DiscoverSVIDs, VDM_CMD_Type.NAK, false);
                                DiscvrSVIDAck = objTestComm.objHelper.Get_VDM_Message(objTestComm.m_StrmSrv.GetCCLineMsg, ValidateMsgSeq2, SOP_TYPE.SOP0, ValidateMsgSeq1, 0);
                                if (DiscvrSVIDAck != null)
                                {
                                    testobj.MapPacketDetails(DiscvrSVIDAck, testobj, null);
                                    testobj.UpdateTestResult(TestResult.Failed);
                                    testobj.UpdateTestDesc("DUT sent NAK message for Discover-SVID Message");
                                }
                                else
                                {
                                    testobj.UpdateTestResult(TestResult.Failed);
                                    testobj.UpdateTestDesc("DUT failed to respond for Discover-SVID message.");
                                }

                            }
                        }
                        else
                        {
                            testobj.UpdateTestResult(TestResult.MeasurementError);
                            testobj.UpdateTestDesc("Tester could not Initiated Discover-SVID message, Verify Capture and retry again.");
                        }
                    }
                    else
                    {
                        // Same fallback for the first step: NAK first, otherwise the device did
                        // not answer Discover Identity.
                        ValidateMsgSeq2 = new ValidateMsgSeq(VDM_CMD.DiscoverIdentity, VDM_CMD_Type.NAK, false);
                        DiscvrIDAck = objTestComm.objHelper.Get_VDM_Message(objTestComm.m_StrmSrv.GetCCLineMsg, ValidateMsgSeq2, SOP_TYPE.SOP0, ValidateMsgSeq1, 0);
                        if (DiscvrIDAck != null)
                        {
                            testobj.MapPacketDetails(DiscvrIDAck, testobj, null);
                            testobj.UpdateTestResult(TestResult.Failed);
                            testobj.UpdateTestDesc("DUT sent NAK message for Discover-ID Message");
                        }
                        else
                        {
                            testobj.UpdateTestResult(TestResult.Failed);
                            testobj.UpdateTestDesc("DUT failed to respond for Discover-ID message.");
                        }

                    }
                }
                else
                {
                    // Without the first INIT nothing else in the chain is searched.
                    testobj.UpdateTestResult(TestResult.MeasurementError);
                    testobj.UpdateTestDesc("Tester could not Initiated Discover-ID message, Verify Capture and retry again.");
                }
            }
            catch (Exception ex)
            {
                // Any exception leaves status false; results already written to testobj stay as
                // they are.
                status = false;
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "DPAltModeFactory-> Validate_DiscIDMsgs()" + ex);
            }
            return status;
        }

        /// <summary>
        /// Checks the device-initiated chain in the capture: the device must send each INIT and the
        /// tester must answer each with an ACK. A missing device INIT for the three discovery steps
        /// is NotSupported, but a missing Enter Mode INIT is Failed. A missing tester ACK is
        /// MeasurementError and ends the check. Returns true only when the Enter Mode ACK is found.
        /// </summary>
        public bool Validate_DiscIDMsgs_TesterResp(PDTestResult testobj)
        {
            bool status = false;
            try
            {
                // The flags are the reverse of the tester-initiated check: false on the INIT, true
                // on the ACK.
                ValidateMsgSeq ValidateMsgSeq1 = new ValidateMsgSeq(VDM_CMD.DiscoverIdentity, VDM_CMD_Type.INIT, false);
                ValidateMsgSeq ValidateMsgSeq2 = new ValidateMsgSeq(VDM_CMD.DiscoverIdentity, VDM_CMD_Type.ACK, true);

                PDMessage DiscvrIDInit = objTestComm.objHelper.Get_VDM_Message(objTestComm.m_StrmSrv.GetCCLineMsg, ValidateMsgSeq1);

                // When the device sends no Discover Identity, nothing further is checked and
                // status stays false.
                if (DiscvrIDInit == null)
                {
                    testobj.UpdateTestResult(TestResult.NotSupported);
                    testobj.UpdateTestDesc("DUT did not initiated Discovery ID message.");
                }
                else
                {
                    // Tied to the INIT above, so an ACK belonging to another exchange in the
                    // capture does not count.
                    PDMessage DiscvrIDAck = objTestComm.objHelper.Get_VDM_Message(objTestComm.m_StrmSrv.GetCCLineMsg, ValidateMsgSeq2, SOP_TYPE.SOP0, ValidateMsgSeq1, 0);

                    if (DiscvrIDAck == null)
                    {
                        testobj.UpdateTestResult(TestResult.MeasurementError);
                        testobj.UpdateTestDesc("Tester could not Responded with ACK message, Verify Capture and retry again.");
                        // Returns false straight away; later steps are not checked once a tester
                        // reply is missing.
                        return status;
                    }


                    // Each step rebuilds both sequences so the next tied lookup follows the
                    // current INIT.
                    ValidateMsgSeq1 = new ValidateMsgSeq(VDM_CMD.DiscoverSVIDs, VDM_CMD_Type.INIT, false);
                    ValidateMsgSeq2 = new ValidateMsgSeq(VDM_CMD.DiscoverSVIDs, VDM_CMD_Type.ACK, true);

                    PDMessage DiscvrSVIDInit = objTestComm.objHelper.Get_VDM_Message(objTestComm.m_StrmSrv.GetCCLineMsg, ValidateMsgSeq1);
                    if (DiscvrSVIDInit == null)
                    {
                        testobj.UpdateTestResult(TestResult.NotSupported);
                        testobj.UpdateTestDesc("DUT did not initiated Discovery SVID message.");
                    }
                    else
                    {
                        DiscvrIDAck = objTestComm.objHelper.Get_VDM_Message(objTestComm.m_StrmSrv.GetCCLineMsg, ValidateMsgSeq2, SOP_TYPE.SOP0, ValidateMsgSeq1, 0);

                        if (DiscvrIDAck == null)
                        {
                            testobj.UpdateTestResult(TestResult.MeasurementError);
                            testobj.UpdateTestDesc("Tester could not Responded with ACK message, Verify Capture and retry again.");
                            return status;
                        }

                        ValidateMsgSeq1 = new ValidateMsgSeq(VDM_CMD.DiscoverModes, VDM_CMD_Type.INIT, false);
                        ValidateMsgSeq2 = new ValidateMsgSeq(VDM_CMD.DiscoverModes, VDM_CMD_Type.ACK, true);

                        // Discover Modes has the same handling as the previous steps, except that
                        // the ACK found is also saved.
                        PDMessage DiscvrModes = objTestComm.objHelper.Get_VDM_Message(objTestComm.m_StrmSrv.GetCCLineMsg, ValidateMsgSeq1);
                        if (DiscvrModes == null)
                        {
                            testobj.UpdateTestResult(TestResult.NotSupported);
                            testobj.UpdateTestDesc("DUT did not initiated Discovery Mode message.");
                        }
                        else
                        {
                            DiscvrIDAck = objTestComm.objHelper.Get_VDM_Message(objTestComm.m_StrmSrv.GetCCLineMsg, ValidateMsgSeq2, SOP_TYPE.SOP0, ValidateMsgSeq1, 0);

                            if (DiscvrIDAck == null)
                            {
                                testobj.UpdateTestResult(TestResult.MeasurementError);
                                testobj.UpdateTestDesc("Tester could not Responded with ACK message, Verify Capture and retry again.");
                                return status;
                            }
                            else
                            {
                                // DPDiscovMsgResp keeps the tester's Discover Modes ACK as class
                                // state for use outside this method; it is assigned only on this
                                // path, so earlier exits leave its previous value.
                                DPDiscovMsgResp = DiscvrIDAck;
                            }

                            ValidateMsgSeq1 = new ValidateMsgSeq(VDM_CMD.EnterMode, VDM_CMD_Type.INIT, false);
                            ValidateMsgSeq2 = new ValidateMsgSeq(VDM_CMD.EnterMode, VDM_CMD_Type.ACK, true);

                            PDMessage EnterMode = objTestComm.objHelper.Get_VDM_Message(objTestComm.m_StrmSrv.GetCCLineMsg, ValidateMsgSeq1);
                            // Failing to enter the mode after discovering it is a device fault,
                            // hence Failed rather than NotSupported.
                            if (EnterMode == null)
                            {
                                testobj.UpdateTestResult(TestResult.Failed);
                                testobj.UpdateTestDesc("DUT Failed to initiate Enter-Mode.");
                            }
                            else
                            {
                                DiscvrIDAck = objTestComm.objHelper.Get_VDM_Message(objTestComm.m_StrmSrv.GetCCLineMsg, ValidateMsgSeq2, SOP_TYPE.SOP0, ValidateMsgSeq1, 0);

                                if (DiscvrIDAck == null)
                                {
                                    testobj.UpdateTestResult(TestResult.MeasurementError);
                                    testobj.UpdateTestDesc("Tester could not Responded with ACK message, Verify Capture and retry again.");
                                }
                                else
                                {
                                    // status becomes true only here, after all four INIT and ACK
                                    // pairs are found.
                                    status = true;
                                    testobj.UpdateTestResult(TestResult.Passed);
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                status = false;
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "DPAltModeFactory-> Validate_DiscIDMsgs_TesterInit()" + ex);
            }
            return status;
        }

        #region Timing, Logging and Teardown

        /// <summary>
        /// Reads the capture time at which the VBUS voltage channel reaches 4.75, trying up to
        /// three times with a WaitFor(1000) before each read. A positive time ends the loop at
        /// once. After three non-positive reads, the last value read is returned. If the first read
        /// throws, -1 is returned, and exceptions are swallowed.
        /// </summary>
        private double GetTimeAtVBUS5V(out string strErr)
        {
            double timeVal = -1;
            int loopCnt = 0;
            strErr = "";

            try
            {
                do
                {
                    objTestComm.WaitFor(1000);
                    // The tick found for the 4.75 threshold on LSADC_Channel.VBUS_VOLT is turned
                    // into a time on the next line.
                    long vbus5VTick = FWAppObj.FWHost.RTDataManager.GetClockTickForValue((int)LSADC_Channel.VBUS_VOLT, 0, 0, 4.75, true);
                    timeVal = FWAppObj.FWHost.RTDataManager.GetTimeForTicks(vbus5VTick);

                    // Zero or negative counts as not found yet, so the loop waits and reads again.
                    if (timeVal > 0)
                        break;

                    // With the limit of 3 there are at most three reads, each after its own wait.
                    ++loopCnt;
                } while (loopCnt < 3);
            }
            catch (Exception)
            {

            }

            // Callers can treat a result of 0 or less as VBUS not found.
            return timeVal;
        }

        /// <summary>
        /// Records NotSupported with the given text on the case's result object; it touches nothing
        /// else.
        /// </summary>
        private void MarkTestCaseNA(TestCaseDetails objTestCaseDetails, string NaDescription)
        {
            objTestCaseDetails.TestResultObject.UpdateTestResult(TestResult.NotSupported);
            objTestCaseDetails.TestResultObject.UpdateTestDesc(NaDescription);
        }
        #endregion
        /// <summary>
        /// Runs one DFP pin-assignment iteration: the tester is set to answer as a DisplayPort UFP
        /// with the given pin assignments, receptacle indication, DPAM version and multi-function
        /// bit, then the link is detached and reattached. The captured messages are checked for
        /// Discover Modes, Status and Configure fields. The result is added as a child result under
        /// testObj. Returns only whether the PD contract succeeded; field-check failures are
        /// reported through the child result, not the return value.
        /// </summary>
        public bool Execute_DFP_Bringup_With_Pin_Assignments_12(uint dfp_d_Pin_Assignments,
                                                     uint multi_functional_bit, uint receptacle_Indication, string test_Case_Interation, TestCaseDetails testObj,
                                                     uint DPAMVersion, bool fail_If_DiscoveryMode_Missing = false, string discoverModeFailDescription = "")
        {
            // The tester's Discover SVIDs reply lists 0xFF01 followed by a 0x0000 entry.
            List<uint> SVIDArray = new List<uint>();
            SVIDArray.Add(0xFF01);
            SVIDArray.Add(0x0000);
            int msgIndex = objTestComm.GetMsgCount(1);
            // The child result is named by the test case enum name plus test_Case_Interation, so
            // each iteration shows up separately under the same case.
            PDTestResult testObjt = new PDTestResult((testObj.TestCaseEnum.DeclaredName() + test_Case_Interation), 0);

            //start from state where system booted and tester is not attached
            Simulate_PDC_Detach(m_DpPDCFilename);
            //configure tester response messages:
            objTester.ConfigureDpAltModeVDM_DiscovMode_Response(0xFF01, 1, 1, receptacle_Indication, 1, dfp_d_Pin_Assignments, 0, DPAMVersion);
            //Discoverye SVID response
            objTester.Configure_SVID_Response_UFP(SVIDArray);
            //Configure enter mode response
            objTester.ConfigureDpAltModeVDM_Enter_Mode_Resp(0xFF01);

            // All tester replies are configured before attach, because the device's discovery and
            // configuration messages arrive during Simulate_PDC_Attach.
            objTester.ConfigureDpAltModeStatus_Response_UFP(0xFF01, 2, 0, 1, multi_functional_bit); //Return transmitted Status message

            // Attach runs against the child result, so contract failures are recorded on testObjt,
            // not directly on testObj.
            bool status = Simulate_PDC_Attach(testObjt);
            // The slice runs from objTestComm.m_PrevMsgind to the end of the capture, so the field
            // checks only see messages after that index; it is taken before status is checked.
            var PD_Messages = objTestComm.m_StrmSrv.GetCCLineMsg.GetRange(objTestComm.m_PrevMsgind, objTestComm.m_StrmSrv.GetCCLineMsg.Count - objTestComm.m_PrevMsgind);
            // With no contract, the field checks are skipped and the child result carries only
            // this failure.
            if (!status)
            {
                testObjt.UpdateTestResult(TestResult.Failed);
                testObjt.UpdateTestDesc("PD-Contract Failed, verify capture and re-run if required.");
            }
            else
            {
                //Step 7 Discover SVIDs
                var discoverModeExpectedMsg = new VDMFieldsDataModel()
                {
                    PortCapability = new List<int>() { 1 },
                    DpSignal = new List<int>() { 1 },
                    RecepIndication = new List<int>() { (int)receptacle_Indication },

                    USB2_Signaling = new List<int>() { 1 },
                    DfpdPinAssignment = new List<int>() { (int)dfp_d_Pin_Assignments },
                    UfpdPinAssignment = new List<int>() { 0 }
                };


                // Both out values from the Discover Modes check feed the Status and Configure
                // check below, so the two calls must stay in this order.
                bool discovermode_PD_Seq;
                PDMessage discovermode_ack;
                // Compares the captured Discover Modes ACK with the expected fields built from
                // this iteration's arguments; fail_If_DiscoveryMode_Missing and its description
                // decide how a missing message is reported.
                m_DpTestEngine.TC_10_3_1_Discover_SVIDs_ACK(testObjt, PD_Messages, discoverModeExpectedMsg, out discovermode_PD_Seq, out discovermode_ack, fail_If_DiscoveryMode_Missing, discoverModeFailDescription);


                // Checks the Status and Configure messages against multi_functional_bit, using the
                // sequence flag and ACK from the previous call; the constant 2 and false are
                // passed through as they stand.
                m_DpTestEngine.Field_Checks_DP_Status_DP_Configure(testObjt, PD_Messages, discovermode_PD_Seq, multi_functional_bit, discovermode_ack, false, 2);

            }
            // Added for every iteration, including failed attaches, so each run appears under
            // testObj.
            testObj.TestResultObject.AddTest(testObjt);
            // The status of the attach only, so a caller must read the child result to see
            // field-check outcomes.
            return status;
        }
    }

}
