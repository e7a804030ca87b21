/*
 * Runs two legacy QC factory tests that check how the device under test reacts to a short glitch
 * on D+ or D- while in a raised-voltage mode. Each method starts the capture service on VBUS, CC1,
 * D+ and D-, and loads the QC test configuration. It then waits for the tester's data-line
 * messages and looks up, in turn, the floating lines, the D+ and D- drives for the 12 V stage, and
 * the glitch itself. VBUS levels are read back from the real-time ADC store, either by finding a
 * voltage crossing or by averaging short windows around it. Each stage adds its own PDTestResult
 * to the test's result object. Even after an exception in the test body, both methods finish by
 * capturing waveform images, stopping the service and writing the debug log.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BeltaRex;
using SelvaDex;
using TestCaseHelper;
using AppFrameWork;
using Math = System.Math;

namespace USB_PDModule
{
    public partial class QC_Legacy_Factory
    {
        #region "QC_LG_TC_23_Upper_Bound_of_Dplus_TglitchModeChange"
        /// <summary>
        /// Checks the D+ glitch case. After the 12 V stage it checks a second stage for 20 V or 9
        /// V, chosen by ModuleHelper.IsUUTsupports20V. It then measures the D+ pulse and, on the 9
        /// V path only, the VBUS step the pulse causes. The verdict lives in
        /// testObj.TestResultObject; tempresult is never set true here, so the method returns false
        /// on every path.
        /// </summary>
        public bool QC_LG_TC_23_Upper_Bound_of_Dplus_TglitchModeChange(TestCaseDetails testObj)
        {
            bool tempresult = false;
            // Local capture window for the final waveform image. It stays 0 unless the D+ pulse
            // branch assigns it, and it is separate from the instance fields of the same name that
            // are written through this.
            double dStartCaptime_Sec = 0;
            double dStopCaptime_Sec = 0;
            // The four ADC channels captured by the service and drawn in the waveform image; VBUS,
            // D+ and D- are also the channels read back below.
            List<LSADC_Channel> lstSelectedChans = new List<LSADC_Channel>() { LSADC_Channel.VBUS, LSADC_Channel.CC1, LSADC_Channel.DP, LSADC_Channel.DM };
            try
            {
                //Need set both D+ and D- Float
                objTester.FloatBothDpDn();
                // The service is started before the tester is configured; the assertion messages
                // checked below are read from its stream server, m_StrmSrv.
                objtesterComm.Start_Service(ComplianceTestEnum.QC_LG_TC_23.DeclaredName(), lstSelectedChans, false, false, false);
                objTester.QC_Legacy_Test_Configuration(ModuleHelper.getQCTestID(ComplianceTestEnum.QC_LG_TC_23));
                // Waits, using m_DatalineDelay, for the D+ Glitch_dDPDetach message; the same
                // message kind is looked up again in the pulse stage.
                WaitforQCMessages(m_DatalineDelay, Datachannelmsg.DP, ChanelOpermsg.Glitch_dDPDetach,1);
                // Carries the VBUS level from the second stage into the pulse stage, where it is
                // the baseline for the step check; it stays 0 if that stage is skipped.
                double dVbus09V33 = 0;
                // VBUS average read 260 ms after the glitch message, compared against dVbus09V33
                // on the 9 V path.
                double dVbus13V = 0;
                // With no assertion messages there is nothing to check, so the test is marked
                // Warning. The first and last index reads passed to ValidateVBUSDrop rely on this
                // count being non-zero.
                if (this.objtesterComm.m_StrmSrv.GetAssertionMsgs.Count > 0)
                {
                    // Both lines must first be seen floating, D- and then D+, each at message
                    // index 0. If either check fails, only the VBUS drop check below still runs.
                    if (validateFloat(testObj.TestResultObject, this.objtesterComm.m_StrmSrv.GetAssertionMsgs, Datachannelmsg.DM, 0))
                    {
                        if (validateFloat(testObj.TestResultObject, this.objtesterComm.m_StrmSrv.GetAssertionMsgs, Datachannelmsg.DP, 0))
                        {
                            // The first D+ DrivingHigh message starts the 12 V sequence; without
                            // it the whole test is marked Warning.
                            PDMessage ObjMsg = getQCLegacyMsg(this.objtesterComm.m_StrmSrv.GetAssertionMsgs, Datachannelmsg.DP, ChanelOpermsg.DrivingHigh, 0);
                            if (ObjMsg != null)
                            {
                                // Writes the instance field, not the local, so the class-level
                                // capture start sits 100 ms before D+ is driven.
                                this.dStartCaptime_Sec = ObjMsg.dStartTime - 0.1;
                                // The VBUS measurements run only when this data-line level check
                                // passes; if it fails, this method adds no stage records.
                                bool _bResult = ValidateDatalines(testObj.TestResultObject, ObjMsg, ChanelOpermsg.DrivingHigh, Datachannelmsg.DP);
                                if (_bResult == true)
                                {
                                    // The following D- DrivingHigh message gives the time from
                                    // which the 12 V rise is searched.
                                    PDMessage NxtObjMsg = getQCLegacyMsg(this.objtesterComm.m_StrmSrv.GetAssertionMsgs, Datachannelmsg.DM, ChanelOpermsg.DrivingHigh, 0);
                                    // Record for the 12 V stage. It is added even when the ADC
                                    // data is not available yet, and in that case no result is set
                                    // on it here.
                                    PDTestResult _drdesc = new PDTestResult(testObj.DisplayName + " D- 0.6v", 0);
                                    if (NxtObjMsg != null)
                                    {
                                        // dAvg and dStd receive the out values, but the checks
                                        // below use the value GetAverageValue returns.
                                        double dAvg = 0, dStd = 0;
                                        bool _bDLres = ValidateDatalines(testObj.TestResultObject, NxtObjMsg, ChanelOpermsg.DrivingHigh, Datachannelmsg.DM);
                                        if (_bDLres == true)
                                        {
                                            long clkTk_pk = 0; double t_Vbus12V = 0;
                                            if (FWAppObj.FWHost.RTDataManager.CheckIfADCDataRead(NxtObjMsg.dStartTime + 2)) // check if data is available, sometimes delay perform slow.
                                            {
                                                // Finds the clock tick where VBUS rises (true)
                                                // through 11 V, searching from the D- message, then
                                                // converts that tick to seconds.
                                                clkTk_pk = FWAppObj.FWHost.RTDataManager.GetClockTickForValue((uint)LSADC_Channel.VBUS, NxtObjMsg.dStartTime, 2, 11, true);
                                                t_Vbus12V = FWAppObj.FWHost.RTDataManager.GetTimeForTicks(clkTk_pk);
                                                double t_Vbus12Vavg = FWAppObj.FWHost.RTDataManager.GetAverageValue((uint)LSADC_Channel.VBUS, t_Vbus12V, 0.001, out dAvg, out dStd, true);    //1ms
                                                // The 12 V window here is 10.4 V to 13 V, which is
                                                // lower at both ends than the 10.8 V to 13.2 V used
                                                // by the D- glitch test. For example, 11.95 V
                                                // passes, while 10.2 V fails and is reported in mV.
                                                if (t_Vbus12Vavg < 10.4 || t_Vbus12Vavg > 13)
                                                {
                                                    _drdesc.UpdateTestResult(TestResult.Fail);
                                                    _drdesc.UpdateTestDesc("DUT could not set VBUS voltage to 12V while D- set to 0.6,Measured Vbus Voltage " + ModuleHelper.FormatVolt(t_Vbus12Vavg, Units.mV), -1, false);
                                                }
                                                else
                                                    _drdesc.UpdateTestResult(TestResult.Pass);
                                            }
                                            testObj.TestResultObject.AddTest(_drdesc);
                                            // The D+ DrivingLow and D- DrivingLow messages start
                                            // the second stage, which is recorded as "D- 3.3v".
                                            ObjMsg = getQCLegacyMsg(this.objtesterComm.m_StrmSrv.GetAssertionMsgs, Datachannelmsg.DP, ChanelOpermsg.DrivingLow, 0);
                                            // Unlike _drdesc, this record is also added when a
                                            // message lookup fails, carrying a Warning in that
                                            // case.
                                            PDTestResult _drdesc1 = new PDTestResult(testObj.DisplayName + " D- 3.3v", 0);
                                            if (ObjMsg != null)
                                            {
                                                // If this level check fails, the record is added
                                                // below with no result set on it.
                                                bool _b = ValidateDatalines(testObj.TestResultObject, ObjMsg, ChanelOpermsg.DrivingLow, Datachannelmsg.DP);
                                                if (_b == true)
                                                {
                                                    NxtObjMsg = getQCLegacyMsg(this.objtesterComm.m_StrmSrv.GetAssertionMsgs, Datachannelmsg.DM, ChanelOpermsg.DrivingLow, 0);

                                                    if (NxtObjMsg != null)
                                                    {
                                                        bool _bdl = ValidateDatalines(testObj.TestResultObject, NxtObjMsg, ChanelOpermsg.DrivingLow, Datachannelmsg.DM);
                                                        if (_bdl == true)
                                                        {
                                                            dAvg = 0;
                                                            dStd = 0;
                                                            if (FWAppObj.FWHost.RTDataManager.CheckIfADCDataRead(NxtObjMsg.dStartTime + 2)) // check if data is available, sometimes delay perform slow.
                                                            {
                                                                // Edge threshold for the search: a rise through 18 V
                                                                // when aiming for 20 V, otherwise a fall through
                                                                // 9.9 V, the upper 9 V limit used below.
                                                                var tmrVal = (ModuleHelper.IsUUTsupports20V == true) ? 18 : 9.9;
                                                                // Searches from the D- DrivingLow message with the
                                                                // same 2 argument as the 12 V search; the direction
                                                                // flag follows the 20 V choice.
                                                                clkTk_pk = FWAppObj.FWHost.RTDataManager.GetClockTickForValue((uint)LSADC_Channel.VBUS, NxtObjMsg.dStartTime, 2, tmrVal, ModuleHelper.IsUUTsupports20V == true);
                                                                double t_Vbus13V = FWAppObj.FWHost.RTDataManager.GetTimeForTicks(clkTk_pk);
                                                                // The 1 ms average taken at that edge is the stage's
                                                                // VBUS level.
                                                                double dVbus13Vavg = FWAppObj.FWHost.RTDataManager.GetAverageValue((uint)LSADC_Channel.VBUS, t_Vbus13V, 0.001, out dAvg, out dStd, true);    //1ms
                                                                // Saved for the pulse stage, where the 9 V path
                                                                // subtracts it from a later reading to get the step
                                                                // size.
                                                                dVbus09V33 = dVbus13Vavg;
                                                                if (ModuleHelper.IsUUTsupports20V == true)
                                                                {
                                                                    // The 20 V path checks against the Vbus20V_Min and
                                                                    // Vbus20V_Max class members and reports the measured
                                                                    // value in mV on failure.
                                                                    if (dVbus13Vavg < Vbus20V_Min || dVbus13Vavg > Vbus20V_Max)
                                                                    {
                                                                        _drdesc1.UpdateTestResult(TestResult.Fail);
                                                                        _drdesc1.UpdateTestDesc("DUT could not set VBUS voltage to 20V while D- set to 3.3V, Measured Vbus Voltage " + ModuleHelper.FormatVolt(dVbus13Vavg, Units.mV), -1, false);
                                                                    }
                                                                    else
                                                                        _drdesc1.UpdateTestResult(TestResult.Pass);
                                                                }
                                                                else
                                                                {
                                                                    // The 9 V window is 8.1 V to 9.9 V, whose top equals
                                                                    // the edge threshold above. For example, 9.05 V
                                                                    // passes and 10.0 V fails; unlike the 20 V branch,
                                                                    // the failure text carries no measured value.
                                                                    if (dVbus13Vavg < 8.1 || dVbus13Vavg > 9.9)
                                                                    {
                                                                        _drdesc1.UpdateTestResult(TestResult.Fail);
                                                                        _drdesc1.UpdateTestDesc("DUT could not set VBUS voltage to 9V while D- set to 3.3V", -1, false);
                                                                    }
                                                                    else
                                                                        _drdesc1.UpdateTestResult(TestResult.Pass);
                                                                }
                                                            }
                                                        }
                                                    }
                                                    else
                                                    {
                                                        // Without the D- DrivingLow message the stage cannot
                                                        // be measured, so it is flagged Warning rather than
                                                        // Fail.
                                                        _drdesc1.UpdateTestResult(TestResult.Warning);
                                                        _drdesc1.UpdateTestDesc("could not able to capture messages, verify capture and re-run if required.", -1, false);
                                                    }
                                                }
                                            }
                                            else
                                            {
                                                // Without the D+ DrivingLow message the stage is
                                                // likewise flagged Warning.
                                                _drdesc1.UpdateTestResult(TestResult.Warning);
                                                _drdesc1.UpdateTestDesc("could not able to capture messages, verify capture and re-run if required.", -1, false);
                                            }
                                            testObj.TestResultObject.AddTest(_drdesc1);
                                            //last message validating
                                            ObjMsg = getQCLegacyMsg(this.objtesterComm.m_StrmSrv.GetAssertionMsgs, Datachannelmsg.DP, ChanelOpermsg.GlitchChanelOp, 0);
                                            // Both the glitch message and this detach message must
                                            // be found for the pulse to be measured, though only
                                            // the glitch message's time is used.
                                            PDMessage ObjNxtMsg = getQCLegacyMsg(this.objtesterComm.m_StrmSrv.GetAssertionMsgs, Datachannelmsg.DP, ChanelOpermsg.Glitch_dDPDetach, 0);
                                            PDTestResult _drdesc2 = new PDTestResult(testObj.DisplayName + " D+ Pulse", 0);
                                            // ValidatePulses is given the record and the message
                                            // list; when it returns false, the record is still
                                            // added below with no further result from this method.
                                            if (ValidatePulses(_drdesc2, this.objtesterComm.m_StrmSrv.GetAssertionMsgs, Datachannelmsg.DP))
                                            {
                                                if (ObjMsg != null && ObjNxtMsg != null)
                                                {
                                                    // Sets the local window used by the final capture:
                                                    // from 100 ms before the glitch to 400 ms after it.
                                                    dStartCaptime_Sec = ObjMsg.dStartTime - 0.1;
                                                    dStopCaptime_Sec = dStartCaptime_Sec + 0.5;

                                                    // The pulse width search starts 300 ms before the
                                                    // glitch message. It first finds D+ falling through
                                                    // 2 V, then, from that time, D+ rising back through
                                                    // 2.75 V.
                                                    var tmtk_sec = ObjMsg.dStartTime - 0.3;
                                                    long tmClktk = FWAppObj.FWHost.RTDataManager.GetClockTickForValue((uint)LSADC_Channel.DP, tmtk_sec, 2, 2, false);           //Extracting Dataline for 2V
                                                    double tmCapsec = FWAppObj.FWHost.RTDataManager.GetTimeForTicks(tmClktk);
                                                    tmClktk = FWAppObj.FWHost.RTDataManager.GetClockTickForValue((uint)LSADC_Channel.DP, tmCapsec, 2, 2.75, true);
                                                    double tmDLen = FWAppObj.FWHost.RTDataManager.GetTimeForTicks(tmClktk);
                                                    dAvg = 0;
                                                    dStd = 0;
                                                    // VBUS is averaged over 10 ms windows at 60 ms after
                                                    // the glitch (d3V3, the level check) and at 260 ms
                                                    // after it (dVbus13V, the step check).
                                                    double d3V3 = FWAppObj.FWHost.RTDataManager.GetAverageValue((uint)LSADC_Channel.VBUS, ObjMsg.dStartTime + 0.06, 0.01, out dAvg, out dStd, true);
                                                    dVbus13V = FWAppObj.FWHost.RTDataManager.GetAverageValue((uint)LSADC_Channel.VBUS, ObjMsg.dStartTime + 0.26, 0.01, out dAvg, out dStd, true);
                                                    if (ModuleHelper.IsUUTsupports20V == true)
                                                    {
                                                        // On the 20 V path only the level check runs; the
                                                        // step size is checked only on the 9 V path.
                                                        if (d3V3 < Vbus20V_Min || d3V3 > Vbus20V_Max)
                                                        {
                                                            _drdesc2.UpdateTestResult(TestResult.Fail);
                                                            _drdesc2.UpdateTestDesc("DUT could not set VBUS voltage to 20V while D- set to 3.3V, Measured Vbus Voltage " + ModuleHelper.FormatVolt(d3V3, Units.mV), -1, false);
                                                        }
                                                        else
                                                            _drdesc2.UpdateTestResult(TestResult.Pass);
                                                    }
                                                    else
                                                    {
                                                        // Here the 9 V window is 8.3 V to 10.1 V, 0.2 V
                                                        // higher at both ends than the 8.1 V to 9.9 V window
                                                        // of the second stage.
                                                        if (d3V3 < 8.3 || d3V3 > 10.1)
                                                        {
                                                            _drdesc2.UpdateTestResult(TestResult.Fail);
                                                            _drdesc2.UpdateTestDesc("Vbus was not maintained 9.2v after D+ pulse.", -1, false);
                                                        }
                                                        else
                                                        {
                                                            _drdesc2.UpdateTestResult(TestResult.Pass);
                                                            // Width is the absolute gap between the two D+
                                                            // crossings, shown in µs. For example, a fall at
                                                            // 5.000100 s and a rise at 5.000350 s give 250 µs.
                                                            _drdesc2.UpdateTestDesc("D+ Pulse width from 3.3V to 0.6V is :" + ModuleHelper.FormatTime(Math.Abs(tmDLen - tmCapsec), Units.us) + ".", -1, false);
                                                        }
                                                        // Step size is the later reading minus the
                                                        // second-stage level. For example, 9.21 V − 9.01 V =
                                                        // 0.20 V, shown as 200 mV and inside 0.15 V to 0.25
                                                        // V. If that stage was skipped, dVbus09V33 is 0, so
                                                        // the difference is the whole VBUS level and fails.
                                                        // This update follows the level check on the same
                                                        // record.
                                                        var resDiff = dVbus13V - dVbus09V33;
                                                        if (resDiff < 0.15 || resDiff > 0.25)
                                                        {
                                                            _drdesc2.UpdateTestResult(TestResult.Fail);
                                                            _drdesc2.UpdateTestDesc("Vbus step increment was not in limit : [150mV ~ 250mV]. Measured value is = " + (resDiff * 1000).ToString() + "mV", -1, false);
                                                        }
                                                        else
                                                        {
                                                            _drdesc2.UpdateTestResult(TestResult.Pass);
                                                            _drdesc2.UpdateTestDesc("Vbus step increment was in limit : [150mV ~ 250mV]", -1, false);
                                                        }
                                                    }
                                                }
                                                else
                                                {
                                                    // A missing glitch or detach message leaves the
                                                    // pulse unmeasured, so it is marked Warning.
                                                    _drdesc2.UpdateTestResult(TestResult.Warning);
                                                    _drdesc2.UpdateTestDesc("could not able to capture messages, verify capture and re-run if required.", -1, false);
                                                }
                                            }
                                            testObj.TestResultObject.AddTest(_drdesc2);
                                        }
                                    }
                                    else
                                    {
                                        // With no D- DrivingHigh message the whole test, rather
                                        // than a stage record, is marked Warning, and all later
                                        // stages are skipped.
                                        testObj.TestResultObject.UpdateTestResult(TestResult.Warning);
                                        testObj.TestResultObject.UpdateTestDesc("could not able to capture messages, verify capture and re-run if required.", -1, false);
                                    }
                                }
                            }
                            else
                            {
                                // No D+ DrivingHigh message means the sequence never started, so
                                // the whole test is marked Warning.
                                testObj.TestResultObject.UpdateTestResult(TestResult.Warning);
                                testObj.TestResultObject.UpdateTestDesc("Tester could not set D+ to 0.6V, verify capture and re-run if required.", -1, false);
                            }
                        }
                    }

                    // Runs whenever any assertion message exists, even after earlier failures or
                    // warnings. It covers the span from the first message's start time to the last
                    // message's start time.
                    ValidateVBUSDrop(testObj.TestResultObject, this.objtesterComm.m_StrmSrv.GetAssertionMsgs[0].dStartTime, this.objtesterComm.m_StrmSrv.GetAssertionMsgs[this.objtesterComm.m_StrmSrv.GetAssertionMsgs.Count - 1].dStartTime);
                }
                else
                {
                    testObj.TestResultObject.UpdateTestResult(TestResult.Warning);
                    testObj.TestResultObject.UpdateTestDesc("could not able to capture messages, verify capture and re-run if required.", -1, false);
                }
            }
            catch (Exception ex)
            {
                // An exception ends the checks but falls through to the capture and stop calls
                // below; the error is only logged.
                tempresult = false;
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "QC_Legacy_Factory : QC_LG_TC_23_Upper_Bound_of_Dplus_TglitchModeChange() -> ", ex);
            }
            // Uses the local window, so the image spans the D+ pulse if that branch ran; otherwise
            // the start and stop are both 0.
            wvfmCaptur.Capture_WaveformImg(testObj, false, dStartCaptime_Sec, dStopCaptime_Sec, 8, 10, lstSelectedChans);
            // Called after the image is taken, so the capture happens while the service is still
            // running.
            objtesterComm.Stop_Service(testObj.DisplayName, true, testObj, false);
            // After stopping, sets the field stop time to 400 ms past the result object's
            // dStopAssertionCapTime; the field start time was set at the D+ DrivingHigh message.
            this.dStopCaptime_Sec = testObj.TestResultObject.dStopAssertionCapTime + 0.4;
            objtesterComm.DebugLogging(testObj.DisplayName, false, System.DateTime.Now.ToLongTimeString(), testObj);
            // Always false here; callers read the outcome from testObj.TestResultObject.
            return tempresult;
        }
        #endregion
        #region "QC_LG_TC_24_Upper_Bound_of_Dminus_TglitchModeChange"
        /// <summary>
        /// Checks the D- glitch case. After the 12 V stage it measures the D- pulse width, checks
        /// that VBUS stays near 12 V 100 ms after the glitch, and checks that VBUS falls by 150 mV
        /// to 250 mV across the glitch. Unlike the D+ test, it does not float both lines first and
        /// has no 20 V or 9 V stage. It returns false on every path.
        /// </summary>
        public bool QC_LG_TC_24_Upper_Bound_of_Dminus_TglitchModeChange(TestCaseDetails testObj)
        {
            bool tempresult = false;
            double dStartCaptime_Sec = 0;
            double dStopCaptime_Sec = 0;
            List<LSADC_Channel> lstSelectedChans = new List<LSADC_Channel>() { LSADC_Channel.VBUS, LSADC_Channel.CC1, LSADC_Channel.DP, LSADC_Channel.DM };
            try
            {
                // Same order as the D+ test: start the capture service, then send the QC
                // configuration.
                objtesterComm.Start_Service(ComplianceTestEnum.QC_LG_TC_24.DeclaredName(), lstSelectedChans, false, false, false);
                objTester.QC_Legacy_Test_Configuration(ModuleHelper.getQCTestID(ComplianceTestEnum.QC_LG_TC_24));
                // Waits for a D- DrivingLow message, where the D+ test waits for its detach
                // message.
                WaitforQCMessages(m_DatalineDelay, Datachannelmsg.DM, ChanelOpermsg.DrivingLow,1);
                // dVbus13V33 is VBUS at the glitch message, the baseline for the decrement;
                // dvbus46V is the level 260 ms later.
                double dVbus13V33 = 0;
                double dvbus46V = 0;
                // Zero messages leads to a Warning; a non-zero count is needed for the first and
                // last index reads in ValidateVBUSDrop.
                if (this.objtesterComm.m_StrmSrv.GetAssertionMsgs.Count > 0)
                {
                    if (validateFloat(testObj.TestResultObject, this.objtesterComm.m_StrmSrv.GetAssertionMsgs, Datachannelmsg.DM, 0))
                    {
                        if (validateFloat(testObj.TestResultObject, this.objtesterComm.m_StrmSrv.GetAssertionMsgs, Datachannelmsg.DP, 0))
                        {
                            PDMessage ObjMsg = getQCLegacyMsg(this.objtesterComm.m_StrmSrv.GetAssertionMsgs, Datachannelmsg.DP, ChanelOpermsg.DrivingHigh, 0);
                            if (ObjMsg != null)
                            {
                                this.dStartCaptime_Sec = ObjMsg.dStartTime - 0.1;
                                // The instance-field window runs from 100 ms before D+ is driven
                                // to 900 ms after it, and it feeds the first waveform image at the
                                // end.
                                this.dStopCaptime_Sec = this.dStartCaptime_Sec + 1;
                                bool _bResult = ValidateDatalines(testObj.TestResultObject, ObjMsg, ChanelOpermsg.DrivingHigh, Datachannelmsg.DP);
                                if (_bResult == true)
                                {
                                    PDMessage NxtObjMsg = getQCLegacyMsg(this.objtesterComm.m_StrmSrv.GetAssertionMsgs, Datachannelmsg.DM, ChanelOpermsg.DrivingHigh, 0);
                                    // Added even when the ADC data is not yet readable, in which
                                    // case no result is set on it here.
                                    PDTestResult _drdesc = new PDTestResult(testObj.DisplayName + " D- 0.6v", 0);
                                    if (NxtObjMsg != null)
                                    {
                                        bool _bDLres = ValidateDatalines(testObj.TestResultObject, NxtObjMsg, ChanelOpermsg.DrivingHigh, Datachannelmsg.DM);
                                        if (_bDLres == true)
                                        {
                                            double dAvg = 0, dStd = 0;
                                            long clkTk_pk = 0; double t_Vbus12V = 0;
                                            // Measures only when ADC data up to 2 s past the D-
                                            // message has been read.
                                            if (FWAppObj.FWHost.RTDataManager.CheckIfADCDataRead(NxtObjMsg.dStartTime + 2))
                                            {
                                                // Same 11 V rising-edge search from the D- message
                                                // as in the D+ test.
                                                clkTk_pk = FWAppObj.FWHost.RTDataManager.GetClockTickForValue((uint)LSADC_Channel.VBUS, NxtObjMsg.dStartTime, 2, 11, true);
                                                t_Vbus12V = FWAppObj.FWHost.RTDataManager.GetTimeForTicks(clkTk_pk);
                                                double d12v = FWAppObj.FWHost.RTDataManager.GetAverageValue((uint)LSADC_Channel.VBUS, t_Vbus12V, 0.001, out dAvg, out dStd, true);    //1 ms
                                                // 10.8 V to 13.2 V is 12 V ± 10%. For example, 11.9
                                                // V passes and 10.5 V fails; the failure text
                                                // carries no measured value.
                                                if (d12v < 10.8 || d12v > 13.2)
                                                {
                                                    _drdesc.UpdateTestResult(TestResult.Fail);
                                                    _drdesc.UpdateTestDesc("DUT could not set VBUS voltage to 12V while D- set to 0.6V", -1, false);
                                                }
                                                else
                                                    _drdesc.UpdateTestResult(TestResult.Pass);
                                            }
                                            testObj.TestResultObject.AddTest(_drdesc);

                                            //last message validating
                                            NxtObjMsg = getQCLegacyMsg(this.objtesterComm.m_StrmSrv.GetAssertionMsgs, Datachannelmsg.DM, ChanelOpermsg.GlitchChanelOp, 0);
                                            // Reuses NxtObjMsg for the D- glitch message,
                                            // replacing the D- DrivingHigh message. When it is
                                            // present, the 1 ms VBUS average at its start time
                                            // becomes the decrement baseline.
                                            if (NxtObjMsg != null)
                                                dVbus13V33 = FWAppObj.FWHost.RTDataManager.GetAverageValue((uint)LSADC_Channel.VBUS, NxtObjMsg.dStartTime, 0.001, out dAvg, out dStd, true);     //1 ms
                                            PDTestResult _drdesc2 = new PDTestResult(testObj.DisplayName + " D- Pulse", 0);

                                            // ValidatePulses checks D- pulses and writes into
                                            // _drdesc2; on false the record is still added with no
                                            // further result from this method.
                                            if (ValidatePulses(_drdesc2, this.objtesterComm.m_StrmSrv.GetAssertionMsgs, Datachannelmsg.DM))
                                            {
                                                if (NxtObjMsg != null)
                                                {
                                                    // Local window for the second waveform image: from
                                                    // 100 ms before the glitch to 400 ms after it.
                                                    dStartCaptime_Sec = NxtObjMsg.dStartTime - 0.1;
                                                    dStopCaptime_Sec = dStartCaptime_Sec + 0.5;
                                                    var tmtk_sec = NxtObjMsg.dStartTime - 0.3;
                                                    // The search order is reversed from the D+ test.
                                                    // From 300 ms before the glitch it finds D- rising
                                                    // through 2.75 V, then, from there, D- falling
                                                    // through 2 V.
                                                    long tmClktk = FWAppObj.FWHost.RTDataManager.GetClockTickForValue((uint)LSADC_Channel.DM, tmtk_sec, 2, 2.75, true);
                                                    double tmCapsec = FWAppObj.FWHost.RTDataManager.GetTimeForTicks(tmClktk);
                                                    tmClktk = FWAppObj.FWHost.RTDataManager.GetClockTickForValue((uint)LSADC_Channel.DM, tmCapsec, 2, 2, false);           //Extracting Dataline for 2V
                                                    double tmDLen = FWAppObj.FWHost.RTDataManager.GetTimeForTicks(tmClktk);
                                                    double idavg = 0, idstd = 0;
                                                    // d10ms is the 10 ms average starting 100 ms after
                                                    // the glitch and must stay within 10.8 V to 13.2 V;
                                                    // dvbus46V is the 10 ms average starting at 260 ms.
                                                    double d10ms = FWAppObj.FWHost.RTDataManager.GetAverageValue((uint)LSADC_Channel.VBUS, NxtObjMsg.dStartTime + 0.1, 0.01, out idavg, out idstd, true);
                                                    dvbus46V = FWAppObj.FWHost.RTDataManager.GetAverageValue((uint)LSADC_Channel.VBUS, NxtObjMsg.dStartTime + 0.26, 0.01, out idavg, out idstd, true);
                                                    if (d10ms < 10.8 || d10ms > 13.2)
                                                    {
                                                        _drdesc2.UpdateTestResult(TestResult.Fail);
                                                        _drdesc2.UpdateTestDesc("Vbus was not maintained 11.8v after D- pulse.", -1, false);
                                                    }
                                                    else
                                                    {
                                                        _drdesc2.UpdateTestResult(TestResult.Pass);
                                                        // Width is the absolute gap between the two D-
                                                        // crossings, converted to µs.
                                                        _drdesc2.UpdateTestDesc("D- Pulse width from 0.6V to 3.3V is :" + ModuleHelper.FormatTime(Math.Abs(tmDLen - tmCapsec), Units.us) + ".", -1, false);
                                                    }
                                                    // Decrement is the baseline minus the later reading.
                                                    // For example, 12.02 V − 11.82 V = 0.20 V passes,
                                                    // while 12.02 V − 11.92 V = 0.10 V fails and is
                                                    // reported as 100 mV. This branch needs the glitch
                                                    // message, so the baseline is always the glitch-time
                                                    // average here.
                                                    var resDiff = dVbus13V33 - dvbus46V;
                                                    if (resDiff < 0.15 || resDiff > 0.25)
                                                    {
                                                        _drdesc2.UpdateTestResult(TestResult.Fail);
                                                        _drdesc2.UpdateTestDesc("Vbus step decrement was not in limit : [150mV ~ 250mV]. Measured value = " + (resDiff * 1000).ToString() + "mV", -1, false);
                                                    }
                                                    else
                                                    {
                                                        _drdesc2.UpdateTestResult(TestResult.Pass);
                                                        _drdesc2.UpdateTestDesc("Vbus was step decrement was in limit : [150mV ~ 250mV]", -1, false);
                                                    }
                                                }
                                                else
                                                {
                                                    // The glitch message is missing, so the pulse stage
                                                    // is marked Warning.
                                                    _drdesc2.UpdateTestResult(TestResult.Warning);
                                                    _drdesc2.UpdateTestDesc("could not able to capture messages, verify capture and re-run if required.", -1, false);
                                                }
                                            }

                                            testObj.TestResultObject.AddTest(_drdesc2);
                                        }
                                    }
                                    else
                                    {
                                        // No D- DrivingHigh message: the whole test is marked
                                        // Warning and the pulse stage is skipped.
                                        testObj.TestResultObject.UpdateTestResult(TestResult.Warning);
                                        testObj.TestResultObject.UpdateTestDesc("could not able to capture messages, verify capture and re-run if required.", -1, false);
                                    }
                                }
                            }
                            else
                            {
                                // No D+ DrivingHigh message: the whole test is marked Warning.
                                testObj.TestResultObject.UpdateTestResult(TestResult.Warning);
                                testObj.TestResultObject.UpdateTestDesc("Tester could not able to set D+ to 0.6v, Verify Capture and re-run if required.", -1, false);
                            }
                        }
                    }
                    // Checks for a VBUS drop over the span from the first to the last assertion
                    // message, whatever the earlier stage results were.
                    ValidateVBUSDrop(testObj.TestResultObject, this.objtesterComm.m_StrmSrv.GetAssertionMsgs[0].dStartTime, this.objtesterComm.m_StrmSrv.GetAssertionMsgs[this.objtesterComm.m_StrmSrv.GetAssertionMsgs.Count - 1].dStartTime);
                }
                else
                {
                    testObj.TestResultObject.UpdateTestResult(TestResult.Warning);
                    testObj.TestResultObject.UpdateTestDesc("could not able to capture messages, verify capture and re-run if required.", -1, false);
                }
            }
            catch (Exception ex)
            {
                // Logs the error and falls through to the captures and Stop_Service below.
                tempresult = false;
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "QC_Legacy_Factory : QC_LG_TC_24_Upper_Bound_of_Dminus_TglitchModeChange() -> ", ex);
            }
            // First image uses the instance-field window set at the D+ DrivingHigh message. If
            // that message was never found, the fields keep whatever values this object already
            // held.
            wvfmCaptur.Capture_WaveformImg(testObj, false, this.dStartCaptime_Sec, this.dStopCaptime_Sec, 3, 15, lstSelectedChans);
            // Second image uses the local window around the D- glitch, which is 0 to 0 if the
            // pulse branch did not run.
            wvfmCaptur.Capture_WaveformImg(testObj, false, dStartCaptime_Sec, dStopCaptime_Sec, 10, 13, lstSelectedChans);    // Vbus specific waveform for "QC2_Dm_Glitch"
            // Stops the service only after both images are captured.
            objtesterComm.Stop_Service(testObj.DisplayName, true, testObj, false);
            objtesterComm.DebugLogging(testObj.DisplayName, false, System.DateTime.Now.ToLongTimeString(), testObj);
            return tempresult;
        }
        #endregion

    }
}
