/*
 * Validates a USB PD capture for a tester Request that sets the Capability Mismatch flag, and for
 * what the device under test does next, recording the outcome in five assertions.
 * ValidateCommonProc18 finds the Request and checks the flag. ProcessCapabilityMismatchRequest
 * then checks the response and the AMS that follows it. ValidateSourceCapability searches a 2 s
 * window for Source_Capabilities and uses ValidateSourceCapabilityMismatch to check the request
 * that answers them. When an early check fails, its result is copied into the later assertions.
 * The five assertion fields are state shared by all these methods, so InitTestRes must run before
 * any of them, and AddTesttoMain folds them into ValidationResult afterwards.
 */
using AppFrameWork;
using SelvaDex;
using NorveVo;
using NorveVo.AMS_validation;
using System;
using System.Collections.Generic;
using System.Linq;
using TestCaseHelper;
using USB_PDModule.USBPD_Rev2.Power_tests;

namespace USB_PDModule.USBPD_Rev2.Common_procedure
{
    class COMMON_PROC_PD_18_Tester_Sent_Request_with_Capability_Mismatch : CommonProcedure
    {
        /// <summary>
        /// Five sub-results, tagged #1 to #5 through their TestAssertionDesc; they stay null until
        /// InitTestRes runs, and every validation method reads or writes them.
        /// </summary>
        PDTestResult Assertion_1 = null;
        PDTestResult Assertion_2 = null;
        PDTestResult Assertion_3 = null;
        PDTestResult Assertion_4 = null;
        PDTestResult Assertion_5 = null;
        /// <summary>
        /// Helper for the request/response, sink capability and check 1/check 2 validations; it is
        /// built from the base class fields after the base constructor has run.
        /// </summary>
        private PowerHelper objPowerHelper = null;

        public COMMON_PROC_PD_18_Tester_Sent_Request_with_Capability_Mismatch(USBPDConfigHelper objConfigHelper, PDValidationHelper objValHelper) 
            : base(objConfigHelper, objValHelper)
        {
            objPowerHelper = new PowerHelper(m_ObjConfigHelper, m_ObjValHelper);
        }

        /// <summary>
        /// Init the test results
        /// </summary>
        public override void InitTestRes()
        {
            try
            {
                // The error list and the overall result are both keyed to CommonProc_18, and the
                // overall result is named by that value's declared name.
                ObjErrResults_EleLst = new Common_Check_PD_Element_List(CommonValTypeEn.CommonProc_18);
                ValidationResult = new PDTestResult(CommonValTypeEn.CommonProc_18.DeclaredName());

                // Assertion PS_RDY #1.1
                Assertion_1 = new PDTestResult("Check PS_RDY");
                Assertion_1.TestAssertionDesc = "COMMON.PROC.PD.18#1";

                // Assertion 1 
                Assertion_2 = new PDTestResult("Check Source Capability matches VIF");
                Assertion_2.TestAssertionDesc = "COMMON.PROC.PD.18#2";

                // Assertion PS_RDY #1.4
                Assertion_3 = new PDTestResult("Check PS_RDY");
                Assertion_3.TestAssertionDesc = "COMMON.PROC.PD.18#3";

                // Assertion 2.1
                Assertion_4 = new PDTestResult("Check Source Capability does not matches VIF");
                Assertion_4.TestAssertionDesc = "COMMON.PROC.PD.18#4";

                // Assertion 2.2
                Assertion_5 = new PDTestResult("Check no Source Cap received by the Tester");
                Assertion_5.TestAssertionDesc = "COMMON.PROC.PD.18#5";
            }
            catch (Exception ex)
            {
                // If creation fails partway, the remaining assertion fields stay null.
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
        }

        /// <summary>
        /// Error Results to be displayed.
        /// </summary>
        public override Common_Check_PD_Element_List ObjErrResults_EleLst { get; set; }

        /// <summary>
        /// Test Result.
        /// </summary>
        public override PDTestResult ValidationResult { get; set; }

        /// <summary>
        /// This check will be done during isoCTest and Test Case.
        /// sub-classes should implement this method
        /// </summary>
        public override void Validate(bool isTestCase, int stInd, int spInd)
        {
            try
            {
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
        }

        /// <summary>
        /// validate Common Procedure 18 
        /// </summary>
        public bool ValidateCommonProc18(
            CurrentIterationDetails objCurrentIterationDetails,
            int checkID = 0,
            Boolean isSourceCapVal = false,
            PD_Spec_Revision specRev = PD_Spec_Revision.Rev_2_0)
        {
            // Starts false and can only be raised to true by the finally block; otherwise it keeps
            // whatever the helper chain stored through its ref parameter.
            Boolean retVal = false;
            try
            {
                int iStAmsLst = 0, iSPAmsLst = 0;
                int amsIndex = 0;

                // Picks which expected element of the Request AMS to read: element 1 when
                // validating source capabilities, element 0 otherwise; expectedAMS names the AMS
                // that message must belong to.
                int index = (isSourceCapVal) ? 1 : 0;
                AMSName expectedAMS = (isSourceCapVal) ? AMSName.Source_Capabilities : AMSName.Sink_Capabilities;

                // Looks up the Request AMS for checkID within the current iteration, handing
                // Assertion_1 to the lookup; the out indices are not used further.
                AtomicMessageSequence amsCurrent = m_ObjValHelper.FindAMSForCheckID(
                        Assertion_1,
                        checkID,
                        objCurrentIterationDetails,
                        out iStAmsLst,
                        out iSPAmsLst,
                        AMSName.Request);

                if (amsCurrent != null)
                {
                    // ObtainedPDMsgIndex indexes the port A total message list, and the AMS
                    // holding that message, found by its global index, must be the expected
                    // capabilities AMS.
                    int AmsMsgIndex = amsCurrent.ExpAMS.AmsElement[index].ObtainedPDMsgIndex;
                    PDMessage reqmsg = m_ObjConfigHelper.StrmServ.ObjCClinestreamer_PortA.TotalmsgList[AmsMsgIndex];
                    AtomicMessageSequence requestAms = LibExtension.GetAMSForMsg(m_ObjConfigHelper.StrmServ.GetAMSList_PortA, reqmsg.ActualGlobalIndex);

                    if (requestAms != null && requestAms.m_AMSName == expectedAMS)
                    {
                        // Reads the Capability Mismatch field of the message's first data object;
                        // only the value 1 lets validation continue.
                        PDOElement objPDOEle = reqmsg.PdoList[0].GetPDOElement(PDOEnum.PD_PDO_SRC_SNK_COMMON_Capability_Mismatch);

                        if (objPDOEle.ParamValue != 1)
                        {
                            // A flag other than 1 fails Assertion_1 and copies the Fail into #2 to
                            // #5, since nothing after the Request can be judged.
                            Assertion_1.UpdateTestResult(TestResult.Fail);
                        Assertion_1.UpdateTestDesc($"Mismatch in {PDOEnum.PD_PDO_SRC_SNK_COMMON_Capability_Mismatch.DeclaredName()}" +
                                $" Expected: 1 and obtained: {objPDOEle.ParamValue} at the protocol index {reqmsg.ActualGlobalIndex}");

                           Assertion_2.UpdateTestResult(Assertion_1.TestResult);
                            Assertion_3.UpdateTestResult(Assertion_1.TestResult);
                            Assertion_4.UpdateTestResult(Assertion_1.TestResult);
                            Assertion_5.UpdateTestResult(Assertion_1.TestResult);
                        }
                        else
                        {
                          ProcessCapabilityMismatchRequest(objCurrentIterationDetails, ref retVal, amsCurrent, 
                            reqmsg, requestAms, isSourceCapVal, specRev);
                        }
                    }
                    else
                    {
                        // The element resolved to no AMS or to the wrong kind of AMS, so all five
                        // assertions fail and the text points to the capture.
                        Assertion_1.UpdateTestDesc($"Check the {MsgType.Reject.DeclaredName()} message in the capture and confirm the failure");
                        Assertion_1.UpdateTestResult(TestResult.Fail); 
                        Assertion_2.UpdateTestResult(Assertion_1.TestResult);
                        Assertion_3.UpdateTestResult(Assertion_1.TestResult);
                        Assertion_4.UpdateTestResult(Assertion_1.TestResult);
                        Assertion_5.UpdateTestResult(Assertion_1.TestResult);
                    }
                }
                else
                {
                    // No Request AMS was found, so the other four assertions copy whatever result
                    // Assertion_1 holds after the lookup.
                    Assertion_2.UpdateTestResult(Assertion_1.TestResult);
                    Assertion_3.UpdateTestResult(Assertion_1.TestResult);
                    Assertion_4.UpdateTestResult(Assertion_1.TestResult);
                    Assertion_5.UpdateTestResult(Assertion_1.TestResult);
                }
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
            finally
            {
                // Runs even after a caught exception and reads every assertion, so InitTestRes
                // must have run first. For example, #1 to #4 Pass with #5 NA leaves retVal at its
                // previous value.
                if (Assertion_1.TestResult == TestResult.Pass
                    && Assertion_2.TestResult == TestResult.Pass
                    && Assertion_3.TestResult == TestResult.Pass
                    && Assertion_4.TestResult == TestResult.Pass
                    && Assertion_5.TestResult == TestResult.Pass)
                {
                    retVal = true;
                }
            }

            return retVal;
        }

        /// <summary>
        /// Process Capability Mismatch Request
        /// </summary>
        /// <param name="objCurrentIterationDetails"></param>
        /// <param name="retVal"></param>
        /// <param name="amsCurrent"></param>
        /// <param name="reqmsg"></param>
        /// <param name="requestAms"></param>
        /// <param name="isSourceCapVal"></param>
        /// <param name="specRev"></param>
        private void ProcessCapabilityMismatchRequest(
            CurrentIterationDetails objCurrentIterationDetails,
            ref bool retVal,
            AtomicMessageSequence amsCurrent,
            PDMessage reqmsg,
            AtomicMessageSequence requestAms,
            bool isSourceCapVal,
            PD_Spec_Revision specRev)
        {
            try
            {
                bool isStatusPass1 = false;
                // Checks the DUT's response to the Request, with Assertion_1 as both result
                // targets. The returned message replaces reqmsg and becomes the anchor for the
                // next AMS lookup and for the 2 s window.
                reqmsg = objPowerHelper.ValidateReqResponse(
                    Assertion_1, Assertion_1,
                    requestAms,
                    reqmsg,
                    objCurrentIterationDetails,
                    ref isStatusPass1,
                    isSourceCapVal);

                // check 3 in validatino Doc.
                if (!isStatusPass1)
                {
                    // When the response check did not pass, #2 to #5 copy Assertion_1 and nothing
                    // later is examined.
                    Assertion_2.UpdateTestResult(Assertion_1.TestResult);
                    Assertion_3.UpdateTestResult(Assertion_1.TestResult);
                    Assertion_4.UpdateTestResult(Assertion_1.TestResult);
                    Assertion_5.UpdateTestResult(Assertion_1.TestResult);
                    return;
                }

                // check 2.1
                //      2.2
                //      2.3
                //      3
                AtomicMessageSequence amsNext = m_ObjConfigHelper.StrmServ.GetAMSList_PortA.GetNextAMS(reqmsg.ActualGlobalIndex);
                // Stays null unless a Hard_Reset AMS follows and its element 1 resolves to a
                // message; it is then handed to ValidateSourceCapability as sinkCapExtMsg.
                PDMessage objhardReset = null;
                if (amsNext != null)
                {
                    // An AMS outside the iteration's AMS index range counts as no response: #2
                    // becomes NA with a 2 s timeout text and #3 to #5 copy it. Example: with a
                    // range of 4 to 9, a next AMS at index 10 gives NA.
                    if (amsNext.AmsIndex < objCurrentIterationDetails.iStAmsList || amsNext.AmsIndex > objCurrentIterationDetails.iSPAmsList)
                    {
                        Assertion_2.UpdateTestResult(TestResult.NA);
                        Assertion_2.UpdateTestDesc($"DUT failed to send the {MsgType.Source_Capabilities.DeclaredName()} within {2}s");
                        Assertion_3.UpdateTestResult(Assertion_2.TestResult);
                        Assertion_4.UpdateTestResult(Assertion_2.TestResult);
                        Assertion_5.UpdateTestResult(Assertion_2.TestResult);
                    }
                    else
                    {
                        // declare the messages to be populated during verification
                        PDMessage msg = null;
                        AtomicMessageSequence amsPrev = amsNext;

                        // check for soft reset
                        if (amsNext.m_AMSName == AMSName.Soft_Reset)
                        {
                            // This guard counts the elements of amsNext, from which element 1 is
                            // then read.
                            if (amsNext.ExpAMS.AmsElement.Count > 1)
                            {
                                int AmsForMsgIndex = amsNext.ExpAMS.AmsElement[1].ObtainedPDMsgIndex;
                                PDMessage objSoftReset = m_ObjConfigHelper.StrmServ.ObjCClinestreamer_PortA.GetMessageFromTotallist(AmsForMsgIndex);

                                // Only a tester-sent Sink_Capabilities at element 1 is checked,
                                // against the power profiles read from the VIF; any other message
                                // leaves Assertion_2 untouched here.
                                if (objSoftReset != null && objSoftReset.msgType == MsgType.Sink_Capabilities && objSoftReset.IsTesterMsg)
                                {
                                    List<PowerProfile> powerprofiles = new List<PowerProfile>();
                                    m_ObjConfigHelper.GetPDOFromVIF(ref powerprofiles, true);
                                    objPowerHelper.ValidateSinkCapMsg(Assertion_2, powerprofiles, objSoftReset);
                                }
                            }
                        }
                        // check for hard reset
                        else if (amsNext.m_AMSName == AMSName.Hard_Reset)
                        {
                            if (amsNext.ExpAMS.AmsElement.Count > 1)
                            {
                                int ExtAmsForMsgIndex = amsNext.ExpAMS.AmsElement[1].ObtainedPDMsgIndex;
                                objhardReset = m_ObjConfigHelper.StrmServ.ObjCClinestreamer_PortA.GetMessageFromTotallist(ExtAmsForMsgIndex);

                                // After a Hard_Reset, only a tester-sent
                                // Sink_Capabilities_Extended at element 1 is validated into
                                // Assertion_2.
                                if (objhardReset != null && objhardReset.msgType == MsgType.Sink_Capabilities_Extended && objhardReset.IsTesterMsg)
                                {
                                    objPowerHelper.ValidateSinkCapExtMsg(Assertion_2, objhardReset);
                                }
                            }
                        }
                        else if (amsNext.m_AMSName == AMSName.Source_Capabilities)
                        {
                            // For a Source_Capabilities AMS, the DUT's message sits at element 0.
                            int AmsForMsgIndex = amsNext.ExpAMS.AmsElement[0].ObtainedPDMsgIndex;
                            msg = m_ObjConfigHelper.StrmServ.ObjCClinestreamer_PortA.TotalmsgList[AmsForMsgIndex];
                        }
                        else
                        {
                            // Any other AMS kind passes Assertion_2 before the window search,
                            // which may still overwrite that result.
                            Assertion_2.UpdateTestResult(TestResult.Pass);
                        }

                        // This is successor PD Message1. Ignore these messages
                        // change the AMS window so that validation can happen withing this AMS's time frame.
                        if (msg == null)
                        {
                            msg = objCurrentIterationDetails.msgList.Find(x => x.msgType == MsgType.Source_Capabilities && x.ActualGlobalIndex >= amsNext.GlobalSpIndex && x.ActualGlobalIndex <= objCurrentIterationDetails.iSpMsgList);
                        }
                        else
                        {
                            amsPrev = LibExtension.GetPrevAMS(m_ObjConfigHelper.StrmServ.GetAMSList_PortA, msg.ActualGlobalIndex); 
                        }

                        //// DUT should send a Source Caps
                        ValidateSourceCapability(objCurrentIterationDetails, ref retVal, reqmsg, specRev, objhardReset);

                    }
                }
                else
                {
                    // No AMS follows the Request at all, which gets the same NA result and cascade
                    // as the out-of-range case.
                    Assertion_2.UpdateTestResult(TestResult.NA);
                    Assertion_2.UpdateTestDesc($"DUT failed to send the {MsgType.Source_Capabilities.DeclaredName()} within {2}s");
                    Assertion_3.UpdateTestResult(Assertion_2.TestResult);
                    Assertion_4.UpdateTestResult(Assertion_2.TestResult);
                    Assertion_5.UpdateTestResult(Assertion_2.TestResult);
                }
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
        }

        /// <summary>
        /// Validate source capability
        /// </summary>
        /// <param name="objCurrentIterationDetails"></param>
        /// <param name="retVal"></param>
        /// <param name="reqMsg"></param>
        /// <param name="specRev"></param>
        private void ValidateSourceCapability(
            CurrentIterationDetails objCurrentIterationDetails,
            ref bool retVal,
            PDMessage reqMsg,
            PD_Spec_Revision specRev,
            PDMessage sinkCapExtMsg = null)
        {
            try
            {
                //// This procedure 2.1 and 2.2 is to be done only if source sends ourute capabiltiies
                //// during the specified time peroid
                Assertion_4.UpdateTestResult(TestResult.Pass);
                // #4 and #5 start as Pass, so only the branch that actually uses one of them can
                // lower it.
                Assertion_5.UpdateTestResult(TestResult.Pass);

                // The window opens at the Request's stop time and is 2 wide in the same time unit.
                // A message counts only if it starts after the opening and ends before the close.
                // Example: with a stop time of 10.0, a message from 10.3 to 10.31 is kept and one
                // ending at 12.0 is dropped.
                double dwindowStartTime = reqMsg.dStopTime;
                List<PDMessage> sourceCapMsgs = objCurrentIterationDetails.msgList
                    .Where(x => x.msgType == MsgType.Source_Capabilities && x.dStartTime > dwindowStartTime && x.dStopTime < dwindowStartTime + 2)
                    .ToList();

                // find the first matching source capability
                PDMessage firstComparionSrcCap = sourceCapMsgs.FirstOrDefault(x => m_ObjValHelper.CheckSourceCapwithVIF(x));
                // The first Source_Capabilities in the window that CheckSourceCapwithVIF accepts
                // passes #2, and its AMS is passed on with a true status.
                if (firstComparionSrcCap != null)
                {
                    AtomicMessageSequence amsCurrent = LibExtension.GetAMSForMsg(m_ObjConfigHelper.StrmServ.GetAMSList_PortA, firstComparionSrcCap.ActualGlobalIndex);

                    Assertion_2.UpdateTestResult(TestResult.Pass);
                    Assertion_2.UpdateTestDesc($"DUT sent the Source Capabilities matching VIF within {2}s after Capability Mismatch Request");

                    //Validate the source capabilites message
                    retVal = ValidateSourceCapabilityMismatch(objCurrentIterationDetails, true, amsCurrent, specRev);
                }
                else if (sourceCapMsgs.Count > 0)
                {
                    //// Match not found. check for previous one. 
                    List<PDMessage> prevSourceCaps = sourceCapMsgs.Where(msg =>
                    {
                        // Keeps only window messages that belong to a Source_Capabilities AMS; the
                        // last one kept is taken as the latest offer.
                        AtomicMessageSequence ams = m_ObjConfigHelper.StrmServ.GetAMSList_PortA.GetAMSForMsg(msg.ActualGlobalIndex);
                        return ams != null && ams.m_AMSName == AMSName.Source_Capabilities;
                    })
                    .ToList();

                    if (prevSourceCaps.Count > 0)
                    {
                        PDMessage lastSrcCap = prevSourceCaps.Last();
                        /// check for reject
                        PDMessage rejectMsg = objCurrentIterationDetails.msgList.Find(x => x.msgType == MsgType.Reject && x.ActualGlobalIndex > lastSrcCap.ActualGlobalIndex && x.ActualGlobalIndex <= objCurrentIterationDetails.iSpMsgList);
                        // The first Reject after the latest offer, up to the iteration's last
                        // message index, is the one judged.
                        if (rejectMsg != null)
                        {
                            PDOElement objPDOEle = rejectMsg.PdoList.Any() ? rejectMsg.PdoList[0].GetPDOElement(PDOEnum.PD_PDO_SRC_SNK_COMMON_Capability_Mismatch) : null;

                            // When the Reject carries a data object, its first PDO must carry the
                            // Capability Mismatch flag set to exactly 1.
                            if (objPDOEle != null && objPDOEle.ParamValue != 1)
                            {
                                Assertion_2.UpdateTestResult(TestResult.Fail);
                                Assertion_2.UpdateTestDesc($"Mismatch in {PDOEnum.PD_PDO_SRC_SNK_COMMON_Capability_Mismatch.DeclaredName()} Expected: 1 and obtained: {objPDOEle.ParamValue}");
                                Assertion_3.UpdateTestResult(TestResult.Fail);
                            }
                            else
                            {
                                // Reached when the flag is 1 or when the Reject has no data
                                // object. The offer's AMS supplies the Source_Capabilities at
                                // element 0 for check 1 and check 2 on Assertion_4.
                                AtomicMessageSequence amsCurrent = LibExtension.GetAMSForMsg(m_ObjConfigHelper.StrmServ.GetAMSList_PortA, lastSrcCap.ActualGlobalIndex);
                                int AmsForMsgIndex = amsCurrent.ExpAMS.AmsElement[0].ObtainedPDMsgIndex;
                                PDMessage soureCapmsg = m_ObjConfigHelper.StrmServ.ObjCClinestreamer_PortA.TotalmsgList[AmsForMsgIndex];

                                ////Vlaidate the source capabilites message
                                retVal = ValidateSourceCapabilityMismatch(objCurrentIterationDetails, false, amsCurrent, specRev);

                                //// validate check 1 and 2
                                retVal = objPowerHelper.ValidateCheck1_Check2(Assertion_4, specRev, objCurrentIterationDetails, soureCapmsg, sinkCapExtMsg);
                            }
                        }
                        else
                        {
                            // No Reject follows the latest offer, so #2 fails and #3 becomes NA.
                            Assertion_2.UpdateTestDesc($"Check the {MsgType.Reject.DeclaredName()} message in the capture and confirm the failure");
                            Assertion_2.UpdateTestResult(TestResult.Fail); 
                            Assertion_3.UpdateTestResult(TestResult.NA);
                        }
                    }
                    else
                    {
                        // Window messages exist but none belong to a Source_Capabilities AMS, so
                        // this is treated as no offer: check 1 and check 2 run on Assertion_5 with
                        // no message, and #2 and #3 copy its result.
                        objPowerHelper.ValidateCheck1_Check2(Assertion_5, specRev, objCurrentIterationDetails, null, null);
                        Assertion_2.UpdateTestResult(Assertion_5.TestResult);
                        Assertion_3.UpdateTestResult(Assertion_5.TestResult);
                        Assertion_2.UpdateTestDesc($"No Source Capabilities received within {2}s after Capability Mismatch Request");
                    }
                }
                else
                {
                    // Nothing falls in the window, which is handled the same way as the branch
                    // above.
                    objPowerHelper.ValidateCheck1_Check2(Assertion_5, specRev, objCurrentIterationDetails, null, null);
                    Assertion_2.UpdateTestResult(Assertion_5.TestResult);
                    Assertion_3.UpdateTestResult(Assertion_5.TestResult);
                    Assertion_2.UpdateTestDesc($"No Source Capabilities received within {2}s after Capability Mismatch Request");
                }
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
        }

        /// <summary>
        /// This function is handle for both success and error case
        /// </summary>
        /// <param name="objCurrentIterationDetails"></param>
        /// <param name="SourceCapComparisionStatus"></param>
        /// <param name="amsCurrent"></param>
        /// <param name="specRev"></param>
        /// <returns></returns>
        private bool ValidateSourceCapabilityMismatch(
            CurrentIterationDetails objCurrentIterationDetails,
            Boolean SourceCapComparisionStatus,
            AtomicMessageSequence amsCurrent,
            PD_Spec_Revision specRev)
        {
            try
            {
                // Element 1 of a Source_Capabilities AMS is expected to be the tester's
                // request. Only a Request there is validated further.
                if (amsCurrent != null && amsCurrent.m_AMSName == AMSName.Source_Capabilities)
                {
                    int AmsForMsgIndex = amsCurrent.ExpAMS.AmsElement[1].ObtainedPDMsgIndex;
                    PDMessage reqmsg = m_ObjConfigHelper.StrmServ.ObjCClinestreamer_PortA.TotalmsgList[AmsForMsgIndex];

                    if (reqmsg != null && reqmsg.msgType == MsgType.Request)
                    {
                        // Validates the DUT's response to this Request into Assertion_3; the
                        // status passed in may be changed through the ref, and that status is what
                        // the method returns.
                        objPowerHelper.ValidateReqResponse(Assertion_3, Assertion_3, amsCurrent, reqmsg,
                                objCurrentIterationDetails,
                                ref SourceCapComparisionStatus, true);
                    }
                    else
                    {
                        // Element 1 is not a Request, so #3 fails.
                        Assertion_3.UpdateTestResult(TestResult.Fail); 
                        Assertion_3.UpdateTestDesc($"Check the {MsgType.Reject.DeclaredName()} message in the capture and confirm the failure");
                    }
                }
                else
                {
                    // No Source_Capabilities AMS was found for the message, so #3 is NA rather
                    // than Fail.
                    Assertion_3.UpdateTestResult(TestResult.NA); 
                    Assertion_3.UpdateTestDesc($"Check the {AMSName.Source_Capabilities.DeclaredName()} message in the capture and confirm the failure");
                }
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }

            // Returns the caller's status unchanged unless ValidateReqResponse changed it.
            return SourceCapComparisionStatus;
        }


        /// <summary>
        /// Update the validation result and message .
        /// </summary>
        public override void UpdateCommonTestDesc()
        {
            // Sets all five assertions to Pass; if this is called before the validation methods,
            // any assertion those paths never touch keeps this Pass.
            Assertion_1.UpdateTestResult(TestResult.Pass);
            Assertion_2.UpdateTestResult(TestResult.Pass);
            Assertion_3.UpdateTestResult(TestResult.Pass);
            Assertion_4.UpdateTestResult(TestResult.Pass);
            Assertion_5.UpdateTestResult(TestResult.Pass);
        }

        /// <summary>
        /// Add common results to main result 
        /// </summary>
        public override void AddTesttoMain()
        {
            // Each assertion is added as a sub-test and its description is passed to
            // ValidationResult.UpdateTestDesc, in order #1 to #5.
            ValidationResult.AddTest(Assertion_1);
            ValidationResult.UpdateTestDesc(Assertion_1.TestDesc);
            ValidationResult.AddTest(Assertion_2);
            ValidationResult.UpdateTestDesc(Assertion_2.TestDesc);
            ValidationResult.AddTest(Assertion_3);
            ValidationResult.UpdateTestDesc(Assertion_3.TestDesc);
            ValidationResult.AddTest(Assertion_4);
            ValidationResult.UpdateTestDesc(Assertion_4.TestDesc);
            ValidationResult.AddTest(Assertion_5);
            ValidationResult.UpdateTestDesc(Assertion_5.TestDesc);

        }

    }
}
