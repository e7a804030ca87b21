/*
 * Base class for DisplayPort alternate-mode test cases, which runs a test on the PD controller and
 * then maps the captured traffic onto per-mode index windows. PreConfigure sets the sampling
 * ratio, the ADC channel order, the swap responses, the spec revisions and four fresh message
 * groups. Configure turns off tester communication, turns the test-case enum into a numeric test
 * index and runs the controller test. It then appends the controller's data buffer to the
 * consolidated message group that PreConfigure created, so Configure depends on PreConfigure
 * having run first. Validate reads the captured packets unless validation is offline, builds the
 * Atomic Message Sequence (AMS) list and fills start and stop indices for each
 * Configure_Mode_Assert message and each Mode_Assertment_Mismatch message.
 */
using System;
using System.Collections.Generic;

using System.Reflection;
using System.Linq;
using System.Diagnostics;

using AppFrameWork;

using SelvaDex;
using BeltaRex;
using NorveVo;
using NorveVo.AMS_validation;
using TestCaseHelper;
using USB_PDModule.USBPD_Rev2;

namespace USB_PDModule.DisplayPortTests.DP_Alt_Mode_Factory
{
    /// <summary>
    /// Abstract test case that shares its setup, execution and validation steps with concrete
    /// DisplayPort alternate-mode tests, working through the tester utility, the validation helper
    /// and the PD controller that TestCase holds.
    /// </summary>
    abstract class DPAltModeTestCases : TestCase
    {
        public int VCONNLoadIndex = 2;

        #region Constructors with args
        /// <summary>
        /// Passes every argument to TestCase unchanged and adds no state of its own.
        /// </summary>
        public DPAltModeTestCases(
            TestCaseDetails objTestCaseDetails,
            USBPDConfigHelper ObjTstrUtil,
            PDValidationHelper objValHelper,
            PD_TesterCommCfg objCommonConfig)
            : base(objTestCaseDetails, ObjTstrUtil, objValHelper, objCommonConfig)
        {

        }
        #endregion
 
        #region Override Methods
        /// <summary>
        /// Sets the class's own defaults before base.PreConfigure runs, and returns the base result
        /// as this method's result.
        /// </summary>
        public override bool PreConfigure()
        {            
            // ModuleHelper.SetSamplingRatio(100) is cast to int and stored as the default ratio;
            // the next line copies the same value into the streamer requisites so both hold one
            // ratio.
            ObjTstrUtil.DEFAULT_SUB_SAMPLING_RATIO = (int)ModuleHelper.SetSamplingRatio(100);
            ObjTstrUtil.m_Stmr_Requisites.SubSamplingRatio = ObjTstrUtil.DEFAULT_SUB_SAMPLING_RATIO;
            SetDefault_ADC_Configuration();
            Set_Default_Values();
            return base.PreConfigure();
        }

        /// <summary>
        /// Returns true only when the controller test runs and its buffer is queued; any exception
        /// is logged and leaves the result false.
        /// </summary>
        public override bool Configure()
        {
            bool blRetVal = false;

            try
            {
                // Tester communication stays off while the controller runs the test; Validate
                // turns it back on only after the packets are read on the online path.
                ObjTstrUtil.m_objPDCtrl.IsTesterCommEn = false;
                // This message config has transmit and receive disabled on SOP and serves only as
                // a carrier for the controller's data buffer, which is added to it below.
                FwMsgCfg teststruct = new FwMsgCfg(txEn: false, rxEn: false,
                                                   sop: SOP_TYPE.SOP);                

                // Default index is the enum's integer value minus 355, so an enum valued 360 gives
                // 5. The switch below overrides this for each listed case, and enums not listed
                // keep the default.
                int testIndex = (int)ObjTestCaseDetails.TestCaseEnum - 355;
                switch (ObjTestCaseDetails.TestCaseEnum)
                {
                    case ComplianceTestEnum.DP_Full_NoReg_SinkPinAssignment:
                        testIndex = 13;
                        break;                    
                    case ComplianceTestEnum.DP_Full_NoReg_AfterPD3Ctrl_VDM_Content:
                        testIndex = 16;
                        break;
                    case ComplianceTestEnum.DP_Full_NoReg_After_Recon_Norsponse:
                        testIndex = 17;
                        break;
                    case ComplianceTestEnum.DP_Full_NoReg_Before_Recon_NOMsg:
                        testIndex = 18;
                        break;
                    case ComplianceTestEnum.DP_Full_NoReg_Before_PD_Recon_UFPHF:
                        testIndex = 19;
                        break;
                    case ComplianceTestEnum.DP_Full_Reg_After_PD_Recon_UFPHF:
                        testIndex = 20;
                        break;
                    case ComplianceTestEnum.DP_Full_NoReg_After_1st_Recon_RSP_within_tDiscoverID_Expiration:
                        testIndex = 21;
                        break;
                    case ComplianceTestEnum.DP_Full_NoReg_After_Recon_AfterDiscIDptp:
                        testIndex = 22;
                        break;
                    case ComplianceTestEnum.DP_Full_NoReg_After_Recon_Snk_3Retries:
                        testIndex = 23;
                        break;
                    case ComplianceTestEnum.DP_Full_NoReg_After_1stRecon_Snk_MaxTime3Retries:
                        testIndex = 24;
                        break;
                    case ComplianceTestEnum.DP_Pre_After_PR_Recon_UFPHD:                        
                        testIndex = 40;
                        break;
                    case ComplianceTestEnum.DP_Pre_Before_CableDiscovery_Tx_DiscoverID:
                        testIndex = 37;
                        break;
                    case ComplianceTestEnum.DP_Full_Reg_Core_Sink_pin_Assignment:
                        testIndex = 14;
                        break;
                    case ComplianceTestEnum.DP_Pre_After_InitPDContract_Recon_UFPHD:
                        testIndex = 38;
                        break;
                    case ComplianceTestEnum.DP_Pre_After_InitPDContract_Recon_UFPHD_VdmTimeOut:
                        testIndex = 39;
                        break;
                    case ComplianceTestEnum.DP_Pre_AfterPR_Swap_UFPHD_VdmTimeOut:
                        testIndex = 41;
                        break;
                    case ComplianceTestEnum.DP_Pre_AfterPD_Recon_UFP_Norsponse:
                        testIndex = 42;
                        break;
                    case ComplianceTestEnum.DP_Pre_Disable_DP_in_Bat_Mode:
                        testIndex = 43;
                        break;
                    case ComplianceTestEnum.DP_Pre_Disable_TBT_in_Bat_Mode:
                        testIndex = 44;
                        break;
                    case ComplianceTestEnum.DP_Pre_After_PR_Recon_UFPHD_Norsponse:
                        testIndex = 45;
                        break;                       
                    case ComplianceTestEnum.DP_Full_Reg_Before_PD_Recon_NOMsg:
                        testIndex = 6;                      
                        break;
                    case ComplianceTestEnum.DP_Full_Reg_PD2_CablDiscIdentity:
                        testIndex = 7;                        
                        break;
                    case ComplianceTestEnum.DP_Full_Reg_PD3_CablDiscIdentity:
                        testIndex = 10;                        
                        break;
                    case ComplianceTestEnum.DP_Full_Reg_AfterPD2Ctrl_VDM_Content:
                        testIndex = 11;
                        break;
                    case ComplianceTestEnum.DP_Full_Reg_AfterPD3Ctrl_UFPReconRsp:
                        testIndex = 12;
                        break;

                    case ComplianceTestEnum.DP_Full_NoReg_SourcePinAssignment:
                        testIndex = 15;
                        break;
                    case ComplianceTestEnum.DP_Full_Reg_After_1st_Recon_RSP_within_tDiscoverID_Expiration_SOP1:
                        testIndex = 25;
                        break;
                    case ComplianceTestEnum.DP_Full_Reg_After_Recon_AfterDiscIDptp_BYSOP1:
                        testIndex = 26;
                        break;
                    case ComplianceTestEnum.DP_Full_Reg_After_Recon_Snk_3Retries_SOP1:
                        testIndex = 27;
                        break;
                    case ComplianceTestEnum.DP_Full_Reg_After_1stRecon_Snk_MaxTime3Retries_SOP1:
                        testIndex = 28;
                        break;
                    case ComplianceTestEnum.DP_Full_Reg_After_PD_Recon_UFPHF_SOP1:
                        testIndex = 29;
                        break;
                    case ComplianceTestEnum.DP_Full_Reg_After_PD_Recon_Nsp_UFPHF_SOP1:
                        testIndex = 30;
                        break;
                    case ComplianceTestEnum.DP_Full_Reg_Before_PD_Recon_No_UFPHF_SOP1:
                        testIndex = 31;
                        break;
                    case ComplianceTestEnum.DP_Full_Reg_After_PR_Recon_UFPHF_SOP1:
                        testIndex = 32;
                        break;
                    case ComplianceTestEnum.DP_Full_Reg_Before_CablrDiscvry_Tx_DiscIDSOP1:
                        testIndex = 33;
                        break;
                    case ComplianceTestEnum.DP_Full_Reg_After_InitPDContrct_RecnUFPHF_SOP1:
                        testIndex = 34;
                        break;
                    case ComplianceTestEnum.DP_Full_NoReg_After_PR_Recon_UFPHF_SOP1:
                        testIndex = 35;
                        break;
                    case ComplianceTestEnum.DP_Full_Reg_After_PD_Recon_BAAssert_SOP1:
                        testIndex = 36;
                        break;
                    case ComplianceTestEnum.DP_Pre_Disable_USBLane_Xled_2ndDFP:
                        testIndex = 46;
                        break;
                    case ComplianceTestEnum.DP_Pre_Tier1_DFP_Info:
                        testIndex = 49;
                        break;
                    case ComplianceTestEnum.DP_Pre_Response_DFP_Status_NoError:
                        testIndex = 50;
                        break;
                    case ComplianceTestEnum.DP_Pre_AfterDFPEnterMode_MisMatchAssert_NoResponse:
                        testIndex = 51;
                        break;
                    case ComplianceTestEnum.DP_Pre_Disable_USBLane_Xled_3rdDFP:
                        testIndex = 47;
                        break;
                    case ComplianceTestEnum.DP_Pre_Tier1_DFP_Capabilities:
                        testIndex = 48;
                        break;
                    case ComplianceTestEnum.DP_Pre_Core_DFP_After_PD3Ctrl_StatusExch:
                        testIndex = 52;
                        break;
                    case ComplianceTestEnum.DP_Pre_Before_CablDiscov_SOP_DiscvrID:
                        testIndex = 53;
                        break;
                    case ComplianceTestEnum.DP_Pre_After_InitPDContrct_SOP_RecnUFPDD_VdmRspTimOut:
                        testIndex = 54;
                        break;
                    case ComplianceTestEnum.DP_Pre_AfterInitPDC_SOP_RecnUFPDD_RspWitin_tDiscvrIDExp:
                        testIndex = 55;
                        break;
                    case ComplianceTestEnum.DP_Pre_AfterRecon_SOP_RecnUFPDD_Norsponse:
                        testIndex = 56;
                        break;
                    case ComplianceTestEnum.DP_Pre_AfterPDR_SOP_RecnUFPDD_RspWithin_tDiscvrIDExp:
                        testIndex = 57;
                        break;
                    case ComplianceTestEnum.DP_Pre_AfterRecon_SOP_AfterDiscIDptp:
                        testIndex = 58;
                        break;
                    case ComplianceTestEnum.DP_Pre_AfterRecon_SOP_3Retries:
                        testIndex = 59;
                        break;
                }

                // Runs the alternate-mode test with the chosen index, with validateCfgAsserted set
                // to true, and also passes the original enum to the controller.
                ObjTstrUtil.m_objPDCtrl.Execute_DP_Alt_Mode_Test(
                    TestIndex: testIndex,
                    validateCfgAsserted: true,
                    ObjTestCaseDetails.TestCaseEnum);

                // Reads m_databuffer_PDC only after Execute_DP_Alt_Mode_Test returns, so the
                // payload holds whatever the controller left in that buffer after this test.
                teststruct.MsgHdrPld.AddRange(ObjTstrUtil.m_objPDCtrl.m_databuffer_PDC);

                // MessageGroup_Consolidated is created fresh in Set_Default_Values; if
                // PreConfigure has not run, this line throws, the exception is caught and
                // Configure returns false.
                this.ObjTstrUtil.MessageGroup_Consolidated.msgList.Add(teststruct);                
                blRetVal = true;
            }
            catch (Exception ex)
            {
                // Logs the exception under the current method's name instead of rethrowing it, so
                // the caller sees only the false return value.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.ErrorConditionsAndFlow, MethodBase.GetCurrentMethod().Name, ex);
            }

            return blRetVal;
        }

        /// <summary>
        /// Reads the captured traffic, builds the AMS list, publishes it and derives the per-mode
        /// index windows from it; exceptions are logged rather than thrown.
        /// </summary>
        public override PDTestResult Validate()
        {
            string execution_Start = "";
            string execution_Stop = "";
            string ValiStart = DateTime.Now.ToString("HH:mm:ss");

            PDTestResult objTestResults = null;

            try
            {
                // Packet reading and re-enabling tester communication happen only for live runs;
                // offline validation skips to the wait and AMS generation.
                if (!this.ObjValHelp.IsOffLineValidation)
                {
                    execution_Start = DateTime.Now.ToString("HH:mm:ss");

                    /*Packet Read Method will ensure that all packets are read*/
                    FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.DebugLogging,
                        FWAppObj.FWHost.GetCurrentDateAndTime() + " - Start : Read_All_Packets_Dynamic_Delay",
                        DebLogIdentifier.StackTrace);

                    // With the defaults from Set_Default_Values, the read timeout is
                    // MaxPktWaitTimeOut = 120 and the gap allowed between packets is
                    // PacketReadWaitTimer_Sec × 4 = 5 × 4 = 20 seconds.
                    ObjValHelp.Read_All_Packets_Dynamic_Delay(
                        dataReadingTimeoutInMs: ObjTstrUtil.MaxPktWaitTimeOut,
                        timeWaitForNextPktInSec: this.ObjTstrUtil.PacketReadWaitTimer_Sec * 4);

                    FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.DebugLogging,
                        FWAppObj.FWHost.GetCurrentDateAndTime() + " - Stop : Read_All_Packets_Dynamic_Delay",
                        DebLogIdentifier.StackTrace);

                    // Turns tester communication back on now that packet capture has finished,
                    // undoing the switch-off in Configure.
                    ObjTstrUtil.m_objPDCtrl.IsTesterCommEn = true;

                    execution_Stop = DateTime.Now.ToString("HH:mm:ss");
                }

                // A fixed wait of 10000 runs on both the online and offline paths before the AMS
                // list is generated.
                FWAppObj.FWHost.WaitFor(10000);

                List<AtomicMessageSequence> AMSList_new = new List<AtomicMessageSequence>();
                // Builds and validates the AMS list from the captured messages, passing the
                // inherited ObjTestResults and null.
                AMSList_new = ObjValHelp.Generate_And_ValidateAMS(ObjTestResults, null);

                // Publishes the new AMS list as port A's list; the initial power-negotiation check
                // below reads it back from this same property.
                ObjTstrUtil.StrmServ.GetAMSList_PortA = AMSList_new;
                ConfiguredPacketDetails packetDet = ObjValHelp.m_SupportedPDModes_Details;
                // Must run after AMS generation, because it looks up AMS entries by message index
                // to fill the mode windows.
                NewUpdate_RTAMSInfoToConfigurePDMode(packetDet, ObjTestCaseDetails);
                ObjValHelp.initial_PowerNegotiation = ObjValHelp.GetInitialPowerNegotiationStatus(ObjTstrUtil.StrmServ.GetAMSList_PortA);
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.ErrorConditionsAndFlow, MethodBase.GetCurrentMethod().Name, ex);
            }

            return objTestResults;
        }

        #endregion

        #region private methods
        /// <summary>
        /// Builds a low-speed ADC configuration from six channels in a fixed order and replaces the
        /// streamer's ADC configuration with it.
        /// </summary>
        private void SetDefault_ADC_Configuration()
        {
            try
            {
                LSADC_Configuration newADCCfg = new LSADC_Configuration();

                List<LSADC_Channel> lstConfigurationOrder = new List<LSADC_Channel>();
                lstConfigurationOrder.Add(LSADC_Channel.ADC_D_P);
                lstConfigurationOrder.Add(LSADC_Channel.ADC_D_M);
                lstConfigurationOrder.Add(LSADC_Channel.ADC_VFLDTF);
                lstConfigurationOrder.Add(LSADC_Channel.ADC_VIN);
                lstConfigurationOrder.Add(LSADC_Channel.ADC_CC2);
                lstConfigurationOrder.Add(LSADC_Channel.ADC_CC1);
                // The list is filled in order D+, D-, VFLDTF, VIN, CC2, CC1 and handed over as a
                // single list, so changing the Add order changes the configured channel order.
                newADCCfg.AddChannelConfiguration(lstConfigurationOrder);

                // Assigned only after every channel has been added; if an exception is thrown
                // earlier, the existing configuration stays in place and the exception is only
                // logged.
                ObjTstrUtil.m_Stmr_Requisites.m_LsadcCfg = newADCCfg;
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
        }

        /// <summary>
        /// Resets the tester utility to the values this test family expects: swaps are accepted, PD
        /// revision 3.0 and VDM version 2.0 are used, and the merged-PD flag is set.
        /// </summary>
        private void Set_Default_Values()
        {
            try
            {
                // Accepting DR, VCONN and PR swaps here sets the responses that
                // ConfigureDefaultProperties later sends to the controller.
                ObjTstrUtil.m_DR_Swap_Resp = DR_SWAP_ENUM.DR_SWAP_ACCEPT;
                ObjTstrUtil.m_VconnSwapResp = VCONN_SWAP_ENUM.VCONN_SWAP_ACCEPT;
                ObjTstrUtil.m_PR_Swap_Resp = PR_SWAP_ENUM.PR_SWAP_ACCEPT;
                ObjTstrUtil.PdSpecRev = PD_Spec_Revision.PD_SPEC_REV_3;
                ObjTstrUtil.VdmVersion = VDM_VERSION.VERSION_2_0;
                // Static flag on PDClassFactory, so setting it here affects every user of that
                // factory, not only this test.
                PDClassFactory.bIsPD_Merged_Active = true;
                ObjTstrUtil.m_iDualRolePower = 0;

                // Each of the four message groups is replaced with a new DefaultCustom group,
                // which discards messages queued by an earlier test before Configure appends to
                // the consolidated group.
                ObjTstrUtil.MessageGroup_AfterPDC = new FwMsgGrp();

                ObjTstrUtil.MessageGroup_AfterPDC.cfgType = FwMsgCfgType.DefaultCustom;

                ObjTstrUtil.MessageGroup_Consolidated = new FwMsgGrp();

                ObjTstrUtil.MessageGroup_Consolidated.cfgType = FwMsgCfgType.DefaultCustom;

                ObjTstrUtil.MessageGroup_Before_BU = new FwMsgGrp();

                ObjTstrUtil.MessageGroup_Before_BU.cfgType = FwMsgCfgType.DefaultCustom;

                ObjTstrUtil.MessageGroup_BU = new FwMsgGrp();

                ObjTstrUtil.MessageGroup_BU.cfgType = FwMsgCfgType.DefaultCustom;
                // PacketReadWaitTimer_Sec is assigned twice in this method; the later value of 5
                // is the one in effect when Validate multiplies it by 4.
                ObjTstrUtil.PacketReadWaitTimer_Sec = 10;
                ObjTstrUtil.RespondCaps_GetSrcCap = false;
                ObjTstrUtil.RespondCaps_GetSnkCap = false;

                // Read timeout used by Validate's packet read.
                ObjTstrUtil.MaxPktWaitTimeOut = 120;
                ObjTstrUtil.PacketReadWaitTimer_Sec = 5;
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
        }

        /// <summary>
        /// Public helper that pushes the default role, revision and swap settings to the
        /// controller; the swap responses it sends come from the fields set in Set_Default_Values.
        /// </summary>
        public void ConfigureDefaultProperties()
        {
            try
            {
                ObjTstrUtil.m_objPDCtrl.IsTesterCommEn = true;
                // Cables other than C-to-C mode 4, C-to-C mode 5, TBT3 standard and TBT3 active
                // select the PD3 low- or high-bandwidth root-hub-and-source configuration; those
                // four cables select the PD2 variant.
                if (ModuleHelper.TestCable_P1 != TestCable.C_TO_C_CABLE_MODE4 &&
                   ModuleHelper.TestCable_P1 != TestCable.C_TO_C_CABLE_MODE5 &&
                   ModuleHelper.TestCable_P1 != TestCable.TBT3_STANDARD_CABLE &&
                   ModuleHelper.TestCable_P1 != TestCable.TBT3_ACTIVE_CABLE)
                {
                    ObjTstrUtil.m_objPDCtrl.SetControllerConfiguration(
                        ControllerConfigEnum.CFG_ROOTHUB_AND_SRC_PD3_LOW_OR_HIGH_BW);
                }
                else
                {
                    ObjTstrUtil.m_objPDCtrl.SetControllerConfiguration(
                        ControllerConfigEnum.CFG_ROOTHUB_AND_SRC_PD2);
                }
                // Sets message revision 2 and VDM revision 1 on the controller, both with the flag
                // true, before any swap response is sent.
                ObjTstrUtil.m_objPDCtrl.SetTesterMsgRevNum(2, true);
                ObjTstrUtil.m_objPDCtrl.SetVDMRevNum(1, true);
                ObjTstrUtil.m_objPDCtrl.SendDRSwap(ObjTstrUtil.m_DR_Swap_Resp);
                ObjTstrUtil.m_objPDCtrl.SendPRSwap(ObjTstrUtil.m_PR_Swap_Resp);
                ObjTstrUtil.m_objPDCtrl.SendVCONNSwap(ObjTstrUtil.m_VconnSwapResp);
                // A second SetControllerConfiguration call made after the swap settings, applying
                // the cable VPD characterization configuration.
                ObjTstrUtil.m_objPDCtrl.SetControllerConfiguration(ControllerConfigEnum.CFG_PD2_CABLE_VPD_CHARACTERIZATION);
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
        }


        /// <summary>
        /// Fills each PD mode entry with message and AMS index windows around each
        /// Configure_Mode_Assert message and each Mode_Assertment_Mismatch message; a null
        /// packetDet leaves everything unchanged.
        /// </summary>
        private void NewUpdate_RTAMSInfoToConfigurePDMode(ConfiguredPacketDetails packetDet, TestCaseDetails objTestCaseDetails)
        {
            try
            {
                if (packetDet == null)
                    return;

                DataStreamService dataStrmServ = ObjValHelp.DataStrmService;
                List<PDMessage> totalmsgList = dataStrmServ.ObjCClinestreamer_PortA.TotalmsgList;
                List<AtomicMessageSequence> totAMSList = dataStrmServ.GetAMSList_PortA;

                // Both filters run over the whole port A message list; a filter that finds nothing
                // gives an empty list, so its loop below does nothing.
                List<PDMessage> VENMsgCol = totalmsgList.FindAll(x => x.msgTypeSec == MsgTypeSec.Configure_Mode_Assert_Message) ?? new List<PDMessage>();

                List<PDMessage> VENMsgCol1 = totalmsgList.FindAll(x => x.msgTypeSec == MsgTypeSec.Mode_Assertment_Mismatch) ?? new List<PDMessage>();

                // Appends one new PDModeDetails per assert message to whatever entries packetDet
                // already holds, so the dictionary has at least as many entries as there are
                // asserts.
                for (int i = 0; i < VENMsgCol.Count; i++)
                {
                    packetDet.AddElementToDictionary(new PDModeDetails());
                }

                // The inner loop starts at iUpDict = iCfgAssrt and always ends with break, so
                // assert i updates only dictionary entry i.
                for (int iCfgAssrt = 0; iCfgAssrt < VENMsgCol.Count; iCfgAssrt++)
                {
                    for (int iUpDict = iCfgAssrt; iUpDict < packetDet.DictPDModeIndex.Count; iUpDict++)
                    {
                            // Message window for an assert runs from its global index to one
                            // before the next assert's global index, or to totalmsgList.Count − 1
                            // for the last one. With asserts at 10 and 40 in 100 messages, entry 0
                            // gets 10..39 and entry 1 gets 40..99.
                            packetDet.DictPDModeIndex[iUpDict].GlobalStInd_CfgAsserMsg = VENMsgCol[iCfgAssrt].ActualGlobalIndex;
                            if (VENMsgCol.Count > 1 && iCfgAssrt + 1 < VENMsgCol.Count)
                            {
                                packetDet.DictPDModeIndex[iUpDict].GlobalSpInd__CfgAsserMsg = VENMsgCol[iCfgAssrt + 1].ActualGlobalIndex - 1;
                            }
                            else
                            {
                                packetDet.DictPDModeIndex[iUpDict].GlobalSpInd__CfgAsserMsg = totalmsgList.Count - 1;
                            }
                        // Finds the first message after the assert, bounded by the next assert's
                        // global index or the last message's global index; the AMS holding that
                        // message marks where the mode's AMS range starts.
                        PDMessage tempMsg = totalmsgList.GetNextPDMessage(VENMsgCol[iCfgAssrt].ActualGlobalIndex, GetStopIndex(VENMsgCol, iCfgAssrt));
                        if (tempMsg != null)
                        {
                            AtomicMessageSequence nextAMSFromMsg = totAMSList.GetAMSForMsg(tempMsg.ActualGlobalIndex);
                            if (nextAMSFromMsg != null)
                            {
                                packetDet.DictPDModeIndex[iUpDict].FirstAMSInd_CurrentMode = nextAMSFromMsg.AmsIndex;
                                // When no mismatch messages exist, the second loop does not run,
                                // so the mode's AMS stop index is set here to the last AMS in the
                                // list.
                                if (VENMsgCol1.Count == 0)
                                {
                                packetDet.DictPDModeIndex[iUpDict].GlobalAMSSpInd_CurrentMode = totAMSList.Count - 1;
                                }
                            }
                            else
                            {
                            }
                        }
                        else
                        {
                        }
                        break;
                    }
                }

                // Mismatch i updates dictionary entry i with the same single-pass pattern as the
                // assert loop, recording where the post-mismatch range begins.
                for (int iCfgAssrt = 0; iCfgAssrt < VENMsgCol1.Count; iCfgAssrt++)
                {
                    for (int iUpDict = iCfgAssrt; iUpDict < packetDet.DictPDModeIndex.Count; iUpDict++)
                    {
                            packetDet.DictPDModeIndex[iUpDict].After_PDC_GlobalStInd_CfgAsserMsg = VENMsgCol1[iCfgAssrt].ActualGlobalIndex;
                            // Searches for the next message after the mismatch, with the stop
                            // bound taken from the assert list at the same position.
                            PDMessage tempMsg = totalmsgList.GetNextPDMessage(VENMsgCol1[iCfgAssrt].ActualGlobalIndex, GetStopIndex(VENMsgCol, iCfgAssrt));
                            if (tempMsg != null)
                            {
                                AtomicMessageSequence nextAMSFromMsg = totAMSList.GetAMSForMsg(tempMsg.ActualGlobalIndex);
                                if (nextAMSFromMsg != null)
                                {
                                    packetDet.DictPDModeIndex[iUpDict].After_PDC_FirstAMSInd_CurrentMode = nextAMSFromMsg.AmsIndex;
                                }
                                else
                                {
                                    // When no AMS contains the next message, the first AMS index
                                    // after the mismatch is set to −1.
                                    packetDet.DictPDModeIndex[iUpDict].After_PDC_FirstAMSInd_CurrentMode = -1;
                                }
                                // If a later assert exists, the AMS stop index is the AMS just
                                // before that assert; if there is no such AMS, the stop falls back
                                // to the mode's first AMS index, giving an empty range.
                                if (VENMsgCol.Count > 1 && iCfgAssrt + 1 < VENMsgCol.Count)
                                {
                                    AtomicMessageSequence nextAMSFromMsg1 = totAMSList.GetPrevAMS(VENMsgCol[iCfgAssrt + 1].ActualGlobalIndex);
                                    if (nextAMSFromMsg1 != null)
                                    {
                                        packetDet.DictPDModeIndex[iUpDict].GlobalAMSSpInd_CurrentMode = nextAMSFromMsg1.AmsIndex;
                                    }
                                    else
                                    {
                                        packetDet.DictPDModeIndex[iUpDict].GlobalAMSSpInd_CurrentMode = packetDet.DictPDModeIndex[iUpDict].FirstAMSInd_CurrentMode;
                                    }
                                }
                                else
                                {
                                    // For the last mismatch with no later assert, the mode's AMS
                                    // range runs to the end of the AMS list.
                                    packetDet.DictPDModeIndex[iUpDict].GlobalAMSSpInd_CurrentMode = totAMSList.Count - 1;
                                }
                            }
                            else
                            {
                                // With no message after the mismatch, the AMS stop index is the
                                // AMS before the entry's assert-window stop index, falling back to
                                // the first AMS index if none is found.
                                AtomicMessageSequence prevAMS = totAMSList.GetPrevAMS(packetDet.DictPDModeIndex[iUpDict].GlobalSpInd__CfgAsserMsg);
                                if (prevAMS != null)
                                {
                                    packetDet.DictPDModeIndex[iUpDict].GlobalAMSSpInd_CurrentMode = prevAMS.AmsIndex;
                                }
                                else
                                {
                                    packetDet.DictPDModeIndex[iUpDict].GlobalAMSSpInd_CurrentMode = packetDet.DictPDModeIndex[iUpDict].FirstAMSInd_CurrentMode;
                                }
                            }
                        break;
                    }
                }
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
        }

        /// <summary>
        /// Returns the global index of the element after currentIterationIndex, or the last
        /// message's global index when there is no next element. Returns −1 for a null or empty
        /// collection, or when an exception is logged. For asserts at 10 and 40 with the last
        /// message at 99: index 0 gives 40 and index 1 gives 99.
        /// </summary>
        private int GetStopIndex(List<PDMessage> filteredMsgCollec, int currentIterationIndex)
        {
            int stopInd = -1;
            try
            {
                List<PDMessage> totalmsgList = ObjValHelp.DataStrmService.ObjCClinestreamer_PortA.TotalmsgList;
                if (filteredMsgCollec?.Count > 0)
                {
                    if (filteredMsgCollec.Count > currentIterationIndex + 1)
                    {
                        stopInd = filteredMsgCollec[currentIterationIndex + 1].ActualGlobalIndex;
                    }
                    else
                    {
                        // Uses the last captured message's global index rather than the list
                        // count, so the bound stays a global index like the one in the branch
                        // above.
                        stopInd = totalmsgList[totalmsgList.Count - 1].ActualGlobalIndex;
                    }
                }
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
            return stopInd;
        }
        #endregion

    }
}
