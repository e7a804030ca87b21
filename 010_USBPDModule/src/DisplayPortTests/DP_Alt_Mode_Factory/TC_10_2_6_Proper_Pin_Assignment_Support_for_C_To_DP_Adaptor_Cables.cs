/*
 * Decides from VIF values whether this C-to-DP adaptor cable case applies, then checks the
 * Discover Modes ACK in the captured PD traffic. PreConfigure marks the case NotApplicable unless
 * the device type, the SOP DP capability and the captive cable field all match, and only then runs
 * the base setup. Validate checks each supported PD mode separately and, when the shared bring-up
 * check passes, checks four fields of that mode's response.
 */
using System;
using System.Collections.Generic;
using AppFrameWork;
using NorveVo.AMS_validation;
using SelvaDex;
using USB_PDModule.USBPD_Rev2;
using TestCaseHelper;

namespace USB_PDModule.DisplayPortTests.DP_Alt_Mode_Factory
{
    class TC_10_2_6_Proper_Pin_Assignment_Support_for_C_To_DP_Adaptor_Cables : DPAltModeTestCases
    {
        public TC_10_2_6_Proper_Pin_Assignment_Support_for_C_To_DP_Adaptor_Cables(TestCaseDetails objTestCaseDetails, USBPDConfigHelper objConfigHelper, PDValidationHelper objValHelper, PD_TesterCommCfg objCommonConfi) :
            base(objTestCaseDetails, objConfigHelper, objValHelper, objCommonConfi)
        {
        }

        /// <summary>
        /// Returns true only when all three VIF conditions hold and base.PreConfigure succeeds.
        /// Every other path returns false, after recording NotApplicable and a description that
        /// names the first mismatched field and its value.
        /// </summary>
        public override bool PreConfigure()
        {
            bool functionStatus = false;
            try
            {
                // A missing captive cable entry falls back to Accept, which is not Reject, so an
                // absent value also makes the case NotApplicable.
                Status? VconnOption = ModuleHelper.GetVIFNewModel_P1.
                    GetVIFComponentModel_CTS().GetStaticPortElement(USB_PD_Module_C2_Enums.Captive_Cable_0CTS) ?? Status.Accept;

                ObjValHelp.GetApplicableVIFFields(out var deviceType, out var SOP_DP_Capability, out _);

                if (deviceType == DP_Alt_Mode_Device_Type.Ping_Pin_Reassigned_Modal_C2C)
                {
                    if(SOP_DP_Capability == SOP_DP_Capability.SOP_And_SOP_Prime)
                    {
                        if(VconnOption == Status.Reject)
                        {
                            functionStatus = base.PreConfigure();
                        }
                        else
                        {
                            ObjTestResults.UpdateTestResult(TestResult.NotApplicable);
                            ObjTestResults.UpdateTestDesc($"This test case is not applicable for {USB_PD_Module_C2_Enums.Captive_Cable_0CTS.DeclaredName()}: {VconnOption?.DeclaredName()}", -1);
                        }
                    }
                    else
                    {
                        ObjTestResults.UpdateTestResult(TestResult.NotApplicable);
                        ObjTestResults.UpdateTestDesc($"This test case is not applicable for {USB_PD_Module_C2_Enums.SOP_DP_Capability.DeclaredName()}: {SOP_DP_Capability.DeclaredName()}", -1);
                    }
                }
                else
                {
                    ObjTestResults.UpdateTestResult(TestResult.NotApplicable);
                    ObjTestResults.UpdateTestDesc($"This test case is not applicable for {USB_PD_Module_C2_Enums.DP_Alt_Mode_Device_Type.DeclaredName()}: {deviceType.DeclaredName()}", -1);
                }


            }
            catch (Exception ex)
            {
                // Exceptions are only logged, and functionStatus stays false, so a throw inside
                // base.PreConfigure reports the same as a skipped setup.
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }

            return functionStatus;
        }

        public override bool Configure()
        {
            bool functionStatus = false;
            try
            {
                functionStatus = base.Configure();
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
            return functionStatus;
        }

        public override PDTestResult Validate()
        {
            var valTestResult = new PDTestResult(GetType().Name, "");
            try
            {
                // The base result is discarded; the outcome of this case comes only from the
                // per-mode results built below.
                base.Validate();

                var DictPDModeIndex = ObjValHelp.m_SupportedPDModes_Details.DictPDModeIndex;

                // One PD3 Mode result is built for each entry in DictPDModeIndex, and i is the
                // mode index for both range lookups.
                for (int i = 0; i < DictPDModeIndex.Count; i++)
                {
                    var ObjPD3MODE = new PDTestResult("PD3 Mode", "");
                    var DisModeFlds = new PDTestResult($"{SOP_TYPE.SOP.DeclaredName()} {VDM_CMD.DiscoverModes.DeclaredName()} {VDM_CMD_Type.ResponseACK.DeclaredName()} fields check", "");
                    var AMSList = ObjTstrUtil.StrmServ.GetAMSList_PortA;
                    var TotalmsgList = ObjTstrUtil.StrmServ.ObjCClinestreamer_PortA.TotalmsgList;

                    int expAMSStInd = -1, expAMSSpInd = -1;
                    int expNumofMsgInAMS = 0;

                    // The out values replace the -1 defaults and mark the AMS entries and captured
                    // messages that belong to mode i, so each pass checks only its own part of the
                    // capture.
                    ObjValHelp.m_SupportedPDModes_Details.GetAMSStSpInd(i, out expAMSStInd, out expAMSSpInd, AMSList);
                    ObjValHelp.m_SupportedPDModes_Details.GetAssertionPacketStSpInd(i, out var expMsgStInd, out var expMsgSpInd, TotalmsgList);

                    var currentIterationDetails = new CurrentIterationDetails(TotalmsgList, expMsgStInd, expMsgSpInd, AMSList, expAMSStInd, expAMSSpInd);
                    var vdmFieldsDataModel = new VDMFieldsDataModel
                    {
                        isDiscID = true, isDiscSVID = true, isDiscMode = true
                    };

                    // When this check fails, the field checks are skipped, but the empty
                    // DisModeFlds result is still attached below.
                    var result = ObjValHelp.BringUp_10_1_2_UFP_SOP(ObjPD3MODE, vdmFieldsDataModel, currentIterationDetails, expNumofMsgInAMS,
                                                out var SupportedModeAMS, out var ExitModeAMS);

                    if (result)
                    {
                        // AmsElement[1] holds the capture index of the second message in the
                        // supported mode AMS, and that message is checked as the Discover Modes
                        // ACK.
                        var msg = currentIterationDetails.msgList[SupportedModeAMS.ExpAMS.AmsElement[1].ObtainedPDMsgIndex];

                        // Each call checks one PDOEnum field of the message against a list of
                        // values and records into DisModeFlds; the same list holding 16 serves
                        // both pin assignment fields.
                        var DisModeFlds_subCommand = new List<int>(new[] { 3 });
                        ObjValHelp.ValidateVDMMessagePDElementValue(DisModeFlds, msg, DisModeFlds_subCommand, false, out _, PDOEnum.SubCommand);

                        var DisModeFlds_VDMHeader_CommandType = new List<int>(new[] { 2 });
                        ObjValHelp.ValidateVDMMessagePDElementValue(DisModeFlds, msg, DisModeFlds_VDMHeader_CommandType, false, out _,
                            PDOEnum.NumDataObjects);

                        var DisModeFlds_PinAssigmt_Src = new List<int>(new[] { 16 });
                        ObjValHelp.ValidateVDMMessagePDElementValue(DisModeFlds, msg, DisModeFlds_PinAssigmt_Src, false, out _, PDOEnum.DFP_D_Pin_Assignment);
                        ObjValHelp.ValidateVDMMessagePDElementValue(DisModeFlds, msg, DisModeFlds_PinAssigmt_Src, false, out _, PDOEnum.UFP_D_Pin_Assignment);
                    }

                    // DisModeFlds is nested under this mode's result, so each mode reports its own
                    // field checks.
                    ObjValHelp.AddTestResult(ObjPD3MODE, DisModeFlds);
                    valTestResult.AddTest(ObjPD3MODE);
                }

            }  
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }

            // If an exception stops the loop, the modes already added are still returned.
            return valTestResult;
        }
    }
}
