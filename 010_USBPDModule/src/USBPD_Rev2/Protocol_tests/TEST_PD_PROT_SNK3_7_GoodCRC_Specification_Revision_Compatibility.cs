/*
 * Runs a USB PD sink check in which the tester sends GoodCRC messages that carry different
 * specification revision values, and verifies that the sink neither answers a GoodCRC nor resends
 * its Request. Configure picks a bring-up procedure based on the firmware-implementation flag. On
 * the non-firmware path it also fills the MessageGroup_AfterPDC message group before the base
 * configuration runs. Validate runs the base validation and stops early when Check_PC_CP_Assertion
 * returns true. In firmware mode it then walks the supported-PD-mode entries, finds the captured
 * AMS and message ranges for each one, and passes the Revision 2.0 entries to ValidateResponse.
 */
using NorveVo.AMS_validation;
using System;
using AppFrameWork;
using System.Collections.Generic;
using System.Linq;
using BeltaRex;

using SelvaDex;

namespace USB_PDModule.USBPD_Rev2.Protocol_tests
{
    //TEST.PD.PROT.SNK3.7
    /*TEST DESCRIPTION
The purposeofthis test is to verify that a Sink UUT (i)does not reply to a GoodCRC Message and (ii)that a
Sink UUT does not retransmit a message that it has received if it is based on PD Specification versions 1.0.
This test has a Sink UUT only; it does not have a UUT Source.*/
    class TEST_PD_PROT_SNK3_7_GoodCRC_Specification_Revision_Compatibility : USBPD_2_TestCase
    {
        public override SelvaDex.SupportedPDMode m_SupportedPDVersion { get; set; }
        /// <summary>
        /// The constructor fixes the PD version at 2.0 and reads the firmware-implementation flag
        /// once; that flag later selects the Configure path and decides whether Validate checks
        /// anything beyond the base assertions.
        /// </summary>
        public TEST_PD_PROT_SNK3_7_GoodCRC_Specification_Revision_Compatibility(TestCaseHelper.TestCaseDetails objtstCaseDetails, USBPDConfigHelper tstrUtil, PDValidationHelper valHelper)
            : base(objtstCaseDetails, tstrUtil, valHelper)
        {
            m_SupportedPDVersion = SupportedPDMode.USBPD_2_0;
            IsFWImple = FWAppObj.FWHost.PDMCurrentTestFWImpl;
        }

        public override bool Configure()
        {
            bool retVal = false;
            try
            {
                // In firmware mode the method returns true whatever base.Configure reports, and
                // this class builds no message group of its own.
                if (IsFWImple)
                {
                    retVal = true;
                    objBringUp.SetBringUp_ForConfiguration = BringUpProcedure.SNK_vSafe5V_GoodCRCCheck_WithoutAdvertisingHigherRevsion;
                    base.Configure();
                }
                else
                {
                    objBringUp.SetBringUp_ForConfiguration = BringUpProcedure.SNK_vSafe5V_OneGoodCRCCheck_WithoutAdvertisingHigherRevsion;
                    // The message group and the zeroed tester validation fields are set before
                    // base.Configure runs, and only on this path does base.Configure's return
                    // value become the result.
                    ConstructAfterPDCMessageGroup();
                    TesterFields_Validation testerInfo = new TesterFields_Validation(0, 0, 0);
                    m_ObjPD2Helper.UpdateTesterField_BU_Validation(testerInfo);
                    retVal = base.Configure();
                }
            }
            catch (Exception ex)
            {
                // An exception leaves retVal as it was: false if it came before the assignment,
                // but still true if base.Configure throws on the firmware path.
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
            return retVal;
        }

        /// <summary>
        /// Each step calls a configuration method on m_objPDCtrl that refills m_databuffer_PDC,
        /// then loads that buffer into a new FwMsgCfg and appends it, so every AddRange must follow
        /// its own configuration call directly. The resulting order is RX enable, then three rounds
        /// of PPC_TPC_RxOn, GoodCRC with revision argument 0, 1 and 2, and FI_req_SNK_Assert, then
        /// a closing PPC_TPC_RxOn: 11 entries in all.
        /// </summary>
        public override bool ConstructAfterPDCMessageGroup()
        {
            // Tester communication stays off while the group is built and is switched back on at
            // the end; an exception here skips that re-enable and reaches Configure's catch.
            m_ObjConfHelp.m_objPDCtrl.IsTesterCommEn = false;
            FwMsgGrp fwMsgGrp = m_ObjConfHelp.MessageGroup_AfterPDC;
            ControllerConfigEnum configure = ControllerConfigEnum.RX_Enable;
            // This first entry sets no TxTimer or RxExpTimer, so it keeps whatever FwMsgCfg sets
            // by default.
            FwMsgCfg pttestresp1 = new FwMsgCfg(false, false, SOP_TYPE.SOP, true);

            //adding RX Only enabled
            m_ObjConfHelp.m_objPDCtrl.SetControllerConfiguration(configure);
            pttestresp1.MsgHdrPld.AddRange(m_ObjConfHelp.m_objPDCtrl.m_databuffer_PDC);
            fwMsgGrp.msgList.Add(pttestresp1);

            FwMsgCfg pttestresp2 = new FwMsgCfg(false, false, SOP_TYPE.SOP, true);
            m_ObjConfHelp.m_objPDCtrl.SetControllerConfiguration(ControllerConfigEnum.PPC_TPC_RxOn);
            pttestresp2.MsgHdrPld.AddRange(m_ObjConfHelp.m_objPDCtrl.m_databuffer_PDC);
            pttestresp2.TxTimer = 500;
            pttestresp2.RxExpTimer = 500;
            fwMsgGrp.msgList.Add(pttestresp2);

            FwMsgCfg pttestresp3 = new FwMsgCfg(false, false, SOP_TYPE.SOP, true);
            // The revision argument goes 0 here, 1 and 2 in the later rounds, and is the only
            // thing that differs between the three rounds.
            m_ObjConfHelp.m_objPDCtrl.Configure_GoodCRC_SpecRev(0);
            pttestresp3.MsgHdrPld.AddRange(m_ObjConfHelp.m_objPDCtrl.m_databuffer_PDC);
            pttestresp3.TxTimer = 500; pttestresp3.RxExpTimer = 500;
            fwMsgGrp.msgList.Add(pttestresp3);

            FwMsgCfg pttestresp4 = new FwMsgCfg(false, false, SOP_TYPE.SOP, true);
            m_ObjConfHelp.m_objPDCtrl.SetControllerConfiguration(ControllerConfigEnum.FI_req_SNK_Assert);           //FIReqSNKAsser
            pttestresp4.MsgHdrPld.AddRange(m_ObjConfHelp.m_objPDCtrl.m_databuffer_PDC);
            pttestresp4.TxTimer = 500;
            // The FI_req_SNK_Assert entries wait twice as long for reception (1000) as the other
            // entries (500).
            pttestresp4.RxExpTimer = 1000;
            fwMsgGrp.msgList.Add(pttestresp4);

            // The variables are reused but each one gets a new object, so entries already in
            // msgList are not changed.
            pttestresp2 = new FwMsgCfg(false, false, SOP_TYPE.SOP, true);
            m_ObjConfHelp.m_objPDCtrl.SetControllerConfiguration(ControllerConfigEnum.PPC_TPC_RxOn);
            pttestresp2.MsgHdrPld.AddRange(m_ObjConfHelp.m_objPDCtrl.m_databuffer_PDC);
            pttestresp2.TxTimer = 500;
            pttestresp2.RxExpTimer = 500;
            fwMsgGrp.msgList.Add(pttestresp2);

            pttestresp3 = new FwMsgCfg(false, false, SOP_TYPE.SOP, true);
            m_ObjConfHelp.m_objPDCtrl.Configure_GoodCRC_SpecRev(1);
            pttestresp3.MsgHdrPld.AddRange(m_ObjConfHelp.m_objPDCtrl.m_databuffer_PDC);
            pttestresp3.TxTimer = 500; pttestresp3.RxExpTimer = 500;
            fwMsgGrp.msgList.Add(pttestresp3);

            pttestresp4 = new FwMsgCfg(false, false, SOP_TYPE.SOP, true);
            m_ObjConfHelp.m_objPDCtrl.SetControllerConfiguration(ControllerConfigEnum.FI_req_SNK_Assert);           //FIReqSNKAsser
            pttestresp4.MsgHdrPld.AddRange(m_ObjConfHelp.m_objPDCtrl.m_databuffer_PDC);
            pttestresp4.TxTimer = 500;
            pttestresp4.RxExpTimer = 1000;
            fwMsgGrp.msgList.Add(pttestresp4);

            pttestresp2 = new FwMsgCfg(false, false, SOP_TYPE.SOP, true);
            m_ObjConfHelp.m_objPDCtrl.SetControllerConfiguration(ControllerConfigEnum.PPC_TPC_RxOn);
            pttestresp2.MsgHdrPld.AddRange(m_ObjConfHelp.m_objPDCtrl.m_databuffer_PDC);
            pttestresp2.TxTimer = 500;
            pttestresp2.RxExpTimer = 500;
            fwMsgGrp.msgList.Add(pttestresp2);

            pttestresp3 = new FwMsgCfg(false, false, SOP_TYPE.SOP, true);
            m_ObjConfHelp.m_objPDCtrl.Configure_GoodCRC_SpecRev(2);
            pttestresp3.MsgHdrPld.AddRange(m_ObjConfHelp.m_objPDCtrl.m_databuffer_PDC);
            pttestresp3.TxTimer = 500; pttestresp3.RxExpTimer = 500;
            fwMsgGrp.msgList.Add(pttestresp3);

            pttestresp4 = new FwMsgCfg(false, false, SOP_TYPE.SOP, true);
            m_ObjConfHelp.m_objPDCtrl.SetControllerConfiguration(ControllerConfigEnum.FI_req_SNK_Assert);           //FIReqSNKAsser
            pttestresp4.MsgHdrPld.AddRange(m_ObjConfHelp.m_objPDCtrl.m_databuffer_PDC);
            pttestresp4.TxTimer = 500;
            pttestresp4.RxExpTimer = 1000;
            fwMsgGrp.msgList.Add(pttestresp4);
            
            pttestresp2 = new FwMsgCfg(false, false, SOP_TYPE.SOP, true);
            m_ObjConfHelp.m_objPDCtrl.SetControllerConfiguration(ControllerConfigEnum.PPC_TPC_RxOn);
            pttestresp2.MsgHdrPld.AddRange(m_ObjConfHelp.m_objPDCtrl.m_databuffer_PDC);
            pttestresp2.TxTimer = 500;
            pttestresp2.RxExpTimer = 500;
            fwMsgGrp.msgList.Add(pttestresp2);

            m_ObjConfHelp.m_objPDCtrl.IsTesterCommEn = true;
            return true;
        }

        /// <summary>
        /// Base validation runs first; if Check_PC_CP_Assertion flags the run, the result is
        /// returned without the per-revision checks. In non-firmware mode no sub-results are added
        /// here.
        /// </summary>
        public override TestCaseHelper.PDTestResult Validate()
        {
            TestCaseHelper.PDTestResult baseTestResult = new TestCaseHelper.PDTestResult("GoodCRC Specification Revision Compatibility Check", "");
            base.Validate();
            if (m_ObjPD2Helper.Check_PC_CP_Assertion(baseTestResult))
            {
                return baseTestResult;
            }
            try
            {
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
        /// The dictionary is turned into a list so that entries can be read by position j; that
        /// same j is passed to GetAMSStSpInd and GetAssertionPacketStSpInd to get this entry's AMS
        /// range and message range. A single baseResult collects the sub-tests from every entry and
        /// is added once after the loop, so its TestName ends up as the name of the last entry
        /// processed.
        /// </summary>
        private void ValidationChanges_FirmwareConfig(TestCaseHelper.PDTestResult testResult)
        {
            try
            {
                List<AtomicMessageSequence> ObtainedAmsList = m_ObjConfHelp.StrmServ.GetAMSList_PortA;
                List<KeyValuePair<int, PDModeDetails>> m_Dict = m_ObjPD2Helper.m_SupportedPDModes_Details.DictPDModeIndex.ToList();
                TestCaseHelper.PDTestResult baseResult = new TestCaseHelper.PDTestResult("", "");
                int ObtainedAmsIndex = 0, singlePortIndex = 0;
                PD_Spec_Revision operatingRevision = PD_Spec_Revision.Reserved;
                int AssertionPacketIndex = 0;
                int globalAssertionPacket = 0;
                for (int j = 0; j < m_Dict.Count; j++)
                {
                    ObtainedAmsIndex = -1;
                    //get by default current revision from Dictionary
                    operatingRevision = m_Dict[j].Value.rev;
                    singlePortIndex = -1;
                    m_ObjPD2Helper.m_SupportedPDModes_Details.GetAMSStSpInd(j, out ObtainedAmsIndex, out singlePortIndex, ObtainedAmsList);
                    List<PDMessage> msgList = m_ObjConfHelp.StrmServ.ObjCClinestreamer_PortA.TotalmsgList;
                    AssertionPacketIndex = 0; globalAssertionPacket = 0;
                    m_ObjPD2Helper.m_SupportedPDModes_Details.GetAssertionPacketStSpInd(j, out AssertionPacketIndex, out globalAssertionPacket, msgList);
                    CurrentIterationDetails curentIterationDetailint = new CurrentIterationDetails(msgList, AssertionPacketIndex, globalAssertionPacket, ObtainedAmsList, ObtainedAmsIndex, singlePortIndex);
                    baseResult.TestName = m_Dict[j].Value.TestConditionName;
                    int check = 1;
                    int rprotocol = 0, gprotocol = 0;
                    // Check id 1 looks for an SPR_PS_RDY sequence in this entry's range; when none
                    // is found, the entry adds no result at all.
                    AtomicMessageSequence amsFind = m_ObjPD2Helper.FindAMSForCheckID(testResult, check, curentIterationDetailint, out rprotocol, out gprotocol, AMSName.SPR_PS_RDY);

                    if (amsFind != null)
                    {
                        // AMSName.Default is requested within the iteration's AMS start and stop
                        // indices, with completion status OK.
                        GetDesiredAMS_Param getDeamsparam = new GetDesiredAMS_Param(curentIterationDetailint.iStAmsList, curentIterationDetailint.iSPAmsList, AMSName.Default, SOP_TYPE.SOP, false, false, false);
                        AtomicMessageSequence dAMS = m_ObjPD2Helper.GetDesiredAMS(getDeamsparam, true, 0, AMSStatus.OK, true, true);
                        // The labels use j + 1, so the first dictionary entry is reported as
                        // revision 1.
                        TestCaseHelper.PDTestResult pdMessageTestResult = new TestCaseHelper.PDTestResult(string.Format("GoodCrc revision {0} Response Check", j + 1), "TEST.PD.PROT.SNK3.7#1");
                        TestCaseHelper.PDTestResult pdMessageTestResult2 = new TestCaseHelper.PDTestResult(string.Format("GoodCrc revision {0} Retransmission check", j + 1), "TEST.PD.PROT.SNK3.7#2");

                        // Only entries whose dictionary revision is Revision_2_0 are judged; other
                        // entries leave baseResult unchanged.
                        if (operatingRevision == PD_Spec_Revision.Revision_2_0)
                        {
                            ValidateResponse(
                                        testResult,
                                        dAMS,
                                        pdMessageTestResult,
                                        pdMessageTestResult2,
                                        curentIterationDetailint.msgList);
                            // Sub-results still at NotTested are dropped, so a branch that never
                            // updated one leaves nothing in the report.
                            if (!(pdMessageTestResult.TestResult == TestResult.NotTested))
                                baseResult.AddTest(pdMessageTestResult);
                            if (!(pdMessageTestResult2.TestResult == TestResult.NotTested))
                                baseResult.AddTest(pdMessageTestResult2);
                        }
                    }
                }
                testResult.AddTest(baseResult);
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
        }
        /// <summary>
        /// Element 1 of the expected AMS is taken as the sink's Request. The Request check
        /// (st1gCRC) passes when that message is a Request. The retransmission check (st2gCRC) then
        /// uses VerifyGoodCRCresponse and looks at the message that follows.
        /// </summary>
        private void ValidateResponse(TestCaseHelper.PDTestResult retVal, AtomicMessageSequence ams, TestCaseHelper.PDTestResult st1gCRC, TestCaseHelper.PDTestResult st2gCRC, List<PDMessage> msglist)
        {
            try
            {
                if (ams != null)
                {
                    if (ams.AMSCompletionStatus == AMSStatus.OK)
                    {
                        // Index 1 is read below, so at least two elements are needed; with zero or
                        // one element the Request check fails.
                        if (ams.ExpAMS.AmsElement.Count <= 1)
                        {
                            st1gCRC.UpdateTestDesc("Request message not found");
                            st1gCRC.UpdateTestResult(TestResult.Fail);
                        }
                        else
                        {
                            int attemptedglobalIndex = ams.ExpAMS.AmsElement[1].ObtainedPDMsgIndex;
                            PDMessage attemptedPDMsg = m_ObjConfHelp.StrmServ.ObjCClinestreamer_PortA.GetMessageFromTotallist(attemptedglobalIndex);
                            if (attemptedPDMsg.msgType == SelvaDex.MsgType.Request)
                            {
                                st1gCRC.UpdateTestResult(TestResult.Pass);
                                bool hardReset = false;
                                PDMessage FromCrcMsg = null;
                                int fromcrc;
                                // The Request's ActualGlobalIndex is the starting point; the call
                                // returns a message and sets the hardReset flag that drives the
                                // branch below.
                                FromCrcMsg = m_ObjPD2Helper.objHelper.VerifyGoodCRCresponse(msglist, MsgType.Request, attemptedPDMsg.ActualGlobalIndex, false, out fromcrc, out hardReset, true);
                                // The retransmission check passes only when hardReset is set and
                                // the next message after FromCrcMsg exists and is not a Request.
                                // ActualGlobalIndex is used as a position in msglist. For example,
                                // with index 40 and Count 41, 41 < 41 is false, so the check fails
                                // with "Could not found expected message".
                                if (hardReset)
                                {
                                    if (FromCrcMsg.ActualGlobalIndex + 1 < msglist.Count)
                                    {
                                        if (msglist[FromCrcMsg.ActualGlobalIndex + 1].msgType == SelvaDex.MsgType.Request)
                                        {
                                            st2gCRC.UpdateTestResult(TestResult.Fail);
                                            st2gCRC.UpdateTestDesc("UUT retransmitted Request message at protocol index#" + msglist[FromCrcMsg.ActualGlobalIndex + 1].ToString());
                                        }
                                        else
                                            st2gCRC.UpdateTestResult(TestResult.Pass);
                                    }
                                    else
                                    {
                                        st2gCRC.UpdateTestResult(TestResult.Fail);
                                        st2gCRC.UpdateTestDesc("Could not found expected message");
                                    }
                                }
                                else
                                {
                                    st2gCRC.UpdateTestResult(TestResult.Fail);
                                    st2gCRC.UpdateTestDesc("Could not found expected message");
                                }
                            }
                            else
                            {
                                // When the message at element 1 is not a Request, the description
                                // names the sender, Tester or UUT, from IsTesterMsg.
                                string sender = "UUT";
                                if (attemptedPDMsg.IsTesterMsg)
                                    sender = "Tester";
                                st1gCRC.UpdateTestResult(TestResult.Fail);
                                st1gCRC.UpdateTestDesc(string.Format("{0} sent {1} message", sender, attemptedPDMsg.msgType.DeclaredName()));
                            }

                        }
                    }
                    else
                    {
                        // A sequence that did not finish OK is reported on the overall result
                        // through UpdateInComplete_Seq; neither sub-result is updated here.
                        m_ObjPD2Helper.UpdateInComplete_Seq(retVal, ams);
                    }
                }
                else
                {
                    // A null AMS marks the overall result Manual rather than Fail.
                    retVal.UpdateTestResult(TestResult.Manual);
                    retVal.UpdateTestDesc("power negotiation sequence not found");
                }

            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }

        }
    }
}
