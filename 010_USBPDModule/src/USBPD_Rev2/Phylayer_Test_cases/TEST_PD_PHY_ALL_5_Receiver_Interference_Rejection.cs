/*
 * Builds and grades a USB PD physical-layer receiver test in which the tester sends BIST messages
 * to the device under test while noise settings are changed, and each noise group passes only when
 * the device answered every BIST with a GoodCRC. Configure takes one of three paths:
 * firmware-implemented, multi-capture HSADC, or a locally assembled command sequence. All but the
 * firmware path call ConstructAfterPDCMessageGroup to fill MessageGroup_AfterPDC before
 * base.Configure runs. Validate checks the execution status, then ValidateNoiseGrup picks the
 * noise groups and test conditions that fit the DUT type and CheckCurrentNoiseGrup grades each one
 * against ExpBISTCnt. ModuleHelper.DUTType steers the constructor, Configure and validation alike.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using AppFrameWork;
using BeltaRex;
using BeltaRex.HelperDataModels;
using SelvaDex;
using TestCaseHelper;

namespace USB_PDModule.USBPD_Rev2.Phylayer_Test_cases
{
    class TEST_PD_PHY_ALL_5_Receiver_Interference_Rejection : USBPD_2_TestCase
    {
        /// <summary>
        /// Assigned PDRev3 by the constructor and not changed anywhere else in this class.
        /// </summary>
        public override SupportedPDMode m_SupportedPDVersion { get; set; }
        /// <summary>
        /// Read only in ConstructAfterPDCMessageGroup. With this initial value the second noise
        /// phase there uses NoiseLevel_3 and NOISE_REF_VOLT_Gen1_NG3 instead of NoiseLevel_2 and
        /// the NG2 amplitude.
        /// </summary>
        ControllerConfigEnum contrllerMode = ControllerConfigEnum.Configuration7_SENDDATA_4BIT_HSADC_CCLINE_RCV;
        SOP_TYPE sopType = SOP_TYPE.SOP;
        /// <summary>
        /// Expected BIST message count per noise group. CheckCurrentNoiseGrup reports Cannot_Decide
        /// when fewer were sent, and ConstructAfterPDCMessageGroup requests the same 13362 through
        /// a local of its own, so both values must change together.
        /// </summary>
        int ExpBISTCnt = 13362;

        /// <summary>
        /// SrcAccept_DP devices are addressed with SOP_P and every other DUT type keeps SOP,
        /// matching the choice ConstructAfterPDCMessageGroup makes again locally.
        /// </summary>
        public TEST_PD_PHY_ALL_5_Receiver_Interference_Rejection(TestCaseDetails objtstCaseDetails, USBPDConfigHelper tstrUtil, PDValidationHelper valHelper)
            : base(objtstCaseDetails, tstrUtil, valHelper)
        {
            if (ModuleHelper.DUTType == USBPDDeviceType.SrcAccept_DP)
                sopType = SOP_TYPE.SOP_P;

            m_SupportedPDVersion = SupportedPDMode.PDRev3;
            // Read once here, and Configure uses it to skip all local message building when the
            // current test is implemented in firmware.
            IsFWImple = FWAppObj.FWHost.PDMCurrentTestFWImpl;

            //Disable the Raw datadecoding for this test case,  As the GUI may not responsive in this case
            FWAppObj.FWHost.DisableADC_CCLineRawDataDecode = true;

        }
        /// <summary>
        /// Calls base.PreConfigure first, so a sub-sampling ratio the base sets is replaced by the
        /// one below. The base's return value is ignored and this method always reports true.
        /// </summary>
        public override bool PreConfigure()
        {
            base.PreConfigure();
            m_ObjConfHelp.m_Stmr_Requisites.SubSamplingRatio = (int)ModuleHelper.SetSamplingRatio(1000U, false, 100U);
            return true;
        }

        /// <summary>
        /// Returns false only when ConstructAfterPDCMessageGroup fails or an exception is thrown.
        /// Every path, including the early returns, passes through the finally block.
        /// </summary>
        public override bool Configure()
        {
            bool retVal = true;
            try
            {


                // Firmware-implemented tests need no message group from this class, so only the
                // base configuration runs.
                if (IsFWImple)
                {

                    retVal = true;
                    base.Configure();
                    return retVal; ;

                }

                // The multi-capture HSADC path prepares both VCONN levels in one configuration
                // pass. The other branch calls base.Configure once per VCONN level.
                if (AppFrameWork.RealTimeDataModule.HSADCHelper.IsHSADCMultiCap)
                {
                    // Two expected VCONN levels go with a test condition count of 2, one per
                    // level. These are the VCONN5V and VCONN0V conditions that ValidateNoiseGrup
                    // later grades for this DUT type.
                    if (ModuleHelper.DUTType == USBPDDeviceType.SrcAccept_DP)
                    {
                        m_ObjConfHelp.ExpVconnLev.Add(VconnVoltage.V5);
                        m_ObjConfHelp.ExpVconnLev.Add(VconnVoltage.V0);
                        m_ObjPD2Helper.TestConditionCount = 2;
                    }
                    m_ObjConfHelp.m_objPDCtrl.IsTesterCommEn = true;

                    //Max packet wait time TVP + Calculate time + Extra
                    m_ObjConfHelp.MaxPktWaitTimeOut = 1800;
                    //Reset Last GoodCRC counter , This is test excution condition flag
                    m_ObjConfHelp.ResetConsolidatedMsgLst = true;
                    // An early return still runs the finally block, so ResetConsolidatedMsgLst is
                    // cleared even when the group could not be built.
                    if (!ConstructAfterPDCMessageGroup()) return false;
                    // Zeroed tester validation fields, applied before base.Configure consumes the
                    // settings.
                    TesterFields_Validation objValData = new TesterFields_Validation(0, 0, 0);
                    m_ObjPD2Helper.UpdateTesterField_BU_Validation(objValData);
                    base.Configure();
                }
                else
                {
                    // The message group is built once and reused for both base.Configure calls.
                    // Only dVconn_Volt changes between them, first V5 and then V0.
                    if (ModuleHelper.DUTType == USBPDDeviceType.SrcAccept_DP)
                    {
                        //Loop 2 times
                        //First VconnV0 loop on vconn V5
                        //Second VconnV5 loop on vconn V0
                        m_ObjConfHelp.dVconn_Volt = VconnVoltage.V5;
                        if (!ConstructAfterPDCMessageGroup()) return false;
                        TesterFields_Validation objValData = new TesterFields_Validation(0, 0, 0);
                        m_ObjPD2Helper.UpdateTesterField_BU_Validation(objValData);
                        base.Configure();
                        
                        m_ObjConfHelp.dVconn_Volt = VconnVoltage.V0;
                        base.Configure();
                    }
                    else
                    {
                        if (!ConstructAfterPDCMessageGroup()) return false;
                        TesterFields_Validation objValData = new TesterFields_Validation(0, 0, 0);
                        m_ObjPD2Helper.UpdateTesterField_BU_Validation(objValData);
                        base.Configure();
                    }
                }

            }
            catch (Exception ex)
            {
                // Any exception from building or configuring turns the result into false. The
                // details go only to the debug log.
                retVal = false;
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.AllException, "TEST_PD_PHY_ALL_5_Receiver_Interference_Rejection()->Configure -- " + ex, DebLogIdentifier.UI);
            }
            finally
            {
                // Clears the flag set on the multi-capture path on every exit, so the next test
                // does not inherit it.
                m_ObjConfHelp.ResetConsolidatedMsgLst = false;
            }
            return retVal;
        }



        #region Construct Message group
        /// <summary>
        /// Fills m_ObjConfHelp.MessageGroup_AfterPDC with the messages sent after power delivery
        /// contract setup. Returns true only if the whole chosen branch ran without an exception.
        /// </summary>
        public override bool ConstructAfterPDCMessageGroup()
        {
            bool retVal = false;
            try
            {

                
                    // This local hides the sopType field for the rest of the method. It is derived
                    // the same way as in the constructor: SOP_P for SrcAccept_DP, otherwise SOP.
                    SOP_TYPE sopType = SOP_TYPE.SOP;
                    if (ModuleHelper.DUTType == USBPDDeviceType.SrcAccept_DP)
                        sopType = SOP_TYPE.SOP_P;
                // This path appends two messages to the existing MessageGroup_AfterPDC list and
                // registers a test ID. The other path builds a fresh group and replaces the
                // existing one.
                if (AppFrameWork.RealTimeDataModule.HSADCHelper.IsHSADCMultiCap)
                {
                    //Disable the Local Tester Logic
                    
                        m_ObjConfHelp.m_objPDCtrl.IsTesterCommEn = false;
                    // The mode-setting message is always sent as SOP, whatever the DUT type. The
                    // test-init message below uses the DUT-specific sopType.
                    FwMsgCfg msgCntConfigg = new FwMsgCfg(false, false, SOP_TYPE.SOP, true);

                        // The EPR flag for this test case chooses the PDM mode variant that
                        // SetPDMMode writes into m_databuffer_PDC.
                        bool isPDM3 = ModuleHelper.EnableEPRTestFlag(ObjTestCaseDetails.TestCaseEnum);
                        m_ObjConfHelp.m_objPDCtrl.SetPDMMode(true, isPDM3);

                        // Each FwMsgCfg takes its header and payload from m_databuffer_PDC right
                        // after the call that prepared it. A later call must not run before this
                        // copy is taken.
                        msgCntConfigg.MsgHdrPld.AddRange(m_ObjConfHelp.m_objPDCtrl.m_databuffer_PDC);
                        msgCntConfigg.TxTimer = 50;
                        msgCntConfigg.RxExpTimer = 50;
                    
                        m_ObjConfHelp.MessageGroup_AfterPDC.msgList.Add(msgCntConfigg);

                        
                        // The ID is obtained before the noise group selection. It is passed to
                        // AddTestInitToGrpCmdPhyTest only after both messages have been queued.
                        int TestID = this.m_ObjPD2Helper.SetTestId(1, this.ObjTestCaseDetails.TestCaseEnum);
                        FwMsgCfg msgCntConfigg_TestInit = new FwMsgCfg(false, false, sopType, true);
                        bool level7_E_UI;
                        // Only the PDMv3_Level7_E_UI noise type selects the Level 7 E UI noise
                        // group. Every other noise type passes false.
                        if (ModuleHelper.NoiseTypePDM == PD2NoiseType.PDMv3_Level7_E_UI)
                        {
                            level7_E_UI = true;
                        }
                        else
                        {
                            level7_E_UI = false;
                        }
                        m_ObjConfHelp.m_objPDCtrl.NoiseGrpSelection(level7_E_UI);
                        msgCntConfigg_TestInit.MsgHdrPld.AddRange(m_ObjConfHelp.m_objPDCtrl.m_databuffer_PDC);

                        m_ObjConfHelp.MessageGroup_AfterPDC.msgList.Add(msgCntConfigg_TestInit);


                        // Adds the test-init command for this test ID, with the captive-cable
                        // setting taken from the validation helper.
                        m_ObjConfHelp.AddTestInitToGrpCmdPhyTest(TestID, m_ObjPD2Helper.IscaptiveCable.Value);
                        //Enable the Tester Logic
                        m_ObjConfHelp.m_objPDCtrl.IsTesterCommEn = true;
                    

                }
                else
                {
                    // Same value as the ExpBISTCnt field that CheckCurrentNoiseGrup compares
                    // against. Both BIST bursts below request this many messages.
                    int ExpBISTCnt = 13362;

                    //Disable the Local Tester Logic
                    m_ObjConfHelp.m_objPDCtrl.IsTesterCommEn = false;

                    // A new group collects the whole command sequence and replaces
                    // MessageGroup_AfterPDC at the end, so nothing from an earlier call is kept.
                    FwMsgGrp objFullCallibFWPkts = new FwMsgGrp();

                    FwMsgCfg msgCntConfigg = new FwMsgCfg(false, false, sopType, true);


                    // The sequence starts in controller Configuration8 and ends in Configuration9.
                    // The commands between them run in the order they are added here.
                    m_ObjConfHelp.m_objPDCtrl.SetControllerConfiguration(ControllerConfigEnum.Configuration8_HSADC_CCLINEMEAS_RCV);
                    msgCntConfigg.MsgHdrPld.AddRange(m_ObjConfHelp.m_objPDCtrl.m_databuffer_PDC);
                    objFullCallibFWPkts.msgList.Add(msgCntConfigg);

                    msgCntConfigg = new FwMsgCfg(false, false, sopType, true);
                    // A single BIST message (count 1) is sent before any noise is set up.
                    m_ObjConfHelp.m_objPDCtrl.Send_BISTTestData_IdleNoise_CCline(1, sopType, 0);
                    msgCntConfigg.MsgHdrPld.AddRange(m_ObjConfHelp.m_objPDCtrl.m_databuffer_PDC);
                    objFullCallibFWPkts.msgList.Add(msgCntConfigg);

                    msgCntConfigg = new FwMsgCfg(false, false, sopType, true);
                    // The noise set-up runs in this order: disable, variable resolution, set burst
                    // mode, disable, enable random, clear burst mode, disable random. The same
                    // order is repeated before the second noise phase.
                    m_ObjConfHelp.m_objPDCtrl.Set_NoiseParameters(NoiseControlEnum.Disable_NoiseBsrt, false);
                    msgCntConfigg.MsgHdrPld.AddRange(m_ObjConfHelp.m_objPDCtrl.m_databuffer_PDC);
                    objFullCallibFWPkts.msgList.Add(msgCntConfigg);

                    msgCntConfigg = new FwMsgCfg(false, false, sopType, true);
                    m_ObjConfHelp.m_objPDCtrl.Set_NoiseVarRes(NoiseEnum.NoiseLevel_1);
                    msgCntConfigg.MsgHdrPld.AddRange(m_ObjConfHelp.m_objPDCtrl.m_databuffer_PDC);
                    objFullCallibFWPkts.msgList.Add(msgCntConfigg);

                    //Enable Bust MODE in FW
                    msgCntConfigg = new FwMsgCfg(false, false, sopType, true);
                    m_ObjConfHelp.m_objPDCtrl.Set_NoiseParameters(NoiseControlEnum.Set_BurstMode, false);
                    msgCntConfigg.MsgHdrPld.AddRange(m_ObjConfHelp.m_objPDCtrl.m_databuffer_PDC);
                    objFullCallibFWPkts.msgList.Add(msgCntConfigg);

                    msgCntConfigg = new FwMsgCfg(false, false, sopType, true);
                    m_ObjConfHelp.m_objPDCtrl.Set_NoiseParameters(NoiseControlEnum.Disable_NoiseBsrt, false);
                    msgCntConfigg.MsgHdrPld.AddRange(m_ObjConfHelp.m_objPDCtrl.m_databuffer_PDC);
                    objFullCallibFWPkts.msgList.Add(msgCntConfigg);

                    msgCntConfigg = new FwMsgCfg(false, false, sopType, true);
                    m_ObjConfHelp.m_objPDCtrl.Set_NoiseParameters(NoiseControlEnum.Enable_NoiseRandom, false);
                    msgCntConfigg.MsgHdrPld.AddRange(m_ObjConfHelp.m_objPDCtrl.m_databuffer_PDC);
                    objFullCallibFWPkts.msgList.Add(msgCntConfigg);

                    //Disable Bust MODE in FW
                    msgCntConfigg = new FwMsgCfg(false, false, sopType, true);
                    m_ObjConfHelp.m_objPDCtrl.Set_NoiseParameters(NoiseControlEnum.Clr_BurstMode, false);
                    msgCntConfigg.MsgHdrPld.AddRange(m_ObjConfHelp.m_objPDCtrl.m_databuffer_PDC);
                    objFullCallibFWPkts.msgList.Add(msgCntConfigg);

                    msgCntConfigg = new FwMsgCfg(false, false, sopType, true);
                    m_ObjConfHelp.m_objPDCtrl.Set_NoiseParameters(NoiseControlEnum.Disable_NoiseRandom, false);
                    msgCntConfigg.MsgHdrPld.AddRange(m_ObjConfHelp.m_objPDCtrl.m_databuffer_PDC);
                    objFullCallibFWPkts.msgList.Add(msgCntConfigg);

                    //Noise Group 1: Level 1 , Resolution 1
                    msgCntConfigg = new FwMsgCfg(false, false, sopType, true);
                    // DAC data for the first phase uses NOISE_REF_VOLT with a 3.3 reference at
                    // NoiseLevel_1.
                    m_ObjConfHelp.m_objPDCtrl.Set_NoiseDACData(ModuleHelper.NOISE_REF_VOLT, 3.3, NoiseEnum.NoiseLevel_1, false);
                    msgCntConfigg.MsgHdrPld.AddRange(m_ObjConfHelp.m_objPDCtrl.m_databuffer_PDC);
                    objFullCallibFWPkts.msgList.Add(msgCntConfigg);

                    //Enable Noise on Data line
                    msgCntConfigg = new FwMsgCfg(false, false, sopType, true);
                    // The first phase enables preamble noise. The second phase enables group
                    // noise.
                    m_ObjConfHelp.m_objPDCtrl.Set_NoiseParameters(NoiseControlEnum.Enable_NoisePrmbl, false);
                    msgCntConfigg.MsgHdrPld.AddRange(m_ObjConfHelp.m_objPDCtrl.m_databuffer_PDC);
                    objFullCallibFWPkts.msgList.Add(msgCntConfigg);


                    msgCntConfigg = new FwMsgCfg(false, false, sopType, true);
                    // First BIST burst of ExpBISTCnt messages, sent with preamble noise on.
                    m_ObjConfHelp.m_objPDCtrl.Send_BISTTestData_GrpNoise_AltCCline(ExpBISTCnt, sopType, 0);
                    msgCntConfigg.MsgHdrPld.AddRange(m_ObjConfHelp.m_objPDCtrl.m_databuffer_PDC);
                    objFullCallibFWPkts.msgList.Add(msgCntConfigg);

                    // Example: contrllerMode is Configuration7_SENDDATA_4BIT_HSADC_CCLINE_RCV, so
                    // noiseGrup becomes NoiseLevel_3 and Noise_Amp becomes
                    // NOISE_REF_VOLT_Gen1_NG3. Any other mode would keep NoiseLevel_2 with the NG2
                    // amplitude.
                    NoiseEnum noiseGrup = NoiseEnum.NoiseLevel_2;
                    if (contrllerMode == ControllerConfigEnum.Configuration7_SENDDATA_4BIT_HSADC_CCLINE_RCV)
                    {
                        noiseGrup = NoiseEnum.NoiseLevel_3;
                    }

                    double Noise_Amp = ModuleHelper.NOISE_REF_VOLT_Gen1_NG2;
                    if (noiseGrup == NoiseEnum.NoiseLevel_3)
                        Noise_Amp = ModuleHelper.NOISE_REF_VOLT_Gen1_NG3;
                    //Noise Group 2: Level 2 , Const Resolution 1
                    msgCntConfigg = new FwMsgCfg(false, false, sopType, true);
                    // Second phase: the same disable, resolution, burst and random steps as the
                    // first phase, rebuilt before the group-dependent DAC data is loaded.
                    m_ObjConfHelp.m_objPDCtrl.Set_NoiseParameters(NoiseControlEnum.Disable_NoiseBsrt, false);
                    msgCntConfigg.MsgHdrPld.AddRange(m_ObjConfHelp.m_objPDCtrl.m_databuffer_PDC);
                    objFullCallibFWPkts.msgList.Add(msgCntConfigg);


                    msgCntConfigg = new FwMsgCfg(false, false, sopType, true);
                    m_ObjConfHelp.m_objPDCtrl.Set_NoiseVarRes(NoiseEnum.NoiseLevel_1);
                    msgCntConfigg.MsgHdrPld.AddRange(m_ObjConfHelp.m_objPDCtrl.m_databuffer_PDC);
                    objFullCallibFWPkts.msgList.Add(msgCntConfigg);

                    msgCntConfigg = new FwMsgCfg(false, false, sopType, true);
                    m_ObjConfHelp.m_objPDCtrl.Set_NoiseParameters(NoiseControlEnum.Set_BurstMode, false);
                    msgCntConfigg.MsgHdrPld.AddRange(m_ObjConfHelp.m_objPDCtrl.m_databuffer_PDC);
                    objFullCallibFWPkts.msgList.Add(msgCntConfigg);

                    msgCntConfigg = new FwMsgCfg(false, false, sopType, true);
                    m_ObjConfHelp.m_objPDCtrl.Set_NoiseParameters(NoiseControlEnum.Disable_NoiseBsrt, false);
                    msgCntConfigg.MsgHdrPld.AddRange(m_ObjConfHelp.m_objPDCtrl.m_databuffer_PDC);
                    objFullCallibFWPkts.msgList.Add(msgCntConfigg);

                    msgCntConfigg = new FwMsgCfg(false, false, sopType, true);
                    m_ObjConfHelp.m_objPDCtrl.Set_NoiseParameters(NoiseControlEnum.Enable_NoiseRandom, false);
                    msgCntConfigg.MsgHdrPld.AddRange(m_ObjConfHelp.m_objPDCtrl.m_databuffer_PDC);
                    objFullCallibFWPkts.msgList.Add(msgCntConfigg);

                    msgCntConfigg = new FwMsgCfg(false, false, sopType, true);
                    m_ObjConfHelp.m_objPDCtrl.Set_NoiseParameters(NoiseControlEnum.Clr_BurstMode, false);
                    msgCntConfigg.MsgHdrPld.AddRange(m_ObjConfHelp.m_objPDCtrl.m_databuffer_PDC);
                    objFullCallibFWPkts.msgList.Add(msgCntConfigg);

                    msgCntConfigg = new FwMsgCfg(false, false, sopType, true);
                    m_ObjConfHelp.m_objPDCtrl.Set_NoiseParameters(NoiseControlEnum.Disable_NoiseRandom, false);
                    msgCntConfigg.MsgHdrPld.AddRange(m_ObjConfHelp.m_objPDCtrl.m_databuffer_PDC);
                    objFullCallibFWPkts.msgList.Add(msgCntConfigg);

                    //Noise Group 2: Level 2 , Const Resolution 1
                    msgCntConfigg = new FwMsgCfg(false, false, sopType, true);
                    // Unlike the first phase, the amplitude and level here come from the noiseGrup
                    // selection above.
                    m_ObjConfHelp.m_objPDCtrl.Set_NoiseDACData(Noise_Amp, 3.3, noiseGrup, false);
                    msgCntConfigg.MsgHdrPld.AddRange(m_ObjConfHelp.m_objPDCtrl.m_databuffer_PDC);
                    objFullCallibFWPkts.msgList.Add(msgCntConfigg);

                    //Noise on alternate lines
                    msgCntConfigg = new FwMsgCfg(false, false, sopType, true);
                    m_ObjConfHelp.m_objPDCtrl.Set_NoiseParameters(NoiseControlEnum.Enable_NoiseGrup, false);
                    msgCntConfigg.MsgHdrPld.AddRange(m_ObjConfHelp.m_objPDCtrl.m_databuffer_PDC);
                    objFullCallibFWPkts.msgList.Add(msgCntConfigg);



                    msgCntConfigg = new FwMsgCfg(false, false, sopType, true);
                    // Second BIST burst of ExpBISTCnt messages, sent with group noise on.
                    m_ObjConfHelp.m_objPDCtrl.Send_BISTTestData_GrpNoise_AltCCline(ExpBISTCnt, sopType, 0);
                    msgCntConfigg.MsgHdrPld.AddRange(m_ObjConfHelp.m_objPDCtrl.m_databuffer_PDC);
                    objFullCallibFWPkts.msgList.Add(msgCntConfigg);

                    msgCntConfigg = new FwMsgCfg(false, false, sopType, true);
                    // Switches the controller to Configuration9 as the last command in the group.
                    m_ObjConfHelp.m_objPDCtrl.SetControllerConfiguration(ControllerConfigEnum.Configuration9_HSADC_CCLINEMEAS_SPPRT_RCV);
                    msgCntConfigg.MsgHdrPld.AddRange(m_ObjConfHelp.m_objPDCtrl.m_databuffer_PDC);
                    objFullCallibFWPkts.msgList.Add(msgCntConfigg);


                    m_ObjConfHelp.m_objPDCtrl.IsTesterCommEn = true;


                    // Replaces the group only after every command was added. An exception earlier
                    // in the sequence leaves the previous group in place.
                    m_ObjConfHelp.MessageGroup_AfterPDC = objFullCallibFWPkts;
                }
                retVal = true;
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.AllException, "TEST_PD_PHY_ALL_5_Receiver_Interference_Rejection()->" + ex, DebLogIdentifier.UI);
            }

            return retVal;
        }


        #endregion

        /// <summary>
        /// Delegates to the firmware validation routine, passing the test's PD validation helper
        /// explicitly.
        /// </summary>
        public override PDTestResult Validate()
        {
            return Validate_NoiseTestCase_FW_ValidationData(m_ObjPD2Helper);
        }

        #region Validate
        /// <summary>
        /// Starts from a low-priority result. If an exception is logged, that result is returned
        /// with whatever was added to it before the throw.
        /// </summary>
        private PDTestResult Validate_NoiseTestCase_FW_ValidationData(PDValidationHelper m_ObjPD2Helper)
        {
            PDTestResult ObjTestCase = new PDTestResult(TestValidationPriority.Low);


            try
            {

                // Index checking is turned off and tester communication is turned on before the
                // execution status is read.
                m_ObjPD2Helper.m_SupportedPDModes_Details.SkipIndexCheck = true;
                m_ObjConfHelp.m_objPDCtrl.IsTesterCommEn = true;

                // Noise groups are graded only after a successful execution status. Any other
                // status gives Cannot_Decide without looking at the counts.
                PDMTestExecutionStatus objExecStat = m_ObjPD2Helper.ValidateExecutionStatus(true);
                if (objExecStat == PDMTestExecutionStatus.Success)
                {

                    ObjTestCase = ValidateNoiseGrup(ObjTestCase);


                }
                else
                {
                    ObjTestCase.UpdateTestResult(TestResult.Cannot_Decide);
                    ObjTestCase.UpdateTestDesc("Check the test case execution status", -1, false);
                }
            }
            catch (Exception ex)
            {
                // Exceptions are only logged here, so the caller still receives ObjTestCase.
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
            finally
            {
                // This wait of 5 * 1000 runs on every path, including after an exception, before
                // the result is returned.
                PDValidationHelper.WaitFor(5 * 1000);
            }

            return ObjTestCase;
        }

        /// <summary>
        /// Adds per-condition results to ObjTestCase and returns the same object.
        /// </summary>
        private PDTestResult ValidateNoiseGrup(PDTestResult ObjTestCase)
        {
            // This call runs before the shared list objLsNoiseGrup is read below.
            m_ObjConfHelp.m_objPDCtrlGen2.TestCaseOptimization_Receiver_Interference_Rejection();
            List<NoiseGrupDataModel> objListNosieGrupInfo = BeltaRex.PD_Helper.objLsNoiseGrup;

            // A null list returns ObjTestCase without any noise-group results attached.
            if (objListNosieGrupInfo != null)
            {
                PDTestResult testCondition_SNK_2x = new PDTestResult(PDM_TestConditions.NoiseIN_And_SINK_2x.DeclaredName(), "");
                PDTestResult testCondition_SNK_1x = new PDTestResult(PDM_TestConditions.NoiseIN_And_SINK_1x.DeclaredName(), "");

                PDTestResult objTestData_Grup1_Sink1X = new PDTestResult("TX Group 1 Noise Snk", "TEST.PD.PHY.ALL.5#1");
                PDTestResult objTestData_Grup1_Sink2X = new PDTestResult("TX Group 1 Noise Src", "TEST.PD.PHY.ALL.5#1");

                PDTestResult objTestData_Grup2 = new PDTestResult("TX Group 2 Noise", "TEST.PD.PHY.ALL.5#2");
                PDTestResult objTestData_Grup3 = new PDTestResult("TX Group 3 Noise", "TEST.PD.PHY.ALL.5#3");

                PDTestResult objTestData_VCONN5V_Grup1 = new PDTestResult("TX Group 1 Noise", "TEST.PD.PHY.ALL.5#1");
                PDTestResult objTestData_VCONN5V_Grup2_Grup3 = new PDTestResult("TX Group 2_3 Noise", "TEST.PD.PHY.ALL.5#4");

                PDTestResult objTestData_VCONN0V_Grup1 = new PDTestResult("TX Group 1 Noise", "TEST.PD.PHY.ALL.5#1");
                PDTestResult objTestData_VCONN0V_Grup2_Grup3 = new PDTestResult("TX Group 2_3 Noise", "TEST.PD.PHY.ALL.5#4");

                // For SrcAccept_DP the two containers are renamed to the VCONN5V and VCONN0V
                // conditions. The 2x container holds the 5 V results and the 1x container holds
                // the 0 V results.
                if (ModuleHelper.DUTType == USBPDDeviceType.SrcAccept_DP)
                {
                    testCondition_SNK_2x = new PDTestResult(PDValidationHelper.GetTestConditionName(PDM_TestConditions.VCONN5V), "");
                    testCondition_SNK_1x = new PDTestResult(PDValidationHelper.GetTestConditionName(PDM_TestConditions.VCONN0V), "");
                }

                // Sink responders and both cable types are graded on both conditions: group 1 sink
                // and group 3 under SINK_1x, and group 1 and group 2 under SINK_2x.
                if (ModuleHelper.DUTType == USBPDDeviceType.SinkResponder || 
                    ModuleHelper.DUTType == USBPDDeviceType.CableDFP || ModuleHelper.DUTType == USBPDDeviceType.CableUFP)//Sink test: PImp low and high
                {
                    //Group 1 check pass or fail. mandatory group 1 if dut is sink
                    objTestData_Grup1_Sink1X = CheckCurrentNoiseGrup(objTestData_Grup1_Sink1X,
                    objListNosieGrupInfo, HSADCUserDat.Normal_Noise_Grup_1_Snk, PDM_TestConditions.NoiseIN_And_SINK_1x);
                    testCondition_SNK_1x.AddTest(objTestData_Grup1_Sink1X);

                    //Group 3 check pass or fail
                    objTestData_Grup3 = CheckCurrentNoiseGrup(objTestData_Grup3,
                    objListNosieGrupInfo, HSADCUserDat.Normal_Noise_Grup_3, PDM_TestConditions.NoiseIN_And_SINK_1x);
                    testCondition_SNK_1x.AddTest(objTestData_Grup3);


                    objTestData_Grup1_Sink2X = CheckCurrentNoiseGrup(objTestData_Grup1_Sink2X,
                    objListNosieGrupInfo, HSADCUserDat.Normal_Noise_Grup_1, PDM_TestConditions.NoiseIN_And_SINK_2x);
                    testCondition_SNK_2x.AddTest(objTestData_Grup1_Sink2X);

                    objTestData_Grup2 = CheckCurrentNoiseGrup(objTestData_Grup2,
                    objListNosieGrupInfo, HSADCUserDat.Normal_Noise_Grup_2, PDM_TestConditions.NoiseIN_And_SINK_2x);
                    testCondition_SNK_2x.AddTest(objTestData_Grup2);

                }
                else if (ModuleHelper.DUTType == USBPDDeviceType.SinkInitiator)//Only Sink
                {
                    //Group 1 check pass or fail. mandatory group 1 if dut is sink
                    objTestData_Grup1_Sink1X = CheckCurrentNoiseGrup(objTestData_Grup1_Sink1X,
                    objListNosieGrupInfo, HSADCUserDat.Normal_Noise_Grup_1_Snk, PDM_TestConditions.NoiseIN_And_SINK_1x);
                    // A sink initiator is graded only on the SINK_1x condition, with group 1 sink
                    // and group 3.
                    testCondition_SNK_1x.AddTest(objTestData_Grup1_Sink1X);

                    //Group 3 check pass or fail
                    objTestData_Grup3 = CheckCurrentNoiseGrup(objTestData_Grup3,
                    objListNosieGrupInfo, HSADCUserDat.Normal_Noise_Grup_3, PDM_TestConditions.NoiseIN_And_SINK_1x);
                    testCondition_SNK_1x.AddTest(objTestData_Grup3);

                }
                else if (ModuleHelper.DUTType == USBPDDeviceType.SrcInitiator)//Only Source
                {
                    // A source initiator is graded only on the SINK_2x condition, with group 1 and
                    // group 2.
                    objTestData_Grup1_Sink2X = CheckCurrentNoiseGrup(objTestData_Grup1_Sink2X,
                    objListNosieGrupInfo, HSADCUserDat.Normal_Noise_Grup_1, PDM_TestConditions.NoiseIN_And_SINK_2x);
                    testCondition_SNK_2x.AddTest(objTestData_Grup1_Sink2X);

                    objTestData_Grup2 = CheckCurrentNoiseGrup(objTestData_Grup2,
                    objListNosieGrupInfo, HSADCUserDat.Normal_Noise_Grup_2, PDM_TestConditions.NoiseIN_And_SINK_2x);
                    testCondition_SNK_2x.AddTest(objTestData_Grup2);
                }
                else if (ModuleHelper.DUTType == USBPDDeviceType.SrcAccept_DP)//Sink Source , Pimp Low/High, Vconn: 5V & 0
                {

                    //Source Sink Test 2x
                    objTestData_VCONN5V_Grup1 = CheckCurrentNoiseGrup(objTestData_VCONN5V_Grup1,
                    objListNosieGrupInfo, HSADCUserDat.DP_VDM_BIST_Grup_1, PDM_TestConditions.VCONN5V);
                    // Group 1 at VCONN 5 V gets its own result in the 2x container.
                    testCondition_SNK_2x.AddTest(objTestData_VCONN5V_Grup1);

                    // Groups 2 and 3 are checked into the same result object one after the other,
                    // so the second check updates the result the first one set. The object is
                    // attached only after both checks.
                    objTestData_VCONN5V_Grup2_Grup3 = CheckCurrentNoiseGrup(objTestData_VCONN5V_Grup2_Grup3,
                    objListNosieGrupInfo, HSADCUserDat.DP_VDM_BIST_Grup_2, PDM_TestConditions.VCONN5V);

                    objTestData_VCONN5V_Grup2_Grup3 = CheckCurrentNoiseGrup(objTestData_VCONN5V_Grup2_Grup3,
                    objListNosieGrupInfo, HSADCUserDat.DP_VDM_BIST_Grup_3, PDM_TestConditions.VCONN5V);
                    testCondition_SNK_2x.AddTest(objTestData_VCONN5V_Grup2_Grup3);

                    //Sink Source Test 1x
                    objTestData_VCONN0V_Grup1 = CheckCurrentNoiseGrup(objTestData_VCONN0V_Grup1,
                    objListNosieGrupInfo, HSADCUserDat.DP_VDM_BIST_Grup_1, PDM_TestConditions.VCONN0V);

                    // The 0 V checks mirror the 5 V ones, using VCONN0V as the condition and the
                    // 1x container.
                    testCondition_SNK_1x.AddTest(objTestData_VCONN0V_Grup1);

                    objTestData_VCONN0V_Grup2_Grup3 = CheckCurrentNoiseGrup(objTestData_VCONN0V_Grup2_Grup3,
                    objListNosieGrupInfo, HSADCUserDat.DP_VDM_BIST_Grup_2, PDM_TestConditions.VCONN0V);

                    objTestData_VCONN0V_Grup2_Grup3 = CheckCurrentNoiseGrup(objTestData_VCONN0V_Grup2_Grup3,
                    objListNosieGrupInfo, HSADCUserDat.DP_VDM_BIST_Grup_3, PDM_TestConditions.VCONN0V);
                    testCondition_SNK_1x.AddTest(objTestData_VCONN0V_Grup2_Grup3);

                }

                // The containers attached here must match the ones filled above for each DUT type.
                // Any DUT type not listed gets no noise-group results attached at all.
                if (ModuleHelper.DUTType == USBPDDeviceType.SinkResponder || ModuleHelper.DUTType == USBPDDeviceType.SrcAccept_DP || 
                    ModuleHelper.DUTType == USBPDDeviceType.CableDFP || ModuleHelper.DUTType == USBPDDeviceType.CableUFP)//Sink test: PImp low and high
                {
                    ObjTestCase.AddTest(testCondition_SNK_1x);
                    ObjTestCase.AddTest(testCondition_SNK_2x);
                }
                else if (ModuleHelper.DUTType == USBPDDeviceType.SinkInitiator)//Only Sink
                {
                    ObjTestCase.AddTest(testCondition_SNK_1x);
                }
                else if (ModuleHelper.DUTType == USBPDDeviceType.SrcInitiator)//Only Source
                {
                    ObjTestCase.AddTest(testCondition_SNK_2x);
                }
            }

            // Returns the caller's object; no new result is created here.
            return ObjTestCase;
        }

        /// <summary>
        /// Grades one noise group under one test condition and returns the same ObjTestCase with
        /// its result and description updated.
        /// </summary>
        private PDTestResult CheckCurrentNoiseGrup(PDTestResult ObjTestCase, List<NoiseGrupDataModel> objNosieGrupInfo, HSADCUserDat currentNoiseGrup, PDM_TestConditions TstCondition)
        {

            try
            {
                if (TstCondition == PDM_TestConditions.VCONN5V || TstCondition == PDM_TestConditions.VCONN5V)
                {
                    TstCondition = PDM_TestConditions.VCONN5V;
                }
                if (TstCondition == PDM_TestConditions.VCONN0V || TstCondition == PDM_TestConditions.VCONN0V)
                {
                    TstCondition = PDM_TestConditions.VCONN0V;
                }

                // Only the first entry that matches both the noise group and the test condition is
                // graded. Any further matches are ignored.
                NoiseGrupDataModel grup = objNosieGrupInfo.Find(x => x.NoiseGrup == currentNoiseGrup && x.TestConditon == TstCondition);
                if (grup != null)
                {

                    // A missing GoodCRC is checked first, so it fails the group even when fewer
                    // BIST messages than expected were sent. Example: 13362 BIST sent with 13360
                    // GoodCRC gives Fail.
                    if (grup.GoodCRCCount < grup.BISTSentCount)
                    {
                        ObjTestCase.UpdateTestResult(TestResult.Fail);
                        ObjTestCase.UpdateTestDesc(string.Format("{0} failed to sent the {1} message for {2} initiated {3} message."
                                                                , OriginType.DUT.DeclaredName(), MsgType.GoodCRC.DeclaredName(),
                                                                OriginType.TESTER.DeclaredName(), MsgType.BIST_Msg.DeclaredName())
                                                                + string.Format(" Counts: {0}={1}, {2}={3}.", MsgType.BIST_Msg.DeclaredName(), grup.BISTSentCount,
                                                                MsgType.GoodCRC.DeclaredName(), grup.GoodCRCCount), -1, false);
                    }
                    else
                    {
                        // Example: 13000 BIST sent with 13000 GoodCRC gives Cannot_Decide with
                        // Missing = 13362 - 13000 = 362.
                        if (grup.BISTSentCount < ExpBISTCnt)
                        {
                            ObjTestCase.UpdateTestResult(TestResult.Cannot_Decide);

                            ObjTestCase.UpdateTestDesc(string.Format("{0} message count mismatch: Sent = {1}, Missing = {2}."
                                                                , MsgType.BIST_Msg.DeclaredName(), grup.BISTSentCount,
                                                                ExpBISTCnt - grup.BISTSentCount), -1, false);
                        }
                        else
                        {

                            // Pass requires at least ExpBISTCnt BIST messages and at least as many
                            // GoodCRC messages as BIST messages, for example 13362 and 13362.
                            ObjTestCase.UpdateTestResult(TestResult.Pass);
                            ObjTestCase.UpdateTestDesc(string.Format("{0} count {1} , {2} count {3}"
                                                                , MsgType.BIST_Msg.DeclaredName(), grup.BISTSentCount,
                                                                MsgType.GoodCRC.DeclaredName(), grup.GoodCRCCount), -1, false);
                        }
                    }


                    // The counts are logged for every group that was found, whatever its result.
                    FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.PD_Validation, string.Format("{0}-> {1}={2} {3}={4}.", MethodBase.GetCurrentMethod().Name, MsgType.BIST_Msg.DeclaredName(), grup.BISTSentCount,
                                                                MsgType.GoodCRC.DeclaredName(), grup.GoodCRCCount), DebLogIdentifier.UI);
                }
                else
                {
                    // A group or condition absent from the reported list gives Cannot_Decide
                    // rather than Fail.
                    ObjTestCase.UpdateTestResult(TestResult.Cannot_Decide);
                    ObjTestCase.UpdateTestDesc(string.Format("Check the Group {0}", currentNoiseGrup), -1, false);
                }
            }
            catch (Exception ex)
            {
                // Exceptions are logged and the object is returned with whatever result was set
                // before the throw.
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }


            return ObjTestCase;
        }
        #endregion
    }
}
