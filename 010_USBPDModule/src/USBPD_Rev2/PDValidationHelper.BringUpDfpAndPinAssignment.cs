/*
 * Checks a captured USB PD message trace, held in CurrentIterationDetails, for a DP alternate-mode
 * bring-up run by the unit under test as DFP, and records pass, fail or NA outcomes into
 * PDTestResult objects. The two bring-up methods chain their stages in order: tVBUSOn and first
 * Source Capabilities timing, the explicit contract, then the Discover Identity, Discover SVIDs,
 * Discover Modes and Enter Mode AMSs, with DP Status and DP Configuration in the first. Each
 * stage's search starts from the sequence the stage before it matched. The AMS search bounds come
 * from the iteration's iStAmsList and iSPAmsList, and several methods move iStAmsList forward so
 * later searches on that iteration start further on. Smaller helpers build the expected VDM field
 * values, check one payload element or a voltage against limits, and pick a VCONN power offset;
 * exceptions are logged and the result reached so far is returned.
 */
using AppFrameWork;
using NorveVo;
using NorveVo.AMS_validation;
using SelvaDex;
using System;
using System.Collections.Generic;
using System.Linq;
using TestCaseHelper;
using USB_PDModule.DisplayPortTests;


namespace USB_PDModule.USBPD_Rev2
{
    public partial class PDValidationHelper
    {
        /// <summary>
        /// Runs the SOP bring-up chain, with isResult carrying the outcome of the latest stage that
        /// ran. Each VDM stage runs only when the stage before it passed and its own flag in
        /// vDMFieldsDataModel is set, so a cleared flag ends the chain there and keeps the earlier
        /// result. The caller's vDMFieldsDataModel is changed, because its Discover Modes
        /// expectations are overwritten before that check runs.
        /// </summary>
        public bool BringUp_10_1_2_DFP_SOP(PDTestResult valTestResult, VDMFieldsDataModel vDMFieldsDataModel, CurrentIterationDetails objCurrentIterationDetail, int iOccurance, out AtomicMessageSequence lastSuccesfullAms)
        {
            bool isResult = false;
            lastSuccesfullAms = null;
            try
            {
                // Every sub-result is created up front so that all eight can be attached at the
                // end, including those for stages the chain never reached.
                PDTestResult valTVBUSOnTFirstSourceCap = new PDTestResult("tVBUSOn and tFirstSourceCap check", "");
                PDTestResult valUUTPDC = new PDTestResult("Explicit PD Contract check", "");
                PDTestResult valDiscIdSOP = new PDTestResult($"{SOP_TYPE.SOP.DeclaredName()} {VDM_CMD.Discover_Identity.DeclaredName()} check", "");
                PDTestResult valDiscSVIDSOP = new PDTestResult($"{SOP_TYPE.SOP.DeclaredName()} {VDM_CMD.Discover_SVIDs.DeclaredName()} check", "");
                PDTestResult valDiscModeSOP = new PDTestResult($"{SOP_TYPE.SOP.DeclaredName()} {VDM_CMD.Discover_Modes_DP.DeclaredName()} check", "");
                PDTestResult valEnterModeSOP = new PDTestResult($"{SOP_TYPE.SOP.DeclaredName()} {VDM_CMD.Enter_Mode.DeclaredName()} check", "");
                PDTestResult valDPStatusSOP = new PDTestResult($"{SOP_TYPE.SOP.DeclaredName()} {VDM_CMD.DP_Status.DeclaredName()} check", "");
                PDTestResult valDPConfigSOP = new PDTestResult($"{SOP_TYPE.SOP.DeclaredName()} {VDM_CMD.DP_Configuration.DeclaredName()} check", "");

                // The timing check works on the message-list bounds, iStMsgList and iSpMsgList.
                // The contract and VDM checks that follow work on the AMS-list bounds, iStAmsList
                // and iSPAmsList.
                isResult = Validate_tVBUSON_tFirstSourceCap(valTVBUSOnTFirstSourceCap, objCurrentIterationDetail.msgList, objCurrentIterationDetail.iStMsgList, objCurrentIterationDetail.iSpMsgList);
                if (isResult)
                {
                    // The contract check fills lastSuccesfullAms first, so when isDiscID is false
                    // the caller still gets the contract sequence.
                    isResult = Initial_UUT_PDC_Check(valUUTPDC, iOccurance, objCurrentIterationDetail.iStAmsList, objCurrentIterationDetail.iSPAmsList, out lastSuccesfullAms);
                    if (isResult && vDMFieldsDataModel.isDiscID)
                    {
                        PDMessage messageSOPDiscID = null;
                        AtomicMessageSequence sopDiscIDAmsSeq = null;
                        // Discover Identity is searched from the iteration's own iStAmsList. Each
                        // later stage replaces that start with the AmsIndex of the sequence
                        // matched before it.
                        isResult = Validate_Alt_Mode_Sequence(valDiscIdSOP, objCurrentIterationDetail.msgList, iOccurance, objCurrentIterationDetail.iStAmsList, objCurrentIterationDetail.iSPAmsList, AMSName.Discover_Identity_DFP, VDM_CMD.Discover_Identity, VDM_CMD_Type.Req, ref messageSOPDiscID, ref sopDiscIDAmsSeq);
                        // This is assigned before isResult is tested, so after a failed search the
                        // out value holds whatever sequence this call returned.
                        lastSuccesfullAms = sopDiscIDAmsSeq;
                        if (isResult)
                        {
                            // The first element of the matched AMS records the msgList index of
                            // the message actually obtained. That message is reloaded so its VDM
                            // command can be confirmed before the DPAM version is read from it.
                            int activeSeqIndex = sopDiscIDAmsSeq.ExpAMS.AmsElement[0].ObtainedPDMsgIndex;
                            PDMessage discIDSOP1 = objCurrentIterationDetail.msgList[activeSeqIndex];

                            // A null message, or one that does not carry Discover Identity, skips
                            // the remaining stages and leaves isResult as the search above set it.
                            if (discIDSOP1 != null && discIDSOP1.vdmCmd == VDM_CMD.Discover_Identity)
                            {
                                // The version read here becomes the expected DpamVersion in the
                                // Discover Modes check. When the read fails (isResultVal false),
                                // no later stage runs.
                                SOPP_DPAM_Version dpamVersion = Get_DPAM_Version_from_DiscoverID_SVID(discIDSOP1, valDiscIdSOP, out bool isResultVal);

                                if (isResultVal && vDMFieldsDataModel.isDiscSVID)
                                {
                                    PDMessage messageSOPDiscSVID = null;
                                    AtomicMessageSequence sopDiscSVIDAmsSeq = null;
                                    // Passing sopDiscIDAmsSeq.AmsIndex instead of iStAmsList makes
                                    // the SVID search begin at the Discover Identity sequence just
                                    // matched, not at the start of the iteration's window.
                                    isResult = Validate_Alt_Mode_Sequence(valDiscSVIDSOP, objCurrentIterationDetail.msgList, iOccurance, sopDiscIDAmsSeq.AmsIndex, objCurrentIterationDetail.iSPAmsList, AMSName.Discover_SVIDs_DFP, VDM_CMD.Discover_SVIDs, VDM_CMD_Type.Req, ref messageSOPDiscSVID, ref sopDiscSVIDAmsSeq);
                                    lastSuccesfullAms = sopDiscSVIDAmsSeq;
                                    if (isResult)
                                    {
                                        // Check whether the device has the DP SVID or not
                                        if (Is_DP_SVID_Available(messageSOPDiscSVID, null) && vDMFieldsDataModel.isDiscMode)
                                        {
                                            // These assignments overwrite the caller's lists for
                                            // the Discover Modes response check. PortCapability 3
                                            // and both pin assignment values of 28 are fixed here;
                                            // only DpamVersion comes from the trace.
                                            vDMFieldsDataModel.PortCapability = new List<int> { 3 };
                                            vDMFieldsDataModel.DpSignal = new List<int> { 1 };
                                            vDMFieldsDataModel.RecepIndication = new List<int> { 1 };
                                            vDMFieldsDataModel.USB2_Signaling = new List<int> { 1 };
                                            vDMFieldsDataModel.DfpdPinAssignment = new List<int> { 28 };
                                            vDMFieldsDataModel.UfpdPinAssignment = new List<int> { 28 };
                                            vDMFieldsDataModel.DpamVersion = new List<int> { (int)dpamVersion };
                                            vDMFieldsDataModel.isDiscMode = true;
                                            // Validate_UUT_DiscMode_Resp_SOP reads its bounds from
                                            // objCurrentIterationDetail and replaces
                                            // lastSuccesfullAms. The AmsIndex of that replacement
                                            // then starts the Enter Mode search.
                                            isResult = Validate_UUT_DiscMode_Resp_SOP(valDiscModeSOP, iOccurance, objCurrentIterationDetail, out lastSuccesfullAms, vDMFieldsDataModel);
                                            // Validate DP Mode Entry
                                            if (isResult && vDMFieldsDataModel.isDPEnterMode)
                                            {
                                                PDMessage enterMessage = null;
                                                AtomicMessageSequence enterAMSSeq = null;
                                                // Enter Mode, DP Status and DP Configuration each
                                                // start their search at the AmsIndex of the sequence
                                                // validated just before them.
                                                isResult = Validate_Alt_Mode_Sequence(valEnterModeSOP, objCurrentIterationDetail.msgList, iOccurance, lastSuccesfullAms.AmsIndex, objCurrentIterationDetail.iSPAmsList, AMSName.Discover_Mode_EnterMode_DFP, VDM_CMD.Enter_Mode, VDM_CMD_Type.Req, ref enterMessage, ref enterAMSSeq);
                                                lastSuccesfullAms = enterAMSSeq;

                                                if (isResult && vDMFieldsDataModel.isDPStatus)
                                                {
                                                    PDMessage statusMessage = null;
                                                    AtomicMessageSequence statusAMSSeq = null;
                                                    isResult = Validate_Alt_Mode_Sequence(valDPStatusSOP, objCurrentIterationDetail.msgList, iOccurance, enterAMSSeq.AmsIndex, objCurrentIterationDetail.iSPAmsList, AMSName.Discover_Mode_DPStatus_DFP, VDM_CMD.DP_Status, VDM_CMD_Type.Req, ref statusMessage, ref statusAMSSeq);
                                                    lastSuccesfullAms = statusAMSSeq;
                                                    if (isResult && vDMFieldsDataModel.isDPConfig)
                                                    {
                                                        PDMessage configMessage = null;
                                                        AtomicMessageSequence configAMSSeq = null;
                                                        isResult = Validate_Alt_Mode_Sequence(valDPConfigSOP, objCurrentIterationDetail.msgList, iOccurance, statusAMSSeq.AmsIndex, objCurrentIterationDetail.iSPAmsList, AMSName.Discover_Mode_DPConfiguration_DFP, VDM_CMD.DP_Configuration, VDM_CMD_Type.Req, ref configMessage, ref configAMSSeq);
                                                        lastSuccesfullAms = configAMSSeq;
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
                // This point is reached only when no exception was thrown. Each sub-result is
                // attached in chain order whether or not its stage ran.
                AddTestResult(valTestResult, valTVBUSOnTFirstSourceCap);
                AddTestResult(valTestResult, valUUTPDC);
                AddTestResult(valTestResult, valDiscIdSOP);
                AddTestResult(valTestResult, valDiscSVIDSOP);
                AddTestResult(valTestResult, valDiscModeSOP);
                AddTestResult(valTestResult, valEnterModeSOP);
                AddTestResult(valTestResult, valDPStatusSOP);
                AddTestResult(valTestResult, valDPConfigSOP);
            }
            catch (Exception ex)
            {
                // After an exception none of the sub-results are attached, and the method returns
                // isResult as it stood when the exception occurred.
                LogExceptionIntoDebugLogger(ex);
            }
            return isResult;
        }

        /// <summary>
        /// Runs the chain up to Enter Mode with its own expected Discover Modes values and returns
        /// the Enter Mode sequence through enterModeMessageSeq, which stays null unless Enter Mode
        /// passes. Unlike the bring-up method it has no per-stage flags, it records a Hard Reset
        /// check, and it moves the caller's iStAmsList forward.
        /// </summary>
        public bool ValidateDPStatusUpdateAndPortResolution(PDTestResult valTestResult, CurrentIterationDetails objCurentIterationDetail, int iOccurance, out AtomicMessageSequence enterModeMessageSeq)
        {
            bool isResult = false;
            enterModeMessageSeq = null;
            try
            {
                PDTestResult valTVBUSOnTFirstSourceCap = new PDTestResult("tVBUSOn and tFirstSourceCap check", "");
                PDTestResult valHardReset = new PDTestResult($"{MsgType.Hard_Reset.DeclaredName()} message is received from the {OriginType.DUT.DeclaredName()} before the {SOP_TYPE.SOP_1.DeclaredName()} {VDM_CMD.Discover_Identity.DeclaredName()} check", "");
                PDTestResult valUUTPDC = new PDTestResult("Explicit PD Contract check", "");
                PDTestResult valDiscIdSOP = new PDTestResult($"{SOP_TYPE.SOP.DeclaredName()} {VDM_CMD.Discover_Identity.DeclaredName()} check", "");
                PDTestResult valDiscSVIDSOP = new PDTestResult($"{SOP_TYPE.SOP.DeclaredName()} {VDM_CMD.Discover_SVIDs.DeclaredName()} check", "");
                PDTestResult valDiscModeSOP = new PDTestResult($"{SOP_TYPE.SOP.DeclaredName()} {VDM_CMD.Discover_Modes_DP.DeclaredName()} check", "");
                PDTestResult valEnterModeSOP = new PDTestResult($"{VDM_CMD.Enter_Mode.DeclaredName()} check", "");

                isResult = Validate_tVBUSON_tFirstSourceCap(valTVBUSOnTFirstSourceCap, objCurentIterationDetail.msgList, objCurentIterationDetail.iStMsgList, objCurentIterationDetail.iSpMsgList);
                if (isResult)
                {
                    // The Hard Reset check writes only into valHardReset. Its outcome neither
                    // gates the chain nor changes isResult.
                    ValidateDFPUUTSop1DiscIdAms(valHardReset, objCurentIterationDetail.msgList, objCurentIterationDetail.iStAmsList, objCurentIterationDetail.iSPAmsList, 0, objCurentIterationDetail.iStMsgList, objCurentIterationDetail.iSpMsgList, false);
                    // The contract sequence is not used again; the Discover Identity search still
                    // starts from the iteration's iStAmsList.
                    isResult = Initial_UUT_PDC_Check(valUUTPDC, iOccurance, objCurentIterationDetail.iStAmsList, objCurentIterationDetail.iSPAmsList, out AtomicMessageSequence initiaPDCSeq);
                    if (isResult)
                    {
                        PDMessage messageSOPDiscID = null;
                        AtomicMessageSequence sopDiscIDAmsSeq = null;
                        isResult = Validate_Alt_Mode_Sequence(valDiscIdSOP, objCurentIterationDetail.msgList, iOccurance, objCurentIterationDetail.iStAmsList, objCurentIterationDetail.iSPAmsList, AMSName.Discover_Identity_DFP, VDM_CMD.Discover_Identity, VDM_CMD_Type.Req, ref messageSOPDiscID, ref sopDiscIDAmsSeq);
                        if (isResult)
                        {
                            int activeSeqIndex = sopDiscIDAmsSeq.ExpAMS.AmsElement[0].ObtainedPDMsgIndex;
                            PDMessage discIDSOP1 = objCurentIterationDetail.msgList[activeSeqIndex];

                            // Confirms that the message behind the matched AMS's first element
                            // carries Discover Identity before the DPAM version is taken from it.
                            if (discIDSOP1.vdmCmd == VDM_CMD.Discover_Identity)
                            {
                                SOPP_DPAM_Version dpamVersion = Get_DPAM_Version_from_DiscoverID_SVID(discIDSOP1, valDiscIdSOP, out bool isDiscIdResult);

                                if (isDiscIdResult)
                                {
                                    PDMessage messageSOPDiscSVID = null;
                                    AtomicMessageSequence sopDiscSVIDAmsSeq = null;
                                    isResult = Validate_Alt_Mode_Sequence(valDiscSVIDSOP, objCurentIterationDetail.msgList, iOccurance, sopDiscIDAmsSeq.AmsIndex, objCurentIterationDetail.iSPAmsList, AMSName.Discover_SVIDs_DFP, VDM_CMD.Discover_SVIDs, VDM_CMD_Type.Req, ref messageSOPDiscSVID, ref sopDiscSVIDAmsSeq);

                                    if (isResult)
                                    {
                                        // Check whether the device has the DP SVID or not
                                        if (Is_DP_SVID_Available(messageSOPDiscSVID, null))
                                        {
                                            // Moving iStAmsList to the SVID sequence makes both
                                            // the Discover Modes check, which reads the iteration
                                            // object, and the Enter Mode search start there. The
                                            // change stays on the caller's CurrentIterationDetails
                                            // after this method returns.
                                            objCurentIterationDetail.iStAmsList = sopDiscSVIDAmsSeq.AmsIndex;
                                            // A fresh expectation model is built, so nothing the
                                            // caller passed in is altered. It uses PortCapability
                                            // 1 and DFPDPinAssign.None for DfpdPinAssignment where
                                            // the bring-up method uses 3 and 28; UfpdPinAssignment
                                            // stays 28.
                                            VDMFieldsDataModel vDMFieldsDataModel = new VDMFieldsDataModel();
                                            vDMFieldsDataModel.PortCapability = new List<int> { 1 };
                                            vDMFieldsDataModel.DpSignal = new List<int> { 1 };
                                            vDMFieldsDataModel.RecepIndication = new List<int> { 1 };
                                            vDMFieldsDataModel.USB2_Signaling = new List<int> { 1 };
                                            vDMFieldsDataModel.DfpdPinAssignment = new List<int> { (int)DFPDPinAssign.None };
                                            vDMFieldsDataModel.UfpdPinAssignment = new List<int> { 28 };
                                            vDMFieldsDataModel.DpamVersion = new List<int> { (int)dpamVersion };
                                            vDMFieldsDataModel.isDiscMode = true;
                                            // The Discover Modes sequence is discarded, and Enter
                                            // Mode is searched from iStAmsList as set above.
                                            isResult = Validate_UUT_DiscMode_Resp_SOP(valDiscModeSOP, iOccurance, objCurentIterationDetail, out _, vDMFieldsDataModel);
                                            if (isResult)
                                            {
                                                PDMessage enterMessage = null;
                                                AtomicMessageSequence enterAMSSeq = null;
                                                isResult = Validate_Alt_Mode_Sequence(valEnterModeSOP, objCurentIterationDetail.msgList, iOccurance, objCurentIterationDetail.iStAmsList, objCurentIterationDetail.iSPAmsList, AMSName.Discover_Mode_EnterMode_DFP, VDM_CMD.Enter_Mode, VDM_CMD_Type.Req, ref enterMessage, ref enterAMSSeq);
                                                if (isResult)
                                                {
                                                    enterModeMessageSeq = enterAMSSeq;
                                                }
                                            }
                                        }
                                        else
                                        {
                                            // Only the SVID sub-result is marked Fail here.
                                            // Because of the null-conditional access, the
                                            // description prints an empty index when no SVID
                                            // message was captured.
                                            valDiscSVIDSOP.UpdateTestResult(TestResult.Fail);
                                            valDiscSVIDSOP.UpdateTestDesc(string.Format("[{0}] {1} failed to set the DP_SID (0xFF01) in {2} ACK PD Message.{3}{4}", TestResult.Fail.DeclaredName(), OriginType.UUT.DeclaredName(), VDM_CMD.Discover_SVIDs.DeclaredName(), UsbPDHelper.PacketDesc, messageSOPDiscSVID?.ActualGlobalIndex));
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
                AddTestResult(valTestResult, valTVBUSOnTFirstSourceCap);
                AddTestResult(valTestResult, valHardReset);
                AddTestResult(valTestResult, valUUTPDC);
                AddTestResult(valTestResult, valDiscIdSOP);
                AddTestResult(valTestResult, valDiscSVIDSOP);
                AddTestResult(valTestResult, valDiscModeSOP);
                AddTestResult(valTestResult, valEnterModeSOP);
            }
            catch (Exception ex)
            {
                LogExceptionIntoDebugLogger(ex);
            }
            return isResult;
        }
        /// <summary>
        /// Looks up the payload element named by pdoEnumVal in a message's PDO list and passes when
        /// its decimal value is one of expectedDPSrcSnkValue. For example, with expected {1, 2} and
        /// a decoded value of 2, obtainedDPSrcSnkValue becomes 2 and the method returns true. With
        /// isUpdateRslt false only the return value and the out value change, and valTestResult is
        /// untouched.
        /// </summary>
        public bool ValidateVDMMessagePDElementValue(PDTestResult valTestResult, PDMessage discStatusMessage, List<int> expectedDPSrcSnkValue, bool isTesterMsg, out int obtainedDPSrcSnkValue, PDOEnum pdoEnumVal, bool isTestResultNA = false, bool isUpdateRslt = true)
        {
            bool isResult = false;
            // This stays 0 whenever the element is missing or its value is not in the expected
            // list, so the return value, not a 0 here, tells whether a value was read.
            obtainedDPSrcSnkValue = 0;
            try
            {
                // The return value of the Try call is not used; a missing element is detected by
                // the null check that follows.
                UsbPDHelper.TryGetPayloadMsgElement(discStatusMessage.PdoList, pdoEnumVal, out PDOElement dpSrcSnkConnect);
                if (dpSrcSnkConnect != null && expectedDPSrcSnkValue.Contains((int)dpSrcSnkConnect.DecValue))
                {
                    obtainedDPSrcSnkValue = (int)dpSrcSnkConnect.DecValue;
                    isResult = true;
                    if (isUpdateRslt) valTestResult.UpdateTestResult(TestResult.Pass);
                    if (isUpdateRslt) valTestResult.UpdateTestDesc(string.Format("[{0}] {1} received value is {2} at protocol index {3}", TestResult.Pass.DeclaredName(), pdoEnumVal.DeclaredName(), dpSrcSnkConnect.DecValue, discStatusMessage.ActualGlobalIndex));
                }
                else if (isUpdateRslt)
                {
                    string testerMessage = string.Empty;
                    // With isTestResultNA set, a mismatch is recorded as NA with an NA label.
                    // Otherwise GetTester_UUTTestRes, given valTestResult and isTesterMsg, fills
                    // the bracketed label.
                    if (isTestResultNA)
                    {
                        valTestResult.UpdateTestResult(TestResult.NA);
                        testerMessage = TestResult.NA.DeclaredName();
                    }
                    else
                    {
                        GetTester_UUTTestRes(valTestResult, isTesterMsg, ref testerMessage);
                    }
                    valTestResult.UpdateTestResult(valTestResult.TestResult);
                    valTestResult.UpdateTestDesc(string.Format("[{0}] Check {1} received value at protocol index {2}", testerMessage, pdoEnumVal.DeclaredName(), discStatusMessage.ActualGlobalIndex));
                }
            }
            catch (Exception ex)
            {
                LogExceptionIntoDebugLogger(ex);
            }
            return isResult;
        }

        /// <summary>
        /// Finds the DP Configuration AMS of the given SOP type and, when a sequence comes back,
        /// checks its timing and fields. The return value reflects only the sequence search,
        /// because the timing and field checks write into valDPConfigSOP without changing isResult.
        /// </summary>
        public bool ValidateDp_Configuration(PDTestResult valDPConfigSOP, int iOccurrence, CurrentIterationDetails objCurrentIterationDetail, SOPP_DPAM_Version uutDpamVersion, PDMessage discModeRespPdMsgSOP1 = null, AtomicMessageSequence dpStatusAmsSeq = null, SOP_TYPE sopType = SOP_TYPE.SOP)
        {
            bool isResult = false;
            try
            {
                PDMessage messageSOPDPConfig = null;
                AtomicMessageSequence sopDPCofigAmsSeq = null;
                // This model is replaced through ref inside ValidateDPConfigureAMS before anything
                // reads it.
                VDMFieldsDataModel vdmFieldsDataModel = new VDMFieldsDataModel();
                isResult = Validate_Alt_Mode_Sequence(valDPConfigSOP, objCurrentIterationDetail.msgList, iOccurrence, objCurrentIterationDetail.iStAmsList, objCurrentIterationDetail.iSPAmsList, AMSName.Discover_Mode_DPConfiguration_DFP, VDM_CMD.DP_Configuration, VDM_CMD_Type.Req, ref messageSOPDPConfig, ref sopDPCofigAmsSeq, false, sopType);
                // The sequence is examined whenever one was returned, even when the search itself
                // reported failure.
                if (sopDPCofigAmsSeq != null)
                {
                    if (sopType == SOP_TYPE.SOP)
                    {
                        // The tester timeout check, measured against dpStatusAmsSeq, runs only for
                        // SOP traffic.
                        Validate_Tester_Timeout(valDPConfigSOP, sopDPCofigAmsSeq, dpStatusAmsSeq);
                    }

                    // The obtained message is reloaded and must carry DP_Configuration before its
                    // fields are checked. If it does not, the field checks are skipped but the AMS
                    // start still advances below.
                    int activeSeqIndex = sopDPCofigAmsSeq.ExpAMS.AmsElement[0].ObtainedPDMsgIndex;
                    PDMessage dpConfigSOP = objCurrentIterationDetail.msgList[activeSeqIndex];

                    if (dpConfigSOP != null && dpConfigSOP.vdmCmd == VDM_CMD.DP_Configuration)
                    {
                        ValidateDPConfigureAMS(objCurrentIterationDetail, ref vdmFieldsDataModel, uutDpamVersion, discModeRespPdMsgSOP1);
                        Validate_DP_Configuration(valDPConfigSOP, dpConfigSOP, vdmFieldsDataModel, sopType:sopType);
                    }
                    // iStAmsList moves to the configuration sequence so later searches on this
                    // iteration start there. This happens whenever a sequence was returned,
                    // whether the search passed or failed.
                    objCurrentIterationDetail.iStAmsList = sopDPCofigAmsSeq.AmsIndex;
                }
            }
            catch (Exception ex)
            {
                LogExceptionIntoDebugLogger(ex);
            }
            return isResult;
        }

        /// <summary>
        /// Builds, through ref, the expected DP Configuration fields for the version in
        /// uutDpamVersion. SelectConfigure 2 and UfpdPinAssignment {4, 8, 16} are always set. DP14
        /// gets fixed values; DP20 gets a version from the VIF plus signaling, cable and
        /// active-component values copied from a Discover Modes response. For any other version
        /// those four lists stay empty, and an exception before the assignment leaves the caller's
        /// model as it was.
        /// </summary>
        public void ValidateDPConfigureAMS(CurrentIterationDetails objCurrentIterationDetail, ref VDMFieldsDataModel vdmFieldsData, SOPP_DPAM_Version uutDpamVersion, PDMessage discModeRespPdMsgSOP1 = null, bool isSVDM = false, bool IsDpamVersionFixed = false)
        {
            try
            {
                // Validate Dp_Config
                GetDesiredAMS_Param getDesiredAminsParam = new GetDesiredAMS_Param(objCurrentIterationDetail.iStAmsList, objCurrentIterationDetail.iSPAmsList, AMSName.Discover_Mode_DPConfiguration_DFP, SOP_TYPE.SOP_1);

                AtomicMessageSequence dpConfigAMSSeq = GetDesiredAMS(getDesiredAminsParam);

                VIFOptionalComponentModel ofOptionalContent = ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS().GetDPOptionalContent();
                Dictionary<int, VIFComplexType> displayPortProductSummary = ofOptionalContent.DisplayPort_Product_Summary;
                // Takes the SOP DPAM version from the first DisplayPort product summary entry in
                // the VIF model. It falls back to DPAM_Version.DP20 when the summary is empty or
                // that entry yields null.
                DPAM_Version uutDpamsVersion = displayPortProductSummary.Values.Select(v => v.GetVifElement(USB_PD_Module_C2_Enums.SOP_DPAM_Version)).FirstOrDefault() ?? DPAM_Version.DP20;
                vdmFieldsData = new VDMFieldsDataModel()
                {
                    SelectConfigure = new List<int> { 2 },
                    UfpdPinAssignment = new List<int> { 4, 8, 16 },
                    DpSignal = new List<int>(),
                    CableSupport = new List<int>(),
                    ActiveComponent = new List<int>(),
                    DpamVersion = new List<int>(),
                    isDPConfig = true
                };
                if (uutDpamVersion == SOPP_DPAM_Version.DP14)
                {
                    // For DP14 the expected values are fixed: DpSignal 1, CableSupport 0,
                    // ActiveComponent 0, and the DP14 version number.
                    vdmFieldsData.DpSignal = new List<int> { 1 };
                    vdmFieldsData.CableSupport = new List<int> { 0 };
                    vdmFieldsData.ActiveComponent = new List<int> { 0 };
                    vdmFieldsData.DpamVersion = new List<int> { (int)SOPP_DPAM_Version.DP14 };
                }
                else if (uutDpamVersion == SOPP_DPAM_Version.DP20)
                {
                    // For DP20 the expected version comes from the VIF rather than from
                    // uutDpamVersion, so a VIF that states another version changes the
                    // expectation.
                    vdmFieldsData.DpamVersion = new List<int> { (int)uutDpamsVersion };
                    // Without a Discover Modes response that has payload elements, the three lists
                    // stay empty.
                    if (discModeRespPdMsgSOP1 != null && discModeRespPdMsgSOP1.PdoList?.Count > 0)
                    {
                        AddPayloadValue(discModeRespPdMsgSOP1, PDOEnum.DP_Signaling_Support, vdmFieldsData.DpSignal);
                        AddPayloadValue(discModeRespPdMsgSOP1, PDOEnum.Cable_SupportDFP, vdmFieldsData.CableSupport);
                        AddPayloadValue(discModeRespPdMsgSOP1, PDOEnum.Active_Component, vdmFieldsData.ActiveComponent);
                    }
                }
            }
            catch (Exception ex)
            {
                LogExceptionIntoDebugLogger(ex);
            }
        }
        /// <summary>
        /// Appends the element's ParamValue, not its DecValue, to targetList only when the lookup
        /// succeeds. A missing element leaves the list unchanged; for example, a response without
        /// Active_Component leaves ActiveComponent empty.
        /// </summary>
        static void AddPayloadValue(PDMessage dpConfigMsg, PDOEnum pdEnum, List<int> targetList)
        {
            if (UsbPDHelper.TryGetPayloadMsgElement(dpConfigMsg.PdoList, pdEnum, out PDOElement element))
            {
                targetList.Add((int)element.ParamValue);
            }
        }

        /// <summary>
        /// Finds the Discover Modes AMS within the iteration's bounds and, when the search passes,
        /// checks the response fields against values built from the arguments. It then checks
        /// tester timing relative to discSvidAmsSeq. The return value comes only from the search,
        /// and on success iStAmsList moves to this sequence for the next stage.
        /// </summary>
        public bool ValidatePinAssignmentDiscModeAMS(PDTestResult valDiscModeSOP, int iOccurance, CurrentIterationDetails objCurentIterationDetail, AtomicMessageSequence discSvidAmsSeq, int recepIndVal, int dpSrcPinAssignment, int dpSnkPinAssignment, int dpamVersion, out AtomicMessageSequence discModeAmsSeq, int portCapval = 1, bool isTestResultNA = true)
        {
            bool isResult = false;
            discModeAmsSeq = null;
            try
            {
                PDMessage messageDiscMode = null;
                isResult = Validate_Alt_Mode_Sequence(valDiscModeSOP, objCurentIterationDetail.msgList, iOccurance, objCurentIterationDetail.iStAmsList, objCurentIterationDetail.iSPAmsList, AMSName.Discover_Modes_DFP, VDM_CMD.Discover_Modes_DP, VDM_CMD_Type.Req, ref messageDiscMode, ref discModeAmsSeq);
                if (isResult)
                {
                    // DpSignal and USB2_Signaling are fixed at 1. Every other expectation comes
                    // from the caller, and portCapval defaults to 1.
                    VDMFieldsDataModel vDMFieldsDataModel = new VDMFieldsDataModel()
                    {
                        PortCapability = new List<int> { portCapval },
                        DpSignal = new List<int> { 1 },
                        RecepIndication = new List<int> { recepIndVal },
                        USB2_Signaling = new List<int> { 1 },
                        DfpdPinAssignment = new List<int> { dpSrcPinAssignment },
                        UfpdPinAssignment = new List<int> { dpSnkPinAssignment },
                        DpamVersion = new List<int> { dpamVersion }
                    };
                    vDMFieldsDataModel.isDiscMode = true;
                    Validate_Tester_SOP_Discover_Mode_Configuration(valDiscModeSOP, messageDiscMode, vDMFieldsDataModel, true, true);
                    Validate_Tester_Timeout(valDiscModeSOP, discModeAmsSeq, discSvidAmsSeq, isTestResultNA);
                    objCurentIterationDetail.iStAmsList = discModeAmsSeq.AmsIndex;
                }
            }
            catch (Exception ex)
            {
                LogExceptionIntoDebugLogger(ex);
            }
            return isResult;
        }

        /// <summary>
        /// Searches for the DP Status AMS starting at enterModeAmsSeq.AmsIndex, so a null
        /// enterModeAmsSeq throws, and the method logs it and returns false. Timing is checked
        /// whenever a sequence was returned, while fields are checked only after a passing search.
        /// Unlike the Discover Modes helper, it leaves iStAmsList unchanged.
        /// </summary>
        public bool ValidatePinAssignmentDPStatusAMS(PDTestResult valDPStatusSOP, int iOccurance, CurrentIterationDetails objCurentIterationDetail, int dpSrcSnkVal, int MultiFuncPreferred, AtomicMessageSequence enterModeAmsSeq, out AtomicMessageSequence dpStatusAmsSeq)
        {
            bool isResult = false;
            dpStatusAmsSeq = null;
            try
            {
                PDMessage dpStatusMessage = null;
                isResult = Validate_Alt_Mode_Sequence(valDPStatusSOP, objCurentIterationDetail.msgList, iOccurance, enterModeAmsSeq.AmsIndex, objCurentIterationDetail.iSPAmsList, AMSName.Discover_Mode_DPStatus_DFP, VDM_CMD.DP_Status, VDM_CMD_Type.Req, ref dpStatusMessage, ref dpStatusAmsSeq);
                if (dpStatusAmsSeq != null)
                {
                    Validate_Tester_Timeout(valDPStatusSOP, dpStatusAmsSeq, enterModeAmsSeq);
                }
                if (isResult)
                {
                    // The connection value and MultifunctionPreferred come from the caller, and
                    // Enabled must be 1. Every other flag, including HPD_State and IRQ_HPD, is
                    // expected to be 0.
                    VDMFieldsDataModel vDMFieldsDataModel = new VDMFieldsDataModel()
                    {
                        DPSrc_Snk_Connected = new List<int> { dpSrcSnkVal },
                        PowerLow = 0,
                        Enabled = 1,
                        MultifunctionPreferred = MultiFuncPreferred,
                        DPConfigRequest = 0,
                        Exit_DPAltMode_Request = 0,
                        HPD_State = 0,
                        IRQ_HPD = 0,
                        NO_DPAM_SUSPEND = 0
                    };
                    vDMFieldsDataModel.isDPStatus = true;
                    Validate_DpStatus_Fields(valDPStatusSOP, vDMFieldsDataModel, dpStatusMessage, true);
                }
            }
            catch (Exception ex)
            {
                LogExceptionIntoDebugLogger(ex);
            }
            return isResult;
        }
        /// <summary>
        /// Gets the tester VCONN power offset for the current application type
        /// </summary>
        /// <returns></returns>
        public double GetTesterVCONNPowerOffset()
        {
            // The offset stays 0 for any application type other than VESA_C2 and VESA_C2_EPR, and
            // also when reading the host's application type throws.
            double offset = 0;
            try
            {
                if (FWAppObj.FWHost.ApplicationType == AppType.VESA_C2)
                {
                    offset = PDSpecLimits.C2_Vconn_Power_HW_Offset;
                }
                else if (FWAppObj.FWHost.ApplicationType == AppType.VESA_C2_EPR)
                {
                    offset = PDSpecLimits.C2_EPR_Vconn_Power_HW_Offset;
                }
            }
            catch (Exception ex)
            {
                LogExceptionIntoDebugLogger(ex);
            }
            return offset;
        }

        /// <summary>
        /// Validate that the measured voltage is within the expected range
        /// </summary>
        public bool ValidateVoltageRange(PDTestResult valTestResult, double voltageVal, double minValue, double maxValue, LSADC_Channel measurementChannel, PDMessage stPDMessage, bool isTesterMsg = false)
        {
            // Both bounds are inclusive: with minValue 4.0 and maxValue 5.0, a reading of exactly
            // 5.0 passes and 5.01 fails.
            bool isResult = false;
            try
            {
                if (voltageVal >= minValue && voltageVal <= maxValue)
                {
                    valTestResult.UpdateTestResult(TestResult.Pass);
                    // Rounding to five places affects only the text. A reading of 5.000004 against
                    // a maximum of 5.0 fails, yet it is printed as 5.
                    valTestResult.UpdateTestDesc(string.Format("[{0}] The measured voltage of {1} Expected is {2}V to {3}V. Obtained is {4} V at protocol index {5}", TestResult.Pass.DeclaredName(), measurementChannel.DeclaredName(), minValue, maxValue, Math.Round(voltageVal, 5), stPDMessage.ActualGlobalIndex));
                    isResult = true;
                }
                else
                {
                    string testerMessage = string.Empty;
                    // On failure no result is set directly here. GetTester_UUTTestRes receives
                    // valTestResult and isTesterMsg and fills testerMessage, which becomes the
                    // bracketed label.
                    GetTester_UUTTestRes(valTestResult, isTesterMsg, ref testerMessage);
                    valTestResult.UpdateTestDesc(string.Format("[{0}] The measured voltage of {1} Expected is {2}V to {3}V. Obtained is {4} V at protocol index {5}", testerMessage, measurementChannel.DeclaredName(), minValue, maxValue, Math.Round(voltageVal, 5), stPDMessage.ActualGlobalIndex));
                }
            }
            catch (Exception ex)
            {
                LogExceptionIntoDebugLogger(ex);
            }
            return isResult;
        }

    }
}
