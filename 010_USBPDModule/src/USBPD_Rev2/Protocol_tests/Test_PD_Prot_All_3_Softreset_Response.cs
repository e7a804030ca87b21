using AppFrameWork;
using SelvaDex;
using BeltaRex;
using System;
using System.Collections.Generic;
using System.Linq;
using TestCaseHelper;
using NorveVo;
using NorveVo.AMS_validation;

namespace USB_PDModule.USBPD_Rev2.Protocol_tests
{
    /// <summary>
    /// Overrides the base test case's Configure, ConstructAfterPDCMessageGroup, Validate and
    /// m_SupportedPDVersion members. Every method catches its own exceptions and logs them through
    /// PDValidationHelper.LogExceptionIntoDebugLogger, so a failure part-way through leaves results
    /// and flags in whatever state they had reached.
    /// </summary>
    class Test_PD_Prot_All_3_Softreset_Response : USBPD_2_TestCase
    {
        /// <summary>
        /// Auto-property overriding the base declaration. The constructor sets it to
        /// SupportedPDMode.PD3or2, so this case is offered for both PD 2.0 and PD 3.0 modes unless
        /// something later reassigns it.
        /// </summary>
        public override SupportedPDMode m_SupportedPDVersion
        {
            get;
            set;
        }

        /// <summary>
        /// Test condition of the PD mode currently being validated. Validate overwrites it at the
        /// top of each mode iteration, and the validation helpers read it through
        /// ExecuteOnTestCondition and ExecuteSnkCondition. The helpers must therefore only run
        /// after Validate has set it for the matching mode.
        /// </summary>
        AppFrameWork.PDM_TestConditions currentTestCondition;
        /// <summary>
        /// Besides the base setup, fixes the supported version to PD3or2 and copies
        /// PDMCurrentTestFWImpl into IsFWImple. That flag later decides whether Configure builds a
        /// custom message group and whether Validate produces any per-mode results.
        /// </summary>
        public Test_PD_Prot_All_3_Softreset_Response(TestCaseDetails objtstCaseDetails, USBPDConfigHelper tstrUtil, PDValidationHelper valHelper) : base(objtstCaseDetails, tstrUtil, valHelper)
        {
            this.m_SupportedPDVersion = SupportedPDMode.PD3or2;
            IsFWImple = FWAppObj.FWHost.PDMCurrentTestFWImpl;
        }

        /// <summary>
        /// On the firmware-implemented path it returns true no matter what base.Configure reports;
        /// otherwise it returns the result of the last base.Configure call. If anything throws, the
        /// exception is logged and the method returns whatever bRetVal held at that moment, which
        /// is false unless a base call had already succeeded.
        /// </summary>
        public override bool Configure()
        {
            bool bRetVal = false;
            try
            {
                // When firmware implements the test, no message group or tester fields are
                // prepared here; only the base configuration runs.
                if (IsFWImple)
                {
                    bRetVal = true;
                    base.Configure();
                }
                else
                {
                    // For a cable unit the configuration is applied twice, first with Vconn at 5 V
                    // and then with Vconn at 0 V. The message group and the tester fields are both
                    // set up before the first call, and only the second call's result is returned.
                    if (ModuleHelper.DUTType == USBPDDeviceType.PDBrick_Cable)
                    {
                        m_ObjConfHelp.dVconn_Volt = AppFrameWork.VconnVoltage.V_5V;
                        ConstructAfterPDCMessageGroup();
                        // A new, default TesterFields_Validation is pushed to the helper before
                        // base.Configure, so the base configuration picks up these tester fields.
                        TesterFields_Validation testFields = new TesterFields_Validation();
                        m_ObjPD2Helper.UpdateTesterField_BU_Validation(testFields);
                        bRetVal = base.Configure();
                        // Vconn switches to 0 V and the configuration runs again. bRetVal is
                        // overwritten, so a failing first call does not show in the returned value
                        // if this one succeeds.
                        m_ObjConfHelp.dVconn_Volt = AppFrameWork.VconnVoltage.V_0V;
                        bRetVal = base.Configure();
                    }
                    else
                    {
                        // Non-cable units get the same group and tester-field preparation, with a
                        // single base.Configure and no Vconn change.
                        ConstructAfterPDCMessageGroup();
                        TesterFields_Validation testFields = new TesterFields_Validation();
                        m_ObjPD2Helper.UpdateTesterField_BU_Validation(testFields);
                        bRetVal = base.Configure();
                    }
                }
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }

            return bRetVal;
        }

        /// <summary>
        /// Builds the firmware message sequence the tester plays after the port command and stores
        /// it in m_ObjConfHelp.MessageGroup_AfterPDC. Each buffered message comes from a Configure
        /// call on m_objPDCtrl that fills the shared m_databuffer_PDC, followed at once by copying
        /// that buffer into the message. Call order therefore matters: a copy moved after the next
        /// Configure call would capture the wrong bytes. bRetVal is never assigned true, and
        /// Configure does not read the return value.
        /// </summary>
        public override bool ConstructAfterPDCMessageGroup()
        {
            bool bRetVal = false;
            try
            {
                // msgSeq makes the group an ordered sequence, so messages go out in the order they
                // are added to msgList.
                FwMsgGrp MsgGrpfor7 = new FwMsgGrp();
                MsgGrpfor7.cfgType = FwMsgCfgType.msgSeq;
                // Tester communication is off while the group is assembled and switched back on at
                // the end. If a step throws, the catch only logs, so the flag stays false and
                // MessageGroup_AfterPDC keeps its previous value.
                m_ObjConfHelp.m_objPDCtrl.IsTesterCommEn = false;

                //command to turn off port command PDC
                FwMsgCfg msg_7 = new FwMsgCfg(false, false, SOP_TYPE.SOP, true);
                // This first message gets a TxTimer of 2000. The cable branch uses 500 for its
                // first reset message and 2000 for the later ones.
                msg_7.TxTimer = 2000;

                // Called before the first copy of m_databuffer_PDC, so msg_7 is built from
                // whatever this call leaves in the buffer.
                m_ObjConfHelp.m_objPDCtrl.ResetAllGcrcDelay_DisbleFeature();
                msg_7.MsgHdrPld.AddRange(m_ObjConfHelp.m_objPDCtrl.m_databuffer_PDC);
                MsgGrpfor7.msgList.Add(msg_7);

                // Cable sequence, all on SOP' except one SOP VDM, sent in this order: a
                // SOP_RESET_11 that repeats until the message ID becomes zero; a SOFTRESET_13; a
                // VDM set up by ConfigureSink_VDMPackets; a message with an explicit header and
                // payload; and a final SOFTRESET_13 whose configure call has both flags true.
                if (ModuleHelper.DUTType == USBPDDeviceType.PDBrick_Cable)
                {
                    FwMsgCfg msg_11 = new FwMsgCfg(true, false, SOP_TYPE.SOP_PRIME, true);
                    // Fills m_databuffer_PDC for a SOP_RESET_11 sent until its message ID becomes
                    // zero. The buffer is read right after, before the next configure call reuses
                    // it.
                    m_ObjConfHelp.m_objPDCtrl.ConfiguretoSend_packetUntilMsgID_BcomeZero(false, false, MsgType.SOP_RESET_11);
                    msg_11.TxTimer = 500;
                    msg_11.MsgHdrPld.AddRange(m_ObjConfHelp.m_objPDCtrl.m_databuffer_PDC);
                    MsgGrpfor7.msgList.Add(msg_11);

                    FwMsgCfg msg_12 = new FwMsgCfg(true, false, SOP_TYPE.SOP_PRIME, true);
                    // Same helper as above, but for SOFTRESET_13 with the second flag true; the
                    // resulting buffer is copied into msg_12 straight away.
                    m_ObjConfHelp.m_objPDCtrl.ConfiguretoSend_packetUntilMsgID_BcomeZero(false, true, MsgType.SOFTRESET_13);
                    msg_12.TxTimer = 2000;
                    msg_12.MsgHdrPld.AddRange(m_ObjConfHelp.m_objPDCtrl.m_databuffer_PDC);
                    MsgGrpfor7.msgList.Add(msg_12);

                    // The only message in the cable branch on plain SOP. Its content comes from
                    // the sink VDM configuration just below, and it gets no TxTimer assignment.
                    FwMsgCfg msg_13 = new FwMsgCfg(false, true, SOP_TYPE.SOP, true);

                    // Only the first flag is set. SVID_Info.Count is passed for both count
                    // arguments, so the VDM packet is sized from the number of SVIDs the helper
                    // currently holds.
                    m_ObjConfHelp.m_objPDCtrl.ConfigureSink_VDMPackets(true, false, false, false, false, false, false, false, m_ObjPD2Helper.SVID_Info.Count, m_ObjPD2Helper.SVID_Info.Count);
                    msg_13.MsgHdrPld.AddRange(m_ObjConfHelp.m_objPDCtrl.m_databuffer_PDC);
                    MsgGrpfor7.msgList.Add(msg_13);


                    // Unlike its neighbours, this message is not copied from m_databuffer_PDC. Its
                    // header and single payload word are set directly and passed to the firmware
                    // as given.
                    FwMsgCfg msg_14 = new FwMsgCfg(true, true, SOP_TYPE.SOP_PRIME, false);
                    msg_14.UpdateHeader(4239, 2, 1,  false);

                    msg_14.UpdatePayload(new List<uint>() { 4278222849 });
                    MsgGrpfor7.msgList.Add(msg_14);

                    FwMsgCfg msg_15 = new FwMsgCfg(true, false, SOP_TYPE.SOP_PRIME, true);
                    // The last cable message repeats the SOFTRESET_13 setup with both flags true,
                    // then copies the freshly filled buffer.
                    m_ObjConfHelp.m_objPDCtrl.ConfiguretoSend_packetUntilMsgID_BcomeZero(true, true, MsgType.SOFTRESET_13);
                    msg_15.TxTimer = 2000;
                    msg_15.MsgHdrPld.AddRange(m_ObjConfHelp.m_objPDCtrl.m_databuffer_PDC);
                    MsgGrpfor7.msgList.Add(msg_15);
                }
                else if (ModuleHelper.DUTType == USBPDDeviceType.PDDFP || ModuleHelper.DUTType == USBPDDeviceType.PDLaptop ||
                        ModuleHelper.DUTType == USBPDDeviceType.PDSink || ModuleHelper.DUTType == USBPDDeviceType.AV_Equipment ||
                        ModuleHelper.DUTType == USBPDDeviceType.PDSource)
                {
                    // For DFP, laptop, sink, AV equipment and source units, the sequence is
                    // SOP_RESET_11 and then SOFTRESET_13 on SOP, each built from the PDC buffer
                    // with TxTimer 2000, followed by a header-only Get_Sink_Cap. Any other device
                    // type gets only the port-command message.
                    FwMsgCfg msg_13 = new FwMsgCfg(true, false, SOP_TYPE.SOP, true);
                    m_ObjConfHelp.m_objPDCtrl.ConfiguretoSend_packetUntilMsgID_BcomeZero(true, false, MsgType.SOP_RESET_11);
                    msg_13.TxTimer = 2000;
                    msg_13.MsgHdrPld.AddRange(m_ObjConfHelp.m_objPDCtrl.m_databuffer_PDC);
                    MsgGrpfor7.msgList.Add(msg_13);

                    FwMsgCfg msg_14 = new FwMsgCfg(true, false, SOP_TYPE.SOP, true);
                    m_ObjConfHelp.m_objPDCtrl.ConfiguretoSend_packetUntilMsgID_BcomeZero(true, true, MsgType.SOFTRESET_13);
                    msg_14.TxTimer = 2000;
                    msg_14.MsgHdrPld.AddRange(m_ObjConfHelp.m_objPDCtrl.m_databuffer_PDC);
                    MsgGrpfor7.msgList.Add(msg_14);

                    FwMsgCfg msg_15 = new FwMsgCfg(true, true, SOP_TYPE.SOP, false);
                    // Get_Sink_Cap is a control message, so only the header is filled and no
                    // UpdatePayload call follows.
                    msg_15.UpdateHeader(MsgType.GET_SNK_CAP_18, 2, 0, false);
                    MsgGrpfor7.msgList.Add(msg_15);
                }
                // The finished group replaces MessageGroup_AfterPDC only when every step above ran
                // without throwing.
                m_ObjConfHelp.MessageGroup_AfterPDC = MsgGrpfor7;
                m_ObjConfHelp.m_objPDCtrl.IsTesterCommEn = true;
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
            return bRetVal;
        }

        /// <summary>
        /// Produces the overall "Soft Reset Response Check" result. It first runs base.Validate and
        /// returns at once, with no per-mode results, when Check_PC_CP_Assertion reports true.
        /// Otherwise each supported PD mode gets a sub-result named after its test condition and
        /// filled by Validation_FW_Implemented_Config, but only when IsFWImple is set. Without
        /// IsFWImple the returned result holds no per-mode entries.
        /// </summary>
        public override PDTestResult Validate()
        {
            base.Validate();
            PDTestResult varValidationResult = new PDTestResult("Soft Reset Response Check", "");
            if (m_ObjPD2Helper.Check_PC_CP_Assertion(varValidationResult))
            {
                return varValidationResult;
            }

            try
            {


                // Atomic message sequences decoded from port A. Every mode shares this list, and
                // each mode narrows it by index ranges.
                List<AtomicMessageSequence> amsList = m_ObjConfHelp.StrmServ.GetAMSList_PortA;
                // The dictionary becomes a list so the loop counter can serve both as a list
                // position and as the mode index passed to GetAMSStSpInd and
                // GetAssertionPacketStSpInd.
                List<System.Collections.Generic.KeyValuePair<int, PDModeDetails>> DictPsmodes = m_ObjPD2Helper.m_SupportedPDModes_Details.DictPDModeIndex.ToList();
                int iStAmsInd = 0;
                int iSPAmsInd = 0;
                PD_Spec_Revision localPDVer = PD_Spec_Revision.Unknown;
                string pd2Name = "Soft Reset Response Check PD2 Mode";
                string pd3Name = "Soft Reset Response Check PD3 Mode";
                List<PDMessage> msgList = new List<PDMessage>();
                for (int currPDModeCount = 0; currPDModeCount < DictPsmodes.Count; currPDModeCount++)
                {
                    // Two result objects are created on each pass. Only the one matching the
                    // mode's revision is filled and added; the other is discarded.
                    PDTestResult ObjPD2TestResult = new PDTestResult(pd2Name);
                    PDTestResult ObjPD3TestResult = new PDTestResult(pd3Name);

                    // Both indices are reset to -1 before GetAMSStSpInd writes them through its
                    // out parameters.
                    iStAmsInd = -1;
                    localPDVer = DictPsmodes[currPDModeCount].Value.rev;
                    // Sets the shared field the validation helpers read for this mode; it must be
                    // assigned before Validation_FW_Implemented_Config is called.
                    currentTestCondition = DictPsmodes[currPDModeCount].Value.TestCondition;
                    iSPAmsInd = -1;
                    m_ObjPD2Helper.m_SupportedPDModes_Details.GetAMSStSpInd(currPDModeCount, out iStAmsInd, out iSPAmsInd, amsList);
                    // This is the complete captured message list for port A, not a per-mode slice.
                    // The mode's bounds come from the start and stop indices computed next.
                    msgList = m_ObjConfHelp.StrmServ.ObjCClinestreamer_PortA.TotalmsgList;

                    int iStMsg = 0;
                    int iSpMsg = 0;
                    // Start and stop indices of this mode's assertion packets. Together with the
                    // AMS bounds they are bundled into CurrentIterationDetails, which every
                    // downstream check uses to stay within this mode.
                    m_ObjPD2Helper.m_SupportedPDModes_Details.GetAssertionPacketStSpInd(currPDModeCount, out iStMsg, out iSpMsg, msgList);

                    //Current iteration details//
                    CurrentIterationDetails objCurentIterationDetail = new CurrentIterationDetails(msgList, iStMsg, iSpMsg, amsList, iStAmsInd, iSPAmsInd);

                    if (IsFWImple)
                    {
                        // PD 2.0 modes fill the PD2-named result; every other revision, Unknown
                        // included, fills the PD3-named one. In both cases the name is then
                        // replaced by the mode's TestConditionName.
                        if (localPDVer == PD_Spec_Revision.PD2_0)
                        {
                            ObjPD2TestResult.TestName = DictPsmodes[currPDModeCount].Value.TestConditionName;
                            // The helper returns the same object it was given, after sorting its
                            // sub-tests, so the reassignment keeps the reference that is added
                            // below.
                            ObjPD2TestResult = Validation_FW_Implemented_Config(objCurentIterationDetail, varValidationResult, localPDVer, ObjPD2TestResult, objBringUp);
                            varValidationResult.AddTest(ObjPD2TestResult);
                        }
                        else
                        {
                            ObjPD3TestResult.TestName = DictPsmodes[currPDModeCount].Value.TestConditionName;
                            ObjPD3TestResult = Validation_FW_Implemented_Config(objCurentIterationDetail, varValidationResult, localPDVer, ObjPD3TestResult, objBringUp);
                            varValidationResult.AddTest(ObjPD3TestResult);
                        }
                    }



                }

            }

            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
            return varValidationResult;
        }

        /// <summary>
        /// Runs one mode's checks and returns ObjTestResult. When ExecuteOnTestCondition is true
        /// for the current condition it follows the Get_Sink_Cap chain; otherwise it follows the
        /// Discover Identity chain for a cable. Both start by finding the sequence tagged with
        /// check ID 1. "Tester failed" outcomes are written to mainTestResult, while pass or fail
        /// verdicts go into ObjTestResult's sub-tests, which are sorted before returning even if an
        /// exception was logged.
        /// </summary>
        private PDTestResult Validation_FW_Implemented_Config(CurrentIterationDetails objCurentIterationDetail, PDTestResult mainTestResult, PD_Spec_Revision rev, PDTestResult ObjTestResult, Bring_Up_Procedures objBringUp)
        {
            try
            {
                // Only the AMS stop index is used below; each search runs from a marker's AMS
                // index to the end of this mode's range.
                int iStAmsList = objCurentIterationDetail.iStAmsList;
                int iSpAmsList = objCurentIterationDetail.iSPAmsList;
                List<PDMessage> msglist = objCurentIterationDetail.msgList;
               
                if (m_ObjPD2Helper.ExecuteOnTestCondition(currentTestCondition))
                {
                    #region Get_Sink_Cap
                    int checkID = 1;
                    int rowIndetex = 0;
                    int ObjAmsInd = 0;

                    
                    // Finds the marker sequence for check ID 1. If none is found, nothing is
                    // recorded here and this branch adds no sub-tests to the mode's result.
                    AtomicMessageSequence seqGetSNKCap_UUTsink = m_ObjPD2Helper.FindAMSForCheckID(ObjTestResult, checkID, objCurentIterationDetail, out rowIndetex,out ObjAmsInd, AMSName.DiscID_3_18);
                    if (seqGetSNKCap_UUTsink != null)
                    {
                        // Searches from the marker forward to the end of the mode for a SnkCap_7
                        // sequence on SOP. Every GetDesiredAMS call in this class passes the same
                        // remaining arguments.
                        GetDesiredAMS_Param param = new GetDesiredAMS_Param(seqGetSNKCap_UUTsink.AmsIndex, iSpAmsList, AMSName.SnkCap_7, SOP_TYPE.SOP);
                        AtomicMessageSequence seqSNKCap_UUTSource = m_ObjPD2Helper.GetDesiredAMS(param, true, 0, AMSStatus.NotApplicable, false, true, AMSStatus_Secondary.Complete);
                        if (seqSNKCap_UUTSource != null)
                        {
                            // The sequence's first element is the tester's Get_Sink_Cap; the UUT
                            // response, message-ID resend and soft-reset checks all start from it.
                            ValidateNonCableUUTresponse(ObjTestResult, seqSNKCap_UUTSource, rev, objCurentIterationDetail);
                        }
                        else
                        {
                            // A missing Get_Sink_Cap sequence aborts the overall result rather
                            // than this mode's sub-result.
                            mainTestResult.UpdateTestResult(TestResult.Abort);
                            mainTestResult.UpdateTestDesc("Tester failed to initiate Get_Sink_Cap message");
                        }
                    }

                    #endregion //Get_Sink_Cap
                  

                }
                else
                {
                    #region Discover_ID
                    // Cable path: check ID 1 and check ID 7 each mark where the tester sends a
                    // Discover Identity on SOP'. The first occurrence drives the soft-reset
                    // checks; the second only repeats the Discover Identity response check.
                    int checkID = 1;
                    int rowIndetex = 0;
                    int ObjAmsInd = 0;
                    AtomicMessageSequence seqDiscId_UUTsink;

                    seqDiscId_UUTsink = m_ObjPD2Helper.FindAMSForCheckID(ObjTestResult, checkID, objCurentIterationDetail, out rowIndetex, out ObjAmsInd, AMSName.DiscID_3_18);
                    if (seqDiscId_UUTsink != null)
                    {
                        TestCaseHelper.PDTestResult ObjDiscIdRestCable1 = new TestCaseHelper.PDTestResult("GetSinkCap response Cable UUT", "TEST.PD.PROT.ALL.3#1");
                        // The first Discover_ID_20 sequence is searched before the check ID 7
                        // marker is looked up, and its result is only used if that second marker
                        // exists.
                        GetDesiredAMS_Param param = new GetDesiredAMS_Param(seqDiscId_UUTsink.AmsIndex, iSpAmsList, AMSName.Discover_ID_20, SOP_TYPE.SOP_PRIME);
                        AtomicMessageSequence seqDiscIdRespCable1 = m_ObjPD2Helper.GetDesiredAMS(param, true, 0, AMSStatus.NotApplicable, false, true, AMSStatus_Secondary.Complete);

                        checkID = 7;
                        rowIndetex = 0;
                        // The same variable is reused for the check ID 7 marker. If that marker is
                        // not found, neither Discover Identity response is validated and no abort
                        // is recorded.
                        seqDiscId_UUTsink = m_ObjPD2Helper.FindAMSForCheckID(ObjTestResult, checkID, objCurentIterationDetail, out rowIndetex,out ObjAmsInd, AMSName.DiscID_3_18);
                        if (seqDiscId_UUTsink != null)
                        {
                            param = new GetDesiredAMS_Param(seqDiscId_UUTsink.AmsIndex, iSpAmsList, AMSName.Discover_ID_20, SOP_TYPE.SOP_PRIME);
                            AtomicMessageSequence seqDiscIdRespCable2 = m_ObjPD2Helper.GetDesiredAMS(param, true, 0, AMSStatus.NotApplicable, false, true, AMSStatus_Secondary.Complete);

                            // The first response is validated before the second is considered. A
                            // missing first response aborts the overall result without examining
                            // the second.
                            if (seqDiscIdRespCable1 != null)
                            {
                                int msgIndex = seqDiscIdRespCable1.ExpAMS.AmsElement[0].ObtainedPDMsgIndex;
                                // true marks the first Discover Identity: it reports as sub-test
                                // ID 1 and runs the message-ID and soft-reset checks.
                                ValidateCableUUTresp(ObjTestResult, objCurentIterationDetail, seqDiscIdRespCable1, true);

                                if (seqDiscIdRespCable2 != null)
                                {
                                    int msgIndex2 = seqDiscIdRespCable2.ExpAMS.AmsElement[0].ObtainedPDMsgIndex;
                                    // false reports as sub-test ID 7 and stops after the Discover
                                    // Identity response check.
                                    ValidateCableUUTresp(ObjTestResult, objCurentIterationDetail, seqDiscIdRespCable2, false);

                                }
                                else
                                {
                                    mainTestResult.UpdateTestResult(TestResult.Abort);
                                    mainTestResult.UpdateTestDesc("Tester failed to initiate Discover ID message");
                                }

                            }
                            else
                            {
                                mainTestResult.UpdateTestResult(TestResult.Abort);
                                mainTestResult.UpdateTestDesc("Tester failed to initiate Discover ID message");
                            }
                        }

                    }
                    #endregion //Discover_ID
                  

                }
              

            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
            // Sorting runs after the try block, so sub-tests added before an exception are still
            // ordered.
            objCurentIterationDetail.SortAssertion(ObjTestResult.TestList);



            return ObjTestResult;
        }

        /// <summary>
        /// Judges the UUT's reply to the tester's Get_Sink_Cap, then the soft reset that follows.
        /// Result #2 (sink role) and #3 (source role) are decided from the reply type, device type,
        /// sink condition and revision; #4 is handed on to ValidateSoftResetResponse. When the
        /// tester message itself is missing, only the parent result is aborted and no sub-tests are
        /// added.
        /// </summary>
        private void ValidateNonCableUUTresponse(PDTestResult result, AtomicMessageSequence seqGetSNKCap, PD_Spec_Revision rev, CurrentIterationDetails objCurrentIterationDetails)
        {
            try
            {
                TestCaseHelper.PDTestResult StDPIsink = new TestCaseHelper.PDTestResult("GetSinkCap response Sink UUT", "TEST.PD.PROT.ALL.3#2");
                TestCaseHelper.PDTestResult StDPIsource = new TestCaseHelper.PDTestResult("GetSinkCap response Source UUT", "TEST.PD.PROT.ALL.3#3");
                TestCaseHelper.PDTestResult StSoftReset = new TestCaseHelper.PDTestResult("Soft Reset message validation", "TEST.PD.PROT.ALL.3#4");
                // Element 0 of the SnkCap sequence holds the index of the tester's Get_Sink_Cap in
                // the total message list.
                int stIndGetSnkCap = seqGetSNKCap.ExpAMS.AmsElement[0].ObtainedPDMsgIndex;


                List<PDMessage> msglist = objCurrentIterationDetails.msgList;
                //This is GetSinkCap for Source UUT is FirstOne//
                PDMessage objGetSnkCap = m_ObjConfHelp.StrmServ.ObjCClinestreamer_PortA.GetMessageFromTotallist(stIndGetSnkCap);

                if (objGetSnkCap != null)
                {
                    ValidateMsgSeq param = new ValidateMsgSeq(MsgType.GET_SNK_CAP_18, true, 0, SOP_TYPE.SOP, stIndGetSnkCap, MsgTypeSec.PD23);
                    // The response search starts one past the Get_Sink_Cap's global index.
                    PDMessage Stobj_UutResponse = m_ObjPD2Helper.objHelper.GetPDMsgResponseFromList(msglist, objGetSnkCap.ActualGlobalIndex + 1, param, out int respIndex,true,true);
                    //To Get GOOD CRC TO SNK CAP
                    if (Stobj_UutResponse != null)
                    {
                        // When the found message is not an encoded packet, the next message in
                        // msglist is used instead, if one exists. This step indexes msglist by
                        // ActualGlobalIndex, so it relies on list position equalling the global
                        // index. Example: a non-encoded hit at 40 in a 100-message list is
                        // replaced by msglist[41]; a hit at index 99 is kept.
                        if (!(Stobj_UutResponse.m_MsgCategory == MsgCatagory.EncPacket))
                        {
                            if (Stobj_UutResponse.ActualGlobalIndex + 1 < msglist.Count)
                            {
                                Stobj_UutResponse = msglist[Stobj_UutResponse.ActualGlobalIndex + 1];
                            }
                        }
                    }
                    if (Stobj_UutResponse != null)
                    {
                        // Both role results start as Pass. Only the branch matching the unit's
                        // role overwrites one of them, so the other stays Pass.
                        objCurrentIterationDetails.UpdateEachTestResult(TestResult.Pass, new PDTestResult[] { StDPIsink, StDPIsource });

                        int retryCount = PDSpecLimits.nRetryCount_3_0;

                        // Only Sink_Capabilities, Wait or Reject lead on to the role checks and
                        // the soft-reset chain. Any other reply fails #3 and skips the soft-reset
                        // checks.
                        if (Stobj_UutResponse.msgType == MsgType.SNK_CAP_8 || Stobj_UutResponse.msgType == MsgType.WAIT_12 || Stobj_UutResponse.msgType == MsgType.REJECT_4)
                        {
                            //Source Uut
                            if (!(m_ObjPD2Helper.ExecuteSnkCondition(currentTestCondition)))
                            {
                                // Source-role condition. Source, laptop and AV units must answer
                                // with Sink_Capabilities. A DFP must answer Reject under PD 2.0
                                // and Wait under other revisions. Other device types leave #3 at
                                // its preset Pass.
                                if (ModuleHelper.DUTType == USBPDDeviceType.PDSource ||
                                    ModuleHelper.DUTType == USBPDDeviceType.PDLaptop ||
                                    ModuleHelper.DUTType == USBPDDeviceType.AV_Equipment)
                                {
                                    if (Stobj_UutResponse.msgType == MsgType.SNK_CAP_8)
                                    {
                                        StDPIsource.UpdateTestResult(TestResult.Pass);
                                        StDPIsource.UpdateTestDesc(string.Format("UUT is a {0} and it sent {1} message at the protocol index {2}", ModuleHelper.DUTType.DeclaredName(), Stobj_UutResponse.msgType.DeclaredName(), Stobj_UutResponse.ActualGlobalIndex));
                                    }
                                    else
                                    {
                                        StDPIsource.UpdateTestResult(TestResult.Fail);
                                        StDPIsource.UpdateTestDesc(string.Format("[FAIL] UUT is a {0} and it sent {1} at the protocol index {2}", ModuleHelper.DUTType.DeclaredName(), Stobj_UutResponse.msgType.DeclaredName(), Stobj_UutResponse.ActualGlobalIndex));
                                    }
                                }
                                else if (ModuleHelper.DUTType == USBPDDeviceType.PDDFP)
                                {
                                    // Example: a DFP in a PD 2.0 mode that replies Wait fails #3;
                                    // the same reply in a PD 3.0 mode passes.
                                    if (rev == PD_Spec_Revision.PD2_0)
                                    {
                                        retryCount = PDSpecLimits.nRetryCount_2_0;
                                        if (Stobj_UutResponse.msgType == MsgType.REJECT_4)
                                        {
                                            StDPIsource.UpdateTestResult(TestResult.Pass);
                                            StDPIsource.UpdateTestDesc(string.Format("UUT is a {0} and it sent {1} message at the protocol index {2}", ModuleHelper.DUTType.DeclaredName(), Stobj_UutResponse.msgType.DeclaredName(), Stobj_UutResponse.ActualGlobalIndex));
                                        }
                                        else
                                        {
                                            StDPIsource.UpdateTestResult(TestResult.Fail);
                                            StDPIsource.UpdateTestDesc(string.Format("[FAIL] UUT is a {0} and it sent {1} at the protocol index {2}", ModuleHelper.DUTType.DeclaredName(), Stobj_UutResponse.msgType.DeclaredName(), Stobj_UutResponse.ActualGlobalIndex));
                                        }
                                    }
                                    else
                                    {
                                        retryCount = PDSpecLimits.nRetryCount_3_0;
                                        if (Stobj_UutResponse.msgType == MsgType.WAIT_12)
                                        {
                                            StDPIsource.UpdateTestResult(TestResult.Pass);
                                            StDPIsource.UpdateTestDesc(string.Format("UUT is a {0} and it sent {1} message at the protocol index {2}", ModuleHelper.DUTType.DeclaredName(), Stobj_UutResponse.msgType.DeclaredName(), Stobj_UutResponse.ActualGlobalIndex));
                                        }
                                        else
                                        {
                                            StDPIsource.UpdateTestResult(TestResult.Fail);
                                            StDPIsource.UpdateTestDesc(string.Format("[FAIL] UUT is a {0} and it sent {1} at the protocol index {2}", ModuleHelper.DUTType.DeclaredName(), Stobj_UutResponse.msgType.DeclaredName(), Stobj_UutResponse.ActualGlobalIndex));
                                        }
                                    }

                                }
                            }
                            else
                            {
                                // Sink-role condition: any unit must reply with Sink_Capabilities
                                // to pass #2, whatever its device type.
                                if (Stobj_UutResponse.msgType == MsgType.SNK_CAP_8)
                                {
                                    StDPIsink.UpdateTestResult(TestResult.Pass);
                                    StDPIsink.UpdateTestDesc(string.Format("UUT is a {0} and it sent {1} message at the protocol index {2}", ModuleHelper.DUTType.DeclaredName(), Stobj_UutResponse.msgType.DeclaredName(), Stobj_UutResponse.ActualGlobalIndex));
                                }
                                else
                                {
                                    StDPIsink.UpdateTestResult(TestResult.Fail);
                                    StDPIsink.UpdateTestDesc(string.Format("[FAIL] UUT is a {0} and it sent {1} at the protocol index {2}", ModuleHelper.DUTType.DeclaredName(), Stobj_UutResponse.msgType.DeclaredName(), Stobj_UutResponse.ActualGlobalIndex));
                                }
                            }

                            // #2 is added only on this accepted-reply path; #3 is added below on
                            // every path where the tester message was found.
                            result.AddTest(StDPIsink);
                            //Get Current AMS

                            ValidateMessageID(seqGetSNKCap, objCurrentIterationDetails, result, out bool IsMessageIDSet, out AtomicMessageSequence currentAms);
                            // ValidateMessageID must run first. It reports whether the tester's
                            // resent message reached MessageID 0 and which sequence carries it,
                            // and that sequence anchors the soft-reset checks. true requests the
                            // Source_Capabilities follow-up used for non-cable units.
                            ValidateSoftResetResponse(result, objCurrentIterationDetails, StSoftReset, IsMessageIDSet, currentAms, true);
                        }
                        else
                        {
                            StDPIsource.UpdateTestResult(TestResult.Fail);
                            StDPIsource.UpdateTestDesc("UUT initiated " + Stobj_UutResponse.msgType.DeclaredName() + " for Get_Sink_Capability message at protocol index " + Stobj_UutResponse.ActualGlobalIndex);
                        }

                    }
                    else
                    {
                        // No reply at all fails the source-role result, and the sink-role result
                        // is not added in this case.
                        StDPIsource.UpdateTestResult(TestResult.Fail);
                        StDPIsource.UpdateTestDesc(string.Format("UUT failed to respond for {0} message at protocol index {1}", MsgType.GET_SNK_CAP_18.DeclaredName(), objGetSnkCap.ActualGlobalIndex));
                    }

                    result.AddTest(StDPIsource);
                }
                else
                {
                    // The tester's Get_Sink_Cap is not in the list, so the parent is aborted and
                    // none of #2, #3 or #4 is added.
                    result.UpdateTestResult(TestResult.Abort);
                    result.UpdateTestDesc(string.Format("Tester failed to initiate {0} message", MsgType.GET_SNK_CAP_18.DeclaredName()));
                }
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
        }


        /// <summary>
        /// Checks the UUT's answer to the tester's soft reset, starting from the sequence in which
        /// the tester's resent message reached MessageID 0. The soft-reset message is taken from
        /// the first element of the next sequence, and its gap from the previous GoodCRC is
        /// checked. The UUT's following message must then be Accept with MessageID 0. Results #4,
        /// #5, #6, #8 and #9 are preset to Pass; #4 is added only when the message ID was set, and
        /// #5, #6, #8 and #9 are added only by ValidateSourceCapMessage.
        /// </summary>
        public void ValidateSoftResetResponse(PDTestResult result, CurrentIterationDetails objCurrentIterationDetails, TestCaseHelper.PDTestResult st4softReset, bool IsMessageIDSet, AtomicMessageSequence currentAms, bool IsSource_Sink)
        {
            try
            {
                List<PDMessage> msglist = objCurrentIterationDetails.msgList;
                TestCaseHelper.PDTestResult STCabSendingReq = new TestCaseHelper.PDTestResult("UUT Request message check", "TEST.PD.PROT.ALL.3#5");
                TestCaseHelper.PDTestResult StDPIsource = new TestCaseHelper.PDTestResult("Source Capabilities message validation", "TEST.PD.PROT.ALL.3#6");
                TestCaseHelper.PDTestResult StDPIsink = new TestCaseHelper.PDTestResult("GetSinkCap response Source UUT", "TEST.PD.PROT.ALL.3#8");
                TestCaseHelper.PDTestResult StDPIsourceSnkCap = new TestCaseHelper.PDTestResult("GetSinkCap response Source UUT", "TEST.PD.PROT.ALL.3#9");


                if (IsMessageIDSet && currentAms != null)
                {
                    objCurrentIterationDetails.UpdateEachTestResult(TestResult.Pass, new PDTestResult[] { st4softReset, STCabSendingReq, StDPIsource, StDPIsink, StDPIsourceSnkCap });


                    // The GoodCRC index recorded for element 1 of the current sequence is the
                    // reference point for the timing check below.
                    int stIndsoftReset = currentAms.ExpAMS.AmsElement[1].GoodCRCInd;
                    PDMessage objsoftReset = m_ObjConfHelp.StrmServ.ObjCClinestreamer_PortA.GetMessageFromTotallist(stIndsoftReset);
                    if (objsoftReset != null)
                    {
                        // GetNextAMSIndex returns -1 when no sequence follows. In that case no
                        // further checks run and #4 is added with its preset Pass.
                        int iNextAmsIndex = objCurrentIterationDetails.GetNextAMSIndex(currentAms.AmsIndex);
                        if (iNextAmsIndex != -1)
                        {
                            AtomicMessageSequence nextAMS = objCurrentIterationDetails.amsList[iNextAmsIndex];
                            int stIndSnkCapReq1 = nextAMS.ExpAMS.AmsElement[0].ObtainedPDMsgIndex;
                            PDMessage objsoftReqsucces = m_ObjConfHelp.StrmServ.ObjCClinestreamer_PortA.GetMessageFromTotallist(stIndSnkCapReq1);
                            // The next sequence must start with the tester's SOP_RESET_11. A
                            // missing or different message aborts the parent and reports the
                            // GoodCRC index.
                            if (objsoftReqsucces != null && objsoftReqsucces.msgType == MsgType.SOP_RESET_11)
                            {

                                // The gap from the GoodCRC's stop time to the soft reset's start
                                // time is scaled by PDSpecLimits.Thousand and compared with
                                // tInterFrameGapMax_us divided by the same constant. Only a gap
                                // strictly larger than that value lets the checks continue; an
                                // equal or smaller gap aborts the parent result.
                                double dsoftRestGoodCrcTime = (objsoftReqsucces.dStartTime - objsoftReset.dStopTime) * PDSpecLimits.Thousand;
                                if (dsoftRestGoodCrcTime > PDSpecLimits.tInterFrameGapMax_us / PDSpecLimits.Thousand)
                                {

                                    ValidateMsgSeq param = new ValidateMsgSeq(objsoftReqsucces.msgType, objsoftReqsucces.IsTesterMsg, 0, SOP_TYPE.SOP, objsoftReqsucces.ActualGlobalIndex, MsgTypeSec.PD23);
                                    // param.iPktIndex equals the soft reset's ActualGlobalIndex,
                                    // so the search begins with the message right after it.
                                    PDMessage objreqGdCrctoGetSink = m_ObjPD2Helper.GetPDMsgResponseFromList(msglist, param.iPktIndex + 1, param, out int respIndex, true, true, false);
                                    if (objreqGdCrctoGetSink != null)
                                    {
                                        // Accept counts only when its MessageID is 0. A nonzero
                                        // ID, or any other reply, fails #4 with the same
                                        // description as a missing reply.
                                        if (objreqGdCrctoGetSink.msgType == MsgType.ACCEPT_3 && objreqGdCrctoGetSink.msgID == 0)
                                        {

                                            // The cable path passes false, so for cables the chain
                                            // ends after the Accept check and #5, #6, #8 and #9
                                            // are never added.
                                            if (IsSource_Sink)
                                            {
                                                //source capabilties            
                                                ValidateSourceCapMessage(result, objCurrentIterationDetails, STCabSendingReq, StDPIsource, StDPIsink, StDPIsourceSnkCap, msglist, nextAMS);
                                            }


                                        }
                                        else
                                        {
                                            st4softReset.UpdateTestResult(TestResult.Fail);
                                            st4softReset.UpdateTestDesc(string.Format("DUT failed to send {0} message with MessageID set to 000b", MsgType.ACCEPT_3.DeclaredName()));
                                        }

                                    }
                                    else
                                    {
                                        st4softReset.UpdateTestResult(TestResult.Fail);
                                        st4softReset.UpdateTestDesc(string.Format("DUT failed to send {0} message with MessageID set to 000b", MsgType.ACCEPT_3.DeclaredName()));
                                    }

                                }
                                else
                                {
                                    result.UpdateTestResult(TestResult.Abort);
                                    result.UpdateTestDesc(string.Format("Tester failed to send {0} within tInterframeGap limit.Expected : {1}ms Obtained : {2}ms at packet index: {3}"
                                        , MsgType.SOP_RESET_11.DeclaredName(), PDSpecLimits.tInterFrameGapMax_us * PDSpecLimits.Thousand, dsoftRestGoodCrcTime, objsoftReqsucces.ActualGlobalIndex));
                                }
                            }
                            else
                            {

                                result.UpdateTestResult(TestResult.Abort);
                                result.UpdateTestDesc(string.Format("Tester failed to send {0} at packet index: {1}", MsgType.SOP_RESET_11.DeclaredName(), stIndsoftReset));
                            }
                        }

                    }

                    // #4 is added whenever the message ID was found, whatever the nested checks
                    // decided, including when it still holds its preset Pass.
                    result.AddTest(st4softReset);
                }
                else
                {
                    // No resend reached MessageID 0, or no sequence was found, so the parent is
                    // aborted and #4 is not added.
                    result.UpdateTestResult(TestResult.Abort);
                    result.UpdateTestDesc(string.Format("Tester failed to set MessageID to 000b"));
                }
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
        }


       

        /// <summary>
        /// Checks what follows the Accept for DFP, source, laptop, sink and AV units; other device
        /// types record nothing. Element 2 of the soft-reset sequence supplies the
        /// Source_Capabilities message. Source-role units are timed against the element 1 GoodCRC
        /// (#6), and sink-role units must answer with Request (#5). A second Get_Sink_Cap, found
        /// after the check ID 7 marker, is then judged as #8 (sink role) or #9 (source role). All
        /// four results are added at the end, so any check that did not run keeps its preset.
        /// </summary>
        private void ValidateSourceCapMessage(PDTestResult result, CurrentIterationDetails objCurrentIterationDetails, PDTestResult st5reqCheck, PDTestResult st6sourceCap, PDTestResult st8snkGetSinkCapResp, PDTestResult st9srcGetSinkCapResp, List<PDMessage> msglist, AtomicMessageSequence SoftResetAms)
        {
            //Source Capabilities message validation
            try
            {

                if (ModuleHelper.DUTType == USBPDDeviceType.PDDFP || ModuleHelper.DUTType == USBPDDeviceType.PDSource
               || ModuleHelper.DUTType == USBPDDeviceType.PDLaptop || ModuleHelper.DUTType == USBPDDeviceType.PDSink
               || ModuleHelper.DUTType == USBPDDeviceType.AV_Equipment)
                {
                    
                    // The message found at this index is passed on to ValidateUUTSourceCap or to
                    // ValidateRequest, depending on the role below.
                    int stIndSourceCap = SoftResetAms.ExpAMS.AmsElement[2].ObtainedPDMsgIndex;
                    PDMessage objsourceCapMsg = m_ObjConfHelp.StrmServ.ObjCClinestreamer_PortA.GetMessageFromTotallist(stIndSourceCap);

                    objCurrentIterationDetails.UpdateEachTestResult(TestResult.Pass, new PDTestResult[] { st6sourceCap, st8snkGetSinkCapResp, st9srcGetSinkCapResp });
                    // ExecuteSnkCondition false means the unit plays the source role and must send
                    // Source_Capabilities itself. True means the tester sends them and the unit
                    // must send a Request, which ValidateRequest checks.
                    if (!(m_ObjPD2Helper.ExecuteSnkCondition(currentTestCondition)))
                    {
                        //ST6
                        int stGoogCrcInd = SoftResetAms.ExpAMS.AmsElement[1].GoodCRCInd;
                        PDMessage objGoodCRCMsg = null;
                        // A GoodCRC index of 0 or below is treated as absent and fails #6 without
                        // a timing check.
                        if (stGoogCrcInd > 0)
                        {
                            objGoodCRCMsg = m_ObjConfHelp.StrmServ.ObjCClinestreamer_PortA.GetMessageFromTotallist(stGoogCrcInd);
                            ValidateUUTSourceCap(objsourceCapMsg, st6sourceCap, objGoodCRCMsg);

                        }
                        else
                        {
                            st6sourceCap.UpdateTestResult(TestResult.Fail);
                            st6sourceCap.UpdateTestDesc(string.Format("{0} failed to sent {1} message.", OriginType.DUT.DeclaredName(), MsgType.GOOD_CRC_1.DeclaredName()));
                        }
                    }
                    else
                    {
                        //ST12
                        ValidateRequest(objCurrentIterationDetails, st5reqCheck, SoftResetAms, objsourceCapMsg);
                    }

                    // The check ID 7 marker locates the second Get_Sink_Cap. If the marker or the
                    // following SnkCap_7 sequence is missing, #8 and #9 keep their preset Pass.
                    int checkID = 7;
                    int ObjAmsInd = 0;
                    int rowIndetex;
                    AtomicMessageSequence seqGetSrcCap = m_ObjPD2Helper.FindAMSForCheckID(result, checkID, objCurrentIterationDetails, out rowIndetex, out ObjAmsInd, AMSName.DiscID_3_18);
                    if (seqGetSrcCap != null)
                    {
                        GetDesiredAMS_Param param = new GetDesiredAMS_Param(seqGetSrcCap.AmsIndex, objCurrentIterationDetails.iSPAmsList, AMSName.SnkCap_7, SOP_TYPE.SOP);
                        AtomicMessageSequence seqSRCAP_UUTsource = m_ObjPD2Helper.GetDesiredAMS(param, true, 0, AMSStatus.NotApplicable, false, true, AMSStatus_Secondary.Complete);
                        if (seqSRCAP_UUTsource != null)
                        {
                            int msgIndex = seqSRCAP_UUTsource.ExpAMS.AmsElement[0].ObtainedPDMsgIndex;
                            PDMessage sourceCap = m_ObjConfHelp.StrmServ.ObjCClinestreamer_PortA.GetMessageFromTotallist(msgIndex);
                            // The first element must be the tester's GET_SNK_CAP_18. Anything else
                            // aborts #6 and leaves #8 and #9 at Pass.
                            if (sourceCap.msgType == MsgType.GET_SNK_CAP_18)
                            {
                                ValidateMsgSeq param2 = new ValidateMsgSeq(sourceCap.msgType, sourceCap.IsTesterMsg, 0, SOP_TYPE.SOP, sourceCap.ActualGlobalIndex, MsgTypeSec.PD23);
                                // The reply is searched from the message after the Get_Sink_Cap;
                                // param2.iPktIndex is that message's global index.
                                PDMessage objrespgetSrcCap = m_ObjPD2Helper.GetPDMsgResponseFromList(msglist, param2.iPktIndex + 1, param2, out int respIndex, true, true, false);
                                if (objrespgetSrcCap != null)
                                {
                                    // The source role accepts Sink_Capabilities, Reject or Wait
                                    // for #9; the sink role requires Sink_Capabilities for #8.
                                    // Only the result for the current role changes.
                                    if (!(m_ObjPD2Helper.ExecuteSnkCondition(currentTestCondition)))
                                    {
                                        if (objrespgetSrcCap.msgType == MsgType.SNK_CAP_8 || objrespgetSrcCap.msgType == MsgType.REJECT_4 || objrespgetSrcCap.msgType == MsgType.WAIT_12)
                                        {
                                            st9srcGetSinkCapResp.UpdateTestResult(TestResult.Pass);
                                        }
                                        else
                                        {
                                            st9srcGetSinkCapResp.UpdateTestResult(TestResult.Fail);
                                        }
                                        st9srcGetSinkCapResp.UpdateTestDesc(string.Format("DUT responded with {0} to {1} at protocol index : {2}", objrespgetSrcCap.msgType.DeclaredName(), sourceCap.msgType.DeclaredName(), objrespgetSrcCap.ActualGlobalIndex));
                                    }
                                    else
                                    {
                                        if (objrespgetSrcCap.msgType == MsgType.SNK_CAP_8)
                                        {
                                            st8snkGetSinkCapResp.UpdateTestResult(TestResult.Pass);
                                        }
                                        else
                                        {
                                            st8snkGetSinkCapResp.UpdateTestResult(TestResult.Fail);
                                        }
                                        st8snkGetSinkCapResp.UpdateTestDesc(string.Format("DUT responded with {0} to {1}  at protocol index : {2}", objrespgetSrcCap.msgType.DeclaredName(), sourceCap.msgType.DeclaredName(), objrespgetSrcCap.ActualGlobalIndex));
                                    }


                                }
                                else
                                {
                                    // No reply fails both role results, including the one for the
                                    // role not under test.
                                    st8snkGetSinkCapResp.UpdateTestResult(TestResult.Fail);
                                    st8snkGetSinkCapResp.UpdateTestDesc(string.Format("DUT failed to respond to {0}", sourceCap.msgType.DeclaredName()));

                                    st9srcGetSinkCapResp.UpdateTestResult(TestResult.Fail);
                                    st9srcGetSinkCapResp.UpdateTestDesc(string.Format("DUT failed to respond to {0}", sourceCap.msgType.DeclaredName()));

                                }
                            }
                            else
                            {
                                st6sourceCap.UpdateTestResult(TestResult.Abort);
                                st6sourceCap.UpdateTestDesc(string.Format("Tester failed to send {0} message at protocol index : {1}", MsgType.GET_SNK_CAP_18.DeclaredName(), msgIndex));
                            }
                        }
                    }
                    result.AddTest(st5reqCheck);
                    result.AddTest(st6sourceCap);
                    result.AddTest(st8snkGetSinkCapResp);
                    result.AddTest(st9srcGetSinkCapResp);
                }

            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
        }



        /// <summary>
        /// Source_Capabilities must come first, and element 3 of the soft-reset sequence must then
        /// be a Request sent by the opposite side. objInitiater names that side: when the tester
        /// sent Source_Capabilities the requester is labelled DUT, otherwise Tester. The result
        /// object passed in carries the pass, fail or abort verdict.
        /// </summary>
        private void ValidateRequest(CurrentIterationDetails objCurrentIterationDetails, PDTestResult st8snkGetSinkCapResp, AtomicMessageSequence SoftResetAms, PDMessage sourceCapMsg)
        {
            try
            {
                string objInitiater = sourceCapMsg.IsTesterMsg ? "DUT" : "Tester";
                if (sourceCapMsg.msgType == MsgType.SRC_CAP_7)
                {
                    //ST12                        
                    int stIncapReq = SoftResetAms.ExpAMS.AmsElement[3].ObtainedPDMsgIndex;//4
                    PDMessage ObjSNKReq = m_ObjConfHelp.StrmServ.ObjCClinestreamer_PortA.GetMessageFromTotallist(stIncapReq);
                    // Example: tester-sent Source_Capabilities (IsTesterMsg true) followed by a
                    // UUT Request (false) passes, while a Request from the tester itself fails.
                    if (ObjSNKReq.msgType == MsgType.REQUEST_2 && ObjSNKReq.IsTesterMsg != sourceCapMsg.IsTesterMsg)
                    {
                        st8snkGetSinkCapResp.UpdateTestResult(TestResult.Pass);
                        st8snkGetSinkCapResp.UpdateTestDesc(string.Format("{0} sent {1} message at protocol index: {2}", objInitiater, ObjSNKReq.msgType.DeclaredName(), ObjSNKReq.ActualGlobalIndex));
                    }
                    else
                    {
                        st8snkGetSinkCapResp.UpdateTestResult(TestResult.Fail);
                        st8snkGetSinkCapResp.UpdateTestDesc(string.Format("{0} failed to respond with {1} message at protocol index: {2}", objInitiater, MsgType.REQUEST_2.DeclaredName(), ObjSNKReq.ActualGlobalIndex));
                    }
                }
                else
                {
                    // A first message other than Source_Capabilities is treated as a tester
                    // failure and aborts the result.
                    st8snkGetSinkCapResp.UpdateTestResult(TestResult.Abort);
                    st8snkGetSinkCapResp.UpdateTestDesc(string.Format("Tester failed to send {0} at protocol index: {1}", sourceCapMsg.msgType.DeclaredName(), sourceCapMsg.ActualGlobalIndex));

                }
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
        }


        /// <summary>
        /// Requires a Source_Capabilities sent by the UUT. It measures from the GoodCRC's stop time
        /// to the Source_Capabilities' start time, scaled by PDSpecLimits.Thousand, and compares
        /// that with tFirstSourceCap_Max scaled the same way. Reaching the limit exactly still
        /// passes; exceeding it fails, with the measured time in the description.
        /// </summary>
        private void ValidateUUTSourceCap(PDMessage sourceCapMsg, PDTestResult st6sourceCap, PDMessage goodCRCMsg)
        {
            try
            {
                // A missing message, a different type, or one sent by the tester all fail the
                // check here.
                if (sourceCapMsg != null && sourceCapMsg.msgType == MsgType.SRC_CAP_7 && sourceCapMsg.IsTesterMsg == false)
                {
                    double dTime = (sourceCapMsg.dStartTime - goodCRCMsg.dStopTime) * PDSpecLimits.Thousand;
                    if (dTime <= PDSpecLimits.tFirstSourceCap_Max * PDSpecLimits.Thousand)
                    {
                        st6sourceCap.UpdateTestResult(TestResult.Pass);
                        st6sourceCap.UpdateTestDesc(string.Format("{0} message at protocol index: {1} received within the {2}ms"
                            , sourceCapMsg.msgType.DeclaredName(), sourceCapMsg.ActualGlobalIndex, PDSpecLimits.tFirstSourceCap_Max * PDSpecLimits.Thousand));
                    }
                    else
                    {
                        st6sourceCap.UpdateTestResult(TestResult.Fail);
                        st6sourceCap.UpdateTestDesc(string.Format("{0} message at protocol index: {1} didn't receive within the {2}ms.Obtained time is {3}ms"
                            , sourceCapMsg.msgType.DeclaredName(), sourceCapMsg.ActualGlobalIndex, PDSpecLimits.tFirstSourceCap_Max * PDSpecLimits.Thousand, dTime));
                    }

                }
                else
                {
                    st6sourceCap.UpdateTestResult(TestResult.Fail);
                    st6sourceCap.UpdateTestDesc(string.Format("DUT failed to send {0} at protocol index: {1}", sourceCapMsg.msgType.DeclaredName(), sourceCapMsg.ActualGlobalIndex));
                }
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
        }



        /// <summary>
        /// Walks the sequences between the given one and the check ID 7 marker to find where the
        /// tester resent its message with MessageID 0. The out values default to the given sequence
        /// and false, and keep those defaults if no match is found or an exception is logged. A
        /// match sets currentAms to the matching sequence and IsMessageIDSet to true. If a
        /// different tester message or a reset comes first, the parent result is aborted.
        /// </summary>
        private void ValidateMessageID(AtomicMessageSequence seqGetSNKCap, CurrentIterationDetails objCurrentIterationDetails, PDTestResult result, out bool IsMessageIDSet, out AtomicMessageSequence currentAms)
        {
            currentAms = seqGetSNKCap;
            IsMessageIDSet = false;
            try
            {

                // The resent message is Get_Sink_Cap when ExecuteOnTestCondition is true and a
                // vendor-defined message otherwise, matching the two chains in
                // Validation_FW_Implemented_Config.
                MsgType resendMsg = MsgType.GET_SNK_CAP_18;
                if (!(m_ObjPD2Helper.ExecuteOnTestCondition(currentTestCondition)))
                    resendMsg = MsgType.VENDOR_DEFINE_15;

                int checkID = 7;

               
                // Keeps only messages whose global index lies inside this mode's message range,
                // both ends inclusive.
                List<PDMessage> msglist = objCurrentIterationDetails.msgList.FindAll(x => x.ActualGlobalIndex >= objCurrentIterationDetails.iStMsgList && x.ActualGlobalIndex <= objCurrentIterationDetails.iSpMsgList);

                // The marker is a tester command of type AP_BRIVATRA_CMD_59 whose secondary type
                // equals 179 and whose msgID carries the check ID.
                PDMessage grupcheckID = msglist.Find(x => x.msgType == MsgType.AP_BRIVATRA_CMD_59 && (int)x.msgTypeSec == 179 && x.msgID == checkID);
                // Candidate sequences start at or after the given sequence and end at or before
                // the marker. Example: with the given sequence at 120 and the marker at 180, a
                // sequence spanning 150 to 160 is kept and one spanning 170 to 190 is dropped.
                List<AtomicMessageSequence> amsList = objCurrentIterationDetails.amsList.FindAll(x => x.GlobalStIndex >= seqGetSNKCap.GlobalStIndex && x.GlobalSpIndex <= grupcheckID.ActualGlobalIndex);

                foreach (AtomicMessageSequence ams in amsList)
                {
                    int index = ams.ExpAMS.AmsElement[0].ObtainedPDMsgIndex;

                    // msgList is indexed by ObtainedPDMsgIndex directly, so this relies on list
                    // positions matching message indices.
                    PDMessage objPDMsg = objCurrentIterationDetails.msgList[index];
                    // A tester resend with a nonzero MessageID is passed over, so the walk
                    // continues through IDs such as 3, 4 and 5 until one with ID 0 appears.
                    if (objPDMsg.msgType == resendMsg && objPDMsg.IsTesterMsg)
                    {
                        if (objPDMsg.msgID == 0)
                        {
                            currentAms = ams;
                            IsMessageIDSet = true;
                            break;
                        }

                    }
                    else if (objPDMsg.IsTesterMsg || objPDMsg.msgType == MsgType.SOP_RESET_11 || objPDMsg.msgType == MsgType.HARD_RESET)
                    {
                        // Any other tester message, or a SOP_RESET_11 or Hard Reset from either
                        // side, ends the walk before ID 0 is reached and aborts the parent. UUT
                        // messages of other types are skipped.
                        result.UpdateTestResult(TestResult.Abort);
                        result.UpdateTestDesc(string.Format("{0} failed to resend {1} until the MessageID is 0", OriginType.UUT.DeclaredName(), MsgType.GET_SNK_CAP_18.DeclaredName()));
                        break;
                    }
                }
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
        }

        /// <summary>
        /// Compares up to retryCount messages after packetIndex with the message at packetIndex.
        /// The result starts at Pass and is added on every non-throwing run where packetIndex is
        /// inside the list. A GoodCRC from the tester aborts; a different UUT message that is an
        /// encoded packet fails. A different UUT message of any other category raises retryCount by
        /// one, which extends the loop because the loop reads its bound on every pass.
        /// </summary>
        private void ValidateMessageRetransmit(PDTestResult result, int packetIndex, int retryCount, CurrentIterationDetails objCurrentIterationDetails, PDTestResult st5_uutRetransmit)
        {
            List<PDMessage> msglist = objCurrentIterationDetails.msgList;
            try
            {
                if (packetIndex < msglist.Count)
                {
                    st5_uutRetransmit.UpdateTestResult(TestResult.Pass);

                    // Example: with retryCount 3 and one non-encoded mismatching UUT message at
                    // offset 2, the bound rises to 4, so offsets 1 to 4 are examined.
                    for (int packet2Count = 1; packet2Count <= retryCount; packet2Count++)
                    {
                        // Offsets come from msglist, while the reference message comes from the
                        // total list. msglist[packetIndex + offset] must exist for every offset
                        // examined.
                        PDMessage objPDPacket2 = msglist[packetIndex + packet2Count];
                        PDMessage objPDPacket1 = m_ObjConfHelp.StrmServ.ObjCClinestreamer_PortA.GetMessageFromTotallist(packetIndex);

                        if (objPDPacket1 != null)
                        {
                            // Later findings overwrite earlier ones, so the last matching offset
                            // decides the recorded result and description.
                            if (objPDPacket2.IsTesterMsg && (objPDPacket2.msgType == MsgType.GOOD_CRC_1))
                            {
                                st5_uutRetransmit.UpdateTestResult(TestResult.Abort);
                                st5_uutRetransmit.UpdateTestDesc(string.Format("Tester sent {0} at the protocol index {1}", objPDPacket2.msgType.DeclaredName(), objPDPacket2.ActualGlobalIndex));
                            }
                            else if (!(objPDPacket2.IsTesterMsg) && (objPDPacket2.msgType != objPDPacket1.msgType))
                            {
                                if (objPDPacket2.m_MsgCategory == MsgCatagory.EncPacket)
                                {
                                    st5_uutRetransmit.UpdateTestResult(TestResult.Fail);
                                    st5_uutRetransmit.UpdateTestDesc(string.Format("UUT failed to retransmit the message at the protocol index {0}", objPDPacket2.ActualGlobalIndex));
                                }
                                else
                                {
                                    retryCount++;
                                }
                            }
                        }
                    }

                    result.AddTest(st5_uutRetransmit);

                }

            }

            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
        }
        //To verify Response after Sotware Reset
        private void ValidateSoftResetResponse(List<PDMessage> msglist, AtomicMessageSequence softResetAms, CurrentIterationDetails objCurrentIterationDetails, int stInd, PDTestResult st8_10_SourceCapCheck, bool isTstrMsg, bool bIsFirstGetsnkcap)
        {
            // Element 2 of the soft-reset sequence is the message the UUT answered, and element 3
            // must be a Request sent by the side given in isTstrMsg. If element 2 is not found,
            // nothing is recorded.
            try
            {
                int stIndGoodCrc1 = softResetAms.ExpAMS.AmsElement[2].ObtainedPDMsgIndex;//2
                PDMessage ObjPDGoodCrc1 = m_ObjConfHelp.StrmServ.ObjCClinestreamer_PortA.GetMessageFromTotallist(stIndGoodCrc1);

                if (ObjPDGoodCrc1 != null)
                {
                    int stIndSrcAcceptReq2 = softResetAms.ExpAMS.AmsElement[3].ObtainedPDMsgIndex;//3
                    PDMessage ObjPDReqAccept = m_ObjConfHelp.StrmServ.ObjCClinestreamer_PortA.GetMessageFromTotallist(stIndSrcAcceptReq2);

                    if (ObjPDReqAccept != null)
                    {
                        // Example: isTstrMsg false expects the UUT to send the Request, so a
                        // tester Request or any other type fails.
                        if (ObjPDReqAccept.msgType == MsgType.REQUEST_2 && ObjPDReqAccept.IsTesterMsg == isTstrMsg)
                        {
                            st8_10_SourceCapCheck.UpdateTestResult(TestResult.Pass);
                            st8_10_SourceCapCheck.UpdateTestDesc(string.Format("DUT sent {0} message as response for {1} message"
                                , ObjPDReqAccept.msgType.DeclaredName(), ObjPDGoodCrc1.msgType.DeclaredName()));
                        }
                        else
                        {
                            st8_10_SourceCapCheck.UpdateTestResult(TestResult.Fail);
                            st8_10_SourceCapCheck.UpdateTestDesc(string.Format("DUT sent {0} message instead of {1} message"
                                , ObjPDReqAccept.msgType.DeclaredName(), MsgType.REQUEST_2.DeclaredName()));
                        }


                    }
                    else
                    {
                        // A missing element 3 fails the check, and the description names element
                        // 2's type and index.
                        st8_10_SourceCapCheck.UpdateTestResult(TestResult.Fail);
                        st8_10_SourceCapCheck.UpdateTestDesc(string.Format("DUT failed to initiate {0} message after {1} at protocol index : {2}"
                            , MsgType.REQUEST_2.DeclaredName(), ObjPDGoodCrc1.msgType.DeclaredName(), ObjPDGoodCrc1.ActualGlobalIndex));
                    }
                }




            }

            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
        }

        //To verify Cable UUT response after Discorver Id message
        private void ValidateCableUUTresponse(PDTestResult result, int stInd, bool bIsFirstDiscId, CurrentIterationDetails objCurrentIterationData)
        {
            // The first Discover Identity reports under IDs 1 and 4, the second under 6 and 9: one
            // result for the response and one for retransmission.
            string strTestCaseID = "1";

            string strTestCaseIdRetransmit = "4";
            if (!bIsFirstDiscId)
            {
                strTestCaseID = "6";
                strTestCaseIdRetransmit = "9";
            }

            TestCaseHelper.PDTestResult StDiscIdCkUutCblReplyESr15 = new TestCaseHelper.PDTestResult("Discover ID response check", "TEST.PD.PROT.ALL.3#" + strTestCaseID);
            TestCaseHelper.PDTestResult stUUTReTransmit = new TestCaseHelper.PDTestResult("UUT Retransmission check", "TEST.PD.PROT.ALL.3#" + strTestCaseIdRetransmit);



            try
            {
                // stInd is a position in msgList, and the message there is taken as the tester's
                // Discover Identity.
                PDMessage objDiscIdCblUutMsg = objCurrentIterationData.msgList[stInd];

                ValidateMsgSeq param = new ValidateMsgSeq(VDM_CMD.DISCOVER_ID_17, true, 0, SOP_TYPE.SOP_PRIME);

                if (objDiscIdCblUutMsg != null)
                {
                    // The reply is searched on SOP' from the message after the Discover Identity.
                    PDMessage objCblUutResp = m_ObjPD2Helper.objHelper.GetPDMsgResponseFromList(objCurrentIterationData.msgList, objDiscIdCblUutMsg.ActualGlobalIndex + 1, param, out int respIndex, true, true);
                    if (objCblUutResp != null)
                    {
                        // Only an ACK passes; any other command type fails.
                        if (objCblUutResp.vdmCmdType == VDM_CMD_Type.VDM_ACK)
                            StDiscIdCkUutCblReplyESr15.UpdateTestResult(TestResult.Pass);
                        else
                            StDiscIdCkUutCblReplyESr15.UpdateTestResult(TestResult.Fail);

                        StDiscIdCkUutCblReplyESr15.UpdateTestDesc(string.Format("UUT responded with {0} message at protocol index {1}", objCblUutResp.vdmCmdType.DeclaredName(), objDiscIdCblUutMsg.ActualGlobalIndex));

                        ValidateMsgSeq param1 = new ValidateMsgSeq(VDM_CMD.DISCOVER_ID_17, VDM_CMD_Type.VDM_ACK, false, 0, SOP_TYPE.SOP_PRIME, objCblUutResp.ActualGlobalIndex, MsgType.GOOD_CRC_SOP_PRIME);

                        // Searches for a repeated Discover Identity ACK, starting two messages
                        // after the UUT's ACK. When respIndex1 is -1, the returned message is
                        // inspected: a repeated ACK fails the retransmission check, and any other
                        // message leaves it untouched. Any other value of respIndex1 aborts the
                        // check and reports that index as where the tester sent GoodCRC.
                        PDMessage retransmitDiscIdAck = m_ObjPD2Helper.GetPDMsgResponseFromList(objCurrentIterationData.msgList, objCblUutResp.ActualGlobalIndex + 2, param1, out int respIndex1, false, true, false);
                        if (respIndex1 == -1)
                        {
                            if (retransmitDiscIdAck.vdmCmd == VDM_CMD.DISCOVER_ID_17 && retransmitDiscIdAck.vdmCmdType == VDM_CMD_Type.VDM_ACK)
                            {
                                stUUTReTransmit.UpdateTestResult(TestResult.Fail);
                                stUUTReTransmit.UpdateTestDesc(string.Format("UUT responded with {0} message at protocol index {1}", retransmitDiscIdAck.vdmCmdType.DeclaredName(), retransmitDiscIdAck.ActualGlobalIndex));
                            }


                        }
                        else
                        {
                            stUUTReTransmit.UpdateTestResult(TestResult.Abort);
                            stUUTReTransmit.UpdateTestDesc(string.Format("Tester sent GoodCRC at protocol index#{0}", respIndex1));

                        }

                    }
                    else
                    {
                        StDiscIdCkUutCblReplyESr15.UpdateTestResult(TestResult.Fail);
                        StDiscIdCkUutCblReplyESr15.UpdateTestDesc(string.Format("UUT failed to respond for Discover Identity message"));
                    }

                }
                else
                {
                    // Without the tester's message, both results are aborted.
                    StDiscIdCkUutCblReplyESr15.UpdateTestResult(TestResult.Abort);
                    StDiscIdCkUutCblReplyESr15.UpdateTestDesc(string.Format("Tester failed to initiate Discover ID message"));


                    stUUTReTransmit.UpdateTestResult(TestResult.Abort);
                    stUUTReTransmit.UpdateTestDesc(string.Format("Tester failed to initiate Discover ID message"));
                }
                // Both results are added on every path that does not throw.
                result.AddTest(StDiscIdCkUutCblReplyESr15);
                result.AddTest(stUUTReTransmit);
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
        }





        /// <summary>
        /// Validates the UUT's reply to a tester Discover Identity on SOP', reporting #1 for the
        /// first and #7 for the second. After a first ACK it continues with the message-ID and
        /// soft-reset checks under #4, with no Source_Capabilities follow-up.
        /// </summary>
        private void ValidateCableUUTresp(PDTestResult result, CurrentIterationDetails objCurrentIterationData, AtomicMessageSequence seqDiscId, bool bIsFirstGetsnkcap)
        {


            string strTestCaseID = "1";
            if (!bIsFirstGetsnkcap)
            {
                strTestCaseID = "7";
            }

            TestCaseHelper.PDTestResult StDiscIdCkUutCblReplyESr15 = new TestCaseHelper.PDTestResult("Discover ID response check", "TEST.PD.PROT.ALL.3#" + strTestCaseID);
            TestCaseHelper.PDTestResult stsoftReset = new TestCaseHelper.PDTestResult("Soft Reset message validation", "TEST.PD.PROT.ALL.3#4");



            try
            {
                // Element 0 gives the tester's Discover Identity index, which is used as a msgList
                // position.
                int stIndDisc = seqDiscId.ExpAMS.AmsElement[0].ObtainedPDMsgIndex;
                PDMessage objDiscId = objCurrentIterationData.msgList[stIndDisc];
                if (objDiscId != null)
                {
                    ValidateMsgSeq param = new ValidateMsgSeq(VDM_CMD.DISCOVER_ID_17, true, 0, SOP_TYPE.SOP_PRIME);
                    PDMessage ObjDiscIdResp = m_ObjPD2Helper.objHelper.GetPDMsgResponseFromList(objCurrentIterationData.msgList, objDiscId.ActualGlobalIndex + 1, param, out int respIndex,true,true);
                    if (ObjDiscIdResp != null)
                    {
                        // Any reply first sets Pass; a reply that is not an ACK is then changed to
                        // Fail below.
                        StDiscIdCkUutCblReplyESr15.UpdateTestResult(TestResult.Pass);
                        StDiscIdCkUutCblReplyESr15.UpdateTestDesc(string.Format("UUT responded with {0} for {1} message at protocol index: {2}", ObjDiscIdResp.msgType.DeclaredName(), VDM_CMD.DISCOVER_ID_17.DeclaredName(), ObjDiscIdResp.ActualGlobalIndex));

                        if (ObjDiscIdResp.vdmCmdType == VDM_CMD_Type.VDM_ACK)
                        {
                            // Only the first Discover Identity runs the soft-reset chain. Passing
                            // false stops ValidateSoftResetResponse from calling
                            // ValidateSourceCapMessage.
                            if (bIsFirstGetsnkcap)
                            {
                                ValidateMessageID(seqDiscId, objCurrentIterationData, result, out bool IsMessageIDSet, out AtomicMessageSequence currentAms);
                                ValidateSoftResetResponse(result, objCurrentIterationData, stsoftReset, IsMessageIDSet, currentAms, false);
                            }

                        }
                        else
                        {
                            StDiscIdCkUutCblReplyESr15.UpdateTestResult(TestResult.Fail);
                            StDiscIdCkUutCblReplyESr15.UpdateTestDesc(string.Format("UUT responded with {0} message at protocol index {1}", ObjDiscIdResp.vdmCmdType.DeclaredName(), objDiscId.ActualGlobalIndex));
                        }

                    }
                    else
                    {
                        StDiscIdCkUutCblReplyESr15.UpdateTestResult(TestResult.Fail);
                        StDiscIdCkUutCblReplyESr15.UpdateTestDesc(string.Format("UUT failed to respond for Discover Identity message at protocol index {0}", objDiscId.ActualGlobalIndex));
                    }

                }
                else
                {
                    // A missing tester message aborts the parent result. The description goes to
                    // the sub-result, which is still added below.
                    result.UpdateTestResult(TestResult.Abort);
                    StDiscIdCkUutCblReplyESr15.UpdateTestDesc(string.Format("Tester failed to initiate Discover ID message"));
                }
                // The response result is added on every path. #4 is added inside
                // ValidateSoftResetResponse when the message ID was set.
                result.AddTest(StDiscIdCkUutCblReplyESr15);
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
        }

        /// <summary>
        /// Judges the UUT's reply to the tester's Get_Sink_Cap, found from stInd in the total list.
        /// Sink-type units report under #2 (or #8 for a later request), source-type units under #3
        /// (or #9). Units of other types add nothing. A missing reply or missing tester message is
        /// recorded on the sink result.
        /// </summary>
        private void ValidateNonCableUUTResponse(bool bIsFirstGetSnkCap, int stInd, PDTestResult result, PD_Spec_Revision rev)
        {
            try
            {
                string strSinkTestCaseID = "2";
                string strSourceTestCaseID = "3";
                if (!bIsFirstGetSnkCap)
                {
                    strSinkTestCaseID = "8";
                    strSourceTestCaseID = "9";
                }
                PDTestResult stGetSnkCapSinkUUT = new PDTestResult("Get Sink Cap response check - UUT as Sink", "TEST.PD.PROT.ALL.3#" + strSinkTestCaseID);
                PDTestResult stGetSnkCapSourceUUT = new PDTestResult("Get Sink Cap response check - UUT as Source", "TEST.PD.PROT.ALL.3#" + strSourceTestCaseID);

                List<PDMessage> AllListMsg = m_ObjConfHelp.StrmServ.ObjCClinestreamer_PortA.TotalmsgList;
                ValidateMsgSeq param = new ValidateMsgSeq(MsgType.GET_SNK_CAP_18, true, 0, SOP_TYPE.SOP, 0, MsgTypeSec.PD23);
                // The lookup starts from stInd in the whole captured list rather than in a
                // per-mode slice.
                PDMessage objGetSnkCapTSTR = m_ObjPD2Helper.objHelper.GetPDMsgFromList(AllListMsg, param, stInd, false);
                if (objGetSnkCapTSTR != null)
                {
                    PDMessage objUutResp = m_ObjPD2Helper.objHelper.GetPDMsgResponseFromList(AllListMsg, objGetSnkCapTSTR.ActualGlobalIndex + 1, param, out int respIndex, true, true);
                    if (objUutResp != null)
                    {
                        // Laptop, sink and AV units must reply with Sink_Capabilities.
                        if (ModuleHelper.DUTType == USBPDDeviceType.PDLaptop || ModuleHelper.DUTType == USBPDDeviceType.PDSink || ModuleHelper.DUTType == USBPDDeviceType.AV_Equipment)
                        {
                            if (objUutResp.msgType == MsgType.SNK_CAP_8)
                                stGetSnkCapSinkUUT.UpdateTestResult(TestResult.Pass);
                            else
                                stGetSnkCapSinkUUT.UpdateTestResult(TestResult.Fail);

                            stGetSnkCapSinkUUT.UpdateTestDesc(string.Format("UUT initiated {0} for tester initited {1}", objUutResp.msgType.DeclaredName(), objGetSnkCapTSTR.msgType.DeclaredName()));
                            result.AddTest(stGetSnkCapSinkUUT);
                        }
                        else if (ModuleHelper.DUTType == USBPDDeviceType.PDDFP || ModuleHelper.DUTType == USBPDDeviceType.PDSource)
                        {
                            // DFP and source units may reply with Sink_Capabilities, Wait or
                            // Reject, except that Reject fails under PD 3.0. Example: Reject under
                            // PD 2.0 passes, Reject under PD 3.0 fails, and Wait under PD 3.0
                            // passes.
                            if (objUutResp.msgType == MsgType.SNK_CAP_8 || objUutResp.msgType == MsgType.WAIT_12 || objUutResp.msgType == MsgType.REJECT_4)
                            {
                                if (rev == PD_Spec_Revision.PD3_0)
                                {
                                    if (objUutResp.msgType == MsgType.REJECT_4)
                                        stGetSnkCapSourceUUT.UpdateTestResult(TestResult.Fail);
                                    else
                                        stGetSnkCapSourceUUT.UpdateTestResult(TestResult.Pass);
                                }
                                else
                                {
                                    stGetSnkCapSourceUUT.UpdateTestResult(TestResult.Pass);
                                }
                                stGetSnkCapSourceUUT.UpdateTestDesc(string.Format("UUT initiated {0} for {1} message at protocol index:{2}", objUutResp.msgType.DeclaredName(), objGetSnkCapTSTR.msgType.DeclaredName(), objUutResp.ActualGlobalIndex));
                            }
                            else
                            {
                                stGetSnkCapSourceUUT.UpdateTestResult(TestResult.Fail);
                                stGetSnkCapSourceUUT.UpdateTestDesc("UUT initiated " + objUutResp.msgType.DeclaredName() + " for Get_Sink_Capability message at protocol index:" + objUutResp.ActualGlobalIndex);
                            }
                            result.AddTest(stGetSnkCapSourceUUT);
                        }
                    }
                    else
                    {
                        // A missing reply is recorded on the sink result even for source-type
                        // units.
                        stGetSnkCapSinkUUT.UpdateTestResult(TestResult.Fail);
                        stGetSnkCapSinkUUT.UpdateTestDesc("UUT failed to respond for Get_Sink_Cap at protocol index " + objGetSnkCapTSTR.ActualGlobalIndex);
                        result.AddTest(stGetSnkCapSinkUUT);
                    }
                }
                else
                {
                    stGetSnkCapSinkUUT.UpdateTestResult(TestResult.Abort);
                    stGetSnkCapSinkUUT.UpdateTestDesc("Tester failed to initiate Get_Sink_Cap message");
                    result.AddTest(stGetSnkCapSinkUUT);
                }
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
        }

        /// <summary>
        /// Checks the UUT's answer to a tester soft reset found from msgInd. #4 needs an Accept
        /// from the UUT. After that, sink-type units need the Source_Capabilities and Request
        /// exchange (#5), and DFP or source units need their own Source_Capabilities (#6). The
        /// Accept and Source_Capabilities lookups each start again from msgInd rather than from the
        /// previous message.
        /// </summary>
        private void ValidateSoftResetresponse(int msgInd, PDTestResult result, SOP_TYPE sopType = SOP_TYPE.SOP)
        {
            try
            {
                PDTestResult stSoftReset = new PDTestResult("SoftReset response check", "TEST.PD.PROT.ALL.3#4");
                PDTestResult stDPSinkUUT = new PDTestResult("Request Message check for Sink UUT", "TEST.PD.PROT.ALL.3#5");
                PDTestResult stDPSourceUUT = new PDTestResult("Source Capabilities response check for Source UUT", "TEST.PD.PROT.ALL.3#6");



                List<PDMessage> AllListMsg = m_ObjConfHelp.StrmServ.ObjCClinestreamer_PortA.TotalmsgList;
                ValidateMsgSeq param = new ValidateMsgSeq(MsgType.SOP_RESET_11, true, 0, sopType, 0);
                // Searches the total captured list, starting at msgInd, for a tester SOP_RESET_11
                // on the given SOP type.
                PDMessage Stobj_SoftResetTSTR = m_ObjPD2Helper.objHelper.Get_PDMessage(AllListMsg, param, SOP_TYPE.SOP, null, msgInd);

                if (Stobj_SoftResetTSTR != null)
                {
                    bool IsTester = false;

                    // IsTester is true when the soft reset carried the Source power role. It then
                    // serves as the expected sender of Source_Capabilities, and the Request must
                    // come from the other side.
                    if (Stobj_SoftResetTSTR.msgPwrRole == Port_Power_Role.SOURCE)
                        IsTester = true;

                    ValidateMsgSeq param1 = new ValidateMsgSeq(MsgType.ACCEPT_3, false, 0, sopType, 0);
                    // Searches from msgInd for an Accept sent by the UUT on the given SOP type.
                    PDMessage Stobj_GoodCrcUUT = m_ObjPD2Helper.objHelper.Get_PDMessage(AllListMsg, param1, SOP_TYPE.SOP, null, msgInd);

                    if (Stobj_GoodCrcUUT != null)
                    {
                        // The type is checked again after the search. A different type fails #4
                        // and stops the remaining checks.
                        if (Stobj_GoodCrcUUT.msgType == MsgType.ACCEPT_3)
                        {
                            stSoftReset.UpdateTestResult(TestResult.Pass);
                            result.AddTest(stSoftReset);

                            if (ModuleHelper.DUTType == USBPDDeviceType.PDSink || ModuleHelper.DUTType == USBPDDeviceType.PDLaptop || ModuleHelper.DUTType == USBPDDeviceType.AV_Equipment)
                            {
                                param1 = new ValidateMsgSeq(MsgType.SRC_CAP_7, IsTester, 0, sopType);
                                PDMessage Verify_Destination = m_ObjPD2Helper.objHelper.Get_PDMessage(AllListMsg, param1, SOP_TYPE.SOP, null, msgInd);
                                if (Verify_Destination != null)
                                {
                                    // The Source_Capabilities must come from the expected sender;
                                    // a mismatch aborts #5.
                                    if (Verify_Destination.msgType == MsgType.SRC_CAP_7 && Verify_Destination.IsTesterMsg == IsTester)
                                    {
                                        param1 = new ValidateMsgSeq(MsgType.SRC_CAP_7, IsTester, 0, SOP_TYPE.SOP, Verify_Destination.ActualGlobalIndex);
                                        // The Request is searched starting one message after the
                                        // Source_Capabilities.
                                        PDMessage VerifyGoodCrcCheck = m_ObjPD2Helper.objHelper.GetPDMsgResponseFromList(AllListMsg, Verify_Destination.ActualGlobalIndex + 1, param1, out int respIndex, true, true);

                                        if (VerifyGoodCrcCheck != null)
                                        {
                                            // Example: IsTester true (tester as source) needs a
                                            // Request from the UUT, so a tester Request fails.
                                            if (VerifyGoodCrcCheck.msgType == MsgType.REQUEST_2 && VerifyGoodCrcCheck.IsTesterMsg != IsTester)
                                            {
                                                stDPSinkUUT.UpdateTestResult(TestResult.Pass);
                                                stDPSinkUUT.UpdateTestDesc(string.Format("Dut sent {0} message at protocol index {1}", VerifyGoodCrcCheck.msgType.DeclaredName(), VerifyGoodCrcCheck.ActualGlobalIndex));
                                            }
                                            else
                                            {
                                                stDPSinkUUT.UpdateTestResult(TestResult.Fail);
                                                stDPSinkUUT.UpdateTestDesc(string.Format("Unexpected {0} message found at protocol index {1}", VerifyGoodCrcCheck.msgType.DeclaredName(), VerifyGoodCrcCheck.ActualGlobalIndex));
                                            }

                                        }
                                        else
                                        {
                                            stDPSinkUUT.UpdateTestResult(TestResult.Fail);
                                            stDPSinkUUT.UpdateTestDesc(string.Format("UUT reponse not found at protocol index#{0}", Verify_Destination.ActualGlobalIndex));
                                        }
                                    }
                                    else
                                    {
                                        stDPSinkUUT.UpdateTestResult(TestResult.Abort);
                                        stDPSinkUUT.UpdateTestDesc(string.Format("Unexpected {0} message found after SoftReset at protocol index {1}", Verify_Destination.msgType.DeclaredName(), Verify_Destination.ActualGlobalIndex));
                                    }
                                }
                                else
                                {
                                    stDPSinkUUT.UpdateTestResult(TestResult.Abort);
                                    stDPSinkUUT.UpdateTestDesc(string.Format("Tester initiated Source capability message not found at protocol index#{0}", Stobj_GoodCrcUUT.ActualGlobalIndex));
                                }
                                result.AddTest(stDPSinkUUT);
                            }
                            else if (ModuleHelper.DUTType == USBPDDeviceType.PDDFP || ModuleHelper.DUTType == USBPDDeviceType.PDSource)
                            {
                                // At least two messages must follow the Accept. Example: with the
                                // Accept at index 50 and 52 messages, 52 < 52 is false and #6
                                // aborts; with 53 messages the check proceeds.
                                if ((Stobj_GoodCrcUUT.ActualGlobalIndex + 2) < AllListMsg.Count)
                                {
                                    // Looks from msgInd for a UUT Source_Capabilities; a
                                    // non-matching result fails #6.
                                    param1 = new ValidateMsgSeq(MsgType.SRC_CAP_7, false, 0, sopType, 0);
                                    PDMessage Verify_Destination = m_ObjPD2Helper.objHelper.Get_PDMessage(AllListMsg, param1, SOP_TYPE.SOP, null, msgInd);

                                    if (Verify_Destination != null)
                                    {
                                        if (Verify_Destination.msgType == MsgType.SRC_CAP_7 && Verify_Destination.IsTesterMsg == false)
                                        {
                                            stDPSourceUUT.UpdateTestResult(TestResult.Pass);
                                            stDPSourceUUT.UpdateTestDesc(string.Format("DUT sent {0} message at protocol index {1}", Verify_Destination.msgType.DeclaredName(), Verify_Destination.ActualGlobalIndex));

                                        }
                                        else
                                        {
                                            stDPSourceUUT.UpdateTestResult(TestResult.Fail);
                                            stDPSourceUUT.UpdateTestDesc("Unexpected " + Verify_Destination.msgType.DeclaredName() + " message found at protocol index " + Verify_Destination.ActualGlobalIndex);
                                        }
                                        result.AddTest(stDPSourceUUT);
                                    }
                                    else
                                    {
                                        stDPSourceUUT.UpdateTestResult(TestResult.Fail);
                                        stDPSourceUUT.UpdateTestDesc(string.Format("UUT initiated Source Capability message not found"));
                                        result.AddTest(stDPSourceUUT);
                                    }
                                }
                                else
                                {
                                    stDPSourceUUT.UpdateTestResult(TestResult.Abort);
                                    stDPSourceUUT.UpdateTestDesc(string.Format("Could not find expected message sequence. Please Rerun the test case"));
                                    result.AddTest(stDPSourceUUT);

                                }
                            }

                        }
                        else
                        {
                            stSoftReset.UpdateTestResult(TestResult.Fail);
                            stSoftReset.UpdateTestDesc(string.Format("UUT responded with {0} at protocol index {1}", Stobj_GoodCrcUUT.msgType.DeclaredName(), Stobj_GoodCrcUUT.ActualGlobalIndex));
                            result.AddTest(stSoftReset);
                        }
                    }
                    else
                    {
                        stSoftReset.UpdateTestResult(TestResult.Fail);
                        stSoftReset.UpdateTestDesc("UUT failed to send respond message for tester initiated " + Stobj_SoftResetTSTR.msgType.DeclaredName() + " message at protocol index#" + Stobj_SoftResetTSTR.ActualGlobalIndex + " ");
                        result.AddTest(stSoftReset);
                    }
                }
                else
                {
                    stSoftReset.UpdateTestResult(TestResult.Abort);
                    stSoftReset.UpdateTestDesc("Tester failed to initiate SoftReset message");
                    result.AddTest(stSoftReset);
                }


            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
        }




        /// <summary>
        /// Checks the UUT's reply to a tester-initiated Discover Identity on SOP', found from
        /// msgInd, reporting as #1 or, when bIsFirstseq is false, as #7. An ACK passes, any other
        /// reply fails, no reply fails, and a missing tester message aborts. The result is added on
        /// every path that does not throw.
        /// </summary>
        private void ValidateCableUUTResponse(bool bIsFirstseq, int msgInd, PDTestResult result)
        {
            try
            {
                string strTestCaseID = "1";
                if (!bIsFirstseq) strTestCaseID = "7";
                PDTestResult StDiscIdCkUutCblReplyESr15 = new PDTestResult("Discover ID response check - Cable UUT", "TEST.PD.PROT.ALL.3#" + strTestCaseID);

                List<PDMessage> AllListMsg = m_ObjConfHelp.StrmServ.ObjCClinestreamer_PortA.TotalmsgList;
                ValidateMsgSeq param = new ValidateMsgSeq(VDM_CMD.DISCOVER_ID_17, VDM_CMD_Type.VDM_INITIATOR, true, 0, SOP_TYPE.SOP_PRIME, 0, MsgType.VENDOR_DEFINE_15);
                PDMessage objDiscIdCblUutMsg = m_ObjPD2Helper.objHelper.Get_PDMessage(AllListMsg, param, SOP_TYPE.SOP_PRIME, null, msgInd);
                if (objDiscIdCblUutMsg != null)
                {
                    // The same parameter object is reused for the reply search, which starts one
                    // message after the tester's Discover Identity.
                    PDMessage objCblUutResp = m_ObjPD2Helper.objHelper.GetPDMsgResponseFromList(AllListMsg, objDiscIdCblUutMsg.ActualGlobalIndex + 1, param, out int respIndex, true, true);
                    if (objCblUutResp != null)
                    {
                        if (objCblUutResp.vdmCmdType == VDM_CMD_Type.VDM_ACK)
                        {
                            StDiscIdCkUutCblReplyESr15.UpdateTestResult(TestResult.Pass);
                            StDiscIdCkUutCblReplyESr15.UpdateTestDesc(string.Format("DUT sent {0} message at protocol index: {1}", objCblUutResp.msgType.DeclaredName(), objCblUutResp.ActualGlobalIndex));
                        }
                        else
                        {
                            StDiscIdCkUutCblReplyESr15.UpdateTestResult(TestResult.Fail);
                            StDiscIdCkUutCblReplyESr15.UpdateTestDesc("Unexpected " + objCblUutResp.msgType.DeclaredName() + " message found at protocol index#" + objCblUutResp.ActualGlobalIndex);
                        }
                    }
                    else
                    {
                        StDiscIdCkUutCblReplyESr15.UpdateTestResult(TestResult.Fail);
                        StDiscIdCkUutCblReplyESr15.UpdateTestDesc(string.Format("Response message not found for tester initiated Discover ID at protocol index#{0}", objDiscIdCblUutMsg.ActualGlobalIndex));
                    }

                }
                else
                {
                    StDiscIdCkUutCblReplyESr15.UpdateTestResult(TestResult.Abort);
                    StDiscIdCkUutCblReplyESr15.UpdateTestDesc(string.Format("Tester initiated Discover ID message not found"));
                }
                result.AddTest(StDiscIdCkUutCblReplyESr15);
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
        }

    }
}
