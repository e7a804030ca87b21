/*
 * Runs a USB PD source over-current check. It first reads a VIF setting, then sets up a PD
 * contract. For each fixed or SPR PPS source PDO, it walks e-load packets in 0.1 A steps until a
 * packet with zero configured load marks the trip, or a packet shows 5.5 A or more. Configure
 * drives the whole sequence and records three things per PDO: a message-sequence check, the
 * over-current trip, and, for PDOs above vSafe5V_Max, the time VBUS takes to fall to vSafe5V and
 * vSafe0V, measured by ValidateVbusDropTiming_Check and Validate_vSafe0V. Results gather in one
 * shared aggregate, which Validate attaches to the test case result before stopping the streamer.
 * The tester's VBUS-drop interrupt and e-load index handling are switched on only for the sweep
 * and switched back off at the end of Configure.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using AppFrameWork;

using SelvaDex;
using BeltaRex;

using TestCaseHelper;
using System.Windows;
namespace USB_PDModule.SourcePowerTests
{
    /// <summary>
    /// All measurement happens inside Configure; Validate only publishes what Configure collected
    /// in m_AggregatedTestResult.
    /// </summary>
    class SPT_5_Over_Current_Test_Bck : TestCase
    {
        /// <summary>
        /// Object to hold final test case result
        /// </summary>
        TestCaseHelper.PDTestResult m_AggregatedTestResult;
        /// <summary>
        /// Start time of the last non-zero e-load packet before the trip; it is set in the sweep
        /// and is the reference time for both drop-timing checks.
        /// </summary>
        double eloadPktTime;
        /// <summary>
        /// Source PDOs parsed from the last source packet after the contract; the loop index j into
        /// this list also numbers the per-PDO results as j + 1.
        /// </summary>
        List<PsTestSelection> PDOList = null;
        /// <summary>
        /// Helper used here for spec-revision validation, e-load stepping, e-load packet lookup and
        /// reporting a failed contract.
        /// </summary>
        PD3_PPS_Factory PD3_PPS_Object = null;

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="objTestCaseDetails"></param>
        /// <param name="objCommonConfi"></param>
        public SPT_5_Over_Current_Test_Bck(TestCaseHelper.TestCaseDetails objTestCaseDetails,
            PD_TesterCommCfg objCommonConfi) : base(objTestCaseDetails, objCommonConfi)
        {
            PDOList = new List<PsTestSelection>();
            PD3_PPS_Object = new PD3_PPS_Factory(objCommonConfi);
            // The aggregate takes its name from the test case enum's description and its id from
            // the enum's integer value; each tested PDO becomes one child result.
            m_AggregatedTestResult = new TestCaseHelper.PDTestResult(objTestCaseDetails.TestCaseEnum.GetEnumDescription(),
                                            (int)objTestCaseDetails.TestCaseEnum);
        }

        /// <summary>
        /// USB PD port configuration call back method
        /// </summary>
        /// <returns></returns>
        public override bool Configure()
        {
            // Only a caught exception sets this to false; the two early returns below report false
            // on their own.
            bool _state = true;
            try
            {
                // The VIF's SPT_VBUS_Drop element decides whether the test runs; the nullable
                // status is checked by TryGetVIFElementStatus_New before use.
                Status? otgoneEnableStatus = ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS().GetStaticPortElement(USB_PD_Module_C2_Enums.SPT_VBUS_Drop);
                bool result = ModuleHelper.TryGetVIFElementStatus_New(otgoneEnableStatus, null, default(USB_PD_Module_C2_Enums), true);
                // An unusable VIF value fails the whole aggregate and returns before any tester
                // setting is changed, so there is nothing to undo on this path.
                if (result == false)
                {
                    m_AggregatedTestResult.UpdateTestDesc(
                           String.Format("Check the '{0}' value in VIF and re-run", USB_PD_Module_C2_Enums.SPT_VBUS_Drop.DeclaredName()));
                    m_AggregatedTestResult.UpdateTestResult(TestResult.Failed);
                    return false;
                }


                //load sink params
                ReturnStatus retStatus;
                int _loadInd = 0;
                //Configure Vbus drop
                if (otgoneEnableStatus == Status.Disabled)
                {
                    m_AggregatedTestResult.UpdateTestDesc(
                        String.Format("Check the '{0}' value in VIF  is {1} ", USB_PD_Module_C2_Enums.SPT_VBUS_Drop.DeclaredName(), otgoneEnableStatus?.DeclaredName()));
                    m_AggregatedTestResult.UpdateTestResult(TestResult.Passed);
                    return false;
                }

                // From here on the tester is altered; both settings are reset after the try/catch,
                // which also runs after a caught exception because the catch does not rethrow.
                ObjCommonConfi.objTester.SptVbusDropInterupt(true);
                ObjCommonConfi.objTester.SetEloadIndexToFwHandel(true);

                //Configure for Source contract
                ObjCommonConfi.m_StrmSrv.ConfigureMessageFilter(new List<MsgCatagory>() { MsgCatagory.SourceMsg, MsgCatagory.SinkMsg },
                    CommunicationPORT.PORT_USB);
                ObjCommonConfi.LSADC_FPGA_SUB_SAMPLE = ModuleHelper.SetSamplingRatio(100, false, 100);

                // The first contract uses a 1.5 A Rp and monitors VBus and VCONN; the repeat
                // contract inside the loop passes false instead of true for the flag after the
                // channel list.
                retStatus = ObjCommonConfi.SimulatePDContract(ControllerConfigEnum.CTRL_PD_ONLY, RpValue.Default1_5A, null, new Configure_PDC(),
                                                                ObjTestCaseDetails.DisplayName,
                                                                false,
                                                                new List<LSADC_Channel>() { LSADC_Channel.VBus, LSADC_Channel.VCONN }, true,
                                                                2, 8, true, false, true,
                                                                false, false, true, true);
                // The PDO list is read even when the contract failed, but only the success branch
                // uses it.
                PDOList = ObjCommonConfi.objHelper.GetPDOListFromLastSrcPkt(ObjCommonConfi.m_StrmSrv.GetCCLineMsg);
                // _loadInd is not reset inside the PDO loop, so each PDO's packet search starts
                // from the index where the previous PDO's sweep stopped.
                _loadInd = 0;
                if (retStatus.Status)
                {
                    PDTestResult specRev = new TestCaseHelper.PDTestResult("Validate specification revision", "");
                    double revNum = PD3_PPS_Object.ValidtePDSpecRev(ObjCommonConfi.m_StrmSrv.GetCCLineMsg, specRev, MsgType.Source_Capabilities
                                    );
                    // A revision value below 2 sets the tester's message revision to 1; this
                    // method never sets it back.
                    if (revNum < 2)
                    {
                        ObjCommonConfi.objTester.SetTesterMsgRevNum(1);
                    }
                    if (PDOList.Count > 0)
                    {
                        for (int j = 0; j < PDOList.Count; j++)
                        {
                            
                            // Only Fixed and SPR PPS PDOs are tested; other supply types get no
                            // result entry.
                            if (PDOList[j].supplytype == PowerSupplyType.Fixed|| PDOList[j].supplytype == PowerSupplyType.SPR_PPS)
                            {
                                PDTestResult testResult = new PDTestResult("Validating " + PDOList[j].supplytype.DeclaredName().ToLower() + " PDO# " + (j + 1).ToString(), 0);
                                // With power-input reset enabled, every PDO after the first needs
                                // an operator power cycle and a fresh contract; if that contract
                                // fails, the PDO is skipped and its testResult is never added.
                                if (ModuleHelper.SPTPowerInputReset)
                                {
                                    if (j != 0)
                                    {
                                        FWAppObj.FWHost.ShowMessage("Reset the UUT's input power supply", "SPT Power Input Reset");
                                        retStatus = ObjCommonConfi.SimulatePDContract(ControllerConfigEnum.CTRL_PD_ONLY, RpValue.Default1_5A, null, new Configure_PDC(),
                                                                ObjTestCaseDetails.DisplayName,
                                                                false,
                                                                new List<LSADC_Channel>() { LSADC_Channel.VBus, LSADC_Channel.VCONN }, false,
                                                                2, 8, true, false, true,
                                                                false, false, true, true);
                                        if (!retStatus.Status)
                                        {
                                            continue;
                                        }
                                    }
                                }

                                #region vSafe5V_Test Result
                                PDTestResult vSafe5V_Test = new TestCaseHelper.PDTestResult("vSafe5V Test", 0);
                                #endregion

                                #region vSafe0V_Test Result
                                PDTestResult vSafe0V_Test = new TestCaseHelper.PDTestResult("vSafe0V Test", 0);
                                #endregion

                                #region Over Current Test Result
                                PDTestResult testResult4 = new TestCaseHelper.PDTestResult("Over Current Test", 0);
                                testResult4.TestDesc = "DUT triggered over current condition at : ";
                                #endregion


                                // All three sub-results start as Passed. The two vSafe results
                                // change only inside the drop-timing check, so for a PDO at or
                                // below vSafe5V_Max they keep this preset value.
                                testResult4.UpdateTestResult(TestResult.Passed);
                                vSafe0V_Test.UpdateTestResult(TestResult.Passed);
                                vSafe5V_Test.UpdateTestResult(TestResult.Passed);

                                double SrcNewOldCurr = PDOList[j].Current;
                                double svPDOVoltage = PDOList[j].Voltage;
                                double resolutionStep = 0.1;
                                double loadCurrent = 6;
                                double oper_Curr_range = 0.25;
                                // LoadCurrent gets the PDO current, a 0.1 A resolution step, a
                                // 0.25 A range and 6 as load current in fixed-step mode; the
                                // search below advances curLoad by the same resolutionStep.
                                PD3_PPS_Object.LoadCurrent(PDOList, j, svPDOVoltage, SrcNewOldCurr, resolutionStep, null, oper_Curr_range, loadCurrent, EloadMode.DynLoad_FixedStep);
                                // Packets are read after the load stepping and again after the
                                // ConfigEload call, before the message-sequence checks and packet
                                // search read the captured stream.
                                ObjCommonConfi.Read_All_Packets_Dynamic_Delay(360, 30);

                                ObjCommonConfi.objTester.ConfigEload(0, 0, false, 0, false, 0, VCONNLoading.OFF, true);

                                ObjCommonConfi.Read_All_Packets_Dynamic_Delay(360, 30);

                                // A Reject followed by GoodCRC is looked for first; only if it is
                                // found are GoodCRC then PS_RDY checked. Both checks record into
                                // the per-PDO testResult.
                                ValidateMsgSeq validateMessage1 = new ValidateMsgSeq(MsgType.Reject, true);
                                ValidateMsgSeq validateMessage2 = new ValidateMsgSeq(MsgType.GoodCRC);
                                if (ObjCommonConfi.objHelper.ValidatePDmsg_VDMmsgSeq(testResult, ObjCommonConfi.m_StrmSrv.GetCCLineMsg,
                                                                                     validateMessage1, validateMessage2))
                                {
                                    validateMessage1 = new ValidateMsgSeq(MsgType.GoodCRC);
                                    validateMessage2 = new ValidateMsgSeq(MsgType.PS_RDY);
                                    ObjCommonConfi.objHelper.ValidatePDmsg_VDMmsgSeq(testResult, ObjCommonConfi.m_StrmSrv.GetCCLineMsg, validateMessage1,
                                                                                     validateMessage2);
                                }

                                bool loopFlag = false;
                                double adcReadInterval = 0.25;
                                // Example: a 3 A PDO gives curLoad 2.75 (3 − 0.25), and later
                                // searches use 2.85, 2.95 and so on. Decimal arithmetic rounded to
                                // 3 places keeps repeated 0.1 additions exact.
                                decimal curLoad = Math.Round((decimal)SrcNewOldCurr - (decimal)adcReadInterval, 3);
                                // tripLoad is −1 only for the first search, so the first packet is
                                // not taken as a trip unless its load is −1. From the second
                                // search on it is 0, so a packet with zero configured load ends
                                // the sweep as the trip.
                                double tripLoad = -1;
                                // lastEloadIndex carries the MsgInd of the previous match into the
                                // next search; pktSearchOffset is 0 for the first search and 1
                                // afterwards.
                                int lastEloadIndex = 0;
                                int pktSearchOffset = 0;
                                // Holds the previous matched packet. On a trip, the trip current
                                // reported and the timing reference both come from this packet,
                                // not from the zero-load packet.
                                PDMessage lastLoadMsg = null;

                                while (!loopFlag)
                                {
                                    int index = PD3_PPS_Object.GetEloadPacketIndex(
                                            _loadInd, curLoad, (decimal)tripLoad, pktSearchOffset, lastEloadIndex);
                                    // A negative index means no packet matched; that fails the
                                    // per-PDO result, names the load that was searched for, and
                                    // ends the sweep.
                                    if (index >= 0)
                                    {
                                        _loadInd = index;
                                        PDMessage _prevMsg = ObjCommonConfi.m_StrmSrv.GetAssertionMsgs[_loadInd];
                                        FWAppObj.FWHost.RTDataManager.CheckIfADCDataRead(_prevMsg.dStartTime + 0.3);
                                        // A packet at 5.5 A or more ends the sweep as a no-trip.
                                        // This branch does not skip the trip check below, which
                                        // still runs on the same packet.
                                        if (_prevMsg.EloadConfiguredLoad >= 5.5)
                                        {
                                            testResult4.TestDesc = "DUT did not trigger over current condition, Max load applied is 5.5A";
                                            loopFlag = true;
                                            testResult4.MapPacketDetails(_prevMsg);
                                        }

                                        // Example: matched loads 3.05 A at 12.40 s, then 0 A. The
                                        // test waits 1 s, calls ConfigEload with zeros, reports
                                        // "3.05A", and times the VBUS drop from 12.40 s.
                                        if (_prevMsg.EloadConfiguredLoad == tripLoad)
                                        {
                                            ObjCommonConfi.WaitFor(1000);
                                            ObjCommonConfi.objTester.ConfigEload(0, 0, false, 0, false, 0, VCONNLoading.OFF, true);

                                            eloadPktTime = lastLoadMsg.dStartTime;
                                            FWAppObj.FWHost.RTDataManager.CheckIfADCDataRead(eloadPktTime);
                                            // The drop timing runs only when the PDO voltage is
                                            // above vSafe5V_Max; lower PDOs skip both timing
                                            // checks.
                                            if (PDOList[j].Voltage > PDSpecLimits.vSafe5V_Max)
                                                ValidateVbusDropTiming_Check(vSafe5V_Test, vSafe0V_Test, eloadPktTime);
                                            
                                            testResult4.TestDesc += lastLoadMsg.EloadConfiguredLoad.ToString("0.####") + "A";
                                            loopFlag = true;
                                            testResult4.MapPacketDetails(_prevMsg);
                                        }
                                        // These updates also run after a trip or a 5.5 A stop, but
                                        // loopFlag is already set, so the loop ends after this
                                        // pass.
                                        tripLoad = 0;
                                        curLoad = Math.Round(curLoad + (decimal)resolutionStep, 3);
                                        lastEloadIndex = _prevMsg.MsgInd;
                                        lastLoadMsg = _prevMsg;
                                    }
                                    else
                                    {
                                        testResult.UpdateTestResult(TestResult.Failed);
                                        testResult.UpdateTestDesc("Tester did not detect eload configuration data for load current " + curLoad.ToString("0.###") + "A.");
                                        loopFlag = true;
                                        continue;
                                    }
                                    // Every search after the first uses offset 1. The continue in
                                    // the else branch skips this line, but loopFlag is already
                                    // true there.
                                    pktSearchOffset = 1;
                                }
                                // The three sub-results are nested under the per-PDO result even
                                // when the sweep ended because no packet was found.
                                testResult.AddTest(vSafe5V_Test);
                                testResult.AddTest(vSafe0V_Test);
                                testResult.AddTest(testResult4);

                                m_AggregatedTestResult.AddTest(testResult);
                            }
                        }
                    }
                }
                else
                {
                    // A failed first contract is reported through UpdatePDC_Fail under the PPS
                    // over-current compliance id, and no PDO results are added.
                    PD3_PPS_Object.UpdatePDC_Fail(ComplianceTestEnum.Pps_OverCurrent_Trigger, retStatus);
                }
            }
            catch (Exception ex)
            {
                // The exception is logged and turned into a false return; per-PDO results already
                // added stay in the aggregate.
                _state = false;
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Measure, "PD3_PPS_Factory-> Configure_PPS_Over_Current_Test()" + ex, DebLogIdentifier.TestEngineOutput);
            }
            ObjCommonConfi.objTester.SptVbusDropInterupt(false);
            ObjCommonConfi.objTester.SetEloadIndexToFwHandel(false);
            // This final ConfigEload passes 1 as its first argument, where the calls inside the
            // sweep pass 0.
            ObjCommonConfi.objTester.ConfigEload(1, 0, false, 0, false, 0, VCONNLoading.OFF, true);
            return _state;
        }

        
        /// <summary>
        /// Times VBUS falling below vSafe5V_Max after eloadPktTime, then calls Validate_vSafe0V for
        /// the 0 V level. Example: packet at 12.40 s and crossing found at 12.60 s give a delta of
        /// 0.20 s, compared against tSafe5V_Max. Both results are written into the objects the
        /// caller passed in.
        /// </summary>
        public void ValidateVbusDropTiming_Check(PDTestResult vSafe5vTest, PDTestResult vSafe0vTest,
                    double eloadPktTime)
{
             try
                {
                   
                    double timIntervalInSec = 1.0D;
                    long _tickVal = FWAppObj.FWHost.RTDataManager.GetClockTickForValue(3, eloadPktTime,
                                                                                        timIntervalInSec,
                                                                                        PDSpecLimits.vSafe5V_Max,
                                                                                        false);

                    // A non-positive tick means no crossing was returned; both levels fail with
                    // the same message, and Validate_vSafe0V is not called.
                    if (_tickVal <= 0)
                    {
                        string _failStatus = $"[{TestResult.Failed.DeclaredName()}] : UUT failed to drop the VBUS voltage after e-Load. Last e-Load packet time {eloadPktTime.ToString("#0.####")}s.";
                        
                        vSafe5vTest.UpdateTestResult(TestResult.Failed);
                        vSafe5vTest.UpdateTestDesc(_failStatus);

                        vSafe0vTest.UpdateTestResult(TestResult.Failed);
                        vSafe0vTest.UpdateTestDesc(_failStatus);
                    }
                    else
                    {
                        double _measureTime = FWAppObj.FWHost.RTDataManager.GetTimeForTicks(_tickVal);
                        FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Measure, $"e-Load packet time: {eloadPktTime}s, vSafe5V measured time: {_measureTime}", DebLogIdentifier.TestEngineOutput);

                        // The delta is measured from the last non-zero e-load packet, not from the
                        // trip packet.
                        double _delta = _measureTime - eloadPktTime;
                        string _status = $"Measured time: {_delta.ToString("#0.####")}s. Expected time: <{PDSpecLimits.tSafe5V_Max}s. e-Load packet time: {eloadPktTime.ToString("#0.####")}s";

                        // A delta exactly equal to tSafe5V_Max passes; only a larger delay fails.
                        if (_delta > PDSpecLimits.tSafe5V_Max)
                        {
                            vSafe5vTest.UpdateTestResult(TestResult.Failed);
                            vSafe5vTest.UpdateTestDesc($"[{TestResult.Failed.DeclaredName()}] : {_status}");
                        }
                        else
                        {
                            vSafe5vTest.UpdateTestResult(TestResult.Passed);
                            vSafe5vTest.UpdateTestDesc($"[{TestResult.Passed.DeclaredName()}] : {_status}");
                        }

                        // vSafe0V is checked whenever the vSafe5V crossing was found, whether or
                        // not vSafe5V met its time limit.
                        Validate_vSafe0V(vSafe0vTest, eloadPktTime, timIntervalInSec);
                    }
                }
                catch (Exception ex)
                {
                    // A drop that could not be measured fails both levels instead of keeping the
                    // Passed state set before the sweep.
                    vSafe5vTest.UpdateTestResult(TestResult.Failed);
                    vSafe0vTest.UpdateTestResult(TestResult.Failed);
                    FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, System.Reflection.MethodBase.GetCurrentMethod().Name + ex, DebLogIdentifier.TestEngineOutput);
                }
            }

            /// <summary>
            /// Validate timing for vSafe0V voltage level. Based on previous few references.
            /// </summary>
            /// <param name="eloadPktTime">Time - e-Load packet</param>
            /// <param name="timIntervalInSec">Interval between e-Load packet and the e-Load index read from FW</param>
            private void Validate_vSafe0V(PDTestResult vSafe0vTest, double eloadPktTime, double timIntervalInSec)
            {
                try
                {
                    // Same search as the vSafe5V check but against vSafe0V_Max, starting from the
                    // same eloadPktTime and interval, so both deltas share one reference time.
                    long _tickVal = FWAppObj.FWHost.RTDataManager.GetClockTickForValue(3, 
                                                                            eloadPktTime,
                                                                                        timIntervalInSec, 
                                                                                        PDSpecLimits.vSafe0V_Max, 
                                                                                        false);

                    // Without a crossing, only the vSafe0V result fails; the caller has already
                    // set the vSafe5V result.
                    if (_tickVal <= 0)
                    {
                        vSafe0vTest.UpdateTestResult(TestResult.Failed);
                        vSafe0vTest.UpdateTestDesc($"[{TestResult.Failed.DeclaredName()}] : UUT failed to drop the VBUS " +
                            $"voltage after e-Load. Last e-Load packet time {eloadPktTime.ToString("#0.####")}s");
                    }
                    else
                    {
                        double _measureTime = FWAppObj.FWHost.RTDataManager.GetTimeForTicks(_tickVal);
                        FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Measure,
                            $"e-Load packet time: {eloadPktTime}s, vSafe0V measured time: {_measureTime}",
                            DebLogIdentifier.TestEngineOutput);

                        double _delta = _measureTime - eloadPktTime;
                        string _status = $"Measured time: {_delta.ToString("#0.####")}s. Expected time: <{PDSpecLimits.tSafe0V_Max}s. e-Load packet time: {eloadPktTime.ToString("#0.####")}s";

                        // A delta exactly equal to tSafe0V_Max passes; only a larger delay fails.
                        if (_delta > PDSpecLimits.tSafe0V_Max)
                        {
                            vSafe0vTest.UpdateTestResult(TestResult.Failed);
                            vSafe0vTest.UpdateTestDesc($"[{TestResult.Failed.DeclaredName()}] : {_status}");
                        }
                        else
                        {
                            vSafe0vTest.UpdateTestResult(TestResult.Passed);
                            vSafe0vTest.UpdateTestDesc($"[{TestResult.Passed.DeclaredName()}] : {_status}");
                        }
                    }
                }
                catch (Exception ex)
                {
                    // An exception here fails only the vSafe0V result and leaves the vSafe5V
                    // result as the caller set it.
                    vSafe0vTest.UpdateTestResult(TestResult.Failed);
                    FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, System.Reflection.MethodBase.GetCurrentMethod().Name + ex, DebLogIdentifier.TestEngineOutput);
                }
            }
            /// <summary>
            /// Separate timing check with local limits. It searches from 0.25 s before eloadPktTime
            /// for crossings of 1.0 V and 4.75 V and judges each by its absolute distance from
            /// eloadPktTime. Unlike ValidateVbusDropTiming_Check, it sets Passed or Failed on both
            /// results independently and attaches packet time windows to them.
            /// </summary>
            public void ValidateVbusDropTiming(PDTestResult vSafe5vTest, PDTestResult vSafe0vTest, double eloadPktTime)
        {
            double tSafe0V_Max = 0.65;
            double tSafe5V_Max = 0.275;

            // Example: eloadPktTime 10.0 s gives vdropsrc 9.75 s.
            double vdropsrc = eloadPktTime - 0.25;
            double vdropStamp1 = FWAppObj.FWHost.RTDataManager.GetTimeForTicks(FWAppObj.FWHost.RTDataManager.GetClockTickForValue(3, vdropsrc, tSafe0V_Max, 1.0, false));
            double vdropStamp2 = FWAppObj.FWHost.RTDataManager.GetTimeForTicks(FWAppObj.FWHost.RTDataManager.GetClockTickForValue(3, vdropsrc, tSafe0V_Max, 4.75, false));




            // With eloadPktTime 10.0 s, the mapped windows are 9.75 to 10.025 s for vSafe5V and
            // 9.75 to 10.4 s for vSafe0V.
            vSafe5vTest.MapPacketDetails(vdropsrc, vdropsrc + tSafe5V_Max);
            vSafe0vTest.MapPacketDetails(vdropsrc, vdropsrc + tSafe0V_Max);



            // Math.Abs makes a crossing before eloadPktTime count by distance as well: a 4.75 V
            // crossing at 9.80 s is 0.20 s away and passes the 0.275 s limit.
            if (Math.Abs(vdropStamp2 - eloadPktTime) > tSafe5V_Max)
            {
                vSafe5vTest.UpdateTestResult(TestResult.Failed);
                vSafe5vTest.UpdateTestDesc("[FAIL] : DUT enters vSafe5V [4.75V] within tSafe5V after voltage dropped below SrcNewMin, Expected range 275ms after " + eloadPktTime.ToString("0.###") + "s");

                FWAppObj.FWHost.WriteToDebugLogger(AppFrameWork.DebugModeType.Measure, "OverCurent - Vbus measure over vSafe5v [4.75v] range within 275ms after " + eloadPktTime.ToString("0.###") + "s", DebLogIdentifier.TestEngineOutput);
            }
            else
            {
                vSafe5vTest.UpdateTestResult(TestResult.Passed);
            }

            // The 1.0 V crossing is judged against the local 0.65 s limit in the same
            // absolute-distance way.
            if (Math.Abs(vdropStamp1 - eloadPktTime) > tSafe0V_Max)
            {
                vSafe0vTest.UpdateTestResult(TestResult.Failed);
                vSafe0vTest.UpdateTestDesc("[FAIL] : DUT enters vSafe0V within tSafe0V after voltage dropped below SrcNewMin, Expected range 750ms after " + eloadPktTime.ToString("0.###") + "s");

                FWAppObj.FWHost.WriteToDebugLogger(AppFrameWork.DebugModeType.Measure, "OverCurent - Vbus measure over vSafe0v [0.8v] range within 750ms after " + eloadPktTime.ToString("0.###") + "s", DebLogIdentifier.TestEngineOutput);
            }
            else
            {
                vSafe0vTest.UpdateTestResult(TestResult.Passed);
            }
        }

        /// <summary>
        /// Adds the aggregate built by Configure to the test case result. StopStreamer still runs
        /// when adding fails, because the exception is only logged.
        /// </summary>
        public override TestCaseHelper.PDTestResult Validate()
        {
            try
            {
                ObjTestCaseDetails.TestResultObject.AddTest(m_AggregatedTestResult);
            }
            catch (Exception ex)
            {
                PD3_PPS_Factory.LogExceptionIntoDebugLogger(ex);
            }
            base.StopStreamer();
            return ObjTestCaseDetails.TestResultObject;
        }
    }
}
