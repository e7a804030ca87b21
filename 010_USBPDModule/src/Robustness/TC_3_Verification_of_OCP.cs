/*
 * Checks a recorded USB Power Delivery trace for an over-current protection run against a
 * sink-type device. The test runs once per supported PDO. Each pass checks the initial contract
 * (first PDO only), a zero-current Request, a near-maximum Request with its Accept and PS_RDY, a
 * loaded VBUS check, and the step-load response (hard reset, detach, soft reset or BIST
 * Not_Supported). It then checks contract recovery and a DR_Swap response. Helpers pass data
 * forward: the Source_Capabilities message, then the Request message, then the protection-response
 * message, each feeding the next check. Every method logs and swallows exceptions, so a failure
 * shows up as a missing or partial result rather than a thrown error.
 */
using AMS = NorveVo.AMS_validation;
using System;
using System.Collections.Generic;
using USBPD_02 = USB_PDModule.USBPD_Rev2;
using SelvaDex;
using TestCaseHelper;
using NorveVo;
using NorveVo.AMS_validation;
using USB_PDModule.USBPD_Rev2;
using AppFrameWork;

namespace USB_PDModule.Robustness
{
    /// <summary>
    /// Robustness test case that adds no fields of its own; every method reads state through the
    /// base class's helpers and the port A stream service.
    /// </summary>
    public class TC_3_Verification_of_OCP : RobustnessTestcase
    {

        /// <summary>
        /// Passes the test details, configuration helper and validation helper straight to the base
        /// class; nothing else is set up here.
        /// </summary>
        public TC_3_Verification_of_OCP(TestCaseHelper.TestCaseDetails objTestCaseDetails,
           USBPD_02.USBPDConfigHelper tstrUtil, USBPD_02.PDValidationHelper valHelper)
           : base(objTestCaseDetails, tstrUtil, valHelper)
        {

        }
   
        /// <summary>
        /// Runs base pre-configuration only for a SINK device; any other device type gets NA with a
        /// reason and returns false, so the test does not proceed.
        /// </summary>
        public override bool PreConfigure()
        {
            bool ret = false;
            try
            {
                if (ModuleHelper.DUTType == USBPDDeviceType.SINK)
                    ret = base.PreConfigure();
                else
                {
                    // The NA result is set here, so callers see a false return with an explained
                    // result instead of a silent skip.
                    ObjTestResults.UpdateTestResult(TestResult.NA);
                    ObjTestResults.UpdateTestDesc(string.Format("This test case is not applicable for DUTType - {0} ", ModuleHelper.DUTType.DeclaredName()), -1);
                }
            }
            catch (Exception ex)
            {
                // A thrown exception is only logged, so the method still returns false.
                USBPD_02.PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
            return ret;

        }
        /// <summary>
        /// Delegates entirely to the base class; an exception is logged and reported as false.
        /// </summary>
        public override bool Configure()
        {
            bool ret = false;
            try
            {
                ret = base.Configure();
            }
            catch (Exception ex)
            {
                USBPD_02.PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
            return ret;
        }
        /// <summary>
        /// Builds one combined result named "OCP test" and appends eight sub-results per PDO
        /// iteration, in the fixed order TC_3#1 to TC_3#8.
        /// </summary>
        public override PDTestResult Validate()
        {
            base.Validate();
            PDTestResult valTestResult = new PDTestResult("OCP test", "");
            try
            {

                // Only the count of this dictionary is used: it sets how many PDO iterations run,
                // and srccIndex is the 0-based PDO position. For example, 3 entries give
                // iterations 0, 1 and 2, labelled PDO#1 to PDO#3.
                Dictionary<int, PDModeDetails> dictPDOPdoModeDetails = ObjValHelp.m_SupportedPDModes_Details.DictPDModeIndex;
                // Declared outside the loop so the initial-contract AMS found on the first
                // iteration stays available to later iterations, where it serves as the fallback
                // source of the Source_Capabilities message.
                AtomicMessageSequence amsPDC = null;
                for (int srccIndex = 0; srccIndex < dictPDOPdoModeDetails.Count; srccIndex++)
                {
                    // All eight results are created fresh on every iteration; the PDO number is
                    // baked into the names of most of them.
                    PDTestResult assertion1 = new PDTestResult("Initial PD Contract and Source Capabilities Capture Verification", "TC_3#1");
                    PDTestResult valtReqMsg = new PDTestResult(string.Format("PDO#{0} Zero Operating Current Request Verification", srccIndex + 1), "TC_3#2");
                    PDTestResult assertion3 = new PDTestResult(string.Format("PDO#{0} 90% Operating Current Request Verification", srccIndex + 1), "TC_3#3");
                    PDTestResult assertion4 = new PDTestResult(string.Format("PDO#{0} vSafe Voltage Verification under 90% Load", srccIndex + 1), "TC_3#4");
                    PDTestResult valAssertion5 = new PDTestResult(string.Format("PDO#{0} Incremental Over-Current Ramp Verification", srccIndex + 1), "TC_3#5");
                    PDTestResult valAssertion6 = new PDTestResult("OCP Protection Response Verification", "TC_3#6");
                    PDTestResult valAssertion7 = new PDTestResult(string.Format("PDO#{0} Recovery and PD Contract Re-establishment Verification", srccIndex + 1), "TC_3#7");
                    PDTestResult valAssertion8 = new PDTestResult("DR_Swap Response Verification after Recovery", "TC_3#8");

                    // The AMS list and the full message list come from the port A streamer and are
                    // shared by every helper in this iteration.
                    List<AtomicMessageSequence> amsList = ObjTstrUtil.StrmServ.GetAMSList_PortA;

                    List<PDMessage> totalmsgList = ObjTstrUtil.StrmServ.ObjCClinestreamer_PortA.TotalmsgList;
                    int amsStSpAmsIndex = -1;
                    int amsStSpPacketIndex = -1;
                    int stPacketIndex = 0;
                    int spPacketIndex = 0;
                    // These two calls fill the AMS-level and packet-level start/stop bounds for
                    // this PDO. CurrentIterationDetails bundles them so later searches stay inside
                    // this PDO's window of the trace.
                    ObjValHelp.m_SupportedPDModes_Details.GetAMSStSpInd(srccIndex, out amsStSpAmsIndex, out amsStSpPacketIndex, amsList);
                    ObjValHelp.m_SupportedPDModes_Details.GetAssertionPacketStSpInd(srccIndex, out stPacketIndex, out spPacketIndex, totalmsgList);
                    CurrentIterationDetails objCurrentIterationDetail = new CurrentIterationDetails(totalmsgList, stPacketIndex, spPacketIndex, amsList, amsStSpAmsIndex, amsStSpPacketIndex);

                    // The initial contract is checked only on the first PDO, which also sets
                    // amsPDC; later PDOs report NA for this check.
                    if (srccIndex == 0)
                        ObjValHelp.Validate_UUT_PDC_Check(assertion1, objCurrentIterationDetail, out amsPDC);
                    else
                        assertion1.UpdateTestResult(TestResult.NA);

                    // capPdmsg receives the Source_Capabilities message used for this PDO, or null
                    // if none was found.
                    ValidateReqMsgwith0mAOperatingCurrent(valtReqMsg, objCurrentIterationDetail, srccIndex, amsPDC, out PDMessage capPdmsg);

                    // pdpType stays NA when no Source_Capabilities message was found, so the 80%
                    // relabelling below is skipped.
                    PowerSupplyType pdpType = PowerSupplyType.NA;
                    if (capPdmsg != null)
                        pdpType = (PowerSupplyType)capPdmsg.PdoList[srccIndex].GetPDOElement(PDOEnum.Fixed_Supply, "").ParamValue;

                    // For an SPR programmable PDO the load target drops from 90% to 80%. New
                    // result objects with the same check ids replace assertions 3 and 4 so their
                    // names match the percentage used in ValidateDrawCurrentAndVerifyVBUS.
                    if (pdpType == PowerSupplyType.Programmable)
                    {
                        ProgrammablePowerSupplyType prgPType = (ProgrammablePowerSupplyType)capPdmsg.PdoList[srccIndex].GetPDOElement(PDOEnum.PPS_Power_Limited, "").ParamValue;
                        if (prgPType == ProgrammablePowerSupplyType.SPR)
                        {
                            assertion3 = new PDTestResult(string.Format("PDO#{0} 80% Operating Current Request Verification", srccIndex + 1), "TC_3#3");
                            assertion4 = new PDTestResult(string.Format("PDO#{0} vSafe Voltage Verification under 80% Load", srccIndex + 1), "TC_3#4");
                        }
                    }
                    // Despite its name, eloadMesg holds the Tester's Request message, which marks
                    // the start of the load checks. reqAMS is the contract AMS that holds it.
                    PDMessage eloadMesg = ValidateReqMsgwithMaxCurent(assertion3, objCurrentIterationDetail, capPdmsg, srccIndex, out double requestCurrent, out AtomicMessageSequence reqAMS);

                    // Uses the Request message as the earliest point from which to search for the
                    // matching load step.
                    ValidateDrawCurrentAndVerifyVBUS(assertion4, eloadMesg, objCurrentIterationDetail, srccIndex, capPdmsg, out PDMessage drawMsgObj);
                    // Returns the first protection-response message found after the Request, or
                    // null; assertion 6 reuses that outcome.
                    PDMessage hardResetmsg = ValidateloadDrawStepIncrementUntilOCPTrigger(valAssertion5, objCurrentIterationDetail, eloadMesg);
                    if (hardResetmsg != null)
                    {
                        // Assertion 6 simply mirrors whether assertion 5's search found a response
                        // message; no timing is checked here.
                        valAssertion6.UpdateTestResult(TestResult.Pass);
                        valAssertion6.UpdateTestDesc(string.Format("DUT OCP is triggered, and UUT initiated the Hard Reset message at packet index{0}", hardResetmsg.ActualGlobalIndex));
                        valAssertion6.MapPacketDetails(hardResetmsg);
                    }
                    else
                    {
                        valAssertion6.UpdateTestResult(TestResult.Fail);
                        valAssertion6.UpdateTestDesc("HardReset/Detach Message not found.Kindly verify trace and confirm failure", -1);
                    }
                    // The recovery contract is first looked up as the AMS that contains the
                    // protection-response packet.
                    AtomicMessageSequence firstContractAMS = null;
                    if (hardResetmsg != null)
                        firstContractAMS = objCurrentIterationDetail.amsList.GetAMSForMsg(hardResetmsg.ActualGlobalIndex);
                    if (firstContractAMS == null && reqAMS != null)
                    {
                        // reqAMS is null when no source capabilities were found; recovery is then
                        // reported as not initiated.
                        GetDesiredAMS_Param getFirstaMSParam = new GetDesiredAMS_Param(reqAMS.AmsIndex, objCurrentIterationDetail.iSPAmsList, AMSName.CC_PowerOff);

                        // Fallback search for a CC_PowerOff AMS, starting at the request AMS index
                        // and bounded by this iteration's stop AMS index, that ended with Pass
                        // status and AMS_complete secondary status.
                        firstContractAMS = ObjValHelp.GetDesiredAMS(getFirstaMSParam, false, 0, AMSStatus.Pass, false, true, AMSStatus_Secondary.AMS_complete);
                    }
                    if(firstContractAMS != null)
                    {
                        // Validates the re-established contract starting from the recovery AMS
                        // chosen above.
                        ObjValHelp.Validate_UUT_PDC_Check(valAssertion7, objCurrentIterationDetail, firstContractAMS);
                    }
                    else
                    {
                        // Reached when neither the response packet's AMS nor the CC_PowerOff
                        // fallback produced an AMS.
                        valAssertion7.UpdateTestResult(TestResult.Fail);
                        valAssertion7.UpdateTestDesc("PD contract is not intiated by UUT");
                    }
                                       
                         // Runs the DR_Swap check; valTestResult is also passed to the AMS lookup
                         // helper.
                         ValidateDRSwapAMS(valTestResult, valAssertion8, objCurrentIterationDetail);
    
                    // Results are appended in this order even when marked NA, so every PDO
                    // contributes the same eight entries.
                    ObjValHelp.AddTestResult(valTestResult, assertion1);
                    ObjValHelp.AddTestResult(valTestResult, valtReqMsg);
                    ObjValHelp.AddTestResult(valTestResult, assertion3);
                    ObjValHelp.AddTestResult(valTestResult, assertion4);
                    ObjValHelp.AddTestResult(valTestResult, valAssertion5);
                    ObjValHelp.AddTestResult(valTestResult, valAssertion6);
                    ObjValHelp.AddTestResult(valTestResult, valAssertion7);
                    ObjValHelp.AddTestResult(valTestResult, valAssertion8);

                }

            }
            catch (Exception ex)
            {
                // An exception here ends the PDO loop; entries appended in earlier iterations
                // remain in the returned result.
                USBPD_02.PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
            return valTestResult;
        }


        /// <summary>
        /// Looks for the protection response after the Request message reqMsg, bounded by a later
        /// DR_Swap if one exists, and grades assertion 5 on the response's timing relative to the
        /// last load step. If reqMsg is null, the first search throws; the exception is logged and
        /// null is returned without updating valAssertion5.
        /// </summary>
        private PDMessage ValidateloadDrawStepIncrementUntilOCPTrigger(PDTestResult valAssertion5, CurrentIterationDetails objCurrentIterationDetail, PDMessage reqMsg)
        {
            PDMessage hardRestMsg = null;
            try
            {
                // A DR_Swap after the Request marks the start of the assertion 8 stimulus, so it
                // caps the search window for the protection response.
                PDMessage drswpMsg = objCurrentIterationDetail.msgList.Find(x => x.msgType == MsgType.DR_Swap && x.ActualGlobalIndex > reqMsg.ActualGlobalIndex && x.ActualGlobalIndex < objCurrentIterationDetail.iSpMsgList);
                //find hardrest or detach msg
                int stopMsgIndx = 0;
                // With no DR_Swap, the window extends to the iteration's stop packet index.
                if (drswpMsg == null)
                {
                    stopMsgIndx = objCurrentIterationDetail.iSpMsgList;
                }
                else stopMsgIndx = drswpMsg.ActualGlobalIndex;

                // The first choice is a detach event or a HardReset strictly between the Request
                // and the window end; List.Find returns the earliest match.
                hardRestMsg = objCurrentIterationDetail.msgList.Find(x => (x.msgTypeSec == MsgTypeSec.Class_Detach|| x.msgType == MsgType.HardReset)
                        && x.ActualGlobalIndex > reqMsg.ActualGlobalIndex && x.ActualGlobalIndex < stopMsgIndx);
                //alter manual said check tester sent soft reset
                if (hardRestMsg == null)
                {
                    // Fallbacks in order: a SoftReset, then a Not_Supported message sent while the
                    // present or previous state was BIST continuous mode.
                    hardRestMsg=objCurrentIterationDetail.msgList.Find(x => x.msgType == MsgType.SoftReset && x.ActualGlobalIndex > reqMsg.ActualGlobalIndex && x.ActualGlobalIndex < stopMsgIndx);
                    if (hardRestMsg == null)
                        hardRestMsg = objCurrentIterationDetail.msgList.Find(x => x.msgType == MsgType.Not_Supported 
                             && x.ActualGlobalIndex > reqMsg.ActualGlobalIndex && x.ActualGlobalIndex < stopMsgIndx
                             && (x.fsmState_Present == MsgTypeSec.BIST_Continous_Mode || x.fsmState_Previous== MsgTypeSec.BIST_Continous_Mode));
                }

                if (hardRestMsg != null)
                {
                    // FindLast picks the latest Load_Step in the window, taken as the step that
                    // triggered protection.
                    PDMessage refMsg = objCurrentIterationDetail.msgList.FindLast(x => x.msgTypeSec == MsgTypeSec.Load_Step
                             && x.ActualGlobalIndex > reqMsg.ActualGlobalIndex && x.ActualGlobalIndex < stopMsgIndx);
                    if(refMsg != null)
                    {
                        // Times are in seconds, so the 25 ms limit is 0.025. For example, a load
                        // step ending at 1.200 s and a reset starting at 1.230 s give 0.030, which
                        // exceeds the limit and yields Warning.
                        var deltaTime = hardRestMsg.dStartTime - refMsg.dStopTime;
                        if (deltaTime > 25.0*0.001)
                        {
                            valAssertion5.UpdateTestResult(TestResult.Warning);
                            valAssertion5.UpdateTestDesc(string.Format("{0} Message is not within 25ms.Kindly verify trace and confirm failure", hardRestMsg.msgType.DeclaredName()));
                            valAssertion5.MapPacketDetails(hardRestMsg);
                        }
                        else
                        {
                            valAssertion5.UpdateTestResult(TestResult.Pass);
                            // The Pass text is fixed wording; only the response timing against the
                            // last load step was actually checked.
                            valAssertion5.UpdateTestDesc("Load current increased in 100 mA step increments(25 ms interval) up to 140% of maximum current or untilOCP trigger");
                            valAssertion5.MapPacketDetails(hardRestMsg);
                        }

                    }
                    else
                    {
                        // A response without any Load_Step gets Warning rather than Fail, and the
                        // response packet is still returned to the caller.
                        valAssertion5.UpdateTestResult(TestResult.Warning);
                        valAssertion5.UpdateTestDesc("load current messages not found.Kindly verify trace and confirm failure");
                    }
                }
                else
                {
                    // No response of any kind gives Fail, and the method returns null.
                    valAssertion5.UpdateTestResult(TestResult.Fail);
                    valAssertion5.UpdateTestDesc("HardReset/detach Message not found.Kindly verify trace and confirm failure");
                }
            }
            catch (Exception ex)
            {
                USBPD_02.PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
            return hardRestMsg;
        }

        /// <summary>
        /// Checks that the device answered the Tester's DR_Swap. The AMS found for check id 8
        /// counts only when it is a DR_Swap AMS; its element 0 is the Tester's request and element
        /// 1 is the reply.
        /// </summary>
        void ValidateDRSwapAMS(PDTestResult valTestResult, PDTestResult valAssertion8, CurrentIterationDetails objCurrentIterationDetail)
        {
            try
            {
                int checkId = 8; //DR_Swap
                int amsStSpAmsIndex = 0;
                int amsStSpPacketIndex = 0;

                AtomicMessageSequence soft_AMS = m_ObjPD2Helper.FindAMSForCheckID(valTestResult, checkId, objCurrentIterationDetail, out amsStSpAmsIndex, out amsStSpPacketIndex, AMSName.SoftReset);
                // Any other AMS name, or none, means the Tester did not start a DR_Swap, which is
                // graded Warning below.
                if (soft_AMS != null && soft_AMS.m_AMSName == AMSName.DR_Swap)
                {

                    // Messages here are fetched by PD count index through GetMessageFromTotallist,
                    // not by indexing msgList directly as the other helpers do.
                    int pdCountIndex1 = soft_AMS.ExpAMS.AmsElement[0].ObtainedPDMsgIndex;
                    PDMessage msg1 = m_ObjConfHelp.StrmServ.ObjCClinestreamer_PortA.GetMessageFromTotallist(pdCountIndex1);

                    // An AMS with only one element recorded no reply, which is graded Fail further
                    // down.
                    if (soft_AMS.ExpAMS.AmsElement.Count > 1)
                    {
                        int pdCountIndex2 = soft_AMS.ExpAMS.AmsElement[1].ObtainedPDMsgIndex;
                        PDMessage msg2 = m_ObjConfHelp.StrmServ.ObjCClinestreamer_PortA.GetMessageFromTotallist(pdCountIndex2);
                        if (msg2 != null)
                        {
                            // IsTesterMsg is nullable, so the reply must be known to come from the
                            // device. Accept, Reject and Wait all count as a valid answer; any
                            // other reply type fails.
                            if ((msg2.msgType == MsgType.Accept || msg2.msgType == MsgType.Reject 
                                || msg2.msgType == MsgType.Wait) && (null != msg2.IsTesterMsg && msg2.IsTesterMsg == false))
                                valAssertion8.UpdateTestResult(TestResult.Pass);
                            else
                                valAssertion8.UpdateTestResult(TestResult.Fail);

                            valAssertion8.UpdateTestDesc(string.Format("UUT responded with {0} message for Tester's {1} message at packet index {2}", msg2.msgType.DeclaredName(), MsgType.DR_Swap.DeclaredName(), msg2.ActualGlobalIndex));
                            valAssertion8.MapPacketDetails(msg2);
                        }
                        else
                        {
                            // The reply slot exists but no message was found; the Tester's DR_Swap
                            // packet is mapped so the failure can be located.
                            valAssertion8.UpdateTestDesc(string.Format("UUT failed to respond for Tester's {0} message at packet index {1}", MsgType.DR_Swap.DeclaredName(), msg1.ActualGlobalIndex));
                            valAssertion8.UpdateTestResult(TestResult.Fail);
                            valAssertion8.MapPacketDetails(msg1);
                        }
                    }
                    else
                    {
                        valAssertion8.UpdateTestDesc(string.Format("UUT failed to respond for Tester's {0} messageat packet index {1}", MsgType.DR_Swap.DeclaredName(), msg1.ActualGlobalIndex));
                        valAssertion8.UpdateTestResult(TestResult.Fail);
                        valAssertion8.MapPacketDetails(msg1);
                    }
                }
                else
                {
                    // Warning with no mapped packet, since no DR_Swap AMS exists to point at.
                    valAssertion8.UpdateTestDesc(string.Format("Tester failed to initiate {0} message", MsgType.DR_Swap.DeclaredName()));
                    valAssertion8.UpdateTestResult(TestResult.Warning);
                }
            }
            catch (Exception ex)
            {
                USBPD_02.PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
        }

        /// <summary>
        /// Grades the Tester's first Request for this PDO and returns, through srcCapPdMsg, the
        /// Source_Capabilities message it was made against. The out value is cleared before the
        /// try, so the caller sees null on any early exit.
        /// </summary>
        private void ValidateReqMsgwith0mAOperatingCurrent(PDTestResult valtReqMsg, CurrentIterationDetails objCurrentIterationDetail, int srccIndex, AtomicMessageSequence amsPDC, out PDMessage srcCapPdMsg)
        {
            srcCapPdMsg = null;
            try
            {
                int checkId = 2; //check Id PDO#{0} Zero Operating Current request Verification
                int amsStSpAmsIndex = 0;
                int amsStSpPacketIndex = 0;
                // The AMS for check id 2 is accepted only as an Explicit_Contract; otherwise the
                // method ends without changing valtReqMsg.
                AtomicMessageSequence reqAMS = m_ObjPD2Helper.FindAMSForCheckID(valtReqMsg, checkId, objCurrentIterationDetail, out amsStSpAmsIndex, out amsStSpPacketIndex, AMSName.SoftReset);

                if (reqAMS != null && reqAMS.m_AMSName == AMSName.Explicit_Contract)
                {
                    int pdCountIndex1 = reqAMS.ExpAMS.AmsElement[0].ObtainedPDMsgIndex;
                    // Element 0's obtained index is used directly as a position in msgList to get
                    // the Request.
                    PDMessage msg = objCurrentIterationDetail.msgList[pdCountIndex1];
                    if (msg.msgType == MsgType.Request)
                    {
                        // Prefers the latest device-sent Source_Capabilities that lies after the
                        // iteration start and before the request AMS begins.
                        srcCapPdMsg = objCurrentIterationDetail.msgList.FindLast(x => x.msgType == MsgType.Source_Capabilities
                                        && (null != x.IsTesterMsg && x.IsTesterMsg == false) && x.ActualGlobalIndex > objCurrentIterationDetail.iStMsgList && x.ActualGlobalIndex < reqAMS.GlobalStIndex);
                        if (srcCapPdMsg == null)
                            srcCapPdMsg = objCurrentIterationDetail.msgList[amsPDC.ExpAMS.AmsElement[0].ObtainedPDMsgIndex];

                        if (srcCapPdMsg != null)
                        {
                            PowerSupplyType pdpType = (PowerSupplyType)srcCapPdMsg.PdoList[srccIndex].GetPDOElement(PDOEnum.Fixed_Supply, "").ParamValue;
                            
                            // maxCurrent is the source PDO's advertised maximum, compared below
                            // with the Request's maximum for Fixed PDOs.
                            double maxCurrent = srcCapPdMsg.PdoList[srccIndex].GetPDOElement(PDOEnum.Maximum_Current, "").DecValue;
                            PDOElement opCurrentpdoElement = msg.PdoList[0].GetPDOElement(PDOEnum.Operating_Current, "");
                            double opCurrentExp = 0.0;
                            double opcurrent = 0.0;
                            // opcurrent is the expected Operating_Current value in the Request: 0
                            // for Fixed and EPR, 1.0 for SPR. opCurrentExp is the Request-side
                            // figure used in the report and in the Fixed comparison.
                            if (pdpType == PowerSupplyType.Fixed)
                                opCurrentExp = msg.PdoList[0].GetPDOElement(PDOEnum.Maximum_Current, "").DecValue;
                            else if (pdpType == PowerSupplyType.Battery)
                            {
                            }
                            else if (pdpType == PowerSupplyType.Programmable)
                            {
                                ProgrammablePowerSupplyType prgPType = (ProgrammablePowerSupplyType)srcCapPdMsg.PdoList[srccIndex].GetPDOElement(PDOEnum.PPS_Power_Limited, "").ParamValue;
                                if (prgPType == ProgrammablePowerSupplyType.SPR)
                                {
                                    opCurrentExp = msg.PdoList[0].GetPDOElement(PDOEnum.Operating_Current, "").DecValue;
                                    opcurrent = 1.0;
                                }
                                else
                                {
                                    opCurrentExp = msg.PdoList[0].GetPDOElement(PDOEnum.EPR_Operational_Current, "").DecValue;
                                    opcurrent = 0;
                                }
                            }

                            // Because && binds tighter than ||, this passes either on an exact
                            // operating-current match or, for Fixed only, when the Request's
                            // maximum equals the source's. For example, a Fixed PDO at 3 A with a
                            // Request of 0.5 A operating and 3 A maximum passes through the second
                            // clause.
                            if (opCurrentpdoElement.DecValue == opcurrent || pdpType== PowerSupplyType.Fixed && opCurrentExp == maxCurrent)
                                valtReqMsg.UpdateTestResult(TestResult.Pass);
                            else
                                valtReqMsg.UpdateTestResult(TestResult.Warning);

                            // The text reports both the operating current and opCurrentExp, so a
                            // Warning can be judged from the description.
                            valtReqMsg.UpdateTestDesc(string.Format("Tester sent PDO {0} Request message with operating current:{1}A and Max current:{2}A at packet index #{3}",
                                srccIndex + 1, opCurrentpdoElement.DecValue, opCurrentExp, msg.ActualGlobalIndex));
                            valtReqMsg.MapPacketDetails(msg);
                        }
                        else
                        {
                            // Reached only when both the search and the fallback gave null; a
                            // missing Request leaves the result untouched.
                            valtReqMsg.UpdateTestDesc(
                            string.Format("UUT did not send the {0} message.Please check the trace and confirm the failure",MsgType.Source_Capabilities.DeclaredName()));
                            valtReqMsg.UpdateTestResult(TestResult.Fail);
                        }
                    }
                }

            }
            catch (Exception ex)
            {
                USBPD_02.PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }

        }

        /// <summary>
        /// Grades the Tester's higher-current Request and the Accept and PS_RDY that follow it. It
        /// returns the Request message and, through maxCurr, the current taken from that Request.
        /// reqAMS is left null when no Source_Capabilities message was given.
        /// </summary>
        PDMessage ValidateReqMsgwithMaxCurent(PDTestResult valtReqMsg, CurrentIterationDetails objCurrentIterationDetail, PDMessage srcCapPdMsg,
            int srccIndex, out double maxCurr, out AtomicMessageSequence reqAMS)

        {
            maxCurr = 0.0;
            PDMessage msg = null;
            reqAMS = null;
            try
            {
                if (srcCapPdMsg != null)
                {
                    // The PDO type and advertised maximum are read from the source PDO at
                    // srccIndex.
                    PowerSupplyType pdpType = (PowerSupplyType)srcCapPdMsg.PdoList[srccIndex].GetPDOElement(PDOEnum.Fixed_Supply, "").ParamValue;
                    double maxCurrentSrc = srcCapPdMsg.PdoList[srccIndex].GetPDOElement(PDOEnum.Maximum_Current, "").DecValue;

                    int checkId = 3; //PDO#{0} Max Current Request Verification
                    int amsStSpAmsIndex = 0;
                    int amsStSpPacketIndex = 0;
                    // The AMS for check id 3 must be an Explicit_Contract whose element 0 is a
                    // Request; otherwise msg may still be returned without any grading.
                    reqAMS = m_ObjPD2Helper.FindAMSForCheckID(valtReqMsg, checkId, objCurrentIterationDetail, out amsStSpAmsIndex, out amsStSpPacketIndex, AMSName.SoftReset);

                    if (reqAMS != null && reqAMS.m_AMSName == AMSName.Explicit_Contract)
                    {
                        int pdCountIndex1 = reqAMS.ExpAMS.AmsElement[0].ObtainedPDMsgIndex;
                        msg = objCurrentIterationDetail.msgList[pdCountIndex1];
                        if (msg.msgType == MsgType.Request)
                        {
                                PDOElement opCurrentpdoElement = msg.PdoList[0].GetPDOElement(PDOEnum.Operating_Current, "");
                                // maxCurr is still 0 here, so this starts as 0 and stays 0 for
                                // Battery and any type not matched below.
                                double opCurrentExp = 0.9 * maxCurr;
                                if (pdpType == PowerSupplyType.Fixed)
                                {
                                    // Fixed: the expected operating current is 90% of the
                                    // Request's maximum. For example, 3 A gives 2.7 A.
                                    maxCurr = msg.PdoList[0].GetPDOElement(PDOEnum.Maximum_Current, "").DecValue;
                                    opCurrentExp = 0.9 * maxCurr;
                                }
                                else if (pdpType == PowerSupplyType.Battery)
                                {
                                }
                                else if (pdpType == PowerSupplyType.Programmable)
                                {
                                    ProgrammablePowerSupplyType prgPType = (ProgrammablePowerSupplyType)srcCapPdMsg.PdoList[srccIndex].GetPDOElement(PDOEnum.PPS_Power_Limited, "").ParamValue;
                                    if (prgPType == ProgrammablePowerSupplyType.SPR)
                                    {
                                        // SPR: the expected value is the Request's own operating
                                        // current, with no percentage applied.
                                        maxCurr = msg.PdoList[0].GetPDOElement(PDOEnum.Operating_Current, "").DecValue;
                                        opCurrentExp = maxCurr;
                                    }
                                    else
                                    {
                                        // EPR: 90% of the Request's EPR operational current.
                                        maxCurr = msg.PdoList[0].GetPDOElement(PDOEnum.EPR_Operational_Current, "").DecValue;
                                        opCurrentExp = 0.9 * maxCurr;
                                    }
                                }

                                // Exact double comparison; for Fixed, a Request maximum equal to
                                // the source maximum also counts as a match.
                                bool reqCurrentMatched = opCurrentpdoElement.DecValue == opCurrentExp || pdpType == PowerSupplyType.Fixed && maxCurr == maxCurrentSrc;
                                if (reqCurrentMatched)
                                    valtReqMsg.UpdateTestResult(TestResult.Pass);
                                else
                                    valtReqMsg.UpdateTestResult(TestResult.Warning);

                                valtReqMsg.UpdateTestDesc(string.Format("Tester sent PDO {0} Request message with operating current, expected:{1} obtained:{2}A at packet index #{3}",
                                    srccIndex + 1, opCurrentExp, opCurrentpdoElement.DecValue, msg.ActualGlobalIndex));
                                valtReqMsg.MapPacketDetails(msg);

                                // The Accept and PS_RDY checks run after the operating-current
                                // check; they can turn a Warning from the current comparison into
                                // Fail but not into Pass.
                                int pdCountIndex2 = reqAMS.ExpAMS.AmsElement[1].FirstObtainedPDMsgIndex;
                                // Element 1 must hold the device's Accept and element 2 its
                                // PS_RDY; each is read by its first obtained index.
                                PDMessage msg2 = objCurrentIterationDetail.msgList[pdCountIndex2];
                                if (msg2 != null && msg2.msgType == MsgType.Accept)
                                {
                                    valtReqMsg.UpdateTestResult(reqCurrentMatched ? TestResult.Pass : TestResult.Warning);
                                    pdCountIndex2 = reqAMS.ExpAMS.AmsElement[2].FirstObtainedPDMsgIndex;
                                    PDMessage msg3 = objCurrentIterationDetail.msgList[pdCountIndex2];
                                    if (msg3 != null && msg3.msgType == MsgType.PS_RDY)
                                        valtReqMsg.UpdateTestResult(reqCurrentMatched ? TestResult.Pass : TestResult.Warning);
                                    else
                                    {
                                        valtReqMsg.UpdateTestResult(TestResult.Fail);
                                        // On a missing PS_RDY the description is replaced and the
                                        // Accept packet is mapped as the point of failure.
                                        valtReqMsg.UpdateTestDesc(string.Format("UUt failed to send PSRDY message at packet index {0}", msg2.ActualGlobalIndex));
                                        valtReqMsg.MapPacketDetails(msg2);
                                    }
                                }
                                else
                                {
                                    valtReqMsg.UpdateTestResult(TestResult.Fail);
                                    // On a missing Accept the Request packet is mapped instead.
                                    valtReqMsg.UpdateTestDesc(string.Format("UUt failed to send accept message at packet index {0}", msg.ActualGlobalIndex));
                                    valtReqMsg.MapPacketDetails(msg);
                                }
                        }
                    }
                }
                else
                {
                    // With no Source_Capabilities message there is no PDO to read, so the Request
                    // is not looked up at all.
                    valtReqMsg.UpdateTestDesc(
                    string.Format("UUT did not send the {0} message.Please check the trace and confirm the failure", MsgType.Source_Capabilities.DeclaredName()));
                    valtReqMsg.UpdateTestResult(TestResult.Fail);
                }
                
            }
            catch (Exception ex)
            {
                USBPD_02.PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
            return msg;
        }


        /// <summary>
        /// Checks that the Tester's load reached the target current and that VBUS stayed in range
        /// under it, using the Request from ValidateReqMsgwithMaxCurent. eloadMsg returns the
        /// matching Load_Step, or null.
        /// </summary>
        void ValidateDrawCurrentAndVerifyVBUS(PDTestResult assertion4, PDMessage RequestMsg, CurrentIterationDetails objCurrentIterationDetail, int pdoIndex, PDMessage srcCapPdMsg, out PDMessage eloadMsg)
        {
            eloadMsg = null;
            try
            {
                // The percentage string is used only in descriptions; it changes to "80" for SPR
                // alongside the draw factor.
                string precentage = "90";
                if (RequestMsg != null)
                {
                    assertion4.MapPacketDetails(RequestMsg, null, null);
                    // Defaults: draw 90% of the Request's maximum current against the source PDO's
                    // voltage. For example, 3 A at 9 V gives a 2.7 A target.
                    double requestMaxCurr = RequestMsg.PdoList[0].GetPDOElement(PDOEnum.Maximum_Current, "").DecValue;
                    double reqVol = srcCapPdMsg.PdoList[pdoIndex].GetPDOElement(PDOEnum.Voltage, "").DecValue;
                    double drawcurrent = 0.9 * requestMaxCurr;

                    // prgPType matters only inside the Programmable branch.
                    ProgrammablePowerSupplyType prgPType = ProgrammablePowerSupplyType.SPR;
                    PowerSupplyType pdpType = (PowerSupplyType)srcCapPdMsg.PdoList[pdoIndex].GetPDOElement(PDOEnum.Fixed_Supply, "").ParamValue;
                    if (pdpType == PowerSupplyType.Fixed)
                        drawcurrent = 0.9 * requestMaxCurr;
                    else if (pdpType == PowerSupplyType.Battery)
                    {

                    }
                    else if (pdpType == PowerSupplyType.Programmable)
                    {
                        prgPType = (ProgrammablePowerSupplyType)srcCapPdMsg.PdoList[pdoIndex].GetPDOElement(PDOEnum.PPS_Power_Limited, "").ParamValue;
                        if (prgPType == ProgrammablePowerSupplyType.SPR)
                        {
                            // SPR uses the PDO's maximum voltage and 80% of the Request's
                            // operating current. For example, 3 A gives a 2.4 A target.
                            reqVol = srcCapPdMsg.PdoList[pdoIndex].GetPDOElement(PDOEnum.Maximum_Voltage, "").DecValue;
                            requestMaxCurr = RequestMsg.PdoList[0].GetPDOElement(PDOEnum.Operating_Current, "").DecValue; ;
                            drawcurrent = 0.8 * requestMaxCurr;
                            precentage = "80";
                        }
                        else
                        {
                            // EPR draws the full EPR operational current from the Request, while
                            // the description still says 90.
                            drawcurrent = RequestMsg.PdoList[0].GetPDOElement(PDOEnum.EPR_Operational_Current, "").DecValue;
                        }
                    }

                    // The load step must be configured within 0.001 of the target and lie between
                    // the Request and the iteration's stop packet; the first such step is taken.
                    eloadMsg = objCurrentIterationDetail.msgList.Find(x => x.msgTypeSec == MsgTypeSec.Load_Step && Math.Abs(x.EloadConfiguredLoad - drawcurrent) < 0.001
                   && x.ActualGlobalIndex > RequestMsg.ActualGlobalIndex && x.ActualGlobalIndex < objCurrentIterationDetail.iSpMsgList);
                    if (eloadMsg == null)
                    {
                        assertion4.UpdateTestResult(TestResult.Warning);
                        assertion4.UpdateTestDesc(string.Format("PDO#{0}:Tester failed to draw load with Operating current as {1}% of Maximum current {2}A",
                            pdoIndex + 1, precentage
                            , drawcurrent));
                    }
                    else
                    {
                        // Averages the measured ELoad current over 0.5 s, read from the real-time
                        // data manager at the load step's stop time.
                        double averageCurr = AppFrameWork.FWAppObj.FWHost.RTDataManager.GetAverageValue(RTDataOffsets.OFFSET_ELoadCurrent, eloadMsg.dStopTime, 0.500);
                        double minCurr, maxCurr;
                        // The allowed current band is produced by ModuleHelper from the target and
                        // 0.1.
                        ModuleHelper.GetLoadCurrentMinMaxLimit(drawcurrent, 0.1, out minCurr, out maxCurr);
                        if (averageCurr < minCurr || averageCurr > maxCurr)
                        {
                            assertion4.UpdateTestResult(TestResult.Warning);
                            assertion4.UpdateTestDesc(string.Format("Tester failed to draw requested current ({0}% of maximum current = {1}A) for 500 ms, observed current {2}A, expected [{3}A, {4}A]",
                                precentage, drawcurrent, averageCurr.ToString("0.###"), minCurr.ToString("0.###"), maxCurr.ToString("0.###")));
                        }

                        else
                            assertion4.UpdateTestResult(TestResult.Pass);

                        // VBUS is averaged over a 0.005 window from the same load step time; the
                        // min and max outputs are not checked.
                        double voltage = AppFrameWork.FWAppObj.FWHost.RTDataManager.GetAverageValue(RTDataOffsets.OFFSET_VBus, eloadMsg.dStopTime, 0.005, out double minVbus, out double maxVbus);
                        // The accepted band is 95% to 110% of the PDO voltage. For example, 20 V
                        // gives 19.0 V to 22.0 V.
                        double max = reqVol * 1.1; // 10% vSafe Range
                        double min = reqVol * 0.95; // 95% vSafe Range
                        // A current Warning is kept when VBUS is in range; a VBUS failure
                        // overwrites it with Fail.
                        if (voltage >= min && voltage <= max) { if (assertion4.TestResult != TestResult.Warning) assertion4.UpdateTestResult(TestResult.Pass); }
                        else
                        {
                            assertion4.UpdateTestResult(TestResult.Fail);
                            assertion4.UpdateTestDesc(string.Format("VBUS voltage {0}V is NOT within vSafe range [{1}, {2}] after drawing {3}A",
                            voltage, min, max, drawcurrent));
                        }

                        // Update test description
                        if (assertion4.TestResult == TestResult.Pass)
                        {
                            // The Pass description is written only after both checks, so a Warning
                            // or Fail keeps its specific text.
                            assertion4.UpdateTestDesc(string.Format("Tester drew the requested current ({0}% of maximum current = {1}) for 500 ms and VBUS voltage ({2} V) remained within the vSafe range", precentage, drawcurrent, voltage));
                        }
                    }
                }
                else 
                {
                    // A missing Request gives Fail with no description and no load step lookup.
                    assertion4.UpdateTestResult(TestResult.Fail);
                }
            }
            catch (Exception ex)
            {
                // Unlike the other helpers, an exception here also sets Warning and puts the
                // exception message into the description.
                USBPD_02.PDValidationHelper.LogExceptionIntoDebugLogger(ex);
                assertion4.UpdateTestResult(TestResult.Warning);
                assertion4.UpdateTestDesc("Exception during VBUS check: " + ex.Message);
            }
        }
    }
}
