/*
 * Checks that a device acting as a USB PD source announces Source_Capabilities with the required
 * spacing. Configure picks a bring-up procedure from IsFWImple. On the non-firmware path it also
 * queues tester controller commands through ConstructAfterPDCMessageGroup. Validate runs the base
 * validation and returns early when Check_PC_CP_Assertion returns true; on the firmware path it
 * then grades each test condition in DictPDModeIndex. For each condition,
 * ValidateSourceCapTimerFwCfg finds the first device Source_Capabilities in that condition's
 * packet range, has the shared helper check tFirstSourceCap, and times the gaps between
 * consecutive device announcements. Each condition adds entries to the shared
 * m_ObjPD2Helper.IgnoreList, which is not cleared here, so the list grows across conditions.
 */
#region Imports

using AppFrameWork;
using CalibLibrary;
using SelvaDex;
using NorveVo.AMS_validation;
using BeltaRex;
using System;
using System.Threading;
using TestCaseHelper;
using System.Collections.Generic;
using System.Linq;
using NorveVo;

#endregion Imports

namespace USB_PDModule.USBPD_Rev2.Protocol_tests
{
    /// <summary>
    /// Test case -   TEST.PD.PROT.SRC3.1  Source Capability Timer Timeout
    /// </summary>
    internal class TEST_PD_PROT_SRC3_1_SourceCapabilityTimer_TimeOut : USBPD_2_TestCase
    {
        #region Properties

        public override SupportedPDMode m_SupportedPDVersion { get; set; }

        #endregion Properties

        #region Local Variables

        /// <summary>
        /// Flag indicate chunking in every DUT iteration
        /// </summary>
        private bool isChunked = false;

        #endregion Local Variables

        #region Constructor
        /// <summary>
        /// Constructor to initialize objects
        /// </summary>
        /// <param name="objtstCaseDetails">test case</param>
        /// <param name="tstrUtil">Utility class</param>
        /// <param name="valHelper">validation</param>
        public TEST_PD_PROT_SRC3_1_SourceCapabilityTimer_TimeOut(TestCaseHelper.TestCaseDetails objtstCaseDetails, USBPDConfigHelper tstrUtil, PDValidationHelper valHelper)
            : base(objtstCaseDetails, tstrUtil, valHelper)
        {
            m_SupportedPDVersion = SupportedPDMode.PD2;
            // IsFWImple is read from the host once, at construction, and it decides the path that
            // both Configure and Validate take.
            IsFWImple = AppFrameWork.FWAppObj.FWHost.PDMCurrentTestFWImpl;
        }

        #endregion Constructor

        #region public/private Methods

        /// <summary>
        /// Configure Or Setup Bringup Procedures For Test Execution
        /// </summary>
        /// <returns>True</returns>
        public override bool Configure()
        {
            // On the firmware path this stays true because base.Configure's result is discarded
            // there; on either path an exception sets it to false.
            bool flag = true;
            try
            {
                if (IsFWImple)
                {
                    flag = true;
                    objBringUp.SetBringUp_ForConfiguration = BringUpProcedure.PPS_ON;
                    base.Configure();
                }
                else
                {
                    // The non-firmware path queues the controller command group first and then
                    // returns base.Configure's result; the group method's own return value is not
                    // checked.
                    objBringUp.SetBringUp_ForConfiguration = BringUpProcedure.PPS_ON_WithOrphanRequest;
                    ConstructAfterPDCMessageGroup();
                    flag = base.Configure();
                }
            }
            catch (Exception ex)
            {
                flag = false;
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
            return flag;
        }

        /// <summary>
        /// Function to validate the  required timer value
        /// </summary>
        /// <returns>PDTestResult</returns>
        public override PDTestResult Validate()
        {
            PDTestResult baseTestResult = new PDTestResult("Validate Source Capability Timer Timeout", "");
            try
            {
                // Step IDs are recorded before base validation, and only on the firmware path.
                if (IsFWImple)
                    PreVal();
                base.Validate();
                // When this returns true, the result is returned as that check left it, and no
                // per-condition timing is graded.
                if (m_ObjPD2Helper.Check_PC_CP_Assertion(baseTestResult))
                {
                    return baseTestResult;
                }
                if (IsFWImple)
                {
                    ValidationChanges_FirmwareConfig(baseTestResult);
                }
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
            return baseTestResult;
        }

        /// <summary>
        /// Validate By test condition
        /// </summary>
        /// <param name="baseTestResult">Base test result</param>
        private void ValidationChanges_FirmwareConfig(PDTestResult baseTestResult)
        {
            try
            {
                // The dictionary is copied to a list so conditions can be walked by position; iter
                // is a position rather than the dictionary key, and the index-range helpers
                // receive that position.
                List<KeyValuePair<int, PDModeDetails>> test_Cases = m_ObjPD2Helper.m_SupportedPDModes_Details.DictPDModeIndex.ToList();
                for (int iter = 0; iter < test_Cases.Count(); iter++)
                {
                    // Each condition gets its own child result named after its test condition;
                    // ValidateSourceCapTimerFwCfg attaches the tFirstSourceCap and
                    // tTypeCSendSourceCap sub-results to it.
                    PDTestResult rev3ChkdSrcTestResult = new PDTestResult("PD3 Mode", "");
                    rev3ChkdSrcTestResult.TestName = test_Cases[iter].Value.TestConditionName;
                    ValidateSourceCapTimerFwCfg(rev3ChkdSrcTestResult, iter);
                    baseTestResult.AddTest(rev3ChkdSrcTestResult);
                }
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
        }

        /// <summary>
        /// Function to validate timer range of Source caps
        /// </summary>
        /// <param name="rev3ChkdSrcTestResult">test result</param>
        /// <param name="iter">iteration index</param>
        private void ValidateSourceCapTimerFwCfg(PDTestResult rev3ChkdSrcTestResult, int iter)
        {
            try
            {
                // Both lists cover the whole port A stream and are shared by all conditions; the
                // start and stop indexes fetched next narrow them to condition iter.
                List<AtomicMessageSequence> amsList = m_ObjConfHelp.StrmServ.GetAMSList_PortA;
                List<PDMessage> msgList = m_ObjConfHelp.StrmServ.ObjCClinestreamer_PortA.TotalmsgList;
                int amsStartIndex = -1;
                int amsStopIndex = -1;
                m_ObjPD2Helper.m_SupportedPDModes_Details.GetAMSStSpInd(iter, out amsStartIndex, out amsStopIndex, amsList, false);
                int packetStartIndex, packetStopIndex;
                m_ObjPD2Helper.m_SupportedPDModes_Details.GetAssertionPacketStSpInd(iter, out packetStartIndex, out packetStopIndex, msgList, false);
                CurrentIterationDetails iterationDetails = new CurrentIterationDetails(msgList, packetStartIndex, packetStopIndex, amsList, amsStartIndex, amsStopIndex);
                bool firstSrcCapFound = false;
                int srcCapCount = 0;
                int firstSrcCapIndex = -1;
                // This is 1.295 ms in seconds, the same unit as message times. It is the ceiling
                // for every gap except the one between announcements 3 and 4, as the report text
                // below shows.
                double maxSrcCapGap = 0.001295;
                // Two ignore entries are added before any grading, one for tTypeCSendSourceCap and
                // one for wTExpectedTimerMin_Norm.
                ComValIgnMod tFirstSrcCap = new ComValIgnMod(0, false, CommonValTypeEn.tTypeCSendSourceCap, true, null, false, AMSName.Capability_Mismatch_NA, MsgType.PPS_Status, VDM_CMD.Reserved, VDM_CMD_Type.Reserved);
                m_ObjPD2Helper.IgnoreList.Add(tFirstSrcCap);
                tFirstSrcCap = new ComValIgnMod(CommonValTypeEn.wTExpectedTimerMin_Norm);
                m_ObjPD2Helper.IgnoreList.Add(tFirstSrcCap);
                // Both sub-results start empty and are attached to the condition result only on
                // the paths below.
                PDTestResult tFirstSrcTestResult = new PDTestResult("tFirstSourceCap timer check", "TEST.PD.PROT.SRC3.1#1");
                PDTestResult tTypeCSrcTestResult = new PDTestResult("tTypeCSendSourceCap timer check", "TEST.PD.PROT.SRC3.1#2");
                ValidateMsgSeq validateSrcCap = new ValidateMsgSeq(MsgType.Source_Capabilities, false, 0, SOP_TYPE.SOP, 0, MsgTypeSec.Reserved);
                // The search starts at this condition's first packet. A null result fails the
                // whole condition with the same text used when the scan finds no device
                // announcement.
                PDMessage Source_Cap_Msg = m_ObjPD2Helper.objHelper.GetPDMsgFromList(msgList, validateSrcCap, packetStartIndex, true);
                if (Source_Cap_Msg != null)
                {
                    int firstSourceCap = Source_Cap_Msg.ActualGlobalIndex;
                    // A negative global index skips the scan, so firstSrcCapFound stays false and
                    // the condition fails below. Sub-result #2 is still attached, but empty, and
                    // sub-result #1 is not attached.
                    if (firstSourceCap > -1)
                    {
                        // Every Power_Negotiation AMS in the whole port list, not only those in
                        // this condition's range, gets a wTExpectedTimerMaxi_Swap ignore entry.
                        List<AtomicMessageSequence> powerNegotiationAmsList = m_ObjConfHelp.StrmServ.GetAMSList_PortA.FindAll(x => x.m_AMSName == AMSName.Power_Negotiation);
                        PDMessage prevSourceCap;
                        if (powerNegotiationAmsList != null)
                        {
                            for (int amsIter = 0; amsIter < powerNegotiationAmsList.Count; amsIter++)
                            {
                                tFirstSrcCap = new ComValIgnMod(powerNegotiationAmsList[amsIter].AmsIndex, true, CommonValTypeEn.wTExpectedTimerMaxi_Swap, false, null, false, AMSName.Capability_Mismatch_NA, MsgType.PPS_Status, VDM_CMD.Reserved, VDM_CMD_Type.Reserved);
                                m_ObjPD2Helper.IgnoreList.Add(tFirstSrcCap);
                            }
                        }
                        tFirstSrcTestResult.MapPacketDetails(Source_Cap_Msg);
                        // tFirstSourceCap is graded on the message the search returned,
                        // independently of the gap scan below.
                        m_ObjPD2Helper.ValidatetFirstSourceCapTimer(Source_Cap_Msg, tFirstSrcTestResult);
                        prevSourceCap = null;
                        // The scan covers the per-iteration packet range computed above, so each
                        // iteration grades its own device announcements.
                        for (int i = packetStartIndex; i <= packetStopIndex && i < msgList.Count; i++)
                        {
                            PDMessage objPDM = msgList[i];
                            // The first device Source_Capabilities starts the count at 1 and
                            // becomes the reference. Messages before it, including tester
                            // GoodCRCs, are skipped.
                            if (!firstSrcCapFound)
                            {
                                if (objPDM.msgType == MsgType.Source_Capabilities && !objPDM.IsTesterMsg)
                                {
                                    srcCapCount++;
                                    firstSrcCapFound = true;
                                    firstSrcCapIndex = objPDM.ActualGlobalIndex;
                                    prevSourceCap = objPDM;
                                }
                            }
                            else
                            {
                                if (objPDM.msgType == MsgType.Source_Capabilities && !objPDM.IsTesterMsg)
                                {
                                    srcCapCount++;
                                    // Each gap runs from the end of the previous device
                                    // announcement to the start of this one, in seconds.
                                    double srcCapGap = objPDM.dStartTime - prevSourceCap.dStopTime;
                                    prevSourceCap = objPDM;
                                    // The gap between announcements 3 and 4 must lie within
                                    // 100.9–201.1 ms; for example, a gap of 0.150 s passes and is
                                    // reported as 150ms. Every other gap must not exceed
                                    // maxSrcCapGap.
                                    if (srcCapCount == 4)
                                    {
                                        if (srcCapGap > 0.2011 || srcCapGap < 0.1009)
                                        {
                                            tTypeCSrcTestResult.UpdateTestResult(TestResult.Fail);
                                        }
                                        else
                                        {
                                            tTypeCSrcTestResult.UpdateTestResult(TestResult.Pass);
                                        }
                                        tTypeCSrcTestResult.UpdateTestDesc(string.Format("SourceCap[{0}-{1}]:Min= 100.9ms - Max= 201.1ms.Obtained value {2}ms", srcCapCount - 1, srcCapCount, (srcCapGap * 1000d).ToString("#0.######")), -1);
                                    }
                                    else
                                    {
                                        if (srcCapGap > maxSrcCapGap)
                                        {
                                            tTypeCSrcTestResult.UpdateTestResult(TestResult.Fail);
                                        }
                                        else
                                        {
                                            tTypeCSrcTestResult.UpdateTestResult(TestResult.Pass);
                                        }
                                        tTypeCSrcTestResult.UpdateTestDesc(string.Format("SourceCap[{0}-{1}]:Min= 0ms - Max= 1.295ms.Obtained value {2}ms", srcCapCount - 1, srcCapCount, (srcCapGap * 1000d).ToString("#0.######")), -1);
                                        // Grading stops after the gap between announcements 4 and
                                        // 5, so later announcements are not checked. With fewer
                                        // than five announcements the loop runs to the end of the
                                        // range.
                                        if (srcCapCount >= 5)
                                        {
                                            break;
                                        }
                                    }
                                }
                                else if (objPDM.msgType == MsgType.GoodCRC && objPDM.IsTesterMsg)
                                {
                                    bool goodCrcFound = false;
                                    int goodCrcIndex = -1;
                                    m_ObjPD2Helper.objHelper.VerifyGoodCRCresponse(msgList, MsgType.Source_Capabilities, firstSrcCapIndex, false, out goodCrcIndex, out goodCrcFound, true);
                                    if (goodCrcFound)
                                    {
                                        tTypeCSrcTestResult.UpdateTestResult(TestResult.Warning);
                                        tTypeCSrcTestResult.UpdateTestDesc("Tester respond GoodCRC message", -1);
                                    }
                                }
                            }
                        }
                        // Sub-result #1 is attached only when the first announcement had a
                        // non-negative global index.
                        rev3ChkdSrcTestResult.AddTest(tFirstSrcTestResult);
                    }
                    // This is also true when the search returned a message but the scan, limited
                    // to the packet range, met no device Source_Capabilities.
                    if (!firstSrcCapFound)
                    {
                        rev3ChkdSrcTestResult.UpdateTestResult(TestResult.Fail);
                        rev3ChkdSrcTestResult.UpdateTestDesc("UUT failed to initiate Source_Cap message", -1);
                    }
                    rev3ChkdSrcTestResult.AddTest(tTypeCSrcTestResult);
                }
                else
                {
                    rev3ChkdSrcTestResult.UpdateTestResult(TestResult.Fail);
                    rev3ChkdSrcTestResult.UpdateTestDesc("UUT failed to initiate Source_Cap message", -1);
                }
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
        }

        /// <summary>
        /// Function that runs prior to validation
        /// Recording the step IDs
        /// </summary>
        public void PreVal()
        {
            try
            {
                // Every condition key receives the same step ID string "1,2". An exception from
                // Add is logged, and any keys not yet reached stay unrecorded.
                foreach (KeyValuePair<int, PDModeDetails> _item in m_ObjPD2Helper.m_SupportedPDModes_Details.DictPDModeIndex)
                {
                    objPDMTestStepMetaData.pdmTestStepConditions.Add(_item.Key, new PDMStepID("1,2"));
                }

            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
        }

        /// <summary>
        /// Constructs the after PDC message group.
        /// </summary>
        /// <returns>True</returns>
        public override bool ConstructAfterPDCMessageGroup()
        {
            bool retValue = true;
            try
            {
                // Tester communication is turned off while the group is built and turned back on
                // at the end; if an exception occurs first, it stays off.
                m_ObjConfHelp.m_objPDCtrl.IsTesterCommEn = false;
                // Each entry follows one pattern: a controller call writes m_databuffer_PDC, then
                // AddRange copies that buffer into a new FwMsgCfg. The controller call must
                // therefore come before its copy. Entries are appended to MessageGroup_AfterPDC in
                // the order written.
                FwMsgGrp msgGrpBeforePDC = m_ObjConfHelp.MessageGroup_AfterPDC;

                FwMsgCfg fwMessage = new FwMsgCfg(false, false, SOP_TYPE.SOP, true);
                m_ObjConfHelp.m_objPDCtrl.SetControllerConfiguration(ControllerConfigEnum.Tx_Source_Cap_and_Gen_Hard_Reset);
                fwMessage.TxTimer = 5;
                fwMessage.MsgHdrPld.AddRange(m_ObjConfHelp.m_objPDCtrl.m_databuffer_PDC);
                msgGrpBeforePDC.msgList.Add(fwMessage);

                FwMsgCfg fwMessage2 = new FwMsgCfg(false, false, SOP_TYPE.SOP, true);
                m_ObjConfHelp.m_objPDCtrl.SetControllerConfiguration(ControllerConfigEnum.PD2_Src_FRS_Cap);
                fwMessage2.MsgHdrPld.AddRange(m_ObjConfHelp.m_objPDCtrl.m_databuffer_PDC);
                fwMessage2.TxTimer = 500;
                fwMessage2.RxExpTimer = 500;
                msgGrpBeforePDC.msgList.Add(fwMessage2);

                FwMsgCfg fwMessage3 = new FwMsgCfg(false, false, SOP_TYPE.SOP, true);
                // Unlike the sender-response test, this group includes a
                // Disable_SOP_Specific_GoodCRC(SOP, false) entry.
                m_ObjConfHelp.m_objPDCtrl.Disable_SOP_Specific_GoodCRC(SOP_TYPE.SOP, false);
                fwMessage3.MsgHdrPld.AddRange(m_ObjConfHelp.m_objPDCtrl.m_databuffer_PDC);
                msgGrpBeforePDC.msgList.Add(fwMessage3);

                //clear PDC timer during each iteration
                FwMsgCfg fwMsgCfg4 = new FwMsgCfg(false, false, SOP_TYPE.SOP, true);
                m_ObjConfHelp.m_objPDCtrl.SetControllerConfiguration(ControllerConfigEnum.Clear_PDC_timer_at_Source_Cap);
                fwMsgCfg4.MsgHdrPld.AddRange(m_ObjConfHelp.m_objPDCtrl.m_databuffer_PDC);
                msgGrpBeforePDC.msgList.Add(fwMsgCfg4);


                //DUT chunked(Irrespective of chunked or not with Counter = 1 for RQ msg)
                FwMsgCfg CfgMsg0_DUT = new FwMsgCfg(false, false, SOP_TYPE.SOP, true);
                // This entry is built from the buffer written by CfgCnt_Not_To_Send_Packet for
                // Get_Source_Cap with a count of 1.
                m_ObjConfHelp.m_objPDCtrl.CfgCnt_Not_To_Send_Packet(1, MsgType.Get_Source_Cap, VDM_CMD.Reserved, true);
                CfgMsg0_DUT.MsgHdrPld.AddRange(m_ObjConfHelp.m_objPDCtrl.m_databuffer_PDC);
                msgGrpBeforePDC.msgList.Add(CfgMsg0_DUT);

                //Change to Src_Cap_msg
                FwMsgCfg fwMsgCfg = new FwMsgCfg(false, false, SOP_TYPE.SOP, true);
                // The last entry switches to PD2_Src_Non_Sel_Cap_1 and has the largest Tx and Rx
                // expectation timers in the group.
                m_ObjConfHelp.m_objPDCtrl.SetControllerConfiguration(ControllerConfigEnum.PD2_Src_Non_Sel_Cap_1);
                fwMsgCfg.MsgHdrPld.AddRange(m_ObjConfHelp.m_objPDCtrl.m_databuffer_PDC);
                fwMsgCfg.TxTimer = 1000;
                fwMsgCfg.RxExpTimer = 1000;
                msgGrpBeforePDC.msgList.Add(fwMsgCfg);
                m_ObjConfHelp.m_objPDCtrl.IsTesterCommEn = true; //This has to be visible before FirstSourceCapTimer
                retValue = true;
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
                retValue = false;
            }
            // Configure does not check this value.
            return retValue;
        }
        #endregion public/private Methods
    }
}
