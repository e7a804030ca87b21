/*
 * Judges USB PD message timing and atomic message sequence (AMS) elements in a captured protocol
 * trace, writing PASS, WARNING or FAIL verdicts and descriptions into a PDTestResult. Messages are
 * read from the port A stream service's total message list by their global index. Time gaps are
 * taken in seconds from message start and stop times, then scaled to milliseconds and compared
 * with inclusive limits. In several places a missing or late packet is a WARNING when the tester
 * owed it and a FAIL when the device did. Generate_And_ValidateAMS fills the shared _AMSList
 * field, ResetAMSChanges clears it, and the step and check ID lookups map group command assertions
 * to the AMS that follows them.
 */
using AppFrameWork;
using SelvaDex;
using NorveVo;
using NorveVo.AMS_validation;
using BeltaRex;
using System;
using System.Collections.Generic;
using TestCaseHelper;

namespace USB_PDModule.USBPD_Rev2
{
    public partial class PDValidationHelper
    {
        /// <summary>
        /// Checks the PS_RDY that should follow an Accept. It reads the global message index
        /// recorded for AMS element 2 of the request sequence, fetches that message and, if
        /// present, times it against the Accept's GoodCRC using the SPR limit. Exceptions are only
        /// logged, so the result object keeps whatever verdict it had before.
        /// </summary>
        public void PS_RdyValidation(AtomicMessageSequence Request, List<PDMessage> msglist, PDMessage DUT_Accept, PDTestResult objTestCase)
        {
            try
            {
                PDMessage PS_Ready = null;
                // Element 2 is the PS_RDY slot, as also noted in IsAMSElementPresentCheck.
                var AmsInd = Request.ExpAMS.AmsElement[2].ObtainedPDMsgIndex;
                PS_Ready = m_ObjConfHelp.StrmServ.ObjCClinestreamer_PortA.GetMessageFromTotallist(AmsInd);
                if (PS_Ready != null)
                {
                    // The EPR flag is passed as false, so the SPR tSrcTransReq maximum applies.
                    ValidatetSrcTransReqTimer(objTestCase, msglist, DUT_Accept, PS_Ready, false);
                }
                else
                {
                    // A PS_RDY that was never captured is always a FAIL here, whoever was expected
                    // to send it.
                    objTestCase.UpdateTestResult(TestResult.FAIL);
                    objTestCase.UpdateTestDesc("DUT failed to initiate PS_RDY");
                }
            }
            catch (Exception ex)
            {
                LogExceptionIntoDebugLogger(ex);
            }
        }
        /// <summary>
        /// Times the gap from the end of the GoodCRC that acknowledged the Accept to the start of
        /// the PS_RDY. The lower limit is the maximum inter-frame gap and the upper limit is
        /// tSrcTransReq for SPR or EPR. Out-of-range timing is a FAIL when the device sent the
        /// Accept and a WARNING when the tester sent it. A missing GoodCRC or PS_RDY is blamed on
        /// the side that should have sent it.
        /// </summary>
        public void ValidatetSrcTransReqTimer(PDTestResult objTestRes, List<PDMessage> msgList, PDMessage msgAcceptDUT, PDMessage msgPS_RDY_DUT, bool isEPRMode = false)
        {
            try
            {
                // Any Accept that is null or of another message type ends in a FAIL with a generic
                // message, without looking for the GoodCRC.
                if (msgAcceptDUT != null && msgAcceptDUT.msgType == MsgType.MsgType_Accept)
                {
                    int GCRCIndex;
                    bool gcrcFound;
                    // The GoodCRC is searched for in msgList using the Accept's global index and
                    // sender. GCRCIndex is received but not used further here.
                    PDMessage goodCRC = PDStateMachine.VerifyGoodCRCresponse(msgList, MsgType.MsgType_Accept, msgAcceptDUT.ActualGlobalIndex, msgAcceptDUT.IsTesterMsg, out GCRCIndex, out gcrcFound);
                    if (gcrcFound)//Time InterFrame Gap
                    {
                        if (msgPS_RDY_DUT != null)
                        {
                            // The gap is in seconds because ValidateTimeDiff scales it by 1000.
                            // For example, a PS_RDY starting at 0.0152 s after a GoodCRC stopping
                            // at 0.0002 s gives 0.015 s, which is checked as 15 ms.
                            double Difference = (msgPS_RDY_DUT.dStartTime - goodCRC.dStopTime);
                            if (isEPRMode)
                            {
                                // The microsecond limit is divided by 1000 so the minimum is in ms
                                // like the maximum. The fail flag is the negated tester flag of
                                // the Accept, and the min-in-description flag is false, so only
                                // the maximum is reported.
                                ValidateTimeDiff(objTestRes, PDSpecLimits.tInterFrameGapMax_us / 1000, PDSpecLimits.tSrcTransReqMax_EPR_ms, Difference, !msgAcceptDUT.IsTesterMsg, "", false);
                            }
                            else
                            {
                                ValidateTimeDiff(objTestRes, PDSpecLimits.tInterFrameGapMax_us / 1000, PDSpecLimits.tSrcTransReqMax_SPR_ms, Difference, !msgAcceptDUT.IsTesterMsg, "", false);
                            }
                            // The PS_RDY packet is attached to the result whether the timing
                            // passed or not.
                            objTestRes.MapPacketDetails(msgPS_RDY_DUT);
                        }
                        else
                        {
                            // A GoodCRC sent by the tester means the Accept came from the device,
                            // so the device owed the PS_RDY and this is a FAIL. Otherwise the
                            // tester owed it and the result is only a WARNING.
                            if (goodCRC.IsTesterMsg)
                            {
                                objTestRes.UpdateTestResult(TestResult.FAIL);
                                objTestRes.UpdateTestDesc(String.Format("{0} failed to respond {1} PD message", OriginType.DEVICE.DeclaredName(), msgAcceptDUT.msgType.DeclaredName()));
                            }
                            else
                            {
                                objTestRes.UpdateTestResult(TestResult.WARNING);
                                objTestRes.UpdateTestDesc(String.Format("{0} failed to respond {1} PD message", OriginType.TESTER.DeclaredName(), msgAcceptDUT.msgType.DeclaredName()));
                            }
                        }
                    }
                    else
                    {
                        // With no GoodCRC, an Accept sent by the tester should have been
                        // acknowledged by the device, which is a FAIL. A device Accept left
                        // unacknowledged by the tester is a WARNING.
                        if (msgAcceptDUT.IsTesterMsg)
                        {
                            objTestRes.UpdateTestResult(TestResult.FAIL);
                            objTestRes.UpdateTestDesc(String.Format("{0} failed to respond with {1} for the {2} at the protocol index {3}", OriginType.DEVICE.DeclaredName(), MsgType.MsgType_Good_CRC.DeclaredName(), MsgType.MsgType_Accept.DeclaredName(), msgAcceptDUT.ActualGlobalIndex));
                        }
                        else
                        {
                            objTestRes.UpdateTestResult(TestResult.WARNING);
                            objTestRes.UpdateTestDesc(String.Format("{0} failed to respond with {1} for the {2} at the protocol index {3}", OriginType.TESTER.DeclaredName(), MsgType.MsgType_Good_CRC.DeclaredName(), MsgType.MsgType_Accept.DeclaredName(), msgAcceptDUT.ActualGlobalIndex));
                        }
                    }
                }
                else
                {
                    objTestRes.UpdateTestResult(TestResult.FAIL);
                    objTestRes.UpdateTestDesc("Failure in tSrcTransReq timer. Please check the PD messages");
                }
            }
            catch (Exception ex)
            {
                LogExceptionIntoDebugLogger(ex);
            }

        }

        /// <summary>
        /// Checks a gap given in seconds against limits given in ms, inclusive at both ends, and
        /// returns true only on a pass. With a null tstObj nothing is checked and false is
        /// returned. On a pass the minimum is included in the text only if bAddMinTimeInDesc is set
        /// and the minimum is above zero. On a miss, strErrDesc is added first when not empty, then
        /// a tagged description. The verdict is FAIL when bUpdateFail is true and WARNING
        /// otherwise.
        /// </summary>
        public bool ValidateTimeDiff(PDTestResult tstObj, double dMinTime_ms, double dMaxTime_ms, double dObtTime_Sec, bool bUpdateFail = true, string strErrDesc = "", bool bAddMinTimeInDesc = true)
        {
            bool bRetVal = false;

            try
            {
                if (tstObj != null)
                {
                    //Scale to ms
                    dObtTime_Sec = dObtTime_Sec * 1000;
                    // For example, 0.0151 s becomes 15.1 ms, which passes against 0 to 15.1 ms but
                    // fails against 0 to 15 ms.
                    if (dObtTime_Sec >= dMinTime_ms && dObtTime_Sec <= dMaxTime_ms)
                    {
                        // The "#0.###" format keeps at most three decimals, so 15.12345 shows as
                        // 15.123.
                        String minDesc = "Min= " + dMinTime_ms.ToString("#0.###") + "ms - ";
                        String maxDesc = "Max = " + dMaxTime_ms.ToString("#0.###") + "ms. Obtained time difference is " + dObtTime_Sec.ToString("#0.###") + "ms";

                        if (bAddMinTimeInDesc)
                        {
                            if (dMinTime_ms > 0)
                                maxDesc = minDesc + maxDesc;
                        }

                        tstObj.UpdateTestResult(TestResult.PASS);
                        tstObj.UpdateTestDesc(string.Format("[{0}] {1}", TestResult.PASS.DeclaredName(), maxDesc));
                        bRetVal = true;
                    }
                    else
                    {
                        String desc = "";
                        string strFail = TestResult.FAIL.DeclaredName();
                        // Without the minimum, the text states only the upper bound, matching
                        // callers that pass the inter-frame gap as a lower limit they do not want
                        // reported.
                        if (!bAddMinTimeInDesc)
                        {
                            //skip minTime
                            desc = desc + "Should be obtained within " + dMaxTime_ms.ToString("#0.###") + "ms. Obtained time difference is " + dObtTime_Sec.ToString("#0.###") + "ms";
                        }
                        else
                        {
                            // This branch rounds to four decimals with Math.Round instead of the
                            // three-decimal format used elsewhere.
                            desc += string.Format("Should be obtained between  {0}  ms {1} ms. Obtained time difference is {2} ms",
                                Math.Round(dMinTime_ms, 4), Math.Round(dMaxTime_ms, 4), Math.Round(dObtTime_Sec, 4));
                        }

                        // The tag text follows the verdict, so a WARNING result is not described
                        // as FAIL.
                        if (bUpdateFail)
                        {
                            tstObj.UpdateTestResult(TestResult.FAIL);
                        }
                        else
                        {
                            strFail = TestResult.WARNING.DeclaredName();
                            tstObj.UpdateTestResult(TestResult.WARNING);

                        }
                        if (strErrDesc != "")
                            tstObj.UpdateTestDesc(strErrDesc);
                        tstObj.UpdateTestDesc("[" + strFail + "] " + desc);
                    }
                }
            }
            catch (Exception ex)
            {
                LogExceptionIntoDebugLogger(ex);
            }
            return bRetVal;
        }

        /// <summary>The call above with the fail-update flag named Action, as some callers name it.</summary>
        public bool ValidateTimeDiff(PDTestResult tstObj, double dMinTime_ms, double dMaxTime_ms, double dObtTime_Sec, bool? Action)
        {
            // A null flag becomes true, so an out-of-range time is a FAIL unless the caller passes
            // false explicitly. Passing a plain bool here selects the first overload, which takes
            // bool.
            return ValidateTimeDiff(tstObj, dMinTime_ms, dMaxTime_ms, dObtTime_Sec, Action ?? true);
        }

        /// <summary>The call above with the fail-update flag named IsTime_In_seconts, as some callers name it.</summary>
        public bool ValidateTimeDiff(PDTestResult tstObj, double dMinTime_ms, double dMaxTime_ms, double dObtTime_Sec, bool? IsTime_In_seconts, string strErrDesc = "")
        {
            // Same mapping of null to true as above, with the extra error text forwarded
            // unchanged.
            return ValidateTimeDiff(tstObj, dMinTime_ms, dMaxTime_ms, dObtTime_Sec, IsTime_In_seconts ?? true, strErrDesc);
        }

        /// <summary>
        /// Times the gap from the stop of msgStPkt to the start of msgSpPkt, in ms, against
        /// inclusive limits, and returns true only on a pass. bIgnoreTimingValidation writes PASS
        /// without reading either message. A null tstObj is allowed: a pass is then only logged and
        /// a miss leaves no trace. If either message is missing, the result is a WARNING with the
        /// stored incomplete-sequence text and false is returned.
        /// </summary>
        public bool ValidateTimeDiff(PDTestResult tstObj, PDMessage msgStPkt, PDMessage msgSpPkt, double dExpTimeMin_ms, double dExpTimeMax_ms, bool bUpdateFail = true, String strErrDesc = "", String strPass_Desc = "", bool bIgnoreTimingValidation = false)
        {
            bool bRetVal = false;

            try
            {

                if (bIgnoreTimingValidation)
                {

                    tstObj.UpdateTestResult(TestResult.PASS);

                }
                else
                {
                    if (msgStPkt != null && msgSpPkt != null)
                    {
                        // Start time of the later packet minus stop time of the earlier one, in
                        // seconds. It is negative if the packets overlap or are passed in reverse,
                        // which then always falls below a non-negative minimum.
                        double dObtTime_Sec = msgSpPkt.dStartTime - msgStPkt.dStopTime;
                        //Scale to ms
                        dObtTime_Sec = dObtTime_Sec * 1000;



                        // Logs the raw second values next to the scaled ms difference, so the log
                        // shows both units.
                        FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.TEST_LOG,
                            "StartTime :" + msgSpPkt.dStartTime.ToString() + ", StopTime :" + msgStPkt.dStopTime.ToString()
                            + "ObtainedTime :" + dObtTime_Sec.ToString());
                        if (dObtTime_Sec >= dExpTimeMin_ms && dObtTime_Sec <= dExpTimeMax_ms)
                        {
                            String desc = " Obtained time difference is " + dObtTime_Sec.ToString("#0.###") + "ms, Expected time limit " + dExpTimeMin_ms.ToString("#0.###") + "ms to " + dExpTimeMax_ms.ToString("#0.###") + "ms";

                            if (tstObj != null)
                            {
                                // On a pass the description is written before the verdict, with
                                // the caller's pass text placed in front.
                                tstObj.UpdateTestDesc(strPass_Desc + " " + desc);
                                tstObj.UpdateTestResult(TestResult.PASS);
                            }
                            else
                            {
                                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.SYSTEM_LOG, "Obtained time difference is " + dObtTime_Sec.ToString("#0.###") + "ms, Expected time limit " + dExpTimeMin_ms.ToString("#0.###") + "ms to " + dExpTimeMax_ms.ToString("#0.###") + "ms");

                            }

                            bRetVal = true;
                        }
                        else
                        {
                            String desc = "";


                            desc = desc + " Should be obtained between " + dExpTimeMin_ms.ToString("#0.###") + "ms - " + dExpTimeMax_ms.ToString("#0.###") + "ms. Obtained time difference is " + dObtTime_Sec.ToString("#0.###") + "ms";

                            if (tstObj != null)
                            {
                                // On a miss the caller's error text comes before the limit
                                // description, then the verdict follows bUpdateFail.
                                if (strErrDesc != "")
                                    tstObj.UpdateTestDesc(strErrDesc);
                                tstObj.UpdateTestDesc(desc);
                                if (bUpdateFail)
                                    tstObj.UpdateTestResult(TestResult.FAIL);
                                else
                                    tstObj.UpdateTestResult(TestResult.WARNING);

                            }
                        }

                        if (tstObj != null)
                        {
                            // Runs after both a pass and a miss. It stores the start packet's
                            // global index offset by GetProtCaptureIndex, so the result points at
                            // the first packet of the measured pair.
                            tstObj.ProtCaptureIndex = GetProtCaptureIndex() + msgStPkt.ActualGlobalIndex;
                        }
                    }
                    else
                    {

                        if (tstObj != null)
                        {
                            tstObj.UpdateTestResult(TestResult.WARNING);
                            tstObj.UpdateTestDesc(m_IncompleteErrDesc);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                LogExceptionIntoDebugLogger(ex);
            }
            return bRetVal;
        }

        /// <summary>
        /// Checks that an expected AMS element was captured and has the expected message type. The
        /// element's last or first obtained index is used, according to isFirstPDMsgIndex, and the
        /// message is returned through pdMsg. The method returns false when the element is absent,
        /// the slot is empty or the type differs. Verdicts are written along the way.
        /// </summary>
        public bool IsAMSElementPresentCheck(AtomicMessageSequence curAMS, int amsElementIndex, PDTestResult valTestResult, ValidateMsgSeq validateMsg, out PDMessage pdMsg, bool isFirstPDMsgIndex = false)
        {
            bool result = true;
            pdMsg = null;
            try
            {
                //elementIndex = 2 for PS_RDY
                var isFound = false;
                int Index = -1;
                if (curAMS.ExpAMS != null)
                {
                    if (curAMS.ExpAMS.AmsElement.Count > amsElementIndex)
                    {
                        if (isFirstPDMsgIndex)
                        {
                            Index = curAMS.ExpAMS.AmsElement[amsElementIndex].FirstObtainedPDMsgIndex;
                        }
                        else
                        {
                            Index = curAMS.ExpAMS.AmsElement[amsElementIndex].ObtainedPDMsgIndex;
                        }

                        // Only indexes above zero count as found, so the default of -1, a missing
                        // ExpAMS, a too-short element list and an index of 0 all take the
                        // incomplete-sequence path.
                        if (Index > 0)
                        {
                            isFound = true;
                        }
                    }
                }

                if (!isFound)
                {
                    // The incomplete-sequence classifier writes the verdict, and pdMsg stays null.
                    UpdateInComplete_Seq(valTestResult, curAMS);
                    result = false;
                    return result;
                }
                // The total message list is indexed directly by the obtained global index.
                pdMsg = m_ObjConfHelp.StrmServ.ObjCClinestreamer_PortA.TotalmsgList[Index];
                if (pdMsg != null)
                {
                    // A match needs both the primary and the secondary message type. The secondary
                    // name is left out of the text when it is NONE.
                    if (pdMsg.msgType == validateMsg.MsgTyp && validateMsg.msgTypeSec == pdMsg.msgTypeSec)
                    {
                        valTestResult.UpdateTestResult(TestResult.PASS);
                        valTestResult.UpdateTestDesc(String.Format("{0} sent {1} {2} message", (pdMsg.IsTesterMsg ? OriginType.TESTER : OriginType.DEVICE).DeclaredName(), pdMsg.msgType.DeclaredName(), (int)validateMsg.msgTypeSec == (int)MsgTypeSec.NONE ? "" : validateMsg.msgTypeSec.DeclaredName()));
                        valTestResult.MapPacketDetails(pdMsg);
                    }
                    else if (pdMsg.msgType == MsgType.MsgType_Vendor_Defined)
                    {
                        // A Vendor Defined message that failed the type match is judged by its VDM
                        // command alone. result stays true in this branch whichever verdict is
                        // written.
                        if (validateMsg.VdmInt == pdMsg.vdmCmd)
                        {
                            valTestResult.UpdateTestResult(TestResult.PASS);
                        }
                        else
                        {
                            valTestResult.UpdateTestResult(TestResult.FAIL);
                        }
                        valTestResult.UpdateTestDesc(String.Format("{0} sent {1} {2} message", (pdMsg.IsTesterMsg ? OriginType.TESTER : OriginType.DEVICE).DeclaredName(), pdMsg.msgType.DeclaredName(), validateMsg.VdmInt == VDM_CMD.NONE ? "" : validateMsg.VdmInt.DeclaredName()));
                        valTestResult.MapPacketDetails(pdMsg);
                    }
                    else
                    {
                        // Any other type is a WARNING if the tester sent it and a FAIL if the
                        // device did.
                        valTestResult.UpdateTestResult(pdMsg.IsTesterMsg ? TestResult.WARNING : TestResult.FAIL);
                        valTestResult.UpdateTestDesc(String.Format("{0} sent {1} {2} message", (pdMsg.IsTesterMsg ? OriginType.TESTER : OriginType.DEVICE).DeclaredName(), pdMsg.msgType.DeclaredName(), (int)validateMsg.msgTypeSec == (int)MsgTypeSec.NONE ? "" : validateMsg.msgTypeSec.DeclaredName()));
                        valTestResult.MapPacketDetails(pdMsg);
                        result = false;
                    }
                }
                else
                {
                    // For an empty slot, blame goes to the sender the expectation names, not to a
                    // captured message.
                    valTestResult.UpdateTestResult(validateMsg.IstesterMsg ? TestResult.WARNING : TestResult.FAIL);
                    valTestResult.UpdateTestDesc(String.Format("{0} {1} message is missing", (validateMsg.IstesterMsg ? OriginType.TESTER : OriginType.DEVICE).DeclaredName(), validateMsg.MsgTyp.DeclaredName()));
                    result = false;
                }
            }
            catch (Exception ex)
            {
                result = false;
                LogExceptionIntoDebugLogger(ex);
            }
            return result;

        }

        /// <summary>
        /// Explains why an AMS did not complete and writes the verdict. It returns true exactly
        /// when a FAIL is written. A DUT timeout or missing packet is a FAIL. A tester timeout or
        /// missing packet is only a WARNING unless the messages after the AMS show a hard reset, a
        /// DUT fail assertion or error recovery, which makes it a FAIL. Any other status is
        /// reported as an unknown FAIL.
        /// </summary>
        public bool UpdateInComplete_Seq(PDTestResult testObj, AtomicMessageSequence amsCurrent)
        {
            bool result = false;
            try
            {
                string amsDetails = "";
                if (amsCurrent != null)
                {
                    // The AMS name is added to the descriptions in the form " in <name>".
                    amsDetails = String.Format(" in {0}", amsCurrent.m_AMSName.DeclaredName());
                }
                if (amsCurrent.AMSCompletionStatus == AMSStatus.INCOMPLETE_DUT_TIMEOUT || amsCurrent.AMSCompletionStatus == AMSStatus.INCOMPLETE_DUT_MISSING)
                {
                    result = true;
                    testObj.UpdateTestDesc(String.Format("DUT packet missing {0}, verify the AMS/Protocol capture and confirm the failure at AMS Index #{1}.", amsDetails, amsCurrent.AmsIndex));
                    testObj.UpdateTestResult(TestResult.FAIL);
                }
                else if (amsCurrent.AMSCompletionStatus == AMSStatus.INCOMPLETE_TESTER_TIMEOUT || amsCurrent.AMSCompletionStatus == AMSStatus.INCOMPLETE_TESTER_MISSING)
                {
                    // A tester-side gap is promoted to a device FAIL only when CheckAMSFailureCase
                    // finds evidence that the device caused it.
                    bool bDUTFAILCase = CheckAMSFailureCase(amsCurrent);
                    if (bDUTFAILCase)
                    {
                        result = true;
                        testObj.UpdateTestDesc(String.Format("Verify the AMS/Protocol capture and confirm the failure at AMS Index #{0}.", amsCurrent.AmsIndex));
                        testObj.UpdateTestResult(TestResult.FAIL);
                    }
                    else
                    {
                        // Without that evidence, the gap is only a WARNING.
                        testObj.UpdateTestDesc(String.Format("Tester packet missing {0}, verify the AMS/Protocol capture and confirm the failure at AMS Index #{1}.", amsDetails, amsCurrent.AmsIndex));
                        testObj.UpdateTestResult(TestResult.WARNING);
                    }
                }
                else
                {
                    result = true;
                    testObj.UpdateTestDesc("Unknown failure " + amsDetails + ", Verify the AMS/protocol capture and confirm the failure.");
                    testObj.UpdateTestResult(TestResult.FAIL);
                }

            }
            catch (Exception ex)
            {
                LogExceptionIntoDebugLogger(ex);
            }

            return result;
        }
        /// <summary>
        /// Scans the messages from the current AMS's stop index up to and including the start index
        /// of the next AMS, found from the current start index. It reports true at the first Hard
        /// Reset, group command DUT fail assertion, or any message marked error recovery. For
        /// example, an AMS spanning 40 to 45 followed by one starting at 52 has messages 45 to 52
        /// checked. Any exception returns false.
        /// </summary>
        private bool CheckAMSFailureCase(AtomicMessageSequence amsCurrent)
        {
            bool bDUTFail = false;
            try
            {
                AtomicMessageSequence NextSRC_Cap_AMS = m_ObjConfHelp.StrmServ.GetAMSList_PortA.GetNextAMS(amsCurrent.GlobalStIndex);
                int i = amsCurrent.GlobalSpIndex;
                while (i <= NextSRC_Cap_AMS.GlobalStIndex)
                {
                    PDMessage Msg_Act = m_ObjConfHelp.StrmServ.ObjCClinestreamer_PortA.GetMessageFromTotallist(i);
                    if (Msg_Act.msgType == MsgType.MsgType_Hard_Reset || (Msg_Act.msgType == MsgType.MsgType_GroupCmd && Msg_Act.msgTypeSec == MsgTypeSec.DUT_FAIL_ASSERTION) || Msg_Act.msgTypeSec == MsgTypeSec.ERROR_RECOVERY)
                    {
                        bDUTFail = true;
                        break;
                    }
                    i++;
                }
            }
            catch (Exception ex)
            {
                LogExceptionIntoDebugLogger(ex);
            }

            return bDUTFail;
        }

        /// <summary>
        /// Compares the spec revision field decoded from the message header with rev. On a match,
        /// bIsValComplete is returned unchanged. On a mismatch a WARNING (tester sender) or FAIL
        /// (device sender) is written, and true is returned. There is no try/catch here, so
        /// exceptions from decoding reach the caller.
        /// </summary>
        public bool CheckSpecRevision(PD_Spec_Revision rev, PDTestResult res, bool bIsValComplete, PDMessage msgRequestTester)
        {
            PDOData msgData = UsbPDHelper.GetHeaderDetails(msgRequestTester.Header, msgRequestTester.sopType, msgRequestTester.msgType);
            if (msgData.GetPDOElement(PDOEnum.PDOCOLHEAD_SPEC_REVISION).DecValue == (int)rev)
            {
            }
            else
            {
                if (msgRequestTester.IsTesterMsg)
                    res.UpdateTestResult(TestResult.WARNING);
                else res.UpdateTestResult(TestResult.FAIL);

                // The decoded numeric field is cast to PD_Spec_Revision only to print its name
                // next to the expected one.
                res.UpdateTestDesc(String.Format("Specification revision in {0} is {1}, Expected {2}", msgRequestTester.msgType.DeclaredName(), ((PD_Spec_Revision)(int)msgData.GetPDOElement(PDOEnum.PDOCOLHEAD_SPEC_REVISION).DecValue).DeclaredName(), rev.DeclaredName()));
                bIsValComplete = true;
            }

            return bIsValComplete;
        }

        /// <summary>
        /// Polls the capture every 500 ms until one of three things happens. A tester ADC data
        /// reset assertion appears, and then the ADC read check is tried. Or iItrCnt_500ms polls in
        /// a row see no new CC-line messages. Or the poll count exceeds iMaxTimeout_sec. With the
        /// defaults, 30 quiet polls end the wait after about 15 s of silence, and the cap ends it
        /// after 121 polls.
        /// </summary>
        public void Read_All_Packets_Dynamic_Delay(int iMaxTimeout_sec = 120, int iItrCnt_500ms = 30)
        {
            int itrCnt = iItrCnt_500ms;
            int iCurrItrVal = itrCnt;
            int iCurProtCntIndex = m_StrmServ.GetCCLineMsg.Count;
            int iSeconds = 0;

            do
            {
                // The assertion is searched for on every poll, so its arrival ends the wait even
                // while packets are still coming in.
                PDMessage startAssertion = m_StrmServ.GetAssertionMsgs.Find(x => x.IsTesterMsg == true && x.msgTypeSec == MsgTypeSec.ADC_DATA_RST_ASSERTION);

                if (startAssertion != null)
                {
                    FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.TEST_LOG, "Read_All_Packets_Dynamic_Delay StAssertion Found :" + startAssertion.StopTickIndex + "-->> " + DateTime.Now.ToString() + " ");
                    bool bADCRead = false;
                    // Up to two immediate ADC read checks run without a wait between them. The
                    // loop ends after them whether or not the data was read.
                    for (int i = 0; i < 2; i++)
                    {
                        FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.TEST_LOG, " LastADCTimeStamp before ADCRead " + FWAppObj.FWHost.RTDataManager.LastADCTimeStamp);
                        bADCRead = FWAppObj.FWHost.RTDataManager.CheckIfADCDataRead(startAssertion.StopTickIndex);
                        FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.TEST_LOG, " LastADCTimeStamp before ADCRead " + FWAppObj.FWHost.RTDataManager.LastADCTimeStamp);
                        if (bADCRead)
                            break;
                    }

                    break;
                }
                else if (m_StrmServ.GetCCLineMsg.Count > iCurProtCntIndex)
                {
                    // Each poll that sees new messages restarts the quiet-poll countdown from its
                    // full value.
                    iCurProtCntIndex = m_StrmServ.GetCCLineMsg.Count;
                    iCurrItrVal = itrCnt;
                }
                else
                    iCurrItrVal--;

                WaitFor(500);
                // Counts polls, not seconds, and each poll waits 500 ms.
                iSeconds++;
                if (iSeconds > iMaxTimeout_sec)
                    return;
            } while (iCurrItrVal > 0);
        }

        /// <summary>The call above under the names some callers give its two limits.</summary>
        public void Read_All_Packets_Dynamic_Delay(int? dataReadingTimeoutInMs, int? timeWaitForNextPktInSec = null)
        {
            // Null arguments become the defaults of 120 and 30. They are passed positionally as
            // the poll cap and the quiet-poll count.
            Read_All_Packets_Dynamic_Delay(dataReadingTimeoutInMs ?? 120, timeWaitForNextPktInSec ?? 30);
        }

        /// <summary>
        /// Blocks the calling thread in a spin loop until the wall-clock time from DateTime.Now has
        /// advanced by at least waitTimeMilli ms. Values of zero or below are raised to 1 ms.
        /// Elapsed time is measured in DateTime ticks of 100 ns each.
        /// </summary>
        public static void WaitFor(int waitTimeMilli)
        {
            try
            {
                if (waitTimeMilli <= 0)
                    waitTimeMilli = 1;

                long beg = DateTime.Now.Ticks;
                long end = beg;
                long dif = end - beg;
                int dummy = 0;

                while (true)
                {
                    dummy++;
                    end = DateTime.Now.Ticks;
                    dif = end - beg;
                    TimeSpan ts = new TimeSpan(dif);

                    if (ts.TotalMilliseconds >= waitTimeMilli)
                    {
                        break;
                    }
                    dummy = 0;
                }
            }
            catch (Exception ex)
            {
                LogExceptionIntoDebugLogger(ex);
            }
        }

        /// <summary>
        /// Builds the AMS list from the whole port A total message list, leaving out the given
        /// message types. The list is stored in _AMSList for later lookups, and the same reference
        /// is returned. If generation throws, a new empty list is returned and _AMSList keeps its
        /// previous value.
        /// </summary>
        public List<AtomicMessageSequence> Generate_And_ValidateAMS(PDTestResult testObj, List<MsgType> skipMsg = null)
        {
            List<AtomicMessageSequence> amsList = new List<AtomicMessageSequence>();
            try
            {
                
                _AMSList = _AMSGenerator.GenerateAMSList((m_StrmServ.ObjCClinestreamer_PortA.TotalmsgList), skipMsg);
                amsList = _AMSList;
            }
            catch (Exception ex)
            {
                LogExceptionIntoDebugLogger(ex);
            }

            return amsList;
        }

        public void ResetAMSChanges()
        {
            try
            {
                // A fresh generator drops any state kept from an earlier list. The stored list is
                // then replaced by an empty one.
                ResetAMSGenerator();
                _AMSList = new List<AtomicMessageSequence>();
            }
            catch (Exception ex)
            {
                LogExceptionIntoDebugLogger(ex);
            }
        }

        public void ResetAMSGenerator()
        {
            try
            {
                _AMSGenerator = new AMSGenerator();
            }
            catch (Exception ex)
            {
                LogExceptionIntoDebugLogger(ex);
            }
        }

        /// <summary>
        /// Finds the first step request group command in msgList whose msgID equals stepID. Its
        /// global index is returned through the out parameter, and the method returns the AMS that
        /// holds the very next message in the total list. A missing assertion or no following
        /// message gives a WARNING and null. The out index stays 0 when the assertion is not found.
        /// </summary>
        public AtomicMessageSequence FindAMSForStepID(PDTestResult objTestCase, List<PDMessage> msgList, int stepID, out int grupCmdStepActualMsgInd)
        {
            AtomicMessageSequence amsForstep = null;
            grupCmdStepActualMsgInd = 0;
            try
            {
                var stepRequestMsg = msgList.Find(x => x.msgType == MsgType.MsgType_GroupCmd && x.msgTypeSec == MsgTypeSec.STEP_REQUEST_ASSERTION && x.msgID == stepID);//Dynamic index
                if (stepRequestMsg == null)
                {
                    objTestCase.UpdateTestResult(TestResult.WARNING);
                    objTestCase.UpdateTestDesc(String.Format("Check the {0} {1} assertion in the protocol trace", MsgTypeSec.STEP_REQUEST_ASSERTION.DeclaredName(), stepID));
                }
                else
                {
                    grupCmdStepActualMsgInd = stepRequestMsg.ActualGlobalIndex;
                    var amsList = DataStrmService.GetAMSList_PortA;
                    // The total list is indexed by global index, so an assertion at 57 needs at
                    // least 59 entries for entry 58 to exist.
                    if (DataStrmService.ObjCClinestreamer_PortA.TotalmsgList.Count <= grupCmdStepActualMsgInd + 1)
                    {
                        objTestCase.UpdateTestResult(TestResult.WARNING);
                        objTestCase.UpdateTestDesc(String.Format("Check the packets after the {0} {1} assertion in the protocol trace", MsgTypeSec.STEP_REQUEST_ASSERTION.DeclaredName(), stepID));
                        return amsForstep;
                    }
                    var msgForstep = DataStrmService.ObjCClinestreamer_PortA.TotalmsgList[grupCmdStepActualMsgInd + 1];
                    amsForstep = amsList.GetAMSForMsg(msgForstep.ActualGlobalIndex);
                }
            }
            catch (Exception ex)
            {
                LogExceptionIntoDebugLogger(ex);
            }

            return amsForstep;
        }

        /// <summary>
        /// Limits msgList to the current iteration window, inclusive at both ends by global index.
        /// It finds the check assertion whose msgID equals checkID and hands the rest to
        /// FindAMSUsingCheckIDAssertion. A negative window bound gives a WARNING and null, with
        /// both out values left at 0.
        /// </summary>
        public AtomicMessageSequence FindAMSForCheckID(PDTestResult objTestCase, int checkID, CurrentIterationDetails objCurrentIterationDetails, out int grupCmdStepActualMsgInd, out int nextCheckIDIndex, AMSName amsName = AMSName.ALL)
        {
            AtomicMessageSequence amsForcheckID = null;
            grupCmdStepActualMsgInd = 0;
            nextCheckIDIndex = 0;
            try
            {
                //Get the particular iteration packet ActualGlobalIndex
                if (objCurrentIterationDetails.iStMsgList >= 0 && objCurrentIterationDetails.iSpMsgList >= 0)
                {
                    var allmsgFromList = objCurrentIterationDetails.msgList.FindAll(x => x.ActualGlobalIndex >= objCurrentIterationDetails.iStMsgList && x.ActualGlobalIndex <= objCurrentIterationDetails.iSpMsgList);
                    var actualMgsList = allmsgFromList;
                    // Only the first matching assertion in the window is used. A null result is
                    // handled by the callee as a WARNING.
                    var grupcheckID = actualMgsList.Find(x => x.msgType == MsgType.MsgType_GroupCmd && x.msgTypeSec == MsgTypeSec.CHECK_ASSERTION && x.msgID == checkID);                    
                    FindAMSUsingCheckIDAssertion(objTestCase, checkID, objCurrentIterationDetails, ref grupCmdStepActualMsgInd, ref nextCheckIDIndex, amsName, ref amsForcheckID, actualMgsList, grupcheckID);
                }
                else
                {
                    objTestCase.UpdateTestResult(TestResult.WARNING);
                    objTestCase.UpdateTestDesc(String.Format("Check the {0} {1} assertion in the protocol trace.", MsgTypeSec.CHECK_ASSERTION.DeclaredName(), checkID));
                    return amsForcheckID;
                }
            }
            catch (Exception ex)
            {
                LogExceptionIntoDebugLogger(ex);
            }
            return amsForcheckID;
        }

        /// <summary>
        /// Locates the AMS tested by one check assertion and the index where its check ends. From
        /// the message after the assertion, the scan moves forward to the first plain controller
        /// message (not Hard or Cable Reset, no secondary type) or to the next check assertion. The
        /// AMS holding that message becomes the result. If no such message exists, the last message
        /// in the list is used.
        /// </summary>
        public void FindAMSUsingCheckIDAssertion(PDTestResult objTestCase, int checkID, CurrentIterationDetails objCurrentIterationDetails, ref int grupCmdStepActualMsgInd, ref int nextCheckIDIndex, AMSName amsName, ref AtomicMessageSequence amsForcheckID, List<PDMessage> actualMgsList, PDMessage grupcheckID)
        {
            if (grupcheckID == null)
            {
                objTestCase.UpdateTestResult(TestResult.WARNING);
                objTestCase.UpdateTestDesc(String.Format("Check the {0} {1} assertion in the protocol trace", MsgTypeSec.CHECK_ASSERTION.DeclaredName(), checkID));
            }
            else
            {
                grupCmdStepActualMsgInd = grupcheckID.ActualGlobalIndex;
                var amsList = DataStrmService.GetAMSList_PortA;
                // An assertion index past the list end gives a WARNING. When the assertion is the
                // last message, neither branch runs, so the AMS stays null with only the out index
                // set.
                if (DataStrmService.ObjCClinestreamer_PortA.TotalmsgList.Count <= grupCmdStepActualMsgInd)
                {
                    objTestCase.UpdateTestResult(TestResult.WARNING);
                    objTestCase.UpdateTestDesc(String.Format("Check the packets after the {0} {1} assertion in the protocol trace", MsgTypeSec.CHECK_ASSERTION.DeclaredName(), checkID));
                    return;
                }

                if (DataStrmService.ObjCClinestreamer_PortA.TotalmsgList.Count > grupCmdStepActualMsgInd + 1)
                {
                    var msgForcheckID = DataStrmService.ObjCClinestreamer_PortA.TotalmsgList[grupCmdStepActualMsgInd + 1];
                    // Starts at the message after the assertion, since list position and global
                    // index coincide in this lookup.
                    for (int Cnt = msgForcheckID.ActualGlobalIndex; Cnt < DataStrmService.ObjCClinestreamer_PortA.TotalmsgList.Count; Cnt++)
                    {
                        msgForcheckID = DataStrmService.ObjCClinestreamer_PortA.TotalmsgList[Cnt];
                        if (msgForcheckID.m_MsgCategory == MsgCatagory.CONTROLLER && msgForcheckID.msgType != MsgType.MsgType_Hard_Reset && msgForcheckID.msgType != MsgType.MsgType_Cable_Reset && msgForcheckID.msgTypeSec == MsgTypeSec.NONE)
                        {
                            break;
                        }

                        if (msgForcheckID.msgTypeSec == MsgTypeSec.CHECK_ASSERTION)
                        {
                            break;
                        }
                    }
                    amsForcheckID = amsList.GetAMSForMsg(msgForcheckID.ActualGlobalIndex);

                    // Looks for the next check assertion of any ID after this one inside the
                    // window.
                    var nxtCmdstepPkt = actualMgsList.Find(x => x.msgType == MsgType.MsgType_GroupCmd && x.msgTypeSec == MsgTypeSec.CHECK_ASSERTION && x.ActualGlobalIndex > grupcheckID.ActualGlobalIndex);
                    if (nxtCmdstepPkt != null)
                    {
                        // The end is capped at the window end. For example, a next assertion at
                        // 120 with the window ending at 110 gives 110.
                        if (objCurrentIterationDetails.iSpMsgList > nxtCmdstepPkt.ActualGlobalIndex)
                        {
                            nextCheckIDIndex = nxtCmdstepPkt.ActualGlobalIndex;
                        }
                        else
                        {
                            nextCheckIDIndex = objCurrentIterationDetails.iSpMsgList;
                        }
                    }
                    else
                    {
                        // With no later check assertion, the end becomes the last controller
                        // message after the assertion that is not a Hard Reset, or else the window
                        // end.
                        var lstmsgPkt = actualMgsList.FindLast(x => x.m_MsgCategory == MsgCatagory.CONTROLLER && x.msgType != MsgType.MsgType_Hard_Reset && x.ActualGlobalIndex > grupcheckID.ActualGlobalIndex);
                        if (lstmsgPkt != null)
                        {
                            nextCheckIDIndex = lstmsgPkt.ActualGlobalIndex;
                        }
                        else
                        {
                            nextCheckIDIndex = objCurrentIterationDetails.iSpMsgList;
                        }
                    }

                    // With a name filter, the walk goes from the found message toward
                    // nextCheckIDIndex and stops at the first AMS with the requested name or named
                    // ALL. If none matches, the result keeps whatever the last lookup returned.
                    if (amsName != AMSName.ALL)
                    {
                        //Skip if the AMS does not belong to the given AMS name
                        for (int Cnt = msgForcheckID.ActualGlobalIndex; Cnt < nextCheckIDIndex; Cnt++)
                        {
                            amsForcheckID = amsList.GetAMSForMsg(Cnt);
                            if (amsForcheckID != null)
                            {
                                if (amsForcheckID.m_AMSName != amsName && amsForcheckID.m_AMSName != AMSName.ALL)
                                {
                                    // Jumps to the end of the non-matching AMS. The loop increment
                                    // then moves to the message after it, so an AMS spanning 60 to
                                    // 64 is skipped and the walk resumes at 65.
                                    Cnt = amsForcheckID.GlobalSpIndex;
                                }
                                else
                                {
                                    break;
                                }
                            }
                        }
                    }
                }
            }
        }
    }
}
