/*
 * Checks that a cable under test, or a device with a built-in cable, completes SOP' cable
 * discovery and DisplayPort mode entry for each supported PD mode. PreConfigure gates the test on
 * the VIF cable product type and the DUT type, choosing a different cable preconfiguration helper
 * for built-in and standalone cables before calling the base setup. Validate walks a fixed chain
 * for each mode: SOP' Discover Identity, Discover SVIDs, Discover Modes for the DP SVID, and Enter
 * Mode, plus an SOP'' Enter Mode check for one VIF combination. Each step runs only if the
 * previous one passed, and all five step results are gathered under one result per mode.
 */
namespace USB_PDModule.DisplayPortTests.DP_Alt_Mode_Factory
{
    using System;
    using System.Collections.Generic;
    using AppFrameWork;
    using NorveVo.AMS_validation;
    using SelvaDex;
    using TestCaseHelper;
    using USB_PDModule.USBPD_Rev2;

    class TC_10_4_1_SOP_P_Cable_Discovery_Process_and_Mode_Entry : DPAltModeTestCases
    {
        /// <summary>
        /// Read once from the VIF in the constructor; PreConfigure uses it to decide applicability
        /// and Validate uses it to decide whether the SOP'' Enter Mode check applies.
        /// </summary>
        VDM_PRODUCT_Type_Cable ProdType;
        public TC_10_4_1_SOP_P_Cable_Discovery_Process_and_Mode_Entry(TestCaseHelper.TestCaseDetails objTestCaseDetails, USBPDConfigHelper objConfigHelper, PDValidationHelper objValHelper, PD_TesterCommCfg objCommonConfi) :
            base(objTestCaseDetails, objConfigHelper, objValHelper, objCommonConfi)
        {
            // A missing VIF element becomes PRODUCT_TYPE_CABLE_DONOT_SET_VALUE, which matches
            // neither active-cable value, so PreConfigure then reports the test as not applicable.
            ProdType = (VDM_PRODUCT_Type_Cable)(ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS(false).GetStaticPortElement(USB_PD_Module_C2_Enums.SOP_P_Cable_VDO_Type) ??
                VDM_PRODUCT_Type_Cable.PRODUCT_TYPE_CABLE_DONOT_SET_VALUE);
        }
        public override bool PreConfigure()
        {
            // Stays false unless base.PreConfigure is reached, so a failed cable preconfiguration
            // or an unsupported type returns false without running the base setup.
            bool b_checkError = false;
            try
            {
                // Either of the two active-cable enum values makes the test applicable here.
                if ((ProdType == VDM_PRODUCT_Type_Cable.ACTIVE_CABLE) ||
                    (ProdType == VDM_PRODUCT_Type_Cable.PRODUCT_TYPE_ACTIVE_CABLE))
                {
                    // A DUT with a built-in cable is prepared by PreConfigurationForCableDevice,
                    // while standalone cable DUT types use the DPAM 2.0/2.1 cable helper below.
                    if (ModuleHelper.DUTType == USBPDDeviceType.PD3_BuiltInCableType_UnConstruct_SourceOrSink)
                    {
                        if (ObjValHelp.PreConfigurationForCableDevice(ObjTestResults))
                        {
                            b_checkError = base.PreConfigure();
                        }
                    }
                    else if (ModuleHelper.DUTType == USBPDDeviceType.PD3_Cable ||
                        ModuleHelper.DUTType == USBPDDeviceType.Cable)
                    {
                        if (ObjValHelp.PreConfigFor_DPAM_2_0_Or_2_1_Cables(ObjTestResults))
                        {
                            b_checkError = base.PreConfigure();
                        }
                    }
                    else
                    {
                        // Any other DUT type records Fail with a reason naming the configured port
                        // type.
                        ObjTestResults.UpdateTestResult(TestResult.Fail);
                        ObjTestResults.UpdateTestDesc($"This test case is not applicable when PD Port Type set to {ModuleHelper.DUTType.DeclaredName()}");
                    }
                }
                else
                {
                    ObjTestResults.UpdateTestResult(TestResult.Fail);
                    ObjTestResults.UpdateTestDesc($"This test case is not applicable when {USB_PD_Module_C2_Enums.SOP_P_Cable_VDO_Type.DeclaredName()} set to {ProdType.DeclaredName()}");
                }
            }
            catch (Exception ex)
            {
                // An exception is only logged; the method then returns whatever b_checkError held,
                // which is false unless base.PreConfigure had already returned.
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
            return b_checkError;
        }
        public override bool Configure()
        {
            bool b_checkError = false;
            try
            {
                // Only delegates to the base; an exception is logged and turns the result into
                // false.
                b_checkError = base.Configure();
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
            return b_checkError;
        }
        public override PDTestResult Validate()
        {
            PDTestResult objPdTestResult = new PDTestResult(this.GetType().Name);
            try
            {
                // The return value of the base validation is not used; only this class's per-mode
                // results are returned.
                base.Validate();
                Dictionary<int, PDModeDetails> dicSupPDModes = ObjValHelp.m_SupportedPDModes_Details.DictPDModeIndex;
                // Runs once per entry in the supported-mode dictionary, passing i as the mode
                // index to the start/stop lookups below.
                for (int i = 0; i < dicSupPDModes.Count; i++)
                {
                    PDTestResult OutConditions = new PDTestResult("PD3 Mode");
                    List<AtomicMessageSequence> AMSList_portA = ObjTstrUtil.StrmServ.GetAMSList_PortA;
                    List<PDMessage> TotalAssertionPacket = ObjTstrUtil.StrmServ.ObjCClinestreamer_PortA.TotalmsgList;

                    // Five result containers are created fresh for each mode and all are added at
                    // the end, even those for steps that never ran.
                    PDTestResult objDiscIDConditions_SOP1 = new PDTestResult($"{SOP_TYPE.SOP_P.DeclaredName()} {VDM_CMD.DiscoverIdentity.DeclaredName()} check");
                    PDTestResult objEntryConditions_SOP1 = new PDTestResult($"{SOP_TYPE.SOP_P.DeclaredName()} {VDM_CMD.DiscoverSVIDs.DeclaredName()} check");
                    PDTestResult objEntryConditions_SOP1_DiscMode = new PDTestResult($"{SOP_TYPE.SOP_P.DeclaredName()} {VDM_CMD.DiscoverModes.DeclaredName()} check");
                    PDTestResult objEntryConditions_SOP1_Enter = new PDTestResult($"{SOP_TYPE.SOP_P.DeclaredName()} {VDM_CMD.EnterMode.DeclaredName()} check");
                    PDTestResult objEntryConditions_SOPP_Enter = new PDTestResult($"{SOP_TYPE.SOP_PP.DeclaredName()} {VDM_CMD.EnterMode.DeclaredName()} check");

                    // PDSopPacketCount is never changed, so every call that takes it receives 0 in
                    // that position.
                    int st = -1, sp = -1, PDSopPacketCount = 0;
                    ConfiguredPacketDetails pdModeDetails = ObjValHelp.m_SupportedPDModes_Details;
                    // Finds the first and last AMS indices and the first and last assertion packet
                    // indices that belong to mode i; iterationDetails bundles them so later
                    // searches stay within this mode.
                    pdModeDetails.GetAMSStSpInd(i, out st, out sp, AMSList_portA, false);
                    pdModeDetails.GetAssertionPacketStSpInd(i, out int stAssertion, out int spAssertion, TotalAssertionPacket, false);
                    CurrentIterationDetails iterationDetails = new CurrentIterationDetails(TotalAssertionPacket, stAssertion, spAssertion, AMSList_portA, st, sp);
                    bool status;
                    PDMessage actDiscID_Resp;
                    // Returns the Discover Identity response through actDiscID_Resp; every later
                    // step depends on status being true here.
                    status = ObjValHelp.ValidateSop1DiscIdAms_With_Modl_Oper_Supported(objDiscIDConditions_SOP1, TotalAssertionPacket, iterationDetails, PDSopPacketCount, out actDiscID_Resp);
                    if (status)
                    {
                        // The flag output here decides whether the SVID, mode and entry checks run
                        // at all; if it is false, only the Discover Identity result is reported
                        // for this mode.
                        ObjValHelp.Get_DPAM_Version_from_DiscoverID_SVID(actDiscID_Resp, objDiscIDConditions_SOP1, out bool VDM_Version2_Supported);
                        if (VDM_Version2_Supported)
                        {
                            PDMessage msg_1 = null;
                            AtomicMessageSequence ams_1 = null;
                            // Looks for an initiator Discover SVIDs on SOP' between the mode's AMS
                            // start and stop, returning the message and its AMS through the ref
                            // arguments that the next step uses.
                            status = ObjValHelp.Validate_Alt_Mode_Sequence(objEntryConditions_SOP1, TotalAssertionPacket,
                            PDSopPacketCount, iterationDetails.iStAmsList, iterationDetails.iSPAmsList,
                            AMSName.DiscoverSVIDs, VDM_CMD.DiscoverSVIDs, vdmCmdType: VDM_CMD_Type.INITIATOR, ref msg_1, ref ams_1, sopType: SOP_TYPE.SOP_P);
                            if (status)
                            {
                                ObjValHelp.Get_DPAM_Version_from_DiscoverID_SVID(msg_1, objEntryConditions_SOP1, out bool VDM_Version2_Supported_01);
                                if (VDM_Version2_Supported_01)
                                {
                                    // Gets the position of the DP SID in the Discover SVIDs
                                    // message; -1 means the DP SVID was not found, which is
                                    // recorded as Info on the Discover Modes check.
                                    int iAMS_Svid = ObjValHelp.GetParameterPassedSVIDIndex(msg_1, PDSpecLimits.DP_SID);
                                    if (iAMS_Svid > -1)
                                    {
                                        PDMessage msg_2 = null;
                                        AtomicMessageSequence ams_2 = null;
                                        // Starts the search at the Discover SVIDs AMS index, so
                                        // Discover Modes must appear at or after it; iAMS_Svid
                                        // goes in the slot where other calls pass 0.
                                        status = ObjValHelp.Validate_Alt_Mode_Sequence(objEntryConditions_SOP1_DiscMode, TotalAssertionPacket,
                                        iAMS_Svid, ams_1.AmsIndex, iterationDetails.iSPAmsList,
                                        AMSName.DiscoverModes, VDM_CMD.DiscoverModes, vdmCmdType: VDM_CMD_Type.INITIATOR, ref msg_2, ref ams_2, sopType: SOP_TYPE.SOP_P);
                                        if (status)
                                        {
                                            ObjValHelp.ValidateDiscoverModeVDODPAMVer2_0_2_1(msg_2, objEntryConditions_SOP1_DiscMode);

                                            PDMessage msg_3 = null;
                                            AtomicMessageSequence ams_3 = null;
                                            // Searches for Enter Mode starting from the Discover
                                            // Modes AMS, keeping the same stop index for the mode.
                                            status = ObjValHelp.Validate_Alt_Mode_Sequence(objEntryConditions_SOP1_Enter, TotalAssertionPacket,
                                                PDSopPacketCount, ams_2.AmsIndex, iterationDetails.iSPAmsList,
                                                AMSName.EnterMode, VDM_CMD.EnterMode, vdmCmdType: VDM_CMD_Type.INITIATOR, ref msg_3, ref ams_3, sopType: SOP_TYPE.SOP_P);
                                            if (status)
                                            {
                                                ObjValHelp.Validate_UUT_DiscEnterMode_DPSVID(objEntryConditions_SOP1_Enter, msg_3);
                                                ObjValHelp.Validate_UUT_EnterMode_Resp_DataObjField(objEntryConditions_SOP1_Enter, msg_3);
                                                // A missing DFP role element falls back to
                                                // Status.None, which sends the flow to the Info
                                                // branch.
                                                Status status_DFP = ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS(false).GetStaticPortElement(USB_PD_Module_C2_Enums.VDO_DFP_D_DFP_U_ActAs) ?? Status.None;
                                                // Only PRODUCT_TYPE_ACTIVE_CABLE with DFP_Alone
                                                // enables the SOP'' check; for example, ACTIVE_CABLE
                                                // with DFP_Alone still records Info, even though
                                                // PreConfigure accepted it.
                                                if ((ProdType == VDM_PRODUCT_Type_Cable.PRODUCT_TYPE_ACTIVE_CABLE) && (status_DFP == Status.DFP_Alone))
                                                {
                                                    PDMessage msg_4 = null;
                                                    AtomicMessageSequence ams_4 = null;
                                                    // The SOP'' search also starts from the Discover
                                                    // Modes AMS, not from the SOP' Enter Mode AMS, so it
                                                    // does not require the SOP'' entry to follow the
                                                    // SOP' entry.
                                                    status = ObjValHelp.Validate_Alt_Mode_Sequence(objEntryConditions_SOPP_Enter, TotalAssertionPacket,
                                                    PDSopPacketCount, ams_2.AmsIndex, iterationDetails.iSPAmsList,
                                                    AMSName.EnterMode, VDM_CMD.EnterMode, vdmCmdType: VDM_CMD_Type.INITIATOR, ref msg_4, ref ams_4, sopType: SOP_TYPE.SOP_PP);
                                                    if (status)
                                                    {
                                                        ObjValHelp.Validate_UUT_DiscEnterMode_DPSVID(objEntryConditions_SOPP_Enter, msg_4);
                                                        ObjValHelp.Validate_UUT_EnterMode_Resp_DataObjField(objEntryConditions_SOPP_Enter, msg_4);
                                                    }
                                                }
                                                else
                                                {
                                                    // The SOP'' result is marked Info whenever the VIF
                                                    // combination above does not hold, so it is reported
                                                    // per mode even when no SOP'' check applied.
                                                    objEntryConditions_SOPP_Enter.UpdateTestResult(TestResult.Info);
                                                    objEntryConditions_SOPP_Enter.UpdateTestDesc($"The VIF fields for {USB_PD_Module_C2_Enums.SOP_P_Cable_VDO_Type.DeclaredName()} set to {ProdType.DeclaredName()} and {USB_PD_Module_C2_Enums.VDO_DFP_D_DFP_U_ActAs.DeclaredName()} set to {status_DFP.DeclaredName()}");
                                                }
                                            }
                                        }
                                    }
                                    else
                                    {
                                        // Records Info with the global protocol index of the
                                        // Discover SVIDs message that lacked the DP SVID.
                                        objEntryConditions_SOP1_DiscMode.UpdateTestResult(TestResult.Info);
                                        objEntryConditions_SOP1_DiscMode.UpdateTestDesc($"{OriginType.DUT.DeclaredName()} not initiated SVID {PDSpecLimits.DP_SID} at protocol index {msg_1.ActualGlobalIndex}");
                                    }
                                }
                            }
                        }
                    }
                    // All five step results are added whether or not the chain reached them, so
                    // the output for each mode has the same shape.
                    ObjValHelp.AddTestResult(OutConditions, objDiscIDConditions_SOP1);
                    ObjValHelp.AddTestResult(OutConditions, objEntryConditions_SOP1);
                    ObjValHelp.AddTestResult(OutConditions, objEntryConditions_SOP1_DiscMode);
                    ObjValHelp.AddTestResult(OutConditions, objEntryConditions_SOP1_Enter);
                    ObjValHelp.AddTestResult(OutConditions, objEntryConditions_SOPP_Enter);
                    objPdTestResult.AddTest(OutConditions);
                }
            }
            catch (Exception ex)
            {
                // An exception stops the loop; results for modes already finished stay in
                // objPdTestResult and are returned.
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
            return objPdTestResult;
        }
    }
}
