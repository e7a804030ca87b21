/*
 * Runs a source protocol test where the tester sends messages the UUT does not expect while in the
 * ready state, and checks that the UUT answers with a Soft_Reset in time. When the test is not
 * firmware-implemented, Configure first builds a four-entry message group that is sent after the
 * power contract: two payloads copied from the PDC buffer around an Accept header and an assertion
 * marker. Validate adds a message-type ignore rule and runs the base validation. Only in firmware
 * mode does it then walk each supported PD mode. For each mode it finds the reset sequence, traces
 * Accept, GoodCRC and Soft_Reset in the captured port A traffic, and times the Soft_Reset against
 * tProtErrSoftReset_Max.
 */
using AppFrameWork;
using NorveVo.AMS_validation;
using BeltaRex;
using SelvaDex;
using System;
using System.Collections.Generic;
using System.Windows;
using Flir.Atlas.Image;
using TestCaseHelper;
using TestResult = AppFrameWork.TestResult;

namespace USB_PDModule.USBPD_Rev2.Protocol_tests
{
    class TEST_PD_PROT_SRC_11_Unexpected_Message_Received_In_Ready_State : USBPD_2_TestCase
    {
        public override SupportedPDMode m_SupportedPDVersion { get; set; }

        public TEST_PD_PROT_SRC_11_Unexpected_Message_Received_In_Ready_State(TestCaseDetails objtstCaseDetails, USBPDConfigHelper tstrUtil, PDValidationHelper valHelper) : base(objtstCaseDetails, tstrUtil, valHelper)
        {
            // Set once here, so the test runs for both the PD2 and PD3 modes.
            m_SupportedPDVersion = SupportedPDMode.PD2_N_PD3;
            // Read once at construction; it decides both whether Configure builds the message
            // group locally and whether Validate runs the per-mode checks.
            IsFWImple = FWAppObj.FWHost.PDMCurrentTestFWImpl;
        }

        public override bool Configure()
        {
            bool BSts = false;
            try
            {
                // In firmware mode no group is built, and the result is true whatever
                // base.Configure returns.
                if (IsFWImple)
                {
                    BSts = true;
                    base.Configure();
                }
                else
                {
                    // The base configuration runs only if the group was built; if construction
                    // fails, Configure returns false.
                    if (ConstructAfterPDCMessageGroup())
                        BSts = base.Configure();
                }
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
            return BSts;
        }

        public override bool ConstructAfterPDCMessageGroup()
        {
            bool BSts = false;
            try
            {
                // Tester communication stays off while the group is filled and is switched back on
                // only after all four entries are added.
                m_ObjConfHelp.m_objPDCtrl.IsTesterCommEn = false;
                FwMsgGrp FWMsgGroup = m_ObjConfHelp.MessageGroup_AfterPDC;

                FwMsgCfg FWMsgCfg_1 = new FwMsgCfg(false, false, SOP_TYPE.SOP_MSG, true);
                FWMsgCfg_1.TxTimer = 5;
                // The handle flag is set before m_databuffer_PDC is copied, so this first entry
                // takes the buffer contents as they stand after the flag is turned on.
                m_ObjConfHelp.m_objPDCtrl.SetUnexpectedAMSHandle(true);
                FWMsgCfg_1.MsgHdrPld.AddRange(m_ObjConfHelp.m_objPDCtrl.m_databuffer_PDC);
                FWMsgGroup.msgList.Add(FWMsgCfg_1);

                // Second entry: a bare Accept header with the same short TxTimer as the first
                // entry, sent between the two PDC payloads.
                FwMsgCfg FwMsgGrp_SinkCap = new FwMsgCfg(true, true, SOP_TYPE.SOP_MSG, false);
                FwMsgGrp_SinkCap.UpdateHeader(MsgType.Accept, 2, 0, false);
                FwMsgGrp_SinkCap.TxTimer = 5;
                FWMsgGroup.msgList.Add(FwMsgGrp_SinkCap);

                FwMsgCfg FWMsgCfg_2 = new FwMsgCfg(false, false, SOP_TYPE.SOP_MSG, true);
                // The assertion entry waits 1000 on its TxTimer, far longer than the 5 used by its
                // neighbours.
                FWMsgCfg_2.TxTimer = 1000;

                // The assertion timestamp is inserted before the buffer is copied into this entry.
                m_ObjConfHelp.m_objPDCtrl.InsertAssertionMessageListTimestamp(1, 1);

                FWMsgCfg_2.MsgHdrPld.AddRange(m_ObjConfHelp.m_objPDCtrl.m_databuffer_PDC);
                FWMsgGroup.msgList.Add(FWMsgCfg_2);

                // Reassigning the variable does not change the first entry, because that object is
                // already stored in msgList; this is a new fourth entry.
                FWMsgCfg_1 = new FwMsgCfg(false, false, SOP_TYPE.SOP_MSG, true);
                FWMsgCfg_1.TxTimer = 5;
                // The flag is turned back off before the last copy, so the group ends with the
                // handle disabled.
                m_ObjConfHelp.m_objPDCtrl.SetUnexpectedAMSHandle(false);
                FWMsgCfg_1.MsgHdrPld.AddRange(m_ObjConfHelp.m_objPDCtrl.m_databuffer_PDC);
                FWMsgGroup.msgList.Add(FWMsgCfg_1);

                m_ObjConfHelp.m_objPDCtrl.IsTesterCommEn = true;
                BSts = true;
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
            return BSts;
        }

        public override bool PreConfigure()
        {
            var bStatus = false;
            try
            {
                // Exceptions from the base step are logged, and PreConfigure then returns false.
                bStatus = base.PreConfigure();
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
            return bStatus;
        }

        public override PDTestResult Validate()
        {
            PDTestResult objPDTestResult = new PDTestResult("Validate Unexpected message is received in ready state", "");
            try
            {
                // The ignore rule is added before base.Validate so that the base validation
                // applies it. A new entry is appended on every call.
                ComValIgnMod objgetsinkig = new ComValIgnMod(true, false, CommonValTypeEn.MsgType, null);
                m_ObjPD2Helper.IgnoreList.Add(objgetsinkig);

                base.Validate();

                // Outside firmware mode only the base validation runs, and the returned result
                // holds no per-mode sub-results.
                if (IsFWImple)
                    ValidationChanges_FirmwareConfig(objPDTestResult);
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
            return objPDTestResult;
        }

        private void ValidationChanges_FirmwareConfig(PDTestResult testResult)
        {
            try
            {
                // The loop counter is used as a dictionary key, so the keys must run 0..Count-1. A
                // missing key throws, is logged, and skips all remaining modes.
                Dictionary<int, PDModeDetails> dictPDModes = m_ObjPD2Helper.m_SupportedPDModes_Details.DictPDModeIndex;
                for (int index = 0; index < dictPDModes.Count; index++)
                {
                    PDTestResult PDCurrentResult = new PDTestResult("PD2 and PD3 Mode", "");
                    PDCurrentResult.TestName = dictPDModes[index].TestConditionName;
                    // The same index also selects this mode's AMS window and assertion window
                    // inside the captured lists.
                    ValidateUnexceptedMsgNew(PDCurrentResult, index);
                    testResult.AddTest(PDCurrentResult);
                }

            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
        }


        private void ValidateUnexceptedMsgNew(PDTestResult revTestResult, int i)
        {
            try
            {
                var lstAMS = m_ObjConfHelp.StrmServ.GetAMSList_PortA;
                var msgList = m_ObjConfHelp.StrmServ.ObjCClinestreamer_PortA.TotalmsgList;

                #region Retrieving the AMS start and end index..
                int iStAmsList = -1;
                int iSPAmsList = -1;
                // Both bounds start at -1 and are replaced with the AMS list range that belongs to
                // mode i.
                m_ObjPD2Helper.m_SupportedPDModes_Details.GetAMSStSpInd(i, out iStAmsList, out iSPAmsList, lstAMS, false);

                int iStAssertionPack;
                int iSpAssertionPack;
                // These are the bounds of this mode's assertion packets in the full port A message
                // list.
                m_ObjPD2Helper.m_SupportedPDModes_Details.GetAssertionPacketStSpInd(i, out iStAssertionPack, out iSpAssertionPack, msgList, false);

                CurrentIterationDetails currentIterationDetails = new CurrentIterationDetails(msgList, iStAssertionPack, iSpAssertionPack, lstAMS, iStAmsList, iSPAmsList);
                #endregion

                PDTestResult SoftResetResult = new PDTestResult("Soft_Reset check", "TEST.PD.PROT.SRC.11#1");

                GetDesiredAMS_Param paramAMS = null;
                AtomicMessageSequence amsSftRst = null;
                PDMessage resetMessage = null;
                // For a DRP UUT, the first PR_Swap in the whole message list, not just this mode's
                // window, decides the initiator flag for the Soft_Reset search. If there is no
                // PR_Swap, amsSftRst stays null and the Rp fallback below runs.
                if (ModuleHelper.DUTType == USBPDDeviceType.DRP)
                {
                    resetMessage = msgList.Find(x => x.msgType == MsgType.PR_Swap);
                    if (resetMessage != null)
                    {
                        paramAMS = new GetDesiredAMS_Param(currentIterationDetails.iStAmsList, currentIterationDetails.iSPAmsList,
                        AMSName.Soft_Reset_AMS, SOP_TYPE.SOP_MSG, false, false, false);
                        amsSftRst = m_ObjPD2Helper.GetDesiredAMS(paramAMS, resetMessage.IsTesterMsg, 0, AMSStatus.Port_Partner_NOT_Specified, false, true, AMSStatus_Secondary.AMSStatus_Secondary_NONE);
                    }
                }
                else
                {
                    paramAMS = new GetDesiredAMS_Param(currentIterationDetails.iStAmsList, currentIterationDetails.iSPAmsList,
                                                            AMSName.Port_Partner_Specific_AMS, SOP_TYPE.SOP_MSG, false, false, false);
                    // Other UUT types look for the port-partner-specific sequence with the
                    // tester-initiated flag passed as false.
                    amsSftRst = m_ObjPD2Helper.GetDesiredAMS(paramAMS, false, 0, AMSStatus.Port_Partner_NOT_Specified, false, true, AMSStatus_Secondary.AMSStatus_Secondary_NONE);

                }
                if (amsSftRst != null)
                {
                    // A timed-out sequence is a FAIL blamed on the DUT when the tester started it,
                    // or UNDEF blamed on the tester when it did not.
                    if (amsSftRst.SecAMSStat == AMSStatus_Secondary.AMSStatus_Secondary_TIMEOUT)
                    {
                        TestResult testResult = TestResult.FAIL;
                        OriginType originType = OriginType.DUT;
                        if (amsSftRst.BIsTesterInit == false)
                        {
                            testResult = TestResult.UNDEF;
                            originType = OriginType.TESTER;
                        }
                        SoftResetResult.UpdateTestResult(testResult);
                        SoftResetResult.UpdateTestDesc(string.Format("{0} responded with {1} message", originType.DeclaredName(), MsgType.Reject.DeclaredName()));
                    }
                    else
                    {
                        int amsIndex = 1;
                        int iStGlobalIndex = 0;
                        int iSPGlobalIndex = 0;
                        PDMessage msgGoodCRCDut = null;
                        // The sequence at position 1 found for this check gives the global start
                        // index of the exchange being timed.
                        AtomicMessageSequence amsGoodCRC = m_ObjPD2Helper.FindAMSForCheckID(revTestResult, amsIndex, currentIterationDetails, out iStGlobalIndex, out iSPGlobalIndex, AMSName.Check_UUT_Sends_Get_SINK_Cap_Response);
                        if (amsGoodCRC != null)
                        {
                            int IGlobalIndex = amsGoodCRC.GlobalStIndex;
                            msgGoodCRCDut = m_ObjConfHelp.StrmServ.ObjCClinestreamer_PortA.GetMessageFromTotallist(IGlobalIndex);
                            // The first message of that sequence must be an Accept sent by the
                            // tester. Anything else makes the check UNDEF.
                            if (msgGoodCRCDut != null && msgGoodCRCDut.msgType == MsgType.Accept
                                && msgGoodCRCDut.IsTesterMsg == true)
                            {
                                int irevGlobalId = 0;
                                // This looks up the reply to the tester's Accept and returns its
                                // global index in irevGlobalId. The check then needs that reply to
                                // be a GoodCRC from the DUT.
                                PDMessage revPDMsg = PDStateMachine.VerifyGoodCRCresponse(currentIterationDetails.msgList,
                                msgGoodCRCDut.msgType, msgGoodCRCDut.ActualGlobalIndex, msgGoodCRCDut.IsTesterMsg, out irevGlobalId, out var iSRDT, false);
                                if (revPDMsg != null && revPDMsg.msgType == MsgType.GoodCRC &&
                                    revPDMsg.IsTesterMsg == false)
                                {
                                    ValidateMsgSeq ObjvalSeq = new ValidateMsgSeq(MsgType.Accept, true, 0, SOP_TYPE.SOP_MSG, irevGlobalId, MsgTypeSec.noMsgType_NO);
                                    //Getting next soft_reset of DUT at DUT side.
                                    int iStGlobalSoftReset;
                                    // The search starts at the GoodCRC's global index and returns
                                    // the next DUT message that matches the built sequence.
                                    PDMessage msgSoft_ResetByDut = m_ObjPD2Helper.GetPDMsgResponseFromList(currentIterationDetails.msgList, irevGlobalId, ObjvalSeq, out iStGlobalSoftReset, true, true, false);
                                    if (msgSoft_ResetByDut != null && msgSoft_ResetByDut.msgType == MsgType.SoftReset && msgSoft_ResetByDut.IsTesterMsg == false)
                                    {
                                        double dGoodCRCStopTimeTesterInit = revPDMsg.dStopTime;
                                        var stopTimeDut = msgSoft_ResetByDut.dStopTime;
                                        // Both values are stop times. For example, a GoodCRC
                                        // ending at 2.0000 and a Soft_Reset ending at 2.0080 give
                                        // 0.0080. The check passes only if this is strictly below
                                        // tProtErrSoftReset_Max, so equal fails.
                                        var interval = stopTimeDut - dGoodCRCStopTimeTesterInit;
                                        if (interval < PDSpecLimits.tProtErrSoftReset_Max)
                                        {
                                            //soft test check a pass
                                            SoftResetResult.UpdateTestDesc(string.Format("{0} is sent {1} message within tProtErrSoftReset_Max(15ms).The obtained interval is {2}s."
                                                + "Protocol index #{3}", OriginType.DUT.DeclaredName(), msgSoft_ResetByDut.msgType.DeclaredName(), interval.ToString("#0.####"), msgSoft_ResetByDut.ActualGlobalIndex));
                                            SoftResetResult.UpdateTestResult(TestResult.PASS);
                                        }
                                        else
                                        {
                                            // The failure text prints the interval to six
                                            // decimals, while the pass text uses four.
                                            SoftResetResult.UpdateTestDesc(string.Format("{0} is not sent {1} message within tProtErrSoftReset_Max(15ms).The obtained interval is {2}s."
                                                + "Protocol index #{3}", OriginType.DUT.DeclaredName(), msgSoft_ResetByDut.msgType.DeclaredName(), interval.ToString("#0.######"), msgSoft_ResetByDut.ActualGlobalIndex));
                                            SoftResetResult.UpdateTestResult(TestResult.FAIL);
                                        }
                                    }
                                    else
                                    {
                                        // With no Soft_Reset to point at, the reported protocol
                                        // index is that of the GoodCRC.
                                        SoftResetResult.UpdateTestDesc(string.Format("{0} failed to send the {1} PD Message.Protocol index #{2}", OriginType.DUT.DeclaredName(), MsgType.SoftReset.DeclaredName(), revPDMsg.ActualGlobalIndex));
                                        SoftResetResult.UpdateTestResult(TestResult.FAIL);
                                    }
                                }
                                else
                                {
                                    SoftResetResult.UpdateTestDesc(string.Format("{0} didn't send {1} PD Message.", OriginType.DUT.DeclaredName(), MsgType.GoodCRC.DeclaredName()));
                                    SoftResetResult.UpdateTestResult(TestResult.FAIL);
                                }

                            }
                            else
                            {
                                SoftResetResult.UpdateTestResult(TestResult.UNDEF);
                                SoftResetResult.UpdateTestDesc(string.Format("{0} initiated message is missing", OriginType.TESTER.DeclaredName()));
                            }

                            revTestResult.AddTest(SoftResetResult);
                        }
                    }
                    revTestResult.AddTest(SoftResetResult);
                }
                else
                {

                    // When no sequence was found and the tester is Sink or DRP, the Rp packets are
                    // validated against the mode stored under key 1, whichever mode i is.
                    // TryGetValue leaves pdModeDetails1 null when that key is absent.
                    if (objBringUp.PowerRole == TesterPowerRole.Sink ||
                       objBringUp.PowerRole == TesterPowerRole.DRP)
                    {
                        //and Rp is DUT validate
                        PDModeDetails pdModeDetails1 = null;
                        m_ObjPD2Helper.m_SupportedPDModes_Details.DictPDModeIndex.TryGetValue(1, out pdModeDetails1);
                        m_ObjPD2Helper.ValidateRpPackets(pdModeDetails1, revTestResult);
                    }
                    else
                    {
                        // Any other tester power role marks the whole mode UNDEF, not just the
                        // Soft_Reset sub-check.
                        revTestResult.UpdateTestDesc(string.Format("{0} initiated message is missing", OriginType.TESTER.DeclaredName()));
                        revTestResult.UpdateTestResult(TestResult.UNDEF);
                    }
                }
            }
            catch (Exception ex)
            {
                // Sub-results added before an exception stay in revTestResult; the rest of this
                // mode is skipped.
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
        }
    }
}
