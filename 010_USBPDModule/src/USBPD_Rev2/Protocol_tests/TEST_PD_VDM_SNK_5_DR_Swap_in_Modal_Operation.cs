/*
 * Checks a USB PD sink through a tester-driven sequence of Discover SVID, Discover Mode and Enter
 * Mode, followed by a tester DR_Swap after the Enter Mode ACK, which passes when the UUT answers
 * with a Hard Reset within tDRSwapHardReset_InSec. ConstructAfterPDCMessageGroup queues the
 * firmware messages that drive the sequence, and Configure calls it directly only when IsFWImple
 * is false. Validate splits the capture by supported PD mode, stores each mode's ranges in
 * objCurrentIterationDetail, and on the firmware-command path runs
 * Validation_FW_Implemented_Config, where each stage runs only when the stage before it returned
 * true. The stages share the port A message list, the AMS list and m_ObjPD2Helper.IgnoreList,
 * which receives the tester DR_Swap AMS and the UUT Hard Reset.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TestCaseHelper;
using NorveVo.AMS_validation;
using BeltaRex;
using AppFrameWork;
using SelvaDex;

namespace USB_PDModule.USBPD_Rev2.Protocol_tests
{
    /// <summary>
    /// Each validation stage writes its verdict into a PDTestResult passed in by its caller and
    /// returns a bool that decides whether the following stage is run.
    /// </summary>
    class TEST_PD_VDM_SNK_5_DR_Swap_in_Modal_Operation : USBPD_2_TestCase
    {
        /// <summary>
        /// Set to PD3Mode in the constructor; the revision checked in each iteration of Validate
        /// comes from the supported-mode table instead.
        /// </summary>
        public override SupportedPDMode m_SupportedPDVersion { get; set; }

        /// <summary>
        /// Ranges of the PD mode being validated. The loop in Validate replaces it on every pass,
        /// and Validate_DiscoverMode_InternalCheck_For_Each_SVID reads it on a BUSY response, so it
        /// stays null until Validate has started its loop.
        /// </summary>
        CurrentIterationDetails objCurrentIterationDetail = null;

        public TEST_PD_VDM_SNK_5_DR_Swap_in_Modal_Operation(TestCaseDetails objtstCaseDetails, USBPDConfigHelper tstrUtil,
            PDValidationHelper valHelper)
            : base(objtstCaseDetails, tstrUtil, valHelper)
        {
            m_SupportedPDVersion = SupportedPDMode.PD3Mode;
            // Sets the packet read wait to 50; the property name gives the unit as seconds.
            m_ObjConfHelp.PacketReadWaitTimer_Sec = 50;
            // Read once at construction and copied into a bool, so a later change on the host is
            // not seen by this instance. It selects the firmware-command path in Configure and
            // Validate.
            IsFWImple = FWAppObj.FWHost.PDMCurrentTestFWImpl;
        }

        /// <summary>
        /// Validating enter mode
        /// </summary>
        /// <param name="obj3TestCase_EnterMode">TestCase to add enter mode result</param>
        /// <param name="obj4TestCase_AckEnterMode">Testcase to add the status of the Enter Mode Ack to.</param>
        /// <param name="iStAMS"></param>
        /// <param name="iSpAMS"></param>
        /// <param name="iModeCount"></param>
        /// <returns></returns>
        public bool Validate_EnterMode_ForEach_DiscoverMode(PDTestResult obj3TestCase_EnterMode, PDTestResult obj4TestCase_AckEnterMode, int iStAMS, int iSpAMS, int iModeCount)
        {
            // This flag is not reset between Enter Mode AMSs, so an entry whose response is
            // neither ACK nor NAK keeps the verdict of the entry before it.
            bool bresult = false;
            try
            {
                // enter mode
                List<AtomicMessageSequence> ams_EnterModeList = new List<AtomicMessageSequence>();
                // The AMS range is inclusive at both ends, matching the bounds GetAMSStSpInd
                // returns for the iteration.
                for (int i = iStAMS; i <= iSpAMS; i++)
                {
                    AtomicMessageSequence amsCurrent = m_ObjConfHelp.StrmServ.GetAMSList_PortA[i];
                    // Enter Mode AMSs from either initiator are collected here; the initiator is
                    // checked later, and entries not started by the tester go to the
                    // incomplete-sequence branch.
                    if (amsCurrent.m_AMSName == AMSName._4bit4lane_ENTER_MODE)
                    {
                        ams_EnterModeList.Add(amsCurrent);
                        continue;
                    }
                }
                if (ams_EnterModeList.Count > 0)
                {
                    if (ams_EnterModeList.Count >= 1)
                    {
                        for (int i = 0; i < ams_EnterModeList.Count; i++)
                        {
                            // Only a tester-initiated Enter Mode that completed with a GoodCRC has
                            // a request and response worth checking.
                            if (ams_EnterModeList[i].AMSCompletionStatus == AMSStatus.GoodCRc_Event && ams_EnterModeList[i].BIsTesterInit == true)
                            {
                                // Element 0 of the expected AMS is the tester's request, and its
                                // ObtainedPDMsgIndex is the position in the captured message list.
                                int msgindex_0 = ams_EnterModeList[i].ExpAMS.AmsElement[0].ObtainedPDMsgIndex;
                                PDMessage objModeMessage = m_ObjConfHelp.StrmServ.ObjCClinestreamer_PortA.GetMessageFromTotallist(msgindex_0);
                                // With no request captured, the entry is marked SKIP and the loop
                                // moves to the next Enter Mode AMS without touching the ACK check.
                                if (objModeMessage == null)
                                {
                                    obj3TestCase_EnterMode.UpdateTestResult(TestResult.SKIP);
                                    obj3TestCase_EnterMode.UpdateTestDesc("Tester failed to send the Discover Mode, re-run the test case", -1);
                                    continue;
                                }
                                else
                                {
                                    obj3TestCase_EnterMode.UpdateTestResult(TestResult.PASS);
                                    obj3TestCase_EnterMode.UpdateTestDesc("Tester initiated Discover Mode AMS", -1);

                                    // Element 1 is the UUT's reply. A missing reply, or one
                                    // flagged as a tester message, leaves both results as the PASS
                                    // and text set just above.
                                    int msgIndex_ResMsg = ams_EnterModeList[i].ExpAMS.AmsElement[1].ObtainedPDMsgIndex;
                                    PDMessage respMsg_Enter_Mode = m_ObjConfHelp.StrmServ.ObjCClinestreamer_PortA.GetMessageFromTotallist(msgIndex_ResMsg);
                                    if (respMsg_Enter_Mode != null && respMsg_Enter_Mode.IsTesterMsg == false)
                                    {
                                        string message = string.Format("{0} sent {1} {2} for {3} {4} at protocol index {5}.", OriginType.UUT.DeclaredName(),
                                            respMsg_Enter_Mode.vdmCmd.DeclaredName(), respMsg_Enter_Mode.vdmCmdType.DeclaredName(), objModeMessage.vdmCmd.DeclaredName(), objModeMessage.vdmCmdType.DeclaredName(), respMsg_Enter_Mode.ActualGlobalIndex);


                                        // The reply type sets the verdict: an ACK leads to the
                                        // DR_Swap and Hard Reset timing check, a NAK is accepted
                                        // outright, and any other type only records the message
                                        // text.
                                        switch (respMsg_Enter_Mode.vdmCmdType)
                                        {

                                            case VDM_CMD_Type.RESP_ACK:

                                                obj3TestCase_EnterMode.UpdateTestDesc(message);
                                                // An ACK is the only case that runs
                                                // ValidateEnterAck_As4, which both fills
                                                // obj4TestCase_AckEnterMode and returns the overall
                                                // verdict.
                                                bresult = ValidateEnterAck_As4(obj4TestCase_AckEnterMode, respMsg_Enter_Mode);
                                                break;
                                            case VDM_CMD_Type.RESP_NAK:

                                                obj3TestCase_EnterMode.UpdateTestDesc(message);
                                                // The sink may refuse mode entry, so a NAK counts as
                                                // a pass without the DR_Swap check.
                                                bresult = true;
                                                break;
                                            default:
                                                obj3TestCase_EnterMode.UpdateTestDesc(message);
                                                break;
                                        }
                                        // Applies one verdict to both results. For example,
                                        // bresult false with the ACK check at SKIP, because the
                                        // tester sent no DR_Swap, marks both SKIP; bresult false
                                        // with the ACK check at FAIL marks both FAIL; bresult true
                                        // marks both PASS.
                                        m_ObjPD2Helper.updatePDTestResult_usingParams(bresult ? TestResult.PASS : (obj4TestCase_AckEnterMode.TestResult == TestResult.SKIP ? TestResult.SKIP : TestResult.FAIL), new PDTestResult[] { obj3TestCase_EnterMode, obj4TestCase_AckEnterMode });
                                    }


                                }
                            }
                            else
                            {
                                // A sequence that did not end in GoodCRC, or that the UUT started,
                                // is passed to the helper for both results so they are reported
                                // the same way.
                                m_ObjPD2Helper.UpdateInComplete_Seq(obj3TestCase_EnterMode, ams_EnterModeList[i]);
                                m_ObjPD2Helper.UpdateInComplete_Seq(obj4TestCase_AckEnterMode, ams_EnterModeList[i]);
                            }
                        }
                    }
                    else
                    {
                        FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Critical, "iModeCount : " + iModeCount.ToString() + "ams_EnterModeList : " + ams_EnterModeList.Count.ToString());
                        m_ObjPD2Helper.updatePDTestResult_usingParams(TestResult.SKIP, new PDTestResult[] { obj3TestCase_EnterMode, obj4TestCase_AckEnterMode });
                        obj3TestCase_EnterMode.UpdateTestDesc("Tester did not initiate Enter Mode Initiator message for all the Discover Mode's supported by UUT, re-run the test", -1);
                    }
                }
                else
                {
                    // No Enter Mode AMS in the range means the tester never tried mode entry, so
                    // both checks are skipped instead of failed.
                    m_ObjPD2Helper.updatePDTestResult_usingParams(TestResult.SKIP, new PDTestResult[] { obj3TestCase_EnterMode, obj4TestCase_AckEnterMode });
                    obj3TestCase_EnterMode.UpdateTestDesc("Tester failed to send Enter Mode for the UUT sent Discover Mode", -1);
                }
            }
            catch (Exception excep)
            { PDValidationHelper.LogExceptionIntoDebugLogger(excep); }
            // False on an exception, since bresult keeps the value it had when the throw happened.
            return bresult;
        }

        /// <summary>
        /// Looks for a tester DR_Swap shortly after the Enter Mode ACK, then for a UUT Hard Reset
        /// shortly after that DR_Swap's GoodCRC. It returns true only when the Hard Reset timing is
        /// within the limit.
        /// </summary>
        private bool ValidateEnterAck_As4(PDTestResult obj4TestCase_AckEnterMode, PDMessage respMsg_Enter_Mode)
        {
            bool result = false; ;
            try
            {
                bool istesterHardReset = false, iUUTHardReset = false;
                int inAsGup = 0, istesterHardResetInd = 0;
                PDMessage respMsg = null;
                PDMessage ObjMsg_hardReset = null;
                // Takes the first tester Hard Reset at or after the ACK as the end of the search
                // window.
                PDMessage hardResetMsgReqByTester = m_ObjConfHelp.StrmServ.ObjCClinestreamer_PortA.TotalmsgList.Find(x => x.msgType == MsgType.HardReset && x.IsTesterMsg == true && x.ActualGlobalIndex >= respMsg_Enter_Mode.ActualGlobalIndex);
                // With no such Hard Reset, the window runs to the global index of the last
                // captured message. The loop bound is exclusive, so the message at
                // maxProtocolPacketIndex itself is never scanned.
                int maxProtocolPacketIndex = hardResetMsgReqByTester != null ? hardResetMsgReqByTester.ActualGlobalIndex : m_ObjConfHelp.StrmServ.ObjCClinestreamer_PortA.GetMessageFromTotallist(m_ObjConfHelp.StrmServ.ObjCClinestreamer_PortA.TotalmsgList.Count - 1).ActualGlobalIndex;

                // The ACK's ActualGlobalIndex is used as the starting position for
                // GetMessageFromTotallist, so both are treated as the same numbering.
                for (int i = respMsg_Enter_Mode.ActualGlobalIndex; i < maxProtocolPacketIndex; i++)
                {
                    respMsg = m_ObjConfHelp.StrmServ.ObjCClinestreamer_PortA.GetMessageFromTotallist(i);
                    // Skips every message that is not a control message, plus GoodCRC, HardReset
                    // and VDM messages. Only other control messages, and positions with no
                    // message, count toward the window.
                    if (respMsg != null && (!(respMsg.m_MsgCategory == MsgCatagory.Control && respMsg.msgType != MsgType.GoodCRC && respMsg.msgType != MsgType.HardReset)
                        || respMsg.msgType == MsgType.Vdm))
                    {
                        continue;
                    }
                    else
                    {
                        // inAsGup counts the messages examined. For example, Accept, PS_RDY and
                        // then a third control message stop the search at the limit of three if no
                        // tester DR_Swap has been found.
                        inAsGup++;
                        // Although its name mentions a hard reset, istesterHardReset is set here
                        // when the tester's DR_Swap is found, and istesterHardResetInd keeps its
                        // position for the second scan.
                        if (respMsg != null && respMsg.msgType == MsgType.DR_Swap && respMsg.IsTesterMsg == true)
                        {
                            istesterHardReset = true;
                            istesterHardResetInd = i;
                            break;
                        }
                        if (inAsGup == 3)
                            break;
                    }
                }
                if (istesterHardReset)
                {
                    // respMsg still holds the DR_Swap found by the break above, and the helper
                    // returns the GoodCRC that answered it, which is the reference point for the
                    // timing.
                    PDMessage txGoodCRC = PDStateMachine.VerifyGoodCRCresponse(m_ObjConfHelp.StrmServ.ObjCClinestreamer_PortA.TotalmsgList, respMsg.msgType, respMsg.ActualGlobalIndex, true, out int iretry, out bool IsCRCError);

                    if (txGoodCRC != null && txGoodCRC.msgType == MsgType.GoodCRC)
                    {
                        // The second scan counts every message from the DR_Swap itself onward and
                        // gives up after five.
                        inAsGup = 0;
                        for (int i = istesterHardResetInd; i < maxProtocolPacketIndex; i++)
                        {
                            inAsGup++;
                            ObjMsg_hardReset = (m_ObjConfHelp.StrmServ.ObjCClinestreamer_PortA.GetMessageFromTotallist(i));
                            // Only a Hard_Reset sent by the UUT ends the scan with a timing
                            // verdict.
                            if (ObjMsg_hardReset != null && ObjMsg_hardReset.msgType == MsgType.Hard_Reset && ObjMsg_hardReset.IsTesterMsg == false)
                            {
                                iUUTHardReset = true;
                                ComValIgnMod ignoring_Hardrest = new ComValIgnMod(i, false, CommonValTypeEn.CommonValidationNone, false, null, false, AMSName.Status_Certification_Discover_SVID, MsgType.Hard_Reset, VDM_CMD.Undefined, VDM_CMD_Type.Undefined);
                                // Registers the UUT Hard Reset at this position in the helper's
                                // ignore list, so the expected Hard Reset is excluded from the
                                // shared validation.
                                m_ObjPD2Helper.IgnoreList.Add(ignoring_Hardrest);
                                // Measures from the end of the GoodCRC to the start of the Hard
                                // Reset. The difference is compared against tDRSwapHardReset_InSec
                                // directly and is scaled by PDSpecLimits.Thousand only for the
                                // text.
                                double timeTakenMs = ObjMsg_hardReset.dStartTime - txGoodCRC.dStopTime;
                                // A zero or negative gap fails as well as an overlong one. For
                                // example, a GoodCRC stop of 1.000 and a Hard Reset start of 1.015
                                // give 0.015, which is shown as 15 ms and passes only when the
                                // limit is at least 0.015.
                                result = timeTakenMs > 0 && timeTakenMs <= PDSpecLimits.tDRSwapHardReset_InSec;
                                obj4TestCase_AckEnterMode.UpdateTestResult(result ? TestResult.PASS : TestResult.FAIL);
                                obj4TestCase_AckEnterMode.UpdateTestDesc(string.Format("{0} sent {1} message within {2}ms. Obtained time is {3} ms.", OriginType.UUT.DeclaredName(), MsgType.Hard_Reset.DeclaredName(),
                                    PDSpecLimits.tDRSwapHardReset_InSec * PDSpecLimits.Thousand, Math.Round(timeTakenMs * PDSpecLimits.Thousand, 4)));

                                break;
                            }
                            else if (inAsGup == 5)
                                break;
                        }
                    }
                    // Covers both a missing GoodCRC for the DR_Swap and no UUT Hard Reset within
                    // five messages.
                    if (!iUUTHardReset)
                    {
                        obj4TestCase_AckEnterMode.UpdateTestDesc("No HardReset message received ");
                        obj4TestCase_AckEnterMode.UpdateTestResult(TestResult.FAIL);
                    }
                }
                else
                {
                    // Without the tester DR_Swap the UUT had nothing to react to, so the check is
                    // skipped rather than failed.
                    obj4TestCase_AckEnterMode.UpdateTestDesc("Tester failed to send DR_Swap for the Enter Mode Ack", -1);
                    obj4TestCase_AckEnterMode.UpdateTestResult(TestResult.SKIP);
                }
            }
            catch (Exception excep)
            { PDValidationHelper.LogExceptionIntoDebugLogger(excep); }
            return result;
        }

        /// <summary>
        /// Judges one Discover Mode response against the VIF PD mode and mode-entry settings. It
        /// returns false only when both settings are enabled and the response is not an ACK.
        /// </summary>
        public bool Validate_DiscoverMode_InternalCheck_For_Each_SVID(PDTestResult objtestCase, PDMessage resMsg, AtomicMessageSequence amsList_DiscoverMode)
        {
            // Starts as true, so a combination of settings that no branch below matches is
            // accepted.
            bool bresult = true;
            try
            {
                // Both settings are read from the VIF model of the first port; either may be null,
                // and a null matches neither Enable nor Disable.
                Status? PDM_Enabled = ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS().GetStaticPortElement(USB_PD_Module_C2_Enums.PD_MODE_ENABLED);
                Status? Tester_CommEn = ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS().GetStaticPortElement(USB_PD_Module_C2_Enums.UUT_Enables_ModAyedMode);
                // PASS is the default, and the branches below override it only where a verdict
                // applies.
                objtestCase.UpdateTestResult(TestResult.PASS);
                // With mode entry disabled in the VIF, any response type passes; only the
                // description changes between NAK and the other types.
                if (PDM_Enabled == Status.Enable && Tester_CommEn == Status.Disable)
                {
                    if (resMsg.vdmCmdType == VDM_CMD_Type.RESP_NAK)
                    {
                        objtestCase.UpdateTestResult(TestResult.PASS);
                        objtestCase.UpdateTestDesc("UUT responded with Responder NAK for the Discover Mode");
                    }
                    else
                    {
                        objtestCase.UpdateTestResult(TestResult.PASS);
                        objtestCase.UpdateTestDesc("UUT responded with " + resMsg.vdmCmdType.DeclaredName() + " for the Discover Mode");
                    }

                }
                // With both settings enabled, only a Responder ACK is accepted.
                if (PDM_Enabled == Status.Enable && Tester_CommEn == Status.Enable)
                {
                    if (resMsg.vdmCmdType == VDM_CMD_Type.RESP_ACK)
                    {
                        objtestCase.UpdateTestResult(TestResult.PASS);
                        objtestCase.UpdateTestDesc("UUT responded with Responder ACK for the Discover Mode");
                        bresult = true;
                    }
                    else
                    {
                        bresult = false;
                        objtestCase.UpdateTestResult(TestResult.FAIL);
                        objtestCase.UpdateTestDesc("UUT responded with " + resMsg.vdmCmdType.DeclaredName() + " for the Discover Mode");
                    }
                }
                // A BUSY response triggers the busy-count check over the current iteration's
                // ranges, which needs objCurrentIterationDetail to have been set by Validate.
                if (resMsg.vdmCmdType == VDM_CMD_Type.RESP_BUSY)
                {
                    bool IsCountVailadtion = false;
                    m_ObjPD2Helper.ValidateDiscoverID_nBusyCount(objCurrentIterationDetail.msgList, objCurrentIterationDetail.iStAmsList, objCurrentIterationDetail.iSPAmsList,
                        amsList_DiscoverMode.m_AMSName, amsList_DiscoverMode.SopType, true, false, ref IsCountVailadtion);
                }

            }
            catch (Exception excep)
            { PDValidationHelper.LogExceptionIntoDebugLogger(excep); }
            return bresult;
        }

        /// <summary>
        /// Checks the tester's Discover Mode requests and their responses for every SVID the UUT
        /// listed. iModeCount is taken from the last response read, and the return value reflects
        /// the last SVID checked.
        /// </summary>
        public bool Validate_Discover_Mode_ForEach_SVID(PDTestResult objTestCase, int iStAMS, int iSpAMS, out int iModeCount)
        {
            // Set before the try block so the out parameter is assigned even when an exception is
            // thrown.
            iModeCount = 0;
            bool bresult = false;
            try
            {
                //Discover mode
                List<AtomicMessageSequence> ams_DiscoverModeList = new List<AtomicMessageSequence>();
                // Unlike the Enter Mode collector, this one keeps only tester-initiated Discover
                // Mode AMSs.
                for (int i = iStAMS; i <= iSpAMS; i++)
                {
                    AtomicMessageSequence amsCurrent = m_ObjConfHelp.StrmServ.GetAMSList_PortA[i];
                    if (amsCurrent.m_AMSName == AMSName._4bit4lane_DISCOVER_MODE && amsCurrent.BIsTesterInit == true)
                    {
                        ams_DiscoverModeList.Add(amsCurrent);
                        continue;
                    }
                }
                if (ams_DiscoverModeList.Count > 0)
                {
                    // There must be at least one Discover Mode AMS per SVID in the helper's list;
                    // fewer means the tester did not cover every SVID, and the check is skipped.
                    if (ams_DiscoverModeList.Count >= m_ObjPD2Helper.uiSVIDLst.Count)
                    {
                        int CountOfSVIDValiated = 0;
                        for (int i = 0; i < ams_DiscoverModeList.Count; i++)
                        {
                            // Entries that did not complete with a GoodCRC fall to the
                            // status-based reporting further down.
                            if (ams_DiscoverModeList[i].AMSCompletionStatus == AMSStatus.GoodCRc_Event && ams_DiscoverModeList[i].BIsTesterInit == true)
                            {
                                int msgindex_0 = ams_DiscoverModeList[i].ExpAMS.AmsElement[0].ObtainedPDMsgIndex;
                                var objModeMessage = m_ObjConfHelp.StrmServ.ObjCClinestreamer_PortA.GetMessageFromTotallist(msgindex_0);
                                if (objModeMessage == null)
                                {
                                    objTestCase.UpdateTestResult(TestResult.SKIP);
                                    objTestCase.UpdateTestDesc("Tester failed to send the Discover Mode, re-run the test case", -1);
                                    continue;
                                }
                                else
                                {
                                    // Marks PASS and a true result as soon as a request is found.
                                    // The SVID-specific check below may then overwrite the result.
                                    objTestCase.UpdateTestResult(TestResult.PASS);
                                    bresult = true;
                                    int msgIndex_ResMsg = ams_DiscoverModeList[i].ExpAMS.AmsElement[1].ObtainedPDMsgIndex;
                                    // The response is read by indexing TotalmsgList directly,
                                    // unlike the request, which goes through
                                    // GetMessageFromTotallist.
                                    PDMessage respMsg_Discover_Mode = m_ObjConfHelp.StrmServ.ObjCClinestreamer_PortA.TotalmsgList[msgIndex_ResMsg];
                                    // The first data object carries the VDM header, so the rest
                                    // are counted as modes: a response with the header and two
                                    // mode objects gives a count of 3 and iModeCount of 2.
                                    iModeCount = respMsg_Discover_Mode.PdoList.Count - 1;
                                    PDOElement objVDMHeader = null;
                                    // Reads the SVID from the request's VDM header to match it
                                    // against the SVIDs the UUT reported.
                                    UsbPDHelper.TryGetHeaderMsgElement(objModeMessage.PdoList[0], PDOEnum.VDM_SVID, out objVDMHeader);
                                    // Only SVIDs in the helper's list get a nested Discover Mode
                                    // Check; a request for any other SVID leaves the PASS set
                                    // above.
                                    if (m_ObjPD2Helper.uiSVIDLst.Contains(objVDMHeader.ParamValue))
                                    {
                                        CountOfSVIDValiated += 1;
                                        PDTestResult objDiscoverModeCheck = new PDTestResult("Discover Mode Check", "");
                                        // Overwrites bresult with each nested check, so the value
                                        // returned is that of the last matching SVID.
                                        bresult = Validate_DiscoverMode_InternalCheck_For_Each_SVID(objDiscoverModeCheck, respMsg_Discover_Mode, ams_DiscoverModeList[i]);
                                        objTestCase.AddTest(objDiscoverModeCheck);
                                    }
                                }
                            }
                            else
                            {
                                // A tester-initiated sequence that lost an expected UUT packet is
                                // counted against the UUT.
                                if ((ams_DiscoverModeList[i].AMSCompletionStatus == AMSStatus.ExpPacketMissing_UUTEvent ||
                                    ams_DiscoverModeList[i].AMSCompletionStatus == AMSStatus.ExpPacketMissing_AbnormalTase ||
                                        ams_DiscoverModeList[i].AMSCompletionStatus == AMSStatus.ExpPacketMissing_UnexpUUTEvnet) && ams_DiscoverModeList[i].BIsTesterInit == true)
                                {
                                    objTestCase.UpdateTestResult(TestResult.FAIL);
                                    objTestCase.UpdateTestDesc("DUT packet sequence issue : Check the AMS index : " + ams_DiscoverModeList[i].AmsIndex.ToString());
                                }
                                else if (ams_DiscoverModeList[i].AMSCompletionStatus == AMSStatus.GoodCRc_Event &&
                                      ams_DiscoverModeList[i].BIsTesterInit == false)
                                {
                                    objTestCase.UpdateTestResult(TestResult.FAIL);
                                    objTestCase.UpdateTestDesc("UUT unexpected packet sequence issue : Check the AMS index : " + ams_DiscoverModeList[i].AmsIndex.ToString());
                                }
                                else
                                {
                                    // Any other status is treated as a tester-side problem and
                                    // reported as SKIP.
                                    objTestCase.UpdateTestResult(TestResult.SKIP);
                                    objTestCase.UpdateTestDesc("Teseter packet sequence issue : Check the AMS index : " + ams_DiscoverModeList[i].AmsIndex.ToString());
                                }
                            }
                        }

                    }
                    else
                    {
                        // Reaching this means some SVID had no Discover Mode request.
                        objTestCase.UpdateTestResult(TestResult.SKIP);
                        objTestCase.UpdateTestDesc("Tester did not initiate Discover Mode Initiator message for all the SVID's supported by UUT, re-run the test", -1);
                    }
                }
                else
                {
                    objTestCase.UpdateTestResult(TestResult.SKIP);
                    objTestCase.UpdateTestDesc("Tester failed to capture the Discover Mode", -1);
                }
            }
            catch (Exception excep)
            { PDValidationHelper.LogExceptionIntoDebugLogger(excep); }
            return bresult;
        }

        /// <summary>
        /// Validating the VDM Commands
        /// </summary>
        /// <param name="objtestCase">Testcase to add the vdm response validation results</param>
        /// <param name="respMsg">Response message for the SVID</param>
        /// <param name="amsCurrent">The discover SVID Ams</param>
        /// <returns></returns>
        private bool ValidateSVIDResp(PDTestResult objtestCase, PDMessage respMsg, AtomicMessageSequence amsCurrent, CurrentIterationDetails objCurrentIterationDetail)
        {
            // Returns true only for an ACK when the VIF enables modal operation on SOP; the other
            // valid combinations set PASS but still return false, which stops the later stages.
            bool result = false;
            try
            {
                // A null value from the VIF is handled by TryGetVIFElementStatus_New below, which
                // then sends the check to FAIL.
                Status? Modal_Operation_Supported_SOP = ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS().GetStaticPortElement(USB_PD_Module_C2_Enums.Modal_Operation_Supported_SOP);
                // Receive the data message as per VIF settings
                bool iStatus = ModuleHelper.TryGetVIFElementStatus_New(Modal_Operation_Supported_SOP, objtestCase, USB_PD_Module_C2_Enums.Modal_Operation_Supported_SOP, true);
                // The description is written before the verdict so the VIF value and the response
                // type show up whatever the outcome.
                if (iStatus)
                {
                    objtestCase.UpdateTestDesc("Modal_Operation_Supported_SOP in VIF : '" + (Modal_Operation_Supported_SOP?.DeclaredName() ?? "").ToUpper() + "' and in UUT response : '" + respMsg.vdmCmdType.DeclaredName() + "'");
                    // Enable with ACK passes and so does Disable with NAK, while Enable with NAK
                    // and Disable with ACK fail.
                    if (Modal_Operation_Supported_SOP == Status.Enable && respMsg.vdmCmdType == VDM_CMD_Type.RESP_ACK)
                    {
                        objtestCase.UpdateTestResult(TestResult.PASS);
                        result = true;
                    }
                    else if (Modal_Operation_Supported_SOP == Status.Disable && respMsg.vdmCmdType == VDM_CMD_Type.RESP_ACK)
                    {
                        objtestCase.UpdateTestResult(TestResult.FAIL);
                        result = false;
                    }

                    else if (Modal_Operation_Supported_SOP == Status.Disable && respMsg.vdmCmdType == VDM_CMD_Type.RESP_NAK)
                    {
                        result = false;
                        objtestCase.UpdateTestResult(TestResult.PASS);

                    }
                    else if (Modal_Operation_Supported_SOP == Status.Enable && respMsg.vdmCmdType == VDM_CMD_Type.RESP_NAK)
                    {
                        objtestCase.UpdateTestResult(TestResult.FAIL);
                        result = false;
                    }
                    else
                    {
                        // Any response type other than ACK or NAK reaches this branch, and the
                        // verdict depends only on whether the busy-count check passes.
                        objtestCase.UpdateTestDesc("DUT sent Responder_BUSY message for the Tester initiated Discover ID message", -1);
                        bool IsCountVailadtion = false;
                        m_ObjPD2Helper.ValidateDiscoverID_nBusyCount(objCurrentIterationDetail.msgList, objCurrentIterationDetail.iStAmsList, objCurrentIterationDetail.iSPAmsList,
                        amsCurrent.m_AMSName, amsCurrent.SopType, true, false, ref IsCountVailadtion);
                        if (IsCountVailadtion)
                        {
                            objtestCase.UpdateTestResult(TestResult.PASS);
                        }
                        else
                        {
                            objtestCase.UpdateTestResult(TestResult.FAIL);
                        }
                    }
                }
                else
                {
                    // When the VIF field cannot be read, the check fails outright rather than
                    // being skipped.
                    objtestCase.UpdateTestDesc("Check the VIF field : Model_Operation_Supported_SOP and rerun the test case ", -1);
                    objtestCase.UpdateTestResult(TestResult.FAIL);
                }
            }
            catch (Exception excep)
            { PDValidationHelper.LogExceptionIntoDebugLogger(excep); }
            return result;
        }

        /// <summary>
        /// Returns false only when an exception is thrown during configuration.
        /// </summary>
        public override bool Configure()
        {
            bool result = true;
            try
            {
                // On the firmware-command path the base configuration runs, its return value is
                // not used, and true is returned.
                if (IsFWImple)
                {
                    result = true; //Preconditions set through FW command before the connect not able to update. Sent the rest of the configuration to FW from here
                    base.Configure();
                }
                else
                {
                    // Must run before the TesterFields_Validation below, because it resets
                    // m_iDualRolePower to 0, which that object then reads.
                    ConstructAfterPDCMessageGroup();

                    TesterFields_Validation objBUChecks = new TesterFields_Validation(0, m_ObjConfHelp.m_iDualRolePower, 0);
                    m_ObjPD2Helper.UpdateTesterField_BU_Validation(objBUChecks);
                    result = base.Configure();
                }
            }
            catch (Exception excep)
            {
                result = false;
                PDValidationHelper.LogExceptionIntoDebugLogger(excep);
            }
            return result;
        }

        /// <summary>
        /// Registers step "1" as the test-step condition for each supported PD mode key before the
        /// base validation runs.
        /// </summary>
        public void PreVal()
        {
            try
            {
                foreach (var item in m_ObjPD2Helper.m_SupportedPDModes_Details.DictPDModeIndex)
                {
                    objPDMTestStepMetaData.pdmTestStepConditions.Add(item.Key, new PDMStepID("1"));
                }
            }
            catch (Exception excep)
            { PDValidationHelper.LogExceptionIntoDebugLogger(excep); }
        }
        /// <summary>
        /// Returns one result with a child per supported PD mode; it returns early when the PC/CP
        /// assertion check reports true.
        /// </summary>
        public override PDTestResult Validate()
        {
            PDTestResult objPDTest = new PDTestResult(TestValidationPriority.Compulsory);
            try
            {
                // PreVal must run before base.Validate so the step conditions exist when the base
                // reads them.
                if (IsFWImple)
                    PreVal();

                base.Validate();

                // C-94/C-95
                if (m_ObjPD2Helper.Check_PC_CP_Assertion(objPDTest))
                    return objPDTest;


                //define the loop-based test results.
                PDTestResult objSVID_ResponseCheck_PD2 = new PDTestResult("SVID Response Check", "TEST.PD.VDM.SNK.5#1");
                PDTestResult objMode_ResponseCheck_PD2 = new PDTestResult("Discover Mode Response Check", "TEST.PD.VDM.SNK.5#2");
                PDTestResult objModeMessageCheck_PD2 = new PDTestResult("Enter Mode Response Check", "TEST.PD.VDM.SNK.5#3");
                PDTestResult objAcknowledgementMessageCheck_PD2 = new PDTestResult("Enter Mode Ack Check", "TEST.PD.VDM.SNK.5#4");
                // PD3 gets its own four check results. The four results of each revision are
                // created once, so every iteration of the same revision adds those same objects
                // again.
                PDTestResult objSVID_ResponseCheck_PD3 = new PDTestResult("SVID Response Check", "TEST.PD.VDM.SNK.5#1");
                PDTestResult objMode_ResponseCheck_PD3 = new PDTestResult("Discover Mode Response Check", "TEST.PD.VDM.SNK.5#2");
                PDTestResult objModeMessageCheck_PD3 = new PDTestResult("Enter Mode Response Check", "TEST.PD.VDM.SNK.5#3");
                PDTestResult objAcknowledgementMessageCheck_PD3 = new PDTestResult("Enter Mode Ack Check", "TEST.PD.VDM.SNK.5#4");
                // The same AMS list is given to SkipDRSwapAMS and to the per-iteration range
                // lookups, so its ignore entries apply to every iteration.
                List<AtomicMessageSequence> listPortA_AMS = m_ObjConfHelp.StrmServ.GetAMSList_PortA;
                List<KeyValuePair<int, PDModeDetails>> lstDictPDModeIndex = m_ObjPD2Helper.m_SupportedPDModes_Details.DictPDModeIndex.ToList();

                // Since we are initiated the TestApp DR Swap from FW, need to skip the AMS at every iteration.
                SkipDRSwapAMS(listPortA_AMS);

                int iStAMS = 0, iSpAMS = 0;
                PD_Spec_Revision rev = PD_Spec_Revision.Invalid_SpecRev;
                string strTestName_PD2 = "PD2 Mode";
                string strTestName_PD3 = "PD3 Mode";
                PDTestResult objTestResult_PD2 = new PDTestResult(strTestName_PD2);
                PDTestResult objTestResult_PD3 = new PDTestResult(strTestName_PD3);
                // One pass per supported PD mode, in the table's order; the position i also
                // selects that mode's AMS and packet ranges.
                for (int i = 0; i < lstDictPDModeIndex.Count; i++)
                {
                    PDTestResult objPDIteartionTest = new PDTestResult(TestValidationPriority.Compulsory);
                    objPDIteartionTest.TestName = lstDictPDModeIndex[i].Value.TestConditionName;
                    objTestResult_PD2 = new PDTestResult(strTestName_PD2);
                    objTestResult_PD3 = new PDTestResult(strTestName_PD3);
                    // Resets the bounds to -1 before the lookup fills them through its out
                    // parameters.
                    iStAMS = iSpAMS = -1;
                    rev = lstDictPDModeIndex[i].Value.rev;
                    // The AMS bounds limit which Discover and Enter Mode sequences the later
                    // stages collect.
                    m_ObjPD2Helper.m_SupportedPDModes_Details.GetAMSStSpInd(i, out iStAMS, out iSpAMS, listPortA_AMS, false);
                    int iPostAsserionAMSStInd = 0, iPostAsserionAMSSpInd = 0;
                    List<PDMessage> msgList = m_ObjConfHelp.StrmServ.ObjCClinestreamer_PortA.TotalmsgList;
                    // The post-assertion packet bounds are the message-list range used for the
                    // busy-count checks.
                    m_ObjPD2Helper.m_SupportedPDModes_Details.GetAssertionPacketStSpInd(i, out iPostAsserionAMSStInd, out iPostAsserionAMSSpInd, msgList, false);
                    objCurrentIterationDetail = new CurrentIterationDetails(msgList, iPostAsserionAMSStInd,
                        iPostAsserionAMSSpInd, listPortA_AMS, iStAMS, iSpAMS);


                    // Only the firmware-command path adds a per-mode result; otherwise each pass
                    // computes ranges and adds nothing to objPDTest.
                    if (IsFWImple)
                    {
                        if (rev == PD_Spec_Revision.PD2_0_Ver)
                        {
                            objTestResult_PD2.TestName = lstDictPDModeIndex[i].Value.TestConditionName;
                            // Validation_FW_Implemented_Config returns the same object it was
                            // given, so the test name set just above carries into the added
                            // result.
                            objTestResult_PD2 = Validation_FW_Implemented_Config(objTestResult_PD2, objSVID_ResponseCheck_PD2, objMode_ResponseCheck_PD2, objModeMessageCheck_PD2, objAcknowledgementMessageCheck_PD2 ,rev, objCurrentIterationDetail);
                            objPDTest.AddTest(objTestResult_PD2);
                        }
                        else//PD3
                        {
                            objTestResult_PD3.TestName = lstDictPDModeIndex[i].Value.TestConditionName;
                            objTestResult_PD3 = Validation_FW_Implemented_Config(objTestResult_PD3, objSVID_ResponseCheck_PD3, objMode_ResponseCheck_PD3, objModeMessageCheck_PD3, objAcknowledgementMessageCheck_PD3, rev, objCurrentIterationDetail);
                            objPDTest.AddTest(objTestResult_PD3);
                        }
                    }

                }
            }
            catch (Exception excep)
            { PDValidationHelper.LogExceptionIntoDebugLogger(excep); }

            return objPDTest;

        }
        /// <summary>
        /// Runs the stages in order (SVID, Discover Mode, then Enter Mode with its ACK check) and
        /// adds each stage's result to testResult even when a stage does not run.
        /// </summary>
        private PDTestResult Validation_FW_Implemented_Config(PDTestResult testResult, PDTestResult s1_SVID_Check, PDTestResult s2_DiscoverMode_resp_Check, PDTestResult s2_EnterMode_resp_Check,
            PDTestResult EnterModeAck_Check, PD_Spec_Revision rev, CurrentIterationDetails objCurentIterationDetail)
        {
            try
            {
                // A false result here stops the chain even when the SVID check passed, for example
                // after a NAK that the VIF allowed.
                bool bsvidPassed = ValidateSVIDFwval(s1_SVID_Check, rev, objCurentIterationDetail);
                testResult.AddTest(s1_SVID_Check);
                if (bsvidPassed)
                {
                    int iModeCount = 0;
                    bsvidPassed = Validate_Discover_Mode_ForEach_SVID(s2_DiscoverMode_resp_Check, objCurentIterationDetail.iStAmsList, objCurentIterationDetail.iSPAmsList, out iModeCount);
                    testResult.AddTest(s2_DiscoverMode_resp_Check);
                    // A false Discover Mode stage marks both Enter Mode checks NA instead of
                    // running them.
                    if (bsvidPassed)
                    {
                        Validate_EnterMode_ForEach_DiscoverMode(s2_EnterMode_resp_Check, EnterModeAck_Check, objCurentIterationDetail.iStAmsList, objCurentIterationDetail.iSPAmsList, iModeCount);
                        testResult.AddTest(s2_EnterMode_resp_Check);
                        testResult.AddTest(EnterModeAck_Check);
                    }
                    else
                    {
                        s2_EnterMode_resp_Check.UpdateTestResult(TestResult.NA);
                        testResult.AddTest(s2_EnterMode_resp_Check);
                        EnterModeAck_Check.UpdateTestResult(TestResult.NA);
                        testResult.AddTest(EnterModeAck_Check);
                    }
                }
                else
                {
                    // When the SVID stage fails, each later check copies its verdict, so a SKIP or
                    // FAIL there flows down to all of them.
                    s2_DiscoverMode_resp_Check.UpdateTestResult(s1_SVID_Check.TestResult);
                    testResult.AddTest(s2_DiscoverMode_resp_Check);
                    s2_EnterMode_resp_Check.UpdateTestResult(s1_SVID_Check.TestResult);
                    testResult.AddTest(s2_EnterMode_resp_Check);
                    EnterModeAck_Check.UpdateTestResult(s1_SVID_Check.TestResult);
                    testResult.AddTest(EnterModeAck_Check);
                }
            }
            catch (Exception excep)
            { PDValidationHelper.LogExceptionIntoDebugLogger(excep); }
            return testResult;
        }


        /// <summary>
        /// Validation of Discover Identity
        /// </summary>
        /// <param name="objtestCase">Test case to add the results</param>
        /// <param name="rev">PD2/PD3</param>
        /// <param name="objCurentIterationDetail"></param>
        /// <returns></returns>
        private bool ValidateSVIDFwval(PDTestResult objtestCase, PD_Spec_Revision rev, CurrentIterationDetails objCurentIterationDetail)
        {
            // Finds the Discover SVID exchange for this iteration, judges the UUT's reply and
            // checks its busy count. It returns true only when ValidateSVIDResp does.
            bool result = false;
            try
            {
                // In FW Command Implementation Model, DISCOVER IDENTITY will send from FW. Read from AMS index 1.
                int iChildAmsInd = 1;
                // Filled by FindAMSForCheckID and not used afterwards.
                int iModeatAms, iModeRESPatAms;

                // A null means no matching Discover SVID exchange was found at child index 1
                // within the iteration's ranges.
                AtomicMessageSequence amsList_DiscoverID = m_ObjPD2Helper.FindAMSForCheckID(objtestCase, iChildAmsInd, objCurentIterationDetail, out iModeatAms, out iModeRESPatAms, AMSName.Status_Certification_Discover_SVID);
                if(amsList_DiscoverID !=null)
                {
                    // Two or more expected elements mean the exchange recorded a response slot
                    // after the request.
                    if (amsList_DiscoverID.ExpAMS.AmsElement.Count > 1)
                    {
                        // DISCOVER IDENTITY RESPONE Validation.
                        int msgindex_Resp = amsList_DiscoverID.ExpAMS.AmsElement[1].ObtainedPDMsgIndex;
                        // A negative index means no response was captured, and it leads to the
                        // FAIL branch below.
                        PDMessage respMsg = msgindex_Resp < 0 ? null : m_ObjConfHelp.StrmServ.ObjCClinestreamer_PortA.TotalmsgList[msgindex_Resp];

                        if (respMsg != null)
                        {
                            // In PD3 a Not_Supported reply passes the check but returns false, so
                            // Discover and Enter Mode are not run.
                            if (respMsg.msgType == MsgType.Not_Supported && rev == PD_Spec_Revision.PD3_0_Ver)
                            {
                                result = false;
                                objtestCase.UpdateTestResult(TestResult.PASS);
                                objtestCase.UpdateTestDesc("DUT sent Not_Supported for the Tester Initiated VDM message", -1);
                                objtestCase.MapPacketDetails(respMsg, objtestCase);
                            }
                            else
                            {
                                // PASS is set first and ValidateSVIDResp then overrides it with
                                // its own verdict.
                                objtestCase.UpdateTestResult(TestResult.PASS);
                                result = ValidateSVIDResp(objtestCase, respMsg, amsList_DiscoverID, objCurentIterationDetail);
                            }
                            // The busy-count check runs unless the message type is NotSupported; a
                            // count over the limit turns the check to FAIL whatever the response
                            // verdict was.
                            if (respMsg.msgType != MsgType.NotSupported)
                            {
                                bool IsCountVailadtion = true;
                                //Need to validate the busy count to understand the DUT, taking longtime to respond to SVID commands.
                                m_ObjPD2Helper.ValidateDiscoverID_nBusyCount(objCurentIterationDetail.msgList, objCurentIterationDetail.iStAmsList, objCurentIterationDetail.iSPAmsList,
                                amsList_DiscoverID.m_AMSName, amsList_DiscoverID.SopType, true, false, ref IsCountVailadtion);
                                // The failure text quotes PDSpecLimits.nBusyCount as the allowed
                                // maximum.
                                if (!IsCountVailadtion)
                                {
                                    objtestCase.UpdateTestResult(TestResult.FAIL);
                                    objtestCase.UpdateTestDesc(string.Format("{0} responded with {1} PD Message more than {2} at protocol index {3}.", OriginType.UUT.DeclaredName(), respMsg.msgType.DeclaredName(), PDSpecLimits.nBusyCount, respMsg.ActualGlobalIndex));
                                }
                            }
                        }
                        else
                        {
                            objtestCase.UpdateTestDesc("Check the response message sent by the DUT for Tester initiated SVID", -1);
                            objtestCase.UpdateTestResult(TestResult.FAIL);
                        }
                    }
                    else
                    {
                        // A request with no response slot passes in PD2 and fails in PD3, and both
                        // cases return false.
                        if (rev == PD_Spec_Revision.PD2_0_Ver)
                        {

                            objtestCase.UpdateTestResult(TestResult.PASS);
                            objtestCase.UpdateTestDesc("DUT ignored the Tester Initiated Discover ID message", -1);
                        }
                        else
                        {
                            objtestCase.UpdateTestResult(TestResult.FAIL);
                            objtestCase.UpdateTestDesc("DUT ignored the Tester Initiated Discover ID message in PD3 Mode", -1);
                        }
                        result = false;
                    }
                }
                else
                {
                    // No Discover SVID exchange means the tester did not start one, so the check
                    // is skipped.
                    objtestCase.UpdateTestDesc("Tester failed to initiate Discover SVID, re-run the test case", -1);
                    objtestCase.UpdateTestResult(TestResult.SKIP);
                }
            }
            catch (Exception excep)
            { PDValidationHelper.LogExceptionIntoDebugLogger(excep); }
            return result;
        }

        /// <summary>
        /// Adds an ignore entry, marked for all common validation, to the helper for each
        /// tester-initiated DATA_ROLE_SWAP_FROM_UFP sequence, so these swaps are not judged by the
        /// shared checks.
        /// </summary>
        private void SkipDRSwapAMS(List<AtomicMessageSequence> amsList)
        {
            for (int i = 0; i < amsList.Count; i++)
            {
                if (amsList[i].m_AMSName == AMSName.DATA_ROLE_SWAP_FROM_UFP && amsList[i].BIsTesterInit == true)
                {
                    // The entry is keyed by the AMS's own AmsIndex rather than its position in the
                    // list.
                    ComValIgnMod objValIgnMod = new ComValIgnMod(amsList[i].AmsIndex, true, CommonValTypeEn.CommonValidationAll,
                        false, null, false, AMSName.DATA_ROLE_SWAP_FROM_UFP, MsgType.DRSwap, VDM_CMD.Undefined, VDM_CMD_Type.Undefined);
                    m_ObjPD2Helper.IgnoreList.Add(objValIgnMod);
                    continue;
                }
            }
        }

        /// <summary>
        /// Builds the firmware message groups. Each step has m_objPDCtrl fill m_databuffer_PDC,
        /// then copies that buffer into a new FwMsgCfg; the copy must happen before the next
        /// m_objPDCtrl call refills the buffer.
        /// </summary>
        public override bool ConstructAfterPDCMessageGroup()
        {
            bool result = true;
            try
            {
                // Clears dual-role power and the first source PDO's USB communication flag before
                // the messages are built; Configure relies on the zeroed m_iDualRolePower.
                m_ObjConfHelp.m_iDualRolePower = 0;
                m_ObjConfHelp.Src_PDO[0].USBCommCapbitCleared = false;
                // Tester communication is off while the groups are built and is turned back on at
                // the end; an exception leaves it off.
                m_ObjConfHelp.m_objPDCtrl.IsTesterCommEn = false;
                // Before sending the power negotiation defined in incoming PDC file, we need to perform all the 
                // pre-condition setting like Role, Attatch etc.
                // 1. Add Role swap.
                // 2. Add Alternate mode configuration.
                // 3. Add Role swap. -before each test FW will do role setting as per the testcase involved documents
                // 4. Add request message. --done if needed

                FwMsgGrp objAfterPDCMessageGroup = m_ObjConfHelp.MessageGroup_AfterPDC;
                // The DR_Swap goes into the group sent before bring-up, while everything else goes
                // into the after-PDC group.
                FwMsgGrp objBeforeMessageGroup = m_ObjConfHelp.MessageGroup_Before_BU;
                // 2. Add Alternate mode configuration.
                FwMsgCfg objMessage = new FwMsgCfg(false, true, 0, true);
                // The two swap messages set a transmit timer of 5; the later configuration entries
                // keep the FwMsgCfg default.
                objMessage.TxTimer = 5;

                m_ObjConfHelp.m_objPDCtrl.SendDRSwap(DR_SWAP_ENUM.SEND_DR_SWAP_INIT_BYDFP);
                // AddRange copies the buffer's current contents, which is why the buffer can be
                // reused by the next call.
                objMessage.MsgHdrPld.AddRange(m_ObjConfHelp.m_objPDCtrl.m_databuffer_PDC);
                objBeforeMessageGroup.msgList.Add(objMessage);


                objMessage = new FwMsgCfg(false, true, 0, true);
                objMessage.TxTimer = 5;

                // The VCONN swap is the first entry of the after-PDC group, ahead of the
                // DR_Swap-after-Enter-Mode-ACK setting.
                m_ObjConfHelp.m_objPDCtrl.SendVCONNSwap(VCONN_SWAP_ENUM.SEND_VCONN_SWAP_INIT_AS_VCONOFF, false);
                objMessage.MsgHdrPld.AddRange(m_ObjConfHelp.m_objPDCtrl.m_databuffer_PDC);
                objAfterPDCMessageGroup.msgList.Add(objMessage);


                FwMsgCfg objDRPMMsgCfg = new FwMsgCfg(true, false, 0, true);
                // Enables the tester's DR_Swap after the Enter Mode ACK, which is the DR_Swap
                // ValidateEnterAck_As4 later looks for.
                m_ObjConfHelp.m_objPDCtrl.InitiateDR_Swap_After_EnterMode_Ack(true);
                objDRPMMsgCfg.MsgHdrPld.AddRange(m_ObjConfHelp.m_objPDCtrl.m_databuffer_PDC);
                objAfterPDCMessageGroup.msgList.Add(objDRPMMsgCfg);

                // UFP_6 - Particular message - Config Remotely.
                FwMsgCfg objMessage_DFP_Config = new FwMsgCfg(true, false, 0, true);
                // Source and sink VDM handling are both configured with the helper's SVID count,
                // one entry each, ahead of the Enter Mode message.
                m_ObjConfHelp.m_objPDCtrl.ConfigureSource_VDMPackets(false, true, true, true, false, false, false, false, 
                    m_ObjPD2Helper.SVID_Info.Count, m_ObjPD2Helper.SVID_Info.Count);
                objMessage_DFP_Config.MsgHdrPld.AddRange(m_ObjConfHelp.m_objPDCtrl.m_databuffer_PDC);
                objAfterPDCMessageGroup.msgList.Add(objMessage_DFP_Config);

                objMessage_DFP_Config = new FwMsgCfg(true, false, 0, true);
                m_ObjConfHelp.m_objPDCtrl.ConfigureSink_VDMPackets(false, true, true, true, false, false, false, false,
                    m_ObjPD2Helper.SVID_Info.Count, m_ObjPD2Helper.SVID_Info.Count);
                objMessage_DFP_Config.MsgHdrPld.AddRange(m_ObjConfHelp.m_objPDCtrl.m_databuffer_PDC);
                objAfterPDCMessageGroup.msgList.Add(objMessage_DFP_Config);

                // Unlike the other entries, this message is built from a fixed header and payload
                // and not from m_databuffer_PDC.
                FwMsgCfg objMode_EntryMessage = new FwMsgCfg(true, true, 0, false);
                objMode_EntryMessage.UpdateHeader(4175, 1, 1, false);
                objMode_EntryMessage.UpdatePayload(new List<uint> { 0xFF008002 });
                objAfterPDCMessageGroup.msgList.Add(objMode_EntryMessage);

                // DUT acknowledge the Enter Mode message by Sending ACK. Tester will wait for Timer duration.
                FwMsgCfg objMessage_DFP_Config_False = new FwMsgCfg(true, false, 0, true);
                // After the Enter Mode entry, the source and sink VDM handling set up earlier is
                // switched back off.
                m_ObjConfHelp.m_objPDCtrl.ConfigureSource_VDMPackets(false);
                objMessage_DFP_Config_False.MsgHdrPld.AddRange(m_ObjConfHelp.m_objPDCtrl.m_databuffer_PDC);
                objAfterPDCMessageGroup.msgList.Add(objMessage_DFP_Config_False);

                objMessage_DFP_Config_False = new FwMsgCfg(true, false, 0, true);
                m_ObjConfHelp.m_objPDCtrl.ConfigureSink_VDMPackets(false);
                objMessage_DFP_Config_False.MsgHdrPld.AddRange(m_ObjConfHelp.m_objPDCtrl.m_databuffer_PDC);
                objAfterPDCMessageGroup.msgList.Add(objMessage_DFP_Config_False);

                objDRPMMsgCfg = new FwMsgCfg(true, false, 0, true);
                // The final entry turns the DR_Swap-after-ACK setting off again, closing the pair
                // opened before the Enter Mode message.
                m_ObjConfHelp.m_objPDCtrl.InitiateDR_Swap_After_EnterMode_Ack(false);
                objDRPMMsgCfg.MsgHdrPld.AddRange(m_ObjConfHelp.m_objPDCtrl.m_databuffer_PDC);
                objAfterPDCMessageGroup.msgList.Add(objDRPMMsgCfg);

                // 11. Assign all the ModifiedList.
                m_ObjConfHelp.MessageGroup_AfterPDC = objAfterPDCMessageGroup;
                // Re-enabled only after every group has been built, so a failure partway through
                // leaves tester communication disabled.
                m_ObjConfHelp.m_objPDCtrl.IsTesterCommEn = true;

            }
            catch (Exception excep)
            {
                result = false;
                PDValidationHelper.LogExceptionIntoDebugLogger(excep);
            }
            return result;
        }
    }
}
