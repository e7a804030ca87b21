/*
 * Checks captured USB PD traffic against timing limits and alternate-mode message sequences, and
 * records Passed, Failed, Information or NotAvailable verdicts with descriptive text in
 * PDTestResult objects. Each timing check subtracts the first message's dStopTime from the second
 * message's dStartTime, compares the gap with a PDSpecLimits value, and appends the gap and a
 * packet index to the result. Validate_Alt_Mode_Sequence finds one completed atomic message
 * sequence. It then confirms the request, the request's GoodCRC, the response and the response's
 * GoodCRC in that order, and finally runs the VDM response timing check.
 * Validate_UUT_Alt_Mode_sop1 chains five of these sequence checks on SOP1 and stops at the first
 * one that fails. The field checks compare decoded payload values with lists of allowed values,
 * and GetTester_UUTTestRes decides whether a non-passing check counts as Failed or as Information.
 */
using AppFrameWork;
using NorveVo;
using SelvaDex;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using TestCaseHelper;
using USB_PDModule.DisplayPortTests;

namespace USB_PDModule.USBPD_Rev2
{
    public partial class PDValidationHelper
    {

        #region Receiver Response Timeout

        /// <summary>
        /// The Receiver Response Timeout, tReceiverResponse, is the time that the Receiver
        /// has to respond to a Message before it fails.
        /// </summary>
        /// <param name="valTestResult"></param>
        /// <param name="firstPdMsg"></param>
        /// <param name="secPdMsg"></param>
        public void T_ReceiverResponse_Validation(PDTestResult valTestResult, PDMessage firstPdMsg, PDMessage secPdMsg)
        {
            // Passes only when the gap from the end of firstPdMsg to the start of secPdMsg lies
            // strictly between the fixed lower bound and tReceiverResponse_Max divided by
            // PDSpecLimits.Thousand. The description prints the gap multiplied back by Thousand
            // beside the unscaled limit. Any exception is logged and swallowed, so the result
            // object is the caller's only signal.
            try
            {
                // If either message is null, nothing is written to valTestResult and only a debug
                // line is logged, so the test keeps whatever verdict it already had.
                if (firstPdMsg != null && secPdMsg != null)
                {
                    // The gap is negative when the second message starts before the first one
                    // ends. A negative gap is below the lower bound and fails.
                    double diffPdMsgs = secPdMsg.dStartTime - firstPdMsg.dStopTime;
                    string testResult = string.Empty;
                    // Both bounds are exclusive, so a gap exactly equal to either bound fails. For
                    // example, a gap of 0.00002 fails whatever the upper limit is.
                    if (diffPdMsgs > 0.000025 && diffPdMsgs < (PDSpecLimits.tReceiverResponse_Max / PDSpecLimits.Thousand))
                    {
                        valTestResult.UpdateTestResult(TestResult.Passed);
                        testResult = TestResult.Passed.DeclaredName();
                    }
                    else
                    {
                        valTestResult.UpdateTestResult(TestResult.Failed);
                        testResult = TestResult.Failed.DeclaredName();
                    }
                    // The packet index comes from firstPdMsg, so the report points at the request
                    // rather than the response.
                    valTestResult.UpdateTestDesc(string.Format("[{0}] Time difference: {1}ms. tReceiverResponse Limit [{2}]ms.{3}{4}", testResult, (diffPdMsgs * PDSpecLimits.Thousand).ToString("0.######"), PDSpecLimits.tReceiverResponse_Max, UsbPDHelper.PacketDesc, firstPdMsg.ActualGlobalIndex));
                }
                else
                {
                    FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Low, $"{System.Reflection.MethodBase.GetCurrentMethod().Name} - Object is null");
                }
            }
            catch (System.Exception exception)
            {
                LogExceptionIntoDebugLogger(exception);
            }
        }

        #endregion

        #region tVDMReceiverResponse

        /// <summary>
        /// When a VDM is responded to positively by the tester, the tester shall respond to the responding message with tVDMReceiverResponse.
        /// </summary>
        /// <param name="valTestResult"></param>
        /// <param name="firstPdMsg"></param>
        /// <param name="secPdMsg"></param>
        public void T_VDMReceiverResponse_Validation(PDTestResult valTestResult, PDMessage firstPdMsg, PDMessage secPdMsg, bool istesterMsg = false)
        {
            // Measures the gap the same way as the receiver response check, but divides the limit
            // by the literal 1000d instead of PDSpecLimits.Thousand. A gap outside the window goes
            // through GetTester_UUTTestRes: it is Information when istesterMsg is true and Failed
            // with the default false.
            try
            {
                if (firstPdMsg != null && secPdMsg != null)
                {
                    double diffPdMsgs = secPdMsg.dStartTime - firstPdMsg.dStopTime;
                    string testResult = string.Empty;
                    if (diffPdMsgs > 0.000025 && diffPdMsgs < (PDSpecLimits.tVDMReceiverResponse_max_ms / 1000d))
                    {
                        valTestResult.UpdateTestResult(TestResult.Passed);
                        testResult = TestResult.Passed.DeclaredName();
                    }
                    else
                    {
                        // testResult is filled by reference, so the description below carries the
                        // same label that was recorded.
                        GetTester_UUTTestRes(valTestResult, istesterMsg, ref testResult);
                    }
                    // Unlike the other timing checks, this format string puts a space between
                    // PacketDesc and the packet index.
                    valTestResult.UpdateTestDesc(string.Format("[{0}] Time difference: {1}ms. tVDMReceiverResponse Limit [{2}]ms.{3} {4}", testResult, (diffPdMsgs * PDSpecLimits.Thousand).ToString("0.######"), PDSpecLimits.tVDMReceiverResponse_max_ms, UsbPDHelper.PacketDesc, firstPdMsg.ActualGlobalIndex));
                }
                else
                {
                    FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Low, $"{System.Reflection.MethodBase.GetCurrentMethod().Name} - Object is null");
                }
            }
            catch (System.Exception exception)
            {
                LogExceptionIntoDebugLogger(exception);
            }
        }

        #endregion
        #region PSTransition Validation

        /// <summary>
        /// Validate PSTransition Timing
        /// </summary>
        /// <param name="valTestResult"></param>
        /// <param name="acceptGoodCrcPdMsg"></param>
        /// <param name="psRdyGoodCrcPdMsg"></param>
        public void T_PSTransition_Validation(PDTestResult valTestResult, PDMessage acceptGoodCrcPdMsg, PDMessage psRdyGoodCrcPdMsg)
        {
            // Measures from the end of the Accept GoodCRC to the start of the PS_RDY GoodCRC and
            // applies only an upper bound, so a zero or negative gap passes. The verdict uses
            // tPSTransition_max_sec, while the description prints tPSTransition_max_ms. Changing
            // one constant without the other makes the text disagree with the decision.
            try
            {
                if (acceptGoodCrcPdMsg != null && psRdyGoodCrcPdMsg != null)
                {
                    double diffPdMsgs = psRdyGoodCrcPdMsg.dStartTime - acceptGoodCrcPdMsg.dStopTime;
                    string testResult = string.Empty;

                    if (diffPdMsgs < PDSpecLimits.tPSTransition_max_sec)
                    {
                        valTestResult.UpdateTestResult(TestResult.Passed);
                        testResult = TestResult.Passed.DeclaredName();
                    }
                    else
                    {
                        valTestResult.UpdateTestResult(TestResult.Failed);
                        testResult = TestResult.Failed.DeclaredName();
                    }

                    // The packet index reported is the Accept GoodCRC, the earlier of the two
                    // messages.
                    valTestResult.UpdateTestDesc(string.Format("[{0}] Time difference: {1}ms. tPSTransition Limit [{2}]ms.{3}{4}",
                        testResult,
                        (diffPdMsgs * PDSpecLimits.Thousand).ToString("0.######"),
                        PDSpecLimits.tPSTransition_max_ms,
                        UsbPDHelper.PacketDesc,
                        acceptGoodCrcPdMsg.ActualGlobalIndex));
                }
                else
                {
                    FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Low, $"{System.Reflection.MethodBase.GetCurrentMethod().Name} - Object is null");
                }
            }
            catch (System.Exception exception)
            {
                LogExceptionIntoDebugLogger(exception);
            }
        }

        #endregion

        #region Transmit Delay Timing 
        /// <summary>
        ///  Transmit Delay Timing Validation
        /// </summary>
        /// <param name="valTestResult"></param>
        /// <param name="goodCrcPdMsg"></param>
        /// <param name="firstPDMsg"></param>
        public void T_Transmit_Validation(PDTestResult valTestResult, PDMessage firstPDMsg, PDMessage goodCrcPdMsg)
        {
            // Both bounds are the literals 0.000025 and 0.000195, exclusive at each end. The
            // description multiplies the gap by 1000000 and prints PDSpecLimits.tTransmit_Max_us,
            // which the comparison itself never reads. For example, a gap of 0.00015 passes and
            // prints 150, while 0.0002 fails and prints 200.
            try
            {
                if (firstPDMsg != null && goodCrcPdMsg != null)
                {
                    // The gap runs from the end of the first message to the start of its GoodCRC,
                    // so firstPDMsg must be the earlier message in the capture.
                    double diffPdMsgs = goodCrcPdMsg.dStartTime - firstPDMsg.dStopTime;
                    string testResult = string.Empty;
                    if (diffPdMsgs > 0.000025 && diffPdMsgs < 0.000195)
                    {
                        valTestResult.UpdateTestResult(TestResult.Passed);
                        testResult = TestResult.Passed.DeclaredName();
                    }
                    else
                    {
                        valTestResult.UpdateTestResult(TestResult.Failed);
                        testResult = TestResult.Failed.DeclaredName();
                    }
                    valTestResult.UpdateTestDesc(string.Format("[{0}] Time difference: {1}us. tTransmit Limit [{2}]us.{3}{4}", testResult, (diffPdMsgs * 1000000).ToString("0.######"), PDSpecLimits.tTransmit_Max_us, UsbPDHelper.PacketDesc, firstPDMsg.ActualGlobalIndex));
                }
                else
                {
                    FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Low, $"{System.Reflection.MethodBase.GetCurrentMethod().Name} - Object is null");
                }
            }
            catch (System.Exception exception)
            {
                LogExceptionIntoDebugLogger(exception);
            }
        }
        #endregion

        #region tVDMEnterMode

        /// <summary>
        /// Enter Mode Timing Validation
        /// </summary>
        /// <param name="valTestResult"></param>
        /// <param name="goodCrcPdMsg"></param>
        /// <param name="enterModePdMsg"></param>
        public void T_VDMEnterMode_Validation(PDTestResult valTestResult, PDMessage goodCrcPdMsg, PDMessage enterModePdMsg)
        {
            // The GoodCRC is the second parameter here but the earlier message in time: the gap
            // runs from its stop to the Enter Mode start. The window is exclusive on both sides,
            // with the upper bound at tVDMEnterMode_ms divided by Thousand. The packet index
            // reported is the Enter Mode message.
            try
            {
                if (enterModePdMsg != null && goodCrcPdMsg != null)
                {
                    double diffPdMsgs = enterModePdMsg.dStartTime - goodCrcPdMsg.dStopTime;
                    string testResult = string.Empty;
                    if (diffPdMsgs > 0.000025 && diffPdMsgs < (PDSpecLimits.tVDMEnterMode_ms / PDSpecLimits.Thousand))
                    {
                        valTestResult.UpdateTestResult(TestResult.Passed);
                        testResult = TestResult.Passed.DeclaredName();
                    }
                    else
                    {
                        valTestResult.UpdateTestResult(TestResult.Failed);
                        testResult = TestResult.Failed.DeclaredName();
                    }
                    valTestResult.UpdateTestDesc(string.Format("[{0}] Time difference: {1}ms. tVDMEnterMode Limit [{2}]ms.{3}{4}", testResult, (diffPdMsgs * PDSpecLimits.Thousand).ToString("0.######"), PDSpecLimits.tVDMEnterMode_ms, UsbPDHelper.PacketDesc, enterModePdMsg.ActualGlobalIndex));
                }
                else
                {
                    FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Low, $"{System.Reflection.MethodBase.GetCurrentMethod().Name} - Object is null");

                }
            }
            catch (System.Exception exception)
            {
                LogExceptionIntoDebugLogger(exception);
            }
        }
        #endregion

        #region tAMETimeout

        /// <summary>
        /// Measures from the end of the Discover Identity initiator to the start of the Enter Mode
        /// ACK, which covers the whole discovery-to-entry exchange. It passes when the gap is below
        /// tAMETimeout_ms divided by Thousand. There is no lower bound, so passing the two messages
        /// in reversed order yields a negative gap that still passes.
        /// </summary>
        public void T_AMETimeout_Validation(PDTestResult valTestResult, PDMessage discIdInitPdMsg, PDMessage enterModeAckPdMsg)
        {
            try
            {
                if (enterModeAckPdMsg != null && discIdInitPdMsg != null)
                {
                    double diffPdMsgs = enterModeAckPdMsg.dStartTime - discIdInitPdMsg.dStopTime;
                    string testResult = string.Empty;
                    if (diffPdMsgs < (PDSpecLimits.tAMETimeout_ms / PDSpecLimits.Thousand))
                    {
                        valTestResult.UpdateTestResult(TestResult.Passed);
                        testResult = TestResult.Passed.DeclaredName();
                    }
                    else
                    {
                        valTestResult.UpdateTestResult(TestResult.Failed);
                        testResult = TestResult.Failed.DeclaredName();
                    }

                    // The packet index reported is the Enter Mode ACK, the later of the two
                    // messages.
                    valTestResult.UpdateTestDesc(string.Format("[{0}] Time difference: {1}ms. tAMETimeout Limit [{2}]ms.{3}{4}", testResult, (diffPdMsgs * PDSpecLimits.Thousand).ToString("0.######"), PDSpecLimits.tAMETimeout_ms, UsbPDHelper.PacketDesc, enterModeAckPdMsg.ActualGlobalIndex));
                }
                else
                {
                    FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Low, $"{System.Reflection.MethodBase.GetCurrentMethod().Name} - Object is null");
                }
            }
            catch (System.Exception exception)
            {
                LogExceptionIntoDebugLogger(exception);
            }
        }

        #endregion

        #region Tester Timeout

        /// <summary>
        ///  validates time gap between two atomic messages is less than the tester timeout.
        /// </summary>
        /// <param name="valTestResult"></param>
        /// <param name="prevAmsLastPdMsg"></param>
        /// <param name="presAmsFirstPdMsg"></param>
        /// <param name="isTestResultNA"></param>
        /// <returns></returns>
        public bool T_TesterTimeout_Validation(PDTestResult valTestResult, PDMessage prevAmsLastPdMsg, PDMessage presAmsFirstPdMsg, bool isTestResultNA)
        {
            // Only the pass branch sets this to true. Null inputs, exceptions, NotAvailable and
            // Failed all return false, so the return value alone cannot tell them apart.
            bool result = false;
            try
            {
                if (prevAmsLastPdMsg != null && presAmsFirstPdMsg != null)
                {
                    double diffPdMsgs = presAmsFirstPdMsg.dStartTime - prevAmsLastPdMsg.dStopTime;
                    string testResult = string.Empty;
                    // The limit is already in seconds and is compared directly; only the
                    // description multiplies it by Thousand for display.
                    if (diffPdMsgs < (PDSpecLimits.Tester_Timeout_In_Sec))
                    {
                        valTestResult.UpdateTestResult(TestResult.Passed);
                        testResult = TestResult.Passed.DeclaredName();
                        result = true;
                    }
                    else
                    {
                        // isTestResultNA records an over-limit gap as NotAvailable instead of
                        // Failed, but the method still returns false.
                        if (isTestResultNA)
                        {
                            valTestResult.UpdateTestResult(TestResult.NotAvailable);
                            testResult = TestResult.NotAvailable.DeclaredName();
                        }
                        else
                        {
                            valTestResult.UpdateTestResult(TestResult.Failed);
                            testResult = TestResult.Failed.DeclaredName();
                        }
                    }
                    // The packet index reported is the first message of the present sequence,
                    // where the wait ended.
                    valTestResult.UpdateTestDesc(string.Format("[{0}] Time difference: {1}ms. TESTER_TIMEOUT Limit [{2}]ms.{3}{4}", testResult, (diffPdMsgs * PDSpecLimits.Thousand).ToString("0.######"), (PDSpecLimits.Tester_Timeout_In_Sec * PDSpecLimits.Thousand), UsbPDHelper.PacketDesc, presAmsFirstPdMsg.ActualGlobalIndex));
                }
                else
                {
                    FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Low, $"{System.Reflection.MethodBase.GetCurrentMethod().Name} - Object is null");
                }
            }
            catch (System.Exception exception)
            {
                LogExceptionIntoDebugLogger(exception);
            }
            return result;
        }

        #endregion

        #region Automatic Validation

        /// <summary>
        /// Checks one alt-mode atomic message sequence of the given name and SOP type. It looks for
        /// the request, the request's GoodCRC, a response VDM of the requested command type and
        /// that response's GoodCRC, then times the response. It returns true only when every step
        /// is found. On success, respPdMsg receives the response; amsSeq receives the matched
        /// sequence as soon as one is found.
        /// </summary>
        public bool Validate_Alt_Mode_Sequence(PDTestResult valTestResult, List<PDMessage> totalMsgList, int iOccurance,
            int iStAmsIndex, int iSpAmsIndex, AMS_validation.AMSName amsName, VDM_CMD vdmCmd, VDM_CMD_Type vdmCmdType, ref PDMessage respPdMsg, ref AMS_validation.AtomicMessageSequence amsSeq, bool isTesterMsg = false, SOP_TYPE sopType = SOP_TYPE.SOP, bool isNotToValidCRC = false)
        {
            bool result = false;

            try
            {
                string testResult = string.Empty;
                string strMsg = "failed to send";
                // Before anything is inspected, the label names the opposite side from
                // isTesterMsg: true gives the UUT name and false gives the Tester name. The
                // failure texts use this label to say who failed to send.
                string originType = isTesterMsg ? OriginType.UUT.DeclaredName() : OriginType.Tester.DeclaredName();

                // Step 1: 
                // Get the Expected Vs Obtained AMS with the Status type Completed & Present

                AMS_validation.GetDesiredAMS_Param amsParam = new AMS_validation.GetDesiredAMS_Param(
                    iStAmsIndex, iSpAmsIndex, amsName, sopType, false, false, false);

                //Get the desired AMS.
                AMS_validation.AtomicMessageSequence desiredAMS = GetDesiredAMS(amsParam, isTesterMsg,
                    iOccurance, AMS_validation.AMSStatus.Completed, false, true, AMS_validation.AMSStatus_Secondary.Present);

                // A null sequence, or one whose name differs from amsName, takes the else branch
                // at the bottom and leaves amsSeq and respPdMsg untouched.
                if (desiredAMS != null && desiredAMS.m_AMSName == amsName)
                {
                    // amsSeq is set before any element check, so a caller can receive a sequence
                    // even when the method returns false.
                    amsSeq = desiredAMS;

                    // Step 2: start validate the desired AMS
                    ValidateMsgSeq validateMsgSeq = new ValidateMsgSeq(vdmCmd, isTesterMsg, iOccurance, sopType);
                    // Element 0 of the expected sequence is the request; element 1, checked
                    // further down, is the response.
                    int eleIndex = 0;
                    PDMessage firstPDMsg;
                    // firstPDMsg, the request, feeds the later descriptions and the timing check.
                    // Every later step runs only if this returns true.
                    result = IsAMSElementPresentCheck(desiredAMS, eleIndex, valTestResult,
                        validateMsgSeq, out firstPDMsg, false);
                    if (result)
                    {
                        // Flips the caller's flag so that severity and labels now refer to the
                        // side answering the request. For example, a call with false starts with
                        // the Tester label; after the flip the flag is true and the label is UUT,
                        // so a missing GoodCRC below is recorded as Information instead of Failed.
                        originType = GetDUTType(ref isTesterMsg);
                        int goodcrcIndex = desiredAMS.ExpAMS.AmsElement[eleIndex].GoodCRCInd;

                        #region Discover ID Request GoodCRC Validation 

                        // A negative GoodCRC index means no GoodCRC was matched to the request.
                        // The result becomes false and the response is never examined.
                        if (goodcrcIndex < 0)
                        {
                            GetTester_UUTTestRes(valTestResult, isTesterMsg, ref testResult);
                            valTestResult.UpdateTestDesc(string.Format("[{0}] {1} {2} {3} for {4} {5}. {6} {7}", testResult, originType, strMsg, MsgType.GoodCRCControlMsg.DeclaredName(), sopType.DeclaredName(), firstPDMsg.vdmCmd.DeclaredName(), UsbPDHelper.PacketDesc, firstPDMsg.ActualGlobalIndex));
                            valTestResult.UpdateTestResult(valTestResult.TestResult);
                            result = false;
                        }
                        #endregion
                        else
                        {
                            // Moves on to the response element of the expected sequence.
                            eleIndex++;

                            #region Discover ID Ack Respond Validation
                            // When the expected sequence holds only the request element, the outer
                            // else branch below reports that no response came.
                            if (eleIndex < desiredAMS.ExpAMS.AmsElement.Count)
                            {
                                // This index points into totalMsgList. A value past the end of the
                                // list throws, and the catch then returns false.
                                int obtained_Resp_Index = desiredAMS.ExpAMS.AmsElement[eleIndex].ObtainedPDMsgIndex;

                                if (obtained_Resp_Index < 0)
                                {
                                    GetTester_UUTTestRes(valTestResult, isTesterMsg, ref testResult);
                                    result = false;
                                    valTestResult.UpdateTestResult(valTestResult.TestResult);
                                    valTestResult.UpdateTestDesc(string.Format("[{0}] {1} failed to respond {2} {3} PD Message.{4} {5}", testResult, originType, sopType.DeclaredName(), vdmCmd.DeclaredName(), UsbPDHelper.PacketDesc, firstPDMsg.ActualGlobalIndex));
                                }
                                else
                                {
                                    PDMessage cableRespPdMsg = totalMsgList[obtained_Resp_Index];
                                    // The response must be a VDM whose command type equals
                                    // vdmCmdType. A null entry or any other message falls to the
                                    // "Kindly check" branch.
                                    if (cableRespPdMsg != null && cableRespPdMsg.msgType == MsgType.Vdm && cableRespPdMsg.vdmCmdType == vdmCmdType)
                                    {
                                        goodcrcIndex = desiredAMS.ExpAMS.AmsElement[eleIndex].GoodCRCInd;

                                        #region Discover ID Ack GoodCRC Validation

                                        if (goodcrcIndex < 0)
                                        {
                                            // A second flip restores the caller's original flag,
                                            // so a missing GoodCRC to the response is charged to
                                            // the side that sent the request.
                                            originType = GetDUTType(ref isTesterMsg);
                                            GetTester_UUTTestRes(valTestResult, isTesterMsg, ref testResult);
                                            result = false;
                                            valTestResult.UpdateTestDesc(string.Format("[{0}] {1} {2} {3} for {4} {5}. {6} {7}", testResult, originType, strMsg, MsgType.GoodCRCControlMsg.DeclaredName(), cableRespPdMsg.vdmCmd.DeclaredName(), cableRespPdMsg.vdmCmdType.DeclaredName(), UsbPDHelper.PacketDesc, cableRespPdMsg.ActualGlobalIndex));
                                            valTestResult.UpdateTestResult(valTestResult.TestResult);
                                        }
                                        #endregion
                                        else
                                        {
                                            // This is the only path that sets respPdMsg and
                                            // returns true.
                                            respPdMsg = cableRespPdMsg;
                                            result = true;
                                            // The timing check runs without its istesterMsg
                                            // argument, so an out-of-window response is recorded
                                            // as Failed whatever isTesterMsg is. A Passed entry
                                            // for the response itself is added straight after.
                                            T_VDMReceiverResponse_Validation(valTestResult, firstPDMsg, cableRespPdMsg);
                                            valTestResult.UpdateTestResult(TestResult.Passed);
                                            valTestResult.UpdateTestDesc(string.Format("[{0}]{1} respond {2} for {3} PD Message.{4} {5}", TestResult.Passed.DeclaredName(), originType, vdmCmdType.DeclaredName(), vdmCmd.DeclaredName(), UsbPDHelper.PacketDesc, cableRespPdMsg.ActualGlobalIndex));
                                        }
                                    }
                                    else
                                    {
                                        GetTester_UUTTestRes(valTestResult, isTesterMsg, ref testResult);
                                        result = false;
                                        valTestResult.UpdateTestResult(valTestResult.TestResult);
                                        valTestResult.UpdateTestDesc(string.Format("[{0}] Kindly check the {1} response for {2} PD Message.{3} {4}", testResult, originType, vdmCmd.DeclaredName(), UsbPDHelper.PacketDesc, firstPDMsg.ActualGlobalIndex));
                                    }
                                }
                            }
                            #endregion

                            else
                            {
                                // Reached when the expected sequence has no second element;
                                // firstPDMsg identifies the unanswered request.
                                GetTester_UUTTestRes(valTestResult, isTesterMsg, ref testResult);
                                result = false;
                                valTestResult.UpdateTestResult(valTestResult.TestResult);
                                valTestResult.UpdateTestDesc(string.Format("[{0}] {1} failed to respond for {2} PD Message.{3} {4}", testResult, originType, vdmCmd.DeclaredName(), UsbPDHelper.PacketDesc, firstPDMsg.ActualGlobalIndex));
                            }
                        }
                    }
                }
                else
                {
                    // Uses the unflipped flag, because the flip happens only after the request
                    // element is found.
                    GetTester_UUTTestRes(valTestResult, isTesterMsg, ref testResult);
                    valTestResult.UpdateTestDesc(string.Format("[{0}] {1} {2} the {3} PD Message in {4}", testResult, originType, strMsg, amsName.DeclaredName(), sopType.DeclaredName()));
                    valTestResult.UpdateTestResult(valTestResult.TestResult);
                }
            }
            catch (System.Exception exception)
            {
                // An exception forces false even if an earlier step had already set result to
                // true.
                result = false;
                LogExceptionIntoDebugLogger(exception);
            }
            return result;
        }

        /// <summary>
        /// Toggles the caller's flag through ref and returns the label for its new value: true
        /// yields the UUT name and false the Tester name. Each call flips the flag again, so two
        /// calls restore the original value.
        /// </summary>
        private string GetDUTType(ref bool isTesterMsg)
        {
            if (isTesterMsg)
            {
                isTesterMsg = false;
            }
            else
            {
                isTesterMsg = true;
            }

            string originType = isTesterMsg ? OriginType.UUT.DeclaredName() : OriginType.Tester.DeclaredName();
            return originType;
        }

        /// <summary>
        /// Picks the verdict for a check that did not pass: Information when isTesterMsg is true,
        /// Failed otherwise. It writes the label into testResult and also returns it, although the
        /// callers shown use only the ref value.
        /// </summary>
        private string GetTester_UUTTestRes(PDTestResult valTestResult, bool isTesterMsg, ref string testResult)
        {
            if (isTesterMsg)
            {
                valTestResult.UpdateTestResult(TestResult.Information);
                testResult = TestResult.Information.DeclaredName();
            }
            else
            {
                valTestResult.UpdateTestResult(TestResult.Failed);
                testResult = TestResult.Failed.DeclaredName();
            }

            return testResult;
        }

        /// <summary>
        /// Validate the SOP' Discover ID, Discover SVID, Discover Mode, Enter Mode and DP Configure sequences
        /// </summary>
        /// <param name="valDiscIDSOP1"></param>
        /// <param name="valDiscSVIDSOP1"></param>
        /// <param name="valDiscModeSOP1"></param>
        /// <param name="valEnterModeSOP1"></param>
        /// <param name="valDPConfigSOP1"></param>
        /// <param name="totalMsgList"></param>
        /// <param name="iOccurrence"></param>
        /// <param name="objCurrentIterationDetail"></param>
        /// <param name="isTesterMSg"></param>
        /// <returns></returns>
        public bool Validate_UUT_Alt_Mode_sop1(PDTestResult valDiscIDSOP1, PDTestResult valDiscSVIDSOP1, PDTestResult valDiscModeSOP1, PDTestResult valEnterModeSOP1, PDTestResult valDPConfigSOP1, List<PDMessage> totalMsgList, int iOccurrence, CurrentIterationDetails objCurrentIterationDetail, bool isTesterMSg = false)
        {
            // Runs the SOP1 alternate-mode stages in a fixed order: Discover Identity, Discover
            // SVID, Discover Modes, Enter Mode, then DP Configure. Each stage runs only when the
            // previous one returned true.
            bool result = false;
            try
            {
                // A missing flag value counts as OFF, so the chain runs only when the VIF field is
                // explicitly ON.
                Status? cs = ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS(false).GetStaticPortElement(USB_PD_Module_C2_Enums.DUTDataFlag) ?? Status.OFF;
                if (cs == Status.ON)
                {                       

                    PDMessage amsRespPDMsg = null;
                    AMS_validation.AtomicMessageSequence amsSeq = null;

                    // Each stage writes to its own PDTestResult. All stages share the same
                    // occurrence number, the same start and stop AMS indices from
                    // objCurrentIterationDetail, and SOP1.
                    result = Validate_Alt_Mode_Sequence(valDiscIDSOP1, totalMsgList, iOccurrence,
                        objCurrentIterationDetail.iStAmsList, objCurrentIterationDetail.iSPAmsList, AMS_validation.AMSName.DiscoverIDAMS,
                        VDM_CMD.DiscoverIndentity, VDM_CMD_Type.InitiatorMsg, ref amsRespPDMsg, ref amsSeq, isTesterMSg, SOP_TYPE.SOP1);

                    // When a stage fails, the result objects for the later stages are left
                    // untouched instead of being marked.
                    if (result)
                    {
                        PDMessage discSVIDRespPdMsg = null;
                        AMS_validation.AtomicMessageSequence amsSeq1 = null;

                        result = Validate_Alt_Mode_Sequence(valDiscSVIDSOP1, totalMsgList,
                            iOccurrence, objCurrentIterationDetail.iStAmsList, objCurrentIterationDetail.iSPAmsList, AMS_validation.AMSName.DiscoverSVIDAMS,
                            VDM_CMD.DiscoverSVID, VDM_CMD_Type.InitiatorMsg, ref discSVIDRespPdMsg, ref amsSeq1, isTesterMSg, SOP_TYPE.SOP1);

                        if (result)
                        {
                            PDMessage discModeRespPdMsg = null;
                            AMS_validation.AtomicMessageSequence amsSeq2 = null;

                            result = Validate_Alt_Mode_Sequence(valDiscModeSOP1, totalMsgList, iOccurrence,
                                objCurrentIterationDetail.iStAmsList, objCurrentIterationDetail.iSPAmsList, AMS_validation.AMSName.DiscoverModesAMS,
                                VDM_CMD.DiscoverMode, VDM_CMD_Type.InitiatorMsg, ref discModeRespPdMsg, ref amsSeq2, isTesterMSg, SOP_TYPE.SOP1);

                            if (result)
                            {
                                PDMessage enterModeRespPdMsg = null;
                                AMS_validation.AtomicMessageSequence amsSeq3 = null;

                                result = Validate_Alt_Mode_Sequence(valEnterModeSOP1, totalMsgList,
                                    iOccurrence, objCurrentIterationDetail.iStAmsList, objCurrentIterationDetail.iSPAmsList, AMS_validation.AMSName.EnterModeAMS,
                                    VDM_CMD.EnterMode, VDM_CMD_Type.InitiatorMsg, ref enterModeRespPdMsg, ref amsSeq3, isTesterMSg, SOP_TYPE.SOP1);

                                if (result)
                                {
                                    PDMessage discIdExitModeMsg = null;
                                    AMS_validation.AtomicMessageSequence amsSeq4 = null;
                                    // The return value of this last stage is discarded, so the
                                    // method's result reflects Enter Mode and not DP Configure.
                                    // This stage passes VDM_CMD.Status as the request command.
                                    Validate_Alt_Mode_Sequence(valDPConfigSOP1, totalMsgList,
                                    iOccurrence, objCurrentIterationDetail.iStAmsList, objCurrentIterationDetail.iSPAmsList, AMS_validation.AMSName.DPConfigure,
                                    VDM_CMD.Status, VDM_CMD_Type.InitiatorMsg, ref discIdExitModeMsg, ref amsSeq4, isTesterMSg, SOP_TYPE.SOP1);
                                }
                            }
                        }
                    }
                }
                else
                {
                    // Only the SVID result gets the explanatory text; all five results are set to
                    // NotAvailable on the next line.
                    valDiscSVIDSOP1.UpdateTestDesc(string.Format("{0} in field set to {1}", USB_PD_Module_C2_Enums.DUTDataFlag.DeclaredName(), cs?.DeclaredName()));
                    updatePDTestResult_usingParams(TestResult.NotAvailable, valDiscIDSOP1, valDiscSVIDSOP1, valDiscModeSOP1, valEnterModeSOP1, valDPConfigSOP1);
                }
            }
            catch (System.Exception exception)
            {
                LogExceptionIntoDebugLogger(exception);
            }
            // The method returns false when the flag is off, when any of the first four stages
            // fails, or when an exception occurs.
            return result;
        }

        /// <summary>
        /// Validate tester SOP' Discover Mode response fields with the expected VDM field values
        /// </summary>
        /// <param name="valTestResult"></param>
        /// <param name="discModeRespPdMsg"></param>
        /// <param name="vdmFieldsData"></param>
        /// <param name="isTesterMsg"></param>
        /// <param name="IsBudget_Support"></param>
        public void Validate_Tester_SOP1_Discover_Mode_Configuration(PDTestResult valTestResult, PDMessage discModeRespPdMsg, VDMFieldsDataModel vdmFieldsData, bool isTesterMsg = true, bool IsBudget_Support = false)
        {
            // Checks the decoded fields of a SOP' Discover Modes response against allowed values,
            // adding one result entry per field. Nothing is recorded at all when the message is
            // null, when its PdoList has one element or fewer, or when isDiscMode is false.
            try
            {
                if (discModeRespPdMsg != null)
                {
                    // A single-element PdoList is skipped just like an empty one, with no entry in
                    // valTestResult.
                    if (discModeRespPdMsg.PdoList.Count > 1)
                    {
                        if (vdmFieldsData.isDiscMode)
                        {
                            ValidateDFPUUTResponseMsgFields(valTestResult, discModeRespPdMsg, PDOEnum.DFPD_Port_Cable_Support, vdmFieldsData.CableSupport, isTesterMsg);
                            ValidateDFPUUTResponseMsgFields(valTestResult, discModeRespPdMsg, PDOEnum.DFPD_Port_Active_component, vdmFieldsData.ActiveComponent, isTesterMsg);
                            ValidateDFPUUTResponseMsgFields(valTestResult, discModeRespPdMsg, PDOEnum.DP_Mode_Capabilities, vdmFieldsData.DpSignal, isTesterMsg);
                            ValidateDFPUUTResponseMsgFields(valTestResult, discModeRespPdMsg, PDOEnum.DFPD_VDO_Pin_Assignment, vdmFieldsData.DfpdPinAssignment, isTesterMsg);
                            ValidateDFPUUTResponseMsgFields(valTestResult, discModeRespPdMsg, PDOEnum.UFPD_VDO_Pin_Assignment, vdmFieldsData.UfpdPinAssignment, isTesterMsg);

                            ValidateDFPUUTResponseMsgFields(valTestResult, discModeRespPdMsg, PDOEnum.VDO_Version, vdmFieldsData.DpamVersion, isTesterMsg);

                            // The loss-budget field is checked only when the caller asks for it
                            // with IsBudget_Support.
                            if (IsBudget_Support)
                            {
                                ValidateDFPUUTResponseMsgFields(valTestResult, discModeRespPdMsg,PDOEnum.DP80LLLossBudgetSupport, vdmFieldsData.DP80LLLossBudgetSupport, isTesterMsg);
                            }
                        }
                    }
                }
            }
            catch (System.Exception exception)
            {

                LogExceptionIntoDebugLogger(exception);
            }
        }

        /// <summary>
        /// Works like the SOP1 variant, but checks port capability, receptacle indication and USB
        /// 2.0 signalling instead of cable support and active component. The DP signal check can be
        /// switched off, and isTesterMsg has no default here. It skips silently under the same
        /// three conditions.
        /// </summary>
        public void Validate_Tester_SOP_Discover_Mode_Configuration(PDTestResult valTestResult, PDMessage discModeRespPdMsg, VDMFieldsDataModel vdmFieldsData, bool isTesterMsg, bool isDPSignalVal=true)
        {
            try
            {
                if (discModeRespPdMsg != null)
                {
                    if (discModeRespPdMsg.PdoList.Count > 1)
                    {
                        if (vdmFieldsData.isDiscMode)
                        {
                            ValidateDFPUUTResponseMsgFields(valTestResult, discModeRespPdMsg, PDOEnum.DFPD_Port_Capability, vdmFieldsData.PortCapability, isTesterMsg);
                            ValidateDFPUUTResponseMsgFields(valTestResult, discModeRespPdMsg, PDOEnum.DFPD_Port_Device_Recepi_lndication, vdmFieldsData.RecepIndication, isTesterMsg);
                            ValidateDFPUUTResponseMsgFields(valTestResult, discModeRespPdMsg, PDOEnum.USB2_0_Signalling, vdmFieldsData.USB2_Signaling, isTesterMsg);
                            if (isDPSignalVal)
                            {
                                ValidateDFPUUTResponseMsgFields(valTestResult, discModeRespPdMsg, PDOEnum.DP_Mode_Capabilities, vdmFieldsData.DpSignal, isTesterMsg);
                            }
                            ValidateDFPUUTResponseMsgFields(valTestResult, discModeRespPdMsg, PDOEnum.DFPD_VDO_Pin_Assignment, vdmFieldsData.DfpdPinAssignment, isTesterMsg);
                            ValidateDFPUUTResponseMsgFields(valTestResult, discModeRespPdMsg, PDOEnum.UFPD_VDO_Pin_Assignment, vdmFieldsData.UfpdPinAssignment, isTesterMsg);
                            ValidateDFPUUTResponseMsgFields(valTestResult, discModeRespPdMsg, PDOEnum.VDO_Version, vdmFieldsData.DpamVersion, isTesterMsg);
                        }
                    }
                }
            }
            catch (System.Exception exception)
            {
                LogExceptionIntoDebugLogger(exception);
            }
        }

        /// <summary>
        /// Looks up the PDO element of type pdEnum in the message's PdoList and passes when
        /// expectedValues contains its DecValue cast to int. For example, expected [1, 2] with an
        /// obtained 2 records Passed with "Exp:1/2 and Obt:2". A value outside the list is recorded
        /// as Information or Failed through GetTester_UUTTestRes.
        /// </summary>
        public void ValidateDFPUUTResponseMsgFields(PDTestResult valTestResult, PDMessage PdMsg, PDOEnum pdEnum, List<int> expectedValues, bool isTesterMsg = false, string bitIndex = null)
        {
            try
            {
                string testResult = string.Empty;
                PDOElement objPDOElement = null;
                // A non-null bitIndex selects the lookup that also takes a bit index. The bool
                // returned by either TryGet call is ignored, and the null check on objPDOElement
                // below decides the outcome.
                if (bitIndex != null)
                {
                    UsbPDHelper.TryGetPayloadMsgElementWithBitIndex(PdMsg.PdoList, pdEnum, out objPDOElement, bitIndex);
                }
                else
                {
                    UsbPDHelper.TryGetPayloadMsgElement(PdMsg.PdoList, pdEnum, out objPDOElement);
                }

                // A missing element, an element of a different type, or a null expectedValues list
                // all go to the "missing" branch.
                if (objPDOElement != null && objPDOElement.PdoType == pdEnum && expectedValues != null)
                {
                    // The comparison is made on the int-cast value, while the description below
                    // prints the uncast DecValue.
                    if (expectedValues.Contains((int)objPDOElement.DecValue))
                    {
                        valTestResult.UpdateTestResult(TestResult.Passed);
                        testResult = TestResult.Passed.DeclaredName();
                    }
                    else
                    {
                        GetTester_UUTTestRes(valTestResult, isTesterMsg, ref testResult);
                    }

                    valTestResult.UpdateTestDesc(string.Format("[{0}] {1} value Exp:{2} and Obt:{3}. {4} {5}", testResult, pdEnum.DeclaredName(), string.Join("/", expectedValues), objPDOElement.DecValue, UsbPDHelper.PacketDesc, PdMsg.ActualGlobalIndex));
                }
                else
                {
                    // The "missing" text takes its label from valTestResult.TestResult, read back
                    // right after GetTester_UUTTestRes has set it.
                    GetTester_UUTTestRes(valTestResult, isTesterMsg, ref testResult);
                    valTestResult.UpdateTestResult(valTestResult.TestResult);
                    valTestResult.UpdateTestDesc(string.Format("[{0}] {1} field/fieldValue is missing", valTestResult.TestResult.DeclaredName(), pdEnum.DeclaredName()));
                }
            }
            catch (System.Exception exception)
            {
                LogExceptionIntoDebugLogger(exception);
            }

        }

        #endregion
    }
}
