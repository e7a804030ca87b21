/*
 * Validates the USB PD transmitter eye diagram, either in HSADC multi-capture mode or through a
 * firmware message group built here. Configure rescales the constant offset of LSADC channel 40
 * from a stored backup plus an offset count chosen by application type. In the non-firmware path
 * it then calls ConstructAfterPDCMessageGroup before base.Configure. That method either registers
 * a test-init entry or assembles an ordered FwMsgGrp that configures the HSADC, stamps an
 * assertion and sends BIST_CM2. Validate decodes one capture per condition and splits the eye
 * measurements into two assertions, after which CCandCPIgnoreHandling adds Discover Mode entries
 * to the ignore list.
 */
using AppFrameWork;
using AppFrameWork.RealTimeDataModule;
using NorveVo;
using NorveVo.AMS_validation;
using SelvaDex;
using BeltaRex;
using System;
using System.Collections.Generic;
using TestCaseHelper;


//PD PHY ALL 2 Transmitter Eye Diagram
namespace USB_PDModule.USBPD_Rev2.Phylayer_Test_cases
{
    class TEST_PD_PHY_ALL_2_Transmitter_Eye_Diagram : USBPD_2_TestCase
    {
        private PDM_TestConditions currentTestCondition;

        public override SupportedPDMode m_SupportedPDVersion { get; set; }
        private TestCaseDetails ObjtestCase = null;
        public TEST_PD_PHY_ALL_2_Transmitter_Eye_Diagram(TestCaseDetails objtstCaseDetails, USBPDConfigHelper tstrUtil, PDValidationHelper valHelper)
      : base(objtstCaseDetails, tstrUtil, valHelper)
        {
            m_ObjConfHelp.m_Stmr_Requisites.EnableHSADC = true;
            ObjtestCase = objtstCaseDetails;
            // Snapshot of the host's firmware-implementation flag, which Configure uses to choose
            // between its two main paths.
            IsFWImple = FWAppObj.FWHost.PDMCurrentTestFWImpl;
        }

        public override bool PreConfigure()
        {
            return base.PreConfigure();
        }

        /// <summary>
        /// Every path ends in base.Configure. The paths differ in whether the channel 40 offset is
        /// rescaled here and whether ConstructAfterPDCMessageGroup is called first.
        /// </summary>
        public override bool Configure()
        {
            // Stays false unless a base.Configure call completes, so an exception before that
            // point makes Configure report failure.
            var RetSts = false;
            try
            {
                if (IsFWImple)
                {
                    // HousingDock and the production, user-application and dual-offline DUT types
                    // run the same offset update, and only the HousingDock branch logs the result.
                    // Other DUT types, or a channel 40 without calibration data, leave the offset
                    // unchanged.
                    if (ModuleHelper.DUTType == USBPDDeviceType.HousingDock)
                    {
                        if (FWAppObj.FWHost.RTDataManager.ChannelCalibrationInfo.ContainsKey(LSADC_Channel.LSADC_CH_40))
                        {
                            double Gain = FWAppObj.FWHost.RTDataManager.ChannelCalibrationInfo[LSADC_Channel.LSADC_CH_40].Gradient;
                            if (FWAppObj.FWHost.ApplicationType == AppType.ApplicationDevice)
                            {
                                // ConstantOffset becomes backup + count / Gain, written here as
                                // ((backup * Gain) + count) / Gain. For example, backup 0.5, Gain
                                // 2 and count 10 give (1 + 10) / 2 = 5.5. ApplicationDevice hosts
                                // use the Gen2 offset count and other hosts the plain one. A
                                // Gradient of zero yields infinity or NaN in this double
                                // arithmetic rather than an exception.
                                FWAppObj.FWHost.RTDataManager.ChannelCalibrationInfo[LSADC_Channel.LSADC_CH_40].ConstantOffset = ((PD_Helper.m_HSADCoffsetbackup * Gain) + PD_Helper.m_Gen2HSADCOffsetCount) / Gain;
                            }
                            else
                            {
                                FWAppObj.FWHost.RTDataManager.ChannelCalibrationInfo[LSADC_Channel.LSADC_CH_40].ConstantOffset = ((PD_Helper.m_HSADCoffsetbackup * Gain) + PD_Helper.m_HSADCoffsetCount) / Gain;

                            }
                            // The format "#0.######" prints at least one integer digit and up to
                            // six decimals, so 5.5 is logged as "5.5".
                            FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Debug, "PDM PHY.ALL.2 HSADC Offset value: " + FWAppObj.FWHost.RTDataManager.ChannelCalibrationInfo[LSADC_Channel.LSADC_CH_40].ConstantOffset.ToString("#0.######"), DebLogIdentifier.Default);
                        }
                    }
                    else if (ModuleHelper.DUTType == USBPDDeviceType.ProductionDUT || ModuleHelper.DUTType == USBPDDeviceType.UserApplication || (ModuleHelper.DUTType == USBPDDeviceType.DualDualOfflinePartner))
                    {
                        if (FWAppObj.FWHost.RTDataManager.ChannelCalibrationInfo.ContainsKey(LSADC_Channel.LSADC_CH_40))
                        {
                            double Gain = FWAppObj.FWHost.RTDataManager.ChannelCalibrationInfo[LSADC_Channel.LSADC_CH_40].Gradient;
                            if (FWAppObj.FWHost.ApplicationType == AppType.ApplicationDevice)
                            {
                                FWAppObj.FWHost.RTDataManager.ChannelCalibrationInfo[LSADC_Channel.LSADC_CH_40].ConstantOffset = ((PD_Helper.m_HSADCoffsetbackup * Gain) + PD_Helper.m_Gen2HSADCOffsetCount) / Gain;
                            }
                            else
                            {
                                FWAppObj.FWHost.RTDataManager.ChannelCalibrationInfo[LSADC_Channel.LSADC_CH_40].ConstantOffset = ((PD_Helper.m_HSADCoffsetbackup * Gain) + PD_Helper.m_HSADCoffsetCount) / Gain;
                            }
                        }
                    }
                    // In the firmware path ConstructAfterPDCMessageGroup is not called here;
                    // base.Configure runs straight after the offset update.
                    RetSts = base.Configure();
                }
                else
                {
                    if (HSADCHelper.IsHSADCMultiCap)
                    {

                        if (ModuleHelper.DUTType == USBPDDeviceType.HousingDock)
                        {
                            // For a HousingDock, three VCONN levels are expected and the helper is
                            // told to run three test conditions to match.
                            m_ObjConfHelp.ExpVconnLev.Add(VconnVoltage._4_25V);
                            m_ObjConfHelp.ExpVconnLev.Add(VconnVoltage._5_75V);
                            m_ObjConfHelp.ExpVconnLev.Add(VconnVoltage._2_75V);

                            m_ObjPD2Helper.TestConditionCount = 3;

                            if (FWAppObj.FWHost.RTDataManager.ChannelCalibrationInfo.ContainsKey(LSADC_Channel.LSADC_CH_40))
                            {
                                double Gain = FWAppObj.FWHost.RTDataManager.ChannelCalibrationInfo[LSADC_Channel.LSADC_CH_40].Gradient;
                                if (FWAppObj.FWHost.ApplicationType == AppType.ApplicationDevice)
                                {
                                    FWAppObj.FWHost.RTDataManager.ChannelCalibrationInfo[LSADC_Channel.LSADC_CH_40].ConstantOffset = ((PD_Helper.m_HSADCoffsetbackup * Gain) + PD_Helper.m_Gen2HSADCOffsetCount) / Gain;
                                }
                                else
                                {
                                    FWAppObj.FWHost.RTDataManager.ChannelCalibrationInfo[LSADC_Channel.LSADC_CH_40].ConstantOffset = ((PD_Helper.m_HSADCoffsetbackup * Gain) + PD_Helper.m_HSADCoffsetCount) / Gain;

                                }
                                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Debug, "PDM PHY.ALL.2 HSADC Offset value: " + FWAppObj.FWHost.RTDataManager.ChannelCalibrationInfo[LSADC_Channel.LSADC_CH_40].ConstantOffset.ToString("#0.######"), DebLogIdentifier.Default);
                            }
                        }
                        else if (ModuleHelper.DUTType == USBPDDeviceType.ProductionDUT || ModuleHelper.DUTType == USBPDDeviceType.UserApplication || (ModuleHelper.DUTType == USBPDDeviceType.DualDualOfflinePartner))
                        {
                            if (FWAppObj.FWHost.RTDataManager.ChannelCalibrationInfo.ContainsKey(LSADC_Channel.LSADC_CH_40))
                            {
                                double Gain = FWAppObj.FWHost.RTDataManager.ChannelCalibrationInfo[LSADC_Channel.LSADC_CH_40].Gradient;
                                if (FWAppObj.FWHost.ApplicationType == AppType.ApplicationDevice)
                                {
                                    FWAppObj.FWHost.RTDataManager.ChannelCalibrationInfo[LSADC_Channel.LSADC_CH_40].ConstantOffset = ((PD_Helper.m_HSADCoffsetbackup * Gain) + PD_Helper.m_Gen2HSADCOffsetCount) / Gain;
                                }
                                else
                                {
                                    FWAppObj.FWHost.RTDataManager.ChannelCalibrationInfo[LSADC_Channel.LSADC_CH_40].ConstantOffset = ((PD_Helper.m_HSADCoffsetbackup * Gain) + PD_Helper.m_HSADCoffsetCount) / Gain;
                                }
                            }
                        }

                        // Called before base.Configure, so whatever it registers already exists
                        // when the base configuration starts.
                        ConstructAfterPDCMessageGroup();
                        TesterFields_Validation pdset = new TesterFields_Validation(0, 0, 0);
                        m_ObjPD2Helper.UpdateTesterField_BU_Validation(pdset);
                        RetSts = base.Configure();
                    }
                    else
                    {
                        // Without multi-capture, Configure does no offset update itself;
                        // ConstructAfterPDCMessageGroup applies it while building the message
                        // group.
                        ConstructAfterPDCMessageGroup();
                        TesterFields_Validation pdset = new TesterFields_Validation(0, 0, 0);
                        m_ObjPD2Helper.UpdateTesterField_BU_Validation(pdset);
                        RetSts = base.Configure();

                        // For a HousingDock on P1, base.Configure runs two more times and RetSts
                        // keeps only the last result.
                        if (ModuleHelper.DUTType_P1 == USBPDDeviceType.HousingDock)
                        {
                            RetSts = base.Configure();
                            RetSts = base.Configure();
                        }
                    }
                }
            }
            catch (Exception Ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(Ex);
            }
            return RetSts;
        }

        /// <summary>
        /// In multi-capture mode only a test-init entry is registered. Otherwise the channel 40
        /// offset is set and a full message group is built and stored as MessageGroup_AfterPDC.
        /// </summary>
        public override bool ConstructAfterPDCMessageGroup()
        {
            bool blnRetVal = false;

            try
            {
                if (HSADCHelper.IsHSADCMultiCap)
                {
                    int iTestId = m_ObjPD2Helper.SetTestId(5, ObjTestCaseDetails.TestCaseEnum);
                    m_ObjConfHelp.AddTestInitToGrpCmdPhyTest(iTestId, m_ObjPD2Helper.IscaptiveCable.Value, false);
                }
                else
                {
                    // The offset is first reset to the stored backup. CableUSBPRV and CableTBT3
                    // DUTs keep that value, while every other DUT type gets the rescaled offset
                    // just below.
                    if (FWAppObj.FWHost.RTDataManager.ChannelCalibrationInfo.ContainsKey(LSADC_Channel.LSADC_CH_40))
                        FWAppObj.FWHost.RTDataManager.ChannelCalibrationInfo[LSADC_Channel.LSADC_CH_40].ConstantOffset = PD_Helper.m_HSADCoffsetbackup;

                    // HubFuncCfg is used only to decide whether that rescale runs.
                    ControllerConfigEnum HubFuncCfg = ControllerConfigEnum.UpStr_Dwn_ufp;
                    if (ModuleHelper.DUTType == USBPDDeviceType.CableUSBPRV || ModuleHelper.DUTType == USBPDDeviceType.CableTBT3)
                        HubFuncCfg = ControllerConfigEnum.Upstream_only;

                    if (HubFuncCfg == ControllerConfigEnum.UpStr_Dwn_ufp)
                    {
                        if (FWAppObj.FWHost.RTDataManager.ChannelCalibrationInfo.ContainsKey(LSADC_Channel.LSADC_CH_40))
                        {
                            double Gain = FWAppObj.FWHost.RTDataManager.ChannelCalibrationInfo[LSADC_Channel.LSADC_CH_40].Gradient;
                            if (FWAppObj.FWHost.ApplicationType == AppType.ApplicationDevice)
                            {
                                FWAppObj.FWHost.RTDataManager.ChannelCalibrationInfo[LSADC_Channel.LSADC_CH_40].ConstantOffset = ((PD_Helper.m_HSADCoffsetbackup * Gain) + PD_Helper.m_Gen2HSADCOffsetCount) / Gain;
                            }
                            else
                            {
                                FWAppObj.FWHost.RTDataManager.ChannelCalibrationInfo[LSADC_Channel.LSADC_CH_40].ConstantOffset = ((PD_Helper.m_HSADCoffsetbackup * Gain) + PD_Helper.m_HSADCoffsetCount) / Gain;

                            }
                        }
                    }
                    // Tester communication is switched off while the group is built and back on
                    // once it is assigned. An exception in between leaves it off, because the
                    // catch does not restore it.
                    m_ObjConfHelp.m_objPDCtrl.IsTesterCommEn = false;
                    // Each entry is made by calling one command and then copying m_databuffer_PDC
                    // into a new FwMsgCfg, so each copy must follow its own call, and list order
                    // is command order. On an ApplicationDevice host the group is: cap load on
                    // (TxTimer 10), HSADC config, assertion timestamp, BIST_CM2, then cap load off
                    // (TxTimer 200). Other hosts get only the middle three.
                    FwMsgGrp FwgrpMsg = new FwMsgGrp();
                    FwMsgCfg fwmsgCfg = null;
                    if (FWAppObj.FWHost.ApplicationType == AppType.ApplicationDevice)
                    {
                        fwmsgCfg = new FwMsgCfg(false, false, SOP_TYPE.SOP, true);
                        fwmsgCfg.TxTimer = 10;
                        m_ObjConfHelp.m_objPDCtrlGen2.SetCCCapLoad(true);
                        fwmsgCfg.MsgHdrPld.AddRange(m_ObjConfHelp.m_objPDCtrl.m_databuffer_PDC);
                        FwgrpMsg.msgList.Add(fwmsgCfg);
                    }

                    FwMsgCfg fwmsgCfg2 = new FwMsgCfg(false, false, SOP_TYPE.SOP, true);
                    m_ObjConfHelp.m_objPDCtrl.ConfigHsadc(70, 5);
                    fwmsgCfg2.MsgHdrPld.AddRange(m_ObjConfHelp.m_objPDCtrl.m_databuffer_PDC);
                    FwgrpMsg.msgList.Add(fwmsgCfg2);

                    FwMsgCfg fwmsgCfg3 = new FwMsgCfg(false, false, SOP_TYPE.SOP, true);
                    m_ObjConfHelp.m_objPDCtrl.InsertAssertionMessageListTimestamp(Convert.ToByte(1), 1);
                    fwmsgCfg3.MsgHdrPld.AddRange(m_ObjConfHelp.m_objPDCtrl.m_databuffer_PDC);
                    FwgrpMsg.msgList.Add(fwmsgCfg3);

                    // BIST_CM2 goes out on SOP' for a HousingDock DUT and on SOP for every other
                    // type, and its FwMsgCfg carries the same SOP type.
                    SOP_TYPE pot = SOP_TYPE.SOP; //Toggle between SOP and SOP'
                    if (ModuleHelper.DUTType == USBPDDeviceType.HousingDock)
                        pot = SOP_TYPE.SOP_PRIME;

                    //send BIST_CM2
                    FwMsgCfg fwmsgCfg4 = new FwMsgCfg(false, false, pot, true);
                    m_ObjConfHelp.m_objPDCtrl.SendBIST_CM2(pot);
                    fwmsgCfg4.MsgHdrPld.AddRange(m_ObjConfHelp.m_objPDCtrl.m_databuffer_PDC);
                    FwgrpMsg.msgList.Add(fwmsgCfg4);

                    if (FWAppObj.FWHost.ApplicationType == AppType.ApplicationDevice)
                    {
                        fwmsgCfg = new FwMsgCfg(false, false, SOP_TYPE.SOP, true);
                        fwmsgCfg.TxTimer = 200;
                        m_ObjConfHelp.m_objPDCtrlGen2.SetCCCapLoad(false);
                        fwmsgCfg.MsgHdrPld.AddRange(m_ObjConfHelp.m_objPDCtrl.m_databuffer_PDC);
                        FwgrpMsg.msgList.Add(fwmsgCfg);
                    }
                    m_ObjConfHelp.m_objPDCtrl.IsTesterCommEn = true;
                    // The finished group is handed to the config helper only after tester
                    // communication is re-enabled.
                    m_ObjConfHelp.MessageGroup_AfterPDC = FwgrpMsg;
                }
            }
            catch (Exception Ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error,
                    "TEST_PD_PHY_ALL_2_Transmitter_Eye_Diagram()->" + Ex, DebLogIdentifier.Default);
            }

            return blnRetVal;
        }

        const TestValidationPriority ValPriEnum_Testcase = TestValidationPriority.TestCase;
        public override PDTestResult Validate()
        {
            PDTestResult objpdTstRes = new PDTestResult(ValPriEnum_Testcase);

            try
            {
                // This is never reset inside the loop. Once ExecuteOnTestCondition returns false
                // for a condition, that condition, all later ones and the final
                // CCandCPIgnoreHandling call use SOP_PRIME.
                SOP_TYPE potsop = SOP_TYPE.SOP;

                if (HSADCHelper.IsHSADCMultiCap)
                {
                    base.Validate();
                    Dictionary<int, PDModeDetails> dict = m_ObjPD2Helper.m_SupportedPDModes_Details.DictPDModeIndex;
                    List<AtomicMessageSequence> lstAMS = m_ObjConfHelp.StrmServ.GetAMSList_PortA;
                    List<PDMessage> lstMsg = m_ObjConfHelp.StrmServ.ObjCClinestreamer_PortA.TotalmsgList;
                    PD_PORT_Type ePort = PD_PORT_Type.PRV;

                    m_ObjPD2Helper.SkipCCandCPValBISTCMResponse(lstMsg);
                    string vconn = string.Empty;
                    for (int TstCndNo = 0; TstCndNo < dict.Count; TstCndNo++)
                    {
                        PDTestResult objTestRes = new PDTestResult("PD3 Mode", "");
                        int iStartIndex = m_ObjPD2Helper.FindBISTStartIndex(lstAMS, TstCndNo);

                        // The condition name comes from TestConditionName.ToString(), whereas the
                        // bit-rate test uses DeclaredName().
                        objTestRes.TestName = dict[TstCndNo].TestConditionName.ToString();

                        currentTestCondition = dict[TstCndNo].TestCondition;

                        if (!m_ObjPD2Helper.ExecuteOnTestCondition(currentTestCondition))
                        {
                            potsop = SOP_TYPE.SOP_PRIME;
                        }

                        // Indices 0, 1 and 2 give 2_75V, 4_25V and 5_75V. Any further condition
                        // gets an empty string, which is passed to the eye analysis unchanged.
                        vconn = GetVCONNVoltage(TstCndNo);
                        PDTestResult Assertion1 = new PDTestResult("fBitRateMeas", "TEST.PD.PHY.ALL.2#1");
                        PDTestResult Assertion2 = new PDTestResult("pBitRateMeas", "TEST.PD.PHY.ALL.2#2");

                        HSADCDUTType HSADCUUTType = HSADCDUTType.RX_SOP_PRI_CAPTIVE_CBL;
                        HSADCVcVltLev enHSADCVoltLevel = HSADCVcVltLev.Voltage_3_3V;
                        m_ObjPD2Helper.SetHSADCUUTType(currentTestCondition, ref ePort, ref HSADCUUTType, out enHSADCVoltLevel);

                        // Reads capture slot UserDat_2, while the bit-rate test reads UserDat_1.
                        string CaptureFile = FWAppObj.FWHost.RTDataManager.HSADCCfg.GetCapture(HSADCUserDat.UserDat_2, HSADCUUTType, enHSADCVoltLevel, out bool isCaptured);

                        PDTestResult objResTemp = new PDTestResult("Eye diagram", "");
                        if (isCaptured)
                        {
                            int eyeCrossPoints = (int)EyeCrossPoint.Cross_Point_2_dby2;
                            // The decoder is created for PortA regardless of the port chosen by
                            // SetHSADCUUTType.
                            PDProtocolDecode objProtocolDecode = new PDProtocolDecode(PD_PORT_Type.PortA, true);
                            objProtocolDecode.Init_Msg(CaptureFile, false, false, (EyeCrossPoint)eyeCrossPoints);
                            BistTestModule objBISTTest = new BistTestModule(objProtocolDecode, CaptureFile);

                            // The eye analysis writes its measurements as child tests of
                            // objResTemp, starting from this condition's BIST index and using the
                            // VCONN label picked above.
                            objBISTTest.ExecuteBIST_Test_TX_EYE(ModuleHelper.DUTType, potsop, DUTPowerRole.DUT_Power_Neutral, (EyeCrossPoint)eyeCrossPoints, objResTemp, CaptureFile, m_ObjConfHelp.StrmServ.ObjCClinestreamer_PortA.TotalmsgList, false, vconn, true, iStartIndex);
                        }
                        else
                        {
                            // On a missing capture objResTemp stays empty. Both assertions then
                            // fall into the empty branch below and copy objResTemp's own result
                            // and description.
                            objTestRes.UpdateTestResult(TestResult.Failed);
                            objTestRes.UpdateTestDesc("Incomplete capture. Please run the test case again", -1, false);
                        }

                        // The split is by position. With five entries, 0 to 2 go to Assertion1 and
                        // 3 to 4 to Assertion2; with one or two entries, each entry is copied into
                        // both assertions.
                        if (objResTemp.TestList.Count >= 3)
                        {
                            for (int itemNo = 0; itemNo < 3; itemNo++)
                            {
                                Assertion1.AddTest(objResTemp.TestList[itemNo]);
                            }
                            for (int itemNo = 3; itemNo < objResTemp.TestList.Count; itemNo++)
                            {
                                Assertion2.AddTest(objResTemp.TestList[itemNo]);
                            }
                        }
                        else
                        {
                            if (objResTemp.TestList.Count > 0)
                            {
                                for (int itemNo = 0; itemNo < objResTemp.TestList.Count; itemNo++)
                                {
                                    Assertion1.AddTest(objResTemp.TestList[itemNo]);
                                    Assertion2.AddTest(objResTemp.TestList[itemNo]);
                                }
                            }
                            else
                            {
                                Assertion1.UpdateTestResult(objResTemp.TestResult);
                                Assertion1.UpdateTestDesc(objResTemp.TestDesc, -1, false);
                                Assertion2.UpdateTestResult(objResTemp.TestResult);
                                Assertion2.UpdateTestDesc(objResTemp.TestDesc, -1, false);
                            }
                        }

                        objTestRes.AddTest(Assertion1);
                        objTestRes.AddTest(Assertion2);
                        objpdTstRes.AddTest(objTestRes);
                    }
                }

                // Runs after every Validate, even outside multi-capture mode, with SOP unless some
                // condition switched potsop to SOP_PRIME.
                CCandCPIgnoreHandling(potsop);
            }
            catch (Exception Ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(Ex);
            }
            return objpdTstRes;
        }

        /// <summary>
        /// Refreshes the helper's ignore list for the given SOP type. If the CC line holds a
        /// Discover Mode VDM of that type, it adds ignore entries for it. These are one entry keyed
        /// by its atomic message sequence when one is found, plus two keyed by the message's global
        /// index: one of type Type_Chrc_ATT_msg and one of type Type_Phys.
        /// </summary>
        private void CCandCPIgnoreHandling(SOP_TYPE SopTy)
        {
            try
            {
                m_ObjPD2Helper.UpdateIgnoreList(SopTy);
                ValidateMsgSeq valMsseq = new ValidateMsgSeq(MsgType.VDM, false, 0, SopTy, 0, MsgTypeSec.Discover_Mode);
                // When no such message is found, only UpdateIgnoreList has taken effect.
                PDMessage pdmsg = m_ObjPD2Helper.GetPDMsgFromList(m_ObjConfHelp.StrmServ.GetCCLineMsg, valMsseq, 0, false, 0);
                if (pdmsg != null)
                {
                    // The AMS lookup uses the message's global index. If it returns null, only the
                    // two message-level entries are added.
                    AtomicMessageSequence objams = ObjCommonConfi.m_StrmSrv.GetAMSList_PortA.GetAMSForMsg(pdmsg.ActualGlobalIndex, false);
                    ComValIgnMod validat = null;
                    if (objams != null)
                    {
                        validat = new ComValIgnMod(objams.AmsIndex, true, CommonValTypeEn.Type_Chrc_ATT_msg, false, null, false, AMSName.Discover_Mode_Port_A, MsgType.Discover_Mode, VDM_CMD.Dis_Mode, VDM_CMD_Type.ACK);
                        m_ObjPD2Helper.IgnoreList.Add(validat);
                    }
                    validat = new ComValIgnMod(pdmsg.ActualGlobalIndex, false, CommonValTypeEn.Type_Chrc_ATT_msg, true, null, false, AMSName.Discover_Mode_Port_A, MsgType.Discover_Mode, VDM_CMD.Dis_Mode, VDM_CMD_Type.ACK);
                    m_ObjPD2Helper.IgnoreList.Add(validat);
                    validat = new ComValIgnMod(pdmsg.ActualGlobalIndex, false, CommonValTypeEn.Type_Phys, false, null, false, AMSName.Discover_Mode_Port_A, MsgType.Discover_Mode, VDM_CMD.Dis_Mode, VDM_CMD_Type.ACK);
                    m_ObjPD2Helper.IgnoreList.Add(validat);
                }
            }
            catch (Exception Ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(Ex);
            }
        }

        /// <summary>
        /// Maps a test-condition index to a VCONN label: 0 gives "2_75V", 1 gives "4_25V" and 2
        /// gives "5_75V". Any other index, including a negative one, gives an empty string.
        /// </summary>
        private string GetVCONNVoltage(int i)
        {
            string vconn = string.Empty;
            try
            {
                switch (i)
                {
                    case 0:
                        vconn = "2_75V";
                        break;
                    case 1:
                        vconn = "4_25V";
                        break;
                    case 2:
                        vconn = "5_75V";
                        break;
                }
            }
            catch (Exception Ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(Ex);
            }
            return vconn;
        }
    }
}
