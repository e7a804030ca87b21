/*
 * Runs a chain of Quick Charge legacy load-point tests against the device and records pass, fail
 * or not-applicable results on each test case. The load point A test starts a capture service,
 * applies a 3 A load and measures VBUS around the quick-charge messages the tester reports. It
 * stores its readings in the class fields loadPointA, loadPointB, vmaximumvolt and flagGroupTC.
 * The A-to-B transition check is called from inside that test with the same message list. The
 * B-to-A transition test runs separately and depends on those fields, so the load point A test has
 * to run first. A last entry point walks the selected test cases and runs the QC and USB PD
 * transition test.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using BeltaRex;
using SelvaDex;
using TestCaseHelper;
using PelvoTec;
using AppFrameWork;
using Flir.Atlas.Image;
using NorveVo;
using Flir.Atlas.Live;
using System.Drawing;

namespace USB_PDModule
{
    public partial class QC_Legacy_Factory
    {
        #region : TestCase40 : QC_LG_TC_40_Load_Point_A_and_Minimum_Pmax :
        /// <summary>
        /// Applies a 3A load, checks VBUS at load point A and the minimum power, then runs the selected load point A to B transition test.
        /// </summary>
        /// <param name="testObj">Test case to update with the result.</param>
        public bool QC_LG_TC_40_Load_Point_A_and_Minimum_Pmax(TestCaseHelper.TestCaseDetails testObj)
        {
            // flag is the return value; no path in this method sets it to true, and the exception
            // handler sets it to false again.
            bool flag = false;
            // These four ADC channels are streamed while the service runs and are passed again to
            // the waveform capture at the end, so the image shows the same signals that were
            // measured.
            var RTPerChlist = new List<LSADC_Channel>
            {   LSADC_Channel.Vbus, 
                LSADC_Channel.Ibus, 
                LSADC_Channel.Cc1, 
                LSADC_Channel.Cc2
            };
            // QC 2.0 devices skip the whole measurement; the else branch marks this test and the
            // selected A-to-B transition test as not applicable.
            if (ModuleHelper.QCDutType != QCLegacy_DUT_Type.QC_2_0)
            {
                double loadPointB = 0;
                try
                {
                    // The loadPointB local and the vmaximumvolt field are cleared so that a
                    // previous run's maximum cannot make this run pass; the B-to-A test later
                    // reads vmaximumvolt.
                    loadPointB = 0;
                    vmaximumvolt = 0;
                    double dValue9V = 0;
                    // Starts streaming the four channels before the tester is configured, so the
                    // quick-charge pulses and the load step are inside the recorded data that
                    // later averages read.
                    objtesterComm.Start_Service(ComplianceTestEnum.Qc_2_0_3_5_Load_A_and_Minimum_Power_Test.DeclaredName(), RTPerChlist);
                    if (iqcDut_Type == 1)
                        ShowPopUpIfPowerBank();

                    // Sets 3 A as the rated current for this test and takes the 9 V and 12 V rated
                    // currents from module settings; all three are configured before the test list
                    // is sent.
                    objTester.ConfigRatedCurrent(3.00, (int)QCLegacy_TestCasessIDs.Qc_2_0_3_5_Load_A_and_Minimum_Power_Test);
                    objTester.ConfigRatedCurrent(ModuleHelper.dQCratedCrnt9V, (int)QCLegacy_TestCasessIDs.Qc_2_0_9_0V);
                    objTester.ConfigRatedCurrent(ModuleHelper.dQCratedCrnt12V, (int)QCLegacy_TestCasessIDs.Qc_2_0_12V);
                    // Each compliance enum value is shifted down by LastenumCount to produce the
                    // id the tester expects, and both the load point A test and the A-to-B
                    // transition are queued in one run.
                    List<int> testidListToconsider = new List<int>
                    {
                        (int)TestCaseHelper.ComplianceTestEnum.Qc_2_0_3_5_Load_A_and_Minimum_Power_Test - LastenumCount,
                        (int)TestCaseHelper.ComplianceTestEnum.Qc_2_0_Transition_from_Load_Point_A_to_Load_Point_B - LastenumCount
                    };

                    objTester.QC_Legacy_TestList(testidListToconsider);
                    // Waits for D+ messages and then adds a fixed 10 s of capture; a
                    // QC_LegacyLarge device gets a further 15 s, so 25 s in total.
                    WaitforQCMessages(m_DatalineDelay, Datachannelmsg.Dplus, ChanelOpermsg.Bothplusminus, 3);
                    objtesterComm.WaitFor(10000);
                    if(ModuleHelper.QCDutType==QCLegacy_DUT_Type.QC_LegacyLarge)
                        objtesterComm.WaitFor(15000);
                    // All measurements below read times from the assertion messages collected by
                    // the stream service; with no messages the test is marked NotAvailable and no
                    // VBUS check is done.
                    if (objtesterComm.m_StrmSrv.GetAssertionMsgs.Count > 0)
                    {
                       // The message search is only used as a gate here: a D+ space-pulse message
                       // has to exist before the load message is looked up.
                       PDMessage objQclegmsg = getQCLegacyMsg(objtesterComm.m_StrmSrv.GetAssertionMsgs, Datachannelmsg.Dplus,
                             ChanelOpermsg.Spacepulse);
                        if (objQclegmsg != null)
                        {
                            // The variable is reused for the message returned by getEloadCurrrent
                            // with a 3 as its second argument. Its start time anchors the first
                            // VBUS reading.
                            objQclegmsg = getEloadCurrrent(objtesterComm.m_StrmSrv.GetAssertionMsgs, 3, 0, 0);
                            if (objQclegmsg != null)
                            {
                                double minValue = 0, maxValue = 0;
                                // Averages Vbus at the load message's start time, with 0.001 as
                                // the window argument. The min and max out values are not used
                                // here.
                                dValue9V = FWAppObj.FWHost.RTDataManager.GetAverageValue((int)LSADC_Channel.Vbus,
                                      objQclegmsg.dStartTime, 0.001, out minValue, out maxValue);
                                // Adds three times CompensationRes, which scales with the 3 A
                                // load. For example, with CompensationRes 0.05 a 3.50 V reading
                                // becomes 3.65 V.
                                dValue9V = dValue9V + 3 * CompensationRes;
                                // A positive reading sets flagGroupTC, which the B-to-A test
                                // requires before it runs. Nothing in this method clears the flag.
                                if (dValue9V > 0)
                                    flagGroupTC = true;
                                // Marks a failure when the compensated reading is under 3.4 V. The
                                // code after this can set the result again.
                                if (dValue9V < 3.4)
                                {
                                    testObj.TestResultObject.UpdateTestResult(TestResult.Failed);
                                    testObj.TestResultObject.UpdateTestDesc(
                                        "VBUS dropped below 3.5V after applying load VBUS:" + ModuleHelper.FormatVolt(dValue9V, Units.V),-1,false);
                                }


                                // Scans every captured message on D+ or D-. Each one whose
                                // operation is Quickchargecurrent replaces the readings, so the
                                // last such message sets loadPointA and loadPointB, while
                                // vmaximumvolt keeps the highest loadPointB seen.
                                for (int i = 0; i < objtesterComm.m_StrmSrv.GetAssertionMsgs.Count; i++)
                                {
                                    if (objtesterComm.m_StrmSrv.GetAssertionMsgs[i].QCField.D_plusor_minus ==
                                         Datachannelmsg.Dplus
                                        || objtesterComm.m_StrmSrv.GetAssertionMsgs[i].QCField.D_plusor_minus ==
                                        Datachannelmsg.Dminus)
                                    {
                                        if (objtesterComm.m_StrmSrv.GetAssertionMsgs[i].QCField.Channel_oper == ChanelOpermsg.Quickchargecurrent)
                                        {
                                            objQclegmsg = objtesterComm.m_StrmSrv.GetAssertionMsgs[i];

                                            if (objQclegmsg != null) //check the message arrived.
                                            {
                                                // Logs the pulse time and the VBUS value from before
                                                // this message is processed, which helps match the
                                                // log with the waveform.
                                                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Release, "QC_Legacy_Factory : " + "-> At D+ Pulse Time:" + objQclegmsg.dStartTime.ToString("#0.####") + "Voltage: " + dValue9V.ToString("#0.####"));

                                                //start capturing the image from here.
                                                dStartCaptime_Sec = objQclegmsg.dStartTime - 0.1;
                                                // The capture window runs from 100 ms before the
                                                // pulse to 500 ms after it, 0.6 s in all. If no
                                                // message matches, the values left from earlier runs
                                                // are used.
                                                dStopCaptime_Sec = objQclegmsg.dStartTime + 0.5;

                                                //Check Voltage at D+

                                                minValue = 0;
                                                maxValue = 0;
                                                // loadPointA is averaged starting 50 ms before the
                                                // pulse and loadPointB starting 10 ms before it.
                                                // Both readings come before the pulse edge.
                                                dValue9V = FWAppObj.FWHost.RTDataManager.GetAverageValue((int)LSADC_Channel.Vbus,
                                                     objQclegmsg.dStartTime - 0.05, 0.01, out minValue, out maxValue);
                                                loadPointB =
                                                    FWAppObj.FWHost.RTDataManager.GetAverageValue((int)LSADC_Channel.Vbus,
                                                        objQclegmsg.dStartTime - 0.01, 0.005, out minValue, out maxValue);
                                                // The Ibus average 10 ms after the pulse is read
                                                // into cc1, but nothing after this uses it.
                                                double cc1 = FWAppObj.FWHost.RTDataManager.GetAverageValue((int)LSADC_Channel.Ibus,
                                                        objQclegmsg.dStartTime + 0.01, 0.005, out minValue, out maxValue);


                                                // Keeps the highest loadPointB across all matching
                                                // messages. For example, readings of 5.2 V and 6.4 V
                                                // leave vmaximumvolt at 6.4 V.
                                                vmaximumvolt = Math.Max(vmaximumvolt, loadPointB);

                                                loadPointA = dValue9V;
                                                // The local loadPointB shadows the field, so this
                                                // assignment is what publishes the value to the
                                                // field.
                                                this.loadPointB = loadPointB;
                                            }
                                            else
                                            {
                                                testObj.TestResultObject.UpdateTestResult(TestResult.NotAvailable);
                                                testObj.TestResultObject.UpdateTestDesc("could not able to capture messages, verify capture and re-run if required.",-1,false);
                                            }
                                        }
                                    }

                                }
                                // A local 6 V threshold, separate from both loadPointB variables.
                                // The test passes only if the highest load point B voltage is
                                // above 6 V.
                                double LoadPointB = 6;
                                if (vmaximumvolt > (LoadPointB))
                                {
                                    testObj.TestResultObject.UpdateTestResult(TestResult.Passed);
                                    testObj.TestResultObject.UpdateTestDesc(
                                        "Measured VBUS voltage is:" + ModuleHelper.FormatVolt(vmaximumvolt, Units.V),-1,false);
                                    // Power is taken as vmaximumvolt times the 3 A load. At a
                                    // rated power of 18 W or less it is only reported. Above 18 W,
                                    // a value under 18 W fails: 7 V gives 21 W and passes, while
                                    // 5.9 V would already have failed the 6 V check.
                                    if (ModuleHelper.dQCratedPwr <= 18)
                                        testObj.TestResultObject.UpdateTestDesc(
                                            "Measured Power is:" + (vmaximumvolt * 3).ToString() + "w. Limit[>=18W]", -1, false);
                                    else
                                    {
                                        if (vmaximumvolt * 3 < 18)
                                            testObj.TestResultObject.UpdateTestResult(TestResult.Failed);
                                        else
                                            testObj.TestResultObject.UpdateTestResult(TestResult.Passed);

                                        testObj.TestResultObject.UpdateTestDesc(
                                            "Measured Power is:" + (vmaximumvolt * 3).ToString() + "w. Limit[>=18W]",-1,false);
                                    }
                                }
                                else
                                {
                                    // The failure text reports dValue9V, which holds the last load
                                    // point A reading, not vmaximumvolt.
                                    testObj.TestResultObject.UpdateTestResult(TestResult.Failed);
                                    testObj.TestResultObject.UpdateTestDesc(
                                        "VBUS was not incremented as Load Point A [6V] Vbus Voltage: " + ModuleHelper.FormatVolt(dValue9V,Units.V)
                                        ,-1,false);
                                }

                            }
                            else
                            {
                                testObj.TestResultObject.UpdateTestResult(TestResult.NotAvailable);
                                testObj.TestResultObject.UpdateTestDesc("could not able to capture messages, verify capture and re-run if required.",-1,false);
                            }

                        }
                        else
                        {
                            testObj.TestResultObject.UpdateTestResult(TestResult.NotAvailable);
                            testObj.TestResultObject.UpdateTestDesc("could not able to capture messages, verify capture and re-run if required.",-1,false);
                        }
                        // Checks VBUS between the first and the last captured message. This always
                        // has an index 0, because the branch is only reached when the list is not
                        // empty.
                        ValidateVBUSDrop(testObj.TestResultObject, objtesterComm.m_StrmSrv.GetAssertionMsgs[0].dStartTime,
                            objtesterComm.m_StrmSrv.GetAssertionMsgs[(objtesterComm.m_StrmSrv.GetAssertionMsgs.Count - 1)].dStartTime);
                    }
                    else
                    {
                        testObj.TestResultObject.UpdateTestResult(TestResult.NotAvailable);
                        testObj.TestResultObject.UpdateTestDesc("could not able to capture messages, verify capture and re-run if required.", -1, false);
                    }

                    // After its own result, the method runs the A-to-B transition if it is
                    // selected, passing the same captured messages and the last local loadPointB,
                    // because that test has no capture service of its own.
                    for (int i = 0; i < ModuleHelper.TestCaseList.Count; i++)
                    {
                        TestCaseDetails objTestCase = ModuleHelper.TestCaseList[i];
                        if (objTestCase.IsSelected)
                        {
                            if (objTestCase.TestCaseEnum == TestCaseHelper.ComplianceTestEnum.Qc_2_0_Transition_from_Load_Point_A_to_Load_Point_B)
                            {
                                // The A-to-B check only runs while the highest load point B is
                                // under 9 V. At 9 V or more it is marked not applicable, the same
                                // rule the B-to-A test applies.
                                if(vmaximumvolt < 9)
                                    QC_LG_TC_41_Transition_from_Load_Point_A_to_Load_Point_B(objTestCase, objtesterComm.m_StrmSrv.GetAssertionMsgs, loadPointB);
                                else
                                {
                                    objTestCase.TestResultObject.UpdateTestResult(TestResult.NotApplicable);
                                    objTestCase.TestResultObject.UpdateTestDesc("Test case is Not applicable if DUT VBUS voltage is >=9V",-1,false);
                                }
                                objtesterComm.DebugLogging(objTestCase.DisplayName, false,
                                  DateTime.Now.ToLongTimeString(), objTestCase);
                            }
                        }
                    }

                }
                catch (Exception ex)
                {
                    flag = false;
                    FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Release, "QC_Legacy_Factory : QC_LG_TC_40_Load_Point_A_and_Minimum_Pmax() -> ", ex);
                }

                // Capture and Stop_Service sit outside the try, so they run after an exception
                // too. They use the capture window times set by the message scan.
                wvfmCaptur.Capture_WaveformImg(testObj, false, dStartCaptime_Sec, dStopCaptime_Sec,
                3, 15, RTPerChlist);
                objtesterComm.Stop_Service(testObj.DisplayName, true, testObj, false);
            }
            else
            {
                testObj.TestResultObject.UpdateTestResult(TestResult.NotApplicable);
                testObj.TestResultObject.UpdateTestDesc("Test case is not applicable for QC 2.0 Devices",-1,false);
                for (int i = 0; i < ModuleHelper.TestCaseList.Count; i++)
                {
                    TestCaseDetails objTestCase = ModuleHelper.TestCaseList[i];
                    if (objTestCase.IsSelected)
                    {
                        if (objTestCase.TestCaseEnum == TestCaseHelper.ComplianceTestEnum.Qc_2_0_Transition_from_Load_Point_A_to_Load_Point_B)
                        {
                            objTestCase.TestResultObject.UpdateTestResult(TestResult.NotApplicable);
                            objTestCase.TestResultObject.UpdateTestDesc("Test case is not applicable for QC 2.0 Devices",-1,false);
                        }
                    }

                }
            }
            return flag;
        }
        /// <summary>
        /// Checks VBUS at load point B against the measured set point and the minimum power.
        /// </summary>
        /// <param name="testObj">Test case to update with the result.</param>
        /// <param name="msglist">Captured messages.</param>
        /// <param name="LoadPointB">VBUS measured at load point B.</param>
        public bool QC_LG_TC_41_Transition_from_Load_Point_A_to_Load_Point_B(TestCaseHelper.TestCaseDetails testObj, List<PDMessage> msglist,double LoadPointB)
        {
            // Called from the load point A test with its captured messages and load point B value.
            // It can also be called alone with any message list.
            bool flag = false;
            if (ModuleHelper.QCDutType != QCLegacy_DUT_Type.QC_2_0)
            {
                try
                {
                    if(msglist.Count > 0)
                    {                        
                        // Only the last captured message is used. Its start time anchors both the
                        // first reading and the second one.
                        PDMessage pdMsgToProcess = msglist[msglist.Count-1];
                       
                        if (pdMsgToProcess != null) //check the message arrived.
                        {
                            double minValue = 0, maxValue = 0;
                            // The first Vbus and Ibus averages come before the 4.25 V check. Both
                            // branches of that check set Passed, and the readings are taken again
                            // below.
                            double dValue9V = FWAppObj.FWHost.RTDataManager.GetAverageValue((int)LSADC_Channel.Vbus,
                                 pdMsgToProcess.dStartTime, 0.01, out minValue, out maxValue);
                            double ibusValue = FWAppObj.FWHost.RTDataManager.GetAverageValue((int)LSADC_Channel.Ibus,
                                 pdMsgToProcess.dStartTime, 0.01, out minValue, out maxValue);
                            if (dValue9V < 4.25)
                            {
                                testObj.TestResultObject.UpdateTestResult(TestResult.Passed);
                            }
                            else
                            {
                                testObj.TestResultObject.UpdateTestResult(TestResult.Passed);

                            }

                            pdMsgToProcess = msglist[msglist.Count - 1];
                            if (pdMsgToProcess != null) //check the message arrived.
                            {
                                dValue9V = FWAppObj.FWHost.RTDataManager.GetAverageValue((int)LSADC_Channel.Vbus,
                                     pdMsgToProcess.dStartTime, 0.01, out minValue, out maxValue);
                                 ibusValue = FWAppObj.FWHost.RTDataManager.GetAverageValue((int)LSADC_Channel.Ibus,
                                     pdMsgToProcess.dStartTime, 0.01, out minValue, out maxValue);

                                // The two lines above seed a plus or minus 20% band, for example
                                // 7.2 V to 10.8 V for 9 V. The out parameters of
                                // ModuleHelper.GetLoadCurrentMinMaxLimit then replace both bounds,
                                // using LoadPointB and 0.2.
                                double minLoadCurrent = LoadPointB * 0.80;
                                double maxLoadCurrent = LoadPointB * 1.2;
                                ModuleHelper.GetLoadCurrentMinMaxLimit(LoadPointB, 0.2, out minLoadCurrent, out maxLoadCurrent);


                                // Passes when VBUS at the last message lies inside the band around
                                // the load point B value measured by the load point A test.
                                if ((dValue9V >= (minLoadCurrent)) && (dValue9V <= (maxLoadCurrent)))
                                {
                                    testObj.TestResultObject.UpdateTestResult(TestResult.Passed);
                                    testObj.TestResultObject.UpdateTestDesc(
                                        "Measured VBUS voltage is:" + ModuleHelper.FormatVolt(dValue9V, Units.V),-1,false);
                                    // loadPointA is the field set by the load point A test, so
                                    // this difference is only meaningful after that test has run
                                    // in the same session.
                                    double loadpointDiff = LoadPointB - loadPointA;
                                    testObj.TestResultObject.UpdateTestDesc(" Measured Load point diffrence between A & B is" + ModuleHelper.FormatVolt(loadpointDiff, Units.V) + ".", -1, false);
                                    // Power is VBUS times 3 A. Below a rated 18 W it is only
                                    // reported. Otherwise, for example, 5.5 V gives 16.5 W and
                                    // fails, while 6.1 V gives 18.3 W and passes.
                                    if (ModuleHelper.dQCratedPwr < 18)
                                        testObj.TestResultObject.UpdateTestDesc(
                                            " DUT's Load Point-A Measured Power is:" + (dValue9V * 3).ToString() + "w. Limit[>=18w]", -1, false);
                                    else
                                    {
                                        if (dValue9V * 3 < 18)
                                            testObj.TestResultObject.UpdateTestResult(TestResult.Failed);
                                        else
                                            testObj.TestResultObject.UpdateTestResult(TestResult.Passed);
                                        testObj.TestResultObject.UpdateTestDesc(
                                            "DUT's Load Point-B Measured Power is:" + (dValue9V * 3).ToString() + "w. Limit [>=18w]",-1,false);
                                    }
                                    

                                }
                                else
                                {
                                    testObj.TestResultObject.UpdateTestResult(TestResult.Failed);
                                    testObj.TestResultObject.UpdateTestDesc(
                                        "DUT could not recovered from 4.25V, Vbus Voltage: " + ModuleHelper.FormatVolt(dValue9V, Units.V),-1,false);
                                }
                            }
                            else
                            {
                                testObj.TestResultObject.UpdateTestResult(TestResult.NotAvailable);
                                testObj.TestResultObject.UpdateTestDesc("could not able to capture messages, verify capture and re-run if required.",-1,false);
                            }
                           

                        }
                        else
                        {
                            testObj.TestResultObject.UpdateTestResult(TestResult.NotAvailable);
                            testObj.TestResultObject.UpdateTestDesc("could not able to capture messages, verify capture and re-run if required.",-1,false);
                        }
                        // Uses the stream service's own message list for the VBUS drop window, not
                        // the msglist argument.
                        ValidateVBUSDrop(testObj.TestResultObject, objtesterComm.m_StrmSrv.GetAssertionMsgs[0].dStartTime,
                            objtesterComm.m_StrmSrv.GetAssertionMsgs[(objtesterComm.m_StrmSrv.GetAssertionMsgs.Count - 1)].dStartTime);
                    }
                    else
                    {
                        testObj.TestResultObject.UpdateTestResult(TestResult.NotAvailable);
                        testObj.TestResultObject.UpdateTestDesc("could not able to capture messages, verify capture and re-run if required.", -1, false);
                    }
                    
                }
                catch (Exception ex)
                {
                    flag = false;
                    // Exceptions are logged with the method name and not rethrown, so the caller
                    // goes on to its next test case.
                    FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Release, "QC_Legacy_Factory : QC_LG_TC_41_Transition_from_Load_Point_A_to_Load_Point_B() -> ", ex);
                }
            }
            else
            {
                testObj.TestResultObject.UpdateTestResult(TestResult.NotApplicable);
                testObj.TestResultObject.UpdateTestDesc("Test case is not applicable for QC 2.0 Devices",-1,false);
            }
            return flag;
        }
        /// <summary>
        /// Triggers on the D- pulse and checks VBUS when returning from load point B to load point A.
        /// </summary>
        /// <param name="testObj">Test case to update with the result.</param>
        public bool QC_LG_TC_42_Transition_from_Load_Point_B_to_Load_Point_A(TestCaseHelper.TestCaseDetails testObj)
        {
            bool flag = false;
            var RTPerChlist = new List<LSADC_Channel>
            {   LSADC_Channel.Vbus, 
                LSADC_Channel.Ibus, 
                LSADC_Channel.Cc1, 
                LSADC_Channel.Cc2
            };
            if (ModuleHelper.QCDutType != QCLegacy_DUT_Type.QC_2_0)
            {
                // flagGroupTC is set only by the load point A test after a positive VBUS reading.
                // Without it the test is marked NotAvailable, and the user is told to re-run tests
                // 40, 41 and 42.
                if (flagGroupTC)
                {
                    try
                    {
                        // This return comes before Start_Service, so no service is left running.
                        // It also skips the eload setup and the waveform capture below.
                        if (vmaximumvolt >= 9)
                        {
                            testObj.TestResultObject.UpdateTestResult(TestResult.NotApplicable);
                            testObj.TestResultObject.UpdateTestDesc("Test case is Not applicable if DUT VBUS voltage is >=9V", -1, false);
                            return true;
                        }
                        objtesterComm.Start_Service(ComplianceTestEnum.Qc_2_0_Transition_from_Load_Point_B_to_Load_Point_A.DeclaredName(), RTPerChlist);
                        // Configures the tester with the id from ModuleHelper.getQCTestID for this
                        // transition and waits for one D- message.
                        objTester.QC_Legacy_Test_Configuration(ModuleHelper.getQCTestID(
                        ComplianceTestEnum.Qc_2_0_Transition_from_Load_Point_B_to_Load_Point_A));

                        WaitforQCMessages(m_DatalineDelay, Datachannelmsg.Dminus, ChanelOpermsg.Bothplusminus, 1);

                        if (objtesterComm.m_StrmSrv.GetAssertionMsgs.Count > 0)
                        {
                            // Measurement only goes on when ValidatePulses accepts the D-
                            // messages. Otherwise the result is left as ValidatePulses set it.
                            if (ValidatePulses(testObj.TestResultObject, objtesterComm.m_StrmSrv.GetAssertionMsgs, Datachannelmsg.Dminus))
                            {
                                PDMessage objQclegmsg = getQCLegacyMsg(objtesterComm.m_StrmSrv.GetAssertionMsgs, Datachannelmsg.Dminus,
                                     ChanelOpermsg.Bothplusminus);
                                if (objQclegmsg != null) //check the message arrived.
                                {
                                    // The capture window starts 250 ms before the D- message and
                                    // lasts 1 s.
                                    dStartCaptime_Sec = objQclegmsg.dStartTime - 0.25;
                                    dStopCaptime_Sec = dStartCaptime_Sec + 1;

                                    double minValue = 0, maxValue = 0;
                                    // Vbus and Ibus are averaged 75 ms after the D- message, which
                                    // places the reading after the transition back to load point
                                    // A. The Ibus value is not used afterwards.
                                    double dValue9V = FWAppObj.FWHost.RTDataManager.GetAverageValue((int)LSADC_Channel.Vbus,
                                         objQclegmsg.dStartTime + 0.075, 0.01, out minValue, out maxValue);
                                    double dValue9v_1 = FWAppObj.FWHost.RTDataManager.GetAverageValue((int)LSADC_Channel.Ibus,
                                         objQclegmsg.dStartTime + 0.075, 0.01, out minValue, out maxValue);
                                    // loadPointA1 keeps the load point A reading taken after the
                                    // return, so it can be logged and compared with the loadPointA
                                    // value from the load point A test.
                                    loadPointA1 = dValue9V;
                                    if (dValue9V > 4.25)
                                    {
                                        testObj.TestResultObject.UpdateTestResult(TestResult.Passed);
                                        testObj.TestResultObject.UpdateTestDesc(
                                            "Measured VBUS voltage is:" + ModuleHelper.FormatVolt(dValue9V, Units.V),-1,false);
                                        FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Release, "LoadPoint A measured value: " + ModuleHelper.FormatVolt(loadPointA, Units.mVolt));
                                        FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Release, "LoadPoint A1 measured value: " + ModuleHelper.FormatVolt(loadPointA1, Units.mVolt));
                                        // The returned load point A has to stay within 0.1 V of
                                        // the first one in either direction. For example, 5.10 V
                                        // against 4.95 V gives 0.15 V and fails, while 5.10 V
                                        // against 5.05 V passes.
                                        double loadPointDiff = loadPointA - loadPointA1;
                                        if (loadPointDiff > 0.1 || loadPointDiff<-0.1)
                                        {
                                            testObj.TestResultObject.UpdateTestResult(TestResult.Failed);
                                            testObj.TestResultObject.UpdateTestDesc(
                                                "Measured Load point diffrence is:" + ModuleHelper.FormatVolt(loadPointDiff, Units.V) + "limit[+/-0.1 V]",-1,false);
                                        }
                                        else
                                        {
                                            testObj.TestResultObject.UpdateTestResult(TestResult.Passed);
                                            testObj.TestResultObject.UpdateTestDesc(
                                                "Measured Load point diffrence is:" + ModuleHelper.FormatVolt(loadPointDiff, Units.V),-1,false);
                                        }
                                        // The same 3 A power rule as in the A-to-B check: report
                                        // only below 18 W rated, otherwise fail under 18 W.
                                        if (ModuleHelper.dQCratedPwr < 18)
                                            testObj.TestResultObject.UpdateTestDesc(
                                                "DUT's Load Point-A Measured Power is:" + (dValue9V * 3).ToString() + "w. Limit[>=18w]", -1, false);
                                        else
                                        {   
                                            if (dValue9V * 3 < 18)
                                                testObj.TestResultObject.UpdateTestResult(TestResult.Failed);
                                            else
                                                testObj.TestResultObject.UpdateTestResult(TestResult.Passed);
                                            testObj.TestResultObject.UpdateTestDesc(
                                            "DUT's Load Point-A Measured Power is:" + (dValue9V * 3).ToString() + "w. Limit[>=18w]",-1,false);
                                        }
                                    }
                                    else
                                    {
                                        testObj.TestResultObject.UpdateTestResult(TestResult.Failed);
                                        testObj.TestResultObject.UpdateTestDesc(
                                            "VBUS undershoot below 4.25V after D- Pulse from 3.3V to 0.6V.", -1, false);
                                    }
                                    // If a 3 A load message is found, the 4.25 V limit is applied
                                    // again. It uses the same reading taken after the D- pulse,
                                    // not a new one.
                                    objQclegmsg = getEloadCurrrent(objtesterComm.m_StrmSrv.GetAssertionMsgs, 3, 0, 0);
                                    if (objQclegmsg != null)
                                    {
                                        if (dValue9V > 4.25)
                                            testObj.TestResultObject.UpdateTestResult(TestResult.Passed);
                                        else
                                        {
                                            testObj.TestResultObject.UpdateTestResult(TestResult.Failed);
                                            testObj.TestResultObject.UpdateTestDesc("VBUS undershoot below 4.25V after increasing load to 3A.", -1, false);
                                        }
                                    }
                                }
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        flag = false;
                        FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Release, "QC_Legacy_Factory : QC_LG_TC_42_Transition_from_Load_Point_B_to_Load_Point_A() -> ", ex);
                    }
                    // Runs whether or not the try body threw. It comes before the waveform capture
                    // and the Stop_Service call, which passes objQcStopService.
                    objTester.ConfigEload(1, 0, false, 0, false, 100, VCONNLoading.No, true);

                    wvfmCaptur.Capture_WaveformImg(testObj, false, dStartCaptime_Sec, dStopCaptime_Sec,
                    0, 5, RTPerChlist);
                    objtesterComm.Stop_Service(testObj.DisplayName, true, testObj, false, objQcStopService);
                }
                else
                {
                    testObj.TestResultObject.UpdateTestResult(TestResult.NotAvailable);
                    testObj.TestResultObject.UpdateTestDesc("Insufficient data updated. Please Re-run Group testcases[40,41,42].",-1,false);
                }
            }
            else
            {
                testObj.TestResultObject.UpdateTestResult(TestResult.NotApplicable);
                testObj.TestResultObject.UpdateTestDesc("Test case is not applicable for QC 2.0 Devices",-1,false);
            }
            return flag;
        }
        #endregion

        #region : TestCase43 : QC_LF_TC_43_QC_and_USB_PD_transition :
        /// <summary>
        /// Runs the selected QC and USB PD transition test cases.
        /// </summary>
        public bool ExecuteQCLegacy_USB_Trans()
        {
            bool flag = false;

            try
            {
                if (ModuleHelper.TestCaseList.Count > 0)
                {
                    for (int i = 0; i < ModuleHelper.TestCaseList.Count; i++)
                    {
                        TestCaseDetails objTestCase = ModuleHelper.TestCaseList[i];
                        // Checked before each entry, so a stop request ends the loop at once and
                        // returns false without running the remaining test cases.
                        if (FWAppObj.FWHost.StopRunSequence) return false;
                        if (objTestCase.IsSelected)
                        {
                            if (objTestCase.TestCaseEnum == TestCaseHelper.ComplianceTestEnum.Qc_2_0_QC_and_USB_PD_transition)
                            {
                                // The DebugLogging calls with true and false bracket the test run
                                // with its start and end times.
                                objtesterComm.DebugLogging(objTestCase.DisplayName, true,
                                    DateTime.Now.ToLongTimeString(), objTestCase);

                              TC_43_QC_and_USB_PD_transition_test(objTestCase);
                               
                                objtesterComm.DebugLogging(objTestCase.DisplayName, false,
                                   DateTime.Now.ToLongTimeString(), objTestCase);
                            }
                        }
                    }
                }
               
            }
            catch (Exception e)
            {
                // Any exception ends the whole loop. It is logged and not rethrown, so test cases
                // later in the list do not run.
                flag = false;
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Release, "QC_Legacy_Factory : ExecuteQCLegacy_USB_Trans() -> ", e);
            }
            return flag;
        }
       
        #endregion
    }
}
