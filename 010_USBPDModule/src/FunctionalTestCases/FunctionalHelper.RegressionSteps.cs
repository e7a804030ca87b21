/*
 * Checks whether VBUS on LSADC channel 0 fell to vSafe0V within tVBUSOFF after the tester's last
 * regression step, and finds tester steps in the port A message capture by global index.
 * ValidateTesterVBUSSource finds the last tester step with GetLastRegressionPdSteps and picks a
 * start time from the HardReset or SoftReset assertion. It widens the measurement window using the
 * VSafe0V step, then asks RTDataManager for a threshold crossing. If no crossing is found, it
 * samples the channel with GetVoltages and scans the samples. The verdict and text are written
 * into the supplied PDTestResult. ValidateTester_vSafe0V and FindFinalVBUSDropInRegression scan
 * sample lists for a rise and share a caller-owned error counter passed by ref.
 */
using AppFrameWork;
using SelvaDex;
using NorveVo.AMS_validation;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using TestCaseHelper;

namespace USB_PDModule.FunctionalTestCases
{
    internal partial class FunctionalHelper
    {
        /// <summary>
        /// Static, so one value is shared by every FunctionalHelper instance; it starts as eTester.
        /// </summary>
        internal static ControllerConfigEnum m_TesterPowerRole = ControllerConfigEnum.eTester;
        /// <summary>
        /// Public static, so it is shared across instances and settable from outside; it starts as
        /// HardwareValidation.
        /// </summary>
        public static TestValidationPriority tstValPriority = TestValidationPriority.HardwareValidation;

        /// <summary>
        /// This function has to be modified if Tester host supports its VBUS measurement
        /// 
        /// Tester is expected to remove the VBUS only when the
        /// CVS receives the HardReset from Tester.
        /// we cannot measure the VBUS at frequent intervals as needed
        /// this function should be called after SendHardResetSourceInitiatedToTP_4 method call
        /// </summary>
        public void ValidateTesterVBUSSource(int regStartIndex, int regStopIndex, double measurementMaxInterval, PDTestResult valTestResult, bool isUUTVBUSExpected = false)
        {
            // Any exception is only logged, so valTestResult keeps whatever verdict it had before
            // the throw.
            try
            {
                double lastPDSteptStopTime = 0;
                // Null when no tester step lies strictly between the two indices, which leads to
                // the Fail branch at the bottom.
                PDMessage hrdMsg = GetLastRegressionPdSteps(regStartIndex, regStopIndex);
                if (hrdMsg != null)
                {
                    double vbusMeasStartTime = 0;

                    // By default the window starts at the end of the last tester step; a HardReset
                    // assertion, or failing that a SoftReset one, moves it to that assertion's
                    // stop time.
                    vbusMeasStartTime = hrdMsg.dStopTime;

                    PDMessage HRDAssertMsg = Get_Assertion_Message(hrdMsg.ActualGlobalIndex, MsgType.eDownstream, MsgTypeSec.eVBUS_TST_PT_6, MsgTypeSec.eTester, MsgTypeSec.eHardReset, regStopIndex);
                    if (HRDAssertMsg == null)
                    {
                        HRDAssertMsg = Get_Assertion_Message(hrdMsg.ActualGlobalIndex, MsgType.eDownstream, MsgTypeSec.eVBUS_TST_PT_6, MsgTypeSec.eTester, MsgTypeSec.eSoftReset, regStopIndex);
                        if (HRDAssertMsg != null)
                        {
                            vbusMeasStartTime = HRDAssertMsg.dStopTime;
                        }
                    }
                    else
                    {
                        vbusMeasStartTime = HRDAssertMsg.dStopTime;
                    }

                    // Both upstream assertions are searched from index 0, not from the regression
                    // window; only the VSafe0V one is required.
                    PDMessage HRDAssertMsg1 = Get_Assertion_Message(0, MsgType.eUpstream, MsgTypeSec.eTst_Inled, MsgTypeSec.eRsvd02, MsgTypeSec.eRsvd02);
                    PDMessage VSafeTestStepMsg = Get_Assertion_Message(0, MsgType.eUpstream, MsgTypeSec.eTst_VSave_0V, MsgTypeSec.eRsvd02, MsgTypeSec.eRsvd02);
					if (VSafeTestStepMsg != null)
                    {
                        lastPDSteptStopTime = VSafeTestStepMsg.dStopTime;
                        // The difference is taken from the measurement start time, which stays at the
                        // end of the last step when neither the HardReset nor the SoftReset
                        // assertion was found.
                        var timeDiffFromVSafeTest = lastPDSteptStopTime - vbusMeasStartTime;

                        // The window is stretched by the gap from measurement start to the VSafe0V
                        // step end, plus 0.5 when the Inled assertion exists; e.g. start 2.0,
                        // VSafe0V end 2.3 and interval 1.0 give 1.3, or 1.8 with Inled.
                        if (HRDAssertMsg1 != null)
                        {
                            measurementMaxInterval += timeDiffFromVSafeTest + 0.500;
                        }
                        else
                        {
                            measurementMaxInterval += timeDiffFromVSafeTest;
                        }
					}
					else
                    {
                        valTestResult.UpdateTestDesc("Unable to find the VBUS_TST_PT_4. Kindly check capture and confirm the failure");
                        valTestResult.UpdateTestResult(AppFrameWork.TestResult.Fail);
                        return;
                    }

                    double tVbusOffMeassuredTime = 0;
                    double tVBusOffDiff = 0;


                    // The threshold passed is 0.1 above vSafe0V_Max; a positive tick value counts
                    // as a hit, and zero or less falls through to the sampling path.
                    long val = FWAppObj.FWHost.RTDataManager.GetClockTickForValue((int)LSADC_Channel.Channel_0, vbusMeasStartTime, measurementMaxInterval, PDSpecLimits.vSafe0V_Max+0.1);
                    if (val > 0)
                    {
                        valTestResult.MapPacketDetails(lastPDSteptStopTime, tVbusOffMeassuredTime);

                        // Converts the returned tick back to a capture time in seconds, comparable
                        // with the message stop times.
                        tVbusOffMeassuredTime = FWAppObj.FWHost.RTDataManager.GetTimeForTicks(val);
                        //measurements from analyzer is started from the stop time of last step in regression
                        //and end measurement till vSAfe0V is acheived.
                        tVBusOffDiff = Math.Abs(tVbusOffMeassuredTime - lastPDSteptStopTime);

                        // The limit is divided by 1000 because the difference is in seconds; with
                        // a 650 limit, a 0.42 s difference passes and 0.70 s fails. Math.Abs lets
                        // a crossing before the reference time also count as small.
                        if (tVBusOffDiff < PDSpecLimits.tVBUSOFF_Max / 1000)
                        {
                            valTestResult.UpdateTestDesc(string.Format("CVS removed  the VBUS source within tVBUSOff(650ms).Obtained time {0}s.", tVBusOffDiff));
                            valTestResult.UpdateTestResult(AppFrameWork.TestResult.Pass);
                        }
                        else
                        {
                            valTestResult.UpdateTestDesc(string.Format("CVS failed  to remove the VBUS source within tVBUSOff(650ms). Obtained time {0}s", tVBusOffDiff));
                            valTestResult.UpdateTestResult(TestResult.Fail);
                        }

                        FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.LSADCDebugMode,string.Format("Regression last step stop time:{0}, Measurement time in ticks:{1}, Measurement time in sec:{2}, Time difference:{3}",
                            lastPDSteptStopTime, val, tVbusOffMeassuredTime, tVBusOffDiff));
                    }
                    else
                    {

                        // The sampling starts at the same point and spans the same widened window,
                        // stepping by TesterRegressionInterval.
                        List<ChannelData> voltages = GetVoltages(LSADC_Channel.Channel_0, vbusMeasStartTime, vbusMeasStartTime + measurementMaxInterval, PDSpecLimits.TesterRegressionInterval);
                        // Unlike the tick search, this threshold has no 0.1 margin, and the first
                        // sample at or below vSafe0V_Max wins.
                        ChannelData td = voltages.Find(x => x.Volt <= PDSpecLimits.vSafe0V_Max);

                        // tVBusOffDiff is still 0 here because it is computed only inside the
                        // branch below.
                        FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.LSADCDebugMode, string.Format("Regression last step stop time:{0}, Measurement time :{1}, Time difference:{2}",
                            lastPDSteptStopTime, td.MeasurementTime, tVBusOffDiff));

                        // A MeasurementTime of zero or less is read as no sample having reached
                        // vSafe0V.
                        if (td.MeasurementTime > 0)
                        {
                            // maps packet details handled from this module, so that confirm what falure is occure.

                            valTestResult.MapPacketDetails(lastPDSteptStopTime, td.MeasurementTime);
                            //measurements from analyzer is started from the stop time of last step in regression
                            //and end measurement till vSAfe0V is acheived.
                            tVBusOffDiff = Math.Abs(td.MeasurementTime - lastPDSteptStopTime);
                        
                            if (tVBusOffDiff < PDSpecLimits.tVBUSOFF_Max / 1000)
                            {
                                valTestResult.UpdateTestDesc(string.Format("CVS removed  the VBUS source within tVBUSOff(650ms). Obtained time {0}s.", tVBusOffDiff));
                                valTestResult.UpdateTestResult(AppFrameWork.TestResult.Pass);
                            }
                            else
                            {
                                valTestResult.UpdateTestDesc(string.Format("CVS failed to remove the VBUS source within tVBUSOff(650ms). Obtained time {0}s", tVBusOffDiff));
                                valTestResult.UpdateTestResult(TestResult.Fail);
                            }
                        }
                        else
                        {
                            // When the DUT is expected to drive VBUS, the result is NotTested
                            // instead of Fail.
                            if (isUUTVBUSExpected)
                            {
                                valTestResult.UpdateTestDesc("DUT provides Vbus before Vbus is in vSafe0V");
                                valTestResult.UpdateTestResult(TestResult.NotTested);
                            }
                            else
                            {
                                valTestResult.UpdateTestDesc("CVS failed to remove the VBUS source within tVBUSOff(650ms)");
                                valTestResult.UpdateTestResult(TestResult.Fail);
                            }
                        }
                    }
                }
                else
                {
                    // Reached only when no tester step exists between the two regression indices.
                    valTestResult.UpdateTestDesc("CVS failed to remove the VBUS source");
                    valTestResult.UpdateTestResult(TestResult.Fail);
                }
            }
            catch (Exception ex)
            {
                FunctionalTestFactory.LogExceptionIntoDebugLogger(ex);
            }  
         }

        /// <summary>
        /// Walks adjacent sample pairs and stops at the first rise above 10 mV. A flat pair or a
        /// rise of up to 10 mV bumps iErrCnt, and the walk stops once the count is already above 2.
        /// Falling pairs are skipped. The counter is ref, so it carries over between calls. For
        /// volts 5.0, 4.0, 4.005, 4.005, 4.006, 4.006 with iErrCnt 0, the count reaches 3 at index
        /// 4 and the loop breaks at index 5, returning voltages[4]. An empty or one-element list
        /// returns a new ChannelData.
        /// </summary>
        internal ChannelData ValidateTester_vSafe0V(List<ChannelData> voltages, ref int iErrCnt)
        {
            ChannelData lastValidChangeInVoltage = new ChannelData();
            try
            {
               
                for (int i = 1; i < voltages.Count; i++)
                {
                    // The earlier sample of the current pair is kept, so a break returns the
                    // sample just before the rise. A full walk returns the second-to-last sample.
                    lastValidChangeInVoltage = voltages[i - 1];

                    double vbusChange = voltages[i].Volt - voltages[i - 1].Volt;

                    if (voltages[i].Volt >= voltages[i - 1].Volt)
                    {
                        if (vbusChange > 0.010)
                        {
                            break;
                        }
                        else
                        {
                            if (iErrCnt > 2)
                                break;
                            else
                                iErrCnt += 1;
                        }

                    }
                }
            }
            catch(Exception ex)
            {
                // do logging
                FunctionalTestFactory.LogExceptionIntoDebugLogger(ex);
            }

            return lastValidChangeInVoltage;
        }

        // Change for support of SW based Step detection
        public PDMessage GetLastRegressionPdSteps(int startIndex, int stopIndex)
        {
            PDMessage lastStepMsg = null;
            try
            {
                // FindLast gives the latest tester message, and both index bounds are exclusive.
                lastStepMsg = m_ObjCommonConfi.m_StrmSrv.ObjCClinestreamer_PortA.TotalmsgList.FindLast(x => x.msgTypeSec == MsgTypeSec.eTester && x.ActualGlobalIndex < stopIndex && x.ActualGlobalIndex > startIndex);
            }
            catch (Exception ex)
            {
                // do logging
                FunctionalTestFactory.LogExceptionIntoDebugLogger(ex);
            }

            return lastStepMsg;
        }

        // Change for support of SW based Step detection
        public PDMessage GetFirstRegressionPdSteps(int startIndex, int stopIndex)
        {
            PDMessage firstStepMsg = null;
            try
            {
                // Same window and filter as GetLastRegressionPdSteps, but Find returns the
                // earliest match.
                firstStepMsg = m_ObjCommonConfi.m_StrmSrv.ObjCClinestreamer_PortA.TotalmsgList.Find(x => x.msgTypeSec == MsgTypeSec.eTester && x.ActualGlobalIndex < stopIndex && x.ActualGlobalIndex > startIndex);
            }
            catch (Exception ex)
            {
                // do logging
                FunctionalTestFactory.LogExceptionIntoDebugLogger(ex);
            }
            return firstStepMsg;
        }

        public PDMessage GetRegressionPdSteps(int msgId, int startIndex, int stopIndex)
        {
            PDMessage statusStepMsg = null;
            try
            {
                // Adds a msgID match to the window filter and returns the first such tester step,
                // or null.
                statusStepMsg = m_ObjCommonConfi.m_StrmSrv.ObjCClinestreamer_PortA.TotalmsgList.Find(x => x.msgTypeSec == MsgTypeSec.eTester && x.ActualGlobalIndex < stopIndex && x.ActualGlobalIndex > startIndex && x.msgID == msgId);
            }
            catch (Exception ex)
            {
                // do logging
                FunctionalTestFactory.LogExceptionIntoDebugLogger(ex);
            }

            return statusStepMsg;
        }


        internal List<ChannelData> GetVoltages(LSADC_Channel channel, double startTime, double endTime, double interval)
        {
            List<ChannelData> voltages = new List<ChannelData>();

            try
            {
                ChannelData channelData;
                double vbus;

                double time = 0;
                time = startTime;

                // Samples run from startTime up to but not including endTime; start 1.0, end 1.02
                // and interval 0.005 give 1.000, 1.005, 1.010 and 1.015, though rounding in the
                // repeated addition can add or drop one near the end.
                while (time < endTime)
                {
                    channelData = new ChannelData();

                    // Each sample is read from RTDataManager at the exact time, and the time is
                    // stored alongside the value.
                    double val = FWAppObj.FWHost.RTDataManager.GetValueAtTime((int)channel, time);
                    vbus = val;
                    channelData.Volt = vbus;

                    channelData.MeasurementTime = time;

                    voltages.Add(channelData);

                    time = time + interval;          // apply case assignment specific interval
                }
            }
            catch (Exception ex)
            {
                // do logging
                FunctionalTestFactory.LogExceptionIntoDebugLogger(ex);
            }


            // If a read throws, the samples gathered so far are still returned.
            return voltages;
        }

        /// <summary>
        /// Scans adjacent pairs whose change exceeds TesterRegressionOffsetVolt and returns the
        /// earlier sample of the pair where the loop stops, or the second-to-last sample if it
        /// never stops. A rise breaks at once, while a passing non-rise bumps the shared ref
        /// counter and breaks once it is above 2. With an offset of zero or more, any passing pair
        /// is a rise, so the counting branch runs only for a negative offset.
        /// </summary>
        internal ChannelData FindFinalVBUSDropInRegression(List<ChannelData> voltages, ref int iErrCnt)
        {
            ChannelData previousSignificantDrop = new ChannelData();

            try
            {
              

                for (int i = 1; i < voltages.Count; i++)
                {

                    // Updated before the test, so the value returned on a break is the sample just
                    // before the change that stopped the scan.
                    previousSignificantDrop = voltages[i - 1];

                    double vbusChange = voltages[i].Volt - voltages[i - 1].Volt;

                    if (vbusChange > PDSpecLimits.TesterRegressionOffsetVolt)          // if drop found in interval 5 ms epochs.
                    {
                        if (voltages[i].Volt > voltages[i-1].Volt)        // if voltage is increasing in drop compare.
                        {
                            break; // break when voltage rise after drop observed.
                        }
                        else
                        {
                            if (iErrCnt > 2)
                                break;
                            else
                                iErrCnt += 1;
                        }
                    }
                    else
                    {
                        //no significant drop continue searching.
                    }


                }

            }
            catch(Exception ex)
            {
                // do logging
                FunctionalTestFactory.LogExceptionIntoDebugLogger(ex);
            }

            return previousSignificantDrop;
        }
    }
}
