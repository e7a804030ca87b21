/*
 * Checks, for each supported PD mode, that a DFP_D source picks an acceptable DP configuration
 * after a full DisplayPort bring-up in traffic captured on port A. PreConfigure applies the same
 * DFP_D device-type and capability filter used elsewhere in this folder. Validate runs a gated
 * chain through PDValidationHelper. The chain covers VBUS and first Source Capabilities timing,
 * the explicit contract, the tester's SOP' Discover ID, from which the DPAM version is parsed, the
 * UUT's Discover SVID, a pin-assignment Discover Mode, Enter Mode and its tAME timing, DP Status,
 * and DP Configuration. The configuration check takes one of two paths depending on the DPAM
 * version. Twelve sub-results are created up front and attached in a fixed order however far the
 * chain got.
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
    class TC_10_3_18_Proper_Pin_Assignment_Selection_for_DFP_U_DP_Source_Connected_To_Receptacle : DPAltModeTestCases
    {
        public TC_10_3_18_Proper_Pin_Assignment_Selection_for_DFP_U_DP_Source_Connected_To_Receptacle(global::TestCaseHelper.TestCaseDetails objTestCaseDetails,
           USB_PDModule.USBPD_Rev2.USBPDConfigHelper objConfigHelper,
           USB_PDModule.USBPD_Rev2.PDValidationHelper objValHelper,
           PD_TesterCommCfg objCommonConfi)
           : base(objTestCaseDetails, objConfigHelper, objValHelper, objCommonConfi)
        {

        }

        /// <summary>
        /// Runs base.PreConfigure only when the VIF device type is DFP_D or DFP_D_Or_UFP_D and the
        /// DP capability is DFP_D_Capable or Both_UFP_D_and_DFP_D_Capable. Otherwise it marks the
        /// test NotApplicable with the field that failed and returns false.
        /// </summary>
        public override bool PreConfigure()
        {
            bool ret = false;
            try
            {
                DP_Alt_Mode_Device_Type DPAltModeDeviceType;
                SOP_DP_Capability DP_Capability;
                DPAM_Version DPAMVersion;
                ObjValHelp.GetApplicableVIFFields(out DPAltModeDeviceType, out DP_Capability, out DPAMVersion);
                if (DPAltModeDeviceType == DP_Alt_Mode_Device_Type.DFP_D || DPAltModeDeviceType == DP_Alt_Mode_Device_Type.DFP_D_Or_UFP_D)
                {
                    if (DP_Capability == SOP_DP_Capability.DFP_D_Capable || DP_Capability == SOP_DP_Capability.Both_UFP_D_and_DFP_D_Capable)
                    {
                        ret = base.PreConfigure();
                    }
                    else
                    {
                        ObjTestResults.UpdateTestResult(TestResult.NotApplicable);
                        ObjTestResults.UpdateTestDesc($"This test case is not applicable for DP_Capability - {DP_Capability.DeclaredName()} ");
                    }
                }
                else
                {
                    ObjTestResults.UpdateTestResult(TestResult.NotApplicable);
                    ObjTestResults.UpdateTestDesc($"This test case is not applicable for DP_Alt_Mode_Device_Type - {DPAltModeDeviceType.DeclaredName()} ");
                }
            }
            catch (Exception Exp)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(Exp);
            }
            return ret;
        }

        /// <summary>
        /// Delegates to the base Configure; an exception is logged and returned as false.
        /// </summary>
        public override bool Configure()
        {
            bool ret = false;
            try
            {
                ret = base.Configure();
            }
            catch (Exception Exp)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(Exp);
            }
            return ret;
        }

        /// <summary>
        /// Exceptions are logged, and the result built so far is still returned, so modes that
        /// completed before the exception stay in the report.
        /// </summary>
        public override PDTestResult Validate()
        {
            PDTestResult valTestResult = new PDTestResult(GetType().Name);
            try
            {
                base.Validate();

                Dictionary<int, PDModeDetails> SupportedPDModes = ObjValHelp.m_SupportedPDModes_Details.DictPDModeIndex;
                // Iterates by position 0..Count-1; this position also picks the Discover Mode
                // parameters below.
                for (int iPd3ModeOccur = 0; iPd3ModeOccur < SupportedPDModes.Count; iPd3ModeOccur++)
                {
                    PDTestResult valTestResultPerPD3 = new PDTestResult("PD3 Mode");

                    List<AtomicMessageSequence> UUT_AMSList = ObjTstrUtil.StrmServ.GetAMSList_PortA;
                    List<PDMessage> UUT_TotalMsglist_Message = ObjTstrUtil.StrmServ.ObjCClinestreamer_PortA.TotalmsgList;

                    // All sub-results are created before the chain, so every one of them appears
                    // in the report even when an earlier gate stops the chain.
                    PDTestResult valTVBUSOn_tFirstSourceCap = new PDTestResult($"tVBUSOn and tFirstSourceCap check");
                    PDTestResult sop1_DiscID_ValTestResult = new PDTestResult($"{MsgType.Source_Capabilities.DeclaredName()} message is received from the {OriginType.UUT.DeclaredName()} before the {SOP_TYPE.SOP_.DeclaredName()} {VDM_CMD.DisCoverID.DeclaredName()} check");
                    PDTestResult UUT_PDC_ValTestResult = new PDTestResult("Explicit PD Contract check");

                    PDTestResult valTestResultSOP1_DiscCheck = new PDTestResult($"{SOP_TYPE.SOP_.DeclaredName()} {VDM_CMD.DisCoverID.DeclaredName()} Header and  Passive Cable VDO check");
                    PDTestResult valDisIDSOP = new PDTestResult($"{SOP_TYPE.SOP.DeclaredName()} {VDM_CMD.DisCoverID.DeclaredName()} check");
                    PDTestResult valDisSVIDSOP1 = new PDTestResult($"{SOP_TYPE.SOP_.DeclaredName()} {VDM_CMD.DisCoverSVID.DeclaredName()} check");
                    PDTestResult valDisModeSOP1 = new PDTestResult($"{SOP_TYPE.SOP_.DeclaredName()} {VDM_CMD.DisCoverMode.DeclaredName()} check");
                    PDTestResult valDisSVIDSOP = new PDTestResult($"{SOP_TYPE.SOP.DeclaredName()} {VDM_CMD.DisCoverSVID.DeclaredName()} check");
                    PDTestResult valDisModeSOP = new PDTestResult($"{SOP_TYPE.SOP.DeclaredName()} {VDM_CMD.DisCoverMode.DeclaredName()} check");
                    PDTestResult valEnterModeSOP = new PDTestResult($"{SOP_TYPE.SOP.DeclaredName()} {VDM_CMD.EnterMode.DeclaredName()} check");
                    PDTestResult valDPStatusSOP = new PDTestResult($"{SOP_TYPE.SOP.DeclaredName()} {VDM_CMD.DisplayPortStatus.DeclaredName()} check");
                    PDTestResult valDPConfigurationSOP = new PDTestResult($"{SOP_TYPE.SOP.DeclaredName()} {VDM_CMD.DisplayPortConfiguration.DeclaredName()} check");

                    int iSt_AmsList = -1;
                    int iSp_AmsList = -1;
                    int iOccurance = 0;

                    //USP_Source AMSList indice
                    ObjValHelp.m_SupportedPDModes_Details.GetAMSStSpInd(iPd3ModeOccur, out iSt_AmsList, out iSp_AmsList, UUT_AMSList);

                    //USC_SourceCapability MsgList thresholds [iSt_Messagelist, iSp_Messagelist]
                    int iSt_MessageList, iSp_MessageList;
                    ObjValHelp.m_SupportedPDModes_Details.GetAssertionPacketStSpInd(iPd3ModeOccur, out iSt_MessageList, out iSp_MessageList, UUT_TotalMsglist_Message);

                    // validate tVBUSOn_tFirstSourceCap  
                    if (ObjValHelp.Validate_tVBUSON_tFirstSourceCap(valTVBUSOn_tFirstSourceCap, UUT_TotalMsglist_Message, iSt_MessageList, iSp_MessageList))
                    {
                        // The SOP' Discover ID ordering check is recorded but does not gate the
                        // steps that follow.
                        ObjValHelp.ValidateDFPUUTSop1DiscIdAms(sop1_DiscID_ValTestResult, UUT_TotalMsglist_Message, iSt_AmsList, iSp_AmsList, iOccurance, iSt_MessageList, iSp_MessageList);

                        CurrentIterationDetails objCurentIterationDetail = new CurrentIterationDetails(UUT_TotalMsglist_Message, iSt_MessageList, iSp_MessageList,
                                                                                                        UUT_AMSList, iSt_AmsList, iSp_AmsList);

                        // The explicit contract must be established before any alternate-mode
                        // message search begins.
                        if (ObjValHelp.Initial_UUT_PDC_Check(UUT_PDC_ValTestResult, iOccurance, objCurentIterationDetail.iStAmsList, objCurentIterationDetail.iSPAmsList, out AtomicMessageSequence contractAmsSeq))
                        {
                            //Tester Disc Id AMS
                            PDMessage TesterDeIdPDMsg = null;
                            AtomicMessageSequence TesterDiscIDAmsSeq = null;

                            // Requires the Discover ID ACK on SOP'. Its sequence provides both the
                            // message the DPAM version is parsed from and the point the
                            // Configuration search later restarts from.
                            if (ObjValHelp.Validate_Alt_Mode_Sequence(valDisIDSOP, UUT_TotalMsglist_Message, iOccurance, objCurentIterationDetail.iStAmsList, objCurentIterationDetail.iSPAmsList,
                                                                  AMSName.Get_Discover_ID_SOP_prime, VDM_CMD.DisCoverID, VDM_CMD_Type.ACK, ref TesterDeIdPDMsg, ref TesterDiscIDAmsSeq))
                            {
                                //Check if DP V1.0 or V2 for testing
                                int contractElementIndex = TesterDiscIDAmsSeq.ExpAMS.AmsElement[0].ObtainedPDMsgIndex;
                                // The message is taken through the first AMS element's matched
                                // index, so that element must have matched a message for the
                                // lookup to succeed.
                                PDMessage testerDiscIdPDMsg = UUT_TotalMsglist_Message[contractElementIndex];

                                bool isParsed;
                                SOPP_DPAM_Version sopp_DP_AM_Verion;
                                // validate the Alt mode version for receptacle (Active)
                                sopp_DP_AM_Verion = ObjValHelp.Get_DPAM_Version_from_DiscoverID_SVID(testerDiscIdPDMsg, valDisIDSOP, out isParsed);

                                // If the version could not be parsed from the Discover ID message,
                                // nothing after this point runs for the mode.
                                if (isParsed)
                                {
                                    AtomicMessageSequence capableDiscIDAmsSeq;
                                    if (ObjValHelp.Validate_UUT_DiscSVID_Resp_SOP(valDisSVIDSOP, iOccurance, objCurentIterationDetail, out capableDiscIDAmsSeq))
                                    {
                                        // Discover Mode parameters depend on the mode position:
                                        // position 0 gives (28, 0), position 1 gives (28, 1),
                                        // position 2 gives (20, 0), and any later position falls
                                        // back to (28, 0).
                                        int UUT_cmd = 28;
                                        int UUT_Count = 0;
                                        if (iPd3ModeOccur == 1)
                                        {
                                            UUT_Count = 1;
                                        }
                                        if (iPd3ModeOccur == 2)
                                        {
                                            UUT_cmd = 20;
                                        }

                                        AtomicMessageSequence capableDiscModeAmsSeq;
                                        // The parsed version is passed as its integer value
                                        // together with the UUT_cmd value chosen above.
                                        if (ObjValHelp.ValidatePinAssignmentDiscModeAMS(valDisModeSOP,
                                                                                         iOccurance, objCurentIterationDetail,
                                                                                         capableDiscIDAmsSeq, 1, 0, UUT_cmd, (int)sopp_DP_AM_Verion,
                                                                                         out capableDiscModeAmsSeq, 1, true))
                                        {
                                            AtomicMessageSequence enterModeMessageSeq;
                                            if (ValidateEnterModeAMS(valEnterModeSOP, iOccurance, objCurentIterationDetail, TesterDiscIDAmsSeq,
                                                                    out enterModeMessageSeq))
                                            {
                                                AtomicMessageSequence DPStatusAmsSeq;
                                                // UUT_Count from above and the HPD check kind are
                                                // passed to the Status check, which also begins at
                                                // the Enter Mode sequence.
                                                if (ObjValHelp.ValidatePinAssignmentDPStatusAMS(valDPStatusSOP, iOccurance, objCurentIterationDetail, (int)AckOrHPDCheck.HPD,
                                                                                      UUT_Count, enterModeMessageSeq, out DPStatusAmsSeq))
                                                {
                                                    //Updating PD TestCase State Machine of UUT
                                                    objCurentIterationDetail.iStAmsList = TesterDiscIDAmsSeq.AmsIndex;

                                                    // The start index was just rewound to the tester's
                                                    // Discover ID AMS, so the Configuration search
                                                    // covers everything after it. Version 1 validates
                                                    // with no cable message. Version 2 first needs a
                                                    // Discover Mode response to use as the cable
                                                    // message. Any other parsed version is reported as
                                                    // NA.
                                                    if (sopp_DP_AM_Verion == SOPP_DPAM_Version.DP_AM_version_1)
                                                    {
                                                        ObjValHelp.ValidateDp_Configuration(valDPConfigurationSOP, iOccurance, objCurentIterationDetail, sopp_DP_AM_Verion, null, null);
                                                    }
                                                    else if (sopp_DP_AM_Verion == SOPP_DPAM_Version.DP_AM_version_2)
                                                    {
                                                        PDMessage activeCablepdMsg = null;
                                                        if (ObjValHelp.GetDiscover_Mode_Response(valDPConfigurationSOP, iOccurance, objCurentIterationDetail, ref activeCablepdMsg))
                                                        {
                                                            ObjValHelp.ValidateDp_Configuration(valDPConfigurationSOP, iOccurance, objCurentIterationDetail, sopp_DP_AM_Verion, activeCablepdMsg, null);
                                                        }
                                                    }
                                                    else
                                                    {
                                                        valDPConfigurationSOP.UpdateTestResult(TestResult.NA);
                                                        valDPConfigurationSOP.UpdateTestDesc($"Invalid DPAM Version - {sopp_DP_AM_Verion.DeclaredName()} ");
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }

                    // Sub-results are attached in this order for every mode, whether or not a
                    // check ran, so reports of different modes line up.
                    ObjValHelp.AddTestResult(valTestResultPerPD3, valTVBUSOn_tFirstSourceCap);
                    ObjValHelp.AddTestResult(valTestResultPerPD3, sop1_DiscID_ValTestResult);
                    ObjValHelp.AddTestResult(valTestResultPerPD3, UUT_PDC_ValTestResult);
                    ObjValHelp.AddTestResult(valTestResultPerPD3, valTestResultSOP1_DiscCheck);
                    ObjValHelp.AddTestResult(valTestResultPerPD3, valDisIDSOP);
                    ObjValHelp.AddTestResult(valTestResultPerPD3, valDisSVIDSOP1);
                    ObjValHelp.AddTestResult(valTestResultPerPD3, valDisModeSOP1);
                    ObjValHelp.AddTestResult(valTestResultPerPD3, valDisSVIDSOP);
                    ObjValHelp.AddTestResult(valTestResultPerPD3, valDisModeSOP);
                    ObjValHelp.AddTestResult(valTestResultPerPD3, valEnterModeSOP);
                    ObjValHelp.AddTestResult(valTestResultPerPD3, valDPStatusSOP);
                    ObjValHelp.AddTestResult(valTestResultPerPD3, valDPConfigurationSOP);

                    valTestResult.AddTest(valTestResultPerPD3);
                }
            }
            catch (Exception Exp)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(Exp);
            }
            return valTestResult;
        }

        /// <summary>
        /// Looks for the Enter Mode ACK from the current iStAmsList to the range end. When it is
        /// found, the tAME timeout is checked between the first matched messages of the Discover ID
        /// sequence and the Enter Mode sequence. The return value reflects only whether the Enter
        /// Mode sequence validated; the timeout result goes into the sub-result alone.
        /// </summary>
        private bool ValidateEnterModeAMS(PDTestResult valEnterModeSOP, int iOccurance, CurrentIterationDetails objCurentIterationDetail,
                                            AtomicMessageSequence discIdAmsSeq, out AtomicMessageSequence enterModeAmsSeq)
        {
            bool ret = false;
            enterModeAmsSeq = null;
            try
            {
                PDMessage enterModePdMsgReceived = null;
                ret = ObjValHelp.Validate_Alt_Mode_Sequence(valEnterModeSOP, objCurentIterationDetail.msgList, iOccurance, objCurentIterationDetail.iStAmsList,
                                                    objCurentIterationDetail.iSPAmsList, AMSName.Enter_Mode, VDM_CMD.EnterMode, VDM_CMD_Type.ACK,
                                                    ref enterModePdMsgReceived, ref enterModeAmsSeq);

                if (ret)
                {
                    // Both lookups use the first element's matched index, so discIdAmsSeq must be
                    // the already validated Discover ID sequence.
                    PDMessage discIdMessage = objCurentIterationDetail.msgList[discIdAmsSeq.ExpAMS.AmsElement[0].ObtainedPDMsgIndex];
                    PDMessage enterModeMessage = objCurentIterationDetail.msgList[enterModeAmsSeq.ExpAMS.AmsElement[0].ObtainedPDMsgIndex];

                    ObjValHelp.T_AMETimeout_Validation(valEnterModeSOP, discIdMessage, enterModeMessage);
                }
            }
            catch (Exception Exp)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(Exp);
            }
            return ret;
        }

    }
}
