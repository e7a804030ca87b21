/*
 * Configures and grades a USB PD protocol test that exercises soft reset and hard reset handling
 * on the device under test. Configure builds a firmware message group for the tester to send after
 * the PD contract, stores it on the shared config helper, and then runs the base configuration.
 * Validate walks each supported PD mode and finds the soft-reset sequences in the captured Port A
 * stream, along with the Get_Sink_Cap or Discover_ID request that follows each one. It hands these
 * to helper checks that grade the response type, retransmission count and timing, soft-reset
 * timing, and the later source capabilities or hard reset. Each check produces a numbered
 * TEST.PD.PROT.ALL.2 result and adds ignore entries so that common validation skips CRC and retry
 * checks on the packets this scenario produces.
 */
using System;
using System.Collections.Generic;
using AppFrameWork;
using NorveVo;
using NorveVo.AMS_validation;
using SelvaDex;
using BeltaRex;
using TestCaseHelper;

namespace USB_PDModule.USBPD_Rev2.Protocol_tests
{
    class TEST_PD_PROT_ALL_2_Soft_Reset_and_Hard_Reset : USBPD_2_TestCase
    {
        /// <summary>
        /// Test condition of the PD mode currently being graded. Validate sets it at the start of
        /// each loop pass, and Validation_FW_Implemented_Config and ValidateNonCableUUTresponse
        /// read it, so those helpers only see the right condition when called from inside that
        /// loop.
        /// </summary>
        private PDM_TestConditions currentTestCondition;
        #region Constructor
        public override SupportedPDMode m_SupportedPDVersion { get; set; }
        public TEST_PD_PROT_ALL_2_Soft_Reset_and_Hard_Reset(TestCaseHelper.TestCaseDetails objtstCaseDetails, USBPDConfigHelper tstrUtil, PDValidationHelper valHelper)
            : base(objtstCaseDetails, tstrUtil, valHelper)
        {
            // The PD version is fixed to PD3_0 here. The firmware-implementation flag is copied
            // from the host, and it later chooses the Configure path, decides whether PreVal runs,
            // and decides whether Validate grades any mode at all.
            m_SupportedPDVersion = SupportedPDMode.PD3_0;
            IsFWImple = AppFrameWork.FWAppObj.FWHost.PDMCurrentTestFWImpl;
        }
        #endregion Constructor

        #region Configure
        /// <summary>
        /// This function executes all the operations during the Configure phase
        /// </summary>
        /// <returns>returns on configure function success</returns>
        public override bool Configure()
        {
            // Starts as false so that an exception thrown before any assignment makes Configure
            // report failure.
            bool bRetVal = false;

            try
            {
                // On the firmware path bRetVal is set to true before base.Configure runs. This
                // path therefore returns true whatever base.Configure returns, and also when it
                // throws, because the catch keeps the value already set.
                if (IsFWImple)
                {
                    bRetVal = true;
                    base.Configure();
                }
                else
                {
                    // For a cable device, base.Configure runs twice: first with VCONN at 5V and
                    // the new message group, then again with VCONN switched off. Only the result
                    // of the second call is returned. MessageGroup_AfterPDC stays set to the same
                    // group for both calls.
                    if (ModuleHelper.DUTType == USBPDDeviceType.CBL)
                    {
                        m_ObjConfHelp.dVconn_Volt = VconnVoltage.V5V;
                        ConstructAfterPDCMessageGroup();
                        TesterFields_Validation objTstrValidation1 = new TesterFields_Validation(0, 0, 0);
                        // The tester-field validation is updated before base.Configure in both
                        // non-firmware branches, so the base configuration sees these values.
                        m_ObjPD2Helper.UpdateTesterField_BU_Validation(objTstrValidation1);
                        bRetVal = base.Configure();
                        m_ObjConfHelp.dVconn_Volt = VconnVoltage.OFF;
                        bRetVal = base.Configure();

                    }
                    else
                    {
                        // Non-cable devices get the message group built and the configuration
                        // applied once, with the VCONN setting left as it is.
                        ConstructAfterPDCMessageGroup();
                        TesterFields_Validation objTstrValidation = new TesterFields_Validation(0, 0, 0);
                        m_ObjPD2Helper.UpdateTesterField_BU_Validation(objTstrValidation);
                        bRetVal = base.Configure();
                    }

                }
            }
            catch (Exception ex)
            {
                // Exceptions are logged, not rethrown. The method then returns whatever bRetVal
                // last held.
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
            return bRetVal;
        }

        /// <summary>
        /// Function constructs MessageGroup to be send after PingPong protocol group
        /// </summary>
        public override bool ConstructAfterPDCMessageGroup()
        {
            // Most messages in this group follow one pattern. A call on m_objPDCtrl writes a
            // command into m_databuffer_PDC, then AddRange copies the buffer into that message's
            // MsgHdrPld. Each copy must come straight after its own call, because MsgHdrPld takes
            // whatever the buffer holds at that moment. EachMsgConfig sets the configuration type
            // of the whole group.
            FwMsgGrp fwPDCMsgGroup = new FwMsgGrp();
            //Configtype EachMsgConfig
            fwPDCMsgGroup.cfgType = FwMsgCfgType.EachMsgConfig;

            //First Message
            m_ObjConfHelp.m_objPDCtrl.IsTesterCommEn = false;
            // Tester communication is switched off while the buffer is being filled, and switched
            // back on only when the finished group is stored at the end of this method. This first
            // message, a VCONN swap sent on SOP with a TxTimer of 5, is added for every device
            // type.
            FwMsgCfg txPDMessage = new FwMsgCfg(false, true, SOP_TYPE.SOP);
            txPDMessage.TxTimer = 5;
            m_ObjConfHelp.m_objPDCtrl.SendVCONNSwap(VCONN_SWAP_ENUM.SS, false, false);
            txPDMessage.MsgHdrPld.AddRange(m_ObjConfHelp.m_objPDCtrl.m_databuffer_PDC);
            fwPDCMsgGroup.msgList.Add(txPDMessage);

            //Second Message
            if (ModuleHelper.DUTType == USBPDDeviceType.CBL)
            {
                // Cable branch: the messages that follow address SOP' instead of SOP. This first
                // one carries the command that turns off SOP' GoodCRC, with a TxTimer of 500.
                FwMsgCfg txDiscoverIdPdMessage = new FwMsgCfg(false, false, SOP_TYPE.SOPP);
                m_ObjConfHelp.m_objPDCtrl.Disable_SOP_Specific_GoodCRC(SOP_TYPE.SOPP, false);
                txDiscoverIdPdMessage.TxTimer = 500;
                txDiscoverIdPdMessage.MsgHdrPld.AddRange(m_ObjConfHelp.m_objPDCtrl.m_databuffer_PDC);
                fwPDCMsgGroup.msgList.Add(txDiscoverIdPdMessage);

                // VCONN-discharge command on SOP' with both the transmit and receive-expect timers
                // set to 2.
                FwMsgCfg 
                    txVconnDischarge = new FwMsgCfg(false, false, SOP_TYPE.SOPP);
                txVconnDischarge.TxTimer = 2;
                txVconnDischarge.RxExpTimer = 2;
                m_ObjConfHelp.m_objPDCtrl.SetControllerConfiguration(ControllerConfigEnum.VCONN_DISCHARGE_EN);


                txVconnDischarge.MsgHdrPld.AddRange(m_ObjConfHelp.m_objPDCtrl.m_databuffer_PDC);
                fwPDCMsgGroup.msgList.Add(txVconnDischarge);

                //Third Message
                FwMsgCfg txSrcCapPktMes = new FwMsgCfg(false, true, SOP_TYPE.SOP);
                // Both SVID count arguments come from the helper's SVID_Info list, so the sink VDM
                // configuration follows however many SVIDs that list holds.
                m_ObjConfHelp.m_objPDCtrl.ConfigureSink_VDMPackets(true, false, false, false, false, false, false, false, m_ObjPD2Helper.SVID_Info.Count, m_ObjPD2Helper.SVID_Info.Count);
                txSrcCapPktMes.MsgHdrPld.AddRange(m_ObjConfHelp.m_objPDCtrl.m_databuffer_PDC);
                fwPDCMsgGroup.msgList.Add(txSrcCapPktMes);

                // This message is built by hand: the header and payload are written directly and
                // do not come from m_databuffer_PDC. The numeric header and payload values are
                // passed through unchanged.
                FwMsgCfg txDiscoverIdPdMessage1 = new FwMsgCfg(true, true, SOP_TYPE.SOPP, false);
                txDiscoverIdPdMessage1.UpdateHeader(4175, 1, 1, false);
                txDiscoverIdPdMessage1.UpdatePayload(new List<uint>{ 0xFF008001 });
                fwPDCMsgGroup.msgList.Add(txDiscoverIdPdMessage1);
                // These three objects were already added above. The list stores references, so the
                // group repeats the same configurations, and any later change to one of these
                // objects would change both of its entries. Assigning a new object to
                // txDiscoverIdPdMessage afterwards leaves the earlier entries untouched.
                fwPDCMsgGroup.msgList.Add(txDiscoverIdPdMessage);
                fwPDCMsgGroup.msgList.Add(txVconnDischarge);
                fwPDCMsgGroup.msgList.Add(txDiscoverIdPdMessage1);

                txDiscoverIdPdMessage = new FwMsgCfg(false, false, SOP_TYPE.SOPP);
                txDiscoverIdPdMessage.TxTimer = 500;

                // The GoodCRC-disable command is issued for SOP_DBG with the flag set to true, and
                // the message carrying it is sent on SOP'.
                m_ObjConfHelp.m_objPDCtrl.Disable_SOP_Specific_GoodCRC(SOP_TYPE.SOP_DBG, true);

                txDiscoverIdPdMessage.MsgHdrPld.AddRange(m_ObjConfHelp.m_objPDCtrl.m_databuffer_PDC);
                fwPDCMsgGroup.msgList.Add(txDiscoverIdPdMessage);

                // Last message of the cable branch. It carries the
                // RESET_ALLGCRCDLY_DISABLE_TESTFEATURE controller configuration with a TxTimer of
                // 500.
                FwMsgCfg txRstAllGcrcDlyDisable = new FwMsgCfg(false, false, SOP_TYPE.SOPP);

                txRstAllGcrcDlyDisable.TxTimer = 500;
                m_ObjConfHelp.m_objPDCtrl.SetControllerConfiguration(ControllerConfigEnum.RESET_ALLGCRCDLY_DISABLE_TESTFEATURE);//for turning off testfeature of 1 command
                
                txRstAllGcrcDlyDisable.MsgHdrPld.AddRange(m_ObjConfHelp.m_objPDCtrl.m_databuffer_PDC);
                fwPDCMsgGroup.msgList.Add(txRstAllGcrcDlyDisable);


            }
            else if (ModuleHelper.DUTType == USBPDDeviceType.BOTH ||
                ModuleHelper.DUTType == USBPDDeviceType.SINK || ModuleHelper.DUTType == USBPDDeviceType.SRC || ModuleHelper.DUTType == USBPDDeviceType.None || ModuleHelper.DUTType == USBPDDeviceType.AUTO)
            {

                // Non-cable branch, covering BOTH, SINK, SRC, None and AUTO; any other device type
                // gets only the VCONN swap message. Here the GoodCRC-disable command targets SOP,
                // with a longer TxTimer of 2000.
                FwMsgCfg txDiscoverIdPdMessage = new FwMsgCfg(false, false, SOP_TYPE.SOP);
                txDiscoverIdPdMessage.TxTimer = 2000;
                m_ObjConfHelp.m_objPDCtrl.Disable_SOP_Specific_GoodCRC(SOP_TYPE.SOP, false);
                txDiscoverIdPdMessage.MsgHdrPld.AddRange(m_ObjConfHelp.m_objPDCtrl.m_databuffer_PDC);
                fwPDCMsgGroup.msgList.Add(txDiscoverIdPdMessage);

                FwMsgCfg
                    txVconnDischarge = new FwMsgCfg(false, false, SOP_TYPE.SOP);
                txVconnDischarge.TxTimer = 2;
                txVconnDischarge.RxExpTimer = 2;
                m_ObjConfHelp.m_objPDCtrl.SetControllerConfiguration(ControllerConfigEnum.VCONN_DISCHARGE_EN);


                txVconnDischarge.MsgHdrPld.AddRange(m_ObjConfHelp.m_objPDCtrl.m_databuffer_PDC);
                fwPDCMsgGroup.msgList.Add(txVconnDischarge);


                // A Discover_ID header is built through UpdateHeader with the message type, and no
                // payload is set here. Both timers are 2, matching the discharge messages around
                // it.
                FwMsgCfg txDiscoverIdPdMessage1 = new FwMsgCfg(true, true, SOP_TYPE.SOP, false);
                txDiscoverIdPdMessage1.TxTimer = 2;
                txDiscoverIdPdMessage1.RxExpTimer = 2;
                txDiscoverIdPdMessage1.UpdateHeader(MsgType.Discover_ID, 2, 0, false);
                fwPDCMsgGroup.msgList.Add(txDiscoverIdPdMessage1);
                // The GoodCRC-disable message is added again by reference, so the tester repeats
                // it between the two Discover_ID sends.
                fwPDCMsgGroup.msgList.Add(txDiscoverIdPdMessage);
                FwMsgCfg txVconnDischarge1 = new FwMsgCfg(false, false, SOP_TYPE.SOP);
                txVconnDischarge1.TxTimer = 2;
                txVconnDischarge1.RxExpTimer = 2;
                // The second discharge uses SINK_SVDM_ACK_VCONN_DISCHARGE_EN, not the plain
                // VCONN_DISCHARGE_EN used by the first one.
                m_ObjConfHelp.m_objPDCtrl.SetControllerConfiguration(ControllerConfigEnum.SINK_SVDM_ACK_VCONN_DISCHARGE_EN);


                txVconnDischarge1.MsgHdrPld.AddRange(m_ObjConfHelp.m_objPDCtrl.m_databuffer_PDC);
                fwPDCMsgGroup.msgList.Add(txVconnDischarge1);

                fwPDCMsgGroup.msgList.Add(txDiscoverIdPdMessage1);

                //DISABLING GOOD CRC ON FW
                 txDiscoverIdPdMessage = new FwMsgCfg(false, false, SOP_TYPE.SOP);
                txDiscoverIdPdMessage.TxTimer = 500;

                m_ObjConfHelp.m_objPDCtrl.Disable_SOP_Specific_GoodCRC(SOP_TYPE.SOP_DBG, true);

                txDiscoverIdPdMessage.MsgHdrPld.AddRange(m_ObjConfHelp.m_objPDCtrl.m_databuffer_PDC);
                fwPDCMsgGroup.msgList.Add(txDiscoverIdPdMessage);

                //disable RST_ALL_GCRC_DELAY_DIABLE

                FwMsgCfg txRstAllGcrcDlyDisable = new FwMsgCfg(false, false, SOP_TYPE.SOP);

                txRstAllGcrcDlyDisable.TxTimer = 500;
                m_ObjConfHelp.m_objPDCtrl.SetControllerConfiguration(ControllerConfigEnum.RESET_ALLGCRCDLY_DISABLE_TESTFEATURE);//for turning off testfeature of 1 command


                txRstAllGcrcDlyDisable.MsgHdrPld.AddRange(m_ObjConfHelp.m_objPDCtrl.m_databuffer_PDC);
                fwPDCMsgGroup.msgList.Add(txRstAllGcrcDlyDisable);



                // Only the non-cable branch ends with this extra message. Its buffer comes from
                // ResetAllGcrcDelay_DisbleFeature and it uses a TxTimer of 2000.
                txDiscoverIdPdMessage = new FwMsgCfg(false, false, SOP_TYPE.SOP);
                txDiscoverIdPdMessage.TxTimer = 2000;

                m_ObjConfHelp.m_objPDCtrl.ResetAllGcrcDelay_DisbleFeature();

                txDiscoverIdPdMessage.MsgHdrPld.AddRange(m_ObjConfHelp.m_objPDCtrl.m_databuffer_PDC);
                fwPDCMsgGroup.msgList.Add(txDiscoverIdPdMessage);







            }
            // The group is published on the shared config helper, and base.Configure reads it from
            // there. Tester communication is then re-enabled, and the method returns true whenever
            // it gets this far.
            m_ObjConfHelp.MessageGroup_AfterPDC = fwPDCMsgGroup;
            m_ObjConfHelp.m_objPDCtrl.IsTesterCommEn = true;
            return true;
        }
        #endregion

        #region Validate
        public override PDTestResult Validate()
        {
            // PreVal registers the step IDs for each mode, and it runs only on the firmware path
            // and before base.Validate.
            if (IsFWImple)
                PreVal();
            base.Validate();
            PDTestResult result = new PDTestResult("soft reset and hard reset", "");
            // When Check_PC_CP_Assertion returns true, the result is returned at once and no
            // per-mode checks run.
            if (m_ObjPD2Helper.Check_PC_CP_Assertion(result))
                return result;

            try
            {
                // The retry-CC jam check is ignored for the whole run. Cable devices additionally
                // ignore corrupted-message checks for Soft Reset sequences involving Hard_Reset
                // and DISCOVER_ID.
                ComValIgnMod ignoreIfManyRetryCCAtSoftReset1 = new ComValIgnMod(CommonValTypeEn.CheckRetryCC_Jam);
                m_ObjPD2Helper.IgnoreList.Add(ignoreIfManyRetryCCAtSoftReset1);
                if (ModuleHelper.DUTType == USBPDDeviceType.CBL)
                {
                    ComValIgnMod ignoreIfManyCCRstAtSoftReset1 = new ComValIgnMod(-1, false, CommonValTypeEn.PdMsgCorruptAny, true, null, false, AMSName.SoftReset, MsgType.Hard_Reset, VDM_CMD.DISCOVER_ID, VDM_CMD_Type.RESERVED);
                    m_ObjPD2Helper.IgnoreList.Add(ignoreIfManyCCRstAtSoftReset1);
                    List<PDOEnum> reqPdoList = new List<PDOEnum> { PDOEnum.FixedSupplyPdo };
                }

                // The AMS list and the message list both come from Port A. Each mode's start and
                // stop indices below select its own slice of these shared lists.
                List<AtomicMessageSequence> amsList = m_ObjConfHelp.StrmServ.GetAMSList_PortA;
                var totalPdModeDetails = m_ObjPD2Helper.m_SupportedPDModes_Details.DictPDModeIndex;

                int iStAmsList = 0;
                int iSPAmsList = 0;
                PD_Spec_Revision m_PDSpec = PD_Spec_Revision.PD30;

                string strCheckVersion = "Retransmission Check PD2 Mode";
                string strCheckVersionRev = "Retransmission Check PD3 Mode";

                List<PDMessage> msgList = new List<PDMessage>();

                // The loop index is passed both to DictPDModeIndex's indexer and to GetAMSStSpInd,
                // so the mode entries are expected under indices 0 through Count-1.
                for (int i = 0; i < totalPdModeDetails.Count; i++)
                {
                    PDTestResult ObjTestResult = new PDTestResult(strCheckVersion, "");
                    PDTestResult ObjTestResultRev = new PDTestResult(strCheckVersionRev, "");

                    iStAmsList = -1;
                    m_PDSpec = totalPdModeDetails[i].rev;

                    iSPAmsList = -1;
                    // These out parameters give mode i's range within the AMS list.
                    // GetAssertionPacketStSpInd does the same for the packet list.
                    m_ObjPD2Helper.m_SupportedPDModes_Details.GetAMSStSpInd(i, out iStAmsList, out iSPAmsList, amsList);

                    msgList = m_ObjConfHelp.StrmServ.ObjCClinestreamer_PortA.TotalmsgList;
                    int stPktId = 0;
                    int spPktId = 0;
                    m_ObjPD2Helper.m_SupportedPDModes_Details.GetAssertionPacketStSpInd(i, out stPktId, out spPktId, msgList);

                    // The shared test condition must be set before
                    // Validation_FW_Implemented_Config runs, because that method and
                    // ValidateNonCableUUTresponse read it.
                    currentTestCondition = totalPdModeDetails[i].TestCondition;

                    CurrentIterationDetails curIter = new CurrentIterationDetails(msgList, stPktId, spPktId,
                        amsList, iStAmsList, iSPAmsList);

                    // Modes are graded only on the firmware path; otherwise the loop just gathers
                    // indices. A PD20 mode fills the PD2-named result and any other revision fills
                    // the PD3-named one. In both cases the name is then replaced with the mode's
                    // test condition name.
                    if (IsFWImple)
                    {
                        if (m_PDSpec == PD_Spec_Revision.PD20)
                        {
                            ObjTestResult.TestName = totalPdModeDetails[i].TestConditionName;
                            ObjTestResult = Validation_FW_Implemented_Config(curIter, result, m_PDSpec, ObjTestResult, objBringUp, i);
                            result.AddTest(ObjTestResult);
                        }
                        else
                        {
                            ObjTestResultRev.TestName = totalPdModeDetails[i].TestConditionName;
                            ObjTestResultRev = Validation_FW_Implemented_Config(curIter, result, m_PDSpec, ObjTestResultRev, objBringUp, i);
                            result.AddTest(ObjTestResultRev);
                        }
                    }

                }
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
            return result;
        }
        /// <summary>
        /// Grades one PD mode. It looks for the first soft-reset sequence (check ID 0x1) and the
        /// second (check ID 0xB), then for the request sequence that follows each one, searching
        /// from that soft reset up to the end of the mode. Both requests are graded only when both
        /// soft resets are found. If either soft reset is missing, the mode adds no checks. If a
        /// request is missing, the caller's main result is marked Incomplete.
        /// </summary>
        PDTestResult Validation_FW_Implemented_Config(CurrentIterationDetails objCurrentIterationData, PDTestResult mainTestResult, PD_Spec_Revision rev, PDTestResult ObjTestResult, Bring_Up_Procedures objBringUp, int pdModeIndex)
        {
            try
            {
                int iStAmsList = objCurrentIterationData.iStAmsList;
                int iSPAmsList = objCurrentIterationData.iSPAmsList;
                List<PDMessage> msgList = objCurrentIterationData.msgList;
                // If ExecuteOnTestCondition is true, Get_Sink_Cap sequences are graded through
                // ValidateNonCableUUTresponse. If it is false, SOP' Discover_ID sequences are
                // graded through ValidateCableUUTresp.
                if (m_ObjPD2Helper.ExecuteOnTestCondition(currentTestCondition))
                {
                    int checkId = 0x1;
                    int cmdIndex = 0;
                    int ams_type_index = 0;
                    AtomicMessageSequence curAms = m_ObjPD2Helper.FindAMSForCheckID(ObjTestResult, checkId, objCurrentIterationData, out cmdIndex,
                         out ams_type_index, AMSName.SoftReset);
                    if (curAms != null)
                    {
                        GetDesiredAMS_Param stpIndex = new GetDesiredAMS_Param(curAms.AmsIndex, iSPAmsList, AMSName.Get_Sink_Cap);
                        AtomicMessageSequence getSinkCapFirstAms1 = m_ObjPD2Helper.GetDesiredAMS(stpIndex);

                        // The check ID is reused for the second soft reset. The cmdIndex and
                        // ams_type_index out values are not read.
                        checkId = 0xB;
                        curAms = m_ObjPD2Helper.FindAMSForCheckID(ObjTestResult, checkId, objCurrentIterationData, out cmdIndex,
                         out ams_type_index, AMSName.SoftReset);
                        if (curAms != null)
                        {
                            stpIndex = new GetDesiredAMS_Param(curAms.AmsIndex, iSPAmsList, AMSName.Get_Sink_Cap);
                            AtomicMessageSequence getSinkCapFirstAms2 = m_ObjPD2Helper.GetDesiredAMS(stpIndex);

                            // The first request is graded before the second, and the second is
                            // graded only when the first exists.
                            if (getSinkCapFirstAms1 != null)
                            {

                                ValidateNonCableUUTresponse(ObjTestResult, true, rev, objCurrentIterationData, objBringUp, getSinkCapFirstAms1, pdModeIndex);
                                if (getSinkCapFirstAms2 != null)
                                {
                                    ValidateNonCableUUTresponse(ObjTestResult, false, rev, objCurrentIterationData, objBringUp, getSinkCapFirstAms2, pdModeIndex);
                                }
                                else
                                {
                                    mainTestResult.UpdateTestResult(TestResult.Incomplete);
                                    mainTestResult.UpdateTestDesc("Tester failed to initiate Get_Sink_Cap message");
                                }
                            }
                            else
                            {
                                mainTestResult.UpdateTestResult(TestResult.Incomplete);
                                mainTestResult.UpdateTestDesc("Tester failed to initiate Get_Sink_Cap message");
                            }
                        }
                        else
                        {
                            // no second soft reset so nothing to worry
                        }
                    }
                    else
                    {
                        // this condition does not even start with soft reset.
                    }
                }
                else
                {
                    int checkId = 0x1;
                    int cmdIndex = 0;
                    int ams_type_index = 0;
                    AtomicMessageSequence curAms = m_ObjPD2Helper.FindAMSForCheckID(ObjTestResult, checkId, objCurrentIterationData, out cmdIndex,
                         out ams_type_index, AMSName.SoftReset);

                    if (curAms != null)
                    {
                        //Initiating source caps  
                        GetDesiredAMS_Param stpIndex = new GetDesiredAMS_Param(curAms.AmsIndex, iSPAmsList, AMSName.Discover_ID, SOP_TYPE.SOPP);
                        // The Discover_ID search is limited to SOP' and runs from the first soft
                        // reset up to the end of the mode range.
                        AtomicMessageSequence getDiscoverIdFirstAms1 = m_ObjPD2Helper.GetDesiredAMS(stpIndex);
                        checkId = 0xB;
                        cmdIndex = 0;
                        curAms = m_ObjPD2Helper.FindAMSForCheckID(ObjTestResult, checkId, objCurrentIterationData, out cmdIndex,
                         out ams_type_index, AMSName.SoftReset);

                        if (curAms != null)
                        {
                            stpIndex = new GetDesiredAMS_Param(curAms.AmsIndex, iSPAmsList, AMSName.Discover_ID, SOP_TYPE.SOPP);
                            AtomicMessageSequence getDiscoverIdFirstAms2 = m_ObjPD2Helper.GetDesiredAMS(stpIndex);

                            if (getDiscoverIdFirstAms1 != null)
                            {

                                ValidateCableUUTresp(ObjTestResult, true, objCurrentIterationData, getDiscoverIdFirstAms1);

                                if (getDiscoverIdFirstAms2 != null)
                                {
                                    ValidateCableUUTresp(ObjTestResult, false, objCurrentIterationData, getDiscoverIdFirstAms2);

                                }
                                else
                                {
                                    mainTestResult.UpdateTestResult(TestResult.Incomplete);
                                    mainTestResult.UpdateTestDesc("Tester failed to initiate Discover ID message");
                                }

                            }
                            else
                            {
                                mainTestResult.UpdateTestResult(TestResult.Incomplete);
                                mainTestResult.UpdateTestDesc("Tester failed to initiate Discover ID message");
                            }
                        }

                    }
                    else
                    {
                        // this condition does not even start with soft reset
                    }
                }

            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
            // Runs even after a logged exception, so the returned result always has its assertions
            // sorted.
            objCurrentIterationData.SortAssertion(ObjTestResult.TestList);
            return ObjTestResult;
        }

        /// <summary>
        /// Registers step ID "2,6" under every mode key in the supported-modes dictionary.
        /// Exceptions are logged and do not stop Validate.
        /// </summary>
        public void PreVal()
        {
            try
            {
                foreach (var item in m_ObjPD2Helper.m_SupportedPDModes_Details.DictPDModeIndex)
                {
                    objPDMTestStepMetaData.pdmTestStepConditions.Add(item.Key, new PDMStepID("2,6"));
                }
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
        }

        /// <summary>
        /// validation for non-cable UUT
        /// </summary>
        void ValidateNonCableUUTresponse(PDTestResult result, bool bIsFirstGetsnkcap, PD_Spec_Revision rev, CurrentIterationDetails objCurrentIterationDetails, Bring_Up_Procedures objBringUp, AtomicMessageSequence seqGetSNKCap, int pdModeIndex)
        {
            try
            {
                List<PDMessage> msgList = objCurrentIterationDetails.msgList;
                // Checks 2 and 3 belong to the first Get_Sink_Cap; the second Get_Sink_Cap uses 12
                // and 13 instead.
                string strCheckID1 = "2";
                string strCheckID2 = "3";

                if (!bIsFirstGetsnkcap)
                {
                    strCheckID1 = "12";
                    strCheckID2 = "13";
                }
                PDTestResult ObjSinkTestResult = new PDTestResult("GetSinkCap response Sink UUT", $"TEST.PD.PROT.ALL.2#{strCheckID1}");
                PDTestResult ObjSourceTestResult = new PDTestResult("GetSinkCap response Source UUT", $"TEST.PD.PROT.ALL.2#{strCheckID2}");

                // Element 0 of the Get_Sink_Cap sequence gives the global index of the request.
                // That index is looked up in the stream's total list, and a null there means the
                // tester never sent the request.
                int seqGetSNKCap_firstPktIndex = seqGetSNKCap.ExpAMS.AmsElement[0].ObtainedPDMsgIndex;
                PDMessage pd_getsnkcap = m_ObjConfHelp.StrmServ.ObjCClinestreamer_PortA.GetMessageFromTotallist(seqGetSNKCap_firstPktIndex);

                if (pd_getsnkcap != null)
                {
                    ValidateMsgSeq IsExp = new ValidateMsgSeq(MsgType.GET_SINK_CAP, true, 0, SOP_TYPE.SOP, seqGetSNKCap_firstPktIndex, MsgTypeSec.REQUEST);
                    // The search for the response starts one packet after the request.
                    PDMessage respsourcemsg = m_ObjPD2Helper.objHelper.GetPDMsgResponseFromList(msgList, pd_getsnkcap.ActualGlobalIndex + 1, IsExp, out _);

                    if (respsourcemsg != null)
                    {
                        // If the match is not a RESPONSE, the next entry of msgList is taken. That
                        // entry is found by position ActualGlobalIndex + 1, so list positions are
                        // assumed to equal global indices. When that position is past the end, the
                        // non-response message is kept.
                        if (respsourcemsg.m_MsgCategory != MsgCatagory.RESPONSE)
                        {
                            int pktindex = respsourcemsg.ActualGlobalIndex + 1;
                            if (pktindex < msgList.Count)
                            {
                                respsourcemsg = msgList[pktindex];
                            }
                        }
                    }

                    if (respsourcemsg != null)
                    {
                        // Both results start as Pass, and each branch below re-grades only one of
                        // them. ExecuteSnkCondition decides which one gets graded.
                        ObjSinkTestResult.UpdateTestResult(TestResult.Pass);
                        ObjSourceTestResult.UpdateTestResult(TestResult.Pass);
                        bool sinkResultPass = false;
                        // The retry count comes from PD 3.0 limits unless the mode is PD20.
                        // ValidateMessageRetransmit_As_5_15_18 uses it later to pick the expected
                        // count and the timer.
                        int retryCount = PDSpecLimits.nRetryCount_3_0;
                        if (rev == PD_Spec_Revision.PD20)
                            retryCount = PDSpecLimits.nRetryCount_2_0;

                        // Sink condition: the response must be SINK_CAP. The source result is left
                        // at Pass.
                        if (m_ObjPD2Helper.ExecuteSnkCondition(currentTestCondition))
                        {
                            if (respsourcemsg.msgType != MsgType.SINK_CAP)
                            {
                                ObjSinkTestResult.UpdateTestResult(TestResult.Fail);
                                ObjSinkTestResult.UpdateTestDesc($"UUT failed to send Sink Capabilities at protocol index#{respsourcemsg.ActualGlobalIndex}");
                            }
                            else
                            {
                                ObjSinkTestResult.UpdateTestResult(TestResult.Pass);
                                ObjSinkTestResult.UpdateTestDesc($"UUT sent {MsgType.SINK_CAP.DeclaredName()} " + $"at protocol index#{respsourcemsg.ActualGlobalIndex}");

                                sinkResultPass = true;
                            }
                        }
                        else
                        {
                            // Non-sink condition: the sink result stays Pass. Any SINK_CAP, REJECT
                            // or NOT_SUPP response sets sinkResultPass, even when the checks below
                            // fail the source result because the type does not suit this device.
                            if (respsourcemsg.msgType == MsgType.SINK_CAP
                                || respsourcemsg.msgType == MsgType.REJECT || respsourcemsg.msgType == MsgType.NOT_SUPP)
                            {
                                sinkResultPass = true;

                                // SINK, AUTO and None devices must answer with SINK_CAP. For
                                // example, a SINK device that replies REJECT fails the source
                                // check, but sinkResultPass is still true, so the soft-reset
                                // checks still run.
                                if (ModuleHelper.DUTType == USBPDDeviceType.AUTO ||
                                    ModuleHelper.DUTType == USBPDDeviceType.SINK ||
                                    ModuleHelper.DUTType == USBPDDeviceType.None)
                                {
                                    if (respsourcemsg.msgType == MsgType.SINK_CAP)
                                    {
                                        ObjSourceTestResult.UpdateTestResult(TestResult.Pass);
                                        ObjSourceTestResult.UpdateTestDesc($"UUT is a {ModuleHelper.DUTType.DeclaredName()} and sent {respsourcemsg.msgType.DeclaredName()} " +
                                            $"at the protocol index {respsourcemsg.ActualGlobalIndex}");
                                        sinkResultPass = true;
                                    }
                                    else
                                    {
                                        ObjSourceTestResult.UpdateTestResult(TestResult.Fail);
                                        ObjSourceTestResult.UpdateTestDesc($"[FAIL] UUT is a {ModuleHelper.DUTType.DeclaredName()} and it sent {respsourcemsg.msgType.DeclaredName()} " +
                                            $"at the protocol index {respsourcemsg.ActualGlobalIndex}");
                                    }

                                }
                                else
                                {
                                    // Other device types, such as SRC and BOTH, must answer with
                                    // REJECT under PD20 and with NOT_SUPP under any other
                                    // revision. For example, a PD30 source that replies REJECT
                                    // fails here.
                                    if (rev == PD_Spec_Revision.PD20)
                                    {
                                        if (respsourcemsg.msgType == MsgType.REJECT)
                                        {
                                            ObjSourceTestResult.UpdateTestResult(TestResult.Pass);
                                            ObjSourceTestResult.UpdateTestDesc($"UUT is a {ModuleHelper.DUTType.DeclaredName()} and it sent {respsourcemsg.msgType.DeclaredName()} " +
                                                 $"at the protocol index {respsourcemsg.ActualGlobalIndex}");
                                            sinkResultPass = true;
                                        }
                                        else
                                        {
                                            ObjSourceTestResult.UpdateTestResult(TestResult.Fail);
                                            ObjSourceTestResult.UpdateTestDesc($"[FAIL] UUT is a {ModuleHelper.DUTType.DeclaredName()} and it sent {respsourcemsg.msgType.DeclaredName()} " +
                                                 $"at the protocol index {respsourcemsg.ActualGlobalIndex}");
                                        }
                                    }
                                    else
                                    {
                                        if (respsourcemsg.msgType == MsgType.NOT_SUPP)
                                        {
                                            ObjSourceTestResult.UpdateTestResult(TestResult.Pass);
                                            ObjSourceTestResult.UpdateTestDesc($"UUT is a {ModuleHelper.DUTType.DeclaredName()} and it sent {respsourcemsg.msgType.DeclaredName()} " +
                                                 $"at the protocol index {respsourcemsg.ActualGlobalIndex}");
                                            sinkResultPass = true;
                                        }
                                        else
                                        {
                                            ObjSourceTestResult.UpdateTestResult(TestResult.Fail);
                                            ObjSourceTestResult.UpdateTestDesc($"[FAIL] UUT is a {ModuleHelper.DUTType.DeclaredName()} and it sent {respsourcemsg.msgType.DeclaredName()} " +
                                                 $"at the protocol index {respsourcemsg.ActualGlobalIndex}");
                                        }
                                    }
                                 
                                }
                            }
                            else
                            {
                                ObjSourceTestResult.UpdateTestResult(TestResult.Fail);
                                ObjSourceTestResult.UpdateTestDesc("UUT initiated " + respsourcemsg.msgType.DeclaredName() + " for Get_Sink_Capability message" +
                                    " at protocol index " + respsourcemsg.ActualGlobalIndex.ToString());
                            }
                        }


                        // The sink result is passed as the result that ValidateUUTSoftReset fails
                        // when no expected response was seen. sinkResultPass decides whether the
                        // soft-reset checks run at all.
                        ValidateUUTSoftReset(result, ObjSinkTestResult, objCurrentIterationDetails, pd_getsnkcap, respsourcemsg, sinkResultPass, retryCount, objBringUp, seqGetSNKCap,bIsFirstGetsnkcap, pdModeIndex);

                    }
                    else
                    {
                        // No response at all fails both checks. The description is written on the
                        // sink result only.
                        ObjSinkTestResult.UpdateTestResult(TestResult.Fail);
                        ObjSourceTestResult.UpdateTestResult(TestResult.Fail);
                        ObjSinkTestResult.UpdateTestDesc($"UUT failed to respond for Get_Sink_Capability message at protocol index {pd_getsnkcap.ActualGlobalIndex}");
                    }
                    result.AddTest(ObjSinkTestResult);
                    result.AddTest(ObjSourceTestResult);
                }
                else
                {
                    // A missing request marks the caller's per-mode result Incomplete, and neither
                    // check is added.
                    result.UpdateTestResult(TestResult.Incomplete);
                    result.UpdateTestDesc("Tester failed to initiate Get_Sink_Capability message");
                }
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
        }
        /// <summary>
        /// Validation on the UUT - This verifies if DUT does the SoftReset(expected) or HardReset(Not Expected). - SINKUUT validationcondition
        /// </summary>
        void ValidateUUTSoftReset(PDTestResult result,PDTestResult st2_12corruptedGcrc, CurrentIterationDetails objCurrentIterationDetails, PDMessage pd_getSinkCap, PDMessage respMsg,
            bool IsRespExp, int retryCount, Bring_Up_Procedures objBringUp, AtomicMessageSequence seqGetSNKCap,bool bIsFirstGetsnkcap, int pdModeIndex)
        {
            try
            {
                List<PDMessage> msgList = objCurrentIterationDetails.msgList;

                // Check IDs are remapped in two steps. Unless the tester role is DFP_AND_UFP, or
                // it is SINK with the Sink_Standart bring-up, 7 and 8 become 9 and 10. After that,
                // the second Get_Sink_Cap turns 5 into 15 and the soft-reset check into 17. For
                // example, a second pass with a source tester reports 15, 17 and 10.
                string strCheckID1_5 = "5";
                string strCheckID1_7 = "7";
                string strCheckID1_8 = "8";

                if (m_ObjPD2Helper.m_SupportedPDModes_Details.DictPDModeIndex[pdModeIndex].TstPwrRle != SelvaDex.TesterPowerRole.DFP_AND_UFP)
                {
                    if (m_ObjPD2Helper.m_SupportedPDModes_Details.DictPDModeIndex[pdModeIndex].TstPwrRle == SelvaDex.TesterPowerRole.SINK && 
                        m_ObjPD2Helper.m_SupportedPDModes_Details.DictPDModeIndex[pdModeIndex].BuProc == BringUpProcedure.Sink_Standart)
                    {

                    }
                    else
                    {
                        strCheckID1_7 = "9";
                        strCheckID1_8 = "10";
                    }



                }
                
                if (!bIsFirstGetsnkcap)
                {
                    strCheckID1_5 = "15";
                    strCheckID1_7 = "17";
                }

                PDTestResult ObjSinkTestReTrans = new PDTestResult("UUT retransmit check", $"TEST.PD.PROT.ALL.2#{strCheckID1_5}");

                PDTestResult ObjSinkTestSoftReset = new PDTestResult("SoftReset from UUT", $"TEST.PD.PROT.ALL.2#{strCheckID1_7}");

                PDTestResult ObjSinkTestResp = new PDTestResult("UUT Response check", $"TEST.PD.PROT.ALL.2#{strCheckID1_8}");
                
                // Checks 18 and 19 keep fixed IDs. They are added only on the path where the soft
                // reset gets no GoodCRC.
                PDTestResult ObjSinkTestResp18 = new PDTestResult("UUT retransmit check", "TEST.PD.PROT.ALL.2#18");
                PDTestResult ObjSinkTestResp19 = new PDTestResult("UUT Hard Reset message check", "TEST.PD.PROT.ALL.2#19");


                // Element 1 is the response in the Get_Sink_Cap sequence. The soft-reset checks
                // run only when no GoodCRC index was recorded for it (-1); any recorded index
                // marks the result Incomplete.
                int iGoodCrcIndex = seqGetSNKCap.ExpAMS.AmsElement[1].GoodCRCInd;
                if (iGoodCrcIndex == -1)
                {
                    if (IsRespExp)
                    {


                        //Update the test results
                        objCurrentIterationDetails.UpdateEachTestResult(TestResult.Pass, ObjSinkTestReTrans, ObjSinkTestSoftReset, ObjSinkTestResp, ObjSinkTestResp18, ObjSinkTestResp19);

                        //Validating the check 5
                        ValidateMessageRetransmit_As_5_15_18(result, ObjSinkTestReTrans, respMsg, seqGetSNKCap, 1, objCurrentIterationDetails, retryCount);

                        //Validating check 7
                        GetDesiredAMS_Param getStSpId = new GetDesiredAMS_Param(seqGetSNKCap.AmsIndex, objCurrentIterationDetails.iSPAmsList, AMSName.Soft_Reset);
                        // Looks for the Soft_Reset sequence that strictly follows the Get_Sink_Cap
                        // sequence. Its GlobalStIndex gives the packet that must be the Soft_Reset
                        // message.
                        AtomicMessageSequence softResetAms = m_ObjPD2Helper.GetDesiredAMS(getStSpId, amsStatus: AMSStatus.STRICT_InOrder);
                        int firstPktIndex = softResetAms.GlobalStIndex;
                        PDMessage pdSoftReset = m_ObjConfHelp.StrmServ.ObjCClinestreamer_PortA.GetMessageFromTotallist(firstPktIndex);
                        if (pdSoftReset != null)
                        {
                            if (pdSoftReset.msgType != MsgType.SOFT_RESET)
                            {
                                ObjSinkTestSoftReset.UpdateTestResult(TestResult.Fail);
                                ObjSinkTestSoftReset.UpdateTestDesc($"{OriginType.Tester.DeclaredName()} failed to send {MsgType.SOFT_RESET.DeclaredName()} message");
                            }
                            else
                            {

                                // Finds the last UUT RESPONSE before the soft reset. The list
                                // position returned is then used as a total-list index. A position
                                // of 0, or -1 when nothing matches, skips the timing and later
                                // checks.
                                int pktIndex1 = objCurrentIterationDetails.msgList.FindLastIndex(x => x.ActualGlobalIndex < softResetAms.ExpAMS.AmsElement[0].FirstObtainedPDMsgIndex
                                && !x.IsTesterMsg && x.m_MsgCategory == MsgCatagory.RESPONSE);
                                if (pktIndex1 > 0)
                                {

                                    PDMessage respMsg1 = m_ObjConfHelp.StrmServ.ObjCClinestreamer_PortA.GetMessageFromTotallist(pktIndex1);

                                    // Start and stop times are in seconds and are scaled to
                                    // milliseconds. For example, a response ending at 0.5002 and a
                                    // soft reset starting at 0.5012 give 1.0 ms. That is inside
                                    // the window, whose lower bound is 0.9 ms.
                                    double tSoftReset = (pdSoftReset.dStartTime - respMsg1.dStopTime) * (1000);

                                    //ValidationMismatchSendTime_1 modification as per the software test specification document
                                    //TEST.PD.PROT.ALL.2 - #7 Soft_Reset
                                    if (tSoftReset >= 0.9 && tSoftReset <= 1.1 + PDSpecLimits.tSoftReset_Max)
                                    {
                                        // If the soft reset was acknowledged with a GoodCRC, the
                                        // accept and source-capabilities checks follow. If not,
                                        // the soft-reset retransmission and the hard reset are
                                        // graded instead.
                                        int softResetGoodcrcPktIndex = softResetAms.ExpAMS.AmsElement[0].GoodCRCInd;

                                        PDMessage pdsoftResetGoodcrcMsg = m_ObjConfHelp.StrmServ.ObjCClinestreamer_PortA.GetMessageFromTotallist(softResetGoodcrcPktIndex);
                                        if (pdsoftResetGoodcrcMsg != null)
                                        {

                                            if (bIsFirstGetsnkcap)
                                            {
                                                // CRC-error checks are ignored at the soft reset's
                                                // index, and only for the first Get_Sink_Cap.
                                                ComValIgnMod ignoreCRC = new ComValIgnMod(softResetAms.ExpAMS.AmsElement[0].FirstObtainedPDMsgIndex, true,
                                                           CommonValTypeEn.CheckCRCErrorStampIndex);
                                                m_ObjPD2Helper.IgnoreList.Add(ignoreCRC);

                                                if (pdsoftResetGoodcrcMsg.msgType == MsgType.GOODCRC && pdsoftResetGoodcrcMsg.IsTesterMsg)
                                                {

                                                    // Element 1 of the soft-reset sequence must be an
                                                    // ACCEPT sent by the tester before the source
                                                    // capabilities are graded. Otherwise the result is
                                                    // marked Incomplete.
                                                    int pktIndexActMsgSrcCapReq = softResetAms.ExpAMS.AmsElement[1].ObtainedPDMsgIndex;

                                                    PDMessage pdNwActMsgSrcCapReq = m_ObjConfHelp.StrmServ.ObjCClinestreamer_PortA.GetMessageFromTotallist(pktIndexActMsgSrcCapReq);
                                                    if (pdNwActMsgSrcCapReq != null && pdNwActMsgSrcCapReq.IsTesterMsg && pdNwActMsgSrcCapReq.msgType == MsgType.ACCEPT)
                                                    {

                                                        // the validation rule for softreset differs based on DUT type
                                                        bool IngnoreTime = true;
                                                        // Sets the tester-origin flag expected on the
                                                        // SRC_CAP. For SINK, AUTO and None devices it is
                                                        // false when the tester role is DFP_AND_UFP or the
                                                        // bring-up is Sink_Standart, and true otherwise. SRC
                                                        // devices expect false and BOTH devices expect true.
                                                        if (ModuleHelper.DUTType == USBPDDeviceType.SINK || ModuleHelper.DUTType == USBPDDeviceType.AUTO
                                                            || ModuleHelper.DUTType == USBPDDeviceType.None)
                                                        {
                                                            if (m_ObjPD2Helper.m_SupportedPDModes_Details.DictPDModeIndex[pdModeIndex].TstPwrRle == TesterPowerRole.DFP_AND_UFP 
                                                                || m_ObjPD2Helper.m_SupportedPDModes_Details.DictPDModeIndex[pdModeIndex].BuProc == BringUpProcedure.Sink_Standart)
                                                            {
                                                                IngnoreTime = false;
                                                            }

                                                            ValidateSoftResetResponse(softResetAms, ObjSinkTestResp, IngnoreTime);
                                                        }
                                                        else if (ModuleHelper.DUTType == USBPDDeviceType.SRC)
                                                        {
                                                            ValidateSoftResetResponse(softResetAms, ObjSinkTestResp, false);
                                                        }
                                                        else if (ModuleHelper.DUTType == USBPDDeviceType.BOTH)
                                                        {
                                                            ValidateSoftResetResponse(softResetAms, ObjSinkTestResp, true);
                                                        }
                                                    }
                                                    else
                                                    {
                                                        result.UpdateTestResult(TestResult.Incomplete);
                                                        result.UpdateTestDesc($"{OriginType.UUT.DeclaredName()} failed to send {MsgType.ACCEPT.DeclaredName()} at protocol index : {pdSoftReset.ActualGlobalIndex}");
                                                    }
                                                }
                                                else
                                                {
                                                    ObjSinkTestSoftReset.UpdateTestResult(TestResult.Fail);
                                                    ObjSinkTestSoftReset.UpdateTestDesc($"{OriginType.UUT.DeclaredName()} failed to respond with {MsgType.GOODCRC.DeclaredName()} for {pdSoftReset.msgType.DeclaredName()} at packet index : {pdSoftReset.ActualGlobalIndex}");
                                                }
                                                result.AddTest(ObjSinkTestResp);
                                            }
                                            else
                                            {
                                        
                                                // On the second Get_Sink_Cap, an acknowledged soft
                                                // reset marks the result Incomplete, and the
                                                // response check is not added.
                                                if (pdsoftResetGoodcrcMsg.msgType == MsgType.GOODCRC && pdsoftResetGoodcrcMsg.IsTesterMsg)
                                                {
                                                    result.UpdateTestResult(TestResult.Incomplete);
                                                    result.UpdateTestDesc($"{OriginType.UUT.DeclaredName()} sent {pdsoftResetGoodcrcMsg.msgType.DeclaredName()} at protocol index: {pdsoftResetGoodcrcMsg.ActualGlobalIndex}");
                                                }
                                            }


                                        }
                                        else
                                        {
                                            // The soft reset is element 0 of its sequence, and the
                                            // retransmission helper adds check 18 to the result
                                            // itself.
                                            ValidateMessageRetransmit_As_5_15_18(result, ObjSinkTestResp18, pdSoftReset,
                                                softResetAms, 0, objCurrentIterationDetails, retryCount);

                                            // Searches strictly after the soft-reset sequence for
                                            // a Hard_Reset with SOP type CABLE_CABLE_PRIME. The
                                            // optional, one-of-list and message-valid flags are
                                            // all false.
                                            GetDesiredAMS_Param getStSpInd = new GetDesiredAMS_Param(softResetAms.AmsIndex, objCurrentIterationDetails.iSPAmsList, AMSName.Hard_Reset, SOP_TYPE.CABLE_CABLE_PRIME,
                                                bIsOptional: false, bIsOneOfList: false, bIsMessageValid: false);

                                            AtomicMessageSequence hardResetAms = m_ObjPD2Helper.GetDesiredAMS(getStSpInd, amsStatus: AMSStatus.STRICT_InOrder);

                                            if (hardResetAms != null)
                                            {

                                                int pktIndex = hardResetAms.ExpAMS.AmsElement[0].FirstObtainedPDMsgIndex;
                                                ComValIgnMod ignCheck_III = new ComValIgnMod(pktIndex, false, CommonValTypeEn.CheckCRCErrorStampIndex, false, null, false, AMSName.SoftReset, MsgType.HARD_RESET);
                                                m_ObjPD2Helper.IgnoreList.Add(ignCheck_III);

                                                // The interval for check 19 is measured from the
                                                // last SOFT_RESET before the hard reset, not from
                                                // the response.
                                                PDMessage softReset = objCurrentIterationDetails.msgList.FindLast(x => x.msgType == MsgType.SOFT_RESET && x.ActualGlobalIndex < pktIndex);

                                                ValidateMsgSeq IsExp_IV = new ValidateMsgSeq(MsgType.HARD_RESET, false, 0, SOP_TYPE.SOP, 0, MsgTypeSec.REQUEST);
                                                // The presence check writes its own outcome into
                                                // check 19. Timing is validated only when the hard
                                                // reset is present.
                                                bool b_hardReset_IV = m_ObjPD2Helper.IsAMSElementPresentCheck(hardResetAms, 0, ObjSinkTestResp19, IsExp_IV, out PDMessage receiveHardReset_III);
                                                double tMin_II = 0;
                                                if (b_hardReset_IV)
                                                {
                                                    double softresptInterval_ms = (receiveHardReset_III.dStartTime - softReset.dStopTime);

                                                    // The allowed window runs from 0 to tHardReset plus
                                                    // 1.1.
                                                    m_ObjPD2Helper.ValidateTimeDiff(ObjSinkTestResp19, tMin_II, PDSpecLimits.tHardReset + 1.1, softresptInterval_ms, true, MsgType.HARD_RESET.DeclaredName(), true);
                                                }
                                            }
                                            else
                                            {
                                                ObjSinkTestResp19.UpdateTestResult(TestResult.Fail);
                                                ObjSinkTestResp19.UpdateTestDesc($"{OriginType.Tester.DeclaredName()} failed to send {MsgType.HARD_RESET.DeclaredName()} at protocol index: {pdSoftReset.ActualGlobalIndex}");
                                            }

                                            result.AddTest(ObjSinkTestResp19);

                                        }

                                    }
                                    else
                                    {
                                        // The failure text repeats the window used above, from 0.9
                                        // to 1.1 plus tSoftReset_Max, together with the measured
                                        // gap.
                                        ObjSinkTestSoftReset.UpdateTestResult(TestResult.Fail);
                                        ObjSinkTestSoftReset.UpdateTestDesc($"{OriginType.Tester.DeclaredName()} failed to send {pdSoftReset.msgType.DeclaredName()} within the Time Interval" +
                                            $" [tReceive min - (tReceive max + tSoftReset max)] Expected: [{0.9}ms - {1.1 + PDSpecLimits.tSoftReset_Max}ms], " +
                                            $"Obtained : {tSoftReset.ToString("0.####")}ms at protocol index {firstPktIndex}");
                                    }
                                }
                            }
                            result.AddTest(ObjSinkTestSoftReset);
                        }
                        else
                        {
                            ObjSinkTestSoftReset.UpdateTestResult(TestResult.Fail);
                            ObjSinkTestSoftReset.UpdateTestDesc($"{OriginType.Tester.DeclaredName()} failed to send {MsgType.SOFT_RESET.DeclaredName()} message");
                        }
                    }
                    else
                    {
                        // When the response did not count as expected, only the result passed in
                        // as st2_12corruptedGcrc is failed, and no soft-reset check runs.
                        st2_12corruptedGcrc.UpdateTestResult(TestResult.Fail);
                        st2_12corruptedGcrc.UpdateTestDesc($"{OriginType.Tester.DeclaredName()} failed to respond with expected message for {MsgType.GET_SINK_CAP.DeclaredName()} " +
                            $"message at protocol index {pd_getSinkCap.ActualGlobalIndex}");

                    
                    }

                }
                else
                {
                    // A GoodCRC recorded for the response makes this pass Incomplete. Its packet
                    // index comes from element 1's obtained index.
                    result.UpdateTestResult(TestResult.Incomplete);
                    result.UpdateTestDesc($"{OriginType.UUT.DeclaredName()} sent {MsgType.GOODCRC.DeclaredName()} at protocol index : {seqGetSNKCap.ExpAMS.AmsElement[1].ObtainedPDMsgIndex}");
                }
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
        }

        /// <summary>
        /// Checks on the Message retransmit
        /// </summary>
        /// <param name="result">General result list</param>
        /// <param name="asrt5_15_18">The check Result</param>
        /// <param name="responseMsg">The message packet that needs to be retransmitted</param>
        /// <param name="initAms">The AMS sequence that is being validated</param>
        /// <param name="amsElementIndex">The Ams Element that we are to validate</param>
        /// <param name="objCurrentIterationDetails">The cureent pdm mode details</param>
        /// <param name="retryCount">The total retry count 2.0 compliance</param>
        void ValidateMessageRetransmit_As_5_15_18(PDTestResult result, PDTestResult asrt5_15_18, PDMessage responseMsg,
            AtomicMessageSequence initAms, int amsElementIndex, CurrentIterationDetails objCurrentIterationDetails,
            int retryCount)
        {
            try
            {
                // Counts the UUT RESPONSE messages of the same type whose global index is above
                // the element's first obtained index and at or below its last obtained index.
                // These are the retries of that message.
                AMSElement amsElement = initAms.ExpAMS.AmsElement[amsElementIndex];

                List<PDMessage> retriedRespMsg = objCurrentIterationDetails.msgList.FindAll(x =>
               x.ActualGlobalIndex > amsElement.FirstObtainedPDMsgIndex && x.ActualGlobalIndex <= amsElement.ObtainedPDMsgIndex
               && x.m_MsgCategory == MsgCatagory.RESPONSE && x.msgType == responseMsg.msgType && !x.IsTesterMsg);

                int msgID = responseMsg.msgID;
                PDMessage respMsg = responseMsg;
                double rtryPrdMaxVal = 0;

                // The retry-period limit is chosen by comparing the retry count with the PD 3.0
                // count; any other count uses the 2.0 consumer retry timer.
                if (retryCount == PDSpecLimits.nRetryCount_3_0)
                {
                    rtryPrdMaxVal = PDSpecLimits.tCRCReceive + PDSpecLimits.tReceive_Max; //0.975 + 0.32
                }
                else
                    rtryPrdMaxVal = PDSpecLimits.tRetryConsumer_2_0 + PDSpecLimits.tReceive_Max; //0.855 + 0.32

                // The number of retries must equal retryCount exactly. For example, with a
                // retryCount of 2 and three retries found, this check is skipped and the GoodCRC
                // branch below decides the result.
                if (retriedRespMsg.Count == retryCount)
                {
                    asrt5_15_18.UpdateTestResult(TestResult.Pass);
                    asrt5_15_18.UpdateTestDesc($"{OriginType.Tester.DeclaredName()} retransmitted the {responseMsg.msgType.DeclaredName()} message {retryCount} times at the protocol index {responseMsg.ActualGlobalIndex}.");

                    // Each retry must keep the original message ID and must start more than 0 ms
                    // and at most the limit after the previous transmission ended. respMsg moves
                    // forward so that gaps are measured between neighbouring retries. The first
                    // gap that fails stops the loop.
                    foreach (PDMessage pkt in retriedRespMsg)
                    {
                        if (pkt.msgID == msgID)
                        {
                            double t_val = (pkt.dStartTime - respMsg.dStopTime) * (1000);
                            if (t_val > 0 && t_val <= rtryPrdMaxVal)
                            {
                                respMsg = pkt;
                            }
                            else
                            {
                                asrt5_15_18.UpdateTestResult(TestResult.Fail);
                                asrt5_15_18.UpdateTestDesc($"{OriginType.Tester.DeclaredName()} failed to follow the CRCReceiveTimer at the protocol index {pkt.ActualGlobalIndex}." +
                                    $"Obtained:[{t_val.ToString()}ms]");
                                break;
                            }
                        }
                        else
                        {
                            asrt5_15_18.UpdateTestResult(TestResult.Fail);
                            asrt5_15_18.UpdateTestDesc($"{OriginType.Tester.DeclaredName()} failed to retransmit the message with the same messageID at the protocol index {pkt.ActualGlobalIndex}");
                            break;
                        }
                    }
                }
                else
                {
                    // With the wrong retry count, the result fails if no GoodCRC response is
                    // verified for the message. If one is verified, the result is Incomplete.
                    int indVal = 0;
                    bool resVal = false;
                    PDMessage gdcrcMsgNext = PDStateMachine.VerifyGoodCRCresponse(objCurrentIterationDetails.msgList, responseMsg.msgType, responseMsg.ActualGlobalIndex, false,
                        out indVal, out resVal);
                    if (!resVal)
                    {
                        asrt5_15_18.UpdateTestResult(TestResult.Fail);
                        asrt5_15_18.UpdateTestDesc($"{OriginType.Tester.DeclaredName()} failed to retransmit {responseMsg.msgType.DeclaredName()} for {retryCount} times at protocol index {responseMsg.ActualGlobalIndex}.");

                    }
                    else
                    {
                        asrt5_15_18.UpdateTestResult(TestResult.Incomplete);
                        asrt5_15_18.UpdateTestDesc($"{OriginType.UUT.DeclaredName()} sent {MsgType.GOODCRC.DeclaredName()} for {responseMsg.msgType.DeclaredName()} at the protocol index {responseMsg.ActualGlobalIndex}");
                    }
                }

                // CRC-error checks are ignored from the response up to the packet before the next
                // sequence starts. If there is no later sequence, the range ends retryCount
                // packets after the response. For example, with the response at 40 and the next
                // sequence at 46, indices 40 to 45 are ignored; with no next sequence and a
                // retryCount of 2, indices 40 to 42 are ignored.
                AtomicMessageSequence nextAms = objCurrentIterationDetails.amsList.GetNextAMS(responseMsg.ActualGlobalIndex);

                int nextAmsFirstPktIndex = nextAms != null ? nextAms.ExpAMS.AmsElement[0].FirstObtainedPDMsgIndex : -1;

                int maxLimit = ((nextAmsFirstPktIndex > responseMsg.ActualGlobalIndex) ? nextAmsFirstPktIndex - 1 : responseMsg.ActualGlobalIndex + retryCount);


                for (int indx = responseMsg.ActualGlobalIndex; indx <= maxLimit; indx++)
                {
                    ComValIgnMod ignCheckRetran = new ComValIgnMod(indx, false, CommonValTypeEn.CheckCRCErrorStampIndex);
                    m_ObjPD2Helper.IgnoreList.Add(ignCheckRetran);
                }

                result.AddTest(asrt5_15_18);
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
        }

        /// <summary>
        /// Grades the source capabilities after a soft reset. Element 2 of the sequence must exist,
        /// and element 3 must be an SRC_CAP whose tester-origin flag equals isTstrMsg. If element 2
        /// is missing, the result keeps whatever value it already had.
        /// </summary>
        void ValidateSoftResetResponse(AtomicMessageSequence softResetAms, PDTestResult ObjTestsourcesCapCheck, bool isTstrMsg)
        {
            try
            {
                int pktIndexActMsgSrcCapReq = softResetAms.ExpAMS.AmsElement[2].ObtainedPDMsgIndex;

                PDMessage pdNwActMsgSrcCapReq = m_ObjConfHelp.StrmServ.ObjCClinestreamer_PortA.GetMessageFromTotallist(pktIndexActMsgSrcCapReq);
                if (pdNwActMsgSrcCapReq != null)
                {
                    int pktIndexPic1 = softResetAms.ExpAMS.AmsElement[3].ObtainedPDMsgIndex;

                    PDMessage pdNwPic1 = m_ObjConfHelp.StrmServ.ObjCClinestreamer_PortA.GetMessageFromTotallist(pktIndexPic1);
                    if (pdNwPic1 != null)
                    {
                        if (pdNwPic1.msgType == MsgType.SRC_CAP && pdNwPic1.IsTesterMsg == isTstrMsg)
                        {

                            ObjTestsourcesCapCheck.UpdateTestResult(TestResult.Pass);
                            ObjTestsourcesCapCheck.UpdateTestDesc($"{OriginType.Tester.DeclaredName()} sent {pdNwPic1.msgType.DeclaredName()} message at protocol index : {pdNwPic1.ActualGlobalIndex}");
                        }
                        else
                        {
                            ObjTestsourcesCapCheck.UpdateTestResult(TestResult.Fail);
                            ObjTestsourcesCapCheck.UpdateTestDesc($"{OriginType.Tester.DeclaredName()} failed to send the {pdNwPic1.msgType.DeclaredName()} PD Message");
                        }


                    }
                    else
                    {
                        ObjTestsourcesCapCheck.UpdateTestResult(TestResult.Fail);
                        ObjTestsourcesCapCheck.UpdateTestDesc($"{OriginType.Tester.DeclaredName()} failed to initiate {MsgType.SRC_CAP.DeclaredName()} message after {pdNwActMsgSrcCapReq.msgType.DeclaredName()} at protocol index : {pdNwActMsgSrcCapReq.ActualGlobalIndex}");
                    }
                }

            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
        }
        /// <summary>
        /// Grades the cable's answer to one Discover_ID. A single ACK passes, and a repeated ACK
        /// fails the retransmission check. The next sequence after the Discover_ID must begin with
        /// a soft or hard reset, and after the first Discover_ID that reset must come at least 35
        /// ms after the ACK. Any reset seen after the second Discover_ID fails the soft-reset
        /// check.
        /// </summary>
        void ValidateCableUUTresp(PDTestResult result, bool bIsFirstDiscId, CurrentIterationDetails objCurrentIterationData, AtomicMessageSequence seqDiscId)
        {
            try
            {
                // The first Discover_ID reports checks 1, 4 and 6, and the second reports 11, 14
                // and 16.
                string strCheckID1 = "1";
                string strCheckID2 = "4";
                string strCheckID3 = "6";

                if (!bIsFirstDiscId)
                {
                    strCheckID1 = "11";
                    strCheckID2 = "14";
                    strCheckID3 = "16";
                }
                PDTestResult ObjTestDiscIdResult1 = new PDTestResult("Discover ID response check", $"TEST.PD.PROT.ALL.2#{strCheckID1}");
                PDTestResult ObjTestDiscIdResult2 = new PDTestResult("UUT Retransmission check", $"TEST.PD.PROT.ALL.2#{strCheckID2}");
                PDTestResult ObjTestSoftResetResult3 = new PDTestResult("Soft Reset check", $"TEST.PD.PROT.ALL.2#{strCheckID3}");

                // All three results start as Pass, so any branch that leaves one untouched reports
                // Pass.
                objCurrentIterationData.UpdateEachTestResult(TestResult.Pass, ObjTestDiscIdResult1, ObjTestDiscIdResult2, ObjTestSoftResetResult3);

                int pktIndexMsgVdmIdReq = seqDiscId.ExpAMS.AmsElement[0].ObtainedPDMsgIndex;

                // The request is read through the msgList indexer using element 0's obtained
                // index, so that index is treated as a list position.
                PDMessage pdNwMsgVdmIdReq = objCurrentIterationData.msgList[pktIndexMsgVdmIdReq];
                if (pdNwMsgVdmIdReq != null)
                {
                    ValidateMsgSeq IsExp = new ValidateMsgSeq(VDM_CMD.DISCOVER_ID, true, 0, SOP_TYPE.SOPP);
                    PDMessage respMessage = m_ObjPD2Helper.objHelper.GetPDMsgResponseFromList(objCurrentIterationData.msgList, pdNwMsgVdmIdReq.ActualGlobalIndex + 1, IsExp, out _);

                    if (respMessage != null)
                    {
                        // Only a RESPONDER_ACK passes. Any other command type fails check 1, and
                        // the failure text names that type.
                        if (respMessage.vdmCmdType == VDM_CMD_Type.RESPONDER_ACK)
                        {
                            ObjTestDiscIdResult1.UpdateTestResult(TestResult.Pass);

                            ValidateMsgSeq IsExp2 = new ValidateMsgSeq(VDM_CMD.DISCOVER_ID, VDM_CMD_Type.RESPONDER_ACK,false, 0, SOP_TYPE.SOPP, respMessage.ActualGlobalIndex, MsgType.DATA);
                            // The search for a repeated ACK starts two packets after the first
                            // ACK, with no peer response expected.
                            PDMessage respMessage1 = m_ObjPD2Helper.GetPDMsgResponseFromList(objCurrentIterationData.msgList, respMessage.ActualGlobalIndex + 2, IsExp2, out int indexRc1, 
                                IsPeerResponseExp: false);

                            // An index of -1 is the expected case. Any other index marks the
                            // result Incomplete and names that index as a GoodCRC sent by the
                            // tester.
                            if (indexRc1 == -1)
                            {

                                if (respMessage1 != null)
                                {
                                    if (respMessage1.vdmCmd == VDM_CMD.DISCOVER_ID && respMessage1.vdmCmdType == VDM_CMD_Type.RESPONDER_ACK)
                                    {
                                        ObjTestDiscIdResult2.UpdateTestResult(TestResult.Fail);
                                        ObjTestDiscIdResult2.UpdateTestDesc($"DUT retransmitted {VDM_CMD.DISCOVER_ID.DeclaredName()} ACK message at protocol index : {respMessage1.ActualGlobalIndex}");
                                    }
                                    else
                                    {
                                        // When no repeated ACK is found, the first packet of the
                                        // next sequence is inspected. A soft reset and a hard
                                        // reset are both accepted there.
                                        int nextAmsIndex = objCurrentIterationData.GetNextAMSIndex(seqDiscId.AmsIndex);
                                        if (nextAmsIndex != -1)
                                        {
                                            AtomicMessageSequence nextAms = objCurrentIterationData.amsList[nextAmsIndex];
                                            int firstPktIndexSoftreset = nextAms.ExpAMS.AmsElement[0].FirstObtainedPDMsgIndex; //ATC 1.5.6-9
                                            PDMessage pdMsg_SoftReset = m_ObjConfHelp.StrmServ.ObjCClinestreamer_PortA.GetMessageFromTotallist(firstPktIndexSoftreset);
                                            if (pdMsg_SoftReset.msgType == MsgType.SOFT_RESET || pdMsg_SoftReset.msgType == MsgType.HARD_RESET)
                                            {
                                                // CRC-error checks at the reset packet are ignored
                                                // for both the HARD_RESET and the SOFT_RESET
                                                // variants.
                                                ComValIgnMod ignCheck_II = new ComValIgnMod(pdMsg_SoftReset.ActualGlobalIndex, false, CommonValTypeEn.CheckCRCErrorStampIndex, false, null, false, AMSName.SoftReset, MsgType.HARD_RESET);
                                                m_ObjPD2Helper.IgnoreList.Add(ignCheck_II);

                                                ignCheck_II = new ComValIgnMod(pdMsg_SoftReset.ActualGlobalIndex, false, CommonValTypeEn.CheckCRCErrorStampIndex, false, null, false, AMSName.SoftReset, MsgType.SOFT_RESET);
                                                m_ObjPD2Helper.IgnoreList.Add(ignCheck_II);

                                                if (bIsFirstDiscId)
                                                {
                                                    // For example, an ACK ending at 1.000 s and a reset
                                                    // starting at 1.030 s give 30 ms. That is under 35,
                                                    // so check 6 fails.
                                                    double tPe = (pdMsg_SoftReset.dStartTime - respMessage.dStopTime) * (1000);
                                                    double atcVal = 35; //ATC 1.5.8
                                                    if (tPe < atcVal)
                                                    {
                                                        ObjTestSoftResetResult3.UpdateTestResult(TestResult.Fail);
                                                        ObjTestSoftResetResult3.UpdateTestDesc($"DUT sent {pdMsg_SoftReset.msgType.DeclaredName()} within {atcVal}ms");
                                                    }
                                                    else
                                                    {
                                                        ObjTestSoftResetResult3.UpdateTestDesc($"DUT sent {pdMsg_SoftReset.msgType.DeclaredName()} message after {atcVal}ms");
                                                    }
                                                }
                                                else
                                                {
                                                    // After the second Discover_ID, any soft or hard
                                                    // reset found at this point fails check 16.
                                                    ObjTestSoftResetResult3.UpdateTestResult(TestResult.Fail);
                                                    ObjTestSoftResetResult3.UpdateTestDesc($"DUT sent {pdMsg_SoftReset.msgType.DeclaredName()} at protocol index : {pdMsg_SoftReset.ActualGlobalIndex}");
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                            else
                            {
                                result.UpdateTestResult(TestResult.Incomplete);
                                result.UpdateTestDesc($"Tester sent {MsgType.GOODCRC.DeclaredName()} at protocol index : {indexRc1}");
                            }
                        }
                        else
                        {
                            ObjTestDiscIdResult1.UpdateTestResult(TestResult.Fail);
                            ObjTestDiscIdResult1.UpdateTestDesc($"UUT responded with {respMessage.vdmCmdType.DeclaredName()} message at protocol index {pdNwMsgVdmIdReq.ActualGlobalIndex}");
                        }
                    }
                    else
                    {
                        ObjTestDiscIdResult1.UpdateTestResult(TestResult.Fail);
                        ObjTestDiscIdResult1.UpdateTestDesc($"UUT failed to respond for {VDM_CMD.DISCOVER_ID.DeclaredName()} message");
                    }

                }
                else
                {
                    result.UpdateTestResult(TestResult.Incomplete);
                    result.UpdateTestDesc($"Tester failed to initiate {VDM_CMD.DISCOVER_ID.DeclaredName()} message");
                    result.UpdateTestResult(TestResult.Incomplete);
                }

                // All three results are added whichever branch ran, including the branch where the
                // request was missing.
                result.AddTest(ObjTestDiscIdResult1);
                result.AddTest(ObjTestDiscIdResult2);
                result.AddTest(ObjTestSoftResetResult3);
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
        }
        #endregion
    }
}
