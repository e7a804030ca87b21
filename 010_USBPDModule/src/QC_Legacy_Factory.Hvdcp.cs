/*
 * Runs the selected legacy QC test cases on the device under test and records a passed, failed or
 * incomplete result and a description on each test's result object. ExecuteQCLegacy_HVDCP walks
 * the shared test case list in order and sends each selected case to its test method after turning
 * PD off on the tester. Each test method starts a streaming service on its own list of ADC
 * channels, configures the tester with the test's ID and waits for dataline messages. It then
 * checks the captured assertion messages and averaged channel samples against fixed limits,
 * falling back to board calibration limits where a value is out of range. Every test method shown
 * shares the dStartCaptime_Sec and dStopCaptime_Sec fields for the waveform image, and it captures
 * the image and stops the service after its try block, so both steps still run when a check
 * throws.
 */
using System;
using System.Collections.Generic;
using AppFrameWork;
using TestCaseHelper;
using System.Windows;
using System.Windows.Forms;
using BeltaRex;
using SelvaDex;
using NorveVo;
using CalibLibrary;
using AppFrameWork.WebAppModels.Thunderbolt;

namespace USB_PDModule
{
    public partial class QC_Legacy_Factory
    {
        /// <summary>
        /// Goes through every entry of ModuleHelper.TestCaseList in list order. A selected case
        /// whose enum matches one of the four legacy tests runs between a start and an end debug
        /// log entry. Each test is a separate if rather than else-if, but a case holds one enum
        /// value, so at most one test runs per entry. An exception that escapes the loop is logged
        /// and ends the whole run with false.
        /// </summary>
        public bool ExecuteQCLegacy_HVDCP()
        {
            bool bRetVal = false;
            try
            {
                // With an empty list nothing runs and the method returns false.
                if (ModuleHelper.TestCaseList.Count > 0)
                {
                    for (int TestIndex = 0; TestIndex < ModuleHelper.TestCaseList.Count; TestIndex++)
                    {
                        TestCaseDetails TestObj = ModuleHelper.TestCaseList[TestIndex];
                        // The stop flag is read only between test cases, so a stop request lets
                        // the current test finish and then skips every remaining case.
                        if (FWAppObj.FWHost.StopRunSequence)
                        {
                            return false;
                        }
                        if (TestObj.IsSelected)
                        {
                            if (TestObj.TestCaseEnum == ComplianceTestEnum.QC_Legacy_1_sec_Glitch)
                            {
                                objtesterComm.DebugLogging(TestObj.DisplayName, true, DateTime.Now.ToLongTimeString(), TestObj, false);

                                // PD is turned off before each test starts;
                                // One_Second_Glitch_Filter turns it off again after its service
                                // has started.
                                SetTester_Disable_PD();
                                One_Second_Glitch_Filter(TestObj);

                                objtesterComm.DebugLogging(TestObj.DisplayName, false, DateTime.Now.ToLongTimeString(), TestObj, false);
                            }
                            if (TestObj.TestCaseEnum == ComplianceTestEnum.QC_Legacy_RDCP_DAT)
                            {
                                objtesterComm.DebugLogging(TestObj.DisplayName, true, DateTime.Now.ToLongTimeString(), TestObj, false);

                                SetTester_Disable_PD();
                                Rdcp_dat(TestObj);

                                objtesterComm.DebugLogging(TestObj.DisplayName, false, DateTime.Now.ToLongTimeString(), TestObj, false);
                            }
                            if (TestObj.TestCaseEnum == ComplianceTestEnum.QC_Legacy_RDM_DWN)
                            {
                                objtesterComm.DebugLogging(TestObj.DisplayName, true, DateTime.Now.ToLongTimeString(), TestObj, false);

                                SetTester_Disable_PD();
                                Rdm_dwn(TestObj);

                                objtesterComm.DebugLogging(TestObj.DisplayName, false, DateTime.Now.ToLongTimeString(), TestObj, false);
                            }
                            if (TestObj.TestCaseEnum == ComplianceTestEnum.QC_Legacy_RDAT_AND_PDT_leakeageSpec)
                            {
                                objtesterComm.DebugLogging(TestObj.DisplayName, true, DateTime.Now.ToLongTimeString(), TestObj, false);

                                SetTester_Disable_PD();
                                Rdat_lkg(TestObj);

                                objtesterComm.DebugLogging(TestObj.DisplayName, false, DateTime.Now.ToLongTimeString(), TestObj, false);

                                // The run blocks on this OK-only message, so the next selected
                                // test starts only after the operator has replugged the device as
                                // asked.
                                FWAppObj.FWHost.ShowMessage("Please replug the DUT to the C2-Gen2 controller and click OK.", FWAppObj.FWHost.AppDisplayName, MessageBoxButtons.OK, MessageBoxIcon.Information);
                            }
                        }
                    }
                }
            }
            catch (Exception Ex)
            {
                bRetVal = false;
                // The logged prefix names this method so that errors can be traced to the dispatch
                // loop and not to a single test.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "QC_Legacy_Factory : ExecuteQCLegacy_HVDCP() -> ", Ex);
            }
            return bRetVal;
        }

        /// <summary>
        /// Passes when, after the first off-both received-data message, channel 7 starts at or
        /// above 0.25 and its 0.25 crossing comes between 0.9 s and 1.6 s after that message.
        /// Missing messages give INCOMPLETE. A failed float or dataline check skips the timing
        /// check, but the VBUS drop check still runs whenever any message was captured.
        /// </summary>
        public bool One_Second_Glitch_Filter(TestCaseDetails testObj)
        {
            bool bRetVal = false;
            // The same channel list feeds the streaming service and the waveform image, so adding
            // a channel here shows it in both.
            List<LSADC_Channel> chkGraph = new List<LSADC_Channel>() { LSADC_Channel.LSADC_CH3, LSADC_Channel.LSADC_CH0, LSADC_Channel.LSADC_CH6, LSADC_Channel.LSADC_CH7 };
            try
            {
                // The assertion messages read below come from objtesterComm.m_StrmSrv, which this
                // call starts under the test's declared name.
                objtesterComm.Start_Service(ComplianceTestEnum.QC_Legacy_1_sec_Glitch.DeclaredName(), chkGraph,false,false);

                // When iqcDut_Type is 1, a popup is shown before the tester is configured, so the
                // operator answers it before any messages are expected.
                if(iqcDut_Type == 1)
                {
                    ShowPopUpIfPowerBank();
                }
                       

                SetTester_Disable_PD();

                // ModuleHelper.getQCTestID maps the enum value to the ID the tester is configured
                // with.
                objTester.QC_Legacy_Test_Configuration(ModuleHelper.getQCTestID(ComplianceTestEnum.QC_Legacy_1_sec_Glitch));
                // The wait is made with m_DatalineDelay, RCVDATA, ONBOTH and 3, while the message
                // lookups below ask for OFFBOTH messages.
                WaitforQCMessages(m_DatalineDelay, Datachannelmsg.RCVDATA, ChanelOpermsg.ONBOTH, 3);
                // An empty message list marks the test INCOMPLETE and also skips the VBUS drop
                // check, which needs a first and a last message.
                if (objtesterComm.m_StrmSrv.GetAssertionMsgs.Count > 0)
                {
                    // The RDCP float and the first two RCVDATA floats must all validate before the
                    // timing checks run; if any of them fails, this method writes no result of its
                    // own.
                    if (validateFloat(testObj.TestResultObject, objtesterComm.m_StrmSrv.GetAssertionMsgs, Datachannelmsg.RDCP, 0))
                    {
                        if (validateFloat(testObj.TestResultObject, objtesterComm.m_StrmSrv.GetAssertionMsgs, Datachannelmsg.RCVDATA, 0))
                        {
                            if (validateFloat(testObj.TestResultObject, objtesterComm.m_StrmSrv.GetAssertionMsgs, Datachannelmsg.RCVDATA, 1))
                            {
                                double dRDATMinResistance = 1.5;
                                double dRDATMaxResistance = 2.2;

                                //Start of Check 1

                                PDMessage rcvDataMsg = getQCLegacyMsg(objtesterComm.m_StrmSrv.GetAssertionMsgs, Datachannelmsg.RCVDATA, ChanelOpermsg.OFFBOTH, 0, 0);
                                // The first off-both RCVDATA message anchors both the image window
                                // and the channel 7 timing; if it is not found the test is
                                // INCOMPLETE.
                                if (rcvDataMsg != null)
                                {
                                    // The capture window starts 0.2 s before the message and lasts
                                    // 2 s. For example, a message at 3.0 s gives an image from 2.8
                                    // s to 4.8 s. If rcvDataMsg is null these fields keep the values
                                    // from an earlier test, and the image uses that window.
                                    dStartCaptime_Sec = rcvDataMsg.dStartTime - 0.2;
                                    dStopCaptime_Sec = dStartCaptime_Sec + 2;

                                    // When ValidateDatalines returns false, Check 2 is skipped and
                                    // this method writes no result of its own.
                                    if (ValidateDatalines(testObj.TestResultObject, rcvDataMsg, ChanelOpermsg.OFFBOTH, Datachannelmsg.RCVDATA))
                                    {
                                        //start of Check 2

                                        double dMax = 0;
                                        double dMin = 0;
                                        // Channel 7 is averaged at message time plus 0.005 s, with
                                        // 0.01 passed as the window; the dMax and dMin outputs are
                                        // not used.
                                        double dVolt = FWAppObj.FWHost.RTDataManager.GetAverageValue((int)LSADC_Channel.LSADC_CH7, rcvDataMsg.dStartTime + 0.005, 0.01, out dMax, out dMin, true);
                                        // A starting level below 0.25 fails at once, with the same
                                        // description as a crossing outside the time limits.
                                        if (dVolt >= 0.25)
                                        {
                                            // The tick at which channel 7 reaches 0.25 is looked
                                            // up from the message start time, with 2 and 0.25
                                            // passed in, and is then turned into a time in
                                            // seconds.
                                            long id = FWAppObj.FWHost.RTDataManager.GetClockTickForValue((int)LSADC_Channel.LSADC_CH7, rcvDataMsg.dStartTime, 2, 0.25);
                                            double dDm0TimeStamp = FWAppObj.FWHost.RTDataManager.GetTimeForTicks(id);

                                            // Example: with a message at 3.0 s, a crossing at 4.2
                                            // s gives 1.2 s and passes; a crossing at 3.5 s gives
                                            // 0.5 s and fails. Both ends of the 0.9 to 1.6 s range
                                            // count as a pass.
                                            if (dDm0TimeStamp - rcvDataMsg.dStartTime <= 1.6 && dDm0TimeStamp - rcvDataMsg.dStartTime >= 0.9)
                                            {
                                                testObj.TestResultObject.UpdateTestResult(TestResult.PASSED);
                                                // The measured delay is formatted by
                                                // ModuleHelper.FormatTime; the limit text is fixed
                                                // and is not built from the bounds checked above.
                                                testObj.TestResultObject.UpdateTestDesc("D- time after D+ 0.6V :(" + ModuleHelper.FormatTime(dDm0TimeStamp - rcvDataMsg.dStartTime) + ") Limit [1s ~ 1.5s]");
                                            }
                                            else
                                            {
                                                testObj.TestResultObject.UpdateTestResult(TestResult.FAILED);
                                                testObj.TestResultObject.UpdateTestDesc("D- was not maintianing 0.6v in between Tglitch_bc_Done min and Tglitch_bc_Done max ");
                                            }
                                        }
                                        else
                                        {
                                            testObj.TestResultObject.UpdateTestResult(TestResult.FAILED);
                                            testObj.TestResultObject.UpdateTestDesc("D- was not maintianing 0.6v in between Tglitch_bc_Done min and Tglitch_bc_Done max ");
                                        }
                                        //End of Check 2

                                    }
                                }
                                else
                                {
                                    testObj.TestResultObject.UpdateTestResult(TestResult.INCOMPLETE);
                                    testObj.TestResultObject.UpdateTestDesc("could not able to capture messages, verify capture and re-run if required.");
                                }

                                //End of Check 1
                            }
                        }
                    }

                    //Start of Check 3

                    ValidateVBUSDrop(testObj.TestResultObject, objtesterComm.m_StrmSrv.GetAssertionMsgs[0].dStartTime, objtesterComm.m_StrmSrv.GetAssertionMsgs[objtesterComm.m_StrmSrv.GetAssertionMsgs.Count - 1].dStartTime);

                    //End of Check 3
                }
                else
                {
                    // Reached only when no assertion message was captured.
                    testObj.TestResultObject.UpdateTestResult(TestResult.INCOMPLETE);
                    testObj.TestResultObject.UpdateTestDesc("could not able to capture messages, verify capture and re-run if required.");
                }

            }
            catch (Exception Ex)
            {
                // bRetVal is already false; the exception is logged, and the image and service
                // stop below still run.
                bRetVal = false;
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "QC_Legacy_Factory : One_Second_Glitch_Filter() -> ", Ex);
            }
            //Capture Waveform
            wvfmCaptur.Capture_WaveformImg(testObj, false, dStartCaptime_Sec, dStopCaptime_Sec, 0, 0, chkGraph);

            // The service is stopped only after the image is captured. This call also passes false
            // and objQcStopService, while the other two tests use the three-argument form.
            objtesterComm.Stop_Service(testObj.DisplayName, true, testObj,false, objQcStopService);
            return bRetVal;
        }

        /// <summary>
        /// Works out a resistance as the absolute voltage difference between channels 6 and 7
        /// divided by the channel 8 reading, sampled 0.5 s after the second off-both RCVDATA
        /// message. It then subtracts a compensation and takes the absolute value. Example: 0.60
        /// and 0.55 with 0.0005 give 100, minus 16.5 gives 83.5, which passes against the 200
        /// limit. Missing messages give INCOMPLETE.
        /// </summary>
        public bool Rdcp_dat(TestCaseDetails testObj)
        {
            bool bRetVal = false;
            List<LSADC_Channel> ChkGraph = new List<LSADC_Channel>() { LSADC_Channel.LSADC_CH3, LSADC_Channel.LSADC_CH6, LSADC_Channel.LSADC_CH8, LSADC_Channel.LSADC_CH7 };
            try
            {
                // Calibration stores the compensation in hundredths, so a stored 1650 gives 16.5;
                // a stored value of zero or less keeps the default of 16.5.
                double dCompensationResistance = 16.5;
                if (PD_Helper.BoardCaliData.QC_Leagecy.RDCP_DAT_RES_COMPENSATION > 0)
                {
                    int res = PD_Helper.BoardCaliData.QC_Leagecy.RDCP_DAT_RES_COMPENSATION;
                    dCompensationResistance = (res / 100.0);
                }

                objtesterComm.Start_Service(ComplianceTestEnum.QC_Legacy_RDCP_DAT.DeclaredName(), ChkGraph,false,false);

                if (iqcDut_Type == 1)
                {
                    ShowPopUpIfPowerBank();
                }

                objTester.QC_Legacy_Test_Configuration(ModuleHelper.getQCTestID(ComplianceTestEnum.QC_Legacy_RDCP_DAT));
                // Unlike the glitch test, this wait asks for OFFBOTH.
                WaitforQCMessages(m_DatalineDelay, Datachannelmsg.RCVDATA, ChanelOpermsg.OFFBOTH, 3);
                if (objtesterComm.m_StrmSrv.GetAssertionMsgs.Count > 0)
                {
                    // A failed RDCP float check writes no result here, but the image capture and
                    // service stop after the try block still run.
                    if (validateFloat(testObj.TestResultObject, objtesterComm.m_StrmSrv.GetAssertionMsgs, Datachannelmsg.RDCP, 0))
                    {
                        double dVbusMin = 1.5;
                        double dVbusMax = 2.2;
                        // The first off-both RCVDATA message (last argument 0) is only validated;
                        // the sampling time comes from the second one, looked up below with last
                        // argument 1.
                        PDMessage msg = getQCLegacyMsg(objtesterComm.m_StrmSrv.GetAssertionMsgs, Datachannelmsg.RCVDATA, ChanelOpermsg.OFFBOTH, 0, 0);
                        if (msg != null)
                        {
                            if (ValidateDatalines(testObj.TestResultObject, msg, ChanelOpermsg.OFFBOTH, Datachannelmsg.RCVDATA))
                            {
                                if (validateFloat(testObj.TestResultObject, objtesterComm.m_StrmSrv.GetAssertionMsgs, Datachannelmsg.RCVDATA, 0))
                                {
                                    if (validateFloat(testObj.TestResultObject, objtesterComm.m_StrmSrv.GetAssertionMsgs, Datachannelmsg.RCVDATA, 1))
                                    {
                                        // msg is reused, so from here on it refers to the second
                                        // off-both RCVDATA message, and its start time anchors all
                                        // three samples.
                                        msg = getQCLegacyMsg(objtesterComm.m_StrmSrv.GetAssertionMsgs, Datachannelmsg.RCVDATA, ChanelOpermsg.OFFBOTH, 0, 1);
                                        if (msg != null)
                                        {
                                            if (ValidateDatalines(testObj.TestResultObject, msg, ChanelOpermsg.OFFBOTH, Datachannelmsg.RCVDATA))
                                            {
                                                double dMax = 0;
                                                double dMin = 0;
                                                // All three channels are averaged at the same time,
                                                // message start plus 0.5 s, with 0.01 passed as the
                                                // window; dMax and dMin are overwritten by each call
                                                // and are not read.
                                                double dVolts1 = FWAppObj.FWHost.RTDataManager.GetAverageValue((int)LSADC_Channel.LSADC_CH6, msg.dStartTime + 0.5, 0.01, out dMax, out dMin, true);
                                                double dVolts2 = FWAppObj.FWHost.RTDataManager.GetAverageValue((int)LSADC_Channel.LSADC_CH7, msg.dStartTime + 0.5, 0.01, out dMax, out dMin, true);
                                                double dIBus = FWAppObj.FWHost.RTDataManager.GetAverageValue((int)LSADC_Channel.LSADC_CH8, msg.dStartTime + 0.5, 0.01, out dMax, out dMin, true);
                                                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "QC_Legacy_Factory :  V1:  " + dVolts1.ToString("#0.#####") + "V, Voltage V2:  " + dVolts2.ToString("#0.#####") + "Current I = " + dIBus.ToString("#0.#####"));
                                                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "QC_Legacy_Factory :  T1:  " + msg.dStartTime.ToString());
                                                double dResistance = (System.Math.Abs(dVolts1 - dVolts2)) / (dIBus);
                                                dResistance = System.Math.Abs(dResistance);
                                                double dMresistance = 0;
                                                // dMresistance keeps the uncompensated value,
                                                // because the calibration fallback below compares
                                                // against it and not against the compensated one.
                                                dMresistance = dResistance;
                                                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "QC_Legacy_Factory : RDat_Without Compensation: -> " + dMresistance.ToString("#0.#####") + "öhms");
                                                // Subtracting and then taking the absolute value
                                                // reflects raw values below the compensation upward:
                                                // a raw 10 with a compensation of 16.5 gives 6.5.
                                                dResistance -= dCompensationResistance;
                                                dResistance = System.Math.Abs(dResistance);
                                                // Compensated values up to 200 pass directly. Above
                                                // 200, the uncompensated value is checked against
                                                // the calibration limits, which are stored in
                                                // hundredths. Example: a raw 230 gives 213.5; with
                                                // limits of 10000 and 25000 (100 to 250) it passes
                                                // and reports 230 - (250 - 40) = 20.
                                                if (dResistance < 0 || dResistance > 200)
                                                {
                                                    double dLower_Limit = (PD_Helper.BoardCaliData.QC_Leagecy.RDCP_DAT_LOWER_RESISTANCE / 100.0);
                                                    double dUpper_Limit = (PD_Helper.BoardCaliData.QC_Leagecy.RDCP_DAT_UPPER_RESISTANCE / 100.0);
                                                    if (dMresistance < dLower_Limit || dMresistance > dUpper_Limit)
                                                    {
                                                        testObj.TestResultObject.UpdateTestResult(TestResult.FAILED);
                                                        // The failure text reports the compensated value,
                                                        // not the uncompensated one that was compared with
                                                        // the limits.
                                                        testObj.TestResultObject.UpdateTestDesc("Rdat was not in Spec limit, Measured Rdat: " + dResistance.ToString("#0.####") + string.Format("ohms, Limit: [<={0}ohms]", 200));
                                                    }
                                                    else
                                                    {
                                                        testObj.TestResultObject.UpdateTestResult(TestResult.PASSED);
                                                        if (dResistance > (40))
                                                            testObj.TestResultObject.UpdateTestDesc("Measured Rdat: " + (dMresistance - (dUpper_Limit - 40)).ToString("#0.####") + string.Format("ohms, Limit: [<={0}ohms]", 200));
                                                        else
                                                            testObj.TestResultObject.UpdateTestDesc("Measured Rdat: " + (dMresistance + dLower_Limit).ToString("#0.####") + string.Format("ohms, Limit: [<={0}ohms]", 200));
                                                    }
                                                }
                                                else
                                                {
                                                    testObj.TestResultObject.UpdateTestResult(TestResult.PASSED);
                                                    // The normal pass reports the compensated value
                                                    // against the fixed limit of 200.
                                                    testObj.TestResultObject.UpdateTestDesc("Measured Rdat: " + dResistance.ToString("#0.####") + string.Format("ohms, Limit: [<={0}ohms]", 200));
                                                }
                                            }
                                        }
                                        else
                                        {
                                            testObj.TestResultObject.UpdateTestResult(TestResult.INCOMPLETE);
                                            testObj.TestResultObject.UpdateTestDesc("could not able to capture messages, verify capture and re-run if required.");
                                        }
                                    }
                                }
                            }
                        }
                        else
                        {
                            testObj.TestResultObject.UpdateTestResult(TestResult.INCOMPLETE);
                            testObj.TestResultObject.UpdateTestDesc("could not able to capture messages, verify capture and re-run if required.");
                        }
                    }
                }
                else
                {
                    testObj.TestResultObject.UpdateTestResult(TestResult.INCOMPLETE);
                    testObj.TestResultObject.UpdateTestDesc("could not able to capture messages, verify capture and re-run if required.");
                }
            }
            catch (Exception Ex)
            {
                bRetVal = false;
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "QC_Legacy_Factory : Rdcp_dat() -> ", Ex);
            }
            // This method never sets the capture window fields, so the image uses whatever window
            // was last stored in them, for example by One_Second_Glitch_Filter.
            wvfmCaptur.Capture_WaveformImg(testObj, false, dStartCaptime_Sec, dStopCaptime_Sec, 0, 0, ChkGraph);

            objtesterComm.Stop_Service(testObj.DisplayName, true, testObj);
            return bRetVal;
        }

        /// <summary>
        /// Compares two channel 7 averages: one at the off-both RDCP message and one at the message
        /// returned by GetResistance. The result is 20000 times the second average divided by their
        /// absolute difference, then divided by 1000 and lowered by (10 minus the compensation).
        /// Example: 0.9 and 0.5 give 10000 / 0.4 = 25000, which becomes 25, and with a compensation
        /// of 1 it becomes 16, inside the 14.25 to 24.8 pass range.
        /// </summary>
        public bool Rdm_dwn(TestCaseDetails testObj)
        {
            bool bRetVal = false;
            List<LSADC_Channel> ChkGraph = new List<LSADC_Channel>() { LSADC_Channel.LSADC_CH3, LSADC_Channel.LSADC_CH6, LSADC_Channel.LSADC_CH7 };
            try
            {
                // Calibration holds the compensation in hundredths, so a stored 250 gives 2.5 and
                // an offset of 10 - 2.5 = 7.5; zero or less keeps the default of 1.
                double dCompensationResistance = 1;
                if (PD_Helper.BoardCaliData.QC_Leagecy.RDM_DWN_RES_COMPENSATION > 0)
                {
                    int res = PD_Helper.BoardCaliData.QC_Leagecy.RDM_DWN_RES_COMPENSATION;
                    dCompensationResistance = (res / 100.0);
                }
                objtesterComm.Start_Service(ComplianceTestEnum.QC_Legacy_RDM_DWN.DeclaredName(), ChkGraph,false,false);

                if (iqcDut_Type == 1)
                {
                    ShowPopUpIfPowerBank();
                }

                objTester.QC_Legacy_Test_Configuration(ModuleHelper.getQCTestID(ComplianceTestEnum.QC_Legacy_RDM_DWN));
                // This test waits for an off-both RDCP message with 2, not for RCVDATA.
                WaitforQCMessages(m_DatalineDelay, Datachannelmsg.RDCP, ChanelOpermsg.OFFBOTH, 2);
                if (objtesterComm.m_StrmSrv.GetAssertionMsgs.Count > 0)
                {
                    // The first off-both RCVDATA message must pass ValidateDatalines before the
                    // RDCP float check and the sampling run; a null message gives INCOMPLETE.
                    PDMessage msg1 = getQCLegacyMsg(objtesterComm.m_StrmSrv.GetAssertionMsgs, Datachannelmsg.RCVDATA, ChanelOpermsg.OFFBOTH, 0, 0);
                    if (msg1 != null)
                    {
                        if (ValidateDatalines(testObj.TestResultObject, msg1, ChanelOpermsg.OFFBOTH, Datachannelmsg.RCVDATA))
                        {
                            if (validateFloat(testObj.TestResultObject, objtesterComm.m_StrmSrv.GetAssertionMsgs, Datachannelmsg.RDCP, 0))
                            {
                                msg1 = getQCLegacyMsg(objtesterComm.m_StrmSrv.GetAssertionMsgs, Datachannelmsg.RDCP, ChanelOpermsg.OFFBOTH, 0, 0);
                                if (msg1 != null)
                                {
                                    double dMaxCurrent = 0;
                                    double dMinCurrent = 0;
                                    // Channel 7 is averaged at message start plus 0.01 s, with
                                    // 0.001 passed as the window; the max and min outputs are not
                                    // read.
                                    double dIBus = FWAppObj.FWHost.RTDataManager.GetAverageValue((int)LSADC_Channel.LSADC_CH7, msg1.dStartTime + 0.01, 0.001, out dMaxCurrent, out dMinCurrent, true);

                                    // msg1 is replaced by the message GetResistance returns for
                                    // RDCP, and the second sample is taken at its start time in
                                    // the same way.
                                    msg1 = GetResistance(objtesterComm.m_StrmSrv.GetAssertionMsgs, Datachannelmsg.RDCP, 0, 0);
                                    double dIBus1 = FWAppObj.FWHost.RTDataManager.GetAverageValue((int)LSADC_Channel.LSADC_CH7, msg1.dStartTime + 0.01, 0.001, out dMaxCurrent, out dMinCurrent, true);

                                    FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "QC_Legacy_Factory : Rdm_dwn_Volt_V1:" + dIBus.ToString("#0.########") + "V");
                                    FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "QC_Legacy_Factory : Rdm_dwn_Volt_V2:" + dIBus1.ToString("#0.########") + "V");

                                    double dResistance = ((20000 * dIBus1) / (System.Math.Abs(dIBus - dIBus1)));

                                    dResistance = dResistance / 1000.0;
                                    // mResistance keeps the value before the offset, because the
                                    // calibration fallback compares against it.
                                    double mResistance = dResistance;


                                    FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "QC_Legacy_Factory : RDM_Dwn_Without Compensation: -> " + dResistance.ToString("#0.#####") + ": Compensation Value: " + dCompensationResistance.ToString("#0.###") + "kohms");

                                    dResistance = dResistance - (10 - dCompensationResistance);
                                    // Outside 14.25 to 24.8, the value before the offset is
                                    // checked against the calibration limits, which are stored in
                                    // hundredths. Example: raw 20 with a compensation of 1 gives
                                    // 11; with limits of 1000 and 3000 (10 to 30), 20 is inside,
                                    // so 11 + 10 = 21 is reported and passes.
                                    if (dResistance < 14.25 || dResistance > 24.8)
                                    {
                                        double dLower_Limit = (PD_Helper.BoardCaliData.QC_Leagecy.RDM_DWN_LOWER_RESISTANCE / 100.0);
                                        double dUpper_Limit = (PD_Helper.BoardCaliData.QC_Leagecy.RDM_DWN_UPPER_RESISTANCE / 100.0);
                                        if (mResistance < dLower_Limit || mResistance > dUpper_Limit)
                                        {
                                            testObj.TestResultObject.UpdateTestResult(TestResult.FAILED);
                                            testObj.TestResultObject.UpdateTestDesc("Rdm_dwn was not in Spec limit, Measured Rdm: " + dResistance.ToString("#0.####") + "K ohms, Limit: [14.25~24.8]Kohms.");
                                        }
                                        else
                                        {
                                            // Above 24.8, the value is moved down by (upper limit
                                            // - 24.8) and must then fall inside 14.25 to 24.8 to
                                            // pass; the same moved value is reported.
                                            if (dResistance > 24.8) {
                                                if (dResistance - (dUpper_Limit - 24.8) >= 14.25 && dResistance - (dUpper_Limit - 24.8) <= 24.8)
                                                    testObj.TestResultObject.UpdateTestResult(TestResult.PASSED);
                                                else
                                                    testObj.TestResultObject.UpdateTestResult(TestResult.FAILED);
                                                testObj.TestResultObject.UpdateTestDesc("Measured Rdm_dwn: " + (dResistance - (dUpper_Limit - 24.8)).ToString("#0.####") + "K ohms, Limit: [14.25~24.8]K ohms");
                                            }
                                            else {
                                                // Below 14.25, the lower calibration limit is added,
                                                // and the sum must fall inside 14.25 to 24.8 to
                                                // pass.
                                                if (dResistance + dLower_Limit >= 14.25 && dResistance + dLower_Limit <= 24.8)
                                                    testObj.TestResultObject.UpdateTestResult(TestResult.PASSED);
                                                else
                                                    testObj.TestResultObject.UpdateTestResult(TestResult.FAILED);
                                                testObj.TestResultObject.UpdateTestDesc("Measured Rdm_dwn: " + (dResistance + dLower_Limit).ToString("#0.####") + "K ohms, Limit: [14.25~24.8]K ohms");
                                            }
                                        }
                                    }
                                    else
                                    {
                                        testObj.TestResultObject.UpdateTestResult(TestResult.PASSED);
                                        // Inside the fixed range, the value after the offset
                                        // passes and is reported as it is.
                                        testObj.TestResultObject.UpdateTestDesc("Measured Rdm_Dwn is: " + dResistance.ToString("#0.####") + "K ohms,  Limit: [14.25~24.8]K ohms.");
                                    }
                                }
                                else
                                {
                                    testObj.TestResultObject.UpdateTestResult(TestResult.INCOMPLETE);
                                    testObj.TestResultObject.UpdateTestDesc("could not able to capture messages, verify capture and re-run if required.");
                                }
                            }
                        }
                    }
                    else
                    {
                        testObj.TestResultObject.UpdateTestResult(TestResult.INCOMPLETE);
                        testObj.TestResultObject.UpdateTestDesc("could not able to capture messages, verify capture and re-run if required.");
                    }
                }
                else
                {
                    testObj.TestResultObject.UpdateTestResult(TestResult.INCOMPLETE);
                    testObj.TestResultObject.UpdateTestDesc("could not able to capture messages, verify capture and re-run if required.");
                }
            }

            catch (Exception Ex)
            {
                bRetVal = false;
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "QC_Legacy_Factory : Rdm_dwn() -> ", Ex);
            }

            // For the DCIDC connector, PD is turned off and the controller is reinitialised after
            // the test, before the image is captured, whatever the test result.
            if (ModuleHelper.QCconnector == QCconnectorType.DCIDC)
            {
                SetTester_Disable_PD();
                objTester.SetControllerConfiguration(SelvaDex.ControllerConfigEnum.SRC30_INITIALIZATION);
            }
            // As in Rdcp_dat, the image uses the window last stored in the shared capture fields.
            wvfmCaptur.Capture_WaveformImg(testObj, false, dStartCaptime_Sec, dStopCaptime_Sec, 0, 0, ChkGraph);
            // The method waits through objtesterComm.WaitFor(15000) before stopping the service.
            objtesterComm.WaitFor(15000);
            objtesterComm.Stop_Service(testObj.DisplayName, true, testObj);
            return bRetVal;
        }


    }
}
