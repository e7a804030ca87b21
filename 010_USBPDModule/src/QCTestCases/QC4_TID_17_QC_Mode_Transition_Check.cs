/*
 * Checks that a QC4 or QC4+ source still advertises an APDO above 5.9 V after a QC mode
 * transition, and that it holds VBUS within ±5% of a requested PPS voltage. Configure does all the
 * work. It negotiates a contract with the tester as sink and picks an APDO from the first
 * Source_Capabilities. It passes that pick to the factory's mode-transition step, then reads the
 * PDOs again from the last source capabilities on the CC line and picks again. The second pick
 * drives the PPS request, and the packet count taken just before that request bounds the search
 * for Request, Accept and PS_RDY. Validate adds no verdict.
 */
using System;
using System.Collections.Generic;
using AppFrameWork;
using SelvaDex;
using TestCaseHelper;
using BeltaRex;

namespace USB_PDModule.QCTestCases
{
    class QC4_TID_17_QC_Mode_Transition_Check : TestCase
    {
        /// <summary>
        /// Factory for the QC4 steps; it supplies the mode-transition configuration and the
        /// exception handler used by both Configure and Validate.
        /// </summary>
        QC4_0_Factory ObjQC4 = null;
        Rev3Helper objHelper = null;
        /// <summary>
        /// Locates the Request, Accept and PS_RDY messages that follow the PPS request and reads
        /// packets after it.
        /// </summary>
        QC_PPS_Helper PpsHelper = null;
        PD_Controller objTester = null;

        /// <summary>
        /// Source PDOs parsed from the first Source_Capabilities, before the mode transition; the
        /// second pick works on a separate local list.
        /// </summary>
        List<PsTestSelection> ListSourcePDO = null;

        public QC4_TID_17_QC_Mode_Transition_Check(TestCaseDetails objTestCaseDetails, PD_TesterCommCfg objCommonConfi)
            : base(objTestCaseDetails, objCommonConfi)
        {
            ObjQC4 = new QC4_0_Factory(ObjCommonConfi);
            objHelper = new Rev3Helper();
            PpsHelper = new QC_PPS_Helper();
            objTester = new PD_Controller();
        }

        /// <summary>
        /// Configures test case
        /// </summary>
        /// <returns>test configuration status</returns>
        public override bool Configure()
        {
            bool bStatus = false;

            try
            {
                bool bIsQC4Selection = false;

                // Only the QC4 and QC4_Plus_5_0 DUT types are tested; any other type is marked NA
                // and Configure returns false.
                if (ModuleHelper.P_QC4_DUTType == QC4DUTTypeEnum.QC4 || ModuleHelper.P_QC4_DUTType == QC4DUTTypeEnum.QC4_Plus_5_0)
                    bIsQC4Selection = true;

                if (bIsQC4Selection)
                {
                    //Enebling path
                    var lsAdcPath = new List<LSADC_Channel>() { LSADC_Channel.LSADC_D, LSADC_Channel.LSADC_G, LSADC_Channel.LSADC_F, LSADC_Channel.LSADC_E, LSADC_Channel.LSADC_C };

                    // Brings up a PD contract with the tester in the sink role at the default Rp
                    // level, with the listed LSADC channels enabled.
                    ReturnStatus status = ObjCommonConfi.SimulatePDContract(ControllerConfigEnum.Sink, RpValue.Rp_Level_Default, null,
                        new Configure_PDC(MsgType.PD_SRC_CAP), ObjTestCaseDetails.DisplayName, true, lsAdcPath, true, 2, 8, false, false, true, false, false, true);

                    if (status.Status)
                    {
                        ValidateMsgSeq src_cap = new ValidateMsgSeq(MsgType.PD_SRC_CAP);

                        // Takes the Source_Capabilities message out of the captured CC-line
                        // traffic; null means the expected sequence was not seen, and the test
                        // fails early.
                        PDMessage srcCap = ObjCommonConfi.objHelper.Get_PDMessage(ObjCommonConfi.m_StrmSrv.GetCCLineMsg, src_cap);

                        if (srcCap == null)
                        {
                            ObjTestCaseDetails.TestResultObject.UpdateTestDesc("Unexpected PD Messsage sequence error, Re-run if required", -1);
                            ObjTestCaseDetails.TestResultObject.UpdateTestResult(TestResult.Fail);
                            return false;
                        }

                        ListSourcePDO = ModuleHelper.GetPDO_SrcList(srcCap);

                        {
                            Configure_PDC objCfg = new Configure_PDC(MsgType.PD_SRC_CAP);

                            if (ListSourcePDO.Count > 0)
                            {
                                // Selection rule: every APDO above 5.5 V overwrites objCfg, and
                                // the loop stops at the first one above 7.0 V. Example: [5 V
                                // fixed, 9 V fixed, APDO 5.9 V, APDO 11 V] picks 5.9 V at PDOIndex
                                // 3, then 11 V at PDOIndex 4, and breaks. With no APDO above 5.5
                                // V, objCfg keeps its constructor defaults.
                                for (int index = 0; index < ListSourcePDO.Count; index++)
                                {
                                    if (ListSourcePDO[index].supplytype == PowerSupplyType.APDO)
                                    {
                                        double dVolt = ListSourcePDO[index].Voltage;

                                        if (dVolt > 7.0 || dVolt > 5.5)
                                        {
                                            objCfg.dVoltage = ListSourcePDO[index].Voltage;
                                            objCfg.IsAPDO_Req = true;
                                            // PDOIndex is the 1-based object position in
                                            // Source_Capabilities, so list index 0 becomes 1.
                                            objCfg.PDOIndex = (uint)(index + 1);
                                            objCfg.OperCurrent = ListSourcePDO[index].Current;

                                            if (dVolt > 7.0)
                                                break;
                                        }
                                    }
                                }
                            }
                            else
                            {
                                ObjTestCaseDetails.TestResultObject.UpdateTestDesc("Check the PD Message and Re-run is required! ", -1);
                                ObjTestCaseDetails.TestResultObject.UpdateTestResult(TestResult.Fail);
                                return false;
                            }

                            // Runs the QC mode transition with the first pick. The PDOs are then
                            // read again from the last Source_Capabilities, so the request below
                            // uses what is offered after this step.
                            ObjQC4.Config_QC17_Mode_Transition(ObjTestCaseDetails, objCfg);

                            // A fresh config, so that no field of the first pick carries over into
                            // the second.
                            objCfg = new Configure_PDC(MsgType.PD_SRC_CAP);

                            var lstQCPDOs = ObjCommonConfi.objHelper.GetPDOListFromLastSrcPkt(ObjCommonConfi.m_StrmSrv.GetCCLineMsg);

                            // Same selection rule as the first pass, applied to the
                            // post-transition PDOs; an empty list fails the test and returns
                            // early.
                            if (lstQCPDOs.Count > 0)
                            {
                                for (int index = 0; index < lstQCPDOs.Count; index++)
                                {
                                    if (lstQCPDOs[index].supplytype == PowerSupplyType.APDO)
                                    {
                                        double dVolt = lstQCPDOs[index].Voltage;
                                        if (dVolt > 7.0 || dVolt > 5.5)
                                        {
                                            objCfg.dVoltage = lstQCPDOs[index].Voltage;
                                            objCfg.IsAPDO_Req = true;
                                            objCfg.PDOIndex = (uint)(index + 1);
                                            objCfg.OperCurrent = lstQCPDOs[index].Current;

                                            if (dVolt > 7.0)
                                                break;
                                        }
                                    }
                                }
                            }
                            else
                            {
                                // This return and the other early returns inside the try skip the
                                // final 2000 ms wait.
                                ObjTestCaseDetails.TestResultObject.UpdateTestDesc("Unexpected PD Messsage sequence error, Re-run if required", -1);
                                ObjTestCaseDetails.TestResultObject.UpdateTestResult(TestResult.Fail);
                                return false;
                            }

                            //Measure the Vbus for Vbus Range
                            PDTestResult Res = new PDTestResult("Validate the Vbus range by requesting APDO", "");

                            // Gate: at least one APDO above 5.9 V must be advertised; otherwise
                            // the sub-test fails and no request is sent.
                            bool validateVoltage = Validate_5_9_PDO(lstQCPDOs);

                            if (validateVoltage)
                            {
                                //1. Request the Voltage again
                                int iCurrrentPacketCount = ObjCommonConfi.m_StrmSrv.GetCCLineMsg.Count;
                                // The same PDO index, voltage and current are written through two
                                // register codes, and then the code waits 5000 ms before reading
                                // packets.
                                ObjCommonConfi.objTester.RequestPacketSetting_PPS(USbRegCode.USB_Control_Reg_5, objCfg.PDOIndex, objCfg.dVoltage, objCfg.OperCurrent, false, false, 0, true);
                                ObjCommonConfi.objTester.RequestPacketSetting_PPS(USbRegCode.USB_Control_Reg_12, objCfg.PDOIndex, objCfg.dVoltage, objCfg.OperCurrent, false, false, 0, true);

                                ObjCommonConfi.WaitFor(5000);

                                PpsHelper.Read_All_Packets_Dynamic_Delay(500, 6);

                                int iLengthXCL = ObjCommonConfi.m_StrmSrv.GetCCLineMsg.Count;

                                PDMessage requst = null;
                                PDMessage accept = null;
                                PDMessage PPS_Rdy = null;

                                // The tolerance window is ±5% of the requested voltage. For
                                // example, 11 V gives 10.45 V to 11.55 V, and both bounds are
                                // inclusive.
                                double dVmin = objCfg.dVoltage - (objCfg.dVoltage * 0.05);
                                double dVmax  = objCfg.dVoltage + (objCfg.dVoltage * 0.05);

                               // PPS_Rdy is only dereferenced when this search reports success.
                               ReturnStatus rtnstatus  = PpsHelper.GetRequestPacketSequence((int)objCfg.PDOIndex, objCfg.OperCurrent, objCfg.dVoltage, out requst, out accept, out PPS_Rdy, 0, iCurrrentPacketCount);

                                if (rtnstatus.Status)
                                {
                                    double stotal = 0;
                                    double scount = 0;
                                    // Averages ADC channel 3 from the PS_RDY start time over a 0.1
                                    // window; the average, not a single sample, is compared with
                                    // the window.
                                    double dResult = FWAppObj.FWHost.RTDataManager.GetAverageValue(3, PPS_Rdy.dStartTime, 0.1, out stotal, out scount);

                                    Res.MapPacketDetails(PPS_Rdy.dStartTime, Res);

                                    if (dResult >= dVmin && dResult <= dVmax)
                                    {
                                        Res.UpdateTestDesc("[PASS] :: Measured Vbus Voltage :" + Math.Round(dResult, 3) + "V, Expected Limit : ( " + dVmin.ToString() + " ~ " + dVmax.ToString() + " )V", -1);
                                        Res.UpdateTestResult(TestResult.Pass);
                                    }
                                    else
                                    {
                                        Res.UpdateTestDesc("[FAIL] :: Measured Vbus Voltage :" + Math.Round(dResult, 3) + "V, Expected Limit : ( " + dVmin.ToString() + " ~ " + dVmax.ToString() + " )V at time" + PPS_Rdy.dStartTime.ToString() + "s", -1);
                                        Res.UpdateTestResult(TestResult.Fail);
                                    }
                                }
                                else
                                {
                                    // When the sequence search fails, its error text and verdict
                                    // are copied into the sub-test.
                                    Res.UpdateTestDesc(rtnstatus.GetError(), -1);
                                    Res.UpdateTestResult(rtnstatus.PDCtestRes);
                                }
                            }
                            else
                            {
                                Res.UpdateTestDesc("DUT does not support APDO with voltage > 5.9", -1);
                                Res.UpdateTestResult(TestResult.Fail);
                            }

                            // The sub-test is added on each path that reaches here, whether it
                            // passed or failed.
                            ObjTestCaseDetails.TestResultObject.AddTest(Res);
                        }
                    }
                    else
                    {
                        // On contract failure the status verdict and error are copied, but
                        // Configure still returns true from this branch.
                        ObjTestCaseDetails.TestResultObject.UpdateTestResult(status.PDCtestRes);
                        ObjTestCaseDetails.TestResultObject.UpdateTestDesc(status.GetError(), -1);
                    }

                    bStatus = true;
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
                // An exception makes Configure return false, but the 2000 ms wait below still
                // runs.
                ObjQC4.ExceptionHandle(ex.Message, ObjTestCaseDetails, MethodCategory.Configuration);
            }

            // Runs after success, the NA branch and exceptions, but not after the early returns
            // inside the try.
            ObjCommonConfi.WaitFor(2000);


            return bStatus;
        }

        //To Check if the DUT Supports APDO PDO with 5.9V
        public bool Validate_5_9_PDO(List<PsTestSelection> ListSourcePDO)
        {
            bool retvalue = false;
            try
            {
                if (ListSourcePDO.Count > 0)
                {
                    for (int index = 0; index < ListSourcePDO.Count; index++)
                    {
                        if (ListSourcePDO[index].supplytype == PowerSupplyType.APDO)
                        {
                            double dVolt = ListSourcePDO[index].Voltage;

                            // The comparison is strict: an APDO whose maximum is exactly 5.9 V
                            // does not count.
                            if (dVolt > 5.9)
                            {
                                retvalue = true;
                            }
                        }
                    }
                }
            }

            catch (System.Exception exp)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Formal, "QC4_TID_17 -->> Validate_5_9_PDO() -->> " + exp);
            }

            return retvalue;
        }
        

        //Validation step after all commands
        public override PDTestResult Validate()
        {
            // All verdicts for this test are recorded in Configure; Validate adds none and returns
            // null.
            try
            {
            }
            catch (Exception ex)
            {
                ObjQC4.ExceptionHandle(ex.Message, ObjTestCaseDetails, MethodCategory.Validation);
            }

            return null;
        }
    }
}
