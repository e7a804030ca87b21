/*
 * Checks the Port A capture for Soft Reset messages, Hard or Cable Reset signals and control
 * messages sent by the unit under test where they are not expected, and records the global index
 * of each offending message in one of three error elements. InitTestRes must run first, since it
 * builds the assertions and error elements that every other method writes to. Validate then fills
 * the error elements, UpdateCommonTestDesc turns each one into PASS or FAIL, and AddTesttoMain
 * attaches them to ValidationResult and ObjErrResults_EleLst. IgnoreList entries for this check
 * can suppress single messages by index or switch off a whole reset check.
 */
using TestCase_List_PD = TestCaseHelper.ComplianceTestEnum;
using AppFrameWork;
using SelvaDex;
using NorveVo;
using NorveVo.AMS_validation;
using System;
using System.Collections.Generic;
using TestCaseHelper;
using USB_PDModule.USBPD_Rev2;
using static NorveVo.LibExtension;

namespace USB_PDModule.USBPD_Rev2.common_check
{
    class Common_Check_PD_5_Check_Unexpected_Messages_And_Signals : CommonCheck
    {
        /// <summary>
        /// Assertion1, Assertion2 and Assertion4 report the soft reset, hard/cable reset and
        /// unexpected message results, and each passes only when its matching Err element holds no
        /// message index.
        /// </summary>
        private PDTestResult Assertion1 = null;

        private PDTestResult Assertion2 = null;

        private PDTestResult Assertion4 = null;

        /// <summary>
        /// Err1, Err2 and Err4 collect the global indices of offending messages; they stay null
        /// until InitTestRes runs, so recording any index before that throws and the exception is
        /// only logged.
        /// </summary>
        private PD_Error_Element Err1 = null;

        private PD_Error_Element Err2 = null;

        private PD_Error_Element Err4 = null;

        public override Common_Check_PD_Element_List ObjErrResults_EleLst { get; set; }

        public override PDTestResult ValidationResult { get; set; }
        /// <summary>
        /// Control message types that UnexpectedMsg checks each UUT control message against before
        /// it applies the AMS rules.
        /// </summary>
        List<MsgType> UnExpMsg = null;
        public Common_Check_PD_5_Check_Unexpected_Messages_And_Signals(USBPDConfigHelper objConfigHelper, PDValidationHelper objValHelper) : base(objConfigHelper, objValHelper)
        {
            UnExpMsg = new List<MsgType>();
            UpdateUnexpectedPktLst();
        }

        /// <summary>
        /// Filled once per instance by the constructor; GoodCRC is in the list, so a UUT GoodCRC
        /// can be flagged unless UnexpectedMsg's AMS rules excuse it.
        /// </summary>
        private void UpdateUnexpectedPktLst()
        {
            UnExpMsg.Add(MsgType.GoodCRC);
            UnExpMsg.Add(MsgType.Get_Status);
            UnExpMsg.Add(MsgType.Get_Sink_Cap_Extended);
            UnExpMsg.Add(MsgType.Accept);
            UnExpMsg.Add(MsgType.Reject);
            UnExpMsg.Add(MsgType.VCONN_Swap);
            UnExpMsg.Add(MsgType.Ping);
            UnExpMsg.Add(MsgType.Not_Supported);
            UnExpMsg.Add(MsgType.FR_Swap);
            UnExpMsg.Add(MsgType.Battery_Capability);
            UnExpMsg.Add(MsgType.Manufacturer_Info);
            UnExpMsg.Add(MsgType.Security_Response);
            UnExpMsg.Add(MsgType.Fw_Update_Resp);
            UnExpMsg.Add(MsgType.Chunked_Ext);
            UnExpMsg.Add(MsgType.Get_Battery_Cap);
            UnExpMsg.Add(MsgType.Country_Info);
            UnExpMsg.Add(MsgType.Get_Country_Codes);
            UnExpMsg.Add(MsgType.Get_Revision);
            UnExpMsg.Add(MsgType.Get_Source_Cap_Extended);
            UnExpMsg.Add(MsgType.Get_Battery_Status);
            UnExpMsg.Add(MsgType.Get_Pps_Status);
            UnExpMsg.Add(MsgType.Src_Info);
        }

        /// <summary>
        /// IsTestCaseVal, StInd and SpInd are not used, so the whole capture is always scanned;
        /// both steps catch and log their own exceptions, so a failure in the reset step does not
        /// stop the message step.
        /// </summary>
        public override void Validate(bool IsTestCaseVal = false, int StInd = 0, int SpInd = 0)
        {
            try
            {
                UnexpectedResetHandling();
                UnexpectedMsg();
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
        }

        void UnexpectedResetHandling()
        {
            try
            {
                var getData = m_ObjValHelper.IgnoreList.Find(x => x.CommonCheck == CommonValTypeEn.Common_Check_PD_5_Check_Unexpected_Messages_and_Signals);
                // With no IgnoreList entry for this check, both reset checks run in full; with an
                // entry, its IsHR_CRExp and IsSRExp flags decide which check to skip.
                if (getData == null)
                {
                    UnexpectedSoftResetMsg();
                    bool IsHRExp = false;
                    List<PDMessage> TotalMessageList = m_ObjConfigHelper.StrmServ.ObjCClinestreamer_PortA.TotalmsgList;

                    // A UUT-initiated Soft_Reset AMS that never completed may be followed by a
                    // hard reset; if that reset is found, hard/cable reset signals are not flagged
                    // at all.
                    var amsElement = m_ObjConfigHelper.StrmServ.GetAMSList_PortA.Find(x => x.m_AMSName == AMSName.Soft_Reset_and_Protocol_Reset && x.BIsTesterInit == false && x.AMSCompletionStatus != AMSStatus.COMPLETE);
                    if (amsElement != null)
                    {
                        if (amsElement.m_AMSName == AMSName.Soft_Reset_and_Protocol_Reset)
                        {
                            // Starts at GlobalSpIndex and reads i + 1, so the first message
                            // examined is the one right after the AMS ends, with GlobalSpIndex
                            // used as a position in TotalmsgList. Non-control messages are
                            // skipped, and the scan stops at the first Hard_Reset or tryuSrc state
                            // (reset expected) or at the first other control message (reset not
                            // expected). Example: the AMS ends at 40, message 41 is a data message
                            // and message 42 is Hard_Reset, so IsHRExp becomes true.
                            for (int i = amsElement.GlobalSpIndex; i + 1 < TotalMessageList.Count; i++)
                            {
                                PDMessage msgItem2 = TotalMessageList[i + 1];
                                if (msgItem2 != null)
                                {
                                    if (msgItem2.msgType == MsgType.Hard_Reset || msgItem2.fsmState_Present == MsgTypeSec.tryuSrc)
                                    {
                                        IsHRExp = true;
                                        break;
                                    }
                                    else if (msgItem2.m_MsgCategory == MsgCatagory.Control)
                                    {
                                        if (msgItem2.msgType != MsgType.Hard_Reset)
                                        {
                                            break;
                                        }
                                    }
                                    else
                                        continue;

                                }
                            }
                        }
                    }

                    if (!IsHRExp)
                    {
                        UnexpectedHardReset_CableResetMsg();
                    }
                }
                else
                {
                    // UpdateTestRes is set whenever an ignore entry exists, even if both flags
                    // below skip their checks.
                    UpdateTestRes = true;
                    if (!getData.IsHR_CRExp)
                    {
                        UnexpectedHardReset_CableResetMsg();
                    }

                    if (!getData.IsSRExp)
                    {
                        UnexpectedSoftResetMsg();
                    }
                }

            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
        }

        /// <summary>
        /// Must run before Validate and UpdateCommonTestDesc; calling it again replaces every
        /// result and error element and drops any indices already recorded.
        /// </summary>
        public override void InitTestRes()
        {
            try
            {
                ObjErrResults_EleLst = new Common_Check_PD_Element_List(CommonValTypeEn.Common_Check_PD_5_Check_Unexpected_Messages_and_Signals);
                ValidationResult = new PDTestResult(CommonValTypeEn.Common_Check_PD_5_Check_Unexpected_Messages_and_Signals.DeclaredName(), "");
                Assertion1 = new PDTestResult("Unexpected Soft reset", "");
                Assertion1.TestAssertionDesc = "COMMON.CHECK.PD.5#1";
                Assertion2 = new PDTestResult("Unexpected Hard Reset or a cable reset", "");
                Assertion2.TestAssertionDesc = "COMMON.CHECK.PD.5#2";
                Assertion4 = new PDTestResult("Unexpected messages", "");
                Assertion4.TestAssertionDesc = "COMMON.CHECK.PD.5#4";
                Err1 = new PD_Error_Element("Unexpected Soft Reset message");
                Err1.UpdateDescriptionID(CommonCheck_PD_Error.Unexpected_Soft_Reset);
                Err2 = new PD_Error_Element("Unexpected Hard Reset/Cable reset message");
                Err2.UpdateDescriptionID(CommonCheck_PD_Error.Unexpected_Hard_Reset);
                Err4 = new PD_Error_Element("Unexpected message");
                Err4.UpdateDescriptionID(CommonCheck_PD_Error.Unexpected_Message);
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
        }

        public override void UpdateCommonTestDesc()
        {
            try
            {
                // An assertion passes only when its error element is empty; each assertion is then
                // paired with its error element by MapPDPacketandErrorDescToTestResult.
                if (Err1.MsgInd.Count == 0)
                    Assertion1.UpdateTestResult(TestResult.PASS);
                else
                    Assertion1.UpdateTestResult(TestResult.FAIL);

                if (Err2.MsgInd.Count == 0)
                    Assertion2.UpdateTestResult(TestResult.PASS);
                else
                    Assertion2.UpdateTestResult(TestResult.FAIL);

                if (Err4.MsgInd.Count == 0)
                    Assertion4.UpdateTestResult(TestResult.PASS);
                else
                    Assertion4.UpdateTestResult(TestResult.FAIL);

                MapPDPacketandErrorDescToTestResult(Assertion1, Err1);
                MapPDPacketandErrorDescToTestResult(Assertion2, Err2);
                MapPDPacketandErrorDescToTestResult(Assertion4, Err4);
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
        }

        public override void AddTesttoMain()
        {
            try
            {
                ValidationResult.AddTest(Assertion1);
                ValidationResult.AddTest(Assertion2);
                ValidationResult.AddTest(Assertion4);
                ObjErrResults_EleLst.AddCommChkElement(Err1);
                ObjErrResults_EleLst.AddCommChkElement(Err2);
                ObjErrResults_EleLst.AddCommChkElement(Err4);
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
        }

        public void UnexpectedSoftResetMsg()
        {
            try
            {
                // Only UUT Soft_Reset messages of SOP_TYPE.SOP_ are examined; Soft_Reset on other
                // SOP types is not checked here.
                List<PDMessage> AtomicMsgList = m_ObjConfigHelper.StrmServ.ObjCClinestreamer_PortA.TotalmsgList.FindAll(x => (x.msgType == MsgType.Soft_Reset && !x.IsTesterMsg && x.sopType == SOP_TYPE.SOP_));
                if (AtomicMsgList != null && AtomicMsgList.Count > 0)
                {
                    for (int i = 0; i < AtomicMsgList.Count; i++)
                    {
                        // UpdateTestRes is set as soon as one Soft_Reset exists, whether or not
                        // that message is later ignored.
                        UpdateTestRes = true;
                        var MsgCtsIgnElement = false;
                        // A message is skipped only when an IgnoreList entry for this check has
                        // the same global index; otherwise its index goes to Err1.
                        for (int j = 0; j < m_ObjValHelper.IgnoreList.Count; j++)
                        {
                            var iDataElement = m_ObjValHelper.IgnoreList[j];
                            if (iDataElement.CommonCheck == CommonValTypeEn.Common_Check_PD_5_Check_Unexpected_Messages_and_Signals && iDataElement.Index == AtomicMsgList[i].ActualGlobalIndex)
                            {
                                MsgCtsIgnElement = true;
                                break;
                            }
                        }

                        if (!MsgCtsIgnElement)
                        {
                            Err1.AddMessageInd(AtomicMsgList[i].ActualGlobalIndex);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
        }

        public void UnexpectedHardReset_CableResetMsg()
        {
            try
            {
                // Unlike the soft reset search, this one matches Hard and Cable Reset signals on
                // every SOP type.
                List<PDMessage> AtomicMsgList = m_ObjConfigHelper.StrmServ.ObjCClinestreamer_PortA.TotalmsgList.FindAll(x => (x.msgType == MsgType.Hard_Reset_Signal || x.msgType == MsgType.Cable_Reset_Signal) && !x.IsTesterMsg);
                if (AtomicMsgList != null && AtomicMsgList.Count > 0)
                {
                    for (int i = 0; i < AtomicMsgList.Count; i++)
                    {
                        UpdateTestRes = true;
                        var MsgCtsIgnElement = false;
                        // Uses the same index-based ignore rule as UnexpectedSoftResetMsg; any
                        // signal that is not ignored goes to Err2.
                        for (int j = 0; j < m_ObjValHelper.IgnoreList.Count; j++)
                        {
                            var iDataElement = m_ObjValHelper.IgnoreList[j];
                            if (iDataElement.CommonCheck == CommonValTypeEn.Common_Check_PD_5_Check_Unexpected_Messages_and_Signals && iDataElement.Index == AtomicMsgList[i].ActualGlobalIndex)
                            {
                                MsgCtsIgnElement = true;
                                break;
                            }
                        }

                        if (!MsgCtsIgnElement)
                        {
                            Err2.AddMessageInd(AtomicMsgList[i].ActualGlobalIndex);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
        }

        /// <summary>
        /// Walks the capture in order and keeps testerMsg, which is the latest tester control
        /// message not yet followed by a UUT GoodCRC. A UUT control message that is not ignored,
        /// and is listed in UnExpMsg or is a VDM with a command other than NA and ATTENTION, is
        /// judged by the AMS it falls in.
        /// </summary>
        public void UnexpectedMsg()
        {
            try
            {
                List<PDMessage> TotalMessageList = m_ObjConfigHelper.StrmServ.ObjCClinestreamer_PortA.TotalmsgList;
                List<AtomicMessageSequence> ListAMS = m_ObjConfigHelper.StrmServ.GetAMSList_PortA;
                PDMessage testerMsg = null;
                for (int i = 0; i < TotalMessageList.Count; i++)
                {
                    PDMessage Msg = TotalMessageList[i];
                    if (Msg.msgType == MsgType.cable_Reset || Msg.msgType == MsgType.Hard_Reset)
                    {
                        // A Hard_Reset or cable_Reset ends any pending tester exchange.
                        testerMsg = null;
                    }
                    else if (Msg.m_MsgCategory == MsgCatagory.Control)
                    {
                        if (Msg.IsTesterMsg)
                        {
                            testerMsg = Msg;
                        }
                        else
                        {
                            // There are two ignore routes. An entry under
                            // Common_Check_Ignore_Unexpected_Message that matches the message type
                            // suppresses every message of that type, and an entry under this check
                            // that matches the global index suppresses only that message.
                            var GReLEle = m_ObjValHelper.IgnoreList.GetMatchingElement(-1, false, CommonValTypeEn.Common_Check_Ignore_Unexpected_Message, false, PDOEnum.NA, false, AMSName.NA, MsgType.NA, Msg.msgType);
                            var GloblIgnEle = m_ObjValHelper.IgnoreList.GetMatchingElement(Msg.ActualGlobalIndex, false, CommonValTypeEn.Common_Check_PD_5_Check_Unexpected_Messages_and_Signals, false, PDOEnum.NA, false, AMSName.NA, MsgType.NA, MsgType.NA);
                            if (GReLEle == null && GloblIgnEle == null)
                            {
                                if ((UnExpMsg.Contains(Msg.msgType))
                                     || (Msg.msgType == MsgType.VDM && Msg.vdmCmdType != VDM_CMD_Type.VDM_CMD_NA && Msg.vdmCmdType != VDM_CMD_Type.ATTENTION))
                                {
                                    var amsElement = LibExtension.GetAMSForMsg(ListAMS, Msg.ActualGlobalIndex);
                                    // A listed message that lies outside every AMS is always an
                                    // error.
                                    if (amsElement == null)
                                    {
                                        Err4.AddMessageInd(Msg.ActualGlobalIndex);
                                        Err4.AddErrorDescription(String.Format("Unexpected {0} message", Msg.msgType.DeclaredName()));
                                    }
                                    else
                                    {
                                        if (amsElement.m_AMSName == AMSName.NA)
                                        {
                                            // Inside an unnamed AMS, a pending tester message
                                            // means anything other than GoodCRC is flagged; with
                                            // nothing pending, a message is flagged unless the UUT
                                            // sent it as Sink. Example: the UUT acting as Source
                                            // sends Accept with no tester message pending, so
                                            // ResetFlag becomes true.
                                            var ResetFlag = false;
                                            if(testerMsg != null)
                                            {
                                                if(Msg.msgType != MsgType.GoodCRC)
                                                    ResetFlag = true;
                                            }
                                            else
                                            {
                                                if (Msg.msgPwrRole != Port_Power_Role.Snk)
                                                {
                                                    ResetFlag = true;
                                                }
                                            }
                                            var GetPDFRDetachMsgId = TotalMessageList.Find(x => (x.ActualGlobalIndex >= amsElement.GlobalStIndex 
                                                    && x.ActualGlobalIndex <= amsElement.GlobalSpIndex && (x.msgType == MsgType.VDM || x.msgType == MsgType.FR_Swap)));
                                            // Only in the
                                            // Common_Check_PD_5_Check_Unexpected_Messages test
                                            // case, an AMS range that holds any VDM or FR_Swap
                                            // message excuses the flagged message.
                                            bool IsSwapInTestCase = (int)TestCase == (int)TestCase_List_PD.Common_Check_PD_5_Check_Unexpected_Messages && GetPDFRDetachMsgId != null;

                                            if (ResetFlag && !IsSwapInTestCase)
                                            {
                                                Err4.AddMessageInd(Msg.ActualGlobalIndex);
                                                Err4.AddErrorDescription(String.Format("Unexpected {0} message", Msg.msgType.DeclaredName()));
                                            }
                                        }
                                        else if (amsElement.m_AMSName == AMSName.EPR_Power_Negotiation)
                                        {
                                            // In EPR negotiation the message is flagged only when
                                            // a Hard_Reset started earlier than it and after the
                                            // start of the latest completed startup, SOP soft
                                            // reset, hard reset or power negotiation AMS; this is
                                            // reported as the UUT not being in PE_SRC_Ready.
                                            var ExpSeq = ListAMS.FindLast(x => (x.m_AMSName == AMSName.SRC_Startup || (x.m_AMSName == AMSName.Soft_Reset_and_Protocol_Reset && x.SopType == SOP_TYPE.SOP_)
                                                || x.m_AMSName == AMSName.Hard_Reset || x.m_AMSName == AMSName.Power_Negotiation) && x.AMSCompletionStatus == AMSStatus.COMPLETE);
                                            var detachMsg = TotalMessageList.FindLast(x => x.msgType == MsgType.Hard_Reset && x.dStartTime < Msg.dStartTime && 
                                                x.ActualGlobalIndex > ExpSeq.GlobalStIndex);

                                            if (detachMsg != null)
                                            {
                                                Err4.AddMessageInd(Msg.ActualGlobalIndex);
                                                Err4.AddErrorDescription("UUT is not in PE_SRC_Ready state");
                                                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.DebLogWindow, String.Format("Detach index: {0}", detachMsg.ActualGlobalIndex),
                                                  DebLogIdentifier.DebugLogger);
                                            }
                                        }
                                        else if (amsElement.m_AMSName == AMSName.Source_Capabilities_and_Response
                                            && Msg.msgType != MsgType.GoodCRC && Msg.msgType != MsgType.FR_Swap)
                                        {
                                            // Inside a Source_Capabilities_and_Response AMS, any
                                            // listed message other than GoodCRC and FR_Swap is
                                            // flagged; listed messages in AMS types not named here
                                            // are never flagged.
                                            Err4.AddMessageInd(Msg.ActualGlobalIndex);
                                            Err4.AddErrorDescription(String.Format("Unexpected {0} message", Msg.msgType.DeclaredName()));
                                        }
                                    }
                                }
                            }

                            // A UUT GoodCRC acknowledges the pending tester message, even if that
                            // GoodCRC was ignored or flagged above.
                            if (Msg.msgType == MsgType.GoodCRC)
                            {
                                testerMsg = null;
                            }
                        }

                    }
                    else
                    {
                        // Any message that is neither a control message nor a reset also clears
                        // the pending tester message.
                        testerMsg = null;
                    }
                }
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
        }
    }
}
