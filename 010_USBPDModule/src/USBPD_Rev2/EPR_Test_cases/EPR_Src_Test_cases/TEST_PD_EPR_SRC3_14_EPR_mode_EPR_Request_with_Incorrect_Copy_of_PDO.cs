/*
 * Checks how an EPR source UUT handles an EPR_Request that is flagged as an incorrect copy of the
 * PDO. PreConfigure admits the test only when the VIF declares EPR support. Configure queues one
 * group command before the base setup runs. Validate then walks the captured trace once per entry
 * in the supported PD mode table. Each pass chains three checks: the EPR capable field, EPR Mode
 * Enter, and finally whether the UUT answers the flagged request with a Hard Reset within
 * tProtErrHardReset of the GoodCRC. Both the request AMS and the Hard Reset are registered in the
 * helper's IgnoreList, which lives on m_ObjPD2Helper and so outlives each call.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using AppFrameWork;
using SelvaDex;
using NorveVo;
using USB_PDModule.USBPD_Rev2.EPR_Test_cases;
using NorveVo.AMS_validation;


namespace USB_PDModule.USBPD_Rev2.EPR_Test_cases.EPR_Src_Test_cases
{
    /// <summary>
    /// Test case class; it overrides the base test lifecycle hooks PreConfigure, Configure,
    /// ConstructAfterPDCMessageGroup and Validate.
    /// </summary>
    class TEST_PD_EPR_SRC3_14_EPR_mode_EPR_Request_with_Incorrect_Copy_of_PDO : USBPD_2_TestCase
    {

        /// <summary>
        /// Pins the test to extended power range mode and copies the host's current
        /// firmware-implementation flag into IsFWImple.
        /// </summary>
        public TEST_PD_EPR_SRC3_14_EPR_mode_EPR_Request_with_Incorrect_Copy_of_PDO(TestCaseHelper.TestCaseDetails objtstCaseDetails, USBPDConfigHelper tstrUtil, PDValidationHelper valHelper) : base(objtstCaseDetails, tstrUtil, valHelper)
        {

            m_SupportedPDVersion = SupportedPDMode.extended_Power_Range;
            IsFWImple = FWAppObj.FWHost.PDMCurrentTestFWImpl;
        }

        public override SupportedPDMode m_SupportedPDVersion { get; set; }
        /// <summary>
        /// Returns false without running the base pre-configuration when the VIF EPR support check
        /// fails; an exception is logged and also yields false.
        /// </summary>
        public override bool PreConfigure()
        {
            bool RetrunValue = false;
            try
            {
                bool b_isSupported = m_ObjPD2Helper.CheckEPRSupportField_VIF(ObjTestResults);

                if (b_isSupported)
                {
                    RetrunValue = base.PreConfigure();
                }

            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);

            }
            return RetrunValue;
        }

        public override bool Configure()
        {
            bool RetrunValue = false;
            try
            {
                // The condition count is set before the message group is built and before
                // base.Configure runs, so both see the value 2.
                m_ObjPD2Helper.TestConditionCount = 2;
                // The bool result is ignored, so Configure still reaches base.Configure when
                // building the group fails.
                ConstructAfterPDCMessageGroup();
                RetrunValue = base.Configure();
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);

            }
            return RetrunValue;
        }

        /// <summary>
        /// Turns the DPRD_Request init enum plus this test's enum into a test ID and queues it as a
        /// physical-test group command, passing the captive-cable flag; it returns true only if no
        /// exception was raised.
        /// </summary>
        public override bool ConstructAfterPDCMessageGroup()
        {
            bool returnValue = false;
            try
            {
                int TestID = m_ObjPD2Helper.SetTestId((int)SrcInitEnum.DPRD_Request, ObjTestCaseDetails.TestCaseEnum);
                m_ObjConfHelp.AddTestInitToGrpCmdPhyTest(TestID, m_ObjPD2Helper.IscaptiveCable.Value, true);
                returnValue = true;
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);

            }
            return returnValue;
        }

        public override TestCaseHelper.PDTestResult Validate()
        {
            TestCaseHelper.PDTestResult FinalResult = new TestCaseHelper.PDTestResult(nameof(TEST_PD_EPR_SRC3_14_EPR_mode_EPR_Request_with_Incorrect_Copy_of_PDO), string.Empty);

            try
            {
                // Called for its side effects; its returned result is not merged into FinalResult.
                base.Validate();

                TestCaseHelper.PDTestResult PD3_UFP_Result = new TestCaseHelper.PDTestResult("Rev3ChkSrc", string.Empty);
                TestCaseHelper.PDTestResult PD3_SNK_Result = new TestCaseHelper.PDTestResult("Rev3UnChkSrc", string.Empty);

                List<AtomicMessageSequence> _lstActualAMSlist = m_ObjConfHelp.StrmServ.GetAMSList_PortA;
                // The loop uses the list position (0, 1, 2…) as the mode index for the range
                // lookups, not the dictionary key.
                List<KeyValuePair<int, PDModeDetails>> AMS2PDO = m_ObjPD2Helper.m_SupportedPDModes_Details.DictPDModeIndex.ToList();
                int StAmsIndex = 0;
                int SpAmsIndex = 0;
                PD_Spec_Revision revition = PD_Spec_Revision.Revision_3_0;


                for (int indx = 0; indx < AMS2PDO.Count; indx++)
                {
                    TestCaseHelper.PDTestResult objRevTstRSlt = null;

                    // Position 0 reports under Rev3ChkSrc and every later position under
                    // Rev3UnChkSrc; both objects are created before the loop, so with three
                    // entries, positions 1 and 2 both add their checks to the one Rev3UnChkSrc
                    // object.
                    if (indx == 0)
                        objRevTstRSlt = PD3_UFP_Result;
                    else
                        objRevTstRSlt = PD3_SNK_Result;

                    // Reset to -1 each pass before GetAMSStSpInd fills them through its out
                    // parameters.
                    StAmsIndex = -1;
                    SpAmsIndex = -1;
                    revition = AMS2PDO[indx].Value.rev;

                    //Validate section for Current source revision PDO
                    m_ObjPD2Helper.m_SupportedPDModes_Details.GetAMSStSpInd(indx, out StAmsIndex, out SpAmsIndex, _lstActualAMSlist);
                    List<PDMessage> msgList = m_ObjConfHelp.StrmServ.ObjCClinestreamer_PortA.TotalmsgList;
                    int StPkIndx = 0;
                    int SpPkIndx = 0;
                    // Finds the start and stop packet indices of this mode's slice of the full
                    // message list, parallel to the AMS range found above.
                    m_ObjPD2Helper.m_SupportedPDModes_Details.GetAssertionPacketStSpInd(indx, out StPkIndx, out SpPkIndx, msgList);

                    TestCaseHelper.PDTestResult objTestCase_Check1 = new TestCaseHelper.PDTestResult("EPR Mode Capable field check", "TEST.PD.EPR.SRC3.14#1");
                    TestCaseHelper.PDTestResult objTestCase_Check2 = new TestCaseHelper.PDTestResult("EPR Mode Enter message check", "TEST.PD.EPR.SRC3.14#2");
                    TestCaseHelper.PDTestResult objTestCase_Check3 = new TestCaseHelper.PDTestResult("EPR Mode Request check", "TEST.PD.EPR.SRC3.14#3");
                    // Bundles the message list, packet range, AMS list and AMS range so the
                    // request/response helper can search within this iteration only.
                    CurrentIterationDetails objCurrentIterationDetail = new CurrentIterationDetails(msgList, StPkIndx, SpPkIndx, _lstActualAMSlist, StAmsIndex, SpAmsIndex);


                    // Each check gates the next: a failure here marks checks 2 and 3 Fail, and a
                    // failure of check 2 marks check 3 Fail.
                    bool bResult = objEPRPwrHelper.EPR_Mode_CapableCheck(
                                    objTestCase_Check1: objTestCase_Check1,
                                    StAmsIndex, SpAmsIndex,
                                    msgList);

                    if (bResult)
                    {
                        // bResult is true at this point, so isPass is passed as true.
                        bResult = objEPRPwrHelper.EPR_EnterMessageCheck(
                                  StAmsIndex, SpAmsIndex,
                                  msgList,
                                  objAssertion: objTestCase_Check2,
                                  isPass: bResult,
                                  isPriority: false);

                        if (bResult)
                        {
                            EprRequestResponse(objCurrentIterationDetail, objTestCase_Check3);
                        }
                        else
                        {
                            m_ObjPD2Helper.updatePDTestResult_usingParams(TestResult.Fail, objTestCase_Check3);
                        }
                    }
                    else
                    {
                        m_ObjPD2Helper.updatePDTestResult_usingParams(TestResult.Fail, objTestCase_Check2, objTestCase_Check3);
                    }


                    // Attaches the three checks to this iteration's revision result, which is then
                    // added to the overall result.
                    UpdateTestResult(objRevTstRSlt, objTestCase_Check1, objTestCase_Check2, objTestCase_Check3);
                    FinalResult.AddTest(objRevTstRSlt);
                }


            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }


            return FinalResult;
        }

        /// <summary>
        /// Appends each non-null check to mainTestRes in order 1, 2, 3; it does nothing when
        /// mainTestRes is null.
        /// </summary>
        private void UpdateTestResult(TestCaseHelper.PDTestResult mainTestRes, TestCaseHelper.PDTestResult objtestCase_Check1, TestCaseHelper.PDTestResult objtestCase_Check2,
                                            TestCaseHelper.PDTestResult objtestCase_Check3)
        {
            if (mainTestRes != null)
            {
                if (objtestCase_Check1 != null)
                    mainTestRes.AddTest(objtestCase_Check1);
                if (objtestCase_Check2 != null)
                    mainTestRes.AddTest(objtestCase_Check2);
                if (objtestCase_Check3 != null)
                    mainTestRes.AddTest(objtestCase_Check3);
            }
        }

        /// <summary>
        /// Locates the UUT's EPR_Request AMS, registers it as ignored, then looks for a Hard Reset
        /// after the request and times it against the request's GoodCRC; if the AMS or the request
        /// message is not found, no result is written here.
        /// </summary>
        private void EprRequestResponse(CurrentIterationDetails objCurrentIterationDetail,
            TestCaseHelper.PDTestResult objTestCase)
        {
            try
            {
                int retry_index = 3;
                int firstIndx_toSearchFlags = 0;
                int iter_Index = 0;
                int searchStrtIndx = 0;

                AtomicMessageSequence amsForRespnse = m_ObjPD2Helper.FindAMSForCheckID(objTestCase, retry_index, objCurrentIterationDetail, out firstIndx_toSearchFlags,
                   out iter_Index, AMSName.EPR_Request_UUT);

                if (amsForRespnse != null)
                {
                    // The expected request is an SOP EPR_Request with no secondary type.
                    ValidateMsgSeq eprReqMsg = new ValidateMsgSeq(MsgType.EPR_Request, true, 0, SOP_TYPE.SOP, 0, MsgTypeSec.None);
                    searchStrtIndx = 0;
                    bool isValid = m_ObjPD2Helper.IsAMSElementPresentCheck(amsForRespnse, searchStrtIndx, objTestCase, eprReqMsg, out PDMessage eprReq, false);

                    if (isValid)
                    {
                        // This first ignore entry is keyed by the AMS index (isAMS true) and uses
                        // the incorrect-copy-of-PDO common check.
                        ComValIgnMod eprReqAMSMsgIgnore = new ComValIgnMod(
                            amsForRespnse.AmsIndex,
                            isAMS: true,
                            commonCheck: CommonValTypeEn.Incoorect_EPR_Request_Copy_of_PDO,
                            ignElements: null,
                            skipAMS: AMSName.EPR_Request_UUT,
                            skipMsg: MsgType.Incorrect_EPR_Request
                        );

                        m_ObjPD2Helper.IgnoreList.Add(eprReqAMSMsgIgnore);

                        // The Hard Reset search starts at the request's global index, so only
                        // later traffic can satisfy it.
                        ValidateMsgSeq rejMsg = new ValidateMsgSeq(MsgType.Hard_Reset, false, 0, SOP_TYPE.Hard_Reset, eprReq.ActualGlobalIndex, MsgTypeSec.None);

                        PDMessage rejMsgDesiredMsg = m_ObjPD2Helper.GetPDMsgFromList(m_ObjConfHelp.StrmServ.ObjCClinestreamer_PortA.TotalmsgList, rejMsg, eprReq.ActualGlobalIndex, false);

                        if (rejMsgDesiredMsg != null)
                        {
                            // The type is checked again because the lookup can return a message
                            // that is not the one described.
                            if (rejMsgDesiredMsg.msgType == MsgType.Hard_Reset)
                            {
                                // This second ignore entry is keyed by the Hard Reset's global
                                // message index (isAMS false) rather than by an AMS index.
                                ComValIgnMod rejAMSMsgIgnore = new ComValIgnMod(
                                                rejMsgDesiredMsg.ActualGlobalIndex,
                                                isAMS: false,
                                                commonCheck: CommonValTypeEn.EPRModeIncorrectCopyofPDO_PDCRejMsg,
                                                ignElements: null,
                                                skipAMS: AMSName.UUT_Reject_to_Incorrect_EPR_Request,
                                                skipMsg: MsgType.Incorrect_EPR_Request
                                            );
                                m_ObjPD2Helper.IgnoreList.Add(rejAMSMsgIgnore);
                                // Pass and its description are written first; the timing check
                                // below then receives the same result object.
                                objTestCase.UpdateTestResult(TestResult.Pass);
                                objTestCase.UpdateTestDesc($"UUT responded with {rejMsgDesiredMsg.msgType.DeclaredName()} for " +
                                    $"{MsgType.EPR_Request.DeclaredName()} message", -1);

                                int MsgIndex = 0;
                                bool isFiveRetryAvailable = false;

                                // Finds the GoodCRC that acknowledges the request; it is the start
                                // point for the Hard Reset timing.
                                PDMessage GoodCRCMsg = PDStateMachine.VerifyGoodCRCresponse(m_ObjConfHelp.StrmServ.ObjCClinestreamer_PortA.TotalmsgList,
                                    eprReq.msgType, eprReq.ActualGlobalIndex, eprReq.IsTesterMsg, out MsgIndex, out isFiveRetryAvailable);

                                if (GoodCRCMsg != null)
                                {
                                    // Measures GoodCRC to Hard Reset against a window from 0 to
                                    // tProtErrHardReset_ms.
                                    m_ObjPD2Helper.ValidateTimeDiff(objTestCase, GoodCRCMsg, rejMsgDesiredMsg, 0, PDSpecLimits.tProtErrHardReset_ms,
                                           true, string.Empty, string.Empty);
                                }
                                else
                                {
                                    // Without a GoodCRC no timing can be measured, so the check
                                    // fails with a note to inspect the capture.
                                    objTestCase.UpdateTestDesc($"Check the " +
                                        $"{MsgType.GoodCRC.DeclaredName()} message for the " +
                                        $"{eprReq.msgType.DeclaredName()} and confirm the failure", -1);
                                        objTestCase.UpdateTestResult(TestResult.Fail);
                                }

                                

                                
                            }
                            else
                            {
                                objTestCase.UpdateTestResult(TestResult.Fail);
                                objTestCase.UpdateTestDesc($"UUT failed to respond with {MsgType.Hard_Reset.DeclaredName()} Message", -1);
                            }
                        }
                        else
                        {
                            // No message matched the Hard Reset search after the request.
                            objTestCase.UpdateTestResult(TestResult.Fail);
                            objTestCase.UpdateTestDesc($"UUT failed to respond with {MsgType.Hard_Reset.DeclaredName()} Message", -1);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);

            }
        }

    }
}
