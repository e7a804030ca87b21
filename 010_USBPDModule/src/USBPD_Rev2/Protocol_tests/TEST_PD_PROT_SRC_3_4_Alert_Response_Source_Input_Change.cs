/*
 * Runs a USB PD protocol test in which the tester sends an Alert and the unit under test (UUT) is
 * graded on how it answers. On the non-firmware path, ConstructAfterPDCMessageGroup queues an
 * Alert frame with one 32-bit data object, followed by a second message built from
 * m_databuffer_PDC, both to run after the power contract. Configure then installs a request
 * message and bring-up fields. Validate runs the base validation and returns early when
 * Check_PC_CP_Assertion returns true. On the firmware path, for each PD mode it finds the
 * Send_and_Validate_Alert AMS, confirms a tester-sent Alert and a GoodCRC from the UUT, and then
 * sorts the UUT's first reply into Not_Supported, Get_Status or anything else.
 */
using System;
using System.Collections.Generic;
using AppFrameWork;
using NorveVo;
using NorveVo.AMS_validation;
using TestCaseHelper;
using SelvaDex;
using BeltaRex;

namespace USB_PDModule.USBPD_Rev2.Protocol_tests
{
    class TEST_PD_PROT_SRC_3_4_Alert_Response_Source_Input_Change : USBPD_2_TestCase
    {
        public override SupportedPDMode m_SupportedPDVersion { get; set; }

        public TEST_PD_PROT_SRC_3_4_Alert_Response_Source_Input_Change(TestCaseDetails objtstCaseDetails, USBPDConfigHelper tstrUtil, PDValidationHelper valHelper)
        : base(objtstCaseDetails, tstrUtil, valHelper)
        {
            // Read once, at construction; this flag picks between the firmware-driven path and the
            // manual message-group path in Configure and Validate.
            IsFWImple = FWAppObj.FWHost.PDMCurrentTestFWImpl;
        }

        /// <summary>
        /// Customization for new firmware controlled configuration
        /// </summary>
        /// <returns></returns>
        public override bool ConstructAfterPDCMessageGroup()
        {
            bool rslt = false;
            try
            {
                // Tester communication is off while both messages are built and turned back on
                // after both are queued.
                m_ObjConfHelp.m_objPDCtrl.IsTesterCommEn = false;
                FwMsgGrp after = this.m_ObjConfHelp.MessageGroup_AfterPDC;
                FwMsgCfg Ame = new FwMsgCfg(true, true, SOP_TYPE.SOP, false);
                List<uint> VDO = new List<uint>() { 0x20000000 };
                // Header and payload are set directly here, not copied from a command buffer as
                // for the second message.
                Ame.UpdateHeader(MsgType.ALERT, 0x02, 0x01, false);

                Ame.UpdatePayload(VDO);
                after.msgList.Add(Ame);
                // This second entry uses different constructor flags and carries no header of its
                // own; its bytes come from m_databuffer_PDC.
                FwMsgCfg Ame1 = new FwMsgCfg(false, false, SOP_TYPE.SOP, true);
                Ame1.TxTimer = 1000;
                // Has to run before the copy on the next line, which reads the buffer it leaves.
                m_ObjConfHelp.m_objPDCtrl.InsertAssertionMessageListTimestamp(Convert.ToByte(1), 1);
                Ame1.MsgHdrPld.AddRange(this.m_ObjConfHelp.m_objPDCtrl.m_databuffer_PDC);
                after.msgList.Add(Ame1);
                m_ObjConfHelp.m_objPDCtrl.IsTesterCommEn = true;
                rslt = true;
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
            return rslt;
        }

        public override bool PreConfigure()
        {
            bool Result = false;
            try
            {
                Result = base.PreConfigure();
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
            return Result;
        }
        public override bool Configure()
        {
            bool Result = false;
            try
            {
                // On the firmware path, the result is true whatever base.Configure returns.
                if (IsFWImple)
                {
                    Result = true;
                    base.Configure();
                }
                else
                {
                    if (ConstructAfterPDCMessageGroup())
                    {
                        Result = base.Configure();

                        bool _chunkedSupport = m_ObjPD2Helper.CheckUnchunkedExtendedMessageSupported();
                        RequestMessage rdo = new RequestMessage(false);
                        rdo.AddFixedVariableRequestDataObj(10, 10, 1, true, true, false, false, false, false);
                        this.m_ObjConfHelp.ReqMsg = rdo;
                        // With isDualChange false, the dual-role power setting stays as it is;
                        // only the unchunked value 1 is passed on.
                        UpdateBringUpDefaultValues(false, 1);
                        // The result returned comes from this last base.Configure call.
                        Result = base.Configure();
                    }
                }
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
            return Result;
        }
        public override PDTestResult Validate()
        {
            PDTestResult baseTestResult = new PDTestResult("Validate Alert Response Source Input Change", "");

            try
            {
                // Registers the per-mode step conditions before base validation, on the firmware
                // path only.
                if (IsFWImple) PreVal();
                base.Validate();
                // When this returns true, the result goes back with no per-mode checks added.
                if (m_ObjPD2Helper.Check_PC_CP_Assertion(baseTestResult))
                {
                    return baseTestResult;
                }
                if (IsFWImple)
                {
                    ValidationChanges_FirmwareConfig(baseTestResult);
                }
                else
                {
                }
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
            return baseTestResult;
        }
        private void ValidationChanges_FirmwareConfig(PDTestResult baseTestResult)
        {

            // Iterate through the supported PD mode. if there are 2 PD modes exist such as pd2 and pd3. 
            // Then 2 iterations of validation need to be performed.    
            Dictionary<int, PDModeDetails> dictPDMode = m_ObjPD2Helper.m_SupportedPDModes_Details.DictPDModeIndex;
            // Indexes by 0 to Count-1, so mode keys must be contiguous from 0. This loop has no
            // catch of its own, so a missing key ends it and Validate's catch logs the exception.
            for (int iterSupportedMode = 0; iterSupportedMode < dictPDMode.Count; iterSupportedMode++)
            {
                // populate basic testcase details
                PDTestResult testCase = new PDTestResult("PD3 Mode", "");
                testCase.TestName = dictPDMode[iterSupportedMode].TestConditionName;
                // Each mode gets its own result object, which ValidateAlertResponseFwCfg fills
                // before it is added.
                ValidateAlertResponseFwCfg(testCase, iterSupportedMode);
                baseTestResult.AddTest(testCase);
            }
        }
        /// <summary>
        /// The argument i is the PD mode key; it picks both the AMS range and the packet range for
        /// this pass.
        /// </summary>
        private void ValidateAlertResponseFwCfg(PDTestResult testCaseResult, int i)
        {

            try
            {
                // get the atomic list for each iteration (collection of PD2, PD3 Messages).
                List<AtomicMessageSequence> amsList = m_ObjConfHelp.StrmServ.GetAMSList_PortA;
                List<PDMessage> msgList = m_ObjConfHelp.StrmServ.ObjCClinestreamer_PortA.TotalmsgList;

                // find the starting and ending ams index based on the current iteration.
                int finalAMSStIndex = -1;
                int finalAMSSpIndex = -1;
                // Narrows the AMS list to the range belonging to mode i.
                m_ObjPD2Helper.m_SupportedPDModes_Details.GetAMSStSpInd(i, out finalAMSStIndex, out finalAMSSpIndex, amsList);

                // find the protocol packets stating and ending index based on the current iteration.
                int finalPktStIndex;
                int finalPktSpIndex;
                // Narrows the captured packets to the range belonging to mode i.
                m_ObjPD2Helper.m_SupportedPDModes_Details.GetAssertionPacketStSpInd(i, out finalPktStIndex, out finalPktSpIndex, msgList);
                // create current iteration object which is used to pass all the necessary parameters. 
                CurrentIterationDetails objCurrentIterationDetail = new CurrentIterationDetails(msgList, finalPktStIndex, finalPktSpIndex, amsList, finalAMSStIndex, finalAMSSpIndex);

                // The Alert response assertion is graded only by ValidateAlertRepones. The
                // failures set below go onto the mode's result object instead.
                PDTestResult objTestResultAssertion_2 = new PDTestResult(string.Format("{0} response check", MsgType.ALERT.DeclaredName()), "TEST.PD.PROT.SRC3.4#1");
                int stateIndex = 1; // this index is based on the layout in PDControllerTypeC.xml (Send_and_Validate_Alert_Control <index=1>)
                int assertionStIndex = 0;
                int assertionEndIndex = 0;
                AtomicMessageSequence amsPtr = m_ObjPD2Helper.FindAMSForCheckID(testCaseResult, stateIndex, objCurrentIterationDetail, out assertionStIndex, out assertionEndIndex, AMSName.Send_and_Validate_Alert);

                if (amsPtr != null)
                {
                    // The first AMS element gives the captured index of the Alert.
                    int alertIndex = amsPtr.ExpAMS.AmsElement[0].ObtainedPDMsgIndex;
                    // An index of 0 or below is treated as no message, which leads to the
                    // Incomplete result below; otherwise it indexes msgList directly.
                    PDMessage sendAlertPDMsg = alertIndex > 0 ? objCurrentIterationDetail.msgList[alertIndex] : null;

                    // The message must be an Alert sent by the tester; anything else means the
                    // tester did not send it, giving Incomplete.
                    if (sendAlertPDMsg != null && sendAlertPDMsg.msgType == MsgType.ALERT && sendAlertPDMsg.IsTesterMsg == true)
                    {
                        testCaseResult.MapPacketDetails(sendAlertPDMsg);
                        PDMessage GoodCRCResponse;
                        int currenStIndex;
                        bool MOgoodCRCFound;
                        // Looks for the GoodCRC that follows the tester's Alert; only one sent by
                        // the UUT passes the check below.
                        GoodCRCResponse = PDStateMachine.VerifyGoodCRCresponse(msgList, sendAlertPDMsg.msgType, sendAlertPDMsg.ActualGlobalIndex, true, out currenStIndex, out MOgoodCRCFound, false);

                        if (GoodCRCResponse != null && !GoodCRCResponse.IsTesterMsg)
                        {
                            ValidateAlertRepones(objTestResultAssertion_2, sendAlertPDMsg, GoodCRCResponse, objCurrentIterationDetail);
                        }
                        else
                        {
                            testCaseResult.UpdateTestResult(TestResult.Fail);
                            testCaseResult.UpdateTestDesc(string.Format("{0} is not respond to with {1} to {2} message.", OriginType.UUT.DeclaredName(), MsgType.GOODCRC.DeclaredName(), MsgType.ALERT.DeclaredName()));
                        }
                    }
                    else
                    {
                        testCaseResult.UpdateTestResult(TestResult.Incomplete);
                        testCaseResult.UpdateTestDesc(string.Format("{0} failed to sent the {1} message.", OriginType.TESTER.DeclaredName(), MsgType.ALERT.DeclaredName()));
                    }
                }
                else
                {
                    // if the UUT isrole is Sink then UUT is reacting to TGUI / FW init get src cap message.
                    // Tester is a source, for explicit and power change case got srccap is available irrespective of ams check obtained
                    // while handshake
                    if (objBringUp.PowerRole == TesterPowerRole.SOURCE || objBringUp.PowerRole == TesterPowerRole.DRP)
                    {
                        PDModeDetails pdmode;
                        m_ObjPD2Helper.m_SupportedPDModes_Details.DictPDModeIndex.TryGetValue(m_ObjPD2Helper.m_SupportedPDModes_Details.DictPDModeIndex.Count - 1, out pdmode); //for finding the REV fot PPS validation V3 and new DUL
                        m_ObjPD2Helper.ValidateRpPackets(pdmode, testCaseResult);
                    }
                    else
                    {
                        testCaseResult.UpdateTestDesc(string.Format("{0} initiated message is missing", OriginType.TESTER.DeclaredName()));
                        testCaseResult.UpdateTestResult(TestResult.Incomplete);
                    }
                }
                // The Alert assertion is added on every path that reaches here, including paths
                // where it was never graded.
                testCaseResult.AddTest(objTestResultAssertion_2);
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
        }

        public void PreVal()
        {
            try
            {

                foreach (KeyValuePair<int, PDModeDetails> mode in m_ObjPD2Helper.m_SupportedPDModes_Details.DictPDModeIndex)
                {
                    // One step condition with step ID "1" is added for each mode key; an exception
                    // from Add is caught and logged.
                    objPDMTestStepMetaData.pdmTestStepConditions.Add(mode.Key, new PDMStepID("1"));
                }
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
        }
        /// <summary>
        /// Update bring up configuration.
        /// </summary>
        /// <param name="isDualChange">To update dual role for UFP device.</param>
        /// <param name="unChunked">To update unchunked fixed variable support.</param>
        private void UpdateBringUpDefaultValues(bool isDualChange = false, int unChunked = 0)
        {
            // Only when isDualChange is true, and only for UFP, SINK or UNKNOWN DUT types, is the
            // dual-role power setting forced to 0 before the fields are built.
            if (isDualChange)
            {
                if (ModuleHelper.DUTType == USBPDDeviceType.UFP || ModuleHelper.DUTType == USBPDDeviceType.SINK || ModuleHelper.DUTType == USBPDDeviceType.UNKNOWN)
                {
                    this.m_ObjConfHelp.m_iDualRolePower = 0; // UFP capabilities.
                }
            }

            // Combines 0, the dual-role setting (possibly just changed) and unChunked, then pushes
            // them to the helper.
            TesterFields_Validation objValidationVal = new TesterFields_Validation(0, this.m_ObjConfHelp.m_iDualRolePower, unChunked);
            this.m_ObjPD2Helper.UpdateTesterField_BU_Validation(objValidationVal);
        }

        /// <summary>
        /// Validate Alert Response.
        /// </summary>
        /// <param name="objTestResultAssertion_1">TestResult object to update the pass fail results.</param>
        /// <param name="alertPDMsg">Alert message.</param>
        /// <param name="alertGoodCRCPDMsg">Alert GoodCRC message.</param>
        /// <param name="objCurrentIterationDetail">Object contains current iteration start and end packet index details.</param>
        private void ValidateAlertRepones(PDTestResult objTestResultAssertion_1, PDMessage alertPDMsg, PDMessage alertGoodCRCPDMsg, CurrentIterationDetails objCurrentIterationDetail)//For New dDul
        {
            try
            {
                // Describes the tester's Alert by its global index, so the search below starts
                // just after it.
                ValidateMsgSeq ms = new ValidateMsgSeq(MsgType.ALERT, true, 0, SOP_TYPE.SOP, alertPDMsg.ActualGlobalIndex, MsgTypeSec.Get_Source_cap_Extended);
                PDMessage objUUTFirstThreeResponses;
                int myMsgIndex;
                // Returns the first response found after the Alert in the captured list, or null
                // if there is none.
                objUUTFirstThreeResponses = m_ObjPD2Helper.GetPDMsgResponseFromList(objCurrentIterationDetail.msgList, alertPDMsg.ActualGlobalIndex + 1, ms, out myMsgIndex,true,true);

                // No reply gives a Warning that names the Alert's protocol index, and the method
                // returns without adding anything to the ignore list.
                if (objUUTFirstThreeResponses == null)
                {
                    objTestResultAssertion_1.UpdateTestResult(TestResult.Warning);
                    objTestResultAssertion_1.UpdateTestDesc(string.Format("{0} did not respond to {1} message at protocol index {2}.", OriginType.UUT.DeclaredName(), MsgType.ALERT.DeclaredName(), alertPDMsg.ActualGlobalIndex));
                    return;
                }
                else
                {
                    // A Not_Supported from the UUT is checked as an Alert reply. A Get_Status from
                    // the UUT is timed against the Alert's GoodCRC with true passed as the last
                    // argument, and any other reply is timed with false.
                    if (objUUTFirstThreeResponses.msgType == MsgType.NOT_SUPPORTED && objUUTFirstThreeResponses.IsTesterMsg == false)
                    {
                        m_ObjPD2Helper.ValidateAlertRespAndVIFSnkPPSAPDO(objTestResultAssertion_1, alertPDMsg, objUUTFirstThreeResponses, true);
                        // Each reply found, of whatever type, is added to the ignore list for this
                        // iteration.
                        m_ObjPD2Helper.AddIgnoreList(objUUTFirstThreeResponses, objCurrentIterationDetail);
                    }
                    else if (objUUTFirstThreeResponses.msgType == MsgType.GET_STATUS && objUUTFirstThreeResponses.IsTesterMsg == false)
                    {
                        m_ObjPD2Helper.ValidateSenderResponseTime(objTestResultAssertion_1, alertGoodCRCPDMsg, objUUTFirstThreeResponses, objCurrentIterationDetail, true);
                        m_ObjPD2Helper.AddIgnoreList(objUUTFirstThreeResponses, objCurrentIterationDetail);
                    }
                    else
                    {
                        m_ObjPD2Helper.ValidateSenderResponseTime(objTestResultAssertion_1, alertGoodCRCPDMsg, objUUTFirstThreeResponses, objCurrentIterationDetail, false);
                        m_ObjPD2Helper.AddIgnoreList(objUUTFirstThreeResponses, objCurrentIterationDetail);
                    }
                }
            }
            catch (Exception ex)
            {
                // Logs the exception together with this method's name.
                PDValidationHelper.LogExceptionIntoDebugLogger(string.Format("{0} : {1}", System.Reflection.MethodBase.GetCurrentMethod().Name, ex));
            }
        }

    }
}
