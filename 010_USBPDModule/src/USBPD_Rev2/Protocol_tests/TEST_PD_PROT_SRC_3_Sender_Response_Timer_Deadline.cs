/*
 * A USB Power Delivery source protocol test. After the calibration message, the tester plays a
 * scripted message group against the UUT: Driver__HardReset__Start, a Request packet,
 * Driver__SoftReset__Start, a Request delayed to one below the revision's tCtsSnkRequest maximum,
 * the Driver_Src_Response__Timer__Deadline configuration and a sent-count assertion. Outside
 * firmware mode, Configure builds and runs this group twice, once for PD_V_2 and once for PD_V_3.
 * In firmware mode it does one bring-up and run. Validate splits the firmware capture per PD mode
 * and, for each mode, checks the tFirstSourceCap timer and how the UUT answers the Request. The
 * sub-results are gathered under one "PD2 and PD3 Mode" result, and any sub-result marked Ignore
 * is dropped.
 */
using AppFrameWork;
using NorveVo;
using NorveVo.AMS_validation;
using BeltaRex;
using SelvaDex;
using System;
using System.Collections.Generic;
using TestCaseHelper;

namespace USB_PDModule.USBPD_Rev2.Protocol_tests
{
    class TEST_PD_PROT_SRC_3_Sender_Response_Timer_Deadline : USBPD_2_TestCase
    {
        PD_Spec_Revision specRev;

        /// <summary>
        /// Configure's non-firmware path sets this just before each ConstructAfterPDCMessageGroup
        /// call, using the revision's maximum from GetCtsSnkRequestMaxLimit. The group builder
        /// reads it as the delay for the second Request packet, so each revision's group carries
        /// its own limit.
        /// </summary>
        double tCtsSnkRequest;

        /// <summary>
        /// Starts as PD_V_2_PD_V_3. The non-firmware Configure path switches it to PD_V_2 and then
        /// PD_V_3 before each base.Configure call, so after that path it is left at PD_V_3.
        /// </summary>
        public override SupportedPDMode m_SupportedPDVersion { get; set; }

        /// <summary>
        /// Test Constructor Creates the new Test object. This is the generic constructor for all unit test. 
        /// </summary>
        /// <param name="objtstCaseDetails">Test Case details</param>
        /// <param name="tstrUtil">PD Configuration Helper</param>
        /// <param name="valHelper">Validation Helper Object that can build message sequence</param>
        public TEST_PD_PROT_SRC_3_Sender_Response_Timer_Deadline(TestCaseHelper.TestCaseDetails objtstCaseDetails, USBPDConfigHelper tstrUtil, PDValidationHelper valHelper)
            : base(objtstCaseDetails, tstrUtil, valHelper)
        {
            m_SupportedPDVersion = SupportedPDMode.PD_V_2_PD_V_3;
            // The host's firmware-implementation setting is read once, here. Configure and
            // Validate both branch on this stored value, not on the host's current one.
            IsFWImple = FWAppObj.FWHost.PDMCurrentTestFWImpl;
        }

   

        /// <summary>
        /// The messages and master controller configurations are defined here which are to be sent by Tester after Calibration Message
        /// </summary>
        /// <returns></returns>
        public override bool ConstructAfterPDCMessageGroup()
        {
            // This becomes true only if every step of the build runs without throwing. An
            // exception leaves it false, and Configure then skips base.Configure for that
            // revision.
            bool sentStatus = false;
            try
            {

                FwMsgGrp msgGroup = new FwMsgGrp();
                // The flag is cleared while the group is built and set back to true only at the
                // end of the try block.
                m_ObjConfHelp.m_objPDCtrl.IsTesterCommEn = false;

                // Entries run in the order they are added to msgList, so this
                // Driver__HardReset__Start configuration comes first in the group.
                FwMsgCfg obj_sendPDCInfo = m_ObjConfHelp.ConfigureNonPDMessages(ControllerConfigEnum.Driver__HardReset__Start, false, false, SOP_TYPE.SOP, true, 5, 100);
                msgGroup.msgList.Add(obj_sendPDCInfo);

                // This entry has txEn false. Its payload comes from the shared m_databuffer_PDC
                // buffer, which RequestPacketSetting fills on the next lines.
                FwMsgCfg obj_sendPktFInfo = new FwMsgCfg(txEn: false, sop: SOP_TYPE.SOP);
                RequestMessage objPDO = new RequestMessage();
                // Builds a single Request data object with object position 0x0A and CapMismatch
                // set. In the parameters' 10 mA units, 10 and 1 give 100 mA operating current and
                // 10 mA maximum operating current.
                objPDO.AddFixedVariableRequestDataObj(ObjPosition: 0x0A, operatingCurrent_10mA_Unit: 10, maxOperatingCurrent_10mA_Unit: 1, GiveBack_Flag: false, CapMismatch: true, UsbCommCapable: false, NoUsbSuspended: false, UnchkExtendedMsgSupport: false);
                m_ObjConfHelp.m_objPDCtrl.RequestPacketSetting(USbRegCode.MESSAGE_PACKET_A_TX, Request_Cfg_Type.PDO_RDO_SETTING, objPDO, 3, addPDH: true);
                // The copy must come right after RequestPacketSetting. The next call that writes
                // m_databuffer_PDC replaces its contents, so copying later would pick up the wrong
                // packet.
                obj_sendPktFInfo.MsgHdrPld.AddRange(m_ObjConfHelp.m_objPDCtrl.m_databuffer_PDC);
                obj_sendPktFInfo.TxTimer = 100;
                msgGroup.msgList.Add(obj_sendPktFInfo);

                // A Driver__SoftReset__Start configuration comes between the two Request entries.
                FwMsgCfg obj_sendPDCInfof = m_ObjConfHelp.ConfigureNonPDMessages(ControllerConfigEnum.Driver__SoftReset__Start, false, false, SOP_TYPE.SOP, true, 5, 100);
                msgGroup.msgList.Add(obj_sendPDCInfof);

                FwMsgCfg obj_sendPktFInfoNoResponse = new FwMsgCfg(txEn: false, sop: SOP_TYPE.SOP);
                obj_sendPktFInfoNoResponse.TxTimer = 5;

                // The delay is one unit under the revision maximum. For example, a maximum of X
                // programs a delay of X - 1 before the Request goes out. The call again fills
                // m_databuffer_PDC, which is copied on the next line.
                m_ObjConfHelp.m_objPDCtrl.ConfigurePktDelay(MsgType.PD_Message_Request, Type_of_Msg.PD_Setting, tCtsSnkRequest - 1, true);
                obj_sendPktFInfoNoResponse.MsgHdrPld.AddRange(m_ObjConfHelp.m_objPDCtrl.m_databuffer_PDC);

                msgGroup.msgList.Add(obj_sendPktFInfoNoResponse);

                // After the delayed Request, the controller is set to
                // Driver_Src_Response__Timer__Deadline with the same SOP and timing arguments as
                // the reset entries.
                FwMsgCfg obj_PC_Response_Timer_Deadline = m_ObjConfHelp.ConfigureNonPDMessages(ControllerConfigEnum.Driver_Src_Response__Timer__Deadline, false, false, SOP_TYPE.SOP, true, 5, 100);
                msgGroup.msgList.Add(obj_PC_Response_Timer_Deadline);
                FwMsgCfg obj_PC_Response_Timer_Deadline2 = new FwMsgCfg(txEn: false, sop: SOP_TYPE.SOP);
                // Puts an ASM_VERIFY_MSG_SENT_TOTAL_COUNT assertion with value 0x01 into
                // m_databuffer_PDC. The last entry carries it with a TxTimer of 1000.
                m_ObjConfHelp.m_objPDCtrl.InsertAssertionMessageListTimestamp((byte)FW_Assertion.ASM_VERIFY_MSG_SENT_TOTAL_COUNT, 0x01);
                obj_PC_Response_Timer_Deadline2.TxTimer = 1000;
                obj_PC_Response_Timer_Deadline2.MsgHdrPld.AddRange(m_ObjConfHelp.m_objPDCtrl.m_databuffer_PDC);
                msgGroup.msgList.Add(obj_PC_Response_Timer_Deadline2);
                sentStatus = true;
                // The group is published through MessageGroup_AfterPDC. The second call in the
                // non-firmware path replaces the PD_V_2 group with the PD_V_3 one.
                m_ObjConfHelp.MessageGroup_AfterPDC = msgGroup;
                m_ObjConfHelp.m_objPDCtrl.IsTesterCommEn = true;
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }

            // False when any exception was logged above, true otherwise.
            return sentStatus;
        }




        /// <summary>
        /// Configures the required objects before calling configuration messages are sent
        /// </summary>
        /// <returns></returns>
        public override bool PreConfigure()
        {
            bool status = false;
            try
            {
                // Only delegates to the base. An exception is logged and reported as false.
                status = base.PreConfigure();
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }

            return status;
        }

        /// <summary>
        /// Configures master controller and sends the required messages based on import protocol. This is the main transmit message engine.
        /// </summary>
        /// <returns></returns>
        public override bool Configure()
        {
            bool status = false;
            
            try
            {
                // The two paths use different bring-up procedures. Only the non-firmware path
                // builds the message group itself and runs once per revision.
                if (IsFWImple)
                {
                    status = true;
                    // In firmware mode a single bring-up configures both revisions, and validation
                    // later splits the capture by mode. status then takes the result of
                    // base.Configure.
                    objBringUp.SetBringUp_ForConfiguration = NorveVo.AMS_validation.BringUpProcedure.Reg__two_pps__One_0p84V;
                    status = base.Configure();
                }
                else
                {
                    // The non-firmware path uses the Reg__PdReq_UVDP_Spl bring-up for both
                    // revision passes.
                    objBringUp.SetBringUp_ForConfiguration = NorveVo.AMS_validation.BringUpProcedure.Reg__PdReq_UVDP_Spl;
                    m_SupportedPDVersion = SupportedPDMode.PD_V_2;
                    // PD_V_2 is paired with the R1_0 limit here, and PD_V_3 with the R2_0 limit
                    // below. Each limit has to be in place before its
                    // ConstructAfterPDCMessageGroup call.
                    tCtsSnkRequest = m_ObjPD2Helper.GetCtsSnkRequestMaxLimit(PD_Spec_Revision.R1_0);
                    if (ConstructAfterPDCMessageGroup())
                    {
                        // base.Configure runs only when the group for this revision was built.
                        status = base.Configure();
                    }
                    m_SupportedPDVersion = SupportedPDMode.PD_V_3;
                    tCtsSnkRequest = m_ObjPD2Helper.GetCtsSnkRequestMaxLimit(PD_Spec_Revision.R2_0);
                    if (ConstructAfterPDCMessageGroup())
                    {
                        // status keeps whichever base.Configure result was assigned last. For
                        // example, if the PD_V_2 run returns false and the PD_V_3 run returns
                        // true, Configure returns true; if the PD_V_3 group fails to build, the
                        // PD_V_2 result stands.
                        status = base.Configure();
                    }
                }
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }

            return status;
        }

        /// <summary>
        /// Does validation of messages. This is the main receive message engine. ValidMsgSeq is constructed and used for validation
        /// </summary>
        /// <returns></returns>
        public override PDTestResult Validate()
        {
            PDTestResult retPDTestTesult = new PDTestResult("PD2 and PD3 Mode", "");
            try
            {
                // The base validation's return value is not used. This method builds its own
                // result object.
                base.Validate();

                // When Check_PC_CP_Assertion reports true, the result is returned at once with
                // whatever that helper wrote into it, and no per-mode checks run.
                if (m_ObjPD2Helper.Check_PC_CP_Assertion(retPDTestTesult))
                {
                    return retPDTestTesult;
                }
                // Only firmware mode runs the per-mode checks. Otherwise the result holds just
                // what the assertion check added.
                if (IsFWImple)
                {
                    ValidationChanges_FirmwareConfig(retPDTestTesult);
                }
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }

            return retPDTestTesult;
        }

        /// <summary>
        /// Function used to do validation with firmware config
        /// </summary>
        /// <param name="testResult"></param>
        private void ValidationChanges_FirmwareConfig(PDTestResult testResult)
        {
            try
            {
                // The whole port A capture, its AMS list and the per-mode table are read once and
                // then sliced per mode inside the loop.
                List<PDMessage> fullMsgCollection = m_ObjConfHelp.StrmServ.ObjCClinestreamer_PortA.TotalmsgList;
                Dictionary<int, PDModeDetails> pdModes = m_ObjPD2Helper.m_SupportedPDModes_Details.DictPDModeIndex;
                List<AtomicMessageSequence> amsList = m_ObjConfHelp.StrmServ.GetAMSList_PortA;

                // These start values are placeholders; the out parameters below overwrite them on
                // every pass.
                int sAssertionMsg = 00;
                int eAssertionMsg = 00;
                int sAms = -1;
                int eAms = -1;

                // The dictionary is indexed by the loop counter, so its keys must run 0 to Count -
                // 1. A missing key throws, and the exception is logged below, ending the remaining
                // modes.
                for (int i = 0; i < pdModes.Count; i++)
                {
                    PDTestResult rtPDTestTesult = new PDTestResult("", "");

                    // For mode i these calls return the start and stop indexes of its AMS range
                    // and its assertion-packet range. CurrentIterationDetails bundles them with
                    // the lists.
                    m_ObjPD2Helper.m_SupportedPDModes_Details.GetAMSStSpInd(i, out sAms, out eAms, amsList, false);
                    m_ObjPD2Helper.m_SupportedPDModes_Details.GetAssertionPacketStSpInd(i, out sAssertionMsg, out eAssertionMsg, fullMsgCollection, false);
                    CurrentIterationDetails currentIterationDetail = new CurrentIterationDetails(fullMsgCollection, sAssertionMsg, eAssertionMsg, amsList, sAms, eAms);

                    // The mode's condition name becomes the TestName. SnkCtsReqTime later compares
                    // it with the PD_REV2 name to choose the PD2 or PD3 limit.
                    rtPDTestTesult.TestName = pdModes[i].TestConditionName;
                    ValidateRequestMessage(currentIterationDetail, rtPDTestTesult);

                    // Each mode's result becomes one child of the overall result, unless it ends
                    // up marked Ignore.
                    AddTestResult(testResult, rtPDTestTesult);
                }
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
        }

        /// <summary>
        /// Validate the timing Sequence and Packets present in the PD Message Response by UUT.
        /// </summary>
        /// <param name="pdMsgCollec"></param>
        /// <param name="amsList"></param>
        /// <param name="revTestCaseResult"></param>
        /// <param name="i"></param>
        private void ValidateRequestMessage(List<PDMessage> pdMsgCollec, List<AtomicMessageSequence> amsList, PDTestResult revTestCaseResult, int i)
        {
            // This overload works from a plain message list and a mode index. It finds the
            // handshake-success AMS in that mode's range. It requires element 0 to be a UUT
            // Source_Capabilities and element 1 to be a tester Request, then runs both checks.
            try
            {
                int sAms = -1;
                int eAms = -1;

                // Both sub-results are added at the end on every path that reaches it, even when a
                // failure above leaves them unchanged.
                PDTestResult rtPDTestResult1 = new PDTestResult("tFirstSourceCap timer check", "TEST.PD.PROT.SRC.3#1");
                PDTestResult rtPDTestResult = new PDTestResult("Request message response check", "TEST.PD.PROT.SRC.3#2");

                // The AMS range for mode i is looked up again here, not passed in, so it comes
                // from the same per-mode table as in ValidationChanges_FirmwareConfig.
                m_ObjPD2Helper.m_SupportedPDModes_Details.GetAMSStSpInd(i, out sAms, out eAms, amsList, false);

                GetDesiredAMS_Param validAMSParamObj = new GetDesiredAMS_Param(sAms, eAms);
                AtomicMessageSequence amsWithSeqSucess = m_ObjPD2Helper.GetDesiredAMS(validAMSParamObj, false, 0, AMSStatus.HANDSHAKE_SUCCESS, false, true, AMSStatus_Secondary.HANDSHAKE_SUCCESS);

                if (amsWithSeqSucess != null)
                {
                    //Validating indi-vidual packets
                    int scfIndex = amsWithSeqSucess.ExpAMS.AmsElement[0].ObtainedPDMsgIndex;
                    PDMessage scfMsg = m_ObjConfHelp.StrmServ.ObjCClinestreamer_PortA.GetMessageFromTotallist(scfIndex);
                    if (scfMsg != null)
                    {
                        rtPDTestResult1.MapPacketDetails(scfMsg);
                        // The first AMS element counts only when it is a Source_Capabilities sent
                        // by the UUT. A tester message or any other type gives a CriticalFail on
                        // the mode result.
                        if ((scfMsg.msgType == MsgType.PD_Message_Source_Capabilities) && (!scfMsg.IsTesterMsg))
                        {
                            ValidateMsgSeq validMsgSeq = new ValidateMsgSeq(MsgType.PD_Message_Source_Capabilities, false, 0, SOP_TYPE.SOP, 0, MsgTypeSec.src_cap_12);
                            // Searches pdMsgCollec from the AMS global start for a
                            // Source_Capabilities. When none is found, the timer check falls back
                            // to the AMS's own first message.
                            PDMessage firstSourceCap = m_ObjPD2Helper.GetPDMsgFromList(pdMsgCollec, validMsgSeq, amsWithSeqSucess.GlobalStIndex, true, 0);

                            if (firstSourceCap != null)
                            {
                                m_ObjPD2Helper.ValidatetFirstSourceCapTimer(firstSourceCap, rtPDTestResult1);
                            }
                            else
                            {
                                //first Source cap
                                m_ObjPD2Helper.ValidatetFirstSourceCapTimer(scfMsg, rtPDTestResult1);
                            }

                            //Validating the Request message Pkt sequence
                            int requestMsgIndex = amsWithSeqSucess.ExpAMS.AmsElement[1].ObtainedPDMsgIndex;
                            PDMessage reqMsg = m_ObjConfHelp.StrmServ.ObjCClinestreamer_PortA.GetMessageFromTotallist(requestMsgIndex);

                            if (reqMsg != null)
                            {
                                // If element 1 is not a tester Request, rtPDTestResult stays as
                                // constructed and no response check runs.
                                if (reqMsg.msgType == MsgType.PD_Message_Request && reqMsg.IsTesterMsg)
                                {
                                    ValidateAssertionTwo(pdMsgCollec, rtPDTestResult, requestMsgIndex);
                                }
                            }
                            else
                            {
                                rtPDTestResult.UpdateTestResult(TestResult.Fail);
                                rtPDTestResult.UpdateTestDesc($"{OriginType.Partner.DeclaredName()} did not send Request message.");
                            }
                        }
                        else
                        {
                            // Failures of the AMS shape go to the mode-level result, not to the
                            // two sub-results.
                            revTestCaseResult.UpdateTestDesc($"{OriginType.UUT.DeclaredName()} sent incorrect message.");
                            revTestCaseResult.UpdateTestResult(TestResult.CriticalFail);
                        }
                    }
                    else
                    {
                        revTestCaseResult.UpdateTestDesc($"{OriginType.UUT.DeclaredName()} is not initiated Source_Cap message.Please check UUT");
                        revTestCaseResult.UpdateTestResult(TestResult.CriticalFail);
                    }
                }
                else //Non compliance
                {
                    // A missing handshake-success AMS is a Fail, not a CriticalFail as in the two
                    // branches above.
                    revTestCaseResult.UpdateTestDesc($"{OriginType.UUT.DeclaredName()} is not initiated PDC message.Please check UUT");
                    revTestCaseResult.UpdateTestResult(TestResult.Fail);
                }
                AddTestResult(revTestCaseResult, rtPDTestResult1);
                AddTestResult(revTestCaseResult, rtPDTestResult);


            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
        }

        /// <summary>
        /// This overload is the one used for each firmware mode. It needs a
        /// Pd_Request_Collision_Avoidance AMS for check id 1 before anything is validated. It can
        /// move to a later AMS of the same name, and when the Request element is absent it times
        /// the gap to the UUT's next Source_Capabilities.
        /// </summary>
        private void ValidateRequestMessage(CurrentIterationDetails objCurentIterationDetail, PDTestResult revTestCaseResult)
        {
            try
            {
                int sAms = objCurentIterationDetail.iStAmsList;
                int eAms = objCurentIterationDetail.iSPAmsList;

                PDTestResult rtPDTestResult1 = new PDTestResult("tFirstSourceCap timer check", "TEST.PD.PROT.SRC.3#1");
                PDTestResult rtPDTestResult = new PDTestResult("Request message response check", "TEST.PD.PROT.SRC.3#2");
                int amsId = 1;

                int currentPowerattempt = 0;
                int txStatus = 0;

                // FindAMSForCheckID receives the mode result as well, so it can record findings
                // there. A null return skips every check, and the two sub-results are still added
                // as constructed.
                AtomicMessageSequence req_cap_chk = m_ObjPD2Helper.FindAMSForCheckID(revTestCaseResult, amsId, objCurentIterationDetail, out currentPowerattempt, out txStatus, AMSName.Pd_Request_Collision_Avoidance);
                if (req_cap_chk != null)
                {
                    GetDesiredAMS_Param validAMSParamObj = new GetDesiredAMS_Param(sAms, eAms);
                    AtomicMessageSequence amsWithSeqSucess = m_ObjPD2Helper.GetDesiredAMS(validAMSParamObj, false, 0, AMSStatus.HANDSHAKE_SUCCESS, false, true, AMSStatus_Secondary.HANDSHAKE_SUCCESS);
                    ValidateMsgSeq validMsgSeqXt = new ValidateMsgSeq(MsgType.PD_Message_HardReset, false, 0, SOP_TYPE.SOP, 0, MsgTypeSec.src_cap_12);
                    // Looks for a HardReset after the handshake-success AMS start in this mode's
                    // messages. With no such AMS, remote is null.
                    PDMessage remote = amsWithSeqSucess != null ? m_ObjPD2Helper.GetPDMsgFromList(objCurentIterationDetail.msgList, validMsgSeqXt, amsWithSeqSucess.GlobalStIndex, false, 0) : null;

                    if (amsWithSeqSucess != null)
                    {
                        //Validating indi-vidual packets

                        if (amsWithSeqSucess.AMSCompletionStatus != AMSStatus.HANDSHAKE_SUCCESS && remote == null)
                        {
                            //## Check for Inconsistent message sequence logic

                            PDMessage Connecion_reset_message = m_ObjConfHelp.StrmServ.ObjCClinestreamer_PortA.TotalmsgList.Find(x => ((x.msgType == MsgType.PD_Ctrl_Message_Response) &&
                            (x.IsTesterMsg == true) && (x.fsmState_Present == MsgTypeSec.fwBlk_ctMsgPass_dates) && (x.fsmState_Previous == MsgTypeSec.blk_dt_address)));

                            // List.Find scans the whole port A capture, not just this mode's
                            // range, and returns the first message that has the given type, tester
                            // origin and FSM states.
                            if (Connecion_reset_message != null)
                            {
                                // When such a message exists, the next AMS with the same name
                                // after this one's global start replaces it. If there is none, the
                                // original AMS is kept.
                                AtomicMessageSequence validAms = m_ObjConfHelp.StrmServ.GetAMSList_PortA.GetNextAvailableAms(amsWithSeqSucess.m_AMSName, amsWithSeqSucess.GlobalStIndex);
                                if (validAms != null)
                                    amsWithSeqSucess = validAms;
                            }
                        }
                        int scfIndex = amsWithSeqSucess.ExpAMS.AmsElement[0].ObtainedPDMsgIndex;
                        PDMessage scfMsg = m_ObjConfHelp.StrmServ.ObjCClinestreamer_PortA.GetMessageFromTotallist(scfIndex);
                        if (scfMsg != null)
                        {
                            rtPDTestResult1.MapPacketDetails(scfMsg);
                            if ((scfMsg.msgType == MsgType.PD_Message_Source_Capabilities) && (!scfMsg.IsTesterMsg))
                            {
                                ValidateMsgSeq validMsgSeq = new ValidateMsgSeq(MsgType.PD_Message_Source_Capabilities, false, 0, SOP_TYPE.SOP, 0, MsgTypeSec.src_cap_12);
                                // Same fallback as the list overload: the timer check uses the
                                // first Source_Capabilities found from the AMS start, or the AMS's
                                // first message.
                                PDMessage firstSourceCap = m_ObjPD2Helper.GetPDMsgFromList(objCurentIterationDetail.msgList, validMsgSeq, amsWithSeqSucess.GlobalStIndex, true, 0);

                                if (firstSourceCap != null)
                                {
                                    m_ObjPD2Helper.ValidatetFirstSourceCapTimer(firstSourceCap, rtPDTestResult1);
                                }
                                else
                                {
                                    //first Source cap
                                    m_ObjPD2Helper.ValidatetFirstSourceCapTimer(scfMsg, rtPDTestResult1);
                                }

                                //Validating the Request message Pkt sequence
                                int requestMsgIndex = amsWithSeqSucess.ExpAMS.AmsElement[1].ObtainedPDMsgIndex;
                                PDMessage reqMsg = m_ObjConfHelp.StrmServ.ObjCClinestreamer_PortA.GetMessageFromTotallist(requestMsgIndex);

                                if (reqMsg != null)
                                {
                                    if (reqMsg.msgType == MsgType.PD_Message_Request && reqMsg.IsTesterMsg)
                                    {
                                        // Searches for the response within this mode's message
                                        // list, not the whole capture.
                                        ValidateAssertionTwo(objCurentIterationDetail, rtPDTestResult, requestMsgIndex);
                                    }
                                }
                                else
                                {
                                    // With no Request in element 1, the next AMS after this one's
                                    // global start is taken. Its first element is expected to be
                                    // the next Source_Capabilities.
                                    AtomicMessageSequence newams = m_ObjConfHelp.StrmServ.GetAMSList_PortA.GetNextAMS(amsWithSeqSucess.GlobalStIndex, 00);


                                    // When there is no next AMS, the index is -1 and srcCapMsg is
                                    // null, which leads to the Fail branch below.
                                    int SrcCapMsgIndex = newams?.ExpAMS.AmsElement[0].ObtainedPDMsgIndex ?? -1;// always SRC_CAP will be first message
                                    PDMessage srcCapMsg = newams != null ? m_ObjConfHelp.StrmServ.ObjCClinestreamer_PortA.GetMessageFromTotallist(SrcCapMsgIndex) : null;

                                    // The stop time of the GoodCRC that followed this AMS's
                                    // Source_Capabilities is the starting point for the gap.
                                    int index = amsWithSeqSucess.ExpAMS.AmsElement[0].GoodCRCInd;
                                    PDMessage forStVal = m_ObjConfHelp.StrmServ.ObjCClinestreamer_PortA.GetMessageFromTotallist(index);
                                    if (srcCapMsg != null)
                                    {
                                        // The gap is the next Source_Capabilities start minus the
                                        // GoodCRC stop, rounded to five decimals. For example,
                                        // 0.01520 - 0.00010 gives 0.0151. Against a limit constant
                                        // of 15 (0.015 after scaling), the gap is not less than
                                        // the limit, so the Fail branch is taken.
                                        double value = Math.Round(srcCapMsg.dStartTime - forStVal.dStopTime, 5);
                                        var time = SnkCtsReqTime(revTestCaseResult.TestName);
                                        // A gap shorter than the limit is a CriticalFail. A gap at
                                        // or above the limit is reported as a Fail for a missing
                                        // Request.
                                        if (value < time)
                                        {
                                            rtPDTestResult.UpdateTestResult(TestResult.CriticalFail);
                                            rtPDTestResult.UpdateTestDesc($"{OriginType.UUT.DeclaredName()} is not waiting for tCtsSnkRequest");



                                            // Two ignore entries are added for this AMS index: one
                                            // to skip the message start-time check and one to skip
                                            // the dData check. Other validation that reads
                                            // IgnoreList sees them.
                                            ComValIgnMod IgnMsgStTime = new ComValIgnMod(amsWithSeqSucess.AmsIndex, true, CommonValTypeEn.Ignore_Msg_ST_Time, false, null, false, AMSName.Pd_Request_Collision_Avoidance, MsgType.PD_Collision_AVoidance, VDM_CMD.PD_Rev2_Send_UFP_Src_Cap_Ext, VDM_CMD_Type.RES_ACK);

                                            m_ObjPD2Helper.IgnoreList.Add(IgnMsgStTime);
                                            ComValIgnMod IgnMsgdata = new ComValIgnMod(amsWithSeqSucess.AmsIndex, true, CommonValTypeEn.dData, false, null, false, AMSName.Pd_Request_Collision_Avoidance, MsgType.PD_Collision_AVoidance, VDM_CMD.PD_Rev2_Send_UFP_Src_Cap_Ext, VDM_CMD_Type.RES_ACK);

                                            m_ObjPD2Helper.IgnoreList.Add(IgnMsgdata);

                                        }
                                        else
                                        {
                                            rtPDTestResult.UpdateTestResult(TestResult.Fail);
                                            rtPDTestResult.UpdateTestDesc($"{OriginType.Partner.DeclaredName()} did not send Request message.");

                                        }
                                    }
                                    else
                                    {
                                        // No following Source_Capabilities could be found, so the
                                        // missing Request is reported as a Fail.
                                        rtPDTestResult.UpdateTestResult(TestResult.Fail);
                                        rtPDTestResult.UpdateTestDesc($"{OriginType.Partner.DeclaredName()} did not send Request message.");
                                    }
                                }
                            }
                            else
                            {
                                revTestCaseResult.UpdateTestDesc($"{OriginType.UUT.DeclaredName()} sent incorrect message.");
                                revTestCaseResult.UpdateTestResult(TestResult.CriticalFail);
                            }
                        }
                        else
                        {
                            revTestCaseResult.UpdateTestDesc($"{OriginType.UUT.DeclaredName()} is not initiated Source_Cap message.Please check UUT");
                            revTestCaseResult.UpdateTestResult(TestResult.CriticalFail);
                        }
                    }
                    else //Non compliance
                    {
                        revTestCaseResult.UpdateTestDesc($"{OriginType.UUT.DeclaredName()} is not initiated PDC message.Please check UUT");
                        revTestCaseResult.UpdateTestResult(TestResult.Fail);
                    }
                }
                // Reached even when FindAMSForCheckID returned null, so both sub-results are
                // always attached unless an exception was thrown first.
                AddTestResult(revTestCaseResult, rtPDTestResult1);
                AddTestResult(revTestCaseResult, rtPDTestResult);


            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
        }

        /// <summary>
        /// Validates the UUT response to the Request message.
        /// </summary>
        /// <param name="pdMsgCollec"></param>
        /// <param name="valTestResult"></param>
        /// <param name="reqIndex"></param>
        private void ValidateAssertionTwo(List<PDMessage> pdMsgCollec, PDTestResult valTestResult, int reqIndex)
        {
            // The response search starts one message after the Request. Accept, Reject or GoToMin
            // from the UUT passes; a UUT HardReset is a CriticalFail; anything else, or nothing,
            // is a CriticalFail. This overload has no try/catch, so exceptions reach the caller's
            // handler.
            ValidateMsgSeq validateMsgSeq = new ValidateMsgSeq(MsgType.PD_Message_Request, true, 0, SOP_TYPE.SOP, 0, MsgTypeSec.src_cap_12);
            PDMessage reqResponse = m_ObjPD2Helper.GetPDMsgResponseFromList(pdMsgCollec, reqIndex + 1, validateMsgSeq, out int respIndex, true, true, false);

            if (reqResponse != null)
            {
                if ((reqResponse.msgType == MsgType.PD_Message_Accept || reqResponse.msgType == MsgType.PD_Message_Reject || reqResponse.msgType == MsgType.PD_Message_GoToMin) && (!reqResponse.IsTesterMsg))
                {
                    valTestResult.MapPacketDetails(reqResponse);

                    valTestResult.UpdateTestResult(TestResult.Pass);
                    valTestResult.UpdateTestDesc($"{OriginType.UUT.DeclaredName()} respond {reqResponse.msgType.DeclaredName()} to Request message");
                }
                else if (reqResponse.msgType == MsgType.PD_Message_HardReset && (!reqResponse.IsTesterMsg))
                {
                    valTestResult.UpdateTestDesc($"{OriginType.UUT.DeclaredName()} respond Hard_Reset to Request message.");
                    valTestResult.UpdateTestResult(TestResult.CriticalFail);


                }
                else
                {

                    valTestResult.UpdateTestResult(TestResult.CriticalFail);
                    valTestResult.UpdateTestDesc($"{OriginType.UUT.DeclaredName()} not respond to Request message.");
                }
            }
            else
            {
                valTestResult.UpdateTestResult(TestResult.CriticalFail);
                valTestResult.UpdateTestDesc($"{OriginType.UUT.DeclaredName()} not respond to Request message.");
            }
        }

        /// <summary>
        /// Same decision rules as the list overload, but it searches the iteration's message list,
        /// names the unexpected message type in its text, and logs its own exceptions.
        /// </summary>
        private void ValidateAssertionTwo(CurrentIterationDetails objCurentIterationDetail, PDTestResult valTestResult, int reqIndex)
        {
            try
            {
                ValidateMsgSeq validateMsgSeq = new ValidateMsgSeq(MsgType.PD_Message_Request, true, 0, SOP_TYPE.SOP, 0, MsgTypeSec.src_cap_12);
                // respIndex is returned by the helper but not read here. Only the message type and
                // origin decide the result.
                PDMessage reqResponse = m_ObjPD2Helper.GetPDMsgResponseFromList(objCurentIterationDetail.msgList, reqIndex + 1, validateMsgSeq, out int respIndex, true, true, false);

                if (reqResponse != null)
                {
                    if ((reqResponse.msgType == MsgType.PD_Message_Accept || reqResponse.msgType == MsgType.PD_Message_Reject || reqResponse.msgType == MsgType.PD_Message_GoToMin) && (!reqResponse.IsTesterMsg))
                    {
                        valTestResult.MapPacketDetails(reqResponse);

                        valTestResult.UpdateTestResult(TestResult.Pass);
                        valTestResult.UpdateTestDesc($"{OriginType.UUT.DeclaredName()} respond {reqResponse.msgType.DeclaredName()} to Request message");
                    }
                    else if (reqResponse.msgType == MsgType.PD_Message_HardReset && (!reqResponse.IsTesterMsg))
                    {
                        valTestResult.UpdateTestDesc($"{OriginType.UUT.DeclaredName()} respond Hard_Reset to Request message.");
                        valTestResult.UpdateTestResult(TestResult.CriticalFail);


                    }
                    else
                    {
                        valTestResult.UpdateTestResult(TestResult.CriticalFail);
                        valTestResult.UpdateTestDesc($"{OriginType.UUT.DeclaredName()} respond {reqResponse.msgType.DeclaredName()} to Request message.");
                    }
                }
                else
                {
                    valTestResult.UpdateTestResult(TestResult.CriticalFail);
                    valTestResult.UpdateTestDesc($"{OriginType.UUT.DeclaredName()} not respond to Request message.");
                }
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
        }

        //Add Test Results
        private void AddTestResult(TestCaseHelper.PDTestResult baseTestResult, TestCaseHelper.PDTestResult valTestResult)
        {
            try
            {
                // A null parent does nothing. A child marked Ignore is dropped, and any other
                // non-null child is added.
                if (baseTestResult != null)
                {
                    if (valTestResult != null && !(valTestResult.TestResult == TestResult.Ignore))
                        baseTestResult.AddTest(valTestResult);
                }
            }
            catch (Exception ex)
            {
                // Exceptions here are written to the host debug logger with the method name
                // prefix, not through PDValidationHelper.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.DEBUG_MSG, "AddTestResult()" + ex, DebLogIdentifier.TEST_CASE_LOG);
            }
        }

        /// <summary>
        /// Only an exact match with the PD_REV2 declared name selects the PD2 constant. Any other
        /// string, including null, selects PD3. The constant is divided by 1000.0, so a constant of
        /// 15 becomes 0.015 for comparison with the rounded gap.
        /// </summary>
        private double SnkCtsReqTime(string rev)
        {
            double value = 0;
            try
            {
                if (rev == PDM_TestConditions.PD_REV2.DeclaredName())//1.4 spec
                {
                    value = (PDSpecLimits.tCtsSnkRequest_Max_PD2 / 1000.0);

                }
                else//2.3 spec
                {
                    value = (PDSpecLimits.tCtsSnkRequest_Max_PD3 / 1000.0);
                }
            }
            catch (System.Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
            // Returns 0 when an exception was logged. A gap is then never less than the limit
            // unless it is negative, so the caller takes the Fail branch.
            return value;
        }
    }
}
