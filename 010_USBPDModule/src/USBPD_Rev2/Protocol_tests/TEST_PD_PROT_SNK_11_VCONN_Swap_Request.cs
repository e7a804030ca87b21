/*
 * Checks how a sink under test handles VCONN_Swap requests from the tester. It builds the firmware
 * message sequence the tester plays, then grades the captured PD traffic and VCONN voltages
 * against six numbered assertions. Configure builds the sequence through
 * ConstructAfterPDCMessageGroup unless the firmware-implemented flag is set. Validate runs only in
 * that firmware case: it walks each supported PD mode and calls ValidateVCONNSwapFwCfg, which
 * pairs each tester VCONN_Swap with the unit's reply, keeps going over Wait replies, moves on to
 * the second swap, and grades each reply through VCONN_SwapValidation. The loop state is passed by
 * ref, and sub-results are appended in a fixed order through AddTestResult.
 */
using AppFrameWork;
using NorveVo.AMS_validation;
using SelvaDex;
using BeltaRex;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using TestCaseHelper;

namespace USB_PDModule.USBPD_Rev2.Protocol_tests
{
    /// <summary>
    /// Runs in PD2 mode and reads IsFWImple once, in the constructor. That flag picks the configure
    /// path, and it also decides whether Validate adds any per-mode sub-results at all.
    /// </summary>
    internal class TEST_PD_PROT_SNK_11_VCONN_Swap_Request : USBPD_2_TestCase
    {
        /// <summary>
        /// Overridden so the base class sees this test's PD mode; the constructor sets it to PD2
        /// and nothing here changes it afterwards.
        /// </summary>
        public override SupportedPDMode m_SupportedPDVersion { get; set; }

        /// <summary>
        /// Takes the test details, the config helper and the validation helper and hands all three
        /// to the base. The two assignments in the body are the only state this class sets before
        /// Configure runs.
        /// </summary>
        public TEST_PD_PROT_SNK_11_VCONN_Swap_Request(TestCaseDetails objtstCaseDetails, USBPDConfigHelper tstrUtil, PDValidationHelper valHelper) : base(objtstCaseDetails, tstrUtil, valHelper)
        {
            m_SupportedPDVersion = SupportedPDMode.PD2;
            // Read once from the host at construction, so a later change on the host is not seen
            // by this instance. Configure and Validate both branch on this value.
            IsFWImple = AppFrameWork.FWAppObj.FWHost.PDMCurrentTestFWImpl;
        }


        /// <summary>
        /// Returns whether configuration succeeded. The firmware path reports true whatever
        /// base.Configure returns. The other path builds the message groups and tester fields first
        /// and then returns base.Configure's own result. An exception is logged and ends the method
        /// with the current value of isConfigured.
        /// </summary>
        public override bool Configure()
        {
            bool isConfigured = false;
            try
            {
                // When firmware implements the test, no message group and no tester fields are
                // built here; only base.Configure runs.
                if (IsFWImple)
                {
                    isConfigured = true;
                    // isConfigured is already true at this point, so an exception thrown from
                    // base.Configure still makes the method return true.
                    base.Configure();
                }
                else
                {
                    //Sets firmware configuration message
                    ConstructAfterPDCMessageGroup();
                    //Create TesterFileds object to update VIF Tester fields 
                    //(CC line active check, Battery and Externally powered test fields, 
                    //Vconn capable fields, as well sets comparision user setups)
                    //(Pass active value as 0 for feild does not have isActive filed in Sink test case)
                    TesterFields_Validation testerFields = new TesterFields_Validation(0, 0, 0);
                    //sets validation user setups in PD2Helper
                    m_ObjPD2Helper.UpdateTesterField_BU_Validation(testerFields);
                    // Called last in this path, after ConstructAfterPDCMessageGroup has stored the
                    // groups and the tester fields have been passed to m_ObjPD2Helper. An
                    // exception before this line leaves isConfigured false.
                    isConfigured = base.Configure();
                }
            }
            catch (Exception e)
            {
                // Logs and falls through to the return, so the caller only sees the boolean and
                // never the exception.
                PDValidationHelper.LogExceptionIntoDebugLogger(e);
            }
            return isConfigured;
        }


        /// <summary>
        /// configure firmware commands as per the test case requirment 
        /// </summary>
        /// <returns></returns>
        public override bool ConstructAfterPDCMessageGroup()
        {
            // Collects the after-PDC sequence. Entries are appended in this order: the first swap
            // initiation, the same VCONN_Swap config twice, then the second swap initiation with
            // its 1500 timer. The SendVCONNON config below goes to a different group.
            FwMsgGrp MessageGroup = new FwMsgGrp();
            MessageGroup.cfgType = FwMsgCfgType.SendPSeq;

            // IsTesterCommEn is cleared while the m_objPDCtrl calls below fill m_databuffer_PDC,
            // and set back to true at the end. If any call in between throws, the flag is left
            // false.
            m_ObjConfHelp.m_objPDCtrl.IsTesterCommEn = false;
            //Reset everything
            FwMsgCfg TestreadyCfg = new FwMsgCfg(false, true, SOP_TYPE.SOP, true);
            // A timer of 1 for this preparatory config, against 1500 on the last config of the
            // sequence.
            TestreadyCfg.TxTimer = 1;
            // SendVCONNSwap fills m_databuffer_PDC. The AddRange below copies the buffer's
            // elements as they are at that moment into this config's payload, so each fill call
            // must come directly before its own AddRange or the wrong command is copied.
            m_ObjConfHelp.m_objPDCtrl.SendVCONNSwap(VCONN_SWAP_ENUM.SendVCONNON);
            TestreadyCfg.MsgHdrPld.AddRange(m_ObjConfHelp.m_objPDCtrl.m_databuffer_PDC);
            // This config goes to MessageGroup_Before_BU and not into the after-PDC group that the
            // rest of the method builds.
            m_ObjConfHelp.MessageGroup_Before_BU.msgList.Add(TestreadyCfg);

            //VCONN_SWAP commands are configured as individual commands because en CC line  after swap the CC line should be enabled from PDModule.
            //If all these commands are once instance will be to Vcon Swap request 
            FwMsgCfg Testcfg_vconn_swap = new FwMsgCfg(false, true, SOP_TYPE.SOP, true);
            // Same fill-then-copy pattern. This initiation passes false as its last argument,
            // while the second initiation further down passes true; the buffer is copied into
            // Testcfg_vconn_swap on the next line.
            m_ObjConfHelp.m_objPDCtrl.ConfigureTimeDelay_RetryCntAndInitiateVCONNSwap(115, 10, false); //SourceOffPresent
            Testcfg_vconn_swap.MsgHdrPld.AddRange(m_ObjConfHelp.m_objPDCtrl.m_databuffer_PDC);
            // Testcfg_vconn_swap becomes the first entry of the after-PDC group. The two
            // VCONN_Swap entries added next use the one TestcfgA object built by
            // ConfigurePDMessages.
            MessageGroup.msgList.Add(Testcfg_vconn_swap);

            //Sink is not showing battery presence, So Swap response will be Reject
            FwMsgCfg TestcfgA = m_ObjConfHelp.ConfigurePDMessages(MsgType.MSG_VCONN_SWAP, 2, 0, false, new List<uint>(), true, true, SOP_TYPE.SOP, false, 500, 200);
            //VCONN_SWAP_ACCEPT
            MessageGroup.msgList.Add(TestcfgA);
            //VCONN_SWAP_REJECT
            MessageGroup.msgList.Add(TestcfgA);
            //if its capable accept the vconn swap
            FwMsgCfg TestcfgA1 = new FwMsgCfg(false, true, SOP_TYPE.SOP, true);
            // TestcfgA was added twice above, so both list entries point to one config object and
            // changing it changes both. This second initiation uses true as its last argument and
            // rebuilds m_databuffer_PDC before its copy.
            m_ObjConfHelp.m_objPDCtrl.ConfigureTimeDelay_RetryCntAndInitiateVCONNSwap(100, 3, true);
            TestcfgA1.MsgHdrPld.AddRange(m_ObjConfHelp.m_objPDCtrl.m_databuffer_PDC);
            // The longest timer in the sequence, set on the last entry after its payload has been
            // copied.
            TestcfgA1.TxTimer = 1500;// SourceOffTimeoutPresent
            MessageGroup.msgList.Add(TestcfgA1);


            // Stored only after every entry has been added. IsTesterCommEn is restored after that,
            // and the method returns true unless one of the calls above throws.
            m_ObjConfHelp.MessageGroup_AfterPDC = MessageGroup;
            m_ObjConfHelp.m_objPDCtrl.IsTesterCommEn = true;
            return true;
        }

        /// <summary>
        /// Calls base.Validate first and discards its return. The result holds sub-results only
        /// when IsFWImple is true and the PC CP assertion check does not end the test early;
        /// otherwise an empty "Validate VCONN_Swap Request" result comes back.
        /// </summary>
        public override PDTestResult Validate()
        {
            //base class impl is sets Timeout validation which checks tester missing pd message error
            base.Validate();
            // This is the parent result: each PD mode adds one child result to it, and each child
            // holds up to six assertion results.
            PDTestResult baseTestResult = new PDTestResult("Validate VCONN_Swap Request", "");
            //To early terminate the test case based on PC CP Assertion
            if (m_ObjPD2Helper.Check_PC_CP_Assertion(baseTestResult))
                return baseTestResult;
            try
            {
                // PreVal runs before ValidationChanges_FirmwareConfig so the step conditions exist
                // by the time the per-mode checks run. Without firmware, nothing further is
                // validated here.
                if (IsFWImple)
                {
                    //Fills pdmTestStepConditions which are needed for collection
                    PreVal();
                    ValidationChanges_FirmwareConfig(baseTestResult);
                }
            }
            catch (Exception e)
            {
                // Logs and still returns baseTestResult, holding whatever per-mode results were
                // added before the exception.
                PDValidationHelper.LogExceptionIntoDebugLogger(e);
            }
            return baseTestResult;
        }
        /// <summary>
        /// Turns the supported-mode dictionary into a list so each mode gets a position i. That
        /// position, not the dictionary key, is what ValidateVCONNSwapFwCfg passes to GetAMSStSpInd
        /// and GetAssertionPacketStSpInd. For example, with two modes i is 0 and then 1, and two
        /// child results are added.
        /// </summary>
        private void ValidationChanges_FirmwareConfig(PDTestResult baseTestResult)
        {
            try
            {
                //Fills pdmTestStepConditions which are needed for collection
                List<KeyValuePair<int, PDModeDetails>> lSupPDCollec = m_ObjPD2Helper.m_SupportedPDModes_Details.DictPDModeIndex.ToList();
                for (int i = 0; i < lSupPDCollec.Count; i++)
                {
                    // A fresh result per mode, so the six assertion results of one revision never
                    // mix with those of another.
                    PDTestResult revTestResult = new PDTestResult("", "");
                    revTestResult.TestName = lSupPDCollec[i].Value.TestConditionName;

                    // ValidateVCONNSwapFwCfg has no try block of its own. An exception from it
                    // lands in the catch here and stops the remaining modes.
                    ValidateVCONNSwapFwCfg(revTestResult, i, lSupPDCollec[i].Value.rev);
                    // Added after validation, so a revision result shows up even when none of its
                    // checks changed it.
                    baseTestResult.AddTest(revTestResult);
                }
            }
            catch (Exception e)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(e);
            }
        }
        /// <summary>
        /// Adds one PDMStepID("1,2") per supported mode, keyed by the mode's dictionary key. The
        /// keys match what ValidationChanges_FirmwareConfig enumerates, because both read
        /// DictPDModeIndex.
        /// </summary>
        public void PreVal()
        {
            try
            {
                //Fills pdmTestStepConditions which are needed for collection
                foreach (var pdMode in m_ObjPD2Helper.m_SupportedPDModes_Details.DictPDModeIndex)
                {
                    // An exception from Add ends the loop; it is logged, and the modes after it
                    // get no step condition.
                    objPDMTestStepMetaData.pdmTestStepConditions.Add(pdMode.Key, new PDMStepID("1,2"));
                }
            }
            catch (Exception E)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(E);
            }

        }

        /// <summary>
        /// Grades one PD mode from the message list and AMS list passed in. It steps through
        /// VCONN_Swap AMSs using count as the occurrence index. A reply whose packet index lies
        /// before the group command packet counts as the reply to the first swap (assertion 2,
        /// field P_A); a later reply counts as the reply to the second swap (assertion 5, field
        /// P_B). Wait replies keep the loop running, with a hard-coded limit of 10.
        /// </summary>
        private void ValidateVCONNSwap(List<PDMessage> pdMsgCollec, List<AtomicMessageSequence> amsList, PDTestResult revTestResult, int i, PD_Spec_Revision specRev)
        {
            int stIndxAMS = -1;
            int spIndxAMS = -1;
            // isWaitingResp, cfgCnt and vconnSwapCnt are changed by ref inside
            // VCONN_SwapValidation. Together they drive the loop condition at the bottom.
            bool isWaitingResp = false;
            int cfgCnt = 0;
            int count = 0;
            int vconnSwapCnt = 0;
            // Computed once, from the first AMS that has a reply. It splits first-swap replies
            // from second-swap replies for the whole loop.
            int lastPktIndx = -1;
            bool vconnSwapPkt = false;
            // gotoPSRDY holds VCONN_SwapValidation's return; once it is true, the second-swap
            // branch is skipped and the loop stops. gotoSupport records that the second-swap
            // branch ran, which enables the tVCONNSourceOff check.
            bool gotoPSRDY = false, gotoSupport = false;
            // Lets the branch for a null AMS report only once; the next null AMS breaks out of the
            // loop.
            bool amsDone = false;

            // All six results are created before the loop, so they can be appended in a fixed
            // order at the end whether or not any branch updated them.
            PDTestResult valOneTestResult = new PDTestResult("VCONN present check", "TEST.PD.PROT.SNK.11#1");

            PDTestResult AssertOneTestResult = new PDTestResult("VCONN_Swap response check", "TEST.PD.PROT.SNK.11#2");

            PDTestResult valThreeTestResult = new PDTestResult("UUT PS_RDY message check", "TEST.PD.PROT.SNK.11#3");

            PDTestResult valFourTestResult = new PDTestResult("VCONN present check", "TEST.PD.PROT.SNK.11#4");

            PDTestResult valFiveTestResult = new PDTestResult("Second VCONN_Swap response check", "TEST.PD.PROT.SNK.11#5");

            PDTestResult valSixTestResult = new PDTestResult("tVCONNSourceOff timer check", "TEST.PD.PROT.SNK.11#6");


            // Fills the first and last AMS indexes for mode i, which bound every GetDesiredAMS
            // search below.
            m_ObjPD2Helper.m_SupportedPDModes_Details.GetAMSStSpInd(i, out stIndxAMS, out spIndxAMS, amsList);
            // Assertion 1 runs once, before the swap loop, and nothing in the loop depends on its
            // outcome.
            ValidateAssertionOne(pdMsgCollec, revTestResult, stIndxAMS, spIndxAMS, valOneTestResult);

            // Searches only VCONN_Swap AMSs between the two indexes just obtained.
            GetDesiredAMS_Param amsparm1 = new GetDesiredAMS_Param(stIndxAMS, spIndxAMS, AMSName.VCONN_Swap);
            do
            {
                // count is the occurrence index: 0 returns the first VCONN_Swap AMS in range, 1
                // the second, and so on. It only advances after an AMS that has a reply element.
                AtomicMessageSequence ams = m_ObjPD2Helper.GetDesiredAMS(amsparm1, true, count);

                if (ams != null)
                {
                    // Element 1 is the unit's reply to the tester's VCONN_Swap. An AMS holding
                    // only the request is reported as a missing reply.
                    if (ams.ExpAMS.AmsElement.Count > 1)
                    {
                        int UUTpktInd = ams.ExpAMS.AmsElement[1].ObtainedPDMsgIndex;
                        // The first AMS fixes the split point through GetIndexOfGrpCmdPacket;
                        // later AMSs are compared with that same value.
                        if (lastPktIndx == -1)
                            lastPktIndx = m_ObjPD2Helper.GetIndexOfGrpCmdPacket(pdMsgCollec, ams, IsFWImple);
                        // Example: with lastPktIndx at 40, a reply at index 25 is graded as the
                        // first swap's reply, and one at 52 as the second swap's.
                        if (UUTpktInd < lastPktIndx)
                        {
                            vconnSwapPkt = true;
                            PDMessage VconnSwaprrequest = m_ObjConfHelp.StrmServ.ObjCClinestreamer_PortA.GetMessageFromTotallist(UUTpktInd);

                            if (VconnSwaprrequest != null)
                            {
                                AssertOneTestResult.MapPacketDetails(VconnSwaprrequest);
                                // Reads the VIF field for the first swap. GetNotNullRef turns a
                                // missing field into NotSupported, which matches neither the
                                // Present nor the NotPresent checks in VCONN_SwapValidation.
                                Status? VConSwap_DR = ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS(false).GetStaticPortElement(USB_PD_Module_C2_Enums.VCONN_SWAP_V2_PP_Accept_P_A);
                                VConSwap_DR = GetNotNullRef(VConSwap_DR);
                                gotoPSRDY = VCONN_SwapValidation(VConSwap_DR, VconnSwaprrequest, AssertOneTestResult, ref isWaitingResp, ref cfgCnt, ref vconnSwapCnt, true, specRev, USB_PD_Module_C2_Enums.VCONN_SWAP_V2_PP_Accept_P_A.DeclaredName());
                                // Hard-coded limit here, while VCONN_SwapValidation grades Wait
                                // replies against PDSpecLimits.nCtsWaitCount. Example: the
                                // eleventh Wait raises vconnSwapCnt to 11, so this result fails
                                // and the loop ends.
                                if (vconnSwapCnt > 10)
                                {
                                    AssertOneTestResult.UpdateTestDesc("Tester sent VCONN_Swap more than 10 times.", -1);
                                    AssertOneTestResult.UpdateTestResult(AppFrameWork.TestResult.Fail);
                                    break;
                                }
                            }
                            else
                            {
                                // A reply index that GetMessageFromTotallist cannot resolve fails
                                // assertion 2. The loop condition then decides whether to try the
                                // next AMS.
                                AssertOneTestResult.UpdateTestDesc("UUT failed to respond VCONN_Swap message", -1);
                                AssertOneTestResult.UpdateTestResult(AppFrameWork.TestResult.Fail);
                            }
                            //Since if the VCONN capable is false UUT should reject after rejecting message check...
                        }
                        else if (!gotoPSRDY)
                        {

                            // Reached only for replies at or after lastPktIndx, and only while no
                            // earlier reply has returned true from VCONN_SwapValidation.
                            vconnSwapPkt = false;
                            gotoSupport = true;
                            PDMessage VconnSwaprrequestb = m_ObjConfHelp.StrmServ.ObjCClinestreamer_PortA.GetMessageFromTotallist(UUTpktInd);
                            if (VconnSwaprrequestb != null)
                            {
                                valFiveTestResult.MapPacketDetails(VconnSwaprrequestb);

                                // Same lookup as for the first swap, but it reads field P_B and
                                // passes isFirst false, which selects the second-swap rules.
                                Status? VConSwap_DR = ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS(false).GetStaticPortElement(USB_PD_Module_C2_Enums.VCONN_SWAP_V2_PP_Accept_P_B);
                                VConSwap_DR = GetNotNullRef(VConSwap_DR);
                                gotoPSRDY = VCONN_SwapValidation(VConSwap_DR, VconnSwaprrequestb, valFiveTestResult, ref isWaitingResp, ref cfgCnt, ref vconnSwapCnt, false, specRev, USB_PD_Module_C2_Enums.VCONN_SWAP_V2_PP_Accept_P_B.DeclaredName());
                                if (vconnSwapCnt > 10)
                                {
                                    valFiveTestResult.UpdateTestDesc("Tester sent VCONN_Swap more than 10 times.", -1);
                                    valFiveTestResult.UpdateTestResult(AppFrameWork.TestResult.Fail);
                                    break;
                                }
                            }
                            else
                            {
                                valFiveTestResult.UpdateTestDesc("UUT failed to respond VCONN_Swap message", -1);
                                valFiveTestResult.UpdateTestResult(AppFrameWork.TestResult.Fail);
                            }
                        }

                        // Assertions 3 and 4 run only when vconnSwapPkt is still true from the
                        // first-swap branch, no Wait is pending, and VCONN_SwapValidation returned
                        // false. One such case is a Reject graded against a NotPresent field.
                        if (!isWaitingResp && vconnSwapPkt != false && !gotoPSRDY)
                        {
                            ValidateAssertionThreeAndFour(valThreeTestResult, valFourTestResult, ams, revTestResult);
                        }
                        else
                        {
                            if (!isWaitingResp)
                            {
                                // The tVCONNSourceOff check needs the second-swap branch to have
                                // run and its reply to have returned false from
                                // VCONN_SwapValidation.
                                if (gotoSupport && !gotoPSRDY)
                                {
                                    //checking next packet..
                                    ValidateMsgSeq Pktname = new ValidateMsgSeq(MsgType.MSG_PS_RDY, true);
                                    // Bounds the PS_RDY search: GetPDMessage scans from the unit's
                                    // reply index up to, but not including, this index, or to the
                                    // end of the list when it is 0 or less.
                                    int curPktIndx = m_ObjPD2Helper.GetIndexOfGrpCmdPacket(pdMsgCollec, ams, IsFWImple);
                                    PDMessage PktVal = GetPDMessage(pdMsgCollec, Pktname, SOP_TYPE.SOP, UUTpktInd, curPktIndx);
                                    if (PktVal != null)
                                    {
                                        // A tester PS_RDY after the second swap means the swap
                                        // went ahead, so the VCONN drop on the non-CC line is
                                        // timed from the end of that message.
                                        if (PktVal.msgType == MsgType.MSG_PS_RDY && PktVal.IsTesterMsg == true)
                                        {
                                            valSixTestResult.UpdateTestDesc("Tester respond PS_RDY message to Accept", -1, false);
                                            // CC1 active selects TF4, and any other value selects
                                            // TF5. The TF2 default is always replaced before it is
                                            // used.
                                            int ccline = m_ObjConfHelp.m_objPDCtrl.GetCCLineActive();
                                            double value = 0;
                                            LSADC_Channel chanID = LSADC_Channel.TF2;
                                            //If CC 1 is active
                                            if (ccline == 1)
                                            {
                                                chanID = LSADC_Channel.TF4;
                                            }
                                            else
                                            {
                                                chanID = LSADC_Channel.TF5;
                                            }

                                            // Divides the spec limit by 1000, so that a limit of
                                            // 25 becomes 0.025. The result can then be added to
                                            // dStopTime and compared with the time derived from
                                            // ticks.
                                            double tDuration = PDSpecLimits.tVCONNSourceOff / 1000.0;

                                            // Looks for a tick on the chosen channel, tied to
                                            // VConn_Min_V, within tDuration after the tester's
                                            // PS_RDY ends. Only a positive tick count counts as a
                                            // hit.
                                            long ticks = AppFrameWork.FWAppObj.FWHost.RTDataManager.GetClockTickForValue((int)chanID,
                                                PktVal.dStopTime,
                                                tDuration,
                                                PDSpecLimits.VConn_Min_V,
                                                false);

                                            if (ticks > 0)
                                            {
                                                double time = AppFrameWork.FWAppObj.FWHost.RTDataManager.GetTimeForTicks(ticks);
                                                // Example: PS_RDY ends at 2.100 and the tick maps to
                                                // 2.118, so timedelay is 0.018. That passes only if
                                                // it does not exceed tDuration.
                                                double timedelay = time - PktVal.dStopTime;

                                                if (timedelay > tDuration)
                                                {
                                                    valSixTestResult.UpdateTestResult(AppFrameWork.TestResult.Fail);
                                                }
                                                else
                                                    valSixTestResult.UpdateTestResult(AppFrameWork.TestResult.Pass);

                                                valSixTestResult.UpdateTestDesc("The VCONN voltage drop time at the non-CC line is " + timedelay.ToString("#0.####") + "S", -1, false);
                                            }
                                            else
                                            {
                                                // Without a tick, the average over the same window
                                                // decides instead: an average at or below
                                                // VConn_Min_V passes, anything higher fails.
                                                value = AppFrameWork.FWAppObj.FWHost.RTDataManager.GetAverageValue((int)chanID,
                                                PktVal.dStopTime,
                                                tDuration,
                                                true);
                                                if (value <= PDSpecLimits.VConn_Min_V)
                                                    valSixTestResult.UpdateTestResult(AppFrameWork.TestResult.Pass);
                                                else
                                                    valSixTestResult.UpdateTestResult(AppFrameWork.TestResult.Fail);
                                                valSixTestResult.UpdateTestDesc(string.Format("The measured VCONN voltage is {0}V from {1}S to {2}", value.ToString("#0.####"),
                                                    PktVal.dStopTime.ToString("#0.####"), (PktVal.dStopTime + tDuration)), -1, false);
                                            }
                                        }
                                        else
                                        {
                                            // Any other message found here fails assertion 6 and
                                            // is named in the description.
                                            valSixTestResult.UpdateTestDesc("Tester sent " + PktVal.msgType.DeclaredName() + " message", -1, false);
                                            valSixTestResult.UpdateTestResult(AppFrameWork.TestResult.Fail);
                                        }
                                    }
                                    else
                                    {
                                        // No tester PS_RDY was found, so the same range is
                                        // searched for the unit's own PS_RDY.
                                        Pktname = new ValidateMsgSeq(MsgType.MSG_PS_RDY, false);
                                        PktVal = GetPDMessage(pdMsgCollec, Pktname, SOP_TYPE.SOP, UUTpktInd, curPktIndx);
                                        if (PktVal != null)
                                        {
                                            if (PktVal.msgType == MsgType.MSG_PS_RDY && !PktVal.IsTesterMsg)
                                            {
                                                PowerDataRoles pdr;
                                                // The unit's role at that message decides the
                                                // outcome. If it is VCONN source, assertion 3 is
                                                // credited; otherwise assertion 6 passes because no
                                                // tester PS_RDY followed.
                                                m_ObjPD2Helper._AMSGenerator.objStateMachine.DUTState.GetDUTRoleForCurrentIndex(PktVal.ActualGlobalIndex, out pdr);
                                                if (pdr.IsVconnSource == true)
                                                {
                                                    valThreeTestResult.UpdateTestResult(AppFrameWork.TestResult.Pass);
                                                    valThreeTestResult.UpdateTestDesc("UUT's role has been changed before tester initiated Vconn Swap.", -1, false);
                                                }
                                                else
                                                {
                                                    valSixTestResult.UpdateTestDesc("Tester not send PS_RDY message when UUT respond Reject/Not_Supported to VCONN_Swap message", -1, false);
                                                    valSixTestResult.UpdateTestResult(AppFrameWork.TestResult.Pass);
                                                }
                                            }
                                        }
                                        else
                                        {
                                            // Finding neither PS_RDY also passes assertion 6 with
                                            // the same description.
                                            valSixTestResult.UpdateTestDesc("Tester not send PS_RDY message when UUT respond Reject/Not_Supported to VCONN_Swap message", -1, false);
                                            valSixTestResult.UpdateTestResult(AppFrameWork.TestResult.Pass);
                                        }
                                    }


                                }

                            }
                        }
                        // Advanced only when the AMS had a reply element, so the next
                        // GetDesiredAMS call asks for the following VCONN_Swap occurrence.
                        count++;
                    }
                    else
                    {
                        // An AMS without a reply fails the revision result directly. count does
                        // not advance on this path.
                        revTestResult.UpdateTestDesc("UUT initiated response message not found.", -1);
                        revTestResult.UpdateTestResult(AppFrameWork.TestResult.Fail);
                    }
                }
                else
                {
                    // The first null AMS produces a summary once, and the second null AMS ends the
                    // loop.
                    if (!amsDone)
                    {
                        if (!isWaitingResp)
                        {
                            // Fetches the first VCONN_Swap AMS again, with different GetDesiredAMS
                            // flags, to report what the unit replied to the tester's request.
                            AtomicMessageSequence getams_Vconn = m_ObjPD2Helper.GetDesiredAMS(amsparm1, true, 0, default(AMSStatus), false, true, AMSStatus_Secondary.None);
                            if (getams_Vconn != null)
                            {
                                // Element 0 is the tester's request. Its index is used directly to
                                // index pdMsgCollec.
                                int indexOfFwdmsg = getams_Vconn.ExpAMS.AmsElement[0].ObtainedPDMsgIndex;
                                PDMessage UUTRsp = pdMsgCollec[indexOfFwdmsg];
                                if (UUTRsp != null && getams_Vconn.ExpAMS.AmsElement.Count > 1)
                                {
                                    int indexOfFwdmsg1 = getams_Vconn.ExpAMS.AmsElement[1].ObtainedPDMsgIndex;
                                    // -1 means the reply packet was not captured, which fails the
                                    // revision result.
                                    if (indexOfFwdmsg1 != -1)
                                    {
                                        PDMessage Resp = pdMsgCollec[indexOfFwdmsg1];

                                        revTestResult.UpdateTestDesc(string.Format("UUT responded {0} for Tester initiated VCONN_Swap message.At Packet index:{1}",
                                        Resp.msgType.DeclaredName(), Resp.ActualGlobalIndex), -1);
                                        revTestResult.UpdateTestResult(AppFrameWork.TestResult.Pass);
                                    }
                                    else
                                    {
                                        revTestResult.UpdateTestDesc(string.Format("UUT Failed to respond for Tester initiated VCONN_Swap message.At Packet index:{0}",
                                        getams_Vconn.GlobalStIndex), -1);
                                        revTestResult.UpdateTestResult(AppFrameWork.TestResult.Fail);
                                    }
                                }
                                else
                                {
                                    // An AMS with only the request, or a null request message, is
                                    // Incomplete rather than Fail.
                                    revTestResult.UpdateTestDesc("Tester initiated VCONN_Swap message not found", -1);
                                    revTestResult.UpdateTestResult(AppFrameWork.TestResult.Incomplete);
                                }
                            }
                            else
                            {
                                revTestResult.UpdateTestDesc("Tester initiated VCONN_Swap message not found", -1);
                                revTestResult.UpdateTestResult(AppFrameWork.TestResult.Incomplete);
                            }
                        }
                        else
                        {
                            // With a Wait pending and fewer than 10 resends, the capture ended
                            // before the tester retried enough, so the result is Incomplete. Ten
                            // or more leaves revTestResult unchanged.
                            if (vconnSwapCnt < 10)
                            {
                                revTestResult.UpdateTestDesc(string.Format("Tester failed to resent VCONNSwap.Obtained VCONNSwap resent count:{0}", vconnSwapCnt), -1);
                                revTestResult.UpdateTestResult(AppFrameWork.TestResult.Incomplete);
                            }
                        }
                        // Set after the first report, so the next null AMS takes the break branch.
                        amsDone = true;
                    }
                    else
                    {
                        break;
                    }
                }

            } while (isWaitingResp || (!isWaitingResp && cfgCnt < 2 && count < amsList.Count && !gotoPSRDY));

            // The loop above repeats while a Wait is pending, or while fewer than two conclusive
            // replies have been counted, count is below the AMS list size and gotoPSRDY is false.
            // Example: an Accept to the first swap returns true, so the loop ends after that AMS.
            // Results are then appended in assertion order 1 to 6.
            AddTestResult(revTestResult, valOneTestResult);
            AddTestResult(revTestResult, AssertOneTestResult);
            AddTestResult(revTestResult, valThreeTestResult);
            AddTestResult(revTestResult, valFourTestResult);
            AddTestResult(revTestResult, valFiveTestResult);
            AddTestResult(revTestResult, valSixTestResult);

        }

        /// <summary>
        /// Firmware-path version of the swap grading for mode i. It takes the AMS list and message
        /// list from port A and bounds them with per-mode AMS and assertion-packet indexes. It uses
        /// FindAMSForCheckID with step 1 for the first swap and step 5 for the second. The split
        /// point is the first swap AMS's GlobalSpIndex, and the Wait limit is
        /// PDSpecLimits.nCtsWaitCount.
        /// </summary>
        private void ValidateVCONNSwapFwCfg(PDTestResult revTestResult, int i, PD_Spec_Revision specRev)
        {
            int stIndxAMS = -1;
            int spIndxAMS = -1;

            // Both lists come from the port A stream service, so this method ignores any lists a
            // caller might hold.
            List<AtomicMessageSequence> amsList = m_ObjConfHelp.StrmServ.GetAMSList_PortA;
            List<PDMessage> pdMsgCollec = m_ObjConfHelp.StrmServ.ObjCClinestreamer_PortA.TotalmsgList;

            m_ObjPD2Helper.m_SupportedPDModes_Details.GetAMSStSpInd(i, out stIndxAMS, out spIndxAMS, amsList);
            // Assertion packet bounds for mode i, stored together with the AMS bounds in
            // curItrDetails for FindAMSForCheckID.
            m_ObjPD2Helper.m_SupportedPDModes_Details.GetAssertionPacketStSpInd(i, out int assrtStIndx, out int assrtSpIndx, pdMsgCollec);
            CurrentIterationDetails curItrDetails = new CurrentIterationDetails(pdMsgCollec, assrtStIndx, assrtSpIndx, amsList, stIndxAMS, spIndxAMS);


            // Same loop state as in ValidateVCONNSwap; VCONN_SwapValidation updates isWaitingResp,
            // cfgCnt and vconnSwapCnt by ref.
            bool isWaitingResp = false;
            bool gotoPSRDY = false;
            int vconnSwapCnt = 0;
            int count = 0;
            int cfgCnt = 0;
            int lastPktIndx = -1;

            bool vconnSwapPkt = false;
            bool gotoSupport = false;
            bool amsDone = false;

            PDTestResult valOneTestResult = new PDTestResult("VCONN present check", "TEST.PD.PROT.SNK.11#1");

            PDTestResult AssertOneTestResult = new PDTestResult("VCONN_Swap response check", "TEST.PD.PROT.SNK.11#2");

            PDTestResult AssertThreeTestResult = new PDTestResult("UUT PS_RDY message check", "TEST.PD.PROT.SNK.11#3");

            PDTestResult AssertFourTestResult = new PDTestResult("VCONN present check", "TEST.PD.PROT.SNK.11#4");

            PDTestResult valFiveTestResult = new PDTestResult("Second VCONN_Swap response check", "TEST.PD.PROT.SNK.11#5");

            PDTestResult valSixTestResult = new PDTestResult("tVCONNSourceOff timer check", "TEST.PD.PROT.SNK.11#6");
            // Assertion 1 is checked before the swap loop, bounded by the AMS indexes of mode i.
            ValidateAssertionOne(curItrDetails.msgList, revTestResult, stIndxAMS, spIndxAMS, valOneTestResult);

            // Starts at 1 for the first swap and becomes 5 once a conclusive first reply is seen.
            // It is the step ID passed to FindAMSForCheckID.
            int sequencestppindex = 1;
            int index = 0;
            int amsIndForAssertion = 0;
            // Used only to re-fetch VCONN_Swap AMSs after a Wait, or when the AMS found is not a
            // tester-initiated VCONN_Swap.
            GetDesiredAMS_Param amsparm1 = new GetDesiredAMS_Param(curItrDetails.iStAmsList, curItrDetails.iSPAmsList, AMSName.VCONN_Swap, SOP_TYPE.SOP, false, true);
            // The first swap's AMS comes from FindAMSForCheckID, which also fills index and
            // amsIndForAssertion.
            AtomicMessageSequence getams_Vconn = m_ObjPD2Helper.FindAMSForCheckID(revTestResult, sequencestppindex, curItrDetails,
                                                                                out index, out amsIndForAssertion, AMSName.ALERT_Present);
            do
            {
                AtomicMessageSequence ams = null;
                // Example: after one Wait, vconnSwapCnt is 1, so the re-fetch returns the second
                // VCONN_Swap AMS, which is the tester's resend.
                if (count != 0 && isWaitingResp && vconnSwapPkt)
                {
                    //below to get actual vconn_Swap ams after multiple attempt(and even PR_swap/DR_Swap was inbetween for this AMS)
                    //Because for ALERT assertion AMS is different.
                    getams_Vconn = m_ObjPD2Helper.GetDesiredAMS(amsparm1, true, vconnSwapCnt, default(AMSStatus), false, true, AMSStatus_Secondary.None);
                }

                // In step 5, ams is the second swap's AMS. While a Wait is pending, the search
                // starts just after getams_Vconn's AmsIndex so the first swap is not found again.
                if (sequencestppindex == 5)
                {
                    if (isWaitingResp)
                    {
                        // getams_Vconn is dereferenced here, so this path depends on a first-swap
                        // AMS having been found earlier.
                        amsparm1 = new GetDesiredAMS_Param(getams_Vconn.AmsIndex + 1, curItrDetails.iSPAmsList, AMSName.VCONN_Swap, SOP_TYPE.SOP, false, true);
                        ams = m_ObjPD2Helper.GetDesiredAMS(amsparm1, true, vconnSwapCnt, default(AMSStatus), false, true, AMSStatus_Secondary.None);
                    }
                    else
                    {
                        ams = m_ObjPD2Helper.FindAMSForCheckID(revTestResult, sequencestppindex, curItrDetails,
                                                                                out index, out amsIndForAssertion, AMSName.ALERT_Present);
                    }
                }

                // With no first-swap AMS, a summary is reported once, and the next pass breaks out
                // of the loop.
                if (getams_Vconn == null)
                {
                    if (!amsDone)
                    {
                        if (!isWaitingResp)
                        {
                            AtomicMessageSequence getamspm_alert = m_ObjPD2Helper.FindAMSForCheckID(revTestResult, sequencestppindex, curItrDetails,
                                                                             out index, out amsIndForAssertion, AMSName.ALERT_Present);

                            if (getamspm_alert != null)
                            {
                                int indexOfFwdmsg = getamspm_alert.ExpAMS.AmsElement[0].ObtainedPDMsgIndex;

                                // Element 0 is the tester's request, indexed directly into the
                                // iteration's message list.
                                PDMessage UUTRsp = curItrDetails.msgList[indexOfFwdmsg];
                                if (UUTRsp != null && getamspm_alert.ExpAMS.AmsElement.Count > 1)
                                {
                                    int indexOfFwdmsg1 = getamspm_alert.ExpAMS.AmsElement[1].ObtainedPDMsgIndex;
                                    //Resolved Nullreference exception when the packet is missing
                                    if (indexOfFwdmsg1 != -1)
                                    {
                                        PDMessage Resp = curItrDetails.msgList[indexOfFwdmsg1];

                                        revTestResult.UpdateTestDesc(string.Format("UUT responded {0} for Tester initiated VCONN_Swap message.At Packet index:{1}",
                                        Resp.msgType.DeclaredName(), Resp.ActualGlobalIndex), -1);
                                        revTestResult.UpdateTestResult(AppFrameWork.TestResult.Pass);

                                    }
                                    else
                                    {
                                        revTestResult.UpdateTestDesc(string.Format("UUT Failed to respond for Tester initiated VCONN_Swap message.At Packet index:{0}",
                                        getamspm_alert.GlobalStIndex), -1);
                                        revTestResult.UpdateTestResult(AppFrameWork.TestResult.Fail);
                                    }
                                }
                                else
                                {
                                    revTestResult.UpdateTestDesc("Tester initiated VCONN_Swap message not found", -1);
                                    revTestResult.UpdateTestResult(AppFrameWork.TestResult.Incomplete);
                                }
                            }
                            else
                            {
                                revTestResult.UpdateTestDesc("Tester initiated VCONN_Swap message not found", -1);
                                revTestResult.UpdateTestResult(AppFrameWork.TestResult.Incomplete);
                            }
                        }

                        else
                        {
                            // With a Wait pending, fewer resends than nCtsWaitCount make the
                            // result Incomplete; reaching the limit leaves it unchanged.
                            if (vconnSwapCnt < PDSpecLimits.nCtsWaitCount)
                            {
                                revTestResult.UpdateTestDesc(string.Format("Tester failed to resent VCONNSwap.Obtained VCONNSwap resent count:{0}", vconnSwapCnt), -1);
                                revTestResult.UpdateTestResult(AppFrameWork.TestResult.Incomplete);
                            }
                        }

                        amsDone = true;
                    }
                    else
                    {
                        break;
                    }
                }
                else
                {
                    // AMSs that are not VCONN_Swap, or that the unit started, are not graded. The
                    // else branch re-fetches with amsparm1 instead.
                    if (getams_Vconn.m_AMSName == AMSName.VCONN_Swap && getams_Vconn.BIsTesterInit == true)
                    {
                        if (getams_Vconn.ExpAMS.AmsElement.Count > 1)
                        {
                            int UUTpktInd = getams_Vconn.ExpAMS.AmsElement[1].ObtainedPDMsgIndex;
                            // A reply index of 0 or -1 counts as no reply. It fails assertion 2
                            // and ends the loop, even in step 5.
                            if (UUTpktInd > 0)
                            {
                                if (sequencestppindex == 5)
                                {
                                    // In step 5, a missing second-swap AMS marks assertion 5
                                    // Incomplete and ends the loop.
                                    if (ams == null)
                                    {
                                        valFiveTestResult.UpdateTestDesc("Tester initiated VCONN_Swap message not found", -1);
                                        valFiveTestResult.UpdateTestResult(AppFrameWork.TestResult.Incomplete);
                                        break;
                                    }
                                    // In step 5 the reply comes from ams, which lies after the
                                    // first AMS's stop index and so takes the second-swap branch.
                                    // Example: the first AMS stops at 40 and the second reply is
                                    // at 55; since 55 is not below 40, the reply is graded as the
                                    // second swap's.
                                    UUTpktInd = ams.ExpAMS.AmsElement[1].ObtainedPDMsgIndex;
                                }
                                // The split point is the first swap AMS's global stop index,
                                // recomputed on every pass. ValidateVCONNSwap uses the group
                                // command packet index instead.
                                lastPktIndx = getams_Vconn.GlobalSpIndex;

                                if (UUTpktInd < lastPktIndx)
                                {
                                    vconnSwapPkt = true;
                                    PDMessage VconnSwaprrequest = m_ObjConfHelp.StrmServ.ObjCClinestreamer_PortA.GetMessageFromTotallist(UUTpktInd);

                                    if (VconnSwaprrequest != null)
                                    {
                                        AssertOneTestResult.MapPacketDetails(VconnSwaprrequest);
                                        Status? VConSwap_DR = ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS(false).GetStaticPortElement(USB_PD_Module_C2_Enums.VCONN_SWAP_V2_PP_Accept_P_A);
                                        VConSwap_DR = GetNotNullRef(VConSwap_DR);
                                        gotoPSRDY = VCONN_SwapValidation(VConSwap_DR, VconnSwaprrequest, AssertOneTestResult, ref isWaitingResp, ref cfgCnt, ref vconnSwapCnt, true, specRev, USB_PD_Module_C2_Enums.VCONN_SWAP_V2_PP_Accept_P_A.DeclaredName());
                                        // A Wait count above nCtsWaitCount fails assertion 2 and
                                        // ends the loop.
                                        if (vconnSwapCnt > PDSpecLimits.nCtsWaitCount)
                                        {
                                            AssertOneTestResult.UpdateTestDesc(string.Format("Tester sent VCONN_Swap more than {0} times.", PDSpecLimits.nCtsWaitCount), -1);
                                            AssertOneTestResult.UpdateTestResult(AppFrameWork.TestResult.Fail);
                                            break;
                                        }
                                    }
                                    else
                                    {
                                        AssertOneTestResult.UpdateTestDesc("UUT failed to respond VCONN_Swap message", -1);
                                        AssertOneTestResult.UpdateTestResult(AppFrameWork.TestResult.Fail);
                                    }
                                    //Since if the VCONN capable is false UUT should reject after rejecting message check...
                                }
                                else if (!gotoPSRDY)
                                {
                                    // Clearing vconnSwapPkt keeps assertions 3 and 4 from running
                                    // for second-swap replies.
                                    vconnSwapPkt = false;
                                    gotoSupport = true;
                                    PDMessage VconnSwaprrequestb = m_ObjConfHelp.StrmServ.ObjCClinestreamer_PortA.GetMessageFromTotallist(UUTpktInd);
                                    if (VconnSwaprrequestb != null)
                                    {
                                        valFiveTestResult.MapPacketDetails(VconnSwaprrequestb);
                                        Status? VConSwap_DR = ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS(false).GetStaticPortElement(USB_PD_Module_C2_Enums.VCONN_SWAP_V2_PP_Accept_P_B);
                                        VConSwap_DR = GetNotNullRef(VConSwap_DR);
                                        gotoPSRDY = VCONN_SwapValidation(VConSwap_DR, VconnSwaprrequestb, valFiveTestResult, ref isWaitingResp, ref cfgCnt, ref vconnSwapCnt, false, specRev, USB_PD_Module_C2_Enums.VCONN_SWAP_V2_PP_Accept_P_B.DeclaredName());
                                        // The same resend limit, applied to assertion 5.
                                        if (vconnSwapCnt > PDSpecLimits.nCtsWaitCount)
                                        {
                                            valFiveTestResult.UpdateTestDesc(string.Format("Tester sent VCONN_Swap more than {0} times.", PDSpecLimits.nCtsWaitCount), -1);
                                            valFiveTestResult.UpdateTestResult(AppFrameWork.TestResult.Fail);
                                            break;
                                        }
                                    }
                                    else
                                    {
                                        valFiveTestResult.UpdateTestDesc("UUT failed to respond VCONN_Swap message", -1);
                                        valFiveTestResult.UpdateTestResult(AppFrameWork.TestResult.Fail);
                                    }
                                }
                            }
                            else
                            {
                                // A reply index of 0 or less fails assertion 2, naming the PD
                                // origin and the VCONN_Swap message type.
                                AssertOneTestResult.UpdateTestDesc(string.Format("{0} failed to respond for {1}.", OriginType.PD.DeclaredName(), MsgType.MSG_VCONN_SWAP.DeclaredName()), -1);
                                AssertOneTestResult.UpdateTestResult(AppFrameWork.TestResult.Fail);
                                break;
                            }

                            // Same gate as in ValidateVCONNSwap: assertions 3 and 4 run after a
                            // first-swap reply that returned false with no Wait pending.
                            if (!isWaitingResp && vconnSwapPkt != false && !gotoPSRDY)
                            {
                                ValidateAssertionThreeAndFour(AssertThreeTestResult, AssertFourTestResult, getams_Vconn, revTestResult);
                            }
                            else
                            {
                                if (!isWaitingResp)
                                {
                                    // The tVCONNSourceOff check runs after a second-swap reply
                                    // that returned false. The search ends at getams_Vconn's group
                                    // command packet index.
                                    if (gotoSupport && !gotoPSRDY)
                                    {
                                        //checking next packet..
                                        ValidateMsgSeq Pktname = new ValidateMsgSeq(MsgType.MSG_PS_RDY, true);
                                        int curPktIndx = m_ObjPD2Helper.GetIndexOfGrpCmdPacket(curItrDetails.msgList, getams_Vconn, IsFWImple);
                                        PDMessage PktVal = GetPDMessage(curItrDetails.msgList, Pktname, SOP_TYPE.SOP, UUTpktInd, curPktIndx);
                                        if (PktVal != null)
                                        {
                                            if (PktVal.msgType == MsgType.MSG_PS_RDY && PktVal.IsTesterMsg == true)
                                            {
                                                valSixTestResult.UpdateTestDesc("Tester respond PS_RDY message to Accept", -1, false);
                                                // CC1 active selects TF4 and anything else TF5; the
                                                // TF2 default is never used.
                                                int ccline = m_ObjConfHelp.m_objPDCtrl.GetCCLineActive();
                                                double value = 0;
                                                LSADC_Channel chanID = LSADC_Channel.TF2;
                                                //If CC 1 is active
                                                if (ccline == 1)
                                                {
                                                    chanID = LSADC_Channel.TF4;
                                                }
                                                else
                                                {
                                                    chanID = LSADC_Channel.TF5;
                                                }

                                                // The limit is divided by 1000 so it can be added to
                                                // dStopTime and compared with tick times; for
                                                // example, 25 becomes 0.025.
                                                double tDuration = PDSpecLimits.tVCONNSourceOff / 1000.0;

                                                long ticks = AppFrameWork.FWAppObj.FWHost.RTDataManager.GetClockTickForValue((int)chanID,
                                                    PktVal.dStopTime,
                                                    tDuration,
                                                    PDSpecLimits.VConn_Min_V,
                                                    false);

                                                // Only a positive tick count is timed against
                                                // tDuration. Otherwise the average voltage over the
                                                // window decides.
                                                if (ticks > 0)
                                                {
                                                    double time = AppFrameWork.FWAppObj.FWHost.RTDataManager.GetTimeForTicks(ticks);
                                                    double timedelay = time - PktVal.dStopTime;

                                                    if (timedelay > tDuration)
                                                    {
                                                        valSixTestResult.UpdateTestResult(AppFrameWork.TestResult.Fail);
                                                    }
                                                    else
                                                        valSixTestResult.UpdateTestResult(AppFrameWork.TestResult.Pass);

                                                    valSixTestResult.UpdateTestDesc("The VCONN voltage drop time at the non-CC line is " + timedelay.ToString("#0.####") + "S", -1, false);
                                                }
                                                else
                                                {
                                                    value = AppFrameWork.FWAppObj.FWHost.RTDataManager.GetAverageValue((int)chanID,
                                                    PktVal.dStopTime,
                                                    tDuration,
                                                    true);
                                                    // An average at or below VConn_Min_V passes;
                                                    // anything higher fails.
                                                    if (value <= PDSpecLimits.VConn_Min_V)
                                                        valSixTestResult.UpdateTestResult(AppFrameWork.TestResult.Pass);
                                                    else
                                                        valSixTestResult.UpdateTestResult(AppFrameWork.TestResult.Fail);
                                                    valSixTestResult.UpdateTestDesc(string.Format("The measured VCONN voltage is {0}V from {1}S to {2}", value.ToString("#0.####"),
                                                        PktVal.dStopTime.ToString("#0.####"), (PktVal.dStopTime + tDuration)), -1, false);
                                                }
                                            }
                                            else
                                            {
                                                valSixTestResult.UpdateTestDesc("Tester sent " + PktVal.msgType.DeclaredName() + " message", -1, false);
                                                valSixTestResult.UpdateTestResult(AppFrameWork.TestResult.Fail);
                                            }
                                        }
                                        else
                                        {
                                            // No tester PS_RDY was found, so the unit's own PS_RDY
                                            // is looked for. Whether the unit is VCONN source at
                                            // that message decides between crediting assertion 3
                                            // and passing assertion 6.
                                            Pktname = new ValidateMsgSeq(MsgType.MSG_PS_RDY, false);
                                            PktVal = GetPDMessage(curItrDetails.msgList, Pktname, SOP_TYPE.SOP, UUTpktInd, curPktIndx);
                                            if (PktVal != null)
                                            {
                                                if (PktVal.msgType == MsgType.MSG_PS_RDY && !PktVal.IsTesterMsg)
                                                {
                                                    PowerDataRoles pdr;
                                                    m_ObjPD2Helper._AMSGenerator.objStateMachine.DUTState.GetDUTRoleForCurrentIndex(PktVal.ActualGlobalIndex, out pdr);
                                                    if (pdr.IsVconnSource == true)
                                                    {
                                                        AssertThreeTestResult.UpdateTestResult(AppFrameWork.TestResult.Pass);
                                                        AssertThreeTestResult.UpdateTestDesc("UUT's role has been changed before tester initiated Vconn Swap.", -1, false);
                                                    }
                                                    else
                                                    {
                                                        valSixTestResult.UpdateTestDesc("Tester not send PS_RDY message when UUT respond Reject/Not_Supported to VCONN_Swap message", -1, false);
                                                        valSixTestResult.UpdateTestResult(AppFrameWork.TestResult.Pass);
                                                    }
                                                }
                                            }
                                            else
                                            {
                                                // With no PS_RDY from either side, assertion 6
                                                // passes.
                                                valSixTestResult.UpdateTestDesc("Tester not send PS_RDY message when UUT respond Reject/Not_Supported to VCONN_Swap message", -1, false);
                                                valSixTestResult.UpdateTestResult(AppFrameWork.TestResult.Pass);
                                            }
                                        }
                                    }
                                }
                            }
                            // A conclusive reply moves the loop to step 5. A Wait keeps it at step
                            // 1, so the resend is graded as the first swap.
                            if (!isWaitingResp)
                            {
                                sequencestppindex = 5;
                            }
                        }
                        else
                        {
                            // A VCONN_Swap AMS without a reply element fails the revision result
                            // and ends the loop.
                            revTestResult.UpdateTestDesc("UUT initiated response message not found.", -1);
                            revTestResult.UpdateTestResult(AppFrameWork.TestResult.Fail);
                            break;
                        }
                    }
                    else
                    {
                        // Retries the VCONN_Swap search with occurrence vconnSwapCnt when the AMS
                        // found by step lookup is of another kind.
                        getams_Vconn = m_ObjPD2Helper.GetDesiredAMS(amsparm1, true, vconnSwapCnt, default(AMSStatus), false, true, AMSStatus_Secondary.None);
                    }
                }
                // Advanced on every pass, which caps the passes without a pending Wait at the AMS
                // list size.
                count++;

            } while (isWaitingResp || (!isWaitingResp && cfgCnt < 2 && count < amsList.Count && !gotoPSRDY));

            // Appended in assertion order, so a sub-result still at NotRun copies the one added
            // just before it.
            AddTestResult(revTestResult, valOneTestResult);
            AddTestResult(revTestResult, AssertOneTestResult);
            AddTestResult(revTestResult, AssertThreeTestResult);
            AddTestResult(revTestResult, AssertFourTestResult);
            AddTestResult(revTestResult, valFiveTestResult);
            AddTestResult(revTestResult, valSixTestResult);
        }
        /// <summary>
        /// Checks that the tester is already sourcing VCONN before the swap. It anchors on the
        /// first READ_Status, READ_Battery_Status or GET_Battery_Cap AMS in range, tried in that
        /// order. Each needs a captured message at element 3, 4 or 5 respectively before
        /// ValidateVCONNPresent runs. A final READ_Status lookup with other flags goes to
        /// UpdateInComplete_Seq. If nothing is found, valOneTestResult is left unchanged.
        /// </summary>
        private void ValidateAssertionOne(List<PDMessage> pdMsgCollec, PDTestResult revTestResult, int stAMSIndex, int spAMSIndex, PDTestResult valOneTestResult)
        {
            try
            {
                GetDesiredAMS_Param amsparm1 = new GetDesiredAMS_Param(stAMSIndex, spAMSIndex, AMSName.READ_Status);
                AtomicMessageSequence currentAMS = m_ObjPD2Helper.GetDesiredAMS(amsparm1, true, 0);
                if (currentAMS != null)
                {
                    // Fewer than four elements, or element 3 not captured, marks assertion 1
                    // Incomplete.
                    if (currentAMS.ExpAMS.AmsElement.Count > 3)
                    {
                        int indexOfFwdmsg = currentAMS.ExpAMS.AmsElement[3].ObtainedPDMsgIndex;

                        if (indexOfFwdmsg != -1)
                        {
                            ValidateVCONNPresent(pdMsgCollec, valOneTestResult, currentAMS);
                        }
                        else
                        {
                            valOneTestResult.UpdateTestDesc("Tester initiated message is missing", -1);
                            valOneTestResult.UpdateTestResult(AppFrameWork.TestResult.Incomplete);
                        }
                    }
                    else
                    {
                        valOneTestResult.UpdateTestDesc("Tester initiated message is missing", -1);
                        valOneTestResult.UpdateTestResult(AppFrameWork.TestResult.Incomplete);
                    }
                }
                else
                {
                    // in PD3 READ_Status is i.d 4.. 
                    amsparm1 = new GetDesiredAMS_Param(stAMSIndex, spAMSIndex, AMSName.READ_Battery_Status, SOP_TYPE.ALL, false, false);
                    // Searches every SOP type and uses different flags from the READ_Status lookup
                    // above.
                    currentAMS = m_ObjPD2Helper.GetDesiredAMS(amsparm1, true, 0, default(AMSStatus), true, false, AMSStatus_Secondary.None);
                    if (currentAMS != null)
                    {
                        if (currentAMS.ExpAMS.AmsElement.Count > 4)
                        {
                            int indexOfFwdmsg = currentAMS.ExpAMS.AmsElement[4].ObtainedPDMsgIndex;

                            if (indexOfFwdmsg != -1)
                            {
                                ValidateVCONNPresent(pdMsgCollec, valOneTestResult, currentAMS);
                            }
                            else
                            {
                                valOneTestResult.UpdateTestDesc("Tester initiated message is missing", -1);
                                valOneTestResult.UpdateTestResult(AppFrameWork.TestResult.Incomplete);
                            }
                        }
                        else
                        {
                            valOneTestResult.UpdateTestDesc("Tester initiated message is missing", -1);
                            valOneTestResult.UpdateTestResult(AppFrameWork.TestResult.Incomplete);
                        }
                    }
                    else
                    {
                        amsparm1 = new GetDesiredAMS_Param(stAMSIndex, spAMSIndex, AMSName.GET_Battery_Cap);
                        // Tried only after both READ_Status and READ_Battery_Status lookups found
                        // nothing.
                        currentAMS = m_ObjPD2Helper.GetDesiredAMS(amsparm1, true, 0);
                        if (currentAMS != null)
                        {
                            if (currentAMS.ExpAMS.AmsElement.Count > 5)
                            {
                                int indexOfFwdmsg = currentAMS.ExpAMS.AmsElement[5].ObtainedPDMsgIndex;

                                if (indexOfFwdmsg != -1)
                                {
                                    ValidateVCONNPresent(pdMsgCollec, valOneTestResult, currentAMS);
                                }
                                else
                                {
                                    valOneTestResult.UpdateTestDesc("Tester initiated message is missing", -1);
                                    valOneTestResult.UpdateTestResult(AppFrameWork.TestResult.Incomplete);
                                }
                            }
                            else
                            {
                                valOneTestResult.UpdateTestDesc("Tester initiated message is missing", -1);
                                valOneTestResult.UpdateTestResult(AppFrameWork.TestResult.Incomplete);
                            }
                        }
                        else
                        {
                            amsparm1 = new GetDesiredAMS_Param(stAMSIndex, spAMSIndex, AMSName.READ_Status);
                            // The last fallback does not measure anything; it only hands the AMS
                            // it finds to UpdateInComplete_Seq.
                            currentAMS = m_ObjPD2Helper.GetDesiredAMS(amsparm1, true, 0, default(AMSStatus), false, true, AMSStatus_Secondary.None);
                            if (currentAMS != null)
                            {
                                m_ObjPD2Helper.UpdateInComplete_Seq(valOneTestResult, currentAMS);
                            }
                        }
                    }
                }
            }
            catch (Exception e)
            {
                // An exception leaves valOneTestResult as it was, and the caller continues with
                // the swap loop.
                PDValidationHelper.LogExceptionIntoDebugLogger(e);
            }
        }
        /// <summary>
        /// Finds the tester's PS_RDY from the AMS's GlobalStIndex onward and reads VCONN on TF4
        /// (CC1 active) or TF5 at that message's start time. The check passes only strictly between
        /// VConn_Min_V and VConn_Max_V, so a reading equal to either limit fails. The element index
        /// the caller checked is not used here.
        /// </summary>
        private void ValidateVCONNPresent(List<PDMessage> pdMsgCollec, PDTestResult valOneTestResult, AtomicMessageSequence curAMS)
        {
            ValidateMsgSeq PktName = new ValidateMsgSeq(MsgType.MSG_PS_RDY, true);
            PDMessage PktVal = m_ObjPD2Helper.GetPDMsgFromList(pdMsgCollec, PktName, curAMS.GlobalStIndex);
            if (PktVal != null)
            {
                // A PS_RDY that is not from the tester marks assertion 1 Incomplete rather than
                // Fail.
                if (PktVal.msgType == MsgType.MSG_PS_RDY && PktVal.IsTesterMsg == true)
                {
                    int ccline = m_ObjConfHelp.m_objPDCtrl.GetCCLineActive();
                    double value = 0;
                    if (ccline == 1)
                    {
                        value = AppFrameWork.FWAppObj.FWHost.RTDataManager.GetValueAtTime((int)LSADC_Channel.TF4, PktVal.dStartTime);
                    }
                    else
                    {
                        value = AppFrameWork.FWAppObj.FWHost.RTDataManager.GetValueAtTime((int)LSADC_Channel.TF5, PktVal.dStartTime);
                    }

                    if ((value <= PDSpecLimits.VConn_Min_V) || (value >= PDSpecLimits.VConn_Max_V))
                    {
                        valOneTestResult.UpdateTestDesc("Tester VCONN not present at non CC line.The measured VBUS voltage is " + value.ToString("#0.######") + "V.", -1);
                        valOneTestResult.UpdateTestResult(AppFrameWork.TestResult.Fail);
                    }
                    else
                    {
                        valOneTestResult.UpdateTestDesc("Tester VCONN present at non CC line.The measured VBUS voltage is " + value.ToString("#0.######") + "V.", -1);
                        valOneTestResult.UpdateTestResult(AppFrameWork.TestResult.Pass);
                    }
                }
                else
                {
                    valOneTestResult.UpdateTestDesc("Tester initiated message is missing", -1);
                    valOneTestResult.UpdateTestResult(AppFrameWork.TestResult.Incomplete);
                }

            }
            else
            {
                valOneTestResult.UpdateTestDesc("Tester initiated message is missing", -1);
                valOneTestResult.UpdateTestResult(AppFrameWork.TestResult.Incomplete);
            }
        }

        /// <summary>
        /// Treats AMS element 2 as the unit's PS_RDY after the swap. A unit PS_RDY passes assertion
        /// 3 and triggers the assertion 4 voltage check at its start time, using the same open
        /// interval as ValidateVCONNPresent. Any other message passes assertion 3 only when the
        /// unit is not VCONN source at that index. Assertion 4 stays unchanged unless a unit PS_RDY
        /// is found.
        /// </summary>
        private void ValidateAssertionThreeAndFour(PDTestResult valThreeTestResult, PDTestResult valFourTestResult, AtomicMessageSequence curAMS, PDTestResult revTestResult)
        {
            if (curAMS.ExpAMS.AmsElement.Count > 2)
            {
                int indexOfFwdmsg = curAMS.ExpAMS.AmsElement[2].ObtainedPDMsgIndex;
                // Looks the message up by its index in the port A total list, not in a list passed
                // in by the caller.
                PDMessage UUTRsp = m_ObjConfHelp.StrmServ.ObjCClinestreamer_PortA.GetMessageFromTotallist(indexOfFwdmsg);
                if (UUTRsp != null)
                {
                    if (UUTRsp.msgType == MsgType.MSG_PS_RDY && UUTRsp.IsTesterMsg == false)
                    {
                        valThreeTestResult.UpdateTestResult(AppFrameWork.TestResult.Pass);
                        valThreeTestResult.UpdateTestDesc(string.Format("UUT sent {0}", UUTRsp.msgType.DeclaredName()), -1);
                        int ccline = m_ObjConfHelp.m_objPDCtrl.GetCCLineActive();
                        double value = 0;
                        if (ccline == 1)
                        {
                            value = AppFrameWork.FWAppObj.FWHost.RTDataManager.GetValueAtTime((int)LSADC_Channel.TF4, UUTRsp.dStartTime);
                        }
                        else
                        {
                            value = AppFrameWork.FWAppObj.FWHost.RTDataManager.GetValueAtTime((int)LSADC_Channel.TF5, UUTRsp.dStartTime);
                        }
                        // Values equal to either limit fail. The range in the failure text is
                        // fixed and is not taken from PDSpecLimits.
                        if ((value <= PDSpecLimits.VConn_Min_V) || (value >= PDSpecLimits.VConn_Max_V))
                        {
                            valFourTestResult.UpdateTestDesc("VCONN present at non CC line is not in expected range(3.0v-5.5v).The measured voltage is " + value.ToString("#0.####") + "V.", -1);
                            valFourTestResult.UpdateTestResult(AppFrameWork.TestResult.Fail);
                        }
                        else
                        {
                            valFourTestResult.UpdateTestDesc("VCONN present at non CC line.The measured voltage is " + value.ToString("#0.####") + "V.", -1);
                            valFourTestResult.UpdateTestResult(AppFrameWork.TestResult.Pass);
                        }
                    }
                    else
                    {
                        PowerDataRoles pdr;
                        // The role at the message's global index decides whether a missing PS_RDY
                        // counts as an earlier role change.
                        m_ObjPD2Helper._AMSGenerator.objStateMachine.DUTState.GetDUTRoleForCurrentIndex(UUTRsp.ActualGlobalIndex, out pdr);
                        if (pdr.IsVconnSource == false)
                        {
                            valThreeTestResult.UpdateTestResult(AppFrameWork.TestResult.Pass);
                            valThreeTestResult.UpdateTestDesc("UUT's role has been changed before tester initiated Vconn Swap.", -1, false);
                        }
                        else
                        {
                            valThreeTestResult.UpdateTestDesc("UUT failed to send PS_RDY message", -1);
                            valThreeTestResult.UpdateTestResult(AppFrameWork.TestResult.Fail);
                        }
                    }
                }
                else
                {
                    // An unresolvable message index fails assertion 3, just like an AMS with fewer
                    // than three elements.
                    valThreeTestResult.UpdateTestDesc("UUT failed to send PS_RDY message", -1);                   
                    valThreeTestResult.UpdateTestResult(AppFrameWork.TestResult.Fail);
                }
            }
            else
            {
                valThreeTestResult.UpdateTestDesc("UUT failed to send PS_RDY message", -1);
                valThreeTestResult.UpdateTestResult(AppFrameWork.TestResult.Fail);
            }
        }
        /// <summary>
        /// Grades one unit reply to a tester VCONN_Swap against the VIF field dr_FP and returns a
        /// flag that callers store as gotoPSRDY. A Wait sets isWaitResp and raises vconnSwapCnt;
        /// each graded non-Wait reply clears isWaitResp and raises cfgCnt. isFirst selects the
        /// rules for the first swap (field P_A) or the second (P_B). Rev30 adds early-return cases
        /// for Not_Supported and Accept.
        /// </summary>
        private bool VCONN_SwapValidation(Status? dr_FP, PDMessage pdMsg, PDTestResult testCaseResult, ref bool isWaitResp, ref int cfgCnt, ref int vconnSwapCnt, bool isFirst, PD_Spec_Revision specRev, string vifField)
        {
            bool vconnSwapPkt = false;

            if (isFirst)
            {
                // Rev30 first swap: Accept and Not_Supported both return true here. They pass with
                // Present, fail with NotPresent, and a NotSupported field leaves the result
                // untouched.
                if (specRev == PD_Spec_Revision.Rev30)
                {
                    if (pdMsg.msgType == MsgType.MSG_NOT_SUPPORTED || pdMsg.msgType == MsgType.MSG_ACCEPT)
                    {
                        vconnSwapPkt = true;
                        cfgCnt++;
                        isWaitResp = false;
                        if (dr_FP == Status.Present)
                        {
                            testCaseResult.UpdateTestDesc(string.Format("UUT respond {0} to VCONN_Swap message and {1} field is {2} at protocol index {3}", pdMsg.msgType.DeclaredName(), vifField, dr_FP?.DeclaredName(),
                                pdMsg.ActualGlobalIndex), -1);
                            testCaseResult.UpdateTestResult(AppFrameWork.TestResult.Pass);
                        }
                        else if (dr_FP == Status.NotPresent)
                        {
                            testCaseResult.UpdateTestDesc(string.Format("UUT respond {0} to VCONN_Swap message and {1} field is {2} at protocol index {3}", pdMsg.msgType.DeclaredName(), vifField, dr_FP?.DeclaredName(),
                                pdMsg.ActualGlobalIndex), -1);
                            testCaseResult.UpdateTestResult(AppFrameWork.TestResult.Fail);
                        }
                        return vconnSwapPkt;
                    }
                }
                else
                {
                    // Other revisions: Not_Supported to the first swap fails whatever the field
                    // holds, and returns true.
                    if (pdMsg.msgType == MsgType.MSG_NOT_SUPPORTED)
                    {
                        vconnSwapPkt = true;
                        cfgCnt++;
                        isWaitResp = false;
                        testCaseResult.UpdateTestDesc(string.Format("UUT respond {0} to VCONN_Swap message and {1} field is {2} at protocol index {3}", pdMsg.msgType.DeclaredName(), vifField, dr_FP?.DeclaredName(),
                            pdMsg.ActualGlobalIndex), -1);
                        testCaseResult.UpdateTestResult(AppFrameWork.TestResult.Fail);
                        return vconnSwapPkt;
                    }
                }

                // Each Wait counts one resend. The result passes until vconnSwapCnt exceeds
                // nCtsWaitCount and then fails; the return stays false so the caller keeps
                // looping.
                if (pdMsg.msgType == MsgType.MSG_WAIT)
                {
                    vconnSwapPkt = false;
                    isWaitResp = true;
                    vconnSwapCnt++;
                    if (vconnSwapCnt > PDSpecLimits.nCtsWaitCount)
                    {
                        testCaseResult.UpdateTestResult(AppFrameWork.TestResult.Fail);
                    }
                    else
                        testCaseResult.UpdateTestResult(AppFrameWork.TestResult.Pass);
                }
                else if (pdMsg.msgType == MsgType.MSG_REJECT)
                {
                    // A Reject is counted. With Present it fails and returns true. With NotPresent
                    // it passes and returns false, which lets the caller run assertions 3 and 4. A
                    // NotSupported field returns false with no grade.
                    vconnSwapPkt = false;
                    cfgCnt++;
                    isWaitResp = false;
                    if (dr_FP == Status.Present)
                    {
                        vconnSwapPkt = true;
                        testCaseResult.UpdateTestResult(AppFrameWork.TestResult.Fail);
                        testCaseResult.UpdateTestDesc(string.Format("UUT respond {0} to VCONN_Swap message and {1} field is {2}", pdMsg.msgType.DeclaredName(), vifField, dr_FP?.DeclaredName()), -1);
                    }
                    else if (dr_FP == Status.NotPresent)
                    {
                        testCaseResult.UpdateTestDesc(string.Format("UUT respond {0} to VCONN_Swap message and {1} field is {2}", pdMsg.msgType.DeclaredName(), vifField, dr_FP?.DeclaredName()), -1);
                        testCaseResult.UpdateTestResult(AppFrameWork.TestResult.Pass);
                    }
                }
                else if (pdMsg.msgType == MsgType.MSG_ACCEPT)
                {
                    // Only other revisions reach here, because Rev30 handled Accept above. Accept
                    // returns true; it passes with Present and fails with NotPresent.
                    cfgCnt++;
                    isWaitResp = false;
                    vconnSwapPkt = true;
                    if (dr_FP == Status.Present)
                    {
                        testCaseResult.UpdateTestDesc(string.Format("UUT respond {0} to VCONN_Swap message and {1} field is {2} at protocol index {3}", pdMsg.msgType.DeclaredName(), vifField, dr_FP?.DeclaredName(),
                                pdMsg.ActualGlobalIndex), -1);
                        testCaseResult.UpdateTestResult(AppFrameWork.TestResult.Pass);
                    }
                    else if (dr_FP == Status.NotPresent)
                    {
                        testCaseResult.UpdateTestDesc(string.Format("UUT respond {0} to VCONN_Swap message and {1} field is {2} at protocol index {3}", pdMsg.msgType.DeclaredName(), vifField, dr_FP?.DeclaredName(),
                                pdMsg.ActualGlobalIndex), -1);
                        testCaseResult.UpdateTestResult(AppFrameWork.TestResult.Fail);
                    }
                }
            }
            else
            {
                // Rev30 second swap: Not_Supported passes with Present and fails with NotPresent.
                // Accept fails with either field value. Both return true.
                if (specRev == PD_Spec_Revision.Rev30)
                {
                    if (pdMsg.msgType == MsgType.MSG_NOT_SUPPORTED)
                    {
                        vconnSwapPkt = true;
                        cfgCnt++;
                        isWaitResp = false;
                        if (dr_FP == Status.Present)
                        {
                            testCaseResult.UpdateTestDesc(string.Format("UUT respond {0} to VCONN_Swap message and {1} field is {2}", pdMsg.msgType.DeclaredName(), vifField, dr_FP?.DeclaredName()), -1);
                            testCaseResult.UpdateTestResult(AppFrameWork.TestResult.Pass);
                        }
                        else if (dr_FP == Status.NotPresent)
                        {
                            testCaseResult.UpdateTestDesc(string.Format("UUT respond {0} to VCONN_Swap message {1} field is {2}", pdMsg.msgType.DeclaredName(), vifField, dr_FP?.DeclaredName()), -1);
                            testCaseResult.UpdateTestResult(AppFrameWork.TestResult.Fail);
                        }
                        return vconnSwapPkt;
                    }
                    else if (pdMsg.msgType == MsgType.MSG_ACCEPT)
                    {
                        vconnSwapPkt = true;
                        cfgCnt++;
                        isWaitResp = false;
                        if (dr_FP == Status.Present)
                        {
                            testCaseResult.UpdateTestDesc(string.Format("UUT respond {0} to VCONN_Swap message and {1} field is {2}", pdMsg.msgType.DeclaredName(), vifField, dr_FP?.DeclaredName()), -1);
                            testCaseResult.UpdateTestResult(AppFrameWork.TestResult.Fail);
                        }
                        else if (dr_FP == Status.NotPresent)
                        {
                            testCaseResult.UpdateTestDesc(string.Format("UUT respond {0} to VCONN_Swap message {1} field is {2}", pdMsg.msgType.DeclaredName(), vifField, dr_FP?.DeclaredName()), -1);
                            testCaseResult.UpdateTestResult(AppFrameWork.TestResult.Fail);
                        }
                        return vconnSwapPkt;
                    }
                }
                else
                {
                    // Other revisions: Not_Supported to the second swap fails and returns true.
                    if (pdMsg.msgType == MsgType.MSG_NOT_SUPPORTED)
                    {
                        vconnSwapPkt = true;
                        cfgCnt++;
                        isWaitResp = false;
                        testCaseResult.UpdateTestDesc(string.Format("UUT respond {0} to VCONN_Swap message and {1} field is {2}",
                                    pdMsg.msgType.DeclaredName(), vifField, dr_FP?.DeclaredName()), -1);
                        testCaseResult.UpdateTestResult(AppFrameWork.TestResult.Fail);

                        return vconnSwapPkt;
                    }
                }

                // Same Wait handling as for the first swap, but it also records the reply name in
                // the description.
                if (pdMsg.msgType == MsgType.MSG_WAIT)
                {
                    vconnSwapPkt = false;
                    isWaitResp = true;
                    vconnSwapCnt++;
                    testCaseResult.UpdateTestDesc(string.Format("UUT respond {0} to VCONN_Swap message", pdMsg.msgType.DeclaredName()), -1);
                    if (vconnSwapCnt > PDSpecLimits.nCtsWaitCount)
                    {
                        testCaseResult.UpdateTestResult(AppFrameWork.TestResult.Fail);
                    }
                    else
                        testCaseResult.UpdateTestResult(AppFrameWork.TestResult.Pass);
                }
                else if (pdMsg.msgType == MsgType.MSG_REJECT)
                {
                    // With Present, a Reject fails and returns true. With any other field value,
                    // including NotSupported, it passes and returns false.
                    vconnSwapPkt = false;
                    cfgCnt++;
                    isWaitResp = false;
                    if (dr_FP == Status.Present)
                    {
                        vconnSwapPkt = true;
                        testCaseResult.UpdateTestDesc(string.Format("UUT respond {0} message to VCONN_Swap and {1} field is {2}",
                                            pdMsg.msgType.DeclaredName(), vifField, dr_FP?.DeclaredName()), -1);
                        testCaseResult.UpdateTestResult(AppFrameWork.TestResult.Fail);
                    }
                    else
                    {
                        testCaseResult.UpdateTestDesc(string.Format("UUT respond {0} message to VCONN_Swap and {1} field is {2}",
                                            pdMsg.msgType.DeclaredName(), vifField, dr_FP?.DeclaredName()), -1);
                        testCaseResult.UpdateTestResult(AppFrameWork.TestResult.Pass);
                    }
                }
                else if (pdMsg.msgType == MsgType.MSG_ACCEPT)
                {
                    // Accept fails only with NotPresent. Any other field value, NotSupported
                    // included, passes.
                    cfgCnt++;
                    isWaitResp = false;
                    vconnSwapPkt = true;
                    if (dr_FP == Status.NotPresent)
                    {
                        testCaseResult.UpdateTestDesc(string.Format("UUT respond {0} message to VCONN_Swap and {1} field is {2}",
                                            pdMsg.msgType.DeclaredName(), vifField, dr_FP?.DeclaredName()), -1);
                        testCaseResult.UpdateTestResult(AppFrameWork.TestResult.Fail);
                    }
                    else
                    {
                        testCaseResult.UpdateTestDesc(string.Format("UUT respond {0} message to VCONN_Swap and {1} field is {2}",
                                            pdMsg.msgType.DeclaredName(), vifField, dr_FP?.DeclaredName()), -1);
                        testCaseResult.UpdateTestResult(AppFrameWork.TestResult.Pass);
                    }
                }
                else
                {
                    // Any other message type on the second swap is counted, fails, and returns
                    // true, which ends the caller's loop.
                    vconnSwapPkt = true;
                    cfgCnt++;
                    isWaitResp = false;
                    testCaseResult.UpdateTestDesc("UUT respond " + pdMsg.msgType.DeclaredName() + " message to VCONN_Swap", -1);
                    testCaseResult.UpdateTestResult(AppFrameWork.TestResult.Fail);
                }
            }
            // The first-swap path also reaches this line for unlisted message types; those return
            // false and leave every counter and result as they were.
            return vconnSwapPkt;
        }

        /// <summary>
        /// Maps a missing VIF field to NotSupported so the equality checks in VCONN_SwapValidation
        /// compare against a concrete status.
        /// </summary>
        private Status? GetNotNullRef(Status? accPR_SRC)
        {
            if (accPR_SRC == null)
                accPR_SRC = Status.NotSupported;
            return accPR_SRC;
        }

        /// <summary>
        /// Returns the match at position Getmsgtype.iOccurnInd (counting from 0) among messages in
        /// [startIndex, stopIndex) whose type, tester flag and SOP equal Getmsgtype's. A match is
        /// skipped when the very next message has the same type and tester flag, so a run of
        /// repeats counts once, as its last copy. Example: tester PS_RDY at 5 and 6; with
        /// occurrence 0, index 5 is skipped and 6 is returned.
        /// </summary>
        public PDMessage GetPDMessage(List<PDMessage> msglist, ValidateMsgSeq Getmsgtype, SOP_TYPE soptyp = SOP_TYPE.SOP, int startIndex = 0, int stopIndex = 0)
        {
            PDMessage pdMsg = null;
            try
            {
                int occurrence = 0;
                // 0 or below means search to the end of the list. A stopIndex above Count throws
                // once the scan passes the end, and the catch turns that into null.
                if (stopIndex <= 0)
                    stopIndex = msglist.Count;
                for (int i = startIndex; i < stopIndex; i++)
                {
                    if (msglist[i].msgType == Getmsgtype.MsgTyp && msglist[i].IsTesterMsg == Getmsgtype.IstesterMsg && msglist[i].sopType == Getmsgtype.soptype)
                    {
                        // The repeat check ignores SOP type and may look one past stopIndex,
                        // because it only bounds against msglist.Count.
                        int nextIndex = i + 1;
                        //skip when the next message is the same message
                        if (nextIndex < msglist.Count && msglist[nextIndex].msgType == Getmsgtype.MsgTyp && msglist[nextIndex].IsTesterMsg == Getmsgtype.IstesterMsg)
                            continue;
                        if (occurrence < Getmsgtype.iOccurnInd)
                        {
                            occurrence++;
                        }
                        else
                        {
                            pdMsg = msglist[i];
                            // Writes the list index into the returned message itself, so the
                            // object stored in msglist is changed.
                            pdMsg.MsgInd = i;
                            break;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Any exception yields null, which callers treat the same as "not found".
                pdMsg = null;
                AppFrameWork.FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Exception, "GetPDMessage()" + ex?.ToString(), DebLogIdentifier.General);
            }
            return pdMsg;
        }

        /// <summary>
        /// Appends valTestResult to baseTestResult. A sub-result still at NotRun first takes the
        /// result and description of baseTestResult's last entry, so an unchecked assertion mirrors
        /// the one before it. With an empty TestList, the index -1 throws, the catch logs it, and
        /// nothing is added. Null arguments are skipped.
        /// </summary>
        private void AddTestResult(PDTestResult baseTestResult, PDTestResult valTestResult)
        {
            try
            {
                if (baseTestResult != null)
                {
                    if (valTestResult != null && valTestResult.TestResult != AppFrameWork.TestResult.NotRun)
                    {
                        baseTestResult.AddTest(valTestResult);
                    }
                    else if (valTestResult != null)
                    {
                        // Copies from whatever was appended last. That is the previous assertion
                        // when the six results are added in order, or a per-revision entry if none
                        // came before.
                        valTestResult.TestResult = baseTestResult.TestList[baseTestResult.TestList.Count - 1].TestResult;
                        valTestResult.TestDesc = baseTestResult.TestList[baseTestResult.TestList.Count - 1].TestDesc;
                        baseTestResult.AddTest(valTestResult);
                    }
                }
            }
            catch (Exception ex)
            {
                // Logged at Normal level, unlike GetPDMessage, which logs at Exception level.
                AppFrameWork.FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Normal, "AddTestResult()" + ex?.ToString(), DebLogIdentifier.General);
            }
        }
    }
}
