/*
 * Defines the BC 1.2 sink test scripts that the engine creates by reflection. The abstract base
 * works out a numeric test id from the enum, starts the streamer on VBUS, CC1, D+ and D- ADC
 * channels, and then configures the tester. It does this either by test id or, for the QC-source
 * retest, with a timed start/stop sequence. The initial power-up test sets a fixture first, then
 * checks up to three steps against captured BC 1.2 assertions and D+ samples: the 5 V assertion,
 * D+ between 0.5 V and 0.7 V with detection inside the limit, and D+ falling below 0.5 V. Each
 * step adds its own result to the object that Validate returns.
 */
using AppFrameWork;
using CalibLibrary;
using BeltaRex;
using SelvaDex;
using System;
using System.Collections.Generic;
using System.Linq;
using TestCaseHelper;

namespace USB_PDModule.BC_1_2_Tests
{
    internal abstract class BC_1_2_Tests : TestCase
    {
        #region Variables
        /// <summary>
        /// These are the ADC channels the streamer samples. Validate averages D+ from this stream.
        /// </summary>
        internal List<AppFrameWork.LSADC_Channel> ChannelList;
        public BC_1_2_Helper objBC_1_2_helper = null;
        /// <summary>
        /// Offset of this test's enum value from QC_BC_SNK_1_Initial_Power_up_Test. It is set in
        /// Configure and sent to the tester.
        /// </summary>
        public int iTestId = 0;
        #endregion Varaiables

        #region Constructor

        public BC_1_2_Tests(TestCaseHelper.TestCaseDetails objTestCaseDetails, PD_TesterCommCfg objCommonConfi, BC_1_2_Helper objBC_1_2_Helper)
            : base(objTestCaseDetails, objCommonConfi)
        {

            ChannelList = new List<AppFrameWork.LSADC_Channel>();
            ChannelList.Add(LSADC_Channel.CHANNEL_VBUS_Min);
            ChannelList.Add(LSADC_Channel.CHANNEL_CC1);
            ChannelList.Add(LSADC_Channel.CHANNEL_DP);
            ChannelList.Add(LSADC_Channel.CHANNEL_DM);


            objBC_1_2_helper = objBC_1_2_Helper;

        }
        #endregion Constructor

        #region Public Methods
        public override bool Configure()
        {
            bool retVal = true;
            try
            {
                // Enum subtraction: the initial power-up test gets 0, and an entry whose value is
                // 3 higher gets 3.
                iTestId = ObjTestCaseDetails.TestCaseEnum - ComplianceTestEnum.QC_BC_SNK_1_Initial_Power_up_Test;

                // Start the streamer with required lsadcchannels
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Info, "#BC_1.2 debug - Streamer start : " + DateTime.Now.ToString(), DebLogIdentifier.Current_Thread_Log);
                // Starting the streamer before configuring the tester means the assertions and
                // samples caused by the configuration are captured.
                StartStreamer(ChannelList, false, false, false);


                if (ObjTestCaseDetails.TestCaseEnum == ComplianceTestEnum.QC_BC_SNK_1_Retest_with_Qc_Source)
                {

                    // The retest drives the QC source through four calls, each with a different
                    // flag pattern, pausing 60 s, 0.5 s and 60 s between them. This Configure
                    // therefore takes just over two minutes, and the engine skips its usual 40 s
                    // wait for it.
                    ObjCommonConfi.objTester.Qc_Source_start_stop(true, false, false);
                    ObjCommonConfi.WaitFor(60000);
                    ObjCommonConfi.objTester.Qc_Source_start_stop(false, false, true);
                    ObjCommonConfi.WaitFor(500);
                    ObjCommonConfi.objTester.Qc_Source_start_stop(false, true, false);
                    ObjCommonConfi.WaitFor(60000);
                    ObjCommonConfi.objTester.Qc_Source_start_stop(false, false, true);
                

                }
                else
                    ObjCommonConfi.objTester.BC_1_2_test_Configuration(iTestId);
            }
            catch (Exception ex)
            {

            }
            // retVal is never changed, so Configure reports true even when the try block threw,
            // and the engine then always calls StopStreamer.
            return retVal;
        }
        #endregion
    }

    // TestCaseEnum   BC_1_2_Tests  initial power-up test
    internal class QC_BC_SNK_1_Initial_Power_up_Test : BC_1_2_Tests
    {
        public QC_BC_SNK_1_Initial_Power_up_Test(TestCaseHelper.TestCaseDetails objTestCaseDetails, PD_TesterCommCfg objCommonConfi, BC_1_2_Helper objBC_1_2_Helper_base)
            : base(objTestCaseDetails, objCommonConfi, objBC_1_2_Helper_base)
        {


        }

        public override bool Configure()
        {
            bool retVal = true;
            try
            {
                // The fixture is set before the base Configure starts the streamer and sends test
                // id 0.
                ObjCommonConfi.objTester.BC_1_2_External_Fixtuer_Control(BC_1_2_TestConfiguration.conf_QcSrc_DM_0p8);
                base.Configure();
            }
            catch (Exception ex)
            {
                BC_1_2_Helper.LogExceptionIntoDebugLogger(ex);
            }
            return retVal;
        }
        /// <summary>
        /// Steps are linked. Step 1 supplies the start index for step 3, and step 2 decides through
        /// detected whether step 3 runs at all. After an exception, the results already added are
        /// still returned.
        /// </summary>
        public override PDTestResult Validate()
        {
            try
            {
                Double dAvg = 0;
                Double dStdDev = 0;
                bool detected = false;
                // Holds the ActualGlobalIndex of the step 1 message; it stays 0 when that message
                // is missing.
                int primaryDetecIndex = 0;
                string sDetails = "";
                PDMessage TestMsg;

                PDTestResult testResult;
                {
                    #region Step-2
                    TestMsg = null;
                    // Searched from index 0. A missing message marks step 1 Incomplete rather than
                    // Failed.
                    TestMsg = objBC_1_2_helper.Get_BC_1_2_Msg(ObjCommonConfi.m_StrmSrv.GetAssertionMsgs, MsgTypeSec.USB_20_BC_1_2_BC_SNK_1_3S_All_Combinations,0);
                    testResult = new PDTestResult(TestValidationPriority.Mandatory);
                    //Expected:
                    //   •	PD tester shall decode and record observed VBUS voltage.
                    if (TestMsg != null)// testcase passed
                    {
                        {
                            testResult.UpdateTestResult(TestResult.Passed);
                            sDetails = "Tester applied VBUS voltage to 5V";
                            primaryDetecIndex = TestMsg.ActualGlobalIndex;
                        }
                    }
                    else//testcase failed
                    {
                        sDetails = "Tester failed to set VBUS voltage to 5V range";
                        testResult.UpdateTestResult(TestResult.Incomplete);
                    }
                    testResult.TestName = "Step 1 : Tester applies 5V on VBUS";
                    testResult.UpdateTestDesc(sDetails, -1, false);
                    ObjTestCaseDetails.TestResultObject.AddTest(testResult);
                    #endregion
                }
                {
                    #region Step-3
                    PDTestResult testResultCC2 = new PDTestResult(TestValidationPriority.Mandatory);
                    TestMsg = null;
                    TestMsg = objBC_1_2_helper.Get_BC_1_2_Msg(ObjCommonConfi.m_StrmSrv.GetAssertionMsgs, MsgTypeSec.USB_20_BC_1_2_BC_SNK_1_Verify_D_plus_above_0_5v_after_5s,0);
                    #region
                    //Expected:
                    //   •	PD tester shall decode and record observed D+ voltage.
                    if (TestMsg != null)
                    {

                            double timeOfEvent = TestMsg.dStartTime;
                            // Averages D+ around the assertion's start time with a window of 0.01.
                            // The returned value is what is judged, not dAvg.
                            double dSampleMeasuredVoltage = FWAppObj.FWHost.RTDataManager.GetAverageValue((int)LSADC_Channel.CHANNEL_DP, timeOfEvent, 0.01, out dAvg, out dStdDev);
                            // The band is inclusive: 0.50 V and 0.70 V pass, 0.72 V fails. Only a
                            // pass sets detected, so any other outcome leaves step 3 out.
                            if (dSampleMeasuredVoltage >= 0.5 && dSampleMeasuredVoltage <= 0.7)
                            {
                                testResultCC2.UpdateTestResult(TestResult.Passed);
                                sDetails = "D+ voltage is above 0.5V. Measured D+ voltage is " + ModuleHelper.FormatVolt(dSampleMeasuredVoltage, Units.Volt) + ". Measured time : " + ModuleHelper.FormatTime(TestMsg.dStartTime, Units.MilliSec);
                                detected = true;
                            }
                            else
                            {
                                testResultCC2.UpdateTestResult(TestResult.Failed);
                                sDetails = "DUT failed to maintain D+ voltage in 0.5V range after applying 5V on VBUS.";
                                sDetails += "Measured D+ voltage is " + ModuleHelper.FormatVolt(dSampleMeasuredVoltage, Units.Volt) + ". Measured time : " + ModuleHelper.FormatTime(TestMsg.dStartTime, Units.MilliSec);
                            }
                        
                            // verify that device is detected within 1S interval or not 

                            PDMessage DetectMsg = null;
                            // Searches the whole assertion list again from index 0 for the
                            // detection message.
                            DetectMsg = objBC_1_2_helper.Get_BC_1_2_Msg(ObjCommonConfi.m_StrmSrv.GetAssertionMsgs,MsgTypeSec.USB_20_BC_1_2_BC_SNK_4_Device_detect_1S,0);
                           if (DetectMsg != null)
                            {
                                // The two start times are subtracted and rounded to two places.
                                // For example, 5.30 - 4.50 = 0.80 is within the limit of 1, while
                                // 6.00 - 4.50 = 1.50 is not.
                                Double timediff = TestMsg.dStartTime - DetectMsg.dStartTime;
                                timediff = Math.Round(timediff, 2);
                                if (timediff <= 1)
                                {
                                    testResultCC2.UpdateTestResult(TestResult.Passed);
                                    
                        }
                                else 
                                {
                                    testResultCC2.UpdateTestResult(TestResult.Failed);
                                    sDetails += " \n Primary detection detected after 1S from VBUS turn on to 5V. Primary detection was detected at : " + ModuleHelper.FormatTime(TestMsg.dStartTime, Units.MilliSec);

                                }
                            }
                            else
                            {
                                // With no detection message, step 2 is marked Incomplete, and the
                                // voltage text already in sDetails is kept.
                                testResultCC2.UpdateTestResult(TestResult.Incomplete);
                                sDetails += " \n Tester failed to apply VBUS 5V";

                            }



                        
                    }
                    else
                    {
                        // Without the D+ assertion, step 2 fails and detected stays false, so no
                        // step 3 result is added.
                        testResultCC2.UpdateTestResult(TestResult.Failed);
                        sDetails = "DUT failed to maintain D+ voltage in 0.5V range after applying 5V on VBUS.";
                      
                    }

                    testResultCC2.TestName = "Step 2 : Verify D+ above 0.5V";
                    testResultCC2.UpdateTestDesc(sDetails, -1, false);
                    ObjTestCaseDetails.TestResultObject.AddTest(testResultCC2);
                    #endregion Step-2

                    // Verify D+ less 0.5V
                    if (detected)
                    {
                        #region Step-4
                        TestMsg = null;
                        PDTestResult testResultCC3 = new PDTestResult(TestValidationPriority.Mandatory);
                        
                        // Starts the search at the index saved in step 1. When step 1 found
                        // nothing that index is 0, and a missing message here records step 3 as
                        // failed.
                        TestMsg = objBC_1_2_helper.Get_BC_1_2_Msg(ObjCommonConfi.m_StrmSrv.GetAssertionMsgs, MsgTypeSec.USB_20_BC_1_2_BC_SNK_1_Verify_D_plus_less_0_5v, primaryDetecIndex);


                        if (TestMsg != null)
                        {
                        // Finds a D+ clock tick starting from the assertion time, using the
                        // arguments 5, 0.30 and false. It then converts the tick to a time and
                        // averages D+ at that time.
                        long tickForDetection = FWAppObj.FWHost.RTDataManager.GetClockTickForValue((int)LSADC_Channel.CHANNEL_DP, TestMsg.dStartTime,5, 0.30,false);
                        double dTimeForValue = FWAppObj.FWHost.RTDataManager.GetTimeForTicks(tickForDetection);
                        // The limit below is strict: 0.49 V passes and 0.50 V fails.
                        double dSampleMeasuredVoltage = FWAppObj.FWHost.RTDataManager.GetAverageValue((int)LSADC_Channel.CHANNEL_DP, dTimeForValue, 0.01, out dAvg, out dStdDev);

                        //Expected:
                        //PD tester shall decode and record observed D+ voltage.
                        if (dSampleMeasuredVoltage < 0.5)
                        {
                            testResultCC3.UpdateTestResult(TestResult.Passed);
                            sDetails = "D+ voltage is within limit[<0.5]. Measured D+ voltage is " + ModuleHelper.FormatVolt(dSampleMeasuredVoltage, Units.Volt) + ". Measured time : " + ModuleHelper.FormatTime(dTimeForValue, Units.MilliSec);
                            
                        }
                        else
                        {
                            testResultCC3.UpdateTestResult(TestResult.Failed);
                            sDetails = "DUT failed to drop D+ voltage below 0.5V after removing 5V on VBUS. Measured D+ voltage is " + ModuleHelper.FormatVolt(dSampleMeasuredVoltage, Units.Volt) + ". Measured time : " + ModuleHelper.FormatTime(dTimeForValue, Units.MilliSec);
                            

                        }
                        }
                        else
                        {
                            // A missing message fails step 3 rather than marking it Incomplete.
                            testResultCC3.UpdateTestResult(TestResult.Failed);
                            sDetails = "DUT failed to drop D+ voltage below 0.5V after removing 5V on VBUS.";
                        }

                        testResultCC3.TestName = "Step 3: Verify D+ drops below 0.5V";
                        testResultCC3.UpdateTestDesc(sDetails, -1, false);
                        ObjTestCaseDetails.TestResultObject.AddTest(testResultCC3);


                        #endregion Step-4

                    }

                }
            }
            catch (Exception objException)
            {
                BC_1_2_Helper.LogExceptionIntoDebugLogger(objException);
            }
            // Returned even after an exception, holding only the steps added before it.
            return ObjTestCaseDetails.TestResultObject;
        }

        #endregion Public Methods
    }
}
