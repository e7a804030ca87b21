/*
 * Checks a captured USB PD trace for a powered cable's DisplayPort alternate-mode sequence on SOP'
 * and, when the VIF says it is supported, on SOP''. PreConfigure first decides from VIF values
 * whether the test applies, then defers to the base class. Validate runs once per entry in the
 * supported-PD-mode index. Each run walks one chain: Discover Identity, Discover SVIDs, Discover
 * Modes, Enter Mode, DP Status Update, six DP Configure checks, then Exit Mode. Each step's AMS
 * index becomes the next step's start bound, and a failed step stops the rest. Every sub-result is
 * still reported.
 */
using System;
using System.Linq;
using USB_PDModule.USBPD_Rev2;
using AppFrameWork;
using NorveVo;
using System.Collections.Generic;
using SelvaDex;
using NorveVo.AMS_validation;

namespace USB_PDModule.DisplayPortTests.DP_Alt_Mode_Factory
{
   /// <summary>
   /// DisplayPort alternate-mode test for cable plugs; the two readonly VIF values set in the
   /// constructor decide applicability and whether SOP'' sub-checks run.
   /// </summary>
   class TC_10_4_2_SOP_P_SOP_P_P_DisplayPort_Configurations_and_Exit_Mode : DPAltModeTestCases
   {
        /// <summary>
        /// Cable product type from the VIF; PreConfigure continues only when it is Powered_Cable.
        /// </summary>
        readonly VDM_PRODUCT_Type_Cable ProdType;
        /// <summary>
        /// SOP'' DisplayPort capability from the VIF; ValidateSOP2VIFField gates every SOP''
        /// sub-check on it being Supported.
        /// </summary>
        readonly Status Sop_pp_Cap;

        public TC_10_4_2_SOP_P_SOP_P_P_DisplayPort_Configurations_and_Exit_Mode(TestCaseHelper.TestCaseDetails objTestCaseDetails, USBPDConfigHelper objConfigHelper, PDValidationHelper objValHelp, PD_TesterCommCfg objCommonConfi)
        : base(objTestCaseDetails, objConfigHelper, objValHelp, objCommonConfi)
        {
            // A missing VIF element falls back to Reserved, so PreConfigure reports the test as
            // not applicable instead of throwing.
            ProdType =
                ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS().GetStaticPortElement(USB_PD_Module_C2_Enums.Product_Type_Cable_USB3_1_Supplement)
                ?? VDM_PRODUCT_Type_Cable.Reserved;

            // A missing element falls back to Not_Supported, so all SOP'' checks are marked Info
            // and only SOP' is validated.
            Sop_pp_Cap =
                ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS().GetStaticPortElement(USB_PD_Module_C2_Enums.SOP_Double_Prime_DisplayPort_Capability_Supported)
                ??Status.Not_Supported ;
        }

        /// <summary>
        /// Returns true only for a powered cable whose DUT is DRP, Sink or ACA, whose cable
        /// pre-configuration succeeds, whose SOP'' active component reports DPAM 2.0 or 2.1, and
        /// whose base PreConfigure succeeds; any exception is logged and yields false.
        /// </summary>
        public override bool PreConfigure()
        {
            bool bRetVal = false;

            try
            {

                // Every non-powered product type lands in the else branch below and is recorded as
                // Info with the actual VIF value.
                if (ProdType == VDM_PRODUCT_Type_Cable.Powered_Cable)
                {

                    // DRP and Sink/ACA DUTs need different cable pre-configuration helpers, but
                    // both then run the same active-component check and base PreConfigure.
                    if(ModuleHelper.DUTType == USBPDDeviceType.DRP)
                    {
                            if (ObjValHelp.PreConfigurationForCableDevice(ObjTestResults))
                            {
                                bRetVal = ValidateSopp_DP_ActiveComponent(bRetVal);
                                if (bRetVal)
                                {
                                    bRetVal = base.PreConfigure();
                                }
                            }
                    }
                    else if (ModuleHelper.DUTType == USBPDDeviceType.Sink || ModuleHelper.DUTType == USBPDDeviceType.ACA)
                    {
                            if (ObjValHelp.PreConfigFor_DPAM_2_0_Or_2_1_Cables(ObjTestResults))
                            {
                                bRetVal = ValidateSopp_DP_ActiveComponent(bRetVal);
                                if (bRetVal)
                                {
                                    bRetVal = base.PreConfigure();
                                }
                            }
                    }
                    else
                    {
                        // Port types other than DRP, Sink and ACA are not failures; they are
                        // logged as Info and PreConfigure returns false.
                        ObjTestResults.UpdateTestResult(TestResult.Info);
                        ObjTestResults.UpdateTestDesc($"This test case is not applicable when PD Port Type set to {ModuleHelper.DUTType.DeclaredName()}", PDLogFilter.SOPP_DisplayPortCapability);
                    }

                }
                else
                {
                    ObjTestResults.UpdateTestResult(TestResult.Info);
                    ObjTestResults.UpdateTestDesc($"This test case is not applicable when {USB_PD_Module_C2_Enums.Product_Type_Cable_USB3_1_Supplement.DeclaredName()} set to {ProdType.DeclaredName()}", PDLogFilter.SOPP_DisplayPortCapability);
                }
            }
            catch (Exception exp)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(exp);
            }
            return bRetVal;

        }

        /// <summary>
        /// Checks whether the SOP'' DP active component supports DPAM 2.0 or 2.1
        /// </summary>
        private bool ValidateSopp_DP_ActiveComponent(bool bRetVal)
        {
            // Reads the DisplayPort optional VIF content; the ignored bRetVal argument is returned
            // unchanged when the check fails, which is false at every call in PreConfigure.
            var Val =
                ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS().GetDPOptionalContent();
            var vp =Val.SOPP_DisplayPort_Capabilities;

            // Only the first capability entry is consulted; an empty collection gives null, which
            // the ?? turns into Not_Supported.
            SOPP_DP_Active_Component support =vp.Values.Select(v=>v.GetVifElement(USB_PD_Module_C2_Enums.SOPP_DP_Active_Component)).FirstOrDefault() ?? SOPP_DP_Active_Component.Not_Supported;
            // Exactly the two DPAM versions pass; every other value, including Not_Supported,
            // records Info and leaves the result false.
            if (support == SOPP_DP_Active_Component.DPAM_2_0_Supported || support == SOPP_DP_Active_Component.DPAM_2_1_Supported)
            {
                bRetVal = true;
            }
            else
            {
                ObjTestResults.UpdateTestResult(TestResult.Info);
                ObjTestResults.UpdateTestDesc($"This test case is not applicable when {USB_PD_Module_C2_Enums.SOPP_DP_Active_Component.DeclaredName()} set to {support.DeclaredName()}", PDLogFilter.SOPP_DisplayPortCapability);
            }
            return bRetVal;
        }

        /// <summary>
        /// Only wraps base.Configure so that an exception is logged and reported as false.
        /// </summary>
        public override bool Configure()
        {
            bool bRetVal = false;

            try
            {
                bRetVal = base.Configure();
            }
            catch (Exception exp)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(exp);
            }
            return bRetVal;

        }


        /// <summary>
        /// Builds one PD3 Mode result per supported PD mode, each holding fifteen sub-results in a
        /// fixed order. Exceptions are logged, and whatever was collected is still returned.
        /// </summary>
        public override TestCaseHelper.PDTestResult Validate()
        {
            var objSOP2MappingModeResult = new TestCaseHelper.PDTestResult(this.GetType().Name);

            try
            {
                // The base result is discarded; it is called only for whatever setup the base
                // class does before the per-mode checks.
                base.Validate();


                // The dictionary is walked by position; ictr is passed as the mode index to the
                // start/stop lookups below.
                var dictPDModeIndex = ObjValHelp.m_SupportedPDModes_Details.DictPDModeIndex;

                for (int ictr = 0; ictr < dictPDModeIndex.Count; ictr++)
                {
                    var objTestResSOP2MappingMode = new TestCaseHelper.PDTestResult("PD3 Mode");
                    var tAMSList = ObjTstrUtil.StrmServ.GetAMSList_PortA;
                    var totalMsgList = ObjTstrUtil.StrmServ.ObjCClinestreamer_PortA.TotalmsgList;
                    var objResSOP1DiscID = new TestCaseHelper.PDTestResult($"{SOP_TYPE.SOP_Prime.DeclaredName()} {VDM_CMD.DiscoverIdentity.DeclaredName()} check");
                    var ObjDiscSVIDResult = new TestCaseHelper.PDTestResult($"{SOP_TYPE.SOP_Prime.DeclaredName()} {VDM_CMD.DiscoverSVIDs.DeclaredName()} check");
                    var objDiscModeResult = new TestCaseHelper.PDTestResult($"{SOP_TYPE.SOP_Prime.DeclaredName()} {VDM_CMD.DiscoverModes.DeclaredName()} check");
                    var objEnterModeResult = new TestCaseHelper.PDTestResult($"{SOP_TYPE.SOP_Prime.DeclaredName()} {VDM_CMD.EnterMode.DeclaredName()} check");

                    var objSOP2EnterModeResult = new TestCaseHelper.PDTestResult($"{SOP_TYPE.SOP_Prime_Prime.DeclaredName()} {VDM_CMD.EnterMode.DeclaredName()} check");
                    var objResSOP1DPSetupResult = new TestCaseHelper.PDTestResult($"{SOP_TYPE.SOP_Prime.DeclaredName()} {VDM_CMD.DP_Status_Update.DeclaredName()} check");
                    var objResSOP2DPSetupResult = new TestCaseHelper.PDTestResult($"{SOP_TYPE.SOP_Prime_Prime.DeclaredName()} {VDM_CMD.DP_Status_Update.DeclaredName()} check");

                    // Pairs 1/2, 3/4 and 5/6 of the DP Configure results share display names; they
                    // are told apart only by their position in the report and the pin label added
                    // inside ValidateDPConfigureWithCheckID_SOP1_SOP2.
                    var objValDPConfigInitRespSOP1UDF = new TestCaseHelper.PDTestResult($"{VDM_CMD.DP_Configure.DeclaredName()} Initiator check");
                    var objValDPConfigResponseSOP1UDF = new TestCaseHelper.PDTestResult($"{VDM_CMD.DP_Configure.DeclaredName()} ACK check");

                    var objValDPConfigInitRespSOP2UDF = new TestCaseHelper.PDTestResult($"{VDM_CMD.DP_Configure.DeclaredName()} Initiator check");
                    var objValDPConfigResponseSOP2UDF = new TestCaseHelper.PDTestResult($"{VDM_CMD.DP_Configure.DeclaredName()} ACK check");

                    var objValDPConfigInitRespSOP1DFP_D = new TestCaseHelper.PDTestResult($"{VDM_CMD.DP_Configure.DeclaredName()} Initiator check");
                    var objValDPConfigResponseSOP1DFP_D = new TestCaseHelper.PDTestResult($"{VDM_CMD.DP_Configure.DeclaredName()} ACK check");


                    var objResSOP1ExitMode = new TestCaseHelper.PDTestResult($"{SOP_TYPE.SOP_Prime.DeclaredName()} {VDM_CMD.ExitMode.DeclaredName()} check");
                    var objResSOP2ExitMode = new TestCaseHelper.PDTestResult($"{SOP_TYPE.SOP_Prime_Prime.DeclaredName()} {VDM_CMD.ExitMode.DeclaredName()} check");

                    // iOccuranceSOP2 stays 0 throughout, so every sequence search except Discover
                    // Modes asks for the first matching occurrence.
                    int iStAMSIndSOP1 = -1;
                    int iSPAMSIndSOP1 = -1;
                    int iOccuranceSOP2 = 0;

                    // Resolves the AMS start/stop bounds and the assertion message bounds for this
                    // mode index; these seed the shared iteration details that later steps narrow.
                    ObjValHelp.m_SupportedPDModes_Details.GetAMSStSpInd(ictr, out iStAMSIndSOP1, out iSPAMSIndSOP1, tAMSList);
                    ObjValHelp.m_SupportedPDModes_Details.GetAssertionPacketStSpInd(ictr, out int iStSPMsgIndSOP1, out int respAMSList, totalMsgList);
                    // The iteration details object is shared and mutated by the DP Configure and
                    // Exit Mode helpers, so its bounds change as the chain advances.
                    var objCurentIterationDetail = new CurrentIterationDetails(totalMsgList, iStSPMsgIndSOP1, respAMSList, tAMSList, iStAMSIndSOP1, iSPAMSIndSOP1);

                    // Everything below depends on a valid SOP' Discover Identity response; if none
                    // is found, only the reporting after the chain runs.
                    if (ObjValHelp.ValidateSop1DiscIdAms_With_Modl_Oper_Supported(objResSOP1DiscID, totalMsgList, objCurentIterationDetail, iOccuranceSOP2, out PDMessage objDiscIdRespPdMsgSOP1))
                    {
                        // Both this call and the SVID call below must report a valid DPAM version
                        // through their out flag before the next step runs.
                        ObjValHelp.Get_DPAM_Version_from_DiscoverID_SVID(objDiscIdRespPdMsgSOP1, objResSOP1DiscID, out bool bValid_DPAM);
                        if (bValid_DPAM)
                        {
                            PDMessage objDiscSvidRespPdMsgSOP1 = null;
                            AtomicMessageSequence objDiscSvidAMS = null;
                            // Discover SVIDs is searched within the iteration's AMS bounds, and
                            // its AMS is kept as the start bound for Discover Modes.
                            if (ObjValHelp.Validate_Alt_Mode_Sequence (ObjDiscSVIDResult, totalMsgList, iOccuranceSOP2, objCurentIterationDetail.iStAmsList, objCurentIterationDetail.iSPAmsList, AMSName.UFP_VDM_Discover_SVIDs_SOP1_SOP2,
                                            VDM_CMD.DiscoverSVIDs, VDM_CMD_Type.RESP_ACK, ref objDiscSvidRespPdMsgSOP1, ref objDiscSvidAMS, true, SOP_TYPE.SOP_Prime))
                            {
                                ObjValHelp.Get_DPAM_Version_from_DiscoverID_SVID(objDiscSvidRespPdMsgSOP1, ObjDiscSVIDResult, out bool DPAM_supp);
                                if (DPAM_supp)
                                {
                                    // Finds where the SVID 0xFF01 appears in the SVID response;
                                    // that position is used as the occurrence for Discover Modes,
                                    // and a negative result is treated as a failure.
                                    int iOccurrance_SOPPrime = ObjValHelp.GetParameterPassedSVIDIndex(objDiscSvidRespPdMsgSOP1, 0xFF01);
                                    if (iOccurrance_SOPPrime > -1)
                                    {
                                        PDMessage objModeRespPdMsgSOP1 = null;
                                        AtomicMessageSequence objDiscModeAMS = null;
                                        // Discover Modes is searched from the Discover SVIDs AMS
                                        // onward, so a modes exchange earlier in the trace is
                                        // never matched.
                                        if (ObjValHelp.Validate_Alt_Mode_Sequence (objDiscModeResult, totalMsgList, iOccurrance_SOPPrime, objDiscSvidAMS.AmsIndex, objCurentIterationDetail.iSPAmsList, AMSName.UFP_VDM_Discover_Modes_SOP1_SOP2,
                                            VDM_CMD.DiscoverModes, VDM_CMD_Type.RESP_ACK, ref objModeRespPdMsgSOP1, ref objDiscModeAMS, true, SOP_TYPE.SOP_Prime))
                                        {

                                            ObjValHelp.ValidateDiscoverModeVDODPAMVer2_0_2_1(objModeRespPdMsgSOP1,objDiscModeResult);
                                            PDMessage objEnterModeRespPdMsgSOP1 = null;
                                            AtomicMessageSequence p_AMS = null;
                                            // SOP' Enter Mode is searched from the Discover Modes
                                            // AMS; its AMS (p_AMS) is the start bound for DP
                                            // Status Update.
                                            if (ObjValHelp.Validate_Alt_Mode_Sequence(objEnterModeResult, totalMsgList, iOccuranceSOP2, objDiscModeAMS.AmsIndex, objCurentIterationDetail.iSPAmsList, AMSName.UFP_VDM_Enter_Mode_SOP1_SOP2,
                                                            VDM_CMD.EnterMode, VDM_CMD_Type.RESP_ACK, ref objEnterModeRespPdMsgSOP1, ref p_AMS, true, SOP_TYPE.SOP_Prime))
                                            {
                                                ObjValHelp.Validate_UUT_DiscEnterMode_DPSVID(objEnterModeResult, objEnterModeRespPdMsgSOP1);
                                                ObjValHelp.Validate_UUT_EnterMode_Resp_DataObjField(objEnterModeResult, objEnterModeRespPdMsgSOP1);

                                                // When SOP'' is not supported this marks the SOP''
                                                // Enter Mode result Info, and the chain continues on
                                                // SOP' alone.
                                                if (ValidateSOP2VIFField(objSOP2EnterModeResult))
                                                {
                                                    PDMessage objEntModeRespPdMsgSOP2 = null;
                                                    AtomicMessageSequence p_AMSSOP2 = null;
                                                    // SOP'' Enter Mode uses the same start bound as
                                                    // SOP', the Discover Modes AMS, not the SOP' Enter
                                                    // Mode AMS.
                                                    if (ObjValHelp.Validate_Alt_Mode_Sequence(objSOP2EnterModeResult, totalMsgList, iOccuranceSOP2, objDiscModeAMS.AmsIndex, objCurentIterationDetail.iSPAmsList, AMSName.UFP_VDM_Enter_Mode_SOP1_SOP2,
                                                                VDM_CMD.EnterMode, VDM_CMD_Type.RESP_ACK, ref objEntModeRespPdMsgSOP2, ref p_AMSSOP2, true, SOP_TYPE.SOP_Prime_Prime))
                                                    {
                                                        ObjValHelp.Validate_UUT_DiscEnterMode_DPSVID(objSOP2EnterModeResult, objEntModeRespPdMsgSOP2);
                                                        ObjValHelp.Validate_UUT_EnterMode_Resp_DataObjField(objSOP2EnterModeResult, objEntModeRespPdMsgSOP2);
                                                    }
                                                }

                                                PDMessage objDPSetupRespPdMsgSOP1 = null;
                                                AtomicMessageSequence m_AMS = null;
                                                // DP Status Update on SOP' is searched after the
                                                // SOP' Enter Mode AMS, whether or not the SOP''
                                                // Enter Mode check passed.
                                                bool bValidDPStatus = ObjValHelp.Validate_Alt_Mode_Sequence(objResSOP1DPSetupResult, totalMsgList, iOccuranceSOP2, p_AMS.AmsIndex, objCurentIterationDetail.iSPAmsList, AMSName.DFP_U_UFP_U_DP_Status_Update,
                                                                VDM_CMD.DP_Status_Update, VDM_CMD_Type.RESP_ACK, ref objDPSetupRespPdMsgSOP1, ref m_AMS, true, SOP_TYPE.SOP_Prime);

                                                // If SOP'' is unsupported, bValidDPStatus keeps the
                                                // SOP' result, so the DP Configure checks still run.
                                                if (bValidDPStatus && ValidateSOP2VIFField(objResSOP2DPSetupResult))
                                                {
                                                    PDMessage objDPSetupRespPdMsgSOP2 = null;
                                                    AtomicMessageSequence m_AMSSOP2 = null;
                                                    bValidDPStatus = ObjValHelp.Validate_Alt_Mode_Sequence(objResSOP2DPSetupResult, totalMsgList, iOccuranceSOP2, m_AMS.AmsIndex, objCurentIterationDetail.iSPAmsList, AMSName.DFP_U_UFP_U_DP_Status_Update,
                                                               VDM_CMD.DP_Status_Update, VDM_CMD_Type.RESP_ACK, ref objDPSetupRespPdMsgSOP2, ref m_AMSSOP2, true, SOP_TYPE.SOP_Prime_Prime);
                                                }

                                                // The six DP Configure checks run in order with
                                                // check IDs 1 to 6. Each odd ID checks an initiator
                                                // message and each even ID checks an ACK expecting a
                                                // pin value. Each call overwrites the shared
                                                // start/stop bounds.
                                                if (bValidDPStatus)
                                                {
                                                    if (ValidateDPConfigureWithCheckID_SOP1_SOP2(1, objValDPConfigInitRespSOP1UDF, totalMsgList, tAMSList, iOccuranceSOP2,
                                                        objCurentIterationDetail, false))
                                                    {
                                                        // The expected pin values are 4 for label C, 8 for D
                                                        // and 16 for E; each is a single bit, doubling from
                                                        // one check to the next.
                                                        if (ValidateDPConfigureWithCheckID_SOP1_SOP2(2, objValDPConfigResponseSOP1UDF, totalMsgList, tAMSList, iOccuranceSOP2, objCurentIterationDetail,
                                                             true, 4, "C"))
                                                        {
                                                            if (ValidateDPConfigureWithCheckID_SOP1_SOP2(3, objValDPConfigInitRespSOP2UDF, totalMsgList, tAMSList, iOccuranceSOP2,
                                                                objCurentIterationDetail, false))
                                                            {
                                                                if (ValidateDPConfigureWithCheckID_SOP1_SOP2(4, objValDPConfigResponseSOP2UDF, totalMsgList, tAMSList, iOccuranceSOP2, objCurentIterationDetail,
                                                                     true, 8, "D"))
                                                                {
                                                                    if (ValidateDPConfigureWithCheckID_SOP1_SOP2(5, objValDPConfigInitRespSOP1DFP_D, totalMsgList, tAMSList, iOccuranceSOP2,
                                                                        objCurentIterationDetail, false))
                                                                    {
                                                                        if (ValidateDPConfigureWithCheckID_SOP1_SOP2(6, objValDPConfigResponseSOP1DFP_D, totalMsgList, tAMSList, iOccuranceSOP2, objCurentIterationDetail,
                                                                             true, 16, "E"))
                                                                        {
                                                                            // The DP Configure checks narrowed the stop bound,
                                                                            // so it is reset to the iteration's original stop
                                                                            // index before searching for Exit Mode.
                                                                            objCurentIterationDetail.iSPAmsList = iSPAMSIndSOP1;
                                                                            // SOP' Exit Mode must pass before SOP'' Exit Mode is
                                                                            // tried; on success the helper moves the start bound
                                                                            // to the SOP' exit AMS.
                                                                            if (Validate_UUT_DiscExitMode_DPSVID(objResSOP1ExitMode, totalMsgList, iOccuranceSOP2, objCurentIterationDetail,
                                                                                SOP_TYPE.SOP_Prime))
                                                                            {
                                                                                // When SOP'' is unsupported, the SOP'' Exit Mode
                                                                                // result is marked Info and its search is skipped.
                                                                                if (ValidateSOP2VIFField(objResSOP2ExitMode))
                                                                                {
                                                                                    Validate_UUT_DiscExitMode_DPSVID(objResSOP2ExitMode, totalMsgList, iOccuranceSOP2, objCurentIterationDetail,
                                                                                                    SOP_TYPE.SOP_Prime_Prime);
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
                                        }
                                    }
                                    else
                                    {
                                        // Reached when the SVID response holds no matching SVID
                                        // entry; this fails Discover Modes and reports the SVID
                                        // response's protocol index.
                                        objDiscModeResult.UpdateTestResult(TestResult.Fail);
                                        objDiscModeResult.UpdateTestDesc($"{OriginType.Port_Partner.DeclaredName()} not initiated SVID {PDSpecLimits.DP_SID} at protocol index {objDiscSvidRespPdMsgSOP1.ActualGlobalIndex}");
                                    }
                                }
                            }
                        }
                    }

                    // All fifteen sub-results are added whether or not the chain reached them, so
                    // steps never attempted appear in their initial state.
                    ObjValHelp.AddTestResult(objTestResSOP2MappingMode, objResSOP1DiscID);
                    ObjValHelp.AddTestResult(objTestResSOP2MappingMode, ObjDiscSVIDResult);
                    ObjValHelp.AddTestResult(objTestResSOP2MappingMode, objDiscModeResult);
                    ObjValHelp.AddTestResult(objTestResSOP2MappingMode, objEnterModeResult);
                    ObjValHelp.AddTestResult(objTestResSOP2MappingMode, objSOP2EnterModeResult);
                    ObjValHelp.AddTestResult(objTestResSOP2MappingMode, objResSOP1DPSetupResult);
                    ObjValHelp.AddTestResult(objTestResSOP2MappingMode, objResSOP2DPSetupResult);
                    ObjValHelp.AddTestResult(objTestResSOP2MappingMode, objValDPConfigInitRespSOP1UDF);
                    ObjValHelp.AddTestResult(objTestResSOP2MappingMode, objValDPConfigResponseSOP1UDF);
                    ObjValHelp.AddTestResult(objTestResSOP2MappingMode, objValDPConfigInitRespSOP2UDF);
                    ObjValHelp.AddTestResult(objTestResSOP2MappingMode, objValDPConfigResponseSOP2UDF);
                    ObjValHelp.AddTestResult(objTestResSOP2MappingMode, objValDPConfigInitRespSOP1DFP_D);
                    ObjValHelp.AddTestResult(objTestResSOP2MappingMode, objValDPConfigResponseSOP1DFP_D);
                    ObjValHelp.AddTestResult(objTestResSOP2MappingMode, objResSOP1ExitMode);
                    ObjValHelp.AddTestResult(objTestResSOP2MappingMode, objResSOP2ExitMode);


                    objSOP2MappingModeResult.AddTest(objTestResSOP2MappingMode);
                }


            }
            catch (Exception exp)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(exp);
            }

            return objSOP2MappingModeResult;
        }

        /// <summary>
        /// Runs one DP Configure check on SOP' and then, only if it passed and SOP'' is supported,
        /// on SOP''. Response checks (isValDPConfigResponse true) expect pin configUFP_U_Pin and
        /// are labelled with pinAssgn. The return value is the last check that ran, so an
        /// unsupported SOP'' leaves the SOP' result.
        /// </summary>
        private bool ValidateDPConfigureWithCheckID_SOP1_SOP2(int checkID, TestCaseHelper.PDTestResult valDPConfigTestRes, List<PDMessage> totalMsgList, List<AtomicMessageSequence> amsList, int iOccurance,
            CurrentIterationDetails objCurentIterationDetail, bool isValDPConfigResponse, int configUFP_U_Pin = 0, string pinAssgn = "")
        {
            bool bValid = false;

            try
            {
                TestCaseHelper.PDTestResult objValDPConfigSOPPin;

                // Response checks add "Pin-" and the pin label to the sub-result name; initiator
                // checks use the plain name.
                if (isValDPConfigResponse)
                {
                    objValDPConfigSOPPin = new TestCaseHelper.PDTestResult($"{SOP_TYPE.SOP_Prime.DeclaredName()} {VDM_CMD.DP_Configure.DeclaredName()} check for Pin-{pinAssgn}");
                    bValid = Validate_DPConfigure_Init_Resp(checkID, objValDPConfigSOPPin, totalMsgList, amsList, iOccurance,
                               objCurentIterationDetail, configUFP_U_Pin, SOP_TYPE.SOP_Prime);
                    valDPConfigTestRes.AddTest(objValDPConfigSOPPin);

                    if (bValid)
                    {
                        // When SOP'' is unsupported, the Info status is written on the parent
                        // result, not on a new SOP'' sub-result.
                        if (ValidateSOP2VIFField(valDPConfigTestRes))
                        {
                            objValDPConfigSOPPin = new TestCaseHelper.PDTestResult($"{SOP_TYPE.SOP_Prime_Prime.DeclaredName()} {VDM_CMD.DP_Configure.DeclaredName()} check for Pin-{pinAssgn}");
                            bValid = Validate_DPConfigure_Init_Resp(checkID, objValDPConfigSOPPin, totalMsgList, amsList, iOccurance, objCurentIterationDetail, configUFP_U_Pin, SOP_TYPE.SOP_Prime_Prime);
                            valDPConfigTestRes.AddTest(objValDPConfigSOPPin);

                        }
                    }
                }
                else
                {
                    objValDPConfigSOPPin = new TestCaseHelper.PDTestResult($"{SOP_TYPE.SOP_Prime.DeclaredName()} {VDM_CMD.DP_Configure.DeclaredName()} check");
                    bValid = Validate_DPConfigure_Init(checkID, objValDPConfigSOPPin, amsList, totalMsgList, iOccurance, objCurentIterationDetail, SOP_TYPE.SOP_Prime);
                    valDPConfigTestRes.AddTest(objValDPConfigSOPPin);

                    if (bValid)
                    {
                        if (ValidateSOP2VIFField(valDPConfigTestRes))
                        {
                            objValDPConfigSOPPin = new TestCaseHelper.PDTestResult($"{SOP_TYPE.SOP_Prime_Prime.DeclaredName()} {VDM_CMD.DP_Configure.DeclaredName()} check");
                            bValid = Validate_DPConfigure_Init(checkID, objValDPConfigSOPPin, amsList, totalMsgList, iOccurance, objCurentIterationDetail, SOP_TYPE.SOP_Prime_Prime);
                            valDPConfigTestRes.AddTest(objValDPConfigSOPPin);

                        }
                    }
                }
            }
            catch (Exception exp)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(exp);
            }
            return bValid;
        }


        /// <summary>
        /// Checks the DP Configure initiator message for one check ID and sopType. It expects zero
        /// in every VDM field it sets and returns only the sequence-match outcome. The field
        /// comparison can mark the result but does not change the return value.
        /// </summary>
        private bool Validate_DPConfigure_Init(int checkID, TestCaseHelper.PDTestResult valDPConfigTestResult, List<AtomicMessageSequence> amsList, List<PDMessage> totalMsgList, int iOccurance,
            CurrentIterationDetails objCurentIterationDetail, SOP_TYPE sopType)
        {
            bool bValid = false;

            try
            {
                int iStAmSInd, iStMsgInd;
                var tTR = new TestCaseHelper.PDTestResult();
                // tTR is a scratch result, so anything FindAMSForCheckID records is dropped. A
                // null AMS returns false without touching the caller's result.
                var objInitAMS = ObjValHelp.FindAMSForCheckID(tTR, checkID, objCurentIterationDetail, out iStAmSInd, out iStMsgInd);

                if (objInitAMS != null)
                {
                    objCurentIterationDetail.iStAmsList = objInitAMS.AmsIndex;
                    // The stop bound comes from the AMS holding the message just before the
                    // check's start message; for a start message at index 40, that is the AMS
                    // holding message 39.
                    var respAMS = amsList.GetAMSForMsg(iStMsgInd - 1);

                    objCurentIterationDetail.iSPAmsList = respAMS.AmsIndex;

                    // The initiator expectation is zero for the select-configure, signal,
                    // pin-assignment, cable-support, active-component and DPAM-version fields.
                    var objExpVIFFieldVal = new VDMFieldsDataModel
                    {
                        SelectConfigure = new List<int> { 0 },
                        DpSignal = new List<int> { 0 },
                        UfpdPinAssignment = new List<int> { 0 },
                        CableSupport = new List<int> { 0 },
                        ActiveComponent = new List<int> { 0 },
                        DpamVersion = new List<int> { 0 },
                        isDPConfig = true
                    };

                    PDMessage objEnterModeRespPdMsgSOP1 = null;
                    AtomicMessageSequence p_AMS = null;
                    bValid = ObjValHelp.Validate_Alt_Mode_Sequence(valDPConfigTestResult, totalMsgList, iOccurance,
                        objCurentIterationDetail.iStAmsList, objCurentIterationDetail.iSPAmsList, AMSName.SOP1_SOP2_DFP_U_to_UFP_U_or_SOP1_UFP_U_to_DFP_U_DP_Configure,
                        VDM_CMD.DP_Configure, VDM_CMD_Type.RESP_ACK, ref objEnterModeRespPdMsgSOP1, ref p_AMS, true, sopType);

                    // Field validation runs only when a sequence was returned and its first
                    // obtained message really is a DP Configure; otherwise only the sequence
                    // check's result stands.
                    if (p_AMS != null)
                    {
                        // Element 0 of the expected AMS gives the index into totalMsgList of the
                        // first matched message.
                        int iMsgListInd = p_AMS.ExpAMS.AmsElement[0].ObtainedPDMsgIndex;
                        var pdMsg = totalMsgList[iMsgListInd];

                        if (pdMsg.vdmCmd == VDM_CMD.DP_Configure)
                        {
                            ObjValHelp.Validate_DP_Configuration(valDPConfigTestResult, pdMsg, objExpVIFFieldVal, true, sopType);
                        }
                    }
                }
            }
            catch (Exception exp)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(exp);
            }
            return bValid;
        }

        /// <summary>
        /// Same flow as Validate_DPConfigure_Init, but it checks the acknowledged configuration.
        /// The expected values are select-configure 2, signal 1, and the caller's pin value; for
        /// check 2, the pin is 4.
        /// </summary>
        private bool Validate_DPConfigure_Init_Resp(int checkID, TestCaseHelper.PDTestResult valDPConfigSOPPin, List<PDMessage> totalMsgList, List<AtomicMessageSequence> amsList, int iOccurance,
            CurrentIterationDetails objCurentIterationDetail, int configUFP_U_Pin, SOP_TYPE sopType)
        {
            bool bValid = false;

            try
            {
                int iStAmSInd, iStMsgInd;
                var tTR = new TestCaseHelper.PDTestResult();
                var objInitAMS = ObjValHelp.FindAMSForCheckID(tTR, checkID, objCurentIterationDetail, out iStAmSInd, out iStMsgInd);

                if (objInitAMS != null)
                {
                    objCurentIterationDetail.iStAmsList = objInitAMS.AmsIndex;
                    var respAMS = amsList.GetAMSForMsg(iStMsgInd - 1);

                    objCurentIterationDetail.iSPAmsList = respAMS.AmsIndex;

                    // Only the pin assignment varies between calls; the cable, active-component
                    // and DPAM-version fields are still expected to be zero.
                    var objExpVIFFieldVal = new VDMFieldsDataModel
                    {
                        SelectConfigure = new List<int> { 2 },
                        DpSignal = new List<int> { 1 },
                        UfpdPinAssignment = new List<int> { configUFP_U_Pin },
                        CableSupport = new List<int> { 0 },
                        ActiveComponent = new List<int> { 0 },
                        DpamVersion = new List<int> { 0 },
                        isDPConfig = true
                    };

                    PDMessage objEnterModeRespPdMsgSOP1 = null;
                    AtomicMessageSequence p_AMS = null;
                    // The return value reflects only whether the DP Configure sequence was found
                    // within the narrowed bounds, not whether the field values matched.
                    bValid = ObjValHelp.Validate_Alt_Mode_Sequence(valDPConfigSOPPin, totalMsgList, iOccurance,
                        objCurentIterationDetail.iStAmsList, objCurentIterationDetail.iSPAmsList, AMSName.SOP1_SOP2_DFP_U_to_UFP_U_or_SOP1_UFP_U_to_DFP_U_DP_Configure,
                        VDM_CMD.DP_Configure, VDM_CMD_Type.RESP_ACK, ref objEnterModeRespPdMsgSOP1, ref p_AMS, true, sopType);

                    if (p_AMS != null)
                    {
                        int iMsgListInd = p_AMS.ExpAMS.AmsElement[0].ObtainedPDMsgIndex;
                        var pdMsg = totalMsgList[iMsgListInd];

                        if (pdMsg.vdmCmd == VDM_CMD.DP_Configure)
                        {
                            ObjValHelp.Validate_DP_Configuration(valDPConfigSOPPin, pdMsg, objExpVIFFieldVal, true, sopType);
                        }
                    }
                }
            }
            catch (Exception exp)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(exp);
            }
            return bValid;
        }
     
       
        /// <summary>
        /// Finds the Exit Mode exchange for sopType within the current bounds. It passes only when
        /// the response's first SVID element equals the DisplayPort SVID limit. On a match, it
        /// moves the shared start bound to the Exit Mode AMS so a following SOP'' search begins
        /// there.
        /// </summary>
        private bool Validate_UUT_DiscExitMode_DPSVID(TestCaseHelper.PDTestResult valTestResult, List<PDMessage> totalMsgList, int iOccurance,
            CurrentIterationDetails objCurentIterationDetail, SOP_TYPE sopType )

        {
            bool bValid = false;
            try
            {
                PDMessage objExitModeRespPdMsgSOP1 = null;
                AtomicMessageSequence objExitModeAMS = null;
                bValid = ObjValHelp.Validate_Alt_Mode_Sequence(valTestResult, totalMsgList, iOccurance,
                        objCurentIterationDetail.iStAmsList, objCurentIterationDetail.iSPAmsList, AMSName.EVDM_Exit_Mode_SOP1_SOP2, VDM_CMD.ExitMode, 
                        VDM_CMD_Type.RESP_ACK, ref objExitModeRespPdMsgSOP1, ref objExitModeAMS, true, sopType);

                if (bValid)
                {
                    // The SVID is read from the first SVID payload element of the Exit Mode
                    // response; the result of the lookup itself is not checked.
                    UsbPDHelper.TryGetPayloadMsgElement(objExitModeRespPdMsgSOP1.PdoList, PDOEnum.dP_PDVDM_VDM_SVID_1, out PDOElement element_SVID);

                    // A mismatch marks Fail and returns false, but the start bound below is still
                    // advanced.
                    if ((int)element_SVID.DecValue == PDSpecLimits.DP_SID)
                    {
                        valTestResult.UpdateTestDesc($"[{TestResult.Pass.DeclaredName()}] {objExitModeRespPdMsgSOP1} message SVID {PDSpecLimits.DP_SID} at protocol index {objExitModeRespPdMsgSOP1.ActualGlobalIndex}");
                        bValid = true;
                    }
                    else
                    {
                        valTestResult.UpdateTestResult(TestResult.Fail);
                        valTestResult.UpdateTestDesc($"[{TestResult.Fail.DeclaredName()}] check value of SVID at protocol index {objExitModeRespPdMsgSOP1.ActualGlobalIndex} ");
                    }
                    // Advancing the start bound makes the SOP'' Exit Mode search begin at the SOP'
                    // exit sequence instead of the iteration start.
                    objCurentIterationDetail.iStAmsList = objExitModeAMS.AmsIndex;

                }
            }
            catch (Exception exp)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(exp);
            }
            return bValid;
        }

      
      

        private void ValidationDPConfigRespWithVIF(TestCaseHelper.PDTestResult valTestResult, PDMessage discModeRespPdMsg)
        {
            try
            {
            }
            catch (Exception exp)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(exp);
            }
        }

        /// <summary>
        /// Returns true only when the SOP'' DisplayPort capability is Supported. Otherwise it marks
        /// the given result Info with the VIF value and returns false, which callers treat as "skip
        /// SOP''" rather than as a failure.
        /// </summary>
        private bool ValidateSOP2VIFField(TestCaseHelper.PDTestResult valTestResult)
        {
            bool bValid = false;

            try
            {
                if (Sop_pp_Cap != Status.Supported)
                {
                    valTestResult.UpdateTestResult(TestResult.Info);
                    valTestResult.UpdateTestDesc($"The VIF field for {USB_PD_Module_C2_Enums.SOP_Double_Prime_DisplayPort_Capability_Supported.DeclaredName()} set to {Sop_pp_Cap.DeclaredName()}");
                }
                else
                {
                    bValid = true;
                }
            }
            catch (Exception exp)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(exp);
            }
            return bValid;
        }
        
      
    }
}
