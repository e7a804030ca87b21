/*
 * Runs a USB Power Delivery compliance check that a device answers reset signals (Hard Reset, and
 * Cable Reset for cables) and then applies the MessageID rules to the Get_Sink_Cap or Discover ID
 * requests that follow. Configure builds a looped firmware message group, or, when the firmware
 * implements the test, only registers a test id. Validate then walks each supported PD mode, cuts
 * the captured message and AMS lists to that mode, and passes them to
 * Validation_FW_Implemented_Config. That method chains check-id lookups (1, 8, 11, 12) and hands
 * each found sequence to a sub-validator, which adds a child PDTestResult. The per-mode field
 * currentTestCondition and the helper's IgnoreList are shared by all the validators, so Validate
 * must set the condition before any of them runs.
 */
using AppFrameWork;
using SelvaDex;
using NorveVo;
using NorveVo.AMS_validation;
using BeltaRex;
using System;
using System.Collections.Generic;
using TestCaseHelper;

namespace USB_PDModule.USBPD_Rev2.Protocol_tests
{
    /// <summary>
    ///TEST_PD_PROT_ALL_4_Reset_Signals_and_MessageID
    /// </summary>
    class TEST_PD_PROT_ALL_4_Reset_Signals_and_MessageID : USBPD_2_TestCase
    {
        /// <summary>
        /// Set by Validate at the start of each mode iteration and read by ExecuteOnTestCondition
        /// and ExecuteSnkCondition in the validators, so its value always belongs to the mode being
        /// checked.
        /// </summary>
        private PDM_TestConditions currentTestCondition;
        public override SupportedPDMode m_SupportedPDVersion
        {
            get;
            set;
        }
        /// <summary>
        /// After the base constructor, the constructor fixes the supported mode and copies the
        /// host's firmware-implementation flag into IsFWImple, which decides in Configure,
        /// ConstructAfterPDCMessageGroup and Validate whether the tester drives the messages itself
        /// or leaves it to the firmware.
        /// </summary>
        public TEST_PD_PROT_ALL_4_Reset_Signals_and_MessageID(TestCaseHelper.TestCaseDetails objtstCaseDetails, USBPDConfigHelper tstrUtil, PDValidationHelper valHelper)
            : base(objtstCaseDetails, tstrUtil, valHelper)
        {
            this.m_SupportedPDVersion = SupportedPDMode.PD3SRC_5_18;
            this.IsFWImple = FWAppObj.FWHost.PDMCurrentTestFWImpl;
        }

        #region Configure

        /// <summary>
        /// Returns true on the firmware path without checking base.Configure; on the tester path it
        /// returns what base.Configure returned last. If an exception occurs, it is logged and
        /// whatever objMsg held at that point is returned, which is false if nothing was assigned
        /// yet.
        /// </summary>
        public override bool Configure()
        {
            bool objMsg = false;
            try
            {
                if (this.IsFWImple)
                {
                    objMsg = true;
                    base.Configure();
                }
                else
                {
                    // For a cable, base.Configure runs twice on the same message group: once with
                    // VCONN at 3.3 V and once with it at 0 V, and only the second call decides the
                    // returned value.
                    if (ModuleHelper.DUTType == USBPDDeviceType.Cable)
                    {
                        m_ObjConfHelp.dVconn_Volt = VconnVoltage.Set3_3V;
                        // The group is built and stored in m_ObjConfHelp before the first
                        // base.Configure call, so both configure passes for a cable see the same
                        // group.
                        ConstructAfterPDCMessageGroup();
                        // The tester-field values are reset to all zeros before configuring, in
                        // both the cable and the non-cable branch.
                        TesterFields_Validation fields = new TesterFields_Validation(0, 0, 0);
                        m_ObjPD2Helper.UpdateTesterField_BU_Validation(fields);
                        objMsg = base.Configure();

                        m_ObjConfHelp.dVconn_Volt = VconnVoltage.Set0V;
                        objMsg = base.Configure();
                    }
                    else
                    {
                        ConstructAfterPDCMessageGroup();
                        TesterFields_Validation fields = new TesterFields_Validation(0, 0, 0);
                        m_ObjPD2Helper.UpdateTesterField_BU_Validation(fields);
                        objMsg = base.Configure();
                    }
                }
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
            return objMsg;
        }

        #endregion

        #region ConstructAfterPdc

        /// <summary>
        /// On the tester path it builds a looped FwMsgGrp of reset, Discover Identity and
        /// MessageID-controlled request entries and stores it as MessageGroup_AfterPDC. On the
        /// firmware path it only adds a test-init group command for test id 17. It returns false in
        /// both branches, and Configure ignores the result.
        /// </summary>
        public override bool ConstructAfterPDCMessageGroup()
        {
            if (IsFWImple == false)
            {
                FwMsgGrp groupMsg = new FwMsgGrp
                {
                    cfgType = FwMsgCfgType.CFG_TYPE_LOOP
                };
                // Tester communication stays off while the controller helpers prepare packet
                // buffers, and is turned back on only after the group has been stored.
                m_ObjConfHelp.m_objPDCtrl.IsTesterCommEn = false;
                if (ModuleHelper.DUTType == USBPDDeviceType.Cable)
                {
                    CableConfig(groupMsg, MsgType.HARD_RESET);
                    CableConfig(groupMsg, MsgType.CABLE_RESET);
                }
                else if (ModuleHelper.DUTType == USBPDDeviceType.Sink || ModuleHelper.DUTType == USBPDDeviceType.Source
                        || ModuleHelper.DUTType == USBPDDeviceType.DRP ||
                        ModuleHelper.DUTType == USBPDDeviceType.VPD ||
                        ModuleHelper.DUTType == USBPDDeviceType.AMA)
                {
                    // Each buffer-backed entry copies m_databuffer_PDC right after the helper call
                    // that prepares it, so a helper call must always come just before its
                    // AddRange; if they were reordered, an entry would carry the previous packet.
                    FwMsgCfg fwcfg = new FwMsgCfg(true, false, SOP_TYPE.SOP_MSG, true);
                    // The first step is a Hard Reset (TxTimer 50), followed by Discover Identity
                    // (TxTimer 2000). The later check ids 8, 11 and 12 look for Get_Sink_Cap
                    // sequences after this reset.
                    m_ObjConfHelp.m_objPDCtrl.ConfiguretoSend_packetUntilMsgID_BcomeZero(true, false, MsgType.HARD_RESET);
                    fwcfg.TxTimer = 50;
                    fwcfg.MsgHdrPld.AddRange(m_ObjConfHelp.m_objPDCtrl.m_databuffer_PDC);
                    groupMsg.msgList.Add(fwcfg);

                    fwcfg = new FwMsgCfg(true, false, SOP_TYPE.SOP_MSG, true);
                    m_ObjConfHelp.m_objPDCtrl.ConfiguretoSend_packetUntilMsgID_BcomeZero(true, true, MsgType.DISCOVER_IDENTITY); ;
                    fwcfg.TxTimer = 2000;
                    fwcfg.MsgHdrPld.AddRange(m_ObjConfHelp.m_objPDCtrl.m_databuffer_PDC);
                    groupMsg.msgList.Add(fwcfg);

                    // Three Get_Sink_Cap entries are built from a header alone. Between them sit
                    // two Configure_MsgID entries (TxTimer 5), one with first flag false and last
                    // flag true and one with the flags reversed. This gives the request, MessageID
                    // change, request, MessageID change, request order that the validation walks.
                    fwcfg = new FwMsgCfg(true, false, SOP_TYPE.SOP_MSG, false);
                    fwcfg.UpdateHeader(MsgType.GET_SINK_CAP, 2);
                    groupMsg.msgList.Add(fwcfg);

                    FwMsgCfg txfwcfg = new FwMsgCfg(false, true, SOP_TYPE.SOP_MSG, true);
                    m_ObjConfHelp.m_objPDCtrl.Configure_MsgID(false, MsgType.GET_SINK_CAP, 6, Type_of_Msg.Control_msg, true);
                    txfwcfg.TxTimer = 5;
                    txfwcfg.MsgHdrPld.AddRange(m_ObjConfHelp.m_objPDCtrl.m_databuffer_PDC);
                    groupMsg.msgList.Add(txfwcfg);
                    fwcfg = new FwMsgCfg(true, false, SOP_TYPE.SOP_MSG, false);
                    fwcfg.UpdateHeader(MsgType.GET_SINK_CAP, 2);
                    groupMsg.msgList.Add(fwcfg);

                    txfwcfg = new FwMsgCfg(false, true, SOP_TYPE.SOP_MSG, true);
                    m_ObjConfHelp.m_objPDCtrl.Configure_MsgID(true, MsgType.GET_SINK_CAP, 6, Type_of_Msg.Control_msg, false);
                    txfwcfg.TxTimer = 5;
                    txfwcfg.MsgHdrPld.AddRange(m_ObjConfHelp.m_objPDCtrl.m_databuffer_PDC);
                    groupMsg.msgList.Add(txfwcfg);
                    fwcfg = new FwMsgCfg(true, false, SOP_TYPE.SOP_MSG, false);
                    fwcfg.UpdateHeader(MsgType.GET_SINK_CAP, 2);
                    groupMsg.msgList.Add(fwcfg);



                }
                // Runs even when the device type is not in either list, in which case an empty
                // group is stored.
                m_ObjConfHelp.MessageGroup_AfterPDC = groupMsg;
                m_ObjConfHelp.m_objPDCtrl.IsTesterCommEn = true;
            }
            else
            {
                int testId = m_ObjPD2Helper.SetTestId(17, ObjTestCaseDetails.TestCaseEnum);
                m_ObjConfHelp.AddTestInitToGrpCmdPhyTest(testId, m_ObjPD2Helper.IscaptiveCable.Value, false);
            }

            return false;
        }
        /// <summary>
        /// Adds to msgGrp the cable (SOP') version of the sequence: the given reset signal (TxTimer
        /// 500), Discover Identity (TxTimer 2000), then three vendor-defined entries with the same
        /// fixed header and one-word payload, separated by two Configure_MsgID entries for
        /// VENDOR_DEFINED data messages.
        /// </summary>
        void CableConfig(FwMsgGrp msgGrp, MsgType msgType)
        {
            FwMsgCfg fwcfg = new FwMsgCfg(true, false, SOP_TYPE.SOP_PRIME_MSG, true);
            m_ObjConfHelp.m_objPDCtrl.ConfiguretoSend_packetUntilMsgID_BcomeZero(false, false, msgType);
            fwcfg.TxTimer = 500;
            fwcfg.MsgHdrPld.AddRange(m_ObjConfHelp.m_objPDCtrl.m_databuffer_PDC);
            msgGrp.msgList.Add(fwcfg);

            fwcfg = new FwMsgCfg(true, false, SOP_TYPE.SOP_PRIME_MSG, true);
            m_ObjConfHelp.m_objPDCtrl.ConfiguretoSend_packetUntilMsgID_BcomeZero(false, true, MsgType.DISCOVER_IDENTITY);
            fwcfg.TxTimer = 2000;
            fwcfg.MsgHdrPld.AddRange(m_ObjConfHelp.m_objPDCtrl.m_databuffer_PDC);
            msgGrp.msgList.Add(fwcfg);

            // Only the Hard Reset pass adds an entry built from Enable_Disable_SinkTxOK(false),
            // here and again at the end. Validate's finally block sets the same controller call
            // back to true.
            if (msgType == MsgType.HARD_RESET)
            {
                fwcfg = new FwMsgCfg(false, false, SOP_TYPE.SOP_PRIME_MSG, true);
                m_ObjConfHelp.m_objPDCtrl.Enable_Disable_SinkTxOK(false);
                fwcfg.MsgHdrPld.AddRange(m_ObjConfHelp.m_objPDCtrl.m_databuffer_PDC);
                msgGrp.msgList.Add(fwcfg);
            }

            // The fixed header and payload are written directly and are not read from
            // m_databuffer_PDC, so these entries do not depend on the order of the controller
            // calls.
            fwcfg = new FwMsgCfg(true, true, SOP_TYPE.SOP_PRIME_MSG, false);
            fwcfg.UpdateHeader(0x108F, 2, 1, false);
            fwcfg.UpdatePayload(new List<uint> { 0xFF00A001 });
            msgGrp.msgList.Add(fwcfg);

            FwMsgCfg txfwcfg = new FwMsgCfg(false, true, SOP_TYPE.SOP_PRIME_MSG, true);
            m_ObjConfHelp.m_objPDCtrl.Configure_MsgID(false, MsgType.VENDOR_DEFINED, 6, Type_of_Msg.Data_msg, true);
            txfwcfg.MsgHdrPld.AddRange(m_ObjConfHelp.m_objPDCtrl.m_databuffer_PDC);
            msgGrp.msgList.Add(txfwcfg);
            fwcfg = new FwMsgCfg(true, true, SOP_TYPE.SOP_PRIME_MSG, false);
            fwcfg.UpdateHeader(0x108F, 2, 1, false);
            fwcfg.UpdatePayload(new List<uint> { 0xFF00A001 });
            msgGrp.msgList.Add(fwcfg);

            txfwcfg = new FwMsgCfg(false, true, SOP_TYPE.SOP_PRIME_MSG, true);
            m_ObjConfHelp.m_objPDCtrl.Configure_MsgID(true, MsgType.VENDOR_DEFINED, 6, Type_of_Msg.Data_msg, false);
            txfwcfg.MsgHdrPld.AddRange(m_ObjConfHelp.m_objPDCtrl.m_databuffer_PDC);
            msgGrp.msgList.Add(txfwcfg);
            fwcfg = new FwMsgCfg(true, true, SOP_TYPE.SOP_PRIME_MSG, false);
            fwcfg.UpdateHeader(0x108F, 2, 1, false);
            fwcfg.UpdatePayload(new List<uint> { 0xFF00A001 });
            msgGrp.msgList.Add(fwcfg);

            if (msgType == MsgType.HARD_RESET)
            {
                fwcfg = new FwMsgCfg(false, false, SOP_TYPE.SOP_PRIME_MSG, true);
                m_ObjConfHelp.m_objPDCtrl.Enable_Disable_SinkTxOK(false);
                fwcfg.MsgHdrPld.AddRange(m_ObjConfHelp.m_objPDCtrl.m_databuffer_PDC);
                msgGrp.msgList.Add(fwcfg);
            }
        }

        #endregion
        #region Validate FW Implemented Validation
        /// <summary>
        /// Chooses between two validation flows with ExecuteOnTestCondition: the Get_Sink_Cap flow
        /// for non-cable devices, or the assertion-driven Discover ID flow for cables. It returns
        /// the same ObjTestResult it was given, with child results added. Exceptions are logged and
        /// the partly filled result is returned.
        /// </summary>
        private PDTestResult Validation_FW_Implemented_Config(CurrentIterationDetails objCurrentIterationData, PD_Spec_Revision rev, PDTestResult ObjTestResult)
        {
            try
            {
                int iStAms = objCurrentIterationData.iStAmsList, iSPAms = objCurrentIterationData.iSPAmsList, iStMsg = objCurrentIterationData.iStMsgList, iSpMsg = objCurrentIterationData.iSpMsgList;
                List<PDMessage> msgList = objCurrentIterationData.msgList;
                // One shared message is used for every missing Get_Sink_Cap sequence along the
                // non-cable chain, and each miss turns the parent result into a Warning rather
                // than a Fail.
                string seqNotFounderrMsg = string.Format("{0} {1} AMS not found ,check the capture and confirm.", OriginType.Tester.DeclaredName(), AMSName.Get_Sink_CAP.DeclaredName());
                if (m_ObjPD2Helper.ExecuteOnTestCondition(currentTestCondition))
                {
                    // Ulong holds the check id whose AMS FindAMSForCheckID returns. This chain
                    // uses ids 1, 8, 11 and 12 in order, and each step runs only if the one before
                    // it found its sequence.
                    int Ulong = 1;
                    int stIndex = 0, amsId = 0;
                    AtomicMessageSequence sinkCapReqSeq = m_ObjPD2Helper.FindAMSForCheckID(ObjTestResult, Ulong, objCurrentIterationData, out stIndex, out amsId, AMSName.Get_Sink_CAP);

                    if (sinkCapReqSeq != null)
                    {
                        // amsId from the check-id-1 lookup bounds the forward search for a
                        // MessageID-0 Get_Sink_Cap inside ValidateGetSinkCapMsgIDSequence.
                        ValidateGetSinkCapMsgIDSequence(sinkCapReqSeq, ObjTestResult, objCurrentIterationData, amsId);
                        //TEST.PD.PROT.ALL.4#2
                        int stmsgindex = sinkCapReqSeq.ExpAMS.AmsElement[0].ObtainedPDMsgIndex;
                        ValidateNonCableUUTResponse(rev, true, stmsgindex, ObjTestResult, sinkCapReqSeq);
                        PDMessage hardResetMsg = null;
                        AtomicMessageSequence seqHardReset = null;
                        //TEST.PD.PROT.ALL.4#4
                        bool bFound = ValidateTesterHardReset(objCurrentIterationData, ObjTestResult, ref hardResetMsg, ref seqHardReset);

                        // If no tester Hard Reset is found, the remaining checks are skipped. A
                        // Warning is written here only when ValidateTesterHardReset could not find
                        // the sequence at all.
                        if (bFound)
                        {
                            ValidateHardResetResponse(hardResetMsg.ActualGlobalIndex, ObjTestResult, seqHardReset);

                            // Adds the Hard Reset message's global index to IgnoreList for the
                            // message-type common check, so the shared validation does not flag
                            // the reset itself.
                            ComValIgnMod ignClassObj = new ComValIgnMod(hardResetMsg.ActualGlobalIndex, false, CommonValTypeEn.MsgTypeIndCommChk, false, null, false, AMSName.None, MsgType.HARD_RESET);
                            m_ObjPD2Helper.IgnoreList.Add(ignClassObj);

                            int msgInd = 0;
                            Ulong = 8;

                            sinkCapReqSeq = m_ObjPD2Helper.FindAMSForCheckID(ObjTestResult, Ulong, objCurrentIterationData, out stIndex, out amsId, AMSName.Get_Sink_CAP);

                            if (sinkCapReqSeq != null)
                            {
                                int sinkcapmsgindex = 0;
                                stmsgindex = sinkCapReqSeq.ExpAMS.GetObtIndex(MsgType.GET_SINK_CAP, out sinkcapmsgindex);
                                // msgInd becomes the global index of the last message checked (UUT
                                // reply, or the request if there was none), and the next check
                                // starts one past it. Example: request at 40 and Reject at 41
                                // gives 41, so check 11 starts at 42.
                                msgInd = ValidateNonCableUUTResponse(rev, false, stmsgindex, ObjTestResult, sinkCapReqSeq);
                                // TEST.PD.PROT.ALL.4#11
                                Ulong = 11;
                                sinkCapReqSeq = m_ObjPD2Helper.FindAMSForCheckID(ObjTestResult, Ulong, objCurrentIterationData, out stIndex, out amsId, AMSName.Get_Sink_CAP);
                                if (sinkCapReqSeq != null)
                                {
                                    msgInd = ValidateNonCableUUTResponse_NonIncrementallyCase(true, msgInd + 1, ObjTestResult, sinkCapReqSeq);
                                    //SDK ISSUE 
                                    Ulong = 12;
                                    sinkCapReqSeq = m_ObjPD2Helper.FindAMSForCheckID(ObjTestResult, Ulong, objCurrentIterationData, out stIndex, out amsId, AMSName.Get_Sink_CAP);
                                    // Check id 12 must also be Complete. Its results go under
                                    // assertion ids 13 and 14 instead of the defaults 9 and 10.
                                    if (sinkCapReqSeq != null && sinkCapReqSeq.AMSCompletionStatus == AMSStatus.Complete)
                                    {
                                        msgInd = ValidateNonCableUUTResponse(rev, false, msgInd + 1, ObjTestResult, sinkCapReqSeq, "13", "14");
                                    }
                                    else
                                    {
                                        ObjTestResult.UpdateTestResult(TestResult.Warning);
                                        ObjTestResult.UpdateTestDesc(seqNotFounderrMsg);
                                    }
                                }
                                else
                                {
                                    ObjTestResult.UpdateTestResult(TestResult.Warning);
                                    ObjTestResult.UpdateTestDesc(seqNotFounderrMsg);
                                }
                            }
                            else
                            {
                                ObjTestResult.UpdateTestResult(TestResult.Warning);
                                ObjTestResult.UpdateTestDesc(seqNotFounderrMsg);
                            }
                        }
                    }
                    else
                    {
                        ObjTestResult.UpdateTestResult(TestResult.Warning);
                        ObjTestResult.UpdateTestDesc(seqNotFounderrMsg);
                    }
                }
                else
                {
                    // In the cable flow, scans only the assertion packet range of this mode. Since
                    // the loop does not stop, the whole chain runs once for every assertion whose
                    // secondary type is 181.
                    for (int i = iStMsg; i < iSpMsg; i++)
                    {
                        //Search for Assertions
                        if (msgList[i].msgType == MsgType.ASSERTION)
                        {
                            //only for 181 asssertion need to validate.
                            if ((int)msgList[i].msgTypeSec == 181)
                            {
                                int ul = 1; int stInd = 0, amsInd = 0;
                                //Search for AMS index for ExpectedAMS check id.
                                AtomicMessageSequence seqHardReset = m_ObjPD2Helper.FindAMSForCheckID(ObjTestResult, ul, objCurrentIterationData, out stInd, out amsInd, AMSName.None);
                                if (seqHardReset != null)
                                {
                                    //Search for PDMessage corrsponding to AMS Index.
                                    int msgInd = seqHardReset.ExpAMS.AmsElement[0].ObtainedPDMsgIndex;
                                    PDMessage hardResetMsg = msgList[msgInd];
                                    if (hardResetMsg != null)
                                    {
                                        //Validate UUT cable reset response
                                        ValidateCableUUTResponse(msgInd, ObjTestResult, "1");  //TEST.PD.PROT.ALL.4#1
                                        //Validate Tester Hard Reset and Cable Reset
                                        ValidateTesterReset(objCurrentIterationData, ObjTestResult);//TEST.PD.PROT.ALL.4#2
                                        int stIndex = 0;
                                        //TEST.PD.PROT.ALL.4#8
                                        ul = 8;
                                        seqHardReset = m_ObjPD2Helper.FindAMSForCheckID(ObjTestResult, ul, objCurrentIterationData, out stInd, out amsInd, AMSName.None);
                                        if (seqHardReset != null)//SDK ISSUE 
                                        {
                                            // The stInd given by the check-id-8 lookup is where
                                            // the Discover ID search starts. Each later search
                                            // starts one past the index returned by the step
                                            // before.
                                            stIndex = ValidateCableUUTResponse(stInd, ObjTestResult, "8");
                                            //TEST.PD.PROT.ALL.4#11
                                            ul = 11;
                                            seqHardReset = m_ObjPD2Helper.FindAMSForCheckID(ObjTestResult, ul, objCurrentIterationData, out stInd, out amsInd, AMSName.None);
                                            if (seqHardReset != null)
                                            {
                                                stIndex = ValidateCableUUTResponse_NonIncrementededCase(true, stIndex + 1, ObjTestResult);

                                                ul = 12;
                                                seqHardReset = m_ObjPD2Helper.FindAMSForCheckID(ObjTestResult, ul, objCurrentIterationData, out stInd, out amsInd, AMSName.None);
                                                if (seqHardReset != null)
                                                {
                                                    stIndex = ValidateCableUUTResponse(stIndex + 1, ObjTestResult, "12");
                                                }
                                            }
                                        }
                                    }
                                    else
                                    {
                                        // The desired-AMS search and UpdateInComplete_Seq only run
                                        // when hardResetMsg is non-null; when it is null, the else
                                        // branch posts a Warning asking for a rerun.
                                        GetDesiredAMS_Param cfg = new GetDesiredAMS_Param(iStAms, iSPAms, AMSName.GetPDMsg, SOP_TYPE.SOP_MSG, false, false);
                                        AtomicMessageSequence cmd = m_ObjPD2Helper.GetDesiredAMS(cfg, true, 0, AMSStatus.Complete, false, true, AMSStatus_Secondary.NotStarted);
                                        if (hardResetMsg != null)
                                        {
                                            m_ObjPD2Helper.UpdateInComplete_Seq(ObjTestResult, cmd);
                                        }
                                        else
                                        {
                                            ObjTestResult.UpdateTestResult(TestResult.Warning);
                                            ObjTestResult.UpdateTestDesc("Expected message sequence not found. Rerun the test case");
                                        }
                                    }
                                }
                            }//End of reset
                        }
                    }

                }


            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
            return ObjTestResult;
        }


        #endregion
        #region Validate Function
        /// <summary>
        /// Widens both packet wait timers to 300 before the base validation runs. It then checks
        /// each supported PD mode in turn and adds one child result per mode to the "Reset Signals
        /// and MessageID" result.
        /// </summary>
        public override PDTestResult Validate()
        {

            m_ObjConfHelp.MaxPktWaitTimeOut = 300;
            m_ObjConfHelp.PacketReadWaitTimer_Sec = 300;
            base.Validate();
            PDTestResult ObjTestResult = new PDTestResult("Reset Signals and MessageID", "");
            // A positive Check_PC_CP_Assertion returns at once with the result it filled. The
            // per-mode loop and the finally block are not reached.
            if (m_ObjPD2Helper.Check_PC_CP_Assertion(ObjTestResult))
                return ObjTestResult;

            try
            {
                List<AtomicMessageSequence> ComAMS_SeqList = m_ObjConfHelp.StrmServ.GetAMSList_PortA;

                // The loop reads this dictionary by position, so its keys must be 0 to Count-1. A
                // missing key throws, is logged by the catch below, and ends the loop for every
                // mode after it.
                Dictionary<int, PDModeDetails> mode_Ind_List = m_ObjPD2Helper.m_SupportedPDModes_Details.DictPDModeIndex;

                int stAMSInd = 0, stMsgInd = 0;

                // This starting value is overwritten by the mode's own revision on the first pass.
                PD_Spec_Revision rev = PD_Spec_Revision.Rev_3;

                string strRes = "Reset Signals and MessageID Check PD2 Mode";
                string str3Res = "Reset Signals and MessageID Check PD3 Mode";

                PDTestResult preulTestRes = new PDTestResult(strRes, "");
                PDTestResult pr3ulTestRes = new PDTestResult(str3Res, "");

                List<PDMessage> portAmsgList = new List<PDMessage>();
                for (int iLooptmpInd = 0; iLooptmpInd < mode_Ind_List.Count; iLooptmpInd++)
                {
                    // The start indexes are reset to -1 for each mode before GetAMSStSpInd fills
                    // them, so a mode never inherits the previous mode's range.
                    stAMSInd = -1;
                    rev = mode_Ind_List[iLooptmpInd].rev;
                    stMsgInd = -1;
                    preulTestRes = new PDTestResult(strRes, "");
                    pr3ulTestRes = new PDTestResult(str3Res, "");

                    m_ObjPD2Helper.m_SupportedPDModes_Details.GetAMSStSpInd(iLooptmpInd, out stAMSInd, out stMsgInd, ComAMS_SeqList);

                    portAmsgList = m_ObjConfHelp.StrmServ.ObjCClinestreamer_PortA.TotalmsgList;
                    int strtInd = 0, stEndInd = 0;
                    // The assertion packet range, not the AMS message range, becomes the message
                    // window that the cable flow scans for assertions.
                    m_ObjPD2Helper.m_SupportedPDModes_Details.GetAssertionPacketStSpInd(iLooptmpInd, out strtInd, out stEndInd, portAmsgList);
                    // Set before building iterObj and before any validator runs, because those
                    // validators read it through the helper's condition checks.
                    currentTestCondition = mode_Ind_List[iLooptmpInd].TestCondition;
                    CurrentIterationDetails iterObj = new CurrentIterationDetails(portAmsgList, strtInd, stEndInd, ComAMS_SeqList, stAMSInd, stMsgInd);

                    // Only firmware-implemented runs produce per-mode results; on the tester path
                    // the loop computes ranges but adds nothing.
                    if (IsFWImple)
                    {
                        // Rev_1 results start from the PD2 title and other revisions from the PD3
                        // title. Both are then renamed to the mode's test condition name, which
                        // GetInitialTesterRole later compares against.
                        if (rev == PD_Spec_Revision.Rev_1)
                        {
                            preulTestRes.TestName = mode_Ind_List[iLooptmpInd].TestConditionName;
                            preulTestRes = Validation_FW_Implemented_Config(iterObj, rev, preulTestRes);
                            ObjTestResult.AddTest(preulTestRes);
                        }
                        else
                        {
                            pr3ulTestRes.TestName = mode_Ind_List[iLooptmpInd].TestConditionName;
                            pr3ulTestRes = Validation_FW_Implemented_Config(iterObj, rev, pr3ulTestRes);
                            ObjTestResult.AddTest(pr3ulTestRes);
                        }
                    }
                }

            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
            finally
            {
                // Runs whether validation ends normally or throws, setting the sink Tx-OK state
                // back to true after the false calls made while the cable group was built. It is
                // skipped by the early return above.
                m_ObjConfHelp.m_objPDCtrl.Enable_Disable_SinkTxOK(true);
            }
            return ObjTestResult;


        }
        /// <summary>
        /// Validate Non Cable UUT get sink cap response for all trails
        /// </summary>
        /// <param name="bIsFirstGetSnkCap"></param>
        /// <param name="stInd"></param>
        /// <param name="result"></param>
        /// <param name="seqGetSinkAMS"></param>
        /// <returns></returns>
        private int ValidateNonCableUUTResponse_NonIncrementallyCase(bool bIsFirstGetSnkCap, int stInd, PDTestResult result, AtomicMessageSequence seqGetSinkAMS)
        {
            int lastInd = 0;
            PDTestResult ul_GetSnkCapRes = new PDTestResult(string.Format("{0} response check ", MsgType.GET_SINK_CAP.DeclaredName()), "TEST.PD.PROT.ALL.4#11");
            try
            {
                int tstrGetSnkCapInd, tstrGetSnkCapInd1;

                tstrGetSnkCapInd = seqGetSinkAMS.ExpAMS.GetObtIndex(MsgType.GET_SINK_CAP, out tstrGetSnkCapInd1);

                // An obtained index of 0 or below counts as not found, so a request at position 0
                // would be reported as missing.
                PDMessage tstGetSnkCap = tstrGetSnkCapInd > 0 ? m_ObjConfHelp.StrmServ.ObjCClinestreamer_PortA.GetMessageFromTotallist(tstrGetSnkCapInd) : null;

                if (tstGetSnkCap == null)
                {
                    ul_GetSnkCapRes.UpdateTestResult(TestResult.Warning);
                    ul_GetSnkCapRes.UpdateTestDesc(string.Format("{0}", "Tester failed to initiate Get_Sink_Cap message."));
                }
                else
                {
                    // Registers this AMS index in IgnoreList for the common MessageID check, keyed
                    // to DISCOVER_IDENTITY, so the shared checks do not flag the MessageID this
                    // test reuses on purpose.
                    ComValIgnMod ignClassObj = new ComValIgnMod(seqGetSinkAMS.AmsIndex,
                                                                                        true,
                                                                                        CommonValTypeEn.MsgIDChk,
                                                                                        false,
                                                                                        null,
                                                                                        false,
                                                                                        AMSName.None,
                                                                                        MsgType.DISCOVER_IDENTITY);
                    m_ObjPD2Helper.IgnoreList.Add(ignClassObj);
                    lastInd = tstGetSnkCap.ActualGlobalIndex;
                    // The second AMS element holds the UUT's reply to the tester's request.
                    int tstSnkCapInd = seqGetSinkAMS.ExpAMS.AmsElement[1].ObtainedPDMsgIndex;
                    PDMessage tstSnkCap = tstrGetSnkCapInd > 0 ? m_ObjConfHelp.StrmServ.ObjCClinestreamer_PortA.GetMessageFromTotallist(tstSnkCapInd) : null;

                    if (tstSnkCap != null)
                    {
                        bool bVar = (tstSnkCap.msgType == MsgType.REJECT || tstSnkCap.msgType == MsgType.WAIT ||
                                tstSnkCap.msgType == MsgType.SOFT_RESET);

                        ul_GetSnkCapRes.UpdateTestResult(bVar ? TestResult.Fail : TestResult.Pass);
                        ul_GetSnkCapRes.UpdateTestDesc(string.Format("UUT initiated {0} for tester initiated Get_Sink_Capability at protocol index {1}.", tstSnkCap.msgType.DeclaredName(), tstSnkCap.ActualGlobalIndex));
                    }
                    else
                    {
                        ul_GetSnkCapRes.UpdateTestResult(TestResult.Pass);
                        ul_GetSnkCapRes.UpdateTestDesc(string.Format("UUT ignored tester initiated {0} at protocol index {1}.", tstGetSnkCap.msgType.DeclaredName(), tstGetSnkCap.ActualGlobalIndex));
                    }
                }
                // The child result is added in every case that does not throw, including the
                // Warning case.
                result.AddTest(ul_GetSnkCapRes);
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
            return lastInd;
        }
        //TEST.PD.PROT.ALL.4#2
        private int ValidateNonCableUUTResponse(PD_Spec_Revision rev, bool bIsFirstGetSnkCap, int stInd, PDTestResult result, AtomicMessageSequence seqGetSinkAMS, string st2_9_value = "9", string st3_10_Value = "10")
        {
            int lastInd = 0;

            try
            {
                string st_ID = "2";
                string rs_ID = "3";
                if (bIsFirstGetSnkCap == false)
                {
                    st_ID = st2_9_value;
                    rs_ID = st3_10_Value;
                }
                PDTestResult ul_GetSnkCapRes = new PDTestResult("Get Sink Cap response check ", "TEST.PD.PROT.ALL.4#" + st_ID);
                PDTestResult ul_RejctRes = new PDTestResult("Get Sink Cap response check ", "TEST.PD.PROT.ALL.4#" + rs_ID);
                // A negative start index means the caller found no Get_Sink_Cap in the sequence,
                // so the tester is blamed with a Warning.
                if (stInd < 0)
                {
                    ul_GetSnkCapRes.UpdateTestResult(TestResult.Warning);

                    ul_GetSnkCapRes.UpdateTestDesc(string.Format("{0} failed to initiate {1} message", OriginType.Tester.DeclaredName(), MsgType.GET_SINK_CAP.DeclaredName()));
                    result.AddTest(ul_GetSnkCapRes);
                }
                else
                {
                    PDMessage tstrGetSnkCap = m_ObjPD2Helper.GetPDMsgFromAMS(result, MsgType.GET_SINK_CAP, seqGetSinkAMS, stInd);
                    if (tstrGetSnkCap != null)
                    {
                        int tstSnkCapInd = seqGetSinkAMS.ExpAMS.AmsElement[1].ObtainedPDMsgIndex;
                        PDMessage tstSnkCap = tstSnkCapInd > 0 ? m_ObjConfHelp.StrmServ.ObjCClinestreamer_PortA.GetMessageFromTotallist(tstSnkCapInd) : null;
                        lastInd = tstrGetSnkCap.ActualGlobalIndex;
                        if (tstSnkCap != null)
                        {
                            lastInd = tstSnkCap.ActualGlobalIndex;
                            // Under a sink test condition only Reject passes, and it is recorded
                            // under the first id. Any other reply fails.
                            if (m_ObjPD2Helper.ExecuteSnkCondition(currentTestCondition))
                            {
                                ul_GetSnkCapRes.UpdateTestResult((tstSnkCap.msgType == MsgType.REJECT) ? TestResult.Pass : TestResult.Fail);
                                ul_GetSnkCapRes.UpdateTestDesc(string.Format("UUT initiated {0} for tester initiated Get_Sink_Capability, ", tstSnkCap.msgType.DeclaredName()) +
                                   string.Format(" at protocol index {0}", tstSnkCap.ActualGlobalIndex));
                                result.AddTest(ul_GetSnkCapRes);
                            }
                            else
                            {
                                // Otherwise only Reject, Wait and Soft_Reset count as refusals.
                                // AMA, Source and VPD devices must send Reject. Other device types
                                // must send Soft_Reset when the mode is Rev_1 and Wait otherwise.
                                // Example: a DRP on a PD3 mode that replies Wait passes under the
                                // second id.
                                bool bVar = (tstSnkCap.msgType == MsgType.REJECT || tstSnkCap.msgType == MsgType.WAIT || tstSnkCap.msgType == MsgType.SOFT_RESET);

                                if (bVar)
                                {
                                    if (ModuleHelper.DUTType == USBPDDeviceType.AMA || ModuleHelper.DUTType == USBPDDeviceType.Source ||
                                        ModuleHelper.DUTType == USBPDDeviceType.VPD)
                                    {
                                        if (tstSnkCap.msgType == MsgType.REJECT)
                                        {
                                            ul_RejctRes.UpdateTestResult(TestResult.Pass);
                                            ul_RejctRes.UpdateTestDesc(string.Format("UUT is a {0} and sent " + tstSnkCap.msgType.DeclaredName() + " at the protocol index " + tstSnkCap.ActualGlobalIndex, ModuleHelper.DUTType.DeclaredName()));
                                        }
                                        else
                                        {
                                            ul_RejctRes.UpdateTestResult(TestResult.Fail);
                                            ul_RejctRes.UpdateTestDesc(string.Format("[FAIL] UUT is a {0} and it sent " + tstSnkCap.msgType.DeclaredName() +
                                                               " at the protocol index " + tstSnkCap.ActualGlobalIndex, ModuleHelper.DUTType.DeclaredName()));
                                        }                                      
                                    }
                                    else
                                    {
                                        if (rev == PD_Spec_Revision.Rev_1)
                                        {
                                            if (tstSnkCap.msgType == MsgType.SOFT_RESET)
                                            {
                                                ul_RejctRes.UpdateTestResult(TestResult.Pass);
                                                ul_RejctRes.UpdateTestDesc(string.Format("UUT is a {0} and it sent " + tstSnkCap.msgType.DeclaredName() + " at the protocol index " + tstSnkCap.ActualGlobalIndex, ModuleHelper.DUTType.DeclaredName()));
                                            }
                                            else
                                            {
                                                ul_RejctRes.UpdateTestResult(TestResult.Fail);
                                                ul_RejctRes.UpdateTestDesc(string.Format("[FAIL] UUT is a {0} and it sent " + tstSnkCap.msgType.DeclaredName() + " at the protocol index " + tstSnkCap.ActualGlobalIndex, ModuleHelper.DUTType.DeclaredName()));
                                            }
                                        }
                                        else
                                        {
                                            if (tstSnkCap.msgType == MsgType.WAIT)
                                            {
                                                ul_RejctRes.UpdateTestResult(TestResult.Pass);
                                                ul_RejctRes.UpdateTestDesc(string.Format("UUT is a {0} and it sent " + tstSnkCap.msgType.DeclaredName() + " at the protocol index " + tstSnkCap.ActualGlobalIndex, ModuleHelper.DUTType.DeclaredName()));
                                            }
                                            else
                                            {
                                                ul_RejctRes.UpdateTestResult(TestResult.Fail);
                                                ul_RejctRes.UpdateTestDesc(string.Format("[FAIL] UUT is a {0} and it sent " + tstSnkCap.msgType.DeclaredName() + " at the protocol index " + tstSnkCap.ActualGlobalIndex, ModuleHelper.DUTType.DeclaredName()));
                                            }
                                        }
                                    }
                                    result.AddTest(ul_RejctRes);
                                }
                                else
                                {
                                    ul_RejctRes.UpdateTestResult(TestResult.Fail);
                                    ul_RejctRes.UpdateTestDesc(string.Format("UUT initiated {0} ", tstSnkCap.msgType.DeclaredName()) +
                                    string.Format("for Get_Sink_Capability message at protocol index {0}", tstSnkCap.ActualGlobalIndex));
                                }
                            }
                        }
                        else
                        {
                            // No reply at all is a Fail under the first id, and the returned index
                            // stays at the request.
                            ul_GetSnkCapRes.UpdateTestResult(TestResult.Fail);
                            ul_GetSnkCapRes.UpdateTestDesc(string.Format("UUT failed to respond for Get_Sink_Cap at protocol index {0}.", tstrGetSnkCap.ActualGlobalIndex));
                            result.AddTest(ul_GetSnkCapRes);
                        }
                    }
                    else
                    {
                        ul_GetSnkCapRes.UpdateTestResult(TestResult.Warning);

                        ul_GetSnkCapRes.UpdateTestDesc("Tester failed to initiate Get_Sink_Cap message");
                        result.AddTest(ul_GetSnkCapRes);
                    }
                }

            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
            return lastInd;
        }
        //TEST.PD.PROT.ALL.4#4
        private void ValidateHardResetResponse(int msgInd, PDTestResult result, AtomicMessageSequence seqHardReset)
        {
            try
            {
                PDTestResult ulReqResult = new PDTestResult("UUT Request check ", "TEST.PD.PROT.ALL.4#4");
                PDTestResult ulHrResult = new PDTestResult("HardReset response check ", "TEST.PD.PROT.ALL.4#5");
                PDTestResult ulSrCapHrResult = new PDTestResult("Source Capability timing check", "TEST.PD.PROT.ALL.4#6");

                List<PDMessage> messageList = m_ObjConfHelp.StrmServ.ObjCClinestreamer_PortA.TotalmsgList;
                ValidateMsgSeq MessageData = new ValidateMsgSeq(MsgType.HARD_RESET, true, 0, SOP_TYPE.HARD_RESET, 0, MsgTypeSec.Null);
                PDMessage msg = m_ObjPD2Helper.objHelper.Get_PDMessage(messageList, MessageData, SOP_TYPE.SOP_MSG, null, msgInd);
                bool isSinkTest = m_ObjPD2Helper.ExecuteSnkCondition(currentTestCondition);
                if (msg != null && seqHardReset.ExpAMS.AmsElement.Count > 1)
                {
                    bool isReqMSg = false;
                    // The first Accept search uses the role from GetInitialTesterRole. If nothing
                    // is found, it searches again with false and sets isReqMSg, and that flag then
                    // controls the PS_RDY search.
                    bool bInit = GetInitialTesterRole(result, ref isReqMSg);
                    ValidateMsgSeq data = new ValidateMsgSeq(MsgType.ACCEPT, bInit, 0, SOP_TYPE.SOP_MSG, msg.ActualGlobalIndex, MsgTypeSec.Null);

                    PDMessage Acc_PwrRdyMsg = m_ObjPD2Helper.objHelper.Get_PDMessage(messageList, data, SOP_TYPE.SOP_MSG, data, msg.ActualGlobalIndex);
                    if (Acc_PwrRdyMsg == null)
                    {
                        bInit = false;
                        data = new ValidateMsgSeq(MsgType.ACCEPT, bInit, 0, SOP_TYPE.SOP_MSG, msg.ActualGlobalIndex, MsgTypeSec.Null);

                        Acc_PwrRdyMsg = m_ObjPD2Helper.objHelper.Get_PDMessage(messageList, data, SOP_TYPE.SOP_MSG, data, msg.ActualGlobalIndex);
                        isReqMSg = true;
                    }
                    if (Acc_PwrRdyMsg != null)
                    {
                        if (Acc_PwrRdyMsg.msgType == MsgType.ACCEPT)
                        {
                            if (isSinkTest)
                            {
                                // PS_RDY is searched from one past the Accept, so the Accept
                                // itself is not matched again.
                                ValidateMsgSeq pwrRdySeq = new ValidateMsgSeq(MsgType.PS_RDY, isReqMSg, 0, SOP_TYPE.SOP_MSG, 0, MsgTypeSec.Null);
                                PDMessage PwrRdymsg = m_ObjPD2Helper.objHelper.Get_PDMessage(messageList, pwrRdySeq, SOP_TYPE.SOP_MSG, null, Acc_PwrRdyMsg.ActualGlobalIndex + 1);
                                if (PwrRdymsg != null)
                                {
                                    ulReqResult.MapPacketDetails(PwrRdymsg, ulReqResult);
                                    if (PwrRdymsg.msgType == MsgType.PS_RDY)
                                    {
                                        ulReqResult.UpdateTestResult(TestResult.Pass);
                                        ulReqResult.UpdateTestDesc(string.Format("UUT Responded with {0} message at protocol index {1}",
                                                                                   PwrRdymsg.msgType.DeclaredName(), PwrRdymsg.ActualGlobalIndex));
                                    }
                                    else
                                    {
                                        ulReqResult.UpdateTestResult(TestResult.Fail);
                                        ulReqResult.UpdateTestDesc(string.Format("Unexpected {0} message found at protocol index {1}",
                                                                              PwrRdymsg.msgType.DeclaredName(), PwrRdymsg.ActualGlobalIndex));
                                    }
                                }
                                else
                                {
                                    ulReqResult.UpdateTestResult(TestResult.Fail);
                                    ulReqResult.UpdateTestDesc(string.Format("UUT response not found at protocol index {0}", Acc_PwrRdyMsg.ActualGlobalIndex));
                                }
                                result.AddTest(ulReqResult);
                            }
                            else
                            {
                                // Requires at least two more captured messages after the Accept.
                                // Otherwise id 6 is a Warning and id 5 still passes.
                                if ((Acc_PwrRdyMsg.ActualGlobalIndex + 2) < messageList.Count)
                                {
                                    // The message tested for id 6 is the Accept found above, and
                                    // it must come from the UUT.
                                    PDMessage Sr_CapMsg = Acc_PwrRdyMsg;

                                    if (Sr_CapMsg != null)
                                    {
                                        ulSrCapHrResult.MapPacketDetails(Sr_CapMsg, ulSrCapHrResult);

                                        if (Sr_CapMsg.msgType == MsgType.ACCEPT && Sr_CapMsg.IsTesterMsg == false)
                                        {
                                            ulSrCapHrResult.UpdateTestResult(TestResult.Pass);
                                            // Searches the real-time data backwards from the
                                            // message start, within tFirstSourceCap_Max plus
                                            // 0.050, for the tick where VBUS reached vSafe5V_Min.
                                            // -1 means no such point was captured.
                                            long vbusreq = FWAppObj.FWHost.RTDataManager.GetClockTickForValue_InReverse(3, Sr_CapMsg.dStartTime, PDSpecLimits.tFirstSourceCap_Max + .050, PDSpecLimits.vSafe5V_Min, false);
                                            PDValidationHelper.LogExceptionIntoDebugLogger(string.Format("vbusreq : {0}", vbusreq));
                                            if (vbusreq != -1)
                                            {
                                                ulHrResult.UpdateTestResult(TestResult.Pass);

                                                double tStamp = FWAppObj.FWHost.RTDataManager.GetTimeForTicks(vbusreq);
                                                // Times are multiplied by 1000 and reported as
                                                // milliseconds. Example: VBUS at 1.100 and the
                                                // message at 1.280 give 180 ms, which is under 250
                                                // and passes.
                                                double timeDiff = (Sr_CapMsg.dStartTime - tStamp);

                                                timeDiff = timeDiff * 1000;

                                                if (timeDiff < 250)
                                                {
                                                    ulSrCapHrResult.UpdateTestResult(TestResult.Pass);
                                                    ulSrCapHrResult.UpdateTestDesc("DUT initiate first source cap within 250ms. Obtained time difference is " + timeDiff.ToString() + "ms");
                                                }
                                                else
                                                {
                                                    ulSrCapHrResult.UpdateTestResult(TestResult.Fail);
                                                    ulSrCapHrResult.UpdateTestDesc("DUT failed to initiate first source cap within 250ms. Obtained time difference is " + timeDiff.ToString() + "ms");

                                                }

                                            }
                                            else
                                            {
                                                ulHrResult.UpdateTestResult(TestResult.Pass);
                                                ulSrCapHrResult.UpdateTestResult(TestResult.Warning);
                                                ulSrCapHrResult.UpdateTestDesc("Tester failed to capture Vbus signal. Please rerun the test case.");
                                            }
                                        }
                                        else
                                        {
                                            ulHrResult.UpdateTestResult(TestResult.Pass);
                                            ulSrCapHrResult.UpdateTestResult(TestResult.Fail);
                                            ulSrCapHrResult.UpdateTestDesc(string.Format("Unexpected {0} message found at protocol index {1}",
                                            Sr_CapMsg.msgType.DeclaredName(), Sr_CapMsg.ActualGlobalIndex));
                                        }
                                    }
                                    else
                                    {
                                        ulHrResult.UpdateTestResult(TestResult.Pass);
                                        ulSrCapHrResult.UpdateTestResult(TestResult.Fail);
                                        ulSrCapHrResult.UpdateTestDesc("UUT initiated Source Capability message not found");
                                    }
                                }
                                else
                                {
                                    ulHrResult.UpdateTestResult(TestResult.Pass);
                                    ulSrCapHrResult.UpdateTestResult(TestResult.Warning);
                                    ulSrCapHrResult.UpdateTestDesc("Could not find expected message sequence. Please Rerun the test case");
                                }

                                result.AddTest(ulHrResult);
                                result.AddTest(ulSrCapHrResult);

                            }
                        }
                        else
                        {
                            ulReqResult.UpdateTestResult(TestResult.Fail);
                            ulReqResult.UpdateTestDesc(string.Format("UUT responded with {0} at protocol index {1}", Acc_PwrRdyMsg.msgType.DeclaredName(), Acc_PwrRdyMsg.ActualGlobalIndex));
                            result.AddTest(ulReqResult);
                        }
                    }
                    else
                    {
                        // When no Accept is found on either try, bInit is false after the retry,
                        // so the parent gets Fail blaming the UUT. The Tester Warning is only
                        // possible if bInit is true here.
                        TestResult res = TestResult.Fail;
                        OriginType OrgType = OriginType.UUT;
                        if (bInit)
                        {
                            res = TestResult.Warning;
                            OrgType = OriginType.Tester;
                        }

                        result.UpdateTestResult(res);
                        result.UpdateTestDesc(string.Format("{0} failed to send {1} message after Hardreset", OrgType.DeclaredName(), MsgType.ACCEPT.DeclaredName()));
                        m_ObjPD2Helper.updatePDTestResult_usingParams(TestResult.Fail, ulReqResult, ulHrResult, ulSrCapHrResult);
                        if (isSinkTest)
                            result.AddTest(ulReqResult);

                        result.AddTest(ulHrResult);
                        result.AddTest(ulSrCapHrResult);
                    }
                }
                else
                {
                    m_ObjPD2Helper.updatePDTestResult_usingParams(TestResult.Fail, ulReqResult, ulHrResult, ulSrCapHrResult);
                    m_ObjPD2Helper.UpdateInComplete_Seq(result, seqHardReset);
                    if (isSinkTest)
                        result.AddTest(ulReqResult);
                    result.AddTest(ulHrResult);
                    result.AddTest(ulSrCapHrResult);
                }
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
        }
        /// <summary>
        /// Decides whether the tester or the UUT is expected to send the Accept first, by matching
        /// the result's TestName against two test-condition names. This works only because Validate
        /// copies the condition name into TestName first. Those two conditions return false with
        /// isReqMSg true; every other name returns true with isReqMSg false.
        /// </summary>
        public bool GetInitialTesterRole(PDTestResult result, ref bool isReqMSg)
        {
            bool bInit = true;
            try
            {
                if (result.TestName == PDM_TestConditions.NO_SNK.DeclaredName()
                    || result.TestName == PDM_TestConditions.SRC_WITH_UNCONSTRAINED_PD_PWR.DeclaredName())
                {
                    bInit = false;
                    isReqMSg = true;
                }
                else
                {
                    bInit = true;
                    isReqMSg = false;
                }

            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
            return bInit;
        }
        /// <summary>
        /// Records under id 7 whether the tester sent the given reset signal. It passes only when
        /// the message found from the AMS's first element has the matching type and came from the
        /// tester. If both resets are checked, two id-7 entries are added, told apart by their
        /// names.
        /// </summary>
        private void ValidateResetresponse_Cable(AtomicMessageSequence seqHardReset, PDTestResult result, bool IsHardReset, CurrentIterationDetails objCurrentIterationData)
        {
            try
            {
                string type;
                MsgType msgState;

                SOP_TYPE sopType;
                if (!IsHardReset)
                {
                    type = "Cable Reset";
                    msgState = MsgType.CABLE_RESET;
                    sopType = SOP_TYPE.CABLE_RESET;
                }
                else
                {
                    type = "Hard Reset";
                    msgState = MsgType.HARD_RESET;
                    sopType = SOP_TYPE.HARD_RESET;
                }

                PDTestResult ulHrResult = new PDTestResult(type + " response check ", "TEST.PD.PROT.ALL.4#7");

                // An empty AMS gives -1, and index 0 is treated like a missing message, so both
                // end in a Warning.
                int stIndex = seqHardReset.ExpAMS.AmsElement.Count > 0 ? seqHardReset.ExpAMS.AmsElement[0].ObtainedPDMsgIndex : -1;
                if (stIndex > 0)
                {
                    ValidateMsgSeq MessageData = new ValidateMsgSeq(msgState, true, 0, sopType, 0, MsgTypeSec.Null);

                    PDMessage msg = m_ObjPD2Helper.objHelper.Get_PDMessage(objCurrentIterationData.msgList, MessageData, SOP_TYPE.SOP_MSG, null, stIndex);
                    if (msg != null)
                    {
                        if (msg.msgType == msgState && msg.IsTesterMsg == true)
                        {
                            ulHrResult.UpdateTestResult(TestResult.Pass);
                            ulHrResult.UpdateTestDesc(string.Format("{0} initiated {1} message at protocol index {2}.", OriginType.Tester.DeclaredName(), msg.msgType.DeclaredName(), msg.ActualGlobalIndex));
                        }
                        else
                        {
                            ulHrResult.UpdateTestResult(TestResult.Warning);
                            ulHrResult.UpdateTestDesc(string.Format("{0} failed to initiate {1} message.", OriginType.Tester.DeclaredName(), type));
                        }
                    }
                    else
                    {
                        ulHrResult.UpdateTestResult(TestResult.Warning);
                        ulHrResult.UpdateTestDesc(string.Format("{0} failed to initiate {1} message.", OriginType.Tester.DeclaredName(), type));
                    }
                }
                else
                {
                    ulHrResult.UpdateTestResult(TestResult.Warning);
                    ulHrResult.UpdateTestDesc(string.Format("{0} failed to initiate {1} message.", OriginType.Tester.DeclaredName(), type));
                }

                result.AddTest(ulHrResult);
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }

        }
        /// <summary>
        /// Finds the tester's SOP' Discover ID from stInd and the UUT reply after it. The check
        /// passes only for an ACK that echoes the request's MessageID. Returns the ACK's index on a
        /// pass, otherwise the request's index, or 0 when no request is found. Example: request at
        /// 20 and ACK at 21 with the same ID returns 21.
        /// </summary>
        private int ValidateCableUUTResponse(int stInd, PDTestResult result, string asserIndex = "1")
        {
            int lastInd = 0;
            try
            {
                PDTestResult ul_GetSnkCapRes = new PDTestResult("Discover ID response check - Cable UUT", "TEST.PD.PROT.ALL.4#" + asserIndex);
                List<PDMessage> messageList = m_ObjConfHelp.StrmServ.ObjCClinestreamer_PortA.TotalmsgList;
                ValidateMsgSeq MessageData = new ValidateMsgSeq(VDM_CMD.DISCOVER_ID, VDM_CMD_Type.INITIATOR, true, 0, SOP_TYPE.SOP_PRIME_MSG, 0, MsgType.VENDOR_DEFINED);
                PDMessage tstrGetSnkCap = m_ObjPD2Helper.objHelper.Get_PDMessage(messageList, MessageData, SOP_TYPE.SOP_PRIME_MSG, null, stInd);
                int msgIndex;
                if (tstrGetSnkCap != null)
                {
                    lastInd = tstrGetSnkCap.ActualGlobalIndex;
                    // The reply search starts one past the request, so the request cannot match
                    // itself.
                    PDMessage UUT_res = m_ObjPD2Helper.GetPDMsgResponseFromList(messageList, tstrGetSnkCap.ActualGlobalIndex + 1, MessageData, out msgIndex);
                    if (UUT_res != null)
                    {
                        if (UUT_res.vdmCmdType == VDM_CMD_Type.RESP_ACK)
                        {
                            if (UUT_res.msgID == tstrGetSnkCap.msgID)
                            {
                                ul_GetSnkCapRes.UpdateTestResult(TestResult.Pass);
                                ul_GetSnkCapRes.UpdateTestDesc(
                                  string.Format("Responded with {0} message for tester initiated Discover ID at protocol index#{1}", UUT_res.msgType.DeclaredName(), UUT_res.ActualGlobalIndex));
                                lastInd = UUT_res.ActualGlobalIndex;
                            }
                            else
                            {
                                ul_GetSnkCapRes.UpdateTestResult(TestResult.Fail);
                                ul_GetSnkCapRes.UpdateTestDesc(
                                    string.Format("Expected Message ID: {0} but Obtained Message ID: {1} at protocol index#{2}", tstrGetSnkCap.msgID, UUT_res.msgID, UUT_res.ActualGlobalIndex));
                            }
                        }
                        else
                        {
                            ul_GetSnkCapRes.UpdateTestResult(TestResult.Fail);
                            ul_GetSnkCapRes.UpdateTestDesc(string.Format("Unexpected {0} message found at protocol index#{1}", UUT_res.msgType.DeclaredName(), UUT_res.ActualGlobalIndex));
                        }
                    }
                    else
                    {
                        ul_GetSnkCapRes.UpdateTestResult(TestResult.Fail);
                        ul_GetSnkCapRes.UpdateTestDesc(string.Format("Response message not found for tester initiated Discover ID at protocol index#{0}", tstrGetSnkCap.ActualGlobalIndex));
                    }
                }
                else
                {
                    ul_GetSnkCapRes.UpdateTestResult(TestResult.Warning);
                    ul_GetSnkCapRes.UpdateTestDesc("Tester initiated Discover ID message not found");
                }
                result.AddTest(ul_GetSnkCapRes);
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
            return lastInd;
        }
        //TEST.PD.PROT.ALL.4#11
        private int ValidateCableUUTResponse_NonIncrementededCase(bool bIsFirstGetSnkCap, int stInd, PDTestResult result)
        {
            int lastInd = 0;
            try
            {
                PDTestResult ul_GetSnkCapRes = new PDTestResult("Discover ID response check ", "TEST.PD.PROT.ALL.4#11");
                List<PDMessage> messageList = m_ObjConfHelp.StrmServ.ObjCClinestreamer_PortA.TotalmsgList;
                ValidateMsgSeq MessageData = new ValidateMsgSeq(VDM_CMD.DISCOVER_ID, VDM_CMD_Type.INITIATOR, true, 0, SOP_TYPE.SOP_PRIME_MSG, 0, MsgType.VENDOR_DEFINED);
                // Unlike ValidateCableUUTResponse, this search passes no SOP type, only the
                // message template.
                PDMessage tstrGetSnkCap = m_ObjPD2Helper.objHelper.GetPDMsgFromList(messageList, MessageData, stInd);

                if (tstrGetSnkCap != null)
                {
                    lastInd = tstrGetSnkCap.ActualGlobalIndex;

                    int msgIndex;
                    PDMessage UUT_res = m_ObjPD2Helper.GetPDMsgResponseFromList(messageList, tstrGetSnkCap.ActualGlobalIndex + 1, MessageData, out msgIndex);

                    if (UUT_res != null)
                    {
                        ul_GetSnkCapRes.UpdateTestResult(TestResult.Fail);
                        ul_GetSnkCapRes.UpdateTestDesc(
                             string.Format("UUT initiated {0} for tester initiated Discover ID at protocol index {1}", UUT_res.msgType.DeclaredName(), UUT_res.ActualGlobalIndex));
                    }
                    else
                    {
                        ul_GetSnkCapRes.UpdateTestResult(TestResult.Pass);
                        ul_GetSnkCapRes.UpdateTestDesc(
                                      string.Format("UUT ignored to respond for tester initiated Discover ID at protocol index {0}", tstrGetSnkCap.ActualGlobalIndex));
                    }
                    result.AddTest(ul_GetSnkCapRes);
                }
                else
                {
                    ul_GetSnkCapRes.UpdateTestResult(TestResult.Warning);
                    ul_GetSnkCapRes.UpdateTestDesc("Tester failed to initiate Discover ID message");
                    result.AddTest(ul_GetSnkCapRes);
                }
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
            return lastInd;
        }
        #endregion
        #region Helper Function
        /// <summary>
        /// Validate Tester Getsink cap msgID is 0 for all trails
        /// </summary>
        /// <param name="amsSeq"></param>
        /// <param name="ObjTestResult"></param>
        /// <param name="objCurrentIterationData"></param>
        /// <param name="nextCheckIdIndex"></param>
        private void ValidateGetSinkCapMsgIDSequence(AtomicMessageSequence amsSeq, PDTestResult ObjTestResult, CurrentIterationDetails objCurrentIterationData, int nextCheckIdIndex)
        {
            bool blsreUu = false;
            PDMessage ptr = null;
            try
            {
                int AmsIndex, PDmsgIndex; //This variable is used to find AMS index in the specified AMS list, which corresponds to a PD Protocol message index.
                // The value returned by GetObtIndex is used directly as a position in msgList,
                // with a bounds check that falls back to null.
                AmsIndex = amsSeq.ExpAMS.GetObtIndex(MsgType.GET_SINK_CAP, out PDmsgIndex);
                ptr = (AmsIndex >= 0 && AmsIndex < objCurrentIterationData.msgList.Count) ? objCurrentIterationData.msgList[AmsIndex] : null;
                if (ptr != null && ptr.msgType == MsgType.GET_SINK_CAP && ptr.IsTesterMsg == true)
                {
                    blsreUu = ptr.msgID == 0;
                    if (blsreUu == false)
                    {
                        #region Execute this if there is BC soft reset at DUT side.

                        // If the first request's ID is not 0, later tester-initiated Get_Sink_Cap
                        // sequences are searched, up to the AMS of nextCheckIdIndex or the last
                        // AMS. Example: an end AMS index of 5 tries stPoint 1 to 4 and stops at
                        // the first one whose request has MessageID 0.
                        AtomicMessageSequence endAMS = LibExtension.GetAMSForMsg(objCurrentIterationData.amsList, nextCheckIdIndex, true);
                        endAMS = endAMS == null ? objCurrentIterationData.amsList[objCurrentIterationData.amsList.Count - 1] : endAMS;
                        int stPoint = 1;
                        while (stPoint < endAMS.AmsIndex)
                        {
                            GetDesiredAMS_Param cfg = new GetDesiredAMS_Param(amsSeq.AmsIndex, objCurrentIterationData.iSPAmsList, AMSName.Get_Sink_CAP, SOP_TYPE.SOP_MSG, false, false);
                            AtomicMessageSequence reSeq = m_ObjPD2Helper.GetDesiredAMS(cfg, true, stPoint, AMSStatus.Complete, false, true,
                                                                                 AMSStatus_Secondary.NotStarted);
                            if ((reSeq?.BIsAMSstarted == true) && reSeq.m_AMSName == AMSName.Get_Sink_CAP && reSeq.BIsTesterInit == true)
                            {
                                //Check for Bc soft reset else goto next
                                AmsIndex = reSeq.ExpAMS.GetObtIndex(MsgType.GET_SINK_CAP, out PDmsgIndex);
                                ptr = (AmsIndex >= 0 && AmsIndex < objCurrentIterationData.msgList.Count) ? objCurrentIterationData.msgList[AmsIndex] : null;
                                if (ptr != null && ptr.msgType == MsgType.GET_SINK_CAP && ptr.msgID == 0)
                                {
                                    blsreUu = true;
                                    break;
                                }
                            }
                            stPoint++;
                        }
                        #endregion
                    }
                    // The message reports ptr as last assigned, which after a failed search is the
                    // last request the loop looked at.
                    ObjTestResult.UpdateTestResult(blsreUu ? TestResult.Pass : TestResult.Fail);
                    ObjTestResult.UpdateTestDesc(string.Format("For {0} message Expected Message ID: 0 and obtained {1} at protocol index {2}.",
                                                ptr.msgType.DeclaredName(), ptr.msgID, ptr.ActualGlobalIndex));
                }
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
        }
        /// <summary>
        /// Validate Hard Reset Msg for all trails
        /// </summary>
        /// <param name="objCurrentIterationData"></param>
        /// <param name="ObjTestResult"></param>
        /// <param name="hardResetMsg"></param>
        /// <param name="seqHardReset"></param>
        /// <returns></returns>
        private bool ValidateTesterHardReset(CurrentIterationDetails objCurrentIterationData, PDTestResult ObjTestResult, ref PDMessage hardResetMsg, ref AtomicMessageSequence seqHardReset)
        {
            bool l_bhardReset = false;
            try
            {
                GetDesiredAMS_Param amsData = new GetDesiredAMS_Param(objCurrentIterationData.iStAmsList, objCurrentIterationData.iSPAmsList, AMSName.Hard_Reset, SOP_TYPE.HARD_RESET, false, false);

                //Search for AMS index having element of HardReset
                seqHardReset = m_ObjPD2Helper.GetDesiredAMS(amsData, true, 0, AMSStatus.Complete, false, true, AMSStatus_Secondary.NotStarted);

                if (seqHardReset != null && seqHardReset.BIsTesterInit == true && seqHardReset.m_AMSName == AMSName.Hard_Reset)
                {
                    ValidateMsgSeq MessageData = new ValidateMsgSeq(MsgType.HARD_RESET, true, 0, SOP_TYPE.HARD_RESET, 0, MsgTypeSec.Null);
                    //Searching message index corrsponding to AMS index.
                    int stIndex = 0;
                    l_bhardReset = m_ObjPD2Helper.IsAMSElementPresentCheck(seqHardReset, stIndex, ObjTestResult, MessageData, out hardResetMsg);
                }
                else
                {
                    ObjTestResult.UpdateTestResult(TestResult.Warning);
                    ObjTestResult.UpdateTestDesc(string.Format("{0} Hard Reset Sequence not found", OriginType.Tester.DeclaredName()));
                }
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
            return l_bhardReset;
        }


        /// <summary>
        /// Looks for the tester Hard Reset and the Cable Reset sequences separately in this mode's
        /// AMS range and checks each one found under id 7. A Warning is written only when neither
        /// is present.
        /// </summary>
        private void ValidateTesterReset(CurrentIterationDetails objCurrentIterationData, PDTestResult ObjTestResult)
        {
            try
            {
                //Search for Tester Hard Reset Sequence
                GetDesiredAMS_Param amsData = null;
                //Hard Reset Validation
                amsData = new GetDesiredAMS_Param(objCurrentIterationData.iStAmsList, objCurrentIterationData.iSPAmsList, AMSName.Hard_Reset, SOP_TYPE.HARD_RESET, false, false);

                //Search for AMS index having element of HardReset
                AtomicMessageSequence seqHardReset = m_ObjPD2Helper.GetDesiredAMS(amsData, true, 0, AMSStatus.Complete, false, true,
                                                                                       AMSStatus_Secondary.NotStarted);

                if (seqHardReset != null)
                {
                    ValidateResetresponse_Cable(seqHardReset, ObjTestResult, true, objCurrentIterationData);
                }

                //Cable Reset Validation
                amsData = new GetDesiredAMS_Param(objCurrentIterationData.iStAmsList, objCurrentIterationData.iSPAmsList, AMSName.Cable_Reset, SOP_TYPE.CABLE_RESET, false, false);

                //Search for AMS index having element of CableReset
                AtomicMessageSequence seqCableReset = m_ObjPD2Helper.GetDesiredAMS(amsData, true, 0, AMSStatus.Complete, false, true,
                                                                                       AMSStatus_Secondary.NotStarted);
                if (seqCableReset != null)
                {
                    ValidateResetresponse_Cable(seqCableReset, ObjTestResult, false, objCurrentIterationData);
                }

                if (seqHardReset == null && seqCableReset == null)
                {
                    ObjTestResult.UpdateTestResult(TestResult.Warning);
                    ObjTestResult.UpdateTestDesc(string.Format("{0} Hard Reset or Cable Reset Sequence not found.", OriginType.Tester.DeclaredName()));
                }
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
        }
        #endregion
    }
}
