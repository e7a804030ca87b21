/*
 * Runs a USB Power Delivery sink test: the tester swaps power roles with the device, then steps
 * each source profile through a ladder of load levels and Requests, and judges the device's
 * replies and the VBUS voltage. Configure builds the tester's message group that follows the
 * PR_Swap. That group holds a PS_RDY set-up and a PR_Swap request, then for each chosen profile a
 * load step, a request configuration and a Request at 0, 25, 50, 75, 100, 75, 50, 25 and 0 percent
 * of the profile current. When the firmware-implementation flag is set, Validate takes each PD
 * mode the helper recorded, cuts that mode's slice out of the captured message and AMS lists, and
 * passes it to ValidateMultipleRequestLoad. That method checks the PR_Swap reply, vSafe5V and
 * tNewSrc, then sends each Request through ValidateTransition to the current-step, voltage-step
 * and Accept/PS_RDY timing checks. The sub-results are gathered under one result per mode, and
 * only those that received a verdict are kept.
 */
using AppFrameWork;
using SelvaDex;
using NorveVo;
using BeltaRex;
using System;
using System.Collections.Generic;
using System.Linq;

namespace USB_PDModule.USBPD_Rev2.Power_tests
{
    /// <summary>
    /// Runs only for Consumer_Provider and DRP devices. Both Configure and Validate mark every
    /// other device type as not applicable.
    /// </summary>
    class TEST_PD_PS_SNK_3_Multiple_Request_Load_Test_Post_PRSwap : USBPD_2_TestCase
    {
        /// <summary>
        /// Profiles chosen for Requests while m_SupportedPDVersion is PRS: only constant, variable
        /// and battery entries. AddRange appends, so each construction pass adds to whatever
        /// earlier passes left here.
        /// </summary>
        List<PowerProfile> PDOTransListForRev2 = new List<PowerProfile>();
        /// <summary>
        /// Profiles chosen for Requests in any mode other than PRS, where every VIF profile is
        /// taken. It is filled by appending in GetPDOReqConfigure, like the list above.
        /// </summary>
        List<PowerProfile> PDOTransListForRev3 = new List<PowerProfile>();
        /// <summary>
        /// Expected profile sequence for the mode being validated. Validate replaces it for each
        /// mode from the power helper. ValidateMultipleRequestLoad uses it both as the upper bound
        /// on how many Requests may be checked and to look up the profile behind each Request.
        /// </summary>
        List<PowerProfile> PDOTransList = new List<PowerProfile>();
        /// <summary>
        /// Decides which profiles GetPDOReqConfigure puts into Requests: PRS keeps only constant,
        /// variable and battery profiles, and any other value keeps all of them. Configure switches
        /// it between its two constructions.
        /// </summary>
        public override SupportedPDMode m_SupportedPDVersion { get; set; }

        /// <summary>
        /// Supplies the vSrcNew limits, the expected load-transition profile list, the
        /// source-capabilities check and the VBUS window checks. It is created after the base
        /// constructor has run, from m_ObjConfHelp and m_ObjPD2Helper as they stand at that point.
        /// </summary>
        private PowerHelper objPowerHelper = null;
        /// <summary>
        /// Starts in the combined PRS_SRSNK mode and records whether the host runs the firmware
        /// implementation of this test. That flag decides whether Configure builds the message
        /// group itself, and whether Validate's per-mode loop checks anything.
        /// </summary>
        public TEST_PD_PS_SNK_3_Multiple_Request_Load_Test_Post_PRSwap(TestCaseHelper.TestCaseDetails objtstCaseDetails, USBPDConfigHelper tstrUtil, PDValidationHelper valHelper)
          : base(objtstCaseDetails, tstrUtil, valHelper)
        {
            m_SupportedPDVersion = SupportedPDMode.PRS_SRSNK;
            objPowerHelper = new PowerHelper(m_ObjConfHelp, m_ObjPD2Helper);

            // The flag is read once, here; the bool is copied, so a later change on the host is
            // not seen by this instance.
            IsFWImple = AppFrameWork.FWAppObj.FWHost.PDMCurrentTestFWImpl;
        }

        /// <summary>
        /// Sets the tester to accept a PR_Swap before the base set-up runs, then lowers the
        /// sub-sampling ratio. The ratio is written after base.PreConfigure returns, so it replaces
        /// any value the base writes to the same field. The result is the base's return value, or
        /// false if anything throws.
        /// </summary>
        public override bool PreConfigure()
        {
            bool result = false;
            try
            {
                m_ObjConfHelp.m_PR_Swap_Resp = PR_SWAP_ENUM.Accept_PR_Swap;
                result = base.PreConfigure();

                //Change samplingRatio
                m_ObjConfHelp.m_Stmr_Requisites.SubSamplingRatio = (int)ModuleHelper.SetSamplingRatio(6, false, 100);
            }
            catch (Exception ee)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ee);
            }
            return result;
        }

        /// <summary>
        /// Appends to MessageGroup_AfterPDC, in order: a PS_RDY configuration, a PR_Swap request,
        /// the load and Request ladder from GetPDOReqConfigure, and an assertion-timestamp marker.
        /// It then sets the dual-role tester field and returns the result of base.Configure. Each
        /// step calls a controller method that writes m_databuffer_PDC and at once copies that
        /// shared buffer into a new FwMsgCfg. Each copy must therefore follow its own call before
        /// the next call overwrites the buffer. With two profiles the group gains 2 + (1 + 2 × 27)
        /// + 1 = 58 messages.
        /// </summary>
        public override bool ConstructAfterPDCMessageGroup()
        {
            bool result = false;
            try
            {
                FwMsgGrp grpIni = m_ObjConfHelp.MessageGroup_AfterPDC;

                FwMsgCfg ctsMsgm_PRSwap = new FwMsgCfg(false, false, SOP_TYPE.SOP, true);
                // The PS_RDY settings are written into the shared buffer first; the message copied
                // from them heads the group, ahead of the PR_Swap.
                m_ObjConfHelp.m_objPDCtrl.Config_PS_RDY(PS_RDY_Type.BurstPulse, true, true, 700, true, true);
                ctsMsgm_PRSwap.MsgHdrPld.AddRange(m_ObjConfHelp.m_objPDCtrl.m_databuffer_PDC);
                grpIni.msgList.Add(ctsMsgm_PRSwap);

                FwMsgCfg compMsg_PRSrc_Cap = new FwMsgCfg(false, false, SOP_TYPE.SOP, true);
                // Writes the PR_Swap request into the buffer. The copy on the next line must
                // happen before GetPDOReqConfigure reuses the buffer.
                m_ObjConfHelp.m_objPDCtrl.SendPRSwap(PR_SWAP_ENUM.Request, false, false);
                compMsg_PRSrc_Cap.MsgHdrPld.AddRange(m_ObjConfHelp.m_objPDCtrl.m_databuffer_PDC);
                grpIni.msgList.Add(compMsg_PRSrc_Cap);

                // Appends the load ladder and the Requests between the PR_Swap and the marker. If
                // the VIF yields no profiles, nothing is added here and the marker follows the
                // PR_Swap directly.
                GetPDOReqConfigure();

                // Deliberately added to avoid false Response for the input received from initial set up
                FwMsgCfg compMsg_PDC2 = new FwMsgCfg(false, false, SOP_TYPE.SOP, true);
                // The marker closes the group, after every load step and Request, and carries a
                // longer transmit timer than the load steps.
                compMsg_PDC2.TxTimer = 1000;
                m_ObjConfHelp.m_objPDCtrl.InsertAssertionMessageListTimestamp(1, 1);
                compMsg_PDC2.MsgHdrPld.AddRange(m_ObjConfHelp.m_objPDCtrl.m_databuffer_PDC);
                grpIni.msgList.Add(compMsg_PDC2);

                // For DRP, Consumer_Only and Consumer_Provider devices the dual-role-power flag is
                // forced to 1. For any other type it keeps whatever value m_iDualRolePower already
                // held. Either way, that value goes into the tester fields below.
                if (ModuleHelper.DUTType == USBPDDeviceType.DRP || ModuleHelper.DUTType == USBPDDeviceType.Consumer_Only || ModuleHelper.DUTType == USBPDDeviceType.Consumer_Provider)
                    m_ObjConfHelp.m_iDualRolePower = 1;
                TesterFields_Validation newTestFields = new TesterFields_Validation(0, m_ObjConfHelp.m_iDualRolePower, 0);
                m_ObjPD2Helper.UpdateTesterField_BU_Validation(newTestFields);

                // base.Configure runs only after the group is complete, so it sees every message
                // appended above; its return value is this method's result.
                result = base.Configure();
            }
            catch (Exception ee)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ee);
            }
            return result;
        }

        /// <summary>
        /// For Consumer_Provider and DRP devices, either defers to the base (firmware path) or
        /// builds the after-PDC group twice: first in PRS mode, then, after clearing the list, in
        /// SRSNK mode. Only the second construction's messages stay in the group. The first still
        /// leaves its side effects, such as profiles appended to PDOTransListForRev2 and its own
        /// base.Configure call. Tester communication is off during construction, and the finally
        /// block turns it back on for every path, including exceptions and not-applicable devices.
        /// </summary>
        public override bool Configure()
        {
            bool result = false;
            try
            {
                // Set before any branch, so it applies to every device type, including the
                // not-applicable ones.
                m_ObjPD2Helper.iMaxTimer = 180;

                if (ModuleHelper.DUTType == USBPDDeviceType.Consumer_Provider || ModuleHelper.DUTType == USBPDDeviceType.DRP)
                {
                    if (IsFWImple)
                    {
                        // In the firmware path the result is true whatever base.Configure returns.
                        result = true;
                        base.Configure();
                    }
                    else
                    {
                        m_ObjConfHelp.m_objPDCtrl.IsTesterCommEn = false;
                        RequestMessage Request_Message = new RequestMessage();
                        // A one-object request for object position 1, with both current arguments
                        // at 10, becomes the config helper's ReqMsg before either construction
                        // runs.
                        Request_Message.AddFixedVariableRequestDataObj(10, 10, 1, false, true, false, true, false, false);////PDO Count:1
                        m_ObjConfHelp.ReqMsg = Request_Message;
                        m_SupportedPDVersion = SupportedPDMode.PRS;
                        // PRS pass: GetPDOReqConfigure keeps only constant, variable and battery
                        // profiles and appends them to PDOTransListForRev2.
                        result = ConstructAfterPDCMessageGroup();
                        m_ObjConfHelp.MessageGroup_AfterPDC.msgList.Clear();//clear the previous state messages
                        // Turned off again so the second pass starts with communication off,
                        // whatever ran during the first pass.
                        m_ObjConfHelp.m_objPDCtrl.IsTesterCommEn = false;
                        m_SupportedPDVersion = SupportedPDMode.SRSNK;
                        // SRSNK pass: every VIF profile is used, and this call's result overwrites
                        // the first pass's result.
                        result = ConstructAfterPDCMessageGroup();//Construct the Message to execute second time
                    }
                }
                else
                {
                    // Not-applicable verdict for other device types; result stays false, and the
                    // finally block still re-enables tester communication.
                    ObjTestCaseDetails.TestResultObject.UpdateTestResult(TestResult.NA);
                    ObjTestCaseDetails.TestResultObject.UpdateTestDesc(string.Format("This {0} DUT type is not applicable for sink test case.", ModuleHelper.DUTType.DeclaredName()), -1);
                }
            }
            catch (Exception ee)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ee);
            }
            finally
            {
                m_ObjConfHelp.m_objPDCtrl.IsTesterCommEn = true;
            }
            return result;
        }

        /// <summary>
        /// Validates each entry of DictPDModeIndex, but only when the firmware-implementation flag
        /// is set; otherwise the loop adds no sub-results. For each mode it finds the start and
        /// stop indices of that mode's slice in the AMS list and in the captured message list. It
        /// then loads the expected load-transition profiles for the mode's spec revision into
        /// PDOTransList and collects that mode's checks under a named sub-result. An exception is
        /// logged, and the result built so far is returned.
        /// </summary>
        public override TestCaseHelper.PDTestResult Validate()
        {
            TestCaseHelper.PDTestResult revTestResult = new TestCaseHelper.PDTestResult("Validate Multiple Request Load Test Post PRSwap", "");
            try
            {
                if (ModuleHelper.DUTType == USBPDDeviceType.Consumer_Provider || ModuleHelper.DUTType == USBPDDeviceType.DRP)
                {
                    if (IsFWImple)
                    {
                        // Both timeouts are raised together before base.Validate, and only in the
                        // firmware path.
                        m_ObjConfHelp.MaxPktWaitTimeOut = 400;// changed to 400sec
                        m_ObjConfHelp.PacketReadWaitTimer_Sec = 400;
                    }


                    base.Validate();
                    // AMS list for port A, shared by every mode; each iteration looks only at its
                    // own index range within it.
                    List<AMS_validation.AtomicMessageSequence> amsList = m_ObjConfHelp.StrmServ.GetAMSList_PortA;

                    var dictPDModeIndex = m_ObjPD2Helper.m_SupportedPDModes_Details.DictPDModeIndex;
                    PD_Spec_Revision tuSpec_Revision = PD_Spec_Revision.Legacy;

                    // Reads entry i for i from 0 to Count − 1, so the entries must be reachable by
                    // exactly those indices.
                    for (int i = 0; i < dictPDModeIndex.Count; i++)
                    {
                        if (IsFWImple)
                        {
                            TestCaseHelper.PDTestResult valLegTestResult = new TestCaseHelper.PDTestResult("", "");
                            int iStAmsList;
                            int iSPAmsList;
                            tuSpec_Revision = dictPDModeIndex[i].rev;
                            List<PDMessage> msgList = m_ObjConfHelp.StrmServ.ObjCClinestreamer_PortA.TotalmsgList;
                            // Start and stop indices of mode i within amsList; they bound every
                            // AMS search made by the checks below.
                            m_ObjPD2Helper.m_SupportedPDModes_Details.GetAMSStSpInd(i, out iStAmsList, out iSPAmsList, amsList);
                            int iStAssertionList;
                            int iSpAssertionList;
                            // The matching bounds within the total captured message list, used by
                            // the check-ID lookups.
                            m_ObjPD2Helper.m_SupportedPDModes_Details.GetAssertionPacketStSpInd(i, out iStAssertionList, out iSpAssertionList, msgList);
                            CurrentIterationDetails objCurrentIterationDetail = new CurrentIterationDetails(msgList, iStAssertionList, iSpAssertionList, amsList, iStAmsList, iSPAmsList);
                            valLegTestResult.TestName = dictPDModeIndex[i].TestConditionName;
                            // Replaced before each mode, so the profile lookups in
                            // ValidateMultipleRequestLoad follow that mode's spec revision.
                            PDOTransList = objPowerHelper.GetE_LoadRequestTransition(tuSpec_Revision, true);
                            // Checks are written into valLegTestResult, named after the mode's
                            // test condition, which is then added under the overall result.
                            ValidateMultipleRequestLoad(valLegTestResult, objCurrentIterationDetail, dictPDModeIndex[i].rev);
                            revTestResult.AddTest(valLegTestResult);
                        }
                    }
                }
                else
                {
                    // Not-applicable verdict on the overall result; no mode is checked.
                    revTestResult.UpdateTestResult(TestResult.NA);
                    revTestResult.UpdateTestDesc(string.Format("This {0} type is not applicable for this test case.", OriginType.DUT.DeclaredName()), -1);
                }
            }
            catch (Exception ee)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ee);
            }
            return revTestResult;
        }

        /// <summary>
        /// Reads the source profiles from the VIF and picks those to request: in PRS mode only
        /// constant, battery and variable ones, in any other mode all of them. The chosen list is
        /// appended to the matching revision list and passed to Send_All_Request, keeping VIF
        /// order, so the Requests are sent in that order. If the VIF gives no profiles, neither
        /// list changes and no load or Request messages are added.
        /// </summary>
        public void GetPDOReqConfigure()
        {
            try
            {
                List<PowerProfile> PPSPROfile = new List<PowerProfile>();
                m_ObjConfHelp.GetPDOFromVIF(ref PPSPROfile, true);

                if (PPSPROfile.Count > 0)
                {
                    List<PowerProfile> TargProfile = new List<PowerProfile>();
                    if (m_SupportedPDVersion == SupportedPDMode.PRS)
                    {
                        for (int i = 0; i < PPSPROfile.Count; i++)
                        {
                            // PPS and any other supply type are left out in this mode.
                            if (PPSPROfile[i].supplyType == PowerSupplyType.CONSTANT || PPSPROfile[i].supplyType == PowerSupplyType.BL_LIMTED || PPSPROfile[i].supplyType == PowerSupplyType.VARIABLE)
                            {
                                TargProfile.Add(PPSPROfile[i]);
                            }
                        }
                        // Appended, not replaced, so repeated PRS passes accumulate entries.
                        PDOTransListForRev2.AddRange(TargProfile);
                    }
                    else
                    {
                        // Every profile, PPS included, is requested in this mode.
                        TargProfile.AddRange(PPSPROfile);
                        PDOTransListForRev3.AddRange(TargProfile);
                    }
                    Send_All_Request(TargProfile);
                }

            }
            catch (Exception ee)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ee);
            }
        }

        /// <summary>
        /// Appends to the after-PDC group one zero-load step. Then, for each profile and each of
        /// the nine load percentages, it appends three messages: a load step, a request
        /// configuration, and the Request itself with its data object as payload. For n profiles
        /// that is 1 + 27n messages; with three profiles, 82. Each FwMsgCfg copies m_databuffer_PDC
        /// right after the controller call that wrote it, so the calls and copies must stay paired
        /// in this order.
        /// </summary>
        private void Send_All_Request(List<PowerProfile> PDOList)
        {
            try
            {
                // The load ramps up from 0 to 100 and back to 0 in steps of 25, nine entries in
                // all. Each profile gets a Request at every entry: two at 0, two each at 25, 50
                // and 75, and one at 100.
                List<double> reqPctl = new List<double>();
                reqPctl.Add(0);
                reqPctl.Add(25);
                reqPctl.Add(50);
                reqPctl.Add(75);
                reqPctl.Add(100);
                reqPctl.Add(75);
                reqPctl.Add(50);
                reqPctl.Add(25);
                reqPctl.Add(0);

                FwMsgGrp grpIni = m_ObjConfHelp.MessageGroup_AfterPDC;

                //request current zero
                FwMsgCfg setCur = new FwMsgCfg(false, false, SOP_TYPE.SOP, true);
                // The opening zero-load step waits longer than the later load steps, which use
                // 250.
                setCur.TxTimer = 2000;
                // The load is set to 0.0 before any Request, so the first profile's ladder starts
                // from no load. The fifth argument is false here and true in the per-step calls.
                m_ObjConfHelp.m_objPDCtrl.ConfigEload(1, 0.0, true, 0, false, 100, VCONNLoading.Max, true);
                setCur.MsgHdrPld.AddRange(m_ObjConfHelp.m_objPDCtrl.m_databuffer_PDC);
                grpIni.msgList.Add(setCur);

                for (int PDOInd = 0; PDOInd < PDOList.Count; PDOInd++)
                {
                        for (int PCT_ind = 0; PCT_ind < reqPctl.Count; PCT_ind++)
                        {
                            FwMsgCfg setPPSCur = new FwMsgCfg(false, false, SOP_TYPE.SOP, true);

                            double pct = reqPctl[PCT_ind];

                            // Load current is the profile current scaled by the step: a 3 A
                            // profile at 75 gives 2.25, and at 0 it gives 0.
                            m_ObjConfHelp.m_objPDCtrl.ConfigEload(1, PDOList[PDOInd].Current * (pct / 100), true, 0, true, 100, VCONNLoading.Max, true);
                            setPPSCur.TxTimer = 250;
                            setPPSCur.MsgHdrPld.AddRange(m_ObjConfHelp.m_objPDCtrl.m_databuffer_PDC);
                            grpIni.msgList.Add(setPPSCur);


                            RequestMessage msgPRRe = new RequestMessage();
                            // Fixed and variable profiles share the fixed request data object
                            // layout; PPS builds its own. A battery profile still gets its load
                            // steps, but msgPRRe stays empty for it.
                            if (PDOList[PDOInd].supplyType == PowerSupplyType.CONSTANT || PDOList[PDOInd].supplyType == PowerSupplyType.VARIABLE)
                            {
                                // Fixed and variable requests carry Current × 100 and Current ×
                                // pct, both on the same hundredth scale. For a 3 A profile at 50
                                // they are 300 and 150, at 100 both are 300, and at the zero step
                                // the second value is 0.
                                if (pct == 0)
                                {
                                    msgPRRe.AddFixedVariableRequestDataObj((uint)PDOList[PDOInd].Current * 100, (uint)(PDOList[PDOInd].Current * pct), (uint)PDOList[PDOInd].Index, false, true, false, false, false, false);//PDO Count:1
                                }
                                else
                                    msgPRRe.AddFixedVariableRequestDataObj((uint)(PDOList[PDOInd].Current * 100), (uint)(PDOList[PDOInd].Current * pct), (uint)PDOList[PDOInd].Index, false, true, false, false, false, false);//PDO Count:1
                                // Writes the request configuration into the shared buffer; it is
                                // copied into compMsg_Req a few lines below.
                                m_ObjConfHelp.m_objPDCtrl.RequestPacketSetting(USbRegCode.MSGHDRRESPONSE, Request_Cfg_Type.Receive, msgPRRe);
                            }
                            else if (PDOList[PDOInd].supplyType == PowerSupplyType.PPS)
                            {
                                // PPS requests carry Current × 20 and Voltage × 50: a 3 A, 5 V
                                // profile gives 60 and 250. The zero step sends 0 for the first
                                // value and every other step sends the same value, so for PPS only
                                // the load step changes across the ladder.
                                if (pct == 0)
                                {
                                    msgPRRe.AddProgramRequestDataObj(0, (uint)PDOList[PDOInd].Voltage * 50, (uint)PDOList[PDOInd].Index, false, true, false, false, false);//PDO Count:1
                                }
                                else
                                    msgPRRe.AddProgramRequestDataObj((uint)PDOList[PDOInd].Current * 20, (uint)PDOList[PDOInd].Voltage * 50, (uint)PDOList[PDOInd].Index, false, true, false, false, false);//PDO Count:1
                                // PPS counterpart of the configuration call, writing into the same
                                // shared buffer.
                                m_ObjConfHelp.m_objPDCtrl.RequestPacketSetting_PPS(USbRegCode.MSGHDRRESPONSE, Request_Cfg_Type.Receive, msgPRRe);
                            }

                            // Copies whatever the setting call above just left in the buffer;
                            // unlike the load-step messages, its second flag is true.
                            FwMsgCfg compMsg_Req = new FwMsgCfg(false, true, SOP_TYPE.SOP, true);
                            compMsg_Req.MsgHdrPld.AddRange(m_ObjConfHelp.m_objPDCtrl.m_databuffer_PDC);
                            grpIni.msgList.Add(compMsg_Req);

                            //send Request message with the request data object as payload
                            FwMsgCfg compMsg_Req_Resp = new FwMsgCfg(false, true, SOP_TYPE.SOP, false);
                            // The header is set to Request, and the payload is filled from the
                            // buffer after the next setting call.
                            compMsg_Req_Resp.UpdateHeader(MsgType.Request, 1, 1, false);
                            compMsg_Req_Resp.TxTimer = 1000;

                            if (PDOList[PDOInd].supplyType == PowerSupplyType.CONSTANT || PDOList[PDOInd].supplyType == PowerSupplyType.VARIABLE)
                            {
                                // Rewrites the buffer with the data object itself; the payload
                                // must be read before any later call overwrites it.
                                m_ObjConfHelp.m_objPDCtrl.RequestPacketSetting(USbRegCode.Payload, Request_Cfg_Type.Receive, msgPRRe);
                            }
                            else if (PDOList[PDOInd].supplyType == PowerSupplyType.PPS)
                            {
                                m_ObjConfHelp.m_objPDCtrl.RequestPacketSetting_PPS(USbRegCode.Payload, Request_Cfg_Type.Receive, msgPRRe);
                            }

                            byte[] PDC_Buffer = m_ObjConfHelp.m_objPDCtrl.m_databuffer_PDC;
                            // Assembles the payload from the last four buffer bytes,
                            // little-endian, so the final byte is the most significant. A buffer
                            // ending 0x2C, 0x91, 0x01, 0x13 gives 0x1301912C. A buffer shorter
                            // than four bytes throws, and the catch logs it, leaving the group
                            // with the messages added so far.
                            uint Payload = (uint)((PDC_Buffer[(PDC_Buffer.Length - 1)] << 24) | (PDC_Buffer[(PDC_Buffer.Length - 2)] << 16) | (PDC_Buffer[(PDC_Buffer.Length - 3)] << 8) | (PDC_Buffer[(PDC_Buffer.Length - 4)]));
                            compMsg_Req_Resp.UpdatePayload(new List<uint>() { Payload });
                            grpIni.msgList.Add(compMsg_Req_Resp);
                        }
                }
            }
            catch (Exception ee)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ee);
            }
        }

        /// <summary>
        /// Checks one PD mode in two phases. First it locates check ID 1 and the PR_Swap AMS in the
        /// mode's AMS range, then judges the device's reply, the vSafe5V level and the tNewSrc
        /// interval, repeating the search while the device answers Wait. On an Accept it locates
        /// check ID 12, runs the source-capabilities check, and then collects the tester's
        /// Requests, pairing each with a profile from PDOTransList for ValidateTransition. The
        /// fifteen sub-results are then added, skipping any still at None. An exception skips those
        /// additions entirely.
        /// </summary>
        private void ValidateMultipleRequestLoad(TestCaseHelper.PDTestResult revTestResult, CurrentIterationDetails objCurentIterationDetail, PD_Spec_Revision spec_Revision)
        {
            int iStAmsList = objCurentIterationDetail.iStAmsList;
            int iSPAmsList = objCurentIterationDetail.iSPAmsList;

            TestCaseHelper.PDTestResult valOneTestResult = new TestCaseHelper.PDTestResult("PR_Swap message response check", "[TEST.PD.PS.SNK.3#1");
            TestCaseHelper.PDTestResult valTwoTestResult = new TestCaseHelper.PDTestResult("UUT vSafe5V check", "TEST.PD.PS.SNK.3#2");
            TestCaseHelper.PDTestResult valThreeTestResult = new TestCaseHelper.PDTestResult("tNewSrc timer check", "TEST.PD.PS.SNK.3#3");
            TestCaseHelper.PDTestResult valFourTestResult = new TestCaseHelper.PDTestResult("Current decrease transition check", "TEST.PD.PS.SNK.3#4");
            TestCaseHelper.PDTestResult valFiveTestResult = new TestCaseHelper.PDTestResult("Current increase transition check", "TEST.PD.PS.SNK.3#5");
            TestCaseHelper.PDTestResult valSixTestResult = new TestCaseHelper.PDTestResult("tSrcTransition timer check", "TEST.PD.PS.SNK.3#6");
            TestCaseHelper.PDTestResult valSevenTestResult = new TestCaseHelper.PDTestResult("vSrcSlewPos and vSrcSlewNeg check", "TEST.PD.PS.SNK.3#7");
            TestCaseHelper.PDTestResult valEightTestResult = new TestCaseHelper.PDTestResult("vSrcValid limit check", "TEST.PD.PS.SNK.3#8");
            TestCaseHelper.PDTestResult valNineTestResult = new TestCaseHelper.PDTestResult("tSrcSettle_Max limits check", "TEST.PD.PS.SNK.3#9");
            TestCaseHelper.PDTestResult valTenTestResult = new TestCaseHelper.PDTestResult("UUT PS_RDY message check", "TEST.PD.PS.SNK.3#10");
            TestCaseHelper.PDTestResult valElevenTestResult = new TestCaseHelper.PDTestResult("After load vSrcNew limit check", "TEST.PD.PS.SNK.3#11");
            TestCaseHelper.PDTestResult valTwelveTestResult = new TestCaseHelper.PDTestResult("UUT Accept message check", "TEST.PD.PS.SNK.3#12");
            TestCaseHelper.PDTestResult valThirteenTestResult = new TestCaseHelper.PDTestResult("tPSTransition timer check", "TEST.PD.PS.SNK.3#13");
            TestCaseHelper.PDTestResult valFourteenTestResult = new TestCaseHelper.PDTestResult("tPSTransition timer check", "TEST.PD.PS.SNK.3#14");
            TestCaseHelper.PDTestResult valFifteenTestResult = new TestCaseHelper.PDTestResult("Check No Source Cap or Source Cap mismatches VIF", "TEST.PD.PS.SNK.3#15");
            // Number of Wait replies seen so far. It is passed to GetDesiredAMS on each retry, so
            // the search changes as Waits accumulate.
            int itCts_Cnt = 0;
            // Keeps the retry loop going; every outcome except Wait clears it.
            bool bValResult = true;
            // Shared across all Requests of this mode. It is passed by ref through
            // ValidateTransition and ValidateAssertionSix into ValidateSlewRate, so a change made
            // there carries on to the next Request. It starts at 1.
            double currPctl = 1;
            try
            {
                int iAssertionId = 1;
                // --It is used to keep track of the last Request Message that has been validated. 
                // --This index can be used as the starting index for finding the Source response message index
                // --Or the Transition assertion message index.

                int index = 0;
                int iStSpInd = 0;

                // Check ID 1 must be found before anything is judged; without it the whole mode is
                // marked incomplete and only the sub-results are added.
                AMS_validation.AtomicMessageSequence objAMS = m_ObjPD2Helper.FindAMSForCheckID(revTestResult, iAssertionId, objCurentIterationDetail, out index, out iStSpInd, AMS_validation.AMSName.Power_Sink_Capabilities_AMS);
                if (objAMS != null)
                {
                    //PR_Swap response check
                    //"Each PD Sink Port shall respond to a PR_Swap with ACCEPT or PR_SWAP followed by a SWAP response and follow the sequence below"                    
                    AMS_validation.GetDesiredAMS_Param amsParam = new AMS_validation.GetDesiredAMS_Param(iStAmsList, iSPAmsList, AMS_validation.AMSName.PR_Swap_AMS, SOP_TYPE.SOP);
                    // The first attempt uses a wait count of 0; later passes fetch again with the
                    // updated count.
                    AMS_validation.AtomicMessageSequence validateAMS = m_ObjPD2Helper.GetDesiredAMS(amsParam, true, itCts_Cnt);
                    int assertFailCnt = 0;
                    // The loop stops when a reply other than Wait is judged, when the Wait count
                    // passes nCtsWaitCount, or after nCtsWaitCount + 5 passes. With nCtsWaitCount
                    // at 2, a device answering Wait three times fails on the third.
                    while (bValResult && itCts_Cnt <= PDSpecLimits.nCtsWaitCount && assertFailCnt < PDSpecLimits.nCtsWaitCount + 5)
                    {
                        if (itCts_Cnt != 0)
                        {
                            validateAMS = m_ObjPD2Helper.GetDesiredAMS(amsParam, true, itCts_Cnt);
                        }
                        if (validateAMS != null)
                        {
                            // Element 1 holds the reply to the PR_Swap, so a sequence with one
                            // element or none means there was no reply.
                            if (validateAMS.ExpAMS.AmsElement.Count <= 1)
                            {
                                bValResult = false;
                                valOneTestResult.UpdateTestDesc(string.Format("{0} not respond to PR_Swap message", OriginType.DUT.DeclaredName()), -1);
                                valOneTestResult.UpdateTestResult(TestResult.Fail);
                            }
                            else
                            {
                                // Element 1's obtained index points into the total captured list,
                                // from which the reply message is fetched.
                                int iIndex = validateAMS.ExpAMS.AmsElement[1].ObtainedPDMsgIndex;
                                PDMessage msg = m_ObjConfHelp.StrmServ.ObjCClinestreamer_PortA.GetMessageFromTotallist(iIndex);
                                if (msg != null)
                                {
                                    valOneTestResult.MapPacketDetails(msg, null, null, false);
                                    // Only a device message counts here. An Accept sent by the
                                    // tester matches none of the branches below and falls to the
                                    // final else, which fails.
                                    if (msg.msgType == MsgType.Accept && !msg.IsTesterMsg)
                                    {
                                        bValResult = false;
                                        // The device accepted, so check 1 passes only if the VIF
                                        // declares Accepts_PR_Swap_As_Snk as YES; a missing field
                                        // or any other value fails.
                                        Status? acceptsPRSwapAsSnk = ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS(false).GetStaticPortElement(USB_PD_Module_C2_Enums.Accepts_PR_Swap_As_Snk);
                                        if (acceptsPRSwapAsSnk.HasValue)
                                        {
                                            valOneTestResult.UpdateTestDesc(string.Format("{0} respond Accept to PR_Swap message.{1} field value is {2}", OriginType.DUT.DeclaredName(), USB_PD_Module_C2_Enums.Accepts_PR_Swap_As_Snk.DeclaredName(), acceptsPRSwapAsSnk.Value.DeclaredName()), -1);
                                            if (acceptsPRSwapAsSnk.Value == Status.YES)
                                            {
                                                valOneTestResult.UpdateTestResult(TestResult.Pass);
                                            }
                                            else
                                            {
                                                valOneTestResult.UpdateTestResult(TestResult.Fail);
                                            }
                                        }
                                        else
                                        {
                                            valOneTestResult.UpdateTestDesc(string.Format("{0} respond Accept to PR_Swap message.{1} field is missing in VIF", OriginType.DUT.DeclaredName(), USB_PD_Module_C2_Enums.Accepts_PR_Swap_As_Snk.DeclaredName()), -1);
                                            valOneTestResult.UpdateTestResult(TestResult.Fail);
                                        }

                                        // Check for UUT VSafe5v applying voltage to Vbus line 
                                        if (validateAMS.ExpAMS.AmsElement.Count > 3)
                                        {
                                            // Element 3 is the message whose start time marks
                                            // where VBUS is sampled; the check needs more than
                                            // three elements to exist.
                                            int iIndex10 = validateAMS.ExpAMS.AmsElement[3].ObtainedPDMsgIndex;
                                            int iIndex9 = validateAMS.ExpAMS.AmsElement[2].ObtainedPDMsgIndex;
                                            PDMessage msg2 = m_ObjConfHelp.StrmServ.ObjCClinestreamer_PortA.GetMessageFromTotallist(iIndex10);
                                            if (msg2 != null)
                                            {
                                                double fstart = 0;
                                                double fstop = 0;
                                                // Samples VBUS over 5 ms from the start of that
                                                // message. The verdict uses the fstop output, not
                                                // the returned value fval.
                                                double fval = FWAppObj.FWHost.RTDataManager.GetAverageValue((int)AppFrameWork.RTDataManage.RTModel_Oscp_Ch.Oscp_CH_VBus, msg2.dStartTime, 0.005, out fstart, out fstop);
                                                // A value inside [vSafe5V_Min, vSafe5V_Max] passes,
                                                // and the next branch catches any value outside. The
                                                // final else is reached only when fstop is NaN,
                                                // where every comparison is false.
                                                if (fstop >= PDSpecLimits.vSafe5V_Min && fstop <= PDSpecLimits.vSafe5V_Max)
                                                {
                                                    valTwoTestResult.UpdateTestDesc(string.Format("{0} applied vSafe5V before sending PS_RDY", OriginType.DUT.DeclaredName()), -1);
                                                    valTwoTestResult.UpdateTestResult(TestResult.Pass);
                                                }
                                                else if (fstop <= PDSpecLimits.vSafe5V_Min || fstop >= PDSpecLimits.vSafe5V_Max)
                                                {
                                                    valTwoTestResult.UpdateTestDesc(string.Format("Measured VBUS voltage:{0}V. Expected Limit {1}V ~ {2}V", fstop, PDSpecLimits.vSafe5V_Min, PDSpecLimits.vSafe5V_Max), -1);
                                                    valTwoTestResult.UpdateTestResult(TestResult.Fail);
                                                }
                                                else
                                                {
                                                    {
                                                        valTwoTestResult.UpdateTestDesc(string.Format("{0} not applied vSafe5V before sending PS_RDY", OriginType.DUT.DeclaredName()), -1);
                                                        valTwoTestResult.UpdateTestResult(TestResult.Fail);
                                                    }
                                                }
                                            }
                                            else
                                            {
                                                valTwoTestResult.UpdateTestDesc(string.Format("{0} not respond to PS_RDY message", OriginType.DUT.DeclaredName()), -1);
                                                valTwoTestResult.UpdateTestResult(TestResult.Fail);
                                            }
                                        }
                                        else
                                        {
                                            valTwoTestResult.UpdateTestDesc(string.Format("{0} not respond to PS_RDY message", OriginType.DUT.DeclaredName()), -1);
                                            valTwoTestResult.UpdateTestResult(TestResult.Fail);
                                        }

                                        //Assertion: 3

                                        // Check for UUT sending GoodCRC to even PS_RDY msg 
                                        if (validateAMS.ExpAMS.AmsElement.Count > 3)
                                        {
                                            // Check 3 measures from the end of the GoodCRC that
                                            // answers the element-2 PS_RDY to the start of the
                                            // element-3 message, so both messages must be present.
                                            int iIndex10 = validateAMS.ExpAMS.AmsElement[3].ObtainedPDMsgIndex;
                                            PDMessage msg2 = m_ObjConfHelp.StrmServ.ObjCClinestreamer_PortA.GetMessageFromTotallist(iIndex10);
                                            if (msg2 != null)
                                            {
                                                int iIndex11 = validateAMS.ExpAMS.AmsElement[2].ObtainedPDMsgIndex;
                                                PDMessage msg3 = m_ObjConfHelp.StrmServ.ObjCClinestreamer_PortA.GetMessageFromTotallist(iIndex11);
                                                if (msg3 != null)
                                                {
                                                    int iRevGoodCRC = 0;
                                                    bool bFheckguid = false;
                                                    PDMessage gdCRCResponse = AMS_validation.PDStateMachine.VerifyGoodCRCresponse(m_ObjConfHelp.StrmServ.ObjCClinestreamer_PortA.TotalmsgList, MsgType.PSRdy, iIndex11, true, out iRevGoodCRC, out bFheckguid);
                                                    if (gdCRCResponse != null)
                                                    {
                                                        // Example: a GoodCRC stopping at 2.100 and a next
                                                        // message starting at 2.250 give 0.150, which passes
                                                        // when tNewSrc_Max is at least that. Both times come
                                                        // from the same capture clock.
                                                        double snkViaTime = msg2.dStartTime - gdCRCResponse.dStopTime;
                                                        if (snkViaTime <= PDSpecLimits.tNewSrc_Max)
                                                        {
                                                            valThreeTestResult.UpdateTestResult(TestResult.Pass);
                                                            valThreeTestResult.UpdateTestDesc(string.Format("{0} sent PS_RDY within tNewSrc [275ms].Obtained interval {1}", OriginType.DUT.DeclaredName(), snkViaTime.ToString("#0.######")), -1);
                                                        }
                                                        else
                                                        {
                                                            valThreeTestResult.UpdateTestResult(TestResult.Fail);
                                                            valThreeTestResult.UpdateTestDesc(string.Format("{0} not sent PS_RDY within tNewSrc [275ms].Obtained interval {1}", OriginType.DUT.DeclaredName(), snkViaTime.ToString("#0.######")), -1);
                                                        }
                                                    }
                                                    else
                                                    {
                                                        valThreeTestResult.UpdateTestResult(TestResult.Fail);
                                                        valThreeTestResult.UpdateTestDesc(string.Format("{0} failed to send GoodCRC for PS_RDY", OriginType.DUT.DeclaredName()), -1);
                                                    }
                                                }
                                                else
                                                {
                                                    // The missing element-2 message is on the tester's
                                                    // side, so check 3 is incomplete rather than failed.
                                                    valThreeTestResult.UpdateTestResult(TestResult.Incomplete);
                                                    valThreeTestResult.UpdateTestDesc(string.Format("{0} message is missing", OriginType.Tester.DeclaredName()), -1);
                                                }
                                            }
                                            else
                                            {
                                                valThreeTestResult.UpdateTestDesc(string.Format("{0} not respond to PS_RDY message", OriginType.DUT.DeclaredName()), -1);
                                                valThreeTestResult.UpdateTestResult(TestResult.Fail);
                                            }
                                        }
                                        else
                                        {
                                            valThreeTestResult.UpdateTestDesc(string.Format("{0} not respond to PS_RDY message", OriginType.DUT.DeclaredName()), -1);
                                            valThreeTestResult.UpdateTestResult(TestResult.Fail);
                                        }

                                        // Increment Check ID to validate the Request due for sent to UUT
                                        iAssertionId = 12;

                                        // If there is a request transition lestn then it might
                                        // goes till check ID 16
                                        index = 0;

                                        // Call the overloaded function to find the check ID
                                        objAMS = m_ObjPD2Helper.FindAMSForCheckID(revTestResult, iAssertionId, objCurentIterationDetail, out index, out iStSpInd, AMS_validation.AMSName.Power_Sink_Capabilities_AMS);

                                        // If Check ID is found then start validation
                                        if (objAMS != null)
                                        {
                                            // Validate the check ID 13 - Accept + PS_RDY
                                            bool bStrtVal, bValidateVoltage;
                                            // Runs checks 12 to 15 on the device's source
                                            // capabilities and returns whether the transition
                                            // checks may proceed. When bValidateVoltage comes back
                                            // true, the first collected Request is removed below.
                                            bStrtVal = objPowerHelper.ValidateUUTSourceCap_HasInvariantPDO(valTwelveTestResult, valThirteenTestResult, valFourteenTestResult, valFourteenTestResult, valFifteenTestResult, objCurentIterationDetail, iAssertionId, out bValidateVoltage, spec_Revision);

                                            // If OK, then proceed for the request
                                            if (bStrtVal)
                                            {
                                                // Request transition
                                                AMS_validation.GetDesiredAMS_Param amsParam2 = new AMS_validation.GetDesiredAMS_Param(iStAmsList, iSPAmsList, AMS_validation.AMSName.Request_Transition, SOP_TYPE.SOP, false, false, false);
                                                // Confirms that at least one Request transition
                                                // exists in this mode's range before collecting all
                                                // of them.
                                                AMS_validation.AtomicMessageSequence valRequestTransitionAMS = m_ObjPD2Helper.GetDesiredAMS(amsParam2, true);
                                                if (valRequestTransitionAMS != null)
                                                {
                                                    // Request messages in this mode's range whose
                                                    // requested object position is not 1.
                                                    List<PDMessage> objTransMsgListForValidation = PDOTransitionValidation(iStAmsList, iSPAmsList);

                                                    // With bValidateVoltage set, the first collected
                                                    // Request is dropped, so the first one checked is
                                                    // the second one collected.
                                                    if (bValidateVoltage && objTransMsgListForValidation.Count > 0)
                                                        objTransMsgListForValidation.RemoveAt(0);

                                                    // Validate for each Checkcheck ID 14 and check ID 15. Both will refers the Source_capabilities_AMS
                                                    if (objTransMsgListForValidation != null && objTransMsgListForValidation.Count > 0)
                                                    {
                                                        PowerProfile prevPwrProfile = null, presPwrProfile = null;
                                                        double prevCur = 0.0, presCur = 0.0;
                                                        double prevVolt = 0.0, presVolt = 0.0;
                                                        double dMinLimit = 0.0, dMaxLimit = 0.0;
                                                        // The number of Requests may not exceed the number
                                                        // of expected profiles. If there are more, the
                                                        // transitions are marked incomplete instead of
                                                        // checked.
                                                        if (objTransMsgListForValidation.Count <= PDOTransList.Count)
                                                        {
                                                            for (int j = 0; j < objTransMsgListForValidation.Count; j++)
                                                            {
                                                                int requestPdMsgInd = objTransMsgListForValidation[j].ActualGlobalIndex;
                                                                PDMessage reqPdMsg = objTransMsgListForValidation[j];
                                                                PDOElement pdoIndexElement;
                                                                // The object position and the operating current are
                                                                // read from the Request's data object; the pair
                                                                // drives the profile lookup and the current
                                                                // comparisons.
                                                                UsbPDHelper.TryGetPayloadMsgElement(reqPdMsg.PdoList, PDOEnum.ObjectPosition, out pdoIndexElement);
                                                                PDOElement RDOCurIndexElement;
                                                                UsbPDHelper.TryGetPayloadMsgElement(reqPdMsg.PdoList, PDOEnum.UUT_DP_OperCurrent, out RDOCurIndexElement);

                                                                // Requests with object position 0 are skipped and
                                                                // leave the previous profile and current unchanged.
                                                                if (pdoIndexElement.ParamValue != 0)
                                                                {
                                                                    if (j == 0)
                                                                    {
                                                                        //Assuming 1st request message will be the default PDO as per Unified Valdation Spec
                                                                        if (spec_Revision == PD_Spec_Revision.Revision_2_0)
                                                                        {
                                                                            // The first Request is matched by its object
                                                                            // position, counted from one: position 2 reads
                                                                            // PDOTransList[1]. Revisions 2.0 and 3.0 use the
                                                                            // same lookup.
                                                                            presPwrProfile = PDOTransList[(int)pdoIndexElement.ParamValue - 1];
                                                                        }
                                                                        else if (spec_Revision == PD_Spec_Revision.Revision_3_0)
                                                                        {
                                                                            presPwrProfile = PDOTransList[(int)pdoIndexElement.ParamValue - 1];
                                                                        }

                                                                        presVolt = presPwrProfile.Voltage;
                                                                        presCur = RDOCurIndexElement.DecValue;

                                                                    }
                                                                    else
                                                                    {
                                                                        if (spec_Revision == PD_Spec_Revision.Revision_3_0)
                                                                        {
                                                                            // Later Requests are matched by their order, not
                                                                            // their object position: the fourth checked Request
                                                                            // reads PDOTransList[3]. PDOTransList must therefore
                                                                            // list profiles in the order the Requests were sent.
                                                                            presPwrProfile = PDOTransList[j];
                                                                        }
                                                                        else if (spec_Revision == PD_Spec_Revision.Revision_2_0)
                                                                        {
                                                                            presPwrProfile = PDOTransList[j];
                                                                        }

                                                                        presVolt = presPwrProfile.Voltage;
                                                                        presCur = RDOCurIndexElement.DecValue;

                                                                    }

                                                                    if (presPwrProfile != null)
                                                                    {
                                                                        // dMinLimit and dMaxLimit go in as 0 and are
                                                                        // recomputed inside ValidateTransition for each
                                                                        // Request.
                                                                        ValidateTransition(valFourTestResult, valFiveTestResult, valSixTestResult, valSevenTestResult, valEightTestResult, valNineTestResult, valTenTestResult, valElevenTestResult,
                                                                            valTwelveTestResult, valThirteenTestResult, prevPwrProfile, presPwrProfile, prevCur, presCur, prevVolt,
                                                                            presVolt, dMinLimit, dMaxLimit, j, requestPdMsgInd, reqPdMsg, pdoIndexElement, ref currPctl);
                                                                    }

                                                                    prevPwrProfile = presPwrProfile;//store the read object to cast it to previous profile in the next loop
                                                                    prevCur = presCur;
                                                                    prevVolt = presVolt;
                                                                }
                                                            }
                                                        }
                                                        else
                                                        {
                                                            // Example: 12 Requests against 10 expected profiles
                                                            // give this incomplete verdict, with both counts in
                                                            // the text.
                                                            valTenTestResult.UpdateTestResult(TestResult.Incomplete);
                                                            valTenTestResult.UpdateTestDesc(string.Format("{0} initiated more {1} messages than expected. ", OriginType.Tester.DeclaredName(), MsgType.Request.DeclaredName()) + string.Format("Received message count: {0}, Expected: {1}.", objTransMsgListForValidation.Count, PDOTransList.Count), -1);
                                                        }
                                                    }
                                                    else
                                                    {
                                                        valTenTestResult.UpdateTestResult(TestResult.Incomplete);
                                                        valTenTestResult.UpdateTestDesc("No request transition found, Check the protocol capture and confirm the failure", -1);
                                                    }
                                                }
                                                else
                                                {
                                                    valTenTestResult.UpdateTestResult(TestResult.Incomplete);
                                                    valTenTestResult.UpdateTestDesc("No request transition found, Check the protocol capture and confirm the failure", -1);
                                                }
                                            }
                                            else
                                            {
                                                // The source-capabilities check did not allow the
                                                // transitions to proceed, so checks 4 to 11 all fail
                                                // outright.
                                                valFourTestResult.UpdateTestResult(TestResult.Fail);
                                                valFiveTestResult.UpdateTestResult(TestResult.Fail);
                                                valSixTestResult.UpdateTestResult(TestResult.Fail);
                                                valSevenTestResult.UpdateTestResult(TestResult.Fail);
                                                valEightTestResult.UpdateTestResult(TestResult.Fail);
                                                valNineTestResult.UpdateTestResult(TestResult.Fail);
                                                valTenTestResult.UpdateTestResult(TestResult.Fail);
                                                valElevenTestResult.UpdateTestResult(TestResult.Fail);
                                            }
                                        }
                                        else
                                        {
                                            // Check ID 12 was not found, so the transition checks
                                            // become incomplete rather than failed.
                                            valFourTestResult.UpdateTestResult(TestResult.Incomplete);
                                            valFiveTestResult.UpdateTestResult(TestResult.Incomplete);
                                            valSixTestResult.UpdateTestResult(TestResult.Incomplete);
                                            valSevenTestResult.UpdateTestResult(TestResult.Incomplete);
                                            valEightTestResult.UpdateTestResult(TestResult.Incomplete);
                                            valNineTestResult.UpdateTestResult(TestResult.Incomplete);
                                            valTenTestResult.UpdateTestResult(TestResult.Incomplete);
                                            valElevenTestResult.UpdateTestResult(TestResult.Incomplete);
                                        }
                                    }
                                    else if ((msg.msgType == MsgType.Reject && !msg.IsTesterMsg) || (msg.msgType == MsgType.SoftReset && !msg.IsTesterMsg))
                                    {
                                        // A Reject or Soft_Reset from the device ends the loop;
                                        // whether check 1 passes depends on the VIF fields below.
                                        bValResult = false;
                                        valOneTestResult.UpdateTestDesc(string.Format("{0} respond {1} to PR_Swap message", OriginType.DUT.DeclaredName(), msg.msgType.DeclaredName()), -1);
                                        USBPDDeviceType? portType = ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS(false).GetStaticPortElement(USB_PD_Module_C2_Enums.PD_Port_Type);
                                        if (portType.HasValue)
                                        {
                                            valOneTestResult.UpdateTestDesc(string.Format("The VIF field PD_Port_Type is set to {0}", portType?.DeclaredName()), -1);
                                            // A Consumer_Only port passes. Any other port type
                                            // passes only when the VIF does not say YES for
                                            // accepting a PR_Swap as sink, since a YES contradicts
                                            // the rejection.
                                            if (portType != USBPDDeviceType.Consumer_Only)
                                            {
                                                Status? acceptsPRSwapAsSnk = ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS(false).GetStaticPortElement(USB_PD_Module_C2_Enums.Accepts_PR_Swap_As_Snk);
                                                if (acceptsPRSwapAsSnk.HasValue)
                                                {
                                                    if (acceptsPRSwapAsSnk.Value == Status.YES)
                                                    {
                                                        valOneTestResult.UpdateTestResult(TestResult.Fail);
                                                    }
                                                    else
                                                    {
                                                        valOneTestResult.UpdateTestResult(TestResult.Pass);
                                                    }
                                                    valOneTestResult.UpdateTestDesc(string.Format("The VIF field Accepts_PR_Swap_As_Snk is set to {0}", acceptsPRSwapAsSnk.Value.DeclaredName()), -1);
                                                }
                                                else
                                                {
                                                    valOneTestResult.UpdateTestResult(TestResult.Fail);
                                                    valOneTestResult.UpdateTestDesc(string.Format("{0} field is missing in VIF", USB_PD_Module_C2_Enums.Accepts_PR_Swap_As_Snk.DeclaredName()), -1);
                                                }
                                            }
                                            else
                                            {
                                                valOneTestResult.UpdateTestResult(TestResult.Pass);
                                            }
                                        }
                                        else
                                        {
                                            valOneTestResult.UpdateTestResult(TestResult.Fail);
                                            valOneTestResult.UpdateTestDesc(string.Format("{0} field is missing in VIF", USB_PD_Module_C2_Enums.PD_Port_Type.DeclaredName()), -1);
                                        }
                                    }
                                    else if (msg.msgType == MsgType.Wait && !msg.IsTesterMsg)
                                    {
                                        // A Wait keeps the loop going with a higher count. Each
                                        // tolerated Wait records a pass on check 1, and later
                                        // passes update the same result again.
                                        bValResult = true;
                                        itCts_Cnt = itCts_Cnt + 1;// checkid 889
                                        valOneTestResult.UpdateTestDesc(string.Format("{0} respond Wait to PR_Swap message", OriginType.DUT.DeclaredName()), -1);
                                        if (itCts_Cnt > PDSpecLimits.nCtsWaitCount)
                                        {
                                            valOneTestResult.UpdateTestResult(TestResult.Fail);
                                            break;
                                        }
                                        else
                                        {
                                            valOneTestResult.UpdateTestResult(TestResult.Pass);
                                        }
                                    }
                                    else
                                    {
                                        // Any other reply type, or a tester-sent message in
                                        // element 1, fails check 1.
                                        bValResult = false;
                                        valOneTestResult.UpdateTestResult(TestResult.Fail);
                                        valOneTestResult.UpdateTestDesc(string.Format("{0} not respond to PR_Swap message.", OriginType.DUT.DeclaredName()), -1);
                                    }
                                }
                                else
                                {
                                    bValResult = false;
                                    valOneTestResult.UpdateTestResult(TestResult.Fail);
                                    valOneTestResult.UpdateTestDesc(string.Format("{0} not respond to PR_Swap message.", OriginType.DUT.DeclaredName()), -1);
                                }
                            }
                        }
                        else
                        {
                            // No PR_Swap sequence was found in range. The tester's side is
                            // missing, so the whole mode is incomplete and the loop ends.
                            bValResult = false;
                            revTestResult.UpdateTestDesc(string.Format("{0} failed to initiate {1} PD Message", OriginType.Tester.DeclaredName(), MsgType.PR_Swap.DeclaredName()), -1);
                            revTestResult.UpdateTestResult(TestResult.Incomplete);
                            break;
                        }
                        // Counts every pass, whatever the reply, which caps the loop at
                        // nCtsWaitCount + 5 passes.
                        assertFailCnt++;
                    } // while end for external wait count
                }
                else
                {
                    revTestResult.UpdateTestDesc("Check the Check ID assertion and confirm the failure", -1);
                    revTestResult.UpdateTestResult(TestResult.Incomplete);
                }

                // Added in check order; AddTestResult drops any sub-result that never received a
                // verdict.
                AddTestResult(revTestResult, valOneTestResult);
                AddTestResult(revTestResult, valTwoTestResult);
                AddTestResult(revTestResult, valThreeTestResult);
                AddTestResult(revTestResult, valFourTestResult);
                AddTestResult(revTestResult, valFiveTestResult);
                AddTestResult(revTestResult, valSixTestResult);
                AddTestResult(revTestResult, valSevenTestResult);
                AddTestResult(revTestResult, valEightTestResult);
                AddTestResult(revTestResult, valNineTestResult);
                AddTestResult(revTestResult, valTenTestResult);
                AddTestResult(revTestResult, valElevenTestResult);
                AddTestResult(revTestResult, valTwelveTestResult);
                AddTestResult(revTestResult, valThirteenTestResult);
                AddTestResult(revTestResult, valFourteenTestResult);
                AddTestResult(revTestResult, valFifteenTestResult);
            }
            catch (Exception ee)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ee);
            }
        }

        /// <summary>
        /// Computes vSrcNew limits for the present profile and the previous one, and lowers both
        /// minimums when the SafePower100W cable is fitted. It then picks the checks by how this
        /// Request relates to the last one. The first Request is judged only on current direction.
        /// Later Requests on the same profile Index are judged on current direction: check 4 for a
        /// drop, 5 for a rise, neither if equal. Requests on a different Index go to checks 6 to
        /// 11. Check 12/13 runs for every Request.
        /// </summary>
        private void ValidateTransition(TestCaseHelper.PDTestResult valFourTestResult, TestCaseHelper.PDTestResult valFiveTestResult, TestCaseHelper.PDTestResult valSixTestResult, TestCaseHelper.PDTestResult valSevenTestResult, TestCaseHelper.PDTestResult valEightTestResult, TestCaseHelper.PDTestResult valNineTestResult, TestCaseHelper.PDTestResult valTenTestResult, TestCaseHelper.PDTestResult valElevenTestResult, TestCaseHelper.PDTestResult valTwelveTestResult, TestCaseHelper.PDTestResult valThirteenTestResult, PowerProfile prevPwrProfile, PowerProfile presPwrProfile, double prevCur, double presCur, double prevVolt, double presVolt, double dMinLimit, double dMaxLimit, int j, int requestPdMsgInd, PDMessage reqPdMsg, PDOElement pdoIndexElement, ref double prevObj_Pos)
        {
            double prevMinLimit = 0.0, prevMaxLimit = 0.0;


            // Supply types outside these four leave dMinLimit and dMaxLimit at the values passed
            // in, which the caller always sets to 0.
            if (presPwrProfile.supplyType == PowerSupplyType.CONSTANT)
            {
                dMinLimit = objPowerHelper.Find_vSrcNew_Min_Voltage(PowerSupplyType.CONSTANT, presVolt, presPwrProfile.MinVoltage, presPwrProfile, presPwrProfile.Current);
                dMaxLimit = objPowerHelper.Find_vSrcNew_Max_Voltage(PowerSupplyType.CONSTANT, presVolt, presPwrProfile.Voltage);
            }
            else if (presPwrProfile.supplyType == PowerSupplyType.VARIABLE)
            {
                dMinLimit = objPowerHelper.Find_vSrcNew_Min_Voltage(PowerSupplyType.VARIABLE, presVolt, presPwrProfile.MinVoltage, presPwrProfile, presPwrProfile.Current);
                dMaxLimit = objPowerHelper.Find_vSrcNew_Max_Voltage(PowerSupplyType.VARIABLE, presVolt, presPwrProfile.Voltage);
            }
            else if (presPwrProfile.supplyType == PowerSupplyType.BL_LIMTED)
            {
                dMinLimit = objPowerHelper.Find_vSrcNew_Min_Voltage(PowerSupplyType.BL_LIMTED, presVolt, presPwrProfile.MinVoltage, presPwrProfile, presPwrProfile.Current);
                dMaxLimit = objPowerHelper.Find_vSrcNew_Max_Voltage(PowerSupplyType.BL_LIMTED, presVolt, presPwrProfile.Voltage);
            }
            else if (presPwrProfile.supplyType == PowerSupplyType.PPS)
            {
                dMinLimit = objPowerHelper.Find_vSrcNew_Min_Voltage(PowerSupplyType.PPS, presVolt, presPwrProfile.MinVoltage, presPwrProfile, presPwrProfile.Current);
                dMaxLimit = objPowerHelper.Find_vSrcNew_Max_Voltage(PowerSupplyType.PPS, presVolt, presPwrProfile.Voltage);
            }

            //based on current cable profile the limit 
            if (ModuleHelper.TestCable_P1 == TestCable.SafePower100W)
            {
                // Cable allowance: the minimum drops by 0.75 times the requested current divided
                // by 5 for profiles above 3, otherwise divided by 3. A 3 A profile requested at
                // 1.5 loses 0.375. At its full 3 it loses 0.75, as does a 5 A profile requested at
                // 5.
                if (presPwrProfile.Current > 3)
                {
                    dMinLimit -= ((presCur / 5 * 0.75));
                }
                else
                {
                    dMinLimit -= ((presCur / 3 * 0.75));
                }
            }

            // The previous limits come from the profile checked before. With no previous profile
            // they copy the present ones, after the cable allowance above has already been
            // applied.
            if (prevPwrProfile != null && prevPwrProfile.supplyType == PowerSupplyType.CONSTANT)
            {
                prevMinLimit = objPowerHelper.Find_vSrcNew_Min_Voltage(PowerSupplyType.CONSTANT, prevVolt, prevPwrProfile.MinVoltage, prevPwrProfile, prevPwrProfile.Current);
                prevMaxLimit = objPowerHelper.Find_vSrcNew_Max_Voltage(PowerSupplyType.CONSTANT, prevVolt, prevPwrProfile.Voltage);
            }
            else if (prevPwrProfile != null && prevPwrProfile.supplyType == PowerSupplyType.VARIABLE)
            {
                prevMinLimit = objPowerHelper.Find_vSrcNew_Min_Voltage(PowerSupplyType.VARIABLE, prevVolt, prevPwrProfile.MinVoltage, prevPwrProfile, prevPwrProfile.Current);
                prevMaxLimit = objPowerHelper.Find_vSrcNew_Max_Voltage(PowerSupplyType.VARIABLE, prevVolt, prevPwrProfile.Voltage);
            }
            else if (prevPwrProfile != null && prevPwrProfile.supplyType == PowerSupplyType.BL_LIMTED)
            {
                prevMinLimit = objPowerHelper.Find_vSrcNew_Min_Voltage(PowerSupplyType.BL_LIMTED, prevVolt, prevPwrProfile.MinVoltage, prevPwrProfile, prevPwrProfile.Current);
                prevMaxLimit = objPowerHelper.Find_vSrcNew_Max_Voltage(PowerSupplyType.BL_LIMTED, prevVolt, prevPwrProfile.Voltage);
            }
            else if (prevPwrProfile != null && prevPwrProfile.supplyType == PowerSupplyType.PPS)
            {
                prevMinLimit = objPowerHelper.Find_vSrcNew_Min_Voltage(PowerSupplyType.PPS, prevVolt, prevPwrProfile.MinVoltage, prevPwrProfile, prevPwrProfile.Current);
                prevMaxLimit = objPowerHelper.Find_vSrcNew_Max_Voltage(PowerSupplyType.PPS, prevVolt, prevPwrProfile.Voltage);
            }
            else if (prevPwrProfile == null)
            {
                prevMinLimit = dMinLimit;
                prevMaxLimit = dMaxLimit;
            }

            //based on current cable profile the limit 
            if (ModuleHelper.TestCable_P1 == TestCable.SafePower100W)
            {
                // prevCur is 0 whenever prevPwrProfile is null, because the caller sets both
                // together, so for the first Request this deduction removes nothing.
                if (prevPwrProfile != null && prevPwrProfile.Current > 3)
                {
                    prevMinLimit -= ((prevCur / 5 * 0.75));
                }
                else
                {
                    prevMinLimit -= ((prevCur / 3 * 0.75));
                }
            }


            // For the first Request prevCur is 0, so any positive requested current counts as a
            // rise and goes to check 5; a zero current runs neither check.
            if (j == 0)  // This is for the first assertion that includes the default configuration. 
            {
                if (prevCur > presCur)
                {
                    //Assertion 4:
                    //vSrcNew Min/Max voltage ranges of the corresponding to the present PDO object
                    ValidateAssertionFour(valFourTestResult, requestPdMsgInd, pdoIndexElement, dMinLimit, dMaxLimit, presCur);
                }
                else if (prevCur < presCur)
                {
                    ValidateAssertionFive(valFiveTestResult, requestPdMsgInd, pdoIndexElement, dMinLimit, dMaxLimit, presCur);
                }
            }

            // The same profile Index as before means only the load changed. If every earlier
            // Request was skipped for object position 0, there is no previous profile and neither
            // this branch nor the next one runs.
            if (j != 0 && prevPwrProfile != null && prevPwrProfile.Index == presPwrProfile.Index)
            {
                if (prevCur > presCur)
                {
                    //Assertion 4:
                    //vSrcNew Min/Max voltage ranges of the corresponding to the present PDO object
                    ValidateAssertionFour(valFourTestResult, requestPdMsgInd, pdoIndexElement, dMinLimit, dMaxLimit, presCur);
                }
                else if (prevCur < presCur)
                {
                    ValidateAssertionFive(valFiveTestResult, requestPdMsgInd, pdoIndexElement, dMinLimit, dMaxLimit, presCur);
                }
            }
            else if (j != 0 && prevPwrProfile != null && prevPwrProfile.Index != presPwrProfile.Index)
            {
                // Assertion 6: diff voltage associated with is diff index
                // 1. VBUS -> Any voltage <= 5V | Pos slew rate
                // 2. Within one PD message period after PS_RDY Message GoodCRC detected check
                //      2-1. when Pos slew rate take last path voltage Min as range[Used prevMinLimit Here)
                //      2-1. when Neg slew rate take last path voltage Max as range[Used prevMaxLimit Here)
                // 3. Negative slew rate need to check

                ValidateAssertionSix(valSixTestResult, valSevenTestResult, valEightTestResult, valNineTestResult, valTenTestResult, valElevenTestResult, requestPdMsgInd, reqPdMsg, pdoIndexElement, dMinLimit, dMaxLimit, presVolt, prevVolt, presCur, prevMinLimit, prevMaxLimit, presPwrProfile, ref prevObj_Pos);
            }

            // Runs after the transition checks for every Request, whichever branch above was
            // taken.
            ValidateAssertionTwelve(valTwelveTestResult, valThirteenTestResult, requestPdMsgInd, reqPdMsg, pdoIndexElement, presCur);
        }

        /// <summary>
        /// Finds the device's reply to the Request at requestPdMsgInd; an Accept passes check 12.
        /// It then needs the tester's GoodCRC for that Accept and the device's PS_RDY. Check 13
        /// passes when the gap from the end of the Accept to the start of the PS_RDY, in
        /// milliseconds, is at most tPSTransition_min_ms. Example: an Accept ending at 1.2000 s and
        /// a PS_RDY starting at 1.4500 s give 250 ms. A missing step fails the matching result, or
        /// makes it incomplete when the missing GoodCRC is the tester's.
        /// </summary>
        private void ValidateAssertionTwelve(TestCaseHelper.PDTestResult valTwelveTestResult, TestCaseHelper.PDTestResult valThirteenTestResult, int requestPdMsgInd, PDMessage reqPdMsg, PDOElement pdoIndexElement, double presCurr)
        {
            //Assertion 12
            // For each Request message that is sent to UUT - UUT will respond Accept
            // Multiple occurences of Request transition
            // Send Request transition message to UUT
            ValidateMsgSeq insValidateMsgSeq_Request = new ValidateMsgSeq(MsgType.Request, true, 0, SOP_TYPE.SOP, requestPdMsgInd, MsgTypeSec.FixVarPDO);
            int iPktIndex = 0;
            // Searches the total captured list from the packet after the sequence's own index for
            // the device's reply.
            PDMessage respToVal = m_ObjPD2Helper.GetPDMsgResponseFromList(m_ObjConfHelp.StrmServ.ObjCClinestreamer_PortA.TotalmsgList, insValidateMsgSeq_Request.iPktIndex + 1, insValidateMsgSeq_Request, out iPktIndex, true);
            if (respToVal != null && respToVal.msgType == MsgType.Accept && !respToVal.IsTesterMsg)
            {
                valTwelveTestResult.UpdateTestResult(TestResult.Pass);
                if (pdoIndexElement != null)
                {
                    valTwelveTestResult.UpdateTestDesc(string.Format("PDO #{0}[{1}A load]: UUT respond {2} to {3} message", pdoIndexElement.DecValue, presCurr, respToVal.msgType.DeclaredName(), reqPdMsg.msgType.DeclaredName()), -1);
                }
                else
                {
                    valTwelveTestResult.UpdateTestDesc(string.Format("UUT respond {0} to {1} message", respToVal.msgType.DeclaredName(), reqPdMsg.msgType.DeclaredName()), -1);
                }

                //Send GoodCRC for the Accept Message immediately.
                int iRevGoodCRC = 0;
                bool bFheckguid = false;

                PDMessage gdCRCResponse = AMS_validation.PDStateMachine.VerifyGoodCRCresponse(m_ObjConfHelp.StrmServ.ObjCClinestreamer_PortA.TotalmsgList, MsgType.Accept, respToVal.ActualGlobalIndex, false, out iRevGoodCRC, out bFheckguid);
                if (gdCRCResponse != null && gdCRCResponse.msgType == MsgType.GoodCRC && gdCRCResponse.IsTesterMsg)
                {
                    // The PS_RDY search is anchored two entries past the Request index, with
                    // Accept as the expected preceding message.
                    ValidateMsgSeq insValidateMsgSeq_PsRdy = new ValidateMsgSeq(MsgType.Accept, false, 0, SOP_TYPE.SOP, requestPdMsgInd + 2, MsgTypeSec.FixVarPDO);
                    int iPktPDMsgIndex = 0;
                    PDMessage psReadySentByUut = m_ObjPD2Helper.GetPDMsgResponseFromList(m_ObjConfHelp.StrmServ.ObjCClinestreamer_PortA.TotalmsgList, insValidateMsgSeq_PsRdy.iPktIndex + 1, insValidateMsgSeq_PsRdy, out iPktPDMsgIndex, false);
                    if (psReadySentByUut != null && psReadySentByUut.msgType == MsgType.PSRdy && !psReadySentByUut.IsTesterMsg)
                    {
                        double tStartTime = respToVal.dStopTime;
                        double tStopTime = psReadySentByUut.dStartTime;
                        double dDiffTime = tStopTime - tStartTime;
                        // Capture times are in seconds, so the gap is scaled to milliseconds
                        // before it is compared with the millisecond limit.
                        dDiffTime = dDiffTime * 1000;
                        if (dDiffTime <= PDSpecLimits.tPSTransition_min_ms)
                        {
                            if (pdoIndexElement != null)
                            {
                                valThirteenTestResult.UpdateTestDesc(string.Format("PDO #{0}[{1}A load]: UUT respond {2} message within {3}ms. The obtained interval {4}ms", pdoIndexElement.DecValue, presCurr, psReadySentByUut.msgType.DeclaredName(), PDSpecLimits.tPSTransition_min_ms, dDiffTime.ToString("#0.####")), -1);
                            }
                            else
                            {
                                valThirteenTestResult.UpdateTestDesc(string.Format("UUT respond {0} message within {1}ms. The obtained interval {2}ms", psReadySentByUut.msgType.DeclaredName(), PDSpecLimits.tPSTransition_min_ms, dDiffTime.ToString("#0.####")), -1);
                            }
                            valThirteenTestResult.UpdateTestResult(TestResult.Pass);
                        }
                        else
                        {
                            if (pdoIndexElement != null)
                            {
                                valThirteenTestResult.UpdateTestDesc(string.Format("PDO #{0}[{1}A load]: UUT respond {2} message not within {3}ms. The obtained interval {4}ms", pdoIndexElement.DecValue, presCurr, psReadySentByUut.msgType.DeclaredName(), PDSpecLimits.tPSTransition_min_ms, dDiffTime.ToString("#0.####")), -1);
                            }
                            else
                            {
                                valThirteenTestResult.UpdateTestDesc(string.Format("UUT respond {0} message not within {1}ms. The obtained interval {2}ms", psReadySentByUut.msgType.DeclaredName(), PDSpecLimits.tPSTransition_min_ms, dDiffTime.ToString("#0.####")), -1);
                            }
                            valThirteenTestResult.UpdateTestResult(TestResult.Fail);
                        }
                    }
                    else
                    {
                        valThirteenTestResult.UpdateTestDesc(string.Format("UUT failed to send {0} message", MsgType.PSRdy.DeclaredName()), -1);
                        valThirteenTestResult.UpdateTestResult(TestResult.Fail);
                    }
                }
                else
                {
                    valThirteenTestResult.UpdateTestDesc(string.Format("{0} failed to send GoodCRC to {1} message", OriginType.Tester.DeclaredName(), respToVal.msgType.DeclaredName()), -1);
                    valThirteenTestResult.UpdateTestResult(TestResult.Incomplete);
                }
            }
            else
            {
                valTwelveTestResult.UpdateTestDesc("UUT failed to respond to Request message", -1);
                valTwelveTestResult.UpdateTestResult(TestResult.Fail);
            }
        }

        /// <summary>
        /// Handles a Request that moves to a different profile. After the device's Accept and the
        /// tester's GoodCRC, it samples VBUS for 15 ms and checks it against the previous profile's
        /// limits (check 6). If the device's PS_RDY and the tester's GoodCRC for it are found, it
        /// then checks slew rate (7), the VBUS windows (8 and 9), the level 50 ms after the PS_RDY
        /// (recorded on the check 10 result) and the VBUS change around the PS_RDY (recorded on the
        /// check 11 result). Without that PS_RDY or its GoodCRC, checks 7 to 11 are left untouched.
        /// </summary>
        private void ValidateAssertionSix(TestCaseHelper.PDTestResult valSixTestResult, TestCaseHelper.PDTestResult valSevenTestResult, TestCaseHelper.PDTestResult valEightTestResult, TestCaseHelper.PDTestResult valNineTestResult, TestCaseHelper.PDTestResult valTenTestResult, TestCaseHelper.PDTestResult valElevenTestResult, int requestPdMsgInd, PDMessage reqPdMsg, PDOElement pdoIndexElement, double dMinLimit, double dMaxLimit, double presVolt, double prevVolt, double presCurr, double prevMinLimit, double prevMaxLimit, PowerProfile presPowerProfile, ref double prevObj_Pos)
        {
            // For each Request message that is sent to UUT - UUT will respond Accept
            // Within 50ms of sending Accept message the GoodCRC will be send by UUT. To start the cap transition 
            // timer. Tester need to stop the timer when the message reached it. And then send GoodCRC in response
            // to UUT.
            // Within 275ms of the GoodCRC message, the UUT has to send PS_READY message. 
            // Validate of the PS_RDY message should be consider for the first Request message

            // AMSName.Request_Transition
            // Within the Validate of the Request transition, additional search confitions needs to be 
            // applied. The search condition should know where to stop. For that 2 overloaded functions
            // are introduced. One is for mulitple Request and another one is for the first one. 
            ValidateMsgSeq insValidateMsgSeq_Request = new ValidateMsgSeq(MsgType.Request, true, 0, SOP_TYPE.SOP, requestPdMsgInd, MsgTypeSec.FixVarPDO);
            int iPktIndex = 0;
            // Code for Assertion - 6
            PDMessage respToVal = m_ObjPD2Helper.GetPDMsgResponseFromList(m_ObjConfHelp.StrmServ.ObjCClinestreamer_PortA.TotalmsgList, insValidateMsgSeq_Request.iPktIndex + 1, insValidateMsgSeq_Request, out iPktIndex, true);
            if (respToVal != null && respToVal.msgType == MsgType.Accept && !respToVal.IsTesterMsg)
            {
                //Send GoodCRC for the Accept Message immediately.
                int iRevGoodCRC = 0;
                bool bFheckguid = false;

                PDMessage gdCRCResponse = AMS_validation.PDStateMachine.VerifyGoodCRCresponse(m_ObjConfHelp.StrmServ.ObjCClinestreamer_PortA.TotalmsgList, MsgType.Accept, respToVal.ActualGlobalIndex, false, out iRevGoodCRC, out bFheckguid);

                if (gdCRCResponse != null && gdCRCResponse.msgType == MsgType.GoodCRC && gdCRCResponse.IsTesterMsg)
                {
                    // Caps transition measurement at accept GoodCRC + 15msec
                    double dVMinValue, dVAvgValue;
                    // Sampled over 15 ms from the end of the tester's GoodCRC. The returned value,
                    // rounded to two decimals, is compared with the previous profile's limits.
                    double dVMinPrev = FWAppObj.FWHost.RTDataManager.GetAverageValue((int)AppFrameWork.RTDataManage.RTModel_Oscp_Ch.Oscp_CH_VBus, gdCRCResponse.dStopTime, 15.0 * 0.001, out dVMinValue, out dVAvgValue);
                    FWAppObj.FWHost.WriteToDebugLogger(AppFrameWork.DebugModeType.Detailed, "PS.SNK.3 Measured VBUS voltage within tSrcTransition_Min:" + dVMinPrev.ToString() + " V", AppFrameWork.DebLogIdentifier.None);
                    dVMinPrev = Math.Round(dVMinPrev, 2);
                    // Example: with previous limits 4.75 to 5.50, a reading of 4.704 rounds to
                    // 4.70 and fails, while 4.746 rounds to 4.75 and passes.
                    if (dVMinPrev < prevMinLimit || dVMinPrev > prevMaxLimit)
                    {
                        //Assertion 6: First validation of dVMinPrev :  within 50ms of new PDO, vSrcNew (Min) of previous PDO

                        valSixTestResult.UpdateTestResult(TestResult.Fail);
                        {
                            if (pdoIndexElement != null)
                            {
                                valSixTestResult.UpdateTestDesc(string.Format("PDO #{0}[{1}A load]: Measured VBUS voltage within tSrcTransition_Min: {2}V at time {3}s. Expected range[{4}V ~ {5}V]", pdoIndexElement.DecValue, presCurr, dVMinPrev.ToString(), gdCRCResponse.dStopTime, prevMinLimit, prevMaxLimit), -1);
                            }
                            else
                            {
                                valSixTestResult.UpdateTestDesc(string.Format("Measured VBUS voltage within tSrcTransition_Min: {0}V at time {1}s. Expected range[{2}V ~ {3}V]", dVMinPrev.ToString(), gdCRCResponse.dStopTime, prevMinLimit, prevMaxLimit), -1);
                            }
                        }

                    }
                    else
                    {
                        valSixTestResult.UpdateTestResult(TestResult.Pass);
                        {
                            if (pdoIndexElement != null)
                            {
                                valSixTestResult.UpdateTestDesc(string.Format("PDO #{0}[{1}A load]: Measured VBUS voltage within tSrcTransition_Min: {2}V at time {3}s. Expected range[{4}V ~ {5}V]", pdoIndexElement.DecValue, presCurr, dVMinPrev.ToString(), gdCRCResponse.dStopTime, prevMinLimit, prevMaxLimit), -1);
                            }
                            else
                            {
                                valSixTestResult.UpdateTestDesc(string.Format("Measured VBUS voltage within tSrcTransition_Min: {0}V at time {1}s. Expected range[{2}V ~ {3}V]", dVMinPrev.ToString(), gdCRCResponse.dStopTime, prevMinLimit, prevMaxLimit), -1);
                            }
                        }
                    }

                    // Assertion  7: A PD Sink measures its VBUS pin to ensure that the applied voltage 
                    // only changes at the Positive or Negative slew rate
                    // The UUT PS_RDY message related checks are used
                    ValidateMsgSeq insValidateMsgSeq_PsRdy = new ValidateMsgSeq(MsgType.Accept, false, 0, SOP_TYPE.SOP, respToVal.ActualGlobalIndex, MsgTypeSec.FixVarPDO);
                    int iPktPDMsgIndex = 0;
                    PDMessage psReadySentByUut = m_ObjPD2Helper.GetPDMsgResponseFromList(m_ObjConfHelp.StrmServ.ObjCClinestreamer_PortA.TotalmsgList, insValidateMsgSeq_PsRdy.iPktIndex + 1, insValidateMsgSeq_PsRdy, out iPktPDMsgIndex, false);
                    if (psReadySentByUut != null && psReadySentByUut.msgType == MsgType.PSRdy && !psReadySentByUut.IsTesterMsg)
                    {
                        // Validate the UUT PS_RDY Message
                        int iPsRdyGoodCRCPSRdy = 0;
                        bool bFheckguid7 = false;

                        // Verifies if the PS_RDY message has GoodCRC
                        PDMessage psRdyGoodCRCResponse = AMS_validation.PDStateMachine.VerifyGoodCRCresponse(m_ObjConfHelp.StrmServ.ObjCClinestreamer_PortA.TotalmsgList, MsgType.PSRdy, psReadySentByUut.ActualGlobalIndex, false, out iPsRdyGoodCRCPSRdy, out bFheckguid7);
                        if (psRdyGoodCRCResponse != null && psRdyGoodCRCResponse.msgType == MsgType.GoodCRC && psRdyGoodCRCResponse.IsTesterMsg)
                        {
                            // prevObj_Pos is passed by ref, so ValidateSlewRate can update the
                            // value the caller carries to the next Request.
                            m_ObjPD2Helper.ValidateSlewRate(valSevenTestResult, reqPdMsg, respToVal, psReadySentByUut, ref prevObj_Pos);

                            //Assertion 8: next limits chaeck[dVSafe5VPrev(Max),dVMinPrev(Min)] within tTransition
                            if (presVolt > prevVolt)
                            {
                                // Rising voltage: both windows are timed from the start of the
                                // Accept, 0.285 for check 8 and then 0.1 starting 0.285 later for
                                // check 9.
                                objPowerHelper.ValidateVBUSWithIn_tSrcReady(valEightTestResult, prevVolt, presVolt, respToVal.dStartTime, 0.285, true, presPowerProfile, false);
                                //Assertion 9: next limits chaeck[dVSafe5VPrev(Max),dVMinPrev(Min)]
                                // Also this safe 5v is also used in Check ID 2 and 3
                                objPowerHelper.ValidateVBUSWithIn_tSrcReady(valNineTestResult, prevVolt, presVolt, respToVal.dStartTime + 0.285, 0.1, true, presPowerProfile, true);
                            }
                            else
                            {
                                // Falling or equal voltage: the same two windows, timed instead
                                // from the start of the tester's GoodCRC to the Accept.
                                objPowerHelper.ValidateVBUSWithIn_tSrcReady(valEightTestResult, prevVolt, presVolt, gdCRCResponse.dStartTime, 0.285, false, presPowerProfile, false);
                                //Assertion 9: next limits chaeck[dVSafe5VPrev(Max),dVMinPrev(Min)]
                                // Also this safe 5v is also used in Check ID 2 and 3
                                objPowerHelper.ValidateVBUSWithIn_tSrcReady(valNineTestResult, prevVolt, presVolt, gdCRCResponse.dStartTime + 0.285, 0.1, false, presPowerProfile, true);
                            }

                            // Assertion: 11

                            double times = psReadySentByUut.dStopTime + 0.05;
                            // Samples 1.5 ms of VBUS starting 50 ms after the PS_RDY ends and
                            // rounds it to two decimals. The value must lie within the present
                            // profile's limits, and the verdict goes on the check 10 result.
                            double dVAtMsg11 = FWAppObj.FWHost.RTDataManager.GetAverageValue((int)AppFrameWork.RTDataManage.RTModel_Oscp_Ch.Oscp_CH_VBus, psReadySentByUut.dStopTime + 0.05, 0.0015, out dVMinValue, out dVAvgValue);
                            double currVoltage = dVAtMsg11;
                            FWAppObj.FWHost.WriteToDebugLogger(AppFrameWork.DebugModeType.Detailed, "Voltage at PSRDY message :" + dVAtMsg11.ToString() + " V", AppFrameWork.DebLogIdentifier.None);
                            currVoltage = Math.Round(currVoltage, 2);
                            double msg11MinLimit = dMinLimit;
                            if (currVoltage < msg11MinLimit || currVoltage > dMaxLimit)
                            {
                                valTenTestResult.UpdateTestResult(TestResult.Fail);
                                {
                                    if (pdoIndexElement != null)
                                    {
                                        valTenTestResult.UpdateTestDesc(string.Format("PDO #{0}[{1}A load]: Measured VBUS voltage at PS_RDY {2}V. Expected range[{3}V ~ {4}V]", pdoIndexElement.DecValue, presCurr, currVoltage.ToString("#.####"), msg11MinLimit, dMaxLimit), -1);
                                    }
                                    else
                                    {
                                        valTenTestResult.UpdateTestDesc(string.Format("Measured VBUS voltage at PS_RDY {0}. Expected range[{1}V ~ {2}V]", currVoltage.ToString(), msg11MinLimit, dMaxLimit), -1);
                                    }
                                }
                            }
                            else
                            {
                                valTenTestResult.UpdateTestResult(TestResult.Pass);
                                {
                                    if (pdoIndexElement != null)
                                    {
                                        valTenTestResult.UpdateTestDesc(string.Format("PDO #{0}[{1}A load]: Measured VBUS voltage at PS_RDY {2}V. Expected range[{3}V ~ {4}V]", pdoIndexElement.DecValue, presCurr, currVoltage.ToString("#.####"), msg11MinLimit, dMaxLimit), -1);
                                    }
                                    else
                                    {
                                        valTenTestResult.UpdateTestDesc(string.Format("Measured VBUS voltage at PS_RDY {0}. Expected range[{1}V ~ {2}V]", currVoltage.ToString(), msg11MinLimit, dMaxLimit), -1);
                                    }
                                }
                            }

                            // Assertion: 12

                            // after 1 time interval
                            double dVMinBeforePsRdy, dVAvgBeforePsRdy;
                            // Compares the first output of VBUS over 50 ms from the PS_RDY's start
                            // with that over 100 ms from its end; a change above 0.5 fails.
                            // Example: 4.95 and 4.30 differ by 0.65 and fail, while 4.95 and 4.60
                            // differ by 0.35 and pass.
                            FWAppObj.FWHost.RTDataManager.GetAverageValue((int)AppFrameWork.RTDataManage.RTModel_Oscp_Ch.Oscp_CH_VBus, psReadySentByUut.dStartTime, 50.0 * 0.001, out dVMinBeforePsRdy, out dVAvgBeforePsRdy);
                            double dVMinAfterPsRdy, dVAvgAfterPsRdy;
                            FWAppObj.FWHost.RTDataManager.GetAverageValue((int)AppFrameWork.RTDataManage.RTModel_Oscp_Ch.Oscp_CH_VBus, psReadySentByUut.dStopTime, 100.0 * 0.001, out dVMinAfterPsRdy, out dVAvgAfterPsRdy);
                            if (Math.Abs(dVMinBeforePsRdy - dVMinAfterPsRdy) > 0.5)
                            {
                                FWAppObj.FWHost.WriteToDebugLogger(AppFrameWork.DebugModeType.Detailed, "Assertion 11: PS_RDY start time:" + psReadySentByUut.dStartTime.ToString() + " stop time:" + psReadySentByUut.dStopTime.ToString() + " prevVBUS voltage min:" + dVMinBeforePsRdy.ToString() + " after load VBUS voltage min:" + dVMinAfterPsRdy.ToString(), AppFrameWork.DebLogIdentifier.None);
                                valElevenTestResult.UpdateTestResult(TestResult.Fail);
                                if (pdoIndexElement != null)
                                {
                                    valElevenTestResult.UpdateTestDesc(string.Format("PDO #{0}[{1}A load]: VBUS voltage not deviate within vSrcValid", pdoIndexElement.DecValue, presCurr), -1);
                                }
                                else
                                {
                                    valElevenTestResult.UpdateTestDesc("VBUS voltage not deviate within vSrcValid", -1);
                                }
                            }
                            else
                                valElevenTestResult.UpdateTestResult(TestResult.Pass);
                        }
                    }
                }
                else
                {
                    // The missing GoodCRC is the tester's, so check 6 is incomplete rather than
                    // failed.
                    valSixTestResult.UpdateTestDesc(string.Format("{0} failed to send GoodCRC to {1} message", OriginType.Tester.DeclaredName(), respToVal.msgType.DeclaredName()), -1);
                    valSixTestResult.UpdateTestResult(TestResult.Incomplete);
                }
            }
            else
            {
                valSixTestResult.UpdateTestDesc("UUT failed to respond to Request message", -1);
                valSixTestResult.UpdateTestResult(TestResult.Fail);
            }
        }

        /// <summary>
        /// Judges a rise in requested current on the same profile. The search is anchored on the
        /// Accept two entries past the Request and expects the device's PS_RDY next, then the
        /// tester's GoodCRC. VBUS is read at the first crossing of dMinLimit within 15 ms after
        /// that GoodCRC, or averaged over those 15 ms when no crossing is found. The value is
        /// rounded to two decimals and checked against dMinLimit to dMaxLimit.
        /// </summary>
        private void ValidateAssertionFive(TestCaseHelper.PDTestResult valFiveTestResult, int requestPdMsgInd, PDOElement pdoIndexElement, double dMinLimit, double dMaxLimit, double presCurr)
        {
            // Assertion: 5
            // For each Request message that is sent to UUT - UUT will respond Accept
            // Within 50ms of sending Accept message the GoodCRC will be send by UUT. To start the cap transition 
            // timer. Tester need to stop the timer when the message reached it. And then send GoodCRC in response
            // to UUT.
            ValidateMsgSeq insValidateMsgSeq_Request = new ValidateMsgSeq(MsgType.Accept, false, 0, SOP_TYPE.SOP, requestPdMsgInd + 2, MsgTypeSec.FixVarPDO);
            int iPktIndex = 0;
            PDMessage respToVal = m_ObjPD2Helper.GetPDMsgResponseFromList(m_ObjConfHelp.StrmServ.ObjCClinestreamer_PortA.TotalmsgList, insValidateMsgSeq_Request.iPktIndex + 1, insValidateMsgSeq_Request, out iPktIndex, false);
            if (respToVal != null && respToVal.msgType == MsgType.PSRdy && !respToVal.IsTesterMsg)
            {
                //Send GoodCRC for the PS_RDY Message immediately.
                int iRevGoodCRC = 0;
                bool bFheckguid = false;

                PDMessage gdCRCResponse = AMS_validation.PDStateMachine.VerifyGoodCRCresponse(m_ObjConfHelp.StrmServ.ObjCClinestreamer_PortA.TotalmsgList, MsgType.PSRdy, respToVal.ActualGlobalIndex, false, out iRevGoodCRC, out bFheckguid);

                if (gdCRCResponse != null && gdCRCResponse.msgType == MsgType.GoodCRC && gdCRCResponse.IsTesterMsg)
                {
                    long crossingTick = FWAppObj.FWHost.RTDataManager.GetClockTickForValue((int)AppFrameWork.RTDataManage.RTModel_Oscp_Ch.Oscp_CH_VBus, gdCRCResponse.dStopTime, 15.0 * 0.001, dMinLimit);
                    double dVafterGrcCRC = 0.0;
                    // A tick of 0 or less means no crossing was found in the window, so the
                    // windowed value is used instead.
                    if (crossingTick <= 0)
                    {
                        double dVafterGrcCRCVoltageMeanValue, dVafterGrcCRCStopTime;
                        dVafterGrcCRC = FWAppObj.FWHost.RTDataManager.GetAverageValue((int)AppFrameWork.RTDataManage.RTModel_Oscp_Ch.Oscp_CH_VBus, gdCRCResponse.dStopTime, 15.0 * 0.001, out dVafterGrcCRCVoltageMeanValue, out dVafterGrcCRCStopTime);
                        FWAppObj.FWHost.WriteToDebugLogger(AppFrameWork.DebugModeType.Detailed, string.Format("PS.SNK.3 Voltage at PS_RDY GoodCRC message in ticks : {0}", crossingTick), AppFrameWork.DebLogIdentifier.None);
                    }
                    else
                    {
                        // A crossing was found: the tick is turned into a capture time, and the
                        // single VBUS value at that time is used.
                        double valuetimeStamp = FWAppObj.FWHost.RTDataManager.GetTimeForTicks(crossingTick);
                        dVafterGrcCRC = FWAppObj.FWHost.RTDataManager.GetValueAtTime((int)AppFrameWork.RTDataManage.RTModel_Oscp_Ch.Oscp_CH_VBus, valuetimeStamp);
                    }
                    FWAppObj.FWHost.WriteToDebugLogger(AppFrameWork.DebugModeType.Detailed, "PS.SNK.3 Voltage at PS_RDY GoodCRC message :" + dVafterGrcCRC.ToString() + " V", AppFrameWork.DebLogIdentifier.None);
                    dVafterGrcCRC = Math.Round(dVafterGrcCRC, 2);
                    // Example with limits 4.65 to 5.50: a reading of 4.648 rounds to 4.65 and
                    // passes, while 4.644 rounds to 4.64 and fails.
                    if (dVafterGrcCRC < dMinLimit || dVafterGrcCRC > dMaxLimit)
                    {
                        valFiveTestResult.UpdateTestResult(TestResult.Fail);
                        {
                            if (pdoIndexElement != null)
                            {
                                valFiveTestResult.UpdateTestDesc(string.Format("[{0}]PDO #{1}[{2}A load]: Measured VBUS voltage after increase current to new value: {3}V at time {4}s. Expected range[{5}V ~ {6}V]", TestResult.Fail.DeclaredName(), pdoIndexElement.DecValue, presCurr, dVafterGrcCRC.ToString(), gdCRCResponse.dStopTime, dMinLimit, dMaxLimit), -1);
                            }
                            else
                            {
                                valFiveTestResult.UpdateTestDesc(string.Format("[{0}]Measured VBUS voltage after increase current to new value: {1}V at time {2}s. Expected range[{3}V ~ {4}V]", TestResult.Fail.DeclaredName(), dVafterGrcCRC.ToString(), gdCRCResponse.dStopTime, dMinLimit, dMaxLimit), -1);
                            }
                        }
                    }
                    else
                    {
                        valFiveTestResult.UpdateTestResult(TestResult.Pass);
                        {
                            if (pdoIndexElement != null)
                            {
                                valFiveTestResult.UpdateTestDesc(string.Format("[{0}]PDO #{1}[{2}A load]: Measured VBUS voltage after increase current to new value: {3}V at time {4}s. Expected range[{5}V ~ {6}V]", TestResult.Pass.DeclaredName(), pdoIndexElement.DecValue, presCurr, dVafterGrcCRC.ToString(), gdCRCResponse.dStopTime, dMinLimit, dMaxLimit), -1);
                            }
                            else
                            {
                                valFiveTestResult.UpdateTestDesc(string.Format("[{0}]Measured VBUS voltage after increase current to new value: {1}V at time {2}s. Expected range[{3}V ~ {4}V]", TestResult.Pass.DeclaredName(), dVafterGrcCRC.ToString(), gdCRCResponse.dStopTime, dMinLimit, dMaxLimit), -1);
                            }
                        }
                    }
                }
                else
                {
                    valFiveTestResult.UpdateTestDesc(string.Format("{0} failed to send GoodCRC to {1} message", OriginType.Tester.DeclaredName(), respToVal.msgType.DeclaredName()), -1);
                    valFiveTestResult.UpdateTestResult(TestResult.Incomplete);
                }
            }
            else
            {
                // No PS_RDY from the device after the Accept fails check 5.
                valFiveTestResult.UpdateTestDesc(string.Format("{0} failed to send PS_RDY message", OriginType.DUT.DeclaredName()), -1);
                valFiveTestResult.UpdateTestResult(TestResult.Fail);
            }
        }

        /// <summary>
        /// Judges a drop in requested current on the same profile. After the device's Accept and
        /// the tester's GoodCRC, it looks for VBUS crossing dMinLimit in a 15 ms window that starts
        /// 1 ms after that GoodCRC. A crossing fails the check at once and moves the averaging
        /// window to the crossing time; otherwise the window starts at the GoodCRC's end. The 15 ms
        /// value, rounded to two decimals, is then checked against dMinLimit to dMaxLimit.
        /// </summary>
        private void ValidateAssertionFour(TestCaseHelper.PDTestResult valFourTestResult, int requestPdMsgInd, PDOElement pdoIndexElement, double dMinLimit, double dMaxLimit, double presCurr)
        {
            // Assertion: 4
            // For each Request message that is sent to UUT - UUT will respond Accept
            // Within 50ms of sending Accept message the GoodCRC will be send by UUT. To start the cap transition 
            // timer. Tester need to stop the timer when the message reached it. And then send GoodCRC in response
            // to UUT.
            ValidateMsgSeq insValidateMsgSeq_Request = new ValidateMsgSeq(MsgType.Request, true, 0, SOP_TYPE.SOP, requestPdMsgInd, MsgTypeSec.FixVarPDO);
            int iPktIndex = 0;
            PDMessage respToVal = m_ObjPD2Helper.GetPDMsgResponseFromList(m_ObjConfHelp.StrmServ.ObjCClinestreamer_PortA.TotalmsgList, insValidateMsgSeq_Request.iPktIndex + 1, insValidateMsgSeq_Request, out iPktIndex, true);
            if (respToVal != null && respToVal.msgType == MsgType.Accept && !respToVal.IsTesterMsg)
            {
                //Send GoodCRC for the Accept Message immediately.
                int iRevGoodCRC = 0;
                bool bFheckguid = false;

                PDMessage gdCRCResponse = AMS_validation.PDStateMachine.VerifyGoodCRCresponse(m_ObjConfHelp.StrmServ.ObjCClinestreamer_PortA.TotalmsgList, MsgType.Accept, respToVal.ActualGlobalIndex, false, out iRevGoodCRC, out bFheckguid);

                if (gdCRCResponse != null && gdCRCResponse.msgType == MsgType.GoodCRC && gdCRCResponse.IsTesterMsg)
                {
                    long crossingTick = 0;


                    // Adding 1ms to gdCRCResponse.dStopTime in order to ADD slew rate range of [0.15ms to 2.5ms]
                    crossingTick = FWAppObj.FWHost.RTDataManager.GetClockTickForValue((int)AppFrameWork.RTDataManage.RTModel_Oscp_Ch.Oscp_CH_VBus, gdCRCResponse.dStopTime + 1.0 * 0.001, 15.0 * 0.001, dMinLimit);
                    double startingTime = 0.0;
                    if (crossingTick <= 0)
                    {
                        startingTime = gdCRCResponse.dStopTime;
                    }
                    else
                    {
                        startingTime = FWAppObj.FWHost.RTDataManager.GetTimeForTicks(crossingTick);
                        // This fail is recorded before the range check below, which updates the
                        // same result again with its own verdict and text.
                        valFourTestResult.UpdateTestResult(TestResult.Fail);
                        valFourTestResult.UpdateTestDesc(string.Format("[{0}]DUT dropped its voltage while Tester was sinking current", TestResult.Fail.DeclaredName()), -1);

                    }

                    double dVafterGrcCRCVoltageMeanValue, stopTime;
                    double dVafterGrcCRC = FWAppObj.FWHost.RTDataManager.GetAverageValue((int)AppFrameWork.RTDataManage.RTModel_Oscp_Ch.Oscp_CH_VBus, startingTime, 15.0 * 0.001, out dVafterGrcCRCVoltageMeanValue, out stopTime);
                    FWAppObj.FWHost.WriteToDebugLogger(AppFrameWork.DebugModeType.Detailed, "PS.SNK.3 Voltage at Accept GoodCRC message :" + dVafterGrcCRC.ToString() + " V", AppFrameWork.DebLogIdentifier.None);
                    dVafterGrcCRC = Math.Round(dVafterGrcCRC, 2);
                    if (dVafterGrcCRC < dMinLimit || dVafterGrcCRC > dMaxLimit)
                    {
                        valFourTestResult.UpdateTestResult(TestResult.Fail);
                        {
                            if (pdoIndexElement != null)
                            {                                
                                valFourTestResult.UpdateTestDesc(string.Format("[{0}]PDO #{1}[{2}A load]: Measured VBUS voltage after decrease current to new value: {3}V at time {4}s. Expected range[{5}V ~ {6}V]", TestResult.Fail.DeclaredName(), pdoIndexElement.DecValue, presCurr, dVafterGrcCRC.ToString(), gdCRCResponse.dStopTime, dMinLimit, dMaxLimit), -1);
                            }
                            else
                            {
                                valFourTestResult.UpdateTestDesc(string.Format("[{0}]Measured VBUS voltage after decrease current to new value: {1}V at time {2}s. Expected range[{3}V ~ {4}V]", TestResult.Fail.DeclaredName(), dVafterGrcCRC.ToString(), gdCRCResponse.dStopTime, dMinLimit, dMaxLimit), -1);
                            }
                        }
                    }
                    else
                    {

                        valFourTestResult.UpdateTestResult(TestResult.Pass);
                        {
                            if (pdoIndexElement != null)
                            {                                
                                valFourTestResult.UpdateTestDesc(string.Format("[{0}]PDO #{1}[{2}A load]: Measured VBUS voltage after decrease current to new value: {3}V at time {4}s. Expected range[{5}V ~ {6}V]", TestResult.Pass.DeclaredName(), pdoIndexElement.DecValue, presCurr, dVafterGrcCRC.ToString(), gdCRCResponse.dStopTime, dMinLimit, dMaxLimit), -1);
                            }
                            else
                            {
                                valFourTestResult.UpdateTestDesc(string.Format("[{0}]Measured VBUS voltage after decrease current to new value: {1}V at time {2}s. Expected range[{3}V ~ {4}V]", TestResult.Pass.DeclaredName(), dVafterGrcCRC.ToString(), gdCRCResponse.dStopTime, dMinLimit, dMaxLimit), -1);
                            }
                        }
                    }
                }
                else
                {
                    valFourTestResult.UpdateTestDesc(string.Format("{0} failed to send GoodCRC to {1} message", OriginType.Tester.DeclaredName(), respToVal.msgType.DeclaredName()), -1);
                    valFourTestResult.UpdateTestResult(TestResult.Incomplete);
                }
            }
            else
            {
                // No Accept from the device fails check 4.
                valFourTestResult.UpdateTestDesc(string.Format("{0} failed to respond to Request message", OriginType.DUT.DeclaredName()), -1);
                valFourTestResult.UpdateTestResult(TestResult.Fail);
            }
        }

        /// <summary>
        /// Adds a sub-result to the parent only when both exist and the sub-result's verdict is not
        /// None, so checks that were never reached drop out of the report.
        /// </summary>
        private void AddTestResult(TestCaseHelper.PDTestResult revTestResult, TestCaseHelper.PDTestResult valTestResult)
        {
            try
            {
                if (revTestResult != null)
                {
                    if (valTestResult != null && valTestResult.TestResult != TestResult.None)
                        revTestResult.AddTest(valTestResult);
                }
            }
            catch (Exception ee)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ee);
            }
        }

        /// <summary>
        /// Collects the Request messages of successive Request_Transition sequences between
        /// iStIndex and iSpIndex, keeping those whose requested object position is not 1. Each
        /// sequence found moves the search start past its own AmsIndex, so no sequence is taken
        /// twice. The loop runs iSpIndex − iStIndex times, which caps how many are found, and equal
        /// or reversed bounds give an empty list. Example: Requests at positions 1, 2, 1, 3 yield
        /// the messages for 2 and 3. An exception returns the list gathered so far.
        /// </summary>
        private List<PDMessage> PDOTransitionValidation(int iStIndex, int iSpIndex)
        {
            List<PDMessage> objTransMsgList = new List<PDMessage>();
            try
            {
                int iRequestCount = 0;
                int tempStIndex = iStIndex;

                for (int index = iStIndex; index < iSpIndex; index++)
                {
                    AMS_validation.GetDesiredAMS_Param amsParam = new AMS_validation.GetDesiredAMS_Param(tempStIndex, iSpIndex, AMS_validation.AMSName.Request_Transition, SOP_TYPE.SOP);
                    AMS_validation.AtomicMessageSequence objAMSCheck = m_ObjPD2Helper.GetDesiredAMS(amsParam, true);

                    if (objAMSCheck != null)
                    {
                        tempStIndex = objAMSCheck.AmsIndex + 1;
                        iRequestCount++;
                        // Element 0 of the sequence is the Request. A negative index means it was
                        // not matched, so nothing is added for that sequence, and a message
                        // without data objects counts as position 1 and is left out.
                        int iIndex = objAMSCheck.ExpAMS.AmsElement[0].ObtainedPDMsgIndex;
                        if (iIndex >= 0)
                        {
                            PDMessage msg = null;
                            msg = m_ObjConfHelp.StrmServ.ObjCClinestreamer_PortA.TotalmsgList[iIndex];
                            uint pdoIndex = (msg != null && msg.PdoList.Count > 0) ? msg.PdoList[0].GetPDOElement(PDOEnum.ReqObjPos, "").ParamValue : 1;
                            if (pdoIndex != 1)
                                objTransMsgList.Add(msg);
                        }
                    }
                }
            }
            catch (Exception ee)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ee);
            }
            return objTransMsgList;
        }
    }
}
