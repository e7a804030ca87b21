/*
 * Checks that a USB-C device acting as DFP_U or DFP_D_UFP_U enters DisplayPort Alt Mode 2.0 over a
 * USB 2.0-only passive cable. PreConfigure reads the device's VIF fields, marks the case N/A
 * unless all three gates pass, and only then runs the base setup. Validate runs once per supported
 * PD mode on the port A capture, finding that mode's AMS and message index ranges. It then works
 * through a chain of checkpoints, each running only if the previous one succeeded, with one
 * exception: the SOP1 Discover ID field check runs but does not gate the chain. The chain is
 * tVBUSOn/tFirstSourceCap, SOP1 Discover ID, explicit contract, SOP1 Discover ID fields, SOP
 * Discover ID, Discover SVID, Discover Modes and Enter Mode. Helpers share one
 * CurrentIterationDetails object and move its iStAmsList forward after a match, so each later
 * search starts from the AMS just found.
 */
using AppFrameWork;
using NorveVo;
using NorveVo.AMS_validation;
using SelvaDex;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Xml.Linq;
using TestCaseHelper;
using USB_PDModule.USBPD_Rev2;

namespace USB_PDModule.DisplayPortTests.DP_Alt_Mode_Factory
{
    /// <summary>
    /// A DP Alt Mode test case that restricts applicability in PreConfigure and replaces the
    /// per-mode validation chain in Validate.
    /// </summary>
    class TC_10_3_30_DPAM2_0_Entry_with_USB_C_to_USB_C_USB2_0_cable : DPAltModeTestCases
    {
        /// <summary>
        /// Passes every dependency straight to DPAltModeTestCases and adds no state of its own.
        /// </summary>
        public TC_10_3_30_DPAM2_0_Entry_with_USB_C_to_USB_C_USB2_0_cable(TestCaseHelper.TestCaseDetails objTestCaseDetails, USBPDConfigHelper objConfigHelper, PDValidationHelper objValHelper, PD_TesterCommCfg objCommonConfi)
            : base(objTestCaseDetails, objConfigHelper, objValHelper, objCommonConfi)
        { }
        /// <summary>
        /// Returns true only when all VIF gates pass and base.PreConfigure succeeds; otherwise the
        /// result is N/A or false.
        /// </summary>
        public override bool PreConfigure()
        {
            // Starts false so that every N/A branch, and any caught exception, reports that
            // configuration did not proceed.
            bool bStatus = false;
            try
            {
                DP_Alt_Mode_Device_Type objDpAltModeType;
                SOP_DP_Capability objSopDpCapability;
                DPAM_Version objDPAMVersion;
                // All three VIF values are read in one call; the nested checks below test them in
                // a fixed order: device type, then SOP capability, then DPAM version.
                ObjValHelp.GetApplicableVIFFields(out objDpAltModeType, out objSopDpCapability, out objDPAMVersion);
                // The first gate that fails decides the N/A text. For example, DFP_U with
                // SOP_2_0_ENABLE but a version other than DPAM_2_0 passes two gates and is
                // reported as not applicable for that DP_Version.
                if ((objDpAltModeType == DP_Alt_Mode_Device_Type.DFP_U || objDpAltModeType == DP_Alt_Mode_Device_Type.DFP_D_UFP_U))
                {
                    if ((objSopDpCapability == SOP_DP_Capability.SOP_2_0_ENABLE || objSopDpCapability == SOP_DP_Capability.SOP_2_0_1_3_ENABLE))
                    {
                        if (objDPAMVersion == DPAM_Version.DPAM_2_0)
                        {
                            // Base setup runs only once all three gates pass, so an N/A device
                            // never reaches tester configuration.
                            bStatus = base.PreConfigure();
                        }
                        else
                        {
                            //Update N/A when failed validation
                            ObjTestResults.UpdateTestResult(AppFrameWork.TestResult.NA);
                            // DeclaredName puts the declared name of the enum value into the N/A
                            // text, so the log shows which version ruled the case out.
                            ObjTestResults.UpdateTestDesc($"This test case is not applicable for DP_Version - {objDPAMVersion.DeclaredName()} ");
                        }
                    }
                    else
                    {
                        //Update N/A when failed validation
                        ObjTestResults.UpdateTestResult(AppFrameWork.TestResult.NA);
                        ObjTestResults.UpdateTestDesc($"This test case is not applicable for DP_Capability - {objSopDpCapability.DeclaredName()} ");
                    }
                }
                else
                {
                    //Update N/A when failed validation
                    ObjTestResults.UpdateTestResult(AppFrameWork.TestResult.NA);
                    ObjTestResults.UpdateTestDesc($"This test case is not applicable for DP_Alt_Mode_Device_Type - {objDpAltModeType.DeclaredName()} ");
                }
            }
            catch (Exception ex)
            {
                // The exception is only logged, and bStatus is returned as it stood when the
                // exception was thrown.
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
            return bStatus;
        }
        /// <summary>
        /// Adds nothing to the base configuration apart from turning a thrown exception into a
        /// logged false result.
        /// </summary>
        public override bool Configure()
        {
            bool bStatus = false;
            try
            {
                bStatus = base.Configure();
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
            return bStatus;
        }
        /// <summary>
        /// Builds one top-level result named after the runtime class, with one child result per
        /// supported PD mode.
        /// </summary>
        public override PDTestResult Validate()
        {
            PDTestResult objTestResult = new PDTestResult(this.GetType().Name, "");
            try
            {
                // Base validation runs first, and its return value is not used here.
                base.Validate();
                // Only the dictionary's Count is used; each loop index is passed to the index
                // helpers as a mode number, not used as a dictionary key.
                Dictionary<int, PDModeDetails> dictAllPDModes = ObjValHelp.m_SupportedPDModes_Details.DictPDModeIndex;
                // Every iteration creates new checkpoint results and reads the same port A AMS and
                // message lists; the per-mode ranges come from the two index helpers.
                for (int iPDModeIndex = 0; iPDModeIndex < dictAllPDModes.Count; iPDModeIndex++)
                {
                    //This variable collects the results of this iteration
                    PDTestResult objTstRes = new PDTestResult("PD3 Mode", "");
                    // Gets the AMS List based on the port which connected to UUT
                    List<AtomicMessageSequence> lstAMs = ObjTstrUtil.StrmServ.GetAMSList_PortA;
                    // Gets the Message List based on the port which connected to UUT
                    List<PDMessage> msgList = ObjTstrUtil.StrmServ.ObjCClinestreamer_PortA.TotalmsgList;
                    //If validation fails, then it means further validation of other test validation points is not possible, so skipping further validation
                    PDTestResult valTestResult3 = new PDTestResult("tVBUSOn and tFirstSourceCap check", "");
                    //Validate DiscoverID Request and Response
                    PDTestResult valDiscIDResult = new PDTestResult($"{SOP_TYPE.SOP1.DeclaredName()} {VDM_CMD.DISCOVER_ID.DeclaredName()} check", "");
                    //checkpoint 2
                    PDTestResult valExpPDC = new PDTestResult("Explicit PD Contract check", "");
                    //Checkpoint 3
                    PDTestResult valSOP1DIResPack = new PDTestResult($"{SOP_TYPE.SOP1.DeclaredName()} {VDM_CMD.DISCOVER_ID.DeclaredName()} Header and  Passive Cable VDO check", "");
                    //Checkpoint 4                    
                    PDTestResult valDiscIDResult50 = new PDTestResult($"{SOP_TYPE.SOP.DeclaredName()} {VDM_CMD.DISCOVER_ID.DeclaredName()} check", "");
                    //Checkpoint 6.2.3 Discover SVID
                    PDTestResult valDiscSvidResult6 = new PDTestResult($"{SOP_TYPE.SOP.DeclaredName()} {VDM_CMD.DISCOVER_SVID.DeclaredName()} check", "");
                    //Checkpoint 7
                    PDTestResult valDiscMAcpk7 = new PDTestResult($"{SOP_TYPE.SOP.DeclaredName()} {VDM_CMD.DISCOVER_MODES.DeclaredName()} check", "");
                    //Checkpoint 10
                    PDTestResult valEntMOde8 = new PDTestResult($"{SOP_TYPE.SOP.DeclaredName()} {VDM_CMD.ENTER_MODE.DeclaredName()} check", "");

                    // These -1 defaults are overwritten by GetAMSStSpInd through its out
                    // parameters.
                    int iStAMS = -1;
                    int iSPAMS = -1;
                    // Occurrence 0 is passed to every checkpoint in this loop.
                    int iOccurrence = 0;
                    //This method is used to get start and stop index numbers in list of ams
                    ObjValHelp.m_SupportedPDModes_Details.GetAMSStSpInd(iPDModeIndex, out iStAMS, out iSPAMS, lstAMs);
                    //This Method is used for getting index numbers for Ams after STARTUP and after Startup and before AMS  in list of message
                    int iStAMsg, iSpAMsg;
                    //This method is used to get index numbers for after and before assertion 
                    ObjValHelp.m_SupportedPDModes_Details.GetAssertionPacketStSpInd(iPDModeIndex, out iStAMsg, out iSpAMsg, msgList);
                    // This timing check gates the whole chain. If it fails, every later checkpoint
                    // result keeps its initial empty state but is still added to the report.
                    bool bRes = ObjValHelp.Validate_tVBUSON_tFirstSourceCap(valTestResult3, msgList, iStAMsg, iSpAMsg);
                    if (bRes)
                    {
                        //Validate DIScoverID,DiscoverSvid and DiscoverMode Request and Response for SOP1 Cable Specific field Validation
                        ObjValHelp.ValidateDFPUUTSop1DiscIdAms(valDiscIDResult, msgList, iStAMS, iSPAMS, iOccurrence, iStAMsg, iSpAMsg, true);
                        // The Current Iteration variable Will set all the required Variables to use while iterating through PD3 Modes and Speed
                        CurrentIterationDetails objCurentIteration = new CurrentIterationDetails(msgList, iStAMsg, iSpAMsg, lstAMs, iStAMS, iSPAMS);
                        AtomicMessageSequence objEPR_EnterAMS;
                        // The explicit contract check searches only within the iteration's AMS
                        // range. Its success is required before any SOP1 or SOP Discover
                        // checkpoint runs.
                        bRes = ObjValHelp.Initial_UUT_PDC_Check(valExpPDC, iOccurrence, objCurentIteration.iStAmsList, objCurentIteration.iSPAmsList, out objEPR_EnterAMS);
                        if (bRes)
                        {
                            // The chain does not depend on this result. On success, the call still
                            // moves iStAmsList forward to the matched SOP1 Discover ID AMS, so the
                            // SOP Discover ID search starts there.
                            Validate_SOP1_DiscID_Resp_Fields(valSOP1DIResPack, msgList, iOccurrence, objCurentIteration);
                            // From here each Discover step needs the previous one to succeed: SOP
                            // Discover ID, then Discover SVID, then Discover Modes, and Enter Mode
                            // last.
                            bRes = Validate_UUT_DiscID_Resp_SOP(valDiscIDResult50, iOccurrence, objCurentIteration);
                            if (bRes)
                            {
                                bRes = ObjValHelp.Validate_UUT_DiscSVID_Resp_SOP(valDiscSvidResult6, iOccurrence, objCurentIteration);
                                if (bRes)
                                {
                                    bRes = ValidateDiscoverMode(valDiscMAcpk7, iOccurrence, objCurentIteration);
                                    if (bRes)
                                    {
                                        ObjValHelp.Validate_UUT_EnterMode_Resp(valEntMOde8, msgList, iOccurrence, objCurentIteration);
                                    }
                                }
                            }
                        }
                    }
                    // All eight checkpoint results are added in the same order every time,
                    // including those that never ran, so each mode's report has the same layout.
                    ObjValHelp.AddTestResult(objTstRes, valTestResult3);
                    ObjValHelp.AddTestResult(objTstRes, valDiscIDResult);
                    ObjValHelp.AddTestResult(objTstRes, valExpPDC);
                    ObjValHelp.AddTestResult(objTstRes, valSOP1DIResPack);
                    ObjValHelp.AddTestResult(objTstRes, valDiscIDResult50);
                    ObjValHelp.AddTestResult(objTstRes, valDiscSvidResult6);
                    ObjValHelp.AddTestResult(objTstRes, valDiscMAcpk7);
                    ObjValHelp.AddTestResult(objTstRes, valEntMOde8);
                    // The per-mode result is attached to the top-level result only after all its
                    // checkpoints have been collected.
                    objTestResult.AddTest(objTstRes);
                }
            }
            catch (Exception ex)
            {
                // Any exception stops the loop, and the modes finished before it are still
                // returned in objTestResult.
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
            return objTestResult;
        }
        /// <summary>
        /// Finds the Discover ID exchange on SOP and checks the UUT's ID header, then its UFP VDO
        /// if the response contains one. The return value is whether the sequence was found, not
        /// whether the field checks passed.
        /// </summary>
        public bool Validate_UUT_DiscID_Resp_SOP(PDTestResult valTestResult, int iOccurance, CurrentIterationDetails objCurentIterationDetail)
        {
            bool bStatus = false;
            try
            {
                PDMessage objDiscId = null;
                AtomicMessageSequence objAMs = null;
                // On success the ref parameters return the matched response message and its AMS,
                // which the field checks and the index update below rely on.
                bStatus = ObjValHelp.Validate_Alt_Mode_Sequence(valTestResult, objCurentIterationDetail.msgList, iOccurance,
                    objCurentIterationDetail.iStAmsList, objCurentIterationDetail.iSPAmsList, AMSName.DISCOVER_ID_RESP_SOP1,
                    VDM_CMD.DISCOVER_ID, VDM_CMD_Type.REQ, ref objDiscId, ref objAMs, false, SOP_TYPE.SOP);
                if (bStatus)
                {
                    // Discover ID Responder ACK Validation
                    VDMFieldsDataModel objVdmFieldModel = new VDMFieldsDataModel
                    {
                        Data_cable_host = 0,
                        Data_Cab_Usb_Dev = 1,
                        productype_UFP = 2,
                        ModalOpp = (int)PDSYID_MODAL_OPERATION.Modalsupported,
                        productype_DFP = (int)VDM_DFP_Product_Type.UNDEFINED,
                        connectorType = 2,
                        Reserved = 0,
                        usb_VID = PDSpecLimits.DP_GRLVID

                    };
                    // The isDiscID flag is set after the initializer and marks the model as
                    // holding Discover ID expectations for the validator.
                    objVdmFieldModel.isDiscID = true;
                    ObjValHelp.Validate_Discover_ID_Responder_ACK(valTestResult, objDiscId, objVdmFieldModel, true, SOP_TYPE.SOP);

                    // The variable is reused for a new model holding the UFP VDO expectations; the
                    // header model above has already been consumed.
                    objVdmFieldModel = new VDMFieldsDataModel
                    {
                        UFPVDOVersion = (int)UFPVDOVersion.Version_1_3,
                        Reserved = 0,
                        Device_Capability_UFP_VDO = 5,
                        connectorType = 0,
                        VCONNPower = (int)VCONNPower.W1_0,
                        VCONNRequired = 0,
                        VBUSRequired = 0,
                        AlternateModes = 2,
                        USB_HighSpeed = new List<int>() { 2 }
                    };
                    objVdmFieldModel.isDiscID = true;
                    int iUFPPdo = -1;
                    // Searches the response's data objects for the first one whose description
                    // starts with "UFP VDO" and stops at that match.
                    for (int X = 0; X < objDiscId.PdoList.Count; X++)
                    {
                        // Only the text before the first colon is compared. A description such as
                        // "UFP VDO: ..." becomes "UFP VDO"; a description without a colon is
                        // compared whole.
                        string strPdo = objDiscId.PdoList[X].PdoDesc.ToString().Split(':')[0];
                        if (strPdo == "UFP VDO")
                        {
                            iUFPPdo = X;
                            break;
                        }
                    }
                    // If no data object matched, iUFPPdo stays -1 and the UFP VDO validation is
                    // skipped without a failure being recorded here.
                    if (iUFPPdo > -1)
                    {
                        ObjValHelp.Validate_UFP_VDO(valTestResult, objDiscId, objVdmFieldModel, true, iUFPPdo);
                    }
                    // Moves the shared start index to this AMS so the Discover SVID search that
                    // follows does not match earlier traffic.
                    objCurentIterationDetail.iStAmsList = objAMs.AmsIndex;
                }
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
            return bStatus;
        }
        /// <summary>
        /// Checks the UUT's Discover Modes response on SOP against the expected DP mode VDO fields.
        /// The AMS the helper returns is discarded.
        /// </summary>
        private bool ValidateDiscoverMode(PDTestResult valDiscModeSOP, int iOccurance, CurrentIterationDetails objCurentIterationDetail)
        {
            bool bStatus = false;
            try
            {
                // Each expected field is a single-element list of allowed values.
                VDMFieldsDataModel objDiscModeSOP = new VDMFieldsDataModel
                {
                    //VDO1 fields
                    PortCapability = new List<int>() { 1 },
                    DpSignal = new List<int>() { (int)DP_Signal_For_MergingData.DPv1p3 },
                    RecepIndication = new List<int>() { (int)DP_PIN_Recep_Indication.Receptacle },
                    USB2_Signaling = new List<int>() { 1 },
                    DfpdPinAssignment = new List<int>() { (int)DP_DFPD_PIN_Assignment_to_use_up_to.No_DFPD_Capability },
                    UfpdPinAssignment = new List<int>() { 28 },
                    DpamVersion = new List<int>() { 0 }
                };
                objDiscModeSOP.isDiscMode = true;
                // The final null argument is passed as given, and the returned bool gates the
                // Enter Mode checkpoint in Validate.
                bStatus = ObjValHelp.Validate_UUT_DiscMode_Resp_SOP(valDiscModeSOP, iOccurance, objCurentIterationDetail, out AtomicMessageSequence objCCDiscMode, objDiscModeSOP, null);
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
            return bStatus;
        }
        /// <summary>
        /// Validates the UUT's SOP1 Discover ID exchange with the cable: response timing, ID
        /// header, and a passive cable VDO expected to report USB 2.0 only. It returns the matched
        /// AMS, or null if no match was found.
        /// </summary>
        private AtomicMessageSequence Validate_SOP1_DiscID_Resp_Fields(PDTestResult valTestResult, List<PDMessage> totalMsgList, int iOccurance, CurrentIterationDetails objCurentIterationDetail)
        {
            PDMessage objDiscIDMsg = null;
            AtomicMessageSequence objAMs = null;
            try
            {
                bool bStatus = ObjValHelp.Validate_Alt_Mode_Sequence(valTestResult, totalMsgList, iOccurance,
                    objCurentIterationDetail.iStAmsList, objCurentIterationDetail.iSPAmsList, AMSName.DISCOVER_ID_RESP_SOP1,
                    VDM_CMD.DISCOVER_ID, VDM_CMD_Type.REQ, ref objDiscIDMsg, ref objAMs, false, SOP_TYPE.SOP1);
                // Both conditions are needed, because the field checks below dereference the
                // response message.
                if (bStatus && objDiscIDMsg != null)
                {
                    // The first element of the matched AMS gives the capture index of the request
                    // that started the exchange; it is paired with the response for the receiver
                    // response check.
                    int iMsgInd = objAMs.ExpAMS.AmsElement[0].ObtainedPDMsgIndex;
                    PDMessage objDiscIdReq = totalMsgList[iMsgInd];
                    ObjValHelp.T_VDMReceiverResponse_Validation(valTestResult, objDiscIdReq, objDiscIDMsg, true);

                    // PASS and a description with the response's packet index are written before
                    // the field checks, which then run against the same result object.
                    valTestResult.UpdateTestResult(AppFrameWork.TestResult.PASS);
                    valTestResult.UpdateTestDesc($"[{AppFrameWork.TestResult.PASS.DeclaredName()}]{OriginType.UUT.DeclaredName()} responded for {SOP_TYPE.SOP1.DeclaredName()}" +
                        $"{VDM_CMD.DISCOVER_ID.DeclaredName()} message with {objDiscIDMsg.vdmCmdType.DeclaredName()}.."+$"{UsbPDHelper.PacketDesc}{objDiscIDMsg.ActualGlobalIndex}");
                    VDMFieldsDataModel objVDMFieldsDataModel = new VDMFieldsDataModel
                    {
                        Data_cable_host = 0,
                        Data_Cab_Usb_Dev = 0,
                        productype_UFP = 3,     // Passive Cable
                        ModalOpp = 0,
                        SOP1Reserved = 0,
                        connectorType = 0,
                        Reserved = 0,
                        usb_VID = PDSpecLimits.DP_GRLVID
                    };
                    // The flag marks the model as holding Discover ID expectations, the same as
                    // the SOP header check.
                    objVDMFieldsDataModel.isDiscID = true;
                    ObjValHelp.Validate_Discover_ID_Responder_ACK(valTestResult, objDiscIDMsg, objVDMFieldsDataModel, true, SOP_TYPE.SOP1);
                    // A new model holds the cable VDO expectations. USB_HighSpeed is limited to
                    // the USB 2.0-only controller type, which matches the cable this case uses.
                    objVDMFieldsDataModel = new VDMFieldsDataModel
                    {
                        // Below Values Are CableVDO1
                        HWVersion = 1,
                        FWVersion = 1,
                        VDOVersion = 0,
                        TypeCPlugtoTypeCCaptive = 2,
                        EPR = 0,
                        CableLatency = (int)PDCableVDO_Latency.Less_than_10ns_Less_than_1m,
                        CableTerminationType = 0,
                        MaxVBUSVltg = 0,
                        VBUSCurntHandlingCap = 2,
                        USB_HighSpeed = new List<int>() { (int)TYPEC_USB_ControllerType.USB2_0_only },
                        ListOfReserved = new List<int>() { 0, 0, 0 }
                    };
                    objVDMFieldsDataModel.isDiscID = true;
                    ObjValHelp.ValidateCableDiscoverIDRespActivePassiveVDO1(valTestResult, objDiscIDMsg, objVDMFieldsDataModel, true, SOP_TYPE.SOP1);

                    // Moves the shared start index to this AMS, so the SOP Discover ID search in
                    // Validate begins after the SOP1 exchange.
                    objCurentIterationDetail.iStAmsList = objAMs.AmsIndex;
                }
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
            return objAMs;
        }
        /// <summary>
        /// Finds the SOP1 Discover SVID exchange and checks that the response carries the DP SVID.
        /// The returned bool reflects only whether the sequence was found; a missing SVID is
        /// recorded as FAIL in the result instead.
        /// </summary>
        private bool Validate_UUT_DiscSVID_Resp_SOP1(PDTestResult valDiscSVIDSOP1, int iOccurance, CurrentIterationDetails objCurentIterationDetail)
        {
            bool bStatus = false;
            try
            {
                AtomicMessageSequence objAMs = null;
                PDMessage objPDMsg = null;
                bStatus = ObjValHelp.Validate_Alt_Mode_Sequence(valDiscSVIDSOP1, objCurentIterationDetail.msgList, iOccurance,
                   objCurentIterationDetail.iStAmsList, objCurentIterationDetail.iSPAmsList, AMSName.DIS_SVID_RESP_ACK_SOP1,
                   VDM_CMD.DISCOVER_SVID, VDM_CMD_Type.REQ, ref objPDMsg, ref objAMs, false, SOP_TYPE.SOP1);
                if (bStatus)
                {
                    // The null argument is passed as given; the helper's bool decides between the
                    // pass and fail descriptions.
                    bool bRes = ObjValHelp.Is_DP_SVID_Available(objPDMsg, null);
                    if (bRes)
                    {
                        // On success only the description is updated, so the result status stays
                        // whatever the sequence helper set.
                        valDiscSVIDSOP1.UpdateTestDesc($"[{AppFrameWork.TestResult.PASS.DeclaredName()}] {objPDMsg} message SVID1 {PDSpecLimits.DP_SID} and SVID2 {0} at protocol index {objPDMsg.ActualGlobalIndex}");
                    }
                    else
                    {
                        valDiscSVIDSOP1.UpdateTestResult(AppFrameWork.TestResult.FAIL);
                        valDiscSVIDSOP1.UpdateTestDesc($"[{AppFrameWork.TestResult.FAIL.DeclaredName()}] {OriginType.UUT.DeclaredName()} failed to set the DP_SVID (0xFF01) " +
                            $"in {VDM_CMD.DISCOVER_SVID.DeclaredName()} ACK PD Message.{UsbPDHelper.PacketDesc}{objPDMsg?.ActualGlobalIndex}");
                    }
                }
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
            return bStatus;
        }
        /// <summary>
        /// Runs two SOP1 Discover Modes lookups: occurrence 0 is checked against TBT3 VDO fields,
        /// then occurrence 1 against DP mode fields. The returned bool is the outcome of the second
        /// lookup.
        /// </summary>
        private bool ValidateDiscoverModeSOP1(PDTestResult valTestResult, CurrentIterationDetails objCurrentIterationDetail)
        {
            bool bStatus = false;
            try
            {
                AtomicMessageSequence objAMs = null;
                PDMessage objPDMsg = null;
                // Occurrence 0 is fixed here rather than passed in, so this method always examines
                // the first matching Discover Modes exchange in the range.
                bStatus = ObjValHelp.Validate_Alt_Mode_Sequence(valTestResult, objCurrentIterationDetail.msgList, 0,
                   objCurrentIterationDetail.iStAmsList, objCurrentIterationDetail.iSPAmsList, AMSName.DISCOVER_MODES_ACK_SOP1,
                   VDM_CMD.DISCOVER_MODES, VDM_CMD_Type.REQ, ref objPDMsg, ref objAMs, false, SOP_TYPE.SOP1);
                if (bStatus)
                {
                    // The expectations are again single-element lists of allowed values.
                    VDMFieldsDataModel objVdmFieldModel = new VDMFieldsDataModel
                    {
                        //TBT3 VDO fields
                        Active_Passive = new List<int>() { (int)TBTCableVDO_Active_Passive_Ind.ACTIVE_CABLE },
                        ActiveCablePlugLinkTraining = new List<int>() { (int)USB_PD_Active_Cable_plug_link_Training.Support_Cable_Plug_Link_Training },
                        Retimer = new List<int>() { 0 },
                        Cable_Type = new List<int>() { 0 },
                        TBT_Rounded_Support = new List<int>() { 1 },
                        CableSpeed = new List<int>() { 3 },
                        TBTAlternateMode = new List<int>() { 1 },
                        ListOfReserved = new List<int>() { 0, 0 }
                    };
                    objVdmFieldModel.isDiscMode = true;

                    ObjValHelp.ValidateSOP1TBTDiscoverModeResponse(valTestResult, objPDMsg, objVdmFieldModel, true, SOP_TYPE.SOP1);

                    // The second search starts at the AMS matched first and asks for occurrence 1.
                    // objPDMsg and objAMs are overwritten, so the DP fields below are checked
                    // against the second response.
                    bStatus = ObjValHelp.Validate_Alt_Mode_Sequence(valTestResult, objCurrentIterationDetail.msgList, 1,
                    objAMs.AmsIndex, objCurrentIterationDetail.iSPAmsList, AMSName.DISCOVER_MODES_ACK_SOP1,
                    VDM_CMD.DISCOVER_MODES, VDM_CMD_Type.REQ, ref objPDMsg, ref objAMs, false, SOP_TYPE.SOP1);
                    // The DP field check runs only if the second lookup succeeded and produced a
                    // message.
                    if (bStatus && objPDMsg != null)
                    {
                        objVdmFieldModel = new VDMFieldsDataModel
                        {
                            DpSignal = new List<int>() { (int)DP_Signal_For_MergingData.DPv1p3 },
                            DfpdPinAssignment = new List<int>() { 12 },
                            UfpdPinAssignment = new List<int>() { 12 },
                            CableSupport = new List<int>() { 0 },
                            ActiveComponent = new List<int>() { 0 },
                            DpamVersion = new List<int>() { 0 }
                        };
                        objVdmFieldModel.isDiscMode = true;
                        ObjValHelp.Validate_Tester_SOP1_Discover_Mode_Configuration(valTestResult, objPDMsg, objVdmFieldModel, true, false);
                    }
                }
            }
            catch (Exception ex)
            {
                // If an exception is thrown, it is logged and bStatus keeps the value from the
                // last lookup that completed.
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
            return bStatus;
        }
    }
}
