/*
 * Judges captured port A USB PD traffic once per supported PD mode, and fails the mode when the
 * UUT answers the SOP Enter Mode request with an ACK. PreConfigure limits the test to DisplayPort
 * source devices with UFP_D sender capability, and Configure defers to the base class. Validate
 * runs a fixed chain of checks: power-up timing, explicit contract, Discover Identity, Discover
 * SVIDs, Discover Modes, Enter Mode and DP Status. From the contract check onward, each step runs
 * only when the previous one returned true. Each search starts at the AMS index stored in the
 * shared CurrentIterationDetails, which earlier steps move forward, so ValidateEnterModeSequence
 * must run before ValidateDPStatusAMS.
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
    /// <summary>
    /// Inherits the result objects and helper accessors (ObjValHelp, ObjTstrUtil, ObjTestResults)
    /// from DPAltModeTestCases and adds only the Enter Mode and DP Status checks below.
    /// </summary>
    class TC_10_3_11_Enter_Mode_Sequence_Fails_Enter_Mode_ACK_Response_Not_Sent : DPAltModeTestCases
    {
        public TC_10_3_11_Enter_Mode_Sequence_Fails_Enter_Mode_ACK_Response_Not_Sent(TestCaseDetails objTestCaseDetails, USBPDConfigHelper objConfigHelper, PDValidationHelper objValHelper, PD_TesterCommCfg objCommonConfi)
            : base(objTestCaseDetails, objConfigHelper, objValHelper, objCommonConfi)
        {
        }

        /// <summary>
        /// Calls the base PreConfigure only for a Source or SourceOrSink device whose SOP DP
        /// capability is UFP_D_sender or Both. Otherwise it records Neutral with the rejecting VIF
        /// value and returns false, which is also what a logged exception returns.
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
        /// Leaves configuration to the base class; an exception is logged and turned into a false
        /// return instead of propagating.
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
        /// Builds one result tree rooted at r1 with one "PD3 Mode" child per supported mode. An
        /// exception is logged and r1 is returned holding only the iterations completed before it.
        /// </summary>
        public override PDTestResult Validate()
        {
            PDTestResult r1 = new PDTestResult("DPAM2_1_Entry_with_C_to_C_non_emarked_cable");
            try
            {
                base.Validate();
                Dictionary<int, PDModeDetails> dictPD3Mode = ObjValHelp.m_SupportedPDModes_Details.DictPDModeIndex;

                // j runs from 0 to Count-1 and is passed to the lookups as the mode position, so
                // every iteration reads its own slice of the same capture.
                for (int j = 0; j < dictPD3Mode.Count; j++)
                {
                    // r2 only groups r3 to r10 for this mode; r2 gets its own description only on
                    // the branch where Get_DPAM_Version_from_DiscoverID_SVID reports no error.
                    PDTestResult r2 = new PDTestResult("PD3 Mode");
                    PDTestResult r3 = new PDTestResult("tVBUSOn and tFirstSourceCap check");
                    PDTestResult r4 = new PDTestResult($"{MsgType.GoodCRC.DeclaredName()} message is received from the {OriginType.Tester.DeclaredName()} before the {SOP_TYPE.SOP.DeclaredName()} {VDM_CMD.Discover_Identity.DeclaredName()} check");
                    PDTestResult r5 = new PDTestResult($"Explicit PD Contract check");
                    PDTestResult r6 = new PDTestResult($"{SOP_TYPE.SOP.DeclaredName()} {VDM_CMD.Discover_Identity.DeclaredName()} check");
                    PDTestResult r7 = new PDTestResult($"{SOP_TYPE.SOP.DeclaredName()} {VDM_CMD.Discover_SVIDs.DeclaredName()} check");
                    PDTestResult r8 = new PDTestResult($"{SOP_TYPE.SOP.DeclaredName()} {VDM_CMD.Discover_Modes.DeclaredName()} check");
                    PDTestResult r9 = new PDTestResult($"{SOP_TYPE.SOP.DeclaredName()} {VDM_CMD.Enter_Mode.DeclaredName()} check");
                    PDTestResult r10 = new PDTestResult($"{SOP_TYPE.SOP.DeclaredName()} {VDM_CMD.DP_Status.DeclaredName()} check");
                    List<AtomicMessageSequence> lstOfAMS_PortA = ObjTstrUtil.StrmServ.GetAMSList_PortA;
                    List<PDMessage> totalMsgList = ObjTstrUtil.StrmServ.ObjCClinestreamer_PortA.TotalmsgList;
                    // Both start at -1 and are overwritten by GetAMSStSpInd before use.
                    int staInd = -1;
                    int sopInd = -1;
                    // Zero is passed as the occurrence argument to every helper that looks up an
                    // AMS or message.
                    int portA = 0;

                    // Finds the AMS window for mode j in the port A AMS list, then the VBUS-on and
                    // first source capabilities packet indices in the message list;
                    // CurrentIterationDetails bundles both so later helpers search the same range.
                    ObjValHelp.m_SupportedPDModes_Details.GetAMSStSpInd(j, out staInd, out sopInd, lstOfAMS_PortA);
                    ObjValHelp.m_SupportedPDModes_Details.GetAssertionPacketStSpInd(j, out int rVBusOnInd, out int uFirstSourceCapInd, totalMsgList);
                    CurrentIterationDetails objCurrIterDetail = new CurrentIterationDetails(totalMsgList, rVBusOnInd, uFirstSourceCapInd, lstOfAMS_PortA, staInd, sopInd);

                    // The timing and GoodCRC checks run on every iteration regardless of outcome,
                    // and r4 is limited to the staInd to sopInd window.
                    ObjValHelp.Validate_tVBUSON_tFirstSourceCap(r3, totalMsgList, rVBusOnInd, uFirstSourceCapInd);
                    ObjValHelp.ValidateDFPUUTSop1DiscIdAms(r4, totalMsgList, staInd, sopInd, portA, rVBusOnInd, uFirstSourceCapInd);
                    // This contract check gates everything after it; when it fails, r6 to r10 are
                    // still attached in their initial state.
                    bool bRetVal = ObjValHelp.Initial_UUT_PDC_Check(r5, portA, objCurrIterDetail.iStAmsList, objCurrIterDetail.iSPAmsList, out AtomicMessageSequence amsSeq);

                    if (bRetVal == true)
                    {
                            PDMessage rfmsg = null;
                            AtomicMessageSequence discIdAmsSeq = null;
                            // Searches iStAmsList..iSPAmsList for a Discover Identity initiator
                            // AMS and returns the matched message and sequence through the ref
                            // arguments.
                            bRetVal = ObjValHelp.Validate_Alt_Mode_Sequence(r6, totalMsgList, portA, objCurrIterDetail.iStAmsList, objCurrIterDetail.iSPAmsList, AMSName.Discover_Identity_Initiator, VDM_CMD.Discover_Identity, VDM_CMD_Type.INITIATOR, ref rfmsg, ref discIdAmsSeq);

                            if (bRetVal == true)
                            {
                                PDMessage pdmsg;
                                // ObtainedPDMsgIndex of the first AMS element indexes into the
                                // same message list, which gives the Discover Identity message
                                // that the DPAM version is read from.
                                int nDiscIdInd = discIdAmsSeq.ExpAMS.AmsElement[0].ObtainedPDMsgIndex;
                                pdmsg = objCurrIterDetail.msgList[nDiscIdInd];

                                // Only a true bErrorPresense continues to Discover SVIDs; false
                                // marks r6 Pass and ends this iteration's chain.
                                SOPP_DPAM_Version eDPAM_version = ObjValHelp.Get_DPAM_Version_from_DiscoverID_SVID(pdmsg, r6, out bool bErrorPresense);

                                if (bErrorPresense)
                                {
                                    PDMessage rfmsg1 = null;
                                    AtomicMessageSequence discSvidAmsSeq = null;
                                    // Starting at discIdAmsSeq.AmsIndex means Discover SVIDs is
                                    // accepted only after the Discover Identity AMS.
                                    bRetVal = ObjValHelp.Validate_Alt_Mode_Sequence(r7, totalMsgList, portA, discIdAmsSeq.AmsIndex, objCurrIterDetail.iSPAmsList, AMSName.Discover_SVIDs_Initiator, VDM_CMD.Discover_SVIDs, VDM_CMD_Type.INITIATOR, ref rfmsg1, ref discSvidAmsSeq);
                                    if (bRetVal == true)
                                    {
                                        // When the DP SVID is missing from the SVIDs message, this
                                        // iteration records nothing beyond r7.
                                        bool bDp_SidMatch = ObjValHelp.Is_DP_SVID_Available(rfmsg1);
                                        if (bDp_SidMatch)
                                        {

                                            // Each list holds the values accepted for that
                                            // Discover Modes field. UfpdPinAssignment is the
                                            // bitwise OR of C, D and E stored as one entry, and
                                            // DpamVersion is the version read from Discover
                                            // Identity.
                                            VDMFieldsDataModel vdmFields = new VDMFieldsDataModel {PortCapability = new List<int>() { (int)USB_PortCapability.DFP_D_UFP_D_SUPPORTED },
                                                                                                    DpSignal = new List<int>() { (int)FEATURE.SUPPORTED },
                                                                                                    RecepIndication = new List<int>() { (int)FEATURE.SUPPORTED },
                                                                                                    USB2_Signaling = new List<int>() { (int)FEATURE.SUPPORTED },
                                                                                                    DfpdPinAssignment = new List<int>() { (int)PinAssignment.NONE },
                                                                                                    UfpdPinAssignment = new List<int>() { (int)PinAssignment.C | (int)PinAssignment.D | (int)PinAssignment.E },
                                                                                                    DpamVersion = new List<int>() {(int)eDPAM_version} };
                                            vdmFields.isDiscMode = true;

                                            // Writing to the shared details moves the search
                                            // start, so Discover Modes, Enter Mode and DP Status
                                            // all look only after the SVIDs AMS.
                                            objCurrIterDetail.iStAmsList = discSvidAmsSeq.AmsIndex;
                                            bRetVal = ObjValHelp.Validate_UUT_DiscMode_Resp_SOP(r8, portA, objCurrIterDetail, out AtomicMessageSequence modeAmsSeq, vdmFields);
                                            if (bRetVal)
                                            {
                                                // Enter Mode runs first because it advances
                                                // iStAmsList past its own AMS, which makes the DP
                                                // Status search begin after Enter Mode.
                                                ValidateEnterModeSequence(r9, portA, objCurrIterDetail);
                                                ValidateDPStatusAMS(r10, portA, objCurrIterDetail);
                                            }
                                            else
                                            {
                                                bRetVal = false;
                                                r7.UpdateTestResult(TestResult.Fail);
                                                r7.UpdateTestDesc($"[{TestResult.Fail.DeclaredName()}] {OriginType.UUT.DeclaredName()} failed to set the DP_SID (0xFF01) in {VDM_CMD.Discover_SVIDs.DeclaredName()} ACK PD Message.{UsbPDHelper.PacketDesc}{rfmsg1?.ActualGlobalIndex}");
                                            }
                                        }
                                    }
                                }
                                else
                                {
                                    r6.UpdateTestResult(TestResult.Pass);
                                    r2.UpdateTestDesc($"[{TestResult.Pass.DeclaredName()}] {PDOEnum.ExplicitContract.DeclaredName()} is not as specifed in USB PD Specification.");
                                }

                            }
                    }

                    // All eight checks are attached on every iteration, including those the gated
                    // chain never reached.
                    ObjValHelp.AddTestResult(r2, r3);
                    ObjValHelp.AddTestResult(r2, r4);
                    ObjValHelp.AddTestResult(r2, r5);
                    ObjValHelp.AddTestResult(r2, r6);
                    ObjValHelp.AddTestResult(r2, r7);
                    ObjValHelp.AddTestResult(r2, r8);
                    ObjValHelp.AddTestResult(r2, r9);
                    ObjValHelp.AddTestResult(r2, r10);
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
        /// Searches the current window for a successful SOP DP_Status initiator AMS and marks Pass
        /// if one exists, or Neutral if none does; the message contents are not inspected.
        /// </summary>
        void ValidateDPStatusAMS(PDTestResult valTestResult, int iOccurance, CurrentIterationDetails objCurentIterationDetail)
        {
            try
            {
                const SOP_TYPE eSop = SOP_TYPE.SOP;
                const bool isSopPrime = false;
                GetDesiredAMS_Param objAMSParam = new GetDesiredAMS_Param(objCurentIterationDetail.iStAmsList, objCurentIterationDetail.iSPAmsList, AMSName.DP_Status_Initiator, eSop, isSopPrime, false, false);
                AtomicMessageSequence newAMS = ObjValHelp.GetDesiredAMS(objAMSParam, false, iOccurance, AMSStatus.Success, false, true);  // Skulk for Atomic Message Sequence

                if (newAMS != null)
                {
                    valTestResult.UpdateTestDesc($"{OriginType.Tester.DeclaredName()}  sends a {newAMS.m_AMSName.DeclaredName()} message ");
                    valTestResult.UpdateTestResult(TestResult.Pass);
                }
                else
                {
                    valTestResult.UpdateTestDesc($"{OriginType.Tester.DeclaredName()} not initiated a {AMSName.DP_Status_Initiator.DeclaredName()} message ");
                    valTestResult.UpdateTestResult(TestResult.Neutral);
                }
            }
            catch (Exception e)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(e);
            }
        }
        /// <summary>
        /// Finds the SOP Enter Mode initiator AMS, requires a GoodCRC after the request, then
        /// grades the reply: an ACK is a Fail, while any other command type or a missing reply is
        /// Neutral. If no Enter Mode AMS is found, valTestResult and iStAmsList are left as they
        /// were.
        /// </summary>
        void ValidateEnterModeSequence(PDTestResult valTestResult, int iOccurance, CurrentIterationDetails objCurentIterationDetail)
        {
            try
            {
                const SOP_TYPE eSop = SOP_TYPE.SOP;
                const bool isSopPrime = false;
                GetDesiredAMS_Param objAMSParam = new GetDesiredAMS_Param(objCurentIterationDetail.iStAmsList, objCurentIterationDetail.iSPAmsList, AMSName.Enter_Mode_Initiator, eSop, isSopPrime, false, false);
                AtomicMessageSequence newAMS = ObjValHelp.GetDesiredAMS(objAMSParam, false, iOccurance, AMSStatus.Success, false, true);  // Skulk for Atomic Message Sequence

                // The name comparison ensures the checks below apply only to an Enter Mode
                // initiator sequence.
                if (newAMS != null && newAMS.m_AMSName == AMSName.Enter_Mode_Initiator)
                {
                    ValidateMsgSeq validateMsgSeq = new ValidateMsgSeq(VDM_CMD.Enter_Mode, false, iOccurance, eSop);
                    int nMsgIndex = 0;
                    // Element 0 holds the Enter Mode request, and rfmsg receives the matched
                    // message that the descriptions below quote.
                    bool bPresent = ObjValHelp.IsAMSElementPresentCheck(newAMS, nMsgIndex, valTestResult, validateMsgSeq, out PDMessage rfmsg);
                    if (bPresent)
                    {
                        int nGoodCrcInd = newAMS.ExpAMS.AmsElement[nMsgIndex].GoodCRCInd;
                        // A negative GoodCRCInd means no GoodCRC was matched to the request, so
                        // the response is never examined on this path.
                        if (nGoodCrcInd < 0)
                        {
                            valTestResult.UpdateTestDesc($"[{TestResult.Fail.DeclaredName()}] {OriginType.UUT.DeclaredName()} failed to respond {MsgType.GoodCRC.DeclaredName()} for {rfmsg.vdmCmd.DeclaredName()}. {UsbPDHelper.PacketDesc} {rfmsg.ActualGlobalIndex}");
                            valTestResult.UpdateTestResult(TestResult.Fail);
                        }
                        else
                        {
                            nMsgIndex++;        // Move to Enter Mode response
                            // A sequence holding only the request element is treated as no
                            // response and graded Neutral.
                            if (nMsgIndex < newAMS.ExpAMS.AmsElement.Count)
                            {
                                int nObtIndex = newAMS.ExpAMS.AmsElement[nMsgIndex].ObtainedPDMsgIndex;
                                if (nObtIndex < 0)
                                {
                                    valTestResult.UpdateTestDesc($"{OriginType.UUT.DeclaredName()} not responded for  {rfmsg.vdmCmd.DeclaredName()} PD Message. {UsbPDHelper.PacketDesc} {rfmsg.ActualGlobalIndex}");
                                    valTestResult.UpdateTestResult(TestResult.Neutral);
                                }
                                else
                                {
                                    PDMessage EnterModeResp = objCurentIterationDetail.msgList[nObtIndex];
                                    if (EnterModeResp != null)
                                    {
                                        // For example, a reply with vdmCmdType ACK gives Fail and
                                        // any other type gives Neutral; the description naming the
                                        // type is written in both cases.
                                        if (EnterModeResp.vdmCmdType == VDM_CMD_Type.ACK)
                                            valTestResult.UpdateTestResult(TestResult.Fail);
                                        else
                                            valTestResult.UpdateTestResult(TestResult.Neutral);
                                        valTestResult.UpdateTestDesc($"{OriginType.UUT.DeclaredName()} responded {EnterModeResp.vdmCmdType.DeclaredName()} for {rfmsg.vdmCmd.DeclaredName()} PD Message. {UsbPDHelper.PacketDesc} {EnterModeResp.ActualGlobalIndex}");
                                    }
                                    else
                                    {
                                        valTestResult.UpdateTestDesc($"{OriginType.UUT.DeclaredName()} not responded for  {rfmsg.vdmCmd.DeclaredName()} PD Message. {UsbPDHelper.PacketDesc} {rfmsg.ActualGlobalIndex}");
                                        valTestResult.UpdateTestResult(TestResult.Neutral);
                                    }
                                }
                            }
                            else
                            {
                                valTestResult.UpdateTestDesc($"{OriginType.UUT.DeclaredName()} not responded for  {rfmsg.vdmCmd.DeclaredName()} PD Message. {UsbPDHelper.PacketDesc} {rfmsg.ActualGlobalIndex}");
                                valTestResult.UpdateTestResult(TestResult.Neutral);
                            }
                            // Runs only after a GoodCRC was found, so the DP Status search starts
                            // after this AMS; on the GoodCRC failure path the window stays where
                            // it was.
                            objCurentIterationDetail.iStAmsList = newAMS.AmsIndex;
                        }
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
