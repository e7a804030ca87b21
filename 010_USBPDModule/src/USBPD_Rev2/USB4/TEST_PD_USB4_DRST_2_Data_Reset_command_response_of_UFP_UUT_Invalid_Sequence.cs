/*
 * Checks how a UFP unit under test answers a Data_Reset sent by the tester, using the port A
 * message and AMS lists captured earlier. For each test condition, ValidateFWConfig finds the
 * Data_Reset AMS, confirms the tester sent the command, validates the UUT's reply and its GoodCRC,
 * and then times the UUT's error recovery through ValidateErrorRecovery. Test condition 0 times
 * recovery from a later Get_Sink_Cap AMS against tCtsErrorRecovery_InSec. Other conditions time it
 * from the Data_Reset reply against tDataResetFailUFP_Max_InSec. A rejected reply clears
 * isNextStepReq, which makes Validate skip all later conditions on this instance.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SelvaDex;
using TestCaseHelper;
using AppFrameWork;
using NorveVo.AMS_validation;

namespace USB_PDModule.USBPD_Rev2.USB4
{ 
    /// <summary>
    ///  TEST_PD_USB4_DRST_2: Verify UFP/DRP UUT response for two subsequent Data_Reset commands
    /// </summary>
    class TEST_PD_USB4_DRST_2_Data_Reset_command_response_of_UFP_UUT_Invalid_Sequence : USBPD_2_TestCase
    {
        /// <summary>
        /// Holds the VIF data loaded in PreConfigure, whose field check decides whether the base
        /// preconfiguration runs.
        /// </summary>
        private USB4_Helper uSB4_Helper; public override SupportedPDMode m_SupportedPDVersion { get; set; }
        /// <summary>
        /// Starts true and is cleared only when the UUT's reply to Data_Reset fails validation.
        /// Nothing in this class sets it back, so later conditions stay skipped for the life of
        /// this instance.
        /// </summary>
        private Boolean isNextStepReq = true;/////This variable is used to check if the next test step is reqd to be executed //////

        public TEST_PD_USB4_DRST_2_Data_Reset_command_response_of_UFP_UUT_Invalid_Sequence(TestCaseHelper.TestCaseDetails objtstCaseDetails, USBPDConfigHelper tstrUtil, PDValidationHelper valHelper)
                                                                     : base(objtstCaseDetails, tstrUtil, valHelper)
        {
            m_SupportedPDVersion = SupportedPDMode.USB_4;
            IsFWImple = FWAppObj.FWHost.PDMCurrentTestFWImpl;
            uSB4_Helper = new USB4_Helper(tstrUtil,valHelper);
        }

        /// <summary>To be implemented in the child classes
        /// Creation of construction of checking steps for validation after USBPDC messages are sent.
        /// </summary>
        /// <returns>true /false</returns>        
        public override bool ConstructAfterPDCMessageGroup()
        {
            // This method adds no checking steps and always returns false.
            bool bRet = false;
            try
            {
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
            return bRet;
        }

        public override bool PreConfigure()
        {
            bool retVal = false;
            try
            {
                uSB4_Helper.ReadVIFData();
                // VIFFieldCheck receives ObjTestResults. When it returns false, base.PreConfigure
                // is skipped and the method returns false, although the sampling ratio is still
                // set.
                retVal = uSB4_Helper.VIFFieldCheck(ObjTestResults);
                if (retVal)
                {
                    retVal = base.PreConfigure();
                }

                //To update the Sampling Ratio to 50%   by saying getset=false and #sinkcapmessages=100
                m_ObjConfHelp.DEFAULT_SUB_SAMPLING_RATIO = (int)ModuleHelper.SetSamplingRatio(50, false, 100);
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
            // If SetSamplingRatio throws after both checks returned true, the method still returns
            // true.
            return retVal;
        }

        //configure
        public override bool Configure()
        {
            // This only delegates to the base; an exception is logged and reported as false.
            bool bRet = false;
            try
            {
                // initialize the tester side controller, till it is ready to take input commands. 
                bRet = base.Configure();

            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
            return bRet;
        }


        /// <summary>To be implemented in the child classes
        /// this is the main callback function to validate the test cases.
        /// </summary>
        /// <returns>PDTestResult</returns>

        public override PDTestResult Validate()
        {
            // Parent result for all conditions; it is returned even if an exception ends the loop
            // early.
            PDTestResult ValTestResult = new PDTestResult("Invalid sequence - Verify UFP UUT response for Data_Reset command", "");
            try
            {
                base.Validate();
                // The loop indexes this dictionary by position from 0 to Count-1, so its keys must
                // be exactly those integers; a missing key throws, and the catch logs it.
                Dictionary<int, PDModeDetails> dictPDModeIndex = m_ObjPD2Helper.m_SupportedPDModes_Details.DictPDModeIndex;

                //Iterate through all the test conditions added
                for (int TestCondition = 0; TestCondition < dictPDModeIndex.Count; TestCondition++)
                {
                    // Once isNextStepReq is false, the remaining conditions produce no child
                    // result, so the parent lists fewer entries than there are conditions.
                    if (isNextStepReq)
                    {
                        PDTestResult valTestResultPD3 = new PDTestResult("PD3 Mode", "");
                        valTestResultPD3.TestName = dictPDModeIndex[TestCondition].TestConditionName;
                        ValidateFWConfig(valTestResultPD3, TestCondition);
                        ValTestResult.AddTest(valTestResultPD3);
                    }
                }
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
            return ValTestResult;
        }


        ///<summary>
        /// TEST_PD_USB4_DRST_2: Verify UFP/DRP UUT response for two consecutive Data_Reset commands Invalid Sequence
        /// Tester initiates 2 sequential Data_Reset commands of which the first will succeed
        /// </summary>
        /// <param name="valTestResult"></param>
        /// <param name="testCondition"></param>
        public void ValidateFWConfig(PDTestResult valTestResult, int testCondition)
        {
            try
            {
                // Both lists hold the whole port A capture; the calls below find this condition's
                // AMS and assertion packet ranges within them.
                List<AtomicMessageSequence> iSPAmsList = m_ObjConfHelp.StrmServ.GetAMSList_PortA;
                List<PDMessage> msgList = m_ObjConfHelp.StrmServ.ObjCClinestreamer_PortA.TotalmsgList;
               

                int stAMS = -1;
                int spAMS = -1;
                m_ObjPD2Helper.m_SupportedPDModes_Details.GetAMSStSpInd(testCondition, out stAMS, out spAMS, iSPAmsList);

                int assertionStPktInd, assertionSpPktInd;
                m_ObjPD2Helper.m_SupportedPDModes_Details.GetAssertionPacketStSpInd(testCondition, out assertionStPktInd, out assertionSpPktInd, msgList);

                CurrentIterationDetails curentIterationDetail = new CurrentIterationDetails(
                 msgList,
                 assertionStPktInd,
                 assertionSpPktInd,
                 iSPAmsList,
                 stAMS,
                 spAMS);


                // Condition 0 reports check IDs #1 and #3, and any other condition reports #2 and
                // #4. The error recovery result that does not apply keeps an empty name and ID,
                // and branches below may still update it, but it is never attached.
                PDTestResult DataResetresponseTestResult = new PDTestResult(string.Format("{0} command response check", MsgType.Data_Reset.DeclaredName()), "TEST.PD.USB4.DRST.2#1");
                PDTestResult ErrorRecoveryTestResult = new PDTestResult("", "");
                PDTestResult ErrorRecoveryCheckTestResult = new PDTestResult("", "");

                if (testCondition == 0)//Execution if this testcondition  0
                {
                    ErrorRecoveryTestResult = new PDTestResult("Error recovery check ", "TEST.PD.USB4.DRST.2#3");
                    
                }
                else
                {
                    DataResetresponseTestResult = new PDTestResult(string.Format("{0} command response check", MsgType.Data_Reset.DeclaredName()), "TEST.PD.USB4.DRST.2#2");
                    ErrorRecoveryCheckTestResult = new PDTestResult("Error recovery check", "TEST.PD.USB4.DRST.2#4");
                }

                // Two ignore entries are registered on every call: the PpsData_T_HwOcpFixedOp
                // check for Discover Identity ACKs of VDM_DiscoverID, and the MsgLength_in_Byte
                // check for those of VDM_DiscoverID_Cable.
                ComValIgnMod ignoreComVal;
                ignoreComVal = new ComValIgnMod(
                    index: -1,
                    isAMS: true,
                    commonCheck: CommonValTypeEn.PpsData_T_HwOcpFixedOp,
                    ignElements: null,
                    skipAMS: NorveVo.AMS_validation.AMSName.VDM_DiscoverID,
                    skipMsg: MsgType.Vendor_Defined_Message,
                    vdmCmd: VDM_CMD.DiscoverIdentity,
                    vdmCmdTy: VDM_CMD_Type.ACK
                    );
                m_ObjPD2Helper.IgnoreList.Add(ignoreComVal);

                ignoreComVal = new ComValIgnMod(
                    index: -1,
                    isAMS: true,
                    commonCheck: CommonValTypeEn.MsgLength_in_Byte,
                    ignElements: null,
                    skipAMS: NorveVo.AMS_validation.AMSName.VDM_DiscoverID_Cable,
                    skipMsg: MsgType.Vendor_Defined_Message,
                    vdmCmd: VDM_CMD.DiscoverIdentity,
                    vdmCmdTy: VDM_CMD_Type.ACK
                    );
                m_ObjPD2Helper.IgnoreList.Add(ignoreComVal);

                //The first Data_Reset command can be initiated by the UUT or TESTER. 
                //So AMS should be at index 1 and can be initiated either SOP TESTER or SOP UUT.
                int AMSIndexToValidate = 1;

                int currentAMSIndexForSop_Tester = 0;
                int currentAMSIndexForSop_UUT = 0;

                //Find the AMS corresponding to AMSIndexToValidate
                AtomicMessageSequence iterationAMS = m_ObjPD2Helper.FindAMSForCheckID(valTestResult, AMSIndexToValidate, curentIterationDetail, out currentAMSIndexForSop_Tester, out currentAMSIndexForSop_UUT, AMSName.Data_Reset);

                // Null means no Data_Reset AMS for check ID 1; only the condition result is then
                // marked Incomplete.
                if (iterationAMS != null)
                {
                    // Fewer than two elements means the AMS holds the command without a reply.
                    // That fails the response check and both error recovery results.
                    if (iterationAMS.ExpAMS.AmsElement.Count < 2)
                    {
                        //UUT may not have responded with Data_reset but should have responded with either Hard_Reset (if Error recovery state machine at UUT is ON) or Not_Supported or no response at all.                        
                        DataResetresponseTestResult.UpdateTestDesc(string.Format("UUT failed to respond {0} command", MsgType.Data_Reset.DeclaredName()));
                        DataResetresponseTestResult.UpdateTestResult(TestResult.Fail);

                        ErrorRecoveryTestResult.UpdateTestResult(TestResult.Fail);
                        ErrorRecoveryCheckTestResult.UpdateTestResult(TestResult.Fail);
                    }
                    else
                    {
                        // ObtainedPDMsgIndex of element 0 indexes the total message list; a
                        // negative value is treated as no match.
                        int currentAMSIndex = iterationAMS.ExpAMS.AmsElement[0].ObtainedPDMsgIndex;

                        if (currentAMSIndex >= 0)
                        {
                            ///Atomic Message Data_Reset Sent by Tester to UUT as per AMS where ExpectedMsg is undefined but GlobalIndex is given
                            var msgDataReset = m_ObjConfHelp.StrmServ.ObjCClinestreamer_PortA.GetMessageFromTotallist(currentAMSIndex);
                            if (msgDataReset != null && msgDataReset.msgType == MsgType.Data_Reset)
                            {
                                // The message at that index must be a Data_Reset sent by the
                                // tester; this inner test repeats the type check and adds
                                // IsTesterMsg.
                                if (msgDataReset.msgType == MsgType.Data_Reset && msgDataReset.IsTesterMsg)
                                {
                                    // The search for the UUT's reply starts one past the command's
                                    // global index, so it begins after the command. For example, a
                                    // Data_Reset at global index 40 starts the search at 41.
                                    ValidateMsgSeq validatemsgSeq = new ValidateMsgSeq(MsgType.Data_Reset, true, SopType:SOP_TYPE.SOP, GlobalIdx:msgDataReset.ActualGlobalIndex+1);

                                    ///Find the response to Data_Reset command of  the tester in the msgList(get the goodcrc Index as well)
                                    int goodCrcIndex = -1;
                                    // Returns the UUT's reply and outputs the index of its
                                    // GoodCRC. Null means no reply was found, which makes the
                                    // response check Incomplete.
                                    PDMessage DataResetResponse = m_ObjPD2Helper.GetPDMsgResponseFromList(curentIterationDetail.msgList, validatemsgSeq.iPktIndex, validatemsgSeq, out goodCrcIndex, true, true);
                                    if (DataResetResponse != null)
                                    {
                                        //Confirm UUT response for Data_Reset command from Tester
                                        bool DataResetvalidation = uSB4_Helper.ValidateDataResetResponse(DataResetresponseTestResult, DataResetResponse);

                                        // A rejected reply skips this condition's recovery timing
                                        // and sets isNextStepReq to false, so Validate runs no
                                        // further conditions.
                                        if (DataResetvalidation)
                                        {
                                            //Verify the GoodCRC response to the Accept message
                                            bool CurrentGoodCRC = false;
                                            PDMessage ackMessage = null;
                                            // Looks for the GoodCRC after the reply, passing
                                            // MsgType.Accept as the expected type; goodCrcIndex
                                            // from the earlier search is overwritten here.
                                            ackMessage = PDStateMachine.VerifyGoodCRCresponse(curentIterationDetail.msgList, MsgType.Accept, DataResetResponse.ActualGlobalIndex, false, out goodCrcIndex, out CurrentGoodCRC);
                                            if (ackMessage != null)
                                            {
                                                // Condition 0 times recovery from the next
                                                // Get_Sink_Cap AMS; other conditions time it from
                                                // the Data_Reset reply itself.
                                                if (testCondition == 0)
                                                {
                                                    ValidateGetSinkCapMsg(iterationAMS.AmsIndex, curentIterationDetail, ErrorRecoveryTestResult);
                                                }
                                                else
                                                {
                                                    ValidateErrorRecovery(curentIterationDetail, DataResetResponse, ErrorRecoveryCheckTestResult, PDSpecLimits.tDataResetFailUFP_Max_InSec);

                                                }
                                            }
                                            else
                                            {
                                                // No GoodCRC, so the response is Incomplete and
                                                // recovery is not evaluated. The description goes to
                                                // the recovery check result, which is attached only
                                                // when the condition is not 0.
                                                ErrorRecoveryCheckTestResult.UpdateTestDesc($"Check the {OriginType.Tester.DeclaredName()} initiated {MsgType.GoodCRC.DeclaredName()} command and confirm the failure", -1);
                                                DataResetresponseTestResult.UpdateTestResult(TestResult.Incomplete);
                                                ErrorRecoveryTestResult.UpdateTestResult(TestResult.NS);
                                                ErrorRecoveryCheckTestResult.UpdateTestResult(TestResult.NS);
                                            }

                                        }
                                        else
                                        {
                                            //The next test steps shall not be executed, so mark the remaining test results as NS
                                            isNextStepReq = false;
                                            ErrorRecoveryTestResult.UpdateTestResult(TestResult.NS);
                                            ErrorRecoveryCheckTestResult.UpdateTestResult(TestResult.NS);
                                        }

                                    }
                                    else
                                    {
                                        DataResetresponseTestResult.UpdateTestDesc("Check the Tester initiated command and confirm the failure");
                                        DataResetresponseTestResult.UpdateTestResult(TestResult.Incomplete);
                                        ErrorRecoveryTestResult.UpdateTestResult(TestResult.NS);
                                        ErrorRecoveryCheckTestResult.UpdateTestResult(TestResult.NS);
                                    }
                                }
                                else
                                {
                                    // The Data_Reset at that index was not sent by the tester.
                                    DataResetresponseTestResult.UpdateTestDesc("Check the AMS index and check ID");
                                    DataResetresponseTestResult.UpdateTestResult(TestResult.Incomplete);
                                    ErrorRecoveryTestResult.UpdateTestResult(TestResult.NS);
                                    ErrorRecoveryCheckTestResult.UpdateTestResult(TestResult.NS);
                                }
                            }
                            else
                            {
                                // The message at that index is missing or of another type.
                                DataResetresponseTestResult.UpdateTestDesc("Check the AMS index and check ID");
                                DataResetresponseTestResult.UpdateTestResult(TestResult.Incomplete);
                                ErrorRecoveryTestResult.UpdateTestResult(TestResult.NS);
                                ErrorRecoveryCheckTestResult.UpdateTestResult(TestResult.NS);
                            }
                        }
                        else
                        {
                            // The first AMS element has no matched message index.
                            DataResetresponseTestResult.UpdateTestDesc("Check the AMS index and check ID");
                            DataResetresponseTestResult.UpdateTestResult(TestResult.Incomplete);
                            ErrorRecoveryTestResult.UpdateTestResult(TestResult.NS);
                            ErrorRecoveryCheckTestResult.UpdateTestResult(TestResult.NS);
                        }
                    }
                }
                else
                {
                    // Condition-level Incomplete when no Data_Reset AMS was found; the child
                    // results are still attached below.
                    valTestResult.UpdateTestResult(TestResult.Incomplete);
                    valTestResult.UpdateTestDesc(string.Format("Tester failed to initiate {0}", MsgType.Data_Reset.DeclaredName()));
                }

                m_ObjPD2Helper.AddTestResult(valTestResult, DataResetresponseTestResult);
                // Only the error recovery result that belongs to this condition's check ID is
                // attached.
                if (testCondition == 0)
                {
                    m_ObjPD2Helper.AddTestResult(valTestResult, ErrorRecoveryTestResult);
                }
                else
                {
                    m_ObjPD2Helper.AddTestResult(valTestResult, ErrorRecoveryCheckTestResult);
                }
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
           
        }

        /// <summary>
        /// Looks up the SOP Get_Sink_Cap AMS with compliance status and ErrorRecovery secondary
        /// status, using stAMS, the index of the Data_Reset AMS, as the starting AMS. It then times
        /// the UUT's recovery from the first message of that AMS. A missing AMS or a wrong message
        /// type gives Incomplete; an AMS with no reply gives Fail.
        /// </summary>
        private void ValidateGetSinkCapMsg(int stAMS,
               CurrentIterationDetails curentIterationDetail, PDTestResult errRecTestResult)
        {
            try
            {
                GetDesiredAMS_Param getDesiredAMSParam = new GetDesiredAMS_Param(stAMS, curentIterationDetail.iSPAmsList, AMSName.Get_Sink_Cap, SOP_TYPE.SOP);
                AtomicMessageSequence desiredAMS = m_ObjPD2Helper.GetDesiredAMS(getDesiredAMSParam, true, 0, AMSStatus.Compliance, false, true, AMSStatus_Secondary.ErrorRecovery);
                if (desiredAMS != null)
                {
                    // Fewer than two elements means the Get_Sink_Cap drew no reply, which fails
                    // error recovery; the early return skips the timing.
                    if (desiredAMS.ExpAMS.AmsElement.Count < 2)
                    {
                        errRecTestResult.UpdateTestDesc($"UUT failed to respond {MsgType.Get_Sink_Cap.DeclaredName()} command");
                        errRecTestResult.UpdateTestResult(TestResult.Fail);
                        return;
                    }

                    int currentAMSIndex = desiredAMS.ExpAMS.AmsElement[0].ObtainedPDMsgIndex;

                    if (currentAMSIndex >= 0)
                    {
                        var msgGsc = m_ObjConfHelp.StrmServ.ObjCClinestreamer_PortA.GetMessageFromTotallist(currentAMSIndex);
                        if (msgGsc != null && msgGsc.msgType == MsgType.Get_Sink_Cap)
                        {
                            // Timing is measured from the end of this Get_Sink_Cap against the
                            // tCtsErrorRecovery_InSec limit.
                            ValidateErrorRecovery(curentIterationDetail, msgGsc, errRecTestResult, PDSpecLimits.tCtsErrorRecovery_InSec);
                        }
                        else
                        {
                            errRecTestResult.UpdateTestDesc($"Check the AMS {AMSName.Get_Sink_Cap.DeclaredName()} and confirm the failure");
                            errRecTestResult.UpdateTestResult(TestResult.Incomplete);
                        }
                    }
                    else
                    {
                        errRecTestResult.UpdateTestDesc($"Check the AMS {AMSName.Get_Sink_Cap.DeclaredName()} and confirm the failure");
                        errRecTestResult.UpdateTestResult(TestResult.Incomplete);
                    }
                }
                else
                {
                    errRecTestResult.UpdateTestDesc($"Check the AMS {AMSName.Get_Sink_Cap.DeclaredName()} and confirm the failure");
                    errRecTestResult.UpdateTestResult(TestResult.Incomplete);
                }
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
        }

        /// <summary>
        /// Searches from stPDMessage's global index for a UUT Hard_Reset, and if none is found, for
        /// a Not_Supported on SOPpp. The check passes when that message starts more than 0 and at
        /// most tInterval seconds after stPDMessage stops. For example, a trigger stopping at 2.500
        /// s and a Hard_Reset starting at 2.515 s give 0.015 s, logged as 15 mS, which passes when
        /// tInterval is at least 0.015. If neither message is found, the result is Fail.
        /// </summary>
        private void ValidateErrorRecovery(CurrentIterationDetails objCurentIterationDetail, PDMessage stPDMessage, PDTestResult errRecTestResult, double tInterval)
        {
            try
            {
                double timeElapsed = 0;
                //Check UUT side initiating the error recovery. based on expected tinterval values
                ValidateMsgSeq validatemsgSeq = new ValidateMsgSeq(MsgType.Hard_Reset, false, SopType: SOP_TYPE.Hard_Reset, GlobalIdx:stPDMessage.ActualGlobalIndex);
                
                PDMessage Hard_Reset_response_msg_1 = m_ObjPD2Helper.GetPDMsgFromList(objCurentIterationDetail.msgList, validatemsgSeq, validatemsgSeq.iPktIndex, true, 0);

                //Check UUT side or support tester initiating the error recovery
                if (Hard_Reset_response_msg_1 == null)
                {
                    validatemsgSeq = new ValidateMsgSeq(MsgType.Not_Supported, false, SopType: SOP_TYPE.SOPpp, GlobalIdx: stPDMessage.ActualGlobalIndex);

                    Hard_Reset_response_msg_1 = m_ObjPD2Helper.GetPDMsgFromList(objCurentIterationDetail.msgList, validatemsgSeq, validatemsgSeq.iPktIndex, true, 0);
                }

                if (Hard_Reset_response_msg_1 != null)
                {
                    // Start of the response minus the end of the trigger; a response that starts
                    // before the trigger ends gives zero or a negative value and fails.
                    timeElapsed = Hard_Reset_response_msg_1.dStartTime - stPDMessage.dStopTime;
                    if (timeElapsed > 0 && timeElapsed <= tInterval)
                    {
                        errRecTestResult.UpdateTestResult(TestResult.Pass);
                    }
                    else
                    {
                        errRecTestResult.UpdateTestResult(TestResult.Fail);
                    }
                    // Written for both pass and fail, converting seconds to mS rounded to four
                    // decimals.
                    errRecTestResult.UpdateTestDesc($"{OriginType.UUT.DeclaredName()} did error recovery at {Math.Round(timeElapsed * 1000, 4)} mS after recieving the {stPDMessage.msgType.DeclaredName()}");
                }
                else
                {
                    errRecTestResult.UpdateTestDesc($"{OriginType.UUT.DeclaredName()} failed to do error recovery");
                    errRecTestResult.UpdateTestResult(TestResult.Fail);
                }

            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
        }

    }
}
