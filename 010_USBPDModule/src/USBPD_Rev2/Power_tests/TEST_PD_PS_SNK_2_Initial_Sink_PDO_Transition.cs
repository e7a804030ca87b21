/*
 * Tests a device under test (UUT) that can act as a sink: the tester sends PS_RDY and a PR_Swap,
 * then a Request for each voltage transition built from the VIF source PDOs, and finally an
 * assertion packet, all in the after-connection message group. Configure builds that group through
 * ConstructAfterPDCMessageGroup, GetPDOReqConfigure and Send_All_Request, and keeps the transition
 * list in PDOTransList. Validate takes the capture and, for each PD mode entry, stores that
 * entry's packet regions in objCurrentIterationDetail before calling ValidatePDOTransition.
 * ValidatePDOTransition grades the UUT's PR_Swap response, then vSafe5V and tNewSrc around the
 * UUT's PS_RDY, then the Accept, tPSTransition, VBUS levels and slew for each tester Request. Only
 * DRP, UFP and the third sink type listed in the DUT checks are graded; any other DUT type is
 * marked NotApplicable.
 */
using AppFrameWork;
using SelvaDex;
using System;
using System.Collections.Generic;
using TestCaseHelper;
using BeltaRex;
using System.Linq;
using NorveVo.AMS_validation;
using NorveVo;

namespace USB_PDModule.USBPD_Rev2.Power_tests
{
    /// <summary>
    /// Initial Sink PDO Transition
    /// </summary>
    class TEST_PD_PS_SNK_2_Initial_Sink_PDO_Transition : USBPD_2_TestCase
    {
        /// <summary>
        /// Ordered power profiles the tester steps through. GetPDOReqConfigure fills it while the
        /// messages are built, and Validate refills it for each revision through
        /// GetPDOReq_FWConfig. ValidatePDOTransition and GetVStepVoltage then index it alongside
        /// the captured Requests, so its order has to match the order the Requests were sent in.
        /// </summary>
        private List<PowerProfile> PDOTransList;

        /// <summary>
        /// Built in the constructor from the config and PD helpers. It supplies the transition
        /// list, the source-capability check, the vSrcNew limits and the VBUS window checks used
        /// during validation.
        /// </summary>
        private PowerHelper objPowerHelper = null;

        /// <summary>
        /// Captured message list, assertion region and AMS region for the revision currently being
        /// validated. It is null until Validate reaches its firmware branch. ValidatePDOTransition
        /// and GetVStepVoltage read it, so they must run only after Validate has set it for the
        /// current iteration.
        /// </summary>
        private CurrentIterationDetails objCurrentIterationDetail = null;

        public override SupportedPDMode m_SupportedPDVersion { get; set; }

        #region  TEST CASE METHODS
        /// <summary>
        /// Starts with the combined PD 2.0/3.0 mode. Configure may switch this mode between passes,
        /// and GetPDOReqConfigure reads it to decide which PDO types are kept.
        /// </summary>
        public TEST_PD_PS_SNK_2_Initial_Sink_PDO_Transition(TestCaseDetails objtstCaseDetails, USBPDConfigHelper tstrUtil, PDValidationHelper valHelper)
            : base(objtstCaseDetails, tstrUtil, valHelper)
        {
            m_SupportedPDVersion = SupportedPDMode.PD_r_2_0_3_0;
            PDOTransList = new List<PowerProfile>();
            objPowerHelper = new PowerHelper(m_ObjConfHelp, m_ObjPD2Helper);
            // Read once from the host at construction. The value decides whether Configure builds
            // message groups itself and whether Validate grades anything at all.
            IsFWImple = AppFrameWork.FWAppObj.FWHost.PDMCurrentTestFWImpl;

        }
        /// <summary>
        /// Sets this test's PR_Swap response before the base pre-configuration runs, then sets the
        /// streamer sub-sampling ratio afterwards. Returns the base result, or false if any step
        /// throws; the exception is logged.
        /// </summary>
        public override bool PreConfigure()
        {
            bool bValue = false;
            try
            {
                // Assigned before base.PreConfigure so that the base step runs with this response
                // already in place.
                m_ObjConfHelp.m_PR_Swap_Resp = PR_SWAP_ENUM.Reject2;
                bValue = base.PreConfigure();
                // The ratio is set after the base call, so the value chosen here is the one that
                // stays in effect rather than one the base step sets.
                m_ObjConfHelp.m_Stmr_Requisites.SubSamplingRatio = (int)ModuleHelper.SetSamplingRatio(6,false,100);
            }
            catch (Exception e)
            {

                PDValidationHelper.LogExceptionIntoDebugLogger(e);
            }
            return bValue;
        }

        /// <summary>
        /// Constructs the PS_RDY, PR_Swap, request and assertion messages sent after PD connection
        /// </summary>
        /// <returns></returns>
        public override bool ConstructAfterPDCMessageGroup()
        {
            // Returns the result of base.Configure at the end. Any exception thrown earlier is
            // logged and leaves the result false.
            bool bRes = false;
            try
            {
                // Every message below is appended to this shared group in the order it is built:
                // PS_RDY, then PR_Swap, then the Requests, then the assertion. That order is the
                // order in which the packets are queued.
                FwMsgGrp AfterPDCMsgGroup = m_ObjConfHelp.MessageGroup_AfterPDC;
                FwMsgCfg FwPSRdymsgsCfg = new FwMsgCfg(false, false, SOP_TYPE.SOP, true);


                #region PS_RDY

                // Each controller call fills m_databuffer_PDC, and the line after it copies those
                // bytes into the message. Each configure call therefore has to stay directly in
                // front of its AddRange.
                m_ObjConfHelp.m_objPDCtrl.Config_PS_RDY(PS_RDY_Type.PSRdyToTxBuffer, true, true, 700u, true, true);
                FwPSRdymsgsCfg.MsgHdrPld.AddRange(m_ObjConfHelp.m_objPDCtrl.m_databuffer_PDC);
                AfterPDCMsgGroup.msgList.Add(FwPSRdymsgsCfg);
                #endregion


                #region PR_Swap
                FwMsgCfg PRSwapmsgsCfg = new FwMsgCfg(false, false, SOP_TYPE.SOP, true);
                // Builds a PR_Swap that the tester itself initiates. Validate later looks for the
                // UUT's reply to this message.
                m_ObjConfHelp.m_objPDCtrl.SendPRSwap(PR_SWAP_ENUM.InitiateTransmission, false,false);
                PRSwapmsgsCfg.MsgHdrPld.AddRange(m_ObjConfHelp.m_objPDCtrl.m_databuffer_PDC);
                AfterPDCMsgGroup.msgList.Add(PRSwapmsgsCfg);

                #endregion

                #region send_request
                // Appends the Request messages to MessageGroup_AfterPDC through Send_All_Request.
                // They land between the PR_Swap and the assertion.
                GetPDOReqConfigure();
                #endregion

                #region Assertion
                FwMsgCfg FwAssertionmsgsCfg = new FwMsgCfg(false, false, SOP_TYPE.SOP, true);
                // The 1000 timer value is passed to the assertion message, and the assertion is
                // queued after all the Requests.
                FwAssertionmsgsCfg.TxTimer = 1000u;
                // Fills m_databuffer_PDC with the assertion packet, which the next line copies.
                // Validate uses assertion packets to find the start and stop of each region of
                // interest.
                m_ObjConfHelp.m_objPDCtrl.InsertAssertionMessageListTimestamp(1,1);
                FwAssertionmsgsCfg.MsgHdrPld.AddRange(m_ObjConfHelp.m_objPDCtrl.m_databuffer_PDC);
                AfterPDCMsgGroup.msgList.Add(FwAssertionmsgsCfg);
                #endregion


                // The dual-role power flag is set to 1 only for these three DUT types. For any
                // other type it keeps whatever value it already had when the tester field is
                // built.
                if ((ModuleHelper.DUTType == USBPDDeviceType.DRP) || (ModuleHelper.DUTType == USBPDDeviceType.UFP) || ModuleHelper.DUTType == USBPDDeviceType.Parade_PD_Sink)
                {
                    m_ObjConfHelp.m_iDualRolePower = 1;

                }
                // The dual-role power flag is passed as the middle argument; the other two
                // arguments are 0.
                TesterFields_Validation objTesterFields_Validation = new TesterFields_Validation(0, m_ObjConfHelp.m_iDualRolePower, 0);
                m_ObjPD2Helper.UpdateTesterField_BU_Validation(objTesterFields_Validation);


                // The base configuration runs only after the message group and the tester field
                // are complete, so it sees the full sequence.
                bRes = base.Configure();
            }
            catch (Exception e)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(e);
            }
            return bRes;
        }






        /// <summary>
        /// Configure
        /// </summary>
        /// <returns></returns>
        public override bool Configure()
        {
            bool resultBool = false;
            try
            {
                // Sets the helper's maximum timer to 180 before any configuration path runs.
                m_ObjPD2Helper.iMaxTimer = 180;


                // This check sends non-sink DUT types to NotApplicable. Validate repeats the same
                // check on the result it returns.
                if ((ModuleHelper.DUTType == USBPDDeviceType.DRP) || (ModuleHelper.DUTType == USBPDDeviceType.UFP) || ModuleHelper.DUTType == USBPDDeviceType.Parade_PD_Sink)
                {
                    // In firmware-implemented mode only the base configuration runs, and the
                    // result is true whatever that call returns. The message group is not rebuilt
                    // in this mode.
                    if (IsFWImple)
                    {
                        resultBool = true;
                        base.Configure();
                    }
                    else
                    {
                        // Tester communication is turned off while both passes are built. The
                        // finally block turns it back on even if an exception is thrown.
                        m_ObjConfHelp.m_objPDCtrl.IsTesterCommEn = false;
                        RequestMessage _reqMsg = new RequestMessage(false);
                        // Builds a fixed/variable request data object with the values 10, 10, 1
                        // and the listed flags. It becomes the config's default Request message.
                        _reqMsg.AddFixedVariableRequestDataObj(10, 10, 1, false, true, false, true, false, false);
                        m_ObjConfHelp.ReqMsg = _reqMsg;
                        // First pass with PD Rev 2. In this pass GetPDOReqConfigure keeps only
                        // Fixed, Battery and Variable PDOs.
                        m_SupportedPDVersion = SupportedPDMode.PDRev2;
                        resultBool = ConstructAfterPDCMessageGroup();
                        // The group built in the Rev 2 pass is cleared here. After this method
                        // returns, MessageGroup_AfterPDC holds only the Rev 3 messages.
                        m_ObjConfHelp.MessageGroup_AfterPDC.msgList.Clear();
                        m_ObjConfHelp.m_objPDCtrl.IsTesterCommEn = false;
                        m_SupportedPDVersion = SupportedPDMode.PDRev3;
                        // Second pass with PD Rev 3, which keeps every PDO type. This call's
                        // result overwrites the first one, so the method returns the Rev 3
                        // outcome.
                        resultBool = ConstructAfterPDCMessageGroup();
                    }

                }
                else
                {
                    // Marks the test NotApplicable for DUT types that are not sink-capable, and
                    // names the DUT type in the description.
                    this.ObjTestCaseDetails.TestResultObject.UpdateTestResult(TestResult.NotApplicable);
                    this.ObjTestCaseDetails.TestResultObject.UpdateTestDesc(string.Format("This {0} DUT type is not applicable for sink test case.", ModuleHelper.DUTType.DeclaredName()), -1, false);
                }
            }
            catch (Exception e)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(e);
            }
            finally
            {
                // Runs on every path, including NotApplicable and exceptions, so tester
                // communication is always re-enabled when Configure returns.
                m_ObjConfHelp.m_objPDCtrl.IsTesterCommEn = true;
            }
            return resultBool;
        }

        #endregion TEST CASE METHODS

        #region TEST CASE VALIDATION
        public override PDTestResult Validate()
        {
            // Collects one sub-result per PD mode entry. For non-sink DUTs it is marked
            // NotApplicable and has no sub-results.
            PDTestResult TotalResult = new PDTestResult("Validate Initial Sink PDO Transition Post PRSwap", "");

            if ((ModuleHelper.DUTType == USBPDDeviceType.DRP) || (ModuleHelper.DUTType == USBPDDeviceType.UFP) || ModuleHelper.DUTType == USBPDDeviceType.Parade_PD_Sink)
            {
                try
                {
                    #region GUI Full Capture
                    if (IsFWImple)
                    {
                        // Firmware mode uses the 400 packet wait and read timeout values for the
                        // capture taken by base.Validate.
                        m_ObjConfHelp.MaxPktWaitTimeOut = 400;
                        m_ObjConfHelp.PacketReadWaitTimer_Sec = 400;
                    }

                    // Runs the base capture and validation. The AMS list and message list read
                    // below come from this capture.
                    base.Validate();

                    #endregion GUI Full Capture

                    List<AtomicMessageSequence> amsListFrmPortA = m_ObjConfHelp.StrmServ.GetAMSList_PortA;
                    // Entries are read by key, from 0 to Count−1, so every key in that range must
                    // exist. A missing key throws, and the catch below ends the loop after
                    // logging.
                    Dictionary<int, PDModeDetails> dictModeToPdoTransition = m_ObjPD2Helper.m_SupportedPDModes_Details.DictPDModeIndex;
                    PD_Spec_Revision currentRevToValidate = PD_Spec_Revision.PD_Revision_3;


                    for (int i = 0; i < dictModeToPdoTransition.Count; i++)
                    {
                        // Only firmware-implemented runs are graded. In other runs the loop adds
                        // nothing to TotalResult.
                        if (IsFWImple)
                        {
                            PDTestResult revTestResult = new PDTestResult("", "");
                            int iStIndex = -1;
                            int iSpIndex = -1;
                            currentRevToValidate = dictModeToPdoTransition[i].rev;
                            List<PDMessage> lstPDMessages = m_ObjConfHelp.StrmServ.ObjCClinestreamer_PortA.TotalmsgList;


                            // Finds the AMS start and stop indices for mode entry i. These bound
                            // every AMS search in ValidatePDOTransition.
                            m_ObjPD2Helper.m_SupportedPDModes_Details.GetAMSStSpInd(i, out iStIndex, out iSpIndex, amsListFrmPortA, false);

                            int iRegionOfINterest_St_Index = 0;
                            int iRegionOfInterest_Sp_Index = 0;
                            // Finds the assertion-bounded region of the raw message list for entry
                            // i. It is stored next to the AMS range in objCurrentIterationDetail.
                            m_ObjPD2Helper.m_SupportedPDModes_Details.GetAssertionPacketStSpInd(i, out iRegionOfINterest_St_Index, out iRegionOfInterest_Sp_Index, lstPDMessages, false);


                            // Shared state for this iteration. It must be assigned before
                            // ValidatePDOTransition and GetVStepVoltage run, because both read it.
                            objCurrentIterationDetail = new CurrentIterationDetails(lstPDMessages, iRegionOfINterest_St_Index, iRegionOfInterest_Sp_Index, amsListFrmPortA, iStIndex, iSpIndex);


                            revTestResult.TestName = dictModeToPdoTransition[i].TestConditionName;

                            // Rebuilds PDOTransList for this revision, so the list indices line up
                            // with the Requests captured for the revision.
                            this.objPowerHelper.GetPDOReq_FWConfig(currentRevToValidate, ref this.PDOTransList);
                            ValidatePDOTransition(revTestResult, currentRevToValidate);



                            // The revision result is added even when its own checks were Blocked,
                            // so every mode entry shows in the total.
                            TotalResult.AddTest(revTestResult);


                        }
                    }
                }
                catch (Exception e)
                {
                    PDValidationHelper.LogExceptionIntoDebugLogger(e);
                }

            }
            else
            {
                TotalResult.UpdateTestResult(TestResult.NotApplicable);
                TotalResult.UpdateTestDesc("This DUT type is not applicable for this test case.", -1, false);
            }

            return TotalResult;

        }


        /// <summary>
        /// Reads the source PDOs from the VIF, filters them by the current PD mode, and turns them
        /// into an ordered transition list. It then appends one Request pair per transition to the
        /// after-connection group. An empty VIF list adds no Requests and leaves PDOTransList
        /// unchanged.
        /// </summary>
        public void GetPDOReqConfigure()
        {
            try
            {
                List<PowerProfile> lDynamicSourceCapList = new List<PowerProfile>();

                m_ObjConfHelp.GetPDOFromVIF(ref lDynamicSourceCapList, true);

                if (lDynamicSourceCapList.Count > 0)
                {
                    List<PowerProfile> supportedPDO = new List<PowerProfile>();
                    // Under PD Rev 2, programmable supplies are dropped and only Fixed, Battery
                    // and Variable PDOs are kept. For example, VIF PDOs of Fixed 5V, Fixed 9V and
                    // PPS 3.3–11V leave only the two fixed PDOs.
                    if (m_SupportedPDVersion == SupportedPDMode.PDRev2)
                    {
                        for (int i = 0; i < lDynamicSourceCapList.Count; i++)
                        {
                            if (lDynamicSourceCapList[i].supplyType == PowerSupplyType.FixedSupply || lDynamicSourceCapList[i].supplyType == PowerSupplyType.Battery || lDynamicSourceCapList[i].supplyType == PowerSupplyType.Variable)
                            {
                                supportedPDO.Add(lDynamicSourceCapList[i]);
                            }
                        }
                    }
                    else
                    {
                        supportedPDO.AddRange(lDynamicSourceCapList);
                    }

                    // PowerHelper decides the order of the transitions. That order is the order in
                    // which the Requests are queued and later matched during validation.
                    PDOTransList = objPowerHelper.GetAllVoltageTransitionFromPDOList(supportedPDO, null, false);

                    Send_All_Request(PDOTransList);

                }
            }
            catch (Exception e)
            {

                PDValidationHelper.LogExceptionIntoDebugLogger(e);
            }
        }




        /// <summary>
        /// Appends two Request messages for each Fixed or programmable profile: one built with the
        /// Request code and one with the FwReq code. Profiles of any other supply type add nothing.
        /// For example, three fixed profiles add six messages.
        /// </summary>
        private void Send_All_Request(List<PowerProfile> PDOList)
        {
            // This new group is replaced by the config's MessageGroup_AfterPDC on the next line,
            // so the Requests go into the shared after-connection group.
            FwMsgGrp AfterPDCMsgGroup = new FwMsgGrp();

            try
            {
                AfterPDCMsgGroup = m_ObjConfHelp.MessageGroup_AfterPDC;
                for (int N_index = 0; N_index < PDOList.Count; N_index++)
                {

                    double current = PDOList[N_index].Current;

                    // Every Request uses the same 0.1 operating power value, whatever the profile.
                    double dblRDOOpPower_W = 0.1;

                    PD_Controller.CommPORT = CommunicationPORT.COMMPORT1;
                    if (PDOList[N_index].supplyType == PowerSupplyType.FixedSupply)
                    {
                        PD_Controller.CommPORT = CommunicationPORT.COMMPORT1;
                        #region Request
                        FwMsgCfg FwRequestCfg = new FwMsgCfg(false, true, SOP_TYPE.SOP, true);

                        // A fixed Request uses the PDO's object position and its current. The
                        // buffer it fills is copied on the next line.
                        this.m_ObjConfHelp.m_objPDCtrl.RequestPacketSetting(USbRegCode.Request, (uint)PDOList[N_index].Index, current, dblRDOOpPower_W, false, false, false, false, Request_Cfg_Type.COMMPORT_REQ_PKT_FIXED, true, false, false, true);

                        FwRequestCfg.MsgHdrPld.AddRange(this.m_ObjConfHelp.m_objPDCtrl.m_databuffer_PDC);
                        // The first Request waits 2000 before being sent; later Request-code
                        // messages wait 500.
                        if (N_index == 0)
                        {
                            FwRequestCfg.TxTimer = 2000;
                        }
                        else
                        {
                            FwRequestCfg.TxTimer = 500;
                        }
                        FwRequestCfg.RxExpTimer = 500;

                        AfterPDCMsgGroup.msgList.Add(FwRequestCfg);
                        #endregion Request

                        #region Request_2
                        FwMsgCfg FwRequestCfg_2 = new FwMsgCfg(false, true, SOP_TYPE.SOP, true);

                        // The companion FwReq message asks for the same object position and
                        // current. After the first transition it uses 1000 for both the transmit
                        // and the expected-response timers.
                        this.m_ObjConfHelp.m_objPDCtrl.RequestPacketSetting(USbRegCode.FwReq, (uint)PDOList[N_index].Index, current, dblRDOOpPower_W, false, false, false, false, Request_Cfg_Type.COMMPORT_REQ_PKT_FIXED, true, false, false, true);

                        FwRequestCfg_2.MsgHdrPld.AddRange(this.m_ObjConfHelp.m_objPDCtrl.m_databuffer_PDC);
                        if (N_index == 0)
                        {
                            FwRequestCfg_2.TxTimer = 2000;
                        }
                        else
                        {
                            FwRequestCfg_2.TxTimer = 1000;
                        }
                        FwRequestCfg_2.RxExpTimer = 1000;

                        AfterPDCMsgGroup.msgList.Add(FwRequestCfg_2);
                        #endregion Request
                    }
                    else if (PDOList[N_index].supplyType == PowerSupplyType.ProgrammableSupply)
                    {
                        PD_Controller.CommPORT = CommunicationPORT.COMMPORT1;

                        #region Request
                        FwMsgCfg FwRequestCfg = new FwMsgCfg(false, true, SOP_TYPE.SOP, true);

                        // A programmable Request asks for the PDO's minimum voltage at the given
                        // object position, not a voltage inside its range.
                        this.m_ObjConfHelp.m_objPDCtrl.RequestPacketSetting_PPS(USbRegCode.Request, (uint)PDOList[N_index].Index, PDOList[N_index].MinVoltage, dblRDOOpPower_W, false, false, Request_Cfg_Type.COMMPORT_REQ_PKT_FIXED, true, 1, false, false);

                        FwRequestCfg.MsgHdrPld.AddRange(this.m_ObjConfHelp.m_objPDCtrl.m_databuffer_PDC);
                        if (N_index == 0)
                        {
                            FwRequestCfg.TxTimer = 2000;
                        }
                        else
                        {
                            FwRequestCfg.TxTimer = 500;
                        }
                        FwRequestCfg.RxExpTimer = 500;

                        AfterPDCMsgGroup.msgList.Add(FwRequestCfg);
                        #endregion Request

                        #region Request_FWImple
                        FwMsgCfg FwRequestCfg_FWImple = new FwMsgCfg(false, true, SOP_TYPE.SOP, true);

                        this.m_ObjConfHelp.m_objPDCtrl.RequestPacketSetting_PPS(USbRegCode.FwReq, (uint)PDOList[N_index].Index, PDOList[N_index].MinVoltage, dblRDOOpPower_W, false, false, Request_Cfg_Type.COMMPORT_REQ_PKT_FIXED, true, 1, false, false);

                        FwRequestCfg_FWImple.MsgHdrPld.AddRange(this.m_ObjConfHelp.m_objPDCtrl.m_databuffer_PDC);
                        if (N_index == 0)
                        {
                            FwRequestCfg_FWImple.TxTimer = 2000;
                        }
                        else
                        {
                            FwRequestCfg_FWImple.TxTimer = 1000;
                        }
                        FwRequestCfg_FWImple.RxExpTimer = 1000;

                        AfterPDCMsgGroup.msgList.Add(FwRequestCfg_FWImple);
                        #endregion Request
                    }

                    // The port is set back to COMMPORT1 at the end of each profile, as it was at
                    // the start.
                    PD_Controller.CommPORT = CommunicationPORT.COMMPORT1;
                }
            }
            catch (Exception e)
            {

                PDValidationHelper.LogExceptionIntoDebugLogger(e);
            }
        }





        /// <summary>
        /// Grades one revision's capture and writes the sub-results into revTestResult. It first
        /// finds the UUT's reply to the tester PR_Swap. Only an Accept leads on to the PS_RDY
        /// timing, the source-capability check and the per-Request transition checks. Every
        /// exception is caught, and the catch marks the revision Blocked while still attaching the
        /// sub-results.
        /// </summary>
        private void ValidatePDOTransition(PDTestResult revTestResult, PD_Spec_Revision rev)
        {

            // AMS range for this iteration, taken from the shared iteration details. Every
            // GetDesiredAMS search below is bounded by these two values.
            int iStAmsList = objCurrentIterationDetail.iStAmsList;
            int SpAmsList = objCurrentIterationDetail.iSPAmsList;

            // Each result below is created with a check ID. Results that are never updated are
            // dropped by AddTestResult if they stay at NA.
            PDTestResult Check_PR_Swap_Response_PDTestResult = new PDTestResult("PR_Swap message response check", "TEST.PD.PS.SNK.2#1");
            PDTestResult Check_UUT_vSafe5VBeforeAcceptGoodCRC_PDTestResult = new PDTestResult("UUT vSafe5V check", "TEST.PD.PS.SNK.2#2");
            PDTestResult Check_UUT_tNewSrc_PDTestResult = new PDTestResult("UUT tNewSrc check", "TEST.PD.PS.SNK.2#3");
            PDTestResult Check_UUT_AcceptGoodCRC_PDTestResult = new PDTestResult("UUT Accept message check", "TEST.PD.PS.SNK.2#4");
            PDTestResult Check_UUT_tPSTransition_PDTestResult = new PDTestResult("tPSTransition timer check", "TEST.PD.PS.SNK.2#5");
            PDTestResult Check_UUT_tSrcReady_Clock_PDTestResult = new PDTestResult("vSrcNew timer check", "TEST.PD.PS.SNK.2#6");
            PDTestResult Check_UUT_vSrcSlewPosVal_PDTestResult = new PDTestResult("vSrcSlewPos and vSrcSlewNeg check", "TEST.PD.PS.SNK.2#7");
            PDTestResult Check_UUT_vSrcSlewNegVal_PDTestResult = new PDTestResult("vSrcValid check", "TEST.PD.PS.SNK.2#8");
            PDTestResult Check_UUT_vSrcNew_PDTestResult = new PDTestResult("vSrcNew limits check", "TEST.PD.PS.SNK.2#9");

            PDTestResult Check_UUT_PS_RDY_PDTestResult = new PDTestResult("UUT PS_RDY message check", "TEST.PD.PS.SNK.2#10");

            PDTestResult Check_Accept_PDTestResult = new PDTestResult("Accept check", "TEST.PD.PS.SNK.2#11");
            PDTestResult Check_PS_RDY_PDTestResult = new PDTestResult("PS_RDY check", "TEST.PD.PS.SNK.2#12");
            PDTestResult Check_PS_RDY_SOP_PDTestResult = new PDTestResult("PS_RDY check", "TEST.PD.PS.SNK.2#13");


            PDTestResult Source_Cap_mismatches_VIF_FWImple_PDTestResult = new PDTestResult("Check No Source Cap or Source Cap mismatches VIF",
                                                                                    "TEST.PD.PS.SNK.2#14");





            // Counts Reject replies to PR_Swap. It is passed to GetDesiredAMS so each retry looks
            // at a later PR_Swap sequence, and it also limits the loop.
            int noOfWaitCount = 0;
            bool isContinue = true;

            // Passed by ref to ValidateSlewRate for each transition, so it carries from one
            // Request to the next.
            double slewVoltageNominal = 1.0;

            try
            {
                // Verify PR_Swap check
                // VIF based check
                int checkID = 1;
                // Check 1 is found first. If no PR_Swap AMS exists for it, the whole revision is
                // marked Blocked and none of the sub-checks run.
                int iAmsNum = 0;
                int genericProtIndex = 0;
                AtomicMessageSequence atomicMsgSeqPR_Swap = m_ObjPD2Helper.FindAMSForCheckID(revTestResult, checkID, objCurrentIterationDetail, out iAmsNum, out genericProtIndex, AMSName.PR_Swap);

                if (atomicMsgSeqPR_Swap != null)
                {
                    // check DUT is responding to PR_Swap
                    // Here we should not expect Non-initiator for both as State machine should come to a consenus on Initiator for PR_Swap
                    GetDesiredAMS_Param prSwapSeqParam = new GetDesiredAMS_Param(iStAmsList, SpAmsList, AMSName.PR_Swap_Seq, SOP_TYPE.SOP, false, false, false);

                    // First lookup of the PR_Swap sequence. The loop below repeats the lookup only
                    // on later retries.
                    AtomicMessageSequence currentAMS_PR_swap = m_ObjPD2Helper.GetDesiredAMS(prSwapSeqParam, true, noOfWaitCount);

                    // The loop stops when a reply other than Reject is seen (isContinue is false),
                    // when the Reject count passes nCtsWaitCount, or after nCtsWaitCount + 5
                    // tries, whichever comes first.
                    for (int retry = 0; isContinue && noOfWaitCount <= PDSpecLimits.nCtsWaitCount && retry < PDSpecLimits.nCtsWaitCount + 5; retry++)
                    {
                        if (retry != 0)
                        {
                            currentAMS_PR_swap = m_ObjPD2Helper.GetDesiredAMS(prSwapSeqParam, true, noOfWaitCount);
                        }

                        if (currentAMS_PR_swap != null)
                        {
                            // Cross check response to PR_Swap as targeted state machine may change with modification done to that check point level.
                            // Check PR_Swap response
                            if (currentAMS_PR_swap.ExpAMS.AmsElement.Count > 1)
                            {
                                // Element 1 of the sequence is the UUT's reply to the tester
                                // PR_Swap. It is looked up in the total message list by the index
                                // it was captured at.
                                int obtainedPktIndex = currentAMS_PR_swap.ExpAMS.AmsElement[1].ObtainedPDMsgIndex;
                                PDMessage currentObtainedPDMsgPR_SWAPResp = m_ObjConfHelp.StrmServ.ObjCClinestreamer_PortA.GetMessageFromTotallist(obtainedPktIndex);




                                // A null message or one from the tester is graded as no reply, in
                                // the else branch further down.
                                if (currentObtainedPDMsgPR_SWAPResp != null && !currentObtainedPDMsgPR_SWAPResp.IsTesterMsg)
                                {
                                    Check_PR_Swap_Response_PDTestResult.MapPacketDetails(currentObtainedPDMsgPR_SWAPResp);


                                    #region Accept
                                    if (currentObtainedPDMsgPR_SWAPResp.msgType == MsgType.ACCEPT)
                                    {
                                        isContinue = false;

                                        //Updating the test results
                                        Status? DutType = ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS(false).GetStaticPortElement(USB_PD_Module_C2_Enums.PR_Swap_Resp);

                                        // After an Accept the VIF PR_Swap response field decides
                                        // the grade. DRP gives Warning; UFP, any other value, or a
                                        // missing field gives Fail.
                                        if (DutType.HasValue)
                                        {
                                            Check_PR_Swap_Response_PDTestResult.UpdateTestDesc(string.Format("UUT respond Accept to PR_Swap message.{0} field value is {1} at protocol index {2}.", USB_PD_Module_C2_Enums.PR_Swap_Resp.DeclaredName(),
                                                                                                            DutType.Value.DeclaredName(), currentObtainedPDMsgPR_SWAPResp.ActualGlobalIndex), -1, false);
                                            if (DutType.Value == Status.UFP)
                                            {
                                                Check_PR_Swap_Response_PDTestResult.UpdateTestResult(TestResult.Fail);
                                            }
                                            else if (DutType.Value == Status.DRP)
                                            {
                                                Check_PR_Swap_Response_PDTestResult.UpdateTestResult(TestResult.Warning);
                                            }
                                            else
                                            {
                                                Check_PR_Swap_Response_PDTestResult.UpdateTestResult(TestResult.Fail);
                                            }
                                        }
                                        else
                                        {
                                            Check_PR_Swap_Response_PDTestResult.UpdateTestDesc(string.Format("UUT respond {0} to PR_Swap message.{1} field is missing in VIF {2}.", currentObtainedPDMsgPR_SWAPResp.msgType.DeclaredName(), USB_PD_Module_C2_Enums.PR_Swap_Resp.DeclaredName(),
                                                                                                            currentObtainedPDMsgPR_SWAPResp.ActualGlobalIndex), -1, false);
                                            Check_PR_Swap_Response_PDTestResult.UpdateTestResult(TestResult.Fail);
                                        }


                                        // Elements 2 and 3 are the GoodCRC for the Accept and the
                                        // UUT's PS_RDY. With three elements or fewer, both this
                                        // check and the tNewSrc check below are failed.
                                        if (currentAMS_PR_swap.ExpAMS.AmsElement.Count > 3)
                                        {
                                            #region Check Vsafe5V Before sending PS_RDY

                                            // PS_RDY is Final Packet in the PR_Swap sequence.
                                            int psRdyPDmsgIndex = currentAMS_PR_swap.ExpAMS.AmsElement[3].ObtainedPDMsgIndex;
                                            // The PS_RDY message anchors the vSafe5V check.
                                            // Without it the check fails with a no-reply
                                            // description.
                                            PDMessage psRdyPDMsg = m_ObjConfHelp.StrmServ.ObjCClinestreamer_PortA.GetMessageFromTotallist(psRdyPDmsgIndex);
                                            if (psRdyPDMsg != null)
                                            {
                                                int acceptGoodCRCPDmsgIndex = currentAMS_PR_swap.ExpAMS.AmsElement[2].ObtainedPDMsgIndex;
                                                PDMessage acceptGoodCRCPDmsg = m_ObjConfHelp.StrmServ.ObjCClinestreamer_PortA.GetMessageFromTotallist(acceptGoodCRCPDmsgIndex);

                                                double intervalBetweenPsRdyAndVal = 0;
                                                long VBUS_sample_point_tick_count = 0;
                                                // With the GoodCRC present, the search runs forward
                                                // from the GoodCRC start to the PS_RDY start for the
                                                // first tick reaching vSafe5V_Min. Without it, the
                                                // search runs backward from PS_RDY over 0.5 s. For
                                                // example, GoodCRC at 1.200 s and PS_RDY at 1.350 s
                                                // give a 0.150 s forward window.
                                                if (acceptGoodCRCPDmsg != null)
                                                {
                                                    intervalBetweenPsRdyAndVal = psRdyPDMsg.dStartTime - acceptGoodCRCPDmsg.dStartTime;
                                                    VBUS_sample_point_tick_count = AppFrameWork.FWAppObj.FWHost.RTDataManager.GetClockTickForValue(VIChannel.Voltage, acceptGoodCRCPDmsg.dStartTime, intervalBetweenPsRdyAndVal, PDSpecLimits.vSafe5V_Min,true);
                                                }
                                                else
                                                {
                                                    intervalBetweenPsRdyAndVal = 0.5;
                                                    VBUS_sample_point_tick_count = AppFrameWork.FWAppObj.FWHost.RTDataManager.GetClockTickForValue_InReverse(VIChannel.Voltage, psRdyPDMsg.dStartTime, intervalBetweenPsRdyAndVal, PDSpecLimits.vSafe5V_Min, false);
                                                }

                                                double VBUS_measured_at_time = 0;

                                                // A tick count of zero or less means no sample was
                                                // found. In that case the measurement point falls
                                                // back to the PS_RDY start, and that start time is
                                                // added to the description and the debug log.
                                                if (VBUS_sample_point_tick_count > 0)
                                                {
                                                    VBUS_measured_at_time = AppFrameWork.FWAppObj.FWHost.RTDataManager.GetTimeForTicks(VBUS_sample_point_tick_count);
                                                }
                                                else
                                                {
                                                    VBUS_measured_at_time = psRdyPDMsg.dStartTime;
                                                    Check_UUT_vSafe5VBeforeAcceptGoodCRC_PDTestResult.UpdateTestDesc("PS_RDY StTime:" + psRdyPDMsg.dStartTime.ToString("0#.####") + "s", -1, false);
                                                    FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Debug, "PS.SNK.2 PSRdy start time:" + psRdyPDMsg.dStartTime.ToString(), DebLogIdentifier.Atlas);
                                                }

                                                double sampleRange = 0;
                                                double measurementEndTime = 0;
                                                // Averages VBUS over 0.005 s from the measurement
                                                // point. The average must lie within vSafe5V_Min and
                                                // vSafe5V_Max inclusive to get Warning; anything
                                                // outside gives Fail.
                                                double VBUS_avg_val = AppFrameWork.FWAppObj.FWHost.RTDataManager.GetAverageValue(VIChannel.Voltage, VBUS_measured_at_time, 0.005, out sampleRange, out measurementEndTime,true);

                                                if (VBUS_avg_val >= PDSpecLimits.vSafe5V_Min && VBUS_avg_val <= PDSpecLimits.vSafe5V_Max)
                                                {
                                                    Check_UUT_vSafe5VBeforeAcceptGoodCRC_PDTestResult.UpdateTestDesc(string.Format("UUT applied vSafe5V before sending PS_RDY.The Obtained VBUS {0}V at {1}", VBUS_avg_val.ToString("0#.######"), VBUS_measured_at_time), -1, false);
                                                    Check_UUT_vSafe5VBeforeAcceptGoodCRC_PDTestResult.UpdateTestResult(TestResult.Warning);
                                                }
                                                else
                                                {
                                                    Check_UUT_vSafe5VBeforeAcceptGoodCRC_PDTestResult.UpdateTestDesc(string.Format("UUT not applied vSafe5V before sending PS_RDY.The Obtained VBUS {0}V at {1}", VBUS_avg_val.ToString("0#.######"), VBUS_measured_at_time), -1, false);
                                                    Check_UUT_vSafe5VBeforeAcceptGoodCRC_PDTestResult.UpdateTestResult(TestResult.Fail);
                                                }
                                            }
                                            else
                                            {
                                                Check_UUT_vSafe5VBeforeAcceptGoodCRC_PDTestResult.UpdateTestDesc("DUT not respond to PS_RDY message", -1, false);
                                                Check_UUT_vSafe5VBeforeAcceptGoodCRC_PDTestResult.UpdateTestResult(TestResult.Fail);
                                            }
                                            #endregion Check Vsafe5V Before sending PS_RDY 
                                        }
                                        else
                                        {
                                            Check_UUT_vSafe5VBeforeAcceptGoodCRC_PDTestResult.UpdateTestDesc("DUT not respond to PS_RDY message", -1, false);
                                            Check_UUT_vSafe5VBeforeAcceptGoodCRC_PDTestResult.UpdateTestResult(TestResult.Fail);
                                        }

                                        if (currentAMS_PR_swap.ExpAMS.AmsElement.Count > 3)
                                        {
                                            #region Check tNewSrc before sending PS_RDY

                                            // Send PS_RDY is the Final Packet in the PR_Swap sequence.
                                            int psRdyPDmsgIndex = currentAMS_PR_swap.ExpAMS.AmsElement[3].ObtainedPDMsgIndex;
                                            // The tNewSrc check looks up the same PS_RDY element
                                            // again, and it fails the same way if that element is
                                            // missing.
                                            PDMessage psRdyPDMsg = m_ObjConfHelp.StrmServ.ObjCClinestreamer_PortA.GetMessageFromTotallist(psRdyPDmsgIndex);
                                            if (psRdyPDMsg != null)
                                            {
                                                // Send PS_RDY indicates PD power is ready. Started at t = stopTime of GoodCRC.
                                                int acceptGoodCRCPDmsgIndex = currentAMS_PR_swap.ExpAMS.AmsElement[2].ObtainedPDMsgIndex;
                                                // The Accept's GoodCRC is needed as the starting
                                                // index for the GoodCRC search below. Without it the
                                                // check is Blocked instead of failed.
                                                PDMessage acceptGoodCRCPDmsg = m_ObjConfHelp.StrmServ.ObjCClinestreamer_PortA.GetMessageFromTotallist(acceptGoodCRCPDmsgIndex);
                                                if (acceptGoodCRCPDmsg != null)
                                                {
                                                    int GoodCRCPDmsgIndexFrmTestr_Op = 0;
                                                    bool isValidGoodCRCMsg = false;
                                                    // Looks for the GoodCRC that follows the UUT's
                                                    // PS_RDY, starting from the Accept GoodCRC index. If
                                                    // none is found, tNewSrc fails with a
                                                    // missing-GoodCRC description.
                                                    PDMessage GoodCRCPDmsgIndexFrmTestr = NorveVo.AMS_validation.PDStateMachine.VerifyGoodCRCresponse(m_ObjConfHelp.StrmServ.ObjCClinestreamer_PortA.TotalmsgList, MsgType.PS_RDY, acceptGoodCRCPDmsgIndex, true, out GoodCRCPDmsgIndexFrmTestr_Op, out isValidGoodCRCMsg);

                                                    if (GoodCRCPDmsgIndexFrmTestr != null)
                                                    {
                                                        // The offset runs from the end of the PS_RDY GoodCRC
                                                        // to the start of PS_RDY, in the capture's seconds.
                                                        // It is graded Warning at or below tNewSrc_Max and
                                                        // Fail above it.
                                                        double tPsSrcReadyOffset = psRdyPDMsg.dStartTime - GoodCRCPDmsgIndexFrmTestr.dStopTime;
                                                        if (tPsSrcReadyOffset <= PDSpecLimits.tNewSrc_Max)
                                                        {
                                                            Check_UUT_tNewSrc_PDTestResult.UpdateTestResult(TestResult.Warning);
                                                            Check_UUT_tNewSrc_PDTestResult.UpdateTestDesc("UUT sent PS_RDY within tNewSrc [275ms].Obtained interval " + tPsSrcReadyOffset.ToString("#0.######"), -1, false);
                                                        }
                                                        else
                                                        {
                                                            Check_UUT_tNewSrc_PDTestResult.UpdateTestResult(TestResult.Fail);
                                                            Check_UUT_tNewSrc_PDTestResult.UpdateTestDesc("UUT not sent PS_RDY within tNewSrc [275ms].Obtained interval " + tPsSrcReadyOffset.ToString("#0.######"), -1, false);
                                                        }
                                                    }
                                                    else
                                                    {
                                                        Check_UUT_tNewSrc_PDTestResult.UpdateTestResult(TestResult.Fail);
                                                        Check_UUT_tNewSrc_PDTestResult.UpdateTestDesc("UUT failed to send GoodCRC for PS_RDY", -1, false);
                                                    }
                                                }
                                                else
                                                {
                                                    Check_UUT_tNewSrc_PDTestResult.UpdateTestResult(TestResult.Blocked);
                                                    Check_UUT_tNewSrc_PDTestResult.UpdateTestDesc("Tester message is missing", -1, false);
                                                }
                                            }
                                            else
                                            {
                                                Check_UUT_tNewSrc_PDTestResult.UpdateTestDesc("DUT not respond to PS_RDY message", -1, false);
                                                Check_UUT_tNewSrc_PDTestResult.UpdateTestResult(TestResult.Fail);
                                            }
                                            #endregion Check tNewSrc before sending PS_RDY 
                                        }
                                        else
                                        {
                                            Check_UUT_tNewSrc_PDTestResult.UpdateTestDesc("DUT not respond to PS_RDY message", -1, false);
                                            Check_UUT_tNewSrc_PDTestResult.UpdateTestResult(TestResult.Fail);
                                        }

                                        #region SourceCap
                                        // Check 11 is looked up the same way as check 1. If its
                                        // PR_Swap AMS is missing, all thirteen PR_Swap and
                                        // transition results are Blocked.
                                        checkID = 11;
                                        iAmsNum = 0;

                                        atomicMsgSeqPR_Swap = m_ObjPD2Helper.FindAMSForCheckID(revTestResult, checkID, objCurrentIterationDetail, out iAmsNum, out genericProtIndex, AMSName.PR_Swap);

                                        if (atomicMsgSeqPR_Swap != null)
                                        {
                                            //Find the Last source cap before PRSwap sequence
                                            bool isSourceCapExists;
                                            // The helper sets this to true when a revised source
                                            // capability exists. In that case the first captured
                                            // tester Request is left out of the transition checks.
                                            bool isRevisedSourceCapExists;

                                            // Check for available Source caps
                                            isSourceCapExists = objPowerHelper.ValidateUUTSourceCap_HasInvariantPDO(Check_Accept_PDTestResult, Check_PS_RDY_PDTestResult, Check_PS_RDY_SOP_PDTestResult, Check_PS_RDY_SOP_PDTestResult,
                                                Source_Cap_mismatches_VIF_FWImple_PDTestResult, objCurrentIterationDetail, checkID, out isRevisedSourceCapExists, rev);


                                            // If no source capability exists, the seven transition
                                            // results are failed together and the per-Request
                                            // checks are skipped.
                                            if (isSourceCapExists)
                                            {
                                                GetDesiredAMS_Param sourceCapSeqParam = new GetDesiredAMS_Param(iStAmsList, SpAmsList, AMSName.Request, SOP_TYPE.SOP, false, false, false);
                                                AtomicMessageSequence currentAMS_SourceCap = m_ObjPD2Helper.GetDesiredAMS(sourceCapSeqParam);

                                                if (currentAMS_SourceCap != null)
                                                {
                                                    List<PDMessage> tstrTransitionReqAfterPRSwap = PDOTransitionValidation(iStAmsList, SpAmsList);

                                                    //Remove the 1st tester request from list
                                                    if (isRevisedSourceCapExists && tstrTransitionReqAfterPRSwap.Count > 0)
                                                        tstrTransitionReqAfterPRSwap.RemoveAt(0);

                                                    // Each remaining tester Request is checked in order.
                                                    // The position cnt is also used to index
                                                    // PDOTransList, so the captured Requests and the
                                                    // transition list must line up.
                                                    if (tstrTransitionReqAfterPRSwap != null && tstrTransitionReqAfterPRSwap.Count > 0)
                                                    {
                                                        for (int cnt = 0; cnt < tstrTransitionReqAfterPRSwap.Count; cnt++)
                                                        {
                                                            //-------------------------------------
                                                            int acceptPDmsgIndex = tstrTransitionReqAfterPRSwap[cnt].ActualGlobalIndex;
                                                            // Despite its name, this holds the tester Request
                                                            // itself. It is later passed to
                                                            // Validate_vNewAccept_As6 as the request message,
                                                            // and to ValidateSlewRate.
                                                            PDMessage acceptGoodCRCPDMsg = tstrTransitionReqAfterPRSwap[cnt];

                                                            // The object position is used only to label
                                                            // descriptions with a PDO number. If it is missing,
                                                            // the descriptions leave the PDO number out.
                                                            UsbPDHelper.TryGetPayloadMsgElement(acceptGoodCRCPDMsg.PdoList, PDOEnum.RQSTObjPosition, out PDOElement pdoIndexElement);
                                                            //-------------------------------------

                                                            ValidateMsgSeq validateMsgSeq = new ValidateMsgSeq(MsgType.Request, true, 0, SOP_TYPE.SOP, acceptPDmsgIndex, MsgTypeSec.Tester_request_first);

                                                            int iActualGlobalIndex = 0;

                                                            // Searches for the first reply after the Request's
                                                            // index. Only a UUT Accept leads on to the GoodCRC,
                                                            // PS_RDY and voltage checks; anything else fails the
                                                            // Accept check.
                                                            PDMessage tstPdMsg = m_ObjPD2Helper.GetPDMsgResponseFromList(m_ObjConfHelp.StrmServ.ObjCClinestreamer_PortA.TotalmsgList, validateMsgSeq.iPktIndex + 1, validateMsgSeq, out iActualGlobalIndex, true, true);

                                                            if (tstPdMsg != null && tstPdMsg.msgType == MsgType.ACCEPT && !tstPdMsg.IsTesterMsg)
                                                            {
                                                                Check_UUT_AcceptGoodCRC_PDTestResult.UpdateTestResult(TestResult.Warning); //update test result
                                                                if ((pdoIndexElement != null))
                                                                {
                                                                    Check_UUT_AcceptGoodCRC_PDTestResult.UpdateTestDesc(string.Format("PDO #{0}: UUT respond {1} to Request message at protocol index {2}.",
                                                                        pdoIndexElement.DecValue, tstPdMsg.msgType.DeclaredName(), tstPdMsg.ActualGlobalIndex), -1, false);
                                                                }
                                                                else
                                                                {
                                                                    Check_UUT_AcceptGoodCRC_PDTestResult.UpdateTestDesc(string.Format("UUT respond {0} to Request message at protocol index {1}.",
                                                                        tstPdMsg.msgType.DeclaredName(), tstPdMsg.ActualGlobalIndex), -1, false);
                                                                }

                                                                //-----------------GoodCRC-----------------

                                                                int GoodCRCPDmsgIndexFrmTestr_Op = 0;
                                                                bool isValidGoodCRCMsg = false;


                                                                // The tester must have sent a GoodCRC for the UUT's
                                                                // Accept. Without one the tPSTransition check is
                                                                // Blocked and no voltage checks run for this
                                                                // Request.
                                                                PDMessage GoodCRCPDmsgIndexFrmTestr = NorveVo.AMS_validation.PDStateMachine.VerifyGoodCRCresponse(m_ObjConfHelp.StrmServ.ObjCClinestreamer_PortA.TotalmsgList, MsgType.ACCEPT, tstPdMsg.ActualGlobalIndex,
                                                                    false, out GoodCRCPDmsgIndexFrmTestr_Op, out isValidGoodCRCMsg);



                                                                if (GoodCRCPDmsgIndexFrmTestr != null && GoodCRCPDmsgIndexFrmTestr.msgType == MsgType.GoodCRC && GoodCRCPDmsgIndexFrmTestr.IsTesterMsg)
                                                                {
                                                                    //-----------------PS_RDY-----------------

                                                                    ValidateMsgSeq validateMsgSeq_psRdy = new ValidateMsgSeq(MsgType.ACCEPT, false, 0, SOP_TYPE.SOP, tstPdMsg.ActualGlobalIndex, MsgTypeSec.Tester_request_first);

                                                                    int iActualGlobalIndex_psRdy = 0;

                                                                    // Looks for the UUT's PS_RDY after the Accept. A
                                                                    // missing PS_RDY, or one sent by the tester, fails
                                                                    // tPSTransition at the GoodCRC's index.
                                                                    PDMessage tstPdMsg_psRdy = m_ObjPD2Helper.GetPDMsgResponseFromList(m_ObjConfHelp.StrmServ.ObjCClinestreamer_PortA.TotalmsgList, validateMsgSeq_psRdy.iPktIndex + 1, validateMsgSeq_psRdy, out iActualGlobalIndex_psRdy, false, true);

                                                                    if (tstPdMsg_psRdy != null && tstPdMsg_psRdy.msgType == MsgType.PS_RDY && !tstPdMsg_psRdy.IsTesterMsg)
                                                                    {
                                                                        double acceptGoodCRCStopTime = tstPdMsg.dStopTime;
                                                                        double psRdyStartTime = tstPdMsg_psRdy.dStartTime;
                                                                        // Converts the gap from the end of the Accept to the
                                                                        // start of PS_RDY into milliseconds. For example,
                                                                        // 1.5000 s to 1.5123 s gives 12.3 ms. That value is
                                                                        // graded Warning at or below tPSTransition_min_ms
                                                                        // and Fail above it.
                                                                        double intervalMs = (psRdyStartTime - acceptGoodCRCStopTime) * 1000;
                                                                        if (intervalMs <= PDSpecLimits.tPSTransition_min_ms)
                                                                        {

                                                                            Check_UUT_tPSTransition_PDTestResult.UpdateTestResult(TestResult.Warning);
                                                                            if ((pdoIndexElement != null))
                                                                            {
                                                                                Check_UUT_tPSTransition_PDTestResult.UpdateTestDesc(string.Format("PDO #{0}: UUT sent PS_RDY message within {1}ms at protocol index {2}. The obtained interval {3}ms",
                                                                                    pdoIndexElement.DecValue, PDSpecLimits.tPSTransition_min_ms, tstPdMsg_psRdy.ActualGlobalIndex, Math.Round(intervalMs, 5)), -1, false);
                                                                            }
                                                                            else
                                                                            {
                                                                                Check_UUT_tPSTransition_PDTestResult.UpdateTestDesc(string.Format("UUT sent PS_RDY message within {0}ms at protocol index {1}. The obtained interval {2}ms",
                                                                                    PDSpecLimits.tPSTransition_min_ms, tstPdMsg_psRdy.ActualGlobalIndex, Math.Round(intervalMs, 5)), -1, false);
                                                                            }

                                                                        }
                                                                        else
                                                                        {
                                                                            Check_UUT_tPSTransition_PDTestResult.UpdateTestResult(TestResult.Fail);
                                                                            if ((pdoIndexElement != null))
                                                                            {
                                                                                Check_UUT_tPSTransition_PDTestResult.UpdateTestDesc(string.Format("PDO #{0}: UUT failed to send PS_RDY message within {1}ms at protocol index {2}. The obtained interval {3}ms",
                                                                                    pdoIndexElement.DecValue, PDSpecLimits.tPSTransition_min_ms, tstPdMsg_psRdy.ActualGlobalIndex, Math.Round(intervalMs, 5)), -1, false);
                                                                            }
                                                                            else
                                                                            {
                                                                                Check_UUT_tPSTransition_PDTestResult.UpdateTestDesc(string.Format("UUT failed to send PS_RDY message within {0}ms at protocol index {1}. The obtained interval {2}ms",
                                                                                   PDSpecLimits.tPSTransition_min_ms, tstPdMsg_psRdy.ActualGlobalIndex, Math.Round(intervalMs, 5)), -1, false);
                                                                            }
                                                                        }



                                                                        double voltDifference = 0;

                                                                        // The previous voltage is the previous profile's
                                                                        // voltage, or 5 V for the first Request. For
                                                                        // example, a transition list of 5 V, 9 V, 15 V gives
                                                                        // previous values of 5, 5 and 9, so the first step
                                                                        // counts as downward and the next two as upward.
                                                                        if (cnt != 0)
                                                                            voltDifference = PDOTransList[cnt - 1].Voltage;
                                                                        else if (cnt == 0)
                                                                        {
                                                                            voltDifference = 5;
                                                                        }

                                                                        bool isPpsPdo = false;

                                                                        // Checks VBUS at the end of the tester GoodCRC
                                                                        // against the vNew limits. It also reports through
                                                                        // isPpsPdo whether the profile was found to be PPS.
                                                                        Validate_vNewAccept_As6(Check_UUT_tSrcReady_Clock_PDTestResult, pdoIndexElement, PDOTransList[cnt], GoodCRCPDmsgIndexFrmTestr, acceptGoodCRCPDMsg, ref isPpsPdo);

                                                                        // Slew checks use the Request, the UUT Accept and
                                                                        // the UUT PS_RDY. slewVoltageNominal carries over
                                                                        // from one transition to the next.
                                                                        m_ObjPD2Helper.ValidateSlewRate(Check_UUT_vSrcSlewPosVal_PDTestResult, tstrTransitionReqAfterPRSwap[cnt], tstPdMsg, tstPdMsg_psRdy, ref slewVoltageNominal);

                                                                        double currentTransVolt = PDOTransList[cnt].Voltage;

                                                                        // A step counts as upward only when the new voltage
                                                                        // is strictly higher. Equal voltages take the
                                                                        // downward branch.
                                                                        if (currentTransVolt > voltDifference) // It is upward vBus transition
                                                                        {
                                                                            // For an upward step, the first window starts at the
                                                                            // Accept start and spans 0.285 s. The vSrcNew check
                                                                            // then starts 0.285 s later and spans 0.1 s.
                                                                            objPowerHelper.ValidateVBUSWithIn_tSrcReady(Check_UUT_vSrcSlewNegVal_PDTestResult, voltDifference, currentTransVolt,
                                                                                tstPdMsg.dStartTime, 0.285, true,
                                                                                PDOTransList[cnt], false, false, true, isPpsPdo);

                                                                            objPowerHelper.ValidateVBUSWithIn_tSrcReady(Check_UUT_vSrcNew_PDTestResult, voltDifference, currentTransVolt, tstPdMsg.dStartTime + 0.285,
                                                                                0.1, true, PDOTransList[cnt], true);
                                                                        }
                                                                        else  // It is downward vBus transition
                                                                        {
                                                                            // For a downward step the same two windows are used,
                                                                            // but they start at the tester GoodCRC start instead
                                                                            // of the Accept start.
                                                                            objPowerHelper.ValidateVBUSWithIn_tSrcReady(Check_UUT_vSrcSlewNegVal_PDTestResult, voltDifference, currentTransVolt,
                                                                                GoodCRCPDmsgIndexFrmTestr.dStartTime, 0.285, false,
                                                                                PDOTransList[cnt], false, false, true, isPpsPdo);

                                                                            objPowerHelper.ValidateVBUSWithIn_tSrcReady(Check_UUT_vSrcNew_PDTestResult, voltDifference, currentTransVolt, GoodCRCPDmsgIndexFrmTestr.dStartTime + 0.285,
                                                                                0.1, false, PDOTransList[cnt], true);
                                                                        }


                                                                        // Validate as 10
                                                                        double preToVNewVoltageMin = 0; double preToVNewVoltageMax = 0;
                                                                        // The limits computed here are replaced inside
                                                                        // ValidateVNewAtPsRdy_As10, which grades against ±5%
                                                                        // of the new voltage.
                                                                        GetVNewVoltage(ref preToVNewVoltageMin, ref preToVNewVoltageMax, PDOTransList[cnt]);
                                                                        ValidateVNewAtPsRdy_As10(Check_UUT_PS_RDY_PDTestResult, tstPdMsg_psRdy, preToVNewVoltageMin, preToVNewVoltageMax, currentTransVolt, PDOTransList[cnt], pdoIndexElement);

                                                                    }
                                                                    else
                                                                    {
                                                                        Check_UUT_tPSTransition_PDTestResult.UpdateTestResult(TestResult.Fail);
                                                                        Check_UUT_tPSTransition_PDTestResult.UpdateTestDesc(string.Format("UUT failed to send PS_RDY message at protocol index {0}.", GoodCRCPDmsgIndexFrmTestr.ActualGlobalIndex), -1, false);
                                                                    }

                                                                }
                                                                else
                                                                {
                                                                    Check_UUT_tPSTransition_PDTestResult.UpdateTestResult(TestResult.Blocked);
                                                                    Check_UUT_tPSTransition_PDTestResult.UpdateTestDesc("Tester failed to send GoodCRC to Accept message", -1, false);
                                                                }


                                                            }
                                                            else
                                                            {
                                                                Check_UUT_AcceptGoodCRC_PDTestResult.UpdateTestResult(TestResult.Fail);
                                                                Check_UUT_AcceptGoodCRC_PDTestResult.UpdateTestDesc(string.Format("UUT failed to respond {0} message.", MsgType.ACCEPT.DeclaredName()), -1, false);
                                                            }
                                                        }
                                                    }
                                                    else
                                                    {
                                                        Check_UUT_AcceptGoodCRC_PDTestResult.UpdateTestResult(TestResult.Blocked);
                                                        Check_UUT_AcceptGoodCRC_PDTestResult.UpdateTestDesc("No request transition found and Check the protocol capture and confirm the failure.", -1, false);
                                                    }
                                                }
                                                else
                                                {
                                                    Check_UUT_AcceptGoodCRC_PDTestResult.UpdateTestResult(TestResult.Blocked);
                                                    Check_UUT_AcceptGoodCRC_PDTestResult.UpdateTestDesc("No request transition found, Check the protocol capture and confirm the failure.", -1, false);
                                                }
                                            }
                                            else
                                            {
                                                // Without a source capability, the seven
                                                // per-transition results are failed together.
                                                m_ObjPD2Helper.updatePDTestResult_usingParams(TestResult.Fail, Check_UUT_AcceptGoodCRC_PDTestResult, Check_UUT_tPSTransition_PDTestResult, Check_UUT_tSrcReady_Clock_PDTestResult,
                                                                                           Check_UUT_vSrcSlewPosVal_PDTestResult, Check_UUT_vSrcSlewNegVal_PDTestResult, Check_UUT_vSrcNew_PDTestResult, Check_UUT_PS_RDY_PDTestResult);
                                            }
                                        }
                                        else
                                        {
                                            m_ObjPD2Helper.updatePDTestResult_usingParams(TestResult.Blocked, Check_PR_Swap_Response_PDTestResult, Check_UUT_vSafe5VBeforeAcceptGoodCRC_PDTestResult,
                                                                                       Check_UUT_tNewSrc_PDTestResult, Check_UUT_AcceptGoodCRC_PDTestResult, Check_UUT_tPSTransition_PDTestResult, Check_UUT_tSrcReady_Clock_PDTestResult,
                                                                                       Check_UUT_vSrcSlewPosVal_PDTestResult, Check_UUT_vSrcSlewNegVal_PDTestResult, Check_UUT_vSrcNew_PDTestResult, Check_UUT_PS_RDY_PDTestResult,
                                                                                       Check_Accept_PDTestResult, Check_PS_RDY_PDTestResult, Check_PS_RDY_SOP_PDTestResult);
                                            Check_PR_Swap_Response_PDTestResult.UpdateTestResult(TestResult.Blocked);
                                            Check_UUT_AcceptGoodCRC_PDTestResult.UpdateTestDesc(string.Format("Check the Check ID {0} and confirm the failure", checkID), -1, false);
                                        }
                                        #endregion SourceCap

                                    }
                                    #endregion Check Accept response of PR_Swap check

                                    #region Wait
                                    else if (currentObtainedPDMsgPR_SWAPResp.msgType == MsgType.WAIT || currentObtainedPDMsgPR_SWAPResp.msgType == MsgType.PR_SWAP_Wait)
                                    {
                                        // A Wait reply ends the retry loop. It is graded from the
                                        // VIF port type, and then from the PR_Swap response field.
                                        isContinue = false;

                                        Check_PR_Swap_Response_PDTestResult.UpdateTestDesc(string.Format("UUT respond {0} to PR_Swap message", currentObtainedPDMsgPR_SWAPResp.msgType.DeclaredName()), -1, false);

                                        //Updating the test results
                                        USBPDDeviceType? DutType = ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS(false).GetStaticPortElement(USB_PD_Module_C2_Enums.PD_Port_Type);


                                        // A missing port type fails the check. A DRP port type
                                        // gives Warning. Any other port type is graded by the
                                        // PR_Swap response field: DRP gives Fail, any other value
                                        // gives Warning, and a missing field gives Fail.
                                        if (DutType.HasValue)
                                        {
                                            Check_PR_Swap_Response_PDTestResult.UpdateTestDesc(string.Format("The VIF field PD_Port_Type is set to {0}", DutType?.DeclaredName()), -1, false);

                                            if (DutType != USBPDDeviceType.DRP)
                                            {
                                                Status? PR_Swap_Resp = ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS(false).GetStaticPortElement(USB_PD_Module_C2_Enums.PR_Swap_Resp);

                                                if (PR_Swap_Resp.HasValue)
                                                {
                                                    Check_PR_Swap_Response_PDTestResult.UpdateTestResult(PR_Swap_Resp.Value == Status.DRP ? TestResult.Fail : TestResult.Warning);
                                                    Check_PR_Swap_Response_PDTestResult.UpdateTestDesc(string.Format("The VIF field {0} is set to {1}", USB_PD_Module_C2_Enums.PR_Swap_Resp.DeclaredName(), PR_Swap_Resp.Value.DeclaredName()), -1, false);
                                                }
                                                else
                                                {
                                                    Check_PR_Swap_Response_PDTestResult.UpdateTestResult(TestResult.Fail);
                                                    Check_PR_Swap_Response_PDTestResult.UpdateTestDesc(string.Format("{0} field is missing in VIF", USB_PD_Module_C2_Enums.PR_Swap_Resp.DeclaredName()), -1, false);
                                                }
                                            }
                                            else
                                            {
                                                Check_PR_Swap_Response_PDTestResult.UpdateTestResult(TestResult.Warning);
                                            }
                                        }
                                        else
                                        {
                                            Check_PR_Swap_Response_PDTestResult.UpdateTestResult(TestResult.Fail);
                                            Check_PR_Swap_Response_PDTestResult.UpdateTestDesc(string.Format("{0} field is missing in VIF", USB_PD_Module_C2_Enums.PD_Port_Type.DeclaredName()), -1, false);
                                        }




                                    }
                                    #endregion Check Wait
                                    #region Reject
                                    else if (currentObtainedPDMsgPR_SWAPResp.msgType == MsgType.Reject)
                                    {
                                        // A Reject keeps the loop running and increments the
                                        // count. Once the count passes nCtsWaitCount, the check
                                        // fails and the loop is left; up to that point each Reject
                                        // gives Warning.
                                        isContinue = true;

                                        noOfWaitCount++;
                                        Check_PR_Swap_Response_PDTestResult.UpdateTestDesc("UUT respond Wait to PR_Swap message", -1, false);
                                        if (noOfWaitCount > PDSpecLimits.nCtsWaitCount)
                                        {
                                            Check_PR_Swap_Response_PDTestResult.UpdateTestResult(TestResult.Fail);
                                            break;
                                        }
                                        else
                                        {
                                            Check_PR_Swap_Response_PDTestResult.UpdateTestResult(TestResult.Warning);
                                        }
                                    }
                                    #endregion Reject
                                    #region Other Packets
                                    else
                                    {
                                        // Test Failed as may be UUT not respond to Pr_Swap.
                                        isContinue = false;
                                        // Any other message type ends the loop as no reply.
                                        Check_PR_Swap_Response_PDTestResult.UpdateTestResult(TestResult.Fail);
                                        Check_PR_Swap_Response_PDTestResult.UpdateTestDesc("UUT not respond to PR_Swap message.", -1, false);
                                    }
                                    #endregion Other Packets
                                }
                                else
                                {
                                    // Test Failed as may be UUT not respond to Pr_Swap.
                                    isContinue = false;
                                    Check_PR_Swap_Response_PDTestResult.UpdateTestResult(TestResult.Fail);
                                    Check_PR_Swap_Response_PDTestResult.UpdateTestDesc("UUT not respond to PR_Swap message.", -1, false);
                                }
                            }
                            else
                            {
                                // Test Failed as may be UUT not respond to Pr_Swap.
                                isContinue = false;
                                Check_PR_Swap_Response_PDTestResult.UpdateTestDesc("UUT not respond to PR_Swap message", -1, false);
                                Check_PR_Swap_Response_PDTestResult.UpdateTestResult(TestResult.Fail);
                            }

                        }
                        else
                        {
                            // No PR_Swap sequence was found in the capture, so the revision as a
                            // whole is Blocked and the loop stops.
                            isContinue = false;
                            revTestResult.UpdateTestDesc(string.Format("Tester failed to initiate {0} PD Message", MsgType.PR_SWAP.DeclaredName()), -1, false);
                            revTestResult.UpdateTestResult(TestResult.Blocked);
                        }
                    }
                }
                else
                {
                    revTestResult.UpdateTestDesc("Check the Check ID assertion and confirm the failure", -1, false);
                    revTestResult.UpdateTestResult(TestResult.Blocked);
                }


                // All fourteen sub-results are attached in a fixed order. AddTestResult skips
                // those still at NA.
                AddTestResult(revTestResult, Check_PR_Swap_Response_PDTestResult);
                AddTestResult(revTestResult, Check_UUT_vSafe5VBeforeAcceptGoodCRC_PDTestResult);
                AddTestResult(revTestResult, Check_UUT_tNewSrc_PDTestResult);
                AddTestResult(revTestResult, Check_UUT_AcceptGoodCRC_PDTestResult);
                AddTestResult(revTestResult, Check_UUT_tPSTransition_PDTestResult);
                AddTestResult(revTestResult, Check_UUT_tSrcReady_Clock_PDTestResult);
                AddTestResult(revTestResult, Check_UUT_vSrcSlewPosVal_PDTestResult);
                AddTestResult(revTestResult, Check_UUT_vSrcSlewNegVal_PDTestResult);
                AddTestResult(revTestResult, Check_UUT_vSrcNew_PDTestResult);
                AddTestResult(revTestResult, Check_UUT_PS_RDY_PDTestResult);
                AddTestResult(revTestResult, Check_Accept_PDTestResult);
                AddTestResult(revTestResult, Check_PS_RDY_PDTestResult);
                AddTestResult(revTestResult, Check_PS_RDY_SOP_PDTestResult);
                AddTestResult(revTestResult, Source_Cap_mismatches_VIF_FWImple_PDTestResult);
            }
            catch (Exception e)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(e);
                // An exception marks the revision Blocked and still attaches every sub-result, so
                // checks graded before the failure stay visible.
                revTestResult.UpdateTestDesc("Validation stopped due to an exception. Check the protocol capture and confirm the failure.", -1, false);
                revTestResult.UpdateTestResult(TestResult.Blocked);
                foreach (PDTestResult checkResult in new PDTestResult[] { Check_PR_Swap_Response_PDTestResult, Check_UUT_vSafe5VBeforeAcceptGoodCRC_PDTestResult, Check_UUT_tNewSrc_PDTestResult,
                    Check_UUT_AcceptGoodCRC_PDTestResult, Check_UUT_tPSTransition_PDTestResult, Check_UUT_tSrcReady_Clock_PDTestResult, Check_UUT_vSrcSlewPosVal_PDTestResult,
                    Check_UUT_vSrcSlewNegVal_PDTestResult, Check_UUT_vSrcNew_PDTestResult, Check_UUT_PS_RDY_PDTestResult, Check_Accept_PDTestResult, Check_PS_RDY_PDTestResult, Check_PS_RDY_SOP_PDTestResult, Source_Cap_mismatches_VIF_FWImple_PDTestResult })
                {
                    AddTestResult(revTestResult, checkResult);
                }
            }

        }
        /// <summary>
        /// Collects the tester Request message that opens each Request AMS between the two AMS
        /// indices, in capture order. If an exception is thrown, whatever was collected before it
        /// is returned.
        /// </summary>
        private List<PDMessage> PDOTransitionValidation(int iStIndex, int iSpIndex)
        {
            List<PDMessage> reqPacketInLoop = new List<PDMessage>();
            try
            {
                int iAmsNum = 0;
                int iSearchStIndex = iStIndex;

                // The counter only limits the number of searches to iSpIndex − iStIndex. Each
                // search starts just past the last AMS found, and a miss leaves the start
                // unchanged.
                for (int i = iStIndex; i < iSpIndex; i++)
                {

                    GetDesiredAMS_Param ForRequestSeqParam = new GetDesiredAMS_Param(iSearchStIndex, iSpIndex, AMSName.Request, SOP_TYPE.SOP,
                                                                    false, false, false);

                    AtomicMessageSequence amsRequest = m_ObjPD2Helper.GetDesiredAMS(ForRequestSeqParam);

                    if (amsRequest != null)
                    {
                        // Moving the start past this AMS means each following search can only find
                        // a later Request.
                        iSearchStIndex = amsRequest.AmsIndex + 1;
                        iAmsNum = iAmsNum + 1;

                        int reqPDmsgIndex = amsRequest.ExpAMS.AmsElement[0].ObtainedPDMsgIndex;

                        // A negative obtained index means the Request packet was not matched, so
                        // it is skipped. The AMS still moves the search start forward.
                        if (reqPDmsgIndex < 0)
                            continue;

                        PDMessage reqPDMsg = null;
                        reqPDMsg = m_ObjConfHelp.StrmServ.ObjCClinestreamer_PortA.TotalmsgList[reqPDmsgIndex];

                        reqPacketInLoop.Add(reqPDMsg);
                    }
                }
            }
            catch (Exception e)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(e);
            }
            return reqPacketInLoop;
        }


        #region PDO Tests
        /// <summary>
        /// Attaches a sub-result only when both results exist and the sub-result has moved off NA.
        /// Checks that never ran therefore do not appear.
        /// </summary>
        private void AddTestResult(PDTestResult revTestResult, PDTestResult valTestResult)
        {
            try
            {
                if (revTestResult != null && valTestResult != null && valTestResult.TestResult != TestResult.NA)
                    revTestResult.AddTest(valTestResult);
            }
            catch (Exception e)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(e);

            }
        }

        #endregion PDO Tests


        /// <summary>
        /// Check Ttransition for new voltage
        /// </summary>
        /// <param name="valSixTestResult"></param>
        /// <param name="pdoIndexElement"></param>
        /// <param name="currentPowerProfile"></param>
        /// <param name="acceptGoodCRCPdMsg"></param>
        /// <param name="currentReqPdMsg"></param>
        private void Validate_vNewAccept_As6(PDTestResult valSixTestResult, PDOElement pdoIndexElement, PowerProfile currentPowerProfile, PDMessage acceptGoodCRCPdMsg, PDMessage currentReqPdMsg, ref bool isPpsFound)
        {
            try
            {
                double root5VoltMin = 0; double root5VoltMax = 0;

                double VStepVoltage;
                double measurementInterval;
                // Picks the time span for the measurement from the profile type and the requested
                // step, and reports whether the profile is PPS.
                isPpsFound = GetMeasuredInterval(currentPowerProfile, currentReqPdMsg, out VStepVoltage, out measurementInterval);

                GetVNewVoltage(ref root5VoltMin, ref root5VoltMax, currentPowerProfile);

                // Looks for a VBUS value within the vNew limits over measurementInterval, starting
                // at the end of the given message. In the caller that message is the tester
                // GoodCRC for the Accept.
                double voltageAtipAccept = AppFrameWork.FWAppObj.FWHost.RTDataManager.GetVoltageValueWithinLimits(VIChannel.Voltage, acceptGoodCRCPdMsg.dStopTime, measurementInterval, root5VoltMin, root5VoltMax, true);

                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Debug, string.Format("PS.SNK.2 Voltage at Accept GoodCRC message :{0} V and VStepVoltage {1}V,VNew max {2}V,time {3}sec current protocol index {4}"
                    , voltageAtipAccept, VStepVoltage, root5VoltMax, measurementInterval, currentReqPdMsg.ActualGlobalIndex), DebLogIdentifier.Atlas);

                // Inclusive range check: a value on either limit gives Warning, and anything
                // outside gives Fail.
                TestResult tstResult = (voltageAtipAccept >= root5VoltMin && voltageAtipAccept <= root5VoltMax) ? (TestResult.Warning) : (TestResult.Fail);

                valSixTestResult.UpdateTestResult(tstResult);

                string pdoIdxMsg = pdoIndexElement != null ? string.Format(" #{0}", pdoIndexElement.DecValue) : string.Empty;
                valSixTestResult.UpdateTestDesc(string.Format("[{0}]{1} PDO{2}: Measured VBUS voltage at Accept message: {3}V. Expected range[{4}V ~ {5}V]",
                                                    tstResult.DeclaredName(), currentPowerProfile.supplyType.DeclaredName(), pdoIdxMsg, Math.Round(voltageAtipAccept, 5), root5VoltMin, root5VoltMax), -1, false);

            }
            catch (Exception e)
            {

                PDValidationHelper.LogExceptionIntoDebugLogger(e);
            }
        }

        /// <summary>
        /// Returns true only for a PPS profile whose previous step could be measured. Fixed
        /// profiles, and programmable profiles without a measurable step, use the SPR transition
        /// limit. Battery and Variable profiles leave the interval at 0.
        /// </summary>
        private bool GetMeasuredInterval(PowerProfile currentPowerProfile, PDMessage currentReqPdMsg, out double VStepVoltage, out double measurementInterval)
        {
            VStepVoltage = 0;
            measurementInterval = 0;
            bool isPpsFound = false;
            try
            {
                // The millisecond limit is divided by PDSpecLimits.Thousand, so the interval is in
                // the seconds used by the capture time stamps.
                double tSrcTransReqMax_SPR_sec = PDSpecLimits.tSrcTransReqMax_SPR_ms / PDSpecLimits.Thousand;

                if (currentPowerProfile.supplyType == PowerSupplyType.FixedSupply)
                {
                    measurementInterval = tSrcTransReqMax_SPR_sec;
                }
                else if (currentPowerProfile.supplyType == PowerSupplyType.ProgrammableSupply)
                {
                    // If no step can be measured, the SPR limit is used and false is returned
                    // before the PPS and AVS checks run.
                    if (!GetVStepVoltage(currentReqPdMsg, out VStepVoltage))
                    {
                        measurementInterval = tSrcTransReqMax_SPR_sec;
                        return isPpsFound;
                    }

                    if (currentPowerProfile.PrgPwrSupplyType == ProgrammablePowerSupplyType.PPS)
                    {
                        isPpsFound = true;
                        // A step within the PPS small-step range uses tPpsSrcTransSmall; larger
                        // steps use the SPR limit. For example, a step from 5.0 V to 5.1 V gives
                        // 0.1 V, which is compared with that range.
                        measurementInterval = (VStepVoltage >= PDSpecLimits.vPpsSmallStep_Min && VStepVoltage <= PDSpecLimits.vPpsSmallStep_Max) ?
                                                    PDSpecLimits.tPpsSrcTransSmall : tSrcTransReqMax_SPR_sec;
                    }
                    else if (currentPowerProfile.PrgPwrSupplyType == ProgrammablePowerSupplyType.AVS)
                    {
                        // AVS gets its own small-step limit but is not flagged as PPS, so the
                        // caller's isPpsPdo stays false.
                        measurementInterval = (VStepVoltage >= PDSpecLimits.vAvsSmallStep_Min && VStepVoltage <= PDSpecLimits.vAvsSmallStep_Max) ?
                                                    PDSpecLimits.tAvsSrcTransSmall : tSrcTransReqMax_SPR_sec;
                    }

                }
            }
            catch (Exception e)
            {

                PDValidationHelper.LogExceptionIntoDebugLogger(e);
            }

            return isPpsFound;
        }

        /// <summary>
        /// Measures the requested voltage step between this Request and the Request just before it,
        /// looking no further back than the last Source_Capabilities. Returns true only when that
        /// earlier Request selects a programmable profile and both Requests carry an operating
        /// voltage.
        /// </summary>
        private bool GetVStepVoltage(PDMessage reqPdMsg, out double VStepVoltage)
        {
            VStepVoltage = 0;
            try
            {
                int reqIndex = reqPdMsg.ActualGlobalIndex;

                // Finds the last Source_Capabilities at or before the Request. If there is none,
                // the backward search is allowed to reach index 0.
                var latestGoodCrcPdMessage = objCurrentIterationDetail.msgList.FindLast(x => x.msgType == MsgType.Source_Capabilities && x.msgTypeSec == MsgTypeSec.Source_Capabilities && x.ActualGlobalIndex <= reqIndex);
                int lastSrcCap = latestGoodCrcPdMessage == null ? 0 : latestGoodCrcPdMessage.ActualGlobalIndex;

                // msgList is indexed by ActualGlobalIndex here, so the two are expected to match.
                // The walk runs backward from the message just before the Request.
                for (int index = reqIndex - 1; index >= lastSrcCap; index--)
                {
                    var prevPdMsg = objCurrentIterationDetail.msgList[index];

                    // Messages that are not Requests are passed over. The first Request found
                    // decides the result.
                    if (prevPdMsg.msgType != MsgType.Request)
                        continue;

                    UsbPDHelper.TryGetPayloadMsgElement(prevPdMsg.PdoList, PDOEnum.RQSTObjPosition, out PDOElement prevObjPosElement);
                    int prevObjPos = prevObjPosElement == null ? -1 : (int)prevObjPosElement.DecValue;

                    // Maps the earlier Request's object position to an entry in PDOTransList. A
                    // missing position gives −1, and −1 or index 0 ends the search with false.
                    int prevObjPosIdx = PDOTransList.FindIndex(x => x.Index == prevObjPos);

                    if (prevObjPosIdx > 0 && PDOTransList[prevObjPosIdx].supplyType == PowerSupplyType.ProgrammableSupply)
                    {
                        UsbPDHelper.TryGetPayloadMsgElement(prevPdMsg.PdoList, PDOEnum.RQSTOpVoltage, out PDOElement prevPdoVoltage);
                        UsbPDHelper.TryGetPayloadMsgElement(reqPdMsg.PdoList, PDOEnum.RQSTOpVoltage, out PDOElement currentPdoVoltage);

                        if (prevPdoVoltage != null && currentPdoVoltage != null)
                        {
                            FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Debug,
                                   $"Previous Request: {prevPdMsg.msgType.DeclaredName()}-{prevPdMsg.ActualGlobalIndex} = Voltage: {prevPdoVoltage.DecValue}V" +
                                   $"Current Request: {reqPdMsg.msgType.DeclaredName()}-{reqIndex} = Voltage: {currentPdoVoltage.DecValue}V."
                                , DebLogIdentifier.Atlas);

                            // Step = current operating voltage minus previous. For example, 5.10 V
                            // after 5.00 V gives 0.10 V; a downward request gives a negative step.
                            VStepVoltage = currentPdoVoltage.DecValue - prevPdoVoltage.DecValue;
                            return true;
                        }
                        else
                        {
                            // The earlier Request lacks an operating voltage, so the search stops
                            // instead of looking further back.
                            break;
                        }
                    }
                    else
                    {
                        break;
                    }
                }
            }
            catch (Exception e)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger($"{System.Reflection.MethodBase.GetCurrentMethod().Name}{e.ToString()}");
            }
            // Reached when no usable earlier Request was found or an exception was thrown.
            // VStepVoltage stays 0.
            return false;
        }

        /// <summary>
        /// Validate vNewMin < Result < vNewMax at PS_RDY pkt
        /// </summary>
        /// <param name="valTenTestResult"></param>
        /// <param name="psRdyPdMsg"></param>
        /// <param name="vNewMin"></param>
        /// <param name="vNewMax"></param>
        /// <param name="dPrsntVolt"></param>
        /// <param name="currentPowerProfile"></param>
        /// <param name="pdoIndexElement"></param>
        private void ValidateVNewAtPsRdy_As10(PDTestResult valTenTestResult, PDMessage psRdyPdMsg, double vNewMin, double vNewMax, double dPrsntVolt, PowerProfile currentPowerProfile, PDOElement pdoIndexElement)
        {
            try
            {
                double VoltageAtVSrcNewMax = psRdyPdMsg.dStopTime + 0.05;

                double VBUS_avg_val, sampleRange, measurementEndTime;
                // Averages VBUS over 0.0015 s, starting 0.05 s after PS_RDY ends.
                VBUS_avg_val = AppFrameWork.FWAppObj.FWHost.RTDataManager.GetAverageValue(VIChannel.Voltage, psRdyPdMsg.dStopTime + 0.05, 0.0015, out sampleRange, out measurementEndTime, true);

                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Debug,
                        "Voltage at psRDY message :" + VBUS_avg_val.ToString() + " V", DebLogIdentifier.Atlas);

                // The vNewMin and vNewMax passed in are replaced by ±5% of the new voltage. For
                // example, 9 V gives 8.55 V to 9.45 V.
                vNewMin = dPrsntVolt - (dPrsntVolt * 0.05);
                vNewMax = dPrsntVolt + (dPrsntVolt * 0.05);

                // For exactly 5 V the upper limit is raised from 5.25 V to 5.5 V, so the range
                // becomes 4.75 V to 5.5 V.
                if (dPrsntVolt == 5) //vNew max as per spec for 5V
                    vNewMax = 5.5;

                // The average is rounded to two decimals before the inclusive range check. For
                // example, 9.454 V rounds to 9.45 V and passes the 9 V range.
                VBUS_avg_val = Math.Round(VBUS_avg_val, 2);
                valTenTestResult.UpdateTestResult((VBUS_avg_val >= vNewMin && VBUS_avg_val <= vNewMax) ? (TestResult.Warning) : (TestResult.Fail));

                string pdoIdxMsg = pdoIndexElement != null ? string.Format(" PDO #{0}", pdoIndexElement.DecValue) : string.Empty;
                valTenTestResult.UpdateTestDesc(string.Format("{0} {1}: Measured VBUS voltage at PS_RDY {2}V. Expected range[{3}V ~ {4}V]",
                    currentPowerProfile.supplyType.DeclaredName(), pdoIdxMsg, Math.Round(VBUS_avg_val, 5), vNewMin, vNewMax), -1, false);

            }
            catch (Exception e)
            {

                PDValidationHelper.LogExceptionIntoDebugLogger(System.Reflection.MethodBase.GetCurrentMethod().Name + e.ToString());
            }
        }

        /// <summary>
        /// Fills the vSrcNew limits for the profile's supply type, voltage and current from
        /// PowerHelper. If an exception is thrown, the caller's values are left as they were.
        /// </summary>
        private void GetVNewVoltage(ref double vNewMin, ref double vNewMax, PowerProfile currentPowerProfile)
        {
            try
            {
                vNewMin = objPowerHelper.Find_vSrcNew_Min_Voltage(currentPowerProfile.supplyType, currentPowerProfile.Voltage, 0, currentPowerProfile, currentPowerProfile.Current);
                vNewMax = objPowerHelper.Find_vSrcNew_Max_Voltage(currentPowerProfile.supplyType, currentPowerProfile.Voltage, 0);
            }
            catch (Exception e)
            {

                PDValidationHelper.LogExceptionIntoDebugLogger(System.Reflection.MethodBase.GetCurrentMethod().Name + e.ToString());
            }
        }
        #endregion VALIDATION

    }
}
