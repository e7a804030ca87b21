/*
 * Checks that a device that supports QC4 still answers QC3-style data-line signalling. The tester
 * drives D+ to 0 V and D- to 2.5 V, sends 16 pulses on D+ and then 16 on D-, and grades the result
 * using captured assertion messages and averaged samples from channel 3. Configure resets the
 * tester's QC3 state before Validate runs. Validate puts the controller into QC4 legacy mode,
 * queues the pulse trains as one firmware message group, then walks the capture through nested
 * lookups to fill two sub-results. The controller settings are undone after the try block, so they
 * are restored after an exception too.
 */
using AppFrameWork;
using SelvaDex;
using BeltaRex;
using System;
using System.Collections.Generic;
using TestCaseHelper;

namespace USB_PDModule.QCTestCases
{
    /// <summary>
    /// Test case whose whole check runs in Validate; Configure only resets the tester's QC3 state
    /// and then waits.
    /// </summary>
    class QC4_IOP_11_QC3_Backward_Compatiblity : TestCase
    {


        Rev3Helper objHelper = null;
        List<PsTestSelection> PDOList = null;
        QC_PPS_Helper PpsHelper = null;
        /// <summary>
        /// Device type passed to the QC legacy factory in the constructor.
        /// </summary>
        USBPDDeviceType usbdevice = USBPDDeviceType.STANDALONE;
        QC_Legacy_Factory ObjQcLegacy = null;
        PD_Controller objPdContol = null;
        /// <summary>
        /// Capture timestamps of the first and last pulse on each line, in seconds as they come
        /// from the PDMessage objects.
        /// </summary>
        double dStarttime_DPlus = 0;
        double dStoptime_DPlus = 0;
        double dStarttime_DMinus = 0;
        double dStoptime_DMinus = 0;
        /// <summary>
        /// Pulse-train durations in seconds; Validate converts them to milliseconds before
        /// comparing them with the expected window.
        /// </summary>
        double DPlusRange = 0;
        double DMinuRange = 0;
        /// <summary>
        /// Out targets for every GetAverageValue call on the D+ side and before the D- train, so
        /// each call overwrites them.
        /// </summary>
        double minVolt = 0, maxVolt = 0;
        QC4_0_Factory ObjQC4 = null;
        /// <summary>
        /// Builds the helper objects once per test case; ObjQcLegacy receives the STANDALONE device
        /// type and the shared tester configuration.
        /// </summary>
        public QC4_IOP_11_QC3_Backward_Compatiblity(TestCaseDetails objTestCaseDetails, PD_TesterCommCfg objCommonConfi) : base(objTestCaseDetails, objCommonConfi)//Contructor
        {
            ObjQC4 = new QC4_0_Factory(ObjCommonConfi);
            objHelper = new Rev3Helper();
            objPdContol = new PD_Controller();
            ObjQcLegacy = new QC_Legacy_Factory(usbdevice, ObjCommonConfi);
            PDOList = new List<PsTestSelection>();
            PpsHelper = new QC_PPS_Helper();

        }

        public override bool Configure()
        {
            bool bStatus = false;
            try
            {
                // Set to true before the tester calls, so an exception from either call reports
                // false through the catch block.
                bStatus = true;
                // Reset QC State Machine
                ObjCommonConfi.objTester.ClearQC3TestID();
                // Gives the tester one second to settle after its QC3 state is cleared.
                ObjCommonConfi.WaitFor(1000);
            }
            catch (Exception ex)
            {
                bStatus = false;
                ObjQC4.ExceptionHandle(ex.Message, ObjTestCaseDetails, MethodCategory.CONFIGURE);
            }
            return bStatus;

        }
        /// <summary>
        /// Returns the case's result object with two sub-results attached: VBUS levels, and
        /// pulse-train timing named "Voltage Increment/Decrement check".
        /// </summary>
        public override PDTestResult Validate()
        {
            try
            {
                //Validation is not applicable to QC #PD DUT
                if (ModuleHelper.P_QC4_DUTType == QC4DUTTypeEnum.NOT_QC)
                {
                    // This early return happens before any controller setting is changed, so
                    // skipping the restore steps after the try block is harmless here.
                    ObjTestCaseDetails.TestResultObject.UpdateTestResult(TestResult.NOT_APPLICABLE);
                    ObjTestCaseDetails.TestResultObject.UpdateTestDesc("DUT is not a QC4+ device", -1);
                    return ObjTestCaseDetails.TestResultObject;
                }
                #region Tester Configuration
                //########### Update Controller Configuration ###########
                objPdContol.SetControllerConfiguration(ControllerConfigEnum.SET_QC4_MODE);
                // Enables VBUS-drop interrupt support and hands the e-load index to firmware; both
                // are turned back off in the restore steps.
                ObjCommonConfi.objTester.SptVbusDropInterupt(true);
                ObjCommonConfi.objTester.SetEloadIndexToFwHandel(true);
                // Starts legacy QC handling with PD interrupts off; the restore steps reverse both
                // in the same pair.
                objPdContol.QC_Legacy_start_Cmd(true);
                objPdContol.ConfigurePDInterrupts(false);
                // The Ra option selects a different tester configuration from the plain QC4 V1P0
                // one; only the V1P0 setting is cleared explicitly at the end.
                if (ModuleHelper.Enable_Ra)
                    objPdContol.SetControllerConfiguration(ControllerConfigEnum.CONFIGURE_TESTER_CTR_UNATTCHED_1K_200);
                else
                    objPdContol.SetControllerConfiguration(ControllerConfigEnum.SET_QC4_TESTER_CTR_V1P0);
                //enable comm enalble flag
                objPdContol.SetControllerConfiguration(ControllerConfigEnum.SET_TSTR_COMM_ENABLE_FLAG);
                // Suppresses these four controller messages for the run; the restore steps pass
                // the same list with the two flags swapped.
                objPdContol.ConfigureTesterDisableMessages(new List<TesterDisableMessages> {
                    TesterDisableMessages.CTR_RESET,TesterDisableMessages.CTR_instVBUSCheckWait,
                    TesterDisableMessages.CTR_DP_DM_FLOAT_DRIVE,TesterDisableMessages.CTR_DP_DM_0V_DRIVE},false,true);
                objPdContol.SetControllerConfiguration(ControllerConfigEnum.CTR_DP_DM_FD);
                // Sub-sample setting for the FPGA's low-speed ADC, applied before any averages are
                // read from the capture.
                ObjCommonConfi.LSADC_FPGA_SUB_SAMPLE = 50;
                objPdContol.SetControllerConfiguration(ControllerConfigEnum.SET_ALT_MODE);
                ObjCommonConfi.WaitFor(1000);

                #endregion

                #region Initialize
                // The two sub-results start with no verdict; each nested branch below writes into
                // one of them or into the case's main result.
                PDTestResult objVBUSTest = new PDTestResult("Vbus Validation check", 1);
                PDTestResult objCurrentTest = new PDTestResult("Voltage Increment/Decrement check", 1);
                #endregion

                #region QC3 Voltage Setting
                // Float Data Drivers
                objPdContol.FloatBothDpDn();
                // Both data lines float for 3 s before D+ is driven low, so the device starts from
                // a known idle state.
                ObjCommonConfi.WaitFor(3 * 1000);

                // Drive 0V on D+
                objPdContol.DataLinesVoltageSetting(Datachannelmsg.DP, ChanelOpermsg.Drive_0V, false);
                ObjCommonConfi.WaitFor(3 * 1000);
                // With D+ at 0 V, D- is raised to 2.5 V; the capture later looks for these drive
                // events before it looks at the pulses.
                objPdContol.DataLinesVoltageSetting(Datachannelmsg.DM, ChanelOpermsg.Drive_2V5, false);

                ObjCommonConfi.WaitFor(1 * 1000);
                objPdContol.DataLinePulsewidth_Registerwrite(true, 2500, 3000);
                // Expected length of one train in ms: 16 pulses of 2.5 ms plus 15 gaps of 3.0 ms
                // gives 40 + 45 = 85. A 5 % tolerance of 4.25 gives a window of 80.75 to 89.25 ms.
                int VoltageIncCount = 16;
                double timeWidth = 2.5;
                uint startWidth = 2500;
                double deltaTimes = 3.0;
                uint endWidth = 3000;
                double Perdcount = (VoltageIncCount * timeWidth) + ((VoltageIncCount - 1) * deltaTimes);
                double minperdCount = Perdcount * 0.05;
                double suberror = Perdcount - minperdCount;
                double Error = Perdcount + minperdCount;

                // Communication stays off while the three messages are built. After each
                // controller call, m_databuffer_PDC is copied into the next message payload, so
                // each message holds the bytes left by the call just before it.
                objPdContol.IsTesterCommEn = false;
                FwMsgGrp grpData = new FwMsgGrp();
                grpData.cfgType = FwMsgCfgType.Digital;
                // Each message in the group uses the same 250 transmit and receive-expect timer.
                uint TP = 250;
                FwMsgCfg voltageCorrectionConfigData = new FwMsgCfg(true, true, SOP_TYPE.SOP, true);
                voltageCorrectionConfigData.TxTimer = TP;
                voltageCorrectionConfigData.RxExpTimer = TP;
                // The first message holds the pulse-width and gap setup, so it sits ahead of both
                // pulse trains in the group.
                objPdContol.DataLinePulsewidth_Registerwrite(true, startWidth, endWidth);
                voltageCorrectionConfigData.MsgHdrPld.AddRange(objPdContol.m_databuffer_PDC);
                grpData.msgList.Add(voltageCorrectionConfigData);
                FwMsgCfg voltageCorrection = new FwMsgCfg(true, true, SOP_TYPE.SOP, true);
                voltageCorrection.TxTimer = TP;
                voltageCorrection.RxExpTimer = TP;
                // The second message holds 16 D+ pulses between 2.5 V and 0 V, ending at 0 V.
                objPdContol.DataLinesVoltageSetting(Datachannelmsg.DP, ChanelOpermsg.Drive_2V5, true, ChanelOpermsg.Drive_0V, VoltageIncCount);
                voltageCorrection.MsgHdrPld.AddRange(objPdContol.m_databuffer_PDC);
                grpData.msgList.Add(voltageCorrection);
                FwMsgCfg voltageCorrectionPrepare = new FwMsgCfg(true, true, SOP_TYPE.SOP, true);
                voltageCorrectionPrepare.TxTimer = TP;
                voltageCorrectionPrepare.RxExpTimer = TP;
                // The third message holds 16 D- pulses between 0 V and 2.5 V, ending at 2.5 V, so
                // D- is back at its start level afterwards.
                objPdContol.DataLinesVoltageSetting(Datachannelmsg.DM, ChanelOpermsg.Drive_0V, true, ChanelOpermsg.Drive_2V5, VoltageIncCount);
                voltageCorrectionPrepare.MsgHdrPld.AddRange(objPdContol.m_databuffer_PDC);
                grpData.msgList.Add(voltageCorrectionPrepare);
                objPdContol.IsTesterCommEn = true;
                // Communication is turned back on before the group is sent; ONE_TIME marks the
                // group to run once rather than repeat.
                objPdContol.ConfigGroupMsgs(grpData, FwMsgGroupCategory.ONE_TIME);
                objPdContol.SetControllerConfiguration(ControllerConfigEnum.CTR_DP_DM_0V);
                // Waits for confirmation that all three queued messages were executed.
                ObjCommonConfi.VerifyIfFwConfigurationExecuted(grpData.msgList.Count);

                #endregion
                // Leaves 3 s for the trains (about 85 ms each) and for VBUS to settle, so the
                // capture holds the reading taken 1 s after the D- train.
                ObjCommonConfi.WaitFor(3000);
                if (ObjCommonConfi.m_StrmSrv.GetAssertionMsgs.Count > 0)
                {

                    // First looks for the D+ 0 V drive event; the zero arguments are passed the
                    // same way in every lookup in this method.
                    PDMessage msg = ObjQcLegacy.getQCLegacyMsg(ObjCommonConfi.m_StrmSrv.GetAssertionMsgs, Datachannelmsg.DP, ChanelOpermsg.Drive_0V, 0, 0);
                    if (msg != null)
                    {
                        // If this check returns false, none of the branches below set a verdict,
                        // and both sub-results are still added unchanged.
                        if (ObjQcLegacy.ValidateDatalines(ObjTestCaseDetails.TestResultObject, msg, ChanelOpermsg.Drive_0V, Datachannelmsg.DP))
                        {
                            PDMessage msgPulseSt = ObjQcLegacy.getQCLegacyMsg(ObjCommonConfi.m_StrmSrv.GetAssertionMsgs, Datachannelmsg.DP, ChanelOpermsg.SendPulse, 0, 0);
                            if (msgPulseSt != null)
                            {
                                PDMessage msgPulseStop = ObjQcLegacy.getQCLegacyMsg(ObjCommonConfi.m_StrmSrv.GetAssertionMsgs, Datachannelmsg.DP, ChanelOpermsg.StopPulse, 0, 0);
                                if (msgPulseStop != null)
                                {
                                    dStarttime_DPlus = msgPulseSt.dStartTime;
                                    dStoptime_DPlus = msgPulseStop.dStopTime;                                    
                                    // Time from the start of the first D+ pulse to the end of the
                                    // last, in seconds.
                                    DPlusRange = (msgPulseStop.dStopTime - msgPulseSt.dStartTime);

                          
                                    // Baseline VBUS is the channel-3 average over 0.1 s starting
                                    // 0.11 s before the first D+ pulse. For example, pulses
                                    // starting at 2.000 s give a window of 1.890 to 1.990 s. The
                                    // result feeds the ±0.5 V check further down.
                                    double second_start = FWAppObj.FWHost.RTDataManager.GetAverageValue(3, (msgPulseSt.dStartTime - (0.11)), 0.1, out minVolt, out maxVolt);                             
                                    FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Info, "QC4.IOP.11.Voltage_Negotiated:" + second_start.ToString(), DebLogIdentifier.File);
                                    // msg is reused for the D- 2.5 V drive event, which must pass
                                    // its own line check before the D- pulses are searched.
                                    msg = ObjQcLegacy.getQCLegacyMsg(ObjCommonConfi.m_StrmSrv.GetAssertionMsgs, Datachannelmsg.DM, ChanelOpermsg.Drive_2V5, 0, 0);
                                    if (msg != null)
                                    {
                                        // If this check returns false, no verdict is written in
                                        // this branch.
                                        if (ObjQcLegacy.ValidateDatalines(ObjTestCaseDetails.TestResultObject, msg, ChanelOpermsg.Drive_2V5, Datachannelmsg.DM))
                                        {
                                            msgPulseSt = ObjQcLegacy.getQCLegacyMsg(ObjCommonConfi.m_StrmSrv.GetAssertionMsgs, Datachannelmsg.DM, ChanelOpermsg.SendPulse, 0, 0);
                                            if (msgPulseSt != null)
                                            {
                                                msgPulseStop = ObjQcLegacy.getQCLegacyMsg(ObjCommonConfi.m_StrmSrv.GetAssertionMsgs, Datachannelmsg.DM, ChanelOpermsg.StopPulse, 0, 0);
                                                if (msgPulseStop != null)
                                                {
                                                    dStarttime_DMinus = msgPulseSt.dStartTime;
                                                   dStoptime_DMinus = msgPulseStop.dStopTime;
                                                   DMinuRange = (dStoptime_DMinus - dStarttime_DMinus);
                                                    //Dm-validation
                                                    double second_End = FWAppObj.FWHost.RTDataManager.GetAverageValue(3, (msgPulseSt.dStartTime - (0.15)), 0.1, out minVolt, out maxVolt);
                                                    // second_End, computed just above, averages 0.1 s
                                                    // starting 0.15 s before the first D- pulse, so it
                                                    // reads VBUS after the D+ train. It passes for 7.4 ≤
                                                    // second_End ≤ 9.0; HigherVal holds the lower limit
                                                    // and LowerVal the upper limit.
                                                    double HigherVal = 7.4;
                                                    double LowerVal = 9.0;
                                                    // Tags the VBUS sub-result with the D- train's start
                                                    // time.
                                                    objVBUSTest.MapPacketDetails(dStarttime_DMinus, objVBUSTest);
                                                    if (second_End >= HigherVal && second_End <= LowerVal)
                                                    {
                                                        objVBUSTest.UpdateTestResult(TestResult.PASSED);
                                                        objVBUSTest.UpdateTestDesc("[PASS] After applying D+ pluse VBUS Voltage is : " + second_End.ToString() + " V, Expected limit:[" + HigherVal.ToString() + "~" + LowerVal.ToString() + "]V, at time: "+(msgPulseSt.dStartTime - (0.15)).ToString(), -1);

                                                    }
                                                    else
                                                    {
                                                        objVBUSTest.UpdateTestResult(TestResult.FAILED);
                                                        objVBUSTest.UpdateTestDesc("[FAIL] After applying D+ pluse VBUS Voltage :" + second_End.ToString() + "V,Expected limit [" + HigherVal.ToString() + "~" + LowerVal.ToString() + "]V, at time: "+(msgPulseSt.dStartTime - (0.15)).ToString(), -1);
                                                    }

                                                    double minVolt_start = 0;
                                                    double maxVolt_stop = 0;                                            
                                                    // The check after the D- train reads 0.15 s of
                                                    // samples starting 1 s after the StopPulse message's
                                                    // start time, so VBUS has time to settle.
                                                    double measurestart = msgPulseStop.dStartTime + 1;
                                                   
                                                    double PPSVal = FWAppObj.FWHost.RTDataManager.GetAverageValue(3, measurestart, 0.15, out minVolt_start, out maxVolt_stop);
                                                   
                                                    // The D- train should undo the D+ train, so VBUS
                                                    // must return within ±0.5 V of the baseline. For
                                                    // example, a baseline of 5.02 V accepts 4.52 to 5.52
                                                    // V.
                                                    double Higher = second_start + 0.5;
                                                    double lower = second_start - 0.5;
                                                    
                                                    // This result is written to the same sub-result as
                                                    // the 7.4–9.0 V check; both update calls run one
                                                    // after the other.
                                                    if (PPSVal <= Higher && PPSVal >= lower)
                                                    {
                                                        objVBUSTest.UpdateTestResult(TestResult.PASSED);
                                                        objVBUSTest.UpdateTestDesc("[PASS] After applying D- pluse VBUS Voltage:" + PPSVal.ToString() + "V,Expected limit [" + lower.ToString() + "~" + Higher.ToString() + "]V, at time:" + measurestart.ToString(), -1);
                                                    }
                                                    else
                                                    {
                                                        objVBUSTest.UpdateTestResult(TestResult.FAILED);
                                                        objVBUSTest.UpdateTestDesc("[FAIL] After applying D- pluse VBUS Voltage:" + PPSVal.ToString()+"V,Expected limit [" + lower.ToString() + "~" + Higher.ToString() + "]V, at time:" + measurestart.ToString(), -1);                                                        
                                                        
                                                    }

                                                    #region CurrentTest
                                                    // Converts the D+ duration to ms, e.g. 0.0852 s
                                                    // becomes 85.2, which is inside the 80.75–89.25
                                                    // window.
                                                    DPlusRange = DPlusRange * 1000;                                                    
                                                    objCurrentTest.MapPacketDetails(DPlusRange, objCurrentTest);
                                                    //“Voltage Incremental Check by applying pulses in D+"
                                                    if (DPlusRange >= suberror&& DPlusRange<=Error)
                                                    {
                                                        objCurrentTest.UpdateTestResult(TestResult.PASSED);
                                                        objCurrentTest.UpdateTestDesc("Voltage Incremental Check by applying pulses in D+", -1);

                                                        //Voltage Decremental Check by applying pulses in D-
                                                       
                                                        DMinuRange = DMinuRange * 1000;
                                                        // The D- duration is converted and checked only
                                                        // after the D+ duration has passed. A D+ failure
                                                        // leaves the D- timing unchecked.
                                                        if (DMinuRange >= suberror&& DMinuRange <= Error)
                                                        {
                                                            objCurrentTest.UpdateTestResult(TestResult.PASSED);
                                                            objCurrentTest.UpdateTestDesc("Voltage Decremental Check by applying pulses in D-", -1);

                                                        }
                                                        else
                                                        {
                                                            // A timing miss is reported as INCOMPLETE, not
                                                            // FAILED, because it means the tester did not
                                                            // produce the expected pulse count.
                                                            objCurrentTest.UpdateTestResult(TestResult.INCOMPLETE);
                                                            objCurrentTest.UpdateTestDesc("Tester could not able to send expected count pulses in D-", -1);
                                                        }
                                                    }
                                                    else
                                                    {
                                                        objCurrentTest.UpdateTestResult(TestResult.INCOMPLETE);
                                                        objCurrentTest.UpdateTestDesc("Tester could not able to send expected count pulses in D+", -1);
                                                        
                                                    }
                                                    #endregion




                                                }
                                                else
                                                {
                                                    // A missing D- StopPulse also writes a debug-log
                                                    // line, unlike the missing SendPulse case below.
                                                    objVBUSTest.UpdateTestResult(TestResult.INCOMPLETE);
                                                    objVBUSTest.UpdateTestDesc("Tester could not able to send D- pulse", -1);
                                                    FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Info, "QC4_IOP_11 -->> msgPulseStop_Dminus -->> Null", DebLogIdentifier.File);
                                                }
                                            }
                                            else
                                            {
                                                objVBUSTest.UpdateTestResult(TestResult.INCOMPLETE);
                                                objVBUSTest.UpdateTestDesc("Tester could not able to send D- pulse", -1);                                                
                                            }
                                        }
                                    }
                                    else
                                    {
                                        // A missing D- drive event marks the case's main result;
                                        // both sub-results keep whatever they held.
                                        ObjTestCaseDetails.TestResultObject.UpdateTestResult(TestResult.INCOMPLETE);
                                        ObjTestCaseDetails.TestResultObject.UpdateTestDesc("Could not able to capture messages, verify capture and re-run if required.", -1);                     
                                    }
                                }
                                else
                                {
                                    // A missing D+ StopPulse ends the run before the baseline
                                    // average is taken.
                                    FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Info, "QC4_IOP_11 -->> msgPulseStop -->> Null", DebLogIdentifier.File);
                                    objVBUSTest.UpdateTestDesc("Could not able to capture messages, verify capture and re-run if required.", -1);
                                    objVBUSTest.UpdateTestResult(TestResult.INCOMPLETE);
                                }
                            }
                            else
                            {
                                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Info, "QC4_IOP_11 -->> msgPulseSt -->> Null", DebLogIdentifier.File);
                                objVBUSTest.UpdateTestResult(TestResult.INCOMPLETE);
                                objVBUSTest.UpdateTestDesc("Could not able to capture messages, verify capture and re-run if required.", -1);
                            }
                        }
                    }
                    else
                    {
                        // A missing D+ 0 V drive event marks the main result rather than a
                        // sub-result.
                        ObjTestCaseDetails.TestResultObject.UpdateTestResult(TestResult.INCOMPLETE);
                        ObjTestCaseDetails.TestResultObject.UpdateTestDesc("Could not able to capture messages, verify capture and re-run if required.", -1);
                    }
                }
                else
                {
                    // Assertion messages were empty, so nothing could be matched.
                    objVBUSTest.UpdateTestResult(TestResult.INCOMPLETE);
                    objVBUSTest.UpdateTestDesc("Could not able to capture messages, verify capture and re-run if required.", -1);
                }
                // Both sub-results are added on every path that reaches here without an exception,
                // including paths where they were never updated. An exception earlier in the try
                // block skips this.
                ObjTestCaseDetails.TestResultObject.AddTest(objCurrentTest);
                ObjTestCaseDetails.TestResultObject.AddTest(objVBUSTest);




            }
            catch (Exception ex)
            {
                // The exception text is logged against the case under the VERIFY category, and
                // execution continues into the restore steps.
                ObjQC4.ExceptionHandle(ex.Message, ObjTestCaseDetails, MethodCategory.VERIFY);
            }

            // Restore steps run after both normal completion and a caught exception. They undo the
            // legacy mode, interrupt and e-load settings made at the start of Validate.
            objPdContol.SetControllerConfiguration(ControllerConfigEnum.SET_QC4_MODE);
            objPdContol.QC_Legacy_start_Cmd(false);
            objPdContol.ConfigurePDInterrupts(true);
            objPdContol.SetEloadIndexToFwHandel(false);

            // Floats both data lines and waits 3 s so the device can leave the QC3 signalling
            // state before the tester flags are cleared.
            objPdContol.FloatBothDpDn();
            ObjCommonConfi.WaitFor(3000);
            objPdContol.SetControllerConfiguration(ControllerConfigEnum.CLEAR_TSTR_COMM_ENABLE_FLAG);
            // Re-enables the four controller messages suppressed at the start, using the flag pair
            // opposite to the setup call.
            objPdContol.ConfigureTesterDisableMessages(new List<TesterDisableMessages> {
                    TesterDisableMessages.CTR_RESET,TesterDisableMessages.CTR_instVBUSCheckWait,
                    TesterDisableMessages.CTR_DP_DM_FLOAT_DRIVE,TesterDisableMessages.CTR_DP_DM_0V_DRIVE},true,false);
            // Clears the QC4 V1P0 tester configuration and sets alt mode again, as at the end of
            // setup.
            objPdContol.SetControllerConfiguration(ControllerConfigEnum.CLEAR_QC4_TESTER_CTR_V1P0);
            objPdContol.SetControllerConfiguration(ControllerConfigEnum.SET_ALT_MODE);
            // The same result object is returned whether validation finished, hit an exception, or
            // found nothing in the capture.
            return ObjTestCaseDetails.TestResultObject;
        }
    }
}
