/*
 * Holds one shared set of USB PD tester settings: the controllers, the swap responses, the PDO
 * lists, the request message, the streaming setup and the firmware message groups. It also turns
 * those settings into commands. Code gets the single instance through GetPDConfigHelper. A typical
 * flow is SetDefaultProperties to reset the expectations, then ConfigureDefaultProperties or
 * ConfigureTestSpecificTesterBehaviour to push them to m_objPDCtrl. Message builders queue
 * controller commands into FwMsgGrp or FwMsgCfg objects. They do this by making a call on
 * m_objPDCtrl and then copying the bytes it left in m_databuffer_PDC, so each call must come
 * before the copy that follows it.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using AppFrameWork;
using NorveVo;
using SelvaDex;
using BeltaRex;
using BeltaRex.C2Gen2;
using TestCaseHelper;
namespace USB_PDModule.USBPD_Rev2
{
    /// <summary>
    /// Singleton: the constructor is private, so the only instance is the one that
    /// GetPDConfigHelper creates lazily.
    /// </summary>
    public sealed class USBPDConfigHelper : TesterUtility
    {
        #region Private Variables..
        /// <summary>
        /// Lock object that GetPDConfigHelper uses so that concurrent first accesses cannot create
        /// two instances.
        /// </summary>
        private static readonly object padlock = new object();
        /// <summary>
        /// The lazily created instance; it stays null until the first GetPDConfigHelper access.
        /// </summary>
        private static USBPDConfigHelper objPDConfigHelper = null;

        #endregion

        #region Public Variables..
        public int m_iDualRolePower = 0; //0=Src, 1=Snk

        /// <summary>
        /// Main controller; nearly every method here calls it and then reads its m_databuffer_PDC.
        /// </summary>
        public PD_Controller m_objPDCtrl = null;
        /// <summary>
        /// Built around m_objPDCtrl in the constructor, so both objects share the same underlying
        /// controller.
        /// </summary>
        public PD_Controller_C2Gen2 m_objPDCtrlGen2 = null;

        //[ADDED OLD]
        public DR_SWAP_ENUM m_DR_Swap_Resp = default(DR_SWAP_ENUM);
        /// <summary>
        /// The constructor and SetDefaultProperties both set this to SWAP_FIXED_ACCEPT. It only
        /// reaches the tester when SendPRSwap is called.
        /// </summary>
        public PR_SWAP_ENUM m_PR_Swap_Resp = PR_SWAP_ENUM.SWAP_FIXED_ACCEPT;
        public VCONN_SWAP_ENUM m_VconnSwapResp = default(VCONN_SWAP_ENUM);

        /// <summary>
        /// Tester source PDOs. SetDefaultProperties reduces this list to a single fixed profile.
        /// </summary>
        public List<PowerProfile> Src_PDO { get; set; }
        public List<PowerProfile> Snk_PDO { get; set; }
        /// <summary>
        /// Starts empty in the constructor; no code in this class fills it.
        /// </summary>
        public List<PowerProfile> CapabilityResp_Src_PDO { get; set; }
        public PD_Spec_Revision PdSpecRev { get; set; }
        public VDM_VERSION VdmVersion { get; set; }
        /// <summary>
        /// Request data objects. SetDefaultProperties adds a fixed request, and its PPS bring-up
        /// branch replaces it with a programmable request.
        /// </summary>
        public RequestMessage ReqMsg { get; set; }
        public StreamerRequisites m_Stmr_Requisites { get; set; }
        public ConfigVDMonPDC Config_VDM_ON_PDC { get; set; }
        /// <summary>
        /// Group that AddTestInitToGrpCmdPhyTest appends to. SetDefaultProperties replaces it with
        /// a new empty group.
        /// </summary>
        public FwMsgGrp MessageGroup_AfterPDC { get; set; }
        public FwMsgGrp MessageGroup_Consolidated { get; set; }
        public FwMsgGrp MessageGroup_Before_BU { get; set; }
        public FwMsgGrp MessageGroup_BU { get; set; }
        public DataStreamService StrmServ { get; set; }
        /// <summary>
        /// Both RespondCaps flags are reset to false by SetDefaultProperties.
        /// </summary>
        public bool RespondCaps_GetSrcCap = false;
        public bool RespondCaps_GetSnkCap = false;
        public bool ResetConsolidatedMsgLst = false;
        //[/ADDED OLD]

        public List<MsgCatagory> m_MsgCatLst = null;
        /// <summary>
        /// Computed once from SetSamplingRatio(500). SetDefaultProperties copies it back into
        /// m_Stmr_Requisites.
        /// </summary>
        public int DEFAULT_SUB_SAMPLING_RATIO = (int)ModuleHelper.SetSamplingRatio(500);
        /// <summary>
        /// One-based object position of the PPS APDO. SetDefaultProperties recomputes it as the
        /// found list index plus one, which is 0 when no match is found.
        /// </summary>
        public int APDOIndex = 4;
        public int PacketReadWaitTimer_Sec = 5;
        public bool DisablePPSAutoReq = false;
        public int MaxPktWaitTimeOut = 120;
        public VconnVoltage dVconn_Volt = VconnVoltage.None;
        /// <summary>
        /// Starts as an empty list in the constructor.
        /// </summary>
        public List<VconnVoltage> ExpVconnLev = null;
        #endregion

        #region Constructor..
        /// <summary>
        /// Everything here runs inside one try. If any step throws, the exception is logged and the
        /// instance is returned partly initialised, and GetPDConfigHelper still caches it.
        /// </summary>
        private USBPDConfigHelper()
        {
            try
            {
                m_objPDCtrl = new PD_Controller();
                // Must follow the m_objPDCtrl assignment, because the Gen2 wrapper is built around
                // that instance.
                m_objPDCtrlGen2 = new PD_Controller_C2Gen2(m_objPDCtrl);
                m_DR_Swap_Resp = DR_SWAP_ENUM.SWAP_FIXED_ACCEPT;
                m_PR_Swap_Resp = PR_SWAP_ENUM.SWAP_FIXED_ACCEPT;
                m_VconnSwapResp = VCONN_SWAP_ENUM.SWAP_FIXED_ACCEPT;

                Src_PDO = new List<PowerProfile>();
                Snk_PDO = new List<PowerProfile>();
                CapabilityResp_Src_PDO = new List<PowerProfile>();
                ReqMsg = new RequestMessage();

                // Default message categories in this order: request, receiver, consolidated,
                // alert.
                m_MsgCatLst = new List<MsgCatagory>();
                m_MsgCatLst.Add(MsgCatagory.REQUEST);
                m_MsgCatLst.Add(MsgCatagory.RECEIVER);
                m_MsgCatLst.Add(MsgCatagory.CONSOLIDATED);
                m_MsgCatLst.Add(MsgCatagory.ALERT);

                StrmServ = DataStreamService.getDatastreamerServiceObj();

                m_iDualRolePower = 0;//default is Source

                // Every message group starts with cfgType All. SetDefaultProperties later
                // recreates the groups the same way.
                MessageGroup_AfterPDC = new FwMsgGrp();
                MessageGroup_AfterPDC.cfgType = FwMsgCfgType.All;
                MessageGroup_Consolidated = new FwMsgGrp();
                MessageGroup_Consolidated.cfgType = FwMsgCfgType.All;
                MessageGroup_Before_BU = new FwMsgGrp();
                MessageGroup_Before_BU.cfgType = FwMsgCfgType.All;
                MessageGroup_BU = new FwMsgGrp();
                MessageGroup_BU.cfgType = FwMsgCfgType.All;
                m_Stmr_Requisites = new StreamerRequisites();
                // Same sampling ratio as DEFAULT_SUB_SAMPLING_RATIO, computed a second time from
                // 500.
                m_Stmr_Requisites.SubSamplingRatio = (int)ModuleHelper.SetSamplingRatio(500);
                ExpVconnLev = new List<VconnVoltage>();
                ResetConsolidatedMsgLst = false;
            }
            catch (Exception e)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(e);
            }
        }

        /// <summary>
        /// VIF component model of port 1, as ModuleHelper.GetVIFNewModel_P1 holds it.
        /// </summary>
        public VIFComponentModel GetVIFComponentModel_CTS(bool selectSecondary = false)
        {
            return ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS(selectSecondary);
        }

        /// <summary>
        /// Takes the lock on every get, not only on first creation, so each access is serialised.
        /// </summary>
        public static USBPDConfigHelper GetPDConfigHelper
        {
            get
            {
                lock (padlock)
                {
                    if (objPDConfigHelper == null)
                    {
                        objPDConfigHelper = new USBPDConfigHelper();
                    }
                    return objPDConfigHelper;
                }
            }
        }
        #endregion

        #region Methods..
        /// <summary>
        /// Resets the tester expectations, streaming channels and request message to their defaults.
        /// </summary>
        /// <param name="bu"></param>
        /// <param name="dutSRCProf"></param>
        public void SetDefaultProperties(NorveVo.AMS_validation.BringUpProcedure bu, List<PowerProfile> dutSRCProf)
        {
            try
            {
                // Chooses the VBUS sense channel when the host enables it for power test cases,
                // and the plain VBUS voltage channel otherwise.
                LSADC_Channel vbusChannel = FWAppObj.FWHost.IsPowerTestCaseEnableVbusSense ? LSADC_Channel.VBUS_SENSE_VOLTAGE : LSADC_Channel.VBUS_VOLTAGE;
                // DR and VCONN swap responses return to their enum defaults, while the PR swap
                // response is set explicitly to fixed accept.
                m_DR_Swap_Resp = default(DR_SWAP_ENUM);
                m_VconnSwapResp = default(VCONN_SWAP_ENUM);
                m_PR_Swap_Resp = PR_SWAP_ENUM.SWAP_FIXED_ACCEPT;

                // Replaces the LSADC setup with six channels: both CC lines, VCONN voltage and
                // current, the chosen VBUS voltage channel, and VBUS current.
                LSADC_Configuration lsadcConfig = new LSADC_Configuration();
                List<LSADC_Channel> channelList = new List<LSADC_Channel>();
                channelList.Add(LSADC_Channel.CC1_VOLTAGE);
                channelList.Add(LSADC_Channel.CC2_VOLTAGE);
                channelList.Add(LSADC_Channel.VCONN_VOLTAGE);
                channelList.Add(LSADC_Channel.VCONN_CURRENT);
                channelList.Add(vbusChannel);
                channelList.Add(LSADC_Channel.VBUS_CURRENT);
                lsadcConfig.AddChannelConfiguration(channelList);
                m_Stmr_Requisites.m_LsadcCfg = lsadcConfig;
                m_Stmr_Requisites.SubSamplingRatio = DEFAULT_SUB_SAMPLING_RATIO;

                // Src_PDO is reduced to exactly one fixed-supply profile at index 0, built from
                // the arguments 5 and 0.1, with unchunked support turned off.
                Src_PDO.Clear();
                Src_PDO.Add(new PowerProfile(5, 0.1, true, PowerSupplyType.Fixed_Supply, 0));
                Src_PDO[0].Isunchunked = false;
                // ReqMsg is not cleared before this call. Only the PPS branch below clears it.
                ReqMsg.AddFixedVariableRequestDataObj(10, 10, 1, false, true, false, false, false, false);

                // PPS bring-ups replace the fixed request with a programmable request aimed at the
                // DUT's APDO.
                if (bu == NorveVo.AMS_validation.BringUpProcedure.PPS_Contract || bu == NorveVo.AMS_validation.BringUpProcedure.PPS_Contract_With_Cable)
                {
                    ReqMsg.ClearDataObjects();
                    // Looks for the first DUT profile that is a PPS with Current >= 1 and Voltage
                    // >= 4. FindIndex returns -1 when there is no match, which makes APDOIndex 0.
                    // Example: for [Fixed, Fixed, Fixed, PPS 3/11] it returns 3 and APDOIndex
                    // becomes 4. A null dutSRCProf throws here, and the catch below logs it.
                    int apdoPos = dutSRCProf.FindIndex(0, x => x.supplyType == PowerSupplyType.Programmable_Power_Supply && x.Current >= 1 && x.Voltage >= 4);
                    APDOIndex = apdoPos + 1;
                    // Only a match past list index 0 uses the found position. No match, or a match
                    // at index 0, takes the fixed fallback request at position 4.
                    if (apdoPos > 0)
                    {
                        PowerProfile apdoProf = dutSRCProf[apdoPos];
                        // The FindIndex predicate already demands these limits, so the profile
                        // found reaches this branch with arguments 20 and 200.
                        if (apdoProf.Current >= 1 && apdoProf.Voltage >= 4)
                        {
                            ReqMsg.AddProgramRequestDataObj(20, 200, (uint)APDOIndex, false, true, false, false, false);
                        }
                        else
                        {
                            uint reqCurrent = (uint)apdoProf.Current * 50;
                            uint reqVoltage = (uint)apdoProf.Voltage * 20;
                            ReqMsg.AddProgramRequestDataObj(reqCurrent, reqVoltage, (uint)APDOIndex, false, true, false, false, false);
                        }
                    }
                    else
                    {
                        ReqMsg.AddProgramRequestDataObj(10, 80, 4, false, true, false, false, false);
                    }
                }

                // Resets the protocol defaults to spec revision 3.0 and VDM version 2.0, sets the
                // merged-PD flag on PDClassFactory, and resets the power role to source (0).
                PdSpecRev = PD_Spec_Revision.REV_3_0;
                VdmVersion = VDM_VERSION.VERSION_2_0;
                PDClassFactory.bIsPD_Merged_Active = true;
                m_iDualRolePower = 0;

                // New group objects replace the old ones, so any caller still holding a reference
                // to a previous group keeps its old contents.
                MessageGroup_AfterPDC = new FwMsgGrp();
                MessageGroup_AfterPDC.cfgType = FwMsgCfgType.All;
                MessageGroup_Consolidated = new FwMsgGrp();
                MessageGroup_Consolidated.cfgType = FwMsgCfgType.All;
                MessageGroup_Before_BU = new FwMsgGrp();
                MessageGroup_Before_BU.cfgType = FwMsgCfgType.All;
                MessageGroup_BU = new FwMsgGrp();
                MessageGroup_BU.cfgType = FwMsgCfgType.All;

                PacketReadWaitTimer_Sec = 10;
                RespondCaps_GetSrcCap = false;
                RespondCaps_GetSnkCap = false;
                MaxPktWaitTimeOut = 120;
                // Of the two assignments in this block, this later one wins, so the packet read
                // wait ends at 5.
                PacketReadWaitTimer_Sec = 5;
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
        }

        /// <summary>
        /// Applies the default controller configuration to the tester.
        /// </summary>
        public void ConfigureDefaultProperties()
        {
            try
            {
                // Communication is enabled before any controller call, so each of the settings
                // below is applied to the tester.
                m_objPDCtrl.IsTesterCommEn = true;
                // E-marker emulation is switched off when there is no test cable or the cable is
                // captive, direct connect or legacy. Every other cable selection switches it on.
                if (ModuleHelper.TestCable_P1 == TestCable.None || ModuleHelper.TestCable_P1 == TestCable.Captive_Cable
                    || ModuleHelper.TestCable_P1 == TestCable.Direct_Connect || ModuleHelper.TestCable_P1 == TestCable.Legacy_Cable)
                {
                    m_objPDCtrl.SetControllerConfiguration(ControllerConfigEnum.Emarker_Disable);
                }
                else
                {
                    m_objPDCtrl.SetControllerConfiguration(ControllerConfigEnum.Emarker_Enable);
                }
                m_objPDCtrl.SetTesterMsgRevNum(2, true);
                m_objPDCtrl.SetVDMRevNum(1, true);
                // Pushes whatever swap responses are currently stored. Call SetDefaultProperties
                // or ConfigureTestSpecificTesterBehaviour first if those values need to change.
                m_objPDCtrl.SendDRSwap(m_DR_Swap_Resp);
                m_objPDCtrl.SendPRSwap(m_PR_Swap_Resp, false, false);
                m_objPDCtrl.SendVCONNSwap(m_VconnSwapResp, false, false);
                // Arguments 20, true, false, false go to Configure_InterFrameGap_PktDelay_GoodCRC.
                // The calls after it enable SOP'' reception, set unchunked extended message
                // support, and set the Source_Capabilities delay after VBUS on. Last, GoodCRC
                // delays are reset.
                m_objPDCtrl.Configure_InterFrameGap_PktDelay_GoodCRC(20, true, false, false);
                m_objPDCtrl.SetControllerConfiguration(ControllerConfigEnum.SOP_Prime_Prime_RX_ON);
                m_objPDCtrl.SetTesterUnChkExdMsgSupport(0, true, true);
                m_objPDCtrl.ConfigSrcCapDelayAfterVBusON(50, true, true, 1);
                m_objPDCtrl.ResetAllGcrcDelay_DisbleFeature();
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
        }

        /// <summary>
        /// 
        /// </summary>
        /// <param name="sopType"></param>
        /// <param name="currentCaps"></param>
        /// <param name="maxVolt"></param>
        /// <param name="vdmVersion"></param>
        /// <returns></returns>
        public BindingList<FwMsgCfg> ConfigureVDM(SOP_TYPE sopType, Cable_VBUS_Current currentCaps = Cable_VBUS_Current.VBUS_5A, Max_VBUS_Vlt_VDM_V2 maxVolt = Max_VBUS_Vlt_VDM_V2.VBUS_20V, uint vdmVersion = 1)
        {
            // Returns two configs in this order: the Discover Identity response, then the SOP' or
            // SOP'' receive enable.
            BindingList<FwMsgCfg> fwMsgCfList = new BindingList<FwMsgCfg>();

            VendorDefinedMessage vdm_1_obj = new VendorDefinedMessage();
            // The Discover Identity response is built as a structured VDM header with SVID 0xFF00
            // and the version passed in. ID header, cert status and product VDOs follow, and then
            // a passive cable VDO that carries the chosen current and maximum voltage.
            vdm_1_obj.AddStructuredVDMHeader(1, 1, 0, vdmVersion, 0xFF00, 1);
            vdm_1_obj.AddID_HeaderVDO(0, 0, 0x3U, false, false, false);
            vdm_1_obj.AddCertStatVDO(0x0);
            vdm_1_obj.AddProductVDO(0x0, 0x0);
            vdm_1_obj.Passive_Cable_VDO(0, (uint)currentCaps, (uint)maxVolt, 1, 1, 2, 0, 0, 0, 0);
            List<uint> dataVDO1 = vdm_1_obj.GetByteData();
            List<byte> m_sDataBuf = UsbPDHelper.ConvertUNITtoBYTE(dataVDO1);

            // Loads the response into the controller for the given SOP type. The bytes this leaves
            // in m_databuffer_PDC are then copied into msgCfg1, which is always sent on SOP.
            m_objPDCtrl.Configure_VDM_Response_GENERIC(VDM_CMD.DISCOVER_IDENTITY, vdm_1_obj, sopType);

            FwMsgCfg msgCfg1 = new FwMsgCfg(false, true, SOP_TYPE.SOP, true);

            msgCfg1.MsgHdrPld.AddRange(m_objPDCtrl.m_databuffer_PDC);
            fwMsgCfList.Add(msgCfg1);

            // A request for SOP enables SOP' reception. Any other SOP type enables SOP''
            // reception. In both cases the config is a non-PD message with 500/500 timers.
            if (sopType == SOP_TYPE.SOP)
            {
                FwMsgCfg msgCfg2 = ConfigureNonPDMessages(ControllerConfigEnum.SOP_Prime_RX_ON, false, false, SOP_TYPE.SOP, true, 500, 500);
                fwMsgCfList.Add(msgCfg2);
            }
            else
            {
                FwMsgCfg msgCfg2 = ConfigureNonPDMessages(ControllerConfigEnum.SOP_Prime_Prime_RX_ON, false, false, SOP_TYPE.SOP, true, 500, 500);
                fwMsgCfList.Add(msgCfg2);
            }
            return fwMsgCfList;
        }

        /// <summary>
        /// Donot Configure PDM in testcase.Handle in BU.
        /// </summary>
        /// <param name="controllerConfig"></param>
        /// <param name="msgRespExp"></param>
        /// <param name="msgRetry"></param>
        /// <param name="sopType"></param>
        /// <param name="bNonPDMsg"></param>
        /// <param name="txTimer"></param>
        /// <param name="rxTimer"></param>
        /// <returns></returns>
        public FwMsgCfg ConfigureNonPDMessages(ControllerConfigEnum controllerConfig, bool msgRespExp = false, bool msgRetry = true,
            SOP_TYPE sopType = SOP_TYPE.SOP, bool bNonPDMsg = true, uint txTimer = 100, uint rxTimer = 100)
        {
            // Wraps one controller configuration as a non-PD firmware message.
            // SetControllerConfiguration must run before the AddRange below, because that copy
            // reads whatever the call left in m_databuffer_PDC.
            FwMsgCfg ln_MsgCfgObj = new FwMsgCfg(msgRespExp, msgRetry, sopType, bNonPDMsg);
            if (m_objPDCtrl != null)
            {
                m_objPDCtrl.SetControllerConfiguration(controllerConfig);
            }
            ln_MsgCfgObj.TxTimer = txTimer;
            ln_MsgCfgObj.RxExpTimer = rxTimer;
            ln_MsgCfgObj.MsgHdrPld.AddRange(m_objPDCtrl.m_databuffer_PDC);
            return ln_MsgCfgObj;
        }

        /// <summary>
        /// 
        /// </summary>
        /// <param name="msgType"></param>
        /// <param name="specRev"></param>
        /// <param name="noOfData"></param>
        /// <param name="isExd"></param>
        /// <param name="payloadData"></param>
        /// <param name="msgRespExp"></param>
        /// <param name="msgRetry"></param>
        /// <param name="sopType"></param>
        /// <param name="bNonPDMsg"></param>
        /// <param name="txTimer"></param>
        /// <param name="rxTimer"></param>
        /// <returns></returns>
        public FwMsgCfg ConfigurePDMessages(MsgType msgType, int specRev, int noOfData, bool isExd = false, List<uint> payloadData = null, bool msgRespExp = true,
            bool msgRetry = true, SOP_TYPE sopType = SOP_TYPE.SOP, bool bNonPDMsg = false, uint txTimer = 200, uint rxTimer = 200)
        {
            // Builds a PD message config without touching the controller. Only the header fields
            // and an optional payload go into the FwMsgCfg.
            FwMsgCfg ln_MsgCfgObj = new FwMsgCfg(msgRespExp, msgRetry, sopType, bNonPDMsg);
            ln_MsgCfgObj.RxExpTimer = rxTimer;
            ln_MsgCfgObj.TxTimer = txTimer;
            ln_MsgCfgObj.UpdateHeader(msgType, specRev, noOfData, isExd);
            // A null or empty payloadData leaves the payload as the FwMsgCfg constructor set it.
            if (payloadData?.Count > 0)
            {
                ln_MsgCfgObj.UpdatePayload(payloadData);
            }
            return ln_MsgCfgObj;
        }

        /// <summary>
        /// 
        /// </summary>
        /// <param name="testName"></param>
        public void ConfigureTestSpecificTesterBehaviour(ComplianceTestEnum testName)
        {
            try
            {
                // Ranges are inclusive and rely on the enum's declaration order. The TD 4.4.2
                // range starts and ends at the same value, so it matches that single test. Every
                // branch here sets the same three fixed-accept values.
                if (testName >= ComplianceTestEnum.TEST_TD_4_3_1_0 && testName <= ComplianceTestEnum.TEST_TD_4_3_1_3)//[TD.4.3.1] Power Role Swap Initiated by DUT (Plug to Device)
                {
                    m_DR_Swap_Resp = DR_SWAP_ENUM.SWAP_FIXED_ACCEPT;
                    m_PR_Swap_Resp = PR_SWAP_ENUM.SWAP_FIXED_ACCEPT; // Accept PR Swap.
                    m_VconnSwapResp = VCONN_SWAP_ENUM.SWAP_FIXED_ACCEPT;
                }

                else if (testName >= ComplianceTestEnum.TEST_TD_4_4_2_0 && testName <= ComplianceTestEnum.TEST_TD_4_4_2_0)//[TD 4.4.2] Hard Reset Received while PD Connection in PR Swap
                {
                    m_DR_Swap_Resp = DR_SWAP_ENUM.SWAP_FIXED_ACCEPT;
                    m_PR_Swap_Resp = PR_SWAP_ENUM.SWAP_FIXED_ACCEPT; // Accept PR Swap.
                    m_VconnSwapResp = VCONN_SWAP_ENUM.SWAP_FIXED_ACCEPT;
                }

                else if (testName >= ComplianceTestEnum.TEST_TD_4_5_1_0 && testName <= ComplianceTestEnum.TEST_TD_4_5_1_3)//[TD.4.5.1]	Hard Reset Route Validation while in MET_PR_SWAP state
                {
                    m_DR_Swap_Resp = DR_SWAP_ENUM.SWAP_FIXED_ACCEPT;
                    m_PR_Swap_Resp = PR_SWAP_ENUM.SWAP_FIXED_ACCEPT; // Accept PR Swap.
                    m_VconnSwapResp = VCONN_SWAP_ENUM.SWAP_FIXED_ACCEPT;
                }
                else
                {
                    m_DR_Swap_Resp = DR_SWAP_ENUM.SWAP_FIXED_ACCEPT;
                    m_PR_Swap_Resp = PR_SWAP_ENUM.SWAP_FIXED_ACCEPT; // Accept PR Swap.
                    m_VconnSwapResp = VCONN_SWAP_ENUM.SWAP_FIXED_ACCEPT;
                }
                //set swap response to FIXED_ACCEPT as it always expected in automation
                //Set only expectations
                m_objPDCtrl.SendDRSwap(m_DR_Swap_Resp);
                // PR and VCONN swaps are sent with both trailing flags false, matching
                // ConfigureDefaultProperties.
                m_objPDCtrl.SendPRSwap(m_PR_Swap_Resp, false, false);
                m_objPDCtrl.SendVCONNSwap(m_VconnSwapResp, false, false);
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
        }

        /// <summary>
        /// Adds the physical-layer test start command to the message group sent after PD controller configuration.
        /// </summary>
        /// <param name="TestId"></param>
        /// <param name="isCaptive"></param>
        /// <param name="isEPR"></param>
        public void AddTestInitToGrpCmdPhyTest(int TestId, Status isCaptive, bool isEPR = true)
        {
            // The flag is cleared only around StartPDMTestCase, and the finally block restores it
            // even when the call throws.
            m_objPDCtrl.IsTesterCommEn = false;
            try
            {
                FwMsgGrp msgGroup = MessageGroup_AfterPDC;
                FwMsgCfg testInitCfg = new FwMsgCfg(false, false, SOP_TYPE.SOP, true);
                // A captive DUT (Status.YES) makes bNonCaptive false. Every other Status value
                // leaves it true.
                bool bNonCaptive = true;
                if (isCaptive == Status.YES)
                    bNonCaptive = false;
                bool bCableSelected = false;
                // True for the same four cable selections that disable e-marker elsewhere: none,
                // captive, direct connect and legacy.
                if (ModuleHelper.TestCable_P1 == TestCable.None || ModuleHelper.TestCable_P1 == TestCable.Captive_Cable
                    || ModuleHelper.TestCable_P1 == TestCable.Direct_Connect || ModuleHelper.TestCable_P1 == TestCable.Legacy_Cable)
                    bCableSelected = true;
                m_objPDCtrl.StartPDMTestCase(TestId, ModuleHelper.DUTType, bNonCaptive, bCableSelected);
                // Copies the start command bytes that StartPDMTestCase left in m_databuffer_PDC,
                // then queues them in MessageGroup_AfterPDC.
                testInitCfg.MsgHdrPld.AddRange(m_objPDCtrl.m_databuffer_PDC);
                msgGroup.msgList.Add(testInitCfg);
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
            finally
            {
                m_objPDCtrl.IsTesterCommEn = true;
            }
        }

        /// <summary>
        /// 
        /// </summary>
        /// <param name="dutPowProf"></param>
        /// <param name="isSrcPdo"></param>
        public void GetPDOFromVIF(ref List<PowerProfile> dutPowProf, bool isSrcPdo = true)
        {
            try
            {
                // Get VIF Device model.
                VIFComponentModel vifDevModel = ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS();

                // Appends to dutPowProf without clearing it. The final RemoveAll filters the whole
                // list, including entries the caller put there before.
                int SinkPDO_Count = 0;
                int SourcePDO_Count = 0;
                if (vifDevModel != null)
                {
                    if (isSrcPdo == false)
                    {
                        Dictionary<int, VIFComplexType> Sinkpdos = vifDevModel.SinkPDOs;
                        SinkPDO_Count = Sinkpdos.Count;
                        if (SinkPDO_Count > 0)
                        {
                            foreach (KeyValuePair<int, VIFComplexType> sinkPdo in Sinkpdos)
                            {
                                // A sink PDO is kept only if it has both an operational element
                                // and a voltage element. Without a type code, its supply type is
                                // cast from 0.
                                PowerSupplyType? supply = sinkPdo.Value.GetVifElement(USB_PD_Module_C2_Enums.Type_Code);
                                VIFElementClass operationalElement = sinkPdo.Value.GetVifElement(USB_PD_Module_C2_Enums.Operational);
                                VIFElementClass voltageElement = sinkPdo.Value.GetVifElement(USB_PD_Module_C2_Enums.Voltage);

                                if (operationalElement != null && voltageElement != null)
                                {
                                    PowerProfile snk_Prof = null;
                                    if (supply != null)
                                    {
                                        PowerSupplyType pwrsupply = (PowerSupplyType)supply;
                                        snk_Prof = new PowerProfile(voltageElement.DecodedVal, operationalElement.DecodedVal, true, pwrsupply, sinkPdo.Key);
                                        dutPowProf.Add(snk_Prof);
                                    }
                                    else
                                    {
                                        snk_Prof = new PowerProfile(voltageElement.DecodedVal, operationalElement.DecodedVal, true, 0, sinkPdo.Key);
                                        dutPowProf.Add(snk_Prof);
                                    }
                                }
                            }
                        }
                    }
                    else
                    {
                        // Get Source PDO.
                        Dictionary<int, VIFComplexType> Srcpdos = vifDevModel.SourcePDOs;
                        SourcePDO_Count = Srcpdos.Count;

                        if (SourcePDO_Count > 0)
                        {
                            // These remember the latest source PDO seen with a maximum voltage
                            // above 15 or exactly 15. They are updated at the end of each pass, so
                            // only PDOs listed later can use them.
                            KeyValuePair<int, VIFComplexType> PDO_20V = new KeyValuePair<int, VIFComplexType>();
                            KeyValuePair<int, VIFComplexType> PDO_15V = new KeyValuePair<int, VIFComplexType>();
                            foreach (KeyValuePair<int, VIFComplexType> srcPDO in Srcpdos)
                            {
                                PowerSupplyType? SupplyType = srcPDO.Value.GetVifElement(USB_PD_Module_C2_Enums.SourceType);
                                VIFElementClass MaxCurrent = srcPDO.Value.GetVifElement(USB_PD_Module_C2_Enums.MaxCurrent);
                                VIFElementClass MaxVoltage = srcPDO.Value.GetVifElement(USB_PD_Module_C2_Enums.MaxVoltage);
                                // Usual case: both maximum voltage and maximum current are
                                // present. A PPS entry uses the constructor overload that takes an
                                // extra 0, and all other types use the shorter one.
                                if (MaxVoltage != null && MaxCurrent != null)
                                {
                                    PowerProfile src_Prof = null;
                                    if (SupplyType != null)
                                    {
                                        PowerSupplyType pwrSupply = (PowerSupplyType)SupplyType;
                                        if (pwrSupply == PowerSupplyType.Programmable_Power_Supply) //Programmable_Power_Supply
                                        {
                                            src_Prof = new PowerProfile(MaxVoltage.DecodedVal, MaxCurrent.DecodedVal, true, pwrSupply, srcPDO.Key, 0);
                                        }
                                        else
                                        {
                                            src_Prof = new PowerProfile(MaxVoltage.DecodedVal, MaxCurrent.DecodedVal, true, pwrSupply, srcPDO.Key);
                                        }
                                        dutPowProf.Add(src_Prof);
                                    }
                                    else
                                    {
                                        src_Prof = new PowerProfile(MaxVoltage.DecodedVal, MaxCurrent.DecodedVal, true, 0, srcPDO.Key);
                                        dutPowProf.Add(src_Prof);
                                    }
                                }
                                else
                                {
                                    if (MaxVoltage == null)
                                    {
                                        // When no maximum voltage exists, the configurable maximum
                                        // voltage is used instead, if there is one.
                                        MaxVoltage = srcPDO.Value.GetVifElement(USB_PD_Module_C2_Enums.Configurable_Volt_Max);
                                        if (MaxVoltage != null && MaxCurrent != null)
                                        {
                                            PowerProfile src_Prof = null;
                                            if (SupplyType != null)
                                            {
                                                PowerSupplyType pwrSupply = (PowerSupplyType)SupplyType;
                                                src_Prof = new PowerProfile(MaxVoltage.DecodedVal, MaxCurrent.DecodedVal, true, pwrSupply, srcPDO.Key);
                                                dutPowProf.Add(src_Prof);
                                            }
                                            else
                                            {
                                                src_Prof = new PowerProfile(MaxVoltage.DecodedVal, MaxCurrent.DecodedVal, true, 0, srcPDO.Key);
                                                dutPowProf.Add(src_Prof);
                                            }
                                        }
                                        else
                                        {
                                            PowerProfile src_Prof = null;
                                            if (SupplyType != null)
                                            {
                                                // Builds an adjustable-voltage profile from the
                                                // voltage of the last fixed profile in the list,
                                                // with 0.1 current, plus the max currents of the
                                                // remembered 15 V and 20 V PDOs (0 when none). If
                                                // the list holds no fixed profile, Last() throws,
                                                // and the catch logs it: the scan stops where it is
                                                // and the final filter is skipped.
                                                List<PowerProfile> fixedSupply = dutPowProf.FindAll(x => x.supplyType == PowerSupplyType.Fixed_Supply);
                                                PowerSupplyType pwrSupply = (PowerSupplyType)SupplyType;
                                                src_Prof = new PowerProfile(fixedSupply.Last().Voltage, 0.1, true, pwrSupply, srcPDO.Key, ProgrammablePowerSupplyType.Adjustable_Voltage_Supply);

                                                VIFElementClass max_Cur15V = PDO_15V.Value != null ? PDO_15V.Value.GetVifElement(USB_PD_Module_C2_Enums.MaxCurrent) : null;
                                                VIFElementClass max_Cur20V = PDO_20V.Value != null ? PDO_20V.Value.GetVifElement(USB_PD_Module_C2_Enums.MaxCurrent) : null;
                                                src_Prof.Max_Current_15V = max_Cur15V != null ? max_Cur15V.DecodedVal : 0;
                                                src_Prof.Max_Current_20V = max_Cur20V != null ? max_Cur20V.DecodedVal : 0;
                                                dutPowProf.Add(src_Prof);
                                            }
                                        }
                                    }
                                    else if (MaxCurrent == null)
                                    {
                                        // Voltage is present but current is missing. The profile
                                        // gets current 0 and the VBUS offset, which defaults to
                                        // 0.0. Battery and variable supplies are marked
                                        // non-programmable and every other type is marked
                                        // programmable. With no supply type, nothing is added.
                                        VIFElementClass VBUS_Offset = srcPDO.Value.GetVifElement(USB_PD_Module_C2_Enums.VBUS_Offset);
                                        double valVbusOffset = VBUS_Offset != null ? VBUS_Offset.DecodedVal : 0.0;

                                        PowerProfile src_Prof = null;
                                        if (SupplyType != null)
                                        {
                                            PowerSupplyType pwrSupply = (PowerSupplyType)SupplyType;
                                            switch (pwrSupply)
                                            {
                                                case PowerSupplyType.Battery_Supply:
                                                case PowerSupplyType.Variable_Supply:
                                                    src_Prof = new PowerProfile(MaxVoltage.DecodedVal, 0, true, pwrSupply, srcPDO.Key, ProgrammablePowerSupplyType.Non_Programmable_Power_Supply, valVbusOffset);
                                                    break;
                                                default:
                                                    src_Prof = new PowerProfile(MaxVoltage.DecodedVal, 0, true, pwrSupply, srcPDO.Key, ProgrammablePowerSupplyType.Programmable_Power_Supply, valVbusOffset);
                                                    break;
                                            }
                                            dutPowProf.Add(src_Prof);
                                        }
                                    }
                                }

                                if (MaxVoltage != null)
                                {
                                    // Uses whichever voltage element was found, including the
                                    // configurable maximum fallback. Example: 20 goes to PDO_20V
                                    // and 15 goes to PDO_15V.
                                    if (MaxVoltage.DecodedVal > 15)
                                        PDO_20V = srcPDO;

                                    else if (MaxVoltage.DecodedVal == 15)
                                        PDO_15V = srcPDO;
                                }
                            }
                        }
                    }
                    // Keeps a profile only when Index <= 7, at least one of Current or Voltage is
                    // non-zero, and Voltage <= 22. Example: index 8, or a profile of 28 V, is
                    // removed.
                    dutPowProf.RemoveAll(x => !((x.Index <= 7) && ((x.Current != 0) || (x.Voltage != 0))) || x.Voltage > 22);
                }
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
        }

        /// <summary>
        /// Puts the tester into the state required before the preparation procedure.
        /// </summary>
        /// <param name="testResultObj"></param>
        /// <returns></returns>
        public bool PrepProcedureTesterConfiguration(PDTestResult testResultObj)
        {
            bool returnValue = false;
            try
            {
                m_objPDCtrl.IsTesterCommEn = true;
                // Finds whether the prep procedure runs as EPR, then passes that flag to
                // SetPDMMode together with true.
                bool bEprTest = ModuleHelper.EnableEPRTestFlag(ComplianceTestEnum.TEST_PREP_PROCEDURE, false);
                m_objPDCtrl.SetPDMMode(true, bEprTest);
                // Same e-marker choice as in ConfigureDefaultProperties, here applied before the
                // detach/attach cycle.
                if (ModuleHelper.TestCable_P1 == TestCable.None || ModuleHelper.TestCable_P1 == TestCable.Captive_Cable
                    || ModuleHelper.TestCable_P1 == TestCable.Direct_Connect || ModuleHelper.TestCable_P1 == TestCable.Legacy_Cable)
                {
                    m_objPDCtrl.SetControllerConfiguration(ControllerConfigEnum.Emarker_Disable);
                }
                else
                {
                    m_objPDCtrl.SetControllerConfiguration(ControllerConfigEnum.Emarker_Enable);
                }
                // Fixed sequence: detach, make the tester the source, wait 50, attach, wait 500,
                // send BIST shared test mode entry on SOP, wait 3000, detach, wait 5000. Changing
                // the order or the waits changes what the DUT sees.
                m_objPDCtrl.SetControllerConfiguration(ControllerConfigEnum.Detach);
                m_objPDCtrl.SetControllerConfiguration(ControllerConfigEnum.Set_Tester_As_Source);
                PDValidationHelper.WaitFor(50);
                m_objPDCtrl.SetControllerConfiguration(ControllerConfigEnum.Attach);
                PDValidationHelper.WaitFor(500);
                m_objPDCtrl.SendBistTestData(SOP_TYPE.SOP, BIST_TYPE.BIST_SHARED_TEST_MODE_ENTRY);
                PDValidationHelper.WaitFor(3000);
                m_objPDCtrl.SetControllerConfiguration(ControllerConfigEnum.Detach);
                PDValidationHelper.WaitFor(5000);
                // Set only after every step completes. Any exception leaves the result false.
                returnValue = true;
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
            return returnValue;
        }

        /// <summary>
        /// 
        /// </summary>
        /// <param name="SVIDList"></param>
        /// <param name="soptype"></param>
        /// <param name="iItrCount"></param>
        /// <param name="bConfigurePktInterruption_PD"></param>
        /// <param name="bPktInterruption_VDM"></param>
        /// <param name="bEnVDM"></param>
        /// <returns></returns>
        public FwMsgGrp Configure_Mode(List<uint> SVIDList, SOP_TYPE soptype, int iItrCount = 1,
            bool bConfigurePktInterruption_PD = false, bool bPktInterruption_VDM = false, bool bEnVDM = true)
        {
            FwMsgGrp FwMsgGrp = null;
            try
            {
                FwMsgGrp = new FwMsgGrp();
                // Communication is turned off while the group is built and turned back on
                // afterwards, and also in the catch.
                m_objPDCtrl.IsTesterCommEn = false;
                FwMsgGrp.cfgType = FwMsgCfgType.All;
                FwMsgCfg ln_MsgCfgObj_1 = null;
                FwMsgCfg ln_MsgCfgObj_2 = null;
                FwMsgCfg ln_MsgCfgObj_3 = null;
                FwMsgCfg ln_MsgCfgObj_4 = null;
                // The PD and VDM packet-interruption configs are built once. The same object is
                // then added on each loop pass where its flag is set.
                ln_MsgCfgObj_2 = new FwMsgCfg(false, false, SOP_TYPE.SOP, true);
                m_objPDCtrl.Config_InterFrameGap_PktInterruption_PD();
                ln_MsgCfgObj_2.MsgHdrPld.AddRange(m_objPDCtrl.m_databuffer_PDC);
                ln_MsgCfgObj_3 = new FwMsgCfg(false, false, SOP_TYPE.SOP, true);
                m_objPDCtrl.Config_InterFrameGap_PktInterruption_VDM(false);
                ln_MsgCfgObj_3.MsgHdrPld.AddRange(m_objPDCtrl.m_databuffer_PDC);
                // Outer loop repeats the whole SVID list iItrCount times. Example: 2 SVIDs with
                // iItrCount 2 give four mode entries, each one optionally preceded by the
                // interruption configs.
                for (int k = 0; k < iItrCount; k++)
                {
                    for (int i = 0; i < SVIDList.Count; i++)
                    {
                        if (bConfigurePktInterruption_PD)
                        {
                            FwMsgGrp.msgList.Add(ln_MsgCfgObj_2);
                        }
                        if (bPktInterruption_VDM)
                        {
                            FwMsgGrp.msgList.Add(ln_MsgCfgObj_3);
                            ln_MsgCfgObj_4 = new FwMsgCfg(false, false, soptype, true);
                            // For each SVID, the VDM-interruption path also adds a DP alt mode
                            // Discover Modes initiator built from that SVID and bEnVDM.
                            m_objPDCtrl.Configure_DpAltMode_VDM_DISCOV_MODE_INIT(SVIDList[i], bEnVDM);
                            ln_MsgCfgObj_4.MsgHdrPld.AddRange(m_objPDCtrl.m_databuffer_PDC);
                            FwMsgGrp.msgList.Add(ln_MsgCfgObj_4);
                        }
                        ln_MsgCfgObj_1 = new FwMsgCfg(true, false, soptype, false);
                        // Expects a response and sends no retry, on the given SOP type. Header
                        // arguments 4175, 1, 1 and false give a single data object.
                        ln_MsgCfgObj_1.UpdateHeader(4175, 1, 1, false);
                        // The SVID fills the upper 16 bits and the low bits are fixed at 0x8003.
                        // Example: SVID 0xFF01 gives 0xFF018003.
                        uint payload = ((SVIDList[i] << 16) | 0x8003);
                        ln_MsgCfgObj_1.UpdatePayload(new List<uint>() { payload });
                        FwMsgGrp.msgList.Add(ln_MsgCfgObj_1);
                    }
                }
                m_objPDCtrl.IsTesterCommEn = true;
            }
            catch (Exception ex)
            {
                m_objPDCtrl.IsTesterCommEn = true;
                // On failure the caller gets an empty group, never null, and tester communication
                // is switched back on.
                FwMsgGrp = new FwMsgGrp();
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }

            return FwMsgGrp;
        }


        /// <summary>
        /// 10/04/2023
        /// </summary>
        public bool FRSwap_DC_Configuraion(bool isDCSupported)
        {
            bool returnValue = false;
            try
            {
                // Passes isDCSupported to the controller's AC-to-DC FR swap switch setting. Any
                // exception is logged and the method still returns.
                m_objPDCtrl.ConfigFRSwapSwitch_AC_To_DC(isDCSupported);
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }

            return returnValue;
        }
        #endregion
    }
}
