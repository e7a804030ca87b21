/*
 * Validate checks, from a finished capture, that a D+ pulse train raises VBUS by 0.3 to 0.5 V over
 * a reference level and that a following D- pulse train brings it back within 0.1 V of that level.
 * Configure selects the tester scenario from the test-case enum. Validate then reads the assertion
 * messages the stream service already holds. It samples a reference VBUS (Vbus5#2) before the
 * first message, finds the D+ start and stop messages, confirms their edges and measures VBUS
 * after them, then repeats this for D-. The steps are nested, so each one is added to the shared
 * result object only when every earlier check it depends on found its messages. A missing message
 * ends the chain with one Incomplete step.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Flir.Atlas.Image;
using AppFrameWork;
using SelvaDex;
using TestCaseHelper;


namespace USB_PDModule.QC3Plus
{
    /// <summary>
    /// The step results built here are appended to ObjTestCaseDetails.TestResultObject, and
    /// Validate returns that object.
    /// </summary>
    class QC3Plus_TD_2_20mV_Step_Size_Test : TestCase
    {
        /// <summary>
        /// Supplies objQC3Helper, which runs the edge searches, formats times and gives
        /// timeOffsetForPulse, the delay added after a pulse stop before VBUS is sampled.
        /// </summary>
        QC3Plus_Factory objQC3Plus = null;
        /// <summary>
        /// Looks up the D+ and D- pulse start and stop messages in the assertion list by channel
        /// and operation.
        /// </summary>
        QC_Legacy_Factory ObjQcLegacy = null;
        /// <summary>
        /// Field initializers run before the constructor body, so this value is already set when it
        /// is handed to the legacy factory.
        /// </summary>
        USBPDDeviceType usbdevice = USBPDDeviceType.PDModule_B;

        public QC3Plus_TD_2_20mV_Step_Size_Test(TestCaseDetails objTestCaseDetails, PD_TesterCommCfg objCommonConfi)
            : base(objTestCaseDetails, objCommonConfi)
        {
            // Both factories are built here, so they exist before Configure or Validate can run.
            objQC3Plus = new QC3Plus_Factory(ObjCommonConfi);
            ObjQcLegacy = new QC_Legacy_Factory(usbdevice, objCommonConfi);
        }

        public override bool Configure()
        {
            // Nothing sets this to false, so Configure returns true even when the tester call
            // throws, and the exception only reaches the debug log.
            bool blFlag = true;
            try
            {
                //Configure the tester based on the scenario
                ObjCommonConfi.WaitFor(600);
                // The enum value minus START_QC3Plus is the scenario index the tester expects, so enum
                // value START_QC3Plus + 1 selects scenario 1. Reordering the enum would select a different
                // tester scenario.
                ObjCommonConfi.objTester.QC3_Plus_Test_Configuration((int)ObjTestCaseDetails.TestCaseEnum - (int)ComplianceTestEnum.START_QC3Plus);  //QC3_HV_20mVStepSize
            }
            catch (Exception e)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Advanced, "Configure-->>" + e, DebLogIdentifier.Data);
            }
            return blFlag;
        }//end of function Configure


        /// <summary>
        /// Returns the shared result object on every path, including after a caught exception,
        /// holding whichever steps were added before processing stopped.
        /// </summary>
        public override TestCaseHelper.PDTestResult Validate()
        {
            try
            {
                //  fetch the results proceed with validation
                List<PDMessage> listQCRightPackets = ObjCommonConfi.m_StrmSrv.GetAssertionMsgs;

                // Steps 21 and 23 carry only a label. Their outcome and detail come from
                // GetEdgeList and the results set below.
                PDTestResult objStep20 = new PDTestResult("Step20 - Measure and record Vbus (denote as Vbus5#2)", "");
                PDTestResult objStep21 = new PDTestResult("Step21 ", "");
                PDTestResult objStep22 = new PDTestResult("Step22 - Ensure Vbus voltage is within the expected range", "");
                PDTestResult objStep23 = new PDTestResult("Step23 ", "");
                PDTestResult objStep24 = new PDTestResult("Step24 - Ensure Vbus voltage is same as Vbus5#2 measured previously", "");

                // An empty list means nothing was captured. The else branch then marks the whole
                // result Incomplete, and no step is added.
                if (listQCRightPackets.Count > 0)
                {
                    // These rising-edge criteria are handed unchanged to both GetEdgeList calls.
                    Edge vSafe5VEdge = new Edge(1.5, 0.1, EdgeType.Rising);
                    // The reference point is 200 ms before the first assertion message. For
                    // example, a first start time of 1.35 s samples VBUS at 1.15 s, averaged over
                    // 0.05 s. Math.Abs only matters when the first message starts before 0.2 s: a
                    // start of 0.05 s gives 0.15 s.
                    double dSampledtimeForDpinLvl = Math.Abs((listQCRightPackets[0]).dStartTime - 0.200);
                    //1 check the Vbus voltage
                    double dSampledVbus5Volt_2 = FWAppObj.FWHost.RTDataManager.GetAverageValue((int)SignalPath.VBUS, dSampledtimeForDpinLvl, 0.05, true);
                    //1.1 - Vbus5#2 measured previously
                    objStep20.UpdateTestResult(TestResult.Pass);
                    // Step 20 passes unconditionally because it only records Vbus5#2, which steps
                    // 22 and 24 both compare against.
                    objStep20.UpdateTestDesc($"Measured Vbus voltage: {Math.Round(dSampledVbus5Volt_2, 3)}V at time {objQC3Plus.objQC3Helper.GetValueFormat(dSampledtimeForDpinLvl)} s", -1, false);
                    objStep20.MapPacketDetails(dSampledtimeForDpinLvl);
                    ObjTestCaseDetails.TestResultObject.AddTest(objStep20);
                    //2.check Dp pulse time diff
                    // to get the Dp start and stop time message with spec index
                    PDMessage dpstartmsg = ObjQcLegacy.getQCLegacyMsg(ObjCommonConfi.m_StrmSrv.GetAssertionMsgs, Datachannelmsg.Chd_p,  ChanelOpermsg.d_pulse_start);
                    // Both lookups read GetAssertionMsgs again instead of reusing
                    // listQCRightPackets.
                    PDMessage dpstopmsg = ObjQcLegacy.getQCLegacyMsg(ObjCommonConfi.m_StrmSrv.GetAssertionMsgs, Datachannelmsg.Chd_p, ChanelOpermsg.d_pulse_stop);
                    if (dpstartmsg != null && dpstopmsg != null)
                    {
                        //Get the particular start,stop and calculate the diff
                        double dDpStartTime = dpstartmsg.dStartTime;
                        double dDpStopTime = dpstopmsg.dStopTime;
                        double dDptimeDff = Math.Abs(dDpStartTime - dDpStopTime);
                        FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Advanced, $"Dp_pulseTimeDiff -->> {dDptimeDff}", DebLogIdentifier.Data);


                        //3 - measure the edge
                        // filter and colect the Edge list of Dp
                        bool blStatus = false;
                        double dEdgeTimestamp;

                        // Searches Cc2 from 100 ms before the D+ pulse start to the D+ stop.
                        // blStatus decides whether the chain goes on, and step 23 repeats the
                        // search with identical limits on Cc1.
                        objQC3Plus.objQC3Helper.GetEdgeList(objStep21, LSADC_Channel.Cc2, dDpStartTime - 0.1, dDpStopTime, vSafe5VEdge, 0.0025, 0.20, 20, out blStatus, out dEdgeTimestamp);

                        // measure dpedge details
                        if (blStatus)
                        {
                            objStep21.UpdateTestResult(TestResult.Pass);
                            ObjTestCaseDetails.TestResultObject.AddTest(objStep21);
                            //4.check the major diff in Vbus5#2
                            double dExpMinimumVbusVolStep22 = dSampledVbus5Volt_2 + 0.3;
                            // The expected rise after the D+ train is 0.3 to 0.5 V above Vbus5#2,
                            // with inclusive bounds. For example, 5.02 V gives a range of 5.32 to
                            // 5.52 V, so 5.40 V passes and 5.60 V fails.
                            double dExpMaximumVbusVolStep22 = dSampledVbus5Volt_2 + 0.5;
                            // VBUS is sampled timeOffsetForPulse after the last D+ pulse stops and
                            // averaged over 0.05 s. The same instant is shown in the description
                            // and mapped on the step.
                            double dGettimefor20stepsSize = dpstopmsg.dStopTime + objQC3Plus.objQC3Helper.timeOffsetForPulse;
                            double dVbusmeasureTime20Steps = FWAppObj.FWHost.RTDataManager.GetAverageValue((int)SignalPath.VBUS, dGettimefor20stepsSize, 0.05, true);


                            if (dVbusmeasureTime20Steps >= dExpMinimumVbusVolStep22 && dVbusmeasureTime20Steps <= dExpMaximumVbusVolStep22)
                                objStep22.UpdateTestResult(TestResult.Pass);
                            else
                                objStep22.UpdateTestResult(TestResult.Fail);

                            objStep22.UpdateTestDesc($"Measured Vbus Voltage value: {Math.Round(dVbusmeasureTime20Steps, 3)}V, " + $"Expected range({Math.Round(dExpMinimumVbusVolStep22, 3)} ~ {Math.Round(dExpMaximumVbusVolStep22, 3)}V)" + $" at time: {objQC3Plus.objQC3Helper.GetValueFormat(dGettimefor20stepsSize)} s", -1, false);
                            objStep22.MapPacketDetails(dGettimefor20stepsSize);
                            ObjTestCaseDetails.TestResultObject.AddTest(objStep22);

                            //5.check the D- pulse train
                            PDMessage dmStartMsg = ObjQcLegacy.getQCLegacyMsg(ObjCommonConfi.m_StrmSrv.GetAssertionMsgs, Datachannelmsg.Chd_m, ChanelOpermsg.d_pulse_start);
                            PDMessage dmStopMsg = ObjQcLegacy.getQCLegacyMsg(ObjCommonConfi.m_StrmSrv.GetAssertionMsgs, Datachannelmsg.Chd_m, ChanelOpermsg.d_pulse_stop);
                            // A missing D- start or stop each gives an Incomplete step 23 with its
                            // own hint, and step 24 is then never added.
                            if (dmStartMsg != null)
                            {
                                if (dmStopMsg != null)
                                {
                                    //time diff for Dm start and stop
                                    double dDmTimeDff = Math.Abs(dmStartMsg.dStartTime - dmStopMsg.dStopTime);
                                    //Just to map the packet details, below step is used
                                    // get the edge list of Step23
                                    bool blStatus23 = false;
                                    double dEdgeTimestamp23;
                                    // The window runs from 100 ms before the D- start to the D-
                                    // stop, using the same edge criteria and limits as step 21.
                                    objQC3Plus.objQC3Helper.GetEdgeList(objStep23, LSADC_Channel.Cc1, dmStartMsg.dStartTime - 0.1, dmStopMsg.dStopTime, vSafe5VEdge, 0.0025, 0.20, 20, out blStatus23, out dEdgeTimestamp23);
                                    if (blStatus23)
                                    {
                                        objStep23.UpdateTestResult(TestResult.Pass);
                                        ObjTestCaseDetails.TestResultObject.AddTest(objStep23);

                                        //6 - measure the Vbus voltage after pulse
                                        double dGettimeForStep24 = dmStopMsg.dStopTime + objQC3Plus.objQC3Helper.timeOffsetForPulse;
                                        double dVbusmeasureEdgeMeasured = FWAppObj.FWHost.RTDataManager.GetAverageValue((int)SignalPath.VBUS, dGettimeForStep24, 0.05, true);
                                        // Step 24 expects VBUS back within ±0.1 V of Vbus5#2,
                                        // bounds inclusive. For example, 5.02 V gives 4.92 to 5.12
                                        // V, so the D- train must undo the rise checked in step
                                        // 22.
                                        double dVbusMinimumAccptlvlForStep24 = dSampledVbus5Volt_2 - 0.1;
                                        double dVbusMaximumAccptlvlForStep24 = dSampledVbus5Volt_2 + 0.1;

                                        if (dVbusmeasureEdgeMeasured >= dVbusMinimumAccptlvlForStep24 && dVbusmeasureEdgeMeasured <= dVbusMaximumAccptlvlForStep24)
                                            objStep24.UpdateTestResult(TestResult.Pass);
                                        else
                                            objStep24.UpdateTestResult(TestResult.Fail);

                                        //step 24
                                        objStep24.UpdateTestDesc($"Measured Vbus Voltage value: {Math.Round(dVbusmeasureEdgeMeasured, 3)}V, " + $"Expected range({Math.Round(dVbusMinimumAccptlvlForStep24, 3)} ~ {Math.Round(dVbusMaximumAccptlvlForStep24, 3)}V)" + $" at time: {(objQC3Plus.objQC3Helper.GetValueFormat(dGettimeForStep24))} s", -1, false);
                                        objStep24.MapPacketDetails(dGettimeForStep24);
                                        ObjTestCaseDetails.TestResultObject.AddTest(objStep24);
                                    }
                                    else
                                    {
                                        // The D- edge search failed: step 23 is Incomplete with no
                                        // description, and step 24 is never added.
                                        objStep23.UpdateTestResult(TestResult.Incomplete);
                                        ObjTestCaseDetails.TestResultObject.AddTest(objStep23);
                                    }
                                }
                                else
                                {
                                    objStep23.UpdateTestResult(TestResult.Incomplete);
                                    objStep23.UpdateTestDesc("Check the D- Stop and confirm the failure", -1, false);
                                    ObjTestCaseDetails.TestResultObject.AddTest(objStep23);
                                }
                            }
                            else
                            {
                                objStep23.UpdateTestResult(TestResult.Incomplete);
                                objStep23.UpdateTestDesc("Check the D- Start and confirm the failure", -1, false);
                                ObjTestCaseDetails.TestResultObject.AddTest(objStep23);
                            }

                        }
                        else
                        {
                            // The D+ edge search failed: step 21 is Incomplete with no
                            // description, and steps 22 to 24 are skipped.
                            objStep21.UpdateTestResult(TestResult.Incomplete);
                            ObjTestCaseDetails.TestResultObject.AddTest(objStep21);
                        }

                    }
                    else
                    {
                        // Both D+ messages must exist. If either is missing, the chain stops here
                        // after step 20.
                        objStep21.UpdateTestResult(TestResult.Incomplete);
                        objStep21.UpdateTestDesc("Check the D+ Start and Stop and confirm the failure", -1, false);
                        ObjTestCaseDetails.TestResultObject.AddTest(objStep21);
                    }
                }
                else
                {
                    // The state is set on the whole result rather than on any step.
                    ObjTestCaseDetails.TestResultObject.UpdateTestResult(TestResult.Incomplete);
                    ObjTestCaseDetails.TestResultObject.UpdateTestDesc($"Verify the signal capture and confirm the failure", -1, false);

                }
            }
            catch (Exception e)
            {
                // After a throw, later steps stay unadded, and the caller still receives the
                // result object returned below.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Advanced, "Validate-->>" + e, DebLogIdentifier.Data);
            }
            return ObjTestCaseDetails.TestResultObject;
        }//end of function Validate
    }
}
