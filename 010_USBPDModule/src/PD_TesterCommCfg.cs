/*
 * Drives a USB Power Delivery tester controller through one shared instance. It loads power-on
 * defaults, applies per-mode sink, VDM and revision settings, and brings up a PD contract while
 * the data streamer captures CC-line messages and ADC channels. It then checks the captured
 * traffic for VBUS level, Rp level, fast role swap and chunked messaging. Most checks read the
 * streamer's live message list and the real-time data manager, so a capture must first be started
 * by SimulatePDContract or Start_Service and later ended by Stop_Service, which saves traces and
 * result tables. Timing rests on WaitFor busy-waits and on polling loops that count captured
 * messages.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using BeltaRex;
using TestCaseHelper;
using System.Threading;
using System.Xml.Serialization;
using System.IO;
using AppFrameWork;
using Microsoft.Win32;
using System.Reflection;
using SelvaDex;
using NorveVo;


namespace USB_PDModule
{
/// <summary>
/// The constructor is private, so callers get the object through GetTesterCommCfgObject. Its public
/// fields are the way test engines pass settings in: flags such as pdappActiveCTS, IsPD3CTSrunning,
/// m_bEnLSADCValidation and configvdm are set before SimulatePDContract or DebugLogging read them.
/// </summary>
public class PD_TesterCommCfg
    {
        /// <summary>
        /// Shared instance handed out by GetTesterCommCfgObject. It is created on the first request
        /// and replaced whenever a caller asks for a new instance.
        /// </summary>
        static PD_TesterCommCfg TesterCommCfgObj;

        /// <summary>
        /// Integer view of LSADC_FPGA_SUB_SAMPLE, so it returns whatever the last write set: 1000
        /// right after construction, and 100 once the list-based SimulatePDContract has finished
        /// normally.
        /// </summary>
        public int m_SubsamplingRatio { get { return ((int)LSADC_FPGA_SUB_SAMPLE); } }

        /// <summary>
        /// Creates the instance on first use. Passing bCreateNewInstance as true runs the
        /// constructor again, which resends the whole startup configuration to the controller;
        /// references held by earlier callers keep pointing at the previous object. This call never
        /// passes the dual-port flag, so every instance is built with bDualPortTesting false.
        /// </summary>
        public static PD_TesterCommCfg GetTesterCommCfgObject(bool bCreateNewInstance = false)
        {
            if (TesterCommCfgObj == null || bCreateNewInstance)
                TesterCommCfgObj = new PD_TesterCommCfg();
            return TesterCommCfgObj;
        }

        /// <summary>
        /// Read-only view of m_iProtCapStartInd, which DebugLogging sets back to 0 at the start of
        /// every test.
        /// </summary>
        public int ProtCapStartInd { get { return m_iProtCapStartInd; } }
        public Generate_BRIVATRA_Report_Module objReport = null;

        BrivatraCaptureData objMasterCapture = null;


        /// <summary>
        /// Load index switched off at the start of the LSADC_Configuration overload of
        /// SimulatePDContract; nothing in this class changes it from 0.
        /// </summary>
        int iEloadInd = 0;
        int m_ResetDelay_s = 2;
        /// <summary>
        /// Source capabilities the tester advertises when it is not in ProvidePowerMode. When the
        /// list is empty at contract time, one fixed-supply profile is built from the Configure_PDC
        /// voltage and current.
        /// </summary>
        public List<PowerProfile> Src_PDOs = null;
        /// <summary>
        /// Filled from the captured Source_Capabilities only while it is empty, so later contracts
        /// reuse the first list until a caller clears or replaces it.
        /// </summary>
        public List<PsTestSelection> PDOList = null;
        public DataStreamService m_StrmSrv = null;
        public Rev3Helper objHelper = null;
        public PD_Controller objTester = null;
        public BeltaRex.C2Gen2.PD_Controller_C2Gen2 objTesterGen2 = null;
        WaveformCapture wvfmCaptur = null;

        /// <summary>
        /// Subsampling value passed to StartStreamer. The initializer gives 100, the constructor
        /// ends by setting 1000, the default-channel streamer path sets 1000, and the list-based
        /// SimulatePDContract writes 100 when it completes.
        /// </summary>
        public uint LSADC_FPGA_SUB_SAMPLE = 100;
        /// <summary>
        /// Baseline CC-line message count for the first VerifyChangeInMsgCount overload. That
        /// method measures new messages from here and then moves the baseline to the current count,
        /// so consecutive calls each see only the messages that arrived since the previous call.
        /// </summary>
        public int m_PresentMsgInd = 0;
        public int m_PrevMsgind = 0;

        public List<PDMessage> m_msgList = null;
        /// <summary>
        /// Message counts recorded by GetMsgCount. ValidateCollision_Avoidance starts a search at
        /// each recorded position, and ValidateRp replaces the list with an empty one afterwards.
        /// </summary>
        List<int> PDmsgsInd = new List<int>();
        /// <summary>
        /// Set by SimulatePDContract from the Capabilities element of the two messages it looks up
        /// after the contract.
        /// </summary>
        public bool IsDUTUnChunked = false;

        public int m_Delaytimeout_mS = 40;
        public USBPDDeviceType Devtype = USBPDDeviceType.USBPD_DRP;
        public ControllerConfigEnum ControllerMode = ControllerConfigEnum.ProvidePowerMode;
        public bool IsPD3CTSrunning = false;
        public bool isCustomConfigRequired = true;
        private int m_iProtCapStartInd = 0;
        public uint m_DUT_PDRevType = 0;
        public int m_VDM_Version = 0;
        private ControllerConfigEnum ModeTstr = ControllerConfigEnum.ProvidePowerMode;
        /// <summary>
        /// Channel that GetRpAssertionvalue samples to read the Rp level in the gap between two
        /// messages.
        /// </summary>
        public LSADC_Channel CclinePDC = LSADC_Channel.Lsadc_Cc2_Vol;
        public LSADC_Channel VconnChnl = LSADC_Channel.Lsadc_Cc3_Vol;
        public bool m_bEnLSADCValidation = true;
        public bool m_bIsExtraEn = false;
        /// <summary>
        /// VDM response settings read by ConfigureVDM_PDC. The Custom_Cfg paths build it, and the
        /// list-based SimulatePDContract sets it back to null on normal completion, so each
        /// contract rebuilds it.
        /// </summary>
        public ConfigVDMonPDC configvdm = null;
        public bool EnableRa_CC1 = false;
        /// <summary>
        /// When true, and the IOP detach path is not requested, Stop_Service sends RestFirmware to
        /// the controller before it stops the streamer.
        /// </summary>
        public bool IsDetachReq = true; 
        /// <summary>
        /// Selects the branch Custom_Cfg takes and the mode passed to report generation in
        /// DebugLogging. Modes that Custom_Cfg does not list get no custom configuration.
        /// </summary>
        public PDAppMode pdappActiveCTS = PDAppMode.None;
        public int m_StopServiceDelay = 2000;
        public int m_iPDRevNumber_Deter = 1;
        public int m_iPDRevNumber_PD3 = 2;
        public int m_VDMRevNumber_Deter = 0;
        public bool IsVDM3AConfig = false;
        public bool Is_BMC_PROT_IGN_PPS_selected = false;
        /// <summary>
        /// Depth counter that bounds the re-checks in ValidateRpVal; SimulatePDContract resets it
        /// before each PD3 check.
        /// </summary>
        private int Rprecurssivebreak = 0;
        public bool isExterpoweredbit = true;
        /// <summary>
        /// Request configuration type used for PPS requests by the LSADC_Configuration overload of
        /// SimulatePDContract; the list overload always passes EnablePpsRequestCfg.
        /// </summary>
        public Request_Cfg_Type IsCustomConfigReqd_PPS = Request_Cfg_Type.EnablePpsRequestCfg;
        /// <summary>
        /// Name given to the streamer and the saved trace for the running test. DebugLogging sets
        /// it from the test ID at start and clears it at stop; the service methods fill it from
        /// their own test name only while it is still empty.
        /// </summary>
        public string m_testID = "";

        //D-2 multiport testing items
        bool bDualPortTesting = false;

        /// <summary>
        /// Test Status Update
        /// </summary>
        public TestStatusUpdater objTestStatusCtrl = null;

        /// <summary>
        /// Creates every helper object and then sends the startup configuration through objTester.
        /// The subsampling value is written after that configuration has been sent, so it is 1000
        /// when construction ends.
        /// </summary>
        PD_TesterCommCfg(bool bIsDualPort = false)
        {
            objReport = new Generate_BRIVATRA_Report_Module();
            objMasterCapture = new BrivatraCaptureData();
            objTestStatusCtrl = new TestStatusUpdater();
            m_StrmSrv = DataStreamService.getDatastreamerServiceObj(false);
            objTester = new PD_Controller();
            objTesterGen2 = new BeltaRex.C2Gen2.PD_Controller_C2Gen2(objTester);
            Src_PDOs = new List<PowerProfile>();
            PDOList = new List<PsTestSelection>();
            objHelper = new Rev3Helper();
            m_msgList = new List<PDMessage>();
            IsPD3CTSrunning = false;
            wvfmCaptur = new WaveformCapture();
            bDualPortTesting = bIsDualPort;
            SetTesterDefaultCfgInStartup();
            LSADC_FPGA_SUB_SAMPLE = 1000;
        }

        public void SetTesterDefaultCfgInStartup()
        {
            try
            {
                // Every controller command in this method goes to the port named by the static
                // PD_Controller.CommPORT, so that port is chosen first: Port_2 when port B is
                // enabled, otherwise Port_1.
                if (ModuleHelper.IsPort_B_EN)
                    PD_Controller.CommPORT = CommunicationPORT.Port_2;
                else
                    PD_Controller.CommPORT = CommunicationPORT.Port_1;

                // Both electronic loads are switched off before the firmware reset, and the reset
                // goes before the scaling and messaging settings, which are spaced by fixed waits
                // of 100 to 200 ms.
                objTester.ConfigEload(1, 0, false, 0, false);
                objTester.ConfigEload(2, 0, false, 0, false);
                objTester.SetControllerConfiguration(ControllerConfigEnum.RestFirmware);
                WaitFor(100);
                objTester.SetControllerConfiguration(ControllerConfigEnum.AutoCapScalingOff);
                WaitFor(100);
                objTester.SetControllerConfiguration(ControllerConfigEnum.CapScalingOff);
                WaitFor(200);
                objTester.SetControllerConfiguration(ControllerConfigEnum.SendDataMessaages);
                WaitFor(200);

                // Port 2 is put into consume-power and transmit mode before the remaining defaults
                // are applied on the chosen port.
                Port_2_PDC();

                // Sets the source-capability delay after VBUS on to the spec minimum and the
                // packet delays and three PS_RDY delays to zero. The error-injection options
                // (premature EOP, flipped EOP bits, inter-frame gap) are each set with a zero
                // value.
                objTester.ConfigSrcCapDelayAfterVBusON(PDSpecLimits.tTypeCSendSourceCap_Min, true, true, 1);
                objTester.ConfigNotToSendPkt(true, MsgType.Vdm, VDM_CMD.Attention_CMD, true);
                objTester.ConfigurePktDelay(MsgType.Vdm, Type_of_Msg.AssertionMessage, 0, false);

                objTester.SetControllerConfiguration(ControllerConfigEnum.EnableDMA_DataChannel);
                objTester.Configure_PS_Ready_Delay(PS_RDY_Type.PS_READY_ON_CCline, 0, true);
                objTester.Configure_PS_Ready_Delay(PS_RDY_Type.PS_ON_TO_PS_READY, 0, true);
                objTester.Configure_PS_Ready_Delay(PS_RDY_Type.PS_READY_TO_SRC_VALID, 0, true);
                objTester.Configure_SOP(true);

                objTester.Configure_InterFrameGap_PktDelay_GoodCRC(0, false);
                objTester.Configure_Premature_EOP(true, 0);
                objTester.Flip_EOP_Bits(true, 0);
                objTester.FR_swap_Enable(true);
                objTester.CfgCnt_Not_To_Send_Packet(0, MsgType.Vdm, VDM_CMD.Attention_CMD, true);
                objTester.QC_Legacy_start_Cmd(false, false);
                objTester.CClineThresholdfor_FRswapDetection(0, 0);

                //set LSADC read interval to 10mS
                AppFrameWork.FWAppObj.FWHost.RTDataManager.LS_ADC_DECODE_TIMER = 10;
                objTester.ConfigureBISTDelayDet(timeout_ms: 0, enable: false);
                objTester.Config_BIST_Alternate_0_1(EnableFixedData: false, ResetPtrPerPkt: false);
            }
            catch (Exception ex)
            {
                // A failure stops the remaining startup writes and is only logged; the constructor
                // still completes and sets the subsampling value.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Debug, "PD_TesterCommCfg -> SetTesterDefaultCfgInStartup()" + ex, DebLogIdentifier.Primary);
            }
        }
        
        
        /// <summary>
        /// Saves the static CommPORT, points it at Port_2 to switch that port to ConsumePowerMode
        /// and TransmitPacket with 200 ms waits, then restores the saved port so later commands go
        /// to the port the caller chose.
        /// </summary>
        private void Port_2_PDC()
        {
            try
            {
                CommunicationPORT testerport = PD_Controller.CommPORT;
                PD_Controller.CommPORT = CommunicationPORT.Port_2;
                objTester.SetControllerConfiguration(ControllerConfigEnum.ConsumePowerMode);
                WaitFor(200);
                objTester.SetControllerConfiguration(ControllerConfigEnum.TransmitPacket);
                WaitFor(200);
                PD_Controller.CommPORT = testerport;
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Critic, string.Format("Port_2_PDC -> {0}", ex), DebLogIdentifier.Primary);
            }
        }

        /// <summary>
        /// Applies configvdm to the controller. configvdm must be non-null: a null value makes the
        /// first access throw, and the exception is only logged.
        /// </summary>
        public void ConfigureVDM_PDC(bool entermode_Ack = true)
        {
            try
            {
                // The condition reduces to bEnableVDM || bEnAllSOP || bEnOnlySOP. Any one of them
                // selects ReceiveVDM; only when all three are false is the partner-discarding
                // receive mode chosen. Example: the object built by Config_VDM_PriorTo_PDC has
                // bEnAllSOP true, so it gets ReceiveVDM followed by Respond_SOP_MSG.
                if (!(!configvdm.bEnableVDM && !configvdm.bEnAllSOP) || configvdm.bEnOnlySOP)
                    objTester.SetControllerConfiguration(ControllerConfigEnum.ReceiveVDM);
                else
                    objTester.SetControllerConfiguration(ControllerConfigEnum.ReceiveVDM_Discard_Partner_MSG);

                if (configvdm.bEnAllSOP)
                    objTester.SetControllerConfiguration(ControllerConfigEnum.Respond_SOP_MSG);
                if (configvdm.bEnOnlySOP)
                    objTester.SetControllerConfiguration(ControllerConfigEnum.Respond_Only_SOP_MSG);
                if (configvdm.configVDM_testerSink)
                    objTester.ConfigureDpAltModeVDM_TesterSinkMode(true, true, true, true);
                if (configvdm.configVDM_testerSource)
                    objTester.ConfigureDpAltModeVDM_TesterSourceMode();
                // Discover Identity responses for SOP and SOP' are both loaded from the same
                // DiscIDPDOlst words.
                if (configvdm.bconfigDiscIDSOP)
                    objTester.ConfigureDpAltModeVDM_DiscoverID_Response(SOP_TYPE.SOP, configvdm.DiscIDPDOlst);
                if (configvdm.bconfigDiscIDSOP_P)
                    objTester.ConfigureDpAltModeVDM_DiscoverID_Response(SOP_TYPE.SOP_P, configvdm.DiscIDPDOlst);
                // When entermode_Ack is false, the Enter Mode response is not configured at all.
                if (entermode_Ack)
                    objTester.ConfigureDpAltModeVDM_Enter_Mode_Resp(0xFF01u, false);
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Debug, "PD_TesterCommCfg-> ConfigureVDM_PDC()" + ex, DebLogIdentifier.Primary);
            }
        }

        /// <summary>
        /// Per-mode tester setup chosen by pdappActiveCTS; the list-based SimulatePDContract runs
        /// it after the Ra and SOP response settings and before ConfigureVDM_PDC. Deterministic
        /// tests get Deterministic_Cfg, the factory group gets Ra-dependent VDM setup, and PD2.0
        /// factory tests get revision numbers plus a default configvdm. Any other mode changes
        /// nothing.
        /// </summary>
        public void Custom_Cfg()
        {
            try
            {
                if (pdappActiveCTS == PDAppMode.Deterministic_Tests)
                {
                    Deterministic_Cfg();
                }
                else if (!Is_BMC_PROT_IGN_PPS_selected &&
                        (pdappActiveCTS == PDAppMode.QC4_0_Factory_Tests || pdappActiveCTS == PDAppMode.QC2_0_Factory_Tests ||
                        pdappActiveCTS == PDAppMode.CE_TBT_Cable_Tests || pdappActiveCTS == PDAppMode.PD3_0_Factory_Tests ||
                        pdappActiveCTS == PDAppMode.PD_PPS_Factory_Tests || pdappActiveCTS == PDAppMode.CE_Battery_Tests))
                {
                    // With Ra enabled and isCustomConfigRequired set, CE_TBT_QC4_SPT_custom_cfg
                    // rebuilds configvdm. Otherwise only the QC4 mode changes anything here
                    // (message and GoodCRC revision 1), and configvdm keeps its current value.
                    if (ModuleHelper.Enable_Ra && isCustomConfigRequired)
                        CE_TBT_QC4_SPT_custom_cfg();
                    else
                    {
                        if (pdappActiveCTS == PDAppMode.QC4_0_Factory_Tests)
                        {
                            objTester.SetTesterMsgRevNum(1, true);
                            objTester.Configure_GoodCRC_SpecRev(1);
                        }
                    }
                    // Sent for every mode of the factory group, whichever branch ran above.
                    objTester.ConfigureDpAltModeVDM_Enter_Mode_Resp(0xFF01u, false);
                }
                else if (pdappActiveCTS == PDAppMode.PD2_0_Factory_Tests)
                {
                    // The message revision comes from m_iPDRevNumber_PD3 (2 by default); the VDM
                    // revision is fixed at 1.
                    objTester.SetTesterMsgRevNum(m_iPDRevNumber_PD3, true);
                    objTester.SetVDMRevNum(1, true);
                    // An existing configvdm is kept as it is. Only a missing one is replaced by a
                    // default that answers Discover Identity on SOP' with the five words below and
                    // responds on all SOP types.
                    if (configvdm == null)
                    {

                        configvdm = new ConfigVDMonPDC();
                        //required to handle VDM messages if DUT sends it.
                        List<uint> lstDiscoverIDResp_RA = new List<uint>();
                        lstDiscoverIDResp_RA.Add(0xFF008041);
                        lstDiscoverIDResp_RA.Add(0x58000000);
                        lstDiscoverIDResp_RA.Add(0x00000000);
                        lstDiscoverIDResp_RA.Add(0x00030000);
                        lstDiscoverIDResp_RA.Add(0x00082E42);
                        configvdm.bconfigDiscIDSOP_P = true;
                        configvdm.bEnAllSOP = true;
                        configvdm.DiscIDPDOlst.AddRange(lstDiscoverIDResp_RA);
                    }
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Debug, "PD_TesterCommCfg-> Custom_Cfg()" + ex, DebLogIdentifier.Primary);
            }
        }
        
        /// <summary>
        /// In QC4 mode, first sets message and GoodCRC revision 1 and the sink capabilities. Then,
        /// in every mode, rebuilds configvdm through Config_VDM_PriorTo_PDC. Exceptions are caught
        /// without logging, so a failed controller write here leaves nothing in the debug log.
        /// </summary>
        public void CE_TBT_QC4_SPT_custom_cfg()
        {
            try
            {
                if (pdappActiveCTS == PDAppMode.QC4_0_Factory_Tests)
                {
                    objTester.SetTesterMsgRevNum(1, true);
                    objTester.Configure_GoodCRC_SpecRev(1);
                    objTester.SetSinkCapabilities(3, 5, 3, 12, 5, 20, 5);
                }
                Config_VDM_PriorTo_PDC();
            }
            catch (Exception)
            {
            }

        }


        
        /// <summary>
        /// Always replaces configvdm with a fresh object, so flags set on the previous object are
        /// lost. Callers that need the tester sink or source flags must set them after this call,
        /// as Deterministic_Cfg does. It also enables tester communication and loads five Discover
        /// Identity words for SOP' with responses on all SOP types.
        /// </summary>
        public void Config_VDM_PriorTo_PDC()
        {
            try
            {
                configvdm = new ConfigVDMonPDC();
                objTester.IsTesterCommEn = true;
                List<uint> lstDiscoverIDResp_RA = new List<uint>();
                lstDiscoverIDResp_RA.Add(0xFF008041);
                lstDiscoverIDResp_RA.Add(0x58000000);
                lstDiscoverIDResp_RA.Add(0x00000000);
                lstDiscoverIDResp_RA.Add(0x00030000);
                // IsVDM3AConfig selects the last word and is cleared at the end, so it applies to
                // one build only. A caller must set it again before each call that needs that
                // word.
                if (IsVDM3AConfig)
                    lstDiscoverIDResp_RA.Add(0x00082822);
                else
                    lstDiscoverIDResp_RA.Add(0x00082E42);
                
                configvdm.bconfigDiscIDSOP_P = true;
                configvdm.bEnAllSOP = true;
                configvdm.DiscIDPDOlst.AddRange(lstDiscoverIDResp_RA);
                IsVDM3AConfig = false;
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Debug, "DeterministicEngine-> Config_VDM_PDC()" + ex, DebLogIdentifier.Primary);
            }

        }

        /// <summary>
        /// Sink capabilities are three fixed profiles (5 V 3 A, 12 V 5 A, 20 V 5 A) whose
        /// externally-powered bit follows isExterpoweredbit. Message and VDM revisions come from
        /// m_iPDRevNumber_Deter and m_VDMRevNumber_Deter. IsTesterCommEn is set before the try
        /// block, so it stays set even if a later call throws.
        /// </summary>
        public void Deterministic_Cfg()
        {
            objTester.IsTesterCommEn = true;
            try
            {
                List<PowerProfile> lstPDOs = new List<PowerProfile>();
                PowerProfile PDO1 = new PowerProfile(5.0, 3.0, isExterpoweredbit,PowerSupplyType.FixedSupply,0,ProgrammablePowerSupplyType.None,0);
                PowerProfile PDO2 = new PowerProfile(12.0, 5.0, isExterpoweredbit, PowerSupplyType.FixedSupply, 0, ProgrammablePowerSupplyType.None, 0);
                PowerProfile PDO3 = new PowerProfile(20.0, 5, isExterpoweredbit, PowerSupplyType.FixedSupply, 0, ProgrammablePowerSupplyType.None, 0);
                lstPDOs.Add(PDO1);
                lstPDOs.Add(PDO2);
                lstPDOs.Add(PDO3);
                objTester.SetSinkCapabilities(lstPDOs);
                objTester.SetTesterMsgRevNum(m_iPDRevNumber_Deter, true);
                objTester.SetVDMRevNum(m_VDMRevNumber_Deter, true);
                objTester.Configure_GoodCRC_SpecRev(1);
                objTester.Enable_Disable_SinkTxOK(false);
                // The VDM build has to come first because it creates a new configvdm. The sink and
                // source flags set right after it are what make ConfigureVDM_PDC later configure
                // both DP alternate-mode roles.
                Config_VDM_PriorTo_PDC();
                configvdm.configVDM_testerSink = true;
                configvdm.configVDM_testerSource = true;
                // Follows the same rule as SimulatePDContract: with Ra enabled the tester answers
                // all SOP types, otherwise only SOP.
                if (ModuleHelper.Enable_Ra)
                    objTester.SetControllerConfiguration(ControllerConfigEnum.Respond_SOP_MSG);
                else
                    objTester.SetControllerConfiguration(ControllerConfigEnum.Respond_Only_SOP_MSG);

                // After enabling QC legacy mode, D+ and then D- are floated, each after a 50 ms
                // wait.
                objTester.EnableQcLegacyMode(true);
                WaitFor(50);
                objTester.FloatDatachnl(Datachannelmsg.D_PLUS, 0);
                WaitFor(50);
                objTester.FloatDatachnl(Datachannelmsg.D_MINUS, 0);
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Debug, "PD_TesterCommCfg-> Deterministic_Cfg()" + ex, DebLogIdentifier.Primary);
            }

        }

        /// <summary>
        /// Checks whether iExpPktCnt messages have arrived beyond m_PresentMsgInd. It always waits
        /// iInitTimeoutSecs + iEstTimeSecs seconds first, then checks once per second. With the
        /// defaults (1, 4, 2) it waits 3 s and checks up to three times with a 1 s wait after each,
        /// so about 6 s in the worst case. Whatever the outcome, m_PresentMsgInd then becomes the
        /// current count.
        /// </summary>
        public bool VerifyChangeInMsgCount(int iInitTimeoutSecs = 1, int iExpPktCnt = 4, int iEstTimeSecs = 2)
        {
            bool bPktReceived = false;
            try
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Debug, "CCLine Read Started :" + DateTime.Now.ToString(), DebLogIdentifier.Primary);
                int iPrevCnt = m_PresentMsgInd;
                int iTimeout_secs = 0;
                int iIntervalMs = 1000; //1000ms

                //Wait for ComplianceTestPacketSamplingDelay since some packets like source capabilities could be retransmitted
                //          on the control channel to make sure a packet is received
                WaitFor(iInitTimeoutSecs * iIntervalMs);

                WaitFor(iEstTimeSecs * iIntervalMs);

                // iTimeout_secs is incremented after each 1 s wait and the loop ends once it
                // exceeds iEstTimeSecs, which gives iEstTimeSecs + 1 checks in total.
                while (true)
                {
                    if (m_StrmSrv.GetCCLineMsg.Count >= m_PresentMsgInd + iExpPktCnt)
                    {
                        bPktReceived = true;
                        break;
                    }
                    WaitFor(iIntervalMs);
                    iTimeout_secs++;
                    if (iTimeout_secs > iEstTimeSecs)
                    {
                        break;
                    }
                }
                m_PresentMsgInd = m_StrmSrv.GetCCLineMsg.Count;
            }
            catch (Exception ex)
            {
                bPktReceived = false;
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Debug, "PD_TesterCommCfg -> VerifyChangeInMsgCount()" + ex, DebLogIdentifier.Primary);
            }
            return bPktReceived;
        }

        /// <summary>
        /// Waits until the capture holds at least expectedCount - variationcount messages sent by the given side,
        /// polling once a second for up to iEstTimeSecs seconds; true when reached.
        /// </summary>
        public bool VerifyChangeInMsgCount(TxType txType, int expectedCount, int variationcount = 0, int iEstTimeSecs = 2)
        {
            for (int iTimeout_secs = 0; ; iTimeout_secs++)
            {
                // Counts DUT messages (IsTesterMsg false) for TX_BY_DUT and tester messages for
                // any other TxType, across the whole capture rather than from a baseline. Example:
                // expectedCount 6 with variationcount 2 succeeds as soon as 4 such messages exist.
                int sent = m_StrmSrv.GetCCLineMsg.Count(msg => msg.IsTesterMsg != (txType == TxType.TX_BY_DUT));
                if (sent >= expectedCount - variationcount)
                    return true;
                // The count is checked before the timeout test, so with the default of 2 there are
                // checks at 0, 1 and 2 seconds and two 1 s waits.
                if (iTimeout_secs >= iEstTimeSecs)
                    return false;
                WaitFor(1000);
            }
        }

        /// <summary>
        /// Polls the controller's configured-message status every 500 ms until it reports
        /// completion, and returns the last completion flag. Either limit below ends the loop with
        /// false. Example: configWait 2 with a count stuck at 3 from the first poll ends on the
        /// fourth poll, the third one without progress.
        /// </summary>
        public bool VerifyIfFwConfigurationExecuted(int configWait)
        {
            bool bRes = false;
            int oldExecuteCnt = 0;
            int retryCount = 0;
            int iExecCnt = 0;
            const int MaxExecTimeout = 200;
            try
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Debug, string.Format("Waiting for configured commands to execute. configWait value is : {0}", configWait), DebLogIdentifier.Primary);
                FwConfigStatus fcfs = new FwConfigStatus();

                while (!fcfs.IsExecutionCompleted)
                {
                    var strTime = (DateTime.Now.ToString("MM /dd/yyyy hh:mm:ss.fff tt")) ?? "";

                    FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Debug, string.Format("Time start before each status read {0} : iExecCnt value is : {1}", strTime, iExecCnt), DebLogIdentifier.Primary);
                    //Added delay in status readback so as to get updated packet count
                    WaitFor(500);
                    fcfs = objTester.GetConfigureMsgsStatus(true);
                    FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Debug, " Fw Configuration :: ExecutedpckCount : " + fcfs.ExecutedpckCount.ToString() + " ExecutionCompleted" + fcfs.IsExecutionCompleted.ToString(), DebLogIdentifier.Primary);

                    if (!fcfs.IsExecutionCompleted)
                    {
                        // retryCount grows on every poll whose executed count matches the previous
                        // poll's, and it is never reset when the count moves again. Stalled polls
                        // therefore add up over the whole wait.
                        if (oldExecuteCnt == fcfs.ExecutedpckCount)
                        {
                            retryCount++;
                        }
                        if (retryCount > configWait)
                        {
                            FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Debug, " VerifyIfFwConfigurationExecuted() - Max retryCount reached but FW execution status was still incomplete" + retryCount.ToString(), DebLogIdentifier.Primary);
                            break;
                        }
                        iExecCnt++;
                        // 200 incomplete polls of about 500 ms each cap the wait at roughly 100 s,
                        // whatever configWait is.
                        if (iExecCnt >= MaxExecTimeout)
                        {
                            FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Debug, " VerifyIfFwConfigurationExecuted() - Max timeout reached but FW execution status was still incomplete" + MaxExecTimeout.ToString(), DebLogIdentifier.Primary);
                            break;
                        }

                    }
                    oldExecuteCnt = fcfs.ExecutedpckCount;
                    bRes = fcfs.IsExecutionCompleted;
                }
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Debug, " Fw Configuration END :: ExecutedpckCount : " + fcfs.ExecutedpckCount.ToString() + " ExecutionCompleted: " + fcfs.IsExecutionCompleted.ToString(), DebLogIdentifier.Primary);
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Debug, "VerifyIfFwConfigurationExecuted -->>" + ex, DebLogIdentifier.Primary);
            }
            return bRes;
        }

        /// <summary>
        /// Waits 100 ms per Source_Capabilities message in msglist. The count is capped at 200 (20
        /// s) when the current spec revision is Rev_1_0_Ver_1_3 and at 150 (15 s) otherwise.
        /// Examples: 12 messages give 1.2 s; 300 messages under a later revision give 15 s. An
        /// empty list still waits WaitFor's 1 ms minimum.
        /// </summary>
        public void SrccapRedundancy_delay(List<PDMessage> msglist)
        {
            List<PDMessage> lstsrccat = msglist.FindAll(s => s.msgType == MsgType.Source_Capabilities);
            int ipktCnt = lstsrccat.Count;
            FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Debug, string.Format("SourceCap message count:{0}", ipktCnt), DebLogIdentifier.Primary);
            if (PD_Controller.CurrentSpecRev == PD_Spec_Revision.Rev_1_0_Ver_1_3)
            {
                if (ipktCnt > 200)
                    ipktCnt = 200;
            }
            else
            {
                if (ipktCnt > 150)
                    ipktCnt = 150;
            }

            WaitFor(ipktCnt * 100);
        }

        /// <summary>
        /// Polls the capture once a second until it holds at least one Source_Capabilities message,
        /// for at most waitDelay seconds. The check runs before each wait, so an existing message
        /// returns at once and waitDelay 0 checks just once. Nothing is returned, so callers cannot
        /// tell whether a message arrived.
        /// </summary>
        public void SourceCapWaitDelay(int waitDelay = 30)
        {
            try
            {
                int iSrcPktCount = 0;
                while (iSrcPktCount <= 0){
                    List<PDMessage> cclineMsg = m_StrmSrv.GetCCLineMsg;
                    iSrcPktCount = cclineMsg.Count(x => x.msgType == MsgType.Source_Capabilities);
                    if(waitDelay > 0){
                        WaitFor(1000);
                        --waitDelay;
                    }else{
                        break;
                    }
                }
            }catch(Exception ex){
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Critic, ex.Message, DebLogIdentifier.Primary);
            }
        }

        /// <summary>
        /// Brings up a PD contract with the ADC channels given as an LSADC_Configuration. Order:
        /// load off, stop check, firmware reset, mode setup, message group, streamer start, Ra and
        /// SOP response mode, TransmitPacket, fixed waits, then validation of the messages after
        /// iPrevMsgCount. Unlike the list overload, it runs neither Custom_Cfg nor VDM setup and
        /// leaves the subsampling value and configvdm as they are.
        /// </summary>
        public ReturnStatus SimulatePDContract(ControllerConfigEnum tstrMode, RpValue tstrRP, 
                                                Configure_PDC cfgPDC, string Testname, bool IsPD3Validate, 
                                                LSADC_Configuration AdcChannelConfig, bool IsStreamerServiceStart = true, FwMsgGrp msgCfgGrp = null,
                                                int iEstMsgCnt = 8, Request_Cfg_Type reqCfgTy = Request_Cfg_Type.DefaultRequestCfg, bool EnableQD = false, bool EnableHsadc = false,
                                                bool bValidateReq = true, int subSamplingCnt = 100)
        {
            ReturnStatus retStatus = new ReturnStatus(true);
            try
            {
                ModeTstr = tstrMode;
                // These defaults serve every mode except ProvidePowerMode, which swaps the two
                // message types below. The pair later selects the two messages whose Capabilities
                // element decides IsDUTUnChunked.
                ControllerConfigEnum SetPDO = ControllerConfigEnum.SendSourceCap;
                MsgType ToValidate = MsgType.Src_Request;
                MsgType ToRead = MsgType.Source_Capabilities;

                objTester.ConfigEload(iEloadInd, 0, false, 0, false);
                // The stop flag is checked right after the load is switched off; a set flag
                // returns a failed "Test skipped" status before any firmware reset.
                if (FWAppObj.FWHost.StopRunSequence)
                {
                    retStatus.Status = false; 
                    retStatus.UpdateError("Test skipped");
                    return retStatus;
                }
                objTester.SetControllerConfiguration(ControllerConfigEnum.RestFirmware);
                FWAppObj.FWHost.UpdateStatusDelegate(new StatusObject(DateTime.Now.ToLongTimeString() + ": Start of PD-Contract, Tester Mode:" + tstrMode.DeclaredName()));
                objTester.SetControllerConfiguration(ControllerConfigEnum.AutoCapScalingOff);

                WaitFor(10);
                objTester.Config_tDebounceDelay(10);
                bool remarked = true;//added to mask bist carrier mode packet
                if (remarked) //added to mask bist carrier mode packet
                {
                    objTester.MaskPacketErrors(MaskPacketError.Unexpected_Packet);
                }
                WaitFor(10);
                objTester.SetControllerConfiguration(tstrMode);

                // When the tester provides power, the controller is given the Request it must
                // send: the fixed form normally, or the PPS form when cfgPDC.IsAPDO_Req is set.
                // cfgPDC is read on both paths, so it must be non-null.
                if (tstrMode == ControllerConfigEnum.ProvidePowerMode)
                {
                    ToValidate = MsgType.Source_Capabilities;
                    ToRead = MsgType.Src_Request;
                    if (!cfgPDC.IsAPDO_Req)
                        objTester.RequestPacketSetting(USbRegCode.PDConfigMsg, cfgPDC.PDOIndex, cfgPDC.MaxCurrent, cfgPDC.OperCurrent, cfgPDC.setGivebackflag, cfgPDC.setCapMismatchbit, cfgPDC.SetUnchunkedExtnSupp, false, reqCfgTy, bValidateReq);
                    else
                        objTester.RequestPacketSetting_PPS(USbRegCode.PDConfigMsg, cfgPDC.PDOIndex, cfgPDC.dVoltage, cfgPDC.OperCurrent, cfgPDC.setCapMismatchbit, cfgPDC.SetUnchunkedExtnSupp, IsCustomConfigReqd_PPS, bValidateReq, 1);
                }
                else
                {
                    // Example: with no profiles set, cfgPDC.dVoltage 5 and OperCurrent 3 give one
                    // 5 V 3 A fixed profile. Rp then selects QcOrTypeCSink_1 for RpOneAmp0_5,
                    // QcOrTypeCSink_2 for RpThreeAmp, and SendSourceCap for any other value.
                    if (Src_PDOs.Count <= 0)
                    {
                        Src_PDOs.Clear();
                        Src_PDOs.Add(new PowerProfile(cfgPDC.dVoltage, cfgPDC.OperCurrent, true, PowerSupplyType.FixedSupply, 0, ProgrammablePowerSupplyType.None, 0));
                    }
                    objTester.SetSourceCapabilities(Src_PDOs, 5, 0.1, 5, 2, 5, 3);
                    if (tstrRP == RpValue.RpOneAmp0_5)
                        SetPDO = ControllerConfigEnum.QcOrTypeCSink_1;
                    if (tstrRP == RpValue.RpThreeAmp)
                        SetPDO = ControllerConfigEnum.QcOrTypeCSink_2;
                    objTester.SetControllerConfiguration(SetPDO);
                    WaitFor(10);
                }

                // A null group is replaced by an empty one and sent. A non-null group with no
                // messages is not sent at all.
                if (msgCfgGrp != null)                                                                    //Added for Messages Configuration
                {
                    if (msgCfgGrp.msgList.Count > 0)
                    {
                        objTester.ConfigGroupMsgs(msgCfgGrp, FwMsgGroupCategory.Initial);
                    }
                }
                else
                {
                    msgCfgGrp = new FwMsgGrp();
                    objTester.ConfigGroupMsgs(msgCfgGrp, FwMsgGroupCategory.Initial);
                }

                // Without a channel configuration, only Lsadc_Cc1_Vol is captured, at subsampling
                // 1000. With one, subSamplingCnt applies and Lsadc_Cc1_Vol is added if missing, so
                // CC1 is always captured. PD3 CTS runs also add Cc2 and Cc3, which the Rp checks
                // read.
                if (IsStreamerServiceStart)
                {
                    if (AdcChannelConfig == null)
                    {
                        AdcChannelConfig = new LSADC_Configuration();
                        AdcChannelConfig.AddChannelConfiguration(LSADC_Channel.Lsadc_Cc1_Vol);
                        ConfigureSubsamplingRatio(1000);
                    }
                    else
                    {
                        ConfigureSubsamplingRatio(subSamplingCnt);
                        if (!AdcChannelConfig.Contains(LSADC_Channel.Lsadc_Cc1_Vol))
                            AdcChannelConfig.AddChannelConfiguration(LSADC_Channel.Lsadc_Cc1_Vol);
                    }
                    if (IsPD3CTSrunning)
                    {
                        if (AdcChannelConfig != null)// adding pdc and controller ADC channel when PD3.0 CTS is triggred
                        {
                            if (!AdcChannelConfig.Contains(LSADC_Channel.Lsadc_Cc2_Vol))
                                AdcChannelConfig.AddChannelConfiguration(LSADC_Channel.Lsadc_Cc2_Vol);
                            if (!AdcChannelConfig.Contains(LSADC_Channel.Lsadc_Cc3_Vol))
                                AdcChannelConfig.AddChannelConfiguration(LSADC_Channel.Lsadc_Cc3_Vol);
                        }
                    }
                    if (m_testID == "")
                        m_testID = Testname;
                    // The sniffer is requested when the capture includes any VBUS or VCONN channel
                    // on port A, or a CC2, CC3 or VBUS voltage channel on port B.
                    bool IsSnifferReq = false;
                    if (AdcChannelConfig.PortA_Channels.Contains(LSADC_Channel.Lsadc_Vconn_Vol) || AdcChannelConfig.PortA_Channels.Contains(LSADC_Channel.Lsadc_Vconn_Cur) ||
                        AdcChannelConfig.PortA_Channels.Contains(LSADC_Channel.Lsadc_Vbus_Cur) || AdcChannelConfig.PortA_Channels.Contains(LSADC_Channel.Lsadc_Vbus_Vol))
                        IsSnifferReq = true;
                    if (AdcChannelConfig.PortB_Channels.Contains(LSADC_Channel.Lsadc_Cc2_Vol_B) || AdcChannelConfig.PortB_Channels.Contains(LSADC_Channel.Lsadc_Cc3_Vol_B) ||
                        AdcChannelConfig.PortB_Channels.Contains(LSADC_Channel.Lsadc_Vbus_Vol_B))
                        IsSnifferReq = true;

                    WaitFor(200);
                    // The streamer takes one flat list: port A channels, then port B channels,
                    // then the D+/D- channels.
                    List<LSADC_Channel> listLSADC = new List<LSADC_Channel>();
                    listLSADC.AddRange(AdcChannelConfig.PortA_Channels);
                    listLSADC.AddRange(AdcChannelConfig.PortB_Channels);
                    listLSADC.AddRange(AdcChannelConfig.Dp_Dm_Channels);
                    ModuleHelper.GRLplot.ResetActiveController_Sniffer();
                    m_StrmSrv.StartStreamer(m_testID, listLSADC, (int)LSADC_FPGA_SUB_SAMPLE, EnableQD, EnableHsadc, false, IsSnifferReq, true, true);
                    FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Debug, "CCline Thread State : (" + m_StrmSrv.CCLineADCState + ")", DebLogIdentifier.Primary);
                    FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Debug, "LSADC Thread State : (" + m_StrmSrv.LSADCState + ")", DebLogIdentifier.Primary);
                    FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Debug, "HSADC Thread State : (" + m_StrmSrv.HSADCState + ")", DebLogIdentifier.Primary);
                    FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Debug, "QD Thread State : (" + m_StrmSrv.QDDataState + ")", DebLogIdentifier.Primary);
                }


                if (ModuleHelper.Enable_Ra)
                {
                    objTester.SetControllerConfiguration(ControllerConfigEnum.RA_Connect_ON_CC2); //TURN on Ra
                    objTester.SetControllerConfiguration(ControllerConfigEnum.Respond_SOP_MSG);
                }
                else
                {
                    objTester.SetControllerConfiguration(ControllerConfigEnum.DisableHaltOnError);
                    objTester.SetControllerConfiguration(ControllerConfigEnum.Respond_Only_SOP_MSG);
                }
                // The count is taken before TransmitPacket, so validation and the message lookups
                // below consider only messages captured after this point.
                int iPrevMsgCount = m_StrmSrv.GetCCLineMsg.Count;

                objTester.SetControllerConfiguration(ControllerConfigEnum.TransmitPacket);
                WaitFor(200);
                // A fixed 2.2 s wait is followed by VerifyChangeInMsgCount(2, iEstMsgCnt, 2),
                // whose own waits add at least 4 s more before validation.
                int iEstTimeReqMulti = 2000;
                WaitFor(iEstTimeReqMulti);
                VerifyChangeInMsgCount(2, iEstMsgCnt, 2);
                if (PDOList.Count <= 0)
                {
                    PDOList = new List<PsTestSelection>();
                    PDOList.AddRange(objHelper.GetPDOList_SrcPkt(m_StrmSrv.GetCCLineMsg));
                }

                PDTestResult testObj = new PDTestResult(Testname, (int)ComplianceTestSeverity.Critic_TestItem);
                // The DUT's spec revision is recorded before validation so that m_DUT_PDRevType
                // and m_VDM_Version reflect this contract.
                Get_DUT_PDRev(tstrMode);

                objHelper.Validate_PDC_Tester(testObj, m_StrmSrv.GetCCLineMsg, tstrMode, iPrevMsgCount, m_StrmSrv.GetCCLineMsg.Count, IsPD3Validate);
                retStatus = testObj.RetStatus;
                retStatus.PDCtestRes = testObj.TestResult;
                retStatus.UpdateError(testObj.TestDesc);

                ValidateMsgSeq VerifySrcCap = new ValidateMsgSeq(ToValidate, false, 0, SOP_TYPE.SOP, iPrevMsgCount, MsgTypeSec.GoodCRCTransmitted);
                ValidateMsgSeq VerifyPsRdy = new ValidateMsgSeq(ToRead, true, 0, SOP_TYPE.SOP, iPrevMsgCount, MsgTypeSec.GoodCRCTransmitted);
                PDMessage MsgSrcCap = objHelper.Get_PDMessage(m_StrmSrv.GetCCLineMsg, VerifySrcCap, SOP_TYPE.SOP, null, iPrevMsgCount);
                PDMessage Msgpsrdy = objHelper.Get_PDMessage(m_StrmSrv.GetCCLineMsg, VerifyPsRdy, SOP_TYPE.SOP, null, iPrevMsgCount);
                // IsDUTUnChunked is set only when both messages and both Capabilities elements are
                // found and both values equal 1; in this overload it is only ever set to true.
                if (MsgSrcCap != null && Msgpsrdy != null)
                {
                    PDOElement msgele1 = null;
                    PDOElement msgele2 = null;
                    UsbPDHelper.TryGetPayloadMsgElement(MsgSrcCap.PdoList, PDOEnum.Capabilities, out msgele1);
                    UsbPDHelper.TryGetPayloadMsgElement(Msgpsrdy.PdoList, PDOEnum.Capabilities, out msgele2);
                    if (msgele1 != null && msgele2 != null)
                    {
                        if (msgele1.ParamValue == 1 && msgele2.ParamValue == 1)
                            IsDUTUnChunked = true;
                    }
                }
                // VBUS is checked only when protocol validation has already passed.
                if (retStatus.Status)
                {
                    retStatus = validata_VBUS(tstrMode);
                }
				String sPDCStatus = "established";
                if (retStatus.Status == false){
					sPDCStatus = "failed to establish";
				}                
                retStatus = testObj.RetStatus;
                FWAppObj.FWHost.UpdateStatusDelegate(new StatusObject(DateTime.Now.ToLongTimeString() + ": Tester " + sPDCStatus + " PD-Contract, Tester Mode:" + tstrMode.DeclaredName()));
            }
            catch (Exception ex)
            {
                retStatus.Status = false;
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Debug, "PD_TesterCommCfg-> SimulatePDContract()" + ex, DebLogIdentifier.Primary);
            }
            return retStatus;
        }

        /// <summary>
        /// Brings up a PD contract with the ADC channels given as a list. Compared with the other
        /// overload, it adds Custom_Cfg and VDM setup, VCONN loading, an optional scripted VDM
        /// burst and source-cap redundancy waits. On normal completion it resets subsampling to 100
        /// and configvdm to null; an exception leaves both as they were.
        /// </summary>
        public ReturnStatus SimulatePDContract(ControllerConfigEnum tstrMode, RpValue tstrRP, FwMsgGrp msgCfgGrp, 
                                                Configure_PDC cfgPDC, string Testname, bool IsPD3Validate = false, 
                                                List<LSADC_Channel> ADCcnlList = null, 
                                                bool IsStreamerServiceStart = true, int iEstTestTimeSecs = 2, int iEstMsgCnt = 8,  bool EnableQD = false, 
                                                bool EnableHsadc = false, bool EnableLSADC = true, bool EnablePortB = false, bool EnVconnELoad = false,
                                                bool bValidateReq = true, bool entermode_Ack = true)
        {
            ReturnStatus retStatus = new ReturnStatus(true);
            try
            {
                ModeTstr = tstrMode;
                ControllerConfigEnum SetPDO = ControllerConfigEnum.SendSourceCap;
                MsgType ToValidate = MsgType.Src_Request;
                MsgType ToRead = MsgType.Source_Capabilities;

                if (FWAppObj.FWHost.StopRunSequence)
                {
                    retStatus.Status = false; 
                    retStatus.UpdateError("Test skipped");
                    return retStatus;
                }
               
                // QD capture is forced off for DpAltModeC2 applications, even when the caller asks
                // for it.
                if (EnableQD)
                {
                    if (FWAppObj.FWHost.ApplicationType == AppType.DpAltModeC2)
                        EnableQD = false;
                }
                

                int iPrevMsgCount = m_StrmSrv.GetCCLineMsg.Count;
                objTester.SetControllerConfiguration(ControllerConfigEnum.RestFirmware);
                // In this overload the reset is followed by OverideVBUS_ON, and BIST delay
                // detection is switched off before the debounce delay is set.
                objTester.SetControllerConfiguration(ControllerConfigEnum.OverideVBUS_ON);
                FWAppObj.FWHost.UpdateStatusDelegate(new StatusObject(DateTime.Now.ToLongTimeString() + ": Start of PD-Contract, Tester Mode:" + tstrMode.DeclaredName()));
                objTester.SetControllerConfiguration(ControllerConfigEnum.AutoCapScalingOff);

                WaitFor(10);
                objTester.ConfigureBISTDelayDet(timeout_ms: 0, enable: false);
                objTester.Config_tDebounceDelay(10);
                bool remarked = true;//added to mask bist carrier mode packet
                if (remarked) //added to mask bist carrier mode packet
                {
                    objTester.MaskPacketErrors(MaskPacketError.Unexpected_Packet);
                }
                WaitFor(100);
                objTester.SetControllerConfiguration(tstrMode);
                
                if (tstrMode == ControllerConfigEnum.ProvidePowerMode)
                {
                    ToValidate = MsgType.Source_Capabilities;
                    ToRead = MsgType.Src_Request;
                    if (!cfgPDC.IsAPDO_Req)
                        objTester.RequestPacketSetting(USbRegCode.PDConfigMsg, cfgPDC.PDOIndex, cfgPDC.MaxCurrent, cfgPDC.OperCurrent, cfgPDC.setGivebackflag, cfgPDC.setCapMismatchbit, cfgPDC.SetUnchunkedExtnSupp, false, Request_Cfg_Type.DefaultRequestCfg, bValidateReq);
                    else
                        objTester.RequestPacketSetting_PPS(USbRegCode.PDConfigMsg, cfgPDC.PDOIndex, cfgPDC.dVoltage, cfgPDC.OperCurrent, cfgPDC.setCapMismatchbit, cfgPDC.SetUnchunkedExtnSupp, Request_Cfg_Type.EnablePpsRequestCfg, bValidateReq, 1);
                }
                else
                {
                    if (Src_PDOs.Count <= 0)
                    {
                        Src_PDOs.Clear();
                        Src_PDOs.Add(new PowerProfile(cfgPDC.dVoltage, cfgPDC.OperCurrent, true, PowerSupplyType.FixedSupply, 0, ProgrammablePowerSupplyType.None, 0));
                    }
                    objTester.SetSourceCapabilities(Src_PDOs, 5, 0.1, 5, 2, 5, 3);
                    if (tstrRP == RpValue.RpOneAmp0_5)
                        SetPDO = ControllerConfigEnum.QcOrTypeCSink_1;
                    if (tstrRP == RpValue.RpThreeAmp)
                        SetPDO = ControllerConfigEnum.QcOrTypeCSink_2;
                    objTester.SetControllerConfiguration(SetPDO);
                    WaitFor(10);
                }

                // Without a list, only CC1 is captured and LSADC_FPGA_SUB_SAMPLE is set to 1000
                // directly. With a list, CC1 is added if missing and the current subsampling value
                // is kept. Cc2 and Cc3 are appended for PD3 CTS runs and deterministic tests.
                if (IsStreamerServiceStart)
                {
                    if (ADCcnlList == null)
                    {
                        LSADC_FPGA_SUB_SAMPLE = 1000;
                        ADCcnlList = new List<LSADC_Channel>() { LSADC_Channel.Lsadc_Cc1_Vol };
                        ConfigureSubsamplingRatio(m_SubsamplingRatio);
                    }
                    else
                    {
                        ConfigureSubsamplingRatio(m_SubsamplingRatio);
                        if (!ADCcnlList.Contains(LSADC_Channel.Lsadc_Cc1_Vol))
                            ADCcnlList.Add(LSADC_Channel.Lsadc_Cc1_Vol);
                    }
                    if (IsPD3CTSrunning || pdappActiveCTS == PDAppMode.Deterministic_Tests)
                    {
                        if (ADCcnlList != null)// adding pdc and controller ADC channel when PD3.0 CTS is triggred
                        {
                            ADCcnlList.Add(LSADC_Channel.Lsadc_Cc2_Vol);
                            ADCcnlList.Add(LSADC_Channel.Lsadc_Cc3_Vol);
                        }
                    }
                    if (m_testID == "")
                        m_testID = Testname;
                    bool IsSnifferReq = false;
                    if (ADCcnlList.Contains(LSADC_Channel.Lsadc_Vconn_Vol) || ADCcnlList.Contains(LSADC_Channel.Lsadc_Vconn_Cur) ||
                        ADCcnlList.Contains(LSADC_Channel.Lsadc_Vbus_Cur) || ADCcnlList.Contains(LSADC_Channel.Lsadc_Vbus_Vol))
                        IsSnifferReq = true;
                    if (ADCcnlList.Contains(LSADC_Channel.Lsadc_Cc2_Vol_B) || ADCcnlList.Contains(LSADC_Channel.Lsadc_Cc3_Vol_B) ||
                        ADCcnlList.Contains(LSADC_Channel.Lsadc_Vbus_Vol_B))
                        IsSnifferReq = true;
                    ModuleHelper.GRLplot.ResetActiveController_Sniffer();
                    m_StrmSrv.StartStreamer(m_testID, ADCcnlList, (int)LSADC_FPGA_SUB_SAMPLE, EnableQD, EnableHsadc, EnablePortB, IsSnifferReq, true, true);
                }
                // For PD3 validation, the tester's unchunked extended-message support follows
                // cfgPDC.SetUnchunkedExtnSupp: 1 when set, 0 otherwise.
                if (IsPD3Validate)
                {
                    int cap = 0;
                    if (cfgPDC.SetUnchunkedExtnSupp) cap = 1;
                    objTester.SetTesterUnChkExdMsgSupport(cap,false,true);
                }
                // When this call started the streamer, validation counts from index 0 and treats
                // the whole capture as this contract's. Otherwise it starts at the current count
                // so that older messages are skipped.
                int iSyncCriteriaCount = m_StrmSrv.GetCCLineMsg.Count;
                if (IsStreamerServiceStart)
                    iSyncCriteriaCount = 0;
                // With Ra enabled, the tester answers all SOP types, connects Ra on CC2 unless
                // EnableRa_CC1 is set, and turns off VCONN supply during the contract. Without Ra,
                // it answers SOP only and halt-on-error is disabled.
                if (ModuleHelper.Enable_Ra)
                {
                    objTester.SetControllerConfiguration(ControllerConfigEnum.Respond_SOP_MSG);
                    if (!EnableRa_CC1)
                        objTester.SetControllerConfiguration(ControllerConfigEnum.RA_Connect_ON_CC2); //TURN on Ra
                    else
                        objTester.SetControllerConfiguration(ControllerConfigEnum.RA_Connect_ON_CC1); //TURN on Ra
                    objTester.ConfigureVCONNSupplyWhilePDC(false);
                }
                else
                {
                    objTester.SetControllerConfiguration(ControllerConfigEnum.Respond_Only_SOP_MSG);
                    objTester.SetControllerConfiguration(ControllerConfigEnum.DisableHaltOnError);
                }

                // Custom_Cfg may build or replace configvdm. The VDM response setup then runs only
                // when configvdm exists and the tester provides power.
                Custom_Cfg();
                if (configvdm != null && tstrMode == ControllerConfigEnum.ProvidePowerMode)
                {
                    ConfigureVDM_PDC(entermode_Ack);//added entermode_Ack to verify EnterMode Handling by DUT
                }
                // VCONN is loaded on load 2: the VCONN1 load when Ra is on CC2, and the VCONN2
                // load when Ra is on CC1.
                if (EnVconnELoad)
                {
                    if (!EnableRa_CC1)
                        objTester.ConfigEload(2, 0, true, 0, false, LoadingMode: VCONNLoading.ApplyVSAFE0V_VCONN1_Load); 
                    else
                        objTester.ConfigEload(2, 0, true, 0, false, LoadingMode: VCONNLoading.ApplyVSAFE0V_VCONN2_Load);
                }

                if (msgCfgGrp != null)                                                                    //Added for Messages Configuration
                {
                    if (msgCfgGrp.msgList.Count > 0)
                    {
                        objTester.ConfigGroupMsgs(msgCfgGrp, FwMsgGroupCategory.Initial);
                    }
                }
                else
                {
                    msgCfgGrp = new FwMsgGrp();
                    objTester.ConfigGroupMsgs(msgCfgGrp, FwMsgGroupCategory.Initial);
                }

                objTester.SetControllerConfiguration(ControllerConfigEnum.TransmitPacket);

                // In this custom mode, after about 800 ms, the tester sends Discover Identity,
                // Discover SVIDs, Discover Modes and Enter Mode VDMs, then a Pr_Swap command, 2 ms
                // apart, and sleeps 3 s. These pauses use Thread.Sleep, so unlike WaitFor the
                // thread yields.
                if (ModuleHelper.EnCustomMode_Evnenor)
                {
                    Thread.Sleep(1);

                    Thread.Sleep(1);
                    Thread.Sleep(800);

                    int iDelay = 2;
                    objTester.SendCommand(new PDCommandParameter(MsgType.Vdm, SOP_TYPE.SOP, 
                        VDM_CMD.Discover_Identity_CMD, 0x00000000));
                    Thread.Sleep(iDelay);
                    objTester.SendCommand(new PDCommandParameter(MsgType.Vdm, SOP_TYPE.SOP, 
                        VDM_CMD.Discover_SVIDs_CMD, 0x00000F66));
                    Thread.Sleep(iDelay);
                    objTester.SendCommand(new PDCommandParameter(MsgType.Vdm, SOP_TYPE.SOP, 
                        VDM_CMD.Discover_MODE_CMD, 0x00000F66));
                    Thread.Sleep(iDelay);
                    objTester.SendCommand(new PDCommandParameter(MsgType.Vdm, SOP_TYPE.SOP, 
                        VDM_CMD.Enter_mode_CMD, 0x00000F66));
                    Thread.Sleep(iDelay);
                    objTester.SendCommand(new PDCommandParameter(MsgType.Pr_Swap, SOP_TYPE.SOP, 
                        VDM_CMD.Attention_CMD, 0x00000000));

                    Thread.Sleep(3000);
                }
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Debug, DateTime.Now.ToString() + "-PDM#Att", DebLogIdentifier.Primary);
                WaitFor(200);
                // Example: the default iEstTestTimeSecs of 2 gives a 2000 ms wait on top of the
                // 200 ms above.
                int iEstTimeReqMulti = iEstTestTimeSecs * 1000;
                WaitFor(iEstTimeReqMulti);
                if (m_bIsExtraEn)
                {
                    objTester.IsTesterCommEn = true;
                    objTester.InsertAssertionMessageListTimestamp(1, 1);// added to encounter adding assertions for PDC attach detach case in CE-SOP point VBUS at connect.
                }
                VerifyChangeInMsgCount(2, iEstMsgCnt, iEstTestTimeSecs);
                // A copy of the capture fixes the message count used by the redundancy delay while
                // the streamer keeps adding messages. SourceCapWaitDelay then waits up to 15 s
                // more for a Source_Capabilities message.
                List<PDMessage> msglist = new List<PDMessage>(m_StrmSrv.GetCCLineMsg);
                SrccapRedundancy_delay(msglist);
                SourceCapWaitDelay(15);
                if (PDOList.Count <= 0)
                {
                    PDOList = new List<PsTestSelection>();
                    PDOList.AddRange(objHelper.GetPDOList_SrcPkt(m_StrmSrv.GetCCLineMsg));
                }

                PDTestResult testObj = new PDTestResult(Testname, (int)ComplianceTestSeverity.Critic_TestItem);
                Get_DUT_PDRev(tstrMode);
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Debug, DateTime.Now.ToString() + "-PDM#Val", DebLogIdentifier.Primary);
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Debug, string.Format("iPrevMsgCount:{0},{1}", iSyncCriteriaCount, m_StrmSrv.GetCCLineMsg.Count), DebLogIdentifier.Primary);
                objHelper.Validate_PDC_Tester(testObj, m_StrmSrv.GetCCLineMsg, tstrMode, iSyncCriteriaCount, m_StrmSrv.GetCCLineMsg.Count, IsPD3Validate);
                retStatus = testObj.RetStatus;
                retStatus.PDCtestRes = testObj.TestResult;
                retStatus.UpdateError(testObj.TestDesc);
                // The Rp re-check runs only in PD3 CTS runs, with its recursion counter reset so
                // each contract gets the full number of re-checks.
                if (IsPD3CTSrunning)
                {
                    Rprecurssivebreak = 0;
                    ValidateRpVal(testObj);
                }

                ValidateMsgSeq VerifySrcCap = new ValidateMsgSeq(ToValidate, false, 0, SOP_TYPE.SOP, iSyncCriteriaCount, MsgTypeSec.GoodCRCTransmitted);
                ValidateMsgSeq VerifyPsRdy = new ValidateMsgSeq(ToRead, true, 0, SOP_TYPE.SOP, iSyncCriteriaCount, MsgTypeSec.GoodCRCTransmitted);
                PDMessage MsgSrcCap = objHelper.Get_PDMessage(m_StrmSrv.GetCCLineMsg, VerifySrcCap, SOP_TYPE.SOP, null, iSyncCriteriaCount);
                PDMessage Msgpsrdy = objHelper.Get_PDMessage(m_StrmSrv.GetCCLineMsg, VerifyPsRdy, SOP_TYPE.SOP, null, iSyncCriteriaCount);
                if (MsgSrcCap != null && Msgpsrdy != null)
                {
                    PDOElement msgele1 = null;
                    PDOElement msgele2 = null;
                    UsbPDHelper.TryGetPayloadMsgElement(MsgSrcCap.PdoList, PDOEnum.Capabilities, out msgele1);
                    UsbPDHelper.TryGetPayloadMsgElement(Msgpsrdy.PdoList, PDOEnum.Capabilities, out msgele2);
                    if (msgele1 != null && msgele2 != null)
                    {
                        // Here the flag is set to both true and false, but only when both messages
                        // and both Capabilities elements were found; otherwise the previous value
                        // stays.
                        if (msgele1.ParamValue == 1 && msgele2.ParamValue == 1)
                            IsDUTUnChunked = true;
                        else
                            IsDUTUnChunked = false;
                    }
                }
                // VBUS is checked only after validation passed and only while m_bEnLSADCValidation
                // is true.
                if (retStatus.Status)
                {
                    if (m_bEnLSADCValidation)
                        retStatus = validata_VBUS(tstrMode);
                }
				String sPDCStatus = "established";
                if (retStatus.Status == false){
					sPDCStatus = "failed to establish";
				}                
                retStatus = testObj.RetStatus;
                FWAppObj.FWHost.UpdateStatusDelegate(new StatusObject(DateTime.Now.ToLongTimeString() + ": Tester " + sPDCStatus + " PD-Contract, Tester Mode:" + tstrMode.DeclaredName()));
                LSADC_FPGA_SUB_SAMPLE = 100;
                configvdm = null;
            }
            catch (Exception ex)
            {
                retStatus.Status = false;
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Debug, "PD_TesterCommCfg-> SimulatePDContract()" + ex, DebLogIdentifier.Primary);
            }
            return retStatus;
        }

        /// <summary>
        /// Starts the streamer for tests that do not go through SimulatePDContract. Default
        /// channels are CC1 voltage and VBUS voltage. The sniffer is on unless the port 1 test
        /// cable is Customized, and a 1 s wait follows the start.
        /// </summary>
        public bool Start_Service(string testName, List<LSADC_Channel> ADCcnlList = null, bool EnableQD = false, bool EnableHsadc = false, bool EnablePortB = false)
        {
            bool bRes = false;
            try
            {
                if (ADCcnlList == null)
                {
                    ADCcnlList = new List<LSADC_Channel>();
                    ADCcnlList.Add(LSADC_Channel.Lsadc_Cc1_Vol);
                    ADCcnlList.Add(LSADC_Channel.Lsadc_Vbus_Vol);
                }
                LSADC_FPGA_SUB_SAMPLE = (uint)m_SubsamplingRatio;
                if (m_testID == "")
                    m_testID = testName;
                bool IsSnifferReq = true;
                if (ModuleHelper.TestCable_P1 == TestCable.Customized)
                    IsSnifferReq = false;
                if (ModuleHelper.GRLplot != null)
                    ModuleHelper.GRLplot.ResetActiveController_Sniffer();
                m_StrmSrv.StartStreamer(m_testID, ADCcnlList, (int)LSADC_FPGA_SUB_SAMPLE, EnableQD, EnableHsadc, EnablePortB, IsSnifferReq, true, true);

                WaitFor(1000);
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Debug, "PD_TesterCommCfg-> Start_Service()" + ex, DebLogIdentifier.Primary);
            }
            return bRes;
        }

        /// <summary>
        /// Order: the PD2.0 Rp failure is recorded, the result JSON is written, the controller is
        /// reset, QC3 test IDs are cleared, the streamer is stopped, the trace is saved, and the
        /// packet tables are filled. Exceptions skip the remaining steps, and only the final log
        /// line still runs.
        /// </summary>
        public void Stop_Service(string testName, bool IsAddPktList = true, TestCaseDetails testObj = null, bool IOPDeatchHandle = false, Param_QcStopService objQCStpServ = null)
        {
            try
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Critic, "End of stop service " + DateTime.Now.ToString(), DebLogIdentifier.Primary);
                FWAppObj.FWHost.StatusMessage = "";
                if (FWAppObj.FWHost.AppdModePD == PDAppMode.PD2_0_Factory_Tests)
                {
                    // In PD2.0 factory mode, any captured message of type REQ_DPTL_RPRTLNR with
                    // the VDM_Message_Type secondary type marks the test failed. The description
                    // gives its global index so the user can find it in the trace.
                    PDMessage Failedmsg = m_StrmSrv.ObjCClinestreamer_PortA.TotalmsgList.Find(x => x.msgType == MsgType.REQ_DPTL_RPRTLNR && x.msgTypeSec == MsgTypeSec.VDM_Message_Type);
                    if (Failedmsg != null && testObj != null)
                    {
                        testObj.TestResultObject.TestResult = TestResult.Failed;
                        testObj.TestResultObject.TestDesc = "";
                        testObj.TestResultObject.UpdateTestDesc("DUT Rp level is not within the expected range, Check the Rp value in the trace file and confirm the failure", -1);
                        testObj.TestResultObject.UpdateTestDesc(string.Format("Please look for the text {0} at the index {1} in the trace file", Failedmsg.msgTypeSec.DeclaredName(), Failedmsg.ActualGlobalIndex), -1);
                        testObj.TestResultObject.MapPacketDetails(Failedmsg);
                        testObj.TestResultObject.UpdateTestResult(TestResult.Failed);
                    }
                }
                if (IsAddPktList)
                {
                    if (testObj != null)
                    {
                        // An existing file at TestResPath is deleted before serializing, so the
                        // JSON replaces it; a null path becomes an empty string.
                        string strpathtmt = FWAppObj.FWHost.TestResPath ?? "";
                        if (File.Exists(strpathtmt))
                        {
                            File.Delete(strpathtmt);
                        }

                        JSONSerializer.SerializeData(testObj, strpathtmt);
                    }
                }

                bool IsDetachfound = false;
                //Specific control to make sure controller has sent a detach condition.
                if (!IOPDeatchHandle)
                {
                    if (IsDetachReq)
                        objTester.SetControllerConfiguration(ControllerConfigEnum.RestFirmware);
                }

                if (FWAppObj.FWHost.AppdModePD == PDAppMode.QC3_0_Factory_Tests)
                {
                    objTester.ClearQC3TestID();

                }
                if (FWAppObj.FWHost.AppdModePD == PDAppMode.QC3Plus_Factory_Tests)
                {
                    objTester.ClearQC3PlusTestID();
                }

                // The streamer is stopped before the trace is saved and before the message lists
                // are read for the tables.
                m_StrmSrv.StopStreamer(m_StopServiceDelay, IOPDeatchHandle);
                if (m_testID == "")
                    m_testID = testName;
                if (ModuleHelper.GRLplot != null)
                {
                    ModuleHelper.GRLplot.WaitForSignalPlotData();
                    ModuleHelper.GRLplot.SaveTrace(ModuleHelper.DirSignalBackUpFolder, m_testID);
                }
                // The trace location is built from the signal folder settings and m_testID, the
                // same name the saved trace uses.
                if (testObj != null)
                    testObj.BRIVATRAPlotTraceLoc = ModuleHelper.DirSignalPath + ModuleHelper.DirSignalPathBackup + m_testID + ".grltrace";
                var portID = "";
                if (IsAddPktList)
                {
                    if (FWAppObj.FWHost.AppdModePD == PDAppMode.QC3_0_Factory_Tests || FWAppObj.FWHost.AppdModePD == PDAppMode.QC2_0_Factory_Tests || FWAppObj.FWHost.AppdModePD == PDAppMode.CE_Battery_Tests)
                        ModuleHelper.UpdateQClogsintoDebuglog(m_StrmSrv.ObjCClinestreamer_PortA.TotalmsgList);
                    if (testObj != null) portID = testObj.TestId;
                    // When the port A filter yields a packet, only filtered packets go into the
                    // tables, port A first and then port B if it has any. The first GetNextPacket
                    // call with 0 is a probe; reading then restarts with 0 and continues with -1
                    // until null. Otherwise the full lists, capture times and assertions are
                    // written.
                    m_StrmSrv.ConfigureMessageFilter(new List<MsgCatagory> { MsgCatagory.Data, MsgCatagory.Vdm, MsgCatagory.Extended, MsgCatagory.Control, MsgCatagory.Reserved_ctrlmsg, MsgCatagory.Reserved_Datamsg, MsgCatagory.Error}, CommunicationPORT.Port_1);
                    if (m_StrmSrv.GetNextPacket(0, CommunicationPORT.Port_1) != null)
                    {
                        List<PDMessage> lstPdm = new List<PDMessage>();
                        PDMessage pdm = m_StrmSrv.GetNextPacket(0, CommunicationPORT.Port_1);
                        while (pdm != null)
                        {
                            lstPdm.Add(pdm);
                            pdm = m_StrmSrv.GetNextPacket(-1, CommunicationPORT.Port_1);
                        }
                        ModuleHelper.AddPktListIntoTable_Msg(testName, lstPdm, portID + " - Port A messages");

                        m_StrmSrv.ConfigureMessageFilter(new List<MsgCatagory> { MsgCatagory.Data, MsgCatagory.Vdm, MsgCatagory.Extended, MsgCatagory.Control, MsgCatagory.Reserved_ctrlmsg, MsgCatagory.Reserved_Datamsg, MsgCatagory.Error }, CommunicationPORT.Port_2);
                        if (m_StrmSrv.GetNextPacket(0, CommunicationPORT.Port_2) != null)
                        {
                            List<PDMessage> lstPdmPortB = new List<PDMessage>();
                            PDMessage pdmPortB = m_StrmSrv.GetNextPacket(0, CommunicationPORT.Port_2);
                            while (pdmPortB != null)
                            {
                                lstPdmPortB.Add(pdmPortB);
                                pdmPortB = m_StrmSrv.GetNextPacket(-1, CommunicationPORT.Port_2);
                            }
                            ModuleHelper.AddPktListIntoTable_Msg(testName, lstPdmPortB, portID + " - Port B messages");
                        }
                    }
                    else
                    {                        
                        if (testObj != null)
                        {
                            if (m_StrmSrv.GetCCLineMsg.Count > 0)
                            {
                                testObj.TestResultObject.dStartCapTime = m_StrmSrv.GetCCLineMsg[0].dStartTime;
                                testObj.TestResultObject.dStopCapTime = m_StrmSrv.GetCCLineMsg[m_StrmSrv.GetCCLineMsg.Count - 1].dStopTime;
                            }
                        }

                        ModuleHelper.AddPktListIntoTable_Msg(testName, m_StrmSrv.GetCCLineMsg, portID);

                        // Assertions are skipped for a QC3 AC wall charger DUT. For other DUTs
                        // they are added when IsAssertionsAdd is set or in QC3 mode.
                        if (ModuleHelper.DUTType != USBPDDeviceType.USBPD_QC3_AC_Wall_Charger)
                        {
                            if (testObj != null)
                            {
                                if (m_StrmSrv.GetAssertionMsgs.Count > 0)
                                {
                                    testObj.TestResultObject.dStartAssertionCapTime = m_StrmSrv.GetAssertionMsgs[0].dStartTime;
                                    testObj.TestResultObject.dStopAssertionCapTime = m_StrmSrv.GetAssertionMsgs[m_StrmSrv.GetAssertionMsgs.Count - 1].dStartTime;
                                }
                            }
                            if (ModuleHelper.IsAssertionsAdd)
                                ModuleHelper.AddPktListIntoTable_Msg(testName, m_StrmSrv.GetAssertionMsgs, portID);
                            else if (FWAppObj.FWHost.AppdModePD == PDAppMode.QC3_0_Factory_Tests)
                                ModuleHelper.AddPktListIntoTable_Msg(testName, m_StrmSrv.GetAssertionMsgs, portID);
                        }
                        // Port B messages are added whenever port B captured any; its assertions
                        // are added only with IsAssertionsAdd.
                        if (m_StrmSrv.GetCCLineMsg_PortB.Count > 0)
                        {
                            ModuleHelper.AddPktListIntoTable_Msg(testName, m_StrmSrv.GetCCLineMsg_PortB, "PortB CCline Messages");
                            if (m_StrmSrv.GetAssertionMsgs_PortB.Count > 0 && ModuleHelper.IsAssertionsAdd)
                                ModuleHelper.AddPktListIntoTable_Msg(testName, m_StrmSrv.GetAssertionMsgs_PortB, "PortB CCline Assersions");
                        }
                    }
                }

            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Debug, "PD_TesterCommCfg-> Stop_Service()" + ex, DebLogIdentifier.Primary);
            }
            FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Critic, "End of stop service " + DateTime.Now.ToString(), DebLogIdentifier.Primary);
        }

        /// <summary>
        /// With two or more ports, reads the FR swap current required on port 2 from its vendor
        /// info and contracts on port 2. If the DUT attaches, it loads 80% of that current on load
        /// 3, e.g. a value of 3 gives 2.4. It returns true when the data manager's channel 12
        /// averages at least 4.75 V at the DUT's PS_RDY. With fewer ports it returns true without
        /// loading, and CommPORT always ends on Port_1.
        /// </summary>
        public bool ApplyLoadforFRswapTest(TestCaseDetails testobj)
        {
            bool bRes = false;
            try
            {
                if ((int)ModuleHelper.TbtPortNo >= 2)
                {
                    // Missing vendor info for port 2, or a decoded value of -1, marks the test
                    // Incomplete with a message asking for the right file and returns false.
                    if (ModuleHelper.VIFInfo_VIF_Port2 != null)
                    {
                        if (ModuleHelper.VIFInfo_GetCaps_Port2.GetVIFValueFromElement(PDVendorInfoFields.FR_SWAP_REQD_TYPE_C_CURRENT_AS_INITIAL_SOURCE).VIFDecodeValue != -1)
                        {
                            int iReqCurnt = ModuleHelper.VIFInfo_GetCaps_Port2.GetVIFValueFromElement(PDVendorInfoFields.FR_SWAP_REQD_TYPE_C_CURRENT_AS_INITIAL_SOURCE).VIFDecodeValue;
                        
                            MultiPortHelper multiportHelper = new MultiPortHelper(USBPDDeviceType.USBPD_DRP, this);
                            multiportHelper.Simulate_PDC_Port(testobj.DisplayName, null, PDO: new PsTestSelection(0)
                                                                                , testermode: ControllerConfigEnum.ProvidePowerMode
                                                                                , EnQD: false, port: 2);

                            if(multiportHelper.Validate_DUT_Attach(testobj.TestResultObject, 2, false, null))
                            {
                                PD_Controller.CommPORT = CommunicationPORT.Port_2;
                                objTester.ConfigEload(3, 0.8 * iReqCurnt, true, 0, false);
                                PDMessage initpdm = objHelper.Get_PDMessage(m_StrmSrv.GetCCLineMsg_PortB, new ValidateMsgSeq(MsgType.PsRdy, false), SOP_TYPE.SOP);
                                if (initpdm != null)
                                {
                                    double dExpVbus = FWAppObj.FWHost.RTDataManager.GetAverageValue(12, initpdm.dStartTime, 0.01, true);
                                    if (dExpVbus >= 4.75)
                                        bRes = true;
                                }
                            }
                        }
                        else
                        {
                            testobj.TestResultObject.UpdateTestResult(TestResult.Incomplete);
                            testobj.TestResultObject.UpdateTestDesc("Count not find Latest Vendor info File with FRswap Filed update for DUT's Port-2 , please load Latest VIF of another Port and re-run.");
                        }
                    }
                    else
                    {
                        testobj.TestResultObject.UpdateTestResult(TestResult.Incomplete);
                        testobj.TestResultObject.UpdateTestDesc("Count not find Vendor info File for DUT's Port-2 , please load VIF of another Port and re-run.");
                    }
                }
                else
                    bRes = true;
            }
            catch (Exception)
            {
                bRes = false;
            }
            PD_Controller.CommPORT = CommunicationPORT.Port_1;
            return bRes;
        }

        /// <summary>
        /// Checks the fast role swap in three stages: FR_Swap then Accept, Accept then PS_RDY, and
        /// then the PS_RDY exchange. Each stage runs only if the one before it matched. Response
        /// limits are 15.05 ms and 15 ms. Only a match in the last stage returns true. The out
        /// messages start as new empty objects, so they are non-null even when an early stage
        /// fails.
        /// </summary>
        public bool ValidateFR_Swap_protocol(PDTestResult testObj, bool testerinitFRswapmsg, List<PDMessage> msgList, out PDMessage pdAccept, out PDMessage dutPsRdy, out PDMessage testerPsRdy)
        {
            bool bRes = false;
            pdAccept = new PDMessage();
            dutPsRdy = new PDMessage();
            testerPsRdy = new PDMessage();
            ValidateMsgSeq VerifyFRsapmsg = new ValidateMsgSeq(MsgType.FastSwap, testerinitFRswapmsg);
            ValidateMsgSeq VerifyGdCRC = new ValidateMsgSeq(MsgType.Accept, !testerinitFRswapmsg);
            // The boolean in each ValidateMsgSeq selects the sender: FR_Swap from the tester when
            // testerinitFRswapmsg is true, and Accept from the other side.
            if (objHelper.ValidatePDmsg_VDMmsgSeq(testObj, msgList, VerifyFRsapmsg, VerifyGdCRC, false))
            {
                PDMessage FRswap = objHelper.Get_PDMessage(msgList, VerifyFRsapmsg);
                objHelper.ValidateResponseTime_Msgpck(testObj, msgList, VerifyFRsapmsg, VerifyGdCRC, 15.05, 0, true, FRswap.MsgInd);
                pdAccept = objHelper.Get_PDMessage(msgList, VerifyGdCRC, SOP_TYPE.SOP, VerifyFRsapmsg);//added index filter to handle border case
                
                PDOElement pPow_role = null;
                PDOData pdata = UsbPDHelper.GetHeaderDetails(pdAccept.Header, pdAccept.sopType, pdAccept.msgType);
                UsbPDHelper.TryGetHeaderMsgElement(pdata, PDOEnum.Power_role, out pPow_role);
                
                // Both cases require power role 1 in the Accept header. The result is Failed,
                // blamed on the DUT, when the tester started the swap, and Incomplete, blamed on
                // the tester, when the DUT did.
                if (testerinitFRswapmsg && pPow_role.ParamValue != 1)
                {
                    testObj.UpdateTestResult(TestResult.Failed);
                    testObj.UpdateTestDesc("DUT failed to set Port_Power Role as Source (1)");
                }
                if (!testerinitFRswapmsg && pPow_role.ParamValue != 1)
                {
                    testObj.UpdateTestResult(TestResult.Incomplete);
                    testObj.UpdateTestDesc("Tester failed to set Port_Power Role as Source (1), verify setup and re-run");
                }

                VerifyGdCRC = new ValidateMsgSeq(MsgType.Accept, !testerinitFRswapmsg);
                ValidateMsgSeq VerifyPsRdy = new ValidateMsgSeq(MsgType.PsRdy, !testerinitFRswapmsg);
                if (objHelper.ValidatePDmsg_VDMmsgSeq(testObj, msgList, VerifyGdCRC, VerifyPsRdy, false))
                {
                    objHelper.ValidateResponseTime_Msgpck(testObj, msgList, VerifyGdCRC, VerifyPsRdy, 15, 0, false, pdAccept.MsgInd);
                    dutPsRdy = objHelper.Get_PDMessage(msgList, VerifyPsRdy, SOP_TYPE.SOP, VerifyGdCRC);
                    pPow_role = null;

                    if (!testerinitFRswapmsg)//dut init check to sink role(0)
                    {
                        testerPsRdy = objHelper.Get_PDMessage(msgList, VerifyPsRdy, SOP_TYPE.SOP, VerifyGdCRC);
                        if (testerPsRdy != null)
                        {
                            pdata = UsbPDHelper.GetHeaderDetails(testerPsRdy.Header, testerPsRdy.sopType, testerPsRdy.msgType);
                            UsbPDHelper.TryGetHeaderMsgElement(pdata, PDOEnum.Power_role, out pPow_role);
                            if (pPow_role.ParamValue != 0)
                            {
                                testObj.UpdateTestResult(TestResult.Incomplete);
                                testObj.UpdateTestDesc("Tester failed to set Port_Power Role as Sink (0), verify setup and re-run");
                            }
                        }
                    }
                    else//tester initiated check to sink role(0)
                    {
                        if (dutPsRdy != null)
                        {
                            pdata = UsbPDHelper.GetHeaderDetails(dutPsRdy.Header, dutPsRdy.sopType, dutPsRdy.msgType);
                            UsbPDHelper.TryGetHeaderMsgElement(pdata, PDOEnum.Power_role, out pPow_role);
                            if (pPow_role.ParamValue != 0)
                            {
                                testObj.UpdateTestResult(TestResult.Failed);
                                testObj.UpdateTestDesc("DUT failed to set Port_Power Role as Sink (0)");
                            }
                        }
                    }
                    
                    // The last stage expects PS_RDY from the side that sent Accept followed by
                    // PS_RDY from the other side; only this match sets the result true.
                    VerifyGdCRC = new ValidateMsgSeq(MsgType.PsRdy, !testerinitFRswapmsg);
                    VerifyPsRdy = new ValidateMsgSeq(MsgType.PsRdy, testerinitFRswapmsg);
                    if (objHelper.ValidatePDmsg_VDMmsgSeq(testObj, msgList, VerifyGdCRC, VerifyPsRdy, false))
                    {
                        bRes = true;
                        dutPsRdy = objHelper.Get_PDMessage(msgList, VerifyPsRdy, SOP_TYPE.SOP, VerifyGdCRC);
                        if (testerinitFRswapmsg)
                            testerPsRdy = objHelper.Get_PDMessage(msgList, VerifyPsRdy, SOP_TYPE.SOP, VerifyGdCRC);
                    }
                    // DUT attach is then validated on port 1 with the source Rp role only when the
                    // tester started the swap.
                    bool bsrcRprole = false;
                    if (testerinitFRswapmsg)
                        bsrcRprole = true;
                    MultiPortHelper multiportHelper = new MultiPortHelper(USBPDDeviceType.USBPD_DRP, this);
                    multiportHelper.Validate_DUT_Attach(testObj, 1, bsrcRprole, msgList);
                }
            }
            else
            {
                string strDes = string.Empty;
                if (testerinitFRswapmsg)
                    strDes = "Tester";
                else
                    strDes = "DUT";
                testObj.UpdateTestResult(TestResult.Failed);
                testObj.UpdateTestDesc(strDes + " failed to initiate FR_Swap message");
            }
            return bRes;
        }

        /// <summary>
        /// No range check is made, and a negative value wraps when cast to uint; for example -1
        /// becomes 4294967295.
        /// </summary>
        public void ConfigureSubsamplingRatio(int samplingratio)
        {
            LSADC_FPGA_SUB_SAMPLE = (uint)samplingratio;
        }

        /// <summary>
        /// Wait for CCline msg till timeout.
        /// </summary>
        /// <param name="expectedSeqMsg">expected CCline Seq msg,</param>
        /// <param name="timeout_s">timeout period in sec.</param>
        /// <returns>Bool value, if true expected CCline msg found else not found</returns>
        public bool Waitfor_CClineMsgs(ValidateMsgSeq expectedSeqMsg, int timeout_s)
        {
            bool RetVal = false;
            try
            {
                // Waits 2 s, then scans from the expected sequence's packet index. The scan
                // repeats every second for timeout_s + 1 passes, and a match found in any pass
                // keeps RetVal true.
                WaitFor(2000);
                int index = expectedSeqMsg.iPktIndex;
                int ctr = 0;
                int msgOccurIndex = 0;
                while (true)
                {
                    for (int i = index; i < m_StrmSrv.GetCCLineMsg.Count; i++)
                    {
                        if (expectedSeqMsg.IsVDMmsg_Validating == false)
                        {
                            if (m_StrmSrv.GetCCLineMsg[i].msgType == expectedSeqMsg.MsgTyp && 
                                m_StrmSrv.GetCCLineMsg[i].IsTesterMsg == expectedSeqMsg.IstesterMsg && 
                                m_StrmSrv.GetCCLineMsg[i].sopType == expectedSeqMsg.soptype)
                            {
                                if (expectedSeqMsg.iOccurnInd < msgOccurIndex)
                                {
                                    ++msgOccurIndex;
                                    continue;
                                }
                                RetVal = true;
                                WaitFor(1000);
                                break;
                            }
                        }
                        else
                        {
                            // For VDM sequences, a message matches on the Vendor_Defined type plus
                            // VDM command, sender and SOP type instead of on message type alone.
                            if (m_StrmSrv.GetCCLineMsg[i].msgType == MsgType.Vendor_Defined && m_StrmSrv.GetCCLineMsg[i].vdmCmd == expectedSeqMsg.VdmInt && m_StrmSrv.GetCCLineMsg[i].IsTesterMsg == expectedSeqMsg.IstesterMsg && m_StrmSrv.GetCCLineMsg[i].sopType == expectedSeqMsg.soptype)
                            {
                                if (expectedSeqMsg.iOccurnInd < msgOccurIndex)
                                {
                                    ++msgOccurIndex;
                                    continue;
                                }
                                RetVal = true;
                                WaitFor(1000);
                                break;
                            }
                        }
                    }
                    WaitFor(1000);
                    if (ctr >= timeout_s)
                    {
                        break;
                    }
                    else
                    {
                        ctr++;
                    }
                }
            }
            catch (Exception ex)
            {
                RetVal = false;
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Debug, "PD_TesterCommCfg-> Waitfor_CClineMsgs()" + ex, DebLogIdentifier.Primary);
            }
            return RetVal;
        }

        /// <summary>
        /// Get Message Count and store is as previous count.
        /// </summary>
        /// <returns>Returns count of CCline captured.</returns>
        public int GetMsgCount(int port = 1)
        {
            // The port A count is always recorded in the PDmsgsInd history used by the
            // collision-avoidance check. For port 2, m_PrevMsgind is then overwritten with the
            // port B count, while the return value stays the port A count.
            m_PrevMsgind = m_StrmSrv.GetCCLineMsg.Count;
            PDmsgsInd.Add(m_PrevMsgind);
            if (port == 2)
            {
                m_PrevMsgind = m_StrmSrv.GetCCLineMsg_PortB.Count;
            }
            return m_StrmSrv.GetCCLineMsg.Count;
        }
        /// <summary>
        /// wait for certain time in msecs.
        /// </summary>
        /// <param name="waitTimeMilli">time in ms</param>
        public void WaitFor(int waitTimeMilli)
        {
            // Busy-waits by comparing DateTime.Now ticks with the start time, so the thread spins
            // for the whole wait instead of sleeping. Zero or negative requests become 1 ms.
            try
            {
                if (waitTimeMilli <= 0)
                    waitTimeMilli = 1;
                long CurrentTimeTicks = DateTime.Now.Ticks;
                long SampledTimeTicks = CurrentTimeTicks;
                long waitPeriodInTicks = SampledTimeTicks - CurrentTimeTicks;

                int j = 0;
                while (true)
                {
                    j++;
                    SampledTimeTicks = DateTime.Now.Ticks;
                    waitPeriodInTicks = SampledTimeTicks - CurrentTimeTicks;

                    // A tick is 100 ns, so for example a 200 ms request ends once 2,000,000 ticks
                    // have passed.
                    TimeSpan T = new TimeSpan(waitPeriodInTicks);
                    if (T.TotalMilliseconds >= waitTimeMilli)
                        break;
                    else
                        j = 0;
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Debug, "QC4_0_Factory-> WaitFor()" + ex, DebLogIdentifier.Primary);
            }
        }

        /// <summary>
        /// Returns true when any assertion of type rpval from the given side lies entirely within
        /// the window, with its start no earlier than starttime_s and its stop no later than
        /// Stoptime_s.
        /// </summary>
        public bool IsValidRpAssertion(double starttime_s, double Stoptime_s, MsgType rpval, bool IsTesterRp = false)
        {
            bool bRes = false;
            try
            {
                for (int i = 0; i < m_StrmSrv.GetAssertionMsgs.Count; i++)
                {
                    if (m_StrmSrv.GetAssertionMsgs[i].dStartTime >= starttime_s && 
                        m_StrmSrv.GetAssertionMsgs[i].dStopTime <= Stoptime_s &&
                        m_StrmSrv.GetAssertionMsgs[i].msgType == rpval && 
                        m_StrmSrv.GetAssertionMsgs[i].IsTesterMsg == IsTesterRp)
                    {
                        bRes = true;
                        break;
                    }
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Debug, "QC4_0_Factory-> IsValidRpAssertion()" + ex, DebLogIdentifier.Primary);
            }
            return bRes;
        }

        public void DebugLogging(string TestName, bool IsTestStart, string Time, TestCaseDetails testobj = null, bool notClearAppSignalData = false)
        {
            try
            {
                // At test start, clears m_testID and the capture start index, prepares the test
                // object and resets the real-time data manager so the new test's signals start
                // empty.
                if (IsTestStart)
                {
                    if(FWAppObj.FWHost.AppdModePD != PDAppMode.PD3_0_Validation_Tests)
                        ModuleHelper.TestCaseStartTime = Time;
                    m_testID = "";
                    m_iProtCapStartInd = 0;
                    if (testobj != null)
                    {
                        testobj.TestExecutionStatus = TestRunningStatus.Starting;
                        // Dots in the test ID become underscores, e.g. "2.1.3" gives "2_1_3", and
                        // that name is used for the streamer and trace files.
                        m_testID = testobj.TestId.Replace(".", "_");
                        testobj.Reset();
                        // The test's packet-table start row comes from GetProtCaptureIndex, read
                        // before any packet of this test is added.
                        testobj.TestResultObject.ProtCaptureIndex = GetProtCaptureIndex();

                        if (FWAppObj.FWHost.AppdModePD != PDAppMode.PD3_0_Validation_Tests)
                        {
                            ModuleHelper.PresentExecuTestEnum = testobj.TestCaseEnum;
                        }
                    }
                    FWAppObj.FWHost.RTDataManager.ResetDataManager();
                    FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Debug, "", DebLogIdentifier.Primary);
                    FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Debug, "---------------------------------------------------------------------------------------------------------", DebLogIdentifier.Primary);
                    FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Debug, Time.PadRight(12, ' ') + " | Test Name(Start): " + TestName.ToString(), DebLogIdentifier.Primary);

                }
                else 
                {
                    bool clrsignals = true;
                    if (FWAppObj.FWHost.AppdModePD != PDAppMode.PD3_0_Validation_Tests)
                        ModuleHelper.TestCaseStopTime = Time;
                    if (testobj != null)
                    {
                        testobj.TestExecutionStatus = TestRunningStatus.Completed;
                        // At stop, the PD3 Rp validation runs before waveform names are saved,
                        // unless the DUT is a QC3 AC wall charger.
                        if (IsPD3CTSrunning && Devtype!= USBPDDeviceType.USBPD_QC3_AC_Wall_Charger)
                            ValidateRp(testobj.TestResultObject, ControllerMode);
                        SaveTestwaveformFileNames(testobj);
                        string stringn = ".grltrace";
                        if (testobj.BRIVATRAPlotTraceLoc == "")//added this check for ULDR failure case.
                            testobj.BRIVATRAPlotTraceLoc = ModuleHelper.DirSignalPath + ModuleHelper.DirSignalPathBackup + m_testID + stringn;

                        // Results are passed to the incomplete-status update for every mode except
                        // None and ULDR_Tests.
                        if (FWAppObj.FWHost.AppdModePD != PDAppMode.None && FWAppObj.FWHost.AppdModePD != PDAppMode.ULDR_Tests)
                        {
                            ModuleHelper.UpdateTestResultToIncomplete(testobj);

                        }
                        if (testobj.TestResultObject.TestResult != TestResult.Skipped)
                        {
                            StringBuilder strDesc = new StringBuilder();
                            strDesc.Append(string.Format("{0} -> {1}", FWAppObj.FWHost.AppdModePD.DeclaredName(), ModuleHelper.PresentExecuTestEnum.DeclaredName()));
                            objHelper.CheckPacket_SignalDetails(testobj.TestResultObject, strDesc);
                            FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Debug, string.Format("Packet and signal mapping list {0}",strDesc), DebLogIdentifier.Primary);
                        }

                        testobj.IsExecuted = true;
                        FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Debug, "CCline Thread State : (" + m_StrmSrv.CCLineADCState + ")", DebLogIdentifier.Primary);
                        FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Debug, "LSADC Thread State : (" + m_StrmSrv.LSADCState + ")", DebLogIdentifier.Primary);
                        FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Debug, "HSADC Thread State : (" + m_StrmSrv.HSADCState + ")", DebLogIdentifier.Primary);
                        FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Debug, "QD Thread State : (" + m_StrmSrv.QDDataState + ")", DebLogIdentifier.Primary);
                        FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Debug, "", DebLogIdentifier.Primary);
                        FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Debug, Time.PadRight(12, ' ') + " | Test Name(Stop): " + TestName.ToString(), DebLogIdentifier.Primary);
                        FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Debug, "---------------------------------------------------------------------------------------------------------", DebLogIdentifier.Primary);
                        ModuleHelper.HandleMemoryLeak();


                        TestTimeDetails t = new TestTimeDetails(testobj.TestCaseEnum, ModuleHelper.TestCaseStartTime, ModuleHelper.TestCaseStopTime);
                        ModuleHelper.TestCaseTiming.Add(t);
                        string strTimediff = testobj.TestCaseEnum.DeclaredName() + "  -- StartTime :  " + ModuleHelper.TestCaseStartTime + ", StopTime : " + ModuleHelper.TestCaseStopTime;
                        if (FWAppObj.FWHost.AppdModePD != PDAppMode.PD3_0_Validation_Tests)
                            FWAppObj.FWHost.WriteToDebugLogger_TestStatus(TimeStampDebugMode.Key_Info, strTimediff);

                        // Report data is created only for selected tests. In PPS spoof mode the
                        // report mode is switched to PPS_Spoof_Attack first, and that value stays
                        // in pdappActiveCTS afterwards.
                        if (testobj.IsSelected)
                        {
                            if (FWAppObj.FWHost.AppdModePD == PDAppMode.PPS_Spoof_Attack)
                            {
                                pdappActiveCTS = PDAppMode.PPS_Spoof_Attack;
                            }
                            objReport.Create_Data_ForEachTestCase(ModuleHelper.Current_MOIFolder, pdappActiveCTS, testobj, m_StrmSrv);
                            // Signal files are kept for the BIST carrier-mode test or when
                            // notClearAppSignalData is set. In that case the streamer's LSADC and
                            // CC-line data are also kept, for the next step to use.
                            if (testobj.TestCaseEnum == ComplianceTestEnum.QC4_0_Bist_CarrierMode || notClearAppSignalData){
                                clrsignals = false;
                            }else{
                                ModuleHelper.DeleteAppSignalFile(false);
                            }
                        }
                        if (clrsignals)
                            m_StrmSrv.ResetLSADC_CCLine_Data();
                        m_testID = "";
                    }
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Debug, "USBPD : ComplianceTest : DebugLogging() ", ex);
            }
        }

        /// <summary>
        /// Passes when the measured time is at most the expected one. Example: 12.5 against 15
        /// passes, while 16 against 15 fails with both values in the description.
        /// </summary>
        public bool Validate_Time_Diff(PDTestResult testObj, double dTimeDiffmillisec, double dExpTimeDiffmillisec)
        {
            bool bRes = false;
            try
            {
                if (dTimeDiffmillisec <= dExpTimeDiffmillisec)
                {
                    testObj.UpdateTestResult(TestResult.Pass);
                    bRes = true;
                }
                else
                {
                    testObj.UpdateTestResult(TestResult.Failed);
                    testObj.UpdateTestDesc("DUT responded at " + dTimeDiffmillisec.ToString() + " .Expected at " + dExpTimeDiffmillisec.ToString());
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Debug, "PD_TesterCommCfg-> Validate_Time_Diff()" + ex, DebLogIdentifier.Primary);
                bRes = false;
            }
            return bRes;
        }

        /// <summary>
        /// Returns a passing status unless a check below records an error, so an empty capture or a
        /// missing Source_Capabilities also passes. The sender flag given to the message lookups is
        /// true only in ConsumePowerMode.
        /// </summary>
        public ReturnStatus validata_VBUS(ControllerConfigEnum testermode)
        {
            ReturnStatus retStatus = new ReturnStatus(true);
            try
            {
                bool detModeNeeded = false;
                if (testermode == ControllerConfigEnum.ConsumePowerMode)
                    detModeNeeded = true;

                TestResult VTRes = TestResult.Failed;
                double Vmin = 4.75;
                if (m_StrmSrv.GetCCLineMsg.Count > 0)
                {

                    double dMax = 0;
                    double dMin = 0;
                    PDMessage VbusV_val = objHelper.Get_PDMessage(m_StrmSrv.GetCCLineMsg, new ValidateMsgSeq(MsgType.Source_Capabilities, detModeNeeded), SOP_TYPE.SOP, null);
                    if (VbusV_val != null)
                    {
                        PDMessage VbusV_valPsReady = objHelper.Get_PDMessage(m_StrmSrv.GetCCLineMsg, new ValidateMsgSeq(MsgType.PsRdy, detModeNeeded), SOP_TYPE.SOP, null);
                        if (VbusV_valPsReady != null)
                        {
                            // Channel Lsadc_Cc1_Vol is averaged over 0.01 s from the start of
                            // PS_RDY and from the start of Source_Capabilities. Anything under
                            // 4.75 V records Incomplete, blamed on the tester, in ConsumePowerMode
                            // and Failed, blamed on the DUT, otherwise.
                            double dVBUS_V = FWAppObj.FWHost.RTDataManager.GetAverageValue((int)LSADC_Channel.Lsadc_Cc1_Vol, VbusV_valPsReady.dStartTime, 0.01, out dMax, out dMin);
                            if (dVBUS_V < Vmin)
                            {
                                String strt = "DUT";
                                if (testermode == ControllerConfigEnum.ConsumePowerMode)
                                {
                                    VTRes = TestResult.Incomplete;
                                    strt = "Tester";
                                }
                                else
                                    VTRes = TestResult.Failed;
                                retStatus.PDCtestRes = VTRes;
                                retStatus.UpdateError(strt + " failed to set VBUS.");
                            }
                        }
                        if (VbusV_val != null)
                        {
                            double dVBUS_S = FWAppObj.FWHost.RTDataManager.GetAverageValue((int)LSADC_Channel.Lsadc_Cc1_Vol, VbusV_val.dStartTime, 0.01, out dMax, out dMin);
                            if (dVBUS_S < Vmin)
                            {
                                String strt = "DUT";
                                if (testermode == ControllerConfigEnum.ConsumePowerMode)
                                {
                                    VTRes = TestResult.Incomplete;
                                    strt = "Tester";
                                }
                                else
                                    VTRes = TestResult.Failed;
                                retStatus.PDCtestRes = VTRes;
                                retStatus.UpdateError(strt + " failed to set VBUS.");
                            }
                        }
                        // The same channel averaged from time 0 must stay at or below 1 V; for
                        // example, 1.3 V records a VSafe0V failure.
                        double dVBUS = FWAppObj.FWHost.RTDataManager.GetAverageValue((int)LSADC_Channel.Lsadc_Cc1_Vol, 0, 0.01, out dMax, out dMin);
                        FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Debug, "VBUS Voltage at 0V is->" + dVBUS.ToString("#0.######"), DebLogIdentifier.Primary);
                        if (dVBUS > 1)
                        {
                            retStatus.PDCtestRes = TestResult.Failed;
                            retStatus.UpdateError("VBUS voltage was not in VSafe0V range.");
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Debug, "SourceTestsRev3->validata_VBUS()" + ex, DebLogIdentifier.Primary);
            }
            return retStatus;
        }

        /// <summary>
        /// Runs only in PD3 CTS runs while the LSADC thread exists. It first stamps an Rp value on
        /// every captured message, then checks collision avoidance from the indices recorded by
        /// GetMsgCount, and finally empties that index list.
        /// </summary>
        public void ValidateRp(PDTestResult testObj, ControllerConfigEnum testermode)
        {
            try
            {
                if (IsPD3CTSrunning & m_StrmSrv.m_LSADCthread != null)
                {
                    UpdateRpRdDetailsIntoPDMsgs(0);
                    ValidateCollision_Avoidance(testObj, testermode);
                    PDmsgsInd = new List<int>();//release intial values and add only non assertion msgs
                }
            }
            catch (Exception)
            {

            }
        }

        /// <summary>
        /// For each recorded index, finds the first tester-initiated message after it and reports
        /// in strPD3SecTest whether the Rp level stamped on that message is Rp3frSinkTxOK. An index
        /// of 0 is treated as nothing found.
        /// </summary>
        public bool ValidateCollision_Avoidance(PDTestResult testObj, ControllerConfigEnum testerMode)
        {
            bool bRes = false;
            try
            {
                for (int i = 0; i < PDmsgsInd.Count; i++)
                {
                    MsgType rpvalue = MsgType.Vdm;
                    int index2 = 0;
                    Get_Validate_TesterInitMsg(PDmsgsInd[i], true, out rpvalue, out index2);
                    if (index2 > 0)
                    {

                        testObj.strPD3SecTest = "Rp_value_for_" + rpvalue.DeclaredName() + ",";

                        if (m_StrmSrv.GetCCLineMsg[index2].rpVal != RpValue.Rp3frSinkTxOK)
                        {
                            if (testerMode == ControllerConfigEnum.ProvidePowerMode)
                                testObj.strPD3SecTest = "Fail ,";
                            else if (testerMode == ControllerConfigEnum.ConsumePowerMode)
                                testObj.strPD3SecTest = "Incomplete ,";
                            testObj.strPD3SecTest = "RP value is not SinkTxOK (" + m_StrmSrv.GetCCLineMsg[index2].rpVal.DeclaredName() + "),";
                        }
                        else
                            testObj.strPD3SecTest = "PASS ,";
                    }
                }
            }
            catch (Exception ex)
            {
                bRes = false;
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Debug, "SourceTestsRev3->ValidateCollision_Avoidance()" + ex, DebLogIdentifier.Primary);
            }
            return bRes;
        }

        /// <summary>
        /// Returns false when Msgind is past the end of the capture. Otherwise scans from Msgind
        /// for the first message of the listed initiating types sent by the given side and returns
        /// its type and index. expmsgind stays 0 when nothing is found.
        /// </summary>
        public bool Get_Validate_TesterInitMsg(int Msgind, bool Istestermsg, out MsgType msgtype, out int expmsgind)
        {
            bool bRes = true;
            msgtype = MsgType.Vdm;
            expmsgind = 0;
            try
            {
                if (m_StrmSrv.GetCCLineMsg.Count < Msgind + 1)
                    return false;
                for (int i = Msgind; i < m_StrmSrv.GetCCLineMsg.Count; i++)
                {
                    if (m_StrmSrv.GetCCLineMsg[i].msgType == MsgType.Dr_Swap && (m_StrmSrv.GetCCLineMsg[i].IsTesterMsg == Istestermsg))
                    {
                        msgtype = m_StrmSrv.GetCCLineMsg[i].msgType;
                        expmsgind = i;
                        break;
                    }
                    if (m_StrmSrv.GetCCLineMsg[i].msgType == MsgType.GetSinkCapabilities && (m_StrmSrv.GetCCLineMsg[i].IsTesterMsg == Istestermsg))
                    {
                        msgtype = m_StrmSrv.GetCCLineMsg[i].msgType;
                        expmsgind = i;
                        break;
                    }
                    if (m_StrmSrv.GetCCLineMsg[i].msgType == MsgType.Get_Country_Codes && (m_StrmSrv.GetCCLineMsg[i].IsTesterMsg == Istestermsg))
                    {
                        msgtype = m_StrmSrv.GetCCLineMsg[i].msgType;
                        expmsgind = i;
                        break;
                    }
                    if (m_StrmSrv.GetCCLineMsg[i].msgType == MsgType.VDM_DISCOVER_MODE && (m_StrmSrv.GetCCLineMsg[i].IsTesterMsg == Istestermsg))
                    {
                        msgtype = m_StrmSrv.GetCCLineMsg[i].msgType;
                        expmsgind = i;
                        break;
                    }
                    if (m_StrmSrv.GetCCLineMsg[i].msgType == MsgType.VDM_ExitModemsg && (m_StrmSrv.GetCCLineMsg[i].IsTesterMsg == Istestermsg))
                    {
                        msgtype = m_StrmSrv.GetCCLineMsg[i].msgType;
                        expmsgind = i;
                        break;
                    }
                    if (m_StrmSrv.GetCCLineMsg[i].msgType == MsgType.Get_PPS_Status && (m_StrmSrv.GetCCLineMsg[i].IsTesterMsg == Istestermsg))
                    {
                        msgtype = m_StrmSrv.GetCCLineMsg[i].msgType;
                        expmsgind = i;
                        break;
                    }
                    if (m_StrmSrv.GetCCLineMsg[i].msgType == MsgType.Pr_Swap && (m_StrmSrv.GetCCLineMsg[i].IsTesterMsg == Istestermsg))
                    {
                        msgtype = m_StrmSrv.GetCCLineMsg[i].msgType;
                        expmsgind = i;
                        break;
                    }
                    if (m_StrmSrv.GetCCLineMsg[i].msgType == MsgType.GetSouceCapabilities && (m_StrmSrv.GetCCLineMsg[i].IsTesterMsg == Istestermsg))
                    {
                        msgtype = m_StrmSrv.GetCCLineMsg[i].msgType;
                        expmsgind = i;
                        break;
                    }
                    if (m_StrmSrv.GetCCLineMsg[i].msgType == MsgType.Get_Source_Cap_Extended && (m_StrmSrv.GetCCLineMsg[i].IsTesterMsg == Istestermsg))
                    {
                        msgtype = m_StrmSrv.GetCCLineMsg[i].msgType;
                        expmsgind = i;
                        break;
                    }
                    if (m_StrmSrv.GetCCLineMsg[i].msgType == MsgType.Get_Status && (m_StrmSrv.GetCCLineMsg[i].IsTesterMsg == Istestermsg))
                    {
                        msgtype = m_StrmSrv.GetCCLineMsg[i].msgType;
                        expmsgind = i;
                        break;
                    }
                    if (m_StrmSrv.GetCCLineMsg[i].msgType == MsgType.VDM_DISCOVER_ID && (m_StrmSrv.GetCCLineMsg[i].IsTesterMsg == Istestermsg))
                    {
                        msgtype = m_StrmSrv.GetCCLineMsg[i].msgType;
                        expmsgind = i;
                        break;
                    }
                    if (m_StrmSrv.GetCCLineMsg[i].msgType == MsgType.Not_Supported && (m_StrmSrv.GetCCLineMsg[i].IsTesterMsg == Istestermsg))
                    {
                        msgtype = m_StrmSrv.GetCCLineMsg[i].msgType;
                        expmsgind = i;
                        break;
                    }
                    if (m_StrmSrv.GetCCLineMsg[i].msgType == MsgType.VDM_DISCOVER_SVID && (m_StrmSrv.GetCCLineMsg[i].IsTesterMsg == Istestermsg))
                    {
                        msgtype = m_StrmSrv.GetCCLineMsg[i].msgType;
                        expmsgind = i;
                        break;
                    }
                    if (m_StrmSrv.GetCCLineMsg[i].msgType == MsgType.Vconn_Swap && (m_StrmSrv.GetCCLineMsg[i].IsTesterMsg == Istestermsg))
                    {
                        msgtype = m_StrmSrv.GetCCLineMsg[i].msgType;
                        expmsgind = i;
                        break;
                    }
                    if (m_StrmSrv.GetCCLineMsg[i].msgType == MsgType.Vendor_Defined && (m_StrmSrv.GetCCLineMsg[i].IsTesterMsg == Istestermsg))
                    {
                        msgtype = m_StrmSrv.GetCCLineMsg[i].msgType;
                        expmsgind = i;
                        break;
                    }
                    // A Request is accepted only if the message two places earlier is not a
                    // Source_Capabilities from the other side; for example, a Request at 10 checks
                    // index 8. A rejected Request sets the result false and the scan goes on.
                    if (m_StrmSrv.GetCCLineMsg[i].msgType == MsgType.Src_Request && (m_StrmSrv.GetCCLineMsg[i].IsTesterMsg == Istestermsg))
                    {
                        int index = i - 2;
                        if (m_StrmSrv.GetCCLineMsg.Count - 2 > 0)
                        {
                            if (m_StrmSrv.GetCCLineMsg[index].msgType == MsgType.Source_Capabilities && (m_StrmSrv.GetCCLineMsg[index].IsTesterMsg != Istestermsg))
                                bRes = false;
                            else
                            {
                                msgtype = m_StrmSrv.GetCCLineMsg[Msgind].msgType;
                                expmsgind = i;
                                break;
                            }
                        }
                        else
                        {
                            msgtype = m_StrmSrv.GetCCLineMsg[Msgind].msgType;
                            expmsgind = i;
                            break;
                        }
                    }
                    else if (m_StrmSrv.GetCCLineMsg[Msgind].msgType == MsgType.Accept && (m_StrmSrv.GetCCLineMsg[Msgind].IsTesterMsg == Istestermsg))
                    {
                        int index = i - 4;
                        if (m_StrmSrv.GetCCLineMsg.Count - 4 > 0)
                        {
                            if (m_StrmSrv.GetCCLineMsg[index].msgType == MsgType.Source_Capabilities && (m_StrmSrv.GetCCLineMsg[index].IsTesterMsg != Istestermsg))
                                bRes = false;
                            else
                            {
                                msgtype = m_StrmSrv.GetCCLineMsg[Msgind].msgType;
                                expmsgind = i;
                                break;
                            }
                        }
                        else
                        {
                            msgtype = m_StrmSrv.GetCCLineMsg[Msgind].msgType;
                            expmsgind = i;
                            break;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                bRes = false;
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Debug, "SourceTestsRev3->Get_Validate_TesterInitMsg()" + ex, DebLogIdentifier.Primary);
            }
            return bRes;
        }


        /// <summary>
        /// Reads the Rp level between a message and the one before it. Index 0 has no predecessor
        /// and returns MaxOrNoSelection.
        /// </summary>
        public RpValue GetRpAssertionvalue(int msgInd)
        {
            RpValue RetVal = RpValue.MaxOrNoSelection;
            try
            {
                if (msgInd > 0)
                {
                    PDMessage msg_current = m_StrmSrv.GetCCLineMsg[msgInd];
                    PDMessage msg_previous = m_StrmSrv.GetCCLineMsg[msgInd - 1];

                    // The sample index is the midpoint of the idle gap: a previous stop at tick
                    // 1000 and a current start at 1400 give 1200.
                    Int64 sampleIndexOfMidTarget = msg_previous.StopTickIndex + (msg_current.StartTickIndex - msg_previous.StopTickIndex) / 2;
                    double dRpValue = FWAppObj.FWHost.RTDataManager.GetValueAtTime((int)CclinePDC, sampleIndexOfMidTarget, true);
                    RetVal = GetRpValue(dRpValue);
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Debug, "USBPD : ComplianceTest : GetRpAssertionvalue() ", ex);
            }
            return RetVal;
        }

        /// <summary>
        /// Stamps an Rp value on each message from iPrevInd to the end of the current capture, one
        /// ADC lookup per message.
        /// </summary>
        public void UpdateRpRdDetailsIntoPDMsgs(int iPrevInd = 0)
        {
            try
            {
                for (int i = iPrevInd; i < m_StrmSrv.GetCCLineMsg.Count ; i++)
                {
                    PDMessage msg = m_StrmSrv.GetCCLineMsg[i];
                    msg.rpVal = GetRpAssertionvalue(i);
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Debug, "USBPD : PD_testerCommCfg : UpdateRpRdDetailsIntoPDMsgs() ", ex);
            }
        }

        /// <summary>
        /// Maps a voltage to an Rp level: 0.25 to 0.66 V gives RpSinkTxNG, with 0.66 itself
        /// matching this first band; up to 1.23 V gives Rp1frSinkTxOk; and 1.24 to 2.04 V gives
        /// Rp3frSinkTxOK. For example, 1.5 V gives Rp3frSinkTxOK, while 1.235 V or 2.5 V gives
        /// MaxOrNoSelection.
        /// </summary>
        private RpValue GetRpValue(double val)
        {
            RpValue RetVal = RpValue.MaxOrNoSelection;
            try
            {
                if (val >= 0.25 && val <= 0.66)
                    RetVal = RpValue.RpSinkTxNG;
                else if (val >= 0.66 && val <= 1.23)
                    RetVal = RpValue.Rp1frSinkTxOk;
                else if (val >= 1.24 && val <= 2.04)
                    RetVal = RpValue.Rp3frSinkTxOK;
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Debug, "USBPD : PD_testerCommCfg : GetRpValue() ", ex);
            }

            return RetVal;
        }

        private bool ValidateRpAssertion(PDTestResult testObj, int iPrevInd = 0)
        {
            bool bRes = false;
            try
            {
                for (int i = iPrevInd; i < m_StrmSrv.GetCCLineMsg.Count; i++)
                {
                    PDMessage msg = m_StrmSrv.GetCCLineMsg[i];
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Debug, "PD_TesterComm -> ValidateRpAssertion()" + ex, DebLogIdentifier.Primary);
            }
            return bRes;
        }
        private bool IsAssertionTestReq(PDMessage msg)
        {
            return false;
        }

        /// <summary>
        /// When the user has requested a stop, calls Stop_Service with an empty name, which still
        /// fills the packet tables because IsAddPktList defaults to true, and returns true.
        /// </summary>
        public bool IsuserStopped()
        {
            bool bRet = false;
            try
            {
                if (FWAppObj.FWHost.StopRunSequence)
                {
                    Stop_Service("");
                    bRet = true;
                }
            }
            catch (Exception ex)
            {
                bRet = false;
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Debug, "PD3_CTS_Factory-> IsuserStopped()" + ex, DebLogIdentifier.Primary);
            }
            return bRet;
        }

        /// <summary>
        /// Copies the file name of each recorded signal into the test's LsadcFileInfo, keyed by the
        /// channel number cast to LSADC_Channel. Existing entries are overwritten and new ones are
        /// added.
        /// </summary>
        public void SaveTestwaveformFileNames(TestCaseDetails testobj)
        {
            try
            {
                if(FWAppObj.FWHost.RTDataManager.m_DictBrivatraWmfSignalData != null){
                foreach (int clid in FWAppObj.FWHost.RTDataManager.m_DictBrivatraWmfSignalData.Keys)
                {
                    if (testobj.LsadcFileInfo.ContainsKey((LSADC_Channel)clid))
                        testobj.LsadcFileInfo[(LSADC_Channel)clid] = FWAppObj.FWHost.RTDataManager.m_DictBrivatraWmfSignalData[clid].FileName;
                    else
                        testobj.LsadcFileInfo.Add((LSADC_Channel)clid, FWAppObj.FWHost.RTDataManager.m_DictBrivatraWmfSignalData[clid].FileName);

                }
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Debug, "PD_TesterCommCfg-> SaveTestwaveformFileNames() ", ex);
            }
        }



        /// <summary>
        /// Sends a group whose configuration type is ClearAllPackets, as the Initial category.
        /// </summary>
        public void ClearConfigGroupMsgs()
        {
            try
            {
                FwMsgGrp msgCfgGrp = new FwMsgGrp();
                msgCfgGrp.cfgType = FwMsgCfgType.ClearAllPackets;
                objTester.ConfigGroupMsgs(msgCfgGrp, FwMsgGroupCategory.Initial);
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Debug, "PD_TesterCommCfg->  ClearConfigGroupMsgs()" + ex, DebLogIdentifier.Primary);
            }
        }


        /// <summary>
        /// BusIdleTest_NoNoise sends idle-noise BIST data with option 0 and passes bInitAllpackets
        /// through. BusIdleTest_600KHz uses option 1 with that flag false. GroupNoiseTest uses the
        /// alternate-CC group-noise call. Any other value sends nothing but still takes the 5 s
        /// wait when bEnDelay is set.
        /// </summary>
        public bool Send_BIST_TestData(RxTestEnum testEnum,int iBistTestDataCnt, SOP_TYPE sopType = SOP_TYPE.SOP, bool bEnDelay = true, bool bInitAllpackets = false)
        {
            bool bRes = false;
            try
            {
                if (testEnum == RxTestEnum.BusIdleTest_NoNoise)
                {
                    objTester.Send_BISTTestData_IdleNoise_CCline(iBistTestDataCnt, sopType, 0, bInitAllpackets);
                }
                else if (testEnum == RxTestEnum.BusIdleTest_600KHz)
                {
                    objTester.Send_BISTTestData_IdleNoise_CCline(iBistTestDataCnt, sopType, 1, false);
                }
                else if (testEnum == RxTestEnum.GroupNoiseTest)
                {
                    objTester.Send_BISTTestData_GrpNoise_AltCCline(iBistTestDataCnt, sopType, 0);
                }
                if (bEnDelay)
                    WaitFor(5000);
            }
            catch (Exception ex)
            {
                bRes = false;
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Debug, "ComplianceTest : Send_BIST_TestData() -> ", ex);
            }
            return bRes;
        }


        /// <summary>
        /// Takes the DUT's first Source_Capabilities, or its Request in ConsumePowerMode, and
        /// stores its header Spec_Revision in m_DUT_PDRevType. m_VDM_Version changes only when that
        /// value is 2 and otherwise keeps its previous value.
        /// </summary>
        public bool Get_DUT_PDRev(ControllerConfigEnum tstrMode)
        {
            bool bRes = false;
            try
            {
                MsgType Srccap = MsgType.Source_Capabilities;
                if (tstrMode == ControllerConfigEnum.ConsumePowerMode)
                    Srccap = MsgType.Src_Request;
                PDMessage SrcCap_Msg = null;
                ValidateMsgSeq VerifySrcCap = null;
                VerifySrcCap = new ValidateMsgSeq(Srccap, false);
                SrcCap_Msg = objHelper.GetPDMsgFromList(m_StrmSrv.GetCCLineMsg, VerifySrcCap, 0, false);
                if (SrcCap_Msg != null)
                {
                    PDOData PDOdata = UsbPDHelper.GetHeaderDetails(SrcCap_Msg.Header, SrcCap_Msg.sopType, SrcCap_Msg.msgType);
                    PDOElement pBitElement = null;
                    UsbPDHelper.TryGetHeaderMsgElement(PDOdata, PDOEnum.Spec_Revision, out pBitElement);
                    m_DUT_PDRevType = pBitElement.ParamValue;
                    if (m_DUT_PDRevType == 2)//PD 3.0
                        m_VDM_Version = 1;
                }
            }
            catch (Exception ex)
            {
                bRes = false;
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Debug, "ComplianceTest : Get_DUT_PD_Rev() -> ", ex);
            }
            return bRes;
        }

        /// <summary>
        /// Same polling shape as VerifyChangeInMsgCount, but counts from the caller's PreviousCount
        /// and can read port B. The initial wait is at least 1 s because 0 is raised to 1. Nothing
        /// shared is updated.
        /// </summary>
        public bool VerifyChgInMsgCnt(int iInitTimeoutSecs, int iExpPktCnt, int iEstTimeSecs, int PreviousCount, CommunicationPORT ConnectedPort)
        {
            bool bPktReceived = false;
            try
            {
                int iPrevCnt = PreviousCount; //PreviousCount is used inplace of m_PresentMsgInd
                int iTimeout_secs = 0;
                int iIntervalMs = 1000; //1000ms
                if (iInitTimeoutSecs == 0)
                    iInitTimeoutSecs = 1;
                //Wait for ComplianceTestPacketSamplingDelay since some packets like source capabilities could be retransmitted
                //          on the control channel to make sure a packet is received
                WaitFor(iInitTimeoutSecs * iIntervalMs);

                while (true)
                {
                    // Port_1 counts the port A list; any other port counts the port B list.
                    if (ConnectedPort == CommunicationPORT.Port_1)
                    {
                        if (m_StrmSrv.GetCCLineMsg.Count >= iPrevCnt + iExpPktCnt)
                        {
                            bPktReceived = true;
                            break;
                        }
                    }
                    else
                    {
                        if (m_StrmSrv.GetCCLineMsg_PortB.Count >= iPrevCnt + iExpPktCnt)
                        {
                            bPktReceived = true;
                            break;
                        }
                    }
                    WaitFor(iIntervalMs);
                    iTimeout_secs++;
                    if (iTimeout_secs > iEstTimeSecs)
                    {
                        break;
                    }
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Debug, "PD_TesterCommCfg-> VerifyChgInMsgCnt()" + ex, DebLogIdentifier.Primary);
            }
            return bPktReceived;
        }

        /// <summary>
        /// The wait above under the names SPT_2 gives its parameters (the initial wait in
        /// seconds, the expected packet count, the estimated time in seconds, the port), counted
        /// from PreviousCount as the positional callers pass it (0).
        /// </summary>
        public bool VerifyChgInMsgCnt(int Is0OrMaxMsgCount, int MinExpectedMsgCount, int MaxExpectedMsgCount, CommunicationPORT Port, int PreviousCount = 0)
        {
            return VerifyChgInMsgCnt(Is0OrMaxMsgCount, MinExpectedMsgCount, MaxExpectedMsgCount, PreviousCount, Port);
        }

        /// <summary>
        /// Captures D+ and D-, drives both to 3.3 V, waits 3 s, and finds the first D+ DrivenLow
        /// assertion. D+ is then averaged over 1 ms starting 0.1 s after that assertion: under 2.2
        /// V enables cable flip mode, otherwise it is disabled. With no such assertion the flip
        /// mode is left unchanged.
        /// </summary>
        public bool CheckQC_legacyCableOrientation()
        {
            bool flage = false;
            try
            {
                List<LSADC_Channel> lsadclst = new List<LSADC_Channel>() { LSADC_Channel.Lsadc_Dn_Vol, LSADC_Channel.Lsadc_Dp_Vol };
                Start_Service(ComplianceTestEnum.PD_CE_CCTEST.DeclaredName(), lsadclst, false);
                objTester.Config_DpDn_VoltageLevel(true, 3.3);
                WaitFor(3000);
                PDMessage stpmsg = getQCLegacyMsg(m_StrmSrv.GetAssertionMsgs, Datachannelmsg.D_PLUS, ChanelOpermsg.DrivenLow);
                if (stpmsg != null)
                {
                    double dmax = 0, dmin = 0;
                    double v = FWAppObj.FWHost.RTDataManager.GetAverageValue((int)LSADC_Channel.Lsadc_Dp_Vol, stpmsg.dStartTime + 0.1, 0.001, out dmax, out dmin);
                    if (v < 2.2)
                    {
                        objTester.EnableCableflipMode(true);
                    }
                    else
                        objTester.EnableCableflipMode(false);
                }
            }
            catch (Exception ex)
            {
                flage = false;
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Debug, "PD_TesterCommCfg-> CheckQClegacycableOrientation()" + ex, DebLogIdentifier.Primary);
            }
            // Floating both data lines and stopping the capture happen outside the try block, so
            // they run even after an exception.
            objTester.FloatBothDpDn();
            Stop_Service("", true);
            return flage;
        }

        /// <summary>
        /// Returns the match after skipping iOccur earlier matches: iOccur 0 gives the first QC
        /// legacy-selection message for that line and operation, and 1 gives the second. Null means
        /// fewer matches from startind onward.
        /// </summary>
        public PDMessage getQCLegacyMsg(List<PDMessage> msglist, Datachannelmsg datamsg, ChanelOpermsg chnldata, int startind = 0, int iOccur = 0)
        {
            PDMessage ReqdMsg = null;
            try
            {
                int occur = 0;
                for (int i = startind; i < msglist.Count; i++)
                {
                    if (msglist[i].msgType == MsgType.QC_2_and_Dp_WI2C)
                    {
                        if (msglist[i].msgTypeSec == MsgTypeSec.QC_legacy_Selection)
                        {
                            if (msglist[i].QCField.D_plusor_minus == datamsg)
                            {
                                if (msglist[i].QCField.Channel_oper == chnldata)
                                {
                                    if (iOccur > occur)
                                        occur++;
                                    else
                                    {
                                        ReqdMsg = msglist[i];
                                        break;
                                    }
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                ReqdMsg = null;
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Debug, "QC_Legacy_Factory : getQCLegacyMsg() -> ", ex);
            }

            return ReqdMsg;
        }

        /// <summary>
        /// Sequence: reset the HSADC data, configure it, send the BIST carrier-mode command on the
        /// given SOP, capture and save the HSADC trace, and stop the service. It returns the saved
        /// file name, or an empty string on failure. HSADC is disabled afterwards whether or not an
        /// exception occurred.
        /// </summary>
        public string Capture_BIST_Carrier_Mode(SOP_TYPE soptype, TestCaseDetails testobj, string strFileName)
        {
            string strFinalFileName = ""; //Added to show File Name on Test Result page..
            try
            {
                FWAppObj.FWHost.RTDataManager.ResetHSADCData();
                objTester.ConfigHsadc(100, 5);
                WaitFor(100);
                objTester.SendBIST_CM2(soptype);
                WaitFor(500);
                CaptureHSADCData(strFileName);
                WaitFor(1000);
                Stop_Service(strFileName, true, testobj);
                WaitFor(500);
                string strtHsadc = m_StrmSrv.dictBrivatraWmfSignalData[40].FileName;
                strFinalFileName = strtHsadc;
            }
            catch (Exception ex)
            {
                // On failure, the LSADC decode interval is set back to the 10 ms value used at
                // startup.
                FWAppObj.FWHost.RTDataManager.LS_ADC_DECODE_TIMER = 10;
                WaitFor(100);
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Debug, "PD2_CTS_Factory_C2 : CaptureBIST_CarrierMode() -> ::Critic::", ex);
            }
            objTester.DisableHsadc();
            return strFinalFileName;
        }



        /// <summary>
        /// Reads HSADC data for 5 s, stops the read, waits 300 ms, and then pushes the trace into
        /// the signal folder under the given name.
        /// </summary>
        private void CaptureHSADCData(string strFileName)
        {
            try
            {
                m_StrmSrv.StartHsadcRead(10000000);
                WaitFor(5000);
                m_StrmSrv.StopHsadcRead(false, "", LSADC_Channel.Lsadc_ObservationPoint_Vol);
                WaitFor(300);
                PushHSADC_Trace(ModuleHelper.DirSignalFolder, strFileName);
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Debug, "CaptureHSADCData -->>" + ex, DebLogIdentifier.Primary);
            }
        }

        /// <summary>
        /// Only the channel with key 0 is added to the sniffer's data store before the trace is
        /// saved. Nothing happens when there is no HSADC data or channel map.
        /// </summary>
        public void PushHSADC_Trace(string FolderName, string Filename)
        {
            try
            {
                if (FWAppObj.FWHost.RTDataManager.HsadcData != null)
                {
                    if (FWAppObj.FWHost.RTDataManager.HsadcData.ChannelInfo != null)
                    {
                        foreach (KeyValuePair<int, RTChannelData> hsadc in FWAppObj.FWHost.RTDataManager.HsadcData.ChannelInfo)
                        {
                            if (hsadc.Key == 0)
                            {
                                ModuleHelper.GRLplot.ObjSniffer.GetDataStoreHandle.AddHSAdcRawData(hsadc.Key, hsadc.Value.Data, FWAppObj.FWHost.RTDataManager.HsadcData.TimeStamp, 2, 1000000, 250000, 50000);
                            }
                        }

                        ModuleHelper.GRLplot.ObjSniffer.GetDataStoreHandle.SaveHSAdcTrace(FolderName, Filename, 5);
                    }
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Debug, "PushHSADC_Trace -->>" + ex, DebLogIdentifier.Primary);
            }
        }

        /// <summary>
        /// The DMA buffer is reset before the HSADC is configured, with a 200 ms wait after each
        /// step.
        /// </summary>
        public void Configure_HSADC(int captureduration_ms, byte BDOtime)
        {
            try
            {
                objTester.ResetDMAData(DMAList.LSADC_HSADC_Data_DMA);
                WaitFor(200);//added since DMA reset is not happning when HSADC is on
                objTester.ConfigHsadc(captureduration_ms, BDOtime);
                WaitFor(200);
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Debug, "PD2_CTS_Factory_C2 : Configure_HsAdc_NoisegroupTest() -> ", ex);
            }
        }

        /// <summary>
        /// Returns the next row number of the PacketList results table (row count + 1). It returns
        /// 0 when the table does not exist and -1 when reading it throws.
        /// </summary>
        public int GetProtCaptureIndex()
        {
            int TotalRows = -1;
            try
            {
                IResultsTable tmt = FWAppObj.FWHost.ResultsKeeper.GetTable("PacketList");
                if (tmt != null)
                    TotalRows = (int)tmt.GetTotalRows() + 1;
                else
                    TotalRows = 0;
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Debug, "PD_TesterCommCfg : UpdateProtCaptureIndexIntoTest() -> ", ex);
            }
            return TotalRows;
        }

        /// <summary>
        /// Runs only while the test result is Pass. The counter allows at most seven passes,
        /// because the recursion stops once it exceeds 5. Each pass waits 2 s, checks Rp on CC2
        /// against the captured control messages, waits 2 s more and recurses only if new messages
        /// arrived meanwhile.
        /// </summary>
        private void ValidateRpVal(PDTestResult testObj)
        {
            if (testObj.TestResult == TestResult.Pass)
            {
                // Recursion stops after more than 5 re-checks. The counter is reset before each
                // contract's check.
                if (Rprecurssivebreak > 5)
                    return;
                WaitFor(2000);
                List<PDMessage> cclineMsg = m_StrmSrv.GetCCLineMsg;
                int ipktCount = cclineMsg.Count;
                ValidateMsgSeq VerifyPsRdy = new ValidateMsgSeq(MsgType.PsRdy, false);
                PDMessage Msgpsrdy = objHelper.Get_PDMessage(cclineMsg, VerifyPsRdy, SOP_TYPE.SOP);
                // Scanning starts after the DUT's first PS_RDY, or at index 1 when there is none,
                // so the first pair always has a predecessor.
                int Start = 1;//skip hardreset
                if (Msgpsrdy != null)
                    Start = Msgpsrdy.MsgInd + 1;

                double dRp = 0;
                for (int i = Start; i < cclineMsg.Count; i++)
                {
                    // Only gaps of at least 1 s between two consecutive control messages are
                    // sampled, 1 s after the earlier message stops.
                    if (cclineMsg[i - 1].m_MsgCategory == MsgCatagory.Control && cclineMsg[i].m_MsgCategory == MsgCatagory.Control)
                    {
                        double del = cclineMsg[i].dStartTime - cclineMsg[i - 1].dStopTime;
                        if (del >= 1)
                        {
                            dRp = FWAppObj.FWHost.RTDataManager.GetAverageValue((int)LSADC_Channel.Lsadc_Cc2_Vol, cclineMsg[i - 1].dStopTime + 1, 0.01, true);
                            if (dRp < 1.4 && dRp < 2.6)
                            {
                                testObj.UpdateTestResult(TestResult.Warning);
                                testObj.UpdateTestDesc("Tester detected unexpected Rp changes, Verify Capture and confirm Failure");
                            }

                        }
                    }
                }

                // The final reading, 1 s after the last captured message, must lie strictly
                // between 1.4 V and 2.6 V; for example, 2.0 V passes and 1.4 V gives a warning.
                dRp = FWAppObj.FWHost.RTDataManager.GetAverageValue((int)LSADC_Channel.Lsadc_Cc2_Vol, cclineMsg[cclineMsg.Count - 1].dStopTime + 1, 0.01, true);
                if (dRp > 1.4 && dRp < 2.6)
                    testObj.UpdateTestResult(TestResult.Pass);
                else
                {
                    testObj.UpdateTestResult(TestResult.Warning);
                    testObj.UpdateTestDesc("Tester detected unexpected Rp changes, Verify Capture and confirm Failure");
                }
                WaitFor(2000);
                // A count that changed during the 2 s wait means traffic was still arriving, so
                // the check is repeated on the longer capture.
                if (ipktCount != m_StrmSrv.GetCCLineMsg.Count)
                {
                    Rprecurssivebreak++;
                    ValidateRpVal(testObj);
                }
            }
        }

        /// <summary>
        /// Takes m_time_ms / 10 readings, 10 ms apart; the default 50 gives 5 readings. It returns
        /// the objects from the last reading with their value, minimum and maximum replaced by the
        /// per-channel average, minimum and maximum. A time under 10 ms takes no readings and
        /// returns an empty list.
        /// </summary>
        public List<LSADC_DataRead> MovingAvgFilter_withoutABS(List<LSADC_Channel> lsadclst, int m_time_ms = 50)
        {
            List<LSADC_DataRead> lstReadings = null;
            try
            {
                lstReadings = new List<LSADC_DataRead>();
                Dictionary<LSADC_Channel, List<double>> dictSamples = new Dictionary<LSADC_Channel, List<double>>();
                int iSampleCnt = m_time_ms / 10;
                List<double> lstValues;
                for (int i = 0; i < iSampleCnt; i++)
                {
                    lstReadings = objTester.ReadLSADCregisters_withoutAbs(lsadclst);
                    for (int j = 0; j < lstReadings.Count; j++)
                    {
                        if (dictSamples.ContainsKey(lstReadings[j].m_Channel))
                        {
                            dictSamples[lstReadings[j].m_Channel].Add(lstReadings[j].dValue);
                        }
                        else
                            dictSamples.Add(lstReadings[j].m_Channel, new List<double>() { lstReadings[j].dValue });
                    }
                    WaitFor(10);
                }
                lstValues = new List<double>();
                foreach (KeyValuePair<LSADC_Channel, List<double>> channelSamples in dictSamples)
                {
                    lstValues = new List<double>();
                    lstValues.AddRange(channelSamples.Value);
                    for (int k = 0; k < lstReadings.Count; k++)
                    {
                        if (lstReadings[k].m_Channel == channelSamples.Key)
                        {
                            lstReadings[k].dValue = lstValues.Average();
                            lstReadings[k].dminVolt = lstValues.Min();
                            lstReadings[k].dmaxVolt = lstValues.Max();
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Debug, "TBTPwrtesting-> MovingAvgFilter()" + ex, DebLogIdentifier.Primary);
            }
            return lstReadings;
        }

        /// <summary>
        /// Polls every 500 ms and stops after iItrCnt_500ms polls in a row without new messages;
        /// the default 30 means about 15 s of silence. Any new message restarts that count. The
        /// hard limit counts polls against iMaxTimeout_sec, so 360 allows 361 polls, about 180 s.
        /// </summary>
        public void Read_All_Packets_Dynamic_Delay(int iMaxTimeout_sec = 360, int iItrCnt_500ms = 30)
        {
            int iItrDynamicCnt_500ms = iItrCnt_500ms;
            int itrCnt = iItrDynamicCnt_500ms;
            int pktCnt = m_StrmSrv.GetCCLineMsg.Count;
            int iTimeout_ms = 0;

            do
            {
                if (m_StrmSrv.GetCCLineMsg.Count > pktCnt)
                {
                    pktCnt = m_StrmSrv.GetCCLineMsg.Count;
                    itrCnt = iItrDynamicCnt_500ms;
                }
                else
                    itrCnt--;

                WaitFor(500);
                iTimeout_ms++;
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Debug, string.Format("#Phy E7 debug - Time: {0}  , Packet count: {1}", DateTime.Now.ToString(), m_StrmSrv.GetCCLineMsg.Count), DebLogIdentifier.Primary);
                if (iTimeout_ms > iMaxTimeout_sec)
                    return;

            } while (itrCnt > 0);
        }

        /// <summary>The call above under the names some callers give its two limits.</summary>
        public void Read_All_Packets_Dynamic_Delay(int? DelaySourceCapabilitiesTimout, int? DelaySink_Source_Responses = null)
        {
            // A null first limit becomes 360 and a null second limit becomes 30, the same defaults
            // as the call it forwards to.
            Read_All_Packets_Dynamic_Delay(DelaySourceCapabilitiesTimout ?? 360, DelaySink_Source_Responses ?? 30);
        }

        /// <summary>
        /// Finds the last port B message that starts before msgCurrent and maps both messages into
        /// res when res is given. If no port B message starts earlier, Last throws; the exception
        /// is logged, null is returned and nothing is mapped.
        /// </summary>
        public PDMessage UpdatePort_Two_Details_And_MapProtIndex(PDMessage msgCurrent, PDTestResult res = null)
        {
            PDMessage msgPortB = null;
            try{
                if (msgCurrent != null)
                {
                    if (m_StrmSrv.ObjCClinestreamer_PortB.TotalmsgList.Count > 0)
                    {
                        msgPortB = m_StrmSrv.ObjCClinestreamer_PortB.TotalmsgList.Last(x => x.dStartTime < msgCurrent.dStartTime);
                    }

                    if (res != null)
                    {
                        res.MapPacketDetails(msgCurrent, null, msgPortB);
                    }
                }


            }catch(Exception ex){
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Critic, "UpdatePort_Two_Details -> "+ex.ToString(), DebLogIdentifier.Primary);
            }
            return msgPortB;
        }

        /// <summary>
        /// Trigger HSADC capture for 10ms. Stop the capture and save data in WMF file. 
        /// </summary>
        /// <param name="testobj">TestCaseDetails</param>
        /// <param name="strFileName">Filename</param>
        public void DetPhyE5HSADCCap(TestCaseDetails testobj, string strFileName, SOP_TYPE sopTy)
        {
            // The HSADC is configured, one idle-noise BIST packet is sent on sopTy, and data is
            // read for 2 s and saved under strFileName. The trace pushed to the signal folder
            // always uses a fixed name, and HSADC is disabled in the finally block.
            try
            {
                FWAppObj.FWHost.RTDataManager.ResetHSADCData();
                objTester.ConfigHsadc(10, 8);
                WaitFor(100);
                Send_BIST_TestData(RxTestEnum.BusIdleTest_NoNoise, 1, sopTy);
                WaitFor(100);
                m_StrmSrv.StartHsadcRead(10000000);
                WaitFor(2000);
                m_StrmSrv.StopHsadcRead(true, strFileName, LSADC_Channel.Lsadc_ObservationPoint_Vol);
                WaitFor(1000);
                PushHSADC_Trace(ModuleHelper.DirSignalFolder, "PHY_E4_HSADC");
                Stop_Service(strFileName, true, testobj);
                WaitFor(500);

                string strtHsadc = m_StrmSrv.dictBrivatraWmfSignalData[40].FileName;

            }catch(Exception ex){
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Critic, MethodBase.GetCurrentMethod().Name + " - " + ex.ToString(), DebLogIdentifier.Primary);
            }
            finally{
                objTester.DisableHsadc();
            }
        }

        /// <summary>
        /// Writes the text built by GenerateTestObj for the test's result object as one line; a
        /// null test writes nothing.
        /// </summary>
        public void TestResultsTreeView(TestCaseDetails testCaselst, StringWriter sw)
        {
            try
            {
                if (testCaselst != null)
                {
                    StringBuilder strDesc = new StringBuilder();
                    GenerateTestObj(testCaselst.TestResultObject, strDesc);
                    sw.WriteLine(strDesc);
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Critic, "TestResultsTreeView -> " + ex.ToString(), DebLogIdentifier.Primary);
            }

        }
        /// <summary>
        /// Passes each entry of TestList, in order, back into GenerateTestObj with the same
        /// builder, so nested results are walked depth-first.
        /// </summary>
        public bool GenerateTestObj(PDTestResult objRes, StringBuilder strDesc)
        {
            bool bRes = false;

            for (int i = 0; i < objRes.TestList.Count(); i++)
            {
                GenerateTestObj(objRes.TestList[i], strDesc);
            }
            return bRes;
        }
    }
}
