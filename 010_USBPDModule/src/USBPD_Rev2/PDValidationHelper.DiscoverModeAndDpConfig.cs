/*
 * Checks the Structured VDM alternate-mode exchange in a captured USB PD trace: Discover Identity,
 * Discover SVIDs, Discover Modes, DisplayPort Configure and Enter Mode responses. Each sequence
 * check finds an atomic message sequence (AMS) between the start and stop AMS indexes in
 * CurrentIterationDetails through Validate_Alt_Mode_Sequence, then checks the found message's
 * fields against expected values. After a sequence is found, iStAmsList is moved to that
 * sequence's AMS index, so the next search begins there and the steps must run in protocol order.
 * Outcomes go into the PDTestResult passed in, as a result level and description lines that quote
 * the message's global protocol index. Nearly every method catches any exception and logs it, so a
 * failure leaves the default return value in place: false, or -1 for the SVID index lookup.
 */
using AppFrameWork;
using DPAuxDecoder;
using NorveVo;
using NorveVo.AMS_validation;
using TestCaseHelper;
using SelvaDex;
using System;
using System.Collections.Generic;
using System.Linq;
using USB_PDModule.DisplayPortTests;

namespace USB_PDModule.USBPD_Rev2
{
    public partial class PDValidationHelper
    {
        /// <summary>
        /// Runs the SOP' Discover Identity, Discover SVIDs and Discover Modes sequence checks in
        /// that order, and each runs only if the one before succeeded. The isProceedNxt argument is
        /// overwritten by each step. When the VIF gate below is not met, it is returned unchanged,
        /// so the caller's value stands.
        /// </summary>
        public bool Validation_SOP1_SVID_DiscMode(PDTestResult valDiscIDSOP1, PDTestResult valDiscSVIDSOP1, PDTestResult valDiscModeSOP1, List<PDMessage> totalMsgList, int iOccurance, CurrentIterationDetails objCurentIterationDetail, bool isProceedNxt, bool isVDM2_1)
        {
            PDMessage discSVIDRespPdMsgSOP1 = null;
            AtomicMessageSequence discSVIDRespAmsSeqSOP1 = null;
            // The whole chain runs only when the VIF static port element IsSOPPVdmVersion_2_1
            // equals Status.RevToDoLater. Any other value skips every check.
            if (ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS().GetStaticPortElement(USB_PD_Module_C2_Enums.IsSOPPVdmVersion_2_1) == Status.RevToDoLater)
            {
                PDMessage discMessageRespPdMsgSOP1 = null;
                AtomicMessageSequence discModeReqAmsSeqSOP1 = null;
                isProceedNxt = Validate_Alt_Mode_Sequence(valDiscIDSOP1, totalMsgList, iOccurance, objCurentIterationDetail.iStAmsList, objCurentIterationDetail.iSPAmsList,
                    AMSName.SOP_Discover_Identity_VDMOnly_1_1_DFP, VDM_CMD.DiscoverIdentity, VDM_CMD_Type.INIT, ref discMessageRespPdMsgSOP1, ref discModeReqAmsSeqSOP1, true);
                if (isProceedNxt)
                {
                    // Starts from the same iStAmsList as the identity search, because the identity
                    // step does not move the start index here.
                    isProceedNxt = Validate_Alt_Mode_Sequence(valDiscSVIDSOP1, totalMsgList, iOccurance, objCurentIterationDetail.iStAmsList, objCurentIterationDetail.iSPAmsList,
                        AMSName.SOP_Discover_SVID_VDMOnly_3_1_UFP, VDM_CMD.Discover_SVIDs, VDM_CMD_Type.INIT, ref discSVIDRespPdMsgSOP1, ref discSVIDRespAmsSeqSOP1, true);

                    if (isProceedNxt)
                    {
                        PDMessage discModeRespPdMsgSOP1 = null;
                        AtomicMessageSequence discModeRespAmsSeqSOP1 = null;
                        // Starts from the SVID response's AMS index, so a Discover Modes exchange
                        // is found only if it comes at or after the SVIDs exchange.
                        isProceedNxt = Validate_Alt_Mode_Sequence(valDiscModeSOP1, totalMsgList, iOccurance, discSVIDRespAmsSeqSOP1.AmsIndex, objCurentIterationDetail.iSPAmsList,
                            AMSName.SOP_Discover_Modes_VDMOnly_5_1_UFP, VDM_CMD.DiscoverModes, VDM_CMD_Type.INIT, ref discModeRespPdMsgSOP1, ref discModeRespAmsSeqSOP1, true);

                        if (isProceedNxt)
                        {
                            // Under VDM 2.1 only the DPAM version is checked, against 1. Otherwise
                            // cable support, active component and DPAM version must all be 0.
                            if (isVDM2_1)
                            {
                                ValidateDFPUUTResponseMsgFields(valDiscModeSOP1, discModeRespPdMsgSOP1, PDOEnum.DpamVersion, 1);
                            }
                            else
                            {
                                ValidateDFPUUTResponseMsgFields(valDiscModeSOP1, discModeRespPdMsgSOP1, PDOEnum.CableSupport, 0);
                                ValidateDFPUUTResponseMsgFields(valDiscModeSOP1, discModeRespPdMsgSOP1, PDOEnum.ActiveComponent, 0);
                                ValidateDFPUUTResponseMsgFields(valDiscModeSOP1, discModeRespPdMsgSOP1, PDOEnum.DpamVersion, 0);
                            }
                            objCurentIterationDetail.iStAmsList = discModeRespAmsSeqSOP1.AmsIndex;
                        }
                        objCurentIterationDetail.iStAmsList = discSVIDRespAmsSeqSOP1.AmsIndex;
                    }
                }
            }
            return isProceedNxt;
        }
        /// <summary>
        /// Finds the SOP' Discover SVIDs exchange in the iteration's message list within the
        /// current AMS bounds. On success, it reports whether the Thunderbolt and DisplayPort SVIDs
        /// are present. Returns false if the sequence is missing or an exception is logged.
        /// </summary>
        public bool Validate_UUT_DiscSVID_Resp_SOP1(PDTestResult valTestResult, int iOccurance, CurrentIterationDetails objCurentIterationDetail)
        {
            bool isProceedNext = false;
            try
            {
                PDMessage discSVIDRespPdMsgSOP1 = null;
                AtomicMessageSequence discSVIDRespAmsSeqSOP1 = null;

                isProceedNext = Validate_Alt_Mode_Sequence(valTestResult, objCurentIterationDetail.msgList, iOccurance, objCurentIterationDetail.iStAmsList, objCurentIterationDetail.iSPAmsList, AMSName.SOP_Discover_SVID_VDMOnly_3_1_UFP, VDM_CMD.Discover_SVIDs, VDM_CMD_Type.INIT, ref discSVIDRespPdMsgSOP1, ref discSVIDRespAmsSeqSOP1);
                // The SVID scan is skipped when no response message came back, even if the
                // sequence check passed.
                if (isProceedNext && discSVIDRespPdMsgSOP1 != null)
                {
                    Is_TBTSVID_DP_SVID_Available(discSVIDRespPdMsgSOP1, valTestResult);
                }
            }
            catch (Exception ex)
            {
                LogExceptionIntoDebugLogger(ex);
            }
            return isProceedNext;

        }
        /// <summary>
        /// Reads SVID fields from the data object at index 1 of the response. It loops over the two
        /// consecutive PDOEnum values 64 and 65. The value equal to PDOEnum.TBTSVID is compared
        /// with DP_TBTSVID, and the other with DP_SID. Each value adds its own PASS or WARNING line
        /// to the description but never changes the overall result. A response with too few data
        /// objects throws, and the error is only logged.
        /// </summary>
        public void Is_TBTSVID_DP_SVID_Available(PDMessage svidRespPdMsg, PDTestResult valTestResult)
        {
            try
            {
                int svidvdoIndex = 1;                
                for (int j = 64; j < 66; j++)
                {
                    UsbPDHelper.TryGetHeaderMsgElement(svidRespPdMsg.PdoList[svidvdoIndex], (PDOEnum)j, out PDOElement tbtDpSvid);
                    int svidSpecValue = PDSpecLimits.DP_SID;
                    if (j == (int)PDOEnum.TBTSVID)
                        svidSpecValue = PDSpecLimits.DP_TBTSVID;
                    if (tbtDpSvid != null && tbtDpSvid.PdoType == (PDOEnum)j && tbtDpSvid.DecValue == svidSpecValue)
                    {
                        valTestResult.UpdateTestDesc(string.Format("[{0}] {1} value is {2}",TestResult.PASS.DeclaredName(), ((PDOEnum)j).DeclaredName(), tbtDpSvid.DecValue), -1);
                    }
                    else
                    {
                        valTestResult.UpdateTestDesc(string.Format("[{0}] check value's of SVID at protocol index {1} ",TestResult.WARNING.DeclaredName(), svidRespPdMsg.ActualGlobalIndex), -1);
                    }
                }
            }
            catch (Exception ex)
            {
                LogExceptionIntoDebugLogger(ex);
            }
        }
        /// <summary>
        /// Checks tester response timing between the last message of the previous AMS and the first
        /// message of the present AMS, using T_TesterTimeout_Validation. Messages are taken from
        /// port A's total message list, not from the iteration's list. Returns false when any of
        /// the needed messages cannot be found.
        /// </summary>
        public bool Validate_Tester_Timeout(PDTestResult valTestResult, AtomicMessageSequence presAms, AtomicMessageSequence prevAms = null, bool isTestResultNA = true)
        {
            bool result = false;
            try
            {
                if (presAms != null && presAms.ExpAMS.AmsElement.Count > 0)
                {
                    var presAmsObtainedIndex = presAms.ExpAMS.AmsElement[0].ObtainedPDMsgIndex;
                    // The present sequence's first obtained index must be positive, so a value of
                    // 0 or below skips the check. The previous sequence below also accepts 0.
                    if (presAmsObtainedIndex > 0)
                    {
                        PDMessage discoverModeSOP = DataStrmService.ObjCClinestreamer_PortA.TotalmsgList[presAmsObtainedIndex];
                        if (discoverModeSOP != null)
                        {
                            if (prevAms == null)
                            {
                                // When the caller gives no previous AMS, it is looked up from port
                                // A's AMS list, relative to the global index of the present
                                // message.
                                prevAms = NorveVo.LibExtension.GetPrevAMS(DataStrmService.GetAMSList_PortA, discoverModeSOP.ActualGlobalIndex);
                            }
                            if (prevAms != null && prevAms.ExpAMS.AmsElement.Count > 0)
                            {
                                // Uses the last element of the previous sequence, so the measured
                                // gap runs from that sequence's final message to the start of the
                                // present one.
                                var prevAmsObtainedIndex = prevAms.ExpAMS.AmsElement[prevAms.ExpAMS.AmsElement.Count - 1].ObtainedPDMsgIndex;
                                PDMessage discoverIdSOP = null;
                                if (prevAmsObtainedIndex >= 0)
                                {
                                    discoverIdSOP = DataStrmService.ObjCClinestreamer_PortA.TotalmsgList[prevAmsObtainedIndex];
                                    if (discoverIdSOP != null)
                                    {
                                        // isTestResultNA is passed through unchanged.
                                        // ValidateDpConfiguration passes false, while the default
                                        // is true.
                                        result = T_TesterTimeout_Validation(valTestResult, discoverIdSOP, discoverModeSOP, isTestResultNA);
                                    }
                                }
                            }

                        }
                    }

                }
            }
            catch (Exception ex)
            {
                LogExceptionIntoDebugLogger(ex);
            }
            return result;
        }
        /// <summary>
        /// Returns true only when both the VDM Version and Structured VDM Version payload fields
        /// are present, have the expected types, and both decode to 1. A missing Structured VDM
        /// Version adds a WARNING. If only the VDM Version field is missing, or a type does not
        /// match, the method returns false without recording anything.
        /// </summary>
        public bool ValidationSVDMVersion(PDTestResult valTestResult, PDMessage discIdRespPdMsg)
        {
            bool result = false;
            try
            {
                UsbPDHelper.TryGetPayloadMsgElement(discIdRespPdMsg.PdoList, PDOEnum.VDMVersion, out PDOElement vdmVersion);
                UsbPDHelper.TryGetPayloadMsgElement(discIdRespPdMsg.PdoList, PDOEnum.Structured_VDM_Version, out PDOElement structuredVDMversion);
                if (vdmVersion != null && structuredVDMversion != null && vdmVersion.PdoType == PDOEnum.VDMVersion && structuredVDMversion.PdoType == PDOEnum.Structured_VDM_Version)
                {
                    if (vdmVersion.DecValue == 1 &&
                        structuredVDMversion.DecValue == 1)
                        result = true;
                }
                else
                {
                    if (structuredVDMversion == null)
                    {
                        valTestResult.UpdateTestResult(TestResult.WARNING);
                        valTestResult.UpdateTestDesc(string.Format("[{0}] {1} field  is missing", TestResult.WARNING.DeclaredName(), PDOEnum.Structured_VDM_Version.DeclaredName()), -1);
                    }
                }
            }
            catch (Exception ex)
            {

                LogExceptionIntoDebugLogger(ex);
            }
            return result;
        }
        /// <summary>
        /// Finds the SOP Discover Identity exchange within the current AMS bounds. On success, it
        /// checks the ID header and UFP VDO fields and moves iStAmsList to this sequence, so later
        /// searches start after it.
        /// </summary>
        public bool Validate_UUT_DiscID_Resp_SOP(PDTestResult valTestResult, int iOccurance, CurrentIterationDetails objCurentIterationDetail)
        {
            bool isProceed = false;
            try
            {
                PDMessage discMessageRespSOP = null;
                AtomicMessageSequence discModeRespReqAmsSeq = null;

                isProceed = Validate_Alt_Mode_Sequence(valTestResult, objCurentIterationDetail.msgList, iOccurance, objCurentIterationDetail.iStAmsList, objCurentIterationDetail.iSPAmsList, AMSName.SOP_Discover_Identity_VDMOnly_1_1_DFP, VDM_CMD.DiscoverIdentity, VDM_CMD_Type.INIT, ref discMessageRespSOP, ref discModeRespReqAmsSeq, false, SOP_TYPE.SOP);
                if (isProceed)
                {
                    Validate_TesterIDHeader_UFPVDO_Fields(valTestResult, discMessageRespSOP);
                    objCurentIterationDetail.iStAmsList = discModeRespReqAmsSeq.AmsIndex;
                }
            }
            catch (Exception ex)
            {
                LogExceptionIntoDebugLogger(ex);
            }
            return isProceed;

        }
        /// <summary>
        /// Builds two sets of expected field values, one for the ID Header VDO and one for the UFP
        /// VDO, and hands each to its validator. Each set is marked as a Discover Identity check
        /// through isDiscID.
        /// </summary>
        public void Validate_TesterIDHeader_UFPVDO_Fields(PDTestResult valTestResult, PDMessage discIdRespPdMsg)
        {
            try
            {
                VDMFieldsDataModel vdmFields = new VDMFieldsDataModel { Data_cable_host = 0, Data_Cab_Usb_Dev = 1, productype_UFP = 2, ModalOpp = 1, productype_DFP = 0, connectorType = 2, Reserved = 0, usb_VID = PDSpecLimits.DP_GRLVID };
                vdmFields.isDiscID = true;
                Validate_Discover_ID_Responder_ACK(valTestResult, discIdRespPdMsg, vdmFields, true, SOP_TYPE.SOP);

                vdmFields = new VDMFieldsDataModel { UFPVDOVersion = 3, Reserved = 0, Device_Capability_UFP_VDO = 5, connectorType = 0, VCONNPower = 0, VCONNRequired = 0, VBUSRequired = 0, AlternateModes = 2, USB_HighSpeed = new List<int> { 2 } };
                vdmFields.isDiscID = true;
                // Stays -1 when no data object is named UFP VDO, and that -1 is passed on to
                // Validate_UFP_VDO as it is.
                int ufpVdoIndex = -1;
                for (int i = 0; i < discIdRespPdMsg.PdoList.Count; i++)
                {
                    // Takes the description text before the first colon. For example, "UFP VDO:
                    // ..." gives "UFP VDO". The first data object that matches wins.
                    string pdoNameSplit = discIdRespPdMsg.PdoList[i].PdoDesc.ToString().Split(':')[0];
                    if (pdoNameSplit == "UFP VDO")
                    {
                        ufpVdoIndex = i;
                        break;
                    }
                }

                Validate_UFP_VDO(valTestResult, discIdRespPdMsg, vdmFields, true, ufpVdoIndex);
            }
            catch (Exception ex)
            {
                LogExceptionIntoDebugLogger(ex);
            }
        }

        /// <summary>
        /// Decides whether a DisplayPort test applies by comparing device type, then DP capability,
        /// then DP version between the expected and obtained VIF models. The first mismatch stops
        /// the comparison and records INFO, with a "not applicable" line naming the obtained value.
        /// Returns true only when all three match.
        /// </summary>
        public bool ValidateDPUUTVIFCheck(PDTestResult valVIFTestRes, DPApplicabilityModel expectedVIFFields, DPApplicabilityModel obtainedVIFFields)
        {
            bool validationResult = false;
            try
            {
                if (expectedVIFFields.DeviceType == obtainedVIFFields.DeviceType)
                {
                    if (expectedVIFFields.DP_Capability == obtainedVIFFields.DP_Capability)
                    {
                        if (expectedVIFFields.DP_Version == obtainedVIFFields.DP_Version)
                        {
                            validationResult = true;
                        }
                        else
                        {
                            valVIFTestRes.UpdateTestResult(TestResult.INFO);
                            valVIFTestRes.UpdateTestDesc(string.Format("This test case is not applicable for {0}: {1}", USB_PD_Module_C2_Enums.DP_Version.DeclaredName(), obtainedVIFFields.DP_Version.DeclaredName()), -1);
                        }
                    }
                    else
                    {
                        valVIFTestRes.UpdateTestResult(TestResult.INFO);
                        valVIFTestRes.UpdateTestDesc(string.Format("This test case is not applicable for {0}: {1}", USB_PD_Module_C2_Enums.DP_Capability.DeclaredName(), obtainedVIFFields.DP_Capability.DeclaredName()), -1);
                    }
                }
                else
                {
                    valVIFTestRes.UpdateTestResult(TestResult.INFO);
                    valVIFTestRes.UpdateTestDesc(string.Format("This test case is not applicable for {0}: {1}", USB_PD_Module_C2_Enums.DeviceType.DeclaredName(), obtainedVIFFields.DeviceType.DeclaredName()), -1);
                }
            }
            catch (Exception ex)
            {
                LogExceptionIntoDebugLogger(ex);
            }
            return validationResult;
        }
        /// <summary>
        /// Records a SOP' VDM outcome. When Sop_p_Cap equals Status.RevToDoLater,
        /// GetTester_UUTTestRes sets the result and a line says whether the tester or the UUT
        /// failed to send the command. Any other value, including null, records PASS.
        /// </summary>
        public void UpdateSOP1VDMTestResults(PDTestResult valTestResult, Nullable<Status> Sop_p_Cap, VDM_CMD sop1VDMCMD, bool isTesterMsg)
        {
            try
            {
                string messageStatus = "";
                // Comparing a nullable with an enum constant is false for null, so a missing
                // capability takes the PASS branch.
                if (Sop_p_Cap == Status.RevToDoLater)
                {
                    var originType = isTesterMsg ? OriginType.Tester.DeclaredName() : OriginType.UUT.DeclaredName();
                    GetTester_UUTTestRes(valTestResult, isTesterMsg, ref messageStatus);
                    valTestResult.UpdateTestDesc(string.Format("{0} failed to send {1} {2} message", originType, SOP_TYPE.SOP1.DeclaredName(), sop1VDMCMD.DeclaredName()));
                }
                else
                {
                    valTestResult.UpdateTestResult(TestResult.PASS);
                }

            }
            catch (Exception ex)
            {
                LogExceptionIntoDebugLogger(ex);
            }
        }
        /// <summary>
        /// Finds the DP Configure exchange (DPAM_SetPinAssignment) on the given SOP type and checks
        /// its fields. Returns the value from the sequence check. The field checks still run
        /// whenever the AMS was found, even if that sequence check returned false.
        /// </summary>
        public bool ValidateDpConfiguration(PDTestResult valDPConfigSOP, int iOccurance, CurrentIterationDetails objCurentIterationDetail, VDMFieldsDataModel vdmFieldsData, AtomicMessageSequence dpStatusAmsSeq = null, SOP_TYPE sopType = SOP_TYPE.SOP)
        {
            bool isStatustoBeDone = false;
            try
            {
                PDMessage DpconfigurePDMsg = null;
                AtomicMessageSequence DpconfigurePDMsgAMS = null;
                isStatustoBeDone = Validate_Alt_Mode_Sequence(valDPConfigSOP, objCurentIterationDetail.msgList, iOccurance, objCurentIterationDetail.iStAmsList, objCurentIterationDetail.iSPAmsList, AMSName.DPAM_SetPinAssignment_8_8_DFP, VDM_CMD.DP_Configure, VDM_CMD_Type.INIT, ref DpconfigurePDMsg, ref DpconfigurePDMsgAMS, false, sopType);
                if (DpconfigurePDMsgAMS != null)
                {
                    if (sopType == SOP_TYPE.SOP)
                    {
                        // The timing check runs only on SOP. It measures from dpStatusAmsSeq when
                        // one is given, and otherwise from the AMS found before the configure
                        // sequence.
                        Validate_Tester_Timeout(valDPConfigSOP, DpconfigurePDMsgAMS, dpStatusAmsSeq, false);
                    }
                    // The first element's obtained index points into the iteration's message list.
                    // The field checks run only if that message really is a DP Configure command.
                    int messageIndex = DpconfigurePDMsgAMS.ExpAMS.AmsElement[0].ObtainedPDMsgIndex;
                    var dpConfigMsg = objCurentIterationDetail.msgList[messageIndex];
                    if (dpConfigMsg.vdmCmd == VDM_CMD.DP_Configure)
                    {
                        Validate_DP_Configuration(valDPConfigSOP, dpConfigMsg, vdmFieldsData, false, sopType);
                    }

                    // Moves the start bound past the configure sequence, even when the field
                    // checks were skipped.
                    objCurentIterationDetail.iStAmsList = DpconfigurePDMsgAMS.AmsIndex;
                }
            }
            catch (Exception ex)
            {
                LogExceptionIntoDebugLogger(ex);
            }
            return isStatustoBeDone;
        }

        /// <summary>
        /// Checks the fields of a DP Configure message against the lists in vdmFieldsData. It does
        /// nothing unless the message has more than one data object and the model is flagged
        /// isDPConfig. Select configuration, signalling and UFP pin assignment are always checked.
        /// On SOP, cable support, active component and DPAM version also come from the model. Other
        /// SOP types check only SOPP_DpamVersion, against 0.
        /// </summary>
        public void Validate_DP_Configuration(PDTestResult valTestResult, PDMessage dpConfigurePdMsg, VDMFieldsDataModel vdmFieldsData, bool isTesterMsg = false, SOP_TYPE sopType = SOP_TYPE.SOP)
        {
            try
            {
                if (dpConfigurePdMsg.PdoList.Count > 1)
                {
                    if (vdmFieldsData.isDPConfig)
                    {
                        ValidateDFPUUTResponseMsgFields(valTestResult, dpConfigurePdMsg, PDOEnum.SelectConfigure, vdmFieldsData.SelectConfigure, isTesterMsg);
                        ValidateDFPUUTResponseMsgFields(valTestResult, dpConfigurePdMsg, PDOEnum.DP_HPD_Signal, vdmFieldsData.DpSignal, isTesterMsg);
                        ValidateDFPUUTResponseMsgFields(valTestResult, dpConfigurePdMsg, PDOEnum.DPUFPPinAssignment, vdmFieldsData.UfpdPinAssignment, isTesterMsg);
                        if (sopType == SOP_TYPE.SOP)
                        {
                            ValidateDFPUUTResponseMsgFields(valTestResult, dpConfigurePdMsg, PDOEnum.CableSupport, vdmFieldsData.CableSupport, isTesterMsg);
                            ValidateDFPUUTResponseMsgFields(valTestResult, dpConfigurePdMsg, PDOEnum.ActiveComponent, vdmFieldsData.ActiveComponent, isTesterMsg);
                            ValidateDFPUUTResponseMsgFields(valTestResult, dpConfigurePdMsg, PDOEnum.DpamVersion, vdmFieldsData.DpamVersion, isTesterMsg);
                        }
                        else
                        {
                            ValidateDFPUUTResponseMsgFields(valTestResult, dpConfigurePdMsg, PDOEnum.SOPP_DpamVersion, 0, isTesterMsg);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                LogExceptionIntoDebugLogger(ex);
            }
        }
        /// <summary>
        /// Returns the position of the first SVID field equal to svidValue. It scans every data
        /// object over the twelve PDOEnum values 64 to 75 and returns the field offset, not the
        /// data object index. For example, a match on enum value 66 in any data object returns 2.
        /// Returns -1 for a null message, a null list, no match, or a logged exception.
        /// </summary>
        public int GetParameterPassedSVIDIndex(PDMessage discRespPdMsg, int svidValue = 0xFF01)
        {
            int index = -1;
            try
            {
                if (discRespPdMsg != null && discRespPdMsg.PdoList != null)
                {
                    for (int i = 0; i < discRespPdMsg.PdoList.Count; i++)
                    {
                        for (int j = 64; j <= 75; j++)
                        {
                            UsbPDHelper.TryGetHeaderMsgElement(discRespPdMsg.PdoList[i], (PDOEnum)j, out PDOElement svidField);
                            if (svidField != null && svidField.PdoType == (PDOEnum)j && (int)svidField.DecValue == svidValue)
                            {
                                index = (j - 64);
                                break;
                            }
                        }
                        // Breaking here stops the outer scan too, so only the first match in
                        // data-object order counts.
                        if (index != -1)
                            break;
                    }
                }
                else
                    index = -1;
            }
            catch (Exception ex)
            {
                LogExceptionIntoDebugLogger(ex);
            }
            return index;
        }
        /// <summary>
        /// Uses Is_DP_SVID_Available to set PASS or FAIL for the DisplayPort SVID, and always adds
        /// a description line with the protocol index. The return value matches the result
        /// recorded.
        /// </summary>
        public bool Validate_UUT_DiscRespMsg_DPSVID(PDTestResult valTestResult, PDMessage discMessageRespPdMsg)
        {
            bool result = false;
            try
            {
                result = Is_DP_SVID_Available(discMessageRespPdMsg);
                if (result)
                {
                    valTestResult.UpdateTestResult(TestResult.PASS);
                    valTestResult.UpdateTestDesc(string.Format("[{0}] {1} message SVID {2} at protocol index {3}.",TestResult.PASS.DeclaredName(), discMessageRespPdMsg, PDSpecLimits.DP_SID, discMessageRespPdMsg.ActualGlobalIndex), -1);
                }
                else
                {
                    valTestResult.UpdateTestResult(TestResult.FAIL);
                    valTestResult.UpdateTestDesc(string.Format("[{0}] SVID {1} is not present at protocol index {2}.",TestResult.FAIL.DeclaredName(),PDSpecLimits.DP_SID, discMessageRespPdMsg.ActualGlobalIndex), -1);
                }
            }
            catch (Exception ex)
            {
                LogExceptionIntoDebugLogger(ex);
            }
            return result;
        }
        /// <summary>
        /// Builds the expected Discover Modes VDO for DPAM 2.0, where cable support, active
        /// component and DPAM version must be 0. Signalling must be 1, and each pin assignment list
        /// allows two bit patterns. These go to the SOP' Discover Mode checker with isDiscMode set.
        /// </summary>
        public void ValidationDiscoverModeDPAMVersion2_0(PDTestResult valTestResult, PDMessage discModeRespPdMsg)
        {
            try
            {
                VDMFieldsDataModel vdmFields = new VDMFieldsDataModel { CableSupport = new List<int> { 0 }, ActiveComponent = new List<int> { 0 }, DpSignal = new List<int> { 1 }, DfpdPinAssignment = new List<int> { 0b1100, 0b10000 }, UfpdPinAssignment = new List<int> { 0b1100, 0b10000 }, DpamVersion = new List<int> { 0 } };
                vdmFields.isDiscMode = true;
                Validate_Tester_SOP1_Discover_Mode_Configuration(valTestResult, discModeRespPdMsg, vdmFields);
            }
            catch (Exception ex)
            {
                LogExceptionIntoDebugLogger(ex);
            }
        }
        /// <summary>
        /// Builds the expected Discover Modes VDO for DPAM 2.1 from the VIF SOP' DisplayPort
        /// capabilities. Cable support may be 0 or 1, active component 0 to 3, and the DPAM version
        /// must be 0b001.
        /// </summary>
        private void ValidationDiscoverModeDPAMVersion2_1(PDTestResult valTestResult, PDMessage discModeRespPdMsg)
        {
            try
            {
                var VIfDPConfigComponent = ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS().GetDPOptionalContent();
                var dictDisplayPortCapabilities = VIfDPConfigComponent.SOPP_DisplayPort_Capabilities;
                // Takes the signalling rate from the first capability entry only. An empty
                // dictionary gives the enum's default value through FirstOrDefault.
                SOPP_DP_Signaling_Rate dpSignalRate = dictDisplayPortCapabilities.Values.Select(v => v.GetVifElement(USB_PD_Module_C2_Enums.SOPP_UFP_D_DpSignaling)).FirstOrDefault();
                VDMFieldsDataModel vdmFields = new VDMFieldsDataModel { CableSupport = new List<int> { 0, 1 }, ActiveComponent = new List<int> { 0, 1, 2, 3 }, DpSignal = new List<int> { (int)dpSignalRate }, DfpdPinAssignment = new List<int> { GetSOP_P_PinAssignmentVIFValue(valTestResult, USB_PD_Module_C2_Enums.SOPP_UFP_D_PinAssignment) }, UfpdPinAssignment = new List<int> { GetSOP_P_PinAssignmentVIFValue(valTestResult, USB_PD_Module_C2_Enums.SOPP_DFP_D_PinAssignment) }, DpamVersion = new List<int> { 0b001 } };
                vdmFields.isDiscMode = true;
                Validate_Tester_SOP1_Discover_Mode_Configuration(valTestResult, discModeRespPdMsg, vdmFields);
            }
            catch (Exception ex)
            {
                LogExceptionIntoDebugLogger(ex);
            }
        }
        /// <summary>
        /// Chooses the expected-value set from the response's DPAM version field: 0 selects the 2.0
        /// rules and 1 selects the 2.1 rules. Any other value, or a missing field, records FAIL
        /// without checking the other fields.
        /// </summary>
        public void ValidateDiscoverModeVDODPAMVer2_0_2_1(PDMessage discModeRespPdMsgSOP1, PDTestResult valDiscMode)
        {
            try
            {
                UsbPDHelper.TryGetPayloadMsgElement(discModeRespPdMsgSOP1.PdoList, PDOEnum.DpamVersion, out PDOElement dpVersion);
                if (dpVersion != null && dpVersion.DecValue == 0)
                {
                    ValidationDiscoverModeDPAMVersion2_0(valDiscMode, discModeRespPdMsgSOP1);
                }
                else if (dpVersion != null && dpVersion.DecValue == 1)
                {
                    ValidationDiscoverModeDPAMVersion2_1(valDiscMode, discModeRespPdMsgSOP1);
                }
                else
                {
                    valDiscMode.UpdateTestResult(TestResult.FAIL);
                    valDiscMode.UpdateTestDesc(string.Format("Check value of {0} at protocol index {1}", PDOEnum.DpamVersion.DeclaredName(), discModeRespPdMsgSOP1.ActualGlobalIndex), -1);
                }
            }
            catch (Exception ex)
            {
                LogExceptionIntoDebugLogger(ex);
            }
        }
        /// <summary>
        /// Reads the message header and requires its DO_ACK field to decode to 1. A pass only adds
        /// a description line and returns true. A mismatch sets FAIL. If the field is missing,
        /// dataObj is null and the dereference throws, so the method logs it, returns false and
        /// leaves the result unchanged.
        /// </summary>
        public bool Validate_UUT_EnterMode_Resp_DataObjField(PDTestResult valTestResult, PDMessage discMessageRespPdMsg)
        {
            bool result = false;
            try
            {
                PDOData headerInfo = UsbPDHelper.GetHeaderDetails(discMessageRespPdMsg.Header, discMessageRespPdMsg.sopType, discMessageRespPdMsg.msgType);
                UsbPDHelper.TryGetHeaderMsgElement(headerInfo, PDOEnum.DO_ACK, out PDOElement dataObj);
                if ((int)dataObj.DecValue == 1)
                {
                    valTestResult.UpdateTestDesc(string.Format("[{0}] {1} message {2} = {3} at protocol index {4}",TestResult.PASS.DeclaredName(), discMessageRespPdMsg, PDOEnum.DO_ACK.DeclaredName(), dataObj.DecValue, discMessageRespPdMsg.ActualGlobalIndex), -1);
                    result = true;
                }
                else
                {
                    valTestResult.UpdateTestResult(TestResult.FAIL);
                    valTestResult.UpdateTestDesc(string.Format("[{0}] check the value of {1} at protocol index {2} ",TestResult.FAIL.DeclaredName(), PDOEnum.DO_ACK.DeclaredName(), discMessageRespPdMsg.ActualGlobalIndex), -1);
                }
            }
            catch (Exception ex)
            {
                LogExceptionIntoDebugLogger(ex);
            }
            return result;
        }
        /// <summary>
        /// Requires the payload SVID field to equal DP_SID. A match adds a PASS line without
        /// changing the result, and a mismatch sets FAIL. If the field is missing, the null
        /// dereference is only logged, and the method returns false without recording a result.
        /// </summary>
        public bool Validate_UUT_DiscEnterMode_DPSVID(PDTestResult valTestResult, PDMessage discMessageRespPdMsg)
        {
            bool result = false;
            try
            {
                UsbPDHelper.TryGetPayloadMsgElement(discMessageRespPdMsg.PdoList, PDOEnum.SVID, out PDOElement dpsvid);
                if ((int)dpsvid.DecValue == PDSpecLimits.DP_SID)
                {
                    valTestResult.UpdateTestDesc(string.Format("[{0}] {1} message SVID {2} at protocol index {3}",TestResult.PASS.DeclaredName(), discMessageRespPdMsg, PDSpecLimits.DP_SID, discMessageRespPdMsg.ActualGlobalIndex), -1);
                    result = true;
                }
                else
                {
                    valTestResult.UpdateTestResult(TestResult.FAIL);
                    valTestResult.UpdateTestDesc(string.Format("[{0}] check value of SVID at protocol index {1} ",TestResult.FAIL.DeclaredName(), discMessageRespPdMsg.ActualGlobalIndex), -1);
                }
            }
            catch (Exception ex)
            {
                LogExceptionIntoDebugLogger(ex);
            }
            return result;
        }
    }
}
