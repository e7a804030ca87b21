/*
 * Runs the voltage-drop-between-transition check against a device under test. Configure attaches
 * the tester as a source-only port with Rp 1.5A advertisement and captures six ADC channels.
 * Validate then reads the captured CC-line messages, takes the last source PDO list from them, and
 * passes the transitions that the MFi helper derives from that list to a request-and-verify step.
 * ObjCommonConfi and ObjMFiHelper hold the capture and tester state that both calls share, so
 * Validate reads what Configure's contract set up.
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
    /// TD 4.9.1 Voltage Drop Between Transition
    /// </summary>
    internal class MFi_TD_4_9_1_Voltage_Drop_Between_Transition_Test : MFiTestCases
    {
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="objTestCaseDetails"></param>
        /// <param name="objCommonConfi"></param>
        public MFi_TD_4_9_1_Voltage_Drop_Between_Transition_Test(TestCaseHelper.TestCaseDetails objTestCaseDetails, PD_TesterCommCfg objCommonConfi, MFiTestHelper objMFiHelper) :
         base(objTestCaseDetails, objCommonConfi, objMFiHelper)
        {
        }

        /// <summary>
        /// Configures this instance.
        /// </summary>
        /// <returns></returns>
        public override bool Configure()
        {
            bool retVal = false;
            try
            {
                this.ObjCommonConfi.DebugLogging(ObjTestCaseDetails.TestCaseEnum.DeclaredName(), true, DateTime.Now.ToLongTimeString(), ObjTestCaseDetails, false);

                // Keeps the current sub-sample value so it can be written back once the contract
                // simulation returns, whether that simulation passed or failed.
                uint currentSub_Sample = ObjCommonConfi.LSADC_FPGA_SUB_SAMPLE;
                ObjCommonConfi.LSADC_FPGA_SUB_SAMPLE = 100;
                ReturnStatus rs = ObjCommonConfi.SimulatePDContract(ControllerConfigEnum.SourceOnly, RpValue.Rp_1_5A, null, new Configure_PDC(MsgType.ATTACH_DEV_MODE), ObjTestCaseDetails.DisplayName, false,
                    new List<LSADC_Channel>() { LSADC_Channel.VBUS, LSADC_Channel.CC2, LSADC_Channel.SBU2, LSADC_Channel.CC1, LSADC_Channel.IBUS, LSADC_Channel.SBU1 });

                // A failed contract marks the whole test FAIL with the contract's error text and
                // stops the streamer, so no capture continues for a test that cannot be validated.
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
                MFiTestFactory.LogExceptionIntoDebugLogger(ex);
                // Exceptions are only logged, and Configure then reports false.
                retVal = false;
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
                List<PsTestSelection> listAllVoltageTransition = null;

                // Transitions are derived only when at least one source PDO was parsed from the
                // capture; otherwise the list stays null.
                if (selectedPDOList.Count > 0)
                {
                    listAllVoltageTransition = ObjMFiHelper.GetAllVoltageTransitionFromPDOList(selectedPDOList);

                }

                // The spec revision is read from the same capture. Rev 3.0 enables sink
                // transmit-OK handling on the tester, Rev 2.0 disables it, and any other revision
                // leaves the tester setting unchanged.
                ObjMFiHelper.GetSpecRevFromPDMessage(capturedCC);
                if (ObjMFiHelper.SpecRev == PD_Spec_Revision.Rev3_0)
                {
                    ObjCommonConfi.objTester.Enable_Disable_SinkTxOK(true);
                }
                else if (ObjMFiHelper.SpecRev == PD_Spec_Revision.Rev2_0)
                {
                    ObjCommonConfi.objTester.Enable_Disable_SinkTxOK(false);
                }

                // Outcomes go into the test's own result object, which Validate returns even after
                // an exception has only been logged.
                ObjMFiHelper.SendAllRequest_Verify_RequestMsg_ForVoltage_Drop(listAllVoltageTransition, ObjTestCaseDetails.TestResultObject, 1);
            }
            catch (Exception ex)
            {
                MFiTestFactory.LogExceptionIntoDebugLogger(ex);
            }

            return this.ObjTestCaseDetails.TestResultObject;
        }
    }
}
