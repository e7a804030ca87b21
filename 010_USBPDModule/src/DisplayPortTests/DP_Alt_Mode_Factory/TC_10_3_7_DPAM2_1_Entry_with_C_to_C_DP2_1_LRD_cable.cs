/*
 * Checks a captured DisplayPort Alt Mode 2.1 entry on tester port A for a device under test behind
 * a C-to-C DP2.1 LRD cable that reports itself as an active re-driver. PreConfigure marks the case
 * not applicable unless the VIF fields give a UFP or cable-plug device with UFP signaling and host
 * DPAM 2.1. Validate treats each supported PD mode as a cycle and runs a gated chain: power-up
 * timing, contract, SOP' and SOP discovery, Enter Mode, DP_Status and DP_Configure. The private
 * helpers share one CurrentIterationDetails per cycle, and the Discover Identity helper moves its
 * start AMS index, so call order sets where later searches begin.
 */
using AppFrameWork;
using System;
using System.Collections.Generic;
using System.Linq;
using TestCaseHelper;
using USB_PDModule.USBPD_Rev2;
using SelvaDex;
using System.Windows.Forms;
using NorveVo.AMS_validation;

namespace USB_PDModule.DisplayPortTests.DP_Alt_Mode_Factory
{

    /// <summary>
    /// Holds no fields of its own. It reads the capture through ObjTstrUtil, checks it with
    /// ObjValHelp and reports applicability through ObjTestResults, all inherited from
    /// DPAltModeTestCases.
    /// </summary>
    class TC_10_3_7_DPAM2_1_Entry_with_C_to_C_DP2_1_LRD_cable : DPAltModeTestCases
    {
        /// <summary>
        /// Adds nothing to construction; every dependency goes straight to the base class.
        /// </summary>
        public TC_10_3_7_DPAM2_1_Entry_with_C_to_C_DP2_1_LRD_cable(TestCaseHelper.TestCaseDetails objTestCaseDetails,
         USB_PDModule.USBPD_Rev2.USBPDConfigHelper objConfigHelper, USB_PDModule.USBPD_Rev2.PDValidationHelper objValHelper, PD_TesterCommCfg objCommonConfi)
            : base(objTestCaseDetails, objConfigHelper, objValHelper, objCommonConfi)
        {
        }

        #region CTestCase Implementation
        /// <summary>
        /// Returns true only when all three VIF conditions hold and base.PreConfigure succeeds. The
        /// checks run from device type to capability to DPAM version, and the first one that fails
        /// is reported as NA, so a device failing several conditions names only the outermost one.
        /// </summary>
        public override bool PreConfigure()
        {
            bool bRet = false;
            try
            {
                SelvaDex.DP_Alt_Mode_Device_Type dP_Alt_Mode_Device_Type;
                SelvaDex.SOP_DP_Capability sop_DP_Capability_UUT;
                SelvaDex.DPAM_Version dPAM_Version_Host;
                //Discover Id VIDS Device type should be UFP_DEVC or CABLE
                ObjValHelp.GetApplicableVIFFields(out dP_Alt_Mode_Device_Type, out sop_DP_Capability_UUT, out dPAM_Version_Host);
                // Only UFP_DEVC and CABLE_PLUG go on; any other device type falls to the final
                // else, which reports it by its declared name.
                if (dP_Alt_Mode_Device_Type == DP_Alt_Mode_Device_Type.UFP_DEVC || dP_Alt_Mode_Device_Type == DP_Alt_Mode_Device_Type.CABLE_PLUG)
                {
                    // Either UFP-only or both-direction signaling passes; any other capability
                    // reaches the NA branch that names it.
                    if (sop_DP_Capability_UUT == SOP_DP_Capability.UFp_Signaling || sop_DP_Capability_UUT == SOP_DP_Capability.Both_Signaling)
                    {
                        // Only host DPAM version 2.1 reaches the base pre-configuration; any other
                        // version is reported NA with its declared name.
                        if (dPAM_Version_Host == DPAM_Version.eDPAM_2DOT1)

                        {
                            bRet = base.PreConfigure();
                        }
                        else
                        {
                            // Every NA branch leaves bRet false, so the caller sees an
                            // unsuccessful pre-configure alongside the NA result.
                            ObjTestResults.UpdateTestResult(TestResult.NA);
                            ObjTestResults.UpdateTestDesc(string.Format("This test case is not applicable for DP_Version - {0} ", dPAM_Version_Host.DeclaredName()), -1);
                        }
                    }
                    else
                    {
                        ObjTestResults.UpdateTestResult(TestResult.NA);
                        ObjTestResults.UpdateTestDesc(string.Format("This test case is not applicable for DP_Capability - {0} ", sop_DP_Capability_UUT.DeclaredName()), -1);
                    }
                }
                else
                {
                    ObjTestResults.UpdateTestResult(TestResult.NA);
                    ObjTestResults.UpdateTestDesc(string.Format("This test case is not applicable for DP_Alt_Mode_Device_Type - {0} ", dP_Alt_Mode_Device_Type.DeclaredName()), -1);
                }
            }
            catch (Exception ex)
            {
                // An exception can only arise before bRet is set to true, so after logging, the
                // method returns false.
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
            return bRet;
        }

        /// <summary>
        /// Adds no setup of its own; it only wraps base.Configure so that an exception is logged
        /// and reported as false instead of propagating.
        /// </summary>
        public override bool Configure()
        {
            bool bRet = false;
            try
            {
                bRet = base.Configure();
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
            return bRet;
        }

        /// <summary>
        /// Builds one PDTestResult named after this class and adds one child result per supported
        /// PD mode. If an exception occurs, it is logged and the results gathered so far are
        /// returned.
        /// </summary>
        public override PDTestResult Validate()
        {
            PDTestResult testResult = new PDTestResult(this.GetType().Name);
            try
            {
                // The base validation result is discarded; only the checks built below are
                // reported.
                _ = base.Validate();
                // Only the dictionary's Count is used. Each index from 0 to Count-1 is one cycle,
                // and that same index selects the cycle's AMS and packet range below.
                Dictionary<int, PDModeDetails> dSuportedModes = ObjValHelp.m_SupportedPDModes_Details.DictPDModeIndex;
                for (int iCycle = 0; iCycle < dSuportedModes.Count; iCycle++)
                {
                    PDTestResult validation = null;
                    // Only index 1 gets the Cycle 2 label; every other index, including 0, is
                    // reported as Cycle 1. Index 1 also switches on the SOP'' checks and the
                    // active VDO2 check inside the helpers.
                    if (iCycle == 1)
                    {
                        validation = new PDTestResult("PD3 Mode Active cable Cycle 2");
                    }
                    else
                    {
                        validation = new PDTestResult("PD3 Mode Active cable Cycle 1");
                    }
                    // Both lists come from port A on every cycle; cycles differ only in the start
                    // indices that pick a range within them.
                    List<AtomicMessageSequence> lstAMS = ObjTstrUtil.StrmServ.GetAMSList_PortA;
                    List<PDMessage> totalMsgList = ObjTstrUtil.StrmServ.ObjCClinestreamer_PortA.TotalmsgList;
                    // All twelve sub-results are created up front so that each of them can be
                    // attached at the end, even when the gated chain stops early.
                    PDTestResult sTvBusAndFcapValidation = new PDTestResult("tVBUSOn and tFirstSourceCap check");
                    PDTestResult uutDiscover_ID_SOP1_AMSVal = new PDTestResult($"{SOP_TYPE.SOP1.DeclaredName()} {VDM_CMD.DiscoverIdentity.DeclaredName()} check");
                    PDTestResult sPDCContractValidation = new PDTestResult($"Explicit PD Contract check");
                    PDTestResult uutDiscover_ID_SOP1_AMSValWithActiveVDO1_2 = new PDTestResult($"{SOP_TYPE.SOP1.DeclaredName()} LRD Cable {VDM_CMD.DiscoverIdentity.DeclaredName()} check");
                    PDTestResult uutDiscover_ID_SOP_AMSVal = new PDTestResult($"{SOP_TYPE.SOP.DeclaredName()} {VDM_CMD.DiscoverIdentity.DeclaredName()} check");
                    PDTestResult uutDiscover_SVIDs_SOP1_AMSVal = new PDTestResult($"{SOP_TYPE.SOP1.DeclaredName()} {VDM_CMD.DiscoverSVIDs.DeclaredName()} check");
                    PDTestResult uutDiscover_Modes_SOP1_AMSVal = new PDTestResult($"{SOP_TYPE.SOP1.DeclaredName()} {VDM_CMD.DiscoverModes.DeclaredName()} check");
                    PDTestResult uutDiscover_SVIDs_SOP_AMSVal = new PDTestResult($"{SOP_TYPE.SOP.DeclaredName()} {VDM_CMD.DiscoverSVIDs.DeclaredName()} check");
                    PDTestResult uutDiscover_Modes_SOP_AMSVal = new PDTestResult($"{SOP_TYPE.SOP.DeclaredName()} {VDM_CMD.DiscoverModes.DeclaredName()} check");
                    PDTestResult hostDpModeEnter_SOP_SOP1_SOP2_AMSVal = new PDTestResult($"{VDM_CMD.DpModeEntry.DeclaredName()} check");

                    PDTestResult hostDPStatus_SOP_AMSVal = new PDTestResult($"{VDM_CMD.DpStatus.DeclaredName()} check");
                    PDTestResult hostDPConfigure_ID_SOP_SOP1_SOP2_ISO_AMSVal = new PDTestResult($"{VDM_CMD.DpConfigure.DeclaredName()} check");
                    // -1 marks a value not yet found, and GetAMSStSpInd overwrites both. iSPAmsIdx
                    // stays 0 and is passed to every helper as the occurrence to match.
                    int iStAMSCount = -1;
                    int iSTAmsIdx = -1;
                    int iSPAmsIdx = 0;
                    // The out values of these two calls bound this cycle's slice of the AMS list
                    // and the message list, and every check below reuses them.
                    ObjValHelp.m_SupportedPDModes_Details.GetAMSStSpInd(iCycle, out iStAMSCount, out iSTAmsIdx, lstAMS);
                    ObjValHelp.m_SupportedPDModes_Details.GetAssertionPacketStSpInd(iCycle, out int totalAssert_Index, out int firstPacketIndex, totalMsgList);
                    // The power-up timing check gates everything else. If it fails, the remaining
                    // sub-results are attached without being evaluated.
                    bool bStatus = ObjValHelp.Validate_tVBUSON_tFirstSourceCap(sTvBusAndFcapValidation, totalMsgList, totalAssert_Index, firstPacketIndex);
                    if (bStatus)
                    {
                        // This SOP' Discover Identity result is recorded but does not gate later
                        // steps.
                        _ = ObjValHelp.ValidateDFPUUTSop1DiscIdAms(uutDiscover_ID_SOP1_AMSVal, totalMsgList, iStAMSCount, iSTAmsIdx, 0, totalAssert_Index, firstPacketIndex);

                        // Bundles the message list, the AMS list and the start indices so the
                        // helpers share one object; its iStAmsList and iSPAmsList feed every later
                        // AMS search.
                        CurrentIterationDetails objCurrentIterationDetail = new CurrentIterationDetails(totalMsgList, totalAssert_Index, firstPacketIndex, lstAMS, iStAMSCount, iSTAmsIdx);

                        //new 4b)
                        bStatus = ObjValHelp.Initial_UUT_PDC_Check(sPDCContractValidation, iSPAmsIdx, objCurrentIterationDetail.iStAmsList, objCurrentIterationDetail.iSPAmsList, out _);
                        // The explicit contract check must pass before any VDM exchange is
                        // examined.
                        if (bStatus)
                        {
                            //5) repeat step 3.
                            Validate_UUT_DiscID_Resp_SOP1_ActiveCable(uutDiscover_ID_SOP1_AMSValWithActiveVDO1_2, iSPAmsIdx, objCurrentIterationDetail, iCycle);
                            //6) Check for Discover Identity Responder ACK Received for SOP’- 
                            bStatus = ObjValHelp.Validate_UUT_DiscID_Resp_SOP(uutDiscover_ID_SOP_AMSVal, iSPAmsIdx, objCurrentIterationDetail);
                            //7) Check for Discover SVIDs Responder ACK Received for SOP’-
                            if (bStatus)
                            {
                                bStatus = ObjValHelp.Validate_UUT_DiscSVID_Resp_SOP1(uutDiscover_SVIDs_SOP1_AMSVal, iSPAmsIdx, objCurrentIterationDetail);
                                //8. Tester does not respond to SOP'-Discover Modes query.
                                //9) Tester responds with Discover Mode Responder ACK and the DisplayPort Discover Mode Responders ACK,, DisplayPort SVID 
                                if (bStatus)
                                {
                                    // The out message is the SOP' DisplayPort Discover Modes ACK;
                                    // the final DP_Configure step reads its pin assignment and
                                    // capabilities.
                                    bStatus = Validate_UUT_DiscMode_Resp_SOP1(uutDiscover_Modes_SOP1_AMSVal, iSPAmsIdx, objCurrentIterationDetail, out PDMessage discModeRespPdMsgSOP1);
                                    if (bStatus)
                                    {
                                        bStatus = ObjValHelp.Validate_UUT_DiscSVID_Resp_SOP(uutDiscover_SVIDs_SOP_AMSVal, iSPAmsIdx, objCurrentIterationDetail);
                                        if (bStatus)
                                        {
                                            bStatus = ObjValHelp.Validate_UUT_DiscMode_Resp_SOP(uutDiscover_Modes_SOP_AMSVal, iSPAmsIdx, objCurrentIterationDetail, out _);
                                            if (bStatus)
                                            {
                                                //Tester does not respond to Enter Mode request, as ONLY one cable is being response to Discover ID Responder ACK.
                                                //10. Merged stage 10 and 13 of the test steps.
                                                AtomicMessageSequence cableModeEnr = new AtomicMessageSequence();
                                                // The helper passes this ref to the SOP Enter Mode
                                                // search, and the AMS it receives there becomes the
                                                // input for the DP_Status check.
                                                bStatus = Validate_UUT_EnterMode_Resp_SOP_SOP1_SOP2(iCycle, hostDpModeEnter_SOP_SOP1_SOP2_AMSVal, totalMsgList, iSPAmsIdx, objCurrentIterationDetail, ref cableModeEnr);
                                                if (bStatus)
                                                {
                                                    //11. Tester sends SOP’ DisplayPort DP_Status message to UUT with DFP_U to UFP_U as C Dir.
                                                    //12. Tester receives SOP’ DisplayPort DP_Statusmessage ACK response message, as LRD Cable
                                                    bStatus = ObjValHelp.Validate_DP_Status(hostDPStatus_SOP_AMSVal, iSPAmsIdx, objCurrentIterationDetail, cableModeEnr, out AtomicMessageSequence cableDPStatus);
                                                    if (bStatus)
                                                    {
                                                        //14. Tester sends DP_Configure for SOP’ only to UFP_D pin assignment C to LRD cable.
                                                        //15. Tester receives SOP’ DisplayPort DP_Configure message ACK response message
                                                        Validate_DPConfigure_SOP_SOP1_SOP2(iCycle, hostDPConfigure_ID_SOP_SOP1_SOP2_ISO_AMSVal, iSPAmsIdx, objCurrentIterationDetail, cableDPStatus, discModeRespPdMsgSOP1);
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                    // All twelve sub-results are attached in step order, whatever point the chain
                    // reached.
                    ObjValHelp.AddTestResult(validation, sTvBusAndFcapValidation);
                    ObjValHelp.AddTestResult(validation, uutDiscover_ID_SOP1_AMSVal);
                    ObjValHelp.AddTestResult(validation, sPDCContractValidation);
                    ObjValHelp.AddTestResult(validation, uutDiscover_ID_SOP1_AMSValWithActiveVDO1_2);
                    ObjValHelp.AddTestResult(validation, uutDiscover_ID_SOP_AMSVal);
                    ObjValHelp.AddTestResult(validation, uutDiscover_SVIDs_SOP1_AMSVal);
                    ObjValHelp.AddTestResult(validation, uutDiscover_Modes_SOP1_AMSVal);
                    ObjValHelp.AddTestResult(validation, uutDiscover_SVIDs_SOP_AMSVal);
                    ObjValHelp.AddTestResult(validation, uutDiscover_Modes_SOP_AMSVal);
                    ObjValHelp.AddTestResult(validation, hostDpModeEnter_SOP_SOP1_SOP2_AMSVal);
                    ObjValHelp.AddTestResult(validation, hostDPStatus_SOP_AMSVal);
                    ObjValHelp.AddTestResult(validation, hostDPConfigure_ID_SOP_SOP1_SOP2_ISO_AMSVal);
                    testResult.AddTest(validation);
                }
            }
            catch (Exception ex)
            {
                // An exception in one cycle ends the loop; cycles already added stay in
                // testResult.
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
            return testResult;
        }

        /// <summary>
        /// Checks the SOP' Discover Identity ACK in three layers: the ID header, the active cable
        /// VDO1 and, on cycle index 1 (parameter i), the active VDO2. Results go only into
        /// valTestResult.
        /// </summary>
        private void Validate_UUT_DiscID_Resp_SOP1_ActiveCable(PDTestResult valTestResult, int iOccurrence, CurrentIterationDetails objCurrentIterationDetail, int i)
        {
            try
            {
                PDMessage discIdRespPdMsgSOP1 = null;
                AtomicMessageSequence expectedAmsSeq = null;
                // Searches the current start/stop range for the given occurrence and returns,
                // through ref, the ACK message and the matched AMS. When the search fails, nothing
                // else is checked and the start index stays put.
                if (ObjValHelp.Validate_Alt_Mode_Sequence(valTestResult, objCurrentIterationDetail.msgList, iOccurrence, objCurrentIterationDetail.iStAmsList, objCurrentIterationDetail.iSPAmsList, AMSName.UUT_DiscvryID_Rsp_ActiveL2P2L, VDM_CMD.DiscoverIdentity, VDM_CMD_Type.AckMsg, ref discIdRespPdMsgSOP1, ref expectedAmsSeq, false, SOP_TYPE.SOP1))
                {
                    // A matched sequence may still yield no message. In that case no field checks
                    // run and iStAmsList is not advanced.
                    if (discIdRespPdMsgSOP1 != null)
                    {
                        // Expected ID header: product type 4, modal operation set, host and device
                        // data bits clear, and the VID from PDSpecLimits.DP_GRLVID.
                        VDMFieldsDataModel objVDMHeader = new VDMFieldsDataModel
                        {
                            Data_cable_host = 0,
                            Data_Cab_Usb_Dev = 0,
                            productype_UFP = 4,
                            ModalOpp = 1,
                            SOP1Reserved = 0,
                            connectorType = 0,
                            Reserved = 0,
                            usb_VID = PDSpecLimits.DP_GRLVID,
                            isDiscID = true
                        };
                        // The header is checked first. The same variable is then reassigned with
                        // the VDO1 expectations: VDO version 3, a single 64 Gbps speed entry,
                        // SOP'' controller present and non-EPR.
                        ObjValHelp.Validate_Discover_ID_Responder_ACK(valTestResult, discIdRespPdMsgSOP1, objVDMHeader, true, SOP_TYPE.SOP1);
                        //check VDMObject           
                        objVDMHeader = new VDMFieldsDataModel
                        {
                            HWVersion = 0,
                            FWVersion = 1,
                            VDOVersion = 3,
                            TypeCPlugtoTypeCCaptive = 2,
                            EPR = 0,//Non-EPR
                            CableLatency = 2,
                            CableTerminationType = 3,
                            MaxVBUSVltg = 0,
                            SBU_Supported = 0,
                            SBU_Type = 1,
                            VBUSCurntHandlingCap = 2,
                            VBUS_Through_Cable = 1,
                            SOP2_Controller_Present = 1,//SOP’’ controller present
                            USB_HighSpeed = new List<int> { (int)CableSpeed.sixtyFourGbps },
                            ListOfReserved = new List<int> { 0 },
                            isDiscID = true,
                            isActiveVDO1 = true
                        };

                        ObjValHelp.ValidateCableDiscoverIDRespActivePassiveVDO1(valTestResult, discIdRespPdMsgSOP1, objVDMHeader, true, SOP_TYPE.SOP1);
                        // VDO2 fields are checked only on cycle index 1; on every other cycle only
                        // the ID header and VDO1 are validated.
                        if (i == 1)
                        {
                            objVDMHeader = new VDMFieldsDataModel
                            {
                                Maximum_Operating_Temperature = new List<int> { 85 },
                                Shutdown_Temperature = new List<int> { 105 },
                                Reserved = 0,
                                U3_CLd_Power = new List<int> { 0 },
                                U3_to_U0_transition_mode = (int)U3_TO_U0_TRANSITION_MODE.NoBoot,
                                PhysicalConnection = 0,//Copper
                                Active_Element = 0,//Re-driver
                                USB4_Supported = 0,//USB 3.2/USB 2.0
                                USB_2_0_Hub_Hops_Consumed = new List<int> { (int)USB_HUB_HOPS.max },
                                USB_2_0_Supported = 0,//NO
                                USB_3_2_Supported = 0,//NO
                                USB_Lanes_Supported = 0,//Two Lanes
                                Optically_Isolated_Active_Cable = 0,//No
                                USB4_Asymmetric_Mode = 0,//Supports only Symmetric
                                USB_Gen = (int)USB_GEN_SPEED.Gen2_10Gbps,
                                isLRDActiveVDO2 = true
                            };
                            // Expected VDO2 values include 85 and 105 for the two temperature
                            // fields, a copper re-driver without USB4 and Gen2 at 10 Gbps.
                            ObjValHelp.ValidateCableDiscoverIDRespActiveVDO2(valTestResult, discIdRespPdMsgSOP1, objVDMHeader, true, SOP_TYPE.SOP1);
                        }
                        // Moves the shared start index to the matched AMS, so the SOP Discover
                        // Identity search and every later search begin there instead of at the
                        // cycle start.
                        objCurrentIterationDetail.iStAmsList = expectedAmsSeq.AmsIndex;
                    }
                }
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
        }

        /// <summary>
        /// Expects two SOP' Discover Modes ACKs in a row: first the TBT one, then the DisplayPort
        /// one. When the first search succeeds, the out message and the return value come from the
        /// second search.
        /// </summary>
        private bool Validate_UUT_DiscMode_Resp_SOP1(PDTestResult valTestResult, int iOccurrence, CurrentIterationDetails objCurrentIterationDetail, out PDMessage discModeRespPdMsgSOP1)
        {
            bool bStatus = false;
            VDMFieldsDataModel objVDMHeader = null;
            int msgIndex = 0;
            discModeRespPdMsgSOP1 = null;
            try
            {
                AtomicMessageSequence expectedAmsSeq = null;
                // The first search looks for the SOP' Discover Modes ACK at the given occurrence.
                bStatus = ObjValHelp.Validate_Alt_Mode_Sequence(valTestResult, objCurrentIterationDetail.msgList, iOccurrence, objCurrentIterationDetail.iStAmsList, objCurrentIterationDetail.iSPAmsList, AMSName.UUT_DiscvryModes_RespL2P2L, VDM_CMD.DiscoverModes, VDM_CMD_Type.AckMsg, ref discModeRespPdMsgSOP1, ref expectedAmsSeq, false, SOP_TYPE.SOP1);
                if (bStatus)
                {
                    if (discModeRespPdMsgSOP1 != null)
                    {
                        PDOElement pDOElement = new PDOElement();
                        // Takes the capture index recorded on the first element of the matched AMS
                        // and fetches that message from port A's full list to read its payload.
                        msgIndex = expectedAmsSeq.ExpAMS.AmsElement[0].ObtainedPDMsgIndex;
                        PDMessage obtainMsg = ObjTstrUtil?.StrmServ?.ObjCClinestreamer_PortA?.GetMessageFromTotallist(msgIndex);
                        // The lookup's return value is ignored; the null check below handles a
                        // payload without the element.
                        _ = UsbPDHelper.TryGetPayloadMsgElement(obtainMsg.PdoList, PDOEnum.Intel_Vid, out pDOElement);
                        // Only a payload whose Intel_Vid value equals PDSpecLimits.DP_TBTSVID
                        // counts as the TBT Discover Modes exchange.
                        if (pDOElement != null && pDOElement.DecValue == PDSpecLimits.DP_TBTSVID)
                        {
                            objVDMHeader = new VDMFieldsDataModel
                            {
                                Reserved = 0,
                                Active_Passive = new List<int> { (int)VDO_Product_Type_Cable.Active },
                                ActiveCablePlugLinkTraining = new List<int> { (int)ACTIVE_CABLE_PLUGS.SYMMETRICAL },
                                Retimer = new List<int> { (int)RETIMER_STATUS.DOES_NOT_SUPPORT },
                                Cable_Type = new List<int> { (int)CABLE_TYPE.PASSIVE },
                                TBT_Rounded_Support = new List<int> { (int)ROUNDED_SUPPORT.YES },
                                CableSpeed = new List<int> { (int)TBT4_SUPPORTED_SPEED.FourtyGBPS },
                                TBTAlternateMode = new List<int> { (int)TBT_ALT_MODE_SUPPORT.SUPPORTED }
                            };
                            objVDMHeader.isDiscMode = true;
                            ObjValHelp.ValidateSOP1TBTDiscoverModeResponse(valTestResult, discModeRespPdMsgSOP1, objVDMHeader, true, SOP_TYPE.SOP1);
                            // Bumping the local occurrence, for example from 0 to 1, makes the
                            // second search match the next Discover Modes ACK. When the SVID does
                            // not match, the count stays the same and the second search targets
                            // the same occurrence again.
                            ++iOccurrence;
                        }
                        else
                        {
                            // Records Fail but does not return, so the DisplayPort Discover Modes
                            // search below still runs.
                            valTestResult.UpdateTestResult(TestResult.Fail);
                            valTestResult.UpdateTestDesc($"[{TestResult.Fail.DeclaredName()}] {OriginType.Tester.DeclaredName()} failed to request the SOP’ Intel {VDM_CMD.DiscoverModes.DeclaredName()} message with {PDSpecLimits.DP_TBTSVID} at packet index {obtainMsg.ActualGlobalIndex}.");
                        }

                        //2nd
                        discModeRespPdMsgSOP1 = null;
                        // Both ref outputs are cleared so that the second search's results cannot
                        // be mixed up with the first one's.
                        expectedAmsSeq = null;
                        bStatus = ObjValHelp.Validate_Alt_Mode_Sequence(valTestResult, objCurrentIterationDetail.msgList, iOccurrence, objCurrentIterationDetail.iStAmsList, objCurrentIterationDetail.iSPAmsList, AMSName.UUT_DiscvryModes_RespL2P2L, VDM_CMD.DiscoverModes, VDM_CMD_Type.AckMsg, ref discModeRespPdMsgSOP1, ref expectedAmsSeq, false, SOP_TYPE.SOP1);
                        if (bStatus)
                        {
                            if (discModeRespPdMsgSOP1 != null)
                            {
                                // Expected DisplayPort mode VDO: signaling value 0x00000007, pin
                                // assignment D for both DFP_D and UFP_D, cable support, a
                                // re-driver active component and the DPAM_VERSION.VERSION11_0
                                // value.
                                objVDMHeader = new VDMFieldsDataModel
                                {
                                    DpSignal = new List<int> { 0x00000007 },
                                    DfpdPinAssignment = new List<int> { (int)PinAssignment.D },
                                    UfpdPinAssignment = new List<int> { (int)PinAssignment.D },
                                    CableSupport = new List<int> { (int)UFP_D_CABLE_SUPPORT.YES },
                                    ActiveComponent = new List<int> { (int)ACTIVE_COMPONENT.REDRIVER },
                                    DpamVersion = new List<int> { (int)DPAM_VERSION.VERSION11_0 }
                                };
                                objVDMHeader.isDiscMode = true;
                                ObjValHelp.Validate_Tester_SOP1_Discover_Mode_Configuration(valTestResult, discModeRespPdMsgSOP1, objVDMHeader, true);
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
            // False if the first search fails, if an exception occurs, or if the second search
            // reports false. A failed TBT SVID match on its own does not make it false.
            return bStatus;
        }

        /// <summary>
        /// Checks DP_Configure on SOP' every time, on SOP'' only on cycle index 1, and on SOP with
        /// expectations copied from the SOP' Discover Modes ACK. Outcomes go only into
        /// valTestResult.
        /// </summary>
        private void Validate_DPConfigure_SOP_SOP1_SOP2(int iCycle, PDTestResult valTestResult, int iOccurrence, CurrentIterationDetails objCurrentIterationDetail, AtomicMessageSequence dpStatusAMS, PDMessage discModeRespPdMsgSOP1)
        {
            try
            {
                //Case 1: Tester receives the DisplayPort Configure Message for SOP / message with pin assignment for SOP / 
                //as allocated by the DisplayPort Discover mode responder (UUT sent as 12 = C),
                //Validate SOP’ DisplayPort DP_Configure message ACK for UUT DisplayPort Discover mode message ACK for UUT
                //Case 2: Tester receives the DisplayPort DP_Configure message from SOP’ /
                //pin assignment for SOP’ received as allocated by the DisplayPort Discover Mode responder i.e. UUT_DMA.
                //Validation with SOP, SOP’ and SOP’’ SOP’ mesage is sent in C or D format based on Validation
                VDMFieldsDataModel objVDMHeader;

                //Set_1
                objVDMHeader = new VDMFieldsDataModel
                {
                    SelectConfigure = new List<int> { (int)SPECIFIC_ACTION.CONFIGURE_DP },
                    DpSignal = new List<int> { (int)Bitrate_DirectionOfUSBData.UsbGen2_HostUsb_UfpD },
                    UfpdPinAssignment = new List<int> { (int)PinAssignment.C },
                    Reserved = 0
                };
                // Set 1: the SOP' DP_Configure must select DP configuration with pin assignment C
                // and the UsbGen2 host-USB-to-UFP_D signaling value. On cycle index 1, the same
                // expectation is checked again on SOP''.
                objVDMHeader.isDPConfig = true;
                _ = ObjValHelp.ValidateDpConfiguration(valTestResult, iOccurrence, objCurrentIterationDetail, objVDMHeader, null, SOP_TYPE.SOP1);

                //Set_2
                if (iCycle == 1)
                {
                    //test tool can't know in advance. Then need to validate both SOP' and SOP'ISO
                    _ = ObjValHelp.ValidateDpConfiguration(valTestResult, iOccurrence, objCurrentIterationDetail, objVDMHeader, null, SOP_TYPE.SOP2);
                }
                //Set_3
                _ = UsbPDHelper.TryGetPayloadMsgElement(discModeRespPdMsgSOP1.PdoList, PDOEnum.PinAssignment_ufpd, out PDOElement pinAssignment);
                // Set 3 reads the UFP_D pin assignment and the DisplayPort capabilities straight
                // from the SOP' Discover Modes ACK, so the SOP expectation follows whatever that
                // message carried.
                _ = UsbPDHelper.TryGetPayloadMsgElement(discModeRespPdMsgSOP1.PdoList, PDOEnum.DisplayPort_Capabilities, out PDOElement dpCap);
                // Both elements are required. If either is missing, the SOP check is skipped and a
                // Fail is recorded instead.
                if (pinAssignment != null && dpCap != null)
                {
                    objVDMHeader = new VDMFieldsDataModel
                    {
                        SelectConfigure = new List<int> { (int)SPECIFIC_ACTION.CONFIGURE_DP },
                        UfpdPinAssignment = new List<int> { (int)pinAssignment.DecValue },
                        CableSupport = new List<int> { (int)UFP_D_CABLE_SUPPORT.YES },
                        DpamVersion = new List<int> { (int)DPAM_VERSION.VERSION11_0 },
                        ActiveComponent = new List<int> { (int)ACTIVE_COMPONENT.REDRIVER },
                        DpSignal = new List<int> { (int)dpCap.DecValue }
                    };
                    objVDMHeader.isDPConfig = true;
                    // Only the SOP check receives the DP_Status AMS; the SOP' and SOP'' checks
                    // above pass null.
                    _ = ObjValHelp.ValidateDpConfiguration(valTestResult, iOccurrence, objCurrentIterationDetail, objVDMHeader, dpStatusAMS, SOP_TYPE.SOP);
                }
                else
                {
                    valTestResult.UpdateTestResult(TestResult.Fail);
                    valTestResult.UpdateTestDesc($"[{TestResult.Fail.DeclaredName()}] {OriginType.Tester.DeclaredName()} does not sent SOP’ DisplayPort {VDM_CMD.DiscoverModes.DeclaredName()} message with expected PDO data.");
                }
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
        }
        /// <summary>
        /// Checks Enter Mode ACKs for SOP', then for SOP'' on cycle index 1, then for SOP. Only the
        /// SOP search sets the return value and the ref AMS.
        /// </summary>
        private bool Validate_UUT_EnterMode_Resp_SOP_SOP1_SOP2(int iCycle, PDTestResult valTestResult, List<PDMessage> totalMsgList, int iOccurrence, CurrentIterationDetails objCurrentIterationDetail, ref AtomicMessageSequence enterModeAmsSeq)
        {
            bool bStatus = false;
            try
            {
                PDMessage uutDpModeActiveCableDescElementSOP1_1 = null;
                AtomicMessageSequence expAmsUutDpModeEnter_1 = null;
                // The SOP' outcome is recorded in valTestResult but ignored here. All three
                // searches use the same occurrence and the same start index.
                _ = ObjValHelp.Validate_Alt_Mode_Sequence(valTestResult, totalMsgList, iOccurrence, objCurrentIterationDetail.iStAmsList, objCurrentIterationDetail.iSPAmsList, AMSName.DPModeRqstRespL2P1PLMult, VDM_CMD.DpModeEntry, VDM_CMD_Type.AckMsg, ref uutDpModeActiveCableDescElementSOP1_1, ref expAmsUutDpModeEnter_1, false, SOP_TYPE.SOP1);

                if (iCycle == 1)
                {
                    PDMessage uutDpModeActiveCableDescElementSOP1_2 = null;
                    AtomicMessageSequence expAmsUutDpModeEnter_2 = null;
                    _ = ObjValHelp.Validate_Alt_Mode_Sequence(valTestResult, totalMsgList, iOccurrence, objCurrentIterationDetail.iStAmsList, objCurrentIterationDetail.iSPAmsList, AMSName.DPModeRqstRespL2P1PLMult, VDM_CMD.DpModeEntry, VDM_CMD_Type.AckMsg, ref uutDpModeActiveCableDescElementSOP1_2, ref expAmsUutDpModeEnter_2, false, SOP_TYPE.SOP2);
                }
                PDMessage uutDpModeActiveCableDescElementSOP = null;
                // The AMS matched here is written into enterModeAmsSeq, which the caller passes on
                // to the DP_Status check.
                bStatus = ObjValHelp.Validate_Alt_Mode_Sequence(valTestResult, totalMsgList, iOccurrence, objCurrentIterationDetail.iStAmsList, objCurrentIterationDetail.iSPAmsList, AMSName.DPModeRqstRespL2P1PLMult, VDM_CMD.DpModeEntry, VDM_CMD_Type.AckMsg, ref uutDpModeActiveCableDescElementSOP, ref enterModeAmsSeq, false, SOP_TYPE.SOP);
                return bStatus;
            }
            catch (Exception ex)
            {
                // On an exception the method returns false.
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
            return bStatus;
        }
        #endregion
    }
}
