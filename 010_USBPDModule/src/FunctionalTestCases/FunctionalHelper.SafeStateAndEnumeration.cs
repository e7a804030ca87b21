/*
 * Measures safe-state levels on the high-speed and SBU lines of a tester, searches the port A
 * message stream for data-validation packets, polls tester status, and queries an HTTP server for
 * USB enumeration and set-configuration results. Each check builds or updates a PDTestResult,
 * marking Pass, Warning or Fail and adding a description, and exceptions are logged rather than
 * thrown. The safe-state path selects a line with Enabling_HS_Lines, samples it with
 * GetLsadcAverage_Current_TS, then grades it with UpdateSafeStateTestResult or the SBU resistance
 * check. The HTTP path needs CreateHttpClient before UpdateEnumerationStatusAsync and
 * CloseHttpClient after, because all three share m_httpCli. A ping timer held in
 * tstrPingStatusTimer runs separately, between StartTesterPingStatus_Thread and
 * StopTesterPingStatus_Thread.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Net.Http;
using System.Runtime.Serialization.Json;
using System.Threading.Tasks;
using System.Timers;

using Newtonsoft.Json;

using AppFrameWork;
using SelvaDex;
using TestCaseHelper;



namespace USB_PDModule.FunctionalTestCases
{
    internal partial class FunctionalHelper
    {
        /// <summary>
        /// Measures each high-speed pair in safe state, or the two SBU lines when bisinitialvoltage
        /// is true, and adds one child PDTestResult per check to tstObj. The returned value stays 0
        /// on every path, so results reach the caller only through tstObj.
        /// </summary>
        public double ValidateHighSpeedLines_Safe_State(PDTestResult tstObj, bool bisinitialvoltage = false)
        {
            double dpower_val = 0;

            try
            {
                // These are shared by every measurement. After each pair they hold the window of
                // the second reading (the negative or D minus line), so that is the window the
                // report shows.
                double dstart_t = 0, dStop_t = 0;
                if (bisinitialvoltage == false)
                {
                    // Each line is switched in with Enabling_HS_Lines before sampling, because
                    // GetLsadcAverage_Current_TS reads whatever path is selected at that moment.
                    // The two readings are then averaged: for example 0.2 V and 0.4 V give 0.3 V,
                    // which passes the inclusive 0 to 1.5 V range.
                    PDTestResult VerifyTx1_safe_State = new PDTestResult("HS line: Tx1 validation", "");
                    m_ObjCommonConfi.objTester.Enabling_HS_Lines(BeltaRex.USB_SafeState_Path.TX1_P);
                    double dTx1_Safe_state_1 = GetLsadcAverage_Current_TS(out dstart_t, out dStop_t);
                    m_ObjCommonConfi.objTester.Enabling_HS_Lines(BeltaRex.USB_SafeState_Path.TX1_N);
                    double dTx1_Safe_state_2 = GetLsadcAverage_Current_TS(out dstart_t, out dStop_t);
                    double dTx1_Safe_state_Actual = 0;
                    dTx1_Safe_state_Actual = (dTx1_Safe_state_1 + dTx1_Safe_state_2) / 2;
                    UpdateSafeStateTestResult(VerifyTx1_safe_State, 0, 1.5, dTx1_Safe_state_Actual, dstart_t, dStop_t);

                    PDTestResult VeridyDpDm_safestate = new PDTestResult("HS line: D plus and D minus validation", "");
                    m_ObjCommonConfi.objTester.Enabling_HS_Lines(BeltaRex.USB_SafeState_Path.D_PLUS);
                    double dDp_Dm_Safe_state_1 = GetLsadcAverage_Current_TS(out dstart_t, out dStop_t);
                    m_ObjCommonConfi.objTester.Enabling_HS_Lines(BeltaRex.USB_SafeState_Path.D_MINUS);
                    double dDp_Dm_Safe_state_2 = GetLsadcAverage_Current_TS(out dstart_t, out dStop_t);
                    double dDp_Dm_Safe_state_Actual = 0;
                    dDp_Dm_Safe_state_Actual = (dDp_Dm_Safe_state_1 + dDp_Dm_Safe_state_2) / 2;
                    UpdateSafeStateTestResult(VeridyDpDm_safestate, 0, 1.5, dDp_Dm_Safe_state_Actual, dstart_t, dStop_t);

                    PDTestResult VerifyRx2_safe_State = new PDTestResult("HS line: Rx2 validation", "");
                    m_ObjCommonConfi.objTester.Enabling_HS_Lines(BeltaRex.USB_SafeState_Path.RX2_P);
                    double dRx2_Safe_state_1 = GetLsadcAverage_Current_TS(out dstart_t, out dStop_t);
                    m_ObjCommonConfi.objTester.Enabling_HS_Lines(BeltaRex.USB_SafeState_Path.RX2_N);
                    double dRx2_Safe_state_2 = GetLsadcAverage_Current_TS(out dstart_t, out dStop_t);
                    double dRx2_Safe_state_Actual = 0;
                    dRx2_Safe_state_Actual = (dRx2_Safe_state_1 + dRx2_Safe_state_2) / 2;
                    UpdateSafeStateTestResult(VerifyRx2_safe_State, 0, 1.5, dRx2_Safe_state_Actual, dstart_t, dStop_t);

                    PDTestResult VerifyRx1_safe_State = new PDTestResult("HS line: Rx1 validation", "");
                    m_ObjCommonConfi.objTester.Enabling_HS_Lines(BeltaRex.USB_SafeState_Path.RX1_P);
                    double dRx1_Safe_state_1 = GetLsadcAverage_Current_TS(out dstart_t, out dStop_t);
                    m_ObjCommonConfi.objTester.Enabling_HS_Lines(BeltaRex.USB_SafeState_Path.RX1_N);
                    double dRx1_Safe_state_2 = GetLsadcAverage_Current_TS(out dstart_t, out dStop_t);
                    double dRx1_Safe_state_Actual = 0;
                    dRx1_Safe_state_Actual = (dRx1_Safe_state_1 + dRx1_Safe_state_2) / 2;
                    UpdateSafeStateTestResult(VerifyRx1_safe_State, 0, 1.5, dRx1_Safe_state_Actual, dstart_t, dStop_t);

                    PDTestResult VerifyTx2_safe_State = new PDTestResult("HS line: Tx2 validation", "");
                    m_ObjCommonConfi.objTester.Enabling_HS_Lines(BeltaRex.USB_SafeState_Path.TX2_P);
                    double dTx2_Safe_state_1 = GetLsadcAverage_Current_TS(out dstart_t, out dStop_t);
                    m_ObjCommonConfi.objTester.Enabling_HS_Lines(BeltaRex.USB_SafeState_Path.TX2_N);
                    double dTx2_Safe_state_2 = GetLsadcAverage_Current_TS(out dstart_t, out dStop_t);
                    double dTx2_Safe_state_Actual = 0;
                    dTx2_Safe_state_Actual = (dTx2_Safe_state_1 + dTx2_Safe_state_2) / 2;
                    UpdateSafeStateTestResult(VerifyTx2_safe_State, 0, 1.5, dTx2_Safe_state_Actual, dstart_t, dStop_t);

                    // Children are added only after all five pairs are measured, in the order Tx1,
                    // D plus/D minus, Rx2, Rx1, Tx2. An exception thrown before this point leaves
                    // all five out of tstObj.
                    tstObj.AddTest(VerifyTx1_safe_State);
                    tstObj.AddTest(VeridyDpDm_safestate);
                    tstObj.AddTest(VerifyRx2_safe_State);
                    tstObj.AddTest(VerifyRx1_safe_State);
                    tstObj.AddTest(VerifyTx2_safe_State);
                }
                else
                {
                    // The last out parameter of ValidateSBUResistance is the resistance in K ohm,
                    // so dstart_time holds that value after each call.
                    double dstart_time = 0;
                    ValidateSBUResistance(tstObj, BeltaRex.USB_SafeState_Path.SBU1_B, out dstart_t, out dStop_t, out dstart_time);
                    ValidateSBUResistance(tstObj, BeltaRex.USB_SafeState_Path.SBU2_A, out dstart_t, out dStop_t, out dstart_time);
                }
            }
            catch (Exception ex)
            {
                FunctionalTestFactory.LogExceptionIntoDebugLogger(ex);
            }
            return dpower_val;
        }

        /// <summary>
        /// Selects one SBU line and samples it to get a time window. It then turns the real-time
        /// value at the start of that window into a resistance in K ohm and records a child result
        /// on tstObj. dResistance stays 0 if the conversion throws.
        /// </summary>
        private void ValidateSBUResistance(PDTestResult tstObj, BeltaRex.USB_SafeState_Path sbuline, out double dStartTime, out double dStopTime, out double dResistance)
        {
            PDTestResult VerifySBU1_safe_State = new PDTestResult(string.Format("HS line: SBU lines validation - {0}", sbuline), "");
            m_ObjCommonConfi.objTester.Enabling_HS_Lines(sbuline);
            // The start time of this sampling window decides which real-time value is read below.
            double vSBUNoSource = GetLsadcAverage_Current_TS(out dStartTime, out dStopTime);

            dResistance = 0;
            try
            {
                double sbuVoltage = AppFrameWork.FWAppObj.FWHost.RTDataManager.GetValueAtTime(8, dStartTime);
                // Treats sbuVoltage as the divider voltage against a 3.3 V supply through a 1 megohm
                // reference; e.g. sbuVoltage = 1.65 gives 1,000,000 ohm, shown below as 1000 K ohm. sbuVoltage
                // equal to 3.3 divides by zero and yields infinity rather than throwing.
                dResistance = ((sbuVoltage * 1000000) / (3.3 - sbuVoltage));
                dResistance /= 1000;
                string strDesc = "Resistance value: " + dResistance.ToString("#0.###") + "K ohm" +
                                                   ",start time: " + dStartTime.ToString("#0.####") + "S" +
                                                   ", voltage: " + sbuVoltage.ToString("#0.###") + "V";
                AppFrameWork.FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Debug, $"Functional - 4.1.1 - SBU impedence {strDesc}", DebLogIdentifier.Neutral);
                // 630 K ohm is an inclusive pass threshold. An sbuVoltage of 1.3 gives 650 K ohm
                // and passes. A voltage of 1.2 gives about 571.4 K ohm and gets a Warning plus the
                // measurement text. The boundary lies near 1.276 V.
                if (dResistance >= 630)
                {

                    VerifySBU1_safe_State.UpdateTestResult(TestResult.Pass);
                }
                else
                {
                    VerifySBU1_safe_State.UpdateTestResult(TestResult.Warning);
                    VerifySBU1_safe_State.UpdateTestDesc(strDesc, -1, false);

                }
                // The child is added only when the calculation and logging succeed; an exception
                // above leaves this line's result out of tstObj.
                tstObj.AddTest(VerifySBU1_safe_State);
            } catch(Exception ex)
            {
                FunctionalTestFactory.LogExceptionIntoDebugLogger(ex);
            }

        }


        /// <summary>
        /// Marks Pass when dObtVolt lies inside the inclusive range dMinVolt to dMaxVolt, and
        /// Warning otherwise. A NaN reading fails both comparisons, so it always gets Warning. The
        /// description always records the window and the range, for example "Time interval 1.2s -
        /// 1.7s" followed by "Expected range 0V - 1.5. Obtained value is 0.3V".
        /// </summary>
        public void UpdateSafeStateTestResult(PDTestResult tstObj, double dMinVolt, double dMaxVolt, double dObtVolt, double dStartTime, double dStopTime)
        {
            try
            {
                if (dObtVolt >= dMinVolt && dObtVolt <= dMaxVolt)
                    tstObj.UpdateTestResult(TestResult.Pass);
                else
                    tstObj.UpdateTestResult(TestResult.Warning);

                string strDesc = "Time interval " + dStartTime.ToString("#0.###") + "s - " + dStopTime.ToString("#0.###") + "s" + "\n";
                string strVoltage = "Expected range " + dMinVolt.ToString("#0.###") + "V - " + dMaxVolt.ToString("#0.###")
                                                    + ". Obtained value is " + dObtVolt.ToString("#0.###") + "V";
                tstObj.UpdateTestDesc(strDesc + strVoltage, -1, false);
            }
            catch (Exception ex)
            {
                FunctionalTestFactory.LogExceptionIntoDebugLogger(ex);
            }
        }

        /// <summary>
        /// Makes repeated LSADC register reads, averages the CURRENT_MONITOR values, and returns
        /// the timestamps of the first and last such sample. The read count is
        /// dTimeInterval_Sec*1000/dReadFrequency_ms, truncated. The defaults give 0.5*1000/10 = 50
        /// reads, and 0.5 s at 30 ms gives 16.
        /// </summary>
        public double GetLsadcAverage_Current_TS(out double dStartTime, out double dStopTime, double dTimeInterval_Sec = 0.5, double dReadFrequency_ms = 10)
        {
            dStartTime = 0;
            dStopTime = 0;
            bool bIsStartTimeFound = false;
            double dAverage_CurrentReading_Value = double.NaN;

            try
            {
                List<double> ListofLSADCReadings = new List<double>();

                List<LSADC_DataRead> allLSADCReadings = new List<LSADC_DataRead>();
                // This loop adds no wait between reads, so dReadFrequency_ms only sets how many
                // reads are made.
                int iTtlReadCount = (int)(dTimeInterval_Sec * 1000 / dReadFrequency_ms);
                for (int itr = 0; itr < iTtlReadCount; ++itr)
                {
                    allLSADCReadings = m_ObjCommonConfi.objTester.ReadLSADCRegister_VoltageAndTimeStamp(true);
                    // Reads without the channel are skipped, so fewer than iTtlReadCount values
                    // may be averaged, and dStartTime stays 0 if none is found.
                    LSADC_DataRead objLsadcRead = allLSADCReadings.Find(x => x.m_Channel == LSADC_Channel.CURRENT_MONITOR);
                    if (objLsadcRead != null)
                    {
                        if (bIsStartTimeFound == false)
                        {
                            // The first valid sample sets dStartTime and every valid sample moves
                            // dStopTime, so the window runs from the first to the last
                            // CURRENT_MONITOR timestamp.
                            dStartTime = objLsadcRead.dStTime;
                            bIsStartTimeFound = true;
                        }
                        ListofLSADCReadings.Add(objLsadcRead.dValue);
                        dStopTime = objLsadcRead.dStTime;
                    }
                }
                // Average throws on an empty list, so when no sample was found the exception is
                // logged and NaN is returned, which fails every range check.
                dAverage_CurrentReading_Value = ListofLSADCReadings.Average();
            }
            catch (Exception ex)
            {
                FunctionalTestFactory.LogExceptionIntoDebugLogger(ex);
            }
            return dAverage_CurrentReading_Value;
        }

        /// <summary>
        /// Scans the port A message list from iSearchStIndex up to, but not including,
        /// iSearchSpIndex. It returns the first message whose type, secondary type and msgID all
        /// match, or null. bIsPacketFound is only ever set to true here, so callers must set it to
        /// false beforehand to detect a miss.
        /// </summary>
        public PDMessage Get_DataValidationStart_AssertionMsg(int iSearchStIndex, int iSearchSpIndex, int iReqTestId, bool bIsCeaseChk, ref bool bIsPacketFound,
            MsgTypeSec msgTySecState = MsgTypeSec.ASSERT,
            MsgType msgTy = MsgType.DataValidation)
        {
            PDMessage objPDMsg = null;

            try
            {
                // Clamps the end index, so a caller may pass a bound past the list: 500 with 120
                // messages scans only indexes up to 119.
                if (iSearchSpIndex > m_ObjCommonConfi.m_StrmSrv.ObjCClinestreamer_PortA.TotalmsgList.Count)
                    iSearchSpIndex = m_ObjCommonConfi.m_StrmSrv.ObjCClinestreamer_PortA.TotalmsgList.Count;

                MsgTypeSec msgTySecStart = msgTySecState;
                // bIsCeaseChk overrides msgTySecState, so passing it searches for CEASE whatever
                // secondary type was given.
                if (bIsCeaseChk)
                    msgTySecStart = MsgTypeSec.CEASE;
                // The first match wins; later messages with the same ID are ignored.
                for (int itr = iSearchStIndex; itr < iSearchSpIndex; ++itr)
                {
                    PDMessage objPDMsg1 = m_ObjCommonConfi.m_StrmSrv.ObjCClinestreamer_PortA.TotalmsgList[itr];
                    if (objPDMsg1.msgType == msgTy && objPDMsg1.msgTypeSec == msgTySecStart &&
                        objPDMsg1.msgID == iReqTestId)
                    {
                        bIsPacketFound = true;
                        objPDMsg = objPDMsg1;
                        break;
                    }
                }
            }
            catch (Exception ex)
            {
                FunctionalTestFactory.LogExceptionIntoDebugLogger(ex);
            }
            return objPDMsg;
        }

        /// <summary>
        /// Elapsed handler for the ping timer. The timer is disabled while Ping_Tester_Status runs,
        /// so no second Elapsed starts during a ping. The finally re-enables the timer even when
        /// the ping throws.
        /// </summary>
        public void Send_Tester_AliveStatus(Object source, ElapsedEventArgs e)
        {
            tstrPingStatusTimer.Enabled = false;
            try
            {
                AppFrameWork.FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Debug, "#Functional debug - Application ping msg to tester :" + DateTime.Now.ToString(), DebLogIdentifier.Neutral);

                m_ObjCommonConfi.objTester.Ping_Tester_Status();
            }
            finally
            {
                tstrPingStatusTimer.Enabled = true;
                tstrPingStatusTimer.AutoReset = true;
            }
        }

        /// <summary>
        /// Creates a 5000 ms auto-resetting timer wired to Send_Tester_AliveStatus. Because the
        /// handler re-enables the timer after each ping, pings come about five seconds after the
        /// previous one ends. StopTesterPingStatus_Thread stops and disposes this same field.
        /// </summary>
        public void StartTesterPingStatus_Thread()
        {
            try
            {
                int iDuration = 5000;
                tstrPingStatusTimer = new System.Timers.Timer(iDuration);
                tstrPingStatusTimer.Elapsed += Send_Tester_AliveStatus;
                tstrPingStatusTimer.Enabled = true;
                tstrPingStatusTimer.AutoReset = true;
            }
            catch (Exception ex)
            {
                FunctionalTestFactory.LogExceptionIntoDebugLogger(ex);
            }
        }

        /// <summary>
        /// Stops and disposes the timer in tstrPingStatusTimer. Pinging again needs
        /// StartTesterPingStatus_Thread to build a new timer.
        /// </summary>
        public void StopTesterPingStatus_Thread()
        {
            try
            {
                tstrPingStatusTimer.Stop();
                tstrPingStatusTimer.Dispose();
            }
            catch (Exception ex)
            {
                FunctionalTestFactory.LogExceptionIntoDebugLogger(ex);
            }
        }

        /// <summary>
        /// Blocks the caller and polls ReadFunctionalTestStatus every iFreq_ms until it returns 1
        /// or the poll budget runs out. Nothing is returned; the final status is only logged. The
        /// budget is iMaxTimeOut_Sec*1000/iFreq_ms polls, so 120 s at 500 ms gives 240 polls, and
        /// the time each read takes adds to the real wait.
        /// </summary>
        public void StartTestExecutionStatusChkTimer(int iFreq_ms, double iMaxTimeOut_Sec = 120)
        {
            AppFrameWork.FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Verbose, "#Functional debug: Start of test execution status check. " + DateTime.Now.ToString(), DebLogIdentifier.Neutral);
            int iCurrentTestExecutionStatus = 0;
            int iMaxTimeOutPeriod = (int)((iMaxTimeOut_Sec * 1000) / iFreq_ms);
            // Stays -1 in the closing log line if the first read throws before any status arrives.
            int iTestFinishStatus = -1;
            try
            {
                while (iCurrentTestExecutionStatus < iMaxTimeOutPeriod)
                {
                    iTestFinishStatus = m_ObjCommonConfi.objTester.ReadFunctionalTestStatus();
                    if (iTestFinishStatus == 1)
                    {
                        break;
                    }
                    iCurrentTestExecutionStatus += 1;
                    m_ObjCommonConfi.WaitFor(iFreq_ms);
                }
            } catch (Exception ex)
            {
                FunctionalTestFactory.LogExceptionIntoDebugLogger(ex);
            }
            AppFrameWork.FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Verbose, "#Functional debug: Stop of test execution status check . Status is " + iTestFinishStatus.ToString() + ". " + DateTime.Now.ToString(), DebLogIdentifier.Neutral);
        }

        /// <summary>
        /// Builds a label in the form "msgType -&gt; vdmCmd -&gt; vdmCmdType", leaving out either
        /// VDM part when it equals RESERVED. On an exception, the text built so far is returned.
        /// </summary>
        public string GetMessageType(PDMessage msg)
        {
            string strMsgValName = "";
            try
            {
                strMsgValName += msg.msgType.DeclaredName();
                if (!msg.vdmCmd.Equals(VDM_CMD.RESERVED))
                    strMsgValName += $" -> {msg.vdmCmd.DeclaredName()}";
                if (!msg.vdmCmdType.Equals(VDM_CMD_Type.RESERVED))
                    strMsgValName += $" -> {msg.vdmCmdType.DeclaredName()}";
            } catch (Exception ex)
            {
                FunctionalTestFactory.LogExceptionIntoDebugLogger(ex);
            }
            return strMsgValName;
        }

        /// <summary>
        /// Picks the LSADC channel for the active CC line when bIsActCC is true, or for the other
        /// line when it is false. It returns the current-monitor variant when bIsCurrent_Ch is
        /// true. For example, CC2 active with bIsActCC false gives CCVCONN1_MONITOR. Any active
        /// line number other than 1 or 2 leaves NA.
        /// </summary>
        public LSADC_Channel GetVconn_or_ActiveCC_Line(bool bIsActCC = false, bool bIsCurrent_Ch = false)
        {
            LSADC_Channel chnl = LSADC_Channel.NA;
            try
            {
                int iActiveChno = m_ObjCommonConfi.objTester.GetCCLineActive();
                if ((iActiveChno == 1 & bIsActCC == true) ||
                    (iActiveChno == 2 & bIsActCC == false))
                {
                    //CC1 is active
                    if (bIsCurrent_Ch)
                        chnl = LSADC_Channel.CCVCONN1_CURRENT_MONITOR;
                    else
                        chnl = LSADC_Channel.CCVCONN1_MONITOR;
                }
                else if ((iActiveChno == 1 & bIsActCC == false) ||
                         (iActiveChno == 2 & bIsActCC == true))
                {
                    if (bIsCurrent_Ch)
                        chnl = LSADC_Channel.CCVCONN2_CURRENT_MONITOR;
                    else
                        chnl = LSADC_Channel.CCVCONN2_MONITOR;
                }
            }
            catch (Exception ex)
            {
                FunctionalTestFactory.LogExceptionIntoDebugLogger(ex);
            }
            return chnl;
        }

        /// <summary>
        /// Polls the port A stream once a second for a DataValidation STOP message with msgID
        /// iReqTestId, and returns it or null. Each poll scans only messages that arrived since the
        /// previous poll. Polling ends when the message is found, after more than iMaxTimeout_sec
        /// polls, or after more than 180 polls in a row with no new messages.
        /// </summary>
        public PDMessage Read_AlternateMode_TestStatus(int iReqTestId, int iStartInd = 0, int iMaxTimeout_sec = 120)
        {
            PDMessage objStsPacket = null;
            try
            {
                int iTotTimeOut = 180;
                int iTimeElapsedDecisecondTimeout = 0;
                int iTotalNoOfMessagePolls = 0;
                int iIndex = iStartInd;
                int _iSamplingFrequency = 1000;
                bool bIsStatusVDMFound = false;
                // Passed as bIsStart to Get_VDM_Start_Stop, so false makes the search look for
                // STOP messages.
                bool bIsCeaseChk = false;
                do
                {
                    if (m_ObjCommonConfi.m_StrmSrv.ObjCClinestreamer_PortA.TotalmsgList.Count > iIndex)
                    {
                        objStsPacket = Get_VDM_Start_Stop(iIndex, m_ObjCommonConfi.m_StrmSrv.ObjCClinestreamer_PortA.TotalmsgList.Count, iReqTestId, bIsCeaseChk, ref bIsStatusVDMFound);
                        // Moving iIndex to the current count means each message is scanned only
                        // once; new arrivals also reset the idle counter.
                        iIndex = m_ObjCommonConfi.m_StrmSrv.ObjCClinestreamer_PortA.TotalmsgList.Count;
                        iTimeElapsedDecisecondTimeout = 0;
                    }
                    else
                        ++iTimeElapsedDecisecondTimeout;

                    m_ObjCommonConfi.WaitFor(_iSamplingFrequency);
                    iTotalNoOfMessagePolls += 1;
                    // This breaks right after a match, so the returned packet is the match and not
                    // the null of a later empty scan. With the default of 120, this cap ends the
                    // loop at 121 polls, before the 180-poll idle limit can be reached.
                    if (iTotalNoOfMessagePolls > iMaxTimeout_sec || bIsStatusVDMFound == true)
                    {
                        break;
                    }
                } while (iTotTimeOut >= iTimeElapsedDecisecondTimeout);
            }
            catch (Exception ex)
            {
                AppFrameWork.FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Verbose, $"Deterministic Test Engine-> Validate_BIST_Packets_SW(){ex}", DebLogIdentifier.Neutral);
            }
            return objStsPacket;
        }

        /// <summary>
        /// Performs the same search as Get_DataValidationStart_AssertionMsg, but only over
        /// DataValidation messages, with bIsStart choosing START over STOP.
        /// </summary>
        private PDMessage Get_VDM_Start_Stop(int iSearchStIndex, int iSearchSpIndex, int iReqTestId, bool bIsStart, ref bool bIsPacketFound)
        {
            PDMessage objPDMsg = null;

            try
            {
                if (iSearchSpIndex > m_ObjCommonConfi.m_StrmSrv.ObjCClinestreamer_PortA.TotalmsgList.Count)
                    iSearchSpIndex = m_ObjCommonConfi.m_StrmSrv.ObjCClinestreamer_PortA.TotalmsgList.Count;

                MsgTypeSec msgTySecStart = MsgTypeSec.STOP;
                if (bIsStart)
                    msgTySecStart = MsgTypeSec.START;
                for (int itr = iSearchStIndex; itr < iSearchSpIndex; ++itr)
                {
                    PDMessage objPDMsg1 = m_ObjCommonConfi.m_StrmSrv.ObjCClinestreamer_PortA.TotalmsgList[itr];
                    if (objPDMsg1.msgType == MsgType.DataValidation && objPDMsg1.msgTypeSec == msgTySecStart &&
                        objPDMsg1.msgID == iReqTestId)
                    {
                        bIsPacketFound = true;
                        objPDMsg = objPDMsg1;
                        break;
                    }
                }
            }
            catch (Exception ex)
            {
                FunctionalTestFactory.LogExceptionIntoDebugLogger(ex);
            }
            return objPDMsg;
        }

        public void GetAll()
        {
            try
            {
            }
            catch(Exception ex)
            {
                FunctionalTestFactory.LogExceptionIntoDebugLogger(ex);
            }
        }

        /// <summary>
        /// Fetches the USB device list from the "usb" endpoint of m_HttpServerPath, deserializes it
        /// into m_ObjUsbInfo and checks it with USBDeviceValidation. bIsEnumeration false expects
        /// no device with the VIF vendor ID. bIsEnumeration true with bIsKGDHost expects one.
        /// bIsEnumeration true without bIsKGDHost leaves tstObj unchanged.
        /// </summary>
        public void ValidateEnumerationStatus_Auto(PDTestResult tstObj, bool bIsEnumeration = true, bool bIsKGDHost = false, int dTimeOutSec = 10, int iNumberOfRetry = 5)
        {
            try
            {
                Uri myUri = null;
                if (m_HttpServerPath != null)
                {
                    // The URL keeps only the scheme, host and port of m_HttpServerPath, so any
                    // path it carries is replaced with "usb".
                    string strpath = string.Format(" {0}://{1}:{2}/", m_HttpServerPath.Scheme, m_HttpServerPath.Host, m_HttpServerPath.Port);
                    strpath += "usb";
                    myUri = new Uri(strpath);
                }
                // CreateHttpClient returns false for a null Uri; that is how a missing server path
                // reaches the setup failure branch below.
                bool bTaskStatus = CreateHttpClient(myUri);
                if (bTaskStatus)
                {
                    Task<string> taskHttp;

                    // The do loop sends at least one request, even when iNumberOfRetry is 0 or
                    // negative.
                    int iLoopCnt = iNumberOfRetry;
                    int iLoopCntCounter = 0;
                    bool bcond = false;
                    do
                    {
                        /* Fetch data from server */
                        taskHttp = UpdateEnumerationStatusAsync(myUri);
                        int iRetryCntr = 0;
                        // Each attempt keeps waiting while iRetryCntr <= dTimeOutSec*2. The
                        // default of 10 s therefore allows 21 waits of 500 ms, about 10.5 s. Up to
                        // iNumberOfRetry attempts are made, and each starts a fresh GET.
                        int iTimeOutCondtn = dTimeOutSec * 2;//2 - 500ms delay is 1 sec consider as 2
                        FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Verbose, $"#Auto data enum val {DateTime.Now.ToString()} Reading enueration data. Task status {taskHttp.Status}", DebLogIdentifier.Neutral);
                        // Result is read only once the request has completed, so this loop waits
                        // in 500 ms steps up to the timeout.
                        while (taskHttp.Status != TaskStatus.RanToCompletion && iRetryCntr <= iTimeOutCondtn)
                        {
                            m_ObjCommonConfi.WaitFor(500); // Wait for 500 ms
                            ++iRetryCntr;
                        }

                        FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Verbose, $"#Auto data enum val {DateTime.Now.ToString()} Enumeration data read completed. Task status {taskHttp.Status}", DebLogIdentifier.Neutral);
                        FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Verbose, $"#Auto data enum val {DateTime.Now.ToString()} Enumeration data {(taskHttp.Status == TaskStatus.RanToCompletion ? taskHttp.Result : taskHttp.Status.ToString())}", DebLogIdentifier.Neutral);

                        iLoopCntCounter += 1;

                        // Retries only while the task has not completed; a completed request ends
                        // the loop even if it reported EXCEPTION or returned an empty body.
                        bcond = ((iLoopCntCounter < iLoopCnt) && (taskHttp.Status != TaskStatus.RanToCompletion));

                    } while (bcond);
                    // On failure UpdateEnumerationStatusAsync returns "EXCEPTION", which is not
                    // empty, so it reaches DeserializeObject. Json.NET throws on that text, and
                    // the catch below logs the exception.
                    if (taskHttp.Status == TaskStatus.RanToCompletion && taskHttp.Result != "")
                    {
                        /* JSon Deserialization */
                        m_ObjUsbInfo = Newtonsoft.Json.JsonConvert.DeserializeObject<USBInfo>(taskHttp.Result);

                        if (m_ObjUsbInfo != null)
                        {
                            if (bIsEnumeration)
                            {
                                if (bIsKGDHost)
                                {
                                    USBDeviceValidation(tstObj, m_ObjUsbInfo, true);
                                }
                                else
                                {
                                }
                            }
                            else
                            {
                                USBDeviceValidation(tstObj, m_ObjUsbInfo, false);
                            }
                        } else
                        {
                        }
                    }
                    else
                    {
                        // Reached when no attempt completed within its wait, or when the body was
                        // empty.
                        tstObj.UpdateTestResult(TestResult.Fail);
                        tstObj.UpdateTestDesc($"Could not verify USB data communication. Please verify the test setup and re-run the test case", -1, false);
                    }
                }
                else
                {
                    tstObj.UpdateTestResult(TestResult.Fail);
                    tstObj.UpdateTestDesc($"Please verify all required inputs fields are satisfied when functional test setup popup is displayed", -1, false);
                }
            } catch(Exception ex)
            {
                FunctionalTestFactory.LogExceptionIntoDebugLogger(ex);
            }
            finally
            {
                // Turns an Error result into Fail with the setup message, then disposes the client
                // in every case, including after a logged exception.
                if (tstObj.TestResult == TestResult.Error)
                {
                    tstObj.UpdateTestResult(TestResult.Fail);
                    tstObj.UpdateTestDesc($"Could not verify USB data communication. Please verify the test setup and re-run the test case", -1, false);
                }

                CloseHttpClient();
            }
        }

        /// <summary>
        /// Compares each reported device's VendorId with VID_ID from the VIF model, using 0 when
        /// that entry is absent. The test passes when a match exists exactly when bDevicePresence
        /// is true. With no devices at all, it passes only if no device was expected.
        /// </summary>
        public void USBDeviceValidation(PDTestResult tstObj, USBInfo objUsbInfo, bool bDevicePresence)
        {
            if (objUsbInfo.Devices.Count > 0)
            {
                int iVal_ID = 0;
                // The VIF value is cast to int, so the vendor ID is compared as a whole number.
                VIFElementClass objVif = ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS(false).GetStaticPortElement(USB_PD_Module_C2_Enums.VID_ID);
                if (objVif == null)
                {
                    objVif = new VIFElementClass(0, 0);
                    iVal_ID = 0;
                }
                else
                    iVal_ID = (int)objVif.SpecVal;

                bool bvalResult = false;
                string str = "- ";
                for (int itr = 0; itr < objUsbInfo.Devices.Count; ++itr)
                {
                    int iVendorID = -1;
                    // VendorId is parsed as a decimal string, and a value that does not parse
                    // becomes 0, which matches a missing VIF entry. For example, "1234" becomes
                    // 1234 and is listed as 0x4D2.
                    Int32.TryParse(objUsbInfo.Devices[itr].VendorId, out iVendorID);

                    if (iVendorID == iVal_ID)
                        bvalResult = true;

                    // Every parsed ID, matching or not, is added in hex, giving text such as "-
                    // 0x4D2 0x0 ".
                    str += "0x" + iVendorID.ToString("X").ToUpper() + " ";
                }
                // With presence true at least one match is needed. With presence false no match is
                // allowed, but devices with other vendor IDs still pass.
                if ((bvalResult && bDevicePresence) || (!bvalResult && !bDevicePresence))
                {
                    tstObj.UpdateTestDesc($"Product Id {str}", -1, false);
                    m_ObjCommonConfi.WaitFor(1000);

                    tstObj.UpdateTestResult(TestResult.Pass);
                }
                else
                {
                    // A match here means a device was found that should be absent. No match means
                    // the expected vendor ID was missing, so both values are written.
                    if (bvalResult)
                    {
                        tstObj.UpdateTestResult(TestResult.Fail);
                        tstObj.UpdateTestDesc($"USB data enumeration is not expected", -1, false);

                    }
                    else
                    {
                        tstObj.UpdateTestResult(TestResult.Fail);
                        tstObj.UpdateTestDesc($"Vendor id obtained during enumeration does not matches with VIF", -1, false);
                        tstObj.UpdateTestDesc($"Vid obtained during enumeration {str}. Vid value in VIF 0x" + iVal_ID.ToString("X"), -1, false);

                    }
                }
            }
            else
            {
                if (bDevicePresence)
                {
                    tstObj.UpdateTestResult(TestResult.Fail);
                    tstObj.UpdateTestDesc($"Could not detect USB Device. Enumeration fails", -1, false);
                }
                else
                    tstObj.UpdateTestResult(TestResult.Pass);
            }
        }

        /// <summary>
        /// Creates m_httpCli only for a non-null Uri and reports whether it did. The Uri is not
        /// stored, so each request must pass it again.
        /// </summary>
        public bool CreateHttpClient(Uri httpServerpath)
        {
            bool bRetValue = false;
            try
            {
                if (httpServerpath != null)
                {
                    FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Verbose, $"#Auto data enum val {DateTime.Now.ToString()} create http client", DebLogIdentifier.Neutral);
                    m_httpCli = new System.Net.Http.HttpClient();
                    FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Verbose, $"#Auto data enum val {DateTime.Now.ToString()} created http client", DebLogIdentifier.Neutral);
                    bRetValue = true;
                }
            }
            catch (Exception ex)
            {
                FunctionalTestFactory.LogExceptionIntoDebugLogger(ex);
            }
            return bRetValue;
        }

        /// <summary>
        /// Disposes m_httpCli. The ValidateEnumerationStatus_Auto and SetConfiguration flows call
        /// this after every CreateHttpClient attempt, and an exception from Dispose is logged.
        /// </summary>
        public void CloseHttpClient()
        {
            try
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Verbose, $"#Auto data enum val {DateTime.Now.ToString()} close http client", DebLogIdentifier.Neutral);
                m_httpCli.Dispose();
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Verbose, $"#Auto data enum val {DateTime.Now.ToString()} closed http client", DebLogIdentifier.Neutral);
            }
            catch (Exception ex)
            {
                FunctionalTestFactory.LogExceptionIntoDebugLogger(ex);
            }
        }

        /// <summary>
        /// Makes one GET on m_httpCli and returns the body, "" for an empty body, or "EXCEPTION"
        /// for any failure. A non-success status counts as a failure because
        /// EnsureSuccessStatusCode throws. CreateHttpClient must have run first.
        /// </summary>
        public async Task<string> UpdateEnumerationStatusAsync(Uri httpServerUri)
        {
            string strEnumDetails = "";
            try
            {
                HttpResponseMessage response = await m_httpCli.GetAsync(httpServerUri);
                response.EnsureSuccessStatusCode();
                strEnumDetails = await response.Content.ReadAsStringAsync();
            } catch(Exception ex)
            {
                // A connection failure shows up as the inner exception of the request error. Only
                // that case shows the network pop-up, and the exception is then logged as usual.
                if (ex.InnerException != null && ex.InnerException.Message.Contains("Unable to connect to the remote server"))
                {
                    FWAppObj.FWHost.ShowMessage("Check whether Test PC and Golden device are in same network. If its already in same network please dis-connect test PC and Golden device from network and connect it back", "Contoso-Type-C functional validation",
                                                System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Information, System.Windows.Forms.MessageBoxDefaultButton.Button1,
                                                System.Windows.Forms.MessageBoxOptions.DefaultDesktopOnly, true, null, true, ResponseButton.OK, PopUpMaxTimer_Sec);
                }
                FunctionalTestFactory.LogExceptionIntoDebugLogger(ex);
                return "EXCEPTION";
            }
            return strEnumDetails;
        }

        /// <summary>
        /// Runs SetPermission first, then sends a setconfiguration request with cfgRes.DeviceName
        /// and cfgRes.ConfigurationIndex in the query. The Uri that SetPermission returns is
        /// replaced by this request's address.
        /// </summary>
        public void SetConfiguration(ref SetConfigurationresults cfgRes, PDTestResult tstObj, int dTimeOutSec = 10, int iNumberOfRetry = 5)
        {
            try
            {
                Uri myUri = SetPermission(cfgRes, tstObj, dTimeOutSec, iNumberOfRetry);
                myUri = null;
                if (m_HttpServerPath != null)
                {
                    string strpath = string.Format(" {0}://{1}:{2}/", m_HttpServerPath.Scheme, m_HttpServerPath.Host, m_HttpServerPath.Port);
                    // For example, DeviceName "dev1" and ConfigurationIndex 2 give the path
                    // "setconfiguration?devid=dev1&cfg=2" on the server's scheme, host and port.
                    // The values are inserted as they stand.
                    strpath += $"setconfiguration?devid={cfgRes.DeviceName}&cfg={cfgRes.ConfigurationIndex}";
                    myUri = new Uri(strpath);
                }
                bool bTaskStatus = CreateHttpClient(myUri);

                if (bTaskStatus)
                {
                    Task<string> taskHttp;

                    int iLoopCnt = iNumberOfRetry;
                    int iLoopCntCounter = 0;
                    bool bcond = false;
                    do
                    {
                        /* Fetch data from server */
                        taskHttp = UpdateEnumerationStatusAsync(myUri);
                        int iRetryCntr = 0;
                        int iTimeOutCondtn = dTimeOutSec * 2;//2 - 500ms delay is 1 sec consider as 2
                        FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Verbose, "#Auto data enum val " + DateTime.Now.ToString() + " Set configuration", DebLogIdentifier.Neutral);
                        while (taskHttp.Status != TaskStatus.RanToCompletion && iRetryCntr <= iTimeOutCondtn)
                        {
                            m_ObjCommonConfi.WaitFor(500); // Wait for 500 ms
                            ++iRetryCntr;
                        }

                        FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Verbose, $"#Auto data enum val {DateTime.Now.ToString()} Set configuration data read completed. Task status {taskHttp.Status}", DebLogIdentifier.Neutral);
                        FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Verbose, "#Auto data enum val " + DateTime.Now.ToString() + " Set configuration data " + taskHttp.Result, DebLogIdentifier.Neutral);

                        iLoopCntCounter += 1;
                        bcond = ((taskHttp.Status != TaskStatus.RanToCompletion) && (taskHttp.Result.Contains("permission")) && (iLoopCntCounter < iLoopCnt));
                    } while (bcond);
                    if (taskHttp.Status == TaskStatus.RanToCompletion && taskHttp.Result != "")
                    {
                        // Any body containing "true" in any case passes and sets
                        // cfgRes.ConfigurationStatus, which cfgRes carries back by ref. The
                        // failure marker "EXCEPTION" contains no "true" and fails. An empty body
                        // sets no result at all.
                        if (taskHttp.Result.ToLower().Contains("true"))
                        {
                            tstObj.UpdateTestResult(TestResult.Pass);
                            cfgRes.ConfigurationStatus = true;
                        }
                        else
                        {
                            tstObj.UpdateTestResult(TestResult.Fail);
                            tstObj.UpdateTestDesc($"Set configuaration. Please re-run the test case. Follow the instructions shown in pop-up", -1, false);
                        }
                    }
                }
                else
                {
                    tstObj.UpdateTestResult(TestResult.Fail);
                    tstObj.UpdateTestDesc($"Please verify all required inputs fields are satisfied when functional test setup popup is displayed", -1, false);
                }
            } catch(Exception ex)
            {
                FunctionalTestFactory.LogExceptionIntoDebugLogger(ex);
            }
            // Runs after the try and after the catch, so the client is disposed on both paths.
            CloseHttpClient();
        }
    }
}
