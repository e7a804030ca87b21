/*
 * Validates how a source responds to a tester-initiated EPR_Mode entry request. It runs only once
 * the unit's VIF declares EPR support. Validate walks the supported-PD-mode index and, for each
 * mode, gets that mode's message and AMS index ranges. It then hands seven fresh assertion results
 * to validate_Interrupt_by_EPR_Mode_Entry_Process, which chains CheckEPREnterSequence,
 * ValidateVconnSwap and ValidateTstrRequestMessage; that last method calls
 * ValidateHardResetMessage. Every step reads the captured Port A message and AMS lists, and
 * several steps add entries to the shared helper IgnoreList so the common checks skip sequences
 * this test handles itself.
 */
using AppFrameWork;
using SelvaDex;
using NorveVo;
using System;
using System.Collections.Generic;
using System.Linq;
using TestCaseHelper;
using NorveVo.AMS_validation;

namespace USB_PDModule.USBPD_Rev2.EPR_Test_cases.EPR_Src_Test_cases
{
    /// <summary>
    /// TEST.PD.EPR.SRC3.8: EPR_mode Request message response
    /// </summary>
    class TEST_PD_EPR_SRC3_8_EPR_mode_Request_message_response : USBPD_2_TestCase
    {
        /// <summary>
        /// PD3.0 Support Info
        /// </summary>
        public override SupportedPDMode m_SupportedPDVersion { get; set; }

        /// <summary>
        /// EPR_mode Request message response
        /// </summary>
        /// <param name="objtstCaseDetails">test ID</param>
        /// <param name="tstrUtil">PD config opbject</param>
        /// <param name="valHelper">PD Validation object</param>
        public TEST_PD_EPR_SRC3_8_EPR_mode_Request_message_response(TestCaseHelper.TestCaseDetails objtstCaseDetails, USBPDConfigHelper tstrUtil, PDValidationHelper valHelper)
            : base(objtstCaseDetails, tstrUtil, valHelper)
        {
            // The PD mode is fixed to EPR for every instance of this case, and the
            // firmware-implementation flag is taken from the host when the case is built.
            m_SupportedPDVersion = SupportedPDMode.EPR;
            IsFWImple = AppFrameWork.FWAppObj.FWHost.PDMCurrentTestFWImpl;
        }
        #region PreConfigure
        /// <summary>
        /// Test case pre-configurations
        /// </summary>
        /// <returns></returns>
        public override bool PreConfigure()
        {
            bool status = false;
            try
            {
                // Base pre-configuration runs only when the VIF check reports EPR support;
                // otherwise status stays false and PreConfigure reports failure.
                bool eprCapabResp = m_ObjPD2Helper.CheckEPRSupportField_VIF(ObjTestResults, true);
                if (eprCapabResp)
                {
                    status = base.PreConfigure();
                }
                else
                {
                    //Mapped in the above function
                }
            }
            catch (Exception ex)
            {
                // An exception before base pre-configuration completes leaves status false, so the
                // case is not pre-configured.
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
            return status;
        }
        /// <summary>
        /// EPR_mode Request message response - Configure
        /// </summary>
        /// <returns>returns the boolean value</returns>
        public override bool Configure()
        {
            bool status = false;
            try
            {
                status = base.Configure();
                // This is set even when base configuration returns false, as long as it does not
                // throw; one condition matches the single TC15 result built in Validate.
                m_ObjPD2Helper.TestConditionCount = 1;

            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
            return status;
        }
        /// <summary>
        /// Constructs GroupCommandSequence After SCC Detection
        /// </summary>
        /// <returns></returns>
        public override bool ConstructAfterPDCMessageGroup()
        {
            bool status = false;
            try
            {
                // The helper derives the test ID from 18 and this case's enum, and the test-init
                // command is added to the group sequence together with the captive-cable status.
                int testID = m_ObjPD2Helper.SetTestId(18, ObjTestCaseDetails.TestCaseEnum);
                m_ObjConfHelp.AddTestInitToGrpCmdPhyTest(testID, m_ObjPD2Helper.IscaptiveCable.Value, true);
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
            return status;
        }
        #endregion
        #region Validation
        /// <summary>
        /// EPR_mode Request message response - Validation
        /// </summary>
        /// <returns></returns>
        public override PDTestResult Validate()
        {
            m_ObjPD2Helper.Updatechunkdetails(true, true);
            base.Validate();
            // Added once before the per-mode loop, so this ignore entry is in the list while every
            // mode is validated; it tells the common AMS check to skip Vconn_Swap_Sequence
            // sequences.
            ComValIgnMod objComValIgnMod = new ComValIgnMod(index: -1,
                    isAMS: true,
                    commonCheck: CommonValTypeEn.AMS,
                    ignElements: null,
                    skipAMS: AMS_validation.AMSName.Vconn_Swap_Sequence,
                    skipMsg: MsgType.ID_Message,
                    vdmCmd: VDM_CMD.DPM_Enter_Mode,
                    vdmCmdTy: VDM_CMD_Type.INITIATOR);
            m_ObjPD2Helper.IgnoreList.Add(objComValIgnMod);
            //Final Test Result
            PDTestResult TstCaseAssertRes18 = new PDTestResult("EPR_mode_Request_message_response", "");

            try
            {
                // One TC15 result gathers the assertions of all modes; with two mode entries it
                // ends with fourteen assertions, seven per mode.
                PDTestResult testCondRes = new PDTestResult(objEprSrcHelper.GetTestCond_EPR_Src(PDM_TestConditions.TC15), "");
                PDTestResult asrt1Res = null, asrt2Res = null, asrt3Res = null, asrt4Res = null, asrt5Res = null, asrt6Res = null, asrt7Res = null;

                List<AtomicMessageSequence> GetAMSList_A = m_ObjConfHelp.StrmServ.GetAMSList_PortA;
                // Turning the dictionary into a list gives each mode a position i, and the same i
                // selects that mode's packet range and AMS range below.
                List<KeyValuePair<int, PDModeDetails>> sortedPDModeKvpList = m_ObjPD2Helper.m_SupportedPDModes_Details.DictPDModeIndex.ToList();

                List<PDMessage> totalMsgList = m_ObjConfHelp.StrmServ.ObjCClinestreamer_PortA.TotalmsgList;
                // The count is captured once here and later bounds the request message index in
                // ValidateTstrRequestMessage.
                int totalMsgListCount = totalMsgList.Count;

                int iStAMS = 0, iSpAMS = 0;
                PD_Spec_Revision pdRevision = PD_Spec_Revision.Rev_30;
                for (int i = 0; i < sortedPDModeKvpList.Count; i++)
                {
                    int assertionStInd = 0, assertionSpInd = 0;
                    m_ObjPD2Helper.m_SupportedPDModes_Details.GetAssertionPacketStSpInd(i, out assertionStInd, out assertionSpInd, totalMsgList);

                    // The test-condition packets are mapped only from the first mode's assertion
                    // range.
                    if (i == 0)
                    {
                        m_ObjPD2Helper.TestConditionMapping(testCondRes, totalMsgList, assertionStInd, assertionSpInd, i);
                    }

                    // The seven results are created fresh per mode, so each mode is judged on its
                    // own while the assertion IDs repeat across modes.
                    asrt1Res = new PDTestResult("EPR Mode Capable", "TEST.PD.EPR.SRC3.8#1");
                    asrt2Res = new PDTestResult("EPR Mode Message response check", "TEST.PD.EPR.SRC3.8#2");
                    asrt3Res = new PDTestResult("Vconn_Swap message check", "TEST.PD.EPR.SRC3.8#3");
                    asrt4Res = new PDTestResult("SOP' Discover Identity message check", "TEST.PD.EPR.SRC3.8#4");
                    asrt5Res = new PDTestResult("EPR entry process check", "TEST.PD.EPR.SRC3.8#5");
                    asrt6Res = new PDTestResult("EPR_Source_Capabilities message within tFirstSourceCap check", "TEST.PD.EPR.SRC3.8#6");
                    asrt7Res = new PDTestResult("Hard reset message response check", "TEST.PD.EPR.SRC3.8#7");

                    iStAMS = -1;
                    pdRevision = sortedPDModeKvpList[i].Value.rev;
                    #region Validations
                    //get the desired ams index
                    iSpAMS = -1;
                    // The start and stop AMS indexes fill iStAMS and iSpAMS, and every AMS lookup
                    // below for this mode is confined to that range.
                    m_ObjPD2Helper.m_SupportedPDModes_Details.GetAMSStSpInd(i, out iStAMS, out iSpAMS, GetAMSList_A);

                    //Ignore the valudation for Renaming the AMS
                    GetDesiredAMS_Param objparam = new GetDesiredAMS_Param(iStAMS, iSpAMS, AMSName.Enter_Vconn_Swap_Sequence);
                    // When an Enter_Vconn_Swap_Sequence lies inside this mode's range, an
                    // Ams_rename ignore entry is registered at its AMS index; nothing is added
                    // when none is found.
                    AtomicMessageSequence objVconnAMS = m_ObjPD2Helper.GetDesiredAMS(objparam);
                    if (objVconnAMS != null)
                    {
                        ComValIgnMod objVconnSwapMsgIgnore = new ComValIgnMod(index: objVconnAMS.AmsIndex,
                            isAMS: true,
                            commonCheck: CommonValTypeEn.Ams_rename,
                            ignElements: null,
                            skipAMS: AMS_validation.AMSName.SourceVDM_DPM_Enter_Mode,
                            skipMsg: MsgType.ID_Message,
                            vdmCmd: VDM_CMD.DPM_Enter_Mode,
                            vdmCmdTy: VDM_CMD_Type.INITIATOR);

                        m_ObjPD2Helper.IgnoreList.Add(objVconnSwapMsgIgnore);
                    }

                    // Exceptions inside this call are logged there, so the seven results are still
                    // attached to the condition below even after a failure partway through.
                    validate_Interrupt_by_EPR_Mode_Entry_Process(iStAMS, iSpAMS, GetAMSList_A, asrt1Res, asrt2Res,
                        asrt3Res, asrt4Res, asrt5Res, asrt6Res, asrt7Res, testCondRes, i, totalMsgList, totalMsgListCount);

                    testCondRes.AddTest(asrt1Res);
                    testCondRes.AddTest(asrt2Res);
                    testCondRes.AddTest(asrt3Res);
                    testCondRes.AddTest(asrt4Res);
                    testCondRes.AddTest(asrt5Res);
                    testCondRes.AddTest(asrt6Res);
                    testCondRes.AddTest(asrt7Res);
                    #endregion
                }
                // An exception anywhere in the loop skips this line, and the final result is
                // returned without the condition attached.
                TstCaseAssertRes18.AddTest(testCondRes);
            }
            catch (Exception e)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(e);
            }
            return TstCaseAssertRes18;
        }
        /// <summary>
        /// Validates the EPR mode entry process and the response to the tester's EPR_Mode request message.
        /// </summary>
        /// <param name="iStAMS"></param>
        /// <param name="iSpAMS"></param>
        /// <param name="GetAMSList_PortA"></param>
        /// <param name="objTestCase1"></param>
        /// <param name="objTestCase2"></param>
        /// <param name="objTestCase3"></param>
        /// <param name="objTestCase4"></param>
        /// <param name="objTestCase5"></param>
        /// <param name="objTestCase6"></param>
        /// <param name="objTestCase7"></param>
        /// <param name="testCondRes"></param>
        /// <param name="tstCondInd"></param>
        /// <param name="totalMsgList"></param>
        /// <param name="totalMsgListCount"></param>
        public void validate_Interrupt_by_EPR_Mode_Entry_Process(int iStAMS, int iSpAMS, List<AtomicMessageSequence> GetAMSList_PortA,
            PDTestResult objTestCase1, PDTestResult objTestCase2, PDTestResult objTestCase3, PDTestResult objTestCase4,
            PDTestResult objTestCase5, PDTestResult objTestCase6, PDTestResult objTestCase7, PDTestResult testCondRes,
            int tstCondInd, List<PDMessage> totalMsgList, int totalMsgListCount)
        {
            try
            {
                // Assertion 1 gates the rest: only an EPR-capable unit goes on to the entry,
                // cable, request and hard reset checks.
                bool objBoolResult = objEprSrcHelper.EPR_ModeCapable(objTestCase1, totalMsgList, tstCondInd, false, 0);
                if (objBoolResult)
                {
                    bool testStatus = true;
                    // The argument order puts the entry message field check into objTestCase1 and
                    // the response check into objTestCase2; passing true lowers missing or broken
                    // entry sequences from Fail to Warning.
                    AtomicMessageSequence amsCurrent = CheckEPREnterSequence(iStAMS, iSpAMS, objTestCase1, objTestCase2, testCondRes, true);

                    // This parameter is passed only by ref into ValidateTstrRequestMessage, where
                    // ValidateHardResetMessage replaces it through its out parameter.
                    GetDesiredAMS_Param param = new GetDesiredAMS_Param(iStAMS, iSpAMS, AMSName.EPR_Mode_Entry);
                    GetDesiredAMS_Param param1 = new GetDesiredAMS_Param(AMSName.EPR_Vconn_Swap_Sequence);
                    // amsCurrent can be null here if no entry sequence was found, in which case
                    // no child sequence is looked up and the remaining checks still run.
                    AtomicMessageSequence objAMS = amsCurrent != null ? amsCurrent.GetDesiredChildList(param1) : null;

                    // An EPR_Vconn_Swap_Sequence nested under the entry sequence gets an
                    // ams_hard_reset ignore entry at its AMS index.
                    if (objAMS != null)
                    {
                        ComValIgnMod objVconnSwapMsgIgnore = new ComValIgnMod(index: objAMS.AmsIndex,
                        isAMS: true,
                        commonCheck: CommonValTypeEn.ams_hard_reset,
                        ignElements: null,
                        skipAMS: AMS_validation.AMSName.SourceVDM_DPM_Enter_Mode,
                        skipMsg: MsgType.ID_Message,
                        vdmCmd: VDM_CMD.DPM_Enter_Mode,
                        vdmCmdTy: VDM_CMD_Type.INITIATOR);

                        m_ObjPD2Helper.IgnoreList.Add(objVconnSwapMsgIgnore);
                    }

                    // If the VIF model reads cleanly and declares a captive cable, assertions 3 to
                    // 6 pass without the trace being examined, since no SOP' cable traffic is
                    // checked for that case.
                    Status? captiveCable = ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS(false).GetStaticPortElement(USB_PD_Module_C2_Enums.Captive_Cable);
                    if (ModuleHelper.TryGetVIFElementStatus_New(captiveCable, objTestCase3, USB_PD_Module_C2_Enums.Captive_Cable, true) && captiveCable == Status.yes_present)
                    {
                        objTestCase3.UpdateTestResult(TestResult.Pass);
                        objTestCase4.UpdateTestResult(TestResult.Pass);
                        objTestCase5.UpdateTestResult(TestResult.Pass);
                        objTestCase6.UpdateTestResult(TestResult.Pass);
                    }
                    else
                    {
                        // Otherwise the helper's own captive-cable status decides; any value other
                        // than no_not_present or x_unknown leaves assertions 3 to 6 as they are.
                        if (m_ObjPD2Helper.IscaptiveCable.Value == Status.no_not_present)
                        {
                            ValidateVconnSwap(objTestCase3, amsCurrent);
                            objTestCase3.UpdateTestResult(TestResult.Pass);
                            // Assertion 4 first gets the DUT VDM check over this mode's range.
                            // Then, only when a successful EPR_Mode_Entry sequence is found, it
                            // also gets the check that the UUT suspends Vconn swap at that
                            // sequence's index. When none is found, amsIndex stays -1 and that
                            // second check is skipped.
                            m_ObjPD2Helper.DUTVDMValidation(objTestCase4, amsCurrent, iStAMS, iSpAMS);

                            testStatus = true;

                            GetDesiredAMS_Param paramNew = new GetDesiredAMS_Param(iStAMS, iSpAMS, AMSName.EPR_Mode_Entry);
                            AtomicMessageSequence amsCurrentNew = m_ObjPD2Helper.GetDesiredAMS(paramNew, true, 0, AMSStatus.Success, false);
                            int amsIndex = -1;
                            if (amsCurrentNew != null)
                            {
                                amsIndex = amsCurrentNew.AmsIndex;
                                objEprSrcHelper.ValidateUUTsuspendsVconnSwapMessage(iStAMS, iSpAMS, ref objTestCase4, ref testStatus, amsIndex);
                            }

                            // Assertions 5 and 6 use the entry sequence returned by
                            // CheckEPREnterSequence, which may be null or a non-successful
                            // sequence found on its retry.
                            m_ObjPD2Helper.EPREnterSuccessSeqCheck(objTestCase5, amsCurrent, false);
                            m_ObjPD2Helper.EPRSourceCapValidation(objTestCase6, amsCurrent, false);
                        }
                        else if (m_ObjPD2Helper.IscaptiveCable.Value == Status.x_unknown)
                        {
                            // With the cable status unknown, the condition is downgraded to
                            // Warning and assertions 4 to 6 fail with the same reason; assertion 3
                            // is not set in this branch.
                            testCondRes.UpdateTestResult(TestResult.Warning);
                            testCondRes.UpdateTestDesc("Value for VIF field Captive cable is missing");
                            objTestCase4.UpdateTestResult(TestResult.Fail);
                            objTestCase4.UpdateTestDesc("Value for VIF field Captive cable is missing");
                            objTestCase5.UpdateTestResult(TestResult.Fail);
                            objTestCase5.UpdateTestDesc("Value for VIF field Captive cable is missing");
                            objTestCase6.UpdateTestResult(TestResult.Fail);
                            objTestCase6.UpdateTestDesc("Value for VIF field Captive cable is missing");
                        }
                    }

                    // The request and hard reset checks for assertion 7 run for every EPR-capable
                    // mode, whichever cable branch was taken above.
                    ValidateTstrRequestMessage(iStAMS, iSpAMS, objTestCase7, totalMsgList, ref totalMsgListCount, ref param, ref amsCurrent, ref testStatus);
                }
                else
                {
                    // When capability fails, assertions 2 to 7 become NA, while assertion 1 keeps
                    // the result EPR_ModeCapable gave it.
                    m_ObjPD2Helper.updatePDTestResult_usingParams(TestResult.NA, new PDTestResult[] { objTestCase2, objTestCase3, objTestCase4, objTestCase5, objTestCase6, objTestCase7 });
                }
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
        }

        private void ValidateTstrRequestMessage(int iStAMS, int iSpAMS, PDTestResult objTestCase, List<PDMessage> totalMsgList, ref int totalMsgListCount, ref GetDesiredAMS_Param param, ref AtomicMessageSequence amsCurrent, ref bool testStatus)
        {
            try
            {
                GetDesiredAMS_Param param1 = new GetDesiredAMS_Param(iStAMS, iSpAMS, AMSName.EPR_Mode_Request);
                // Only a successful EPR_Mode_Request sequence in range is used; when none exists,
                // assertion 7 is left unchanged.
                AtomicMessageSequence amsCurrent1 = m_ObjPD2Helper.GetDesiredAMS(param1, true, 0, AMSStatus.Success, false);

                if (amsCurrent1 != null)
                {
                    // The first element holds the tester's request. Its index must be inside the
                    // captured message list: with a count of 120, indexes 0 to 119 are accepted,
                    // while 120 or -1 fails.
                    int reqMsgIndex = amsCurrent1.ExpAMS.AmsElement[0].ObtainedPDMsgIndex;
                    if (reqMsgIndex < 0 || reqMsgIndex >= totalMsgListCount)
                    {
                        objTestCase.UpdateTestResult(TestResult.Fail);
                    }
                    else
                    {
                        PDMessage eprReqMsg = m_ObjConfHelp.StrmServ.ObjCClinestreamer_PortA.TotalmsgList[reqMsgIndex];
                        // Header and payload fields are checked only for an extended message; any
                        // other type goes straight to packet mapping and the hard reset check.
                        if (eprReqMsg.msgType == MsgType.ExtendedMessage)
                        {
                            // The AMS containing the request is found by its global index, and a
                            // ClearAllVIFVal ignore entry is registered for it.
                            AtomicMessageSequence amsCurrent2 = LibExtension.GetAMSForMsg(m_ObjConfHelp.StrmServ.GetAMSList_PortA, eprReqMsg.ActualGlobalIndex, false);
                            if (amsCurrent2 != null)
                            {
                                ComValIgnMod objComValIgnMod = new ComValIgnMod(index: amsCurrent2.AmsIndex,
              isAMS: true,
              commonCheck: CommonValTypeEn.ClearAllVIFVal,
              ignElements: null,
              skipAMS: AMS_validation.AMSName.SourceVDM_DPM_Enter_Mode,
              skipMsg: MsgType.ID_Message,
              vdmCmd: VDM_CMD.DPM_Enter_Mode,
              vdmCmdTy: VDM_CMD_Type.INITIATOR);
                                m_ObjPD2Helper.IgnoreList.Add(objComValIgnMod);
                            }

                            //Validate Message Header
                            m_ObjPD2Helper.CheckPDOElement(objTestCase, PDOEnum.MessageType, 1d, eprReqMsg);
                            m_ObjPD2Helper.CheckPDOElement(objTestCase, PDOEnum.ChunkedElement, 0d, eprReqMsg);
                            m_ObjPD2Helper.CheckPDOElement(objTestCase, PDOEnum.ChunkNumber, 0d, eprReqMsg);
                            m_ObjPD2Helper.CheckPDOElement(objTestCase, PDOEnum.RequestChunkElement, 1d, eprReqMsg);
                            m_ObjPD2Helper.CheckPDOElement(objTestCase, PDOEnum.DataSize, 0.1, eprReqMsg);
                            m_ObjPD2Helper.CheckPDOElement(objTestCase, PDOEnum.EPR_Mode_ActionElement, 0.1, eprReqMsg);

                            PDOElement objPDOElement = new PDOElement();
                            // The lookup's return value is not checked; the outcome below depends
                            // only on the DecValue held by objPDOElement afterwards.
                            UsbPDHelper.TryGetPayloadMsgElement(eprReqMsg.PdoList, PDOEnum.EPR_RequestedPDO_ObjectPosition, out objPDOElement);
                            // An object position of 1 or 0 passes and any other value only warns;
                            // a position of 3, for example, gives Warning.
                            if (objPDOElement.DecValue == 1.0)
                            {
                                objTestCase.UpdateTestResult(TestResult.Pass);
                            }
                            else if (objPDOElement.DecValue == 0.0)
                            {
                                objTestCase.UpdateTestResult(TestResult.Pass);
                            }
                            else
                            {
                                objTestCase.UpdateTestResult(TestResult.Warning);
                            }
                        }
                        // The request packet is mapped for any in-range message, extended or not,
                        // before the hard reset timing is appended to the same assertion.
                        objTestCase.MapPacketDetails(eprReqMsg, null, null, true, string.Format("{0} message response from Tester:", eprReqMsg.msgType.DeclaredName()));

                        // Assertion 7 also carries the hard reset result; the out arguments write
                        // back through the ref parameters into the caller's param and amsCurrent
                        // variables.
                        ValidateHardResetMessage(iStAMS, iSpAMS, objTestCase, out param, out amsCurrent, reqMsgIndex, eprReqMsg);
                    }
                }
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
        }
        /// <summary>
        /// Validate Hard Reset Message within tProtErrHardReset
        /// </summary>
        /// <param name="iStAMS">AMS Start Index</param>
        /// <param name="iSpAMS">AMS End Index</param>
        /// <param name="objTestCase">PDTestResult for the validation</param>
        /// <param name="param">Get AMS reference parameter instance</param>
        /// <param name="amsCurrent">AMS instance object</param>
        /// <param name="initMsgIndex">Request Message index</param>
        /// <param name="initMsg">Request Message</param>
        /// <returns></returns>
        int ValidateHardResetMessage(int iStAMS, int iSpAMS, PDTestResult objTestCase, out GetDesiredAMS_Param param,
            out AtomicMessageSequence amsCurrent, int initMsgIndex, PDMessage initMsg)
        {
            // Looks within this mode's range for a successful RequestHardReset sequence on the
            // Hard_Reset SOP type, with the first flag false; the retry at the bottom repeats the
            // lookup with it true.
            param = new GetDesiredAMS_Param(iStAMS, iSpAMS, AMSName.RequestHardReset, SOP_TYPE.Hard_Reset);
            amsCurrent = m_ObjPD2Helper.GetDesiredAMS(param, false, 0, AMSStatus.Success, false);
            if (amsCurrent != null)
            {
                int msgindex = amsCurrent.ExpAMS.AmsElement[0].ObtainedPDMsgIndex;
                if (msgindex < 0)
                {
                    objTestCase.UpdateTestDesc("Unexpected error in the AMS sequence");
                    objTestCase.UpdateTestResult(TestResult.Warning);
                }
                else
                {
                    // initMsgIndex is replaced by the first obtained message index of the hard
                    // reset. That value becomes both the message index of the ignore entry, hence
                    // isAMS false, and the return value.
                    initMsgIndex = amsCurrent.ExpAMS.AmsElement[0].FirstObtainedPDMsgIndex;
                    ComValIgnMod objComValIgnMod = new ComValIgnMod(index: initMsgIndex,
                      isAMS: false,
                      commonCheck: CommonValTypeEn.hard_rst,
                      ignElements: null,
                      skipAMS: AMS_validation.AMSName.SourceVDM_DPM_Enter_Mode,
                      skipMsg: MsgType.Hard_Reset,
                      vdmCmd: VDM_CMD.DPM_Enter_Mode,
                      vdmCmdTy: VDM_CMD_Type.INITIATOR);
                    m_ObjPD2Helper.IgnoreList.Add(objComValIgnMod);

                    PDMessage hardResetMsg = null;
                    hardResetMsg = m_ObjConfHelp.StrmServ.ObjCClinestreamer_PortA.TotalmsgList[initMsgIndex];

                    ValidateMsgSeq objValidateMsgSeq = new ValidateMsgSeq(MsgType.Soft_Reset, false, 0, SOP_TYPE.SOP, 0, MsgTypeSec.AckCtrlMsg);
                    // The Soft_Reset searched for is an SOP message with an accept control
                    // message, looked for from the request's global index onward; its stop time is
                    // the start of the measurement.
                    PDMessage softReset = m_ObjPD2Helper.objHelper.Get_PDMessage(m_ObjConfHelp.StrmServ.ObjCClinestreamer_PortA.TotalmsgList, objValidateMsgSeq, SOP_TYPE.SOP, null, initMsg.ActualGlobalIndex);

                    if (softReset != null)
                    {
                        double measured_tProtErrhardRst = softReset.dStopTime;
                        double measured_tProtErrhardResponse = hardResetMsg.dStopTime;
                        // The response time is the hard reset's stop time minus the stop time of
                        // the soft reset found after the request, in seconds. For example, 12.000
                        // minus 11.990 gives 0.010, which is taken as 10 ms against
                        // tProtErrHardReset_ms.
                        double measured_tProtErrResponse = measured_tProtErrhardResponse - measured_tProtErrhardRst;
                        double specified_tProtErrResponse = PDSpecLimits.tProtErrHardReset_ms;

                        // Seconds are scaled to milliseconds before the comparison, and a response
                        // exactly equal to the limit passes.
                        if (measured_tProtErrResponse * 1000 > (specified_tProtErrResponse))
                        {
                            objTestCase.UpdateTestDesc(@"UUT does not send hard Reset message within " + string.Format("tProtErrhardReset {1} message, obtained is {2} ms at protocol index {0}", initMsg.ActualGlobalIndex, specified_tProtErrResponse, measured_tProtErrResponse * 1000));
                            objTestCase.UpdateTestResult(TestResult.Fail);
                        }
                        else
                        {
                            objTestCase.UpdateTestResult(TestResult.Pass);
                            // The pass text reports seconds rounded to five places, so 0.0123456
                            // is shown as 0.01235.
                            objTestCase.UpdateTestDesc(string.Format("UUT sent {0} message within {1}s", hardResetMsg.msgType.DeclaredName(), Math.Round(measured_tProtErrResponse, 5)));
                        }
                        // This measurement window is appended in both the pass and the fail case.
                        objTestCase.UpdateTestDesc(string.Format("Measured from {0}s to {1}s", measured_tProtErrhardRst, measured_tProtErrhardResponse));
                    }
                    else
                    {
                        // Without a Soft_Reset after the request there is no start time to measure
                        // from, so the assertion fails.
                        objTestCase.UpdateTestDesc(string.Format("Check the {0} message for the {1} at protocol index {2}", MsgType.Soft_Reset.DeclaredName(), initMsg.msgType.DeclaredName(), initMsg.ActualGlobalIndex));
                        objTestCase.UpdateTestResult(TestResult.Fail);
                    }
                    objTestCase.MapPacketDetails(hardResetMsg);
                }
            }
            else
            {
                // When no successful hard reset sequence is found, a looser lookup is retried. A
                // partial sequence is reported as incomplete, and no sequence at all fails the
                // assertion.
                amsCurrent = m_ObjPD2Helper.GetDesiredAMS(param, true, 0, AMSStatus.Success, false);
                if (amsCurrent != null)
                {
                    m_ObjPD2Helper.UpdateInComplete_Seq(objTestCase, amsCurrent);
                }
                else
                {
                    objTestCase.UpdateTestResult(TestResult.Fail);
                    objTestCase.UpdateTestDesc(string.Format("DUT failed to initiate the {0} message", MsgType.Hard_Reset.DeclaredName()));
                }
            }
            // The result is either the request index passed in or, after a valid hard reset, that
            // message's index; the caller discards it.
            return initMsgIndex;
        }
        /// <summary>
        /// EPR Mode Entry check
        /// </summary>
        /// <param name="iStAMS"></param>
        /// <param name="iSpAMS"></param>
        /// <param name="asrt2Res"></param>
        /// <param name="asrtRes"></param>
        /// <param name="testCondRes"></param>
        /// <param name="isTstrInit"></param>
        public AtomicMessageSequence CheckEPREnterSequence(
            int iStAMS, int iSpAMS, PDTestResult asrt2Res, PDTestResult asrtRes,
            PDTestResult testCondRes, bool isTstrInit)
        {
            AtomicMessageSequence amsCurrent = null;
            try
            {
                // The severity for a missing or broken entry sequence is Fail for a DUT-initiated
                // entry and Warning for a tester-initiated one.
                TestResult fail = TestResult.Fail;
                if (isTstrInit)
                {
                    fail = TestResult.Warning;
                }
                // The lookup keeps dongles in scope and tells the helper whether the tester
                // initiated the entry.
                GetDesiredAMS_Param param = new GetDesiredAMS_Param(iStAMS, iSpAMS, AMSName.EPR_Mode_Entry, ignoreDongls: false);
                amsCurrent = m_ObjPD2Helper.GetDesiredAMS(param, bIsTesterInit: isTstrInit);
                if (amsCurrent != null)
                {
                    if (amsCurrent.AMSCompletionStatus == AMSStatus.Success)
                    {
                        // The first element holds the EPR_Mode enter message; a negative index
                        // means it was not captured, and the field and response checks are
                        // skipped.
                        int eprEnterIndex = amsCurrent.ExpAMS.AmsElement[0].ObtainedPDMsgIndex;
                        if (eprEnterIndex < 0)
                        {
                            asrt2Res.UpdateTestDesc("Unexpected error in the AMS sequence");
                            asrt2Res.UpdateTestResult(fail);
                        }
                        else
                        {
                            //EPR_Mode check Primary Enum fields- EPR Mode check
                            PDMessage eprEnterMsg = m_ObjPD2Helper.EPREnterFieldsValidation(asrt2Res, amsCurrent);
                            //EPR_Mode check Response Check - DUT/Tester
                            m_ObjPD2Helper.EPREnterRespValidation(asrtRes, amsCurrent, !isTstrInit);
                        }
                    }
                    else
                    {
                        // A found but unsuccessful entry sequence is reported as incomplete on the
                        // field-check result.
                        m_ObjPD2Helper.UpdateInComplete_Seq(asrt2Res, amsCurrent);
                    }
                }
                else
                {
                    // The retry may return a sequence; if so, it is reported as incomplete and
                    // also becomes the return value, so callers then use it as the parent for
                    // their child-sequence lookups.
                    amsCurrent = m_ObjPD2Helper.GetDesiredAMS(param, true, 0, AMSStatus.Success, false);
                    if (amsCurrent != null)
                    {
                        m_ObjPD2Helper.UpdateInComplete_Seq(asrt2Res, amsCurrent);
                    }
                    else
                    {
                        testCondRes.UpdateTestDesc("Check the Tester initiated EPR_Mode (Enter) message and confirm the failure");
                        // When no entry sequence exists, the condition takes the failure result
                        // chosen above.
                        testCondRes.UpdateTestResult(fail);
                    }
                }
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
            // The result is null only when both lookups find nothing or an exception occurs before
            // the first lookup completes.
            return amsCurrent;
        }
        /// <summary>
        /// Validate Vconn swap instance
        /// </summary>
        /// <param name="asrt3Res"></param>
        /// <param name="eprEnter"></param>
        private void ValidateVconnSwap(PDTestResult asrt3Res, AtomicMessageSequence eprEnter)
        {
            try
            {
                // A null entry sequence leaves assertion 3 unchanged.
                if (eprEnter != null)
                {
                    GetDesiredAMS_Param param = new GetDesiredAMS_Param(AMSName.Vconn_Swap_Sequence);
                    // Any Vconn_Swap_Sequence nested under the EPR entry fails assertion 3, and
                    // the description gives its global start index; its absence passes.
                    AtomicMessageSequence vconSwapAMS = eprEnter.GetDesiredChildList(param);
                    if (vconSwapAMS != null)
                    {
                        asrt3Res.UpdateTestResult(TestResult.Fail);
                        asrt3Res.UpdateTestDesc(string.Format("{0} initiates {1} message. {2}{3}", OriginType.Unknown.DeclaredName(), MsgType.Vconn_Swap.DeclaredName(), UsbPDHelper.PacketDesc, vconSwapAMS.GlobalStIndex));
                    }
                    else
                    {
                        asrt3Res.UpdateTestResult(TestResult.Pass);
                    }
                }
            }
            catch (Exception ex) { PDValidationHelper.LogExceptionIntoDebugLogger(ex); }
        }

        #endregion
    }
}
