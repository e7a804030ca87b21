/*
 * Checks that each control message on the CC line from a non-tester side is answered by a tester
 * GoodCRC within an inter-frame gap window. Validate walks the captured message list once. It
 * records GoodCRCs outside the window in GCTimeTester and unanswered messages in
 * TesterRespMissing. UpdateCommonTestDesc turns those two records into Assertion_1's result, and
 * AddTesttoMain publishes the assertion and both error elements. InitTestRes must run first
 * because the other methods use the objects it creates, and UpdateCommonTestDesc reads what
 * Validate recorded.
 */
using System;
using System.Linq;
using System.Timers;
using System.Xml.Serialization;

using TestCaseHelper;
using AppFrameWork;
using USB_PDModule.USBPD_Rev2;
using SelvaDex;
using NorveVo;

namespace USB_PDModule.USBPD_Rev2.Common_procedure
{
    class Common_Proc_PD_1_Tester_Sends_GoodCRC : CommonProcedure
    {
        /// <summary>
        /// The single sub-result, plus two error elements that collect the global indices of
        /// offending messages.
        /// </summary>
        PDTestResult Assertion_1 = null; 
        PD_Error_Element GCTimeTester = null;
        PD_Error_Element TesterRespMissing = null;

        /// <summary>
        /// constructor
        /// </summary>
        /// <param name="objConfigHelper"></param>
        /// <param name="objValHelper"></param>
        public Common_Proc_PD_1_Tester_Sends_GoodCRC(USBPDConfigHelper objConfigHelper, PDValidationHelper objValHelper)
            : base(objConfigHelper, objValHelper)
        {
        }

        /// <summary>
        /// Error Results to be displayed.
        /// </summary>
        public override Common_Check_PD_Element_List ObjErrResults_EleLst { get; set; }

        /// <summary>
        /// Test Result list
        /// </summary>
        public override PDTestResult ValidationResult { get; set; }

        /// <summary>
        /// Initialize the Validation Result objection
        /// </summary>
        public override void InitTestRes()
        {
            try
            {
                ObjErrResults_EleLst = new Common_Check_PD_Element_List(CommonValTypeEn.CommProc_1_Tester_Check_for_Good_CRCs);
                ValidationResult = new PDTestResult(CommonValTypeEn.CommProc_1_Tester_Check_for_Good_CRCs.DeclaredName());
                Assertion_1 = new PDTestResult("Tester goodCRC within interframe gap");
                GCTimeTester = new PD_Error_Element("GoodCRC Delay");
                GCTimeTester.UpdateDescriptionID(CommonProcedure_PD_Error.GoodCRC_not_within_Interframe_Gap);
                TesterRespMissing = new PD_Error_Element("GoodCRC");
                TesterRespMissing.UpdateDescriptionID(CommonProcedure_PD_Error.No_GoodCRC_Received);
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
        }

        /// <summary>
        /// Update the validation result and message .
        /// </summary>
        public override void UpdateCommonTestDesc()
        {
            try
            {
                // Pass only when neither error element recorded an index; any recorded index gives
                // NA, not Fail.
                if (GCTimeTester.MsgInd.Count == 0 && TesterRespMissing.MsgInd.Count == 0)
                    Assertion_1.UpdateTestResult(TestResult.Pass);
                else
                {
                    Assertion_1.UpdateTestResult(TestResult.NA);
                }

                // Maps each error element's recorded packets and description onto Assertion_1.
                MapPDPacketandErrorDescToTestResult(Assertion_1, GCTimeTester);
                MapPDPacketandErrorDescToTestResult(Assertion_1, TesterRespMissing);
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
        }

        /// <summary>
        /// Add the test sup steps to main result 
        /// </summary>
        public override void AddTesttoMain()
        {
            try
            {
                ValidationResult.AddTest(Assertion_1);
                ObjErrResults_EleLst.AddCommChkElement(GCTimeTester);
                ObjErrResults_EleLst.AddCommChkElement(TesterRespMissing);
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
        }

        /// <summary>
        /// This check is performed throughout the test case on the Tester messages to verify 
        /// if a good CRC message has been receied within the interframe gap
        /// </summary>
        public override void Validate(bool isTestCaseVal = false, int stInd = 0, int spInd = 0)
        {
            try
            {
                Boolean status = false;
                // Searches for a GoodCRC with the given VDM and PD3 attention parameters. The
                // found flag is stored in UpdateTestRes and does not affect the loop below.
                m_ObjValHelper.IsSpecificMsgFound(ref status, MsgType.GoodCRC, true,
                                    VDM_CMD.VDM_Cmd_Discover_SVIDs, VDM_CMD_Type.VDM_CMD_Type_Request,
                                    MsgTypeSec.PD_Packet_PD3_Attention_Cmd);
                UpdateTestRes = status;
                int iCount = 0;
                while (iCount < m_ObjConfigHelper.StrmServ.GetCCLineMsg.Count)
                {
                    PDMessage msgCurrent = m_ObjConfigHelper.StrmServ.GetCCLineMsg[iCount];

                    // Resets, non-control messages and SOP_Debug traffic are skipped as current
                    // messages.
                    if (msgCurrent.msgType == MsgType.Hard_Reset || msgCurrent.msgType == MsgType.Cable_Reset ||
                        msgCurrent.m_MsgCategory != MsgCatagory.Control_Message || msgCurrent.sopType == SOP_TYPE.SOP_Debug)
                    {
                        iCount = iCount + 1;
                        continue;
                    }

                    //// if this is not a tester message continue
                    if (!msgCurrent.IsTesterMsg && (msgCurrent.msgType != MsgType.GoodCRC 
                        && msgCurrent.msgType != MsgType.Vendor_Defined))
                    {
                        // Only a non-tester message that is neither GoodCRC nor Vendor_Defined
                        // needs a reply, and its stop time opens the gap. The last message in the
                        // list has no successor and is never checked.
                        double dStopTime1 = msgCurrent.dStopTime;
                        if (iCount + 1 < m_ObjConfigHelper.StrmServ.GetCCLineMsg.Count)
                        {
                            // If the next entry equals this one, this message is passed over and
                            // the duplicate is checked as the current message on the next pass.
                            if (m_ObjConfigHelper.StrmServ.GetCCLineMsg[iCount + 1].Equals(msgCurrent))
                            {
                                iCount = iCount + 1;
                                continue;
                            }

                            PDMessage msgGoodCRC = m_ObjConfigHelper.StrmServ.GetCCLineMsg[iCount + 1];
                            int TempInt = iCount + 1;
                            // Moves past resets and non-control messages to the candidate reply;
                            // TempInt is local, so the outer loop still advances one message at a
                            // time.
                            SkipAttDetMessage(ref msgGoodCRC, ref TempInt);
                            if (msgGoodCRC.IsTesterMsg == true && msgGoodCRC.msgType == MsgType.GoodCRC)
                            {
                                double goodCRCTime = msgGoodCRC.dStartTime;
                                // Gap from the end of the message to the start of the reply, in
                                // seconds, then scaled to microseconds. Example: a stop of
                                // 2.000010 s and a start of 2.000040 s give 30 us.
                                double dInterFramgap = goodCRCTime - dStopTime1;
                                //Converting time in seconds to time in microseconds
                                dInterFramgap = dInterFramgap * 1000000;
                                // The inter message gap measured should be greater than tInterFrameGapMax
                                // and should be lesser than 900uS
                                if (dInterFramgap >= (PDSpecLimits.tInterFrameGapMax_us - 1.2) && dInterFramgap < 900)
                                {
                                    // successful pass
                                }
                                else
                                {
                                    // A reply outside the window on SOP_Prime_Debug is not
                                    // recorded.
                                    if (msgGoodCRC.sopType == SOP_TYPE.SOP_Prime_Debug)
                                    {
                                        iCount = iCount + 1;
                                        continue;
                                    }
                                    FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.FullMode,
                                        "#Interframe gap debug, Start time " + dStopTime1.ToString("#0.######") +
                                        "S, stop time " + goodCRCTime.ToString("#0.######") + "S , time difference " + dInterFramgap.ToString("#0.###") + "us",
                                        DebLogIdentifier.iTCaseTabIndex);
                                    // Records the GoodCRC's own index, not the index of the
                                    // message it answers.
                                    GCTimeTester.AddMessageInd(msgGoodCRC.ActualGlobalIndex);
                                }
                            }
                            else
                            {
                                // dumMsg matches an ignore entry for this check that marks GoodCRC
                                // as not expected from its Index onward. matchIgn matches such an
                                // entry by VDM command, but only for a message whose global index
                                // is -1.
                                ComValIgnMod dumMsg = m_ObjValHelper.IgnoreList.Find(x => x.CommonCheck == CommonValTypeEn.CommProc_1_Tester_Check_for_Good_CRCs && x.IsGoodCRCNotExp == true
                                && msgCurrent.ActualGlobalIndex >= x.Index);
                                ComValIgnMod matchIgn = m_ObjValHelper.IgnoreList.Find(x => x.CommonCheck == CommonValTypeEn.CommProc_1_Tester_Check_for_Good_CRCs && x.IsGoodCRCNotExp == true
                                && msgCurrent.ActualGlobalIndex == -1 && x.VdmCmd == msgCurrent.vdmCmd);////ignore list
                                // No missing GoodCRC is recorded when the next message has the
                                // same type and message ID as this one, when it is a Soft_Reset or
                                // Vendor_Defined message, or when either ignore entry matched.
                                if (((msgCurrent.msgType == msgGoodCRC.msgType && msgCurrent.msgID == msgGoodCRC.msgID) ||
                                   (msgGoodCRC.msgType == MsgType.Soft_Reset || msgGoodCRC.msgType == MsgType.Vendor_Defined ||
                                   dumMsg != null))
                                   || matchIgn != null)
                                {
                                }
                                else
                                {
                                    // missing goodCRC
                                    TesterRespMissing.AddMessageInd(msgCurrent.ActualGlobalIndex);
                                }
                            }
                        }
                    }

                    iCount = iCount + 1;
                    continue;
                }
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
        }

        /// <summary>
        /// Moves to the next message while the message is a reset signal or not a control message.
        /// </summary>
        /// <param name="msgGoodCRC"></param>
        /// <param name="TempInd"></param>
        private void SkipAttDetMessage(ref PDMessage msgGoodCRC, ref int TempInd)
        {
            try
            {
                // If the end of the list is reached, msgGoodCRC keeps the last message looked at.
                // That message may still be a reset or non-control message, and then it fails the
                // caller's tester GoodCRC test.
                while (msgGoodCRC.msgType == MsgType.Hard_Reset || msgGoodCRC.msgType == MsgType.Cable_Reset ||
                    msgGoodCRC.m_MsgCategory != MsgCatagory.Control_Message)
                {
                    TempInd = TempInd + 1;
                    if (TempInd < m_ObjConfigHelper.StrmServ.GetCCLineMsg.Count)
                    {
                        msgGoodCRC = m_ObjConfigHelper.StrmServ.GetCCLineMsg[TempInd];
                    }
                    else
                    {
                        break;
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
