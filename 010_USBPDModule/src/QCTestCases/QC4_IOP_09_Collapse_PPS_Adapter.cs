/*
 * Runs a QC4 interoperability test that picks the first SPR PPS APDO with a Voltage of at least 7
 * V from the source's PDO list, requests it with a current value of 7, and lets the tester
 * firmware sweep the electronic load until the load is removed. It then grades how the source
 * behaved. Configure sets up the tester's handling of GET_SOURCE_CAP_EXTENDED and of VDM sending.
 * Validate walks the captured assertion messages one eload packet at a time, averages Vbus and
 * current from real-time ADC data around each packet, and grades over-current behaviour and Vbus
 * recovery after the load drops. Results go into nested PDTestResult objects attached to the test
 * case result. The Vbus-drop interrupt and the firmware eload index are switched off at the end,
 * even after an exception.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TestCaseHelper;
using SelvaDex;
using NorveVo;
using AppFrameWork;
using BeltaRex;

namespace USB_PDModule.QCTestCases
{
    /// <summary>
    /// Test case object. The helper fields below are created once in the constructor and reused by
    /// Validate. The PDO list is replaced from QC4_IOP_Helper.SrcPDOList each time Validate starts.
    /// </summary>
    class QC4_IOP_09_Collapse_PPS_Adapter:TestCase
    {
        /// <summary>
        /// Index of the electronic load passed to ConfigEload when the load is set back to 0 after
        /// the sweep.
        /// </summary>
        int iEloadInd = 1;
        Rev3Helper objHelper = null;
        /// <summary>
        /// Source PDOs the test chooses from. The empty list made in the constructor is overwritten
        /// in Validate, so packToSend is a position in QC4_IOP_Helper.SrcPDOList.
        /// </summary>
        List<PsTestSelection> PDOList = null;
        QC_PPS_Helper PpsHelper = null;
        /// <summary>
        /// Built from the common configuration and used here only to report exceptions from
        /// Configure and Validate.
        /// </summary>
        QC4_0_Factory ObjQC4 = null;
        /// <summary>
        /// The base constructor runs before this body, so ObjQC4 is built from ObjCommonConfi after
        /// the base has handled objCommonConfi.
        /// </summary>
        public QC4_IOP_09_Collapse_PPS_Adapter(TestCaseDetails objTestCaseDetails, PD_TesterCommCfg objCommonConfi): base(objTestCaseDetails, objCommonConfi)
        {
            objHelper = new Rev3Helper();
            PDOList = new List<PsTestSelection>();
            PpsHelper = new QC_PPS_Helper();
             ObjQC4 = new QC4_0_Factory(ObjCommonConfi);
        }

        /// <summary>
        /// Sets how the tester answers the DUT's GET_SOURCE_CAP_EXTENDED. It then calls
        /// CfgCnt_Not_To_Send_Packet_Extended with count 0 for VDM with INVALID_CMD, pausing one
        /// second after each call. It returns false only when one of these calls throws, after
        /// reporting the error through ObjQC4.
        /// </summary>
        public override bool Configure()
        {
            bool bRetValue = false;
			try
            {
                bRetValue = true;
                ObjCommonConfi.objTester.ConfigExtnMsgResponse(MsgType.GET_SOURCE_CAP_EXTENDED, BeltaRex.C2_CustomCfg.USE_DPM);
                ObjCommonConfi.WaitFor(1000);
                ObjCommonConfi.objTester.CfgCnt_Not_To_Send_Packet_Extended(0, MsgType.VDM, VDM_CMD.INVALID_CMD);
                ObjCommonConfi.WaitFor(1000);
            }
            catch (Exception ex)
            {
                bRetValue = false;
                ObjQC4.ExceptionHandle(ex.Message, ObjTestCaseDetails);
            }
            return bRetValue;
        }

        /// <summary>
        /// Every path returns the test case's shared result object. Failures are written into that
        /// object rather than thrown, because the catch reports the exception and control falls
        /// through to the cleanup calls.
        /// </summary>
        public override PDTestResult Validate()
        {
            bool bTestOutcome = false;
            // Starts at -1 and becomes 0 once an APDO is chosen. Inside the sweep loop it holds
            // the assertion index just after the current eload configuration packet.
            int PacketIndex = -1;           
            try
            {
                double previousEloadValue = 0.0;
                PDMessage EloadCurrentConfigMsg = null;
                bTestOutcome = true;
                // Both tester modes switched on here are switched off again after the catch, so an
                // exception inside the test still restores them.
                ObjCommonConfi.objTester.SptVbusDropInterupt(true);
                ObjCommonConfi.objTester.SetEloadIndexToFwHandel(true);
                // An empty list leads to the failure branch below and then also to the "no PPS
                // APDO" failure, because PPSDataObjectFound stays false.
                PDOList = QC4_IOP_Helper.SrcPDOList;
                double dVoltage = 0;
                double dMinVoltage = 0;
                int packToSend = 0;
                // Defaults only. When a matching APDO is found, both values are set explicitly
                // below: minCurrLmt to 7 and the response delay to 1.
                double minCurrLmt = 5.0;
                double firmwareResponseDelay = 1;
                bool PPSDataObjectFound = false;

                if (PDOList.Count > 0)
                {
                    // Picks the first SPR PPS entry whose Voltage is at least 7.0 and stops.
                    // Example: for [Fixed, PPS with Voltage 5.9, PPS with Voltage 11], entries 0
                    // and 1 are skipped and index 2 is chosen, which becomes object position 3 in
                    // the request.
                    for (int PDO = 0; PDO < PDOList.Count; PDO++)
                    {
                        if (PDOList[PDO].supplytype == PowerSupplyType.SPR_PPS)
                        {
                            dVoltage = PDOList[PDO].Voltage;                            
                            dMinVoltage = ModuleHelper.ValidateMinVoltage_BasedOnFRAM(PDOList[PDO].MinVoltage);
                            if (dVoltage >= 7.0)
                            {
                                packToSend = PDO;
                                firmwareResponseDelay = 1;
                                minCurrLmt = 7;
                                PPSDataObjectFound = true;
                                break;
                            }
                        }
                        else
                        {
                        }
                    }
                } 
                else
                {
                    // The test case is failed here, and execution still goes on to the
                    // PPSDataObjectFound check, which adds the second failure description.
                    ObjTestCaseDetails.TestResultObject.UpdateTestResult(TestResult.Failed);
                    ObjTestCaseDetails.TestResultObject.UpdateTestDesc("DUT does not contain any PDO. Verify the test capture and confirm the failure");
                }

                if (PPSDataObjectFound)
                {
                    // Two request settings for the chosen APDO, one per register code. Both use
                    // the 1-based object position packToSend + 1 and minCurrLmt, with identical
                    // remaining arguments.
                    ObjCommonConfi.objTester.RequestPacketSetting_PPS(USbRegCode.REQUEST_4CC, (uint)(packToSend + 1), minCurrLmt, 1, false, false, Request_Cfg_Type.RETURN_RD4, true, 1, false, false);
                    ObjCommonConfi.objTester.RequestPacketSetting_PPS(USbRegCode.STOP_SRC_EVENT_4CC, (uint)(packToSend + 1), minCurrLmt, 1, false, false, Request_Cfg_Type.RETURN_RD4, true, 1, false, false);
                    // Reads all packets through the PPS helper before the message checks and the
                    // load sweep are set up.
                    PpsHelper.Read_All_Packets_Dynamic_Delay(20, 6, 1); 

                    PacketIndex++;
                    // The parent result is named from the display name, the APDO's supply type and
                    // its 1-based position, e.g. "<name>_<type>_3" for index 2. The two child
                    // results are attached to it only after the sweep loop.
                    PDTestResult objEloadIncresse = new PDTestResult(ObjTestCaseDetails.DisplayName + "_" + PDOList[packToSend].supplytype.DeclaredName() + "_" + (packToSend + 1).ToString(), packToSend + 1);
                    PDTestResult Collapse = new PDTestResult("Vbus Recovery Test", 0);
                    PDTestResult overCurr = new PDTestResult("Over Current Check", 0);

                    // Sub-test filled in by ConfigureLoadSweep_FwContol. Its outcome alone decides
                    // whether the sweep loop runs.
                    PDSecTest ObjELoadInc = new PDSecTest("Load Increament Check", "", TestResult.Passed);
                    double tStartOfCurrentLoad = firmwareResponseDelay;
                    // With minCurrLmt = 7, currLmt = 7 − 0.35 = 6.65 and maxCurrLmt = 7 + 0.7 =
                    // 7.7. These feed only debug log text, where maxCurrLmt appears as the range
                    // 6.93 to 8.47.
                    double currLmt = minCurrLmt - (minCurrLmt * 0.05);

                    double maxCurrLmt = minCurrLmt + (minCurrLmt * 0.1);
                    // Passed to the sweep setup. It later becomes stopConditionLoadValue: a
                    // configured load at or below this value counts as removal of the load.
                    double overCurrVariation = 0.025;
                    // stopCondition = 1 + 1 = 2, passed to the sweep setup. tOverCurrent = 1 + 0.1
                    // + 100 = 101.1 is the bound compared with the averaged current for each
                    // packet that does not end the sweep.
                    double stopCondition = tStartOfCurrentLoad + 1.0;
                    double tOverCurrent = tStartOfCurrentLoad + (tStartOfCurrentLoad * 0.1) + 100;
                    ObjCommonConfi.objTester.SendCommand(new PDCommandParameter(MsgType.INVALID_MSG_TYPE, SOP_TYPE.SOP_INVALID, VDM_CMD.INVALID_CMD, 0));
                    PpsHelper.QC4WaitTimer(150);
                    int MinifoundElPacketIdx = 0;
                    int nextElPacketIdx = 0;
                    int dataMaxIdx = 25;
                    // Sets up the firmware-controlled sweep on the chosen APDO in CC mode. It
                    // returns the assertion-list index of the first eload configuration packet,
                    // which seeds MinifoundElPacketIdx for the loop.
                    MinifoundElPacketIdx = PpsHelper.ConfigureLoadSweep_FwContol(ObjELoadInc, PDOList, packToSend, minCurrLmt, tStartOfCurrentLoad, overCurrVariation, null, PDOList[packToSend].MinVoltage, stopCondition, EloadMode.CC, 0, 0);

                    bool MinimumDutCurrLmt = false;
                    // Only Passed enables the sweep loop. Any other result leaves
                    // MinimumDutCurrLmt false, and the test case is then failed with the reject
                    // description.
                    if (ObjELoadInc.GetTestResult() == TestResult.Passed)
                    {
                        MinimumDutCurrLmt = true;
                    }
                    else if (ObjELoadInc.GetTestResult() == TestResult.Failed)
                    {
                        MinimumDutCurrLmt = false;
                    }

                    // The configured load of the first eload packet becomes the baseline that
                    // GetEloadPacketIndexOnly compares against when it looks for the next packet.
                    EloadCurrentConfigMsg = (ObjCommonConfi.m_StrmSrv.GetAssertionMsgs)[MinifoundElPacketIdx];
                    previousEloadValue = EloadCurrentConfigMsg.EloadConfiguredLoad;
                    PpsHelper.QC4WaitTimer(1000, 10);
                    // After the wait, the load is stopped and set to 0 on load index iEloadInd. A
                    // timestamp marker is then inserted into the assertion list before the
                    // captured CC messages are checked.
                    ObjCommonConfi.objTester.StopLoadCurrentInCRMode();
                    ObjCommonConfi.objTester.ConfigEload(iEloadInd, 0.0, true);
                    ObjCommonConfi.objTester.InsertAssertionMessageListTimestamp(0x01, 1);
                    PpsHelper.QC4WaitTimer(500, 3);

                    // Checks that the DUT's GET_SOURCE_CAP_EXTENDED is followed by SRC_CAP_XTND.
                    // Only if that holds does it check that SRC_CAP_XTND is followed by ACCEPT.
                    // Findings are recorded on objEloadIncresse.
                    ValidateMsgSeq Seq1 = new ValidateMsgSeq(MsgType.GET_SOURCE_CAP_EXTENDED, true);
                    ValidateMsgSeq Seq2 = new ValidateMsgSeq(MsgType.SRC_CAP_XTND);

                    if (objHelper.ValidatePDmsg_VDMmsgSeq(objEloadIncresse, ObjCommonConfi.m_StrmSrv.GetCCLineMsg, Seq1, Seq2))
                    {
                        Seq1 = new ValidateMsgSeq(MsgType.SRC_CAP_XTND);
                        Seq2 = new ValidateMsgSeq(MsgType.ACCEPT);

                        objHelper.ValidatePDmsg_VDMmsgSeq(objEloadIncresse, ObjCommonConfi.m_StrmSrv.GetCCLineMsg, Seq1, Seq2);
                    }

                    bool TestCompleted = false;
                    // With -1, only a packet load of -1 or below can meet the stop test on the
                    // first pass. From the second pass on, the threshold is overCurrVariation,
                    // 0.025.
                    double stopConditionLoadValue = -1;
                    double safe5VLmt = 0.25;
                    // Round(1 − 0.25, 3) = 0.75 with the default start value.
                    double vBusStableWithRequiredTime = Math.Round(tStartOfCurrentLoad - safe5VLmt, 3);
                    decimal timeLimit = (decimal)vBusStableWithRequiredTime;

                    PDMessage eLoadIncPkt = null;

                    // Called once with the first eload index before the loop starts.
                    PpsHelper.verifyIfConfigToCheck_Next_Eload_Executed(MinifoundElPacketIdx);
                    // Packet history rotates each pass. currentPkt becomes the packet just
                    // processed. prevPktEload lags two passes behind, because it takes eLoadIncPkt
                    // before eLoadIncPkt is updated.
                    double dVbusAtPreviousPkt = 0.0; 
                    PDMessage prevPktConfig = null;
                    PDMessage prevPktEload = null;
                    PDMessage previousPkt = null;
                    PDMessage currentPkt = null;
                    double TestVoltage = minCurrLmt - (minCurrLmt * 0.05);
                    double TestVoltageMax = minCurrLmt + (minCurrLmt * 0.05); 

                    if (MinimumDutCurrLmt)
                    {
                        // Each pass takes the next eload configuration packet after
                        // MinifoundElPacketIdx and measures Vbus and current right after it. It
                        // then either grades over-current and continues, or, once the configured
                        // load falls to the stop threshold, grades the collapse and ends. A
                        // negative next index also ends the loop.
                        while (!TestCompleted)
                        {
                            FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.DebugWithFullLog, "Before Config :: Next Packet Index : " + nextElPacketIdx.ToString() + " Assertion Count : " + ObjCommonConfi.m_StrmSrv.GetAssertionMsgs.Count.ToString());
                            // Returns the assertion index of the next eload configuration after
                            // MinifoundElPacketIdx, given the stop threshold and the previous
                            // load. A negative result sends control to the skipped branch.
                            nextElPacketIdx = PpsHelper.GetEloadPacketIndexOnly(MinifoundElPacketIdx, stopConditionLoadValue, previousEloadValue);

                            FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.DebugWithFullLog, "After Config :: Next Packet Index: " + nextElPacketIdx.ToString() + " Assertion Count : " + ObjCommonConfi.m_StrmSrv.GetAssertionMsgs.Count.ToString());
                            if (nextElPacketIdx >= 0)
                            {
                                PDMessage NextEloadConfigPkt = (ObjCommonConfi.m_StrmSrv.GetAssertionMsgs)[nextElPacketIdx];

                                double actualEloadValue = NextEloadConfigPkt.EloadConfiguredLoad;
                                double measuredValue = Math.Abs(actualEloadValue - previousEloadValue);

                                double currentOverVarience = overCurrVariation + 0.001;
                                double currentLowVariance = overCurrVariation - 0.001;

                                // The packet right after the eload configuration anchors every ADC
                                // measurement for this step; for example, a next index of 40 makes
                                // PacketIndex 41.
                                PacketIndex = nextElPacketIdx + 1;
                                previousPkt = (ObjCommonConfi.m_StrmSrv.GetAssertionMsgs)[PacketIndex];
                                // Checks ADC data up to 0.3 s past that packet, the longest window
                                // averaged just below.
                                FWAppObj.FWHost.RTDataManager.CheckIfADCDataRead(previousPkt.dStartTime + 0.3);

                                double StdDev, RMSValue;
                                // Channel 3 is averaged as Vbus and channel 0 as bus current. This
                                // step uses 0.3 s and 0.25 s windows starting at the packet start.
                                double Drop_HoldVoltage = FWAppObj.FWHost.RTDataManager.GetAverageValue(3, previousPkt.dStartTime, 0.3, out StdDev, out RMSValue, true);

                                double vBusAfterPreviousPkt = 0;
                                vBusAfterPreviousPkt = FWAppObj.FWHost.RTDataManager.GetAverageValue(3, previousPkt.dStartTime, 0.25, true);
                                double IBusAfterLoad = FWAppObj.FWHost.RTDataManager.GetAverageValue(0, previousPkt.dStartTime, 0.25, true);
                                // Stop branch. For example, on the third pass with threshold
                                // 0.025, a packet configuring 0 A ends the sweep here.
                                if (previousPkt.EloadConfiguredLoad <= stopConditionLoadValue)
                                {
                                    // If the stop comes on the second pass, prevPktEload is still
                                    // null, because it first receives a packet at the end of that
                                    // pass. The test is then skipped and Collapse failed without
                                    // any measurement.
                                    if (prevPktEload == null) //first instance of eload pkt more than current limit
                                    {
                                        objEloadIncresse.UpdateTestResult(TestResult.Skipped);
                                        objEloadIncresse.UpdateTestDesc("Tester did not increment the load current beyond maximum supported current. Please power cycle the Tester and re-run the test");
                                        Collapse.UpdateTestResult(TestResult.Failed);
                                        FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.DebugWithFullLog, "EloadPkt check :: eloadPkt.EloadConfiguredLoad: " + previousPkt.EloadConfiguredLoad.ToString() + " ,stopConditionLoadValue: " + stopConditionLoadValue.ToString());
                                    }
                                    else
                                    {
                                        // Vbus recovery is judged on a 0.25 s average that starts
                                        // tErrorRecovey_OCP after the packet where the load was
                                        // removed. It is compared against vSafe5V_Min.
                                        double tCollapseMax = previousPkt.dStartTime + PDSpecLimits.tErrorRecovey_OCP;
                                        dVbusAtPreviousPkt = FWAppObj.FWHost.RTDataManager.GetAverageValue(3, prevPktEload.dStartTime + 0.02, 0.25, true);
                                        vBusAfterPreviousPkt = FWAppObj.FWHost.RTDataManager.GetAverageValue(3, tCollapseMax, 0.25, true);
                                        Collapse.MapPacketDetails(tCollapseMax, Collapse);

                                        if (vBusAfterPreviousPkt < PDSpecLimits.vSafe5V_Min)
                                        {
                                            Collapse.UpdateTestResult(TestResult.Failed);
                                            Collapse.UpdateTestDesc("Vbus levels after removal of applied load : " + vBusAfterPreviousPkt.ToString("0.####") + "V at Time:" + tCollapseMax.ToString() + ", Expected : [ >" + PDSpecLimits.vSafe5V_Min.ToString() + "] V");
                                        }
                                        else
                                        {
                                            Collapse.UpdateTestResult(TestResult.Passed);
                                            Collapse.UpdateTestDesc("Vbus levels after removal of applied load : " + vBusAfterPreviousPkt.ToString("0.####") + " V, Expected [ > " + PDSpecLimits.vSafe5V_Min.ToString() + "] V ");
                                        }


                                        // Debug log only. The printed limits come from maxCurrLmt:
                                        // 6.93 to 8.47 for 7.7.
                                        string tProtocolLog = "Vbus levels after removal of applied load: " + vBusAfterPreviousPkt.ToString("0.####") + "V Limit :" + (maxCurrLmt * 0.9).ToString() + " -" + (maxCurrLmt * 1.1).ToString();
                                        tProtocolLog += "\nEload Time :" + previousPkt.dStartTime.ToString() + " Eload Current:" + previousPkt.EloadConfiguredLoad.ToString();
                                        tProtocolLog += "\nVbus Current:" + IBusAfterLoad.ToString();
                                        FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.DebugWithFullLog, tProtocolLog);

                                        double Cur_StdDev1, Cur_RMSValue1;
                                        // Vbus and current are measured again over a 50 ms window
                                        // at prevPktEload, the packet from two passes earlier.
                                        // These replace the recovery value, and they are the
                                        // values graded below.
                                        vBusAfterPreviousPkt = FWAppObj.FWHost.RTDataManager.GetAverageValue(3, prevPktEload.dStartTime, 0.05, out Cur_StdDev1, out Cur_RMSValue1, true);
                                        IBusAfterLoad = FWAppObj.FWHost.RTDataManager.GetAverageValue(0, prevPktEload.dStartTime, 0.05, true);
                                        tProtocolLog = "Vbus levels before removal of applied load: " + vBusAfterPreviousPkt.ToString("0.####") + "V Limit :" + (maxCurrLmt * 0.9).ToString() + " -" + (maxCurrLmt * 1.1).ToString();
                                        tProtocolLog += "\nEload Time :" + currentPkt.dStartTime.ToString() + " Eload Current:" + currentPkt.EloadConfiguredLoad.ToString();
                                        tProtocolLog += "\nVbus Current:" + IBusAfterLoad.ToString();
                                        FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.DebugWithFullLog, tProtocolLog);

                                        // With tStartOfCurrentLoad = 1, the values 0.75 and 0.8
                                        // appear only in log text. The ±10% bounds 0.9 and 1.1 are
                                        // replaced right away by GetLoadCurrentMinMaxLimit(1, 0.1,
                                        // ...).
                                        double tmp_minloadcurrentlimit = tStartOfCurrentLoad - safe5VLmt;
                                        double tmp_actualcurrentlimit_override = tStartOfCurrentLoad * 0.8;

                                        double tmp_maxloadcurrentlimit_toverclampped_override = tStartOfCurrentLoad + (tStartOfCurrentLoad * 0.1);
                                        double tmp_minloadcurrentlimit_toverclampped_override = tStartOfCurrentLoad - (tStartOfCurrentLoad * 0.1);

                                        ModuleHelper.GetLoadCurrentMinMaxLimit(tStartOfCurrentLoad, 0.1, out tmp_minloadcurrentlimit_toverclampped_override, out tmp_maxloadcurrentlimit_toverclampped_override);
                                        // Upper edge of the warning band: 0.1 above the maximum
                                        // returned by the helper.
                                        double maxLimitToOccour = tmp_maxloadcurrentlimit_toverclampped_override + 0.1;

                                        double minLoad5VMinLimit = 0;
                                        double minLoad8VMaxLimit = 0;
                                        double Offset_Val = 0.85; double Offset_Val_Max = 1.25; double minLoadMinLimit = tStartOfCurrentLoad - 0.25;
                                        double minLoadWarnMin = tStartOfCurrentLoad - 0.15;
                                        // Below 4.2 V, a hold check runs. It takes the tick
                                        // GetClockTickForValue returns for 4.2 V on channel 3
                                        // within 1 s after currentPkt, averages Vbus over 20 ms
                                        // from that time, and fails if the average is below
                                        // vSafe0V_Max.
                                        if (vBusAfterPreviousPkt < (4.2))
                                        {
                                            int tHoldTime = 1;              //Assumed DUT hold time is one second at 4.2V
                                            double vStabilised = 0;
                                            double vBusMinIn20ms = 4.2;
                                            double ReadTime = 0.02;
                                            // ADC data up to tHoldTime (1 s) after currentPkt is
                                            // checked before that window is searched.
                                            FWAppObj.FWHost.RTDataManager.CheckIfADCDataRead(currentPkt.dStartTime + tHoldTime);
                                            long tFirstStableAt_4_2V = FWAppObj.FWHost.RTDataManager.GetClockTickForValue(3, currentPkt.dStartTime, tHoldTime,
                                                vBusMinIn20ms);
                                            overCurr.MapPacketDetails(currentPkt.dStartTime, overCurr);
                                            // A tick of 0 or below leaves overCurr unchanged by
                                            // this hold check.
                                            if (tFirstStableAt_4_2V > 0)
                                            {
                                                vStabilised = FWAppObj.FWHost.RTDataManager.GetTimeForTicks(tFirstStableAt_4_2V);
                                                vBusAfterPreviousPkt = FWAppObj.FWHost.RTDataManager.GetAverageValue(3, vStabilised, ReadTime, out Cur_StdDev1, out Cur_RMSValue1, true);
                                                if (vBusAfterPreviousPkt < PDSpecLimits.vSafe0V_Max)
                                                {
                                                    overCurr.UpdateTestDesc("DUT did not hold vbus at 4.2V for atleast 20ms before dropping it, at time " + vStabilised.ToString() + "s");
                                                    overCurr.UpdateTestResult(TestResult.Failed);
                                                    FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.DebugWithFullLog, " Values to refer :: previousPkt Index : " + currentPkt.MsgInd.ToString() + " vbusV : " + vBusAfterPreviousPkt.ToString() + " tVbusAt4_2 : " + tFirstStableAt_4_2V.ToString() + " vbusDropTime : " + vStabilised.ToString());
                                                    FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.DebugWithFullLog, "DUT did not hold vbus at 4.2V for atleast 20ms before dropping it, at time " + vStabilised.ToString() + " VbusV :" + vBusAfterPreviousPkt.ToString() + "V");
                                                }
                                                else overCurr.UpdateTestResult(TestResult.Passed);
                                            }
                                            string tmpLogData = "Adapter Collapse :: Vbus voltage hold time check from:" + vStabilised.ToString() + " to :" + ReadTime.ToString() + " vbusMin :" + minLoad5VMinLimit.ToString() + " vbusMax : " + minLoad8VMaxLimit.ToString() + " Avg vbus : " + vBusAfterPreviousPkt.ToString();
                                            FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.DebugWithFullLog, tmpLogData);
                                        }
                                        else overCurr.UpdateTestResult(TestResult.Passed);

                                        minLoad5VMinLimit = currLmt;
                                        minLoad8VMaxLimit = maxCurrLmt;


                                        // Sets the grading bounds to the same values as before.
                                        // With tStartOfCurrentLoad = 1, minLoadMinLimit is 0.75
                                        // and minLoadWarnMin is 0.85.
                                        Offset_Val = 0.85; Offset_Val_Max = 1.25; minLoadMinLimit = tStartOfCurrentLoad - 0.25;

                                        minLoadWarnMin = tStartOfCurrentLoad - 0.15;
                                        // Current grading at prevPktEload runs after the hold
                                        // check and writes to the same overCurr result, and branch
                                        // order decides the outcome. Below 0.75 is Skipped. 0.85
                                        // to 1.25 passes. Other values below 1 give a warning; for
                                        // example, 0.8 A is not below 0.75, not in 0.85–1.25, but
                                        // below 1, so it is a Warning.
                                        if (IBusAfterLoad < minLoadMinLimit)
                                        {
                                            overCurr.UpdateTestResult(TestResult.Skipped);
                                            overCurr.UpdateTestDesc("Invalid VBUS Current detected " + prevPktEload.dStartTime.ToString() + "s");
                                            string tLogItem = "QC4: TID10: Tester current - Set current " + previousPkt.EloadConfiguredLoad.ToString();
                                            tLogItem += "; Current reading " + IBusAfterLoad.ToString();
                                            tLogItem += "; Current Limit " + tmp_minloadcurrentlimit.ToString() + " - " + tmp_actualcurrentlimit_override.ToString();
                                            FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.DebugWithFullLog, tLogItem);
                                        }
                                        else if (IBusAfterLoad >= Offset_Val && IBusAfterLoad <= Offset_Val_Max)
                                        {
                                            // Pass band from Offset_Val to Offset_Val_Max, 0.85 to
                                            // 1.25 A.
                                            overCurr.UpdateTestResult(TestResult.Passed);
                                            overCurr.UpdateTestDesc("[PASS] : Measured Vbus current is " + Math.Round(IBusAfterLoad, 3).ToString() + " A, and the time " + prevPktEload.dStartTime.ToString() + " s, Expected limit : [" + Offset_Val.ToString() + " ~ " + Offset_Val_Max.ToString() + "]A" );
                                        }
                                        else if (IBusAfterLoad < tStartOfCurrentLoad)
                                            {
                                                // Currents from 0.75 up to just under 0.85 land
                                                // here.
                                                overCurr.UpdateTestResult(TestResult.Warning);
                                            overCurr.UpdateTestDesc("[WARNING] : DUT max current limit value " + Math.Round(IBusAfterLoad, 3).ToString() + "A");
                                        }

                                        else if (IBusAfterLoad < minLoadWarnMin)
                                        {
                                            overCurr.UpdateTestResult(TestResult.Failed);
                                            overCurr.UpdateTestDesc("[FAIL] : DUT did not provide maximum requested current ");
                                        }

                                        else if (IBusAfterLoad >= tStartOfCurrentLoad && IBusAfterLoad <= tmp_maxloadcurrentlimit_toverclampped_override)
                                        {
                                            // Only currents above 1.25 can reach this branch,
                                            // because 1 to 1.25 already passed above. They still
                                            // need to be within the helper's maximum.
                                            overCurr.UpdateTestResult(TestResult.Passed);
                                            overCurr.UpdateTestDesc("[PASS] : Measured Vbus current is " + Math.Round(IBusAfterLoad, 3).ToString() + " A, and the time " + prevPktEload.dStartTime.ToString() + " s, Expected limit : [" + Offset_Val.ToString() + " ~ " + Offset_Val_Max.ToString() + "]A" );
                                        }


                                        else if (IBusAfterLoad > tmp_maxloadcurrentlimit_toverclampped_override && IBusAfterLoad <= maxLimitToOccour)
                                        {
                                            // Warning band between the helper's maximum and 0.1
                                            // above it.
                                            overCurr.UpdateTestResult(TestResult.Warning);
                                            overCurr.UpdateTestDesc("[WARNING] : Measured Vbus current is " + Math.Round(IBusAfterLoad, 3).ToString() + " A, and the time " + prevPktEload.dStartTime.ToString() + " s, Expected limit : [" + Offset_Val.ToString() + " ~ " + Offset_Val_Max.ToString() + "]A" );
                                        }

                                        else
                                        {
                                            // Anything left over, including currents above
                                            // maxLimitToOccour, is failed.
                                            overCurr.UpdateTestResult(TestResult.Failed);
                                            overCurr.UpdateTestDesc("[FAIL] : DUT allowed to draw more current " + Math.Round(IBusAfterLoad, 3).ToString() + " A, and the time " + prevPktEload.dStartTime.ToString() + " s, Expected limit : [" + Offset_Val.ToString() + " ~ " + Offset_Val_Max.ToString() + "]A" );
                                        }

                                    }
                                    // Set in both sub-branches, so reaching the stop threshold
                                    // always ends the loop after this pass's bookkeeping below.
                                    TestCompleted = true;
                                }
                                else
                                {
                                    // For loads above the threshold, the averaged current after
                                    // this packet is compared with tOverCurrent (101.1 with the
                                    // defaults). Each pass overwrites overCurr, so the latest pass
                                    // decides unless the collapse branch grades it again.
                                    if (IBusAfterLoad > tOverCurrent)
                                    {
                                        overCurr.UpdateTestResult(TestResult.Failed);
                                        overCurr.UpdateTestDesc("[FAIL] :: DUT allowed to draw more current [" + Math.Round(IBusAfterLoad, 3).ToString() + " A], than advertised max current at" + previousPkt.dStartTime.ToString() + ".");
                                    }
                                    else
                                    {
                                        overCurr.UpdateTestResult(TestResult.Passed);
                                    }
                                }

                                // From here on, a configured load at or below 0.025 counts as
                                // removal.
                                stopConditionLoadValue = overCurrVariation;
                                // This pass's packet becomes currentPkt, which the next pass's
                                // collapse and hold checks read.
                                currentPkt = previousPkt;
                                prevPktConfig = previousPkt;

                                // Advance: the next search starts from this eload packet and
                                // compares against its configured load.
                                MinifoundElPacketIdx = nextElPacketIdx;
                                EloadCurrentConfigMsg = (ObjCommonConfi.m_StrmSrv.GetAssertionMsgs)[MinifoundElPacketIdx];
                                previousEloadValue = EloadCurrentConfigMsg.EloadConfiguredLoad;

                                // Shifts the two-step history: prevPktEload gets the previous
                                // pass's packet and eLoadIncPkt gets this one.
                                prevPktEload = eLoadIncPkt;
                                eLoadIncPkt = previousPkt;
                            }
                            else
                            {
                                // No further eload packet was found: the parent result is skipped
                                // and the loop exits, but the child results are still attached
                                // below.
                                objEloadIncresse.UpdateTestResult(TestResult.Skipped);
                                objEloadIncresse.UpdateTestDesc("Tester did not detect the eload configuration :: Previous Eload Packet " + MinifoundElPacketIdx.ToString() + "Next Eload Packet " + nextElPacketIdx.ToString());
                                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.DebugWithFullLog, "Adopter :: Incomplete : Next Eload Packet data is NULL :: previousEloadIndex" + MinifoundElPacketIdx.ToString());
                                break;
                            }
                        }
                        ObjCommonConfi.WaitFor(2000);               //time to recover usb error
                        // overCurr is attached first. A result other than Passed or Warning also
                        // forces Collapse to Failed before Collapse is attached.
                        objEloadIncresse.AddTest(overCurr);
                        if (overCurr.TestResult == TestResult.Passed || overCurr.TestResult == TestResult.Warning)
                        {

                        }
                        else
                        {
                            Collapse.UpdateTestResult(TestResult.Failed);
                        }

                        objEloadIncresse.AddTest(Collapse);
                        // Attaches the parent result, with both children, to the test case result.
                        ObjTestCaseDetails.TestResultObject.AddTest(objEloadIncresse);
                    }
                    else if (!MinimumDutCurrLmt)
                    {
                        // Reached when the sweep sub-test did not pass.
                        ObjTestCaseDetails.TestResultObject.UpdateTestResult(TestResult.Failed);
                        ObjTestCaseDetails.TestResultObject.UpdateTestDesc("DUT sent reject message for the request initiated by the tester, Please verify the protocol capture and confirm the failure ");
                    }

                }
                else
                {
                    // No PPS APDO of 7 V or more, which includes the empty-list case.
                    ObjTestCaseDetails.TestResultObject.UpdateTestResult(TestResult.Failed);
                    ObjTestCaseDetails.TestResultObject.UpdateTestDesc("DUT does not offer any PPS APDO supply above or equal to 7V");
                }
            }

            catch (Exception ex)
            {
                 // The exception is reported under the validate category. The method then
                 // continues to the cleanup calls and returns the result object.
                 ObjQC4.ExceptionHandle(ex.Message, ObjTestCaseDetails, MethodCategory.validate);
            }
            // Turns off the two tester modes enabled at the start of Validate.
            ObjCommonConfi.objTester.SptVbusDropInterupt(false);
            ObjCommonConfi.objTester.SetEloadIndexToFwHandel(false);
            return ObjTestCaseDetails.TestResultObject;
        }
    }
}
