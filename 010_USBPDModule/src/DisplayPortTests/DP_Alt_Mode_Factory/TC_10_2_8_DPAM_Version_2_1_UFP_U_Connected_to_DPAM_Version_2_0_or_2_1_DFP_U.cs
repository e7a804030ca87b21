/*
 * Checks a DisplayPort Alt Mode device that declares DPAM version 2.1 against the PD traffic
 * captured on Port A. PreConfigure reads three VIF-derived values. If any of them is not accepted,
 * it marks the test NOT_APPLICABLE with a reason; otherwise it runs the base pre-configuration.
 * Validate walks every supported PD mode index, finds that mode's AMS range and message range, and
 * runs the UFP SOP bring-up flow for Discover Identity, SVIDs and Modes. When a Discover Modes
 * response is found, ValidationDiscoverModeAMS compares its fields with values read from the VIF
 * DP capability entries. Each stage logs any exception and returns its default result.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;

using AppFrameWork;
using SelvaDex;
using NorveVo;
using NorveVo.AMS_validation;
using static SelvaDex.USB_PD_Module_C2_Enums;
using DP_Alt_Mode_Device_Type = SelvaDex.DP_Alt_Mode_Device_Type;
using SOP_DP_Capability = SelvaDex.SOP_DP_Capability;
using DPAM_Version = SelvaDex.DPAM_Version;
using SOP_DP_Receptacle_Indication = SelvaDex.SOP_DP_Receptacle_Indication;
using SOP_USB2_Not_Used = SelvaDex.SOP_USB2_Not_Used;

using TestCaseHelper;
using USB_PDModule.USBPD_Rev2;

namespace USB_PDModule.DisplayPortTests.DP_Alt_Mode_Factory
{
    internal class TC_10_2_8_DPAM_Version_2_1_UFP_U_Connected_to_DPAM_Version_2_0_or_2_1_DFP_U : DPAltModeTestCases
    {
        public TC_10_2_8_DPAM_Version_2_1_UFP_U_Connected_to_DPAM_Version_2_0_or_2_1_DFP_U(TestCaseDetails objTestCaseDetails,
            USBPDConfigHelper objConfigHelper, PDValidationHelper objValHelper, PD_TesterCommCfg objCommonConfi) :
            base(objTestCaseDetails, objConfigHelper, objValHelper, objCommonConfi)
        {
        }

        /// <summary>
        /// Returns true only when all three checks pass and base.PreConfigure succeeds. For
        /// example, capability UFP_D_CAPABLE with DPAM VERSION_2_1 goes on to the base call, while
        /// the same capability with any other version records NOT_APPLICABLE and returns false.
        /// </summary>
        public override bool PreConfigure()
        {
            bool boolRes = false;
            try
            {
                ObjValHelp.GetApplicableVIFFields(out DP_Alt_Mode_Device_Type eApplicableDeviceType, out SOP_DP_Capability eApplicableCapability, out DPAM_Version eApplicableDPAMVer);
                // The checks are nested, so only the first one that fails writes its field name
                // and value into the test description. The later checks are not reached.
                if (eApplicableDeviceType == DP_Alt_Mode_Device_Type.NOT_USED ||
                    eApplicableDeviceType == DP_Alt_Mode_Device_Type.BOTH ||
                    eApplicableDeviceType == DP_Alt_Mode_Device_Type.UFP_D)
                {
                    if (eApplicableCapability == SOP_DP_Capability.UFP_D_CAPABLE ||
                        eApplicableCapability == SOP_DP_Capability.UFP_U_AND_UFP_D_CAPABLE)
                    {
                        if (eApplicableDPAMVer == DPAM_Version.VERSION_2_1)
                        {
                            boolRes = base.PreConfigure();
                        }
                        else
                        {
                            ObjTestResults.UpdateTestResult(TestResult.NOT_APPLICABLE);
                            ObjTestResults.UpdateTestDesc($"This test case is not applicable for {USB_PD_Module_C2_Enums.SOP_DPAM_VERSION.DeclaredName()}: {eApplicableDPAMVer.DeclaredName()}");
                        }
                    }
                    else
                    {
                        ObjTestResults.UpdateTestResult(TestResult.NOT_APPLICABLE);
                        ObjTestResults.UpdateTestDesc($"This test case is not applicable for {USB_PD_Module_C2_Enums.SOP_DP_PORT_CAPABILITY.DeclaredName()}: {eApplicableCapability.DeclaredName()}");
                    }
                }
                else
                {
                    ObjTestResults.UpdateTestResult(TestResult.NOT_APPLICABLE);
                    ObjTestResults.UpdateTestDesc($"This test case is not applicable for {USB_PD_Module_C2_Enums.SOP_DP_DEVICE_TYPE.DeclaredName()}: {eApplicableDeviceType.DeclaredName()}");
                }

            }
            catch (Exception ex)
            {
                // An exception leaves boolRes false, so pre-configuration counts as failed.
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
            return boolRes;
        }

        /// <summary>
        /// Adds nothing to the base configuration except catching and logging exceptions, which
        /// makes it return false.
        /// </summary>
        public override bool Configure()
        {
            bool boolRes = false;
            try
            {
                boolRes = base.Configure();
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
            return boolRes;
        }

        public override PDTestResult Validate()
        {
            // The overall result is named after the runtime class name and collects one sub-result
            // per supported PD mode.
            PDTestResult pdTestResult = new(GetType().Name, "");
            try
            {
                base.Validate();

                Dictionary<int, PDModeDetails> supPDModDictIndex = ObjValHelp.m_SupportedPDModes_Details.DictPDModeIndex;

                // The index i runs from 0 to Count - 1 and is passed as the mode index to both
                // range lookups. A mode list with no entries produces a result with no sub-tests.
                for (int i = 0; i < supPDModDictIndex.Count; i++)
                {

                    //------------------------------
                    //PD 3.0 SVDM Message
                    // | ------ |
                    // | Source |
                    // | ------ |
                    //Discover identity request
                    //ACK
                    //Discover SVIDs Request
                    //ACK
                    //Discover DP Mode Request
                    //ACK
                    //Discover DP Mode Response
                    //------------------------------

                    PDTestResult valTestResult_SVDM_Flow_Ack = new("PD3 Mode", "");
                    // This separate result holds the Discover Modes ACK field check, kept apart
                    // from the bring-up flow result.
                    PDTestResult valTestResult_Disc_Mode_Req = new($"{SOP_TYPE.SOP.DeclaredName()} {VDM_CMD.Discover_Modes.DeclaredName()} {VDM_CMD_Type.ACK.DeclaredName()} check", "");

                    List<AtomicMessageSequence> portA_lstAMS = ObjTstrUtil.StrmServ.GetAMSList_PortA;
                    List<PDMessage> totalMsgList = ObjTstrUtil.StrmServ.ObjCClinestreamer_PortA.TotalmsgList;

                    // Gets the start and stop positions of mode i's atomic message sequences
                    // within the Port A AMS list.
                    ObjValHelp.m_SupportedPDModes_Details.GetAMSStSpInd(i, out int discModeReqStInd, out int discModeReqSpInd, portA_lstAMS, false);
                    // Gets the matching start and stop positions in the full captured message
                    // list, so both views refer to the same part of the capture.
                    ObjValHelp.m_SupportedPDModes_Details.GetAssertionPacketStSpInd(i, out int sVDMstartIndex, out int sVDMstopIndex, totalMsgList, false);
                    CurrentIterationDetails curIterDetails = new(totalMsgList, sVDMstartIndex, sVDMstopIndex, portA_lstAMS, discModeReqStInd, discModeReqSpInd);

                    // Setting all three flags asks the bring-up check to cover Discover Identity,
                    // Discover SVIDs and Discover Modes in order.
                    VDMFieldsDataModel vifModel = new()
                    {
                        isDiscID = true,
                        isDiscSVID = true,
                        isDiscMode = true,
                    };
                    // Field comparison runs only when the bring-up flow succeeds and returns the
                    // AMS holding the Discover Modes exchange.
                    if (ObjValHelp.BringUp_10_1_2_UFP_SOP(valTestResult_SVDM_Flow_Ack, vifModel, curIterDetails, 0, out AtomicMessageSequence atmDiscModAckMsgAMS_Cable, out _))
                    {
                        // Element 1 of the expected AMS is taken as the response, and its
                        // ObtainedPDMsgIndex selects that message from the captured list.
                        PDMessage discModeRespPdMsg = curIterDetails.msgList[atmDiscModAckMsgAMS_Cable.ExpAMS.AmsElement[1].ObtainedPDMsgIndex];
                        if (discModeRespPdMsg != null)
                        {
                            ValidationDiscoverModeAMS(valTestResult_Disc_Mode_Req, i, discModeRespPdMsg);
                        }
                    }
                    // Both sub-results are handed to AddTestResult even when the bring-up failed,
                    // so the Discover Modes check still appears. Each mode index then adds one
                    // flow entry to the overall result.
                    ObjValHelp.AddTestResult(valTestResult_SVDM_Flow_Ack, valTestResult_Disc_Mode_Req);
                    pdTestResult.AddTest(valTestResult_SVDM_Flow_Ack);
                }

            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }

            return pdTestResult;
        }

        /// <summary>
        /// Builds an expected-fields model from the VIF DP capability entries and the
        /// pin-assignment values, then checks the given Discover Modes response against it for SOP.
        /// </summary>
        private void ValidationDiscoverModeAMS(PDTestResult valTestResult, int i, PDMessage discModeRespPdMsg)
        {
            try
            {
                int tempRegResult;
                // The DFP and UFP pin-assignment values come from ObjValHelp rather than from the
                // loop below, and they are what fill the pin-assignment fields of the model.
                tempRegResult = ObjValHelp.GetPinAssignmentVIFValue(valTestResult, SOP_DFP_DP_PIN_ASSIGNMENT);
                int tempRegResult1 = ObjValHelp.GetPinAssignmentVIFValue(valTestResult, SOP_UFP_DP_PIN_ASSIGNMENT);

                VIFOptionalComponentModel vifOptionalComponentModel = ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS().GetDPOptionalContent();
                Dictionary<int, VIFComplexType> supProtDictIndex = vifOptionalComponentModel.SOP_DP_Capabilities;

                // These defaults stay in effect when the capability dictionary has no entries. The
                // ?? fallbacks also replace any element that a capability entry leaves null.
                SOP_DP_Capability        eSOP_DP_Capability        = SOP_DP_Capability.NOT_USED_0;
                SOP_DP_Receptacle_Indication temp_eSOP_DP_Receptacle_Indication = SOP_DP_Receptacle_Indication.USB_TYPE_C_0;
                SOP_USB2_Not_Used temp_eSOP_USB2_Not_Used = SOP_USB2_Not_Used.NOT_USED_0;
                // If no entry sets eDP_Signaling, reading SpecVal below throws. The catch then
                // logs the exception and the Discover Modes comparison is skipped.
                VIFElementClass eDP_Signaling = null;
                VIFElementClass eDP_PinAssignmentConf = null;
                SOP_DP_Alt_Mode_Version temp_eSOP_DP_Alt_Mode_Version = SOP_DP_Alt_Mode_Version.VERSION_2_0;
                VIFElementClass eDP_AltModePinAssignmentConfCTS = null;
                foreach (KeyValuePair<int, VIFComplexType> kvp in supProtDictIndex)
                {
                    eSOP_DP_Capability = kvp.Value.GetVifElement(SOP_DP_PORT_CAPABILITY) ?? SOP_DP_Capability.NOT_USED_0;
                    temp_eSOP_DP_Receptacle_Indication = kvp.Value.GetVifElement(SOP_DP_RECEPT_INDICATION) ?? SOP_DP_Receptacle_Indication.USB_TYPE_C_0;
                    temp_eSOP_USB2_Not_Used = kvp.Value.GetVifElement(SOP_DP_USB2_0_SIGNALING_NOT_USED) ?? SOP_USB2_Not_Used.NOT_USED_0;
                    eDP_PinAssignmentConf = kvp.Value.GetVifElement(SOP_DFP_DP_PIN_ASSIGNMENT);
                    eDP_Signaling = kvp.Value.GetVifElement(SOP_DP_SIGNALING);
                    temp_eSOP_DP_Alt_Mode_Version = kvp.Value.GetVifElement(SOP_DP_ALT_MODE_VERSION) ?? SOP_DP_Alt_Mode_Version.VERSION_2_0;
                    eDP_AltModePinAssignmentConfCTS = kvp.Value.GetVifElement(SOP_UFP_DP_PIN_ASSIGNMENT);
                }

                // The expected-field model takes its values from the last entry of
                // SOP_DP_Capabilities, since the loop above overwrites each variable on every
                // pass. Note that DpamVersion is set to temp_eSOP_DP_Alt_Mode_Version, not to
                // the mode index i.
                VDMFieldsDataModel vifModel = new()
                {
                    PortCapability = new() { (int)eSOP_DP_Capability },
                    DpSignal = new() { (int)eDP_Signaling.SpecVal },
                    RecepIndication = new() { (int)temp_eSOP_DP_Receptacle_Indication },
                    USB2_Signaling = new() { (int)temp_eSOP_USB2_Not_Used },
                    DfpdPinAssignment = new() { tempRegResult },
                    UfpdPinAssignment = new() { tempRegResult1 },
                    DpamVersion = new() { (int)temp_eSOP_DP_Alt_Mode_Version },
                    isDiscMode = true
                };

                // The comparison result is written into valTestResult, which the caller later
                // hands to AddTestResult.
                ObjValHelp.Validate_Tester_Discover_Mode_Configuration(valTestResult, discModeRespPdMsg, vifModel, false, SOP_TYPE.SOP);
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
        }
    }
}
