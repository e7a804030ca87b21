/*
 * Checks, for each PD mode in a capture, the timing and content of Source_Capabilities after a
 * Hard Reset, and whether the sink under test then sends a Request. In each mode, the sequence
 * mapped to check 1 must start with the Hard Reset followed by Source_Capabilities.
 * HardResetValidation_As1 times that Source_Capabilities against the moment VBUS recovers to
 * vSafe5V, which GetSinkCapWaitTime finds. It then validates the first PDO and, for Rev 3, the Rp
 * indication, and looks for the sink's reply. Only when no reply follows does it return true;
 * RequestMsg_As2 then walks the repeated Source_Capabilities transmissions, checking their spacing
 * and GoodCRC until the sink's Request appears. Both assertion results are attached to each mode's
 * child result whichever path ran, even when no sequence was found.
 */
using System;
using System.Collections.Generic;
using SelvaDex;
using AppFrameWork;
using TestCaseHelper;
using NorveVo.AMS_validation;
using CaptureLibIndex = AppFrameWork.LSADC_Channel;

namespace USB_PDModule.USBPD_Rev2.Protocol_tests
{
    internal class TEST_PD_PROT_SNK_3_SinkWaitCapTimer_Deadline : USBPD_2_TestCase
    {
        public override SupportedPDMode m_SupportedPDVersion { get; set; }

        public TEST_PD_PROT_SNK_3_SinkWaitCapTimer_Deadline(TestCaseDetails objtstCaseDetails, USBPDConfigHelper tstrUtil, PDValidationHelper valHelper)
                                  : base(objtstCaseDetails, tstrUtil, valHelper)
        {
            // This class runs only in PD 3 mode. IsFWImple is set here, but this class does not
            // read it again.
            m_SupportedPDVersion = SupportedPDMode.OnlyPD3;
            IsFWImple = FWAppObj.FWHost.PDMCurrentTestFWImpl;
        }

        // this function to configure the states when the test case is selected in the tree
        public override bool PreConfigure()
        {
            bool bReturn = false;
            try
            {
                // The method returns false only if the base throws, because the exception is
                // logged and not rethrown.
                bReturn = base.PreConfigure();
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
            return bReturn;
        }

        // this function to configure the cap descriptor before constructing PDC group.
        public override bool Configure()
        {
            bool bRes = false;
            try
            {
                // bRes is set to true before base.Configure runs, so true is returned even if the
                // base call throws; that exception is only logged.
                bRes = true;

                base.Configure();
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
            return bRes;
        }

        // this function to add the message after the constructing actual PDC group.
        public override bool ConstructAfterPDCMessageGroup()
        {
            // The try block is empty, so this method always returns false.
            var result = false;
            try
            {
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
            return result;
        }


        public override PDTestResult Validate()
        {
            // base.Validate and the PC/CP assertion check run outside the try, so an exception
            // from either reaches the caller. A true from the assertion check returns the result
            // before any mode is examined.
            base.Validate();
            PDTestResult testCaseResult = new PDTestResult("SinkWaitCapTimer Deadline Check", "");
            if (m_ObjPD2Helper.Check_PC_CP_Assertion(testCaseResult)) return testCaseResult;

            try
            {
                //get all am list present in the capture
                List<AtomicMessageSequence> stAMSList = m_ObjConfHelp.StrmServ.GetAMSList_PortA;
                Dictionary<int, PDModeDetails> modeDetailsDict = m_ObjPD2Helper.m_SupportedPDModes_Details.DictPDModeIndex;
                List<PDMessage> msgList = m_ObjConfHelp.StrmServ.ObjCClinestreamer_PortA.TotalmsgList;
                // spAMSIndex, spMsgIndex and rev are shared across iterations but are overwritten
                // for each mode before they are used.
                int spAMSIndex = 0, spMsgIndex = 0;
                PD_Spec_Revision rev = PD_Spec_Revision.RevUnknown;
                for (int ii = 0; ii < modeDetailsDict.Count; ii++)
                {
                    PDTestResult testResult = new PDTestResult("", "");
                    PDTestResult HardResetCheck_As1 = new PDTestResult(testCaseName: $"{MsgType.Hard_Reset.DeclaredName()} check", testCaseId: "TEST.PD.PROT.SNK.3#1");
                    PDTestResult ReqmsgCheck_As2 = new PDTestResult(testCaseName: $"{MsgType.Request.DeclaredName()} message check", testCaseId: "TEST.PD.PROT.SNK.3#2");
                    // The per-mode wrapper gets low update priority. Each mode gets fresh #1 and
                    // #2 results, so one mode's verdict cannot carry into the next.
                    testResult.SetTestResultUpdatePriority(TestValidationPriority.LOW_PRIORITY);
                    int stAMSIndex = -1, stMsgIndex = -1;
                    rev = modeDetailsDict[ii].rev;

                    m_ObjPD2Helper.m_SupportedPDModes_Details.GetAMSStSpInd(ii, out stAMSIndex, out stMsgIndex, stAMSList);
                    m_ObjPD2Helper.m_SupportedPDModes_Details.GetAssertionPacketStSpInd(ii, out spAMSIndex, out spMsgIndex, msgList);
                    CurrentIterationDetails currentIterationDetail = new CurrentIterationDetails(msgList, spAMSIndex, spMsgIndex, stAMSList, stAMSIndex, stMsgIndex);

                    testResult.TestName = modeDetailsDict[ii].TestCondition.DeclaredName();

                    int iCheckId = 1, iSTAMSIndex = 0, iStMsgIndex = 0;
                    bool IsHardReset = false;
                    // Check 1's sequence is looked up into the top-level result, not the per-mode
                    // one. A null leaves both assertion results untouched, yet they are still
                    // attached below.
                    AtomicMessageSequence objSTAMS = m_ObjPD2Helper.FindAMSForCheckID(testCaseResult, iCheckId, currentIterationDetail, out iSTAMSIndex, out iStMsgIndex, AMSName.AMS_SST);

                    if (objSTAMS != null)
                    {
                        PDMessage msgSrcCap = null;
                        // msgSrcCap is filled through ref with the Source_Capabilities found after
                        // the Hard Reset, and it becomes RequestMsg_As2's starting point. Check 2
                        // runs only when HardResetValidation_As1 returned true; otherwise check 2
                        // is marked algorithm-dependent with a possible false negative.
                        IsHardReset = HardResetValidation_As1(objSTAMS, currentIterationDetail, rev, HardResetCheck_As1, ref msgSrcCap);

                        if (IsHardReset)
                        {
                            RequestMsg_As2(msgSrcCap, currentIterationDetail, ReqmsgCheck_As2);
                        }
                        else
                            ReqmsgCheck_As2.UpdateTestResult(TestResult.ALGORITHMDEPENDENCYWITHPOSSIBLE_FALSENEGATIVE);
                    }

                    testResult.AddTest(HardResetCheck_As1);
                    testResult.AddTest(ReqmsgCheck_As2);
                    testCaseResult.AddTest(testResult);
                }
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
            return testCaseResult;
        }

        #region Outer Function

        /// <summary>
        /// Validate the Hard Reset 
        /// </summary>
        private bool HardResetValidation_As1(AtomicMessageSequence hardRstAms, CurrentIterationDetails objCurrentIterationDetails, PD_Spec_Revision rev, PDTestResult hardRstCheck_As1, ref PDMessage msgSrcCap)
        {
            var result = false;
            try
            {
                // Element 0 must be the Hard Reset (Hard Reset signalling type, collision index 0)
                // and element 1 the Source_Capabilities. Because msgSrcCap is passed as an out
                // argument, the second lookup always assigns it, even when it returns false.
                ValidateMsgSeq validateMsgSeq = new ValidateMsgSeq(msgType: MsgType.Hard_Reset, bUUT: true, iCollisionIndex: 0, sop_type: SOP_TYPE.SOP_TYPE_HardReset);
                bool flag = m_ObjPD2Helper.IsAMSElementPresentCheck(hardRstAms, 0, hardRstCheck_As1, validateMsgSeq, out PDMessage Msg_Hardreset, false);
                if (flag)
                {
                    validateMsgSeq = new ValidateMsgSeq(msgType: MsgType.Source_Capabilities, bUUT: true);
                    flag = m_ObjPD2Helper.IsAMSElementPresentCheck(hardRstAms, 1, hardRstCheck_As1, validateMsgSeq, out msgSrcCap, true);
                    if (flag)
                    {
                        //VBUS must transition to vSafe5V before the Port Partner can send Source_Capabilities within time. (tTypeCSinkWaitCap)
                        double WaitCapTime = GetSinkCapWaitTime(Msg_Hardreset, msgSrcCap, PDSpecLimits.vSafe5V_Min);
                        // The timing passes when 0 < WaitCapTime <= tTypeCSinkWaitCap_Min. A value
                        // of zero means no VBUS crossing was found, and a negative value means
                        // Source_Capabilities ended before VBUS reached vSafe5V; both fall to
                        // FAILED. For example, if VBUS reaches vSafe5V at 1.650 s and
                        // Source_Capabilities stops at 1.800 s, WaitCapTime is 0.150 s, which
                        // passes if the limit is at least 0.150.
                        if ((WaitCapTime > 0) && (WaitCapTime <= PDSpecLimits.tTypeCSinkWaitCap_Min))
                        {
                            // The description prints the fixed value 0.31, not the constant used
                            // in the comparison.
                            hardRstCheck_As1.UpdateTestDesc($"{OriginType.TESTER.DeclaredName()} transmits {MsgType.Source_Capabilities.DeclaredName()} within tTypeCSinkWaitCap min ({0.31}) S");
                            // The PDO and Rp checks run before the reply lookup, and each may mark
                            // FAILED with its own description; the lines below then update the
                            // same result again.
                            ValidateSourceCapMessage(msgSrcCap, hardRstCheck_As1);
                            if (rev == PD_Spec_Revision.Rev3)
                                ValidateRpPackets(objCurrentIterationDetails, hardRstCheck_As1);
                            validateMsgSeq = new ValidateMsgSeq(msgType: MsgType.Source_Capabilities, bUUT: true, iCollisionIndex: 0, sop_type: SOP_TYPE.SOP_TYPE_SOP, iPktIndex: msgSrcCap.ActualGlobalIndex);
                            PDMessage reqGoodCRCmsg = m_ObjPD2Helper.GetPDMsgResponseFromList(objCurrentIterationDetails.msgList, msgSrcCap.ActualGlobalIndex + 1,
                                validateMsgSeq, out int packetIndex);

                            // A Request reply gives PASSED and any other message gives WARNING. No
                            // reply at all leaves this check without a verdict and returns true,
                            // so the caller runs the repeat-Source_Capabilities check.
                            if (reqGoodCRCmsg != null)
                            {
                                if ((reqGoodCRCmsg.msgType == MsgType.Request))
                                {
                                    hardRstCheck_As1.UpdateTestResult(TestResult.PASSED);
                                    hardRstCheck_As1.UpdateTestDesc($"{OriginType.UUT.DeclaredName()} sent {reqGoodCRCmsg.msgType.DeclaredName()} message at protocol index {reqGoodCRCmsg.ActualGlobalIndex}");
                                }
                                else
                                {
                                    hardRstCheck_As1.UpdateTestResult(TestResult.WARNING);
                                    hardRstCheck_As1.UpdateTestDesc($"{OriginType.UUT.DeclaredName()} failed to send {MsgType.Request.DeclaredName()} message");
                                }
                            }
                            else
                            {
                                // This is the only path on which the method returns true.
                                result = true;
                            }
                        }
                        else
                        {
                            hardRstCheck_As1.UpdateTestResult(TestResult.FAILED);
                            // Reports the Hard Reset start time, the Source_Capabilities stop time
                            // and WaitCapTime, each formatted with up to five decimals.
                            hardRstCheck_As1.UpdateTestDesc($"{OriginType.TESTER.DeclaredName()} intiates {MsgType.Hard_Reset.DeclaredName()} at {Msg_Hardreset.dStartTime.ToString("#0.#####")}s and " +
                                $"{MsgType.Source_Capabilities.DeclaredName()} at {msgSrcCap.dStopTime.ToString("#0.#####")}s.Vbus reached vsafe5v {WaitCapTime.ToString("#0.#####")}s.");
                            hardRstCheck_As1.UpdateTestDesc($"{OriginType.TESTER.DeclaredName()} transmits {MsgType.Source_Capabilities.DeclaredName()} within tTypeCSinkWaitCap min {WaitCapTime.ToString("#0.#####")}s");
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
            return result;
        }

        /// <summary>
        /// Validate Srctx is sent by source in time
        /// </summary>
        private void RequestMsg_As2(PDMessage msgSrcCap, CurrentIterationDetails objCurrentIterationDetails, PDTestResult st2Waitcaptimer)
        {
            try
            {
                double oTime = 0.0;
                bool Srctx_Gap = false;
                bool IsResponseFound = false;
                // sourceCstartTime stays fixed at the first Source_Capabilities start, while
                // msgSrcCap advances to each later transmission on every pass.
                double sourceCstartTime = msgSrcCap.dStartTime;
                double ReqmsgSrcCDiff = 0.0;
                do
                {
                    PDMessage Reqmsg = null;
                    ValidateMsgSeq validateMsgSeq = new ValidateMsgSeq(msgType: MsgType.Source_Capabilities, bUUT: true, iCollisionIndex: 0, sop_type: SOP_TYPE.SOP_TYPE_SOP, iPktIndex: msgSrcCap.ActualGlobalIndex);
                    // Finds the next Source_Capabilities after the current one's global index. If
                    // there is none, the check is FAILED and the loop stops.
                    Reqmsg = m_ObjPD2Helper.GetPDMsgFromList(objCurrentIterationDetails.msgList, validateMsgSeq, iStartIndex: validateMsgSeq.iPktIndex + 1);
                    if ((Reqmsg != null) && (Reqmsg.msgType == MsgType.Source_Capabilities))
                    {
                        // oTime is the gap from the current message's start to the next one's
                        // stop, and ReqmsgSrcCDiff is measured from the first message's start. For
                        // example, with a first start at 2.000 s and a next stop at 2.150 s, both
                        // are 0.150. On the next pass, with the current start at 2.148 s and the
                        // next stop at 2.310 s, oTime is 0.162 and the cumulative value is 0.310.
                        oTime = (Reqmsg.dStopTime - msgSrcCap.dStartTime);
                        ReqmsgSrcCDiff = (Reqmsg.dStopTime - sourceCstartTime);
                        msgSrcCap = Reqmsg;
                        // The spec limits are divided by 1000 and both bounds are exclusive. A gap
                        // outside them is FAILED, reports oTime and stops the loop.
                        if ((oTime > (PDSpecLimits.tTypeCSendSourceCap_Min / 1000)) && (oTime < (PDSpecLimits.tTypeCSendSourceCap_Max / 1000)))
                        {
                            // IsResponseFound is overwritten on every pass by this GoodCRC lookup.
                            // With a GoodCRC, the next message decides PASSED (a Request) or
                            // WARNING, and the loop ends; without one, the loop carries on.
                            PDMessage goodcrcMsg = PDStateMachine.VerifyGoodCRCresponse(objCurrentIterationDetails.msgList, MsgType.Source_Capabilities, Reqmsg.ActualGlobalIndex, true, out int goodCrcIndex, out IsResponseFound, true);
                            if (goodcrcMsg != null)
                            {
                                validateMsgSeq = new ValidateMsgSeq(msgType: MsgType.Source_Capabilities, bUUT: true, iCollisionIndex: 0, sop_type: SOP_TYPE.SOP_TYPE_SOP, iPktIndex: Reqmsg.ActualGlobalIndex);
                                var responseMsg = m_ObjPD2Helper.GetPDMsgResponseFromList(objCurrentIterationDetails.msgList, Reqmsg.ActualGlobalIndex + 1,
                                    validateMsgSeq, out int packetIndex);

                                if ((responseMsg != null) && (responseMsg.msgType == MsgType.Request))
                                {
                                    st2Waitcaptimer.UpdateTestResult(TestResult.PASSED);
                                    st2Waitcaptimer.UpdateTestDesc($"{st2Waitcaptimer.TestResult.DeclaredName()} : {OriginType.UUT.DeclaredName()} sent {responseMsg.msgType.DeclaredName()} message at protocol index {responseMsg.ActualGlobalIndex}");
                                }
                                else
                                {
                                    st2Waitcaptimer.UpdateTestResult(TestResult.WARNING);
                                    st2Waitcaptimer.UpdateTestDesc($"{st2Waitcaptimer.TestResult.DeclaredName()} : {OriginType.UUT.DeclaredName()} failed to send {MsgType.Request.DeclaredName()} message");
                                }
                                break;
                            }
                        }
                        else
                        {
                            st2Waitcaptimer.UpdateTestResult(TestResult.FAILED);
                            st2Waitcaptimer.UpdateTestDesc($"{st2Waitcaptimer.TestResult.DeclaredName()} : {OriginType.TESTER.DeclaredName()} initiated {MsgType.Source_Capabilities.DeclaredName()} in {oTime} S");
                            break;
                        }
                    }
                    else
                    {
                        st2Waitcaptimer.UpdateTestResult(TestResult.FAILED);
                        st2Waitcaptimer.UpdateTestDesc($"{st2Waitcaptimer.TestResult.DeclaredName()} : {OriginType.TESTER.DeclaredName()} failed to initiate {MsgType.Source_Capabilities.DeclaredName()}");
                        break;
                    }
                    // The loop continues only while the cumulative time is in (0, 0.62]. In the
                    // example above, passes continue until a Source_Capabilities stops more than
                    // 0.62 s after the first one started.
                    Srctx_Gap = (ReqmsgSrcCDiff > 0 && ReqmsgSrcCDiff <= 0.62);
                } while (Srctx_Gap);

                // After the loop, a missing GoodCRC on the last pass turns any outcome other than
                // FAILED into WARNING, naming the last Source_Capabilities examined.
                if (!IsResponseFound && st2Waitcaptimer.TestResult != TestResult.FAILED)
                {
                    st2Waitcaptimer.UpdateTestResult(TestResult.WARNING);
                    st2Waitcaptimer.UpdateTestDesc($"{st2Waitcaptimer.TestResult.DeclaredName()} : {OriginType.UUT.DeclaredName()} failed to respond {MsgType.GoodCRC.DeclaredName()} for {msgSrcCap.msgType.DeclaredName()} message at protocol index {msgSrcCap.ActualGlobalIndex}");
                }
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
        }

        #endregion

        #region Local Function

        /// <summary>
        /// GetSinkCapWaitTime
        /// </summary>
        private double GetSinkCapWaitTime(PDMessage hardResetMsg, PDMessage msgSrcCap, double specLimit)
        {
            double WaitCapTime = 0.0;
            try
            {
                // Searches VBUS from the Hard Reset's stop time for the vSafe0V_Max crossing, then
                // from that time for the specLimit crossing. The first tick is not checked; only a
                // positive second tick yields a time.
                long lTick = m_ObjPD2Helper.GetClockTickForValue((int)CaptureLibIndex.VBUS, hardResetMsg.dStopTime, 1.0, PDSpecLimits.vSafe0V_Max, false);
                var time1 = m_ObjPD2Helper.GetTimeForTicks(lTick);
                long lTick2 = m_ObjPD2Helper.GetClockTickForValue((int)CaptureLibIndex.VBUS, time1, 2.0, specLimit, true);
                if (lTick2 > 0)
                {
                    var time2 = m_ObjPD2Helper.GetTimeForTicks(lTick2);
                    // The wait time is the Source_Capabilities stop time minus the moment VBUS
                    // reached the limit. It stays 0.0 if the second search gives no positive tick
                    // or if anything throws.
                    WaitCapTime = msgSrcCap.dStopTime - time2;
                }
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
            return WaitCapTime;
        }

        /// <summary>
        /// ValidateRpPackets
        /// </summary>
        private void ValidateRpPackets(CurrentIterationDetails objCurrentIterationDetail, PDTestResult testCaseResult)
        {
            try
            {
                int spPacket = objCurrentIterationDetail.msgList.Count;
                // Takes the last message below the list count that is Get_Sink_Cap or Extended, or
                // has secondary type Alert. Only a Status or Alert secondary type passes. A match
                // by primary type with any other secondary type fails, and no match fails as a
                // missing packet.
                PDMessage Extended_msg = objCurrentIterationDetail.msgList.FindLast(x => (x.msgType == MsgType.GetSinkCap || x.msgType == MsgType.Extended || x.msgTypeSec == MsgTypeSec.Alert) && (x.ActualGlobalIndex < spPacket));
                if (Extended_msg != null)
                {
                    if (Extended_msg.msgTypeSec == MsgTypeSec.Status || Extended_msg.msgTypeSec == MsgTypeSec.Alert)
                    {
                        testCaseResult.UpdateTestResult(TestResult.PASSED);
                        testCaseResult.UpdateTestDesc($"{OriginType.TESTER.DeclaredName()} Rp set to SinkTxNG(1.5A)");
                    }
                    else
                    {
                        testCaseResult.UpdateTestResult(TestResult.FAILED);
                        testCaseResult.UpdateTestDesc($"{OriginType.TESTER.DeclaredName()} is not maintained the Rp to SinkTxNG(1.5A)");
                    }
                }
                else
                {
                    testCaseResult.UpdateTestResult(TestResult.FAILED);
                    testCaseResult.UpdateTestDesc($"{OriginType.TESTER.DeclaredName()} {MsgType.GetSinkCap.DeclaredName()} packet is missing");
                }
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
        }

        /// <summary>
        /// ValidateSourceCapMessage
        /// </summary>
        private void ValidateSourceCapMessage(PDMessage msgSrcCap, PDTestResult asser1TestResult)
        {
            try
            {
                // Every field is read from the first PDO only. An empty PdoList throws, which is
                // logged and leaves the result unchanged.
                PDOElement pdoNoOfpdo5V = msgSrcCap.PdoList[0].GetPDOElement(PDOEnum.NumberOfPDOSPresent);
                PDOElement pdoMaxcurrent5V = msgSrcCap.PdoList[0].GetPDOElement(PDOEnum.MaxCurrent5V);
                PDOElement pdoVoltage = msgSrcCap.PdoList[0].GetPDOElement(PDOEnum.Voltage);
                PDOElement pdoMaxCurrent = msgSrcCap.PdoList[0].GetPDOElement(PDOEnum.MaxCurrent);
                PDOElement pdoDataRole = msgSrcCap.PdoList[0].GetPDOElement(PDOEnum.DataRole);
                PDOElement pdoPortType = msgSrcCap.PdoList[0].GetPDOElement(PDOEnum.PortType);
                PDOElement pdoExternallyPowered = msgSrcCap.PdoList[0].GetPDOElement(PDOEnum.ExternallyPowered);
                PDOElement pdoUcpRcpability = msgSrcCap.PdoList[0].GetPDOElement(PDOEnum.UCPRCapable);
                PDOElement pdoExtendedPDO = msgSrcCap.PdoList[0].GetPDOElement(PDOEnum.HasExtendedPDO);
                // Each mismatching field appends its own FAILED description, so several can be
                // reported at once; matching fields add nothing.
                ValidatePDOelement(pdoVoltage, 0, asser1TestResult);
                ValidatePDOelement(pdoDataRole, 0, asser1TestResult);
                ValidatePDOelement(pdoUcpRcpability, 0, asser1TestResult);
                ValidatePDOelement(pdoPortType, 0, asser1TestResult);
                ValidatePDOelement(pdoExternallyPowered, 0, asser1TestResult);
                ValidatePDOelement(pdoMaxCurrent, 0, asser1TestResult);
                ValidatePDOelement(pdoExtendedPDO, 0, asser1TestResult);
                // The 5 V maximum current field must equal 0.5 and the PDO count field must equal
                // 5; all other fields listed must be 0.
                ValidatePDOelement(pdoMaxcurrent5V, 0.5, asser1TestResult);
                ValidatePDOelement(pdoNoOfpdo5V, 5, asser1TestResult);

            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
        }



        /// <summary>
        /// Validate_PDOelement
        /// </summary>
        private void ValidatePDOelement(PDOElement elePDO, double paramValue, PDTestResult asser1TestResult)
        {
            try
            {
                if (elePDO != null)
                {
                    // Uses exact double equality, so a current decoded as 0.4999 fails against
                    // 0.5. A match never sets PASSED; it only leaves the result as it was.
                    if (elePDO.DecValue != paramValue)
                    {
                        asser1TestResult.UpdateTestResult(TestResult.FAILED);
                        asser1TestResult.UpdateTestDesc($"{asser1TestResult.TestResult.DeclaredName()} : The {OriginType.TESTER.DeclaredName()} initiated {MsgType.Source_Capabilities.DeclaredName()} message {elePDO.PdoType.DeclaredName()} value is {elePDO.DecValue}");
                    }
                }
                else
                {
                    // A missing element gets a generic FAILED description, because there is no
                    // element to take a field name from.
                    asser1TestResult.UpdateTestResult(TestResult.FAILED);
                    asser1TestResult.UpdateTestDesc($"{asser1TestResult.TestResult.DeclaredName()} : Check the {OriginType.TESTER.DeclaredName()} initiated {MsgType.Source_Capabilities.DeclaredName()} message PDO elements");
                }
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
        }


        #endregion
    }
}
