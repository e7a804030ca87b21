/*
 * Grades a captured USB PD trace against the nine checks of TEST.PD.EPR.SRC3.1, EPR entry with the
 * UUT as VCONN source, and also holds reusable EPR_Mode request and response checks. Configure
 * declares two test conditions and builds the command group. Validate then walks each entry of the
 * supported PD mode list, finds its message and AMS windows on port A, and hands nine fresh
 * results to validate_Interrupt_by_EPR_Mode_Entry_Process. That method runs checks #1 to #9 in a
 * fixed order and threads a testStatus flag through the helpers, so an earlier failure makes some
 * later checks skip their trace search. The first mode entry feeds the VIF-supported condition
 * result and every later entry feeds the VIF-not-supported one.
 */
using AppFrameWork;
using SelvaDex;
using NorveVo.AMS_validation;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using TestCaseHelper;

namespace USB_PDModule.USBPD_Rev2.EPR_Test_cases.EPR_Src_Test_cases
{
    /// <summary>
    /// Test case driven by the framework through the constructor, Configure and Validate. Every
    /// check reads messages from the port A streamer's TotalmsgList and AMS list and writes its
    /// verdict into PDTestResult objects rather than returning it. The helpers share the
    /// m_ObjPD2Helper, m_ObjConfHelp and objEprSrcHelper members inherited from USBPD_2_TestCase.
    /// </summary>
    class TEST_PD_EPR_SRC3_1_EPR_Entry_Process_UUT_as_VCONN_Source_Old_Implementation : USBPD_2_TestCase
    {
        /// <summary>
        /// Set to SupportedPDMode.ENH in the constructor. Because it overrides a base property,
        /// code in the base class sees this value.
        /// </summary>
        public override SupportedPDMode m_SupportedPDVersion { get; set; }

        /// <summary>
        /// Description written into assertions #2 to #9 when the UUT is not EPR mode capable.
        /// Assertion #1 gets its own Fail text in that path.
        /// </summary>
        private const string StrTesDesc = "Assertion is Not applicable since EPR mode capable " +
            "field is set to 0 in the Source Capabilities message sent by UUT";

        /// <summary>
        /// Description written into assertions #3 to #9 when the EPR_Mode Enter reply check reports
        /// a Reject, which ends the sequence after #2. Those assertions are then marked Pass with
        /// this note rather than Skipped.
        /// </summary>
        private const string StrTesDescVIF = "Assertion is Not applicable since " +
        "VIF field EPR_Supported_As_Src is No and test stops in #2"; 

        /// <summary>
        /// Fixes the PD mode to ENH and copies the firmware implementation flag from the framework
        /// host before any Configure or Validate call.
        /// </summary>
        public TEST_PD_EPR_SRC3_1_EPR_Entry_Process_UUT_as_VCONN_Source_Old_Implementation(TestCaseDetails objtstCaseDetails, USBPDConfigHelper tstrUtil, PDValidationHelper valHelper)
            : base(objtstCaseDetails, tstrUtil, valHelper)
        {
            m_SupportedPDVersion = SupportedPDMode.ENH;
            IsFWImple = FWAppObj.FWHost.PDMCurrentTestFWImpl;
        }

        public override bool Configure()
        {
            // Set to true before the command-group calls. An exception from
            // ConstructAfterPDCMessageGroup or base.Configure is therefore only logged, and
            // Configure still reports true.
            bool status = false;
            try
            {
                status = true; //for foll construct method
                // Two test conditions match the two condition results Validate builds: one for the
                // first PD mode entry and one shared by every later entry.
                m_ObjPD2Helper.TestConditionCount = 2;

                #region Construct command group for test case
                // Builds the command group before base.Configure runs. The bool returned by the
                // construct call is not checked.
                ConstructAfterPDCMessageGroup();
                #endregion
                base.Configure();
            }
            catch (Exception ex)
            {
                // Only logs the exception. The status already set above is still returned.
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
            return status;
        }

        /// <summary>
        /// online command group definitions
        /// </summary>
        /// <returns></returns>
        public override bool ConstructAfterPDCMessageGroup()
        {
            // No path below changes status, so the caller receives false. Configure does not read
            // the value.
            bool status = false;

            try
            {
                // SetTestId registers test id 11 for this test's enum and returns the command
                // group index that the init step is then added to.
                int cmndGrpIndex = m_ObjPD2Helper.SetTestId(11, ObjTestCaseDetails.TestCaseEnum);
                // IscaptiveCable is nullable. Reading .Value when it holds no value throws, the
                // catch below only logs it, and the group is left without the init step.
                m_ObjConfHelp.AddTestInitToGrpCmdPhyTest(cmndGrpIndex, m_ObjPD2Helper.IscaptiveCable.Value, true);
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
            return status;
        }

        /// <summary>
        /// Walks every supported PD mode entry and builds nine assertion results per entry. It
        /// fills them through validate_Interrupt_by_EPR_Mode_Entry_Process and attaches them under
        /// one of two condition results. Those two condition results are the only children added to
        /// the returned result.
        /// </summary>
        public override PDTestResult Validate()
        {
            PDTestResult testResult = new PDTestResult("EPR Entry Process - UUT as VCONN Source", "");

            try
            {
                // Updates the helper's chunk details with both flags set. This runs ahead of
                // base.Validate and ahead of every trace lookup below.
                m_ObjPD2Helper.Updatechunkdetails(true, true);
                base.Validate();

                // Condition result for the first PD mode entry (index 0), titled from the
                // EPR_Src_Cap_VIFSupported test condition.
                PDTestResult testCondRes = new PDTestResult(objEprSrcHelper.GetTestCond_EPR_Src(
               AppFrameWork.PDM_TestConditions.EPR_Src_Cap_VIFSupported), "");

                // Condition result shared by every entry after the first. With three entries,
                // indices 1 and 2 both add their nine assertions under this one result.
                PDTestResult testCondRes1 = new PDTestResult(objEprSrcHelper.GetTestCond_EPR_Src(
               AppFrameWork.PDM_TestConditions.EPR_Src_Cap_VIFNotSupported), "");

                // Declared once and replaced with new objects on each loop pass, so no assertion
                // result carries over from one PD mode entry to the next.
                PDTestResult asrt1Res = null, asrt2Res = null, asrt3Res = null, asrt4Res = null, asrt5Res = null,
                     asrt6Res = null, asrt7Res = null, asrt8Res = null, asrt9Res = null;

                // AMS list for port A. The start and stop values taken by the AMS lookup below are
                // positions in this list, and every GetDesiredAMS call later uses them as its
                // search window.
                List<NorveVo.AMS_validation.AtomicMessageSequence> GetAMSList_PortA = m_ObjConfHelp.StrmServ.GetAMSList_PortA;
               
                // Snapshot of the mode dictionary as key/value pairs. The loop index tstCondInd is
                // a position in this list, and the same index goes to the helpers that compute the
                // windows for that entry.
                List<KeyValuePair<int, PDModeDetails>>  eprModes = m_ObjPD2Helper.m_SupportedPDModes_Details.DictPDModeIndex.ToList();
                List<PDMessage> totalMsgList = m_ObjConfHelp.StrmServ.ObjCClinestreamer_PortA.TotalmsgList;
                // Read once and passed to every check as the exclusive upper bound for message
                // positions.
                int totalMsgListCount = totalMsgList.Count;
                int iStAMS = 0, iSpAMS = 0;
                PD_Spec_Revision specRev = PD_Spec_Revision.SPECREV_31;

                // An empty mode list skips the loop. Both condition results are still added to the
                // returned result, with no assertions under them.
                for (int tstCondInd = 0; tstCondInd < eprModes.Count; tstCondInd++)
                {
                    PDTestResult eprModeFuncRes = null;
                    iStAMS = -1;
                    iSpAMS = -1;

                    // Start and stop positions in totalMsgList for this entry. These message
                    // positions are used only for TestConditionMapping on the condition result.
                    m_ObjPD2Helper.m_SupportedPDModes_Details.GetAssertionPacketStSpInd(tstCondInd, out iStAMS, out iSpAMS, totalMsgList, false);

                    // Index 0 maps to the VIF-supported condition and every other index to the
                    // VIF-not-supported one. Both branches call TestConditionMapping with the same
                    // arguments apart from the result object.
                    if (tstCondInd == 0)
                    {
                        eprModeFuncRes = testCondRes;
                        m_ObjPD2Helper.TestConditionMapping(eprModeFuncRes, totalMsgList, iStAMS, iSpAMS, tstCondInd);
                    }

                    else
                    {
                        eprModeFuncRes = testCondRes1;
                        m_ObjPD2Helper.TestConditionMapping(eprModeFuncRes, totalMsgList, iStAMS, iSpAMS, tstCondInd);
                    }

                    // Assertion ids #1 to #9 follow the order in which
                    // validate_Interrupt_by_EPR_Mode_Entry_Process fills them.
                    asrt1Res = new PDTestResult("EPR Mode Capable", "TEST.PD.EPR.SRC3.1#1");
                    asrt2Res = new PDTestResult("EPR Mode message response", "TEST.PD.EPR.SRC3.1#2");
                    asrt3Res = new PDTestResult("Vconn_Swap message", "TEST.PD.EPR.SRC3.1#3");
                    asrt4Res = new PDTestResult("Discover ID SOP1 message check",
                        "TEST.PD.EPR.SRC3.1#4");
                    asrt5Res = new PDTestResult("EPR Mode Enter Succeeded message check",
                        "TEST.PD.EPR.SRC3.1#5");
                    asrt6Res = new PDTestResult("EPR_Source_Capability message check", "TEST.PD.EPR.SRC3.1#6");
                    asrt7Res = new PDTestResult("Accept message check", "TEST.PD.EPR.SRC3.1#7");
                    asrt8Res = new PDTestResult("PS_Rdy message check", "TEST.PD.EPR.SRC3.1#8");
                    asrt9Res = new PDTestResult("Source Cap message check", "TEST.PD.EPR.SRC3.1#9");

                    iStAMS = -1;
                    specRev = eprModes[tstCondInd].Value.rev;

                    iSpAMS = -1;
                    // Overwrites the message positions with AMS-list positions. From here on,
                    // iStAMS and iSpAMS bound the AMS searches for this entry.
                    m_ObjPD2Helper.m_SupportedPDModes_Details.GetAMSStSpInd(tstCondInd, out iStAMS, out iSpAMS, GetAMSList_PortA, false);

                    // Looks for the producer-side EPR Mode Entry AMS in this entry's window. The
                    // checks in validate_Interrupt_by_EPR_Mode_Entry_Process search for the
                    // consumer-as-VCONN-source AMS instead, so this lookup only feeds the ignore
                    // list.
                    GetDesiredAMS_Param desiredAMSParam_EPREnter = new GetDesiredAMS_Param(iStAMS, iSpAMS, AMSName.EPR_Mode_Entry_Process_As_Producer, SOP_TYPE.SOP,
                        false);

                    AtomicMessageSequence AMSEPRModeEnterInSPR = m_ObjPD2Helper.GetDesiredAMS(desiredAMSParam_EPREnter, false, 0);

                    if (AMSEPRModeEnterInSPR != null)
                    {
                        // When that AMS is found, an ignore rule is built from its AMS index,
                        // Cpbl_IncorrectValue_IgnoreStAMS and the Discover_SVIDs SOP1 AMS name.
                        ComValIgnMod tempParam = new ComValIgnMod(AMSEPRModeEnterInSPR.AmsIndex,
                            true, CommonValTypeEn.Cpbl_IncorrectValue_IgnoreStAMS, false, null, false, AMSName.GenericVDM_Discover_SVIDs_SOP1);

                        // IgnoreList is not cleared in this loop, so each entry whose producer AMS
                        // is found adds one more rule.
                        m_ObjPD2Helper.IgnoreList.Add(tempParam);
                    }

                    // Fills all nine results for this entry. The method catches its own
                    // exceptions, so a failing entry does not stop the loop from reaching the next
                    // one.
                    validate_Interrupt_by_EPR_Mode_Entry_Process(iStAMS, iSpAMS, GetAMSList_PortA, asrt1Res, asrt2Res, asrt3Res, asrt4Res,
                        asrt5Res, asrt6Res, asrt7Res, asrt8Res, asrt9Res, eprModeFuncRes, tstCondInd,
                        totalMsgList, totalMsgListCount);

                    // Attaches this entry's nine results to the chosen condition result:
                    // testCondRes for index 0, otherwise testCondRes1.
                    m_ObjPD2Helper.addTestCases(eprModeFuncRes, new PDTestResult[] {
                        asrt1Res,
                        asrt2Res, asrt3Res, asrt4Res, asrt5Res, asrt6Res, asrt7Res, asrt8Res, asrt9Res });


                }

                // Added only after the loop finishes. An exception inside the loop jumps past
                // these two lines, and the returned result then has no condition children.
                testResult.AddTest(testCondRes);
                testResult.AddTest(testCondRes1);
            }


            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
            // Returned after an exception as well, holding whatever had been added before it.
            return testResult;
        }


        /* <summary>
        Called to validate the actual Source/Cable behavior with the PASS criteria specified in the
        assertion document. 
	
        - Verify the test setup is proper
        - Verify the command group sequence and evaluate if test condition is valid
        - Verify the PD message
        - Verify the timing 
        </summary>
        <param name="asrt1Res">Test result structure</param>  
        <param name="testCondRes">Test result structure</param>  
        */
        #region validation of logged PD messages
        public void validate_Interrupt_by_EPR_Mode_Entry_Process(int iStAMS, int iSpAMS, List<NorveVo.AMS_validation.AtomicMessageSequence> GetAMSList_PortA, PDTestResult asrt1Res, PDTestResult asrt2Res,
            PDTestResult asrt3Res, PDTestResult asrt4Res, PDTestResult asrt5Res, PDTestResult asrt6Res,
            PDTestResult asrt7Res, PDTestResult asrt8Res, PDTestResult asrt9Res,
            PDTestResult testCondRes, int tstCondInd, List<PDMessage> totalMsgList, int totalMsgListCount)
        {
            // Order matters here. #1 decides whether anything else runs, and #2 can end the method
            // early. The remaining checks share testStatus, which goes by value to some helpers
            // and by ref to others, so only the ref and assigned calls carry a failure forward. An
            // exception from any helper is caught at the end and leaves the remaining assertions
            // as they were.
            try
            {
                // EPR_ModeCapable writes into asrt1Res itself and returns whether the UUT
                // advertised EPR mode capability for this condition index. False sends control to
                // the branch that fails #1 and skips #2 to #9.
                bool isEPRModeCap = objEprSrcHelper.EPR_ModeCapable(asrt1Res, totalMsgList, tstCondInd);

                if (isEPRModeCap )
                {
                    // Starts true. The Enter lookup failures below set it false, and it is later
                    // updated by the VCONN swap, EPR source cap, exit and source cap checks.
                    bool testStatus = true;
                    #region AMS EPR MODE ENTRY
                    //Validate EPR Mode Entry AMS
                    GetDesiredAMS_Param desiredAMSParam_EPREnter;

                    // Looks up the consumer-as-VCONN-source entry AMS inside the window. This call
                    // passes AMSStatus.Successful and a further false flag, which the later
                    // lookups of the same AMS name do not pass.
                    desiredAMSParam_EPREnter = new GetDesiredAMS_Param(iStAMS, iSpAMS, AMSName.EPR_Mode_Entry_Process_As_Consumer_As_VCONN_Source, SOP_TYPE.SOP,
                        false);

                    AtomicMessageSequence AMSEPRModeEnterInSPR = m_ObjPD2Helper.GetDesiredAMS(desiredAMSParam_EPREnter, true, 0, AMSStatus.Successful, false);

                    // Stays -1 when the AMS is not found, and is passed as is to the VCONN swap
                    // check.
                    int eRPModeEnterInSPRAMSIndex = -1;

                    PDMessage eRPModeEnterInSPR;

                    if (AMSEPRModeEnterInSPR != null)
                    {
                        eRPModeEnterInSPRAMSIndex = AMSEPRModeEnterInSPR.AmsIndex;

                        // Element 0 of the expected sequence is the Enter message. Its obtained
                        // index is range-checked before it is used as a list position.
                        int eprModeEnterMsgIndex = AMSEPRModeEnterInSPR.ExpAMS.AmsElement[0].ObtainedPDMsgIndex;

                        // For a 120-message list, index 119 is accepted, while 120 or -1 take the
                        // missing-sequence path.
                        if ((eprModeEnterMsgIndex < 0) || !(eprModeEnterMsgIndex < totalMsgListCount))
                        {
                            UpdateTestResultEPREnterAMSMissing(asrt1Res, asrt2Res, asrt3Res, asrt4Res,
                                                     asrt5Res, asrt6Res, asrt7Res, asrt8Res, asrt9Res);
                            testStatus = false;
                        }
                        else
                        {
                            eRPModeEnterInSPR = m_ObjConfHelp.StrmServ.ObjCClinestreamer_PortA.TotalmsgList[eprModeEnterMsgIndex];

                            // The message at that position must be an extended EPR_Mode Enter sent
                            // by the tester. Anything else is handled like a missing AMS.
                            if ((eRPModeEnterInSPR.msgType == MsgType.EXT)
                                && (eRPModeEnterInSPR.msgTypeSec == MsgTypeSec.EPR_Mode_Enter)
                                && (eRPModeEnterInSPR.IsTesterMsg == true))
                            {
                                // Checks that the tester's Action field equals Enter and that the
                                // Data field equals the 140W value from CommonValues, writing into
                                // #1.
                                m_ObjPD2Helper.CheckPDOElement(asrt1Res, PDOEnum.EPR_Mode_ActionField, (double)EPRModeAction.Enter, eRPModeEnterInSPR, 0, true,
                                    string.Format("Action field set to {0}(Enter) at protocol index {1}", (double)EPRModeAction.Enter, eRPModeEnterInSPR.ActualGlobalIndex));
                                m_ObjPD2Helper.CheckPDOElement(asrt1Res, PDOEnum.EPR_Mode_DataField, ((double)CommonValues.EPR_Supply_Watts_140W), eRPModeEnterInSPR, 0, true,
                                    string.Format("Data field set to {0}W at protocol index {1}", (double)CommonValues.EPR_Supply_Watts_140W, eRPModeEnterInSPR.ActualGlobalIndex));

                                // testStatus is still true at this point. The call returns false
                                // only when the UUT answered with a Reject; then #3 to #9 are
                                // marked Pass with StrTesDescVIF and the method returns. A missing
                                // or wrong answer leaves the return value true, so the later
                                // checks still run.
                                bool isEPRModeAck = ValidateUUTEPRModeEnterAckMessage(iStAMS, iSpAMS, asrt2Res, testStatus, m_ObjPD2Helper, totalMsgListCount);
                                if (!isEPRModeAck)
                                {
                                    asrt3Res.UpdateTestResult(TestResult.Pass);
                                    asrt3Res.UpdateTestDesc(StrTesDescVIF, -1);

                                    asrt4Res.UpdateTestResult(TestResult.Pass);
                                    asrt4Res.UpdateTestDesc(StrTesDescVIF, -1);

                                    asrt5Res.UpdateTestResult(TestResult.Pass);
                                    asrt5Res.UpdateTestDesc(StrTesDescVIF, -1);

                                    asrt6Res.UpdateTestResult(TestResult.Pass);
                                    asrt6Res.UpdateTestDesc(StrTesDescVIF, -1);

                                    asrt7Res.UpdateTestResult(TestResult.Pass);
                                    asrt7Res.UpdateTestDesc(StrTesDescVIF, -1);

                                    asrt8Res.UpdateTestResult(TestResult.Pass);
                                    asrt8Res.UpdateTestDesc(StrTesDescVIF, -1);

                                    asrt9Res.UpdateTestResult(TestResult.Pass);
                                    asrt9Res.UpdateTestDesc(StrTesDescVIF, -1);
                                    return;
                                }
                            }
                            else
                            {
                                // A wrong message at element 0 is reported as a tester-side
                                // capture problem: #1 becomes Err, the rest Skipped, and
                                // testStatus false.
                                UpdateTestResultEPREnterAMSMissing(asrt1Res, asrt2Res, asrt3Res, asrt4Res,
                                    asrt5Res, asrt6Res, asrt7Res, asrt8Res, asrt9Res);
                                testStatus = false;
                            }
                        }
                    }
                    else
                    {
                        // No entry AMS in the window: handled the same way as an unusable Enter
                        // message.
                        UpdateTestResultEPREnterAMSMissing(asrt1Res, asrt2Res, asrt3Res, asrt4Res,
                            asrt5Res, asrt6Res, asrt7Res, asrt8Res, asrt9Res);
                        testStatus = false;
                    }
                    #endregion

                    #region Vconn_Swap message check
                    // Reads the Type_C_Sources_VCONN field from the VIF. This block runs whatever
                    // testStatus is.
                    Status? vconnVif = ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS(false).GetStaticPortElement(USB_PD_Module_C2_Enums.Type_C_Sources_VCONN);
                    // When TryGetVIFElementStatus_New succeeds and the field is Available, #3 and
                    // #4 are set to Pass without looking at the trace. In every other case the
                    // trace is checked for the VCONN swap and the SOP_1 Discover ID.
                    if (ModuleHelper.TryGetVIFElementStatus_New(vconnVif, asrt3Res, USB_PD_Module_C2_Enums.Type_C_Sources_VCONN, true)
                        && vconnVif == Status.Available)
                    {
                        asrt3Res.UpdateTestResult(TestResult.Pass);
                        asrt4Res.UpdateTestResult(TestResult.Pass);
                    }
                    else
                    {
                        // Uses the entry AMS index from above, which is -1 when the AMS is
                        // missing. The call can clear testStatus through the ref argument.
                        objEprSrcHelper.ValidateUUTsuspendsVconnSwapMessage(iStAMS, iSpAMS, ref asrt3Res, ref testStatus, eRPModeEnterInSPRAMSIndex);

                        #region #4 Discover ID SOP1
                        // The bool it returns is discarded, so a Discover ID failure shows only in
                        // asrt4Res and does not change testStatus here.
                        ValidateUUTdiscoverIDMessage_check(iStAMS, iSpAMS, asrt4Res, testCondRes, testStatus, m_ObjPD2Helper, ref totalMsgListCount);
                        #endregion
                    }
                    #endregion

                    #region  #5 EPR_Mode Succeed Message check
                    // Checks #5 on the UUT side (isTester false). With a null entry AMS the helper
                    // writes nothing, and asrt5Res keeps its initial state.
                    EPREnterSuccessSeqCheck(iStAMS, iSpAMS, asrt5Res, testCondRes, AMSEPRModeEnterInSPR, false);
                    #endregion

                    #region  #6 EPR_Source_Capabilities Message
                    // Checks #6 the same way, against the EPR_Source_Capabilities child of the
                    // entry AMS.
                    EPRSourceCapValidation(iStAMS, iSpAMS, asrt6Res, AMSEPRModeEnterInSPR, false);
                    #endregion

                    #region #7 and #8 Source EPR_Source_Capabilities message and PS_Rdy  check
                    // Covers #7 and #8 and can clear testStatus through the ref argument. Its
                    // return value is not used.
                    ValidateUUTeprSourceCapMessage(iStAMS, iSpAMS, asrt7Res, asrt8Res, testCondRes, totalMsgList, ref totalMsgListCount, ref testStatus, m_ObjPD2Helper);
                    #endregion

                    #region #9 EPR exit Mode message check
                    // The exit check's result replaces testStatus. Its result object is asrt9Res,
                    // even though the helper's parameter is named asrt6Res.
                    testStatus = ValidateEPRModeExitMessage(iStAMS, iSpAMS, asrt9Res,
                        testCondRes, totalMsgList, ref totalMsgListCount, testStatus, m_ObjPD2Helper);
                    #endregion

                    #region #9 Source capabilities message and GOODCRC
                    // Second part of #9: source capabilities after the exit. It does not read
                    // testStatus on entry, so it runs even after earlier failures.
                    ValidateSourceCapMessage(iStAMS, iSpAMS, asrt9Res, testCondRes, totalMsgList, ref totalMsgListCount, ref testStatus);
                    #endregion
                }
                else
                {
                    // UUT not EPR capable: #1 fails with its own text, and #2 to #9 are Skipped
                    // with StrTesDesc.
                    asrt1Res.UpdateTestResult(TestResult.Fail);
                    asrt1Res.UpdateTestDesc("Assertion failed since EPR mode capable field is set to 0 in the Source Capabilities message sent by UUT", -1);

                    asrt2Res.UpdateTestResult(TestResult.Skipped);
                    asrt2Res.UpdateTestDesc(StrTesDesc, -1);

                    asrt3Res.UpdateTestResult(TestResult.Skipped);
                    asrt3Res.UpdateTestDesc(StrTesDesc, -1);

                    asrt4Res.UpdateTestResult(TestResult.Skipped);
                    asrt4Res.UpdateTestDesc(StrTesDesc, -1);

                    asrt5Res.UpdateTestResult(TestResult.Skipped);
                    asrt5Res.UpdateTestDesc(StrTesDesc, -1);

                    asrt6Res.UpdateTestResult(TestResult.Skipped);
                    asrt6Res.UpdateTestDesc(StrTesDesc, -1);

                    asrt7Res.UpdateTestResult(TestResult.Skipped);
                    asrt7Res.UpdateTestDesc(StrTesDesc, -1);

                    asrt8Res.UpdateTestResult(TestResult.Skipped);
                    asrt8Res.UpdateTestDesc(StrTesDesc, -1);

                    asrt9Res.UpdateTestResult(TestResult.Skipped);
                    asrt9Res.UpdateTestDesc(StrTesDesc, -1);

                }
            }

            catch (Exception ex)
            {
                // Logs the exception. Assertions not yet written keep the state they had.
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
        }

        /// <summary>
        /// Used when the tester's EPR_Mode Enter cannot be found. #1 becomes Err, pointing at the
        /// tester side, and #2 to #9 become Skipped with no description of their own.
        /// </summary>
        private static void UpdateTestResultEPREnterAMSMissing(PDTestResult asrt1Res, PDTestResult asrt2Res,
            PDTestResult asrt3Res, PDTestResult asrt4Res, PDTestResult asrt5Res, PDTestResult asrt6Res,
            PDTestResult asrt7Res, PDTestResult asrt8Res, PDTestResult asrt9Res)
        {
            asrt1Res.UpdateTestResult(TestResult.Err);
            asrt1Res.UpdateTestDesc("Couldn't capture Tester's EPR Mode Enter message sequence", -1);

            asrt2Res.UpdateTestResult(TestResult.Skipped);
            asrt3Res.UpdateTestResult(TestResult.Skipped);
            asrt4Res.UpdateTestResult(TestResult.Skipped);
            asrt5Res.UpdateTestResult(TestResult.Skipped);
            asrt6Res.UpdateTestResult(TestResult.Skipped);
            asrt7Res.UpdateTestResult(TestResult.Skipped);
            asrt8Res.UpdateTestResult(TestResult.Skipped);
            asrt9Res.UpdateTestResult(TestResult.Skipped);
        }

        #region #2 EPR Mode Enter Ack message
        /// <summary>
        /// Assertion #2 finds the UUT's reply to the EPR_Mode Enter (element 1 of the entry AMS)
        /// and grades it against the EPR_Supported_As_Src VIF field. It does nothing when
        /// testStatus is false. It returns testStatus, which it sets false only on the Reject path.
        /// </summary>
        private bool ValidateUUTEPRModeEnterAckMessage(int iStAMS, int iSpAMS, PDTestResult asrt2Res, bool testStatus,
            PDValidationHelper objValHelper, int totalMsgListCount)
        {
            if (testStatus)
            {
                GetDesiredAMS_Param desiredAMSParam_EPRResponse = new GetDesiredAMS_Param(iStAMS, iSpAMS, AMSName.EPR_Mode_Entry_Process_As_Consumer_As_VCONN_Source, SOP_TYPE.SOP,
                    false);
                // This lookup passes no AMSStatus argument, unlike the entry lookup in the caller.
                AtomicMessageSequence AMSEPRResponse = m_ObjPD2Helper.GetDesiredAMS(desiredAMSParam_EPRResponse, true, 0);

                if (AMSEPRResponse != null)
                {
                    Status? vif = ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS(false).GetStaticPortElement(USB_PD_Module_C2_Enums.EPR_Supported_As_Src);

                    // A VIF value of Missing is an Err on #2 before the trace is looked at.
                    // Available and NotAvailable decide the verdict in the branches below.
                    if (vif == Status.Missing)
                    {
                        asrt2Res.UpdateTestResult(TestResult.Err);
                        asrt2Res.UpdateTestDesc("VIF field EPR_Supported_As_Source is missing", -1);
                    }
                    else if (AMSEPRResponse.ExpAMS.AmsElement[1] != null)
                    {
                        // Element 1 holds the reply. An index outside 0 to count-1 marks #2 as
                        // Fail.
                        int eprModeAckMsgIndex = AMSEPRResponse.ExpAMS.AmsElement[1].ObtainedPDMsgIndex;
                        if ((eprModeAckMsgIndex < 0) || !(eprModeAckMsgIndex < totalMsgListCount))
                        {
                            asrt2Res.UpdateTestResult(TestResult.Fail);
                            asrt2Res.UpdateTestDesc(string.Format("Couldn't capture DUT's {0} message sequence", AMSName.EPR_Mode_Entry_Process_As_Consumer_As_VCONN_Source), -1);
                        }
                        else
                        {
                            PDMessage eRPModeEnterAckInSPR = m_ObjConfHelp.StrmServ.ObjCClinestreamer_PortA.TotalmsgList[eprModeAckMsgIndex];
                            if (eRPModeEnterAckInSPR != null)
                            {
                                //check if the EPR_Mode Enter Ack message is sent
                                if ((eRPModeEnterAckInSPR.msgType == MsgType.EXT)
                                    && (eRPModeEnterAckInSPR.msgTypeSec == MsgTypeSec.EPR_Mode_Enter_Acknowledged)
                                    && (eRPModeEnterAckInSPR.IsTesterMsg == false))
                                {
                                    // Expects Action = Enter_Acknowledged and Data = zero from the
                                    // UUT. The sixth argument is false here, while the tester-side
                                    // Enter checks pass true.
                                    objValHelper.CheckPDOElement(asrt2Res, PDOEnum.EPR_Mode_ActionField, (double)EPRModeAction.Enter_Acknowledged, eRPModeEnterAckInSPR, 0, false,
                                        string.Format("Action field set to {0} at protocol index {1}", (double)EPRModeAction.Enter_Acknowledged, eRPModeEnterAckInSPR.ActualGlobalIndex));
                                    objValHelper.CheckPDOElement(asrt2Res, PDOEnum.EPR_Mode_DataField, ((double)CommonValues.EPR_Data_Zero), eRPModeEnterAckInSPR, 0, false,
                                        string.Format("Data field set to {0} at protocol index {1}", (double)CommonValues.EPR_Data_Zero, eRPModeEnterAckInSPR.ActualGlobalIndex));

                                    asrt2Res.UpdateTestDesc("UUT responded with EPR_Mode Enter Ack message", -1);

                                    // An Ack passes only when the VIF says EPR is supported. An
                                    // Ack with VIF Available gives Pass, and an Ack with VIF
                                    // NotAvailable gives Fail.
                                    if (vif.Value == Status.Available)
                                    {
                                        asrt2Res.UpdateTestResult(TestResult.Pass);
                                    }
                                    else
                                    {
                                        asrt2Res.UpdateTestResult(TestResult.Fail);
                                    }
                                    asrt2Res.UpdateTestDesc(string.Format("UUT did respond with {0} at the protocol index", eRPModeEnterAckInSPR.msgType) +
                                        string.Format(" {0} and VIF field EPR_Supported_As_Source is {1} ", eRPModeEnterAckInSPR.ActualGlobalIndex, vif.Value), -1);
                                }
                                else if (eRPModeEnterAckInSPR.msgType == MsgType.MsgReject)
                                {
                                    // On a Reject, #2 passes only when the VIF says EPR is not
                                    // supported. A Reject with VIF NotAvailable gives Pass, and
                                    // with VIF Available gives Fail. Either way testStatus becomes
                                    // false, so the caller stops after #2.
                                    if (vif.Value == Status.NotAvailable)
                                    {
                                        asrt2Res.UpdateTestResult(TestResult.Pass);
                                    }
                                    else
                                    {
                                        asrt2Res.UpdateTestResult(TestResult.Fail);
                                    }
                                    asrt2Res.UpdateTestDesc(string.Format("UUT did respond with {0} at the protocol index", eRPModeEnterAckInSPR.msgType) +
                                        string.Format(" {0} and VIF field EPR_Supported_As_Source is {1} ", eRPModeEnterAckInSPR.ActualGlobalIndex, vif.Value), -1);
                                    testStatus = false;
                                }
                                else
                                {
                                    // Any other reply fails #2 but leaves testStatus true, so the
                                    // caller goes on to #3.
                                    asrt2Res.UpdateTestResult(TestResult.Fail);
                                    asrt2Res.UpdateTestDesc(string.Format("UUT did respond with {0} at the protocol index {1}",
                                        eRPModeEnterAckInSPR.msgType, eRPModeEnterAckInSPR.ActualGlobalIndex), -1);
                                }
                                // Attaches the reply packet to #2 in all three outcomes above.
                                asrt2Res.MapPacketDetails(eRPModeEnterAckInSPR, null, null, true);
                            }
                            else
                            {
                                asrt2Res.UpdateTestResult(TestResult.Fail);
                                asrt2Res.UpdateTestDesc(string.Format("Couldn't capture Tester's {0} message", eRPModeEnterAckInSPR), -1);
                            }
                        }
                    }
                    else
                    {
                        // The reply element is null: #2 fails and testStatus stays true.
                        asrt2Res.UpdateTestResult(TestResult.Fail);
                        asrt2Res.UpdateTestDesc("UUT's EPR mode Enter Ack message sequence not found", -1);
                    }
                }
                else
                {
                    // No entry AMS: #2 fails and testStatus stays true.
                    asrt2Res.UpdateTestResult(TestResult.Fail);
                    asrt2Res.UpdateTestDesc("UUT's EPR mode Enter Ack message sequence not found", -1);
                }
            }
            return testStatus;
        }
        #endregion

        #region #4 Discover ID SOP1
        /// <summary>
        /// Assertion #4 looks inside the consumer-as-VCONN-source entry AMS for the
        /// GenericVDMInit_Discovery_Msgs child on SOP_1. It passes #4 when that child's first
        /// message is a VDM sent by the UUT on SOP_1. It does nothing when testStatus is false, and
        /// returns testStatus, which is cleared on the missing-AMS and bad-index paths.
        /// </summary>
        private bool ValidateUUTdiscoverIDMessage_check(int iStAMS, int iSpAMS, PDTestResult asrt4Res,
            PDTestResult testCondRes, bool testStatus, PDValidationHelper objValHelper, ref int totalMsgListCount)
        {
            #region #4 VDM Discover SOP1
            if (testStatus)
            {
                GetDesiredAMS_Param desiredAMSParam_GetVDM;
                // Uses the shorter GetDesiredAMS_Param constructor and the three-argument
                // GetDesiredAMS call.
                desiredAMSParam_GetVDM = new GetDesiredAMS_Param(iStAMS, iSpAMS, AMSName.EPR_Mode_Entry_Process_As_Consumer_As_VCONN_Source, SOP_TYPE.SOP);
                AtomicMessageSequence AMSParentVDMResponse = m_ObjPD2Helper.GetDesiredAMS(desiredAMSParam_GetVDM, true, 0);
                if (AMSParentVDMResponse != null)
                {
                    // Looks for the child sequence on SOP_1 even though the parent sequence was
                    // searched on SOP.
                    AtomicMessageSequence AMSChildVDMResponse = AMSParentVDMResponse.GetDesiredChildList(AMSName.GenericVDMInit_Discovery_Msgs, SOP_TYPE.SOP_1);
                    if (AMSChildVDMResponse != null)
                    {
                        int eprModeEnterMsgIndex = AMSChildVDMResponse.ExpAMS.AmsElement[0].ObtainedPDMsgIndex;
                        // An index outside 0 to count-1 is reported as the UUT never sending the
                        // Discover ID request.
                        if ((eprModeEnterMsgIndex < 0) || !(eprModeEnterMsgIndex < totalMsgListCount))
                        {
                            asrt4Res.UpdateTestResult(TestResult.Fail);
                            asrt4Res.UpdateTestDesc("UUT did not initiate Discover ID initiator message", -1);
                            testStatus = false;
                        }
                        else
                        {
                            PDMessage discovIdMsgSPR = m_ObjConfHelp.StrmServ.ObjCClinestreamer_PortA.TotalmsgList[eprModeEnterMsgIndex];
                            // A message that exists but is not a UUT VDM on SOP_1 leaves asrt4Res
                            // unchanged.
                            if (discovIdMsgSPR.msgType == MsgType.VDM && discovIdMsgSPR.IsTesterMsg == false
                                && discovIdMsgSPR.sopType == SOP_TYPE.SOP_1)
                            {
                                #region DUT initiation

                                if (discovIdMsgSPR != null)
                                {
                                    asrt4Res.UpdateTestResult(TestResult.Pass);
                                    asrt4Res.UpdateTestDesc(string.Format("DUT sent SOP1 Discover ID message at" +
                                        $" protocol index {discovIdMsgSPR.ActualGlobalIndex}"), -1);
                                }
                                else
                                {
                                    asrt4Res.UpdateTestResult(TestResult.Fail);
                                    asrt4Res.UpdateTestDesc(string.Format("Response message not found for UUT initiated Discover ID at" +
                                        $" protocol index{discovIdMsgSPR.ActualGlobalIndex}"), -1);
                                    testStatus = false;
                                }

                                #endregion
                            }
                        }
                    }
                    else
                    {
                        // The parent AMS exists but has no SOP_1 discovery child: #4 fails and
                        // testStatus is cleared.
                        asrt4Res.UpdateTestResult(TestResult.Fail);
                        asrt4Res.UpdateTestDesc("UUT did not initiate the Discover ID message / Check the Discover ID AMS", -1);
                        testStatus = false;
                    }
                }
                else
                {
                    asrt4Res.UpdateTestResult(TestResult.Fail);
                    asrt4Res.UpdateTestDesc("UUT did not initiate Discover ID message", -1);
                    testStatus = false;
                }
            }
            #endregion
            return testStatus;
        }
        #endregion

        #region #7 and #8 Source EPR_Source_Capabilities message and PS_Rdy  check
        /// <summary>
        /// Assertions #7 and #8 take the EPR_Source_Capabilities child of the entry AMS. They then
        /// follow the tester's EPR_Request, the UUT's Accept and the UUT's PS_Rdy. The AMS is
        /// looked up before testStatus is read; with testStatus false, both assertions fail with a
        /// fixed text and nothing else is searched.
        /// </summary>
        private bool ValidateUUTeprSourceCapMessage(int iStAMS, int iSpAMS, PDTestResult asrt7Res, PDTestResult asrt8Res,
            PDTestResult testCondRes, List<PDMessage> totalMsgList, ref int totalMsgListCount, ref bool testStatus
           , PDValidationHelper objValHelper)
        {
            #region EPR Source Cap message
            GetDesiredAMS_Param desiredAMSParam_EPREnter;

            desiredAMSParam_EPREnter = new GetDesiredAMS_Param(iStAMS, iSpAMS, AMSName.EPR_Mode_Entry_Process_As_Consumer_As_VCONN_Source, SOP_TYPE.SOP);
            AtomicMessageSequence AMSEPRModeEnterInSPR = m_ObjPD2Helper.GetDesiredAMS(desiredAMSParam_EPREnter, true, 0);


            if (testStatus)
            {
                if (AMSEPRModeEnterInSPR != null)
                {
                    AtomicMessageSequence enterSourceCaps = AMSEPRModeEnterInSPR.GetDesiredChildList(AMSName.EPR_Source_Capabilities, SOP_TYPE.SOP);

                    if (enterSourceCaps != null)
                    {
                        int eprSrcCapIndex = enterSourceCaps.ExpAMS.AmsElement[0].ObtainedPDMsgIndex;
                        // Uses <= 0 rather than < 0 because the message just before this one is
                        // read next; index 0 would need position -1.
                        if (eprSrcCapIndex <= 0 || !(eprSrcCapIndex < totalMsgListCount))
                        {
                            asrt7Res.UpdateTestResult(TestResult.Fail);
                            asrt7Res.UpdateTestDesc("UUT did not initiate EPR source capabilities message", -1);
                            testStatus = false;
                        }
                        else
                        {
                            // gcEPRSrcCap is the message at the child's first index, and
                            // uutEPRSrcCap is the one directly before it.
                            PDMessage gcEPRSrcCap = m_ObjConfHelp.StrmServ.ObjCClinestreamer_PortA.TotalmsgList[eprSrcCapIndex];
                            PDMessage uutEPRSrcCap = m_ObjConfHelp.StrmServ.ObjCClinestreamer_PortA.TotalmsgList[eprSrcCapIndex-1];

                            // When the first PDO slot of that message is null and the gap from the
                            // earlier message's stop to its start is at most 1, the child AMS goes
                            // to objEprSrcHelper.CP13 with asrt8Res, and #7 is left as it is.
                            if (gcEPRSrcCap.PdoList[0] == null && (gcEPRSrcCap.dStartTime - uutEPRSrcCap.dStopTime) <= 1)
                            {
                                objEprSrcHelper.CP13(iSpAMS, asrt8Res, enterSourceCaps);
                            }
                            
                            else
                            {
                                // Element 1 of the child is the tester's EPR_Request. An unusable
                                // index marks #7 as Err and #8 as Skipped, and clears testStatus.
                                int eprRequestIndex = enterSourceCaps.ExpAMS.AmsElement[1].ObtainedPDMsgIndex;

                                if (eprRequestIndex <= 0 || !(eprRequestIndex < totalMsgListCount))
                                {
                                    asrt7Res.UpdateTestResult(TestResult.Err);
                                    asrt7Res.UpdateTestDesc("Tester did not initiate EPR Request message", -1);
                                    asrt8Res.UpdateTestResult(TestResult.Skipped);
                                    testStatus = false;
                                }
                                else
                                {
                                    PDMessage uutGetRespSuccess = null;
                                    // Scans forward from the source cap's ActualGlobalIndex,
                                    // treated as a position in TotalmsgList, to the end of the
                                    // list. It stops at the first message whose msgTypeSec as an
                                    // int is 179 and whose msgID is 7.
                                    for (int index = gcEPRSrcCap.ActualGlobalIndex; index < m_ObjConfHelp.StrmServ.ObjCClinestreamer_PortA.TotalmsgList.Count; index++)
                                    {
                                        if (((int)m_ObjConfHelp.StrmServ.ObjCClinestreamer_PortA.TotalmsgList[index].msgTypeSec == 179))
                                        {
                                            if (m_ObjConfHelp.StrmServ.ObjCClinestreamer_PortA.TotalmsgList[index].msgID == 7)
                                            {
                                                uutGetRespSuccess = m_ObjConfHelp.StrmServ.ObjCClinestreamer_PortA.TotalmsgList[index];
                                                break;
                                            }
                                        }
                                    }

                                    // No such message: #7 and #8 both become Err, and testStatus
                                    // is left unchanged.
                                    if (uutGetRespSuccess == null)
                                    {
                                        asrt7Res.UpdateTestResult(TestResult.Err);
                                        asrt7Res.UpdateTestDesc(string.Format("Check the Test Check assertion 7 in the protcol trace"), -1);
                                        asrt8Res.UpdateTestResult(TestResult.Err);
                                    }
                                    else
                                    {
                                        #region Accept Message check and PS_Rdy check as part of test case #8
                                        // Looks at the message right after the one found. When it
                                        // is an EPR_Request the Accept and PS_Rdy checks run;
                                        // otherwise #7 and #8 are both set to Pass.
                                        if ( m_ObjConfHelp.StrmServ.ObjCClinestreamer_PortA.TotalmsgList[uutGetRespSuccess.ActualGlobalIndex + 1].msgType == MsgType.EPR_Request)
                                        {
                                            PDMessage gcAccept = m_ObjConfHelp.StrmServ.ObjCClinestreamer_PortA.TotalmsgList[uutGetRespSuccess.ActualGlobalIndex + 1];
                                            // The request must come from the tester. Otherwise #7
                                            // and #8 become Err, as a tester-side problem.
                                            if (gcAccept.msgType == MsgType.EPR_Request && (gcAccept.IsTesterMsg == true) )
                                            {
                                                // Checks the tester's request fields:
                                                // OperatingCurrent must read 1, reported as the
                                                // object field, and MaxOperatingCurrent 0.1.
                                                objValHelper.CheckPDOElement(asrt7Res, PDOEnum.OperatingCurrent, 1,
                                                    gcAccept, 0, true, string.Format("Object field set to 1 at protocol index {0}", gcAccept.ActualGlobalIndex));
    
                                                objValHelper.CheckPDOElement(asrt7Res, PDOEnum.MaxOperatingCurrent, 0.1, //(0.1 * 1000)=100mA 
                                                    gcAccept, 0, true, string.Format("Maximum Operating Current field set to 100mA at protocol index {0}", gcAccept.ActualGlobalIndex));

                                                // Searches totalMsgList from the request's position
                                                // for the UUT's Accept on SOP. The variable named
                                                // uutGCGetRespGoodCRC holds that Accept.
                                                ValidateMsgSeq validateMsg1 = new ValidateMsgSeq(MsgType.Accept, false, 0, SOP_TYPE.SOP, 0, MsgTypeSec.Cntrl_Msg_Not_Spec);
                                                PDMessage uutGCGetRespGoodCRC = m_ObjPD2Helper.objHelper.Get_PDMessage(totalMsgList, validateMsg1, SOP_TYPE.SOP, null, gcAccept.ActualGlobalIndex);
                                                // An Accept passes #7. Any other result fails #7 and
                                                // clears testStatus, but the PS_Rdy search below
                                                // still runs.
                                                if (uutGCGetRespGoodCRC.msgType == MsgType.Accept)
                                                {
                                                    asrt7Res.UpdateTestResult(TestResult.Pass);
                                                    asrt7Res.UpdateTestDesc("UUT responded with Accept message.", -1);
                                                }
                                                else
                                                {
                                                    asrt7Res.UpdateTestResult(TestResult.Fail);
                                                    asrt7Res.UpdateTestDesc("UUT did not respond with Accept message.", -1);
                                                    testStatus = false;
                                                }

                                                // Searches again from the request's position, this
                                                // time for the UUT's PS_Rdy.
                                                ValidateMsgSeq validateMsg = new ValidateMsgSeq(MsgType.PS_Rdy, false, 0, SOP_TYPE.SOP, 0, MsgTypeSec.Cntrl_Msg_Not_Spec);
                                                PDMessage uutGCGetRespEPRSucc = m_ObjPD2Helper.objHelper.Get_PDMessage(totalMsgList, validateMsg, SOP_TYPE.SOP, null, gcAccept.ActualGlobalIndex);
                                                if (uutGCGetRespEPRSucc.msgType == MsgType.PS_Rdy)
                                                {
                                                    double uutPS_Rdy_StopTime = uutGCGetRespGoodCRC.dStopTime;
                                                    double gGCPS_Rdy_StartTime = uutGCGetRespEPRSucc.dStartTime;
                                                    // The gap is PS_Rdy start minus Accept stop,
                                                    // compared with EPR_tPSTransition_max_ms. For
                                                    // example, an Accept stopping at 200.0 and a PS_Rdy
                                                    // starting at 410.0 give a gap of 210.0, which
                                                    // passes #8 only if the limit is at least 210.
                                                    double timeGap = gGCPS_Rdy_StartTime - uutPS_Rdy_StopTime;
                                                    if (timeGap <= PDSpecLimits.EPR_tPSTransition_max_ms)
                                                    {
                                                        asrt8Res.UpdateTestResult(TestResult.Pass);
                                                        asrt8Res.UpdateTestDesc("UUT responded with Ps_Rdy message.", -1);
                                                    }
                                                    else
                                                    {
                                                        asrt8Res.UpdateTestResult(TestResult.Fail);
                                                        asrt8Res.UpdateTestDesc("UUT did not respond with Ps_Rdy message.", -1);
                                                        testStatus = false;
                                                    }
                                                }
                                                else
                                                {
                                                    // When no PS_Rdy is found, the Fail is written to
                                                    // #7, and #8 keeps whatever state it had.
                                                    asrt7Res.UpdateTestResult(TestResult.Fail);
                                                    asrt7Res.UpdateTestDesc("UUT did not respond with Ps_Rdy message.", -1);
                                                    testStatus = false;
                                                }
                                            }
                                            else
                                            {
                                                // The message after the found one is an EPR_Request
                                                // but not from the tester: #7 and #8 become Err, and
                                                // testStatus is left unchanged.
                                                asrt7Res.UpdateTestResult(TestResult.Err);
                                                asrt7Res.UpdateTestDesc($"Tester failed to send the EPR_Reqest message at the " +
                                                $"protocol index {gcAccept.ActualGlobalIndex}", -1);
                                                asrt8Res.UpdateTestResult(TestResult.Err);
                                            }
                                            
                                        }
                                        #endregion
                                        else
                                        {
                                            // No EPR_Request after the found message: #7 and #8
                                            // pass without the Accept or PS_Rdy checks.
                                            asrt7Res.UpdateTestResult(TestResult.Pass);
                                            asrt8Res.UpdateTestResult(TestResult.Pass);
                                        }
                                    }
                                }
                            }
                        }
                    }
                    else
                    {
                        // No EPR_Source_Capabilities child: #7 and #8 fail, and testStatus is
                        // unchanged.
                        asrt7Res.UpdateTestDesc("Check the EPR_Source_Capabilities AMS and confirm the failure", -1);
                        asrt7Res.UpdateTestResult(TestResult.Fail);
                        asrt8Res.UpdateTestResult(TestResult.Fail);
                    }
                }
                else
                {
                    // No entry AMS in the window: #7 and #8 fail, and testStatus is unchanged.
                    asrt7Res.UpdateTestDesc("Check the EPR_Mode_Enter AMS and confirm the failure", -1);
                    asrt7Res.UpdateTestResult(TestResult.Fail);
                    asrt8Res.UpdateTestResult(TestResult.Fail);
                }
            }
            else
            {
                // testStatus was already false on entry: #7 and #8 fail, and testStatus stays
                // false.
                asrt7Res.UpdateTestResult(TestResult.Fail);
                asrt7Res.UpdateTestDesc("UUT sent the EPR source cap message with " +
                    "PDOs or the Source caps message was received within 1 second", -1);
                asrt8Res.UpdateTestResult(TestResult.Fail);
                testStatus = false;
            }

            #endregion

            return testStatus;
        }
        #endregion

        /// <summary>
        /// Part of assertion #9; the caller passes asrt9Res as asrt6Res. It finds the
        /// EPR_Mode_Exit_Initiated_By_Consumer_As_VCONN_Source AMS and checks that its first
        /// message is an extended EPR_Mode Exit, sent by either side. When testStatus is false it
        /// only records a Fail. It returns the updated flag, and false after any exception.
        /// </summary>
        private bool ValidateEPRModeExitMessage(int iStAMS, int iSpAMS,
            PDTestResult asrt6Res, PDTestResult testCondRes, List<PDMessage> totalMsgList,ref int totalMsgListCount, bool testStatus,
            PDValidationHelper objValHelper)
        {
            #region EPR exit Mode message check
            try
            {
                if (testStatus)
                {
                    GetDesiredAMS_Param desiredAMSParam_EPRModeExit;

                    desiredAMSParam_EPRModeExit = new GetDesiredAMS_Param(iStAMS, iSpAMS, AMSName.EPR_Mode_Exit_Initiated_By_Consumer_As_VCONN_Source, SOP_TYPE.SOP);

                    AtomicMessageSequence EPRModeExitMsgSPR = m_ObjPD2Helper.GetDesiredAMS(desiredAMSParam_EPRModeExit, true, 0);

                    if (EPRModeExitMsgSPR != null)
                    {
                        int iEprModeExitMsgIndex = EPRModeExitMsgSPR.ExpAMS.AmsElement[0].ObtainedPDMsgIndex;
                        // Uses <= 0, so index 0 is treated as not found, just like out-of-range
                        // indices.
                        if ((iEprModeExitMsgIndex <= 0) || !(iEprModeExitMsgIndex < totalMsgListCount))
                        {
                            asrt6Res.UpdateTestResult(TestResult.Fail);
                            asrt6Res.UpdateTestDesc("UUT did not initiate EPR source capabilities message", -1);
                            testStatus = false;
                        }
                        else
                        {
                            PDMessage eprModeExitMsg = m_ObjConfHelp.StrmServ.ObjCClinestreamer_PortA.TotalmsgList[iEprModeExitMsgIndex];

                            // A UUT-sent Exit: the GoodCRC that follows it is found first. When
                            // the computed gap is not positive, Action = Exit and Data = zero are
                            // checked; a positive gap fails the assertion and clears testStatus.
                            if (eprModeExitMsg.msgType == MsgType.EXT && eprModeExitMsg.msgTypeSec == MsgTypeSec.EPR_Mode_Exit
                                && eprModeExitMsg.IsTesterMsg == false)
                            {
                                // The second ValidateMsgSeq argument is false for the UUT-sent
                                // Exit and true in the tester-sent branch below. Otherwise the two
                                // branches differ only in their failure text.
                                ValidateMsgSeq validateMsg = new ValidateMsgSeq(MsgType.GOODCRC, false, 0, SOP_TYPE.SOP, 0, MsgTypeSec.Cntrl_Msg_Not_Spec);
                                PDMessage UUTGoodCRCAckMsg = m_ObjPD2Helper.objHelper.Get_PDMessage(totalMsgList, validateMsg, SOP_TYPE.SOP, null, eprModeExitMsg.ActualGlobalIndex);

                                double gcEprModeExitMsgStartTime = eprModeExitMsg.dStartTime;
                                double uutGoodCRCMsgStopTime = UUTGoodCRCAckMsg.dStopTime;
                                uutGoodCRCMsgStopTime = eprModeExitMsg.dStopTime;

                                double gcEprModeExitAckMsgToUUTGoodCRCMsgStopTimeGap = gcEprModeExitMsgStartTime - uutGoodCRCMsgStopTime;
                                if ((gcEprModeExitAckMsgToUUTGoodCRCMsgStopTimeGap) > 0)
                                {
                                    asrt6Res.UpdateTestDesc($"Tester did not send GoodCRC of the EPR_Mode message within 250ms at protocol index {eprModeExitMsg.ActualGlobalIndex}", -1);
                                    asrt6Res.UpdateTestResult(TestResult.Fail);
                                    testStatus = false;
                                }
                                else
                                {
                                    objValHelper.CheckPDOElement(asrt6Res, PDOEnum.EPR_Mode_ActionField, (double)EPRModeAction.Exit, eprModeExitMsg, 0, true,
                                        string.Format("Action field set to {0} at protocol index {1}", (double)EPRModeAction.Exit, eprModeExitMsg.ActualGlobalIndex));
                                    objValHelper.CheckPDOElement(asrt6Res, PDOEnum.EPR_Mode_DataField, (double)CommonValues.EPR_Data_Zero, eprModeExitMsg, 0, true,
                                        string.Format("Data field set to {0} at protocol index {1}", (double)CommonValues.EPR_Data_Zero, eprModeExitMsg.ActualGlobalIndex));
                                }
                            }
                            else if (eprModeExitMsg.msgType == MsgType.EXT && eprModeExitMsg.msgTypeSec == MsgTypeSec.EPR_Mode_Exit
                                && eprModeExitMsg.IsTesterMsg == true)
                            {
                                // A tester-sent Exit: same steps as the UUT branch, with the
                                // GoodCRC search flag set to true.
                                ValidateMsgSeq validateMsg = new ValidateMsgSeq(MsgType.GOODCRC, true, 0, SOP_TYPE.SOP, 0, MsgTypeSec.Cntrl_Msg_Not_Spec);
                                PDMessage UUTGoodCRCAckMsg = m_ObjPD2Helper.objHelper.Get_PDMessage(totalMsgList, validateMsg, SOP_TYPE.SOP, null, eprModeExitMsg.ActualGlobalIndex);

                                double gcEprModeExitMsgStartTime = eprModeExitMsg.dStartTime;
                                double uutGoodCRCMsgStopTime = UUTGoodCRCAckMsg.dStopTime;
                                uutGoodCRCMsgStopTime = eprModeExitMsg.dStopTime;

                                double gcEprModeExitAckMsgToUUTGoodCRCMsgStopTimeGap = gcEprModeExitMsgStartTime - uutGoodCRCMsgStopTime;
                                if ((gcEprModeExitAckMsgToUUTGoodCRCMsgStopTimeGap) > 0)
                                {
                                    asrt6Res.UpdateTestDesc($"Tester did not send GoodCRC of the EPR_Mode message within 100ms at protocol index {eprModeExitMsg.ActualGlobalIndex}", -1);
                                    asrt6Res.UpdateTestResult(TestResult.Fail);
                                    testStatus = false;
                                }
                                else
                                {
                                    objValHelper.CheckPDOElement(asrt6Res, PDOEnum.EPR_Mode_ActionField, (double)EPRModeAction.Exit, eprModeExitMsg, 0, true,
                                        string.Format("Action field set to {0} at protocol index {1}", (double)EPRModeAction.Exit, eprModeExitMsg.ActualGlobalIndex));
                                    objValHelper.CheckPDOElement(asrt6Res, PDOEnum.EPR_Mode_DataField, (double)CommonValues.EPR_Data_Zero, eprModeExitMsg, 0, true,
                                        string.Format("Data field set to {0} at protocol index {1}", (double)CommonValues.EPR_Data_Zero, eprModeExitMsg.ActualGlobalIndex));
                                }
                            }
                            else
                            {
                                // The message is not an extended EPR_Mode_Exit: the assertion
                                // fails and testStatus is cleared.
                                asrt6Res.UpdateTestResult(TestResult.Fail);
                                asrt6Res.UpdateTestDesc("Tester/UUT failed to send the EPR_Mode message", -1);
                                testStatus = false;
                            }
                        }
                    }
                    else
                    {
                        // No exit AMS in the window: the assertion fails, naming that AMS so it
                        // can be checked in the trace.
                        asrt6Res.UpdateTestResult(TestResult.Fail);
                        asrt6Res.UpdateTestDesc($"Check the {AMSName.EPR_Mode_Exit_Initiated_By_Consumer_As_VCONN_Source} and confirm the failure", -1);
                        testStatus = false;
                    }

                }
                else
                {
                    asrt6Res.UpdateTestResult(TestResult.Fail);
                    asrt6Res.UpdateTestDesc("UUT did not initiate EPR source capabilities message", -1);
                    testStatus = false;
                }
            }
            catch (Exception ex)
            {
                // Any exception is logged and reported to the caller as testStatus false.
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
                testStatus = false;
            }
            #endregion

            return testStatus;
        }

        #region Source capabilities message and GOODCRC
        /// <summary>
        /// Second part of #9. After the EPR_Mode Exit, it checks the Source_Capabilities timing
        /// against the UUT's GoodCRC, then passes the exit AMS to objEprSrcHelper.CP11. It runs
        /// whatever testStatus is on entry and can only clear it.
        /// </summary>
        private void ValidateSourceCapMessage(int iStAMS, int iSpAMS, PDTestResult asrt9Res, PDTestResult testCondRes,
            List<PDMessage> totalMsgList, ref int totalMsgListCount, ref bool testStatus)
        {
            GetDesiredAMS_Param desiredAMSParam_EPRModeExit;

            desiredAMSParam_EPRModeExit = new GetDesiredAMS_Param(iStAMS, iSpAMS, AMSName.EPR_Mode_Exit_Initiated_By_Consumer_As_VCONN_Source, SOP_TYPE.SOP);

            AtomicMessageSequence EPRModeExitMsgSPR = m_ObjPD2Helper.GetDesiredAMS(desiredAMSParam_EPRModeExit, true, 0);

            if (EPRModeExitMsgSPR != null)
            {
                int iEprModeExitMsgIndex = EPRModeExitMsgSPR.ExpAMS.AmsElement[0].ObtainedPDMsgIndex;


                // Here index 0 is accepted (< 0), whereas the exit check above rejects it. An
                // out-of-range index gives Err and returns at once.
                if ((iEprModeExitMsgIndex < 0) || !(iEprModeExitMsgIndex < totalMsgListCount))
                {
                    asrt9Res.UpdateTestDesc("Unexpected error in the AMS sequence", -1);
                    asrt9Res.UpdateTestResult(TestResult.Err);
                    testStatus = false;
                    return;
                }
                else
                {
                PDMessage eprModeExitMsg = m_ObjConfHelp.StrmServ.ObjCClinestreamer_PortA.TotalmsgList[iEprModeExitMsgIndex];

                if (eprModeExitMsg.msgType == MsgType.EXT && eprModeExitMsg.msgTypeSec == MsgTypeSec.EPR_Mode_Exit)
                {
                    ValidateMsgSeq validateMsg = new ValidateMsgSeq(MsgType.GOODCRC, false, 0, SOP_TYPE.SOP, 0, MsgTypeSec.Cntrl_Msg_Not_Spec);
                    // The GoodCRC after the Exit, found by searching totalMsgList from the Exit's
                    // position.
                    PDMessage UUTGoodCRCAckMsg = m_ObjPD2Helper.objHelper.Get_PDMessage(totalMsgList, validateMsg, SOP_TYPE.SOP, null, eprModeExitMsg.ActualGlobalIndex);

                    // Takes the message two positions after the Exit as the Source_Capabilities
                    // candidate.
                    PDMessage sourceCapMsg = m_ObjConfHelp.StrmServ.ObjCClinestreamer_PortA.TotalmsgList[iEprModeExitMsgIndex + 2];

                    double sourceCapMsgStartTime = 0;
                    if (eprModeExitMsg.msgType == MsgType.SrcCap)
                        sourceCapMsgStartTime = sourceCapMsg.dStartTime;
                    double uutGoodCRCMsgStopTime = UUTGoodCRCAckMsg.dStopTime;

                    // A positive difference between sourceCapMsgStartTime and the GoodCRC stop
                    // time fails #9 and clears testStatus. Zero or negative passes it.
                    double sourceCapMsgToUutGoodCRCMsgStopTimeGap = sourceCapMsgStartTime - uutGoodCRCMsgStopTime;
                    if ((sourceCapMsgToUutGoodCRCMsgStopTimeGap) > 0)
                    {
                        asrt9Res.UpdateTestDesc($"UUT not sent the Source_Capabilities message within" +
                            $" tFirstSourceCap at protocol index {eprModeExitMsg.ActualGlobalIndex}", -1);
                        asrt9Res.UpdateTestResult(TestResult.Fail);
                        testStatus = false;
                    }
                    else
                    {
                        asrt9Res.UpdateTestResult(TestResult.Pass);
                        asrt9Res.UpdateTestDesc($"UUT sent the Source_Capabilities message within" +
                                $" tFirstSourceCap at protocol index {eprModeExitMsg.ActualGlobalIndex}", -1);
                    }

                        // Called after either timing outcome, with the exit AMS and asrt9Res.
                        objEprSrcHelper.CP11(iSpAMS, asrt9Res, EPRModeExitMsgSPR);
                }
                else
                {
                    // The message at the exit index is not an extended EPR_Mode_Exit: #9 fails and
                    // testStatus is cleared.
                    asrt9Res.UpdateTestResult(TestResult.Fail);
                    asrt9Res.UpdateTestDesc("UUT did not initiate  message", -1);
                    testStatus = false;
                }
            }
            }
            else
            {
                // No exit AMS in the window: #9 fails and testStatus is cleared.
                asrt9Res.UpdateTestResult(TestResult.Fail);
                asrt9Res.UpdateTestDesc("EPR Mode Exit AMS sequence not found", -1);
                testStatus = false;
            }
        }
        #endregion
        #endregion

        #region test case utility functions
        /// <summary>
        /// Assertion #5; the caller passes asrt5Res as asrt3Res. Within the given entry AMS, it
        /// finds the EPR_Mode_Succeed_Sequence child for the side chosen by isTester. It checks the
        /// Enter_Succeeded message's Action and Data fields and times that message from the Enter
        /// message's GoodCRC. It writes nothing when eprEnter is null.
        /// </summary>
        public void EPREnterSuccessSeqCheck(int iStAMS, int iSpAMS, PDTestResult asrt3Res, PDTestResult testCondRes,
            AtomicMessageSequence eprEnter, bool isTester)
        {
            try
            {
                if (eprEnter != null)
                {
                    GetDesiredAMS_Param desiredAMSParam_EPREnterIndi = new GetDesiredAMS_Param(AMSName.EPR_Mode_Succeed_Sequence, SOP_TYPE.SOP, false, isTester);
                    AtomicMessageSequence AMSEPRModeEnterInSPR = eprEnter.GetDesiredChildList(desiredAMSParam_EPREnterIndi);

                    if (AMSEPRModeEnterInSPR != null)
                    {
                        // The index comes straight from the child sequence and is range-checked
                        // before the list lookup.
                        int EPR_Mode_Enter_Succeeded_Index = (int)AMSEPRModeEnterInSPR.ExpAMS.AmsElement[0].ObtainedPDMsgIndex;
                        PDMessage eRPModeEnterAckInSPR = null;

                        if ((EPR_Mode_Enter_Succeeded_Index < 0) || !(EPR_Mode_Enter_Succeeded_Index < m_ObjConfHelp.StrmServ.ObjCClinestreamer_PortA.TotalmsgList.Count))
                        {
                            // Out-of-range index: IdentifyOriginDetail turns isTester into Err for
                            // the tester or Fail for the DUT.
                            asrt3Res.UpdateTestResult(IdentifyOriginDetail(isTester).TstResult);
                            asrt3Res.UpdateTestDesc(string.Format("Check the {0} and confirm the failure", AMSName.EPR_Mode_Succeed_Sequence), -1);
                            return;
                        }

                        eRPModeEnterAckInSPR = m_ObjConfHelp.StrmServ.ObjCClinestreamer_PortA.TotalmsgList[EPR_Mode_Enter_Succeeded_Index];

                        // A message that is not an extended EPR_Mode_Enter_Succeeded leaves the
                        // result unchanged.
                        if (eRPModeEnterAckInSPR.msgType == MsgType.EXT && eRPModeEnterAckInSPR.msgTypeSec == MsgTypeSec.EPR_Mode_Enter_Succeeded)
                        {
                            // Attaches the packet under the "EPR success" label before the field
                            // checks, and again without a label after the timing check.
                            asrt3Res.MapPacketDetails(eRPModeEnterAckInSPR, null, null, true, "EPR success");

                            // Expects Action = Enter_Succeeded and Data = zero. isTester is passed
                            // through as the sixth argument.
                            m_ObjPD2Helper.CheckPDOElement(asrt3Res, PDOEnum.EPR_Mode_ActionField, (double)EPRModeAction.Enter_Succeeded, eRPModeEnterAckInSPR, 0, isTester,
                            "");
                            m_ObjPD2Helper.CheckPDOElement(asrt3Res, PDOEnum.EPR_Mode_DataField, ((double)CommonValues.EPR_Data_Zero), eRPModeEnterAckInSPR, 0, isTester,
                                "");
                            // Ack timing
                            int mGoodCrc = eprEnter.ExpAMS.AmsElement[0].GoodCRCInd;
                            // The GoodCRC position recorded on the parent's first element, the
                            // Enter message, is used directly as a position in TotalmsgList.
                            PDMessage gGoodCrc = m_ObjConfHelp.StrmServ.ObjCClinestreamer_PortA.TotalmsgList[mGoodCrc];
                            // Times the Enter_Succeeded message from that GoodCRC, passing 0 and
                            // 500 as the bounds.
                            m_ObjPD2Helper.ValidateTimeDiff(asrt3Res, gGoodCrc, eRPModeEnterAckInSPR, 0, 500, true
                                , "", "", true);
                            asrt3Res.MapPacketDetails(eRPModeEnterAckInSPR, null, null, true, "");
                        }
                    }
                    else
                    {
                        // A missing Succeed child is a Fail whichever side isTester names.
                        asrt3Res.UpdateTestResult(TestResult.Fail);
                        asrt3Res.UpdateTestDesc(string.Format("Check the {0} and confirm the failure", AMSName.EPR_Mode_Succeed_Sequence), -1);
                    }
                }
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
        }

        /// <summary>
        /// Assertion #6; the caller passes asrt6Res as asrt3Res. It finds the
        /// EPR_Source_Capabilities child of the entry AMS, maps its first message and times it from
        /// the EPR_Mode success message. It then passes the child to objEprSrcHelper.CP13 and flags
        /// an incomplete child sequence. It writes nothing when eprEnter is null.
        /// </summary>
        public void EPRSourceCapValidation(int iStAMS, int iSpAMS, PDTestResult asrt3Res, AtomicMessageSequence eprEnter, bool isTester)
        {
            try
            {
                if (eprEnter != null)
                {
                    GetDesiredAMS_Param desiredAMSParam_EPREnterIndi = new GetDesiredAMS_Param(AMSName.EPR_Source_Capabilities, SOP_TYPE.SOP, false, isTester);
                    AtomicMessageSequence AMSEPRModeEnterInSPR = eprEnter.GetDesiredChildList(desiredAMSParam_EPREnterIndi);

                    if (AMSEPRModeEnterInSPR != null)
                    {
                        int EPR_Mode_Enter_Succeeded_Index = (int)AMSEPRModeEnterInSPR.ExpAMS.AmsElement[0].ObtainedPDMsgIndex;
                        // Only a positive index is used. Zero or negative is reported as a missing
                        // packet with Err.
                        if (EPR_Mode_Enter_Succeeded_Index > 0)
                        {
                            PDMessage eprSourceCapIndi = m_ObjConfHelp.StrmServ.ObjCClinestreamer_PortA.TotalmsgList[EPR_Mode_Enter_Succeeded_Index];

                            asrt3Res.MapPacketDetails(eprSourceCapIndi, null, null, true, "EPR Source capabilities");

                            // Ack timing
                            PDMessage gSucc = m_ObjPD2Helper.GetEPRModeSuccessMsg(eprEnter, isTester);
                            // The lower bound is 0, and tFirstSourceCap_Max scaled by 1000 is the
                            // upper bound. gSucc comes from GetEPRModeSuccessMsg for the same side
                            // as isTester.
                            m_ObjPD2Helper.ValidateTimeDiff(asrt3Res, gSucc, eprSourceCapIndi, 0, PDSpecLimits.tFirstSourceCap_Max * 1000, true, "", "",
                                true);

                            objEprSrcHelper.CP13(iSpAMS, asrt3Res, AMSEPRModeEnterInSPR);

                            // A child sequence not marked Successful gets an incomplete-sequence
                            // note on top of the checks above.
                            if (AMSEPRModeEnterInSPR.AMSCompletionStatus != AMSStatus.Successful)
                            {
                                m_ObjPD2Helper.UpdateInComplete_Seq(asrt3Res, AMSEPRModeEnterInSPR);
                            }
                        }
                        else
                        {
                            asrt3Res.UpdateTestResult(TestResult.Err);
                            asrt3Res.UpdateTestDesc("EPR Source capabilities packet is missing", -1);
                           
                        }
                    }
                    else
                    {
                        // Missing child: Err when the tester was expected to send it, Fail when
                        // the UUT was.
                        if (isTester)
                            asrt3Res.UpdateTestResult(TestResult.Err);
                        else
                            asrt3Res.UpdateTestResult(TestResult.Fail);
                        asrt3Res.UpdateTestDesc("EPR Source capabilities is missing/Check the EPR Soure capabilities AMS Staus and confirm the failure", -1);
                    }
                }
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
        }

        /// <summary>
        /// Maps the expected sender to the verdict used when its message is missing or wrong: the
        /// tester gives Err and the DUT gives Fail, each with a label naming the side. Defaults to
        /// the tester.
        /// </summary>
        public CurrentOriginDetails IdentifyOriginDetail(bool isTesterMsg = true)
        {
            CurrentOriginDetails currentOrigin = null;
            try
            {
                if (isTesterMsg)
                {

                    currentOrigin = new CurrentOriginDetails(TestResult.Err, "Tester");
                }
                else
                {
                    currentOrigin = new CurrentOriginDetails(TestResult.Fail, "DUT");
                }
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
            return currentOrigin;
        }

        /// <summary>
        /// Validate the EPR_Mode Enter request message of the EPR mode entry sequence
        /// </summary>
        /// <param name="objTestCase">Test result structure</param>
        /// <param name="objCurrentIterationData">current iteration details</param>
        /// <param name="checkID">check id used to locate the AMS</param>
        /// <param name="isTstrMsg">true if the message is expected from the tester</param>
        public void ValidateEPR_ModeRequest(PDTestResult objTestCase, CurrentIterationDetails objCurrentIterationData,
            int checkID, bool isTstrMsg)
        {
            try
            {
                // The verdict for any mismatch below comes from the expected sender: Err for the
                // tester, Fail for the DUT.
                CurrentOriginDetails currentOrigin = IdentifyOriginDetail(isTstrMsg);
                int currAmsInd = 0;
                int currAmsCheckInd = 0;
                PDMessage eRPModeEnterInSPR = null;
                // Finds the AMS that belongs to checkID in the current iteration. Its AMS index
                // becomes the start of the window for the entry AMS search, and iSPAmsList the
                // stop.
                AtomicMessageSequence eprModesAMS = m_ObjPD2Helper.FindAMSForCheckID(objTestCase, checkID, objCurrentIterationData, out currAmsInd, out currAmsCheckInd, AMSName.GenericVDM_Discover_SVIDs_SOP1);
                if (eprModesAMS != null)
                {
                    GetDesiredAMS_Param desiredAMSParam_EPREnter = new GetDesiredAMS_Param(eprModesAMS.AmsIndex, objCurrentIterationData.iSPAmsList, AMSName.EPR_Mode_Entry_Process_As_Consumer_As_VCONN_Source, SOP_TYPE.SOP,
                        false);
                    AtomicMessageSequence AMSEPRModeEnterInSPR = m_ObjPD2Helper.GetDesiredAMS(desiredAMSParam_EPREnter, true, 0);
                    if (AMSEPRModeEnterInSPR != null)
                    {

                        int eprModeEnterMsgIndex = AMSEPRModeEnterInSPR.ExpAMS.AmsElement[0].ObtainedPDMsgIndex;

                        // Fetched through GetMessageFromTotallist rather than by indexing the list
                        // directly.
                        eRPModeEnterInSPR = m_ObjConfHelp.StrmServ.ObjCClinestreamer_PortA.GetMessageFromTotallist(eprModeEnterMsgIndex);



                        // The Enter message must be an extended EPR_Mode Enter whose sender
                        // matches isTstrMsg. Its Action must be Enter and its Data the 140W value.
                        if ((eRPModeEnterInSPR.msgType == MsgType.EXT)
                            && (eRPModeEnterInSPR.msgTypeSec == MsgTypeSec.EPR_Mode_Enter)
                            && (eRPModeEnterInSPR.IsTesterMsg == isTstrMsg))
                        {
                            m_ObjPD2Helper.CheckPDOElement(objTestCase, PDOEnum.EPR_Mode_ActionField, (double)EPRModeAction.Enter, eRPModeEnterInSPR, 0, true,
                                string.Format("Action field set to {0}(Enter) at protocol index {1}", (double)EPRModeAction.Enter, eRPModeEnterInSPR.ActualGlobalIndex));
                            m_ObjPD2Helper.CheckPDOElement(objTestCase, PDOEnum.EPR_Mode_DataField, ((double)CommonValues.EPR_Supply_Watts_140W), eRPModeEnterInSPR, 0, true,
                                string.Format("Data field set to {0}W at protocol index {1}", (double)CommonValues.EPR_Supply_Watts_140W, eRPModeEnterInSPR.ActualGlobalIndex));
                        }
                        else
                        {
                            // Any other message writes the origin verdict and names the message
                            // type and protocol index found.
                            objTestCase.UpdateTestResult(currentOrigin.TstResult);
                            objTestCase.UpdateTestDesc(string.Format("Unexpected message found {0} at the protocol index {1}", eRPModeEnterInSPR.msgType, eRPModeEnterInSPR.ActualGlobalIndex));
                        }
                    }
                    else
                    {
                        objTestCase.UpdateTestResult(currentOrigin.TstResult);
                        objTestCase.UpdateTestDesc(string.Format("Check the {0} AMS and confirm the failure", AMSName.EPR_Mode_Entry_Process_As_Consumer_As_VCONN_Source));
                    }
                }
                else
                {
                    objTestCase.UpdateTestResult(currentOrigin.TstResult);
                    objTestCase.UpdateTestDesc(string.Format("Check the {0} AMS and confirm the failure", AMSName.EPR_Mode_Entry_Process_As_Consumer_As_VCONN_Source));
                }
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
        }

        /// <summary>
        /// Grades the UUT's reply to EPR_Mode Enter by the same rules as
        /// ValidateUUTEPRModeEnterAckMessage, but takes the entry AMS from the caller and does not
        /// check testStatus. It returns false when the VIF field is Missing or the UUT sent a
        /// Reject. In every other case, including a reply that cannot be found or an exception, it
        /// returns true.
        /// </summary>
        public bool ValidateEPR_ModeResponse(PDTestResult objTestCase, AtomicMessageSequence AMSEPRMode, int totalMsgListCount)
        {
            bool status = true;
            try
            {
                Status? vif = ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS(false).GetStaticPortElement(USB_PD_Module_C2_Enums.EPR_Supported_As_Src);

                if (vif == Status.Missing)
                {
                    objTestCase.UpdateTestResult(TestResult.Err);
                    objTestCase.UpdateTestDesc(string.Format("VIF field {0} is missing", USB_PD_Module_C2_Enums.EPR_Supported_As_Src), -1);
                    status = false;
                    // Jumps straight to the return with the status just set to false.
                    goto End;
                }

                if (AMSEPRMode.ExpAMS.AmsElement[1] != null)
                {
                    #region ACKnowledged
                    int eprMode = AMSEPRMode.ExpAMS.AmsElement[1].ObtainedPDMsgIndex;
                    // An out-of-range reply index fails the result but still returns true.
                    if ((eprMode < 0) || !(eprMode < totalMsgListCount))
                    {
                        objTestCase.UpdateTestResult(TestResult.Fail);
                        objTestCase.UpdateTestDesc(string.Format("Couldn't capture DUT's {0} message sequence", AMSName.EPR_Mode_Entry_Process_As_Consumer_As_VCONN_Source), -1);
                        goto End;
                    }
                    PDMessage eRPModeEnterAckInSPR = m_ObjConfHelp.StrmServ.ObjCClinestreamer_PortA.TotalmsgList[eprMode];
                    if (eRPModeEnterAckInSPR != null)
                    {
                        #region Ack sent
                        //check if the EPR_Mode Enter Ack message is sent
                        if ((eRPModeEnterAckInSPR.msgType == MsgType.EXT)
                            && (eRPModeEnterAckInSPR.msgTypeSec == MsgTypeSec.EPR_Mode_Enter_Acknowledged)
                            && (eRPModeEnterAckInSPR.IsTesterMsg == false))
                        {
                            m_ObjPD2Helper.CheckPDOElement(objTestCase, PDOEnum.EPR_Mode_ActionField, (double)EPRModeAction.Enter_Acknowledged, eRPModeEnterAckInSPR, 0, false,
                            string.Format("Action field set to {0} at protocol index {1}", (double)EPRModeAction.Enter_Acknowledged, eRPModeEnterAckInSPR.ActualGlobalIndex));
                            m_ObjPD2Helper.CheckPDOElement(objTestCase, PDOEnum.EPR_Mode_DataField, ((double)CommonValues.EPR_Data_Zero), eRPModeEnterAckInSPR, 0, false,
                                string.Format("Data field set to {0} at protocol index {1}", (double)CommonValues.EPR_Data_Zero, eRPModeEnterAckInSPR.ActualGlobalIndex));

                            objTestCase.UpdateTestDesc("UUT responded with EPR_Mode Enter Ack message", -1);

                            // Ack with VIF Available gives Pass; Ack with VIF NotAvailable gives
                            // Fail. Both return true.
                            if (vif == Status.Available)
                            {
                                #region VIF  1 EPR mode Supported
                                objTestCase.UpdateTestResult(TestResult.Pass);
                                #endregion
                            }
                            else
                            {
                                #region VIF  0 EPR mode Not supported
                                objTestCase.UpdateTestResult(TestResult.Fail);
                                #endregion
                            }
                            objTestCase.UpdateTestDesc(string.Format("UUT did respond with {0} at the protocol index" +
                                            $" {eRPModeEnterAckInSPR.ActualGlobalIndex} and VIF field " +
                                            $"EPR_Supported_As_Source is {vif.Value} ",
                                            eRPModeEnterAckInSPR.msgType), -1);
                        }
                        #endregion
                        #region Entry failed
                        else if (eRPModeEnterAckInSPR.msgType == MsgType.MsgReject)
                        {
                            // Reject with VIF NotAvailable gives Pass and Reject with VIF
                            // Available gives Fail. Both return false.
                            if (vif == Status.NotAvailable)
                            {
                                #region VIF - 0 EPR Mode Not supported
                                objTestCase.UpdateTestResult(TestResult.Pass);
                                #endregion
                            }
                            else
                            {
                                #region VIF - 1 EPR Mode Supported
                                objTestCase.UpdateTestResult(TestResult.Fail);
                                #endregion
                            }
                            objTestCase.UpdateTestDesc($"UUT did respond with " +
                                            $"{eRPModeEnterAckInSPR.msgType} at the protocol index" +
                                            $" {eRPModeEnterAckInSPR.ActualGlobalIndex} and VIF field" +
                                            $" EPR_Supported_As_Source is {vif.Value} ", -1);
                            status = false;
                        }
                        else
                        {
                            // Any other reply fails the result, but the method returns true.
                            objTestCase.UpdateTestResult(TestResult.Fail);
                            objTestCase.UpdateTestDesc(string.Format("UUT did respond with " +
                                            $"{eRPModeEnterAckInSPR.msgType} at the protocol index" +
                                            $" {eRPModeEnterAckInSPR.ActualGlobalIndex}",
                                            eRPModeEnterAckInSPR.msgType), -1);
                        }
                        #endregion
                        objTestCase.MapPacketDetails(eRPModeEnterAckInSPR, null, null, true);
                    }
                    else
                    {
                        objTestCase.UpdateTestResult(TestResult.Fail);
                        objTestCase.UpdateTestDesc(string.Format("Couldn't capture Tester's {0} message", eRPModeEnterAckInSPR), -1);
                    }
                    #endregion
                }
                else //Couldn't find
                {
                    objTestCase.UpdateTestResult(TestResult.Fail);
                    objTestCase.UpdateTestDesc("UUT's EPR mode Enter Ack message sequence not found", -1);
                }
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
        // Shared exit for the early goto paths. Normal completion also falls through here.
        End:;
            return status;
        }
        #endregion
    }
}
