/*
 * Judges a source under test in an EPR entry that the tester interrupts with an EPR_Get_Sink_Cap
 * request. PreConfigure and Configure set up the run only when the VIF reports EPR support,
 * building one test condition and a test-init command group before the base configuration.
 * Validate adds message-ignore entries, runs the base validation, then for each supported PD mode
 * finds that mode's packet and AMS ranges in the captured port A traffic. It then runs three
 * assertions in order: EPR mode capability, the tester's EPR_Enter sequence, and the get-sink-cap
 * request followed by a soft reset whose timing is checked against the spec limit.
 */
namespace USB_PDModule.USBPD_Rev2.EPR_Test_cases.EPR_Src_Test_cases
{
    #region using refferences

    using System;
    using System.Collections.Generic;
    using System.Linq;

    using AppFrameWork;

    using SelvaDex;
    using NorveVo;
    using NorveVo.AMS_validation;
    using TestCaseHelper;
 
    #endregion

    /// <summary>
    /// TEST.PD.EPR.SRC3.7 - EPR Entry Failed - Interrupted by EPR_Get_Sink_Cap message
    /// </summary>
    class TEST_PD_EPR_SRC3_7_EPR_Entry_Failed_Interrupted_by_EPR_Get_Sink_Cap_message : USBPD_2_TestCase
    {
        #region Public Properties
        /// <summary>
        /// Gets or sets PD Version
        /// </summary>
        public override SupportedPDMode m_SupportedPDVersion { get; set; }
        #endregion

        #region constructor
        /// <summary>
        /// Initializes a new instance of the <see cref="TEST_PD_EPR_SRC3_7_EPR_Entry_Failed_Interrupted_by_EPR_Get_Sink_Cap_message"/> class.
        /// <param name="objtstCaseDetails">Testcase Details</param>
        /// <param name="tstrUtil">configuration details</param>
        /// <param name="valHelper">validation helper</param>
        /// </summary>
        public TEST_PD_EPR_SRC3_7_EPR_Entry_Failed_Interrupted_by_EPR_Get_Sink_Cap_message(TestCaseDetails objtstCaseDetails, USBPDConfigHelper tstrUtil, PDValidationHelper valHelper)
            : base(objtstCaseDetails, tstrUtil, valHelper)
        {
            // Fixes this test to the EPR mode; the base class reads this property, so it is set
            // before any configure or validate call.
            m_SupportedPDVersion = SupportedPDMode.EPR;
            IsFWImple = FWAppObj.FWHost.PDMCurrentTestFWImpl;
        }
        #endregion

        #region Override Methods
        /// <summary>
        /// Overriding the PreConfigure Method & adding the case specific PreConfigure logic
        /// </summary>
        public override bool PreConfigure()
        {
            bool result = false;
            try
            {
                // The base PreConfigure runs only when the VIF EPR support check passes;
                // otherwise, or if an exception is logged, the method returns false and the test
                // is not configured.
                bool isSupported = m_ObjPD2Helper.CheckEPRSupportField_VIF(ObjTestResults, true);
                if (isSupported)
                {
                    result = base.PreConfigure(); 
                }
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
            return result;
        }

        /// <summary>
        /// Configuring UUT with reqrd Source Caps, Sink Caps with appropriate
        /// PDO settings and porper message sequence
        /// </summary>
        /// <returns>Bool indicating status</returns>
        public override bool Configure()
        {
            bool blRes = false;
            try
            {
                // Exactly one test condition is declared before the message group is built and
                // before base.Configure runs.
                m_ObjPD2Helper.TestConditionCount = 1;
                // The message group is added first so it is already in place when base.Configure
                // runs.
                this.ConstructAfterPDCMessageGroup();
                blRes = base.Configure();
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
            return blRes;
        }

        /// <summary>
        /// Constructs Configuration message group 
        /// </summary>
        /// <returns>bool indicator</returns>
        public override bool ConstructAfterPDCMessageGroup()
        {
            bool result = false;
            try
            {
                // SetTestId returns the index that is passed on as the EPR-mode PDO index of the
                // test-init command.
                int eprModepdoindex = m_ObjPD2Helper.SetTestId(17, this.ObjTestCaseDetails.TestCaseEnum);
                // Adds the test-init command to the group, built from that index and the
                // captive-cable setting.
                m_ObjConfHelp.AddTestInitToGrpCmdPhyTest(eprModepdoindex, m_ObjPD2Helper.IscaptiveCable.Value, true);
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
            return result;
        }
        #endregion

        #region Validate Method
        /// <summary>
        /// Validate specified device with expected result
        /// </summary>
        /// <returns>Obtained Result Logs and Evidences</returns>
        public override PDTestResult Validate()
        {
            // Chunk details are updated before the ignore entries below are set up and before
            // base.Validate runs.
            m_ObjPD2Helper.Updatechunkdetails(true,true);
            // Ignoring default messages
            ComValIgnMod ignBRIVATRAPref = new ComValIgnMod(true, false, CommonValTypeEn.ReqCbl, null);
            m_ObjPD2Helper.IgnoreList.Add(ignBRIVATRAPref);

            // A second, test-wide ignore entry for vendor-defined messages reported as unexpected
            // AMS, using index -1 rather than a specific AMS index.
            ComValIgnMod ignDefMsgi1 = new ComValIgnMod(-1, true, CommonValTypeEn.IgnValChk, false, null, false, AMSName.UnExpectedAMS, MsgType.Vendor_Defined, VDM_CMD.None, VDM_CMD_Type.None);
            m_ObjPD2Helper.IgnoreList.Add(ignDefMsgi1);

            // Both ignore entries must already be in IgnoreList here so the base validation
            // applies them.
            base.Validate();

            // Top-level result; one test condition is appended to it for each supported PD mode.
            PDTestResult mTestRes = new PDTestResult("EPR Entry Failed - Interrupted by EPR_Get_Sink_Cap message", "");
            try
            {
                // A single test condition object is reused for every mode; it is mapped only on
                // the first pass but added to mTestRes on each pass.
                PDTestResult tstCond = new PDTestResult(objEprSrcHelper.GetTestCond_EPR_Src(PDM_TestConditions.EPR_Contract_NGC), "");
                PDTestResult asrt1Res = null;
                PDTestResult asrt2Res = null;
                PDTestResult asrt3Res = null;
                List<AtomicMessageSequence> lstAMSSq = m_ObjConfHelp.StrmServ.GetAMSList_PortA;
                List<KeyValuePair<int, PDModeDetails>> lstSupportedPDModes = m_ObjPD2Helper.m_SupportedPDModes_Details.DictPDModeIndex.ToList();
                #region Assertions
                // The full captured message list of port A; packet and AMS ranges below are
                // indexes into this data.
                List<SelvaDex.PDMessage> pdMsgs = m_ObjConfHelp.StrmServ.ObjCClinestreamer_PortA.TotalmsgList;
                int amsIndex = 0;
                int amsSeqProNum = 0;
                PD_Spec_Revision specEval = PD_Spec_Revision.None;
                // The loop index serves as both the position in the supported-mode list and the
                // test condition index passed to the helpers.
                for (int tstCondInd = 0; tstCondInd < lstSupportedPDModes.Count; tstCondInd++)
                {
                    int packetSt = 0;
                    int packetSp = 0;
                    // Fills the start and stop packet indexes that bound this mode's traffic in
                    // pdMsgs.
                    m_ObjPD2Helper.m_SupportedPDModes_Details.GetAssertionPacketStSpInd(tstCondInd, out packetSt, out packetSp, pdMsgs);
                    // Packet mapping of the shared test condition happens once, for the first mode
                    // only.
                    if (tstCondInd == 0)
                    {
                        m_ObjPD2Helper.TestConditionMapping(tstCond, pdMsgs, packetSt, packetSp, tstCondInd);
                    }
                    // Fresh assertion results are created per mode, so nothing carries over from a
                    // previous mode.
                    asrt1Res = new PDTestResult("EPR Mode Capable", "TEST.PD.EPR.SRC3.7#1");
                    asrt2Res = new PDTestResult("EPR Mode Message Response", "TEST.PD.EPR.SRC3.7#2");
                    asrt3Res = new PDTestResult("EPR_Get_Sink_Cap message", "TEST.PD.EPR.SRC3.7#3");
                    amsIndex = -1;
                    // The spec revision of the current mode is read here.
                    specEval = lstSupportedPDModes[tstCondInd].Value.rev;
                    amsSeqProNum = -1;
                    // Fills the AMS start index and sequence number for this mode; they become
                    // iStAMS and iSpAMS in the assertion methods.
                    m_ObjPD2Helper.m_SupportedPDModes_Details.GetAMSStSpInd(tstCondInd, out amsIndex, out amsSeqProNum, lstAMSSq);
                    // Looks for an EPR_PDOTransition_DFP sequence inside this mode's AMS range.
                    GetDesiredAMS_Param param = new GetDesiredAMS_Param(amsIndex, amsSeqProNum, AMSName.EPR_PDOTransition_DFP);
                    AtomicMessageSequence amsCurrent = m_ObjPD2Helper.GetDesiredAMS(param);
                    // When that sequence exists, two vendor-defined ignore entries are anchored at
                    // its AMS index: one checks up to the PD sequence number, the other ignores
                    // the rest of that AMS.
                    if (amsCurrent != null)
                    {
                        ComValIgnMod ignDefMsgi = new ComValIgnMod(amsCurrent.AmsIndex, true, CommonValTypeEn.ChkUptoPDSeqNum, false, null, false, AMSName.UnExpectedAMSonDownStrmPort, MsgType.Vendor_Defined, VDM_CMD.None, VDM_CMD_Type.None);
                        m_ObjPD2Helper.IgnoreList.Add(ignDefMsgi);

                        ComValIgnMod ignDefMsgj = new ComValIgnMod(amsCurrent.AmsIndex, true, CommonValTypeEn.IgnRestOfAMS, false, null, false, AMSName.UnExpectedAMSonDownStrmPort, MsgType.Vendor_Defined, VDM_CMD.None, VDM_CMD_Type.None);
                        m_ObjPD2Helper.IgnoreList.Add(ignDefMsgj);
                    }
                    // Runs the three assertions and then folds their outcomes into the test
                    // condition before adding it to the overall result.
                    this.validate_Interrupt_by_EPR_Get_Sink_Cap(amsIndex, amsSeqProNum, asrt1Res, asrt2Res, asrt3Res, tstCondInd, tstCond);
                    m_ObjPD2Helper.UpdateTestResult(tstCond, asrt1Res, asrt2Res, asrt3Res);
                    mTestRes.AddTest(tstCond);
                }
                #endregion

            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
            // If an exception is logged part way through, the conditions added so far are still
            // returned.
            return mTestRes;
        }

        /// <summary>
        /// Validate Interrupt by EPR Get Sink Cap
        /// </summary>
        /// <param name="iStAMS">Start AMS index</param>
        /// <param name="iSpAMS">Stop AMS index</param>
        /// <param name="asrt1Res">Assertion 1 result</param>
        /// <param name="asrt2Res">Assertion 2 result</param>
        /// <param name="asrt3Res">Assertion 3 result</param>
        /// <param name="tstCondInd">Test condition Index</param>
        /// <param name="testCondRes">test condition results</param>
        public void validate_Interrupt_by_EPR_Get_Sink_Cap(int iStAMS, int iSpAMS, PDTestResult asrt1Res, PDTestResult asrt2Res, PDTestResult asrt3Res, int tstCondInd, PDTestResult testCondRes)
        {
            try
            {
                List<PDMessage> totalMsgList = m_ObjConfHelp.StrmServ.ObjCClinestreamer_PortA.TotalmsgList;
                //Assertion1: Check for Tester and PUT EPR Capable fields
                bool eprcapable = objEprSrcHelper.EPR_ModeCapable(asrt1Res, totalMsgList, tstCondInd);
                if (eprcapable)
                {
                    //Assertion2: Check for Tester initiated EPR_Enter message validity
                    AtomicMessageSequence amsCurrent = this.CheckEPREnterSequence(iStAMS, iSpAMS, asrt2Res, testCondRes, true);
                    // This EPR_Enter parameter is passed by reference and can be replaced with the
                    // soft reset parameter further down the call chain.
                    GetDesiredAMS_Param param = new GetDesiredAMS_Param(iStAMS, iSpAMS, AMSName.EPR_Enter);
                    // Assertion 3 is evaluated even when assertion 2 reported a failure or error,
                    // as long as the capability check passed.
                    this.ValidateEPRGetSinkCapMessage(iStAMS, iSpAMS, asrt3Res, totalMsgList, ref param, ref amsCurrent);
                }
                else
                {
                    asrt2Res.UpdateTestResult(TestResult.Fail);
                    asrt2Res.UpdateTestDesc("Tester did not initiate EPR Enter message");
                    asrt3Res.UpdateTestResult(TestResult.NotExecuted);
                }
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
        }

        /// <summary>
        /// Finds the tester's EPR_GetSinkCap sequence and verifies that its first message is an
        /// ExtendedControl message with secondary code 174. It then looks at the second expected
        /// element: an obtained message of any type other than Soft_Reset fails assertion 3, and an
        /// index of -1 passes control to the soft reset check. For example, if
        /// AmsElement[1].ObtainedPDMsgIndex is -1, SourceCapmsg stays null and
        /// ValidateSoftResetMessage judges the reply.
        /// </summary>
        private void ValidateEPRGetSinkCapMessage(int iStAMS, int iSpAMS, PDTestResult asrt3Res, List<PDMessage> totalMsgList, ref GetDesiredAMS_Param param, ref AtomicMessageSequence amsCurrent)
        {
            GetDesiredAMS_Param param_Tester = new GetDesiredAMS_Param(iStAMS, iSpAMS, AMSName.EPR_GetSinkCap_Tester);
            // Uses the extended lookup form with a Complete status argument, the same form used
            // elsewhere as the fallback search.
            AtomicMessageSequence amsCurrent_Tester = m_ObjPD2Helper.GetDesiredAMS(param_Tester, true, 0, AMSStatus.Complete, false);
            if (amsCurrent_Tester != null)
            {
                int msgIndex = amsCurrent_Tester.ExpAMS.AmsElement[0].ObtainedPDMsgIndex;
                // A negative obtained index means the request was not located in the capture, so
                // the result is Error and the message list is never indexed with it.
                if (msgIndex < 0)
                {
                    asrt3Res.UpdateTestDesc("Unexpected error in the AMS sequence");
                    asrt3Res.UpdateTestResult(TestResult.Error);
                }
                else
                {
                    PDMessage msg = null;
                    msg = m_ObjConfHelp.StrmServ.ObjCClinestreamer_PortA.TotalmsgList[msgIndex];
                    // Any other message type or secondary code at this position leaves asrt3Res
                    // untouched.
                    if (msg.msgType == MsgType.ExtendedControl && (int)msg.msgTypeSec == 174)
                    {
                        // Finds the AMS that holds the request by its global index, and from that
                        // AMS on ignores vendor-defined messages after the PD sequence number.
                        AtomicMessageSequence vdm_ams = LibExtension.GetAMSForMsg(m_ObjConfHelp.StrmServ.GetAMSList_PortA, msg.ActualGlobalIndex);
                        if (vdm_ams != null)
                        {
                            ComValIgnMod ignDefMsgj = new ComValIgnMod(vdm_ams.AmsIndex, true, CommonValTypeEn.ChkAftrPDSeqNum, false, null, false, AMSName.UnExpectedAMSonDownStrmPort, MsgType.Vendor_Defined, VDM_CMD.None, VDM_CMD_Type.None);
                            m_ObjPD2Helper.IgnoreList.Add(ignDefMsgj);
                        }
                        // Without a second expected element there is nothing after the request to
                        // judge, and assertion 3 is left as it is.
                        if (amsCurrent_Tester.ExpAMS.AmsElement.Count > 1)
                        {
                            int sourceCapMsgIndex = amsCurrent_Tester.ExpAMS.AmsElement[1].ObtainedPDMsgIndex;
                            PDMessage SourceCapmsg = null;
                            // Reads the list only for an obtained index; -1 keeps SourceCapmsg
                            // null.
                            if (sourceCapMsgIndex != -1) SourceCapmsg = m_ObjConfHelp.StrmServ.ObjCClinestreamer_PortA.TotalmsgList[sourceCapMsgIndex];
                            if (SourceCapmsg != null)
                            {
                                if (SourceCapmsg.msgType != MsgType.Soft_Reset)
                                {
                                    asrt3Res.UpdateTestResult(TestResult.Fail);
                                    asrt3Res.UpdateTestDesc(string.Format("UUT responded with {0} message at protocol index {1}", SourceCapmsg.msgType.DeclaredName(), SourceCapmsg.ActualGlobalIndex));
                                }
                            }
                            else
                            {
                                // The request is passed as msgInit so the soft reset timing is
                                // measured from it; param and amsCurrent are overwritten with the
                                // soft reset lookup.
                                msgIndex = this.ValidateSoftResetMessage(iStAMS, iSpAMS, asrt3Res, out param, out amsCurrent, sourceCapMsgIndex, msg);
                                // Maps the packet at the index returned by the soft reset check,
                                // which is the soft reset message when one was found.
                                asrt3Res.MapPacketDetails(msgIndex);
                                
                            }
                        }

                    }
                }
            }

        }


        /// <summary>
        /// Looks for a complete EPR_SoftReset sequence in the AMS range, checks that an
        /// EPR_Enter_Failed message from SOP follows the request, and then compares the soft
        /// reset's stop time with the request's stop time. If no complete sequence is found, an
        /// incomplete one is reported through UpdateInComplete_Seq, and if there is none at all the
        /// assertion fails. The return value is the soft reset's message index when its first
        /// element was obtained, and otherwise the msgIndex passed in, which is -1 from the caller
        /// above.
        /// </summary>
        private int ValidateSoftResetMessage(int iStAMS, int iSpAMS, PDTestResult asrt3Res, out GetDesiredAMS_Param param, out AtomicMessageSequence amsCurrent, int msgIndex, PDMessage msgInit)
        {
            param = new GetDesiredAMS_Param(iStAMS, iSpAMS, AMSName.EPR_SoftReset);
            amsCurrent = m_ObjPD2Helper.GetDesiredAMS(param);
            if (amsCurrent != null)
            {
                // A negative index here means the soft reset was not mapped to a captured message,
                // so the result is Error.
                int ActualmessageIndex = amsCurrent.ExpAMS.AmsElement[0].ObtainedPDMsgIndex;
                if (ActualmessageIndex < 0)
                {
                    asrt3Res.UpdateTestDesc("Unexpected error in the AMS sequence");
                    asrt3Res.UpdateTestResult(TestResult.Error);
                }
                else
                {
                    msgIndex = amsCurrent.ExpAMS.AmsElement[0].ObtainedPDMsgIndex;
                    PDMessage msg = null;
                    msg = m_ObjConfHelp.StrmServ.ObjCClinestreamer_PortA.TotalmsgList[msgIndex];
                    // The search pattern leaves the main message type undefined and matches on the
                    // EPR_Enter_Failed secondary type on SOP.
                    ValidateMsgSeq msgseq = new ValidateMsgSeq(MsgType.NOT_DEFINED, false, 0, SOP_TYPE.SOP, 0, MsgTypeSec.EPR_Enter_Failed);
                    // The search starts at the request's global index, so only messages from the
                    // request onward can match.
                    PDMessage msgEd = m_ObjPD2Helper.objHelper.Get_PDMessage(m_ObjConfHelp.StrmServ.ObjCClinestreamer_PortA.TotalmsgList, msgseq, SOP_TYPE.SOP, null, msgInit.ActualGlobalIndex);
                    // msgEd only has to exist; the timing below uses the soft reset message msg,
                    // not msgEd.
                    if (msgEd != null)
                    {
                        double Et = msg.dStopTime;
                        double Et_minus1 = msgInit.dStopTime;
                        // The gap is measured from the tester's request stop time to the
                        // soft reset's stop time. For example, 12.0 ms minus 10.5 ms
                        // gives 1.5 ms, which is then compared with the limit.
                        double timeG = Et - Et_minus1;
                        // The spec maximum is divided by 1000 before it is compared with the
                        // stop-time difference.
                        double tpt = PDSpecLimits.tSoftReset_Max / 1000.0;
                        // Only a gap strictly greater than the limit fails; a gap exactly equal to
                        // tpt passes.
                        if (timeG > tpt)
                        {
                            asrt3Res.UpdateTestDesc(string.Format("UUT does not send {0} message within ", MsgType.Soft_Reset.DeclaredName())
                                                     + string.Format("tProtErrSoftReset {0} message, obtained is {1} ms at protocol index {2}", tpt, timeG, msgInit.ActualGlobalIndex));
                            asrt3Res.UpdateTestResult(TestResult.Fail);
                        }
                        else
                        {
                            asrt3Res.UpdateTestResult(TestResult.Pass);
                        }
                    }
                    else
                    {
                        // When no matching message follows the request, the text names the soft
                        // reset and request types along with the request's index.
                        asrt3Res.UpdateTestDesc(string.Format("Check the {0} message for the {1} at protocol index {2}", msg.msgType.DeclaredName(), msgInit.msgType.DeclaredName(), msgInit.ActualGlobalIndex));
                        asrt3Res.UpdateTestResult(TestResult.Fail);
                    }
                }

            }
            else
            {
                // Fallback lookup with the extended arguments, used when the plain lookup found no
                // sequence.
                amsCurrent = m_ObjPD2Helper.GetDesiredAMS(param, true, 0, AMSStatus.Complete, false);
                if (amsCurrent != null)
                {
                    m_ObjPD2Helper.UpdateInComplete_Seq(asrt3Res, amsCurrent);
                }
                else
                {
                    asrt3Res.UpdateTestResult(TestResult.Fail);
                    asrt3Res.UpdateTestDesc(string.Format("DUT failed to initiate the {0} message", MsgType.Soft_Reset.DeclaredName()));
                }
            }

            return msgIndex;
        }
        #endregion

        #region Private methods  

        /// <summary>
        /// Check EPR Enter sequence
        /// </summary>
        /// <param name="iStAMS">Start AMS index</param>
        /// <param name="iSpAMS">Stop AMS index</param>
        /// <param name="asrt2Res">Assertion 2 result</param>
        /// <param name="testCondRes">test condition results</param>
        /// <param name="isTstrInit">is Tester initiated</param>
        /// <returns>Desired AMS</returns>
        private AtomicMessageSequence CheckEPREnterSequence(int iStAMS, int iSpAMS, PDTestResult asrt2Res, PDTestResult testCondRes, bool isTstrInit)
        {
            // Finds the EPR_Enter sequence in the AMS range and validates it. When isTstrInit is
            // true, failures in this method are reported as Error, since the tester sent the
            // message, instead of Fail. A complete sequence with a mapped first message goes
            // through field validation and then response validation. A sequence that is not
            // complete, or one found only by the fallback lookup, is reported through
            // UpdateInComplete_Seq. Returns the sequence found, or null.
            AtomicMessageSequence amsCurrent = null;
            try
            {
                TestResult failRes = TestResult.Fail;
                string whichDevice = "PUT";
                if (isTstrInit)
                {
                    whichDevice = "Tester";
                    failRes = TestResult.Error;
                }

                GetDesiredAMS_Param param = new GetDesiredAMS_Param(iStAMS, iSpAMS, AMSName.EPR_Enter);
                // The flag selects the tester-initiated lookup when true and the PUT-initiated
                // lookup when false.
                amsCurrent = m_ObjPD2Helper.GetDesiredAMS(param, isTstrInit);//true for Tester, false for PUT
                if (amsCurrent != null)
                {
                    if (amsCurrent.AMSCompletionStatus == AMSStatus.Complete)
                    {
                        int msgIndex = amsCurrent.ExpAMS.AmsElement[0].ObtainedPDMsgIndex;
                        if (msgIndex < 0)
                        {
                            asrt2Res.UpdateTestDesc("Unexpected error in the AMS sequence");
                            asrt2Res.UpdateTestResult(failRes);
                        }
                        else
                        {
                            PDMessage msg = null;
                            msg = this.EPREnterFieldsValidation(asrt2Res, amsCurrent);
                            // The flag is inverted: for a tester-initiated entry the response is
                            // judged as coming from the PUT, so its failures are Fail rather than
                            // Error.
                            this.EPREnterRespValidation(asrt2Res, amsCurrent, !isTstrInit);
                            // The packet details are mapped to the Enter message returned by the
                            // field check, which is null if that check threw.
                            asrt2Res.MapPacketDetails(msg);
                        }

                    }
                    else
                    {
                        m_ObjPD2Helper.UpdateInComplete_Seq(asrt2Res, amsCurrent);
                    }
                }
                else
                {
                    //Validate 2 parts of AMS as secondary status for incomplete AMS
                    amsCurrent = m_ObjPD2Helper.GetDesiredAMS(param, true, 0, AMSStatus.Complete, false);
                    if (amsCurrent != null)
                    {
                        m_ObjPD2Helper.UpdateInComplete_Seq(asrt2Res, amsCurrent);
                    }
                    else
                    {
                        // Neither lookup found an EPR_Enter sequence, which points to the tester
                        // side, so the result is Error.
                        asrt2Res.UpdateTestDesc("Check the Tester initiated EPR_Mode (Enter) message and confirm the failure");
                        asrt2Res.UpdateTestResult(TestResult.Error);
                    }
                }
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
            return amsCurrent;
        }


        /// <summary>
        /// EPR Enter Response message validations
        /// </summary>
        /// <param name="asrt2Res">Assertion 2 result</param>
        /// <param name="amsCurrent">Current AMS</param>
        /// <param name="isTester">confirming UUT or PUT</param>
        public void EPREnterRespValidation(PDTestResult asrt2Res, AtomicMessageSequence amsCurrent, bool isTester)
        {
            // Reads the response at element 1 of the AMS and dispatches on two secondary codes,
            // 168 and 170. For 168 the payload must have size 2 and byte 0 must be 0. For 170
            // every outcome sets the failure result; the description adds the data value and its
            // Desc unless the value is 0 or 4. Any other type or code leaves asrt2Res unchanged.
            try
            {
                int initRespMsgInd = amsCurrent.ExpAMS.AmsElement[1].ObtainedPDMsgIndex;
                PDMessage initRespMsg = null;
                initRespMsg = m_ObjPD2Helper.DataStrmService.ObjCClinestreamer_PortA.TotalmsgList[initRespMsgInd];
                TestResult failRes = TestResult.Fail;
                string whichDevice = "PUT";
                if (isTester)
                {
                    whichDevice = "Tester";
                    failRes = TestResult.Error;
                }

                if (initRespMsg.msgType == MsgType.EPR_Mode && (int)initRespMsg.msgTypeSec == 168)
                {
                    m_ObjPD2Helper.CheckPDOElement(asrt2Res, PDOEnum.DataSizePayload, 2, initRespMsg, 0, false);
                    m_ObjPD2Helper.CheckPDOElement(asrt2Res, PDOEnum.PayloadByte0, 0, initRespMsg, 0, false);
                }
                else if (initRespMsg.msgType == MsgType.EPR_Mode && (int)initRespMsg.msgTypeSec == 170)
                {
                    PDOElement element = new PDOElement();
                    // Whether the payload byte was found is decided by the PdoType check below,
                    // not by the return value of TryGetPayloadMsgElement.
                    UsbPDHelper.TryGetPayloadMsgElement(initRespMsg.PdoList, PDOEnum.PayloadByte0, out element);
                    if (element.PdoType == PDOEnum.PayloadByte0)
                    {
                        if (element.ParamValue == 0 || element.ParamValue == 4)
                        {
                            asrt2Res.UpdateTestResult(failRes);
                            asrt2Res.UpdateTestDesc(string.Format("{0} responds with {1}", whichDevice, initRespMsg));
                        }
                        else
                        {
                            asrt2Res.UpdateTestResult(failRes);
                            asrt2Res.UpdateTestDesc(string.Format("{0} responds with {1}. Data field: {2} {3}", whichDevice, initRespMsg, element.ParamValue, element.Desc));
                        }

                    }
                    else
                    {
                        asrt2Res.UpdateTestResult(failRes);
                        asrt2Res.UpdateTestDesc("Data field is missing");
                    }
                }
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
        }

        /// <summary>
        /// EPR Enter Msg fields validation
        /// </summary>
        /// <param name="asrt2Res">Assertion 2 result</param>
        /// <param name="amsCurrent">Current AMS</param>
        /// <returns>PD Message</returns>
        public PDMessage EPREnterFieldsValidation(PDTestResult asrt2Res, AtomicMessageSequence amsCurrent)
        {
            // Takes the message at element 0 of the AMS, maps it as the packet for Enter fields
            // validation, and checks a payload size of 1 and payload byte 0 equal to 140. Returns
            // that message, or null if an exception is logged before the list lookup completes.
            PDMessage initMsg = null;
            try
            {
                int initMsgInd = amsCurrent.ExpAMS.AmsElement[0].ObtainedPDMsgIndex;
                initMsg = m_ObjPD2Helper.DataStrmService.ObjCClinestreamer_PortA.TotalmsgList[initMsgInd];
                asrt2Res.MapPacketDetails(initMsg, null, null, true, "Enter fields validation");
                m_ObjPD2Helper.CheckPDOElement(asrt2Res, PDOEnum.DataSizePayload, 1, initMsg);
                m_ObjPD2Helper.CheckPDOElement(asrt2Res, PDOEnum.PayloadByte0, 140, initMsg);
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
            return initMsg;
        }


        #endregion

    }
}
