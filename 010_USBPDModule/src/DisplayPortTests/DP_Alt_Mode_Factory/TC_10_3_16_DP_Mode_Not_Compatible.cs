/*
 * Checks the UUT's handling of DP modes across the supported PD modes. In the first mode, the
 * tester runs DFP SOP bring-up through Enter Mode, and the Status check records the UUT's PDO2
 * value. In each later mode, the bring-up stops short of Discover Modes and Enter Mode. The UUT's
 * Discover Modes response must then match a data model built from the swapped first-mode value.
 * The tester must also not send AMS24 afterwards. The swapped value and the DPAM version are
 * carried from the first iteration to the later ones. The loop stops at the first mode whose
 * bring-up or status check fails.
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
  class TC_10_3_16_DP_Mode_Not_Compatible : DPAltModeTestCases
    {
        public TC_10_3_16_DP_Mode_Not_Compatible(TestCaseDetails objTestCaseDetails,
           USBPDConfigHelper objConfigHelper, PDValidationHelper objValHelper, PD_TesterCommCfg objCommonConfi)
            : base(objTestCaseDetails, objConfigHelper, objValHelper, objCommonConfi)
        {

        }
        /// <summary>
        /// The test proceeds only for DFP_D or UFP_D devices whose SOP DP capability is UFP_D_ONLY
        /// or UFP_D_and_DFP_D. Any other device is marked Not_Applicable with a false return.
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
                base.Validate();
                Dictionary<int, PDModeDetails> _dictPDModes = ObjValHelp.m_SupportedPDModes_Details.DictPDModeIndex;
                // Both values persist across loop iterations. They are set only while handling
                // mode 0 and are read by every later mode, so their order matters.
                int obtainedDPSrcSnkVal = 0;
                List<int> dpamVersion = new List<int>();
                for (int iResIndex = 0; iResIndex < _dictPDModes.Count; iResIndex++)
                {
                    PDTestResult valTestResult = new PDTestResult("PD3 Mode");
                    List<AtomicMessageSequence> curIterAMSList = ObjTstrUtil.StrmServ.GetAMSList_PortA;
                    List<PDMessage> curIterTotalMessages = ObjTstrUtil.StrmServ.ObjCClinestreamer_PortA.TotalmsgList;
                    int curIterAMSListStartIndx = -1;
                    int endindex = -1;
                    int iOccurance = 0;
                    ObjValHelp.m_SupportedPDModes_Details.GetAMSStSpInd(iResIndex, out curIterAMSListStartIndx, out endindex, curIterAMSList);
                    ObjValHelp.m_SupportedPDModes_Details.GetAssertionPacketStSpInd(iResIndex, out int startMsgIndex, out int endMsgIndex, curIterTotalMessages);
                    CurrentIterationDetails objCurentIterationDetail = new CurrentIterationDetails(curIterTotalMessages, startMsgIndex, endMsgIndex, curIterAMSList, curIterAMSListStartIndx, endindex);
                    // Discover Identity and Discover SVIDs are expected in every mode. Discover
                    // Modes and DP Enter Mode are added only for mode 0 below.
                    VDMFieldsDataModel testerFieldDataModel = new VDMFieldsDataModel()
                    {
                        isDiscID = true,
                        isDiscSVID = true
                    };
                    if (iResIndex == 0)
                    {
                        testerFieldDataModel.isDiscMode = true;
                        testerFieldDataModel.isDPEnterMode = true;
                    }
                    // On success this returns the AMS that ends the bring-up. Later steps use its
                    // index as their search start.
                    bool dPSOPTest = ObjValHelp.BringUp_10_1_2_DFP_SOP(valTestResult, testerFieldDataModel, objCurentIterationDetail, iOccurance, out AtomicMessageSequence enterModeMessageSeq);
                    if (dPSOPTest)
                    {
                        if (iResIndex == 0)
                        {
                            // For mode 0 the bring-up result is replaced by the Status check
                            // result, so a failed Status check also stops the loop.
                            dPSOPTest = ValidateDPStatusInitator(valTestResult, enterModeMessageSeq, objCurentIterationDetail, iOccurance, out int receivedDPSrcSnkVal);
                            // DpamVersion is read from the tester data model after the bring-up
                            // call, and whatever that call left there is reused in later modes.
                            dpamVersion = testerFieldDataModel.DpamVersion;
                            // The received value is swapped: 1 becomes 2 and 2 becomes 1. For
                            // example, receiving 1 makes later modes expect PortCapability {2}.
                            // Any other value, including 0, leaves the expected value at 0.
                            if (receivedDPSrcSnkVal == 1)
                                obtainedDPSrcSnkVal = 2;
                            else if (receivedDPSrcSnkVal == 2)
                                obtainedDPSrcSnkVal = 1;
                        }
                        else
                        {
                            // Moving the AMS start index to the end of bring-up keeps the Discover
                            // Modes search from matching earlier sequences in this mode.
                            objCurentIterationDetail.iStAmsList = enterModeMessageSeq.AmsIndex;
                            // The return value is not used. The outcome is carried only by the
                            // results that the method adds to valTestResult.
                            ValidateDiscModeEnterMode(valTestResult, objCurentIterationDetail, iOccurance, dpamVersion, obtainedDPSrcSnkVal);
                        }
                    }
                    valDPStatusSOP.AddTest(valTestResult);
                    // The mode result is added before this check, so the failing mode still
                    // appears in the report.
                    if (!dPSOPTest)
                        break;
                }
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
            return valDPStatusSOP;
        }


        /// <summary>
        /// Finds the first AMS113 after Enter Mode and checks that it opens with a Status VDM. Only
        /// when the tester timing also passes does it read PDO2 from the Status, accepting 0, 1 or
        /// 2, and return that value through obtainedDPSrcSnkVal. The out value stays 0 on every
        /// path that does not reach that read.
        /// </summary>
        private bool ValidateDPStatusInitator(PDTestResult valTestResult, AtomicMessageSequence enterModeMessageSeq, CurrentIterationDetails objCurentIterationDetail, int iOccurance,
            out int obtainedDPSrcSnkVal)
        {
            bool result = false;
            obtainedDPSrcSnkVal = 0;
            try
            {
                PDTestResult valStatus = new PDTestResult(string.Format("{0} {1} check", SOP_TYPE.SOP.DeclaredName(), VDM_CMD.Status.DeclaredName()), "");
                GetDesiredAMS_Param param = new GetDesiredAMS_Param(enterModeMessageSeq.AmsIndex, objCurentIterationDetail.iSPAmsList, AMSName.AMS113, SOP_TYPE.SOP, false, false, false);
                AtomicMessageSequence logic_Status = ObjValHelp.GetDesiredAMS(param, false, iOccurance);
                if (logic_Status != null && logic_Status.m_AMSName == AMSName.AMS113)
                {
                    ValidateMsgSeq valStatusMsg = new ValidateMsgSeq(VDM_CMD.Status, false, iOccurance);
                    int iOccuranceUpdate = 0;
                    if (ObjValHelp.IsAMSElementPresentCheck(logic_Status, iOccuranceUpdate, valStatus, valStatusMsg, out PDMessage statusMsg))
                    {
                        // Any value outside 0, 1 or 2 fails the value check, so the method returns
                        // false.
                        List<int> acceptedDPSrcSnkVals = new List<int>() { 0,1,2 };
                        // Here the timeout result gates the value check. A late Status leaves
                        // result false and obtainedDPSrcSnkVal at 0.
                        if (ObjValHelp.Validate_Tester_Timeout(valStatus, logic_Status, enterModeMessageSeq, true))
                            result = ObjValHelp.ValidateVDMMessagePDElementValue(valStatus, statusMsg, acceptedDPSrcSnkVals, false, out obtainedDPSrcSnkVal, PDOEnum.PDO2, true);
                    }
                }
                else
                {
                    valStatus.UpdateTestResult(TestResult.Fail);
                    valStatus.UpdateTestDesc(
                        string.Format
                        ("[{0}] {1} failed to send {2} {3} AMS", TestResult.Fail.DeclaredName(), OriginType.Tester.DeclaredName(), SOP_TYPE.SOP.DeclaredName(), AMSName.AMS113.DeclaredName())
                        , -1, false);
                }
                // The Status check is attached on every path, including when the AMS113 search
                // fails.
                ObjValHelp.AddTestResult(valTestResult, valStatus);
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
            return result;
        }


        /// <summary>
        /// Verifies the UUT's Discover Modes response against the expected data model, then
        /// requires that no AMS24 follows it. The return value reflects only the Discover Modes
        /// check. The Enter Mode outcome is recorded in its own result.
        /// </summary>
        private bool ValidateDiscModeEnterMode(PDTestResult valTestResult, CurrentIterationDetails objCurentIterationDetail, int iOccurance, List<int> dpamVersion, int obtainedDPSrcSnkVal)
        {
            bool bResult = false;
            try
            {
                PDTestResult valDiscMOde = new PDTestResult(string.Format("{0} {1} check", SOP_TYPE.SOP.DeclaredName(), VDM_CMD.Discover_Modes.DeclaredName()), "");
                PDTestResult valEnterMode = new PDTestResult(string.Format("{0} {1} check", SOP_TYPE.SOP.DeclaredName(), VDM_CMD.Enter_Mode.DeclaredName()), "");
                // PortCapability uses the value swapped from mode 0, and DpamVersion is the list
                // captured in mode 0. The other fields are fixed single-value lists that the
                // helper compares against the response.
                VDMFieldsDataModel discModePinTesterDataModel = new VDMFieldsDataModel()
                {
                    PortCapability = new List<int>() { obtainedDPSrcSnkVal },
                    DpSignal = new List<int>() { 1 },
                    RecepIndication = new List<int>() { 1 },
                    USB2_Signaling = new List<int>() { 1 },
                    DfpdPinAssignment = new List<int>() { 28 },
                    UfpdPinAssignment = new List<int>() { 28 },
                    DpamVersion = dpamVersion
                };
                discModePinTesterDataModel.isDiscMode = true;
                // On success this returns the AMS holding the Discover Modes exchange. The AMS24
                // search then starts from it.
                bResult = ObjValHelp.Validate_UUT_DiscMode_Resp_SOP(valDiscMOde, iOccurance,
                    objCurentIterationDetail, out AtomicMessageSequence logicAMS, discModePinTesterDataModel);
                if (bResult)
                {
                    GetDesiredAMS_Param param = new GetDesiredAMS_Param
                        (logicAMS.AmsIndex, objCurentIterationDetail.iSPAmsList, AMSName.AMS24, SOP_TYPE.SOP, false, false, false);
                    AtomicMessageSequence status_logic = ObjValHelp.GetDesiredAMS(param, false, iOccurance);
                    // Finding AMS24 after the Discover Modes response fails the Enter Mode check,
                    // because the expected outcome is that the tester does not send it.
                    if (status_logic != null && status_logic.m_AMSName == AMSName.AMS24)
                    {
                        valEnterMode.UpdateTestResult(TestResult.Fail);
                        valEnterMode.UpdateTestDesc(
                            string.Format("[{0}] {1} sent {2} {3} AMS", TestResult.Fail.DeclaredName(), OriginType.Tester.DeclaredName(), SOP_TYPE.SOP.DeclaredName(), AMSName.AMS24.DeclaredName())
                            , -1, false);
                    }
                    else
                    {
                        // A null search result, or an AMS with another name, counts as the tester
                        // not sending AMS24.
                        valEnterMode.UpdateTestResult(TestResult.Pass);
                        valEnterMode.UpdateTestDesc(
                            string.Format("[{0}] {1} not send {2} {3} AMS after following {4}", 
                            TestResult.Pass.DeclaredName(), OriginType.Tester.DeclaredName(), SOP_TYPE.SOP.DeclaredName(), AMSName.AMS24.DeclaredName(), logicAMS.m_AMSName.DeclaredName())
                            , -1, false);
                    }
                }
                // Both results are attached even when Discover Modes failed, in which case the
                // Enter Mode result is left unset.
                ObjValHelp.AddTestResult(valTestResult, valDiscMOde);
                ObjValHelp.AddTestResult(valTestResult, valEnterMode);
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
            return bResult;
        }
    }
}
