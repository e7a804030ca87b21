/*
 * Judges captured USB PD traffic on port A to check a USB4 Data_Reset exchange and what follows
 * it, for each supported test condition. PreConfigure lets the base setup run only when two VIF
 * checks pass. Configure defers to the base class. Validate calls ValidateFWConfig once per
 * condition and files each condition's assertions under a "PD3 Mode" result. ValidateFWConfig
 * looks up two check-ID sequences in order: the first for the VCONN swap, the second for
 * Data_Reset, Accept, PS_RDY and Data_Reset_Complete. It hands timing and voltage checks to
 * USB4_Helper and to the two private methods, and when a step cannot go on it sets the remaining
 * assertions to Failed, Incomplete or N/A.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TestCaseHelper;
using SelvaDex;
using NorveVo.AMS_validation;
using AppFrameWork;

namespace USB_PDModule.USBPD_Rev2.USB4
{
    /// <summary>
    /// 1	Responder Fails to Respond Data_Reset   Request command.Initiator resends Data_Reset Request.
    ///     It can happen Data Reset Request that was received by the Responder was corrupted.   5.3.13
    ///2	 Responder Responds with ACCEPT.            Responder responds to Data Reset   Request command with an ACCEPT.     5.3.13
    ///3	Responder Responds with PS_RDY.           Once   the Cable Plug discharges VCONN & receives PS_RDY Responder responds  with  one  PS_RDY    message. Cable Plug within 250ms  5.3.13
    ///4   VConn Reapplied Once              the   Responder   sees   the   PS_RDY message,      it      reapplies VCONN.                                    5.3.13
    ///5   Vconn Voltage Rise              When   the   Responder Reapplies Vconn, the Vconn   should   be   within   dArVconnValid_V(Max) = 5.5 v. in 200ms. (From PS_RDY received.)(tVconnZero_Min =  0mS      and tVconnZero_Max = 300mS) 5.3.13.1
    ///6   Reset Complete            After the reset is complete, VBUS is unchanged or      at    dArSafe5VMax_V(Max) = 5.5 V and within             1s                                                     5.3.13.3
    ///7   Responder Initiates Discover Identity Command. Responder initiates a Discover Identity command
    /// </summary>
    class TEST_PD_USB4_DRST_6_Data_Reset_command_response_of_DFP_UUT_UFP_Sourcing_Vconn : USBPD_2_TestCase
    {
        /// <summary>
        /// Built in the constructor and shared by every step. PreConfigure calls ReadVIFData on
        /// this instance before its VIF field checks, and later validation reads CaptiveCable and
        /// USB4_Supported from the same instance, so PreConfigure has to run before Validate.
        /// </summary>
        USB4_Helper uSB4_Helper;
        /// <summary>
        /// Set to PD3 in the constructor, which matches the "PD3 Mode" label that Validate gives
        /// each condition's result.
        /// </summary>
        public override SupportedPDMode m_SupportedPDVersion { get; set; }

        /// <summary>
        /// Passes the test details and the two helpers to the base class, then builds a USB4_Helper
        /// from the same config and validation helpers so both see the same tester state.
        /// </summary>
        public TEST_PD_USB4_DRST_6_Data_Reset_command_response_of_DFP_UUT_UFP_Sourcing_Vconn(TestCaseHelper.TestCaseDetails objtstCaseDetails, USBPDConfigHelper tstrUtil, PDValidationHelper valHelper)
            : base(objtstCaseDetails, tstrUtil, valHelper)
        {
            m_SupportedPDVersion = SupportedPDMode.PD3;
            // Copies the host's flag for the firmware implementation of the current test, so this
            // test runs under the same setting as the host application.
            IsFWImple = AppFrameWork.FWAppObj.FWHost.PDMCurrentTestFWImpl;
            uSB4_Helper = new USB4_Helper(tstrUtil, valHelper);
        }       

        public override bool ConstructAfterPDCMessageGroup()
        {
            bool isSustained = false;
            try
            {
                
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
            return isSustained;
        }

        /// <summary>
        /// Runs the base pre-configuration only when both the captive-cable and USB4-support VIF
        /// checks pass. Otherwise it returns false, and the check results stay recorded in
        /// ObjTestResults.
        /// </summary>
        public override bool PreConfigure()
        {
            bool isSustained = false;
            try
            {
                // The VIF data has to be loaded before either field check below reads it.
                uSB4_Helper.ReadVIFData();
                bool captiveStatus = uSB4_Helper.USB4VIFFieldCheck(ObjTestResults, SelvaDex.USB_PD_Module_C2_Enums.USB_Captive_cable_Status);
                bool usb4SupportedStatus = uSB4_Helper.USB4VIFFieldCheck(ObjTestResults, USB_PD_Module_C2_Enums.USB4_support);
                // The non-short-circuit & runs both checks, so the second VIF field is checked and
                // recorded even when the first one fails.
                if (captiveStatus & usb4SupportedStatus)
                {
                    isSustained = base.PreConfigure();
                }
                // Sets the default sub-sampling ratio whether or not the VIF gate passed, so the
                // value is in place even when base.PreConfigure was skipped.
                m_ObjConfHelp.DEFAULT_SUB_SAMPLING_RATIO = (int)ModuleHelper.SetSamplingRatio(50, false, 100);
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
            return isSustained;
        }

        /// <summary>
        /// Adds nothing to the base configuration. It only catches and logs any exception, and in
        /// that case it returns false.
        /// </summary>
        public override bool Configure()
        {
            bool isSustained = false;
            try
            {
                isSustained = base.Configure();
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
            return isSustained;
        }


        /// <summary>
        /// Builds a result of unknown priority and appends one child result per supported test
        /// condition. An exception is logged, and the results gathered so far are still returned.
        /// </summary>
        public override PDTestResult Validate()
        {
            PDTestResult valTestResult = new PDTestResult(TestValidationPriority.UnKnown);
            try
            {
                base.Validate();
                // Maps each condition index to its details. The loop below reads entries by index,
                // so the keys must run from 0 to Count-1. A missing key throws, the exception is
                // caught below, and the later conditions are left out.
                Dictionary<int, PDModeDetails> iSPAmsList = m_ObjPD2Helper.m_SupportedPDModes_Details.DictPDModeIndex;

                for (int iterationNo = 0; iterationNo < iSPAmsList.Count; iterationNo++)
                {
                    PDTestResult tempValTestLabel = new PDTestResult("PD3 Mode", "");
                    // The child result is named after the condition, so each condition shows up on
                    // its own in the report.
                    tempValTestLabel.TestName = iSPAmsList[iterationNo].TestConditionName;
                    ValidateFWConfig(tempValTestLabel, iterationNo);
                    valTestResult.AddTest(tempValTestLabel);
                }
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
            return valTestResult;
        }

        /// <summary>
        /// Fills a fixed set of eight assertions for one test condition and attaches them all to
        /// valTestResult at the end. Each check depends on the one before it: VCONN swap,
        /// Data_Reset response, Accept GoodCRC, PS_RDY timing, VCONN reapply and rise, then the
        /// Data_Reset_Complete checks.
        /// </summary>
        public void ValidateFWConfig(PDTestResult valTestResult, int testCondition)
        {
            try
            {
                // Both the sequence list and the flat message list come from the port A streamer.
                // Later message lookups also go through port A, so indexes from one line up with
                // the other.
                List<NorveVo.AMS_validation.AtomicMessageSequence> amsList = m_ObjConfHelp.StrmServ.GetAMSList_PortA;
                List<PDMessage> msgList = m_ObjConfHelp.StrmServ.ObjCClinestreamer_PortA.TotalmsgList;

                int amsStartIndex = -1, amsSpIndex = -1;
                // Narrows the sequence list to the start and stop indexes that belong to this test
                // condition.
                m_ObjPD2Helper.m_SupportedPDModes_Details.GetAMSStSpInd(testCondition, out amsStartIndex, out amsSpIndex, amsList, false);

                int assertionPktStInd, assertionPktSpInd;
                // Does the same for the raw message list. CurrentIterationDetails then bundles
                // both ranges so the helper calls below search only inside this condition's
                // traffic.
                m_ObjPD2Helper.m_SupportedPDModes_Details.GetAssertionPacketStSpInd(testCondition, out assertionPktStInd, out assertionPktSpInd, msgList, false);
                CurrentIterationDetails tempIterationDetail
                    = new CurrentIterationDetails(msgList, assertionPktStInd, assertionPktSpInd, amsList, amsStartIndex, amsSpIndex);

                // Each assertion has a display name and a check ID. Their results are set along
                // the branches below and then added in a fixed order at the end.
                TestCaseHelper.PDTestResult objAssertion1 = new PDTestResult(string.Format("{0} command response check", MsgType.Vconn_Swap.DeclaredName()), "TEST.PD.USB4.DRST.6#1");
                TestCaseHelper.PDTestResult objAssertion2 = new PDTestResult(string.Format("{0} command response check", MsgType.Data_Reset.DeclaredName()), "TEST.PD.USB4.DRST.6#2");
                TestCaseHelper.PDTestResult objAssertion3 = new PDTestResult("VCONN Reapplied check", "TEST.PD.USB4.DRST.6#3");
                TestCaseHelper.PDTestResult objAssertion4 = new PDTestResult("VCONN voltage rise check", "TEST.PD.USB4.DRST.6#4");
                TestCaseHelper.PDTestResult objAssertion5 = new PDTestResult("Vconn voltage rise time check", "TEST.PD.USB4.DRST.6#5");
                TestCaseHelper.PDTestResult objAssertion7 = new PDTestResult(string.Format("{0} VBUS voltage check", MsgType.Data_Reset_Complete.DeclaredName()), "TEST.PD.USB4.DRST.6#7");
                TestCaseHelper.PDTestResult objAssertion8 = new PDTestResult(string.Format("{0} command response time check", MsgType.Data_Reset_Complete.DeclaredName()), "TEST.PD.USB4.DRST.6#8");
                TestCaseHelper.PDTestResult objAssertion9 = new PDTestResult("Device discovery process check", "TEST.PD.USB4.DRST.6#9");

                //updated ContainIDs,since the for the below(MsgType.Vconn_Swap) expection sometimes DFP use Discover identity after sending vconn_swap_request
                // and before receiveing the vconn_swap accept, because of this reason this ignoreMode is added
                ComValIgnMod objIgnore = new ComValIgnMod(-1, true, CommonValTypeEn.VdmResponse, false, null, false, AMSName.VCSRA, MsgType.Vdm, VDM_CMD.Discover_Identity, VDM_CMD_Type.Initiator);
                // The ignore modes go onto the helper's shared IgnoreList before FindAMSForCheckID
                // and the response searches run, so those searches already see them.
                m_ObjPD2Helper.IgnoreList.Add(objIgnore);

                // This is a second entry for the same Discover_Identity initiator VDM, keyed to
                // the VDMA sequence and the VDM request type.
                ComValIgnMod objIgnore1 = new ComValIgnMod(-1, false, CommonValTypeEn.VdmRequest, false, null, false, AMSName.VDMA, MsgType.Vdm, VDM_CMD.Discover_Identity, VDM_CMD_Type.Initiator);
                m_ObjPD2Helper.IgnoreList.Add(objIgnore1);

                bool tempValidation = false;
                // curCmdModeIndex selects which check-ID sequence FindAMSForCheckID returns. Index
                // 1 is the VCONN swap stage and index 2 is the Data_Reset stage.
                int curCmdModeIndex = 1, checkId = 0, myAssertIndex = 0;
                AtomicMessageSequence tempAMS_CmdMode = m_ObjPD2Helper.FindAMSForCheckID(valTestResult, curCmdModeIndex, tempIterationDetail, out checkId, out myAssertIndex, AMSName.VDMA);
                // Writes objAssertion1 and sets tempValidation by reference. If it stays false,
                // the else branch near the end copies objAssertion1's result to every other
                // assertion.
                uSB4_Helper.ValidateVconnSwapMessage(tempAMS_CmdMode, tempIterationDetail, objAssertion1, ref tempValidation, true);

                if (tempValidation)
                {
                    curCmdModeIndex = 2;
                    checkId = 0; myAssertIndex = 0;
                    // Second check-ID sequence. Despite its name, its elements are read later as
                    // Data_Reset (0), PS_RDY (2) and Data_Reset_Complete (3).
                    AtomicMessageSequence tempAMS_HardReset = m_ObjPD2Helper.FindAMSForCheckID(valTestResult, curCmdModeIndex, tempIterationDetail, out checkId, out myAssertIndex, AMSName.VDMA);
                    // A null sequence means the check ID could not be located, which is reported
                    // as Incomplete in the matching else branch.
                    if (tempAMS_HardReset != null)
                    {
                        // Fewer than two elements means no response followed Data_Reset, so the
                        // else branch blames the port partner and marks the assertions Failed.
                        if (tempAMS_HardReset.ExpAMS.AmsElement.Count > 1)
                        {
                            int tempIndex = tempAMS_HardReset.ExpAMS.AmsElement[0].ObtainedPDMsgIndex;
                            // A negative ObtainedPDMsgIndex means the expected element was never
                            // matched to a captured message.
                            if (tempIndex >= 0)
                            {
                                PDMessage tempCmdRspPktParams = m_ObjConfHelp.StrmServ.ObjCClinestreamer_PortA.GetMessageFromTotallist(tempIndex);
                                if (tempCmdRspPktParams != null)
                                {
                                    // The first element must be a Data_Reset that the tester sent.
                                    // If not, the captured sequence does not match this test, and
                                    // the else branch marks the results Incomplete instead of
                                    // Failed.
                                    if (tempCmdRspPktParams.msgType == MsgType.Data_Reset && tempCmdRspPktParams.IsTesterMsg)
                                    {
                                        // Describes the response to look for on SOP, starting one
                                        // message after the Data_Reset. This keeps the Data_Reset
                                        // itself from being taken as its own response.
                                        ValidateMsgSeq tempMsgSeq = new ValidateMsgSeq(MsgType.Data_Reset, true, 0, SOP_TYPE.SOP, tempCmdRspPktParams.ActualGlobalIndex + 1, MsgTypeSec.Vendor_defined);
                                        int acceptRsptIndex = -1;
                                        PDMessage cmdResponseMsg = m_ObjPD2Helper.GetPDMsgResponseFromList(tempIterationDetail.msgList, tempMsgSeq.iPktIndex, tempMsgSeq, out acceptRsptIndex, true, true, false);
                                        if (cmdResponseMsg != null)
                                        {
                                            // Writes objAssertion2 from the partner's reply. A
                                            // false result fails every later assertion, because
                                            // the exchange did not follow the expected path.
                                            bool dataResetSuccess = uSB4_Helper.ValidateDataResetResponse(objAssertion2, cmdResponseMsg);
                                            if (dataResetSuccess)
                                            {
                                                int dummy = -1;
                                                bool isCorrupt = false, isMsgCorrupted = false;
                                                // Finds the tester's GoodCRC for the partner's
                                                // Accept. Its stop time is where both the PS_RDY
                                                // delay check and the Data_Reset_Complete timing
                                                // start.
                                                PDMessage goodCRCResponse_Req = PDStateMachine.VerifyGoodCRCresponse(tempIterationDetail.msgList, MsgType.Accept, cmdResponseMsg.ActualGlobalIndex, false, out dummy, out isCorrupt, false);
                                                if (goodCRCResponse_Req != null)
                                                {
                                                    // Element 2 of the Data_Reset sequence is taken as
                                                    // the tester's PS_RDY after the VCONN discharge.
                                                    int psReadyAMSIndex = tempAMS_HardReset.ExpAMS.AmsElement[2].ObtainedPDMsgIndex;
                                                    if (psReadyAMSIndex >= 0)
                                                    {
                                                        PDMessage psReadyPdMsg = m_ObjConfHelp.StrmServ.ObjCClinestreamer_PortA.GetMessageFromTotallist(psReadyAMSIndex);
                                                        if (psReadyPdMsg != null && psReadyPdMsg.msgType == MsgType.PS_RDY)
                                                        {
                                                            // A false return leaves objAssertion3 as Incomplete,
                                                            // and the else branch marks the later assertions
                                                            // Incomplete rather than Failed.
                                                            tempValidation = ValidatePsRdyStartTime(goodCRCResponse_Req, psReadyPdMsg, objAssertion3);
                                                            if (tempValidation)
                                                            {
                                                                // Looks for the GoodCRC that answers PS_RDY. The
                                                                // stop time of that GoodCRC is the reference for
                                                                // measuring when VCONN comes back.
                                                                PDMessage psReadyResp = PDStateMachine.VerifyGoodCRCresponse(tempIterationDetail.msgList, MsgType.PS_RDY, psReadyPdMsg.ActualGlobalIndex, true, out dummy, out isMsgCorrupted, false);
                                                                if (psReadyResp != null)
                                                                {
                                                                    double psRdyGoodCrcSrt = psReadyResp.dStopTime;
                                                                    double vConnValidTime = 0.0;
                                                                    // The reapply threshold is vRaReconnect_V plus the
                                                                    // offset GetOffsetValue returns for that limit and
                                                                    // 25.
                                                                    double vConnOffset = uSB4_Helper.GetOffsetValue(PDSpecLimits.vRaReconnect_V, 25);
                                                                    // The VCONN checks run only when the VIF
                                                                    // captive-cable status is NO. For any other status,
                                                                    // assertions 4 and 5 become N/A and the flow goes
                                                                    // straight to the Data_Reset_Complete checks.
                                                                    if (uSB4_Helper.CaptiveCable == Status.NO)
                                                                    {
                                                                        // Overwrites objAssertion3 with the reapply result
                                                                        // and, through the ref argument, returns the time
                                                                        // VCONN crossed the threshold.
                                                                        tempValidation = uSB4_Helper.ValidateVconnReappliedTime(psRdyGoodCrcSrt, objAssertion3, (PDSpecLimits.vRaReconnect_V + vConnOffset), ref vConnValidTime);

                                                                        if (tempValidation)
                                                                        {
                                                                            // Moves the reference to the reapply crossing time,
                                                                            // so the rise time below is measured from the
                                                                            // reapply point and not from the PS_RDY GoodCRC.
                                                                            psRdyGoodCrcSrt = vConnValidTime;
                                                                            //validation of vconn voltage rise check
                                                                            double vOffset = 0.0;
                                                                            // Updates vConnValidTime by reference to the time
                                                                            // VCONN was measured. That time drives
                                                                            // objAssertion4's description and the rise-time
                                                                            // calculation below.
                                                                            tempValidation = uSB4_Helper.ValidateVCONNVoltage(psRdyGoodCrcSrt, objAssertion4, PDSpecLimits.tVconnValid_InSec, PDSpecLimits.VConn_Min_V, true, ref vConnValidTime, ref vOffset);
                                                                            if (!tempValidation)
                                                                            {
                                                                                objAssertion4.UpdateTestResult(TestResult.Passed);
                                                                                objAssertion4.UpdateTestDesc("Vconn voltage measured at " + vConnValidTime.ToString("F4") + " S", -1, false);
                                                                                // Rise time in seconds, converted to milliseconds.
                                                                                // For example, a reference of 2.1000 s and a
                                                                                // measurement at 2.1500 s give 0.05 s, which is 50
                                                                                // ms. That passes when tVconnValid_InSec is at least
                                                                                // 0.05 s, while zero or a negative value always
                                                                                // fails.
                                                                                double timeSt = vConnValidTime - psRdyGoodCrcSrt;
                                                                                timeSt *= 1000;//converting to mS
                                                                                if (timeSt > 0 && timeSt <= PDSpecLimits.tVconnValid_InSec * 1000)
                                                                                {
                                                                                    objAssertion5.UpdateTestDesc("Vconn voltage is reaching to valid range in " + timeSt.ToString("F4") + " mS", -1, false);
                                                                                    objAssertion5.UpdateTestResult(TestResult.Passed);
                                                                                }
                                                                                else
                                                                                {
                                                                                    objAssertion5.UpdateTestDesc("Check the Vconn voltage at " + vConnValidTime.ToString("F4") + " S and confirm failure", -1, false);
                                                                                    objAssertion5.UpdateTestResult(TestResult.Failed);
                                                                                }
                                                                                // The VBUS and completion checks run only after the
                                                                                // rise-time assertion has been written on this path.
                                                                                ValidateData_Reset_Complete(objAssertion7, objAssertion9, objAssertion8, tempIterationDetail, tempAMS_HardReset, tempCmdRspPktParams, cmdResponseMsg, goodCRCResponse_Req);
                                                                            }
                                                                            else
                                                                            {
                                                                                // If the VCONN voltage step does not reach the
                                                                                // rise-time branch, nothing later can be judged, so
                                                                                // all five downstream assertions are failed
                                                                                // together.
                                                                                m_ObjPD2Helper.updatePDTestResult_usingParams(TestResult.Failed, objAssertion5, objAssertion4, objAssertion7, objAssertion8, objAssertion9);
                                                                            }
                                                                        }
                                                                        else
                                                                        {
                                                                            m_ObjPD2Helper.updatePDTestResult_usingParams(TestResult.Failed, objAssertion5, objAssertion4, objAssertion7, objAssertion8, objAssertion9);
                                                                        }
                                                                    }
                                                                    else
                                                                    {
                                                                        // Records why the VCONN checks were skipped by
                                                                        // naming the VIF captive-cable value. N/A then goes
                                                                        // to assertions 4 and 5 only, and the
                                                                        // Data_Reset_Complete checks still run.
                                                                        objAssertion4.UpdateTestDesc(string.Format("VIF field {0} is set to {1}.", USB_PD_Module_C2_Enums.CaptiveCableStatus.DeclaredName(), uSB4_Helper.CaptiveCable.DeclaredName()), -1, false);
                                                                        m_ObjPD2Helper.updatePDTestResult_usingParams(TestResult.N_A, objAssertion4, objAssertion5);
                                                                        ValidateData_Reset_Complete(objAssertion7, objAssertion9, objAssertion8, tempIterationDetail, tempAMS_HardReset, tempCmdRspPktParams, cmdResponseMsg, goodCRCResponse_Req);
                                                                    }
                                                                }
                                                                else
                                                                {
                                                                    // The UUT did not send a GoodCRC for the tester's
                                                                    // PS_RDY, which is a UUT fault, so this branch marks
                                                                    // Failed instead of Incomplete.
                                                                    objAssertion3.UpdateTestDesc(string.Format("UUT failed to respond {0} command", MsgType.GoodCRC.DeclaredName()), -1, false);
                                                                    m_ObjPD2Helper.updatePDTestResult_usingParams(TestResult.Failed, objAssertion3, objAssertion5, objAssertion4, objAssertion7, objAssertion8, objAssertion9);
                                                                }
                                                            }
                                                            else
                                                            {
                                                                // ValidatePsRdyStartTime has already marked
                                                                // objAssertion3 Incomplete, so the remaining
                                                                // assertions follow it as Incomplete.
                                                                m_ObjPD2Helper.updatePDTestResult_usingParams(TestResult.Incomplete, objAssertion4, objAssertion5, objAssertion7, objAssertion8, objAssertion9);
                                                            }
                                                        }
                                                        else
                                                        {
                                                            // When element 2 is missing or is not PS_RDY, the
                                                            // tester did not play its part. Assertion 3 is
                                                            // failed, and the later ones cannot be judged, so
                                                            // they are marked Incomplete.
                                                            objAssertion3.UpdateTestDesc(string.Format("{0} failed to respond {1} command", OriginType.Tester.DeclaredName(), MsgType.PS_RDY.DeclaredName()), -1, false);
                                                            objAssertion3.UpdateTestResult(TestResult.Failed);
                                                            m_ObjPD2Helper.updatePDTestResult_usingParams(TestResult.Incomplete, objAssertion4, objAssertion5, objAssertion7, objAssertion8, objAssertion9);
                                                        }
                                                    }
                                                    else
                                                    {
                                                        objAssertion3.UpdateTestDesc(string.Format("Check the {0} initiated command and confirm the failure", OriginType.Tester.DeclaredName()), -1, false);
                                                        objAssertion3.UpdateTestResult(TestResult.Failed);
                                                        m_ObjPD2Helper.updatePDTestResult_usingParams(TestResult.Incomplete, objAssertion4, objAssertion5, objAssertion7, objAssertion8, objAssertion9);
                                                    }
                                                }
                                                else
                                                {
                                                    // The tester never acknowledged the partner's
                                                    // Accept, so there is no time reference for the
                                                    // PS_RDY and completion checks that follow.
                                                    objAssertion3.UpdateTestDesc(string.Format("{0} failed to respond {1} command for {2} message at protocol index {3}", OriginType.Tester.DeclaredName(), MsgType.GoodCRC.DeclaredName(),
                                                MsgType.Accept.DeclaredName(), cmdResponseMsg.ActualGlobalIndex), -1, false);
                                                    objAssertion3.UpdateTestResult(TestResult.Failed);
                                                    m_ObjPD2Helper.updatePDTestResult_usingParams(TestResult.Incomplete, objAssertion4, objAssertion5, objAssertion7, objAssertion8, objAssertion9);
                                                }
                                            }
                                            else
                                            {
                                                // ValidateDataResetResponse has already written
                                                // objAssertion2, so only the later assertions are
                                                // failed here.
                                                m_ObjPD2Helper.updatePDTestResult_usingParams(TestResult.Failed, objAssertion3, objAssertion4, objAssertion5, objAssertion7, objAssertion8, objAssertion9);
                                            }
                                        }
                                        else
                                        {
                                            // No response followed the tester's Data_Reset, which
                                            // counts against the port partner, so the result is
                                            // Failed.
                                            objAssertion2.UpdateTestDesc(string.Format("{0} failed to respond {1} command", OriginType.Port_Partner.DeclaredName(), tempCmdRspPktParams.msgType.DeclaredName()), -1, false);
                                            m_ObjPD2Helper.updatePDTestResult_usingParams(TestResult.Failed, objAssertion2, objAssertion3, objAssertion4, objAssertion5, objAssertion7, objAssertion8, objAssertion9);
                                        }
                                    }
                                    else
                                    {
                                        // The first element was not a tester-sent Data_Reset. Like
                                        // the index failures below, this is an Incomplete result
                                        // and not a failure of the UUT.
                                        objAssertion2.UpdateTestDesc(string.Format("Check the {0} initiated command and confirm the failure", OriginType.Tester.DeclaredName()), -1, false);
                                        m_ObjPD2Helper.updatePDTestResult_usingParams(TestResult.Incomplete, objAssertion2, objAssertion3, objAssertion4, objAssertion5, objAssertion7, objAssertion8, objAssertion9);
                                    }
                                }
                                else
                                {
                                    objAssertion2.UpdateTestDesc("Check the AMS index and check ID", -1, false);
                                    m_ObjPD2Helper.updatePDTestResult_usingParams(TestResult.Incomplete, objAssertion2, objAssertion3, objAssertion4, objAssertion5, objAssertion7, objAssertion8, objAssertion9);
                                }
                            }
                            else
                            {
                                objAssertion2.UpdateTestDesc("Check the AMS index and check ID", -1, false);
                                m_ObjPD2Helper.updatePDTestResult_usingParams(TestResult.Incomplete, objAssertion2, objAssertion3, objAssertion4, objAssertion5, objAssertion7, objAssertion8, objAssertion9);
                            }
                        }
                        else
                        {
                            objAssertion2.UpdateTestDesc(string.Format("{0} failed to respond {1} command", OriginType.Port_Partner.DeclaredName(), MsgType.Data_Reset.DeclaredName()), -1, false);
                            m_ObjPD2Helper.updatePDTestResult_usingParams(TestResult.Failed, objAssertion2, objAssertion3, objAssertion4, objAssertion5, objAssertion7, objAssertion8, objAssertion9);
                        }
                    }
                    else
                    {
                        objAssertion2.UpdateTestDesc("Check the AMS index and check ID", -1, false);
                        m_ObjPD2Helper.updatePDTestResult_usingParams(TestResult.Incomplete, objAssertion2, objAssertion3, objAssertion4, objAssertion5, objAssertion7, objAssertion8, objAssertion9);
                    }
                }
                else
                {
                    // If the VCONN swap stage did not pass, every later assertion takes on its
                    // result, so the report shows one consistent outcome for the condition.
                    objAssertion2.UpdateTestResult(objAssertion1.TestResult);
                    objAssertion3.UpdateTestResult(objAssertion1.TestResult);
                    objAssertion4.UpdateTestResult(objAssertion1.TestResult);
                    objAssertion5.UpdateTestResult(objAssertion1.TestResult);
                    objAssertion7.UpdateTestResult(objAssertion1.TestResult);
                    objAssertion8.UpdateTestResult(objAssertion1.TestResult);
                    objAssertion9.UpdateTestResult(objAssertion1.TestResult);
                }
                // All eight assertions are attached in a fixed order on every path that reaches
                // this point, including the early-exit paths that only set descriptions and
                // results.
                m_ObjPD2Helper.AddTestResult(valTestResult, objAssertion1);
                m_ObjPD2Helper.AddTestResult(valTestResult, objAssertion2);
                m_ObjPD2Helper.AddTestResult(valTestResult, objAssertion3);
                m_ObjPD2Helper.AddTestResult(valTestResult, objAssertion4);
                m_ObjPD2Helper.AddTestResult(valTestResult, objAssertion5);
                m_ObjPD2Helper.AddTestResult(valTestResult, objAssertion7);
                m_ObjPD2Helper.AddTestResult(valTestResult, objAssertion8);
                m_ObjPD2Helper.AddTestResult(valTestResult, objAssertion9);
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
        }

        /// <summary>
        /// validation of PS_RDY_start time with in specified time s
        /// </summary>
        /// <param name="acceptMsgGoodCRC"></param>
        /// <param name="psrdyPDMsg"></param>
        /// <param name="psrdyVconnReappliedTestResult"></param>
        /// <returns></returns>
        private bool ValidatePsRdyStartTime(PDMessage acceptMsgGoodCRC, PDMessage psrdyPDMsg, PDTestResult psrdyVconnReappliedTestResult)
        {
            bool tempValidation = false;
            try
            {
                double idleStartTime = acceptMsgGoodCRC.dStopTime;
                double idleSpTime = psrdyPDMsg.dStartTime;

                // A PS_RDY that starts before the GoodCRC ends gives a negative difference, which
                // always takes the Incomplete branch.
                double timeDif = idleSpTime - idleStartTime;
                if (timeDif > PDSpecLimits.tVconnzero_Max_InSec)
                {
                    psrdyVconnReappliedTestResult.UpdateTestResult(TestResult.Passed);
                    psrdyVconnReappliedTestResult.UpdateTestDesc(string.Format("{0} message initiated after {1}s from {2} {3} recieved at protocol index {4}", psrdyPDMsg.msgType.DeclaredName(),
                        timeDif, MsgType.Accept.DeclaredName(), MsgType.GoodCRC.DeclaredName(), psrdyPDMsg.ActualGlobalIndex), -1, false);
                    tempValidation = true;
                }
                else
                {
                    // A PS_RDY that comes too early is marked Incomplete, not Failed, and the
                    // returned false makes the caller mark the later assertions Incomplete as
                    // well.
                    psrdyVconnReappliedTestResult.UpdateTestResult(TestResult.Incomplete);
                    psrdyVconnReappliedTestResult.UpdateTestDesc(string.Format("{0} message initiated after {1}s from {2} {3} recieved at protocol index {4}", psrdyPDMsg.msgType.DeclaredName(),
                       timeDif, MsgType.Accept.DeclaredName(), MsgType.GoodCRC.DeclaredName(), psrdyPDMsg.ActualGlobalIndex), -1, false);
                }
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
            return tempValidation;
        }

        /// <summary>
        /// validation of complete of data reset
        /// </summary>
        /// <param name="objAssertion7"></param>
        /// <param name="objAssertion9"></param>
        /// <param name="objAssertion8"></param>
        /// <param name="objCurrentIterationDetail"></param>
        /// <param name="curAMS"></param>
        /// <param name="dataResetPdMsg"></param>
        /// <param name="dataResetRespPdMsg"></param>
        /// <param name="acceptMsgGoodCRC"></param>
        private void ValidateData_Reset_Complete(PDTestResult objAssertion7, PDTestResult objAssertion9, PDTestResult objAssertion8,
            CurrentIterationDetails objCurrentIterationDetail, AtomicMessageSequence curAMS, PDMessage dataResetPdMsg, PDMessage dataResetRespPdMsg, PDMessage acceptMsgGoodCRC)
        {
            try
            {
                // Element 3 is the expected Data_Reset_Complete. A negative index means no
                // captured message matched, and the else branch fails assertions 7 to 9.
                int dataRestCompleteAMSIndex = curAMS.ExpAMS.AmsElement[3].ObtainedPDMsgIndex;
                if (dataRestCompleteAMSIndex >= 0)
                {
                    PDMessage dataRestCompltMsg = m_ObjConfHelp.StrmServ.ObjCClinestreamer_PortA.GetMessageFromTotallist(dataRestCompleteAMSIndex);
                    if (dataRestCompltMsg != null && dataRestCompltMsg.msgType == MsgType.Data_Reset_Complete)
                    {
                        int index;
                        bool isMasked;
                        // The GoodCRC for Data_Reset_Complete ends the last VBUS window. Without
                        // it, the third sample has no end point, so the checks are marked
                        // Incomplete.
                        PDMessage dataReserCompResp = PDStateMachine.VerifyGoodCRCresponse(objCurrentIterationDetail.msgList, MsgType.Data_Reset_Complete, dataRestCompltMsg.ActualGlobalIndex, false, out index, out isMasked, false);
                        if (dataReserCompResp != null)
                        {
                            // The first window runs from the start of the Data_Reset to the start
                            // of its response. Each ValidateVbusVoltage call gets the message that
                            // opens its window plus that window's length.
                            double tempTimeOutVal = dataResetRespPdMsg.dStartTime - dataResetPdMsg.dStartTime;
                            double vBusVal = uSB4_Helper.ValidateVbusVoltage(dataResetPdMsg, tempTimeOutVal, true);
                            // The second window covers the gap from the end of the response to the
                            // start of Data_Reset_Complete.
                            tempTimeOutVal = dataRestCompltMsg.dStartTime - dataResetRespPdMsg.dStopTime;
                            double vBusVal_1 = uSB4_Helper.ValidateVbusVoltage(dataResetRespPdMsg, tempTimeOutVal, true);
                            // The third window runs from the end of Data_Reset_Complete to the end
                            // of its GoodCRC.
                            tempTimeOutVal = dataReserCompResp.dStopTime - dataRestCompltMsg.dStopTime;
                            double vBusVal_2 = uSB4_Helper.ValidateVbusVoltage(dataRestCompltMsg, tempTimeOutVal, true);

                            // All three samples must lie within vSafe5V_Min to vSafe5V_Max,
                            // inclusive. One sample outside the range fails the unchanged-VBUS
                            // assertion.
                            if (((vBusVal >= PDSpecLimits.vSafe5V_Min) && (vBusVal <= PDSpecLimits.vSafe5V_Max)) &&
                                ((vBusVal_1 >= PDSpecLimits.vSafe5V_Min) && (vBusVal_1 <= PDSpecLimits.vSafe5V_Max)) &&
                                ((vBusVal_2 >= PDSpecLimits.vSafe5V_Min) && (vBusVal_2 <= PDSpecLimits.vSafe5V_Max)))
                            {
                                // The average is only for the description. For example, 5.02 V,
                                // 5.05 V and 4.99 V give 5.02 V. The pass decision comes from the
                                // range check above, not from this average.
                                double vBusAvg = (vBusVal + vBusVal_1 + vBusVal_2) / 3;
                                //validation of complete check
                                objAssertion7.UpdateTestDesc(string.Format("VBUS is not changed and it is in valid range throughout the {0} process. Obtained voltage is {1}V", MsgType.Data_Reset.DeclaredName(), vBusAvg.ToString("F4")), -1, false);
                                objAssertion7.UpdateTestResult(TestResult.Passed);
                                bool completeStatus = false;
                                //time validation
                                completeStatus = uSB4_Helper.ValDataResetCompleteRespTime(acceptMsgGoodCRC, dataRestCompltMsg, objAssertion8, PDSpecLimits.tDataResetFail_Max_InSec);
                                if (completeStatus)
                                {
                                    //validating Device Discovery checking part

                                    if (uSB4_Helper.USB4_Supported == Status.YES)
                                    {
                                        // Searches for the Discover Identity exchange from this
                                        // sequence's AmsIndex onward in the condition's sequence
                                        // list.
                                        uSB4_Helper.ValidateVDMMessage(objCurrentIterationDetail, curAMS.AmsIndex, objCurrentIterationDetail.iSPAmsList, objAssertion9, SOP_TYPE.SOP);
                                    }
                                    else if (uSB4_Helper.USB4_Supported == Status.NO)
                                    {
                                        objAssertion9.UpdateTestResult(TestResult.Passed);
                                    }
                                    else
                                    {
                                        objAssertion9.UpdateTestResult(TestResult.Failed);
                                        objAssertion9.UpdateTestDesc("didn't found VIF USB4_Supported value.Please check the VIF conform the failure", -1, false);
                                    }
                                }
                                else
                                {
                                    // If the completion came too late, the discovery check is not
                                    // run, and the timing failure shows up in objAssertion9's
                                    // description.
                                    objAssertion9.UpdateTestResult(TestResult.Failed);
                                    objAssertion9.UpdateTestDesc(string.Format("{0} didn't complete {1} within the {2}max sec", OriginType.Port_Partner.DeclaredName(), MsgType.Data_Reset_Complete.DeclaredName(), PDSpecLimits.tDataResetFail_Max_InSec), -1, false);
                                }
                            }
                            else
                            {
                                // Out-of-range VBUS fails both the unchanged-VBUS assertion and
                                // the discovery assertion, because the completion time and
                                // discovery checks are never reached.
                                objAssertion7.UpdateTestDesc(string.Format("VBUS changed and it is not in valid range throughout the data_reset process"), -1, false);
                                objAssertion7.UpdateTestResult(TestResult.Failed);
                                objAssertion9.UpdateTestDesc(string.Format("VBUS changed the throughout {0} process", MsgType.Data_Reset_Complete.DeclaredName()), -1, false);
                                objAssertion9.UpdateTestResult(TestResult.Failed);
                            }
                        }
                        else
                        {
                            objAssertion7.UpdateTestDesc(string.Format("{0} failed to  respond {1} command", OriginType.Tester.DeclaredName(), MsgType.GoodCRC.DeclaredName()), -1, false);
                            m_ObjPD2Helper.updatePDTestResult_usingParams(TestResult.Incomplete, objAssertion7, objAssertion8, objAssertion9);
                        }
                    }
                    else
                    {
                        // A message is present at element 3, but its type is not
                        // Data_Reset_Complete. The description names the type that was actually
                        // received.
                        objAssertion7.UpdateTestDesc(string.Format("{0} respond {1} command", OriginType.Port_Partner.DeclaredName(), dataRestCompltMsg.msgType.DeclaredName()), -1, false);
                        m_ObjPD2Helper.updatePDTestResult_usingParams(TestResult.Failed, objAssertion7, objAssertion8, objAssertion9);
                    }
                }
                else
                {
                    objAssertion7.UpdateTestDesc(string.Format("{0} failed to respond {1} command", OriginType.Port_Partner.DeclaredName(), MsgType.Data_Reset_Complete.DeclaredName()), -1, false);
                    m_ObjPD2Helper.updatePDTestResult_usingParams(TestResult.Failed, objAssertion7, objAssertion8, objAssertion9);
                }
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
        }


    }
}
