/*
 * Judges one captured USB PD run per test condition in which the unit under test must answer a
 * Vconn swap, respond to a tester-sent Data_Reset, and then send a cable reset or Vconn swap on a
 * cable SOP within the tVCONNSourceDischarge limits. PreConfigure runs the base setup only when
 * two USB4 VIF fields pass. Validate calls ValidateFWConfig once per supported PD mode.
 * ValidateFWConfig cuts the port A capture down to that condition's window and runs three checks
 * in a chain. A later check is evaluated only when the earlier one succeeds; otherwise it is
 * marked Undefined or Fail according to why the chain stopped.
 */
using System;
using System.Collections.Generic;
using System.Windows.Media.Effects;
using AppFrameWork;
using SelvaDex;
using NorveVo;
using NorveVo.AMS_validation;
using TestCaseHelper;
using USB_PDModule;
using USB_PDModule.USBPD_Rev2.USB4;

namespace USB_PDModule.USBPD_Rev2.USB4 {
    /// <summary>
    /// Supplies the configuration and validation overrides for this test case on top of
    /// USBPD_2_TestCase, and reuses its m_ObjConfHelp capture and m_ObjPD2Helper search helpers.
    /// </summary>
    class TEST_PD_USB4_DRST_7_Data_reset_command_response_of_DFP_UUT_UFP_Sourcing_Vconn_VCONNDischargeTimer_expiry_check : USBPD_2_TestCase {
        /// <summary>
        /// Created in the constructor and used for both the VIF reading and the USB4-specific Vconn
        /// swap and Data_Reset response checks.
        /// </summary>
        USB4_Helper uSB4_Helper;
        public override SupportedPDMode m_SupportedPDVersion { get; set; }

        public TEST_PD_USB4_DRST_7_Data_reset_command_response_of_DFP_UUT_UFP_Sourcing_Vconn_VCONNDischargeTimer_expiry_check(TestCaseDetails objtstCaseDetails, USBPDConfigHelper tstrUtil, PDValidationHelper valHelper)
            : base(objtstCaseDetails, tstrUtil, valHelper) {
            // Starts at PD3_0, but the property is publicly settable, so other code can change it
            // after construction.
            m_SupportedPDVersion = SupportedPDMode.PD3_0;//By Default
            // Read once at construction, not at validation time.
            IsFWImple = AppFrameWork.FWAppObj.FWHost.PDMCurrentTestFWImpl;
            uSB4_Helper = new USB4_Helper(tstrUtil, valHelper);
        }

        public override bool ConstructAfterPDCMessageGroup() {
            bool Result = false;
            try {
             
            } catch (Exception ex) {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }

            return Result;
        }

        /// <summary>
        /// Returns true only when both VIF checks pass and base.PreConfigure succeeds; any
        /// exception is logged and gives false.
        /// </summary>
        public override bool PreConfigure() {
            bool Result = false;
            try {
                // check the VIF details
                //Reading USB4 VIF
                uSB4_Helper.ReadVIFData();
                // Both field checks run before the if and both receive ObjTestResults, so each can
                // record its own outcome even when the other fails.
                bool USB4FieldParsing = uSB4_Helper.USB4VIFFieldCheck(ObjTestResults, USB_PD_Module_C2_Enums.USB4_Ssopcl_Supported);
                bool USB4VconnSrcSupport = uSB4_Helper.USB4VIFFieldCheck(ObjTestResults, USB_PD_Module_C2_Enums.USB4_Vconn_Source);
                if (USB4FieldParsing && USB4VconnSrcSupport) {
                    Result = base.PreConfigure();
                }
                // Sits outside the if, so the sampling ratio is applied even when the VIF gate
                // fails and the base pre-configuration is skipped.
                m_ObjConfHelp.DEFAULT_SUB_SAMPLING_RATIO = (int)ModuleHelper.SetSamplingRatio(50);
            } catch (Exception ex) {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
            return Result;

        }

        public override bool Configure() {
            bool Result = false;
            try {
                // Nothing is added to the base configuration; an exception from it is logged and
                // reported as false.
                Result = base.Configure();
            } catch (Exception ex) {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
            return Result;
        }

        public override PDTestResult Validate() {
            // The parent result collects one child result per test condition.
            PDTestResult PDCTestResultObj = new PDTestResult(TestValidationPriority.ValidatePriority1);
            try {
                // The base validation runs first; its return value is not used here.
                base.Validate();
                // Indexed by the loop counter, so the keys must run 0 to Count-1. A missing key
                // throws, and the catch then stops validation of the remaining conditions.
                Dictionary<Int32, PDModeDetails> dictPD2Details = m_ObjPD2Helper.m_SupportedPDModes_Details.DictPDModeIndex;
                for (int i = 0; i < dictPD2Details.Count; i++) {
                    PDTestResult PDC_Rev2TestResult = new PDTestResult("PD3 Mode", "");
                    PDC_Rev2TestResult.TestName = dictPD2Details[i].TestConditionName;
                    // Fills the child result, which is attached to the parent on the next line
                    // whether or not the checks passed.
                    ValidateFWConfig(PDC_Rev2TestResult, i);
                    PDCTestResultObj.AddTest(PDC_Rev2TestResult);
                }
            } catch (Exception ex) {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
            return PDCTestResultObj;
        }
     
        public void ValidateFWConfig(PDTestResult valTestResult, int testCondition) {
            try {
                // Only the port A capture is examined, both the assembled AMS list and the flat
                // message list.
                List<AtomicMessageSequence> lstObservedAMS = m_ObjConfHelp.StrmServ.GetAMSList_PortA;
                List<PDMessage> AllMsgList = m_ObjConfHelp.StrmServ.ObjCClinestreamer_PortA.TotalmsgList;
                int stAMS = -1;
                int spAMS = -1;
                // Start and stop indices bound this condition's slice of the AMS list; the message
                // indices on the next call bound its slice of the full message list.
                m_ObjPD2Helper.m_SupportedPDModes_Details.GetAMSStSpInd(testCondition, out stAMS, out spAMS, lstObservedAMS);
                int stMsg, spMsg;
                m_ObjPD2Helper.m_SupportedPDModes_Details.GetAssertionPacketStSpInd(testCondition, out stMsg, out spMsg, AllMsgList);

                // Every later search works on this windowed view, so messages from other
                // conditions are not matched.
                CurrentIterationDetails CurrentIterMessages = new CurrentIterationDetails(AllMsgList, stMsg, spMsg, lstObservedAMS, stAMS, spAMS);

                // Results #1, #2 and #3 follow the order of the checks below, and all three are
                // added at the end on every path that does not throw.
                PDTestResult TstCondDRSTVconnSwpCommandToUut = new PDTestResult($"{MsgType.Vconn_Swap_Command.DeclaredName()} command response check", "TEST.PD.USB4.DRST.7#1");
                PDTestResult TstCondDRSTDataResetCommandResponseToUut = new PDTestResult($"{MsgType.Data_Reset.DeclaredName()} command response check", "TEST.PD.USB4.DRST.7#2");
                PDTestResult TstCondDRSTVconnDischargeErrorRecovery = new PDTestResult($"Error recovery check", "TEST.PD.USB4.DRST.7#3");

                // The entry is appended to the helper's shared IgnoreList. Each call of this
                // method appends another, so N conditions add N entries.
                ComValIgnMod comValIgnMod = new ComValIgnMod(index: -1, isAMS: true, isGoodCRCNotExp: false,
                                       commonCheck: CommonValTypeEn.MessageCheck,
                                       ignElements: null, skipAMS: AMSName.VCONN_SWP, skipMsg: MsgType.Not_Supported, vdmCmd: VDM_CMD.Exit_Mode, vdmCmdTy: VDM_CMD_Type.INIT);
                m_ObjPD2Helper.IgnoreList.Add(comValIgnMod);

                // Set through ref by ValidateVconnSwapMessage; only true opens checks 2 and 3.
                bool validateVconnSwapResponse = false;
                //Get Vconn Swap Command response from UUT
                int CheckID = 1, IterId = 0, AMSSeqInd = 0;
                // CheckID picks which expected sequence of the condition to locate. The result may
                // be null and is passed on as found.
                AtomicMessageSequence findMsg = m_ObjPD2Helper.FindAMSForCheckID(valTestResult, CheckID, CurrentIterMessages, out IterId, out AMSSeqInd, AMSName.DATA_RESET);
                uSB4_Helper.ValidateVconnSwapMessage(findMsg, CurrentIterMessages, TstCondDRSTVconnSwpCommandToUut, ref validateVconnSwapResponse);
                if (validateVconnSwapResponse) {
                    CheckID = 2;
                    IterId = 0; AMSSeqInd = 0;
                    AtomicMessageSequence findUutInitiatedData_Reset = m_ObjPD2Helper.FindAMSForCheckID(valTestResult, CheckID, CurrentIterMessages, out IterId, out AMSSeqInd, AMSName.DATA_RESET);
                    if (findUutInitiatedData_Reset != null) {
                        // Needs more than one element. Element 0 holds the position of the first
                        // matched message in the total list, and a negative value means it was
                        // never matched.
                        if (findUutInitiatedData_Reset.ExpAMS.AmsElement.Count > 1) {
                            int matchIndex = findUutInitiatedData_Reset.ExpAMS.AmsElement[0].ObtainedPDMsgIndex;
                            if (matchIndex >= 0) {
                                PDMessage getmsg = m_ObjConfHelp.StrmServ.ObjCClinestreamer_PortA.GetMessageFromTotallist(matchIndex);
                                if (getmsg != null) {
                                    // The anchor must be a Data_Reset sent by the tester. Anything
                                    // else means the stimulus itself is doubtful, so the later
                                    // checks become Undefined rather than Fail.
                                    if (getmsg.msgType == MsgType.Data_Reset && getmsg.IsTesterMsg) {
                                        // The search starts on the packet after the tester's
                                        // Data_Reset. For example, if that message sits at global
                                        // index 120, the UUT response is looked for from 121 on.
                                        ValidateMsgSeq validateMsgSeq = new ValidateMsgSeq(MsgType.Data_Reset, true, SOP: SOP_TYPE.SOP_Default, iPktIndex: getmsg.ActualGlobalIndex + 1, sec_Command: MsgTypeSec.Data_Rst_Req);
                                        int nextIndex = -1;
                                        PDMessage DataRstDUTResponseMessage = m_ObjPD2Helper.GetPDMsgResponseFromList(CurrentIterMessages.msgList, validateMsgSeq.iPktIndex, validateMsgSeq, out nextIndex);
                                        if (DataRstDUTResponseMessage != null) {
                                            // Check 2 is judged inside the helper, and only its
                                            // boolean result decides whether check 3 goes on.
                                            bool ValidateData_Response = uSB4_Helper.ValidateDataResetResponse(TstCondDRSTDataResetCommandResponseToUut, DataRstDUTResponseMessage);
                                            if (ValidateData_Response) {
                                                bool IsObservedMsgREgConsumed = false;
                                                // The GoodCRC that acknowledges the UUT response is
                                                // the start time for the discharge timing check.
                                                PDMessage DataRst_CR = PDStateMachine.VerifyGoodCRCresponse(CurrentIterMessages.msgList, MsgType.GoodCRC, DataRstDUTResponseMessage.ActualGlobalIndex, false, out nextIndex, out IsObservedMsgREgConsumed);
                                                if (DataRst_CR != null) {
                                                    /*Possible failure Modes
                                                    * Vconn Discharge or Source - Power Source is not turnedoff
                                                    * tVCONNDischargeTimer times out - Not sending Cablem reset*/
                                                    ValidateMsgSeq validateMsgSeqWithTesterFlag = new ValidateMsgSeq(MsgType.CBL_Reset, SOP: SOP_TYPE.SOP_PRIME, iPktIndex: DataRstDUTResponseMessage.ActualGlobalIndex, sec_Command: MsgTypeSec.Data_Rst_Req);
                                                    PDMessage vSrcDisableWithFlag = m_ObjPD2Helper.GetPDMsgFromList(CurrentIterMessages.msgList, validateMsgSeqWithTesterFlag, validateMsgSeqWithTesterFlag.iPktIndex, true);
                                                    if (vSrcDisableWithFlag == null) {
                                                        // If no cable reset is found, falls back to a
                                                        // Vconn_Swap on SOP'' and searches without the
                                                        // tester flag.
                                                        validateMsgSeqWithTesterFlag = new ValidateMsgSeq(MsgType.Vconn_Swap, SOP: SOP_TYPE.SOP_PRIME_PRIME, iPktIndex: DataRstDUTResponseMessage.ActualGlobalIndex, sec_Command: MsgTypeSec.Data_Rst_Req);
                                                        vSrcDisableWithFlag = m_ObjPD2Helper.GetPDMsgFromListWithoutTesterFlag(CurrentIterMessages.msgList, validateMsgSeqWithTesterFlag, validateMsgSeqWithTesterFlag.iPktIndex, true);
                                                    }
                                                    if (vSrcDisableWithFlag != null) {
                                                        // Measures from the GoodCRC to the found message
                                                        // against the tVCONNSourceDischarge limits, and
                                                        // writes the outcome into result #3.
                                                        m_ObjPD2Helper.ValidateType_C_Error_Recovery(DataRst_CR, vSrcDisableWithFlag, PDSpecLimits.tVCONNSourceDischarge_Max_InSec, PDSpecLimits.tVCONNSourceDischarge_Min_InSec, PDSpecLimits.tVCONNSourceDischarge_Max_InSec
                                                            , TstCondDRSTVconnDischargeErrorRecovery);
                                                    } else {
                                                        TstCondDRSTVconnDischargeErrorRecovery.UpdateTestDesc($"UUT failed to respond {DataRst_CR.msgType.DeclaredName()} command", -1);
                                                        TstCondDRSTVconnDischargeErrorRecovery.UpdateTestResult(TestResult.Fail);
                                                    }
                                                } else {
                                                    //Error recovery faill
                                                    TstCondDRSTVconnDischargeErrorRecovery.UpdateTestDesc($"Check the Tester initiated command and confirm the failure");
                                                    // A missing GoodCRC leaves the timing start unknown,
                                                    // so result #3 becomes Undefined instead of Fail.
                                                    TstCondDRSTVconnDischargeErrorRecovery.UpdateTestResult(TestResult.Undefined);
                                                }
                                            } else {
                                                // Only result #3 is set here. Result #2 keeps
                                                // whatever ValidateDataResetResponse recorded.
                                                TstCondDRSTVconnDischargeErrorRecovery.UpdateTestResult(TestResult.Fail);
                                            }
                                        } else {
                                            // The tester's Data_Reset got no UUT response in the
                                            // window, so both dependent checks fail.
                                            TstCondDRSTDataResetCommandResponseToUut.UpdateTestDesc($"UUT failed to respond {getmsg.msgType.DeclaredName()} command");
                                            TstCondDRSTDataResetCommandResponseToUut.UpdateTestResult(TestResult.Fail);
                                            TstCondDRSTVconnDischargeErrorRecovery.UpdateTestResult(TestResult.Fail);
                                        }
                                    } else {
                                        TstCondDRSTDataResetCommandResponseToUut.UpdateTestDesc($"Check the Tester initiated command and confirm the failure");
                                        TstCondDRSTDataResetCommandResponseToUut.UpdateTestResult(TestResult.Undefined);
                                        TstCondDRSTVconnDischargeErrorRecovery.UpdateTestResult(TestResult.Undefined);
                                    }
                                } else {
                                    // The stored index did not resolve to a message, so the
                                    // outcome cannot be judged and both checks are Undefined.
                                    TstCondDRSTDataResetCommandResponseToUut.UpdateTestDesc($"Check the AMS index and check ID");
                                    TstCondDRSTDataResetCommandResponseToUut.UpdateTestResult(TestResult.Undefined);
                                    TstCondDRSTVconnDischargeErrorRecovery.UpdateTestResult(TestResult.Undefined);
                                }
                            } else {
                                // A negative match index means the first expected message was
                                // never observed.
                                TstCondDRSTDataResetCommandResponseToUut.UpdateTestDesc($"Check the AMS index and check ID");
                                TstCondDRSTDataResetCommandResponseToUut.UpdateTestResult(TestResult.Undefined);
                                TstCondDRSTVconnDischargeErrorRecovery.UpdateTestResult(TestResult.Undefined);
                            }
                        } else {
                            // The sequence was found but has at most one matched element, so the
                            // UUT is treated as not responding and both checks fail.
                            TstCondDRSTDataResetCommandResponseToUut.UpdateTestDesc($"UUT failed to respond {MsgType.Data_Reset.DeclaredName()} command");
                            TstCondDRSTDataResetCommandResponseToUut.UpdateTestResult(TestResult.Fail);
                            TstCondDRSTVconnDischargeErrorRecovery.UpdateTestResult(TestResult.Fail);
                        }
                    } else {
                        // No Data_Reset sequence was found for CheckID 2, so the stimulus is in
                        // doubt and both checks are Undefined.
                        TstCondDRSTDataResetCommandResponseToUut.UpdateTestDesc($"Tester failed to initiate {MsgType.Data_Reset.DeclaredName()}");
                        TstCondDRSTDataResetCommandResponseToUut.UpdateTestResult(TestResult.Undefined);
                        TstCondDRSTVconnDischargeErrorRecovery.UpdateTestResult(TestResult.Undefined);
                    }
                    
                } else if (!validateVconnSwapResponse && TstCondDRSTVconnSwpCommandToUut.TestResult == TestResult.Undefined) {
                    TstCondDRSTDataResetCommandResponseToUut.UpdateTestResult(TestResult.Undefined);
                    TstCondDRSTVconnDischargeErrorRecovery.UpdateTestResult(TestResult.Undefined);
                } else {
                    //Command was not sent from tester...hence fail
                    TstCondDRSTDataResetCommandResponseToUut.UpdateTestResult(TestResult.Fail);
                    TstCondDRSTVconnDischargeErrorRecovery.UpdateTestResult(TestResult.Fail);
                }
                // All three results are attached to the condition's result whatever path was taken
                // above.
                m_ObjPD2Helper.AddTestResult(valTestResult, TstCondDRSTVconnSwpCommandToUut);
                m_ObjPD2Helper.AddTestResult(valTestResult, TstCondDRSTDataResetCommandResponseToUut);
                m_ObjPD2Helper.AddTestResult(valTestResult, TstCondDRSTVconnDischargeErrorRecovery);
            } catch (Exception ex) {
                // An exception is logged and swallowed. If it happens before the AddTestResult
                // calls, this condition's child result gets none of the three checks.
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
        }
    }
}
