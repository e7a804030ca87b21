/*
 * Runs two DisplayPort 2.1 alternate-mode entry test cases over a captured USB PD message stream.
 * One case expects a C-to-C cable whose SOP' answers describe an active re-timer cable with
 * Thunderbolt modes; the other expects a passive USB2.0 cable. Each class gates applicability in
 * PreConfigure from VIF fields and passes Configure to the base class. In Validate, each class
 * walks every supported PD mode, finds that mode's atomic-message-sequence and assertion-packet
 * index ranges, and runs a chain of checks in which each later step runs only if the earlier
 * gating steps passed. The steps share one CurrentIterationDetails object, and several steps move
 * its iStAmsList forward so later searches start at the last matched sequence.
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
    #region TC_10_3_8_DPAM2_1_Entry_with_C_to_C_Active_Non_DP_cable
    /// <summary>
    /// Test case for DP2.1 entry in which the cable's SOP' Discover Identity answer is checked
    /// against active re-timer cable values. It adds SOP' Discover SVIDs and Discover Modes checks
    /// before the SOP Discover SVIDs step.
    /// </summary>
    internal class TC_10_3_8_DPAM2_1_Entry_with_C_to_C_Active_Non_DP_cable : DPAltModeTestCases
    {
        public TC_10_3_8_DPAM2_1_Entry_with_C_to_C_Active_Non_DP_cable(TestCaseHelper.TestCaseDetails objTestCaseDetails, USBPDConfigHelper objConfigHelper, PDValidationHelper objValHelper, PD_TesterCommCfg objCommonConfi)
            : base(objTestCaseDetails, objConfigHelper, objValHelper, objCommonConfi)
        {
        }

        /// <summary>
        /// Uses three nested gates read from the VIF: the device type must be D_SINK or D_BOTH, the
        /// SOP DP capability must be C_SINK or C_BOTH, and the version must be DP2_1. Only when all
        /// three pass does the base PreConfigure run and decide the result. Otherwise the test is
        /// marked NotApplicable, naming the first field that failed, and false is returned. For
        /// example, D_SINK with C_BOTH but a version other than DP2_1 reaches the DP_Version
        /// branch.
        /// </summary>
        public override bool PreConfigure()
        {
            // Starts false, so both the NotApplicable paths and an exception return false.
            bool pResult = false;
            try
            {
                ObjValHelp.GetApplicableVIFFields(out DP_Alt_Mode_Device_Type dP_Alt_Mode_Device_Type, out SOP_DP_Capability dP_Capability, out DPAM_Version dP_Version);
                // Device type is checked first, so a wrong device type is reported even when the
                // capability and version are also wrong.
                if ((dP_Alt_Mode_Device_Type == DP_Alt_Mode_Device_Type.D_SINK) || (dP_Alt_Mode_Device_Type == DP_Alt_Mode_Device_Type.D_BOTH))
                {
                    if ((dP_Capability == SOP_DP_Capability.C_SINK) || (dP_Capability == SOP_DP_Capability.C_BOTH))
                    {
                        if (dP_Version == DPAM_Version.DP2_1)
                            pResult = base.PreConfigure();
                        else
                        {
                            ObjTestResults.UpdateTestResult(TestResult.NotApplicable);
                            ObjTestResults.UpdateTestDesc(string.Format("This test case is not applicable for DP_Version - {0} ", dP_Version.DeclaredName()));
                        }
                    }
                    else
                    {
                        ObjTestResults.UpdateTestResult(TestResult.NotApplicable);
                        ObjTestResults.UpdateTestDesc(string.Format("This test case is not applicable for DP_Capability - {0} ", dP_Capability.DeclaredName()));
                    }
                }
                else
                {
                    ObjTestResults.UpdateTestResult(TestResult.NotApplicable);
                    ObjTestResults.UpdateTestDesc(string.Format("This test case is not applicable for DP_Alt_Mode_Device_Type - {0} ", dP_Alt_Mode_Device_Type.DeclaredName()));
                }
            }
            catch (Exception ex)
            {
                // The exception is logged and swallowed. The caller only sees false, and no
                // NotApplicable result is written here.
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
            return pResult;
        }

        /// <summary>
        /// Only wraps the base Configure so that an exception becomes a false return instead of
        /// propagating.
        /// </summary>
        public override bool Configure()
        {
            bool pResult = false;
            try
            {
                pResult = base.Configure();
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
            return pResult;
        }

        /// <summary>
        /// Builds one "PD3 Mode" result per supported PD mode and nests each under a result named
        /// after the runtime class. Per mode, the tVBUSOn check gates everything else. The SOP'
        /// Discover Identity AMS check and the active-cable identity check are recorded but do not
        /// gate. The explicit-contract, SOP Discover Identity, SOP' SVIDs, SOP' Modes, SOP SVIDs
        /// and SOP Modes checks each gate the next one, and Enter Mode comes last.
        /// </summary>
        public override PDTestResult Validate()
        {
            // An exception part-way through still returns this object, holding the modes finished
            // before the throw.
            PDTestResult PTResult = new PDTestResult(GetType().Name, "");
            try
            {
                // The base result is discarded; only the per-mode results built below end up in
                // PTResult.
                base.Validate();
                var _Dict_SupportedPDModes = ObjValHelp.m_SupportedPDModes_Details.DictPDModeIndex;
                // The loop counter is passed as a mode position to the index helpers; the
                // dictionary itself is only used for its Count.
                for (int itrSupMode = 0; itrSupMode < _Dict_SupportedPDModes.Count; itrSupMode++)
                {
                    //  initialization  of messge
                    var mdResult = new PDTestResult("PD3 Mode", "");
                    // Both lists are read from the port A streamer on every iteration and searched
                    // within each mode's own index ranges.
                    var gAMSList = ObjTstrUtil.StrmServ.GetAMSList_PortA;
                    var msgList = ObjTstrUtil.StrmServ.ObjCClinestreamer_PortA.TotalmsgList;
                    // Every check result is created up front, so each one is added to mdResult
                    // even when an earlier failure means it never ran.
                    var valTestResult_tVBUSOn = new PDTestResult("tVBUSOn and tFirstSourceCap check", "");
                    var valTestResult_Sop1DiscID = new PDTestResult($"{SOP_TYPE.SOP1.DeclaredName()} {VDM_CMD.Discover_Identity.DeclaredName()} check", "");
                    var valTestResult_SOP_BeforeEnterMode_SOP1_DiscID = new PDTestResult("Explicit PD Contract check", "");
                    var valTestResult_SOP_SOP1_DiscID_Resp = new PDTestResult($"{SOP_TYPE.SOP1.DeclaredName()} Re-timer Cable {VDM_CMD.Discover_Identity.DeclaredName()} check", "");
                    var valTestResult_SOP_DiscID_Resp = new PDTestResult($"{SOP_TYPE.SOP.DeclaredName()} {VDM_CMD.Discover_Identity.DeclaredName()} check", "");
                    var valTestResult_SOP_DiscSVID_SOP1_Resp = new PDTestResult($"{SOP_TYPE.SOP1.DeclaredName()} {VDM_CMD.Discover_SVIDs.DeclaredName()} check", "");
                    var valtestResult_SOP_DiscModes_SOP1_Resp = new PDTestResult($"{SOP_TYPE.SOP1.DeclaredName()} {VDM_CMD.Discover_Modes.DeclaredName()} check", "");
                    var valTestResult_SOP_DiscSVID_Resp = new PDTestResult($"{SOP_TYPE.SOP.DeclaredName()} {VDM_CMD.Discover_SVIDs.DeclaredName()} check", "");
                    var valtestResult_SOP_DiscModes_Resp = new PDTestResult($"{SOP_TYPE.SOP.DeclaredName()} {VDM_CMD.Discover_Modes.DeclaredName()} check", "");
                    var valTestResult_EnterModeCheck = new PDTestResult($"{VDM_CMD.Enter_Mode.DeclaredName()} check", "");

                    // Start at -1 before GetAMSStSpInd fills them with this mode's AMS start and
                    // stop positions in gAMSList.
                    int iStAms = -1, iSpAms = -1;
                    int iOccurance = 0;
                    ObjValHelp.m_SupportedPDModes_Details.GetAMSStSpInd(itrSupMode, out iStAms, out iSpAms, gAMSList);
                    // The assertion range bounds the message-list search for this mode, while the
                    // AMS range bounds the sequence-list search.
                    ObjValHelp.m_SupportedPDModes_Details.GetAssertionPacketStSpInd(itrSupMode, out int iAssertStIndex, out int iAssertSpIndex, msgList);
                    // Only a passing tVBUSOn/tFirstSourceCap timing check lets any of the later
                    // protocol checks run.
                    bool bValResult = ObjValHelp.Validate_tVBUSON_tFirstSourceCap(valTestResult_tVBUSOn, msgList, iAssertStIndex, iAssertSpIndex);
                    if (bValResult)
                    {
                        // Its boolean is not kept, so a failing SOP' Discover Identity AMS check
                        // is reported but the chain continues. The 0 is passed in the same
                        // argument position that iOccurance fills elsewhere.
                        ObjValHelp.ValidateDFPUUTSop1DiscIdAms(valTestResult_Sop1DiscID, msgList, iStAms, iSpAms, 0, iAssertStIndex, iAssertSpIndex);
                        // This object is shared by reference with every later step; steps that
                        // match a sequence overwrite its iStAmsList, which narrows where the next
                        // step searches.
                        var objCurentIterationDetail = new CurrentIterationDetails(msgList, iAssertStIndex, iAssertSpIndex, gAMSList, iStAms, iSpAms);
                        AtomicMessageSequence objUUTPdtmcheck_amsobj;
                        // Checks that an explicit PD contract exists within the AMS range; the
                        // returned sequence is not used by the later steps.
                        bValResult = ObjValHelp.Initial_UUT_PDC_Check(valTestResult_SOP_BeforeEnterMode_SOP1_DiscID, iOccurance, objCurentIterationDetail.iStAmsList, objCurentIterationDetail.iSPAmsList, out objUUTPdtmcheck_amsobj);
                        if (bValResult)
                        {
                            // Void, so its outcome shows only in
                            // valTestResult_SOP_SOP1_DiscID_Resp and never stops the chain.
                            Validate_UUT_DiscID_Resp_SOP1_ActiveCable(valTestResult_SOP_SOP1_DiscID_Resp, iOccurance, objCurentIterationDetail);
                            bValResult = ObjValHelp.Validate_UUT_DiscID_Resp_SOP(valTestResult_SOP_DiscID_Resp, iOccurance, objCurentIterationDetail);
                            if (bValResult)
                            {
                                // Each SOP' step below moves iStAmsList to its matched sequence
                                // before the next search.
                                bValResult = Validate_UUT_DiscSVID_Resp_SOP1(valTestResult_SOP_DiscSVID_SOP1_Resp, iOccurance, objCurentIterationDetail);
                                if (bValResult)
                                {
                                    bValResult = Validate_UUT_DiscMode_Resp_SOP1(valtestResult_SOP_DiscModes_SOP1_Resp, iOccurance, objCurentIterationDetail);
                                    if (bValResult)
                                    {
                                        // The matched SVIDs sequence is handed to the Discover
                                        // Modes step as discSVIDAMSObjs_Sp_SOP.
                                        bValResult = ObjValHelp.Validate_UUT_DiscSVID_Resp_SOP(valTestResult_SOP_DiscSVID_Resp, iOccurance, objCurentIterationDetail, out AtomicMessageSequence autuDiscModeAMS);
                                        if (bValResult)
                                        {
                                            bValResult = ObjValHelp.Validate_UUT_DiscMode_Resp_SOP(valtestResult_SOP_DiscModes_Resp, iOccurance, objCurentIterationDetail, out var utuEnterModeAms, discSVIDAMSObjs_Sp_SOP: autuDiscModeAMS);
                                            if (bValResult)
                                            {
                                                // Last step; its return value is not used because
                                                // nothing follows it.
                                                ObjValHelp.Validate_UUT_EnterMode_Resp(valTestResult_EnterModeCheck, msgList, iOccurance, objCurentIterationDetail);
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                    // Results are added outside the nested ifs and in the order the checks run, so
                    // the report lists every step for every mode.
                    ObjValHelp.AddTestResult(mdResult, valTestResult_tVBUSOn);
                    ObjValHelp.AddTestResult(mdResult, valTestResult_Sop1DiscID);
                    ObjValHelp.AddTestResult(mdResult, valTestResult_SOP_BeforeEnterMode_SOP1_DiscID);
                    ObjValHelp.AddTestResult(mdResult, valTestResult_SOP_SOP1_DiscID_Resp);
                    ObjValHelp.AddTestResult(mdResult, valTestResult_SOP_DiscID_Resp);
                    ObjValHelp.AddTestResult(mdResult, valTestResult_SOP_DiscSVID_SOP1_Resp);
                    ObjValHelp.AddTestResult(mdResult, valtestResult_SOP_DiscModes_SOP1_Resp);
                    ObjValHelp.AddTestResult(mdResult, valTestResult_SOP_DiscSVID_Resp);
                    ObjValHelp.AddTestResult(mdResult, valtestResult_SOP_DiscModes_Resp);
                    ObjValHelp.AddTestResult(mdResult, valTestResult_EnterModeCheck);
                    PTResult.AddTest(mdResult);
                }
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
            return PTResult;
        }

        //Responder2 VDO1 Cable specific
        private void Validate_UUT_DiscID_Resp_SOP1_ActiveCable(PDTestResult valTestResult, int iOccurance, CurrentIterationDetails objCurentIterationDetail)
        {
            // Finds the SOP' Discover Identity ACK within the current AMS range and, when a
            // message is found, checks the ID header and then the cable VDO1 against the fixed
            // expectations below. The sequence helper records the failure when no match is found;
            // the field checks then add their own findings to the same result.
            try
            {
                //Validating DFP->UUT SOP' DiscID Checks
                PDMessage pdMsg = null;
                // Unlike the SOP' SVIDs and Modes helpers, this method leaves iStAmsList
                // unchanged, so the SOP Discover Identity search in Validate starts from the same
                // position.
                AtomicMessageSequence objAms = null;
                // The identity fields are compared below against explicit expectations. The null
                // test makes sure the field checks only run when a message was actually returned.
                if (ObjValHelp.Validate_Alt_Mode_Sequence(valTestResult, objCurentIterationDetail.msgList, iOccurance, objCurentIterationDetail.iStAmsList, objCurentIterationDetail.iSPAmsList, AMSName.SOP1DiscID_VDM_response, VDM_CMD.Discover_Identity, VDM_CMD_Type.ACK, ref pdMsg, ref objAms, sopType: SOP_TYPE.SOP1) && pdMsg != null)
                {
                    // ID header check
                    VDMFieldsDataModel _vdmRespData = new VDMFieldsDataModel()
                    {
                        Data_cable_host = 0,
                        Data_Cab_Usb_Dev = 0,
                        productype_UFP = USBPD_UFPProduct_Types_VDO.Alternate_Mode_Adapter,
                        ModalOpp = 1,
                        SOP1Reserved = 0,
                        connectorType = 0,
                        Reserved = 0,
                        usb_VID = PDSpecLimits.DP_GRLVID,
                        isDiscID = true
                    };
                    // The expected ID header is: data-capable host and device bits 0, UFP product
                    // type Alternate_Mode_Adapter, modal operation 1, and the VID in
                    // PDSpecLimits.DP_GRLVID.
                    ObjValHelp.Validate_Discover_ID_Responder_ACK(valTestResult, pdMsg, _vdmRespData, true, SOP_TYPE.SOP1);
                    // ID Header VDO check
                    VDMFieldsDataModel _vdmHeaderVDOData = new VDMFieldsDataModel()
                    {
                        HWVersion = 2,
                        FWVersion = 1,
                        VDOVersion = 3,
                        TypeCPlugtoTypeCCaptive = 2,
                        EPR = 0,
                        CableLatency = 2,
                        CableTerminationType = 3,
                        MaxVBUSVltg = 0,
                        SBU_Supported = 0,
                        SBU_Type = 1,
                        VBUSCurntHandlingCap = 2,
                        VBUS_Through_Cable = 1,
                        SOP2_Controller_Present = 1,
                        USB_HighSpeed = new List<int>() { 0 },
                        ListOfReserved = new List<int>() { 0 },
                        isDiscID = true
                    };
                    // Set outside the initializer. The passive-cable class leaves this flag unset,
                    // so only this case asks the VDO1 helper for the active-cable layout.
                    _vdmHeaderVDOData.isActiveVDO1 = true;
                    // Expected VDO1 values: HW version 2, FW version 1, VDO version 3, plug type
                    // 2, no EPR, latency 2, termination 3, VBUS current code 2, VBUS through
                    // cable, and an SOP'' controller present.
                    ObjValHelp.ValidateCableDiscoverIDRespActivePassiveVDO1(valTestResult, pdMsg, _vdmHeaderVDOData, true, SOP_TYPE.SOP1);
                }
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
        }
        /// <summary>
        /// Matches the SOP' Discover SVIDs ACK sequence and, when a message is found, checks its
        /// VDM header fields for the Thunderbolt SVID. It then moves iStAmsList to the matched
        /// sequence so the SOP' Discover Modes search starts there. The return value is the
        /// sequence match only; the header field outcomes appear only as Pass/Fail lines in
        /// valTestResult.
        /// </summary>
        private bool Validate_UUT_DiscSVID_Resp_SOP1(PDTestResult valTestResult, int iOccurance, CurrentIterationDetails objCurentIterationDetail)
        {
            bool pResult = false;
            try
            {
                //Validating SOP DiscSVID Checks
                PDMessage pdMsg = null;
                AtomicMessageSequence objAms = null;
                // pdMsg and objAms are filled through ref by the sequence helper.
                pResult = ObjValHelp.Validate_Alt_Mode_Sequence(valTestResult, objCurentIterationDetail.msgList, iOccurance, objCurentIterationDetail.iStAmsList, objCurentIterationDetail.iSPAmsList, AMSName.SOP1DiscSVIDACK_VDM_response, VDM_CMD.Discover_SVIDs, VDM_CMD_Type.ACK, ref pdMsg, ref objAms, sopType: SOP_TYPE.SOP1);
                if (pResult && pdMsg != null)
                {
                    Is_TBT_SVID_Available(pdMsg, valTestResult);
                    objCurentIterationDetail.iStAmsList = objAms.AmsIndex;
                }
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
            return pResult;
        }
        /// <summary>
        /// Matches the SOP' Discover Modes ACK sequence and checks the mode VDO against one
        /// expected value per field. The expected values are: active cable, link training not
        /// supported, re-timer, legacy cable type, no rounded Thunderbolt support, the 20G-40G
        /// speed code, and Thunderbolt 3 mode. Each list holds a single value.
        /// </summary>
        private bool Validate_UUT_DiscMode_Resp_SOP1(PDTestResult valTestResult, int iOccurance, CurrentIterationDetails objCurentIterationDetail)
        {
            bool pResult = false;
            try
            {
                //Checking DFp->UUT SOP' Disc Mode Checks
                PDMessage pdMsg = null;
                AtomicMessageSequence objAms = null;
                pResult = ObjValHelp.Validate_Alt_Mode_Sequence(valTestResult, objCurentIterationDetail.msgList, iOccurance, objCurentIterationDetail.iStAmsList, objCurentIterationDetail.iSPAmsList, AMSName.SOP1DiscModes_VDM_Response, VDM_CMD.Discover_Modes, VDM_CMD_Type.ACK, ref pdMsg, ref objAms, sopType: SOP_TYPE.SOP1);
                if (pResult && pdMsg != null)
                {
                    //Discover Mode Checks
                    VDMFieldsDataModel _vdmRespData = new VDMFieldsDataModel()
                    {
                        Reserved = 0,
                        Active_Passive = new List<int>() { (int)Active_Passive.Active },
                        ActiveCablePlugLinkTraining = new List<int>() { (int)USBPD_DP_Active_Cable_Plug_Link_Training.Not_Supported },
                        Retimer = new List<int>() { (int)Retimer.ReTimer },
                        Cable_Type = new List<int>() { (int)CLA_ARD.Legacy },
                        TBT_Rounded_Support = new List<int>() { (int)TBT_Rounded_Support.NO },
                        CableSpeed = new List<int>() { (int)TBT_CableSpped.Above_20G_40G },
                        TBTAlternateMode = new List<int>() { (int)TBT_Mode.SupportTBT3 },
                    };
                    // Flags the data model as a Discover Modes comparison, as isDiscID does for
                    // the identity checks.
                    _vdmRespData.isDiscMode = true;
                    ObjValHelp.ValidateSOP1TBTDiscoverModeResponse(valTestResult, pdMsg, _vdmRespData, true, SOP_TYPE.SOP1);
                    // Moves the search start forward so the SOP Discover SVIDs step in Validate
                    // begins at this sequence.
                    objCurentIterationDetail.iStAmsList = objAms.AmsIndex;
                }
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
            return pResult;
        }
        /// <summary>
        /// Reads the VDM header object of the SVIDs response and walks every PDOEnum field from
        /// USB_VID_Pos through Standard_Or_VID_Pos inclusive. USB_VID_Pos must equal
        /// PDSpecLimits.DP_TBTSVID, and every other field in that range must be 0. Each field
        /// writes exactly one Pass or Fail line. For example, a header whose VID field decodes to
        /// DP_TBTSVID produces a Pass line naming that field and its value, and the next field then
        /// passes only if it decodes to 0.
        /// </summary>
        private void Is_TBT_SVID_Available(PDMessage svidRespPdMsg, PDTestResult valTestResult)
        {
            try
            {
                // VDO is not available so selecting index 1.
                int index = (int)USB_PDMsgParser._Header_Obj_Index.VDM_Header;
                // The loop depends on the numeric order of PDOEnum; reordering those members would
                // change which fields are checked.
                for (int pdoIndx = (int)PDOEnum.USB_VID_Pos; pdoIndx <= (int)PDOEnum.Standard_Or_VID_Pos; pdoIndx++)
                {
                    // The Try return value is ignored; the null test below sends a missing element
                    // to the Fail branch.
                    UsbPDHelper.TryGetHeaderMsgElement(svidRespPdMsg.PdoList[index], (PDOEnum)pdoIndx, out PDOElement element);
                    // Resets to 0 for every field, so only USB_VID_Pos expects a nonzero value.
                    int value = 0;
                    if (pdoIndx == (int)PDOEnum.USB_VID_Pos)
                    {
                        //Checking the UUT_TBT_SVID and BRIVATRA_TBT_SVID Match
                        value = PDSpecLimits.DP_TBTSVID;
                    }
                    // Also requires the element's PdoType to match the requested field, so a
                    // different field returned by the lookup counts as a failure.
                    if (element != null && element.PdoType == (PDOEnum)pdoIndx && element.DecValue == value)
                    {
                        valTestResult.UpdateTestDesc($"[{TestResult.Pass.DeclaredName()}] {((PDOEnum)pdoIndx).DeclaredName()} value is {element.DecValue}");
                    }
                    else
                        valTestResult.UpdateTestDesc($"[{TestResult.Fail.DeclaredName()}] check value's of SVID at protocol index {svidRespPdMsg.ActualGlobalIndex} ");
                }
            }
            catch (Exception ex)
            {
                // An exception ends the loop early, leaving only the lines written before it in
                // valTestResult.
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
        }
    }
    #endregion
    #region TC_10_3_9_DPAM2_1_Entry_with_C_to_C_USB2_0_cable
    /// <summary>
    /// Test case for DP2.1 entry through a passive USB2.0 C-to-C cable. It has no SOP' SVIDs or
    /// Modes steps, and its SOP' Discover Identity check gates the rest of the chain.
    /// </summary>
    internal class TC_10_3_9_DPAM2_1_Entry_with_C_to_C_USB2_0_cable : DPAltModeTestCases
    {
        public TC_10_3_9_DPAM2_1_Entry_with_C_to_C_USB2_0_cable(TestCaseHelper.TestCaseDetails objTestCaseDetails, USBPDConfigHelper objConfigHelper, PDValidationHelper objValHelper, PD_TesterCommCfg objCommonConfi)
            : base(objTestCaseDetails, objConfigHelper, objValHelper, objCommonConfi)
        {
        }

        /// <summary>
        /// Applies the same three VIF gates as the active-cable case: device type D_SINK or D_BOTH,
        /// capability C_SINK or C_BOTH, version DP2_1. Only when all three pass does the base
        /// PreConfigure decide the result.
        /// </summary>
        public override bool PreConfigure()
        {
            bool pResult = false;
            try
            {
                ObjValHelp.GetApplicableVIFFields(out DP_Alt_Mode_Device_Type dP_Alt_Mode_Device_Type, out SOP_DP_Capability dP_Capability, out DPAM_Version dP_Version);
                if ((dP_Alt_Mode_Device_Type == DP_Alt_Mode_Device_Type.D_SINK) || (dP_Alt_Mode_Device_Type == DP_Alt_Mode_Device_Type.D_BOTH))
                {
                    if ((dP_Capability == SOP_DP_Capability.C_SINK) || (dP_Capability == SOP_DP_Capability.C_BOTH))
                    {
                        if (dP_Version == DPAM_Version.DP2_1)
                            pResult = base.PreConfigure();
                        else
                        {
                            ObjTestResults.UpdateTestResult(TestResult.NotApplicable);
                            ObjTestResults.UpdateTestDesc(string.Format("This test case is not applicable for DP_Version - {0} ", dP_Version.DeclaredName()));
                        }
                    }
                    else
                    {
                        ObjTestResults.UpdateTestResult(TestResult.NotApplicable);
                        ObjTestResults.UpdateTestDesc(string.Format("This test case is not applicable for DP_Capability - {0} ", dP_Capability.DeclaredName()));
                    }
                }
                else
                {
                    ObjTestResults.UpdateTestResult(TestResult.NotApplicable);
                    ObjTestResults.UpdateTestDesc(string.Format("This test case is not applicable for DP_Alt_Mode_Device_Type - {0} ", dP_Alt_Mode_Device_Type.DeclaredName()));
                }
            }
            catch (Exception ex)
            {
                // Logged and swallowed; the method returns false.
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
            return pResult;
        }

        /// <summary>
        /// Exceptions from the base Configure become a false return.
        /// </summary>
        public override bool Configure()
        {
            bool pResult = false;
            try
            {
                pResult = base.Configure();
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
            return pResult;
        }

        /// <summary>
        /// Same per-mode loop as the active-cable case, with the SOP' SVIDs and Modes steps
        /// removed. Here the passive-cable Discover Identity step returns a value that gates the
        /// SOP Discover Identity step.
        /// </summary>
        public override PDTestResult Validate()
        {
            PDTestResult PTResult = new PDTestResult(GetType().Name, "");
            try
            {
                // The base result is discarded; only the per-mode results below are returned.
                base.Validate();
                var _Dict_SupportedPDModes = ObjValHelp.m_SupportedPDModes_Details.DictPDModeIndex;
                for (int itrSupMode = 0; itrSupMode < _Dict_SupportedPDModes.Count; itrSupMode++)
                {
                    //  initialization  of messge
                    var mdResult = new PDTestResult("PD3 Mode", "");
                    var gAMSList = ObjTstrUtil.StrmServ.GetAMSList_PortA;
                    var msgList = ObjTstrUtil.StrmServ.ObjCClinestreamer_PortA.TotalmsgList;
                    var valTestResult_tVBUSOn = new PDTestResult("tVBUSOn and tFirstSourceCap check", "");
                    var valTestResult_Sop1DiscID = new PDTestResult($"{SOP_TYPE.SOP1.DeclaredName()} {VDM_CMD.Discover_Identity.DeclaredName()} check", "");
                    var valTestResult_SOP_BeforeEnterMode_SOP1_DiscID = new PDTestResult("Explicit PD Contract check", "");
                    var valTestResult_SOP_SOP1_DiscID_Resp = new PDTestResult($"{SOP_TYPE.SOP1.DeclaredName()} USB2.0 Cable {VDM_CMD.Discover_Identity.DeclaredName()} check", "");
                    var valTestResult_SOP_DiscID_Resp = new PDTestResult($"{SOP_TYPE.SOP.DeclaredName()} {VDM_CMD.Discover_Identity.DeclaredName()} check", "");
                    var valTestResult_SOP_DiscSVID_Resp = new PDTestResult($"{SOP_TYPE.SOP.DeclaredName()} {VDM_CMD.Discover_SVIDs.DeclaredName()} check", "");
                    var valtestResult_SOP_DiscModes_Resp = new PDTestResult($"{SOP_TYPE.SOP.DeclaredName()} {VDM_CMD.Discover_Modes.DeclaredName()} check", "");
                    var valTestResult_EnterModeCheck = new PDTestResult($"{VDM_CMD.Enter_Mode.DeclaredName()} check", "");

                    // Filled by GetAMSStSpInd for this mode; the -1 values are only starting
                    // defaults.
                    int iStAms = -1, iSpAms = -1;
                    int iOccurance = 0;
                    ObjValHelp.m_SupportedPDModes_Details.GetAMSStSpInd(itrSupMode, out iStAms, out iSpAms, gAMSList);
                    ObjValHelp.m_SupportedPDModes_Details.GetAssertionPacketStSpInd(itrSupMode, out int iAssertStIndex, out int iAssertSpIndex, msgList);
                    // A failing tVBUSOn/tFirstSourceCap check skips every later step; their
                    // results are still added empty below.
                    bool bValResult = ObjValHelp.Validate_tVBUSON_tFirstSourceCap(valTestResult_tVBUSOn, msgList, iAssertStIndex, iAssertSpIndex);
                    if (bValResult)
                    {
                        // Not gating, as in the active-cable case.
                        ObjValHelp.ValidateDFPUUTSop1DiscIdAms(valTestResult_Sop1DiscID, msgList, iStAms, iSpAms, 0, iAssertStIndex, iAssertSpIndex);
                        // Shared across the steps below. The passive-cable step moves its
                        // iStAmsList forward before the SOP searches.
                        var objCurentIterationDetail = new CurrentIterationDetails(msgList, iAssertStIndex, iAssertSpIndex, gAMSList, iStAms, iSpAms);
                        AtomicMessageSequence objUUTPdtmcheck_amsobj;
                        bValResult = ObjValHelp.Initial_UUT_PDC_Check(valTestResult_SOP_BeforeEnterMode_SOP1_DiscID, iOccurance, objCurentIterationDetail.iStAmsList, objCurentIterationDetail.iSPAmsList, out objUUTPdtmcheck_amsobj);
                        if (bValResult)
                        {
                            // Unlike the active-cable case, a failed SOP' identity match stops the
                            // chain here.
                            bValResult = Validate_UUT_DiscID_Resp_SOP1_PassiveCable(valTestResult_SOP_SOP1_DiscID_Resp, iOccurance, objCurentIterationDetail);
                            if (bValResult)
                            {
                                bValResult = ObjValHelp.Validate_UUT_DiscID_Resp_SOP(valTestResult_SOP_DiscID_Resp, iOccurance, objCurentIterationDetail);
                                if (bValResult)
                                {
                                    // The matched SVIDs sequence is passed to the Discover Modes
                                    // step.
                                    bValResult = ObjValHelp.Validate_UUT_DiscSVID_Resp_SOP(valTestResult_SOP_DiscSVID_Resp, iOccurance, objCurentIterationDetail, out AtomicMessageSequence autuDiscModeAMS);
                                    if (bValResult)
                                    {
                                        bValResult = ObjValHelp.Validate_UUT_DiscMode_Resp_SOP(valtestResult_SOP_DiscModes_Resp, iOccurance, objCurentIterationDetail, out var utuEnterModeAms, discSVIDAMSObjs_Sp_SOP: autuDiscModeAMS);
                                        if (bValResult)
                                        {
                                            ObjValHelp.Validate_UUT_EnterMode_Resp(valTestResult_EnterModeCheck, msgList, iOccurance, objCurentIterationDetail);
                                        }
                                    }
                                }
                            }
                        }
                    }
                    // Added in execution order regardless of where the chain stopped.
                    ObjValHelp.AddTestResult(mdResult, valTestResult_tVBUSOn);
                    ObjValHelp.AddTestResult(mdResult, valTestResult_Sop1DiscID);
                    ObjValHelp.AddTestResult(mdResult, valTestResult_SOP_BeforeEnterMode_SOP1_DiscID);
                    ObjValHelp.AddTestResult(mdResult, valTestResult_SOP_SOP1_DiscID_Resp);
                    ObjValHelp.AddTestResult(mdResult, valTestResult_SOP_DiscID_Resp);
                    ObjValHelp.AddTestResult(mdResult, valTestResult_SOP_DiscSVID_Resp);
                    ObjValHelp.AddTestResult(mdResult, valtestResult_SOP_DiscModes_Resp);
                    ObjValHelp.AddTestResult(mdResult, valTestResult_EnterModeCheck);
                    PTResult.AddTest(mdResult);
                }
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
            return PTResult;
        }

        /// <summary>
        /// Matches the SOP' Discover Identity ACK and checks it against passive USB2.0 cable
        /// values. The expected header has product type PassiveorActiveCables and modal operation
        /// 0. The expected VDO1 has HW version 1, FW version 1, VDO version 0, plug type 2, latency
        /// 1, termination 0 and VBUS current code 2. The result is the sequence match only; field
        /// mismatches are recorded in valTestResult.
        /// </summary>
        private bool Validate_UUT_DiscID_Resp_SOP1_PassiveCable(PDTestResult valTestResult, int iOccurance, CurrentIterationDetails objCurentIterationDetail)
        {
            bool pResult = false;
            try
            {
                //Validating DFP->UUT SOP' DiscID Checks
                PDMessage pdMsg = null;
                AtomicMessageSequence objAms = null;
                pResult = ObjValHelp.Validate_Alt_Mode_Sequence(valTestResult, objCurentIterationDetail.msgList, iOccurance, objCurentIterationDetail.iStAmsList, objCurentIterationDetail.iSPAmsList, AMSName.SOP1DiscID_VDM_response, VDM_CMD.Discover_Identity, VDM_CMD_Type.ACK, ref pdMsg, ref objAms, sopType: SOP_TYPE.SOP1);
                if (pResult && pdMsg != null)
                {
                    // ID header check
                    VDMFieldsDataModel _vdmRespData = new VDMFieldsDataModel()
                    {
                        Data_cable_host = 0,
                        Data_Cab_Usb_Dev = 0,
                        productype_UFP = USBPD_UFPProduct_Types_VDO.PassiveorActiveCables,
                        ModalOpp = 0,
                        SOP1Reserved = 0,
                        connectorType = 0,
                        Reserved = 0,
                        usb_VID = PDSpecLimits.DP_GRLVID,
                        isDiscID = true
                    };
                    // The same header helper as the active case, but with modal operation 0 and
                    // the cable product type.
                    ObjValHelp.Validate_Discover_ID_Responder_ACK(valTestResult, pdMsg, _vdmRespData, true, SOP_TYPE.SOP1);
                    // ID Header VDO check
                    VDMFieldsDataModel _vdmHeaderVDOData = new VDMFieldsDataModel()
                    {
                        HWVersion = 1,
                        FWVersion = 1,
                        VDOVersion = 0,
                        TypeCPlugtoTypeCCaptive = 2,
                        EPR = 0,
                        CableLatency = 1,
                        CableTerminationType = 0,
                        MaxVBUSVltg = 0,
                        VBUSCurntHandlingCap = 2,
                        USB_HighSpeed = new List<int>() { 0 },
                        ListOfReserved = new List<int>() { 0, 0, 0 },
                        isDiscID = true
                    };
                    // The VDO model sets no SBU, VBUS-through-cable or SOP'' fields and leaves
                    // isActiveVDO1 unset, and its reserved list holds three zeros instead of one.
                    ObjValHelp.ValidateCableDiscoverIDRespActivePassiveVDO1(valTestResult, pdMsg, _vdmHeaderVDOData, true, SOP_TYPE.SOP1);
                    // Moves the search start to this sequence so the SOP Discover Identity step in
                    // Validate searches from here.
                    objCurentIterationDetail.iStAmsList = objAms.AmsIndex;
                }
            }
            catch (Exception ex)
            {
                // Logged; pResult keeps whatever value the sequence match gave before the
                // exception.
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
            return pResult;
        }
    }
    #endregion
}
