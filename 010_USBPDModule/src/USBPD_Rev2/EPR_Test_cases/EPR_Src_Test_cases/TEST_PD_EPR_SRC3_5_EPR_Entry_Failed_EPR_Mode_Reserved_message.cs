/*
 * Checks a captured USB PD trace in which the tester sends EPR_Mode(Enter) and the UUT is expected
 * to answer with a soft reset. Setup runs only when the VIF declares EPR support. Validate then
 * walks each test condition, cuts the shared protocol message list and AMS list into index windows
 * for that condition, and runs assertion 2 inside them. CheckEPREnterSequence_As2 finds the
 * EPR_Mode AMS and checks its Enter fields. The AMS it returns is the anchor from which
 * ValidateUUTSoftReset_As2 searches forward for a completed UUT soft reset, which it then times
 * against the UUT's GoodCRC. Exceptions are logged and swallowed, so failures surface only through
 * the result objects.
 */
namespace USB_PDModule.USBPD_Rev2.EPR_Test_cases.EPR_Src_Test_cases
{
    using AppFrameWork;
    using NorveVo;
    using NorveVo.AMS_validation;
    using SelvaDex;
    using System;

    class TEST_PD_EPR_SRC3_5_EPR_Entry_Failed_EPR_Mode_Reserved_message : USBPD_2_TestCase
    {
        /// <summary>
        /// Specifies PD Version PD 3.0 and PD3.1
        /// </summary>
        public override SupportedPDMode m_SupportedPDVersion { get; set; }
        public TEST_PD_EPR_SRC3_5_EPR_Entry_Failed_EPR_Mode_Reserved_message(TestCaseHelper.TestCaseDetails objtstCaseDetails, USBPDConfigHelper tstrUtil, PDValidationHelper valHelper) : base(objtstCaseDetails, tstrUtil, valHelper)
        {
            m_SupportedPDVersion = SupportedPDMode.PD3_1;
            IsFWImple = AppFrameWork.FWAppObj.FWHost.PDMCurrentTestFWImpl;
        }
        public override bool PreConfigure()
        {
            bool status = false;
            try
            {
                // When the VIF does not declare EPR support, base.PreConfigure is never called and
                // false is returned, so the test is not set up.
                bool Isepr = m_ObjPD2Helper.CheckEPRSupportField_VIF(ObjTestResults);
                if (Isepr)
                {
                    
                    status = base.PreConfigure();
                }
            }
            catch (Exception ex)
            {
                // An exception leaves status false, because the exception is only logged here.
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
            return status;
        }
        public override bool Configure()
        {
            bool status = false;
            try
            {
                status = base.Configure();
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
            return status;
        }
        public override TestCaseHelper.PDTestResult Validate()
        {
            var res = new TestCaseHelper.PDTestResult("EPR Entry Failed - EPR_Mode(Reserved) message", "");
            try
            {
                m_ObjPD2Helper.Updatechunkdetails();
                base.Validate();
                // These IgnoreList entries are added after base.Validate has run; the second one
                // pairs the UUT soft-reset AMS with the SoftReset message type.
                m_ObjPD2Helper.IgnoreList.Add(new ComValIgnMod(true, false, CommonValTypeEn.ST_SINGLE_CBL_2_VDM_ID01, null));
                m_ObjPD2Helper.IgnoreList.Add(new ComValIgnMod(AMSName.UUT_SoftReset_PDO, MsgType.SoftReset, VDM_CMD.Attention, VDM_CMD_Type.VDMResponder));
                // All three collections are shared by every test condition; each iteration only
                // derives start and stop indexes into them.
                var AMSList = m_ObjConfHelp.StrmServ.GetAMSList_PortA;
                var testConditionList = m_ObjPD2Helper.m_SupportedPDModes_Details.DictPDModeIndex;
                var protocolMsgList = m_ObjConfHelp.StrmServ.ObjCClinestreamer_PortA.TotalmsgList;
                // asrt2Res is replaced on every iteration; each instance is stored in its own
                // condition result before the next one is created.
                TestCaseHelper.PDTestResult asrt2Res = null;
                for (int testConditionIndex = 0; testConditionIndex < testConditionList.Count; testConditionIndex++)
                {
                    var testCondRes = new TestCaseHelper.PDTestResult(TestCaseHelper.TestValidationPriority.Mandatory);

                    // The packet start and stop indexes bound this condition's slice of
                    // protocolMsgList.
                    m_ObjPD2Helper.m_SupportedPDModes_Details.GetAssertionPacketStSpInd(
                        testConditionIndex, out int PacketStartInd, out int PacketStopInd,
                        protocolMsgList);
                     
                    // The AMS start and stop indexes bound this condition's slice of AMSList; the
                    // soft reset search later uses the stop index as its upper limit.
                    m_ObjPD2Helper.m_SupportedPDModes_Details.GetAMSStSpInd(testConditionIndex, out int stInddx, out int spIndx, AMSList);

                    testCondRes.TestName = testConditionList[testConditionIndex].TestCondition.DeclaredName();
                    m_ObjPD2Helper.TestConditionMapping(testCondRes, protocolMsgList, PacketStartInd, PacketStopInd, testConditionIndex);

                    // Bundles both windows so the helper checks below search only within the
                    // current condition.
                    CurrentIterationDetails sourceIterationDetails =
                          new CurrentIterationDetails(protocolMsgList, PacketStartInd, PacketStopInd, AMSList, stInddx, spIndx);

                    // testStatus is cleared only by CheckEPREnterSequence_As2, and only when no
                    // EPR_Mode AMS is found.
                    bool testStatus = true;
                    asrt2Res = new TestCaseHelper.PDTestResult($"{AMSName.UUT_Soft_Reset.DeclaredName()} check", "TEST.PD.EPR.SRC3.5#2");

                    // A UUT that is not EPR mode capable in this condition gets assertion 2 marked
                    // Not_Done instead of Failed.
                    bool isEprCapable = objEprSrcHelper.EPR_ModeCapable(testCondRes, protocolMsgList, testConditionIndex, false);

                    if (isEprCapable)
                    {
                        AtomicMessageSequence eprModeRequestAMS =
                            CheckEPREnterSequence_As2(sourceIterationDetails, asrt2Res, ref testStatus);

                        // The soft reset check needs the EPR_Mode AMS index as its search start,
                        // so it is skipped when that AMS is missing.
                        if (testStatus)
                        {
                            ValidateUUTSoftReset_As2(sourceIterationDetails, asrt2Res, eprModeRequestAMS);
                        }
                    }
                    else
                    {
                        m_ObjPD2Helper.updatePDTestResult_usingParams(TestResult.Not_Done, asrt2Res);
                    }
                    // The assertion result is attached to the condition result first, and the
                    // condition result is then added to the overall result.
                    m_ObjPD2Helper.addTestCases(testCondRes, asrt2Res);

                    res.AddTest(testCondRes);
                }

            }

            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
            return res;
        }

        private AtomicMessageSequence CheckEPREnterSequence_As2(CurrentIterationDetails objCurentIterationDetail,
            TestCaseHelper.PDTestResult asrt2Res, ref bool testStatus)
        {
            AtomicMessageSequence ams = null;
            try
            {
                int checkID = 2;

                // Returns null when the condition's AMS window holds no EPR_Mode AMS for check 2;
                // the start and stop indexes it outputs are not used afterwards.
                ams = m_ObjPD2Helper.FindAMSForCheckID(asrt2Res, checkID,
                    objCurentIterationDetail, out int startIndex, out int stopIndex, AMSName.EPR_Mode);

                if (ams != null)
                {
                    // Element 0 of the AMS must be a tester-sent EPR_Mode message whose secondary
                    // type is Enter.
                    ValidateMsgSeq eprModeMustBeSentBeforSoftReset = new ValidateMsgSeq(MsgType.EPR_Mode, IsTesterMsg: true,
                        MsgTypeSec: MsgTypeSec.Enter);

                    int amsElementIndex = 0;

                    var validationResult = m_ObjPD2Helper.IsAMSElementPresentCheck(ams, amsElementIndex, asrt2Res,
                        eprModeMustBeSentBeforSoftReset, out PDMessage eprModeMsg);

                    if (validationResult)
                    {
                        // The fields are checked only when element 0 matches, and the message
                        // inspected is the one the presence check returned.
                        EPREnterFieldsValidation(asrt2Res, eprModeMsg);
                    }
                }
                else
                {
                    // Clearing testStatus here makes Validate skip the soft reset check for this
                    // condition.
                    asrt2Res.UpdateTestDesc($"{AMSName.EPR_Mode.DeclaredName()} AMS not found");
                    asrt2Res.UpdateTestResult(TestResult.Failed);
                    testStatus = false;

                }
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
            // Returns null when the AMS was not found, or when an exception was thrown before it
            // was assigned.
            return ams;
        }
        /// <summary>
        /// Requires the tester's EPR_Mode message to carry Action 0 and Data 140.
        /// </summary>
        private void EPREnterFieldsValidation(TestCaseHelper.PDTestResult asrt2Res, PDMessage eprReservedMsg)
        {
            try
            {
                // The packet is mapped onto the result before the field checks, so their outcomes
                // are tied to this message.
                asrt2Res.MapPacketDetails(eprReservedMsg, null, null, true, "Enter fields validation");

                m_ObjPD2Helper.CheckPDOElement(asrt2Res, PDOEnum.PDOEPR_ModeAction, 0, eprReservedMsg);

                m_ObjPD2Helper.CheckPDOElement(asrt2Res, PDOEnum.PDOEPR_ModeData, 140, eprReservedMsg);
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }

        }

        private void ValidateUUTSoftReset_As2(CurrentIterationDetails objCurentIterationDetail,
            TestCaseHelper.PDTestResult asrt2Res, AtomicMessageSequence eprModeReservedAMS)
        {
            try
            {
                int iSP_AMS = objCurentIterationDetail.iSPAmsList;


                // The search window runs from the EPR_Mode AMS index to the condition's stop AMS
                // index. A soft reset before the EPR_Mode, or in a later condition, is therefore
                // not considered.
                var getDesiredAMSParam = new GetDesiredAMS_Param(eprModeReservedAMS.AmsIndex,
                    iSP_AMS, AMSName.UUT_Soft_Reset, dont_validate_tester_OR_uut: false);

                // Only a UUT_Soft_Reset AMS with status done_completely and secondary status
                // NORMAL_CASE is accepted; any other result gives null and fails the assertion.
                var uutSourcCapAms = m_ObjPD2Helper.GetDesiredAMS(getDesiredAMSParam,
                    amsStatus: AMSStatus.done_completely,
                    amsStatus_Sec: AMSStatus_Secondary.NORMAL_CASE);

                if (uutSourcCapAms != null)
                {
                    // Element 0 of the soft reset AMS must be a SoftReset message.
                    ValidateMsgSeq uutSourceCapMsgSeq = new ValidateMsgSeq(MsgType.SoftReset, false,
                        MsgTypeSec: MsgTypeSec.SoftReset);

                    int amsElementIndex = 0;

                    bool validationResult = m_ObjPD2Helper.IsAMSElementPresentCheck(uutSourcCapAms, amsElementIndex, asrt2Res,
                        uutSourceCapMsgSeq, out PDMessage uutSourceCapMsg);

                    if (validationResult)
                    {
                        // Resolves element 0 of the EPR_Mode AMS back to its packet in the full
                        // protocol list through ObtainedPDMsgIndex, so that its GoodCRC can be
                        // found.
                        PDMessage softResetMsgFromTester = m_ObjConfHelp.StrmServ.ObjCClinestreamer_PortA.TotalmsgList[
                            eprModeReservedAMS.ExpAMS.AmsElement[0]
                            .ObtainedPDMsgIndex];

                        // Looks in the iteration's message list for the GoodCRC that answers that
                        // packet; null means no GoodCRC was found.
                        PDMessage tstrGdCrcResp = PDStateMachine.VerifyGoodCRCresponse(
                            objCurentIterationDetail.msgList, softResetMsgFromTester.msgType,
                            softResetMsgFromTester.ActualGlobalIndex, softResetMsgFromTester.IsTesterMsg,
                            out int dutRespPktInd, out bool isSRepeatMsg);

                        if (tstrGdCrcResp != null)
                        {
                            // Timing runs from the end of the GoodCRC to the end of the UUT
                            // SoftReset. For example, stop times of 2.000 and 2.012 give a
                            // diffTime of 0.012. That value is passed with IsTime_In_seconts set
                            // and checked against the bounds 0 and 15.
                            double startTime = tstrGdCrcResp.dStopTime;
                            double endTime = uutSourceCapMsg.dStopTime;
                            double diffTime = endTime - startTime;
                            m_ObjPD2Helper.ValidateTimeDiff(asrt2Res, 0, 15,
                                diffTime, IsTime_In_seconts: true);

                        }
                        else
                        {
                            // Fails the assertion when the UUT's GoodCRC for the EPR_Mode(Enter)
                            // packet cannot be found.
                            asrt2Res.UpdateTestDesc($"{OriginType.UUT.DeclaredName()} did not send " +
                                $"{MsgType.GoodCRC.DeclaredName()} of the {MsgType.EPR_Mode.DeclaredName()}({MsgTypeSec.Enter.DeclaredName()}) message at protocol index " +
                                $"{softResetMsgFromTester.ActualGlobalIndex}");
                            asrt2Res.UpdateTestResult(TestResult.Failed);
                        }
                    }
                }
                else
                {
                    // No completed UUT soft reset AMS exists between the EPR_Mode AMS and the end
                    // of this condition's AMS window.
                    asrt2Res.UpdateTestResult(TestResult.Failed);
                    asrt2Res.UpdateTestDesc($"{OriginType.UUT.DeclaredName()} failed to send {AMSName.UUT_Soft_Reset.DeclaredName()}");
                }
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
        }
    }
}
