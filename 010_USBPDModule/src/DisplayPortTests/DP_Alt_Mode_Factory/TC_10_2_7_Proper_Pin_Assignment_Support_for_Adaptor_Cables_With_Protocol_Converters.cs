/*
 * Decides from VIF values whether this adaptor cable case applies, then checks the Discover Modes
 * ACK in the captured PD traffic against values built from the VIF. PreConfigure stores the
 * captive cable value in a field, and ValidationDiscoverModeAMS later reads it to choose one
 * expected UFP_D value. Validate checks each supported PD mode separately and passes each passing
 * mode's response message to ValidationDiscoverModeAMS. That method reads the DP optional VIF
 * content, builds the expected fields and hands them to the shared validation helper.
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
    internal class TC_10_2_7_Proper_Pin_Assignment_Support_for_Adaptor_Cables_With_Protocol_Converters : DPAltModeTestCases
    {
        /// <summary>
        /// Holds the value read in PreConfigure for ValidationDiscoverModeAMS, and stays NA until
        /// PreConfigure assigns it.
        /// </summary>
        Status? captiveCable = Status.NA;

        public TC_10_2_7_Proper_Pin_Assignment_Support_for_Adaptor_Cables_With_Protocol_Converters(
            TestCaseDetails objTestCaseDetails, USBPDConfigHelper objConfigHelper,
            PDValidationHelper objValHelper, PD_TesterCommCfg objCommonConfi) : base(objTestCaseDetails, objConfigHelper, objValHelper, objCommonConfi)
        {

        }

        /// <summary>
        /// Checks the captive cable field first (it must be Reject), then device type
        /// Sink_Type_C_Modal_C2, then SOP_Only. The method returns true only through
        /// base.PreConfigure, and every mismatch records NotApplicable with the failing field and
        /// its value.
        /// </summary>
        public override bool PreConfigure()
        {
            bool functionStatus = false;

            try
            {
                //Pre-requisite device config
                captiveCable = ModuleHelper.GetVIFNewModel_P1.
                    GetVIFComponentModel_CTS().GetStaticPortElement(USB_PD_Module_C2_Enums.Captive_Cable_0CTS) ?? Status.NA;

                ObjValHelp.GetApplicableVIFFields(out var deviceType, out var SOP_DP_Capability, out _);

                // A missing captive cable entry was stored as NA, which fails this check.
                if (captiveCable == Status.Reject)
                {
                    if (deviceType == DP_Alt_Mode_Device_Type.Sink_Type_C_Modal_C2)
                    {
                        if(SOP_DP_Capability == SOP_DP_Capability.SOP_Only)
                        {
                            functionStatus = base.PreConfigure();
                        }
                        else
                        {
                            ObjTestResults.UpdateTestResult(TestResult.NotApplicable);
                            ObjTestResults.UpdateTestDesc($"This test case is not applicable for {USB_PD_Module_C2_Enums.SOP_DP_Capability.DeclaredName()}: {SOP_DP_Capability.DeclaredName()}.", -1);
                        }
                    }
                    else
                    {
                        ObjTestResults.UpdateTestResult(TestResult.NotApplicable);
                        ObjTestResults.UpdateTestDesc($"This test case is not applicable for {USB_PD_Module_C2_Enums.DP_Alt_Mode_Device_Type.DeclaredName()}: {deviceType.DeclaredName()}.", -1);
                    }
                }
                else
                {
                    ObjTestResults.UpdateTestResult(TestResult.NotApplicable);
                    ObjTestResults.UpdateTestDesc($"This test case is not applicable for {USB_PD_Module_C2_Enums.Captive_Cable_0CTS.DeclaredName()}: {captiveCable?.DeclaredName()}.", -1);
                }
            }
            catch (Exception ex)
            {
                // The exception is only logged, so the method returns false.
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

        /// <summary>
        /// Like the 10.2.6 case, this walks each mode index and its own slice of the port A
        /// capture. The difference is that the response fields are checked by
        /// ValidationDiscoverModeAMS.
        /// </summary>
        public override PDTestResult Validate()
        {
            var valTestResult = new PDTestResult(GetType().Name, "");
            try
            {
                base.Validate();

                var DictPDModeIndex = ObjValHelp.m_SupportedPDModes_Details.DictPDModeIndex;

                for (int i = 0; i < DictPDModeIndex.Count; i++)
                {
                    var ObjPD3MODE = new PDTestResult("PD3 Mode", "");
                    var DisModeFlds = new PDTestResult($"{SOP_TYPE.SOP.DeclaredName()} {VDM_CMD.DiscoverModes.DeclaredName()} {VDM_CMD_Type.ResponseACK.DeclaredName()} fields check", "");
                    var AMSList = ObjTstrUtil.StrmServ.GetAMSList_PortA;
                    var TotalmsgList = ObjTstrUtil.StrmServ.ObjCClinestreamer_PortA.TotalmsgList;

                    int expAMSStInd = -1, expAMSSpInd = -1;
                    int expNumofMsgInAMS = 0;

                    ObjValHelp.m_SupportedPDModes_Details.GetAMSStSpInd(i, out expAMSStInd, out expAMSSpInd, AMSList);
                    ObjValHelp.m_SupportedPDModes_Details.GetAssertionPacketStSpInd(i, out var expMsgStInd, out var expMsgSpInd, TotalmsgList);

                    var currentIterationDetails = new CurrentIterationDetails(TotalmsgList, expMsgStInd, expMsgSpInd, AMSList, expAMSStInd, expAMSSpInd);
                    var vdmFieldsDataModel = new VDMFieldsDataModel
                    {
                        isDiscID = true, isDiscSVID = true, isDiscMode = true
                    };

                    // When this check fails, ValidationDiscoverModeAMS is skipped, and an empty
                    // DisModeFlds is still attached below.
                    var result = ObjValHelp.BringUp_10_1_2_UFP_SOP(ObjPD3MODE, vdmFieldsDataModel, currentIterationDetails, expNumofMsgInAMS,
                                                out var SupportedModeAMS, out var ExitModeAMS);

                    if (result)
                    {
                        // AmsElement[1] holds the capture index of the second message in the
                        // supported mode AMS, and that message is checked as the Discover Modes
                        // ACK.
                        var msg = currentIterationDetails.msgList[SupportedModeAMS.ExpAMS.AmsElement[1].ObtainedPDMsgIndex];

                        ValidationDiscoverModeAMS(DisModeFlds, msg);
                    }

                    ObjValHelp.AddTestResult(ObjPD3MODE, DisModeFlds);
                    valTestResult.AddTest(ObjPD3MODE);
                }

            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }

            // Modes already added are returned even if an exception stops the loop.
            return valTestResult;
        }

        /// <summary>
        /// Builds the expected field values from the VIF and captiveCable, then passes them with
        /// the message to Validate_Tester_SOP_Discover_Mode_Configuration, which records into
        /// valTestResult.
        /// </summary>
        private void ValidationDiscoverModeAMS(PDTestResult valTestResult, PDMessage discModeRespPdMsg)
        {
            try
            {

                var vifOptionalModel = ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS().GetDPOptionalContent();

                var vifSOP_DP_Capabilities = vifOptionalModel.SOP_DP_Capabilities;

                // ReservedForFutureUse is the fallback for each value whose VIF element is
                // missing.
                var USB2_Signaling = SOP_USB2_Not_Used.ReservedForFutureUse;
                var DpamVersion = SOP_DPAM_Version.ReservedForFutureUse;
                VIFElementClass UfpdPinAssignment = null;

                // Each pass overwrites all three values, so with several SOP capability entries
                // only the last one counts. With none, UfpdPinAssignment stays null, and reading
                // its SpecVal below throws into the catch.
                foreach (var SOPCapability in vifSOP_DP_Capabilities)
                {
                    USB2_Signaling = SOPCapability.Value.GetVifElement(USB_PD_Module_C2_Enums.USB2_Signaling) ?? SOP_USB2_Not_Used.ReservedForFutureUse;
                    DpamVersion = SOPCapability.Value.GetVifElement(USB_PD_Module_C2_Enums.SOP_DPAM_Version) ?? SOP_DPAM_Version.ReservedForFutureUse;
                    UfpdPinAssignment = PDValidationHelper.GetPinAssignmentVifElement(SOPCapability.Value, USB_PD_Module_C2_Enums.UFP_D_Pin_Assignment_Supported);
                }

                //Port Capabilities - UFP_D
                var UfpdPinAssignment_UFP = 4;

                //Port Capabilities - UFP_D Receptacle
                var UfpdPinAssignment_UFP_Receptacle = captiveCable == Status.Reject ? 8 : 16;


                // The UfpdPinAssignment list carries 4 and the receptacle value. That value is 8
                // when captiveCable is Reject, as it is whenever PreConfigure reached
                // base.PreConfigure, and 16 otherwise. DfpdPinAssignment takes SpecVal from the
                // VIF UFP_D pin assignment element.
                var validationDataModel = new VDMFieldsDataModel {
                    PortCapability = new List<int>(new[] { 1 }),
                    RecepIndication = new List<int>(new[] { 0 }),
                    USB2_Signaling = new List<int>(new[] { (int)USB2_Signaling }),
                    DfpdPinAssignment = new List<int>(new[] { (int)UfpdPinAssignment.SpecVal }),
                    UfpdPinAssignment = new List<int>(new[] { UfpdPinAssignment_UFP, UfpdPinAssignment_UFP_Receptacle }),
                    DpamVersion = new List<int>(new[] { (int)DpamVersion }),
                    isDiscMode = true
                };

                ObjValHelp.Validate_Tester_SOP_Discover_Mode_Configuration(valTestResult, discModeRespPdMsg, validationDataModel, true);
            }
            catch (Exception ex)
            {
                // Failures are only logged, so the caller sees just what was recorded in
                // valTestResult before the throw.
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
        }
    }
}
