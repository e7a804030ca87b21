/*
 * Checks, for each PD mode found in a capture, that the sink under test handles an Alert sent by
 * the tester and then completes a power negotiation. Validate runs only the base checks unless the
 * firmware-implementation flag is set. When the flag is set, one Get_Sink_Cap related ignore rule
 * is registered on the shared helper, and each mode's slice of the capture is bounded by start and
 * stop indexes taken from the mode details. For each mode, ValidateAlertMessage finds the
 * Alert-response sequence. Unless the sink answered the Alert with Soft_Reset or Not_Supported, it
 * passes the same check result to ValidateRequestMessage, which looks for the tester's
 * Source_Capabilities followed by the sink's Request.
 */
using System;
using System.Collections.Generic;
using NorveVo.AMS_validation;
using SelvaDex;
using AppFrameWork;
using TestCaseHelper;

namespace USB_PDModule.USBPD_Rev2.Protocol_tests
{
    internal class TEST_PD_PROT_SNK_3_9_Alert_Response_Extended_Alert : USBPD_2_TestCase
    {
        public override SupportedPDMode m_SupportedPDVersion { get; set; }

        public TEST_PD_PROT_SNK_3_9_Alert_Response_Extended_Alert(TestCaseDetails objtstCaseDetails, USBPDConfigHelper tstrUtil, PDValidationHelper valHelper)
            : base(objtstCaseDetails, tstrUtil, valHelper)
        {
            // This class runs only in PD 2 mode. IsFWImple is read once here, so Configure and
            // Validate both see the firmware flag as it was at construction.
            m_SupportedPDVersion = SupportedPDMode.OnlyPD2;
            IsFWImple = FWAppObj.FWHost.PDMCurrentTestFWImpl;
        }

        // this function to configure the states when the test case is selected in the tree
        public override bool PreConfigure()
        {
            bool bReturn = false;
            try
            {
                // The method returns false only if the base throws, because the exception is
                // logged and not rethrown.
                bReturn = base.PreConfigure();
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
            return bReturn;
        }

        // this function to add the message after the constructing actual PDC group.
        public override bool ConstructAfterPDCMessageGroup()
        {
            var result = false;
            try
            {
                // No messages are added after the group is built; the method just reports success.
                result = true;
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
            return result;
        }

        // this function to configure the cap descriptor before constructing PDC group.
        public override bool Configure()
        {
            bool bRes = false;
            try
            {
                // Without the firmware flag, the base Configure is skipped and false is returned.
                // With the flag, true is returned whatever base.Configure does, because its result
                // is ignored.
                if (IsFWImple)
                {
                    bRes = true;
                    base.Configure();
                }
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
            return bRes;
        }

        //this function to validate the starndard procedures and re validates based on the FW specific 
        public override PDTestResult Validate()
        {
            PDTestResult testCaseResult = new PDTestResult("Alert Message", "");
            try
            {
                // The base result is discarded. Only the PC/CP assertion check can end validation
                // early, and it returns testCaseResult as that check left it.
                base.Validate();
                if (m_ObjPD2Helper.Check_PC_CP_Assertion(testCaseResult))
                    return testCaseResult;

                // Per-mode checks run only with the firmware flag; otherwise the result holds only
                // what the assertion check wrote.
                if (IsFWImple)
                {
                    ValidationChanges_FirmwareConfig(testCaseResult);
                }
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
            return testCaseResult;
        }

        private void ValidationChanges_FirmwareConfig(PDTestResult baseTestResult)
        {
            try
            {
                // Adds one ignore rule to the shared helper's list before any mode is checked. The
                // rule covers the Get_Sink_Cap AMS, the Sink_Capabilities message and a Discover
                // Identity initiator VDM.
                ComValIgnMod commonMsgIgnoreModifier = new ComValIgnMod(index: -1, commonCheck: CommonValTypeEn.GetSinkCap, isAMS: false, ignElements: null, skipAMS: AMSName.GetSinkCap, skipMsg: MsgType.Sink_Capabilities, vdmCmd: VDM_CMD.VDM_Discover_Identity_REQ, vdmCmdTy: VDM_CMD_Type.INITIATOR);
                m_ObjPD2Helper.IgnoreList.Add(commonMsgIgnoreModifier);
                int spAMSIndex = 0;
                int spMsgIndex = 0;
                // The value -1 marks the start indexes as unset; both pairs are overwritten
                // through the out parameters in the loop.
                int stAMSIndex = -1;
                int stMsgIndex = -1;
                List<AtomicMessageSequence> stAMSList = m_ObjConfHelp.StrmServ.GetAMSList_PortA;
                Dictionary<int, PDModeDetails> modeDetailsDict = m_ObjPD2Helper.m_SupportedPDModes_Details.DictPDModeIndex;
                List<PDMessage> msgList = m_ObjConfHelp.StrmServ.ObjCClinestreamer_PortA.TotalmsgList;

                // The dictionary is read by position ii, so its keys are expected to run from 0 to
                // Count-1. An empty dictionary adds no child results.
                for (int ii = 0; ii < modeDetailsDict.Count; ii++)
                {
                    PDTestResult testResult = new PDTestResult("", "");

                    // The start indexes come from the AMS list and the stop indexes from the
                    // assertion packet in the message list. CurrentIterationDetails carries both
                    // pairs to every check for this mode.
                    m_ObjPD2Helper.m_SupportedPDModes_Details.GetAMSStSpInd(ii, out stAMSIndex, out stMsgIndex, stAMSList);
                    m_ObjPD2Helper.m_SupportedPDModes_Details.GetAssertionPacketStSpInd(ii, out spAMSIndex, out spMsgIndex, msgList);
                    CurrentIterationDetails currentIterationDetail = new CurrentIterationDetails(msgList, spAMSIndex, spMsgIndex, stAMSList, stAMSIndex, stMsgIndex);
                    testResult.TestName = modeDetailsDict[ii].TestConditionName;

                    // Each mode gets its own child result, named after its test condition, which
                    // is filled here and then attached to the top-level result.
                    ValidateAlertMessage(currentIterationDetail, testResult);
                    baseTestResult.AddTest(testResult);
                }
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
        }

        private void ValidateAlertMessage(CurrentIterationDetails objCurrentIterationDetail, PDTestResult snkTestResult)
        {
            try
            {
                // This one result object holds check 1 and, if that point is reached, the
                // negotiation verdict written by ValidateRequestMessage.
                PDTestResult testcaseResult1 = new PDTestResult(testCaseName: "Request message check", testCaseId: "TEST.PD.PROT.SNK3.9#1");
                int iCheckId = 1;
                AtomicMessageSequence objSTAMS;
                // Finds the sequence mapped to check 1. If there is none, the check ends as
                // WARNING rather than FAILED.
                objSTAMS = m_ObjPD2Helper.FindAMSForCheckID(testcaseResult1, iCheckId, objCurrentIterationDetail, out int iSTAMSIndex, out int iStMsgIndex, AMSName.AMS_SST);
                if (objSTAMS != null)
                {
                    // If the mapped sequence is not an AlertResponseSNK, this searches the mode's
                    // AMS window on SOP for one that is in progress or completed. A null result
                    // fails the check in the else branch below.
                    if (objSTAMS.m_AMSName != AMSName.AlertResponseSNK)
                    {
                        GetDesiredAMS_Param objAMSParam1 = new GetDesiredAMS_Param(AmsPos_StartAMS: objCurrentIterationDetail.iStAmsList,
                            AmsPos_Spack: objCurrentIterationDetail.iSPAmsList, stAMSName: AMSName.AlertResponseSNK, eScnType: SOP_TYPE.SOP_TYPE_SOP, IdentityTestEnabled: false);
                        objSTAMS = m_ObjPD2Helper.GetDesiredAMS(objAMSParam1, amsStatus: AMSStatus.AMSInProgressOrCompleted, IsAMSStatusComplete: true, amsStatus_Sec: AMSStatus_Secondary.Completed);
                    }

                    if (objSTAMS != null)
                    {
                        ValidateMsgSeq validateMsgSeq = new ValidateMsgSeq(msgType: MsgType.Alert, bUUT: true);
                        int iAmsMsgIndex = 0;
                        // Element 0 of the sequence must be the tester's Alert. The presence
                        // helper receives the per-mode result snkTestResult, not testcaseResult1,
                        // and a false return writes nothing to testcaseResult1 here.
                        if (m_ObjPD2Helper.IsAMSElementPresentCheck(objSTAMS, iAmsMsgIndex, snkTestResult, validateMsgSeq, out PDMessage objmsg, false))
                        {
                            if ((objmsg != null) && (objmsg.msgType == MsgType.Alert) && objmsg.IsTesterMsg)
                            {
                                // Inspects the first reply found after the Alert's global index. A
                                // sink reply of Soft_Reset or Not_Supported ends the check as
                                // algorithm-dependent with a possible false negative, quoting the
                                // reply's own index; for example, a Not_Supported found at #42 is
                                // reported as "at protocol index #42".
                                PDMessage msgItem = m_ObjPD2Helper.GetPDMsgResponseFromList(objCurrentIterationDetail.msgList, objmsg.ActualGlobalIndex + 1, validateMsgSeq, out int packetIndex, true, true);
                                if ((msgItem != null) && ((msgItem.msgType == MsgType.Soft_Reset) || (msgItem.msgType == MsgType.Not_Supported)) && !msgItem.IsTesterMsg)
                                {
                                    string message = $"{OriginType.UUT.DeclaredName()} responded with {msgItem.msgType.DeclaredName()} message " +
                                        $"to {objmsg.msgType.DeclaredName()} at protocol index #{msgItem.ActualGlobalIndex}.";
                                    testcaseResult1.UpdateTestResult(TestResult.ALGORITHMDEPENDENCYWITHPOSSIBLE_FALSENEGATIVE);
                                    testcaseResult1.UpdateTestDesc(message);
                                }
                                else
                                { //Check the standard procedure
                                    // Any other reply, or no reply, moves on to the negotiation
                                    // check, which writes its verdict into the same result.
                                    ValidateRequestMessage(objCurrentIterationDetail, testcaseResult1);
                                }
                            }
                            else
                            {
                                testcaseResult1.UpdateTestResult(TestResult.FAILED);
                                testcaseResult1.UpdateTestDesc($"{OriginType.TESTER.DeclaredName()} failed to initiate the {MsgType.Alert.DeclaredName()} message.");
                            }
                        }
                    }
                    else
                    {
                        testcaseResult1.UpdateTestResult(TestResult.FAILED);
                        testcaseResult1.UpdateTestDesc($"{OriginType.TESTER.DeclaredName()} failed to initiate the {AMSName.AlertResponseSNK.DeclaredName()} AMS.");
                    }
                }
                else
                {
                    testcaseResult1.UpdateTestResult(TestResult.WARNING);
                    testcaseResult1.UpdateTestDesc("Kindly check the capture and confirm the failure");
                }
                snkTestResult.AddTest(testcaseResult1);
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
        }

        private void ValidateRequestMessage(CurrentIterationDetails objCurrentIterationDetail, PDTestResult objOneTestResult)
        {
            try
            {
                int iCheckId = 2;
                AtomicMessageSequence objSTAMS;
                // Check 2's sequence is looked up into the caller's result. If none is mapped, the
                // check is FAILED, whereas check 1 gives WARNING in the same case.
                objSTAMS = m_ObjPD2Helper.FindAMSForCheckID(objOneTestResult, iCheckId, objCurrentIterationDetail, out int iAMsindex, out int iMsgIndex, AMSName.AMS_SST);
                if (objSTAMS != null)
                {
                    // When the mapped sequence is not a Negotiation, the search starts at that
                    // sequence's own index rather than at the mode's start, still bounded by the
                    // mode's stop index.
                    if (objSTAMS.m_AMSName != AMSName.Negotiation)
                    {
                        GetDesiredAMS_Param objAMSParam1 = new GetDesiredAMS_Param(AmsPos_StartAMS: objSTAMS.AmsIndex,
                        AmsPos_Spack: objCurrentIterationDetail.iSPAmsList, stAMSName: AMSName.Negotiation, eScnType: SOP_TYPE.SOP_TYPE_SOP, IdentityTestEnabled: false);
                        objSTAMS = m_ObjPD2Helper.GetDesiredAMS(objAMSParam1, amsStatus: AMSStatus.AMSInProgressOrCompleted, IsAMSStatusComplete: true, amsStatus_Sec: AMSStatus_Secondary.Completed);
                    }

                    if (objSTAMS != null)
                    {
                        ValidateMsgSeq validateMsgSeq = new ValidateMsgSeq(msgType: MsgType.Source_Capabilities, bUUT: true);
                        int iAmsMsgIndex = 0;
                        // Element 0 must be the tester's Source_Capabilities and element 1 the
                        // sink's Request; only both together give PASSED.
                        if (m_ObjPD2Helper.IsAMSElementPresentCheck(objSTAMS, iAmsMsgIndex, objOneTestResult, validateMsgSeq, out PDMessage Msg, false))
                        {
                            if ((Msg != null) && (Msg.msgType == MsgType.Source_Capabilities) && Msg.IsTesterMsg)
                            {
                                validateMsgSeq = new ValidateMsgSeq(msgType: MsgType.Request, bUUT: false);
                                iAmsMsgIndex = 1;
                                if (m_ObjPD2Helper.IsAMSElementPresentCheck(objSTAMS, iAmsMsgIndex, objOneTestResult, validateMsgSeq, out PDMessage objMsgSRC, false))
                                {
                                    if ((objMsgSRC != null) && (objMsgSRC.msgType == MsgType.Request) && !objMsgSRC.IsTesterMsg)
                                    {
                                        objOneTestResult.UpdateTestResult(TestResult.PASSED);
                                    }
                                    else
                                    {
                                        // A missing or mismatched Request downgrades the check to
                                        // WARNING, citing the Source_Capabilities index. If the
                                        // element-1 presence check itself returns false, no
                                        // verdict is written here.
                                        objOneTestResult.UpdateTestResult(TestResult.WARNING);
                                        objOneTestResult.UpdateTestDesc($"{OriginType.UUT.DeclaredName()} didn't responded with {MsgType.Request.DeclaredName()} message at Protocol Index #{Msg.ActualGlobalIndex}.");
                                    }
                                }
                            }
                            else
                            {
                                objOneTestResult.UpdateTestResult(TestResult.FAILED);
                                objOneTestResult.UpdateTestDesc($"{OriginType.TESTER.DeclaredName()} failed to initiate the {MsgType.Source_Capabilities.DeclaredName()} message.");
                            }
                        }
                    }
                    else
                    {
                        objOneTestResult.UpdateTestResult(TestResult.FAILED);
                        objOneTestResult.UpdateTestDesc($"{OriginType.TESTER.DeclaredName()} failed to initiate the {AMSName.Negotiation.DeclaredName()} AMS.");
                    }
                }
                else
                {
                    objOneTestResult.UpdateTestResult(TestResult.FAILED);
                    objOneTestResult.UpdateTestDesc("Kindly check the AMS sequence and confirm the failure.");
                }
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
        }
    }
}
