/*
 * Judges decoded USB PD captures for DisplayPort alternate-mode test cases. Each public test
 * method takes a message list and a PDTestResult, finds the expected tester and UUT VDMs through
 * objHelper's Get_VDM_Message, DP_ALT_Get_VDM_Message and DP_ALT_Get_PDMessage searches, and
 * writes Pass, Fail, Info or Error plus a description. Searches are chained by time: a later
 * message is usually looked for in a window that opens at an earlier message's start or stop time,
 * and gaps are compared against limits in seconds such as 0.015, 0.025, 0.1 and 1. Several tests
 * first call another test on the same testObj (the DFP bring-up, TC_10_3_14) and continue only if
 * that call left it at Pass, so the shared result object carries state between stages. Field-level
 * checks go into child PDTestResult objects attached with AddTest, and the instance field
 * UFP_D_Pin_Assignment carries a value from TG_DiscoverModeAckMsg_PinAssignment_Validation into
 * TC_10_2_5_UFP.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AppFrameWork;
using SelvaDex;
using NorveVo;
using TestCaseHelper;
namespace USB_PDModule
{
    /// <summary>
    /// Holds one Rev3Helper for message searches and one config helper for building
    /// PDValidationHelper instances. Most methods wrap their body in a try/catch that sets testObj
    /// to Error and logs the exception text, so a thrown exception surfaces as a result rather than
    /// reaching the caller. TC_10_2_5_UFP has no such wrapper, and ValidateDisplayPortStatusVDO
    /// only logs at MsgOnly level.
    /// </summary>
    class DisplayportTestEngine
    {
        #region Local Members
        /// <summary>
        /// Search helper used for every message lookup in this class. It is created once per engine
        /// in the constructor and shared by all test methods.
        /// </summary>
        Rev3Helper objHelper;
        /// <summary>
        /// Direction flag passed as bTester. It starts false and this class only reads it. So
        /// bTester: m_IsTesterMsg selects UUT-sent messages, and bTester: !m_IsTesterMsg selects
        /// tester-sent ones.
        /// </summary>
        bool m_IsTesterMsg = false;
        /// <summary>
        /// Last UFP_D pin assignment read by TG_DiscoverModeAckMsg_PinAssignment_Validation. It
        /// persists across calls on the same instance. If that method finds no Discover Modes ACK
        /// or cannot read the field, TC_10_2_5_UFP reads whatever an earlier call stored, which is
        /// 0 on a new engine.
        /// </summary>
        int UFP_D_Pin_Assignment = 0;
        /// <summary>
        /// Config helper handed to each PDValidationHelper this class creates. It is set once in
        /// the constructor and reused by every validation call.
        /// </summary>
        USBPD_Rev2.USBPDConfigHelper objConfigHelp = null;
        #endregion Local Members
        /// <summary>
        /// Both helpers must be set before any test method runs, because the methods dereference
        /// objHelper and pass objConfigHelp on without null checks.
        /// </summary>
        public DisplayportTestEngine()
        {
            objHelper = new Rev3Helper();
            objConfigHelp = USBPD_Rev2.USBPDConfigHelper.GetPDConfigHelper;
        }
        #region Sec 10.1 - DP Alt. Mode Entry and Exit
        /// <summary>
        /// Copies the outcome of an earlier contact check into testObj unchanged: the result comes
        /// from PDCtestRes and the description from GetError(). Nothing is searched in a message
        /// list here.
        /// </summary>
        public void TC_10_1_1_Disconnected_UFP(PDTestResult testObj, TestCaseHelper.ReturnStatus PdContactResult)
        {
            try
            {
                testObj.UpdateTestResult(PdContactResult.PDCtestRes);
                testObj.UpdateTestDesc(PdContactResult.GetError());
            }
            catch (Exception e)
            {
                testObj.UpdateTestResult(TestResult.Error);
                // The log entry names the method and includes the full exception text. The result
                // is recorded as Error instead of rethrowing, which is the pattern the other test
                // methods follow.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "DisplayportTestEngine -> TC_10_1_1_UFP() " + e,DebLogIdentifier.C);
            }
        }
        /// <summary>
        /// Same copy as the UFP variant, but only when testObj already holds Fail, NA or Error. A
        /// Pass or Info already on testObj is left untouched. Example: a testObj at Pass with a
        /// contact result of Fail stays at Pass, while a testObj at NA takes the contact result and
        /// its error text.
        /// </summary>
        public void TC_10_1_1_Disconnected_DFP(PDTestResult testObj, TestCaseHelper.ReturnStatus PdContactResult)
        {
            try
            {
                if (testObj.TestResult == TestResult.Fail ||
                    testObj.TestResult == TestResult.NA ||
                    testObj.TestResult == TestResult.Error)
                {
                    testObj.UpdateTestResult(PdContactResult.PDCtestRes);
                    testObj.UpdateTestDesc(PdContactResult.GetError());
                }
            }
            catch (Exception e)
            {
                testObj.UpdateTestResult(TestResult.Error);
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "DisplayportTestEngine -> TC_10_1_1_DFP() " + e, DebLogIdentifier.C);
            }
        }
        /// <summary>
        /// UFP-side bring-up check. Three CheckMessegeSequence_UFP calls verify, in this order,
        /// that the tester's Discover Identity, Discover SVIDs and Discover Modes requests each
        /// drew a UUT ACK within 15 ms and a GoodCRC within 195 µs. By the code, SCapRes holds the
        /// Discover Identity result, DiscoverIdRes the Discover SVIDs result, and DiscoverSVIDRes
        /// the Discover Modes result.
        /// </summary>
        public void TC_10_1_2_Bring_Up_Procedure_UFP(PDTestResult testObj, List<PDMessage> MsgList)
        {
            try
            {
                bool SCapRes = false;
                bool DiscoverIdRes = false;
                bool DiscoverSVIDRes = false;
                
                // All three sequence checks run even when an earlier one fails, because their
                // results are only combined further down. Each failing check has already written
                // Fail or Error and a description to testObj, so a later check can overwrite that
                // description.
                SCapRes = CheckMessegeSequence_UFP(testObj, MsgList, VDM_CMD.VDM_Discover_Identity, VDM_CMD_Type.VDM_REQ, VDM_CMD.VDM_Discover_Identity, VDM_CMD_Type.VDM_ACK, checkCRC: true);
                DiscoverIdRes = CheckMessegeSequence_UFP(testObj, MsgList, VDM_CMD.VDM_Discover_SVID, VDM_CMD_Type.VDM_REQ, VDM_CMD.VDM_Discover_SVID, VDM_CMD_Type.VDM_ACK, checkCRC: true);
                DiscoverSVIDRes = CheckMessegeSequence_UFP(testObj, MsgList, VDM_CMD.VDM_Discover_MODE, VDM_CMD_Type.VDM_REQ, VDM_CMD.VDM_Discover_MODE, VDM_CMD_Type.VDM_ACK, checkCRC: true);
                // Independently of the sequence results, the first UUT Discover Modes ACK in the
                // list must exist. Its VDM header field must equal 0xFF01, which the failure text
                // calls the DP SID. bTester is false here, so only a UUT-sent ACK matches.
                ValidateMsgSeq Disc_ModeAck = new ValidateMsgSeq(VDM_CMD.VDM_Discover_MODE, VDM_CMD_Type.VDM_ACK, bTester: false, lCBLS: (int)SOP_TYPE.SOP, otherMsgType: MsgType.VDM);
                PDMessage DiscAck_Msg = objHelper.Get_VDM_Message(MsgList, Disc_ModeAck, SOP_TYPE.SOP);
                if (DiscAck_Msg == null)
                {
                    testObj.UpdateTestResult(TestResult.Fail);
                    testObj.UpdateTestDesc("UUT did not send a Displayport Discover Mode ACK Messege");
                    return;
                }
                PDOElement tstObj = new PDOElement();
                // PdoList[0] is read as the VDM header object. When the header field cannot be
                // read, the SVID comparison is skipped rather than counted as a failure.
                if (UsbPDHelper.TryGetHeaderMsgElement(DiscAck_Msg.PdoList[0], PDOEnum.TO_DISP_PORT_Header, out tstObj))
                {
                    uint sfn;
                    sfn = tstObj.ParamValue;
                    if (sfn != 0xFF01)
                    {
                        testObj.UpdateTestResult(TestResult.Fail);
                        testObj.UpdateTestDesc("Discover Mode ACK messege does not use DP SID in the VDM Header");
                        return;
                    }
                }
                // Enter Mode checking (TC_10_2_1) runs only when all three sequences passed.
                // Otherwise testObj keeps whatever the last failing check wrote, and no Pass is
                // recorded by this method.
                if (SCapRes && DiscoverIdRes && DiscoverSVIDRes)
                {
                    TC_10_2_1_Enter_Modes_ACK_Response(testObj, MsgList);
                }
            }
            catch (Exception e)
            {
                testObj.UpdateTestResult(TestResult.Error);
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "DisplayportTestEngine -> TC_10_1_2_UFP() " + e, DebLogIdentifier.C);
            }
        }
        /// <summary>
        /// DFP-side bring-up walks the handshake in strict time order: UUT Discover Identity,
        /// tester ACK, UUT Discover SVIDs, tester ACK, UUT Discover Modes, tester ACK, then UUT
        /// Enter Mode. Each search window opens at the previous message's stop time, so a message
        /// out of order is not matched. A missing UUT request yields Info, a missing tester reply
        /// yields Error, and only a missing Enter Mode yields Fail. Reaching the end writes Pass,
        /// which TC_10_3_11, TC_10_3_12, TC_10_3_14, TC_10_3_15 and TC_10_3_8 test before
        /// continuing.
        /// </summary>
        public void TC_10_1_2_Bring_Up_Procedure_DFP(PDTestResult testObj, List<PDMessage> MsgList, bool validateDiscoverModeRespPayload = false, DisplayPortTests.VDMFieldsDataModel vdmFieldsData = null)
        {
            try
            {          
                // The first UUT Discover Identity request in the list anchors the chain; every
                // later search in this method is bounded below by a stop time that descends from
                // it.
                ValidateMsgSeq VDM_DiscID = new ValidateMsgSeq(VDM_CMD.VDM_Discover_Identity, VDM_CMD_Type.VDM_REQ, bTester: false, lCBLS: (int)SOP_TYPE.SOP, otherMsgType: MsgType.VDM);
                PDMessage VdmDiscId_Msg = objHelper.Get_VDM_Message(MsgList, VDM_DiscID, SOP_TYPE.SOP);
                if (VdmDiscId_Msg == null)
                {
                    testObj.UpdateTestResult(TestResult.Info);
                    testObj.UpdateTestDesc("UUT did not send a Discover Identity Messege");
                    return;
                }
                // Each packet is passed to MapPacketDetails as soon as it is found and before the
                // next search. Packets found before an early return have therefore already been
                // handed to testObj.
                testObj.MapPacketDetails(VdmDiscId_Msg, testObj);

                ValidateMsgSeq DiscID_Ack = new ValidateMsgSeq(VDM_CMD.VDM_Discover_Identity, VDM_CMD_Type.VDM_ACK, bTester: true,
                    lCBLS: (int)SOP_TYPE.SOP, otherMsgType: MsgType.VDM);
                // The window runs from the request's stop time to double.MaxValue, so it has no
                // upper bound. Any tester Discover Identity ACK after the UUT request qualifies,
                // however late it is.
                PDMessage VDM_DiscId_Ack = objHelper.DP_ALT_Get_VDM_Message(MsgList, DiscID_Ack, SOP_TYPE.SOP,null, VdmDiscId_Msg.dStopTime,double.MaxValue);
                if (VDM_DiscId_Ack == null)
                {
                    testObj.UpdateTestResult(TestResult.Error);
                    testObj.UpdateTestDesc("Tester did not respond to Discover Identity ACK Messege");
                    return;
                }
                testObj.MapPacketDetails(VDM_DiscId_Ack, testObj);

                ValidateMsgSeq SVIDReq = new ValidateMsgSeq(VDM_CMD.VDM_Discover_SVID, VDM_CMD_Type.VDM_REQ, bTester: false, lCBLS: (int)SOP_TYPE.SOP, otherMsgType: MsgType.VDM);
                // Searched from the tester ACK's stop. A UUT SVID request sent before that ACK had
                // finished is not matched, and the result is Info.
                PDMessage VdmSvid_Req_Msg = objHelper.DP_ALT_Get_VDM_Message(MsgList, SVIDReq, SOP_TYPE.SOP, null, VDM_DiscId_Ack.dStopTime, double.MaxValue);
                if (VdmSvid_Req_Msg == null)
                {
                    testObj.UpdateTestResult(TestResult.Info);
                    testObj.UpdateTestDesc("UUT did not send a Discover SVIDs Messege");
                    return;
                }
                testObj.MapPacketDetails(VdmSvid_Req_Msg, testObj);

                ValidateMsgSeq DiscSVID_Res = new ValidateMsgSeq(VDM_CMD.VDM_Discover_SVID, VDM_CMD_Type.VDM_ACK, bTester: true,
                   lCBLS: (int)SOP_TYPE.SOP, otherMsgType: MsgType.VDM);
                PDMessage DisSvidAck_Msg = objHelper.DP_ALT_Get_VDM_Message(MsgList, DiscSVID_Res, SOP_TYPE.SOP, null, VdmSvid_Req_Msg.dStopTime, double.MaxValue);
                if (DisSvidAck_Msg == null)
                {
                    testObj.UpdateTestResult(TestResult.Error);
                    testObj.UpdateTestDesc("Tester did not respond to Discover SVIDs ACK Messege");
                    return;
                }
                testObj.MapPacketDetails(DisSvidAck_Msg, testObj);

                ValidateMsgSeq SVID_Mode = new ValidateMsgSeq(VDM_CMD.VDM_Discover_MODE, VDM_CMD_Type.VDM_REQ, bTester: false, lCBLS: (int)SOP_TYPE.SOP, otherMsgType: MsgType.VDM);
                // The Discover Modes request is searched from the tester's SVID ACK stop. Nothing
                // here checks the SVID it carries, unlike the loop in TC_10_3_1.
                PDMessage Mode_Req_Msg = objHelper.DP_ALT_Get_VDM_Message(MsgList, SVID_Mode, SOP_TYPE.SOP, null, DisSvidAck_Msg.dStopTime, double.MaxValue);
                if (Mode_Req_Msg == null)
                {
                    testObj.UpdateTestResult(TestResult.Info);
                    testObj.UpdateTestDesc("UUT did not send a Displayport Discover Mode Messege");
                    return;
                }
                testObj.MapPacketDetails(Mode_Req_Msg, testObj);

                ValidateMsgSeq Disc_ModeAck = new ValidateMsgSeq(VDM_CMD.VDM_Discover_MODE, VDM_CMD_Type.VDM_ACK, bTester: true,
                  lCBLS: (int)SOP_TYPE.SOP, otherMsgType: MsgType.VDM);
                PDMessage DiscAck_Msg = objHelper.DP_ALT_Get_VDM_Message(MsgList, Disc_ModeAck, SOP_TYPE.SOP, null, Mode_Req_Msg.dStopTime, double.MaxValue);
                if (DiscAck_Msg == null)
                {
                    testObj.UpdateTestResult(TestResult.Error);
                    testObj.UpdateTestDesc("Tester did not respond to Displayport Discover Mode ACK Messege");
                    return;
                }
                // Optional payload check of the tester's Discover Modes ACK. It needs both the
                // flag and vdmFieldsData. With the flag set but no data, only a debug log entry is
                // written, and the bring-up continues as if the check were off.
                if (validateDiscoverModeRespPayload)
                {
                    if (vdmFieldsData != null)
                    {
                        vdmFieldsData.isDiscMode = true;
                        // The child result is attached whether or not it passes, unlike TC_10_3_1,
                        // which attaches it only on a non-Pass. Its title carries the UUT
                        // request's ActualGlobalIndex, not the ACK's index.
                        PDTestResult discModeAckMsgTestRes = new PDTestResult(String.Format("Param Check - Discover Modes ACK at protcol index {0}", Mode_Req_Msg.ActualGlobalIndex), "");
                        var pdHelp = new USBPD_Rev2.PDValidationHelper(objConfigHelp);
                        // The two true arguments are passed as given. The expected values come
                        // from vdmFieldsData, which callers such as TC_10_3_14 fill with
                        // single-value lists.
                        pdHelp.Validate_Tester_SOP_Discover_Mode_Configuration(discModeAckMsgTestRes, DiscAck_Msg, vdmFieldsData, true, true);
                        testObj.AddTest(discModeAckMsgTestRes);
                    }
                    else
                    {
                        FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error,
                            String.Format("validateDiscoverModeRespPayload is {0} but vdmFieldsData is null",
                                validateDiscoverModeRespPayload), DebLogIdentifier.C);
                    }
                }
                testObj.MapPacketDetails(DiscAck_Msg, testObj);
                ValidateMsgSeq EnterMode;
                PDMessage Enter_ModeMsg;
                EnterMode = new ValidateMsgSeq(VDM_CMD.VDM_Enter_MODE, VDM_CMD_Type.VDM_REQ, bTester: false, lCBLS: (int)SOP_TYPE.SOP, otherMsgType: MsgType.VDM);
                // The Enter Mode search opens at the Discover Modes request's stop time, not at
                // the tester ACK's. Any UUT Enter Mode after the request qualifies, including one
                // that began before the ACK ended.
                Enter_ModeMsg = objHelper.DP_ALT_Get_VDM_Message(MsgList, EnterMode, SOP_TYPE.SOP, null, Mode_Req_Msg.dStopTime, double.MaxValue);
                if (Enter_ModeMsg == null)
                {
                    testObj.UpdateTestResult(TestResult.Fail);
                    testObj.UpdateTestDesc("UUT did not send a Displayport Enter Mode Messege");
                    return;
                }
                testObj.MapPacketDetails(Enter_ModeMsg, testObj);
                testObj.UpdateTestResult(TestResult.Pass);
            }
            catch (Exception e)
            {
                testObj.UpdateTestResult(TestResult.Error);
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "DisplayportTestEngine -> TC_10_1_2_DFP() " + e, DebLogIdentifier.C);
            }
        }
        /// <summary>
        /// Checks the UUT's answer to the tester's Enter Mode. An ACK is looked for first and, if
        /// none exists, a NAK; both searches open at the tester request's start time. Only the ACK
        /// path is timed against 25 ms. Either answer must then carry 0xFF01 in its VDM header
        /// field and exactly one data object in the message header.
        /// </summary>
        public void TC_10_2_1_Enter_Modes_ACK_Response(PDTestResult testObj, List<PDMessage> MsgList)
        {
            try
            {
                ValidateMsgSeq EnterMode = new ValidateMsgSeq(VDM_CMD.VDM_Enter_MODE, VDM_CMD_Type.VDM_REQ, bTester:true, lCBLS: (int)SOP_TYPE.SOP, otherMsgType: MsgType.VDM);
                // The first tester Enter Mode request in the whole list is used. When none exists,
                // the problem lies with the tester, so the result is Error rather than Fail.
                PDMessage DFP_EnterModeMsg = objHelper.Get_VDM_Message(MsgList, EnterMode, SOP_TYPE.SOP);
                if (DFP_EnterModeMsg == null)
                {
                    testObj.UpdateTestResult(TestResult.Error);
                    testObj.UpdateTestDesc("Tester did not send a Enter Mode messege");
                    return;
                }
                testObj.MapPacketDetails(DFP_EnterModeMsg, testObj);
                ValidateMsgSeq EnterModeAck = new ValidateMsgSeq(VDM_CMD.VDM_Enter_MODE, VDM_CMD_Type.VDM_ACK, bTester: false, lCBLS: (int)SOP_TYPE.SOP, otherMsgType: MsgType.VDM);
                // The window opens at the request's start, not its stop. A reply whose start lies
                // before the request's stop is still in range, and the timing difference below
                // then comes out negative and passes.
                PDMessage EnterModeAckMsg = objHelper.DP_ALT_Get_VDM_Message(MsgList, EnterModeAck, SOP_TYPE.SOP, null, DFP_EnterModeMsg.dStartTime, double.MaxValue);
                if (EnterModeAckMsg == null)
                {
                    // NAK fallback: a NAK satisfies the response requirement, and no timing limit
                    // is applied to it. Only when neither an ACK nor a NAK exists does the test
                    // fail.
                    EnterModeAck = new ValidateMsgSeq(VDM_CMD.VDM_Enter_MODE, VDM_CMD_Type.VDM_NAK, bTester: false, lCBLS: (int)SOP_TYPE.SOP, otherMsgType: MsgType.VDM);
                    EnterModeAckMsg = objHelper.DP_ALT_Get_VDM_Message(MsgList, EnterModeAck, SOP_TYPE.SOP, null, DFP_EnterModeMsg.dStartTime, double.MaxValue);
                    if (EnterModeAckMsg == null)
                    {
                        testObj.UpdateTestResult(TestResult.Fail);
                        testObj.UpdateTestDesc("UUT did not send a response to Enter Mode messege with a NAK or ACK");
                        return;
                    }
                }
                else
                {
                    // This is the ACK start minus the Enter Mode request stop. The 25 ms limit
                    // trips when the ACK starts more than 0.025 s after the request ends.
                    if (0.025 < (EnterModeAckMsg.dStartTime - DFP_EnterModeMsg.dStopTime))
                    {
                        testObj.MapPacketDetails(EnterModeAckMsg, testObj);
                        testObj.UpdateTestResult(TestResult.Fail);
                        testObj.UpdateTestDesc("Enter Mode ACK messege not sent with in 25ms");
                        return;
                    }
                }
                PDOElement tstObj = new PDOElement();
                PDOElement tstObj1 = new PDOElement();
                // PdoList[0] is the VDM header object. When the SVID field cannot be read, this
                // check is skipped and the data-object count is checked next.
                if (UsbPDHelper.TryGetHeaderMsgElement(EnterModeAckMsg.PdoList[0], PDOEnum.TO_DISP_PORT_Header, out tstObj))
                {
                    if (tstObj.ParamValue != 0xFF01)
                    {
                        testObj.UpdateTestResult(TestResult.Fail);
                        testObj.UpdateTestDesc("Enter Mode ACK/NAK messege does not use DP SID in the VDM Header");
                        return;
                    }
                }
                // Bits 14:12 of the message header hold the count the failure text names. Example:
                // header 0x1F4F gives 0x1F4F & 0x7000 = 0x1000, shifted right 12 = 1, which
                // passes. Header 0x2F4F gives 2 and fails.
                if (((EnterModeAckMsg.Header & 0x7000) >> 12) != 1)
                {
                    testObj.UpdateTestResult(TestResult.Fail);
                    testObj.UpdateTestDesc("Number of Data Objects field != 001b in Enter Mode ACK/NAK messege");
                    return;
                }
                testObj.UpdateTestResult(TestResult.Pass);
            }
            catch (Exception e)
            {
                testObj.UpdateTestResult(TestResult.Error);
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "DisplayportTestEngine -> TC_10_2_1() " + e, DebLogIdentifier.C);
            }
        }
        #endregion Sec 10.2 - Entering and Exiting DisplayPort Alt Mode
        #region Section 10.3 - DisplayPort Status and Configuration
        /// <summary>
        /// Checks the UUT's reply to a tester Status Update sent after Enter Mode: presence, a 15
        /// ms gap, a DP status payload, allowed status bits, and optionally the connected field and
        /// the VIF-based VDO checks. expectedStatusBits defaults to -1 and is compared only when
        /// greater than 0, so 0 also turns that comparison off.
        /// </summary>
        public void TC_10_2_2_Status_Update_Command(PDTestResult testObj, List<PDMessage> MsgList, int expectedStatusBits=-1, bool ValidateStatusMsgVDO = false)
        {
            try
            {
                ValidateMsgSeq Enter_Mode_Ack = new ValidateMsgSeq(VDM_CMD.VDM_Enter_MODE, VDM_CMD_Type.VDM_ACK, bTester: false,
                    lCBLS: (int)SOP_TYPE.SOP, otherMsgType: MsgType.VDM);
                // The UUT Enter Mode ACK is only a precondition. Without it the result is Info,
                // not Fail, and nothing else is examined.
                PDMessage VDM_EnterMode_Ack = objHelper.Get_VDM_Message(MsgList, Enter_Mode_Ack, SOP_TYPE.SOP);
                if (VDM_EnterMode_Ack == null)
                {
                    testObj.UpdateTestResult(TestResult.Info);
                    testObj.UpdateTestDesc("UUT did not send a Enter Mode ACK messege");
                    return;
                }
                testObj.MapPacketDetails(VDM_EnterMode_Ack, testObj);

                ValidateMsgSeq StatusUpdate = new ValidateMsgSeq(VDM_CMD.VDM_Status_Update, VDM_CMD_Type.VDM_REQ, bTester: true,
                    lCBLS: (int)SOP_TYPE.SOP, otherMsgType: MsgType.VDM);
                // The tester's Status Update is the first one in the list. Its search is not tied
                // in time to the Enter Mode ACK found above.
                PDMessage VDM_StatusUpdate = objHelper.Get_VDM_Message(MsgList, StatusUpdate, SOP_TYPE.SOP);
                if (VDM_StatusUpdate == null)
                {
                    testObj.UpdateTestResult(TestResult.Error);
                    testObj.UpdateTestDesc("Tester did not send a Status Update messege");
                    return;
                }
                testObj.MapPacketDetails(VDM_StatusUpdate, testObj);

                ValidateMsgSeq StatUpdateAck = new ValidateMsgSeq(VDM_CMD.VDM_Status_Update, VDM_CMD_Type.VDM_ACK, bTester: false,
                    lCBLS: (int)SOP_TYPE.SOP, otherMsgType: MsgType.VDM);
                // The ACK window opens at the request's start. The limit below compares the ACK's
                // start with the request's stop. Example: request stop 1.2000 s and ACK start
                // 1.2120 s give 0.012 s, which passes; an ACK start of 1.2160 s gives 0.016 s and
                // fails.
                PDMessage VDM_StatUpdateAck =objHelper.DP_ALT_Get_VDM_Message(MsgList, StatUpdateAck, SOP_TYPE.SOP, null, VDM_StatusUpdate.dStartTime, double.MaxValue);
                if (VDM_StatUpdateAck == null)
                {
                    testObj.UpdateTestResult(TestResult.Fail);
                    testObj.UpdateTestDesc("UUT did not send a Status Update ACK messege");
                    return;
                }
                if (0.015 < (VDM_StatUpdateAck.dStartTime - VDM_StatusUpdate.dStopTime))
                {
                    testObj.UpdateTestResult(TestResult.Fail);
                    testObj.UpdateTestDesc("Status Update ACK messege not sent with in 15ms");
                    return;
                }
                PDOElement tstObj = new PDOElement();
                // The Func_param element's Desc must equal "DP StatusUpdate" exactly. C# string
                // inequality is ordinal and case-sensitive, so any spelling or case difference
                // fails.
                tstObj = VDM_StatUpdateAck.PdoList[0].GetPDOElement(PDOEnum.Func_param, "");
                if (tstObj.Desc != "DP StatusUpdate")
                {
                    testObj.UpdateTestResult(TestResult.Fail);
                    testObj.UpdateTestDesc("Status Update ACK does not contain Displayport status in vdo");
                    return;
                }
                if (ValidateStatusMsgVDO)
                    ValidateDisplayPortStatusVDO(testObj, VDM_StatUpdateAck);
                // Only bits 9:0 of the status VDO may be set. Shifting right 9 and masking with
                // 0xFFFFFE keeps raw bits 31:10, and raw bit 9 lands on mask bit 0, which is
                // cleared. Example: raw 0x19A gives 0 and passes; raw 0x400 (bit 10) gives 2 and
                // fails.
                if (((VDM_StatUpdateAck.PdoList[1].PdoRawData >> 9) & 0xFFFFFE) != 0)
                {
                    testObj.UpdateTestResult(TestResult.Fail);
                    testObj.UpdateTestDesc("Status Update ACK does not contain valid value in status field");
                    return;
                }
                if (expectedStatusBits > 0)
                {
                    PDOElement connectedStatus = new PDOElement();
                    if (UsbPDHelper.TryGetHeaderMsgElement(VDM_StatUpdateAck.PdoList[1], PDOEnum.DP_Src_Snk_Connected, out connectedStatus))
                    {
                        // ParamValue is unsigned and expectedStatusBits is a positive int at this
                        // point, so the comparison is numeric. Example: expected 2 with a field of
                        // 1 produces "bits 1:0 set to 0x1, expected to be 0x2."
                        uint status1Bit = connectedStatus.ParamValue;
                        if (status1Bit != expectedStatusBits)
                        {
                            testObj.MapPacketDetails(VDM_StatUpdateAck, testObj);
                            testObj.UpdateTestResult(TestResult.Fail);
                            testObj.UpdateTestDesc("UUT sent a response to status command with bits 1:0 set to 0x" + status1Bit.ToString("X") + ", expected to be 0x" + expectedStatusBits.ToString("X") + ".");
                            return;
                        }
                    }
                }

                testObj.MapPacketDetails(VDM_StatUpdateAck, testObj);
                testObj.UpdateTestResult(TestResult.Pass);

            }
            catch (Exception e)
            {
                testObj.UpdateTestResult(TestResult.Error);
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "DisplayportTestEngine -> TC_10_2_2() " + e, DebLogIdentifier.C);
            }
        }
        /// <summary>
        /// Builds one child result from the status VDO in PdoList[1] of the given packet and
        /// attaches it to mainTestObj. Multifunction Preferred and NO_DPAM_SUSPEND are compared
        /// with values from the VIF model. The other fields must hold fixed values: Enabled 1, and
        /// Power Low, USB Configuration Request, Exit request, HPD State and HPD IRQ 0. Each
        /// readable field calls UpdateTestResult and UpdateTestDesc on the same child in turn, and
        /// unreadable fields are skipped. An exception is logged at MsgOnly level, and the child is
        /// then not attached.
        /// </summary>
        private void ValidateDisplayPortStatusVDO(PDTestResult mainTestObj, PDMessage statusUpdatePkt) 
        {
            try
            {
                PDTestResult testObj = new PDTestResult("DisplayPort Status VDO check", "");
                var optionalContents = ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS().GetDPOptionalContent();
                var optionalContentsPr = optionalContents.DisplayPort_Status;
                // Each DisplayPort_Status entry is asked for the element, and the first result is
                // taken. If that yields null, ValueNotPresent is used instead, and the packet
                // field is then compared with that enum member's numeric value.
                SOP_DP_Multifunction_Preferred multiFunctionalPreferredValFromVIF = (SOP_DP_Multifunction_Preferred)(optionalContentsPr.Values.Select(v => v.GetVifElement(USB_PD_Module_C2_Enums.SOP_DP_Multifunction_Preferred)).FirstOrDefault() ?? SOP_DP_Multifunction_Preferred.ValueNotPresent);
                SOP_DP_Suspend_Support NO_Suspend_Support_FromVIF = (SOP_DP_Suspend_Support)(optionalContentsPr.Values.Select(v => v.GetVifElement(USB_PD_Module_C2_Enums.SOP_DP_Suspend_Support)).FirstOrDefault() ?? SOP_DP_Suspend_Support.ValueNotPresent);
                
                PDOElement powerLow = new PDOElement();
                if (UsbPDHelper.TryGetHeaderMsgElement(statusUpdatePkt.PdoList[1], PDOEnum.DP_Power_Low, out powerLow))
                {
                    // Fixed expectations are hard-coded here, unlike the two VIF-based fields.
                    // Example: a Power Low of 1 writes Fail and the text "Power Low :1".
                    if (powerLow.ParamValue == 0)
                        testObj.UpdateTestResult(TestResult.Pass);
                    else
                        testObj.UpdateTestResult(TestResult.Fail);
                    testObj.UpdateTestDesc("Power Low :" + powerLow.ParamValue.ToString());
                }
                PDOElement enabled = new PDOElement();
                if (UsbPDHelper.TryGetHeaderMsgElement(statusUpdatePkt.PdoList[1], PDOEnum.DP_Enabled, out enabled))
                {
                    if (enabled.ParamValue == 1)
                        testObj.UpdateTestResult(TestResult.Pass);
                    else
                        testObj.UpdateTestResult(TestResult.Fail);
                    testObj.UpdateTestDesc("Enabled :" + enabled.ParamValue.ToString());
                }
                PDOElement multifunPreferred = new PDOElement();
                if (UsbPDHelper.TryGetHeaderMsgElement(statusUpdatePkt.PdoList[1], PDOEnum.DP_Multifunction_Preferred, out multifunPreferred))
                {
                    // The VIF enum is cast to uint so that it compares with the raw field value.
                    // Example: VIF value ValueNotPresent against a field of 0 passes only if that
                    // member's number is 0.
                    if (multifunPreferred.ParamValue == (uint)multiFunctionalPreferredValFromVIF)
                    {
                        testObj.UpdateTestResult(TestResult.Pass);
                        testObj.UpdateTestDesc(string.Format("Multi Function Preferred :{0} ",multifunPreferred.ParamValue));
                    }
                    else
                    {
                        testObj.UpdateTestResult(TestResult.Fail);
                        // On a mismatch, the packet value is cast to the VIF enum, so both sides
                        // are printed by enum member name where one exists.
                        testObj.UpdateTestDesc(string.Format("Decoded Multi Function Preferred :{0} ", (SOP_DP_Multifunction_Preferred)multifunPreferred.ParamValue) +
                            string.Format("and in VIF {0}", multiFunctionalPreferredValFromVIF));
                    }
                }
                PDOElement uSBConfigRequest = new PDOElement();
                if (UsbPDHelper.TryGetHeaderMsgElement(statusUpdatePkt.PdoList[1], PDOEnum.DP_USB_Configuration_Request, out uSBConfigRequest))
                {
                    if (uSBConfigRequest.ParamValue == 0)
                        testObj.UpdateTestResult(TestResult.Pass);
                    else
                        testObj.UpdateTestResult(TestResult.Fail);
                    testObj.UpdateTestDesc("USB Configuration Request :" + uSBConfigRequest.ParamValue.ToString());
                }
                PDOElement exitDPAltMode = new PDOElement();
                if (UsbPDHelper.TryGetHeaderMsgElement(statusUpdatePkt.PdoList[1], PDOEnum.DP_Exit_DP_AltMode_Request, out exitDPAltMode))
                {
                    if (exitDPAltMode.ParamValue == 0)
                        testObj.UpdateTestResult(TestResult.Pass);
                    else
                        testObj.UpdateTestResult(TestResult.Fail);
                    testObj.UpdateTestDesc("Exit DisplayPort Alt Mode Request :" + exitDPAltMode.ParamValue.ToString());
                }
                PDOElement hPDState = new PDOElement();
                if (UsbPDHelper.TryGetHeaderMsgElement(statusUpdatePkt.PdoList[1], PDOEnum.DP_HPD_State, out hPDState))
                {
                    if (hPDState.ParamValue == 0)
                        testObj.UpdateTestResult(TestResult.Pass);
                    else
                        testObj.UpdateTestResult(TestResult.Fail);
                    testObj.UpdateTestDesc("HPD State :" + hPDState.ParamValue.ToString());
                }
                PDOElement hPD_IRQState = new PDOElement();
                if (UsbPDHelper.TryGetHeaderMsgElement(statusUpdatePkt.PdoList[1], PDOEnum.DP_HPD_IRQ, out hPD_IRQState))
                {
                    if (hPD_IRQState.ParamValue == 0)
                        testObj.UpdateTestResult(TestResult.Pass);
                    else
                        testObj.UpdateTestResult(TestResult.Fail);
                    testObj.UpdateTestDesc("HPD IRQ :" + hPD_IRQState.ParamValue.ToString());
                }
                PDOElement no_DPAMSuspend = new PDOElement();
                if (UsbPDHelper.TryGetHeaderMsgElement(statusUpdatePkt.PdoList[1], PDOEnum.DP_NO_DPAM_SUSPEND, out no_DPAMSuspend))
                {
                    // Same VIF comparison as Multifunction Preferred. On a mismatch, DeclaredName
                    // renders both the decoded field and the VIF value by name.
                    if (no_DPAMSuspend.ParamValue == (uint)NO_Suspend_Support_FromVIF)
                    {
                        testObj.UpdateTestResult(TestResult.Pass);
                        testObj.UpdateTestDesc("NO DPAM SUSPEND :" + no_DPAMSuspend.ParamValue.ToString());
                    }
                    else
                    {
                        testObj.UpdateTestResult(TestResult.Fail);
                        testObj.UpdateTestDesc(String.Format("Decoded NO DPAM SUSPEND : {0} but VIF value {1}",((SOP_DP_Suspend_Support)no_DPAMSuspend.ParamValue).DeclaredName(), NO_Suspend_Support_FromVIF.DeclaredName()));
                    }
                }
                mainTestObj.AddTest(testObj);
            }
            catch (Exception exc)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.MsgOnly,
                    string.Format("{0} - {1}", System.Reflection.MethodBase.GetCurrentMethod().Name, exc), DebLogIdentifier.C);
            }
        }
        /// <summary>
        /// Runs the Discover Modes ACK pin-assignment check with UFP flag 20 (binary 10100, bits 2
        /// and 4) and no DFP flag, then uses the UFP_D_Pin_Assignment value that check stored.
        /// Results from both steps land on the same testObj.
        /// </summary>
        public void TC_10_2_5_UFP(PDTestResult testObj, List<PDMessage> MsgList)
        {
            TG_DiscoverModeAckMsg_PinAssignment_Validation(testObj, MsgList, 20, 0);
            // Shifting right 4 and casting to byte keeps bits 11:4 of the stored value. Example:
            // 0x1C (28) gives 1, so the Multifunction check is skipped; 0x0C gives 0, so the check
            // runs.
            int DPSOP_UFP_Support = (byte)(UFP_D_Pin_Assignment >> 4);
            if (DPSOP_UFP_Support == 0)
            {
                ValidateMsgSeq VDO_StatUp_Ack = new ValidateMsgSeq(VDM_CMD.VDM_Status_Update, VDM_CMD_Type.VDM_ACK, bTester: false,
                  lCBLS: (int)SOP_TYPE.SOP, otherMsgType: MsgType.VDM);
                // No time window is given, so a UUT Status Update ACK anywhere in the list
                // qualifies. If none exists or the field cannot be read, testObj keeps what the
                // pin-assignment check wrote.
                PDMessage DP_Status_Ack = objHelper.DP_ALT_Get_VDM_Message(MsgList, VDO_StatUp_Ack, SOP_TYPE.SOP);
                if(DP_Status_Ack !=null)
                {
                    PDOElement tstObj = new PDOElement();
                    PDOElement multifunPreferred = new PDOElement();
                    if (UsbPDHelper.TryGetHeaderMsgElement(DP_Status_Ack.PdoList[1], PDOEnum.DP_Multifunction_Preferred, out multifunPreferred))
                    {
                        // When it runs, this check writes a new result over the one from the
                        // pin-assignment check on the same testObj.
                        if (multifunPreferred.ParamValue == 0)
                            testObj.UpdateTestResult(TestResult.Pass);
                        else
                            testObj.UpdateTestResult(TestResult.Fail);
                        testObj.UpdateTestDesc("Multi Function Preferred :" + multifunPreferred.ParamValue.ToString());
                    }
                }
            }
        }
        /// <summary>
        /// Checks the UUT's discovery that follows Discover SVIDs. It reports the DisplayPort
        /// Discover Modes request through dPDiscoverModePkt and the SVDM version decision through
        /// isVDM2_1. Both out values are set before the try, so they read null and false on an
        /// early return or an exception before they are reassigned. A loop steps through UUT
        /// Discover Modes requests until one carries 0xFF01, and it validates each tester Discover
        /// Modes ACK against vdmFieldsData along the way. A GoodCRC check on the tester's SVID ACK
        /// follows.
        /// </summary>
        public void TC_10_3_1_Discover_SVIDs_ACK(PDTestResult testObj, List<PDMessage> MsgList, DisplayPortTests.VDMFieldsDataModel vdmFieldsData, out bool isVDM2_1, out PDMessage dPDiscoverModePkt, bool failIfDiscoverModesNotFound = true, String discovceryModeFailDescription = "")
        {
            dPDiscoverModePkt = null;
            isVDM2_1 = false;
            try
            {
                ValidateMsgSeq VDM_DiscId_Req = new ValidateMsgSeq(VDM_CMD.VDM_Discover_Identity, VDM_CMD_Type.VDM_REQ, bTester: false, lCBLS: (int)SOP_TYPE.SOP, otherMsgType: MsgType.VDM);
                // This UUT Discover Identity request is what GetDPAMVesrionValue later examines
                // for the version decision, so it has to be found before the loop runs.
                PDMessage VDM_DiscID_Req = objHelper.Get_VDM_Message(MsgList, VDM_DiscId_Req, SOP_TYPE.SOP);
                if (VDM_DiscID_Req == null)
                {
                    testObj.UpdateTestResult(TestResult.Info);
                    testObj.UpdateTestDesc("UUT did not send a Discover ID Messege");
                    return;
                }
                ValidateMsgSeq VDM_DiscId_Ack = new ValidateMsgSeq(VDM_CMD.VDM_Discover_Identity, VDM_CMD_Type.VDM_ACK, bTester: true, lCBLS: (int)SOP_TYPE.SOP, otherMsgType: MsgType.VDM);
                PDMessage VDM_DiscID_Ack = objHelper.Get_VDM_Message(MsgList, VDM_DiscId_Ack, SOP_TYPE.SOP);
                if (VDM_DiscID_Req == null)
                {
                    testObj.UpdateTestResult(TestResult.Info);
                    testObj.UpdateTestDesc("UUT did not send a Discover ID Messege");
                    return;
                }
                ValidateMsgSeq SVID_Req = new ValidateMsgSeq(VDM_CMD.VDM_Discover_SVID, VDM_CMD_Type.VDM_REQ, bTester: false, lCBLS: (int)SOP_TYPE.SOP, otherMsgType: MsgType.VDM);
                PDMessage VdmSvid_Req_Msg = objHelper.Get_VDM_Message(MsgList, SVID_Req, SOP_TYPE.SOP);
                if (VdmSvid_Req_Msg == null)
                {
                    testObj.UpdateTestResult(TestResult.Info);
                    testObj.UpdateTestDesc("UUT did not send a Discover SVIDs Messege");
                    return;
                }
                testObj.MapPacketDetails(VdmSvid_Req_Msg, testObj);

                ValidateMsgSeq SVIDAck = new ValidateMsgSeq(VDM_CMD.VDM_Discover_SVID, VDM_CMD_Type.VDM_ACK, bTester: true, lCBLS: (int)SOP_TYPE.SOP, otherMsgType: MsgType.VDM);
                PDMessage VdmSvid_Ack_Msg = objHelper.Get_VDM_Message(MsgList, SVIDAck, SOP_TYPE.SOP);
                if (VdmSvid_Ack_Msg == null)
                {
                    testObj.UpdateTestResult(TestResult.Error);
                    testObj.UpdateTestDesc("Tester did not respond to Discover SVIDs Messege");
                    return;
                }
                testObj.MapPacketDetails(VdmSvid_Ack_Msg, testObj);

                bool displayPortSVIDFound = false;
                // The first Discover Modes search opens at the UUT's SVID request stop. After each
                // pass, the window moves to the stop of the request just examined, so every
                // iteration finds the next request in time. Example: the UUT sends Discover Modes
                // for another SVID and then for 0xFF01; the loop runs twice and leaves
                // dPDiscoverModePkt on the second request.
                double lastSVIDStopTime = VdmSvid_Req_Msg.dStopTime;
                while (!displayPortSVIDFound)
                {
                    ValidateMsgSeq Discover_Modes = new ValidateMsgSeq(VDM_CMD.VDM_Discover_MODE, VDM_CMD_Type.VDM_REQ, bTester: false, lCBLS: (int)SOP_TYPE.SOP, otherMsgType: MsgType.VDM);
                    dPDiscoverModePkt = objHelper.DP_ALT_Get_VDM_Message(MsgList, Discover_Modes, SOP_TYPE.SOP, null, lastSVIDStopTime, double.MaxValue);
                    // When no further request exists, the result is Fail, or Info if
                    // failIfDiscoverModesNotFound is false. The caller's
                    // discovceryModeFailDescription is appended in brackets.
                    if (dPDiscoverModePkt == null)
                    {
                        if (failIfDiscoverModesNotFound)
                            testObj.UpdateTestResult(TestResult.Fail);
                        else
                            testObj.UpdateTestResult(TestResult.Info);
                        testObj.UpdateTestDesc("UUT did not send a Displayport Discover Mode Messege with DP SVID [" + discovceryModeFailDescription + "]");
                        return;
                    }
                    // A request that starts more than 1 s after the tester's SVID ACK stop ends
                    // the loop with Fail or Info. Unlike the missing-request case, execution
                    // continues to the GoodCRC check after the loop.
                    if (1 < (dPDiscoverModePkt.dStartTime - VdmSvid_Ack_Msg.dStopTime))
                    {
                        if (failIfDiscoverModesNotFound)
                            testObj.UpdateTestResult(TestResult.Fail);
                        else
                            testObj.UpdateTestResult(TestResult.Info);
                        testObj.UpdateTestDesc("Discover Mode messege not sent with in 1000ms");
                        break;
                    }
                    PDOElement tstObj = new PDOElement();
                    // Only a readable header field equal to 0xFF01 ends the loop. Requests for
                    // other SVIDs, and requests whose header cannot be read, keep it searching.
                    if (UsbPDHelper.TryGetHeaderMsgElement(dPDiscoverModePkt.PdoList[0], PDOEnum.TO_DISP_PORT_Header, out tstObj))
                    {
                        uint sfn;
                        sfn = tstObj.ParamValue;
                        if (sfn == 0xFF01)
                        {
                            displayPortSVIDFound = true;
                        }
                    }
                    ValidateMsgSeq DiscModeAck = new ValidateMsgSeq(VDM_CMD.VDM_Discover_MODE, VDM_CMD_Type.VDM_ACK, bTester: true,
                     lCBLS: (int)SOP_TYPE.SOP, otherMsgType: MsgType.VDM);
                    // The tester's ACK to this request is validated on every iteration, including
                    // iterations for SVIDs other than 0xFF01. Its window opens at the current
                    // request's stop.
                    PDMessage discovceryModeAckPkt= objHelper.DP_ALT_Get_VDM_Message(MsgList, DiscModeAck, SOP_TYPE.SOP, null, dPDiscoverModePkt.dStopTime, double.MaxValue);
                    if(discovceryModeAckPkt != null)
                    {
                        var pdHelp = new USBPD_Rev2.PDValidationHelper(objConfigHelp);
                        // isVDM2_1 is recomputed on each iteration from the same Discover Identity
                        // request, so it ends with the value from the last ACK found.
                        // vdmFieldsData must be non-null here, because DpamVersion and isDiscMode
                        // are written through it.
                        isVDM2_1 = GetDPAMVesrionValue(testObj,vdmFieldsData, VDM_DiscID_Req, pdHelp);
                        vdmFieldsData.isDiscMode = true;
                        PDTestResult discModeAckMsgTestRes = new PDTestResult(String.Format("Param Check - Discover Modes ACK at protcol index {0}",dPDiscoverModePkt.ActualGlobalIndex), "");
                        pdHelp.Validate_Tester_SOP_Discover_Mode_Configuration(discModeAckMsgTestRes, discovceryModeAckPkt, vdmFieldsData, true, true);
                        // Only a non-passing child result is attached, so a clean exchange adds
                        // nothing to testObj.
                        if (discModeAckMsgTestRes.TestResult != TestResult.Pass)
                            testObj.AddTest(discModeAckMsgTestRes);
                    }
                    else
                    {
                        testObj.UpdateTestResult(TestResult.Error);
                        testObj.UpdateTestDesc(String.Format("Tester failed to respond with Discover Modes ACK for the Discover Modes from UUT at the protocol index {0}",dPDiscoverModePkt.ActualGlobalIndex));
                    }
                    lastSVIDStopTime = dPDiscoverModePkt.dStopTime;
                    if (dPDiscoverModePkt != null)
                    {
                        testObj.MapPacketDetails(dPDiscoverModePkt, testObj);
                    }
                }
                ValidateMsgSeq GoodCRC = new ValidateMsgSeq(MsgType.GoodCRc, bTester: false, lCBLS: (int)SOP_TYPE.SOP, headerExt: MsgTypeSec.DisplayPort);
                // The GoodCRC must fall between the tester's SVID ACK stop and the start of the
                // last Discover Modes request examined, and it must start within 195 µs of that
                // ACK's stop. Example: ACK stop 2.000000 s and GoodCRC start 2.000150 s give 150
                // µs, which passes.
                PDMessage VDM_CRC_Res = objHelper.DP_ALT_Get_PDMessage(MsgList, GoodCRC, SOP_TYPE.SOP, null, VdmSvid_Ack_Msg.dStopTime, dPDiscoverModePkt.dStartTime);
                if (VDM_CRC_Res == null)
                {
                    testObj.UpdateTestResult(TestResult.Fail);
                    testObj.UpdateTestDesc("UUT did not send a GoodCRc messege in response to the Discover SVIDs response from the tester");
                }
                else if (0.000195 < (VDM_CRC_Res.dStartTime - VdmSvid_Ack_Msg.dStopTime))
                {
                    testObj.MapPacketDetails(VDM_CRC_Res,testObj);
                    testObj.UpdateTestResult(TestResult.Fail);
                    testObj.UpdateTestDesc("GoodCRc messege not sent with in 195usec");
                }
                testObj.UpdateTestResult(TestResult.Pass);
            }
            catch (Exception e)
            {
                testObj.UpdateTestResult(TestResult.Error);
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "DisplayportTestEngine -> TC_10_3_1() " + e, DebLogIdentifier.C);
            }
        }
        /// <summary>
        /// Same flow as the overload above, but without the out parameters and without the SVDM
        /// version step. vdmFieldsData.DpamVersion is therefore used exactly as the caller supplied
        /// it.
        /// </summary>
        public void TC_10_3_1_Discover_SVIDs_ACK(PDTestResult testObj, List<PDMessage> MsgList, DisplayPortTests.VDMFieldsDataModel vdmFieldsData, bool failIfDiscoverModesNotFound = true, String discovceryModeFailDescription = "")
        {
            try
            {
                ValidateMsgSeq VDM_DiscId_Req = new ValidateMsgSeq(VDM_CMD.VDM_Discover_Identity, VDM_CMD_Type.VDM_REQ, bTester: false, lCBLS: (int)SOP_TYPE.SOP, otherMsgType: MsgType.VDM);
                PDMessage VDM_DiscID_Req = objHelper.Get_VDM_Message(MsgList, VDM_DiscId_Req, SOP_TYPE.SOP);
                if (VDM_DiscID_Req == null)
                {
                    testObj.UpdateTestResult(TestResult.Info);
                    testObj.UpdateTestDesc("UUT did not send a Discover ID Messege");
                    return;
                }
                ValidateMsgSeq VDM_DiscId_Ack = new ValidateMsgSeq(VDM_CMD.VDM_Discover_Identity, VDM_CMD_Type.VDM_ACK, bTester: true, lCBLS: (int)SOP_TYPE.SOP, otherMsgType: MsgType.VDM);
                PDMessage VDM_DiscID_Ack = objHelper.Get_VDM_Message(MsgList, VDM_DiscId_Ack, SOP_TYPE.SOP);
                if (VDM_DiscID_Req == null)
                {
                    testObj.UpdateTestResult(TestResult.Info);
                    testObj.UpdateTestDesc("UUT did not send a Discover ID Messege");
                    return;
                }
                ValidateMsgSeq SVID_Req = new ValidateMsgSeq(VDM_CMD.VDM_Discover_SVID, VDM_CMD_Type.VDM_REQ, bTester: false, lCBLS: (int)SOP_TYPE.SOP, otherMsgType: MsgType.VDM);
                PDMessage VdmSvid_Req_Msg = objHelper.Get_VDM_Message(MsgList, SVID_Req, SOP_TYPE.SOP);
                if (VdmSvid_Req_Msg == null)
                {
                    testObj.UpdateTestResult(TestResult.Info);
                    testObj.UpdateTestDesc("UUT did not send a Discover SVIDs Messege");
                    return;
                }
                testObj.MapPacketDetails(VdmSvid_Req_Msg, testObj);

                ValidateMsgSeq SVIDAck = new ValidateMsgSeq(VDM_CMD.VDM_Discover_SVID, VDM_CMD_Type.VDM_ACK, bTester: true, lCBLS: (int)SOP_TYPE.SOP, otherMsgType: MsgType.VDM);
                PDMessage VdmSvid_Ack_Msg = objHelper.Get_VDM_Message(MsgList, SVIDAck, SOP_TYPE.SOP);
                if (VdmSvid_Ack_Msg == null)
                {
                    testObj.UpdateTestResult(TestResult.Error);
                    testObj.UpdateTestDesc("Tester did not respond to Discover SVIDs Messege");
                    return;
                }
                testObj.MapPacketDetails(VdmSvid_Ack_Msg, testObj);

                bool displayPortSVIDFound = false;
                // The loop works as in the other overload. The request variable is local here, and
                // it keeps the last request examined for the GoodCRC window below.
                double lastSVIDStopTime = VdmSvid_Req_Msg.dStopTime;
                PDMessage dPDiscoverModePkt = null;
                while (!displayPortSVIDFound)
                {
                    ValidateMsgSeq Discover_Modes = new ValidateMsgSeq(VDM_CMD.VDM_Discover_MODE, VDM_CMD_Type.VDM_REQ, bTester: false, lCBLS: (int)SOP_TYPE.SOP, otherMsgType: MsgType.VDM);
                    dPDiscoverModePkt = objHelper.DP_ALT_Get_VDM_Message(MsgList, Discover_Modes, SOP_TYPE.SOP, null, lastSVIDStopTime, double.MaxValue);
                    if (dPDiscoverModePkt == null)
                    {
                        if (failIfDiscoverModesNotFound)
                            testObj.UpdateTestResult(TestResult.Fail);
                        else
                            testObj.UpdateTestResult(TestResult.Info);
                        testObj.UpdateTestDesc("UUT did not send a Displayport Discover Mode Messege with DP SVID [" + discovceryModeFailDescription + "]");
                        return;
                    }
                    if (1 < (dPDiscoverModePkt.dStartTime - VdmSvid_Ack_Msg.dStopTime))
                    {
                        if (failIfDiscoverModesNotFound)
                            testObj.UpdateTestResult(TestResult.Fail);
                        else
                            testObj.UpdateTestResult(TestResult.Info);
                        testObj.UpdateTestDesc("Discover Mode messege not sent with in 1000ms");
                        break;
                    }
                    PDOElement tstObj = new PDOElement();
                    if (UsbPDHelper.TryGetHeaderMsgElement(dPDiscoverModePkt.PdoList[0], PDOEnum.TO_DISP_PORT_Header, out tstObj))
                    {
                        uint sfn;
                        sfn = tstObj.ParamValue;
                        if (sfn == 0xFF01)
                        {
                            displayPortSVIDFound = true;
                        }
                    }
                    ValidateMsgSeq DiscModeAck = new ValidateMsgSeq(VDM_CMD.VDM_Discover_MODE, VDM_CMD_Type.VDM_ACK, bTester: true,
                     lCBLS: (int)SOP_TYPE.SOP, otherMsgType: MsgType.VDM);
                    PDMessage discovceryModeAckPkt= objHelper.DP_ALT_Get_VDM_Message(MsgList, DiscModeAck, SOP_TYPE.SOP, null, dPDiscoverModePkt.dStopTime, double.MaxValue);
                    if (discovceryModeAckPkt != null)
                    {
                        var pdHelp = new USBPD_Rev2.PDValidationHelper(objConfigHelp);
                        // vdmFieldsData must be non-null whenever a tester Discover Modes ACK is
                        // found, because isDiscMode is written through it before validation.
                        vdmFieldsData.isDiscMode = true;
                        PDTestResult discModeAckMsgTestRes = new PDTestResult(String.Format("Param Check - Discover Modes ACK at protcol index {0}", dPDiscoverModePkt.ActualGlobalIndex), "");
                        pdHelp.Validate_Tester_SOP_Discover_Mode_Configuration(discModeAckMsgTestRes, discovceryModeAckPkt, vdmFieldsData, true, true);
                        if (discModeAckMsgTestRes.TestResult != TestResult.Pass)
                            testObj.AddTest(discModeAckMsgTestRes);
                    }
                    else
                    {
                        testObj.UpdateTestResult(TestResult.Error);
                        testObj.UpdateTestDesc(String.Format("Tester failed to respond with Discover Modes ACK for the Discover Modes from UUT at the protocol index {0}", dPDiscoverModePkt.ActualGlobalIndex));
                    }
                    lastSVIDStopTime = dPDiscoverModePkt.dStopTime;
                    if (dPDiscoverModePkt != null)
                    {
                        testObj.MapPacketDetails(dPDiscoverModePkt, testObj);
                    }
                }
                ValidateMsgSeq GoodCRC = new ValidateMsgSeq(MsgType.GoodCRc, bTester: false, lCBLS: (int)SOP_TYPE.SOP, headerExt: MsgTypeSec.DisplayPort);
                // The GoodCRC window again ends at the last Discover Modes request's start. When
                // the loop ended on the 1 s break, that is the late request.
                PDMessage VDM_CRC_Res = objHelper.DP_ALT_Get_PDMessage(MsgList, GoodCRC, SOP_TYPE.SOP, null, VdmSvid_Ack_Msg.dStopTime, dPDiscoverModePkt.dStartTime);
                if (VDM_CRC_Res == null)
                {
                    testObj.UpdateTestResult(TestResult.Fail);
                    testObj.UpdateTestDesc("UUT did not send a GoodCRc messege in response to the Discover SVIDs response from the tester");
                }
                else if (0.000195 < (VDM_CRC_Res.dStartTime - VdmSvid_Ack_Msg.dStopTime))
                {
                    testObj.MapPacketDetails(VDM_CRC_Res, testObj);
                    testObj.UpdateTestResult(TestResult.Fail);
                    testObj.UpdateTestDesc("GoodCRc messege not sent with in 195usec");
                }
                testObj.UpdateTestResult(TestResult.Pass);
            }
            catch (Exception e)
            {
                testObj.UpdateTestResult(TestResult.Error);
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "DisplayportTestEngine -> TC_10_3_1() " + e, DebLogIdentifier.C);
            }
        }
        /// <summary>
        /// Asks PDValidationHelper.ValidationSVDMVersion whether the given packet indicates version
        /// 2.1. The shown caller passes the UUT Discover Identity request. The answer is recorded
        /// as DpamVersion {1} or {0}, so the following Discover Modes ACK validation expects the
        /// matching value. On an exception it logs and returns isVDM2_1 as far as it was set: false
        /// if ValidationSVDMVersion threw, or that call's result if writing through vdmFieldsData
        /// threw (for example, when vdmFieldsData is null).
        /// </summary>
        private bool GetDPAMVesrionValue(PDTestResult testObj, DisplayPortTests.VDMFieldsDataModel vdmFieldsData, PDMessage dPDiscoverModePkt, USBPD_Rev2.PDValidationHelper objValHelper)
        {
            bool isVDM2_1 = false;
            try
            {
                isVDM2_1 = objValHelper.ValidationSVDMVersion(testObj, dPDiscoverModePkt);
                if (isVDM2_1)
                {
                    vdmFieldsData.DpamVersion = new List<int>() { 1 };
                }
                else
                {
                    vdmFieldsData.DpamVersion = new List<int>() { 0 };
                }
                return isVDM2_1;
            }
            catch(Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "DisplayportTestEngine -> GetDPAMVesrionValue() " + ex, DebLogIdentifier.C);

            }
            return isVDM2_1;
        }
        /// <summary>
        /// Checks message order. The UUT's Discover Identity request, searched with
        /// SOP_TYPE.SOP_Prime as the search argument although the match object is built with SOP,
        /// must start before the UUT's first Source Capabilities. Either message missing is Fail.
        /// </summary>
        public void TC_10_3_2_Cable_Determination(PDTestResult testObj, List<PDMessage> MsgList)
        {
            try
            {
                ValidateMsgSeq SOP_VDMDiscID_Req_SOP_ = new ValidateMsgSeq(VDM_CMD.VDM_Discover_Identity, VDM_CMD_Type.VDM_REQ, bTester: false, lCBLS: (int)SOP_TYPE.SOP, otherMsgType: MsgType.VDM);
                PDMessage VDM_DiscID_Req_SOP = objHelper.Get_VDM_Message(MsgList, SOP_VDMDiscID_Req_SOP_, SOP_TYPE.SOP_Prime);
                if (VDM_DiscID_Req_SOP == null)
                {
                    testObj.UpdateTestResult(TestResult.Fail);
                    testObj.UpdateTestDesc("UUT did not send a Discover Identity Messege [SOP']");
                    return;
                }

                var SrcCaps = new ValidateMsgSeq(MsgType.Source_Capabilities, bTester: false, lCBLS: (int)SOP_TYPE.SOP, headerExt: MsgTypeSec.DisplayPort);
                PDMessage SrcCapPkt = objHelper.DP_ALT_Get_PDMessage(MsgList, SrcCaps, SOP_TYPE.SOP);
                if (SrcCapPkt == null)
                {
                    testObj.UpdateTestResult(TestResult.Fail);
                    testObj.UpdateTestDesc("No Source Capability Messege sent from UUT");
                    return;
                }
                else
                {
                    testObj.MapPacketDetails(SrcCapPkt,testObj);
                    // The comparison is strict, so a Source Capabilities that starts at exactly
                    // the same time as the Discover Identity request fails.
                    if (SrcCapPkt.dStartTime > VDM_DiscID_Req_SOP.dStartTime)
                        testObj.UpdateTestResult(TestResult.Pass);
                    else
                    {
                        testObj.UpdateTestResult(TestResult.Fail);
                        testObj.UpdateTestDesc("UUT sent Source Capability message before Discover Identity Initiater(SOP')");
                    }
                }
                testObj.UpdateTestResult(TestResult.Pass);
            }
            catch (Exception e)
            {
                testObj.UpdateTestResult(TestResult.Error);
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "DisplayportTestEngine -> TC_10_3_2() " + e, DebLogIdentifier.C);
            }
        }
        /// <summary>
        /// Runs the DFP bring-up without payload checks and continues only on Pass. It then finds
        /// the discovery messages again, requires the UUT's Discover Modes within 100 ms of the
        /// tester's SVID ACK, and validates the tester's Discover Modes ACK against a fixed
        /// expected model. Finally it requires a UUT Enter Mode that draws no tester ACK, and no
        /// UUT Status Update anywhere in the capture. The GoodCRC check on the tester's SVID ACK
        /// runs at the end.
        /// </summary>
        public void TC_10_3_11_Enter_Mode_Sequence_ACK(PDTestResult testObj, List<PDMessage> MsgList)
        {
            try
            {
                TC_10_1_2_Bring_Up_Procedure_DFP(testObj, MsgList, false);
                if (testObj.TestResult != TestResult.Pass)
                    return;
                // By the code, VDM_DiscId_Ack matches the UUT's Discover Identity request
                // (VDM_REQ, bTester false). Likewise, VDM_SVID_Ack_Msg is the UUT's SVID request
                // and VDM_SVID_ACK_Frm_Tstr is the tester's SVID ACK.
                ValidateMsgSeq VDM_DiscId_Ack = new ValidateMsgSeq(VDM_CMD.VDM_Discover_Identity, VDM_CMD_Type.VDM_REQ, bTester: false, lCBLS: (int)SOP_TYPE.SOP, otherMsgType: MsgType.VDM);
                PDMessage VDM_DiscID_Ack = objHelper.Get_VDM_Message(MsgList, VDM_DiscId_Ack, SOP_TYPE.SOP);
                if (VDM_DiscID_Ack == null)
                {
                    testObj.UpdateTestResult(TestResult.Info);
                    testObj.UpdateTestDesc("UUT did not send a Discover ID Messege");
                    return;
                }
                ValidateMsgSeq VDM_SVID_Ack = new ValidateMsgSeq(VDM_CMD.VDM_Discover_SVID, VDM_CMD_Type.VDM_REQ, bTester: false, lCBLS: (int)SOP_TYPE.SOP, otherMsgType: MsgType.VDM);
                PDMessage VDM_SVID_Ack_Msg = objHelper.Get_VDM_Message(MsgList, VDM_SVID_Ack, SOP_TYPE.SOP);
                if (VDM_SVID_Ack_Msg == null)
                {
                    testObj.UpdateTestResult(TestResult.Info);
                    testObj.UpdateTestDesc("UUT did not send a Discover SVIDs Messege");
                    return;
                }
                testObj.MapPacketDetails(VDM_SVID_Ack_Msg, testObj);

                ValidateMsgSeq VDM_SVID_Req_Frm_Tester = new ValidateMsgSeq(VDM_CMD.VDM_Discover_SVID, VDM_CMD_Type.VDM_ACK, bTester: true, lCBLS: (int)SOP_TYPE.SOP, otherMsgType: MsgType.VDM);
                PDMessage VDM_SVID_ACK_Frm_Tstr = objHelper.Get_VDM_Message(MsgList, VDM_SVID_Req_Frm_Tester, SOP_TYPE.SOP);
                if (VDM_SVID_ACK_Frm_Tstr == null)
                {
                    testObj.UpdateTestResult(TestResult.Error);
                    testObj.UpdateTestDesc("Tester did not respond to Discover SVIDs Messege");
                    return;
                }
                testObj.MapPacketDetails(VDM_SVID_ACK_Frm_Tstr, testObj);

                bool displayPortSVIDFound = false;
                // The Discover Modes search opens at the UUT SVID request's stop, but the 100 ms
                // limit below is measured from the tester's SVID ACK stop.
                double lastSVIDStopTime = VDM_SVID_Ack_Msg.dStopTime;
                PDMessage dPDiscoverModePkt = null;
                ValidateMsgSeq Discover_Modes = new ValidateMsgSeq(VDM_CMD.VDM_Discover_MODE, VDM_CMD_Type.VDM_REQ, bTester: false, lCBLS: (int)SOP_TYPE.SOP, otherMsgType: MsgType.VDM);
                dPDiscoverModePkt = objHelper.DP_ALT_Get_VDM_Message(MsgList, Discover_Modes, SOP_TYPE.SOP, null, lastSVIDStopTime, double.MaxValue);
                if (dPDiscoverModePkt == null)
                {
                    testObj.UpdateTestResult(TestResult.Fail);
                    testObj.UpdateTestDesc("UUT did not send a Displayport Discover Mode Messege ");
                    return;
                }
                // Example: tester ACK stop 3.00 s and request start 3.08 s give 0.08 s, within 100
                // ms; a start of 3.12 s fails. On failure the Enter Mode steps are skipped, but
                // the GoodCRC check below still runs.
                if (0.1 < (dPDiscoverModePkt.dStartTime - VDM_SVID_ACK_Frm_Tstr.dStopTime))
                {
                    testObj.UpdateTestResult(TestResult.Fail);
                    testObj.UpdateTestDesc("Discover Mode messege not sent with in 100ms");
                }
                else
                {
                    displayPortSVIDFound = true;
                    ValidateMsgSeq Discover_Modes_Ack_ = new ValidateMsgSeq(VDM_CMD.VDM_Discover_MODE, VDM_CMD_Type.VDM_ACK, bTester: true,
                        lCBLS: (int)SOP_TYPE.SOP, otherMsgType: MsgType.VDM);
                    PDMessage discovceryModeAckPkt= objHelper.DP_ALT_Get_VDM_Message(MsgList, Discover_Modes_Ack_, SOP_TYPE.SOP, null, dPDiscoverModePkt.dStopTime, double.MaxValue);
                    if (discovceryModeAckPkt != null)
                    {
                        var pdHelp = new USBPD_Rev2.PDValidationHelper(objConfigHelp);
                        // Expected fields for the tester's ACK use single-value lists: UFP_D pin
                        // assignment 28 (binary 11100, bits 2, 3 and 4), DFP_D pin assignment 0,
                        // and 1 for the other fields.
                        DisplayPortTests.VDMFieldsDataModel dpDiscModeFields = new DisplayPortTests.VDMFieldsDataModel()
                        {
                            PortCapability = new List<int>() { 1 },
                            DpSignal = new List<int>() { 1 },
                            RecepIndication = new List<int>() { 1 },
                            USB2_Signaling = new List<int>() { 1 },
                            DfpdPinAssignment = new List<int> { 0 },
                            UfpdPinAssignment = new List<int>() { 28 },
                            DpamVersion = new List<int>() { 1 }
                        };
                        dpDiscModeFields.isDiscMode = true;
                        PDTestResult discModeAckMsgTestRes = new PDTestResult(String.Format("Param Check - Discover Modes ACK at protcol index {0}",dPDiscoverModePkt.ActualGlobalIndex), "");
                        pdHelp.Validate_Tester_SOP_Discover_Mode_Configuration(discModeAckMsgTestRes, discovceryModeAckPkt, dpDiscModeFields, true, true);
                        if (discModeAckMsgTestRes.TestResult != TestResult.Pass)
                            testObj.AddTest(discModeAckMsgTestRes);

                        ValidateMsgSeq EnterModeAck = new ValidateMsgSeq(VDM_CMD.VDM_Enter_MODE, VDM_CMD_Type.VDM_REQ, bTester: false, lCBLS: (int)SOP_TYPE.SOP, otherMsgType: MsgType.VDM);
                        // DP_EnterMode_Ack matches the UUT's Enter Mode request, searched from the
                        // tester's Discover Modes ACK stop. If none exists, the result is Fail.
                        PDMessage DP_EnterMode_Ack = objHelper.DP_ALT_Get_VDM_Message(MsgList, EnterModeAck, SOP_TYPE.SOP, null, discovceryModeAckPkt.dStopTime, double.MaxValue);
                        if (DP_EnterMode_Ack != null)
                        {
                            // EnterModeNAk matches a tester Enter Mode ACK (VDM_ACK, bTester true)
                            // after the UUT request's stop. Finding one ends the test with Error
                            // and the message asking for a rerun.
                            ValidateMsgSeq EnterModeNAk = new ValidateMsgSeq(VDM_CMD.VDM_Enter_MODE, VDM_CMD_Type.VDM_ACK, bTester: true, lCBLS: (int)SOP_TYPE.SOP, otherMsgType: MsgType.VDM);
                            PDMessage DP_EnterMode_Nak = objHelper.DP_ALT_Get_VDM_Message(MsgList, EnterModeNAk, SOP_TYPE.SOP, null, DP_EnterMode_Ack.dStopTime, double.MaxValue);
                            if (DP_EnterMode_Nak != null)
                            {
                                testObj.MapPacketDetails(DP_EnterMode_Nak, testObj);
                                testObj.UpdateTestResult(TestResult.Error);
                                testObj.UpdateTestDesc("Tester sent a Enter Mode ACK, Rerun Testcase");
                                return;
                            }

                        }
                        else
                        {
                            testObj.UpdateTestResult(TestResult.Fail);
                            testObj.UpdateTestDesc("UUT failed to send a Enter Mode");
                            return;
                        }
                        ValidateMsgSeq StatUpdate = new ValidateMsgSeq(VDM_CMD.VDM_Status_Update, VDM_CMD_Type.VDM_REQ, bTester: false,
                            lCBLS: (int)SOP_TYPE.SOP, otherMsgType: MsgType.VDM);
                        // No window is given, so a UUT Status Update anywhere in the list counts,
                        // even one sent before the Enter Mode.
                        PDMessage StatusUpdateUFP = objHelper.Get_VDM_Message(MsgList, StatUpdate, SOP_TYPE.SOP);
                        if (StatusUpdateUFP != null)
                        {
                            testObj.MapPacketDetails(StatusUpdateUFP, testObj);
                            testObj.UpdateTestResult(TestResult.Fail);
                            testObj.UpdateTestDesc("UUT sent a Status Update Command");
                            return;
                        }
                        testObj.UpdateTestResult(TestResult.Pass);
                    }
                    else
                    {
                        testObj.UpdateTestResult(TestResult.Error);
                        testObj.UpdateTestDesc(String.Format("Tester failed to respond with Discover Modes ACK for the Discover Modes from UUT at the protocol index {0}",dPDiscoverModePkt.ActualGlobalIndex));
                    }
                }
                if (dPDiscoverModePkt != null)
                {
                    testObj.MapPacketDetails(dPDiscoverModePkt, testObj);
                }
                ValidateMsgSeq GoodCRC = new ValidateMsgSeq(MsgType.GoodCRc, bTester: false, lCBLS: (int)SOP_TYPE.SOP, headerExt: MsgTypeSec.DisplayPort);
                // Same GoodCRC rule as TC_10_3_1: the window runs from the tester's SVID ACK stop
                // to the Discover Modes request's start, with a 195 µs limit.
                PDMessage VDM_CRC_Res = objHelper.DP_ALT_Get_PDMessage(MsgList, GoodCRC, SOP_TYPE.SOP, null, VDM_SVID_ACK_Frm_Tstr.dStopTime, dPDiscoverModePkt.dStartTime);
                if (VDM_CRC_Res == null)
                {
                    testObj.UpdateTestResult(TestResult.Fail);
                    testObj.UpdateTestDesc("UUT did not send a GoodCRc messege in response to the Discover SVIDs response from the tester");
                }
                else if (0.000195 < (VDM_CRC_Res.dStartTime - VDM_SVID_ACK_Frm_Tstr.dStopTime))
                {
                    testObj.MapPacketDetails(VDM_CRC_Res, testObj);
                    testObj.UpdateTestResult(TestResult.Fail);
                    testObj.UpdateTestDesc("GoodCRc messege not sent with in 195usec");
                }
                testObj.UpdateTestResult(TestResult.Pass);
            }
            catch (Exception e)
            {
                testObj.UpdateTestResult(TestResult.Error);
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "DisplayportTestEngine -> TC_10_3_4() " + e, DebLogIdentifier.C);
            }
        }
        /// <summary>
        /// Mirror of TC_10_3_11 for a refused entry. After the same bring-up and discovery checks,
        /// the tester must answer the UUT's Enter Mode with a NAK; a missing NAK is Error. The UUT
        /// must then send no Status Update anywhere in the list. The expected Discover Modes ACK
        /// model is the same fixed set.
        /// </summary>
        public void TC_10_3_12_Enter_Mode_Sequence_NAK(PDTestResult testObj, List<PDMessage> MsgList)
        {
            try
            {
                TC_10_1_2_Bring_Up_Procedure_DFP(testObj, MsgList, false);
                if (testObj.TestResult != TestResult.Pass)
                    return;
                ValidateMsgSeq VDM_DiscId_Ack = new ValidateMsgSeq(VDM_CMD.VDM_Discover_Identity, VDM_CMD_Type.VDM_REQ, bTester: false, lCBLS: (int)SOP_TYPE.SOP, otherMsgType: MsgType.VDM);
                PDMessage VDM_DiscID_Ack = objHelper.Get_VDM_Message(MsgList, VDM_DiscId_Ack, SOP_TYPE.SOP);
                if (VDM_DiscID_Ack == null)
                {
                    testObj.UpdateTestResult(TestResult.Info);
                    testObj.UpdateTestDesc("UUT did not send a Discover ID Messege");
                    return;
                }
                ValidateMsgSeq VDM_SVID_Ack = new ValidateMsgSeq(VDM_CMD.VDM_Discover_SVID, VDM_CMD_Type.VDM_REQ, bTester: false, lCBLS: (int)SOP_TYPE.SOP, otherMsgType: MsgType.VDM);
                PDMessage VDM_SVID_Ack_Msg = objHelper.Get_VDM_Message(MsgList, VDM_SVID_Ack, SOP_TYPE.SOP);
                if (VDM_SVID_Ack_Msg == null)
                {
                    testObj.UpdateTestResult(TestResult.Info);
                    testObj.UpdateTestDesc("UUT did not send a Discover SVIDs Messege");
                    return;
                }
                testObj.MapPacketDetails(VDM_SVID_Ack_Msg, testObj);
                ValidateMsgSeq VDM_SVID_Req_Frm_Tester = new ValidateMsgSeq(VDM_CMD.VDM_Discover_SVID, VDM_CMD_Type.VDM_ACK, bTester: true, lCBLS: (int)SOP_TYPE.SOP, otherMsgType: MsgType.VDM);
                PDMessage VDM_SVID_ACK_Frm_Tstr = objHelper.Get_VDM_Message(MsgList, VDM_SVID_Req_Frm_Tester, SOP_TYPE.SOP);
                if (VDM_SVID_ACK_Frm_Tstr == null)
                {
                    testObj.UpdateTestResult(TestResult.Error);
                    testObj.UpdateTestDesc("Tester did not respond to Discover SVIDs Messege");
                    return;
                }
                testObj.MapPacketDetails(VDM_SVID_ACK_Frm_Tstr, testObj);

                bool displayPortSVIDFound = false;
                double lastSVIDStopTime = VDM_SVID_Ack_Msg.dStopTime;
                PDMessage dPDiscoverModePkt = null;
                ValidateMsgSeq Discover_Modes = new ValidateMsgSeq(VDM_CMD.VDM_Discover_MODE, VDM_CMD_Type.VDM_REQ, bTester: false, lCBLS: (int)SOP_TYPE.SOP, otherMsgType: MsgType.VDM);
                dPDiscoverModePkt = objHelper.DP_ALT_Get_VDM_Message(MsgList, Discover_Modes, SOP_TYPE.SOP, null, lastSVIDStopTime, double.MaxValue);
                if (dPDiscoverModePkt == null)
                {
                    testObj.UpdateTestResult(TestResult.Fail);
                    testObj.UpdateTestDesc("UUT did not send a Displayport Discover Mode Messege ");
                    return;
                }
                // Same 100 ms limit from the tester's SVID ACK stop as TC_10_3_11. When it is
                // exceeded, the Enter Mode steps are skipped, but the GoodCRC check still runs.
                if (0.1 < (dPDiscoverModePkt.dStartTime - VDM_SVID_ACK_Frm_Tstr.dStopTime))
                {
                    testObj.UpdateTestResult(TestResult.Fail);
                    testObj.UpdateTestDesc("Discover Mode messege not sent with in 100ms");
                }
                else
                {
                    displayPortSVIDFound = true;
                    ValidateMsgSeq Discover_Modes_Ack_ = new ValidateMsgSeq(VDM_CMD.VDM_Discover_MODE, VDM_CMD_Type.VDM_ACK, bTester: true,
                        lCBLS: (int)SOP_TYPE.SOP, otherMsgType: MsgType.VDM);
                    PDMessage discovceryModeAckPkt= objHelper.DP_ALT_Get_VDM_Message(MsgList, Discover_Modes_Ack_, SOP_TYPE.SOP, null, dPDiscoverModePkt.dStopTime, double.MaxValue);
                    if (discovceryModeAckPkt != null)
                    {
                        var pdHelp = new USBPD_Rev2.PDValidationHelper(objConfigHelp);
                        DisplayPortTests.VDMFieldsDataModel dpDiscModeFields = new DisplayPortTests.VDMFieldsDataModel()
                        {
                            PortCapability = new List<int>() { 1 },
                            DpSignal = new List<int>() { 1 },
                            RecepIndication = new List<int>() { 1 },
                            USB2_Signaling = new List<int>() { 1 },
                            DfpdPinAssignment = new List<int> { 0 },
                            UfpdPinAssignment = new List<int>() { 28 },
                            DpamVersion = new List<int>() { 1 }
                        };
                        dpDiscModeFields.isDiscMode = true;
                        PDTestResult discModeAckMsgTestRes = new PDTestResult(String.Format("Param Check - Discover Modes ACK at protcol index {0}", dPDiscoverModePkt.ActualGlobalIndex), "");
                        pdHelp.Validate_Tester_SOP_Discover_Mode_Configuration(discModeAckMsgTestRes, discovceryModeAckPkt, dpDiscModeFields, true, true);
                        if (discModeAckMsgTestRes.TestResult != TestResult.Pass)
                            testObj.AddTest(discModeAckMsgTestRes);
                        
                        ValidateMsgSeq EnterModeAck = new ValidateMsgSeq(VDM_CMD.VDM_Enter_MODE, VDM_CMD_Type.VDM_REQ, bTester: false, lCBLS: (int)SOP_TYPE.SOP, otherMsgType: MsgType.VDM);
                        PDMessage DP_EnterMode_Ack = objHelper.DP_ALT_Get_VDM_Message(MsgList, EnterModeAck, SOP_TYPE.SOP, null,discovceryModeAckPkt.dStopTime, double.MaxValue);
                        if (DP_EnterMode_Ack != null)
                        {
                            ValidateMsgSeq EnterModeNAk = new ValidateMsgSeq(VDM_CMD.VDM_Enter_MODE, VDM_CMD_Type.VDM_NAK, bTester: true, lCBLS: (int)SOP_TYPE.SOP, otherMsgType: MsgType.VDM);
                            // The NAK search opens at the UUT Enter Mode request's stop. Only a
                            // tester-sent NAK matches.
                            PDMessage DP_EnterMode_Nak = objHelper.DP_ALT_Get_VDM_Message(MsgList, EnterModeNAk, SOP_TYPE.SOP, null, DP_EnterMode_Ack.dStopTime, double.MaxValue);
                            if (DP_EnterMode_Nak == null)
                            {
                                testObj.UpdateTestResult(TestResult.Error);
                                testObj.UpdateTestDesc("Tester failed to send Enter Mode NAK command");
                            }
                            else
                            {
                                ValidateMsgSeq StatUpdate = new ValidateMsgSeq(VDM_CMD.VDM_Status_Update, VDM_CMD_Type.VDM_REQ, bTester: false,
                                    lCBLS: (int)SOP_TYPE.SOP, otherMsgType: MsgType.VDM);
                                // As in TC_10_3_11, a UUT Status Update anywhere in the list is
                                // matched, whether it lies before or after the NAK.
                                PDMessage StatusUpdateUFP = objHelper.Get_VDM_Message(MsgList, StatUpdate, SOP_TYPE.SOP);
                                if (StatusUpdateUFP != null)
                                {
                                    testObj.MapPacketDetails(StatusUpdateUFP, testObj);
                                    testObj.UpdateTestResult(TestResult.Fail);
                                    testObj.UpdateTestDesc("UUT sent a Status Update Command");
                                }
                                testObj.UpdateTestResult(TestResult.Pass);
                            }
                        }
                        else
                        {
                            testObj.UpdateTestResult(TestResult.Fail);
                            testObj.UpdateTestDesc("UUT failed to send a Enter Mode");
                            return;
                        }
                    }
                    else
                    {
                        testObj.UpdateTestResult(TestResult.Error);
                        testObj.UpdateTestDesc(String.Format("Tester failed to respond with Discover Modes ACK for the Discover Modes from UUT at the protocol index {0}", dPDiscoverModePkt.ActualGlobalIndex));
                    }
                }
                if (dPDiscoverModePkt != null)
                {
                    testObj.MapPacketDetails(dPDiscoverModePkt, testObj);
                }
                ValidateMsgSeq GoodCRC = new ValidateMsgSeq(MsgType.GoodCRc, bTester: false, lCBLS: (int)SOP_TYPE.SOP, headerExt: MsgTypeSec.DisplayPort);
                // GoodCRC window and 195 µs limit as in TC_10_3_11, measured from the tester's
                // SVID ACK stop.
                PDMessage VDM_CRC_Res = objHelper.DP_ALT_Get_PDMessage(MsgList, GoodCRC, SOP_TYPE.SOP, null, VDM_SVID_ACK_Frm_Tstr.dStopTime, dPDiscoverModePkt.dStartTime);
                if (VDM_CRC_Res == null)
                {
                    testObj.UpdateTestResult(TestResult.Fail);
                    testObj.UpdateTestDesc("UUT did not send a GoodCRc messege in response to the Discover SVIDs response from the tester");
                }
                else if (0.000195 < (VDM_CRC_Res.dStartTime - VDM_SVID_ACK_Frm_Tstr.dStopTime))
                {
                    testObj.MapPacketDetails(VDM_CRC_Res, testObj);
                    testObj.UpdateTestResult(TestResult.Fail);
                    testObj.UpdateTestDesc("GoodCRc messege not sent with in 195usec");
                }
                testObj.UpdateTestResult(TestResult.Pass);
            }
            catch (Exception e)
            {
                testObj.UpdateTestResult(TestResult.Error);
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "DisplayportTestEngine -> TC_10_3_3() " + e, DebLogIdentifier.C);
            }
        }
        /// <summary>
        /// Builds on TC_10_3_14 (bring-up, tester Enter Mode ACK, UUT Status Update within 1 s),
        /// then checks the tester's side and the UUT's configuration around a tester Attention. The
        /// tester's Status Update ACK must report connected, HPD, IRQ and NO_DPAM_SUSPEND all 0.
        /// The tester's Attention must report DP_Sink_enabled with HPD State 1. The UUT must not
        /// select configuration 1 or 2 before the Attention, must GoodCRC it, and must select 2 in
        /// any later Configure. Tester-side mismatches give Error; UUT-side ones give Fail.
        /// </summary>
        public void TC_10_3_13_DisplayPort_Not_Connected(PDTestResult testObj, List<PDMessage> MsgList)
        {
            try
            {
                // TC_10_3_14 writes its own result to testObj. Only its Pass lets this test
                // continue.
                TC_10_3_14_Status_Update(testObj, MsgList);
                if (testObj.TestResult != TestResult.Pass)
                    return;
                ValidateMsgSeq StatUpdateAck = new ValidateMsgSeq(VDM_CMD.VDM_Status_Update, VDM_CMD_Type.VDM_ACK, bTester: true,
                    lCBLS: (int)SOP_TYPE.SOP, otherMsgType: MsgType.VDM);
                // This is the first tester Status Update ACK in the list. It is not bound in time
                // to the UUT Status Update that TC_10_3_14 found.
                PDMessage VDM_StatUpdateAck = objHelper.Get_VDM_Message(MsgList, StatUpdateAck, SOP_TYPE.SOP);
                if (VDM_StatUpdateAck == null)
                {
                    testObj.UpdateTestResult(TestResult.Error);
                    testObj.UpdateTestDesc("Tester did not send a Status ACK messege");
                    return;
                }
                testObj.MapPacketDetails(VDM_StatUpdateAck, testObj);
                PDOElement tstObj = new PDOElement();
                // Each field must be readable and equal 0. An unreadable field is Error, like a
                // wrong value, because both point at the tester's message rather than the UUT.
                if (UsbPDHelper.TryGetHeaderMsgElement(VDM_StatUpdateAck.PdoList[1], PDOEnum.DP_Src_Snk_Connected, out tstObj))
                {
                    if (tstObj.ParamValue != 0)
                    {
                        testObj.UpdateTestResult(TestResult.Error);
                        testObj.UpdateTestDesc("Tester sent a Status ACK messege with invalid value in the DFP_D/UFP_D field");
                        return;
                    }
                }
                else
                {
                    testObj.UpdateTestResult(TestResult.Error);
                    testObj.UpdateTestDesc("Unable to read the DFP_D/UFP_D field in Status ACK messege");
                    return;
                }
                // tstObj is reused as the out target for every field read, so each read replaces
                // the previous element.
                if (UsbPDHelper.TryGetHeaderMsgElement(VDM_StatUpdateAck.PdoList[1], PDOEnum.DP_HPD_State, out tstObj))
                {
                    if (tstObj.ParamValue != 0)
                    {
                        testObj.UpdateTestResult(TestResult.Error);
                        testObj.UpdateTestDesc("Tester sent a Status ACK messege with invalid value in the HPD State field");
                        return;
                    }
                }
                else
                {
                    testObj.UpdateTestResult(TestResult.Error);
                    testObj.UpdateTestDesc("Unable to read the HPD State field in Status ACK messege");
                    return;
                }
                if (UsbPDHelper.TryGetHeaderMsgElement(VDM_StatUpdateAck.PdoList[1], PDOEnum.DP_HPD_IRQ, out tstObj))
                {
                    if (tstObj.ParamValue != 0)
                    {
                        testObj.UpdateTestResult(TestResult.Error);
                        testObj.UpdateTestDesc("Tester sent a Status ACK messege with invalid value in the IRQ HPD field");
                        return;
                    }
                }
                else
                {
                    testObj.UpdateTestResult(TestResult.Error);
                    testObj.UpdateTestDesc("Unable to read the IRQ HPD field in Status ACK messege");
                    return;
                }
                if (UsbPDHelper.TryGetHeaderMsgElement(VDM_StatUpdateAck.PdoList[1], PDOEnum.DP_NO_DPAM_SUSPEND, out tstObj))
                {
                    if (tstObj.ParamValue != 0)
                    {
                        testObj.UpdateTestResult(TestResult.Error);
                        testObj.UpdateTestDesc("Tester sent a Status ACK messege with invalid value in the NO_DPAM_SUSPEND field");
                        return;
                    }
                }
                else
                {
                    testObj.UpdateTestResult(TestResult.Error);
                    testObj.UpdateTestDesc("Unable to read the NO_DPAM_SUSPEND field in Status ACK messege");
                    return;
                }
                ValidateMsgSeq Attention = new ValidateMsgSeq(VDM_CMD.VDM_Attention, VDM_CMD_Type.VDM_REQ, bTester: true, lCBLS: (int)SOP_TYPE.SOP, otherMsgType: MsgType.VDM);
                PDMessage VDM_Attention = objHelper.Get_VDM_Message(MsgList, Attention, SOP_TYPE.SOP);
                if (VDM_Attention == null)
                {
                    testObj.UpdateTestResult(TestResult.Error);
                    testObj.UpdateTestDesc("Tester did not send a Attention messege");
                    return;
                }
                // Expected Attention content: connected equal to DP_Sink_enabled, HPD State 1, HPD
                // IRQ 0 and NO_DPAM_SUSPEND 0. Any difference, or an unreadable field, is Error.
                if (UsbPDHelper.TryGetHeaderMsgElement(VDM_Attention.PdoList[1], PDOEnum.DP_Src_Snk_Connected, out tstObj))
                {
                    if (tstObj.ParamValue != (uint)DisplayPortTests.Status_DPSrc_Snk_Connected.DP_Sink_enabled)
                    {
                        testObj.UpdateTestResult(TestResult.Error);
                        testObj.UpdateTestDesc("Tester sent a Attention messege with invalid value in the DFP_D/UFP_D field");
                        return;
                    }
                }
                else
                {
                    testObj.UpdateTestResult(TestResult.Error);
                    testObj.UpdateTestDesc("Unable to read the DFP_D/UFP_D field in Attention messege");
                    return;
                }
                if (UsbPDHelper.TryGetHeaderMsgElement(VDM_Attention.PdoList[1], PDOEnum.DP_HPD_State, out tstObj))
                {
                    if (tstObj.ParamValue != 1)
                    {
                        testObj.UpdateTestResult(TestResult.Error);
                        testObj.UpdateTestDesc("Tester sent a Attention messege with invalid value in the HPD State field");
                        return;
                    }
                }
                else
                {
                    testObj.UpdateTestResult(TestResult.Error);
                    testObj.UpdateTestDesc("Unable to read the HPD State field in Attention messege");
                    return;
                }
                if (UsbPDHelper.TryGetHeaderMsgElement(VDM_Attention.PdoList[1], PDOEnum.DP_HPD_IRQ, out tstObj))
                {
                    if (tstObj.ParamValue != 0)
                    {
                        testObj.UpdateTestResult(TestResult.Error);
                        testObj.UpdateTestDesc("Tester sent a Attention messege with invalid value in the IRQ HPD field");
                        return;
                    }
                }
                else
                {
                    testObj.UpdateTestResult(TestResult.Error);
                    testObj.UpdateTestDesc("Unable to read the IRQ HPD field in Attention messege");
                    return;
                }
                if (UsbPDHelper.TryGetHeaderMsgElement(VDM_Attention.PdoList[1], PDOEnum.DP_NO_DPAM_SUSPEND, out tstObj))
                {
                    if (tstObj.ParamValue != 0)
                    {
                        testObj.UpdateTestResult(TestResult.Error);
                        testObj.UpdateTestDesc("Tester sent a Attention messege with invalid value in the NO_DPAM_SUSPEND field");
                        return;
                    }
                }
                else
                {
                    testObj.UpdateTestResult(TestResult.Error);
                    testObj.UpdateTestDesc("Unable to read the NO_DPAM_SUSPEND field in Attention messege");
                    return;
                }
                testObj.MapPacketDetails(VDM_Attention, testObj);
                ValidateMsgSeq DP_CfgReq = new ValidateMsgSeq(VDM_CMD.VDM_DP_Config, VDM_CMD_Type.VDM_REQ, bTester: false, lCBLS: (int)SOP_TYPE.SOP, otherMsgType: MsgType.VDM);
                // The window runs from 0 up to the Attention start. A UUT Configure in that window
                // must not select 1 or 2; 0 or 3 passes this check. With no Configure in the
                // window, the check is skipped.
                PDMessage DPCfg_Rec = objHelper.DP_ALT_Get_VDM_Message(MsgList, DP_CfgReq, SOP_TYPE.SOP, null, 0,VDM_Attention.dStartTime);
                if (DPCfg_Rec != null)
                {
                    testObj.MapPacketDetails(DPCfg_Rec, testObj);
                    if (UsbPDHelper.TryGetHeaderMsgElement(DPCfg_Rec.PdoList[1], PDOEnum.DP_Select_Configuration, out tstObj))
                    {
                        if (tstObj.ParamValue == 0x01 || tstObj.ParamValue == 0x02)
                        {
                            testObj.UpdateTestResult(TestResult.Fail);
                            testObj.UpdateTestDesc("UUT sent a Configure command with Select Configuration field (bits 1:0) = UFP_U as DFP_D or UFP_U as UFP_D.");
                            return;
                        }
                    }
                    else
                    {
                        testObj.UpdateTestResult(TestResult.Error);
                        testObj.UpdateTestDesc("Unable to read the Select Configuration field in Configure command");
                        return;
                    }
                }
                ValidateMsgSeq GoodCRC = new ValidateMsgSeq(MsgType.GoodCRc, bTester: false, lCBLS: (int)SOP_TYPE.SOP, headerExt: MsgTypeSec.DisplayPort);
                // The window is open-ended after the Attention stop. Unlike the other GoodCRC
                // checks, no 195 µs limit is applied here, only presence.
                PDMessage VDM_CRC_Res = objHelper.DP_ALT_Get_PDMessage(MsgList, GoodCRC, SOP_TYPE.SOP, null, VDM_Attention.dStopTime, double.MaxValue);
                if (VDM_CRC_Res == null)
                {
                    testObj.UpdateTestResult(TestResult.Fail);
                    testObj.UpdateTestDesc("UUT did not send a GoodCRc messege in response to the Attention messege from the tester");
                    return;
                }
                testObj.MapPacketDetails(VDM_CRC_Res, testObj);
 
                DP_CfgReq = new ValidateMsgSeq(VDM_CMD.VDM_DP_Config, VDM_CMD_Type.VDM_REQ, bTester: false, lCBLS: (int)SOP_TYPE.SOP, otherMsgType: MsgType.VDM);
                // The second Configure search opens at the Attention start. With no Configure the
                // test still passes, but a Configure that is present must select 2, which the
                // failure text names UFP_U as UFP_D.
                DPCfg_Rec = objHelper.DP_ALT_Get_VDM_Message(MsgList, DP_CfgReq, SOP_TYPE.SOP, null, VDM_Attention.dStartTime, double.MaxValue);
                if (DPCfg_Rec != null)
                {
                    testObj.MapPacketDetails(DPCfg_Rec, testObj);
                    if (UsbPDHelper.TryGetHeaderMsgElement(DPCfg_Rec.PdoList[1], PDOEnum.DP_Select_Configuration, out tstObj))
                    {
                        if (tstObj.ParamValue != 0x02)
                        {
                            testObj.UpdateTestResult(TestResult.Fail);
                            testObj.UpdateTestDesc("UUT did not send a Configure command with Select Configuration field set to UFP_U as UFP_D.");
                            return;
                        }
                    }
                    else
                    {
                        testObj.UpdateTestResult(TestResult.Error);
                        testObj.UpdateTestDesc("Unable to read the Select Configuration field in Configure command");
                        return;
                    }
                }    
                testObj.UpdateTestResult(TestResult.Pass);
            }
            catch (Exception e)
            {
                testObj.UpdateTestResult(TestResult.Error);
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "DisplayportTestEngine -> TC_10_3_5() " + e, DebLogIdentifier.C);
            }
        }
        /// <summary>
        /// Runs the DFP bring-up with payload validation against a fixed expected model. It then
        /// needs the tester's Enter Mode ACK and a UUT Status Update that starts within 1 s of that
        /// ACK's stop. TC_10_3_13 uses it as its first stage.
        /// </summary>
        public void TC_10_3_14_Status_Update(PDTestResult testObj, List<PDMessage> MsgList)
        {
            try
            {
                // Same expected values as the model in TC_10_3_11. DpamVersion {1} matches what
                // GetDPAMVesrionValue records for a 2.1 decision.
                DisplayPortTests.VDMFieldsDataModel vdmDpDiscoverModeDataTester = new DisplayPortTests.VDMFieldsDataModel()
                {
                    PortCapability = new List<int>() { 1 },
                    DpSignal = new List<int>() { 1 },
                    RecepIndication = new List<int>() { 1 },
                    USB2_Signaling = new List<int>() { 1 },
                    DfpdPinAssignment = new List<int> { 0 },
                    UfpdPinAssignment = new List<int>() { 28 },
                    DpamVersion = new List<int>() { 1 }
                };
                TC_10_1_2_Bring_Up_Procedure_DFP(testObj, MsgList, true, vdmDpDiscoverModeDataTester);
                if (testObj.TestResult != TestResult.Pass)
                    return;
                ValidateMsgSeq EnterModeAck = new ValidateMsgSeq(VDM_CMD.VDM_Enter_MODE, VDM_CMD_Type.VDM_ACK, bTester: true, lCBLS: (int)SOP_TYPE.SOP, otherMsgType: MsgType.VDM);
                // Both this ACK and the Status Update below are the first such messages in the
                // list and are not searched relative to each other. Only the gap between them is
                // checked.
                PDMessage DFP_EnterMode_Ack = objHelper.Get_VDM_Message(MsgList, EnterModeAck, SOP_TYPE.SOP);
                if (DFP_EnterMode_Ack == null)
                {
                    testObj.UpdateTestResult(TestResult.Error);
                    testObj.UpdateTestDesc("Tester did not send a Displayport Enter Mode ACK Messege");
                    return;
                }
                testObj.MapPacketDetails(DFP_EnterMode_Ack, testObj);
                ValidateMsgSeq StatUpdate = new ValidateMsgSeq(VDM_CMD.VDM_Status_Update, VDM_CMD_Type.VDM_REQ, bTester: false,
                    lCBLS: (int)SOP_TYPE.SOP, otherMsgType: MsgType.VDM);
                PDMessage StatusUpdateUFP = objHelper.Get_VDM_Message(MsgList, StatUpdate, SOP_TYPE.SOP);
                if (StatusUpdateUFP == null)
                {
                    testObj.UpdateTestResult(TestResult.Fail);
                    testObj.UpdateTestDesc("UUT did not send a Status Update Command");
                    return;
                }
                // Example: ACK stop 5.0 s and Status Update start 5.6 s pass; a start of 6.2 s
                // fails and maps the late Status Update.
                if (1 < (StatusUpdateUFP.dStartTime - DFP_EnterMode_Ack.dStopTime))
                {
                    testObj.MapPacketDetails(StatusUpdateUFP, testObj);
                    testObj.UpdateTestResult(TestResult.Fail);
                    testObj.UpdateTestDesc("Status Update messege not sent with in 1 second");
                    return;
                }
                testObj.UpdateTestResult(TestResult.Pass);
            }
            catch (Exception e)
            {
                testObj.UpdateTestResult(TestResult.Error);
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "DisplayportTestEngine -> TC_10_3_14() " + e, DebLogIdentifier.C);
            }
        }
        /// <summary>
        /// Starts like TC_10_3_14, then follows a two-step status exchange. The UUT's first Status
        /// Update and the tester's Status Update ACK must both report
        /// Both_DFP_D_and_a_UFP_D_are_connected. The UUT's next Status Update, after that ACK, must
        /// report something else and start within 1 s of it. Most unmet expectations give Info;
        /// only the content of the second Status Update gives Fail. On the success path, nothing
        /// after the bring-up's Pass writes a result.
        /// </summary>
        public void TC_10_3_15_Status_Update_Port_Res(PDTestResult testObj, List<PDMessage> MsgList)
        {
            try
            {
                DisplayPortTests.VDMFieldsDataModel vdmDpDiscoverModeDataTester = new DisplayPortTests.VDMFieldsDataModel()
                {
                    PortCapability = new List<int>() { 1 },
                    DpSignal = new List<int>() { 1 },
                    RecepIndication = new List<int>() { 1 },
                    USB2_Signaling = new List<int>() { 1 },
                    DfpdPinAssignment = new List<int> { 0 },
                    UfpdPinAssignment = new List<int>() { 28 },
                    DpamVersion = new List<int>() { 1 }
                };
                TC_10_1_2_Bring_Up_Procedure_DFP(testObj, MsgList, true, vdmDpDiscoverModeDataTester);
                if (testObj.TestResult != TestResult.Pass)
                    return;
                ValidateMsgSeq EnterModeAck = new ValidateMsgSeq(VDM_CMD.VDM_Enter_MODE, VDM_CMD_Type.VDM_ACK, bTester: true, lCBLS: (int)SOP_TYPE.SOP, otherMsgType: MsgType.VDM);
                PDMessage DFP_EnterMode_Ack = objHelper.Get_VDM_Message(MsgList, EnterModeAck, SOP_TYPE.SOP);
                if (DFP_EnterMode_Ack == null)
                {
                    testObj.UpdateTestResult(TestResult.Error);
                    testObj.UpdateTestDesc("Tester did not send a Displayport Enter Mode ACK Messege");
                    return;
                }
                testObj.MapPacketDetails(DFP_EnterMode_Ack, testObj);
                ValidateMsgSeq StatUpdate = new ValidateMsgSeq(VDM_CMD.VDM_Status_Update, VDM_CMD_Type.VDM_REQ, bTester: false,
                    lCBLS: (int)SOP_TYPE.SOP, otherMsgType: MsgType.VDM);
                PDMessage StatusUpdateUFP = objHelper.Get_VDM_Message(MsgList, StatUpdate, SOP_TYPE.SOP);
                if (StatusUpdateUFP == null)
                {
                    testObj.UpdateTestResult(TestResult.Fail);
                    testObj.UpdateTestDesc("UUT did not send a Status Update Command");
                    return;
                }
                if (1 < (StatusUpdateUFP.dStartTime - DFP_EnterMode_Ack.dStopTime))
                {
                    testObj.MapPacketDetails(StatusUpdateUFP, testObj);
                    testObj.UpdateTestResult(TestResult.Fail);
                    testObj.UpdateTestDesc("Status Update messege not sent with in 1 second");
                    return;
                }
                testObj.MapPacketDetails(StatusUpdateUFP, testObj);
                PDOElement tstObj = new PDOElement();
                uint srcSnkConnected;
                // An unreadable connected field is handled like a wrong value, giving Info with
                // the same description.
                if (UsbPDHelper.TryGetHeaderMsgElement(StatusUpdateUFP.PdoList[1], PDOEnum.DP_Src_Snk_Connected, out tstObj))
                {
                    srcSnkConnected = tstObj.ParamValue;
                    if (srcSnkConnected != (uint)DisplayPortTests.Status_DPSrc_Snk_Connected.Both_DFP_D_and_a_UFP_D_are_connected)
                    {
                        testObj.UpdateTestResult(TestResult.Info);
                        testObj.UpdateTestDesc("UUT did not send a Status Command with the DFP_D/UFP_D fields set to both DFP_D and UFP_D");
                        return;
                    }
                }
                else
                {
                    testObj.UpdateTestResult(TestResult.Info);
                    testObj.UpdateTestDesc("UUT did not send a Status Command with the DFP_D/UFP_D fields set to both DFP_D and UFP_D");
                    return;
                }
                ValidateMsgSeq StatUpdateDft = new ValidateMsgSeq(VDM_CMD.VDM_Status_Update, VDM_CMD_Type.VDM_ACK, bTester: true,
                    lCBLS: (int)SOP_TYPE.SOP, otherMsgType: MsgType.VDM);
                PDMessage statusUpdateDFPRes = objHelper.Get_VDM_Message(MsgList, StatUpdateDft, SOP_TYPE.SOP);
                if (statusUpdateDFPRes == null)
                {
                    testObj.UpdateTestResult(TestResult.Error);
                    testObj.UpdateTestDesc("Tester did not send a Status Command with the DFP_D/UFP_D fields set to both DFP_D and UFP_D");
                    return;
                }
                testObj.MapPacketDetails(statusUpdateDFPRes, testObj);
                PDOElement tstDObj = new PDOElement();
                // If the tester's connected field cannot be read, this check is skipped and the
                // flow goes on to the second UUT Status Update.
                if (UsbPDHelper.TryGetHeaderMsgElement(statusUpdateDFPRes.PdoList[1], PDOEnum.DP_Src_Snk_Connected, out tstDObj))
                {
                    uint testerSrcSnkConnected;
                    testerSrcSnkConnected = tstDObj.ParamValue;
                    if (testerSrcSnkConnected != (uint)DisplayPortTests.Status_DPSrc_Snk_Connected.Both_DFP_D_and_a_UFP_D_are_connected)
                    {
                        testObj.UpdateTestResult(TestResult.Info);
                        testObj.UpdateTestDesc("UUT did not send a Status Command with the DFP_D/UFP_D fields set to both DFP_D and UFP_D");
                        return;
                    }
                }
                ValidateMsgSeq StatusUpdateAck = new ValidateMsgSeq(VDM_CMD.VDM_Status_Update, VDM_CMD_Type.VDM_REQ, bTester: false,
                    lCBLS: (int)SOP_TYPE.SOP, otherMsgType: MsgType.VDM);
                // VDM_StatusUpdate_Ack matches a UUT Status Update request (VDM_REQ, bTester
                // false), searched from the tester ACK's stop. It is therefore the UUT's next
                // status report.
                PDMessage VDM_StatusUpdate_Ack = objHelper.DP_ALT_Get_VDM_Message(MsgList, StatusUpdateAck, SOP_TYPE.SOP, null, statusUpdateDFPRes.dStopTime, double.MaxValue);
                if (VDM_StatusUpdate_Ack != null)
                {
                    tstObj = new PDOElement();
                    if (UsbPDHelper.TryGetHeaderMsgElement(VDM_StatusUpdate_Ack.PdoList[1], PDOEnum.DP_Src_Snk_Connected, out tstObj))
                    {
                        srcSnkConnected = tstObj.ParamValue;
                        if(srcSnkConnected == (uint)DisplayPortTests.Status_DPSrc_Snk_Connected.Both_DFP_D_and_a_UFP_D_are_connected)
                        {
                            testObj.UpdateTestResult(TestResult.Fail);
                            testObj.UpdateTestDesc("UUT sent a Status Command with the invalid value in DFP_D/UFP_D fields");
                            return;
                        }
                    }
                    else
                    {
                        testObj.UpdateTestResult(TestResult.Fail);
                        testObj.UpdateTestDesc("UUT sent a Status Command with the invalid value in DFP_D/UFP_D fields");
                        return;
                    }
                    // Example: tester ACK stop 7.0 s and second update start 7.4 s pass. A start
                    // of 8.3 s gives Info and maps the first Status Update packet, not the second.
                    if (1 < (VDM_StatusUpdate_Ack.dStartTime - statusUpdateDFPRes.dStopTime))
                    {
                        testObj.MapPacketDetails(StatusUpdateUFP, testObj);
                        testObj.UpdateTestResult(TestResult.Info);
                        testObj.UpdateTestDesc("Status Update messege not sent with in 1 second");
                        return;
                    }
                }
                else
                {
                    testObj.UpdateTestResult(TestResult.Info);
                    testObj.UpdateTestDesc("UUT did not send second Status Command");
                    return;
                }

            }
            catch (Exception e)
            {
                testObj.UpdateTestResult(TestResult.Error);
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "DisplayportTestEngine -> TC_10_3_7() " + e, DebLogIdentifier.C);
            }
        }
        /// <summary>
        /// Uses two captures. intialPdDecode is used for the bring-up, the tester's Enter Mode ACK
        /// and the UUT's Status Update. finalPdDecode is used to confirm that the UUT sends no
        /// Enter Mode request. A first Status Update reporting Both_DFP_D_and_a_UFP_D_are_connected
        /// ends the test as Info before the second capture is examined.
        /// </summary>
        public void TC_10_3_8_DP_Mode_Device_Not_Compatible(PDTestResult testObj, List<PDMessage> intialPdDecode, List<PDMessage> finalPdDecode)
        {
            try
            {
                // Called with default arguments, so no Discover Modes payload check runs during
                // this bring-up.
                TC_10_1_2_Bring_Up_Procedure_DFP(testObj, intialPdDecode);
                if (testObj.TestResult != TestResult.Pass)
                    return;
                ValidateMsgSeq EnterModeAck = new ValidateMsgSeq(VDM_CMD.VDM_Enter_MODE, VDM_CMD_Type.VDM_ACK, bTester: true,
                    lCBLS: (int)SOP_TYPE.SOP, otherMsgType: MsgType.VDM);
                PDMessage DFP_EnterMode_Ack = objHelper.Get_VDM_Message(intialPdDecode, EnterModeAck, SOP_TYPE.SOP);
                if (DFP_EnterMode_Ack == null)
                {
                    testObj.UpdateTestResult(TestResult.Error);
                    testObj.UpdateTestDesc("Tester did not send a Displayport Enter Mode ACK Messege");
                    return;
                }
                testObj.MapPacketDetails(DFP_EnterMode_Ack, testObj);
                ValidateMsgSeq StatUpdate = new ValidateMsgSeq(VDM_CMD.VDM_Status_Update, VDM_CMD_Type.VDM_REQ, bTester: false,
                    lCBLS: (int)SOP_TYPE.SOP, otherMsgType: MsgType.VDM);
                PDMessage StatusUpdateUFP = objHelper.Get_VDM_Message(intialPdDecode, StatUpdate, SOP_TYPE.SOP);
                if (StatusUpdateUFP == null)
                {
                    testObj.UpdateTestResult(TestResult.Fail);
                    testObj.UpdateTestDesc("UUT did not send a Status Update Command");
                    return;
                }
                if (1 < (StatusUpdateUFP.dStartTime - DFP_EnterMode_Ack.dStopTime))
                {
                    testObj.MapPacketDetails(StatusUpdateUFP, testObj);
                    testObj.UpdateTestResult(TestResult.Fail);
                    testObj.UpdateTestDesc("Status Update messege not sent with in 1 second");
                    return;
                }
                testObj.MapPacketDetails(StatusUpdateUFP, testObj);
                PDOElement tstObj = new PDOElement();
                // The return value of TryGetHeaderMsgElement is not checked here. ParamValue is
                // read from whatever element the out parameter holds.
                UsbPDHelper.TryGetHeaderMsgElement(StatusUpdateUFP.PdoList[1], PDOEnum.DP_Src_Snk_Connected, out tstObj);
                uint srcSnkConnected = tstObj.ParamValue;
                if (srcSnkConnected == (uint)DisplayPortTests.Status_DPSrc_Snk_Connected.Both_DFP_D_and_a_UFP_D_are_connected)
                {
                    testObj.UpdateTestResult(TestResult.Info);
                    testObj.UpdateTestDesc("UUT sent a Status Command with the DFP_D/UFP_D fields set to both DFP_D and UFP_D");
                    return;
                }
                // StatUpdateAck matches a UUT Enter Mode request (VDM_Enter_MODE, VDM_REQ, bTester
                // false). Any such request in finalPdDecode fails the test.
                ValidateMsgSeq StatUpdateAck = new ValidateMsgSeq(VDM_CMD.VDM_Enter_MODE, VDM_CMD_Type.VDM_REQ, bTester: false,
                    lCBLS: (int)SOP_TYPE.SOP, otherMsgType: MsgType.VDM);
                PDMessage VDM_StatUpdateAck = objHelper.Get_VDM_Message(finalPdDecode, StatUpdateAck, SOP_TYPE.SOP);
                if (VDM_StatUpdateAck != null)
                {
                    testObj.MapPacketDetails(VDM_StatUpdateAck, testObj);
                    testObj.UpdateTestResult(TestResult.Fail);
                    testObj.UpdateTestDesc("UUT sent a DisplayPort Enter Mode command.");
                    return;
                }
                testObj.UpdateTestResult(TestResult.Pass);
            }
            catch (Exception e)
            {
                testObj.UpdateTestResult(TestResult.Error);
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "DisplayportTestEngine -> TC_10_3_8() " + e, DebLogIdentifier.C);
            }
        }
        
        /// <summary>
        /// Checks the tester's Status Update ACK fields into a child result, then range-checks the
        /// fields of the UUT's Configure. isVDM2_1 selects the reserved-bit layout. Before 2.1,
        /// bits 31:16 must be 0. With 2.1, the cable UHBR13.5 and active-component fields are
        /// range-checked, and only bits 25:16 and bit 27 must be 0. The Configure checks each write
        /// to testObj in turn rather than returning early.
        /// </summary>
        public void TC_10_3_17_Field_Checks_DisplayPort_Configure(PDTestResult testObj, List<PDMessage> MsgList, bool isVDM2_1)
        {
            try
            {
                ValidateMsgSeq EnterModeAck = new ValidateMsgSeq(VDM_CMD.VDM_Enter_MODE, VDM_CMD_Type.VDM_ACK, bTester: true,
                    lCBLS: (int)SOP_TYPE.SOP, otherMsgType: MsgType.VDM);
                PDMessage DFP_EnterMode_Ack = objHelper.Get_VDM_Message(MsgList, EnterModeAck, SOP_TYPE.SOP);
                if (DFP_EnterMode_Ack == null)
                {
                    testObj.UpdateTestResult(TestResult.Error);
                    testObj.UpdateTestDesc("Tester did not send a Displayport Enter Mode ACK Messege");
                    return;
                }
                testObj.MapPacketDetails(DFP_EnterMode_Ack, testObj);
                ValidateMsgSeq StatUpdate = new ValidateMsgSeq(VDM_CMD.VDM_Status_Update, VDM_CMD_Type.VDM_REQ, bTester: false,
                    lCBLS: (int)SOP_TYPE.SOP, otherMsgType: MsgType.VDM);
                PDMessage StatusUpdateUFP = objHelper.Get_VDM_Message(MsgList, StatUpdate, SOP_TYPE.SOP);
                if (StatusUpdateUFP == null)
                {
                    testObj.UpdateTestResult(TestResult.Fail);
                    testObj.UpdateTestDesc("UUT did not send a Status Update Command");
                    return;
                }
                if (1 < (StatusUpdateUFP.dStartTime - DFP_EnterMode_Ack.dStopTime))
                {
                    testObj.MapPacketDetails(StatusUpdateUFP, testObj);
                    testObj.UpdateTestResult(TestResult.Fail);
                    testObj.UpdateTestDesc("Status Update messege not sent with in 1 second");
                    return;
                }

                ValidateMsgSeq sUpAckTester = new ValidateMsgSeq(VDM_CMD.VDM_Status_Update, VDM_CMD_Type.VDM_ACK, bTester: true,
                    lCBLS: (int)SOP_TYPE.SOP, otherMsgType: MsgType.VDM);
                // This is the first tester Status Update ACK in the list. It is not bound in time
                // to the UUT Status Update above.
                PDMessage sUpAckTesterPkt = objHelper.Get_VDM_Message(MsgList, sUpAckTester, SOP_TYPE.SOP);
                if (sUpAckTesterPkt == null)
                {
                    testObj.UpdateTestResult(TestResult.Error);
                    testObj.UpdateTestDesc("Tester did not send a Status Update ACK Messege");
                    return;
                }
                // Expected tester values: connected DP_Sink_enabled, Power Low 0, Enabled 1,
                // Multifunction Preferred 0, USB Configuration Request 0, Exit request 0, HPD
                // State 1, HPD IRQ 0 and NO_DPAM_SUSPEND 0. A mismatch is Error because the
                // message comes from the tester. Unreadable fields are skipped.
                PDTestResult testObj1 = new PDTestResult("Status Update ACK parameters check :", "");
                PDOElement tstObj = new PDOElement();
                if (UsbPDHelper.TryGetHeaderMsgElement(sUpAckTesterPkt.PdoList[1], PDOEnum.DP_Src_Snk_Connected, out tstObj))
                {
                    if (tstObj.ParamValue == (uint)DisplayPortTests.Status_DPSrc_Snk_Connected.DP_Sink_enabled)
                        testObj1.UpdateTestResult(TestResult.Pass);
                    else
                        testObj1.UpdateTestResult(TestResult.Error);
                    testObj1.UpdateTestDesc("DP Source/Sink Device Connected :" + tstObj.ParamValue.ToString());
                }
                if (UsbPDHelper.TryGetHeaderMsgElement(sUpAckTesterPkt.PdoList[1], PDOEnum.DP_Power_Low, out tstObj))
                {
                    if (tstObj.ParamValue == 0)
                        testObj1.UpdateTestResult(TestResult.Pass);
                    else
                        testObj1.UpdateTestResult(TestResult.Error);
                    testObj1.UpdateTestDesc("Power Low :" + tstObj.ParamValue.ToString());
                }
                if (UsbPDHelper.TryGetHeaderMsgElement(sUpAckTesterPkt.PdoList[1], PDOEnum.DP_Enabled, out tstObj))
                {
                    if (tstObj.ParamValue == 1)
                        testObj1.UpdateTestResult(TestResult.Pass);
                    else
                        testObj1.UpdateTestResult(TestResult.Error);
                    testObj1.UpdateTestDesc("Enabled :" + tstObj.ParamValue.ToString());
                }
                if (UsbPDHelper.TryGetHeaderMsgElement(sUpAckTesterPkt.PdoList[1], PDOEnum.DP_Multifunction_Preferred, out tstObj))
                {
                    if (tstObj.ParamValue == 0)
                    {
                        testObj1.UpdateTestResult(TestResult.Pass);
                    }
                    else
                    {
                        testObj1.UpdateTestResult(TestResult.Error);
                    }
                    testObj1.UpdateTestDesc(String.Format("Multi Function Preferred :{0} ", tstObj.ParamValue));
                }
                if (UsbPDHelper.TryGetHeaderMsgElement(sUpAckTesterPkt.PdoList[1], PDOEnum.DP_USB_Configuration_Request, out tstObj))
                {
                    if (tstObj.ParamValue == 0)
                        testObj1.UpdateTestResult(TestResult.Pass);
                    else
                        testObj1.UpdateTestResult(TestResult.Error);
                    testObj1.UpdateTestDesc("USB Configuration Request :" + tstObj.ParamValue.ToString());
                }
                if (UsbPDHelper.TryGetHeaderMsgElement(sUpAckTesterPkt.PdoList[1], PDOEnum.DP_Exit_DP_AltMode_Request, out tstObj))
                {
                    if (tstObj.ParamValue == 0)
                        testObj1.UpdateTestResult(TestResult.Pass);
                    else
                        testObj1.UpdateTestResult(TestResult.Error);
                    testObj1.UpdateTestDesc("Exit DisplayPort Alt Mode Request :" + tstObj.ParamValue.ToString());
                }
                if (UsbPDHelper.TryGetHeaderMsgElement(sUpAckTesterPkt.PdoList[1], PDOEnum.DP_HPD_State, out tstObj))
                {
                    if (tstObj.ParamValue == 1)
                        testObj1.UpdateTestResult(TestResult.Pass);
                    else
                        testObj1.UpdateTestResult(TestResult.Error);
                    testObj1.UpdateTestDesc("HPD State :" + tstObj.ParamValue.ToString());
                }
                if (UsbPDHelper.TryGetHeaderMsgElement(sUpAckTesterPkt.PdoList[1], PDOEnum.DP_HPD_IRQ, out tstObj))
                {
                    if (tstObj.ParamValue == 0)
                        testObj1.UpdateTestResult(TestResult.Pass);
                    else
                        testObj1.UpdateTestResult(TestResult.Error);
                    testObj1.UpdateTestDesc("HPD IRQ :" + tstObj.ParamValue.ToString());
                }
                if (UsbPDHelper.TryGetHeaderMsgElement(sUpAckTesterPkt.PdoList[1], PDOEnum.DP_NO_DPAM_SUSPEND, out tstObj))
                {
                    if (tstObj.ParamValue == 0)
                    {
                        testObj1.UpdateTestResult(TestResult.Pass);
                    }
                    else
                    {
                        testObj1.UpdateTestResult(TestResult.Error);
                    }
                    testObj1.UpdateTestDesc("NO DPAM SUSPEND :" + tstObj.ParamValue.ToString());
                }

                testObj.AddTest(testObj1);
                testObj.MapPacketDetails(sUpAckTesterPkt, testObj);

                ValidateMsgSeq dpConfigTester = new ValidateMsgSeq(VDM_CMD.VDM_DP_Config, VDM_CMD_Type.VDM_REQ, bTester: false,
                    lCBLS: (int)SOP_TYPE.SOP, otherMsgType: MsgType.VDM);
                // The UUT Configure is taken from anywhere in the list. Its 1 s limit is measured
                // from the tester's Status Update ACK stop, not from the UUT's Status Update.
                PDMessage dpConfigTesterPkt = objHelper.Get_VDM_Message(MsgList, dpConfigTester, SOP_TYPE.SOP);
                if (dpConfigTesterPkt == null)
                {
                    testObj.UpdateTestResult(TestResult.Info);
                    testObj.UpdateTestDesc("UUT did not send a Configure messege");
                    return;
                }
                if (1 < (dpConfigTesterPkt.dStartTime - sUpAckTesterPkt.dStopTime))
                {
                    testObj.MapPacketDetails(dpConfigTesterPkt, testObj);
                    testObj.UpdateTestResult(TestResult.Fail);
                    testObj.UpdateTestDesc("Configure messege not sent with in 1 second");
                    return;
                }
                testObj.MapPacketDetails(dpConfigTesterPkt, testObj);
                tstObj = new PDOElement();
                uint selectConfiguration;
                // Return values are not checked for these reads; each field value is taken
                // straight from the out parameter.
                UsbPDHelper.TryGetHeaderMsgElement(dpConfigTesterPkt.PdoList[1], PDOEnum.DP_Select_Configuration, out tstObj);
                selectConfiguration = tstObj.ParamValue;
                uint signalingForTransport;

                PDOElement tstObj1 = new PDOElement();
                UsbPDHelper.TryGetHeaderMsgElement(dpConfigTesterPkt.PdoList[1], PDOEnum.DP_Signaling_for_Transport, out tstObj1);
                signalingForTransport = tstObj1.ParamValue;
                PDOElement tstObj2 = new PDOElement();
                UsbPDHelper.TryGetHeaderMsgElement(dpConfigTesterPkt.PdoList[1], PDOEnum.DP_PinAssignments, out tstObj2);
                uint pinAssignments = tstObj2.ParamValue;
                PDOElement tstObj5 = new PDOElement();
                UsbPDHelper.TryGetHeaderMsgElement(dpConfigTesterPkt.PdoList[1], PDOEnum.DP_UFPD_PinAssignment, out tstObj5);
                uint ufpPinAssignment = tstObj5.ParamValue;
                // 0xC0 keeps reserved bits 7:6. 0xFFFF0000 keeps bits 31:16 for the pre-2.1 check.
                // 0x03FF0000 keeps bits 25:16. The >>27 &1 term reads bit 27, as the message
                // below names.
                uint reservedBits7to6 = (dpConfigTesterPkt.PdoList[1].PdoRawData & 0xC0);
                uint bits31to16 = (dpConfigTesterPkt.PdoList[1].PdoRawData & 0xFFFF0000);
                uint bits25to16 = (dpConfigTesterPkt.PdoList[1].PdoRawData & 0x03FF0000);
                uint bit27 = ((dpConfigTesterPkt.PdoList[1].PdoRawData >> 27) & 1);
                
                // Select Configuration 3 is the only value rejected here; 0, 1 and 2 pass this
                // check.
                if (selectConfiguration == 3)
                {
                    testObj.UpdateTestResult(TestResult.Fail);
                    testObj.UpdateTestDesc("Invalid value in Select Configuration (bits 1:0) in the Configure Command sent by UUT");
                }
                // Signaling for Transport passes only for 1, 2, 3 or 7. The value 0 and all others
                // fail, whatever configuration is selected.
                switch (signalingForTransport)
                {
                    case 0x01:
                    case 0x02:
                    case 0x03:
                    case 0x07:
                        testObj.UpdateTestResult(TestResult.Pass);
                        break;
                    default:
                        testObj.UpdateTestResult(TestResult.Fail);
                        testObj.UpdateTestDesc("Invalid value in Signaling for Transport of DisplayPort Protocol (bits 5:2) in the Configure Command sent by UUT");
                        break;
                }
                if (selectConfiguration == 1 || selectConfiguration == 2)
                {
                    if (signalingForTransport == 0)
                    {
                        testObj.UpdateTestResult(TestResult.Fail);
                        testObj.UpdateTestDesc("Invalid value in Signaling for Transport of DisplayPort Protocol (bits 5:2) in the Configure Command sent by UUT");
                    }
                }
                // The UFP pin assignment must be 0 or exactly one of bits 0 to 5. Example: 0x04
                // passes, while 0x0C (two bits set) or 0x40 (bit 6) fails.
                switch (ufpPinAssignment)
                {
                    case 0x00:
                    case 0x01:
                    case 0x02:
                    case 0x04:
                    case 0x08:
                    case 0x10:
                    case 0x20:
                        break;
                    default:
                        testObj.UpdateTestResult(TestResult.Fail);
                        testObj.UpdateTestDesc("Invalid value in Configure UFP_U Pin Assignment (bits 15:8) in the Configure Command sent by UUT");
                        break;
                }
                // Example: raw 0x00000446 gives 0x446 & 0xC0 = 0x40, which is not 0, so the test
                // fails.
                if (reservedBits7to6 != 0)
                {
                    testObj.UpdateTestResult(TestResult.Fail);
                    testObj.UpdateTestDesc("Bits 7:6 are not all cleared to 0s (RESERVED)");
                }
                // Example: raw 0x00040C06 gives bits31to16 = 0x00040000, which fails before 2.1;
                // under 2.1, bits25to16 is also 0x00040000 and fails. Raw 0x08000C06 passes the
                // bits 25:16 test but fails the bit 27 test under 2.1, and it fails the pre-2.1
                // test.
                if (!isVDM2_1)
                {
                    if (bits31to16 != 0)
                    {
                        testObj.UpdateTestResult(TestResult.Fail);
                        testObj.UpdateTestDesc("Bits 31:16 are not all cleared to 0s (RESERVED)");
                    }
                }
                else
                {
                    PDOElement tstObj3 = new PDOElement();
                    // Read through the out parameter without checking the return. UHBR13.5 accepts
                    // 0 or 1, and Active Component below accepts 0 to 3.
                    UsbPDHelper.TryGetHeaderMsgElement(dpConfigTesterPkt.PdoList[1], PDOEnum.DP_Cable_UHBR13_5_Support, out tstObj3);
                    if (tstObj3.ParamValue == 0 || tstObj3.ParamValue == 1)
                    {
                        testObj.UpdateTestResult(TestResult.Pass);
                    }
                    else
                    {
                        testObj.UpdateTestResult(TestResult.Fail);
                        testObj.UpdateTestDesc(String.Format("Cable UHBR13.5 is {0}", tstObj3.ParamValue));
                    }
                    PDOElement tstObj4 = new PDOElement();
                    UsbPDHelper.TryGetHeaderMsgElement(dpConfigTesterPkt.PdoList[1], PDOEnum.DP_Cable_Active_Component, out tstObj4);
                    if(tstObj4.ParamValue == 0 || tstObj4.ParamValue == 1 || tstObj4.ParamValue == 2 || tstObj4.ParamValue == 3)
                    {
                        testObj.UpdateTestResult(TestResult.Pass);
                    }
                    else
                    {
                        testObj.UpdateTestResult(TestResult.Fail);
                        testObj.UpdateTestDesc(String.Format("Cable Active Component is {0}", tstObj4.ParamValue));
                    }
                    if (bits25to16 != 0)
                    {
                        testObj.UpdateTestResult(TestResult.Fail);
                        testObj.UpdateTestDesc("Bits 25:16 are not all cleared to 0s (RESERVED)");
                    }
                    if (bit27 != 0)
                    {
                        testObj.UpdateTestResult(TestResult.Fail);
                        testObj.UpdateTestDesc("Bit 27 are not cleared to 0 (RESERVED)");
                    }
                }
                testObj.UpdateTestResult(TestResult.Pass);
            }
            catch (Exception e)
            {
                testObj.UpdateTestResult(TestResult.Error);
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "DisplayportTestEngine -> TC_10_3_9() " + e, DebLogIdentifier.C);
            }
        }
        /// <summary>
        /// Reports two Source Capabilities timings in the description only. The result is set to
        /// Pass first and stays Pass even when a capability message is missing; only an exception
        /// changes it, to Error. tFirstSourceCap is the first Source Capabilities stop minus
        /// TimeAtVBUS5V. tTypeCSendSourceCap is the second stop minus the first stop. Both are
        /// shown in ms with the "F" format.
        /// </summary>
        public void TC_10_3_12_tFirstSourceCap_and_tTypeCSendSourceCap(PDTestResult testObj, List<PDMessage> MsgList, double TimeAtVBUS5V)
        {
            try
            {
                testObj.UpdateTestResult(TestResult.Pass);
                string tvar = "";
                string time = "";
                
                ValidateMsgSeq SrcCaps1 = new ValidateMsgSeq(MsgType.Source_Capabilities, bTester: false, lCBLS: (int)SOP_TYPE.SOP, headerExt: MsgTypeSec.DisplayPort);
                PDMessage SrcCapPkt1 = objHelper.DP_ALT_Get_PDMessage(MsgList, SrcCaps1, SOP_TYPE.SOP);
                if (SrcCapPkt1 == null)
                {
                    testObj.UpdateTestDesc("No Source Capability Messege sent from UUT");
                    return;
                }
                testObj.MapPacketDetails(SrcCapPkt1, testObj);
                // Example: a stop time of 0.2453 s and TimeAtVBUS5V of 0.1000 s give 145.3 ms,
                // which "F" renders with two decimals as 145.30 in a culture using a dot.
                tvar = ((SrcCapPkt1.dStopTime - TimeAtVBUS5V)*1000).ToString("F");
                ValidateMsgSeq SrcCaps2 = new ValidateMsgSeq(MsgType.Source_Capabilities, bTester: false, lCBLS: (int)SOP_TYPE.SOP, headerExt: MsgTypeSec.DisplayPort);
                // The second search starts 50 ms after the first message's start, given as the
                // window start, so the first message cannot match again. Example: a first start of
                // 0.240 s moves the window to 0.290 s.
                PDMessage SrcCapPkt2 = objHelper.DP_ALT_Get_PDMessage(MsgList, SrcCaps2, SOP_TYPE.SOP, null, SrcCapPkt1.dStartTime + .05);
                if (SrcCapPkt2 == null)
                {
                    testObj.UpdateTestDesc("tFirstSourceCap = " + tvar + "ms and Second Source Capability Messege not sent from UUT");
                    return;
                }
                testObj.MapPacketDetails(SrcCapPkt2, testObj);
                // Stop-to-stop interval in ms. Example: stops of 0.2453 s and 0.3953 s give
                // 150.00.
                time = ((SrcCapPkt2.dStopTime - SrcCapPkt1.dStopTime )*1000).ToString("F");
                testObj.UpdateTestDesc("tFirstSourceCap = " + tvar + "ms and tTypeCSendSourceCap = " + time + "ms");
           }
            catch (Exception e)
            {
                testObj.UpdateTestResult(TestResult.Error);
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "DisplayportTestEngine -> TC_10_3_12() " + e, DebLogIdentifier.C);
            }
        }
        #endregion Section 10.3
        #region Helper Funcitons
        /// <summary>
        /// USBPD Messeges have to follow an Response - Request Sequence and in the below function we will be checking 
        /// if the messeges follows that sequence
        /// </summary>
        /// <param name="testObj">Global class Object where we will be logging the Testcase Results</param>
        /// <param name="MsgList">Total Deocded USB PD Packet List</param>
        /// <param name="testerPkt">The Messege sent by the tester</param>
        /// <param name="uutPkt">The reply sent by the UUT for the respective Messege from tester</param>
        public bool CheckMessegeSequence_UFP(PDTestResult testObj, List<PDMessage> MsgList, VDM_CMD testerPkt, VDM_CMD_Type testPktType, VDM_CMD uutPkt, VDM_CMD_Type uutPktType, bool checkCRC)
        {
            // Returns false when an exception is caught and logged, after recording Error.
            try
            {
                // The tester frame uses bTester !m_IsTesterMsg and the UUT frames use
                // m_IsTesterMsg. With the field false, this finds the first tester request in the
                // list, and then a UUT reply in a window opening at that request's start.
                ValidateMsgSeq Frame1 = new ValidateMsgSeq(testerPkt, testPktType, bTester: !m_IsTesterMsg, lCBLS: (int)SOP_TYPE.SOP, otherMsgType: MsgType.VDM);
                PDMessage TstrSrcStsRMsg = objHelper.Get_VDM_Message(MsgList, Frame1, SOP_TYPE.SOP);
                if (TstrSrcStsRMsg == null)
                {
                    testObj.UpdateTestResult(TestResult.Error);
                    testObj.UpdateTestDesc("Tester did not send a " + testerPkt.DeclaredName() + " messege");
                    return false;
                }
                //Check UUT's messege In Response to Tester's messege
                ValidateMsgSeq Frame2 = new ValidateMsgSeq(uutPkt, uutPktType, bTester: m_IsTesterMsg, lCBLS: (int)SOP_TYPE.SOP, otherMsgType: MsgType.VDM);
                // The reply's window opens at the tester request's start with no upper bound. The
                // timing below then measures from the request's stop.
                PDMessage UFPSrcStsMsg = objHelper.DP_ALT_Get_VDM_Message(MsgList, Frame2, SOP_TYPE.SOP, null, TstrSrcStsRMsg.dStartTime);
                if (UFPSrcStsMsg == null)
                {
                    testObj.UpdateTestResult(TestResult.Fail);
                    testObj.UpdateTestDesc("UUT did not send a response to " + uutPkt.DeclaredName() + " messege");
                    return false;
                }
                //Check the time taken by UUT to send the resposnse, should be less than 15ms ( no Message from UUT should take more than 15ms (tReceiverResponse)
                if (0.015 < (UFPSrcStsMsg.dStartTime - TstrSrcStsRMsg.dStopTime))
                {
                    testObj.UpdateTestResult(TestResult.Fail);
                    testObj.UpdateTestDesc(testerPkt.DeclaredName()+" messege not sent with in 15ms");
                    return false;
                }
                //Check if GoodCRC was sent with in 195us,i.e (tReceiverResponse - tTransitionTime) and GoodCRC is also a UUT messege
                ValidateMsgSeq GoodCRC1 = new ValidateMsgSeq(MsgType.GoodCRc, bTester: m_IsTesterMsg, lCBLS: (int)SOP_TYPE.SOP, headerExt: MsgTypeSec.DisplayPort);
                // GoodCRC must lie between the tester request and the UUT reply. The timing check
                // below measures it from the tester request's stop time.
                PDMessage GoodCRC = objHelper.DP_ALT_Get_PDMessage(MsgList, GoodCRC1, SOP_TYPE.SOP, null, TstrSrcStsRMsg.dStopTime, UFPSrcStsMsg.dStartTime);
                if (GoodCRC == null)
                {
                    testObj.UpdateTestResult(TestResult.Fail);
                    testObj.UpdateTestDesc("UUT did not send a GoodCRc messege in response to the " + testerPkt.DeclaredName() + " messege");
                    return false;
                }
                // Example: request stop 1.000000 s and GoodCRC start 1.000180 s give 180 µs, which
                // passes. At 1.000210 s it fails, and FormatTime shows the measured gap in msec.
                if (0.000195 < (GoodCRC.dStartTime - TstrSrcStsRMsg.dStopTime))
                {
                    testObj.UpdateTestResult(TestResult.Fail);
                    testObj.UpdateTestDesc("GoodCRc messege not sent with in 195usec, Measured GoodCRC is :" + ModuleHelper.FormatTime(GoodCRC.dStartTime - TstrSrcStsRMsg.dStopTime, Units.msec));
                    return false;
                }
            }
            catch (Exception e)
            {
                testObj.UpdateTestResult(TestResult.Error);
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "DisplayportTestEngine -> CheckMessegeSequence() " + e, DebLogIdentifier.C);
                return false;
            }
            // True only when every step passed. Every false return has already written its own
            // result and description to testObj.
            return true;
        }
        public void TG_DiscoverModeAckMsg_PinAssignment_Validation(PDTestResult testObj, List<PDMessage> MsgList, int UFP_PinAssignmentFlag, int DFP_PinAssignmentFlag)
        {
            try
            {
                ValidateMsgSeq VDO_DiscMode_Req = new ValidateMsgSeq(VDM_CMD.VDM_Discover_MODE, VDM_CMD_Type.VDM_ACK, bTester: m_IsTesterMsg,
                    lCBLS: (int)SOP_TYPE.SOP, otherMsgType: MsgType.VDM);
                // By the code, VDO_DiscMode_Req matches a UUT Discover Modes ACK (VDM_ACK, bTester
                // m_IsTesterMsg) taken from anywhere in the list.
                PDMessage DP_Status_Msg = objHelper.DP_ALT_Get_VDM_Message(MsgList, VDO_DiscMode_Req, SOP_TYPE.SOP);
                if (DP_Status_Msg != null)
                {
                    testObj.MapPacketDetails(DP_Status_Msg, testObj);
                    PDOElement ParamVal = new PDOElement();
                    // A flag requires all of its bits in the field. Example: flag 20 (10100b) with
                    // field 0x1C (11100b) gives 0x1C & 20 = 20 and passes. Field 0x0C gives 4 and
                    // fails with "must have : 10100b bits set ,but has : 1100b". A flag of 0 skips
                    // that side.
                    if (UFP_PinAssignmentFlag != 0)
                    {
                        if (UsbPDHelper.TryGetHeaderMsgElement(DP_Status_Msg.PdoList[1], PDOEnum.DP_UFPD_PinAssignment, out ParamVal))
                        {
                            // The value is stored before the flag test, so TC_10_2_5_UFP sees it
                            // whether this check passes or fails.
                            UFP_D_Pin_Assignment = (int)ParamVal.ParamValue;
                            if ((ParamVal.ParamValue & UFP_PinAssignmentFlag) == UFP_PinAssignmentFlag)
                            {
                                testObj.UpdateTestResult(TestResult.Pass);
                                testObj.UpdateTestDesc("UFP_D Pin Assignment (in DP Discover Mode Ack message) :" + ParamVal.Desc);
                            }
                            else
                            {
                                testObj.UpdateTestResult(TestResult.Fail);
                                testObj.UpdateTestDesc("UFP_D Pin Assignment (in DP Discover Mode Ack message) must have : " + Convert.ToString(UFP_PinAssignmentFlag ,2) + "b bits set ,but has : " + Convert.ToString(ParamVal.ParamValue, 2) + "b");
                            }
                        }
                    }
                    // The DFP_D check runs after the UFP_D check and writes to the same testObj.
                    // With both flags set, its result and description follow the UFP_D ones.
                    if (DFP_PinAssignmentFlag != 0)
                    {
                        if (UsbPDHelper.TryGetHeaderMsgElement(DP_Status_Msg.PdoList[1], PDOEnum.DP_DFPD_PinAssignment, out ParamVal))
                        {
                            if ((ParamVal.ParamValue & DFP_PinAssignmentFlag) == DFP_PinAssignmentFlag)
                            {
                                testObj.UpdateTestResult(TestResult.Pass);
                                testObj.UpdateTestDesc("DFP_D Pin Assignment (in DP Discover Mode Ack message) :" + ParamVal.Desc);
                            }
                            else
                            {
                                testObj.UpdateTestResult(TestResult.Fail);
                                testObj.UpdateTestDesc("DFP_D Pin Assignment(in DP Discover Mode Ack message) must have : " + Convert.ToString(DFP_PinAssignmentFlag, 2) + "b bits set ,but has : " + Convert.ToString(ParamVal.ParamValue, 2) + "b");
                            }
                        }
                    }
                }
                else
                {
                    testObj.UpdateTestResult(TestResult.Fail);
                    testObj.UpdateTestDesc("UUT did not send a Discover Mode Ack command");
                    return;
                }
            }
            catch (Exception e)
            {
                testObj.UpdateTestResult(TestResult.Error);
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "DisplayportTestEngine -> TG_DiscoverMoedAckMsg_PinAssignment_Validation() " + e, DebLogIdentifier.C);
            }
        }
        /// <summary>
        /// Passes when the UUT sent any Configure request anywhere in the list, and maps that
        /// packet to testObj. A missing Configure is Fail.
        /// </summary>
        public void TG_ConfigMsg_PinAssignment_Validation(PDTestResult testObj, List<PDMessage> MsgList, int PinAssignmentFlag, string PingAssingDec = "")
        {
            try
            {
                ValidateMsgSeq VDO_Cfg_Recv = new ValidateMsgSeq(VDM_CMD.VDM_DP_Config, VDM_CMD_Type.VDM_REQ, bTester: m_IsTesterMsg,
                    lCBLS: (int)SOP_TYPE.SOP, otherMsgType: MsgType.VDM);
                PDMessage DP_Cfg_Recv = objHelper.DP_ALT_Get_VDM_Message(MsgList, VDO_Cfg_Recv, SOP_TYPE.SOP);
                if (DP_Cfg_Recv != null)
                {
                    testObj.MapPacketDetails(DP_Cfg_Recv, testObj);
                    testObj.UpdateTestResult(TestResult.Pass);
                }
                else
                {
                    testObj.UpdateTestResult(TestResult.Fail);
                    testObj.UpdateTestDesc("UUT did not send a Configure command");
                    return;
                }
            }
            catch (Exception e)
            {
                testObj.UpdateTestResult(TestResult.Error);
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "DisplayportTestEngine -> TG_ConfigMsg_PinAssignment_Validation() " + e, DebLogIdentifier.C);
            }
        }

        /// <summary>
        /// Checks the stretch from the UUT's Enter Mode to its Configure. It times the Enter Mode
        /// with one of two helpers, needs the tester's Enter Mode ACK, and needs a UUT Status
        /// Update within 1 s of that ACK. It then validates the tester's Status Update ACK, and
        /// needs a UUT Configure within 1 s of that ACK whose fields match a model chosen by
        /// isVDM2_1. Child results are attached only when they do not pass. Without a UUT Enter
        /// Mode after discModePkt, the result is Fail and nothing else is checked.
        /// </summary>
        public void Field_Checks_DP_Status_DP_Configure(PDTestResult testObj, List<PDMessage> MsgList, bool isVDM2_1, uint multi_functional_bit, PDMessage discModePkt, bool tAMEtimeout=false , int dp_src_snkConnected=1)
        {
            try
            {
                USBPD_Rev2.PDValidationHelper pdHelper = new USBPD_Rev2.PDValidationHelper(objConfigHelp);
                ValidateMsgSeq VDM_DiscModeACK = new ValidateMsgSeq(VDM_CMD.VDM_Enter_MODE, VDM_CMD_Type.VDM_REQ, bTester: m_IsTesterMsg, lCBLS: (int)SOP_TYPE.SOP, otherMsgType: MsgType.VDM);
                // VDM_DiscModeACK matches a UUT Enter Mode request, searched from the given
                // packet's stop time. discModePkt must be non-null, because its dStopTime is read
                // before any check.
                PDMessage discModeAckPkt = objHelper.DP_ALT_Get_VDM_Message(MsgList, VDM_DiscModeACK, SOP_TYPE.SOP, null,discModePkt.dStopTime);
                if (discModeAckPkt != null)
                {
                    // tAMEtimeout selects which timing helper judges the Enter Mode.
                    // T_AMETimeout_Validation measures from the UUT's first Discover Identity
                    // request and runs only if that request exists. T_TesterTimeout_Validation
                    // measures from the tester's Discover Modes ACK.
                    if (tAMEtimeout)
                    {
                        ValidateMsgSeq VDM_DiscIdAck = new ValidateMsgSeq(VDM_CMD.VDM_Discover_Identity, VDM_CMD_Type.VDM_REQ, bTester: m_IsTesterMsg, lCBLS: (int)SOP_TYPE.SOP, otherMsgType: MsgType.VDM);
                        PDMessage VDM_DiscId_Ack = objHelper.Get_VDM_Message(MsgList, VDM_DiscIdAck, SOP_TYPE.SOP);
                        if (VDM_DiscId_Ack != null)
                        {
                            pdHelper.T_AMETimeout_Validation(testObj, VDM_DiscId_Ack, discModeAckPkt);
                        }
                    }
                    else
                    {
                        ValidateMsgSeq discModeReq = new ValidateMsgSeq(VDM_CMD.VDM_Discover_MODE, VDM_CMD_Type.VDM_ACK, bTester: !m_IsTesterMsg, lCBLS: (int)SOP_TYPE.SOP, otherMsgType: MsgType.VDM);
                        // This is the tester's Discover Modes ACK after discModePkt. It is handed
                        // to the helper even when the search returned null.
                        PDMessage discModeReqPkt = objHelper.DP_ALT_Get_VDM_Message(MsgList, discModeReq, SOP_TYPE.SOP, null, discModePkt.dStopTime);
                        pdHelper.T_TesterTimeout_Validation(testObj, discModeReqPkt, discModeAckPkt, true);
                    }
                    ValidateMsgSeq DP_EnetrModeReq = new ValidateMsgSeq(VDM_CMD.VDM_Enter_MODE, VDM_CMD_Type.VDM_ACK, bTester: !m_IsTesterMsg,
                   lCBLS: (int)SOP_TYPE.SOP, otherMsgType: MsgType.VDM);
                    // This is the first tester Enter Mode ACK in the list, not bound in time to
                    // the UUT request found above. The Status Update search then opens at this
                    // ACK's stop.
                    PDMessage DPEm_Rec = objHelper.Get_VDM_Message(MsgList, DP_EnetrModeReq, SOP_TYPE.SOP);
                    if (DPEm_Rec == null)
                    {
                        testObj.UpdateTestResult(TestResult.Error);
                        testObj.UpdateTestDesc("Tester did not send a Displayport Enter Mode ACK Messege");
                        return;
                    }
                    testObj.MapPacketDetails(DPEm_Rec, testObj);
                    ValidateMsgSeq StatUpdate = new ValidateMsgSeq(VDM_CMD.VDM_Status_Update, VDM_CMD_Type.VDM_REQ, bTester: m_IsTesterMsg,
                    lCBLS: (int)SOP_TYPE.SOP, otherMsgType: MsgType.VDM);
                    PDMessage StatusUpdateUFP = objHelper.DP_ALT_Get_VDM_Message(MsgList, StatUpdate, SOP_TYPE.SOP, null, DPEm_Rec.dStopTime);
                    if (StatusUpdateUFP == null)
                    {
                        testObj.UpdateTestResult(TestResult.Fail);
                        testObj.UpdateTestDesc("UUT did not send a Status Update Command");
                        return;
                    }
                    if (1 < (StatusUpdateUFP.dStartTime - DPEm_Rec.dStopTime))
                    {
                        testObj.MapPacketDetails(StatusUpdateUFP, testObj);
                        testObj.UpdateTestResult(TestResult.Fail);
                        testObj.UpdateTestDesc("Status Update messege not sent with in 1 second");
                        return;
                    }

                    ValidateMsgSeq sUpAckTester = new ValidateMsgSeq(VDM_CMD.VDM_Status_Update, VDM_CMD_Type.VDM_ACK, bTester: !m_IsTesterMsg, lCBLS: (int)SOP_TYPE.SOP, otherMsgType: MsgType.VDM);
                    // The tester's Status Update ACK is taken from anywhere in the list. The
                    // Configure timing below is measured from its stop.
                    PDMessage dfpDUpAckrec = objHelper.Get_VDM_Message(MsgList, sUpAckTester, SOP_TYPE.SOP);
                    if (dfpDUpAckrec == null)
                    {
                        testObj.UpdateTestResult(TestResult.Error);
                        testObj.UpdateTestDesc("Tester did not send a Status Update ACK Messege");
                        return;
                    }
                    PDTestResult test1Obj = new PDTestResult("Status Update ACK parameters check :", "");
                    // Expected tester Status ACK fields: connected from dp_src_snkConnected
                    // (default 1), Multifunction Preferred from multi_functional_bit, Enabled 1
                    // and every other field 0. HPD State is expected to be 0 here, while
                    // TC_10_3_17 expects 1.
                    DisplayPortTests.VDMFieldsDataModel vdmDFPDUpAckFields = new DisplayPortTests.VDMFieldsDataModel()
                    {
                        DPSrc_Snk_Connected = new List<int>() { dp_src_snkConnected },
                        PowerLow = 0,
                        Enabled = 1,
                        MultifunctionPreferred = (int)multi_functional_bit,
                        DPConfigRequest = 0,
                        Exit_DPAltMode_Request = 0,
                        HPD_State = 0,
                        IRQ_HPD = 0,
                        NO_DPAM_SUSPEND = 0

                    };
                    pdHelper.Validate_DpStatus_Fields(test1Obj, vdmDFPDUpAckFields, dfpDUpAckrec, !m_IsTesterMsg);
                    if(test1Obj.TestResult != TestResult.Pass)
                        testObj.AddTest(test1Obj);
                    testObj.MapPacketDetails(dfpDUpAckrec, testObj);
                    ValidateMsgSeq dpConfigTester = new ValidateMsgSeq(VDM_CMD.VDM_DP_Config, VDM_CMD_Type.VDM_REQ, bTester: m_IsTesterMsg, lCBLS: (int)SOP_TYPE.SOP, otherMsgType: MsgType.VDM);
                    // This is the first UUT Configure in the list; it must start within 1 s of the
                    // tester's Status ACK stop.
                    PDMessage dpConfTstrRec = objHelper.Get_VDM_Message(MsgList, dpConfigTester, SOP_TYPE.SOP);
                    if (dpConfTstrRec == null)
                    {
                        testObj.UpdateTestResult(TestResult.Info);
                        testObj.UpdateTestDesc("UUT did not send a Configure messege");
                        return;
                    }
                    if (1 < (dpConfTstrRec.dStartTime - dfpDUpAckrec.dStopTime))
                    {
                        testObj.MapPacketDetails(dpConfTstrRec, testObj);
                        testObj.UpdateTestResult(TestResult.Fail);
                        testObj.UpdateTestDesc("Configure messege not sent with in 1 second");
                        return;
                    }
                    PDTestResult test2Obj = new PDTestResult("DP Config parameters check :", "");
                    DisplayPortTests.VDMFieldsDataModel vdmDPConfFields = null;
                    // The expected Configure fields differ by version. Under 2.1 they are DpSignal
                    // 7, cable support 0 or 1, active component 0 to 3 and DpamVersion 1. Before
                    // 2.1 they are DpSignal 1 and 0 for the others. Both versions expect Select
                    // Configuration 2 and a UFP_D pin assignment of 4, 8 or 16.
                    if (isVDM2_1)
                    {
                        vdmDPConfFields = new DisplayPortTests.VDMFieldsDataModel()
                        {
                            SelectConfigure = new List<int>() { 2 },
                            DpSignal = new List<int>() { 7 },
                            UfpdPinAssignment = new List<int>() { 4, 8, 16 },
                            CableSupport = new List<int>() { 0, 1 },
                            ActiveComponent = new List<int>() { 0, 1, 2, 3 },
                            DpamVersion = new List<int>() { 1 }
                        };
                    }
                    else
                    {
                        vdmDPConfFields = new DisplayPortTests.VDMFieldsDataModel()
                        {
                            SelectConfigure = new List<int>() { 2 },
                            DpSignal = new List<int>() { 1 },
                            UfpdPinAssignment = new List<int>() { 4, 8, 16 },
                            CableSupport = new List<int>() { 0 },
                            ActiveComponent = new List<int>() { 0 },
                            DpamVersion = new List<int>() { 0 }
                        };
                    }
                    // isDPConfig is set on the model before validation, as isDiscMode is set
                    // before the Discover Modes checks elsewhere in this class.
                    vdmDPConfFields.isDPConfig = true;
                    pdHelper.Validate_DP_Configuration(test2Obj, dpConfTstrRec, vdmDPConfFields, false, SOP_TYPE.SOP);
                    if (test2Obj.TestResult != TestResult.Pass)
                        testObj.AddTest(test2Obj);
                    testObj.MapPacketDetails(dpConfTstrRec, testObj);
                }
                else
                {
                    testObj.UpdateTestDesc("UUT did not send a EnterMode command.");
                    testObj.UpdateTestResult(TestResult.Fail);
                }
            }
            catch (Exception e)
            {
                testObj.UpdateTestResult(TestResult.Error);
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "DisplayportTestEngine -> Field_Checks_DP_Status_DP_Configure() " + e, DebLogIdentifier.C);
            }
        }
        #endregion Helper Functions
    }
}
