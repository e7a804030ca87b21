/*
 * Validates a BC 1.2 sink test case by checking assertion events that the stream server recorded,
 * adding one PDTestResult per checked step to the test case's shared TestResultObject. Validate
 * looks up each assertion with Get_BC_1_2_Msg, starting the search at iIndex. After each event it
 * finds, iIndex moves to that event's ActualGlobalIndex, so each later step is searched after the
 * earlier ones. Voltage and current checks take averages from RTDataManager at times taken from
 * those events. When the step checks run, a first pass with testIteration 1 raises the counter and
 * calls Validate again, and the second pass starts its search after the AssEvent_ST5 event. Each
 * pass ends by adding a Pass result that asks for manual analysis of the capture.
 */
namespace USB_PDModule.BC_1_2_Tests
{
    using AppFrameWork;
    using SelvaDex;
    using System;
    using TestCaseHelper;


    class QC_BC_Snk_5_Qc_Negotiation_Test : BC_1_2_Tests
    {
        /// <summary>
        /// Pass counter read by Validate: 1 on the first pass and 2 on the recursive pass. It
        /// changes both where the assertion search starts and how far step 4 looks back.
        /// </summary>
        public int testIteration = 1;
        /// <summary>
        /// Hands the test case details, tester configuration and helper to BC_1_2_Tests; Validate
        /// works through the inherited objBC_1_2_helper, ObjCommonConfi and ObjTestCaseDetails.
        /// </summary>
        public QC_BC_Snk_5_Qc_Negotiation_Test( TestCaseHelper.TestCaseDetails objTestCaseDetails,
                                               PD_TesterCommCfg objCommonConfi,
                                               BC_1_2_Helper objBC_1_2_Helper)
                : base( objTestCaseDetails, objCommonConfi, objBC_1_2_Helper )
        {
            objBC_1_2_Helper = new BC_1_2_Helper( objCommonConfi );
        }

        /// <summary>
        /// Runs the base configuration and returns true whether or not base.Configure throws, since
        /// blnRetVal is never changed and the exception is caught here.
        /// </summary>
        public override bool Configure()
        {
            bool blnRetVal = true;
            try
            {
                base.Configure();
            }
            catch (Exception ex)
            {
            }

            return blnRetVal;
        }

        /// <summary>
        /// Returns the test case's TestResultObject in every case; an exception is passed to
        /// LogExceptionIntoDebugLogger instead of leaving the method.
        /// </summary>
        public override PDTestResult Validate()
        {
            try
            {
                double actualStartTiming = 0;
                double actualEndTimnig = 0;

                // Starting index passed to every Get_BC_1_2_Msg call; each event that is found
                // moves it to that event's ActualGlobalIndex.
                int iIndex = 0;

                // On the second pass the search starts at the AssEvent_ST5 event, so events
                // already matched on the first pass are skipped; if that event is missing, iIndex
                // stays 0.
                if(testIteration == 2)
                {
                    PDMessage msgReceived = objBC_1_2_helper.Get_BC_1_2_Msg(ObjCommonConfi.m_StrmSrv.GetAssertionMsgs,
                    MsgTypeSec.AssEvent_ST5, 0);
                    if (msgReceived != null)
                    { iIndex = msgReceived.ActualGlobalIndex; }
                }

                // Step 1 lookup; it yields null when no AssEvent_ST1_DPNDshort event is found at
                // or after iIndex.
                PDMessage _pdmsgbusIdle = objBC_1_2_helper.Get_BC_1_2_Msg(ObjCommonConfi.m_StrmSrv.GetAssertionMsgs, MsgTypeSec.AssEvent_ST1_DPNDshort,
                                                                        iIndex);

                string msg = "";
                // This result object is used again at the end for the manual-analysis entry.
                PDTestResult test = new PDTestResult(TestValidationPriority.Regular);

                bool blnTestFail = false;

                // All step checks below run only when blnTestFail is true.
                if (blnTestFail)
                {
                    // A missing step 1 or step 2 event gives a Warning, not a Fail, and leaves
                    // iIndex unchanged, so the next search starts from the same place.
                    if (_pdmsgbusIdle != null)
                    {
                        msg = "Tester applied short on D+ and D- with 40ohm resistor";
                        test.UpdateTestResult(TestResult.Pass);
                        iIndex = _pdmsgbusIdle.ActualGlobalIndex;
                    }
                    else
                    {
                        msg = "Tester failed to short D+ and D- with 200ohm Resistor";
                        test.UpdateTestResult(TestResult.Warning);
                    }
                    test.TestName = msg;
                    ObjTestCaseDetails.TestResultObject.AddTest(test);


                    _pdmsgbusIdle = null;
                    _pdmsgbusIdle = objBC_1_2_helper.Get_BC_1_2_Msg(ObjCommonConfi.m_StrmSrv.GetAssertionMsgs, MsgTypeSec.AssEvent_ST2_VBus5V,
                                                                            iIndex);
                    PDTestResult testVbus = new PDTestResult(TestValidationPriority.Regular);
                    if (_pdmsgbusIdle != null)
                    {
                        msg = "Tester applied 5V on VBUS";
                        testVbus.UpdateTestResult(TestResult.Pass);
                        iIndex = _pdmsgbusIdle.ActualGlobalIndex;
                    }
                    else
                    {
                        msg = "Tester failed to apply VBUS 5V";
                        testVbus.UpdateTestResult(TestResult.Warning);
                    }
                    testVbus.TestName = msg;
                    ObjTestCaseDetails.TestResultObject.AddTest(testVbus);


                    PDTestResult testST3 = new PDTestResult(TestValidationPriority.Regular);
                    PDMessage pdMSGDPDM = objBC_1_2_helper.Get_BC_1_2_Msg(ObjCommonConfi.m_StrmSrv.GetAssertionMsgs, MsgTypeSec.AssEvent_ST3_DPdurTcblPD,
                                                                        iIndex);
                    double avgDp = AppFrameWork.FWAppObj.FWHost.RTDataManager.GetAverageValue(6, (pdMSGDPDM.dStartTime), 0.01, out actualStartTiming, out actualEndTimnig, true);
                    // The channel 6 average at the ST3 event start passes only from 0.5 to 0.7
                    // inclusive; for example, 0.62 passes, while 0.45 or 0.72 fails.
                    if ((avgDp >= 0.5)
                        && (avgDp <= 0.7))
                    {
                        msg = "step 3 : DUT applied D+ voltage within VDM_SRC range. Limit[0.5 ~ 0.7]. Measured D+ voltage : " +
                                            ModuleHelper.FormatVolt(avgDp, Units.VOLT) + " at : " + ModuleHelper.FormatTime(_pdmsgbusIdle.dStartTime + 0.01, Units.SEC);
                        testST3.UpdateTestResult(TestResult.Pass);
                    }
                    else
                    {
                        msg = "step 3 : DUT failed to maintain D+ voltage in VDM_SRC range. Limit[0.5 ~ 0.7]. Measured D+ voltage : " +
                                            ModuleHelper.FormatVolt(avgDp, Units.VOLT) + " at : " + ModuleHelper.FormatTime(_pdmsgbusIdle.dStartTime + 0.01, Units.SEC);
                        testST3.UpdateTestResult(TestResult.Fail);
                    }
                    testST3.TestName = msg;
                    ObjTestCaseDetails.TestResultObject.AddTest(testST3);



                    PDMessage DmPDM = objBC_1_2_helper.Get_BC_1_2_Msg(ObjCommonConfi.m_StrmSrv.GetAssertionMsgs, MsgTypeSec.AssEvent_ST4_DnDurDPD,
                                                                       iIndex);
                    // Set to false when the ST4 event is missing, which skips the look-back check
                    // and leaves avgDp holding the step 3 reading.
                    bool ST4_StateValidate = true;
                    PDTestResult testD5 = new PDTestResult(TestValidationPriority.Regular);
                    if (DmPDM != null)
                    {
                        msg = "Tester removed short on D+ and D-";
                        testD5.UpdateTestResult(TestResult.Pass);
                        iIndex = DmPDM.ActualGlobalIndex;
                    }
                    else
                    {
                        msg = "Tester failed to remove short on D+ and D-";
                        testD5.UpdateTestResult(TestResult.Warning);
                        ST4_StateValidate = false;
                    }

                    if (ST4_StateValidate)
                    {
                        // Look-back before the ST4 event is 1.05 on the first pass and 1.45 on the
                        // second; with ST4 starting at 12.0, the average is taken at 10.95 or
                        // 10.55.
                        double _dTime = 1.05;
                        if(testIteration == 1)
                        {
                            avgDp = AppFrameWork.FWAppObj.FWHost.RTDataManager.GetAverageValue(6, (DmPDM.dStartTime - _dTime), 0.01, out actualStartTiming, out actualEndTimnig, true);
                        }
                        else
                        {
                            _dTime = 1.45;
                            avgDp = AppFrameWork.FWAppObj.FWHost.RTDataManager.GetAverageValue(6, (DmPDM.dStartTime - _dTime), 0.01, out actualStartTiming, out actualEndTimnig, true);
                        }
                        if ((avgDp >= 0.5)
                        && (avgDp <= 0.7))
                        {
                            testD5.UpdateTestResult(TestResult.Pass);
                            // Appended to the step 4 message, so one entry reports both whether
                            // the event was found and the timing result.
                            msg = msg + "Tester removed short on D+ and D- after " + _dTime.ToString() +"S after detecting D+ 0.6V";
                        }
                        else
                        {
                            testD5.UpdateTestResult(TestResult.Warning);
                            msg = msg + "Tester failed to remove short on D+ and D- after " + _dTime.ToString() + "S after detecting D+ 0.6V";
                        }
                    }


                    testD5.TestName = msg;
                    ObjTestCaseDetails.TestResultObject.AddTest(testD5);



                    PDTestResult testST5 = new PDTestResult(TestValidationPriority.Regular);
                    // Step 5 depends on the latest avgDp, which is the look-back reading when ST4
                    // was found and the step 3 reading otherwise.
                    if ((avgDp >= 0.5)
                        && (avgDp <= 0.7))
                    {
                        avgDp = AppFrameWork.FWAppObj.FWHost.RTDataManager.GetAverageValue(6, (DmPDM.dStartTime + 0.01), 0.01, out actualStartTiming, out actualEndTimnig, true);
                        // Only avgDm decides the step 5 result: a channel 7 average above 0.25
                        // fails, so 0.30 fails and 0.25 passes.
                        double avgDm = AppFrameWork.FWAppObj.FWHost.RTDataManager.GetAverageValue(7, DmPDM.dStartTime, 1, out actualStartTiming, out actualEndTimnig, true);
                        if (avgDm > 0.25)
                        {
                            msg = "Step 5 : DUT failed to maintain D- below VDAT_REF. limit[0.25V]";
                            testST5.UpdateTestResult(TestResult.Fail);
                        }
                        else
                        {
                            msg = "Step 5 : DUT D- voltage stays below 0.25V for 1ms. Measured D- voltage " + ModuleHelper.FormatVolt(avgDm, Units.VOLT);
                            testST5.UpdateTestResult(TestResult.Pass);
                        }
                    } else
                    {
                        msg = "Step 5 : DUT failed to maintain D+ voltage at 0.6V range";
                        testST5.UpdateTestResult(TestResult.Fail);
                    }


                    testST5.TestName = msg;
                    ObjTestCaseDetails.TestResultObject.AddTest(testST5);

                    PDTestResult st5MT16_25 = new PDTestResult(TestValidationPriority.Regular);
                    // The channel 0 average taken 10 after the ST4 start time must be at most 3;
                    // 2.4 passes and 3.2 fails.
                    double _dvIn = AppFrameWork.FWAppObj.FWHost.RTDataManager.GetAverageValue(0, DmPDM.dStartTime + 10, 0.01, out actualStartTiming, out actualEndTimnig, true);
                    if (_dvIn <= 3)
                    {
                        st5MT16_25.UpdateTestResult(TestResult.Pass);
                        msg = $"Measured VBUS current {_dvIn}A  is within in limit [3A]";
                    }
                    else
                    {
                        msg = "DUT applied more than 3A in VBUS current";
                        st5MT16_25.UpdateTestResult(TestResult.Fail);
                    }

                    st5MT16_25.TestName = msg;
                    ObjTestCaseDetails.TestResultObject.AddTest(st5MT16_25);


                    // The first pass runs every check again with testIteration at 2. Both passes
                    // add to the same TestResultObject, and the first pass then goes on to the
                    // lines below.
                    if (testIteration == 1)
                    {
                        testIteration++;
                        Validate();
                    }
                }

                msg = "Please analyse the test capture and verify voltage changes";
                test.TestName = msg;
                test.UpdateTestResult(TestResult.Pass);
                ObjTestCaseDetails.TestResultObject.AddTest(test);
            }
            catch (Exception ex)
            {
                BC_1_2_Helper.LogExceptionIntoDebugLogger(ex);
            }

            // The same object gathers the entries from every pass, so the caller receives all of
            // them.
            return ObjTestCaseDetails.TestResultObject;
        }
    }
}
