/*
 * Runs the QC4 D+/D- transition check once a PD contract is in place; the factory performs the
 * steps and the returned result is recorded as a sub-test. It also builds a firmware message for
 * one QC transition command. The builder calls the matching PD_Controller method, then copies that
 * controller's m_databuffer_PDC into the message payload, with one delay for both timers.
 */
using System;
using AppFrameWork;
using BeltaRex;
using SelvaDex;
using System.Collections.Generic;
using TestCaseHelper;

namespace USB_PDModule.QCTestCases
{
    class QC4_TID_18_Dp_Dm_Transition_Check : TestCase
    {
        QC4_0_Factory ObjQC4 = null;
        PD_Controller objTester = null;

        public QC4_TID_18_Dp_Dm_Transition_Check(TestCaseDetails objTestCaseDetails, PD_TesterCommCfg objCommonConfi)
            : base(objTestCaseDetails, objCommonConfi)
        {
            ObjQC4 = new QC4_0_Factory(ObjCommonConfi);
            objTester = new PD_Controller();
        }

        //USed ot construct a FW Message based upon the API Required
        public FwMsgCfg GetQCTrans_Cfg_Commands(QCTrans_Cfg_Commands iAPIInd, bool intSwitch, DpDnExtSwitch extSwitch, double dVolt, ControllerConfigEnum cfg, uint delayInMillSec = 1000)
        {
            FwMsgCfg walkinMsg = new FwMsgCfg();

            try
            {
                walkinMsg.TxTimer = delayInMillSec;
                walkinMsg.RxExpTimer = delayInMillSec;
                if (iAPIInd == QCTrans_Cfg_Commands.Config_Legacy_QC_Mode)
                {
                    objTester.EnableQcLegacyMode(intSwitch);
                }
                else if (iAPIInd == QCTrans_Cfg_Commands.Set_Path_FLOAT_DPDN)
                {
                    // Note the sense: floating passes false for Dp and true for Dm, while the
                    // voltage-level call below passes true for Dp and false for Dm.
                    if (extSwitch == DpDnExtSwitch.QCMultiportExtSwitch_Dp)
                        objTester.FloatDpDn(false);
                    else if (extSwitch == DpDnExtSwitch.QCMultiportExtSwitch_Dm)
                        objTester.FloatDpDn(true);

                    ObjCommonConfi.WaitFor(2000);
                }
                else if (iAPIInd == QCTrans_Cfg_Commands.Config_PORT_POWER_DPDN)
                {
                    if (extSwitch == DpDnExtSwitch.QCMultiportExtSwitch_Dp)
                        objTester.Config_DpDn_VoltageLevel(true, dVolt);
                    else if (extSwitch == DpDnExtSwitch.QCMultiportExtSwitch_Dm)
                        objTester.Config_DpDn_VoltageLevel(false, dVolt);

                    ObjCommonConfi.WaitFor(2000);
                }
                else if (iAPIInd == QCTrans_Cfg_Commands.SET_PD_CONTROLLER_CONFIG)
                {
                    objTester.SetControllerConfiguration(cfg);
                }

                walkinMsg.MsgHdrPld.AddRange(objTester.m_databuffer_PDC);
            }
            catch (Exception exp)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Formal, "QC4 -> GetQCTrans_Cfg_Commands() " + exp);
            }

            return walkinMsg;
        }

        /// <summary>
        /// Configures test case
        /// </summary>
        /// <returns>test configuration status</returns>
        public override bool Configure()
        {
            // No path sets this to true, so Configure returns false on success as well; the
            // verdict travels through TestResultObject.
            bool bStatus = false;

            try
            {
                bool bIsQC4Selection = false;

                if (ModuleHelper.P_QC4_DUTType == QC4DUTTypeEnum.QC4 || ModuleHelper.P_QC4_DUTType == QC4DUTTypeEnum.QC4_Plus_5_0)
                    bIsQC4Selection = true;

                // Only the QC4 and QC4_Plus_5_0 DUT types run the check; others are marked NA.
                if (bIsQC4Selection)
                {
                    //Enebling path
                    var lsAdcPath = new List<LSADC_Channel>() { LSADC_Channel.LSADC_D, LSADC_Channel.LSADC_G, LSADC_Channel.LSADC_F, LSADC_Channel.LSADC_E };

                    ReturnStatus status = ObjCommonConfi.SimulatePDContract(ControllerConfigEnum.Sink, RpValue.Rp_Level_Default, null,
                               new Configure_PDC(MsgType.PD_SRC_CAP), ObjTestCaseDetails.DisplayName, true, lsAdcPath,true,2,8,false,false,true,false,false,true);

                    if (status.Status)
                    {
                        PDTestResult objRes = new PDTestResult(TestValidationPriority.Standard);

                        // The factory runs the transition steps and returns the sub-test,
                        // replacing the placeholder created just above.
                        objRes = ObjQC4.Config_QC_18_Dp_Dn_Transition_Check();

                        ObjTestCaseDetails.TestResultObject.AddTest(objRes);
                    }
                    else
                    {
                        // Contract failure is reported as Inconsistent, with the status error
                        // appended to the description.
                        ObjTestCaseDetails.TestResultObject.UpdateTestResult(TestResult.Inconsistent);
                        ObjTestCaseDetails.TestResultObject.UpdateTestDesc("PD contract negotiation fails. " +  status.GetError(), -1);
                        bStatus = false;
                    }
                }
                else
                {
                    ObjTestCaseDetails.TestResultObject.UpdateTestResult(TestResult.NA);
                    ObjTestCaseDetails.TestResultObject.UpdateTestDesc("DUT is not a QC4+/QC5 device", -1);
                    bStatus = false;
                }
            }
            catch (Exception ex)
            {
                bStatus = false;
                ObjQC4.ExceptionHandle(ex.Message, ObjTestCaseDetails, MethodCategory.Configuration);
            }

            return bStatus;
        }

       

        //Validation step after all commands
        public override PDTestResult Validate()
        {
            // The check's result is recorded in Configure; Validate adds nothing and returns null.
            try
            {
            }
            catch (Exception ex)
            {
                ObjQC4.ExceptionHandle(ex.Message, ObjTestCaseDetails, MethodCategory.Validation);
            }

            return null;
        }

    }//Class ends here
}
