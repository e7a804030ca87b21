/*
 * Sends a reserved (unrecognized) message to the device under test and grades its reply, once for
 * each PD revision. Configure sets m_SupportedPDVersion and IsPD2, then calls
 * ConstructAfterPDCMessageGroup and base.Configure, first for PD2.0 and then for PD3.0, so each
 * pass builds its own post-contract message group. Validate walks the supported PD modes, finds
 * each mode's AMS and assertion index ranges, and passes them to Validation_FW_Implemented_Config.
 * That method either grades a source/sink reply by revision or checks that a cable answered in
 * time. SkipDUTResp adds the graded reply to the shared IgnoreList.
 */
using AppFrameWork;
using System;
using System.Collections.Generic;
using System.Linq;
using SelvaDex;
using NorveVo.AMS_validation;

namespace USB_PDModule.USBPD_Rev2.Protocol_tests
{
    /// <summary>
    /// Runs the unrecognized-message check for PD2.0 and PD3.0 against source, sink, provider,
    /// consumer, DisplayPort and active cable marker devices.
    /// </summary>
    class TEST_PD_PROT_ALL_5_Unrecognized_Message : USBPD_2_TestCase
    {

        /// <summary>
        /// IsFWImple is copied from the host once, at construction, so later changes to the host
        /// setting do not reach this instance.
        /// </summary>
        public TEST_PD_PROT_ALL_5_Unrecognized_Message(TestCaseHelper.TestCaseDetails objtstCaseDetails, USBPDConfigHelper tstrUtil, PDValidationHelper valHelper) :
            base(objtstCaseDetails, tstrUtil, valHelper)
        {
            m_SupportedPDVersion = SupportedPDMode.PD2_0_PD3_0;
            IsFWImple = AppFrameWork.FWAppObj.FWHost.PDMCurrentTestFWImpl;
        }

        /// <summary>
        /// Read by ConstructAfterPDCMessageGroup to pick the reserved-message header; Configure
        /// must set it before each rebuild.
        /// </summary>
        private bool IsPD2 = false;

        /// <summary>
        /// Configure switches this between PD2_0 and PD3_0 so that each base.Configure call sees
        /// the mode being set up.
        /// </summary>
        public override SupportedPDMode m_SupportedPDVersion { get; set; }

        /// <summary>
        /// bRes holds only the last base.Configure result, so an earlier failed pass is
        /// overwritten. In the firmware branch, bRes is true whatever base.Configure returns. If an
        /// exception is thrown, the value reached so far is returned.
        /// </summary>
        public override bool Configure()
        {
            bool bRes = false;
            try
            {
                if (IsFWImple)
                {
                    bRes = true;
                    base.Configure();
                }
                else
                {
                    if (ModuleHelper.DUTType == USBPDDeviceType.ACTIVE_ELECTRONIC_MARKER) // configuring the cable as we cant instantiate lib in source or sink config
                    {
                        // The order matters here: IsPD2 and the version must be set before
                        // ConstructAfterPDCMessageGroup, because that method reads IsPD2 to choose
                        // the header.
                        m_SupportedPDVersion = SupportedPDMode.PD2_0; IsPD2 = true; m_ObjConfHelp.dVconn_Volt = VconnVoltage.V5P0; ConstructAfterPDCMessageGroup();
                        // Tester field validation is reset to zeros before every configuration
                        // pass.
                        var valInd = new TesterFields_Validation(0, 0, 0);
                        m_ObjPD2Helper.UpdateTesterField_BU_Validation(valInd);

                        bRes = base.Configure(); // Pd2.0
                        // The same PD2.0 group is configured a second time with Vconn set to NA,
                        // giving two cable passes per revision.
                        m_ObjConfHelp.dVconn_Volt = VconnVoltage.NA; bRes = base.Configure();
                        // The PD3.0 passes repeat the PD2.0 sequence, with the header now chosen
                        // by IsPD2 = false.
                        m_SupportedPDVersion = SupportedPDMode.PD3_0; IsPD2 = false; m_ObjConfHelp.dVconn_Volt = VconnVoltage.V5P0; ConstructAfterPDCMessageGroup();
                        valInd = new TesterFields_Validation(0, 0, 0);
                        m_ObjPD2Helper.UpdateTesterField_BU_Validation(valInd);
                        bRes = base.Configure();
                        m_ObjConfHelp.dVconn_Volt = VconnVoltage.NA; bRes = base.Configure();
                    }
                    else // configuring for source/sink/dfp/ufp
                    {
                        m_SupportedPDVersion = SupportedPDMode.PD2_0; IsPD2 = true; ConstructAfterPDCMessageGroup();
                        var valInd = new TesterFields_Validation(0, 0, 0);
                        m_ObjPD2Helper.UpdateTesterField_BU_Validation(valInd);
                        bRes = base.Configure();
                        // Empties the message list of the group used for the PD2.0 pass before the
                        // PD3.0 group is built and assigned.
                        m_ObjConfHelp.MessageGroup_AfterPDC.msgList.Clear();
                        m_SupportedPDVersion = SupportedPDMode.PD3_0; IsPD2 = false; ConstructAfterPDCMessageGroup();
                        valInd = new TesterFields_Validation(0, 0, 0);
                        m_ObjPD2Helper.UpdateTesterField_BU_Validation(valInd);
                        bRes = base.Configure();
                    }

                }
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
            return bRes;

        }

        /// <summary>
        /// In firmware mode, only registers a test-init command with the firmware test id.
        /// Otherwise it builds a PHYTEST message group and stores it as MessageGroup_AfterPDC.
        /// </summary>
        public override bool ConstructAfterPDCMessageGroup()
        {
            if (IsFWImple)
            {
                // The returned id, not the literal passed in, is what gets registered on the next
                // line.
                int fwTstId = m_ObjPD2Helper.SetTestId(17, ObjTestCaseDetails.TestCaseEnum);

                m_ObjConfHelp.AddTestInitToGrpCmdPhyTest(fwTstId, m_ObjPD2Helper.IscaptiveCable.Value, false);
            }
            else
            {
                BeltaRex.FwMsgGrp bulkFwMsgGrp = new BeltaRex.FwMsgGrp();
                bulkFwMsgGrp.cfgType = BeltaRex.FwMsgCfgType.PHYTEST;

                // Tester communication stays off while the group is built and is turned back on
                // only after the group is assigned.
                m_ObjConfHelp.m_objPDCtrl.IsTesterCommEn = false;

                // Each of these five device types gets the same three-message sequence on SOP.
                if (ModuleHelper.DUTType == USBPDDeviceType.SINK
                    || ModuleHelper.DUTType == USBPDDeviceType.SOURCE
                    || ModuleHelper.DUTType == USBPDDeviceType.Provider
                    || ModuleHelper.DUTType == USBPDDeviceType.Consumer
                    || ModuleHelper.DUTType == USBPDDeviceType.DISP_PORT_DEVICE)
                {
                    //Init packet
                    var msgCfg1 = new BeltaRex.FwMsgCfg(false, false, SOP_TYPE.SOP, true);
                    msgCfg1.UpdateHeader(282, 0, 0, false);
                    bulkFwMsgGrp.msgList.Add(msgCfg1);

                    //Soft reset packet
                    var msgCfg2 = new BeltaRex.FwMsgCfg(false, false, SOP_TYPE.SOP, true);
                    // The TxTimer value applies only to this second message.
                    msgCfg2.TxTimer = 600;
                    // This call must stay before the AddRange, because the copied bytes are
                    // m_databuffer_PDC as it stands after it.
                    m_ObjConfHelp.m_objPDCtrl.InsertAssertionMessageListTimestamp(1, 1);
                    msgCfg2.MsgHdrPld.AddRange(m_ObjConfHelp.m_objPDCtrl.m_databuffer_PDC);
                    bulkFwMsgGrp.msgList.Add(msgCfg2);

                    // Tester initiate reserved message
                    var msgCfg3 = new BeltaRex.FwMsgCfg(true, true, SOP_TYPE.SOP, false);
                    // The header arguments differ only by revision: (31, 2) for PD3.0 and (14, 1)
                    // for PD2.0.
                    if (!IsPD2) msgCfg3.UpdateHeader(31, 2, 0, false);
                    else msgCfg3.UpdateHeader(14, 1, 0, false);
                    bulkFwMsgGrp.msgList.Add(msgCfg3);

                }
                else if (ModuleHelper.DUTType == USBPDDeviceType.ACTIVE_ELECTRONIC_MARKER)
                {
                    // Cable markers are addressed on SOP_PRIME, and the last header argument is
                    // true only in this branch.
                    var msgCfg4 = new BeltaRex.FwMsgCfg(true, true, SOP_TYPE.SOP_PRIME, false);
                    if (!IsPD2) msgCfg4.UpdateHeader(31, 2, 7, true);
                    else msgCfg4.UpdateHeader(14, 1, 7, true);
                    // The payload holds seven words, which matches the 7 passed as the third
                    // header argument.
                    msgCfg4.UpdatePayload(new List<uint> { 0x01020102, 0x05040302, 0x09080706, 0x0D0C0B0A, 0x11100F0E, 0x15141312, 0x19181716 });
                    bulkFwMsgGrp.msgList.Add(msgCfg4);
                }
                // For any DUT type not listed above, the assigned group is an empty PHYTEST group.
                m_ObjConfHelp.MessageGroup_AfterPDC = bulkFwMsgGrp;
                m_ObjConfHelp.m_objPDCtrl.IsTesterCommEn = true;
            }
            return true;
        }

        public override TestCaseHelper.PDTestResult Validate()
        {
            base.Validate();

            TestCaseHelper.PDTestResult ObjPDValidationResult = new TestCaseHelper.PDTestResult("Unrecognized Message", "");

            // If the assertion check reports true, the result is returned with no per-mode
            // sub-results.
            if (m_ObjPD2Helper.Check_PC_CP_Assertion(ObjPDValidationResult))
                return ObjPDValidationResult;
            try
            {
                #region All Kind of AMS collection

                var PDTstAMSList = m_ObjConfHelp.StrmServ.GetAMSList_PortA;
                // Modes are visited in the dictionary's enumeration order, and the iteration index
                // is what GetAMSStSpInd and GetAssertionPacketStSpInd use to pick ranges.
                var Supported_PD_mode = m_ObjPD2Helper.m_SupportedPDModes_Details.DictPDModeIndex.ToList();


                #endregion
                #region Index initialization
                int iStAmsList = 0, iSPAmsList = 0;
                PD_Spec_Revision rev = PD_Spec_Revision.Rsvd;
                TestCaseHelper.PDTestResult st2_PD2lTest = new TestCaseHelper.PDTestResult("Unrecognized Message Check PD2 Mode", "");
                TestCaseHelper.PDTestResult st2_PD3Test = new TestCaseHelper.PDTestResult("Unrecognized Message Check PD3 Mode", "");
                #endregion

                var msgList = m_ObjConfHelp.StrmServ.ObjCClinestreamer_PortA.TotalmsgList;

                for (var iSPIter = 0; iSPIter < Supported_PD_mode.Count; iSPIter++)
                {
                    // Indices start at -1 for every mode, so a range the helper leaves unset stays
                    // -1 instead of carrying over from the previous mode.
                    iStAmsList = -1; rev = Supported_PD_mode[iSPIter].Value.rev; iSPAmsList = -1;
                    st2_PD2lTest = new TestCaseHelper.PDTestResult("Unrecognized Message Check PD2 Mode", "");
                    st2_PD3Test = new TestCaseHelper.PDTestResult("Unrecognized Message Check PD3 Mode", "");

                    // Finds this mode's start and stop positions inside the port A AMS list.
                    m_ObjPD2Helper.m_SupportedPDModes_Details.GetAMSStSpInd(iSPIter, out iStAmsList, out iSPAmsList, PDTstAMSList);

                    // New result objects are made for every mode, so checks #1 and #2 never
                    // accumulate across modes.
                    TestCaseHelper.PDTestResult st1cableResp = new TestCaseHelper.PDTestResult("Cable UUT Response Check", "TEST.PD.PROT.ALL.5#1");

                    TestCaseHelper.PDTestResult st2Src_R_Snk = new TestCaseHelper.PDTestResult("Source or Sink UUT Response Check", "TEST.PD.PROT.ALL.5#2");
                    int assertionStMsgInd = 0, assertionSpMsgInd = 0;
                    // The assertion packet range is looked up in the streamer's full message list,
                    // not in the AMS list.
                    m_ObjPD2Helper.m_SupportedPDModes_Details.GetAssertionPacketStSpInd(iSPIter, out assertionStMsgInd, out assertionSpMsgInd, msgList);

                    var objCurrentIterationData = new CurrentIterationDetails(msgList, assertionStMsgInd, assertionSpMsgInd, PDTstAMSList, iStAmsList, iSPAmsList);

                    // Per-mode sub-results are added only in firmware mode. Otherwise Validate
                    // returns just the overall result built above.
                    if (IsFWImple)
                    {
                        // The revision picks which result object is filled. Both take their test
                        // name from the mode entry before validation.
                        if (rev == PD_Spec_Revision.PD2_0)
                        {
                            st2_PD2lTest.TestName = Supported_PD_mode[iSPIter].Value.TestConditionName;
                            st2_PD2lTest = Validation_FW_Implemented_Config(objCurrentIterationData,
                                       rev, st2_PD2lTest, st1cableResp, st2Src_R_Snk, Supported_PD_mode[iSPIter].Value.TestCondition);
                            ObjPDValidationResult.AddTest(st2_PD2lTest);

                        }
                        else
                        {
                            st2_PD3Test.TestName = Supported_PD_mode[iSPIter].Value.TestConditionName;
                            st2_PD3Test = Validation_FW_Implemented_Config(objCurrentIterationData,
                                       rev, st2_PD3Test, st1cableResp, st2Src_R_Snk, Supported_PD_mode[iSPIter].Value.TestCondition);
                            ObjPDValidationResult.AddTest(st2_PD3Test);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
            return ObjPDValidationResult;
        }

        /// <summary>
        /// The test condition decides the branch: when it applies, the source/sink reply is graded
        /// into st2Src_R_Snk, and otherwise the cable response time goes into st1cableResp. The
        /// filled sub-result is added to ObjTestResult, which is returned.
        /// </summary>
        private TestCaseHelper.PDTestResult Validation_FW_Implemented_Config(CurrentIterationDetails objCurrentIterationData, PD_Spec_Revision rev,
            TestCaseHelper.PDTestResult ObjTestResult, TestCaseHelper.PDTestResult st1cableResp, TestCaseHelper.PDTestResult st2Src_R_Snk, PDM_TestConditions testCondition)
        {
            try
            {
                var msgList = objCurrentIterationData.msgList;


                #region Validation based on Main test condition -Cable/Source/Sink

                if (m_ObjPD2Helper.ExecuteOnTestCondition(testCondition))
                {
                    int StAmsChkInd = 1, stAmsSrcInd = 0, spAmsSrcind = 0;

                    // Looks up AMS56R with check index 1. A null result means no sub-result is
                    // added for this mode.
                    AtomicMessageSequence objAMS = m_ObjPD2Helper.FindAMSForCheckID(ObjTestResult, StAmsChkInd, objCurrentIterationData, out stAmsSrcInd, out spAmsSrcind, AMSName.AMS56R_SrcSnk_UnreconMsg_Resp);
                    if (objAMS != null)
                    {
                        ValidateMsgSeq valInd;
                        int reslt;
                        // This describes the reply being looked for after the reserved message,
                        // which is a reply of secondary type SEC_ResMsg on SOP.
                        valInd = new ValidateMsgSeq(MsgType.Vendor_Msg_Rsvd, true, 0, SOP_TYPE.SOP, 0, MsgTypeSec.SEC_ResMsg);

                        // The first AMS element's obtained index points at the tester's reserved
                        // message in msgList.
                        int amsEleObtInd = objAMS.ExpAMS.AmsElement[0].ObtainedPDMsgIndex;
                        var objMsgtoCheck = msgList[amsEleObtInd];
                        if (objMsgtoCheck != null)
                        {
                            st2Src_R_Snk.MapPacketDetails(objMsgtoCheck, st2Src_R_Snk);
                            // The search starts one past the reserved message's global index, so
                            // the tester's own message is never taken as the reply.
                            var respPktData = m_ObjPD2Helper.GetPDMsgResponseFromList(msgList, (objMsgtoCheck.ActualGlobalIndex + 1), valInd, out reslt);

                            if (respPktData != null)
                            {
                                st2Src_R_Snk.MapPacketDetails(respPktData, st2Src_R_Snk);
                                // The reply is put on the ignore list before grading, so shared
                                // checks do not judge it again.
                                SkipDUTResp(respPktData);

                                // based on PD versions fail wrong response code - Example PD2.0 fail if DUT sends "Not_supported" | pd3.0 fail if DUT sends reject
                                if (respPktData.msgType == MsgType.NotSupported && rev == PD_Spec_Revision.PD2_0) st2Src_R_Snk.UpdateTestResult(TestResult.ResultFalse);
                                else if (respPktData.msgType == MsgType.Reject && rev == PD_Spec_Revision.PD3_0) st2Src_R_Snk.UpdateTestResult(TestResult.ResultFalse);
                                else st2Src_R_Snk.UpdateTestResult(TestResult.ResultTrue);

                                st2Src_R_Snk.UpdateTestDesc(String.Format("DUT responded with {0} message, Packet index : {1}",
                                         respPktData.msgType.DeclaredName(), respPktData.ActualGlobalIndex));
                            }
                            else
                            {
                                st2Src_R_Snk.UpdateTestResult(TestResult.ResultFalse);
                                // The description names the reply expected for the revision:
                                // Reject for PD2.0 and Not_Supported otherwise.
                                if (rev == PD_Spec_Revision.PD2_0) st2Src_R_Snk.UpdateTestDesc(String.Format("DUT failed to respond {0} for Reserved message at Packet index : {1}",
                                        MsgType.Reject.DeclaredName(), objMsgtoCheck.ActualGlobalIndex));
                                else st2Src_R_Snk.UpdateTestDesc(String.Format("DUT failed to respond {0} for Reserved message at Packet index : {1}",
                                        MsgType.NotSupported.DeclaredName(), objMsgtoCheck.ActualGlobalIndex));
                            }
                        }
                        else
                        {
                            // A missing tester message is marked NotTested, not failed.
                            st2Src_R_Snk.UpdateTestResult(TestResult.NotTested);
                            st2Src_R_Snk.UpdateTestDesc("Tester initiated Reserved message not found");
                        }
                        ObjTestResult.AddTest(st2Src_R_Snk);
                    }
                }
                #endregion
                #region Validation based on supporting test condition - cable
                else
                {
                    // The cable branch uses the same AMS name and check index as the source/sink
                    // branch.
                    int StAmsChkInd = 1, amsStSrcInd = 0, amsSPSrcInd = 0;
                    var objAMS = m_ObjPD2Helper.FindAMSForCheckID(ObjTestResult, StAmsChkInd, objCurrentIterationData, out amsStSrcInd, out amsSPSrcInd, AMSName.AMS56R_SrcSnk_UnreconMsg_Resp);
                    if (objAMS != null)
                    {
                        var cableResetmsgInd = objAMS.ExpAMS.AmsElement[0].ObtainedPDMsgIndex;
                        var cableResetmsg = msgList[cableResetmsgInd];
                        if (cableResetmsg != null)
                        {
                            // A single AMS element means only the tester's message was seen, and
                            // that counts as the cable ignoring it.
                            if (objAMS.ExpAMS.AmsElement.Count > 1)
                            {
                                // The search key is built from the tester message's own type,
                                // origin and global index, and the search starts one past that
                                // index.
                                ValidateMsgSeq valIndPDR = new ValidateMsgSeq(cableResetmsg.msgType, cableResetmsg.IsTesterMsg, 0, SOP_TYPE.SOP, cableResetmsg.ActualGlobalIndex, MsgTypeSec.SEC_ResMsg);
                                int reslt;
                                var pdrMsg = m_ObjPD2Helper.GetPDMsgResponseFromList(msgList, valIndPDR.iPktIndex + 1, valIndPDR, out reslt);
                                // Passes only if the next message is Vendor_Msg_Rsvd sent by the
                                // DUT. The time between the two messages is then checked with the
                                // arguments 15 and -1.
                                if (pdrMsg.msgType == MsgType.Vendor_Msg_Rsvd && !pdrMsg.IsTesterMsg)
                                {
                                    FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Imp, String.Format(" Index - PDinttmsg {0} and PDrespmsg {1}", cableResetmsg.ActualGlobalIndex, pdrMsg.ActualGlobalIndex));
                                    m_ObjPD2Helper.objHelper.ValidateResponseTime_Msgpck(st1cableResp, cableResetmsg, pdrMsg, 15, -1);
                                }
                                else
                                {
                                    st1cableResp.UpdateTestResult(TestResult.ResultFalse);
                                    st1cableResp.UpdateTestDesc(String.Format("DUT initiated {0} at protocol index{1} ",
                                   pdrMsg.msgType.DeclaredName(), pdrMsg.ActualGlobalIndex));
                                }
                            }
                            else
                            {
                                st1cableResp.UpdateTestResult(TestResult.ResultFalse);
                                st1cableResp.UpdateTestDesc(String.Format("DUT ignored response for tester initiated Reserved message at protocol index{0} ",
                                    cableResetmsg.ActualGlobalIndex));
                            }
                        }
                        else
                        {
                            st1cableResp.UpdateTestDesc("Tester failed to initiate Reserved message");
                            st1cableResp.UpdateTestResult(TestResult.NotTested);
                        }
                        // This sub-result is added even when it failed or was not tested, so every
                        // mode reports check #1.
                        ObjTestResult.AddTest(st1cableResp);
                    }
                    #endregion
                }
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
            return ObjTestResult;
        }

        /// <summary>
        /// Only Reject and Not_Supported replies are added to IgnoreList. Other reply types are
        /// left for the shared checks.
        /// </summary>
        private void SkipDUTResp(PDMessage respMsg)
        {
            try
            {
                // skip DUT Reject or Not_supported response - Since evaluated already in this test scenario 
                if (respMsg.msgType == MsgType.Reject || respMsg.msgType == MsgType.NotSupported)
                {
                    // The ignore entry is keyed to the reply's global index and to AMS56R, so it
                    // covers only that one packet within this AMS.
                    var comValInd56 = new ComValIgnMod(respMsg.ActualGlobalIndex, false,
                        CommonValTypeEn.MsgTypeVal, false, null, false, AMSName.AMS56R_SrcSnk_UnreconMsg_Resp, MsgType.Rsvd, VDM_CMD.RSVD, VDM_CMD_Type.RSVD);
                    m_ObjPD2Helper.IgnoreList.Add(comValInd56);
                }
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
        }

    }
}
