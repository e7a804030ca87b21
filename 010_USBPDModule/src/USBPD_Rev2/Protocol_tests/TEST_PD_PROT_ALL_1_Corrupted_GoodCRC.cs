/*
 * Runs a USB Power Delivery protocol test in which the tester sends a request, answers the unit's
 * reply with the GoodCRC setting this file labels as corrupted, and then checks whether the unit
 * retries, keeps its MessageID and finally sends a Soft_Reset. Configure builds the message group
 * through ConstructAfterPDCMessageGroup, which queues controller commands and tester messages in a
 * fixed order. Each command fills the shared m_databuffer_PDC buffer, which is copied into the
 * entry queued right after it. After capture, Validate walks every supported PD mode, sets
 * currentTestCondition and works out that mode's message and AMS window; when the firmware
 * implementation is active it calls Validation_FW_Implemented_Config. That method finds check
 * markers 1, 6 and 11 and passes each located request to the Get_Sink_Cap checks over SOP or the
 * Discover Identity checks over SOP', and the third Get_Sink_Cap goes on through
 * ValidateThirdGet_Sink_Cap, Validate_MsgId_Check and ValidateSoftResetMsg_As12.
 */
#region using
using AppFrameWork;
using NorveVo;
using NorveVo.AMS_validation;
using SelvaDex;
using System;
using System.Collections.Generic;
using System.Linq;
#endregion using
namespace USB_PDModule.USBPD_Rev2.Protocol_tests
{
    /// <summary>
    /// TEST.PD.PROT.ALL.1 - Corrupted GoodCRC test
    /// </summary>
    class TEST_PD_PROT_ALL_1_Corrupted_GoodCRC : USBPD_2_TestCase
    {
        #region Fields
        /// <summary>
        /// Auto-property that overrides the base member. The constructor sets it to PD_3_0, and no
        /// other code in this class writes it.
        /// </summary>
        public override SupportedPDMode m_SupportedPDVersion
        {
            get;
            set; }

        /// <summary>
        /// Test condition of the PD mode now being validated. Validate overwrites it at the start
        /// of each mode iteration, and Validation_FW_Implemented_Config and
        /// ValidateNonCableUUTResponse read it to choose their branch. Those two methods therefore
        /// give per-mode answers only when called from inside that loop.
        /// </summary>
        private PDM_TestConditions currentTestCondition;

        #endregion Fields

        #region Constructors
        /// <summary>
        /// constructor
        /// </summary>
        /// <param name="objtstCaseDetails"> Test case details</param>
        /// <param name="tstrUtil"> USB PD module utility library </param>
        /// <param name="valHelper"> USB PD Validation helper </param>
        public TEST_PD_PROT_ALL_1_Corrupted_GoodCRC(TestCaseHelper.TestCaseDetails objtstCaseDetails, USBPDConfigHelper tstrUtil,
            PDValidationHelper valHelper)
            : base(objtstCaseDetails, tstrUtil, valHelper)
        {
            m_SupportedPDVersion = SupportedPDMode.PD_3_0;
            // Read once when the object is built. It fixes which branch Configure,
            // ConstructAfterPDCMessageGroup and Validate take for the whole life of this test
            // object.
            IsFWImple = AppFrameWork.FWAppObj.FWHost.PDMCurrentTestFWImpl;
        }
        #endregion Constructors

        #region Methods
        /// <summary>
        /// identify the command text from the command key
        /// </summary>
        /// <returns>returns true</returns>
        public override bool Configure()
        {
            // Starts as false, so an exception caught below makes Configure return false unless an
            // earlier line had already set it to true.
            bool returnVal = false;
            try
            {
                // In the firmware-implemented path returnVal is set to true before base.Configure
                // runs, and the base result is discarded. If base.Configure throws, the catch logs
                // it and true is still returned.
                if (IsFWImple)
                {
                    returnVal = true;
                    base.Configure();
                }
                else
                {
                    // For a cable DUT, the message group is built once and base.Configure is run
                    // twice: first with Vconn at 5V, then again with Vconn at 0V. Each dVconn_Volt
                    // assignment must come before its own base.Configure call, and returnVal ends
                    // up holding only the second call's result.
                    if (ModuleHelper.DUTType == SelvaDex.USBPDDeviceType.USB_PD_Cable)
                    {
                        //Setting Vconn to 5V
                        m_ObjConfHelp.dVconn_Volt = VconnVoltage.Vconn_5V;
                        // Common message groups
                        ConstructAfterPDCMessageGroup();
                        // The tester fields go through UpdateTesterField_BU_Validation before
                        // base.Configure, so the configuration pass works with the updated values.
                        TesterFields_Validation tstr = new TesterFields_Validation(0, 0, 0);
                        m_ObjPD2Helper.UpdateTesterField_BU_Validation(tstr);
                        returnVal = base.Configure();
                        // Setting Vconn to 0V
                        m_ObjConfHelp.dVconn_Volt = VconnVoltage.Vconn_0V;
                        // Common message groups
                        returnVal = base.Configure();
                    }
                    else
                    {
                        // Common message groups
                        ConstructAfterPDCMessageGroup();
                        // Same sequence as the cable path, but with no Vconn change and a single
                        // base.Configure call, whose result is returned.
                        TesterFields_Validation tstr = new TesterFields_Validation(0, 0, 0);
                        m_ObjPD2Helper.UpdateTesterField_BU_Validation(tstr);
                        returnVal = base.Configure();
                    }
                }
            }
            catch (Exception ex)
            {
                // Exceptions are logged and not rethrown. The method returns whatever returnVal
                // held when the failure happened.
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
            return returnVal;
        }

        /// <summary>
        /// This method constructs the Common message group (after port partner connect)
        /// to be send to controller
        /// </summary>
        /// <returns></returns>
        public override bool ConstructAfterPDCMessageGroup()
        {
            // In firmware-implemented mode no message group is built here. The method registers a
            // test ID through SetTestId and AddTestInitToGrpCmdPhyTest and returns, leaving
            // MessageGroup_AfterPDC and IsTesterCommEn as they were.
            if (IsFWImple)
            {
                int testId = m_ObjPD2Helper.SetTestId(17, this.ObjTestCaseDetails.TestCaseEnum);
                m_ObjConfHelp.AddTestInitToGrpCmdPhyTest(testId, m_ObjPD2Helper.IscaptiveCable.Value);
                return true;
            }
            // NoAutoMsg: the group runs only the entries queued below, in list order. Their order
            // is the test script.
            BeltaRex.FwMsgGrp afterPDC_msgGrp = new BeltaRex.FwMsgGrp();
            afterPDC_msgGrp.cfgType = BeltaRex.FwMsgCfgType.NoAutoMsg;
            // Tester communication is switched off while the group is assembled and switched back
            // on at the end. It is re-enabled only if construction reaches the end without an
            // exception.
            m_ObjConfHelp.m_objPDCtrl.IsTesterCommEn = false;

            // Cable branch, using SOP' for cable traffic. It queues: controller as SrcUUT, sink
            // VDM setup, tester message, DPM messages disabled, corrupted GoodCRC, and then a
            // second VDM setup, tester message and DPM disable. It ends by setting the GoodCRC
            // message ID back.
            if (this.GetDeviceType() == VIF_Product_Type.TypeC_Cable)
            {
                BeltaRex.FwMsgCfg Tx_Msg;
                Tx_Msg = new BeltaRex.FwMsgCfg(false, false, SOP_TYPE.SOP_P, true);
                m_ObjConfHelp.m_objPDCtrl.SetControllerConfiguration(ControllerConfigEnum.SrcUUT);
                // Pattern used for every controller entry in this method: the controller call
                // writes m_databuffer_PDC, and AddRange copies that buffer into the entry.
                // Swapping the two lines would copy the bytes left by the previous command.
                Tx_Msg.MsgHdrPld.AddRange(m_ObjConfHelp.m_objPDCtrl.m_databuffer_PDC);
                afterPDC_msgGrp.msgList.Add(Tx_Msg);

                Tx_Msg = new BeltaRex.FwMsgCfg(false, true, SOP_TYPE.SOP, true);
                // Both repeat counts come from the number of entries in SVID_Info, so the VDM
                // repeat settings follow however many SVIDs the helper holds at build time.
                m_ObjConfHelp.m_objPDCtrl.ConfigureSink_VDMPackets(
                    true,                                        //bsopenable
                    false,                                       //repeat on RX
                    false,                          //manual mode
                    false,                          //autocontinue enabled/disabled
                    false,
                    false,
                    false,
                    false,
                    m_ObjPD2Helper.SVID_Info.Count,              //totalSVDM_RepeatCountRefAIfRepeat
                    m_ObjPD2Helper.SVID_Info.Count);   //RepeatSVDM_CountRef
                Tx_Msg.MsgHdrPld.AddRange(m_ObjConfHelp.m_objPDCtrl.m_databuffer_PDC);
                afterPDC_msgGrp.msgList.Add(Tx_Msg);
                //*****Testers Message 
                Tx_Msg = new BeltaRex.FwMsgCfg(true, true, SOP_TYPE.SOP_P, false);
                // Tester-originated entry whose header and single payload word are literal values.
                // The same pair is queued again further down, so the request is sent once before
                // and once after the corrupted-GoodCRC step.
                Tx_Msg.UpdateHeader(4239, 2, 1, false);
                Tx_Msg.UpdatePayload(new List<uint> { 0xFF008001 });
                afterPDC_msgGrp.msgList.Add(Tx_Msg);

                Tx_Msg = new BeltaRex.FwMsgCfg(false, false, SOP_TYPE.SOP_P, true);
                // The DPM-message-disabled configuration is applied before the GoodCRC change, and
                // that order holds in both branches.
                m_ObjConfHelp.m_objPDCtrl.SetControllerConfiguration(ControllerConfigEnum.SrcUUT_DPM_Msg_Disable);
                Tx_Msg.MsgHdrPld.AddRange(m_ObjConfHelp.m_objPDCtrl.m_databuffer_PDC);
                afterPDC_msgGrp.msgList.Add(Tx_Msg);
                //Corrupted GoodCRC response
                Tx_Msg = new BeltaRex.FwMsgCfg(false, false, SOP_TYPE.SOP_P, true);
                m_ObjConfHelp.m_objPDCtrl.IncrementGoodCRC_MsgId_by1(false);
                // The cable branch uses 500 for both timers on this entry, while the non-cable
                // branch uses 10 for the same step.
                Tx_Msg.TxTimer = 500;
                Tx_Msg.RxExpTimer = 500;
                Tx_Msg.MsgHdrPld.AddRange(m_ObjConfHelp.m_objPDCtrl.m_databuffer_PDC);    //Sets GoodCRC corrupted.
                afterPDC_msgGrp.msgList.Add(Tx_Msg);
                //*****Testers Message goes ahead
                Tx_Msg = new BeltaRex.FwMsgCfg(false, true, SOP_TYPE.SOP, true);
                m_ObjConfHelp.m_objPDCtrl.ConfigureSink_VDMPackets(
                    true,                                        //bsopenable
                    false,                                       //repeat on RX
                    false,                          //manual mode
                    false,                          //autocontinue enabled/disabled
                    false,
                    false,
                    false,
                    false,
                    m_ObjPD2Helper.SVID_Info.Count,              //totalSVDM_RepeatCountRefAIfRepeat
                    m_ObjPD2Helper.SVID_Info.Count);   //RepeatSVDM_CountRef
                Tx_Msg.MsgHdrPld.AddRange(m_ObjConfHelp.m_objPDCtrl.m_databuffer_PDC);
                afterPDC_msgGrp.msgList.Add(Tx_Msg);
                Tx_Msg = new BeltaRex.FwMsgCfg(true, true, SOP_TYPE.SOP_P, false);
                Tx_Msg.UpdateHeader(4239, 2, 1, false);
                Tx_Msg.UpdatePayload(new List<uint> { 0xFF008001 });
                afterPDC_msgGrp.msgList.Add(Tx_Msg);
                Tx_Msg = new BeltaRex.FwMsgCfg(false, false, SOP_TYPE.SOP_P, true);
                m_ObjConfHelp.m_objPDCtrl.SetControllerConfiguration(ControllerConfigEnum.SrcUUT_DPM_Msg_Disable);
                Tx_Msg.MsgHdrPld.AddRange(m_ObjConfHelp.m_objPDCtrl.m_databuffer_PDC);
                afterPDC_msgGrp.msgList.Add(Tx_Msg);
                //*****Receive correct GoodCRC from gadget
                Tx_Msg = new BeltaRex.FwMsgCfg(false, false, SOP_TYPE.SOP_P, true);
                // Last entry in both branches, so when the group finishes the controller has been
                // given Configure_GoodCRC_msgID(true, 0) after both corrupted-GoodCRC rounds.
                m_ObjConfHelp.m_objPDCtrl.Configure_GoodCRC_msgID(true, 0);
                Tx_Msg.MsgHdrPld.AddRange(m_ObjConfHelp.m_objPDCtrl.m_databuffer_PDC);
                afterPDC_msgGrp.msgList.Add(Tx_Msg);
            }
            else
            {
                // Non-cable branch, all over SOP. It queues: SrcUUT config, tester Get_Sink_Cap,
                // DPM disable, corrupted GoodCRC, tester Get_Sink_Cap again, DPM disable, and
                // GoodCRC message ID set to 0.
                BeltaRex.FwMsgCfg msg_Cfg_AfterPDC;
                msg_Cfg_AfterPDC = new BeltaRex.FwMsgCfg(false, false, SOP_TYPE.SOP, true);

                // configure as SRC UUT 
                m_ObjConfHelp.m_objPDCtrl.SetControllerConfiguration(ControllerConfigEnum.SrcUUT);
                msg_Cfg_AfterPDC.MsgHdrPld.AddRange(m_ObjConfHelp.m_objPDCtrl.m_databuffer_PDC);

                // set to capture only and assert and disable auto sending
                msg_Cfg_AfterPDC.TxTimer = 10;
                // 10 is used for both timers here and on the corrupted-GoodCRC entry; the tester
                // Get_Sink_Cap entries use 1.
                msg_Cfg_AfterPDC.RxExpTimer = 10;
                afterPDC_msgGrp.msgList.Add(msg_Cfg_AfterPDC);

                msg_Cfg_AfterPDC = new BeltaRex.FwMsgCfg(true, true, SOP_TYPE.SOP, false);
                // First tester Get_Sink_Cap. Its constructor flags (true, true) differ from the
                // second one's (true, false), which is built with the same header call.
                msg_Cfg_AfterPDC.UpdateHeader(MsgType.Get_Sink_Cap, 2, 0, false);
                msg_Cfg_AfterPDC.TxTimer = 1;
                msg_Cfg_AfterPDC.RxExpTimer = 1;
                afterPDC_msgGrp.msgList.Add(msg_Cfg_AfterPDC);

                // Config return to SRC DPM mode (new Header) 
                msg_Cfg_AfterPDC = new BeltaRex.FwMsgCfg(false, false, SOP_TYPE.SOP, true);
                m_ObjConfHelp.m_objPDCtrl.SetControllerConfiguration(ControllerConfigEnum.SrcUUT_DPM_Msg_Disable);
                msg_Cfg_AfterPDC.MsgHdrPld.AddRange(m_ObjConfHelp.m_objPDCtrl.m_databuffer_PDC);
                afterPDC_msgGrp.msgList.Add(msg_Cfg_AfterPDC);

                // Enable corrupted GoodCRC
                msg_Cfg_AfterPDC = new BeltaRex.FwMsgCfg(false, false, SOP_TYPE.SOP, true);
                // Same controller call as the cable branch's corrupted-GoodCRC step. Its buffer is
                // copied only after the timers are set, which has no bearing on the buffer
                // contents.
                m_ObjConfHelp.m_objPDCtrl.IncrementGoodCRC_MsgId_by1(false);
                msg_Cfg_AfterPDC.TxTimer = 10;
                msg_Cfg_AfterPDC.RxExpTimer = 10;
                msg_Cfg_AfterPDC.MsgHdrPld.AddRange(m_ObjConfHelp.m_objPDCtrl.m_databuffer_PDC);
                afterPDC_msgGrp.msgList.Add(msg_Cfg_AfterPDC);

                // set to capture only and assert no auto sending
                msg_Cfg_AfterPDC = new BeltaRex.FwMsgCfg(true, false, SOP_TYPE.SOP, false);
                msg_Cfg_AfterPDC.UpdateHeader(MsgType.Get_Sink_Cap, 2, 0, false);
                msg_Cfg_AfterPDC.TxTimer = 1;
                msg_Cfg_AfterPDC.RxExpTimer = 1;
                afterPDC_msgGrp.msgList.Add(msg_Cfg_AfterPDC);

                // Config return to Sink DPM mode (new Header) 
                msg_Cfg_AfterPDC = new BeltaRex.FwMsgCfg(false, false, SOP_TYPE.SOP, true);
                m_ObjConfHelp.m_objPDCtrl.SetControllerConfiguration(ControllerConfigEnum.SrcUUT_DPM_Msg_Disable);
                msg_Cfg_AfterPDC.MsgHdrPld.AddRange(m_ObjConfHelp.m_objPDCtrl.m_databuffer_PDC);
                afterPDC_msgGrp.msgList.Add(msg_Cfg_AfterPDC);

                // set GOODCRC msgID to 0
                msg_Cfg_AfterPDC = new BeltaRex.FwMsgCfg(false, false, SOP_TYPE.SOP, true);
                m_ObjConfHelp.m_objPDCtrl.Configure_GoodCRC_msgID(true, 0);
                msg_Cfg_AfterPDC.MsgHdrPld.AddRange(m_ObjConfHelp.m_objPDCtrl.m_databuffer_PDC);
                afterPDC_msgGrp.msgList.Add(msg_Cfg_AfterPDC);
            }
            // Replaces any group stored earlier. This line is reached only in the non-firmware
            // path.
            m_ObjConfHelp.MessageGroup_AfterPDC = afterPDC_msgGrp;
            m_ObjConfHelp.m_objPDCtrl.IsTesterCommEn = true;

            // Returns true whenever it finishes. There is no try/catch in this method, so
            // exceptions from the controller calls reach the caller, which in Configure logs them.
            return true;
        }

        /// <summary>
        /// PreVal - This method provides pre condition steps for validation
        /// </summary>
        public void PreVal()
        {
            // Adds step condition "2,6" under every key of DictPDModeIndex. It is called only from
            // Validate in firmware mode, before base.Validate. If an Add throws, the catch logs it
            // and the remaining modes get no entry.
            try
            {
                foreach (var item in m_ObjPD2Helper.m_SupportedPDModes_Details.DictPDModeIndex)
                {
                    objPDMTestStepMetaData.pdmTestStepConditions.Add(item.Key, new PDMStepID("2,6"));
                }
            }
            catch (Exception ex)
            { PDValidationHelper.LogExceptionIntoDebugLogger(ex); }
        }

        /// <summary>
        /// Validates the captured messages for each supported PD mode
        /// </summary>
        /// <returns></returns>
        public override TestCaseHelper.PDTestResult Validate()
        {
            // PreVal runs first so that the step conditions are already registered when
            // base.Validate is called.
            if (IsFWImple)
                PreVal();
            base.Validate();
            // Top-level result. Each mode's child result and any tester-side FailByError entries
            // from Validation_FW_Implemented_Config are attached to it.
            TestCaseHelper.PDTestResult result = new TestCaseHelper.PDTestResult("Corrupted GoodCRC Check", "");
            // When this check returns true, the result is returned at once: no ignore rules are
            // added and no per-mode validation runs.
            if (m_ObjPD2Helper.Check_PC_CP_Assertion(result))
            return result;
            try
            {
                // Sink_Cap, Reject and Not_Supported are all answers the checks below accept for
                // Get_Sink_Cap, so common validation is told not to report them as unexpected
                // messages.
                List<MsgType> lst_SCorMsg = new List<MsgType>() { MsgType.Sink_Cap, MsgType.Reject, MsgType.Not_Supported };
                ComValIgnMod objIgnMod = new ComValIgnMod(true, true, CommonValTypeEn.UnexpectedMessage, lst_SCorMsg);
                m_ObjPD2Helper.IgnoreList.Add(objIgnMod); // 7.1.1.2.3	Check #3		Deactivated

                List<PDOEnum> lstPDO = new List<PDOEnum>(); lstPDO.Add(PDOEnum.MTPD);
                // MessageType checks are suppressed for AS7, AS6 and AS2 AMSs, and the Delay check
                // for AS7 is added further down. All of these rules use the same index argument.
                ComValIgnMod objIgnMod_AS11 = new ComValIgnMod(-1, true, CommonValTypeEn.MessageType, false, null, false,
               AMSName.AS7);
                m_ObjPD2Helper.IgnoreList.Add(objIgnMod_AS11);

                ComValIgnMod objIgnMod_AS11response = new ComValIgnMod(-1, true, CommonValTypeEn.MessageType, false, null, false,
                AMSName.AS6);
                m_ObjPD2Helper.IgnoreList.Add(objIgnMod_AS11response);

                ComValIgnMod objIgnMod_AS3 = new ComValIgnMod(-1, true, CommonValTypeEn.MessageType, false, null, false,
               AMSName.AS2);
                m_ObjPD2Helper.IgnoreList.Add(objIgnMod_AS3);

                // The variable is reused, but the earlier instance is already in IgnoreList, so
                // reassigning it does not remove that rule.
                objIgnMod_AS11 = new ComValIgnMod(-1, true, CommonValTypeEn.Delay, false, null, false,
                AMSName.AS7);
                m_ObjPD2Helper.IgnoreList.Add(objIgnMod_AS11);

                // The AMS list and the PD mode list are read once. Every mode iteration below
                // works on these same references.
                List<AtomicMessageSequence> AMSeq_Port_A = m_ObjConfHelp.StrmServ.GetAMSList_PortA;
                List<KeyValuePair<int, PDModeDetails>> dctPDvers_details = m_ObjPD2Helper.m_SupportedPDModes_Details.DictPDModeIndex.ToList();

                int iStAMs_PDv_Check = 0;
                int iSPAMs_PDv_Check = 0;

                PD_Spec_Revision msgSpecRevision = PD_Spec_Revision.Global;

                string pd2ModeCheckName = "Corrupted GoodCRC PD2 Mode";
                string pd3ModeCheckName = "Corrupted GoodCRC PD3 Mode";

                TestCaseHelper.PDTestResult pd2ModeResult = new TestCaseHelper.PDTestResult(pd2ModeCheckName, "");
                TestCaseHelper.PDTestResult pd3ModeResult = new TestCaseHelper.PDTestResult(pd3ModeCheckName, "");

                List<PDMessage> allPDMsg = new List<PDMessage>();
                // One pass per supported PD mode, in dictionary order. For example, with a PD2
                // mode at index 0 and a PD3 mode at index 1, firmware mode adds one child named
                // from each mode's TestConditionName. The first carries the PD2 checks and the
                // second the PD3 checks.
                for (int nSpecIndex = 0; nSpecIndex < dctPDvers_details.Count; nSpecIndex++)
                {
                    pd2ModeResult = new TestCaseHelper.PDTestResult(pd2ModeCheckName, "");
                    pd3ModeResult = new TestCaseHelper.PDTestResult(pd3ModeCheckName, "");
                    // Both indices are reset before the out call, which overwrites them with this
                    // mode's AMS start and stop positions.
                    iStAMs_PDv_Check = -1;
                    msgSpecRevision =
                   dctPDvers_details[nSpecIndex].Value.rev;
                    currentTestCondition = dctPDvers_details[nSpecIndex].Value.TestCondition;
                    int iSPAMS_Ind = -1;
                    m_ObjPD2Helper.m_SupportedPDModes_Details.GetAMSStSpInd(nSpecIndex, out iStAMs_PDv_Check, out iSPAMS_Ind, AMSeq_Port_A, false);
                    // The full capture list is reread each time. Only iStMsg and iSPMsg, computed
                    // next, narrow it to this mode's window.
                    allPDMsg = m_ObjConfHelp.StrmServ.ObjCClinestreamer_PortA.TotalmsgList;
                    int iStMsg = 0, iSPMsg = 0;
                    m_ObjPD2Helper.m_SupportedPDModes_Details.GetAssertionPacketStSpInd
                           (nSpecIndex, out iStMsg, out iSPMsg, allPDMsg, false);
                    // Bundles the message list, the message window and the AMS window so the
                    // validators below read the same bounds.
                    CurrentIterationDetails objCurrentIterationData = new CurrentIterationDetails(allPDMsg, iStMsg, iSPMsg, AMSeq_Port_A, iStAMs_PDv_Check, iSPAMS_Ind);
                    // Only the firmware-implemented path adds per-mode children. In the other path
                    // the loop computes indices but attaches nothing to result.
                    if (IsFWImple)
                    {
                        // Any revision other than PD2 goes into the PD3-named result.
                        if (msgSpecRevision == PD_Spec_Revision.PD2)
                        {
                            pd2ModeResult.TestName = dctPDvers_details[nSpecIndex].Value.TestConditionName;
                            pd2ModeResult = this.Validation_FW_Implemented_Config(objCurrentIterationData, result, msgSpecRevision, pd2ModeResult);
                            result.AddTest(pd2ModeResult);
                        }
                        else
                        {
                            pd3ModeResult.TestName = dctPDvers_details[nSpecIndex].Value.TestConditionName;
                            pd3ModeResult = this.Validation_FW_Implemented_Config(objCurrentIterationData, result, msgSpecRevision, pd3ModeResult);
                            result.AddTest(pd3ModeResult);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // An exception ends the loop. The result is returned with the children added up to
                // that point.
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
                return result;
            }
            return result;
        }

        //TEST.PD.PROT.ALL.1

        /// <summary>
        /// Validates one PD mode iteration of the test
        /// </summary>
        /// <param name="objCurrentIterationData"></param>
        /// <param name="mainTestResult"></param>
        /// <param name="rev"></param>
        /// <param name="ObjTestResult"></param>
        /// <returns></returns>
        private TestCaseHelper.PDTestResult Validation_FW_Implemented_Config(CurrentIterationDetails objCurrentIterationData, TestCaseHelper.PDTestResult mainTestResult, PD_Spec_Revision rev, TestCaseHelper.PDTestResult ObjTestResult)
        {
            try
            {
                int iStAMs_PDv_Check = objCurrentIterationData.iStAmsList;
                int iSPAMS_Ind = objCurrentIterationData.iSPAmsList;
                List<PDMessage> allPDMsg = objCurrentIterationData.msgList;
                // True selects the Get_Sink_Cap checks, which look for AS7 over SOP. False selects
                // the Discover Identity checks, which look for AS20 over SOP'. The error texts in
                // each branch name the message it expects.
                if (m_ObjPD2Helper.ExecuteOnTestCondition(currentTestCondition))
                {
                    /******** AMS[AS58] -> AMS[AS7] -> GoodCrc request step 1*******/
                    //get desired AMS
                    int checkId = 1;
                    int iStMsg;
                    int iSPMsg;
                    // Finds the AS58 marker AMS for check ID 1. GetDesiredAMS then searches from
                    // that marker's AmsIndex up to iSPAMS_Ind for the tester's AS7.
                    var amsSegnew = m_ObjPD2Helper.FindAMSForCheckID(ObjTestResult, checkId, objCurrentIterationData, out iStMsg, out iSPMsg
                        , AMSName.AS58);

                    if (amsSegnew != null)
                    {
                        GetDesiredAMS_Param objGetAMSParam = new GetDesiredAMS_Param(amsSegnew.AmsIndex, iSPAMS_Ind, AMSName.AS7, SOP_TYPE.SOP, false, false, false);
                        var st1ObtAMSeg = m_ObjPD2Helper.GetDesiredAMS(
                            objGetAMSParam
                            );
                        // Check IDs map to Get_Sink_Cap rounds: 1 is round 1 (steps 2, 3 and 5), 6
                        // is round 2 (steps 7, 8 and 10), and 11 is round 3 (steps 11 and 12).
                        checkId = 6;
                        amsSegnew = m_ObjPD2Helper.FindAMSForCheckID(ObjTestResult, checkId, objCurrentIterationData, out iStMsg, out iSPMsg
                      , AMSName.AS58);

                        if (amsSegnew != null)
                        {
                            objGetAMSParam = new GetDesiredAMS_Param(amsSegnew.AmsIndex, iSPAMS_Ind, AMSName.AS7, SOP_TYPE.SOP, false, false, false);
                            var st2obtAMSeg = m_ObjPD2Helper.GetDesiredAMS(
                                objGetAMSParam
                                );
                            // Nothing is recorded if either the check 1 or the check 6 marker is
                            // missing, because both lookups must succeed before any validation
                            // runs.
                            if (st1ObtAMSeg != null)
                            {
                                // The first element of the found AS7 gives the protocol index of
                                // the tester's Get_Sink_Cap, which ValidateNonCableUUTResponse
                                // uses as its starting point.
                                int st1iSPsMsgIndex = st1ObtAMSeg.ExpAMS.AmsElement[0].ObtainedPDMsgIndex;
                                // ValidateNonCableUUTResponse reads amsSeg only when getSinkNumber
                                // is 3, so the segment passed here does not affect rounds 1 and 2.
                                ValidateNonCableUUTResponse(ObjTestResult, st1iSPsMsgIndex, objCurrentIterationData, 1, rev, amsSegnew, iSPAMS_Ind);
                                if (st2obtAMSeg != null)
                                {
                                    int st2icSPsMsgIndex = st2obtAMSeg.ExpAMS.AmsElement[0].ObtainedPDMsgIndex;
                                    ValidateNonCableUUTResponse(ObjTestResult, st2icSPsMsgIndex, objCurrentIterationData, 2, rev, amsSegnew, iSPAMS_Ind);
                                    /***Step 3**/
                                    checkId = 11;
                                    amsSegnew = m_ObjPD2Helper.FindAMSForCheckID(ObjTestResult, checkId, objCurrentIterationData, out iStMsg, out iSPMsg
                                , AMSName.AS58);

                                    if (amsSegnew != null)
                                    {
                                        objGetAMSParam = new GetDesiredAMS_Param(amsSegnew.AmsIndex, iSPAMS_Ind, AMSName.AS7, SOP_TYPE.SOP, false, false, false);
                                        var obtAMSeg = m_ObjPD2Helper.GetDesiredAMS(
                      objGetAMSParam
                                                );
                                        if (obtAMSeg != null)
                                        {
                                            // Step 3 uses the message index and segment of the
                                            // AS7 found after the check 11 marker.
                                            ValidateNonCableUUTResponse(ObjTestResult, obtAMSeg.ExpAMS.AmsElement[0].ObtainedPDMsgIndex, objCurrentIterationData, 3, rev, obtAMSeg, iSPAMS_Ind);
                                        }
                                        else
                                        {
                                            // Tester-side failures are written to the top-level
                                            // result as FailByError, not to the per-mode result.
                                            mainTestResult.UpdateTestResult(AppFrameWork.TestResult.FailByError);
                                            mainTestResult.UpdateTestDesc($@"{OriginType.Tester.DeclaredName()} failed to initiate {MsgType.Get_Sink_Cap.DeclaredName()} message", -1, false);
                                        }
                                    }
                                }
                                else
                                {
                                    mainTestResult.UpdateTestResult(AppFrameWork.TestResult.FailByError);
                                    mainTestResult.UpdateTestDesc($@"{OriginType.Tester.DeclaredName()} failed to initiate {MsgType.Get_Sink_Cap.DeclaredName()} message", -1, false);
                                }
                            }
                            else
                            {
                                mainTestResult.UpdateTestResult(AppFrameWork.TestResult.FailByError);
                                mainTestResult.UpdateTestDesc($@"{OriginType.Tester.DeclaredName()} failed to initiate {MsgType.Get_Sink_Cap.DeclaredName()} message", -1, false);
                            }
                        }
                    }
                }
                else
                {
                    /******** AMS[AS58] -> AMS[AS20] -> GoodCrc request step 1 **/
                    //get desired AMS

                    int checkId = 1;

                    int iStMsg;
                    int iSPMsg;
                    var amsSegnew = m_ObjPD2Helper.FindAMSForCheckID(ObjTestResult, checkId, objCurrentIterationData, out iStMsg, out iSPMsg
                        , AMSName.AS58);

                    if (amsSegnew != null)
                    {
                        // The cable branch looks for AS20 on SOP' after each AS58 marker.
                        GetDesiredAMS_Param objGetAMSParam = new GetDesiredAMS_Param(amsSegnew.AmsIndex, iSPAMS_Ind, AMSName.AS20, SOP_TYPE.SOP_P, false, false, false);
                        var st1ObtAMSeg = m_ObjPD2Helper.GetDesiredAMS(
                            objGetAMSParam
                            );
                        /************ Step 6************/
                        checkId = 6;
                        iStMsg = 0;
                        // Unlike the non-cable branch, the check 6 lookup is independent. If its
                        // marker is missing, st2obtAMSeg stays null, and the failure is reported
                        // only when round 1 was found.
                        amsSegnew = m_ObjPD2Helper.FindAMSForCheckID(ObjTestResult, checkId, objCurrentIterationData, out iStMsg, out iSPMsg
                 , AMSName.AS58);
                        AtomicMessageSequence st2obtAMSeg = null;
                        if (amsSegnew != null)
                        {
                            objGetAMSParam = new GetDesiredAMS_Param(amsSegnew.AmsIndex, iSPAMS_Ind, AMSName.AS20, SOP_TYPE.SOP_P, false, false, false);
                            st2obtAMSeg = m_ObjPD2Helper.GetDesiredAMS(
                                objGetAMSParam
                                );
                        }
                        if (st1ObtAMSeg != null)
                        {
                            int st1iSPsMsgIndex = st1ObtAMSeg.ExpAMS.AmsElement[0].ObtainedPDMsgIndex;
                            // true selects step labels 1 and 4; the second call, with false, uses
                            // 6 and 9.
                            ValidateCableUUTResponse(ObjTestResult, st1iSPsMsgIndex, true);
                            if (st2obtAMSeg != null)
                            {
                                int st2iSPsMsgIndex = st2obtAMSeg.ExpAMS.AmsElement[0].ObtainedPDMsgIndex;
                                ValidateCableUUTResponse(ObjTestResult, st2iSPsMsgIndex, false);
                            }
                            else
                            {
                                mainTestResult.UpdateTestResult(AppFrameWork.TestResult.FailByError);
                                mainTestResult.UpdateTestDesc($@"{OriginType.Tester.DeclaredName()} failed to initiate Discover ID message", -1, false);
                            }
                        }
                        else
                        {
                            mainTestResult.UpdateTestResult(AppFrameWork.TestResult.FailByError);
                            mainTestResult.UpdateTestDesc($@"{OriginType.Tester.DeclaredName()} failed to initiate Discover ID message", -1, false);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
            // The same ObjTestResult object that was passed in is returned, now with children.
            // After an exception it holds whatever was added before the throw.
            return ObjTestResult;
        }

        /// <summary>
        /// Reads the product type of the UUT from the VIF model
        /// </summary>
        /// <returns></returns>
        private VIF_Product_Type? GetDeviceType()
        {
            // Defaults to ConsumerTypeC_Device. The value from the VIF model replaces it, and a
            // null from the model falls back to the default, so the returned value is never null.
            VIF_Product_Type? deviceType = VIF_Product_Type.ConsumerTypeC_Device;
            try
            {
                USBPDDeviceType? fromLista = USBPDDeviceType.USB_PD_Device;
                // If this lookup throws, the catch logs it and the default is returned.
                // ConstructAfterPDCMessageGroup compares the result only with TypeC_Cable.
                deviceType = ModuleHelper.GetVIFNewModel_P1.GetNonComponentVIFElements(USB_PD_Module_C2_Enums.f_service_devicetype);
                if (deviceType == null)
                    deviceType = VIF_Product_Type.ConsumerTypeC_Device;
                fromLista = ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS().GetStaticPortElement(USB_PD_Module_C2_Enums.DeviceType);
                if (fromLista == null)
                    fromLista = USBPDDeviceType.USB_PD_Device;

            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
            return deviceType;
        }

        /// <summary>
        /// TEST.PD.PROT.ALL.1#1-3
        /// </summary>
        /// <param name="result"></param>
        /// <param name="stInd"></param>
        /// <param name="objCurrentIterationData"></param>
        /// <param name="getSinkNumber"></param>
        /// <param name="rev"></param>
        /// <param name="amsSeg"></param>
        /// <param name="iSpAMS"></param>
        private void ValidateNonCableUUTResponse(TestCaseHelper.PDTestResult result, int stInd, CurrentIterationDetails objCurrentIterationData, int getSinkNumber, PD_Spec_Revision rev, AtomicMessageSequence amsSeg, int iSpAMS)
        {
            try
            {
                // End of this mode's message window. pdMsgs keeps every message up to it, with no
                // lower bound, so earlier modes' messages stay in the list.
                int spInd = objCurrentIterationData.iSpMsgList;
                string UUTGetSinkResCheckevalStep = "2";
                string UUTGetSinkResCheckOrigStep = "3";
                string UUTRetransmitGetSinkResCheckStep = "5";
                // Step labels per round. Round 1 uses 2, 3 and 5. Round 2 uses 7, 8 and 10. Round
                // 3 changes the eval label to 11 and the retransmit label to 12, leaving the
                // Source UUT label at 3.
                if (getSinkNumber == 2)
                {
                    UUTGetSinkResCheckevalStep = "7";
                    UUTGetSinkResCheckOrigStep = "8";
                    UUTRetransmitGetSinkResCheckStep = "10";
                }
                else if (getSinkNumber == 3)
                {
                    UUTGetSinkResCheckevalStep = "11";
                    UUTRetransmitGetSinkResCheckStep = "12";
                }
                TestCaseHelper.PDTestResult evalSinkCap_st2R = new TestCaseHelper.PDTestResult("GetSinkCap response Sink UUT", "TEST.PD.PROT.ALL.1#" + UUTGetSinkResCheckevalStep);
                TestCaseHelper.PDTestResult origSinkCap_st2R = new TestCaseHelper.PDTestResult("GetSinkCap response Source UUT", "TEST.PD.PROT.ALL.1#" + UUTGetSinkResCheckOrigStep);
                TestCaseHelper.PDTestResult corruptedGcrc_st5R = new TestCaseHelper.PDTestResult("SinkCap retransmit check", "TEST.PD.PROT.ALL.1#" + UUTRetransmitGetSinkResCheckStep);
                List<PDMessage> pdMsgs = m_ObjConfHelp.StrmServ.ObjCClinestreamer_PortA.TotalmsgList.FindAll(x => x.ActualGlobalIndex <= spInd);
                int retryCount = 0;
                AtomicMessageSequence amsSegnew = null;
                // Stays Fail unless the retry loop below reaches one of its Pass exits.
                AppFrameWork.TestResult pdRetryResult = AppFrameWork.TestResult.Fail;

                // stInd is the protocol index of the tester's Get_Sink_Cap. A null here means the
                // request was never captured, which leads to the FailByError at the end.
                PDMessage UUT_GetSinkRes_A = m_ObjConfHelp.StrmServ.ObjCClinestreamer_PortA.GetMessageFromTotallist(stInd);
                ValidateMsgSeq responseGetSink = new ValidateMsgSeq(MsgType.Get_Sink_Cap, true, 0, SOP_TYPE.SOP, stInd);

                if (UUT_GetSinkRes_A != null)
                {
                    PDMessage sinkResponsePDMsg_MsgAvailable;
                    int satisfiedProtocolIndex;
                    // Searches pdMsgs, starting just after the request, for the UUT's reply to
                    // Get_Sink_Cap. satisfiedProtocolIndex is not used afterwards.
                    sinkResponsePDMsg_MsgAvailable = m_ObjPD2Helper.objHelper.GetPDMsgResponseFromList(pdMsgs, UUT_GetSinkRes_A.ActualGlobalIndex + 1
                , responseGetSink, out satisfiedProtocolIndex, true, true);
                    // Round 3 ignores the reply found here and goes to ValidateThirdGet_Sink_Cap.
                    // That method redoes the lookup from the AMS segment.
                    if (getSinkNumber != 3)
                    {
                        if (sinkResponsePDMsg_MsgAvailable != null)
                        {

                            // If the match is not an Assertion-category entry, the code moves one
                            // position forward. pdMsgs is indexed by ActualGlobalIndex, which
                            // treats each message's list position as equal to its global index.
                            if (sinkResponsePDMsg_MsgAvailable.m_MsgCategory != MsgCatagory.Assertion)
                            {
                                if (sinkResponsePDMsg_MsgAvailable.ActualGlobalIndex + 1 < pdMsgs.Count)
                                {
                                    sinkResponsePDMsg_MsgAvailable = pdMsgs[sinkResponsePDMsg_MsgAvailable.ActualGlobalIndex + 1];
                                }
                            }
                        }
                        if (sinkResponsePDMsg_MsgAvailable != null)
                        {
                            #region TestResult check_1
                            /****Test Result check_Step 2*******/
                            if (m_ObjPD2Helper.ExecuteSnkCondition(currentTestCondition))
                            {
                                if (sinkResponsePDMsg_MsgAvailable.msgType != MsgType.Sink_Cap)
                                {
                                    evalSinkCap_st2R.UpdateTestResult(AppFrameWork.TestResult.Fail);
                                    evalSinkCap_st2R.UpdateTestDesc($"{OriginType.SinkUUT.DeclaredName()} failed to send Sink Capabilities " +
                        "at protocol index#" + sinkResponsePDMsg_MsgAvailable.ActualGlobalIndex.ToString());
                                }
                                else
                                    evalSinkCap_st2R.UpdateTestResult(AppFrameWork.TestResult.Pass);

                                result.AddTest(evalSinkCap_st2R);
                            }
                            else
                            {
                                // Source test condition, reported under the Source UUT label.
                                // First, anything other than Sink_Cap, Not_Supported or Reject
                                // fails. A Sink, Source_Sink or DRP DUT must then answer Sink_Cap.
                                // Any other DUT must answer Reject in PD2 and Not_Supported
                                // otherwise. For example, a PD3 source-only UUT answering Reject
                                // fails.
                                if (sinkResponsePDMsg_MsgAvailable.msgType != MsgType.Sink_Cap &&
                            sinkResponsePDMsg_MsgAvailable.msgType != MsgType.Not_Supported && sinkResponsePDMsg_MsgAvailable.msgType != MsgType.Reject)
                                {
                                    origSinkCap_st2R.UpdateTestResult(AppFrameWork.TestResult.Fail);
                                    origSinkCap_st2R.UpdateTestDesc($@"{OriginType.SinkUUT.DeclaredName()} initiated {sinkResponsePDMsg_MsgAvailable.msgType.DeclaredName()} " +
                                        "for Get_Sink_Capability message at protocol index " + sinkResponsePDMsg_MsgAvailable.ActualGlobalIndex.ToString());
                                }
                                else if (ModuleHelper.DUTType == USBPDDeviceType.USB_PD_Sink || ModuleHelper.DUTType == USBPDDeviceType.USB_PD_Source_Sink
                                    || ModuleHelper.DUTType == USBPDDeviceType.USB_PD_DRP)
                                {
                                    if (sinkResponsePDMsg_MsgAvailable.msgType == MsgType.Sink_Cap)
                                    {
                                        origSinkCap_st2R.UpdateTestResult(AppFrameWork.TestResult.Pass);
                                    }
                                    else
                                    {
                                        origSinkCap_st2R.UpdateTestResult(AppFrameWork.TestResult.Fail);
                                        origSinkCap_st2R.UpdateTestDesc($"[FAIL] {OriginType.SinkUUT.DeclaredName()} is a {ModuleHelper.DUTType.DeclaredName()} and it sent {sinkResponsePDMsg_MsgAvailable.msgType.DeclaredName()} " +
                                            $"at the protocol index {sinkResponsePDMsg_MsgAvailable.ActualGlobalIndex}");
                                    }
                                }
                                else
                                {
                                    if (rev == PD_Spec_Revision.PD2)
                                    {
                                        if (sinkResponsePDMsg_MsgAvailable.msgType == MsgType.Reject)
                                        {
                                            origSinkCap_st2R.UpdateTestResult(AppFrameWork.TestResult.Pass);
                                        }
                                        else
                                        {
                                            origSinkCap_st2R.UpdateTestResult(AppFrameWork.TestResult.Fail);
                                            origSinkCap_st2R.UpdateTestDesc($"[FAIL] {OriginType.SinkUUT.DeclaredName()} is a {ModuleHelper.DUTType.DeclaredName()} and it sent {sinkResponsePDMsg_MsgAvailable.msgType.DeclaredName()} " +
                                                $"at the protocol index {sinkResponsePDMsg_MsgAvailable.ActualGlobalIndex}");
                                        }
                                    }
                                    else
                                    {
                                        if (sinkResponsePDMsg_MsgAvailable.msgType == MsgType.Not_Supported)
                                        {
                                            origSinkCap_st2R.UpdateTestResult(AppFrameWork.TestResult.Pass);
                                        }
                                        else
                                        {
                                            origSinkCap_st2R.UpdateTestResult(AppFrameWork.TestResult.Fail);
                                            origSinkCap_st2R.UpdateTestDesc($"[FAIL] {OriginType.SinkUUT.DeclaredName()} is a {ModuleHelper.DUTType.DeclaredName()} and it sent {sinkResponsePDMsg_MsgAvailable.msgType.DeclaredName()} " +
                                                $"at the protocol index {sinkResponsePDMsg_MsgAvailable.ActualGlobalIndex}");
                                        }
                                    }
                                }
                                result.AddTest(origSinkCap_st2R);
                            }
                            #endregion TestResult check_1

                            #region TestResult check_3
                            /************Step 5***********/
                            ValidateMsgSeq retryGetSinkCheck;
                            PDMessage nextPDMsg;
                            int satisfiedApIndex;
                            // Describes a repeat of the UUT's reply: same type, same originator,
                            // anchored at the reply's index. The search after the reply therefore
                            // looks for a retransmission.
                            retryGetSinkCheck = new ValidateMsgSeq(sinkResponsePDMsg_MsgAvailable.msgType,
                                sinkResponsePDMsg_MsgAvailable.IsTesterMsg, 0, SOP_TYPE.SOP, sinkResponsePDMsg_MsgAvailable.ActualGlobalIndex);
                            nextPDMsg = m_ObjPD2Helper.GetPDMsgResponseFromList(pdMsgs, sinkResponsePDMsg_MsgAvailable.ActualGlobalIndex + 1,
                            retryGetSinkCheck, out satisfiedApIndex, false, true);
                            if (nextPDMsg != null)
                            {
                                // The next AMS after the retransmission marks the boundary for
                                // round 2. Retries are counted only before that AMS starts.
                                amsSegnew = LibExtension.GetNextAMS(m_ObjConfHelp.StrmServ.GetAMSList_PortA, nextPDMsg.ActualGlobalIndex, 0);
                                // Walks Assertion messages from the retransmission onward,
                                // skipping Cable_Reset and Hard_Reset. In round 1 the first such
                                // message ends the walk with Pass. nextPDMsg is overwritten on
                                // every hit, so the checks below look at the last message the loop
                                // examined.
                                for (int msgEvalIndex = nextPDMsg.ActualGlobalIndex; msgEvalIndex < pdMsgs.Count; msgEvalIndex++)
                                {
                                    if (pdMsgs[msgEvalIndex].m_MsgCategory == MsgCatagory.Assertion && pdMsgs[msgEvalIndex].msgType != MsgType.Cable_Reset
                                        && pdMsgs[msgEvalIndex].msgType != MsgType.Hard_Reset)
                                    {
                                        nextPDMsg = pdMsgs[msgEvalIndex];
                                        if (getSinkNumber == 2)
                                        {
                                            // Round 2: each UUT message of the reply's type before
                                            // the next AMS counts as a retry. Pass requires
                                            // retryCount to equal nRetryCount_2_0 for a
                                            // PD2-aligned reply or nRetryCount_3_0 for a
                                            // PD3-aligned one. Reaching the next AMS first ends
                                            // the walk with Fail.
                                            if (nextPDMsg.ActualGlobalIndex < amsSegnew.GlobalStIndex)
                                            {
                                                if (pdMsgs[msgEvalIndex].msgType == sinkResponsePDMsg_MsgAvailable.msgType && !pdMsgs[msgEvalIndex].IsTesterMsg)
                                                {
                                                    retryCount++;
                                                    if (sinkResponsePDMsg_MsgAvailable.SpecRevAlgn == SpecificationRevision_PD.PD2 && retryCount == PDSpecLimits.nRetryCount_2_0)
                                                    {
                                                        pdRetryResult = AppFrameWork.TestResult.Pass;
                                                        break;
                                                    }
                                                    else if (sinkResponsePDMsg_MsgAvailable.SpecRevAlgn == SpecificationRevision_PD.PD3 && retryCount == PDSpecLimits.nRetryCount_3_0)
                                                    {
                                                        pdRetryResult = AppFrameWork.TestResult.Pass;
                                                        break;
                                                    }
                                                }
                                            }
                                            else
                                            {
                                                pdRetryResult = AppFrameWork.TestResult.Fail;
                                                break;
                                            }
                                        }
                                        else
                                        {
                                            pdRetryResult = AppFrameWork.TestResult.Pass;
                                            break;
                                        }
                                    }
                                }
                            }

                            // No retransmission found. The description uses satisfiedApIndex from
                            // the search.
                            if (nextPDMsg == null)
                            {
                                corruptedGcrc_st5R.UpdateTestResult(AppFrameWork.TestResult.Fail);
                                corruptedGcrc_st5R.UpdateTestDesc($@"{OriginType.SinkUUT.DeclaredName()} failed to do message retry after sending corrupted GoodCrc at protocol index {satisfiedApIndex}");
                            }
                            else if (nextPDMsg.msgType == sinkResponsePDMsg_MsgAvailable.msgType)
                            {
                                if (nextPDMsg.msgID == sinkResponsePDMsg_MsgAvailable.msgID)
                                {
                                    // The same message ID is required. A mismatched ID fails the
                                    // check and adds a description.
                                    corruptedGcrc_st5R.UpdateTestResult(pdRetryResult);
                                }
                                else
                                {
                                    corruptedGcrc_st5R.UpdateTestResult(AppFrameWork.TestResult.Fail);
                                    corruptedGcrc_st5R.UpdateTestDesc($@"{OriginType.SinkUUT.DeclaredName()} retransmitted Sink Capability message Id [{nextPDMsg.msgID}] is mismatches" +
                                         $" with previous Get_Sink_Cap response message Id {sinkResponsePDMsg_MsgAvailable.msgID} at protocol index {sinkResponsePDMsg_MsgAvailable.ActualGlobalIndex}");
                                }
                            }
                            else
                            {
                                // Different message type: the retry outcome is used as is, and
                                // this description is added whether that outcome is Pass or Fail.
                                corruptedGcrc_st5R.UpdateTestResult(pdRetryResult);
                                corruptedGcrc_st5R.UpdateTestDesc($@"{OriginType.SinkUUT.DeclaredName()} failed to retry {sinkResponsePDMsg_MsgAvailable.msgType.DeclaredName()} message at protocol index {nextPDMsg.ActualGlobalIndex}");
                            }
                            result.AddTest(corruptedGcrc_st5R);
                            #endregion TestResult check_3
                        }
                        else
                        {
                            #region gerneral check_2
                            evalSinkCap_st2R.UpdateTestResult(AppFrameWork.TestResult.Fail);
                            evalSinkCap_st2R.UpdateTestDesc($@"{OriginType.SinkUUT.DeclaredName()} failed to respond for Get_Sink_Capability message" +
                                $" at protocol index {UUT_GetSinkRes_A.ActualGlobalIndex}");
                            result.AddTest(evalSinkCap_st2R);
                            #endregion
                        }
                    }
                    else
                    {
                        // Round 3 replaces both result objects with new names. The Source UUT
                        // result is not added in this round.
                        if (getSinkNumber == 3)
                        {
                            #region step 12
                            /******* STEP 12 *********/
                            evalSinkCap_st2R = new TestCaseHelper.PDTestResult("SinkCap retransmit messageID check", "TEST.PD.PROT.ALL.1#" + UUTGetSinkResCheckevalStep);
                            corruptedGcrc_st5R = new TestCaseHelper.PDTestResult($"{OriginType.SinkUUT.DeclaredName()} SoftReset Check", "TEST.PD.PROT.ALL.1#" + UUTRetransmitGetSinkResCheckStep);
                            ValidateThirdGet_Sink_Cap(evalSinkCap_st2R, corruptedGcrc_st5R, amsSeg, objCurrentIterationData);
                            result.AddTest(evalSinkCap_st2R);
                            result.AddTest(corruptedGcrc_st5R);
                            #endregion
                        }
                    }
                }
                else
                {
                    // The tester's Get_Sink_Cap was not captured, so only the eval step records
                    // the tester-side error.
                    evalSinkCap_st2R.UpdateTestResult(AppFrameWork.TestResult.FailByError);
                    evalSinkCap_st2R.UpdateTestDesc($@"{OriginType.Tester.DeclaredName()} failed to initiate Get_Sink_Capability message");
                    result.AddTest(evalSinkCap_st2R);
                }
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
        }

        /// <summary>
        /// TEST.PD.PROT.ALL.1#4  - Recieved Port Partner varifying Discover Idnetity
        /// </summary>
        /// <param name="result"></param>
        /// <param name="stInd"></param>
        /// <param name="bIsFirstDiscId"></param>
        private void ValidateCableUUTResponse(TestCaseHelper.PDTestResult result, int stInd, bool bIsFirstDiscId)
        {
            // First Discover Identity uses steps 1 and 4; the second uses steps 6 and 9.
            string UUTDiscIDResponseCheckStep = "1";
            string UUTRetransmitCheckStep = "4";
            if (!bIsFirstDiscId)
            {
                UUTDiscIDResponseCheckStep = "6";
                UUTRetransmitCheckStep = "9";
            }
            TestCaseHelper.PDTestResult DiscIDResponse_Check = new TestCaseHelper.PDTestResult("Discover ID response check", "TEST.PD.PROT.ALL.1#" + UUTDiscIDResponseCheckStep);
            TestCaseHelper.PDTestResult UUTRetransmit_Check = new TestCaseHelper.PDTestResult("UUT Retransmission check", "TEST.PD.PROT.ALL.1#" + UUTRetransmitCheckStep);

            try
            {
                List<PDMessage> allMsgs = m_ObjConfHelp.StrmServ.ObjCClinestreamer_PortA.TotalmsgList;

                PDMessage DiscId_Response_A = m_ObjConfHelp.StrmServ.ObjCClinestreamer_PortA.GetMessageFromTotallist(stInd);
                // Matches a cable Discover Identity on SOP'. The search starts one past the
                // tester's request.
                ValidateMsgSeq discIdReqRes = new ValidateMsgSeq(VDM_CMD.CABLE_DISCOVER_IDENTITY, true, 0, SOP_TYPE.SOP_P);
                if (DiscId_Response_A != null)
                {
                    PDMessage respResp;
                    int satisfiedProtocolIndex;
                    respResp = m_ObjPD2Helper.objHelper.GetPDMsgResponseFromList(allMsgs, DiscId_Response_A.ActualGlobalIndex + 1,
                    discIdReqRes, out satisfiedProtocolIndex, true, true);
                    if (respResp != null)
                    {

                        /***Test Result check_Step 1 or step 6 */
                        if (respResp.vdmCmdType == VDM_CMD_Type.RESPONDER_ACK)
                        {
                            DiscIDResponse_Check.UpdateTestResult(AppFrameWork.TestResult.Pass);
                        }
                        else
                        {
                            DiscIDResponse_Check.UpdateTestResult(AppFrameWork.TestResult.Fail);
                            DiscIDResponse_Check.UpdateTestDesc($"UUT responded with {respResp.vdmCmdType.DeclaredName()} message at protocol index {DiscId_Response_A.ActualGlobalIndex}");
                        }
                        /***Test Result check_Step4 or step 9 */
                        ValidateMsgSeq retryDiscIdCheck = new ValidateMsgSeq(VDM_CMD.CABLE_DISCOVER_IDENTITY,
                            VDM_CMD_Type.RESPONDER_ACK, false, 0, SOP_TYPE.SOP_P, respResp.ActualGlobalIndex);
                        PDMessage respRetryResp;
                        respRetryResp = m_ObjPD2Helper.GetPDMsgResponseFromList(allMsgs, respResp.ActualGlobalIndex + 1,
                        retryDiscIdCheck, out satisfiedProtocolIndex, false, true);
                        if (respRetryResp == null)
                            UUTRetransmit_Check.UpdateTestResult(AppFrameWork.TestResult.Pass);
                        else
                        {
                            // UUT sent Disc_Id response again (FAIL)
                            if (respRetryResp.vdmCmdType == VDM_CMD_Type.RESPONDER_ACK)
                            {
                                UUTRetransmit_Check.UpdateTestResult(AppFrameWork.TestResult.Fail);
                                UUTRetransmit_Check.UpdateTestDesc($"{OriginType.SinkUUT.DeclaredName()} retransmitted {respRetryResp.vdmCmdType.DeclaredName()} message at protocol index#{respRetryResp.ActualGlobalIndex}");
                            }
                            else
                            {
                                UUTRetransmit_Check.UpdateTestResult(AppFrameWork.TestResult.Fail);
                                UUTRetransmit_Check.UpdateTestDesc($@"Unexpected message found at protocol index#{respRetryResp.ActualGlobalIndex}");
                            }
                        }
                    }
                    else
                    {
                        // No response: both checks fail, and the retransmission check gets no
                        // description.
                        DiscIDResponse_Check.UpdateTestResult(AppFrameWork.TestResult.Fail);
                        DiscIDResponse_Check.UpdateTestDesc($"UUT failed to respond for Discover Identity message");
                        UUTRetransmit_Check.UpdateTestResult(AppFrameWork.TestResult.Fail);
                    }
                }
                else
                {
                    DiscIDResponse_Check.UpdateTestResult(AppFrameWork.TestResult.FailByError);
                    DiscIDResponse_Check.UpdateTestDesc($"Tester failed to initiate Discover ID message");
                    UUTRetransmit_Check.UpdateTestResult(AppFrameWork.TestResult.FailByError);
                }
                // Both results are attached on every branch unless an exception occurs first.
                result.AddTest(DiscIDResponse_Check);
                result.AddTest(UUTRetransmit_Check);
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
        }

        /// <summary>
        /// Test step 11-12
        /// </summary>
        /// <param name="st_11corruptedGcrc"></param>
        /// <param name="st_12corruptedGcrc"></param>
        /// <param name="amsSeq"></param>
        /// <param name="objCurrentIterationData"></param>
        private void ValidateThirdGet_Sink_Cap(TestCaseHelper.PDTestResult st_11corruptedGcrc, TestCaseHelper.PDTestResult st_12corruptedGcrc, AtomicMessageSequence amsSeq,CurrentIterationDetails objCurrentIterationData)
        {
            try
            {
                // Describes a tester-sent Get_Sink_Cap. It is checked against element 0 of the
                // check 11 AS7 segment, and the same descriptor is reused below to find the UUT's
                // reply.
                ValidateMsgSeq st11_Gcrc = new ValidateMsgSeq(MsgType.Get_Sink_Cap, true);
                int index = 0;
                AtomicMessageSequence st12amsSegnew = null;
                PDMessage getSinkCrSeqSrc;
                var iselementPresent = m_ObjPD2Helper.IsAMSElementPresentCheck(amsSeq,
                    index, st_11corruptedGcrc, st11_Gcrc, out getSinkCrSeqSrc);
                // Missing request: step 12 fails and step 11 is marked FailByError, so no
                // message-ID or Soft_Reset check runs.
                if (!iselementPresent)
                {
                    st_12corruptedGcrc.UpdateTestResult(AppFrameWork.TestResult.Fail);
                    st_11corruptedGcrc.UpdateTestResult(AppFrameWork.TestResult.FailByError);
                    st_11corruptedGcrc.UpdateTestDesc($@"Check the AMS capture and confirm the failure at AMS index {amsSeq.AmsIndex}");
                }
                else
                {
                    int nextmsgIndex_SrcGoc;
                    bool appMsgAsserted;
                    // Indexes msgList by ActualGlobalIndex, treating list position as the global
                    // index. Only the null check on this value feeds the condition below.
                    PDMessage nxtPDMsgSrc = objCurrentIterationData.msgList[getSinkCrSeqSrc.ActualGlobalIndex];
                    if (nxtPDMsgSrc != null && getSinkCrSeqSrc.msgType == MsgType.Get_Sink_Cap && getSinkCrSeqSrc.IsTesterMsg)
                    {
                        PDMessage resPDMsg;
                        resPDMsg = m_ObjPD2Helper.objHelper.GetPDMsgResponseFromList(objCurrentIterationData.msgList, getSinkCrSeqSrc.ActualGlobalIndex + 1,
                    st11_Gcrc, out nextmsgIndex_SrcGoc, true, true);
                        // The UUT reply may be Sink_Cap, Not_Supported or Reject; any other reply
                        // or none ends the round with step 11 failed.
                        if (resPDMsg != null
                            && (resPDMsg.msgType == MsgType.Sink_Cap || resPDMsg.msgType == MsgType.Not_Supported || resPDMsg.msgType == MsgType.Reject))
                        {

                            // Expects the tester's GoodCRC to follow the reply.
                            // nextmsgIndex_SrcGoc is overwritten here and not read afterwards.
                            PDMessage getSRCMsg_SrcGoc = PDStateMachine.VerifyGoodCRCresponse(objCurrentIterationData.msgList,
                            resPDMsg.msgType, resPDMsg.ActualGlobalIndex, resPDMsg.IsTesterMsg, out nextmsgIndex_SrcGoc, out appMsgAsserted);


                            if ((getSRCMsg_SrcGoc != null) && (getSRCMsg_SrcGoc.msgType == MsgType.GoodCRC) && getSRCMsg_SrcGoc.IsTesterMsg)
                            {
                                // Looks for a tester-initiated AS6 after the AS7 segment. Its
                                // first element must be the tester's Get_Source_Cap.
                                var objGetAMSParam = new GetDesiredAMS_Param(amsSeq.AmsIndex, objCurrentIterationData.iSPAmsList,
                                    AMSName.AS6, SOP_TYPE.SOP, false, false, false);
                                st12amsSegnew = m_ObjPD2Helper.GetDesiredAMS(objGetAMSParam);
                                if ((st12amsSegnew != null) && (st12amsSegnew.BIsTesterInit == true))
                                {
                                    /***************** Step 12 **********************/
                                    index = 0;
                                    PDMessage request_GoodCrc;
                                    st11_Gcrc = new ValidateMsgSeq(MsgType.Get_Source_Cap, true);
                                    iselementPresent = m_ObjPD2Helper.IsAMSElementPresentCheck(st12amsSegnew,
                                index, st_11corruptedGcrc, st11_Gcrc, out request_GoodCrc);
                                    string message = $"{OriginType.SinkUUT.DeclaredName()} failed to respond with {MsgType.Soft_Reset.DeclaredName()} message at AMS index {st12amsSegnew.AmsIndex}";
                                    if (iselementPresent)
                                    {
                                        PDMessage nextMsg;
                                        // If the AS6 holds only the request, the UUT sent nothing
                                        // inside it: step 11 fails and step 12 is only Info.
                                        if (st12amsSegnew.ExpAMS.AmsElement.Count == 1)
                                        {
                                            st_12corruptedGcrc.UpdateTestResult(AppFrameWork.TestResult.Info);
                                            st_11corruptedGcrc.UpdateTestResult(AppFrameWork.TestResult.Fail);
                                            st_11corruptedGcrc.UpdateTestDesc(message);
                                        }
                                        else
                                        {
                                            // First UUT Assertion after the Get_Source_Cap that is
                                            // not GoodCRC. The search covers the whole mode list,
                                            // not just the AS6 segment.
                                            nextMsg = objCurrentIterationData.msgList.Find(x => x.ActualGlobalIndex > request_GoodCrc.ActualGlobalIndex
                                            && x.msgType != MsgType.GoodCRC && !x.IsTesterMsg && x.m_MsgCategory == MsgCatagory.Assertion);

                                            if (nextMsg != null)
                                            {
                                                // A data or reply message leads to a MessageID
                                                // comparison with the earlier reply and then a
                                                // search for a Soft_Reset. An immediate Soft_Reset
                                                // passes both steps. Anything else passes step 11
                                                // and fails step 12.
                                                switch (nextMsg.msgType)
                                                {
                                                    case MsgType.Reject:
                                                    case MsgType.Source_Cap:
                                                    case MsgType.Sink_Cap:
                                                    case MsgType.Not_Supported:
                                                        {
                                                            Validate_MsgId_Check(st_11corruptedGcrc, resPDMsg, nextMsg, objCurrentIterationData);
                                                            ValidateSoftResetMsg_As12(st_12corruptedGcrc, nextMsg, objCurrentIterationData);
                                                            break;
                                                        }
                                                    case MsgType.Soft_Reset:
                                                        {
                                                            st_11corruptedGcrc.UpdateTestResult(AppFrameWork.TestResult.Pass);
                                                            st_12corruptedGcrc.UpdateTestResult(AppFrameWork.TestResult.Pass);
                                                            st_12corruptedGcrc.UpdateTestDesc($@"{OriginType.SinkUUT.DeclaredName()} sent {nextMsg.msgType.DeclaredName()} message at protocol index {nextMsg.ActualGlobalIndex}");
                                                            break;

                                                        }
                                                    default:
                                                        {
                                                            st_11corruptedGcrc.UpdateTestResult(AppFrameWork.TestResult.Pass);
                                                            st_12corruptedGcrc.UpdateTestResult(AppFrameWork.TestResult.Fail);
                                                            st_12corruptedGcrc.UpdateTestDesc(message);
                                                            break;
                                                        }
                                                }
                                            }
                                            else
                                            {
                                                st_11corruptedGcrc.UpdateTestResult(AppFrameWork.TestResult.Pass);
                                                st_11corruptedGcrc.UpdateTestDesc($@"{OriginType.SinkUUT.DeclaredName()} did not retry the message with the same MessageID after receiving {MsgType.Get_Source_Cap.DeclaredName()} at protocol index {request_GoodCrc.ActualGlobalIndex}.");
                                                st_12corruptedGcrc.UpdateTestDesc(message);
                                                st_12corruptedGcrc.UpdateTestResult(AppFrameWork.TestResult.Fail);
                                            }
                                        }
                                    }
                                    else {
                                        // Element not present: step 12 is Info, and step 11 keeps
                                        // whatever IsAMSElementPresentCheck recorded on it.
                                        st_12corruptedGcrc.UpdateTestResult(AppFrameWork.TestResult.Info);
                                    }
                                }
                                else
                                {
                                    // The AS6 was missing or not tester-initiated. The description
                                    // uses the GoodCRC's index as the reference point.
                                    st_12corruptedGcrc.UpdateTestResult(AppFrameWork.TestResult.Info);
                                    st_11corruptedGcrc.UpdateTestResult(AppFrameWork.TestResult.FailByError);
                                    st_11corruptedGcrc.UpdateTestDesc($@"{OriginType.Tester.DeclaredName()} failed to send the {AMSName.AS6.DeclaredName()} AMS at protocol index {getSRCMsg_SrcGoc.ActualGlobalIndex}.");
                                }
                            }
                            else
                            {
                                st_12corruptedGcrc.UpdateTestResult(AppFrameWork.TestResult.Info);
                                st_11corruptedGcrc.UpdateTestResult(AppFrameWork.TestResult.FailByError);
                                st_11corruptedGcrc.UpdateTestDesc($@"{OriginType.Tester.DeclaredName()} failed to sent the {MsgType.GoodCRC.DeclaredName()} message at protocol index {resPDMsg.ActualGlobalIndex}");
                            }
                        }
                        else
                        {
                            st_12corruptedGcrc.UpdateTestResult(AppFrameWork.TestResult.Info);
                            st_11corruptedGcrc.UpdateTestDesc($@"{OriginType.SinkUUT.DeclaredName()} send unexpected msg response to {MsgType.Get_Sink_Cap.DeclaredName()} at protocol index {getSinkCrSeqSrc.ActualGlobalIndex}");
                            st_11corruptedGcrc.UpdateTestResult(AppFrameWork.TestResult.Fail);
                        }
                    }
                    else
                    {
                        st_12corruptedGcrc.UpdateTestResult(AppFrameWork.TestResult.Info);
                        st_11corruptedGcrc.UpdateTestResult(AppFrameWork.TestResult.FailByError);
                        st_11corruptedGcrc.UpdateTestDesc($@"{OriginType.Tester.DeclaredName()} failed to sent {MsgType.Get_Sink_Cap.DeclaredName()} message at AMS index {amsSeq.AmsIndex}.");
                    }
                }
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }

        }

        /// <summary>
        /// Validate_MsgId_Check
        /// </summary>
        /// <param name="valTestResult"></param>
        /// <param name="prevPdMsgId"></param>
        /// <param name="curPdMsgId"></param>
        /// <param name="objCurrentIterationData"></param>
        private void Validate_MsgId_Check(TestCaseHelper.PDTestResult valTestResult, PDMessage prevPdMsgId, PDMessage curPdMsgId, CurrentIterationDetails objCurrentIterationData)
        {
            try { 
            // From ValidateThirdGet_Sink_Cap this message is never a Soft_Reset, so the ignore
            // rules below are always added on that path.
            if (curPdMsgId.msgType != MsgType.Soft_Reset)
            {
                PDMessage testCheckIDMsg = m_ObjConfHelp.StrmServ.TotalPDMessages_PortA.Find(x => (int)x.msgTypeSec == 0xB3 && x.msgID == 6);  // TestCheckId  6
                PDMessage testConditionStartMsg = m_ObjConfHelp.StrmServ.TotalPDMessages_PortA.Find(x => (int)x.msgTypeSec == 0xB5 && x.ActualGlobalIndex >= curPdMsgId.ActualGlobalIndex);  // TestConditionStart
                if (testConditionStartMsg == null)
                {
                    // With no later start marker, the end bound is the port-wide list entry at the
                    // position of this mode list's last element.
                    testConditionStartMsg = m_ObjConfHelp.StrmServ.TotalPDMessages_PortA[objCurrentIterationData.msgList.Count()-1];
                }
                // nothing but all messages captured from test case start to check step 6
                if (testCheckIDMsg != null && testConditionStartMsg != null)
                {
                    // Both bounds are exclusive. Each message strictly between the two markers
                    // gets its own AMSStatus ignore rule for AS6.
                    List<PDMessage> lsttestcaseMsgs = m_ObjConfHelp.StrmServ.TotalPDMessages_PortA.FindAll(x => x.ActualGlobalIndex > testCheckIDMsg.ActualGlobalIndex && x.ActualGlobalIndex < testConditionStartMsg.ActualGlobalIndex);
                    if (lsttestcaseMsgs != null && lsttestcaseMsgs.Count > 0)
                    {
                        for (int iGlb = 0; iGlb < lsttestcaseMsgs.Count; iGlb++)
                        {
                            ComValIgnMod objIgnMod_UUTMsg = new ComValIgnMod(lsttestcaseMsgs[iGlb].ActualGlobalIndex, false, CommonValTypeEn.AMSStatus, false, null, false, AMSName.AS6);
                            m_ObjPD2Helper.IgnoreList.Add(objIgnMod_UUTMsg);
                        }
                    }
                }
            }
            // Passes only when the MessageIDs differ. For example, a previous ID of 3 and a
            // current ID of 3 fails, while 3 and 4 passes.
            valTestResult.UpdateTestResult(prevPdMsgId.msgID.Equals(curPdMsgId.msgID) ? AppFrameWork.TestResult.Fail : AppFrameWork.TestResult.Pass);
            valTestResult.UpdateTestDesc($"Message ID retry check: Previous Message ID={prevPdMsgId.msgID}, Current message ID={curPdMsgId.msgID}. " +
                $"protocol indices: Previous {prevPdMsgId.ActualGlobalIndex}, Current {curPdMsgId.ActualGlobalIndex}.");
        }
            catch (Exception ex)
            { PDValidationHelper.LogExceptionIntoDebugLogger(ex); }
        }

        /// <summary>
        /// Check step 12 - UUT should send SoftReset
        /// </summary>
        /// <param name="st_12corruptedGcrc"></param>
        /// <param name="getNextMsgType"></param>
        /// <param name="objCurrentIterationData"></param>
        private void ValidateSoftResetMsg_As12(TestCaseHelper.PDTestResult st_12corruptedGcrc, PDMessage getNextMsgType, CurrentIterationDetails objCurrentIterationData)
        {
            try { 
            // The search for the Soft_Reset stops at the first Hard_Reset after the reply. Without
            // one, it runs to the end of this mode's capture window.
            PDMessage getArndMsg_AS18 = objCurrentIterationData.msgList.Find(x => x.msgType == MsgType.Hard_Reset && x.ActualGlobalIndex >= getNextMsgType.ActualGlobalIndex);
            // GetNextPDMessage looks from the reply toward the bound: the Hard_Reset if there is
            // one, otherwise the end of this mode's window.
            PDMessage nextMsg_AS12 = (getArndMsg_AS18 == null) ? LibExtension.GetNextPDMessage(objCurrentIterationData.msgList, getNextMsgType.ActualGlobalIndex, objCurrentIterationData.iSpMsgList)
                : LibExtension.GetNextPDMessage(objCurrentIterationData.msgList, getNextMsgType.ActualGlobalIndex, getArndMsg_AS18.ActualGlobalIndex);

            // Only a Soft_Reset as that next message passes. The failure text reports the reply's
            // index, not the index where a Soft_Reset was expected.
            if (nextMsg_AS12 != null
            && nextMsg_AS12.msgType == MsgType.Soft_Reset)
            {
                st_12corruptedGcrc.UpdateTestResult(AppFrameWork.TestResult.Pass);
                st_12corruptedGcrc.UpdateTestDesc($@"{OriginType.SinkUUT.DeclaredName()} sent the {MsgType.Soft_Reset.DeclaredName()} message at protocol index {nextMsg_AS12.ActualGlobalIndex}.");
            }
            else
            {
                st_12corruptedGcrc.UpdateTestResult(AppFrameWork.TestResult.Fail);
                st_12corruptedGcrc.UpdateTestDesc($@"{OriginType.SinkUUT.DeclaredName()} failed to sent the {MsgType.Soft_Reset.DeclaredName()} message at protocol index {getNextMsgType.ActualGlobalIndex}");
            }
        }
            catch (Exception ex)
            { PDValidationHelper.LogExceptionIntoDebugLogger(ex); }
        }
        #endregion Methods
    }
}
