/*
 * Runs a USB PD sink test that checks how the controller handles a PPS Request and the Wait and
 * retry sequence that follows. Configure either defers to the base class when the
 * firmware-implementation flag is set, or first builds a transmit message group sent after PDC and
 * sets tester validation fields. Validate does its checks only in firmware mode: for each
 * supported PD mode entry it locates AMS and message indexes, runs tester prechecks, rebuilds five
 * assertion results, and then either validates the PPS Request and the Wait timing or handles the
 * case where no PPS Request AMS exists. The five assertion fields and OpCurrent are shared state
 * that the helper methods fill. InitializeAssertion must run before the helpers read them, and the
 * Wait checks run in a fixed order, As3 then As4 then As5, passing one Wait message along the
 * chain.
 */
using AppFrameWork;
using NorveVo;
using NorveVo.AMS_validation;
using BeltaRex;
using SelvaDex;
using Microsoft.AspNetCore.Http.Features;
using System;
using System.Collections.Generic;
using System.Linq;
using static NorveVo.AMS_validation.AtomicMessageSequence;
using TestCaseHelper;

namespace USB_PDModule.USBPD_Rev2.Protocol_tests
{
    /// <summary >
    /// Creates TEST_PD_PROT_SNK3.5_PPS_Normal_Operation test case and performs Configure and Validate functions to do test validation. Configure is overridden to configure TestCase specific Tester and Controller fields
    /// </summary>
    internal class TEST_PD_PROT_SNK3_5_Sink_PPS_Normal_Operation : USBPD_2_TestCase
    {
        /// <summary>
        /// Used to set supported PD version
        /// </summary>
        public override SupportedPDMode m_SupportedPDVersion { get; set; }

        /// <summary>
        /// The five assertion results stay null until InitializeAssertion creates them, and each
        /// mode iteration creates them again. The loop dereferences As2 to As5 unconditionally once
        /// an AMS is found, so InitializeAssertion must run before that point.
        /// </summary>
        TestCaseHelper.PDTestResult objTestResult_As1 = null;
        TestCaseHelper.PDTestResult objTestResult_As2 = null;
        TestCaseHelper.PDTestResult objTestResult_As3 = null;
        TestCaseHelper.PDTestResult objTestResult_As4 = null;
        TestCaseHelper.PDTestResult objTestResult_As5 = null;

        /// <summary>
        /// ValidateRequestFields returns this value and only ever sets it to true (when the
        /// request's output voltage is 0), so once set it stays true for all later mode iterations.
        /// </summary>
        public bool OpCurrent = false;
        public bool Reject = false;
        /// <summary>
        /// assigns  member fields with initial Tester and Contoller configuration
        /// </summary>
        /// <param name="objtstCaseDetails"></param>
        /// <param name="tstrUtil"></param>
        /// <param name="valHelper"></param>
        public TEST_PD_PROT_SNK3_5_Sink_PPS_Normal_Operation(TestCaseHelper.TestCaseDetails objtstCaseDetails, USBPDConfigHelper tstrUtil, PDValidationHelper valHelper)
            : base(objtstCaseDetails, tstrUtil, valHelper)
        {
            // IsFWImple is read once here and picks the branch that both Configure and Validate
            // take.
            m_SupportedPDVersion = SupportedPDMode.SPDMode2;
            IsFWImple = AppFrameWork.FWAppObj.FWHost.PDMCurrentTestFWImpl;
        }
        /// <summary>
        /// Used to update Tester and Controller specific to test case
        /// </summary>
        /// <returns></returns>
        public override bool Configure()
        {
            // Starts false so that an exception in either branch makes Configure return false.
            bool bRetVal = false;
            try
            {
                // In firmware mode the result is true no matter what base.Configure returns.
                if (IsFWImple)
                {
                    bRetVal = true;
                    base.Configure();
                }
                else
                {
                    // The non-firmware path must build the after-PDC group and push the tester
                    // fields before base.Configure, whose result is returned.
                    m_ObjConfHelp.m_iDualRolePower = 1;
                    ConstructAfterPDCMessageGroup();
                    TesterFields_Validation testerValFields = new TesterFields_Validation(0, 1, 0);

                    m_ObjPD2Helper.UpdateTesterField_BU_Validation(testerValFields);

                    bRetVal = base.Configure();
                }
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
            return bRetVal;
        }
        /// <summary>
        /// Used to add any messages after PDC message
        /// </summary>
        /// <returns></returns>
        public override bool ConstructAfterPDCMessageGroup()
        {
            // Builds a transmit group of three SOP messages: a Get_Sink_Cap header, then two
            // payloads taken from the controller's PDC data buffer. Tester communication is
            // switched off while the group is built and switched back on at the end.
            FwMsgGrp afterPdcMsgGrp = new FwMsgGrp();
            afterPdcMsgGrp.cfgType = FwMsgCfgType.Tx;
            m_ObjConfHelp.m_objPDCtrl.IsTesterCommEn = false;
            BeltaRex.FwMsgCfg msgConfig = new FwMsgCfg(true, true, SOP_TYPE.SOP_0, false);
            msgConfig.UpdateHeader(MsgType.Get_Sink_Cap, 2, 0, false);
            afterPdcMsgGrp.msgList.Add(msgConfig);
            BeltaRex.FwMsgCfg msgConfig2 = new BeltaRex.FwMsgCfg(false, false, SOP_TYPE.SOP_0, true);
            // The buffer is read right after each controller call, so each AddRange must follow
            // its own call. Swapping them would put the wrong buffer contents into the message.
            m_ObjConfHelp.m_objPDCtrl.InsertAssertionMessageListTimestamp(1, 1);
            msgConfig2.MsgHdrPld.AddRange(m_ObjConfHelp.m_objPDCtrl.m_databuffer_PDC);
            afterPdcMsgGrp.msgList.Add(msgConfig2);
            BeltaRex.FwMsgCfg msgConfig3 = new BeltaRex.FwMsgCfg(false, false, SOP_TYPE.SOP_0, true);
            m_ObjConfHelp.m_objPDCtrl.SetControllerConfiguration(ControllerConfigEnum.SNKMaintainPwr);
            msgConfig3.MsgHdrPld.AddRange(m_ObjConfHelp.m_objPDCtrl.m_databuffer_PDC);
            // Only the third message gets a TxTimer value.
            msgConfig3.TxTimer = 15000;
            afterPdcMsgGrp.msgList.Add(msgConfig3);
            // Stores the group on the config helper, where the base configuration picks it up as
            // the messages sent after PDC.
            m_ObjConfHelp.MessageGroup_AfterPDC = afterPdcMsgGrp;
            m_ObjConfHelp.m_objPDCtrl.IsTesterCommEn = true;
            return true;
        }
        /// <summary>
        /// Used to perform validation  for various condition specified in the assertion . A_CheckName_CheckASID method are used to do validation and  their return value will be assigned to be returned
        /// </summary>
        /// <returns></returns>
        public override PDTestResult Validate()
        {
            // The base result is ignored; this method builds its own top-level result.
            base.Validate();
            PDTestResult testMainCheck = new PDTestResult("Sink PPS Normal Operation", "");
            // When the helper reports the PC/CP assertion condition, the result is returned before
            // any PPS checks are added.
            if (m_ObjPD2Helper.Check_PC_CP_Assertion(testMainCheck)) return testMainCheck;

            try
            {
                // Sub-tests are added only in firmware mode; in the other mode the main result
                // returns without them.
                if (IsFWImple)
                {
                    ValidationChanges_FirmwareConfig(testMainCheck);
                }
                else
                {
                }
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }

            return testMainCheck;
        }
        /// <summary>
        /// Used to perform validation for firmware configration
        /// </summary>
        /// <param name="testMainCheck"></param>
        private void ValidationChanges_FirmwareConfig(PDTestResult testMainCheck)
        {
            try
            {
                // The port A AMS list is read once and shared by every mode iteration.
                var List_AMS_PortA = m_ObjConfHelp.StrmServ.GetAMSList_PortA;

                // The dictionary is turned into a list because the index helpers below take the
                // position i, not the dictionary key.
                List<KeyValuePair<int, PDModeDetails>> keyValuePairs = m_ObjPD2Helper.m_SupportedPDModes_Details.DictPDModeIndex.ToList<KeyValuePair<int, PDModeDetails>>();

                // One result object collects the sub-tests of every mode. Its TestName is
                // overwritten each pass, so it ends up with the last mode's name, and it is added
                // to the main result once, after the loop.
                PDTestResult testCheck = new PDTestResult("", "");
                int Index = 0;
                int indexMaxPwr = 0;
                PD_Spec_Revision rev = PD_Spec_Revision.PD_SPEC_REV_3;
                for (int i = 0; i < keyValuePairs.Count; i++)
                {
                    // Index and indexMaxPwr are reset to -1 before the helper fills them through
                    // out parameters.
                    Index = -1; rev = keyValuePairs[i].Value.rev; indexMaxPwr = -1;
                    m_ObjPD2Helper.m_SupportedPDModes_Details.GetAMSStSpInd(i, out Index, out indexMaxPwr, List_AMS_PortA);

                    List<PDMessage> msgList = m_ObjConfHelp.StrmServ.ObjCClinestreamer_PortA.TotalmsgList;
                    int ss_st = 0, ss_sp = 0;
                    // ss_st and ss_sp receive this mode's start and stop packet indexes within the
                    // full message list.
                    m_ObjPD2Helper.m_SupportedPDModes_Details.GetAssertionPacketStSpInd(i, out ss_st, out ss_sp, msgList);

                    CurrentIterationDetails currentIterationDetails = new CurrentIterationDetails(msgList, ss_st, ss_sp, List_AMS_PortA, Index, indexMaxPwr);

                    testCheck.TestName = keyValuePairs[i].Value.TestConditionName;
                    PDMessage testerpstPDO43Msg = null, srcRspMsg = null;
                    // The prechecks can hand back, through ref, the tester's message and the
                    // source response message; both start null and stay null if nothing is found.
                    bool preChecksPassed = m_ObjPD2Helper.TesterPreChecks(currentIterationDetails, testCheck, keyValuePairs[i].Value.BuProc, ref testerpstPDO43Msg, ref srcRspMsg);

                    // Runs even when the prechecks fail, so each mode starts with fresh result
                    // objects. The earlier ones are already attached to testCheck and are not
                    // overwritten.
                    InitializeAssertion();

                    if (preChecksPassed)
                    {
                        int PowerIndex = 1;

                        int amsPstPDOInd, amsAmsInd;
                        // Returns null when no programmable-request-sink AMS is found for this
                        // iteration; that case goes to the else branch.
                        AtomicMessageSequence AMSRequest = m_ObjPD2Helper.FindAMSForCheckID(testMainCheck, PowerIndex, currentIterationDetails, out amsPstPDOInd, out amsAmsInd, AMSName.AMSProgrammableRequestSink);

                        if (AMSRequest != null)
                        {
                            // ValidateRequestFields uses srcRspMsg.ActualGlobalIndex directly as a
                            // position in msgList, so it relies on global indexes matching list
                            // positions. As1 receives the timing result and As2 the field checks.
                            OpCurrent = ValidateRequestFields(currentIterationDetails, OpCurrent, srcRspMsg.ActualGlobalIndex, AMSRequest, objTestResult_As1, objTestResult_As2);

                            ValidateWaitMessageSequence(AMSRequest, currentIterationDetails);

                            // As1 is always reported. The others are reported only when a step
                            // moved them off NotTested, so assertions that no step reached stay
                            // out of the report.
                            testCheck.AddTest(objTestResult_As1);
                            if(objTestResult_As2.TestResult != AppFrameWork.TestResult.NotTested) { testCheck.AddTest(objTestResult_As2); }
                            if (objTestResult_As3.TestResult != AppFrameWork.TestResult.NotTested) { testCheck.AddTest(objTestResult_As3); }
                            if (objTestResult_As4.TestResult != AppFrameWork.TestResult.NotTested) { testCheck.AddTest(objTestResult_As4); }
                            if (objTestResult_As5.TestResult != AppFrameWork.TestResult.NotTested) { testCheck.AddTest(objTestResult_As5); }
                        }
                        else
                        {
                            // Without a PPS Request AMS, a verdict is given only when the
                            // tester-side message from the prechecks is a Request.
                            if (testerpstPDO43Msg != null && testerpstPDO43Msg.msgType == MsgType.Request)
                            {
                                int index = -1;
                                if (testerpstPDO43Msg.PdoList != null && testerpstPDO43Msg.PdoList.Count > 0)
                                {
                                    // Object positions are 1-based. For example, position 4
                                    // selects srcRspMsg.PdoList[3], which the bounds check below
                                    // allows only when that list has at least 4 entries.
                                    index = (int)testerpstPDO43Msg.PdoList[0].GetPDOElement(PDOEnum.ObjPosition, "").ParamValue;
                                }

                                PDOElement sIndPdoElement = new PDOElement();
                                // If the position is missing or out of range, sIndPdoElement
                                // remains a freshly constructed element.
                                if (srcRspMsg != null && srcRspMsg.PdoList != null && index > 0 && srcRspMsg.PdoList.Count >= index)
                                {
                                    sIndPdoElement = srcRspMsg.PdoList[index - 1].GetPDOElement(PDOEnum.SrcPDODataID, "");
                                }

                                PowerSupplyType powerSupplyType = sIndPdoElement.ParamValue.GetSupplyType();

                                // A non-PPS selected PDO explains why there is no PPS Request, so
                                // As1 passes; a PPS PDO without the AMS fails.
                                if (powerSupplyType != PowerSupplyType.PPS)
                                {
                                    objTestResult_As1.UpdateTestResult(TestResult.Pass);
                                    objTestResult_As1.UpdateTestDesc(string.Format("PPSRequest message not found after PDC"));
                                    testCheck.AddTest(objTestResult_As1);
                                }
                                else
                                {
                                    objTestResult_As1.UpdateTestResult(TestResult.Fail);
                                    objTestResult_As1.UpdateTestDesc(string.Format("PPSRequest message not found after PDC"));
                                    testCheck.AddTest(objTestResult_As1);
                                }
                            }
                        }


                    }
                }
                // Added once, after all modes, carrying every iteration's sub-tests.
                testMainCheck.AddTest(testCheck);
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
        }
        /// <summary>
        /// Used to validated Request fields wrt criteria given in iCAT
        /// </summary>
        /// <param name="objCurrentIterationDetail"></param>
        /// <param name="OpCurrent"></param>
        /// <param name="stindout"></param>
        /// <param name="amsSeq"></param>
        /// <param name="requestTiming_Check"></param>
        /// <param name="request_FieldCheck"></param>
        /// <returns></returns>
        private bool ValidateRequestFields(CurrentIterationDetails objCurrentIterationDetail, bool OpCurrent, int stindout, AtomicMessageSequence amsSeq, PDTestResult requestTiming_Check, PDTestResult request_FieldCheck)
        {
            try
            {
                // stindout is used as a list index. An out-of-range value throws, gets logged by
                // the catch, and the method returns OpCurrent unchanged.
                PDMessage ctrlRequestmsg = objCurrentIterationDetail.msgList[stindout];
                PDMessage ctrlGoodCRCmsg = null;
                if (ctrlRequestmsg != null)
                {
                    // The tester request is the message at the obtained index of the AMS's first
                    // expected element.
                    PDMessage testerRequestmsg = objCurrentIterationDetail.msgList[amsSeq.ExpAMS.AmsElement[0].ObtainedPDMsgIndex];
                    if (testerRequestmsg != null)
                    {
                        // Searches back from the tester request's global index for a Request,
                        // which marks where the GoodCRC reply has to be looked for.
                        ValidateMsgSeq validateSinkGoodCRCResponse = new ValidateMsgSeq(MsgType.Request, false, 0, 0, testerRequestmsg.ActualGlobalIndex);
                        //Which message is the first mesage where we have to look for goodcrc response
                        PDMessage testerPreviousGoodCRCmsg = ObjValHelp.GetPrevPDmsgFromList(objCurrentIterationDetail.msgList, validateSinkGoodCRCResponse);

                        string strLog = $"{OriginType.Tester.DeclaredName()} failed to send the PPS {MsgType.Request.DeclaredName()} message.";
                        // Timing can be checked only when that earlier message is a Request with
                        // IsTesterMsg false. Otherwise As1 fails with strLog.
                        if (testerPreviousGoodCRCmsg != null && testerPreviousGoodCRCmsg.msgType == MsgType.Request && testerPreviousGoodCRCmsg.IsTesterMsg == false)
                        {
                            int isVrfy; bool bOver;
                            ctrlGoodCRCmsg = PDStateMachine.VerifyGoodCRCresponse(objCurrentIterationDetail.msgList, testerPreviousGoodCRCmsg.msgType, testerPreviousGoodCRCmsg.ActualGlobalIndex, testerPreviousGoodCRCmsg.IsTesterMsg, out isVrfy, out bOver);

                            if (ctrlGoodCRCmsg != null && ctrlGoodCRCmsg.msgType == MsgType.GoodCRC && ctrlGoodCRCmsg.IsTesterMsg)
                            {
                                // Math.Abs makes the order of the two timestamps irrelevant. For
                                // example, a GoodCRC that stops at 2.000 s and a request that
                                // starts at 2.150 s give 0.150 s, which passes only if it is below
                                // tPPSRequest.
                                var diff = Math.Abs(testerRequestmsg.dStartTime - ctrlGoodCRCmsg.dStopTime);
                                if (diff < PDSpecLimits.tPPSRequest)
                                    requestTiming_Check.UpdateTestResult(TestResult.Pass);
                                else
                                    requestTiming_Check.UpdateTestResult(TestResult.Fail);

                                requestTiming_Check.UpdateTestDesc($"tPPSRequest max time is: {PDSpecLimits.tPPSRequest}s. Obtained time difference is {diff.RoundUp(3)}s");
                            }
                            else
                            {
                                requestTiming_Check.UpdateTestResult(TestResult.Incomplete);
                                // testerPreviousGoodCRCmsg is non-null here because the enclosing
                                // condition checked it.
                                requestTiming_Check.UpdateTestDesc($"{OriginType.Controller.DeclaredName()} failed to send the {MsgType.GoodCRC.DeclaredName()} message at protocol index #{testerPreviousGoodCRCmsg.ActualGlobalIndex}");
                            }
                        }
                        else
                        {
                            requestTiming_Check.UpdateTestResult(TestResult.Fail);
                            requestTiming_Check.UpdateTestDesc(strLog);
                        }

                        int objPosInd = -1;
                        PDOElement pdOElement = null;
                        // The tester request's object position picks which PDO of ctrlRequestmsg
                        // to inspect; it stays -1 when the element is absent.
                        testerRequestmsg.PdoList.TryGetPayloadMsgElement(PDOEnum.ObjPosition, out pdOElement);
                        if (pdOElement != null)
                        {
                            objPosInd = (int)pdOElement.ParamValue;
                        }
                        PDOElement ctrlPPSpdElement = new PDOElement();
                        // Both guards keep the 1-based position inside the list: position 3 needs
                        // at least 3 PDOs and reads index 2, and -1 or 0 skip the lookup.
                        if (ctrlRequestmsg.PdoList.Count > objPosInd - 1 && objPosInd > 0)
                        {
                            ctrlPPSpdElement = ctrlRequestmsg.PdoList[objPosInd - 1].GetPDOElement(PDOEnum.SrcPDODataID, "");
                        }

                        // Field checks run only when the selected PDO's SrcPDODataID is 3, the
                        // same value GetObjectPositionFromSourceCap searches for. Any other value
                        // counts as no PPS Request and As1 passes.
                        if (ctrlPPSpdElement.ParamValue == 3)
                        {
                            if (testerRequestmsg.msgType == MsgType.Request)
                            {
                                PDOElement RDOObjectPosition = null;
                                PDOElement RDOOperatingCurrent = null;
                                PDOElement APDOOperatingCurrent = null;
                                PDOElement APDOMaxVoltage = null;
                                PDOElement APDOMinVoltage = null;
                                PDOElement RDOOutputVoltage = null;
                                // Each TryGetPayloadMsgElement leaves its out element null when
                                // the field is absent.
                                testerRequestmsg.PdoList.TryGetPayloadMsgElement(PDOEnum.ObjPosition, out RDOObjectPosition);
                                testerRequestmsg.PdoList.TryGetPayloadMsgElement(PDOEnum.OpCurrent, out RDOOperatingCurrent);
                                ctrlRequestmsg.PdoList.TryGetPayloadMsgElement(PDOEnum.PPSMaxCurrent, out APDOOperatingCurrent);
                                ctrlRequestmsg.PdoList.TryGetPayloadMsgElement(PDOEnum.PPSMaxVoltage, out APDOMaxVoltage);
                                ctrlRequestmsg.PdoList.TryGetPayloadMsgElement(PDOEnum.PPSMinVoltage, out APDOMinVoltage);
                                testerRequestmsg.PdoList.TryGetPayloadMsgElement(PDOEnum.OutVoltage, out RDOOutputVoltage);

                                PDOData testerPPSPdo = testerRequestmsg.PdoList[0];

                                PDOElement readObjectPositionBitsPdoElement = testerPPSPdo.GetPDOElement(PDOEnum.PPSPDO_DataBits, "31");
                                PDOElement readOutputVoltageBitsPdoElement = testerPPSPdo.GetPDOElement(PDOEnum.PPSPDO_DataBits, "27");
                                PDOElement readOpCurrentBitsPdoElement = testerPPSPdo.GetPDOElement(PDOEnum.PPSPDO_DataBits, "22:20");
                                PDOElement readPSSTypebitsPdoElement = testerPPSPdo.GetPDOElement(PDOEnum.PPSPDO_DataBits, "8:7");

                                var objectPositionCheck = new PDTestResult("Object Position Check", "");
                                //For software updation of sourceIndex
                                int sourceIndex = GetObjectPositionFromSourceCap(objCurrentIterationDetail);

                                // For example, if the fifth advertised PDO is the first one that
                                // qualifies, sourceIndex is 5, and the request passes only when
                                // its object position is also 5.
                                objectPositionCheck.UpdateTestResult(RDOObjectPosition.ParamValue == sourceIndex ? TestResult.Pass : TestResult.Fail);
                                objectPositionCheck.UpdateTestDesc($"Request PDO object position updated as {RDOObjectPosition.ParamValue} in Request message at protocol index {testerRequestmsg.ActualGlobalIndex}.");
                                request_FieldCheck.AddTest(objectPositionCheck);


                                // A zero output voltage in the request is the only case that sets
                                // OpCurrent, and only this local copy is changed until it is
                                // returned.
                                if (RDOOutputVoltage.ParamValue == 0)
                                {
                                    OpCurrent = true;
                                }

                            }
                            else
                            {
                                // The message at the AMS slot was not a Request, so the timing
                                // assertion is failed instead.
                                requestTiming_Check.UpdateTestResult(TestResult.Fail);
                                requestTiming_Check.UpdateTestDesc(string.Format("{0} initiated {1} message instead of Request message.", OriginType.Tester.DeclaredName(), testerRequestmsg.msgType.DeclaredName()));
                            }
                        }
                        else
                        {
                            requestTiming_Check.UpdateTestResult(TestResult.Pass);
                            requestTiming_Check.UpdateTestDesc("PPSRequest message not found after PDC");
                        }
                    }
                    else
                    {
                        // Without a tester request message there is nothing to check, and As1
                        // passes.
                        requestTiming_Check.UpdateTestResult(TestResult.Pass);
                        requestTiming_Check.UpdateTestDesc("PPSRequest message not found after PDC");
                    }
                }
                else
                {
                    // A missing controller message makes As1 Incomplete rather than Pass or Fail.
                    requestTiming_Check.UpdateTestResult(TestResult.Incomplete);
                    requestTiming_Check.UpdateTestDesc("Error in message sequence");
                }

            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
            return OpCurrent;
        }
        /// <summary>
        /// Used to construct reuquired assertions
        /// </summary>
        private void InitializeAssertion()
        {
            // Creates new result objects tagged with assertion IDs #1 to #5. Because the old
            // objects were already added to testCheck, each mode keeps its own results.
            try
            {
                objTestResult_As1 = new TestCaseHelper.PDTestResult(string.Format($"{MsgType.Request.DeclaredName()} message check"),
                   "[TEST.PD.PROT.SNK3.5#1]");
                objTestResult_As2 = new TestCaseHelper.PDTestResult(string.Format($"{MsgType.Request.DeclaredName()} data object check"),
                    "[TEST.PD.PROT.SNK3.5#2]");
                objTestResult_As3 = new TestCaseHelper.PDTestResult(string.Format($"{MsgType.Request.DeclaredName()} response check"),
                    "[TEST.PD.PROT.SNK3.5#3]");
                objTestResult_As4 = new TestCaseHelper.PDTestResult("tPPSTimeout time check",
                    "[TEST.PD.PROT.SNK3.5#4]");
                objTestResult_As5 = new TestCaseHelper.PDTestResult("tPPSRequest time check",
                   "[TEST.PD.PROT.SNK3.5#5]");
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
        }

        /// <summary>
        /// To validate wait message sequence
        /// </summary>
        /// <param name="requestAMS"></param>
        /// <param name="objCurrentIterationDetail"></param>
        private void ValidateWaitMessageSequence(AtomicMessageSequence requestAMS, CurrentIterationDetails objCurrentIterationDetail)
        {
            // The As3 search returns the Wait message. As4 may replace it with the last tester
            // Wait inside the next request AMS, and As5 then measures from whichever Wait remains.
            // If As3 finds nothing, waitMsg stays null, so As4 passes with "no request" and As5
            // fails.
            PDMessage waitMsg = null;
            try
            {
                waitMsg = Validate_tSinkRequest_As3(requestAMS, objCurrentIterationDetail);

                ValidateWaitMsgDuringTPPSTimeout_As4(objCurrentIterationDetail, ref waitMsg);

                Validate_tPPSRequest_As5(objCurrentIterationDetail, waitMsg);
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
        }
        /// <summary>
        /// Used to validate timimg of Wait message as per iCAT criteria
        /// </summary>
        /// <param name="requestAMS"></param>
        /// <param name="objCurrentIterationDetail"></param>
        /// <returns></returns>
        private PDMessage Validate_tSinkRequest_As3(AtomicMessageSequence requestAMS, CurrentIterationDetails objCurrentIterationDetail)
        {
            PDMessage ctrlSecondGoodcrcMsg = null;
            try
            {
                // Describes the Wait message to look for; the search starts at the request AMS's
                // global start index.
                ValidateMsgSeq waitMsgSeq = new ValidateMsgSeq(MsgType.Wait, true, 0, SOP_TYPE.SOP_0, 0);
                // Despite its name, this variable holds the Wait search result. It is returned
                // as-is even when it is not a Wait.
                ctrlSecondGoodcrcMsg = m_ObjPD2Helper.GetPDMsgFromList(objCurrentIterationDetail.msgList, waitMsgSeq, requestAMS.GlobalStIndex, true);

                if (ctrlSecondGoodcrcMsg != null && ctrlSecondGoodcrcMsg.msgType == MsgType.Wait)
                {
                    AtomicMessageSequence validationAMS;
                    PDMessage testerRequestmsg = FindNextRequestMsg(objCurrentIterationDetail, ctrlSecondGoodcrcMsg, out validationAMS);

                    if (testerRequestmsg != null && testerRequestmsg.msgType == MsgType.Request && testerRequestmsg.IsTesterMsg == false)
                    {
                        // The gap from the end of the Wait to the start of the next request is
                        // scaled by PDSpecLimits.Thousand into the milliseconds that the
                        // description reports.
                        var diff = Math.Abs((ctrlSecondGoodcrcMsg.dStopTime - testerRequestmsg.dStartTime) * PDSpecLimits.Thousand);
                        // The check is inverted compared with the tPPSRequest checks: a gap
                        // shorter than tSinkRequest fails, and a gap at or above it passes.
                        objTestResult_As3.UpdateTestResult(diff < PDSpecLimits.tSinkRequest ? TestResult.Fail : TestResult.Pass);
                        objTestResult_As3.UpdateTestDesc(string.Format($"{OriginType.Tester.DeclaredName()} sent {testerRequestmsg.msgType.DeclaredName()} message at protocol index {testerRequestmsg.ActualGlobalIndex} ," +
                            $"obtained time is {Math.Round(diff,5)}ms and expected time is {PDSpecLimits.tSinkRequest}ms."));
                    }
                    else
                    {
                        // No further request after the Wait is accepted as a pass.
                        objTestResult_As3.UpdateTestResult(TestResult.Pass);
                        objTestResult_As3.UpdateTestDesc(string.Format($"No {MsgType.Request.DeclaredName()} message found after Wait message from {OriginType.Tester.DeclaredName()} within {PDSpecLimits.tSinkRequest}ms."));
                    }
                }
                else
                {
                    // Without a Wait message the assertion cannot be judged, so it is Incomplete.
                    objTestResult_As3.UpdateTestResult(TestResult.Incomplete);
                    objTestResult_As3.UpdateTestDesc(string.Format($"{OriginType.Controller.DeclaredName()} failed to send {MsgType.Wait.DeclaredName()} message."));
                }
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
            return ctrlSecondGoodcrcMsg;
        }
        /// <summary>
        /// validate Wait message during TPPSTimeout
        /// </summary>
        /// <param name="objCurrentIterationDetail"></param>
        /// <param name="waitMsg"></param>
        private void ValidateWaitMsgDuringTPPSTimeout_As4(CurrentIterationDetails objCurrentIterationDetail, ref PDMessage waitMsg)
        {
            try
            {
                AtomicMessageSequence validationAMS;
                PDMessage testerRequestmsg = FindNextRequestMsg(objCurrentIterationDetail, waitMsg, out validationAMS);

                if (testerRequestmsg != null && testerRequestmsg.msgType == MsgType.Request && testerRequestmsg.IsTesterMsg == false)
                {
                    int index = -1;
                    // GetObtIndex gives the Wait's position in msgList; without a next AMS it is
                    // -1, which the range check below turns into null.
                    int indexReq = validationAMS != null ? validationAMS.ExpAMS.GetObtIndex(MsgType.Wait, out index) : -1;
                    PDMessage lastTesterWaitMessage = indexReq < 0 || objCurrentIterationDetail?.msgList == null || indexReq >= objCurrentIterationDetail.msgList.Count ? null : objCurrentIterationDetail.msgList[indexReq];

                    // Only a Wait with IsTesterMsg true counts. It replaces the caller's waitMsg
                    // through ref, so As5 measures from this later Wait.
                    if (lastTesterWaitMessage != null && lastTesterWaitMessage.msgType == MsgType.Wait && lastTesterWaitMessage.IsTesterMsg)
                    {
                        waitMsg = lastTesterWaitMessage;
                        objTestResult_As4.UpdateTestResult(TestResult.Pass);
                        objTestResult_As4.UpdateTestDesc(string.Format($"{OriginType.Controller.DeclaredName()} sent {lastTesterWaitMessage.msgType.DeclaredName()} to {testerRequestmsg.msgType.DeclaredName()} message at protocol index {lastTesterWaitMessage.ActualGlobalIndex}"));
                    }
                    else
                    {
                        objTestResult_As4.UpdateTestResult(TestResult.Incomplete);
                        objTestResult_As4.UpdateTestDesc(string.Format($"{OriginType.Controller.DeclaredName()} failed to send {MsgType.Wait.DeclaredName()} message to {testerRequestmsg.msgType.DeclaredName()} message."));
                    }
                }
                else
                {
                    // No request after the Wait counts as a pass for this assertion.
                    objTestResult_As4.UpdateTestResult(TestResult.Pass);
                    objTestResult_As4.UpdateTestDesc(string.Format($"No {MsgType.Request.DeclaredName()} message found after Wait message from {OriginType.Tester.DeclaredName()} within {PDSpecLimits.tPPSTimeoutMax}sec."));
                }
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
        }
        /// <summary>
        /// validate TPPSRequest time
        /// </summary>
        /// <param name="objCurrentIterationDetail"></param>
        /// <param name="waitMsg"></param>
        private void Validate_tPPSRequest_As5(CurrentIterationDetails objCurrentIterationDetail, PDMessage waitMsg)
        {
            try
            {
                AtomicMessageSequence validationAMS;
                PDMessage testerRequestmsg = FindNextRequestMsg(objCurrentIterationDetail, waitMsg, out validationAMS);

                if (testerRequestmsg != null)
                {
                    // Searches back from the next request's global index for an earlier Request,
                    // in the same way ValidateRequestFields does for As1.
                    ValidateMsgSeq validateControllerGoodCRCResponse = new ValidateMsgSeq(MsgType.Request, false, 0, 0, testerRequestmsg.ActualGlobalIndex);
                    //Which message is the first mesage where we have to look for goodcrc response
                    PDMessage testerPreviousGoodCRCmsg = ObjValHelp.GetPrevPDmsgFromList(objCurrentIterationDetail.msgList, validateControllerGoodCRCResponse);

                    // When the earlier message is missing or does not qualify, As5 is not updated.
                    // It then keeps its initial result and the loop does not report it.
                    if (testerPreviousGoodCRCmsg != null && testerPreviousGoodCRCmsg.msgType == MsgType.Request && testerPreviousGoodCRCmsg.IsTesterMsg == false)
                    {
                        int isVrfy; bool bOver;
                        PDMessage ctrlGoodCRCmsg = PDStateMachine.VerifyGoodCRCresponse(objCurrentIterationDetail.msgList, testerPreviousGoodCRCmsg.msgType, testerPreviousGoodCRCmsg.ActualGlobalIndex, testerPreviousGoodCRCmsg.IsTesterMsg, out isVrfy, out bOver);

                        if (ctrlGoodCRCmsg != null && ctrlGoodCRCmsg.msgType == MsgType.GoodCRC && ctrlGoodCRCmsg.IsTesterMsg)
                        {
                            // The gap from the GoodCRC stop to the request start, in seconds, is
                            // compared with tPPSRequest; a gap below the limit passes.
                            var diff = Math.Abs((testerRequestmsg.dStartTime - ctrlGoodCRCmsg.dStopTime));
                            objTestResult_As5.UpdateTestResult(diff < PDSpecLimits.tPPSRequest ? TestResult.Pass : TestResult.Fail);
                            objTestResult_As5.UpdateTestDesc($"tPPSRequest max time is: {PDSpecLimits.tPPSRequest}s. Obtained time difference is {diff.RoundUp(3)}s");
                        }
                        else
                        {
                            objTestResult_As5.UpdateTestResult(TestResult.Incomplete);
                            objTestResult_As5.UpdateTestDesc(string.Format($"{OriginType.Controller.DeclaredName()} failed to send the {MsgType.GoodCRC.DeclaredName()} message at protocol index #{testerPreviousGoodCRCmsg.ActualGlobalIndex}"));
                        }
                    }
                    else
                    {

                    }
                }
                else
                {
                    // No request after the Wait fails As5; this includes the case where As3 found
                    // no Wait and passed null.
                    objTestResult_As5.UpdateTestResult(TestResult.Fail);
                    objTestResult_As5.UpdateTestDesc($"{OriginType.Tester.DeclaredName()} failed to send the {MsgType.Request.DeclaredName()} message within {PDSpecLimits.tPPSRequest}s.");
                }
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }

        }
        /// <summary>
        /// Find next Request message after Wait message
        /// </summary>
        /// <param name="objCurrentIterationDetail"></param>
        /// <param name="waitMsg"></param>
        /// <param name="nextRequestAms"></param>
        /// <returns></returns>
        private PDMessage FindNextRequestMsg(CurrentIterationDetails objCurrentIterationDetail, PDMessage waitMsg, out AtomicMessageSequence nextRequestAms)
        {
            nextRequestAms = null;
            // Returns null for a missing AMS list or Wait, and nextRequestAms is then null too.
            if (objCurrentIterationDetail?.amsList == null || waitMsg == null)
            {
                return null;
            }
            int index = -1;
            // Takes the first programmable-request-sink AMS available from the Wait's global index
            // onward.
            nextRequestAms = objCurrentIterationDetail.amsList.GetNextAvailableAms(AMSName.AMSProgrammableRequestSink, waitMsg.ActualGlobalIndex);
            int indexReq = nextRequestAms != null ? nextRequestAms.ExpAMS.GetObtIndex(MsgType.Request, out index) : -1;
            // The obtained index is used as a msgList position; a negative or out-of-range value
            // yields null even when nextRequestAms was found.
            return (objCurrentIterationDetail.msgList == null || indexReq < 0 || indexReq >= objCurrentIterationDetail.msgList.Count) ? null : objCurrentIterationDetail.msgList[indexReq];
        }
        /// <summary>
        /// Used to get Object position form Source Capability for PPS
        /// </summary>
        /// <param name="objCurrentIterationDetail"></param>
        /// <returns></returns>


        private int GetObjectPositionFromSourceCap(CurrentIterationDetails objCurrentIterationDetail)
        {
            // Returns -1 for an empty list, when no capabilities message qualifies, or when no PDO
            // matches.
            int sourceIndex = -1;
            try
            {
                if (objCurrentIterationDetail?.msgList == null || objCurrentIterationDetail.msgList.Count == 0)
                {
                    return sourceIndex;
                }
                // When a Vendor_Defined message with the PST_FxyTstPrcStat secondary type exists,
                // only Source_Capabilities messages before it are considered.
                var testProc_St = objCurrentIterationDetail.msgList.Find(x => x != null && x.msgType == MsgType.Vendor_Defined && x.msgTypeSec == MsgTypeSec.PST_FxyTstPrcStat);
                // Takes the first tester Source_Capabilities that has at least five PDOs, limited
                // by the marker above when it was found.
                var testerreq = testProc_St != null
                    ? objCurrentIterationDetail.msgList.FirstOrDefault(x => x != null && x.msgType == MsgType.Source_Capabilities && x.IsTesterMsg && x.PdoList != null && x.PdoList.Count >= 5 && x.ActualGlobalIndex < testProc_St.ActualGlobalIndex)
                    : objCurrentIterationDetail.msgList.FirstOrDefault(x => x != null && x.msgType == MsgType.Source_Capabilities && x.IsTesterMsg && x.PdoList != null && x.PdoList.Count >= 5);

                if (testerreq?.PdoList != null)
                {
                    // Returns the 1-based position of the first PDO whose SrcPDODataID is 3 and
                    // whose OpPwrNeg is 0. For example, if PDOs 1 to 4 do not qualify and PDO 5
                    // does, the result is 5.
                    for (int i = 0; i < testerreq.PdoList.Count; i++)
                    {
                        var pdo = testerreq.PdoList[i];
                        if (pdo == null) continue;
                        PDOElement srcPDODataID = pdo.GetPDOElement(PDOEnum.SrcPDODataID, "");
                        if (srcPDODataID != null && srcPDODataID.ParamValue == 3)
                        {
                            var chkOpNeg = pdo.GetPDOElement(PDOEnum.OpPwrNeg, "");
                            if (chkOpNeg != null && chkOpNeg.ParamValue == 0)
                            {
                                sourceIndex = i+1;
                                break;
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // An exception returns whatever sourceIndex held at that point, which is normally
                // -1.
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
            return sourceIndex;
        }


    }

}
