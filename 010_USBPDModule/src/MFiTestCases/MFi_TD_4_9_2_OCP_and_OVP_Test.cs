/*
 * Runs the over-current and over-voltage check against a source device. Configure sets up a
 * source-only contract with Rp 1.5A while six ADC channels are captured. Validate takes the last
 * source PDO list from the captured CC messages and sets the sink transmit-OK mode from the
 * detected spec revision. It then has the MFi helper issue current requests for those PDOs while
 * the external electronic load is switched on. Both calls share state through ObjCommonConfi and
 * ObjMFiHelper, and all results accumulate in the test's result object.
 */
using AppFrameWork;
using SelvaDex;
using BeltaRex;
using System;
using System.Collections.Generic;
using System.Runtime;
using System.Windows.Forms;
using TestCaseHelper;
using static USB_PDModule.ModuleHelper;
using static USB_PDModule.MFiTestCases.MFiTestHelper;

namespace USB_PDModule.MFiTestCases
{
    /// <summary>
    ///     Test Description: 4.9.2 - OCP and OVP Test
    /// </summary>
    internal class MFi_TD_4_9_2_OCP_and_OVP_Test : MFiTestCases
    {
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="objTestCaseDetails"></param>
        /// <param name="objCommonConfi"></param>
        public MFi_TD_4_9_2_OCP_and_OVP_Test(TestCaseHelper.TestCaseDetails objTestCaseDetails, PD_TesterCommCfg objCommonConfi, MFiTestHelper objMFiHelper) : base(objTestCaseDetails, objCommonConfi, objMFiHelper)
        {
        }

        /// <summary>
        /// Configures this instance.
        /// </summary>
        /// <returns>Returns true if success, otherwise false</returns>
        public override bool Configure()
        {
            bool retVal = false;
            try
            {
                // Log it
                this.ObjCommonConfi.DebugLogging(ObjTestCaseDetails.TestCaseEnum.DeclaredName(), true, DateTime.Now.ToLongTimeString(), ObjTestCaseDetails, false);

                // The prior sub-sample value is saved and written back after the contract attempt.
                // During setup the Stability application type uses 10, and every other application
                // type uses 50.
                uint currentSub_Sample = ObjCommonConfi.LSADC_FPGA_SUB_SAMPLE;
                if (FWAppObj.FWHost.ApplicationType == AppType.Stability)
                {
                    ObjCommonConfi.LSADC_FPGA_SUB_SAMPLE = 10;
                }
                else
                    ObjCommonConfi.LSADC_FPGA_SUB_SAMPLE = 50;

                ReturnStatus rs = ObjCommonConfi.SimulatePDContract(ControllerConfigEnum.SourceOnly, RpValue.Rp_1_5A, null, new Configure_PDC(MsgType.ATTACH_DEV_MODE),
                    ObjTestCaseDetails.DisplayName, false,
                    new List<LSADC_Channel>() { LSADC_Channel.VBUS, LSADC_Channel.CC2, LSADC_Channel.SBU2, LSADC_Channel.CC1, LSADC_Channel.SBU1, LSADC_Channel.IBUS });

                // On contract failure the test is marked FAIL with the returned error text and the
                // streamer is stopped. retVal stays false in this case.
                if (!rs.Status)
                {
                    this.ObjTestCaseDetails.TestResultObject.UpdateTestResult(TestResult.FAIL);
                    this.ObjTestCaseDetails.TestResultObject.UpdateTestDesc(rs.GetError());
                    retVal = false;

                    // Do not proceed the screen capturing
                    this.StopStreamer();
                }
                else
                    retVal = true;

                ObjCommonConfi.LSADC_FPGA_SUB_SAMPLE = currentSub_Sample;
            }
            catch (Exception ex)
            {
                // retVal keeps its initial false, so an exception during setup is logged and
                // Configure reports failure.
                MFiTestFactory.LogExceptionIntoDebugLogger(ex);
            }

            return retVal;
        }

        /// <summary>
        /// Evaluates the reporttype.
        /// </summary>
        /// <returns></returns>
        public override TestCaseHelper.PDTestResult Validate()
        {
            try
            {
                List<PDMessage> capturedCC = ObjCommonConfi.m_StrmSrv.GetCCLineMsg;
                List<PsTestSelection> selectedPDOList = ObjCommonConfi.objHelper.GetPDOList_SrcPkt_FromLast(capturedCC);

                // The spec revision is read from the capture. Rev 3.0 turns sink transmit-OK on,
                // Rev 2.0 turns it off, and any other revision leaves it as it was.
                ObjMFiHelper.GetSpecRevFromPDMessage(capturedCC);
                if (ObjMFiHelper.SpecRev == PD_Spec_Revision.Rev3_0)
                {
                    ObjCommonConfi.objTester.Enable_Disable_SinkTxOK(true);
                }
                else if (ObjMFiHelper.SpecRev == PD_Spec_Revision.Rev2_0)
                {
                    ObjCommonConfi.objTester.Enable_Disable_SinkTxOK(false);
                }

                // The external load is switched on only around the current requests and is
                // switched off again right after them.
                ObjCommonConfi.objTester.enable_Disable_external_Eload(true);
                ObjMFiHelper.SendAllRequest_Verify_RequestMsg_ForCurrent(selectedPDOList, ObjTestCaseDetails.TestResultObject, 1);
                ObjCommonConfi.objTester.enable_Disable_external_Eload(false);
            }
            catch (Exception ex)
            {
                MFiTestFactory.LogExceptionIntoDebugLogger(ex);
            }
            // The result object is returned whether or not an exception occurred; exceptions are
            // only logged.
            return this.ObjTestCaseDetails.TestResultObject;
        }

    }
}
