/*
 * Runs QC legacy charging checks against a device under test and records Pass, Fail, Error or NA
 * through each test case's TestResultObject. Most tests follow the same path: start a stream
 * service on a list of ADC channels, send a QC test configuration to the tester, wait for
 * assertion messages, pick marker messages by channel and operation, then measure VBUS voltage or
 * timing around their start times with RTDataManager. The class-level dStartCaptime_Sec and
 * dStopCaptime_Sec fields carry the capture window from the measurement code to the waveform
 * capture that runs after each try block, followed by Stop_Service. Tests 16 and 17 also lower the
 * LSADC sub-sample setting to 10 for the run and set it back to 100 at the end.
 * ExecuteQCLegacy_PD_phy_Error_Rej runs tests 18 to 20 from the selected test list and disables PD
 * on the tester before each one.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;

using AppFrameWork;
using TestCaseHelper;
using SelvaDex;
using System.Xml.Serialization;

namespace USB_PDModule
{
    public partial class QC_Legacy_Factory
    {
        #region QC_Report Implementation
        /// <summary>
        /// QC on sale legacy test case execution and Pass/Fail verification.
        /// <param name="testObj">The contructor object to be passed. (test case details)</param>
        public bool QC_LG_TC_15_Portable_Device_Removalfor_TypeAand_MicroB_Connectors(TestCaseHelper.TestCaseDetails testObj)
        {
            // The method returns this value unchanged, so callers get false; the outcome is
            // carried only by the TestResultObject.
            bool bRes = false;
            try
            {
                // Reports NA whatever connector type is configured, and starts no service, so
                // there is nothing to stop afterwards.
                testObj.TestResultObject.UpdateTestResult(TestResult.NA); testObj.TestResultObject.UpdateTestDesc("Not Applicable for type-C connectors.");
            }
            catch (Exception ex)
            {
                // Any exception is only logged; the test result keeps whatever was last written to
                // it.
                bRes = false;
                AppFrameWork.FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Full, "QC_Legacy_Factory : QC_LG_TC_15_Portable_Device_Removalfor_TypeAand_MicroB_Connectors() -> ", ex);
            }
            return bRes;
        }

        /// <summary>
        /// QC on sale legacy test case execution and Pass/Fail verification.
        /// <param name="testObj">The contructor object to be passed. (test case details)</param>
        public bool QC_LG_TC_16_Portable_Device_Removalfor_TypeC_ConnectorOnly(TestCaseHelper.TestCaseDetails testObj)
        {
            // Callers get this false value back; pass, fail and error are written to
            // testObj.TestResultObject instead.
            bool bRes = false;
            // The same channel list is given to Start_Service and later to Capture_WaveformImg, so
            // the saved waveform image shows exactly the channels that were streamed.
            List<LSADC_Channel> lstAttachedChannels = new List<LSADC_Channel>() { LSADC_Channel.VBUS, LSADC_Channel.D_Plus, LSADC_Channel.D_Minus, LSADC_Channel.CC1, LSADC_Channel.CC2, LSADC_Channel.VConnLocal };
            try
            {
                // Lowered for this test and set back to 100 after the try block, so it is restored
                // even when an exception is caught.
                objtesterComm.LSADC_FPGA_SUB_SAMPLE = 10;

                // Both Type-C and Micro-B are run here, and the stop step after the try block uses
                // the same condition, so a service is stopped only when one was started.
                if ((ModuleHelper.QCconnector == QCconnectorType.TYPE_C) || (ModuleHelper.QCconnector == QCconnectorType.MICRO_B))
                {
                    // The service has to be running before the QC configuration is sent, so that
                    // the assertion messages it produces are captured into m_StrmSrv.
                    objtesterComm.Start_Service(TestCaseHelper.ComplianceTestEnum.QC_LG_TC_16_Portable_Device_Removalfor_TypeC_ConnectorOnly.DeclaredName(), lstAttachedChannels);
                    objTester.QC_Legacy_Test_Configuration(ModuleHelper.getQCTestID(TestCaseHelper.ComplianceTestEnum.QC_LG_TC_16_Portable_Device_Removalfor_TypeC_ConnectorOnly));
                    // Blocks until two NegotiatedDataLines messages arrive on CommandServiceP,
                    // with m_DatalineDelay bounding the wait; the messages read below come from
                    // what was collected by then.
                    WaitforQCMessages(m_DatalineDelay, Datachannelmsg.CommandServiceP, ChanelOpermsg.NegotiatedDataLines, 2);
                    if (objtesterComm.m_StrmSrv.GetAssertionMsgs.Count > 0)
                    {
                        // Both markers are needed: the D- Valid_Voltage message anchors the 12 V
                        // check, and the D+ negotiation message is only tested for presence here
                        // before the variable is reused below.
                        PDMessage qcmsgDminus = getQCLegacyMsg(objtesterComm.m_StrmSrv.GetAssertionMsgs , Datachannelmsg.DataServiceN, ChanelOpermsg.Valid_Voltage); //get the DminusChanngel
                        PDMessage qcmsgDplus = getQCLegacyMsg(objtesterComm.m_StrmSrv.GetAssertionMsgs, Datachannelmsg.CommandServiceP, ChanelOpermsg.NegotiatedDataLines); //get the DplusChannel opermsg.

                        if ((qcmsgDminus != null) && (qcmsgDplus != null))
                        {
                            // When ValidateDatalines returns false, no further result is written
                            // in this branch, so whatever that method recorded stands.
                            if (ValidateDatalines(testObj.TestResultObject, qcmsgDminus, ChanelOpermsg.Valid_Voltage, Datachannelmsg.DataServiceN))
                            {
                                // These out values are required by GetAverageValue's signature and
                                // are not read afterwards.
                                double maxLvVBUS = 0;
                                double minLvVBUS = 0;
                                double AvgLvBeforeUnplug_VBUS;

                                //Check VBUS voltage is maintain 12V before unplug Vconn local if it maintains < 8v not spec so test is fail.
                                if (FWAppObj.FWHost.RTDataManager.CheckIfADCDataRead(qcmsgDminus.dStartTime + 2) == true)
                                {
                                    // Gets a VBUS clock tick searched from 10 ms after the D-
                                    // message, converts it to a time, and averages VBUS over a 1
                                    // ms window at that time; the 8 to 13 V band accepts the
                                    // nominal 12 V level. If ADC data up to 2 s after the message
                                    // has not been read, this check is skipped and no result is
                                    // set here.
                                    var interval_tics = FWAppObj.FWHost.RTDataManager.GetClockTickForValue((int)LSADC_Channel.VBUS, qcmsgDminus.dStartTime + 0.01, 2, 11, true);
                                    var dtime_unplug_Vconn = FWAppObj.FWHost.RTDataManager.GetTimeForTicks(interval_tics);
                                    AvgLvBeforeUnplug_VBUS = FWAppObj.FWHost.RTDataManager.GetAverageValue((int)LSADC_Channel.VBUS, dtime_unplug_Vconn, 0.001, out maxLvVBUS, out minLvVBUS, true);
                                    if((AvgLvBeforeUnplug_VBUS < 8) || (AvgLvBeforeUnplug_VBUS > 13))
                                    {
                                        testObj.TestResultObject.UpdateTestResult(TestResult.Fail);
                                        testObj.TestResultObject.UpdateTestDesc("DUT could not set VBUS voltage to 12V while D- set to 0.6");
                                    }
                                    else
                                        testObj.TestResultObject.UpdateTestResult(TestResult.Success);

                                }

                                // The same variable now holds the Vconn-local-removed marker; its
                                // start time is the reference for both unplug timings below.
                                qcmsgDplus = getQCLegacyMsg(objtesterComm.m_StrmSrv.GetAssertionMsgs, Datachannelmsg.CommandServiceP, ChanelOpermsg.VconnLocalRemoved); //get the Vconn_local opermsg.
                                if (qcmsgDplus != null)
                                {
                                    // The waveform window starts at the removal and lasts 0.2 s,
                                    // for example 3.400 s to 3.600 s for a removal at 3.400 s.
                                    dStartCaptime_Sec = qcmsgDplus.dStartTime;
                                    dStopCaptime_Sec = dStartCaptime_Sec + 0.2;

                                    #region confirmation as asked by QC
                                    // VBUS level passed as the value for the tick search, above
                                    // the 5 V target, so the reported time is when VBUS has fallen
                                    // to about 5.25 V after the removal.
                                    var localstop = 5.25;

                                    var localtics = FWAppObj.FWHost.RTDataManager.GetClockTickForValue((int)LSADC_Channel.VBUS, qcmsgDplus.dStartTime, 1, localstop, false);
                                    var localdtime = FWAppObj.FWHost.RTDataManager.GetTimeForTicks(localtics);
                                    var localvlt = FWAppObj.FWHost.RTDataManager.GetValueAtTime((int)LSADC_Channel.VBUS, localdtime);
                                    // Unplug time in seconds, measured from the removal marker;
                                    // for example, a removal at 3.400 s and a crossing at 3.630 s
                                    // give 0.230 s.
                                    var dTv_Unplug_C_local = Math.Abs(localdtime - qcmsgDplus.dStartTime);

                                    // Logs the raw tick, time, voltage and interval so that a
                                    // failing result can be checked against the plot.
                                    FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Full, $"ltick{localtics}, dtime{localdtime}," +
                                        $" vlt{localvlt}, dTv_Unplug_C {dTv_Unplug_C_local}, qcmsgDplus.dStartTime {qcmsgDplus.dStartTime.ToString()}");
                                    #endregion

                                    // Type-C devices are held to 0.275 s and Micro-B devices to
                                    // 0.5 s; both use the interval measured above.
                                    if (ModuleHelper.QCconnector == QCconnectorType.TYPE_C)
                                    {
                                        // For example, 0.230 s passes and 0.300 s fails with the
                                        // measured value reported in milliseconds.
                                        if (dTv_Unplug_C_local > 0.275)
                                        {
                                            testObj.TestResultObject.UpdateTestResult(TestResult.Fail);
                                            testObj.TestResultObject.UpdateTestDesc("DUT Failed to set vbus voltage from 12V to 5V with in Tv_unplug_c time interval[275ms]");
                                            // A time of 0 is taken to mean no crossing was found,
                                            // so the description points to the plot instead of
                                            // quoting a value that would just be the distance back
                                            // to zero.
                                            if (localdtime == 0)
                                            {
                                                testObj.TestResultObject.UpdateTestDesc("Measured Tv_Unplug_C is not in spec limit please verify signal plot, Limit: [<=275mS]");}
                                            else
                                            {
                                                // ModuleHelper.FormatTime converts the interval in
                                                // seconds into a millisecond string for the report.
                                                testObj.TestResultObject.UpdateTestDesc("Measured Tv_Unplug_C is: " + ModuleHelper.FormatTime(dTv_Unplug_C_local, Units.milliseconds) + ", Limit: [<=275mS]");
                                            }
                                        }
                                        else if (dTv_Unplug_C_local < 000.0)
                                        {
                                            testObj.TestResultObject.UpdateTestResult(TestResult.Error);
                                            testObj.TestResultObject.UpdateTestDesc("Could not able to capture the signal, please verify waveforms and confirm results.");
                                        }
                                        else
                                        {
                                            testObj.TestResultObject.UpdateTestResult(TestResult.Success);
                                            testObj.TestResultObject.UpdateTestDesc("Measured Tv_Unplug_C is: " + ModuleHelper.FormatTime(dTv_Unplug_C_local, Units.milliseconds) + ", Limit: [<=275mS]");
                                        }
                                    }
                                    else if (ModuleHelper.QCconnector == QCconnectorType.MICRO_B)
                                    {
                                        // Micro-B limit: 0.450 s passes, while 0.520 s fails and
                                        // the measured value is reported against 500 ms.
                                        if (dTv_Unplug_C_local > 0.5)
                                        {
                                            testObj.TestResultObject.UpdateTestResult(TestResult.Fail);
                                            testObj.TestResultObject.UpdateTestDesc("DUT Failed to set vbus voltage from 12V to 5V with in Tv_unplug time internval[500ms]");
                                            testObj.TestResultObject.UpdateTestDesc("Measured Tv_Unplug is: " + ModuleHelper.FormatTime(dTv_Unplug_C_local, Units.milliseconds) + ", Limit: [<=500mS]");

                                        }
                                        else if (dTv_Unplug_C_local < 000.0)
                                        {
                                            testObj.TestResultObject.UpdateTestResult(TestResult.Error);
                                            testObj.TestResultObject.UpdateTestDesc("Could not able to capture the signal, please verify waveforms and confirm results.");
                                        }
                                        else
                                        {
                                            testObj.TestResultObject.UpdateTestResult(TestResult.Success);
                                            testObj.TestResultObject.UpdateTestDesc("Measured Tv_Unplug is: " + ModuleHelper.FormatTime(dTv_Unplug_C_local, Units.milliseconds) + ", Limit: [<=500mS]");
                                        }
                                    }


                                    // Runs after the Tv_Unplug_C result for Type-C only, so its
                                    // UpdateTestResult call comes last for those devices.
                                    if (ModuleHelper.QCconnector == QCconnectorType.TYPE_C)
                                    {
                                        #region confirmed new test case implementation
                                        //We should capture for 0.65s (Tsafe0V = 0.650s [340-650ms])
                                        localtics = FWAppObj.FWHost.RTDataManager.GetClockTickForValue((int)LSADC_Channel.VBUS, qcmsgDplus.dStartTime, 1, 0.500, false);
                                        // Same search as above, but with 0.500 V as the value, so
                                        // the time found is when VBUS has dropped near 0 V; the
                                        // interval from the removal marker is compared with 0.65
                                        // s.
                                        localdtime = FWAppObj.FWHost.RTDataManager.GetTimeForTicks(localtics);
                                        localvlt = FWAppObj.FWHost.RTDataManager.GetValueAtTime((int)LSADC_Channel.VBUS, localdtime);
                                        var dTSafe0V_Unplug = Math.Abs(localdtime - qcmsgDplus.dStartTime);
                                        // For example, a removal at 3.400 s and a 0.5 V crossing
                                        // at 3.900 s give 0.500 s, which passes; a crossing at
                                        // 4.100 s gives 0.700 s and fails.
                                        if (dTSafe0V_Unplug > 0.65)
                                        {
                                            testObj.TestResultObject.UpdateTestResult(TestResult.Fail);
                                            testObj.TestResultObject.UpdateTestDesc("DUT Failed to set vbus voltage from 12V to 0V with in Tsafe0V time internval[650ms]");
                                        }
                                        else if (dTSafe0V_Unplug < 000.0)
                                        {
                                            testObj.TestResultObject.UpdateTestResult(TestResult.Error);
                                            testObj.TestResultObject.UpdateTestDesc("Could not able to capture the signal, please verify waveforms and confirm results.");
                                        }
                                        else
                                        {
                                            testObj.TestResultObject.UpdateTestResult(TestResult.Success);
                                            testObj.TestResultObject.UpdateTestDesc("Measured Tsafe0V is:" + ModuleHelper.FormatTime(dTSafe0V_Unplug, Units.milliseconds) + ", Limit: [<=650mS]");
                                        }
                                        #endregion
                                    }
                                }
                                else
                                {
                                    // Reached when the Vconn-local-removed marker is missing,
                                    // which means no unplug timing can be measured.
                                    testObj.TestResultObject.UpdateTestResult(TestResult.Error); testObj.TestResultObject.UpdateTestDesc("could not able to capture messages, verify capture and re-run if required.");
                                }
                            }
                        }
                        else
                        {
                            // One of the two data-line markers is missing, so none of the checks
                            // can be anchored.
                            testObj.TestResultObject.UpdateTestResult(TestResult.Error); testObj.TestResultObject.UpdateTestDesc("could not able to capture messages, verify capture and re-run if required.");
                        }

                    }
                    else
                    {
                        // The wait ended with no assertion messages collected at all.
                        testObj.TestResultObject.UpdateTestResult(TestResult.Error);
                        testObj.TestResultObject.UpdateTestDesc("could not able to capture messages, verify capture and re-run if required.");
                    }                  
                }

                else
                {
                    // Any other connector type gets NA, and the guarded stop step after the try
                    // block is skipped because no service was started.
                    testObj.TestResultObject.UpdateTestResult(TestResult.NA);
                    testObj.TestResultObject.UpdateTestDesc("Applicable only for TypeC-TypeC connector type devices");
                }
            }
            catch (Exception ex)
            {
                bRes = false;
                // Exceptions are logged with the method name; the cleanup below still runs because
                // it sits outside the try block.
                AppFrameWork.FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Full, "QC_Legacy_Factory : QC_LG_TC_16_Portable_Device_Removalfor_TypeC_ConnectorOnly() -> ", ex);
            }

            // Set just before Stop_Service so that call uses this delay.
            objtesterComm.m_StopServiceDelay = 5000;
            if ((ModuleHelper.QCconnector == QCconnectorType.TYPE_C) || (ModuleHelper.QCconnector == QCconnectorType.MICRO_B))
            {
                // Uses whatever capture window the fields hold at this point; the 0.0 and 15.0
                // bounds span the VBUS levels up to 13 V checked above.
                wvfmCaptur.Capture_WaveformImg(testObj, false, dStartCaptime_Sec, dStopCaptime_Sec, 0.0, 15.0, lstAttachedChannels);
                // objQcStopService is passed here; test 17 passes null at the same point.
                objtesterComm.Stop_Service(testObj.DisplayName, true, testObj, false, objQcStopService);
            }
            // Restores the sub-sample value that was lowered at the start of the test.
            objtesterComm.LSADC_FPGA_SUB_SAMPLE = 100;

            return bRes;
        }

        /// <summary>
        /// QC on sale legacy test case execution and Pass/Fail verification.
        /// <param name="testObj">The contructor object to be passed. (test case details)</param>
        public bool QC_LG_TC_17_Portable_Device_Reconnect_Timefor_TypeC_ConnectorOnly(TestCaseHelper.TestCaseDetails testObj)
        {
            // Callers get this false value back; pass, fail and error are written to
            // testObj.TestResultObject instead.
            bool bRes = false;
            // Same six channels as test 16; the list is reused for the waveform image after the
            // try block.
            List<LSADC_Channel> lstAttachedChannels = new List<LSADC_Channel>() { LSADC_Channel.VBUS, LSADC_Channel.D_Plus, LSADC_Channel.D_Minus, LSADC_Channel.CC1, LSADC_Channel.CC2, LSADC_Channel.VConnLocal };

            try
            {
                // Restored to 100 after the try block, whatever the outcome.
                objtesterComm.LSADC_FPGA_SUB_SAMPLE = 10;

                // Only Type-C runs this test, and the cleanup after the try block checks the same
                // condition.
                if (ModuleHelper.QCconnector == QCconnectorType.TYPE_C)
                {
                    objtesterComm.Start_Service(TestCaseHelper.ComplianceTestEnum.QC_LG_TC_17_Portable_Device_Reconnect_Timefor_TypeC_ConnectorOnly.DeclaredName(), lstAttachedChannels);
                    // Ra is configured before the Type-C connected and detected state is set, so
                    // the setting is in place when the attach is signalled.
                    if(ModuleHelper.Enable_Ra)
                        objTester.SetControllerConfiguration(ControllerConfigEnum.CONFIG_RA_PRESENT);
                    objTester.SetControllerConfiguration(ControllerConfigEnum.USB_DEVICE_TYPEC_CONNECTED_DETECTED);

                    // These tester messages are disabled before the DRP-attached configuration and
                    // the QC test configuration are sent.
                    List<TesterDisableMessages> lstlstTesterDisableMessages = new List<TesterDisableMessages>() 
                        { TesterDisableMessages.ASSERT_RD_ALL, TesterDisableMessages.BIST_CARRIER_MODE2, TesterDisableMessages.INVALID_DATAPACKET, TesterDisableMessages.UNHANDLED_MESSAGES };                                                    
                    
                    objTester.ConfigureTesterDisableMessages(lstlstTesterDisableMessages, false, true);
                    objTester.SetControllerConfiguration(ControllerConfigEnum.USB_DEVICE_TYPEC_DRP_ATTACHED_DEVICE);                   
                    objTester.QC_Legacy_Test_Configuration(ModuleHelper.getQCTestID(TestCaseHelper.ComplianceTestEnum.QC_LG_TC_17_Portable_Device_Reconnect_Timefor_TypeC_ConnectorOnly));

                    // This call goes through objtesterComm.objTester rather than objTester.
                    // Starting the Type-C source comes last, after every configuration step above.
                    objtesterComm.objTester.SetControllerConfiguration(ControllerConfigEnum.USB_SRC_START_TYPEC);
                    // Fixed wait with no early exit; the checks below use whatever CC-line and
                    // assertion messages were collected during it.
                    objtesterComm.WaitFor(25000);
                    // The test continues if either list has entries, because an assertion message
                    // can stand in for a missing attach message.
                    if (objtesterComm.m_StrmSrv.GetCCLineMsg.Count > 0 || objtesterComm.m_StrmSrv.GetAssertionMsgs.Count > 0)
                    {
                        // qcmsgCC is the attach marker; cc_line becomes the first CCDetach in the
                        // CC-line list, if any, and anchors the VBUS measurements.
                        PDMessage qcmsgCC = getAttachMsg(objtesterComm.m_StrmSrv.GetCCLineMsg); //get the cc_line message.
                        PDMessage cc_line = null;
                        for (int i = 0; i < objtesterComm.m_StrmSrv.GetCCLineMsg.Count; i++)
                        {
                            if (objtesterComm.m_StrmSrv.GetCCLineMsg[i].msgType == MsgType.CCDetach)
                            {
                                cc_line = objtesterComm.m_StrmSrv.GetCCLineMsg[i];
                                break;
                            }
                        }

                        // Fallback: with no attach message, the first assertion message is used
                        // instead.
                        if (qcmsgCC == null && objtesterComm.m_StrmSrv.GetAssertionMsgs.Count > 0)
                            qcmsgCC = objtesterComm.m_StrmSrv.GetAssertionMsgs[0];

                        // With no detach message, the attach (or fallback) marker becomes the
                        // reference time.
                        if (cc_line == null)
                            cc_line = qcmsgCC;

                        if (qcmsgCC != null)
                        {                          
                            // The out values are required by GetAverageValue but are not read
                            // later.
                            var  maxLv = 0.0;
                            var  minLv = 0.0;
                            var vbus_raise = 0.275;
                            // Average VBUS over a 0.1 s window placed 0.275 s after the reference
                            // message, taken as the voltage after reconnect.
                            var voltVbusRaiseVal = FWAppObj.FWHost.RTDataManager.GetAverageValue((int)LSADC_Channel.VBUS, cc_line.dStartTime + vbus_raise, 0.1 , out maxLv, out minLv , true);
                            // Two-step search: first a VBUS tick from 1 s before the reference
                            // using 0.8 V as the value, giving localdtime as the start of the
                            // rise; then from that time using 4.5 V, giving Trecon as the time
                            // VBUS reached near 5 V.
                            var localtics = FWAppObj.FWHost.RTDataManager.GetClockTickForValue((int)LSADC_Channel.VBUS, cc_line.dStartTime - 1, 10, 0.8, true);
                            var localdtime = FWAppObj.FWHost.RTDataManager.GetTimeForTicks(localtics);                          
                            localtics = FWAppObj.FWHost.RTDataManager.GetClockTickForValue((int)LSADC_Channel.VBUS, localdtime, 2, 4.5, true);
                            var Trecon = FWAppObj.FWHost.RTDataManager.GetTimeForTicks(localtics);
                            // If the first average is below 3 V, the rise came later than
                            // expected, so VBUS is averaged again over 0.1 s starting 0.1 s after
                            // Trecon.
                            if(voltVbusRaiseVal< 3)
                                voltVbusRaiseVal = FWAppObj.FWHost.RTDataManager.GetAverageValue((int)LSADC_Channel.VBUS, Trecon+0.1, 0.1, out maxLv, out minLv, true);

                            // The image window opens 0.5 s before the rise and lasts 1 s; for
                            // example, a rise at 4.000 s gives 3.500 s to 4.500 s. When no rise
                            // time is found, both bounds become 0.
                            if (localdtime > 0)
                            {
                                dStartCaptime_Sec = localdtime - 0.5;
                            }
                            else dStartCaptime_Sec = 0;


                            if (dStartCaptime_Sec> 0)
                            {
                                dStopCaptime_Sec = dStartCaptime_Sec + 1.0;
                            }
                            else
                                dStopCaptime_Sec = 0;

                            // The voltage check comes first: anything outside 4 to 6 V fails, and
                            // the timing is not reported.
                            if (voltVbusRaiseVal < 4 || voltVbusRaiseVal > 6)
                            {
                                testObj.TestResultObject.UpdateTestResult(TestResult.Fail);
                                testObj.TestResultObject.UpdateTestDesc("DUT could not set VBUS voltage to 5V while reconnect.");
                            }                               
                            else if ( Trecon - localdtime > 0.275 )
                            {
                                testObj.TestResultObject.UpdateTestResult(TestResult.Fail);
                                testObj.TestResultObject.UpdateTestDesc("Measured VBUS raise is : " + ModuleHelper.FormatTime(Math.Abs(Trecon - localdtime), Units.milliseconds) + ", Limit:[<=275mS].");
                            }                            
                            else
                            {
                                testObj.TestResultObject.UpdateTestResult(TestResult.Success);
                                testObj.TestResultObject.UpdateTestDesc("Measured VBUS raise is : " + ModuleHelper.FormatTime(Math.Abs(Trecon - localdtime), Units.milliseconds) + ", Limit:[<=275mS].");
                            }
                        }
                        else
                        {
                            // Neither the attach nor a fallback assertion message was found.
                            testObj.TestResultObject.UpdateTestResult(TestResult.Fail);
                            testObj.TestResultObject.UpdateTestDesc("DUT failed to reconnect, verify setup and re-run if required.");
                        }
                    }
                    else
                    {
                        // Nothing at all was collected during the 25000 wait.
                        testObj.TestResultObject.UpdateTestResult(TestResult.Fail);
                        testObj.TestResultObject.UpdateTestDesc("DUT failed to reconnect, verify setup and re-run if required.");
                    }
                }
                else
                {
                    // Micro-B and other connector types are reported as NA and start no service.
                    testObj.TestResultObject.UpdateTestResult(TestResult.NA);
                    testObj.TestResultObject.UpdateTestDesc("Applicable only for TypeC-TypeC connector type devices");
                }
            }
            catch (Exception ex)
            {
                bRes = false;
                // Logged only; the stop step below still runs for Type-C.
                AppFrameWork.FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Full, "QC_Legacy_Factory : QC_LG_TC_17_Portable_Device_Reconnect_Timefor_TypeC_ConnectorOnly() -> ", ex);
            }

            if (ModuleHelper.QCconnector == QCconnectorType.TYPE_C)
            {
                // The 0.0 to 6.0 bounds fit the roughly 5 V reconnect level checked above.
                wvfmCaptur.Capture_WaveformImg(testObj, false, dStartCaptime_Sec, dStopCaptime_Sec, 0.0, 6.0, lstAttachedChannels);
                // Unlike test 16, this test passes null as the last argument and sets no stop
                // delay.
                objtesterComm.Stop_Service(testObj.DisplayName, true, testObj, false, null);
            }
            // Restores the sub-sample value that was lowered at the start of the test.
            objtesterComm.LSADC_FPGA_SUB_SAMPLE = 100;

            return bRes;
        }

        /// <summary>
        /// QC on sale legacy test case execution and Pass/Fail verification.
        /// </summary>
        public bool ExecuteQCLegacy_PD_phy_Error_Rej()
        {
            // Returned as false on every path; each test's result is stored in its own
            // TestResultObject.
            bool bRes = false;
            try
            {
                                
                // Tests run in list order; only selected entries whose enum is test 18, 19 or 20
                // are executed.
                if (ModuleHelper.TestCaseList.Count > 0)
                {
                    for (int i = 0; i < ModuleHelper.TestCaseList.Count; i++)
                    {
                        TestCaseDetails testObj = ModuleHelper.TestCaseList[i];
                        // Checked before each entry, so a stop request ends the loop between
                        // tests, never during one.
                        if (FWAppObj.FWHost.StopRunSequence) { return false; }
                        if (testObj.IsSelected)
                        {
                            // Each enum matches at most one of these three checks, so an entry
                            // runs one test at most.
                            if (testObj.TestCaseEnum == ComplianceTestEnum.QC_LG_TC_18_Square_Wave_Error_Rejection) 
                            {
                                // Start and end log entries bracket the test, and PD is disabled
                                // on the tester before each one. The return value of the test
                                // method is ignored.
                                objtesterComm.DebugLogging(testObj.DisplayName, true, DateTime.Now.ToLongTimeString(), testObj, false);
                                SetTester_Disable_PD();
                                QC_LG_TC_18_Square_Wave_Error_Rejection(testObj);
                                objtesterComm.DebugLogging(testObj.DisplayName, false, DateTime.Now.ToLongTimeString(), testObj, false);
                            }
                            if (testObj.TestCaseEnum == ComplianceTestEnum.QC_LG_TC_19_External_Short_Error_Rejection)
                            {
                                objtesterComm.DebugLogging(testObj.DisplayName, true, DateTime.Now.ToLongTimeString(), testObj, false);
                                SetTester_Disable_PD();
                                QC_LG_TC_19_External_Short_Error_Rejection(testObj);
                                objtesterComm.DebugLogging(testObj.DisplayName, false, DateTime.Now.ToLongTimeString(), testObj, false);
                            }
                            if (testObj.TestCaseEnum == ComplianceTestEnum.QC_LG_TC_20_Recovery_from_External_Short) 
                            {
                                objtesterComm.DebugLogging(testObj.DisplayName, true, DateTime.Now.ToLongTimeString(), testObj, false);
                                SetTester_Disable_PD();
                                QC_LG_TC_20_Recovery_from_External_Short(testObj);
                                objtesterComm.DebugLogging(testObj.DisplayName, false, DateTime.Now.ToLongTimeString(), testObj, false);
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                bRes = false;
                AppFrameWork.FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Full, "QC_Legacy_Factory : ExecuteQCLegacy_PD_phy_Error_Rej() -> ", ex);
            }

            return bRes;
        }

        /// <summary>
        /// Start/stop tester services, issue tester commands and check for pass/fail.
        /// <param name="testObj">The contructor object to be passed. (test case details)</param>
        /// </summary>
        public bool QC_LG_TC_18_Square_Wave_Error_Rejection(TestCaseHelper.TestCaseDetails testObj)
        {
            // Callers get this false value back; the outcome is carried only by
            // testObj.TestResultObject.
            bool bRes = false;
            // Four channels are streamed here, and the same list is later given to the waveform
            // capture.
            List<LSADC_Channel> lstAttachedChannels = new List<LSADC_Channel>() { LSADC_Channel.VBUS, LSADC_Channel.D_Plus, LSADC_Channel.CC2, LSADC_Channel.VConnLocal };
            try
            {
                // This test does not change LSADC_FPGA_SUB_SAMPLE, so it runs with whatever value
                // is current.
                objtesterComm.Start_Service(TestCaseHelper.ComplianceTestEnum.QC_LG_TC_18_Square_Wave_Error_Rejection.DeclaredName(), lstAttachedChannels);

                // ShowPopUpIfPowerBank is called only when iqcDut_Type is 1, after the service
                // starts and before the tester configuration is sent.
                if(iqcDut_Type == 1 )
                ShowPopUpIfPowerBank();
            
                objTester.QC_Legacy_Test_Configuration(ModuleHelper.getQCTestID(TestCaseHelper.ComplianceTestEnum.QC_LG_TC_18_Square_Wave_Error_Rejection));
                /////// 3 dataline r timing messages expected explicit handling required in gui due to delay/different value from gui test parameter 
                WaitforQCMessages(m_DatalineDelay, Datachannelmsg.CommandServiceP, ChanelOpermsg.NegotiatedDataLines, 3); 
                // Every check in this block reads from the assertion messages collected during the
                // wait.
                if (objtesterComm.m_StrmSrv.GetAssertionMsgs.Count > 0)
                {
                    PDMessage qcmsgDplus = getQCLegacyMsg(objtesterComm.m_StrmSrv.GetAssertionMsgs, Datachannelmsg.CommandServiceP, ChanelOpermsg.Valid_Voltage);
                    if (qcmsgDplus != null)
                    {
                        // The image window covers the whole pulse sequence: 0.5 s before the D+
                        // Valid_Voltage marker for 8 s, for example 2.500 s to 10.500 s for a
                        // marker at 3.000 s.
                        dStartCaptime_Sec = qcmsgDplus.dStartTime - 0.5;
                        dStopCaptime_Sec = dStartCaptime_Sec + 8;

                        // When ValidateDatalines returns false, none of the VBUS checks below run,
                        // but the VBUS drop check further down still does.
                        if (ValidateDatalines(testObj.TestResultObject, qcmsgDplus, ChanelOpermsg.Valid_Voltage, Datachannelmsg.CommandServiceP))
                        {
                            double maxLv = 0;
                            double minLv = 0;
                            // VBUS is averaged over 10 ms starting 60 ms after the marker; values
                            // below 4.75 V fail.
                            var vlt = FWAppObj.FWHost.RTDataManager.GetAverageValue((int)LSADC_Channel.VBUS, qcmsgDplus.dStartTime + 0.060, 0.010, out maxLv, out minLv , true);
                            if (vlt < 4.75)
                            {
                                testObj.TestResultObject.UpdateTestResult(TestResult.Fail);
                                testObj.TestResultObject.UpdateTestDesc("VBUS voltage  was not maintaining with 5V.");
                            }
                            else
                            {
                                testObj.TestResultObject.UpdateTestResult(TestResult.Success);
                                testObj.TestResultObject.UpdateTestDesc("VBUS voltage after D+ 0.6V is:  (" + ModuleHelper.FormatVolt(vlt) + ") Limit[4.75~5.5V].");
                            }

                            // The marker after the D+ pulses; its VBUS average is checked only
                            // when ValidatePulses accepts the collected messages.
                            qcmsgDplus = getQCLegacyMsg(objtesterComm.m_StrmSrv.GetAssertionMsgs, Datachannelmsg.CommandServiceP, ChanelOpermsg.NegotiatedDataLines2);

                            if (ValidatePulses(testObj.TestResultObject, objtesterComm.m_StrmSrv.GetAssertionMsgs, Datachannelmsg.CommandServiceP))
                            {
                                if (qcmsgDplus != null)
                                {
                                    vlt = FWAppObj.FWHost.RTDataManager.GetAverageValue((int)LSADC_Channel.VBUS, qcmsgDplus.dStartTime + 0.060, 0.010, out maxLv, out minLv, true);
                                    if (vlt < 4.75)
                                    {
                                        testObj.TestResultObject.UpdateTestResult(TestResult.Fail);
                                        testObj.TestResultObject.UpdateTestDesc("VBUS voltage  was not maintaining with 5V.");
                                    }
                                    else
                                    {
                                        testObj.TestResultObject.UpdateTestResult(TestResult.Success);
                                        testObj.TestResultObject.UpdateTestDesc("VBUS voltage after D+ Pulses is:(" + ModuleHelper.FormatVolt(vlt) + ") Limit[4.75~5.5V].");
                                    }
                                }
                            }
                            // The NegotiatedOther marker is checked the same way, 10 ms of VBUS
                            // from 60 ms after it with a 4.75 V floor, after its own
                            // ValidatePulses call.
                            if (ValidatePulses(testObj.TestResultObject, objtesterComm.m_StrmSrv.GetAssertionMsgs, Datachannelmsg.CommandServiceP))
                            {
                                qcmsgDplus = getQCLegacyMsg(objtesterComm.m_StrmSrv.GetAssertionMsgs, Datachannelmsg.CommandServiceP, ChanelOpermsg.NegotiatedOther);
                                if (qcmsgDplus != null)
                                {
                                    vlt = FWAppObj.FWHost.RTDataManager.GetAverageValue((int)LSADC_Channel.VBUS, qcmsgDplus.dStartTime + 0.060, 0.010, out maxLv, out minLv, true);
                                    if (vlt < 4.75)
                                    {
                                        testObj.TestResultObject.UpdateTestResult(TestResult.Fail);
                                        testObj.TestResultObject.UpdateTestDesc("VBUS voltage  was not maintaining with 5V.");
                                    }
                                    else
                                        testObj.TestResultObject.UpdateTestResult(TestResult.Success);
                                }
                            }
                        }
                        
                    }
                    else
                    {
                        // The D+ Valid_Voltage marker is missing, so no capture window is set from
                        // this run.
                        testObj.TestResultObject.UpdateTestResult(TestResult.Error);
                        testObj.TestResultObject.UpdateTestDesc("could not able to capture messages, verify capture and re-run if required.");
                    }

                    // Runs whenever any assertion messages exist, even after the error above, and
                    // spans the first to the last message's start time; for example, messages at
                    // 3.0 s and 9.2 s give that 6.2 s range.
                    ValidateVBUSDrop(testObj.TestResultObject, objtesterComm.m_StrmSrv.GetAssertionMsgs[0].dStartTime, objtesterComm.m_StrmSrv.GetAssertionMsgs[objtesterComm.m_StrmSrv.GetAssertionMsgs.Count - 1].dStartTime);
                }
                else
                {
                    // The wait ended with no assertion messages at all.
                    testObj.TestResultObject.UpdateTestResult(TestResult.Error);
                    testObj.TestResultObject.UpdateTestDesc("could not able to capture messages, verify capture and re-run if required.");
                }
            }

            catch (Exception ex)
            {
                bRes = false;
                // Logged only; the capture and stop below still run.
                AppFrameWork.FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Full, "QC_Legacy_Factory : QC_LG_TC_18_Square_Wave_Error_Rejection() -> ", ex);
            }

            // The 3.0 to 6.0 bounds focus on the 5 V region that the checks above hold VBUS to.
            wvfmCaptur.Capture_WaveformImg(testObj, false, dStartCaptime_Sec, dStopCaptime_Sec, 3.0, 6.0, lstAttachedChannels);
            // Called unconditionally because Start_Service is always called at the start of this
            // test.
            objtesterComm.Stop_Service(testObj.DisplayName, true, testObj, false, null);
            return bRes;
        }

        /// <summary>
        /// External short error rejection - short d+ annd d- and ensure vbus is maintained at 5v.
        /// <param name="testObj">The contructor object to be passed. (test case details)</param>
        /// </summary>
        public bool QC_LG_TC_19_External_Short_Error_Rejection(TestCaseHelper.TestCaseDetails testObj)
        {
            // Callers get this false value back; the outcome is carried only by
            // testObj.TestResultObject.
            bool bRes = false;

            // Four channels are streamed here, and the same list is later given to the waveform
            // capture.
            List<LSADC_Channel> lstAttachedChannels = new List<LSADC_Channel>() { LSADC_Channel.VBUS, LSADC_Channel.D_Plus, LSADC_Channel.CC2, LSADC_Channel.VConnLocal };

            try
            {
                objtesterComm.Start_Service(TestCaseHelper.ComplianceTestEnum.QC_LG_TC_19_External_Short_Error_Rejection.DeclaredName(), lstAttachedChannels);
                objTester.QC_Legacy_Test_Configuration(ModuleHelper.getQCTestID(TestCaseHelper.ComplianceTestEnum.QC_LG_TC_19_External_Short_Error_Rejection));

                // Blocks until one Valid_Voltage message arrives on CommandServiceP, with
                // m_DatalineDelay bounding the wait.
                WaitforQCMessages(m_DatalineDelay, Datachannelmsg.CommandServiceP, ChanelOpermsg.Valid_Voltage, 1);             
                if (objtesterComm.m_StrmSrv.GetAssertionMsgs.Count > 0)
                {
                    // A NegotiatedPowerLevel marker is taken as proof that the tester applied the
                    // short; without it the test reports a tester error.
                    PDMessage qcmsgDplus = getQCLegacyMsg(objtesterComm.m_StrmSrv.GetAssertionMsgs, Datachannelmsg.CommandServiceP, ChanelOpermsg.NegotiatedPowerLevel);
                    if (qcmsgDplus != null)
                    {
                        PDMessage qcmsgDminus = getQCLegacyMsg(objtesterComm.m_StrmSrv.GetAssertionMsgs, Datachannelmsg.CommandServiceP, ChanelOpermsg.Valid_Voltage);
                        if (qcmsgDminus != null)
                        {
                            // The window opens 0.2 s before the Valid_Voltage marker and runs 2 s,
                            // for example 1.800 s to 3.800 s for a marker at 2.000 s.
                            dStartCaptime_Sec = qcmsgDminus.dStartTime - 0.2;
                            dStopCaptime_Sec = dStartCaptime_Sec + 2.0;
                            if (ValidateDatalines(testObj.TestResultObject, qcmsgDminus, ChanelOpermsg.Valid_Voltage, Datachannelmsg.CommandServiceP))
                            {
                                double maxLv = 0;
                                double minLv = 0;
                                // VBUS is averaged over 10 ms starting 2 s after the marker; the
                                // result must stay within 4.75 to 5.5 V.
                                var vlt = FWAppObj.FWHost.RTDataManager.GetAverageValue((int)LSADC_Channel.VBUS, qcmsgDminus.dStartTime + 2, 0.01, out maxLv, out minLv , true);

                                // For example, 5.05 V passes, while 4.60 V or 5.70 V fails.
                                if (vlt < 4.75 || vlt > 5.5)
                                {
                                    testObj.TestResultObject.UpdateTestResult(TestResult.Fail);
                                    testObj.TestResultObject.UpdateTestDesc("VBUS voltage  was not maintaining with 5V.");
                                }
                                else
                                {
                                    testObj.TestResultObject.UpdateTestResult(TestResult.Success);
                                    testObj.TestResultObject.UpdateTestDesc("VBUS voltage for 2s after applying D+ voltage to 0.6V is [" + ModuleHelper.FormatVolt(vlt) + "].");
                                }
                            }
                        }
                        else
                        {
                            // The Valid_Voltage marker is missing even though the short was
                            // detected.
                            testObj.TestResultObject.UpdateTestResult(TestResult.Error);
                            testObj.TestResultObject.UpdateTestDesc("could not able to capture messages, verify capture and re-run if required.");
                        }
                    }
                    else
                    {
                        // No NegotiatedPowerLevel marker was found, so the tester did not register
                        // the short.
                        testObj.TestResultObject.UpdateTestResult(TestResult.Error);
                        testObj.TestResultObject.UpdateTestDesc("Tester could not externally shorted D+ and D-.");
                    }
                    // Runs whenever assertion messages exist, whatever the outcome above, and
                    // spans the first to the last message's start time.
                    ValidateVBUSDrop(testObj.TestResultObject, objtesterComm.m_StrmSrv.GetAssertionMsgs[0].dStartTime, objtesterComm.m_StrmSrv.GetAssertionMsgs[objtesterComm.m_StrmSrv.GetAssertionMsgs.Count - 1].dStartTime);
                }
                else
                {
                    // The wait ended with no assertion messages at all.
                    testObj.TestResultObject.UpdateTestResult(TestResult.Error);
                    testObj.TestResultObject.UpdateTestDesc("could not able to capture messages, verify capture and re-run if required.");
                }
            }
            catch (Exception ex)
            {
                bRes = false;
                // Logged only; the capture and stop below still run.
                AppFrameWork.FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Full, "QC_Legacy_Factory : QC_LG_TC_19_External_Short_Error_Rejection() -> ", ex);
            }
            // The 0.0 to 6.0 bounds fit the 5 V level this test holds VBUS to.
            wvfmCaptur.Capture_WaveformImg(testObj, false, dStartCaptime_Sec, dStopCaptime_Sec, 0.0, 6.0, lstAttachedChannels);
            // Called unconditionally because Start_Service is always called at the start of this
            // test.
            objtesterComm.Stop_Service(testObj.DisplayName, true, testObj, false, null);
            return bRes;
        }
        #endregion
    }
}
