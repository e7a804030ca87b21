/*
 * Checks captured USB Power Delivery message traces for an initial contract negotiation and for
 * Rev3 header rules, recording verdicts on test result objects. GetMaxVoltageCapa picks the
 * highest-voltage offer from a Source_Capabilities message. GetRequestPacket walks a capture from
 * a start index to find one tester Request and then follows the Accept and PS_RDY exchange and
 * their GoodCRC replies. Val_MsgHeader checks one message header against expected roles and
 * message kind. The two Validate_PDC_Tester methods drive a small state machine over an index
 * range, calling Val_MsgHeader on each step's message and advancing only when the matching GoodCRC
 * is found.
 */
using AppFrameWork;
using SelvaDex;
using BeltaRex;
using System;
using System.Collections.Generic;
using System.CodeDom;
using System.Linq;
using TestCaseHelper;

namespace USB_PDModule
{
    public partial class Rev3Helper
    {

        /// <summary>
        /// Returns the largest Voltage among the offers of the Source_Capabilities message that
        /// Get_PDMessage returns for the SOP channel, and gives its 1-based position in iPDOInd.
        /// Strict greater-than keeps the first of equal voltages: offers 5, 9, 9, 15 give 15 with
        /// iPDOInd 4, while offers 5, 9, 9 give 9 with iPDOInd 2. With no offers, or if any step
        /// throws, the result is 0 and iPDOInd stays 1.
        /// </summary>
        public double GetMaxVoltageCapa(List<PDMessage> msgList, out int iPDOInd)
        {
            double dMaxVolatge = 0;
            // Set before the try so the out parameter is assigned even when the lookup throws and
            // the catch returns early.
            iPDOInd = 1;
            try
            {

                ValidateMsgSeq Srcmsg = new ValidateMsgSeq(MsgType.Source_Capabilities, false, 0);
                PDMessage pdMSG = Get_PDMessage(msgList, Srcmsg, SOP_TYPE.SOP_Message);
                // GetOnlyPDOs supplies the list whose Voltage values are compared; list order
                // decides the reported position.
                List<PsTestSelection> availCapaList = ModuleHelper.GetOnlyPDOs(pdMSG);

                // The maximum starts at 0, so a list with no positive voltage leaves the result at
                // 0 and iPDOInd at 1.
                for (int iInd = 0; iInd < availCapaList.Count; iInd++)
                {
                    if (availCapaList[iInd].Voltage > dMaxVolatge)
                    {
                        dMaxVolatge = availCapaList[iInd].Voltage;
                        // The reported position counts from 1: list index 0 is returned as 1,
                        // index 3 as 4.
                        iPDOInd = iInd + 1;

                    }
                    if (availCapaList[iInd].Voltage > dMaxVolatge)
                    {
                        dMaxVolatge = availCapaList[iInd].Voltage;
                        iPDOInd = iInd + 1;
                    }
                }
                
            }
            catch (Exception)
            { }
            // A return of 0 covers both an empty offer list and a failed lookup, since exceptions
            // are caught and discarded above.
            return dMaxVolatge;
        }

        /// <summary>
        /// Scans MsgList from iStInd for a tester Request that asks for object position PDOInd at
        /// operating current Crnt, and at ORef voltage when voltage is non-zero, skipping the first
        /// iOccurance matches. It then requires, in order, a GoodCRC, the DUT's Accept, the
        /// tester's GoodCRC, the DUT's PS_RDY and the tester's GoodCRC. Found messages come back
        /// through the out parameters and the Request's list index through RetStatus.iPrevmsgInd.
        /// The status is APPLICABLE only when the whole exchange is seen; a broken sequence gives
        /// NOT_COMPLIANCE.
        /// </summary>
        public ReturnStatus GetRequestPacket(List<PDMessage> MsgList, int PDOInd, double Crnt, double voltage, out PDMessage Reqmsg, out PDMessage Acceptmsg, out PDMessage PSRdymsg, int iOccurance = 0, int iStInd = 0)
        {
            ReturnStatus RetStatus = new ReturnStatus(false);
            // The out messages start as empty objects rather than null, so callers receive
            // instances even when the sequence is not found.
            Reqmsg = new PDMessage();
            Acceptmsg = new PDMessage();
            PSRdymsg = new PDMessage();
            try
            {
                // Each flag marks one completed step of the exchange; the else-if chain below
                // tests them in order, so only one step is looked for per message.
                bool bReqGcFnd = false;
                bool bAccGcFnd = false;
                bool bPsRdyGcFnd = false;
                bool bReplyGcFnd = false;
                bool bPsRdyReplyGcFnd = false;
                bool bISReqFnd = false;
                // Counts Requests that matched object position and current; compared with
                // iOccurance to pick a later repeat of the same Request. It is not cleared on
                // Hard_Reset.
                int iMatch = 0;
                // A negative start index is clamped to the first message.
                if (iStInd < 0)
                    iStInd = 0;
                for (int iMsgInd = iStInd; iMsgInd < MsgList.Count; iMsgInd++)
                {
                    PDMessage iterMsg = MsgList[iMsgInd];

                    // A Hard_Reset abandons any partly matched exchange, so the search for a
                    // Request starts over with the next message; Reqmsg and iMatch keep their
                    // values.
                    if (iterMsg.msgType == MsgType.Hard_Reset)
                    {
                        bReqGcFnd = false;
                        bAccGcFnd = false;
                        bPsRdyGcFnd = false;
                        bReplyGcFnd = false;
                        bPsRdyReplyGcFnd = false;
                        bISReqFnd = false;
                        continue;
                    }

                    if (!bISReqFnd)
                    {
                        if (iterMsg.IsTesterMsg && iterMsg.msgType == MsgType.Request)
                        {
                            // A Request as the last captured message cannot be followed by its
                            // replies, so the scan stops and the final check reports
                            // NOT_COMPLIANCE.
                            if (iMsgInd + 1 >= MsgList.Count)
                                break;
                            PDMessage indNxtMsg = MsgList[iMsgInd + 1];
                            // Of back-to-back tester Requests only the last is examined; each
                            // earlier one is skipped here because another Request follows it.
                            if (indNxtMsg.IsTesterMsg && indNxtMsg.msgType == MsgType.Request)
                            {
                                continue;
                            }
                            PDOElement ReqPDO = null;
                            PDOElement Curpdoelement = null;
                            PDOElement Voltagpdoelement = null;
                            // Reads the requested object position, operating current and ORef
                            // fields from the decoded payload of the Request.
                            UsbPDHelper.TryGetPayloadMsgElement(iterMsg.PdoList, PDOEnum.ObjectPosition, out ReqPDO);
                            UsbPDHelper.TryGetPayloadMsgElement(iterMsg.PdoList, PDOEnum.OperatingCurrent1, out Curpdoelement);
                            UsbPDHelper.TryGetPayloadMsgElement(iterMsg.PdoList, PDOEnum.ORef, out Voltagpdoelement);
                            if (ReqPDO.DecValue == PDOInd)
                            {
                                // Currents match within 0.02 in DecValue's units: for Crnt 3.0, a
                                // field value of 2.99 matches while 2.97 does not.
                                if (Math.Abs(Curpdoelement.DecValue - Crnt) < 0.02)
                                {
                                    // With iOccurance 1, the first matching Request is counted and
                                    // skipped and the second is taken. The count is made before
                                    // the voltage test, so a match with the wrong ORef still uses
                                    // up an occurrence.
                                    if (iMatch < iOccurance)
                                    {
                                        iMatch++;
                                        continue;
                                    }
                                    // A voltage argument of 0 means the ORef field is not compared
                                    // at all.
                                    if (voltage != 0)
                                    {
                                        if (Math.Abs(Voltagpdoelement.DecValue - voltage) < 0.02)
                                        {
                                            Reqmsg = iterMsg;
                                            bISReqFnd = true;
                                            RetStatus.iPrevmsgInd = iMsgInd;
                                        }
                                    }
                                    else
                                    {
                                        Reqmsg = iterMsg;
                                        bISReqFnd = true;
                                        RetStatus.iPrevmsgInd = iMsgInd;
                                    }
                                }
                                else
                                {
                                    // A Request for the right object position but another current
                                    // is not taken; only the start index is logged.
                                    FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.BENCH_DEBUG, "Message index:" + iStInd.ToString());
                                }
                            }
                        }
                    }
                    else if(bISReqFnd && !bReqGcFnd)
                    {
                        // The first reply after the Request may be a GoodCRC from either side, or
                        // a Vendor_Specific message from the DUT, which is accepted in its place.
                        if (iterMsg.msgType == MsgType.GoodCRC || (iterMsg.msgType == MsgType.Vendor_Specific && !iterMsg.IsTesterMsg))
                        {
                            bReqGcFnd = true;
                            continue;
                        }
                        // Passing over such Requests keeps the first matched Request as Reqmsg,
                        // because the request search branch is no longer entered.
                        if (iterMsg.msgType == MsgType.Request && iterMsg.IsTesterMsg)          //ORef Request found  before the DUT sent Accept messages
                        {
                            continue;
                        }
                        // Any other message here means the Request went unanswered, and the scan
                        // ends with the step incomplete.
                        break;
                    }
                    else if (bISReqFnd && !bAccGcFnd)
                    {
                        // The DUT's Accept must be the very next message after the Request's
                        // reply; anything else ends the scan.
                        if (iterMsg.msgType == MsgType.Accept && !iterMsg.IsTesterMsg)
                        {
                            Acceptmsg = iterMsg;
                            bAccGcFnd = true;
                            continue;
                        }
                        
                        break;
                    }
                    else if (bISReqFnd && !bReplyGcFnd)
                    {
                        // The tester's GoodCRC for the Accept; extra DUT Accepts before it are
                        // passed over without changing Acceptmsg.
                        if (iterMsg.msgType == MsgType.GoodCRC && iterMsg.IsTesterMsg)
                        {
                            bReplyGcFnd = true;
                            continue;
                        }
                        if (iterMsg.msgType == MsgType.Accept && !iterMsg.IsTesterMsg)
                        {
                            continue;
                        }
                        break;
                    }
                    else if (bISReqFnd && !bPsRdyGcFnd)
                    {
                        // The DUT's PS_RDY must come right after the tester's GoodCRC for the
                        // Accept.
                        if (iterMsg.msgType == MsgType.PS_RDY && !iterMsg.IsTesterMsg)
                        {
                            PSRdymsg = iterMsg;
                            bPsRdyGcFnd = true;
                            continue;
                        }
                        break;
                    }
                    else if (bISReqFnd && !bPsRdyReplyGcFnd)
                    {
                        // The tester's GoodCRC for PS_RDY completes the exchange and ends the
                        // loop; extra DUT PS_RDY messages before it are passed over.
                        if (iterMsg.msgType == MsgType.GoodCRC && iterMsg.IsTesterMsg)
                        {
                            bPsRdyReplyGcFnd = true;
                            break;
                        }
                        if (iterMsg.msgType == MsgType.PS_RDY && !iterMsg.IsTesterMsg)
                        {
                            continue;
                        }
                        break;
                    }
                    else if (bISReqFnd & bReqGcFnd)
                    {
                        if (iterMsg.msgType == MsgType.Request)
                            break;
                        if (iterMsg.msgType != MsgType.Accept && iterMsg.msgType != MsgType.PS_RDY && iterMsg.msgType != MsgType.GoodCRC)
                            break;
                    }
                }

                // NOT_COMPLIANCE when the Request's GoodCRC, the tester's GoodCRC for Accept or
                // the tester's GoodCRC for PS_RDY was not seen. Because the steps are reached only
                // in order, bPsRdyReplyGcFnd being true means every earlier flag is also true.
                if (!(bReqGcFnd && bReplyGcFnd!=false) || !bPsRdyReplyGcFnd)
                {
                    RetStatus.PDCtestRes = TestResult.NOT_COMPLIANCE;
                    RetStatus.Status = false;
                    RetStatus.UpdateError("DUT message response missing. Verify protocol capture and confirm the failure");
                    FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.BENCH_DEBUG, "Messages count:" + MsgList.Count.ToString());
                    FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.BENCH_DEBUG, "Start Msg Index:" + iStInd.ToString());
                    FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.BENCH_DEBUG, "bReqGcFnd " + bReqGcFnd + " bAccGcFnd " + bReplyGcFnd + "  bPsRdyGcFnd " + bPsRdyReplyGcFnd);
                }
                else if (Acceptmsg == null || PSRdymsg == null)
                {
                    RetStatus.PDCtestRes = TestResult.HOST_ERROR;
                    RetStatus.Status = false;
                    RetStatus.UpdateError("Tester message response missing. Verify protocol capture and confirm the failure");
                }
                else
                {
                    RetStatus.PDCtestRes = TestResult.APPLICABLE;
                    RetStatus.Status = true;
                }
            }
            catch (Exception ex)
            {
                // On an exception PDCtestRes keeps whatever the ReturnStatus constructor gave it;
                // only Status and the error text are set.
                RetStatus.Status = false;
                RetStatus.UpdateError("Unknwon error occured. Verify protocol capture and confirm the failure");
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.BENCH_DEBUG, "PD2_CTS_Factory_C1-> GetRequestSequenceMsgs()" + ex.ToString());
            }
            return RetStatus;
        }

        /// <summary>
        /// Checks one message header for Rev3 rules when IsPD3Validate is set: spec revision,
        /// extended and chunked bits against the data object count, power role, data role, and
        /// whether the extended bit matches IsExtended. Each failed check reports NOT_COMPLIANCE
        /// with a description through objtest, and the checks carry on after a failure.
        /// IsControlmsg selects the count rule for non-extended messages. When IsPD3Validate is
        /// false nothing is checked and false is returned.
        /// </summary>
        public bool Val_MsgHeader(PDTestResult objtest, bool IsPD3Validate, PDMessage pdmsg, Port_Power_Role portRl, PD_PORT_Type datarole, bool IsExtended, bool IsControlmsg, bool IsUpdateResult = false)
        {
            //Validate the msg header
            bool val_962_963 = false;
            try
            {
                if (IsPD3Validate)
                {
                    // Decodes header fields for this SOP type and message type; the SpecRev
                    // element read from it is used twice, for the not-applicable exit here and for
                    // the Rev3 check further down.
                    PDOData PDOdet = UsbPDHelper.GetHeaderDetails(pdmsg.Header, pdmsg.sopType, pdmsg.msgType); PDOElement PDOelemnt = null;

                    //Check: Spec revision received from the DUT or Tester PRODUCT
                    UsbPDHelper.TryGetHeaderMsgElement(PDOdet, PDOEnum.SpecRev, out PDOelemnt);
                    // A SpecRev value of 1 is the case the description calls a Rev2.0 DUT: the
                    // test is marked NOT_APPLICABLE, Status and ReqRerun are cleared, and no
                    // further check runs.
                    if (PDOelemnt.ParamValue == 1)
                    {
                        objtest.UpdateTestResult(TestResult.NOT_APPLICABLE); objtest.UpdateTestDesc("PD3 test cases Not_Applicable to PD Rev2.0 DUT"); objtest.RetStatus.Status = false; objtest.RetStatus.ReqRerun = false;

                        return val_962_963;
                    }
                    //Check: Extended Messages
                    PDOElement Extelement = null;
                    PDOElement Chunked = null;

                    UsbPDHelper.TryGetHeaderMsgElement(PDOdet, PDOEnum.EXT, out Extelement);
                    // The extended header is decoded only when the EXT bit is set, so Chunked is
                    // looked up just for extended messages.
                    if (Extelement.ParamValue != 0)
                    {
                        DecodePayload pl = new DecodePayload();
                        // The extended header is the first two payload bytes, low byte first:
                        // bytes 0x1A then 0x80 give 0x801A, and the mask keeps the value to 16
                        // bits.
                        uint data = (uint)((pdmsg.PdoByteList[1] << 8) | pdmsg.PdoByteList[0]); data = data & 0xffff;

                        PDOData ExtnMsg = pl.GetExtendedHeaderDetails(data);
                        UsbPDHelper.TryGetHeaderMsgElement(ExtnMsg, PDOEnum.Chunked, out Chunked);
                    }
                    if (Extelement.ParamValue != 0)
                    {
                        // A chunked extended message must carry at least one data object, while an
                        // unchunked one must carry none.
                        if (Chunked.ParamValue != 0)
                        {
                            if (pdmsg.iDataObjCnt == 0)
                            {
                                objtest.UpdateTestResult(TestResult.NOT_COMPLIANCE); objtest.UpdateTestDesc("For chunked extended message DUT sent 0 data objects");
                                val_962_963 = false;
                            }
                            else
                                val_962_963 = true;
                        }
                        else
                        {
                            if (pdmsg.iDataObjCnt != 0)
                            {
                                objtest.UpdateTestResult(TestResult.NOT_COMPLIANCE); objtest.UpdateTestDesc("For unchunked extended message DUT sent non-zero data objects");
                                val_962_963 = false;
                            }
                            else
                                val_962_963 = true;
                        }
                    }
                    else
                    {

                        // For non-extended messages the caller decides the rule through
                        // IsControlmsg: control messages must report zero data objects, data
                        // messages at least one.
                        if (IsControlmsg)
                        {
                            if (pdmsg.iDataObjCnt != 0)
                            {
                                objtest.UpdateTestResult(TestResult.NOT_COMPLIANCE); objtest.UpdateTestDesc("DUT sent No." + "of Data objects filled as non-zero for Control message"); val_962_963 = false;
                            }
                            else
                                val_962_963 = true;
                        }
                        else
                        {
                            if (pdmsg.iDataObjCnt == 0)
                            {
                                objtest.UpdateTestResult(TestResult.NOT_COMPLIANCE); objtest.UpdateTestDesc("DUT sent No." + "of Data objects filled as zero for Data message"); val_962_963 = false;
                            }
                            else
                                val_962_963 = true;
                        }
                    }
                    //Check: MsgPwrRole
                    if (pdmsg.msgPwrRole != portRl)
                    {
                        // Role names in the description come from DeclaredName on each enum value,
                        // so the text shows the received and expected roles side by side.
                        objtest.UpdateTestResult(TestResult.NOT_COMPLIANCE); objtest.UpdateTestDesc("Port power role mismatch: Dut port power Role was " + pdmsg.msgPwrRole.DeclaredName() + " but expected " + portRl.DeclaredName());
                        val_962_963 = false;
                    }
                    else
                        val_962_963 = true;

                    //Check: Data role
                    if (pdmsg.msgDataRole != datarole)
                    {
                        objtest.UpdateTestResult(TestResult.NOT_COMPLIANCE); objtest.UpdateTestDesc("Port Data role mismatch: Dut port data Role was " + pdmsg.msgDataRole.DeclaredName() + " but expected " + datarole.DeclaredName());
                        val_962_963 = false;
                    }
                    else
                        val_962_963 = true;

                    //Check: Specrevision
                    if (PDOelemnt.ParamValue != 2)
                    {
                        objtest.UpdateTestResult(TestResult.NOT_COMPLIANCE); objtest.UpdateTestDesc(pdmsg.msgType.DeclaredName() + " is not Rev3");
                        val_962_963 = false;
                    }
                    else
                        val_962_963 = true;

                    // IsExtended states what the caller expects: true requires the EXT value to be
                    // exactly 1, false requires it to be 0.
                    if (IsExtended)
                    {
                        if (Extelement.ParamValue != 1)
                        {
                            objtest.UpdateTestResult(TestResult.NOT_COMPLIANCE); objtest.UpdateTestDesc("DUT failed to set " + pdmsg.msgType.DeclaredName() + " message as Extended message");
                            val_962_963 = false;
                        }
                        else
                            val_962_963 = true;
                    }
                    else
                    {
                        if (Extelement.ParamValue != 0)
                        {
                            objtest.UpdateTestResult(TestResult.NOT_COMPLIANCE); objtest.UpdateTestDesc("DUT sent " + pdmsg.msgType.DeclaredName() + " message as Extended message");
                            val_962_963 = false;
                        }
                        else
                            val_962_963 = true;
                    }
                    // With IsUpdateResult, a result still at HOST_ERROR or APPLICABLE_W after the
                    // checks is raised to APPLICABLE; a NOT_COMPLIANCE set by any check above is
                    // left as it is.
                    if (IsUpdateResult & (objtest.TestResult == TestResult.HOST_ERROR || objtest.TestResult == TestResult.APPLICABLE_W))
                        objtest.TestResult = TestResult.APPLICABLE;
                }
            }
            catch (Exception l_Ex)
            {
                // Any exception is logged, and the method returns the flag as it stood when the
                // exception was thrown.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.BENCH_DEBUG, "Rev3Helper : Val_MsgHeader() -> ", l_Ex);
            }
            return val_962_963;
        }

        /// <summary>
        /// Walks the initial contract in which the DUT is the source and the tester the sink: DUT
        /// Source_Capabilities, tester Request, DUT Accept and DUT PS_RDY, each followed by its
        /// GoodCRC. MachSt holds the step, and iOldInd holds the index of the last message
        /// consumed, so each later step searches only after it, using message as the message being
        /// answered. A failing step records a verdict on testObj but leaves a state for the next
        /// pass to retry. Status is set true only when the GoodCRC for PS_RDY is found.
        /// </summary>
        public void Validate_PDC_Tester_Sink(PDTestResult testObj, List<PDMessage> Msglist, int iValidationStartMsgInd, int iValidationStopMsgInd, bool IsPD3Validate = false)
        {
            try
            {
                PDC_StateMachine MachSt = PDC_StateMachine.ST_INIT;
                ValidateMsgSeq message = null;
                bool bGcFnd = false;
                int index = 0;
                int iOldInd = 0;
                // The loop index is used only by ST_INIT as the search start; the other states
                // search from iOldInd, so the range mainly bounds how many steps run.
                for (int i = iValidationStartMsgInd; i < iValidationStopMsgInd; i++)
                {
                    switch (MachSt)
                    {
                        case PDC_StateMachine.ST_INIT:

                            // The sequence built here stays in message and is reused by ST_REQUEST
                            // as the message the Request answers.
                            message = new ValidateMsgSeq(MsgType.Source_Capabilities, false);
                            PDMessage srcCapMsg = GetPDMsgFromList(Msglist, message, i);
                            if (srcCapMsg != null)
                            {
                                iOldInd = srcCapMsg.MsgInd;
                                // When IsPD3Validate is set, the Source_Capabilities header must
                                // show source power role and DFP data role, and as a data message
                                // it must carry at least one data object.
                                Val_MsgHeader(testObj, IsPD3Validate, srcCapMsg, Port_Power_Role.SRC, PD_PORT_Type.DFP, false, false, true);
                                PDMessage gdMsg = VerifyGoodCRCresponse(Msglist, srcCapMsg.msgType, srcCapMsg.MsgInd, false, out index, out bGcFnd);
                                // Only a GoodCRC moves the machine on; iOldInd then points at it
                                // so the Request is searched after it.
                                if (bGcFnd)
                                {
                                    iOldInd = gdMsg.MsgInd;
                                    MachSt = PDC_StateMachine.ST_REQUEST;
                                }
                                else
                                {
                                    // A Source_Capabilities that is the last message leaves no
                                    // room for a reply, and the missing reply is charged to the
                                    // tester as HOST_ERROR.
                                    if (srcCapMsg.MsgInd + 1 >= Msglist.Count)
                                    {
                                        testObj.UpdateTestResult(TestResult.HOST_ERROR);
                                        testObj.UpdateTestDesc("Incomplete capture, Tester failed to respond for source cap");
                                    }
                                    else
                                    {
                                        // This break leaves only the switch, so the state stays
                                        // ST_INIT and the next pass searches again from the next
                                        // index.
                                        if (gdMsg.msgType == MsgType.Hard_Reset || gdMsg.msgType == MsgType.Soft_Reset)
                                        {
                                            break;
                                        }
                                    }
                                }
                            }
                            else
                            {
                                // With no Source_Capabilities from i onward the DUT is charged;
                                // the state stays ST_INIT, so each remaining pass repeats the
                                // search and the update.
                                testObj.UpdateTestResult(TestResult.NOT_COMPLIANCE);
                                testObj.UpdateTestDesc("Initial PD Contract fails. DUT failed to send Source cap");
                            }
                            break;
                        case PDC_StateMachine.ST_REQUEST:

                            // If the reply found is not a Request, iOldInd still moves to it and
                            // the state stays ST_REQUEST, so the next pass looks past that
                            // message.
                            PDMessage ReqMsg = GetPDMsgResponseFromList(Msglist, iOldInd, message, out index, true, true);
                            if (ReqMsg != null)
                            {
                                iOldInd = ReqMsg.MsgInd;
                                if (ReqMsg.msgType == MsgType.Request)
                                {
                                    // The Request is checked as a data message from a sink with
                                    // UFP data role.
                                    Val_MsgHeader(testObj, IsPD3Validate, ReqMsg, Port_Power_Role.SNK, PD_PORT_Type.UFP, false, false, true);
                                    PDMessage gdMsg = VerifyGoodCRCresponse(Msglist, ReqMsg.msgType, ReqMsg.MsgInd, true, out index, out bGcFnd);
                                    if (bGcFnd)
                                    {
                                        iOldInd = gdMsg.MsgInd;
                                        MachSt = PDC_StateMachine.ST_ACCEPT;
                                    }
                                    else
                                    {
                                        if (ReqMsg.MsgInd + 1 >= Msglist.Count)
                                        {
                                            testObj.UpdateTestResult(TestResult.NOT_COMPLIANCE);
                                            testObj.UpdateTestDesc("Incomplete capture, DUT failed to respond for request");
                                        }
                                        else
                                        {
                                            // A reset in place of the GoodCRC restarts from
                                            // ST_INIT; any other message leaves the state as it
                                            // is, so the next pass tries this step again.
                                            if (gdMsg.msgType == MsgType.Hard_Reset || gdMsg.msgType == MsgType.Soft_Reset)
                                            {
                                                MachSt = PDC_StateMachine.ST_INIT;
                                            }
                                        }
                                    }
                                }
                            }
                            else
                            {
                                // No reply after Source_Capabilities is charged to the tester,
                                // since in this flow the tester sends the Request.
                                testObj.UpdateTestResult(TestResult.HOST_ERROR);
                                testObj.UpdateTestDesc("Tester failed to send request");
                            }
                            break;

                        case PDC_StateMachine.ST_ACCEPT:
                            // message is replaced with the Request, the message the Accept
                            // answers.
                            message = new ValidateMsgSeq(MsgType.Request, true);
                            PDMessage Accept = GetPDMsgResponseFromList(Msglist, iOldInd, message, out index, true, true);
                            if (Accept != null)
                            {
                                iOldInd = Accept.MsgInd;
                                if (Accept.msgType == MsgType.Accept)
                                {
                                    iOldInd = Accept.MsgInd;
                                    // Accept and PS_RDY are passed as control messages, so their
                                    // headers must report zero data objects, and both must show
                                    // source power role and DFP data role.
                                    Val_MsgHeader(testObj, IsPD3Validate, Accept, Port_Power_Role.SRC, PD_PORT_Type.DFP, false, true, true);
                                    PDMessage gdMsg = VerifyGoodCRCresponse(Msglist, Accept.msgType, Accept.MsgInd, false, out index, out bGcFnd);
                                    if (bGcFnd)
                                    {
                                        iOldInd = gdMsg.MsgInd;
                                        MachSt = PDC_StateMachine.ST_PS_RDY;
                                    }
                                    else
                                    {
                                        if (Accept.MsgInd + 1 >= Msglist.Count)
                                        {
                                            testObj.UpdateTestResult(TestResult.HOST_ERROR);
                                            testObj.UpdateTestDesc("Incomplete capture, Tester failed to respond for accept");
                                        }
                                        else
                                        {
                                            if (gdMsg.msgType == MsgType.Hard_Reset || gdMsg.msgType == MsgType.Soft_Reset)
                                            {
                                                MachSt = PDC_StateMachine.ST_INIT;
                                            }
                                        }
                                    }
                                }
                            }
                            else
                            {
                                testObj.UpdateTestResult(TestResult.NOT_COMPLIANCE);
                                testObj.UpdateTestDesc("DUT failed to send accept");
                            }
                            break;
                        case PDC_StateMachine.ST_PS_RDY:

                            message = new ValidateMsgSeq(MsgType.Accept, false);
                            // If the reply found is not PS_RDY, iOldInd is not moved and the state
                            // stays ST_PS_RDY, so the next pass repeats the same search.
                            PDMessage PS_rdy = GetPDMsgResponseFromList(Msglist, iOldInd, message, out index, false, true);
                            if (PS_rdy != null)
                            {
                                if (PS_rdy.msgType == MsgType.PS_RDY)
                                {
                                    iOldInd = PS_rdy.MsgInd;
                                    Val_MsgHeader(testObj, IsPD3Validate, PS_rdy, Port_Power_Role.SRC, PD_PORT_Type.DFP, false, true, true);
                                    PDMessage gdMsg = VerifyGoodCRCresponse(Msglist, PS_rdy.msgType, PS_rdy.MsgInd, false, out index, out bGcFnd);
                                    if (bGcFnd)
                                    {
                                        iOldInd = gdMsg.MsgInd;
                                        // On the final GoodCRC, ReqRerun is cleared and Status
                                        // set, and the method returns at once, so the rest of the
                                        // index range is not examined.
                                        testObj.RetStatus.ReqRerun = false;
                                        testObj.RetStatus.Status = true;
                                        return;
                                    }
                                    else
                                    {
                                        if (PS_rdy.MsgInd + 1 >= Msglist.Count)
                                        {
                                            testObj.UpdateTestResult(TestResult.HOST_ERROR);
                                            testObj.UpdateTestDesc("Incomplete capture, Tester failed to respond for PS_Rdy");
                                        }
                                        else
                                        {
                                            if (gdMsg.msgType == MsgType.Hard_Reset || gdMsg.msgType == MsgType.Soft_Reset)
                                            {
                                                MachSt = PDC_StateMachine.ST_INIT;
                                            }
                                        }
                                    }
                                }
                            }
                            else
                            {
                                // A missing PS_RDY is charged to the DUT, which acts as source in
                                // this flow.
                                testObj.UpdateTestResult(TestResult.NOT_COMPLIANCE);
                                testObj.UpdateTestDesc("DUT failed to send PS_Rdy");
                            }
                            break;
                    }
                }
            }
            catch (Exception ex)
            {
                // Exceptions end the walk and are only logged; any verdict recorded before is kept
                // and Status is not set.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.BENCH_DEBUG, "Rev3Helper-> Validate_PDC_Tester_Sink()" + ex.ToString());
            }
        }

        /// <summary>
        /// Runs the same state machine as Validate_PDC_Tester_Sink with the roles swapped: the
        /// tester sends Source_Capabilities, Accept and PS_RDY and the DUT sends the Request, so
        /// missing messages and replies are charged the other way between HOST_ERROR and
        /// NOT_COMPLIANCE. It also falls back to ST_INIT more often: after a reply that is not a
        /// Request, and after a missing GoodCRC for the Request, Accept or PS_RDY whenever more
        /// messages follow. Status is set true only when the GoodCRC for PS_RDY is found.
        /// </summary>
        public void Validate_PDC_Tester_Source(PDTestResult testObj, List<PDMessage> Msglist, int iValidationStartMsgInd, int iValidationStopMsgInd, bool IsPD3Validate = false)
        {
            try
            {
                PDC_StateMachine MachSt = PDC_StateMachine.ST_INIT;
                ValidateMsgSeq message = null;
                bool bGcFnd = false;
                int index = 0;
                int iOldInd = 0;

                for (int i = iValidationStartMsgInd; i < iValidationStopMsgInd; i++)
                {
                    switch (MachSt)
                    {
                        case PDC_StateMachine.ST_INIT:

                            // The sequence built here stays in message and is reused by ST_REQUEST
                            // as the message the Request answers.
                            message = new ValidateMsgSeq(MsgType.Source_Capabilities, true);
                            PDMessage srcCapMsg = GetPDMsgFromList(Msglist, message, i);
                            if (srcCapMsg != null)
                            {
                                iOldInd = srcCapMsg.MsgInd;
                                Val_MsgHeader(testObj, IsPD3Validate, srcCapMsg, Port_Power_Role.SRC, PD_PORT_Type.DFP, false, false, true);
                                PDMessage gdMsg = VerifyGoodCRCresponse(Msglist, srcCapMsg.msgType, srcCapMsg.MsgInd, true, out index, out bGcFnd);
                                if (bGcFnd)
                                {
                                    iOldInd = gdMsg.MsgInd;
                                    MachSt = PDC_StateMachine.ST_REQUEST;
                                }
                                else
                                {
                                    if (srcCapMsg.MsgInd + 1 >= Msglist.Count)
                                    {
                                        // A Source_Capabilities left unanswered at the end of the
                                        // capture is charged to the DUT, which acts as sink here.
                                        testObj.UpdateTestResult(TestResult.NOT_COMPLIANCE);
                                        testObj.UpdateTestDesc("Incomplete capture, DUT failed to respond for source cap");
                                    }
                                    else
                                    {
                                        if (gdMsg.msgType == MsgType.Hard_Reset || gdMsg.msgType == MsgType.Soft_Reset)
                                        {
                                            // As in the sink flow, this break only leaves the
                                            // switch; the state stays ST_INIT and the next pass
                                            // searches from the next index.
                                            break;
                                        }
                                    }
                                }
                            }
                            else
                            {
                                testObj.UpdateTestResult(TestResult.HOST_ERROR);
                                testObj.UpdateTestDesc("Initial PD Contract fails. Tester failed to send Source cap");
                            }
                            break;
                        case PDC_StateMachine.ST_REQUEST:

                            // The reply is searched after iOldInd, which points at the GoodCRC for
                            // Source_Capabilities.
                            PDMessage ReqMsg = GetPDMsgResponseFromList(Msglist, iOldInd, message, out index, true, true);
                            if (ReqMsg != null)
                            {
                                iOldInd = ReqMsg.MsgInd;
                                if (ReqMsg.msgType == MsgType.Request)
                                {
                                    // The DUT's Request is checked as a data message from a sink
                                    // with UFP data role.
                                    Val_MsgHeader(testObj, IsPD3Validate, ReqMsg, Port_Power_Role.SNK, PD_PORT_Type.UFP, false, false, true);
                                    PDMessage gdMsg = VerifyGoodCRCresponse(Msglist, ReqMsg.msgType, ReqMsg.MsgInd, false, out index, out bGcFnd);
                                    if (bGcFnd)
                                    {
                                        iOldInd = gdMsg.MsgInd;
                                        MachSt = PDC_StateMachine.ST_ACCEPT;
                                    }
                                    else
                                    {
                                        if (ReqMsg.MsgInd + 1 >= Msglist.Count)
                                        {
                                            testObj.UpdateTestResult(TestResult.HOST_ERROR);
                                            testObj.UpdateTestDesc("Incomplete capture, tester failed to respond for request");
                                        }
                                        else
                                        {
                                            // Whether or not the message in place of the GoodCRC
                                            // is a reset, the machine returns to ST_INIT; the
                                            // break only leaves the switch early.
                                            if (gdMsg.msgType == MsgType.Hard_Reset || gdMsg.msgType == MsgType.Soft_Reset)
                                            {
                                                MachSt = PDC_StateMachine.ST_INIT;
                                                break;
                                            }
                                            MachSt = PDC_StateMachine.ST_INIT;
                                        }
                                    }
                                }
                                else
                                {
                                    // A reply that is not a Request restarts from ST_INIT, whose
                                    // next search starts from the loop index rather than from
                                    // iOldInd.
                                    MachSt = PDC_StateMachine.ST_INIT;
                                }
                            }
                            else
                            {
                                // No Request after Source_Capabilities is charged to the DUT.
                                testObj.UpdateTestResult(TestResult.NOT_COMPLIANCE);
                                testObj.UpdateTestDesc("DUT failed to send request");
                            }
                            break;

                        case PDC_StateMachine.ST_ACCEPT:
                            // message is replaced with the Request, the message the Accept
                            // answers.
                            message = new ValidateMsgSeq(MsgType.Request, false);
                            PDMessage Accept = GetPDMsgResponseFromList(Msglist, iOldInd, message, out index, true, true);
                            if (Accept != null)
                            {
                                iOldInd = Accept.MsgInd;
                                if (Accept.msgType == MsgType.Accept)
                                {
                                    iOldInd = Accept.MsgInd;
                                    Val_MsgHeader(testObj, IsPD3Validate, Accept, Port_Power_Role.SRC, PD_PORT_Type.DFP, false, true, true);
                                    // Here the GoodCRC search flag is taken from the Accept's own
                                    // IsTesterMsg rather than a fixed value.
                                    PDMessage gdMsg = VerifyGoodCRCresponse(Msglist, Accept.msgType, Accept.MsgInd, Accept.IsTesterMsg, out index, out bGcFnd);
                                    if (bGcFnd)
                                    {
                                        iOldInd = gdMsg.MsgInd;
                                        MachSt = PDC_StateMachine.ST_PS_RDY;
                                    }
                                    else
                                    {
                                        if (Accept.MsgInd + 1 >= Msglist.Count)
                                        {
                                            testObj.UpdateTestResult(TestResult.NOT_COMPLIANCE);
                                            testObj.UpdateTestDesc("Incomplete capture, DUT failed to respond for Accept");
                                        }
                                        else
                                        {
                                            // As in ST_REQUEST, both branches return to ST_INIT;
                                            // the reset test changes only whether the rest of the
                                            // branch is skipped.
                                            if (gdMsg.msgType == MsgType.Hard_Reset || gdMsg.msgType == MsgType.Soft_Reset)
                                            {
                                                MachSt = PDC_StateMachine.ST_INIT;
                                                break;
                                            }
                                            MachSt = PDC_StateMachine.ST_INIT;
                                        }
                                    }
                                }
                            }
                            else
                            {
                                testObj.UpdateTestResult(TestResult.HOST_ERROR);
                                testObj.UpdateTestDesc("Initial PD_Contract fails, Tester failed to send accept");
                            }
                            break;
                        case PDC_StateMachine.ST_PS_RDY:

                            message = new ValidateMsgSeq(MsgType.Accept, true);
                            // If the reply found is not PS_RDY, nothing changes and the next pass
                            // repeats this search from the same iOldInd.
                            PDMessage PS_rdy = GetPDMsgResponseFromList(Msglist, iOldInd, message, out index, false, true);
                            if (PS_rdy != null)
                            {
                                if (PS_rdy.msgType == MsgType.PS_RDY)
                                {
                                    iOldInd = PS_rdy.MsgInd;
                                    Val_MsgHeader(testObj, IsPD3Validate, PS_rdy, Port_Power_Role.SRC, PD_PORT_Type.DFP, false, true, true);
                                    // The GoodCRC search flag again comes from the PS_RDY
                                    // message's own IsTesterMsg.
                                    PDMessage gdMsg = VerifyGoodCRCresponse(Msglist, PS_rdy.msgType, PS_rdy.MsgInd, PS_rdy.IsTesterMsg, out index, out bGcFnd);
                                    if (bGcFnd)
                                    {
                                        iOldInd = gdMsg.MsgInd;
                                        // On the final GoodCRC, ReqRerun is cleared and Status
                                        // set, and the method returns without examining the rest
                                        // of the range.
                                        testObj.RetStatus.ReqRerun = false;
                                        testObj.RetStatus.Status = true;
                                        return;
                                    }
                                    else
                                    {
                                        if (PS_rdy.MsgInd + 1 >= Msglist.Count)
                                        {
                                            testObj.UpdateTestResult(TestResult.HOST_ERROR);
                                            testObj.UpdateTestDesc("Incomplete capture");
                                        }
                                        else
                                        {
                                            if (gdMsg.msgType == MsgType.Hard_Reset || gdMsg.msgType == MsgType.Soft_Reset)
                                            {
                                                MachSt = PDC_StateMachine.ST_INIT;
                                                break;
                                            }
                                            // A missing GoodCRC for PS_RDY with more messages
                                            // after it restarts the whole contract search from
                                            // ST_INIT.
                                            MachSt = PDC_StateMachine.ST_INIT;
                                        }
                                    }
                                }
                            }
                            else
                            {
                                testObj.UpdateTestResult(TestResult.NOT_COMPLIANCE);
                                testObj.UpdateTestDesc("Tester failed to send PS_Rdy");
                            }
                            break;
                    }
                }
            }
            catch (Exception ex)
            {
                // Exceptions end the walk and are only logged; any verdict recorded before is kept
                // and Status is not set.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.BENCH_DEBUG, "Rev3Helper-> Validate_PDC_Tester_Source()" + ex.ToString());
            }
        }
    } // Class
}// NameSpace
