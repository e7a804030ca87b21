/*
 * Drives a tester through Quick Charge 3+ checks: it sets the tester up with PD disabled, then
 * checks D+ and D- pulse trains, VBUS settling and a VBUS step near 6 V against timing windows,
 * using samples held by the framework's real-time data manager. Most checks write verdicts and
 * descriptions straight into the PDTestResult objects they are given, and return a bool or a value
 * the caller can act on. GetEdgeList is the core pulse checker. Validate_30msPulseRange and
 * Validate_20msPulseRange run it on both data lines and then compare the first-edge times of the
 * two lines. Apart from setup, the public methods catch exceptions, so callers get false, -1 or an
 * unrounded value instead of a throw.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SelvaDex;
using AppFrameWork;
using CalibLibrary;
using TestCaseHelper;
using RealTimeDataModule = AppFrameWork.RealTimeDataModule;

namespace USB_PDModule.QC3Plus
{
    /// <summary>
    /// One instance ties a tester connection to a QC legacy message factory, and timeOffsetForPulse
    /// and CompensationRes stay on the instance between calls, so a value set by one call is still
    /// there for later calls.
    /// </summary>
    class Qc3Plus_Helper
    {
        /// <summary>
        /// Tester connection given to the constructor; every tester configuration call in this
        /// class goes through its objTester.
        /// </summary>
        PD_TesterCommCfg m_TstrComm = null;
        /// <summary>
        /// Message lookup helper built in the constructor; Get_LoadPointA1 uses it to find D+ and
        /// D- start and stop markers in a message list.
        /// </summary>
        QC_Legacy_Factory ObjQcLegacy = null;
        /// <summary>
        /// Not assigned anywhere in this class, so the factory is always built with NONE.
        /// </summary>
        USBPDDeviceType usbdevice = USBPDDeviceType.NONE;

        /// <summary>
        /// Set by SetTester_Disable_PD: zero for power-supply or micro Type-C setups, and the
        /// module-wide Type-A IR drop value for Type-A connectors.
        /// </summary>
        private Double CompensationRes = 0;

        /// <summary>
        /// Seconds added to the D- pulse stop time before ValidateQC3P_Capable starts looking for
        /// the VBUS rise; it is public, so a caller's change stays for all later calls on this
        /// instance.
        /// </summary>
        public double timeOffsetForPulse = 0.03;
        public Qc3Plus_Helper(PD_TesterCommCfg ObjComm)
        {
            // Assigned before the factory is built so the factory receives the same connection;
            // usbdevice already holds NONE because field initialisers run before the constructor
            // body.
            m_TstrComm = ObjComm;
            ObjQcLegacy = new QC_Legacy_Factory(usbdevice,m_TstrComm);
        }

        /// <summary>
        /// Puts the tester into a legacy, non-PD state for the configured DUT and connector. The
        /// two blocks are independent, so a Type-A power supply runs both and ends with the Type-A
        /// resistance. A setup that matches neither block changes nothing, and CompensationRes
        /// keeps its earlier value.
        /// </summary>
        public void SetTester_Disable_PD()
        {
            if (ModuleHelper.QCDutType == QCLegacy_DUT_Type.PowerSupply || ModuleHelper.QCconnector == QCconnectorType.uTypeC)
            {
                // Config 279 is chosen only when Ra is enabled on a micro Type-C connector; every
                // other case that reaches this block, including a power supply with Ra enabled on
                // another connector, gets 281.
                if (ModuleHelper.Enable_Ra && ModuleHelper.QCconnector == QCconnectorType.uTypeC)
                    m_TstrComm.objTester.SetControllerConfiguration(ControllerConfigEnum.CONFIG_MAXCC_VCONN_279);
                else
                    m_TstrComm.objTester.SetControllerConfiguration(ControllerConfigEnum.CONFIG_MAXCC_VCONN_281);

                // Sent after the VCONN choice and before message suppression, VCONN off and the
                // infinite hard-reset setting, so the tester receives the steps in this order.
                m_TstrComm.objTester.SetControllerConfiguration(ControllerConfigEnum.CONFIG_PD_DISABLE);
                m_TstrComm.objTester.ConfigureTesterDisableMessages(new List<TesterDisableMessages>()
                    { TesterDisableMessages.DISABLE_HARDRESET, TesterDisableMessages.DISABLE_NOTIFICATION,
                      TesterDisableMessages.DISABLE_ALERT, TesterDisableMessages.DISABLE_PING }, false, true);

                m_TstrComm.objTester.SetControllerConfiguration(ControllerConfigEnum.CONFIG_VCONN_OFF_283);
                m_TstrComm.objTester.SetControllerConfiguration(ControllerConfigEnum.CONFIG_PM_INFINITE_HARDRESET_273);

                // No cable compensation is kept for these setups unless the Type-A block below
                // also runs.
                CompensationRes = 0;
            }

            //IR drop compensation for Type-A connector
            if (ModuleHelper.QCconnector == QCconnectorType.TypeA)
            {
                // Type-A gets the cable IR-drop setup on port 1, with its first argument false and
                // a default LSADC configuration; the resistance then comes from the module-wide
                // Type-A value.
                m_TstrComm.objTester.CableIrDropConfiguration(false, new AppFrameWork.LSADC_Configuration(),
                                    IrDropCableTypes.TypeA, TestCable.NONE, ControllerPort.Port1);
                CompensationRes = ModuleHelper.dTypeAIRdrop;
            }
        }

        /// <summary>
        /// Checks the average level of a channel over applyPulseFor seconds from startTime against
        /// expected levels, with a 0.1 V margin each side. Out-of-range averages are only written
        /// to the debug logger and do not change the return value. The method returns false only
        /// when an exception is thrown, for example by the data manager.
        /// </summary>
        public bool ValidatePulses(LSADC_Channel lsadcChannel, double startTime,
                                int pulseCount, double applyPulseFor, double pulseWidth,
                                double channelOperValueFrm, double channelOperValueTo)
        {
            bool canBeProceed = true;
            try
            {
                //Validate PulseAutoWidth
                double channelOperValueFrmwithError = channelOperValueFrm - 0.1;//+/- 0.1v
                // Example: channelOperValueFrm 0.6 gives the window [0.5, 0.7]; both bounds come
                // from the start level.
                double channelOperValueToWithError = channelOperValueFrm + 0.1;//+/- 0.1v

                double channelOperValueActualFrm = FWAppObj.FWHost.RTDataManager.GetAverageValue((int)lsadcChannel, startTime, applyPulseFor, true);
                if (channelOperValueActualFrm < channelOperValueFrmwithError || channelOperValueActualFrm > channelOperValueToWithError)
                {
                    FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.NORMAL, " getPulseFirstValue : " + channelOperValueActualFrm + " ,Expected Range [" + channelOperValueFrmwithError + " ~ " + channelOperValueToWithError + "]", DebLogIdentifier.None);
                }

                double totalTime = applyPulseFor + pulseWidth;
                double pulseToMeasureTille = totalTime - 0.02;

                // Example: channelOperValueTo 3.3 gives the window [3.2, 3.4].
                double channelOperValueActualTo = channelOperValueTo - 0.1;//+/- 0.1v
                double channelOperValueActualToWithError = channelOperValueTo + 0.1;//+/- 0.1v

                double checkWidthValue = FWAppObj.FWHost.RTDataManager.GetAverageValue((int)lsadcChannel, startTime, applyPulseFor, true);

                if (checkWidthValue < channelOperValueActualTo || checkWidthValue > channelOperValueActualToWithError)
                {
                    FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.NORMAL, " checkWidthValue : " + checkWidthValue + " ,Expected Range [" + channelOperValueActualTo + " ~ " + channelOperValueActualToWithError + "]", DebLogIdentifier.None);
                }
            }
            catch (Exception ex)
            {
                canBeProceed = false;
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.NORMAL, "ValidatePulses -->>" + ex.ToString());
            }
            return canBeProceed;
        }

        /// <summary>
        /// Marks Pass when minValue &lt;= valToCheck &lt;= maxValue, both ends inclusive. Otherwise
        /// it sets incomplete when updateIncomplete is true or NotKnown when false, and appends a
        /// description with all three numbers rounded to 5 decimal places. An out-of-range value
        /// still returns true; false comes only from an exception.
        /// </summary>
        public bool ValidateValues(PDTestResult objTestCase, double minValue, double maxValue, double valToCheck, string unitDesc, bool updateIncomplete)
        {
            bool canBeProceed = true;
            try
            {
                TestResult testRes = TestResult.NotKnown;
                if (updateIncomplete)
                    testRes = TestResult.incomplete;

                // Example: range [0.00225, 0.00275] with 0.0026 passes; 0.003 fails and adds
                // "Measured value is 0.003 ms but expected range [0.00225 ~ 0.00275] ms" when
                // unitDesc is "ms".
                if ((minValue <= valToCheck) && (valToCheck <= maxValue))
                {
                    objTestCase.UpdateTestResult(TestResult.Pass);
                }
                else
                {
                    objTestCase.UpdateTestResult(testRes);
                    objTestCase.UpdateTestDesc("Measured value is " + Math.Round(valToCheck, 5)
                            + " " + unitDesc + " but expected range [" + Math.Round(minValue, 5) + " ~ "
                            + Math.Round(maxValue, 5) + "] " + unitDesc + "");
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.NORMAL, "ValidateValues -->>" + ex.ToString());
                canBeProceed = false;
            }
            return canBeProceed;
        }

        /// <summary>
        /// Walks the edges found on one channel between startTime and stopTime. It counts a pulse
        /// at each start-type to end-type transition, and checks each pulse width against edgeDur
        /// and each gap against edgeInterval, both with 10% tolerance. Verdicts go into
        /// objTestCase. canBeProceed is true only when exactly pulseCntLim pulses were counted.
        /// firstPulseStartTime is the time of the first edge.
        /// </summary>
        public List<EdgeData> GetEdgeList(PDTestResult objTestCase, LSADC_Channel lsadcChannel,
                                    double startTime, double stopTime, Edge edgeRef, double edgeDur,
                                    double edgeInterval, int pulseCntLim, out bool canBeProceed, out double firstPulseStartTime)
        {
            List<EdgeData> dataValue = new List<EdgeData>();
            // -1 means no valid first edge; ValidateTimeDiffBetween_Pulses checks for this value.
            firstPulseStartTime = -1;//the first pos edge start time
            try
            {
                //Validate EdgeList
                RealTimeDataModule.RTDataMeasInfo ObjRT_dataMeasInfo = FWAppObj.FWHost.RTDataManager.GetEdgeList((int)lsadcChannel, startTime, Math.Abs(stopTime - startTime), edgeRef);

                double deviationUpper = 0.1;//EdgeDurUpper
                double deviationLower = 0.1;//EdgeDurLower
                // Example: edgeDur 0.0025 gives the width window [0.00225, 0.00275].
                double edgeDurationFrom = edgeDur - (edgeDur * deviationLower);
                double edgeDurationTo = edgeDur + (edgeDur * deviationUpper);

                // Example: edgeInterval 0.0075 gives the gap window [0.00675, 0.00825].
                double edgeIntervalFrom = edgeInterval - (edgeInterval * deviationLower);
                double edgeIntervalTo = edgeInterval + (edgeInterval * deviationUpper);

                EdgeData prevEdge = null;
                EdgeData presEdge = null;

                EdgeType firstEdgeType = EdgeType.Rising;//Positive Edge
                EdgeType lastEdgeType = EdgeType.Falling;//Negative Eedge

                // On D- a pulse is taken to start with a falling edge and end with a rising edge,
                // the reverse of D+.
                if (lsadcChannel == LSADC_Channel.DMinus)
                {
                    firstEdgeType = EdgeType.Falling;//Negative Eedge
                    lastEdgeType = EdgeType.Rising;//Positive Edge
                }

                int iPulseCnt = 0;
                bool timingOk = true;
                for (int iEdge = 0; iEdge < ObjRT_dataMeasInfo.EdgeList.Count; iEdge++)
                {
                    presEdge = ObjRT_dataMeasInfo.EdgeList[iEdge];

                    // The first edge must be a pulse start. Otherwise the walk stops at once, no
                    // pulse is counted and firstPulseStartTime stays -1, so the count check below
                    // fails unless pulseCntLim is 0.
                    if (iEdge == 0)
                    {
                        if (ObjRT_dataMeasInfo.EdgeList[iEdge].Type == firstEdgeType)
                        {
                            //validate EdgeType
                            firstPulseStartTime = FWAppObj.FWHost.RTDataManager.GetTimeForTicks(presEdge.EdgeValue);
                        }
                        else
                        {
                            //validate EdgeType
                            objTestCase.UpdateTestResult(TestResult.incomplete);
                            objTestCase.UpdateTestDesc("Invalid edge - Edge Stop but expected is Edge Start");
                            break;
                        }
                    }
                    else
                    {
                        // A start followed by an end closes a pulse, and the time between the two
                        // edges is its width.
                        if (prevEdge.Type == firstEdgeType)//First Edge Type
                        {
                            if (presEdge.Type == lastEdgeType)//Last Edge Type
                            {
                                iPulseCnt++;

                                double presEdgeTime = FWAppObj.FWHost.RTDataManager.GetTimeForTicks(presEdge.EdgeValue);
                                double prevEdgeTime = FWAppObj.FWHost.RTDataManager.GetTimeForTicks(prevEdge.EdgeValue);

                                double tDiff = Math.Abs(presEdgeTime - prevEdgeTime);

                                // ValidateValues writes a per-pulse verdict. The block below also
                                // records the failing edge times and clears timingOk, so the final
                                // step sets incomplete instead of Pass.
                                ValidateValues(objTestCase, edgeDurationFrom,
                                                edgeDurationTo, tDiff, "ms", true);

                                if (tDiff < edgeDurationFrom || tDiff > edgeDurationTo)
                                {
                                    timingOk = false;
                                    string msg = "Measured Points presEdgeTime:" + presEdgeTime +
                                                    " to prevEdgeTime:" + prevEdgeTime +
                                                    " -> tDiff:" + tDiff;

                                    objTestCase.UpdateTestDesc(msg);
                                    FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.NORMAL, msg);
                                }
                            }
                            else
                            {
                                // Two edges of the same kind in a row make the result incomplete,
                                // but the walk goes on and no pulse is counted for this pair.
                                objTestCase.UpdateTestResult(TestResult.incomplete);
                                objTestCase.UpdateTestDesc("Invalid edge transition Previous Edge Type " + prevEdge.Type.DeclaredName() + " and Present Edge Type " + presEdge.Type.DeclaredName());
                            }
                        }
                        else if (prevEdge.Type == lastEdgeType)//Last Edge Type
                        {
                            // An end followed by a start is the gap between pulses, checked
                            // against the interval window.
                            if (presEdge.Type == firstEdgeType)//First Edge Type
                            {
                                double prevEdgeTime = FWAppObj.FWHost.RTDataManager.GetTimeForTicks(prevEdge.EdgeValue);
                                double presEdgeTime = FWAppObj.FWHost.RTDataManager.GetTimeForTicks(presEdge.EdgeValue);

                                double tDiff = Math.Abs(presEdgeTime - prevEdgeTime);
                                ValidateValues(objTestCase, edgeIntervalFrom,
                                                edgeIntervalTo, tDiff, "ms", true);

                                if (tDiff < edgeIntervalFrom || tDiff > edgeIntervalTo)
                                {
                                    timingOk = false;
                                    string msg = "Measured Points presEdgeTime:" + presEdgeTime +
                                                    " to prevEdgeTime:" + prevEdgeTime +
                                                    " -> tDiff:" + tDiff;

                                    objTestCase.UpdateTestDesc(msg);
                                    FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.NORMAL, msg);
                                }
                            }
                            else
                            {
                                objTestCase.UpdateTestResult(TestResult.incomplete);
                                objTestCase.UpdateTestDesc("Invalid edge transition Previous Edge Type " + prevEdge.Type.DeclaredName() + " and Present Edge Type " + presEdge.Type.DeclaredName());
                            }
                        }
                        else
                        {
                            // Any previous edge type other than the two pulse edge types ends up
                            // here.
                            objTestCase.UpdateTestResult(TestResult.incomplete);
                            objTestCase.UpdateTestDesc("Invalid edge transition Previous Edge Type " + prevEdge.Type.DeclaredName() + " and Present Edge Type " + presEdge.Type.DeclaredName());
                        }
                    }
                    // The current edge becomes the reference for the next transition, even after a
                    // mismatched pair.
                    prevEdge = presEdge;
                }

                //Validatind the pulses
                if (iPulseCnt == pulseCntLim)
                {
                    // The count must equal pulseCntLim exactly, so extra pulses fail just like
                    // missing ones. Example: with a limit of 3, D+ edges R F R F R F give 3 pulses
                    // and pass, while one more R F gives 4 and fails.
                    canBeProceed = true;
                    if (timingOk)
                        objTestCase.UpdateTestResult(TestResult.Pass);
                    else
                        objTestCase.TestResult = TestResult.incomplete;
                }
                else
                {
                    canBeProceed = false;
                    objTestCase.UpdateTestResult(TestResult.incomplete);
                    objTestCase.UpdateTestDesc("Measured pulse count " + iPulseCnt + " but expected count " + pulseCntLim);
                }
            }
            catch (Exception ex)
            {
                // An exception leaves canBeProceed false, and firstPulseStartTime keeps whatever
                // it held when the exception happened.
                canBeProceed = false;
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.NORMAL, "GetEdgeList -->>" + ex.ToString());
            }
            return dataValue;
        }

        /// <summary>
        /// Checks a three-pulse train on both D+ and D- between startime and stopTime: pulses about
        /// 2.5 ms wide with 7.5 ms gaps, both within 10%. When isValidateTimeDiff is set, the first
        /// edges of the two lines must also be 5 ms apart within 1 ms. That check changes the test
        /// results but not the return value.
        /// </summary>
        public bool Validate_30msPulseRange(PDTestResult train_DPulse, PDTestResult trainDMinus, double startime, double stopTime, bool isValidateTimeDiff = true)
        {
            bool getListEdge = false;
            try
            {
                Edge edgeRef = new Edge(1.5, 0.1, EdgeType.Either);

                double pulseDPulse = -1;//the first edge - use this value to check the difference between
                double pulseDMin = -1;  //  both pulse

                // The return value reflects both the D+ and the D- results.
                bool getListEdgeDMin = false;
                // D+ results go to train_DPulse and D- results to trainDMinus; each call also
                // gives its first edge time for the comparison below.
                List<EdgeData> data = GetEdgeList(train_DPulse, LSADC_Channel.DPlus, startime, stopTime, edgeRef, 0.0025, 0.0075, 3, out getListEdge, out pulseDPulse);
                data = GetEdgeList(trainDMinus, LSADC_Channel.DMinus, startime, stopTime, edgeRef, 0.0025, 0.0075, 3, out getListEdgeDMin, out pulseDMin);
                getListEdge = getListEdge && getListEdgeDMin;

                // Example: a D+ first edge at 1.2000 s and a D- first edge at 1.2050 s differ by
                // 0.005 s, inside [0.004, 0.006], so neither result is changed.
                if (isValidateTimeDiff)
                    ValidateTimeDiffBetween_Pulses(train_DPulse, trainDMinus, pulseDPulse, pulseDMin, 0.005);
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.NORMAL, "Validate_30msPulseRange -->>" + ex.ToString());
            }
            return getListEdge;
        }

        /// <summary>
        /// Compares the first-edge times of the D+ and D- trains; the gap must lie within
        /// timeDiffBetweenPulse plus or minus 1 ms, inclusive. A -1 time from either line, or a gap
        /// out of range, sets both results to incomplete and adds a description to each. A valid
        /// gap leaves both results untouched.
        /// </summary>
        private static void ValidateTimeDiffBetween_Pulses(PDTestResult train_DPulse, PDTestResult trainDMinus, double pulseDPulse, double pulseDMin, double timeDiffBetweenPulse)
        {
            bool isValidTdiff = false;
            // -1 is the value GetEdgeList leaves when a line's first edge was wrong or missing.
            if (pulseDPulse == -1 || pulseDMin == -1)
            {
                train_DPulse.UpdateTestDesc("Invalid pulse interval between D+ and D-");
                trainDMinus.UpdateTestDesc("Invalid pulse interval between D+ and D-");
            }
            else
            {
                double timeMin = timeDiffBetweenPulse - 0.001;
                double timeMax = timeDiffBetweenPulse + 0.001;

                // The absolute difference is used, so D- may lead or lag D+.
                double currentPulseMeasuredTimeDiff = Math.Abs(pulseDPulse - pulseDMin);
                if (timeMin <= currentPulseMeasuredTimeDiff && currentPulseMeasuredTimeDiff <= timeMax)
                {
                    isValidTdiff = true;
                }
                else
                {
                    train_DPulse.UpdateTestDesc("Invalid pulse interval between D+ and D- " +
                        ",D+ Pulse time :" + pulseDPulse + ", D- Pulse time :" + pulseDMin + ", Delta:" + currentPulseMeasuredTimeDiff + ", Expected " + timeDiffBetweenPulse + "ms");
                    trainDMinus.UpdateTestDesc("Invalid pulse interval between D+ and D- " +
                        ",D+ Pulse time :" + pulseDPulse + ", D- Pulse time :" + pulseDMin + ", Delta:" + currentPulseMeasuredTimeDiff + ", Expected " + timeDiffBetweenPulse + "ms");
                }
            }

            if (!isValidTdiff)
            {
                train_DPulse.UpdateTestResult(TestResult.incomplete);
                trainDMinus.UpdateTestResult(TestResult.incomplete);
            }
        }

        /// <summary>
        /// Same flow as Validate_30msPulseRange, but it expects two pulses per line with 2.5 ms
        /// width and 2.5 ms gap. With isValidateTimeDiff set, the first edges must be 10 ms apart,
        /// inside [0.009, 0.011] s.
        /// </summary>
        public bool Validate_20msPulseRange(PDTestResult train_DPulse, PDTestResult trainDMinus, double startime, double stopTime, bool isValidateTimeDiff = true)
        {
            bool getListEdge = false;
            try
            {
                Edge edgeRef = new Edge(1.5, 0.1, EdgeType.Either);

                double pulseDposStr = -1;//the first edge - use this value to check the difference between
                double pulseDposStp = -1;  //  both pulse

                bool getListEdgeDMin = false;
                // With edgeInterval equal to edgeDur, the width and gap windows are both [0.00225,
                // 0.00275].
                List<EdgeData> data = GetEdgeList(train_DPulse, LSADC_Channel.DPlus, startime, stopTime, edgeRef, 0.0025, 0.0025, 2, out getListEdge, out pulseDposStr);
                data = GetEdgeList(trainDMinus, LSADC_Channel.DMinus, startime, stopTime, edgeRef, 0.0025, 0.0025, 2, out getListEdgeDMin, out pulseDposStp);
                getListEdge = getListEdge && getListEdgeDMin;

                if (isValidateTimeDiff)
                    ValidateTimeDiffBetween_Pulses(train_DPulse, trainDMinus, pulseDposStr, pulseDposStp, 0.01);
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.NORMAL, "Validate_30msPulseRange -->>" + ex.ToString());
            }
            return getListEdge;
        }

        /// <summary>
        /// Finds where VBUS stops rising during D+ activity before the first D- start found from
        /// Msg_startIndex. For each index up to that D- message it looks up a D+ start and stop
        /// pair, then scans VBUS in back-to-back 0.2 s windows between them. It returns the
        /// first-window average of the first non-rising window pair and writes the end of that pair
        /// to tLastPointA1. A later index that also settles overwrites both, and -1 means no scan
        /// settled.
        /// </summary>
        public double Get_LoadPointA1(int Msg_startIndex, List<PDMessage> msglist, PDTestResult result, ref double tLastPointA1)
        {
            double loadPointA1 = -1;

            try
            {
                PDMessage startMsg = null;
                PDMessage stoptMsg = null;
                double vbusAtFirstPulse = 0;
                double vbusAtSecondPulse = 0;
                double diff2 = 0;
                double startTimeinc = 0;

                int iv = Msg_startIndex;
                // Without a D- start the scan has no end index, so the result is marked incomplete
                // and -1 is returned.
                PDMessage DminusStartMsg = ObjQcLegacy.getQCLegacyMsg(msglist, Datachannelmsg.DminusData, ChanelOpermsg.DCP_Start, Msg_startIndex);
                if (DminusStartMsg != null)
                {
                    FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.NORMAL, " DminusStartMsg.ActualGlobalIndex : " + DminusStartMsg.ActualGlobalIndex +
                            " , Msg_startIndex : " + Msg_startIndex + " , msglistCount " + msglist.Count);

                    // The bound leaves out the D- start index and the one before it. Example:
                    // Msg_startIndex 10 and ActualGlobalIndex 15 visit i = 10 to 13.
                    for (int i = Msg_startIndex; i < DminusStartMsg.ActualGlobalIndex - 1; i++)
                    {
                        FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.NORMAL, " i : " + i);
                        startMsg = ObjQcLegacy.getQCLegacyMsg(msglist, Datachannelmsg.DplusData, ChanelOpermsg.DCP_Start, i);
                        stoptMsg = ObjQcLegacy.getQCLegacyMsg(msglist, Datachannelmsg.DplusData, ChanelOpermsg.DCP_Stop, i);
                        // A missing start or stop marks the result incomplete, but the loop goes
                        // on to the next index, so a later index can still supply loadPointA1.
                        if (startMsg != null && stoptMsg != null)
                        {
                            // Reset for each index so every scan begins at its own D+ start time.
                            startTimeinc = 0;
                            // Each pass reads two back-to-back 0.2 s windows and moves on 0.4 s.
                            // The condition is checked only before a pass, so the second window
                            // can reach past the stop time.
                            while (startMsg.dStartTime + startTimeinc <= stoptMsg.dStartTime)
                            {
                                vbusAtFirstPulse = FWAppObj.FWHost.RTDataManager.GetAverageValue((int)LSADC_Channel.VBUS, startMsg.dStartTime + startTimeinc, 0.2, true);
                                startTimeinc += 0.2;
                                vbusAtSecondPulse = FWAppObj.FWHost.RTDataManager.GetAverageValue((int)LSADC_Channel.VBUS, startMsg.dStartTime + startTimeinc, 0.2, true);
                                startTimeinc += 0.2;
                                // VBUS counts as still rising only while the second average is
                                // more than 20 mV above the first. For example, first 5.00 V and second
                                // 5.03 V keep scanning, while a second 5.01 V stops the scan.
                                diff2 = vbusAtSecondPulse - 0.02;
                                if (diff2 > vbusAtFirstPulse)
                                {
                                    FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.NORMAL, "True - vbusDeviation_SecondPulse " + diff2 +
                                        " vbusAtSecondPulse " + vbusAtSecondPulse + " " +
                                             "and voltAtfirstpulse " + vbusAtFirstPulse);
                                }
                                else
                                {
                                    // Example: for a D+ start at 10.0 s, the first pass reads
                                    // 10.0–10.2 and 10.2–10.4 s; if the second average is not more
                                    // than 20 mV higher, loadPointA1 is the 10.0–10.2 average and
                                    // tLastPointA1 is 10.4.
                                    loadPointA1 = vbusAtFirstPulse;
                                    tLastPointA1 = startMsg.dStartTime + startTimeinc;
                                    FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.NORMAL, " i : " + i + " and loadPointA1 : " + loadPointA1 + " - " +
                                            "startMsg.dStartTime + startTimeinc : " + (startMsg.dStartTime + startTimeinc)
                                            + " and stoptMsg.dStartTime : " + stoptMsg.dStartTime);
                                    // Leaves only the VBUS scan; the for loop continues with the
                                    // next index.
                                    break;
                                }
                            }
                        }
                        else
                        {
                            result.UpdateTestResult(TestResult.incomplete);
                            result.UpdateTestDesc("Could not able to capture protocol trace, Rerun the test case - Invalid D_Plus Start and Stop");
                        }
                    }
                }
                else
                {
                    result.UpdateTestResult(TestResult.incomplete);
                    result.UpdateTestDesc("Could not able to capture protocol trace, Rerun the test case - Invalid D_Minus ");
                }
            }

            catch (Exception ex)
            {
                // An exception returns whatever loadPointA1 held, -1 or an earlier settle value,
                // and leaves tLastPointA1 as last written.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.NORMAL, "Get_LoadPointA1 -->>" + ex.ToString());
            }
            return loadPointA1;
        }

        /// <summary>
        /// Rounds to afterDot decimal places with Math.Round's default round-half-to-even rule. If
        /// Math.Round throws, as it does for afterDot outside 0 to 15, the unrounded value is
        /// returned.
        /// </summary>
        public double GetValueFormat(double actualVal, int afterDot = 3)
        {
            double amountToConvert = actualVal;
            try
            {
                amountToConvert = Math.Round(actualVal, afterDot);
            }
            catch (Exception) { }
            return amountToConvert;
        }

        /// <summary>
        /// Runs two staged checks after the D- pulse ends. objtestCase1 records whether VBUS
        /// reaches the 5.7 V level within 100 ms of the D- stop time plus timeOffsetForPulse.
        /// objtestCase2 records whether VBUS then stays between 5.7 V and 6.3 V for 0.4 to 0.5 s.
        /// Failures are recorded as NotKnown, and the method returns true once the first check
        /// passes, whatever the second check finds.
        /// </summary>
        public bool ValidateQC3P_Capable(PDMessage applyPulse_DMinus_Sp, PDTestResult objtestCase1, PDTestResult objtestCase2)
        {
            bool canBeProceed = false;
            try
            {
                double Max_Vbus_with_Error = 5.7;
                double Error_Offset = 0.1;
                double tStartTOValidate = applyPulse_DMinus_Sp.dStopTime + timeOffsetForPulse;
                // The search window is 0.25 s (0.1 + 0.15) starting at tStartTOValidate.
                double timeVbusReach6V = FWAppObj.FWHost.RTDataManager.GetClockTimeForVOltageValue((int)LSADC_Channel.VBUS, tStartTOValidate, Error_Offset + 0.15, Max_Vbus_with_Error, true); // first attempt with 150 ms delay

                double timeDiffVbusReach6V = Math.Abs(timeVbusReach6V - tStartTOValidate);
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.NORMAL, "timeVbusReach6V : " + timeVbusReach6V + ", " +
                    "tStartTOValidate : " + tStartTOValidate + " = timeDiffVbusReach6V : " + timeDiffVbusReach6V);

                // Passes only when the level is found more than 0 and at most 100 ms after the
                // search start. Example: a D- stop at 2.000 s gives a start of 2.030 s; a crossing
                // at 2.090 s (60 ms) passes, one at 2.150 s (120 ms) fails, and a result equal to
                // 2.030 s counts as not found.
                if ((timeDiffVbusReach6V > 0.1) || (timeDiffVbusReach6V == 0))
                {
                    objtestCase1.UpdateTestResult(TestResult.NotKnown);
                    objtestCase1.UpdateTestDesc("[FAIL] :: UUT failed to set the Vbus range to 6V [Time measured from :" + tStartTOValidate + "s]");
                    objtestCase2.UpdateTestResult(TestResult.NotKnown);
                }
                else
                {
                    canBeProceed = true;
                    objtestCase1.UpdateTestResult(TestResult.Pass);
                    objtestCase1.UpdateTestDesc("[PASS] : UUT set the Vbus range to 6V , Measured at " + GetValueFormat(timeVbusReach6V, 6) + "s");

                    double checking_down_to_range_time = 0.4;
                    double startScan_After_vbus = 0.5;

                    double QC3_VbusMaxVolt = 6;
                    double t_below6VoltCheck = QC3_VbusMaxVolt - 0.3; //Actual range is  [6v  +/- 300mv] , 6v is value here no issue
                    double t_above6VoltCheck = QC3_VbusMaxVolt + 0.3; //Actual range is  [6v  +/- 300mv]

                    // Both band edges are searched over 0.4 s from the time VBUS reached 5.7 V:
                    // the lower edge with false and the upper edge with true as the last argument.
                    // A result of 0 or less is treated as no crossing.
                    double t_below6V_Range = FWAppObj.FWHost.RTDataManager.GetClockTimeForVOltageValue(
                        (int)LSADC_Channel.VBUS, timeVbusReach6V, checking_down_to_range_time, t_below6VoltCheck, false);
                    double t_above6V_Range = FWAppObj.FWHost.RTDataManager.GetClockTimeForVOltageValue(
                        (int)LSADC_Channel.VBUS, timeVbusReach6V, checking_down_to_range_time, t_above6VoltCheck, true);

                    double tDiffBelow_Range = Math.Abs(t_below6V_Range - timeVbusReach6V);
                    double tDiffAbove_Range = Math.Abs(t_above6V_Range - timeVbusReach6V);
                    FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.NORMAL, "tDiffBelow_Range : " + tDiffBelow_Range + ", " +
                        "tDiffAbove_Range : " + tDiffAbove_Range + ", ( timeVbusReach6V) : " + timeVbusReach6V);
                    FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.NORMAL, "t_below6V_Range : " + t_below6V_Range + " ,t_above6V_Range : " + t_above6V_Range);

                    // Attempt 2 to back particular more Delay, as same range can miss with immediate downward again : CloseTo limit Observation
                    string strMsg = "[PASS] : ";
                    FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.NORMAL, "1 :: t_below6V_Range " + t_below6V_Range + " and  t_above6V_Range " + t_above6V_Range);
                    // Leaving the band within the first 0.4 s fails objtestCase2 as too short.
                    // Only when neither edge is crossed is the search repeated over 0.6 s to find
                    // when VBUS leaves the band.
                    if (t_below6V_Range <= 0 && t_above6V_Range <= 0)
                    {
                        t_below6V_Range = FWAppObj.FWHost.RTDataManager.GetClockTimeForVOltageValue(
                            (int)LSADC_Channel.VBUS, timeVbusReach6V, checking_down_to_range_time + 0.2, t_below6VoltCheck, false);
                        t_above6V_Range = FWAppObj.FWHost.RTDataManager.GetClockTimeForVOltageValue(
                            (int)LSADC_Channel.VBUS, timeVbusReach6V, checking_down_to_range_time + 0.2, t_above6VoltCheck, true);

                        FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.NORMAL, "2 ::  t_below6V_Range  " + t_below6V_Range + " and  t_above6V_Range " + t_above6V_Range);
                        // No crossing even within 0.6 s means VBUS stayed in the band longer than
                        // allowed.
                        if (t_below6V_Range == 0 && t_above6V_Range == 0)
                        {
                            objtestCase2.UpdateTestResult(TestResult.NotKnown);
                            strMsg = "[FAIL] : ";
                            objtestCase2.UpdateTestDesc(strMsg + " UUT maintain 6V range for more than expected " +
                                                      ", Measured from " + timeVbusReach6V + " s to " + (timeVbusReach6V + checking_down_to_range_time +
                                                 0.2) + " s, But Expected range is TAdetection_TA min(400ms) to TAdetection_TA max(500ms)");
                        }
                        else
                        {
                            double timePeriod = 0;
                            // A lower-edge crossing takes precedence over an upper-edge one when
                            // both were found.
                            if (t_below6V_Range > 0)
                                timePeriod = Math.Abs(timeVbusReach6V - t_below6V_Range);
                            else
                                timePeriod = Math.Abs(timeVbusReach6V - t_above6V_Range);

                            // Example: reaching 5.7 V at 2.060 s and dropping below the band at
                            // 2.520 s gives 0.46 s, inside [0.4, 0.5], so Pass; a drop at 2.600 s
                            // gives 0.54 s and NotKnown.
                            if (timePeriod >= 0.4 && timePeriod <= 0.5)
                                objtestCase2.UpdateTestResult(TestResult.Pass);
                            else
                                objtestCase2.UpdateTestResult(TestResult.NotKnown);

                            objtestCase2.UpdateTestDesc("UUT maintain 6V range for " + timePeriod + "s, Expected range is TAdetection_TA min(400ms) to TAdetection_TA max(500ms)");
                        }
                    }
                    else
                    {
                        // Reached when either search returned a positive time within the first 0.4
                        // s window.
                        objtestCase2.UpdateTestResult(TestResult.NotKnown);
                        strMsg = "[FAIL] : ";
                        objtestCase2.UpdateTestDesc(strMsg + " UUT maintain 6V range for TAdetection_TA min(400ms), Measured from " + timeVbusReach6V + " s to " + (timeVbusReach6V + checking_down_to_range_time) + " s");
                    }
                }
            }
            catch (Exception ex)
            {
                // An exception keeps canBeProceed as it was when thrown, so a throw after the
                // first check passed still returns true.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.NORMAL, "ValidateQC3P_Capable -->>" + ex.ToString());
            }
            return canBeProceed;
        }
    }
}
