/*
 * Checks captured QC legacy traffic and ADC samples against expected tester and DUT behaviour, and
 * writes Pass, Fail or Warning with a description into the PDTestResult passed in. ValidatePulses
 * and validateFloat scan a message list for tester operations on D+ or D-. WaitforQCMessages polls
 * the stream server's assertion messages until a wanted response appears or its one-second passes
 * run out. ValidatePulseStep chains Getpulsewidth (edges found from gaps between line samples),
 * GetPulseEdges (rising edges only) and VBUS averages taken at those edge times. Exceptions are
 * caught inside each method, so callers get the value reached so far instead of an exception.
 */
using AppFrameWork;
using SelvaDex;
using System;
using System.Collections.Generic;
using System.Linq;
using TestCaseHelper;
using System.Windows;

namespace USB_PDModule
{
    public partial class QC_Legacy_Factory
    {
        /// <summary>
        /// Looks for a Toggle_startpulse message on the given line. The result depends only on
        /// finding it; a Toggle_endpulse on the same line at the next index only ends the scan
        /// early.
        /// </summary>
        public bool ValidatePulses(PDTestResult testobj, List<PDMessage> msglist, Datachannelmsg dataline)
        {
            bool bPresent = false;
            try
            {
                bool bPresent1 = false;
                bool bPresent2 = false;

                for (int i = 0; i < msglist.Count; i++)
                {
                    if (dataline == msglist[i].QCField.D_plusor_minus)
                    {
                        if (msglist[i].QCField.Channel_oper == ChanelOpermsg.Toggle_startpulse)
                        {
                            bPresent1 = true;
                            // Guards the look-ahead so that a start pulse in the last message does
                            // not read past the list; such a start pulse still passes.
                            if ((i + 1) < msglist.Count)
                            {
                                if (dataline == msglist[i + 1].QCField.D_plusor_minus)
                                {
                                    if (msglist[i + 1].QCField.Channel_oper == ChanelOpermsg.Toggle_endpulse)
                                    {
                                        bPresent2 = true;
                                        break;
                                    }
                                }
                            }
                        }
                    }
                }
                if (bPresent1)
                {
                    testobj.UpdateTestResult(TestResult.Pass);
                    bPresent = true;
                }
                else
                {
                    testobj.UpdateTestResult(TestResult.Fail);
                    testobj.UpdateTestDesc("Tester Could not initiated Start Pulse, verify setup and re-run");
                }
            }
            catch (Exception ex)
            {
                // An exception is only logged, and the result object keeps whatever was written
                // before it.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "QC_Legacy_Factory : ValidatePulses() -> ", ex);
            }
            return bPresent;
        }
        /// <summary>
        /// validateFloat for another operation on the line (e.g. the D+/D- pulses): passes when the
        /// iOccur-th message of that operation is in the capture.
        /// </summary>
        public bool validateFloat(PDTestResult testobj, List<PDMessage> msglist, Datachannelmsg dataline, ChanelOpermsg chnlOper, int iOccur = 0) => validateFloat(testobj, msglist, dataline, iOccur, chnlOper);
        /// <summary>
        /// iOccur is zero-based: with iOccur = 2, the first two matching messages are counted and
        /// the third one passes. When nothing matches, only Data_Dp and Data_Dm get a Fail with a
        /// description; any other line leaves the result untouched and returns false.
        /// </summary>
        public bool validateFloat(PDTestResult testobj, List<PDMessage> msglist, Datachannelmsg dataline, int iOccur = 0, ChanelOpermsg chnlOper = ChanelOpermsg.float_data_end)
        {
            bool bPresent = false;
            try
            {
                bool bPresent1 = false;
                int iDp = 0;
                for (int i = 0; i < msglist.Count; i++)
                {
                    if (dataline == msglist[i].QCField.D_plusor_minus)
                    {
                        if (msglist[i].QCField.Channel_oper == chnlOper)
                        {
                            if (iDp < iOccur)
                            {
                                iDp++;
                            }
                            else
                            {
                                bPresent1 = true;
                                break;
                            }
                        }
                    }
                }
                if (bPresent1)
                {
                    testobj.UpdateTestResult(TestResult.Pass);
                    bPresent = true;
                }
                else
                {
                    if (dataline==Datachannelmsg.Data_Dp)
                    {
                        testobj.UpdateTestResult(TestResult.Fail);
                        testobj.UpdateTestDesc("Tester Could not Float D+ data Line, verify setup and re-run");
                    }
                    if (dataline==Datachannelmsg.Data_Dm)
                    {
                        testobj.UpdateTestResult(TestResult.Fail);
                        testobj.UpdateTestDesc("Tester Could not Float D- data Line, verify setup and re-run");
                    }
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "QC_Legacy_Factory : validateFloat() -> ", ex);
            }
            return bPresent;
        }
        public bool ValidateCurrent(PDTestResult testObj,PDMessage pdmsg, double dCurrent)
        {
            bool bPresent = false;
            try
            {
                // A null message fails at once with a capture error, and nothing is measured.
                if (pdmsg == null)
                {
                    testObj.UpdateTestResult(TestResult.Fail);
                    testObj.UpdateTestDesc("Tester could not able to capture Signal, verify setup and re-run if required.");
                    return bPresent;
                }
                double dStdVs = 0;
                double dStdCrnt = 0;
                // Averages IVBUS channel 0 over a 0.01 window that starts 0.5 after the message's
                // start time.
                double dVBUS = FWAppObj.FWHost.RTDataManager.GetAverageValue((int)LSADC_Channel.ADC_S2_Channel0_IVBUS, pdmsg.dStartTime + 0.5, 0.01, out dStdVs, out dStdCrnt);
                // The ±20% band computed here (1.5 gives 1.2 to 1.8) is replaced by the limits
                // that GetLoadCurrentMinMaxLimit writes into the same variables, so those limits
                // decide the check. Both bounds count as inside.
                double iErrpercent = 0.20;
                double dCurretmax = dCurrent + dCurrent * iErrpercent;
                double dCurretmin = dCurrent - dCurrent * iErrpercent;
                ModuleHelper.GetLoadCurrentMinMaxLimit(dCurrent, iErrpercent, out dCurretmin, out dCurretmax);
                if ((dVBUS < dCurretmin) || (dVBUS > dCurretmax))
                {
                    testObj.UpdateTestResult(TestResult.Fail);
                    testObj.UpdateTestDesc("Tester could not able to set VBUS current, verify setup and re-run if required.");
                    FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Debug, $"VBUScrnt {dVBUS} and dCurretmax {dCurretmax} dCurretmin {dCurretmin} dCurrent {dCurrent} at time {pdmsg.dStartTime + 0.5} at index {pdmsg.ActualGlobalIndex}");
                }
                else
                {
                    bPresent = true;
                    testObj.UpdateTestResult(TestResult.Pass);
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "QC_Legacy_Factory : ValidateCurrent() -> ", ex);
            }
            return bPresent;
        }
        /// <summary>
        /// Blocks until tester traffic settles and a matching QC data response has been seen, or
        /// until the pass count runs out. It returns nothing about whether the response was found.
        /// </summary>
        public void WaitforQCMessages(int mTimeout_S, Datachannelmsg dataline, ChanelOpermsg chnldata, int iOccur = 1)
        {
            try
            {
                /*  Check Data Toggle Response from Tester */
                objtesterComm.WaitFor(5000);
                int instances  = 1;
                int i = 0;
                bool bresp = false;
                int iRetry = 0;
                int chksizecc = 0;

                // Waits in steps of 2000 until the CC line message count stops growing between two
                // reads, and gives up after 31 passes.
                do
                {
                    chksizecc = objtesterComm.m_StrmSrv.GetCCLineMsg.Count;
                    objtesterComm.WaitFor(2000);
                    iRetry++;
                    if (iRetry > 30)
                        break;
                } while (objtesterComm.m_StrmSrv.GetCCLineMsg.Count > chksizecc);

                // Each pass rescans the whole assertion list from the start, which is why
                // instances is reset to 1 at the end of a pass. Because instances starts at 1,
                // iOccur is one-based here, unlike in validateFloat: iOccur = 2 needs the second
                // matching QC data response.
                do
                {
                    for (int j = 0; j < objtesterComm.m_StrmSrv.GetAssertionMsgs.Count; j++)
                    {
                      
                        if (objtesterComm.m_StrmSrv.GetAssertionMsgs[j].msgType == MsgType.QC)
                        {
                            if (objtesterComm.m_StrmSrv.GetAssertionMsgs[j].msgTypeSec == MsgTypeSec.PD_QC_Data_Rsp)
                            {
                                if (objtesterComm.m_StrmSrv.GetAssertionMsgs[j].QCField.D_plusor_minus == dataline)
                                {
                                    if (objtesterComm.m_StrmSrv.GetAssertionMsgs[j].QCField.Channel_oper == chnldata)
                                    {
                                        if (iOccur > instances)
                                        {
                                            instances++;
                                        }
                                        else
                                        {
                                            bresp = true;
                                            break;
                                        }
                                    }
                                }

                            }
                        }
                    }
                    objtesterComm.WaitFor(1000);
                    if (bresp)
                        break;
                    // i is checked before it is incremented, so mTimeout_S = 10 allows at most 11
                    // passes, each ending with a 1000 wait.
                    if (i >= mTimeout_S)
                        break;

                    instances = 1;
                    i++;
                } while (true);
            }
            catch (Exception ex)
            {
            }
            // These settling waits run whether or not the response was found; the extra 5000 is
            // added only when any CC line messages exist.
            objtesterComm.WaitFor(2000);
            if (objtesterComm.m_StrmSrv.GetCCLineMsg.Count > 0)
                objtesterComm.WaitFor(5000);
        }
        /// <summary>
        /// Checks that VBUS on IVBUS channel 3 steps by 0.150 to 0.250 between consecutive rising
        /// pulse edges on the chosen data line.
        /// </summary>
        public bool ValidatePulseStep(PDTestResult testObj, List<PDMessage> msglist, Datachannelmsg dataline)
        {
            bool bPresent = false;
            try {
                LSADC_Channel ladc = LSADC_Channel.ADC_S2_Channel6_SDP;
                if (dataline == Datachannelmsg.Data_Dm) ladc = LSADC_Channel.ADC_S2_Channel7_SDM;

                double dStdVs = 0;
                double dStdCrnt = 0;


                // Edges come from sample gaps near 2.5. Getpulsewidth's ±0.2 makes that 2.3 to
                // 2.7, and only the rising edges are kept.
                List<EdgeData> pdpulse = GetPulseEdges(Getpulsewidth(dataline, 2.5), EdgeType.Rising);
                if (pdpulse.Count > 0)
                {
                    // Starts at 1 so that each rising edge is paired with the one before it. A
                    // single edge runs no comparison, leaves the result untouched and returns
                    // false.
                    for (int i = 1; i < pdpulse.Count; i++)
                    {
                        dStdVs = 0;
                        dStdCrnt = 0;
                        double dStepbeforepulse=FWAppObj.FWHost.RTDataManager.GetAverageValue((int)LSADC_Channel.ADC_S2_Channel3_IVBUS, pdpulse[i- 1].EdgeValue, 0.01, out dStdVs, out dStdCrnt);
                        double dStepafterpulse= FWAppObj.FWHost.RTDataManager.GetAverageValue((int)LSADC_Channel.ADC_S2_Channel3_IVBUS, pdpulse[i].EdgeValue, 0.01, out dStdVs, out dStdCrnt);
                        double dMeasuredStep = Math.Abs(dStepbeforepulse - dStepafterpulse);
                        // Each pair overwrites the result, so the last pair decides Pass or
                        // Warning, while the return value is true if any pair was in range. For
                        // example, 5.00 to 5.20 gives 0.20 and passes.
                        if ((dMeasuredStep < 0.150) || (dMeasuredStep > 0.250))
                        {
                            testObj.UpdateTestResult(TestResult.Warning);
                            testObj.UpdateTestDesc("DUT could not able to set Step voltage after pulse, Measured step: " + ModuleHelper.FormatVolt(dMeasuredStep) + ", Limit:[150mV~250mV]");
                        }
                        else
                        {
                            bPresent = true;
                            testObj.UpdateTestResult(TestResult.Pass);
                            testObj.UpdateTestDesc("DUT's Measured step: " + ModuleHelper.FormatVolt(dMeasuredStep) + ", Limit:[150mV~250mV]");
                        }
                    }
                }
                else
                {
                    // An empty edge list is the only case that produces Fail.
                    testObj.UpdateTestResult(TestResult.Fail);
                    testObj.UpdateTestDesc("Could not capture Pulse width,  please re-run again.");
                }
            } catch (Exception ex)
            {
            }
            return bPresent;
        }        
        public bool ValidateVBUSDrop(PDTestResult testObj,double dStarttime,double dStoptime)
        {
            bool bStatus = false;
            try
            {
                double dStdVs = 0;
                double dStdCrnt = 0;
                // Judges stability by the standard deviation returned through dStdVs, not by the
                // average. The window skips the first 0.1 after dStarttime and is shortened by the
                // same 0.1, so start 1.0 and stop 3.0 average from 1.1 over 1.9.
                double dVBUS = FWAppObj.FWHost.RTDataManager.GetAverageValue((int)LSADC_Channel.ADC_S2_Channel3_IVBUS, dStarttime + 0.1, Math.Abs(dStoptime - dStarttime) - 0.1, out dStdVs, out dStdCrnt);
                // A deviation above 0.05 and up to 0.30 gives a Warning, except when iqcDut_Type
                // is 1, where nothing is written. For example, 0.1 warns, while 0.02 or 0.4
                // passes.
                if ((dStdVs > 0.05) && (dStdVs <= 0.30))
                {
                    if (iqcDut_Type != 1)
                    {
                        testObj.UpdateTestResult(TestResult.Warning);
                        testObj.UpdateTestDesc("DUT Dropped VBUS in between test cases.");
                    }
                }
                else
                testObj.UpdateTestResult(TestResult.Pass);
            }
            catch(Exception ex)
            {
                bStatus = false;
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "QC_Legacy_Factory-> ValidateVBUSDrop()");
            }
            return bStatus;
        }
        /// <summary>
        /// Finds alternating rising and falling edges on the D+ or D- ADC channel from the time
        /// gaps between stored samples.
        /// </summary>
        public List<EdgeData> Getpulsewidth(Datachannelmsg dcnl,double dThrestime)
        {
            List<EdgeData> edgs = new List<EdgeData>();
            try
            {
                LSADC_Channel ladc = LSADC_Channel.ADC_S2_Channel6_SDP;
                if (dcnl == Datachannelmsg.Data_Dm) ladc = LSADC_Channel.ADC_S2_Channel7_SDM;
                string strdatac = "D+ ";
                if (dcnl == Datachannelmsg.Data_Dm) strdatac = "D- ";
                // Builds a text dump of every sample that carries this channel: scaled time, the
                // two decoded ADC values, and the gap to the previous sample times 1000. The dump
                // is then logged at Error level.
                for (int i = 1; i < FWAppObj.FWHost.RTDataManager.QdDataStore.Count; i++)
                {
                    {
                        if (FWAppObj.FWHost.RTDataManager.QdDataStore[i].ChannelInfo.ContainsKey((int)ladc))
                        {
                            strdatac +=
                            (FWAppObj.FWHost.RTDataManager.QdDataStore[i].TimeStamp * (10.0E-9)).ToString("#0.###########") +
                            " Voltage " +
                            FWAppObj.FWHost.RTDataManager.Decode12BitADCValue((int)ladc, FWAppObj.FWHost.RTDataManager.QdDataStore[i].ChannelInfo[(int)ladc].Data[0]).ToString() +
                                               "  " +
                            FWAppObj.FWHost.RTDataManager.Decode12BitADCValue((int)ladc, FWAppObj.FWHost.RTDataManager.QdDataStore[i].ChannelInfo[(int)ladc].Data[1]).ToString() +
                            " " +
                               (Math.Abs((FWAppObj.FWHost.RTDataManager.QdDataStore[i].TimeStamp * (10.0E-9)) - (FWAppObj.FWHost.RTDataManager.QdDataStore[i - 1].TimeStamp * (10.0E-9))) * 1000).ToString() +                              
                            "\n";
                        }
                    }
                }
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error,strdatac);
                bool edgeType = true;
                EdgeData edg1 = null;
                // Walks consecutive sample pairs that both carry the channel. Each timestamp is
                // scaled by 10.0E-9 and the gap by 1000, and a gap strictly between dThrestime -
                // 0.2 and dThrestime + 0.2 counts as an edge.
                for (int i = 1; i < FWAppObj.FWHost.RTDataManager.QdDataStore.Count; i++)
                {                   
                        if (FWAppObj.FWHost.RTDataManager.QdDataStore[i].ChannelInfo.ContainsKey((int)ladc) && FWAppObj.FWHost.RTDataManager.QdDataStore[i-1].ChannelInfo.ContainsKey((int)ladc))
                        {
                            if ((Math.Abs((FWAppObj.FWHost.RTDataManager.QdDataStore[i].TimeStamp * (10.0E-9)) - (FWAppObj.FWHost.RTDataManager.QdDataStore[i - 1].TimeStamp * (10.0E-9))) * 1000) > (dThrestime - 0.2))
                            {
                                if ((Math.Abs((FWAppObj.FWHost.RTDataManager.QdDataStore[i].TimeStamp * (10.0E-9)) - (FWAppObj.FWHost.RTDataManager.QdDataStore[i - 1].TimeStamp * (10.0E-9))) * 1000) < (dThrestime + 0.2))
                                {
                                    // Edges alternate, starting with rising. A rising edge is
                                    // moved to where GetthresholdVolt finds the line reaching 3,
                                    // while a falling edge uses the sample's own scaled time.
                                    if (edgeType)
                                    {
                                        edg1 = new EdgeData(GetthresholdVolt(ladc, FWAppObj.FWHost.RTDataManager.QdDataStore[i].TimeStamp, 3, EdgeType.Rising), EdgeType.Rising);
                                        edgeType = false;
                                    }
                                    else
                                    {
                                        edg1 = new EdgeData(FWAppObj.FWHost.RTDataManager.QdDataStore[i].TimeStamp * (10.0E-9), EdgeType.Falling);
                                        edgeType = true;
                                    }
                                    edgs.Add(edg1);
                                }
                            }
                        }
                }
            }
            catch (Exception ex)
            {
            }
            // After an exception, the edges found before it are still returned.
            return edgs;
        }
        /// <summary>
        /// Keeps the edges of one type and preserves their order, so consecutive entries stay in
        /// time order for ValidatePulseStep.
        /// </summary>
        public List<EdgeData> GetPulseEdges(List<EdgeData> edgs, EdgeType edtyp)
        {
            List<EdgeData> edgst = new List<EdgeData>();
            try
            {
                for (int i = 0; i < edgs.Count; i++)
                {
                    if (edgs[i].Type == edtyp)
                        edgst.Add(edgs[i]);
                }
               
            }
            catch (Exception ex)
            {
            }
            return edgst;
        }
        /// <summary>
        /// Steps forward one tick at a time from dtick + 1 and averages the channel over a window
        /// of 10 at each tick, until the average reaches dthresholdvolt.
        /// </summary>
        public double GetthresholdVolt(LSADC_Channel lchnnl, long dtick, double dthresholdvolt,EdgeType dedge)
        {
            double dtimemsec = 0;
            try
            {
                long i = dtick;
                int j = 0;
                double dstdvolt = 0;
                do
                {
                    j++;
                    i++;
                    // After 500 ticks without reaching the threshold, it falls back to dtick
                    // itself. For example, dtick 1000 reaching 3 at tick 1004 gives 1004 ×
                    // 10.0E-9.
                    if (j > 500)
                    {
                        dtimemsec = dtick;
                        break;
                    }
                    dtimemsec = i;
                    dstdvolt= FWAppObj.FWHost.RTDataManager.GetAverageValue((int)lchnnl,i, 10);
                } while (dstdvolt < dthresholdvolt);
            }
            catch (Exception ex)
            {

            }
            // Scaling happens after the catch, so an exception returns the last tick tried, scaled
            // the same way.
            dtimemsec*= (10.0E-9);
            return dtimemsec;
        }
    }
    
}
