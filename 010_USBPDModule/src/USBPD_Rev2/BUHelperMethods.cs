/*
 * Grades captured USB Power Delivery traffic and records the verdicts in PDTestResult objects as
 * Pass, Fail or Incomplete. Each check takes the element indices of an atomic message sequence
 * (AMS), turns them into messages from the captured list, and checks each message's type and
 * sender. It also measures timing from message timestamps and from VBUS samples on the real-time
 * recorder. Two chains do the power role swap checks: Validate_Tstr_PRSwap leads to ValidatePsRdy,
 * which fans out to the Rp, PS_RDY and source capability checks; ValidatePRSwapSeq runs
 * PRSwapRespChk, FirstPSRChk and SecPSRValidation in turn. Where it is used, UpdateTstRes turns a
 * gap on the tester side into Incomplete and a gap on the device side into Fail.
 */
using AppFrameWork;
using SelvaDex;
using System;
using System.Collections.Generic;
using NorveVo.AMS_validation;
using TestCaseHelper;
using RecordParameter = AppFrameWork.LSADC_Channel;

namespace USB_PDModule.USBPD_Rev2
{
    public class BUHelperMethods
    {
        /// <summary>
        /// Gives access to the port A streamer, whose total message list is what the power role
        /// swap checks index into with GetMessageFromTotallist and TotalmsgList.
        /// </summary>
        private USBPDConfigHelper PDCfgHelper = null;
        /// <summary>
        /// Supplied by the caller. It provides AMS lookup (GetDesiredAMS), forward message search
        /// (GetPDMessage), VBUS tick lookups and the shared timing graders used throughout.
        /// </summary>
        private PDValidationHelper ValHelper = null;

        /// <summary>
        /// The config helper is read once from the static GetPDConfigHelper accessor and kept for
        /// the life of this object. The validation helper is stored as given, with no null check.
        /// </summary>
        public BUHelperMethods(PDValidationHelper helper)
        {
            PDCfgHelper = USBPDConfigHelper.GetPDConfigHelper;
            ValHelper = helper;
        }

        /// <summary>
        /// Reads the PDO element named by en from dat and compares its ParamValue to iExp. A
        /// mismatch downgrades res to Incomplete and appends a description naming the field with
        /// both values; a match leaves res untouched. Any exception, such as a null element, is
        /// logged and swallowed, so a batch of calls keeps running after one bad field.
        /// </summary>
        public bool ValidateFields(PDTestResult res, PDOData dat, int iExp, PDOEnum en)
        {
            bool bIsValComplete = false;
            try
            {
                var obtPdo = dat.GetPDOElement(en, "");
                // The comparison is exact integer equality. For example, an expected 100 against
                // an obtained 101 is a mismatch and marks the result Incomplete.
                if (obtPdo.ParamValue != iExp)
                {
                    res.UpdateTestResult(TestResult.Incomplete);
                    res.UpdateTestDesc(string.Format("Mismatch in {0} Expected: {1} and obtained: {2}", en.DeclaredName(), iExp, obtPdo.ParamValue), -1);

                }
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
            return bIsValComplete;
        }

        /// <summary>
        /// Keeps the stop index from falling below the start index, so the search window passed to
        /// GetDesiredAMS is never inverted. For example, start 5 and stop 3 returns 5, while start
        /// 5 and stop 8 returns 8 unchanged.
        /// </summary>
        public int UpdateStopAMSIndex(int iStAMS, int iSpAMS)
        {
            try
            {
                if(iSpAMS<iStAMS)
                {
                    iSpAMS = iStAMS;
                }
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }

            return iSpAMS;
        }

        /// <summary>
        /// Appends "Src" or "Snk" to strAdditionalInfo, then may append " Unchunked" or " Chunked"
        /// for entry i. The chunking word is added only when entry i has a neighbour, the list
        /// holds exactly four modes, and none of them is PD 2.0. An exception is logged, and the
        /// text built so far is returned.
        /// </summary>
        public string GetChunkingDetails(List<KeyValuePair<int, PDModeDetails>> val,int i,string strAdditionalInfo,bool IsDUTSrc = true)
        {
            try
            {
                if (IsDUTSrc)
                    strAdditionalInfo += "Src";
                else
                    strAdditionalInfo += "Snk";
                PDModeDetails NbrDetails=null;
                // Prefers the next entry as the neighbour and falls back to the previous one. With
                // a single-entry list neither exists, so only the role text is appended.
                if (i + 1 < val.Count)
                {
                    NbrDetails = val[i + 1].Value;
                }
                else if (i - 1 >= 0)
                    NbrDetails = val[i - 1].Value;
                if (NbrDetails != null)
                {
                    bool bIsRevChg = false;
                    // List.Find returns default(KeyValuePair) when nothing matches, so Value is
                    // null exactly when no entry is PD 2.0.
                    var firstMode = val.Find(x => x.Value.rev == PD_Spec_Revision.PD_2_0).Value;
                    // Worked case: four entries, all PD 3.x, i = 3, with the DUT as source. The
                    // neighbour is entry 2, bIsRevChg becomes true, and if entry 3 has
                    // bIsUnChunked == 1 the result is the input followed by "Src Unchunked".
                    if(firstMode == null && val.Count == 4)
                    {
                        bIsRevChg = true;
                    }
                    var currentVal = val[i].Value;
                    if (bIsRevChg)
                    {
                        if (currentVal.valFields.bIsUnChunked == 1)
                        {
                            strAdditionalInfo += " Unchunked";
                        }
                        else
                        {
                            strAdditionalInfo += " Chunked";
                        }
                    }
                }
            }
            catch(Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }

            return strAdditionalInfo;
        }

        /// <summary>
        /// Sets the step only while it is still NotTested, so an earlier Pass, Fail or Incomplete
        /// is never overwritten. The value written is Incomplete and a null description becomes empty.
        /// </summary>
        public void UpdateTestResultToIncomplete(PDTestResult testRes,string strDesc)
        {
            if(testRes!=null)
            {
                if(testRes.TestResult == TestResult.NotTested)
                {
                    testRes.UpdateTestResult(TestResult.Incomplete);
                    testRes.UpdateTestDesc(strDesc ?? "");
                }
            }
        }


        #region "CHANGE - Behavior_uSTy and Behavior_uEPR"
        /// <summary>
        /// Grades step 3 of the BU2 flow. The first AMS element must hold the tester's source
        /// capability and the second the device's Request. Step 3 passes on a captured Request. A
        /// missing Request fails res and sets bIsValComplete. A missing source capability only
        /// makes step 3 Incomplete. Afterwards it moves iStAMS past the current AMS and fetches the
        /// next AMS through the ref parameters.
        /// </summary>
        public void Validate_PDC_TstrSrc_BU2(out PDTestResult testResStep3, ref int iStAMS, int iSpAMS, PD_Spec_Revision rev, List<PDMessage> msgList,
            PDTestResult res, ref GetDesiredAMS_Param param, ref AtomicMessageSequence amsCurrent, ref bool bIsValComplete
            , TesterFields_Validation fieldval, string testRes, ComplianceTestEnum en)
        {
            testResStep3 = new PDTestResult("UUT should respond with request", testRes);
            try
            {
                #region "AMS_4 //DUT Responds with Request messages"
                if (amsCurrent != null)
                {
                    //Obtained index for tester sourcecapability
                    int obtInd = amsCurrent.ExpAMS.AmsElement[0].FirstObtainedPDMsgIndex;
                    // translate the obt. index to actual index in message collection
                    PDMessage testerSourceCapMsg = null;
                    // Index 0 and out-of-range values are both treated as no capture. This keeps
                    // msgList from being indexed past its end.
                    if (obtInd > 0 && obtInd < msgList.Count)
                        testerSourceCapMsg = msgList[obtInd];
                    if (testerSourceCapMsg != null)
                    {
                        res.UpdateTestDesc(string.Format("{0} {1}{2}", testerSourceCapMsg.msgType.DeclaredName(), UsbPDHelper.PacketDesc, testerSourceCapMsg.ActualGlobalIndex));
                        res.MapPacketDetails(testerSourceCapMsg);
                        // The count guard lets a one-element AMS fall through to the
                        // missing-Request branch instead of throwing.
                        int reqObtInd = amsCurrent.ExpAMS.AmsElement.Count > 1 ? amsCurrent.ExpAMS.AmsElement[1].ObtainedPDMsgIndex : -1;
                        PDMessage reqMsg = null;
                        if (reqObtInd > 0 && reqObtInd < msgList.Count)
                            reqMsg = msgList[reqObtInd];

                        if (reqMsg != null && reqMsg.msgType == MsgType.REQUEST)
                        {
                            testResStep3.MapPacketDetails(reqMsg);
                            testResStep3.UpdateTestResult(TestResult.Pass);
                            testResStep3.UpdateTestDesc(string.Format("{0} {1}{2}", reqMsg.msgType.DeclaredName(), UsbPDHelper.PacketDesc, reqMsg.ActualGlobalIndex));
                        }
                        else
                        {
                            // bIsValComplete is raised here, and only here in this method, so the
                            // caller can tell that the failure is already settled.
                            res.UpdateTestResult(TestResult.Fail);
                            res.UpdateTestDesc("DUT failed to initiate request");
                            bIsValComplete = true;
                        }
                    }
                    else
                    {
                        testResStep3.UpdateTestResult(TestResult.Incomplete);
                        testResStep3.UpdateTestDesc("Tester failed to initiate source capability packet");
                    }

                    //Prepare the input parameter for next round
                    iStAMS = amsCurrent.AmsIndex + 1;
                    // iStAMS was set to one past the current AMS index just above, so the
                    // DUT_REQUEST_SNK_CAP search starts after the sequence just graded. The search
                    // keeps the caller's stop index.
                    param = new GetDesiredAMS_Param(iStAMS, iSpAMS, AMSName.DUT_REQUEST_SNK_CAP);
                    // amsCurrent is replaced by reference. It may come back null, and the caller's
                    // next step has to handle that.
                    amsCurrent = ValHelper.GetDesiredAMS(param, false, 0, default(AMSStatus), true);
                } // end of ams 4
                else
                {
                    testResStep3.UpdateTestResult(TestResult.Incomplete);
                    testResStep3.UpdateTestDesc("BU AMS is missing");
                }
                #endregion
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Minimum, System.Reflection.MethodBase.GetCurrentMethod().Name + ex);
            }
        }

        /// <summary>
        /// Grades the BU7 flow from one AMS of at least four elements: the tester's source
        /// capability, then the Request, Accept and PS_RDY. It also checks the time from VBUS
        /// reaching its low level to the first source capability. Elements 1 to 3 are indexed
        /// without a count check, so a shorter AMS throws; the catch logs it, and the results keep
        /// whatever was set before the throw.
        /// </summary>
        public void Validate_PDC_TstrSrc_BU7(out PDTestResult testResStep3, ref int iStAMS, int iSpAMS, PD_Spec_Revision rev, List<PDMessage> msgList,
            PDTestResult res, ref GetDesiredAMS_Param param, ref AtomicMessageSequence amsCurrent, ref bool bIsValComplete
            , TesterFields_Validation fieldval, string testRes, ComplianceTestEnum en)
        {
            testResStep3 = new PDTestResult("UUT should respond with request", testRes);
            try
            {
                #region "AMS_4 //DUT Responds with Request messages"
                if (amsCurrent != null)
                {
                    //Obtained index for tester sourcecapability
                    int obtInd = amsCurrent.ExpAMS.AmsElement[0].FirstObtainedPDMsgIndex;
                    // translate the obt. index to actual index in message collection
                    PDMessage testerSourceCapMsg = null;
                    if (obtInd > 0 && obtInd < msgList.Count)
                        testerSourceCapMsg = msgList[obtInd];
                    if (testerSourceCapMsg != null)
                    {
                        res.UpdateTestDesc(string.Format("{0} {1}{2}", testerSourceCapMsg.msgType.DeclaredName(), UsbPDHelper.PacketDesc, testerSourceCapMsg.ActualGlobalIndex));
                        res.MapPacketDetails(testerSourceCapMsg);

                        // check tSrcReady max limit
                        double nDeltaMax = PDSpecLimits.tSafe0V_Max;
                        // For test cases in the EPR range, the bound handed to the reverse VBUS
                        // search is widened from tSafe0V_Max to 3.
                        if (ModuleHelper.CheckEPRTestCaseEnumRange(Bring_Up_Procedures.SelectedTestCase))
                        {
                            nDeltaMax = 3;
                        }

                        // Searches VBUS backwards from the source capability start. The tick found
                        // is converted to a time and subtracted from that start to give the
                        // interval graded below.
                        long iTick0V = ValHelper.GetClockTickForValue_InReverse((int)RecordParameter.VBUS, testerSourceCapMsg.dStartTime, 1, nDeltaMax);
                        double iTimeAt0V = ValHelper.GetTimeForTicks(iTick0V);
                        double nTimeDif = (testerSourceCapMsg.dStartTime - iTimeAt0V);
                        // The measured interval is graded against 0 and tFirstSourceCap_Max,
                        // scaled by nSecToMilliSec.
                        ValHelper.ValidateTimeDiff(res, 0, PDSpecLimits.nSecToMilliSec *PDSpecLimits.tFirstSourceCap_Max, nTimeDif, false, "Source Capabilities", false);

                        // validate request
                        int reqObtInd = amsCurrent.ExpAMS.AmsElement[1].ObtainedPDMsgIndex;
                        // Unlike BU2, a missing Request here only fails res. bIsValComplete is
                        // left alone, and the Accept and PS_RDY checks still run.
                        PDMessage reqMsg = null;
                        if (reqObtInd > 0 && reqObtInd < msgList.Count)
                            reqMsg = msgList[reqObtInd];

                        if (reqMsg != null && reqMsg.msgType == MsgType.REQUEST)
                        {
                            testResStep3.MapPacketDetails(reqMsg);
                            testResStep3.UpdateTestResult(TestResult.Pass);
                            testResStep3.UpdateTestDesc(string.Format("{0} {1}{2}", reqMsg.msgType.DeclaredName(), UsbPDHelper.PacketDesc, reqMsg.ActualGlobalIndex));
                        }
                        else
                        {
                            res.UpdateTestResult(TestResult.Fail);
                            res.UpdateTestDesc("DUT failed to initiate request");
                        }

                        //validate accept
                        int acceptObtInd = amsCurrent.ExpAMS.AmsElement[2].ObtainedPDMsgIndex;
                        // The Accept is expected at element 2. Its message, possibly null, is
                        // passed on to the tSrcTransition timer check below.
                        PDMessage acceptMsg = null;
                        if (acceptObtInd > 0 && acceptObtInd < msgList.Count)
                            acceptMsg = msgList[acceptObtInd];

                        if (acceptMsg != null && acceptMsg.msgType == MsgType.ACCEPT)
                        {
                            // A captured Accept sets res to Pass; UpdateTestResult keeps a Fail set
                            // by the Request check above, so a missing Request stays reported.
                            res.UpdateTestResult(TestResult.Pass);
                            res.MapPacketDetails(acceptMsg);
                            res.UpdateTestDesc(string.Format("{0} {1}{2}", acceptMsg.msgType.DeclaredName(), UsbPDHelper.PacketDesc, acceptMsg.ActualGlobalIndex));
                        }
                        else
                        {
                            res.UpdateTestResult(TestResult.Incomplete);
                            res.UpdateTestDesc("Tester failed to initiate accept packet");
                        }

                        // validate ps_RDY
                        int psRdyObtInd = amsCurrent.ExpAMS.AmsElement[3].ObtainedPDMsgIndex;
                        PDMessage psRdyMsg = null;
                        if (psRdyObtInd > 0 && psRdyObtInd < msgList.Count)
                            psRdyMsg = msgList[psRdyObtInd];

                        if (psRdyMsg != null && psRdyMsg.msgType == MsgType.PS_RDY)
                        {
                             // ValidatetSrcTransReqTimer grades the Accept to PS_RDY timing into
                             // res. The PS_RDY packet description is added only if res is still
                             // Pass afterwards.
                             ValHelper.ValidatetSrcTransReqTimer(res, msgList, acceptMsg, psRdyMsg);

                            if(res.TestResult == TestResult.Pass)
                            {
                                res.UpdateTestDesc(string.Format("{0} {1}{2}", psRdyMsg.msgType.DeclaredName(), UsbPDHelper.PacketDesc, psRdyMsg.ActualGlobalIndex));
                            }
                        }
                        else
                        {
                            res.UpdateTestResult(TestResult.Incomplete);
                            res.UpdateTestDesc("Tester failed to initiate PS_RDY packet");
                        }
                    }
                    else
                    {
                        testResStep3.UpdateTestResult(TestResult.Incomplete);
                        testResStep3.UpdateTestDesc("Tester failed to initiate source capability packet");
                    }
                } // end of ams 4
                else
                {
                    testResStep3.UpdateTestResult(TestResult.Incomplete);
                    testResStep3.UpdateTestDesc("BU AMS is missing");
                }
                #endregion
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Minimum, System.Reflection.MethodBase.GetCurrentMethod().Name + ex);
            }
        }
        #endregion

        /// <summary>
        /// Validates the power role swap sequence between the tester and the UUT.
        /// </summary>
        /// <param name="testResPrSwap"></param>
        /// <param name="testResRpAssertion"></param>
        /// <param name="testResPsRdy"></param>
        /// <param name="testResPsRdytiming"></param>
        /// <param name="testResSrcCapTiming"></param>
        /// <param name="testResReqResponse"></param>
        /// <param name="testResPsRdytiming_2"></param>
        /// <param name="iStAMS"></param>
        /// <param name="iSpAMS"></param>
        /// <param name="pdMsgCollec"></param>
        /// <param name="bIsValComplete"></param>
        /// <param name="rev"></param>
        /// <returns></returns>
        public AtomicMessageSequence Validate_Tstr_PRSwap(PDTestResult testResPrSwap, PDTestResult testResRpAssertion, PDTestResult testResPsRdy, PDTestResult testResPsRdytiming, PDTestResult testResSrcCapTiming, PDTestResult testResReqResponse, PDTestResult testResPsRdytiming_2, ref int iStAMS, int iSpAMS, List<PDMessage> pdMsgCollec, ref bool bIsValComplete, PD_Spec_Revision rev = PD_Spec_Revision.PD_3_1)
        {
            // Looks for a TEST_PR_SWAP sequence in the start/stop window and grades it, returning
            // the sequence it last found, or null. The first lookup passes false as
            // GetDesiredAMS's second argument. There, element 0 must be a PR_SWAP not sent by the
            // tester and element 1 a tester Accept, before ValidatePsRdy runs. If that lookup
            // fails, a second lookup with true handles the device's replies, including Wait
            // retries. iStAMS is set to the found sequence's own index, not one past it.
            AtomicMessageSequence PowerRoleSwapSequence = null;
            try
            {
                GetDesiredAMS_Param param = new GetDesiredAMS_Param(iStAMS, iSpAMS, AMSName.TEST_PR_SWAP);
                PowerRoleSwapSequence = ValHelper.GetDesiredAMS(param, false, 0, default(AMSStatus), false);
                if (PowerRoleSwapSequence != null)
                {
                    int indTstrMessageInTotalList = PowerRoleSwapSequence.ExpAMS.AmsElement[0].ObtainedPDMsgIndex;
                    PDMessage TstrMessage = PDCfgHelper.StrmServ.ObjCClinestreamer_PortA.GetMessageFromTotallist(indTstrMessageInTotalList);
                    if (TstrMessage != null)
                    {
                        iStAMS = PowerRoleSwapSequence.AmsIndex;
                        int resMessageIndex = PowerRoleSwapSequence.ExpAMS.AmsElement[1].ObtainedPDMsgIndex;
                        PDMessage resMessage = PDCfgHelper.StrmServ.ObjCClinestreamer_PortA.GetMessageFromTotallist(resMessageIndex);
                        // If element 0 is not a device PR_SWAP, or the reply is missing,
                        // testResPrSwap is left as it was.
                        if (TstrMessage.msgType == MsgType.PR_SWAP && !TstrMessage.IsTesterMsg)
                        {
                            if (resMessage != null)
                            {
                                if (resMessage.msgType == MsgType.ACCEPT && resMessage.IsTesterMsg)
                                {
                                    testResPrSwap.UpdateTestResult(TestResult.Pass);
                                    testResPrSwap.UpdateTestDesc("Tester responded with " + (MsgType.ACCEPT.DeclaredName()) + " for " + TstrMessage.msgType.DeclaredName() + " at protocol index: " + TstrMessage.ActualGlobalIndex);

                                    ValidatePsRdy(testResPrSwap, testResRpAssertion, testResSrcCapTiming, testResReqResponse, testResPsRdytiming_2, testResPsRdy, testResPsRdytiming, pdMsgCollec, PowerRoleSwapSequence, ref bIsValComplete, rev);
                                }
                                else
                                {
                                    testResPrSwap.UpdateTestResult(TestResult.Incomplete);
                                    testResPrSwap.UpdateTestDesc("Tester failed to respond with " + (MsgType.ACCEPT.DeclaredName()) + " for " + TstrMessage.msgType.DeclaredName() + " at protocol index: " + TstrMessage.ActualGlobalIndex);
                                }
                            }
                        }
                    }
                }
                else
                {
                    // Fallback lookup. Here the message types of elements 0 and 1 are not required
                    // to be PR_SWAP and tester Accept; the loop below dispatches on the reply type
                    // instead.
                    PowerRoleSwapSequence = ValHelper.GetDesiredAMS(param, true, 0, default(AMSStatus), false);
                    if (PowerRoleSwapSequence != null)
                    {
                        int indTstrMessageInTotalList = PowerRoleSwapSequence.ExpAMS.AmsElement[0].ObtainedPDMsgIndex;
                        PDMessage TstrMessage = PDCfgHelper.StrmServ.ObjCClinestreamer_PortA.GetMessageFromTotallist(indTstrMessageInTotalList);
                        if (TstrMessage != null)
                        {
                            int resMessageIndex = PowerRoleSwapSequence.ExpAMS.AmsElement[1].ObtainedPDMsgIndex;
                            PDMessage resMessage = PDCfgHelper.StrmServ.ObjCClinestreamer_PortA.GetMessageFromTotallist(resMessageIndex);
                            int iWaitCount = 0;
                            // Each pass handles one reply. Every branch except a Wait followed by
                            // a successful re-query leaves through break, so the loop ends on the
                            // first Accept, Reject, Not_Supported, other reply, or a missing
                            // message.
                            while (iWaitCount <= PDSpecLimits.nCtsWaitCount)
                            {
                                if (resMessage != null)
                                {
                                    iStAMS = PowerRoleSwapSequence.AmsIndex;
                                    if (resMessage.msgType == MsgType.WAIT)
                                    {
                                        // Wait replies are counted, and the sequence is fetched
                                        // again with the count. Example with nCtsWaitCount = 2:
                                        // the first and second Wait bring the count to 1 and 2,
                                        // each marks Pass and re-queries; a third Wait makes it 3
                                        // > 2, so the result is Fail.
                                        iWaitCount++;
                                        if (iWaitCount > PDSpecLimits.nCtsWaitCount)
                                        {
                                            testResPrSwap.UpdateTestResult(TestResult.Fail);
                                            bIsValComplete = false;
                                            break;
                                        }
                                        testResPrSwap.UpdateTestResult(TestResult.Pass);
                                        testResPrSwap.UpdateTestDesc(string.Format("UUT responded {0} to {1} message", resMessage.msgType.DeclaredName(), TstrMessage.msgType.DeclaredName()));
                                        PowerRoleSwapSequence = ValHelper.GetDesiredAMS(param, true, iWaitCount, default(AMSStatus), true);
                                        if (PowerRoleSwapSequence != null)
                                        {
                                            resMessageIndex = PowerRoleSwapSequence.ExpAMS.AmsElement[1].ObtainedPDMsgIndex;
                                            resMessage = PDCfgHelper.StrmServ.ObjCClinestreamer_PortA.GetMessageFromTotallist(resMessageIndex);
                                        }
                                        else
                                        {
                                            testResPrSwap.UpdateTestResult(TestResult.Incomplete);
                                            testResPrSwap.UpdateTestDesc(string.Format("{0} failed to resent {1}", OriginType.DUT.DeclaredName(), MsgType.PR_SWAP.DeclaredName()));
                                            break;
                                        }
                                    }
                                    else
                                    {
                                        // Reject and Not_Supported are definite refusals, so the
                                        // step fails and bIsValComplete is cleared.
                                        if (resMessage.msgType == MsgType.REJECT || resMessage.msgType == MsgType.NOT_SUPPORTED)
                                        {
                                            testResPrSwap.UpdateTestResult(TestResult.Fail);
                                            testResPrSwap.UpdateTestDesc(string.Format("UUT responded {0} to {1} message", resMessage.msgType.DeclaredName(), TstrMessage.msgType.DeclaredName()));
                                            bIsValComplete = false;
                                            break;
                                        }
                                        // On Accept, the tester's VBUS transition is graded first
                                        // into testResRpAssertion, and then ValidatePsRdy grades
                                        // the rest of the swap.
                                        if (resMessage.msgType == MsgType.ACCEPT)
                                        {
                                            ValidateTstrVbus(testResRpAssertion, PowerRoleSwapSequence);
                                            ValidatePsRdy(testResPrSwap, testResRpAssertion, testResSrcCapTiming, testResReqResponse, testResPsRdytiming_2, testResPsRdy, testResPsRdytiming, pdMsgCollec, PowerRoleSwapSequence, ref bIsValComplete, PD_Spec_Revision.PD_3_1);
                                            break;
                                        }
                                        // Any other reply type is graded as no response.
                                        testResPrSwap.UpdateTestResult(TestResult.Fail);
                                        testResPrSwap.UpdateTestDesc(string.Format("UUT failed to respond for {0} message", TstrMessage.msgType.DeclaredName()));
                                        break;
                                    }
                                }
                                else
                                {
                                    testResPrSwap.UpdateTestResult(TestResult.Fail);
                                    testResPrSwap.UpdateTestDesc(string.Format("UUT failed to respond for {0} message", MsgType.PR_SWAP.DeclaredName()));
                                    break;
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Minimum, System.Reflection.MethodBase.GetCurrentMethod().Name + ex);
            }


            return PowerRoleSwapSequence;
        }

        /// <summary>
        /// Grades everything after the PR_SWAP Accept. It measures the gap from the Accept's
        /// GoodCRC to element 2's message, then hands on to the Rp-assertion, device PS_RDY and
        /// device source capability checks. A missing GoodCRC makes testResPrSwap Incomplete and
        /// skips them all. A missing element-2 message skips them with no result written.
        /// </summary>
        private void ValidatePsRdy(PDTestResult testResPrSwap, PDTestResult testResRpAssertion, PDTestResult testResSrcCapTiming, PDTestResult testResReqResponse, PDTestResult testResPsRdytiming_2, PDTestResult testResPsRdy, PDTestResult testResPsRdytiming, List<PDMessage> pdMsgCollec, AtomicMessageSequence PowerRoleSwapSequence, ref bool bIsValComplete, PD_Spec_Revision rev = PD_Spec_Revision.PD_3_1)
        {
            // GoodCRCInd of element 1 points at the GoodCRC that acknowledged the Accept; its
            // timestamps anchor both intervals below.
            int indTstrMessageInTotalList = PowerRoleSwapSequence.ExpAMS.AmsElement[1].GoodCRCInd;
            PDMessage TstrErrMessage = PDCfgHelper.StrmServ.ObjCClinestreamer_PortA.GetMessageFromTotallist(indTstrMessageInTotalList);

            if (TstrErrMessage != null)
            {
                int resMessageIndex = PowerRoleSwapSequence.ExpAMS.AmsElement[2].ObtainedPDMsgIndex;
                PDMessage resMessage = PDCfgHelper.StrmServ.ObjCClinestreamer_PortA.GetMessageFromTotallist(resMessageIndex);
                if (resMessage != null)
                {
                    double sEndTime = TstrErrMessage.dStopTime;
                    double sStartTime = resMessage.dStartTime;
                    // The gap runs from the GoodCRC stop to the response start, in seconds.
                    // Example: a stop at 1.200 and a start at 1.650 give 0.45, under 0.75, so the
                    // result is Pass. The description shows the 0.75 limit in ms through
                    // nSecToMilliSec.
                    double totalTime = sStartTime - sEndTime;
                    double totalTimeDiff = 0.75; //(unit:s)
                    if (totalTime < totalTimeDiff)
                    {
                        testResPrSwap.UpdateTestResult(TestResult.Pass);
                        testResPrSwap.UpdateTestDesc((OriginType.DUT.DeclaredName()) + " responded with " + resMessage.msgType.DeclaredName() + " message within tPSSourceOff_Min(" + (totalTimeDiff * PDSpecLimits.nSecToMilliSec) + "ms) time.The present interval is " + totalTime.ToString("#0.####") + "s");
                    }
                    else
                    {
                        testResPrSwap.UpdateTestResult(TestResult.Fail);
                        testResPrSwap.UpdateTestDesc
                            (OriginType.DUT.DeclaredName() + " did not respond for " + resMessage.msgType.DeclaredName() + " message with tPSSourceOff_Min(" + (totalTimeDiff * PDSpecLimits.nSecToMilliSec) + "ms) time.The present interval is " + totalTime.ToString("#0.####") + "s");
                    }
                    // Rp assertion is judged from VBUS just before the response message starts.
                    ValidateUutRpAssertion(testResRpAssertion, resMessage.dStartTime);
                    double oldTime = TstrErrMessage.dStartTime;
                    double newTime = resMessage.dStopTime;
                    // This wider interval, from the GoodCRC start to the response stop, is the one
                    // Validate_Uut_PsRdy grades against tSource_ps_on_timer_max. The earlier gap
                    // uses the inner edges instead.
                    double intervalTime = newTime - oldTime;

                    Validate_Uut_PsRdy(testResPsRdy, testResPsRdytiming, pdMsgCollec, resMessage, sEndTime, intervalTime);
                    // resMessageIndex is the element-2 index in the total list. The source
                    // capability search starts just after it.
                    ValidateUutSourceCapSeq(pdMsgCollec, PowerRoleSwapSequence, testResSrcCapTiming, testResReqResponse, testResPsRdytiming_2, resMessageIndex, ref bIsValComplete, rev);
                }
            }
            else
            {
                testResPrSwap.UpdateTestDesc("Tester initiated message is missing");
                testResPrSwap.UpdateTestResult(TestResult.Incomplete);
            }
        }

        /// <summary>
        /// After the swap, the device is expected to be source. This finds its Source_Capabilities
        /// after psRdyIndex and grades the VBUS to Source_Capabilities timing. It then follows the
        /// tester Request, the device Accept and the device PS_RDY, each searched forward from the
        /// previous message's ActualGlobalIndex. If no Source_Capabilities is found, nothing is
        /// written; exceptions are logged.
        /// </summary>
        void ValidateUutSourceCapSeq(List<PDMessage> pdMsgCollec, AtomicMessageSequence PowerRoleSwapSequence, PDTestResult testResSrcCapTiming, PDTestResult testResReqResponse, PDTestResult testResPsRdytiming_2, int psRdyIndex, ref bool bIsValComplete, PD_Spec_Revision rev = PD_Spec_Revision.PD_3_1)
        {
            try
            {
                #region "UUT Sends source capability"
                //After the PR SWap, DUT becomes the source
                //It sends source capability
                ValidateMsgSeq sourceCapValidator = new ValidateMsgSeq(MsgType.SOURCE_CAPABILITIES, false, 0, SOP_TYPE.SOP);
                // GetPDMessage searches pdMsgCollec forward from the given start index for a
                // message matching the validator. The validators built here pass true as their
                // second argument only for the tester's Request.
                PDMessage sourceCapMsg = ValHelper.GetPDMessage(pdMsgCollec, sourceCapValidator, SOP_TYPE.SOP, null, psRdyIndex + 1);
                if (sourceCapMsg != null)
                {
                    if (sourceCapMsg.msgType == MsgType.SOURCE_CAPABILITIES && !sourceCapMsg.IsTesterMsg)
                    {
                        // This Pass records only that the message was seen; the VBUS timing check
                        // below overwrites it with Pass, Fail or Incomplete.
                        testResSrcCapTiming.UpdateTestResult(TestResult.Pass);
                        testResSrcCapTiming.UpdateTestDesc("UUT sent " + sourceCapMsg.msgType.DeclaredName() + " message");

                        // Searches VBUS backwards from the Source_Capabilities start, passing
                        // tFirstSourceCap_Max plus 0.05 and vSafe5V_Min. A return of -1 means
                        // nothing was found, and the step becomes Incomplete instead of Fail.
                        long tick150 = FWAppObj.FWHost.RTDataManager.GetClockTickForValue_InReverse((int)RecordParameter.VBUS, sourceCapMsg.dStartTime, PDSpecLimits.tFirstSourceCap_Max + 0.05, PDSpecLimits.vSafe5V_Min);

                        if (tick150 != -1)
                        {
                            double time150 = FWAppObj.FWHost.RTDataManager.GetTimeForTicks(tick150);
                            double timeDif = sourceCapMsg.dStartTime - time150;

                            // Both bounds are exclusive, in seconds. Example: a VBUS crossing at
                            // 2.100 and Source_Capabilities at 2.180 give 0.080, which is above
                            // 0.020 and passes when tFirstSourceCap_Max is larger.
                            if (timeDif > 0.020 && timeDif < PDSpecLimits.tFirstSourceCap_Max)
                            {
                                testResSrcCapTiming.UpdateTestResult(TestResult.Pass);
                                testResSrcCapTiming.UpdateTestDesc("DUT initiated " + sourceCapMsg.msgType.DeclaredName() + " message within 250ms. Obtained time difference is " + timeDif + " ms");
                            }
                            else
                            {
                                testResSrcCapTiming.UpdateTestResult(TestResult.Fail);
                                testResSrcCapTiming.UpdateTestDesc("DUT failed to initiate " + sourceCapMsg.msgType.DeclaredName() + " message within 250ms. Obtained time difference is " + timeDif + " ms");
                            }
                        }
                        else // vbus null
                        {
                            testResSrcCapTiming.UpdateTestResult(TestResult.Incomplete);
                            testResSrcCapTiming.UpdateTestDesc("Tester failed to capture Vbus signal. Please rerun the test case.");
                        }
                    }
                    else
                    {
                        testResSrcCapTiming.UpdateTestResult(TestResult.Fail);
                        testResSrcCapTiming.UpdateTestDesc("Unexpected " + sourceCapMsg.msgType.DeclaredName() + " message found at protocol index " + sourceCapMsg.ActualGlobalIndex);
                    }
                    #endregion

                    #region "Validate Request and Accept"
                    ValidateMsgSeq reqValidator = new ValidateMsgSeq(MsgType.REQUEST, true, 0, SOP_TYPE.SOP);
                    // The Request search starts right after the Source_Capabilities, and the
                    // Accept search right after the Request. A missing Request means its
                    // ActualGlobalIndex is read from null; the catch logs that, and no Request or
                    // Accept result is written.
                    PDMessage reqMsgFromTstr = ValHelper.GetPDMessage(pdMsgCollec, reqValidator, SOP_TYPE.SOP, null, sourceCapMsg.ActualGlobalIndex + 1);

                    ValidateMsgSeq acceptValidator = new ValidateMsgSeq(MsgType.ACCEPT, false, 0, SOP_TYPE.SOP);
                    // Because the validator already asks for ACCEPT, the type check below passes
                    // for any message it returns.
                    PDMessage acceptMsgFromDut = ValHelper.GetPDMessage(pdMsgCollec, acceptValidator, SOP_TYPE.SOP, null, reqMsgFromTstr.ActualGlobalIndex + 1);

                    if (acceptMsgFromDut != null)
                    {
                        if (acceptMsgFromDut.msgType == MsgType.ACCEPT)
                        {
                            testResReqResponse.UpdateTestResult(TestResult.Pass);
                            testResReqResponse.UpdateTestDesc("DUT sent " + acceptMsgFromDut.msgType.DeclaredName() + " message as response for Tester's " + reqMsgFromTstr.msgType.DeclaredName() + " message");
                        }
                        else
                        {
                            testResReqResponse.UpdateTestResult(TestResult.Fail);
                            testResReqResponse.UpdateTestDesc("DUT sent " + acceptMsgFromDut.msgType.DeclaredName() + " message as response for Tester's " + reqMsgFromTstr.msgType.DeclaredName() + " message");
                            bIsValComplete = false;
                        }

                        #region "PS_RDY"

                        ValidateMsgSeq psRdsValidator = new ValidateMsgSeq(MsgType.PS_RDY, false, 0, SOP_TYPE.SOP);
                        // The device PS_RDY is graded by PDC_PSRVal against the device Accept.
                        // Whether a gap blames the tester or the device follows the sender of the
                        // Source_Capabilities.
                        PDMessage psRdyMsgFromDut = ValHelper.GetPDMessage(pdMsgCollec, psRdsValidator, SOP_TYPE.SOP, null, acceptMsgFromDut.ActualGlobalIndex + 1);
                        if (psRdyMsgFromDut != null)
                        {
                            // Original Validation in ValidatetSrcTransReqTimer
                            PDC_PSRVal(testResPsRdytiming_2, pdMsgCollec, false, acceptMsgFromDut, psRdyMsgFromDut.ActualGlobalIndex, sourceCapMsg.IsTesterMsg);
                        }
                        else
                        {
                            testResPsRdytiming_2.UpdateTestResult(TestResult.Fail);
                            testResPsRdytiming_2.UpdateTestDesc("DUT " + MsgType.PS_RDY.DeclaredName() + " is missing");
                        }

                        #endregion //end of ps_rdy
                    }
                    else
                    {
                        testResReqResponse.UpdateTestResult(TestResult.Fail);
                        testResReqResponse.UpdateTestDesc("DUT failed to send " + MsgType.ACCEPT.DeclaredName() + " message as response for Tester's " + reqMsgFromTstr.msgType.DeclaredName() + " message");
                    }
                    #endregion
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Minimum, System.Reflection.MethodBase.GetCurrentMethod().Name + ex);
            }
        }

        /// <summary>
        /// Finds the next device PS_RDY after psRdyPdMsg and checks that VBUS has reached vSafe5V.
        /// It then checks that interval is under tSource_ps_on_timer_max. Every failure path fails
        /// both results. It returns the PS_RDY found, or null.
        /// </summary>
        private PDMessage Validate_Uut_PsRdy(PDTestResult testResPsRdy, PDTestResult testResPsRdytiming, List<PDMessage> pdMsgCollec, PDMessage psRdyPdMsg, double stTime, double interval)
        {
            PDMessage psRdyMsg = null;
            try
            {
                ValidateMsgSeq psRdsValidator = new ValidateMsgSeq(MsgType.PS_RDY, false, 0, SOP_TYPE.SOP);// not vendor
                // The search starts one past the given message's ActualGlobalIndex, so that
                // message is never matched itself.
                psRdyMsg = ValHelper.GetPDMessage(pdMsgCollec, psRdsValidator, SOP_TYPE.SOP, null, psRdyPdMsg.ActualGlobalIndex + 1);
                if (psRdyMsg != null)
                {
                    if (psRdyMsg.msgType == MsgType.PS_RDY && !psRdyMsg.IsTesterMsg)
                    {
                        // Looks forward from stTime, passing 0.5 and vSafe5V_Min, for the tick
                        // where VBUS reaches the limit.
                        long iTick5 = FWAppObj.FWHost.RTDataManager.GetClockTickForValue((int)RecordParameter.VBUS, stTime, 0.5, PDSpecLimits.vSafe5V_Min, true);
                        double iTimeAt5 = 0;
                        // When no tick is found, iTimeAt5 stays 0 and the average below is taken
                        // from time 0.
                        if (iTick5 != -1)
                        {
                            iTimeAt5 = FWAppObj.FWHost.RTDataManager.GetTimeForTicks(iTick5);
                        }
                        double nLast100msMaxSetTimeResult, value, nLast100msMinSetTimeResult;
                        value = FWAppObj.FWHost.RTDataManager.GetAverageValue((int)RecordParameter.VBUS, iTimeAt5, 0.005, out nLast100msMaxSetTimeResult, out nLast100msMinSetTimeResult, true);
                        // A strictly higher average passes, so an average exactly equal to
                        // vSafe5V_Min fails. The timing check runs only when the voltage passes.
                        if (value > PDSpecLimits.vSafe5V_Min)
                        {
                            testResPsRdy.UpdateTestDesc("UUT respond PS_RDY message to Tester message.The present voltage is " + value.ToString("#0.####") + "V");
                            testResPsRdy.UpdateTestResult(TestResult.Pass);

                            // verify time
                            if (interval < PDSpecLimits.tSource_ps_on_timer_max)
                            {
                                testResPsRdytiming.UpdateTestDesc("UUT respond PS_RDY message to Tester message within tPSSourceOn_Min(" + (PDSpecLimits.tSource_ps_on_timer_max * PDSpecLimits.nSecToMilliSec).ToString() + "ms).The interval is " + interval.ToString("#0.####") + "s");
                                testResPsRdytiming.UpdateTestResult(TestResult.Pass);
                            }
                            else
                            {
                                testResPsRdytiming.UpdateTestDesc("UUT respond PS_RDY message to Tester message,but not within tPSSourceOn_Min(" + (PDSpecLimits.tSource_ps_on_timer_max * PDSpecLimits.nSecToMilliSec).ToString() + "ms).The interval is " + interval.ToString("#0.####") + "s");
                                testResPsRdytiming.UpdateTestResult(TestResult.Fail);
                            }
                        }
                        else
                        {
                            testResPsRdy.UpdateTestDesc("UUT respond PS_RDY message to Tester message,but VBUS voltage not within vSafe5V(4.75V - 5.5V).The present voltage is " + value.ToString("#0.####") + "V");
                            testResPsRdy.UpdateTestResult(TestResult.Fail);
                            // A voltage failure also fails the timing step, which is not measured
                            // in this case.
                            testResPsRdytiming.UpdateTestResult(TestResult.Fail);
                        }
                    }
                    else
                    {
                        testResPsRdy.UpdateTestDesc("UUT failed to respond PS_RDY to Tester PS_RDY message");
                        testResPsRdy.UpdateTestResult(TestResult.Fail);
                        testResPsRdytiming.UpdateTestResult(TestResult.Fail);
                    }
                }
                else
                {
                    testResPsRdy.UpdateTestDesc("UUT failed to respond PS_RDY to Tester PS_RDY message");
                    testResPsRdy.UpdateTestResult(TestResult.Fail);
                    testResPsRdytiming.UpdateTestResult(TestResult.Fail);
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Minimum, System.Reflection.MethodBase.GetCurrentMethod().Name + ex);
            }

            return psRdyMsg;
        }

        /// <summary>
        /// Passes when the average VBUS just before startTime is below 90 percent of vSafe5V_Min,
        /// meaning the supply had not yet reached vSafe5V when the device's message began.
        /// Exceptions are logged and leave valTestResult unchanged.
        /// </summary>
        private void ValidateUutRpAssertion(PDTestResult valTestResult, double startTime)
        {
            try
            {
                double nVbusLimit = 0.9;
                // Example: if vSafe5V_Min were 4.75 V, lowerLimit would be 4.275 V, and an average
                // of 0.3 V would pass.
                double lowerLimit = PDSpecLimits.vSafe5V_Min * nVbusLimit;
                double max, min, vavg;
                // The sample window is placed 0.006 before startTime and uses 0.001 as its other
                // argument. The average, max and min are read, and only the average is graded.
                vavg = FWAppObj.FWHost.RTDataManager.GetAverageValue((int)RecordParameter.VBUS, startTime - 0.006, 0.001, out max, out min, true);
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Verbous, string.Format("BU7 #3: Obtained voltage:{0},Limit:{1}", vavg, lowerLimit));
                if (vavg < lowerLimit)
                {
                    valTestResult.UpdateTestResult(TestResult.Pass);
                    valTestResult.UpdateTestDesc("UUT asserted Rp before it has applied vSafe5V ");
                }
                else
                {
                    valTestResult.UpdateTestResult(TestResult.Fail);
                    valTestResult.UpdateTestDesc("UUT failed to assert Rp before it has applied vSafe5V");
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Minimum, System.Reflection.MethodBase.GetCurrentMethod().Name + ex);
            }

        }


        /// <summary>
        /// Checks that element 2 of the swap sequence is a tester PS_RDY. It then checks VBUS at
        /// that PS_RDY's start against vSafe0V_Max plus 0.2, and the gap from the Accept GoodCRC
        /// stop against 0.65. Both checks write to the same result object, the timing check second.
        /// A wrong sender or type, or a missing message, fails it.
        /// </summary>
        private void ValidateTstrVbus(PDTestResult testResSrcTransition, AtomicMessageSequence PowerRoleSwapSequence)
        {
            // TstrErrMessage is dereferenced only inside the PS_RDY branch and is not null-checked
            // there.
            int indTstrMessageInTotalList = PowerRoleSwapSequence.ExpAMS.AmsElement[1].GoodCRCInd;
            PDMessage TstrErrMessage = PDCfgHelper.StrmServ.ObjCClinestreamer_PortA.GetMessageFromTotallist(indTstrMessageInTotalList);

            int resMessageIndex = PowerRoleSwapSequence.ExpAMS.AmsElement[2].ObtainedPDMsgIndex;
            PDMessage resMessage = PDCfgHelper.StrmServ.ObjCClinestreamer_PortA.GetMessageFromTotallist(resMessageIndex);

            if (resMessage != null)
            {
                if (resMessage.msgType == MsgType.PS_RDY && resMessage.IsTesterMsg)
                {
                    double sEndTime = TstrErrMessage.dStopTime;

                    double sStartTime = resMessage.dStartTime;
                    double totalTime = sStartTime - sEndTime;
                    // The pass threshold is 0.2 above vSafe0V_Max, while the log line shows the
                    // unadjusted vSafe0V_Max.
                    double vsafe0V = PDSpecLimits.vSafe0V_Max + 0.2;
                    double iobtlt400 = FWAppObj.FWHost.RTDataManager.GetValueAtTime((int)RecordParameter.VBUS, sStartTime);
                    FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Verbous, string.Format("BU7 #3: Obtained voltage:{0}V,Limit:{1}V at time {2}sec", iobtlt400, PDSpecLimits.vSafe0V_Max, sStartTime));
                    if (iobtlt400 < vsafe0V)
                    {
                        testResSrcTransition.UpdateTestDesc((OriginType.DUT.DeclaredName()) + " respond " + resMessage.msgType.DeclaredName() + " message after VBUS voltage to vSafe0V(0V - 0.8V).The present voltage is " + iobtlt400.ToString("#0.####") + "V at protocol index " + resMessage.ActualGlobalIndex + ".");
                        testResSrcTransition.UpdateTestResult(TestResult.Pass);
                    }
                    else
                    {
                        testResSrcTransition.UpdateTestDesc((OriginType.DUT.DeclaredName()) + " respond " + resMessage.msgType.DeclaredName() + " message,but VBUS voltage not within vSafe0V(0V - 0.8V).The present voltage is " + iobtlt400.ToString("#0.####") + "V at protocol index " + resMessage.ActualGlobalIndex + ".");
                        testResSrcTransition.UpdateTestResult(TestResult.Fail);
                    }

                    // Example: a GoodCRC stop at 3.000 and a PS_RDY start at 3.500 give 0.5, under
                    // 0.65, so the result is Pass.
                    double intervalTimeDif = 0.65; // unit is s
                    if (totalTime < intervalTimeDif)
                    {
                        testResSrcTransition.UpdateTestDesc((OriginType.DUT.DeclaredName()) + " respond " + resMessage.msgType.DeclaredName() + " within tSrcSwapStdby_Max(" + (intervalTimeDif * PDSpecLimits.nSecToMilliSec) + "ms) time.The interval is " + totalTime.ToString("#0.####") + "s at protocol index " + resMessage.ActualGlobalIndex + ".");
                        testResSrcTransition.UpdateTestResult(TestResult.Pass);
                    }
                    else
                    {
                        testResSrcTransition.UpdateTestDesc((OriginType.DUT.DeclaredName()) + " respond " + resMessage.msgType.DeclaredName() + ",but not within tSrcSwapStdby_Max(" + (intervalTimeDif * PDSpecLimits.nSecToMilliSec) + "ms) time.The interval is " + totalTime.ToString("#0.####") + "s at protocol index " + resMessage.ActualGlobalIndex + ".");
                        testResSrcTransition.UpdateTestResult(TestResult.Fail);
                    }

                }
                else
                {
                    testResSrcTransition.UpdateTestDesc(OriginType.DUT.DeclaredName() + " respond " + resMessage.msgType.DeclaredName() + " message after received Accept.");
                    testResSrcTransition.UpdateTestResult(TestResult.Fail);
                }
            }
            else
            {
                testResSrcTransition.UpdateTestDesc("Accept respond message missing.");
                testResSrcTransition.UpdateTestResult(TestResult.Fail);
            }
        }

        /// <summary>
        /// Validation function for PDO Sourece capability message
        /// </summary>
        /// <param name="rev"></param>
        /// <param name="res">PDTestResult to update</param>
        /// <param name="fieldval">user defined value to check with the obtained value</param>
        /// <param name="msgSourceCapDUT">message to validate</param>
        /// <param name="pdoIndex">PDO index</param>
        void SrcCapPdoValidation_BU2(PD_Spec_Revision rev, PDTestResult res, TesterFields_Validation fieldval, PDMessage msgSourceCapDUT, int pdoIndex)
        {
            // Compares one source PDO against expected values: the role and USB communication
            // flags from fieldval, the UNCHUNKED flag only for PD 3.0, and fixed values for the
            // remaining fields. Each ValidateFields call catches its own errors, so the list runs
            // to the end. Every mismatch marks res Incomplete with its own description. An
            // out-of-range pdoIndex throws at the first access and is logged here.
            try
            {
                ValidateFields(res, msgSourceCapDUT.PdoList[pdoIndex], fieldval.bISDualRolePower, PDOEnum.PR_SWAP_Ind);
                ValidateFields(res, msgSourceCapDUT.PdoList[pdoIndex], fieldval.bUsbCommCapable, PDOEnum.USB_COMM_CAP);

                if (rev == PD_Spec_Revision.PD_3_0)
                {
                    ValidateFields(res, msgSourceCapDUT.PdoList[pdoIndex], fieldval.bIsUnChunked, PDOEnum.UNCHUNKED);
                }
                ValidateFields(res, msgSourceCapDUT.PdoList[pdoIndex], 0, PDOEnum.PWR_SUPPLY_TYPE);///000xb supply type fixed
                ValidateFields(res, msgSourceCapDUT.PdoList[pdoIndex], 0, PDOEnum.OP_CURRENT);
                // These expected values are fixed and do not depend on fieldval or rev.
                ValidateFields(res, msgSourceCapDUT.PdoList[pdoIndex], 1, PDOEnum.EPR_MODE_CAP_FIELD);
                ValidateFields(res, msgSourceCapDUT.PdoList[pdoIndex], 0, PDOEnum.PPS_OUTPUT_CURRENT);
                ValidateFields(res, msgSourceCapDUT.PdoList[pdoIndex], 0, PDOEnum.PPS_MAXIMUM_VOLTAGE);
                ValidateFields(res, msgSourceCapDUT.PdoList[pdoIndex], 100, PDOEnum.PPS_MINIMUM_VOLTAGE);
                ValidateFields(res, msgSourceCapDUT.PdoList[pdoIndex], 10, PDOEnum.PPS_MAXIMUM_CURRENT);
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
        }

        void SrcCapPdoValidation_BU7(PD_Spec_Revision rev, PDTestResult res, TesterFields_Validation fieldval, PDMessage msgSourceCapDUT, int pdoIndex)
        {
            // Runs the same field checks, in the same order and with the same expected values, as
            // the BU2 variant above.
            try
            {
                ValidateFields(res, msgSourceCapDUT.PdoList[pdoIndex], fieldval.bISDualRolePower, PDOEnum.PR_SWAP_Ind);
                ValidateFields(res, msgSourceCapDUT.PdoList[pdoIndex], fieldval.bUsbCommCapable, PDOEnum.USB_COMM_CAP);

                if (rev == PD_Spec_Revision.PD_3_0)
                {
                    ValidateFields(res, msgSourceCapDUT.PdoList[pdoIndex], fieldval.bIsUnChunked, PDOEnum.UNCHUNKED);
                }
                ValidateFields(res, msgSourceCapDUT.PdoList[pdoIndex], 0, PDOEnum.PWR_SUPPLY_TYPE);///000xb supply type fixed
                ValidateFields(res, msgSourceCapDUT.PdoList[pdoIndex], 0, PDOEnum.OP_CURRENT);
                ValidateFields(res, msgSourceCapDUT.PdoList[pdoIndex], 1, PDOEnum.EPR_MODE_CAP_FIELD);
                ValidateFields(res, msgSourceCapDUT.PdoList[pdoIndex], 0, PDOEnum.PPS_OUTPUT_CURRENT);
                ValidateFields(res, msgSourceCapDUT.PdoList[pdoIndex], 0, PDOEnum.PPS_MAXIMUM_VOLTAGE);
                ValidateFields(res, msgSourceCapDUT.PdoList[pdoIndex], 100, PDOEnum.PPS_MINIMUM_VOLTAGE);
                ValidateFields(res, msgSourceCapDUT.PdoList[pdoIndex], 10, PDOEnum.PPS_MAXIMUM_CURRENT);
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
        }


        /**
        * <summary>The Method validates the Power Role swap sequence.</summary>
        * <param name="prSwapSeq"> powerRoleSwap atomic message sequence.</param>
        * 
        */
        public void ValidatePRSwapSeq(PDTestResult mainTstRes, PDTestResult prsResp, PDTestResult rpAssert, PDTestResult psrAftVbus, PDTestResult psSourceOnTimer, PDTestResult pdcAfterPRS, PDTestResult accRes, PDTestResult psRdyRes, AtomicMessageSequence prSwapSeq)
        {
            try
            {
                // Walks the swap sequence in stages: the PR_SWAP reply must be Accept, then the
                // first PS_RDY must come from the tester, then the second PS_RDY is checked. Each
                // stage runs only if the previous one allowed it. VBUS and Rp are checked between
                // the two PS_RDYs. The Source_Capabilities, Accept and PS_RDY that follow are
                // graded even if the earlier stages stopped.
                List<PDMessage> MsgList = PDCfgHelper.StrmServ.ObjCClinestreamer_PortA.TotalmsgList;
                bool ProceedSecPSRChk = false;
                PDMessage SecPSR = null;
                PDMessage gcSecPSRtstr = null;
                if (prSwapSeq != null)
                {
                    bool ProceedPSRChk = false;
                    bool bIsTesterMsg;
                    int PRSwapEleInd;
                    // GetObtIndex finds the PR_SWAP element and returns its total-list index.
                    // PRSwapEleInd is the base that all the +1, +2 and +3 offsets below count
                    // from.
                    int PRSwapObtInd = prSwapSeq.ExpAMS.GetObtIndex(MsgType.PR_SWAP, out PRSwapEleInd);
                    if (PRSwapObtInd > 0)
                    {
                        int PRSwapRespGCind;
                        // ProceedPSRChk comes back true only when the reply at PR_SWAP+1 is an
                        // Accept. PRSwapRespGCind then holds that Accept's GoodCRC index.
                        ProceedPSRChk = PRSwapRespChk(mainTstRes, prsResp, prSwapSeq, MsgList, ProceedPSRChk, PRSwapEleInd, out PRSwapRespGCind);
                        PDMessage FirstPSR = null;
                        PDMessage GCFrstPSR = null;
                        if (ProceedPSRChk)
                        {
                            // ProceedSecPSRChk is true only when PR_SWAP+2 holds a tester PS_RDY.
                            ProceedSecPSRChk = FirstPSRChk(mainTstRes, prSwapSeq, MsgList, ProceedSecPSRChk, PRSwapEleInd, PRSwapRespGCind, out FirstPSR, out GCFrstPSR);
                        }
                        if (ProceedSecPSRChk)
                        {
                            // Fills SecPSR and gcSecPSRtstr when they are captured. The VBUS and
                            // Rp checks need both SecPSR and the first PS_RDY's GoodCRC.
                            SecPSRValidation(mainTstRes, psSourceOnTimer, prSwapSeq, MsgList, PRSwapEleInd, FirstPSR, GCFrstPSR, out SecPSR, out gcSecPSRtstr);
                            if (SecPSR != null && GCFrstPSR != null)
                            {
                                // Looks backwards from the second PS_RDY start for VBUS at
                                // vSafe5V_Min. The search span is the time between the first
                                // PS_RDY's GoodCRC and the second PS_RDY.
                                long iTick0V = FWAppObj.FWHost.RTDataManager.GetClockTickForValue_InReverse((int)RecordParameter.VBUS, SecPSR.dStartTime, SecPSR.dStartTime - GCFrstPSR.dStartTime, PDSpecLimits.vSafe5V_Min);
                                double iTime0V = FWAppObj.FWHost.RTDataManager.GetTimeForTicks(iTick0V);

                                // The time from VBUS reaching that level to the second PS_RDY is
                                // graded between 0 and 0.4.
                                ValHelper.ValidateTimeDiff(psrAftVbus, 0, 0.4, (SecPSR.dStartTime - iTime0V), !SecPSR.IsTesterMsg, "", true);


                                // Rp assertion is accepted if any message between the first
                                // PS_RDY's GoodCRC and the second PS_RDY shows the state machine
                                // moving between sAMS_NO_AMS_INIT_SRC_NGOTIATE and sIDLE, in
                                // either direction.
                                PDMessage tstrGcAtStdby = MsgList.Find(x => x.ActualGlobalIndex > GCFrstPSR.ActualGlobalIndex && x.ActualGlobalIndex < SecPSR.ActualGlobalIndex && ((x.fsmState_Previous == MsgTypeSec.sAMS_NO_AMS_INIT_SRC_NGOTIATE && x.fsmState_Present == MsgTypeSec.sIDLE) || (x.fsmState_Previous == MsgTypeSec.sIDLE && x.fsmState_Present == MsgTypeSec.sAMS_NO_AMS_INIT_SRC_NGOTIATE)));
                                if (tstrGcAtStdby != null)
                                {
                                    rpAssert.UpdateTestResult(TestResult.Pass);
                                    rpAssert.UpdateTestDesc(string.Format("{0}{1}", UsbPDHelper.PacketDesc, tstrGcAtStdby.ActualGlobalIndex));
                                }
                                else
                                    UpdateTstRes(rpAssert, "Tester's Rp level is not captured", "PUT's Rp level is not in expected range", SecPSR.IsTesterMsg);
                            }
                        }
                    }
                    else
                    {
                        mainTstRes.UpdateTestResult(TestResult.Incomplete);
                        mainTstRes.UpdateTestDesc("PR_Swap capture is missing");
                    }

                    // When the earlier stages did not set SecPSR, the capture is treated as incomplete.
                    bIsTesterMsg = SecPSR == null || SecPSR.IsTesterMsg;
                    int PDCEleInd;
                    // The Source_Capabilities element is looked up on its own, so it is graded
                    // even when the PR_SWAP stages stopped early.
                    int PDCObtInd = prSwapSeq.ExpAMS.GetObtIndex(MsgType.SOURCE_CAPABILITIES, out PDCEleInd);

                    if (PDCObtInd > 0)
                    {
                        PDMessage srcCapMsg = MsgList[PDCObtInd];

                        // gcSecPSRtstr is set only after SecPSR, so in the else branch SecPSR is
                        // non-null and reading SecPSR.IsTesterMsg is valid there.
                        if (gcSecPSRtstr == null)
                            UpdateTstRes(pdcAfterPRS, "Couldn't validate Sourcecap message", "Couldn't validate Sourcecap message", bIsTesterMsg);
                        else
                        {
                            // The gap from the second PS_RDY's GoodCRC to Source_Capabilities must
                            // lie between 20 and tFirstSourceCap_Max scaled by nSecToMilliSec.
                            ValHelper.ValidateTimeDiff(pdcAfterPRS, gcSecPSRtstr, srcCapMsg, 20, (PDSpecLimits.tFirstSourceCap_Max * PDSpecLimits.nSecToMilliSec), !SecPSR.IsTesterMsg, "", "", false);
                        }

                        // The Accept and PS_RDY are taken as two and three elements after
                        // Source_Capabilities. Blame follows the Source_Capabilities sender.
                        PDMessage accMsg = PDC_AccValidation(accRes, MsgList, prSwapSeq, PDCEleInd + 2, srcCapMsg.IsTesterMsg);
                        // The guard gives -1 when the sequence is too short, and PDC_PSRVal then
                        // treats the PS_RDY as missing.
                        int psRdyObtInd = PDCEleInd + 3 < prSwapSeq.ExpAMS.AmsElement.Count ? prSwapSeq.ExpAMS.AmsElement[PDCEleInd + 3].ObtainedPDMsgIndex : -1;
                        PDC_PSRVal(psRdyRes, MsgList, false, accMsg, psRdyObtInd, srcCapMsg.IsTesterMsg);
                    }
                    else
                    {
                        UpdateTstRes(pdcAfterPRS, "Couldn't capture PD negotiation packets", "PUT failed to initiated Source capabilities", bIsTesterMsg);
                    }
                }
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
        }

        /**
        * <summary>The Method validates the second PSR sequnce in powerRoleSwap atomic message. </summary>
        * <param name="prSwapSeq">powerRoleSwap atomic message sequence.</param>
        * <param name="MsgList">PD message collection.</param>
        * <param name="PRSwapEleInd">Powerrole swap element index.</param>
        * <param name="FirstPSR">First PSR protocol</param>
        * <param name="GCFrstPSR">First GoodCrc packet</param>
        * <param name="secPSR">Second PSR packet</param>
        * <param name="gcSecPSR">GlodCrc packet</param>
        * 
        */
        private void SecPSRValidation(PDTestResult mainTstRes, PDTestResult psSourceOnTimer, AtomicMessageSequence prSwapSeq, List<PDMessage> MsgList, int PRSwapEleInd, PDMessage FirstPSR, PDMessage GCFrstPSR, out PDMessage secPSR, out PDMessage gcSecPSR)
        {
            // Both outputs start null, so callers can test them to see how far validation got.
            secPSR = null;
            gcSecPSR = null;
            // The sender of the first PS_RDY decides blame here. Note that the flag passed to
            // ValidateTimeDiff is the negation of the one passed to UpdateTstRes.
            bool bIsDUT = !FirstPSR.IsTesterMsg;
            // This needs at least three elements after PR_Swap, and the second PS_RDY is read at
            // the third element after it.
            if (PRSwapEleInd + 3 < prSwapSeq.ExpAMS.AmsElement.Count)
            {
                int indSecPSRInTotalList = prSwapSeq.ExpAMS.AmsElement[PRSwapEleInd + 3].ObtainedPDMsgIndex;
                if (indSecPSRInTotalList > 0)
                {
                    // A positive index is assumed to be inside MsgList; there is no upper-bound
                    // check.
                    secPSR = MsgList[indSecPSRInTotalList];
                    if (secPSR.msgType == MsgType.PS_RDY)
                    {
                        int SecPSRGCInd = prSwapSeq.ExpAMS.AmsElement[PRSwapEleInd + 3].GoodCRCInd;
                        if (SecPSRGCInd > 0)
                        {
                            gcSecPSR = MsgList[SecPSRGCInd];
                        }
                        if (GCFrstPSR != null)
                        {
                            // The second PS_RDY must follow the first PS_RDY's GoodCRC within
                            // tSource_ps_on_timer_max, scaled by nSecToMilliSec.
                            ValHelper.ValidateTimeDiff(psSourceOnTimer, GCFrstPSR, secPSR, 0, (PDSpecLimits.tSource_ps_on_timer_max * PDSpecLimits.nSecToMilliSec), !bIsDUT, "", "", false);
                        }
                        else
                        {
                            UpdateTstRes(psSourceOnTimer, "Couldn't capture tester PS Rdy message.", "DUT failed to send PS Rdy.", bIsDUT);
                        }
                    }
                    else
                    {
                        UpdateTstRes(mainTstRes, "Couldn't capture tester PS_Rdy message.", "DUT failed to send PS_Rdy.", bIsDUT);
                    }
                }
                else
                {
                    UpdateTstRes(mainTstRes, "Couldn't capture tester PS_Rdy message", "DUT failed to send PS_Rdy", bIsDUT);
                }
            }
            else
            {
                UpdateTstRes(mainTstRes, "Couldn't capture tester PS Rdy message", "DUT failed to send PS Rdy", bIsDUT);
            }

        }

        /// <summary>
        /// Grades the Accept GoodCRC first, then the message two elements after PR_SWAP, which must
        /// be a tester PS_RDY. The gap from the GoodCRC to that PS_RDY is checked against 740 and
        /// 760. The function returns ProceedSecPSRChk unchanged unless that PS_RDY is found, in
        /// which case it returns true. Blame for a missing PS_RDY follows the power-role bit in
        /// element 0's header.
        /// </summary>
        private bool FirstPSRChk(PDTestResult mainTstRes, AtomicMessageSequence prSwapSeq, List<PDMessage> MsgList, bool ProceedSecPSRChk, int PRSwapEleInd, int AccGCInd, out PDMessage frstPSR, out PDMessage gcFrstPSR)
        {
            frstPSR = null;
            gcFrstPSR = null;
            PDMessage AccGCMsg = null;
            // This runs before the length check, so a missing GoodCRC is reported even when the
            // sequence is too short.
            AccGCMsg = PRSwapRespGCValidation(mainTstRes, prSwapSeq, MsgList, AccGCInd, AccGCMsg);
            string tstrDesc = "";
            string DUTDesc = "";
            if (PRSwapEleInd + 2 < prSwapSeq.ExpAMS.AmsElement.Count)
            {
                PDMessage TstrSpec = MsgList[prSwapSeq.ExpAMS.AmsElement[0].ObtainedPDMsgIndex];
                // The header of the first AMS element's message is decoded to read its PWR_ROLE
                // field.
                PDOElement prRole = UsbPDHelper.GetHeaderDetails(TstrSpec.Header, TstrSpec.sopType, TstrSpec.msgType).GetPDOElement(PDOEnum.PWR_ROLE, "");
                bool bIsPRDFP = false;
                // Only a PWR_ROLE of 1 makes gaps count as tester-side, which gives Incomplete;
                // any other value gives Fail.
                if((int)prRole.DecValue == 1)
                {
                    bIsPRDFP = true;
                }

                int indFrstPSRInTotalList = prSwapSeq.ExpAMS.AmsElement[PRSwapEleInd + 2].ObtainedPDMsgIndex;
                if (indFrstPSRInTotalList > 0)
                {
                    PDMessage TstrPsRdyMsg = MsgList[indFrstPSRInTotalList];
                    if (TstrPsRdyMsg.IsTesterMsg && TstrPsRdyMsg.msgType == MsgType.PS_RDY)
                    {
                        frstPSR = TstrPsRdyMsg;
                        if (AccGCMsg != null)
                        {
                            // Timed only if the GoodCRC was captured; without it, the first PS_RDY
                            // is still accepted and the later stages still run.
                            ValHelper.ValidateTimeDiff(mainTstRes, AccGCMsg, TstrPsRdyMsg, 740, 760, false, "", "", false);
                        }
                        int indFrstPSRGCInToalList = prSwapSeq.ExpAMS.AmsElement[PRSwapEleInd + 2].GoodCRCInd;
                        if (indFrstPSRGCInToalList > 0)
                        {
                            gcFrstPSR = MsgList[indFrstPSRGCInToalList];
                        }
                        // The first PS_RDY's GoodCRC may stay null here. The caller then skips the
                        // VBUS and Rp checks, and SecPSRValidation reports the timer as not
                        // captured.
                        ProceedSecPSRChk = true;
                    }
                    else
                    {
                        tstrDesc = "Tester's PS_Rdy packet is not captured";
                        DUTDesc = "" + TstrPsRdyMsg.msgType.DeclaredName() + " is received";
                        UpdateTstRes(mainTstRes, tstrDesc, DUTDesc, bIsPRDFP);
                    }
                }
                else
                {
                    tstrDesc = "Tester's PS_Rdy packet is missing";
                    DUTDesc = "DUT failed to send PS_Rdy message";
                    UpdateTstRes(mainTstRes, tstrDesc, DUTDesc, bIsPRDFP);
                }
            }
            else
            {
                mainTstRes.UpdateTestResult(TestResult.Incomplete);
                mainTstRes.UpdateTestDesc("Incomplete sequence");
            }
            return ProceedSecPSRChk;
        }
        /// <summary>
        /// Blame rule: a gap on the tester side makes the step Incomplete with TstrDesc, and a gap
        /// on the device side makes it Fail with DUTDesc. A null description is written as empty.
        /// </summary>
        public static void UpdateTstRes(PDTestResult mainTstRes, string TstrDesc, string DUTDesc, bool isTstrMsg)
        {
            if (isTstrMsg)
            {
                mainTstRes.UpdateTestResult(TestResult.Incomplete);
                mainTstRes.UpdateTestDesc(TstrDesc ?? "");
            }
            else
            {
                mainTstRes.UpdateTestResult(TestResult.Fail);
                mainTstRes.UpdateTestDesc(DUTDesc ?? "");
            }
        }

        /// <summary>
        /// Returns the message at AccGCInd when the index is positive. Otherwise it returns the
        /// AccGCMsg passed in and records a missing GoodCRC. For a tester-initiated swap that is
        /// Incomplete on the tester side; for any other it is Fail on the device side.
        /// </summary>
        private static PDMessage PRSwapRespGCValidation(PDTestResult mainTstRes, AtomicMessageSequence prSwapSeq, List<PDMessage> MsgList, int AccGCInd, PDMessage AccGCMsg)
        {
            if (AccGCInd > 0)
                AccGCMsg = MsgList[AccGCInd];
            else
            {
                if (prSwapSeq.BIsTesterInit.Value)
                {
                    mainTstRes.UpdateTestResult(TestResult.Incomplete);
                    mainTstRes.UpdateTestDesc("Tester's GoodCRC packet is not captured");
                }
                else
                {
                    mainTstRes.UpdateTestResult(TestResult.Fail);
                    mainTstRes.UpdateTestDesc("DUT's goodCRC packet is missing");
                }
            }

            return AccGCMsg;
        }

        /// <summary>
        /// Needs an element after PR_SWAP. A missing reply fails testStep2 when the tester started
        /// the swap, and otherwise makes the main result Incomplete. It returns ProceedPSRCheck as
        /// changed by RespPresent, and GCInd stays -1 unless the reply is an Accept.
        /// </summary>
        private static bool PRSwapRespChk(PDTestResult mainTstRes, PDTestResult testStep2, AtomicMessageSequence prSwapSeq, List<PDMessage> MsgList, bool ProceedPSRCheck, int PRSwapEleInd, out int GCInd)
        {
            GCInd = -1;
            if (PRSwapEleInd + 1 < prSwapSeq.ExpAMS.AmsElement.Count)
            {
                int PRSwapRespGlbInd = prSwapSeq.ExpAMS.AmsElement[PRSwapEleInd + 1].ObtainedPDMsgIndex;
                if (PRSwapRespGlbInd > 0)
                    RespPresent(mainTstRes, testStep2, prSwapSeq, MsgList, ref ProceedPSRCheck, PRSwapEleInd, ref GCInd, PRSwapRespGlbInd);
                else
                {
                    if (prSwapSeq.BIsTesterInit.Value)
                    {
                        testStep2.UpdateTestResult(TestResult.Fail);
                        testStep2.UpdateTestDesc("PUT failed to respond for PR_Swap");
                    }
                    else
                    {
                        mainTstRes.UpdateTestResult(TestResult.Incomplete);
                        mainTstRes.UpdateTestDesc("Tester response for PR_Swap is not captured");
                    }
                }
            }
            else
            {
                mainTstRes.UpdateTestResult(TestResult.Incomplete);
                mainTstRes.UpdateTestDesc("PR_Swap capture is not complete");
            }

            return ProceedPSRCheck;
        }

        /// <summary>
        /// Validates the response for the PR_swap sequence for both PDT and Tester initiated sequences.
        /// </summary>
        /// <param name="mainTstRes">Contains the main result for the test</param>
        /// <param name="prSwapSeq">Contains the PR_swap sequence</param>
        /// <param name="MsgList">contains the complete pd trace</param>
        /// <param name="ProceedPSRCheck">Indicates if the validation should continue to PSR message validation</param>
        /// <param name="PRSwapEleInd">Contains the index at which the PR_swap sequence index starts captured in the comple pd trace</param>
        /// <param name="GCInd">Contains the Index at which the GoodCRC packet indexed for the PR_swap response</param>
        private static void RespPresent(PDTestResult mainTstRes, PDTestResult testStep2, AtomicMessageSequence prSwapSeq, List<PDMessage> MsgList, ref bool ProceedPSRCheck, int PRSwapEleInd, ref int GCInd, int PRSwapRespGlbInd)
        {
            PDMessage PRSwapRespObt = MsgList[PRSwapRespGlbInd];
            // Accept sets GCInd from that element and allows the PS_RDY checks. Wait writes
            // nothing and leaves both values as they were, so validation stops quietly. Any other
            // reply is blamed on whichever side had to answer.
            if (PRSwapRespObt.msgType == MsgType.ACCEPT)
            {
                GCInd = prSwapSeq.ExpAMS.AmsElement[PRSwapEleInd + 1].GoodCRCInd;
                ProceedPSRCheck = true;
            }
            else if (PRSwapRespObt.msgType != MsgType.WAIT)
            {
                if (prSwapSeq.BIsTesterInit.Value)
                {
                    testStep2.UpdateTestResult(TestResult.Fail);
                    testStep2.UpdateTestDesc("PUT responds with " + PRSwapRespObt.msgType.DeclaredName() + " for PR_Swap");
                }
                else
                {
                    mainTstRes.UpdateTestResult(TestResult.Incomplete);
                    mainTstRes.UpdateTestDesc("Tester responds with " + PRSwapRespObt.msgType.DeclaredName() + " for PR_Swap");
                }
            }
        }

        /// <summary>
        /// Validates the accept message in the PR Swap sequence for both Tester and PUT Intiated sequences.
        /// </summary>
        /// <param name="testRes"></param>
        /// <param name="msgList"></param>
        /// <param name="ams"></param>
        /// <param name="accEleInd"></param>
        /// <param name="isTstrMsg"></param>
        /// <returns></returns>
        public static PDMessage PDC_AccValidation(PDTestResult testRes, List<PDMessage> msgList, AtomicMessageSequence ams, int accEleInd, bool isTstrMsg)
        {
            // The Accept's element index is not range-checked, so a value past the AMS end throws
            // to the caller. The message index is bounds-checked against msgList.
            int accObtInd = ams.ExpAMS.AmsElement[accEleInd].ObtainedPDMsgIndex;
            PDMessage accMsg = null;
            if (accObtInd > 0 && accObtInd < msgList.Count)
                accMsg = msgList[accObtInd];

            if (accMsg != null)
            {
                if (accMsg.msgType == MsgType.ACCEPT)
                {
                    testRes.UpdateTestResult(TestResult.Pass);
                    testRes.MapPacketDetails(accMsg);
                }
                else
                {
                    testRes.MapPacketDetails(accMsg);
                    UpdateTstRes(testRes, string.Format("Tester responds with {0}", accMsg.msgType.DeclaredName()), string.Format("DUT responds with {0}", accMsg.msgType.DeclaredName()), isTstrMsg);
                }
                // The packet index is appended whether the reply was an Accept or not, so a wrong
                // message can still be found in the trace.
                testRes.UpdateTestDesc(string.Format("{0}{1}", UsbPDHelper.PacketDesc, accMsg.ActualGlobalIndex));
            }
            else
            {
                UpdateTstRes(testRes, "Tester's accept packet is missing", "DUT failed to initiate accept packet", isTstrMsg);
            }
            return accMsg;
        }

        /// <summary>
        /// Returns true only when a PS_RDY is at iPS_RDY_Index and the tSrcTransition timer check
        /// leaves the result Pass. Otherwise it returns the bIsValComplete passed in. A missing or
        /// wrong-type message is blamed through UpdateTstRes using isTstrMsg.
        /// </summary>
        public bool PDC_PSRVal(PDTestResult testResStep6, List<PDMessage> msgList, bool bIsValComplete, PDMessage msgAcceptDUT, int iPS_RDY_Index, bool isTstrMsg)
        {
            PDMessage psRdyMsg = null;
            if (iPS_RDY_Index > 0 && iPS_RDY_Index < msgList.Count)
                psRdyMsg = msgList[iPS_RDY_Index];

            if (psRdyMsg != null && psRdyMsg.msgType == MsgType.PS_RDY)
            {
                ValHelper.ValidatetSrcTransReqTimer(testResStep6, msgList, msgAcceptDUT, psRdyMsg);

                if(testResStep6.TestResult == TestResult.Pass) bIsValComplete = true;
            }
            else
            {
                UpdateTstRes(testResStep6, "Tester's PS_Rdy message is not captured", "DUT failed to send PS_Rdy", isTstrMsg);
            }
            return bIsValComplete;
        }

        /// <summary>
        /// Builds four sink PDO entries from the values stored in _5v, _9v, _15v and _20v. The
        /// first three use r, and the last uses r20v. The list is returned in that order.
        /// </summary>
        private List<SnkPdos> GetDefaultValueforVoltageAndCurrent()
        {
            int _5v = 100;
            int _9v = 180;
            int _15v = 300;
            int _20v = 400;

            int r = 300;
            int r20v = 500;

            List<SnkPdos> snkPdos = null;

            try
            {
                snkPdos = new List<SnkPdos>()
                {
                    new SnkPdos(_5v,r),
                    new SnkPdos(_9v,r),
                    new SnkPdos(_15v,r),
                    new SnkPdos(_20v,r20v)
                };
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
            return snkPdos;
        }

        /// <summary>
        /// Check if APDO is been requested.
        /// </summary>
        /// <param name="msgSourceCapDUT">message to validate</param>
        /// <param name="requestPkt">Request packet</param>
        public bool IsApdoRequest(PDMessage msgSourceCapDUT, PDMessage requestPkt)
        {
            // Returns true when the PDO selected by the Request's REQ_OBJ_POS has a supply type
            // described as EPR_ADJUSTABLE. Exceptions are logged and give false.
            bool bRet = false;
            try
            {
                //Find the request banking
                int reqIndex = 0;
                PDOElement pdoIndex = requestPkt.PdoList[0].GetPDOElement(PDOEnum.REQ_OBJ_POS, "");
                if (pdoIndex != null)
                {
                    // REQ_OBJ_POS is 1-based. If the element is absent, reqIndex stays 0 and no
                    // PDO matches.
                    reqIndex = (int)pdoIndex.DecValue;
                }

                //Check the supply type of the request packet
                for (int i = 0; i < msgSourceCapDUT.PdoList.Count; i++)
                {
                    // Example: a position of 2 checks PdoList[1]. A position of 0, or one larger
                    // than the PDO count, never matches, so the method returns false.
                    if (i == reqIndex-1)
                    {
                        if (msgSourceCapDUT.PdoList[i].GetPDOElement(PDOEnum.PWR_SUPPLY_TYPE, "").Desc == PowerSupplyType.EPR_ADJUSTABLE.DeclaredName())
                            bRet = true;
                        else
                            break;
                    }
                }
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }

            return bRet;
        }
    }
}
