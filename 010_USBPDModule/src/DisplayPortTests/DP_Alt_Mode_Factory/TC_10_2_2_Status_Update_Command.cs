/*
 * Checks the fields of the UUT's ACK to a DisplayPort Status request on SOP against values derived
 * partly from the VIF. PreConfigure applies the same device-type and SOP capability filter as the
 * Enter Mode test. Validate runs the shared discovery bring-up for each supported PD mode and
 * passes the last successful AMS it reports to ValidateDPStatusResponderAckFields. The field
 * checks run only when that AMS is a DP_Status_Responder_ACK. Each mode adds one "PD3 Mode"
 * subtest to the final result.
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
    /// Relies on the base class's PreConfigure, Configure and Validate order. The Status exchange
    /// itself is taken from the bring-up result and is not searched for separately.
    /// </summary>
    class TC_10_2_2_Status_Update_Command : DPAltModeTestCases
    {
        #region Public Methods 

        public TC_10_2_2_Status_Update_Command(TestCaseDetails objTestCaseDetails, USBPDConfigHelper objConfigHelper, PDValidationHelper objValHelper, PD_TesterCommCfg objCommonConfi)
            : base(objTestCaseDetails, objConfigHelper, objValHelper, objCommonConfi)
        {
        }

        /// <summary>
        /// Returns true only for UFP, UFP_Analog, Hybrid or UFP_Cable devices with UFP_D or
        /// dual-role SOP capability, and then only if the base PreConfigure succeeds. Other devices
        /// are marked Skip and false is returned.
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
                // The device type comes from the VIF through GetApplicableVIFFields; the DPAM
                // version it also returns is not used by this test.
                if (m_UUTDPAlt_Mode_Device_Type == DP_Alt_Mode_Device_Type.UFP ||
                    m_UUTDPAlt_Mode_Device_Type == DP_Alt_Mode_Device_Type.UFP_Analog ||
                    m_UUTDPAlt_Mode_Device_Type == DP_Alt_Mode_Device_Type.Hybrid ||
                    m_UUTDPAlt_Mode_Device_Type == DP_Alt_Mode_Device_Type.UFP_Cable)
                {
                    if (m_UUTSopDP_Capability == SOP_DP_Capability.UFP_D_Sop || m_UUTSopDP_Capability == SOP_DP_Capability.Dual_Role_DFP_UFP_D)
                    {
                        passFailStatus = base.PreConfigure(); /*Base class preconfigure*/
                    }
                    else
                    {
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
        /// Delegates to the base Configure; an exception is logged and false is returned.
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
        /// Validate the Display Port status update command 
        /// </summary>
        public override PDTestResult Validate()
        {
            // One subtest is added per entry in the supported PD mode table; an exception stops
            // the loop and returns what has been collected.
            PDTestResult finalTstResult = new PDTestResult(GetType().Name, "");
            try
            {
                base.Validate();
                Dictionary<int, PDModeDetails> dictPDModeIndex = ObjValHelp.m_SupportedPDModes_Details.DictPDModeIndex;
                for (int i = 0; i < dictPDModeIndex.Count; i++)
                {
                    PDTestResult subTest = new PDTestResult("PD3 Mode", "");
                    // The check title names Status ACK fields on SOP; the description lines are
                    // added by the field helper.
                    PDTestResult valTestResult = new PDTestResult($"{SOP_TYPE.SOP.DeclaredName()} {VDM_CMD.Status.DeclaredName()} {VDM_CMD_Type.ACK.DeclaredName()} Fields check", "");
                    var lstAMSSeq = ObjTstrUtil.StrmServ.GetAMSList_PortA;
                    var totalMsgList = ObjTstrUtil.StrmServ.ObjCClinestreamer_PortA.TotalmsgList;
                    int iStartInd = -1;
                    int iSpInd = -1;
                    int iOccurance = 0;

                    ObjValHelp.m_SupportedPDModes_Details.GetAMSStSpInd(i, out iStartInd, out iSpInd, lstAMSSeq);
                    ObjValHelp.m_SupportedPDModes_Details.GetAssertionPacketStSpInd(i, out int iAssAmsStInd, out int iAssAmsSpInd, totalMsgList);
                    CurrentIterationDetails IDetails = new CurrentIterationDetails(totalMsgList, iAssAmsStInd, iAssAmsSpInd, lstAMSSeq, iStartInd, iSpInd);

                    // Besides its own checks in subTest, bring-up reports through
                    // lastSucessfullAms_v0 the last AMS that completed; that value is the only
                    // input the Status check uses.
                    bool isBringUpSuccess = ObjValHelp.BringUp_10_1_2_UFP_SOP(subTest, new VDMFieldsDataModel()
                    {
                        isDiscID = true,
                        isDiscSVID = true,
                        isDiscMode = true
                    }, IDetails, iOccurance, out AtomicMessageSequence lastSucessfullAms_v0, out AtomicMessageSequence _lastAMS_SOP_P, true);

                    if (isBringUpSuccess)
                    {
                        // When bring-up fails nothing is checked, and valTestResult is attached
                        // unchanged.
                        ValidateDPStatusResponderAckFields(valTestResult, lastSucessfullAms_v0, IDetails);
                    }

                    ObjValHelp.AddTestResult(subTest, valTestResult);
                    finalTstResult.AddTest(subTest);
                }
            }
            catch (Exception ex) { PDValidationHelper.LogExceptionIntoDebugLogger(ex); }
            return finalTstResult;
        }
        #endregion
        #region Private Methods

        /// <summary>
        /// Takes the reply from element 1 of the AMS, through its index in the message list. It
        /// expects a Status ACK and compares its fields with a model built from fixed values and
        /// one VIF-derived value. If the AMS is null or has another name, the method records
        /// nothing.
        /// </summary>
        private void ValidateDPStatusResponderAckFields(PDTestResult valTestResult, AtomicMessageSequence lastSucessfullAMS, CurrentIterationDetails objCurentIterationDetail)
        {
            try
            {
                // Only a DP_Status_Responder_ACK sequence holds the Status reply this method
                // reads, so a bring-up that ended on another AMS is left without a Status verdict.
                if (lastSucessfullAMS != null && lastSucessfullAMS.m_AMSName == AMSName.DP_Status_Responder_ACK)
                {
                    // Element 0 is the request and element 1 is the response, as in the other DP
                    // tests.
                    int i = 1;

                    int iPDMsgInd = lastSucessfullAMS.ExpAMS.AmsElement[i].ObtainedPDMsgIndex;
                    // ObtainedPDMsgIndex indexes the full captured message list held in the
                    // iteration details, not the AMS list.
                    PDMessage rxMsg = objCurentIterationDetail.msgList[iPDMsgInd];
                    if (rxMsg != null && rxMsg.vdmCmd == VDM_CMD.Status && rxMsg.vdmCmdType == VDM_CMD_Type.ACK)
                    {
                        // Reads the DP optional content of the CTS VIF model; its
                        // DisplayPort_Status entries supply the expected multifunction preference.
                        VIFOptionalComponentModel VIFNewModelOptionalContent = ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS(false).GetDPOptionalContent();

                        var statuslist = VIFNewModelOptionalContent.DisplayPort_Status;

                        // Uses the 2nd multifunction-preferred value of the first Status entry. If
                        // there are no entries, or the element is null, Prioritize_Signals_for_DP
                        // is expected instead.
                        SOP_DP_Multifunction_Preferred latestEnterMode_SopCapability = statuslist.Values.Select(v => v.GetVifElement(USB_PD_Module_C2_Enums.SOP_DP_2nd_Multifunction_Preferred)).FirstOrDefault() ?? SOP_DP_Multifunction_Preferred.Prioritize_Signals_for_DP;
                        // DPSrc_Snk_Connected accepts either of the two listed values. Enabled
                        // must be 1, MultifunctionPreferred comes from the VIF, and every other
                        // flag listed, including HPD state and IRQ_HPD, must be 0.
                        var valModelOptionalForAck = new VDMFieldsDataModel()
                        {
                            DPSrc_Snk_Connected = new List<int>() { (int)Status_DPSrc_Snk_Connected.DP_Sink_enabled, (int)Status_DPSrc_Snk_Connected.Both_DFP_D_and_a_UFP_D_are_connected },
                            PowerLow = 0,
                            Enabled = 1,
                            MultifunctionPreferred = (int)latestEnterMode_SopCapability,
                            DPConfigRequest = 0,
                            Exit_DPAltMode_Request = 0,
                            HPD_State = 0,
                            IRQ_HPD = 0,
                            NO_DPAM_SUSPEND = 0,
                            isDPStatus = true

                        };

                        // The helper compares each field of the reply against this model and
                        // writes pass or fail lines into valTestResult.
                        ObjValHelp.Validate_DpStatus_Fields(valTestResult, valModelOptionalForAck, rxMsg, false);
                    }
                    else
                    {
                        // Fails when the reply is null, is not a Status command, or has a command
                        // type other than ACK.
                        valTestResult.UpdateTestResult(TestResult.Fail);
                        valTestResult.UpdateTestDesc($"[{TestResult.Fail.DeclaredName()}] {OriginType.UUT.DeclaredName()} failed to respond with {VDM_CMD_Type.ACK.DeclaredName()} for {VDM_CMD.Status.DeclaredName()} PD Message.{UsbPDHelper.PacketDesc} {rxMsg.ActualGlobalIndex}");
                    }
                }
            }
            catch (Exception ex) { PDValidationHelper.LogExceptionIntoDebugLogger(ex); }
        }
        #endregion
    }
}
