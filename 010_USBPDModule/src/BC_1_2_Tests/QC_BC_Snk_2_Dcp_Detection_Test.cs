using System;
using SelvaDex;

namespace USB_PDModule.BC_1_2_Tests {
    internal class QC_BC_Snk_2_Dcp_Detection_Test : BC_1_2_Tests {

        /// -------------------------------------------------------------------------------------------
        /// <summary>
        /// Initializes a new instance of the <see cref="QC_BC_Snk_2_Dcp_Detection_Test"/> class.
        /// </summary>
        /// <param name="objTestCaseDetails">The obj test case details.</param>
        /// <param name="objCommonConfi">The obj common confi.</param>
        /// -------------------------------------------------------------------------------------------
        public QC_BC_Snk_2_Dcp_Detection_Test(TestCaseHelper.TestCaseDetails objTestCaseDetails, PD_TesterCommCfg objCommonConfi, BC_1_2_Helper objBC_1_2_Helper)
            : base(objTestCaseDetails, objCommonConfi, objBC_1_2_Helper) {
            objBC_1_2_Helper = new BC_1_2_Helper(objCommonConfi);
        }

        /// -------------------------------------------------------------------------------------------
        /// <summary>
        /// Configures this instance.
        /// </summary>
        /// <returns></returns>
        /// -------------------------------------------------------------------------------------------
        public override bool Configure() {
            bool result = true;
            try {
                // Exceptions from base configuration are only logged, and Configure still reports
                // true because result is never changed.
                base.Configure();

            } catch (Exception ex) {
                BC_1_2_Helper.LogExceptionIntoDebugLogger(ex);
            }
            return result;
        }

        /// -------------------------------------------------------------------------------------------
        /// <summary>
        /// Validates this instance.
        /// </summary>
        /// <returns></returns>
        /// -------------------------------------------------------------------------------------------
        public override TestCaseHelper.PDTestResult Validate() {
            try {
                // The Validate steps chain through localIndex: each event lookup starts from the
                // index of the last event found. When a lookup fails, the index stays where it
                // was, so later searches begin from the earlier event.
                double avg; //Average for Momentary (300ms) Average Voltage
                double minimum; //Minimum for Momentary (300ms) Average Voltage
                // This starts at 0, so the first lookup searches from the beginning of the
                // captured events.
                int localIndex = 0; //Local Index having Start and End timing for all Momentary (300ms) Average Voltage, Initialize to globalTMsgIndex in base class
                string generalDesc;//String for Step Test description
                PDMessage ObjConnect200RMsg;
                PDMessage objApplyVolt0RMsg;

                //200R Connected     //0 ~ 1
                ObjConnect200RMsg = objBC_1_2_helper.Get_BC_1_2_Msg(ObjCommonConfi.m_StrmSrv.GetAssertionMsgs, MsgTypeSec.STI_LOAD_ENABLED, 0); //Tester connected 200R between D+ and D-
                objApplyVolt0RMsg = objBC_1_2_helper.Get_BC_1_2_Msg(ObjCommonConfi.m_StrmSrv.GetAssertionMsgs, MsgTypeSec.STI_OPEN, 0); //Tester applied VBUS 5V
                //Adding Result object for Step 1 and set test result to information by default
                TestCaseHelper.PDTestResult ObjTestResult_Step1 = new TestCaseHelper.PDTestResult();
                if (ObjConnect200RMsg != null) {
                    ObjTestResult_Step1.UpdateTestResult(AppFrameWork.TestResult.FWPass);
                    generalDesc = "Step 1 : Tester connected 200R between D+ and D-";
                    // Later lookups start at the 200R event, so an event captured before it is not
                    // matched.
                    localIndex = ObjConnect200RMsg.ActualGlobalIndex;
                } else {
                    ObjTestResult_Step1.UpdateTestResult(AppFrameWork.TestResult.FWIncomplete);
                    generalDesc = "Step 1 : Tester failed to Connect 200R between Dplus and Dminus";
                }
                //Update Step Test Result description
                ObjTestResult_Step1.TestName = generalDesc;
                //Add Step Test Result to whole Test Result
                ObjTestCaseDetails.TestResultObject.AddTest(ObjTestResult_Step1);

                //Step 2

                //GetMessageFunction
                PDMessage ObjApplyVoltage0Msg = objBC_1_2_helper.Get_BC_1_2_Msg(ObjCommonConfi.m_StrmSrv.GetAssertionMsgs, MsgTypeSec.STI_STATE_ENABLED, localIndex); //Tester applied voltage source of 0V via 100k to D-

                //Adding Result object for Step 2 and set test result to information by default
                TestCaseHelper.PDTestResult ObjTestResult_Step2 = new TestCaseHelper.PDTestResult();
                if (ObjApplyVoltage0Msg != null) {
                    ObjTestResult_Step2.UpdateTestResult(AppFrameWork.TestResult.FWPass);
                    generalDesc = "Step 2 : Tester applied voltage source of 0V via 100k to D-";
                    localIndex = ObjApplyVoltage0Msg.ActualGlobalIndex;
                } else {
                    ObjTestResult_Step2.UpdateTestResult(AppFrameWork.TestResult.FWIncomplete);
                    generalDesc = "Step 2 : Tester failed to apply voltage source of 0V via 100k to D-";
                }
                //Update Step Test Result description
                ObjTestResult_Step2.TestName = generalDesc;
                //Add Step Test Result to whole Test Result
                ObjTestCaseDetails.TestResultObject.AddTest(ObjTestResult_Step2);


                // This lookup starts from the step 2 event index. Its result decides step 3 and,
                // when found, moves localIndex to this event.
                PDMessage ObjCADP_VBUSMsg = objBC_1_2_helper.Get_BC_1_2_Msg(ObjCommonConfi.m_StrmSrv.GetAssertionMsgs, MsgTypeSec.STI_CONN_COMPLETE, localIndex);  //Tester applied CADP_VBUS max (6.5µF) and a pull-down resistor of ROTG_VBUS min (10k) to VBUS


                TestCaseHelper.PDTestResult ObjTestResult_Step3 = new TestCaseHelper.PDTestResult();
                if (ObjCADP_VBUSMsg != null) {
                    ObjTestResult_Step3.UpdateTestResult(AppFrameWork.TestResult.FWPass);
                    generalDesc = "Step 3 : Tester applied CADP_ VBUS max (6.5µF) and a pull-down resistor of ROTG_VBUS min (10k) to VBUS";
                    localIndex = ObjCADP_VBUSMsg.ActualGlobalIndex;
                } else {
                    ObjTestResult_Step3.UpdateTestResult(AppFrameWork.TestResult.FWIncomplete);
                    ObjTestResult_Step3.UpdateTestDesc("Step 3 : Tester failed to apply CADP_VBUS max and pull down resistor of ROTG_VBUS min(10k) to VBUS", -1);
                }
                //Update Step Test Result description
                ObjTestResult_Step3.TestName = generalDesc;
                //Add Step Test Result to whole Test Result
                ObjTestCaseDetails.TestResultObject.AddTest(ObjTestResult_Step3);

                // This lookup starts from the index of the last event found in steps 1 to 3.
                PDMessage ObjSourceDplusStartMsg = objBC_1_2_helper.Get_BC_1_2_Msg(ObjCommonConfi.m_StrmSrv.GetAssertionMsgs, MsgTypeSec.STI_SSEND_BIT_ERR, localIndex);//DUT starts to source D+
                TestCaseHelper.PDTestResult ObjTestResult_Step6 = new TestCaseHelper.PDTestResult();
                if (ObjSourceDplusStartMsg != null) {
                    // The voltage is averaged over a window of 0.01 starting at the event time.
                    // The range check below is inclusive at both ends, so 0.5 and 0.7 both pass.
                    double dVDMStartTime = AppFrameWork.FWAppObj.FWHost.RTDataManager.GetAverageValue(6, ObjSourceDplusStartMsg.dStartTime, 0.01, out minimum, out avg, true);
                    if (dVDMStartTime >= 0.5 && dVDMStartTime <= 0.7) {
                        ObjTestResult_Step6.UpdateTestResult(AppFrameWork.TestResult.FWPass);
                        // The description records the averaged voltage and the event time that the
                        // window started from.
                        generalDesc = "Measured Dplus voltage is within VDP_SRC range : " + ModuleHelper.FormatVolt(dVDMStartTime) +
                                    ". Measured time : " + ModuleHelper.FormatTime(ObjSourceDplusStartMsg.dStartTime);

                    } else {
                        ObjTestResult_Step6.UpdateTestResult(AppFrameWork.TestResult.FWFail);
                        generalDesc = "DUT failed to maintain D+ in VDP_SRC range. Measured D+ voltage is " + ModuleHelper.FormatVolt(dVDMStartTime);
                    }
                    //stop invalid results
                    if (objApplyVolt0RMsg != null) {
                        double dMomentaryDurationDplusStart;
                        //Calculate time from VBUS applied to primary detection
                        dMomentaryDurationDplusStart = ObjSourceDplusStartMsg.dStartTime - objApplyVolt0RMsg.dStartTime;
                        // The elapsed time is rounded to two decimals before the 1.0 limit is
                        // applied. A gap of 1.004 rounds to 1.0 and passes, while 1.006 rounds to
                        // 1.01 and fails.
                        dMomentaryDurationDplusStart = Math.Round(dMomentaryDurationDplusStart, 2);
                        //Test PRIMARY DETECTIONED happen in 1S from Apply VBUS 5V
                        if (dMomentaryDurationDplusStart <= 1.0) {
                            // This result replaces the voltage verdict set above. A failed voltage
                            // check with a timing within 1.0 ends as Pass, although the
                            // description still records the voltage failure.
                            ObjTestResult_Step6.UpdateTestResult(AppFrameWork.TestResult.FWPass);
                        } else {
                            ObjTestResult_Step6.UpdateTestResult(AppFrameWork.TestResult.FWFail);
                            generalDesc = generalDesc + " \n Primary detection occured after 1S from VBUS applied to 5V. Primary detection was detected at : " + ModuleHelper.FormatTime(ObjSourceDplusStartMsg.dStartTime);
                        }

                    } else {
                        ObjTestResult_Step6.UpdateTestResult(AppFrameWork.TestResult.FWIncomplete);
                        generalDesc += "\n Tester failed to apply VBUS 5V";
                    }
                } else {
                    ObjTestResult_Step6.UpdateTestResult(AppFrameWork.TestResult.FWFail);
                    generalDesc = "DUT failed to maintain D+ in VDP_SRC range.";
                }
                //Update Step Test Result description
                ObjTestResult_Step6.TestName = "Step 6 : Verify D+ is within VDP_SRC range[0.5V ~ 0.7V]";
                // The description is set once here after all branches, so it includes any timing
                // or VBUS text appended above.
                ObjTestResult_Step6.UpdateTestDesc(generalDesc);
                //Add Step Test Result to whole Test Result
                ObjTestCaseDetails.TestResultObject.AddTest(ObjTestResult_Step6);

                TestCaseHelper.PDTestResult ObjTestResult_Step7 = new TestCaseHelper.PDTestResult();
                //check voltage level of D+ one second after 200R connected
                double dDplusAvgVal = ObjConnect200RMsg != null ? AppFrameWork.FWAppObj.FWHost.RTDataManager.GetAverageValue(6, ObjConnect200RMsg.dStartTime + 1, 0.01, out minimum, out avg, true) : double.NaN;

                // A value below 0.5 or above 0.8 passes step 7, and a value from 0.5 to 0.8
                // fails it.
                if (ObjSourceDplusStartMsg != null && ObjConnect200RMsg != null) {
                    if (dDplusAvgVal < 0.5) {
                        ObjTestResult_Step7.UpdateTestResult(AppFrameWork.TestResult.FWPass);
                        generalDesc = "DUT applied D+ voltage below 0.5V. Measured D+ voltage is " + ModuleHelper.FormatVolt(dDplusAvgVal) + ". Measured time " + ModuleHelper.FormatTime(ObjConnect200RMsg.dStartTime + 1.0);
                        //Update Step Test Result description
                        ObjTestResult_Step7.TestName = generalDesc;
                        //Add Step Test Result to whole Test Result
                        ObjTestCaseDetails.TestResultObject.AddTest(ObjTestResult_Step7);
                    } else if (dDplusAvgVal > 0.8) {
                        ObjTestResult_Step7.UpdateTestResult(AppFrameWork.TestResult.FWPass);
                        generalDesc = "Measured D+ voltage is above 0.8V. " + ModuleHelper.FormatVolt(dDplusAvgVal);
                        //Update Step Test Result description
                        ObjTestResult_Step7.TestName = generalDesc;
                        //Add Step Test Result to whole Test Result
                        ObjTestCaseDetails.TestResultObject.AddTest(ObjTestResult_Step7);

                    } else {
                        ObjTestResult_Step7.UpdateTestResult(AppFrameWork.TestResult.FWFail);
                        generalDesc = "Measured D+ voltage is between 0.5V and 0.8V. " + ModuleHelper.FormatVolt(dDplusAvgVal);
                        //Update Step Test Result description
                        ObjTestResult_Step7.TestName = generalDesc;
                        //Add Step Test Result to whole Test Result
                        ObjTestCaseDetails.TestResultObject.AddTest(ObjTestResult_Step7);
                    }
                } else {
                    ObjTestResult_Step7.UpdateTestResult(AppFrameWork.TestResult.FWFail);
                    generalDesc = "Primary detection not implemented";
                    //Update Step Test Result description
                    ObjTestResult_Step7.TestName = "Step 7 : Verify D+ falls below 0.5V or above 0.8V";
                    ObjTestResult_Step7.UpdateTestDesc(generalDesc);
                    //Add Step Test Result to whole Test Result
                    ObjTestCaseDetails.TestResultObject.AddTest(ObjTestResult_Step7);

                }

                //Test D+ SENDING 0.5
                TestCaseHelper.PDTestResult ObjTestResult_Step8 = new TestCaseHelper.PDTestResult();
                if (ObjSourceDplusStartMsg != null && ObjConnect200RMsg != null) {
                    // This takes the same reading as in step 7, so step 8 is entered only when
                    // that reading was at least 0.8 and secondary detection is configured as
                    // Implemented. Otherwise no step 8 entry is added.
                    dDplusAvgVal = AppFrameWork.FWAppObj.FWHost.RTDataManager.GetAverageValue(6, ObjConnect200RMsg.dStartTime + 1, 0.01, out minimum, out avg, true);
                    if (dDplusAvgVal >= 0.8
                        && ModuleHelper.P_BC_1_2_secondaryDetection == AppFrameWork.BC_1_2_SecondaryDetectionEnum.Implemented) {
                        ObjTestResult_Step8.UpdateTestResult(AppFrameWork.TestResult.FWPass);
                        generalDesc = "Measured Dplus voltage is above 0.8V : " + ModuleHelper.FormatVolt(dDplusAvgVal);


                        // The clock tick is searched from the D+ start event using the 0.8 and 0.6
                        // arguments. It is converted to a time so that a new 0.01 average can be
                        // taken from that point.
                        long clockTicks = AppFrameWork.FWAppObj.FWHost.RTDataManager.GetClockTickForValue(6, ObjSourceDplusStartMsg.dStartTime, 0.8, 0.6);
                        double moveTime = AppFrameWork.FWAppObj.FWHost.RTDataManager.GetTimeForTicks(clockTicks);

                        dDplusAvgVal = AppFrameWork.FWAppObj.FWHost.RTDataManager.GetAverageValue(6, moveTime, 0.01, out minimum, out avg, true);

                        // The result set just above is overwritten by this check, so the final
                        // verdict for step 8 depends only on the second reading.
                        if (dDplusAvgVal >= 0.8) {
                            ObjTestResult_Step8.UpdateTestResult(AppFrameWork.TestResult.FWPass);
                            generalDesc += "Measured D+ after 80ms from D+ above 0.5 is within 0.8V range: " + ModuleHelper.FormatVolt(dDplusAvgVal);
                        } else {
                            ObjTestResult_Step8.UpdateTestResult(AppFrameWork.TestResult.FWFail);
                            generalDesc += "Measured D+ after 80ms from D+ above 0.5 is not in 0.8V range: " + ModuleHelper.FormatVolt(dDplusAvgVal);
                        }

                        //Update Step Test Result description
                        ObjTestResult_Step8.TestName = "Step 8 : Verify D+ rises above 0.8V";
                        ObjTestResult_Step8.UpdateTestDesc(generalDesc);
                        //Add Step Test Result to whole Test Result
                        ObjTestCaseDetails.TestResultObject.AddTest(ObjTestResult_Step8);


                    }

                }

                //Test D+ STOP SENDING
                long enTick = 0;
                double endTime = 0;
                double dDPlusSOFValueAfter2ms = 0;
                TestCaseHelper.PDTestResult ObjTestResult_Step9 = new TestCaseHelper.PDTestResult();
                bool isSubStep9Pass = false;
                // dDplusAvgVal holds the last reading taken. That is the step 8 second reading
                // when step 8 ran its measurement, and otherwise the reading from one time unit
                // after the 200R event. Step 9 therefore tests whichever value came last.
                if (dDplusAvgVal <= 0.5
                    && ModuleHelper.P_BC_1_2_secondaryDetection == AppFrameWork.BC_1_2_SecondaryDetectionEnum.Implemented
                    && objApplyVolt0RMsg != null) {
                    ObjTestResult_Step9.UpdateTestResult(AppFrameWork.TestResult.FWPass);
                    generalDesc = "Measured D+ voltage is : " + ModuleHelper.FormatVolt(dDplusAvgVal);
                    // Steps 9 and 10 are recorded only inside this branch. When any of the three
                    // conditions fails, neither step appears in the results.
                    isSubStep9Pass = true;
                    ObjTestResult_Step9.TestName = "Step 9 : Verify D+ falls below 0.5V";
                    ObjTestResult_Step9.UpdateTestDesc(generalDesc);
                    ObjTestCaseDetails.TestResultObject.AddTest(ObjTestResult_Step9);

                    //Step 10
                    //From Step 9, add 10 seconds for highest VDP_SRC Max timing for Step 10
                    TestCaseHelper.PDTestResult ObjTestResult_Step10 = new TestCaseHelper.PDTestResult();
                    // The search starts 10 time units after the VBUS-applied event, not from the
                    // step 9 time. For example, VBUS applied at 2.0 starts the search at 12.0.
                    enTick = AppFrameWork.FWAppObj.FWHost.RTDataManager.GetClockTickForValue(7, objApplyVolt0RMsg.dStartTime + (10F), 1.0, 0.4);
                    endTime = AppFrameWork.FWAppObj.FWHost.RTDataManager.GetTimeForTicks(enTick);
                    // This averages over a 0.01 window from the found time, using the same channel
                    // that step 11 reads.
                    dDPlusSOFValueAfter2ms = AppFrameWork.FWAppObj.FWHost.RTDataManager.GetAverageValue(7, endTime, 0.01, out minimum, out avg, true);
                    // This check repeats a condition already required to enter the branch, so the
                    // Not Implemented path below cannot be reached from here.
                    if (ModuleHelper.P_BC_1_2_secondaryDetection == AppFrameWork.BC_1_2_SecondaryDetectionEnum.Implemented) {
                        //Check if D- voltage rose above 0.5V
                        if (isSubStep9Pass) {
                            // Any value above 0.5 passes. A value of 0.6, for example, passes
                            // without reaching 0.8.
                            if (dDPlusSOFValueAfter2ms > 0.5 || dDPlusSOFValueAfter2ms > 0.8) {
                                generalDesc = "Measured D- voltage is " + ModuleHelper.FormatVolt(dDPlusSOFValueAfter2ms) + " at " + ModuleHelper.FormatTime(endTime);
                                ObjTestResult_Step10.UpdateTestResult(AppFrameWork.TestResult.FWPass);
                            } else {
                                ObjTestResult_Step10.UpdateTestResult(AppFrameWork.TestResult.FWFail);
                                generalDesc = "DUT failed to keep D- voltage above 0.5V or 0.8V. Measured value : " + ModuleHelper.FormatVolt(dDPlusSOFValueAfter2ms);
                            }
                            ObjTestResult_Step10.TestName = "Verify D- rises above 0.5V or 0.8V";
                            ObjTestResult_Step10.UpdateTestDesc(generalDesc);
                            //Add Step Test Result to whole Test Result
                            ObjTestCaseDetails.TestResultObject.AddTest(ObjTestResult_Step10);
                        }

                    } else {
                        ObjTestResult_Step10.UpdateTestResult(AppFrameWork.TestResult.FWNotImplemented);
                        generalDesc = "Secondary detection set to be as not implemented";
                        //Update Step Test Result description
                        ObjTestResult_Step10.TestName = "Verify D- rises above 0.5V or 0.8V";
                        ObjTestResult_Step10.UpdateTestDesc(generalDesc);
                        //Add Step Test Result to whole Test Result
                        ObjTestCaseDetails.TestResultObject.AddTest(ObjTestResult_Step10);
                    }

                }

                //Step 11
                TestCaseHelper.PDTestResult ObjTestResult_Step12 = new TestCaseHelper.PDTestResult();
                // The search starts from localIndex, which at this point is still the index of the
                // last event found in steps 1 to 3.
                PDMessage objD_SourceD_minus = objBC_1_2_helper.Get_BC_1_2_Msg(ObjCommonConfi.m_StrmSrv.GetAssertionMsgs, MsgTypeSec.STI_VDM_SRC_START_BC12, localIndex);
                if (ModuleHelper.P_BC_1_2_secondaryDetection == AppFrameWork.BC_1_2_SecondaryDetectionEnum.Implemented) {
                    if (objD_SourceD_minus != null) {
                        // From the found crossing, the average skips 0.005 and then covers 0.035.
                        // A crossing at 3.000 averages from 3.005 to 3.040.
                        enTick = AppFrameWork.FWAppObj.FWHost.RTDataManager.GetClockTickForValue(7, objD_SourceD_minus.dStartTime, 1.0, 0.4);
                        endTime = AppFrameWork.FWAppObj.FWHost.RTDataManager.GetTimeForTicks(enTick);
                        dDplusAvgVal = AppFrameWork.FWAppObj.FWHost.RTDataManager.GetAverageValue(7, endTime + 0.005, 0.035, out minimum, out avg, true);
                        // The bounds are inclusive, so 0.5 and 0.8 both pass.
                        if (dDplusAvgVal >= 0.5 && dDplusAvgVal <= 0.8) {
                            ObjTestResult_Step12.UpdateTestResult(AppFrameWork.TestResult.FWPass);
                            generalDesc = "Measured D+ voltage is within VDM_SRC range " + ModuleHelper.FormatVolt(dDplusAvgVal);
                        } else {
                            ObjTestResult_Step12.UpdateTestResult(AppFrameWork.TestResult.FWFail);
                            generalDesc = "Measured D+ voltage is not within VDM_SRC range " + ModuleHelper.FormatVolt(dDplusAvgVal);
                        }
                    } else {
                        ObjTestResult_Step12.UpdateTestResult(AppFrameWork.TestResult.FWFail);
                        generalDesc = "Secondary detection not implemented";
                    }
                } else {
                    // With secondary detection configured as Not Implemented, the result is
                    // inverted. Finding the D- source event fails the step, and its absence
                    // passes.
                    if (objD_SourceD_minus != null) {
                        ObjTestResult_Step12.UpdateTestResult(AppFrameWork.TestResult.FWFail);
                        generalDesc = "Vendor updated Secondary Detection input as Not Implemented but in test case DUT applied Secondary Detection";
                    } else {
                        ObjTestResult_Step12.UpdateTestResult(AppFrameWork.TestResult.FWPass);
                        generalDesc = "Secondary detection not implemented";
                    }
                }

                //Update Step Test Result description
                ObjTestResult_Step12.TestName = "Step 11 : Secondary detection";
                ObjTestResult_Step12.UpdateTestDesc(generalDesc);
                //Add Step Test Result to whole Test Result
                ObjTestCaseDetails.TestResultObject.AddTest(ObjTestResult_Step12);


                //Step 14
                TestCaseHelper.PDTestResult ObjTestResult_Step14 = new TestCaseHelper.PDTestResult();
                // The average covers 30.0 from the 200R event on a different channel from the
                // voltage steps. The value is formatted in amps, and a reading of exactly 1.5
                // passes.
                double dTestPortAvgVal = ObjConnect200RMsg != null ? AppFrameWork.FWAppObj.FWHost.RTDataManager.GetAverageValue(0, ObjConnect200RMsg.dStartTime, 30.0, out minimum, out avg, true) : double.NaN;
                if (dTestPortAvgVal <= 1.5) {
                    ObjTestResult_Step14.UpdateTestResult(AppFrameWork.TestResult.FWPass);
                    generalDesc = "VBUS current is more than 1.5A. Measured value : " + ModuleHelper.FormatVolt(dTestPortAvgVal, AppFrameWork.Units.Amps);
                } else {
                    ObjTestResult_Step14.UpdateTestResult(AppFrameWork.TestResult.FWFail);
                    generalDesc = "DUT drawn current more than 1.5A. Measured VBUS current is : " + ModuleHelper.FormatVolt(dTestPortAvgVal, AppFrameWork.Units.Amps);
                }
                //Update Step Test Result description
                ObjTestResult_Step14.TestName = "Step 14 : Verify VBUS current more than 1.5A";
                ObjTestResult_Step14.UpdateTestDesc(generalDesc);
                //Add Step Test Result to whole Test Result
                ObjTestCaseDetails.TestResultObject.AddTest(ObjTestResult_Step14);

                //Step 15
                TestCaseHelper.PDTestResult ObjTestResult_Step15 = new TestCaseHelper.PDTestResult();
                // This averages over 30.0 starting one time unit after the 200R event, on the same
                // channel used in steps 10 and 11. Only the average is compared, so short dips
                // below 0.5 can still pass.
                double ObjTestResult_Step15_Avg = ObjConnect200RMsg != null ? AppFrameWork.FWAppObj.FWHost.RTDataManager.GetAverageValue(7, ObjConnect200RMsg.dStartTime + 1, 30.0, out minimum, out avg, true) : double.NaN;
                if (ObjTestResult_Step15_Avg >= 0.5) {
                    ObjTestResult_Step15.UpdateTestResult(AppFrameWork.TestResult.FWPass);
                    generalDesc = "D+ voltage is more than 0.5V for 30s. Measured D+ voltage " + ModuleHelper.FormatVolt(ObjTestResult_Step15_Avg);
                } else {
                    ObjTestResult_Step15.UpdateTestResult(AppFrameWork.TestResult.FWFail);
                    generalDesc = "DUT failed to maintain D+ above 0.5. Measured D+ value " + ModuleHelper.FormatVolt(ObjTestResult_Step15_Avg);
                }
                ObjTestResult_Step15.TestName = "Step 15 : Verify D+ voltage is >= 0.5V";
                ObjTestResult_Step15.UpdateTestDesc(generalDesc);
                //Add Step Test Result to whole Test Result
                ObjTestCaseDetails.TestResultObject.AddTest(ObjTestResult_Step15);

            } catch (Exception ex) {
                // Any exception is logged and stops further steps. The steps already added stay
                // in the result.
                BC_1_2_Helper.LogExceptionIntoDebugLogger(ex);
            }
            // The accumulated result object is returned whether or not an exception occurred. A
            // run can therefore hold fewer step entries than a complete pass.
            return ObjTestCaseDetails.TestResultObject;

        }
    }
}
