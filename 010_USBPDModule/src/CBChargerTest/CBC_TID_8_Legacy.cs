/*
 * Runs a legacy data-line test. Configure enables the tester's D+/D- control and adds LSADC
 * channels 6 and 7 to the capture. It then simulates a PD contract and, when the reported PD
 * revision is at least 2, drives D+ and holds it for 3 seconds. Validate finds that D+ event among
 * the assertion messages and averages the D- voltage on channel 7 from the event's start time. It
 * then averages RT channel 3 for 30 seconds from the end of the last CC-line message and checks
 * the result against 4.5 to 5.5 V.
 */
using AppFrameWork;
using BeltaRex;
using SelvaDex;
using System;
using System.Threading;
using TestCaseHelper;

namespace USB_PDModule.CBChargerTest
{
    class CBC_TID_8_Legacy : CBChargerTests
    {
        /// <summary>
        /// Built in the constructor from the charger-tester device type and the shared config. It
        /// is used only to locate the D+ event in Validate.
        /// </summary>
        QC_Legacy_Factory ObjQC_LegFactory = null;
        USBPDDeviceType udbDevice = USBPDDeviceType.ChargerTester;

        public CBC_TID_8_Legacy(TestCaseDetails objTestCaseDetails, PD_TesterCommCfg objCommonConfi, CBHelper objHelper) : base
                                                                                        (objTestCaseDetails, objCommonConfi, objHelper)
        {
            ObjQC_LegFactory = new QC_Legacy_Factory(udbDevice, objCommonConfi);
        }

        #region Configure

        /// <summary>
        /// Enabled Data lines for specific Time
        /// </summary>
        /// <returns></returns>
        public override bool Configure()
        {
            // Becomes true only when the contract succeeds and the revision check passes. On an
            // exception, false is returned and the error is logged through CB_TestEngine.
            bool blnReturnVal = false;
            try
            {
                string strTestName = "CBC_TID_9_Legacy";
                // Added to the shared ChannelList before the contract so these channels are
                // captured with it. Validate reads channel 7 for D-.
                ChannelList.Add(LSADC_Channel.Chanel_6);
                ChannelList.Add(LSADC_Channel.Chanel_7);

                //This api enable the DPDm voltage for legacy test
                ObjCommonConfi.objTester.QC_Legacy_start_Cmd(enableDpDm: true, disableDpDm: false);

                // Need to set Rx message revision as 3.0 - else, simulate contract eastablishment will be failed - 12-02-2019
                ObjCommonConfi.objTester.SetTesterMsgRevNum(2, false);

                ReturnStatus returnStatus = ObjCommonConfi.SimulatePDContract(ControllerConfigEnum.PRL_AS_SNK_6, RpValue.Rp_3_0A_5V, null, new Configure_PDC(MsgType.Source_Capabilities),
                                                                                strTestName, false, ChannelList, true, 2, 8, false, false, true, false, false, true,true);
                if (returnStatus.Status)
                {
                    blnReturnVal = true;

                    #region PD Specification Revision Check

                    // Reads the revision from the capture's Source_Capabilities and also receives
                    // the test result object. A value below 2 fails Configure.
                    double dblPDProtoclVersion = ObjCBHelper.ValidtePDSpecRev(ObjCommonConfi.m_StrmSrv.GetCCLineMsg, ObjTestCaseDetails.TestResultObject, MsgType.Source_Capabilities);
                    if (dblPDProtoclVersion < 2)
                    {
                        blnReturnVal = false;
                        ObjTestCaseDetails.TestResultObject.UpdateTestDesc("DUT failed to establish PD contract negotiation in PD3.0 mode ");
                        ObjTestCaseDetails.TestResultObject.UpdateTestResult(TestResult.FAIL);
                    }
                    else
                    {
                        //used to create D+ Voltage
                        ObjCommonConfi.objTester.DataLinesVoltageSetting(Datachannelmsg.DpHWPortA, ChanelOpermsg.chanelset, false, ChanelOpermsg.sethwt, 0);

                        //Wait for 3 Seconds to hold the set voltage 0.6V
                        ObjCommonConfi.WaitFor(3000);
                    }

                    #endregion PD Specification Revision Check
                }
                else
                {
                    ObjTestCaseDetails.TestResultObject.UpdateTestDesc(returnStatus.GetError());
                    ObjTestCaseDetails.TestResultObject.UpdateTestResult(returnStatus.PDCtestRes);
                }
            }
            catch (Exception ex)
            {
                blnReturnVal = false;
                CB_TestEngine.LogExceptionIntoDebugLogger(ex);
            }
            return blnReturnVal;
        }

        #endregion Configure

        public override PDTestResult Validate()
        {
            try
            {
                // Both times stay 0 unless the D+ event is found.
                double dblDVoltageStatrtTime = 0;
                double dblDVoltageStopTime = 0;

                bool blnIsDPSuccess = false;

                // Ws-46- DP voltage==0.6v[DPDmV(1,0)]
                #region Step [1-3] : Tester applies 0.6V on D+ voltage

                PDTestResult testDpVoltage = new PDTestResult("Step [1-3] : Tester applies 0.6V on D+ voltage", 1);

                // An empty assertion list and a missing D+ event give the same WARN. In both cases
                // the D- and Vbus steps are skipped.
                if (ObjCommonConfi.m_StrmSrv.GetAssertionMsgs.Count > 0)
                {
                    // Searches the assertion messages for a channel-set event on hardware port A
                    // D+.
                    PDMessage packetDpVoltage = ObjQC_LegFactory.getQCLegacyMsg(ObjCommonConfi.m_StrmSrv.GetAssertionMsgs,
                                                                Datachannelmsg.DpHWPortA, ChanelOpermsg.chanelset, 0, 0);
                    if (packetDpVoltage != null)
                    {
                        dblDVoltageStatrtTime = packetDpVoltage.dStartTime;
                        dblDVoltageStopTime = packetDpVoltage.dStopTime;
                        testDpVoltage.UpdateTestDesc("[PASS] : Measured 0.6V in D+, at time :" + packetDpVoltage.dStartTime.ToString() + "s");
                        testDpVoltage.UpdateTestResult(TestResult.PASS);
                        blnIsDPSuccess = true;
                        testDpVoltage.MapPacketDetails(packetDpVoltage, testDpVoltage);
                    }
                    else
                    {
                        testDpVoltage.UpdateTestDesc("Could not able to capture messages, verify capture and re - run if required.");
                        testDpVoltage.UpdateTestResult(TestResult.WARN);
                    }
                }
                else
                {
                    testDpVoltage.UpdateTestDesc("Could not able to capture messages, verify capture and re - run if required.");
                    testDpVoltage.UpdateTestResult(TestResult.WARN);
                }

                #endregion Step [1-3] : Tester applies 0.6V on D+ voltage

                // The D- and Vbus checks run only when the D+ event was found. Otherwise only the
                // D+ result is added.
                if (blnIsDPSuccess)
                {
                    #region Step [4-5] : Validate D- voltage [3.3V +/- 0.2V]

                    PDTestResult testDMvoltage = new PDTestResult("Step [4-5] : Validate D- voltage ", 2);

                    double dblVoltageStart = 0.5;
                    double dblVoltageEnd = 0.7;

                    // gets PDM_Stream_Server.m_AppSrv.RTDataManager.RTdata list
                    double dMeasuredDmVoltage = FWAppObj.FWHost.RTDataManager.GetAverageValue((int)LSADC_Channel.Chanel_7, dblDVoltageStatrtTime, 0.1, true);
                    testDMvoltage.MapPacketDetails(dblDVoltageStatrtTime, testDMvoltage);

                    // Both cable branches test 0.5 to 0.7 V inclusive; for example, 0.68 V passes
                    // and 0.72 V does not. An out-of-range reading is only INFO for a captive
                    // cable but FAIL for the listed cables. Any other cable fails with a reconnect
                    // prompt.
                    if (ModuleHelper.TestCable_P1 == TestCable.CaptiveCable)
                    {
                        if (dMeasuredDmVoltage >= dblVoltageStart && dMeasuredDmVoltage <= dblVoltageEnd)
                        {
                            testDMvoltage.UpdateTestResult(TestResult.PASS);
                        }
                        else
                        {
                            testDMvoltage.UpdateTestResult(TestResult.INFO);
                        }
                        testDMvoltage.UpdateTestDesc("DUT has Captive Cable, Measured D- voltage is : " + Math.Round(dMeasuredDmVoltage, 3) +
                                    "V, Expected range : ( 0.5 ~ 0.7 ) V, at time :" + dblDVoltageStatrtTime.ToString() + "s");
                    }
                    else if (ModuleHelper.TestCable_P1 == TestCable.GRLCTypeC_SPL || ModuleHelper.TestCable_P1 == TestCable.TestFixture
                        || ModuleHelper.TestCable_P1 == TestCable.DUTPort || ModuleHelper.TestCable_P1 == TestCable.GRLCTypeC)
                    {
                        if (dMeasuredDmVoltage >= dblVoltageStart && dMeasuredDmVoltage <= dblVoltageEnd)
                        {
                            testDMvoltage.UpdateTestResult(TestResult.PASS);
                        }
                        else
                        {
                            testDMvoltage.UpdateTestResult(TestResult.FAIL);
                        }
                        testDMvoltage.UpdateTestDesc("Measured D- voltage is : " + Math.Round(dMeasuredDmVoltage, 3) + "V, Expected range : ( 0.5 ~ 0.7 ) V, at time :" + dblDVoltageStatrtTime.ToString() + "s");
                    }
                    else
                    {
                        testDMvoltage.UpdateTestDesc("Connect Tester-SPL Cable/ Captive Cable and re-run the test case if required");
                        testDMvoltage.UpdateTestResult(TestResult.FAIL);
                    }

                    ObjTestResults.AddTest(testDpVoltage);
                    ObjTestResults.AddTest(testDMvoltage);

                    # endregion Step [4-5] : Validate D- voltage

                    #region [5.8] - Monitor Vbus Voltage

                    // Takes the last CC-line message whatever its type. An empty capture makes the
                    // index -1 and throws; the catch logs it, leaving the D+ and D- results added
                    // but no Vbus result.
                    int packetListCount = ObjCommonConfi.m_StrmSrv.GetCCLineMsg.Count;
                    PDMessage packetAccept = ObjCommonConfi.m_StrmSrv.GetCCLineMsg[packetListCount - 1];

                    PDTestResult testMonitorVbusVoltageLevel = new PDTestResult("Monitor Vbus voltage level for 30s", "");

                    int _intTime;
                    _intTime = 30;
                    // Shows a 30-second status countdown. _intTime is used both as the displayed
                    // duration and as the averaging span argument.
                    FWAppObj.FWHost.UpdateStatusDelegate(new StatusObject("Monitor Vbus voltage level for " + _intTime.ToString() + " seconds to raise dut's temprature !",
                                                                                _intTime));

                    // (Vol, timeStart, timeEnd)
                    ///// StartTime should not be packetAccept.dStartTime, because that packet is not complete yet
                    double dMeasuredVoltage = FWAppObj.FWHost.RTDataManager.GetAverageValue(3, packetAccept.dStopTime, _intTime, true);

                    double dblMonitorVbusVoltageStartValEqual = 4.5;
                    double dblMonitorVbusVoltageStopVal = 5.5; // 5.5V

                    // Both limits are inclusive, so 4.5 V and 5.5 V pass and 5.51 V fails. Only
                    // the failure text adds the measurement start time.
                    if ((dMeasuredVoltage >= dblMonitorVbusVoltageStartValEqual) && (dMeasuredVoltage <= dblMonitorVbusVoltageStopVal))
                    {
                        testMonitorVbusVoltageLevel.UpdateTestResult(TestResult.PASS);
                        testMonitorVbusVoltageLevel.UpdateTestDesc("Measured voltage level for 30s : " +
                        Math.Round(dMeasuredVoltage, 3) + "V, Expected limit [" + dblMonitorVbusVoltageStartValEqual.ToString() + "~" + dblMonitorVbusVoltageStopVal.ToString() + "]V");
                    }
                    else
                    {
                        testMonitorVbusVoltageLevel.UpdateTestResult(TestResult.FAIL);
                        testMonitorVbusVoltageLevel.UpdateTestDesc("Measured voltage level for 30s : " +
                        Math.Round(dMeasuredVoltage, 3) + "V, Expected limit [" + dblMonitorVbusVoltageStartValEqual.ToString() + "~" + dblMonitorVbusVoltageStopVal.ToString() + "]V, time from " + packetAccept.dStopTime.ToString() + "s");
                    }

                    ObjTestResults.AddTest(testMonitorVbusVoltageLevel);

                    #endregion [5.8] - Monitor Vbus Voltage
                }
                else
                {
                    ObjTestResults.AddTest(testDpVoltage);
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(AppFrameWork.DebugModeType.NORMAL, "CBC_TID_9_Legacy -->> Validation () -->> " + ex.ToString());
            }

            // Placed after the catch so it is issued whether or not validation threw. It uses the
            // same arguments as Configure.
            ObjCommonConfi.objTester.QC_Legacy_start_Cmd(enableDpDm: true, disableDpDm: false);

            return ObjTestCaseDetails.TestResultObject;
        }
    }
}
