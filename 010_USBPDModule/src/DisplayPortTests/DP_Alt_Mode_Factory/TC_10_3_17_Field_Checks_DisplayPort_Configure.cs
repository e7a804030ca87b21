/*
 * Checks a DisplayPort source's Configure and Attention handling, for each supported PD mode, in
 * traffic captured on port A. PreConfigure first rules out devices whose VIF fields do not declare
 * DFP_D support. Validate narrows the captured AMS list and message list to one mode's range and
 * runs the bring-up (Discover ID, SVID, Mode, Enter Mode). It then runs a gated chain: DP Status
 * ACK, the UUT's DP Configure and its fields, a first Attention and the Configure that answers it,
 * then a second Attention and its Configure with a pin-assignment check. Each step starts
 * searching where the previous one stopped, through the shared iStAmsList in
 * CurrentIterationDetails.
 */
using AppFrameWork;
using SelvaDex;
using NorveVo.AMS_validation;
using System;
using System.Collections.Generic;
using TestCaseHelper;
using USB_PDModule.USBPD_Rev2;

namespace USB_PDModule.DisplayPortTests.DP_Alt_Mode_Factory
{
    /// <summary>
    /// Keeps the base Configure step and adds a device-type filter before it and a
    /// Configure/Attention check chain after it.
    /// </summary>
    class TC_10_3_17_Field_Checks_DisplayPort_Configure : DPAltModeTestCases
    {
        public TC_10_3_17_Field_Checks_DisplayPort_Configure(global::TestCaseHelper.TestCaseDetails objTestCaseDetails,
           USB_PDModule.USBPD_Rev2.USBPDConfigHelper objConfigHelper,
           USB_PDModule.USBPD_Rev2.PDValidationHelper objValHelper,
           PD_TesterCommCfg objCommonConfi)
           : base(objTestCaseDetails, objConfigHelper, objValHelper, objCommonConfi)
        {

        }

        /// <summary>
        /// Runs base.PreConfigure only when both VIF checks match. The device type must be DFP_D or
        /// DFP_D_Or_UFP_D, and the DP capability must be DFP_D_Capable or
        /// Both_UFP_D_and_DFP_D_Capable. In every other case the test result is set to
        /// NotApplicable with the failing field's name, and false is returned. Exceptions are
        /// logged and also yield false.
        /// </summary>
        public override bool PreConfigure()
        {
            bool ret = false;
            try
            {
                DP_Alt_Mode_Device_Type DPAltModeDeviceType;
                SOP_DP_Capability DP_Capability;
                DPAM_Version DPAMVersion;
                ObjValHelp.GetApplicableVIFFields(out DPAltModeDeviceType, out DP_Capability, out DPAMVersion);
                // The device type is checked first, so a device failing both checks is reported
                // only for its device type.
                if (DPAltModeDeviceType == DP_Alt_Mode_Device_Type.DFP_D || DPAltModeDeviceType == DP_Alt_Mode_Device_Type.DFP_D_Or_UFP_D)
                {
                    if (DP_Capability == SOP_DP_Capability.DFP_D_Capable || DP_Capability == SOP_DP_Capability.Both_UFP_D_and_DFP_D_Capable)
                    {
                        ret = base.PreConfigure();
                    }
                    else
                    {
                        ObjTestResults.UpdateTestResult(TestResult.NotApplicable);
                        ObjTestResults.UpdateTestDesc($"This test case is not applicable for DP_Capability - {DP_Capability.DeclaredName()} ");
                    }
                }
                else
                {
                    ObjTestResults.UpdateTestResult(TestResult.NotApplicable);
                    ObjTestResults.UpdateTestDesc($"This test case is not applicable for DP_Alt_Mode_Device_Type - {DPAltModeDeviceType.DeclaredName()} ");
                }
            }
            catch (Exception Exp)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(Exp);
            }
            return ret;
        }

        /// <summary>
        /// Delegates to the base Configure; an exception is logged and turned into a false return
        /// instead of propagating.
        /// </summary>
        public override bool Configure()
        {
            bool ret = false;
            try
            {
                ret = base.Configure();
            }
            catch (Exception Exp)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(Exp);
            }
            return ret;
        }

        /// <summary>
        /// Builds one "PD3 Mode" sub-result per supported mode under a result named after the
        /// concrete class. Exceptions are logged, and the partly filled result is still returned.
        /// </summary>
        public override PDTestResult Validate()
        {
            PDTestResult valTestResult = new PDTestResult(GetType().Name);
            try
            {
                base.Validate();

                Dictionary<int, PDModeDetails> SupportedPDModes = ObjValHelp.m_SupportedPDModes_Details.DictPDModeIndex;
                // Positions 0..Count-1 are used as the mode occurrence for the range lookups, not
                // the dictionary's keys. With three modes, the iterations use 0, 1 and 2.
                for (int iPd3ModeOccur = 0; iPd3ModeOccur < SupportedPDModes.Count; iPd3ModeOccur++)
                {
                    PDTestResult valTestResultPerPD3 = new PDTestResult("PD3 Mode");

                    // Each iteration gets the same full port A capture; only the start/stop
                    // indices computed below differ per mode.
                    List<AtomicMessageSequence> UUT_AMSList = ObjTstrUtil.StrmServ.GetAMSList_PortA;
                    List<PDMessage> UUT_TotalMsglist_Message = ObjTstrUtil.StrmServ.ObjCClinestreamer_PortA.TotalmsgList;

                    // The -1 values are placeholders that GetAMSStSpInd overwrites through its out
                    // parameters.
                    int iSt_AmsList = -1;
                    int iSp_AmsList = -1;
                    // Stays 0 for the whole iteration and is passed to every helper as the
                    // occurrence to match.
                    int iOccurance = 0;

                    ObjValHelp.m_SupportedPDModes_Details.GetAMSStSpInd(iPd3ModeOccur, out iSt_AmsList, out iSp_AmsList, UUT_AMSList);

                    int iSt_MessageList, iSp_MessageList;
                    ObjValHelp.m_SupportedPDModes_Details.GetAssertionPacketStSpInd(iPd3ModeOccur, out iSt_MessageList, out iSp_MessageList, UUT_TotalMsglist_Message);


                    // This object carries the message list, the AMS list and their ranges into
                    // every step. Steps below move its iStAmsList forward so each search begins at
                    // the previously matched AMS.
                    CurrentIterationDetails objCurentIterationDetail = new CurrentIterationDetails(UUT_TotalMsglist_Message, iSt_MessageList, iSp_MessageList,
                                                                                                   UUT_AMSList, iSt_AmsList, iSp_AmsList);

                    // These flags select which bring-up checks run. DpamVersion is read back from
                    // this same object after the call, so whatever the helper leaves there is
                    // forwarded to ValidateDPConfigure.
                    VDMFieldsDataModel vdmFieldsDataModel = new VDMFieldsDataModel()
                    {
                        isDiscID = true,
                        isDiscSVID = true,
                        isDiscMode = true,
                        isDPEnterMode = true,
                    };


                    AtomicMessageSequence enterModeMessageSeq;
                    // Each later step runs only if the previous one returned true, so one failure
                    // ends the chain for this mode.
                    if (ObjValHelp.BringUp_10_1_2_DFP_SOP(valTestResultPerPD3, vdmFieldsDataModel, objCurentIterationDetail, iOccurance, out enterModeMessageSeq))
                    {
                        List<int> dpamVersion = vdmFieldsDataModel.DpamVersion;

                        AtomicMessageSequence dpStatusAmsSeq;
                        if (ValidateDPStatusMesssage(valTestResultPerPD3, enterModeMessageSeq, objCurentIterationDetail, iOccurance, out dpStatusAmsSeq))
                        {
                            if (ValidateDPConfigure(valTestResultPerPD3, objCurentIterationDetail, iOccurance, dpStatusAmsSeq, dpamVersion))
                            {
                                // checkID selects which Attention to look for and which Status
                                // fields it must carry: 1 for the first Attention, 2 for the
                                // second.
                                int checkID = 1;
                                PDMessage dpAttentionMsg;
                                if (ValidateAttentionMesssage(valTestResultPerPD3, objCurentIterationDetail, iOccurance, out dpAttentionMsg, checkID))
                                {
                                    if (ValidateAttentionResponseDPConfigure(valTestResultPerPD3, objCurentIterationDetail, iOccurance, dpAttentionMsg))
                                    {
                                        checkID = 2;
                                        if (ValidateAttentionMesssage(valTestResultPerPD3, objCurentIterationDetail, iOccurance, out dpAttentionMsg, checkID))
                                        {
                                            // Passing true switches the response check to also
                                            // require a UFP_D pin-assignment value. Its return
                                            // value is not needed because nothing follows it.
                                            ValidateAttentionResponseDPConfigure(valTestResultPerPD3, objCurentIterationDetail, iOccurance, dpAttentionMsg, true);
                                        }
                                    }
                                }
                            }
                        }
                    }
                    // The per-mode result is added however far the chain got, so a mode that
                    // failed early still appears with its partial sub-results.
                    valTestResult.AddTest(valTestResultPerPD3);
                }
            }
            catch (Exception Exp)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(Exp);
            }
            return valTestResult;
        }

        /// <summary>
        /// Looks for the DP Status ACK on SOP, searching from the Enter Mode AMS index to the range
        /// end. It checks the Status fields only when that sequence validated. The out sequence can
        /// be non-null while the method returns false, because the timing check runs whenever a
        /// sequence was found. The sub-result is attached to the caller's result in every case
        /// except an exception.
        /// </summary>
        private bool ValidateDPStatusMesssage(PDTestResult valTestResult, AtomicMessageSequence enterModeMessageSeq,
                                              CurrentIterationDetails objCurentIterationDetail, int iOccurance, out AtomicMessageSequence dpStatusAmsSeq)
        {
            bool ret = false;
            dpStatusAmsSeq = null;
            try
            {
                PDTestResult valDisIDSOP = new PDTestResult($"{SOP_TYPE.SOP.DeclaredName()} {VDM_CMD.DisplayPortStatus.DeclaredName()} check");
                PDMessage dpStatus_PdMsg = null;
                ret = ObjValHelp.Validate_Alt_Mode_Sequence(valDisIDSOP,
                                                            objCurentIterationDetail.msgList,
                                                            iOccurance,
                                                            enterModeMessageSeq.AmsIndex,
                                                            objCurentIterationDetail.iSPAmsList,
                                                            AMSName.Get_DisplayPort_status_Sop, VDM_CMD.DisplayPortStatus,
                                                            VDM_CMD_Type.ACK,
                                                            ref dpStatus_PdMsg, ref dpStatusAmsSeq);
                if (dpStatusAmsSeq != null)
                {
                    // Timing is measured from the Enter Mode sequence to the Status sequence,
                    // independent of whether the ACK itself validated.
                    ObjValHelp.Validate_Tester_Timeout(valDisIDSOP, dpStatusAmsSeq, enterModeMessageSeq);
                }

                // Expected Status values: Connected must be in {2}, Enabled and HPD_State must be
                // 1, and every other listed field must be 0; isDPStatus selects the Status field
                // layout.
                if (ret)
                {
                    //o validate Status
                    VDMFieldsDataModel vdmFieldsDataModel = new VDMFieldsDataModel()
                    {
                        DPSrc_Snk_Connected = new List<int> { 2 },
                        PowerLow = 0,
                        Enabled = 1,
                        MultifunctionPreferred = 0,
                        DPConfigRequest = 0,
                        Exit_DPAltMode_Request = 0,
                        HPD_State = 1,
                        IRQ_HPD = 0,
                        NO_DPAM_SUSPEND = 0,
                        isDPStatus = true,
                    };

                    ObjValHelp.Validate_DpStatus_Fields(valDisIDSOP, vdmFieldsDataModel, dpStatus_PdMsg);

                }

                ObjValHelp.AddTestResult(valTestResult, valDisIDSOP);
            }
            catch (Exception Exp)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(Exp);
            }
            return ret;
        }

        /// <summary>
        /// Searches twice from the DP Status AMS index. The first search, on SOP', only supplies an
        /// alternative message to read the DP signalling value from. The second, on SOP, must find
        /// the UUT's Configure; its presence and timing are checked, then its fields against the
        /// allowed sets. The method returns false, with NotApplicable, when no SOP Configure AMS
        /// exists. iStAmsList is moved to the SOP Configure AMS once its element is present, even
        /// if the timing check fails.
        /// </summary>
        private bool ValidateDPConfigure(PDTestResult valTestResult, CurrentIterationDetails objCurentIterationDetail, int iOccurance,
                                         AtomicMessageSequence dpStatusAmsSeq, List<int> dpamVersion)
        {
            bool ret = false;
            try
            {
                // Both searches start at dpStatusAmsSeq.AmsIndex, so dpStatusAmsSeq must be
                // non-null or the catch block logs the exception and false is returned.
                GetDesiredAMS_Param getDesiredAMS_Param = new GetDesiredAMS_Param(dpStatusAmsSeq.AmsIndex, objCurentIterationDetail.iSPAmsList,
                                                                        AMSName.Get_DisplayPort_Configure_Sop, SOP_TYPE.SOP_,
                                                                        false, false, false);
                AtomicMessageSequence enter_configuremode_amsSeq = ObjValHelp.GetDesiredAMS(getDesiredAMS_Param, false, iOccurance);


                PDMessage dpConfigure_PdMsg = null;
                // Only an AMS with the expected name and the SOP' type is accepted as the
                // alternative source.
                if (enter_configuremode_amsSeq != null && enter_configuremode_amsSeq.m_AMSName == AMSName.Get_DisplayPort_Configure_Sop && enter_configuremode_amsSeq.SopType == SOP_TYPE.SOP_)
                {
                    int elementIndex = enter_configuremode_amsSeq.ExpAMS.AmsElement[0].ObtainedPDMsgIndex;
                    // A negative ObtainedPDMsgIndex means no message was matched to that element.
                    // For example, -1 leaves dpConfigure_PdMsg null, and the SOP message's PDO
                    // list is used instead.
                    dpConfigure_PdMsg = elementIndex >= 0 ? objCurentIterationDetail.msgList[elementIndex] : null;
                }

                PDTestResult valDPConfiguration = new PDTestResult($"{SOP_TYPE.SOP.DeclaredName()} {VDM_CMD.DisplayPortConfiguration.DeclaredName()} check");
                GetDesiredAMS_Param getDesiredAMSParam = new GetDesiredAMS_Param(dpStatusAmsSeq.AmsIndex, objCurentIterationDetail.iSPAmsList,
                                AMSName.Get_DisplayPort_Configure_Sop, SOP_TYPE.SOP,
                                false, false, false);

                AtomicMessageSequence configureAMSSeq = ObjValHelp.GetDesiredAMS(getDesiredAMSParam, false, iOccurance);
                if (configureAMSSeq != null && configureAMSSeq.m_AMSName == AMSName.Get_DisplayPort_Configure_Sop)
                {
                    ValidateMsgSeq validateMsgSeq = new ValidateMsgSeq(VDM_CMD.DisplayPortConfiguration, false, iOccurance);

                    int occurenceCount = 0;

                    // Occurrence 0 asks for the element's first appearance inside the found AMS;
                    // the matched message comes back in dpConfigurePD.
                    ret = ObjValHelp.IsAMSElementPresentCheck(configureAMSSeq, occurenceCount, valDPConfiguration, validateMsgSeq, out PDMessage dpConfigurePD, false);
                    if (ret)
                    {
                        // ret is replaced by the timing result, so a timing failure makes the
                        // method return false and skips the field check.
                        ret = ObjValHelp.Validate_Tester_Timeout(valDPConfiguration, configureAMSSeq, dpStatusAmsSeq);
                        if (ret && dpConfigurePD.vdmCmd == VDM_CMD.DisplayPortConfiguration)
                        {
                            PDOElement dpSignalPDO = null;
                            // The SOP' message is preferred when one was found; otherwise the DP
                            // signalling value is taken from the SOP Configure message itself.
                            if (dpConfigure_PdMsg != null && dpConfigure_PdMsg.PdoList.Count >= 0)
                            {
                                UsbPDHelper.TryGetPayloadMsgElement(dpConfigure_PdMsg.PdoList, PDOEnum.Sink_DP_Signalling, out dpSignalPDO);
                            }
                            else
                            {
                                UsbPDHelper.TryGetPayloadMsgElement(dpConfigurePD.PdoList, PDOEnum.Sink_DP_Signalling, out dpSignalPDO);
                            }

                            // Without a Sink_DP_Signalling element there is no value to compare
                            // against, so the check fails outright.
                            if (dpSignalPDO == null)
                            {
                                ret = false;
                                valDPConfiguration.UpdateTestResult(TestResult.Fail);
                                valDPConfiguration.UpdateTestDesc($"[{TestResult.Fail}] {PDOEnum.Sink_DP_Signalling} not found in {SOP_TYPE.SOP} {VDM_CMD.DisplayPortConfiguration}");
                            }
                            else
                            {
                                // The allowed value sets for each Configure field. DpSignal
                                // accepts only the value read from the PDO above, so the message
                                // is checked against its own signalling value. For example, a
                                // ParamValue of 1 allows only 1.
                                VDMFieldsDataModel vdmFieldsDataModel = new VDMFieldsDataModel()
                                {
                                    SelectConfigure = new List<int> { 0, 1, 2 },
                                    DpSignal = new List<int> { (int)dpSignalPDO.ParamValue },
                                    UfpdPinAssignment = new List<int> { 0, 4, 8, 16 },
                                    CableSupport = new List<int> { 0, 1 },
                                    ActiveComponent = new List<int> { 0, 1, 2, 3 },
                                    DpamVersion = new List<int> { 0, 1 },
                                    isDPConfig = true,
                                };

                                ObjValHelp.Validate_DP_Configuration(valDPConfiguration, dpConfigurePD, vdmFieldsDataModel);
                            }
                        }

                        // Moves the shared search start to this Configure so the Attention search
                        // that follows begins after it.
                        objCurentIterationDetail.iStAmsList = configureAMSSeq.AmsIndex;
                    }
                }
                else
                {
                    // A missing SOP Configure AMS is reported as NotApplicable rather than Fail,
                    // and ret stays false, which stops the chain.
                    valDPConfiguration.UpdateTestResult(TestResult.NotApplicable);
                    valDPConfiguration.UpdateTestDesc($"[{TestResult.NotApplicable.DeclaredName()}] {OriginType.UUT.DeclaredName()} not send {SOP_TYPE.SOP.DeclaredName()} {AMSName.Get_DisplayPort_Configure_Sop.DeclaredName()} AMS");
                }
                ObjValHelp.AddTestResult(valTestResult, valDPConfiguration);
            }
            catch (Exception Exp)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(Exp);
            }
            return ret;
        }

        /// <summary>
        /// Finds the AMS for the given checkID through FindAMSForCheckID and accepts it only if it
        /// is named Get_DisplayPort_attention_Sop_prime; otherwise the result is Fail. The return
        /// value is the element-presence result alone, so a command mismatch or a field mismatch is
        /// recorded as Fail in the sub-result while true is still returned.
        /// </summary>
        private bool ValidateAttentionMesssage(PDTestResult valTestResult, CurrentIterationDetails objCurentIterationDetail,
                                         int iOccurance, out PDMessage dpAttentionPdMsg, int checkID)
        {
            bool ret = false;
            dpAttentionPdMsg = null;
            try
            {
                int iSt_AmsList, iSp_AmsList;
                PDTestResult valDPAttention = new PDTestResult($"{SOP_TYPE.SOP.DeclaredName()} {VDM_CMD.DisplayPortAttention.DeclaredName()} check");
                AtomicMessageSequence tryDPAttentionAMSSeq = ObjValHelp.FindAMSForCheckID(valDPAttention, checkID, objCurentIterationDetail,
                                                                                         out iSt_AmsList, out iSp_AmsList, AMSName.Alert);

                if (tryDPAttentionAMSSeq != null && tryDPAttentionAMSSeq.m_AMSName == AMSName.Get_DisplayPort_attention_Sop_prime)
                {
                    ValidateMsgSeq validateMsgSeq = new ValidateMsgSeq(VDM_CMD.DisplayPortAttention, true, iOccurance);

                    int occurenceCount = 0;

                    // On success, dpAttentionPdMsg holds the matched Attention message, which the
                    // caller uses as the start time for the response timing check.
                    ret = ObjValHelp.IsAMSElementPresentCheck(tryDPAttentionAMSSeq, occurenceCount, valDPAttention, validateMsgSeq, out dpAttentionPdMsg, false);
                    if (ret)
                    {
                        if (dpAttentionPdMsg.vdmCmd == VDM_CMD.DisplayPortAttention)
                        {
                            // Expected values for the first Attention: Connected in {0}, Enabled
                            // 1, DPConfigRequest 1, HPD_State 0, and the others 0.
                            VDMFieldsDataModel vdmFieldsDataModel = new VDMFieldsDataModel()
                            {
                                DPSrc_Snk_Connected = new List<int> { 0 },
                                PowerLow = 0,
                                Enabled = 1,
                                MultifunctionPreferred = 0,
                                DPConfigRequest = 1,
                                Exit_DPAltMode_Request = 0,
                                HPD_State = 0,
                                IRQ_HPD = 0,
                                NO_DPAM_SUSPEND = 0,
                                isDPStatus = true,
                            };
                            // For the second Attention, Connected must be in {2} and
                            // DPConfigRequest must be 0; the other expected values stay as set
                            // above.
                            if (checkID == 2)
                            {
                                vdmFieldsDataModel.DPSrc_Snk_Connected = new List<int> { 2 };
                                vdmFieldsDataModel.DPConfigRequest = 0;
                            }
                            ObjValHelp.Validate_DpStatus_Fields(valDPAttention, vdmFieldsDataModel, dpAttentionPdMsg, true);
                        }
                        else
                        {
                            valDPAttention.UpdateTestResult(TestResult.Fail);
                            valDPAttention.UpdateTestDesc($"[{TestResult.Fail.DeclaredName()}] {OriginType.Tester.DeclaredName()} failed to send {SOP_TYPE.SOP.DeclaredName()} {AMSName.Get_DisplayPort_attention_Sop_prime.DeclaredName()} AMS");
                        }

                        // The next response search starts at this Attention, so the Configure
                        // found is the one that follows it.
                        objCurentIterationDetail.iStAmsList = tryDPAttentionAMSSeq.AmsIndex;
                    }
                }
                else
                {
                    valDPAttention.UpdateTestResult(TestResult.Fail);
                    valDPAttention.UpdateTestDesc($"[{TestResult.Fail.DeclaredName()}] {OriginType.Tester.DeclaredName()} failed to send {SOP_TYPE.SOP.DeclaredName()} {AMSName.Get_DisplayPort_attention_Sop_prime.DeclaredName()} AMS");
                }
                ObjValHelp.AddTestResult(valTestResult, valDPAttention);
            }
            catch (Exception Exp)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(Exp);
            }
            return ret;
        }

        /// <summary>
        /// Searches SOP from the current iStAmsList, which the preceding Attention check has just
        /// set, for the UUT's Configure. The gap from the Attention message to this Configure must
        /// be between 0 and tAttentionToDPConfigure_InSec multiplied by PDSpecLimits.Thousand. With
        /// isVaUFPUPins set, UFP_D_Value must also be one of 0, 4, 8 or 16. iStAmsList advances
        /// whenever the AMS is found, even if its element check fails. When the AMS is missing, the
        /// result is NA and false is returned.
        /// </summary>
        private bool ValidateAttentionResponseDPConfigure(PDTestResult valTestResult, CurrentIterationDetails objCurentIterationDetail,
                                                 int iOccurance, PDMessage dpAttentionMsg, bool isVaUFPUPins = false)
        {
            bool ret = false;
            try
            {
                PDTestResult valDPAttentionResponse = new PDTestResult($"Response of the {VDM_CMD.DisplayPortAttention.DeclaredName()} to {SOP_TYPE.SOP.DeclaredName()} {VDM_CMD.DisplayPortConfiguration.DeclaredName()} check");
                // The title is replaced so the two response checks, one after each Attention, can
                // be told apart in the report.
                if (isVaUFPUPins)
                {
                    valDPAttentionResponse = new PDTestResult($"Response of the {VDM_CMD.DisplayPortAttention.DeclaredName()} to {SOP_TYPE.SOP.DeclaredName()} {VDM_CMD.DisplayPortConfiguration.DeclaredName()} check with UFP_U Pin Assignment");
                }
                GetDesiredAMS_Param getDesiredAMSParam = new GetDesiredAMS_Param(objCurentIterationDetail.iStAmsList, objCurentIterationDetail.iSPAmsList,
                                AMSName.Get_DisplayPort_Configure_Sop, SOP_TYPE.SOP,
                                false, false, false);
                AtomicMessageSequence responseConfigureAMSSeq = ObjValHelp.GetDesiredAMS(getDesiredAMSParam, false, iOccurance);

                if (responseConfigureAMSSeq != null && responseConfigureAMSSeq.m_AMSName == AMSName.Get_DisplayPort_Configure_Sop)
                {
                    ValidateMsgSeq validateMsgSeq = new ValidateMsgSeq(VDM_CMD.DisplayPortConfiguration, false, iOccurance);

                    int occurenceCount = 0;

                    ret = ObjValHelp.IsAMSElementPresentCheck(responseConfigureAMSSeq, occurenceCount, valDPAttentionResponse, validateMsgSeq, out PDMessage responseConfigurePD, false);
                    if (ret)
                    {
                        // The timing check result does not affect ret; ret reflects only whether
                        // the Configure element was present.
                        ObjValHelp.ValidateTimeDiff(valDPAttentionResponse, dpAttentionMsg, responseConfigurePD,
                                                    0, PDSpecLimits.tAttentionToDPConfigure_InSec * PDSpecLimits.Thousand);

                        if (isVaUFPUPins)
                        {
                            List<int> ufpDPPinAssignment = new List<int> { 0, 4, 8, 16 };
                            //just check if DPConfigure Rsponse has UFP pin Assignment feild                            
                            ObjValHelp.ValidateDFPUUTResponseMsgFields(valDPAttentionResponse, responseConfigurePD, PDOEnum.UFP_D_Value, ufpDPPinAssignment);
                        }
                    }
                    objCurentIterationDetail.iStAmsList = responseConfigureAMSSeq.AmsIndex;
                }
                else
                {
                    valDPAttentionResponse.UpdateTestResult(TestResult.NA);
                    valDPAttentionResponse.UpdateTestDesc($"[{TestResult.NA.DeclaredName()}] {OriginType.UUT.DeclaredName()} failed to send {SOP_TYPE.SOP.DeclaredName()} {AMSName.Get_DisplayPort_Configure_Sop.DeclaredName()} AMS");
                }
                ObjValHelp.AddTestResult(valTestResult, valDPAttentionResponse);
            }
            catch (Exception Exp)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(Exp);
            }
            return ret;
        }

    }
}
