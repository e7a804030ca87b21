/*
 * Runs a USB PD sink protocol test in PD2 mode that checks how the unit under test handles an
 * atomic message sequence in which the tester sends Get_Sink_Cap where PS_RDY would come. When the
 * firmware path is off, Configure builds a custom message group for the tester to play after the
 * PD contract. When it is on, Validate walks the captured port A message list once per supported
 * PD mode and fills two checks for each mode. Those checks look for a UUT Request answering the
 * tester's Source_Capabilities, then a tester Accept and Get_Sink_Cap, a UUT GoodCRC, and a UUT
 * HardReset starting less than 0.015 after that GoodCRC. Ignore entries are added to the shared
 * m_ObjPD2Helper.IgnoreList along the way. Every check that is not NotApplicable is folded into
 * the result that Validate returns.
 */
namespace USB_PDModule.USBPD_Rev2.Protocol_tests
{
    using AppFrameWork;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using NorveVo;
    using NorveVo.AMS_validation;
    using SelvaDex;
    using BeltaRex;
    using TestCaseHelper;

    /// <summary>
    /// Class derived from USBPD_2_TestCase class
    /// </summary>
    class TEST_PD_PROT_SNK_9_Atomic_Message_Sequence_PS_RDY : USBPD_2_TestCase
    {
        /// <summary>
        ///Gets or sets m_SupportedPDVersion
        /// </summary>
        public override SupportedPDMode m_SupportedPDVersion { get; set; }

        /// <summary>
        /// Constructor of TEST_PD_PROT_SNK_9_Atomic_Message_Sequence_-_PS_RDY class
        /// </summary>
        public TEST_PD_PROT_SNK_9_Atomic_Message_Sequence_PS_RDY(TestCaseDetails objtstCaseDetails, USBPDConfigHelper tstrUtil, PDValidationHelper valHelper)
          : base(objtstCaseDetails, tstrUtil, valHelper)
        {
            // Fixes the test to PD2. IsFWImple is read once here from the host, and it then
            // selects the path taken by both Configure and Validate.
            m_SupportedPDVersion = SupportedPDMode.PD2;
            IsFWImple = FWAppObj.FWHost.PDMCurrentTestFWImpl;
        }

        /// <summary>
        /// Configure method.Helps us to set up the enviornment.
        /// </summary>
        public override bool Configure()
        {
            // Starts false, so an exception caught below makes Configure report failure.
            bool retValue = false;
            try
            {
                // On the firmware path the base result is discarded, and true is returned even if
                // base.Configure reports false.
                if (IsFWImple)
                {
                    retValue = true;
                    base.Configure();
                }
                else
                {
                    // The custom group is built and stored in m_ObjConfHelp.MessageGroup_AfterPDC,
                    // and the tester fields are updated, before base.Configure is called; the
                    // value returned by the builder is not used.
                    ConstructAfterPDCMessageGroup();
                    // A newly constructed TesterFields_Validation is passed on with no field set
                    // here.
                    TesterFields_Validation testerFields = new TesterFields_Validation();
                    m_ObjPD2Helper.UpdateTesterField_BU_Validation(testerFields);
                    retValue = base.Configure();
                }
            }
            catch (Exception e)
            {
                // Any exception from the group builder or from base.Configure ends up here, and
                // Configure returns false.
                PDValidationHelper.LogExceptionIntoDebugLogger(e);
            }

            return retValue;
        }

        /// <summary>
        /// ConstructAfterPDCMessageGroup method.
        /// </summary>
        

        public override bool ConstructAfterPDCMessageGroup()
        {
            // Builds the tester's after-contract message list as a CUSTOM group. Each entry copies
            // m_databuffer_PDC right after the call placed before it, so each call and its
            // AddRange must stay paired and in this order; otherwise an entry would carry the
            // bytes left by the previous call.
            FwMsgGrp mGroup1 = new FwMsgGrp();

            mGroup1.cfgType = FwMsgCfgType.CUSTOM;

            // Tester communication is switched off while the entries are assembled and switched
            // back on at the end. If any call in between throws, the re-enable is not reached, and
            // Configure only logs the exception.
            m_ObjConfHelp.m_objPDCtrl.IsTesterCommEn = false;


            // First entry: a VCONN swap to on, with TxTimer 5.
            FwMsgCfg msg11 = new FwMsgCfg(false, true, SOP_TYPE.SOP);
            msg11.TxTimer = 5;

            m_ObjConfHelp.m_objPDCtrl.SendVCONNSwap(VCONN_SWAP_ENUM.SWAP_VCONN_ON, false, false);
            msg11.MsgHdrPld.AddRange(m_ObjConfHelp.m_objPDCtrl.m_databuffer_PDC);
            mGroup1.msgList.Add(msg11);

            FwMsgCfg msg12 = new FwMsgCfg(false, false, SOP_TYPE.SOP);
            // Second entry: replaces the PS_RDY control message with Get_Sink_Cap, with TxTimer
            // 450. Validation later requires a tester Get_Sink_Cap at that point in the exchange.
            m_ObjConfHelp.m_objPDCtrl.Config_Replace_Msgs(false, MsgType.PS_RDY_, MsgType.Get_Sink_Cap, Type_of_Msg.CTRL, Type_of_Msg.CTRL);
            msg12.TxTimer = 450;
            msg12.MsgHdrPld.AddRange(m_ObjConfHelp.m_objPDCtrl.m_databuffer_PDC);
            mGroup1.msgList.Add(msg12);

            FwMsgCfg msg13 = new FwMsgCfg(true, false, SOP_TYPE.SOP);
            // Third entry passes a count of 1 to the replacement configuration.
            m_ObjConfHelp.m_objPDCtrl.Config_Count_Replace_Msg(1);
            msg13.MsgHdrPld.AddRange(m_ObjConfHelp.m_objPDCtrl.m_databuffer_PDC);
            mGroup1.msgList.Add(msg13);

            FwMsgCfg msg14 = new FwMsgCfg(false, false, SOP_TYPE.SOP);
            // The Source_Capabilities delay after VBUS on is set to 60 here and set again to 40 by
            // the last entry.
            m_ObjConfHelp.m_objPDCtrl.ConfigSrcCapDelayAfterVBusON(60);
            msg14.MsgHdrPld.AddRange(m_ObjConfHelp.m_objPDCtrl.m_databuffer_PDC);
            mGroup1.msgList.Add(msg14);

            // The hard-reset entry uses the four-argument FwMsgCfg with SOP_PP and TxTimer 500. It
            // takes its bytes from a HardReset command built for SOP with the VDM_CMD value and 0
            // passed as shown.
            FwMsgCfg msg6Hnd = new FwMsgCfg(true, true, SOP_TYPE.SOP_PP, true);
            msg6Hnd.TxTimer = 500;
            m_ObjConfHelp.m_objPDCtrl.SendCommand(new PDCommandParameter(MsgType.HardReset, SOP_TYPE.SOP, VDM_CMD.DP_STATUS_UPDATE, 0));
            msg6Hnd.MsgHdrPld.AddRange(m_ObjConfHelp.m_objPDCtrl.m_databuffer_PDC);
            mGroup1.msgList.Add(msg6Hnd);

            FwMsgCfg msg15 = new FwMsgCfg(false, false, SOP_TYPE.SOP);
            msg15.TxTimer = 1000;
            // Assertion-timestamp entry with arguments 1 and 1 and TxTimer 1000.
            m_ObjConfHelp.m_objPDCtrl.InsertAssertionMessageListTimestamp(1, 1);
            msg15.MsgHdrPld.AddRange(m_ObjConfHelp.m_objPDCtrl.m_databuffer_PDC);
            mGroup1.msgList.Add(msg15);

            // Only the variables msg12 and msg14 are reused. The earlier objects are already in
            // msgList, so new instances are created and those entries stay unchanged.
            msg12 = new FwMsgCfg(false, false, SOP_TYPE.SOP);
            // After the hard reset, a replacement of PS_RDY with PS_RDY is queued, this time with
            // the first argument true.
            m_ObjConfHelp.m_objPDCtrl.Config_Replace_Msgs(true, MsgType.PS_RDY_, MsgType.PS_RDY_, Type_of_Msg.CTRL, Type_of_Msg.CTRL);
            msg12.MsgHdrPld.AddRange(m_ObjConfHelp.m_objPDCtrl.m_databuffer_PDC);
            mGroup1.msgList.Add(msg12);

            msg14 = new FwMsgCfg(false, false, SOP_TYPE.SOP);
            m_ObjConfHelp.m_objPDCtrl.ConfigSrcCapDelayAfterVBusON(40);
            msg14.MsgHdrPld.AddRange(m_ObjConfHelp.m_objPDCtrl.m_databuffer_PDC);
            mGroup1.msgList.Add(msg14);

            // The finished group is stored in the config helper. The method always returns false,
            // and Configure ignores that value.
            m_ObjConfHelp.MessageGroup_AfterPDC = mGroup1;
            m_ObjConfHelp.m_objPDCtrl.IsTesterCommEn = true;
            return false;
        }

        /// <summary>
        /// Validate method.Inorder to validate the test result.
        /// </summary>
        /// <returns>PDTestResult</returns>

        public override PDTestResult Validate()
        {
            // base.Validate runs first, and its return value is not used.
            base.Validate();
            PDTestResult revTestResult = new PDTestResult("Atomic Message Sequence – PS_RDY", "");
          

            // When Check_PC_CP_Assertion returns true, the result is returned as that call left
            // it, and neither PreVal nor the per-mode checks run.
            if (m_ObjPD2Helper.Check_PC_CP_Assertion(revTestResult))
            {
                return revTestResult;
            }

            try
            {

                // Only the firmware path adds per-mode checks. Otherwise the returned result holds
                // just its name and whatever Check_PC_CP_Assertion put into it.
                if (IsFWImple)
                {
                    // PreVal registers the step IDs "1,2" for every mode key before the per-mode
                    // results are produced.
                    PreVal();
                    ValidationChanges_FirmwareConfig(revTestResult);
                }
                else
                {
                }
            }
            catch (Exception ex)
            {
                // An exception here leaves revTestResult with whatever mode results were added
                // before it.
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
            return revTestResult;
        }


        /// <summary>
        /// Produces one child result per supported PD mode and adds each to baseTestResult. An
        /// exception stops the loop, and the modes already added remain.
        /// </summary>
        private void ValidationChanges_FirmwareConfig(PDTestResult baseTestResult)
        {
            try
            {
                // The dictionary is copied to a list so the loop can pass a position. With keys 3
                // and 5, for example, ValidateAMSPsRdyFwCfg receives 0 and 1, not the keys.
                List<KeyValuePair<int, PDModeDetails>> keys = m_ObjPD2Helper.m_SupportedPDModes_Details.DictPDModeIndex.ToList();
                for (int i = 0; i < keys.Count; i++)
                {
                    // Each child is created as "PD3 Mode" and is renamed at once to the mode's
                    // TestConditionName.
                    var revTestResult = new PDTestResult("PD3 Mode", "");
                    revTestResult.TestName = keys[i].Value.TestConditionName;
                    ValidateAMSPsRdyFwCfg(revTestResult, i);
                    baseTestResult.AddTest(revTestResult);
                }
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
        }


        /// <summary>
        /// Validates one mode, where i is its position in the mode list, and attaches Check1 and
        /// Check2 to revTestResult. An exception is logged, and the checks are not added.
        /// </summary>
        private void ValidateAMSPsRdyFwCfg(PDTestResult revTestResult, int i)
        {
            try
            {
                List<AtomicMessageSequence> GetAMSList_PortA = m_ObjConfHelp.StrmServ.GetAMSList_PortA;
                List<PDMessage> msglist = m_ObjConfHelp.StrmServ.ObjCClinestreamer_PortA.TotalmsgList;
                int stInd = -1;
                int get_sincapInd = -1;
                // GetAMSStSpInd gives the AMS start index and a second AMS index for mode i.
                // GetAssertionPacketStSpInd gives the matching pair of indices in the message
                // list.
                m_ObjPD2Helper.m_SupportedPDModes_Details.GetAMSStSpInd(i, out stInd, out get_sincapInd, GetAMSList_PortA);

                int stInd_temp;
                int Assertion_index_temp;
                m_ObjPD2Helper.m_SupportedPDModes_Details.GetAssertionPacketStSpInd(i, out stInd_temp, out Assertion_index_temp, msglist);
                // Both index pairs, the message list and the AMS list travel together in
                // CurrentIterationDetails, so FindAMSForCheckID sees one consistent window for
                // this mode.
                CurrentIterationDetails curritr = new CurrentIterationDetails(msglist, stInd_temp, Assertion_index_temp, GetAMSList_PortA, stInd, get_sincapInd);
                var Check1 = new PDTestResult("UUT Request message check", "TEST.PD.PROT.SNK.9#1");
                var Check2 = new PDTestResult("HardReset check", "TEST.PD.PROT.SNK.9#2");
                int bytestartind = 1;
                int Assertion_index_ind;
                int Assertion_startind;
                // bytestartind is passed as 1, and the two out indices are not read afterwards.
                var assertionMessage = m_ObjPD2Helper.FindAMSForCheckID(revTestResult, bytestartind
                    , curritr, out  Assertion_index_ind, out  Assertion_startind);

                if (assertionMessage != null)
                {
                    // The found sequence's AMS index is added to the ignore list before its
                    // contents are checked.
                    ComValIgnMod ignoreTemp = new ComValIgnMod(assertionMessage.AmsIndex, true, CommonValTypeEn.AssertionIgn);
                    m_ObjPD2Helper.IgnoreList.Add(ignoreTemp);
                    if (assertionMessage.ExpAMS.AmsElement.Count > 0)
                    {
                        // The first expected element's ObtainedPDMsgIndex serves two purposes.
                        // ValidateAMSPSRDYAssertion starts searching msglist there, and a
                        // HardReset soft-reset ignore entry is added at that same index.
                        int get_sincapind = assertionMessage.ExpAMS.AmsElement[0].ObtainedPDMsgIndex;
                        ComValIgnMod ignoreTemp2 = new ComValIgnMod(get_sincapind, false, CommonValTypeEn.SoftRstIgn, false, null, false, AMSName.None, MsgType.HardReset);
                        m_ObjPD2Helper.IgnoreList.Add(ignoreTemp2);
                        ValidateAMSPSRDYAssertion(curritr.msgList, Check1, Check2, get_sincapind);
                    }
                    else
                    {
                        // Both failure branches set the same TestSystemError text. Check1 and
                        // Check2 are still added below in whatever state they are in.
                        revTestResult.UpdateTestResult(TestResult.TestSystemError);
                        revTestResult.UpdateTestDesc("Tester failed to send HardReset message");
                    }
                }
                else
                {
                    revTestResult.UpdateTestResult(TestResult.TestSystemError);
                    revTestResult.UpdateTestDesc("Tester failed to send HardReset message");
                }


                // AddTestResult leaves out a check that is null or still NotApplicable.
                AddTestResult(revTestResult, Check1);
                AddTestResult(revTestResult, Check2);
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
        }

        /// <summary>
        /// Adds a "1,2" step ID for each PD mode key to the step metadata. An exception stops the
        /// loop after the keys already added.
        /// </summary>
        public void PreVal()
        {
            try
            {
                foreach (var item in m_ObjPD2Helper.m_SupportedPDModes_Details.DictPDModeIndex)
                {
                    objPDMTestStepMetaData.pdmTestStepConditions.Add(item.Key, new PDMStepID("1,2"));
                }
            }
            catch (Exception e)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(e);
            }
        }

        /// <summary>
        /// Both out results are created before the try, so the caller receives non-null checks even
        /// when an exception is logged.
        /// </summary>
        private void validate_Ams_PSRdy(List<PDMessage> msglist, int stInd, int get_sincapInd, out PDTestResult Check1, out PDTestResult Check2)
        {
            Check1 = new PDTestResult("Request message check – PS_RDY", "TEST.PD.PROT.SNK.9#1");
            Check2 = new PDTestResult("UUT initiated HardReset Check – PS_RDY", "TEST.PD.PROT.SNK.9#2");
            try
            {
                // Searches from stInd for the tester's Source_Capabilities. If none is found, both
                // checks are returned unchanged from their creation.
                ValidateMsgSeq valmsgSeq = new ValidateMsgSeq(MsgType.Source_Capabilities, true, 0, SOP_TYPE.SOP, stInd);
                var msgrequest = m_ObjPD2Helper.objHelper.Get_PDMessage(msglist, valmsgSeq, SOP_TYPE.SOP, null, stInd);
                if (msgrequest != null)
                {
                    int ProtInd;
                    // The message after that Source_Capabilities must be a Request for Check1 to
                    // pass. Any other type fails, and its name is put in the text.
                    PDMessage falsemsg = m_ObjPD2Helper.objHelper.GetPDMsgResponseFromList(msglist, msgrequest.ActualGlobalIndex + 1, valmsgSeq, out ProtInd, true, true);
                    if (falsemsg != null)
                    {
                        if (falsemsg.msgType == MsgType.Request) Check1.UpdateTestResult(TestResult.Passed);
                        else
                        {
                            Check1.UpdateTestResult(TestResult.Failed);
                            Check1.UpdateTestDesc("DUT sent "
                                        + falsemsg.msgType.DeclaredName() + " message instead of sending Request message");
                        }
                        // Check2 is evaluated whether Check1 passed or failed. The Get_Sink_Cap
                        // search starts at get_sincapInd, while the sequence object carries stInd.
                        ValidateMsgSeq valmsgSeq2 = new ValidateMsgSeq(MsgType.Get_Sink_Cap, true, 0, SOP_TYPE.SOP, stInd);
                        var msgget_sincap = m_ObjPD2Helper.objHelper.Get_PDMessage(msglist, valmsgSeq2, SOP_TYPE.SOP, null, get_sincapInd);

                        if (msgget_sincap != null)
                        {
                            int ProtInd1;
                            PDMessage msgAccept = m_ObjPD2Helper.objHelper.GetPDMsgResponseFromList(msglist, msgget_sincap.ActualGlobalIndex + 1, valmsgSeq2, out ProtInd1, true, true);

                            // If no response follows the Get_Sink_Cap, Check2 keeps its initial
                            // state.
                            if (msgAccept != null)
                            {

                                // The time difference is compared with 0.015, which the failure
                                // text calls 15 ms. For example, a Get_Sink_Cap ending at 2.000
                                // and a HardReset starting at 2.012 gives 0.012 and passes. A
                                // start of 2.020 gives 0.020 and fails with the timing text.
                                if (msgAccept.msgType == MsgType.HardReset && msgAccept.dStartTime - msgget_sincap.dStopTime < 0.015)
                                {
                                    Check2.UpdateTestResult(TestResult.Passed);
                                }
                                else if (msgAccept.msgType != MsgType.HardReset)
                                {
                                    Check2.UpdateTestResult(TestResult.Failed);
                                    Check2.UpdateTestDesc("DUT initiated "
                                                + msgAccept.msgType.DeclaredName() + " instead of HardReset message");
                                }
                                else
                                {
                                    Check2.UpdateTestResult(TestResult.Failed);
                                    Check2.UpdateTestDesc(string.Format("HardReset is not receved within 15ms at protocol index{0}", msgAccept.ActualGlobalIndex));

                                }
                            }

                        }

                        else
                        {
                            Check1.UpdateTestResult(TestResult.TestSystemError);
                            Check1.UpdateTestDesc("Tester failed to initiate Get_SinkCap message");
                        }
                    }

                    else
                    {
                        Check1.UpdateTestResult(TestResult.Failed);
                        Check1.UpdateTestDesc("DUT failed to send request for tester initiated source cap at protocol index# " + msgrequest.ActualGlobalIndex.ToString());
                    }
                }
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
        }

        /// <summary>
        /// Follows the same steps as ValidateAMSPsRdyFwCfg with three differences. It locates the
        /// sequence with GetDesiredAMS for Ams_PReq on SOP_PP within mode i's AMS range, searches
        /// the whole port A message list, and adds no HardReset ignore entry.
        /// </summary>
        private void ValidateAMSPSRDY(PDTestResult revTestResult, List< AtomicMessageSequence > GetAMSList_PortA, int i)
        {
            try
            {              
                PDTestResult Check1 = new PDTestResult("UUT Request message check", "TEST.PD.PROT.SNK.9#1");
                PDTestResult Check2 = new PDTestResult("HardReset check", "TEST.PD.PROT.SNK.9#2");
                int stInd = -1;
                int get_sincapInd = -1;
                m_ObjPD2Helper.m_SupportedPDModes_Details.GetAMSStSpInd(i, out stInd, out get_sincapInd, GetAMSList_PortA);

                GetDesiredAMS_Param ams_get = new GetDesiredAMS_Param(stInd, get_sincapInd, AMSName.Ams_PReq, SOP_TYPE.SOP_PP);
                var desAms = m_ObjPD2Helper.GetDesiredAMS(ams_get, true, 0);
                if (desAms != null)
                {
                    ComValIgnMod ignoreTemp = new ComValIgnMod(desAms.AmsIndex, true, CommonValTypeEn.AssertionIgn);
                    m_ObjPD2Helper.IgnoreList.Add(ignoreTemp);
                    if (desAms.ExpAMS.AmsElement.Count > 0)
                    {
                        int get_sincapind = desAms.ExpAMS.AmsElement[0].ObtainedPDMsgIndex;

                        // The search start is the first expected element's ObtainedPDMsgIndex, the
                        // same source the firmware-config path uses.
                        ValidateAMSPSRDYAssertion(m_ObjConfHelp.StrmServ.ObjCClinestreamer_PortA.TotalmsgList, Check1, Check2, get_sincapind);
                    }
                    else
                    {
                        revTestResult.UpdateTestResult(TestResult.TestSystemError);
                        revTestResult.UpdateTestDesc("Tester failed to send HardReset message");
                    }
                }
                else
                {
                    revTestResult.UpdateTestResult(TestResult.TestSystemError);
                    revTestResult.UpdateTestDesc("Tester failed to send HardReset message");
                }

                AddTestResult(revTestResult, Check1);
                AddTestResult(revTestResult, Check2);

            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
        }

        /// <summary>
        /// Walks the exchange in order from stInd: tester Source_Capabilities, UUT Request, tester
        /// Accept, tester Get_Sink_Cap, UUT GoodCRC, UUT HardReset. valOneTestResult covers only
        /// the Request, and every later step reports into valTwoTestResult. The first step that
        /// fails sets its result and stops the walk.
        /// </summary>
        private void ValidateAMSPSRDYAssertion(List<PDMessage> msgList, PDTestResult valOneTestResult, PDTestResult valTwoTestResult, int stInd)
        {
            try
            {
                ValidateMsgSeq valReq = new ValidateMsgSeq(MsgType.Source_Capabilities, true, 0, SOP_TYPE.SOP, stInd);
                // A missing Source_Capabilities is reported as a tester error on valOneTestResult,
                // and valTwoTestResult is left untouched.
                var msgReq = m_ObjPD2Helper.GetPDMessage(msgList, valReq, SOP_TYPE.SOP, null, stInd);
                if (msgReq != null)
                {
                    // If an AMS contains the Source_Capabilities, its index is added to the ignore
                    // list as an assertion ignore.
                    AtomicMessageSequence assertMessage = m_ObjConfHelp.StrmServ.GetAMSList_PortA.GetAMSForMsg(msgReq.ActualGlobalIndex);
                    if (assertMessage != null)
                    {
                        ComValIgnMod ignoreTemp = new ComValIgnMod(assertMessage.AmsIndex, true, CommonValTypeEn.AssertionIgn);
                        m_ObjPD2Helper.IgnoreList.Add(ignoreTemp);
                    }
                    int ProtInd;
                    // The reply found after the Source_Capabilities must be a Request from the
                    // UUT. A tester message or any other type fails valOneTestResult with both
                    // message names.
                    var msgVdm = m_ObjPD2Helper.GetPDMsgResponseFromList(msgList, msgReq.ActualGlobalIndex + 1, valReq, out ProtInd, true, true, false);
                    if (msgVdm != null)
                    {
                        if (msgVdm.msgType == MsgType.Request && msgVdm.IsTesterMsg == false)
                        {
                            valOneTestResult.UpdateTestDesc(string.Format("UUT respond {0} to {1} message", msgVdm.msgType.DeclaredName(), msgReq.msgType.DeclaredName()));
                            valOneTestResult.UpdateTestResult(TestResult.Passed);
                            // The next search starts after the Request, using a Request-based
                            // sequence anchored at the Source_Capabilities index. The message it
                            // finds must be a tester Accept.
                            ValidateMsgSeq valgoodCRCPS_RDY = new ValidateMsgSeq(MsgType.Request, false, 0, SOP_TYPE.SOP, msgReq.ActualGlobalIndex);
                            var FindAMSgood_CRCPS_RDY = m_ObjPD2Helper.GetPDMsgResponseFromList(msgList, msgVdm.ActualGlobalIndex + 1, valgoodCRCPS_RDY, out ProtInd, true, true, false);
                            if (FindAMSgood_CRCPS_RDY != null)
                            {
                                if (FindAMSgood_CRCPS_RDY.msgType == MsgType.Accept && FindAMSgood_CRCPS_RDY.IsTesterMsg)
                                {
                                    ValidateMsgSeq valmsgSeq2 = new ValidateMsgSeq(MsgType.Accept, true, 0, SOP_TYPE.SOP, msgVdm.ActualGlobalIndex);
                                    // Unlike the other searches here, this one passes false as its
                                    // fifth argument. The message found after the Accept must be a
                                    // tester Get_Sink_Cap, which is the message this check
                                    // requires in place of PS_RDY.
                                    var get_sincap = m_ObjPD2Helper.GetPDMsgResponseFromList(msgList, FindAMSgood_CRCPS_RDY.ActualGlobalIndex + 1, valmsgSeq2, out ProtInd, false, true, false);
                                    if (get_sincap != null)
                                    {

                                        // The AMS that holds the Get_Sink_Cap is ignored whether
                                        // or not the type check below passes.
                                        AtomicMessageSequence assertMessage1 = m_ObjConfHelp.StrmServ.GetAMSList_PortA.GetAMSForMsg(get_sincap.ActualGlobalIndex);
                                        if (assertMessage1 != null)
                                        {
                                            ComValIgnMod ignoreTemp = new ComValIgnMod(assertMessage1.AmsIndex, true, CommonValTypeEn.AssertionIgn);
                                            m_ObjPD2Helper.IgnoreList.Add(ignoreTemp);
                                        }
                                        if (get_sincap.msgType == MsgType.Get_Sink_Cap && get_sincap.IsTesterMsg)
                                        {
                                            // ValidatetSrcTransReqTimer checks the timing between
                                            // Accept and Get_Sink_Cap into valTwoTestResult. The
                                            // GoodCRC and HardReset steps that follow can
                                            // overwrite that result.
                                            m_ObjPD2Helper.ValidatetSrcTransReqTimer(valTwoTestResult, msgList, FindAMSgood_CRCPS_RDY, get_sincap, false);
                                            int ProtIndGoodCrc;
                                            bool isLastPacket;
                                            // The UUT must acknowledge Get_Sink_Cap with its own
                                            // GoodCRC. The GoodCRC's stop time is where the
                                            // HardReset interval begins.
                                            var FindAMSgoodCRC2 = PDStateMachine.VerifyGoodCRCresponse(msgList, MsgType.Get_Sink_Cap, get_sincap.ActualGlobalIndex, true, out ProtIndGoodCrc, out isLastPacket);
                                            if (FindAMSgoodCRC2 != null)
                                            {
                                                if (FindAMSgoodCRC2.msgType == MsgType.GoodCRC && !FindAMSgoodCRC2.IsTesterMsg)
                                                {
                                                    
                                                    ValidateMsgSeq valmsgSeq = new ValidateMsgSeq(MsgType.Get_Sink_Cap, true, 0, SOP_TYPE.SOP, FindAMSgood_CRCPS_RDY.ActualGlobalIndex);
                                                    var FindAMSgood_CRCPS_GetSinkCap = m_ObjPD2Helper.GetPDMsgResponseFromList(msgList, get_sincap.ActualGlobalIndex+1, valmsgSeq, out ProtInd, true, true, false);
                                                    if (FindAMSgood_CRCPS_GetSinkCap != null)
                                                    {
                                                        // A NotSupported reply is tolerated. The scan moves
                                                        // forward from it until it meets a HardReset, which
                                                        // replaces it, or a Source_Capabilities, which ends
                                                        // the scan. If neither appears, the NotSupported
                                                        // remains, and the check below fails.
                                                        if (FindAMSgood_CRCPS_GetSinkCap.msgType == MsgType.NotSupported)
                                                        {
                                                            for (int i1 = FindAMSgood_CRCPS_GetSinkCap.ActualGlobalIndex; i1 < msgList.Count; i1++)
                                                            {
                                                                if (msgList[i1].msgType == MsgType.HardReset) {

                                                                    FindAMSgood_CRCPS_GetSinkCap = msgList[i1];
                                                                    break;
                                                                    }
                                                                else if(msgList[i1].msgType == MsgType.Source_Capabilities) break;
                                                            }
                                                        }
                                                        if (FindAMSgood_CRCPS_GetSinkCap.msgType == MsgType.HardReset && !FindAMSgood_CRCPS_GetSinkCap.IsTesterMsg) 
                                                        {
                                                            // The HardReset's index is added as a soft-reset
                                                            // ignore entry before its timing is judged.
                                                            ComValIgnMod ignoreTemp1 = new ComValIgnMod(FindAMSgood_CRCPS_GetSinkCap.ActualGlobalIndex, false, CommonValTypeEn.SoftRstIgn, false, null, false, AMSName.None, MsgType.HardReset);
                                                            m_ObjPD2Helper.IgnoreList.Add(ignoreTemp1);

                                                            double obtainedHardrst_timer = FindAMSgoodCRC2.dStopTime;
                                                            double ActualhardRstTimer = FindAMSgood_CRCPS_GetSinkCap.dStartTime;
                                                            // The interval is the HardReset start minus the
                                                            // GoodCRC stop. For example, a GoodCRC stopping at
                                                            // 1.2000 and a HardReset starting at 1.2080 gives
                                                            // 0.008, which the "#0.######" format shows as
                                                            // "0.008" and which passes. An interval of 0.015 or
                                                            // more fails with the same text.
                                                            double obtainedinterval = (ActualhardRstTimer - obtainedHardrst_timer);

                                                            if (obtainedinterval < 0.015)
                                                            {
                                                                valTwoTestResult.UpdateTestResult(TestResult.Passed);
                                                                valTwoTestResult.UpdateTestDesc(string.Format("UUT respond {0} message.The obtained interval {1}s", FindAMSgood_CRCPS_GetSinkCap.msgType.DeclaredName(), (obtainedinterval).ToString("#0.######")));

                                                            }
                                                            else
                                                            {
                                                                valTwoTestResult.UpdateTestResult(TestResult.Failed);
                                                                valTwoTestResult.UpdateTestDesc(string.Format("UUT respond {0} message.The obtained interval {1}s", FindAMSgood_CRCPS_GetSinkCap.msgType.DeclaredName(), (obtainedinterval).ToString("#0.######")));
                                                            }
                                                        }
                                                        else
                                                        {
                                                            valTwoTestResult.UpdateTestResult(TestResult.Failed);
                                                            valTwoTestResult.UpdateTestDesc("UUT failed to send HardReset message");
                                                        }
                                                    }
                                                    else
                                                    {
                                                        valTwoTestResult.UpdateTestResult(TestResult.Failed);
                                                        valTwoTestResult.UpdateTestDesc("UUT failed to send HardReset message");
                                                    }
                                                }
                                                else
                                                {
                                                    valTwoTestResult.UpdateTestResult(TestResult.Failed);
                                                    valTwoTestResult.UpdateTestDesc(string.Format("UUT failed to send GoodCRC to {0} message", get_sincap.msgType.DeclaredName()));
                                                }
                                            }
                                            else
                                            {
                                                valTwoTestResult.UpdateTestResult(TestResult.Failed);
                                                valTwoTestResult.UpdateTestDesc(string.Format("UUT failed to send GoodCRC to {0} message", get_sincap.msgType.DeclaredName()));
                                            }
                                        }
                                        else
                                        {
                                            valTwoTestResult.UpdateTestResult(TestResult.TestSystemError);
                                            valTwoTestResult.UpdateTestDesc("Tester failed to send GetSinkCap message");
                                        }


                                    }
                                    else
                                    {
                                        valTwoTestResult.UpdateTestResult(TestResult.TestSystemError);
                                        valTwoTestResult.UpdateTestDesc("Tester failed to send GetSinkCap message");
                                    }
                                }
                                else
                                {
                                    valTwoTestResult.UpdateTestResult(TestResult.TestSystemError);
                                    valTwoTestResult.UpdateTestDesc("Tester failed to send Accept message");

                                }
                            }

                            else
                            {
                                valTwoTestResult.UpdateTestResult(TestResult.TestSystemError);
                                valTwoTestResult.UpdateTestDesc("Tester failed to send Accept message");

                            }
                        }
                        else
                        {
                            valOneTestResult.UpdateTestResult(TestResult.Failed);
                            valOneTestResult.UpdateTestDesc(string.Format("UUT respond {0} to {1} message", msgVdm.msgType.DeclaredName(), msgReq.msgType.DeclaredName()));
                        }
                    }
                    else
                    {
                        valOneTestResult.UpdateTestResult(TestResult.Failed);
                        valOneTestResult.UpdateTestDesc(string.Format("DUT failed to respond {0}.Protocol index #{1}", msgReq.msgType.DeclaredName(), msgReq.ActualGlobalIndex));
                    }
                }
                else
                {
                    valOneTestResult.UpdateTestResult(TestResult.TestSystemError);
                    valOneTestResult.UpdateTestDesc("Tester failed to Initiate SourceCap after HardReset");
                }
            }
            catch (Exception ex)
            {
                // An exception here leaves both results as far as they were updated.
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
        }

        /// <summary>
        /// Adds a check result to the base test result unless it is not applicable.
        /// </summary>
        private void AddTestResult(PDTestResult baseTestResult, PDTestResult valTestResult)
        {
            try
            {
                if (baseTestResult != null)
                {
                    if (valTestResult != null && valTestResult.TestResult != TestResult.NotApplicable)
                        baseTestResult.AddTest(valTestResult);
                }
            }
            catch (Exception ex)
            {
                // Exceptions are written straight to the host debug logger with an
                // "AddTestResult()" prefix, and the check is not added.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Exception, "AddTestResult()" + ex, DebLogIdentifier.None);
            }
        }
    }
}
