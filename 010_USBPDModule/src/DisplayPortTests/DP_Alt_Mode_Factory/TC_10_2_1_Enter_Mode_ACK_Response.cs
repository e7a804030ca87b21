/*
 * Checks that the device under test acknowledges a DisplayPort Enter Mode request on SOP with a
 * correct ACK. PreConfigure skips the test unless the VIF declares a UFP-type DP alt mode role and
 * a UFP_D-capable SOP DP capability. Validate runs once per entry in the supported PD mode table.
 * For each entry it cuts the captured AMS list and message list down to that mode's index ranges
 * and runs the shared discovery bring-up. Only when bring-up succeeds does
 * ValidateEnterModeSequence check the request, its GoodCRC and the reply. Each pass adds one "PD3
 * Mode" subtest to the final result.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using AppFrameWork;
using SelvaDex;
using NorveVo.AMS_validation;
using TestCaseHelper;
using USB_PDModule.USBPD_Rev2;

namespace USB_PDModule.DisplayPortTests.DP_Alt_Mode_Factory
{
    /// <summary>
    /// The test needs PreConfigure, Configure and Validate in that order, as the base class drives
    /// them; this class only narrows applicability and adds the Enter Mode checks.
    /// </summary>
    class TC_10_2_1_Enter_Mode_ACK_Response : DPAltModeTestCases
    {
        public TC_10_2_1_Enter_Mode_ACK_Response(TestCaseDetails objTestCaseDetails, USBPDConfigHelper objConfigHelper, PDValidationHelper objValHelper, PD_TesterCommCfg objCommonConfi)
            : base(objTestCaseDetails, objConfigHelper, objValHelper, objCommonConfi)
        {
        }

        /// <summary>
        /// Returns true only when the device is applicable and the base PreConfigure succeeds. A
        /// skipped device, or an exception that is logged and swallowed, leaves the result false.
        /// </summary>
        public override bool PreConfigure()
        {
            bool passFailStatus = false;
            try
            {
                DP_Alt_Mode_Device_Type m_UUTDPAlt_Mode_Device_Type;
                SOP_DP_Capability m_UUTSopDP_Capability;
                DPAM_Version m_UUTDP_Alt_Version;

                /*Get Applicable field DP_Alt_Mode and DP SOP capability*/
                ObjValHelp.GetApplicableVIFFields(out m_UUTDPAlt_Mode_Device_Type, out m_UUTSopDP_Capability, out m_UUTDP_Alt_Version);
                // Four device types are accepted here; any other type, including DFP-only roles,
                // is marked Skip with the declared type in the description.
                if (m_UUTDPAlt_Mode_Device_Type == DP_Alt_Mode_Device_Type.UFP ||
                    m_UUTDPAlt_Mode_Device_Type == DP_Alt_Mode_Device_Type.UFP_Analog ||
                    m_UUTDPAlt_Mode_Device_Type == DP_Alt_Mode_Device_Type.Hybrid ||
                    m_UUTDPAlt_Mode_Device_Type == DP_Alt_Mode_Device_Type.UFP_Cable)
                {
                    // Both checks must pass. For example, a Hybrid device whose SOP capability is
                    // DFP_D only is skipped here, even though its device type was accepted.
                    if (m_UUTSopDP_Capability == SOP_DP_Capability.UFP_D_Sop || m_UUTSopDP_Capability == SOP_DP_Capability.Dual_Role_DFP_UFP_D)
                    {
                        passFailStatus = base.PreConfigure(); /*Base class preconfigure*/
                    }
                    else
                    {
                        // Skip is written to the test-level result, not to a subtest, so Validate
                        // produces no per-mode entries for this device.
                        ObjTestResults.UpdateTestResult(TestResult.Skip);
                        ObjTestResults.UpdateTestDesc($"This test case is not applicable for DP_Capability - {m_UUTSopDP_Capability.DeclaredName()} ");
                    }
                }
                else
                {
                    ObjTestResults.UpdateTestResult(TestResult.Skip);
                    ObjTestResults.UpdateTestDesc($"This test case is not applicable for DP_Alt_Mode_Device_Type - {m_UUTDPAlt_Mode_Device_Type.DeclaredName()} ");
                }
            }
            catch (Exception ex) { PDValidationHelper.LogExceptionIntoDebugLogger(ex); }
            return passFailStatus;
        }

        /// <summary>
        /// Adds nothing to the base configuration; an exception is logged and false is returned.
        /// </summary>
        public override bool Configure()
        {
            bool passFailStatus = false;
            try
            {
                passFailStatus = base.Configure(); /*Base call configure*/
            }
            catch (Exception ex) { PDValidationHelper.LogExceptionIntoDebugLogger(ex); }
            return passFailStatus;
        }

        /// <summary>
        /// Validate the Display Port Mode entry 
        /// </summary>
        public override PDTestResult Validate()
        {
            // The returned result is named after the runtime type and collects one subtest per PD
            // mode; if an exception escapes, the subtests added so far are returned.
            PDTestResult finalTstResult = new PDTestResult(GetType().Name, "");
            try
            {
                // The base Validate runs first, before the captured AMS and message lists are read
                // below.
                base.Validate();
                Dictionary<int, PDModeDetails> dictPDModeIndex = ObjValHelp.m_SupportedPDModes_Details.DictPDModeIndex;
                // The loop index is passed to the range lookups as the mode index, so two table
                // entries give two passes over different slices of the same capture.
                for (int i = 0; i < dictPDModeIndex.Count; i++)
                {
                    PDTestResult subTest = new PDTestResult("PD3 Mode", "");
                    PDTestResult valTestResult = new PDTestResult($"{SOP_TYPE.SOP.DeclaredName()} {VDM_CMD.Enter_Mode.DeclaredName()} check", "");
                    // Both the AMS list and the raw message list are read again on each pass; the
                    // per-mode index ranges below decide which part of them a pass looks at.
                    var lstAMSSeq = ObjTstrUtil.StrmServ.GetAMSList_PortA;
                    var totalMsgList = ObjTstrUtil.StrmServ.ObjCClinestreamer_PortA.TotalmsgList;
                    int iStartInd = -1;
                    int iSpInd = -1;
                    // Zero selects the first matching occurrence; the same value is used for
                    // bring-up and for the Enter Mode lookup.
                    int iOccurance = 0;

                    // Fills the start and stop indexes into the AMS list for mode i, and the next
                    // call does the same for the raw message list; the -1 defaults hold only until
                    // these out parameters are set.
                    ObjValHelp.m_SupportedPDModes_Details.GetAMSStSpInd(i, out iStartInd, out iSpInd, lstAMSSeq);
                    ObjValHelp.m_SupportedPDModes_Details.GetAssertionPacketStSpInd(i, out int iAssAmsStInd, out int iAssAmsSpInd, totalMsgList);
                    // Bundles both lists and both ranges, so the helpers called below search only
                    // within this mode's part of the capture.
                    CurrentIterationDetails IDetails = new CurrentIterationDetails(totalMsgList, iAssAmsStInd, iAssAmsSpInd,lstAMSSeq, iStartInd, iSpInd);

                    // Runs the Discover Identity, Discover SVIDs and Discover Modes bring-up on
                    // SOP and records its own checks in subTest. The out AMS values are not used
                    // by this test.
                    bool isBringUpSuccess = ObjValHelp.BringUp_10_1_2_UFP_SOP(subTest, new VDMFieldsDataModel()
                    {
                        isDiscID = true,
                        isDiscSVID = true,
                        isDiscMode = true
                    }, IDetails, iOccurance, out AtomicMessageSequence lastSucessfullAms_v0, out AtomicMessageSequence _lastAMS_SOP_P, true);

                    // If bring-up fails, no Enter Mode check runs, but valTestResult is still
                    // attached below in its initial state.
                    if (isBringUpSuccess)
                    {
                        ValidateEnterModeSequence(valTestResult, iOccurance, IDetails);
                    }
                    // Attaches the Enter Mode check as a child of this mode's subtest, whether or
                    // not it ran.
                    ObjValHelp.AddTestResult(subTest, valTestResult);
                    finalTstResult.AddTest(subTest);
                }
            }
            catch (Exception ex) { PDValidationHelper.LogExceptionIntoDebugLogger(ex); }
            return finalTstResult;
        }


        /// <summary>
        /// Walks the Enter Mode AMS in three steps: element 0 is the tester's request, its GoodCRC
        /// must come from the UUT, and element 1 must be the UUT's ACK with exactly one data
        /// object. A failure at any step writes Fail, or Exception, with a message and stops there.
        /// Exceptions are logged and never rethrown.
        /// </summary>
        private void ValidateEnterModeSequence(PDTestResult valTestResult, int iOccurance, CurrentIterationDetails objCurentIterationDetail)
        {
            try
            {
                // Limits the search to the AMS index range of the current mode.
                var objAMSVal1 = new GetDesiredAMS_Param(
                objCurentIterationDetail.iStAmsList, objCurentIterationDetail.iSPAmsList,
                AMSName.Enter_Mode, SOP_TYPE.SOP, false, false, false);

                // Looks for the Enter Mode AMS at occurrence iOccurance with a Sucess status and
                // any secondary status; null means none was found in range.
                AtomicMessageSequence amsEnterMode = ObjValHelp.GetDesiredAMS(objAMSVal1, true, iOccurance, AMSStatus.Sucess, false, true, AMSStatus_Secondary.Any);
                // A missing AMS is recorded as Exception rather than Fail, with the tester named
                // as the side that did not send the request.
                if (amsEnterMode != null && amsEnterMode.m_AMSName == AMSName.Enter_Mode)
                {
                    ValidateMsgSeq msgSeqParam = new ValidateMsgSeq(VDM_CMD.Enter_Mode, true, iOccurance, SOP_TYPE.SOP);
                    int i = 0;
                    // Element 0 must be present, and its PD message comes back in txMsg. The later
                    // failure messages use txMsg's global index when the reply is missing or
                    // wrong.
                    if (ObjValHelp.IsAMSElementPresentCheck(amsEnterMode, i, valTestResult, msgSeqParam, out PDMessage txMsg, false))
                    {
                        // GoodCRCInd indexes the raw message list, not the AMS. For example, with
                        // a value of 57, msgList[57] must be a GoodCRC; a negative value means
                        // none was linked and is treated as Fail.
                        int GoodCRCAMSInd = amsEnterMode.ExpAMS.AmsElement[i].GoodCRCInd;
                        if (GoodCRCAMSInd >= 0)/*verify whether it is GoodCRC message*/
                        {
                            // The GoodCRC is kept because it is passed, together with the reply,
                            // to T_VDMEnterMode_Validation below.
                            PDMessage GCRCRx = objCurentIterationDetail.msgList[GoodCRCAMSInd];
                            if (GCRCRx != null && GCRCRx.msgType == MsgType.GoodCRC)
                            {
                                // Moves to element 1, the expected reply; the count check that
                                // follows guards against an AMS that holds only the request.
                                i++;    //i = 1
                                if (i < amsEnterMode.ExpAMS.AmsElement.Count)
                                {
                                    // A negative ObtainedPDMsgIndex means no captured message was
                                    // matched to the reply element.
                                    int iPDMsgInd = amsEnterMode.ExpAMS.AmsElement[i].ObtainedPDMsgIndex;
                                    if (iPDMsgInd >= 0)
                                    {
                                        PDMessage rxMsg = objCurentIterationDetail.msgList[iPDMsgInd];
                                        // The reply must be a Data message sent by the UUT. A
                                        // tester-sent message or a non-Data type counts as no
                                        // response, not as a wrong response.
                                        if (rxMsg != null && rxMsg.msgType == MsgType.Data && !rxMsg.IsTesterMsg)
                                        {
                                            // ACK is the only passing command type. NAK and Busy
                                            // get their own failure text, and any other type falls
                                            // to the last else.
                                            if (rxMsg.vdmCmdType == VDM_CMD_Type.ACK)
                                            {
                                                valTestResult.UpdateTestDesc($"[{TestResult.Pass.DeclaredName()}] {OriginType.UUT.DeclaredName()} responded with {rxMsg.vdmCmdType.DeclaredName()} for {VDM_CMD.Enter_Mode.DeclaredName()} PD Message.{UsbPDHelper.PacketDesc} {rxMsg.ActualGlobalIndex}");
                                                // The GoodCRC and reply go to
                                                // T_VDMEnterMode_Validation, and the reply alone to
                                                // the DP SVID check; both helpers add to
                                                // valTestResult and can each fail it on their own.
                                                ObjValHelp.T_VDMEnterMode_Validation(valTestResult, GCRCRx, rxMsg);
                                                ObjValHelp.Validate_UUT_DiscMode_EnterMode_DPSVID(valTestResult, rxMsg);
                                                // Decodes the message header for this SOP type and
                                                // message type to read its NumberofDataObjects
                                                // field.
                                                PDOElement ele = UsbPDHelper.GetHeaderDetails(rxMsg.Header, rxMsg.sopType, rxMsg.msgType).GetPDOElement(PDOEnum.NumberofDataObjects);
                                                if (ele.PdoType == PDOEnum.NumberofDataObjects)
                                                {
                                                    // Exactly one object is expected, which leaves room
                                                    // for the VDM header and no VDOs; for example, a
                                                    // reply with 2 objects fails with "check value of
                                                    // 2".
                                                    if ((int)ele.DecValue == 1)
                                                    {
                                                        valTestResult.UpdateTestDesc($"[{TestResult.Pass.DeclaredName()}] {rxMsg} message {PDOEnum.NumberofDataObjects.DeclaredName()} Exp: 1 Obt:{ele.DecValue} at protocol index {rxMsg.ActualGlobalIndex}");
                                                    }
                                                    else
                                                    {
                                                        valTestResult.UpdateTestResult(TestResult.Fail);
                                                        valTestResult.UpdateTestDesc($"[{TestResult.Fail.DeclaredName()}] check value of {ele.DecValue} at protocol index {rxMsg.ActualGlobalIndex} ");
                                                    }
                                                }
                                                else
                                                {
                                                    valTestResult.UpdateTestResult(TestResult.Exception);
                                                    valTestResult.UpdateTestDesc($"[{TestResult.Exception.DeclaredName()}] Number of Data Object field is missing");
                                                }
                                            }
                                            else if (rxMsg.vdmCmdType == VDM_CMD_Type.NAK || rxMsg.vdmCmdType == VDM_CMD_Type.Busy)
                                            {
                                                // NAK and Busy fail with a description that has no
                                                // [Fail] prefix, unlike the other branches.
                                                valTestResult.UpdateTestResult(TestResult.Fail);
                                                valTestResult.UpdateTestDesc($"{OriginType.UUT.DeclaredName()} responded with {rxMsg.vdmCmdType.DeclaredName()} for {VDM_CMD.Enter_Mode.DeclaredName()} PD Message.{UsbPDHelper.PacketDesc} {rxMsg.ActualGlobalIndex}");
                                            }
                                            else
                                            {
                                                // This branch also covers REQ or any other command
                                                // type; the index in the message is the request's,
                                                // not the reply's.
                                                valTestResult.UpdateTestResult(TestResult.Fail);
                                                valTestResult.UpdateTestDesc($"[{TestResult.Fail.DeclaredName()}] {OriginType.UUT.DeclaredName()} responded with {rxMsg.vdmCmdType.DeclaredName()} for {VDM_CMD.Enter_Mode.DeclaredName()} PD Message.{UsbPDHelper.PacketDesc} {txMsg.ActualGlobalIndex}");
                                            }
                                        }
                                        else
                                        {
                                            // Reached when the matched message is null, is not
                                            // Data, or was sent by the tester.
                                            valTestResult.UpdateTestResult(TestResult.Fail);
                                            valTestResult.UpdateTestDesc($"[{TestResult.Fail.DeclaredName()}] {OriginType.UUT.DeclaredName()} failed to respond for {VDM_CMD.Enter_Mode.DeclaredName()} PD Message.{UsbPDHelper.PacketDesc} {txMsg.ActualGlobalIndex}");
                                        }
                                    }
                                    else
                                    {
                                        // Reached when element 1 exists but no captured message
                                        // was matched to it.
                                        valTestResult.UpdateTestResult(TestResult.Fail);
                                        valTestResult.UpdateTestDesc($"[{TestResult.Fail.DeclaredName()}] {OriginType.UUT.DeclaredName()} failed to respond for {VDM_CMD.Enter_Mode.DeclaredName()} PD Message.{UsbPDHelper.PacketDesc}{txMsg.ActualGlobalIndex}");
                                    }
                                }
                                else
                                {
                                    // Reached when the AMS ends after the request element; the
                                    // description names the command taken from the request itself.
                                    valTestResult.UpdateTestResult(TestResult.Fail);
                                    valTestResult.UpdateTestDesc($"[{TestResult.Fail.DeclaredName()}] {OriginType.UUT.DeclaredName()} failed to respond for {txMsg.vdmCmd.DeclaredName()} PD Message.{UsbPDHelper.PacketDesc} {txMsg.ActualGlobalIndex}");
                                }
                            }
                            else
                            {
                                // Covers a null message at the GoodCRC index or a message of
                                // another type; the description and Fail are both written.
                                valTestResult.UpdateTestDesc($"[{TestResult.Fail.DeclaredName()}] {OriginType.UUT.DeclaredName()} failed to send {MsgType.GoodCRC.DeclaredName()}. {UsbPDHelper.PacketDesc}{txMsg.ActualGlobalIndex}");
                                valTestResult.UpdateTestResult(TestResult.Fail);
                            }
                        }
                        else
                        {
                            // Covers a negative GoodCRC index, meaning no acknowledgement was
                            // linked to the request element at all.
                            valTestResult.UpdateTestDesc($"[{TestResult.Fail.DeclaredName()}] {OriginType.UUT.DeclaredName()} failed to send {MsgType.GoodCRC.DeclaredName()}. {UsbPDHelper.PacketDesc}{txMsg.ActualGlobalIndex}");
                            valTestResult.UpdateTestResult(TestResult.Fail);
                        }
                    }
                }
                else
                {
                    // Recorded as Exception because the request itself is missing, so the UUT's
                    // behaviour could not be judged.
                    valTestResult.UpdateTestDesc($"[{TestResult.Exception.DeclaredName()}] {OriginType.Tester.DeclaredName()} failed to send the {AMSName.Enter_Mode.DeclaredName()} AMS");
                    valTestResult.UpdateTestResult(TestResult.Exception);
                }
            }
            catch (Exception ex) { PDValidationHelper.LogExceptionIntoDebugLogger(ex); }
        }
    }
}
