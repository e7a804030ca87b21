/*
 * Decides whether a unit under test qualifies for a DisplayPort Alt Mode entry test and then walks
 * captured Port A PD traffic to check the entry sequence for each supported PD mode. PreConfigure
 * gates on values read from the VIF, Configure only defers to the base class, and Validate runs a
 * chain of checks in which each later check runs only if the one before it passed. The checks
 * share a CurrentIterationDetails object, and several helpers move its iStAmsList forward to the
 * sequence they matched, so the next search starts after it. Because of that shared window the
 * order of the calls matters. Every sub-result is attached to the mode's scenario result however
 * far the chain got.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TestCaseHelper;
using NorveVo.AMS_validation;
using USB_PDModule.USBPD_Rev2;
using AppFrameWork;
using SelvaDex;

namespace USB_PDModule.DisplayPortTests.DP_Alt_Mode_Factory
{
    /// <summary>
    /// Test case built on DPAltModeTestCases; it overrides PreConfigure, Configure and Validate and
    /// calls the base versions, using the helper objects ObjValHelp, ObjTestResults and
    /// ObjTstrUtil, which this class does not declare.
    /// </summary>
    class TC_10_3_25_DPAM2_0_Entry_with_USB_C_to_USB_C_DP2_0_LRD_Cable : DPAltModeTestCases
    {
        /// <summary>
        /// Initialize the test case class.
        /// </summary>
        /// <param name="objTestCaseDetails"></param>
        /// <param name="objConfigHelper"></param>
        /// <param name="objValHelper"></param>
        /// <param name="objCommonConfi"></param>
        public TC_10_3_25_DPAM2_0_Entry_with_USB_C_to_USB_C_DP2_0_LRD_Cable(TestCaseHelper.TestCaseDetails objTestCaseDetails,
           USBPDConfigHelper objConfigHelper,
            PDValidationHelper objValHelper, PD_TesterCommCfg objCommonConfi) :
            base(objTestCaseDetails, objConfigHelper, objValHelper, objCommonConfi)
        {

        }

        /// <summary>
        /// Check whether the UUT is applicable for this test.
        /// </summary>
        /// <returns></returns>
        public override bool PreConfigure()
        {
            // Stays false on every not-applicable branch and when an exception occurs; only the
            // fully matching path takes its value from base.PreConfigure.
            bool breturn = false;
            try
            {

                // Reads three VIF-derived values in one call; the nested checks below test them in
                // the order type, capability, version, and the first mismatch alone decides the NA
                // description.
                ObjValHelp.GetApplicableVIFFields(out DP_Alt_Mode_Device_Type UUT_Type, out SOP_DP_Capability UUT_DP_Capability, out DPAM_Version UUT_DPAM_Version);

                // Only DFP_D_UFP_D or DFP_D_Only go on; any other device type falls to the outer
                // else and is reported by its type.
                if (UUT_Type == DP_Alt_Mode_Device_Type.DFP_D_UFP_D || UUT_Type == DP_Alt_Mode_Device_Type.DFP_D_Only)
                {
                    // Only DPC_4 or DPC_3 go on; any other capability is reported as NA with its
                    // value in the description.
                    if (UUT_DP_Capability == SOP_DP_Capability.DPC_4 || UUT_DP_Capability == SOP_DP_Capability.DPC_3)
                    {
                        // Only DPAM2_1 reaches the base check; any other DPAM version is marked NA
                        // and named in the description text.
                        if (UUT_DPAM_Version == DPAM_Version.DPAM2_1)
                        {

                            // Applicability is settled here, so the return value is whatever the
                            // base class check returns.
                            breturn = base.PreConfigure();
                        }
                        else
                        {
                            // The NA verdict is recorded on ObjTestResults while the method itself
                            // still returns false.
                            ObjTestResults.UpdateTestResult(TestResult.NA);
                            ObjTestResults.UpdateTestDesc($"This test case is not applicable for DP_Version - {UUT_DPAM_Version} ");
                        }
                    }
                    else
                    {
                        ObjTestResults.UpdateTestResult(TestResult.NA);
                        ObjTestResults.UpdateTestDesc($"This test case is not applicable for DP_Capability - {UUT_DP_Capability} ");
                    }
                }
                else
                {
                    ObjTestResults.UpdateTestResult(TestResult.NA);
                    ObjTestResults.UpdateTestDesc($"This test case is not applicable for DP_Alt_Mode_Device_Type - {UUT_Type} ");
                }

            }
            catch (Exception ex)
            {
                // Exceptions are logged, not rethrown, so a failure during the VIF lookup returns
                // false without any NA result being recorded here.
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }

            return breturn;
        }

        /// <summary>
        /// Configure Entry with USB to USB DP2_0 Cable test.
        /// </summary>
        /// <returns></returns>
        public override bool Configure()
        {
            bool breturn = false;
            try
            {
                // No setup of its own; the override only wraps base.Configure in the same
                // log-and-return-false guard as PreConfigure.
                breturn = base.Configure();
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
            return breturn;
        }

        /// <summary>
        /// Validate Entry with USB to USB DP2_0 Cable test.
        /// </summary>
        /// <returns></returns>
        public override PDTestResult Validate()
        {
            // Named after the runtime class so the top-level result carries the test case's class
            // name.
            PDTestResult testres = new PDTestResult(this.GetType().Name);
            try
            {
                // The base return value is not used; the checks below build their own result tree
                // under testres.
                base.Validate();
                // The loop runs once per entry, passing the loop counter 0..Count-1 as the mode
                // index to the start/stop lookups; with an empty dictionary testres gets no child
                // scenarios.
                Dictionary<int, PDModeDetails> dictPd3_SVIDs = ObjValHelp.m_SupportedPDModes_Details.DictPDModeIndex;

                //Run this loop to validate PD3 and PD2 DFP_D Modes
                for (int svid_cnt = 0; svid_cnt < dictPd3_SVIDs.Count; svid_cnt++)
                {

                    // One scenario result per mode, each labelled "PD3 Mode"; the twelve
                    // sub-results below are attached to it at the end of the iteration.
                    PDTestResult valtestscenario = new PDTestResult("PD3 Mode");
                    // The Port A AMS list and the full message list are read again from the stream
                    // service on every iteration.
                    var GetAMS = ObjTstrUtil.StrmServ.GetAMSList_PortA;
                    var msgList = ObjTstrUtil.StrmServ.ObjCClinestreamer_PortA.TotalmsgList;
                    // All twelve sub-results are created up front so that each can be attached
                    // below even when the chain stops early.
                    PDTestResult tVBUSON_tFirstSourceCap_Status = new PDTestResult("tVBUSOn and tFirstSourceCap check");
                    PDTestResult Discover_Id_SOP1_Status = new PDTestResult($"{SOP_TYPE.SOP1} {VDM_CMD.DISCOVER_IDENTITY} check");
                    PDTestResult Initial_UUT_PDC_Status = new PDTestResult("Explicit PD Contract check");
                    PDTestResult Validate_SOP1_Discover_ID_Status = new PDTestResult($"{SOP_TYPE.SOP1} {VDM_CMD.DISCOVER_IDENTITY} Header and  Passive Cable VDO check");
                    PDTestResult Discover_Id_Resp_SOP_Status = new PDTestResult($"{SOP_TYPE.SOP_PRIME} {VDM_CMD.DISCOVER_IDENTITY} check");
                    PDTestResult Discover_Svid_Resp_SOP1_Status = new PDTestResult($"{SOP_TYPE.SOP1} {VDM_CMD.DISCOVER_SVIDS} check");
                    PDTestResult Discover_Mode_Resp_SOP1_Status = new PDTestResult($"{SOP_TYPE.SOP1} {VDM_CMD.DISCOVER_MODE} check");

                    PDTestResult Discover_Svid_Resp_SOP_Status = new PDTestResult($"{SOP_TYPE.SOP_PRIME} {VDM_CMD.DISCOVER_SVIDS} check");
                    PDTestResult Discover_Mode_Resp_SOP_Status = new PDTestResult($"{SOP_TYPE.SOP_PRIME} {VDM_CMD.DISCOVER_MODE} check");
                    PDTestResult Entry_Into_DP_Alt_Mode_Status = new PDTestResult($"{SOP_TYPE.SOP_PRIME} {VDM_CMD.ENTER_MODE} check");
                    PDTestResult DP_DFP_D_Status = new PDTestResult($"{SOP_TYPE.SOP_PRIME} {VDM_CMD.DP_STATUS} check");
                    PDTestResult DP_Config_Status = new PDTestResult($"{SOP_TYPE.SOP_PRIME} {VDM_CMD.DP_CONFIG} check");

                    // The -1 sentinels are overwritten by the out parameters of GetAMSStSpInd.
                    int iStartAMSIndex = -1;
                    int iStartMSGIndex = -1;
                    // iCount is never changed, so every check below that takes it receives 0 as
                    // its iOccurance argument.
                    int iCount = 0;
                    //Get the start packet details which comes after successful explicit PD Contract in PD3 and before DISCOVER_IDENTITIY initaition
                    ObjValHelp.m_SupportedPDModes_Details.GetAMSStSpInd(svid_cnt, out iStartAMSIndex, out iStartMSGIndex, GetAMS, false);

                    //Get the Start packet details which comes after tVDMSenderResponded and before ACCEPT to VDM from Tester
                    int iStAmsList, iSPAmsList;
                    // iStAmsList and iSPAmsList bound the message window searched by the checks
                    // that follow; later helpers move only the start.
                    ObjValHelp.m_SupportedPDModes_Details.GetAssertionPacketStSpInd(svid_cnt, out iStAmsList, out iSPAmsList, msgList, false);

                    // First gate of the chain: if the tVBUSOn/tFirstSourceCap check fails, no
                    // later check runs for this mode, and their sub-results are attached as
                    // created.
                    bool bValidateResult = ObjValHelp.Validate_tVBUSON_tFirstSourceCap(tVBUSON_tFirstSourceCap_Status, msgList, iStAmsList, iSPAmsList);
                    if (bValidateResult)
                    {
                        //Validate DFP_U UUT Discover ID Sop1 sequence
                        ObjValHelp.ValidateDFPUUTSop1DiscIdAms(Discover_Id_SOP1_Status, msgList, iStartAMSIndex, iStartMSGIndex, iCount, iStAmsList, iSPAmsList, true);

                        //Initialize this class instance
                        CurrentIterationDetails objCurentIterationDetail = new CurrentIterationDetails(msgList, iStAmsList, iSPAmsList, GetAMS, iStartAMSIndex, iStartMSGIndex);

                        AtomicMessageSequence objInitalUUTPDC;
                        // Gate for the rest of the chain: requires an explicit PD contract inside
                        // the current window.
                        bValidateResult = ObjValHelp.Initial_UUT_PDC_Check(Initial_UUT_PDC_Status, iCount, objCurentIterationDetail.iStAmsList, objCurentIterationDetail.iSPAmsList, out objInitalUUTPDC);
                        if (bValidateResult)
                        {
                            // The returned sequence is ignored, but on a match the helper has
                            // already moved the window start past the SOP1 Discover Identity ACK.
                            Validate_SOP1_DiscID_Resp_Fields(Validate_SOP1_Discover_ID_Status, msgList, iCount, objCurentIterationDetail);

                            // Checks the SOP_PRIME Discover Identity ACK and its fields, then
                            // moves the window start past it.
                            bValidateResult = Validate_UUT_DiscID_Resp_SOP(Discover_Id_Resp_SOP_Status, iCount, objCurentIterationDetail);
                            if (bValidateResult)
                            {
                                // SOP1 Discover SVIDs ACK; its return alone decides whether the
                                // chain goes on, since the SVID content check inside does not
                                // change it.
                                bValidateResult = Validate_UUT_DiscSVID_Resp_SOP1(Discover_Svid_Resp_SOP1_Status, iCount, objCurentIterationDetail);
                                if (bValidateResult)
                                {
                                    // Checks one or two SOP1 Discover Mode ACKs, depending on the
                                    // first request's SVID0.
                                    bValidateResult = ValidateDiscoverModeSOP1(Discover_Mode_Resp_SOP1_Status, objCurentIterationDetail);
                                    if (bValidateResult)
                                    {
                                        // Uses the helper's own SOP Discover SVIDs check rather
                                        // than a local method.
                                        bValidateResult = ObjValHelp.Validate_UUT_DiscSVID_Resp_SOP(Discover_Svid_Resp_SOP_Status, iCount, objCurentIterationDetail);
                                        if (bValidateResult)
                                        {
                                            // Checks the SOP_PRIME Discover Mode ACK against the
                                            // DP 2.0 expectations built in ValidateDiscoverMode.
                                            bValidateResult = ValidateDiscoverMode(Discover_Mode_Resp_SOP_Status, iCount, objCurentIterationDetail);
                                            if (bValidateResult)
                                            {
                                                PDMessage objMsg_Enter_mode = null;
                                                AtomicMessageSequence EnterModeAMS = null;
                                                // Looks for the Enter_Mode_Cable sequence with an
                                                // ENTER_MODE responder ACK on SOP_PRIME; the matched
                                                // AMS is filled in through ref and passed on to the
                                                // DP Status check.
                                                bValidateResult = ObjValHelp.Validate_Alt_Mode_Sequence(Entry_Into_DP_Alt_Mode_Status, objCurentIterationDetail.msgList, iCount, objCurentIterationDetail.iStAmsList, objCurentIterationDetail.iSPAmsList, AMSName.Enter_Mode_Cable, VDM_CMD.ENTER_MODE, VDM_CMD_Type.RESPONDER_ACK, ref objMsg_Enter_mode, ref EnterModeAMS, false, SOP_TYPE.SOP_PRIME);

                                                if (bValidateResult)
                                                {
                                                    AtomicMessageSequence DP_Capability;
                                                    // DP_Capability comes back from the DP Status check
                                                    // and is handed to the configuration check as its
                                                    // reference.
                                                    bValidateResult = ObjValHelp.Validate_DP_Status(DP_DFP_D_Status, iCount, objCurentIterationDetail, EnterModeAMS, out DP_Capability);
                                                    if (bValidateResult)
                                                    {
                                                        //Validate CMD_DP DFP D Configuration
                                                        var obj_VDM = new VDMFieldsDataModel
                                                        {
                                                            SelectConfigure = new List<int> { (int)SelectConfigure.DFP_D_Signaling },
                                                            DpSignal = new List<int> { (int)DPSignal.DP_2p0 },
                                                            UfpdPinAssignment = new List<int> { (int)UFPDPinAssignment.ASSOC_UFP_Tx_Pin_Assign_E_F },
                                                            CableSupport = new List<int> { (int)CableSupport.DP_1p3 },
                                                            ActiveComponent = new List<int> { (int)ActiveComponent.RetimerUnsupported },
                                                            DpamVersion = new List<int> { (int)DPAMVersion.DPAM2_0 }
                                                        };
                                                        // The flag is set after the initializer so that this
                                                        // model is treated as DP configuration data.
                                                        obj_VDM.isDPConfig = true;
                                                        // Last check of the chain; its return value is not
                                                        // kept, so it only records on DP_Config_Status.
                                                        ObjValHelp.ValidateDpConfiguration(DP_Config_Status, iCount, objCurentIterationDetail, obj_VDM, DP_Capability, SOP_TYPE.SOP_PRIME);

                                                    }
                                                }
                                            }
                                        }


                                    }

                                }

                            }

                        }

                    }

                    // Sub-results are attached in chain order on every iteration, including the
                    // ones never reached because an earlier gate failed.
                    ObjValHelp.AddTestResult(valtestscenario, tVBUSON_tFirstSourceCap_Status);
                    ObjValHelp.AddTestResult(valtestscenario, Discover_Id_SOP1_Status);
                    ObjValHelp.AddTestResult(valtestscenario, Initial_UUT_PDC_Status); //Initial UUT PDC Check
                    ObjValHelp.AddTestResult(valtestscenario, Validate_SOP1_Discover_ID_Status);
                    ObjValHelp.AddTestResult(valtestscenario, Discover_Id_Resp_SOP_Status); //Discover Id Resp SOP
                    ObjValHelp.AddTestResult(valtestscenario, Discover_Svid_Resp_SOP1_Status); //Discover Svid Resp SOP1
                    ObjValHelp.AddTestResult(valtestscenario, Discover_Mode_Resp_SOP1_Status); //Discover Mode Resp SOP1
                    ObjValHelp.AddTestResult(valtestscenario, Discover_Svid_Resp_SOP_Status); //Discover Svid Resp SOP
                    ObjValHelp.AddTestResult(valtestscenario, Discover_Mode_Resp_SOP_Status); //Discover Mode Resp SOP
                    ObjValHelp.AddTestResult(valtestscenario, Entry_Into_DP_Alt_Mode_Status);
                    ObjValHelp.AddTestResult(valtestscenario, DP_DFP_D_Status);
                    ObjValHelp.AddTestResult(valtestscenario, DP_Config_Status);
                    // The finished scenario for this mode is added under the top-level result.
                    testres.AddTest(valtestscenario);


                }
            }
            catch (Exception ex)
            {
                // An exception abandons the remaining modes; scenarios already added stay in
                // testres.
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
            return testres;
        }
        #region Helper
        /// <summary>
        /// Finds the SOP_PRIME Discover Identity ACK in the window, checks its ID header and UFP
        /// VDO against fixed expectations, and moves the window start past it. Returns only the
        /// sequence-match result; the field checks record on valTestResult without changing it.
        /// </summary>
        public bool Validate_UUT_DiscID_Resp_SOP(PDTestResult valTestResult, int iOccurance, CurrentIterationDetails objCurentIterationDetail)
        {

            bool bStatus = false;
            try
            {
                PDMessage DiscoverResp_10_3_25 = null;
                AtomicMessageSequence DiscID_Resp_ID_Validation = null;
                // On a match the helper fills the response message and its AMS through the ref
                // arguments; both are used below.
                bStatus = ObjValHelp.Validate_Alt_Mode_Sequence(valTestResult, objCurentIterationDetail.msgList, iOccurance, objCurentIterationDetail.iStAmsList, objCurentIterationDetail.iSPAmsList, AMSName.DiscId_Resp_ID, VDM_CMD.DISCOVER_IDENTITY, VDM_CMD_Type.RESPONDER_ACK, ref DiscoverResp_10_3_25, ref DiscID_Resp_ID_Validation, false, SOP_TYPE.SOP_PRIME);

                if (bStatus)
                {
                    // Expected ID header values: cable plug data role, USB 2.0 data capability,
                    // active cable UFP product type, modal operation supported, no DFP product
                    // type, USB-C receptacle, and the VID constant from PDSpecLimits.
                    VDMFieldsDataModel cmddatamdl = new VDMFieldsDataModel
                    {
                        Data_cable_host = (int)PortDataCapability.Cable_Plug,
                        Data_Cab_Usb_Dev = (int)UsbDataCapability.USB_2p0,
                        productype_UFP = (int)ProductType.Active_Cable,
                        ModalOpp = (int)ModalOperationSupported.SupportedModal,
                        productype_DFP = (int)ProductType.Not_DFP,
                        connectorType = (int)ConnectorType.USB_C_Receptacle,
                        Reserved = 0,
                        usb_VID = PDSpecLimits.DP_GRLVID
                    };
                    cmddatamdl.isDiscID = true;
                    ObjValHelp.Validate_Discover_ID_Responder_ACK(valTestResult, DiscoverResp_10_3_25, cmddatamdl, true, SOP_TYPE.SOP_PRIME);

                    // The variable is reused for a second model holding the UFP VDO expectations,
                    // among them UFP VDO version 1.3 and USB Gen2 10 Gbps.
                    cmddatamdl = new VDMFieldsDataModel
                    {
                        UFPVDOVersion = (int)UfpVDOVersion.Version_1_3,
                        Reserved = 0,
                        Device_Capability_UFP_VDO = 5,
                        connectorType = (int)ConnectorType.Cap_C2C,
                        VCONNPower = (int)VCONN_Power.UpTO_6W,
                        VCONNRequired = (int)VCONN_Required.CablTurnsSOP1,
                        VBUSRequired = (int)VbusRequired.VbusNotRequried,
                        AlternateModes = (int)AlternateModes.AlternateModeSpecific,
                        USB_HighSpeed = new List<int> { (int)UsbHighSpeed.Usb_Gen2_10Gbps_USB32_Gen2 }
                    };
                    cmddatamdl.isDiscID = true;
                    // Stays -1 when no data object is described as a UFP VDO, in which case the
                    // UFP VDO check is skipped.
                    int iIndex = -1;
                    for (int i = 0; i < DiscoverResp_10_3_25.PdoList.Count; i++)
                    {
                        // Keeps the text before the first colon of the description; a description
                        // such as "UFP VDO: ..." yields "UFP VDO". The first matching entry wins.
                        string desc = DiscoverResp_10_3_25.PdoList[i].PdoDesc.ToString().Split(':')[0];

                        if (desc == "UFP VDO")
                        {
                            iIndex = i;
                            break;
                        }
                    }
                    if (iIndex > -1)
                    {
                        ObjValHelp.Validate_UFP_VDO(valTestResult, DiscoverResp_10_3_25, cmddatamdl, true, iIndex);
                    }

                    // Moves the window start to this response's AMS index so the next helper
                    // searches only after it.
                    objCurentIterationDetail.iStAmsList = DiscID_Resp_ID_Validation.AmsIndex;
                }

            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }

            return bStatus;
        }
        /// <summary>
        /// Builds the expected SOP_PRIME Discover Mode values and delegates the search and field
        /// checks to the helper; the matched sequence returned through objExpDisc is discarded.
        /// </summary>
        private bool ValidateDiscoverMode(PDTestResult valDiscModeSOP, int iOccurance, CurrentIterationDetails objCurentIterationDetail)
        {
            bool bStatus = false;
            try
            {
                // Each expected field is a one-element list: DFP_D capable, DP 2.0, receptacle
                // indication, USB2 signaling supported, DFP pin assignment not supported, UFP pin
                // assignment set, DPAM2_0.
                VDMFieldsDataModel cmdData = new VDMFieldsDataModel
                {
                    PortCapability = new List<int> { (int)PortCapabilities.DFP_D_Capable },
                    DpSignal = new List<int> { (int)DPSignal.DP_2p0 },
                    RecepIndication = new List<int> { (int)Receptacle_Indication.RXA_TXB_Receptacle },
                    USB2_Signaling = new List<int> { (int)Get_USB2_Signaling.Supported },
                    DfpdPinAssignment = new List<int> { (int)DFPDPinAssignment.Not_Supported_No_Uplink_USBC },
                    UfpdPinAssignment = new List<int> { (int)UFPDPinAssignment.ASSOC_Tx_Pin_Assign_E_F_B_F_G_V2 },
                    DpamVersion = new List<int> { (int)DPAMVersion.DPAM2_0 }
                };
                cmdData.isDiscMode = true;
                AtomicMessageSequence objExpDisc;
                bStatus = ObjValHelp.Validate_UUT_DiscMode_Resp_SOP(valDiscModeSOP, iOccurance, objCurentIterationDetail, out objExpDisc, cmdData);

            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
            return bStatus;
        }
        //Validate DFP_U UUT Discover ID Sop1 Message fields
        private AtomicMessageSequence Validate_SOP1_DiscID_Resp_Fields(PDTestResult valTestResult, List<PDMessage> totalMsgList,
            int iOccurance, CurrentIterationDetails objCurentIterationDetail)
        {
            PDMessage objMsg = null;
            AtomicMessageSequence DiscID_SOP1_Validate = null;
            try
            {

                // On a match objMsg receives the ACK and DiscID_SOP1_Validate its atomic message
                // sequence.
                if (ObjValHelp.Validate_Alt_Mode_Sequence(valTestResult, totalMsgList, iOccurance, objCurentIterationDetail.iStAmsList, objCurentIterationDetail.iSPAmsList, AMSName.DiscId_Resp_ID, VDM_CMD.DISCOVER_IDENTITY, VDM_CMD_Type.RESPONDER_ACK, ref objMsg, ref DiscID_SOP1_Validate, false, SOP_TYPE.SOP1))
                {
                    if (objMsg != null)
                    {
                        // The first element of the matched sequence gives the index in
                        // totalMsgList of the received request, which is paired with the ACK for
                        // the response timing check.
                        int indx = DiscID_SOP1_Validate.ExpAMS.AmsElement[0].ObtainedPDMsgIndex;
                        PDMessage drcv_msg = totalMsgList[indx];
                        ObjValHelp.T_VDMReceiverResponse_Validation(valTestResult, drcv_msg, objMsg);
                        // PASS and its description are written before the field checks, which then
                        // record their own outcomes on the same result.
                        valTestResult.UpdateTestResult(TestResult.PASS);

                        valTestResult.UpdateTestDesc($"[{TestResult.PASS}]" + $"{OriginType.UUT} responded for {SOP_TYPE.SOP1}" +
                            $"{VDM_CMD.DISCOVER_IDENTITY} message with {objMsg.vdmCmdType}.." +$"{UsbPDHelper.PacketDesc}{objMsg.ActualGlobalIndex}");
                        // Expected SOP1 ID header: cable plug data role, no USB support, passive
                        // cable, modal operation supported, captive C-to-C connector, and the VID
                        // constant from PDSpecLimits.
                        VDMFieldsDataModel cmddatamdl = new VDMFieldsDataModel
                        {
                            Data_cable_host = (int)PortDataCapability.Cable_Plug,
                            Data_Cab_Usb_Dev = (int)UsbDataCapability.NoUSBSupport,
                            productype_UFP = (int)ProductType.Passive_Cable,
                            ModalOpp = (int)ModalOperationSupported.SupportedModal,
                            SOP1Reserved = 0,
                            connectorType = (int)ConnectorType.Cap_C2C,
                            Reserved =0,
                            usb_VID = PDSpecLimits.DP_GRLVID
                        };
                        cmddatamdl.isDiscID = true;
                        ObjValHelp.Validate_Discover_ID_Responder_ACK(valTestResult, objMsg, cmddatamdl, true, SOP_TYPE.SOP1);

                        // Expected passive cable VDO values, including EPR capable, 50 V maximum
                        // VBUS, 5 A current handling and USB4 Gen2 speed; ListOfReserved holds
                        // three reserved-field values.
                        cmddatamdl = new VDMFieldsDataModel
                        {
                            HWVersion = (int)HWVersion.Version_3141_Passive_Cable_Unconstrained,
                            FWVersion = (int)FWversion.Version_2100,
                            VDOVersion = (int)CableVDOVersion.Version_1_3,
                            TypeCPlugtoTypeCCaptive = (int)Type_C_Cable.Captive_Type_C_To_Type_C_Plug,
                            EPR = (int)EPR_Capability.EPR_Capable,
                            CableLatency = (int)CableLatency.Latency_Through_125mmMax_1Mto2m,
                            CableTerminationType = (int)CableTermination.Type_CTo_CMixed_CBoth_Ends_R_BottomR_Top,
                            MaxVBUSVltg = (int)MaxVoltageCap.VBUSmaxis_50V,
                            VBUSCurntHandlingCap = (int)VBUS_CurrentHandlingCapability.CurrentHandling_5A,
                            USB_HighSpeed = new List<int> { (int)USB_SS.USB4_Gen2_20Gbps },
                            ListOfReserved =new List<int> { 0,0,3 }
                        };
                        cmddatamdl.isDiscID = true;
                        ObjValHelp.ValidateCableDiscoverIDRespActivePassiveVDO1(valTestResult, objMsg, cmddatamdl, true, SOP_TYPE.SOP1);

                        // Moves the window start to the SOP1 Discover Identity AMS so the SVID and
                        // mode searches begin after it.
                        objCurentIterationDetail.iStAmsList = DiscID_SOP1_Validate.AmsIndex;

                    }

                }
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
            return DiscID_SOP1_Validate;
        }
        /// <summary>
        /// Checks the SOP1 Discover SVIDs ACK in the current window and, on a match, whether it
        /// lists the TBT and DP SVIDs; only the sequence match sets the return value.
        /// </summary>
        private bool Validate_UUT_DiscSVID_Resp_SOP1(PDTestResult valDiscSVIDSOP1, int iOccurance, CurrentIterationDetails objCurentIterationDetail)
        {
            bool bStatus = false;
            try
            {
                AtomicMessageSequence objDiscSVIDSOP1 = null;
                PDMessage objCurrentMessage = null;
                bStatus = ObjValHelp.Validate_Alt_Mode_Sequence(valDiscSVIDSOP1, objCurentIterationDetail.msgList, iOccurance, objCurentIterationDetail.iStAmsList, objCurentIterationDetail.iSPAmsList, AMSName.DiscSVID_Resp, VDM_CMD.DISCOVER_SVIDS, VDM_CMD_Type.RESPONDER_ACK, ref objCurrentMessage, ref objDiscSVIDSOP1, false, SOP_TYPE.SOP1);
                if (bStatus)
                {
                    ObjValHelp.Is_TBTSVID_DP_SVID_Available(objCurrentMessage, valDiscSVIDSOP1);

                }
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
            return bStatus;
        }
        /// <summary>
        /// Checks the SOP1 Discover Mode response or responses. When the first request's SVID0 is
        /// the TBT SVID, the first ACK is checked as a TBT mode response and a second ACK is then
        /// searched for and checked as DP; otherwise the first ACK is checked as DP.
        /// </summary>
        private bool ValidateDiscoverModeSOP1(PDTestResult valTestResult, CurrentIterationDetails objCurrentIterationDetail)
        {
            bool bStatus = false;
            try
            {
                // This instance is replaced by the out argument of TryGetPayloadMsgElement below.
                PDOElement objPDOElement = new PDOElement();
                AtomicMessageSequence objDiscModeSOP1_2_Receptacle = null;
                PDMessage objCurrentMessage = null;
                // A literal 0 is passed as the occurrence here instead of an iOccurance parameter.
                bStatus = ObjValHelp.Validate_Alt_Mode_Sequence(valTestResult, objCurrentIterationDetail.msgList, 0, objCurrentIterationDetail.iStAmsList, objCurrentIterationDetail.iSPAmsList, AMSName.DiscMode_Resp_Standard, VDM_CMD.DISCOVER_MODE, VDM_CMD_Type.RESPONDER_ACK, ref objCurrentMessage, ref objDiscModeSOP1_2_Receptacle, false, SOP_TYPE.SOP1);
                if (bStatus)
                {
                    // The index of the received request is taken from the first element of the
                    // matched sequence and looked up through the Port A streamer rather than
                    // msgList.
                    int indx = objDiscModeSOP1_2_Receptacle.ExpAMS.AmsElement[0].ObtainedPDMsgIndex;
                    PDMessage drcv_msg = ObjTstrUtil?.StrmServ?.ObjCClinestreamer_PortA?.GetMessageFromTotallist(indx);
                    // SVID0 of the received request tells which alternate mode the first ACK
                    // answers.
                    UsbPDHelper.TryGetPayloadMsgElement(drcv_msg.PdoList, PDOEnum.SVID0, out objPDOElement);

                    if (objPDOElement != null && objPDOElement.DecValue == PDSpecLimits.DP_TBTSVID)
                    {
                        // Expected TBT3 cable mode fields: passive cable, bidirectional link
                        // training, rounded support enabled, 40 Gbps, TBT3_0, with two reserved
                        // values.
                        var obj_VDM = new VDMFieldsDataModel
                        {
                            Active_Passive = new List<int> { (int)Type_Active_Passive.Passive },
                            ActiveCablePlugLinkTraining = new List<int> { (int)ActiveCablePlugLinkTraining.BiDirectional },
                            Retimer = new List<int> { (int)Retimer_Type.Exits_on_Cable },
                            Cable_Type = new List<int> { (int)Cable_optoion.PassiveCable },
                            TBT_Rounded_Support = new List<int> { (int)Rounded_support.RoundedSupportEnabled },
                            CableSpeed = new List<int> { (int)TBT3_Speed.TBT3_40Gbps },
                            TBTAlternateMode = new List<int> { (int)TBTAlternateMode.TBT3_0 },
                            ListOfReserved = new List<int> { 0, 0 }
                        };
                        obj_VDM.isDiscMode = true;
                        ObjValHelp.ValidateSOP1TBTDiscoverModeResponse(valTestResult, objCurrentMessage, obj_VDM, true, SOP_TYPE.SOP1);

                    }


                    // For a TBT first response, searches again with occurrence 1 starting at the
                    // first match's AMS index; objCurrentMessage, the sequence and bStatus are
                    // replaced by this second search.
                    if (objPDOElement != null && objPDOElement.DecValue == PDSpecLimits.DP_TBTSVID)
                    {
                        bStatus = ObjValHelp.Validate_Alt_Mode_Sequence(valTestResult, objCurrentIterationDetail.msgList, 1, objDiscModeSOP1_2_Receptacle.AmsIndex, objCurrentIterationDetail.iSPAmsList, AMSName.DiscMode_Resp_Standard, VDM_CMD.DISCOVER_MODE, VDM_CMD_Type.RESPONDER_ACK, ref objCurrentMessage, ref objDiscModeSOP1_2_Receptacle, false, SOP_TYPE.SOP1);
                    }


                    // Reached with the only ACK when SVID0 was not TBT, or with the second ACK
                    // after a TBT first response.
                    if (bStatus && objCurrentMessage != null)
                    {

                        // Expected DP mode fields for SOP1: DP 2.0, DFP and UFP pin assignments
                        // C/D, cable support DP_1p3, retimer unsupported, DPAM2_0.
                        VDMFieldsDataModel cmdData = new VDMFieldsDataModel
                        {
                            DpSignal = new List<int> { (int)DPSignal.DP_2p0 },
                            DfpdPinAssignment = new List<int> { (int)DFPDPinAssignment.ASSOC_D_Tx_Pin_Assign_C_D_new },
                            UfpdPinAssignment = new List<int> { (int)UFPDPinAssignment.ASSOC_D_Tx_Pin_Assign_C_D_new },
                            CableSupport = new List<int> { (int)CableSupport.DP_1p3 },
                            ActiveComponent = new List<int> { (int)ActiveComponent.RetimerUnsupported },
                            DpamVersion = new List<int> { (int)DPAMVersion.DPAM2_0 }
                        };
                        cmdData.isDiscMode = true;
                        ObjValHelp.Validate_Tester_SOP1_Discover_Mode_Configuration(valTestResult, objCurrentMessage, cmdData, true);
                    }
                }
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }

            // Returns the last sequence-match result; the field checks only record on
            // valTestResult.
            return bStatus;
        }
        #endregion Helper
    }
}
