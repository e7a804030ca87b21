/*
 * Builds and checks a bus idle detection test for a USB PD device under test. When no
 * multi-capture HSADC is present, ConstructAfterPDCMessageGroup queues a sequence of controller
 * commands into a message group stored as MessageGroup_AfterPDC. Those commands set up CC-line
 * noise generation, configure the HSADC and send BIST idle-noise test data. Configure builds that
 * group before calling the base configuration, unless the firmware-implemented path is selected.
 * Validate runs only on multi-capture hardware: for each supported PD mode it finds the first BIST
 * Carrier Mode message and its GoodCRC, then decodes that mode's HSADC capture to judge bus idle.
 * The sopType field is shared by all these steps.
 */
using AppFrameWork;
using BeltaRex;
using System;
using TestCaseHelper;
using NorveVo;
using SelvaDex;
using System.Collections.Generic;
using System.Reflection;
using System.Windows.Forms;
using NorveVo.AMS_validation;
using System.Linq;
using USB_PDModule.USBPD_Rev2;

namespace USB_PDModule.USBPD_Rev2.Phylayer_Test_cases
{
    /// <summary>
    /// This test case verifies the USBPD2.0 PHY All and PHY All Revd4 Rev15 2.3.1.4.6 a Bus idle detection
    /// </summary>

    [TestCaseImplementation(TestCaseEnum.TEST_PD_PHY_ALL_4_Bus_Idle_Detection_FW)]
    class TEST_PD_PHY_ALL_4_Bus_Idle_Detection : USBPD_2_TestCase
    {
        /// <summary>
        /// Holds the test condition of the PD mode that the Validate loop is currently processing.
        /// It is passed to the helper to decide the SOP type and the HSADC capture selection.
        /// </summary>
        private PDM_TestConditions currentTestCondition { get; set; }
        public override SupportedPDMode m_SupportedPDVersion { get; set; }

        /// <summary>
        /// Starts as SOP and is switched to SOPPrime for a CableReset device, or in Validate when
        /// the helper declines the condition. Nothing in this class sets it back to SOP, so once
        /// Validate switches it, every later mode and ValidateFirstBISTMessage use SOPPrime.
        /// </summary>
        SOP_TYPE sopType = SOP_TYPE.SOP;
        /// <summary>
        /// Private, initialized to true and never reassigned in this class. The second branch of
        /// the message-group builder is therefore the one that runs.
        /// </summary>
        bool isNewAPIConfig = true;

        /// <summary>
        /// Overloaded constructor for initialization
        /// </summary>
        /// <param name="objtstCaseDetails"></param>
        /// <param name="tstrUtil"></param>
        /// <param name="valHelper"></param>
        public TEST_PD_PHY_ALL_4_Bus_Idle_Detection(TestCaseDetails objtstCaseDetails, USBPDConfigHelper tstrUtil, PDValidationHelper valHelper)
            : base(objtstCaseDetails, tstrUtil, valHelper)
        {
            this.sopType = SOP_TYPE.SOP;
            // HSADC capture is requested in the stimulus requisites at construction, so the
            // setting is in place before any Configure call.
            this.m_ObjConfHelp.m_Stmr_Requisites.EnableHSADC = true;
            // Taken from the host at construction. Configure uses it to choose between the
            // firmware path and building the message group here.
            IsFWImple = FWAppObj.FWHost.PDMCurrentTestFWImpl;
        }

        /// <summary>
        /// PreConfigure
        /// </summary>
        /// <returns></returns>
        public override bool PreConfigure()
        {
            // No extra preparation; the base implementation decides the result.
            return base.PreConfigure();
        }

        /// <summary>
        /// Configure
        /// </summary>
        /// <returns></returns>
        public override bool Configure()
        {
            // ret is set to true on both paths. An exception is written to the UI debug log and is
            // not rethrown.
            bool ret = true;
            try
            {
                // On the firmware-implemented path, no after-PDC message group is built here and
                // only the base configuration runs.
                if (IsFWImple)
                {
                    ret = true;
                    base.Configure();
                }
                else
                {
                    // A CableReset device is expected at two Vconn levels, and the helper is told
                    // to run two test conditions. Validate clears ExpVconnLev in its finally
                    // block, so these entries do not carry over into the next run.
                    if (ModuleHelper.DUTType == USBPDDeviceType.CableReset)
                    {
                        m_ObjConfHelp.ExpVconnLev.Add(AppFrameWork.VconnVoltage.USBPD_3_X_Volt);
                        m_ObjConfHelp.ExpVconnLev.Add(AppFrameWork.VconnVoltage.USBPD_TYP_Volt);
                        m_ObjPD2Helper.TestConditionCount = 2;
                    }
                    // The group is built before base.Configure, so MessageGroup_AfterPDC and
                    // sopType are already set when the base configuration runs.
                    ConstructAfterPDCMessageGroup();
                    TesterFields_Validation g = new TesterFields_Validation();
                    // A freshly constructed TesterFields_Validation object is handed to the helper
                    // to update the tester fields.
                    m_ObjPD2Helper.UpdateTesterField_BU_Validation(g);
                    base.Configure();
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.UI, string.Format("{0} {1}", MethodBase.GetCurrentMethod().Name, ex));
            }
            return ret;
        }

        public override bool ConstructAfterPDCMessageGroup()
        {
            // Exceptions are logged to the UI debug log and swallowed. If one occurs, the line
            // that re-enables tester communication at the end of the try block is skipped.
            bool ret = false;
            try
            {
                // On multi-capture hardware, the test is started through the group command path
                // instead of a hand-built message list.
                if (RealTimeDataModule.HSADCHelper.IsHSADCMultiCap)
                {
                    // Asks the helper for a condition id for this test case, passing 2 together
                    // with the test case enum.
                    int CondnId = m_ObjPD2Helper.SetTestId(2, ObjTestCaseDetails.TestCaseEnum);
                    if (ModuleHelper.DUTType == USBPDDeviceType.CableReset)
                        sopType = SOP_TYPE.SOPPrime;
                    // IscaptiveCable is read through .Value. If it has no value, this throws
                    // InvalidOperationException, which the catch below logs.
                    m_ObjConfHelp.AddTestInitToGrpCmdPhyTest(CondnId, m_ObjPD2Helper.IscaptiveCable.Value);
                }
                else
                {
                    // Tester communication is turned off while the controller calls below fill
                    // m_databuffer_PDC. It is turned back on once the group is complete.
                    m_ObjConfHelp.m_objPDCtrl.IsTesterCommEn = false;
                    FwMsgGrp fwMsgGrp = new FwMsgGrp();
                    if (ModuleHelper.DUTType == USBPDDeviceType.CableReset)
                        sopType = SOP_TYPE.SOPPrime;
                    // Every step in either branch follows the same pattern. It creates an
                    // FwMsgCfg, calls one controller setter, then copies m_databuffer_PDC into
                    // that message's header and payload. The copy must stay directly after its own
                    // setter call so that each message carries that step's bytes, and list order
                    // is the order in which the messages are queued.
                    if (!this.isNewAPIConfig)
                    {
                        //BUS Idle detection - Disable Noise Generation 
                        FwMsgCfg fwMsgCfgIdleNoise = new FwMsgCfg(false, false, sopType);
                        // These first four messages disable the CC-line noise sources and set the
                        // Gen2 noise amplitude DAC to the reference voltage for both values, so
                        // the bus starts without injected noise.
                        m_ObjConfHelp.m_objPDCtrl.Set_NoiseParameters(NoiseControlEnum.CCLine_NoiseEnable, false);
                        fwMsgCfgIdleNoise.MsgHdrPld.AddRange(m_ObjConfHelp.m_objPDCtrl.m_databuffer_PDC);
                        fwMsgGrp.msgList.Add(fwMsgCfgIdleNoise);

                        fwMsgCfgIdleNoise = new FwMsgCfg(false, false, sopType);
                        m_ObjConfHelp.m_objPDCtrl.Set_NoiseParameters(NoiseControlEnum.Gen1_CCNoiseEnable, false);
                        fwMsgCfgIdleNoise.MsgHdrPld.AddRange(m_ObjConfHelp.m_objPDCtrl.m_databuffer_PDC);
                        fwMsgGrp.msgList.Add(fwMsgCfgIdleNoise);

                        fwMsgCfgIdleNoise = new FwMsgCfg(false, false, sopType);
                        m_ObjConfHelp.m_objPDCtrl.Set_NoiseParameters(NoiseControlEnum.Gen2_SyncType3_NoiseDisable, false);
                        fwMsgCfgIdleNoise.MsgHdrPld.AddRange(m_ObjConfHelp.m_objPDCtrl.m_databuffer_PDC);
                        fwMsgGrp.msgList.Add(fwMsgCfgIdleNoise);

                        fwMsgCfgIdleNoise = new FwMsgCfg(false, false, sopType);
                        m_ObjConfHelp.m_objPDCtrl.Set_NoiseDACData(ModuleHelper.NOISE_REF_VOLT, ModuleHelper.NOISE_REF_VOLT, NoiseEnum.Gen2NoiseAmplitude);
                        fwMsgCfgIdleNoise.MsgHdrPld.AddRange(m_ObjConfHelp.m_objPDCtrl.m_databuffer_PDC);
                        fwMsgGrp.msgList.Add(fwMsgCfgIdleNoise);
                        //BUS Idle detection - Disable Noise Generation 

                        //PDC Init Configuration


                        fwMsgCfgIdleNoise = new FwMsgCfg(false, false, sopType);
                        // Controller initialization for BMC idle detection is queued after the
                        // noise shutdown and before the HSADC setup.
                        m_ObjConfHelp.m_objPDCtrl.SetControllerConfiguration(ControllerConfigEnum.TC_PD1205_Bmc_Idle_Detection_Init);
                        fwMsgCfgIdleNoise.MsgHdrPld.AddRange(m_ObjConfHelp.m_objPDCtrl.m_databuffer_PDC);   
                        fwMsgGrp.msgList.Add(fwMsgCfgIdleNoise);

                        // Unlike the other messages, the HSADC configuration is always tagged SOP,
                        // whatever sopType holds.
                        fwMsgCfgIdleNoise = new FwMsgCfg(false, false, SOP_TYPE.SOP);
                        m_ObjConfHelp.m_objPDCtrl.ConfigHsadc(20, 8);
                        fwMsgCfgIdleNoise.MsgHdrPld.AddRange(m_ObjConfHelp.m_objPDCtrl.m_databuffer_PDC);
                        fwMsgGrp.msgList.Add(fwMsgCfgIdleNoise);

                        fwMsgCfgIdleNoise = new FwMsgCfg(false, false, sopType);
                        // Queued last in this branch, so the BIST idle-noise data goes out only
                        // after noise and capture are configured.
                        m_ObjConfHelp.m_objPDCtrl.Send_BISTTestData_IdleNoise_CCline(1, sopType, 1);
                        fwMsgCfgIdleNoise.MsgHdrPld.AddRange(m_ObjConfHelp.m_objPDCtrl.m_databuffer_PDC);
                        fwMsgGrp.msgList.Add(fwMsgCfgIdleNoise);
                    }
                    else
                    {
                        //Enable LF Noise
                        FwMsgCfg fwMsgCfgIdleNoise = new FwMsgCfg(false, false, sopType);
                        // The LF noise controller configuration is queued first. It is followed by
                        // BIST idle-noise data sent with a last argument of 0, while the later
                        // call near the end of this branch uses 1.
                        m_ObjConfHelp.m_objPDCtrl.SetControllerConfiguration(ControllerConfigEnum.TC_PD1XXX_Gen1_LFNoise);
                        fwMsgCfgIdleNoise.MsgHdrPld.AddRange(m_ObjConfHelp.m_objPDCtrl.m_databuffer_PDC);
                        fwMsgGrp.msgList.Add(fwMsgCfgIdleNoise);

                        fwMsgCfgIdleNoise = new FwMsgCfg(false, false, sopType);
                        m_ObjConfHelp.m_objPDCtrl.Send_BISTTestData_IdleNoise_CCline(1, sopType, 0);
                        fwMsgCfgIdleNoise.MsgHdrPld.AddRange(m_ObjConfHelp.m_objPDCtrl.m_databuffer_PDC);
                        fwMsgGrp.msgList.Add(fwMsgCfgIdleNoise);


                        fwMsgCfgIdleNoise = new FwMsgCfg(false, false, sopType);
                        // Sets the Gen1 CC noise variable resistor, then the Gen1 LF noise
                        // parameter.
                        m_ObjConfHelp.m_objPDCtrl.Set_NoiseVarRes(NoiseEnum.Gen1_CCNoiseVarRes);
                        fwMsgCfgIdleNoise.MsgHdrPld.AddRange(m_ObjConfHelp.m_objPDCtrl.m_databuffer_PDC);
                        fwMsgGrp.msgList.Add(fwMsgCfgIdleNoise);

                        fwMsgCfgIdleNoise = new FwMsgCfg(false, false, sopType);
                        m_ObjConfHelp.m_objPDCtrl.Set_NoiseParameters(NoiseControlEnum.Gen1_LF_NoiseEnable, false);
                        fwMsgCfgIdleNoise.MsgHdrPld.AddRange(m_ObjConfHelp.m_objPDCtrl.m_databuffer_PDC);
                        fwMsgGrp.msgList.Add(fwMsgCfgIdleNoise);
                        //Enable LF Noise

                        //Enable Gen2 Noise
                        fwMsgCfgIdleNoise = new FwMsgCfg(false, false, sopType);
                        // The LF CC-line noise parameter and both Gen2 sync noise enables are
                        // queued one after another.
                        m_ObjConfHelp.m_objPDCtrl.Set_NoiseParameters(NoiseControlEnum.LFNoise_CCLine_Enable, false);
                        fwMsgCfgIdleNoise.MsgHdrPld.AddRange(m_ObjConfHelp.m_objPDCtrl.m_databuffer_PDC);
                        fwMsgGrp.msgList.Add(fwMsgCfgIdleNoise);

                        fwMsgCfgIdleNoise = new FwMsgCfg(false, false, sopType);
                        m_ObjConfHelp.m_objPDCtrl.Enable_DisableGen2_Noise(NoiseControlEnum.Gen2_Sync1_NoiseEnable);
                        fwMsgCfgIdleNoise.MsgHdrPld.AddRange(m_ObjConfHelp.m_objPDCtrl.m_databuffer_PDC);
                        fwMsgGrp.msgList.Add(fwMsgCfgIdleNoise);

                        fwMsgCfgIdleNoise = new FwMsgCfg(false, false, sopType);
                        m_ObjConfHelp.m_objPDCtrl.Enable_DisableGen2_Noise(NoiseControlEnum.Gen2_Sync2_NoiseEnable);
                        fwMsgCfgIdleNoise.MsgHdrPld.AddRange(m_ObjConfHelp.m_objPDCtrl.m_databuffer_PDC);
                        fwMsgGrp.msgList.Add(fwMsgCfgIdleNoise);

                        //Enable Gen2 Noise
                        fwMsgCfgIdleNoise = new FwMsgCfg(false, false, sopType);
                        // Low-frequency noise parameters come next, followed by the two
                        // variable-resistor counts.
                        m_ObjConfHelp.m_objPDCtrl.Set_NoiseParameters(NoiseControlEnum.LowFreqNoise, false);
                        fwMsgCfgIdleNoise.MsgHdrPld.AddRange(m_ObjConfHelp.m_objPDCtrl.m_databuffer_PDC);
                        fwMsgGrp.msgList.Add(fwMsgCfgIdleNoise);

                        fwMsgCfgIdleNoise = new FwMsgCfg(false, false, sopType);
                        // The count from ModuleHelper is cast to byte. In the default unchecked
                        // context, a value above 255 would keep only its low 8 bits.
                        m_ObjConfHelp.m_objPDCtrl.Set_NoiseVarResG2(NoiseControlEnum.LFNoise_CCLine_VarREs750k, (byte)ModuleHelper.NOISE_750kCOUNT);
                        fwMsgCfgIdleNoise.MsgHdrPld.AddRange(m_ObjConfHelp.m_objPDCtrl.m_databuffer_PDC);
                        fwMsgGrp.msgList.Add(fwMsgCfgIdleNoise);

                        fwMsgCfgIdleNoise = new FwMsgCfg(false, false, sopType);
                        m_ObjConfHelp.m_objPDCtrl.Set_NoiseVarResG2(NoiseControlEnum.LFNoise_CCLine_VarREs5M, (byte)ModuleHelper.NOISE_5MCount);
                        fwMsgCfgIdleNoise.MsgHdrPld.AddRange(m_ObjConfHelp.m_objPDCtrl.m_databuffer_PDC);
                        fwMsgGrp.msgList.Add(fwMsgCfgIdleNoise);

                        //BUS Idle detection - Disable Noise Generation 
                        fwMsgCfgIdleNoise = new FwMsgCfg(false, false, sopType);
                        // Configures Gen2 sync type 3 noise, the Gen2 amplitude DAC at the
                        // reference voltage, and the generic Gen2 BMC transition noise, in that
                        // order.
                        m_ObjConfHelp.m_objPDCtrl.Set_NoiseParameters(NoiseControlEnum.Gen2_SyncType3_NoiseEnable, false);
                        fwMsgCfgIdleNoise.MsgHdrPld.AddRange(m_ObjConfHelp.m_objPDCtrl.m_databuffer_PDC);
                        fwMsgGrp.msgList.Add(fwMsgCfgIdleNoise);

                        fwMsgCfgIdleNoise = new FwMsgCfg(false, false, sopType);
                        m_ObjConfHelp.m_objPDCtrl.Set_NoiseDACData(ModuleHelper.NOISE_REF_VOLT, ModuleHelper.NOISE_REF_VOLT, NoiseEnum.Gen2NoiseAmplitude);
                        fwMsgCfgIdleNoise.MsgHdrPld.AddRange(m_ObjConfHelp.m_objPDCtrl.m_databuffer_PDC);
                        fwMsgGrp.msgList.Add(fwMsgCfgIdleNoise);

                        fwMsgCfgIdleNoise = new FwMsgCfg(false, false, sopType);
                        m_ObjConfHelp.m_objPDCtrl.Set_NoiseParameters(NoiseControlEnum.GenericGen2_Noise_BMCTransition, false);
                        fwMsgCfgIdleNoise.MsgHdrPld.AddRange(m_ObjConfHelp.m_objPDCtrl.m_databuffer_PDC);
                        fwMsgGrp.msgList.Add(fwMsgCfgIdleNoise);

                        //BUS Idle detection - Disable Noise Generation 

                        //PDC Init Configuration

                        fwMsgCfgIdleNoise = new FwMsgCfg(false, false, SOP_TYPE.SOP);
                        // The HSADC is configured with the same arguments as in the other branch,
                        // again tagged SOP rather than sopType.
                        m_ObjConfHelp.m_objPDCtrl.ConfigHsadc(20, 8);
                        fwMsgCfgIdleNoise.MsgHdrPld.AddRange(m_ObjConfHelp.m_objPDCtrl.m_databuffer_PDC);
                        fwMsgGrp.msgList.Add(fwMsgCfgIdleNoise);

                        fwMsgCfgIdleNoise = new FwMsgCfg(false, false, sopType);
                        // The second BIST idle-noise send uses a last argument of 1, after the
                        // noise and HSADC setup above.
                        m_ObjConfHelp.m_objPDCtrl.Send_BISTTestData_IdleNoise_CCline(1, sopType, 1);
                        fwMsgCfgIdleNoise.MsgHdrPld.AddRange(m_ObjConfHelp.m_objPDCtrl.m_databuffer_PDC);
                        fwMsgGrp.msgList.Add(fwMsgCfgIdleNoise);


                        fwMsgCfgIdleNoise = new FwMsgCfg(false, false, sopType);
                        // The BIST Gen2 noise controller configuration opens a block of four LF
                        // peak-to-peak noise parameters.
                        m_ObjConfHelp.m_objPDCtrl.SetControllerConfiguration(ControllerConfigEnum.TC_3535_BIST_GEN2_Noise);
                        fwMsgCfgIdleNoise.MsgHdrPld.AddRange(m_ObjConfHelp.m_objPDCtrl.m_databuffer_PDC);
                        fwMsgGrp.msgList.Add(fwMsgCfgIdleNoise);

                        fwMsgCfgIdleNoise = new FwMsgCfg(false, false, sopType);
                        m_ObjConfHelp.m_objPDCtrl.Set_NoiseParameters(NoiseControlEnum.LFNoise_PP_amp, false);
                        fwMsgCfgIdleNoise.MsgHdrPld.AddRange(m_ObjConfHelp.m_objPDCtrl.m_databuffer_PDC);
                        fwMsgGrp.msgList.Add(fwMsgCfgIdleNoise);

                        fwMsgCfgIdleNoise = new FwMsgCfg(false, false, sopType);
                        m_ObjConfHelp.m_objPDCtrl.Set_NoiseParameters(NoiseControlEnum.LFNoise_PP_prob, false);
                        fwMsgCfgIdleNoise.MsgHdrPld.AddRange(m_ObjConfHelp.m_objPDCtrl.m_databuffer_PDC);
                        fwMsgGrp.msgList.Add(fwMsgCfgIdleNoise);

                        fwMsgCfgIdleNoise = new FwMsgCfg(false, false, sopType);
                        m_ObjConfHelp.m_objPDCtrl.Set_NoiseParameters(NoiseControlEnum.LFNoise_PP, false);
                        fwMsgCfgIdleNoise.MsgHdrPld.AddRange(m_ObjConfHelp.m_objPDCtrl.m_databuffer_PDC);
                        fwMsgGrp.msgList.Add(fwMsgCfgIdleNoise);

                        fwMsgCfgIdleNoise = new FwMsgCfg(false, false, sopType);
                        m_ObjConfHelp.m_objPDCtrl.Set_NoiseParameters(NoiseControlEnum.LFNoise_PP_Enable, false);
                        fwMsgCfgIdleNoise.MsgHdrPld.AddRange(m_ObjConfHelp.m_objPDCtrl.m_databuffer_PDC);
                        fwMsgGrp.msgList.Add(fwMsgCfgIdleNoise);

                        fwMsgCfgIdleNoise = new FwMsgCfg(false, false, sopType);
                        // The start configuration is queued after all the peak-to-peak parameters,
                        // so those values are already in the group ahead of it.
                        m_ObjConfHelp.m_objPDCtrl.SetControllerConfiguration(ControllerConfigEnum.TC_3535_BIST_GEN2_Noise_Start);
                        fwMsgCfgIdleNoise.MsgHdrPld.AddRange(m_ObjConfHelp.m_objPDCtrl.m_databuffer_PDC);
                        fwMsgGrp.msgList.Add(fwMsgCfgIdleNoise);

                    }
                    // Only the non-multi-capture branch assigns the group. On multi-capture
                    // hardware, MessageGroup_AfterPDC is left as it was.
                    this.m_ObjConfHelp.MessageGroup_AfterPDC = fwMsgGrp;
                }
                // Runs on both hardware paths, restoring tester communication that the builder
                // turned off.
                this.m_ObjConfHelp.m_objPDCtrl.IsTesterCommEn = true;
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.UI, string.Format("{0} {1}", MethodBase.GetCurrentMethod().Name, ex));
            }
            return ret;
        }

        /// <summary>
        /// Validate
        /// </summary>
        /// <returns></returns>
        public override PDTestResult Validate()
        {
            // Without multi-capture hardware, the loop is skipped and an empty result object is
            // returned.
            PDTestResult ObjTestResults = new PDTestResult();
            try
            {
                if (RealTimeDataModule.HSADCHelper.IsHSADCMultiCap)
                {
                    PDTestResult ObjPhyTestResults = new PDTestResult(MainTestResultHeading, ReportingConstants.RtfFlatColor);
                    base.Validate();

                    // The loop reads DictPDModes[iCnt] for iCnt from 0 to Count-1, so the keys
                    // must be exactly 0, 1, 2 and so on. A missing key throws
                    // KeyNotFoundException, which the catch logs, returning only the modes added
                    // so far.
                    Dictionary<int, PDModeDetails> DictPDModes = m_ObjPD2Helper.m_SupportedPDModes_Details.DictPDModeIndex;
                    List<AtomicMessageSequence> AMSList = this.m_ObjConfHelp.StrmServ.GetAMSList_PortA;
                    List<PDMessage> TMsgList = this.m_ObjConfHelp.StrmServ.ObjCClinestreamer_PortA.TotalmsgList;
                    // Starts at port A. SetHSADCUUTType can change it by reference before it is
                    // given to the protocol decoder.
                    PD_PORT_Type PortForTime = PD_PORT_Type.A_PORT;

                    for (int iCnt = 0; iCnt < DictPDModes.Count; iCnt++)
                    {
                        PDTestResult pDTestResult = new PDTestResult("PD3 Mode", ReportingConstants.RtfFlatColor);
                        pDTestResult.TestName = DictPDModes[iCnt].TestCondition.ToString();

                        // These defaults are placeholders. SetHSADCUUTType assigns
                        // conditionToExecute through out and may replace hSADCDUTType through ref.
                        HSADCVcVltLev conditionToExecute = HSADCVcVltLev.USBPD_3_X_Volt;
                        PDTestResult ObjtestResult_BusIdle = new PDTestResult("Check BusIdle", "TEST.PD.PHY.ALL.4#1");
                        HSADCDUTType hSADCDUTType = HSADCDUTType.CABLE_PD;

                        this.currentTestCondition = DictPDModes[iCnt].TestCondition;
                        // When the helper reports that this condition should not run as is,
                        // sopType switches to SOPPrime. The switch affects the BIST search and the
                        // bus idle check for this mode and every later mode.
                        if (!m_ObjPD2Helper.ExecuteOnTestCondition(currentTestCondition))
                        {
                            sopType = SOP_TYPE.SOPPrime;

                        }

                        this.m_ObjPD2Helper.SetHSADCUUTType(currentTestCondition, ref PortForTime, ref hSADCDUTType, out conditionToExecute);
                        // The BIST exchange is checked on the CC-line message list before the
                        // HSADC capture is read, and failures are recorded on this mode's result.
                        ValidateFirstBISTMessage(TMsgList, pDTestResult, iCnt);

                        string GettBoundCapFile;
                        bool CaptureStatus;
                        // Returns the path of the capture file for this DUT type and voltage
                        // condition, and reports through CaptureStatus whether a capture was
                        // found.
                        GettBoundCapFile = FWAppObj.FWHost.RTDataManager.HSADCCfg.GetCapture(HSADCUserDat.USB_PD, hSADCDUTType, conditionToExecute, out CaptureStatus);

                        if (CaptureStatus)
                        {
                            FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.UI, "Referred : " + GettBoundCapFile + " for validation");
                            PDProtocolDecode ObjPdDecode = new PDProtocolDecode(PortForTime, true);
                            // The capture file is decoded for the port chosen above, and the
                            // decoder is then passed to the helper's bus idle check.
                            ObjPdDecode.Init_Msg(GettBoundCapFile, true, false, EyeCrossPoint.UNKNOWN);
                            NoiseValidationParam objnoiseValidationParam = new NoiseValidationParam(470, true, 50);
                            // The check writes its outcome into ObjtestResult_BusIdle, using the
                            // noise parameters built on the line above and the mode index iCnt.
                            m_ObjPD2Helper.ValidateBusIdle(ObjtestResult_BusIdle, ObjPdDecode, sopType, objnoiseValidationParam, true, iCnt);
                        }
                        else
                        {
                            // A missing capture marks this mode Incomplete. The unfilled bus idle
                            // result is still attached below.
                            pDTestResult.UpdateTestResult(TestResult.Incomplete);
                            pDTestResult.UpdateTestDesc("Incomplete capture. Please run the test case again");
                        }
                        pDTestResult.AddTest(ObjtestResult_BusIdle);

                        ObjTestResults.AddTest(pDTestResult);
                    }
                }

            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
            finally
            {
                // Runs even after an exception, so the Vconn levels that Configure added for a
                // CableReset device are cleared for the next run.
                m_ObjConfHelp.ExpVconnLev = new List<VconnVoltage>();
            }
            return ObjTestResults;
        }

        /// <summary>
        /// Validate First BIST Message
        /// </summary>
        /// <param name="MsgLst"></param>
        /// <param name="TestCondition"></param>
        /// <param name="i"></param>
        private void ValidateFirstBISTMessage(List<PDMessage> MsgLst, PDTestResult TestCondition, int i)
        {
            // Searches the messages in the i-th mode's window for the first BIST Carrier Mode data
            // message of the current sopType. It checks that the device acknowledged it with
            // GoodCRC, then marks the next BIST message so later validation skips it. Outcomes are
            // written into the TestCondition result passed in, and exceptions are logged and
            // swallowed.
            try
            {
                int IndMsgS, IndMsgE;

                // Gets the start and end indices of the window of messages that belong to mode i.
                m_ObjPD2Helper.m_SupportedPDModes_Details.GetAssertionPacketStSpInd(i, out IndMsgS, out IndMsgE, MsgLst);
                ValidateMsgSeq validateMsgSeq = new ValidateMsgSeq(MsgType.DataMsg24, true, 0, sopType, 0, MsgTypeSec.BIST_Carrier_Mode);
                PDMessage BIST_Message = m_ObjPD2Helper.GetPDMsgFromList(MsgLst, validateMsgSeq, IndMsgS, true, IndMsgE);
                if (BIST_Message != null)
                {
                    // If no GoodCRC is found, the search for the next BIST message starts just
                    // after the first one.
                    int SearchId = BIST_Message.ActualGlobalIndex + 1;
                    TestCondition.MapPacketDetails(BIST_Message, null, null, true, "First BIST message");

                    int BistGoodCRCIndex;
                    m_ObjPD2Helper.GetPDMsgResponseFromList(MsgLst, BIST_Message.ActualGlobalIndex + 1, validateMsgSeq, out BistGoodCRCIndex);
                    // Only an index above 0 counts as a found GoodCRC. With 0 or less, the step is
                    // marked Fail and the search position stays at the message after the BIST.
                    if (BistGoodCRCIndex > 0)
                    {
                        // The search for the next BIST message continues from the GoodCRC's index.
                        SearchId = BistGoodCRCIndex;
                    }
                    else
                    {
                        TestCondition.UpdateTestResult(TestResult.Fail);
                        TestCondition.UpdateTestDesc(string.Format("DUT failed to respond with GoodCRC for BIST {0}{1} message", SelvaDex.UsbPDHelper.PacketDesc, BIST_Message.ActualGlobalIndex));
                    }

                    ValidateMsgSeq validateMsgSec = new ValidateMsgSeq(MsgType.DataMsg24, true, 0, sopType, 0, MsgTypeSec.BIST_Carrier_Mode);
                    // Searches from SearchId with an end argument of 0, where the first search
                    // used the window's end index.
                    PDMessage BistRecMsg = m_ObjPD2Helper.GetPDMsgFromList(MsgLst, validateMsgSec, SearchId, true, 0);
                    //ignore validation of the next BIST message from the tester
                    if (BistRecMsg != null)
                    {
                        // Records an ignore rule keyed on the second BIST message's global index,
                        // so validation that reads IgnoreList will skip it.
                        ComValIgnMod BistRecModMsgIgnore = new ComValIgnMod(BistRecMsg.ActualGlobalIndex, false, CommonValTypeEn.IgnoreMsgSeq, false, null, false, AMSName.Invalid, MsgType.Vendor_Structured_VDM, VDM_CMD.Attention, VDM_CMD_Type.Initiator);
                        m_ObjPD2Helper.IgnoreList.Add(BistRecModMsgIgnore);
                    }
                }
                else
                {
                    // If no BIST message is found in the window, the mode is marked Incomplete.
                    TestCondition.UpdateTestResult(TestResult.Incomplete);
                    TestCondition.UpdateTestDesc("Tester failed to initiate BIST message");
                }
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
        }
        /// <summary>
        /// Issues a noise setup directly on the controller, one call after another, without copying
        /// m_databuffer_PDC into a message group. It differs from the queued sequence in its DAC
        /// arguments and uses the three PP setters in place of the separate peak-to-peak
        /// parameters. It also leaves out the LF CC-line enable, the HSADC setup and the Gen2 noise
        /// configuration and start steps.
        /// </summary>
        private void RunTimeInitialize()
        {
            m_ObjConfHelp.m_objPDCtrl.SetControllerConfiguration(ControllerConfigEnum.TC_PD1XXX_Gen1_LFNoise);
            m_ObjConfHelp.m_objPDCtrl.Send_BISTTestData_IdleNoise_CCline(1, sopType, 0);
            m_ObjConfHelp.m_objPDCtrl.Set_NoiseVarRes(NoiseEnum.Gen1_CCNoiseVarRes);
            m_ObjConfHelp.m_objPDCtrl.Set_NoiseParameters(NoiseControlEnum.Gen1_LF_NoiseEnable, false);
            m_ObjConfHelp.m_objPDCtrl.Enable_DisableGen2_Noise(NoiseControlEnum.Gen2_Sync1_NoiseEnable);
            m_ObjConfHelp.m_objPDCtrl.Enable_DisableGen2_Noise(NoiseControlEnum.Gen2_Sync2_NoiseEnable);
            m_ObjConfHelp.m_objPDCtrl.Set_NoiseParameters(NoiseControlEnum.LowFreqNoise, false);
            m_ObjConfHelp.m_objPDCtrl.Set_NoiseVarResG2(NoiseControlEnum.LFNoise_CCLine_VarREs750k, (byte)ModuleHelper.NOISE_750kCOUNT);
            m_ObjConfHelp.m_objPDCtrl.Set_NoiseVarResG2(NoiseControlEnum.LFNoise_CCLine_VarREs5M, (byte)ModuleHelper.NOISE_5MCount);
            m_ObjConfHelp.m_objPDCtrl.Set_NoiseParameters(NoiseControlEnum.Gen2_SyncType3_NoiseEnable, false);
            // Here the DAC is set with the reference voltage and 3.3 for the Gen1 variable
            // resistor, with an extra true argument. The queued sequence instead sets the Gen2
            // amplitude at the reference voltage for both values.
            m_ObjConfHelp.m_objPDCtrl.Set_NoiseDACData(ModuleHelper.NOISE_REF_VOLT, 3.3, NoiseEnum.Gen1_CCNoiseVarRes, true);
            m_ObjConfHelp.m_objPDCtrl.Set_NoiseParameters(NoiseControlEnum.GenericGen2_Noise_BMCTransition, false);
            m_ObjConfHelp.m_objPDCtrl.Set_Noise_Parameters_PP_1();
            m_ObjConfHelp.m_objPDCtrl.Set_Noise_Parameters_PP_2();
            m_ObjConfHelp.m_objPDCtrl.Set_Noise_Parameters_PP_3();
            // As in the queued sequence, the BIST idle-noise call with a last argument of 1 comes
            // after all noise settings.
            m_ObjConfHelp.m_objPDCtrl.Send_BISTTestData_IdleNoise_CCline(1, sopType, 1);
        }
    }
}
