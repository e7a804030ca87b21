/*
 * Checks how a UUT handles a DR_Swap before and during USB4 mode, using the PD traffic captured on
 * port A. PreConfigure runs the base setup only when two USB4 VIF field checks pass. Validate then
 * calls ValidateFWConfig once per supported PD mode entry, and each call adds one child result.
 * Inside it, check #1 (DR_Swap), check #3 (the Tester's Enter_USB), check #4 (DR_Swap in USB4
 * mode) and #11 (Data_Reset) are chained, so a later check runs only when the earlier one
 * succeeded and otherwise copies its result. Check IDs are resolved to atomic message sequences
 * within the current iteration's index window, and their elements are resolved to messages in the
 * port A message list.
 */
using AppFrameWork;
namespace USB_PDModule.USBPD_Rev2.USB4.Enter_USB
{
    using SelvaDex;
    using NorveVo.AMS_validation;
    using System;
    using System.Collections.Generic;
    using System.Reflection;
    using TestCaseHelper;

    using AMSName = NorveVo.AMS_validation.AMSName;
    using AmsStatus = NorveVo.AMS_validation.AMSStatus;

    /// <summary>
    /// This test case verifies the UUT response to DR_Swap PD messages before and after entering USB4 mode.
    /// </summary>
    internal class TEST_PD_USB4_EUSB_4_DR_Swap_after_Entering_USB4_Mode_entry : USBPD_2_TestCase
    {

		/// <summary>
		/// Built in the constructor from the same config and validation helpers that go to the base
		/// class; PreConfigure uses it to read the two USB4 VIF fields that gate the whole test.
		/// </summary>
		private USB4_Helper uSB4_Helper;

        public override SupportedPDMode m_SupportedPDVersion { get; set; }


        /// <summary>
        /// Constructor to intialize the variables
        /// </summary>
        /// <param name="objtstCaseDetails">Testcase detail</param>
        /// <param name="tstrUtil">PDConfigHelper object</param>
        /// <param name="valHelper">PDValidationHelper object</param>
        public TEST_PD_USB4_EUSB_4_DR_Swap_after_Entering_USB4_Mode_entry(TestCaseHelper.TestCaseDetails objtstCaseDetails, USBPDConfigHelper tstrUtil, PDValidationHelper valHelper)
            : base(objtstCaseDetails, tstrUtil, valHelper)
        {
			// Fixed to PD3 here, so every instance reports PD3 support whatever the constructor
			// arguments are.
			m_SupportedPDVersion = SupportedPDMode.PD3;
            // Read once from the host when the test case is created.
            IsFWImple = AppFrameWork.FWAppObj.FWHost.PDMCurrentTestFWImpl;
			uSB4_Helper = new USB4_Helper(tstrUtil, valHelper);
		}

        /// <summary>
        /// Constructs and initializes the message group to be sent by the UUT after PD message detection condition
        /// </summary>
        /// <returns></returns>
        public override bool ConstructAfterPDCMessageGroup()
        {
            bool blmsgGroup = false;

            try
            {
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }

            return blmsgGroup;
        }

		/// <summary>
		/// Instructs UUT to enter PDC mode and sets the response for the messages matching detectCriteria bytes to be sent in response to the message
		/// </summary>
		/// <returns></returns>
		public override bool PreConfigure()
		{
			// Stays false unless both VIF checks pass and the base pre-configuration succeeds; for
			// example, if the _00222 check passes but the _00219 check fails, false is returned
			// and base.PreConfigure is never called.
			bool preConfig = false;
			bool getIFace_8_Field = false;
			bool getIE_41_Field = false;
			try
			{
				// Both checks run even when the first one fails, because neither result
				// short-circuits the other before the combined test below.
				getIFace_8_Field = uSB4_Helper.USB4VIFFieldCheck(ObjTestResults, SelvaDex.USB_PD_Module_C2_Enums.MFR0223_USBPD_TC_00222_Check_VIF_Field_for_USB4_Router_TC);
				getIE_41_Field = uSB4_Helper.USB4VIFFieldCheck(ObjTestResults, SelvaDex.USB_PD_Module_C2_Enums.MFR0223_USBPD_TC_00219_Check_VIF_Field_for_USB4_DFP_Device);
				if (getIFace_8_Field && getIE_41_Field)
				{ 
					preConfig = base.PreConfigure();
				}
			}
			catch (Exception ex)
			{
				PDValidationHelper.LogExceptionIntoDebugLogger(ex);
			}
			return preConfig;
		}

        /// <summary>
        /// This method configures the tester for the test
        /// </summary>
        /// <returns>true on success</returns>
        public override bool Configure()
        {
            bool configure = false;          
            try
            {
                // Adds no test-specific setup; the result is whatever the base configuration
                // returns, or false if it throws.
                configure = base.Configure();
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
            return configure;
        }

        /// <summary>
        /// This method will validates the PDSequence if it needs for validation
        /// </summary>
        /// <returns></returns>
        public override PDTestResult Validate()
        {
            // The parent result collects one child per test condition; if an exception escapes,
            // the children added before it are still returned.
            PDTestResult testResult = new PDTestResult("Verify Cable UUT response for Enter_USB PD Message", "");
            try
            {
                // The base result is discarded; only the per-condition children built below are
                // returned.
                base.Validate();
                Dictionary<int, PDModeDetails> dictSupportedPDMode = m_ObjPD2Helper.m_SupportedPDModes_Details.DictPDModeIndex;
                // The dictionary is indexed by the loop counter, so its keys must run from 0 to
                // Count-1; a gap throws KeyNotFoundException, which the catch logs, ending the
                // loop with only the children added so far.
                for (int itrTestCaseId = 0; itrTestCaseId < dictSupportedPDMode.Count; itrTestCaseId++)
                {
                    PDTestResult valResult = new PDTestResult("PD3 Mode", "");
                    // The placeholder name is replaced by the condition's own name, so each child
                    // is labelled by its test condition.
                    valResult.TestName = dictSupportedPDMode[itrTestCaseId].TestConditionName;
                    ValidateFWConfig(valResult, itrTestCaseId);
                    // ValidateFWConfig catches its own exceptions, so the child is added even when
                    // its validation failed partway.
                    testResult.AddTest(valResult);
                }
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
           
            return testResult;
        }

        /// <summary>
        /// This method will validate the DR_Swap and Enter_USB PD messages
        /// </summary>
        /// <param name="valTestResult"></param>
        /// <param name="testCondition"></param>
        public void ValidateFWConfig(PDTestResult valTestResult, int testCondition)
        {
            try
            {
                // Both lists come from port A; AMS elements refer to messages through obtained
                // indexes that are later resolved with GetMessageFromTotallist.
                List<AtomicMessageSequence> lstAMS = m_ObjConfHelp.StrmServ.GetAMSList_PortA;
                List<PDMessage> msgList = m_ObjConfHelp.StrmServ.ObjCClinestreamer_PortA.TotalmsgList;
                int StAmsIndex = -1;
                int SPAmsIndex = -1;
                // Narrows the AMS and message lists to the window for this test condition; the
                // start and stop indices travel together in CurrentIterationDetails, so every
                // later lookup stays within the same iteration.
                m_ObjPD2Helper.m_SupportedPDModes_Details.GetAMSStSpInd(testCondition, out StAmsIndex, out SPAmsIndex, lstAMS, false);
                m_ObjPD2Helper.m_SupportedPDModes_Details.GetAssertionPacketStSpInd(testCondition, out int stAssertionIndex, out int spAssertionIndex, msgList, false);

				CurrentIterationDetails objCurrentIterationDetail = new CurrentIterationDetails(msgList, stAssertionIndex, spAssertionIndex, lstAMS, StAmsIndex, SPAmsIndex);
                // Four sub-results map to assertions #1, #3, #4 and #11; all four are added to
                // valTestResult at the end, whichever path is taken.
                PDTestResult valDRSwapResult = new PDTestResult($"{MsgType.DR_Swap.DeclaredName()} PD Message response check", "TEST.PD.USB4.EUSB.4#1");
                PDTestResult valEnterUSBResult = new PDTestResult($"Tester {MsgType.Enter_USB.DeclaredName()} PD Message response check", "TEST.PD.USB4.EUSB.4#3");
                PDTestResult valDRSwapInUSB4Result = new PDTestResult($"{MsgType.DR_Swap.DeclaredName()} PD Message response check", "TEST.PD.USB4.EUSB.4#4");
                PDTestResult valDataResetResult = new PDTestResult($"Tester {MsgType.Data_Reset.DeclaredName()} PD Message response check", "TEST.PD.USB4.EUSB.4#11");
                // Registers an IgnoreCommonVal entry for all AMS names and message types in the
                // helper's IgnoreList; it is added on every call of this method.
                ComValIgnMod drSwap_As0 = new ComValIgnMod(-1, false, CommonValTypeEn.IgnoreCommonVal, false, null, false, AMSName.AllAMS, MsgType.AllMsg, VDM_CMD.EMCA, VDM_CMD_Type.ResVal4);
                m_ObjPD2Helper.IgnoreList.Add(drSwap_As0);
                valTestResult.SetTestResultUpdatePriority(TestValidationPriority.SECOND);

                // Only the primary Power_Negotiation AMS counts: secondary entries with the same
                // name are skipped by the SecAMSStat test, and the first match in list order is
                // used.
                AtomicMessageSequence powerNegotiationAms = lstAMS.Find(x => x.m_AMSName == AMSName.Power_Negotiation && x.SecAMSStat == AMSStatus_Secondary.None);
                bool isDRSwapValidated = false;
                int checkID = 1;
                PDMessage acceptGoodCRC = null;
                // Only DFP or UFP UUTs get check #1; any other device type is treated as already
                // validated and goes straight to the Enter_USB check.
                if (ModuleHelper.DUTType_P1 == USBPDDeviceType.DFP || ModuleHelper.DUTType_P1 == USBPDDeviceType.UFP)
                {
                    // Check #1 needs a UUT-initiated Power_Negotiation that did not fail; a
                    // missing, Tester-initiated or failed negotiation marks the DR_Swap check
                    // NotApplicable and blocks the later checks.
                    if (powerNegotiationAms != null && powerNegotiationAms.BIsTesterInit == false && powerNegotiationAms.AMSCompletionStatus != AmsStatus.Fail)
                    {
                        bool isWaitResp = false;
                        // Returns true only when the UUT answered the DR_Swap with Accept and a
                        // GoodCRC followed that Accept.
                        isDRSwapValidated = ValidateDRSwapMsg(valDRSwapResult, objCurrentIterationDetail, checkID, ref isWaitResp, acceptGoodCRC);
                    }
                    else
                    {
                        isDRSwapValidated = false;
                        valDRSwapResult.UpdateTestResult(AppFrameWork.TestResult.NotApplicable);
                        valDRSwapResult.UpdateTestDesc("Please check the packet sequence and confirm the failure.", -1, false);
                    }
                }
                else
                {
                    isDRSwapValidated = true;
                }

                if (isDRSwapValidated)
                {
                    valDRSwapResult.UpdateTestResult(AppFrameWork.TestResult.NotApplicable);
                    checkID = 3;
                    bool isEnterUSBWaitResp = false;
                    // asser10 is false here, so a Reject gives Warning and does not count as
                    // accepted, and a Wait triggers a search for the final reply.
                    bool isEnterUSBAccepted = ValidateTesterEnterUSBSOP(valEnterUSBResult, objCurrentIterationDetail, checkID, ref isEnterUSBWaitResp, false);
                    if (isEnterUSBAccepted)
                    {
                        // Data_Reset #11 has no check of its own and copies the Enter_USB outcome
                        // in both branches.
                        valDataResetResult.UpdateTestResult(valEnterUSBResult.TestResult);
                        checkID = 4;
                        // The return value is ignored because check #4 is judged only by the Hard
                        // Reset search, and the DR_Swap helper returns false on that path.
                        ValidateDRSwapMsg(valDRSwapInUSB4Result, objCurrentIterationDetail, checkID, ref isEnterUSBWaitResp, acceptGoodCRC);
                    }
                    else
                    {
                        // When Enter_USB is not accepted, checks #4 and #11 take its result, for
                        // example Warning after a Reject or Fail when no reply was found.
                        valDRSwapInUSB4Result.UpdateTestResult(valEnterUSBResult.TestResult);
                        valDataResetResult.UpdateTestResult(valEnterUSBResult.TestResult);
                    }
                }
                else
                {
                    // The later checks inherit check #1's result, for example NotApplicable when
                    // the Power_Negotiation precondition failed or Fail when the UUT replied with
                    // Wait.
                    valEnterUSBResult.UpdateTestResult(valDRSwapResult.TestResult);
                    valDRSwapInUSB4Result.UpdateTestResult(valDRSwapResult.TestResult);
                    valDataResetResult.UpdateTestResult(valDRSwapResult.TestResult);
                }

                // Added in assertion order #1, #3, #4, #11.
                m_ObjPD2Helper.AddTestResult(valTestResult, valDRSwapResult);
                m_ObjPD2Helper.AddTestResult(valTestResult, valEnterUSBResult);
                m_ObjPD2Helper.AddTestResult(valTestResult, valDRSwapInUSB4Result);
                m_ObjPD2Helper.AddTestResult(valTestResult, valDataResetResult);
			}
			catch (Exception ex)
            {
				// Exceptions are logged and swallowed; because the four sub-results are added only
				// at the end, an exception anywhere above leaves all four out of valTestResult.
				PDValidationHelper.LogExceptionIntoDebugLogger(ex);
			}
        }



        #region ValidateHelperMethod

        /// <summary>
        /// This method will validates the UUT response for the DR_Swap PD message
        /// </summary>
        /// <param name="drSwapTestResult">Object for storing the Validation result of DR_Swap PD message</param>
        /// <param name="objCurrentIterationDetail">Object of CurrentIterationDetails type which contains important details</param>
        /// <param name="checkID">The AtomicMessageSequence with CheckID number corresponding to the DR_Swap to be validated</param>
        /// <param name="isWaitResp">true if the UUT responded with Wait</param>
        /// <param name="acceptGoodCRC">GoodCRC message for the Accept message</param>
        /// <returns>true if the UUT accepted the DR_Swap</returns>
        private bool ValidateDRSwapMsg(PDTestResult drSwapTestResult, CurrentIterationDetails objCurrentIterationDetail, int checkID, ref bool isWaitResp, PDMessage acceptGoodCRC)
        {
            // Defaults to false, which is also what the check #4 path and every failure path
            // return.
            bool isDRSwapAccepted = false;
            try
            {
                // Resolves the check ID to an AMS within the iteration window; a null result is
                // reported as the Tester not sending this DR_Swap, so the check is Incomplete
                // rather than Fail.
                AtomicMessageSequence drSwapAms = m_ObjPD2Helper.FindAMSForCheckID(drSwapTestResult, checkID, objCurrentIterationDetail, out int stServIndex, out int spServIndex, AMSName.AllAMS);
                if (drSwapAms == null)
                {
                    drSwapTestResult.UpdateTestDesc($"{OriginType.Tester.DeclaredName()} failed to initiate {MsgType.DR_Swap.DeclaredName()} PD Message", -1, false);
                    drSwapTestResult.UpdateTestResult(AppFrameWork.TestResult.Incomplete);
                }
                else if (drSwapAms.ExpAMS.AmsElement.Count <= 1)
                {
                    // An AMS with at most one element holds only the Tester's request and no UUT
                    // reply, which counts as Fail.
                    drSwapTestResult.UpdateTestDesc($"{OriginType.UUT.DeclaredName()} failed to respond {MsgType.DR_Swap.DeclaredName()} PD Message", -1, false);
                    drSwapTestResult.UpdateTestResult(AppFrameWork.TestResult.Fail);
                }
                else
                {
                    // Element 0 is the Tester's DR_Swap; a negative obtained index means it was
                    // not matched to a captured message and is handled as null below.
                    int drSwapMsgIndex = drSwapAms.ExpAMS.AmsElement[0].ObtainedPDMsgIndex;
                    PDMessage drSwapPdMsg = drSwapMsgIndex < 0 ? null : m_ObjConfHelp.StrmServ.ObjCClinestreamer_PortA.GetMessageFromTotallist(drSwapMsgIndex);
                    if (drSwapPdMsg == null)
                    {
                        drSwapTestResult.UpdateTestDesc($"Check the AMS index and check ID {checkID}", -1, false);
                        drSwapTestResult.UpdateTestResult(AppFrameWork.TestResult.Incomplete);
                    }
                    else if (drSwapPdMsg.msgType != MsgType.DR_Swap)
                    {
                        // An AMS whose first message is not DR_Swap points to the check ID
                        // resolving to the wrong sequence, so the result is Incomplete instead of
                        // blaming the UUT.
                        drSwapTestResult.UpdateTestDesc("Check the Tester initiated PD Message and confirm the failure", -1, false);
                        drSwapTestResult.UpdateTestResult(AppFrameWork.TestResult.Incomplete);
                    }
                    else if (checkID == 4)
                    {
                        // In USB4 mode the Port_Data_Role common validation is suppressed for this
                        // AMS index, so the data-role check does not judge this sequence; the
                        // verdict comes only from the Hard Reset search.
                        ComValIgnMod drSwapInUSB4 = new ComValIgnMod(drSwapAms.AmsIndex, true, CommonValTypeEn.Port_Data_Role, false, null, false, AMSName.AllAMS, MsgType.AllMsg, VDM_CMD.EMCA, VDM_CMD_Type.ResVal4);
                        m_ObjPD2Helper.IgnoreList.Add(drSwapInUSB4);
                        ValidateHardReset_As4(drSwapTestResult, objCurrentIterationDetail, drSwapPdMsg);
                    }
                    else
                    {
                        // Check #1 path: the result is true only for an Accept that was followed
                        // by a GoodCRC.
                        isDRSwapAccepted = ValidateDr_SwapResponse_As1(drSwapTestResult, objCurrentIterationDetail, acceptGoodCRC, drSwapMsgIndex, ref isWaitResp);
                    }
                }
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
            return isDRSwapAccepted;
        }

        /// <summary>
        /// This method will validates the UUT response for the Tester initiated Enter_USB PD message
        /// </summary>
        /// <param name="valEnterUSBResult">Object for storing the Validation result of Enter_USB PD message</param>
        /// <param name="objCurentIterationDetail">Object of CurrentIterationDetails type which contains important details</param>
        /// <param name="checkID">The AtomicMessageSequence with CheckID number corresponding to the Enter_USB to be validated</param>
        /// <param name="isWaitResp">true if the UUT responded with Wait</param>
        /// <param name="asser10">true if Wait and Reject responses are accepted</param>
        /// <returns>true if the UUT response is accepted</returns>
        private bool ValidateTesterEnterUSBSOP(PDTestResult valEnterUSBResult, CurrentIterationDetails objCurentIterationDetail, int checkID, ref bool isWaitResp, bool asser10 = false)
        {
            bool isEnterUSBAccepted = false;
            try
            {
                // Same lookup as in the DR_Swap helper; a null result is reported as the Tester's
                // Enter_USB not being found and gives Incomplete.
                AtomicMessageSequence enterUSBAms = m_ObjPD2Helper.FindAMSForCheckID(valEnterUSBResult, checkID, objCurentIterationDetail, out int stServIndex, out int spServIndex, AMSName.AllAMS);
                if (enterUSBAms == null)
                {
                    valEnterUSBResult.UpdateTestResult(AppFrameWork.TestResult.Incomplete);
                    valEnterUSBResult.UpdateTestDesc($"{OriginType.Tester.DeclaredName()} failed to initiate {MsgType.Enter_USB.DeclaredName()} PD Message", -1, false);
                }
                else if (enterUSBAms.ExpAMS.AmsElement.Count <= 1)
                {
                    valEnterUSBResult.UpdateTestDesc($"{OriginType.UUT.DeclaredName()} failed to respond for {MsgType.Enter_USB.DeclaredName()} PD Message", -1, false);
                    valEnterUSBResult.UpdateTestResult(AppFrameWork.TestResult.Fail);
                }
                else
                {
                    // Element 0 must be the Tester's Enter_USB; a missing or different message
                    // points to the AMS lookup, so the result is Incomplete.
                    int enterUSBMsgIndex = enterUSBAms.ExpAMS.AmsElement[0].ObtainedPDMsgIndex;
                    PDMessage enterUSBPdMsg = enterUSBMsgIndex < 0 ? null : m_ObjConfHelp.StrmServ.ObjCClinestreamer_PortA.GetMessageFromTotallist(enterUSBMsgIndex);
                    if (enterUSBPdMsg == null || enterUSBPdMsg.msgType != MsgType.Enter_USB)
                    {
                        valEnterUSBResult.UpdateTestDesc($"Check the AMS index and {checkID}", -1, false);
                        valEnterUSBResult.UpdateTestResult(AppFrameWork.TestResult.Incomplete);
                    }
                    else
                    {
                        // Element 1 is the UUT's reply and exists because counts of one or less
                        // were handled above; a negative index means the reply was not captured,
                        // which fails the check.
                        int responseMsgIndex = enterUSBAms.ExpAMS.AmsElement[1].ObtainedPDMsgIndex;
                        if (responseMsgIndex < 0)
                        {
                            valEnterUSBResult.UpdateTestDesc($"{OriginType.UUT.DeclaredName()} failed to respond the {MsgType.Enter_USB.DeclaredName()} PD Message", -1, false);
                            valEnterUSBResult.UpdateTestResult(AppFrameWork.TestResult.Fail);
                        }
                        else
                        {
                            PDMessage responsePdMsg = m_ObjConfHelp.StrmServ.ObjCClinestreamer_PortA.GetMessageFromTotallist(responseMsgIndex);
                            if (responsePdMsg == null)
                            {
                                valEnterUSBResult.UpdateTestDesc($"{OriginType.UUT.DeclaredName()} failed to respond {MsgType.Enter_USB.DeclaredName()} PD Message", -1, false);
                                valEnterUSBResult.UpdateTestResult(AppFrameWork.TestResult.Fail);
                            }
                            else
                            {
                                // The description names whatever the UUT sent before the verdict
                                // is chosen, so even a Fail for an unexpected reply records the
                                // reply's type.
                                valEnterUSBResult.UpdateTestDesc($"{OriginType.UUT.DeclaredName()} respond {responsePdMsg.msgType.DeclaredName()} for {MsgType.Enter_USB.DeclaredName()} PD Message", -1, false);
                                if (responsePdMsg.msgType == MsgType.Accept)
                                {
                                    valEnterUSBResult.UpdateTestResult(AppFrameWork.TestResult.Pass);
                                    isEnterUSBAccepted = true;
                                }
                                else if (responsePdMsg.msgType == MsgType.Wait)
                                {
                                    // With asser10 false, a Wait leads to a follow-up search for
                                    // the final response. A final Accept passes check #3 and a
                                    // missing final response fails it.
                                    if (!asser10)
                                    {
                                        // isWaitResp is passed by reference and may be set by this
                                        // call; both branches below then overwrite it, false after
                                        // a final Accept and true otherwise.
                                        PDMessage waitResponse = m_ObjPD2Helper.ValidateWaitMessage(objCurentIterationDetail.msgList, objCurentIterationDetail.iStAmsList, objCurentIterationDetail.iSPAmsList, AMSName.Enter_USB, ref isWaitResp, true, 1);
                                        // ValidateWaitMessage can return null, which is treated as
                                        // no final response.
                                        if (waitResponse != null && waitResponse.msgType == MsgType.Accept)
                                        {
                                            valEnterUSBResult.UpdateTestResult(AppFrameWork.TestResult.Pass);
                                            isWaitResp = false;
                                            isEnterUSBAccepted = true;
                                        }
                                        else
                                        {
                                            // A non-null final reply other than Accept leaves the
                                            // result as it stood, with only the description
                                            // written above, and returns false.
                                            if (waitResponse == null)
                                                valEnterUSBResult.UpdateTestResult(AppFrameWork.TestResult.Fail);
                                            isWaitResp = true;
                                        }
                                    }
                                    else
                                    {
                                        // With asser10 true, any Wait counts as passing and
                                        // accepted, without looking for a later reply.
                                        valEnterUSBResult.UpdateTestResult(AppFrameWork.TestResult.Pass);
                                        isEnterUSBAccepted = true;
                                    }
                                }
                                else if (responsePdMsg.msgType == MsgType.Reject)
                                {
                                    if (!asser10)
                                    {
                                        // A Reject is allowed but flagged: the result is Warning
                                        // and false is returned, so the caller stops before check
                                        // #4.
                                        valEnterUSBResult.UpdateTestResult(AppFrameWork.TestResult.Warning);
                                    }
                                    else
                                    {
                                        valEnterUSBResult.UpdateTestResult(AppFrameWork.TestResult.Pass);
                                        isEnterUSBAccepted = true;
                                    }
                                }
                                else
                                {
                                    // Any reply other than Accept, Wait or Reject fails.
                                    valEnterUSBResult.UpdateTestResult(AppFrameWork.TestResult.Fail);
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
            return isEnterUSBAccepted;
        }

        /// <summary>
        /// This method will validates the UUT Hard Reset response for the DR_Swap PD message sent in USB4 mode
        /// </summary>
        /// <param name="drSwapTestResult">Object for storing the Validation result of DR_Swap PD message</param>
        /// <param name="objCurrentIterationDetail">Object of CurrentIterationDetails type which contains important details</param>
        /// <param name="drSwapPdMsg">The DR_Swap PD message sent by the Tester</param>
        private void ValidateHardReset_As4(PDTestResult drSwapTestResult, CurrentIterationDetails objCurrentIterationDetail, PDMessage drSwapPdMsg)
        {
            try
            {
                // Takes the first UUT-sent message of type HardReset with SOP type HARD_RESET and
                // a global index after the DR_Swap; for example, with the DR_Swap at 120, a Tester
                // Hard Reset at 123 is skipped and a UUT Hard Reset at 125 passes, citing 125. Any
                // later match in the list counts, not only the next message.
                PDMessage hardResetPdMsg = objCurrentIterationDetail.msgList.Find(x => x.msgType == MsgType.HardReset && !x.IsTesterMsg && x.ActualGlobalIndex > drSwapPdMsg.ActualGlobalIndex && x.sopType == SOP_TYPE.HARD_RESET);
                string testDesc = hardResetPdMsg != null
                    ? $"{OriginType.UUT.DeclaredName()} responded with the {hardResetPdMsg.msgType.DeclaredName()} PD Message for {drSwapPdMsg.msgType.DeclaredName()} at protocol index {hardResetPdMsg.ActualGlobalIndex}."
                    : $"{OriginType.UUT.DeclaredName()} did not respond with {MsgType.HardReset.DeclaredName()} PD Message for {drSwapPdMsg.msgType.DeclaredName()} at protocol index {drSwapPdMsg.ActualGlobalIndex}.";
                // A Hard Reset in reply to DR_Swap during USB4 mode passes, and its absence
                // fails, whatever other response came back.
                drSwapTestResult.UpdateTestResult(hardResetPdMsg != null ? AppFrameWork.TestResult.Pass : AppFrameWork.TestResult.Fail);
                // On pass the description cites the Hard Reset's index, and on fail the DR_Swap's
                // index, since there is then no Hard Reset to point at.
                drSwapTestResult.UpdateTestDesc(testDesc, -1, false);
            }
            catch (Exception ex)
            {
                // Prefixes the logged exception with this method's name.
                PDValidationHelper.LogExceptionIntoDebugLogger($"{MethodBase.GetCurrentMethod().Name} : {ex}");
            }
        }

        /// <summary>
        /// This method will validates the UUT response for the DR_Swap PD message
        /// </summary>
        /// <param name="drSwapTestResult">Object for storing the Validation result of DR_Swap PD message</param>
        /// <param name="objCurrentIterationDetail">Object of CurrentIterationDetails type which contains important details</param>
        /// <param name="acceptGoodCRC">GoodCRC message for the Accept message</param>
        /// <param name="drSwapPDMsgIndex">Protocol index of the DR_Swap PD message</param>
        /// <param name="isWaitResp">true if the UUT responded with Wait</param>
        /// <returns>true if the UUT accepted the DR_Swap and the Accept got a GoodCRC</returns>
        private bool ValidateDr_SwapResponse_As1(PDTestResult drSwapTestResult, CurrentIterationDetails objCurrentIterationDetail, PDMessage acceptGoodCRC, int drSwapPDMsgIndex, ref bool isWaitResp)
        {
            bool isAccepted = false;
            try
            {
                // The AMS must start exactly at the DR_Swap's global index; with no match the next
                // line throws, the catch logs it, and false is returned with the result left
                // unset.
                AtomicMessageSequence drSwapAms = objCurrentIterationDetail.amsList.Find(x => x.GlobalStIndex == drSwapPDMsgIndex);
                // The search starts from this DR_Swap AMS's own index rather than the iteration
                // start; isWaitResp may be updated through the reference.
                PDMessage responsePdMsg = m_ObjPD2Helper.ValidateWaitMessage(objCurrentIterationDetail.msgList, drSwapAms.AmsIndex, objCurrentIterationDetail.iSPAmsList, AMSName.Dr_Swap, ref isWaitResp, true, 1);
                if (responsePdMsg == null)
                {
                    drSwapTestResult.UpdateTestDesc($"{OriginType.UUT.DeclaredName()} failed to respond {MsgType.DR_Swap.DeclaredName()} PD Message", -1, false);
                    drSwapTestResult.UpdateTestResult(AppFrameWork.TestResult.Fail);
                }
                else if (responsePdMsg.msgType == MsgType.Wait)
                {
                    // Unlike the Enter_USB check, a Wait returned here fails check #1.
                    drSwapTestResult.UpdateTestDesc($"{OriginType.UUT.DeclaredName()} respond with {MsgType.Wait.DeclaredName()} to {MsgType.DR_Swap.DeclaredName()} PD Message", -1, false);
                    drSwapTestResult.UpdateTestResult(AppFrameWork.TestResult.Fail);
                }
                else
                {
                    drSwapTestResult.UpdateTestDesc($"{OriginType.UUT.DeclaredName()} respond {responsePdMsg.msgType.DeclaredName()} to {MsgType.DR_Swap.DeclaredName()} PD Message", -1, false);
                    if (responsePdMsg.msgType == MsgType.Accept)
                    {
                        drSwapTestResult.UpdateTestResult(AppFrameWork.TestResult.Pass);
                        // Pass is set on the Accept alone, while true is returned only when
                        // VerifyGoodCRCresponse also finds a GoodCRC after that Accept.
                        acceptGoodCRC = PDStateMachine.VerifyGoodCRCresponse(objCurrentIterationDetail.msgList, MsgType.Accept, responsePdMsg.ActualGlobalIndex, false, out int goodCRCIndex, out bool isGoodCRCReceived, false);
                        if (acceptGoodCRC != null)
                            isAccepted = true;
                    }
                    else
                    {
                        // A Reject or any other reply fails check #1.
                        drSwapTestResult.UpdateTestResult(AppFrameWork.TestResult.Fail);
                    }
                }
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger($"{MethodBase.GetCurrentMethod().Name} : {ex}");
            }
            return isAccepted;
        }

        #endregion
    }
}
