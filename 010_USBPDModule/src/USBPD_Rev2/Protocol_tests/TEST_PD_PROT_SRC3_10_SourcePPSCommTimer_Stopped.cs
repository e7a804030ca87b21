/*
 * Checks that a USB PD source under test keeps its PPS communication timer rules. It looks at the
 * trace captured from port A for three things: a hard reset after a programmable (APDO) request,
 * the DUT's reply to a second request together with PS_RDY timing, and a second hard reset.
 * PreConfigure first checks that the source capabilities hold a PPS APDO. Configure either leaves
 * setup to the base class (firmware path) or builds the APDO request, the tester fields and the
 * after-PDC firmware messages. On the firmware path, Validate loops over every supported PD mode
 * and runs the checks for each mode's slice of the trace. The outcome of the hard-reset check
 * decides whether the second-request checks run at all. Along the way the checks add entries to
 * the shared helper IgnoreList.
 */
using System;
using System.Collections.Generic;
using SelvaDex;
using TestCaseHelper;
using AppFrameWork;
using NorveVo;
using NorveVo.AMS_validation;
using BeltaRex;



namespace USB_PDModule.USBPD_Rev2.Protocol_tests
{
    /// <summary>
    /// A test case with six numbered checks. Each check writes its outcome into its own
    /// PDTestResult object, and those objects are grouped under one result for each PD mode.
    /// </summary>
    class TEST_PD_PROT_SRC3_10_SourcePPSCommTimer_Stopped : USBPD_2_TestCase
    { 
        public override SupportedPDMode m_SupportedPDVersion {get; set;}

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="objtstCaseDetails"></param>
        /// <param name="tstrUtil"></param>
        /// <param name="valHelper"></param>
        public TEST_PD_PROT_SRC3_10_SourcePPSCommTimer_Stopped(TestCaseDetails objtstCaseDetails, USBPDConfigHelper tstrUtil, PDValidationHelper valHelper)
            : base(objtstCaseDetails, tstrUtil, valHelper)
        {
            // Sets the PD mode to PD2_PD3 in the constructor, which overrides the abstract
            // property for this test.
            m_SupportedPDVersion = SupportedPDMode.PD2_PD3;
            // The firmware-implementation flag is read once here. Configure and Validate use it
            // later to choose between the base-only setup and the per-mode firmware validation.
            IsFWImple = FWAppObj.FWHost.PDMCurrentTestFWImpl;
        }

        /// <summary>
        /// The firmware branch always returns true and ignores what base.Configure returns. The
        /// other branch returns the base result, but only after it has set up the request, the
        /// tester fields and the message group. Any exception turns the result into false.
        /// </summary>
        public override bool Configure()
        {
            bool Valid = true;
            try 
            {
                if (IsFWImple)
                {
                    Valid = true;
                    base.Configure();
                }
                else
                {
                    RequestMessage msgObj = new RequestMessage(false);
                    // Builds the request from the APDO at m_ObjConfHelp.APDOIndex. The other
                    // arguments are the literal values and flags shown, passed through unchanged.
                    msgObj.AddProgramRequestDataObj(20, 200, (uint)m_ObjConfHelp.APDOIndex, false, true, false, false, false);

                    // Stores the request on the shared config helper, so setup code that runs
                    // later sends this APDO request.
                    m_ObjConfHelp.ReqMsg = msgObj;
                    //Set hard reset not required
                    TesterFields_Validation field = new TesterFields_Validation(0, m_ObjConfHelp.m_iDualRolePower, 0);
                    m_ObjPD2Helper.UpdateTesterField_BU_Validation(field);
                    // This runs before base.Configure, so the after-PDC group already holds the
                    // PPS status read and the cable VDM messages when the base setup runs.
                    ConstructAfterPDCMessageGroup();
                    Valid = base.Configure();
                }
            }
            catch (Exception ex)
            {
                Valid = false;
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }

            return Valid;
        }


        /// <summary>
        /// Reads the PDO status of UUT.
        /// If PPS profile exists then Valid.
        /// </summary>
        /// <returns>bool type value whether pre configure is done or not</returns>
        public override bool PreConfigure()
        {
            // Starts as false, so an exception during the lookup reports "not ready" with no
            // result text set.
            bool Valid = false;
            try
            {
                // Takes the first source profile that is both Programmable and an APDO. One such
                // profile is enough to make the test applicable.
                PowerProfile appPpsProf = m_ObjPD2Helper.srcPowProf_DUT.Find(x => x.supplyType == PowerSupplyType.Programmable && x.PrgPwrSupplyType == ProgrammablePowerSupplyType.APDO);

                if (appPpsProf == null)
                {
                    Valid = false;
                    // Tells two failures apart. A non-empty capability list with no APDO means the
                    // test does not apply (NotApplicable). An empty list means the capabilities
                    // were never captured, so the run is aborted and should be repeated.
                    if ((m_ObjPD2Helper.srcPowProf_DUT.Count > 0))
                    {
                        ObjTestCaseDetails.TestResultObject.UpdateTestResult(AppFrameWork.TestResult.NotApplicable);
                        ObjTestCaseDetails.TestResultObject.UpdateTestDesc(string.Format("{0} does not support PPS APDO in Source Caps", OriginType.UUT.DeclaredName()));
                    }
                    else
                    {
                        ObjTestCaseDetails.TestResultObject.UpdateTestResult(AppFrameWork.TestResult.Abort);
                        ObjTestCaseDetails.TestResultObject.UpdateTestDesc(string.Format("{0} failed to capture {1} Source Caps, re-run the test", OriginType.AppframeWork.DeclaredName(), OriginType.UUT.DeclaredName()));
                    }
                }
                else 
                {
                    Valid = true;
                    // The result of base.PreConfigure is not used; once an APDO has been found,
                    // this method returns true.
                    base.PreConfigure();    
                }
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }

            return Valid;
        }

        #region "NOFWCFGITS"
        /// <summary>
        /// Looks for the second Request/GoodCRC sequence between the two AMS indices given. Element
        /// 0 of that sequence is the tester's request, element 1 is the DUT's reply, and element 2
        /// is later read as PS_RDY. Checks s2 to s6 are then set from the reply type.
        /// </summary>
        public void ValidateSecondRequestCheck(PDTestResult s2_ReqCheck, PDTestResult s3_ResponseCheck, PDTestResult s4_HardResetCheck, PDTestResult s5_ResponseCheck, PDTestResult s6_PS_RdyCheck, int iStIndex, int iSpIndex)
        {
            try
            {
                // Describes a search for a fixed SOP Request-with-GoodCRC sequence in the AMS
                // range iStIndex..iSpIndex. The two false flags are passed through as shown.
                GetDesiredAMS_Param later_Param = new GetDesiredAMS_Param(iStIndex, iSpIndex, AMSName.SOP_RequestMessageAndGoodCRCResponse_Fixed, SelvaDex.SOP_TYPE.SOP, false, false);
                AtomicMessageSequence reqAMS = m_ObjPD2Helper.GetDesiredAMS(later_Param);
                // The full port A message list. PS_RdyValidation and the wait-message search both
                // scan it.
                List<PDMessage> msglist = m_ObjConfHelp.StrmServ.ObjCClinestreamer_PortA.TotalmsgList;
                if (reqAMS != null)
                {
                    s2_ReqCheck.UpdateTestDesc("Tester send the second Request message ");
                    s2_ReqCheck.UpdateTestResult(TestResult.Pass);
                    // The obtained message index is used directly as a position in TotalmsgList.
                    // This relies on the two matching for every captured message.
                    int i_DUT_Request = reqAMS.ExpAMS.AmsElement[0].ObtainedPDMsgIndex;
                    PDMessage DUT_Request = m_ObjConfHelp.StrmServ.ObjCClinestreamer_PortA.TotalmsgList[i_DUT_Request];
                    // Element 1 is read only when the sequence completed as Pass. Any other status
                    // fails checks s3 to s6 together.
                    if (reqAMS.AMSCompletionStatus == AMSStatus.Pass)
                    {
                        int ReceivedMessageGlobalIndex = reqAMS.ExpAMS.AmsElement[1].ObtainedPDMsgIndex;
                        PDMessage ReceivedMessageType = m_ObjConfHelp.StrmServ.ObjCClinestreamer_PortA.TotalmsgList[ReceivedMessageGlobalIndex];
                        // Only Accept, Reject and Not_Supported count as valid replies. Any other
                        // type fails s3, s4 and s5, and s6 copies s2's result, which is already
                        // Pass at this point.
                        if (ReceivedMessageType.msgType == MsgType.Accept ||
                            ReceivedMessageType.msgType == MsgType.Reject ||
                            ReceivedMessageType.msgType == MsgType.CommandMessage_SNK_Ctrl_Msg_Not_Supported)
                        {
                            if (ReceivedMessageType.msgType == MsgType.Accept)
                            {
                                s3_ResponseCheck.UpdateTestResult(TestResult.Pass);
                                s3_ResponseCheck.UpdateTestDesc(string.Format("DUT Responds with {0} at Protocol Index {1}", ReceivedMessageType.msgType.DeclaredName(), ReceivedMessageType.ActualGlobalIndex));
                                // If the reply is an Accept, s5 has nothing more to wait for, so
                                // it copies s3's Pass and its description.
                                s5_ResponseCheck.UpdateTestResult(TestResult.Pass);
                                s5_ResponseCheck.UpdateTestDesc(s3_ResponseCheck.TestDesc);
                               

                                    // PS_RDY timing is measured from the end of this Accept.
                                    PS_RdyValidation(reqAMS, msglist, ReceivedMessageType, s6_PS_RdyCheck);
                                // The search for a second hard reset starts at this request
                                // sequence's index and runs to iSpIndex.
                                Validate_SecondHardReset(s4_HardResetCheck, iSpIndex, reqAMS,DUT_Request);
                            }
                            else if (ReceivedMessageType.msgType == MsgType.Reject)
                            {
                                // Reject only earns a Warning on s3. Checks s4, s5 and s6 are
                                // marked Pass with no trace lookup and no description.
                                s3_ResponseCheck.UpdateTestResult(TestResult.Warning);
                                s3_ResponseCheck.UpdateTestDesc(string.Format("DUT Responds with {0} at Protocol Index {1}", ReceivedMessageType.msgType.DeclaredName(), ReceivedMessageType.ActualGlobalIndex));
                                s4_HardResetCheck.UpdateTestResult(TestResult.Pass);
                                s5_ResponseCheck.UpdateTestResult(TestResult.Pass);
                                 s6_PS_RdyCheck.UpdateTestResult(TestResult.Pass);

                                    

                            }
                            else if (ReceivedMessageType.msgType == MsgType.CommandMessage_SNK_Ctrl_Msg_Not_Supported )
                            {
                                s3_ResponseCheck.UpdateTestResult(TestResult.Pass);

                                s3_ResponseCheck.UpdateTestDesc(string.Format("DUT Responds with {0} at Protocol Index {1}", ReceivedMessageType.msgType.DeclaredName(), ReceivedMessageType.ActualGlobalIndex));
                                // ValidateWaitMessage sets this flag through ref. The retry passes
                                // only when the flag is still false and a non-null Accept comes
                                // back.
                                bool bCtsWaitCount = false;
                                AMSName WaitSequence = AMSName.SOP_RequestMessageAndGoodCRCResponse_Fixed;
                                    
                                    // Searches the same range again for a later Request sequence
                                    // and returns the reply message. The final true and 1 are
                                    // passed through as shown.
                                    PDMessage MsgforTimeValidation = m_ObjPD2Helper.ValidateWaitMessage(msglist, iStIndex, iSpIndex, WaitSequence, ref bCtsWaitCount, true, 1);
                               if (MsgforTimeValidation != null && !bCtsWaitCount && MsgforTimeValidation.msgType==MsgType.Accept)
                                {
                                       


                                    // Success needs all three: a message was found, the wait flag
                                    // is clear, and the message is an Accept.
                                    s5_ResponseCheck.UpdateTestResult(TestResult.Pass);
                                    s5_ResponseCheck.UpdateTestDesc(string.Format("DUT responds with {0} within {1} Retry Count", MsgforTimeValidation.msgType.DeclaredName(),
                                             PDSpecLimits.nCtsWaitCount));


                                    //Check for Ps Rdy Message
                                    
                                PS_RdyValidation(reqAMS, msglist, ReceivedMessageType, s6_PS_RdyCheck);

                                // The PS_RDY call just before this, and this hard-reset search,
                                // reuse the first reply and the first request sequence, not the
                                // later Accept. So PS_RDY timing is measured from the end of the
                                // Not_Supported message.
                                Validate_SecondHardReset(s4_HardResetCheck, iSpIndex, reqAMS,DUT_Request);
                                }

                                    else
                                {
                                    // When the retry fails, only s5 is updated. Checks s4 and s6
                                    // keep whatever state they had before this method ran.
                                    s5_ResponseCheck.UpdateTestResult(TestResult.Fail);
                                    s5_ResponseCheck.UpdateTestDesc(string.Format("DUT failed to responds with {0} within {1} Retries", MsgType.Accept.DeclaredName(), PDSpecLimits.nCtsWaitCount));
                                }
                            }
                            
                        }
                        else
                        {
                            // The reply type is not one of the three accepted ones. Check s3 gets
                            // no description; only the results are set.
                            s3_ResponseCheck.UpdateTestResult(TestResult.Fail);
                            s4_HardResetCheck.UpdateTestResult(TestResult.Fail);
                            s5_ResponseCheck.UpdateTestResult(TestResult.Fail);
                            s6_PS_RdyCheck.UpdateTestResult(s2_ReqCheck.TestResult);
                        }
                    }
                    else
                    {
                        // The sequence was found but did not complete, so the DUT reply cannot be
                        // read and every later check fails.
                        s3_ResponseCheck.UpdateTestDesc("Check the UUT response for the Fixed PDO request");
                        s3_ResponseCheck.UpdateTestResult(TestResult.Fail);
                        s4_HardResetCheck.UpdateTestResult(TestResult.Fail);
                        s5_ResponseCheck.UpdateTestResult(TestResult.Fail);
                        s6_PS_RdyCheck.UpdateTestResult(TestResult.Fail);
                    }
                }
                else
                {
                    // No second request was found in the range, so s2 and every check that depends
                    // on it fail.
                    s2_ReqCheck.UpdateTestDesc("Tester cannot send the second Request message at tPPSRequest max ");
                    s2_ReqCheck.UpdateTestResult(TestResult.Fail);
                    s3_ResponseCheck.UpdateTestResult(TestResult.Fail);
                    s4_HardResetCheck.UpdateTestResult(TestResult.Fail);
                    s5_ResponseCheck.UpdateTestResult(TestResult.Fail);
                    s6_PS_RdyCheck.UpdateTestResult(TestResult.Fail);
                }

            }
            catch (Exception ex)
            {
                // Exceptions are only logged. Checks that were not yet updated keep their earlier
                // state.
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
        }

        /// <summary>
        /// Finds an SOP hard reset after the given request sequence. If one exists, it checks the
        /// time from the request to that hard reset. If none exists, s4 passes.
        /// </summary>
        private void Validate_SecondHardReset(PDTestResult s4_HardResetCheck, int iSpIndex, AtomicMessageSequence amsCurrent, PDMessage reqMSg)
        {
            GetDesiredAMS_Param later_Param = new GetDesiredAMS_Param(amsCurrent.AmsIndex, iSpIndex, AMSName.SOP_HardReset, SOP_TYPE.SOP);
            AtomicMessageSequence HardReset = m_ObjPD2Helper.GetDesiredAMS(later_Param);
            if (HardReset != null)
            {
                // Uses the first obtained message index of the hard reset element, unlike the
                // request lookups above, which use ObtainedPDMsgIndex.
                int i_HardReset = HardReset.ExpAMS.AmsElement[0].FirstObtainedPDMsgIndex;
                PDMessage HardResetMSg = m_ObjConfHelp.StrmServ.ObjCClinestreamer_PortA.TotalmsgList[i_HardReset];

                // Registers periodic VDM Attention messages from the hard reset index onward on
                // the shared IgnoreList. The registration happens before ValidateTimeDiff runs.
                ComValIgnMod currVdm = new ComValIgnMod(i_HardReset, false, SelvaDex.CommonValTypeEn.Msg_Type, false, null, false, AMSName.SOP_VDM_ATTENTION_Periodic, MsgType.VDM, SelvaDex.VDM_CMD.Attention, SelvaDex.VDM_CMD_Type.Initiator);
                m_ObjPD2Helper.IgnoreList.Add(currVdm);

                // The allowed upper bound is tPPSTimeoutMax plus 15, in whatever units
                // PDSpecLimits uses. The lower bound passed below is 0.
                double waitMaxTime = PDSpecLimits.tPPSTimeoutMax + 15;
                // The time check compares the request message against the hard reset message and
                // writes its result into s4.
                m_ObjPD2Helper.ValidateTimeDiff(s4_HardResetCheck, reqMSg, HardResetMSg, 0, waitMaxTime, true, "DUT initiated HardReset message");

            }
            else
            {
                s4_HardResetCheck.UpdateTestResult(TestResult.Pass);
                s4_HardResetCheck.UpdateTestDesc("No HardReset message found");
            }
        }
        #endregion "NOFWCFGITS"

        #region "CETFIRMWARECFG"

        /// <summary>
        /// Firmware-configuration version of the second-request check. It finds the sequence by
        /// check ID within the current mode's iteration, not by explicit indices, and reads message
        /// lists and AMS ranges from objCurentIterationDetail.
        /// </summary>
        public void ValidateSecondRequestCheckFwCfg(PDTestResult s2_ReqCheck, PDTestResult s3_ResponseCheck, PDTestResult s4_HardResetCheck, PDTestResult s5_ResponseCheck, PDTestResult s6_PS_RdyCheck, CurrentIterationDetails objCurentIterationDetail)
        {
            try
            {
                // The check ID 2 passed to FindAMSForCheckID is one of the step IDs ("1,2") that
                // PreVal registers for each mode.
                int tppsid = 2;
                int iStIndex = 0;
                int iSpIndex = 0;
                // FindAMSForCheckID fills iStIndex and iSpIndex through out. The later calls in
                // this method take their range from objCurentIterationDetail.
                AtomicMessageSequence reqAMS = m_ObjPD2Helper.FindAMSForCheckID(s2_ReqCheck, tppsid, objCurentIterationDetail, out iStIndex, out iSpIndex);
                if (reqAMS != null)
                {
                    s2_ReqCheck.UpdateTestDesc("Tester send the second Request message ");
                    s2_ReqCheck.UpdateTestResult(TestResult.Pass);
                    int i_DUT_Request = reqAMS.ExpAMS.AmsElement[0].ObtainedPDMsgIndex;
                    PDMessage DUT_Request = m_ObjConfHelp.StrmServ.ObjCClinestreamer_PortA.TotalmsgList[i_DUT_Request];
                    if (reqAMS.AMSCompletionStatus == AMSStatus.Pass)
                    {
                        int ReceivedMessageGlobalIndex = reqAMS.ExpAMS.AmsElement[1].ObtainedPDMsgIndex;
                        PDMessage ReceivedMessageType = m_ObjConfHelp.StrmServ.ObjCClinestreamer_PortA.TotalmsgList[ReceivedMessageGlobalIndex];
                        if (ReceivedMessageType.msgType == MsgType.Accept ||
                            ReceivedMessageType.msgType == MsgType.Reject ||
                            ReceivedMessageType.msgType == MsgType.CommandMessage_SNK_Ctrl_Msg_Not_Supported)
                        {
                            if (ReceivedMessageType.msgType == MsgType.Accept)
                            {
                                s3_ResponseCheck.UpdateTestResult(TestResult.Pass);
                                // This description shows the element's obtained index, whereas the
                                // non-firmware version shows the message's ActualGlobalIndex.
                                s3_ResponseCheck.UpdateTestDesc(string.Format("DUT Responds with {0} at Protocol Index {1}", ReceivedMessageType.msgType.DeclaredName(), ReceivedMessageGlobalIndex));
                                s5_ResponseCheck.UpdateTestResult(TestResult.Pass);
                                s5_ResponseCheck.UpdateTestDesc(s3_ResponseCheck.TestDesc);
                                // This path calls the helper's PS_RdyValidation on m_ObjPD2Helper,
                                // not the private one in this class, and passes the mode's message
                                // list.
                                m_ObjPD2Helper.PS_RdyValidation(reqAMS, objCurentIterationDetail.msgList, ReceivedMessageType, s6_PS_RdyCheck);
                                // Uses the mode's stop AMS index as the end of the hard-reset
                                // search window.
                                Validate_SecondHardReset(s4_HardResetCheck, objCurentIterationDetail.iSPAmsList, reqAMS, DUT_Request);
                            }
                            else if (ReceivedMessageType.msgType == MsgType.Reject)
                            {
                                s3_ResponseCheck.UpdateTestResult(TestResult.Warning);
                                s3_ResponseCheck.UpdateTestDesc(string.Format("DUT Responds with {0} at Protocol Index {1}", ReceivedMessageType.msgType.DeclaredName(), ReceivedMessageGlobalIndex));
                                s4_HardResetCheck.UpdateTestResult(TestResult.Pass);
                                s5_ResponseCheck.UpdateTestResult(TestResult.Pass);
                                s6_PS_RdyCheck.UpdateTestResult(TestResult.Pass);
                                


                            }
                            else if (ReceivedMessageType.msgType == MsgType.CommandMessage_SNK_Ctrl_Msg_Not_Supported)
                            {
                                s3_ResponseCheck.UpdateTestResult(TestResult.Pass);

                                s3_ResponseCheck.UpdateTestDesc(string.Format("DUT Responds with {0} at Protocol Index {1}", ReceivedMessageType.msgType.DeclaredName(), ReceivedMessageGlobalIndex));
                                bool bCtsWaitCount = false;
                                AMSName WaitSequence = AMSName.SOP_RequestMessageAndGoodCRCResponse_Fixed;
                                // The retry search covers only the current mode's AMS range,
                                // iStAmsList..iSPAmsList.
                                PDMessage MsgforTimeValidation = m_ObjPD2Helper.ValidateWaitMessage(objCurentIterationDetail.msgList,objCurentIterationDetail.iStAmsList,objCurentIterationDetail.iSPAmsList, WaitSequence, ref bCtsWaitCount, true, 1);
                                if (MsgforTimeValidation != null && !bCtsWaitCount && MsgforTimeValidation.msgType == MsgType.Accept)
                                {

                                    s5_ResponseCheck.UpdateTestResult(TestResult.Pass);
                                    s5_ResponseCheck.UpdateTestDesc(string.Format("DUT responds with {0} within {1} Retry Count", MsgforTimeValidation.msgType.DeclaredName(),
                                            PDSpecLimits.nCtsWaitCount));


                                    //Check for Ps Rdy Message
                                        m_ObjPD2Helper.PS_RdyValidation(reqAMS, objCurentIterationDetail.msgList, ReceivedMessageType, s6_PS_RdyCheck);
                                        // Like the non-firmware path, this reuses the first reply
                                        // and request sequence as the reference for PS_RDY and
                                        // hard-reset timing.
                                        Validate_SecondHardReset(s4_HardResetCheck, objCurentIterationDetail.iSPAmsList, reqAMS, DUT_Request);
                                }

                                else
                                {
                                        s5_ResponseCheck.UpdateTestResult(TestResult.Fail);
                                        s5_ResponseCheck.UpdateTestDesc(string.Format("DUT failed to responds with {0} within {1} Retries", MsgType.Accept.DeclaredName(), PDSpecLimits.nCtsWaitCount));
                                    
                                }
                            }

                        }
                        else
                        {
                            s3_ResponseCheck.UpdateTestResult(TestResult.Fail);
                            s4_HardResetCheck.UpdateTestResult(TestResult.Fail);
                            s5_ResponseCheck.UpdateTestResult(TestResult.Fail);
                            // Check s6 copies s2's result, which is Pass by this point.
                            s6_PS_RdyCheck.UpdateTestResult(s2_ReqCheck.TestResult);
                        }
                    }
                    else
                    {
                        s3_ResponseCheck.UpdateTestDesc("Check the UUT response for the Fixed PDO request");
                        s3_ResponseCheck.UpdateTestResult(TestResult.Fail);
                        s4_HardResetCheck.UpdateTestResult(TestResult.Fail);
                        s5_ResponseCheck.UpdateTestResult(TestResult.Fail);
                        s6_PS_RdyCheck.UpdateTestResult(TestResult.Fail);
                    }
                }
                else
                {
                    // Without the second request, none of the response, hard-reset or PS_RDY
                    // checks can be evaluated, so all of them fail.
                    s2_ReqCheck.UpdateTestDesc("Tester cannot send the second Request message at tPPSRequest max ");
                    s2_ReqCheck.UpdateTestResult(TestResult.Fail);
                    s3_ResponseCheck.UpdateTestResult(TestResult.Fail);
                    s4_HardResetCheck.UpdateTestResult(TestResult.Fail);
                    s5_ResponseCheck.UpdateTestResult(TestResult.Fail);
                    s6_PS_RdyCheck.UpdateTestResult(TestResult.Fail);
                }

            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
        }

        #endregion "CETFIRMWARECFG"
        /// <summary>
        /// Validates hard reset sent by UUT.
        /// </summary>
        /// <param name="s1_ObjtestCase"></param>
        /// <param name="iStIndex"></param>
        /// <param name="iSpIndex"></param>
        /// <returns></returns>
		#region "NOFWCFGITS"
        public bool Validate_HardReset(PDTestResult s1_ObjtestCase, int iStIndex, int iSpIndex)
        {
            // Returns true only when no hard reset is found. A hard reset that is found leaves
            // this false even after ValidateHardReset has scored s1, so callers treat it as the
            // path with no second request.
            bool Valid = false;
            try
            {
                List<AtomicMessageSequence> AMSList = m_ObjConfHelp.StrmServ.GetAMSList_PortA;
                AtomicMessageSequence immediateAMSSeq = null;
                // May return null after marking s1 as Abort. Reading AmsIndex on the next line
                // then throws, the catch logs it, and the method returns false.
                immediateAMSSeq = GetImmediateAMSAfterTestProcSt(s1_ObjtestCase, AMSList, immediateAMSSeq);
                // Looks for a hard reset between iStIndex and the first control-message sequence
                // after the Test_Procedure_Start marker.
                GetDesiredAMS_Param later_Param = new GetDesiredAMS_Param(iStIndex, immediateAMSSeq.AmsIndex, AMSName.SOP_HardReset, SOP_TYPE.SOP);
                AtomicMessageSequence hardreset_AMS = m_ObjPD2Helper.GetDesiredAMS(later_Param);
                if (hardreset_AMS != null)
                {
                    int i_DUT_Request = hardreset_AMS.ExpAMS.AmsElement[0].ObtainedPDMsgIndex;
                    PDMessage DUT_Request = m_ObjConfHelp.StrmServ.ObjCClinestreamer_PortA.TotalmsgList[i_DUT_Request];
                    PDMessage sentReqMsg = null;
                    // Walks back from the hard reset to the nearest earlier Request. Starting at
                    // 5, for example, it checks positions 4, 3, 2, 1 and 0, then stops.
                    for (int reqIndex = i_DUT_Request; reqIndex > 0; reqIndex--)
                    {
                        if (m_ObjConfHelp.StrmServ.ObjCClinestreamer_PortA.TotalmsgList[reqIndex - 1].msgType == MsgType.DataMessage_Request)
                        {
                            sentReqMsg = m_ObjConfHelp.StrmServ.ObjCClinestreamer_PortA.TotalmsgList[reqIndex - 1]; //Sent req
                            break;
                        }
                    }

                    // Aborts when no Request comes before the hard reset, because there is no
                    // reference point for the timing check.
                    if (sentReqMsg == null)
                    {
                        s1_ObjtestCase.UpdateTestDesc("Tester failed to send request message");
                        s1_ObjtestCase.UpdateTestResult(AppFrameWork.TestResult.Abort);
                        return Valid = false;
                    }
                    // The helper checks the gap between the request and the hard reset against the
                    // window 0 to 10000 and writes the outcome into s1.
                    m_ObjPD2Helper.ValidateHardReset(s1_ObjtestCase, sentReqMsg, DUT_Request, 0, 10000, "DUT initiated HardReset message");
                }

                else
                {
                    // No hard reset in the window counts as a pass and lets the caller go on to
                    // the second-request checks.
                    Valid = true;
                    s1_ObjtestCase.UpdateTestResult(AppFrameWork.TestResult.Pass);
                    s1_ObjtestCase.UpdateTestDesc("No HardReset message found");
                }
            }
            catch (Exception ex)
            {   
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }

            return Valid;
        }
        #endregion "NOFWCFGITS"

        #region "CETFIRMWARECFG"
        /// <summary>
        /// Validates hard reset sent by UUT.
        /// </summary>
        /// <param name="s1_ObjtestCase"></param>
        /// <param name="objCurentIterationDetail"></param>
        /// <returns></returns>
        public bool Validate_HardResetFwCfg(PDTestResult s1_ObjtestCase, CurrentIterationDetails objCurentIterationDetail)
        {
            // Same return rule as Validate_HardReset: true only when no hard reset is found, false
            // on abort, on a hard reset, or on an exception.
            bool Valid = false;
            try
            {

                AtomicMessageSequence immediateAMSSeq = null;
                // Searches for the first control message after the marker in the mode's AMS list.
                // A null result throws on the next line and ends in the catch.
                immediateAMSSeq = GetImmediateAMSAfterTestProcSt(s1_ObjtestCase, objCurentIterationDetail.amsList, immediateAMSSeq);
                GetDesiredAMS_Param later_Param = new GetDesiredAMS_Param(objCurentIterationDetail.iStAmsList, immediateAMSSeq.AmsIndex, AMSName.SOP_HardReset, SOP_TYPE.SOP);
                AtomicMessageSequence hardreset_AMS = m_ObjPD2Helper.GetDesiredAMS(later_Param);
                if (hardreset_AMS != null)
                {
                    // Uses FirstObtainedPDMsgIndex here, where the non-firmware variant reads
                    // ObtainedPDMsgIndex.
                    int i_DUT_Request = hardreset_AMS.ExpAMS.AmsElement[0].FirstObtainedPDMsgIndex;
                    PDMessage DUT_Request = m_ObjConfHelp.StrmServ.ObjCClinestreamer_PortA.TotalmsgList[i_DUT_Request];
                    // Registers periodic VDM Attention messages from the hard reset onward on the
                    // IgnoreList before the hard-reset timing is checked.
                    ComValIgnMod currVdm = new ComValIgnMod(i_DUT_Request, false, CommonValTypeEn.Msg_Type, false, null, false, AMSName.SOP_VDM_ATTENTION_Periodic, MsgType.VDM,SelvaDex.VDM_CMD.Attention, SelvaDex.VDM_CMD_Type.Initiator);
                    m_ObjPD2Helper.IgnoreList.Add(currVdm);
                    PDMessage sentReqMsg = null;
                    // Same backward scan as in the non-firmware variant. It stops at the first
                    // Request found and can reach position 0.
                    for (int reqIndex = i_DUT_Request; reqIndex > 0; reqIndex--)
                    {
                        if (m_ObjConfHelp.StrmServ.ObjCClinestreamer_PortA.TotalmsgList[reqIndex - 1].msgType == MsgType.DataMessage_Request)
                        {
                            sentReqMsg = m_ObjConfHelp.StrmServ.ObjCClinestreamer_PortA.TotalmsgList[reqIndex - 1]; //Sent req
                            break;
                        }
                    }

                    if (sentReqMsg == null)
                    {
                        s1_ObjtestCase.UpdateTestDesc("Tester failed to send request message");
                        s1_ObjtestCase.UpdateTestResult(AppFrameWork.TestResult.Abort);
                        return Valid = false;
                    }
                    // The hard-reset outcome goes into s1 only. The method still returns false, so
                    // the caller skips the second-request checks.
                    m_ObjPD2Helper.ValidateHardReset(s1_ObjtestCase, sentReqMsg, DUT_Request, 0, 10000, "DUT initiated HardReset message");
                }

                else
                {
                    Valid = true;
                    s1_ObjtestCase.UpdateTestResult(AppFrameWork.TestResult.Pass);
                    s1_ObjtestCase.UpdateTestDesc("No HardReset message found");
                }
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }

            return Valid;
        }
        #endregion "CETFIRMWARECFG"
        /// <summary>
        /// Takes PS_RDY from element 2 of the request sequence and passes s6 when it starts no
        /// later than tPSTransition_min_ms after the end of the reply.
        /// </summary>
        private void PS_RdyValidation(AtomicMessageSequence Request, List<PDMessage> msglist, PDMessage DUT_Accept, PDTestResult s6_ObjTestCase)
        {
            try
            {
                PDMessage PS_RDY = null;
                // If the sequence has fewer than three elements, this index access throws. The
                // catch logs it and s6 is left unchanged.
                int i_PS_RdyMessageGlobalIndex = Request.ExpAMS.AmsElement[2].ObtainedPDMsgIndex;
                PS_RDY = m_ObjConfHelp.StrmServ.ObjCClinestreamer_PortA.GetMessageFromTotallist(i_PS_RdyMessageGlobalIndex); //4 index (PS_Ready)

                if (PS_RDY != null)
                {
                    // The gap is PS_RDY start minus reply stop, in seconds, then scaled to
                    // milliseconds. For example, a stop at 1.000 and a start at 1.004 give 4 ms.
                    double MinValidTime = (PS_RDY.dStartTime - DUT_Accept.dStopTime) ;
                    MinValidTime *= 1000;
                    // A negative gap (PS_RDY starts before the reply ends) fails, as does any gap
                    // above tPSTransition_min_ms. Both ends of the range are inclusive.
                    if (MinValidTime >= 0 && MinValidTime <= PDSpecLimits.tPSTransition_min_ms)
                    {
                        s6_ObjTestCase.UpdateTestResult(TestResult.Pass);
                        // The "##.##" format prints at most two decimals, so 4.256 ms is shown as
                        // 4.26.
                        s6_ObjTestCase.UpdateTestDesc(string.Format("DUT initiated PS_RDY within tPSTransition min Expected:{0}ms Obtained:{1}ms", PDSpecLimits.tPSTransition_min_ms, MinValidTime.ToString("##.##")));
                    }
                    else
                    {
                        s6_ObjTestCase.UpdateTestDesc(string.Format("DUT failed to initiate PS_RDY within tPSTransition min Expected:{0}ms Obtained:{1}ms", PDSpecLimits.tPSTransition_min_ms, MinValidTime.ToString("##.##")));
                        s6_ObjTestCase.UpdateTestResult(TestResult.Fail);
                    }
                }
                else
                {
                    // If no message sits at the PS_RDY index, s6 fails.
                    s6_ObjTestCase.UpdateTestResult(TestResult.Fail);
                    s6_ObjTestCase.UpdateTestDesc("DUT failed to initiate PS_RDY");
                }
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
        }

        /// <summary>
        /// Validate
        /// </summary>
        /// <returns>PDTestResult</returns>
		#region "NOFWCFGITS"
		 
        public override PDTestResult Validate()
        {
            // The top-level result for the whole run. Per-mode results are added under it only on
            // the firmware path.
            PDTestResult baseTestResult = new PDTestResult("PD3 Mode");
            try
            {
                if (IsFWImple)
                {
                    // On the firmware path, the packet read wait is raised to 12 seconds and step
                    // IDs are registered before base.Validate reads the trace.
                    m_ObjConfHelp.PacketReadWaitTimer_Sec = 12;
                    PreVal();
                }
                base.Validate();
                // If the assertion check reports a problem, this returns at once with whatever
                // that check wrote into baseTestResult.
                if (m_ObjPD2Helper.Check_PC_CP_Assertion(baseTestResult)) return baseTestResult;
                
                
                if (IsFWImple)
                {

                    // The per-mode checks run only when firmware implementation is on. Otherwise
                    // Validate returns after base.Validate with no sub-results added here.
                    ValidationChanges_FirmwareConfig(baseTestResult);
                }
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
            return baseTestResult;
        }

		#endregion "NOFWCFGITS"
        #region CERFIRMWARECFG TESTCASE_VALIDATION_CHANGES
        #region "CETFIRMWARECFG"
        /// <summary>
        /// Validations changes for firmware config
        /// </summary>
        /// <param name="baseTestResult"></param>
        private void ValidationChanges_FirmwareConfig(PDTestResult baseTestResult)
        {
            try
            {
                // The loop reads modes by keys 0 to Count-1. A mode dictionary whose keys are not
                // contiguous from 0 throws here, and the catch stops the remaining modes.
                Dictionary<int, PDModeDetails> dictDutAbleModes = m_ObjPD2Helper.m_SupportedPDModes_Details.DictPDModeIndex;
                for (int i = 0; i < dictDutAbleModes.Count; i++)
                {
                    PDTestResult rev3Src = new PDTestResult("PD3 Mode");
                    rev3Src.TestName = dictDutAbleModes[i].TestConditionName;
                    // The full lists are read again for each mode. Each mode's slice is defined
                    // only by the start and stop indices computed next.
                    List<AtomicMessageSequence> amsList = m_ObjConfHelp.StrmServ.GetAMSList_PortA;
                    List<PDMessage> msgList = m_ObjConfHelp.StrmServ.ObjCClinestreamer_PortA.TotalmsgList;
                    int iStAmsList = -1;
                    int iSPAmsList = -1;
                    // Gets the mode's AMS start and stop indices. These bound every AMS search in
                    // this mode's checks.
                    m_ObjPD2Helper.m_SupportedPDModes_Details.GetAMSStSpInd(i, out iStAmsList, out iSPAmsList, amsList, false);
                    int iStAssrtList;
                    int iSPAssrtList;
                    // Gets the mode's start and stop positions in the message list for assertion
                    // packets.
                    m_ObjPD2Helper.m_SupportedPDModes_Details.GetAssertionPacketStSpInd(i, out iStAssrtList, out iSPAssrtList, msgList, false);
                    // Bundles the lists and both index ranges, so each check in this mode sees
                    // only this mode's part of the trace.
                    CurrentIterationDetails objCurentIterationDetail = new CurrentIterationDetails(msgList, iStAssrtList, iSPAssrtList, amsList, iStAmsList, iSPAmsList);
                    ValidateSrcPPSCommTimerStoppedFwCfg(rev3Src, i, objCurentIterationDetail);
                    // The mode result is added only after the checks have filled it. An exception
                    // inside ValidateSrcPPSCommTimerStoppedFwCfg still leaves an entry for this
                    // mode.
                    baseTestResult.AddTest(rev3Src);
                }
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
        }


        private void ValidateSrcPPSCommTimerStoppedFwCfg(PDTestResult rev3Src, int i, CurrentIterationDetails objCurentIterationDetail)
        {
            try
            {
                // Creates the six checks with IDs #1 to #6. Which of them end up in rev3Src
                // depends on the hard-reset outcome.
                PDTestResult s1_ObjtestCase = new PDTestResult("HardReset Check", "TEST.PD.PROT.SRC3.10#1");
                PDTestResult s2_ReqCheck = new PDTestResult("Validate second request", "TEST.PD.PROT.SRC3.10#2");
                PDTestResult s3_ResponseCheck = new PDTestResult("Validate Response", "TEST.PD.PROT.SRC3.10#3");
                PDTestResult s4_HardResetCheck = new PDTestResult("Second Request", "TEST.PD.PROT.SRC3.10#4");
                PDTestResult s5_ResponseCheck = new PDTestResult("Validate Response", "TEST.PD.PROT.SRC3.10#5");
                PDTestResult s6_PS_RdyCheck = new PDTestResult("PS_Rdy Check", "TEST.PD.PROT.SRC3.10#6");
                Dictionary<int, PDModeDetails> dictDutAbleModes = m_ObjPD2Helper.m_SupportedPDModes_Details.DictPDModeIndex;

                // Adds the Discover Identity VDM to the shared IgnoreList. This runs once per
                // mode, so with several modes the list holds one entry per call.
                ComValIgnMod VDM_REQ = new ComValIgnMod(CommonValTypeEn.VDM_Discover_ID);
                m_ObjPD2Helper.IgnoreList.Add(VDM_REQ);

                PD_Spec_Revision Port_revision = PD_Spec_Revision.release_2_0_V1p1_2023_01;
                // The mode's own revision replaces the starting value, so only the dictionary
                // entry decides the branch below.
                Port_revision = dictDutAbleModes[i].rev;

                // The checks run only when the mode reports a revision other than none. Revision
                // none aborts the mode as invalid.
                if (Port_revision != PD_Spec_Revision.none)
                {
                    // A false result, from a hard reset found, an abort or an exception, takes the
                    // shorter branch.
                    bool res = Validate_HardResetFwCfg(s1_ObjtestCase, objCurentIterationDetail);
                    if (res == false)
                    {
                        // On the shorter branch, s2, s3 and s4 copy s1's result and are added
                        // without any trace search. Checks s5 and s6 are left out of the report.
                        rev3Src.AddTest(s1_ObjtestCase);
                        //Ignore Second request, Response, Hard Reset in this Scenario
                        s2_ReqCheck.UpdateTestResult(s1_ObjtestCase.TestResult);
                        s3_ResponseCheck.UpdateTestResult(s1_ObjtestCase.TestResult);
                        s4_HardResetCheck.UpdateTestResult(s1_ObjtestCase.TestResult);
                        rev3Src.AddTest(s2_ReqCheck);
                        //Ignore PS_Rdy in this Scenario
                        rev3Src.AddTest(s3_ResponseCheck);

                        rev3Src.AddTest(s4_HardResetCheck);

                    }
                    else
                    {
                        // No hard reset was found, so all five later checks are run and added in
                        // order after s1.
                        rev3Src.AddTest(s1_ObjtestCase);
                        ValidateSecondRequestCheckFwCfg(s2_ReqCheck, s3_ResponseCheck, s4_HardResetCheck, s5_ResponseCheck, s6_PS_RdyCheck, objCurentIterationDetail);
                        rev3Src.AddTest(s2_ReqCheck);
                        rev3Src.AddTest(s3_ResponseCheck);
                        rev3Src.AddTest(s4_HardResetCheck);
                        rev3Src.AddTest(s5_ResponseCheck);
                        rev3Src.AddTest(s6_PS_RdyCheck);
                    }
                }
                else
                {
                    rev3Src.UpdateTestDesc("Invalid PD Spec Revision");
                    // Only the mode result itself is marked Abort, and no sub-checks are added for
                    // this mode.
                    rev3Src.UpdateTestResult(TestResult.Abort);
                }

            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
        }

        

        #endregion CERFIRMWARECFG TESTCASE_VALIDATION_CHANGES
        /// <summary>
        /// Registers step IDs "1,2" for every supported mode key. The second-request lookup later
        /// uses check ID 2 to find its sequence.
        /// </summary>
        public void PreVal()
        {
            try
            {
                foreach (KeyValuePair<int, PDModeDetails> item in m_ObjPD2Helper.m_SupportedPDModes_Details.DictPDModeIndex)
                {
                    // Adds one entry per mode key to the step-condition metadata. Any exception is
                    // logged and ends the loop.
                    objPDMTestStepMetaData.pdmTestStepConditions.Add(item.Key, new PDMStepID("1,2"));
                }
            }
            catch (Exception ex)
            {

                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
        }

        /// <summary>
        /// Finds the first message marked Test_Procedure_Start, walks forward to the first Control
        /// message after it, and returns the sequence that holds that message. Callers pass null in
        /// and get null back when any step fails, with s1 marked Abort.
        /// </summary>
        private AtomicMessageSequence GetImmediateAMSAfterTestProcSt(PDTestResult s1_ObjTestCase, List<AtomicMessageSequence> AMSList, AtomicMessageSequence immediateAMSSeq)
        {
            PDMessage PDOMsgSend = null;
            // Matches on the secondary message type. If the marker appears more than once, the
            // first one wins.
            PDOMsgSend = m_ObjConfHelp.StrmServ.ObjCClinestreamer_PortA.TotalmsgList.Find(x => (int)x.msgTypeSec == (int)MsgTypeSec.Test_Procedure_Start);

            if (PDOMsgSend != null)
            {
                // Aborts when the list count is not greater than the marker's global index, since
                // there is then nothing after the marker to examine.
                if (m_ObjConfHelp.StrmServ.ObjCClinestreamer_PortA.TotalmsgList.Count <= PDOMsgSend.ActualGlobalIndex)
                {
                    s1_ObjTestCase.UpdateTestResult(TestResult.Abort);
                    s1_ObjTestCase.UpdateTestDesc(string.Format("Check the packets after the {0} assertion in the protocol trace",
                        MsgTypeSec.Test_Procedure_Start.DeclaredName()));
                }
                else
                {
                    // Starts with the message right after the marker, using its global index as a
                    // list position.
                    PDMessage pdomsg = m_ObjConfHelp.StrmServ.ObjCClinestreamer_PortA.TotalmsgList[PDOMsgSend.ActualGlobalIndex + 1];
                    // The counter only bounds the number of steps. The walk itself moves through
                    // each message's ActualGlobalIndex plus one, stopping at the first Control
                    // message. For example, with the marker at 10, a data message at 11 and a
                    // control message at 12, the result is the sequence for 12.
                    for (int i = pdomsg.ActualGlobalIndex; i < m_ObjConfHelp.StrmServ.ObjCClinestreamer_PortA.TotalmsgList.Count; i++)
                    {
                        if (pdomsg.m_MsgCategory != MsgCatagory.Control)
                        {
                            pdomsg = m_ObjConfHelp.StrmServ.ObjCClinestreamer_PortA.TotalmsgList[pdomsg.ActualGlobalIndex + 1];
                        }
                        else
                            break;
                    }

                    // Maps the control message back to the sequence in the given list that
                    // contains it.
                    immediateAMSSeq = AMSList.GetAMSForMsg(pdomsg.ActualGlobalIndex);
                    if (immediateAMSSeq == null)
                    {
                        s1_ObjTestCase.UpdateTestResult(TestResult.Abort);
                        s1_ObjTestCase.UpdateTestDesc(string.Format("Check the packets after the {0} assertion in the protocol trace",
                            MsgTypeSec.Test_Procedure_Start.DeclaredName()));
                    }
                }
            }
            else
            {
                // Without the marker there is no starting point, so the check aborts.
                s1_ObjTestCase.UpdateTestResult(TestResult.Abort);
                s1_ObjTestCase.UpdateTestDesc(string.Format("Check the {0} assertion and confirm the failure", MsgTypeSec.Test_Procedure_Start.DeclaredName()));
            }
            return immediateAMSSeq;
        }
        
        /// <summary>
        /// Appends a PPS status read and a cable VDM discover to the after-PDC firmware message
        /// group. Tester communication is switched off while the group is built and switched back
        /// on in finally, even after an exception. The method always returns true.
        /// </summary>
        public override bool ConstructAfterPDCMessageGroup()
        {
            bool Valid = true;
            try
            {
                try
                {
                    // Communication stays off until the finally block, covering both
                    // RequestPacketSetting calls.
                    m_ObjConfHelp.m_objPDCtrl.IsTesterCommEn = false;
                    // Messages appended to dummymsggroup.msgList go into the group exposed by
                    // MessageGroup_AfterPDC.
                    FwMsgGrp dummymsggroup = m_ObjConfHelp.MessageGroup_AfterPDC;
                    //Sending the PPSStatus message
                    FwMsgCfg PPSStatusReadMsg = new FwMsgCfg(false, false, SOP_TYPE.NO_SOP);
                    // Fills the shared m_databuffer_PDC for a PPS status read. The buffer contents
                    // have to be copied into this message before the next RequestPacketSetting
                    // call overwrites them.
                    m_ObjConfHelp.m_objPDCtrl.RequestPacketSetting(USbRegCode.PPS_Status_Read, 1, 0.1, 0.1, false, false, false, false, Request_Cfg_Type.Static);
                    // Copies the header and payload bytes just produced into this message.
                    PPSStatusReadMsg.MsgHdrPld.AddRange(m_ObjConfHelp.m_objPDCtrl.m_databuffer_PDC);
                    // Sets this message's transmit timer to 5000.
                    PPSStatusReadMsg.TxTimer = 5000;
                    dummymsggroup.msgList.Add(PPSStatusReadMsg);

                    FwMsgCfg cableVDMdiscMsg = new FwMsgCfg(false, false, SOP_TYPE.NO_SOP);

                    //Sending the cable vdm discover message 

                    m_ObjConfHelp.m_objPDCtrl.RequestPacketSetting(USbRegCode.Sending_Cable_VDM, 1, 0.1, 0.1, false, false, false, false, Request_Cfg_Type.Static);
                    // Copies the buffer that the cable VDM RequestPacketSetting call just
                    // refilled, so this message gets its own bytes and not the PPS status read's.
                    cableVDMdiscMsg.MsgHdrPld.AddRange(m_ObjConfHelp.m_objPDCtrl.m_databuffer_PDC);
                    // Sets the same transmit timer of 5000 as the PPS status read.
                    cableVDMdiscMsg.TxTimer = 5000;
                    dummymsggroup.msgList.Add(cableVDMdiscMsg);
                }
                catch (Exception ex)
                {
                    PDValidationHelper.LogExceptionIntoDebugLogger(ex);
                }
            }
            finally
            {
                // Runs on every exit from the try, whether or not an exception occurred, so tester
                // communication is always back on when the method returns.
                m_ObjConfHelp.m_objPDCtrl.IsTesterCommEn = true;
            }
            return Valid;
        }
        #endregion CERFIRMWARECFG TESTCASE_VALIDATION_CHANGES
    }
}
