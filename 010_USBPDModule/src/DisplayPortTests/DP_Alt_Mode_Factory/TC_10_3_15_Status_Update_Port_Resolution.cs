/*
 * Validates, per supported PD mode, two successive SOP Status exchanges sent by the tester after
 * the sequence found by ValidateDPStatusUpdateAndPortResolution. The first AMS113 must carry a
 * Status whose PDO2 value is 3. The next AMS113 after it must carry 1 or 2. In both exchanges the
 * UUT must answer with an ACK VDM whose PDO2 value is 3. Validate_DP_Status performs one exchange
 * check and hands back the AMS it matched, so the second search begins where the first ended.
 * PreConfigure gates the test on VIF fields, and each mode's two checks are collected under a "PD3
 * Mode" result.
 */
using System;
using System.Collections.Generic;
using TestCaseHelper;
using USB_PDModule.USBPD_Rev2;
using NorveVo.AMS_validation;
using SelvaDex;
using AppFrameWork;



namespace USB_PDModule.DisplayPortTests.DP_Alt_Mode_Factory
{
    class TC_10_3_15_Status_Update_Port_Resolution : DPAltModeTestCases
    {
        public TC_10_3_15_Status_Update_Port_Resolution(TestCaseDetails objTestCaseDetails,
           USBPDConfigHelper objConfigHelper, PDValidationHelper objValHelper, PD_TesterCommCfg objCommonConfi)
            : base(objTestCaseDetails, objConfigHelper, objValHelper, objCommonConfi)
        {

        }
        /// <summary>
        /// Only DFP_D or UFP_D devices with UFP_D_ONLY or UFP_D_and_DFP_D SOP capability reach the
        /// base pre-configuration. Every other device is marked Not_Applicable and false is
        /// returned.
        /// </summary>
        public override bool PreConfigure()
        {
            bool result = false;
            try
            {
                ObjValHelp.GetApplicableVIFFields(out DP_Alt_Mode_Device_Type dp_Alt_Mode_Device_Type, out SOP_DP_Capability sop_DP_Capability, out DPAM_Version dPAM_Version);
                if (dp_Alt_Mode_Device_Type == DP_Alt_Mode_Device_Type.DFP_D || dp_Alt_Mode_Device_Type == DP_Alt_Mode_Device_Type.UFP_D)
                {
                    if (sop_DP_Capability == SOP_DP_Capability.UFP_D_ONLY || sop_DP_Capability == SOP_DP_Capability.UFP_D_and_DFP_D)
                        result = base.PreConfigure();
                    else
                    {
                        ObjTestResults.UpdateTestResult(TestResult.Not_Applicable);
                        ObjTestResults.UpdateTestDesc(string.Format("This test case is not applicable for DP_Capability - {0} ", sop_DP_Capability.DeclaredName()), -1, false);
                    }
                }
                else
                {
                    ObjTestResults.UpdateTestResult(TestResult.Not_Applicable);
                    ObjTestResults.UpdateTestDesc(string.Format("This test case is not applicable for DP_Alt_Mode_Device_Type - {0} ", dp_Alt_Mode_Device_Type.DeclaredName()), -1, false);
                }
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
            return result;
        }
        public override bool Configure()
        {
            bool result = false;
            try
            {
                result = base.Configure();
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
            return result;
        }
        public override PDTestResult Validate()
        {
            PDTestResult valDPStatusSOP = new PDTestResult(this.GetType().Name);
            try
            {
                // The base validation runs before the per-mode loop, and its result is discarded.
                base.Validate();

                Dictionary<int, PDModeDetails> _dictPDModes = ObjValHelp.m_SupportedPDModes_Details.DictPDModeIndex;
                for (int iResIndex = 0; iResIndex < _dictPDModes.Count; iResIndex++)
                {
                    PDTestResult valTestResult = new PDTestResult("PD3 Mode");
                    List<AtomicMessageSequence> curIterAMSList = ObjTstrUtil.StrmServ.GetAMSList_PortA;
                    List<PDMessage> curIterTotalMessages = ObjTstrUtil.StrmServ.ObjCClinestreamer_PortA.TotalmsgList;

                    // There are two separate results, one for the first Status exchange and one
                    // for the following exchange. Both are attached to the mode result even when a
                    // check never ran.
                    PDTestResult valDPStatusNonRedirectedSOP = new PDTestResult(string.Format("{0} {1} check", SOP_TYPE.SOP.DeclaredName(), VDM_CMD.Status.DeclaredName()));
                    PDTestResult valDPStatusNonRedirectedSubseqSOP = new PDTestResult(string.Format("Subsequent {0} {1} check", SOP_TYPE.SOP.DeclaredName(), VDM_CMD.Status.DeclaredName()));
                    int curIterAMSListStartIndx = -1;
                    int endindex = -1;
                    int iOccurance = 0;
                    ObjValHelp.m_SupportedPDModes_Details.GetAMSStSpInd(iResIndex, out curIterAMSListStartIndx, out endindex, curIterAMSList);
                    // The mode index selects this mode's start and end bounds in the AMS list and
                    // the message list. Those bounds limit every search below.
                    ObjValHelp.m_SupportedPDModes_Details.GetAssertionPacketStSpInd(iResIndex, out int startMsgIndex, out int endMsgIndex, curIterTotalMessages);
                    CurrentIterationDetails objCurentIterationDetail = new CurrentIterationDetails(curIterTotalMessages, startMsgIndex, endMsgIndex, curIterAMSList, curIterAMSListStartIndx, endindex);
                    if (ObjValHelp.ValidateDPStatusUpdateAndPortResolution(valTestResult, objCurentIterationDetail, iOccurance, out AtomicMessageSequence statusUpdateAMS))
                    {
                        // The first exchange is searched from the status update AMS at occurrence
                        // 0, and its Status PDO2 value must be 3. The matched AMS is returned
                        // through statusAMS.
                        if (Validate_DP_Status(valDPStatusNonRedirectedSOP, objCurentIterationDetail, statusUpdateAMS, iOccurance, new List<int>() { 3 },  out AtomicMessageSequence statusAMS))
                        {
                            // Occurrence 1 is used both to find the AMS and to pick the Status
                            // element. The search starts from the first matched AMS113. Its PDO2
                            // value must be 1 or 2, so a value of 3 here does not pass.
                            int iSubSeqAmsOccurance = 1;
                           Validate_DP_Status(valDPStatusNonRedirectedSubseqSOP, objCurentIterationDetail, statusAMS, iSubSeqAmsOccurance, new List<int>() { 1, 2 }, out statusAMS);
                        }
                    }
                    ObjValHelp.AddTestResult(valTestResult, valDPStatusNonRedirectedSOP);
                    ObjValHelp.AddTestResult(valTestResult, valDPStatusNonRedirectedSubseqSOP);
                    valDPStatusSOP.AddTest(valTestResult);
                }
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
            return valDPStatusSOP;
            
        }

        /// <summary>
        /// Finds the AMS113 after previousAMS, then checks in order: the Status element, the tester
        /// timing, the Status PDO2 value against expectedDPSrcSnkValue, and the UUT ACK with a PDO2
        /// value of 3. Each step runs only when the one before it succeeded. PresentAMS stays null
        /// unless an ACK VDM was found.
        /// </summary>
        private bool Validate_DP_Status(PDTestResult valDPStatusSOP, CurrentIterationDetails objCurentIterationDetail, AtomicMessageSequence previousAMS, int iOccurance,
            List<int> expectedDPSrcSnkValue, out AtomicMessageSequence PresentAMS)
        {
            bool bResult = false;
            PresentAMS = null;
            try
            {
                // The search begins at previousAMS's index and stops at the mode's end AMS index.
                GetDesiredAMS_Param param = new GetDesiredAMS_Param(previousAMS.AmsIndex, objCurentIterationDetail.iSPAmsList, AMSName.AMS113, SOP_TYPE.SOP, false, false, false);
                AtomicMessageSequence logic_Status = ObjValHelp.GetDesiredAMS(param, false, iOccurance);
                if (logic_Status != null && logic_Status.m_AMSName == AMSName.AMS113)
                {
                    ValidateMsgSeq valStatus = new ValidateMsgSeq(VDM_CMD.Status, false, iOccurance);
                    int iOccuranceUpdate = 0;
                    // The Status message found in the AMS is returned in statusMsg for the value
                    // and index checks below.
                    bResult = ObjValHelp.IsAMSElementPresentCheck(logic_Status, iOccuranceUpdate, valDPStatusSOP, valStatus, out PDMessage statusMsg);
                    if (bResult)
                    {
                        // The timeout outcome is written into the result but does not change
                        // bResult. A late Status can therefore still return true.
                        ObjValHelp.Validate_Tester_Timeout(valDPStatusSOP, logic_Status, previousAMS, true);
                        // The private overload below is used here, so a wrong Status value is
                        // recorded as Not_Applicable rather than Fail.
                        bResult = ValidateVDMMessagePDElementValue(valDPStatusSOP, statusMsg , expectedDPSrcSnkValue, PDOEnum.PDO2);
                        if (bResult)
                        {
                            // The element after the Status, at index 1, is expected to hold the
                            // UUT response. The count check keeps a one-element AMS from indexing
                            // out of range.
                            iOccuranceUpdate++;
                            PDMessage ackMsg = null;
                            if (iOccuranceUpdate < logic_Status.ExpAMS.AmsElement.Count)
                            {
                                int ackMsgIndex = logic_Status.ExpAMS.AmsElement[iOccuranceUpdate].ObtainedPDMsgIndex;
                                // A negative obtained index means no captured message matched that
                                // element, so ackMsg stays null.
                                if (ackMsgIndex >= 0)
                                    ackMsg = objCurentIterationDetail.msgList[ackMsgIndex];
                            }
                            // The response must be a VDM with command type ACK. Any other message,
                            // or no message, falls through to the Warning branch.
                            if (ackMsg != null && ackMsg.msgType == MsgType.VDM && ackMsg.vdmCmdType == VDM_CMD_Type.ACK)
                            {
                                valDPStatusSOP.UpdateTestResult(TestResult.Pass);
                                valDPStatusSOP.UpdateTestDesc(string.Format("[{0}] {1} respond {2} {3} {4} PD Message for {5} at protocol index {6}",
                                    TestResult.Pass.DeclaredName(), OriginType.UUT.DeclaredName(), SOP_TYPE.SOP.DeclaredName(), ackMsg.vdmCmd.DeclaredName(), VDM_CMD_Type.ACK.DeclaredName(), statusMsg.vdmCmd.DeclaredName(), statusMsg.ActualGlobalIndex), -1, false);
                                // Pass is recorded before this check runs. bResult is then
                                // replaced by whether the ACK's PDO2 value is 3, so a wrong ACK
                                // value makes the method return false after a Pass entry.
                                bResult = ObjValHelp.ValidateVDMMessagePDElementValue(valDPStatusSOP, ackMsg, new List<int>() { 3 }, true, out int obtainedDPSrcSnkVal, PDOEnum.PDO2);
                                // The matched AMS is returned even if the ACK value check failed.
                                // That lets the caller chain the next search from it.
                                PresentAMS = logic_Status;
                            }
                            else
                            {
                                // A missing ACK is reported as a Warning, not a Fail, but still
                                // makes the method return false.
                                bResult = false;
                                valDPStatusSOP.UpdateTestResult(TestResult.Warning);
                                valDPStatusSOP.UpdateTestDesc(string.Format("[{0}] {1} failed to respond {2} {3} PD Message for {4} at protocol index {5}",
                                    TestResult.Warning.DeclaredName(), OriginType.UUT.DeclaredName(), SOP_TYPE.SOP.DeclaredName(), VDM_CMD_Type.ACK.DeclaredName(), statusMsg.vdmCmd.DeclaredName(), statusMsg.ActualGlobalIndex), -1, false);
                            }
                        }
                    }
                }
                else
                {
                    // This branch runs only when the AMS113 search finds nothing or finds another
                    // AMS. A missing Status element inside a found AMS is left to
                    // IsAMSElementPresentCheck to record.
                    valDPStatusSOP.UpdateTestResult(TestResult.Fail);
                    valDPStatusSOP.UpdateTestDesc(string.Format("[{0}] {1} failed to send {2} {3} AMS", TestResult.Fail.DeclaredName(), OriginType.Tester.DeclaredName(), SOP_TYPE.SOP.DeclaredName(), AMSName.AMS113.DeclaredName()), -1, false);
                }
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
            return bResult;
        }

        /// <summary>
        /// Looks up the pdoEnumVal element in the message payload and passes only when its decimal
        /// value, cast to int, is in the expected list. For example, a value of 3 against {3}
        /// passes, while a value of 2 against {3} is recorded as Not_Applicable and returns false.
        /// </summary>
        private bool ValidateVDMMessagePDElementValue(PDTestResult valTestResult, PDMessage discStatusMessage, List<int> expectedDPSrcSnkValue, PDOEnum pdoEnumVal)
        {
            bool bResult = false;
            try
            {
                UsbPDHelper.TryGetPayloadMsgElement(discStatusMessage.PdoList, pdoEnumVal, out PDOElement pdElement);
                // A payload without the requested element gives a null pdElement and takes the
                // Not_Applicable branch instead of throwing.
                if (pdElement != null && expectedDPSrcSnkValue.Contains((int)pdElement.DecValue))
                {
                    bResult = true;
                    valTestResult.UpdateTestResult(TestResult.Pass);
                    valTestResult.UpdateTestDesc(string.Format("[{0}] {1} received value is {2} at protocol index {3}",
                        TestResult.Pass.DeclaredName(), pdoEnumVal.DeclaredName(), pdElement.DecValue, discStatusMessage.ActualGlobalIndex), -1, false);
                }
                else
                {
                    valTestResult.UpdateTestResult(TestResult.Not_Applicable);
                    valTestResult.UpdateTestDesc(string.Format("[{0}] Check {1} received value at protocol index {2}",
                        TestResult.Not_Applicable.DeclaredName(), pdoEnumVal.DeclaredName(), discStatusMessage.ActualGlobalIndex), -1, false);
                }
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
            return bResult;
        }
    }
}
