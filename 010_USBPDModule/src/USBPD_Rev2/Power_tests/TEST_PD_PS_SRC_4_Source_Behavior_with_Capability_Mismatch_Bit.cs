/*
 * Grades a USB PD source's captured traffic against its VIF, once for each PD mode listed in the
 * mode table. For each mode it finds the tester's set-source-capability command and compares the
 * last Source_Capabilities the unit sent before it with the VIF. It then grades seven numbered
 * checks. When the advertisement matches, the unit's Requests that follow tester commands with
 * message ID 1 are compared, in order, with the PDO list from the firmware configuration, and each
 * Accept/PS_RDY step is timed. When it does not match, the step with ID 4 first grades the
 * Capability Mismatch bit, the response and the next Source_Capabilities, and only then runs the
 * transition checks. The hasInvariant and isSourceCapMatchedWithVIF fields are written per mode by
 * ValidateSourceCapWithVIF and read later by Multiple_PDO_Transition, so they hold the values of
 * the mode being graded.
 */
using AppFrameWork;
using SelvaDex;
using System;
using System.Collections.Generic;
using System.Reflection;
using TestCaseHelper;
using NorveVo.AMS_validation;
using AMSCompletionStatus = NorveVo.AMS_validation.AMSStatus;
using System.Runtime.InteropServices.ComTypes;
using System.Data;
using AMSName = NorveVo.AMS_validation.AMSName;
namespace USB_PDModule.USBPD_Rev2.Power_tests
{

    /// <summary>
    /// Derives from USBPD_2_TestCase and overrides its configure, post-capture and validate hooks.
    /// Each overridden method catches and logs its own exceptions instead of letting them reach the
    /// caller.
    /// </summary>
    class TEST_PD_PS_SRC_4_Source_Behavior_with_Capability_Mismatch_Bit : USBPD_2_TestCase
    {

        #region OverRiding Properties
        /// <summary>
        /// Set to PD2 by the constructor. The validation below takes the revision of each mode from
        /// the mode table, not from this property.
        /// </summary>
        override public SupportedPDMode m_SupportedPDVersion
        {
            get;
            set;
        }

        #endregion

        #region Private Properties  
        /// <summary>
        /// PDO List for PD2
        /// </summary>
        List<PowerProfile> PDOTransList_PD2Mode = null;
        /// <summary>
        /// PDO List for PD3
        /// </summary>
        List<PowerProfile> PDOTransList_PD3Mode = null;
        /// <summary>
        /// Helper class to access power transition helper functions
        /// </summary>
        PowerHelper objPowerHelper = null;
        /// <summary>
        /// Private properties to identify unexpcted Timing & PDO transition sequence
        /// </summary>
        private Status? hasInvariant = Status.NA;
        /// <summary>
        /// Holds the raw VIF comparison of the captured Source_Capabilities, stored before
        /// hasInvariant can change the local decision. Multiple_PDO_Transition reads it: when
        /// hasInvariant is PASS and this is false, a failed Request lookup is reported as a VIF
        /// mismatch instead of a sequence error.
        /// </summary>
        private bool isSourceCapMatchedWithVIF = false;
        #endregion
        #region Constructor        
        /// <summary>
        /// Create a instance and assing values to the parameters
        /// </summary>
        /// <param name="objtstCaseDetails">Object Test Case Details</param>
        /// <param name="tstrUtil">Tester Utils</param>
        /// <param name="valHelper">Validation Helper Object</param>
        public TEST_PD_PS_SRC_4_Source_Behavior_with_Capability_Mismatch_Bit(TestCaseDetails objtstCaseDetails, USBPDConfigHelper tstrUtil, PDValidationHelper valHelper) : base(objtstCaseDetails, tstrUtil, valHelper)
        {
            m_SupportedPDVersion = SupportedPDMode.PD2;
            PDOTransList_PD2Mode = new List<PowerProfile>();
            PDOTransList_PD3Mode = new List<PowerProfile>();
            //Packet receive timer is set to 50sec
            m_ObjConfHelp.PacketReadWaitTimer_Sec = 50;
            // Receives the same m_ObjConfHelp and m_ObjPD2Helper references that the validation
            // methods also use directly, after the packet read timer has been set.
            objPowerHelper = new PowerHelper(m_ObjConfHelp, m_ObjPD2Helper);
            // Vbus sensing is enabled as soon as the test case is built, before Configure or
            // Validate can run.
            ModuleHelper.EnableVbusSenseForPowerTestCases();//Enable Vbus Sense for Power Test Cases
            // IsFWImple gates both Configure and Validate. When it is false, Configure returns
            // false without calling the base, and Validate returns an empty PDO transition result.
            IsFWImple = FWAppObj.FWHost.PDMCurrentTestFWImpl;
        }
        #endregion

        #region Overriding Functions

        /// <summary>
        /// To parse all the packets after capturing and perform validation activity which is not need to depend in any templates
        /// </summary>
        /// <returns>true if sucessfully parsed or false</returns>
        public override bool ConstructAfterPDCMessageGroup()
        {
            bool bRet = false;            
            try
            {
                // No post-capture parsing is done here, so the method reports success and leaves
                // every check to Validate.
                bRet = true;                               
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
            return bRet;
        }

        /// <summary>
        /// Configures the Pream and switch controls
        /// </summary>
        /// <returns></returns>
        public override bool Configure()
        {
            bool bRet = false;
            try
            {
                // Success depends only on IsFWImple. The result of base.Configure is not read.
                if (IsFWImple)
                {
                    // bRet is set before the base call, so an exception thrown by base.Configure
                    // is logged and the method still returns true.
                    bRet = true;
                    base.Configure();                    
                }                
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
            return bRet;
        }

        /// <summary>
        /// To perform validation activity 
        /// </summary>
        /// <returns></returns>
        public override PDTestResult Validate()
        {
            // Parent result to which ValidationChanges_FirmwareConfig adds one child per PD mode.
            // It is returned even when validation throws, holding whatever children were added
            // before the exception.
            PDTestResult testRes = new PDTestResult("PDO transition", "");
            try
            {
                if (IsFWImple)
                {
                    // The base validation result is not kept; only the per-mode children added
                    // below end up in testRes.
                    base.Validate();
                    ValidationChanges_FirmwareConfig(testRes);
                }
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
            return testRes;
        }
        #endregion

        #region Validation Functions
        /// <summary>
        /// Validation Cases:
        /// Verifies Source Capability.
        /// Verifies if successive RequestMsg is matching with the sequence of received multiple PDO Profiles in   VIF in PD2.0 and PD3.0.
        /// Verifies Timing.
        /// </summary>
        /// <param name="baseTestResult"></param>
        public void ValidationChanges_FirmwareConfig(PDTestResult baseTestResult)
        {
            try
            {
                // Get PD2 and PD3 revisions from SupportedPDModes_Details
                Dictionary<int, PDModeDetails> PDModeDetails = m_ObjPD2Helper.m_SupportedPDModes_Details.DictPDModeIndex;

                // Iterate through each mode
                for (int modeIndex = 0; modeIndex < PDModeDetails.Count; modeIndex++)
                {
                    // Each mode gets its own child result, named from the mode's
                    // TestConditionName. ValidateSourceCapWithVIF fills it with the seven numbered
                    // checks and, on some paths, a PDO transition result.
                    PDTestResult subTestResult = new PDTestResult("PD2 and PD3 Mode", "");
                    // The dictionary is read with keys 0 through Count-1. A table whose keys are
                    // not contiguous from 0 throws KeyNotFoundException, which the catch below
                    // logs, and the remaining modes are not graded.
                    subTestResult.TestName = PDModeDetails[modeIndex].TestConditionName;
                    PD_Spec_Revision rev = PDModeDetails[modeIndex].rev;
                    // Validate source capability message in both PD2 and PD3 modes
                    ValidateSourceCapWithVIF(subTestResult, modeIndex, rev);
                    // Add the PDTestResult directly to the base test result
                    baseTestResult.AddTest(subTestResult);
                }
            }
            catch (Exception ex)
            {

                // An exception in one mode ends the loop, and results already added to
                // baseTestResult remain.
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
        }


        /// <summary>
        /// Validates Source capability with respect to VIF.
        /// </summary>
        /// <param name="revTestResult"></param>
        /// <param name="i"></param>
        /// <param name="rev"></param>
        private bool ValidateSourceCapWithVIF(PDTestResult revTestResult,
                                                   int i, PD_Spec_Revision rev = PD_Spec_Revision.PD2_0)
        {
            bool ret = false;
            // Checks #1 to #3 grade the Accept, PS_RDY and PS_RDY timing of the PDO transition
            // sequence. Checks #4 to #6 grade the same three for the mismatch Request path, and #7
            // grades the follow-up Source_Capabilities. All seven are added to revTestResult in
            // the finally block, whatever path is taken.
            PDTestResult objTestCaseAccept = new PDTestResult(string.Format("Check {0}", MsgType.ACCEPT), "TEST.PD.PS.SRC.4#1");
            PDTestResult objTestCasePSRdy = new PDTestResult(string.Format("Check {0}", MsgType.PS_RDY), "TEST.PD.PS.SRC.4#2");
            PDTestResult objTestPSRdyTimer = new PDTestResult(string.Format("Check {0} receive time", MsgType.PS_RDY), "TEST.PD.PS.SRC.4#3");
            PDTestResult objTestCaseAccept2 = new PDTestResult(string.Format("Check {0}", MsgType.ACCEPT), "TEST.PD.PS.SRC.4#4");
            PDTestResult objTestCasePSRdy2 = new PDTestResult(string.Format("Check {0}", MsgType.PS_RDY), "TEST.PD.PS.SRC.4#5");
            PDTestResult objTestPSRdyTimer2 = new PDTestResult(string.Format("Check {0} receive time", MsgType.PS_RDY), "TEST.PD.PS.SRC.4#6");
            PDTestResult objTestCaseSourceCapCheck = new PDTestResult(string.Format("Check {0} matches VIF", MsgType.SOURCE_CAPABILITIES), "TEST.PD.PS.SRC.4#7");

            try
            {
                // Read from the VIF model once per mode. PASS forces the advertisement to be
                // treated as matching below, and Multiple_PDO_Transition reads the same value.
                this.hasInvariant = ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS().GetStaticPortElement(USB_PD_Module_C2_Enums.USB_VID_UUT);

                // Both lists cover the whole port A capture. The per-mode start and stop indices
                // below narrow every later search to this iteration.
                List<AtomicMessageSequence> amsList = m_ObjConfHelp.StrmServ.GetAMSList_PortA;
                List<PDMessage> msgList = m_ObjConfHelp.StrmServ.ObjCClinestreamer_PortA.TotalmsgList;

                // -1 marks an AMS window not yet found. The out parameters of the two helpers
                // overwrite all four values.
                int iStAmsIndex = -1, iSpAmsIndex = -1;
                int iStMsgIndex = 0, iSpMsgIndex = 0;
                // Mode index i selects this iteration's AMS window and its message window from the
                // mode details.
                m_ObjPD2Helper.m_SupportedPDModes_Details.GetAMSStSpInd(i, out iStAmsIndex, out iSpAmsIndex, amsList);

                m_ObjPD2Helper.m_SupportedPDModes_Details.GetAssertionPacketStSpInd(i, out iStMsgIndex, out iSpMsgIndex, msgList);
                // Bundles the lists and windows so helpers can confine searches to this iteration.
                // iStMsgList and iSpMsgList bound ActualGlobalIndex, and iStAmsList and iSPAmsList
                // bound AMS indices.
                CurrentIterationDetails objCurrentIterationDetail = new CurrentIterationDetails(msgList, iStMsgIndex, iSpMsgIndex, amsList, iStAmsIndex, iSpAmsIndex);
                // Becomes true only when the mismatch path in ValidateRequest succeeds. It then
                // stops the PDO transition outcome from being copied into checks #4 to #7, which
                // ValidateRequest has already graded.
                bool applyToAms = false;

                // The anchor of the iteration is the first set-source-capability message in the
                // message window whose secondary type equals the GoodCrc command value. Without it
                // the unit is never judged, and every check receives check #1's INCOMPLETE result.
                PDMessage testProc_St = objCurrentIterationDetail.msgList.Find(sc => sc.msgType == MsgType.SET_SOURCE_CAPABILITY && (int)sc.msgTypeSec == (int)IC_MessageType.CommandType.GoodCrc && sc.ActualGlobalIndex >= objCurrentIterationDetail.iStMsgList && sc.ActualGlobalIndex <= objCurrentIterationDetail.iSpMsgList);

                if (testProc_St != null)
                {
                    // Find the last Source Capability message in the list
                    PDMessage sourceCapMsg = objCurrentIterationDetail.msgList.FindLast(x => x.msgType == MsgType.SOURCE_CAPABILITIES && x.ActualGlobalIndex >= objCurrentIterationDetail.iStMsgList && x.ActualGlobalIndex <= testProc_St.ActualGlobalIndex && !x.IsTesterMsg);

                    // sourceCapMsg is the last Source_Capabilities not sent by the tester between
                    // the window start and the anchor. When the unit advertised more than once,
                    // the earlier advertisements are ignored.
                    if (sourceCapMsg != null)
                    {
                        // The raw comparison is stored in the field first, because the local copy
                        // may be overridden by hasInvariant on the next lines.
                        bool sourceCapMatchVIFPDO = m_ObjPD2Helper.CheckSourceCapwithVIF(sourceCapMsg);
                        isSourceCapMatchedWithVIF = sourceCapMatchVIFPDO;
                        // hasInvariant PASS or a VIF match gives true. FAIL with no match gives
                        // false, and any other hasInvariant value with no match also leaves false,
                        // so only PASS can override a mismatch.
                        if (this.hasInvariant == Status.PASS || sourceCapMatchVIFPDO)
                        {                                           
                            sourceCapMatchVIFPDO = true;
                        }
                        else if (this.hasInvariant == Status.FAIL && !sourceCapMatchVIFPDO)
                        {
                            sourceCapMatchVIFPDO = false;
                        }                       
                        // Populate the desired list for validation
                        List<PowerProfile> expPwrProfile = new List<PowerProfile>();
                        // expPwrProfile is filled from the VIF and passed to objPowerHelper. The
                        // helper returns the PDO list for revision rev from the firmware
                        // configuration, which is used as the expected Request order.
                        m_ObjConfHelp.GetPDOFromVIF(ref expPwrProfile, true);
                        // Get the REQUEST & PS_RDY Transition element                      
                        PDTestResult TestCase = new PDTestResult(TestValidationPriority.Normal);
                        List<PowerProfile> ObjPowerProfile = null;

                        // Named after the revision, this result collects the count check and one
                        // sub-result per received Request from ValidateReqMsgSeq.
                        TestCase = new PDTestResult(string.Format("PDO Transition in {0} Mode ", rev), "");
                        // Get PDO Request Configuration for the specified revision from the FW.cfg                       
                        ObjPowerProfile = objPowerHelper.GetPDOReqConfigureFwCfg(rev, expPwrProfile);

                        // if the source capability is same as the VIF. Else different request message is sent by the Source.
                        int checkCount = 1;
                        // checkCount is the tester step ID: 1 when the advertisement is treated as
                        // matching, 4 otherwise. It is passed to FindAMSForCheckID and
                        // ValidateRequest.
                        if (!sourceCapMatchVIFPDO)
                            checkCount = 4;
                        
                        int iAmsPos = 0;
                        int amsExpCnt = 0;

                        // A null result means no Request sequence exists for this step. In that
                        // case TestCase is set INCOMPLETE and copied into every check.
                        AtomicMessageSequence reqAMS = m_ObjPD2Helper.FindAMSForCheckID(revTestResult, checkCount, objCurrentIterationDetail, out iAmsPos, out amsExpCnt, AMSName.SR_REQUEST);
                        if (reqAMS != null)
                        {
                            if (!sourceCapMatchVIFPDO)
                                {
                                    // Mismatch path: ValidateRequest grades #4 to #7 and returns
                                    // true when a later Source_Capabilities matches the VIF, or
                                    // when a Request follows a non-matching one. Only then do the
                                    // transition checks run.
                                    sourceCapMatchVIFPDO = ValidateRequest(objTestCaseAccept2, objTestCasePSRdy2, objTestPSRdyTimer2, objTestCaseSourceCapCheck, sourceCapMsg, objCurrentIterationDetail, checkCount);
                                    if (sourceCapMatchVIFPDO)
                                        applyToAms = true;
                                }

                            // True here either from the match decision above or from a successful
                            // mismatch path.
                            if (sourceCapMatchVIFPDO)
                                {
                                    // Reset to 1 so the transition step uses the tester commands
                                    // with msgID 1, even after the mismatch path used 4.
                                    checkCount = 1;
                                    // Collects the unit's Requests in capture order: one per
                                    // Request/response sequence that is preceded by a tester
                                    // command with msgID 1.
                                    List<PDMessage> reqMsgArrived = PDOTransitionValidationFwCfg(objCurrentIterationDetail, TestCase, checkCount);
                                    // To validate the PDO Transition data from the firmware configuration file
                                    bool bReqSeq = ValidateReqMsgSeq(TestCase, reqMsgArrived, ObjPowerProfile);
                                // Sub Test Point starts
                                if (bReqSeq)
                                    {
                                        // The count and order check passed, so the per-PDO Accept,
                                        // PS_RDY and timing checks run from the start of this
                                        // iteration's message window.
                                        revTestResult.AddTest(TestCase);                                       
                                        // To validate the PDO Transition data from the firmware configuration file
                                        ValidatePDOTransition(revTestResult, objTestCaseAccept, objTestCasePSRdy, objTestPSRdyTimer, ObjPowerProfile, objCurrentIterationDetail.iStMsgList);
                                        // On the direct-match path, #4 to #7 were never graded, so
                                        // they take check #3's timing result. On the mismatch
                                        // path, ValidateRequest's grades are kept.
                                        if (!applyToAms)
                                        {
                                            objTestCaseAccept2.UpdateTestResult(objTestPSRdyTimer.TestResult);
                                            objTestCasePSRdy2.UpdateTestResult(objTestPSRdyTimer.TestResult);
                                            objTestPSRdyTimer2.UpdateTestResult(objTestPSRdyTimer.TestResult);
                                            objTestCaseSourceCapCheck.UpdateTestResult(objTestPSRdyTimer.TestResult);
                                        }
                                    }
                                else
                                    {
                                        // A failed order check is copied into all seven checks
                                        // only on the direct-match path. On the mismatch path,
                                        // TestCase is not added and #1 to #3 keep the state they
                                        // were created with.
                                        if (!applyToAms)
                                        {
                                            revTestResult.AddTest(TestCase);
                                            objTestCaseAccept.UpdateTestResult(TestCase.TestResult);
                                            objTestCasePSRdy.UpdateTestResult(TestCase.TestResult);
                                            objTestPSRdyTimer.UpdateTestResult(TestCase.TestResult);

                                            objTestCaseAccept2.UpdateTestResult(TestCase.TestResult);
                                            objTestCasePSRdy2.UpdateTestResult(TestCase.TestResult);
                                            objTestPSRdyTimer2.UpdateTestResult(TestCase.TestResult);

                                            objTestCaseSourceCapCheck.UpdateTestResult(TestCase.TestResult);
                                        }                                        
                                   }

                                }
                                else
                                {
                                    // The mismatch path did not succeed, so the transition checks
                                    // #1 to #3 are marked not applicable, while #4 to #7 keep
                                    // ValidateRequest's grades.
                                    objTestCaseAccept.UpdateTestResult(AppFrameWork.TestResult.RESULT_NA);
                                    objTestCasePSRdy.UpdateTestResult(AppFrameWork.TestResult.RESULT_NA);
                                    objTestPSRdyTimer.UpdateTestResult(AppFrameWork.TestResult.RESULT_NA);
                                }
                            }
                        else
                        {
                            // No Request sequence for this step: the INCOMPLETE TestCase is added
                            // and copied into all seven checks.
                            TestCase.UpdateTestResult(AppFrameWork.TestResult.RESULT_INCOMPLETE);
                            TestCase.UpdateTestDesc("No requst transition found, Check the protocol capture and confirm the failure", -1, false);
                            revTestResult.AddTest(TestCase);
                            objTestCaseAccept.UpdateTestResult(TestCase.TestResult);
                            objTestCasePSRdy.UpdateTestResult(TestCase.TestResult);
                            objTestPSRdyTimer.UpdateTestResult(TestCase.TestResult);

                            objTestCaseAccept2.UpdateTestResult(TestCase.TestResult);
                            objTestCasePSRdy2.UpdateTestResult(TestCase.TestResult);
                            objTestPSRdyTimer2.UpdateTestResult(TestCase.TestResult);               
                            objTestCaseSourceCapCheck.UpdateTestResult(TestCase.TestResult);
                           }
                    }
                    else
                    {
                        // No unit-sent Source_Capabilities before the anchor: #1 fails and the
                        // other six copy its result.
                        objTestCaseAccept.UpdateTestResult(AppFrameWork.TestResult.RESULT_FAIL);
                        objTestCaseAccept.UpdateTestDesc(string.Format("{0} not initiated {1} message, Check the protocol capture and confirm the failure", OriginType.SOURCE, MsgType.SOURCE_CAPABILITIES), -1, false);
                        objTestCasePSRdy.UpdateTestResult(objTestCaseAccept.TestResult);
                        objTestPSRdyTimer.UpdateTestResult(objTestCaseAccept.TestResult);

                        objTestCaseAccept2.UpdateTestResult(objTestCaseAccept.TestResult);
                        objTestCasePSRdy2.UpdateTestResult(objTestCaseAccept.TestResult);
                        objTestPSRdyTimer2.UpdateTestResult(objTestCaseAccept.TestResult);
                        objTestCaseSourceCapCheck.UpdateTestResult(objTestCaseAccept.TestResult);
                    }
                }
                else
                {
                    // No anchor message in the window: #1 becomes INCOMPLETE and the other six
                    // copy it.
                    objTestCaseAccept.UpdateTestResult(AppFrameWork.TestResult.RESULT_INCOMPLETE);
                    objTestCaseAccept.UpdateTestDesc(string.Format("{0} not initiated {1} message, Check the protocol capture and confirm the failure", OriginType.SINK, MsgTypeSec.SRC_CAP_RES_RDO), -1, false);
                    objTestCasePSRdy.UpdateTestResult(objTestCaseAccept.TestResult);
                    objTestPSRdyTimer.UpdateTestResult(objTestCaseAccept.TestResult);

                    objTestCaseAccept2.UpdateTestResult(objTestCaseAccept.TestResult);
                    objTestCasePSRdy2.UpdateTestResult(objTestCaseAccept.TestResult);
                    objTestPSRdyTimer2.UpdateTestResult(objTestCaseAccept.TestResult);
                    objTestCaseSourceCapCheck.UpdateTestResult(objTestCaseAccept.TestResult);
                }
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
            finally
            {
                // Added after any TestCase, so the seven checks always appear in the mode result,
                // even when an exception interrupted grading.
                revTestResult.AddTest(objTestCaseAccept);
                revTestResult.AddTest(objTestCasePSRdy);
                revTestResult.AddTest(objTestPSRdyTimer);

                revTestResult.AddTest(objTestCaseAccept2);
                revTestResult.AddTest(objTestCasePSRdy2);
                revTestResult.AddTest(objTestPSRdyTimer2);

                revTestResult.AddTest(objTestCaseSourceCapCheck);
            }

            return ret;
        }



         /// <summary>
         /// Walks the iteration's AMS window and returns the unit's Requests, each taken from a
         /// REQUEST_SOURCE_SENDER_RESPONSE sequence on SOP. A Request is kept only if a
         /// set-source-capability tester command with msgID equal to checkID lies between the
         /// previous sequence and the Request. Each sequence found moves the search start just past
         /// it, and the loop counter advances by one per pass. Example: a window from 10 to 14
         /// gives four passes; Requests in AMS 11 and 13 are found by the first two passes,
         /// searching from 10 and then 12, and the later passes search from 14.
         /// </summary>
         private List<PDMessage> PDOTransitionValidationFwCfg(CurrentIterationDetails currentIterationDetails, PDTestResult ObjPDOTransition,int checkID)
        {
            List<PDMessage> reqMsgArrived = new List<PDMessage>();
            try
            {
                int iReqPktCnt = 0;
                int iStAmsIndex = currentIterationDetails.iStAmsList;
                for (int amsCnt = currentIterationDetails.iStAmsList; amsCnt < currentIterationDetails.iSPAmsList;)
                {
                    GetDesiredAMS_Param amsParam = new GetDesiredAMS_Param(iStAmsIndex, currentIterationDetails.iSPAmsList, AMSName.REQUEST_SOURCE_SENDER_RESPONSE, SOP_TYPE.SOP, false, false, false);
                    AtomicMessageSequence reqAms = m_ObjPD2Helper.GetDesiredAMS(amsParam);
                    if (reqAms != null)
                    {
                        // Moving the start past the found sequence keeps the same Request from
                        // being collected twice.
                        iStAmsIndex = reqAms.AmsIndex + 1;
                        iReqPktCnt++;
                        // Index into the whole-capture TotalmsgList, read from the first element
                        // of the expected sequence, which is taken to be the Request itself.
                        int reqMsgInd = reqAms.ExpAMS.AmsElement[0].ObtainedPDMsgIndex;
                        // A sequence not completed with all transmissions passed fails
                        // ObjPDOTransition with its AMS index, but collection continues and its
                        // Request may still be added below.
                        if (reqAms.AMSCompletionStatus != AMSCompletionStatus.COMPLETED_ALL_TX_PASSED)
                        {
                            ObjPDOTransition.UpdateTestResult(AppFrameWork.TestResult.RESULT_FAIL);
                            ObjPDOTransition.UpdateTestDesc(string.Format("Check the AMS index {0} and confirm the failure", reqAms.AmsIndex), -1, false);
                        }
                        // The sequence just before the Request bounds where the tester command may
                        // sit. A Request in the first AMS of the list gives index -1, and the
                        // resulting ArgumentOutOfRangeException is logged, which ends the walk
                        // with the Requests gathered so far.
                        AtomicMessageSequence prevAms = currentIterationDetails.amsList[reqAms.AmsIndex - 1];
                        if (prevAms != null)
                        {
                            // The tester command must lie strictly between the end of the previous
                            // sequence and the Request, and its msgID must equal checkID. Requests
                            // without such a command are left out of the returned list.
                            PDMessage ObjProtocolMsg = currentIterationDetails.msgList.Find(x => x.msgType == MsgType.SET_SOURCE_CAPABILITY && (int)x.msgTypeSec == (int)IC_MessageType.BRIVATRAExecuteCommand.SetSourceCapability && x.msgID == checkID && x.ActualGlobalIndex > prevAms.GlobalSpIndex && x.ActualGlobalIndex < reqMsgInd);
                              if (ObjProtocolMsg != null)
                              {
                            // A negative message index is reported as INCOMPLETE, together with
                            // the running Request count, and nothing is added for that sequence.
                            if (reqMsgInd < 0)
                            {
                                ObjPDOTransition.UpdateTestDesc(string.Format("Unexpected error in the AMS sequence, Check the request transition : {0}", iReqPktCnt), -1, false);
                                ObjPDOTransition.UpdateTestResult(AppFrameWork.TestResult.RESULT_INCOMPLETE);
                            }
                            else
                            {
                                PDMessage reqMsg = null;
                                reqMsg = m_ObjConfHelp.StrmServ.ObjCClinestreamer_PortA.TotalmsgList[reqMsgInd];
                                reqMsgArrived.Add(reqMsg);
                            }
                          }
                        }
                    }
                    // The counter advances whether or not a sequence was found, so the number of
                    // passes depends only on the window size.
                    amsCnt += 1;
                }
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
            // Returned in collection order, which ValidateReqMsgSeq compares position by position
            // with the expected PDO list. It is empty when nothing qualified or when the first
            // pass threw.
            return reqMsgArrived;
        }
        /// <summary>
        /// Grades the mismatch path checks #4 to #7 for tester step checkID. It finds the unit's
        /// Request after the step and checks its Capability Mismatch bit against the advertisement
        /// sourceCap. Next it grades the Accept and PS_RDY through ValidateReqResponse, then the
        /// timing and VIF match of the next Source_Capabilities. It returns true when a
        /// Source_Capabilities after the response matches the VIF, or when a Request follows one
        /// that did not match.
        /// </summary>
        private bool ValidateRequest(PDTestResult objTestCaseAccept, PDTestResult objTestCasePSRdy,
                                     PDTestResult objTestPSRdyTimer, PDTestResult objTestCaseSourceCapCheck, PDMessage sourceCap,
                                        CurrentIterationDetails objCurrentIterationDetail, int checkID)
        {
            bool ret = false;
            //find the source capability AMS in the current  iteration
            // atomin message sequence is fixed
            int amsCountDiscard = 0;
            int reqPktPos = 0;
            bool inVIF = false;
            try
            {
                // Also receives check #4's result object. Only the returned sequence's AmsIndex is
                // used afterwards.
                AtomicMessageSequence reqAms = m_ObjPD2Helper.FindAMSForCheckID(objTestCaseAccept, checkID, objCurrentIterationDetail, out reqPktPos, out amsCountDiscard, AMSName.SR_REQUEST);
                if (reqAms != null)
                {
                    //Find Accpet & PS_RDY

                    GetDesiredAMS_Param amsParamReq = new GetDesiredAMS_Param(reqAms.AmsIndex, objCurrentIterationDetail.iSPAmsList, AMSName.REQUEST_SOURCE_SENDER_RESPONSE, SOP_TYPE.SOP, false, false, false);
                    // Searches from the step's AMS index to the end of the iteration's AMS window.
                    AtomicMessageSequence reqResponseAms = m_ObjPD2Helper.GetDesiredAMS(amsParamReq);

                    if (reqResponseAms != null)
                    {
                        int requestMsgIndex = reqResponseAms.ExpAMS.AmsElement[0].ObtainedPDMsgIndex;
                        PDMessage ReqRespMsg = m_ObjConfHelp.StrmServ.ObjCClinestreamer_PortA.TotalmsgList[requestMsgIndex];
                        // Re-derives the sequence from the Request's global index and requires it
                        // to be a Request/response sequence. A Request captured inside another
                        // kind of sequence makes #4 and #5 INCOMPLETE.
                        AtomicMessageSequence ReqRepAms = NorveVo.LibExtension.GetAMSForMsg(m_ObjConfHelp.StrmServ.GetAMSList_PortA, ReqRespMsg.ActualGlobalIndex, false);
                        if (ReqRepAms != null && ReqRepAms.m_AMSName == AMSName.REQUEST_SOURCE_SENDER_RESPONSE)
                        {
                            // All three values come from the first data object only: two from the
                            // advertisement sourceCap, and the Capability Mismatch bit from the
                            // unit's Request.
                            PDOElement reqMsgAttrObt = sourceCap.PdoList[0].GetPDOElement(PDOEnum.OperatingCurrent);
                            PDOElement mismatchFlag = sourceCap.PdoList[0].GetPDOElement(PDOEnum.MismatchFlag);
                            PDOElement capMismatchFlag = ReqRespMsg.PdoList[0].GetPDOElement(PDOEnum.CapabilityMismatch);
                            // The expected bit is 1 when OperatingCurrent is below 5.0 or
                            // MismatchFlag is below 100.0, and 0 when either equals its limit.
                            // Example: 3.0 and 100.0 trip the first test, so a bit of 0 is graded;
                            // 5.0 and 100.0 skip it and expect 0, so a bit of 1 is graded. Values
                            // above both limits match neither test.
                            if (((reqMsgAttrObt.DecValue < 5.0 || mismatchFlag.DecValue < 100.0)) && (capMismatchFlag.ParamValue != (uint)1))
                            {
                                // A wrong bit makes #4 INCOMPLETE and #5 to #7 FAIL, all citing
                                // the Request's protocol index, and the response and follow-up
                                // advertisement are not examined.
                                objTestCaseAccept.UpdateTestResult(AppFrameWork.TestResult.RESULT_INCOMPLETE);
                                objTestCaseAccept.UpdateTestDesc(string.Format("Mismatch in {0}", PDOEnum.CapabilityMismatch) + string.Format(" Expected: 1 and obtained: {0} at the protocol index {1}",
                                                                                                        capMismatchFlag.ParamValue, ReqRespMsg.ActualGlobalIndex), -1, false);
                                objTestCasePSRdy.UpdateTestResult(AppFrameWork.TestResult.RESULT_FAIL);
                                objTestCasePSRdy.UpdateTestDesc(string.Format("Mismatch in {0} at the protocol index {1}", PDOEnum.CapabilityMismatch, ReqRespMsg.ActualGlobalIndex), -1, false);
                                objTestPSRdyTimer.UpdateTestResult(AppFrameWork.TestResult.RESULT_FAIL);
                                objTestPSRdyTimer.UpdateTestDesc(string.Format("Mismatch in {0} at the protocol index {1}", PDOEnum.CapabilityMismatch, ReqRespMsg.ActualGlobalIndex), -1, false);
                                objTestCaseSourceCapCheck.UpdateTestResult(AppFrameWork.TestResult.RESULT_FAIL);
                                objTestCaseSourceCapCheck.UpdateTestDesc(string.Format("Mismatch in {0} at the protocol index {1}", PDOEnum.CapabilityMismatch, ReqRespMsg.ActualGlobalIndex), -1, false);
                            }
                            else if (((reqMsgAttrObt.DecValue == 5.0 || mismatchFlag.DecValue == 100.0)) && (capMismatchFlag.ParamValue != (uint)0))
                            {
                                objTestCaseAccept.UpdateTestResult(AppFrameWork.TestResult.RESULT_INCOMPLETE);
                                objTestCaseAccept.UpdateTestDesc(string.Format("Mismatch in {0}", PDOEnum.CapabilityMismatch) + string.Format(" Expected: 0 and obtained: {0} at the protocol index {1}", capMismatchFlag.ParamValue,
                                                                                                        ReqRespMsg.ActualGlobalIndex), -1, false);
                                objTestCasePSRdy.UpdateTestResult(AppFrameWork.TestResult.RESULT_FAIL);
                                objTestCasePSRdy.UpdateTestDesc(string.Format("Mismatch in {0} at the protocol index {1}", PDOEnum.CapabilityMismatch, ReqRespMsg.ActualGlobalIndex), -1, false);
                                objTestPSRdyTimer.UpdateTestResult(AppFrameWork.TestResult.RESULT_FAIL);
                                objTestPSRdyTimer.UpdateTestDesc(string.Format("Mismatch in {0} at the protocol index {1}", PDOEnum.CapabilityMismatch, ReqRespMsg.ActualGlobalIndex), -1, false);
                                objTestCaseSourceCapCheck.UpdateTestResult(AppFrameWork.TestResult.RESULT_FAIL);
                                objTestCaseSourceCapCheck.UpdateTestDesc(string.Format("Mismatch in {0} at the protocol index {1}", PDOEnum.CapabilityMismatch, ReqRespMsg.ActualGlobalIndex), -1, false);
                            }
                            else
                            {
                                // Grades #4 to #6 from the Accept and PS_RDY after the Request.
                                // The returned message is the Request that was passed in, so the
                                // next-sequence search starts from the Request's index.
                                ReqRespMsg = ValidateReqResponse(objTestCaseAccept, objTestCasePSRdy, objTestPSRdyTimer,
                                                                    ReqRepAms, ReqRespMsg, objCurrentIterationDetail);
                                // Takes the sequence following the Request's global index. It is
                                // graded only if its AmsIndex lies inside this iteration's AMS
                                // window, bounds included.
                                AtomicMessageSequence nextAms = NorveVo.LibExtension.GetNextAMS(m_ObjConfHelp.StrmServ.GetAMSList_PortA, ReqRespMsg.ActualGlobalIndex, 0);
                                if (nextAms != null)
                                {
                                    if (nextAms.AmsIndex >= objCurrentIterationDetail.iStAmsList && nextAms.AmsIndex <= objCurrentIterationDetail.iSPAmsList)
                                    {
                                    PDMessage srcCapMessage = null;
                                    // validate timing
                                    AtomicMessageSequence previousStartAMS = nextAms;

                                    // A tester Sink_Capabilities reply inside a
                                    // Source_Capabilities sequence is checked against the VIF PDOs
                                    // into check #6. A tester extended sink capabilities reply is
                                    // checked into #6 in the same way. A PS_RDY for protocol
                                    // change supplies the message to test, and any other sequence
                                    // sets #7 to PASS before the search below.
                                    if (nextAms.m_AMSName == AMSName.Source_Capabilities)
                                    {
                                        if (ReqRepAms.ExpAMS.AmsElement.Count > 1)
                                        {
                                            int msgIndex = nextAms.ExpAMS.AmsElement[1].ObtainedPDMsgIndex;

                                            PDMessage msgRespond = m_ObjConfHelp.StrmServ.ObjCClinestreamer_PortA.GetMessageFromTotallist(msgIndex);
                                            if ((msgRespond != null) && (msgRespond.msgType == MsgType.SINK_CAP) && (msgRespond.IsTesterMsg))
                                            {
                                                List<PowerProfile> pdoProfileList = new List<PowerProfile>();
                                                // The sink capability reply is compared with the PDO
                                                // list read from the VIF, the same source used for
                                                // the expected transition list.
                                                m_ObjConfHelp.GetPDOFromVIF(ref pdoProfileList, true);
                                                objPowerHelper.ValidateSinkCapMsg(objTestPSRdyTimer, pdoProfileList, msgRespond);
                                            }
                                        }
                                    }
                                    else if (nextAms.m_AMSName == AMSName.Extended_Control_Extended_Control_SNK_Capabilities_Request)
                                    {
                                        if (ReqRepAms.ExpAMS.AmsElement.Count > 1)
                                        {
                                            int msgIndex = nextAms.ExpAMS.AmsElement[1].ObtainedPDMsgIndex;

                                            PDMessage msgRespond = m_ObjConfHelp.StrmServ.ObjCClinestreamer_PortA.GetMessageFromTotallist(msgIndex);
                                            if ((msgRespond != null) && (msgRespond.msgType == MsgType.SINK_CAP_EXT) && (msgRespond.IsTesterMsg))
                                            {
                                                objPowerHelper.ValidateSinkCapExtMsg(objTestPSRdyTimer, msgRespond);
                                            }
                                        }
                                    }

                                    else if (nextAms.m_AMSName == AMSName.PS_RDY_for_Protocol_Change)
                                    {
                                        // The first element's message of this sequence becomes
                                        // srcCapMessage. The timing reference then becomes the
                                        // sequence that precedes that message.
                                        int protChgPSRdyIndex = nextAms.ExpAMS.AmsElement[0].ObtainedPDMsgIndex;
                                        srcCapMessage = m_ObjConfHelp.StrmServ.ObjCClinestreamer_PortA.TotalmsgList[protChgPSRdyIndex];
                                    }
                                    else
                                    {
                                        objTestCaseSourceCapCheck.UpdateTestResult(AppFrameWork.TestResult.RESULT_PASS);
                                    }

                                    if (srcCapMessage == null)
                                    {
                                        // Otherwise the first Source_Capabilities from the end of
                                        // nextAms to the end of the message window is taken, and
                                        // it is timed against the end of nextAms.
                                        srcCapMessage = objCurrentIterationDetail.msgList.Find(sc => sc.msgType == MsgType.SOURCE_CAPABILITIES && sc.ActualGlobalIndex >= nextAms.GlobalSpIndex && sc.ActualGlobalIndex <= objCurrentIterationDetail.iSpMsgList);
                                    }
                                    else
                                    {
                                        previousStartAMS = NorveVo.LibExtension.GetPrevAMS(m_ObjConfHelp.StrmServ.GetAMSList_PortA, srcCapMessage.ActualGlobalIndex);
                                    }

                                    if (srcCapMessage != null)
                                    {
                                        // The reference message sits at the stop index of
                                        // previousStartAMS, and it is passed with srcCapMessage to
                                        // ValidateSourceCapTiming.
                                        PDMessage prevMsg = m_ObjConfHelp.StrmServ.ObjCClinestreamer_PortA.GetMessageFromTotallist(previousStartAMS.GlobalSpIndex);

                                        if (prevMsg != null)
                                        {
                                            // Only a passed timing check leads to the VIF
                                            // comparison. A failed one leaves #7 as the timing
                                            // helper graded it, and ret stays false.
                                            bool timingStatus = objPowerHelper.ValidateSourceCapTiming(objTestCaseSourceCapCheck, srcCapMessage, prevMsg);

                                            if (timingStatus)
                                            {
                                                //Validate with VIF
                                                inVIF = m_ObjPD2Helper.CheckSourceCapwithVIF(srcCapMessage);

                                                if (inVIF)
                                                {                                                   
                                                    objTestCaseSourceCapCheck.UpdateTestResult(AppFrameWork.TestResult.RESULT_PASS);
                                                    ret = true;
                                                }
                                                else
                                                {
                                                    // A non-matching advertisement is still accepted
                                                    // when a Request follows it in the window: ret
                                                    // becomes true, and #7 is PASS only if that
                                                    // Request's Capability Mismatch bit is 1, otherwise
                                                    // INCOMPLETE.
                                                    PDMessage requestMsg = objCurrentIterationDetail.msgList.Find(sc => sc.msgType == MsgType.REQUEST && sc.ActualGlobalIndex > srcCapMessage.ActualGlobalIndex && sc.ActualGlobalIndex <= objCurrentIterationDetail.iSpMsgList);
                                                    if (requestMsg != null)
                                                    {
                                                        ret = true;
                                                        // Get the PDO element
                                                        PDOElement mismatchFlagObt = requestMsg.PdoList[0].GetPDOElement(PDOEnum.CapabilityMismatch);
                                                        if (mismatchFlagObt.ParamValue != (uint)1)
                                                        {
                                                            objTestCaseSourceCapCheck.UpdateTestResult(AppFrameWork.TestResult.RESULT_INCOMPLETE);
                                                        }
                                                        else
                                                        {
                                                            objTestCaseSourceCapCheck.UpdateTestResult(AppFrameWork.TestResult.RESULT_PASS);
                                                        }
                                                        // The description records the obtained bit whichever
                                                        // way #7 was graded.
                                                        objTestCaseSourceCapCheck.UpdateTestDesc(string.Format("Mismatch in {0} Expected: 1 and obtained: {1}",
                                                                                                                PDOEnum.CapabilityMismatch, mismatchFlagObt.ParamValue), -1, false);
                                                    }

                                                    else
                                                    {
                                                        // Without a following Request, the next
                                                        // Source_Capabilities in the window gets a second
                                                        // chance to match the VIF. If there is no such
                                                        // message or it also mismatches, #7 fails.
                                                        PDMessage nextMsg = objCurrentIterationDetail.msgList.Find(sc => sc.msgType == MsgType.SOURCE_CAPABILITIES && sc.ActualGlobalIndex > srcCapMessage.ActualGlobalIndex && sc.ActualGlobalIndex <= objCurrentIterationDetail.iSpMsgList);
                                                        if (nextMsg != null)
                                                        {
                                                            inVIF = m_ObjPD2Helper.CheckSourceCapwithVIF(nextMsg);
                                                            if (inVIF)
                                                            {
                                                                objTestCaseSourceCapCheck.UpdateTestResult(AppFrameWork.TestResult.RESULT_PASS);
                                                                ret = true;
                                                            }
                                                            else
                                                            {
                                                                objTestCaseSourceCapCheck.UpdateTestDesc(string.Format("DUT failed to send the matching {0} within 2s with the VIF", MsgType.SOURCE_CAPABILITIES), -1, false);
                                                                objTestCaseSourceCapCheck.UpdateTestResult(AppFrameWork.TestResult.RESULT_FAIL);
                                                                ret = false;
                                                            }
                                                          
                                                        }
                                                        else
                                                        {
                                                            objTestCaseSourceCapCheck.UpdateTestDesc(string.Format("DUT failed to send the {0} within 2s", MsgType.SOURCE_CAPABILITIES), -1, false);
                                                            objTestCaseSourceCapCheck.UpdateTestResult(AppFrameWork.TestResult.RESULT_FAIL);
                                                            ret = false;
                                                        }
                                                       
                                                    }
                                                }
                                            }
                                        }
                                        else
                                        {
                                            // Without a reference message at the stop index, the
                                            // first control command from the start of nextAms up
                                            // to srcCapMessage is used instead, and the timing
                                            // helper is called with its extra flag set. The VIF
                                            // comparison does not run on this branch.
                                            PDMessage msg = objCurrentIterationDetail.msgList.Find(sc => sc.m_MsgCategory == MsgCatagory.Commands_Ctrl_Type && sc.ActualGlobalIndex >= nextAms.GlobalStIndex && sc.ActualGlobalIndex <= srcCapMessage.ActualGlobalIndex);
                                            if (msg != null)
                                            {
                                                objPowerHelper.ValidateSourceCapTiming(objTestCaseSourceCapCheck, srcCapMessage, msg, true);
                                            }
                                        }                                                                                                    
                                    }                                  
                                    else
                                    {
                                        // No Source_Capabilities was found after the response
                                        // inside the window.
                                        objTestCaseSourceCapCheck.UpdateTestDesc(string.Format("DUT failed to send the {0} within 2s", MsgType.SOURCE_CAPABILITIES), -1, false);
                                        objTestCaseSourceCapCheck.UpdateTestResult(AppFrameWork.TestResult.RESULT_FAIL);
                                        ret = false;
                                    }
                                    }
                                    else
                                    {
                                        // The sequence after the Request lies outside this
                                        // iteration's AMS window.
                                        objTestCaseSourceCapCheck.UpdateTestDesc(string.Format("DUT failed to send the {0} within 2s", MsgType.SOURCE_CAPABILITIES), -1, false);
                                        objTestCaseSourceCapCheck.UpdateTestResult(AppFrameWork.TestResult.RESULT_FAIL);
                                        ret = false;
                                    }
                                }
                                else
                                {
                                    // No sequence follows the Request in the capture.
                                    objTestCaseSourceCapCheck.UpdateTestDesc(string.Format("{0} failed to send the {1} message", OriginType.SOURCE, MsgType.SOURCE_CAPABILITIES), -1, false);
                                    objTestCaseSourceCapCheck.UpdateTestResult(AppFrameWork.TestResult.RESULT_FAIL);
                                    ret = false;
                                }
                            }
                        }
                        else
                        {
                            // The Request's enclosing sequence is not a Request/response one. #4
                            // and #5 become INCOMPLETE, while #6 and #7 are left ungraded.
                            objTestCaseAccept.UpdateTestDesc(string.Format("Check the {0} message in the capture and confirm the failure", MsgType.REQUEST), -1, false);
                            objTestCaseAccept.UpdateTestResult(AppFrameWork.TestResult.RESULT_INCOMPLETE);
                            objTestCasePSRdy.UpdateTestDesc(string.Format("Check the {0} message in the capture and confirm the failure", MsgType.REQUEST), -1, false);
                            objTestCasePSRdy.UpdateTestResult(AppFrameWork.TestResult.RESULT_INCOMPLETE);
                        }
                    }
                    else
                    {
                        // No Request/response sequence was found between the step and the end of
                        // the window.
                        objTestCaseAccept.UpdateTestDesc(string.Format("Check the {0} message in the capture and confirm the failure", MsgType.REQUEST), -1, false);
                        objTestCaseAccept.UpdateTestResult(AppFrameWork.TestResult.RESULT_INCOMPLETE);
                        objTestCasePSRdy.UpdateTestDesc(string.Format("Check the {0} message in the capture and confirm the failure", MsgType.REQUEST), -1, false);
                        objTestCasePSRdy.UpdateTestResult(AppFrameWork.TestResult.RESULT_INCOMPLETE);
                    }
                }
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
            return ret;
        }
        /// <summary>
        /// For PDO transition, Need to refer modified version of PDO_Transition_WithoutOrOnly1PD_Source_Behavior.cs testcase
        /// </summary>
        /// <param name="objPDOTransition">Object Test Result</param>
        /// <param name="reqMsgArrived">All Request Message List</param>
        /// <param name="PDOTransList"></param>
        /// <returns>false if fail or true</returns>
        private bool ValidateReqMsgSeq(PDTestResult objPDOTransition, List<PDMessage> reqMsgArrived, List<PowerProfile> PDOTransList)
        {
            // Starts true and only turns false: a count mismatch, or any Request whose
            // ObjectPosition differs from the expected PDO Index, clears it.
            bool bReqSeq = true;
            try
            {
                //Pass against PD2 or 3 tuned PDOList
                // Check if the PDO request profile was sent every time.
                if (reqMsgArrived.Count != PDOTransList.Count)
                {
                    // Example: expected indices 1, 3, 2 and two Requests arrive. The count fails
                    // here, and the loop below still grades both received Requests against 1 and
                    // 3.
                    objPDOTransition.UpdateTestDesc(string.Format("Total count of the request message sequence expected is {0} & Successful is {1}", PDOTransList.Count, reqMsgArrived.Count), -1, false);
                    objPDOTransition.UpdateTestResult(AppFrameWork.TestResult.RESULT_FAIL);
                    bReqSeq = false;
                }
                // Check if the order and count is as per the profile/capability of the dut
                if (reqMsgArrived.Count <= PDOTransList.Count)
                {
                    // The per-Request loop runs only when no more Requests arrived than expected,
                    // because PDOTransList[index] is read for each received one. With extra
                    // Requests, only the count failure is recorded.
                    for (int index = 0; index < reqMsgArrived.Count; index++)
                    {
                        // Handled in the TestResult Class 
                        PDTestResult testCase = new PDTestResult(TestValidationPriority.Normal);
                        PDOElement reqPdoIndex = null;
                        // Stays 0 when the Request has no ObjectPosition element, so such a
                        // Request passes only if the expected Index is 0.
                        double index1 = 0;
                        UsbPDHelper.TryGetPayloadMsgElement(reqMsgArrived[index].PdoList, PDOEnum.ObjectPosition, out reqPdoIndex);
                        if (reqPdoIndex != null)
                            index1 = reqPdoIndex.DecValue;

                        // All three branches apply the same comparison of ObjectPosition with the
                        // expected Index. They differ only in the description, and none is written
                        // for the first entry of a longer list.
                        if (PDOTransList.Count == 1)
                        {
                            testCase.UpdateTestDesc("PDO Transition 1  to 1", -1, false);
                            if (PDOTransList[index].Index == index1)
                                testCase.UpdateTestResult(AppFrameWork.TestResult.RESULT_PASS);
                            else
                            {
                                testCase.UpdateTestResult(AppFrameWork.TestResult.RESULT_FAIL);
                                bReqSeq = false;
                            }
                        }
                        else
                        {
                            if (index == 0)
                            {
                                if (PDOTransList[index].Index == index1)
                                    testCase.UpdateTestResult(AppFrameWork.TestResult.RESULT_PASS);
                                else
                                {
                                    bReqSeq = false;
                                    testCase.UpdateTestResult(AppFrameWork.TestResult.RESULT_FAIL);
                                }
                            }
                            else
                            {
                                // Example: expected 1, 3, 2 at index 2 gives the description "PDO
                                // Transition 3 to 2".
                                testCase.UpdateTestDesc(string.Format("PDO Transition {0} to {1} ", PDOTransList[index - 1].Index, PDOTransList[index].Index), -1, false);
                                if (PDOTransList.Count >= 1)
                                {
                                    if (PDOTransList[index].Index == index1)
                                        testCase.UpdateTestResult(AppFrameWork.TestResult.RESULT_PASS);
                                    else
                                    {
                                        testCase.UpdateTestResult(AppFrameWork.TestResult.RESULT_FAIL);
                                        bReqSeq = false;
                                    }
                                }
                            }
                        }
                        // One sub-result is added per received Request, whether it passed or
                        // failed.
                        objPDOTransition.AddTest(testCase);
                    }
                }
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
            return bReqSeq;
        }

        /// <summary>
        /// For Checking Multiple PDO Transition
        /// </summary>
        /// <param name="objTestcase"></param>
        /// <param name="objCheck1"></param>
        /// <param name="objCheck2"></param>
        /// <param name="objCheck3"></param>
        private void Multiple_PDO_Transition(PDTestResult objTestcase, PDTestResult objCheck1, PDTestResult objCheck2, PDTestResult objCheck3, List<PowerProfile> pdoTransList,
                                                                                                                                     ref int startIndex, ref bool reqSeqError)
        {
            try
            {
                // The three checks start at PASS and are then updated by each step, so an empty
                // PDO list leaves them at PASS.
                objCheck1.UpdateTestResult(AppFrameWork.TestResult.RESULT_PASS);
                objCheck2.UpdateTestResult(AppFrameWork.TestResult.RESULT_PASS);
                objCheck3.UpdateTestResult(AppFrameWork.TestResult.RESULT_PASS);

                PDMessage reqAcceptMessage = null;
                PDMessage pdoMonReqMsg = null;
                PDMessage psRdyMessage = null;

                // startIndex carries forward: each successful lookup moves it to the index the
                // helper reports, so the next PDO's Request is searched after the previous one. A
                // failed lookup leaves it unchanged.
                for (int i = 0; i < pdoTransList.Count; i++)
                {
                    double voltage = 0.0;
                    double current = Math.Round(pdoTransList[i].Current * 0.95, 3);

                    // Non-programmable PDOs are requested with voltage 0 and the profile's
                    // Current. AVS uses its Voltage and Max_Current_20V, or Max_Current_15V when
                    // the first is 0; for example, 0 and 3.0 give 3.0. Other programmable PDOs use
                    // their Voltage and Current.
                    if (pdoTransList[i].supplyType != PowerSupplyType.Programmable)
                    {
                        voltage = 0.0;
                        current = pdoTransList[i].Current;
                    }
                    else
                    {
                        if (pdoTransList[i].PrgPwrSupplyType == ProgrammablePowerSupplyType.AVS)
                        {
                            voltage = pdoTransList[i].Voltage;
                            current = (pdoTransList[i].Max_Current_20V != 0) ? pdoTransList[i].Max_Current_20V : pdoTransList[i].Max_Current_15V;
                        }
                        else
                        {
                            voltage = pdoTransList[i].Voltage;
                            current = pdoTransList[i].Current;
                        }
                    }

                    // Looks up the unit's Request, the response and the PS_RDY for PDO position
                    // Index with these values, starting at startIndex in the whole-capture message
                    // list.
                    ReturnStatus ret = m_ObjPD2Helper.GetRequestPacket(m_ObjConfHelp.StrmServ.ObjCClinestreamer_PortA.TotalmsgList, (int)pdoTransList[i].Index,
                                                                                                                        current, voltage, out reqAcceptMessage, out pdoMonReqMsg, out psRdyMessage, 0, startIndex);
                    if (ret.Status != true)
                    {
                        // When hasInvariant is PASS but the raw capture did not match the VIF, a
                        // missing Request is blamed on the advertisement and the step result is
                        // forced to FAIL. Otherwise reqSeqError is set, and the helper's error and
                        // the requested values are described.
                        if (this.hasInvariant == Status.PASS && !isSourceCapMatchedWithVIF)
                        {
                            ret.PDCtestRes = AppFrameWork.TestResult.RESULT_FAIL;
                            objTestcase.UpdateTestDesc(string.Format("{0} {1} PDO list not matching with VIF PDO list.", OriginType.SOURCE, MsgType.SOURCE_CAPABILITIES), -1, false);
                        }
                        else
                        {
                            reqSeqError = true;
                            objTestcase.UpdateTestDesc(ret.GetError(), -1, false);
                            objTestcase.UpdateTestDesc(string.Format("Check the Request message for PDO Index {0} with Current {1} and Voltage {2}",
                                                                                                                pdoTransList[i].Index, current, voltage), -1, false);
                        }
                        // All three checks take the step result, whether it was forced or not.
                        objCheck1.UpdateTestResult(ret.PDCtestRes);
                        objCheck2.UpdateTestResult(ret.PDCtestRes);
                        objCheck3.UpdateTestResult(ret.PDCtestRes);
                    }
                    else
                    {
                        // pdoMonReqMsg and psRdyMessage are graded into the three checks by
                        // validationUUTResponse before startIndex advances.
                        validationUUTResponse(objCheck1, objCheck2, objCheck3, pdoMonReqMsg, psRdyMessage);
                        startIndex = ret.iPrevmsgInd;
                    }
                }


            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
        }

        /// <summary>
        /// capability transition verification, REquest sent and source responds with Accept and PS_RDY, verifies all the REQ messages sent matches as per the number of PDO profiles in the list
        /// from the valdation setup. 
        /// </summary>
        /// <param name="objTestcase"></param>
        /// <param name="objCheck1"></param>
        /// <param name="objCheck2"></param>
        /// <param name="objCheck3"></param>
        /// <param name="pdoTransList">OPDO profile List </param>
        /// <returns>true if any of the PDO request profile is not sent.</returns>
        public bool ValidatePDOTransition(PDTestResult objTestcase, PDTestResult objCheck1, PDTestResult objCheck2, PDTestResult objCheck3, List<PowerProfile> pdoTransList, int startIndex = 0)
        {
            // startIndex arrives by value, so the advance made by Multiple_PDO_Transition is not
            // returned to the caller. The result is true when any Request lookup failed outside
            // the forced-FAIL case.
            bool reqSeqError = false;
            try
            {
                Multiple_PDO_Transition(objTestcase, objCheck1, objCheck2, objCheck3, pdoTransList, ref startIndex, ref reqSeqError);
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
            return reqSeqError;
        }


        /// <summary>
        /// To validate the response of responds of UUT (Accept & PS_RDY) at Sink Role
        /// </summary>
        /// <param name="objCheck1"></param>
        /// <param name="objCheck2"></param>
        /// <param name="objCheck3"></param>
        /// <param name="accMsg"></param>
        /// <param name="psRdyMsg"></param>
        public void validationUUTResponse(PDTestResult objCheck1, PDTestResult objCheck2, PDTestResult objCheck3, PDMessage accMsg, PDMessage psRdyMsg)
        {
            try
            {
                // A missing first message fails all three checks. A first message without a
                // following PS_RDY fails checks 2 and 3, leaving check 1's result as it was.
                if (accMsg == null)
                {
                    objCheck1.UpdateTestResult(AppFrameWork.TestResult.RESULT_FAIL);
                    objCheck2.UpdateTestResult(AppFrameWork.TestResult.RESULT_FAIL);
                    objCheck3.UpdateTestResult(AppFrameWork.TestResult.RESULT_FAIL);
                    objCheck1.UpdateTestDesc(string.Format("UUT failed to send {0} message", MsgType.ACCEPT), -1, false);
                }
                else
                {
                    objCheck1.UpdateTestDesc(string.Format("{0} received at protocol index {1}", accMsg.msgType, accMsg.ActualGlobalIndex), -1, false);

                    if (psRdyMsg != null && psRdyMsg.msgType == MsgType.PS_RDY)
                    {
                        objCheck2.UpdateTestDesc(string.Format("{0} received at protocol index {1}", psRdyMsg.msgType, psRdyMsg.ActualGlobalIndex), -1, false);
                        // Timing is measured only when both messages exist, against the
                        // whole-capture message list.
                        m_ObjPD2Helper.ValidatetSrcTransReqTimer(objCheck3, m_ObjConfHelp.StrmServ.ObjCClinestreamer_PortA.TotalmsgList, accMsg, psRdyMsg);
                    }
                    else
                    {
                        objCheck2.UpdateTestResult(AppFrameWork.TestResult.RESULT_FAIL);
                        objCheck2.UpdateTestDesc(string.Format("UUT failed to send {0} message", MsgType.PS_RDY), -1, false);
                        objCheck3.UpdateTestResult(AppFrameWork.TestResult.RESULT_FAIL);
                    }
                }
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
        }

        /// <summary>
        /// Grades the Accept into the first check, the PS_RDY into the second and the transition
        /// timer into the third for requestAms. It returns ReqMsg unchanged in every case,
        /// including after an exception.
        /// </summary>
        private PDMessage ValidateReqResponse(PDTestResult objTestCase1, PDTestResult objTestCase2, PDTestResult objTestCase3, 
                                                                AtomicMessageSequence requestAms, PDMessage ReqMsg, CurrentIterationDetails objCurentIterationDetail)
        {
            try
            {
                // Sequences with a single element are skipped without grading, leaving all three
                // checks as they were.
                if (requestAms.ExpAMS.AmsElement.Count > 1)
                {
                    int msgIndex = requestAms.ExpAMS.AmsElement[1].ObtainedPDMsgIndex;
                    PDMessage msgRespond = m_ObjConfHelp.StrmServ.ObjCClinestreamer_PortA.GetMessageFromTotallist(msgIndex);
                    // msgRespond only has to exist. The Accept itself comes from
                    // ValidateWaitMessage, which searches the iteration's messages for
                    // requestAms's name and reports timer expiry through isTimerExpired.
                    if(msgRespond != null)
                    {
                        bool isTimerExpired = false;
                        PDMessage ret = m_ObjPD2Helper.ValidateWaitMessage(objCurentIterationDetail.msgList, objCurentIterationDetail.iStAmsList, objCurentIterationDetail.iSPAmsList, requestAms.m_AMSName, ref isTimerExpired, true, 1);
                        // The Accept passes only if the helper returned an ACCEPT and reported no
                        // expired timer. Anything else fails the first two checks and leaves the
                        // timer check ungraded.
                        if (ret != null && isTimerExpired == false && ret.msgType == MsgType.ACCEPT)
                        {
                            objTestCase1.UpdateTestResult(AppFrameWork.TestResult.RESULT_PASS);
                            objTestCase1.UpdateTestDesc(string.Format("{0} sent {1} message at protocol index {2}", OriginType.SOURCE,
                                                                        ret.msgType, ret.ActualGlobalIndex), -1, false);
                            // PS_RDY is searched from the message right after the Accept, at
                            // ret.ActualGlobalIndex + 1.
                            ValidateMsgSeq msgObj1 = new ValidateMsgSeq(MsgType.PS_RDY, false, 0, SOP_TYPE.SOP, ret.ActualGlobalIndex + 1, MsgTypeSec.PS_RDY);
                            PDMessage nextMsg = m_ObjPD2Helper.GetPDMsgFromList(objCurentIterationDetail.msgList, msgObj1, msgObj1.iPktIndex);
                            if (nextMsg != null)
                            {
                                // A message of another type fails the second check only. The timer
                                // check runs only after a real PS_RDY.
                                if (nextMsg.msgType == MsgType.PS_RDY)
                                {
                                    objTestCase2.UpdateTestDesc(string.Format("{0} sent {1} message at protocol index {2}", OriginType.SOURCE,
                                                                                    nextMsg.msgType, nextMsg.ActualGlobalIndex), -1, false);
                                    objTestCase2.UpdateTestResult(AppFrameWork.TestResult.RESULT_PASS);
                                    m_ObjPD2Helper.ValidatetSrcTransReqTimer(objTestCase3, objCurentIterationDetail.msgList, ret, nextMsg);
                                }
                                else
                                {
                                    objTestCase2.UpdateTestDesc(string.Format("DUT did not respond with {0} for {1} message at protocol index {2}",
                                                                                            MsgType.PS_RDY, ret.msgType, msgRespond.ActualGlobalIndex), -1, false);
                                    objTestCase2.UpdateTestResult(AppFrameWork.TestResult.RESULT_FAIL);
                                }
                            }
                            else
                            {
                                // No message was found after the Accept: the first check keeps
                                // PASS with a hint, and the second fails.
                                objTestCase1.UpdateTestDesc(string.Format("Check the AMS for the {0} at the protocol index {1}", ret.msgType,
                                                                      ret.ActualGlobalIndex), -1, false);
                                objTestCase2.UpdateTestResult(AppFrameWork.TestResult.RESULT_FAIL);
                            }
                        }
                        else
                        {
                            objTestCase1.UpdateTestResult(AppFrameWork.TestResult.RESULT_FAIL);
                            objTestCase1.UpdateTestDesc(string.Format("DUT failed to responds with {0} within 10 Retries", MsgType.ACCEPT), -1, false);
                            objTestCase2.UpdateTestResult(AppFrameWork.TestResult.RESULT_FAIL);
                        }
                    }                  
                }               
            }
            catch (Exception ex)
            {
                // Exceptions here go straight to the host's debug logger, prefixed with the method
                // name.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, MethodBase.GetCurrentMethod().Name + ex);
            }
            return ReqMsg;
        }

        /// <summary>
        /// Passes when the gap between the response's stop time and the PS_RDY's start time is at
        /// or below tPSTransition_min_ms, after the gap is made absolute and multiplied by 1000.
        /// Example: stop 1.200 and start 1.215 give 15 ms.
        /// </summary>
        private void ValidatePsRdyTransition(PDTestResult objTestCase1, PDMessage RespMsg, PDMessage PsRdyMsg)
        {
            try
            {
                // Math.Abs makes the order of the two times irrelevant, so a PS_RDY that starts
                // before the response ends still yields a positive gap.
                double responseTime = Math.Abs(RespMsg.dStopTime - PsRdyMsg.dStartTime);
                responseTime = responseTime * 1000;

                if (responseTime <= PDSpecLimits.tPSTransition_min_ms)
                {
                    objTestCase1.UpdateTestResult(AppFrameWork.TestResult.RESULT_PASS);
                    objTestCase1.UpdateTestDesc(string.Format("DUT initiated {0} within tPSTransition min Expected:{1}ms Obtained:{2}ms",
                                                                                                    MsgType.PS_RDY, PDSpecLimits.tPSTransition_min_ms, Math.Round(responseTime, 2)), -1, false);
                }
                else
                {
                    // The failing description reports the obtained gap rounded to two decimals
                    // next to the limit.
                    objTestCase1.UpdateTestResult(AppFrameWork.TestResult.RESULT_FAIL);
                    objTestCase1.UpdateTestDesc(string.Format("DUT failed to initiate {0} within tPSTransition min Expected:{1}ms Obtained:{2}ms",
                                                                                                    MsgType.PS_RDY, PDSpecLimits.tPSTransition_min_ms, Math.Round(responseTime, 2)), -1, false);
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, MethodBase.GetCurrentMethod().Name + ex);
            }
        }
        #endregion         
    }
}
