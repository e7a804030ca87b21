/*
 * Checks captured USB Power Delivery message lists and records the outcome in PDTestResult
 * objects. The largest routine follows one power contract in order (Source_Capabilities, Request,
 * Accept, PS_RDY), checking headers, GoodCRC replies, response times and the VBUS level, and adds
 * a VBUS sub-result. The search helpers find a message by type, sender side, SOP type and
 * occurrence count, scanning forward or backward, optionally after an anchor message or inside a
 * time window. Other helpers compute a pass/fail response time, read the PDO list from the latest
 * DUT Source_Capabilities, and fill missing capture indexes and times up a result tree. Most
 * methods catch exceptions, log them and return their default value.
 */
using AppFrameWork;

using BeltaRex;

using SelvaDex;

using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using TestCaseHelper;


namespace USB_PDModule
{
    public partial class Rev3Helper
    {
              
        /// <summary>
        /// Scans Msglist from ValidationStartMsgInd up to ValidationStopMsgInd for a
        /// Source_Capabilities sent by the expected side, then follows its GoodCRC, the Request,
        /// the Accept and the PS_RDY. Each step looks for the next message just after the index
        /// reported by the previous GoodCRC check. The first complete sequence ends the scan. The
        /// return value is the index of the Source_Capabilities that started the latest matched
        /// step, or 0 if none was found. Failures are written into testObj rather than thrown.
        /// </summary>
        public int Validate_PDC_Tester_QC4_IOP(PDTestResult testObj, List<PDMessage> Msglist, ControllerConfigEnum testerMode, int ValidationStartMsgInd, int ValidationStopMsgInd, bool IsPD3Validate = false)
        {
            FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.DeveloperMode, "ValidatePDC");
            int iRetInd = 0; 

            try
            {

                // The next four locals are never read below.
                double dActualSrcVoltage = -1;
                bool checkIsTesterIsSrc = false;
                // By default the tester acts as sink, so the Source_Capabilities must come from
                // the other end (IsTesterMsg false) and the Request from the tester (IsTesterMsg
                // true).
                bool checkIsTesterIsSnk = true;
                int iRes = 0;
                bool valveldomResp = false;



                // In combined source-and-sink mode both flags swap, so the Source_Capabilities,
                // Accept and PS_RDY must come from the tester.
                if (testerMode == ControllerConfigEnum.PowerSourceAndSink)
                {
                    //treat tester as SRC
                    checkIsTesterIsSrc = true;
                    checkIsTesterIsSnk = false;
                }

                // Clamps the stop index so Msglist[msgIterator] stays in range; a start index past
                // the end simply makes the loop run zero times.
                if (ValidationStopMsgInd > Msglist.Count)
                    ValidationStopMsgInd = Msglist.Count;


                // Runs before any sequence check, over the whole list rather than just the
                // validation window.
                MessageIdValidation(testObj, Msglist);

                bool MsginOrder = false;

                // The inclusive VBUS window checked at PS_RDY, 5 V plus or minus 0.5 V.
                double TestMinVoltlimit = 4.500;
                double TestMaxVoltLimit = 5.500;

                // This sub-result starts as Pass and is only attached to testObj once PS_RDY has
                // been reached, on either the pass path or the early-fail path.
                PDSecTest VbusRangeCheck_test = new PDSecTest("Vbus Range check", "", TestResult.Pass);

                // An empty range leaves the loop with nothing to do. Both final checks then fire
                // and write two failure descriptions.
                if (ValidationStartMsgInd == ValidationStopMsgInd)
                {
                    MsginOrder = true;
                    FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.DeveloperMode, "ValidatePDC-1");
                }

                bool checkExpectedMsgsFound = false;

                // msgIterator stays on the Source_Capabilities for all nested steps; the later
                // messages are reached through iRes, not through the loop counter.
                for (int msgIterator = ValidationStartMsgInd; msgIterator < ValidationStopMsgInd; msgIterator++)
                {
                    FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.DeveloperMode, "ValidatePDC-2");
                    //Validate Source_Capabilities
                    PDMessage oPDMessage = Msglist[msgIterator];

                    if (oPDMessage.msgType == MsgType.SourceCapabilities)
                    {
                        // Set for any Source_Capabilities, whoever sent it, so the "after the
                        // HardRest" failure below only appears when none exists in the range.
                        checkExpectedMsgsFound = true;
                        testObj.RetStatus.Status = true;
                        testObj.RetStatus.ReqRerun = false;

                        iRetInd = msgIterator;

                        // Points the result at this packet in the protocol capture so the report
                        // can locate it.
                        testObj.ProtCaptureIndex = oPDMessage.ActualGlobalIndex;


                        // The retry check below reads Msglist[msgIterator + 1], so a
                        // Source_Capabilities in the last slot ends the test as Fail.
                        if (msgIterator + 1 >= Msglist.Count) // Not possible to find messages left hence throw error
                        {
                            testObj.UpdateTestResult(TestResult.Fail);
                            testObj.UpdateTestDesc("PD_Contract Fail: Could not find expected messages, verify setup and re-run.");
                            testObj.RetStatus.Status = false;
                            testObj.RetStatus.ReqRerun = false;
                            return iRetInd;
                        }


                        // Accepts the message only if the sender matches the role and the next
                        // message has a different type. A Source_Capabilities followed directly by
                        // another one is passed over, so the last copy in such a run is the one
                        // validated.
                        if (oPDMessage.IsTesterMsg == checkIsTesterIsSrc && Msglist[msgIterator + 1].msgType != oPDMessage.msgType)
                        {

                            valveldomResp = false;

                            // The revision check only runs in PD3 mode. A SpecificationRevision
                            // field value of 1 (Revision 2.0 in the PD header) turns the result
                            // into Info and stops the test.
                            if (IsPD3Validate)
                            {
                                PDOData LatestHeaderdetails = UsbPDHelper.GetHeaderDetails(oPDMessage.Header, oPDMessage.sopType, oPDMessage.msgType);
                                PDOElement CheckPdrev = null;

                                UsbPDHelper.TryGetHeaderMsgElement(LatestHeaderdetails, PDOEnum.SpecificationRevision, out CheckPdrev);

                                if (CheckPdrev.ParamValue == 1)
                                {
                                    testObj.UpdateTestResult(TestResult.Info);
                                    testObj.UpdateTestDesc("PD3 test cases Not_Applicable to PD Rev2.0 DUT");
                                    testObj.RetStatus.Status = false;
                                    testObj.RetStatus.ReqRerun = false;
                                    return iRetInd;
                                }

                                Validate_MsgHeader(testObj, oPDMessage, Port_Power_Role.Source, PD_PORT_Type.SinkTx); //verify header

                            }
                            else
                                Validate_MsgHeader_Rev2(testObj, oPDMessage, oPDMessage.PdoList.Count, oPDMessage.msgID, Port_Power_Role.Source, PD_PORT_Type.SinkTx);

                            testObj.Reset();

                            //Validate GoodCRC response from other PD end (UUT)
                            PDMessage oGoodCrcMsg = VerifyGoodCRCresponse(Msglist, MsgType.SourceCapabilities, msgIterator, checkIsTesterIsSrc, out iRes, out valveldomResp, true);

                            if (valveldomResp)
                            {
                                // If the GoodCRC was the last message there is nothing left to
                                // check. The unnumbered else then sets MsginOrder, which reports a
                                // negotiation failure after the loop.
                                if (iRes + 1 < Msglist.Count)
                                {
                                    // The message chosen is the one at the index returned by
                                    // skipTiming_msgsinPDC, starting just after the GoodCRC. That
                                    // index, not iRes + 1 itself, is what gets checked as the
                                    // Request.
                                    oPDMessage = Msglist[skipTiming_msgsinPDC(Msglist, iRes + 1)];

                                    if (oPDMessage.msgType == MsgType.Request) // Tester must respond with 'Request' after Good CRC
                                    {
                                        // iRetInd is refreshed at each step, so it always names
                                        // the Source_Capabilities that began the furthest-reaching
                                        // sequence.
                                        iRetInd = msgIterator;

                                        if (IsPD3Validate)
                                        {
                                            PDOData LatestHeaderdetails = UsbPDHelper.GetHeaderDetails(oPDMessage.Header, oPDMessage.sopType, oPDMessage.msgType);
                                            PDOElement CheckPdrev = null;

                                            UsbPDHelper.TryGetHeaderMsgElement(LatestHeaderdetails, PDOEnum.SpecificationRevision, out CheckPdrev);

                                            if (CheckPdrev.ParamValue == 1)
                                            {
                                                testObj.UpdateTestResult(TestResult.Info);
                                                testObj.UpdateTestDesc("PD3 test cases Not_Applicable to 2.0 DUT");
                                                testObj.RetStatus.Status = false;
                                                testObj.RetStatus.ReqRerun = false;
                                                return iRetInd;
                                            }
                                        }

                                        // Makes sure Msglist[iRes + 2] exists before the retry
                                        // comparison on the next condition reads it.
                                        if (iRes + 2 >= Msglist.Count) // Not possible to find messages left hence throw error
                                        {
                                            testObj.UpdateTestResult(TestResult.Fail);

                                            testObj.UpdateTestDesc("PD_Contract Fail: Could not find expected messages, verify setup and re-run.");
                                            testObj.RetStatus.Status = false;
                                            testObj.RetStatus.ReqRerun = false;
                                            return iRetInd;

                                        }
                                        // The Request must come from the sink side
                                        // (checkIsTesterIsSnk) and must not be followed at iRes +
                                        // 2 by another Request.
                                        if (oPDMessage.IsTesterMsg == checkIsTesterIsSnk && Msglist[iRes + 2].msgType != oPDMessage.msgType)
                                        {
                                            valveldomResp = false;

                                            if (IsPD3Validate)
                                                Validate_MsgHeader(testObj, oPDMessage, Port_Power_Role.Sink, PD_PORT_Type.UFPTx); //verify header
                                            else
                                                Validate_MsgHeader_Rev2(testObj, oPDMessage, oPDMessage.PdoList.Count, oPDMessage.msgID, Port_Power_Role.Sink, PD_PORT_Type.UFPTx);

                                            testObj.Reset();

                                            //Validate GoodCRC response from other PD end (UUT)
                                            PDMessage oGRIReqMsg = VerifyGoodCRCresponse(Msglist, MsgType.Request, msgIterator, (!checkIsTesterIsSrc), out iRes, out valveldomResp, true);
                                            //Capture Request Response Time
                                            ValidateResponseTime_Msgpck(testObj, oGoodCrcMsg, oPDMessage, 15, -1);

                                            if (valveldomResp)
                                            {
                                                if (iRes + 1 < Msglist.Count)
                                                {
                                                    oPDMessage = Msglist[skipTiming_msgsinPDC(Msglist, iRes + 1)];
                                                    // An Accept is required next. Any other type is
                                                    // passed to ValidateUnexpectedMessages and the outer
                                                    // loop moves on to the next index.
                                                    if (oPDMessage.msgType == MsgType.Accept) // Source must respond with 'Accept' after Good CRC
                                                    {
                                                        iRetInd = msgIterator;
                                                        if (iRes + 2 >= Msglist.Count) // Not possible to find messages left hence throw error
                                                        {
                                                            testObj.UpdateTestResult(TestResult.Fail);

                                                            testObj.UpdateTestDesc("PD_Contract Fail: Could not find expected messages, verify setup and re-run.");
                                                            testObj.RetStatus.Status = false;
                                                            testObj.RetStatus.ReqRerun = false;
                                                            return iRetInd;

                                                        }
                                                        // The Accept must come from the source side and must
                                                        // not be immediately repeated at iRes + 2.
                                                        if (oPDMessage.IsTesterMsg == checkIsTesterIsSrc && Msglist[iRes + 2].msgType != oPDMessage.msgType)
                                                        {
                                                            valveldomResp = false;
                                                            //Verify header for Accept message
                                                            if (IsPD3Validate)
                                                                Validate_MsgHeader(testObj, oPDMessage, Port_Power_Role.Source, PD_PORT_Type.SinkTx, false, true, false); //verify header
                                                            else
                                                                Validate_MsgHeader_Rev2(testObj, oPDMessage, oPDMessage.PdoList.Count, oPDMessage.msgID, Port_Power_Role.Source, PD_PORT_Type.SinkTx);

                                                            PDMessage oGoodAcptMsg = VerifyGoodCRCresponse(Msglist, MsgType.Accept, msgIterator, checkIsTesterIsSrc, out iRes, out valveldomResp, true);
                                                            //Verify Accept Response time
                                                            ValidateResponseTime_Msgpck(testObj, oGRIReqMsg, oPDMessage, 15, -1);

                                                            testObj.Reset();

                                                            if (valveldomResp)
                                                            {
                                                                if (iRes + 1 < Msglist.Count)
                                                                {
                                                                    oPDMessage = Msglist[skipTiming_msgsinPDC(Msglist, iRes + 1)];
                                                                    if (oPDMessage.msgType == MsgType.PS_RDY) // Source must respond with 'Ps_RDY' after Good CRC
                                                                    {
                                                                        iRetInd = msgIterator;

                                                                        // The VBUS sub-result is marked Fail and attached
                                                                        // here as well, so the report still shows the VBUS
                                                                        // check when the capture ends right after PS_RDY.
                                                                        if (iRes + 2 >= Msglist.Count) // Not possible to find messages left hence throw error
                                                                        {
                                                                            testObj.UpdateTestResult(TestResult.Fail);

                                                                            testObj.UpdateTestDesc("PD_Contract Fail: Could not find expected messages, verify protocol capture and re-run, if required.");
                                                                            testObj.RetStatus.Status = false;
                                                                            testObj.RetStatus.ReqRerun = false;

                                                                            VbusRangeCheck_test.UpdateTestResult(TestResult.Fail);
                                                                            testObj.AddSecTest(VbusRangeCheck_test, true);

                                                                            return iRetInd;

                                                                        }

                                                                        // Averages the VBUS ADC channel from the PS_RDY
                                                                        // start time, with a window argument of 0.25, so the
                                                                        // level measured is the one after the source reports
                                                                        // its supply ready.
                                                                        double dSrcVoltage = FWAppObj.FWHost.RTDataManager.GetAverageValue((int)LSADC_Channel.VBUS, oPDMessage.dStartTime, 0.25, true);

                                                                        FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.DeveloperMode, string.Format("Validate_PDC_Tester_QC4_IOP -->> Vbus Voltage : {0} at time {1}", dSrcVoltage, oPDMessage.dStartTime));

                                                                        // Both bounds are inclusive: 4.5 V and 5.5 V pass,
                                                                        // while 5.52 V fails with the "not within the range"
                                                                        // text. Values are rounded to 3 decimals only for
                                                                        // display.
                                                                        if (dSrcVoltage >= TestMinVoltlimit && dSrcVoltage <= TestMaxVoltLimit)
                                                                        {
                                                                            VbusRangeCheck_test.UpdateTestDesc("Vbus Voltage :" + Math.Round(dSrcVoltage, 3) + " V, Expected limit [" + Math.Round(TestMinVoltlimit, 3) + "~" + Math.Round(TestMaxVoltLimit, 3) + "] V");
                                                                            VbusRangeCheck_test.UpdateTestResult(TestResult.Pass);

                                                                        }

                                                                        else
                                                                        {
                                                                            VbusRangeCheck_test.UpdateTestDesc("Vbus voltage limit is not within the range, Vbus Voltage :" + Math.Round(dSrcVoltage, 3) + " V, Expected Limit [" + Math.Round(TestMinVoltlimit, 3) + "~" + Math.Round(TestMaxVoltLimit, 3) + "] V");
                                                                            VbusRangeCheck_test.UpdateTestResult(TestResult.Fail);
                                                                        }


                                                                        // Added whether the voltage passed or failed. The
                                                                        // second argument is the same one used on the
                                                                        // early-fail path.
                                                                        testObj.AddSecTest(VbusRangeCheck_test, true);

                                                                        // PS_RDY gets the same sender and repeat checks as
                                                                        // the Accept. The header checks get an extra flag
                                                                        // set to true.
                                                                        if (oPDMessage.IsTesterMsg == checkIsTesterIsSrc && Msglist[iRes + 2].msgType != oPDMessage.msgType)
                                                                        {
                                                                            valveldomResp = false;

                                                                            if (IsPD3Validate)
                                                                                Validate_MsgHeader(testObj, oPDMessage, Port_Power_Role.Source, PD_PORT_Type.SinkTx, false, true, true); //verify header
                                                                            else
                                                                                Validate_MsgHeader_Rev2(testObj, oPDMessage, oPDMessage.PdoList.Count, oPDMessage.msgID, Port_Power_Role.Source, PD_PORT_Type.SinkTx, true);

                                                                            // The GoodCRC for PS_RDY is searched with
                                                                            // MsgType.Accept and again from msgIterator.
                                                                            PDMessage oGoodPS_Rdy = VerifyGoodCRCresponse(Msglist, MsgType.Accept, msgIterator, checkIsTesterIsSrc, out iRes, out valveldomResp, true);
                                                                            msgIterator = iRes;
                                                                            // Leaves the scan after the first full contract, so
                                                                            // later Source_Capabilities in the range are not
                                                                            // examined.
                                                                            break;

                                                                        }
                                                                    }
                                                                    else
                                                                    {
                                                                        // Reports the messages found instead of the expected
                                                                        // one. Either way the loop then goes on to the next
                                                                        // index in search of another Source_Capabilities.
                                                                        ValidateUnexpectedMessages(testObj, Msglist, msgIterator);
                                                                        if (oPDMessage.msgType == MsgType.PD_RESET)
                                                                            continue;
                                                                    }
                                                                }
                                                                else
                                                                    MsginOrder = true;
                                                            }
                                                            else
                                                            {
                                                                ValidateUnexpectedMessages(testObj, Msglist, msgIterator);
                                                                if (oPDMessage.msgType == MsgType.PD_RESET)
                                                                    continue;
                                                            }
                                                        }
                                                    }
                                                    else
                                                    {
                                                        ValidateUnexpectedMessages(testObj, Msglist, msgIterator);
                                                        if (oPDMessage.msgType == MsgType.PD_RESET)
                                                            continue;
                                                    }
                                                }
                                                else
                                                    MsginOrder = true;
                                            }
                                            else
                                            {
                                                ValidateUnexpectedMessages(testObj, Msglist, msgIterator);
                                                if (oPDMessage.msgType == MsgType.PD_RESET)
                                                    continue;
                                            }
                                        }
                                    }
                                    else
                                    {
                                        ValidateUnexpectedMessages(testObj, Msglist, msgIterator);
                                        if (oPDMessage.msgType == MsgType.PD_RESET)
                                            continue;
                                    }
                                }
                                else
                                    MsginOrder = true;
                            }
                            else
                            {
                                ValidateUnexpectedMessages(testObj, Msglist, msgIterator);
                                if (oPDMessage.msgType == MsgType.PD_RESET)
                                    continue;
                            }
                        }
                    }
                    
                }


                // Only reached when no Source_Capabilities of any sender exists between the start
                // and stop indexes.
                if (!checkExpectedMsgsFound)
                {
                    testObj.UpdateTestResult(TestResult.Fail);
                    testObj.UpdateTestDesc("Check the sequence after the HardRest");
                }

                // MsginOrder is set when the range was empty or when a GoodCRC check left no
                // following message. Both this and the check above can append a description.
                if (MsginOrder)
                {
                    testObj.UpdateTestResult(TestResult.Fail);
                    testObj.UpdateTestDesc("PD contract negotiation failed: Could not find expected messages, verify setup and re-run.");
                }
            }
            catch (Exception ex)
            {
                // Any exception, for example a null list, is only logged, and the method returns
                // whatever iRetInd held at that moment.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.DeveloperMode, "USBPD :Validate_PDC_TesterSNK()-> ", ex);
            }

            return iRetInd;
        }
        /// <summary>
        /// Returns the Getmsgtype.iOccurnInd-th (zero-based) message of Getmsgtype's type, sender
        /// and soptyp within the inclusive time window, or null. The first pass only decides
        /// whether to search: with testerinitmsg given, a matching anchor occurrence must exist.
        /// The second pass then restarts at index 0, so the anchor does not move where the search
        /// begins. Example: Request, Request, Accept, Request with iOccurnInd 1 skips index 0 (next
        /// is also Request), counts index 1, and returns index 3.
        /// </summary>
        public PDMessage DP_ALT_Get_PDMessage(List<PDMessage> msglist, ValidateMsgSeq Getmsgtype, SOP_TYPE soptyp = SOP_TYPE.SOP, ValidateMsgSeq testerinitmsg = null, double startTimeStamp = double.MinValue, double stopTimeStamp = double.MaxValue)
        {
            PDMessage foundMessage = null;

            try
            {
                int iCount = 0;
                int orignalCount = 0;
                bool checkPreviousmsg = false;

                for (int i = 0; i < msglist.Count; i++)
                {

                    // The defaults double.MinValue and double.MaxValue let every message through.
                    // Both bounds are inclusive.
                    if (msglist[i].dStartTime< startTimeStamp || msglist[i].dStartTime > stopTimeStamp)
                    {
                        continue;
                    }


                    if (testerinitmsg != null)
                    {
                        // The anchor is matched by type, sender flag and the same SOP type as the
                        // target.
                        if ((msglist[i].msgType == testerinitmsg.MsgTyp) && (msglist[i].IsTesterMsg == testerinitmsg.IstesterMsg) && (msglist[i].sopType == soptyp))
                        {
                            // A match followed directly by one of the same type is not counted, so
                            // a run of repeats counts once, at its last entry.
                            if (i + 1 < msglist.Count && msglist[i + 1].msgType == testerinitmsg.MsgTyp)
                                continue;
                            else
                                if (orignalCount < testerinitmsg.iOccurnInd)
                            {
                                orignalCount++;
                                continue;
                            }
                            else
                            {
                                checkPreviousmsg = true;
                                break;
                            }

                        }
                    }
                    else
                    {
                        // Without an anchor the search is enabled by the first in-window message.
                        // If no message lies in the window, the method returns null.
                        checkPreviousmsg = true; break;
                    }

                }
                for (int i = 0; i < msglist.Count; i++)
                {

                    if (msglist[i].dStartTime < startTimeStamp || msglist[i].dStartTime > stopTimeStamp)
                    {
                        continue;
                    }

                    if (checkPreviousmsg)
                    {
                        // Same matching and repeat rule as the anchor, applied to the target type.
                        if ((msglist[i].msgType == Getmsgtype.MsgTyp) && (msglist[i].IsTesterMsg == Getmsgtype.IstesterMsg) && (msglist[i].sopType == soptyp))
                        {
                            if (i + 1 < msglist.Count && msglist[i + 1].msgType == Getmsgtype.MsgTyp)
                                continue;
                            else if (iCount < Getmsgtype.iOccurnInd)
                            {
                                iCount++;
                                continue;
                            }
                            else
                            {
                                foundMessage = msglist[i]; break;
                            }
                        }
                    }
                }

            }
            catch (Exception ex)
            {
                // On any exception, such as a null msglist or Getmsgtype, the result is reset to
                // null.
                foundMessage = null;
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.DeveloperMode, "Rev3Helper-> Get_PDMessage()" + ex);
            }
            return foundMessage;

        }
        /// <summary>
        /// Finds a VDM in a single pass. The anchor is matched on vdmCmd, sender and SOP type, and
        /// counted up to testerinitmsg.iOccurnInd as in DP_ALT_Get_PDMessage. After that the target
        /// must match vdmCmd, the VdmResp command type, sender and SOP type, counted up to
        /// GetVDMtype.iOccurnInd. Because the target test runs in the same iteration after the
        /// anchor test, the target can only lie at or after the anchor.
        /// </summary>
        public PDMessage DP_ALT_Get_VDM_Message(List<PDMessage> msglist, ValidateMsgSeq GetVDMtype, SOP_TYPE soptyp = SOP_TYPE.SOP, ValidateMsgSeq testerinitmsg = null, double startTimeStamp = double.MinValue, double stopTimeStamp = double.MaxValue)
        {
            PDMessage foundMessage = null;

            try
            {
                int iCount = 0;
                int orignalCount = 0;
                bool checkPreviousmsg = false;


                for (int i = 0; i < msglist.Count; i++)
                {

                    if (msglist[i].dStartTime < startTimeStamp || msglist[i].dStartTime > stopTimeStamp)
                    {
                        continue;
                    }

                    if (testerinitmsg != null)
                    {
                        if ((msglist[i].vdmCmd == testerinitmsg.VdmInt) && (msglist[i].IsTesterMsg == testerinitmsg.IstesterMsg) && (msglist[i].sopType == soptyp))
                        {
                            // An anchor match followed by the same VDM command skips the rest of
                            // this iteration, including the target check at this index.
                            if (i + 1 < msglist.Count && msglist[i + 1].vdmCmd == testerinitmsg.VdmInt)
                                continue;
                            else
                                if (orignalCount < testerinitmsg.iOccurnInd)
                            {
                                orignalCount++;
                                continue;
                            }
                            else checkPreviousmsg = true;

                        }
                    }
                    else
                    { checkPreviousmsg = true; }

                    if (checkPreviousmsg)
                    {
                        if ((msglist[i].vdmCmd == GetVDMtype.VdmInt) && (msglist[i].vdmCmdType == GetVDMtype.VdmResp) && (msglist[i].IsTesterMsg == GetVDMtype.IstesterMsg) && (msglist[i].sopType == soptyp))
                        {
                            // The repeat test compares only vdmCmd of the next message, not its
                            // command type or sender.
                            if (i + 1 < msglist.Count && msglist[i + 1].vdmCmd == GetVDMtype.VdmInt)
                                continue;
                            else if (iCount < GetVDMtype.iOccurnInd)
                            {
                                iCount++;
                                continue;
                            }
                            else
                            {
                                foundMessage = msglist[i]; break;
                            }
                        }
                    }
                }

            }
            catch (Exception ex)
            {
                foundMessage = null;
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.DeveloperMode, "Rev3Helper-> Get_PDMessage()" + ex);
            }
            return foundMessage;

        }
        /// <summary>
        /// Returns the first fast-role-swap timing entry at or after startIndex, or null. With
        /// IsPwrInterruptmsg the entry must be FRSWAP_FRS_RX and come from the tester. Otherwise
        /// either FRSWAP_FRS_DET or FRSWAP_Tinit_Tfrd qualifies, whichever comes first, if its
        /// tester flag equals IsTesterInitFrsignal. There is no try block here, so a negative
        /// startIndex or a null list throws to the caller.
        /// </summary>
        public PDMessage GetFRswap_timingMessage(List<PDMessage> msgList, bool IsPwrInterruptmsg = false, bool IsTesterInitFrsignal = false, int startIndex = 0)
        {
            for (int i = startIndex; i < msgList.Count; i++)
            {
                if (IsPwrInterruptmsg)
                {
                    if (msgList[i].m_MsgCategory == MsgCatagory.FR_SWAP && msgList[i].msgTypeSec == MsgTypeSec.FRSWAP_FRS_RX && msgList[i].IsTesterMsg)
                        return msgList[i];
                }
                else
                {
                    if (msgList[i].m_MsgCategory == MsgCatagory.FR_SWAP && msgList[i].msgTypeSec == MsgTypeSec.FRSWAP_FRS_DET && msgList[i].IsTesterMsg == IsTesterInitFrsignal)
                        return msgList[i];

                    else if (msgList[i].m_MsgCategory == MsgCatagory.FR_SWAP && msgList[i].msgTypeSec == MsgTypeSec.FRSWAP_Tinit_Tfrd && msgList[i].IsTesterMsg == IsTesterInitFrsignal)
                        return msgList[i];
                }
               
            }
            return null;
        }
        /// <summary>
        /// Walks backward from the last message, matching Getmsgtype's type, tester flag and its
        /// own soptype field. With no testerinitmsg it skips iOccurnInd matches counted from the
        /// end, so 0 returns the latest one. When testerinitmsg is given, the latest match is
        /// returned at once. Example with iOccurnInd 1 on ..., X, Req, Req, Acc, Req: the last Req
        /// is counted, the second Req is skipped as a repeat, and the first Req is returned.
        /// </summary>
        public PDMessage GetPDMessage_From_Lastindex(List<PDMessage> msglist, ValidateMsgSeq Getmsgtype, SOP_TYPE soptyp = SOP_TYPE.SOP, ValidateMsgSeq testerinitmsg = null)
        {
            PDMessage foundMessage = null;

            try
            {
                int iCount = 0;
                int iListCount = Enumerable.Count(msglist);

                for (int i = iListCount - 1; i > 0; i--)
                {
                    if (msglist[i].msgType == Getmsgtype.MsgTyp && msglist[i].IsTesterMsg == Getmsgtype.IstesterMsg && msglist[i].sopType == Getmsgtype.soptype)
                    {

                        int iPrvmsginx = i-1;

                        // When the preceding message has the same type, this copy is skipped, so a
                        // run of repeats is counted once, at its earliest entry.
                        if (iPrvmsginx < msglist.Count && (msglist[iPrvmsginx].msgType == Getmsgtype.MsgTyp && msglist[i].IsTesterMsg == Getmsgtype.IstesterMsg))
                            continue;
                        else if (testerinitmsg == null)
                        {
                            if (iCount < Getmsgtype.iOccurnInd)
                            {
                                iCount++;
                                continue;
                            }
                        }

                        foundMessage = msglist[i];
                        // Writes the list position into the returned message object itself, so the
                        // caller can read where it was found.
                        foundMessage.MsgInd = i;
                        break;
                    }
                }



            }
            catch (Exception ex)
            {
                foundMessage = null;
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.DeveloperMode, "Rev3Helper-> Get_PDMessage()" + ex);
            }
            return foundMessage;

        }
        /// <summary>
        /// Measures the gap from the end of startPdMsg to the start of stopPdMsg and grades it
        /// against limits given in milliseconds. A negative limit disables that side. Example on
        /// Pd3Rev hardware: stop index 1000, start index 1500 and sample interval 1e-5 s give 0.005
        /// s, which passes a 15 ms maximum (0.015 s).
        /// </summary>
        public void ValidatePDMessageResponseTime(PDTestResult testResult, PDMessage startPdMsg, PDMessage stopPdMsg, double minSpecLimit_InMS, double maxSpecLimit_InMS)
        {
            try
            {
                if (startPdMsg != null && stopPdMsg != null)
                {
                    double actualValInSecs = 0.0;
                    // On Pd3Rev hardware the gap is a sample count times the stop message's sample
                    // interval. Other hardware subtracts the recorded times directly. Both give
                    // seconds.
                    if (PD_Controller.HWVer == HardwareSelect.Pd3Rev)
                    {
                        double startInd = startPdMsg.dStopIndex;
                        double stopInd = stopPdMsg.dStartIndex;
                        double sampleInterval = stopPdMsg.dSampleInt;
                        actualValInSecs = ((stopInd - startInd) * sampleInterval);
                    }
                    else
                        actualValInSecs = stopPdMsg.dStartTime - startPdMsg.dStopTime;

                    bool checkifSpecNotMet = false;
                    string testDesc = "";
                    // Both comparisons are strict, so a gap exactly equal to a limit passes.
                    if (maxSpecLimit_InMS >= 0)
                    {
                        if (actualValInSecs > (maxSpecLimit_InMS / 1000.0))
                        {
                            testDesc = testDesc ?? "";
                            checkifSpecNotMet = true;
                        }
                    }

                    if (minSpecLimit_InMS >= 0)
                    {
                        if (actualValInSecs < (minSpecLimit_InMS / 1000.0))
                        {
                            testDesc = testDesc ?? "";
                            checkifSpecNotMet = true;
                        }
                    }

                    if (checkifSpecNotMet)
                    {
                        testResult.UpdateTestResult(TestResult.Fail);

                        // The failure text shows a range, a lower bound or an upper bound,
                        // depending on which limits are active.
                        if (minSpecLimit_InMS >= 0 && maxSpecLimit_InMS >= 0)
                            testResult.UpdateTestDesc("FAIL: DUT response Time:(" + ModuleHelper.FormatTime(actualValInSecs, Units.Milliseconds) + "),Spec Limit Time interval is:[ " + ModuleHelper.FormatTime((minSpecLimit_InMS / 1000.0), Units.Milliseconds) + "-" + ModuleHelper.FormatTime((maxSpecLimit_InMS / 1000.0), Units.Milliseconds) + "]");
                        else if (minSpecLimit_InMS >= 0)
                            testResult.UpdateTestDesc("FAIL: DUT response Time:(" + ModuleHelper.FormatTime(actualValInSecs, Units.Milliseconds) + "),Spec Limit Time interval is:[>= " + ModuleHelper.FormatTime((minSpecLimit_InMS / 1000.0), Units.Milliseconds) + "]");
                        else if (maxSpecLimit_InMS >= 0)
                            testResult.UpdateTestDesc("FAIL: DUT response Time:(" + ModuleHelper.FormatTime(actualValInSecs, Units.Milliseconds) + "),Spec Limit Time interval is:[<= " + ModuleHelper.FormatTime((maxSpecLimit_InMS / 1000.0), Units.Milliseconds) + "]");
                    }
                    else
                    {
                        testResult.UpdateTestResult(TestResult.Pass);

                        // The pass text reports the absolute gap in milliseconds, rounded to 3
                        // decimals.
                        testResult.UpdateTestDesc(string.Format("DUT responded with {0} message for {1} message. Actual time interval is: {2}ms", stopPdMsg.msgType.DeclaredName(), startPdMsg.msgType.DeclaredName(), Math.Round(Math.Abs(actualValInSecs * 1000), 3)));
                    }
                }
                else
                {
                    // A missing message gives Incomplete rather than Fail.
                    testResult.UpdateTestResult(TestResult.Incomplete);
                    testResult.UpdateTestDesc("Could not capture signal, please re-run again");
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.DeveloperMode, "ValidatePDMessageResponseTime()=>" + ex);
            }

        }
        
        /// <summary>
        /// Returns the PDO list built by ModuleHelper.GetPDO_SrcList from the latest
        /// Source_Capabilities not sent by the tester. The list is empty when there is none,
        /// including for an empty msgList, and null when an exception occurs.
        /// </summary>
        public List<PsTestSelection> GetPDOList_SrcPkt_FromLast(List<PDMessage> msgList)
        {
            List<PsTestSelection> PDO = new List<PsTestSelection>();

            try
            {
                bool checkSource = false;

                PDMessage sourceCaps = new PDMessage();

                int iLastindex = msgList.Count - 1;

                // Scanning backward means the first hit is the most recent capabilities the DUT
                // advertised.
                for (int i = iLastindex; i >= 0; i--)
                {
                    if (msgList[i].msgType == MsgType.SourceCapabilities && msgList[i].IsTesterMsg == false)
                    {
                        checkSource = true;
                        sourceCaps = msgList[i];
                        break;
                    }
                }
                if (checkSource)
                {
                    PDO = ModuleHelper.GetPDO_SrcList(sourceCaps, false);
                }


            }
            catch (Exception ex)
            {
                PDO = null;
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.DeveloperMode, "Rev3Helper-> GetPDOList_SrcPkt()" + ex);
            }
            return PDO;

        }

        /// <summary>
        /// Recursively audits a result tree. For each non-Info node it appends the test name and
        /// capture index, and flags a missing index (-1) or a zero start or stop time. Children are
        /// processed before the parent takes missing values from them, so repaired values rise
        /// through several levels. The parent's own "missing" lines are written before that repair,
        /// so a parent that gets fixed is still listed.
        /// </summary>
        public void CheckPacket_SignalDetails(PDTestResult testRes, StringBuilder strDesc)
        {
            try
            {
                if (testRes != null)
                {
                    // Info results are not audited, but their children are still visited and their
                    // own values can still be filled.
                    if (!(testRes.TestResult == TestResult.Info))
                    {
                        strDesc.Append(string.Format("\n{0} - {1}", testRes.TestName, testRes.ProtCaptureIndex));
                        if (testRes.ProtCaptureIndex == -1)
                        {
                            strDesc.Append("\nPacket Index is missing");
                        }
                        if (testRes.dStartCapTime == 0 || testRes.dStopCapTime == 0)
                        {
                            strDesc.Append("\nSignal start or stop time is missing");
                        }
                    }

                    //iterate through all subtest

                    for (int i = 0; i < testRes.TestList.Count; i++)
                    {
                        CheckPacket_SignalDetails(testRes.TestList[i], strDesc);
                    }

                    // Filling only replaces sentinel values (-1 index, 0 time), so values the node
                    // already has are never overwritten.
                    if (testRes.TestList.Count > 0)
                    {
                        //lets get the associated packet index or start time and end time
                        GetProtocolandSignalIndex(testRes, out PDTestResult firstPacketIndex, out PDTestResult signalStart, out PDTestResult signalStop);

                        if (firstPacketIndex != null && testRes.ProtCaptureIndex == -1)
                            testRes.ProtCaptureIndex = firstPacketIndex.ProtCaptureIndex;

                        if (signalStart != null && testRes.dStartCapTime == 0)
                            testRes.dStartCapTime = signalStart.dStartCapTime;

                        if (signalStop != null && testRes.dStopCapTime == 0)
                            testRes.dStopCapTime = signalStop.dStopCapTime;

                        FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Basic, testRes.TestName + " - Updated");

                    }

                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Basic, "PDTesterCommCfg -> CheckPacket_SignalDetails " + ex.ToString());

            }
        }

        /// <summary>
        /// Picks the first child with a capture index of 0 or more, the first with a positive start
        /// time, and the last with a positive stop time, so the parent spans its children from
        /// earliest start to latest stop in list order. Each out value stays null if no child
        /// qualifies.
        /// </summary>
        private static void GetProtocolandSignalIndex(PDTestResult testRes, out PDTestResult firstPacketIndex, out PDTestResult signalStart, out PDTestResult signalStop)
        {
            firstPacketIndex = null;
            signalStart = null;
            signalStop = null;

            try
            {
                firstPacketIndex = testRes.TestList.FirstOrDefault(x => x.ProtCaptureIndex >= 0);
                signalStart = testRes.TestList.FirstOrDefault(x => x.dStartCapTime > 0);
                signalStop = testRes.TestList.LastOrDefault(x => x.dStopCapTime > 0);
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Basic, "Prot capture index is not assigned " + ex.ToString());
            }
        }

        /// <summary>
        /// Returns the first message at or after iStartInd that matches msgTy, secType and both
        /// state-machine fields, or null. The NONE defaults mean that, unless states are given,
        /// only messages whose previous and present states are both NONE can match. A start index
        /// at or past the end gives null, and a negative one throws into the catch, which also
        /// gives null.
        /// </summary>
        public PDMessage GetAssertionMessage(List<PDMessage> pdMsgCollec, int iStartInd, MsgType msgTy, MsgTypeSec secType, MsgTypeSec fsmPrev = MsgTypeSec.NONE, 
        MsgTypeSec fsmPres = MsgTypeSec.NONE)
        {
            PDMessage retMsg = null;
            try
            {
                bool sourceFound = true;

                for (int i = iStartInd; i < pdMsgCollec.Count; i++)
                {
                    PDMessage pdMsg = pdMsgCollec[i];
                    if (pdMsg.msgType == msgTy && pdMsg.msgTypeSec == secType && pdMsg.fsmState_Present == fsmPres && pdMsg.fsmState_Previous == fsmPrev)
                    {
                        retMsg = pdMsg;
                        break;
                    }
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.DeveloperMode, "GetAssertionMessage()" + ex);
            }
            return retMsg;
        }
    }

}
