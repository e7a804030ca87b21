/*
 * Checks a captured USB PD message log to confirm that a DP sink unit under test, connected
 * through a USB-C to USB-C active cable, runs the expected discovery and mode-entry exchanges.
 * PreConfigure first compares three VIF values against what this test covers and marks the test NA
 * when they don't match. Validate then loops over each supported PD mode and finds that mode's AMS
 * window and packet window. Inside those windows it runs a fixed chain of checks: timing, explicit
 * contract, SOP1 and SOP Discover Identity, Discover SVID, Discover Mode, and finally Enter Mode.
 * Most checks only run if the check before them returned true. Every sub-result is still added to
 * the mode's result in the same order. One CurrentIterationDetails object per mode carries the
 * windows through the chain, and the SOP Discover Mode step moves its AMS start before the Enter
 * Mode step reads it.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using AppFrameWork;
using NorveVo;
using DevComponents.DotNetBar.Controls;
using DevComponents.AdvTree;
using DevComponents.DotNetBar;
using TestCaseHelper;
using USB_PDModule.USBPD_Rev2;
using SelvaDex;
using NorveVo.AMS_validation;

namespace USB_PDModule.DisplayPortTests.DP_Alt_Mode_Factory
{
    /// <summary>
    /// ObjValHelp, ObjTstrUtil and ObjTestResults are used here but not declared here, so they come
    /// from DPAltModeTestCases; this class adds no fields of its own.
    /// </summary>
    class TC_10_3_28_DPAM2_0_Entry_with_USB_C_to_USB_C_Active_Non_DP_cable : DPAltModeTestCases
    {
        /// <summary>
        /// Passes all four collaborators straight to the base constructor; no other setup happens
        /// here.
        /// </summary>
        public TC_10_3_28_DPAM2_0_Entry_with_USB_C_to_USB_C_Active_Non_DP_cable(TestCaseDetails objTestCaseDetails, USBPDConfigHelper objConfigHelper, PDValidationHelper objValHelper, PD_TesterCommCfg objCommonConfi) : base(objTestCaseDetails, objConfigHelper, objValHelper, objCommonConfi) { }

        /// <summary>
        /// Returns false both when the VIF combination is out of scope and when an exception is
        /// caught, because bStatus starts false and is only set by the base call at the end.
        /// </summary>
        public override bool PreConfigure()
        {
            bool bStatus = false;
            try
            {
                // All three out values come from the VIF, and each one gates the checks below in
                // turn.
                ObjValHelp.GetApplicableVIFFields(out DP_Alt_Mode_Device_Type m_DP_Alt_Mode_Device_Type, out SOP_DP_Capability m_DP_Capability, out DPAM_Version m_DPAM_Version);

                // Only USER_SINK_MODE and UFP_SINK_MODE continue; any other device type is
                // recorded as NA and stops configuration here.
                if (m_DP_Alt_Mode_Device_Type != DP_Alt_Mode_Device_Type.USER_SINK_MODE && m_DP_Alt_Mode_Device_Type != DP_Alt_Mode_Device_Type.UFP_SINK_MODE)
                {
                    return MarkTestAsNotApplicable($"This test case is not applicable for DP_Alt_Mode_Device_Type - {m_DP_Alt_Mode_Device_Type.DeclaredName()}");
                }

                // SINK_ONLY and SINK_AND_DFP_BOTH are the only capabilities allowed through; for
                // example, a capability outside these two is marked NA with its declared name in
                // the description.
                if (m_DP_Capability != SOP_DP_Capability.SINK_ONLY && m_DP_Capability != SOP_DP_Capability.SINK_AND_DFP_BOTH)
                {
                    return MarkTestAsNotApplicable($"This test case is not applicable for DP_Capability - {m_DP_Capability.DeclaredName()}");
                }

                // Exactly VERSION1 is accepted; every other DPAM_Version value is NA.
                if (m_DPAM_Version != DPAM_Version.VERSION1)
                {
                    return MarkTestAsNotApplicable($"This test case is not applicable for DP_Version - {m_DPAM_Version.DeclaredName()}");
                }

                // The base setup is reached only after all three filters pass, so an NA test never
                // configures the tester.
                bStatus = base.PreConfigure();
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
            return bStatus;
        }

        /// <summary>
        /// Records NA together with the reason, then returns false so PreConfigure can return this
        /// call directly and skip the base setup.
        /// </summary>
        private bool MarkTestAsNotApplicable(string reason)
        {
            ObjTestResults.UpdateTestResult(TestResult.NA);
            ObjTestResults.UpdateTestDesc(reason);
            return false;
        }

        /// <summary>
        /// Adds nothing beyond the base Configure, except that any exception is logged and turned
        /// into a false return.
        /// </summary>
        public override bool Configure()
        {
            bool bstatus = false;
            try
            {
                bstatus = base.Configure();
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
            return bstatus;
        }

        /// <summary>
        /// Builds one top-level result named after the runtime class and adds one "PD3 Mode" child
        /// per mode. If an exception is thrown, the children added so far are still returned.
        /// </summary>
        public override PDTestResult Validate()
        {
            PDTestResult valTestCase = new PDTestResult(GetType().Name, "");
            try
            {
                // The result of the base validation is not kept; only the per-mode checks below
                // feed valTestCase.
                base.Validate();
                // Only the dictionary's Count is used. iPDMode is a position from 0 to Count-1
                // that is passed to the index helpers, not a key looked up in the dictionary.
                Dictionary<int, PDModeDetails> allPDModeDetails = ObjValHelp.m_SupportedPDModes_Details.DictPDModeIndex;
                for (int iPDMode = 0; iPDMode < allPDModeDetails.Count; iPDMode++)
                {
                    PDTestResult Final_TestResult = new PDTestResult("PD3 Mode");

                    // Both lists come from the port A streamer and are the same for every mode.
                    // Each mode only differs in the start/stop indices computed below.
                    List<AtomicMessageSequence> iAMSList = ObjTstrUtil.StrmServ.GetAMSList_PortA;
                    List<PDMessage> msgList = ObjTstrUtil.StrmServ.ObjCClinestreamer_PortA.TotalmsgList;


                    // All ten sub-results are created before any check runs, so a step that is
                    // skipped still reports its result object in its initial state.
                    PDTestResult tVBUSONandFirstSourceCap_Check = new PDTestResult("tVBUSOn and tFirstSourceCap check");
                    PDTestResult eUUTUSB_DiscID_SOP1 = new PDTestResult($"{SOP_TYPE.SOP1_TYPE.DeclaredName()} {VDM_CMD.DISCOVER_IDENTITY.DeclaredName()} check");
                    PDTestResult UUTDiscID_SOP_PDC_Check = new PDTestResult($"Explicit PD Contract check");

                    PDTestResult eUUTUSB_DiscID_Resp_SOP1 = new PDTestResult($"{SOP_TYPE.SOP1_TYPE.DeclaredName()} Retimer Cable {VDM_CMD.DISCOVER_IDENTITY.DeclaredName()} check");

                    PDTestResult eUUTUSB_DiscID_Resp_SOP = new PDTestResult($"{SOP_TYPE.SOP_TYPE.DeclaredName()} {VDM_CMD.DISCOVER_IDENTITY.DeclaredName()} check");

                    PDTestResult eUUTDisc_TBT_Resp_SOP1 = new PDTestResult($"{SOP_TYPE.SOP1_TYPE.DeclaredName()} TBT {VDM_CMD.DISCOVER_SVID.DeclaredName()} check");
                    PDTestResult eUUTDisc_ModeResp_SOP1 = new PDTestResult($"{SOP_TYPE.SOP1_TYPE.DeclaredName()} {VDM_CMD.DISCOVER_MODE.DeclaredName()} check");

                    PDTestResult eUUTDisc_SVID_Resp_SOP = new PDTestResult($"{SOP_TYPE.SOP_TYPE.DeclaredName()} {VDM_CMD.DISCOVER_SVID.DeclaredName()} check");
                    PDTestResult eUUTDisc_ModeResp_SOP = new PDTestResult($"{SOP_TYPE.SOP_TYPE.DeclaredName()} {VDM_CMD.DISCOVER_MODE.DeclaredName()} check");
                    PDTestResult eUUTEnter_Mode_Resp_SOP = new PDTestResult($"{VDM_CMD.ENTER_MODE.DeclaredName()} check");

                    // The -1 values are placeholders until GetAMSStSpInd fills the AMS start and
                    // stop indices for this mode through its out parameters.
                    int iStAMSSPort = -1; int iSPAMSSPort = -1;
                    // This value stays 0 and is passed as the occurrence argument to every later
                    // check.
                    int iOccDisAccept = 0;
                    ObjValHelp.m_SupportedPDModes_Details.GetAMSStSpInd(iPDMode, out iStAMSSPort, out iSPAMSSPort, iAMSList, false);

                    int iPktStInd, iPktSpInd;
                    // Packet indices bound the message list, while the AMS indices above bound the
                    // AMS list; the timing and Discover Identity checks need both.
                    ObjValHelp.m_SupportedPDModes_Details.GetAssertionPacketStSpInd(iPDMode, out iPktStInd, out iPktSpInd, msgList, false);
                    // The tVBUSOn/tFirstSourceCap result gates the whole chain: if it fails, only
                    // this timing result carries an outcome for the mode.
                    bool bmsgSeqstatus = ObjValHelp.Validate_tVBUSON_tFirstSourceCap(tVBUSONandFirstSourceCap_Check, msgList, iPktStInd, iPktSpInd);

                    if (bmsgSeqstatus)
                    {
                        //1. Validate UUT Discover Identity -> DFP_U -> SOP1
                        ObjValHelp.ValidateDFPUUTSop1DiscIdAms(eUUTUSB_DiscID_SOP1, msgList, iStAMSSPort, iSPAMSSPort, 0, iPktStInd, iPktSpInd);

                        // Bundles the message list, packet window, AMS list and AMS window for
                        // this mode. Later steps read iStAmsList and iSPAmsList from it, and
                        // ValidateDiscMode_Resp_SOP writes iStAmsList on it.
                        CurrentIterationDetails objCurrentIterationDetails = new CurrentIterationDetails(msgList, iPktStInd, iPktSpInd, iAMSList, iStAMSSPort, iSPAMSSPort);

                        //2. Explicit PD Contract
                        AtomicMessageSequence UUT_pdc_ams;
                        // The contract check searches the AMS window with occurrence 0. Its
                        // boolean gates every step after it.
                        bmsgSeqstatus = ObjValHelp.Initial_UUT_PDC_Check(UUTDiscID_SOP_PDC_Check, iOccDisAccept, objCurrentIterationDetails.iStAmsList, objCurrentIterationDetails.iSPAmsList, out UUT_pdc_ams);

                        if (bmsgSeqstatus)
                        {
                            //3. Validate UUT Discover Identity -> SOP1 -> RETIMERCABLE -> RCV DISC ID RESPONSE 
                            Validate_UUT_DiscID_Resp_SOP1(eUUTUSB_DiscID_Resp_SOP1, iOccDisAccept, objCurrentIterationDetails);

                            //4. Validate UUT Discover Identity -> SOP -> RCV DISC ID Response
                            bmsgSeqstatus = ObjValHelp.Validate_UUT_DiscID_Resp_SOP(eUUTUSB_DiscID_Resp_SOP, iOccDisAccept, objCurrentIterationDetails);
                            if (bmsgSeqstatus)
                            {
                                //5. Validate UUT Discover SVID -> SOP1 -> Validate TBT Discover SVID SVID Response
                                bmsgSeqstatus = ObjValHelp.Validate_UUT_DiscSVID_Resp_SOP1(eUUTDisc_TBT_Resp_SOP1, iOccDisAccept, objCurrentIterationDetails);
                                if (bmsgSeqstatus)
                                {

                                    // Receives the TBT_CLV_CBL_SPD value that step 6 decodes, or 0
                                    // when that element isn't found.
                                    int iOccurrenceSOP1DMRsp;
                                    //6. Validate UUT Discover Mode -> SOP1 -> Validate TBT Discover Mode Response
                                    bmsgSeqstatus = Validate_UUT_DiscMode_Resp_SOP1(eUUTDisc_ModeResp_SOP1, iOccDisAccept, objCurrentIterationDetails, out iOccurrenceSOP1DMRsp);
                                    if (bmsgSeqstatus)
                                    {
                                        //7. Validate UUT Discover SVID -> SOP -> Validate Discover SVID SVID Response
                                        bmsgSeqstatus = ObjValHelp.Validate_UUT_DiscSVID_Resp_SOP(eUUTDisc_SVID_Resp_SOP, iOccDisAccept, objCurrentIterationDetails);
                                        if (bmsgSeqstatus)
                                        {
                                            //8. Validate UUT Discover mode -> SOP -> Validate Discover mode response  
                                            bmsgSeqstatus = ValidateDiscMode_Resp_SOP(eUUTDisc_ModeResp_SOP, iOccDisAccept, objCurrentIterationDetails, out AtomicMessageSequence discModeInd);
                                            if (bmsgSeqstatus)
                                            {
                                                //9. Validate UUT Enter Mode -> DFPU -> SOP
                                                Validate_UUT_EnterMode_Resp_SOP(eUUTEnter_Mode_Resp_SOP, iOccDisAccept, objCurrentIterationDetails);
                                            }
                                        }
                                    }
                                }
                            }
                        }

                    }
                    // Sub-results are added in this fixed order whether or not their step ran, so
                    // the per-mode report always lists the same ten checks.
                    ObjValHelp.AddTestResult(Final_TestResult, tVBUSONandFirstSourceCap_Check);
                    ObjValHelp.AddTestResult(Final_TestResult, eUUTUSB_DiscID_SOP1);
                    ObjValHelp.AddTestResult(Final_TestResult, UUTDiscID_SOP_PDC_Check);
                    ObjValHelp.AddTestResult(Final_TestResult, eUUTUSB_DiscID_Resp_SOP1);
                    ObjValHelp.AddTestResult(Final_TestResult, eUUTUSB_DiscID_Resp_SOP);
                    ObjValHelp.AddTestResult(Final_TestResult, eUUTDisc_TBT_Resp_SOP1);
                    ObjValHelp.AddTestResult(Final_TestResult, eUUTDisc_ModeResp_SOP1);
                    ObjValHelp.AddTestResult(Final_TestResult, eUUTDisc_SVID_Resp_SOP);
                    ObjValHelp.AddTestResult(Final_TestResult, eUUTDisc_ModeResp_SOP);
                    ObjValHelp.AddTestResult(Final_TestResult, eUUTEnter_Mode_Resp_SOP);
                    valTestCase.AddTest(Final_TestResult);
                }
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
            return valTestCase;
        }

        /// <summary>
        /// Finds the SOP1 Discover Identity request inside the AMS window, then checks the ACK in
        /// two passes: the ID header fields first, then the active cable VDO1 fields. Outcomes go
        /// only into valTestResult.
        /// </summary>
        private void Validate_UUT_DiscID_Resp_SOP1(PDTestResult valTestResult, int iOccurrence, CurrentIterationDetails objCurrentIterationDetail)
        {
            try
            {
                PDMessage discIDPDmsg = null;
                AtomicMessageSequence discidSop1AmsSeq = null;

                // Validate_Alt_Mode_Sequence fills discIDPDmsg and discidSop1AmsSeq through ref
                // when it finds the sequence. Both start as null so the check below can tell
                // whether anything was found.
                bool bStatus = ObjValHelp.Validate_Alt_Mode_Sequence(valTestResult, objCurrentIterationDetail.msgList, iOccurrence, objCurrentIterationDetail.iStAmsList, objCurrentIterationDetail.iSPAmsList
                    , AMSName.DISCOVER_IDENTITY, VDM_CMD.DISCOVER_IDENTITY, VDM_CMD_Type.REQ, ref discIDPDmsg, ref discidSop1AmsSeq, false, SOP_TYPE.SOP1_TYPE);

                // The field checks run only when the sequence was found and a message was
                // returned; otherwise valTestResult holds whatever the sequence search recorded.
                if (bStatus && discIDPDmsg != null)
                {
                    // Expected ID header values: productype_UFP 4, ModalOpp 1, VID
                    // PDSpecLimits.DP_GRLVID, with the data-capable and reserved fields at 0.
                    VDMFieldsDataModel objVDMFieldsData = new VDMFieldsDataModel()
                    {
                        Data_cable_host = 0,
                        Data_Cab_Usb_Dev = 0,
                        productype_UFP = 4,
                        ModalOpp = 1,
                        SOP1Reserved = 0,
                        connectorType = 0,
                        Reserved = 0,
                        usb_VID = PDSpecLimits.DP_GRLVID,
                        isDiscID = true,
                    };

                    ObjValHelp.Validate_Discover_ID_Responder_ACK(valTestResult, discIDPDmsg, objVDMFieldsData, true, SOP_TYPE.SOP1_TYPE);

                    // The variable is replaced with a new model holding the cable VDO1
                    // expectations, for example HWVersion 2, FWVersion 1, VDOVersion 3,
                    // CableLatency 2, CableTerminationType 3 and SOP2_Controller_Present 1.
                    objVDMFieldsData = new VDMFieldsDataModel()
                    {
                        HWVersion = 2,
                        FWVersion = 1,
                        VDOVersion = 3,
                        Reserved = 0,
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
                        USB_HighSpeed = new List<int> { 0 },
                        ListOfReserved = new List<int> { 0 },
                        isDiscID = true,
                    };
                    // Set after the initializer and before the call, so the validator receives
                    // this model with isActiveVDO1 true.
                    objVDMFieldsData.isActiveVDO1 = true;
                    ObjValHelp.ValidateCableDiscoverIDRespActivePassiveVDO1(valTestResult, discIDPDmsg, objVDMFieldsData, true, SOP_TYPE.SOP1_TYPE);
                }
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
        }

        /// <summary>
        /// Returns true only when the first SOP1 Discover Mode AMS is a TBT-SVID ACK and a Discover
        /// Mode request is also found and validated. ActiveCompTBT and bStatus keep their defaults
        /// of 0 and false on any earlier exit.
        /// </summary>
        private bool Validate_UUT_DiscMode_Resp_SOP1(PDTestResult valTestResult, int iOccurrence, CurrentIterationDetails objCurrentIterationDetail, out int ActiveCompTBT)
        {
            bool bStatus = false;
            ActiveCompTBT = 0;
            int intReceivedAMSsAMSSindex = 0;
            try
            {
                PDMessage discmodeSop1PDmsg = null;
                AtomicMessageSequence discmodeSop1AmsSeq = null;

                GetDesiredAMS_Param dmGetDesiredAMSPara = new GetDesiredAMS_Param(objCurrentIterationDetail.iStAmsList, objCurrentIterationDetail.iSPAmsList, AMSName.DISCOVER_MODE, SOP_TYPE.SOP1_TYPE, false, false, false);
                // The occurrence is hard-coded to 0 here, unlike the later sequence search, which
                // uses iOccurrence.
                AtomicMessageSequence dmGetDesiredAMS = ObjValHelp.GetDesiredAMS(dmGetDesiredAMSPara, iOccurance: 0, amsStatus: AMSStatus.None, amsStatus_Sec: AMSStatus_Secondary.ExistedAMS);
                // The AMS needs more than one element; for example, an AMS with only its request
                // element fails this check and the method returns false.
                if (dmGetDesiredAMS != null && dmGetDesiredAMS.m_AMSName == AMSName.DISCOVER_MODE && dmGetDesiredAMS.ExpAMS.AmsElement.Count > 1)
                {
                    // ObtainedPDMsgIndex of the first element is used as an index into msgList,
                    // the same list the packet window refers to.
                    intReceivedAMSsAMSSindex = dmGetDesiredAMS.ExpAMS.AmsElement[0].ObtainedPDMsgIndex;
                    PDMessage msg = objCurrentIterationDetail.msgList[intReceivedAMSsAMSSindex];


                    // Only a VDM whose command is DISCOVER_MODE and whose type is ACK goes on to
                    // the SVID comparison.
                    if (msg != null && msg.msgType == MsgType.VDM && msg.vdmCmd == VDM_CMD.DISCOVER_MODE && msg.vdmCmdType == VDM_CMD_Type.ACK)
                    {
                        UsbPDHelper.TryGetPayloadMsgElement(msg.PdoList, PDOEnum.USB_STAND_SVID, out PDOElement pdoElement);
                        // Any SVID other than PDSpecLimits.DP_TBTSVID leaves bStatus false, and
                        // valTestResult is not updated on this path.
                        if ((int)pdoElement.DecValue == PDSpecLimits.DP_TBTSVID)
                        {
                            // Searches for the Discover Mode request with the caller's occurrence
                            // value and fills discmodeSop1PDmsg and discmodeSop1AmsSeq through
                            // ref.
                            bStatus = ObjValHelp.Validate_Alt_Mode_Sequence(valTestResult, objCurrentIterationDetail.msgList, iOccurrence, objCurrentIterationDetail.iStAmsList, objCurrentIterationDetail.iSPAmsList, AMSName.DISCOVER_MODE, VDM_CMD.DISCOVER_MODE, VDM_CMD_Type.REQ, ref discmodeSop1PDmsg, ref discmodeSop1AmsSeq, false, SOP_TYPE.SOP1_TYPE);
                            if (bStatus && discmodeSop1PDmsg != null)
                            {
                                PDOElement receivedPdoElement = new PDOElement();
                                // Re-reads the first element index from the AMS just found and
                                // fetches that message from the streamer's total list instead of
                                // from msgList.
                                intReceivedAMSsAMSSindex = discmodeSop1AmsSeq.ExpAMS.AmsElement[0].ObtainedPDMsgIndex;
                                PDMessage receivedCCPDMsg = ObjTstrUtil?.StrmServ?.ObjCClinestreamer_PortA?.GetMessageFromTotallist(intReceivedAMSsAMSSindex);
                                UsbPDHelper.TryGetPayloadMsgElement(receivedCCPDMsg.PdoList, PDOEnum.USB_STAND_SVID, out receivedPdoElement);

                                // The SVID of the fetched message must again equal DP_TBTSVID
                                // before its mode fields are checked; the earlier match alone does
                                // not trigger this validation.
                                if (receivedPdoElement != null && receivedPdoElement.DecValue == PDSpecLimits.DP_TBTSVID)
                                {
                                    // Expected TBT mode fields, each given as a one-item list:
                                    // Active_Passive 1, Retimer 1, CableSpeed 3, TBTAlternateMode
                                    // 1, and the link-training, cable-type and rounded-support
                                    // fields at 0.
                                    VDMFieldsDataModel objVDMFieldsData = new VDMFieldsDataModel()
                                    {
                                        Reserved = 0,
                                        Active_Passive = new List<int> { 1 },
                                        ActiveCablePlugLinkTraining = new List<int> { 0 },
                                        Retimer = new List<int> { 1 },
                                        Cable_Type = new List<int> { 0 },
                                        TBT_Rounded_Support = new List<int> { 0 },
                                        CableSpeed = new List<int> { 3 },
                                        TBTAlternateMode = new List<int> { 1 }
                                    };
                                    objVDMFieldsData.isDiscMode = true;
                                    ObjValHelp.ValidateSOP1TBTDiscoverModeResponse(valTestResult, discmodeSop1PDmsg, objVDMFieldsData, true, SOP_TYPE.SOP1_TYPE);
                                }
                                // Needs at least two entries because the cable speed is read from
                                // PdoList[1]. With one or no entries, ActiveCompTBT stays 0.
                                if (discmodeSop1PDmsg.PdoList != null && discmodeSop1PDmsg.PdoList.Count > 1)
                                {
                                    PDOElement pDOElement = discmodeSop1PDmsg.PdoList[1].GetPDOElement(PDOEnum.TBT_CLV_CBL_SPD, "");
                                    if (pDOElement != null)
                                    {
                                        // The decoded value is cast to int and returned through
                                        // the out parameter, no matter what the field check above
                                        // recorded.
                                        ActiveCompTBT = (int)pDOElement.DecValue;
                                    }
                                }
                            }
                        }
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
        /// Only checks that an SOP ENTER_MODE AMS exists inside the window; no message contents are
        /// examined. Its window start can be the one ValidateDiscMode_Resp_SOP stored just before
        /// this call.
        /// </summary>
        private void Validate_UUT_EnterMode_Resp_SOP(PDTestResult valTestResult, int iOccurrence, CurrentIterationDetails objCurrentIterationDetail)
        {
            try
            {

                GetDesiredAMS_Param dmGetDesiredAMSPara = new GetDesiredAMS_Param(objCurrentIterationDetail.iStAmsList, objCurrentIterationDetail.iSPAmsList, AMSName.ENTER_MODE, SOP_TYPE.SOP_TYPE, false, false, false);
                // GetDesiredAMS returns null when no match exists, and null is the only case
                // recorded as Fail.
                AtomicMessageSequence dmGetDesiredAMS = ObjValHelp.GetDesiredAMS(dmGetDesiredAMSPara, iOccurance: iOccurrence, amsStatus: AMSStatus.None, amsStatus_Sec: AMSStatus_Secondary.ExistedAMS);

                if (dmGetDesiredAMS == null)
                {
                    valTestResult.UpdateTestResult(TestResult.Fail);
                    valTestResult.UpdateTestDesc($"{OriginType.UUT.DeclaredName()} didn't initiate {SOP_TYPE.SOP_TYPE.DeclaredName()} {VDM_CMD.ENTER_MODE.DeclaredName()} AMS");
                }
                else
                {
                    valTestResult.UpdateTestResult(TestResult.Pass);
                    // The pass description includes the matched AMS index so the report points at
                    // the exchange that was found.
                    valTestResult.UpdateTestDesc($"{OriginType.UUT.DeclaredName()} initiate {SOP_TYPE.SOP_TYPE.DeclaredName()} {VDM_CMD.ENTER_MODE.DeclaredName()} AMS at AMS {dmGetDesiredAMS.AmsIndex}.");
                }

            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
        }

        /// <summary>
        /// Finds the SOP Discover Mode request, checks the configuration fields of the matching
        /// message, and then moves the shared AMS start to that sequence. discModeAmsSeq stays null
        /// when the search finds nothing.
        /// </summary>
        public bool ValidateDiscMode_Resp_SOP(PDTestResult valDiscModeSOP, int iOccurrence, CurrentIterationDetails objCurrentIterationDetail, out AtomicMessageSequence discModeAmsSeq)
        {
            bool bStatus = false;
            discModeAmsSeq = null;
            try
            {
                SelvaDex.PDMessage discModepdMsg = null;
                bStatus = ObjValHelp.Validate_Alt_Mode_Sequence(valDiscModeSOP, objCurrentIterationDetail.msgList, iOccurrence, objCurrentIterationDetail.iStAmsList, objCurrentIterationDetail.iSPAmsList, AMSName.DISCOVER_MODE, VDM_CMD.DISCOVER_MODE, VDM_CMD_Type.REQ, ref discModepdMsg, ref discModeAmsSeq, false, SOP_TYPE.SOP_TYPE);
                if (bStatus && discModepdMsg != null)
                {
                    // Expected configuration values as one-item lists: PortCapability 1, DpSignal
                    // 1, RecepIndication 1, USB2_Signaling 1, DfpdPinAssignment 0,
                    // UfpdPinAssignment 28, DpamVersion 0.
                    VDMFieldsDataModel objVDMFieldsData = new VDMFieldsDataModel()
                    {

                        PortCapability = new List<int> { 1 },
                        DpSignal = new List<int> { 1 },
                        RecepIndication = new List<int> { 1 },
                        USB2_Signaling = new List<int> { 1 },
                        DfpdPinAssignment = new List<int> { 0 },
                        UfpdPinAssignment = new List<int> { 28 },
                        DpamVersion = new List<int> { 0 }
                    };

                    objVDMFieldsData.isDiscMode = true;

                    // Both boolean arguments are passed as true, and the model carries isDiscMode
                    // set just above.
                    ObjValHelp.Validate_Tester_SOP_Discover_Mode_Configuration(valDiscModeSOP, discModepdMsg, objVDMFieldsData, true, true);
                    // Sets iStAmsList to this Discover Mode AMS index. This narrows where
                    // Validate_UUT_EnterMode_Resp_SOP begins its search, and it only happens after
                    // the fields above were checked.
                    objCurrentIterationDetail.iStAmsList = discModeAmsSeq.AmsIndex;
                }
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
            return bStatus;
        }
    }
}
