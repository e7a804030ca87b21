/*
 * Checks a captured USB PD trace against the expectations of a DisplayPort alternate-mode entry
 * test. PreConfigure first gates the test on three VIF fields: device type, SOP capability and
 * DPAM version. Validate then walks every supported PD mode. For each mode it takes that mode's
 * slice of the Port A message list and AMS list, and checks timing, the SOP1 Discover Identity
 * exchange and the explicit contract. After that comes the SOP chain: Discover ID, SVIDs, Modes,
 * Enter Mode, DP Status and DP Config. The child results of each mode are grouped under one "PD3
 * Mode" node, and the nodes are returned in one table.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using AppFrameWork;
using NorveVo.AMS_validation;
using SelvaDex;
using TestCaseHelper;
using USB_PDModule.USBPD_Rev2;


namespace USB_PDModule.DisplayPortTests.DP_Alt_Mode_Factory
{
    /// <summary>
    /// Supplies the applicability rules and per-mode validation. Setup, configuration and the
    /// shared helpers (ObjValHelp, ObjTstrUtil, ObjTestResults) come from DPAltModeTestCases.
    /// </summary>
    internal class TC_10_3_4_DPAM2_1_Entry_with_Passive_E_Marked_C_to_C : DPAltModeTestCases
    {
        /// <summary>
        /// Adds no state of its own and forwards every dependency to the base class.
        /// </summary>
        public TC_10_3_4_DPAM2_1_Entry_with_Passive_E_Marked_C_to_C(TestCaseHelper.TestCaseDetails objTestCaseDetails, USB_PDModule.USBPD_Rev2.USBPDConfigHelper objConfigHelper, USB_PDModule.USBPD_Rev2.PDValidationHelper objValHelper, PD_TesterCommCfg objCommonConfi)
            : base(objTestCaseDetails, objConfigHelper, objValHelper, objCommonConfi)
        {
        }

        /// <summary>
        /// Returns true only when all three VIF checks match and base.PreConfigure succeeds.
        /// Otherwise it marks the test Not_Applicable and returns false.
        /// </summary>
        public override bool PreConfigure()
        {
            bool retValue = false;
            try
            {
                DP_Alt_Mode_Device_Type dpa;
                SOP_DP_Capability scap;
                DPAM_Version dpam;
                // The three values are read once and tested in nesting order: device type, then
                // capability, then version. The description therefore names only the outermost
                // field that failed to match.
                ObjValHelp.GetApplicableVIFFields(out dpa, out scap, out dpam);
                if (dpa == DP_Alt_Mode_Device_Type.ActiveCableConnector || dpa == DP_Alt_Mode_Device_Type.ActiveCableConnectorWithUSB)
                {
                    if (scap == SOP_DP_Capability.SOD || scap == SOP_DP_Capability.Both)
                    {
                        if (dpam == DPAM_Version.v20)
                        {
                            // This is the only path on which PreConfigure can return true.
                            retValue = base.PreConfigure();
                        }
                        else
                        {
                            ObjTestResults.UpdateTestResult(TestResult.Not_Applicable);
                            ObjTestResults.UpdateTestDesc(string.Format("This test case is not applicable for DP_Version - {0} ", dpam.DeclaredName()));
                        }
                    }
                    else
                    {
                        ObjTestResults.UpdateTestResult(TestResult.Not_Applicable);
                        ObjTestResults.UpdateTestDesc(string.Format("This test case is not applicable for DP_Capability - {0} ", scap.DeclaredName()));
                    }
                }
                else
                {
                    ObjTestResults.UpdateTestResult(TestResult.Not_Applicable);
                    ObjTestResults.UpdateTestDesc(string.Format("This test case is not applicable for DP_Alt_Mode_Device_Type - {0} ",dpa.DeclaredName()));
                }
            }
            catch (Exception ex)
            {
                // Any exception is only logged, so PreConfigure returns false without setting a
                // Not_Applicable result.
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
            return retValue;
        }

        /// <summary>
        /// Pure delegation to the base configuration. An exception is logged and turns into a false
        /// return.
        /// </summary>
        public override bool Configure()
        {
            bool retValue = false;
            try
            {
                retValue = base.Configure();
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
            return retValue;
        }

        public override PDTestResult Validate()
        {
            // The top-level result is named after the concrete class, so report rows identify this
            // test case.
            PDTestResult ResultTable = new PDTestResult(GetType().Name, "");
            try
            {
                // The return value of base.Validate is discarded, so ResultTable holds only what
                // the loop below adds.
                base.Validate();

                Dictionary<int, PDModeDetails> dict_PDModes = ObjValHelp.m_SupportedPDModes_Details.DictPDModeIndex;
                // Iterates by position from 0 to Count-1, not over dictionary keys. The same ite
                // is passed to both index helpers, so they must interpret it as a positional mode
                // number.
                for (int ite = 0; ite < dict_PDModes.Count; ite++)
                {
                    PDTestResult valMode = new PDTestResult("PD3 Mode", "");
                    PDTestResult valtVBUSONf = new PDTestResult("tVBUSOn and tFirstSourceCap check", "");
                    PDTestResult valSOp1DiscIDAms = new PDTestResult(string.Format("{0} {1} check", SOP_TYPE.SOP1.DeclaredName(), VDM_CMD.Disc_Identity.DeclaredName()), "");

                    // One-based mode number. For example, the third mode gives 3. It serves as the
                    // expected USB_HighSpeed value in the SOP1 cable VDO check and as valHighSpeed
                    // in the DP Config check.
                    int iSOPCOmponentCount = ite + 1;
                    PDTestResult valSOp1DiscFunctionality = new PDTestResult(string.Format("{0} {1} {2} check", SOP_TYPE.SOP1.DeclaredName(), VDM_CMD.Disc_Identity.DeclaredName(), VDM_CMD_Type.ACK.DeclaredName()), "");

                    PDTestResult valContract = new PDTestResult("Explicit PD Contract check", "");

                    //SOP messages - embded Alt mode messages. 
                    PDTestResult valSOPDiscID = new PDTestResult(string.Format("{0} {1} check", SOP_TYPE.SOP.DeclaredName(), VDM_CMD.Disc_Identity.DeclaredName()), "");
                    PDTestResult valSOPDiscSVID = new PDTestResult(string.Format("{0} {1} check", SOP_TYPE.SOP.DeclaredName(), VDM_CMD.Discover_SVIDS.DeclaredName()), "");
                    PDTestResult valSOPDiscMode = new PDTestResult(string.Format("{0} {1} check", SOP_TYPE.SOP.DeclaredName(), VDM_CMD.Disc_Mode.DeclaredName()), "");
                    PDTestResult valSOPAltMode = new PDTestResult(string.Format("{0} {1} check", SOP_TYPE.SOP.DeclaredName(), VDM_CMD.Enter_Mode.DeclaredName()), "");
                    PDTestResult valSOPDPStatus = new PDTestResult(string.Format("{0} {1} check", SOP_TYPE.SOP.DeclaredName(), VDM_CMD.DP_Status.DeclaredName()), "");
                    PDTestResult valSOPDPConfig = new PDTestResult(string.Format("{0} {1} check", SOP_TYPE.SOP.DeclaredName(), VDM_CMD.DP_Config.DeclaredName()), "");

                    // Both lists cover the whole Port A capture. Each mode is confined to its own
                    // part by the start and stop indices fetched below.
                    List<AtomicMessageSequence> itertmAMSList = ObjTstrUtil.StrmServ.GetAMSList_PortA;
                    List<PDMessage> totalMsgList = ObjTstrUtil.StrmServ.ObjCClinestreamer_PortA.TotalmsgList;

                    int remoteAmsStInd = -1;
                    int remoteAmsSpInd = -1;
                    // iOccurance stays 0 for every lookup in this iteration.
                    int iOccurance = 0;

                    ObjValHelp.m_SupportedPDModes_Details.GetAMSStSpInd(ite, out remoteAmsStInd, out remoteAmsSpInd, itertmAMSList);

                    int assPktStInd, assPktSpInd;
                    // This range indexes totalMsgList, while the AMS range above indexes
                    // itertmAMSList. The two must not be swapped.
                    ObjValHelp.m_SupportedPDModes_Details.GetAssertionPacketStSpInd(ite, out assPktStInd, out assPktSpInd, totalMsgList);

                    // Bundles the message list and both ranges for the helpers that take a
                    // CurrentIterationDetails.
                    CurrentIterationDetails itrObj = new CurrentIterationDetails(totalMsgList, assPktStInd, assPktSpInd, itertmAMSList, remoteAmsStInd, remoteAmsSpInd);
                    // The timing and SOP1 checks run unconditionally, independent of the contract
                    // outcome.
                    ObjValHelp.Validate_tVBUSON_tFirstSourceCap(valtVBUSONf, totalMsgList, assPktStInd, assPktSpInd);
                    ValidateSop1DiscIdAms(valSOp1DiscIDAms, valSOp1DiscFunctionality, totalMsgList, remoteAmsStInd, remoteAmsSpInd, iOccurance, iSOPCOmponentCount);

                    // explicit contract...
                    AtomicMessageSequence ObjAMS;
                    // The six SOP alt-mode results are evaluated only when the contract check
                    // returns true. Otherwise they are still added below in their initial state.
                    bool retValue = ObjValHelp.Initial_UUT_PDC_Check(valContract, iOccurance, itrObj.iStAmsList, itrObj.iSPAmsList, out ObjAMS);
                    if (retValue)
                    {
                        Validate_UUT_Alt_Mode(valSOPDiscID, valSOPDiscSVID, valSOPDiscMode, valSOPAltMode, valSOPDPStatus, valSOPDPConfig, totalMsgList, iOccurance, itrObj, iSOPCOmponentCount);
                    }

                    //Add into table value.
                    ObjValHelp.AddTestResult(valMode, valtVBUSONf);
                    ObjValHelp.AddTestResult(valMode, valSOp1DiscIDAms);
                    ObjValHelp.AddTestResult(valMode, valSOp1DiscFunctionality);
                    ObjValHelp.AddTestResult(valMode, valContract);
                    ObjValHelp.AddTestResult(valMode, valSOPDiscID);
                    ObjValHelp.AddTestResult(valMode, valSOPDiscSVID);
                    ObjValHelp.AddTestResult(valMode, valSOPDiscMode);
                    ObjValHelp.AddTestResult(valMode, valSOPAltMode);
                    ObjValHelp.AddTestResult(valMode, valSOPDPStatus);
                    ObjValHelp.AddTestResult(valMode, valSOPDPConfig);

                    ResultTable.AddTest(valMode);
                }
            }
            catch (Exception ex)
            {
                // An exception ends the loop, so ResultTable keeps only the modes completed before
                // it.
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }

            return ResultTable;
        }
        
        /// <summary>
        /// Locates the VDM_Discover_ID AMS on SOP1 within the given AMS range. It treats
        /// AmsElement[0] as the request and AmsElement[1] as the response. The final parameter is
        /// the expected USB_HighSpeed field value.
        /// </summary>
        private void ValidateSop1DiscIdAms(PDTestResult valTestResult, PDTestResult valSOp1DiscIDAck, List<PDMessage> totalMsgList, int stAMSIndex, int spAMSIndex, int iOccurance,int i)
        {
            try
            {
                GetDesiredAMS_Param obj = new GetDesiredAMS_Param(stAMSIndex, spAMSIndex, AMSName.VDM_Discover_ID, SOP_TYPE.SOP1);
                AtomicMessageSequence retObj = ObjValHelp.GetDesiredAMS(obj, false, iOccurance, AMSStatus.Partial, false, true, AMSStatus_Secondary.Passed);

                // Besides the null check, the name is compared again, so a different AMS returned
                // by the lookup counts as "not sent".
                if (retObj != null && retObj.m_AMSName == AMSName.VDM_Discover_ID)
                {
                    ValidateMsgSeq Sop1_discId_Msg = new ValidateMsgSeq(VDM_CMD.Disc_Identity, false, 0, SOP_TYPE.SOP);

                    // ObtainedPDMsgIndex indexes the full totalMsgList, not the AMS slice. An
                    // out-of-range index throws and lands in the catch below, leaving both results
                    // as they were.
                    int valObtainedIndex = retObj.ExpAMS.AmsElement[0].ObtainedPDMsgIndex;
                    PDMessage Obj_Sop1_discId_Msg = totalMsgList[valObtainedIndex];

                    // Passes the request only when the stored message really is a Disc_Identity
                    // VDM.
                    if (Obj_Sop1_discId_Msg != null && Obj_Sop1_discId_Msg.vdmCmd == VDM_CMD.Disc_Identity)
                    {
                        valTestResult.UpdateTestResult(TestResult.Pass);
                        // With a single element there is no response. In that case the failure is
                        // written to valTestResult, overwriting the Pass just set, and
                        // valSOp1DiscIDAck is left untouched.
                        if (retObj.ExpAMS.AmsElement.Count > 1)
                        {
                            int iObsIndex = retObj.ExpAMS.AmsElement[1].ObtainedPDMsgIndex;
                            PDMessage Obj_valSOp1DiscIDAck = totalMsgList[iObsIndex];
                            // A null entry in the message list counts as no response. The failure
                            // text then cites the request's global index, since there is no
                            // response packet.
                            if (Obj_valSOp1DiscIDAck != null)
                            {
                                valSOp1DiscIDAck.UpdateTestResult(TestResult.Pass);
                                valSOp1DiscIDAck.UpdateTestDesc(string.Format("{0} responded {1} for {2} {3} PD message.{4} {5}", OriginType.Remote.DeclaredName(), Obj_valSOp1DiscIDAck.vdmCmdType.DeclaredName(), SOP_TYPE.SOP1.DeclaredName(), Obj_Sop1_discId_Msg.vdmCmd.DeclaredName(), UsbPDHelper.PacketDesc, Obj_valSOp1DiscIDAck.ActualGlobalIndex));

                                // Expected ID header for the response: productype_UFP 3, the VID
                                // taken from PDSpecLimits.DP_GRLVID, and the remaining listed
                                // fields 0.
                                VDMFieldsDataModel objVDO = new VDMFieldsDataModel() { Data_cable_host = 0, Data_Cab_Usb_Dev = 0, productype_UFP = 3, ModalOpp = 0, SOP1Reserved = 0, connectorType = 0, Reserved = 0, usb_VID = PDSpecLimits.DP_GRLVID };
                                objVDO.isDiscID = true;

                                ObjValHelp.Validate_Discover_ID_Responder_ACK(valSOp1DiscIDAck, Obj_valSOp1DiscIDAck, objVDO, true, SOP_TYPE.SOP1);

                                // Expected cable VDO fields. Only USB_HighSpeed varies per mode:
                                // it equals i, so the second mode expects 2. The three reserved
                                // entries must be 0.
                                objVDO = new VDMFieldsDataModel() { HWVersion = 1, FWVersion = 1, VDOVersion = 0, TypeCPlugtoTypeCCaptive = 2, EPR = 0, CableLatency = 1, CableTerminationType = 0, MaxVBUSVltg = 0, VBUSCurntHandlingCap = 2, USB_HighSpeed = new List<int>() { i }, ListOfReserved = new List<int>() { 0, 0, 0 } };
                                objVDO.isDiscID = true;
                                // Both VDO checks write into valSOp1DiscIDAck, so its final state
                                // reflects the field comparisons and not only the Pass set above.
                                ObjValHelp.ValidateCableDiscoverIDRespActivePassiveVDO1(valSOp1DiscIDAck, Obj_valSOp1DiscIDAck, objVDO, true, SOP_TYPE.SOP1);
                            }
                            else
                            {
                                valSOp1DiscIDAck.UpdateTestResult(TestResult.Fail);
                                valSOp1DiscIDAck.UpdateTestDesc(string.Format("[{0}]{1} failed to responded for {2} {3} message.{4} {5}", TestResult.Fail.DeclaredName(), OriginType.Remote.DeclaredName(), SOP_TYPE.SOP1.DeclaredName(), VDM_CMD.Disc_Identity.DeclaredName(), UsbPDHelper.PacketDesc, Obj_Sop1_discId_Msg.ActualGlobalIndex));
                            }

                        }
                        else
                        {
                            valTestResult.UpdateTestResult(TestResult.Fail);
                            valTestResult.UpdateTestDesc(string.Format("[{0}]{1} failed to responded for {2} {3} message.{4}{5}", TestResult.Fail.DeclaredName(), OriginType.Remote.DeclaredName(), SOP_TYPE.SOP1.DeclaredName(), VDM_CMD.Disc_Identity.DeclaredName(), UsbPDHelper.PacketDesc, Obj_Sop1_discId_Msg.ActualGlobalIndex));
                        }

                    }
                    else
                    {
                        // The request at the obtained index was missing or not Disc_Identity,
                        // which is reported as the local side not sending it.
                        valTestResult.UpdateTestResult(TestResult.Incomplete);
                        valTestResult.UpdateTestDesc(string.Format("{0} failed to send {1} {2} message", OriginType.Local.DeclaredName(), SOP_TYPE.SOP1.DeclaredName(), VDM_CMD.Disc_Identity.DeclaredName()));
                    }
                }
                else
                {
                    // Same outcome when no matching AMS was found in the range at all.
                    valTestResult.UpdateTestDesc(string.Format("{0} failed to send {1} {2} message", OriginType.Local.DeclaredName(), SOP_TYPE.SOP1.DeclaredName(), VDM_CMD.Disc_Identity.DeclaredName()));
                    valTestResult.UpdateTestResult(TestResult.Incomplete);
                }
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
        }

        /// <summary>
        /// Runs the SOP alt-mode checks as a strict chain. Each step runs only if the previous one
        /// returned true, so every result after the first failure stays in its initial state.
        /// </summary>
        private void Validate_UUT_Alt_Mode(PDTestResult valDiscIDSOP, PDTestResult valDiscSVIDSOP, PDTestResult valDiscModeSOP, PDTestResult valEnterModeSOP, PDTestResult valDPStatusSOP, PDTestResult valDPConfigSOP, List<PDMessage> totalMsgList, int iOccurance, CurrentIterationDetails objCurentIterationDetail,int valHighSpeed)
        {
            bool retValue = false;
            try
            {
                //Discover ID...
                retValue = ObjValHelp.Validate_UUT_DiscID_Resp_SOP(valDiscIDSOP, iOccurance, objCurentIterationDetail);
                if (retValue)
                {
                    //Disc SVID..
                    retValue = ObjValHelp.Validate_UUT_DiscSVID_Resp_SOP(valDiscSVIDSOP, iOccurance, objCurentIterationDetail);
                    if (retValue)
                    {
                       
                        retValue = ObjValHelp.Validate_UUT_DiscMode_Resp_SOP(valDiscModeSOP, iOccurance, objCurentIterationDetail, out AtomicMessageSequence objOutAMS);
                        if (retValue)
                        {
                            PDMessage valEmbdEnablMode = null;
                            AtomicMessageSequence valEnterModeAMS = null;
                            // Enter_Mode must be ACKed on SOP inside the AMS range. The AMS it
                            // fills in is the anchor passed to the DP Status check.
                            retValue = ObjValHelp.Validate_Alt_Mode_Sequence(valEnterModeSOP, totalMsgList, iOccurance, objCurentIterationDetail.iStAmsList, objCurentIterationDetail.iSPAmsList, AMSName.DP_Alternate_Mode, VDM_CMD.Enter_Mode, VDM_CMD_Type.ACK, ref valEmbdEnablMode, ref valEnterModeAMS, false, SOP_TYPE.SOP);
                            if (retValue)
                            {
                                // The AMS output by the DP Status check is handed to
                                // ValidateDpConfiguration as its reference point.
                                retValue = ObjValHelp.Validate_DP_Status(valDPStatusSOP, iOccurance, objCurentIterationDetail, valEnterModeAMS, out AtomicMessageSequence objAMS);
                                if (retValue)
                                {
                                    // Expected DP Configure fields: SelectConfigure 2, DpSignal 3
                                    // or 7, UfpdPinAssignment 4, ActiveComponent 0 and DpamVersion
                                    // 1. Each field is given as a list of allowed values.
                                    VDMFieldsDataModel objDp = new VDMFieldsDataModel() { SelectConfigure = new List<int>() { 2 }, DpSignal = new List<int>() { 3, 7 }, UfpdPinAssignment = new List<int>() { 4 }, ActiveComponent = new List<int>() { 0 }, DpamVersion = new List<int>() { 1 } };
                                    objDp.isDPConfig = true;
                                    // Only a mode number of 3 expects CableSupport 1. For example,
                                    // the loop index 2 becomes 3 here, while modes 1, 2 and 4
                                    // expect 0.
                                    if (valHighSpeed == 3)
                                    {
                                        objDp.CableSupport = new List<int>() { 1 };
                                    }
                                    else
                                    {
                                        objDp.CableSupport = new List<int>() { 0 };
                                    }

                                    ObjValHelp.ValidateDpConfiguration(valDPConfigSOP, iOccurance, objCurentIterationDetail, objDp, objAMS, SOP_TYPE.SOP);
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // An exception here leaves the remaining chain results unset. It does not stop the
                // caller from adding them to the table.
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
        }
    }
}
