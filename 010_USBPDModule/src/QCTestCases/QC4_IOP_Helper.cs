/*
 * Supplies the measurement and grading helpers for a QC4 interoperability run on a USB PD tester.
 * It builds voltage and current tolerance windows, finds electronic-load command packets in the
 * captured assertion message list, averages real-time VBUS samples around those packets, and
 * writes Pass, Fail or Warning with a description into PDTestResult objects. Each instance wraps
 * one PD_TesterCommCfg, whose stream service supplies the assertion and CC-line message lists that
 * every lookup reads. The VBUS checks follow the same order: wait for VBUS to settle, call
 * GetEloadPacket_WorkAround from a start index, then compare averaged readings against the limit
 * methods' windows. Other members run the bring-up test case, close a capture, build up-and-down
 * voltage sweeps, grade temperature readings and cycle plug-in/plug-out sequences.
 */
using AppFrameWork;
using SelvaDex;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Reflection;
using TestCaseHelper;

namespace USB_PDModule.QCTestCases
{
    public class QC4_IOP_Helper
    {
        /// <summary>
        /// Start index in the assertion message list for GetNumberOfGrpCmd's scan. Messages before
        /// this index are skipped.
        /// </summary>
        public int GrupCmd = 0;
        /// <summary>
        /// Static, so every instance of the class shares this one list.
        /// </summary>
        public static List<PsTestSelection> SrcPDOList = new List<PsTestSelection>();

        /// <summary>
        /// Static cable type read by Random_PlugIn_PlugOut_Process to choose between the two-Rp and
        /// one-Rp CC configurations on odd iterations.
        /// </summary>
        public static TestCable m_TestCabType_P1 = TestCable.Passive_USBC_to_USBC;
        public static double m_EnConstMode = 15;

        /// <summary>
        /// Tester connection passed to the constructor. Its m_StrmSrv message lists and
        /// WaitFor/Stop_Service calls are used by nearly every method, so it must be non-null
        /// before any check runs.
        /// </summary>
        PD_TesterCommCfg m_TstrComm = null;
        /// <summary>
        /// Source PDP read from the VIF model in the constructor. It stays 0 when that element is
        /// missing.
        /// </summary>
        public double m_SrcPDP = 0;

        // use this class to perform rev3 observation and qc3observations
        Rev3Helper objHelper = null;

        // A constant value to adjust load
        public static double QC4_IOP_LOAD_CURRENT_OFFSET = 0.9;

        #region Constructor and GetSourcePDP
        /// <summary>
        /// Stores the tester connection, then reads the port's PDP element from the VIF component
        /// model. Both m_SrcPDP and objHelper are set only when that element exists. Without it,
        /// the PDP stays 0 and objHelper stays null, and Random_PlugIn_PlugOut_Process would then
        /// fail on its objHelper call.
        /// </summary>
        public QC4_IOP_Helper(PD_TesterCommCfg ObjComm)
        {
            m_TstrComm = ObjComm;

            // Looks up the static PortA_Source_MixMatch_PDP element. A null result skips the rest
            // of the constructor.
            VIFElementClass ObjElement = ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS(false).GetStaticPortElement(USB_PD_Module_C2_Enums.PortA_Source_MixMatch_PDP);
            if (ObjElement != null)
            {
                m_SrcPDP = ObjElement.SpecVal;
                // Scales SpecVal down by 1000; for example, a SpecVal of 45000 becomes 45.
                m_SrcPDP /= 1000;

                // Created inside the null check, so its existence depends on the PDP element being
                // present.
                objHelper = new Rev3Helper();
            }
        }
        #endregion

        #region Vbus Check

        /// <summary>
        /// Get QC4 IOP Vbus Voltage Limit:
        /// if dVolt is less than or equal to 0 then dVoltage limit machinted to 0
        /// if dVolt is equal to 5 then dVoltage limit machinted to 4.75 to 5.5
        /// otherwise dVoltage limit machinted to 5 % below and above dVolt
        /// </summary>
        /// <param name="dVolt"></param>
        /// <param name="dVoltLimitMin"></param>
        /// <param name="dVoltLimitMax"></param>
        public void GetVbusVoltageLimit_QC4_IOP_PPS(double dVolt, out double dVoltLimitMin, out double dVoltLimitMax)
        {
            double PER_VOL_OFFSET = 0.05;

            // Zero or negative requests give a 0–0 window. Exactly 5 V gets the fixed asymmetric
            // window of 4.75–5.5 V. Any other voltage gets ±5 %: for example, 9 V gives 8.55–9.45
            // V and 20 V gives 19–21 V.
            if (dVolt <= 0)
            {
                dVoltLimitMin = 0.0;
                dVoltLimitMax = 0.0;
            }
            else if (dVolt == 5)
            {
                dVoltLimitMin = 4.75;
                dVoltLimitMax = 5.5;
            }
            else
            {
                // The exact comparison with 5 means a value like 5.0000001 falls through to the
                // percentage branch and gets 4.75–5.25 V.
                dVoltLimitMin = dVolt * (1 - PER_VOL_OFFSET);
                dVoltLimitMax = dVolt * (1 + PER_VOL_OFFSET);
            }
        }

        /// <summary>
        /// Same shape as the PPS window, but the upper bound uses the 10 % offset. For example, 9 V
        /// gives 8.55–9.9 V and 20 V gives 19–22 V. The 0 and 5 V cases match the PPS method.
        /// </summary>
        public void GetVbusVoltageLimit_QC4_IOP_Fixed(double dVolt, out double dVoltLimitMin, out double dVoltLimitMax)
        {
            double PER_VOL_OFFSET = 0.05;
            double LOWER_PER_VOL_OFFSET = 0.1;

            if (dVolt <= 0)
            {
                dVoltLimitMin = 0.0;
                dVoltLimitMax = 0.0;
            }
            else if (dVolt == 5)
            {
                dVoltLimitMin = 4.75;
                dVoltLimitMax = 5.5;
            }
            else
            {
                dVoltLimitMin = dVolt * (1 - PER_VOL_OFFSET);
                dVoltLimitMax = dVolt * (1 + LOWER_PER_VOL_OFFSET);
            }

        }
        #endregion

        #region Eload Helpers
        /// <summary>
        /// Scans the assertion messages from GrupCmd up to AssertionCount − 1 and returns the index
        /// of the last eload controller command found. It returns 0 when none is found. For
        /// example, with GrupCmd 2, AssertionCount 10 and eload commands at 4 and 7, it returns 7.
        /// </summary>
        public int GetNumberOfGrpCmd(int AssertionCount)
        {
            int iPacketCnt = AssertionCount;
            int returnCnt = 0;

            // AssertionCount must not exceed the assertion list's count, or the indexer goes out
            // of range.
            for (int i = GrupCmd; i < iPacketCnt; i++)
            {
                if (m_TstrComm.m_StrmSrv.GetAssertionMsgs[i].msgType == MsgType.ELOAD_CONTROLLER_CMD_MESSAGE)
                {
                    // Overwritten on every match, so the latest matching index wins.
                    returnCnt = i;
                }
            }

            return returnCnt;
        }

        public double GetMaxSupporedCurrent_FromSourcePDP(double maxAdvCurrent, double maxAdvVolatge = 0, double srcPDP = 0, bool isPowerLimitFlagSet = false, double dConstPower = -1)
        {
            double returnVal = maxAdvCurrent;

            // The constant-power branch divides by maxAdvVolatge, so callers passing dConstPower
            // must also pass a non-zero voltage.
            if (dConstPower > 0)
            {
                returnVal = dConstPower / maxAdvVolatge;
            }
            else
            {
                if (isPowerLimitFlagSet == true)
                {
                    // For example, 20 V × 3 A = 60 exceeds a PDP of 45, so the current becomes 45
                    // / 20 = 2.25.
                    if (maxAdvVolatge * maxAdvCurrent > srcPDP)
                        returnVal = srcPDP / maxAdvVolatge;
                }
            }

            // The margin choice uses the advertised current, not the capped one. At 3 A or less,
            // 0.15 A is subtracted (2.25 becomes 2.1). Above 3 A, 5 % is removed (5 A becomes
            // 4.75).
            if (maxAdvCurrent <= 3)
                returnVal -= 0.15;
            else
                returnVal -= returnVal * 0.05;

            return returnVal;
        }

        /// <summary>
        /// Grades whether VBUS sags under load as expected. It waits 3 s, finds the eload packet
        /// from iMsgCnt onward, and averages VBUS just before and just after the packet start, plus
        /// the current 0.3 s after. Pass needs all three of these: the voltage dropped, the current
        /// is inside ±0.2 A of the request, and the post-load voltage is inside the fixed or PPS
        /// window. Any exception becomes a Warning.
        /// </summary>
        public void CableCompensationCheck(int eload_ind, double reqCurretnt, double reqVoltage, PDTestResult testApdoStep, bool isFixedSupply, int iMsgCnt)
        {
            try
            {
                double curLmtMin = 0d;
                double curLmtMax = 0d;
                double voltMin = 0;
                double voltMax = 0;
                PDMessage ObjELMsg = null;

                // wait to read vbus value to reach steady state
                m_TstrComm.WaitFor(3000);

                //Provision to capture Eload from commands which are on time when expecting
                ObjELMsg = GetEloadPacket_WorkAround(eload_ind, reqCurretnt, iMsgCnt);

                if (ObjELMsg != null)
                {
                    // The before and after voltages are taken 0.1 s on either side of the eload
                    // packet's start time, so the pair brackets the moment the load was applied.
                    double measuredVbuReqBefore = FWAppObj.FWHost.RTDataManager.GetAverageValue(RTDataType.RTDataType_VBUS_Value, ObjELMsg.dStartTime - 0.1, 0.1, true);
                    double measuredVbuReqAfter = FWAppObj.FWHost.RTDataManager.GetAverageValue(RTDataType.RTDataType_VBUS_Value, ObjELMsg.dStartTime + 0.1, 0.1, true);
                    // Current is sampled later, at +0.3 s with a 0.01 window argument, to read it
                    // after the load step rather than on its edge.
                    double VbusCrnt = FWAppObj.FWHost.RTDataManager.GetAverageValue(RTDataType.RTDataType_VBUS_Current, ObjELMsg.dStartTime + 0.3, 0.01, true);

                    // A request of 0 A yields a 0–0 window. The strict comparisons below can then
                    // never pass, so the result is a Warning.
                    GetVbusCurrentLimit_QC4_IOP(reqCurretnt, out curLmtMin, out curLmtMax);

                    // isFixedSupply picks the window with the wider upper bound; PPS requests use
                    // ±5 %.
                    if (isFixedSupply)
                        GetVbusVoltageLimit_QC4_IOP_Fixed(reqVoltage, out voltMin, out voltMax);
                    else
                        GetVbusVoltageLimit_QC4_IOP_PPS(reqVoltage, out voltMin, out voltMax);

                    FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Debug, "measuredVbuReqBefore : " + measuredVbuReqBefore + " measuredVbuReqAfter : " + measuredVbuReqAfter + " maxCurrent : " + curLmtMax + " minCurrent :  VbusCrnt : " + VbusCrnt + " EloadPkt Start Timing : " + ObjELMsg.dStartTime);
                    // A voltage that rises or stays equal after the load takes the outer else.
                    // There the step fails with the cable compensation description.
                    if (measuredVbuReqAfter < measuredVbuReqBefore)
                    {
                        // A current outside the window makes the step a Warning instead of a Fail,
                        // asking for a re-run, because the load itself was not as requested.
                        if (VbusCrnt > curLmtMin && VbusCrnt < curLmtMax)
                        {
                            if (measuredVbuReqAfter >= voltMin && measuredVbuReqAfter <= voltMax)
                            {
                                testApdoStep.UpdateTestResult(TestResult.Pass);

                                testApdoStep.UpdateTestDesc("Requested Voltage: " + reqVoltage + "V, Load Current: " + Math.Round(reqCurretnt, 3) + " A ; " +
                                                            "Observed Voltage: " + measuredVbuReqAfter.ToString("#0.###V") + " ; Limit: " + voltMin.ToString("#0.###") + "V ~ " + voltMax.ToString("#0.###V"));
                            }
                            else
                            {
                                testApdoStep.UpdateTestResult(TestResult.Fail);

                                testApdoStep.UpdateTestDesc("Fail: Requested Voltage: " + reqVoltage + "V, Load Current: " + Math.Round(reqCurretnt, 3) + " A ; " +
                                                            "Observed Voltage: " + measuredVbuReqAfter.ToString("#0.###V") + " Observerd Current [" + Math.Round(VbusCrnt, 3) + " A] ; Limit: " + voltMin.ToString("#0.###") + "V ~ " + voltMax.ToString("#0.###V"));
                            }
                        }
                        else
                        {
                            testApdoStep.UpdateTestResult(TestResult.Warning);
                            testApdoStep.UpdateTestDesc("Invalid load current " + VbusCrnt + "A, please re-run the test");
                            FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Debug, "Invalid load current " + VbusCrnt + "A, please re-run the test,Limit :" + curLmtMin + "-" + curLmtMax);
                        }
                    }
                    else
                    {
                        // Records the measured values first, then appends the cable compensation
                        // line, so both descriptions end up on the step.
                        testApdoStep.UpdateTestResult(TestResult.Fail);

                        testApdoStep.UpdateTestDesc("Requested Voltage: " + reqVoltage + "V, Load Current: " + Math.Round(reqCurretnt, 3) + " A ; " +
                                                            "Observed Voltage: " + measuredVbuReqAfter.ToString("#0.###V") + " Observerd Current [" + Math.Round(VbusCrnt, 3) + " A] ; Limit: " + voltMin.ToString("#0.###") + "V ~ " + voltMax.ToString("#0.###V"));

                        testApdoStep.UpdateTestDesc("[FAIL] :: DUT Enable Cable Compensation");
                    }
                }
                else
                {
                    // Reached when no eload packet matched from iMsgCnt onward.
                    testApdoStep.UpdateTestResult(TestResult.Warning);
                    testApdoStep.UpdateTestDesc("Unknown error occurred. Verify the test capture and confirm the failure");
                }
            }

            catch (Exception)
            {
                // Any exception, including one from the measurement calls, is reported as a
                // Warning rather than a Fail.
                testApdoStep.UpdateTestResult(TestResult.Warning);
                testApdoStep.UpdateTestDesc("Unknown error occurred. Verify the test capture and confirm the failure");
            }
        }

        /// <summary>
        /// Checks VBUS around a load attack or release in three stages, each writing its own result
        /// and description. First, 0.3 s before the eload packet, against the PPS window. Next,
        /// around the packet start, against that window widened by 0.5 V on each side. Last, 0.3 s
        /// after, against the normal window again. Packet lookup failure or an exception gives a
        /// Warning.
        /// </summary>
        public void Voltage_Attack_Release_Test(int eload_ind, double reqCurretnt, double reqVoltage, PDTestResult PDOtest, QC4_IOPAttackRelease enumAttrel, int iEloadMsgCnt, bool isE_loadDataMissMatch = false)
        {
            try
            {
                double voltMin = 0;
                double voltMax = 0;
                PDMessage ObjELMsg = null;

                // wait to read vbus value to reach steady state
                m_TstrComm.WaitFor(3000);
                // Passes the mismatch flag through, so a zero-load release can still match a
                // packet whose configured load differs from the request.
                ObjELMsg = GetEloadPacket_WorkAround(eload_ind, reqCurretnt, iEloadMsgCnt, isE_loadDataMissMatch);

                if (ObjELMsg != null)
                {
                    // Pre-step reading taken 0.3 s before the packet start. For example, a 9 V
                    // request gives a 8.55–9.45 V window.
                    double observedB4AR = FWAppObj.FWHost.RTDataManager.GetAverageValue(
                                                 RTDataType.RTDataType_VBUS_Value,
                                                ObjELMsg.dStartTime - 0.3,
                                                0.1);

                    GetVbusVoltageLimit_QC4_IOP_PPS(reqVoltage, out voltMin, out voltMax);
                    string strDesc = "";

                    // MapPacketDetails is called with the packet start time before each of the
                    // first two gradings.
                    PDOtest.MapPacketDetails(ObjELMsg.dStartTime, PDOtest);

                    if (observedB4AR >= voltMin && observedB4AR <= voltMax)
                    {
                        PDOtest.UpdateTestResult(TestResult.Pass);
                    }
                    else
                    {
                        strDesc = "Fail: ";
                        PDOtest.UpdateTestResult(TestResult.Fail);
                    }

                    PDOtest.UpdateTestDesc(strDesc + "Measured Voltage before Load " + enumAttrel + ": " + observedB4AR.ToString("#0.###V") +
                                                   " ; vSrcNew Limit: " + voltMin.ToString("#0.###") + "V ~ " + voltMax.ToString("#0.###V") + " ; Time : " + (ObjELMsg.dStartTime - 0.3));



                    double currentStartVolt = FWAppObj.FWHost.RTDataManager.GetAverageValue(
                                                    RTDataType.RTDataType_VBUS_Value,
                                                    ObjELMsg.dStartTime - 0.02,
                                                    0.1);

                    double currentEndVolt = FWAppObj.FWHost.RTDataManager.GetAverageValue(
                                                 RTDataType.RTDataType_VBUS_Value,
                                                 ObjELMsg.dStartTime + 0.02,
                                                 0.1);

                    // The during-step value is the mean of two averages starting 0.02 s before and
                    // 0.02 s after the packet. It is graded as one number, while the description
                    // reports both readings.
                    double observedDaringAR = (currentStartVolt + currentEndVolt) / 2;
                    // Widens the window by 0.5 V per side for the transient. For example,
                    // 8.55–9.45 V becomes 8.05–9.95 V.
                    voltMin = voltMin - 0.5;
                    voltMax = voltMax + 0.5;

                    strDesc = "";

                    //Validate the data
                    PDOtest.MapPacketDetails(ObjELMsg.dStartTime, PDOtest);

                    if (observedDaringAR >= voltMin && observedDaringAR <= voltMax)
                    {
                        PDOtest.UpdateTestResult(TestResult.Pass);
                    }
                    else
                    {
                        strDesc = "Fail: ";
                        PDOtest.UpdateTestResult(TestResult.Fail);
                    }

                    PDOtest.UpdateTestDesc(strDesc + "Measured Voltage during Load " + enumAttrel + ": Vmin: " + currentStartVolt.ToString("#0.###V")
                                        + ", Vmax: " + currentEndVolt.ToString("#0.###V") + " ; vSrcValid Limit: " + voltMin.ToString("#0.###")
                                        + "V ~ " + voltMax.ToString("#0.###V") + " ; Time : " + ObjELMsg.dStartTime);

                    double observedAftAR = FWAppObj.FWHost.RTDataManager.GetAverageValue(
                                                 RTDataType.RTDataType_VBUS_Value,
                                                ObjELMsg.dStartTime + 0.3,
                                                0.1);

                    // Recomputes the window because the widened values overwrote voltMin and
                    // voltMax. Without this, the post-step check would use the relaxed limits.
                    GetVbusVoltageLimit_QC4_IOP_PPS(reqVoltage, out voltMin, out voltMax);

                    strDesc = "";
                    //Validate the data
                    if (observedAftAR >= voltMin && observedAftAR <= voltMax)
                    {
                        PDOtest.UpdateTestResult(TestResult.Pass);
                    }
                    else
                    {
                        strDesc = "Fail: ";
                        PDOtest.UpdateTestResult(TestResult.Fail);
                    }

                    PDOtest.UpdateTestDesc(strDesc + "Measured Voltage after Load " + enumAttrel + ": " + observedAftAR.ToString("#0.###V") +
                                                   " ; vSrcNew Limit: " + voltMin.ToString("#0.###") + "V ~ " + voltMax.ToString("#0.###V") + " ; Time : " + (ObjELMsg.dStartTime + 0.3));

                }
                else
                {
                    // No eload packet matched. The description includes the requested current and
                    // voltage for tracing.
                    PDOtest.UpdateTestResult(TestResult.Warning);
                    PDOtest.UpdateTestDesc(string.Format("Check the ELoad packet, Requested Current {0} and Request Voltage {1}", reqCurretnt, reqVoltage));
                }
            }

            catch (Exception)
            {
                PDOtest.UpdateTestResult(TestResult.Warning);
                PDOtest.UpdateTestDesc("Unknown error occurred. Verify the test capture and confirm the failure");
            }
        }

        /// <summary>
        /// Searches the whole assertion list from index 0 for an eload controller command whose
        /// MsgInd equals eloadPktIndex and whose configured load falls within the limits
        /// ModuleHelper.GetValueLimits returns for setLoadValue with 5. It returns the first such
        /// packet. Otherwise it logs the missing index and returns null.
        /// </summary>
        public PDMessage GetEloadPacket(int eloadPktIndex, double setLoadValue)
        {
            PDMessage ObjELoadMessage = null;
            try
            {
                for (int i = 0; i < m_TstrComm.m_StrmSrv.GetAssertionMsgs.Count; i++)
                {
                    ObjELoadMessage = m_TstrComm.m_StrmSrv.GetAssertionMsgs[i];

                    // Both conditions must hold: the message type and the packet index.
                    if (ObjELoadMessage.msgType == MsgType.ELOAD_CONTROLLER_CMD_MESSAGE
                        && ObjELoadMessage.MsgInd == eloadPktIndex)
                    {
                        //Validate even the load values are within the tolerant values
                        double curLmtMin = 0; double curLmtMax = 0;
                        ModuleHelper.GetValueLimits(setLoadValue, 5, out curLmtMin, out curLmtMax);
                        if (ObjELoadMessage.EloadConfiguredLoad >= curLmtMin && ObjELoadMessage.EloadConfiguredLoad <= curLmtMax)
                        {
                            return ObjELoadMessage;
                        }
                    }
                    // Cleared after each non-matching message, so a null return is never confused
                    // with the last message inspected.
                    ObjELoadMessage = null;
                }
            }
            catch (Exception ex)
            {
                // An exception ends the scan; the method then logs the missing index and returns
                // null.
                FWAppObj.FWHost.WriteToDebugLogger(
                       DebugModeType.Debug,
                       "QC4_0_Factory-> GetEloadPacket()"+ex);
            }
            FWAppObj.FWHost.WriteToDebugLogger(
                   DebugModeType.Debug,
                          "QC4_0_Factory-> Missing Eload Index :" +
                          eloadPktIndex.ToString()
                          + " Load :" + setLoadValue.ToString() + " Time :" + DateTime.Now.ToString());

            return null;
        }

        /// <summary>
        /// Like GetEloadPacket, but the scan starts at iMsgStInd. A message qualifies if it is an
        /// eload controller command or if its MsgInd equals eloadPktIndex. The first qualifying
        /// message whose configured load fits the 5 tolerance window is returned. When the
        /// requested load is 0 and isE_loadDataMissMatch is set, the load check is replaced by the
        /// 90 %–110 % test below.
        /// </summary>
        public PDMessage GetEloadPacket_WorkAround(int eloadPktIndex, double setLoadValue, int iMsgStInd, bool isE_loadDataMissMatch = false)
        {
            PDMessage ObjELoadMessage = null;
            try
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Verbose, $"{MethodBase.GetCurrentMethod().Name} - Total Msg {m_TstrComm.m_StrmSrv.TotalPDMessages_PortA.Count}");
                // iMsgStInd lets callers skip packets from earlier steps, so an older eload
                // command with a similar load is not picked up.
                for (int i = iMsgStInd; i < m_TstrComm.m_StrmSrv.GetAssertionMsgs.Count; i++)
                {
                    ObjELoadMessage = m_TstrComm.m_StrmSrv.GetAssertionMsgs[i];

                    // Because either condition qualifies a message, the MsgInd test matters only
                    // for messages of other types.
                    if (ObjELoadMessage.msgType == MsgType.ELOAD_CONTROLLER_CMD_MESSAGE
                        || ObjELoadMessage.MsgInd == eloadPktIndex)
                    {
                        //Validate even the load values are within the tolerant values
                        double curLmtMin = 0; double curLmtMax = 0;
                        ModuleHelper.GetValueLimits(setLoadValue, 5, out curLmtMin, out curLmtMax);

                        if (ObjELoadMessage.EloadConfiguredLoad >= curLmtMin && ObjELoadMessage.EloadConfiguredLoad <= curLmtMax)
                        {
                            return ObjELoadMessage;
                        }
                        else
                        {
                            if (setLoadValue == 0 & isE_loadDataMissMatch)
                            {
                                // The 90 %–110 % bounds are taken from the packet's own configured
                                // load. The range test therefore accepts any non-negative
                                // configured load, so for a zero request with the flag set, the
                                // first qualifying packet is returned.
                                double load_90Ptct_Min = ObjELoadMessage.EloadConfiguredLoad * 0.9, load_90Ptct_Max = ObjELoadMessage.EloadConfiguredLoad * 1.1;
                                if (ObjELoadMessage.EloadConfiguredLoad >= load_90Ptct_Min && ObjELoadMessage.EloadConfiguredLoad <= load_90Ptct_Max)
                                {
                                    return ObjELoadMessage;
                                }
                            }
                        }
                    }
                    ObjELoadMessage = null;
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(
                       DebugModeType.Debug,
                       "QC4_0_Factory-> GetEloadPacket()" + ex);
            }
            FWAppObj.FWHost.WriteToDebugLogger(
                   DebugModeType.Debug,
                          "QC4_0_Factory-> Missing Eload Index :" +
                          eloadPktIndex.ToString()
                          + " Load :" + setLoadValue.ToString() + " Time :" + DateTime.Now.ToString());

            return null;
        }
        /// <summary>
        /// Clears the caller's list, then fills it with a rising sweep from 5 V to voltage in
        /// incVoltage millivolt steps. It appends voltage itself if the steps miss it, then mirrors
        /// the sweep back down. For example, voltage 5.5 with 200 mV gives 5, 5.2, 5.4, 5.5, 5.4,
        /// 5.2, 5.
        /// </summary>
        public void VoltageList(double voltage, ref List<double> IorVlst, double incVoltage = 200)
        {
            IorVlst.Clear();
            try
            {
                double LowestVoltage = 5;
                double MinVoltage = LowestVoltage;
                // Start from the minimum, going up to the maximum, incrementing by incVoltage (mV) each time, rounded to 2 decimals
                for (double v = MinVoltage; v <= voltage; v = Math.Round(v, 2))
                {
                    IorVlst.Add(v);
                    // The loop's update rounds v to 2 decimals after each increment. This keeps
                    // repeated additions of 0.2 from drifting, so the list values and the final
                    // equality test against voltage compare cleanly.
                    v += incVoltage/1000;
                }

                // Ensure that the MaxVoltage is added if it's not already in the list
                if (IorVlst.Last() != voltage)
                {
                    // Ensures the peak is exactly the requested voltage even when it is not on the
                    // step grid.
                    IorVlst.Add(voltage);
                }

                // Starts at Count − 2 so the peak appears only once and the descent mirrors the
                // ascent back to 5 V.
                for (int i = IorVlst.Count - 2; i >= 0; --i)
                {
                    IorVlst.Add(IorVlst[i]);
                }

            }
            catch (Exception ex)
            {
                // For a voltage below 5 V nothing is added, Last() throws on the empty list, and
                // the list is left empty.
                ex.ToString();
            }
        }

        /// <summary>
        /// Grades one sweep step by comparing the present VBUS reading with the previous one. If
        /// the set voltage rose, the reading must rise. If it fell, the reading must fall. A
        /// negative previous reading or an unchanged set voltage records nothing. For example, set
        /// 5.0→5.2 V with readings 5.02→5.21 V gives +0.19 V and a Pass.
        /// </summary>
        public void MonotonictyCheck(double voltage, double dPresVoltRead, double dPrevVoltRead, double dPresVoltSet, double dPrevVoltSet, PDTestResult testApdoStep)
        {
            // A negative previous reading skips the whole check.
            if (dPrevVoltRead >= 0)
            {
                double PresPrevVolt_Diff = dPresVoltRead - dPrevVoltRead;
                string descr = " >0V";

                // Equal set voltages (such as the peak meeting the start of the descent in
                // VoltageList) carry no direction, so no result or description is written.
                if (dPresVoltSet == dPrevVoltSet)
                {
                    // We are dividing the Vbus tests into 9 submodules, as there are instances where there is no change in the PPS voltage for two consecutive tests.
                }
                else
                {

                    if (dPresVoltSet > dPrevVoltSet)
                    {
                        if (PresPrevVolt_Diff > 0)
                            testApdoStep.UpdateTestResult(TestResult.Pass);
                        else
                            testApdoStep.UpdateTestResult(TestResult.Fail);
                    }
                    else if (dPresVoltSet < dPrevVoltSet)
                    {
                        // The description's limit text switches to "<0V" only for a falling set
                        // voltage.
                        descr = " <0V";
                        if (PresPrevVolt_Diff < 0)
                        {
                            testApdoStep.UpdateTestResult(TestResult.Pass);
                        }
                        else
                        {
                            testApdoStep.UpdateTestResult(TestResult.Fail);
                        }
                    }

                    // Written for both directions once the set voltages differ. The difference is
                    // rounded to 3 decimals in the text.
                    testApdoStep.UpdateTestDesc("Monotonicity Check - Voltage difference from previous request: " + PresPrevVolt_Diff.ToString("#0.###") + "V " +
                "Previous Voltage: " + dPrevVoltRead.ToString("#0.###V") + " Present Voltage: " + dPresVoltRead.ToString("#0.###V") + "; Limit " + descr);

                }

            }
        }
        #endregion Eload Helpers

        #region Overridable Methods

        #region Vbus 10%, 30% ,50% 70%, 90% and 100% LOAD ON
        /// <summary>
        /// Returns a ±0.2 A window around the requested current, or 0–0 for zero or negative
        /// requests. For example, 1.5 A gives 1.3–1.7 A. The 2.98–3.02 defaults are always
        /// overwritten by one of the two branches.
        /// </summary>
        public void GetVbusCurrentLimit_QC4_IOP(double dCurr, out double dCurrLimitMin, out double dCurrLimitMax)
        {
            double ADD_OFFSET = 0.2;
            dCurrLimitMin = 2.98;
            dCurrLimitMax = 3.02;

            if (dCurr <= 0)
            {
                dCurrLimitMin = 0.0;
                dCurrLimitMax = 0.0;
            }
            else
            {
                dCurrLimitMin = dCurr - ADD_OFFSET;
                dCurrLimitMax = dCurr + ADD_OFFSET;
            }
        }



        /// <summary>
        /// Grades case and connector temperatures with load. For each, the 90 % load average must
        /// not be below the no-load average. Then the 30 % load maximum must not exceed the 90 %
        /// load maximum by more than 3. Each of the four comparisons writes its own result and
        /// description. The minimum parameters are not read.
        /// </summary>
        public void ValidateVDM_TempWithLoad(PDTestResult ChargerCase_Test, PDTestResult ChargerConnector_Test, double AVGCharger_Case_Temp_WithOut = 0,
            double AVGCharger_Case_Temp_90Perct = 0, double AVGCharger_Case_Temp_30Perct = 0,
            double AVGCharger_Connector_Temp_WithOut = 0, double AVGCharger_Connector_Temp_90Perct = 0, double AVGCharger_Connector_Temp_30Perct = 0,
            double chargerCase90_MAX = 0, double ChargerCase_90Per_Min = 0, double chargerConnector90_MAX = 0, double ChargerConnector_90Per_Min = 0,
            double chargerCase30_MAX = 0, double ChargerCase_30Per_Min = 0, double chargerConnector30_MAX = 0, double ChargerConnector_30Per_Min = 0)
        {
            // Allowed rise, in the temperatures' own units, of the 30 % maximum over the 90 %
            // maximum.
            int i = 3;
            // Passes when the loaded average is equal to or above the no-load average, e.g. 30
            // without load and 38 at 90 %.
            if (AVGCharger_Case_Temp_WithOut <= AVGCharger_Case_Temp_90Perct)
            {
                ChargerCase_Test.UpdateTestResult(TestResult.Pass);
                ChargerCase_Test.UpdateTestDesc("Charger Case Temp after the applying load of 90 %");
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Debug, "Charger Case Temp after the applying load of 90 % from Without :: AVGCharger_Case_Temp_90Perct :: " + AVGCharger_Case_Temp_90Perct + " AVGCharger_Case_Temp_WithOut ::" + AVGCharger_Case_Temp_WithOut);
            }
            else if (AVGCharger_Case_Temp_WithOut > AVGCharger_Case_Temp_90Perct)
            {
                ChargerCase_Test.UpdateTestResult(TestResult.Fail);
                ChargerCase_Test.UpdateTestDesc("Charger Case Temp after the applying load of 90 %");
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Debug, "Charger Case Temp after the applying load of 90 % from Without :: AVGCharger_Case_Temp_90Perct :: " + AVGCharger_Case_Temp_90Perct + " AVGCharger_Case_Temp_WithOut ::" + AVGCharger_Case_Temp_WithOut);
            }


            // For example, a 90 % maximum of 40 allows a 30 % maximum up to 43; 44 fails.
            if (chargerCase30_MAX <= chargerCase90_MAX + i)
            {
                ChargerCase_Test.UpdateTestResult(TestResult.Pass);
                ChargerCase_Test.UpdateTestDesc("Charger Case Temp after the applying load of 30 %");
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Debug, "Charger Case Temp after the applying load of 90 % to 30 % :: chargerCase90_MAX :: " + chargerCase90_MAX + " chargerCase30_MAX ::" + chargerCase30_MAX);
            }
            else if (chargerCase30_MAX > chargerCase90_MAX)
            {
                ChargerCase_Test.UpdateTestResult(TestResult.Fail);
                ChargerCase_Test.UpdateTestDesc("Charger Case Temp after the applying load of 30 %");
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Debug, "Charger Case Temp after the applying load of 30 % :: chargerCase90_MAX:: " + chargerCase90_MAX + " chargerCase30_MAX ::" + chargerCase30_MAX);
            }
            else
            {
                // Reached only when both comparisons above are false, as happens when a value is
                // NaN.
                ChargerCase_Test.UpdateTestResult(TestResult.Fail);
                ChargerCase_Test.UpdateTestDesc("Charger Case Temp after the applying load of 30 %");
            }



            // Same no-load versus 90 % comparison as the case check, applied to the connector
            // readings.
            if (AVGCharger_Connector_Temp_WithOut <= AVGCharger_Connector_Temp_90Perct)
            {
                ChargerConnector_Test.UpdateTestResult(TestResult.Pass);
                ChargerConnector_Test.UpdateTestDesc("Charger Connector Temp after the applying load of 90 %");
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Debug, "Charger Connector Temp after the applying load of 90 % from WithOut :: AVGCharger_Connector_Temp_90Perct:: " + AVGCharger_Connector_Temp_90Perct + " AVGCharger_Connector_Temp_WithOut ::" + AVGCharger_Connector_Temp_WithOut);
            }

            else if (AVGCharger_Connector_Temp_WithOut > AVGCharger_Connector_Temp_90Perct)
            {
                ChargerConnector_Test.UpdateTestResult(TestResult.Fail);
                ChargerConnector_Test.UpdateTestDesc("Charger Connector Temp after the applying load of 90 %");
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Debug, "Charger Connector Temp after the applying load of 90 % from WithOut :: AVGCharger_Connector_Temp_90Perct:: " + AVGCharger_Connector_Temp_90Perct + " AVGCharger_Connector_Temp_WithOut ::" + AVGCharger_Connector_Temp_WithOut);
            }


            // Same 3-degree margin rule as the case check, applied to the connector maxima.
            if (chargerConnector30_MAX <= chargerConnector90_MAX + i)
            {
                ChargerConnector_Test.UpdateTestResult(TestResult.Pass);
                ChargerConnector_Test.UpdateTestDesc("Charger Connector Temp after the applying load of 30 %");
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Debug, "Charger Connector Temp after the applying load of 90 % to 30% :: chargerConnector30_MAX:: " + chargerConnector30_MAX + " chargerConnector90_MAX ::" + chargerConnector90_MAX);
            }
            else if (chargerConnector30_MAX > chargerConnector90_MAX)
            {
                ChargerConnector_Test.UpdateTestResult(TestResult.Fail);
                ChargerConnector_Test.UpdateTestDesc("Charger Connector Temp after the applying load of 30 %");
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Debug, "Charger Connector Temp after the applying load of 90 % to 30% :: chargerConnector30_MAX:: " + chargerConnector30_MAX + " chargerConnector90_MAX ::" + chargerConnector90_MAX);

            }
            else
            {
                ChargerConnector_Test.UpdateTestResult(TestResult.Fail);
                ChargerConnector_Test.UpdateTestDesc("Charger Connector Temp after the applying load of 30 %");
            }

        }

        /// <summary>
        /// Fails when max - min exceeds 3, or when the average is more than 5 above the chamber
        /// temperature read from the property bag. An unparsable property value is treated as 0.
        /// The same PDTestResult is returned.
        /// </summary>
        public PDTestResult ValidateVDM_TempWithOutLoad(double min, double max, double avg, PDTestResult WithoutLoad, bool ChargerCase = true)
        {
            string chargerEnv_contxt = null;
            chargerEnv_contxt = FWAppObj.FWHost.PropertyBag.GetValue(AppFrameWork.PropertyItem.PID_QC3_0_Chmb_Temp.DeclaredName());
            double result = 0;
            // A missing or unparsable chamber temperature leaves result at 0, so Validation_2
            // becomes the raw average.
            double.TryParse(chargerEnv_contxt, out result);
            double Validation_1 = max - min;
            double Validation_2 = avg - result;
            string Condition = null;

            if (ChargerCase)
            {
                Condition = "Charger_Case_Temp";
            }
            else if (!ChargerCase)
            {
                Condition = "Charger_Connector_Temp ";
            }

            // The spread check runs first, so a reading failing both is logged only as
            // Validation_1. For example, min 30, max 32, avg 31 and chamber 25 gives a spread of 2
            // (within limit) but a rise of 6, so the step fails on Validation_2.
            if (Validation_1 > 3.0)
            {
                WithoutLoad.UpdateTestResult(TestResult.Fail);
                WithoutLoad.UpdateTestDesc("Without Load :: " + Condition + " Validation");
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Debug, "Validation_1 :: Min: " + min + " MAX: " + max + " AVG: " + avg + " Validation_1_Value: " + Validation_1);

            }
            else if (Validation_2 > 5.0)
            {
                WithoutLoad.UpdateTestResult(TestResult.Fail);
                WithoutLoad.UpdateTestDesc("Without Load :: " + Condition + " Validation ");
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Debug, "Validation_2 :: Min: " + min + " MAX: " + max + " AVG: " + avg + " Validation_2_Value: " + Validation_2);
            }
            else
            {
                WithoutLoad.UpdateTestResult(TestResult.Pass);
                WithoutLoad.UpdateTestDesc("Without Load :: " + Condition + " Validation ");
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Debug, "Validation_1 :: Min: " + min + " MAX: " + max + " AVG: " + avg + " Validation_1_Value: " + Validation_1 + "  Validation_2_Value: " + Validation_2);
            }
            return WithoutLoad;
        }
        #endregion Vbus 10%, 30% ,50% 70%, 90% and 100% LOAD ON

        #endregion Overridable Methods

        #region Port Helper

        /// <summary>
        /// Runs the QC4 IOP bring-up test case that sets up the PD contract, and returns a result
        /// holding only its overall TestResult. On an exception the log is written and the freshly
        /// constructed low-priority result is returned.
        /// </summary>
        public PDTestResult PerformIOPBringUp_PDContract()
        {
            PDTestResult testResults = new PDTestResult(TestValidationPriority.Low);

            try
            {
                // The detail object carries the enum and display name that the debug logging and
                // Stop_Service calls below use.
                TestCaseDetails ObjQC3Detail = new TestCaseDetails(
                                                        ComplianceTestEnum.QC4_IOP_BringUp,
                                                        "QC4_IOP_BringUp",
                                                        TestGroup.PDO_RDO,
                                                        null, "QC4_IOP_BringUp");

                //Create test case and execute routines in the order
                TestCase ObjTestCase = new QC4_IOP_00_BringUpProcedure_PDContract(ObjQC3Detail, m_TstrComm);

                //Log status in debugger
                m_TstrComm.DebugLogging(ObjQC3Detail.TestCaseEnum.DeclaredName(), true, DateTime.Now.ToLongTimeString(), ObjQC3Detail, false);
                // Configure must run before Validate; Stop_Service is then called before the
                // result is copied out.
                ObjTestCase.Configure();
                ObjTestCase.Validate();
                m_TstrComm.Stop_Service(ObjQC3Detail.DisplayName, true, ObjQC3Detail, true);
                // Only the overall result is copied; the test case's individual steps stay in
                // ObjTestCase.ObjTestResults.
                testResults.TestResult = ObjTestCase.ObjTestResults.TestResult;
                m_TstrComm.DebugLogging(ObjQC3Detail.TestCaseEnum.DeclaredName(), false, DateTime.Now.ToLongTimeString(), ObjQC3Detail, false);
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(
                       DebugModeType.Debug,
                       "QC4_0_Factory-> QC4_IOP_01_Voltage_Test_Fixed_LoadOFF()" + ex);
            }

            return testResults;
        }

        /// <summary>
        /// Ends a capture. When CC-line messages exist, it waits until ADC data has been read up to
        /// the last message's stop time, then stops the service. testObj is dereferenced for its
        /// DisplayName, so callers must pass one despite the null default.
        /// </summary>
        public void PerformPostTestExecution(TestCaseDetails testObj = null)
        {
            int iMessageCnt = m_TstrComm.m_StrmSrv.GetCCLineMsg.Count;

            if (iMessageCnt != 0)
            {
                // The last CC-line message's stop time marks the end of the capture that the ADC
                // data must cover.
                double dCaptureEndTime = m_TstrComm.m_StrmSrv.GetCCLineMsg[iMessageCnt - 1].dStopTime;

                //Make sure the adc data is received
                FWAppObj.FWHost.RTDataManager.CheckIfADCDataRead(dCaptureEndTime);
            }

            //Stop for scopes
            m_TstrComm.Stop_Service(testObj.DisplayName, true, testObj, true);
        }

        /// <summary>
        /// Gives the charger 1.5 s in total, as three 500 ms waits, to send its power request
        /// before the capture is examined.
        /// </summary>
        public void WaitForREQMessageCapture()
        {
            //Wait for Charger to request for power
            m_TstrComm.WaitFor(500);
            m_TstrComm.WaitFor(500);
            m_TstrComm.WaitFor(500);
        }

        /// <summary>
        /// Repeats a plug-in/plug-out cycle IterationCount − 1 times (10 by default). Each cycle
        /// records the CC-line message count before and after, then has objHelper validate the
        /// messages in between against the Electrical_Disconnect_All sequence. objHelper must
        /// exist, which requires the constructor to have found the PDP element.
        /// </summary>
        public void Random_PlugIn_PlugOut_Process(int IterationCount = 11)
        {
            int iCCRowLastIndexBefore = 0, iCCRowLastIndexAfter = 0;

            PDTestResult apsoPPS_Steps_1_10 = new PDTestResult("Validate PlugIn PluOut", 0);
            PDTestResult testStep = null;
            // Iterations run from 1, so the step numbers in the descriptions start at 1.
            for (int i = 1; i < IterationCount; i++)
            {
                testStep = new PDTestResult("Fast PlugIn PlugOut - " + i, i);

                //plug in
                iCCRowLastIndexBefore = m_TstrComm.m_StrmSrv.GetCCLineMsg.Count;

                // The order of these four configuration calls defines the connect sequence sent to
                // the tester before each cycle.
                m_TstrComm.objTester.SetControllerConfiguration(ControllerConfigEnum.CCLine_GND_SNK_CONNECT);
                m_TstrComm.objTester.SetControllerConfiguration(ControllerConfigEnum.CCLine_GND_SNK_CONNECT_SOP_DPRIME_Sense);
                m_TstrComm.objTester.SetControllerConfiguration(ControllerConfigEnum.SrcPDO_2_0V_PDP_15W_IOP_External_C2);
                m_TstrComm.objTester.SetControllerConfiguration(ControllerConfigEnum.CCLine_GND_SNK_CONNECT);

                // Short settle time after connecting, before the Rp termination is chosen.
                m_TstrComm.WaitFor(500);

                // On odd iterations, passive USB-C, micro, active micro and unknown cables get two
                // Rp; other cables get one. Even iterations always use one Rp.
                if (i % 2 > 0)
                {
                    if ((m_TestCabType_P1 == TestCable.Passive_USBC_to_USBC) || (m_TestCabType_P1 == TestCable.Passive_Micro_to_USBC) || (m_TestCabType_P1 == TestCable.Active_Micro_to_USBC) || m_TestCabType_P1 == TestCable.UnknownCable)
                    {
                        m_TstrComm.objTester.SetControllerConfiguration(ControllerConfigEnum.CCLine_SRCRD_with2_Rp);
                    }
                    else m_TstrComm.objTester.SetControllerConfiguration(ControllerConfigEnum.CCLine_SRCRD_with1_Rp);
                }
                else
                    m_TstrComm.objTester.SetControllerConfiguration(ControllerConfigEnum.CCLine_SRCRD_with1_Rp);

                //plugOut
                m_TstrComm.objTester.SetControllerConfiguration(ControllerConfigEnum.Electrical_Disconnect_All);
                // Half a second disconnected before the reconnect.
                m_TstrComm.WaitFor(500);

                //plugIn
                m_TstrComm.objTester.SetControllerConfiguration(ControllerConfigEnum.CCLine_SRCRD_with1_Rp_SOP_DPRIME_Sense);
                // Waits 5 s after the reconnect so the CC-line messages of the new attach are
                // captured before counting.
                m_TstrComm.WaitFor(5000);

                // Together with the count taken at the start of the cycle, this bounds the message
                // range the validation examines.
                iCCRowLastIndexAfter = m_TstrComm.m_StrmSrv.GetCCLineMsg.Count;

                // Grades only the CC-line messages between the before and after counts for this
                // iteration.
                objHelper.Validate_PDC_Tester(
                                       testStep, m_TstrComm.m_StrmSrv.GetCCLineMsg, ControllerConfigEnum.Electrical_Disconnect_All,
                                       iCCRowLastIndexBefore, iCCRowLastIndexAfter);

                // A Warning or other result leaves the step without a description.
                if (testStep.TestResult == TestResult.Pass)
                {
                    testStep.UpdateTestDesc("PlugIn PlugOut for: " + i + " is in the expected sequence");
                }
                else if (testStep.TestResult == TestResult.Fail)
                {
                    testStep.UpdateTestDesc("PlugIn PlugOut for: " + i + " is not in the expected sequence, Please refer the protocol sequence");

                }
                // Each iteration's step is added to the summary result.
                apsoPPS_Steps_1_10.AddTest(testStep);

                iCCRowLastIndexBefore = iCCRowLastIndexAfter + 1;
            }

            // Leaves the tester on the single-Rp source configuration after the last cycle.
            m_TstrComm.objTester.SetControllerConfiguration(ControllerConfigEnum.CCLine_SRCRD_with1_Rp);
        }
        #endregion Port Helpers
    }
}
