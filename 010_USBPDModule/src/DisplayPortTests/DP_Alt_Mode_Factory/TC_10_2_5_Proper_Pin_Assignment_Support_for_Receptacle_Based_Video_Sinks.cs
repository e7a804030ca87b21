/*
 * Checks that a DisplayPort sink reports an accepted pin assignment field in its DP capability
 * discovery reply on SOP. PreConfigure accepts UFP, Hybrid and UFP_Cable devices with UFP_D or
 * dual-role SOP capability, and only when the VIF static port role is Sink. Validate runs the
 * shared discovery bring-up for each supported PD mode. It then reads element 1 of the last
 * successful AMS and checks its DFP_D_capabilities_RxField against a fixed list of two values.
 * Each mode adds one "PD3 Mode" subtest.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using AppFrameWork;
using SelvaDex;
using NorveVo.AMS_validation;
using TestCaseHelper;
using USB_PDModule.USBPD_Rev2;

namespace USB_PDModule.DisplayPortTests.DP_Alt_Mode_Factory
{
    class TC_10_2_5_Proper_Pin_Assignment_Support_for_Receptacle_Based_Video_Sinks : DPAltModeTestCases
    {
        public TC_10_2_5_Proper_Pin_Assignment_Support_for_Receptacle_Based_Video_Sinks(TestCaseDetails objTestCaseDetails, USBPDConfigHelper objConfigHelper, PDValidationHelper objValHelper, PD_TesterCommCfg objCommonConfi)
            : base(objTestCaseDetails, objConfigHelper, objValHelper, objCommonConfi)
        {
        }

        /// <summary>
        /// Unlike the Enter Mode and Status tests, UFP_Analog is not accepted, and a third check on
        /// the static port role is added. The device must pass all three checks before the base
        /// PreConfigure runs.
        /// </summary>
        public override bool PreConfigure()
        {
            bool passFailStatus = false;
            try
            {
                // A missing Dual_StaticPortRole element defaults to Sink, so a VIF without that
                // element still reaches the base PreConfigure.
                Status? Static = ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS(false).GetStaticPortElement(USB_PD_Module_C2_Enums.Dual_StaticPortRole) ?? Status.Sink;
                DP_Alt_Mode_Device_Type m_UUTDPAlt_Mode_Device_Type;
                SOP_DP_Capability m_UUTSopDP_Capability;
                DPAM_Version m_UUTDP_Alt_Version;

                /*Get Applicable field DP_Alt_Mode and DP SOP capability*/
                ObjValHelp.GetApplicableVIFFields(out m_UUTDPAlt_Mode_Device_Type, out m_UUTSopDP_Capability, out m_UUTDP_Alt_Version);
                // Each failing check writes Skip with the VIF field name and its value, so the
                // description shows which condition excluded the device.
                if (m_UUTDPAlt_Mode_Device_Type == DP_Alt_Mode_Device_Type.UFP ||
                    m_UUTDPAlt_Mode_Device_Type == DP_Alt_Mode_Device_Type.Hybrid ||
                    m_UUTDPAlt_Mode_Device_Type == DP_Alt_Mode_Device_Type.UFP_Cable)
                {
                    if (m_UUTSopDP_Capability == SOP_DP_Capability.UFP_D_Sop || m_UUTSopDP_Capability == SOP_DP_Capability.Dual_Role_DFP_UFP_D)
                    {
                        // For example, a UFP device with UFP_D_Sop capability whose static role is
                        // Source is skipped here.
                        if (Static == Status.Sink)
                        {
                            passFailStatus = base.PreConfigure(); /*Base class preconfigure*/
                        }
                        else
                        {
                            ObjTestResults.UpdateTestResult(TestResult.Skip);
                            ObjTestResults.UpdateTestDesc($"This test case is not applicable for {USB_PD_Module_C2_Enums.Dual_StaticPortRole.DeclaredName()}: {Static?.DeclaredName()}");
                        }
                    }
                    else
                    {
                        ObjTestResults.UpdateTestResult(TestResult.Skip);
                        ObjTestResults.UpdateTestDesc($"This test case is not applicable for {USB_PD_Module_C2_Enums.SOP_DPCapability.DeclaredName()}: {m_UUTSopDP_Capability.DeclaredName()}");
                    }
                }
                else
                {
                    ObjTestResults.UpdateTestResult(TestResult.Skip);
                    ObjTestResults.UpdateTestDesc($"This test case is not applicable for {USB_PD_Module_C2_Enums.DPVDM_PortCapability.DeclaredName()}: {m_UUTDPAlt_Mode_Device_Type.DeclaredName()}");
                }
            }
            catch (Exception ex) { PDValidationHelper.LogExceptionIntoDebugLogger(ex); }
            return passFailStatus;
        }

        public override bool Configure()
        {
            bool passFailStatus = false;
            try
            {
                passFailStatus = base.Configure(); /*Base call configure*/
            }
            catch (Exception ex) { PDValidationHelper.LogExceptionIntoDebugLogger(ex); }
            return passFailStatus;
        }

        /// <summary>
        /// Validate the Display Port pin assignment support 
        /// </summary>
        public override PDTestResult Validate()
        {
            // Follows the same per-mode loop as the sibling DP tests; an exception is logged and
            // the partial result returned.
            PDTestResult finalTstResult = new PDTestResult(GetType().Name, "");
            try
            {
                base.Validate();
                Dictionary<int, PDModeDetails> dictPDModeIndex = ObjValHelp.m_SupportedPDModes_Details.DictPDModeIndex;
                for (int i = 0; i < dictPDModeIndex.Count; i++)
                {
                    PDTestResult subTest = new PDTestResult("PD3 Mode", "");
                    // The title names the DP capability discovery command, which is the reply
                    // checked for the sink pin assignment field.
                    PDTestResult valTestResult = new PDTestResult($"{SOP_TYPE.SOP.DeclaredName()} {VDM_CMD.DP_Capability_Discovery.DeclaredName()} DP Sink device Pin Assignment Supported check", "");
                    var lstAMSSeq = ObjTstrUtil.StrmServ.GetAMSList_PortA;
                    var totalMsgList = ObjTstrUtil.StrmServ.ObjCClinestreamer_PortA.TotalmsgList;
                    int iStartInd = -1;
                    int iSpInd = -1;
                    int iOccurance = 0;

                    ObjValHelp.m_SupportedPDModes_Details.GetAMSStSpInd(i, out iStartInd, out iSpInd, lstAMSSeq);
                    ObjValHelp.m_SupportedPDModes_Details.GetAssertionPacketStSpInd(i, out int iAssAmsStInd, out int iAssAmsSpInd, totalMsgList);
                    CurrentIterationDetails IDetails = new CurrentIterationDetails(totalMsgList, iAssAmsStInd, iAssAmsSpInd, lstAMSSeq, iStartInd, iSpInd);

                    // Bring-up covers identity, SVID and mode discovery; its last successful AMS
                    // is used below without checking its name.
                    bool isBringUpSuccess = ObjValHelp.BringUp_10_1_2_UFP_SOP(subTest, new VDMFieldsDataModel()
                    {
                        isDiscID = true,
                        isDiscSVID = true,
                        isDiscMode = true
                    }, IDetails, iOccurance, out AtomicMessageSequence lastSucessfullAms_v0, out AtomicMessageSequence _lastAMS_SOP_P, true);

                    if (isBringUpSuccess)
                    {
                        // Element 1 is the response element; its ObtainedPDMsgIndex selects the
                        // reply from the full message list of this iteration.
                        var pdMsg = IDetails.msgList[lastSucessfullAms_v0.ExpAMS.AmsElement[1].ObtainedPDMsgIndex];
                        // The field passes if its value matches either listed number.
                        var exp_valuse = new List<int>() { 20, 28 };
                        // The discard holds an out value this test does not need; the helper
                        // writes the comparison result into valTestResult.
                        ObjValHelp.ValidateVDMMessagePDElementValue(valTestResult, pdMsg, exp_valuse, false, out _, PDOEnum.DFP_D_capabilities_RxField, false);
                    }

                    ObjValHelp.AddTestResult(subTest, valTestResult);
                    finalTstResult.AddTest(subTest);
                }
            }
            catch (Exception ex) { PDValidationHelper.LogExceptionIntoDebugLogger(ex); }
            return finalTstResult;
        }

    }
}
