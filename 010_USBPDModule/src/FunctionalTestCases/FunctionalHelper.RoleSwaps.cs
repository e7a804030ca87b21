/*
 * Judges role-swap exchanges and data-role consistency in a captured USB Power Delivery CC-line
 * message trace, and writes verdicts and descriptions into a PDTestResult. Each validator first
 * reads the VIF's port PD support. It then walks the captured message list forward from a start
 * index, using helper searches that find a request and then the response to it, and hands found
 * positions back as message indices so callers can continue from there. Validate_DR_Swap passes
 * Wait responses to ValidateWaitMessage, sharing the search position and latest response through
 * ref parameters. Validate_PR_Swap_Sequence runs a small state machine over Wait and VCONN_Swap
 * interleavings, and the list overload of Get_Assertion_Message runs the single-type overload once
 * per secondary type.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using AppFrameWork;
using SelvaDex;
using TestCaseHelper;
using USB_PDModule.USBPD_Rev2;

namespace USB_PDModule.FunctionalTestCases
{
    internal partial class FunctionalHelper
    {
        /// <summary>
        /// Function to validate the PR_Swap sequence.
        /// </summary>
        public PDMessage Validate_PR_Swap_Sequence(PDTestResult testObj, bool bIsTesterInitiation, bool bIsTesterSource, ref int iStartIndex)
        {
            // Stays null unless Validate_PR_Swap_Wait_Response returns a message; after that it
            // holds that message, whose response is searched next, and it is the value returned on
            // every later exit path.
            PDMessage retMsg = null;
            try
            {
                //if pd is disabled
                Status? pdStatus = ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS(false).GetStaticPortElement(USB_PD_Module_C2_Enums.PORT_PD);
                // A missing VIF entry becomes NA, so only an explicit FAIL ends the test here; NA
                // and PASS both go on to validate the trace.
                if (!pdStatus.HasValue)
                    pdStatus = Status.NA;
                if (pdStatus == Status.FAIL)
                {
                    // The verdict becomes NA and the method returns null without touching
                    // iStartIndex.
                    testObj.UpdateTestResult(TestResult.NA);
                    testObj.UpdateTestDesc("PUT does not support PD");
                    return retMsg;
                }

                // The caller sees this adjusted start index through the ref parameter, and the
                // searches below begin from it.
                iStartIndex = UpdateTestCaseStartIndexStatus(null, iStartIndex);

                // Every search in this method runs over this one list, and each found message's
                // MsgInd is used as a position in it to start the next search.
                List<PDMessage> lclControlMsg = m_ObjCommonConfi.m_StrmSrv.GetCCLineMsg;

                ValidateMsgSeq objMsgSeq8 = new ValidateMsgSeq(MsgType.PrSwap, true); //PR_Swap
                // Passed by ref, so the helper may change it; this method does not read it again
                // afterwards.
                bool bIsTesterMsg = bIsTesterInitiation;
                bool isWaitResp = false;
                PDMessage msgResponse_PR_WAIT = Validate_PR_Swap_Wait_Response(iStartIndex, testObj, ref bIsTesterMsg, ref isWaitResp);
                int iInd = 0;

                PDMessage msgResponse = null;
                // Gates the PS_RDY and VBUS checks after the Wait handling; it is set only when an
                // Accept is found, and msgResponse then holds that Accept.
                bool isGoodCRC = false;

                if (msgResponse_PR_WAIT != null)
                {
                    retMsg = msgResponse_PR_WAIT;
                    // Points the result's capture index at the located message so the report
                    // refers to it.
                    testObj.ProtCaptureIndex = msgResponse_PR_WAIT.ActualGlobalIndex;
                    testObj.MapPacketDetails(msgResponse_PR_WAIT);
                    // The response search starts one message past the located message, so the
                    // message itself can never match as its own response.
                    msgResponse = m_ObjCommonConfi.objHelper.GetPDMsgResponseFromList(lclControlMsg, msgResponse_PR_WAIT.MsgInd + 1, objMsgSeq8, out iInd); //Wait or Accept or Reject
                    if (msgResponse != null)
                    {
                        if (msgResponse.msgType == MsgType.Accept)
                        {
                            //Accept
                            isGoodCRC = true;
                        }
                        else if (msgResponse.msgType == MsgType.Reject || msgResponse.msgType == MsgType.NR)
                        {
                            testObj.UpdateTestResult(TestResult.FAIL);
                            testObj.UpdateTestDesc("DUT's response for PR_Swap mismatches with VIF value");
                        }
                        else if (msgResponse.msgType == MsgType.Wait)
                        {
                            //valiate further
                            int iRetVal = 0;
                            // Starts in ST_3 because the Wait that sent control here has already
                            // been seen; the machine then expects either a PR_Swap retry or a
                            // VCONN_Swap.
                            PR_SWAP_VALIDATION nextState = PR_SWAP_VALIDATION.ST_3;
                            ValidateMsgSeq objMsg_11 = new ValidateMsgSeq(MsgType.Wait, isTesterMsg: false); //TX_ER_11 or RX_ER_11 //Wait
                            PDMessage msgResponse_1 = null;
                            PDMessage msgResponse_2 = null;
                            bool bIsRetryCntInit = false;
                            bool isTesterRetyPRWAIT = false;
                            // j is only a cursor: each state that finds a message sets j to that
                            // MsgInd minus one, so after j++ the next search (from j + 1) begins
                            // just past the found message. A break inside a case leaves only the
                            // switch, so a state that finds nothing keeps its state and searches
                            // again one message later. If j runs off the list before ST_Exit is
                            // reached, control falls through to the isGoodCRC block below.
                            for (int j = msgResponse.MsgInd; j < lclControlMsg.Count; j++)
                            {
                                switch (nextState)
                                {
                                    case PR_SWAP_VALIDATION.ST_1: //Max retry case
                                        // Counts every pass through ST_1 and is never reset, so
                                        // passes from separate entries via ST_4 and ST_5 all add
                                        // to the same limit.
                                        iRetVal++;
                                        // True when ST_1 was entered from ST_5 after a PS_RDY,
                                        // false when it was entered from ST_4 after a Reject of
                                        // the VCONN_Swap.
                                        if (bIsRetryCntInit)
                                        {
                                            objMsg_11 = new ValidateMsgSeq(MsgType.PS_RDY, isTesterRetyPRWAIT); //TX_ER_5 or RX_ER_5 //PS_RDY
                                            // The PS_RDY sequence is keyed on the sender recorded
                                            // in ST_5, and the extra flag is that sender negated.
                                            msgResponse_1 = m_ObjCommonConfi.objHelper.GetPDMsgResponseFromList(lclControlMsg, j + 1, objMsg_11, out iInd, !isTesterRetyPRWAIT);
                                        }
                                        else
                                        {
                                            objMsg_11 = new ValidateMsgSeq(MsgType.Reject, false); //TX_ER_3 or RX_ER_3 //PR_REJECT
                                            msgResponse_1 = m_ObjCommonConfi.objHelper.GetPDMsgResponseFromList(lclControlMsg, j + 1, objMsg_11, out iInd);
                                        }

                                        // With iRetVal at 3 or less, a null msgResponse_1 stays in
                                        // ST_1 and the next pass searches again.
                                        if ((msgResponse_1 == null) && (iRetVal > 3))
                                        {
                                            // Example: with nothing found on the first four
                                            // passes, iRetVal is 4 on the fourth, so the result
                                            // becomes FAIL and the next pass returns.
                                            testObj.UpdateTestResult(TestResult.FAIL);
                                            testObj.UpdateTestDesc("Retry count exceeds the limit");
                                            nextState = PR_SWAP_VALIDATION.ST_Exit;
                                            break;
                                        }
                                        if (msgResponse_1 == null)
                                            break;
                                        // Maps the message at the cursor j, not msgResponse_1.
                                        testObj.MapPacketDetails(lclControlMsg[j], testObj);
                                        // Only a PR_Swap retry moves on to ST_2; any other message
                                        // found here ends with ERR.
                                        if (msgResponse_1.msgType == MsgType.PrSwap)
                                        {
                                            j = msgResponse_1.MsgInd - 1;
                                            nextState = PR_SWAP_VALIDATION.ST_2;
                                        }
                                        else
                                        {
                                            testObj.UpdateTestResult(TestResult.ERR);
                                            testObj.UpdateTestDesc("Tester failed to initialize PR_Swap");
                                            nextState = PR_SWAP_VALIDATION.ST_Exit;
                                        }
                                        break;
                                    case PR_SWAP_VALIDATION.ST_2: //Expecting the response for PR_Swap
                                        objMsgSeq8 = new ValidateMsgSeq(MsgType.PrSwap, true); //PR_Swap
                                        // Looks for the response to the PR_Swap that the cursor
                                        // now sits on.
                                        msgResponse_2 = m_ObjCommonConfi.objHelper.GetPDMsgResponseFromList(lclControlMsg, j + 1, objMsgSeq8, out iInd);
                                        if (msgResponse_2 != null)
                                        {
                                            j = msgResponse_2.MsgInd - 1;
                                            // Reject or NR here gives NA rather than the FAIL used
                                            // for the first response.
                                            if ((msgResponse_2.msgType == MsgType.Reject) || (msgResponse_2.msgType == MsgType.NR))
                                            {
                                                testObj.UpdateTestResult(TestResult.NA);
                                                testObj.UpdateTestDesc("DUT doesnot support PR_Swap");
                                                nextState = PR_SWAP_VALIDATION.ST_Exit;
                                            }
                                            else if (msgResponse_2.msgType == MsgType.Accept)
                                            {
                                                isGoodCRC = true;
                                                // msgResponse is replaced with this Accept so that
                                                // the post-loop PS_RDY search would start after it.
                                                msgResponse = msgResponse_2;
                                                nextState = PR_SWAP_VALIDATION.ST_Exit;
                                            }
                                            else if (msgResponse_2.msgType == MsgType.Wait)
                                                nextState = PR_SWAP_VALIDATION.ST_3;
                                        }
                                        else
                                        {
                                            testObj.UpdateTestResult(TestResult.FAIL);
                                            testObj.UpdateTestDesc("DUT failed to respond for PR_Swap");
                                            nextState = PR_SWAP_VALIDATION.ST_Exit;
                                        }
                                        // Any response type other than those handled above leaves
                                        // the state at ST_2, with the cursor moved to that
                                        // message.
                                        break;
                                    case PR_SWAP_VALIDATION.ST_3: //Expecting the message after Wait
                                        objMsgSeq8 = new ValidateMsgSeq(MsgType.Wait, isTesterMsg: false); //Wait
                                        // Both searches use the same Wait sequence and differ only
                                        // in the extra flag, which the second passes as false; the
                                        // first result is checked for a PR_Swap retry and the
                                        // second for a VCONN_Swap.
                                        msgResponse_1 = m_ObjCommonConfi.objHelper.GetPDMsgResponseFromList(lclControlMsg, j + 1, objMsgSeq8, out iInd);
                                        msgResponse_2 = m_ObjCommonConfi.objHelper.GetPDMsgResponseFromList(lclControlMsg, j + 1, objMsgSeq8, out iInd, false);

                                        // The first search wins: a VCONN_Swap from the second
                                        // search is considered only when the first finds nothing.
                                        if (msgResponse_1 != null)
                                        {
                                            j = msgResponse_1.MsgInd - 1;
                                            if (msgResponse_1.msgType == MsgType.PrSwap)
                                                nextState = PR_SWAP_VALIDATION.ST_2;
                                            else
                                            {
                                                testObj.UpdateTestResult(TestResult.ERR);
                                                testObj.UpdateTestDesc("Unexpected response");
                                                nextState = PR_SWAP_VALIDATION.ST_Exit;
                                            }
                                        }
                                        else if (msgResponse_2 != null)
                                        {
                                            j = msgResponse_2.MsgInd - 1;
                                            if (msgResponse_2.msgType == MsgType.VconnSwap)
                                                nextState = PR_SWAP_VALIDATION.ST_4;
                                            else
                                            {
                                                testObj.UpdateTestResult(TestResult.ERR);
                                                testObj.UpdateTestDesc("Unexpected response");
                                                nextState = PR_SWAP_VALIDATION.ST_Exit;
                                            }
                                        }
                                        // When neither search finds a message, the state stays
                                        // ST_3 and the next pass searches from one message later.
                                        break;
                                    case PR_SWAP_VALIDATION.ST_4: //Expecting the response for Vconn swap
                                        objMsgSeq8 = new ValidateMsgSeq(MsgType.VconnSwap, false); //Vconn_Swap
                                        msgResponse_2 = m_ObjCommonConfi.objHelper.GetPDMsgResponseFromList(lclControlMsg, j + 1, objMsgSeq8, out iInd);
                                        if (msgResponse_2 != null)
                                        {
                                            testObj.MapPacketDetails(msgResponse_2, testObj);
                                            j = msgResponse_2.MsgInd - 1;
                                            if (msgResponse_2.msgType == MsgType.Reject)
                                            {
                                                // A rejected VCONN_Swap sends ST_1 to look for a
                                                // Reject-keyed follow-up, because the retry flag is
                                                // cleared.
                                                nextState = PR_SWAP_VALIDATION.ST_1;
                                                bIsRetryCntInit = false;
                                            }
                                            else if (msgResponse_2.msgType == MsgType.Accept)
                                                nextState = PR_SWAP_VALIDATION.ST_5;
                                            else
                                            {
                                                testObj.UpdateTestDesc("Unexpected response for Vconn swap");
                                                testObj.UpdateTestResult(TestResult.ERR);
                                                nextState = PR_SWAP_VALIDATION.ST_Exit;
                                            }
                                        }
                                        else
                                        {
                                            testObj.UpdateTestDesc("Tester failed to respond for VConn swap");
                                            testObj.UpdateTestResult(TestResult.ERR);
                                            nextState = PR_SWAP_VALIDATION.ST_Exit;
                                        }
                                        break;
                                    case PR_SWAP_VALIDATION.ST_5: //Expecting PS_RDY for Vconn swap
                                        objMsgSeq8 = new ValidateMsgSeq(MsgType.Accept, isTesterMsg: true); //Accept
                                        // Both Accept-keyed searches start at the same place; when
                                        // the second, with the extra flag false, finds a message,
                                        // it replaces the first.
                                        msgResponse_1 = m_ObjCommonConfi.objHelper.GetPDMsgResponseFromList(lclControlMsg, j + 1, objMsgSeq8, out iInd);
                                        objMsgSeq8 = new ValidateMsgSeq(MsgType.Accept, isTesterMsg: true); //Accept
                                        msgResponse_2 = m_ObjCommonConfi.objHelper.GetPDMsgResponseFromList(lclControlMsg, j + 1, objMsgSeq8, out iInd, false);
                                        if (msgResponse_1 != null || msgResponse_2 != null)
                                        {
                                            if (msgResponse_2 != null)
                                                msgResponse_1 = msgResponse_2;
                                            testObj.MapPacketDetails(msgResponse_1, testObj);
                                            j = msgResponse_1.MsgInd - 1;
                                            if (msgResponse_1.msgType == MsgType.PS_RDY)
                                            {
                                                nextState = PR_SWAP_VALIDATION.ST_1;
                                                bIsRetryCntInit = true;
                                                // The PS_RDY's sender is kept so that ST_1 searches
                                                // for the retry keyed on the same side.
                                                isTesterRetyPRWAIT = msgResponse_1.IsTesterMsg;
                                            }
                                            else
                                            {
                                                testObj.UpdateTestDesc("Unexpected response for Vconn swap");
                                                testObj.UpdateTestResult(TestResult.ERR);
                                                nextState = PR_SWAP_VALIDATION.ST_Exit;
                                            }
                                        }
                                        else
                                        {
                                            testObj.UpdateTestDesc("DUT failed to send PS_RDY for Vconn swap");
                                            testObj.UpdateTestResult(TestResult.FAIL);
                                            nextState = PR_SWAP_VALIDATION.ST_Exit;
                                        }
                                        break;
                                    case PR_SWAP_VALIDATION.ST_Exit:
                                        // Returns from the whole method with retMsg on the pass
                                        // after a state chose ST_Exit, including the pass after
                                        // ST_2 set isGoodCRC.
                                        return retMsg;
                                }
                            }


                        }
                        else
                        {
                            //Unexpected response
                            testObj.UpdateTestResult(TestResult.FAIL);
                            // Any response type other than Accept, Reject, NR or Wait to the first
                            // PR_Swap is a DUT failure.
                            testObj.UpdateTestDesc("Unexpected response for PR_Swap");
                        }

                    }
                    else
                    {
                        testObj.UpdateTestResult(TestResult.FAIL);
                        testObj.UpdateTestDesc("PUT failed to respond for PR_Swap");
                    }
                }
                else
                {
                    // Overwrites the verdict only while it is still INCOMPLETE, so a verdict the
                    // helper has already set is kept.
                    if (testObj.TestResult == TestResult.INCOMPLETE)
                    {
                        testObj.UpdateTestResult(TestResult.ERR);
                        testObj.UpdateTestDesc("Tester failed to initiate PR_Swap");
                    }
                }
                if (isGoodCRC)
                {
                    string sMessage = "Tester failed to respond";
                    string sMsgNegativeCase = "DUT failed to respond";
                    bool isTesterMsg = true;
                    // Gives the expected sender of the first PS_RDY: true exactly when
                    // bIsTesterSource equals bIsTesterInitiation. Example: tester is source and
                    // the DUT initiates, so isTesterMsg is false; tester is sink and the DUT
                    // initiates, so isTesterMsg is true.
                    if (bIsTesterSource && !bIsTesterInitiation)
                        isTesterMsg = false;
                    else if (!bIsTesterSource && bIsTesterInitiation)
                        isTesterMsg = false;

                    ValidateMsgSeq objMsgSeq5 = new ValidateMsgSeq(msgResponse.msgType, msgResponse.IsTesterMsg);
                    // Looks for the first PS_RDY after the Accept, keyed on the Accept's type and
                    // sender, with the expected sender passed as the extra flag.
                    PDMessage msgResponse_1 = m_ObjCommonConfi.objHelper.GetPDMsgResponseFromList(lclControlMsg, msgResponse.MsgInd + 1, objMsgSeq5, out iInd, isTesterMsg);//PS_RDY
                    if (msgResponse_1 != null)
                    {
                        if (msgResponse_1.msgType == MsgType.PS_RDY)
                        {
                            //Validate the vbus voltage at the PS_RDY
                            double dVBUSVolt = FWAppObj.FWHost.RTDataManager.GetValueAtTime((int)LSADC_Channel.PORTA_VBUS_VOLTAGE, msgResponse_1.dStartTime);
                            // Negative readings are clamped to 0 V, so every reading that follows
                            // is zero or above.
                            if (dVBUSVolt < 0.0)
                                dVBUSVolt = 0.0;

                            // Assigns the class-level MinVoltValidation, which keeps this value
                            // after the method returns.
                            MinVoltValidation = PDSpecLimits.vSafe0V_Max;
                            testObj.MapPacketDetails(msgResponse_1);
                            // Bands: below vSafe0V_Max passes; above vSafe5V_Min fails; between
                            // the two passes, with the reading added to the description when the
                            // DUT sent the PS_RDY.
                            if (dVBUSVolt < MinVoltValidation)
                            {
                                //below vSafe0V_Max
                                testObj.UpdateTestResult(TestResult.PASS);
                            }
                            else if (dVBUSVolt > PDSpecLimits.vSafe5V_Min)
                            {
                                testObj.UpdateTestResult(TestResult.FAIL);
                                testObj.UpdateTestDesc("DUT's Vbus voltage is not as expected. Expected voltage: Less than " + PDSpecLimits.vSafe5V_Min + "V. Obtained voltage " + dVBUSVolt + "V");
                            }
                            else if ((dVBUSVolt > MinVoltValidation) && (dVBUSVolt <= PDSpecLimits.vSafe5V_Min))
                            {
                                testObj.UpdateTestResult(TestResult.PASS);
                                if(!msgResponse_1.IsTesterMsg) // check the below conditoon only if dut is source.
                                    testObj.UpdateTestDesc(string.Format("Obtained voltage {0}V. Expected voltage : Less than vSafe5V_Min {1}V", dVBUSVolt.ToString("#0.###"), PDSpecLimits.vSafe5V_Min));
                            }
                            else if (dVBUSVolt <= 0.0)
                            {
                                testObj.UpdateTestResult(TestResult.ERR);
                                testObj.UpdateTestDesc("Could not read the vbus voltage. Please re-run the test case");
                            }

                            // The second PS_RDY is searched with the Accept's type and the first
                            // PS_RDY's sender, starting just past the first PS_RDY.
                            objMsgSeq5 = new ValidateMsgSeq(msgResponse.msgType, msgResponse_1.IsTesterMsg);
                            PDMessage msgResponse_11 = m_ObjCommonConfi.objHelper.GetPDMsgResponseFromList(lclControlMsg, msgResponse_1.MsgInd + 1, objMsgSeq5, out iInd); //PS_RDY

                            if (msgResponse_11 != null)
                            {
                                testObj.MapPacketDetails(msgResponse_11);
                                // The blame for a bad second message depends on who sent the first
                                // PS_RDY: if the tester sent it, the DUT owes the second one, so
                                // the result is FAIL; otherwise the result is ERR against the
                                // tester.
                                if (msgResponse_11.msgType == MsgType.PS_RDY)
                                    testObj.UpdateTestResult(TestResult.PASS);
                                else if (msgResponse_1.IsTesterMsg)
                                {
                                    testObj.UpdateTestResult(TestResult.FAIL);
                                    testObj.UpdateTestDesc("Unexpected response from DUT");
                                }
                                else
                                {
                                    testObj.UpdateTestResult(TestResult.ERR);
                                    testObj.UpdateTestDesc("Unexpected response by tester");
                                }
                            }
                            else
                            {
                                // Same rule for a missing second PS_RDY: FAIL when the DUT owed
                                // it, ERR when the tester did.
                                if (msgResponse_1.IsTesterMsg)
                                {
                                    testObj.UpdateTestResult(TestResult.FAIL);
                                    testObj.UpdateTestDesc(sMsgNegativeCase);
                                }
                                else
                                {
                                    testObj.UpdateTestResult(TestResult.ERR);
                                    testObj.UpdateTestDesc(sMessage);
                                }
                            }
                        }
                        else
                        {
                            // True when the expected PS_RDY sender differs from the Accept's
                            // sender; that case is reported as a tester error, and the other as a
                            // DUT failure.
                            if (((isTesterMsg) && (!msgResponse.IsTesterMsg)) || ((!isTesterMsg) && (msgResponse.IsTesterMsg)))
                            {
                                testObj.UpdateTestResult(TestResult.ERR);
                                testObj.UpdateTestDesc("Unexpected response by tester");
                            }
                            else
                            {
                                testObj.UpdateTestResult(TestResult.FAIL);
                                testObj.UpdateTestDesc("Unexpected response from DUT");
                            }

                        }
                    }
                    else
                    {
                        // Uses the same sender comparison as above, for the case where no PS_RDY
                        // follows the Accept at all.
                        if (((isTesterMsg) && (!msgResponse.IsTesterMsg)) || ((!isTesterMsg) && (msgResponse.IsTesterMsg)))
                        {
                            testObj.UpdateTestResult(TestResult.ERR);
                            testObj.UpdateTestDesc(sMessage);
                        }
                        else
                        {
                            testObj.UpdateTestResult(TestResult.FAIL);
                            testObj.UpdateTestDesc(sMsgNegativeCase);
                        }


                    }
                }
            }
            catch (Exception ex)
            {
                // An exception is logged and retMsg is returned as far as it was set, with the
                // verdict left as it stood.
                FunctionalTestFactory.LogExceptionIntoDebugLogger(ex);
            }
            return retMsg;
        }
        /// <summary>
        /// Returns the messages whose data role differs from the role expected of their sender; an
        /// empty list means no mismatch, PD not explicitly supported, or an exception was caught.
        /// </summary>
        public List<PDMessage> CheckDataRole(PD_PORT_Type dataRole_Tester, int iStartInd, int iEndInd = -1)
        {
            List<PDMessage> lclDataMsg = new List<PDMessage>();
            int i = iStartInd;
            try
            {
                //if pd is enabled
                Status? pdStatus = ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS(false).GetStaticPortElement(USB_PD_Module_C2_Enums.PORT_PD);
                if (!pdStatus.HasValue)
                    pdStatus = Status.NA;
                // Unlike the swap validators, this runs only on an explicit PASS; NA or a missing
                // entry yields an empty list.
                if (pdStatus.GetValueOrDefault() == Status.PASS)
                {
                    // -1 or an end beyond the list means scan to the end. Example: with 50
                    // captured messages and iEndInd 80, the scan covers indices iStartInd to 49.
                    if ((iEndInd == -1) || (iEndInd > m_ObjCommonConfi.m_StrmSrv.ObjCClinestreamer_PortA.TotalmsgList.Count))
                        iEndInd = m_ObjCommonConfi.m_StrmSrv.ObjCClinestreamer_PortA.TotalmsgList.Count;

                    // The DUT is expected to hold the opposite role: UFP when the tester is DFP,
                    // and DFP for any other tester role.
                    PD_PORT_Type dataRole_DUT = PD_PORT_Type.DFP;
                    if (dataRole_Tester == PD_PORT_Type.DFP)
                        dataRole_DUT = PD_PORT_Type.UFP;
                    for (i = iStartInd; i < iEndInd; i++)
                    {
                        PDMessage currObj = m_ObjCommonConfi.m_StrmSrv.ObjCClinestreamer_PortA.TotalmsgList[i];
                        // The scan stops at the first FR_Swap, BIST or DR_Swap, which is not
                        // itself checked, so messages after it are never examined.
                        if ((currObj.msgType == MsgType.FrSwap) || (currObj.msgType == MsgType.BIST) || currObj.msgType == MsgType.DrSwap)
                            break;
                        // EMarker messages carry no port data role and are skipped.
                        if (currObj.msgDataRole == PD_PORT_Type.Emarker) //If EMarker continue with other messages.
                            continue;
                        // A tester message is collected when its role is not the tester's role,
                        // and a DUT message when its role is not the DUT's role.
                        if ((currObj.IsTesterMsg) && (currObj.msgDataRole != dataRole_Tester))
                            lclDataMsg.Add(m_ObjCommonConfi.m_StrmSrv.ObjCClinestreamer_PortA.TotalmsgList[i]);
                        if ((!currObj.IsTesterMsg) && (currObj.msgDataRole != dataRole_DUT))
                            lclDataMsg.Add(m_ObjCommonConfi.m_StrmSrv.ObjCClinestreamer_PortA.TotalmsgList[i]);
                    }
                }
            }
            catch (Exception ex)
            {
                // An exception is logged and the mismatches collected before it are still
                // returned.
                FunctionalTestFactory.LogExceptionIntoDebugLogger(ex);
            }
            return lclDataMsg;
        }
        /// <summary>
        /// Returns the index of the last message it examined (the DR_Swap, its response, or the
        /// last one advanced by ValidateWaitMessage), or 0 when no DR_Swap is found, PD is
        /// unsupported, or an exception occurs.
        /// </summary>
        public int Validate_DR_Swap(PDTestResult testObj, int iStartInd, ref PDMessage msgDRSwapResp, out PDMessage msgDRSwap)
        {
            int retValue = 0;
            msgDRSwap = null;
            try
            {
                //if pd is disabled
                Status? pdStatus = ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS(false).GetStaticPortElement(USB_PD_Module_C2_Enums.PORT_PD);
                if (!pdStatus.HasValue)
                    pdStatus = Status.NA;
                // Only an explicit FAIL stops the test; a missing entry becomes NA and validation
                // continues.
                if (pdStatus == Status.FAIL)
                {
                    testObj.UpdateTestResult(TestResult.NA);
                    testObj.UpdateTestDesc(string.Format("{0} does not support PD", OriginType.DUT.DeclaredName()));
                    return retValue;
                }
                // The adjusted start index is used only inside this method, because iStartInd is
                // passed by value.
                iStartInd = UpdateTestCaseStartIndexStatus(null, iStartInd);

                ValidateMsgSeq objMsgSeq8 = new ValidateMsgSeq(MsgType.DrSwap, true); //DR_Swap
                // Looks for the first DR_Swap in the CC-line list from the start index; the
                // description it sets records that DR_Swap's start time.
                PDMessage msgResponse_DR_SWAP = m_ObjCommonConfi.objHelper.GetPDMsgFromList(m_ObjCommonConfi.m_StrmSrv.GetCCLineMsg, objMsgSeq8, iStartInd, false);
                if (msgResponse_DR_SWAP != null)
                {
                    msgDRSwap = msgResponse_DR_SWAP;
                    m_ObjCommonConfi.UpdatePort_Two_Details_And_MapProtIndex(msgResponse_DR_SWAP, testObj);
                    testObj.UpdateTestDesc(string.Format("{0} initiated at {1}S", MsgType.DrSwap.DeclaredName(), msgDRSwap.dStartTime.ToString("#0.###")));
                    retValue = msgResponse_DR_SWAP.MsgInd;
                    int iInd;
                    // The response search starts one past the DR_Swap, and its sequence is keyed
                    // on the same DR_Swap request.
                    PDMessage msgResponse = m_ObjCommonConfi.objHelper.GetPDMsgResponseFromList(m_ObjCommonConfi.m_StrmSrv.GetCCLineMsg, msgResponse_DR_SWAP.MsgInd + 1, objMsgSeq8, out iInd); //DR_WAIT or DR_ACCEPT or DR_REJECT
                    if (msgResponse != null)
                    {
                        retValue = msgResponse.MsgInd;
                        msgDRSwapResp = msgResponse;
                        //9.2.4.2.2.19
                        //PASS: DR_SWAP message gave the GOOD_CRC response to the DR_SWAP message with one of the following messages: 
                        //•	DR_ACCEPT 
                        //•	DR_REJECT
                        if (msgResponse.msgType == MsgType.Accept)
                        {
                            // Only Accept passes outright; Wait goes to retry validation, and any
                            // other type, such as Reject, fails.
                            testObj.UpdateTestResult(TestResult.PASS);
                        }
                        //9.2.4.2.2.18
                        else if (msgResponse.msgType == MsgType.Wait)
                        {
                            //Repeat the DR_Swap while the response is Wait, up to 10 times
                            bool isWaitResp = false;
                            // ValidateWaitMessage adds one to this counter for each DR_Swap retry
                            // that comes within 120 ms of the previous response.
                            int iRetConfigDRSwap = 0;
                            // retValue, msgDRSwap and msgDRSwapResp all advance to the last retry
                            // and response seen, so the caller gets the final positions.
                            ValidateWaitMessage(testObj, ref isWaitResp, ref msgDRSwap, ref msgDRSwapResp, ref iRetConfigDRSwap, ref retValue);
                            
                            // isWaitResp is set when the tenth retry pass still ended in Wait, or
                            // ended in Accept.
                            if (isWaitResp)
                            {
                                testObj.UpdateTestResult(TestResult.FAIL);
                                testObj.UpdateTestDesc(string.Format("{0} send DR_Swap for 10 times", OriginType.Tester.DeclaredName()));
                            }
                            // The two checks run independently, so an ERR update can follow the
                            // FAIL above, and only exactly ten counted retries avoid it.
                            if (iRetConfigDRSwap != 10)
                            {
                                testObj.UpdateTestResult(TestResult.ERR);
                                testObj.UpdateTestDesc(string.Format("{0} failed to initiate DR_Swap", OriginType.Tester.DeclaredName()));
                            }

                        }
                        else
                        {
                            testObj.UpdateTestResult(TestResult.FAIL);
                            testObj.UpdateTestDesc(string.Format("{0} responded with {1} for DR_Swap", OriginType.DUT.DeclaredName(), msgResponse.msgType.DeclaredName()));
                        }
                    }
                    else
                    {
                        testObj.UpdateTestResult(TestResult.FAIL);
                        testObj.UpdateTestDesc(string.Format("{0} failed to respond for DR_Swap", OriginType.DUT.DeclaredName()));
                    }

                }
                else
                {
                    // With no DR_Swap found, the result is ERR and retValue stays 0.
                    testObj.UpdateTestResult(TestResult.ERR);
                    testObj.UpdateTestDesc(string.Format("{0} failed to initiate DR_Swap", OriginType.Tester.DeclaredName()));
                }
            }
            catch (Exception ex)
            {
                FunctionalTestFactory.LogExceptionIntoDebugLogger(ex);
            }
            return retValue;
        }

        /// <summary>
        /// Validation made for 6.7.3.1, 6.7.3.4 TDs, 
        /// </summary>
        public void ValidateWaitMessage(PDTestResult testObj, ref bool isWaitResp, ref PDMessage MsgDRSwap, ref PDMessage msgResponse, ref int configDRSwap, ref int iRetValue)
        {
            try
            {
                // Allows at most ten passes, each expecting one more DR_Swap retry after the
                // latest response.
                for (int i = 0; i < 10; i++)
                {
                    ValidateMsgSeq objMsgSeq8 = new ValidateMsgSeq(MsgType.DrSwap, true); //DR_Swap
                    // Each search starts at iRetValue, which holds the index of the latest
                    // response on every pass after the first.
                    MsgDRSwap = m_ObjCommonConfi.objHelper.GetPDMsgFromList(m_ObjCommonConfi.m_StrmSrv.GetCCLineMsg, objMsgSeq8, iRetValue, false);
                    if (MsgDRSwap != null)
                    {
                        //With in 120ms
                        double timeGap = (MsgDRSwap.dStartTime - msgResponse.dStopTime) * 1000;
                        double msTime_120ms = 120;
                        if (timeGap > msTime_120ms)
                            break;
                        // Incremented only for retries within the 120 ms window, before their
                        // response is examined.
                        configDRSwap += 1;
                        testObj.UpdateTestDesc(string.Format("{0} initiated at {1}S", MsgType.DrSwap.DeclaredName(), MsgDRSwap.dStartTime.ToString("#0.###")));
                        iRetValue = MsgDRSwap.MsgInd;
                        int iInd;
                        // The response is looked up just past the retry, and msgResponse is
                        // overwritten so the next pass measures its gap from this response.
                        msgResponse = m_ObjCommonConfi.objHelper.GetPDMsgResponseFromList(m_ObjCommonConfi.m_StrmSrv.GetCCLineMsg, MsgDRSwap.MsgInd + 1, objMsgSeq8, out iInd); //DR_WAIT or DR_ACCEPT or DR_REJECT
                        if (msgResponse != null)
                        {
                            iRetValue = msgResponse.MsgInd;
                            if (msgResponse.msgType == MsgType.Accept)
                            {
                                // An Accept on the tenth pass (i = 9) sets isWaitResp instead of
                                // passing; an Accept on any earlier pass gives PASS.
                                if (i >= 9)
                                {
                                    isWaitResp = true;
                                    break;
                                }
                                else if (i < 10)
                                {
                                    testObj.UpdateTestResult(TestResult.PASS);
                                    isWaitResp = false;
                                    break;
                                }
                            }
                            else if (msgResponse.msgType != MsgType.Wait)
                            {
                                // Any response other than Accept or Wait fails the test and stops
                                // the retries.
                                testObj.UpdateTestResult(TestResult.FAIL);
                                testObj.UpdateTestDesc(string.Format("{0} responded with {1} for DR_Swap", OriginType.DUT.DeclaredName(), msgResponse.msgType.DeclaredName()));
                                break;
                            }
                            // A Wait on the tenth pass sets isWaitResp, so ten Waits in a row are
                            // reported by the caller.
                            if (i >= 9)
                            {
                                isWaitResp = true;
                                break;
                            }
                        }
                        else
                        {
                            // A missing response fails the test but does not break out of the
                            // loop.
                            testObj.UpdateTestResult(TestResult.FAIL);
                            testObj.UpdateTestDesc(string.Format("{0} failed to respond for DR_Swap", OriginType.DUT.DeclaredName()));
                        }
                    }
                    else
                    {
                        // With no further DR_Swap the loop ends, and isWaitResp and the counter
                        // keep their values so far.
                        break;
                    }
                }
            }
            catch (Exception ex)
            {
                USB_PDModule.USBPD_Rev2.PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
        }

        /// <summary>
        /// function is used the search the assertion message in the list.
        /// </summary>
        public PDMessage Get_Assertion_Message(int iStartInd, MsgType msgTy, List<MsgTypeSec> secType = null, MsgTypeSec fsmPrev = MsgTypeSec.NONE, MsgTypeSec fsmPres = MsgTypeSec.NONE, int iEndGlobalInd = -1)
        {
            // Stays null when secType is null or empty, or when no secondary type matches.
            PDMessage retMsg = null;
            try
            {
                if (secType != null)
                {
                    for (int i = 0; i < secType.Count; i++)
                    {
                        // Passing -1 as the message ID selects the single-type overload with ID
                        // matching turned off.
                        PDMessage assertionMsg = Get_Assertion_Message(iStartInd, msgTy, secType[i], fsmPrev, fsmPres, iEndGlobalInd, -1);
                        if (assertionMsg != null)
                        {
                            if (retMsg != null)
                            {
                                // Keeps the match with the smallest ActualGlobalIndex; on a tie
                                // the earlier list entry stays. Example: matches at 40 and 25 give
                                // the one at 25.
                                if (assertionMsg.ActualGlobalIndex < retMsg.ActualGlobalIndex)
                                    retMsg = assertionMsg;
                            }
                            else
                                retMsg = assertionMsg;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                FunctionalTestFactory.LogExceptionIntoDebugLogger(ex);
            }
            return retMsg;
        }

        public PDMessage Get_Assertion_Message(int iStartInd, MsgType msgTy, MsgTypeSec secType = MsgTypeSec.NONE, MsgTypeSec fsmPrev = MsgTypeSec.NONE, MsgTypeSec fsmPres = MsgTypeSec.NONE, int iEndGlobalInd = -1, int iMsgId = -1)
        {
            PDMessage retMsg = null;
            bool isMsgIDCorrect = true;
            // -1 means any message ID is accepted.
            if (iMsgId == -1)
                isMsgIDCorrect = false;
            try
            {
                // Zero or a negative end means scan to the end of the list; a positive end is used
                // as given.
                if (!(iEndGlobalInd > 0))
                    iEndGlobalInd = m_ObjCommonConfi.m_StrmSrv.ObjCClinestreamer_PortA.TotalmsgList.Count;
                for (int i = iStartInd; i < iEndGlobalInd; i++)
                {
                    PDMessage streamMsg = m_ObjCommonConfi.m_StrmSrv.ObjCClinestreamer_PortA.TotalmsgList[i];
                    //VDM and BIST messages are not skipped, so that a VDO message is not
                    //treated as a data message while a VDM message is searched.
                    if (streamMsg.m_MsgCategory == MsgCatagory.DATA_CONTROL && streamMsg.msgType != MsgType.VDM && streamMsg.msgType != MsgType.BIST)
                        continue;
                    // Without a requested ID, iMsgId takes each message's own ID, so the ID
                    // comparison below always holds.
                    if (!isMsgIDCorrect)
                        iMsgId = streamMsg.msgID;
                    // Type, secondary type and both FSM states must all match, and the first match
                    // scanning forward is returned.
                    if ((streamMsg.msgType == msgTy) && (streamMsg.msgTypeSec == secType) && (streamMsg.fsmState_Present == fsmPres) && (streamMsg.fsmState_Previous == fsmPrev) && (iMsgId == streamMsg.msgID))
                    {
                        return streamMsg;
                    }
                }
            }
            catch (Exception ex)
            {
                FunctionalTestFactory.LogExceptionIntoDebugLogger(ex);
            }
            // Null when nothing matches in the range or when an exception was caught and logged.
            return retMsg;
        }
    }
}
