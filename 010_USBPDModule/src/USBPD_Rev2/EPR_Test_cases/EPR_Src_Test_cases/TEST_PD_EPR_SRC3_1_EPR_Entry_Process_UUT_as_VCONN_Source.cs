/*
 * Checks a captured USB PD trace for the EPR entry process with the unit under test acting as
 * VCONN source, and builds a tree of PDTestResult objects from it. Configure first reads the VIF
 * EPR-capable and captive-cable flags into fields, then registers two test conditions. Validate
 * then loops over every recorded PD mode. For each one it finds that iteration's message and AMS
 * index ranges and runs the step checks in a fixed order: EPR_Get_Source_Cap, the
 * Source_Capabilities/Accept/PS_RDY exchange, the EPR_Mode enter request and response, enter
 * success, VCONN swap and SOP1 Discover ID, EPR source capabilities, the EPR request, and EPR
 * exit. Later steps reuse AMS objects and an epr_csCheck flag handed on by ref from earlier steps.
 * Exceptions are logged and swallowed, so a failing step leaves partial results instead of
 * aborting the run.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using NorveVo;
using TestCaseHelper;
using AppFrameWork;
using SelvaDex;
using NorveVo.AMS_validation;

namespace USB_PDModule.USBPD_Rev2.EPR_Test_cases.EPR_Src_Test_cases
{
    /// <summary>
    /// Test case whose Configure and Validate overrides are driven by the USBPD_2_TestCase base.
    /// The Status fields below must be filled by Configure before Validate reads them.
    /// </summary>
    public class TEST_PD_EPR_SRC3_1_EPR_Entry_Process_UUT_as_VCONN_Source : USBPD_2_TestCase
    {
        /// <summary>
        /// Set at the start of each Validate iteration from the mode details.
        /// ValidateEPRGetSourceCapMsg reads it to choose between a fixed verdict and a search for
        /// the UUT's Request message.
        /// </summary>
        PDM_TestConditions currentTestCondition;
        #region Local Var
            /// <summary>
            /// Fixed to EPR in the constructor.
            /// </summary>
            public override SupportedPDMode m_SupportedPDVersion { get; set; }
            /// <summary>
            /// All three VIF flags start as NA and are overwritten by UpdateVIF_Field; NA remains
            /// whenever the VIF has no such element.
            /// </summary>
            public Status? isEPRSupportedSnk = SelvaDex.Status.NA;
            /// <summary>
            /// Source EPR capability drives most verdicts. ValidateEPR_ModeResponse fails outright
            /// while it is NA. ValidateEPRGetSourceCapMsg and ValidateRequestMsg_EprCapableBit only
            /// do their own checks when it is YES.
            /// </summary>
            public Status? isEPRSupportedSrc = SelvaDex.Status.NA;
            /// <summary>
            /// Captive-cable flag from the EPL VIF element. When it is YES, Validate marks the
            /// VCONN swap and Discover ID steps Pass without searching the trace.
            /// </summary>
            public Status? isCaptive = SelvaDex.Status.NA;
        #endregion

        #region Constructor
            /// <summary>
            /// Passes the case details and helpers to the base class, then fixes the PD mode to EPR
            /// and takes the firmware-implementation flag from the firmware host.
            /// </summary>
            public TEST_PD_EPR_SRC3_1_EPR_Entry_Process_UUT_as_VCONN_Source(TestCaseDetails objtstCaseDetails, USBPDConfigHelper tstrUtil, PDValidationHelper valHelper)
                       : base(objtstCaseDetails, tstrUtil, valHelper)
            {
            m_SupportedPDVersion = SupportedPDMode.EPR;
            IsFWImple = FWAppObj.FWHost.PDMCurrentTestFWImpl;
            }
        #endregion

        #region Configure
        /// <summary>
        /// The VIF fields have to be read before anything else, because later configuration and the
        /// whole of Validate depend on them. cfgStatus becomes true right after that read. An
        /// exception from any later call is only logged and does not reset it, so the return value
        /// reflects the VIF read and the calls before it.
        /// </summary>
        public override bool Configure()
        {
            bool cfgStatus = false;
            try
            {
              
                UpdateVIF_Field();
                cfgStatus = true;
                // Tells the shared helper that this case runs two test conditions; the
                // per-condition details later appear in the dictionary that Validate loops over.
                m_ObjPD2Helper.TestConditionCount = 2;
                ConstructAfterPDCMessageGroup();
                // The base configuration runs last, after the test-init command group has been
                // built.
                base.Configure();
            }
            catch (Exception e)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(e);
            }
            return cfgStatus;
        }

        /// <summary>
        /// Builds the group of commands the tester runs after PD communication starts: it reserves
        /// a test step number and adds a test-init command for it.
        /// </summary>
        public override bool ConstructAfterPDCMessageGroup()
        {
            bool bRetVal = false;
            try
            {
                // SetTestId turns step 11 of this test case's enum into the step number that the
                // command builder expects.
                int testStepNum = m_ObjPD2Helper.SetTestId(11,ObjTestCaseDetails.TestCaseEnum);
                // The captive-cable flag is read with .Value, so it must hold a value here; on a
                // null nullable .Value throws, and the catch below logs that.
                m_ObjConfHelp.AddTestInitToGrpCmdPhyTest(testStepNum,m_ObjPD2Helper.IscaptiveCable.Value, true);
            }
            catch (Exception e)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(e);
            }            
            return bRetVal;
        }
        #endregion

        #region Validate 
        /// <summary>
        /// Runs once per captured trace. Each entry in the supported-mode dictionary becomes one
        /// condition-level result holding twelve step results, and each condition result is added
        /// to TestCaseResult. An exception anywhere ends the loop and returns whatever results have
        /// been collected so far.
        /// </summary>
        public override PDTestResult Validate()
        {
            PDTestResult TestCaseResult = new PDTestResult("EPR Entry Process - UUT as VCONN Source", "");
            try
            {
                // Chunk details are updated before base.Validate, so the base validation already
                // sees them.
                m_ObjPD2Helper.Updatechunkdetails(true, true);
                base.Validate();
                // An ignore entry of type CM_IGNDUTCAPCNT with index -1 is added to the helper's
                // IgnoreList after the base validation.
                ComValIgnMod ignore_CAP_Count = new ComValIgnMod(-1, true, CommonValTypeEn.CM_IGNDUTCAPCNT);
                m_ObjPD2Helper.IgnoreList.Add(ignore_CAP_Count);

                // Step result objects are declared once and recreated on every loop iteration, so
                // no verdict carries over from one PD mode to the next.
                PDTestResult AMSResult = null, TestStep1 = null, TestStep2 = null, TStep4 = null, TestStep3 = null,
                 TestStep5 = null, TestStep6 = null,TestStep8=null,TestStep9=null, TestStep10=null, TestStep11=null, TestStep12=null;
                List<AtomicMessageSequence> eprAMSList = m_ObjConfHelp.StrmServ.GetAMSList_PortA;
                Dictionary<int, PDModeDetails> dictEPRModeDetailsList = m_ObjPD2Helper.m_SupportedPDModes_Details.DictPDModeIndex;
                List<PDMessage> totalMsgList = m_ObjConfHelp.StrmServ.ObjCClinestreamer_PortA.TotalmsgList;
                // The count is taken once from the full port A list. The step methods below use it
                // as the exclusive upper bound for message indexes, and some receive it by ref.
                int totalMsgListCount = totalMsgList.Count;
                int iStAmsAMS = 0, iSpAmsAMS = 0;
                PD_Spec_Revision rev = PD_Spec_Revision.REV_3_1;
                // The loop index is used directly as a dictionary key, so the keys must run
                // without gaps from 0 to Count-1. A missing key throws KeyNotFoundException, and
                // the outer catch then stops every remaining iteration.
                for (int iSpecIndex = 0; iSpecIndex < dictEPRModeDetailsList.Count; iSpecIndex++)
                {

                    PDTestResult testEPRPDOTest = null;
                    int iStAmsSpecCount = 0;
                    int iSPAmsSpecCount = 0;
                    //Get the corresponding Loop1_StartCountIndex and Loop1_EndCountIndex for the specific PDP iteration before calling validation methods for inner messages
                    m_ObjPD2Helper.m_SupportedPDModes_Details.GetAssertionPacketStSpInd(iSpecIndex, out iStAmsSpecCount, out iSPAmsSpecCount, totalMsgList);
                    // The condition-level result takes its title from the test condition of this
                    // mode. The step results are attached to it at the end of the iteration.
                    testEPRPDOTest = new PDTestResult(objEprSrcHelper.GetTestCond_EPR_Src(dictEPRModeDetailsList[iSpecIndex].TestCondition), "");
                    m_ObjPD2Helper.TestConditionMapping(testEPRPDOTest, totalMsgList, iStAmsSpecCount, iSPAmsSpecCount, iSpecIndex);
                    #region Atomic_Message_Sequence_Details
                    // Each step result carries its own check ID, numbered 2 to 13. The variable
                    // names do not follow that order: TStep4 carries #5, and TestStep3 carries #6.
                    AMSResult = new PDTestResult("EPR Mode check", "TEST.PD.EPR.SRC3.1#2");
                    TestStep1 = new PDTestResult("Vconn_Swap message", "TEST.PD.EPR.SRC3.1#3");
                    TestStep2 = new PDTestResult("Discover ID SOP1 message check", "TEST.PD.EPR.SRC3.1#4");
                    TStep4 = new PDTestResult("EPR Mode Enter Succeeded message check", "TEST.PD.EPR.SRC3.1#5");
                    TestStep3 = new PDTestResult("EPR_Source_Capability message check", "TEST.PD.EPR.SRC3.1#6");
                    TestStep5 = new PDTestResult("Accept message check", "TEST.PD.EPR.SRC3.1#7");
                    TestStep6 = new PDTestResult("PS_Rdy message check", "TEST.PD.EPR.SRC3.1#8");
                    TestStep8 = new PDTestResult("Source Cap message check", "TEST.PD.EPR.SRC3.1#9");
                    TestStep9 = new PDTestResult("Source Cap message Detail check", "TEST.PD.EPR.SRC3.1#10");
                    TestStep10 = new PDTestResult("Source Cap message Detail check", "TEST.PD.EPR.SRC3.1#11");
                    TestStep11 = new PDTestResult("Wait response check", "TEST.PD.EPR.SRC3.1#12");
                    TestStep12 = new PDTestResult("EPR Get Sourcecap Check", "TEST.PD.EPR.SRC3.1#13");
                    #endregion
                    // Both AMS bounds are reset to -1 before GetAMSStSpInd fills them with this
                    // iteration's range in the port A AMS list.
                    iStAmsAMS = -1;
                    rev = dictEPRModeDetailsList[iSpecIndex].rev;
                    currentTestCondition = dictEPRModeDetailsList[iSpecIndex].TestCondition;
                    iSpAmsAMS = -1;
                    m_ObjPD2Helper.m_SupportedPDModes_Details.GetAMSStSpInd(iSpecIndex, out iStAmsAMS, out iSpAmsAMS, eprAMSList);
                    #region Step-1
                    // Searches this iteration's AMS range for the VCONN EPR keep-alive sequence.
                    // The false argument is passed on to GetDesiredAMS as given.
                    GetDesiredAMS_Param objAMSparam = new GetDesiredAMS_Param(iStAmsAMS, iSpAmsAMS, AMSName.VCONN_EPR_KeepAlive_AMS);
                    AtomicMessageSequence objDesiredAMS = m_ObjPD2Helper.GetDesiredAMS(objAMSparam, false);
                    if (objDesiredAMS != null)
                    {
                        // A keep-alive AMS that is found gets an ATP_SKIP_AMS ignore entry under
                        // its own AmsIndex.
                        ComValIgnMod CAP = new ComValIgnMod(objDesiredAMS.AmsIndex, true, CommonValTypeEn.ATP_SKIP_AMS);
                        m_ObjPD2Helper.IgnoreList.Add(CAP);
                    }
                    // Bundles the message range and AMS range of this iteration. Every step check
                    // that takes CurrentIterationDetails receives this same object.
                    CurrentIterationDetails objCurrentIterationDetailsKeepAlive = new CurrentIterationDetails(totalMsgList, iStAmsSpecCount, iSPAmsSpecCount, eprAMSList, iStAmsAMS, iSpAmsAMS);
                    #endregion
                    // When ValidateVconnSwapAccept returns true, the empty branch runs. In that
                    // case no step check runs and testEPRPDOTest is never added to TestCaseResult
                    // for this mode. All the checks below run only on a false return.
                    if (ObjValHelp.ValidateVconnSwapAccept(TestCaseResult, objCurrentIterationDetailsKeepAlive))
                    {

                    }
                    else
                    {
                        #region Step-3
                        // ValidateEPRGetSourceCapMsg fills this by ref with the AMS it finds. It
                        // stays null if that AMS is missing.
                        AtomicMessageSequence objEprGetSrcCapAms = null;
                        // Check #13 comes first because the Source_Capabilities check in step 4
                        // limits its search to AMS indexes up to the one found here.
                        ValidateEPRGetSourceCapMsg(objCurrentIterationDetailsKeepAlive, TestStep12, ref objEprGetSrcCapAms);
                        #endregion

                        #region Step-4
                        // Writes its verdict into the condition-level result testEPRPDOTest, not
                        // into one of the step results, and returns nothing, so the steps after it
                        // run either way.
                        ValidateRequestMsg_EprCapableBit(testEPRPDOTest, objCurrentIterationDetailsKeepAlive, objEprGetSrcCapAms, rev);
                        #endregion
                        #region step-5
                        AtomicMessageSequence Eprenter = null;
                        PDMessage EPREntrRespMsg = null;
                        // Check ID 2 with isTstrMsg true: the tester is expected to send the
                        // EPR_Mode enter request. Eprenter and EPREntrRespMsg come back by ref for
                        // the next steps.
                        bool bStepstatus = ValidateEPR_ModeRequest(AMSResult, objCurrentIterationDetailsKeepAlive, 2, true, ref Eprenter, ref EPREntrRespMsg);
                        #endregion
                        #region Step-6
                        // A false result means the enter request was not found or had the wrong
                        // type or side.
                        if (bStepstatus)
                        {
                            // The response is expected from the UUT, so isTstrMsg is false. The
                            // same AMSResult object collects both the request and the response
                            // checks.
                            bool isResponseCorrect = ValidateEPR_ModeResponse(AMSResult, EPREntrRespMsg, false);
                            if (isResponseCorrect)
                            {
                                // epr_csCheck is the flag handed from step to step from here on.
                                // Several checks below set it to false by ref, and the methods
                                // that receive it skip their work or fail their results when it is
                                // false.
                                bool epr_csCheck = true;
                                // Reads the EPL VIF status through the module helper and records
                                // it against TestStep1.
                                bool captiveKeepAlive = ModuleHelper.TryGetVIFElementStatus_New(isCaptive, TestStep1, USB_PD_Module_C2_Enums.EPL, true);
                                // Returns true only when TStep4 ends with a Pass after the type,
                                // field and timing checks.
                                bool Success = EPREnterSuccessSeqCheck(TStep4, Eprenter, false);
                                if (Success)
                                {
                                    #region Step-9
                                    // Both conditions must hold: the VIF element lookup succeeded
                                    // and the cable is captive. Then the VCONN swap and Discover
                                    // ID steps are passed without looking at the trace.
                                    if (captiveKeepAlive && isCaptive == Status.YES)
                                    {
                                        TestStep1.UpdateTestResult(TestResult.Result_Pass);
                                        TestStep2.UpdateTestResult(TestResult.Result_Pass);
                                    }
                                    else
                                    {
                                        // This call can clear epr_csCheck by ref. Discover ID is
                                        // then checked only while the flag is still true.
                                        objEprSrcHelper.ValidateUUTsuspendsVconnSwapMessage(iStAmsAMS, iSpAmsAMS,ref TestStep1, ref epr_csCheck, Eprenter.AmsIndex);
                                        // The return value is not stored, so this call never
                                        // changes epr_csCheck.
                                        ValidateUUTdiscoverIDMessage_check(iStAmsAMS, iSpAmsAMS, TestStep2, epr_csCheck, totalMsgListCount);
                                    }
                                    #endregion

                                    #region Step-10_11
                                    // Reads the EPR source capabilities that follow the
                                    // enter-success message inside the Eprenter sequence, and
                                    // writes both the presence check and the detail check.
                                    ValidateEPRSourceCapMessageAfterEnterSucceeded(iSpAmsAMS, TestStep3, TestStep9, Eprenter, false);
                                    #endregion

                                    #region Step-12
                                    // Can clear epr_csCheck by ref. When the flag arrives false,
                                    // the method fails Accept, PS_RDY and Wait in one block.
                                    ValidateEPRSourceCapWithNoEPRPDO(objCurrentIterationDetailsKeepAlive, TestStep5, TestStep6, TestStep11, totalMsgList, ref totalMsgListCount, ref epr_csCheck, m_ObjPD2Helper);

                                    #endregion

                                    #region Step-15
                                    // The flag goes in by value and the new value comes back as
                                    // the return.
                                    epr_csCheck = ValidateEPRModeExitMessage(iStAmsAMS, iSpAmsAMS, TestStep8, totalMsgList, ref totalMsgListCount, epr_csCheck, m_ObjPD2Helper);
                                    #endregion
                                    #region Step-16
                                    // TestStep8 is passed again here as the presence result. Any
                                    // failure found after exit mode is therefore written into the
                                    // same result as the exit check above.
                                    ValidateSourceCapMessageAfterExitMode(iStAmsAMS, iSpAmsAMS, TestStep8, TestStep10, totalMsgList, ref totalMsgListCount, ref epr_csCheck);
                                    #endregion
                                }
                                else
                                {
                                    // The enter success sequence failed, so every step except
                                    // TStep4, TestStep12 and AMSResult is forced to Fail; those
                                    // three keep the verdicts already written.
                                    m_ObjPD2Helper.updatePDTestResult_usingParams(TestResult.Result_Fail, TestStep1, TestStep2, TestStep3, TestStep5, TestStep6, TestStep8, TestStep9, TestStep10, TestStep11);
                                }
                            }
                            else
                            {
                                // Reached whenever ValidateEPR_ModeResponse returns false. That
                                // includes a Soft_Reset reply, which that method marks Pass when
                                // the source is not EPR-capable. All later steps, TStep4 included,
                                // are then set to Pass.
                                m_ObjPD2Helper.updatePDTestResult_usingParams(TestResult.Result_Pass, TestStep1, TestStep2, TestStep3, TStep4, TestStep5, TestStep6, TestStep8, TestStep9, TestStep10, TestStep11);
                            }
                        }
                        else
                        {
                            // The enter request was missing or not sent by the tester. The later
                            // steps are failed together; AMSResult and TestStep12 keep the
                            // verdicts their own checks set.
                            m_ObjPD2Helper.updatePDTestResult_usingParams(TestResult.Result_Fail, TestStep1, TestStep2, TStep4, TestStep3, TestStep5, TestStep6, TestStep8, TestStep9, TestStep10, TestStep11);
                        }
                        #endregion
                        // All twelve results are attached in a fixed order, and that order sets
                        // the order of the report. This is independent of the order in which the
                        // checks ran.
                        testEPRPDOTest.AddTest(AMSResult);
                        testEPRPDOTest.AddTest(TestStep1);
                        testEPRPDOTest.AddTest(TestStep2);
                        testEPRPDOTest.AddTest(TStep4);
                        testEPRPDOTest.AddTest(TestStep3);
                        testEPRPDOTest.AddTest(TestStep5);
                        testEPRPDOTest.AddTest(TestStep6);
                        testEPRPDOTest.AddTest(TestStep8);
                        testEPRPDOTest.AddTest(TestStep9);
                        testEPRPDOTest.AddTest(TestStep10);
                        testEPRPDOTest.AddTest(TestStep11);
                        testEPRPDOTest.AddTest(TestStep12);
                        TestCaseResult.AddTest(testEPRPDOTest);
                    }
                }
            }
            catch (Exception ele)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ele);
            }

            return TestCaseResult;
        }
        #endregion
        //Step 2
        #region ValidateEPR_ModeRequest
        /// <summary>
        /// Checking the enter request was sent by the UUT or the Tstr.
        /// </summary>
        /// <param name="objTestCase"></param>
        /// <param name="objCurrentIterationData"></param>
        /// <param name="checkID"></param>
        /// <param name="isTstrMsg"></param>
        /// <param name="amsEPRMode"></param>
        /// <param name="eprEnterResponseMsg"></param>
        /// <returns></returns>
        public bool ValidateEPR_ModeRequest(PDTestResult objTestCase,
                                                          CurrentIterationDetails objCurrentIterationData,
                                                          int checkID,
                                                          bool isTstrMsg,
                                                          ref AtomicMessageSequence amsEPRMode,
                                                          ref PDMessage eprEnterResponseMsg)
        {
            // Starts true, and only the explicit failure branches set it false. When the AMS is
            // found but the element check reports false, nothing is changed and the method still
            // returns true.
            bool valStatus = true;

            // The ref is reset to an empty sequence first, so the caller never gets null back. It
            // is replaced by the found AMS only when the element check succeeds.
            amsEPRMode = new AtomicMessageSequence();
            try
            {
                //Identifying the Origin Details
                CurrentOriginDetails OriginDetails = m_ObjPD2Helper.IdentifyOriginDetail(isTstrMsg);
                // Filled by FindAMSForCheckID; they are not read again in this method.
                int ExpAMSIndex = 0, ExpAMSElementIndex = 0;
                PDMessage objPD_ModeMessage = null;
                #region Validating EPR_Mode Message
                // Finds the EPR_Mode enter-request AMS assigned to this check ID, searching within
                // the iteration range in objCurrentIterationData.
                AtomicMessageSequence amsEPRmode = m_ObjPD2Helper.FindAMSForCheckID(objTestCase, checkID, objCurrentIterationData, out ExpAMSIndex, out ExpAMSElementIndex, AMSName.EPR_Mode_EnterRequest_AMS);

                if (amsEPRmode != null)
                {
                    // Expected element: an extended message on SOP with secondary type EPR_Enter;
                    // the true argument is passed to ValidateMsgSeq as given.
                    ValidateMsgSeq objValMsgSeq = new ValidateMsgSeq(MsgType.EXT, true, 0, SOP_TYPE.SOP, 0, MsgTypeSec.EPR_Enter);

                    int amsInternalElementIndex = 0;
                    // Looks only at element 0 of the sequence and returns the matched message
                    // through objPD_ModeMessage.
                    bool sideValidated = m_ObjPD2Helper.IsAMSElementPresentCheck(amsEPRmode, amsInternalElementIndex, objTestCase, objValMsgSeq, out objPD_ModeMessage, false);
                    if (sideValidated)
                    {
                        amsEPRMode = amsEPRmode;

                        // Checks the type, the secondary type and the sending side once more. The
                        // side has to equal isTstrMsg, which is the tester in this test.
                        if (objPD_ModeMessage.msgType == MsgType.EXT && objPD_ModeMessage.msgTypeSec == MsgTypeSec.EPR_Enter && objPD_ModeMessage.IsTesterMsg == isTstrMsg)
                        {
                            int responseAMSIndex;
                            // The response search starts one position after the request's global
                            // index, so the request itself can never be returned as its own
                            // response.
                            eprEnterResponseMsg = m_ObjPD2Helper.GetPDMsgResponseFromList(objCurrentIterationData.msgList, objPD_ModeMessage.ActualGlobalIndex + 1, objValMsgSeq, out responseAMSIndex, true, true, false);
                            // Action + Data (140W )
                            m_ObjPD2Helper.CheckPDOElement(objTestCase, PDOEnum.Action, 1, objPD_ModeMessage, 0, true, string.Format("Action field set to 1(Enter) at protocol index {0}", objPD_ModeMessage.ActualGlobalIndex));
                            // The Data value is compared as 140, matching the 140W wording of the
                            // description; the Action check above expects 1 (Enter).
                            m_ObjPD2Helper.CheckPDOElement(objTestCase, PDOEnum.Data, 140, objPD_ModeMessage, 0, true, string.Format("Data field set to 140W at protocol index {0}", objPD_ModeMessage.ActualGlobalIndex));
                        }
                        else
                        {
                            // The failure verdict is not fixed. It comes from the origin details
                            // for the expected side.
                            objTestCase.UpdateTestResult(OriginDetails.TstResult);
                            objTestCase.UpdateTestDesc("Unexpected message found " + objPD_ModeMessage.msgType.DeclaredName() + " at the protocol index " + objPD_ModeMessage.ActualGlobalIndex);
                            valStatus = false;
                        }
                    }
                }
                else
                {
                    // Same origin-based verdict as above, used when no enter-request AMS is found
                    // in the iteration.
                    objTestCase.UpdateTestResult(OriginDetails.TstResult);
                    objTestCase.UpdateTestDesc("Check the " + AMSName.EPR_Mode_EnterRequest_AMS.DeclaredName() + " AMS and confirm the failure");
                    valStatus = false;
                }
                #endregion
            }
            catch (Exception e)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(e);
            }
            return valStatus;
        }

        #endregion
        //Step 3
        #region ValidateEPR_ModeResponse
        /// <summary>
        /// Checking the EPR_Mode response (Enter ACK or Enter Failed)
        /// </summary>
        /// <param name="objTestCase"></param>
        /// <param name="eprEnterResponseMsg"></param>
        /// <param name="isTstrMsg"></param>
        /// <returns></returns>
        public bool ValidateEPR_ModeResponse(PDTestResult objTestCase, PDMessage eprEnterResponseMsg, bool isTstrMsg)
        {
            // Gives these results: an EPR_EnterAck sent by the UUT checks Action 2 and Data 0,
            // passes when the VIF says YES, otherwise takes the origin verdict, and returns true.
            // A Soft_Reset passes only when the VIF says NO and always returns false. Any other
            // message, or no message, returns false with the origin verdict. Exceptions are logged
            // and still return true.
            bool responseMessageCheckStatus = true;

            try
            {
                //Identify Message Origin Details
                CurrentOriginDetails objOrigin = m_ObjPD2Helper.IdentifyOriginDetail(isTstrMsg);

                // Checked before the response is even looked at: a missing VIF field fails the
                // step whatever the UUT sent.
                if (isEPRSupportedSrc == Status.NA)
                {
                    objTestCase.UpdateTestResult(TestResult.Result_Fail);
                    objTestCase.UpdateTestDesc("VIF field " + USB_PD_Module_C2_Enums.EPR_Capable_Src.DeclaredName() + " is missing");
                    responseMessageCheckStatus = false;
                }
                else
                {
                    if (eprEnterResponseMsg != null)
                    {
                        // The message must be an extended message with secondary type EPR_EnterAck
                        // and must not come from the tester.
                        if (eprEnterResponseMsg.msgType == MsgType.EXT  && eprEnterResponseMsg.msgTypeSec == MsgTypeSec.EPR_EnterAck && !eprEnterResponseMsg.IsTesterMsg)
                        {
                            // Action field Set to 2 ((EPR Enter Acknowledged))
                            m_ObjPD2Helper.CheckPDOElement(objTestCase, PDOEnum.Action, 2, eprEnterResponseMsg, 0, false, string.Format("Action field set to 2 at protocol index {0}", eprEnterResponseMsg.ActualGlobalIndex));
                            //Data field set to 0
                            m_ObjPD2Helper.CheckPDOElement(objTestCase, PDOEnum.Data, 0, eprEnterResponseMsg, 0, false, string.Format("Data field set to 0 at protocol index {0}", eprEnterResponseMsg.ActualGlobalIndex));
                            objTestCase.UpdateTestDesc( string.Format("{0} responded with {1} {2} message.",objOrigin.MessageOrigin, eprEnterResponseMsg.msgType.DeclaredName(), eprEnterResponseMsg.msgTypeSec.DeclaredName()));
                            // Pass or fail for Config status and VIF Field
                            if ((int)isEPRSupportedSrc == (int)Status.YES)
                            {
                                objTestCase.UpdateTestResult(TestResult.Result_Pass);
                            }
                            else
                            {
                                objTestCase.UpdateTestResult(objOrigin.TstResult);
                            }
                            objTestCase.UpdateTestDesc(string.Format("{0} did respond with {1} at the protocol index",objOrigin.MessageOrigin,eprEnterResponseMsg.msgType.DeclaredName()) + string.Format(" {0} and VIF field {1} is {2} ",eprEnterResponseMsg.ActualGlobalIndex,USB_PD_Module_C2_Enums.EPR_Capable_Src.DeclaredName(), isEPRSupportedSrc?.DeclaredName()));
                        }
                        else if (eprEnterResponseMsg.msgType == MsgType.SOFT_RESET)
                        {
                            // A Soft_Reset is the expected answer from a source whose VIF says it
                            // is not EPR-capable, so it is Pass only when the flag is NO.
                            if ((int)isEPRSupportedSrc == (int)Status.NO)
                            {
                                objTestCase.UpdateTestResult(TestResult.Result_Pass);
                            }
                            else
                            {
                                objTestCase.UpdateTestResult(objOrigin.TstResult);
                            }
                            objTestCase.UpdateTestDesc(string.Format("{0} did respond with {1} at the protocol index", objOrigin.MessageOrigin, eprEnterResponseMsg.msgType.DeclaredName()) + string.Format(" {0} and VIF field {1} is {2} ", eprEnterResponseMsg.ActualGlobalIndex, USB_PD_Module_C2_Enums.EPR_Capable_Src.DeclaredName(), isEPRSupportedSrc?.DeclaredName()));
                            // Returns false even when the step passed. Validate then takes its
                            // not-correct branch and skips the enter-success checks.
                            responseMessageCheckStatus = false;
                        }
                        else
                        {
                            objTestCase.UpdateTestResult(objOrigin.TstResult);
                            objTestCase.UpdateTestDesc(string.Format("{0} did respond with {1} - {2} at the protocol index {3}", objOrigin.MessageOrigin, eprEnterResponseMsg.msgType.DeclaredName(), eprEnterResponseMsg.msgTypeSec.DeclaredName(), eprEnterResponseMsg.ActualGlobalIndex));
                            responseMessageCheckStatus = false;
                        }
                        // Packet details are mapped for every non-null response, whichever branch
                        // handled it.
                        objTestCase.MapPacketDetails(eprEnterResponseMsg, null, null, true, "");
                        
                    }
                    else
                    {
                        // The description names the message that was expected for the VIF value:
                        // EPR_EnterAck when the flag is YES, Soft_Reset for any other value.
                        if (isEPRSupportedSrc == Status.YES)
                        {
                            objTestCase.UpdateTestDesc(string.Format("{0} failed to sent {1} message and VIF field {2} set to {3}.", objOrigin.MessageOrigin, MsgTypeSec.EPR_EnterAck.DeclaredName(), USB_PD_Module_C2_Enums.EPR_Capable_Src.DeclaredName(), isEPRSupportedSrc?.DeclaredName()));
                        }
                        else
                        {
                            objTestCase.UpdateTestDesc(string.Format("{0} failed to sent {1} message and VIF field {2} set to {3}.", objOrigin.MessageOrigin, MsgType.SOFT_RESET.DeclaredName(), USB_PD_Module_C2_Enums.EPR_Capable_Src.DeclaredName(), isEPRSupportedSrc?.DeclaredName()));
                        }
                        objTestCase.UpdateTestResult(objOrigin.TstResult);
                        responseMessageCheckStatus = false;
                    }
                }
            }
            catch (Exception e)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(e);
            }

            return responseMessageCheckStatus;
        }

        #endregion

        #region Step-6
        /// <summary>
        /// Returns testStatus unchanged, and leaves objTestCase untouched, when it is called with
        /// false. Otherwise it first looks for a SOP1 Discover Identity initiator as a child of the
        /// EPR enter-request AMS. If there is none, it falls back to searching the iteration's AMS
        /// range for that sequence directly. Validate does not use the return value.
        /// </summary>
        private bool ValidateUUTdiscoverIDMessage_check(int iStAMS, int iSpAMS, PDTestResult objTestCase, bool testStatus, int totalMsgListCount)
        {
            // Check for the UUT Discover ID initiator message on SOP1
            if (testStatus)
            {
                // The enter-request AMS is searched for again within the iteration's AMS bounds
                // instead of being taken from the caller.
                GetDesiredAMS_Param objAMSparam = new GetDesiredAMS_Param(iStAMS, iSpAMS, AMSName.EPR_Mode_EnterRequest_AMS);
                AtomicMessageSequence objDesiredAMS = m_ObjPD2Helper.GetDesiredAMS(objAMSparam);
                if (objDesiredAMS != null)
                {
                    // Relaxing the original requirement of GoodCRC check. An else-if option is given to check the ChildAMS sequence to check the discover ID.
                    AtomicMessageSequence objExpectedChildAMS = objDesiredAMS.GetDesiredChildList(AMSName.SendVDM_IdentityInitiator, SOP_TYPE.SOP1);

                    if (objExpectedChildAMS != null)
                    {
                        // The element's obtained index points into the port A total list; a
                        // negative value means no message was matched. For example, -1 fails the
                        // check below with "did not initiate".
                        int discoverAMS_MsgrIndex = objExpectedChildAMS.ExpAMS.AmsElement[0].ObtainedPDMsgIndex;

                        // totalMsgListCount is the exclusive upper bound, so index 0 is accepted
                        // here.
                        if (discoverAMS_MsgrIndex >= 0 && discoverAMS_MsgrIndex < totalMsgListCount)
                        {
                            PDMessage objDiscoverIDMessage = m_ObjConfHelp.StrmServ.ObjCClinestreamer_PortA.TotalmsgList[discoverAMS_MsgrIndex];
                            // The message must be a VDM sent by the UUT on SOP1. If it is not, the
                            // result stays as it was and testStatus stays true.
                            if (objDiscoverIDMessage.msgType == MsgType.VDM && objDiscoverIDMessage.IsTesterMsg == false && objDiscoverIDMessage.sopType == SOP_TYPE.SOP1)
                            {
                                if (objDiscoverIDMessage != null)
                                {
                                    objTestCase.UpdateTestResult(TestResult.Result_Pass);
                                    objTestCase.UpdateTestDesc("DUT sent SOP1 Discover ID message at protocol index " + objDiscoverIDMessage.ActualGlobalIndex);
                                }
                                else
                                {
                                    objTestCase.UpdateTestResult(TestResult.Result_Fail);
                                    objTestCase.UpdateTestDesc("Response message not found for UUT initiated Discover ID at protocol index" + objDiscoverIDMessage.ActualGlobalIndex);
                                    testStatus = false;
                                }
                            }
                        }
                        else
                        {
                            objTestCase.UpdateTestResult(TestResult.Result_Fail);
                            objTestCase.UpdateTestDesc("UUT did not initiate Discover ID initiator message");
                            testStatus = false;
                        }
                    }
                    else
                    {
                        // Fallback path: the SendVDM_IdentityInitiator sequence on SOP1 is
                        // searched across the whole iteration range instead of as a child.
                        GetDesiredAMS_Param objAMSchildparam = new GetDesiredAMS_Param(iStAMS, iSpAMS, AMSName.SendVDM_IdentityInitiator, SOP_TYPE.SOP1);
                        // The extra arguments are passed to GetDesiredAMS as given. Finding the
                        // sequence is enough for a Pass; its messages are not inspected.
                        AtomicMessageSequence objDesiredchildAMS = m_ObjPD2Helper.GetDesiredAMS(objAMSchildparam, false, 0, default(AMSStatus), false);
                        if (objDesiredchildAMS != null)
                        {
                            objTestCase.UpdateTestResult(TestResult.Result_Pass);
                            objTestCase.UpdateTestDesc(OriginType.UUT.DeclaredName() + " sent " + VDM_CMD.Discover_Identity_Request.DeclaredName() + " message");
                        }
                        else
                        {
                            objTestCase.UpdateTestResult(TestResult.Result_Fail);
                            objTestCase.UpdateTestDesc("UUT did not initiate the Discover ID message / Check the Discover ID AMS");
                            testStatus = false;
                        }
                    }
                }
                else
                {
                    objTestCase.UpdateTestResult(TestResult.Result_Fail);
                    objTestCase.UpdateTestDesc("UUT did not initiate Discover ID message");
                    testStatus = false;
                }
            }
            return testStatus;
        }
        #endregion
        #region STEP-5-and-7
        /// <summary>
        /// Returns true only when objTestStep ends as Pass. The success message is taken from the
        /// EPR_Mode_Succeeded child of the enter sequence and must carry Action 3 and Data 0. The
        /// time from the GoodCRC of the enter request to that message is also checked. A null
        /// eprEnter returns false and leaves the step untouched.
        /// </summary>
        public bool EPREnterSuccessSeqCheck(PDTestResult objTestStep, AtomicMessageSequence eprEnter, bool isTester)
        {
            bool testStatus = false;
            try
            {
                if (eprEnter != null)
                {
                    // The child must be on SOP and match the isTester side; the other two false
                    // flags are passed to GetDesiredAMS_Param as given.
                    GetDesiredAMS_Param objExpAMSParam = new GetDesiredAMS_Param(AMSName.EPR_Mode_Succeeded_AMS, SOP_TYPE.SOP, false, isTester, false);
                    AtomicMessageSequence expectedRetVal = eprEnter.GetDesiredChildList(objExpAMSParam);
                    if (expectedRetVal != null)
                    {
                        // A negative obtained index means the success message was never matched,
                        // and the step becomes NA instead of Fail.
                        int eeSucceP = expectedRetVal.ExpAMS.GetAMSElement(0).ObtainedPDMsgIndex;
                        if (eeSucceP < 0)
                        {
                            objTestStep.UpdateTestResult(TestResult.Result_NA);
                            objTestStep.UpdateTestDesc("Check the AMS sequence " + AMSName.EPR_Mode_Succeeded_AMS.DeclaredName() + " and confirm the failure");
                        }
                        else
                        {
                            PDMessage Actual_MSC = null;

                            Actual_MSC = m_ObjConfHelp.StrmServ.ObjCClinestreamer_PortA.TotalmsgList[eeSucceP];

                            // If the message is not an extended EPR_EnterSuccess, the step keeps
                            // its earlier verdict and the method returns false.
                            if (Actual_MSC.msgType == MsgType.EXT && Actual_MSC.msgTypeSec == MsgTypeSec.EPR_EnterSuccess)
                            {
                                objTestStep.MapPacketDetails(Actual_MSC, null, null, true, "EPR success");
                                m_ObjPD2Helper.CheckPDOElement(objTestStep, PDOEnum.Action, 3, Actual_MSC, 0, isTester, "");
                                m_ObjPD2Helper.CheckPDOElement(objTestStep, PDOEnum.Data, 0, Actual_MSC, 0, isTester, "");
                                // The GoodCRC index comes from element 0 of the enter sequence,
                                // which is the request, so the timing starts when the request was
                                // acknowledged.
                                int GoodCrCResponseMsg1_Index = eprEnter.ExpAMS.AmsElement[0].GoodCRCInd;
                                PDMessage GoodCrCResponseMsg1 = m_ObjConfHelp.StrmServ.ObjCClinestreamer_PortA.TotalmsgList[GoodCrCResponseMsg1_Index];
                                // Passes 0 and 500 to ValidateTimeDiff as the lower and upper
                                // limits for the gap between that GoodCRC and the success message.
                                m_ObjPD2Helper.ValidateTimeDiff(objTestStep, GoodCrCResponseMsg1, Actual_MSC, 0, 500, true, "", "", true);
                                objTestStep.MapPacketDetails(Actual_MSC, null, null, true, "");

                                // The verdict is read after all the checks above have written to
                                // the step, so any one of them failing makes the method return
                                // false.
                                if (objTestStep.TestResult != TestResult.Result_Pass)
                                {
                                    testStatus = false;
                                }
                                else
                                {
                                    testStatus = true;
                                }
                            }
                        }
                    }
                    else
                    {
                        objTestStep.UpdateTestResult(TestResult.Result_Fail);
                        objTestStep.UpdateTestDesc("Check the " + AMSName.EPR_Mode_Succeeded_AMS.DeclaredName() + " and confirm the failure");
                    }
                }
            }
            catch (Exception e)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(e);
            }
            return testStatus;
        }


        /// <summary>
        /// Finds the EPR_SourceCapabilities child of the enter sequence. It checks the timing
        /// against the enter-success message and runs the detail checks through CP3_2. When the
        /// sequence did not complete, the presence check is marked incomplete.
        /// </summary>
        public void ValidateEPRSourceCapMessageAfterEnterSucceeded(int iSpAMS, PDTestResult objTestCaseSourceCapCheck, PDTestResult objTestCaseSourceCapDetailCheck, AtomicMessageSequence eprEnter, bool isTester)
        {

            try
            {
                if (eprEnter != null)
                {
                    // The child sequence must be on SOP and from the isTester side; Validate
                    // passes false, so the UUT is expected to send it.
                    GetDesiredAMS_Param objExpAMSParam = new GetDesiredAMS_Param(AMSName.EPR_SourceCapabilities_AMS, SOP_TYPE.SOP, false, isTester, false);
                    AtomicMessageSequence expectedRetVal = eprEnter.GetDesiredChildList(objExpAMSParam);

                    if (expectedRetVal != null)
                    {
                        int index = expectedRetVal.ExpAMS.AmsElement[0].ObtainedPDMsgIndex;
                        // Index 0 is treated the same as a missing packet, giving NA and not Fail.
                        if (index > 0)
                        {
                            PDMessage EPRResMsg = m_ObjConfHelp.StrmServ.ObjCClinestreamer_PortA.TotalmsgList[index];
                            objTestCaseSourceCapCheck.MapPacketDetails(EPRResMsg, null, null, true, "EPR Source capabilities");
                            // The enter-success message is looked up again through the helper, and
                            // the timing starts from it.
                            PDMessage eprSuccessResMsg = m_ObjPD2Helper.GetEPRModeSuccessMsg(eprEnter, isTester);
                            // The spec limit tFirstSourceCap_Max is multiplied by 1000 before
                            // being passed as the upper bound; the lower bound is 0.
                            m_ObjPD2Helper.ValidateTimeDiff(objTestCaseSourceCapCheck, eprSuccessResMsg, EPRResMsg, 0, PDSpecLimits.tFirstSourceCap_Max * 1000, true, "", "", true);

                            objEprSrcHelper.CP3_2(iSpAMS, objTestCaseSourceCapDetailCheck, expectedRetVal);
                            // Any non-zero completion status counts as an incomplete sequence and
                            // is recorded against the presence check.
                            if (expectedRetVal.AMSCompletionStatus != 0)
                            {
                                m_ObjPD2Helper.UpdateInComplete_Seq(objTestCaseSourceCapCheck, expectedRetVal);
                            }
                        }
                        else
                        {
                            objTestCaseSourceCapCheck.UpdateTestResult(TestResult.Result_NA);
                            objTestCaseSourceCapCheck.UpdateTestDesc("EPR Source capabilities packet is missing");
                        }
                    }
                    else
                    {
                        // A missing child sequence counts as NA when the tester was the expected
                        // sender, and as Fail when the UUT was.
                        if (isTester)
                            objTestCaseSourceCapCheck.UpdateTestResult(TestResult.Result_NA);
                        else
                            objTestCaseSourceCapCheck.UpdateTestResult(TestResult.Result_Fail);

                        objTestCaseSourceCapCheck.UpdateTestDesc("EPR Source capabilities is missing/Check the EPR Soure capabilities AMS Staus and confirm the failure");
                    }
                }
            }
            catch (Exception e)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(e);
            }
        }
        #endregion
        #region Step-9
        /// <summary>
        /// ObjWaitRespCheck_12 is preset to Pass and stays Pass unless a branch below fails it. The
        /// flow requires an incoming testStatus of true, the enter-request AMS, its EPR
        /// source-capabilities child, and then a separate AMS for check ID 7 holding the
        /// EPR_Request. That AMS's elements 0, 1 and 2 are read as request, response and PS_RDY.
        /// </summary>
        private bool ValidateEPRSourceCapWithNoEPRPDO(CurrentIterationDetails ObjCurrentIterationDetails, PDTestResult ObjAcceptCheck_7,
                                            PDTestResult ObjPSRdyCheck_8, PDTestResult ObjWaitRespCheck_12,
                                            List<PDMessage> totalMsgList, ref int totalMsgListCount,
                                            ref bool testStatus, PDValidationHelper objValHelper)
        {
            ObjWaitRespCheck_12.UpdateTestResult(TestResult.Result_Pass);

            GetDesiredAMS_Param objAMSparam = new GetDesiredAMS_Param(ObjCurrentIterationDetails.iStAmsList, ObjCurrentIterationDetails.iSPAmsList, AMSName.EPR_Mode_EnterRequest_AMS);
            AtomicMessageSequence objDesiredAMS = m_ObjPD2Helper.GetDesiredAMS(objAMSparam);

            // Any step before this that cleared the flag leads to the final else, which fails all
            // three results in one block.
            if (testStatus)
            {
                if (objDesiredAMS != null)
                {
                    AtomicMessageSequence objExpectedChildAMS = objDesiredAMS.GetDesiredChildList(AMSName.EPR_SourceCapabilities_AMS, SOP_TYPE.SOP);
                    if (objExpectedChildAMS != null)
                    {
                        int sourCapAMS_MsgrIndex = objExpectedChildAMS.ExpAMS.AmsElement[0].ObtainedPDMsgIndex;
                        // Index 0 is excluded as well as out-of-range values, because the message
                        // just before it (index - 1) is read below.
                        if (sourCapAMS_MsgrIndex <= 0 || sourCapAMS_MsgrIndex >= totalMsgListCount)
                        {
                            ObjAcceptCheck_7.UpdateTestResult(TestResult.Result_Fail);
                            ObjAcceptCheck_7.UpdateTestDesc("UUT did not initiate EPR source capabilities message");
                            ObjPSRdyCheck_8.UpdateTestResult(TestResult.Result_Fail);
                            ObjWaitRespCheck_12.UpdateTestResult(TestResult.Result_Fail);
                            testStatus = false;
                        }
                        else
                        {
                            PDMessage objSourceCapMessage = m_ObjConfHelp.StrmServ.ObjCClinestreamer_PortA.TotalmsgList[sourCapAMS_MsgrIndex];
                            PDMessage source_CapMessage = m_ObjConfHelp.StrmServ.ObjCClinestreamer_PortA.TotalmsgList[sourCapAMS_MsgrIndex - 1];

                            // Either condition sends the flow on to the EPR_Request checks: the
                            // first PDO slot is filled, or the gap from the end of the previous
                            // message to the start of this one is more than 1. If neither holds,
                            // the detail check CP13 runs on the PS_RDY result.
                            if (objSourceCapMessage.PdoList[0] != null || objSourceCapMessage.dStartTime - source_CapMessage.dStopTime > 1)
                            {
                                // Element 1 of the source-capabilities child is expected to be the
                                // tester's EPR_Request; the same bounds as above apply.
                                int eprRequestMessage_ExpIndex = objExpectedChildAMS.ExpAMS.AmsElement[1].ObtainedPDMsgIndex;

                                if (eprRequestMessage_ExpIndex <= 0 || eprRequestMessage_ExpIndex >= totalMsgListCount)
                                {
                                    ObjAcceptCheck_7.UpdateTestResult(TestResult.Result_NA);
                                    ObjAcceptCheck_7.UpdateTestDesc("Tester did not initiate EPR Request message");
                                    ObjPSRdyCheck_8.UpdateTestResult(TestResult.Static_String_NA);
                                    ObjWaitRespCheck_12.UpdateTestResult(TestResult.Static_String_NA);
                                    testStatus = false;
                                }
                                else
                                {
                                    int amsIndex = 0, amsElementIndex = 0;

                                    // Check ID 7 finds its own AMS for the request. The message
                                    // read below comes from that AMS, not from the child whose
                                    // index was checked above.
                                    AtomicMessageSequence amsEPRrequest = m_ObjPD2Helper.FindAMSForCheckID(ObjAcceptCheck_7, 7, ObjCurrentIterationDetails, out amsIndex, out amsElementIndex);
                                    if (amsEPRrequest != null)
                                    {
                                        int eprRequestExpIndex = amsEPRrequest.ExpAMS.AmsElement[0].ObtainedPDMsgIndex;
                                        PDMessage eprRequestMessage = m_ObjConfHelp.StrmServ.ObjCClinestreamer_PortA.GetMessageFromTotallist(eprRequestExpIndex);
                                        // The request must be an EPR_Request sent by the tester;
                                        // otherwise the Accept check becomes NA and testStatus is
                                        // left unchanged.
                                        if (eprRequestMessage.msgType == MsgType.EPR_Request && eprRequestMessage.IsTesterMsg)
                                        {
                                            //Checking Contents of the EPR_Request Message
                                            objValHelper.CheckPDOElement(ObjAcceptCheck_7, PDOEnum.Object_Position, 1, eprRequestMessage, 0, true, "Object field set to 1 at protocol index " + eprRequestMessage.ActualGlobalIndex);
                                            // The current fields are compared with 0.1, which the
                                            // descriptions report as 100mA; Object_Position must
                                            // be 1.
                                            objValHelper.CheckPDOElement(ObjAcceptCheck_7, PDOEnum.Operating_Current_Sink_1, 0.1, eprRequestMessage, 0, true, "Operating Current field set to 100mA at protocol index " + eprRequestMessage.ActualGlobalIndex);
                                            objValHelper.CheckPDOElement(ObjAcceptCheck_7, PDOEnum.Yielded_Current, 0.1, eprRequestMessage, 0, true, "Maximum Operating Current field set to 100mA at protocol index " + eprRequestMessage.ActualGlobalIndex);

                                            //Checking for the  Next Message in the AMS
                                            eprRequestExpIndex = amsEPRrequest.ExpAMS.AmsElement[1].ObtainedPDMsgIndex;
                                            // Element 1 of the request AMS is taken as the UUT's
                                            // answer to the request.
                                            PDMessage eprRequestRsp = m_ObjConfHelp.StrmServ.ObjCClinestreamer_PortA.GetMessageFromTotallist(eprRequestExpIndex);
                                            if (eprRequestRsp != null)
                                            {
                                                // Accept, Reject and Wait all give a Pass first.
                                                // Reject then lowers it to Warning and clears
                                                // testStatus, and Wait goes on to a retry check.
                                                if (eprRequestRsp.msgType == MsgType.ACCEPT || eprRequestRsp.msgType == MsgType.REJECT || eprRequestRsp.msgType == MsgType.WAIT)
                                                {
                                                    ObjAcceptCheck_7.UpdateTestResult(TestResult.Result_Pass);
                                                    ObjAcceptCheck_7.UpdateTestDesc("UUT responded with " + eprRequestRsp + " message.");

                                                    if (eprRequestRsp.msgType == MsgType.REJECT)
                                                    {
                                                        ObjAcceptCheck_7.UpdateTestResult(TestResult.Result_Warning);
                                                        ObjPSRdyCheck_8.UpdateTestResult(TestResult.Result_Pass);
                                                        testStatus = false;
                                                    }
                                                    else if (eprRequestRsp.msgType == MsgType.WAIT)
                                                    {
                                                        ObjAcceptCheck_7.UpdateTestResult(TestResult.Result_Pass);
                                                        ObjPSRdyCheck_8.UpdateTestResult(TestResult.Result_Pass);
                                                        bool retStatus = false;
                                                        // Searches the iteration messages for the answer
                                                        // that follows the Wait, with a retry count of 1.
                                                        // retStatus comes back by ref.
                                                        PDMessage eprWaitMessage = m_ObjPD2Helper.ValidateWaitMessage(ObjCurrentIterationDetails.msgList, ObjCurrentIterationDetails.iStMsgList, ObjCurrentIterationDetails.iSPAmsList, AMSName.EPR_Mode_EnterAcknowledged, ref retStatus, true, 1);
                                                        // Passes only when a message is returned, retStatus
                                                        // is still false and that message is an Accept.
                                                        if (eprWaitMessage != null && !retStatus && eprWaitMessage.msgType == MsgType.ACCEPT)
                                                        {
                                                            ObjWaitRespCheck_12.UpdateTestResult(TestResult.Result_Pass);
                                                            ObjWaitRespCheck_12.UpdateTestDesc("DUT Responds with " + eprWaitMessage.msgType.DeclaredName() + " within " + PDSpecLimits.nCtsWaitCount + " Retry count");
                                                        }
                                                        else
                                                        {
                                                            ObjWaitRespCheck_12.UpdateTestResult(TestResult.Result_Fail);
                                                            ObjWaitRespCheck_12.UpdateTestDesc("DUT Responds with " + MsgType.WAIT.DeclaredName() + " after " + PDSpecLimits.nCtsWaitCount + " Retry count");
                                                            testStatus = false;
                                                        }
                                                    }
                                                }
                                                else
                                                {
                                                    ObjAcceptCheck_7.UpdateTestResult(TestResult.Result_Fail);
                                                    ObjAcceptCheck_7.UpdateTestDesc("UUT did not respond with Accept, Reject or Wait message.");
                                                    ObjPSRdyCheck_8.UpdateTestResult(TestResult.Result_Fail);
                                                    ObjWaitRespCheck_12.UpdateTestResult(TestResult.Result_Fail);
                                                    testStatus = false;
                                                }
                                                // Check the Ps_RDy Message below
                                                eprRequestExpIndex = amsEPRrequest.ExpAMS.AmsElement[2].ObtainedPDMsgIndex;
                                                PDMessage psRdyResMsg = m_ObjConfHelp.StrmServ.ObjCClinestreamer_PortA.GetMessageFromTotallist(eprRequestExpIndex);

                                                if (psRdyResMsg != null && psRdyResMsg.msgType == MsgType.PS_RDY)
                                                {
                                                    // Checks the source transition timer between the
                                                    // UUT's answer and the PS_RDY it sends afterwards.
                                                    m_ObjPD2Helper.ValidatetSrcTransReqTimer(ObjPSRdyCheck_8, totalMsgList, eprRequestRsp, psRdyResMsg, true);
                                                }
                                                else
                                                {
                                                    ObjPSRdyCheck_8.UpdateTestResult(TestResult.Result_Fail);
                                                    ObjPSRdyCheck_8.UpdateTestDesc("UUT did not respond with Ps_Rdy message.");
                                                    testStatus = false;
                                                }
                                            }
                                            else
                                            {
                                                ObjAcceptCheck_7.UpdateTestResult(TestResult.Result_Fail);
                                                ObjAcceptCheck_7.UpdateTestDesc("UUT did not respond with Accept, Reject or Wait message.");
                                                ObjPSRdyCheck_8.UpdateTestResult(TestResult.Result_Fail);
                                                ObjWaitRespCheck_12.UpdateTestResult(TestResult.Result_Fail);
                                                testStatus = false;
                                            }
                                        }
                                        else
                                        {
                                            ObjAcceptCheck_7.UpdateTestResult(TestResult.Result_NA);
                                            // This branch leaves testStatus unchanged, so the Wait
                                            // result is failed while the flag returned to the
                                            // caller can still be true.
                                            ObjAcceptCheck_7.UpdateTestDesc("Tester failed to send the EPR_Reqest message at the protocol index " + eprRequestMessage.ActualGlobalIndex);
                                            ObjPSRdyCheck_8.UpdateTestResult(TestResult.Result_Fail);
                                            ObjWaitRespCheck_12.UpdateTestResult(TestResult.Result_Fail);
                                        }
                                    }
                                    else
                                    {
                                        ObjAcceptCheck_7.UpdateTestResult(TestResult.Result_NA);
                                        ObjAcceptCheck_7.UpdateTestDesc("Check the " + AMSName.EPR_Mode_EnterAcknowledged.DeclaredName() + " AMS and confirm the failure");
                                        ObjPSRdyCheck_8.UpdateTestResult(TestResult.Result_Fail);
                                        ObjWaitRespCheck_12.UpdateTestResult(TestResult.Result_Fail);
                                    }
                                }
                            }
                            else
                            {
                                // CP13 is called with the iteration's AMS end bound and the
                                // source-capabilities child sequence.
                                objEprSrcHelper.CP13(ObjCurrentIterationDetails.iSPAmsList, ObjPSRdyCheck_8, objExpectedChildAMS);
                            }
                        }
                    }
                    else
                    {
                        ObjAcceptCheck_7.UpdateTestDesc("Check the EPR_Source_Capabilities AMS and confirm the failure");
                        ObjAcceptCheck_7.UpdateTestResult(TestResult.Result_Fail);
                        ObjPSRdyCheck_8.UpdateTestResult(TestResult.Result_Fail);
                        ObjWaitRespCheck_12.UpdateTestResult(TestResult.Result_Fail);
                        testStatus = false;
                    }
                }
                else
                {
                    ObjAcceptCheck_7.UpdateTestDesc("Check the EPR_Mode_Enter AMS and confirm the failure");
                    ObjAcceptCheck_7.UpdateTestResult(TestResult.Result_Fail);
                    ObjPSRdyCheck_8.UpdateTestResult(TestResult.Result_Fail);
                    ObjWaitRespCheck_12.UpdateTestResult(TestResult.Result_Fail);
                    testStatus = false;
                }
            }
            else
            {
                ObjAcceptCheck_7.UpdateTestResult(TestResult.Result_Fail);
                ObjAcceptCheck_7.UpdateTestDesc("UUT sent the EPR source cap message with PDOs or the Source caps message was received within 1 second");
                ObjPSRdyCheck_8.UpdateTestResult(TestResult.Result_Fail);
                ObjWaitRespCheck_12.UpdateTestResult(TestResult.Result_Fail);
                testStatus = false;
            }

            return testStatus;
        }

        #endregion
        #region Step-16
        /// <summary>
        /// Checks the EPR_Mode exit message at element 0 of the exit AMS. It must be an extended
        /// EPR_EnterExit message from either side, with Action 5 and Data 0. testStatus comes in by
        /// value and the updated value is returned; when it comes in false, the result is failed
        /// without any search.
        /// </summary>
        private bool ValidateEPRModeExitMessage(int iStAMS, int iSpAMS, PDTestResult objExitCheck, List<PDMessage> totalMsgList, ref int totalMsgListCount, bool testStatus, PDValidationHelper objValHelper)
        {

            try
            {

                // Check for the EPR_Mode (Exit) message
                if (testStatus)
                {
                    GetDesiredAMS_Param objAMSparam = new GetDesiredAMS_Param(iStAMS, iSpAMS, AMSName.EPR_Mode_EnterExit_AMS);
                    AtomicMessageSequence objDesiredAMS = m_ObjPD2Helper.GetDesiredAMS(objAMSparam);

                    if (objDesiredAMS != null)
                    {
                        int exitEPR_MsgrIndex = objDesiredAMS.ExpAMS.AmsElement[0].ObtainedPDMsgIndex;
                        // Index 0 is rejected here as well as out-of-range values, so a message at
                        // position 0 of the total list is never used.
                        if (exitEPR_MsgrIndex > 0 && exitEPR_MsgrIndex < totalMsgListCount)
                        {
                            PDMessage objEPRMessage = m_ObjConfHelp.StrmServ.ObjCClinestreamer_PortA.TotalmsgList[exitEPR_MsgrIndex];
                            // The UUT-sent branch looks for a GoodCRC with the false side flag;
                            // the tester-sent branch below uses true. Apart from that and the
                            // wording of the descriptions, the two branches are the same.
                            if (objEPRMessage.msgType == MsgType.EXT && objEPRMessage.msgTypeSec == MsgTypeSec.EPR_EnterExit && objEPRMessage.IsTesterMsg == false)
                            {
                                ValidateMsgSeq msgSeq = new ValidateMsgSeq(MsgType.GOODCRC, false, 0, SOP_TYPE.SOP, 0, MsgTypeSec.Revision_3_1_Based);
                                // GoodCRC search on SOP, starting at the exit message's global
                                // index.
                                PDMessage goodCRCMsg = m_ObjPD2Helper.objHelper.Get_PDMessage(totalMsgList, msgSeq, SOP_TYPE.SOP, null, objEPRMessage.ActualGlobalIndex);
                                double time1 = objEPRMessage.dStartTime;
                                double time2 = goodCRCMsg.dStopTime;
                                time2 = objEPRMessage.dStopTime;
                                double timediff = time1 - time2;
                                if (timediff > 0)
                                {
                                    objExitCheck.UpdateTestDesc("Tester did not send GoodCRC of the EPR_Mode message within 250ms at protocol index " + objEPRMessage.ActualGlobalIndex);
                                    objExitCheck.UpdateTestResult(TestResult.Result_Fail);
                                    testStatus = false;
                                }
                                else
                                {
                                    // Action 5 and Data 0 are checked only when the timing branch
                                    // did not fail the step.
                                    objValHelper.CheckPDOElement(objExitCheck, PDOEnum.Action, 5, objEPRMessage, 0, true, "Action field set to 5 at protocol index " + objEPRMessage.ActualGlobalIndex);
                                    objValHelper.CheckPDOElement(objExitCheck, PDOEnum.Data, 0, objEPRMessage, 0, true, "Data field set to 0 at protocol index " + objEPRMessage.ActualGlobalIndex);
                                }
                            }
                             else if (objEPRMessage.msgType == MsgType.EXT && objEPRMessage.msgTypeSec == MsgTypeSec.EPR_EnterExit && objEPRMessage.IsTesterMsg == true)
                            {
                                ValidateMsgSeq msgSeq = new ValidateMsgSeq(MsgType.GOODCRC, true, 0, SOP_TYPE.SOP, 0, MsgTypeSec.Revision_3_1_Based);
                                PDMessage goodCRCMsg = m_ObjPD2Helper.objHelper.Get_PDMessage(totalMsgList, msgSeq, SOP_TYPE.SOP, null, objEPRMessage.ActualGlobalIndex);
                                double time1 = objEPRMessage.dStartTime;
                                double time2 = goodCRCMsg.dStopTime;
                                time2 = objEPRMessage.dStopTime;
                                double timediff = time1 - time2;
                                if (timediff > 0)
                                {
                                    objExitCheck.UpdateTestDesc("Tester did not send GoodCRC of the EPR_Mode message within 100ms at protocol index " + objEPRMessage.ActualGlobalIndex);
                                    objExitCheck.UpdateTestResult(TestResult.Result_Fail);
                                    testStatus = false;
                                }
                                else
                                {
                                    objValHelper.CheckPDOElement(objExitCheck, PDOEnum.Action, 5, objEPRMessage, 0, true, "Action field set to 5 at protocol index " + objEPRMessage.ActualGlobalIndex);
                                    objValHelper.CheckPDOElement(objExitCheck, PDOEnum.Data, 0, objEPRMessage, 0, true, "Data field set to 0 at protocol index " + objEPRMessage.ActualGlobalIndex);
                                }
                            }
                            else
                            {
                                // Any other message at that position makes the exit check NA and
                                // clears testStatus.
                                objExitCheck.UpdateTestResult(TestResult.Result_NA);
                                objExitCheck.UpdateTestDesc("Tester failed to send the EPR_Mode (Exit) message");
                                testStatus = false;
                            }
                        }
                        else
                        {
                            objExitCheck.UpdateTestResult(TestResult.Result_Fail);
                            objExitCheck.UpdateTestDesc("UUT did not initiate EPR source capabilities message");
                            testStatus = false;
                        }
                    }
                    else
                    {
                        objExitCheck.UpdateTestResult(TestResult.Result_Fail);
                        objExitCheck.UpdateTestDesc("Check the " + AMSName.EPR_Mode_EnterExit_AMS.DeclaredName() + " and confirm the failure");
                        testStatus = false;
                    }
                }
                else
                {
                    objExitCheck.UpdateTestResult(TestResult.Result_Fail);
                    objExitCheck.UpdateTestDesc("UUT did not initiate EPR source capabilities message");
                    testStatus = false;
                }
            }
            catch (Exception e)
            {
                // An exception anywhere in the checks is logged and turns the returned flag false,
                // unlike most other methods here, which leave their flag as it was.
                PDValidationHelper.LogExceptionIntoDebugLogger(e);
                testStatus = false;
            }
            return testStatus;
        }

        #endregion
        #region Step-17
        /// <summary>
        /// Reads the exit AMS again and, when its element 0 is an extended EPR_EnterExit message,
        /// runs the CP11 detail check on objSourceCapDetailCheck. Failures mark both results;
        /// testStatus is cleared by ref, but Validate does not read it afterwards.
        /// </summary>
        private void ValidateSourceCapMessageAfterExitMode(int iStAMS, int iSpAMS, PDTestResult objSourceCapCheck, PDTestResult objSourceCapDetailCheck, List<PDMessage> totalMsgList, ref int totalMsgListCount, ref bool testStatus)
        {

            // Check for the Source Capabilities message after exit mode
            GetDesiredAMS_Param objAMSparam = new GetDesiredAMS_Param(iStAMS, iSpAMS, AMSName.EPR_Mode_EnterExit_AMS);
            AtomicMessageSequence objDesiredAMS = m_ObjPD2Helper.GetDesiredAMS(objAMSparam);
            if (objDesiredAMS != null)
            {
                int sourceCapAMS_MsgrIndex = objDesiredAMS.ExpAMS.AmsElement[0].ObtainedPDMsgIndex;
                // Unlike the exit check, index 0 is accepted here; only negative or out-of-range
                // indexes count as an error, and they give NA.
                if (sourceCapAMS_MsgrIndex < 0 || sourceCapAMS_MsgrIndex >= totalMsgListCount)
                {
                    objSourceCapCheck.UpdateTestDesc("Unexpected error in the AMS sequence");
                    objSourceCapCheck.UpdateTestResult(TestResult.Result_NA);
                    objSourceCapDetailCheck.UpdateTestResult(TestResult.Result_NA);
                    testStatus = false;
                }
                else
                {
                    PDMessage objExitCapMessage = m_ObjConfHelp.StrmServ.ObjCClinestreamer_PortA.TotalmsgList[sourceCapAMS_MsgrIndex];
                    if (objExitCapMessage.msgType == MsgType.EXT && objExitCapMessage.msgTypeSec == MsgTypeSec.EPR_EnterExit)
                    {
                        // Only the detail result is handed to CP11; objSourceCapCheck keeps
                        // whatever verdict it already has.
                        objEprSrcHelper.CP11(iSpAMS, objSourceCapDetailCheck, objDesiredAMS);
                    }
                    else
                    {
                        objSourceCapCheck.UpdateTestResult(TestResult.Result_Fail);
                        objSourceCapCheck.UpdateTestDesc("UUT did not initiate  message");
                        objSourceCapDetailCheck.UpdateTestResult(TestResult.Result_Fail);
                        testStatus = false;
                    }
                }
            }
            else
            {
                objSourceCapCheck.UpdateTestResult(TestResult.Result_Fail);
                objSourceCapCheck.UpdateTestDesc("EPR Mode Exit AMS sequence not found");
                objSourceCapDetailCheck.UpdateTestResult(TestResult.Result_Fail);
                testStatus = false;
            }
        }

        #endregion
        #region Step-12
        /// <summary>
        /// Method is used to validate the Sink EPR get source cap message
        /// </summary>

        private void ValidateEPRGetSourceCapMsg(CurrentIterationDetails objCurrentIterationData, PDTestResult ObjCheck_13, ref AtomicMessageSequence eprGetSourceCapAMS)
        {
            // Finds the AMS for check ID 13, which must start with the tester's
            // EPR_Get_Source_Cap. It then judges the UUT's answer at element 1. When the VIF says
            // the source is EPR-capable, the answer must be EPR_Source_Capabilities, taken from
            // the last chunk when chunking applies. For any other VIF value, judging is handed to
            // ValidateEPRGetSrcCapResponse. The found AMS is returned by ref for step 4.
            try
            {
                // Origin details for the tester side; they supply the verdict when no AMS is found
                // for this check ID.
                CurrentOriginDetails OriginDetails = m_ObjPD2Helper.IdentifyOriginDetail(true);
                // True when any source PDO in the VIF has an EPR_Input_Current_Draw value greater
                // than 21. A PDO without that element counts as false because of the
                // null-conditional. For example, values 20 and 22 make it true; 18 and 21 do not.
                bool isAnySrcPDOepr = ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS(false).SourcePDOs.Values.Any(Val => Val.GetVifElement(USB_PD_Module_C2_Enums.EPR_Input_Current_Draw)?.DecodedVal > 21);
                int amsInternalIndex = 0, amsElementIndex = 0;
                int checkID = 13;
                // Check ID 13 selects the AMS; the internal and element index outputs are not read
                // again here.
                AtomicMessageSequence eprGetSrcCapAms = m_ObjPD2Helper.FindAMSForCheckID(ObjCheck_13, checkID, objCurrentIterationData, out amsInternalIndex, out amsElementIndex);
                if (eprGetSrcCapAms != null)
                {
                    // Handed back to the caller before the element check, so step 4 gets the AMS
                    // even if the first message does not match.
                    eprGetSourceCapAMS = eprGetSrcCapAms;
                    PDMessage eprGetSourcecapMsg;
                    // Element 0 must be an EPR_Get_Source_Cap from the tester on SOP.
                    ValidateMsgSeq objValMsgSeq = new ValidateMsgSeq(MsgType.EPR_Get_Source_Cap, true, 0, SOP_TYPE.SOP, 0, MsgTypeSec.EPR_Get_Source_Cap);

                    int amsInternalElementIndex = 0;
                    bool sideValidated = m_ObjPD2Helper.IsAMSElementPresentCheck(eprGetSrcCapAms, amsInternalElementIndex, ObjCheck_13, objValMsgSeq, out eprGetSourcecapMsg, false);
                    if (sideValidated)
                    {
                        //Verify next message sequence
                        if (eprGetSrcCapAms.ExpAMS.AmsElement.Count > 1)
                        {
                            int AMSExpMsg_Index = eprGetSrcCapAms.ExpAMS.AmsElement[1].ObtainedPDMsgIndex;

                            // Index 0 or a negative value counts as no answer and fails the check,
                            // with a description that depends on the VIF flag.
                            if (AMSExpMsg_Index > 0)
                            {
                                PDMessage eprGetsrccapResp = m_ObjConfHelp.StrmServ.ObjCClinestreamer_PortA.TotalmsgList[AMSExpMsg_Index];
                              
                                // Only the YES case is judged here; NO or NA go to the shared
                                // helper together with the sink flag.
                                if (isEPRSupportedSrc == Status.YES)
                                {
                                    if (eprGetsrccapResp.msgType == MsgType.EPR_Source_Capabilities)
                                    {

                                        bool isSrcNotCapableEPRResp;
                                        
                                        
                                        // For this test condition the chunk path below is decided
                                        // by the VIF PDOs alone, without looking for a Request
                                        // message.
                                        if (currentTestCondition == PDM_TestConditions.TEST_3p2_18_UUT_Source_Sink_EPR_Entry_Success_Sink_Get_Src_Cap_Succeeds_and_EPR_Src_Cap_Message_Containing_SPRPDOs)
                                        {
                                            isSrcNotCapableEPRResp = true;
                                        }
                                        else
                                        {
                                            // Finds the last message with this secondary type
                                            // before the response. The Request searched next must
                                            // come after it, so a Request from an earlier exchange
                                            // is never picked up. If no such message or Request
                                            // exists, the chunk path below is not taken.
                                            var MsgDetIteration = objCurrentIterationData.msgList.FindLast(x => (int)x.msgTypeSec == 142 && x.ActualGlobalIndex < eprGetsrccapResp.ActualGlobalIndex);
                                            var SrcGoodMsg = objCurrentIterationData.msgList.Find(x => x.IsTesterMsg == false && x.msgType == MsgType.Request && x.ActualGlobalIndex < eprGetsrccapResp.ActualGlobalIndex && MsgDetIteration != null && x.ActualGlobalIndex > MsgDetIteration.ActualGlobalIndex);

                                            // Reads the EPR_Capable field from the first PDO of
                                            // the UUT's Request. A missing Request gives null
                                            // here.
                                            var requestCapability = SrcGoodMsg?.PdoList[0].GetPDOElement(PDOEnum.EPR_Capable);
                                            
                                            // True only when the field exists and equals 0; a
                                            // missing Request or field leaves it false, and the
                                            // answer found above is then judged as it is.
                                            isSrcNotCapableEPRResp = requestCapability != null && requestCapability.ParamValue == 0u;
                                        }

                                        // Both must hold for the chunk path. For example, 3 chunks
                                        // replace the answer with the message at the last chunk's
                                        // index. Exactly 1 chunk is a Fail. 0 chunks is NA because
                                        // the tester's chunk request is missing. In the two
                                        // single-branch cases the answer is cleared, so the Pass
                                        // block below is skipped.
                                        if (isAnySrcPDOepr && isSrcNotCapableEPRResp)
                                        {
                                            int chunkCount = eprGetSrcCapAms.ExpAMS.AmsElement[1].ChunkDetails.Count;
                                            if(chunkCount >1)
                                            {
                                                ChunkDetails eprchnkData = eprGetSrcCapAms.ExpAMS.AmsElement[1].ChunkDetails.Last();
                                                // The last chunk's ObtPDMsgIndex is used to index
                                                // the iteration's msgList.
                                                eprGetsrccapResp = objCurrentIterationData.msgList[eprchnkData.ObtPDMsgIndex];
                                            }
                                            else
                                            {
                                                if (chunkCount == 1)
                                                {
                                                    ObjCheck_13.UpdateTestResult(TestResult.Result_Fail);
                                                    ObjCheck_13.UpdateTestDesc(OriginType.UUT.DeclaredName() + " failed to respond with " + MsgType.EPR_Source_Capabilities.DeclaredName());
                                                }
                                                else
                                                {
                                                    ObjCheck_13.UpdateTestResult(TestResult.Result_NA);
                                                    ObjCheck_13.UpdateTestDesc(OriginType.Tester.DeclaredName() + " "+ MsgType.EPR_Source_Capabilities.DeclaredName() + " Chunk request is missing");
                                                }
                                                eprGetsrccapResp = null;
                                            }
                                        }

                                        // Pass needs an EPR_Source_Capabilities answer. Without
                                        // the chunk path this is the message at element 1; with
                                        // it, the last chunk's message.
                                        if (eprGetsrccapResp != null && eprGetsrccapResp.msgType == MsgType.EPR_Source_Capabilities)
                                        {
                                            ObjCheck_13.UpdateTestResult(TestResult.Result_Pass);
                                            ObjCheck_13.UpdateTestDesc(string.Format(OriginType.UUT.DeclaredName() + " responded with {0}." + OriginType.UUT.DeclaredName() + " is {1} and VIF field {2} is {3}", eprGetsrccapResp.msgType.DeclaredName(), ModuleHelper.DUTType.DeclaredName(), USB_PD_Module_C2_Enums.EPR_Capable_Src.DeclaredName(), isEPRSupportedSrc?.DeclaredName()));

                                        }
                                    }
                                    else
                                    {
                                        // The source is EPR-capable but answered with some other
                                        // message type, so the check fails and the description
                                        // names the type it got.
                                        ObjCheck_13.UpdateTestResult(TestResult.Result_Fail);
                                        ObjCheck_13.UpdateTestDesc(string.Format(OriginType.UUT.DeclaredName() + " responded with {0}." + OriginType.UUT.DeclaredName() + " is {1} and VIF field {2} is {3}", eprGetsrccapResp.msgType.DeclaredName(), ModuleHelper.DUTType.DeclaredName(), USB_PD_Module_C2_Enums.EPR_Capable_Src.DeclaredName(), isEPRSupportedSrc?.DeclaredName()));
                                    }

                                }

                                else
                                {
                                    objEprSrcHelper.ValidateEPRGetSrcCapResponse(isEPRSupportedSrc, isEPRSupportedSnk, eprGetsrccapResp, ObjCheck_13);
                                }
                            }
                            else
                            {
                                ObjCheck_13.UpdateTestResult(TestResult.Result_Fail);
                                if (isEPRSupportedSrc == Status.YES)
                                {
                                    ObjCheck_13.UpdateTestDesc(OriginType.UUT.DeclaredName() + " didn't send " + MsgTypeSec.EPR_Source_Capabilities.DeclaredName() + " message.");
                                }
                                else
                                {
                                    ObjCheck_13.UpdateTestDesc(OriginType.UUT.DeclaredName() + " didn't send " + MsgType.SOFT_RESET.DeclaredName() + " message.");
                                }

                            }
                        }
                        else
                        {
                            ObjCheck_13.UpdateTestResult(TestResult.Result_Fail);
                            ObjCheck_13.UpdateTestDesc("Check the " + AMSName.EPR_Get_Source_Cap_AMS.DeclaredName() + " response missing");

                        }
                    }
                }
                else
                {
                    // No AMS was found for check ID 13. The verdict comes from the tester origin
                    // details and the ref output stays null.
                    ObjCheck_13.UpdateTestResult(OriginDetails.TstResult);
                    ObjCheck_13.UpdateTestDesc("Check the " + AMSName.EPR_Get_Source_Cap_AMS.DeclaredName() + " AMS and confirm the failure");
                }
            }
            catch (Exception e) { PDValidationHelper.LogExceptionIntoDebugLogger(e); }
        }
        #endregion
        //Step 4
        #region ValidateRequestMsg_EprCapableBit
        /// <summary>
        ///     Method is used - to check the Source_Capabilities, Accept and PS_RDY sequence before the EPR get source cap request
        /// </summary>
        /// <param name="objPdTestResult"></param>
        /// <param name="objCurrentIterationData"></param>
        /// <param name="eprGetSrcCapAms"></param>
        /// <param name="rev"></param>
        private void ValidateRequestMsg_EprCapableBit(PDTestResult objPdTestResult, CurrentIterationDetails objCurrentIterationData, AtomicMessageSequence eprGetSrcCapAms, PD_Spec_Revision rev)
        {
            // Does nothing unless the VIF marks the source EPR-capable; for NO or NA the result is
            // left as it is. Otherwise it takes the last started Source_PDCommunication sequence
            // at or before the EPR_Get_Source_Cap AMS and checks its elements 0, 1 and 2 in order.
            try
            {
                
                if (isEPRSupportedSrc == Status.YES)
                {
                    // FindLast picks the most recent matching sequence, so an earlier contract
                    // negotiation in the same iteration is not the one checked.
                    AtomicMessageSequence src_Caps = objCurrentIterationData.amsList.FindLast(x => x.m_AMSName == AMSName.Source_PDCommunication_AMS && x.AmsIndex<= eprGetSrcCapAms.AmsIndex && x.BIsAMSstarted==true);

                    if (src_Caps == null)
                    {
                        objPdTestResult.UpdateTestResult(TestResult.Result_NA);
                        objPdTestResult.UpdateTestDesc(string.Format("{0} filed to initiate {1} AMS .", OriginType.Tester.DeclaredName(), AMSName.Source_PDCommunication_AMS.DeclaredName()));
                        return;
                    }

                    int amsInternalElementIndex = 0;
                    // Element 0 must be a Source_Capabilities sent by the tester on SOP.
                    ValidateMsgSeq objValMsgSeq = new ValidateMsgSeq(MsgType.Source_Capabilities, true, 0, SOP_TYPE.SOP, 0, MsgTypeSec.Revision_3_1_Based);
                    PDMessage SourceMsg;
                    //Check the Source_Capabilities was sent by the Tester or Not 
                    bool sideValidated = m_ObjPD2Helper.IsAMSElementPresentCheck(src_Caps, amsInternalElementIndex, objPdTestResult, objValMsgSeq, out SourceMsg, false);
                    if (sideValidated)
                    {
                        if (SourceMsg != null && SourceMsg.msgType == MsgType.Source_Capabilities && SourceMsg.IsTesterMsg == true)
                        {
                            // Checks the message's data against the listed expected values for the
                            // spec revision of this iteration.
                            m_ObjPD2Helper.ValidateFixed_VariableRDOData(objPdTestResult, SourceMsg, true, rev, 1, 0, 0, 0, 1, 0, 1, 0.1, 0.1);

                            objValMsgSeq = new ValidateMsgSeq(MsgType.ACCEPT, false, 0, SOP_TYPE.SOP, 0, MsgTypeSec.Revision_3_1_Based);
                            // The element index moves from 0 to 1 for the UUT's Accept, and below
                            // from 1 to 2 for its PS_RDY. The order inside the sequence is
                            // therefore fixed.
                            amsInternalElementIndex = amsInternalElementIndex + 1;
                            // Checking for the Accept sent by the UUT
                            PDMessage AcceptMsg;
                            sideValidated = m_ObjPD2Helper.IsAMSElementPresentCheck(src_Caps, amsInternalElementIndex, objPdTestResult, objValMsgSeq, out AcceptMsg, false);
                            if (sideValidated)
                            {
                                if (AcceptMsg != null && AcceptMsg.msgType == MsgType.ACCEPT && AcceptMsg.IsTesterMsg == false)
                                {
                                    objValMsgSeq = new ValidateMsgSeq(MsgType.PS_RDY, false, 0, SOP_TYPE.SOP, 0, MsgTypeSec.Revision_3_1_Based);
                                    amsInternalElementIndex = amsInternalElementIndex + 1;
                                    // Checking for the PS_RDY sent by the UUT
                                    PDMessage PsRdyMsg;
                                    sideValidated = m_ObjPD2Helper.IsAMSElementPresentCheck(src_Caps, amsInternalElementIndex, objPdTestResult, objValMsgSeq, out PsRdyMsg, false);
                                    // When an element check reports false, no verdict is written
                                    // here and the method ends with the result as it was.
                                    if (sideValidated)
                                    {
                                        if (PsRdyMsg != null && PsRdyMsg.msgType == MsgType.PS_RDY && PsRdyMsg.IsTesterMsg == false)
                                        {
                                            // Update the testcase
                                            objPdTestResult.UpdateTestResult(TestResult.Result_Pass);
                                            objPdTestResult.UpdateTestDesc(string.Format("{0} initiate {1} message at protocol index {2}.", OriginType.UUT.DeclaredName(), PsRdyMsg.msgType.DeclaredName(), PsRdyMsg.ActualGlobalIndex));
                                        }
                                        else
                                        {
                                            objPdTestResult.UpdateTestResult(TestResult.Result_Fail);
                                            // The description quotes the Accept's protocol index,
                                            // because no valid PS_RDY message exists to quote.
                                            objPdTestResult.UpdateTestDesc(string.Format("{0} filed to initiate {1} message at protocol index {2}.", OriginType.UUT.DeclaredName(), MsgType.PS_RDY.DeclaredName(), AcceptMsg.ActualGlobalIndex));
                                        }
                                    }
                                }
                                else
                                {
                                    objPdTestResult.UpdateTestResult(TestResult.Result_Fail);
                                    // Likewise quotes the Source_Capabilities index when the
                                    // Accept is missing or was sent by the tester.
                                    objPdTestResult.UpdateTestDesc(string.Format("{0} filed to initiate {1} message at protocol index {2} .", OriginType.UUT.DeclaredName(), MsgType.ACCEPT.DeclaredName(), SourceMsg.ActualGlobalIndex));
                                }
                            }
                        }
                        else
                        {
                            objPdTestResult.UpdateTestResult(TestResult.Result_NA);
                            objPdTestResult.UpdateTestDesc(string.Format("{0} filed to initiate {1} message.", OriginType.Tester.DeclaredName(), MsgType.Source_Capabilities.DeclaredName()));
                        }

                    }
                }
            }
            catch (Exception ex) { PDValidationHelper.LogExceptionIntoDebugLogger(System.Reflection.MethodBase.GetCurrentMethod().Name + ex.ToString()); }
        }

        #endregion

        /// <summary>
        /// Reads the sink and source EPR-capable flags and the EPL (captive) flag from the static
        /// port elements of the VIF model. A missing element becomes NA through the null-coalescing
        /// operator. Configure calls it first, because Validate and the step checks read these
        /// fields.
        /// </summary>
        public void UpdateVIF_Field()
        {
            try
            {
                isEPRSupportedSnk = ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS(false).GetStaticPortElement(USB_PD_Module_C2_Enums.EPR_Capable_Snk) ?? Status.NA;
                isEPRSupportedSrc = ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS(false).GetStaticPortElement(USB_PD_Module_C2_Enums.EPR_Capable_Src) ?? Status.NA;
                isCaptive = ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS(false).GetStaticPortElement(USB_PD_Module_C2_Enums.EPL) ?? Status.NA;
            }
            catch (Exception e)
            {
                // If reading the VIF throws, the fields already assigned keep their new values and
                // the rest keep their previous ones, which is NA when the case is new.
                PDValidationHelper.LogExceptionIntoDebugLogger(e);
            }
        }
    }
}
