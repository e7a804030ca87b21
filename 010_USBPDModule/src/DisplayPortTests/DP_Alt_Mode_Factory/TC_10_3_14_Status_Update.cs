/*
 * Checks, for each supported PD mode in the Port A capture, that the tester sends an SOP AMS113
 * sequence after the sequence found by ValidateDPStatusUpdateAndPortResolution, and that this
 * sequence opens with a Status VDM sent within the tester timeout. PreConfigure gates the test on
 * the VIF device type and SOP DP capability. Configure defers to the base class. Validate then
 * walks the AMS and message lists once per mode index. Each mode produces a "PD3 Mode" result
 * holding its SOP Status check, and all modes are gathered under one result named after the class.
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
    class TC_10_3_14_Status_Update : DPAltModeTestCases
    {
        public TC_10_3_14_Status_Update(TestCaseDetails objTestCaseDetails,
           USBPDConfigHelper objConfigHelper, PDValidationHelper objValHelper, PD_TesterCommCfg objCommonConfi)
            : base(objTestCaseDetails, objConfigHelper, objValHelper, objCommonConfi)
        {

        }
        /// <summary>
        /// Runs the base pre-configuration only when the device type is DFP_D or UFP_D and the SOP
        /// DP capability is UFP_D_ONLY or UFP_D_and_DFP_D. Any other combination marks the test
        /// Not_Applicable and returns false. An exception is logged and also yields false.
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
        /// <summary>
        /// An exception from the base configuration is logged and reported as false rather than
        /// propagated.
        /// </summary>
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
                // The base validation runs first, and its returned result is not used here.
                base.Validate();
                Dictionary<int, PDModeDetails> _dictPDModes = ObjValHelp.m_SupportedPDModes_Details.DictPDModeIndex;
                // The loop counter serves as the mode index for both window lookups. With three
                // supported modes, indices 0, 1 and 2 each get their own result.
                for (int iResIndex = 0; iResIndex < _dictPDModes.Count; iResIndex++)
                {
                    PDTestResult valTestResult = new PDTestResult("PD3 Mode");
                    List<AtomicMessageSequence> curIterAMSList = ObjTstrUtil.StrmServ.GetAMSList_PortA;
                    List<PDMessage> curIterTotalMessages = ObjTstrUtil.StrmServ.ObjCClinestreamer_PortA.TotalmsgList;
                    PDTestResult valDPStatusRcpt = new PDTestResult(string.Format("{0} {1} check", SOP_TYPE.SOP.DeclaredName(), VDM_CMD.Status.DeclaredName()));
                    int curIterAMSListStartIndx = -1;
                    int endindex = -1;
                    int iOccurance = 0;
                    // These calls replace the -1 placeholders with this mode's bounds in the
                    // shared AMS list and message list. CurrentIterationDetails carries those
                    // bounds to the helper calls below.
                    ObjValHelp.m_SupportedPDModes_Details.GetAMSStSpInd(iResIndex, out curIterAMSListStartIndx, out endindex, curIterAMSList);
                    ObjValHelp.m_SupportedPDModes_Details.GetAssertionPacketStSpInd(iResIndex, out int startMsgIndex, out int endMsgIndex, curIterTotalMessages);
                    CurrentIterationDetails objCurentIterationDetail = new CurrentIterationDetails(curIterTotalMessages, startMsgIndex, endMsgIndex, curIterAMSList, curIterAMSListStartIndx, endindex);
                    // When no status update sequence is found, valDPStatusRcpt is left untouched
                    // but is still attached at the end of the iteration.
                    if (ObjValHelp.ValidateDPStatusUpdateAndPortResolution(valTestResult, objCurentIterationDetail, iOccurance, out AtomicMessageSequence statusUpdateAMS))
                    {
                        // The AMS113 search starts at the status update AMS index and is bounded
                        // by this mode's AMS end index, taking the first match (occurrence 0).
                        GetDesiredAMS_Param param = new GetDesiredAMS_Param(statusUpdateAMS.AmsIndex, objCurentIterationDetail.iSPAmsList, AMSName.AMS113, SOP_TYPE.SOP, false, false, false);
                        AtomicMessageSequence logic_Status = ObjValHelp.GetDesiredAMS(param, false, iOccurance);
                        if (logic_Status != null && logic_Status.m_AMSName == AMSName.AMS113)
                        {
                            ValidateMsgSeq valStatus = new ValidateMsgSeq(VDM_CMD.Status, false, iOccurance);
                            int iOccuranceUpdate = 0;
                            // Element 0 of the AMS must be a Status VDM. Only after that is the
                            // tester timing, measured from the status update AMS, checked.
                            if (ObjValHelp.IsAMSElementPresentCheck(logic_Status, iOccuranceUpdate, valTestResult, valStatus, out PDMessage statusMsg))
                            {
                                ObjValHelp.Validate_Tester_Timeout(valDPStatusRcpt, logic_Status, statusUpdateAMS, true);
                            }
                        }
                        else
                        {
                            // A missing AMS, or a different AMS at the searched position, is
                            // recorded as a tester failure.
                            valDPStatusRcpt.UpdateTestResult(TestResult.Fail);
                            valDPStatusRcpt.UpdateTestDesc(string.Format("[{0}] {1} failed to send {2} {3} AMS", TestResult.Fail.DeclaredName(), OriginType.Tester.DeclaredName(), SOP_TYPE.SOP.DeclaredName(), AMSName.AMS113.DeclaredName()), -1, false);
                        }
                    }
                    // The Status check is attached to the mode result on every path, including the
                    // path where it was never updated.
                    ObjValHelp.AddTestResult(valTestResult, valDPStatusRcpt);
                    valDPStatusSOP.AddTest(valTestResult);
                }
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
            return valDPStatusSOP;
        }
        }
}
