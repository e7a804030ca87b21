/*
 * Checks how a VCONN-powered DP sink enters a low-power state, reusing the helper that the
 * VBUS-powered maintaining-mode test calls, with a final flag of true. PreConfigure compares the
 * VIF with a DPAM 2.1 DP sink profile with Bit_3_DPSource_Sink capability. It runs base setup only
 * when DP suspend is reported as not supported, and any other value marks the test Blocked.
 * Validate slices the port A capture into per-mode windows and gathers one "PD3 Mode" result for
 * each.
 */
using System;
using System.Collections.Generic;
using AppFrameWork;
using SelvaDex;
using TestCaseHelper;
using NorveVo;
using USB_PDModule.USBPD_Rev2;
using NorveVo.AMS_validation;

namespace USB_PDModule.DisplayPortTests.DP_Alt_Mode_Factory
{
    class TC_10_5_3_Entry_into_low_power_state_with_VCONN_powered_DP_Sink_device : DPAltModeTestCases
    {
        public TC_10_5_3_Entry_into_low_power_state_with_VCONN_powered_DP_Sink_device(TestCaseDetails objTestCaseDetails, USBPDConfigHelper objConfigHelper, PDValidationHelper objValHelper, PD_TesterCommCfg objCommonConfi)
          : base(objTestCaseDetails, objConfigHelper, objValHelper, objCommonConfi)
        {

        }

        /// <summary>
        /// Returns false on an exception, or when either the VIF applicability check or base setup
        /// fails.
        /// </summary>
        public override bool PreConfigure()
        {
            bool returnValue = false;
            try
            {
                SOP_DP_Suspend_Support suspendSupport;
                // Suspend support is fetched first but only looked at after the VIF check passes.
                ObjValHelp.GetApplicableVIFFIeld_DPSuspendSupport(out suspendSupport);               

                //VIF check for Manual Test
                ObjValHelp.GetApplicableVIFFields(out DP_Alt_Mode_Device_Type applicableAltModeDeviceType, out SOP_DP_Capability DpCapablility, out DPAM_Version dpamVersion);
                // The expected profile is a DP sink with Bit_3_DPSource_Sink capability at DPAM
                // 2.1. The helper matches it against the VIF-derived profile built next.
                DPApplicabilityModel testcaseBasedDP = new DPApplicabilityModel(DP_Alt_Mode_Device_Type.DP_Sink, SOP_DP_Capability.Bit_3_DPSource_Sink, DPAM_Version.DPAM_Version_2_1);
                DPApplicabilityModel VIFBasedDP = new DPApplicabilityModel(applicableAltModeDeviceType, DpCapablility, dpamVersion);

                returnValue = ObjValHelp.ValidateDPUUTVIFCheck(ObjTestResults, testcaseBasedDP, VIFBasedDP);

                if (returnValue)
                {
                    // Base setup runs only for NOT_Supported. Other suspend values mark the test
                    // Blocked and are named in the description.
                    if (suspendSupport == SOP_DP_Suspend_Support.NOT_Supported)
                    {
                        returnValue = base.PreConfigure();
                    }
                    else
                    {
                        ObjTestResults.UpdateTestResult(AppFrameWork.TestResult.Blocked);
                        ObjTestResults.UpdateTestDesc(
                            $"This test case is not applicable for {USB_PD_Module_C2_Enums.VIF_SOP_DP_SUSPEND_CHARACTERISTICS.DeclaredName()}: {suspendSupport.DeclaredName()}",
                            -1, false);

                    }
                }
            }
            catch (Exception e)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(e);
            }
            return returnValue;
        }
        /// <summary>
        /// Adds nothing beyond base setup except logging an exception and returning false.
        /// </summary>
        public override bool Configure()
        {
            bool returnValue = false;
            try
            {
                returnValue = base.Configure();
            }
            catch (Exception excep)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(excep);
            }
            return returnValue;
        }
        /// <summary>
        /// Returns the parent result on every path, even if an exception cuts the loop short.
        /// </summary>
        public override PDTestResult Validate()
        {
            PDTestResult paentTestResult = new PDTestResult(this.GetType().Name, "");
            try
            {
                base.Validate();
                Dictionary<int, PDModeDetails> dictPDModes = ObjValHelp.m_SupportedPDModes_Details.DictPDModeIndex;
                // Each mode position from 0 to Count-1 chooses a window in the full port A
                // capture, which is re-read on every pass.
                for (int indPDMode = 0; indPDMode < dictPDModes.Count; indPDMode++)
                {
                    PDTestResult pd3ModeTestResult = new PDTestResult("PD3 Mode", "");
                    List<AtomicMessageSequence> lstAmses = ObjTstrUtil.StrmServ.GetAMSList_PortA;
                    List<PDMessage> lstPdMessages = ObjTstrUtil.StrmServ.ObjCClinestreamer_PortA.TotalmsgList;


                    int currentPDModeStartInd = -1;
                    int currentPDModeSPInd = -1;
                    // The helper's SVID starting position is 0 for every mode.
                    int prevVdmParaPassedSvidIndex = 0;
                    // The out calls fill this mode's AMS and message bounds, replacing the -1
                    // defaults.
                    ObjValHelp.m_SupportedPDModes_Details.GetAMSStSpInd(indPDMode, out currentPDModeStartInd, out currentPDModeSPInd, lstAmses);
                    ObjValHelp.m_SupportedPDModes_Details.GetAssertionPacketStSpInd(indPDMode, out int currentPDModeStartIndex, out int currentPDModeSPIndex, lstPdMessages);
                    CurrentIterationDetails currentIterationDetails = new CurrentIterationDetails(lstPdMessages, currentPDModeStartIndex, currentPDModeSPIndex, lstAmses, currentPDModeStartInd, currentPDModeSPInd);                    

                    // Same helper as the VBUS-powered maintaining-mode test, but with true as the
                    // final flag; the mode's result object is passed in to be filled.
                    ObjValHelp.EntryIntoLowPowerStatewithVBUSVCONNPoweredDPSinkMaintainingDPAltMode(pd3ModeTestResult, prevVdmParaPassedSvidIndex, currentIterationDetails, true);
                    paentTestResult.AddTest(pd3ModeTestResult);

                }
            }
            catch (Exception e)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(e);
            }
            return paentTestResult;
        }
    }
}
