/*
 * Runs a USB PD source test that checks how the device under test (DUT) handles a PPS request
 * sequence. PreConfigure stops the run unless the DUT's captured source caps hold a PPS APDO.
 * Configure then takes one of two paths, chosen by IsFWImple. The firmware path only calls
 * base.Configure. The other path builds a tester request and a message group to run after PD
 * connection. Validate reads back the captured protocol trace and AMS list, and in firmware mode
 * grades six checks per PD mode. The checks share m_ObjPD2Helper.IgnoreList and the
 * m_databuffer_PDC buffer on the PD controller.
 */
namespace USB_PDModule.USBPD_Rev2.Protocol_tests
{
    using AppFrameWork;
    using SelvaDex;
    using NorveVo;
    using NorveVo.AMS_validation;
    using BeltaRex;
    using System;
    using System.Collections.Generic;
    using TestCaseHelper;
    using PelvoTec;
    using System.IO.Ports;
    using System.Linq;
    using System.Windows;

    /// <summary>
    /// Test case driven by the base USBPD_2_TestCase lifecycle: PreConfigure, then Configure, then
    /// Validate, with IsFWImple fixed at construction and steering both Configure and Validate.
    /// </summary>
    internal class TEST_PD_PROT_SRC_3_8_Source_PPS_Comm_Timer_Deadline : USBPD_2_TestCase
    {
        /// <summary>
        /// Set to Combined in the constructor; the setter allows the base or callers to replace it
        /// later.
        /// </summary>
        public override SupportedPDMode m_SupportedPDVersion
        {
            get;
            set;
        }
        /// <summary>
        /// IsFWImple is read once from FWAppObj.FWHost here, so a later change to
        /// PDMCurrentTestFWImpl does not affect an instance already built.
        /// </summary>
        public TEST_PD_PROT_SRC_3_8_Source_PPS_Comm_Timer_Deadline(TestCaseHelper.TestCaseDetails objtstCaseDetails, USBPDConfigHelper tstrUtil, PDValidationHelper valHelper)
            : base(objtstCaseDetails, tstrUtil, valHelper)
        {
            m_SupportedPDVersion = SupportedPDMode.Combined;
            IsFWImple = FWAppObj.FWHost.PDMCurrentTestFWImpl;
        }
        /// <summary>
        /// Returns true in the firmware branch even if base.Configure reports failure, because its
        /// result is discarded there. In the other branch it returns base.Configure's result, and
        /// false only when an exception is caught.
        /// </summary>
        public override bool Configure()
        {
            bool retval = true;
            try
            {
                if (IsFWImple)
                {
                    retval = true;
                    base.Configure();
                }
                else
                {

                    // The request is built and placed on m_ObjConfHelp.ReqMsg before
                    // base.Configure runs, so it is in place when the base configuration step
                    // executes.
                    RequestMessage reqMsg = new RequestMessage(false);
                    // The APDO position comes from m_ObjConfHelp.APDOIndex, cast to uint; the
                    // numeric arguments are passed through unchanged.
                    reqMsg.AddProgramRequestDataObj(20, 200, (uint)m_ObjConfHelp.APDOIndex, false, true, false, false, false);
                    m_ObjConfHelp.ReqMsg = reqMsg;

                    // Tester validation fields carry the configured dual-role-power value from
                    // m_ObjConfHelp, with zero in the other two positions.
                    TesterFields_Validation val_fields = new TesterFields_Validation(0, m_ObjConfHelp.m_iDualRolePower, 0);
                    m_ObjPD2Helper.UpdateTesterField_BU_Validation(val_fields);

                    //Construct FwMessageGrp - 243417
                    ConstructAfterPDCMessageGroup();
                    // The message group is appended before this call, so the after-PD-connection
                    // sequence is already populated when the base configuration runs.
                    retval = base.Configure();
                }
            }
            catch (Exception ex)
            {
                // Any exception from the helpers makes Configure report false; the exception
                // itself is only logged.
                retval = false;
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
            return retval;
        }
        /// <summary>
        /// Gatekeeper for the run: returns true only when the DUT's source power profiles include
        /// an APDO whose programmable type is PPS, and records a NotApplicable or NotAvailable
        /// result otherwise.
        /// </summary>
        public override bool PreConfigure()
        {
            bool retval = false;
            PowerProfile srcPPS_DUT = null;
            try
            {
                // List.Find returns the first match or null, so only the first PPS APDO is
                // considered and a missing one yields null.
                srcPPS_DUT = m_ObjPD2Helper.srcPowProf_DUT.Find(x => x.supplyType == PowerSupplyType.APDO && x.PrgPwrSupplyType == ProgrammablePowerSupplyType.PPS);
                if (srcPPS_DUT == null)
                {
                    retval = false;
                    // Separates two cases: caps were captured but hold no PPS APDO
                    // (NotApplicable), or the list is empty, meaning the caps were not captured at
                    // all (NotAvailable, with a prompt to re-run).
                    if (m_ObjPD2Helper.srcPowProf_DUT.Count > 0)
                    {
                        ObjTestCaseDetails.TestResultObject.UpdateTestResult(TestResult.NotApplicable);
                        ObjTestCaseDetails.TestResultObject.UpdateTestDesc(string.Format("{0} does not support PPS APDO in Source Caps", OriginType.DUT.DeclaredName()));
                    }
                    else
                    {
                        ObjTestCaseDetails.TestResultObject.UpdateTestResult(TestResult.NotAvailable);
                        ObjTestCaseDetails.TestResultObject.UpdateTestDesc(string.Format("{0} failed to capture {1} Source Caps, re-run the test", OriginType.Tester.DeclaredName(), OriginType.DUT.DeclaredName()));
                    }
                }
                else
                {
                    // retval is set before base.PreConfigure, and that call's result is ignored.
                    // An exception thrown after this point still returns true, while one thrown
                    // during the Find returns false.
                    retval = true;


                    base.PreConfigure();
                    // Set after base.PreConfigure, so it replaces any wait time the base may have
                    // assigned.
                    m_ObjConfHelp.PacketReadWaitTimer_Sec = 30;
                }
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
            return retval;
        }
        /// <summary>
        /// Appends the firmware message sequence to m_ObjConfHelp.MessageGroup_AfterPDC when a
        /// qualifying APDO exists. Each step calls a PD controller method that fills
        /// m_databuffer_PDC, then copies that buffer into a new FwMsgCfg. Always returns true;
        /// failures are only logged.
        /// </summary>
        public override bool ConstructAfterPDCMessageGroup()
        {
            bool retval = true;
            try
            {
                // Tester communication is switched off before any message is built, and this
                // happens even when no APDO qualifies and nothing is appended.
                m_ObjConfHelp.m_objPDCtrl.IsTesterCommEn = false;
                FwMsgGrp fwMsgGrp = m_ObjConfHelp.MessageGroup_AfterPDC;
                List<PowerProfile> srcPPS_DUT = m_ObjPD2Helper.srcPowProf_DUT;
                int PPS_Index = 0;
                bool isPPSAvailable = false;
                // Picks the first APDO with Voltage >= 4 and Current >= 1. For profiles [Fixed idx
                // 1, APDO idx 4 with 3.3 V, APDO idx 5 with 11 V / 3 A], idx 4 fails the voltage
                // test and PPS_Index becomes 5. Unlike PreConfigure, this loop does not check for
                // the PPS type.
                for (int srcPPSReqPwr_Ind = 0; srcPPSReqPwr_Ind < srcPPS_DUT.Count; srcPPSReqPwr_Ind++)
                {
                    if (srcPPS_DUT[srcPPSReqPwr_Ind].supplyType == PowerSupplyType.APDO)
                    {
                        if (srcPPS_DUT[srcPPSReqPwr_Ind].Voltage >= 4 && srcPPS_DUT[srcPPSReqPwr_Ind].Current >= 1)
                        {
                            isPPSAvailable = true;
                            PPS_Index = srcPPS_DUT[srcPPSReqPwr_Ind].Index;
                            break;
                        }
                    }
                }
                FwMsgCfg lastmsg = new FwMsgCfg(false, true, SOP_TYPE.SOP, true);
                // With no qualifying APDO, the group is left untouched and the method still
                // returns true.
                if (isPPSAvailable)
                {
                    lastmsg = new FwMsgCfg(false, true, SOP_TYPE.SOP, true);
                    // Marks Request handling as UnSupported for the sequence; the Supported call
                    // near the end of the group restores it.
                    m_ObjConfHelp.m_objPDCtrl.ConfigExtnMsgResponse(MsgType.Request, C2_CustomCfg.UnSupported);
                    // m_databuffer_PDC is read at AddRange time and rewritten by every controller
                    // call, so each configure call must sit directly before its own AddRange.
                    lastmsg.MsgHdrPld.AddRange(m_ObjConfHelp.m_objPDCtrl.m_databuffer_PDC);
                    lastmsg.TxTimer = 300;
                    lastmsg.RxExpTimer = 300;
                    fwMsgGrp.msgList.Add(lastmsg);

                    lastmsg = new FwMsgCfg(false, true, SOP_TYPE.SOP, true);
                    // The same call with the same arguments is queued again after the assertion
                    // step, so this setting brackets the PPS request, the second request and the
                    // assertion.
                    m_ObjConfHelp.m_objPDCtrl.CfgCnt_Not_To_Send_Packet_Extended(50, MsgType.VDM, VDM_CMD.VDM_REQ_UUID);
                    lastmsg.MsgHdrPld.AddRange(m_ObjConfHelp.m_objPDCtrl.m_databuffer_PDC);
                    fwMsgGrp.msgList.Add(lastmsg);

                    FwMsgCfg reqMsg = new FwMsgCfg(false, true, SOP_TYPE.SOP, true);
                    // The PPS request targets the APDO found above, with 4 and 1 as the requested
                    // values, matching the thresholds used in the selection loop.
                    m_ObjConfHelp.m_objPDCtrl.RequestPacketSetting_PPS(USbRegCode.AugmentedPowerDataObject_Request, (uint)PPS_Index, 4d, 1d, false, false, Request_Cfg_Type.RequestCfg, true, 1, false, false);
                    reqMsg.MsgHdrPld.AddRange(m_ObjConfHelp.m_objPDCtrl.m_databuffer_PDC);
                    // This entry gets the longest timers after the assertion step, which leaves
                    // the DUT room to answer the PPS request.
                    reqMsg.TxTimer = 10000;
                    reqMsg.RxExpTimer = 10000;
                    fwMsgGrp.msgList.Add(reqMsg);

                    FwMsgCfg invalidReq = new FwMsgCfg(false, true, SOP_TYPE.SOP, true);
                    // Second request of type NoOperationRequest against object position 1 with 0.1
                    // values; validation later looks for it as the PPS_Request AMS tied to check
                    // ID 2.
                    m_ObjConfHelp.m_objPDCtrl.RequestPacketSetting(USbRegCode.RequestDataObject, 1, 0.1, 0.1, false, false, false, false, Request_Cfg_Type.NoOperationRequest, true, false, false, false);
                    invalidReq.MsgHdrPld.AddRange(m_ObjConfHelp.m_objPDCtrl.m_databuffer_PDC);
                    invalidReq.TxTimer = 500;
                    invalidReq.RxExpTimer = 500;
                    fwMsgGrp.msgList.Add(invalidReq);

                    FwMsgCfg compAssertn = new FwMsgCfg(false, true, SOP_TYPE.SOP, true);
                    // Queues a timestamp assertion into the trace; GetImmediateAMSAfterTestProcSt
                    // walks forward to the first Assertion-category message after Completing PD
                    // Connection.
                    m_ObjConfHelp.m_objPDCtrl.InsertAssertionMessageListTimestamp(1, 1);
                    compAssertn.MsgHdrPld.AddRange(m_ObjConfHelp.m_objPDCtrl.m_databuffer_PDC);
                    compAssertn.TxTimer = 15000;
                    compAssertn.RxExpTimer = 15000;
                    fwMsgGrp.msgList.Add(compAssertn);

                    //Restore the Default Configuration.
                    lastmsg = new FwMsgCfg(false, true, SOP_TYPE.SOP, true);
                    m_ObjConfHelp.m_objPDCtrl.CfgCnt_Not_To_Send_Packet_Extended(50, MsgType.VDM, VDM_CMD.VDM_REQ_UUID);
                    lastmsg.MsgHdrPld.AddRange(m_ObjConfHelp.m_objPDCtrl.m_databuffer_PDC);
                    fwMsgGrp.msgList.Add(lastmsg);

                    lastmsg = new FwMsgCfg(false, true, SOP_TYPE.SOP, true);
                    // Returns Request handling to Supported so the configuration does not carry
                    // past this sequence.
                    m_ObjConfHelp.m_objPDCtrl.ConfigExtnMsgResponse(MsgType.Request, C2_CustomCfg.Supported);
                    lastmsg.MsgHdrPld.AddRange(m_ObjConfHelp.m_objPDCtrl.m_databuffer_PDC);
                    lastmsg.TxTimer = 500;
                    lastmsg.RxExpTimer = 500;
                    fwMsgGrp.msgList.Add(lastmsg);
                }
            }
            catch (Exception ex)
            {
                // retval is never cleared here, so a caller sees true even after an exception.
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
            return retval;
        }
        /// <summary>
        /// Always returns the "PD3 Mode" result object. It runs base validation first, then
        /// registers an ignore rule. It then returns early if the PC/CP assertion check reports
        /// true, and only in firmware mode adds per-mode sub-results.
        /// </summary>
        public override TestCaseHelper.PDTestResult Validate()
        {
            TestCaseHelper.PDTestResult objPD3_Tst = new PDTestResult("PD3 Mode", "");
            try
            {
                // Step IDs must be registered before base.Validate, which runs next and may depend
                // on pdmTestStepConditions.
                if (IsFWImple)
                    PreVal();

                base.Validate();

                // The ErrChkEnum common check is added to the ignore list before the per-mode
                // checks, so it is skipped for every mode; nothing in this method removes it.
                ComValIgnMod ignInvalidRx = new ComValIgnMod(isAMS: false, commonCheck: CommonValTypeEn.ErrChkEnum, skipMsg: null);
                m_ObjPD2Helper.IgnoreList.Add(ignInvalidRx);

                // A true result ends validation with whatever Check_PC_CP_Assertion wrote into
                // objPD3_Tst, and no per-mode results are added.
                if (m_ObjPD2Helper.Check_PC_CP_Assertion(objPD3_Tst))
                {
                    return objPD3_Tst;
                }

                if (IsFWImple)
                {
                    ValidationChanges_FirmwareConfig(objPD3_Tst);
                }

            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
            return objPD3_Tst;
        }
        /// <summary>
        /// Builds one "PD3 Mode" sub-result per supported PD mode. For each mode it gets the AMS
        /// and assertion index ranges, passes them to ValidateRequestSeqFwCfg, and attaches the
        /// filled sub-result to the parent.
        /// </summary>
        private void ValidationChanges_FirmwareConfig(TestCaseHelper.PDTestResult objPD3_Tst)
        {
            try
            {
                Dictionary<int, PDModeDetails> dictPDModes = m_ObjPD2Helper.m_SupportedPDModes_Details.DictPDModeIndex;
                // Modes are read by integer key from 0 to Count-1, so the keys are expected to be
                // contiguous from zero; a missing key throws, and the catch logs it and ends the
                // remaining modes.
                for (int iPDMode = 0; iPDMode < dictPDModes.Count; iPDMode++)
                {
                    TestCaseHelper.PDTestResult pd3Result = new TestCaseHelper.PDTestResult("PD3 Mode", "");
                    pd3Result.TestName = dictPDModes[iPDMode].TestConditionName;
                    List<AtomicMessageSequence> amsList = m_ObjConfHelp.StrmServ.GetAMSList_PortA;
                    List<PDMessage> msgList = m_ObjConfHelp.StrmServ.ObjCClinestreamer_PortA.TotalmsgList;
                    int iStAmsList = -1;
                    int iSPAmsList = -1;
                    // Fills the start and stop AMS indexes for this mode in the port A AMS list;
                    // both start at -1 before the call.
                    m_ObjPD2Helper.m_SupportedPDModes_Details.GetAMSStSpInd(iPDMode, out iStAmsList, out iSPAmsList, amsList, false);
                    int iStAssertn;
                    int iSPAssertn;
                    // Fills the start and stop message indexes for this mode's assertion packets
                    // in the port A message list.
                    m_ObjPD2Helper.m_SupportedPDModes_Details.GetAssertionPacketStSpInd(iPDMode, out iStAssertn, out iSPAssertn, msgList, false);
                    CurrentIterationDetails objCurrentIterationDetail = new CurrentIterationDetails(msgList, iStAssertn, iSPAssertn, amsList, iStAmsList, iSPAmsList);
                    ValidateRequestSeqFwCfg(pd3Result, objCurrentIterationDetail);
                    objPD3_Tst.AddTest(pd3Result);
                }
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
        }
        /// <summary>
        /// Adds step ID "1,2" for every PD mode key. It is called from Validate only in firmware
        /// mode, before base.Validate.
        /// </summary>
        public void PreVal()
        {
            try
            {
                foreach (KeyValuePair<int, PDModeDetails> kvp in m_ObjPD2Helper.m_SupportedPDModes_Details.DictPDModeIndex)
                {
                    objPDMTestStepMetaData.pdmTestStepConditions.Add(kvp.Key, new PDMStepID("1,2"));
                }
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
        }
        /// <summary>
        /// Grades a DUT Hard Reset that follows the tester Request. It finds the GoodCRC for
        /// requestMsg, locates the Hard Reset AMS between iStIndex and iSpIndex, and times the gap
        /// into s4_ObjTestCase. param, iMsgInd and HardResetAMS are by-value parameters, so the
        /// reassignments here do not reach the caller.
        /// </summary>
        private void Hard_ResetValidation(TestCaseHelper.PDTestResult s3_ObjTestCase, TestCaseHelper.PDTestResult s4_ObjTestCase, int iStIndex, int iSpIndex, GetDesiredAMS_Param param, int iMsgInd, PDMessage requestMsg, AtomicMessageSequence HardResetAMS)
        {
            try
            {
                // The GoodCRC search starts at one before the request's global index, so
                // requestMsg must be non-null.
                PDMessage CRCmsg = m_ObjPD2Helper.objHelper.VerifyGoodCRCresponse(s3_ObjTestCase, m_ObjConfHelp.StrmServ.ObjCClinestreamer_PortA.TotalmsgList, MsgType.Request, SOP_TYPE.SOP, 0, true, true, requestMsg.ActualGlobalIndex - 1);
                if (CRCmsg != null)
                {
                    // Any param passed in is discarded; the search is rebuilt from the given AMS
                    // range for a Hard_Reset on First_Sop.
                    param = new GetDesiredAMS_Param(iStIndex, iSpIndex, AMSName.Hard_Reset, SOP_TYPE.First_Sop, false, false, false);
                    HardResetAMS = m_ObjPD2Helper.GetDesiredAMS(param, false, 0, AMSStatus.NA, true, true, AMSStatus_Secondary.TestRetry_InvalidRx_Cnt);
                    if (HardResetAMS != null)
                    {
                        // The first element of the Hard Reset AMS gives the trace position of the
                        // Hard Reset message, which is then used to index TotalmsgList directly.
                        iMsgInd = HardResetAMS.ExpAMS.AmsElement[0].FirstObtainedPDMsgIndex;
                        // Exempts this Hard Reset message from the ErrChkEnum common check so that
                        // it is not also reported as an error.
                        ComValIgnMod ign = new ComValIgnMod(index: iMsgInd, isAMS: false, commonCheck: CommonValTypeEn.ErrChkEnum, ignElements: null, skipAMS: AMSName.Unknown, skipMsg: MsgType.HARD_RESET, vdmCmd: VDM_CMD.VDM_REQ_UUID, vdmCmdTy: VDM_CMD_Type.INIT);
                        m_ObjPD2Helper.IgnoreList.Add(ign);

                        PDMessage msg_hr = m_ObjConfHelp.StrmServ.ObjCClinestreamer_PortA.TotalmsgList[iMsgInd];
                        ValidateTimeDiff(s4_ObjTestCase, CRCmsg, msg_hr);
                    }
                    else
                    {
                        s4_ObjTestCase.UpdateTestDesc("No HardReset Found");
                        s4_ObjTestCase.UpdateTestResult(TestResult.Failed);
                    }
                }
                else
                {
                    // With no GoodCRC found, the Hard Reset check copies the PS_RDY check's result
                    // instead of being graded on its own.
                    s4_ObjTestCase.UpdateTestResult(s3_ObjTestCase.TestResult);
                }

            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
        }
        /// <summary>
        /// Produces six sub-results (check IDs #1 to #6) and appends them to rev3Src. It always
        /// returns 0. Each failure to find a prerequisite copies the latest result into every check
        /// that depends on it. If an exception occurs, none of the six is added.
        /// </summary>
        private int ValidateRequestSeqFwCfg(TestCaseHelper.PDTestResult rev3Src, CurrentIterationDetails objCurrentIterationDetail)
        {
            TestCaseHelper.PDTestResult objTestResult = new TestCaseHelper.PDTestResult("HardReset Check", "TEST.PD.PROT.SRC3.8#1");
            TestCaseHelper.PDTestResult objTestResult_Req = new TestCaseHelper.PDTestResult("Validate second Request", "TEST.PD.PROT.SRC3.8#2");
            TestCaseHelper.PDTestResult objTestResult_PSRDY = new TestCaseHelper.PDTestResult("Validate PS_RDY", "TEST.PD.PROT.SRC3.8#3");
            TestCaseHelper.PDTestResult objTestResult_HardReset = new TestCaseHelper.PDTestResult("Second Request HardReset check", "TEST.PD.PROT.SRC3.8#4");
            TestCaseHelper.PDTestResult objTestResult_PC_Res = new TestCaseHelper.PDTestResult("Response check", "TEST.PD.PROT.SRC3.8#5");
            TestCaseHelper.PDTestResult objTestResult_Wait_Res = new TestCaseHelper.PDTestResult("Wait Response check", "TEST.PD.PROT.SRC3.8#6");

            // The request-timeout common check is ignored for the whole validation, because it is
            // added before any lookup.
            ComValIgnMod ign5 = new ComValIgnMod(CommonValTypeEn.ReqTimeoutChk);
            m_ObjPD2Helper.IgnoreList.Add(ign5);

            int retVal = 0;
            try
            {
                AtomicMessageSequence iSTAMSSeqSensure = null;
                // Anchors the search: the AMS holding the first assertion after Completing PD
                // Connection marks the end of the range searched for the first Request.
                iSTAMSSeqSensure = GetImmediateAMSAfterTestProcSt(objTestResult, objCurrentIterationDetail.amsList, iSTAMSSeqSensure);
                if (iSTAMSSeqSensure != null)
                {
                    // Looks for a Power_Negotiation AMS between the mode's start index and the
                    // anchor AMS.
                    GetDesiredAMS_Param param = new GetDesiredAMS_Param(objCurrentIterationDetail.iStAmsList, iSTAMSSeqSensure.AmsIndex, AMSName.Power_Negotiation, SOP_TYPE.SOP, false, false, false);
                    AtomicMessageSequence SenSureAMS = m_ObjPD2Helper.GetDesiredAMS(param, false, 0, AMSStatus.NA, true, true, AMSStatus_Secondary.TestRetry_InvalidRx_Cnt);
                    if (SenSureAMS != null)
                    {
                        int obt, obt_Status = 0;
                        obt = SenSureAMS.ExpAMS.GetObtIndex(MsgType.Request, out obt_Status, false);
                        // Index 0 is treated as not found here, unlike the obt >= 0 test used for
                        // the second Request below.
                        if (obt > 0)
                        {
                            PDMessage testerMsg = objCurrentIterationDetail.msgList[obt];
                            if (testerMsg != null && testerMsg.msgType == MsgType.Request && testerMsg.IsTesterMsg)
                            {
                                // Check #1 starts as Failed, and only a DUT Hard Reset with a
                                // matching GoodCRC and a timed gap, passed to ValidateTimeDiff,
                                // rewrites it.
                                objTestResult.UpdateTestResult(TestResult.Failed);
                                param = new GetDesiredAMS_Param(objCurrentIterationDetail.iStAmsList, iSTAMSSeqSensure.AmsIndex, AMSName.Hard_Reset, SOP_TYPE.First_Sop, false, false, false);
                                AtomicMessageSequence HardResetAMS = m_ObjPD2Helper.GetDesiredAMS(param, false, 0, AMSStatus.NA, true, true, AMSStatus_Secondary.TestRetry_InvalidRx_Cnt);

                                string sHardRstCont = "No HardReset Found";
                                if (HardResetAMS != null)
                                {
                                    // obt is reused: it now holds the Hard Reset position, and
                                    // later the second Request's position.
                                    obt = HardResetAMS.ExpAMS.GetObtIndex(MsgType.HARD_RESET, out obt_Status, false);
                                    if (obt < 0)
                                    {
                                        objTestResult.UpdateTestDesc(sHardRstCont);
                                        objTestResult.UpdateTestResult(TestResult.Failed);
                                    }
                                    else
                                    {
                                        PDMessage respMsg = objCurrentIterationDetail.msgList[obt];
                                        // The Hard Reset must come from the DUT, so a
                                        // tester-originated Hard Reset in that slot counts as not
                                        // found.
                                        if ((respMsg != null) && (respMsg.msgType == MsgType.HARD_RESET) && (!respMsg.IsTesterMsg))
                                        {
                                            ComValIgnMod ign = new ComValIgnMod(index: respMsg.ActualGlobalIndex, isAMS: false, commonCheck: CommonValTypeEn.ErrChkEnum, ignElements: null, skipAMS: AMSName.Unknown, skipMsg: MsgType.HARD_RESET, vdmCmd: VDM_CMD.VDM_REQ_UUID, vdmCmdTy: VDM_CMD_Type.INIT);
                                            m_ObjPD2Helper.IgnoreList.Add(ign);

                                            PDMessage CRCmsg = m_ObjPD2Helper.objHelper.VerifyGoodCRCresponse(objTestResult, objCurrentIterationDetail.msgList, MsgType.Request, SOP_TYPE.SOP, 0, true, true, testerMsg.ActualGlobalIndex - 1);
                                            // If no DUT GoodCRC is found, check #1 keeps the
                                            // Failed result set above, without a description.
                                            if (CRCmsg != null && CRCmsg.msgType == MsgType.GoodCRC_Tx && (!CRCmsg.IsTesterMsg))
                                                ValidateTimeDiff(objTestResult, CRCmsg, respMsg);
                                        }
                                        else
                                        {
                                            objTestResult.UpdateTestDesc(sHardRstCont);
                                            objTestResult.UpdateTestResult(TestResult.Failed);
                                        }
                                    }
                                }
                                else
                                {
                                    objTestResult.UpdateTestDesc(sHardRstCont);
                                    objTestResult.UpdateTestResult(TestResult.Failed);
                                }

                                // Check ID 2 ties the second request sent by the message group to
                                // its AMS in the trace.
                                int checkId = 2;
                                int iAmsNameStatus = 0;
                                int valNameStatus = 0;
                                AtomicMessageSequence failure_ams = m_ObjPD2Helper.FindAMSForCheckID(rev3Src, checkId, objCurrentIterationDetail, out iAmsNameStatus, out valNameStatus, AMSName.Unknown);
                                if (failure_ams != null)
                                {
                                    // If the AMS found for check 2 is not a PPS_Request, the AMS
                                    // that starts after it is tried once; a second miss falls into
                                    // the NotAvailable branch.
                                    if (failure_ams.m_AMSName != AMSName.PPS_Request)
                                        failure_ams = LibExtension.GetNextAMS(m_ObjConfHelp.StrmServ.GetAMSList_PortA, failure_ams.GlobalStIndex, 0);

                                    if (failure_ams != null && failure_ams.m_AMSName == AMSName.PPS_Request)
                                    {
                                        obt = failure_ams.ExpAMS.GetObtIndex(MsgType.Request, out obt_Status, false);
                                        if (obt >= 0)
                                        {
                                            testerMsg = objCurrentIterationDetail.msgList[obt];
                                            if ((testerMsg != null) && (testerMsg.msgType == MsgType.Request) && (testerMsg.IsTesterMsg))
                                            {
                                                m_ObjPD2Helper.ValidateRequestMsgVoltage(objTestResult_Req, testerMsg, objCurrentIterationDetail);

                                                // Element 1 of the PPS_Request AMS holds the DUT's
                                                // response to the second Request; -1 means no
                                                // response was captured, and checks #3 to #6 fail.
                                                int msgInd_PS_RDY = failure_ams.ExpAMS.AmsElement[1].ObtainedPDMsgIndex;
                                                if (msgInd_PS_RDY == -1)
                                                {
                                                    m_ObjPD2Helper.updatePDTestResult_usingParams(TestResult.Failed, objTestResult_PSRDY, objTestResult_HardReset, objTestResult_PC_Res, objTestResult_Wait_Res);
                                                }
                                                else
                                                {
                                                    PDMessage reqResp1 = m_ObjConfHelp.StrmServ.ObjCClinestreamer_PortA.TotalmsgList[msgInd_PS_RDY];
                                                    // Branches on the DUT's response. Reject drives
                                                    // checks #3 and #4 through PS_RDY and Hard Reset
                                                    // validation. Accept passes check #5 and fails the
                                                    // rest. Wait goes through retry handling. Any other
                                                    // type marks all four NotTested.
                                                    if (reqResp1.msgType == MsgType.Reject)
                                                    {
                                                        objTestResult_PC_Res.UpdateTestResult(TestResult.Failed);
                                                        objTestResult_PC_Res.UpdateTestDesc(string.Format("{0} Responded With {1} at Protocol Index {2}", OriginType.DUT.DeclaredName(), reqResp1.msgType.DeclaredName(), msgInd_PS_RDY));

                                                        // Check #6 mirrors check #5 on a Reject, because no
                                                        // Wait sequence exists to grade.
                                                        objTestResult_Wait_Res.UpdateTestResult(objTestResult_PC_Res.TestResult);
                                                        objTestResult_Wait_Res.UpdateTestDesc(objTestResult_PC_Res.TestDesc);

                                                        m_ObjPD2Helper.PS_RdyValidation(failure_ams, objCurrentIterationDetail.msgList, reqResp1, objTestResult_PSRDY);
                                                        // obt, param and HardResetAMS are passed along, but
                                                        // Hard_ResetValidation replaces all three before
                                                        // using them.
                                                        this.Hard_ResetValidation(objTestResult_PSRDY, objTestResult_HardReset, iSTAMSSeqSensure.AmsIndex, objCurrentIterationDetail.iSPAmsList, param, obt, testerMsg, HardResetAMS);

                                                    }
                                                    else if (reqResp1.msgType == MsgType.Accept)
                                                    {
                                                        m_ObjPD2Helper.updatePDTestResult_usingParams(TestResult.Failed, objTestResult_PSRDY, objTestResult_HardReset, objTestResult_Wait_Res);
                                                        objTestResult_PC_Res.UpdateTestDesc(string.Format("{0} Responded With {1} at Protocol Index {2}", OriginType.DUT.DeclaredName(), reqResp1.msgType.DeclaredName(), msgInd_PS_RDY));
                                                        objTestResult_PC_Res.UpdateTestResult(TestResult.Passed);
                                                    }
                                                    else if (reqResp1.msgType == MsgType.Wait)
                                                    {
                                                        objTestResult_PC_Res.UpdateTestResult(TestResult.Failed);
                                                        objTestResult_PC_Res.UpdateTestDesc(string.Format("{0} Responded With {1} at Protocol Index {2}", OriginType.DUT.DeclaredName(), reqResp1.msgType.DeclaredName(), msgInd_PS_RDY));

                                                        bool iscont = false;
                                                        AMSName expAMSname = AMSName.PPS_Request;
                                                        // ValidateWaitMessage walks the PPS_Request retries
                                                        // from the anchor AMS to the mode's stop index, and
                                                        // reports through iscont whether the Wait sequence
                                                        // continues.
                                                        PDMessage nextmsj = m_ObjPD2Helper.ValidateWaitMessage(objCurrentIterationDetail.msgList, iSTAMSSeqSensure.AmsIndex, objCurrentIterationDetail.iSPAmsList, expAMSname, ref iscont);
                                                        // Only a Reject that ends the Wait sequence, found
                                                        // with iscont false, is graded; a sequence still in
                                                        // Wait, or no next message, leaves check #6
                                                        // NotTested.
                                                        if (nextmsj != null && (!iscont) && nextmsj.msgType == MsgType.Reject)
                                                        {
                                                            objTestResult_Wait_Res.UpdateTestResult(TestResult.Failed);
                                                            objTestResult_Wait_Res.UpdateTestDesc(string.Format("{0} Responds with {1} within 10 Retry count", OriginType.DUT.DeclaredName(), nextmsj.msgType.DeclaredName()));
                                                            m_ObjPD2Helper.PS_RdyValidation(failure_ams, objCurrentIterationDetail.msgList, reqResp1, objTestResult_PSRDY);
                                                            this.Hard_ResetValidation(objTestResult_PSRDY, objTestResult_HardReset, iSTAMSSeqSensure.AmsIndex, objCurrentIterationDetail.iSPAmsList, param, obt, testerMsg, HardResetAMS);
                                                        }
                                                        else
                                                        {
                                                            objTestResult_Wait_Res.UpdateTestResult(TestResult.NotTested);
                                                            objTestResult_Wait_Res.UpdateTestDesc(string.Format("{0} Responds with {1} after 10 Retry count", OriginType.DUT.DeclaredName(), MsgType.Wait.DeclaredName()));
                                                        }
                                                    }
                                                    else
                                                    {
                                                        m_ObjPD2Helper.updatePDTestResult_usingParams(TestResult.NotTested, objTestResult_PSRDY, objTestResult_HardReset, objTestResult_PC_Res, objTestResult_Wait_Res);
                                                    }
                                                }
                                            }
                                            else
                                            {
                                                objTestResult_Req.UpdateTestResult(TestResult.NotAvailable);
                                                objTestResult_Req.UpdateTestDesc(string.Format("{0} failed to send the {1} message", OriginType.Tester.DeclaredName(), MsgType.Request.DeclaredName()));
                                                // Without the tester's second Request, checks #3 to
                                                // #6 inherit check #1's result rather than being
                                                // graded independently.
                                                m_ObjPD2Helper.updatePDTestResult_usingParams(objTestResult.TestResult, objTestResult_PSRDY, objTestResult_HardReset, objTestResult_PC_Res, objTestResult_Wait_Res);
                                            }
                                        }
                                        else
                                        {
                                            objTestResult_Req.UpdateTestResult(TestResult.NotAvailable);
                                            objTestResult_Req.UpdateTestDesc(string.Format("{0} {1} message not found", OriginType.Tester.DeclaredName(), MsgType.Request.DeclaredName()));
                                            m_ObjPD2Helper.updatePDTestResult_usingParams(objTestResult.TestResult, objTestResult_PSRDY, objTestResult_HardReset, objTestResult_PC_Res, objTestResult_Wait_Res);
                                        }
                                    }
                                    else
                                    {
                                        objTestResult_Req.UpdateTestResult(TestResult.NotAvailable);
                                        objTestResult_Req.UpdateTestDesc(string.Format("Check the {0} and confirm the failure", AMSName.PPS_Request.DeclaredName()));
                                        m_ObjPD2Helper.updatePDTestResult_usingParams(objTestResult.TestResult, objTestResult_PSRDY, objTestResult_HardReset, objTestResult_PC_Res, objTestResult_Wait_Res);
                                    }
                                }
                                else
                                {
                                    objTestResult_Req.UpdateTestResult(TestResult.NotAvailable);
                                    objTestResult_Req.UpdateTestDesc("Check the Request AMS and confirm the failure");
                                    m_ObjPD2Helper.updatePDTestResult_usingParams(objTestResult.TestResult, objTestResult_PSRDY, objTestResult_HardReset, objTestResult_PC_Res, objTestResult_Wait_Res);
                                }

                            }
                            else
                            {
                                objTestResult.UpdateTestResult(TestResult.NotAvailable);
                                objTestResult.UpdateTestDesc(string.Format("{0} didn't send the {1} message", OriginType.Tester.DeclaredName(), MsgType.Request.DeclaredName()));
                                // Without the tester's first Request, check #1 is NotAvailable and
                                // all five later checks inherit that result.
                                m_ObjPD2Helper.updatePDTestResult_usingParams(objTestResult.TestResult, objTestResult_Req, objTestResult_PSRDY, objTestResult_HardReset, objTestResult_PC_Res, objTestResult_Wait_Res);

                            }
                        }
                        else
                        {
                            objTestResult.UpdateTestResult(TestResult.NotAvailable);
                            objTestResult.UpdateTestDesc(string.Format("{0} {1} message not found", OriginType.Tester.DeclaredName(), MsgType.Request.DeclaredName()));
                            m_ObjPD2Helper.updatePDTestResult_usingParams(objTestResult.TestResult, objTestResult_Req, objTestResult_PSRDY, objTestResult_HardReset, objTestResult_PC_Res, objTestResult_Wait_Res);

                        }
                    }
                    else
                    {
                        objTestResult.UpdateTestResult(TestResult.NotAvailable);
                        objTestResult.UpdateTestDesc("Check the Request AMS and confirm the failure");
                        m_ObjPD2Helper.updatePDTestResult_usingParams(objTestResult.TestResult, objTestResult_Req, objTestResult_PSRDY, objTestResult_HardReset, objTestResult_PC_Res, objTestResult_Wait_Res);

                    }
                }
                else
                {
                    // When no anchor AMS exists, check #1 already holds NotAvailable from
                    // GetImmediateAMSAfterTestProcSt, and that result is copied to the other five
                    // checks.
                    m_ObjPD2Helper.updatePDTestResult_usingParams(objTestResult.TestResult, objTestResult_Req, objTestResult_PSRDY, objTestResult_HardReset, objTestResult_PC_Res, objTestResult_Wait_Res);
                }
                // The order of AddTest matches check IDs #1 to #6, as labelled in the constructors
                // above.
                rev3Src.AddTest(objTestResult);
                rev3Src.AddTest(objTestResult_Req);
                rev3Src.AddTest(objTestResult_PSRDY);
                rev3Src.AddTest(objTestResult_HardReset);
                rev3Src.AddTest(objTestResult_PC_Res);
                rev3Src.AddTest(objTestResult_Wait_Res);
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
            return retVal;
        }
        /// <summary>
        /// Return the AMS of the first assertion after the Completing PD Connection assertion.
        /// </summary>
        private AtomicMessageSequence GetImmediateAMSAfterTestProcSt(TestCaseHelper.PDTestResult s1_ObjTestCase, List<AtomicMessageSequence> AMSList, AtomicMessageSequence immediateAMSSeq)
        {
            // Uses the first message whose secondary type is Completing PD Connection; later
            // occurrences are not considered.
            PDMessage objPDComplt_Assertn = null;
            objPDComplt_Assertn = m_ObjConfHelp.StrmServ.ObjCClinestreamer_PortA.TotalmsgList.Find(x => (int)x.msgTypeSec == (int)MsgTypeSec.Completing_PD_Connection);
            if (objPDComplt_Assertn != null)
            {
                // ActualGlobalIndex is used as a position in TotalmsgList, so a Completing PD
                // Connection message in the last slot leaves nothing to inspect.
                if (m_ObjConfHelp.StrmServ.ObjCClinestreamer_PortA.TotalmsgList.Count <= (objPDComplt_Assertn.ActualGlobalIndex + 1))
                {
                    s1_ObjTestCase.UpdateTestResult(TestResult.NotAvailable);
                    s1_ObjTestCase.UpdateTestDesc(string.Format("Check the packets after the {0} assertion in the protocol trace", MsgTypeSec.Completing_PD_Connection.DeclaredName()));
                }
                else
                {
                    PDMessage immediateMsg = m_ObjConfHelp.StrmServ.ObjCClinestreamer_PortA.TotalmsgList[objPDComplt_Assertn.ActualGlobalIndex + 1];
                    if (immediateMsg != null)
                    {
                        // Advances one message per pass until it reaches an Assertion-category
                        // message. With Completing PD Connection at 10, non-assertions at 11 and
                        // 12, and an assertion at 13, the passes move to 12, then 13, then break.
                        for (int i = immediateMsg.ActualGlobalIndex; i < m_ObjConfHelp.StrmServ.ObjCClinestreamer_PortA.TotalmsgList.Count; i++)
                        {
                            if (!(immediateMsg.m_MsgCategory == MsgCatagory.Assertion))
                            {
                                immediateMsg = m_ObjConfHelp.StrmServ.ObjCClinestreamer_PortA.TotalmsgList[immediateMsg.ActualGlobalIndex + 1];
                            }
                            else
                            {
                                break;
                            }
                        }
                        // The caller's immediateAMSSeq argument is overwritten here; on the
                        // early-exit paths it is returned unchanged, and the caller passes null.
                        immediateAMSSeq = LibExtension.GetAMSForMsg(AMSList, immediateMsg.ActualGlobalIndex, false);
                        if (immediateAMSSeq == null)
                        {
                            s1_ObjTestCase.UpdateTestResult(TestResult.NotAvailable);
                            s1_ObjTestCase.UpdateTestDesc(string.Format("Check the packets after the {0} assertion in the protocol trace", MsgTypeSec.Completing_PD_Connection.DeclaredName()));
                        }
                    }
                }
            }
            else
            {
                s1_ObjTestCase.UpdateTestResult(TestResult.NotAvailable);
                s1_ObjTestCase.UpdateTestDesc(string.Format("Check the {0} assertion and confirm the failure", MsgTypeSec.Completing_PD_Connection.DeclaredName()));
            }
            return immediateAMSSeq;
        }

        /// <summary>
        /// Grades the gap between the GoodCRC for the Request and the following Hard Reset. Within
        /// the limit the result is NotTested, with the measured time recorded; beyond it the result
        /// is Failed. A missing message sets NotTested or NotAvailable.
        /// </summary>
        private void ValidateTimeDiff(TestCaseHelper.PDTestResult objTestResult, PDMessage pdReqGoodCRCMsg, PDMessage PDHardResetMsg)
        {
            try
            {
                if (pdReqGoodCRCMsg != null)
                {
                    if (PDHardResetMsg != null)
                    {
                        // The absolute value makes the order of the two timestamps irrelevant. For
                        // example, a stop time of 1000.0 and a start time of 1004.5 give 4.5,
                        // which is within the limit, while a start time of 1012.0 gives 12, which
                        // fails.
                        double timeDiff = Math.Abs(pdReqGoodCRCMsg.dStopTime - PDHardResetMsg.dStartTime);
                        if (timeDiff <= 10d) //Not More than 10ms
                        {
                            objTestResult.UpdateTestDesc(string.Format("{0} message received within {1}ms", MsgType.HARD_RESET.DeclaredName(), timeDiff));
                            // A timely Hard Reset is recorded as NotTested rather than Passed, so
                            // this check never produces a pass.
                            objTestResult.UpdateTestResult(TestResult.NotTested);
                        }
                        else
                        {
                            objTestResult.UpdateTestResult(TestResult.Failed);
                            objTestResult.UpdateTestDesc(string.Format("{0} message didn't received within {1}ms", MsgType.HARD_RESET.DeclaredName(), timeDiff));
                        }
                    }
                    else
                    {
                        // A missing Hard Reset here leaves the result NotTested, not Failed.
                        objTestResult.UpdateTestResult(TestResult.NotTested);
                        objTestResult.UpdateTestDesc(string.Format("Check the {0} message and confirm the failure", MsgType.HARD_RESET.DeclaredName()));
                    }
                }
                else
                {
                    // A missing GoodCRC points the description at the Request, which the GoodCRC
                    // acknowledges.
                    objTestResult.UpdateTestResult(TestResult.NotAvailable);
                    objTestResult.UpdateTestDesc(string.Format("Check the {0} message and confirm the failure", MsgType.Request.DeclaredName()));
                }
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
        }
    }
}
