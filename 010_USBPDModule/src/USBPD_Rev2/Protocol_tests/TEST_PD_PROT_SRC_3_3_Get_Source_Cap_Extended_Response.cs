/*
 * Runs a USB PD protocol test that sends Get_Source_Cap_Extended to the unit under test (UUT) and
 * grades the reply. On the non-firmware path, Configure builds the after-PDC message group holding
 * the encoded request and installs a request message and bring-up fields before the base
 * configuration runs. Validate runs the base validation and stops early if Check_PC_CP_Assertion
 * returns true. On the firmware path it then walks every supported PD mode, limiting the captured
 * message and AMS lists to that mode's ranges, checking the UUT's Source_Capabilities, and only
 * then judging the response. PreVal has to run before base.Validate so that each mode key has a
 * step condition registered.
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
    class TEST_PD_PROT_SRC_3_3_Get_Source_Cap_Extended_Response : USBPD_2_TestCase
    {
        public override SupportedPDMode m_SupportedPDVersion { get; set; }

        public TEST_PD_PROT_SRC_3_3_Get_Source_Cap_Extended_Response(TestCaseDetails objtstCaseDetails, USBPDConfigHelper tstrUtil, PDValidationHelper valHelper)
        : base(objtstCaseDetails, tstrUtil, valHelper)
        {
            // Read once, at construction, from the host's current-test setting; this flag picks
            // between the firmware-driven path and the manual message-group path in both Configure
            // and Validate.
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
                //configure get source Capf extended
                m_ObjConfHelp.m_objPDCtrl.IsTesterCommEn = false;
                FwMsgGrp after = this.m_ObjConfHelp.MessageGroup_AfterPDC;
                FwMsgCfg Ame = new FwMsgCfg(true, true, SOP_TYPE.SOP, true);
                m_ObjConfHelp.m_objPDCtrl.SendCommand(new PDCommandParameter(SelvaDex.MsgType.GET_SOURCE_CAP_EXTENDED, SOP_TYPE.SOP, VDM_CMD.EXIT_MODE, 0));
                Ame.TxTimer = 200;
                // Copies whatever SendCommand left in m_databuffer_PDC, so this line has to follow
                // that call.
                Ame.MsgHdrPld.AddRange(this.m_ObjConfHelp.m_objPDCtrl.m_databuffer_PDC);
                // Appending to MessageGroup_AfterPDC queues the request to follow the power
                // contract.
                after.msgList.Add(Ame);
                m_ObjConfHelp.m_objPDCtrl.IsTesterCommEn = true;
                rslt = true;
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
            return rslt;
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
                    // If the message group could not be built, the method returns false and
                    // base.Configure is not called.
                    if (ConstructAfterPDCMessageGroup())
                    {
                        Result = base.Configure();
                        //Add Get_Source_cap_Extended message after PDC transaction                   
                        bool _chunkedSupport = m_ObjPD2Helper.CheckUnchunkedExtendedMessageSupported();
                        RequestMessage rdo = new RequestMessage(false);
                        // Builds one fixed/variable request data object and makes it the request
                        // the tester sends during the contract.
                        rdo.AddFixedVariableRequestDataObj(10, 10, 1, true, true, false, false, false, false);
                        this.m_ObjConfHelp.ReqMsg = rdo;
                        // The value 1 is passed on as the unchunked-support field of the bring-up
                        // validation settings.
                        UpdateBringUpDefaultValues(1);
                        // The result returned comes from this last base.Configure call, made after
                        // the request and bring-up fields are set.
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
        public override bool PreConfigure()
        {
            bool Result = false;
            try
            {
                // Passes straight through to the base; an exception is logged and the method
                // reports false.
                Result = base.PreConfigure();
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
            return Result;
        }
        // Get Source Capabilities (Extended) message, UUT's respond is expected.
        public override PDTestResult Validate()
        {
            PDTestResult baseTestResult = new PDTestResult("Validate Get_Source_Cap_Extended Response", "");

            try
            {
                // Registers one step condition per PD mode before base validation, on the firmware
                // path only.
                if (IsFWImple) PreVal();

                base.Validate();
                // When this returns true, the result goes back with no per-mode checks added.
                if (m_ObjPD2Helper.Check_PC_CP_Assertion(baseTestResult))
                {
                    return baseTestResult;
                }
                // Only the firmware path adds per-mode sub-results; the other path returns the
                // base result as it stands.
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
            try
            {
                // Iterate through the supported PD mode. if there are 2 PD modes exist such as pd2 and pd3. 
                // Then 2 iterations of validation need to be performed.    
                Dictionary<int, PDModeDetails> dictPDMode = m_ObjPD2Helper.m_SupportedPDModes_Details.DictPDModeIndex;
                // Indexes the dictionary by 0 to Count-1, so the mode keys must run contiguously
                // from 0. A missing key throws, the catch below logs it, and the remaining modes
                // are skipped.
                for (int iterSupportedMode = 0; iterSupportedMode < dictPDMode.Count; iterSupportedMode++)
                {
                    bool matched = false;
                    // populate basic testcase details
                    PDTestResult testCase = new PDTestResult("PD3 Mode", "");
                    testCase.TestName = dictPDMode[iterSupportedMode].TestConditionName;

                    // get the atomic list for each iteration (collection of PD2, PD3 Messages).
                    List<AtomicMessageSequence> amsList = m_ObjConfHelp.StrmServ.GetAMSList_PortA;
                    List<PDMessage> msgList = m_ObjConfHelp.StrmServ.ObjCClinestreamer_PortA.TotalmsgList;

                    // find the starting and ending ams index based on the current iteration.
                    int finalAMSStIndex = -1;
                    int finalAMSSpIndex = -1;
                    // Finds this mode's start and stop positions in the AMS list, so that later
                    // lookups only see sequences from this mode's run.
                    m_ObjPD2Helper.m_SupportedPDModes_Details.GetAMSStSpInd(iterSupportedMode, out finalAMSStIndex, out finalAMSSpIndex, amsList);

                    // find the protocol packets stating and ending index based on the current iteration.
                    int finalPktStIndex;
                    int finalPktSpIndex;
                    // Same narrowing for raw protocol packets. Both ranges travel together in
                    // CurrentIterationDetails.
                    m_ObjPD2Helper.m_SupportedPDModes_Details.GetAssertionPacketStSpInd(iterSupportedMode, out finalPktStIndex, out finalPktSpIndex, msgList);
                    // create current iteration object which is used to pass all the necessary parameters. 
                    CurrentIterationDetails objCurrentIterationDetail = new CurrentIterationDetails(msgList, finalPktStIndex, finalPktSpIndex, amsList, finalAMSStIndex, finalAMSSpIndex);
                    // True only when the DUT type is SINK. It is passed to both the source-cap
                    // lookup and the invariant-PDO check.
                    bool CheckForUUTSrcCapInPDC = false;
                    if (ModuleHelper.DUTType == USBPDDeviceType.SINK)
                    {
                        CheckForUUTSrcCapInPDC = true;
                    }
                    PDMessage sourceCapMsg = m_ObjPD2Helper.FindLatestSourceCap(objCurrentIterationDetail, CheckForUUTSrcCapInPDC);
                    // When this returns false, the mode's result is still added below, but the
                    // Get_Source_Cap_Extended response is not checked; matched is filled in by the
                    // call through ref.
                    if (objProtocolHelper.ValidateUUTSourceCap_HasInvariantPDO(testCase, ref matched, dictPDMode[iterSupportedMode], sourceCapMsg, CheckForUUTSrcCapInPDC))
                    {
                        // check if the atomic sequence for all PD messages among Source cap in the protocol is unchunked extended message support.
                        // verifies of Get_Source_cap_Ext_Msg has AMS previously executed or not in corresponding between states.
                        if (matched)
                        {
                            ValidateGetSourceCapExtdFwCfg(testCase, objCurrentIterationDetail);
                        }
                        else
                        {
                            // Chunking is checked against state index 2, using this mode's
                            // revision; only a true result lets the response check run.
                            int stateIndex = 2;
                            bool bChunkSigalling = objProtocolHelper.CP18(objCurrentIterationDetail, testCase, stateIndex, false, dictPDMode[iterSupportedMode].rev);
                            if (bChunkSigalling)
                            {
                                ValidateGetSourceCapExtdFwCfg(testCase, objCurrentIterationDetail);
                            }
                        }
                    }
                    else
                    {
                    }
                    // Every mode's sub-result is added, whichever branch ran.
                    baseTestResult.AddTest(testCase);
                }
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
        }
        private void ValidateGetSourceCapExtdFwCfg(PDTestResult testCaseResult, CurrentIterationDetails objCurrentIterationDetail)
        {
            try
            {
                // Holds the assertion for this check; it is graded below and then added under the
                // mode's result.
                PDTestResult objTestResultAssertion_2 = new PDTestResult("Source_Cap check", "[TEST.PD.PROT.SRC3.3#1]");
                int stateIndex = 1;
                int assertionStIndex = 0;
                int assertionEndIndex = 0;
                // Looks for the Get_Source_Cap_Extended AMS at state index 1 inside this mode's
                // ranges; null means the tester-initiated sequence was not found.
                AtomicMessageSequence amsPtr = m_ObjPD2Helper.FindAMSForCheckID(testCaseResult, stateIndex, objCurrentIterationDetail, out assertionStIndex, out assertionEndIndex, AMSName.Get_Source_Cap_Extended);
                if (amsPtr != null)
                {
                    // The first AMS element gives the captured index of the
                    // Get_Source_Cap_Extended message itself.
                    int PDMsgindex = amsPtr.ExpAMS.AmsElement[0].ObtainedPDMsgIndex;
                    PDMessage sourceCapExdMsg = m_ObjConfHelp.StrmServ.ObjCClinestreamer_PortA.GetMessageFromTotallist(PDMsgindex);

                    PDMessage GoodCRCResponse;
                    int currenStIndex;
                    bool MOgoodCRCFound;
                    // Finds the GoodCRC that follows the request; it is accepted only when the UUT
                    // sent it, not the tester.
                    GoodCRCResponse = PDStateMachine.VerifyGoodCRCresponse(objCurrentIterationDetail.msgList, sourceCapExdMsg.msgType, sourceCapExdMsg.ActualGlobalIndex, sourceCapExdMsg.IsTesterMsg, out currenStIndex, out MOgoodCRCFound, false);

                    if (GoodCRCResponse != null && !GoodCRCResponse.IsTesterMsg)
                    {
                        // Two positions past the request: the request, its GoodCRC, then the
                        // response. For example, a request at index 40 needs TotalmsgList to hold
                        // more than 42 entries.
                        int endIndex = PDMsgindex + 2;

                        // Skip the response search when the message list ends before the expected response.
                        if (PDMsgindex > -1 && m_ObjConfHelp.StrmServ.ObjCClinestreamer_PortA.TotalmsgList.Count > endIndex)
                        {
                            ValidateMsgSeq msgSeq = new ValidateMsgSeq(sourceCapExdMsg.msgType, sourceCapExdMsg.IsTesterMsg, 0, SOP_TYPE.SOP, sourceCapExdMsg.ActualGlobalIndex, MsgTypeSec.Get_Source_cap_Extended);
                            PDMessage objNewMsgResponse;
                            int msgIndex;

                            // The search starts at the packet just after the request index carried
                            // in msgSeq.
                            objNewMsgResponse = m_ObjPD2Helper.GetPDMsgResponseFromList(objCurrentIterationDetail.msgList, msgSeq.iPktIndex + 1, msgSeq, out msgIndex, true, true);

                            testCaseResult.MapPacketDetails(objNewMsgResponse);
                            if (objNewMsgResponse != null)
                            {
                                // A Source_Capabilities_Extended from the UUT passes. A Soft_Reset from the UUT,
                                // or a Not_Supported from either side, counts as a warning. Any other response type fails.
                                if (objNewMsgResponse.msgType == MsgType.SOURCE_CAPABILITIES_EXTENDED && objNewMsgResponse.IsTesterMsg == false)
                                {
                                    objTestResultAssertion_2.UpdateTestResult(TestResult.Pass);
                                    objTestResultAssertion_2.UpdateTestDesc("UUT respond " + objNewMsgResponse.msgType.DeclaredName() + " to Get_Source_Cap_Extended message.");
                                }
                                else if ((objNewMsgResponse.msgType == MsgType.SOFT_RESET && objNewMsgResponse.IsTesterMsg == false) || (objNewMsgResponse.msgType == MsgType.NOT_SUPPORTED))
                                {
                                    objTestResultAssertion_2.UpdateTestResult(TestResult.Warning);
                                    objTestResultAssertion_2.UpdateTestDesc("UUT respond " + objNewMsgResponse.msgType.DeclaredName() + " to Get_Source_Cap_Extended message.");
                                }
                                else
                                {
                                    objTestResultAssertion_2.UpdateTestResult(TestResult.Fail);
                                    objTestResultAssertion_2.UpdateTestDesc("UUT respond " + objNewMsgResponse.msgType.DeclaredName() + " to Get_Source_Cap_Extended message.");
                                }
                            }
                            else
                            {
                                objTestResultAssertion_2.UpdateTestResult(TestResult.Fail);
                                objTestResultAssertion_2.UpdateTestDesc("UUT not respond to Get_Source_Cap_Extended message");
                            }
                        }
                        else
                        {
                            objTestResultAssertion_2.UpdateTestResult(TestResult.Fail);
                            objTestResultAssertion_2.UpdateTestDesc("UUT not respond to Get_Source_Cap_Extended message");
                        }
                    }
                    else
                    {
                        objTestResultAssertion_2.UpdateTestResult(TestResult.Fail);
                        objTestResultAssertion_2.UpdateTestDesc("UUT is not respond GoodCRC message.");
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
                        // Uses key Count-1; for example, with two modes (keys 0 and 1) this picks
                        // key 1. If that key is missing, pdmode is left null.
                        m_ObjPD2Helper.m_SupportedPDModes_Details.DictPDModeIndex.TryGetValue(m_ObjPD2Helper.m_SupportedPDModes_Details.DictPDModeIndex.Count - 1, out pdmode); //for finding the REV fot PPS validation V3 and new DUL
                        m_ObjPD2Helper.ValidateRpPackets(pdmode, objTestResultAssertion_2);
                    }
                    else
                    {
                        objTestResultAssertion_2.UpdateTestDesc("Tester initiated message is missing");
                        objTestResultAssertion_2.UpdateTestResult(TestResult.Incomplete);
                    }
                }

                // A check that no branch graded (still Pending) takes the mode's current result
                // before it is added.
                if (objTestResultAssertion_2.TestResult == TestResult.Pending)
                {
                    objTestResultAssertion_2.UpdateTestResult(testCaseResult.TestResult);
                }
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
                    // Uses the same keys as DictPDModeIndex, each with step ID "1"; an exception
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
        /// <param name="unChunked">To update unchunked fixed variable support.</param>
        private void UpdateBringUpDefaultValues(int unChunked)
        {
            // Combines 0, the current dual-role power setting and the unChunked value, then pushes
            // them to the helper as the bring-up validation fields.
            TesterFields_Validation objValidationVal = new TesterFields_Validation(0, this.m_ObjConfHelp.m_iDualRolePower, unChunked);
            this.m_ObjPD2Helper.UpdateTesterField_BU_Validation(objValidationVal);
        }
    }

}
