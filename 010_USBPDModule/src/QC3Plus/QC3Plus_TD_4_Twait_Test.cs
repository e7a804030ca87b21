/*
 * Grades a recorded QC3+ session against a fixed sequence of steps and timing checks, ending with
 * how long the device takes to bring VBus to about 6V (Twait). Configure loads the tester settings
 * for this test case, and Validate then reads the decoded assertion messages captured during the
 * run. Validate finds each expected D+/D- action in turn, measures VBus at offsets from its start
 * or stop time, and adds one PDTestResult per step to ObjTestCaseDetails.TestResultObject. The
 * steps are nested, so the first missing action marks that step Incomplete, and every step after
 * it is left out of the report.
 */
using System;
using System.Collections.Generic;
using AppFrameWork;
using SelvaDex;
using TestCaseHelper;

namespace USB_PDModule.QC3Plus
{
   

    /// <summary>
    /// Test case that reads the captured QC3+ signals and checks the device's Twait timing and
    /// voltage steps against fixed limits.
    /// </summary>
    class QC3Plus_TD_4_Twait_Test : TestCase
    {
        #region Class members

        /// <summary>
        /// Supplies objQC3Helper, which does the edge analysis, the time formatting and the pulse
        /// time offset used in Validate.
        /// </summary>
        private QC3Plus_Factory objQC3Plus = null;
        /// <summary>
        /// Finds the legacy QC D+/D- actions in the assertion message list by data channel and
        /// operation.
        /// </summary>
        private QC_Legacy_Factory ObjQcLegacy = null;
        /// <summary>
        /// Stays at None and is handed to the legacy factory when the constructor runs.
        /// </summary>
        private USBPDDeviceType usbdevice = USBPDDeviceType.None;
        #endregion
        #region Constructor
        public QC3Plus_TD_4_Twait_Test(TestCaseDetails objTestCaseDetails, PD_TesterCommCfg objCommonConfi) 
            : base(objTestCaseDetails, objCommonConfi)
        {
            // Both factories are built here from the shared tester configuration, so they are
            // ready before Configure or Validate is called.
            objQC3Plus = new QC3Plus_Factory(ObjCommonConfi);
            ObjQcLegacy = new QC_Legacy_Factory(usbdevice,objCommonConfi);
        }

        #endregion

        #region Class Methods

        /// <summary>
        /// Setup the tester and configure the tester ready for execution
        /// 
        /// </summary>
        public override bool Configure()
        {
            // Never set to false, so Configure reports success even when the tester configuration
            // throws.
            bool bResult = true;
            // The settings index is this test's enum value minus START_QC3Plus. For example, the
            // enum member right after START_QC3Plus gives index 1.
            try
            {
                //Get the corresponding test setting sfrom the configruation xml file
                ObjCommonConfi.objTester.QC3_Plus_Test_Configuration((int)ObjTestCaseDetails.TestCaseEnum - (int)ComplianceTestEnum.START_QC3Plus);
            }
            catch (Exception ex)
            {
                // The exception is only logged here and is not passed on to the caller.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "Configure-->>" + ex);
            }

            // The framework calls Configure and then Validate, which depends on the tester having
            // been set up here.
            return bResult;
        }



        /// <summary>
        /// Function to execute the test
        /// </summary>
        /// <returns></returns>
        public override PDTestResult Validate()
        {
            // Any exception is logged in the catch below. Results already added stay in
            // TestResultObject, and that object is still returned.
            try
            {
                //Get the decoded messages that was being as an assertion
                List<PDMessage> rcvdMsg = ObjCommonConfi.m_StrmSrv.GetAssertionMsgs;
                // All thirteen step results are created up front. Each one is added to the report
                // only once its branch below is reached.
                PDTestResult TDTestResult1 = new PDTestResult("Step1 - Float D+ and Float D-", "");
                PDTestResult TDTestResult2 = new PDTestResult("Step2 - Check the Vbus is 5V", "");
                PDTestResult TDTestResult3 = new PDTestResult("Step3 ", "");
                PDTestResult TDTestResult4 = new PDTestResult("Step4 ", "");
                PDTestResult TDTestResult5 = new PDTestResult("Step5 - Measure the Vbus Value", "");
                PDTestResult TDTestResult6 = new PDTestResult("Step6 - QC3 Authentication - D+ Pulse Train", "");
                PDTestResult TDTestResult7 = new PDTestResult("Step7 - Check the Vbus Range", "");
                PDTestResult TDTestResult8 = new PDTestResult("Step8 ", "");
                PDTestResult TDTestResult9 = new PDTestResult("Step9 - QC3 Authentication - D- Pulse Train", "");
                PDTestResult TDTestResult10 = new PDTestResult("Step10 - Check the Vbus Range", "");
                PDTestResult TDTestResult11 = new PDTestResult("Step11", "");
                PDTestResult TDTestResult12 = new PDTestResult("Step12 - Check the Vbus is within 5.7V ~ 6.3V", "");
                PDTestResult TDTestResult13 = new PDTestResult("Step13 & 14 - Check voltage reaches 6V within 50ms ~ 100ms[Twait]", "");
                // With no assertion messages, nothing can be located, so the whole test is marked
                // Incomplete further down.
                if (rcvdMsg.Count > 0)
                {
                    // The two edge analyses of the D+ and D- pulse trains both use this one
                    // falling-edge definition.
                    Edge edge = new Edge(1.5, 0.1, EdgeType.Falling);
                    // The first lookup finds both lines floated. Later steps measure from the stop
                    // time of the D- float.
                    PDMessage InitialFloatDP = ObjQcLegacy.getQCLegacyMsg(ObjCommonConfi.m_StrmSrv.GetAssertionMsgs, Datachannelmsg.DP, ChanelOpermsg.Float, 0, 0);
                    PDMessage InitialFloatDM = ObjQcLegacy.getQCLegacyMsg(ObjCommonConfi.m_StrmSrv.GetAssertionMsgs, Datachannelmsg.DM, ChanelOpermsg.Float, 0, 0);
                    // Step 1 passes only when both float actions are present.
                    if (InitialFloatDP != null && InitialFloatDM != null)
                    {
                        TDTestResult1.UpdateTestResult(TestResult.Passed);
                        TDTestResult1.MapPacketDetails(InitialFloatDP, null, null, false, "");
                        ObjTestCaseDetails.TestResultObject.AddTest(TDTestResult1);
                        double VbusBaseValue = PDSpecLimits.vSafe5V_Min;
                        double VbusMaxValue = PDSpecLimits.vSafe5V_Max;
                        // Averages VBus over a 10 Part_Of_Sec window that starts when the D- float
                        // stops.
                        double dValue = FWAppObj.FWHost.RTDataManager.GetAverageValue((int)PDChannel.VBus, InitialFloatDM.dStopTime, 10 * QC3Plus_Constants.Part_Of_Sec);
                        // The range check includes both ends and uses the vSafe5V spec limits.
                        if (dValue >= VbusBaseValue && dValue <= VbusMaxValue)
                            TDTestResult2.UpdateTestResult(TestResult.Passed);
                        else
                            TDTestResult2.UpdateTestResult(TestResult.Failed);
                        TDTestResult2.UpdateTestDesc(string.Format("Measured Vbus Voltage value: {0}V at time: {1}s. Expected range({2}~{3})V",
                                                        Math.Round(dValue, 3), objQC3Plus.objQC3Helper.GetValueFormat(InitialFloatDM.dStopTime, 6), VbusBaseValue, VbusMaxValue));
                        // Step 2 is tied to a point in time, not to a packet, so the report can
                        // place the measurement.
                        TDTestResult2.MapPacketDetails(InitialFloatDM.dStopTime);
                        ObjTestCaseDetails.TestResultObject.AddTest(TDTestResult2);
                        // This action on D+ has to exist before any later step is checked.
                        PDMessage _3P3VDP = ObjQcLegacy.getQCLegacyMsg(ObjCommonConfi.m_StrmSrv.GetAssertionMsgs, Datachannelmsg.DP, ChanelOpermsg.Vapply03V, 0, 0);
                        if (_3P3VDP != null)
                        {
                            TDTestResult3.UpdateTestResult(TestResult.Passed);
                            TDTestResult3.MapPacketDetails(_3P3VDP, null, null, false, "");
                            ObjTestCaseDetails.TestResultObject.AddTest(TDTestResult3);
                            // Looks for the D- operation Vapply13V. If it is found, the device is
                            // then measured at its resting level.
                            PDMessage _3P3VDM = ObjQcLegacy.getQCLegacyMsg(ObjCommonConfi.m_StrmSrv.GetAssertionMsgs, Datachannelmsg.DM, ChanelOpermsg.Vapply13V, 0, 0);
                            if (_3P3VDM != null)
                            {
                                TDTestResult4.UpdateTestResult(TestResult.Passed);
                                TDTestResult4.MapPacketDetails(_3P3VDM, null, null, false, "");
                                ObjTestCaseDetails.TestResultObject.AddTest(TDTestResult4);
                                // Vbus_S5 is averaged over 10 Part_Of_Sec, starting 10 Part_Of_Sec
                                // after the D- action stops. Step 10 later uses it as the
                                // baseline.
                                double Vbus_S5 = FWAppObj.FWHost.RTDataManager.GetAverageValue((int)PDChannel.VBus, _3P3VDM.dStopTime + 10 * QC3Plus_Constants.Part_Of_Sec, 10 * QC3Plus_Constants.Part_Of_Sec);
                                // Step 5 always passes because it only records the measured value.
                                TDTestResult5.UpdateTestResult(TestResult.Passed);
                                TDTestResult5.UpdateTestDesc(string.Format("Measured Vbus Voltage value: {0}V ", Math.Round(Vbus_S5, 3)) +
                                    string.Format("at time: {0}s", objQC3Plus.objQC3Helper.GetValueFormat((_3P3VDM.dStopTime + 10 * QC3Plus_Constants.Part_Of_Sec), 6)));
                                TDTestResult5.MapPacketDetails(_3P3VDM.dStopTime + 10 * QC3Plus_Constants.Part_Of_Sec);
                                ObjTestCaseDetails.TestResultObject.AddTest(TDTestResult5);
                                // Both lookups are on D+. The Vapply0_6V start and the HVModeEntry
                                // stop mark out the D+ pulse train.
                                PDMessage _600MVDP = ObjQcLegacy.getQCLegacyMsg(ObjCommonConfi.m_StrmSrv.GetAssertionMsgs, Datachannelmsg.DP, ChanelOpermsg.Vapply0_6V, 0, 0);
                                PDMessage _600MVDM = ObjQcLegacy.getQCLegacyMsg(ObjCommonConfi.m_StrmSrv.GetAssertionMsgs, Datachannelmsg.DP, ChanelOpermsg.HVModeEntry, 0, 0);
                                // Both D+ actions must be present, or the pulse train cannot be
                                // framed and step 6 is reported Incomplete.
                                if (_600MVDP != null && _600MVDM != null)
                                {
                                    double initialPulseSTARTTime = _600MVDP.dStartTime;
                                    double initialPulseENDTime = _600MVDM.dStopTime;
                                    double initialpulseTime = initialPulseENDTime - initialPulseSTARTTime;
                                    bool bShowAllEdgePoints;
                                    double avg;
                                    // The edge search on LS ADC config 6 starts 0.1 before the
                                    // first D+ action, so an edge right at its start is still
                                    // caught. It writes its findings into step 6, and the two out
                                    // values are not used later.
                                    objQC3Plus.objQC3Helper.GetEdgeList(TDTestResult6, LSADC_Channel.LS_ADC_Config6, initialPulseSTARTTime - 0.1,
                                        initialPulseENDTime, edge, 0.0025, 0.0025,
                                        16, out bShowAllEdgePoints, out avg);
                                    ObjTestCaseDetails.TestResultObject.AddTest(TDTestResult6);
                                    // After the D+ pulse train, VBus must lie between 7.4V and 9V,
                                    // inclusive.
                                    double dFlowerLimitofVbus = 7.4;
                                    double dmaxLimitofVbus = 9;
                                    // The window starts at the D+ HVModeEntry stop plus the
                                    // helper's timeOffsetForPulse and lasts 50 Part_Of_Sec.
                                    double average_Value_VbusINdp = FWAppObj.FWHost.RTDataManager.GetAverageValue((int)PDChannel.VBus,
                                        _600MVDM.dStopTime + objQC3Plus.objQC3Helper.timeOffsetForPulse, 50 * QC3Plus_Constants.Part_Of_Sec);
                                    if (average_Value_VbusINdp >= dFlowerLimitofVbus && average_Value_VbusINdp <= dmaxLimitofVbus)
                                        TDTestResult7.UpdateTestResult(TestResult.Passed);
                                    else
                                        TDTestResult7.UpdateTestResult(TestResult.Failed);
                                    TDTestResult7.UpdateTestDesc(string.Format("Measured Vbus Voltage value: {0}V", Math.Round(average_Value_VbusINdp, 3)) +
                                        string.Format(" at time: {0} s.", objQC3Plus.objQC3Helper.GetValueFormat((_600MVDM.dStopTime + objQC3Plus.objQC3Helper.timeOffsetForPulse), 6))+
                                        string.Format(" Expected range({0}~{1})V", dFlowerLimitofVbus, dmaxLimitofVbus));
                                   
                                    // The report marker is placed 20 Part_Of_Sec after the D+
                                    // train ends, and this is separate from the offset used for
                                    // the measurement.
                                    TDTestResult7.MapPacketDetails(_600MVDM.dStopTime + 20 * QC3Plus_Constants.Part_Of_Sec);
                                    ObjTestCaseDetails.TestResultObject.AddTest(TDTestResult7);
                                    // Both lookups are on D-. Despite the names, they mark out the
                                    // D- pulse train in the same way the D+ pair did.
                                    PDMessage _3P3VModeEntryDP = ObjQcLegacy.getQCLegacyMsg(ObjCommonConfi.m_StrmSrv.GetAssertionMsgs, Datachannelmsg.DM, ChanelOpermsg.Vapply0_6V, 0, 0);
                                    PDMessage _3P3VModeEntryDM = ObjQcLegacy.getQCLegacyMsg(ObjCommonConfi.m_StrmSrv.GetAssertionMsgs, Datachannelmsg.DM, ChanelOpermsg.HVModeEntry, 0, 0);
                                    // Without the D- start action, steps 8 and later cannot be
                                    // timed, and step 9 is reported Incomplete.
                                    if (_3P3VModeEntryDP != null)
                                    {
                                        TDTestResult8.MapPacketDetails(_600MVDM.dStopTime, _3P3VModeEntryDP.dStartTime);
                                        // Measures the gap from the end of the D+ train to the
                                        // start of the D- train, in seconds.
                                        double _DMAndDPTimeDiffsent = Math.Abs(_600MVDM.dStopTime - _3P3VModeEntryDP.dStartTime);
                                        // The gap must lie within 0.095 to 0.097, inclusive. For
                                        // example, 0.096 passes, while 0.094 or 0.098 marks step 8
                                        // Incomplete. An out-of-range gap is put down to the
                                        // tester, not the device.
                                        if (_DMAndDPTimeDiffsent < 0.095 || _DMAndDPTimeDiffsent > 0.097)
                                        {
                                            TDTestResult8.UpdateTestDesc("Tester failed to waitFor 100ms");  
                                            TDTestResult8.UpdateTestResult(TestResult.Incomplete);
                                        }
                                        else
                                        {
                                            TDTestResult8.UpdateTestResult(TestResult.Passed);
                                        }                                        
                                        ObjTestCaseDetails.TestResultObject.AddTest(TDTestResult8);
                                        // The D- HVModeEntry stop closes the D- train. It is also
                                        // the reference for step 10 and for the Twait start.
                                        if (_3P3VModeEntryDM != null)
                                        {
                                            double _3P3VModeEntrySTARTTime = _3P3VModeEntryDP.dStartTime;
                                            double _3P3VModeEntryENDTime = _3P3VModeEntryDM.dStopTime;
                                            double _3P3VModeEntryPulseTime = _3P3VModeEntryDM.dStopTime - _3P3VModeEntryDP.dStartTime;
                                            bool bEdgePoints;
                                            double VmDErrors;
                                            // Same edge search as step 6, but on LS ADC config 7
                                            // over the D- train. Its results go into step 9.
                                            objQC3Plus.objQC3Helper.GetEdgeList(TDTestResult9, LSADC_Channel.LS_ADC_Config7, _3P3VModeEntrySTARTTime - 0.1,
                                                _3P3VModeEntryENDTime, edge, 0.0025, 0.0025,
                                                16, out bEdgePoints, out VmDErrors);

                                            ObjTestCaseDetails.TestResultObject.AddTest(TDTestResult9);
                                            // Step 9 marks the D- train from its start to 20
                                            // Part_Of_Sec after it ends.
                                            TDTestResult9.MapPacketDetails(_3P3VModeEntryDP.dStartTime, _3P3VModeEntryDM.dStopTime + 20 * QC3Plus_Constants.Part_Of_Sec);
                                            // Averages VBus over 10 Part_Of_Sec, starting 45
                                            // Part_Of_Sec after the D- train ends.
                                            double _3P3VModeEntryAverage = FWAppObj.FWHost.RTDataManager.GetAverageValue((int)PDChannel.VBus,
                                                (_3P3VModeEntryDM.dStopTime +QC3Plus_Constants.Part_Of_Sec * 45), 10 * QC3Plus_Constants.Part_Of_Sec);
                                            // The allowed band is the step 5 baseline plus or
                                            // minus 0.1V. For example, if Vbus_S5 is 5.05, the
                                            // average must fall between 4.95 and 5.15.
                                            double minValue = Vbus_S5 - 0.1;
                                            double maxValue = Vbus_S5 + 0.1;
                                            //Comparing the Vbus average calued with Pre Vbus Value and after 3.3 V Vbus value
                                            if (_3P3VModeEntryAverage >= minValue && _3P3VModeEntryAverage <= maxValue)
                                                TDTestResult10.UpdateTestResult(TestResult.Passed);
                                            else
                                                TDTestResult10.UpdateTestResult(TestResult.Failed);
                                            // The time printed here is the raw value, not passed
                                            // through GetValueFormat like the other steps.
                                            TDTestResult10.UpdateTestDesc(string.Format("Measured Vbus Voltage value: {0}V ", Math.Round(_3P3VModeEntryAverage, 3)) +
                                                string.Format("at time: {0}s. Expected range({1}~{2})V", 
                                                    (_3P3VModeEntryDM.dStopTime + QC3Plus_Constants.Part_Of_Sec * 45), 
                                                    Math.Round(minValue,3),Math.Round(maxValue,3)));
                                            ObjTestCaseDetails.TestResultObject.AddTest(TDTestResult10);
                                            // Step 11 is marked passed without any measurement.
                                            TDTestResult11.UpdateTestResult(TestResult.Passed);//Logical Check status
                                            // The Twait clock starts 5 Part_Of_Sec after the D-
                                            // train ends.
                                            double twaitSTime = _3P3VModeEntryDM.dStopTime +
                                                QC3Plus_Constants.Part_Of_Sec * 5;
                                            // Asks for the clock tick at which VBus reaches 5.7,
                                            // searching from twaitSTime with the 0.2 argument. A
                                            // result of 0 or less means no such point was found.
                                            long FirstClockticksTime = FWAppObj.FWHost.RTDataManager.GetClockTickForValue((int)PDChannel.VBus, twaitSTime, 0.2, 5.7);
                                            if (FirstClockticksTime > 0)
                                            {
                                                // Converts the tick back to seconds so that it can
                                                // be subtracted from twaitSTime.
                                                double time2 = FWAppObj.FWHost.RTDataManager.GetTimeForTicks(FirstClockticksTime);
                                                double timetaken = time2 - twaitSTime;

                                                // Both bounds are strict. With timetaken counted in
                                                // Part_Of_Sec units, 70 passes, while exactly 50 or
                                                // exactly 100 fails.
                                                if ((timetaken) > QC3Plus_Constants.Part_Of_Sec * 50 &&
                                                    ((timetaken) < (QC3Plus_Constants.Part_Of_Sec * 100)))
                                                {
                                                    TDTestResult13.UpdateTestResult(TestResult.Passed);
                                                    // The steady-level check averages VBus over 50
                                                    // Part_Of_Sec, starting at the moment 5.7 was
                                                    // reached.
                                                    double Calculated_Value = FWAppObj.FWHost.RTDataManager.GetAverageValue((int)PDChannel.VBus,
                                                        time2, (QC3Plus_Constants.Part_Of_Sec) * 50);
                                                    // The steady level must lie between 5.7V and 6.3V,
                                                    // inclusive.
                                                    if (Calculated_Value >= 5.7 && Calculated_Value <= 6.3)
                                                    {
                                                        TDTestResult12.UpdateTestResult(TestResult.Passed);
                                                        // Both branches place step 12 at 100 Part_Of_Sec
                                                        // after the D- train starts, not at time2.
                                                        TDTestResult12.MapPacketDetails(_3P3VModeEntryDP.dStartTime + QC3Plus_Constants.Part_Of_Sec * 100);
                                                    }
                                                    else
                                                    {
                                                        TDTestResult12.UpdateTestResult(TestResult.Failed);
                                                        TDTestResult12.MapPacketDetails(_3P3VModeEntryDP.dStartTime + QC3Plus_Constants.Part_Of_Sec * 100);
                                                    }
                                                    TDTestResult12.UpdateTestDesc(string.Format("Measured Vbus voltage value is : {0}V ",
                                                        Math.Round(Calculated_Value,4)) + string.Format("at time : {0}s. Expected range [5.7V ~ 6.3V]", 
                                                        objQC3Plus.objQC3Helper.GetValueFormat(time2, 6)));
                                                    // Step 12 is added to the report only when the Twait
                                                    // timing passes, so a timing failure leaves it out.
                                                    ObjTestCaseDetails.TestResultObject.AddTest(TDTestResult12);
                                                }
                                                else
                                                {
                                                    TDTestResult13.UpdateTestResult(TestResult.Failed);
                                                }
                                                // The step 13 description is written for both pass
                                                // and fail, and it shows the measured interval and
                                                // its two end times.
                                                TDTestResult13.UpdateTestDesc(string.Format("Twait : {0} s,",
                                                    objQC3Plus.objQC3Helper.GetValueFormat(timetaken, 6)) +
                                                    string.Format(" Measured from {0}s to {1}s",
                                                    objQC3Plus.objQC3Helper.GetValueFormat(twaitSTime, 6),
                                                    objQC3Plus.objQC3Helper.GetValueFormat(time2, 6)));
                                                // Step 13 is added after step 12, so the report
                                                // keeps the order of the checks even though their
                                                // numbers are out of order.
                                                ObjTestCaseDetails.TestResultObject.AddTest(TDTestResult13);
                                            }
                                            else
                                            {
                                                // If 5.7 is never reached, Twait cannot be measured,
                                                // and step 13 fails with no time recorded.
                                                TDTestResult13.UpdateTestResult(TestResult.Failed);
                                                TDTestResult13.UpdateTestDesc("DUT didn't increase vbus voltage to 6V range");
                                                ObjTestCaseDetails.TestResultObject.AddTest(TDTestResult13);
                                            }
                                        }
                                        else
                                        {
                                            // Reached when the D- train has no HVModeEntry stop,
                                            // so steps 10 to 13 are not reported.
                                            TDTestResult9.UpdateTestDesc("Tester failed to perform the QC3 Authentication, Check the D+ transtion");
                                            TDTestResult9.UpdateTestResult(TestResult.Incomplete);
                                            ObjTestCaseDetails.TestResultObject.AddTest(TDTestResult9);
                                        }
                                    }
                                    else
                                    {
                                        // Reached when the D- train has no start action, so steps
                                        // 8 to 13 are not reported.
                                        TDTestResult9.UpdateTestDesc("Tester failed to perform the QC3 Authentication, Check the D+ transtion");
                                        TDTestResult9.UpdateTestResult(TestResult.Incomplete);
                                        ObjTestCaseDetails.TestResultObject.AddTest(TDTestResult9);
                                    }
                                }
                                else
                                {
                                    // Reached when either D+ pulse train action is missing, which
                                    // ends the sequence at step 6.
                                    TDTestResult6.UpdateTestResult(TestResult.Incomplete);
                                    TDTestResult6.UpdateTestDesc("Tester failed to perform the QC3 Authentication, Check the D+ transtion");
                                    ObjTestCaseDetails.TestResultObject.AddTest(TDTestResult6);
                                }
                            }
                            else
                            {
                                // Stops the sequence at step 4, so none of the measurements after
                                // the D- action are reported.
                                TDTestResult4.UpdateTestDesc("Tester failed to apply 3.3V in D-");
                                TDTestResult4.UpdateTestResult(TestResult.Incomplete);
                                ObjTestCaseDetails.TestResultObject.AddTest(TDTestResult4);
                            }

                        }
                        else
                        {
                            // The description names 0.6V, but the lookup that failed was for the
                            // Vapply03V operation on D+.
                            TDTestResult3.UpdateTestDesc("Tester failed to apply 0.6V in D+");
                            TDTestResult3.UpdateTestResult(TestResult.Incomplete);
                            ObjTestCaseDetails.TestResultObject.AddTest(TDTestResult3);
                        }
                    }
                    else
                    {
                        // Without both float actions there is no time reference at all, so only
                        // step 1 is reported.
                        TDTestResult1.UpdateTestDesc("Tester failed to float D+ and D-");
                        TDTestResult1.UpdateTestResult(TestResult.Incomplete);
                        ObjTestCaseDetails.TestResultObject.AddTest(TDTestResult1);
                    }
                }
                else
                {//failed from captuing signal, need to check from the initial steps
                    // Here the overall result is updated directly, because no single step can be
                    // blamed.
                    ObjTestCaseDetails.TestResultObject.UpdateTestResult(TestResult.Incomplete);
                    ObjTestCaseDetails.TestResultObject.UpdateTestDesc("Verify the signal capture and confirm the failure");
                }
            }
            catch (Exception ex)
            {
                // Anything thrown partway through, such as a null returned by a helper, is logged,
                // and the report keeps only the steps added so far.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "Validate-->>" + ex);
            }
            // The same object is returned on every path, and it holds whatever steps were added
            // before Validate finished or threw.
            return (ObjTestCaseDetails.TestResultObject);
        }

        #endregion
    }
}
