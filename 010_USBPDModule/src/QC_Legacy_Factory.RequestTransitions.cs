/*
 * Runs QC legacy request-transition test cases and records their results.
 * ExecuteQCLegacy_PD_Req_Trans walks the selected test cases and calls one routine for each
 * matching case. The test routines share one shape. Each sets the ADC sub-sample rate, starts the
 * stream service with a channel list and sends the test configuration to the tester. It then waits
 * for data-line assertion messages and walks them in a fixed chain: float checks, cc1Step,
 * cc1Pulses, then pulse checks. At each step it averages Vbus, CC, D+ or D- samples at fixed
 * offsets from message start times. Cleanup sits after each try block, so it runs even when an
 * exception was logged. The three methods here only ever assign false to their flag, so callers
 * get outcomes through TestResultObject rather than the return value.
 */
using AppFrameWork;
using SelvaDex;
using BeltaRex;
using System;
using System.Collections.Generic;
using TestCaseHelper;

namespace USB_PDModule
{
  public partial class QC_Legacy_Factory
  {
    /// <summary>
    /// Measures a 5 V Vbus baseline, the level after the D+ pulses raise Vbus toward 11 V and the
    /// level after the D- pulses lower it toward 10 V. Each stage is recorded as a child
    /// PDTestResult, and the deltas go on the parent result. QC2 devices are marked not applicable.
    /// </summary>
    public bool QC_LG_TC_31_Cumulative_tolerance_of_Vbus_cont_step(
      TestCaseDetails testObj)
    {
      bool flag = false;
      // The same list is passed to Start_Service and to both waveform captures, so the images show
      // the streamed channels.
      List<LSADC_Channel> lsadcEnableChlLst = new List<LSADC_Channel>()
      {
        LSADC_Channel.Vbus,
        LSADC_Channel.Vcc1,
        LSADC_Channel.Dplus,
        LSADC_Channel.Dminus,
        LSADC_Channel.Vcc2,
        LSADC_Channel.Va
      };
      // The QC2 branch skips everything, including the cleanup, waveform captures and Stop_Service
      // at the end, because those sit inside this branch.
      if (ModuleHelper.QCDutType != QCLegacy_DUT_Type.QC2)
      {
        // These locals hold two capture windows, one around the D+ raise and one around the D-
        // drop. If their branches are not reached they stay 0.0, and Capture_WaveformImg receives
        // a 0-to-0 window.
        double dStartCaptime_Sec = 0.0;
        double dStopCaptime_Sec = 0.0;
        double captureStartTime = 0.0;
        double captureStopTime = 0.0;
        try
        {
          // The sub-sample rate is lowered to 50 for this test and set back to 100 after the try
          // block.
          this.objtesterComm.LSADC_FPGA_SUB_SAMPLE = 50U;
          // The QD configurations for D+ and D- added here are removed by ClearQDConfiguation in
          // the cleanup.
          this.objtesterComm.m_StrmSrv.AddQDConfiguation(new Qd_Channels_Config(LSADC_Channel.Dplus, 1.0));
          this.objtesterComm.m_StrmSrv.AddQDConfiguation(new Qd_Channels_Config(LSADC_Channel.Dminus, 1.0));
          this.objtesterComm.Start_Service(((ComplianceTestEnum)(object) ComplianceTestEnum.TC_LG_31_Cumulative_tolerance_of_Vbus_cont_step).DeclaredName(), lsadcEnableChlLst, false, false, false);
          this.objTester.QC_Legacy_Test_Configuration(ModuleHelper.getQCTestID(ComplianceTestEnum.TC_LG_31_Cumulative_tolerance_of_Vbus_cont_step));
          // Waits for a Pulse02 on CCline2 using m_DatalineDelay, then adds a fixed WaitFor(10000)
          // before reading the captured messages.
          this.WaitforQCMessages(this.m_DatalineDelay, Datachannelmsg.CCline2, ChanelOpermsg.Pulse02, 1);
          this.objtesterComm.WaitFor(10000);
          // This Count > 0 guard also protects the first and last element reads in the
          // ValidateVBUSDrop call below.
          if (this.objtesterComm.m_StrmSrv.GetAssertionMsgs.Count > 0)
          {
            // Each check in this nested chain must pass before the next runs. When a check returns
            // false, this method sets no result of its own and falls through to ValidateVBUSDrop.
            if (this.validateFloat(testObj.TestResultObject, this.objtesterComm.m_StrmSrv.GetAssertionMsgs, Datachannelmsg.CCline2, 0))
            {
              if (this.validateFloat(testObj.TestResultObject, this.objtesterComm.m_StrmSrv.GetAssertionMsgs, Datachannelmsg.CCHList1, 0))
              {
                // A missing cc1Step message on CCHList1 leads to the "could not set D+ to 0.6V"
                // incomplete result further down.
                PDMessage cc1StepMsg = this.getQCLegacyMsg(this.objtesterComm.m_StrmSrv.GetAssertionMsgs, Datachannelmsg.CCHList1, ChanelOpermsg.cc1Step, 0, 0);
                if (cc1StepMsg != null)
                {
                  // This writes the class field, while the waveform captures in this method read
                  // the local of the same name declared above.
                  this.dStartCaptime_Sec = cc1StepMsg.dStartTime - 0.1;
                  if (this.ValidateDatalines(testObj.TestResultObject, cc1StepMsg, ChanelOpermsg.cc1Step, Datachannelmsg.CCHList1))
                  {
                    PDMessage cc1PulsesMsg = this.getQCLegacyMsg(this.objtesterComm.m_StrmSrv.GetAssertionMsgs, Datachannelmsg.CCline2, ChanelOpermsg.cc1Pulses, 0, 0);
                    // Created before the null check but added to the parent only inside the
                    // validated cc1Pulses branch.
                    PDTestResult vbus5VResult = new PDTestResult(testObj.DisplayName + "D-_3.3v", 0);
                    if (cc1PulsesMsg != null)
                    {
                      this.dStartCaptime_Sec = cc1PulsesMsg.dStartTime - 0.1;
                      if (this.ValidateDatalines(testObj.TestResultObject, cc1PulsesMsg, ChanelOpermsg.cc1Pulses, Datachannelmsg.CCline2))
                      {
                        double minValue = 0.0;
                        double maxValue = 0.0;
                        // The baseline Vbus is the average with window argument 0.01 taken 0.06 s
                        // after cc1Pulses starts. For example, cc1Pulses at 2.000 s samples at
                        // 2.060 s. The min and max outputs are reused by every later
                        // GetAverageValue call.
                        double vbusBeforeSteps = FWAppObj.FWHost.RTDataManager.GetAverageValue((int)LSADC_Channel.Vbus, cc1PulsesMsg.dStartTime + 0.06, 0.01, out minValue, out maxValue, true);
                        // The accepted baseline is 4.75 to 5.5 V. A reading of 5.1 V gives
                        // information, and 4.6 V gives a fail with the sample time in the text.
                        if (vbusBeforeSteps < 4.75 || vbusBeforeSteps > 5.5)
                        {
                          vbus5VResult.UpdateTestResult(TestResult.eFail);
                          vbus5VResult.UpdateTestDesc("Vbus was not maintained 5V. Measured value is " + ModuleHelper.FormatVolt(vbusBeforeSteps, Units._V) + " at " + ModuleHelper.FormatTime(cc1PulsesMsg.dStartTime + 0.06, Units._s), -1, false);
                        }
                        else
                        {
                          vbus5VResult.UpdateTestResult(TestResult.eInformation);
                          vbus5VResult.UpdateTestDesc("Vbus voltage after Tglitch_mode_change is [ " + ModuleHelper.FormatVolt(vbusBeforeSteps, Units._ms) + "]", -1, false);
                        }
                        testObj.TestResultObject.AddTest(vbus5VResult);
                        PDTestResult dPlusResult = new PDTestResult(testObj.DisplayName + "D+ Pulses", 0);
                        double vbusAfterRaise = 0.0;
                        // ValidatePulses writes into dPlusResult. dPlusResult is added to the
                        // parent below whether or not pulse validation passed.
                        if (this.ValidatePulses(dPlusResult, this.objtesterComm.m_StrmSrv.GetAssertionMsgs, Datachannelmsg.CCHList1))
                        {
                          // Both the last Pulse03 and the last Pulse02 on CCHList1 must exist,
                          // although only the Pulse03 start time feeds the measurements.
                          PDMessage lastDPlusPulse03 = this.getLastpulses(this.objtesterComm.m_StrmSrv.GetAssertionMsgs, Datachannelmsg.CCHList1, ChanelOpermsg.Pulse03, 0, 0);
                          PDMessage lastDPlusPulse02 = this.getLastpulses(this.objtesterComm.m_StrmSrv.GetAssertionMsgs, Datachannelmsg.CCHList1, ChanelOpermsg.Pulse02, 0, 0);
                          if (lastDPlusPulse03 != null && lastDPlusPulse02 != null)
                          {
                            // The first image window runs from 50 ms before the last D+ Pulse03
                            // for 0.35 s. For example, Pulse03 at 3.200 s gives 3.150 to 3.500 s.
                            dStartCaptime_Sec = lastDPlusPulse03.dStartTime - 0.05;
                            dStopCaptime_Sec = dStartCaptime_Sec + 0.35;
                            // The rise is searched on D+ from 0.3 s before the last Pulse03 with
                            // level arguments 2.0 and 3.0 in the rising direction. The fall search
                            // starts at that rise time with the same levels in the falling
                            // direction, and the pulse width is |fall - rise|.
                            long dPlusRiseTick = FWAppObj.FWHost.RTDataManager.GetClockTickForValue((int)LSADC_Channel.Dplus, lastDPlusPulse03.dStartTime - 0.3, 2.0, 3.0, true);
                            double dPlusRiseTime = FWAppObj.FWHost.RTDataManager.GetTimeForTicks(dPlusRiseTick);
                            long dPlusFallTick = FWAppObj.FWHost.RTDataManager.GetClockTickForValue((int)LSADC_Channel.Dplus, dPlusRiseTime, 2.0, 3.0, false);
                            double dPlusFallTime = FWAppObj.FWHost.RTDataManager.GetTimeForTicks(dPlusFallTick);
                            // The raised Vbus level is averaged 0.25 s after the last D+ Pulse03.
                            vbusAfterRaise = FWAppObj.FWHost.RTDataManager.GetAverageValue((int)LSADC_Channel.Vbus, lastDPlusPulse03.dStartTime + 0.25, 0.01, out minValue, out maxValue, true);
                            // Inside 10.8 to 11.8 V is information. Outside it, the result fails
                            // only if Vbus moved less than 5.5 V from the baseline. Baseline 5.0
                            // with 10.6 gives a 5.6 V delta, which is information. Baseline 5.0
                            // with 9.0 gives a 4.0 V delta, which is a fail.
                            if (vbusAfterRaise < 10.8 || vbusAfterRaise > 11.8)
                            {
                              if (Math.Abs(vbusAfterRaise - vbusBeforeSteps) < 5.5)
                              {
                                dPlusResult.UpdateTestResult(TestResult.eFail);
                                dPlusResult.UpdateTestDesc("Vbus was not increased to 11V.", -1, false);
                              }
                              else
                              {
                                dPlusResult.UpdateTestResult(TestResult.eInformation);
                                dPlusResult.UpdateTestDesc("Pulse width of D+ with 0.6V to 3.3V is  : [" + ModuleHelper.FormatTime(Math.Abs(dPlusFallTime - dPlusRiseTime), Units._ms) + "]", -1, false);
                                dPlusResult.UpdateTestDesc("Cumulative Vbus_cont_step increment is : [" + ModuleHelper.FormatVolt(vbusAfterRaise, Units._ms) + "]", -1, false);
                              }
                            }
                            else
                            {
                              dPlusResult.UpdateTestResult(TestResult.eInformation);
                              dPlusResult.UpdateTestDesc("Cumulative Vbus_cont_step increment is : [" + ModuleHelper.FormatVolt(vbusAfterRaise, Units._ms) + "]", -1, false);
                              dPlusResult.UpdateTestDesc("Pulse width of D+ with 0.6V to 3.3V is  : [" + ModuleHelper.FormatTime(Math.Abs(dPlusFallTime - dPlusRiseTime), Units._ms) + "]", -1, false);
                            }
                          }
                          else
                          {
                            dPlusResult.UpdateTestResult(TestResult.eIncomplete);
                            dPlusResult.UpdateTestDesc("could not able to capture messages, verify capture and re-run if required.", -1, false);
                          }
                        }
                        testObj.TestResultObject.AddTest(dPlusResult);
                        // vbusAfterRaise stays 0.0 when the D+ branch did not measure, so the
                        // reported delta then equals the baseline. For example, a 5.0 V baseline
                        // reports 5.0 V.
                        testObj.TestResultObject.UpdateTestDesc("Delta Step 5to 11V increment is : [" + ModuleHelper.FormatVolt(Math.Abs(vbusAfterRaise - vbusBeforeSteps), Units._ms) + "]", -1, false);
                        PDTestResult dMinusResult = new PDTestResult(testObj.DisplayName + "D- Pulse", 0);
                        if (this.ValidatePulses(dMinusResult, this.objtesterComm.m_StrmSrv.GetAssertionMsgs, Datachannelmsg.CCline2))
                        {
                          PDMessage lastDMinusPulse03 = this.getLastpulses(this.objtesterComm.m_StrmSrv.GetAssertionMsgs, Datachannelmsg.CCline2, ChanelOpermsg.Pulse03, 0, 0);
                          PDMessage lastDMinusPulse02 = this.getLastpulses(this.objtesterComm.m_StrmSrv.GetAssertionMsgs, Datachannelmsg.CCline2, ChanelOpermsg.Pulse02, 0, 0);
                          if (lastDMinusPulse03 != null && lastDMinusPulse02 != null)
                          {
                            // The second image window starts 0.1 s before the last D- Pulse03 and
                            // lasts 0.2 s. It is used by the capture with arguments 8.0 and 12.0.
                            captureStartTime = lastDMinusPulse03.dStartTime - 0.1;
                            captureStopTime = captureStartTime + 0.2;
                            // For D-, the fall is found first from the Pulse03 start with level
                            // arguments 1.0 and 0.8. The rise is then searched from that fall
                            // time, and the width is |rise - fall|.
                            long dMinusFallTick = FWAppObj.FWHost.RTDataManager.GetClockTickForValue((int)LSADC_Channel.Dminus, lastDMinusPulse03.dStartTime, 1.0, 0.8, false);
                            double dMinusFallTime = FWAppObj.FWHost.RTDataManager.GetTimeForTicks(dMinusFallTick);
                            long dMinusRiseTick = FWAppObj.FWHost.RTDataManager.GetClockTickForValue((int)LSADC_Channel.Dminus, dMinusFallTime, 1.0, 0.8, true);
                            double dMinusRiseTime = FWAppObj.FWHost.RTDataManager.GetTimeForTicks(dMinusRiseTick);
                            // The lowered Vbus level is averaged 0.2 s after the last D- Pulse03.
                            double vbusAfterDrop = FWAppObj.FWHost.RTDataManager.GetAverageValue((int)LSADC_Channel.Vbus, lastDMinusPulse03.dStartTime + 0.2, 0.01, out minValue, out maxValue, true);
                            // Inside 10.0 to 11.0 V is information. Outside it, the result fails
                            // only if Vbus moved less than 0.5 V from vbusAfterRaise. A raise of
                            // 11.2 with 11.1 after is outside the range with a 0.1 V move, which
                            // is a fail. A raise of 11.2 with 10.9 after is inside the range,
                            // which is information.
                            if (vbusAfterDrop < 10.0 || vbusAfterDrop > 11.0)
                            {
                              if (Math.Abs(vbusAfterDrop - vbusAfterRaise) < 0.5)
                              {
                                dMinusResult.UpdateTestResult(TestResult.eFail);
                                dMinusResult.UpdateTestDesc("Vbus was not decreased to 10V.", -1, false);
                              }
                              else
                              {
                                dMinusResult.UpdateTestResult(TestResult.eInformation);
                                dMinusResult.UpdateTestDesc("Pulse width of D- with 3.3V to 0.6V is  : [" + ModuleHelper.FormatTime(Math.Abs(dMinusRiseTime - dMinusFallTime), Units._ms) + "]", -1, false);
                                dMinusResult.UpdateTestDesc("Cumulative Vbus_cont_step decrement is : [" + ModuleHelper.FormatVolt(vbusAfterDrop, Units._ms) + "]", -1, false);
                              }
                            }
                            else
                            {
                              dMinusResult.UpdateTestResult(TestResult.eInformation);
                              dMinusResult.UpdateTestDesc("Cumulative Vbus_cont_step decrement is : [" + ModuleHelper.FormatVolt(vbusAfterDrop, Units._ms) + "]", -1, false);
                              dMinusResult.UpdateTestDesc("Pulse width of D- with 3.3V to 0.6V is  : [" + ModuleHelper.FormatTime(Math.Abs(dMinusRiseTime - dMinusFallTime), Units._ms) + "]", -1, false);
                            }
                            // The decrement delta is recorded only when both last D- pulses were
                            // found.
                            testObj.TestResultObject.UpdateTestDesc("Delta Step 11to 10V Decrement is : [" + ModuleHelper.FormatVolt(Math.Abs(vbusAfterRaise - vbusAfterDrop), Units._ms) + "]", -1, false);
                          }
                          else
                          {
                            dMinusResult.UpdateTestResult(TestResult.eIncomplete);
                            dMinusResult.UpdateTestDesc("could not able to capture messages, verify capture and re-run if required.", -1, false);
                          }
                        }
                        testObj.TestResultObject.AddTest(dMinusResult);
                      }
                    }
                    else
                    {
                      // Reached when no cc1Pulses message exists on CCline2.
                      testObj.TestResultObject.UpdateTestResult(TestResult.eIncomplete);
                      testObj.TestResultObject.UpdateTestDesc("could not able to capture messages, verify capture and re-run if required.", -1, false);
                    }
                  }
                }
                else
                {
                  testObj.TestResultObject.UpdateTestResult(TestResult.eIncomplete);
                  testObj.TestResultObject.UpdateTestDesc("Tester could not able to set D+ to 0.6V, verify capture and re-run if required.", -1, false);
                }
              }
            }
            // Vbus drop is checked across the span from the first to the last assertion message
            // start time. This runs whenever messages exist, wherever the chain above stopped.
            this.ValidateVBUSDrop(testObj.TestResultObject, this.objtesterComm.m_StrmSrv.GetAssertionMsgs[0].dStartTime, this.objtesterComm.m_StrmSrv.GetAssertionMsgs[this.objtesterComm.m_StrmSrv.GetAssertionMsgs.Count - 1].dStartTime);
          }
          else
          {
            testObj.TestResultObject.UpdateTestResult(TestResult.eIncomplete);
            testObj.TestResultObject.UpdateTestDesc("could not able to capture messages, verify capture and re-run if required.", -1, false);
          }
        }
        catch (Exception ex)
        {
          flag = false;
          // The exception is only logged, and the cleanup below still runs because it sits outside
          // the try.
          FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.eError, "QC_Legacy_Factory : QC_LG_TC_31_Cumulative_tolerance_of_Vbus_cont_step() -> ", ex);
        }
        // Restores the sub-sample rate and clears the QD configurations set at the start of the
        // test.
        this.objtesterComm.LSADC_FPGA_SUB_SAMPLE = 100U;
        this.objtesterComm.m_StrmSrv.ClearQDConfiguation();
        this.objtesterComm.m_StrmSrv.LSADC_FPGA_QUATI_VOLT = 10U;
        // Two images use different windows and scale arguments, 3.0 to 15.0 for the D+ raise and
        // 8.0 to 12.0 for the D- drop. Both are taken before the service is stopped.
        this.wvfmCaptur.Capture_WaveformImg(testObj, false, dStartCaptime_Sec, dStopCaptime_Sec, 3.0, 15.0, lsadcEnableChlLst);
        this.wvfmCaptur.Capture_WaveformImg(testObj, false, captureStartTime, captureStopTime, 8.0, 12.0, lsadcEnableChlLst);
        this.objtesterComm.Stop_Service(testObj.DisplayName, true, testObj, false, null);
        // The false argument matches the end-of-test logging calls the dispatcher makes after each
        // routine.
        this.objtesterComm.DebugLogging(testObj.DisplayName, false, DateTime.Now.ToLongTimeString(), testObj, false);
      }
      else
      {
        // Only QC2 devices reach this branch. No service is started for them, so there is nothing
        // to stop.
        testObj.TestResultObject.UpdateTestResult(TestResult.eNotApplicable);
        testObj.TestResultObject.UpdateTestDesc("Test case is not applicable for QC 2.0 Devices", -1, false);
      }
      return flag;
    }

    /// <summary>
    /// Walks ModuleHelper.TestCaseList in order. StopRunSequence is checked before each case, so a
    /// running case finishes and the loop then returns false. Each selected case matching one of
    /// the six enums gets a start log, SetTester_Disable_PD, its routine and an end log. TC_LG_31
    /// is not dispatched from here.
    /// </summary>
    public bool ExecuteQCLegacy_PD_Req_Trans()
    {
      bool flag = false;
      try
      {
        if (ModuleHelper.TestCaseList.Count > 0)
        {
          for (int index = 0; index < ModuleHelper.TestCaseList.Count; ++index)
          {
            TestCaseDetails testCase = ModuleHelper.TestCaseList[index];
            if (FWAppObj.FWHost.StopRunSequence)
              return false;
            // Unselected cases are skipped without any result update.
            if (testCase.IsSelected)
            {
              // This range test depends on the enum order between TC_LG_32 and TC_LG_33. The
              // result is set here and the case is skipped.
              if (ModuleHelper.QCDutType == QCLegacy_DUT_Type.QC2 && testCase.TestCaseEnum >= ComplianceTestEnum.TC_LG_32_Verify_CC1_and_CC2_During_Inc_Requests && testCase.TestCaseEnum <= ComplianceTestEnum.TC_LG_33_Verify_CC1_and_CC2_During_Dec_Requests)
              {
                testCase.TestResultObject.UpdateTestResult(TestResult.eNotApplicable);
                testCase.TestResultObject.UpdateTestDesc("Test case is not applicable for QC 2.0 Devices", -1, false);
                continue;
              }
              // These are separate if statements rather than else-if, but each case holds one enum
              // value, so at most one block runs per case.
              if (testCase.TestCaseEnum == ComplianceTestEnum.TC_LG_32_Verify_CC1_and_CC2_During_Inc_Requests)
              {
                this.objtesterComm.DebugLogging(testCase.DisplayName, true, DateTime.Now.ToLongTimeString(), testCase, false);
                // SetTester_Disable_PD is called before every dispatched routine, after the start
                // log entry is written.
                this.SetTester_Disable_PD();
                this.QC_LG_TC_32_Verify_CC1_and_CC2_During_Inc_Requests(testCase);
                this.objtesterComm.DebugLogging(testCase.DisplayName, false, DateTime.Now.ToLongTimeString(), testCase, false);
              }
              if (testCase.TestCaseEnum == ComplianceTestEnum.TC_LG_33_Verify_CC1_and_CC2_During_Dec_Requests)
              {
                this.objtesterComm.DebugLogging(testCase.DisplayName, true, DateTime.Now.ToLongTimeString(), testCase, false);
                this.SetTester_Disable_PD();
                this.QC_LG_TC_33_Verify_CC1_and_CC2_During_Dec_Requests(testCase);
                this.objtesterComm.DebugLogging(testCase.DisplayName, false, DateTime.Now.ToLongTimeString(), testCase, false);
              }
              if (testCase.TestCaseEnum == ComplianceTestEnum.TC_LG_34_Transition_from_10V_to_5V)
              {
                this.objtesterComm.DebugLogging(testCase.DisplayName, true, DateTime.Now.ToLongTimeString(), testCase, false);
                this.SetTester_Disable_PD();
                this.QC_LG_TC_34_Transition_from_10V_to_5V(testCase);
                this.objtesterComm.DebugLogging(testCase.DisplayName, false, DateTime.Now.ToLongTimeString(), testCase, false);
              }
              if (testCase.TestCaseEnum == ComplianceTestEnum.TC_LG_35_Transition_from_5V_to_12V)
              {
                this.objtesterComm.DebugLogging(testCase.DisplayName, true, DateTime.Now.ToLongTimeString(), testCase, false);
                this.SetTester_Disable_PD();
                this.QC_LG_TC_35_Transition_from_5V_to_12V(testCase);
                this.objtesterComm.DebugLogging(testCase.DisplayName, false, DateTime.Now.ToLongTimeString(), testCase, false);
              }
              if (testCase.TestCaseEnum == ComplianceTestEnum.TC_LG_36_Transition_from_12V_to_9V)
              {
                this.objtesterComm.DebugLogging(testCase.DisplayName, true, DateTime.Now.ToLongTimeString(), testCase, false);
                this.SetTester_Disable_PD();
                this.QC_LG_TC_36_Transition_from_12V_to_9V(testCase);
                this.objtesterComm.DebugLogging(testCase.DisplayName, false, DateTime.Now.ToLongTimeString(), testCase, false);
              }
              if (testCase.TestCaseEnum == ComplianceTestEnum.TC_LG_36a_Transition_from_9_V_to_20_V)
              {
                this.objtesterComm.DebugLogging(testCase.DisplayName, true, DateTime.Now.ToLongTimeString(), testCase, false);
                this.SetTester_Disable_PD();
                this.QC_LG_TC_36a_Transition_from_9_V_to_20_V(testCase);
                this.objtesterComm.DebugLogging(testCase.DisplayName, false, DateTime.Now.ToLongTimeString(), testCase, false);
              }
            }
          }
        }
      }
      catch (Exception ex)
      {
        flag = false;
        FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.eError, "QC_Legacy_Factory : ExecuteQCLegacy_PD_Req_Trans() -> ", ex);
      }
      return flag;
    }

    /// <summary>
    /// Checks that CC1 and CC2 stay at or below 5.5 V and that Vbus lands in 9.9 to 12.1 V around
    /// the D+ increment pulses. Also reports the D+ pulse width. Type-B connectors are marked not
    /// applicable.
    /// </summary>
    public bool QC_LG_TC_32_Verify_CC1_and_CC2_During_Inc_Requests(
      TestCaseDetails testObj)
    {
      bool flag = false;
      List<LSADC_Channel> lsadcEnableChlLst = new List<LSADC_Channel>()
      {
        LSADC_Channel.Vbus,
        LSADC_Channel.Vcc1,
        LSADC_Channel.Va,
        LSADC_Channel.Vcc2,
        LSADC_Channel.Dplus,
        LSADC_Channel.Dminus
      };
      try
      {
        this.objtesterComm.LSADC_FPGA_SUB_SAMPLE = 50U;
        // Start_Service runs before the connector check, so Stop_Service in the cleanup balances
        // it for Type-B too.
        this.objtesterComm.Start_Service(((ComplianceTestEnum)(object) ComplianceTestEnum.TC_LG_32_Verify_CC1_and_CC2_During_Inc_Requests).DeclaredName(), lsadcEnableChlLst, false, false, false);
        if (ModuleHelper.QCconnector == QCconnectorType.TypeB)
        {
          testObj.TestResultObject.UpdateTestResult(TestResult.eNotApplicable);
          testObj.TestResultObject.UpdateTestDesc(string.Format("Test case is not applicable for {0}", ModuleHelper.QCconnector.DeclaredName()), -1, false);
        }
        else
        {
          // The pop-up is shown only when iqcDut_Type equals 1.
          if (this.iqcDut_Type == 1)
            this.ShowPopUpIfPowerBank();
          this.objTester.QC_Legacy_Test_Configuration(ModuleHelper.getQCTestID(ComplianceTestEnum.TC_LG_32_Verify_CC1_and_CC2_During_Inc_Requests));
          // Unlike TC_LG_31, this waits for Pulse02 on CCHList1 and adds no fixed wait afterward.
          this.WaitforQCMessages(this.m_DatalineDelay, Datachannelmsg.CCHList1, ChanelOpermsg.Pulse02, 1);
          if (this.objtesterComm.m_StrmSrv.GetAssertionMsgs.Count > 0)
          {
            if (this.validateFloat(testObj.TestResultObject, this.objtesterComm.m_StrmSrv.GetAssertionMsgs, Datachannelmsg.CCline2, 0))
            {
              if (this.validateFloat(testObj.TestResultObject, this.objtesterComm.m_StrmSrv.GetAssertionMsgs, Datachannelmsg.CCHList1, 0))
              {
                PDMessage cc1StepMsg = this.getQCLegacyMsg(this.objtesterComm.m_StrmSrv.GetAssertionMsgs, Datachannelmsg.CCHList1, ChanelOpermsg.cc1Step, 0, 0);
                if (cc1StepMsg != null)
                {
                  if (this.ValidateDatalines(testObj.TestResultObject, cc1StepMsg, ChanelOpermsg.cc1Step, Datachannelmsg.CCHList1))
                  {
                    PDMessage cc1PulsesMsg = this.getQCLegacyMsg(this.objtesterComm.m_StrmSrv.GetAssertionMsgs, Datachannelmsg.CCline2, ChanelOpermsg.cc1Pulses, 0, 0);
                    if (cc1PulsesMsg != null)
                    {
                      // The image window runs from 30 ms before cc1Pulses to 2 s after it, stored
                      // in the fields read by the capture at the end. If cc1Pulses is missing, the
                      // fields keep whatever values they held before.
                      this.dStartCaptime_Sec = cc1PulsesMsg.dStartTime - 0.03;
                      this.dStopCaptime_Sec = cc1PulsesMsg.dStartTime + 2.0;
                      if (this.ValidateDatalines(testObj.TestResultObject, cc1PulsesMsg, ChanelOpermsg.cc1Pulses, Datachannelmsg.CCline2))
                      {
                        double minValue = 0.0;
                        double maxValue = 0.0;
                        // CC1 and then CC2 are each averaged 0.06 s after cc1Pulses starts, and
                        // each is compared against 5.5 V.
                        if (FWAppObj.FWHost.RTDataManager.GetAverageValue((int)LSADC_Channel.Vcc1, cc1PulsesMsg.dStartTime + 0.06, 0.01, out minValue, out maxValue, true) > 5.5)
                        {
                          testObj.TestResultObject.UpdateTestResult(TestResult.eFail);
                          testObj.TestResultObject.UpdateTestDesc("CCline is  was not valid range", -1, false);
                        }
                        else
                          testObj.TestResultObject.UpdateTestResult(TestResult.eInformation);
                        if (FWAppObj.FWHost.RTDataManager.GetAverageValue((int)LSADC_Channel.Vcc2, cc1PulsesMsg.dStartTime + 0.06, 0.01, out minValue, out maxValue, true) > 5.5)
                        {
                          testObj.TestResultObject.UpdateTestResult(TestResult.eFail);
                          testObj.TestResultObject.UpdateTestDesc("CC2line is  was not valid range", -1, false);
                        }
                        else
                          testObj.TestResultObject.UpdateTestResult(TestResult.eInformation);
                        if (this.ValidatePulses(testObj.TestResultObject, this.objtesterComm.m_StrmSrv.GetAssertionMsgs, Datachannelmsg.CCHList1))
                        {
                          // Uses the first Pulse03 found by getQCLegacyMsg, whereas TC_LG_31 uses
                          // the last pulse from getLastpulses.
                          PDMessage pulse03Msg = this.getQCLegacyMsg(this.objtesterComm.m_StrmSrv.GetAssertionMsgs, Datachannelmsg.CCHList1, ChanelOpermsg.Pulse03, 0, 0);
                          if (pulse03Msg != null)
                          {
                            // The D+ edge searches use level arguments 2.0 and 2.75 for the rise
                            // and 2.0 and 2.0 for the fall. These differ from the 2.0 and 3.0 used
                            // in TC_LG_31.
                            long dPlusRiseTick = FWAppObj.FWHost.RTDataManager.GetClockTickForValue((int)LSADC_Channel.Dplus, pulse03Msg.dStartTime - 0.3, 2.0, 2.75, true);
                            double dPlusRiseTime = FWAppObj.FWHost.RTDataManager.GetTimeForTicks(dPlusRiseTick);
                            long dPlusFallTick = FWAppObj.FWHost.RTDataManager.GetClockTickForValue((int)LSADC_Channel.Dplus, dPlusRiseTime, 2.0, 2.0, false);
                            double dPlusFallTime = FWAppObj.FWHost.RTDataManager.GetTimeForTicks(dPlusFallTick);
                            PDMessage pulse02Msg = this.getQCLegacyMsg(this.objtesterComm.m_StrmSrv.GetAssertionMsgs, Datachannelmsg.CCHList1, ChanelOpermsg.Pulse02, 0, 0);
                            if (pulse02Msg != null)
                            {
                              // Vbus is averaged 0.06 s after the Pulse02 start. The accepted band
                              // is 9.9 to 12.1 V, so 11.0 V gives information and 12.3 V gives a
                              // fail.
                              double averageValue = FWAppObj.FWHost.RTDataManager.GetAverageValue((int)LSADC_Channel.Vbus, pulse02Msg.dStartTime + 0.06, 0.01, out minValue, out maxValue, true);
                              if (averageValue < 9.9 || averageValue > 12.1)
                              {
                                testObj.TestResultObject.UpdateTestResult(TestResult.eFail);
                                testObj.TestResultObject.UpdateTestDesc("Vbus was not in 11V tolerance, measured VBus Voltage is :" + ModuleHelper.FormatVolt(averageValue, Units._ms), -1, false);
                              }
                              else
                              {
                                testObj.TestResultObject.UpdateTestResult(TestResult.eInformation);
                                testObj.TestResultObject.UpdateTestDesc("Measured VBUS voltage is: " + ModuleHelper.FormatVolt(averageValue, Units._ms), -1, false);
                              }
                              // The CC checks at Pulse02 run only for Type-A. Other non-Type-B
                              // connectors get only the Vbus check. The D+ pulse width is reported
                              // only here, when CC2 is at or below 5.5 V.
                              if (ModuleHelper.QCconnector == QCconnectorType.TypeA)
                              {
                                double cc1Value = FWAppObj.FWHost.RTDataManager.GetAverageValue((int)LSADC_Channel.Vcc1, pulse02Msg.dStartTime + 0.06, 0.01, out minValue, out maxValue, true);
                                if (cc1Value > 5.5)
                                {
                                  testObj.TestResultObject.UpdateTestResult(TestResult.eFail);
                                  testObj.TestResultObject.UpdateTestDesc("CCline is  was not valid range", -1, false);
                                }
                                else
                                {
                                  testObj.TestResultObject.UpdateTestResult(TestResult.eInformation);
                                  testObj.TestResultObject.UpdateTestDesc("Measured CC1 voltage is: " + ModuleHelper.FormatVolt(cc1Value, Units._ms) + " Limit :[<=5.5V]", -1, false);
                                }
                                double cc2Value = FWAppObj.FWHost.RTDataManager.GetAverageValue((int)LSADC_Channel.Vcc2, pulse02Msg.dStartTime + 0.06, 0.01, out minValue, out maxValue, true);
                                if (cc2Value > 5.5)
                                {
                                  testObj.TestResultObject.UpdateTestResult(TestResult.eFail);
                                  testObj.TestResultObject.UpdateTestDesc("CC2line is  was not valid range", -1, false);
                                }
                                else
                                {
                                  testObj.TestResultObject.UpdateTestResult(TestResult.eInformation);
                                  testObj.TestResultObject.UpdateTestDesc("Measured CC2 voltage is: " + ModuleHelper.FormatVolt(cc2Value, Units._ms) + " Limit :[Either 0V or 3~5.5V]", -1, false);
                                  testObj.TestResultObject.UpdateTestDesc("D+ Pulse width from 0.6V to 3.3V is :" + ModuleHelper.FormatTime(Math.Abs(dPlusFallTime - dPlusRiseTime), Units._ms) + ".", -1, false);
                                }
                              }
                            }
                            else
                            {
                              testObj.TestResultObject.UpdateTestResult(TestResult.eIncomplete);
                              testObj.TestResultObject.UpdateTestDesc("could not able to capture messages, verify capture and re-run if required.", -1, false);
                            }
                          }
                          else
                          {
                            testObj.TestResultObject.UpdateTestResult(TestResult.eIncomplete);
                            testObj.TestResultObject.UpdateTestDesc("could not able to capture messages, verify capture and re-run if required.", -1, false);
                          }
                        }
                      }
                    }
                    else
                    {
                      testObj.TestResultObject.UpdateTestResult(TestResult.eIncomplete);
                      testObj.TestResultObject.UpdateTestDesc("could not able to capture messages, verify capture and re-run if required.", -1, false);
                    }
                  }
                }
                else
                {
                  testObj.TestResultObject.UpdateTestResult(TestResult.eIncomplete);
                  testObj.TestResultObject.UpdateTestDesc("Tester could not able to Set D+ to 0.6V, verify capture and re-run if required.", -1, false);
                }
              }
            }
            // Same span check as in TC_LG_31, guarded by the Count > 0 test above.
            this.ValidateVBUSDrop(testObj.TestResultObject, this.objtesterComm.m_StrmSrv.GetAssertionMsgs[0].dStartTime, this.objtesterComm.m_StrmSrv.GetAssertionMsgs[this.objtesterComm.m_StrmSrv.GetAssertionMsgs.Count - 1].dStartTime);
          }
          else
          {
            testObj.TestResultObject.UpdateTestResult(TestResult.eIncomplete);
            testObj.TestResultObject.UpdateTestDesc("could not able to capture messages, verify capture and re-run if required.", -1, false);
          }
        }
      }
      catch (Exception ex)
      {
        flag = false;
        FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.eError, "QC_Legacy_Factory : QC_LG_TC_32_Verify_CC1_and_CC2_During_Inc_Requests() -> ", ex);
      }
      // Only the sub-sample rate needs restoring, since this test adds no QD configurations.
      this.objtesterComm.LSADC_FPGA_SUB_SAMPLE = 100U;
      // The capture reads the class fields set from cc1Pulses, not locals.
      this.wvfmCaptur.Capture_WaveformImg(testObj, false, this.dStartCaptime_Sec, this.dStopCaptime_Sec, 3.0, 15.0, lsadcEnableChlLst);
      this.objtesterComm.Stop_Service(testObj.DisplayName, true, testObj, false, null);
      return flag;
    }
  }
}
