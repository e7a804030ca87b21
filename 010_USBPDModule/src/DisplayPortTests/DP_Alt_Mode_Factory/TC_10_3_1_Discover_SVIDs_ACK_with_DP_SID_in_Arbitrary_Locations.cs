/*
 * Judges captured port A USB PD traffic once per supported PD mode, checking the position of the
 * DP SVID (0xFF01) in the UUT's Discover SVIDs reply and the Discover Modes exchange that follows.
 * PreConfigure accepts only DisplayPort source devices with UFP_D sender capability, and Configure
 * defers to the base class. Validate chains the timing, contract, Discover Identity, Discover
 * SVIDs and Discover Modes checks, each search starting at the AMS where the previous one ended.
 * The GoodCRC that closes the SVIDs exchange is kept as endMsg and handed to
 * ValidateDiscoverModeMsgTimer, which bounds the gap before the Discover Modes message.
 */
using System;
using System.Collections.Generic;
using SelvaDex;
using TestCaseHelper;
using USB_PDModule.USBPD_Rev2;
using NorveVo.AMS_validation;
using AppFrameWork;

namespace USB_PDModule.DisplayPortTests.DP_Alt_Mode_Factory
{
    class TC_10_3_1_Discover_SVIDs_ACK_with_DP_SID_in_Arbitrary_Locations : DPAltModeTestCases
    {
        public TC_10_3_1_Discover_SVIDs_ACK_with_DP_SID_in_Arbitrary_Locations(TestCaseDetails objTestCaseDetails, USBPDConfigHelper objConfigHelper, PDValidationHelper objValHelper, PD_TesterCommCfg objCommonConfi)
            : base(objTestCaseDetails, objConfigHelper, objValHelper, objCommonConfi)
        {
        }

        /// <summary>
        /// Calls the base PreConfigure only for a Source or SourceOrSink device with SOP DP
        /// capability UFP_D_sender or Both. Otherwise it records Neutral with the reason and
        /// returns false, which is also the result after a logged exception.
        /// </summary>
        public override bool PreConfigure()
        {
            bool retVal = false;
            try
            {
                ObjValHelp.GetApplicableVIFFields(out DP_Alt_Mode_Device_Type eTIC_DP_Alt_Mode_Device_Type, out SOP_DP_Capability eTIC_SOP_DP_Capability, out DPAM_Version eTIC_DP_DPAM_Version);

                // This logic has to be kept for all test cases in DP Alt Mode Chapter.
                if (eTIC_DP_Alt_Mode_Device_Type == DP_Alt_Mode_Device_Type.Source || eTIC_DP_Alt_Mode_Device_Type == DP_Alt_Mode_Device_Type.SourceOrSink)
                {
                    if (eTIC_SOP_DP_Capability == SOP_DP_Capability.UFP_D_sender || eTIC_SOP_DP_Capability == SOP_DP_Capability.Both)
                    {
                        retVal = base.PreConfigure();
                    }
                    else
                    {
                        ObjTestResults.UpdateTestResult(TestResult.Neutral);
                        ObjTestResults.UpdateTestDesc($"This test case is not applicable for DP_Capability - {eTIC_SOP_DP_Capability.DeclaredName()} ");
                    }
                }
                else
                {
                    ObjTestResults.UpdateTestResult(TestResult.Neutral);
                    ObjTestResults.UpdateTestDesc($"This test case is not applicable for DP_Alt_Mode_Device_Type - {eTIC_DP_Alt_Mode_Device_Type.DeclaredName()} ");
                }
            }
            catch (Exception e) { PDValidationHelper.LogExceptionIntoDebugLogger(e); }
            return retVal;
        }

        /// <summary>
        /// Leaves configuration to the base class; exceptions are logged and returned as false.
        /// </summary>
        public override bool Configure()
        {
            bool retVal = false;
            try
            {
                retVal = base.Configure();
            }
            catch (Exception e)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(e);
            }
            return retVal;
        }

        /// <summary>
        /// Returns r1 with one "PD3 Mode" group per mode; an exception is logged and ends the loop,
        /// keeping only the groups already added.
        /// </summary>
        public override PDTestResult Validate()
        {
            PDTestResult r1 = new PDTestResult("DPAM2_1_Entry_with_C_to_C_non_emarked_cable");
            try
            {
                base.Validate();
                Dictionary<int, PDModeDetails> dictPD3Mode = ObjValHelp.m_SupportedPDModes_Details.DictPDModeIndex;

                for (int j = 0; j < dictPD3Mode.Count; j++)
                {
                    PDTestResult r2 = new PDTestResult("PD3 Mode");
                    PDTestResult r3 = new PDTestResult("tVBUSOn and tFirstSourceCap check");
                    PDTestResult r4 = new PDTestResult($"{MsgType.GoodCRC.DeclaredName()} message is received from the {OriginType.Tester.DeclaredName()} before the {SOP_TYPE.SOP.DeclaredName()} {VDM_CMD.Discover_Identity.DeclaredName()} check");
                    PDTestResult r5 = new PDTestResult($"Explicit PD Contract check");
                    PDTestResult r6 = new PDTestResult($"{SOP_TYPE.SOP.DeclaredName()} {VDM_CMD.Discover_Identity.DeclaredName()} check");
                    PDTestResult r7 = new PDTestResult($"{SOP_TYPE.SOP.DeclaredName()} {VDM_CMD.Discover_SVIDs.DeclaredName()} check");
                    PDTestResult r8 = new PDTestResult($"{SOP_TYPE.SOP.DeclaredName()} {VDM_CMD.Discover_Modes.DeclaredName()} check");
                    List<AtomicMessageSequence> lstOfAMS_PortA = ObjTstrUtil.StrmServ.GetAMSList_PortA;
                    List<PDMessage> totalMsgList = ObjTstrUtil.StrmServ.ObjCClinestreamer_PortA.TotalmsgList;
                    int staInd = -1;
                    int sopInd = -1;
                    int portA = 0;

                    // Locates mode j's AMS window and power-up packet indices in the capture so
                    // every later search stays within that mode.
                    ObjValHelp.m_SupportedPDModes_Details.GetAMSStSpInd(j, out staInd, out sopInd, lstOfAMS_PortA);
                    ObjValHelp.m_SupportedPDModes_Details.GetAssertionPacketStSpInd(j, out int rVBusOnInd, out int uFirstSourceCapInd, totalMsgList);
                    CurrentIterationDetails objCurrIterDetail = new CurrentIterationDetails(totalMsgList, rVBusOnInd, uFirstSourceCapInd, lstOfAMS_PortA, staInd, sopInd);

                    ObjValHelp.Validate_tVBUSON_tFirstSourceCap(r3, totalMsgList, rVBusOnInd, uFirstSourceCapInd);
                    ObjValHelp.ValidateDFPUUTSop1DiscIdAms(r4, totalMsgList, staInd, sopInd, portA, rVBusOnInd, uFirstSourceCapInd);

                    // The contract check gates the Discover Identity, SVIDs and Modes checks; r3
                    // and r4 are evaluated regardless.
                    bool bRetVal = ObjValHelp.Initial_UUT_PDC_Check(r5, portA, objCurrIterDetail.iStAmsList, objCurrIterDetail.iSPAmsList, out AtomicMessageSequence amsSeq);

                    if (bRetVal == true)
                    {
                        PDMessage rfmsg = null;
                        AtomicMessageSequence discIdAmsSeq = null;
                        bRetVal = ObjValHelp.Validate_Alt_Mode_Sequence(r6, totalMsgList, portA, objCurrIterDetail.iStAmsList, objCurrIterDetail.iSPAmsList, AMSName.Discover_Identity_Initiator, VDM_CMD.Discover_Identity, VDM_CMD_Type.INITIATOR, ref rfmsg, ref discIdAmsSeq);

                        if (bRetVal == true)
                        {
                            PDMessage pdmsg;
                            int nDiscIdInd = discIdAmsSeq.ExpAMS.AmsElement[0].ObtainedPDMsgIndex;
                            pdmsg = objCurrIterDetail.msgList[nDiscIdInd];

                            // This call can update r6; the chain continues to Discover SVIDs
                            // whatever bErrorPresense holds.
                            SOPP_DPAM_Version eDPAM_version = ObjValHelp.Get_DPAM_Version_from_DiscoverID_SVID(pdmsg, r6, out bool bErrorPresense);
                            PDMessage rfmsg1 = null;
                            AtomicMessageSequence discSvidAmsSeq = null;
                            PDMessage endMsg = null;
                            // Starting at discIdAmsSeq.AmsIndex requires the SVIDs exchange to
                            // follow Discover Identity.
                            bRetVal = ObjValHelp.Validate_Alt_Mode_Sequence(r7, totalMsgList, portA, discIdAmsSeq.AmsIndex, objCurrIterDetail.iSPAmsList, AMSName.Discover_SVIDs_Initiator, VDM_CMD.Discover_SVIDs, VDM_CMD_Type.INITIATOR, ref rfmsg1, ref discSvidAmsSeq);
                            if (bRetVal == true)
                            {
                                // Reads the GoodCRC index of the second AMS element. When it is
                                // negative, endMsg stays null, which later makes
                                // ValidateDiscoverModeMsgTimer skip its timing check.
                                int msgIndex = discSvidAmsSeq.ExpAMS.AmsElement[1].GoodCRCInd;
                                if (msgIndex < 0)
                                {
                                    r7.UpdateTestDesc($"[{TestResult.Pass.DeclaredName()}] {OriginType.Tester.DeclaredName()} failed to send {MsgType.GoodCRC.DeclaredName()} for {VDM_CMD.Discover_SVIDs.DeclaredName()}{VDM_CMD_Type.INITIATOR.DeclaredName()}. {UsbPDHelper.PacketDesc} {discSvidAmsSeq.GlobalSpIndex}");
                                    r7.UpdateTestResult(TestResult.Pass);
                                }
                                else
                                {
                                    // endMsg is the GoodCRC message itself; T_Transmit_Validation
                                    // receives both it and the SVIDs message in rfmsg1.
                                    endMsg = ObjTstrUtil.StrmServ.ObjCClinestreamer_PortA.TotalmsgList[msgIndex];
                                    ObjValHelp.T_Transmit_Validation(r7, rfmsg1, endMsg);
                                }

                                // Returns the position of 0xFF01 within the SVIDs carried by
                                // rfmsg1.
                                int nParamPassIndex = ObjValHelp.GetParameterPassedSVIDIndex(rfmsg1, 0xFF01);
                                // The first mode requires DP_SID at position 1 and the second at
                                // position 2. For example, j=1 with the SID at 1 marks r7 Fail,
                                // and any j of 2 or more always fails.
                                if ((j == 0 && nParamPassIndex == 1) || (j == 1 && nParamPassIndex == 2))
                                {
                                    // Searches after the SVIDs AMS for Discover Modes addressed to
                                    // 0xFF01, replacing pdmsg and amsSeq with the matched message
                                    // and sequence.
                                    bRetVal = ObjValHelp.ValidateDiscoverModeForGivenSVID(r8, rfmsg1, objCurrIterDetail, discSvidAmsSeq.AmsIndex, objCurrIterDetail.iSPAmsList, out pdmsg, out amsSeq, iSVIDVal: 0xFF01);
                                    if (bRetVal)
                                    {
                                        // Runs before the field check and uses the same r8; a null
                                        // endMsg makes it do nothing.
                                        ValidateDiscoverModeMsgTimer(r8, totalMsgList, amsSeq, endMsg);
                                        // Unlike the Enter Mode test, DpamVersion accepts the
                                        // fixed values 0 and 1 instead of the version read from
                                        // Discover Identity; UfpdPinAssignment ORs C, D and E into
                                        // one entry.
                                        VDMFieldsDataModel vdmFields = new VDMFieldsDataModel { PortCapability = new List<int>() { (int)USB_PortCapability.DFP_D_UFP_D_SUPPORTED }, DpSignal = new List<int>() { (int)FEATURE.SUPPORTED }, RecepIndication = new List<int>() { (int)FEATURE.SUPPORTED }, USB2_Signaling = new List<int>() { (int)FEATURE.SUPPORTED }, DfpdPinAssignment = new List<int>() { (int)PinAssignment.NONE }, UfpdPinAssignment = new List<int>() { (int)PinAssignment.C | (int)PinAssignment.D | (int)PinAssignment.E }, DpamVersion = new List<int>() { 0, 1 }};

                                        vdmFields.isDiscMode = true;
                                        ObjValHelp.Validate_Tester_SOP_Discover_Mode_Configuration(r8, pdmsg, vdmFields, true);

                                    }
                                }
                                else
                                {
                                    r7.UpdateTestResult(TestResult.Fail);
                                    r7.UpdateTestDesc($"[{TestResult.Fail.DeclaredName()}] {OriginType.UUT.DeclaredName()} failed to set the DP_SID (0xFF01) in {VDM_CMD.Discover_SVIDs.DeclaredName()} ACK PD Message.{UsbPDHelper.PacketDesc}{rfmsg1?.ActualGlobalIndex}");
                                }
                            }

                        }
                    }

                    // All six checks are attached every iteration, including those the chain never
                    // reached.
                    ObjValHelp.AddTestResult(r2, r3);
                    ObjValHelp.AddTestResult(r2, r4);
                    ObjValHelp.AddTestResult(r2, r5);
                    ObjValHelp.AddTestResult(r2, r6);
                    ObjValHelp.AddTestResult(r2, r7);
                    ObjValHelp.AddTestResult(r2, r8);
                    r1.AddTest(r2);
                }
            }
            catch (Exception e)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(e);
            }
            return r1;
        }


        /// <summary>
        /// Bounds the time from the end of the reference GoodCRC to the start of the first Discover
        /// Modes message. It returns without recording anything when either input is null, no
        /// message is matched, or that message is not Discover_Modes.
        /// </summary>
        void ValidateDiscoverModeMsgTimer(PDTestResult valTestResult, List<PDMessage> totalMsgList, AtomicMessageSequence discModeAmsSeq, PDMessage goodCRCMsg)
        {
            try
            {
                if (discModeAmsSeq != null && goodCRCMsg != null)
                {
                    // Element 0 is the first message of the Discover Modes AMS, and a negative
                    // index means nothing was matched.
                    int nDiscModeInddex = discModeAmsSeq.ExpAMS.AmsElement[0].ObtainedPDMsgIndex;
                    if (nDiscModeInddex < 0)
                        return;
                    PDMessage discModemsg = totalMsgList[nDiscModeInddex];
                    if (discModemsg != null && discModemsg.vdmCmd == VDM_CMD.Discover_Modes)
                    {
                        // The start-minus-stop difference is divided by PDSpecLimits.Thousand
                        // before the 0 to 100 range check; for example, a raw difference of 45000
                        // is checked as 45, and a negative gap falls below the range.
                        double diff = (discModemsg.dStartTime - goodCRCMsg.dStopTime);
                        ObjValHelp.ValidateTimeDiff(valTestResult, 0d, 100d, diff / PDSpecLimits.Thousand, true);
                    }
                }
            }
            catch (Exception e)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(e);
            }
        }
    }
}
