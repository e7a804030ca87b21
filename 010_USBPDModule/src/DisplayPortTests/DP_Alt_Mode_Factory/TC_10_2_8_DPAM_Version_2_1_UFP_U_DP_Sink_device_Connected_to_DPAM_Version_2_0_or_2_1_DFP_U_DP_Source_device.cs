/*
 * Runs a DisplayPort Alt Mode compliance test that checks the Discover Modes response of a UFP_U
 * sink reporting DPAM version 2.1. PreConfigure reads the VIF fields and marks the test not
 * applicable unless the device type, SOP DP capability and DPAM version all qualify; only then
 * does it defer to the base setup. Validate walks each supported PD mode and cuts the captured
 * Port A stream into that mode's AMS and message windows. It runs the 10.1.2 UFP SOP bring-up on
 * that window, and on success passes the chosen response message to ValidationDiscoverModeAMS.
 * That method compares the message with VDM fields built from the VIF SOP DP capability entries.
 */
using AppFrameWork;
using SelvaDex;
using NorveVo.AMS_validation;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using TestCaseHelper;
using USB_PDModule.USBPD_Rev2;

namespace USB_PDModule.DisplayPortTests.DP_Alt_Mode_Factory
{
    internal class TC_10_2_8_DPAM_Version_2_1_UFP_U_DP_Sink_device_Connected_to_DPAM_Version_2_0_or_2_1_DFP_U_DP_Source_device : DPAltModeTestCases
    {
        public TC_10_2_8_DPAM_Version_2_1_UFP_U_DP_Sink_device_Connected_to_DPAM_Version_2_0_or_2_1_DFP_U_DP_Source_device(TestCaseDetails objTestCaseDetails, USBPDConfigHelper objConfigHelper, PDValidationHelper objValHelper, PD_TesterCommCfg objCommonConfi)
            : base(objTestCaseDetails, objConfigHelper, objValHelper, objCommonConfi)
        {
        }

        public override bool PreConfigure()
        {
            bool retVal = false;
            try
            {
                // GetApplicableVIFFields assigns all three values through out parameters, so these
                // initial values are always replaced before they are read.
                DP_Alt_Mode_Device_Type dP_Alt_Mode_Device = DP_Alt_Mode_Device_Type.UFP_U_Device;
                SOP_DP_Capability sop_DP_Capability = SOP_DP_Capability.UFP_D_Capable;
                DPAM_Version dpam_Version = DPAM_Version.Version_2_1;

                ObjValHelp.GetApplicableVIFFields(out dP_Alt_Mode_Device, out sop_DP_Capability, out dpam_Version);

                // Four device types are accepted here; any other type ends in a not-applicable
                // result naming the declared type.
                if (dP_Alt_Mode_Device == DP_Alt_Mode_Device_Type.UFP_U_Device || dP_Alt_Mode_Device == DP_Alt_Mode_Device_Type.DFP_U_Device
                    || dP_Alt_Mode_Device == DP_Alt_Mode_Device_Type.Cable_Device || dP_Alt_Mode_Device == DP_Alt_Mode_Device_Type.AMA)
                {
                    // The capability must include UFP_D, either alone or as Both_Capable, because
                    // the test drives the device as a DP sink.
                    if (sop_DP_Capability == SOP_DP_Capability.UFP_D_Capable || sop_DP_Capability == SOP_DP_Capability.Both_Capable)
                    {
                        // Only version 2.1 reaches the base setup. In every not-applicable branch
                        // retVal stays false, so the caller sees PreConfigure fail after the Na
                        // result is recorded.
                        if (dpam_Version == DPAM_Version.Version_2_1)
                        {
                            retVal = base.PreConfigure();
                        }
                        else
                        {
                            ObjTestResults.UpdateTestResult(TestResult.Na);
                            ObjTestResults.UpdateTestDesc(String.Format("This test case is not applicable for {0}: {1}"
                                , USB_PD_Module_C2_Enums.VIF_DPAM_Version.DeclaredName(), dpam_Version.DeclaredName()), -1, false);
                        }
                    }
                    else
                    {
                        ObjTestResults.UpdateTestResult(TestResult.Na);
                        ObjTestResults.UpdateTestDesc(String.Format("This test case is not applicable for {0}: {1}"
                                , USB_PD_Module_C2_Enums.VIF_SOP_DP_Capability.DeclaredName(), sop_DP_Capability.DeclaredName()), -1, false);
                    }
                }
                else
                {
                    ObjTestResults.UpdateTestResult(TestResult.Na);
                    ObjTestResults.UpdateTestDesc(String.Format("This test case is not applicable for {0}: {1}"
                        , USB_PD_Module_C2_Enums.VIF_DP_Alt_Mode_Device_Type.DeclaredName(), dP_Alt_Mode_Device.DeclaredName()), -1, false);
                }
            }
            catch (Exception ex)
            {
                // An exception is logged and swallowed, leaving retVal false.
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
            return retVal;
        }

        public override bool Configure()
        {
            bool retVal = false;
            try
            {
                // All configuration comes from the base class; this override only adds exception
                // logging, which returns false on failure.
                retVal = base.Configure();
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
            return retVal;
        }

        public override PDTestResult Validate()
        {
            PDTestResult pDTestResult = new PDTestResult(GetType().Name, "");
            try
            {
                // The return value of the base validation is discarded; the result returned here
                // is built only from the per-mode loop below.
                base.Validate();

                System.Collections.Generic.Dictionary<int, PDModeDetails> dictPDModeIndex = ObjValHelp.m_SupportedPDModes_Details.DictPDModeIndex;
                // The loop index i, from 0 to Count minus 1, is passed as the mode index to the
                // range lookups; the dictionary's keys themselves are never read.
                for (int i = 0; i < dictPDModeIndex.Count; i++)
                {
                    // Each mode gets its own parent result for the bring-up steps and a separate
                    // child result for the Discover Modes check, which are joined at the end of
                    // the iteration.
                    PDTestResult obTestResult = new PDTestResult("PD3 Mode", "");

                    PDTestResult valTestResult = new PDTestResult(String.Format("{0} {1} {2} check", SOP_TYPE.SOP.DeclaredName(), VDM_CMD.Discover_Modes.DeclaredName(), VDM_CMD_Type.REQ.DeclaredName()), "");

                    List<AtomicMessageSequence> listOfAMS = ObjTstrUtil.StrmServ.GetAMSList_PortA;
                    List<PDMessage> TotalmsgList = ObjTstrUtil.StrmServ.ObjCClinestreamer_PortA.TotalmsgList;

                    // The -1 values are replaced by GetAMSStSpInd; srcCapIndex stays 0 and is
                    // handed to the bring-up.
                    int amsStart = -1, amsEnd = -1, srcCapIndex = 0;
                    ObjValHelp.m_SupportedPDModes_Details.GetAMSStSpInd(i, out amsStart, out amsEnd, listOfAMS, false);
                    int assertionStart, assertionEnd;
                    ObjValHelp.m_SupportedPDModes_Details.GetAssertionPacketStSpInd(i, out assertionStart, out assertionEnd, TotalmsgList, false);
                    // Bundling the message list, AMS list and both windows confines the bring-up
                    // search to this mode's part of the capture.
                    CurrentIterationDetails obCIT = new CurrentIterationDetails(TotalmsgList, assertionStart, assertionEnd, listOfAMS, amsStart, amsEnd);

                    // These flags ask the bring-up to run its Discover Identity, Discover SVIDs
                    // and Discover Modes steps.
                    VDMFieldsDataModel objPdVif = new VDMFieldsDataModel
                    {
                        isDiscID = true,
                        isDiscSVID = true,
                        isDiscMode = true,
                    };

                    bool isBringUpSuccess = ObjValHelp.BringUp_10_1_2_UFP_SOP(obTestResult, objPdVif, obCIT, srcCapIndex
                                , out AtomicMessageSequence actualDiscIdResponseAMS, out AtomicMessageSequence actualDiscSvidResponseAMS, false);

                    // When bring-up fails, valTestResult stays empty but is still attached below,
                    // so every mode appears in the report.
                    if (isBringUpSuccess)
                    {
                        // The response is taken from the full message list at the index that the
                        // bring-up recorded for element 1 of the first out sequence.
                        var currPdResponse = obCIT.msgList[actualDiscIdResponseAMS.ExpAMS.AmsElement[1].ObtainedPDMsgIndex];
                        if (currPdResponse != null)
                        {
                            ValidationDiscoverModeAMS(valTestResult, i, currPdResponse);
                        }
                    }

                    // Attaching happens after the check, so the validation result sits under this
                    // mode's entry.
                    ObjValHelp.AddTestResult(obTestResult, valTestResult);
                    pDTestResult.AddTest(obTestResult);
                }
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
            return pDTestResult;
        }

        private void ValidationDiscoverModeAMS(PDTestResult valTestResult, int i, PDMessage discModeRespPdMsg)
        {
            try
            {
                // Expected values come from the VIF component model rather than from the captured
                // traffic.
                var vifComponent = ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS(false);
                VIFOptionalComponentModel obVifOpCompModel = vifComponent.GetDPOptionalContent();
                System.Collections.Generic.Dictionary<int, VIFComplexType> dictOfSOPDPCap = obVifOpCompModel.SOP_DP_Capabilities;

                // Fallback defaults apply to fields a VIF entry lacks; the ?? operators below
                // reuse these same defaults per element.
                SOP_DP_Capability sopDpCapabilities = SOP_DP_Capability.NA;
                SOP_DP_Receptacle_Indication sopDpRecptacleIndication = SOP_DP_Receptacle_Indication.USB_Type_C;
                SOP_USB2_Not_Used sopUsb2NotUsed = SOP_USB2_Not_Used.USB2_2_Supported;
                VIFElementClass dfpPinAssignment = null;

                SOP_DPAM_Version sopDpAltModeVersion = SOP_DPAM_Version.DPAM_V2_1;
                VIFElementClass ufpPinAssignment = null;
                // Every entry overwrites all six values, so only the last entry in enumeration
                // order determines the expected fields.
                foreach (KeyValuePair<int, VIFComplexType> item in dictOfSOPDPCap)
                {
                    sopDpCapabilities = item.Value.GetVifElement(USB_PD_Module_C2_Enums.VIF_SOP_DP_Capability) ?? SOP_DP_Capability.NA;
                    sopDpRecptacleIndication = item.Value.GetVifElement(USB_PD_Module_C2_Enums.VIF_SOP_DP_Receptacle_Indication) ?? SOP_DP_Receptacle_Indication.USB_Type_C;
                    sopUsb2NotUsed = item.Value.GetVifElement(USB_PD_Module_C2_Enums.VIF_SOP__DP_USB2_Not_Used) ?? SOP_USB2_Not_Used.USB2_2_Supported;
                    dfpPinAssignment = PDValidationHelper.GetPinAssignmentVifElement(item.Value, USB_PD_Module_C2_Enums.VIF_SOP__DP_DFP_D_Pin_Assignment);

                    sopDpAltModeVersion = item.Value.GetVifElement(USB_PD_Module_C2_Enums.VIF_SOP__DPAM_Version) ?? SOP_DPAM_Version.DPAM_V2_1;
                    ufpPinAssignment = PDValidationHelper.GetPinAssignmentVifElement(item.Value, USB_PD_Module_C2_Enums.VIF_SOP__DP_UFP_D_Pin_Assignment);
                }

                // Each field is a single-element list holding the enum or spec value as an int;
                // DpSignal is fixed at 1 rather than read from the VIF.
                VDMFieldsDataModel objPdVif = new VDMFieldsDataModel
                {
                    PortCapability = new List<int> { (int)sopDpCapabilities },
                    DpSignal = new List<int> { 1 },
                    RecepIndication = new List<int> { (int)sopDpRecptacleIndication },
                    USB2_Signaling = new List<int> { (int)sopUsb2NotUsed },
                    DfpdPinAssignment = new List<int> { (int)dfpPinAssignment.SpecVal },
                    UfpdPinAssignment = new List<int> { (int)ufpPinAssignment.SpecVal },
                    DpamVersion = new List<int> { (int)sopDpAltModeVersion }
                };

                // Setting isDiscMode directs the tester validation toward Discover Modes content.
                objPdVif.isDiscMode = true;
                ObjValHelp.Validate_Tester_SOP_Discover_Mode_Configuration(valTestResult, discModeRespPdMsg, objPdVif, false, true);
            }
            catch (Exception ex)
            {
                // An exception is logged and swallowed, so valTestResult keeps only the checks
                // recorded before it was thrown.
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
        }
    }
}
